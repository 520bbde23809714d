using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface ICommand
    {
        int InvokeArgCount();
        void InvokeOnObject(NorvedexObject mgobjSource, string sUserData);
        /// <summary>
        /// The root entry point takes a NorvedexObject here, unlike IMetaCommandItem, which takes a
        /// NorvedexRoot.
        /// </summary>
        void InvokeOnRoot(NorvedexObject mgRoot, string sUserData);
    }
}
