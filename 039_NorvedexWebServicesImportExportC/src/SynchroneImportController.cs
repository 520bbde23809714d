/*
 * Imports one uploaded file in a single request and answers with either the job's rejects as XML
 * or a plain completion message. The file is read from the multipart form through HttpContext, and
 * its name and stream are passed to ImportProcess.StartProcess. The returned job id is stored in
 * the same ProcessRequest that is used for the status polling. Once the status reply contains
 * TERMINATED it is parsed as a MacroStatus, and its JobInfo.Rejects flag decides whether the
 * rejects are fetched. Both successful branches call CloseSession before responding.
 */
using System;
using System.Web.Http;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.XPath;
using System.IO;
using System.Threading.Tasks;
using Norvedex.WebServices.Common;
using Norvedex.WebServices.Common.Models;
using Norvedex.WebServices.ImportExport.Controllers.Models;
using log4net;
using Norvedex.WebServices.ImportExport.Controllers.Processes;
using Newtonsoft.Json;
using Norvedex.WebServices.ImportExport.Controllers.EventSources;
using Norvedex.WebServices.ImportExport.Controllers.Helpers;
using System.Web;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    [RoutePrefix("restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/syncimport")]
    public class SynchroneImportController : MacroControllerBase
    {
        private static readonly ImportMacroEventSource Telemetry = ImportMacroEventSource.Log.Value;

        // POST restapi/v1/environments/{environmentId}/repositories/{repositoryId}/profiles/{profileId}/syncimport
        [HttpPost]
        [Route("")]
        [Norvedex.WebServiceFactory.Owin.SecureAuthenticationFilter(Scopes = "jalririo openid write")]
        public async Task<IHttpActionResult> Index([FromUri]string environmentId, [FromUri]string repositoryId, [FromUri]string profileId)
        {
            try
            {
                // The upload is read from HttpContext rather than from the Web API Request, which
                // here only supplies the bearer token.
                var httpContext = HttpContext.Current;
                var streamFile = httpContext.Request;
                var body = streamFile.Files;
                // Exactly one file is accepted; zero or several files get a 400 naming the count,
                // so two files give "...posted: 2".
                if (body.Count != 1)
                    return BadRequest("One file must be posted. Number of files posted: " + body.Count.ToString());
                var fileName = httpContext.Request.Files[0].FileName;
                Stream fileContentStream = httpContext.Request.Files[0].InputStream;

                // The stream length is logged as the file size here and again in the start failed
                // and finished events.
                Telemetry.StartImport(environmentId, repositoryId, profileId, fileName, fileContentStream.Length, "sync");

                //Here, send the file to jalririo and wait the result in a synchrone way
                var processRequest = new ProcessRequest
                {
                    EnvironmentId = environmentId,
                    RepositoryId = repositoryId,
                    ProfileId = profileId,
                    Token = Request.Headers.Authorization.Parameter
                };

                var process = new ImportProcess(MacroBridge);
                // Unlike the export processes, the import start returns a JobResult whose Result
                // holds the job id.
                var startProcessResult = await process.StartProcess(processRequest, fileName, fileContentStream);
                if (startProcessResult.IsError)
                {
                    Telemetry.StartImportFailed(environmentId, repositoryId, profileId, fileName, fileContentStream.Length, "sync");
                    return BadRequest(startProcessResult.Error);
                }
                Telemetry.StartImportFinished(environmentId, repositoryId, profileId, fileName, fileContentStream.Length, "sync", startProcessResult.Result);

                var jobId = startProcessResult.Result;
                // Setting Parameter on the existing request lets the status polling below reuse
                // it.
                processRequest.Parameter = jobId;
                Telemetry.StartCheckStatus(environmentId, repositoryId, profileId, jobId);
                JobResult checkStatusResult;
                // Polls with no delay until an error or a Result containing "TERMINATED"; at least
                // one status call is always made.
                do { checkStatusResult=await process.CheckStatus(processRequest); } while (!checkStatusResult.IsError && !checkStatusResult.Result.Contains("TERMINATED"));
                if (checkStatusResult.IsError)
                {
                    Telemetry.CheckStatusFailed(environmentId, repositoryId, profileId, jobId);
                    return BadRequest(checkStatusResult.Error);
                }
                Telemetry.CheckStatusFinished(environmentId, repositoryId, profileId, jobId);

                // The final status JSON decides the response: when Rejects is true the rejects are
                // fetched, and when it is false the code goes straight to the completion message.
                if (JsonConvert.DeserializeObject<MacroStatus>(checkStatusResult.Result).JobInfo.Rejects)
                {
                    Telemetry.StartGetRejects(environmentId, repositoryId, profileId, jobId);
                    var getRejectsResult = await process.GetRejects(new ProcessRequest
                    {
                        EnvironmentId = environmentId,
                        RepositoryId = repositoryId,
                        ProfileId = profileId,
                        Token = Request.Headers.Authorization.Parameter,
                        Parameter = startProcessResult.Result
                    });
                    if (getRejectsResult.IsError)
                    {
                        Telemetry.GetRejectsFailed(environmentId, repositoryId, profileId, jobId);
                        return BadRequest(getRejectsResult.Error);
                    }
                    Telemetry.GetRejectsFinished(environmentId, repositoryId, profileId, jobId);

                    // Close jalririo session
                    process.CloseSession(processRequest.JalririoSessionToken);

                    // Split(';')[1] takes the segment between the first and second ';' of the
                    // rejects result, and HexStringToString converts it. This body is encoded as
                    // UTF-16 (Encoding.Unicode), not as UTF-8 like the export responses.
                    return ResponseMessage(new HttpResponseMessage(System.Net.HttpStatusCode.OK)
                    {
                        Content = new StringContent(ConversionHelper.HexStringToString(getRejectsResult.Result.Split(';')[1]), System.Text.Encoding.Unicode, "application/xml")
                    });
                }
                else
                {
                    //no rejects
                    // Close jalririo session
                    process.CloseSession(processRequest.JalririoSessionToken);

                    return Ok(new InfoMsg<string>("Done without rejects"));
                }
            }
            catch (Exception ex)
            {
                // Returns the inner exception's text when there is one and the exception's own
                // text otherwise, so a wrapped failure reports its cause.
                return BadRequest(ex.InnerException?.ToString() ?? ex.ToString());
            }
        }
    }
}
