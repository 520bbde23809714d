/*
 * Serves an export as an asynchronous job under one route prefix. The root route starts an
 * ExportProcess and returns the job id with the bearer and session tokens, job/{jobId} reports the
 * job's state as a MacroStatus, and job/{jobId}/result returns the finished export as an XML
 * document. Each action creates its own ExportProcess over MacroBridge, uses the bearer token from
 * the Authorization header, and records start, failed and finished events on the export telemetry
 * source.
 */
using System;
using System.Xml.XPath;
using System.Threading.Tasks;
using System.Web.Http;
using Norvedex.WebServices.Common;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using Norvedex.WebServices.ImportExport.Controllers.Models;
using log4net;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers.Processes;
using System.Net.Http;
using System.Text;
using Norvedex.WebServices.ImportExport.Controllers.EventSources;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    /// <summary>
    /// The prefix supplies environmentId, repositoryId and profileId to every action, and each
    /// Route attribute only appends its own tail.
    /// </summary>
    [RoutePrefix("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/export")]
    public class ExportController : MacroControllerBase
    {
        private static readonly ExportMacroEventSource Telemetry = ExportMacroEventSource.Log.Value;

        [HttpGet]
        [Route("")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> Index([FromUri]ExportCallParameters exportCallParameters, [FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId)
        {
            Telemetry.StartExport(environmentId, repositoryId, profileId, "async");
            var process = new ExportProcess(MacroBridge);
            // Item1 flags success. Item2 holds the job id, or on failure the message sent back as
            // a 400, and Item3 holds the session token returned to the client.
            var startProcessResult = await process.StartProcess(Request.Headers.Authorization.Parameter, environmentId, repositoryId, profileId, exportCallParameters);
            if(!startProcessResult.Item1)
            {
                Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "async");
                return BadRequest(startProcessResult.Item2);
            }
            Telemetry.StartExportFinished(environmentId, repositoryId, profileId, "async");
            return Ok(new StatJobResult() { BearerToken=Request.Headers.Authorization.Parameter, JalririoSessionToken= startProcessResult.Item3, JobId = startProcessResult.Item2 });
        }

        [HttpGet]
        [Route("job/{jobId}")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> CheckStatus([FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string jobId)
        {
            Telemetry.StartCheckStatus(environmentId, repositoryId, profileId, jobId);
            // The job id is carried in the request's Parameter field, the same shape that
            // GetResult builds below.
            var request = new ProcessRequest
            {
                EnvironmentId = environmentId,
                RepositoryId = repositoryId,
                ProfileId = profileId,
                Token = Request.Headers.Authorization.Parameter,
                Parameter = jobId
            };
            var process = new ExportProcess(MacroBridge);
            var statusResult = await process.CheckStatus(request);
            if (statusResult.IsError)
            {
                Telemetry.CheckStatusFailed(environmentId, repositoryId, profileId, jobId);
                return BadRequest(statusResult.Error);
            }
            Telemetry.CheckStatusFinished(environmentId, repositoryId, profileId, jobId);
            // The status JSON string is turned into a MacroStatus so the client receives a
            // structured object.
            return Ok(Newtonsoft.Json.JsonConvert.DeserializeObject<MacroStatus>(statusResult.Result));
        }

        [HttpGet]
        [Route("job/{jobId}/result")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid read")]
        public async Task<IHttpActionResult> GetResult([FromUri] string environmentId, [FromUri] string repositoryId, [FromUri] string profileId, [FromUri] string jobId)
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
            var process = new ExportProcess(MacroBridge);
            var statusResult = await process.GetResult(request);
            if (statusResult.IsError)
            {
                Telemetry.GetExportResultFailed(environmentId, repositoryId, profileId, jobId);
                return BadRequest(statusResult.Error);
            }
            Telemetry.GetExportResultFinished(environmentId, repositoryId, profileId, jobId);
            // The response is built by hand so that it can be sent as XML. Split(';')[1] takes the
            // segment between the first and second ';', so "id;HEX;tail" yields "HEX", and that
            // segment goes through ConversionHelper.HexStringToString before it is sent as UTF-8
            // application/xml. A Result with no ';' puts index 1 out of range, and this action
            // does not catch the exception.
            return ResponseMessage(new HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new StringContent(ConversionHelper.HexStringToString(statusResult.Result.Split(';')[1]), System.Text.Encoding.UTF8,"application/xml")
            });
        }

    }
}
