/*
 * Admin lookups of environments and of one environment's repositories.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IAdminBridge
    {
        JalririoResult GetEnvironments();
        JalririoResult GetRepositories(string environmentId);
    }
}
