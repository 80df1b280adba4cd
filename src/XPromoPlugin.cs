using System;
using UniRx;
using UnityEngine;

/// <summary>
/// The device side of cross-promotion: which promoted apps are supported or installed, opening
/// them or a URL, and the actions the player takes on the promotion.
/// </summary>
public static class XPromoPlugin
{
    public static IObservable<XPromoAction> XPromoActions = Observable.Never<XPromoAction>();

    public static bool isAppSupported(string app)
    {
        return false;
    }

    public static bool checkForExternalApp(string app)
    {
        return false;
    }

    public static void openAppOnDevice(string app)
    {
    }

    public static void openURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// The promoted apps installed on the device, comma separated.
    /// </summary>
    public static string installedApps()
    {
        return string.Empty;
    }
}
