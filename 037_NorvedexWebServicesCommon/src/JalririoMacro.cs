/*
 * Two string constants identify one macro by its assembly name and the full type name inside it.
 */
namespace Norvedex.WebServices.Common
{
    /// <summary>
    /// Jalririo Macro identifiers
    /// </summary>
    public struct JalririoMacro
    {
        public const string MacroUserserviceAssembly = "Norvedex.Macro.UserService";
        public const string MacroUserserviceType = "Norvedex.Macro.UserService.CreateUser";
    }
}
