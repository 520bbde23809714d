using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Norvedex.Tests;

namespace WebSite.Tests
{
    /// <summary>The core stand-in on a free port, and the web site (040) on the web host pointed at it.</summary>
    public sealed class SiteFixture : IDisposable
    {
        public readonly string CoreUrl;
        public readonly HostedProgram Site;
        private readonly HostedProgram _core;

        public SiteFixture()
        {
            _core = HostedProgram.Core();
            CoreUrl = _core.Url;
            Site = Start(null);
        }

        /// <summary>The site with its site provider setting pointed at the stand-in, and these other settings.</summary>
        public HostedProgram Start(IDictionary<string, string> settings)
        {
            var all = new Dictionary<string, string> { ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP" };
            if (settings != null) foreach (var s in settings) all[s.Key] = s.Value;
            return HostedProgram.Web("jalririo", all);
        }

        public void Dispose()
        {
            Site.Dispose();
            _core.Dispose();
        }
    }

    /// <summary>A browser on the site: its cookies, a current browser's user agent, and the site as origin of its posts.</summary>
    public sealed class Browser
    {
        public const string UserAgent = "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0";
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient _client;
        private readonly string _site;

        public Browser(HostedProgram site)
        {
            _site = site.Url;
            _client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
            _client.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
        }

        public HttpResponseMessage Get(string page, bool follow = false) => Send(new HttpRequestMessage(HttpMethod.Get, _site + page), follow);

        public HttpResponseMessage Post(string page, string form, bool follow = false, string origin = "site")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _site + page) { Content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded") };
            if (origin != null) request.Headers.Add("Origin", origin == "site" ? new Uri(_site).GetLeftPart(UriPartial.Authority) : origin);
            return Send(request, follow);
        }

        /// <summary>Sends; with follow, goes on to the pages it is redirected to, as a browser does (a GET each).</summary>
        public HttpResponseMessage Send(HttpRequestMessage request, bool follow = false)
        {
            var response = _client.SendAsync(request).Result;
            for (int i = 0; follow && i < 10 && (int)response.StatusCode == 302; i++)
                response = _client.GetAsync(new Uri(response.RequestMessage.RequestUri, response.Headers.Location)).Result;
            return response;
        }

        public static string Location(HttpResponseMessage response) => response.Headers.Location?.ToString() ?? "";

        public static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>The content type as sent (the site's error types, "ErrSession:text/html", are no media types).</summary>
        public static string ContentType(HttpResponseMessage response) =>
            response.Content.Headers.TryGetValues("Content-Type", out var values) ? string.Join(",", values) : null;

        /// <summary>Signs in (302 to the flow's next page).</summary>
        public HttpResponseMessage SignIn(string login, string password, string env = "Kq8v1Hn2Pz0E")
        {
            Get("index.aspx");
            return Post("megaauthentication.aspx", "Env=" + env + "&NorvedexUser=" + login + "&passwd=" + Uri.EscapeDataString(password));
        }

        /// <summary>Signs in (as mary) and connects to Adoc and Billing with the profile (Administrator), closing the user's other sessions.</summary>
        public HttpResponseMessage Connect(string login = "mary", string password = "Spring-2024", string profile = "P1gWy4Ec8Ah6")
        {
            SignIn(login, password);
            Get("mapping.aspx");
            return Post("connect.aspx?CloseExisting=true", "Db=Rb3mA9cT1qW0&Profile=" + profile + "&App=O1aPq2Lm3Nb0&Workspace=");
        }
    }
}
