/*
 * Serves the performance-test part of the monitoring API: launching RDBMS and NORVEDEX tests on a
 * server node, fetching their result files, and a download test that serves files from a folder
 * named in web.config. Node-bound actions decode servernodesEncoded, take its first node and
 * obtain an SspHttpProxy for it through Utilities.getSspHttpProxy, then call the node's "service"
 * or "job" endpoint. The download test works locally: getDownloadableFileFolder reads the folder
 * setting, and getDownloadTestFileFromFilePath turns each path into a name, extension and MIME
 * type used both for listing and for streaming. Failures become a JSON body with result "error"
 * and a 500 status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Text;
using wmon.Api.Controllers;
using norvedex.tools.common;
using wmon.Api.Models;
using System.Web.Configuration;
using System.IO;
using static norvedex.tools.common.NorvedexSiteProvider;

namespace wmon.Api.Controllers
{
    public class PerformancesController: ApiController
    {
        /// <summary>
        /// One stored test result as exposed to clients; every field is a string except access.
        /// </summary>
        public class TestResult
        {
            public string id { get; set; }
            public string repository { get; set; }
            public string environment { get; set; }
            public string profile { get; set; }
            public int access { get; set; }
            public string date { get; set; }
            public string elapsedTime { get; set; }
            public string result { get; set; }
        }


        /// <summary>
        /// Descriptor of a file the download test can serve; extension keeps its leading dot, as
        /// Path.GetExtension returns it.
        /// </summary>
        public class DownloadTestFile
        {
            public string name { get; set; }
            public string extension { get; set; }
            public string mime { get; set; }
        }

        /// <summary>
        /// Adds the absolute path needed to open the file on the server.
        /// </summary>
        public class DownloadTestFile_Internal : DownloadTestFile
        {
            public string path { get; set; }
        }

        public class ApiResponse: DefaultApiResponse
        {
            public List<TestResult> testresults { get; set; }
        }

        public class DownloadTestApiResponse : DefaultApiResponse
        {
            public List<DownloadTestFile> files { get; set; }
        }

        /// <summary>
        /// Request body for these actions. servernodesEncoded is a JSON array of Node objects, the
        /// three Id fields are forwarded to a launched test, and fileToDownload names a file in the
        /// download folder.
        /// </summary>
        public class PostParams
        {
            public string servernodesEncoded { get; set; }
            public string environmentId { get; set; }
            public string repositoryId { get; set; }
            public string profileId { get; set; }
            public string fileToDownload { get; set; }
        }


        public class File
        {
            public string ID { get; set; }
            public string env { get; set; }
        }

        public class ServiceResponse : DefaultApiResponse
        {
            public List<TestResult> Testresults { get; set; }
        }



        [MonitoringApiRouteInfoProvider("performances/{test}/results/{ResultID}/download", "DownloadTestResult")]
        [HttpPost]
        public HttpResponseMessage DownloadTestResult(string test, string resultID, [FromBody] PerformancesController.PostParams postParams)
        {
            // The response starts as 202 Accepted; the catch blocks only change its status and
            // replace its content, so the same object is returned on every path.
            HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.Accepted);

            try
            {
                string mime = null;
                string returnValue = null;
                string fileName = null;

                JavaScriptSerializer jss = new JavaScriptSerializer();
                string serverNodesEncoded = postParams.servernodesEncoded;
                Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();
                SspHttpProxy sspHttpProxy = null;
                // The proxy comes back through the out parameter rather than as a return value.
                Utilities.getSspHttpProxy(node, out sspHttpProxy);

                
                // Test names match case-sensitively on "RDBMS" or "NORVEDEX"; anything else is
                // reported as an unknown test with a 500 status.
                switch (test)
                {
                    case "RDBMS":
                        // resultID is escaped with Uri.EscapeDataString so characters such as '&'
                        // or '=' cannot split the query string, and a null value is sent as empty.
                        // mime is filled by the call through ref and reused as the response
                        // content type.
                        returnValue = sspHttpProxy.CallService("service", "cmd=RDBMSTests-LoadFile&prm=" + Uri.EscapeDataString(resultID ?? ""), "", ref mime);
                        fileName = "RDBMSTestResult";
                        break;

                    case "NORVEDEX":
                        returnValue = sspHttpProxy.CallService("service", "cmd=NORVEDEXTests-LoadFile&prm=" + Uri.EscapeDataString(resultID ?? ""), "", ref mime);
                        fileName = "NORVEDEXTestResult";
                        break;

                    default:
                        throw new Exception("There is no performance test called " + test);
                }

                // The returned text is sent as an attachment named after the test type with a
                // ".txt" suffix, for example "RDBMSTestResult.txt".
                result.Content = new StringContent(returnValue, Encoding.UTF8, mime);
                result.Content.Headers.Add("Content-Disposition", "attachment;filename=\"" + fileName + ".txt\"");
            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                // The status is switched on the existing response; SSPCallException precedes the
                // general catch so node-side errors get their parsed message.
                result.StatusCode = HttpStatusCode.InternalServerError;
                DefaultApiResponse apiResponse = new DefaultApiResponse();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                result.StatusCode = HttpStatusCode.InternalServerError;
                DefaultApiResponse apiResponse = new DefaultApiResponse();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return result;
        }

        [MonitoringApiRouteInfoProvider("performances/DOWNLOAD/files", "GetAllDownloadTestFiles")]
        [HttpGet]
        public IHttpActionResult GetAllDownloadTestFiles()
        {
            DownloadTestApiResponse apiResponse = new DownloadTestApiResponse();
            List<DownloadTestFile> testFiles = new List<DownloadTestFile>();

            JavaScriptSerializer jss = new JavaScriptSerializer();
            try
            {
                string message = "";

                // The extension filter is a single setting string; a missing or empty value, or
                // "*", lets every file through.
                string downloadableExtensions = WebConfigurationManager.AppSettings["downloadTestFilesPossibleExtensions"];
                // Directory.GetFiles lists the top folder only. A missing folder raises
                // DirectoryNotFoundException, which the dedicated catch below answers, while a
                // missing setting already fails inside getDownloadableFileFolder.
                string[] filePathesInFolder = Directory.GetFiles(getDownloadableFileFolder());

                foreach (string filePath in filePathesInFolder)
                {
                  DownloadTestFile testFile= getDownloadTestFileFromFilePath(filePath);

                    // Otherwise the file's extension is looked up case-insensitively as a
                    // substring of the setting, so with ".zip;.bin" a file "a.ZIP" passes because
                    // ".zip" occurs in it.
                    if (string.IsNullOrEmpty(downloadableExtensions) || downloadableExtensions == "*" || downloadableExtensions.ToLower().Contains(testFile.extension.ToLower()))
                    {
                        testFiles.Add(testFile);
                    }
                }

                // An empty result is treated as an error so the client gets guidance on the folder
                // and the filter instead of an empty list.
                if (testFiles.Count == 0)
                {
                    throw new Exception("No files were found on the registered folder.\nIf the folder contains files, verify if their extensions are not filtered by checking the web.config parameter \"downloadTestFilesPossibleExtensions\".");

                }

                apiResponse.result = "success";
                apiResponse.message = message;
                apiResponse.files = testFiles;

                // This is ApiController's generic Content helper with two arguments, not the
                // three-argument private method at the end of this class.
                return Content<DownloadTestApiResponse>(HttpStatusCode.Accepted,apiResponse);
            }
            catch (DirectoryNotFoundException )
            {
                apiResponse.result = "error";
                apiResponse.message = "Download test directory not found. Please check the \"downloadTestFilesPath\" setting in the JalririoMonitor Web.Config.";
                return Content<DownloadTestApiResponse>(HttpStatusCode.InternalServerError, apiResponse);
            }
            catch (Exception e)
            {
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                return Content<DownloadTestApiResponse> (HttpStatusCode.InternalServerError, apiResponse);
            }
        }

        // POST api/performances/RDBMS/launch with data={"environmentId":"","repositoryId": "", "profileId": ""}
        [MonitoringApiRouteInfoProvider("performances/{test}/launch", "LaunchNewTest")]
        [HttpPost]
        public HttpResponseMessage LaunchNewTest(string test, [FromBody] PerformancesController.PostParams postParams)
        {
            HttpResponseMessage result;
            ApiResponse apiResponse = new ApiResponse();

            JavaScriptSerializer jss = new JavaScriptSerializer();
            try
            {
                string text = null;
                string jobResult = null;
                

                switch (test)
                {
                    case "RDBMS":
                        // The env value is escaped into the query string. The JSON body is built
                        // by hand, with each value passed through jss.Serialize so it becomes a
                        // quoted, escaped JSON literal: repositoryId "db1" gives
                        // {"type":"RDBMS","base":"db1"}. Null Ids are sent as empty strings.
                        jobResult = GetSspHttpProxyFromPostParams(jss, postParams).CallService("job", "target=<ssp>&cmd=new&env=" + Uri.EscapeDataString(postParams.environmentId ?? "") + "&macro=5NnPNVs6M92U&name=rdbmsTest&type=TEST&maxjob=20", "{\"type\":\"RDBMS\",\"base\":" + jss.Serialize(postParams.repositoryId ?? "") + "}", ref text);
                        apiResponse.result = "success";
                        // The text returned by the job call is appended to the launch message
                        // shown to the client.
                        apiResponse.message = "RDBMS test has been correctly launched.\n" + jobResult;
                        result = new HttpResponseMessage(HttpStatusCode.Accepted);
                        result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
                        break;

                    case "NORVEDEX":
                        // Same job call as RDBMS with a different name and body; the body carries
                        // baseId and profileId, for example
                        // {"type":"NORVEDEX","baseId":"db1","profileId":"p2"}.
                        jobResult = GetSspHttpProxyFromPostParams(jss, postParams).CallService("job", "target=<ssp>&cmd=new&env=" + Uri.EscapeDataString(postParams.environmentId ?? "") + "&macro=5NnPNVs6M92U&name=norvedexTest&type=TEST&maxjob=20", "{\"type\":\"NORVEDEX\",\"baseId\":" + jss.Serialize(postParams.repositoryId ?? "") + ",\"profileId\":" + jss.Serialize(postParams.profileId ?? "") + "}", ref text);
                        apiResponse.result = "success";
                        apiResponse.message = "NORVEDEX test has been correctly launched.\n" + jobResult;
                        result = new HttpResponseMessage(HttpStatusCode.Accepted);
                        result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
                        break;

                    case "DOWNLOAD":
                        if (!string.IsNullOrEmpty(postParams.fileToDownload))
                        {
                            // The file is looked up by exact name among the files of the
                            // configured folder, so only names present there can be served.
                            DownloadTestFile_Internal downloadTestFile = getDownloadTestFileFromFileName(getDownloadableFileFolder(), postParams.fileToDownload);

                            // FileShare.Read lets other readers open the file while it is
                            // streamed; StreamContent reads the stream when the response is sent.
                            FileStream fs = new FileStream(downloadTestFile.path, FileMode.Open, FileAccess.Read, FileShare.Read);

                            result = new HttpResponseMessage(HttpStatusCode.Accepted);
                            result.Content = new StreamContent(fs);
                            // The attachment header carries the file's own name, and the content
                            // type comes from the MIME mapping of its extension.
                            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                            {
                                FileName = downloadTestFile.name
                            };
                            result.Content.Headers.ContentType = new MediaTypeHeaderValue(downloadTestFile.mime);

                            apiResponse.message = downloadTestFile.name + " has been successfully downloaded.";
                        }
                        else
                        {
                            // A missing or empty fileToDownload ends here and is reported through
                            // the general catch as a 500 error.
                            throw new ArgumentNullException("The parameter \"fileToDownload\" is mandatory!");
                        }
                        
                        break;

                    default:
                        throw new Exception("There is no performance test called " + test);
                }

            }
            catch (NorvedexSiteProvider.SSPCallException sspce)
            {
                result = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(sspce.Message, sspce.MessageMimeType);
                result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (Exception e)
            {
                result = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = e.Message;
                result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }

            return result;
        }

        /// <summary>
        /// Decodes the node list from the request, takes its first node and asks Utilities for that
        /// node's proxy; an empty list makes First throw.
        /// </summary>
        private SspHttpProxy GetSspHttpProxyFromPostParams(JavaScriptSerializer jss, PostParams postParams)
        {
            string serverNodesEncoded = postParams.servernodesEncoded;
            Node node = jss.Deserialize<List<Node>>(serverNodesEncoded).First();
            SspHttpProxy sspHttpProxy = null;
            Utilities.getSspHttpProxy(node, out sspHttpProxy);

            return sspHttpProxy;
        }

        /// <summary>
        /// Scans the folder linearly, comparing each file name with fileName using ordinal,
        /// case-sensitive equality, and returns null when nothing matches.
        /// </summary>
        private DownloadTestFile_Internal getDownloadTestFileFromFileName(string folder, string fileName)
        {
            string[] filePathesInFolder = Directory.GetFiles(folder);

            foreach (string filePath in filePathesInFolder)
            {
                DownloadTestFile_Internal testFile = getDownloadTestFileFromFilePath(filePath);

                if (testFile.name == fileName)
                    return testFile;
            }

            return null;
        }


        /// <summary>
        /// Reads the download folder from web.config; a missing or empty setting throws with a
        /// message saying where to register it, which the calling actions report as a 500 error.
        /// </summary>
        private string getDownloadableFileFolder()
        {
            string downloadableFileFolder = WebConfigurationManager.AppSettings["downloadTestFilesPath"];
            if (string.IsNullOrEmpty(downloadableFileFolder))
            {
                throw new Exception("In order to launch a Download Test, a folder on the server, that will contains the downloadable files, should be register in the web.config file in the key \"downloadTestFilesPath\".");
            }

            return downloadableFileFolder;
        }

        /// <summary>
        /// Builds the descriptor from the path string without opening the file. The name and
        /// extension come from Path, a relative path is resolved to a full one against the current
        /// directory, and the MIME type comes from MimeMapping by extension.
        /// </summary>
        private DownloadTestFile_Internal getDownloadTestFileFromFilePath(string filePath)
        {
            DownloadTestFile_Internal testFile = new DownloadTestFile_Internal();
            testFile.name = Path.GetFileName(filePath);
            testFile.path = Path.GetFullPath(filePath);

            testFile.extension= Path.GetExtension(filePath);

            testFile.mime = MimeMapping.GetMimeMapping(testFile.extension);

            return testFile;
        }

        /// <summary>
        /// Wraps apiResponse as a UTF-8 JSON body under the given status code.
        /// </summary>
        private HttpResponseMessage Content(HttpStatusCode statusCode, DefaultApiResponse apiResponse, JavaScriptSerializer jss)
        {
            HttpResponseMessage result;
            result = new HttpResponseMessage(statusCode);
            result.Content = new StringContent(jss.Serialize(apiResponse), Encoding.UTF8, "application/json");

            return result;
        }
    }
}
