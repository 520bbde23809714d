/*
 * Declares a hook that computes a string from a slave object and an untyped operator value.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IComputedOperatorBehavior
    {
        String BehaviorCompute(NorvedexObject mgobjSlave, object vntOperator);
    }

    #endregion
}
