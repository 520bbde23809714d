// Stand-in for IIS: serves ASP.NET applications, each under a virtual path from an assembled folder
// out/<program>/, over HttpListener on 127.0.0.1. Usage: WebHost.exe [--port N] /vpath=folder ...
// A program whose Web.config sets <authentication mode="Windows"/> gets the process user as its request user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Mono.Unix;
using Mono.Unix.Native;

namespace WebHost
{
    [Serializable]
    public class Request
    {
        public string Verb, Path, Query, RemoteAddress, LocalAddress;
        public int LocalPort, RemotePort;
        public string[][] Headers;
        public byte[] Body;
    }

    [Serializable]
    public class Response
    {
        public int Status = 200;
        public string StatusText = "OK";
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    public static class Program
    {
        private static readonly string[] DefaultDocuments = { "Default.htm", "Default.asp", "index.htm", "index.html", "iisstart.htm", "default.aspx" };

        public static int Main(string[] args)
        {
            int port = 8800;
            var apps = new List<KeyValuePair<string, AppHost>>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") { port = int.Parse(args[++i]); continue; }
                int eq = args[i].IndexOf('=');
                string vpath = "/" + args[i].Substring(0, eq).Trim('/');
                string dir = Path.GetFullPath(args[i].Substring(eq + 1));
                // The host class is loaded in the application's domain from its bin folder.
                File.Copy(typeof(Program).Assembly.Location, Path.Combine(dir, "bin", "WebHost.exe"), true);
                var host = (AppHost)ApplicationHost.CreateApplicationHost(typeof(AppHost), vpath, dir);
                apps.Add(new KeyValuePair<string, AppHost>(vpath, host));
            }
            apps.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length));

