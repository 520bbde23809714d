// Stand-in for IdentityServer3's hosting (UseIdentityServer, UseHsts and its dependency container): the server
// mounted on the host's OWIN pipeline, with the external providers' middleware the options register in front of
// its endpoints, and each request's services made from the registrations of the host's service factory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer3.Core;
using IdentityServer3.Core.Configuration;
using IdentityServer3.Core.Endpoints;
using IdentityServer3.Core.Services;
using Microsoft.Owin.Builder;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
    public static class UseIdentityServerExtension
    {
        /// <summary>
        /// Serves the sign-in endpoints below the application's path. The identity providers are configured once,
        /// here, on a pipeline of their own that runs before the endpoints.
        /// </summary>
        public static IAppBuilder UseIdentityServer(this IAppBuilder app, IdentityServerOptions options)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            if (options == null) throw new ArgumentNullException(nameof(options));
            if (options.Factory == null) throw new ArgumentException("Factory is missing", nameof(options));

            var providers = new AppBuilder();
            options.AuthenticationOptions.IdentityProviders?.Invoke(providers, Constants.ExternalAuthenticationType);
            var server = new IdentityServerMiddleware(options);
            return app.Use(new Func<AppFunc, AppFunc>(next => providers.Build(environment => server.Invoke(environment, next))));
        }
    }

    public static class UseHstsExtension
    {
        /// <summary>Adds Strict-Transport-Security (max-age of the given days) to every response to an HTTPS request.</summary>
        public static IAppBuilder UseHsts(this IAppBuilder app, int days = 30)
        {
            long seconds = (long)TimeSpan.FromDays(days).TotalSeconds;
            return app.Use(new Func<AppFunc, AppFunc>(next => environment =>
            {
                if ((string)environment["owin.RequestScheme"] == "https")
                    ((IDictionary<string, string[]>)environment["owin.ResponseHeaders"])["Strict-Transport-Security"] = new[] { "max-age=" + seconds };
                return next(environment);
            }));
        }
    }
}

namespace IdentityServer3.Core.Hosting
{
    /// <summary>
    /// One request's services: each made once, from the factory's registration of its type (an instance, a factory
    /// given this resolver, or a type whose widest constructor's parameters are resolved in turn). The request's
    /// OWIN environment (OwinEnvironmentService) and the options are always there; the framework's view loader
    /// is the default one.
    /// </summary>
    internal sealed class RequestServices : IDependencyResolver
    {
        private readonly IdentityServerOptions _options;
        private readonly IDictionary<string, object> _environment;
        private readonly Dictionary<Type, object> _made = new Dictionary<Type, object>();

        public RequestServices(IdentityServerOptions options, IDictionary<string, object> environment)
        {
            _options = options;
            _environment = environment;
        }

        public T Resolve<T>(string name = null) => (T)Resolve(typeof(T));

        private object Resolve(Type type)
        {
            if (_made.TryGetValue(type, out var made)) return made;
            if (type == typeof(OwinEnvironmentService)) return _made[type] = new OwinEnvironmentService(_environment);
            if (type == typeof(IdentityServerOptions)) return _options;
            var registration = Registrations().LastOrDefault(r => r.DependencyType == type)
                ?? (type == typeof(IViewLoader) ? new Registration<IViewLoader, Services.Default.EmbeddedAssetsViewLoader>() : null)
                ?? throw new InvalidOperationException("No service is registered for " + type.FullName);
            return _made[type] = registration.Instance ?? registration.Factory?.Invoke(this) ?? Create(registration.Type);
        }

        private object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private IEnumerable<Registration> Registrations()
        {
            var factory = _options.Factory;
            var registrations = new Registration[]
            {
                factory.UserService, factory.ScopeStore, factory.ClientStore, factory.AuthorizationCodeStore, factory.TokenHandleStore,
                factory.ConsentStore, factory.RefreshTokenStore, factory.ViewService, factory.EventService, factory.CorsPolicyService
            }.Where(r => r != null).Concat(factory.Registrations).ToList();
            return registrations.Concat(registrations.SelectMany(r => r.AdditionalRegistrations));
        }
    }
}
