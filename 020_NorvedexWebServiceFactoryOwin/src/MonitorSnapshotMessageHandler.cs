/*
 * Message handler that, before passing each request down the pipeline, reports the machine name
 * and full request URI to the message bridge's monitor; the response is returned untouched.
 */
using System.Threading;

namespace Norvedex.WebServiceFactory.Owin
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using Norvedex.Bridge.Interfaces;
    using Norvedex.Bridge.Models;
    using Norvedex.WebServiceFactory.Extensions.Core;

    /// <summary>
    /// This handler takes a snapshot of the current launching Jalririo webservice.
    /// </summary>
    public class MonitorSnapshotMessageHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var jalririoMessage = new JalririoMessage
            {
                ServerName = System.Environment.MachineName,
                EventName = request.RequestUri.ToString()
            };

            // Runs before the inner handler, so the monitor is set even if the request later
            // fails.
            PluginContainer.GetService<IMessageBridge>().SetMonitor(jalririoMessage);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
