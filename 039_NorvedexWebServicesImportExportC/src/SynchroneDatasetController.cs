/*
 * Runs a dataset export from start to finish inside one HTTP request. It starts a DatasetProcess,
 * polls its status until the reply contains TERMINATED or an error, and then fetches the result.
 * SyncExport does these steps inline and returns the text after the first ';'. SyncExport_2 hands
 * the work to SyncExportBase, which returns a JobResult instead of an HTTP result, and then parses
 * that text as JSON. The job id and session token from the start call go into one ProcessRequest
 * that is reused for the status and result calls, and an exception from any step becomes a 400
 * carrying the exception text.
 */
using System;
using System.Linq;
using System.Web.Http;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Norvedex.WebServices.Common;
using Newtonsoft.Json.Linq;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using Norvedex.WebServices.ImportExport.Controllers.Models;
using log4net;
using Norvedex.WebServices.ImportExport.Controllers.Processes;
using Norvedex.WebServices.ImportExport.Controllers.EventSources;
using System.Web;
using Norvedex.WebServices.ImportExport.Controllers.Exceptions;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    public class SynchroneDatasetController : MacroControllerBase
    {
        /// <summary>
        /// A static event source shared by every request; the synchrone tag on each event sets
        /// these runs apart from the asynchronous dataset endpoints.
        /// </summary>
        private static readonly DatasetMacroEventSource Telemetry = DatasetMacroEventSource.Log.Value;

        [HttpGet]
        [Route("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{DatasetId}/syncexport")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> SyncExport([FromUri]DatasetCallParameters parameters, [FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string DatasetId, string regenerate = "true")
        {
            try
            {
                Telemetry.StartExport(environmentId, repositoryId, profileId, "synchrone");
                // The route segment wins over any DatasetId bound from the query string.
                parameters.DatasetId = DatasetId;
                // Any casing of "true" sets Regenerate. Other values leave it as bound, so this
                // code never turns regeneration off.
                if (string.Compare(regenerate, "True", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parameters.Regenerate = true;
                }
                var process = new DatasetProcess(MacroBridge);
                var startProcessResult = await process.StartProcess(Request.Headers.Authorization.Parameter, environmentId, repositoryId, profileId, parameters);
                if (!startProcessResult.Item1)
                {
                    Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                    return BadRequest(startProcessResult.Item2);
                }
                Telemetry.StartExportFinished(environmentId, repositoryId, profileId, "synchrone");

                var jobid = startProcessResult.Item2;
                // Unlike the asynchronous controllers, this request carries the session token from
                // Item3 alongside the job id in Parameter. The same instance is reused for both
                // the status calls and the result call.
                var request = new ProcessRequest
                {
                    EnvironmentId = environmentId,
                    RepositoryId = repositoryId,
                    ProfileId = profileId,
                    Token = Request.Headers.Authorization.Parameter,
                    Parameter = jobid,
                    JalririoSessionToken = startProcessResult.Item3
                };

                Telemetry.StartCheckStatus(environmentId, repositoryId, profileId, jobid);
                JobResult checkStatusResult;
                // A do-while, so the status is queried at least once. The loop exits on the first
                // error or on the first Result that contains "TERMINATED" anywhere in its text,
                // and it has no other exit and no count limit.
                do { checkStatusResult = await process.CheckStatus(request); } while (!checkStatusResult.IsError && !checkStatusResult.Result.Contains("TERMINATED"));
                if (checkStatusResult.IsError)
                {
                    Telemetry.CheckStatusFailed(environmentId, repositoryId, profileId, jobid);
                    return BadRequest(checkStatusResult.Error);
                }
                Telemetry.CheckStatusFinished(environmentId, repositoryId, profileId, jobid);

                Telemetry.StartGetExportResult(environmentId, repositoryId, profileId, jobid);
                JobResult getResultResult = await process.GetResult(request);
                if (getResultResult.IsError)
                {
                    Telemetry.GetExportResultFailed(environmentId, repositoryId, profileId, jobid);
                    return BadRequest(getResultResult.Error);
                }
                Telemetry.GetExportResultFinished(environmentId, repositoryId, profileId, jobid);
                // Trims the result the same way as the asynchronous GetResult. For "job;data" the
                // body is "data", a Result without ';' comes back whole, and when one character or
                // none follows the ';' the full Result is returned.
                var firstsemi_1 = getResultResult.Result.IndexOf(';');
                var filename1 = getResultResult.Result.Substring(firstsemi_1 + 1);
                return Ok(filename1.Length>1?filename1:getResultResult.Result);
            }
            catch (Exception ex)
            {
                // Every exception, whatever step raised it, is logged as a failed export start and
                // returned as a 400 holding ex.ToString(), which includes the stack trace.
                Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                return BadRequest(ex.ToString());
            }
        }

        [HttpGet]
        [Route("restapi/v2/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{DatasetId}/syncexport")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> SyncExport_2([FromUri]DatasetCallParameters parameters, [FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string DatasetId, string regenerate = "true")
        {
            // SyncExportBase handles all the telemetry and errors; this action only shapes the
            // success body.
            var getResultResult = await SyncExportBase(parameters, environmentId, repositoryId, profileId, DatasetId, regenerate);
            if (getResultResult.IsError)
            {
                return BadRequest(getResultResult.Error);
            }
            var firstsemi_1 = getResultResult.Result.IndexOf(';');
            var filename1 = getResultResult.Result.Substring(firstsemi_1 + 1);
            // The text after the first ';' is parsed by JsonConvert into an untyped object; for
            // example, "job;[1,2]" gives a JSON array. A Result of one character or less is
            // returned unparsed.
            return Ok(getResultResult.Result.Length > 1 ? (object)JsonConvert.DeserializeObject(filename1) : getResultResult.Result);
        }

        /// <summary>
        /// Follows the same sequence as SyncExport, but every outcome, including a caught
        /// exception, is folded into a JobResult. It holds either IsError and Error or Result with
        /// the raw result text, so the caller decides on the HTTP response.
        /// </summary>
        public async Task<JobResult> SyncExportBase(DatasetCallParameters parameters, string environmentId, string repositoryId, string profileId, string datasetId, string regenerate)
        {
            try
            {
                Telemetry.StartExport(environmentId, repositoryId, profileId, "synchrone");
                parameters.DatasetId = datasetId;
                if (string.Compare(regenerate, "True", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parameters.Regenerate = true;
                }
                var process = new DatasetProcess(MacroBridge);
                var startProcessResult = await process.StartProcess(Request.Headers.Authorization.Parameter, environmentId, repositoryId, profileId, parameters);
                if (!startProcessResult.Item1)
                {
                    Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                    return new JobResult() { IsError = true, Error = startProcessResult.Item2};
                }
                Telemetry.StartExportFinished(environmentId, repositoryId, profileId, "synchrone");

                var jobid = startProcessResult.Item2;
                var request = new ProcessRequest
                {
                    EnvironmentId = environmentId,
                    RepositoryId = repositoryId,
                    ProfileId = profileId,
                    Token = Request.Headers.Authorization.Parameter,
                    Parameter = jobid,
                    JalririoSessionToken = startProcessResult.Item3
                };

                Telemetry.StartCheckStatus(environmentId, repositoryId, profileId, jobid);
                JobResult checkStatusResult;
                do { checkStatusResult = await process.CheckStatus(request); } while (!checkStatusResult.IsError && !checkStatusResult.Result.Contains("TERMINATED"));
                if (checkStatusResult.IsError)
                {
                    Telemetry.CheckStatusFailed(environmentId, repositoryId, profileId, jobid);
                    return new JobResult() { IsError = true, Error = checkStatusResult.Error };
                }
                Telemetry.CheckStatusFinished(environmentId, repositoryId, profileId, jobid);

                Telemetry.StartGetExportResult(environmentId, repositoryId, profileId, jobid);
                JobResult getResultResult = await process.GetResult(request);
                if (getResultResult.IsError)
                {
                    Telemetry.GetExportResultFailed(environmentId, repositoryId, profileId, jobid);
                    return new JobResult() { IsError = true, Error = getResultResult.Error };
                }
                Telemetry.GetExportResultFinished(environmentId, repositoryId, profileId, jobid);
                return new JobResult() { Result = getResultResult.Result };
            }
            catch (Exception ex)
            {
                Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                return new JobResult() { IsError = true, Error = ex.ToString() };
            }
        }
    }
}
