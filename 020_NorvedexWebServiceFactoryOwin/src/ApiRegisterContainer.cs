/*
 * Wraps one static plugin container of API registers, so all callers share the instance created on
 * the class's first use.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System.Collections.Generic;

    using Norvedex.WebServiceFactory.Owin.Interfaces;

    public static class ApiRegisterContainer
    {
        private static readonly Norvedex.WebServiceFactory.Extensions.Core.BasePluginContainer<IApiRegister> Container = new Extensions.Core.BasePluginContainer<IApiRegister>();

        /// <summary>
        /// Delegates the lookup by implementation type name to the shared container.
        /// </summary>
        public static IApiRegister GetApiRegister(string implementationType)
        {
            return Container.Get<IApiRegister>(implementationType);
        }

        public static IEnumerable<IApiRegister> GetAll()
        {
            return Container.GetAll<IApiRegister>();
        }
    }
}
