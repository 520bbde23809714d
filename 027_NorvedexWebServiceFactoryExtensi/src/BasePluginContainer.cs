/*
 * Keeps one instance per public, concrete class assignable to TAutoLoadedType, keyed by the type's
 * full name. The constructor fills it from AssemblyLoader.FindAssemblies and then adds types from
 * any assembly loaded into the AppDomain afterwards. Register can add or overwrite entries by
 * hand. Get looks up one key, and GetAll filters all stored values by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Norvedex.WebServiceFactory.Interfaces;

namespace Norvedex.WebServiceFactory.Extensions.Core
{
    public class BasePluginContainer<TAutoLoadedType> where TAutoLoadedType : class
    {
        /// <summary>
        /// Keys are Type.FullName, so a later instance or registration under the same name replaces
        /// the earlier one.
        /// </summary>
        private readonly Dictionary<string, object> _container = new Dictionary<string, object>();

        public BasePluginContainer()
        {
            // Scanning runs before the event is subscribed, so assemblies loaded by FindAssemblies
            // during this scan are not processed a second time by the handler.
            InitializeContainer();
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
        }

        private void InitializeContainer()
        {
            try
            {
                var autoLoadedTypes = AssemblyLoader.FindAssemblies()
                    .SelectMany(a => a.DefinedTypes)
                    .Where(IsOfType)
                    .ToList();
                if (!autoLoadedTypes.Any()) return;
                foreach (var type in autoLoadedTypes)
                {
                    if (type == null) continue;
                    try
                    {
                        // This needs a public parameterless constructor; a failure skips only this
                        // type.
                        if (type.FullName != null) _container[type.FullName] = Activator.CreateInstance(type);
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // If the lookup itself throws, for example because GetService finds no
                            // provider, the error falls through to the console.
                            PluginContainer.GetService<Norvedex.WebServiceFactory.Interfaces.IServiceProvider>()?.Logger?.Error(ex.GetType(), ex, type.FullName);
                        }
                        catch
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Runs for every assembly loaded afterwards; exceptions here are written to the console.
        /// </summary>
        private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            try
            {
                var autoLoadedTypes = args.LoadedAssembly.DefinedTypes
                    .Where(IsOfType)
                    .ToList();
                if (!autoLoadedTypes.Any()) return;
                foreach (var type in autoLoadedTypes)
                {
                    if (type == null) continue;
                    // Unlike the startup scan, a constructor failure here aborts the remaining
                    // types of this assembly.
                    if (type.FullName != null) _container[type.FullName] = Activator.CreateInstance(type);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns null when the key is missing or when the stored value is not a TWantedType.
        /// </summary>
        public TWantedType Get<TWantedType>(string implementationType) where TWantedType : class =>
            _container.TryGetValue(implementationType, out var value) ? value as TWantedType : null;

        public IEnumerable<TWantedType> GetAll<TWantedType>() where TWantedType : class =>
            _container.Values.Where(p => p is TWantedType).Cast<TWantedType>();

        public void Register(Type t, object svc)
        {
            // t must be non-null; types without a FullName, such as generic parameters, are
            // silently ignored.
            if (t.FullName != null) _container[t.FullName] = svc;
        }

        private static bool IsOfType(TypeInfo t) =>
            t.IsClass && t.IsVisible && !t.IsAbstract && typeof(TAutoLoadedType).IsAssignableFrom(t);
    }
}
