/*
 * Holds the Windows sign-in settings read from the provider's JSON parameters.
 */
namespace Norvedex.UAS.IdentityProvider.Windows
{
    class WindowsConfig
    {
        public bool Enabled { get; set; }
        public string ServerUrl { get; set; }
        public string Caption { get; set; } = "Windows";
    }
}
