/*
 * Contract that Startup.RegisterApi calls so each registrar can extend the HttpConfiguration and
 * OWIN app.
 */
using Owin;
using System.Web.Http;

namespace Norvedex.WebServiceFactory.Owin.Interfaces
{
    public interface IApiRegister
    {
        void Register(HttpConfiguration config, IAppBuilder appBuilder);
    }
}
