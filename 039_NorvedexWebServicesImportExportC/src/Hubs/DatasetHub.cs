/*
 * Gives SignalR clients dataset export in three calls. StartExport passes a dataset ID and
 * regenerate flag to a DatasetProcess, WaitExportResult polls the job until it ends, and
 * GetExportResult fetches the output. Each call builds its own DatasetProcess over the bridge from
 * PluginContainer, blocks on the returned task, and records start and outcome through the shared
 * DatasetMacroEventSource. It replies through a success or failure callback on the connection
 * named by request.ConnectionId, which a client can learn beforehand with GetConnectionId.
 */
namespace Norvedex.WebServices.ImportExport.Controllers.Hubs
{
    #region Using Directives

    using System.Diagnostics.Tracing;
    using Bridge.Interfaces;
    using Microsoft.AspNet.SignalR;
    using Models;
    using Newtonsoft.Json;
    using Processes;
    using WebServiceFactory.Extensions.Core;
    using WebServiceFactory.Interfaces;
    using EventSources;
    using Common.Hubs;
    using WebServices.Common.Models;

    #endregion

    /// <summary>
    /// Description of DatasetHub.
    /// </summary>
    public class DatasetHub : Hub<IDatasetHubClient>, IDatasetHub
    {
        #region Private Fields

        /// <summary>
        /// This field is static, so all hub instances share one event source, while SignalR builds
        /// a new hub instance for each invocation, so the constructor runs on every call.
        /// </summary>
        private static readonly DatasetMacroEventSource Telemetry = DatasetMacroEventSource.Log.Value;
        private readonly IMacroBridge _macroBridge;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatasetHub"/> class.
        /// </summary>
        public DatasetHub()
        {
            // LogAlways is the least restrictive level, so the Informational events this source
            // writes pass the filter. This step repeats on each hub construction.
            PluginContainer.GetService<IServiceProvider>().Telemetry.InstanceListener.EnableEvents(
                Telemetry, EventLevel.LogAlways);
            _macroBridge = PluginContainer.GetService<IMacroBridge>();
            // Setting null lifts SignalR's cap on incoming WebSocket message size. GlobalHost
            // configuration is process-wide, so this affects every hub, not only this one.
            GlobalHost.Configuration.MaxIncomingWebSocketMessageSize = null;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Get connectionId for SignalR.
        /// </summary>
        /// <returns>Connection Id</returns>
        public string GetConnectionId()
        {
            // This is the ID of the connection making this call; clients pass it back later as
            // request.ConnectionId.
            return Context.ConnectionId;
        }

        /// <summary>
        /// Start Dataset export process.
        /// </summary>
        /// <param name="request">Process request</param>
        public void StartExport(DatasetProcessRequest request)
        {
            Telemetry.StartExport(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
            var parameter = new DatasetCallParameters { DatasetId = request.DatasetId, Regenerate = request.Regenerate };
            var process = new DatasetProcess(_macroBridge);
            // Result blocks until the task completes, and a failure inside the task surfaces as an
            // AggregateException. Item1 is the success flag that picks the callback, and Item2 is
            // the text sent on either branch.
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
        /// Wait Result of Dataset Export Process.
        /// </summary>
        /// <param name="request">Process request</param>
        public void WaitExportResult(DatasetProcessRequest request)
        {
            Telemetry.StartCheckStatus(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            JobResult jobResult;
            var process = new DatasetProcess(_macroBridge);
            // Status is queried back to back, with no pause, until a call reports an error or the
            // status text contains "TERMINATED" as a case-sensitive substring.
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

            // This is only reached after the loop, so the text contains "TERMINATED". For example,
            // {"job_status":"TERMINATED","job_info":{"reason":"error"}} takes the failure branch
            // because the Reason test ignores case.
            var statusJson = JsonConvert.DeserializeObject<MacroStatus>(jobResult.Result);
            if (statusJson.JobInfo.Reason.Equals("ERROR", System.StringComparison.OrdinalIgnoreCase))
            {
                Telemetry.CheckStatusFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, "SignalR");
                Clients.Client(request.ConnectionId).CheckStatusFailed(jobResult.Result);
                return;
            }

            // Any other reason, such as "DONE", counts as success, and the raw status JSON is
            // forwarded unchanged.
            Telemetry.CheckStatusFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, "SignalR");
            Clients.Client(request.ConnectionId).CheckStatusFinished(jobResult.Result);
        }

        /// <summary>
        /// Get result of Dataset Export.
        /// </summary>
        /// <param name="request">Process request</param>
        public void GetExportResult(DatasetProcessRequest request)
        {
            Telemetry.StartGetExportResult(request.EnvironmentId, request.RepositoryId, request.ProfileId, "signalR");
            var process = new DatasetProcess(_macroBridge);
            var jobResult = process.GetResult(request).Result;
            if (jobResult.IsError)
            {
                Telemetry.GetExportResultFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
                // On failure the client receives jobResult.Error, whereas the success branch sends
                // a piece of jobResult.Result.
                Clients.Client(request.ConnectionId).GetResultFailed(jobResult.Error);
                return;
            }

            Telemetry.GetExportResultFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            // Split(';')[1] sends the segment between the first and second semicolons, so "a;b;c"
            // yields "b", and a result with no semicolon throws IndexOutOfRangeException. Unlike
            // ExportHub, the segment is sent without hex conversion.
            Clients.Client(request.ConnectionId).GetResultFinished(jobResult.Result.Split(';')[1]);
        }
        #endregion Public Methods
    }
}
