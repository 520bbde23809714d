/*
 * Exposes POST api/wmon/v1/activeprofiles, which collects the active profiles of every node named
 * in the request and returns them as one JSON list. The body carries the node list as a JSON
 * string that is decoded here, then each node is queried in turn through CommonCommandService.
 * Success and the two handled failure kinds all reply with a serialized ApiResponse, differing
 * only in status code, result and message.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Xml;
using System.Xml.Serialization;
using wmon.Api.Models;
using wmon;
using System.Web.Script.Serialization;
using norvedex.tools.common;
using wmon.Api;

namespace wmon.Api.Controllers
{
    public class ActiveProfilesController : ApiController
    {
        [MonitoringApiRouteInfoProvider("activeprofiles", endpointRouteName: "GetAllActiveProfiles")]
        [HttpPost]
        public HttpResponseMessage GetAllActiveProfiles([FromBody] PostParams postParams)
        {
            HttpResponseMessage response;
            ApiResponse respondData = new ApiResponse();
            List<Models.ActiveProfile> retList = new List<Models.ActiveProfile>();
            JavaScriptSerializer js = new JavaScriptSerializer();

            try
            {
                // servernodesEncoded is itself JSON text, so the body is decoded twice: once by
                // Web API into PostParams and once here into nodes. "[]" yields a success with an
                // empty list.
                List<Models.Node> servernodes = js.Deserialize<List<Node>>(postParams.servernodesEncoded);

                foreach(Node servernode in servernodes) {
                    retList.AddRange(CommonCommandService.getNodeActiveProfiles(servernode));
                }
                // The response is built only after all nodes have answered, so one failing node
                // discards profiles already gathered from earlier ones.
                response = new HttpResponseMessage(HttpStatusCode.Accepted);
                respondData.result = "success";
                respondData.activeProfiles = retList;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (XmlException ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = ex.Message;
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }
            catch (NorvedexSiteProvider.SSPCallException ex)
            {
                response = new HttpResponseMessage(HttpStatusCode.InternalServerError);
                respondData.result = "error";
                respondData.message = Utilities.parseSSPCallErrorMessage(ex.Message, ex.MessageMimeType);
                response.Content = new StringContent(js.Serialize(respondData), Encoding.UTF8, "application/json");
            }

            return response;
        }

        public class ApiResponse : DefaultApiResponse
        {
            public List<Models.ActiveProfile> activeProfiles { get; set; }
        }

        public class PostParams
        {
            public string servernodesEncoded { get; set; }
        }
    }
}
