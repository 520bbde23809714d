/*
 * Gives the host a hook on a Windows sign-in. The middleware builds a WindowsAuthenticatedContext
 * from the service's user and the identity it made, awaits OnAuthenticated, then signs in whatever
 * Identity and Properties the context holds afterwards.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Provider;
using Norvedex.UAS.Owin.Security.Windows.Models;

namespace Norvedex.UAS.Owin.Security.Windows.Provider
{
    /// <summary>What the host does once a Windows user is authenticated, before the sign-in.</summary>
    public class WindowsAuthenticationProvider
    {
        /// <summary>
        /// The default does nothing. It is called only once an identity is built, so UserInfo is
        /// never null inside it.
        /// </summary>
        public Func<WindowsAuthenticatedContext, Task> OnAuthenticated { get; set; } = context => Task.FromResult(0);
    }

    public class WindowsAuthenticatedContext : BaseContext
    {
        public WindowsAuthenticatedContext(IOwinContext context, WindowsUserInfo userInfo, ClaimsIdentity identity, AuthenticationProperties properties)
            : base(context)
        {
            UserInfo = userInfo;
            Identity = identity;
            Properties = properties;
        }

        public WindowsUserInfo UserInfo { get; }

        /// <summary>The identity signed in (null: none).</summary>
        public ClaimsIdentity Identity { get; set; }

        /// <summary>
        /// Read after the hook: its RedirectUri is where the browser goes next, and a null one
        /// passes the request on down the pipeline.
        /// </summary>
        public AuthenticationProperties Properties { get; set; }
    }
}
