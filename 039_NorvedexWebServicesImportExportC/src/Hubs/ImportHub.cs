/*
 * Follows an import job for SignalR clients through ImportProcess and ImportMacroEventSource.
 * CheckImportFile polls the job until it ends, and GetRejectFile fetches the rejected records.
 * Both calls use the session named by request.JalririoSessionToken. CheckImportFile closes that
 * session only on a clean finish, so otherwise it stays open for GetRejectFile, which reads the
 * rejects and then closes it. Replies go to request.ConnectionId through success or failure
 * callbacks.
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
    using Helpers;
    using EventSources;
    using Common.Hubs;
    using WebServices.Common.Models;

    #endregion

    /// <summary>
    /// Description of ImportHub.
    /// </summary>
    public class ImportHub : Hub<IImportHubClient>, IImportHub
    {
        /// <summary>
        /// The source is shared by all hub instances and enabled at LogAlways in each constructor.
        /// </summary>
        private static readonly ImportMacroEventSource Telemetry = ImportMacroEventSource.Log.Value;
        private readonly IMacroBridge _macroBridge;

        public ImportHub()
        {
            PluginContainer.GetService<IServiceProvider>().Telemetry.InstanceListener.EnableEvents(
                Telemetry, EventLevel.LogAlways);
            _macroBridge = PluginContainer.GetService<IMacroBridge>();
        }

        public string GetConnectionId()
        {
            return Context.ConnectionId;
        }

        /// <summary>
        /// Check result of import process.
        /// </summary>
        /// <param name="request">Process request</param>
        public void CheckImportFile(ProcessRequest request)
        {
            Telemetry.StartCheckStatus(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            JobResult jobResult;
            var process = new ImportProcess(_macroBridge);
            // Status is queried without pause until an error or a status text containing
            // "TERMINATED".
            do
            {
                jobResult = process.CheckStatus(request).Result;
            }
            while (!jobResult.IsError && !jobResult.Result.Contains("TERMINATED"));

            if (jobResult.IsError)
            {
                Telemetry.CheckStatusFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
                Clients.Client(request.ConnectionId).CheckStatusFailed(jobResult.Result);
                return;
            }

            // Parsing the JSON makes the session decision depend on the job_status field itself,
            // not just on the substring match that ended the loop.
            var status = JsonConvert.DeserializeObject<MacroStatus>(jobResult.Result);

            // The session closes here only when job_status is TERMINATED, reason is DONE (both
            // ignoring case) and rejects is false. For example, reason "DONE" with rejects true
            // keeps it open. CheckStatusFinished is still sent in every non-error case, including
            // reason "ERROR".
            if (status.JobStatus.Equals("TERMINATED", System.StringComparison.OrdinalIgnoreCase) &&
                status.JobInfo.Reason.Equals("DONE", System.StringComparison.OrdinalIgnoreCase) &&
                !status.JobInfo.Rejects)
            {
                process.CloseSession(request.JalririoSessionToken);
            }

            Telemetry.CheckStatusFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            Clients.Client(request.ConnectionId).CheckStatusFinished(jobResult.Result);
        }

        /// <summary>
        /// Get file of rejects.
        /// </summary>
        /// <param name="request">Process request</param>
        public void GetRejectFile(ProcessRequest request)
        {
            Telemetry.StartGetRejects(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
            var process = new ImportProcess(_macroBridge);
            var jobResult = process.GetRejects(request).Result;
            if (jobResult.IsError)
            {
                Telemetry.GetRejectsFailed(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
                Clients.Client(request.ConnectionId).GetRejectFileFailed(jobResult.Result);
            }
            else
            {
                Telemetry.GetRejectsFinished(request.EnvironmentId, request.RepositoryId, request.ProfileId, request.Parameter);
                // Converts the segment between the first and second ';' of the result. A result
                // without ';' throws before the session close below.
                var result = ConversionHelper.HexStringToString(jobResult.Result.Split(';')[1]);
                Clients.Client(request.ConnectionId).GetRejectFileFinished(result);
            }

            // This runs after both branches, so the session closes whether fetching rejects
            // succeeded or failed, unless an exception was thrown earlier.
            process.CloseSession(request.JalririoSessionToken);
        }
    }
}
