/*
 * Runs an export in one blocking request. It starts an ExportProcess, checks the job's status
 * again and again until the reply contains TERMINATED or an error, and then fetches the result and
 * returns it as an XML document. A single ProcessRequest carrying the job id and the session token
 * from the start call feeds both the status calls and the result call. Each step logs start,
 * failed and finished events tagged synchrone, and any exception ends in a 400 with the exception
 * text.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Norvedex.WebServices.Common;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using Norvedex.WebServices.ImportExport.Controllers.Models;
using log4net;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers.Exceptions;
using Norvedex.WebServices.ImportExport.Controllers.Processes;
using System.Net.Http;
using Norvedex.WebServices.ImportExport.Controllers.EventSources;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    [RoutePrefix("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/syncexport")]
    public class SynchroneExportController : MacroControllerBase
    {
        private static readonly ExportMacroEventSource Telemetry = ExportMacroEventSource.Log.Value;

        [HttpGet]
        [Route("")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "openid jalririo read")]
        public async Task<IHttpActionResult> Index([FromUri]ExportCallParameters exportCallParameters, [FromUri]string environmentId, [FromUri]string repositoryId, [FromUri]string profileId)
        {
            try
            {
                Telemetry.StartExport(environmentId, repositoryId, profileId, "synchrone");
                var process = new ExportProcess(MacroBridge);
                var token = Request.Headers.Authorization.Parameter;

                // Item1 reports success. On failure Item2 is the error text returned as a 400,
                // otherwise it is the job id, and Item3 is the session token.
                var startProcessResult = await process.StartProcess(token, environmentId, repositoryId, profileId, exportCallParameters);
                if (!startProcessResult.Item1)
                {
                    Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                    return BadRequest(startProcessResult.Item2);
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
                // Queries at least once and stops only on an error or on a Result containing
                // "TERMINATED"; there is no delay and no retry cap between calls.
                do { checkStatusResult=await process.CheckStatus(request); } while (!checkStatusResult.IsError && !checkStatusResult.Result.Contains("TERMINATED"));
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
                // Split(';')[1] picks the segment between the first and second ';', so
                // "id;HEX;rest" gives "HEX". HexStringToString converts that segment before it is
                // sent as UTF-8 application/xml. A Result without ';' throws here and lands in the
                // catch below.
                return ResponseMessage(new HttpResponseMessage(System.Net.HttpStatusCode.OK)
                {
                    Content = new StringContent(ConversionHelper.HexStringToString(getResultResult.Result.Split(';')[1]), System.Text.Encoding.UTF8, "application/xml")
                });
            }
            catch (Exception ex)
            {
                // Whatever step threw, the failure is recorded as a failed export start.
                Telemetry.StartExportFailed(environmentId, repositoryId, profileId, "synchrone");
                return BadRequest(ex.ToString());
                
            }
        }
    }
}
