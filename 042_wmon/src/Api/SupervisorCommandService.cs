/*
 * Builds query-string requests to a server node's SupervisorServices.aspx page and turns the
 * replies into SupervisorActionResponse objects or streamed file content. Each public method
 * checks its inputs and packs its arguments into SupervisorServiceParam name/value pairs.
 * GetActionUrl then assembles the URL, and the method calls SendAction for JSON replies or
 * Download for file content. No state is shared between calls: every method is static and creates
 * its own request and serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using wmon.Api.Models;
using System.Net;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Script.Serialization;
using System.Web;

namespace wmon.Api
{
    public class SupervisorCommandService
    {
        /// <summary>
        /// Throws if commandName or url is null or empty, checked in that order, so a call missing
        /// both reports the missing command. The command always goes first as "command". sArgs is
        /// added only for a non-empty commandParams, so null and an empty string both launch with
        /// no arguments.
        /// </summary>
        public static SupervisorActionResponse LaunchCommand(string url, string commandName, string commandParams)
        {
            if (String.IsNullOrEmpty(commandName))
            {
                throw new Exception("None command specified");
            }
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("None server node specified");
            }

            List<SupervisorServiceParam> cmdParams = new List<SupervisorServiceParam>();
            SupervisorServiceParam cmdParam = new SupervisorServiceParam() { Name = "command", Value = commandName };
            cmdParams.Add(cmdParam);
            if (!String.IsNullOrEmpty(commandParams))
            {
                SupervisorServiceParam cmdParamsParams = new SupervisorServiceParam() { Name = "sArgs", Value = commandParams };
                cmdParams.Add(cmdParamsParams);
            }

            string actionUrl = GetActionUrl(url, "launchCommand", cmdParams.ToArray());
            string rawCmdResponse = SendAction(actionUrl);
            JavaScriptSerializer js = new JavaScriptSerializer();
            SupervisorActionResponse response = js.Deserialize<SupervisorActionResponse>(rawCmdResponse);

            return response;
        }

        /// <summary>
        /// Sends action getStatus with the id as "task", so for id 42 the query ends in
        /// "action=getStatus&amp;task=42". The JSON reply is mapped onto SupervisorActionResponse
        /// by property name.
        /// </summary>
        public static SupervisorActionResponse GetCommandStatus(string url, int commandId)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("None server node specified");
            }
            SupervisorServiceParam cmdParamsParams = new SupervisorServiceParam() { Name = "task", Value = commandId+"" };
            string rawCmdStatusResponse = SendAction(GetActionUrl(url, "getStatus", new SupervisorServiceParam[] { cmdParamsParams }));
            JavaScriptSerializer jsStatus = new JavaScriptSerializer();
            SupervisorActionResponse response = jsStatus.Deserialize<SupervisorActionResponse>(rawCmdStatusResponse);

            return response;
        }

        /// <summary>
        /// Same request shape as GetCommandStatus, but with action getResult.
        /// </summary>
        public static SupervisorActionResponse GetCommandResult(string url, int commandId)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("None server node specified");
            }
            SupervisorServiceParam cmdParamsParams = new SupervisorServiceParam() { Name = "task", Value = commandId + "" };
            string rawCmdStatusResponse = SendAction(GetActionUrl(url, "getResult", new SupervisorServiceParam[] { cmdParamsParams }));
            JavaScriptSerializer jsStatus = new JavaScriptSerializer();
            SupervisorActionResponse response = jsStatus.Deserialize<SupervisorActionResponse>(rawCmdStatusResponse);

            return response;
        }

        /// <summary>
        /// Only task goes into the query string. The filename travels separately to Download, where
        /// it only names the attachment. When filename is null or empty, the second array holds a
        /// null entry that Download skips, so no Content-Disposition is set.
        /// </summary>
        public static StreamContent DownloadResult(string url, int commandId, string filename)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("None server node specified");
            }
            SupervisorServiceParam actionParam1 = new SupervisorServiceParam() { Name = "task", Value = commandId + "" };
            SupervisorServiceParam actionParam2 = null;
            if (!String.IsNullOrEmpty(filename))
            {
                actionParam2 = new SupervisorServiceParam() { Name = "filename", Value = filename };
            }
            return Download(GetActionUrl(url, "download", new SupervisorServiceParam[] { actionParam1 }), new SupervisorServiceParam[] { actionParam2 });
        }

        /// <summary>
        /// Parameter names are appended as given, while values are URL-encoded, so a value "a
        /// b&amp;c" becomes "a+b%26c". Parameters are written in array order, each after an
        /// ampersand, since action already opened the query.
        /// </summary>
        private static string GetActionUrl(string url, string action, SupervisorServiceParam[] actionParams)
        {
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append(Utilities.getCheckedServerNodeUrl(url)).Append("/SupervisorServices.aspx?action=").Append(action);

            foreach (SupervisorServiceParam actionParam in actionParams) //params=params...
            {
                urlBuilder.Append("&").Append(actionParam.Name).Append("=").Append(HttpUtility.UrlEncode(actionParam.Value));
            }

            return urlBuilder.ToString();
        }

        /// <summary>
        /// Any failure, including a non-success HTTP status that GetResponse raises as a
        /// WebException, is rethrown as a general Exception. Its message carries the full URL and
        /// its InnerException holds the cause.
        /// </summary>
        private static string SendAction(string actionUrl)
        {
            string respondServiceRaw;
            try
            {
                using (WebResponse response = WebRequest.Create(actionUrl).GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        respondServiceRaw = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while sending supervisor action request " + actionUrl, ex);
            }

            return respondServiceRaw;
        }

        private static StreamContent Download(string actionUrl, SupervisorServiceParam[] responseParams)
        {
            StreamContent sc;
            try
            {
                // The response is not wrapped in using, because disposing it would close the
                // stream that the returned StreamContent reads from later.
                WebResponse response = WebRequest.Create(actionUrl).GetResponse();
                sc = new StreamContent(response.GetResponseStream());
                // Parse throws when the content type is missing or malformed, and that exception
                // is wrapped by the catch below.
                sc.Headers.ContentType = MediaTypeHeaderValue.Parse(response.ContentType);

                if (responseParams != null)
                {
                    foreach (SupervisorServiceParam responseParam in responseParams) //params=params...
                    {
                        if (responseParam != null && responseParam.Name == "filename")
                        {
                            string fileName = responseParam.Value;
                            string fileExt;
                            string cType = response.ContentType;
                            // The match is exact. With filename "report", "application/zip" gives
                            // "report.zip", while any other type, including "application/zip"
                            // followed by parameters, gives "report.txt".
                            if(cType == "application/zip") {
                                fileExt = "zip";
                            }
                            else
                            {
                                fileExt = "txt";
                            }
                            fileName += "."+fileExt;
                            sc.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = fileName };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while downloading, sending request: " + actionUrl, ex);
            }
            return sc;
        }

        /// <summary>
        /// Name/value pair used both for query parameters and, in Download, for response settings
        /// picked out by Name.
        /// </summary>
        public class SupervisorServiceParam
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}
