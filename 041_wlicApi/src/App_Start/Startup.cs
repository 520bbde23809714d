/*
 * Hosts Web API in the OWIN pipeline, with routes taken only from the controllers' Route
 * attributes.
 */
using Owin;
using System.Web.Http;

namespace wlic.Api.App_Start
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            app.UseWebApi(config);
        }
    }
}
