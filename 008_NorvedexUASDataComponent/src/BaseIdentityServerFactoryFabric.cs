/*
 * Builds an IdentityServer3 service factory whose stores are backed by data components that
 * concrete subclasses supply through the abstract getters. GetIdentityServerServiceFactory first
 * clears old tokens and writes the configured clients, scopes and CORS entries into their data
 * components. It then registers those components as fixed instances and the store classes by type.
 * ConfigureIdentityProviders saves the configured identity providers and hands each plugin
 * provider its settings before configuring it on the OWIN pipeline. Initialize must run before
 * either public method, because both read ConfigurationService.
 */
using IdentityServer3.Core.Configuration;
using Norvedex.Bridge.Authentication;
using Norvedex.UAS.DataComponent.Entities;
using Norvedex.UAS.DataComponent.Interfaces;
using Norvedex.UAS.DataComponent.Stores;
using Norvedex.UAS.Extensions.Core;
using Norvedex.UAS.Extensions.Core.Configuration;
using Norvedex.UAS.Extensions.Core.Events;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Newtonsoft.Json;
using Owin;
using System;
using System.Collections.Generic;
using System.Linq;
using Registration = IdentityServer3.Core.Configuration.Registration;

namespace Norvedex.UAS.DataComponent
{
    public abstract class BaseIdentityServerFactoryFabric : IIdentityServerFactoryFabric
    {
        /// <summary>
        /// Assigned only in Initialize, so it is null until Initialize has run.
        /// </summary>
        protected UasConfigurationService ConfigurationService;
        public string EnvironmentName { get; set; }
        public string Parameters { get; set; }

        /// <summary>
        /// Several of these getters are called more than once per build, so the object used for
        /// seeding is the one registered only if the subclass returns the same instance each time.
        /// </summary>
        protected abstract IOperationalDataComponent GetOperationalDataComponent();
        protected abstract IScopeDataComponent GetScopeDataComponent();
        protected abstract IUserDataComponent GetUserDataComponent(IAuthenticationBridge authenticationBridge);
        protected abstract IIdentityProviderDataComponent GetIdentityProviderDataComponent();
        protected abstract IClientDataComponent GetClientDataComponent();
        protected abstract ICorsPolicyDataComponent GetCorsPolicyDataComponent();

        public virtual void Initialize()
        {
            ConfigurationService = UasConfigurationService.Instance;
        }
        public IdentityServerServiceFactory GetIdentityServerServiceFactory()
        {
            // Uses the current UTC time as the cutoff, so every token stored before this build can
            // be cleared.
            GetOperationalDataComponent().ClearTokensOlder(DateTimeOffset.UtcNow);

            // Seeding runs before any registration, so the data components hold the current
            // configuration before the factory is returned.
            LoadClients();
            LoadScopes();
            LoadCors();

            var factory = new IdentityServerServiceFactory
            {
                EventService = new Registration<IdentityServer3.Core.Services.IEventService>(resolver => new NorvedexEventService())
            };

            RegisterConfigurationServices(factory);
            RegisterOperationalServices(factory);

            factory.ViewService = new IdentityServer3.Core.Services.Default.DefaultViewServiceRegistration<CustomViewService>();


            return factory;
        }
        public void ConfigureIdentityProviders(IAppBuilder appBuilder, string signInAsType)
        {
            var identityProviderDataComponent = GetIdentityProviderDataComponent();
            // ToList reads the providers once, so Any, TrueForAll and the lookups below all work
            // on the same list.
            var idPs = ConfigurationService.GetIdentityProviders().ToList();
            var extendedIDPs = PluginContainer.GetAll<IIdentityProvider>();
            // With no providers, or any provider with a null Name, nothing is saved and no plugin
            // is configured. This also keeps the Contains call below from receiving null.
            if (!idPs.Any() || !idPs.TrueForAll(c => c.Name != null))
                return;

            identityProviderDataComponent.InsertOrUpdate(idPs);

            foreach (var idP in extendedIDPs)
            {
                // Matches by substring, case-sensitive, and the first hit wins. For example, a
                // configured Name "Google" matches a plugin whose assembly full name starts with
                // "Norvedex.Idp.Google".
                var extendedIDP = idPs.FirstOrDefault(p => idP.GetType().Assembly.FullName.Contains(p.Name));
                if (extendedIDP != null)
                {
                    idP.Parameters = JsonConvert.SerializeObject(extendedIDP.Parameters);
                    idP.Namespace = extendedIDP.Name;
                    idP.Configure(appBuilder, signInAsType);
                    continue;
                }

                // A plugin with no matching entry falls back to an entry named "custom", compared
                // without regard to case. That fallback applies only if its "Enabled" value
                // converts to true, and every unmatched plugin receives the same custom settings.
                var customIDP = idPs.FirstOrDefault(p => string.Equals(p.Name, "custom", StringComparison.CurrentCultureIgnoreCase));

                if (customIDP == null || !Convert.ToBoolean(customIDP.Parameters["Enabled"]))
                    continue;


                // The nested "Parameters" value is turned into a string, read back as a dictionary
                // and serialized again. This works only when ToString yields JSON text, and the
                // plugin then receives just that inner map.
                var customIDPParameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(customIDP.Parameters["Parameters"].ToString());
                idP.Parameters = JsonConvert.SerializeObject(customIDPParameters);
                idP.Namespace = customIDP.Name;
                idP.Configure(appBuilder, signInAsType);
            }

        }
        private void LoadCors()
        {
            var corsOriginsComponent = GetCorsPolicyDataComponent();
            corsOriginsComponent.InsertOrUpdate(ConfigurationService.GetCors());
        }

