/*
 * Declares a yes-or-no creation query on a container collection for an untyped service.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryAskCreation
    {
        bool AskCreation(NorvedexCollection mgcolContainer, object vntService);
    }
}
