using System.Web.Http;
using Owin;

namespace Norvedex.UAS.OwinMiddleWare
{
    /// <summary>The sign-in server's OWIN start (owin:AppStartup of its Web.config).</summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            app.UseUas(new HttpConfiguration());
        }
    }
}
