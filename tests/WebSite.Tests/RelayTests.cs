/*
 * Drives the web site's pages over HTTP through a class fixture that keeps one hosted site and its
 * core service up for every test in the class. A Browser keeps cookies between calls, so a session
 * opened by Connect is used by the requests that follow. Many tests first call a page from a fresh
 * Browser, expecting "ErrNoMoreSession" with "Session not found.", then connect and check the
 * page's answers. Errors come back as a Content-Type starting with "Err", so the tests read the
 * raw header and body together. The last tests call the static Utilities helpers directly.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using dtpx.service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebSite.Tests
{
    // The relay and system pages of the web site (040) the desktop calls with a session open, through the web host, against the core stand-in.
    public class RelayTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// A standard generation with generator and object in one pipe-separated data value; later
        /// tests use it as a probe that returns the desktop while the session lives and "Session
        /// not found." once it has ended.
        /// </summary>
        private const string Desktop = "service.aspx?data=generationType-standard|generator-73A074204ECA0734|object-D1aQr3Mn4Oc0";
        private readonly SiteFixture _f;

        public RelayTests(SiteFixture fixture) => _f = fixture;

        /// <summary>
        /// Each call gets a new cookie jar and signs in with Connect's defaults; Connect posts
        /// CloseExisting=true, so a new connection closes the same account's earlier sessions.
        /// </summary>
        private Browser Connected()
        {
            var browser = new Browser(_f.Site);
            browser.Connect();
            return browser;
        }

        /// <summary>
        /// Joins type and body with a space, so "ErrNoMoreSession:text/html" and "Session not
        /// found." compare as one string; it is used for other error types as well.
        /// </summary>
        private static string NoSession(HttpResponseMessage response) =>
            Browser.ContentType(response) + " " + Browser.Text(response);

        /// <summary>
        /// Content headers such as Expires and Content-Disposition sit on the content, not the
        /// response, so both collections are searched; the second lookup runs only if the first
        /// fails, several values are joined with commas, and null means absent.
        /// </summary>
        private static string Header(HttpResponseMessage response, string name) =>
            response.Headers.TryGetValues(name, out var v) || response.Content.Headers.TryGetValues(name, out v) ? string.Join(",", v) : null;

        [Fact]
        public void ServiceRelaysAMacroCallAndDecodesBinaryReplies()
        {
            var browser = Connected();
            var desktop = JObject.Parse(Browser.Text(browser.Get(Desktop + "&userdata=App-O1aPq2Lm3Nb0")));
            Assert.Equal("Billing", (string)desktop["application"]["name"]);
            Assert.Equal("Administrator", (string)desktop["profile"]["name"]);
            var image = browser.Get("service.aspx?data=generationType-resource|object-library.gif");
            Assert.Equal("image/gif", Browser.ContentType(image));
            // Comparing the first six bytes with the GIF signature shows the body arrives as image
            // bytes, not as text.
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(image.Content.ReadAsByteArrayAsync().Result, 0, 6));
            var unknown = browser.Get("service.aspx?data=generationType-standard|generator-0000000000000000");
            // An unknown generator is reported through the error content type rather than through
            // the status code.
            Assert.Equal("ErrMacro:text/xml", Browser.ContentType(unknown));
            Assert.Contains("Unknown generator macro 0000000000000000", Browser.Text(unknown));
        }

        [Fact]
        public void ServiceChecksANewPasswordBeforeAnySession()
        {
            var browser = new Browser(_f.Site);
            // Without a session the check is refused; visiting the account page with an init token
            // and environment is enough to let it run.
            Assert.Equal("ErrNoMoreSession:text/html Session not found.", NoSession(CheckPassword(browser, "Long-enough-1")));
            browser.Get("account.aspx?InitTok=t_I4A7vK2pQ9mX4w&Env=Kq8v1Hn2Pz0E");
            Assert.Equal("{\"Error\":\"\",\"Valid\":true}", Browser.Text(CheckPassword(browser, "Long-enough-1")));
            Assert.Equal("{\"Error\":\"PasswordTooShort\",\"Valid\":false}", Browser.Text(CheckPassword(browser, "short")));
        }

        private HttpResponseMessage CheckPassword(Browser browser, string password)
        {
            // The single form field carries the command as JSON; the password is put into it as
            // given.
            var request = new HttpRequestMessage(HttpMethod.Post, _f.Site.Url + "service.aspx")
            {
                Content = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("norvedex", "{\"cmd\":\"CheckPwd\",\"Password\":\"" + password + "\"}") })
            };
            request.Headers.Add("SSP_USER_OPTIONS_MODE", "POST");
            // Sent through Send rather than Post, so no Origin header is added.
            return browser.Send(request);
        }

        [Fact]
        public void ObjectGivesFormsWizardAttributeValuesAndTheHtmlViewer()
        {
            Assert.Equal("ErrNoMoreSession:text/html Session not found.", NoSession(new Browser(_f.Site).Post("object.aspx", "completeRequest=O1aPq2Lm3Nb0")));
            var browser = Connected();
            Assert.Equal("{\"id\":\"O1aPq2Lm3Nb0\",\"type\":\"Application\",\"name\":\"Billing\"}", Browser.Text(browser.Post("object.aspx", "completeRequest=O1aPq2Lm3Nb0")));
            var wizard = browser.Post("object.aspx", "propertieswizardjson=" + Uri.EscapeDataString("{\"objectId\":\"O2bRt4Kx8Vc1\"}"));
            Assert.Equal("Application Payroll", (string)JObject.Parse(Browser.Text(wizard))["title"]);
            // Found only through Header's fallback to content headers.
            Assert.Equal("0", Header(wizard, "Expires"));
            Assert.Contains("{\"attribute\":\"Desktop\",\"value\":\"D1aQr3Mn4Oc0\"}", Browser.Text(browser.Post("object.aspx", "gettattvalues=O1aPq2Lm3Nb0")));
            var viewer = browser.Get("object.aspx?htmlviewer=1&object_id=O4dTv8Hz2Xe3&formateur_id=a206a2074b2b0000&metaclass_id=Org-Unit");
            Assert.Equal("text/html; charset=utf-8", Browser.ContentType(viewer));
            Assert.StartsWith("<html><body><h1>Finance</h1>", Browser.Text(viewer));
            // An unknown object id gives a generation error type.
            Assert.Equal("ErrGeneration:text/html", Browser.ContentType(browser.Post("object.aspx", "completeRequest=Nothing")));
        }

        [Fact]
        public void BinaryImageSendsResourcesWithTheirCachingHeaders()
        {
            Assert.Equal("ErrNoMoreSession:text/html Session not found.", NoSession(new Browser(_f.Site).Get("binaryimage.aspx?data=generationType-resource|object-library.gif")));
            var browser = Connected();
            var image = browser.Get("binaryimage.aspx?data=generationType-resource|object-library.gif&reloaddiagram=true");
            Assert.Equal("image/gif", Browser.ContentType(image));
            // The resource's length in bytes, checked to show the whole file is sent.
            Assert.Equal(43, image.Content.ReadAsByteArrayAsync().Result.Length);
            // Resources are sent as private, whereas the generated drawing below must be
            // revalidated.
            Assert.Equal("private", Header(image, "Cache-Control"));
            Assert.Equal("filename=\"library.gif\"", Header(image, "Content-Disposition"));
            // userdata carries "cmd=svg" URL-encoded, so the pipe-separated data value is not
            // split by it.
            var drawing = browser.Get("binaryimage.aspx?data=generationType-standard|generator-C295C3AA49700003|object-O1aPq2Lm3Nb0&userdata=cmd%3Dsvg");
            Assert.Equal("image/svg+xml", Browser.ContentType(drawing));
            Assert.Equal("must-revalidate, post-check=0, pre-check=0", Header(drawing, "Cache-Control"));
            Assert.Equal("filename=\"O1aPq2Lm3Nb0\"", Header(drawing, "Content-Disposition"));
        }

        [Fact]
        public void TreeLoaderGivesTheTreeAndLists()
        {
            var browser = Connected();
            // Root lists metaclass nodes whose ids take the form "type:" plus the name; they are
            // not leaves.
            Assert.Contains("{\"id\":\"type:Org-Unit\",\"text\":\"Org-Unit\",\"leaf\":false}", Browser.Text(browser.Post("treeloader.aspx", "data=root")));
            Assert.Equal("[{\"id\":\"O1aPq2Lm3Nb0\",\"text\":\"Billing\",\"leaf\":true},{\"id\":\"O2bRt4Kx8Vc1\",\"text\":\"Payroll\",\"leaf\":true}]",
                Browser.Text(browser.Post("treeloader.aspx", "data=type:Application")));
            // With list=1 the data is "type=Process" encoded, and the first row of "data" holds
            // the values.
            Assert.Equal(new[] { "Invoice approval", "Process" }, JObject.Parse(Browser.Text(browser.Post("treeloader.aspx?list=1", "data=type%3DProcess")))["data"][0].ToObject<string[]>());
            var none = browser.Post("treeloader.aspx", "node=root");
            // Without the data field the type is a bare "ErrServer" with no media part, and the
            // body holds the message.
            Assert.Equal("ErrServer Invalid Request. No data POST parameter available", NoSession(none));
        }

        [Fact]
        public void DrwcmdAnswersDiagramCommands()
        {
            var browser = Connected();
            var shapes = JArray.Parse(Browser.Text(browser.Get("drwcmd.aspx?diag=O1aPq2Lm3Nb0&cmd=shapes")));
            Assert.Equal(4, shapes.Count);
            Assert.Equal("Billing", (string)shapes[0]["name"]);
            var svg = browser.Post("drwcmd.aspx?diag=O1aPq2Lm3Nb0", "cmd=svg");
            // The svg command posted answers as multipart/mixed, with the shape's label among the
            // parts.
            Assert.StartsWith("multipart/mixed", Browser.ContentType(svg));
            Assert.Contains("<text x=\"160\" y=\"154\">Billing</text>", Browser.Text(svg));
            Assert.Equal("ErrGeneration:text/html <p>Unknown diagram Nothing</p>", NoSession(browser.Get("drwcmd.aspx?diag=Nothing&cmd=svg")));
        }

        [Fact]
        public void ExtrefDownloadsAFile()
        {
            var browser = Connected();
            var file = browser.Get("extref.aspx?data=generationType-file|object-invoice-policy.txt&filename=policy.txt");
            // The file name is given both plainly and in the UTF-8 extended form.
            Assert.Equal("attachment; filename=\"policy.txt\"; filename*=UTF-8''policy.txt", Header(file, "Content-Disposition"));
            Assert.StartsWith("Invoice policy\nInvoices above 10,000", Browser.Text(file));
            Assert.Equal("ErrGeneration:text/html <p>No resource nothing.txt</p>", NoSession(browser.Get("extref.aspx?data=generationType-file|object-nothing.txt&filename=x.txt")));
        }

        [Fact]
        public void HeartbeatKeepsTheSessionUntilItSaysCloseThenEndsIt()
        {
            Assert.Equal("ErrNoMoreSession:text/html Session not found.", NoSession(new Browser(_f.Site).Post("heartbeat_service.aspx", "norvedex={}")));
            var browser = Connected();
            string heartbeat = "heartbeat_service.aspx?data=generationType-standard|generator-Heartbeat";
            // With 3 idle against a timeout of 20 the reply is alive and the desktop still
            // answers; with 25 the reply is close and the session is gone.
            Assert.Equal("<reply><heartbeat>alive</heartbeat><timeout>20</timeout></reply>", Browser.Text(browser.Post(heartbeat, "norvedex=" + Uri.EscapeDataString("{\"idle\":3}"))));
            Assert.Contains("Billing", Browser.Text(browser.Get(Desktop)));
            Assert.Equal("<reply><heartbeat>close</heartbeat><timeout>20</timeout></reply>", Browser.Text(browser.Post(heartbeat, "norvedex=" + Uri.EscapeDataString("{\"idle\":25}"))));
            Assert.Equal("Session not found.", Browser.Text(browser.Get(Desktop)));
        }

        [Fact]
        public void PasswordServiceEndsTheSessionOfTheAccountItLocks()
        {
            var browser = new Browser(_f.Site);
            // Connects as a second account with its own profile, so locking it leaves the default
            // account for the other tests.
            browser.Connect("paul", "Harbour-2024", "P2hXz6Dd0Bi7");
            string password = "password_service.aspx?data=generationType-standard|generator-0A26344F4FCEF856";
            Assert.Equal("ErrMacro:text/xml", Browser.ContentType(browser.Post(password, "norvedex=" + Uri.EscapeDataString("{\"cmd\":\"Unknown\"}"))));
            // A short password is refused without locking the account.
            Assert.Equal("{\"Error\":\"PasswordTooShort\",\"AccountLocked\":false}", Browser.Text(browser.Post(password, "norvedex=" + Uri.EscapeDataString("{\"cmd\":\"ExecAccountInit\",\"Password\":\"short\"}"))));
            var locked = JObject.Parse(Browser.Text(browser.Post(password, "norvedex=" + Uri.EscapeDataString("{\"cmd\":\"ExecAccountInit\",\"Password\":\"Lighthouse-2025\"}"))));
            Assert.True((bool)locked["AccountLocked"]);
            Assert.Equal("Session not found.", Browser.Text(browser.Get(Desktop)));
            // A fresh sign-in with the new password redirects to the mapping page, so the password
            // change took effect.
            Assert.Equal(_f.Site.Url + "mapping.aspx", Browser.Location(new Browser(_f.Site).SignIn("paul", "Lighthouse-2025")));
        }

        [Fact]
        public void TransactionKeepsOrDispatchesAndClosesTheSession()
        {
            var browser = Connected();
            // Keeping the transaction closes the session, yet the mapping page still answers, so
            // the sign-in outlives it.
            Assert.Equal("{ \"success\": true, \"diagnosis\": \"KeepTransaction\" }", Browser.Text(browser.Get("transaction.aspx?keep=true&from=mary&to=tom")));
            Assert.Equal("Session not found.", Browser.Text(browser.Get(Desktop)));
            Assert.Contains("data-for=\"Rb3mA9cT1qW0\">WS-", Browser.Text(browser.Get("mapping.aspx")));
            browser.Connect();
            // With no parameters the transaction is dispatched, the same default as
            // GetCloseOption(null).
            Assert.Equal("{ \"success\": true, \"diagnosis\": \"DispatchTransaction\" }", Browser.Text(browser.Get("transaction.aspx")));
            var none = browser.Get("transaction.aspx?cmd=abort");
            // After the session is closed this page answers with status 500 and a JSON error, not
            // an error content type.
            Assert.Equal(HttpStatusCode.InternalServerError, none.StatusCode);
            Assert.Equal("{ \"errCode\": \"ErrNoMoreSession\", \"message\": \"Session not found.\" }", Browser.Text(none));
        }

        [Fact]
        public void SupervisionReportsAConnectionFailure()
        {
            Assert.Equal("ErrNoMoreSession:text/html Session not found.", NoSession(new Browser(_f.Site).Post("Supervision.aspx", "data=x")));
            var browser = Connected();
            Assert.Equal("{ \"success\": true }", Browser.Text(browser.Post("Supervision.aspx", "data=" + Uri.EscapeDataString("no answer for 30 s"))));
            Assert.Equal("ErrServer Invalid Request. No data POST parameter available", NoSession(browser.Post("Supervision.aspx", "other=x")));
        }

        [Fact]
        public void CheckAnswersFromWhatItMeasures()
        {
            Assert.Equal("FAIL - no MWA or settings", Browser.Text(new Browser(_f.Site).Get("check.aspx")));
            var browser = Connected();
            string first = Browser.Text(browser.Get("check.aspx"));
            // The answer depends on the machine's measured resources, so both results are
            // accepted.
            Assert.True(first == "ok" || first.StartsWith("FAIL - Not enough ressources"), first);
        }

        [Fact]
        public void SystemInformationReportIsDownloadedWithTheServerAndGenerationContext()
        {
            var browser = Connected();
            // The first page holds a form with a resJson field; posting it with complete=1 returns
            // the report as an attachment.
            Assert.Contains("name=\"resJson\"", Browser.Text(browser.Get("norvedex_sys_info/index.aspx")));
            var report = browser.Post("norvedex_sys_info/index.aspx", "complete=1&resJson=" + Uri.EscapeDataString("{\"Browser\":[{\"title\":\"Cookies\",\"res\":\"on\",\"bOk\":true}]}"));
            Assert.Equal("attachment; filename=NORVEDEXSystemWebReport.html", Header(report, "Content-Disposition"));
            string text = Browser.Text(report);
            // Each browser result is rendered as a table row, and the site's XML settings are
            // HTML-escaped in the report.
            Assert.Contains("<tr><th>Cookies</th><td>on</td><td>True</td></tr>", text);
            Assert.Contains("Environment Production (Kq8v1Hn2Pz0E): Adoc [4 objects]", text);
            Assert.Contains("&lt;site&gt;jalririo&lt;/site&gt;", text);
        }

        [Fact]
        public void ASitesFirstRequestInASubFolderWithoutSessionGetsTheSystemInformationReport()
        {
            // A second site with default settings, so this request is the first it receives.
            using (var site = _f.Start(null))
            {
                var report = new Browser(site).Get("norvedex_sys_info/index.aspx?complete=1");
                Assert.Equal(HttpStatusCode.OK, report.StatusCode);
                Assert.Contains("Environment Production (Kq8v1Hn2Pz0E): Adoc [4 objects]", Browser.Text(report));
            }
        }

        [Fact]
        public void UploadSizeBandwidthAndTheWebServiceAnswerWithoutSession()
        {
            var browser = new Browser(_f.Site);
            Assert.Equal("29", Browser.Text(browser.Get("upload_maxcontentsizeget.aspx")));
            // Three iterations give the numbers 0 to 2, each followed by a space, with a line
            // break after the first.
            Assert.Equal("0 \n1 2 ", Browser.Text(browser.Get("admin/bandwidth.aspx?iter=3")));
            string wsdl = Browser.Text(browser.Get("JalririoWebService.asmx?wsdl"));
            Assert.Contains("<wsdl:service name=\"JalririoWebService\">", wsdl);
            // The service is described with no operations.
            Assert.DoesNotContain("<wsdl:operation", wsdl);
        }

        [Fact]
        public void BinaryTextIsHexadecimalTwoDigitsAByte()
        {
            // Two hex digits make one byte and either letter case is read; an empty string gives
            // no bytes and a non-hex digit throws.
            Assert.Equal(new byte[] { 0x47, 0x49, 0xff, 0x0a }, Utilities.StringToByteArray("4749FF0a"));
            Assert.Empty(Utilities.StringToByteArray(""));
            Assert.Throws<FormatException>(() => Utilities.StringToByteArray("4G"));
        }

        [Fact]
        public void AResultTypeIsAnErrorWhenMissingOrErr()
        {
            Assert.False(Utilities.IsGenerateError("application/json"));
            // A type starting with "Err", or a missing one, counts as an error.
            Assert.True(Utilities.IsGenerateError("ErrSession:text/xml"));
            Assert.True(Utilities.IsGenerateError(null));
        }

        [Fact]
        public void CloseModesKeepAbortOrDispatchTheTransaction()
        {
            // Keep modes give KeepTransaction, timeout and abort give AbortTransaction, and null
            // gives DispatchTransaction.
            Assert.Equal("KeepTransaction", Utilities.GetCloseOption("closeKeep"));
            Assert.Equal("KeepTransaction", Utilities.GetCloseOption("keep"));
            Assert.Equal("AbortTransaction", Utilities.GetCloseOption("closeTimeout"));
            Assert.Equal("AbortTransaction", Utilities.GetCloseOption("abort"));
            Assert.Equal("DispatchTransaction", Utilities.GetCloseOption(null));
        }
    }
}
