using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameObjectExt
{
    /// <summary>
    /// The object's direct children, in order.
    /// </summary>
    public static IEnumerable<GameObject> Children(this GameObject go)
    {
        return go.transform.Cast<Transform>().Select(child => child.gameObject);
    }
}
