// Stand-in for IIS: a console program that serves a site folder on 127.0.0.1:PORT through the real
// ASP.NET pipeline (ApplicationHost and a worker request), passing verb, path, query, headers and
// body in, and status, headers and body back. Usage: WebHost.exe SITE_FOLDER [PORT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server(Path.GetFullPath(args[0]), args.Length > 1 ? int.Parse(args[1]) : 8080);
            server.Start();
            Console.WriteLine("Serving {0} at {1}", args[0], server.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>Listens on 127.0.0.1 and hands each request to the site's ASP.NET application.</summary>
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _siteFolder;
        private Host _host;

        /// <summary>The site's bin folder must hold this assembly.</summary>
        public Server(string siteFolder, int port)
        {
            _siteFolder = siteFolder;
            _host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", siteFolder);
            Address = string.Format("http://127.0.0.1:{0}/", port);
            _listener.Prefixes.Add(Address);
        }

        public string Address { get; private set; }

        /// <summary>Starts the application (a first start may change web.config and restart it), then listens.</summary>
        public void Start()
        {
            Process(new object[] { "GET", "/", string.Empty, new string[0][], new byte[0], "127.0.0.1", 0 });
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        var context = _listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            using (var response = context.Response)
            {
                try
                {
                    var body = new MemoryStream();
                    request.InputStream.CopyTo(body);
                    var rawUrl = request.RawUrl.Split(new[] { '?' }, 2);
                    var result = Process(new object[] { request.HttpMethod, rawUrl[0], rawUrl.Length > 1 ? rawUrl[1] : string.Empty,
                        request.Headers.AllKeys.Select(k => new[] { k, request.Headers[k] }).ToArray(), body.ToArray(), request.RemoteEndPoint.Address.ToString(), request.LocalEndPoint.Port });
                    response.StatusCode = result.Status;
                    foreach (var header in result.Headers)
                    {
                        // The body is sent here as one buffer of known length, so these two
                        // headers from the application are dropped and the length is set from the
                        // body. Under IIS a response may go out in flushed parts.
                        if (header[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header[0].Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        response.AddHeader(header[0], header[1]);
                    }
                    response.ContentLength64 = result.Body.Length;
                    response.OutputStream.Write(result.Body, 0, result.Body.Length);
                }
                catch (Exception ex)
                {
                    // A request that HttpListener already answered itself (e.g. 411) has no connection left.
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs the request in the application's domain and waits for it there to end; when the
        /// application restarts meanwhile (web.config or bin changed), the request is run again
        /// by the new application.
        /// </summary>
        private Response Process(object[] a)
        {
            while (true)
            {
                var host = _host;
                var callback = new Callback();
                try
                {
                    host.Begin((string)a[0], (string)a[1], (string)a[2], (string[][])a[3], (byte[])a[4], (string)a[5], (int)a[6], callback);
                    while (!callback.Done.WaitOne(500))
                    {
                        host.Ping();
                    }
                    return callback.Result;
                }
                catch (AppDomainUnloadedException)
                {
                    lock (_listener)
                    {
                        if (_host == host)
                        {
                            _host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", _siteFolder);
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    [Serializable]
    public class Response
    {
        public int Status;
        public string[][] Headers;
        public byte[] Body;
    }

    /// <summary>Lives in the server's domain: the application's domain reports the response to it.</summary>
    public class Callback : MarshalByRefObject
    {
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public Response Result;

        public void Complete(Response result)
        {
            Result = result;
            Done.Set();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>Lives in the site's application domain.</summary>
    public class Host : MarshalByRefObject
    {
        public void Begin(string verb, string path, string query, string[][] headers, byte[] body, string remoteAddress, int localPort, Callback callback)
        {
            var workerRequest = new WorkerRequest(verb, path, query, headers, body, remoteAddress, localPort, callback);
            ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(workerRequest));
        }

        public void Ping()
        {
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    internal class WorkerRequest : SimpleWorkerRequest
    {
        private readonly string _verb;
        private readonly string _path;
        private readonly string _query;
        private readonly string[][] _headers;
        private readonly byte[] _body;
        private readonly string _remoteAddress;
        private readonly int _localPort;
        private readonly Callback _callback;

        public WorkerRequest(string verb, string path, string query, string[][] headers, byte[] body, string remoteAddress, int localPort, Callback callback)
            : base(HttpUtility.UrlDecode(path).TrimStart('/'), query, TextWriter.Null)
        {
            _verb = verb;
            _path = HttpUtility.UrlDecode(path);
            _query = query;
            _headers = headers;
            _body = body;
            _remoteAddress = remoteAddress;
            _localPort = localPort;
            _callback = callback;
        }

        public readonly List<string[]> ResponseHeaders = new List<string[]>();
        public readonly MemoryStream ResponseBody = new MemoryStream();
        public int Status = 200;

        public override string GetHttpVerbName() { return _verb; }
        public override string GetUriPath() { return _path; }
        public override string GetFilePath() { return _path; }
        /// <summary>
        /// Path info is always empty here, so the whole path is mapped as the file. IIS splits off
        /// the path info that follows the handler's file.
        /// </summary>
        public override string GetPathInfo() { return string.Empty; }
        public override string GetFilePathTranslated() { return MapPath(_path); }
        public override string GetQueryString() { return _query; }
        public override string GetRawUrl() { return _query.Length == 0 ? _path : _path + "?" + _query; }
        public override string GetRemoteAddress() { return _remoteAddress; }
        public override int GetLocalPort() { return _localPort; }
        /// <summary>
        /// This is fixed whatever Host header the request sent, while IIS takes the server name
        /// from that header.
        /// </summary>
        public override string GetServerName() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            var name = GetKnownRequestHeaderName(index);
            return _headers.Where(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h[1]).FirstOrDefault();
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override int GetPreloadedEntityBodyLength() { return _body.Length; }
        public override int GetTotalEntityBodyLength() { return _body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        /// <summary>
        /// The whole body is handed over preloaded, so nothing is left to read. IIS can stream a
        /// large body in parts.
        /// </summary>
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { ResponseHeaders.Add(new[] { GetKnownResponseHeaderName(index), value }); }
        public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders.Add(new[] { name, value }); }
        public override void SendResponseFromMemory(byte[] data, int length) { ResponseBody.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                // The file is read into memory whole, and a negative length means up to its end.
                // IIS sends such a file from disk itself.
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                var read = file.Read(buffer, 0, buffer.Length);
                ResponseBody.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Flushes are ignored, and everything is kept until EndOfRequest returns it in one piece.
        /// IIS sends flushed output to the client at once.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest()
        {
            _callback.Complete(new Response { Status = Status, Headers = ResponseHeaders.ToArray(), Body = ResponseBody.ToArray() });
        }
    }
}
