using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    public interface IMetaCommandItem
    {
        /// <summary>
        /// This is the counterpart of ICommand without user data, and it takes a NorvedexRoot for
        /// the root call.
        /// </summary>
        int InvokeArgCount();
        void InvokeOnObject(NorvedexObject mgobjSource);
        void InvokeOnRoot(NorvedexRoot mgRoot);
    }
}
