/*
 * Declares two generation entry points that take a source object, a wrapper context and user data.
 * Both return their text through a string out parameter.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IClickManager
    {
        void Generate(NorvedexObject mgobjSource, NorvedexWrapperObject oContext, string sUserData, out string sResult);

        void GenerateStream(NorvedexObject mgobjSource, NorvedexWrapperObject oContext, string sUserData,
            out string oStream);
    }

    #endregion
}
