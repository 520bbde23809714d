/*
 * Answers the framework's CORS checks from the CORS policy data component.
 */
using System.Threading.Tasks;
using IdentityServer3.Core.Services;
using Norvedex.UAS.DataComponent.Interfaces;

namespace Norvedex.UAS.DataComponent.Stores
{
    /// <summary>An origin is allowed when the CORS store holds it.</summary>
    public class CorsPolicyService : ICorsPolicyService
    {
        private readonly ICorsPolicyDataComponent _corsPolicyDataComponent;

        public CorsPolicyService(ICorsPolicyDataComponent corsPolicyDataComponent)
        {
            _corsPolicyDataComponent = corsPolicyDataComponent;
        }

        public Task<bool> IsOriginAllowedAsync(string origin)
        {
            // The lookup is synchronous and wrapped in a finished task. Any non-null entry allows
            // the origin; how origins are matched is up to the data component.
            return Task.FromResult(_corsPolicyDataComponent.Get(origin) != null);
        }
    }
}
