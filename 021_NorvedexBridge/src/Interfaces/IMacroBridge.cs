/*
 * Macro calls, plus opening a session from macro metadata and closing one by token.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IMacroBridge
    {
        JalririoResult CallMacro(MacroMetadata macroMetadata);
        string BeginSession(MacroMetadata macroMetadata);
        void CloseSession(string sessionToken);
    }
}
