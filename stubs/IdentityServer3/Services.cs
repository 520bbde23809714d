// Stand-in for IdentityServer3's services (IdentityServer3.Core.Services and .Default): the contracts of
// the stores, user service, event and view services a host registers, and the bases it derives from.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using IdentityServer3.Core.Configuration;
using IdentityServer3.Core.Events;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.ViewModels;

namespace IdentityServer3.Core.Services
{
    /// <summary>Resolves a registered dependency, by type and optional name.</summary>
    public interface IDependencyResolver
    {
        T Resolve<T>(string name = null);
    }

    public interface IEventService
    {
        Task RaiseAsync<T>(Event<T> evt);
    }

    public interface IClientStore
    {
        Task<Client> FindClientByIdAsync(string clientId);
    }

    public interface IScopeStore
    {
        Task<IEnumerable<Scope>> FindScopesAsync(IEnumerable<string> scopeNames);

        Task<IEnumerable<Scope>> GetScopesAsync(bool publicOnly = true);
    }

    public interface ICorsPolicyService
    {
        Task<bool> IsOriginAllowedAsync(string origin);
    }

    /// <summary>Keeps short-lived grants (codes, reference tokens, refresh tokens) under a handle.</summary>
    public interface ITransientDataRepository<T>
        where T : ITokenMetadata
    {
        Task StoreAsync(string key, T value);

        Task<T> GetAsync(string key);

        Task RemoveAsync(string key);

        Task<IEnumerable<ITokenMetadata>> GetAllAsync(string subject);

        Task RevokeAsync(string subject, string client);
    }

    public interface IAuthorizationCodeStore : ITransientDataRepository<AuthorizationCode>
    {
    }

    public interface ITokenHandleStore : ITransientDataRepository<Token>
    {
    }

    public interface IRefreshTokenStore : ITransientDataRepository<RefreshToken>
    {
    }

    public interface IConsentStore
    {
        Task<IEnumerable<Consent>> LoadAllAsync(string subject);

        Task RevokeAsync(string subject, string client);

        Task<Consent> LoadAsync(string subject, string client);

        Task UpdateAsync(Consent consent);
    }

    public interface IUserService
    {
        Task PreAuthenticateAsync(PreAuthenticationContext context);

        Task AuthenticateLocalAsync(LocalAuthenticationContext context);

        Task AuthenticateExternalAsync(ExternalAuthenticationContext context);

        Task PostAuthenticateAsync(PostAuthenticationContext context);

        Task SignOutAsync(SignOutContext context);

        Task GetProfileDataAsync(ProfileDataRequestContext context);

        Task IsActiveAsync(IsActiveContext context);
    }

    /// <summary>Renders the server's pages as HTML: the login page, the signed-out page and the error page.</summary>
    public interface IViewService
    {
        Task<Stream> Login(LoginViewModel model, SignInMessage message);

        Task<Stream> LoggedOut(LoggedOutViewModel model, SignOutMessage message);

        Task<Stream> Error(ErrorViewModel model);
    }

    /// <summary>Loads a page template by name.</summary>
    public interface IViewLoader
    {
        Task<string> LoadAsync(string name);
    }

    /// <summary>The OWIN environment of the request being served.</summary>
    public class OwinEnvironmentService
    {
        private readonly IDictionary<string, object> _environment;

        public OwinEnvironmentService(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        public IDictionary<string, object> Environment => _environment;
    }
}

namespace IdentityServer3.Core.Services.Default
{
    /// <summary>A user service that accepts nobody; derived classes override the steps they handle.</summary>
    public abstract class UserServiceBase : IUserService
    {
        public virtual Task PreAuthenticateAsync(PreAuthenticationContext context) => Task.FromResult(0);

        public virtual Task AuthenticateLocalAsync(LocalAuthenticationContext context) => Task.FromResult(0);

        public virtual Task AuthenticateExternalAsync(ExternalAuthenticationContext context) => Task.FromResult(0);

        public virtual Task PostAuthenticateAsync(PostAuthenticationContext context) => Task.FromResult(0);

        public virtual Task SignOutAsync(SignOutContext context) => Task.FromResult(0);

        public virtual Task GetProfileDataAsync(ProfileDataRequestContext context) => Task.FromResult(0);

        public virtual Task IsActiveAsync(IsActiveContext context)
        {
            context.IsActive = true;
            return Task.FromResult(0);
        }
    }

    public class DefaultViewServiceOptions
    {
        public DefaultViewServiceOptions()
        {
            CacheViews = true;
        }

        public bool CacheViews { get; set; }

        public Registration<IViewLoader> ViewLoader { get; set; }
    }

