/*
 * Declares a yes-or-no reorder query on a container collection for an untyped service.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryAskReorder
    {
        bool AskReorder(NorvedexCollection mgcolContainer, object vntService);
    }

}
