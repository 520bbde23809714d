/*
 * Drives the web site's pages over HTTP through a Browser helper that keeps cookies between
 * requests, against a hosted core server whose data file holds the users, environments, profiles
 * and applications. Most tests share the one site of SiteFixture. A few tests start their own host
 * with changed settings, such as an unreachable site provider or delegated login, and dispose it
 * when done. Each test opens fresh browsers so sessions don't carry over, and uses two browsers
 * where the interplay of sessions is tested. The checks read redirect targets from the Location
 * header, page text, content types and cookies. The last two tests call helpers directly: building
 * select lists from XML, and checking that every page key used in the sources resolves in the flow
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using dtpx;
using Newtonsoft.Json;
using Norvedex.Tests;
using Xunit;

namespace WebSite.Tests
{
    // The sign-in and connection jobs of the web site (040), through its pages on the web host, against the core stand-in.
    public class SignInTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// With IClassFixture, xUnit builds one SiteFixture for the whole class, so every test here
        /// talks to the same running site.
        /// </summary>
        private readonly SiteFixture _f;

        public SignInTests(SiteFixture fixture) => _f = fixture;

        /// <summary>
        /// Each new Browser has an empty cookie jar, so it starts with no session.
        /// </summary>
        private Browser NewBrowser() => new Browser(_f.Site);

        [Fact]
        public void ApplicationStartLoadsTheFlowWhoseStartIsTheLoginPage()
        {
            // Requests are not followed by default, so the 302 and its target can be checked. The
            // start of the flow is the login page.
            var response = NewBrowser().Get("index.aspx?Env=Kq8v1Hn2Pz0E");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(response));
        }

        [Fact]
        public void LoginPageListsTheEnvironments()
        {
            var browser = NewBrowser();
            // follow: true goes on past the redirect, so the text is the login page's.
            string page = Browser.Text(browser.Get("index.aspx", follow: true));
            Assert.Contains("<option value=\"Kq8v1Hn2Pz0E\">Production</option><option value=\"Tf5wC7eV3sY2\">Training</option>", page);
            Assert.Contains("name=\"NorvedexUser\"", page);
        }

        [Fact]
        public void SignInGoesToMappingAndAWrongPasswordOrAnEmptyFieldBackToLoginWithTheMessage()
        {
            var browser = NewBrowser();
            // A failed sign-in redirects back to login, and the message only appears on the next
            // GET. The site must therefore keep the message between requests.
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(browser.SignIn("mary", "wrong")));
            Assert.Contains("<div class=\"error\">Invalid login name or password.", Browser.Text(browser.Get("login.aspx")));
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(browser.SignIn("", "")));
            Assert.Contains("<div class=\"error\">All fields are mandatory.</div>", Browser.Text(browser.Get("login.aspx")));
            // Two failed attempts on the same browser don't stop a valid sign-in from reaching the
            // mapping page.
            Assert.Equal(_f.Site.Url + "mapping.aspx", Browser.Location(browser.SignIn("mary", "Spring-2024")));
        }

        [Fact]
        public void AnExpiredPasswordIsChangedOnTheAccountPageThenTheFlowGoesOn()
        {
            var browser = NewBrowser();
            // An expired password sends the user to the account page instead of the mapping page.
            Assert.Equal(_f.Site.Url + "account.aspx", Browser.Location(browser.SignIn("tom", "Autumn-2023")));
            Assert.Contains("Your password has expired", Browser.Text(browser.Get("account.aspx")));
            // The form needs both password fields, a security question and its answer. submitlogin
            // names the button pressed.
            var done = browser.Post("account.aspx", "password1=Winter-2025&password2=Winter-2025&SecQuest=Pet&Answer=Rex&submitlogin=x", follow: true);
            Assert.Equal(_f.Site.Url + "mapping.aspx", done.RequestMessage.RequestUri.ToString());
            // Once the password is changed, the flow goes on to the mapping page with this user's
            // profiles.
            Assert.Contains(">Viewer</option>", Browser.Text(done));
        }

        [Fact]
        public void AnAccountIsActivatedFromItsLinkAndAWrongLinkIsRefused()
        {
            // An unknown InitTok is refused on the page itself, after any redirects.
            var wrong = NewBrowser().Get("account.aspx?InitTok=t_I4WRONGTOKEN1&Env=Kq8v1Hn2Pz0E", follow: true);
            Assert.Contains("This link is not valid", Browser.Text(wrong));

            var browser = NewBrowser();
            // The later posts carry no token, so the account page must keep the token from this
            // GET for the rest of the session.
            Assert.Contains("name=\"password1\"", Browser.Text(browser.Get("account.aspx?InitTok=t_I4A7vK2pQ9mX4w&Env=Kq8v1Hn2Pz0E")));
            // Unequal passwords give the message on the same response, with no redirect.
            Assert.Contains("The two passwords do not match.", Browser.Text(browser.Post("account.aspx", "password1=Summer-2026&password2=Summer-2027&SecQuest=Pet&Answer=Rex&submitlogin=x")));
            var done = browser.Post("account.aspx", "password1=Summer-2026&password2=Summer-2026&SecQuest=Pet&Answer=Rex&submitlogin=x", follow: true);
            Assert.Equal(_f.Site.Url + "mapping.aspx", done.RequestMessage.RequestUri.ToString());
            // A fresh browser signs in with the new password, which shows the password was saved.
            Assert.Equal(_f.Site.Url + "mapping.aspx", Browser.Location(NewBrowser().SignIn("nina", "Summer-2026")));
        }

        [Fact]
        public void ALostPasswordAsksTheSecurityQuestion()
        {
            var browser = NewBrowser();
            // Without a token, the account page shows the lost-password form.
            Assert.Contains("<select class=\"combo\"", Browser.Text(browser.Get("account.aspx")));
            // submitcontinue asks for the user's recorded question. submitreinitialize checks the
            // answer, right in one post and wrong in the next.
            Assert.Contains("<label for=\"answer\">Name of your first school?</label>", Browser.Text(browser.Post("account.aspx", "Env=Kq8v1Hn2Pz0E&Login=mary&submitcontinue=Continue")));
            Assert.Contains("No security question is recorded", Browser.Text(browser.Post("account.aspx", "Env=Kq8v1Hn2Pz0E&Login=nina&submitcontinue=Continue")));
            Assert.Contains("an activation link has been sent", Browser.Text(browser.Post("account.aspx", "Env=Kq8v1Hn2Pz0E&Login=mary&Answer=Glenmore&submitreinitialize=x")));
            Assert.Contains("<div class=\"error\">The answer is not right.</div>", Browser.Text(browser.Post("account.aspx", "Env=Kq8v1Hn2Pz0E&Login=mary&Answer=Elmwood&submitreinitialize=x")));
            // A site provider that can't be reached gives the page's failure text, not an error page.
            using (var down = _f.Start(new Dictionary<string, string> { ["NorvedexSiteProvider"] = "http://127.0.0.1:" + HostedProgram.FreePort() + "/NorvedexSSP" }))
                Assert.Contains("The password could not be recovered.", Browser.Text(new Browser(down).Post("account.aspx", "Env=Kq8v1Hn2Pz0E&Login=mary&submitcontinue=Continue")));
        }

        [Fact]
        public void MappingListsTheRepositoriesProfilesAndApplicationsOfTheUser()
        {
            var browser = NewBrowser();
            // The sign-in response isn't checked here, because the test only needs the session it
            // sets up.
            browser.SignIn("mary", "Spring-2024");
            string page = Browser.Text(browser.Get("mapping.aspx"));
            // data-for holds the repository ids an option belongs to, separated by spaces. An
            // application found under two repositories carries both ids.
            Assert.Contains("<option value=\"Rb3mA9cT1qW0\" data-for=\"\">Adoc</option>", page);
            Assert.Contains("<option value=\"P2hXz6Dd0Bi7\" data-for=\"Rb3mA9cT1qW0\">Architect</option>", page);
            Assert.Contains("<option value=\"O2bRt4Kx8Vc1\" data-for=\"Rb3mA9cT1qW0 P1gWy4Ec8Ah6\">Payroll</option>", page);
            // A profile that belongs to another user's data isn't listed.
            Assert.DoesNotContain(">Viewer<", page);
        }

        [Fact]
        public void ConnectOpensASessionAndRedirectsToTheDesktopShell()
        {
            var browser = NewBrowser();
            // After connecting, index.aspx serves the desktop shell instead of starting the
            // sign-in.
            var connected = browser.Connect();
            Assert.Equal(_f.Site.Url + "index.aspx", Browser.Location(connected));
            var cookies = browser.Cookies.GetCookies(new Uri(_f.Site.Url)).Cast<Cookie>().Select(c => c.Name).ToList();
            Assert.Contains("AuthToken", cookies);
            // The session cookie's name only starts with SessUID, so the check is by prefix.
            Assert.Contains(cookies, c => c.StartsWith("SessUID"));

            string shell = Browser.Text(browser.Get("index.aspx"));
            Assert.Contains("<title>JALRIRIO (Mary Brennan)</title>", shell);
            Assert.Contains("uri: \"service.aspx?data=generationType-standard|generator-73A074204ECA0734|object-D1aQr3Mn4Oc0&userdata=App-O1aPq2Lm3Nb0\"", shell);
            Assert.Contains("css: {\"desktopColor\":\"#1d4f91\"}", shell);
            // A link naming the session's own profile goes on; only another profile is "already connected".
            Assert.Equal(HttpStatusCode.Redirect, browser.Get("index.aspx?Profile=P1gWy4Ec8Ah6").StatusCode);
            Assert.Contains("already connected", Browser.Text(browser.Get("index.aspx?Profile=P2hXz6Dd0Bi7")));
        }

        [Fact]
        public void ConnectRecordsThatThePrivacyPolicyWasAccepted()
        {
            var browser = NewBrowser();
            // This user hasn't yet accepted the policy, so the mapping page shows the notice until
            // the connect below records the acceptance.
            browser.SignIn("paul", "Harbour-2024");
            Assert.Contains("By connecting you accept the privacy policy.", Browser.Text(browser.Get("mapping.aspx")));
            // CloseExisting=true lets the connect go ahead even if another session is open.
            Assert.Equal(_f.Site.Url + "index.aspx", Browser.Location(browser.Post("connect.aspx?CloseExisting=true", "Db=Rb3mA9cT1qW0&Profile=P2hXz6Dd0Bi7&App=O2bRt4Kx8Vc1")));
            Assert.DoesNotContain("privacy policy", Browser.Text(browser.Get("mapping.aspx")));
        }

        [Fact]
        public void ConnectToAProfileTheUserLacksGoesBackWithTheReason()
        {
            var browser = NewBrowser();
            browser.SignIn("mary", "Spring-2024");
            browser.Get("mapping.aspx");
            // The response isn't checked. The reason shows up on the login page that the flow goes
            // back to.
            browser.Post("connect.aspx", "Db=Rb3mA9cT1qW0&Profile=P3iYa8Ce2Cj8&App=O1aPq2Lm3Nb0");
            Assert.Contains("Role or profile [P3iYa8Ce2Cj8] not valid", Browser.Text(browser.Get("login.aspx")));
        }

        [Fact]
        public void DelegatedLoginTakesTheHostsWindowsUserThroughTheEnvironmentChoiceToTheDesktop()
        {
            // The core stand-in maps the web host's user (the process user) to mary, as its README says.
            var data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "data", "core.json")));
            // The first user's webUser becomes the account that this process runs under, which the
            // locally started site sees as its Windows user.
            data["users"][0]["webUser"] = Environment.UserName;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            using (var core = HostedProgram.Core(dataFile: file))
            using (var site = HostedProgram.Web("jalririo", new Dictionary<string, string> { ["NorvedexSiteProvider"] = core.Url + "/NorvedexSSP", ["DelegatedLogin"] = "1" }))
            {
                var browser = new Browser(site);
                var choice = browser.Get("index.aspx", follow: true);
                // The redirects end on the environment choice page, since no environment is given
                // yet.
                Assert.Equal(site.Url + "delegatedenv.aspx", choice.RequestMessage.RequestUri.ToString());
                Assert.Contains("<select name=\"Env\"", Browser.Text(choice));
                string chosen = Browser.Text(browser.Get("index.aspx?Env=Kq8v1Hn2Pz0E", follow: true));
                // Choosing an environment returns a page that refreshes to mapping.aspx after no
                // delay, instead of a 302.
                Assert.Contains("content=\"0;url=" + site.Url + "mapping.aspx\"", chosen);
                Assert.Contains(">Billing<", Browser.Text(browser.Get("mapping.aspx")));
                Assert.Equal(site.Url + "index.aspx", Browser.Location(browser.Post("connect.aspx", "Db=Rb3mA9cT1qW0&Profile=P1gWy4Ec8Ah6&App=O1aPq2Lm3Nb0")));
                Assert.Contains("<title>JALRIRIO (Mary Brennan)</title>", Browser.Text(browser.Get("index.aspx")));
            }
            File.Delete(file);
        }

        [Fact]
        public void AUserConnectedElsewhereIsToldSoAndMayConnectHereClosingTheOtherSession()
        {
            var other = NewBrowser();
            // The other browser connects as the same user first, so the next connection finds a
            // session already open.
            other.Connect();
            var browser = NewBrowser();
            browser.SignIn("mary", "Spring-2024");
            browser.Get("mapping.aspx");
            var told = browser.Post("connect.aspx", "Db=Rb3mA9cT1qW0&Profile=P1gWy4Ec8Ah6&App=O1aPq2Lm3Nb0");
            // The conflict is answered with a 200 page that offers a link, not with a redirect.
            Assert.Equal(HttpStatusCode.OK, told.StatusCode);
            Assert.Contains("You are already connected from another browser", Browser.Text(told));
            Assert.Contains("<a href=\"connect.aspx?CloseExisting=true\">", Browser.Text(told));

            // The request is built by hand so it can carry a Referer of connect.aspx, as following
            // the offered link would.
            var again = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, _f.Site.Url + "connect.aspx?CloseExisting=true");
            again.Headers.Referrer = new Uri(_f.Site.Url + "connect.aspx");
            Assert.Equal(_f.Site.Url + "index.aspx", Browser.Location(browser.Send(again)));
            Assert.Contains("<title>JALRIRIO (Mary Brennan)</title>", Browser.Text(browser.Get("index.aspx")));
            // The browser that connected first has had its session closed, and its relay request
            // is answered with ErrSession.
            Assert.Equal("ErrSession:text/xml", Browser.ContentType(other.Get("service.aspx?data=generationType-standard|generator-vlX4EQX)OvC1")));
        }

        [Fact]
        public void TheDefaultDocumentStartsTheSignInAndThePagesFilesAreServed()
        {
            var browser = NewBrowser();
            // The empty path and default.aspx both start the sign-in at the login page.
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(browser.Get("")));
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(browser.Get("default.aspx")));
            Assert.Equal("image/png", Browser.ContentType(browser.Get("resources/login/img/logo-H.png")));
            Assert.Contains("getElementById('desktop')", Browser.Text(browser.Get("script/desktop.js")));
        }

        [Fact]
        public void ThePostsOfAnotherSiteAreRefused()
        {
            var browser = NewBrowser();
            browser.Get("index.aspx");
            // A post whose Origin names another host is sent back to login without signing in. A
            // post with no Origin at all gets the same treatment.
            var foreign = browser.Post("megaauthentication.aspx", "Env=Kq8v1Hn2Pz0E&NorvedexUser=mary&passwd=Spring-2024", origin: "http://elsewhere.example");
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(foreign));
            var unsigned = browser.Post("megaauthentication.aspx", "Env=Kq8v1Hn2Pz0E&NorvedexUser=mary&passwd=Spring-2024", origin: null);
            Assert.Equal(_f.Site.Url + "login.aspx", Browser.Location(unsigned));
            // A refused post leaves no error message on the login page.
            Assert.DoesNotContain("error", Browser.Text(browser.Get("login.aspx")));
        }

        [Fact]
        public void RelayPagesNeedTheSessionAndTheCookieOfTheBrowserThatConnected()
        {
            var browser = NewBrowser();
            // Before any connection the relay answers ErrNoMoreSession.
            Assert.Equal("ErrNoMoreSession:text/html", Browser.ContentType(browser.Get("service.aspx?data=generationType-standard|generator-vlX4EQX)OvC1")));
            browser.Connect();
            Assert.Contains("Mary Brennan", Browser.Text(browser.Get("service.aspx?data=generationType-standard|generator-vlX4EQX)OvC1")));
            var uid = browser.Cookies.GetCookies(new Uri(_f.Site.Url)).Cast<Cookie>().First(c => c.Name.StartsWith("SessUID"));
            // With the session cookie's value replaced, the relay no longer finds the session, yet
            // index.aspx still shows the shell. The cookie is therefore checked by the relay.
            uid.Value = "another";
            Assert.Equal("Session not found.", Browser.Text(browser.Get("service.aspx?data=generationType-standard|generator-vlX4EQX)OvC1")));
            Assert.Contains("Mary Brennan", Browser.Text(browser.Get("index.aspx")));
        }

        [Fact]
        public void BuildSelectsListsSeveralChoicesGivesASingleOneAndReportsAnError()
        {
            string options = "", single = "";
            // With several entries, options gets one tag per entry and the matching id is marked
            // selected. single stays null, and names keep their HTML escaping.
            Assert.Null(Utilities.BuildSelects("<Envs><Env><Id>A</Id><Name>a &amp; b</Name></Env><Env><Id>B</Id><Name>b</Name></Env></Envs>", "Environment", ref options, ref single, "B"));
            Assert.Equal("<option value=\"A\">a &amp; b</option><option value=\"B\" selected=\"selected\">b</option>", options);
            Assert.Null(single);

            // With exactly one entry, options is null and single holds that entry's id.
            Assert.Null(Utilities.BuildSelects("<Envs><Env><Id>A</Id><Name>a</Name></Env></Envs>", "Environment", ref options, ref single, ""));
            Assert.Null(options);
            Assert.Equal("A", single);

            Assert.Null(Utilities.BuildSelects("<Envs></Envs>", "Environment", ref options, ref single, ""));
            Assert.Null(single);

            // An error document gives a message built from its description, and single receives
            // its code.
            string error = Utilities.BuildSelects("<error><description>Invalid security key</description><code>401</code></error>", "Environment", ref options, ref single, "");
            Assert.Equal("The Environment list could not be read: Invalid security key", error);
            Assert.Equal("401", single);
            // Text that isn't XML still gives the message, followed by the text itself.
            Assert.StartsWith("The Environment list could not be read: Unable to connect", Utilities.BuildSelects("Unable to connect to the remote server", "Environment", ref options, ref single, ""));
        }

        [Fact]
        public void EveryPageKeyThePagesGoToIsInTheFlow()
        {
            var flow = JsonConvert.DeserializeObject<AuthenticationFlow>(File.ReadAllText(Path.Combine(HostedProgram.Root, "040_part", "site", "authenticationflow.json")));
            // The regex captures the quoted second argument of each GetPageLocation call in the
            // sources and pages. "all.Error" is added by hand, and duplicates are dropped.
            var keys = Directory.GetFiles(Path.Combine(HostedProgram.Root, "040_part", "src"), "*.cs")
                .Concat(Directory.GetFiles(Path.Combine(HostedProgram.Root, "040_part", "site"), "*.aspx"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetPageLocation\\([^,]+,\\s*\"([^\"]+)\"\\)").Cast<Match>().Select(m => m.Groups[1].Value))
                .Concat(new[] { "all.Error" }).Distinct().ToList();
            // The exact count means that adding a page key anywhere changes this number and makes
            // the test fail until it is updated.
            Assert.Equal(9, keys.Count);
            foreach (string key in keys) Assert.EndsWith(".aspx", flow.GetLocation(key));
            Assert.Equal("login.aspx", flow.GetStart(""));
            Assert.Equal("delegatedlogin.aspx", flow.GetStart("1"));
            // An unknown key throws KeyNotFoundException instead of returning null.
            Assert.Throws<KeyNotFoundException>(() => flow.GetLocation("connect.Unknown"));
        }
    }
}
