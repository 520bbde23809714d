/*
 * Declares three hooks, each receiving an assessment object, named for deployment, questionnaire
 * generation and deployment computation.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IPostDeployment
    {
        void Post_deployment(NorvedexObject oAssessment);

        void Post_questionnaires_generation(NorvedexObject oAssessment);

        void Post_deployment_computation(NorvedexObject oAssessment);
    }

    #endregion
}
