using System.Web.Http;
using Swashbuckle.Application;

namespace Norvedex.WebServices.JalririoApi.Controllers
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            // Documents a single API version, "v1", which matches the "restapi/v1" route prefix of
            // JalririoController.
            GlobalConfiguration.Configuration.EnableSwagger(c => c.SingleApiVersion("v1", "Norvedex.WebServices.JalririoApi.Controllers")).EnableSwaggerUi();
        }
    }
}
