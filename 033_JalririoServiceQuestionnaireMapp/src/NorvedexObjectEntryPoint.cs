/*
 * A web service on the assessment/megaobjects route that takes the last segment of the request
 * path as the object id. It maps a few reserved segment names to the argument form that the
 * GetNorvedexObjects function of a separate macro expects. It returns that function's text through
 * Utilities.FormatResult as an already completed task.
 */
using System;
using Norvedex.Macro.API;
using Jalririo.ApplicationServer.WebServices;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// The dedicated macro.
    /// </summary>
    [JalririoMacro(false, false, MacroId = "93D194465E1D692D")]
    [JalririoWebService(WebServiceRoute, "*")]
    public class NorvedexObjectEntryPoint : JalririoWebService<QuestionnaireInfo>
    {
        private const string WebServiceRoute = "assessment/megaobjects";
        public override System.Threading.Tasks.Task<JalririoResponse> Execute(QuestionnaireInfo questionnaireInfo)
        {
            INorvedexWrapperObject wrapperMacro;
            // The last segment is written to IdQuestionnaire even when it is one of the reserved
            // words. For example, a path ending in /candidate with Action x sends "candidate,x".
            string[] segments = JalririoContext.Request.Path.Split('/');
            string lastSegment = segments[segments.Length - 1];
            questionnaireInfo.IdQuestionnaire = lastSegment;
            INorvedexRoot root = new RealNorvedexRoot(NorvedexWrapperObject.Cast<NorvedexRoot>(JalririoContext.NativeRoot));
            wrapperMacro = (INorvedexWrapperObject)root.CurrentEnvironment.GetMacro("~81mEoiJgVX84[Get MetaClasses for Questionnaire]");
            string id = lastSegment;
            if (lastSegment == "metaclasses")
            {
                id = "mc";
            }
            else if (lastSegment == "motivations")
            {
                id = "cAfAUy2NH5uR";
            }
            else if (lastSegment == "candidate")
            {
                id = "candidate," + questionnaireInfo.Action;
            }

            return System.Threading.Tasks.Task.FromResult(Utilities.FormatResult(wrapperMacro.InvokeFunction<string>("GetNorvedexObjects", JalririoContext.NativeRoot, id)));
        }
    }
}
