using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryDoLink
    {
        /// <summary>
        /// Unlike creation and reorder, linking returns a typed NorvedexCollection.
        /// </summary>
        NorvedexCollection DoLink(NorvedexCollection mgcolContainer, object vntService, int intMode);
    }
}
