/*
 * Declares a numbered command set for a source object. CmdCount reports how many commands exist,
 * CmdInit yields each command's name and category, CmdCheck yields an integer status, and
 * CmdInvoke runs one command chosen by number. Four presentation members are marked Obsolete.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IMetaCommand
    {
        void CmdInvoke(NorvedexObject mgobjSource, int intCmdNumber);

        void CmdCount(NorvedexObject mgobjSource, out int intCmdCountReturned);

        void CmdInit(NorvedexObject mgobjSource, int intCmdNumber, out string strNameReturned,
            out int intCategoryReturned);

        void CmdCheck(NorvedexObject mgobjSource, int intCmdNumber, out int intStatusReturned);

        /// <summary>
        /// Obsolete members stay in the interface, so every implementer must still provide bodies
        /// for these four.
        /// </summary>
        [Obsolete]
        void CmdBitmap(NorvedexObject mgobjSource, int intCmdNumber, object varPictureId);

        [Obsolete]
        void CmdOrder(NorvedexObject mgobjSource, int intCmdNumber, int intOrder);

        [Obsolete]
        void CmdStyle(NorvedexObject mgobjSource, int intCmdNumber, int intStyle);

        [Obsolete]
        void CmdPopup(NorvedexObject mgobjSource, int intCmdNumber, int intPopupNumber);
    }
}
