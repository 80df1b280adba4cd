using System;
using UniRx;

/// <summary>
/// The URLs the app is launched with.
/// </summary>
public class DeeplinkWatcher
{
    public IObservable<string> LaunchUrls = Observable.Never<string>();
}
