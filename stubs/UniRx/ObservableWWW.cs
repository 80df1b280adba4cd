// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): ObservableWWW, UniRx's
// HTTP over Unity's WWW. No network here: a request goes to the in-process handler that the host
// registered for the URL's host (ObservableWWW.RegisterHandler), at subscribe time, and the answer
// arrives on a later frame (2 frame ticks on). Status >= 400 gives WWWErrorException with the
// response; a host without handler fails as on a device without network (HasResponse false).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace UniRx
{
    /// <summary>What a registered handler gets.</summary>
    public class WWWRequest
    {
        public string Method;
        public string Url;
        public string Body;
        public Dictionary<string, string> Headers;
    }

    /// <summary>What a registered handler answers. StatusCode 0 counts as 200.</summary>
    public class WWWResponse
    {
        public int StatusCode = 200;
        public string Text;
        public Dictionary<string, string> Headers;
    }

    public static class ObservableWWW
    {
        static readonly Dictionary<string, Func<WWWRequest, WWWResponse>> handlers =
            new Dictionary<string, Func<WWWRequest, WWWResponse>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Host hook: requests whose URL host (the text between "://" and the next "/")
        /// equals host go to handler. A null handler removes the registration. Cleared by
        /// EngineHost.Reset.</summary>
        public static void RegisterHandler(string host, Func<WWWRequest, WWWResponse> handler)
        {
            if (host == null) throw new ArgumentNullException(nameof(host));
            if (handler == null) handlers.Remove(host);
            else handlers[host] = handler;
        }

        internal static void ClearHandlers() => handlers.Clear();

        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Request("GET", url, null, headers, progress);

        public static IObservable<string> Post(string url, byte[] postData, IProgress<float> progress = null) =>
            Request("POST", url, Decode(postData), null, progress);

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null) =>
            Request("POST", url, Decode(postData), headers, progress);

        public static IObservable<string> Post(string url, string postData, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Request("POST", url, postData, headers, progress);

        static string Decode(byte[] data) => data == null ? null : Encoding.UTF8.GetString(data);

        internal static string HostOf(string url)
        {
            var start = url.IndexOf("://", StringComparison.Ordinal);
            var rest = start >= 0 ? url.Substring(start + 3) : url;
            var slash = rest.IndexOf('/');
            return slash >= 0 ? rest.Substring(0, slash) : rest;
        }

        static IObservable<string> Request(string method, string url, string body, Dictionary<string, string> headers, IProgress<float> progress)
        {
            if (url == null) throw new ArgumentNullException(nameof(url));
            return Observable.Create<string>(o =>
            {
                // The request leaves now (the server sees it at once); the answer comes later.
                WWWResponse response = null;
                Exception failure = null;
                if (handlers.TryGetValue(HostOf(url), out var handler))
                {
                    var request = new WWWRequest
                    {
                        Method = method,
                        Url = url,
                        Body = body,
                        Headers = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers),
                    };
                    try
                    {
                        response = handler(request);
                        if (response == null)
                            failure = new WWWErrorException("Empty reply from server", 0, null, null, false);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                }
                else
                {
                    failure = new WWWErrorException("Cannot resolve destination host", 0, null, null, false);
                }

                return FrameTicker.Schedule(2, () =>
                {
                    if (failure != null)
                    {
                        o.OnError(failure);
                        return;
                    }
                    var status = response.StatusCode == 0 ? 200 : response.StatusCode;
                    if (status >= 400)
                    {
                        o.OnError(new WWWErrorException(StatusLine(status), status, response.Text, response.Headers, true));
                        return;
                    }
                    progress?.Report(1f);
                    o.OnNext(response.Text ?? string.Empty);
                    o.OnCompleted();
                });
            });
        }

        /// <summary>"404 Not Found" style, as Unity's WWW.error gives.</summary>
        static string StatusLine(int status)
        {
            var code = (HttpStatusCode)status;
            if (!Enum.IsDefined(typeof(HttpStatusCode), code)) return status.ToString();
            var name = code.ToString();
            var words = string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));
            return status + " " + words;
        }
    }

    /// <summary>The error of a failed ObservableWWW request.</summary>
    public class WWWErrorException : Exception
    {
        public WWWErrorException(string rawErrorMessage, int statusCode, string text, Dictionary<string, string> responseHeaders, bool hasResponse)
            : base(rawErrorMessage)
        {
            RawErrorMessage = rawErrorMessage;
            StatusCode = (HttpStatusCode)statusCode;
            Text = text;
            ResponseHeaders = responseHeaders ?? new Dictionary<string, string>();
            HasResponse = hasResponse;
        }

        /// <summary>Unity's WWW.error text, e.g. "404 Not Found".</summary>
        public string RawErrorMessage { get; }

        /// <summary>False when no server answered (no handler for the host).</summary>
        public bool HasResponse { get; }

        /// <summary>The response body, when there was one.</summary>
        public string Text { get; }

        public HttpStatusCode StatusCode { get; }

        public Dictionary<string, string> ResponseHeaders { get; }

        public override string ToString() =>
            string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
    }
}
