using IdentityServer3.Core.Services;
using IdentityServer3.Core.Services.Default;

namespace Norvedex.UAS.DataComponent
{
    /// <summary>
    /// The sign-in server's pages, rendered by the framework's view service. The user service reads
    /// the environment the user signs in to from the login form's field environmentId.
    /// </summary>
    public class CustomViewService : DefaultViewService
    {
        public CustomViewService(DefaultViewServiceOptions config, IViewLoader viewLoader)
            : base(config, viewLoader)
        {
        }
    }
}
