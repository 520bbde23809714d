/*
 * Exposes a dataset export as a three-step asynchronous job over HTTP. Index starts a
 * DatasetProcess and hands back the job id with the caller's bearer token and a session token,
 * CheckStatus reports the job's state as a MacroStatus, and GetResult or GetResult_2 fetch the
 * finished output. Each action builds its own DatasetProcess over the inherited MacroBridge and
 * passes the bearer token from the Authorization header, so the client must carry the job id from
 * one call to the next. Every step brackets its work with start, failed and finished events on the
 * dataset telemetry source.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Norvedex.WebServices.Common;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers.Models;
using log4net;
using Norvedex.WebServices.ImportExport.Controllers.EventSources;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using Norvedex.WebServices.ImportExport.Controllers.Processes;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    public class DatasetController : MacroControllerBase
    {
        /// <summary>
        /// Static, so every request on this controller writes to the same event source.
        /// </summary>
        private static readonly DatasetMacroEventSource Telemetry = DatasetMacroEventSource.Log.Value;

        // GET restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{DatasetId}
        [HttpGet]
        [Route("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{DatasetId}")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> Index([FromUri]DatasetCallParameters parameters, [FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string DatasetId, string regenerate = "true")
        {
            // The last argument tags each event as the asynchronous flavour, which sets it apart
            // from the synchrone endpoints that call the same event methods.
            Telemetry.StartExport(environmentId, repositoryId, profileId, "async");
            // The route segment overrides any DatasetId bound from the query string, so the URL
            // value is the one StartProcess sees.
            parameters.DatasetId = DatasetId;
            // The match ignores case, so "true", "TRUE" or the default all set Regenerate; any
            // other value, such as "false" or "0", leaves Regenerate as model binding set it.
            if (string.Compare(regenerate, "True", StringComparison.OrdinalIgnoreCase) == 0)
            {
                parameters.Regenerate = true;
            }
            var process = new DatasetProcess(MacroBridge);
            // As the branches below read it, Item1 flags success, Item2 holds the job id on
            // success or the error text on failure, and Item3 holds a session token.
            var startProcessResult = await process.StartProcess(Request.Headers.Authorization.Parameter, environmentId, repositoryId, profileId, parameters);
            if (!startProcessResult.Item1)
            {
                Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "async");
                return BadRequest(startProcessResult.Item2);
            }
            Telemetry.StartExportFinished(environmentId, repositoryId, profileId, "async");
            // The client receives its own bearer token, the session token and the job id, which it
            // needs for the job/{jobId} status and result routes.
            return Ok(new StatJobResult() { BearerToken = Request.Headers.Authorization.Parameter, JalririoSessionToken = startProcessResult.Item3, JobId = startProcessResult.Item2 });
        }

        [HttpGet]
        [Route("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{datasetId}/job/{jobId}")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> CheckStatus([FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string datasetId,
            [FromUri] string jobId)
        {
            Telemetry.StartCheckStatus(environmentId, repositoryId, profileId, jobId);
            // The job id travels in the generic Parameter field; the route's datasetId is not
            // placed in the request.
            var request = new ProcessRequest
            {
                EnvironmentId = environmentId,
                RepositoryId = repositoryId,
                ProfileId = profileId,
                Token = Request.Headers.Authorization.Parameter,
                Parameter = jobId
            };
            var process = new DatasetProcess(MacroBridge);
            var statusResult = await process.CheckStatus(request);
            if (statusResult.IsError)
            {
                Telemetry.CheckStatusFailed(environmentId, repositoryId, profileId, jobId);
                return BadRequest(statusResult.Error);
            }
            Telemetry.CheckStatusFinished(environmentId, repositoryId, profileId, jobId);
            // The status arrives as a JSON string and is reshaped into a MacroStatus, so the
            // response body is an object rather than quoted text.
            return Ok(Newtonsoft.Json.JsonConvert.DeserializeObject<MacroStatus>(statusResult.Result));
        }

        [HttpGet]
        [Route("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{datasetId}/job/{jobId}/result")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> GetResult([FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string datasetId,
            [FromUri] string jobId)
        {
            Telemetry.StartGetExportResult(environmentId, repositoryId, profileId, jobId);
            var request = new ProcessRequest
            {
                EnvironmentId = environmentId,
                RepositoryId = repositoryId,
                ProfileId = profileId,
                Token = Request.Headers.Authorization.Parameter,
                Parameter = jobId
            };
            var process = new DatasetProcess(MacroBridge);
            var statusResult = await process.GetResult(request);
            if (statusResult.IsError)
            {
                Telemetry.GetExportResultFailed(environmentId, repositoryId, profileId, jobId);
                return BadRequest(statusResult.Error);
            }
            Telemetry.GetExportResultFinished(environmentId, repositoryId, profileId, jobId);
            // Only the text after the first ';' is returned: for "job;payload" IndexOf gives 3 and
            // Substring yields "payload". Without a ';' IndexOf is -1 and Substring(0) keeps the
            // whole string, and when one character or none follows the ';', as in "job;", the full
            // Result is returned instead.
            var firstsemi_1 = statusResult.Result.IndexOf(';');
            var filename1 = statusResult.Result.Substring(firstsemi_1+1);
            return Ok(filename1.Length > 1 ? filename1 : statusResult.Result);
        }

        [HttpGet]
        [Route("restapi/v2/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/datasets/{datasetId}/job/{jobId}/result")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> GetResult_2([FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string datasetId,
            [FromUri] string jobId)
        {
            // Telemetry and error handling live in GetResultBase; this action only shapes the
            // body.
            var statusResult = await GetResultBase(environmentId, repositoryId, profileId, datasetId, jobId);
            if (statusResult.IsError)
            {
                return BadRequest(statusResult.Error);
            }
            var firstsemi_1 = statusResult.Result.IndexOf(';');
            var filename1 = statusResult.Result.Substring(firstsemi_1 + 1);
            // The text after the first ';' is parsed as JSON, so "job;{"rows":2}" returns the
            // object {"rows":2}. A Result of one character or less is returned as it is.
            return Ok(statusResult.Result.Length > 1 ? (object)Newtonsoft.Json.JsonConvert.DeserializeObject(filename1) : statusResult.Result);
          }

        /// <summary>
        /// Runs the GetResult call with its telemetry and copies the outcome into a new JobResult.
        /// That result carries either Error with IsError set or Result, and the caller turns it
        /// into an HTTP response.
        /// </summary>
        private async Task<JobResult> GetResultBase(string environmentId, string repositoryId, string profileId, string datasetId,
            string jobId)
        {
            Telemetry.StartGetExportResult(environmentId, repositoryId, profileId, jobId);
            var request = new ProcessRequest
            {
                EnvironmentId = environmentId,
                RepositoryId = repositoryId,
                ProfileId = profileId,
                Token = Request.Headers.Authorization.Parameter,
                Parameter = jobId
            };
            var process = new DatasetProcess(MacroBridge);
            var statusResult = await process.GetResult(request);
            if (statusResult.IsError)
            {
                Telemetry.GetExportResultFailed(environmentId, repositoryId, profileId, jobId);
                return new JobResult() { IsError = true, Error = statusResult.Error };
            }
            Telemetry.GetExportResultFinished(environmentId, repositoryId, profileId, jobId);
            return new JobResult() { Result = statusResult.Result };

        }
    }
}
