/*
 * Exposes two POST diagnostics endpoints, checkings/mwas and checkings/ssp, which run a diagnostic
 * service on a node and return its steps as JSON. Both decode the node list from a JSON string in
 * the body and use only its first node, reaching it through the MWAS or SSP proxy built by
 * Utilities. The service reply is JSON with a Steps array, deserialized into Checking objects and
 * echoed back under checkings. SSP call errors get a message formatted by Utilities, and any other
 * exception its plain message, both with status 500.
 */
using norvedex.tools.common;
using wmon.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Web.Configuration;
using System.Web.Script.Serialization;

namespace wmon.Api.Controllers
{
    public class CheckingsController : ApiController
    {
        [MonitoringApiRouteInfoProvider("checkings/mwas", endpointRouteName: "GetMwasCheckings")]
        [HttpPost]
        public HttpResponseMessage GetMwasCheckings([FromBody] PostParams postParams)
        {
            HttpResponseMessage response;
            ApiResponse respondData = new ApiResponse();
            List<Checking> retList = new List<Checking>();
            JavaScriptSerializer js = new JavaScriptSerializer();

            try
            {
                List<Models.Node> servernodes = js.Deserialize<List<Node>>(postParams.servernodesEncoded);

                // Only the first node is used; an empty list makes First() throw
                // InvalidOperationException, which the generic catch reports as a 500.
                Models.Node servernode = ((List<Node>)servernodes).First();
                NORVEDEXWebAccessLib.NorvedexWebAccess mwas = null;
                Utilities.getNorvedexWebAccess(servernode, out mwas);

                object respondSyntax = "";
                // The SecurityKey value from the secureAppSettings config section is passed as the
                // third CallService argument of the Diagnostic call.
                string encSecurityKey = ((NameValueCollection)WebConfigurationManager.GetSection("secureAppSettings"))["SecurityKey"];
                string servOutpValue = mwas.CallService("Diagnostic", "", encSecurityKey, "", ref respondSyntax);

                ServiceResponse serviceResponse = js.Deserialize<ServiceResponse>(servOutpValue);
                //NORVEDEXWebAccess specific changes
                foreach (Checking chkItem in serviceResponse.Steps)
                {
                    // Only the first step named MWAS with exactly this message has its result set
                    // to 2, because the break ends the scan there. A null Steps list throws and
                    // ends in the generic catch.
                    if (chkItem.name == "MWAS" && chkItem.message == "MWAS component configuration pending.")
                    {
                        chkItem.result = 2;
                        break;
                    }
                }
                
                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                respondData.result = "success";
                respondData.checkings = serviceResponse.Steps;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException ex)
            {
                // This handler sits ahead of the generic one because C# rejects a catch for a
                // derived exception type placed after its base type.
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = Utilities.parseSSPCallErrorMessage(ex.Message, ex.MessageMimeType);
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = ex.Message;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }

            return response;
        }

        [MonitoringApiRouteInfoProvider("checkings/ssp", endpointRouteName: "GetSspCheckings")]
        [HttpPost]
        public HttpResponseMessage GetSspCheckings([FromBody] PostParams postParams)
        {
            HttpResponseMessage response;
            ApiResponse respondData = new ApiResponse();
            List<Checking> retList = new List<Checking>();
            JavaScriptSerializer js = new JavaScriptSerializer();

            try
            {
                List<Models.Node> servernodes = js.Deserialize<List<Node>>(postParams.servernodesEncoded);
                Models.Node servernode = ((List<Node>)servernodes).First();
                SspHttpProxy SSP = null;
                Utilities.getSspHttpProxy(servernode, out SSP);

                string respondSyntax = null;
                // The SSP diagnostic is called without a security key, and its steps are returned
                // unchanged, without the MWAS message adjustment.
                string servOutpValue = SSP.CallService("diag", "", "", ref respondSyntax);

                ServiceResponse serviceResponse = js.Deserialize<ServiceResponse>(servOutpValue);

                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                respondData.result = "success";
                respondData.checkings = serviceResponse.Steps;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = Utilities.parseSSPCallErrorMessage(ex.Message, ex.MessageMimeType);
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = ex.Message;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }

            return response;
        }

        /// <summary>
        /// One diagnostic step: name and message come from the service, and result is a number that
        /// the MWAS endpoint may rewrite to 2.
        /// </summary>
        public class Checking
        {
            public string name { get; set; }
            public string message { get; set; }
            public int result { get; set; }
        }

        public class ApiResponse : DefaultApiResponse
        {
            public List<Checking> checkings { get; set; }
        }

        /// <summary>
        /// Same body shape as in ActiveProfilesController: the node list as JSON text in a single
        /// string.
        /// </summary>
        public class PostParams
        {
            public string servernodesEncoded { get; set; }
        }

        /// <summary>
        /// Only the Steps array of the diagnostic reply is read into this type.
        /// </summary>
        public class ServiceResponse
        {
            public List<Checking> Steps { get; set; }
        }
    }
}
