/*
 * Static facade over a single BasePluginContainer<IPlugin>, created on first use of the class,
 * that auto-loads IPlugin implementations and also holds services registered by hand, all keyed by
 * type full name.
 */
using System;
using System.Collections.Generic;
using Norvedex.WebServiceFactory.Interfaces;

namespace Norvedex.WebServiceFactory.Extensions.Core
{
    public static class PluginContainer
    {
        private static readonly BasePluginContainer<IPlugin> Container = new BasePluginContainer<IPlugin>();

        public static T GetService<T>() where T : class
        {
            // Only an entry stored under T's own full name is found, such as one added with
            // RegisterService<T>; auto-loaded plugins sit under their concrete class names.
            var value = Get<T>(typeof(T).FullName);
            if (value != null) return value;
            throw new DllNotFoundException(typeof(T).ToString());
        }

        /// <summary>
        /// The key comes from the static type T, not from svc's runtime type.
        /// </summary>
        public static void RegisterService<T>(T svc) => RegisterService(typeof(T), svc);

        /// <summary>
        /// Type.GetType returns null for an unresolvable name, and Register then fails on that
        /// null.
        /// </summary>
        public static void RegisterService(string type, object svc) => RegisterService(Type.GetType(type), svc);

        public static void RegisterService(Type t, object svc) => Container.Register(t, svc);

        public static T Get<T>(string implementationType) where T : class => Container.Get<T>(implementationType);

        public static IEnumerable<T> GetAll<T>() where T : class => Container.GetAll<T>();
    }
}
