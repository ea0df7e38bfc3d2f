// Stand-in for the app's mobile backend (a server we can't have): the web server of the results feed, on this
// machine's loopback address at a free port, serving the sample feed beside the binaries.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace MobileServices.Backend
{
    /// <summary>Serves the results feed over HTTP, started on first use.</summary>
    internal static class FeedServer
    {
        static readonly object sync = new object();
        static string url;

        /// <summary>The feed's address.</summary>
        public static string Url
        {
            get
            {
                lock (sync)
                {
                    if (url == null)
                    {
                        var probe = new TcpListener(IPAddress.Loopback, 0);
                        probe.Start();
                        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                        probe.Stop();

                        var listener = new HttpListener();
                        listener.Prefixes.Add("http://" + IPAddress.Loopback + ":" + port + "/");
                        listener.Start();
                        Task.Run(() => Serve(listener));
                        url = "http://" + IPAddress.Loopback + ":" + port + "/" + Path.GetFileName(SampleData.FeedFile);
                    }
                    return url;
                }
            }
        }

        /// <summary>Answers each request: the feed at its name, 404 for anything else or while the feed is missing.</summary>
        static async Task Serve(HttpListener listener)
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                while (MobileBackend.FeedHeld)
                {
                    await Task.Delay(10);
                }
                using (var response = context.Response)
                {
                    if (context.Request.Url.AbsolutePath.TrimStart('/') != Path.GetFileName(SampleData.FeedFile)
                        || !File.Exists(SampleData.FeedFile))
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        continue;
                    }
                    var body = File.ReadAllBytes(SampleData.FeedFile);
                    response.ContentType = "text/xml; charset=utf-8";
                    response.ContentLength64 = body.Length;
                    await response.OutputStream.WriteAsync(body, 0, body.Length);
                }
            }
        }
    }
}
