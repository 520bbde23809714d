/*
 * Declares rule evaluation on an object: one member tests whether a rule applies, one applies it,
 * and one also returns an error report string. Each takes a parameter string and gives its outcome
 * as an unsigned out value.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types publics

    #endregion

    #region Types Delegues

    public interface IMetaRule
    {
        void RuleAppliableIs(NorvedexObject mgobjToBeRuled, NorvedexObject mgobjRule, string strParameter,
            out uint blnRuleIsAppliable);

        void RuleApply(NorvedexObject mgobjToBeRuled, NorvedexObject mgobjRule, string strParameter,
            out uint blnRuleResult);

        void RuleWithReportApply(NorvedexObject mgobjToBeRuled, NorvedexObject mgobjRule, string strParameter,
            out uint blnRuleResult, out string strErrorReportResult);
    }

    #endregion
}
