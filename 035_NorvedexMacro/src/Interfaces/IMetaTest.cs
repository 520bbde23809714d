/*
 * Declares a test applied to an object with a parameter string, with its outcome returned as an
 * unsigned integer out parameter.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types publics

    #endregion

    #region Types Delegues

    public interface IMetaTest
    {
        void TestApply(NorvedexObject mgobjToBeTested, NorvedexObject mgobjTest, string strParameters,
            out uint blnTestResult);
    }

    #endregion
}
