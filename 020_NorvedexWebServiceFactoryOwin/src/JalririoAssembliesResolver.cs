/*
 * Web API assemblies resolver that limits controller discovery to the distinct non-dynamic
 * assemblies from AssemblyLoader that define at least one concrete, visible controller class.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Web.Http.Controllers;
    using System.Web.Http.Dispatcher;

    using Norvedex.WebServiceFactory.Extensions.Core;

    public class JalririoAssembliesResolver : DefaultAssembliesResolver
    {
        public override ICollection<Assembly> GetAssemblies()
        {
            // IsDynamic is tested first, so the short-circuit keeps DefinedTypes from being read
            // on dynamic assemblies.
            return AssemblyLoader.FindAssemblies()
                                 .Distinct()
                                 .Where(x => !x.IsDynamic && x.DefinedTypes.Any(IsControllerType)).ToList();
        }

        private static bool IsControllerType(TypeInfo t)
        {
            return t.IsClass && t.IsVisible && !t.IsAbstract && typeof(IHttpController).IsAssignableFrom(t);
        }
    }
}
