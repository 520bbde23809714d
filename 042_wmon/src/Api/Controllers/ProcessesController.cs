/*
 * Lets clients inspect the processes on a server node and request process dumps through supervisor
 * commands that may run for a long time. Each POST decodes a JSON list of nodes from
 * servernodesEncoded, uses only the first node, and resolves its URL with
 * Utilities.getMoreAppropriateServerNodeUrl. getAllProcesses and dumpProcesses launch a command,
 * and getLongProcessesRequestResult polls it by operation id. All three pass the supervisor reply
 * to transformActionResponse, which maps it to "pending" with progress and an operation id for the
 * next poll, to a download-ready success, to a parsed process list, or to an error. For lists,
 * parseProcessesList turns the raw text into Process records, and addNorvedexUserInfo attaches
 * active profiles when the node has an mwasurl.
 */
using norvedex.tools.common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Script.Serialization;
using wmon.Api.Models;

namespace wmon.Api.Controllers
{
    public class ProcessesController : ApiController
    {

        /// <summary>
        /// Serialized back to clients in process lists, and also read from processesEncoded in
        /// dumpProcesses, where only id and creationdate are used.
        /// </summary>
        public class Process
        {
            public string name { get; set; }
            public int id { get; set; }
            public int nbactiveprofiles { get; set; }
            public List<ActiveProfile> activeProfiles { get; set; }
            public int parentid { get; set; }
            public string creationdate { get; set; }
            public string executablepath { get; set; }
            public string commandline { get; set; }
            public long virtualsize { get; set; }
            public long workingsetsize { get; set; }
        }

        /// <summary>
        /// Each Encoded property carries a JSON string that the methods deserialize themselves, not
        /// a nested object.
        /// </summary>
        public class PostParams
        {
            public string servernodesEncoded { get; set; }
            public string cmdParams { get; set; }
            public string filename { get; set; }
            public string processesEncoded { get; set; }
        }

        /// <summary>
        /// progress, operationid and nextaction are filled only by transformActionResponse, so a
        /// client polls with operationid while result is "pending".
        /// </summary>
        public class ApiResponse : DefaultApiResponse
        {
            public List<Process> processes { get; set; }
            public int progress { get; set; }
            public int operationid { get; set; }
            public string nextaction { get; set; }
        }

        /** 
         * getProcesses called via the route "processes" with HTTP method POST
         * returns 
         * - the list of processes if no error
         */
        [MonitoringApiRouteInfoProvider("processes", "getAllProcesses")]
        [HttpPost]
        public HttpResponseMessage getAllProcesses([FromBody] PostParams postParams)
        {
            HttpResponseMessage response = null;
			ApiResponse apiResponse = new ApiResponse();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                // Only the first decoded node is used; an empty list makes First throw, and the
                // general catch turns that into a 500.
                Node servernode = jsSerializer.Deserialize<List<Node>>(postParams.servernodesEncoded).First();
                string siteName = Utilities.getMoreAppropriateServerNodeUrl(servernode);
				// Processing command
				SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.LaunchCommand(siteName, "webprocesslist", null);
				transformActionResponse(servernode, supervisorActionResponse, apiResponse);
                // The status stays 202 for every outcome of transformActionResponse, including its
                // "error" result, so clients must read result in the body.
                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException callex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(callex.Message, callex.MessageMimeType);
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = ex.Message;
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            return response;
        }

        /** 
         * getLongProcessesRequestResult called via the route "processes/{operationid}/result" with HTTP method POST
         * returns 
         * - the list of processes if no error
         */
        [MonitoringApiRouteInfoProvider("processes/{operationid}/result", "getLongProcessesRequestResult")]
        [HttpPost]
        public HttpResponseMessage getLongProcessesRequestResult(string operationid, [FromBody] PostParams postParams)
        {
            HttpResponseMessage response = null;
			ApiResponse apiResponse = new ApiResponse();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                Node servernode = jsSerializer.Deserialize<List<Node>>(postParams.servernodesEncoded).First();
                string siteName = Utilities.getMoreAppropriateServerNodeUrl(servernode);
				// Retrieving command status
				SupervisorActionResponse supervisorActionResponse = SupervisorCommandService.GetCommandStatus(siteName, int.Parse(operationid));
				transformActionResponse(servernode, supervisorActionResponse, apiResponse);
                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException callex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(callex.Message, callex.MessageMimeType);
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = ex.Message;
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            return response;
        }

