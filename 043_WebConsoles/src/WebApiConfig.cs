using System.Web.Http;

namespace WebConsoles
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Conventional route the controllers' comments name: api/{controller}/{id}.
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
        }
    }
}
