using Jalririo.ApplicationServer.WebServices;
using Norvedex.Macro.API;
using NorvedexRepository;
using System.Threading.Tasks;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Handles the assessment/nodes route with any method and runs the macro with the given id.
    /// </summary>
    [JalririoWebService(WebServiceRoute, "*")]
    [JalririoMacroAttribute(false,
                false,
                MacroId = "93D194465E1D692D"
                )]
    public class NodesEntryPoint : JalririoWebService<QuestionnaireInfo>
    {
        private const string WebServiceRoute = "assessment/nodes";

        /// <summary>
        /// Method when route is called in POST.
        /// </summary>
        /// <param name="questionnaireInfo">Parameter deserialized from the JSON body</param>
        /// <returns></returns>
        public override Task<JalririoResponse> Execute(QuestionnaireInfo questionnaireInfo)
        {
            // If "IdQuestionnaire" is not provided in the request body, then use the last URL element
            if (questionnaireInfo.IdQuestionnaire == null)
            {
                // A path ending in '/' gives an empty last element, so the id becomes an empty
                // string, not null.
                string[] words = this.JalririoContext.Request.Path.Split('/');
                string lastWord = words[words.Length - 1];

                // Update IdQuestionnaire from last part of the URL
                questionnaireInfo.IdQuestionnaire = lastWord;
            }

            Macro macro = new Macro();

            INorvedexRoot root = new RealNorvedexRoot(NorvedexWrapperObject.Cast<NorvedexRoot>(this.JalririoContext.NativeRoot));

            string stringResult;
            // The macro writes its output into stringResult, which is then formatted into the HTTP
            // response.
            macro.CallMacro(root, questionnaireInfo, out stringResult);

            return Task.FromResult(Utilities.FormatResult(stringResult));
        }
    }
}
