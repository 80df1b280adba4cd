/*
 * Runs a coroutine on a new GameObject that is kept across scene loads and destroys itself once
 * the coroutine finishes, so code that is not a MonoBehaviour can still start coroutines.
 */
using System.Collections;
using UnityEngine;

using System.Collections.Generic;

public class Coroutiner
{
    public static Coroutine StartCoroutine(IEnumerator iterationResult)
    {
        var go = new GameObject("Coroutiner");
        var runner = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
        return runner.ProcessWork(iterationResult);
    }
}

public class CoroutinerInstance : MonoBehaviour {

    void Awake()
    {
        GameObject.DontDestroyOnLoad(this);
    }

    public Coroutine ProcessWork(IEnumerator iterationResult)
    {
        return StartCoroutine(DestroyWhenComplete(iterationResult));
    }

    public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
    {
        yield return StartCoroutine(iterationResult);
        // Runs only after the wrapped coroutine has completed, because the nested StartCoroutine
        // is yielded on the line above.
        Destroy(gameObject);
    }
}
