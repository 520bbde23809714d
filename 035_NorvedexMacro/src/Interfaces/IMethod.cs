using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IMethod
    {
        int InvokeArgCount();

        NorvedexObject InvokeOnObject(NorvedexObject mgobjObj);

        /// <summary>
        /// A collection input still yields a single NorvedexObject result.
        /// </summary>
        NorvedexObject InvokeOnCollection(NorvedexCollection mgcolColl);
    }

    #endregion
}
