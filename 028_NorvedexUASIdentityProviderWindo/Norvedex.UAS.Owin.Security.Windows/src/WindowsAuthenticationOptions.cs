using Microsoft.Owin;
using Microsoft.Owin.Security;
using Norvedex.UAS.Owin.Security.Windows.Provider;

namespace Norvedex.UAS.Owin.Security.Windows
{
    public class WindowsAuthenticationOptions : AuthenticationOptions
    {
        public WindowsAuthenticationOptions() : base("Windows")
        {
            Caption = "Windows";
            CallbackPath = new PathString("/signin-windows");
            Provider = new WindowsAuthenticationProvider();
        }

        /// <summary>The Windows sign-in service (its api/connect and api/token are below it).</summary>
        public string ServerUrl { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        /// <summary>Where the Windows sign-in service sends the browser back with its code (below the application's path).</summary>
        public PathString CallbackPath { get; set; }

        /// <summary>The authentication type the identity is signed in as.</summary>
        public string SignInAsAuthenticationType { get; set; }

        public WindowsAuthenticationProvider Provider { get; set; }
    }
}
