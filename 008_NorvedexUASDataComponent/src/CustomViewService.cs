/*
 * Replaces only the framework's login page with a fixed HTML form; every other page is still
 * rendered by the inherited default view service. Login maps the template's {name} tokens to the
 * login view model's values, passes both to Fill, and returns the result as an already completed
 * task.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services;
using IdentityServer3.Core.Services.Default;
using IdentityServer3.Core.ViewModels;

namespace Norvedex.UAS.DataComponent
{
    /// <summary>
    /// The sign-in server's pages, rendered by the framework's view service. The user service reads
    /// the environment the user signs in to from the login form's field environmentId.
    /// </summary>
    public class CustomViewService : DefaultViewService
    {
        /// <summary>
        /// Each {token} matches a key of the map built in Login. The username input is refilled
        /// from the model, but the password input has no value token, so the page never pre-fills
        /// it.
        /// </summary>
        private const string LoginPage = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{siteName}</title></head><body><h1>{siteName}</h1>"
            + "<div class=\"error\">{errorMessage}</div><form method=\"post\" action=\"{loginUrl}\">"
            + "<input type=\"hidden\" name=\"{antiForgeryName}\" value=\"{antiForgeryValue}\">"
            + "<label>Environment <input name=\"environmentId\"></label>"
            + "<label>Username <input name=\"username\" value=\"{username}\"></label>"
            + "<label>Password <input type=\"password\" name=\"password\"></label>"
            + "<button type=\"submit\">Login</button></form></body></html>";

        public CustomViewService(DefaultViewServiceOptions config, IViewLoader viewLoader)
            : base(config, viewLoader)
        {
        }

        public override Task<Stream> Login(LoginViewModel model, SignInMessage message)
        {
            // Keys must spell the template's tokens exactly, e.g. "loginUrl" for {loginUrl}, the
            // address the form posts back to.
            return Task.FromResult(Fill(LoginPage, new Dictionary<string, string>
            {
                ["siteName"] = model.SiteName,
                ["loginUrl"] = model.LoginUrl,
                ["antiForgeryName"] = model.AntiForgery.Name,
                ["antiForgeryValue"] = model.AntiForgery.Value,
                ["username"] = model.Username,
                ["errorMessage"] = model.ErrorMessage
            }));
        }
    }
}
