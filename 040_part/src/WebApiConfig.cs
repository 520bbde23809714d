using System.Web.Http;

/// <summary>
/// Web API routes of the site, under ~/api (requests there get session state, see JalririoApplication).
/// </summary>
public static class WebApiConfig
{
    public static string UrlPrefix { get { return "api"; } }

    public static string UrlPrefixRelative { get { return "~/" + UrlPrefix; } }

    public static void Register(HttpConfiguration config)
    {
        config.MapHttpAttributeRoutes();
        config.Routes.MapHttpRoute("DefaultApi", UrlPrefix + "/{controller}/{id}", new { id = RouteParameter.Optional });
    }
}
