/*
 * Exposes the assessment/businessdocument web route. It wraps the request's native Norvedex root
 * in a RealNorvedexRoot, passes it and the received questionnaire info to Macro.CallMacro, and
 * returns the macro's string result after Utilities.FormatResult has formatted it.
 */
using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace Jalririo.Service.Questionnaire.Mapping
{
    [JalririoMacro(MacroId = "93D194465E1D692D")]
    [JalririoWebService(WebServiceRoute)]
    public class BusinessDocEntryPoint : JalririoWebService<QuestionnaireInfo>
    {
        private const string WebServiceRoute = "assessment/businessdocument";

        public override Task<JalririoResponse> Execute(QuestionnaireInfo questionnaireInfo)
        {
            Macro mac = new Macro();
            INorvedexRoot root = new RealNorvedexRoot(NorvedexWrapperObject.Cast<Norvedex.Macro.API.NorvedexRoot>(JalririoContext.NativeRoot));
            string result;
            // CallMacro hands back its output only through the out parameter, and the call runs to
            // completion here, so Task.FromResult just wraps a response that is already finished.
            mac.CallMacro(root, questionnaireInfo, out result);

            return Task.FromResult(Utilities.FormatResult(result));
        }
    }
}