        /** 
         * dumpProcesses called via the route "processes/dump" with HTTP method POST
         * returns 
         * - the state of the dump command if no error
         */
        [MonitoringApiRouteInfoProvider("processes/dump", "dumpProcesses")]
        [HttpPost]
        public IHttpActionResult dumpProcesses([FromBody] PostParams postParams)
        {
            HttpStatusCode status = HttpStatusCode.Accepted;
            ApiResponse apiResponse = new ApiResponse();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            try
            {
                StringBuilder cmdParameters = new StringBuilder();
                // Each selected process becomes "id|creationdate", and entries are joined with
                // '#'. For example, ids 12 and 40 with creation dates "a b" and "c" give "12|a
                // b#40|c".
                List<Process> processes = jsSerializer.Deserialize<List<Process>>(postParams.processesEncoded);
                foreach (Process process in processes)
                {
                    if (cmdParameters.Length > 0)
                    {
                        cmdParameters.Append("#");
                    }
                    cmdParameters.Append(process.id + "|" + process.creationdate);
                }
                // Runs on the joined string, so every space in any creation date becomes an
                // underscore. The example above becomes "12|a_b#40|c".
                cmdParameters.Replace(" ", "_");
                // The process list is built before the node is decoded, so malformed process JSON
                // fails before any node lookup; an empty process list sends an empty parameter
                // string.
                Node servernode = jsSerializer.Deserialize<List<Node>>(postParams.servernodesEncoded).First();
                string siteName = Utilities.getMoreAppropriateServerNodeUrl(servernode);
                SupervisorActionResponse cmdResult = SupervisorCommandService.LaunchCommand(siteName, "webprocessdump", cmdParameters.ToString());
                transformActionResponse(servernode, cmdResult, apiResponse);
            }
            catch (NorvedexSiteProvider.SSPCallException callex)
            {
                status = HttpStatusCode.InternalServerError;
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(callex.Message, callex.MessageMimeType);
            }
            catch (Exception ex)
            {
                status = HttpStatusCode.InternalServerError;
                apiResponse.result = "error";
                apiResponse.message = ex.Message;
            }
            // Both failures and supervisor replies that transformActionResponse maps to "error"
            // are returned through Web API formatting, the latter still with status 202.
            return Content(status, apiResponse);
        }

        /// <summary>
        /// Parses the tab-separated output of webprocesslist. A "#Fields: " line names the columns.
        /// Data rows are read only between the "#norvedex process list :" marker and "#end web command
        /// webprocesslist".
        /// </summary>
        private List<Process> parseProcessesList(string rawList)
		{
			List<Process> processesList = new List<Process>();
			string[] lineSeparator = new string[] { "\r\n" };
			string[] separator = new string[] { "\t" };
			// Splits only on CRLF and drops empty lines, so text using bare LF line endings stays
			// as one line.
			string[] lines = rawList.Split(lineSeparator, StringSplitOptions.RemoveEmptyEntries);
			string[] fields = null;
			bool inhandlerreceivemsg = false;
			foreach (string line in lines)
			{
				// A later "#Fields: " line replaces the column set for all rows after it; rows
				// read before any such line are skipped because fields is still null.
				if (line.Contains("#Fields: "))
				{
					fields = line.Substring("#Fields: ".Length).Split(separator, StringSplitOptions.RemoveEmptyEntries);
				}
				// The end marker is checked before a row is parsed, so the end line itself is
				// never turned into a process.
				if (line.Contains("#end web command webprocesslist"))
				{
					inhandlerreceivemsg = false;
				}
				if (inhandlerreceivemsg && fields != null && fields.Length > 0)
				{
					Process process = new Process();
					process.nbactiveprofiles = 0;
					process.activeProfiles = new List<ActiveProfile>();
					// Empty columns are kept so that each value stays on its own field name. A row
					// with fewer values than fields throws IndexOutOfRangeException.
					string[] parameters = line.Split(separator, StringSplitOptions.None);
					// Columns follow the "#Fields: " order. With fields "Name\tProcessId" and row
					// "svc\t4120", the result is name "svc" and id 4120; columns with other names
					// are ignored.
					for (int j = 0; j < fields.Length; j++)
					{
						switch (fields[j])
						{
							case "Name":
								process.name = parameters[j];
								break;
							case "ProcessId":
                                int id = 0;
                                // A non-numeric value in a numeric column is stored as 0 instead
                                // of failing the whole list.
                                process.id = int.TryParse(parameters[j], out id) ? id : 0;
								break;
                            case "CreationDate":
                                process.creationdate = parameters[j];
                                break;
                            case "ParentProcessId":
                                int parentid = 0;
                                process.parentid = int.TryParse(parameters[j], out parentid) ? parentid : 0;
                                break;
                            case "ExecutablePath":
                                process.executablepath = parameters[j];
                                break;
                            case "CommandLine":
                                process.commandline = parameters[j];
                                break;
                            case "VirtualSize":
                                long virtualsize = 0;
                                process.virtualsize = long.TryParse(parameters[j], out virtualsize) ? virtualsize : 0;
                                break;
                            case "WorkingSetSize":
                                long workingsetsize = 0;
                                process.workingsetsize = long.TryParse(parameters[j], out workingsetsize) ? workingsetsize : 0;
                                break;
                        }
					}
					processesList.Add(process);
				}
				// The start marker is checked after the row step, so the marker line is not parsed
				// and rows begin on the line after it.
				if (line.Contains("#norvedex process list :"))
				{
					inhandlerreceivemsg = true;
				}
			}
            return processesList;
		}

