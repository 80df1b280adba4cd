using UnityEngine;

public static class Debuggable
{
    /// <summary>
    /// Logs the message prefixed with the type name of the object that logs it.
    /// </summary>
    public static void debug(object context, string message)
    {
        Debug.Log("[" + (context == null ? "null" : context.GetType().Name) + "] " + message);
    }
}
