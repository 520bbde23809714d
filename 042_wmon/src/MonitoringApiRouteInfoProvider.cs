using System.Web.Http.Filters;
using System.Web.Http.Routing;

namespace wmon
{
    /// <summary>
    /// Provide route info for wmon api endpoints and prefix their templates with api/wmon/v1/
    /// </summary>
    public class MonitoringApiRouteInfoProvider : FilterAttribute, IHttpRouteInfoProvider
    {
        /// <summary>
        /// Prefix for every wmon template, so "activeprofiles" becomes
        /// "api/wmon/v1/activeprofiles".
        /// </summary>
        private const string WMONAPI_VERSION = "api/wmon/v1/";
        private string _routeTemplate;
        private string _routeName;
        private int _routeOrder;

        /// <summary>
        /// Create new instance of route info provider for new endpoint, expect setting up endpointRouteTemplate
        /// and optionaly endpointRouteName and endpointRouteOrder;
        /// endpointRouteName - name of route for specified endpoint. if is not declared endpointRouteName value will be empty
        /// endpointRoutOrder - order of resolving route in controller, range: 0...x. Smaller value describe higher priority for resolving.
        /// </summary>
        /// <param name="endpointRouteTemplate"></param>
        /// <param name="endpointRouteName"></param>
        /// <param name="endpointRouteOrder"></param>
        public MonitoringApiRouteInfoProvider(string endpointRouteTemplate, string endpointRouteName = "", int endpointRouteOrder = 0)
        {
            _routeTemplate = WMONAPI_VERSION + endpointRouteTemplate;
            _routeName = endpointRouteName;
            _routeOrder = endpointRouteOrder;
        }

        /// <summary>
        /// Name, Order and Template are read by attribute routing when WebApiConfig calls
        /// MapHttpAttributeRoutes.
        /// </summary>
        public string Name
        {
            get
            {
                return _routeName;
            }
        }

        /// <summary>
        /// Lower values are tried first. Every shown endpoint keeps the default 0.
        /// </summary>
        public int Order
        {
            get
            {
                return _routeOrder;
            }
        }

        /// <summary>
        /// Already carries the version prefix. Callers pass only the endpoint part.
        /// </summary>
        public string Template
        {
            get
            {
                return _routeTemplate;
            }
        }
    }
}