		/// <summary>
		/// The checks run in a fixed order: a running command wins first, then nextAction
		/// "download" or "getResult"; any other nextAction, including null, falls through to the
		/// error at the end.
		/// </summary>
		private void transformActionResponse(Node node, SupervisorActionResponse actionResponse, ApiResponse apiResponse)
		{
			// Processing command
			if (actionResponse.processing)
			{
				// "pending" plus cmdId tells the client to poll processes/{operationid}/result
				// again.
				apiResponse.result = "pending";
				apiResponse.progress = actionResponse.progress;
				apiResponse.message = actionResponse.state;
				apiResponse.operationid = actionResponse.cmdId;
				return;
			}

			// File is available for download
			if (actionResponse.nextAction == "download")
			{
				apiResponse.result = "success";
				apiResponse.nextaction = "download";
				apiResponse.message = "end of processing";
				apiResponse.progress = 100;
				apiResponse.operationid = actionResponse.cmdId;
				return;
			}
			// Getting list of running processes
			else if (actionResponse.nextAction == "getResult")
			{
				// The finished command's output is fetched with a second supervisor call by cmdId,
				// and its raw text is parsed here.
				SupervisorActionResponse result = SupervisorCommandService.GetCommandResult(Utilities.getMoreAppropriateServerNodeUrl(node), actionResponse.cmdId);
				apiResponse.result = "success";
				apiResponse.processes = parseProcessesList(result.result);
				// Active profiles are attached only when the node has an mwasurl; otherwise every
				// process keeps nbactiveprofiles 0 and an empty activeProfiles list.
				if (!string.IsNullOrEmpty(node.mwasurl) && apiResponse.processes != null)
				{
					addNorvedexUserInfo(node, apiResponse.processes);
				}
				return;
			}

			apiResponse.result = "error";
			// The supervisor state is appended in parentheses so the client sees why the command
			// failed.
			apiResponse.message = "Processes list cannot be retrieved.\nPlease check the Jalririo Server Supervisor logs on server node " + node.name + ".\n(" + actionResponse.state + ")";
		}

		/// <summary>
		/// Links each active profile to the process whose id equals its processId; if ids repeat,
		/// Find picks the first match. nbactiveprofiles is recomputed after each addition.
		/// </summary>
		private void addNorvedexUserInfo(Node servernode, List<Process> processes)
		{
			try
			{
				List<ActiveProfile> activeprofiles = CommonCommandService.getNodeActiveProfiles(servernode);
				foreach (ActiveProfile activeprofile in activeprofiles)
				{
					Process process = processes.Find(x => x.id == activeprofile.processId);
					process.activeProfiles.Add(activeprofile);
					process.nbactiveprofiles = process.activeProfiles.Count;
				}
			}
			catch (Exception ex)
			{
				// Any failure is rewrapped with a fixed message, and callers report only
				// ex.Message, so the client sees this wrapper text and not the inner cause.
				throw new Exception("Error while searching norvedex user info on processes list", ex);
			}
		}
    }
}
