// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ObservableWWW, UniRx's
// HTTP over Unity's WWW. No network here: a request goes to the in-process handler that the host
// registered for the URL's host (ObservableWWW.RegisterHandler), at subscribe time, and the answer
// arrives on a later frame (2 frame ticks on). Status >= 400 gives WWWErrorException with the
// response; a host without handler fails as on a device without network (HasResponse false).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UniRx
{
    /// <summary>What a registered handler gets.</summary>
    public class WWWRequest
    {
        public string Url;
        public string Body;
        public Dictionary<string, string> Headers;
    }

    /// <summary>What a registered handler answers.</summary>
    public class WWWResponse
    {
        public int StatusCode;
        public string Text;
    }

    public static class ObservableWWW
    {
        static readonly Dictionary<string, Func<WWWRequest, WWWResponse>> handlers =
            new Dictionary<string, Func<WWWRequest, WWWResponse>>();

        /// <summary>Host hook: requests whose URL host (the text between "://" and the next "/")
        /// equals host go to handler. Cleared by EngineHost.Reset.</summary>
        public static void RegisterHandler(string host, Func<WWWRequest, WWWResponse> handler) => handlers[host] = handler;

        internal static void ClearHandlers() => handlers.Clear();

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers) =>
            Observable.Create<string>(o =>
            {
                // The request leaves now (the server sees it at once); the answer comes later.
                WWWResponse response = null;
                if (handlers.TryGetValue(url.Split('/')[2], out var handler))
                    response = handler(new WWWRequest { Url = url, Body = Encoding.UTF8.GetString(postData), Headers = headers });

                return FrameTicker.Schedule(2, () =>
                {
                    if (response == null)
                        o.OnError(new WWWErrorException("Cannot resolve destination host", null, false));
                    else if (response.StatusCode >= 400)
                        o.OnError(new WWWErrorException(response.StatusCode + " " + (HttpStatusCode)response.StatusCode, response.Text, true));
                    else
                    {
                        o.OnNext(response.Text);
                        o.OnCompleted();
                    }
                });
            });
    }

    /// <summary>The error of a failed ObservableWWW request; its message is Unity's WWW.error
    /// text, e.g. "404 NotFound".</summary>
    public class WWWErrorException : Exception
    {
        public WWWErrorException(string rawErrorMessage, string text, bool hasResponse)
            : base(rawErrorMessage)
        {
            Text = text;
            HasResponse = hasResponse;
        }

        /// <summary>False when no server answered (no handler for the host).</summary>
        public bool HasResponse { get; }

        /// <summary>The response body, when there was one.</summary>
        public string Text { get; }
    }
}
