using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Norvedex.UAS.Client.Owin.Example
{
    /// <summary>
    /// A site that is an OpenID Connect client of the sign-in server (its address: the setting UasUrl): its
    /// signed-in visitors see their name; the others are sent to sign in at the sign-in server.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var settings = ConfigurationManager.AppSettings;
            var uas = new UasClientOwin(settings["UasUrl"]);
            uas.ConfigureJalririoClient(app, settings["ClientId"], settings["ClientSecret"], "openid profile jalririo",
                settings["RedirectUri"], settings["PostLogoutRedirectUri"]);

            app.Use(new Func<AppFunc, AppFunc>(next => environment =>
            {
                var context = new OwinContext(environment);
                var user = context.Authentication.User;
                if (user == null || !user.Identity.IsAuthenticated)
                {
                    context.Authentication.Challenge(new AuthenticationProperties { RedirectUri = context.Request.Uri.ToString() }, "OpenIdConnect");
                    return Task.FromResult(0);
                }
                var page = Encoding.UTF8.GetBytes("Hello " + user.Identity.Name);
                return ((Stream)environment["owin.ResponseBody"]).WriteAsync(page, 0, page.Length);
            }));
        }
    }
}
