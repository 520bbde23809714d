/*
 * Declares a formatter that turns an object, a wrapper context and an input string into an output
 * string through an out parameter.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;


namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IHtmlFormatter
    {
        void Generate(NorvedexObject mgobjObj, NorvedexWrapperObject ctx, string strIn, out string strOut);
    }

    #endregion
}
