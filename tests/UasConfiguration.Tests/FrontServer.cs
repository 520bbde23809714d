using System;
using System.Net;
using System.Threading;
using Norvedex.Tests;

namespace UasConfiguration.Tests
{
    /// <summary>
    /// For the reachability rules: a front server whose paths /{head}-{get}/... answer HEAD and GET with
    /// those statuses (any other path 200), beside the core stand-in, whose site provider the settings name.
    /// </summary>
    public sealed class FrontServer : IDisposable
    {
        /// <summary>The core stand-in's security key (its data file's).</summary>
        public const string GoodKey = "7F3A9C21B4D84E6A";
        public readonly HostedProgram Core = HostedProgram.Core();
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
                int status = 200;
                string[] statuses = request.Url.AbsolutePath.Trim('/').Split('/')[0].Split('-');
                if (statuses.Length == 2 && int.TryParse(statuses[0], out int head) && int.TryParse(statuses[1], out int get))
                {
                    status = request.HttpMethod == "HEAD" ? head : get;
                }
                context.Response.StatusCode = status;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
            Core.Dispose();
        }
    }
}
