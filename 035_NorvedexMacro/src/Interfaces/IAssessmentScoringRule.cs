/*
 * Declares the scoring-rule contract. Compute turns a rule, a value context and the answers into
 * an assessed value returned through an out parameter. DynamicCompute and SpecificCompute each
 * take one information object and return nothing.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IAssessmentScoringRule
    {
        void Compute(NorvedexObject mgobjScoringRule, NorvedexObject mgobjValueContext,
            NorvedexCollection mgcolAnswers, out NorvedexObject mgobjAssessedValue);

        void DynamicCompute(NorvedexObject scoringRuleInformation);
        void SpecificCompute(NorvedexObject scoringRuleInformation);
    }

    #endregion
}
