/*
 * Declares paired create and delete path hooks on a row and a collection. Each reports completion
 * through an unsigned out flag.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface ICreateDeletePath
    {
        void CreatePath(NorvedexObject oRow, NorvedexCollection oCol, out uint bDone);
        void DeletePath(NorvedexObject oRow, NorvedexCollection oCol, out uint bDone);
    }

    #endregion
}
