/*
 * At application start, hands Web API configuration to WebApiConfig.Register to set up routes.
 */
using System.Web;
using System.Web.Http;

namespace wmon
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
