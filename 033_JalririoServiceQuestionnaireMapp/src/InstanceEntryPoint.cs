/*
 * Serves the assessment/questionnaires route the same way as the business-document service. If the
 * request body carries no questionnaire id, it first takes one from the request path, then runs
 * the macro on the request's root and returns the formatted output.
 */
using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using System.Threading.Tasks;

namespace Jalririo.Service.Questionnaire.Mapping
{
    [JalririoMacro(MacroId = "93D194465E1D692D")]
    [JalririoWebService(WebServiceRoute)]
    public class InstanceEntryPoint : JalririoWebService<QuestionnaireInfo>
    {
        private const string WebServiceRoute = "assessment/questionnaires";

        public override Task<JalririoResponse> Execute(QuestionnaireInfo questionnaireInfo)
        {
            if(questionnaireInfo.IdQuestionnaire == null)
            {
                // The id is the last path segment; /assessment/questionnaires/Q12 gives Q12, and a
                // path ending in '/' gives an empty string.
                string[] segments = JalririoContext.Request.Path.Split('/');
                string idQuestionnaire = segments[segments.Length - 1];
                questionnaireInfo.IdQuestionnaire = idQuestionnaire;
            }
            
            Macro mac = new Macro();
            INorvedexRoot root = new RealNorvedexRoot(NorvedexWrapperObject.Cast<Norvedex.Macro.API.NorvedexRoot>(JalririoContext.NativeRoot));
            string result;
            mac.CallMacro(root, questionnaireInfo, out result);

            return Task.FromResult(Utilities.FormatResult(result));
        }
    }
}
