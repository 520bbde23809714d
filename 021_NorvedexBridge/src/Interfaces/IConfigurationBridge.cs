/*
 * Reads one environment's configuration as a JalririoResult.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IConfigurationBridge
    {
        JalririoResult GetConfiguration(string environment);
    }
}
