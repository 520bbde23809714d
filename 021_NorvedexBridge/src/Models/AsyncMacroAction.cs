/*
 * Names the asynchronous macro request kind: Execute or GetResult.
 */
namespace Norvedex.Bridge.Models
{
    public enum AsyncMacroAction
    {
        Execute,
        GetResult,
    }
}
