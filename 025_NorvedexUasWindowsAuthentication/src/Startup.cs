/*
 * Builds the OWIN Web API pipeline, registers the configuration services in the plugin container,
 * adds "text/json" as a JSON media type, then sets up log4net and logs the start. Routes come from
 * controller attributes, with a conventional "api/{controller}/{id}" route as a fallback. The
 * attribute routes pick up TokenController.
 */
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using log4net;
using log4net.Config;
using Owin;

namespace Norvedex.Uas.WindowsAuthenticationService
{
    public class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();
            // This call lets the RoutePrefix and Route attributes on controllers such as
            // TokenController take effect.
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                "DefaultApi",
                "api/{controller}/{id}",
                new { id = RouteParameter.Optional }
            );

            appBuilder.UseWebApi(config);

            #region Global Parameters

            // The registration happens after UseWebApi but still inside startup, before any
            // request is served.
            Norvedex.WebServiceFactory.Extensions.Core.PluginContainer.RegisterService<Norvedex.Bridge.Interfaces.IConfigurationBridge>(new Norvedex.Bridge.ConfigurationBridge());
            Norvedex.WebServiceFactory.Extensions.Core.PluginContainer.RegisterService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>(new Norvedex.Configuration.ConfigurationService(Norvedex.Configuration.ConfigurationService.ConfigType.Jalririo));

            #endregion

            // Requests or responses with the "text/json" media type are handled by the JSON
            // formatter as well as "application/json".
            config.Formatters.JsonFormatter.SupportedMediaTypes
                .Add(new MediaTypeHeaderValue("text/json"));

            // log4net is configured only here, so the start message below is the first entry
            // written with this configuration.
            XmlConfigurator.Configure();

            ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            log.Info("WindowsAuthenticationService is started");
        }
    }
}
