using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using XPromoNative;

/// <summary>
/// The device side of cross-promotion: which promoted apps are supported or installed, opening
/// them or a URL, and the actions the player takes on the promotion.
/// </summary>
public static class XPromoPlugin
{
    /// <summary>
    /// The promoted apps the plugin knows, with their package on the device.
    /// </summary>
    private static readonly Dictionary<string, string> Packages = new Dictionary<string, string>
    {
        { "FARMAWAY", "com.example.farmaway" }
    };

    private static readonly Subject<XPromoAction> actions = new Subject<XPromoAction>();

    public static IObservable<XPromoAction> XPromoActions = actions;

    public static bool isAppSupported(string app)
    {
        return app != null && Packages.ContainsKey(app);
    }

    public static bool checkForExternalApp(string app)
    {
        return isAppSupported(app) && XPromoDevice.IsInstalled(Packages[app]);
    }

    /// <summary>
    /// Launches the app when it is installed; otherwise opens its store page.
    /// </summary>
    public static void openAppOnDevice(string app)
    {
        if (!isAppSupported(app))
        {
            return;
        }
        if (checkForExternalApp(app))
        {
            XPromoDevice.Launch(Packages[app]);
            actions.OnNext(new XPromoAction { action = "Open_App", app = app });
        }
        else
        {
            Application.OpenURL("market://details?id=" + Packages[app]);
            actions.OnNext(new XPromoAction { action = "Open_Store", app = app });
        }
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
        return string.Join(",", Packages.Keys.Where(checkForExternalApp).ToArray());
    }
}
