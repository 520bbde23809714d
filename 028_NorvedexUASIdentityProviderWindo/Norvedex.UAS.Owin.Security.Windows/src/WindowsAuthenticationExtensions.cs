/*
 * Registers the Windows sign-in middleware on an OWIN pipeline after filling in the sign-in type.
 */
using System;
using Microsoft.Owin.Security;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Norvedex.UAS.Owin.Security.Windows
{
    public static class WindowsAuthenticationExtensions
    {
        /// <summary>Signs in the Windows users that the Windows sign-in service (options' ServerUrl) authenticates.</summary>
        public static IAppBuilder UseWindowsAuthentication(this IAppBuilder app, WindowsAuthenticationOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            // When unset, the sign-in type becomes the app's default, so the signed-in identity is
            // copied to that type; the options object is changed in place.
            if (string.IsNullOrEmpty(options.SignInAsAuthenticationType))
                options.SignInAsAuthenticationType = app.GetDefaultSignInAsAuthenticationType();
            // One middleware instance is built for the pipeline, and every request shares these
            // options.
            return app.Use(new Func<AppFunc, AppFunc>(next => new WindowsAuthenticationMiddleware(next, options).Invoke));
        }
    }
}
