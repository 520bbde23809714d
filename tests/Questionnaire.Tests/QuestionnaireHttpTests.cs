/*
 * Starts the core server once for the test class, opens a web access session, and posts raw bodies
 * to its paths. The fixture constructor must run its steps in order: the sign-in macro returns an
 * AuthToken, that token is the body of the SessionToken request, and the session token is cut out
 * of that response. Every test then passes Token, either as a query parameter or inside the
 * ##TOK## envelope.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;
using Xunit;

namespace Questionnaire.Tests
{
    /// <summary>The core stand-in on a free port, with a web access session open for mary (profile Administrator) in Adoc.</summary>
    public sealed class CoreServerFixture : IDisposable
    {
        /// <summary>
        /// Sent as skey on every macro and web access request; the tests reuse it as well.
        /// </summary>
        public const string Key = "7F3A9C21B4D84E6A";
        public readonly string Url, Token;
        private readonly HostedProgram _core;

        public CoreServerFixture()
        {
            _core = HostedProgram.Core();
            Url = _core.Url;
            var signIn = JObject.Parse(Post("/NorvedexSSP/macro.mgsp?skey=" + Key + "&env=Kq8v1Hn2Pz0E&macro=7426764A4DC10C5E",
                "{\"WebUserName\":\"mary\",\"WebUserPwd\":\"Spring-2024\",\"AuthToken\":\"\"}").Content.ReadAsStringAsync().Result);
            string session = Post("/mwas/SessionToken.mwas?skey=" + Key + "&env=Kq8v1Hn2Pz0E&db=Rb3mA9cT1qW0&login=mary&profil=P1gWy4Ec8Ah6",
                (string)signIn["AuthToken"]).Content.ReadAsStringAsync().Result;
            // Keeps the text after the nine-character marker, so "abc##TOKEN##xyz" gives xyz. With
            // no marker, IndexOf returns -1 and the text from index 8 on is kept.
            Token = session.Substring(session.IndexOf("##TOKEN##") + 9);
        }

        /// <summary>
        /// Each call creates and disposes its own client and blocks on the result. StringContent
        /// built with only an encoding sends the body as text/plain.
        /// </summary>
        public HttpResponseMessage Post(string path, string body)
        {
            using (var client = new HttpClient())
                return client.PostAsync(Url + path, new StringContent(body, Encoding.UTF8)).Result;
        }

        public void Dispose() => _core.Dispose();
    }

    // The jobs as the SurveyJS client and the web site call them: the services at /assessment/... of
    // the core stand-in's application server, and the questionnaire macro through its web access server.
    public class QuestionnaireHttpTests : IClassFixture<CoreServerFixture>
    {
        private readonly CoreServerFixture _core;

        public QuestionnaireHttpTests(CoreServerFixture core)
        {
            _core = core;
        }

        private (int, string) Send(string path, string body)
        {
            var response = _core.Post(path, body);
            return ((int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ServicesAnswerASessionOnly()
        {
            var (status, builder) = Send("/assessment/questionnairetemplates/Qt1AppRisk00?token=" + _core.Token, "{\"Action\":\"get_builder\"}");
            Assert.Equal(200, status);
            // BuilderData is itself a JSON string, so it is parsed a second time to reach the
            // title.
            Assert.Equal("Application risk", (string)JObject.Parse((string)JObject.Parse(builder)["BuilderData"])["title"]);

            // No body: the service gets an empty parameter.
            var (listed, motivations) = Send("/api/assessment/megaobjects/motivations?token=" + _core.Token, "");
            Assert.Equal((200, "Annual review"), (listed, (string)JArray.Parse(motivations)[1]["name"]));

            // An unknown action gives 500 with an Error.Message, and a request with no token gets
            // 401.
            var (unknown, error) = Send("/assessment/questionnairetemplates/Qt1AppRisk00?token=" + _core.Token, "{\"Action\":\"get_bilder\"}");
            Assert.Equal(500, unknown);
            Assert.NotNull(JObject.Parse(error)["Error"]["Message"]);
            Assert.Equal(401, Send("/assessment/questionnairetemplates/Qt1AppRisk00", "{\"Action\":\"get_builder\"}").Item1);
        }

        [Fact]
        public void MacroRunsThroughTheWebAccessServer()
        {
            // Builds the envelope: the token after ##TOK##, an empty ##CTX## section, the
            // generation parameters after ##DATA## and the user payload after ##USR##. Only the
            // response body is kept.
            string Call(string generationType, string user) =>
                Send("/mwas/CallService.mwas?skey=" + CoreServerFixture.Key, "##TOK##" + _core.Token + "##CTX####DATA##generationType-" + generationType
                    + "|generator-93D194465E1D692D##USR##" + user).Item2;

            var nodes = JObject.Parse(Call("standard", "{\"UserData\":\"{\\\"Action\\\":\\\"get_nodes\\\",\\\"IdQuestionnaire\\\":\\\"Qq1Review000\\\"}\",\"Request\":{}}"));
            Assert.Contains("Qn2Payroll00", (string)nodes["Nodes"]);
            Assert.StartsWith("var json = JSON.stringify(", Call("json", "{\"Action\":\"get_instance\",\"IdQuestionnaire\":\"Qn1Billing00\"}"));
            // The plain "archivate,id" form goes through the same envelope; an unknown id comes
            // back as a BadRequest result.
            Assert.Equal("BadRequest", (string)JObject.Parse(Call("standard", "archivate,Nope00000000"))["ErrorType"]);
        }
    }
}
