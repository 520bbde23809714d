/*
 * Handles requests under the questionnaire templates route by taking the questionnaire id from the
 * request path, passing it with a root built from the request's native root into the macro, and
 * returning the macro's string output as formatted by Utilities.FormatResult.
 */
using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using System.Threading.Tasks;

namespace Jalririo.Service.Questionnaire.Mapping
{
    [JalririoWebService(WebServiceRoute, "*")]
    [JalririoMacro(false, false, MacroId = "93D194465E1D692D")]
    public class BuilderEntryPoint : JalririoWebService<QuestionnaireInfo>
    {

        private const string WebServiceRoute = "assessment/questionnairetemplates";
        public override Task<JalririoResponse> Execute(QuestionnaireInfo questionnaireInfo)
        {
            // The last path segment is taken as the id, so ".../questionnairetemplates/42" gives
            // "42" and overwrites any id already in the body.
            var splitted = JalririoContext.Request.Path.Split('/');
            var id = splitted[splitted.Length - 1];
            questionnaireInfo.IdQuestionnaire = id;

            Macro map = new Macro();
            INorvedexRoot root = new RealNorvedexRoot(NorvedexWrapperObject.Cast<NorvedexRoot>(this.JalririoContext.NativeRoot));
            map.CallMacro(root, questionnaireInfo, out string result);
            var response = Utilities.FormatResult(result);
            return Task.FromResult(response);
        }
    }
}
