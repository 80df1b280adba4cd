/*
 * Releasing Escape, the Android back key, clicks the Button on this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class AndroidBackButton : MonoBehaviour {
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            (base.gameObject.GetComponent<Button>()).onClick.Invoke();
        }
    }
}
