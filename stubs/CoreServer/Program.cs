// Stand-in for the core product's servers, plain, in one program on 127.0.0.1 over HttpListener:
// the site provider (/NorvedexSSP/*.mgsp), the web access server (/mwas/*.mwas), the server
// supervisor (SupervisorServices.aspx) and a licence server that refuses every request (/licence/...).
// Usage: CoreServer.exe [--port 8700] [--data path/to/core.json]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace CoreServer
{
    /// <summary>One incoming request: path, query and body text.</summary>
    public class Call
    {
        public string Path;
        public string Method;
        public NameValueCollection Query;
        public string Body;
        public string Url;

        public string this[string name] => Query[name];
    }

    /// <summary>What a handler answers.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain";
        public byte[] Content = new byte[0];
        public string FileName;
        public string Location;

        public static Reply Text(string text, string contentType = "text/plain", int status = 200) =>
            new Reply { Status = status, ContentType = contentType, Content = Encoding.UTF8.GetBytes(text ?? "") };

        public static Reply Bytes(byte[] content, string contentType, string fileName = null) =>
            new Reply { ContentType = contentType, Content = content, FileName = fileName };

        /// <summary>The core product's error reply: content type Err&lt;category&gt;:text/xml and an XML description.</summary>
        public static Reply Error(string category, string description, int code, Call call) =>
            Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><error><description>" + SecurityElement.Escape(description) + "</description>"
                + "<code>" + code + "</code><pid>" + System.Diagnostics.Process.GetCurrentProcess().Id + "</pid>"
                + "<request><host>" + Dns.GetHostName() + "</host><url>" + SecurityElement.Escape(call.Url) + "</url></request></error>",
                "Err" + category + ":text/xml");
    }

    public static class Program
    {
        public static CoreData Data;
        public static int Port;
        public static string BaseUrl => "http://127.0.0.1:" + Port;
        public static string Version => typeof(Program).Assembly.GetName().Version.ToString();

        static SiteProvider siteProvider;
        static WebAccessServer webAccess;
        static Supervisor supervisor;

        public static int Main(string[] args)
        {
            Port = 8700;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "core.json");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") Port = int.Parse(args[++i]);
                else if (args[i] == "--data") dataFile = args[++i];
            }

            Data = CoreData.Load(dataFile);
            webAccess = new WebAccessServer(Data);
            BridgeMacro.Register(webAccess);
            QuestionnaireMacro.Register(webAccess);
            SiteGenerators.Register(webAccess, Data);
            JobMacros.Register(webAccess, Data);
            siteProvider = new SiteProvider(Data, webAccess);
            supervisor = new Supervisor(Data, webAccess);

            var listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Console.WriteLine("CoreServer listening on " + BaseUrl + " (data " + Path.GetFullPath(dataFile) + ")");
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
        }

        static void Serve(HttpListenerContext context)
        {
            Reply reply;
            var call = new Call
            {
                Path = context.Request.Url.AbsolutePath,
                Method = context.Request.HttpMethod,
                Query = context.Request.QueryString,
                Url = context.Request.Url.ToString()
            };
            try
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    call.Body = reader.ReadToEnd();
                }
                reply = Route(call);
            }
            catch (Exception ex)
            {
                reply = Reply.Error("Internal", ex.Message, 500, call);
            }

            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                if (reply.FileName != null)
                {
                    response.AddHeader("Content-Disposition", "attachment; filename=\"" + reply.FileName + "\"");
                }
                if (reply.Location != null) response.RedirectLocation = reply.Location;
                response.ContentLength64 = reply.Content.Length;
                response.OutputStream.Write(reply.Content, 0, reply.Content.Length);
                response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("CoreServer: reply to " + call.Url + " failed: " + ex.Message);
            }
        }

        static Reply Route(Call call)
        {
            string path = call.Path;
            string lower = path.ToLowerInvariant();
            if (lower.EndsWith("/supervisorservices.aspx"))
            {
                return supervisor.Handle(call);
            }
            if (lower.StartsWith("/licence/") || lower == "/licence")
            {
                // The licence server refuses whatever it is sent.
                return Reply.Text("{\"result\":\"refused\",\"message\":\"The licence server refuses the request " + call.Method + " "
                    + path.Substring("/licence".Length) + ": no licence can be granted by this server.\"}", "application/json", 403);
            }
            // As IIS does for the site provider's folder: the bare name is redirected to the folder, which has no default document.
            if (lower == "/norvedexssp") return new Reply { Status = 301, Location = path + "/" };
            if (lower == "/norvedexssp/") return Reply.Text("Forbidden: directory listing denied", "text/plain", 403);
            string service = System.IO.Path.GetFileNameWithoutExtension(path);
            // The diagnostic reports a wrong key as its failed first step.
            if (lower == "/norvedexssp/diag.mgsp") return siteProvider.Handle(service, call);
            if (lower.StartsWith("/norvedexssp/") && lower.EndsWith(".mgsp"))
            {
                return CheckKey(call) ?? siteProvider.Handle(service, call);
            }
            if (lower.StartsWith("/mwas/") && lower.EndsWith(".mwas"))
            {
                return CheckKey(call) ?? webAccess.Handle(service, call);
            }
            if (ApplicationServer.Routes(path)) return ApplicationServer.Handle(call, webAccess);
            return Reply.Text("Not found: " + path, "text/plain", 404);
        }

        /// <summary>The site provider and web access server answer only calls carrying the data's security key.</summary>
        static Reply CheckKey(Call call) =>
            call["skey"] == Data.SecurityKey ? null : Reply.Error("Security", "Invalid security key", 401, call);
    }
}
