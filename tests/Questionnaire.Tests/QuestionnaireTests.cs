/*
 * Runs the questionnaire entry points, the Macro and the mapping helpers in process, over a
 * RepositoryStore loaded from a temporary copy of repository.json. xUnit builds a new instance for
 * each test, so each test loads its own copy and Dispose deletes it, which keeps objects created
 * by one test out of the next. Call gives an entry point the Adoc repository, a request path and a
 * silent logger before running it. Root and Property then read results back from the same store.
 */
using System;
using System.IO;
using System.Linq;
using CoreServer.RepositoryObjects;
using Jalririo.ApplicationServer.WebServices;
using Jalririo.Service.Questionnaire.Mapping;
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Questionnaire.Tests
{
    // The questionnaire services (033) in process, through their entry points and macro as the
    // application server and the web access server call them, over the core stand-in's repository
    // objects read from a copy of its data file.
    public class QuestionnaireTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor overwrites with the data
        /// copy.
        /// </summary>
        private readonly string _file = Path.GetTempFileName();
        private readonly RepositoryStore _store;

        public QuestionnaireTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "repository.json"), _file, true);
            // The store is loaded from the copy, not from repository.json itself.
            _store = RepositoryStore.Load(_file);
        }

        public void Dispose() => File.Delete(_file);

        /// <summary>
        /// Discards every message and returns macro id 0, so the tests run without any logging
        /// setup.
        /// </summary>
        private class NoLog : ILogger
        {
            public void LogInformation(string msg) { }
            public void LogInformation(string msg, int macroId) { }
            public void LogError(Exception ex, string msg = null) { }
            public void LogError(Exception ex, int macroId, string msg = null) { }
            public int InitMacroId(string macroName) => 0;
        }

        /// <summary>
        /// SetJalririoContext is reached through the interface cast and must come before Execute,
        /// which is waited on synchronously. The path has no leading slash and no api prefix, which
        /// is the form the attribute test shows routes are kept in.
        /// </summary>
        private JalririoResponse Call(JalririoWebService<QuestionnaireInfo> service, string path, QuestionnaireInfo info)
        {
            ((IJalririoWebService)service).SetJalririoContext(_store.Open("Adoc"), new JalririoRequest { Path = path }, new NoLog());
            return service.Execute(info).Result;
        }

        /// <summary>
        /// Use this only for responses whose Value is a JSON string; error responses are checked
        /// through StatusCode and Value instead.
        /// </summary>
        private static JObject Content(JalririoResponse response) => JObject.Parse((string)response.Value);

        /// <summary>
        /// Opens Adoc afresh on each use, so it sees what earlier calls wrote into the store.
        /// </summary>
        private NorvedexRoot Root => NorvedexWrapperObject.Cast<NorvedexRoot>(_store.Open("Adoc"));

        private string Property(string id, string property) => Root.GetObjectFromId<NorvedexObject>(id).GetPropertyValue(property);

        /// <summary>
        /// Single-quoted JSON, which Json.NET's parser accepts. It holds a radiogroup, a number
        /// text and a multipletext question, plus a trigger and a validator whose expressions refer
        /// to questions by name, so the save and round-trip tests can check that names become ids
        /// and back.
        /// </summary>
        private const string Builder = @"{'title':'Vendor check','triggers':[{'type':'complete','expression':'{rating} = \'bad\''}],'pages':[{'elements':[
            {'type':'radiogroup','name':'rating','title':'Rating','isRequired':true,'choices':[{'value':'good','text':'Good'},{'value':'bad','text':'Bad'}]},
            {'type':'text','inputType':'number','name':'staff','title':'Staff','validators':[{'type':'expression','expression':'{staff} > 0'}]},
            {'type':'multipletext','name':'contact','title':'Contact','items':[{'name':'mail','title':'Mail','isRequired':true},{'name':'since','title':'Since','inputType':'date'}]}]}]}";

        [Fact]
        public void TemplateGetAndNewId()
        {
            // BuilderData arrives as a JSON string inside the response and is parsed a second
            // time.
            var builder = JObject.Parse((string)Content(Call(new BuilderEntryPoint(), "assessment/questionnairetemplates/Qt1AppRisk00", new QuestionnaireInfo { Action = "get_builder" }))["BuilderData"]);
            Assert.Equal("Application risk", (string)builder["title"]);
            Assert.Equal(new[] { "hosting", "users", "risks" }, builder["pages"][0]["elements"].Select(e => (string)e["name"]));
            Assert.Equal(new[] { "cloud", "onpremise" }, builder["pages"][0]["elements"][0]["choices"].Select(c => (string)c["value"]));

            // generate_id on the new path only returns an id; it has 12 characters, the length of
            // the ids in the data file.
            var id = (string)Content(Call(new BuilderEntryPoint(), "assessment/questionnairetemplates/new", new QuestionnaireInfo { Action = "generate_id" }))["GeneratedId"];
            Assert.Equal(12, id.Length);

            // An unknown template id gives 500 with a message that names the id.
            var missing = Call(new BuilderEntryPoint(), "assessment/questionnairetemplates/Nope00000000", new QuestionnaireInfo { Action = "get_builder" });
            Assert.Equal(500, missing.StatusCode);
            Assert.Contains("No Questionnaire Template found with id Nope00000000", (string)missing.Value);
        }

        [Fact]
        public void TemplateSaveCreatesItAndAnEmptyDesignIsUndone()
        {
            var saved = Content(Call(new BuilderEntryPoint(), "assessment/questionnairetemplates/new", new QuestionnaireInfo { Action = "save_builder", BuilderData = Builder }));
            Assert.True((bool)saved["IsOK"]);
            Assert.Equal("Vendor check", Property((string)saved["IdQuestionnaire"], "~Z20000000D60[Short Name]"));

            // Counting the objects before and after shows that the failed save of a design with no
            // pages leaves nothing behind.
            int objects = _store.Repositories[0].Objects.Count;
            var empty = Call(new BuilderEntryPoint(), "assessment/questionnairetemplates/new", new QuestionnaireInfo { Action = "save_builder", BuilderData = "{'title':'No pages'}" });
            Assert.Equal(500, empty.StatusCode);
            Assert.Equal(objects, _store.Repositories[0].Objects.Count);
        }

        [Fact]
        public void InstanceGetLiveMatrixAndArchived()
        {
            var live = Content(Call(new InstanceEntryPoint(), "assessment/questionnaires/Qn1Billing00", new QuestionnaireInfo { Action = "get_instance" }));
            // Answers are keyed by question id, and the numeric answer comes back as 120.0.
            Assert.Equal(JObject.Parse("{'Qs1Hosting00':'cloud','Qs2Users0000':120.0}"), JObject.Parse((string)live["InstanceData"]));
            Assert.Equal("Billing", (string)JObject.Parse((string)live["QuestionnaireHeader"])["title"]["value"]);

            // With no id in the path, a template plus a JSON list of instance ids in Rows gives a
            // matrix keyed first by instance id, then by question id.
            var matrix = Content(Call(new InstanceEntryPoint(), "assessment/questionnaires", new QuestionnaireInfo
            { Action = "get_instance", IdQuestionnaireTemplate = "Qt1AppRisk00", Rows = "['Qn1Billing00','Qn2Payroll00']" }));
            Assert.Equal("onpremise", (string)JObject.Parse((string)matrix["InstanceData"])["matrix"]["Qn2Payroll00"]["Qs1Hosting00"]);

            // A closed questionnaire shows its archived snapshot, not the node's live answer (cloud).
            var archived = Content(Call(new InstanceEntryPoint(), "assessment/questionnaires/Qn3Billing23", new QuestionnaireInfo { Action = "get_instance" }));
            Assert.Equal("{\"Qs1Hosting00\":\"onpremise\"}", (string)archived["InstanceData"]);

            var missing = Call(new InstanceEntryPoint(), "assessment/questionnaires/Nope00000000", new QuestionnaireInfo { Action = "get_instance" });
            Assert.Equal(500, missing.StatusCode);
        }

        [Fact]
        public void InstanceSaveAnswersAndStatus()
        {
            Call(new InstanceEntryPoint(), "assessment/questionnaires/Qn1Billing00", new QuestionnaireInfo
            { Action = "save_instance", IsValid = true, InstanceData = "{'Qs1Hosting00':'onpremise','Qs3Risks0000':'Vendor lock-in'}" });
            // Qs2Users0000 is missing from InstanceData and comes back as an empty string, so a
            // full save clears any answer it does not send. With IsValid true, the progression
            // becomes C.
            Assert.Equal(new[] { "onpremise", "", "Vendor lock-in", "C" },
                new[] { "~Qa1Hosting00", "~Qa2Users0000", "~Qa3Risks0000", Utilities.MA_Node_Progresssion }.Select(p => Property("Qn1Billing00", p)));

            var statusOnly = Call(new InstanceEntryPoint(), "assessment/questionnaires/Qn1Billing00", new QuestionnaireInfo
            { Action = "save_instance", UpdateMode = UpdateMode.StatusOnly, InstanceData = "{'Qs1Hosting00':'cloud'}" });
            Assert.Equal(200, statusOnly.StatusCode);
            Assert.Equal("onpremise", Property("Qn1Billing00", "~Qa1Hosting00"));
            Assert.Equal("I", Property("Qn1Billing00", Utilities.MA_Node_Progresssion));

            Assert.Equal(500, Call(new InstanceEntryPoint(), "assessment/questionnaires/Nope00000000", new QuestionnaireInfo { Action = "save_instance" }).StatusCode);
        }

        [Fact]
        public void NodesToComplete()
        {
            var nodes = JArray.Parse((string)Content(Call(new NodesEntryPoint(), "assessment/nodes/Qq1Review000", new QuestionnaireInfo { Action = "get_nodes" }))["Nodes"]);
            // Each node shows its name and progression; Payroll has none yet, so its part after
            // the colon is empty.
            Assert.Equal(new[] { "Billing:I", "Payroll:" }, nodes.Select(n => n["name"] + ":" + n["progression"]));
            // A missing node gives no answer, which the result formatting does not take.
            Assert.Throws<NullReferenceException>(() => Call(new NodesEntryPoint(), "assessment/nodes/Nope00000000", new QuestionnaireInfo { Action = "get_nodes" }));
        }

        [Fact]
        public void BusinessDocumentsCreatedOrNoneOnBadData()
        {
            // InstanceData is a JSON list of names. The result maps each name to the id of the
            // object created for it, and that object's short name is the name.
            var ids = JObject.Parse((string)Content(Call(new BusinessDocEntryPoint(), "assessment/businessdocument",
                new QuestionnaireInfo { Action = "create_doc", InstanceData = "['Contract','Audit report']" }))["InstanceData"]);
            Assert.Equal("Audit report", Property((string)ids["Audit report"], Utilities.MA_ShortName));

            int objects = _store.Repositories[0].Objects.Count;
            // A value that is not a JSON list gives 400 and, as the count shows, creates no
            // object.
            var bad = Call(new BusinessDocEntryPoint(), "assessment/businessdocument", new QuestionnaireInfo { Action = "create_doc", InstanceData = "Contract" });
            Assert.Equal(400, bad.StatusCode);
            Assert.Equal(objects, _store.Repositories[0].Objects.Count);
        }

        [Fact]
        public void RepositoryObjects()
        {
            // Value here is a JSON array string. The path segment picks the list, and for
            // candidate the Action carries the metaclass whose objects are listed.
            JArray Objects(string segment, string action = null) =>
                JArray.Parse((string)Call(new NorvedexObjectEntryPoint(), "assessment/megaobjects/" + segment, new QuestionnaireInfo { Action = action }).Value);

            Assert.Contains("Question", Objects("metaclasses").Select(o => (string)o["name"]));
            Assert.Equal(new[] { "Testing Step", "Annual review" }, Objects("motivations").Select(o => (string)o["name"]));
            Assert.Equal(new[] { "Billing", "Payroll" }, Objects("candidate", "~MrUiM9B5iyM0[Application]").Select(o => (string)o["name"]));
            Assert.Equal(400, Call(new NorvedexObjectEntryPoint(), "assessment/megaobjects/candidate", new QuestionnaireInfo()).StatusCode);
        }

        [Fact]
        public void MacroGenerateRunsTheEnvelopeAndArchives()
        {
            // Generate takes the root, a null second argument and the input text, and writes its
            // answer to the out parameter. A JSON input wraps the request as a string in UserData,
            // and the answer carries Nodes as yet another JSON string.
            new Macro().Generate(Root, null, JsonConvert.SerializeObject(new { UserData = "{'Action':'get_nodes','IdQuestionnaire':'Qq1Review000'}", Request = new { } }), out string nodes);
            Assert.Equal(2, JArray.Parse((string)JObject.Parse(nodes)["Nodes"]).Count);

            // The comma form runs the archive action. On success it writes an empty output and
            // stores a snapshot property whose nodes list each instance's answers as a JSON
            // string.
            new Macro().Generate(Root, null, "archivate,Qq2Closed000", out string archived);
            Assert.Equal("", archived);
            var snapshot = JObject.Parse(Property("Qq2Closed000", Utilities.MA_Questionnaire_Snapshot));
            Assert.Equal("{\"Qs1Hosting00\":\"cloud\"}", (string)snapshot["nodes"][0]["instance"]);

            // An unknown id gives a BadRequest envelope, and truncated JSON gives an output that
            // mentions Invalid JSON.
            new Macro().Generate(Root, null, "archivate,Nope00000000", out string unknown);
            Assert.Equal("BadRequest", (string)JObject.Parse(unknown)["ErrorType"]);
            new Macro().Generate(Root, null, "{'UserData':", out string invalid);
            Assert.Contains("Invalid JSON", invalid);
        }

        [Fact]
        public void MacroGetJsonGivesTheSurveyScript()
        {
            // GetJson returns a script and puts the envelope in the out parameter. The script
            // starts with the template's design, beginning at its idAbs, and ends by setting
            // survey.data to the instance's answers.
            var script = new Macro().GetJson(Root, null, "{'Action':'get_instance','IdQuestionnaire':'Qn2Payroll00'}", out string envelope);
            Assert.StartsWith("var json = JSON.stringify({\"idAbs\":\"Qt1AppRisk00\"", script);
            Assert.EndsWith("survey.data = {\"Qs1Hosting00\":\"onpremise\"};", script);
            Assert.Equal("None", (string)JObject.Parse(envelope)["ErrorType"]);

            // Unparsable input gives an empty script and a BadRequest envelope.
            Assert.Equal("", new Macro().GetJson(Root, null, "{'Action'", out string invalid));
            Assert.Equal("BadRequest", (string)JObject.Parse(invalid)["ErrorType"]);
        }

        [Fact]
        public void SerializersRoundTripAndStoreExpressionsByQuestionId()
        {
            // Deserialize writes the Builder design into the repository and puts the new id in
            // saved. Serialize then reads that object back into read, so every check below is a
            // round trip through stored objects.
            var saved = new ResponseContent();
            var root = RealNorvedexRootFactory.FromNativeRoot(_store.Open("Adoc"));
            new DeserializeSurvey().Deserialize(Builder, root, saved);

            var read = new ResponseContent();
            new SerializeSurvey().Serialize(root.GetObjectFromId(saved.IdQuestionnaire), new MappingInfo(false, false, null, null), read);
            var builder = JObject.Parse(read.BuilderData);
            var elements = builder["pages"][0]["elements"];
            Assert.Equal(new[] { "rating:radiogroup", "staff:text", "contact:multipletext" }, elements.Select(e => e["name"] + ":" + e["type"]));
            Assert.Equal(new[] { "good", "bad" }, elements[0]["choices"].Select(c => (string)c["value"]));
            // isRequired is set only on mail, so since shows an empty value after the colon.
            Assert.Equal(new[] { "mail:True", "since:" }, elements[2]["items"].Select(i => i["name"] + ":" + i["isRequired"]));
            Assert.Equal("{staff} > 0", (string)elements[1]["validators"][0]["expression"]);
            Assert.Equal("{rating} = 'bad'", (string)builder["triggers"][0]["expression"]);
            // Stored, the expressions name the questions by their ids.
            Assert.Contains("{" + (string)elements[0]["idAbs"] + "} = 'bad'", Property(saved.IdQuestionnaire, Utilities.MA_SurveyJSProperties));
        }

        [Fact]
        public void ExpressionsRewriteNamesAndIds()
        {
            // ReplaceJsonObjectExpression rewrites the object's own expressions, and the array
            // variant rewrites each entry of the named array, including a setvalue trigger's
            // setToName. Only a whole {age} is replaced, so {agent} is left alone even though it
            // starts with age.
            var age = new Question { Name = "age", IdAbs = "X1" };
            var data = JObject.Parse("{'visibleIf':'{age} > 18 and {agent} = 1','validators':[{'type':'expression','expression':'{age} < 99'}],"
                + "'triggers':[{'type':'setvalue','expression':'{age} > 0','setToName':'age'}]}");
            Utilities.ReplaceJsonObjectExpression(data, new System.Collections.Generic.List<Question> { age });
            Utilities.ReplaceJsonArrayExpression(data, new System.Collections.Generic.List<Question> { age }, "validators");
            Utilities.ReplaceJsonArrayExpression(data, new System.Collections.Generic.List<Question> { age }, "triggers");
            Assert.Equal("{X1} > 18 and {agent} = 1", (string)data["visibleIf"]);
            Assert.Equal("{X1} < 99", (string)data["validators"][0]["expression"]);
            Assert.Equal("X1", (string)data["triggers"][0]["setToName"]);

            // In a matrix, a question's own expressions name the cell of its row, and a trigger is copied for each row.
            var matrix = new Question { Name = "matrix", Rows = new System.Collections.Generic.List<ItemValue> { "r1", "r2" } };
            var questions = new System.Collections.Generic.HashSet<Question> { age };
            data = JObject.Parse("{'visibleIf':'{age} > 18','triggers':[{'type':'setvalue','expression':'{age} > 0','setToName':'age'}]}");
            Utilities.ReplaceJsonObjectExpressionForSerialize(data, questions, matrix);
            Utilities.ReplaceJsonArrayExpressionForSerialize(data, questions, matrix, "triggers");
            Assert.Equal("{row.age} > 18", (string)data["visibleIf"]);
            // With rows r1 and r2, the one trigger becomes two; the second reads {matrix.r2.age} >
            // 0 and sets matrix.r2.age.
            Assert.Equal(new[] { "matrix.r1.age", "matrix.r2.age" }, data["triggers"].Select(t => (string)t["setToName"]));
            Assert.Equal("{matrix.r2.age} > 0", (string)data["triggers"][1]["expression"]);
        }

        [Fact]
        public void FormatResultMapsErrorTypes()
        {
            // FormatResult reads an envelope of an ErrorType and a Content string. None gives 200,
            // application/json, and Content as the value.
            var ok = Utilities.FormatResult("{'ErrorType':'None','Content':'{\"IsOK\":true}'}");
            Assert.Equal((200, "application/json", "{\"IsOK\":true}"), (ok.StatusCode, ok.ContentType, (string)ok.Value));
            var bad = Utilities.FormatResult("{'ErrorType':'BadRequest','Content':'{\"Message\":\"Invalid JSON\"}'}");
            // BadRequest gives 400 with content type err:application/json and a fixed text in
            // place of Content.
            Assert.Equal((400, "err:application/json", "Unrecognized Service Response Format"), (bad.StatusCode, bad.ContentType, (string)bad.Value));
            var error = Utilities.FormatResult("{'ErrorType':'Error','Content':'{\"Message\":\"No questionnaire\"}'}");
            // Error gives 500 and passes Content through.
            Assert.Equal((500, "{\"Message\":\"No questionnaire\"}"), (error.StatusCode, (string)error.Value));
            // Empty input throws NullReferenceException instead of returning a response.
            Assert.Throws<NullReferenceException>(() => Utilities.FormatResult(""));
        }

        [Fact]
        public void WebServiceAttributeKeepsRouteWithoutApiAndProfilesApart()
        {
            // The route drops the surrounding slashes and the api segment, whatever their case,
            // and is lowercased. The profiles lose the space after each comma.
            var attribute = new JalririoWebServiceAttribute("/API/Assessment/Nodes/", "Administrator, Architect");
            Assert.Equal("assessment/nodes", attribute.Route);
            Assert.Equal("Administrator,Architect", attribute.AuthorizedProfiles);
        }
    }
}
