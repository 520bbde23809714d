/*
 * Declares the hook that computes an assessed value from an aggregation rule object and returns it
 * through an out parameter.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;


namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IAggregationRule
    {
        void AggregationRuleCompute(NorvedexObject mgobjAggregationRule, out NorvedexObject mgobjOutAssessedValue);
    }

    #endregion
}
