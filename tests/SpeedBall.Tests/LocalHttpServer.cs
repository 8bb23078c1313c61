/*
 * Serves HTTP on a free loopback port from a background thread, passing each request to a handler
 * and closing the response after it. Disposing closes the listener, which ends the thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SpeedBall.Tests
{
    /// <summary>An HttpListener on 127.0.0.1 that answers every request with the handler's reply.</summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalHttpServer(Action<HttpListenerContext> handler)
        {
            // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can
            // bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext blocks until a request arrives; once the listener is closed
                        // it throws and the thread returns.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    handler(context);
                    // The response is closed even when the handler wrote nothing, so an empty
                    // handler still sends an empty reply.
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public string Url
        {
            // Ends in a slash so tests can append a path.
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