        private void LoadScopes()
        {
            var scopeComponent = GetScopeDataComponent();
            var scopes = ConfigurationService.GetScopes();
            scopeComponent.InsertOrUpdate(scopes);
        }

        private void LoadClients()
        {
            var clientDataComponent = GetClientDataComponent();
            var clients = ConfigurationService.GetClients();
            clientDataComponent.InsertOrUpdate(clients);
        }

        public void RegisterOperationalServices(IdentityServerServiceFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");

            var operationalDataComponent = GetOperationalDataComponent();
            // The lambda returns this same object on every resolution, so all consumers share one
            // operational data component.
            factory.Register(new Registration<IOperationalDataComponent>(resolver => operationalDataComponent));


            // These stores are registered by type, so the factory's resolver creates them, unlike
            // the data components, which are registered as instances.
            factory.AuthorizationCodeStore = new Registration<IdentityServer3.Core.Services.IAuthorizationCodeStore, AuthorizationCodeStore>();
            factory.TokenHandleStore = new Registration<IdentityServer3.Core.Services.ITokenHandleStore, TokenHandleStore>();

            factory.ConsentStore = new Registration<IdentityServer3.Core.Services.IConsentStore, ConsentStore>();
            factory.RefreshTokenStore = new Registration<IdentityServer3.Core.Services.IRefreshTokenStore, RefreshTokenStore>();
        }


        public void RegisterConfigurationServices(IdentityServerServiceFactory factory)
        {
            // Each helper checks the factory for null itself, because this method is public and
            // does not check it.
            RegisterClientStore(factory);
            RegisterScopeStore(factory);
            RegisterUserService(factory);
        }

        private void RegisterClientStore(IdentityServerServiceFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");

            var clientStore = GetClientDataComponent();
            var corsPolicy = GetCorsPolicyDataComponent();
            factory.Register(new Registration<IClientDataComponent>(resolver => clientStore));
            factory.Register(new Registration<ICorsPolicyDataComponent>(resolver => corsPolicy));

            factory.ClientStore = new Registration<IdentityServer3.Core.Services.IClientStore, ClientStore>();
            factory.CorsPolicyService = new Registration<IdentityServer3.Core.Services.ICorsPolicyService, CorsPolicyService>();
        }

        private void RegisterScopeStore(IdentityServerServiceFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");

            var scopeStore = GetScopeDataComponent();
            factory.Register(new Registration<IScopeDataComponent>(resolver => scopeStore));

            factory.ScopeStore = new Registration<IdentityServer3.Core.Services.IScopeStore, ScopeStore>();
        }

        private void RegisterUserService(IdentityServerServiceFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            // The authentication bridge comes from the plugin container and is handed to the
            // subclass when it builds the user data component.
            var authenticationBridge = PluginContainer.GetService<Norvedex.Bridge.Authentication.IAuthenticationBridge>();
            var userStore = GetUserDataComponent(authenticationBridge);
            var identityProviderStore = GetIdentityProviderDataComponent();
            factory.Register(new Registration<IUserDataComponent>(resolver => userStore));
            factory.Register(new Registration<IIdentityProviderDataComponent>(resolver => identityProviderStore));

            factory.UserService = new Registration<IdentityServer3.Core.Services.IUserService, UserServiceStore>();
        }
    }
}
