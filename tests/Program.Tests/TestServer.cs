using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Serves pages and files from 127.0.0.1 under the host names that the test command maps to it
    /// in /etc/hosts. A path answers with what was last set for it, and 404 otherwise.
    /// </summary>
    public sealed class TestServer
    {
        /// <summary>
        /// Built on the first use of TestServer, and building it also resets the global settings.
        /// </summary>
        public static readonly TestServer Instance = new TestServer();

        public readonly int Port;
        private readonly HttpListener m_listener = new HttpListener();
        /// <summary>
        /// Keyed by URL path only, so a query string never selects a route. The dictionary is
        /// concurrent because handlers run on pool threads while tests add routes.
        /// </summary>
        private readonly ConcurrentDictionary<string, Action<HttpListenerContext>> m_routes = new ConcurrentDictionary<string, Action<HttpListenerContext>>();

        private TestServer()
        {
            // The global settings are set to defaults before any helper makes a request.
            GlobalSettings.GlobalSettings.Init(new GlobalSettings.GlobalInfo());
            // Binding to port 0 lets the OS choose a free port, which is then released so
            // HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Each host needs its own prefix, because HttpListener matches requests by their Host
            // header.
            foreach (string host in new[] { "127.0.0.1", "www.vimeo.com", "www.youtube.com", "www.youporn.com" })
                m_listener.Prefixes.Add("http://" + host + ":" + Port + "/");
            m_listener.Start();
            // A background thread, so the endless accept loop does not keep the test process
            // alive.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Url(string host, string path)
        {
            return "http://" + host + ":" + Port + path;
        }

        public void Handle(string path, Action<HttpListenerContext> handler)
        {
            m_routes[path] = handler;
        }

        /// <summary>
        /// Answers with the body and its Content-Length, or with the asked byte range.
        /// </summary>
        public void Serve(string path, byte[] body, string contentType = "text/html")
        {
            Handle(path, c =>
            {
                // Without a Range header, the whole body from 0 to Length-1 is sent.
                int start = 0, end = body.Length - 1;
                string range = c.Request.Headers["Range"];
                if (range != null)
                {
                    // Expects bytes=start-end with both numbers. The end is clamped to the last
                    // index, so bytes=90-200 on 100 bytes sends 90 to 99.
                    string[] bounds = range.Substring("bytes=".Length).Split('-');
                    start = int.Parse(bounds[0]);
                    end = Math.Min(end, int.Parse(bounds[1]));
                    c.Response.StatusCode = 206;
                    c.Response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + body.Length);
                }
                c.Response.ContentType = contentType;
                // Both ends are inclusive, so a range of 90-93 gives 4 bytes.
                c.Response.ContentLength64 = end - start + 1;
                c.Response.OutputStream.Write(body, start, end - start + 1);
            });
        }

        public void Page(string path, string html)
        {
            // Pages are sent as UTF-8 with the default text/html type.
            Serve(path, Encoding.UTF8.GetBytes(html));
        }

        private void Listen()
        {
            while (true)
            {
                // Blocks until the next request arrives, and the handling goes to the thread pool
                // so a slow handler does not hold up other requests.
                HttpListenerContext context = m_listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    Action<HttpListenerContext> handler;
                    try
                    {
                        if (m_routes.TryGetValue(context.Request.Url.AbsolutePath, out handler))
                            handler(context);
                        else
                            context.Response.StatusCode = 404;
                        // The status and body are only sent when the response is closed.
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // The client went away.
                    }
                });
            }
        }
    }
}
