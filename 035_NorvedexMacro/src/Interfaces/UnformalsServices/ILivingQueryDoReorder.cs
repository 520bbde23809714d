/*
 * Declares reordering in a container collection for a service and integer mode, returning an
 * untyped object.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryDoReorder
    {
        object DoReorder(NorvedexCollection mgcolContainer, object vntService, int intMode);
    }
}
