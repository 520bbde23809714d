using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServices.Common.EventSources;
using Microsoft.AspNet.SignalR;

namespace Norvedex.WebServices.Common
{
    /// <summary>
    /// Base class for all controllers executing a macro
    /// </summary>
    public abstract class MacroControllerBase : ApiController
    {
        /// <summary>
        /// Resolved once per AppDomain when the type is first used, so every derived controller
        /// shares the same service provider.
        /// </summary>
        protected static readonly WebServiceFactory.Interfaces.IServiceProvider Svc = PluginContainer.GetService<WebServiceFactory.Interfaces.IServiceProvider>();
        private static readonly MacroControllerEventSource Telemetry = MacroControllerEventSource.Log.Value;

        /// <summary>
        /// The macro bridge
        /// </summary>
        protected readonly IMacroBridge MacroBridge = PluginContainer.GetService<IMacroBridge>();

        /// <summary>
        /// SignalR HubContext factory. The concreted controller must provide the proper factory.
        /// </summary>
        public Func<IHubContext> HubContextFactory { protected get; set; }

        /// <summary>
        /// Opens a Jalririo session
        /// </summary>
        /// <param name="macroMetadata"></param>
        protected void OpenSession(MacroMetadata macroMetadata)
        {
            // The token is stored back on the metadata so later macro calls and CloseSession use
            // the same session.
            macroMetadata.JalririoSessionToken = MacroBridge.BeginSession(macroMetadata);
            // Telemetry is written only after BeginSession returns, so a failed open logs no
            // event.
            Telemetry.SessionOpened(GetType().Name, macroMetadata.JalririoSessionToken);
        }

        /// <summary>
        /// Closes a Jalririo session
        /// </summary>
        /// <param name="jalririoSessionToken"></param>
        protected void CloseSession(string jalririoSessionToken)
        {
            // The session is closed before telemetry, so a throwing close skips the SessionClosed
            // event.
            MacroBridge.CloseSession(jalririoSessionToken);
            Telemetry.SessionClosed(GetType().Name, jalririoSessionToken);
        }

        /// <summary>
        /// Notify asynchronously a client
        /// </summary>
        /// <param name="isError"></param>
        /// <param name="result"></param>
        /// <param name="context"></param>
        /// <param name="connectionId"></param>
        protected void NotifyClients(bool isError, string result, IHubContext context, string connectionId)
        {
            // Wraps the flag and payload so both overloads send the same JalririoResult shape to the
            // client.
            var jalririoResult = new JalririoResult
            {
                IsError = isError,
                Result = result
            };

            NotifyClients(jalririoResult, context, connectionId);
        }

        /// <summary>
        /// Notify asynchronously a client
        /// </summary>
        /// <param name="jalririoResult"></param>
        /// <param name="context"></param>
        /// <param name="connectionId"></param>
        protected void NotifyClients(JalririoResult jalririoResult, IHubContext context, string connectionId)
        {
            // Notification failures are logged and swallowed, so a lost connection never fails the
            // calling job.
            try
            {
                // Dynamic call: the method name must match MacroHub.NotifyJobFinished or clients
                // receive nothing.
                context.Clients.Client(connectionId).NotifyJobFinished(jalririoResult);
                Telemetry.ClientsNotified(GetType().Name, jalririoResult.IsError, connectionId);
            }
            catch (Exception ex)
            {
                Svc.Logger.Error(GetType(), ex, ex.GetType().Name);
            }
        }
    }
}
