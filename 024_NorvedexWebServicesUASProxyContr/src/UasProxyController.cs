/*
 * Runs a browser sign-in round trip with the authentication server for the Swagger UI. The GET
 * action sends the browser to the server's authorize endpoint and asks it to post an id token and
 * access token back to this same route. The POST action takes the posted id_token and forwards it
 * to the Swagger OAuth callback page. Both actions build their base address from the incoming
 * request and are hidden from the API description.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;
using IServiceProvider = Norvedex.WebServiceFactory.Interfaces.IServiceProvider;

namespace Norvedex.WebServices.UASProxy.Controllers
{
    /// <summary>
    /// 用户认证代理服务
    /// </summary>
    [RoutePrefix("api/v1.0/UASProxy")]
    public class UasProxyController : ApiController
    {
        /// <summary>
        /// request authorization code from uas
        /// </summary>
        [HttpGet]
        [Route("")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public IHttpActionResult RequestAuthorization(string scope)
        {
            IServiceProvider serviceProvider = PluginContainer.GetService<IServiceProvider>();
            // The client id comes from the Swagger settings and the server address from the
            // authentication settings, both read from configuration on each call.
            SwaggerSetting swaggerSetting = serviceProvider
                .GetConfiguration<ConfigurationElement>()
                .WebServicesElement.Swagger;

            string authority = serviceProvider
                .GetConfiguration<ConfigurationElement>()
                .WebServicesElement.AuthenticationInformation.AuthenticationServerUrl;

            string nonce = Guid.NewGuid().ToString();

            // Built from the scheme, the Host header and the application path so it points at this
            // controller's route, where the POST action receives the form post; it is URL-encoded
            // because it is sent as a query value.
            string url = Request.RequestUri.Scheme + "://" + Request.Headers.Host + HttpContext.Current.Request.ApplicationPath + "/api/v1.0/UASProxy";
            string redirectUri = HttpUtility.UrlEncode(url);

            return Redirect(
                authority +
                $"/connect/authorize?response_type=id_token%20token&redirect_uri={redirectUri}&client_id={swaggerSetting.ClientId}&nonce={nonce}&response_mode=form_post&scope=openid");
        }

        /// <summary>
        /// receive authorization code from uas and redirect to swagger ui.
        /// </summary>
        [HttpPost]
        [Route("")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public async Task<IHttpActionResult> ReceiveAuthorization()
        {
            if (Request.Content == null)
            {
                return BadRequest("No body");
            }

            string requestData = await Request.Content.ReadAsStringAsync();

            if (!requestData.StartsWith("id_token="))
            {
                return BadRequest("No id_token");
            }

            // Nine is the length of "id_token="; everything after it is taken unparsed as the
            // token.
            string idToken = requestData.Substring(9);

            return Redirect(Request.RequestUri.Scheme + "://" + Request.Headers.Host + HttpContext.Current.Request.ApplicationPath + "/swagger/ui/o2c-html?access_token=" + idToken + "&state=oauth2");
        }
    }
}
