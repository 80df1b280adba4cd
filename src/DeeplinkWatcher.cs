using System;
using UniRx;
using UnityEngine;

/// <summary>
/// The URLs the app is launched with: the one it was started through, then each deep link that
/// opens it while it runs.
/// </summary>
public class DeeplinkWatcher
{
    public IObservable<string> LaunchUrls = Observable.Create<string>(observer =>
    {
        if (!string.IsNullOrEmpty(Application.absoluteURL))
            observer.OnNext(Application.absoluteURL);
        Action<string> onLink = observer.OnNext;
        Application.deepLinkActivated += onLink;
        return Disposable.Create(() => Application.deepLinkActivated -= onLink);
    });
}
