// Stand-in for IdentityServer3's view models (IdentityServer3.Core.ViewModels): what the server hands its view
// service to render the login, signed-out and error pages.
namespace IdentityServer3.Core.ViewModels
{
    public class ErrorViewModel
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
        public string ErrorMessage { get; set; }
        public string RequestId { get; set; }
    }

    /// <summary>The login page: where the form posts, its anti-forgery field, and the error of a refused try.</summary>
    public class LoginViewModel
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
        public string LoginUrl { get; set; }
        public AntiForgeryTokenViewModel AntiForgery { get; set; }
        public string Username { get; set; }
        public string ErrorMessage { get; set; }
        public string ClientName { get; set; }
    }

    public class AntiForgeryTokenViewModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The page after sign-out, with the way back to the client when it gave one.</summary>
    public class LoggedOutViewModel
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
        public string RedirectUrl { get; set; }
        public string ClientName { get; set; }
    }
}
