/*
 * Declares creation in a container collection for a service and integer mode, returning an untyped
 * object.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces.UnformalsServices
{
    public interface ILivingQueryDoCreation
    {
        object DoCreation(NorvedexCollection mgcolContainer, object vntService, int intMode);
    }
}