    /// <summary>The framework's page rendering, over templates from its view loader.</summary>
    public class DefaultViewService : IViewService
    {
        public DefaultViewService(DefaultViewServiceOptions config, IViewLoader viewLoader)
        {
            Config = config;
            ViewLoader = viewLoader;
        }

        protected DefaultViewServiceOptions Config { get; }

        protected IViewLoader ViewLoader { get; }

        /// <summary>
        /// Pages are made by replacing each {name} placeholder with its HTML-encoded value.
        /// IdentityServer3's own default view service works differently: it places the view model
        /// in its layout page as JSON, and the page's script renders it.
        /// </summary>
        public virtual Task<Stream> Login(LoginViewModel model, SignInMessage message)
        {
            return Render("login", new Dictionary<string, string>
            {
                ["siteName"] = model.SiteName,
                ["loginUrl"] = model.LoginUrl,
                ["antiForgeryName"] = model.AntiForgery.Name,
                ["antiForgeryValue"] = model.AntiForgery.Value,
                ["username"] = model.Username,
                ["errorMessage"] = model.ErrorMessage
            });
        }

        public virtual Task<Stream> LoggedOut(LoggedOutViewModel model, SignOutMessage message)
        {
            return Render("loggedOut", new Dictionary<string, string>
            {
                ["siteName"] = model.SiteName,
                ["redirectUrl"] = model.RedirectUrl ?? model.SiteUrl,
                ["clientName"] = model.ClientName ?? model.SiteName
            });
        }

        public virtual Task<Stream> Error(ErrorViewModel model)
        {
            return Render("error", new Dictionary<string, string>
            {
                ["siteName"] = model.SiteName,
                ["errorMessage"] = model.ErrorMessage,
                ["requestId"] = model.RequestId
            });
        }

        /// <summary>The page template of this name from the view loader, filled with the values.</summary>
        protected async Task<Stream> Render(string page, IDictionary<string, string> values)
        {
            return Fill(await ViewLoader.LoadAsync(page), values);
        }

        /// <summary>The template with each {name} replaced by its value, HTML-encoded.</summary>
        protected static Stream Fill(string template, IDictionary<string, string> values)
        {
            var html = new StringBuilder(template);
            foreach (var value in values)
                html.Replace("{" + value.Key + "}", WebUtility.HtmlEncode(value.Value ?? ""));
            return new MemoryStream(Encoding.UTF8.GetBytes(html.ToString()));
        }
    }

    /// <summary>The framework's own page templates, used when the host gives no view loader.</summary>
    public class EmbeddedAssetsViewLoader : IViewLoader
    {
        private const string Layout = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{siteName}</title></head><body><h1>{siteName}</h1>";

        private static readonly Dictionary<string, string> Pages = new Dictionary<string, string>
        {
            ["login"] = Layout + "<div class=\"error\">{errorMessage}</div><form method=\"post\" action=\"{loginUrl}\">"
                + "<input type=\"hidden\" name=\"{antiForgeryName}\" value=\"{antiForgeryValue}\">"
                + "<label>Username <input name=\"username\" value=\"{username}\"></label>"
                + "<label>Password <input type=\"password\" name=\"password\"></label>"
                + "<button type=\"submit\">Login</button></form></body></html>",
            ["loggedOut"] = Layout + "<p>You are now logged out.</p><p><a href=\"{redirectUrl}\">Return to {clientName}</a></p></body></html>",
            ["error"] = Layout + "<div class=\"error\"><strong>Error:</strong> <span id=\"errorMessage\">{errorMessage}</span></div>"
                + "<p>Request id: {requestId}</p></body></html>"
        };

        public Task<string> LoadAsync(string name)
        {
            // Pages come only from the fixed strings above, and an unknown name throws
            // KeyNotFoundException. IdentityServer3's embedded loader reads its page templates
            // from resources embedded in its assembly.
            return Task.FromResult(Pages[name]);
        }
    }

    /// <summary>Registers a view service derived from DefaultViewService, with its options.</summary>
    public class DefaultViewServiceRegistration<T> : Registration<IViewService, T>
        where T : DefaultViewService
    {
        public DefaultViewServiceRegistration()
            : this(new DefaultViewServiceOptions())
        {
        }

        public DefaultViewServiceRegistration(DefaultViewServiceOptions options)
        {
            AdditionalRegistrations.Add(new Registration<DefaultViewServiceOptions>(options));
            // The given loader is registered as it is. Nothing is registered when it is null, and
            // CacheViews is never read. IdentityServer3 falls back to its own
            // file-system-then-embedded loader when none is given, and wraps the loader in a cache
            // when CacheViews is set.
            if (options.ViewLoader != null)
                AdditionalRegistrations.Add(options.ViewLoader);
        }
    }
}
