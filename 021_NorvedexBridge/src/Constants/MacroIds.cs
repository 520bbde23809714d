/*
 * Macro identifiers for Jalririo service calls; AuthenticationBridge sends AuthenticationMacroId
 * as its macro= value.
 */
namespace Norvedex.Bridge.Constants
{
    public static class MacroIds
    {
        public const string CSharpBridgeMacroId = "E43FECDC57E37A15";

        public static class Authentication
        {
            public const string AuthenticationMacroId = "7426764A4DC10C5E";
        }
    }
}
