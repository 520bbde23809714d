/*
 * Serves three GET endpoints: the list of environments, the repositories of one environment, and
 * the testable profiles of one environment. Each one calls NorvedexSiteProvider.CallService and
 * reshapes the reply into a JSON body built on DefaultApiResponse. The first two parse an XML
 * reply by reading the child elements named Id and Name of each record. The third deserializes a
 * JSON reply directly into Profile objects. Success gives 202 Accepted with result "success", and
 * failures give 500 with result "error" and a message; each call builds its own serializer and XML
 * document, so nothing is shared between requests.
 */
using norvedex.tools.common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Xml;
using wmon.Api.Models;

namespace wmon.Api.Controllers
{
    public class EnvironmentsController : ApiController
    {
        /// <summary>
        /// The XML element Name is stored in path, so clients read the environment's name from the
        /// path property.
        /// </summary>
        public class Environment
        {
            public string id { get; set; }
            public string path { get; set; }
        }
        public class Repository
        {
            public string id { get; set; }
            public string name { get; set; }
        }
        public class Profile
        {
            public string id { get; set; }
            public string name { get; set; }
        }


        /// <summary>
        /// Adds the environment list to the result and message fields inherited from
        /// DefaultApiResponse; the list stays null in error responses.
        /// </summary>
        public class ApiResponse : DefaultApiResponse
        {
            public List<Environment> environments { get; set; }
        }

        public class RepositoriesApiResponse : DefaultApiResponse
        {
            public List<Repository> repositories { get; set; }
        }

        public class ProfilesApiResponse : DefaultApiResponse
        {
            public List<Profile> profiles { get; set; }
        }


        /// <summary>
        /// Get full environment list
        /// </summary>
        [MonitoringApiRouteInfoProvider("environments", "GetAllEnvironments")]
        [HttpGet]
        public HttpResponseMessage GetAllEnvironments()
        {
            HttpResponseMessage response;
            ApiResponse apiResponse = new ApiResponse();
            List<Environment> environments = new List<Environment>();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // The empty second and third arguments send the env service call with no
                // parameters and an empty body.
                xmlDoc.LoadXml(NorvedexSiteProvider.CallService("env", "", ""));

                // The XPath is absolute, so only Environment elements directly under a root named
                // Environments are read; any other root yields an empty list that is still
                // reported as success.
                foreach (XmlNode environmentnode in xmlDoc.DocumentElement.SelectNodes("/Environments/Environment"))
                {
                    Environment environment = new Environment();
                    foreach (XmlNode node in environmentnode.ChildNodes)
                    {

                        // Elements other than Id and Name are ignored, a missing one leaves its
                        // field null, and a repeated one overwrites the earlier value.
                        if (node.Name.CompareTo("Id") == 0)
                        {
                            environment.id = node.InnerText;
                        }
                        else if (node.Name.CompareTo("Name") == 0)
                        {
                            environment.path = node.InnerText;
                        }
                    }
                    environments.Add(environment);
                }
                // Success uses 202 Accepted rather than 200, so callers must treat 202 as the
                // success status.
                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                apiResponse.result = "success";
                apiResponse.environments = environments;
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (XmlException xmlex)
            {
                // A malformed XML reply lands here and its parser message is sent to the client;
                // exception types not caught here propagate to Web API.
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                apiResponse.message = xmlex.Message;
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException callex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                apiResponse.result = "error";
                // The raw error text is passed with its MIME type so parseSSPCallErrorMessage can
                // pull a readable message out of it.
                apiResponse.message = Utilities.parseSSPCallErrorMessage(callex.Message, callex.MessageMimeType);
                response.Content = new StringContent(jsSerializer.Serialize(apiResponse), Encoding.UTF8, "application/json");
            }
            return response;
        }

        /// <summary>
        /// Get the repositories of an environment
        /// </summary>
        [MonitoringApiRouteInfoProvider("environments/{environmentId}/repositories", "GetAllEnvironmentRepositories")]
        [HttpGet]
        public IHttpActionResult GetAllEnvironmentRepositories(string environmentId)
        {
            // The status starts as 202 and only the catch blocks change it; Content at the end
            // lets Web API format apiResponse, instead of serializing by hand as
            // GetAllEnvironments does.
            HttpStatusCode status = HttpStatusCode.Accepted;
            RepositoriesApiResponse apiResponse = new RepositoriesApiResponse();
            List<Repository> repositories = new List<Repository>();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // environmentId is escaped, so a value containing '&' or '=' adds no parameters.
                xmlDoc.LoadXml(NorvedexSiteProvider.CallService("base", "env=" + Uri.EscapeDataString(environmentId), ""));

                // Reads only Base elements directly under an EnvironmentDatabases root; an
                // unexpected root gives an empty list with result "success".
                foreach (XmlNode reponode in xmlDoc.DocumentElement.SelectNodes("/EnvironmentDatabases/Base"))
                {
                    Repository repo = new Repository();
                    foreach (XmlNode node in reponode.ChildNodes)
                    {

                        if (node.Name.CompareTo("Id") == 0)
                        {
                            repo.id = node.InnerText;
                        }
                        else if (node.Name.CompareTo("Name") == 0)
                        {
                            repo.name = node.InnerText;
                        }
                    }
                    repositories.Add(repo);
                }
				// These fields are set only after the whole loop ends, so a failure partway
				// through returns no partial list.
				apiResponse.result = "success";
				apiResponse.repositories = repositories;
            }
            catch (NorvedexSiteProvider.SSPCallException callex)
            {
                status = HttpStatusCode.InternalServerError;
                apiResponse.result = "error";
                apiResponse.message = Utilities.parseSSPCallErrorMessage(callex.Message, callex.MessageMimeType);
            }
            catch (Exception ex)
            {
                // This general catch also covers XmlException from LoadXml and the
                // ArgumentNullException that Uri.EscapeDataString throws when environmentId is
                // null.
                status = HttpStatusCode.InternalServerError;
                apiResponse.result = "error";
                apiResponse.message = ex.Message;
            }
            return Content(status, apiResponse);
        }

        /// <summary>
        /// Get full environment profiles list
        /// </summary>
		/// 06/02/2015 : for now we put the HTTP verb to 'GET'. 
        [MonitoringApiRouteInfoProvider("environments/{environmentId}/testableprofiles", "GetAllTestableEnvironmentProfiles")]
		[HttpGet]
		public HttpResponseMessage GetAllTestableEnvironmentProfiles(string environmentId)
        {
            HttpResponseMessage response;
            ProfilesApiResponse apiResponse = new ProfilesApiResponse();
            List<Profile> profiles = new List<Profile>();
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // The reply must be a JSON array of objects with id and name, and it replaces the
                // empty list created above; a reply of any other shape throws and ends in the
                // general catch with status 500.
                profiles = jsSerializer.Deserialize<List<Profile>>(NorvedexSiteProvider.CallService("macro", "env=" + Uri.EscapeDataString(environmentId) + "&macro=zzVyBCVHMDRG", "{}"));

                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                apiResponse.result = "success";
                apiResponse.profiles = profiles;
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

    }
}
