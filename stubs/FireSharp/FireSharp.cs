// Stand-in for the FireSharp Firebase client. 008 (MapViewModel) imports FireSharp, FireSharp.Config,
// FireSharp.Response and FireSharp.EventStreaming, keeps an EventStreamResponse and disposes it; so
// this holds one type per namespace: a client that opens a Firebase REST event stream
// (GET {base}{path}.json, Accept: text/event-stream), its config, the change callback, and the
// response whose Dispose closes the stream.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FireSharp.Config;
using FireSharp.EventStreaming;
using FireSharp.Response;

namespace FireSharp.Config
{
    /// <summary>
    /// Where the database is, e.g. "http://127.0.0.1:8750/".
    /// </summary>
    public class FirebaseConfig
    {
        public string BasePath { get; set; }
    }
}

namespace FireSharp.EventStreaming
{
    /// <summary>
    /// Called with each event of the stream: its name ("put", "patch", ...) and its data line.
    /// </summary>
    public delegate void ValueChangedEventHandler(string eventName, string data);
}

namespace FireSharp.Response
{
    /// <summary>
    /// An open event stream; Dispose stops listening and closes it.
    /// </summary>
    public class EventStreamResponse : IDisposable
    {
        private readonly CancellationTokenSource m_cancel;

        internal EventStreamResponse(CancellationTokenSource cancel)
        {
            m_cancel = cancel;
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }
    }
}

namespace FireSharp
{
    public class FirebaseClient
    {
        private readonly FirebaseConfig m_config;

        public FirebaseClient(FirebaseConfig config)
        {
            m_config = config;
        }

        /// <summary>
        /// Listens to the events of a path until the returned response is disposed.
        /// </summary>
        public EventStreamResponse OnAsync(string path, ValueChangedEventHandler changed)
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            string url = m_config.BasePath.TrimEnd('/') + "/" + path.Trim('/') + ".json";
            Task.Run(async () =>
            {
                using (HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan })
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    request.Headers.Accept.ParseAdd("text/event-stream");
                    HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                    using (StreamReader reader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                    using (cancel.Token.Register(reader.Dispose))
                    {
                        string eventName = null, line;
                        while (!cancel.IsCancellationRequested && (line = await reader.ReadLineAsync()) != null)
                        {
                            if (line.StartsWith("event:"))
                                eventName = line.Substring(6).Trim();
                            else if (line.StartsWith("data:"))
                                changed(eventName, line.Substring(5).Trim());
                        }
                    }
                }
            });
            return new EventStreamResponse(cancel);
        }
    }
}
