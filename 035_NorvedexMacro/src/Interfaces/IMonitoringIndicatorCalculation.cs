/*
 * Declares execution of an evaluation function, named by a string, against an untyped bag and an
 * evaluator object.
 */
using System;

using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;


namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IMonitoringIndicatorCalculation
    {
        void ExecuteCode(object objBag, object objEvaluator, String strEvaluationFunction);
    }

    #endregion
}
