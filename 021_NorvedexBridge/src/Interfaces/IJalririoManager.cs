/*
 * Low-level transport: CallSsp and CallMwas take a service name, a parameter string and content,
 * and return the reply as text. Other members run macros and read options or the secure key.
 */
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge.Interfaces
{
    public interface IJalririoManager
    {
        string CallSsp(string service, string parameters, string content);
        string CallMwas(string service, string parameters, string content);

        string CallMacro(string sessionToken, string context, string data, MacroMetadata macroMetadata, string jsonData);

        JalririoResult GetSection(string section);

        JalririoResult GetOption(string section, string key);

        JalririoResult GetJalririoSecureKey();
    }
}