            var listener = new HttpListener();
            // Only the loopback address is listened on, and only over HTTP, unlike an IIS site,
            // whose default binding takes every address.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            foreach (var app in apps)
                Console.WriteLine("http://127.0.0.1:" + port + app.Key);
            // As IIS does when it stops, each application is shut down (its end and disposal run) before the host exits.
            new Thread(() =>
            {
                UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                foreach (var app in apps)
                {
                    try
                    {
                        app.Value.Stop();
                        for (int i = 0; i < 100 && app.Value.Alive; i++) Thread.Sleep(100);
                    }
                    catch (Exception) { }
                }
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context, apps));
            }
        }

        private static void Serve(HttpListenerContext context, List<KeyValuePair<string, AppHost>> apps)
        {
            var response = context.Response;
            try
            {
                string path = context.Request.Url.LocalPath;
                var app = apps.FirstOrDefault(a => path.Equals(a.Key, StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith(a.Key + "/", StringComparison.OrdinalIgnoreCase));
                if (app.Value == null)
                {
                    // The host's own root has no default document and no directory listing.
                    response.StatusCode = path == "/" ? 403 : 404;
                    return;
                }
                // As IIS does: an application's bare name is redirected to its folder, and a folder is
                // served by its first default document.
                if (path.Length == app.Key.Length)
                {
                    response.StatusCode = 301;
                    response.RedirectLocation = path + "/" + context.Request.Url.Query;
                    return;
                }
                bool folder = path.EndsWith("/");
                if (folder)
                {
                    string dir = Path.Combine(app.Value.Folder, path.Substring(app.Key.Length + 1));
                    path += DefaultDocuments.FirstOrDefault(d => File.Exists(Path.Combine(dir, d))) ?? "";
                }
                var request = context.Request;
                // The request body is read whole into memory before the application runs and
                // handed over as preloaded, unlike IIS, which lets the application read a large
                // body as it arrives.
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                var result = app.Value.Process(new Request
                {
                    Verb = request.HttpMethod,
                    Path = app.Key + path.Substring(app.Key.Length),
                    Query = request.Url.Query.TrimStart('?'),
                    Headers = request.Headers.AllKeys.Select(k => new[] { k, request.Headers[k] }).ToArray(),
                    Body = body.ToArray(),
                    RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                    RemotePort = request.RemoteEndPoint.Port,
                    LocalAddress = request.LocalEndPoint.Address.ToString(),
                    LocalPort = request.LocalEndPoint.Port,
                });
                // A folder with no default document that the application doesn't answer: no directory listing.
                if (folder && path.EndsWith("/") && result.Status == 404) { result.Status = 403; result.StatusText = "Forbidden"; }
                response.StatusCode = result.Status;
                response.StatusDescription = result.StatusText ?? "";
                foreach (var header in result.Headers)
                {
                    if (header[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                        || header[0].Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                        || header[0].Equals("Connection", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (header[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = header[1];
                    else if (header[0].Equals("Location", StringComparison.OrdinalIgnoreCase)) response.RedirectLocation = header[1];
                    else response.Headers.Add(header[0], header[1]);
                }
                response.ContentLength64 = result.Body.Length;
                response.OutputStream.Write(result.Body, 0, result.Body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { response.Close(); } catch { }
            }
        }
    }

    /// <summary>Lives in the application's domain and runs each request through HttpRuntime.</summary>
    public class AppHost : MarshalByRefObject
    {
        public AppHost()
        {
            if (WorkerRequest.WindowsAuthentication) HttpApplication.RegisterModule(typeof(WindowsUserModule));
        }

        public override object InitializeLifetimeService() => null;

        /// <summary>Starts the application's shutdown; once its domain is unloaded, a call throws.</summary>
        public void Stop() => HttpRuntime.UnloadAppDomain();

        public bool Alive => true;

        public string Folder => HttpRuntime.AppDomainAppPath;

        public Response Process(Request request)
        {
            var worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne();
            worker.Result.Body = worker.Output.ToArray();
            return worker.Result;
        }
    }

    /// <summary>Windows authentication, which Mono's System.Web lacks: the request user is the process user.</summary>
    public class WindowsUserModule : IHttpModule
    {
        public void Init(HttpApplication app) => app.AuthenticateRequest += (s, e) =>
            ((HttpApplication)s).Context.User = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());

        public void Dispose() { }
    }

    public class WorkerRequest : SimpleWorkerRequest
    {
        private readonly Request _request;
        private readonly string _filePath, _pathInfo;
        public readonly Response Result = new Response();
        public readonly MemoryStream Output = new MemoryStream();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        internal static readonly bool WindowsAuthentication = IsWindowsAuthentication();

        public WorkerRequest(Request request)
            : base(request.Path.Substring(Math.Min(request.Path.Length, HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/').Length + 1)),
                   request.Query, TextWriter.Null)
        {
            _request = request;
            // The file path ends at the first segment with an extension; what follows is path info.
            var match = System.Text.RegularExpressions.Regex.Match(request.Path, @"^(.*?/[^/]*\.[^/]*)(/.*)?$");
            _filePath = match.Success ? match.Groups[1].Value : request.Path;
            _pathInfo = match.Success ? match.Groups[2].Value : "";
        }

        private static bool IsWindowsAuthentication()
        {
            var section = (System.Web.Configuration.AuthenticationSection)System.Web.Configuration.WebConfigurationManager.GetSection("system.web/authentication");
            return section != null && section.Mode == System.Web.Configuration.AuthenticationMode.Windows;
        }

        private string Header(string name) => _request.Headers.FirstOrDefault(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase))?[1];

        public override string GetHttpVerbName() => _request.Verb;
        public override string GetUriPath() => _request.Path;
        public override string GetFilePath() => _filePath;
        public override string GetPathInfo() => _pathInfo;
        public override string GetFilePathTranslated() => MapPath(_filePath);
        public override string GetRawUrl() => _request.Path + (string.IsNullOrEmpty(_request.Query) ? "" : "?" + _request.Query);
        public override string GetQueryString() => _request.Query;
        public override byte[] GetQueryStringRawBytes() => System.Text.Encoding.UTF8.GetBytes(_request.Query ?? "");
        public override string GetRemoteAddress() => _request.RemoteAddress;
        public override int GetRemotePort() => _request.RemotePort;
        public override string GetLocalAddress() => _request.LocalAddress;
        public override int GetLocalPort() => _request.LocalPort;
        public override string GetServerName() => (Header("Host") ?? "127.0.0.1").Split(':')[0];
        public override string GetKnownRequestHeader(int index) => Header(GetKnownRequestHeaderName(index));
        public override string GetUnknownRequestHeader(string name) => Header(name);

        public override string[][] GetUnknownRequestHeaders() =>
            _request.Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();

        public override byte[] GetPreloadedEntityBody() => _request.Body;
        public override int GetPreloadedEntityBodyLength() => _request.Body.Length;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int GetTotalEntityBodyLength() => _request.Body.Length;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;
        public override int ReadEntityBody(byte[] buffer, int offset, int size) => 0;

        public override IntPtr GetUserToken() =>
            WindowsAuthentication ? System.Security.Principal.WindowsIdentity.GetCurrent().Token : IntPtr.Zero;

        public override string GetServerVariable(string name)
        {
            // No handshake with the client takes place: every request is reported as the process
            // user with AUTH_TYPE Negotiate, whereas IIS first answers a client with a 401
            // Negotiate challenge and then reports that client's own account.
            if (WindowsAuthentication && (name == "LOGON_USER" || name == "AUTH_USER" || name == "REMOTE_USER"))
                return Environment.UserName;
            if (WindowsAuthentication && name == "AUTH_TYPE")
                return "Negotiate";
            return base.GetServerVariable(name);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Result.Status = statusCode;
            Result.StatusText = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) =>
            Result.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });

        public override void SendUnknownResponseHeader(string name, string value) =>
            Result.Headers.Add(new[] { name, value });

        public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(buffer, 0, buffer.Length);
                Output.Write(buffer, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
            {
                file.Seek(offset, SeekOrigin.Begin);
                file.CopyTo(Output);
            }
        }

        /// <summary>
        /// Flushes do nothing and all output is collected in Output, so a client gets nothing until
        /// the request ends, unlike IIS, which sends flushed output at once.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest() => Done.Set();

        // An application whose start throws is answered with its error page and this call, not EndOfRequest.
        public override void CloseConnection() => Done.Set();
    }
}
