using System;
using System.Net;
using System.Text;
using System.Threading;
using Norvedex.Tests;

namespace UasConfiguration.Tests
{
    /// <summary>
    /// The machines the settings point at, for the tests: a front server answering every path, and
    /// the site provider's diagnostic (/NorvedexSSP/diag.mgsp) accepting the key GoodKey. A path
    /// starting /{head}-{get}/ answers HEAD and GET with those statuses.
    /// </summary>
    public sealed class FrontServer : IDisposable
    {
        public const string GoodKey = "7F3A9C21B4D84E6A";
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url;

        public FrontServer()
        {
            int port = HostedProgram.FreePort();
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch (Exception) { return; }
                var request = context.Request;
                string body = "";
                int status = 200;
                string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
                string[] statuses = segments[0].Split('-');
                if (request.Url.AbsolutePath.EndsWith("/NorvedexSSP/diag.mgsp"))
                {
                    bool good = request.QueryString["skey"] == GoodKey;
                    body = "{\"Steps\":[{\"name\":\"Security key\",\"result\":" + (good ? 1 : 0) + ",\"message\":\"" + (good ? "Security key accepted." : "Invalid security key") + "\"}]}";
                }
                else if (statuses.Length == 2 && int.TryParse(statuses[0], out int head) && int.TryParse(statuses[1], out int get))
                {
                    status = request.HttpMethod == "HEAD" ? head : get;
                }
                var bytes = Encoding.UTF8.GetBytes(request.HttpMethod == "HEAD" ? "" : body);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
