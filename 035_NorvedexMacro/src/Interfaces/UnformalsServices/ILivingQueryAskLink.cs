/*
 * Declares a yes-or-no link query on a container collection for an untyped service.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryAskLink
    {
        bool AskLink(NorvedexCollection mgcolContainer, object vntService);
    }
}
