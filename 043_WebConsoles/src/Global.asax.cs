/*
 * At application start, passes the global Web API configuration to WebApiConfig.Register.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace WebConsoles
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
