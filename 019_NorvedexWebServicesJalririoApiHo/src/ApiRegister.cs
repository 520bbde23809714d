namespace Norvedex.WebServices.JalririoApi.Hosting.IIS
{
    using System.Web.Http;
    using Norvedex.WebServiceFactory.Owin.Interfaces;
    using Owin;

    /// <summary>
    /// Enregistrement des Web Services
    /// </summary>
    public class ApiRegister : IApiRegister
    {
        /// <summary>
        /// Register all web services
        /// </summary>
        /// <param name="config">.NET MVC configuration</param>
        /// <param name="appBuilder">OWIN build</param>
        public void Register(HttpConfiguration config, IAppBuilder appBuilder)
        {
            // Pour le fonctionnement des Signal R Hubs
            appBuilder.MapSignalR();
        }
    }
}
