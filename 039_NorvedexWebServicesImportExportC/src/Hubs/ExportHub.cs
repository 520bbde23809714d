/*
 * Gives SignalR clients general export with the same start, poll and fetch calls as DatasetHub,
 * backed by ExportProcess and ExportMacroEventSource. StartExport copies the request's export
 * options into ExportCallParameters, and WaitExportResult repeats CheckStatus until an error or a
 * "TERMINATED" status. GetExportResult converts one segment of the job result with
 * ConversionHelper before sending it. Every call creates its own ExportProcess, blocks on its
 * task, and replies to request.ConnectionId through a success or failure callback.
 */
namespace Norvedex.WebServices.ImportExport.Controllers.Hubs
{
    #region Using Directives
    using Bridge.Interfaces;
    using Microsoft.AspNet.SignalR;
    using Models;
    using Newtonsoft.Json;
    using Processes;
    using WebServiceFactory.Extensions.Core;
    using WebServiceFactory.Interfaces;
    using System.Diagnostics.Tracing;
    using Helpers;
    using EventSources;
    using Common.Hubs;
    using WebServices.Common.Models;
    #endregion

    /// <summary>
    /// Description of ExportHub.
    /// </summary>
    public class ExportHub : Hub<IExportHubClient>, IExportHub
    {
        /// <summary>
        /// The source is shared by all hub instances, and Log.Value builds it on first use.
        /// </summary>
        private static readonly ExportMacroEventSource Telemetry = ExportMacroEventSource.Log.Value;
        private readonly IMacroBridge _macroBridge;

        public ExportHub()
        {
            // This runs on every hub construction, enabling the shared source at LogAlways so its
            // events pass the level filter.
            PluginContainer.GetService<IServiceProvider>().Telemetry.InstanceListener.EnableEvents(
                Telemetry, EventLevel.LogAlways);
            _macroBridge = PluginContainer.GetService<IMacroBridge>();
            // This setting is process-wide: null removes SignalR's incoming WebSocket message size
            // cap for all hubs.
            GlobalHost.Configuration.MaxIncomingWebSocketMessageSize = null;
        }

        public string GetConnectionId()
        {
            return Context.ConnectionId;
        }

        /// <summary>
        /// Start export.
        /// </summary>
        /// <param name="request">Process request</param>
        public void StartExport(ExportProcessRequest request)
        {
            Telemetry.StartExport(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
            // Only these six request fields reach the export process as call parameters.
            var parameter = new ExportCallParameters { ContinueOnConfidential = request.ContinueOnConfidential, ExportTransferedObjects = request.ExportTransferedObjects, Format = request.Format, Objects = request.Objects, Perimeter = request.Perimeter, Propagate = request.Propagate };
            var process = new ExportProcess(_macroBridge);
            // Result blocks on the task. Item1 picks the callback, and Item2 is the payload for
            // both.
            var result = process.StartProcess(request.Token, request.EnvironmentId, request.RepositoryId, request.ProfileId, parameter).Result;
            if (!result.Item1)
            {
                Telemetry.StartExportFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
                Clients.Client(request.ConnectionId).StartExportFailed(result.Item2);
                return;
            }

            Telemetry.StartExportFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
            Clients.Client(request.ConnectionId).StartExportFinished(result.Item2);
        }
        /// <summary>
        /// Wait result of export process.
        /// </summary>
        /// <param name="request">Process request</param>
        public void WaitExportResult(ExportProcessRequest request)
        {
            Telemetry.StartCheckStatus(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            JobResult jobResult;
            var process = new ExportProcess(_macroBridge);
            // Status is queried back to back until the bridge reports an error or the status text
            // contains "TERMINATED" as a case-sensitive substring.
            do
            {
                jobResult = process.CheckStatus(request).Result;
            }
            while (!jobResult.IsError && !jobResult.Result.Contains("TERMINATED"));

            if (jobResult.IsError)
            {
                Telemetry.CheckStatusFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, "SignalR");
                Clients.Client(request.ConnectionId).CheckStatusFailed(jobResult.Result);
                return;
            }

            // The terminated status is not parsed here, so a job whose reason is an error also
            // reaches CheckStatusFinished, and the client gets the raw status text.
            Clients.Client(request.ConnectionId).CheckStatusFinished(jobResult.Result);
        }

        public void GetExportResult(ExportProcessRequest request)
        {
            Telemetry.StartGetExportResult(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
            var process = new ExportProcess(_macroBridge);
            var jobResult = process.GetResult(request).Result;
            if (jobResult.IsError)
            {
                Telemetry.GetExportResultFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
                Clients.Client(request.ConnectionId).GetResultFailed(jobResult.Error);
                return;
            }

            Telemetry.GetExportResultFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            // Takes the segment between the first and second ';' (for "a;b;c", "b") and passes it
            // through ConversionHelper.HexStringToString before sending. A result without ';'
            // throws IndexOutOfRangeException.
            Clients.Client(request.ConnectionId).GetResultFinished(ConversionHelper.HexStringToString(jobResult.Result.Split(';')[1]));
        }
    }
}
