/*
 * Registers attribute routes, so each action's MonitoringApiRouteInfoProvider template becomes
 * reachable.
 */
using System.Web;
using System.Web.Http;

namespace wmon
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
        }
    }
}
