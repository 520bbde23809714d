using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace Norvedex.UAS.Web.Configuration
{
    /// <summary>
    /// The site's start (Global.asax): the Web API attribute routes (api/v1/configuration), then the
    /// MVC default route (Home/Index, Home/Download, Diagnostic/Index, Diagnostic/Diagnose).
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config => config.MapHttpAttributeRoutes());
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
