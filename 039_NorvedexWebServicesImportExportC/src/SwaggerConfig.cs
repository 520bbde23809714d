/*
 * Registers Swagger document generation for a single API version, "v1", titled with the
 * controllers namespace, and turns on the Swagger UI in the global Web API configuration.
 */
using System.Web.Http;
using Norvedex.WebServices;
using Norvedex.WebServices.ImportExport.Controllers;
using Swashbuckle.Application;

namespace Norvedex.WebServices.ImportExport.Controllers
{
    public class SwaggerConfig
    {
        public static void Register()
        {
            GlobalConfiguration.Configuration
                .EnableSwagger(c => c.SingleApiVersion("v1", "Norvedex.WebServices.ImportExport.Controllers"))
                .EnableSwaggerUi();
        }
    }
}
