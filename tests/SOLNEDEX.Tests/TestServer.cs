/*
 * Serves HTTP on a loopback port chosen at construction and lets tests set the reply before each
 * call. A background thread takes requests one at a time, copies each body, appends a Request
 * record under a lock and answers with the current Status and Reply. Dispose closes the listener,
 * which ends that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SOLNEDEX.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that records each request and answers Status with Reply.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly List<Request> Requests = new List<Request>();
        /// <summary>
        /// The port is chosen once per instance, so each server has its own URL.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        public int Status = 200;
        public string Reply = "";

        public TestServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread cannot keep the test process alive after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick an unused port. Stopping the probe frees it for
            // HttpListener or, in HttpHelperTests, leaves it with no listener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Dispose closes the listener, and returning here ends
                    // the serving thread.
                    return;
                }
                MemoryStream body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                lock (Requests)
                {
                    Requests.Add(new Request
                    {
                        RawUrl = context.Request.RawUrl,
                        Query = context.Request.QueryString,
                        ContentType = context.Request.ContentType,
                        ContentLength = context.Request.ContentLength64,
                        Body = body.ToArray()
                    });
                }
                // Reply and Status are read for each request, so a test can change them between
                // calls, as CydarelTests does by switching from "1" to "3".
                byte[] reply = Encoding.UTF8.GetBytes(Reply);
                context.Response.StatusCode = Status;
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public class Request
        {
            public string RawUrl;
            public System.Collections.Specialized.NameValueCollection Query;
            public string ContentType;
            public long ContentLength;
            public byte[] Body;
        }
    }
}
