/*
 * Relays log requests from the monitoring API to a server node's supervisor and turns its replies
 * into one JSON shape. Each endpoint decodes the node list from the posted body and takes its
 * first node. It then launches a supervisor command (a log listing, a system-info package, a zip
 * of all logs or a single file download) and passes the reply to transformActionResponse. That
 * method maps the reply to a pending, download-ready, listed or error state. A pending reply
 * carries an operation id that the client posts back to logs/{operationid}/result, which
 * re-queries the status through the same mapping until the command finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Web.Script.Serialization;
using wmon.Api.Models;
using norvedex.tools.common;

namespace wmon.Api.Controllers
{
    public class LogsController : ApiController
    {
        /// <summary>
        /// One log entry, both as returned to the client and as posted back to request a download;
        /// path is the text the supervisor reported for the file.
        /// </summary>
        public class Log
        {
            public string path { get; set; }
        }


        /// <summary>
        /// Request body shared by every endpoint here. servernodesEncoded is a JSON array of Node
        /// objects and logsEncoded is a JSON array of Log objects; both arrive as strings and each
        /// action decodes them with JavaScriptSerializer.
        /// </summary>
        public class PostParams
        {
            public string servernodesEncoded { get; set; }
            public string cmdParams { get; set; }
            public string filename { get; set; }
            public string logsEncoded { get; set; }
        }

        /// <summary>
        /// Reply body; which fields are filled depends on the branch taken in
        /// transformActionResponse, and unfilled ones serialize with their default values.
        /// </summary>
        public class ApiResponse: DefaultApiResponse
        {
            public List<Log> logs { get; set; }
            /// <summary>
            /// Percent complete while pending; set to 100 once a download is ready.
            /// </summary>
            public int progress { get; set; }
            /// <summary>
            /// Supervisor command id, which the client sends to logs/{operationid}/result to poll
            /// for the outcome.
            /// </summary>
            public int operationid { get; set; }
            /// <summary>
            /// Set to "download" only when the supervisor reports that the output is ready to be
            /// fetched.
            /// </summary>
            public string nextaction { get; set; }
        }



        // POST api/logs
        [MonitoringApiRouteInfoProvider("logs", "getAllLogs")]
        [HttpPost]
        public HttpResponseMessage getAllLogs([FromBody] PostParams postParams)
        {
            HttpResponseMessage wmresponse;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();
            
            try
            {
                string serverNodesEncoded = postParams.servernodesEncoded;
                // Only the first node of the decoded list is used; an empty list makes First
                // throw, and the general catch below turns that into a 500 error.
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();

                // The flags are OR-ed into one mask: 1 | 0x4 | 0x100000 = 1048581, so the
                // parameter string sent below is "1048581|1".
                NorvedexLogs logs = NorvedexLogs.JALRIRIO | NorvedexLogs.DOTNET | NorvedexLogs.SPRVS;

                // The supervisor may answer at once or report the command as still processing;
                // either reply goes through transformActionResponse so the client sees one format.
                SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.LaunchCommand(Utilities.getMoreAppropriateServerNodeUrl(node), "GetLogsList", string.Format("{0}|1", (int)logs));
                transformActionResponse(Utilities.getMoreAppropriateServerNodeUrl(node), supervisorActionResponse, apiResponse);

                // 202 Accepted is sent whenever no exception was thrown, including when
                // transformActionResponse set result to "pending" or "error"; only thrown
                // exceptions yield a 500 status.
                wmresponse = new HttpResponseMessage(HttpStatusCode.Accepted);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                // SSPCallException is caught before the general Exception, as C# requires the more
                // specific type first; its message is passed with its MIME type through
                // parseSSPCallErrorMessage to get readable text.
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                // Any other failure, such as malformed JSON or an empty node list, reports the raw
                // exception message.
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return wmresponse;
        }






        [MonitoringApiRouteInfoProvider("logs/systeminfo/download", "downloadSystemInfo")]
        [HttpPost]
        public HttpResponseMessage downloadSystemInfo([FromBody] PostParams postParams)
        {
            HttpResponseMessage wmresponse;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();

            try
            {
                string serverNodesEncoded = postParams.servernodesEncoded;
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();


                // Same flow as getAllLogs; only the command name and its fixed parameter string
                // differ.
                SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.LaunchCommand(Utilities.getMoreAppropriateServerNodeUrl(node), "logsDownload", "512|1");
                transformActionResponse(Utilities.getMoreAppropriateServerNodeUrl(node), supervisorActionResponse, apiResponse);

                wmresponse = new HttpResponseMessage(HttpStatusCode.Accepted);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return wmresponse;
        }

        [MonitoringApiRouteInfoProvider("logs/all/download", "downloadAllLogs")]
        [HttpPost]
        public HttpResponseMessage downloadAllLogs([FromBody] PostParams postParams)
        {
            HttpResponseMessage wmresponse;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();

            try
            {
                string serverNodesEncoded = postParams.servernodesEncoded;
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();


                // The zip command is sent without a parameter, and its reply is mapped exactly as
                // in the other endpoints.
                SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.LaunchCommand(Utilities.getMoreAppropriateServerNodeUrl(node), "zipLogs", null);
                transformActionResponse(Utilities.getMoreAppropriateServerNodeUrl(node), supervisorActionResponse, apiResponse);

                wmresponse = new HttpResponseMessage(HttpStatusCode.Accepted);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return wmresponse;
        }

        [MonitoringApiRouteInfoProvider("logs/download", "downloadLogs")]
        [HttpPost]
        public HttpResponseMessage downloadLogs([FromBody] PostParams postParams)
        {
            HttpResponseMessage wmresponse;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();
            
            try
            {
                StringBuilder sb = new StringBuilder();

                string logsEncoded = postParams.logsEncoded;
                List<Log> logs = jss.Deserialize<List<Log>>(logsEncoded);
                // Only one log per request: more than one entry is refused with a message the
                // client receives as a 500 error, and an empty list fails at ElementAt(0) below
                // and ends in the general catch as well.
                if (logs.Count > 1)
                {
                    throw new Exception("At the moment, we can not download log files more than one at a time.");
                }

                // The single log's path becomes the whole DownloadFile parameter, sent unchanged.
                sb.Append(logs.ElementAt(0).path);

                string serverNodesEncoded = postParams.servernodesEncoded;
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();
                SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.LaunchCommand(Utilities.getMoreAppropriateServerNodeUrl(node), "DownloadFile", sb.ToString());
                transformActionResponse(Utilities.getMoreAppropriateServerNodeUrl(node), supervisorActionResponse, apiResponse);

                wmresponse = new HttpResponseMessage(HttpStatusCode.Accepted);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return wmresponse;
        }


        // POST api/logs/{operationid}/result
        [MonitoringApiRouteInfoProvider("logs/{operationid}/result", "getLongLogsRequestResult")]
        [HttpPost]
        public HttpResponseMessage getLongLogsRequestResult(string operationid, [FromBody] PostParams postParams)
        {
            HttpResponseMessage wmresponse;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();
            
            try
            {
                string serverNodesEncoded = postParams.servernodesEncoded;
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();
                // int.Parse throws on a non-numeric operationid, which the general catch reports
                // as a 500 error.
                SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.GetCommandStatus(Utilities.getMoreAppropriateServerNodeUrl(node), int.Parse(operationid));
                // Status replies go through the same mapping, so polling continues while result is
                // "pending" and stops on success or error.
                transformActionResponse(Utilities.getMoreAppropriateServerNodeUrl(node), supervisorActionResponse, apiResponse);
                wmresponse = new HttpResponseMessage(HttpStatusCode.Accepted);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                wmresponse = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                wmresponse.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return wmresponse;
        }

        /// <summary>
        /// Builds Log entries from the supervisor's text reply, one for each line that contains
        /// "#log:". The first five characters (the tag's length) are dropped, and the text before
        /// the first '|' becomes the path, so "#log:C:\app\x.log|abc" gives the path
        /// "C:\app\x.log". A tagged line without '|' still yields an entry, with a null path.
        /// </summary>
        private List<Log> parseLogsList(string rawList)
        {
            List<Log> logs = new List<Log>();
            // Only "\r\n" separates lines; RemoveEmptyEntries drops blank lines.
            string[] lines = rawList.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                if (line.Contains("#log:"))
                {
                    Log log = new Log();
                    string noTagLine = line.Substring("#log:".Length);
                    if (noTagLine.Contains("|"))
                    {
                        log.path = noTagLine.Split('|')[0];
                    }

                    logs.Add(log);
                }
            }

            return logs;
        }

        /// <summary>
        /// Collects error lines from the same reply text. Each line containing "ERR" loses its
        /// first three characters and is appended with a "\n", so "ERR disk full" contributes "
        /// disk full\n"; with no such lines the result is an empty string.
        /// </summary>
        private string parseErrorList(string rawList)
        {
            StringBuilder sb = new StringBuilder();
            string[] lines = rawList.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                if (line.Contains("ERR"))
                {
                    string noTagLine = line.Substring("ERR".Length);
                    sb.Append(noTagLine).Append("\n");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps a supervisor reply onto apiResponse by checking, in order, whether it is still
        /// processing, ready to download, ready to read or anything else. The order matters because
        /// a processing reply is reported as pending whatever nextAction holds.
        /// </summary>
        private void transformActionResponse(string nodeUrl, SupervisorActionResponse actionResponse, ApiResponse apiResponse)
        {
            if (actionResponse.processing)
            {
                apiResponse.result = "pending";
                apiResponse.progress = actionResponse.progress;
                apiResponse.message = actionResponse.state;
                apiResponse.operationid = actionResponse.cmdId;
            }
            else if (actionResponse.nextAction == "download")
            {
                apiResponse.result = "success";
                apiResponse.nextaction = "download";
                apiResponse.message = "end of processing";
                apiResponse.progress = 100;
                apiResponse.operationid = actionResponse.cmdId; 
            }
            else if (actionResponse.nextAction == "getResult")
            {
                // A second call to the same node fetches the finished command's text output, from
                // which both the log list and the error text are parsed.
                SupervisorActionResponse listResponse = SupervisorCommandService.GetCommandResult(nodeUrl, actionResponse.cmdId);

                apiResponse.result = "success";
                apiResponse.logs = parseLogsList(listResponse.result);
                // message holds the collected error lines and is empty when there were none.
                apiResponse.message = parseErrorList(listResponse.result);
            }
            else
            {
                apiResponse.result = "error";
                // Any other nextAction, including null, is treated as a failure; the supervisor's
                // state text is appended so the cause is visible to the client.
                apiResponse.message = "Processes list cannot be retrieved.\nPlease check the Jalririo Server Supervisor logs on server node " + nodeUrl + ".\n(" + actionResponse.state + ")";
            }
        }


        /// <summary>
        /// Bit flags: each member is a distinct power of two, so members can be OR-ed into one mask
        /// and sent as its integer value.
        /// </summary>
        [Flags]
        private enum NorvedexLogs
        {
            JALRIRIO = 1,
            DOTNET = 0x4,
            SPRVS = 0x100000
        }
    }
}
