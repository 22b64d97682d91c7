/*
 * Provides a throwaway HTTP endpoint for the tests. The constructor picks a free loopback port,
 * starts the listener and serves a single request on a background task. The task records the
 * request's method, query and body before sending the configured status and reply. Dispose waits
 * up to five seconds for that task and then closes the listener. The recorded fields are set by
 * the task, so they are complete only once the request has been handled.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// The tests share the registry, the common data folder and the SystemHelper singleton.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melraria.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers one request with the given status and keeps what it got.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Task _served;

        public string Method, Query, Body;

        public LocalServer(HttpStatusCode status = HttpStatusCode.OK, string reply = "")
        {
            // HttpListener prefixes have to end with a slash.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _served = Task.Run(() =>
            {
                // GetContext blocks until the first request arrives; any later request gets no
                // answer.
                var context = _listener.GetContext();
                Method = context.Request.HttpMethod;
                Query = context.Request.Url.Query;
                using (var reader = new StreamReader(context.Request.InputStream))
                    Body = reader.ReadToEnd();
                context.Response.StatusCode = (int)status;
                using (var writer = new StreamWriter(context.Response.OutputStream))
                    writer.Write(reply);
            });
        }

        public string Url { get; }

        /// <summary>
        /// Binding port 0 makes the system choose an unused port, which is read back and released
        /// for the listener to take.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // The wait is bounded so that a test which never sends a request still finishes.
            _served.Wait(TimeSpan.FromSeconds(5));
            _listener.Close();
        }
    }
}
