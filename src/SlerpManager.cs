using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies currency icons between a screen position and the HUD.
/// </summary>
public class SlerpManager : MonoBehaviour
{
    [SerializeField]
    private GameObject iconPrefab;
    [SerializeField]
    private Transform hudTarget;
    [SerializeField]
    private float duration = 0.5f;

    private readonly List<(Transform icon, Vector3 from, float start)> flying = new List<(Transform, Vector3, float)>();

    /// <summary>
    /// Spawns an icon at from that flies to the HUD counter and disappears there.
    /// </summary>
    public void SlerpFromHud(Vector3 from)
    {
        var icon = Instantiate(iconPrefab, transform).transform;
        icon.position = from;
        flying.Add((icon, from, Time.time));
    }

    void Update()
    {
        for (int i = flying.Count - 1; i >= 0; i--)
        {
            float t = (Time.time - flying[i].start) / duration;
            flying[i].icon.position = Vector3.Lerp(flying[i].from, hudTarget.position, t);
            if (t >= 1f)
            {
                Destroy(flying[i].icon.gameObject);
                flying.RemoveAt(i);
            }
        }
    }
}
