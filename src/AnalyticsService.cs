/*
 * Sends named analytics events to Flurry, Firebase and Facebook, each enriched with global
 * parameters, and counts validated purchases. Initialize starts the Flurry session at most once
 * per process, then subscribes to IAP validations for as long as the injected root object lives.
 * trackEvent reuses one dictionary: Flurry parameters are added first and Firebase ones on top, so
 * Firebase receives both sets.
 */
using Analytics;
using System.Collections.Generic;
using Zenject;
using Fabric;
using System.Linq;
using UniRx;
using UnityEngine;
using Big;

public class AnalyticsService : IInitializable
{
    [Inject]
    GameAnalyticsParameters globalParameters;

    [Inject]
    BaseData baseData;

    [Inject]
    GameSettings settings;

    [Inject]
    IAPService IAPs;

    [Inject(Id = "Root")]
    GameObject root;

    /// <summary>
    /// Static, so it is shared by every instance of this service; once set, later Initialize calls
    /// skip the Flurry setup.
    /// </summary>
    public static bool flurryInitialized = false;

    public void Initialize()
    {
        if (!flurryInitialized)
        {
            Flurry.Instance.LogUserID(baseData.playerId);
            Flurry.Instance.LogAppVersion(Application.version);
            Flurry.Instance.StartSession(settings.Flurry.FlurryIosApiKey, settings.Flurry.FlurryAndroidApiKey);
        }
        flurryInitialized = true;

        IAPs.IAPValidated.Subscribe(iapValidated =>
        {
            logPurchaseEvent(iapValidated);
        }).AddTo(root);
    }


    void logPurchaseEvent(IAPTransactionState iapValidated)
    {
        baseData.PurchasesMade.Value++;
    }

    public void trackEvent(string key, Dictionary<string, string> parameters = null, float FBParam = 0f)
    {
        if (parameters == null)
        {
            parameters = new Dictionary<string, string>();
        }

        globalParameters.AddFlurryParameters(parameters);
        Flurry.Instance.LogEvent(key, parameters);

        globalParameters.AddFirebaseParameters(parameters);
        if (settings.FirebaseAnalyticsEnabled)
        {
            // More than 25 entries is only reported; toFirebaseParameters then drops everything
            // after the first 25 in the dictionary's enumeration order.
            if (parameters.Count > 25)
            {
                Debug.LogError("Too many parameters for firebase: " + string.Join(",", parameters.Keys.ToArray()));
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent(key, toFirebaseParameters(parameters));
        }

        if (Facebook.Unity.FB.IsInitialized)
        {
            // Facebook gets only the global parameters, not the caller's dictionary, with FBParam
            // as the event value.
            Dictionary<string, object> fbParameters = new Dictionary<string, object>();
            globalParameters.AddFacebookParameters(fbParameters);
            Facebook.Unity.FB.LogAppEvent(key, FBParam, fbParameters);
        }

        if (settings.DebugBuild)
        {
            logEvent(key, parameters);
        }
    }

    private Firebase.Analytics.Parameter[] toFirebaseParameters(Dictionary<string, string> dict)
    {
        return dict.Take(25).Select(kv => new Firebase.Analytics.Parameter(kv.Key, kv.Value)).ToArray();
    }

    /// <summary>
    /// Builds a line like key[a=1][b=2] for debug output; parameters must not be null.
    /// </summary>
    public void logEvent(string key, Dictionary<string, string> parameters)
    {
        string showTracked = key;
        foreach (var pair in parameters)
        {
            showTracked += "[" + pair.Key + "=" + pair.Value + "]";
        }
        Debuggable.debug(this, " --- TRACK EVENT: " + showTracked);
    }

}
