/*
 * Creates an instance of the first exported type that matches T. It searches assemblies already
 * loaded into the app domain before DLL files under the base directory. GetInstance drives the
 * search, FindType picks and constructs a type from one assembly, and IsAsignable matches through
 * generic definitions, interfaces and base types. It returns default(T) when nothing matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace Norvedex.UAS.Web.Configuration.Services
{
    public static class PluginContainer
    {
        public static T GetInstance<T>(string assemblyName, params object[] parameters)
        {
            var path = "";
            var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            path = System.AppDomain.CurrentDomain.BaseDirectory ?? Path.GetDirectoryName(entryAssembly.Location);

            // Matching is by substring, so "Plugins" also matches "MyPlugins"; the first loaded
            // match wins.
            Assembly assembly = System.AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName.Contains(assemblyName));

            Type typeAssignable = typeof(T);
            var instance = FindType<T>(assembly, typeAssignable, parameters);
            if (instance != null) return instance;

            // Searches all subdirectories for an exact file name; for example, "Plugins" looks for
            // Plugins.dll.
            var files = new DirectoryInfo(path ?? throw new InvalidOperationException("path is null")).GetFiles(assemblyName + ".dll", SearchOption.AllDirectories);
            foreach (FileInfo file in files)
            {
                try
                {
                    // Dynamic assemblies are skipped because their Location cannot be read, and a
                    // file that is already loaded is reused rather than loaded again.
                    assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => !x.IsDynamic && x.Location == file.FullName) ?? Assembly.LoadFile(file.FullName);

                    instance = FindType<T>(assembly, typeAssignable, parameters);
                    if (instance != null) return instance;
                }
                catch (Exception e)
                {
                    // A file that fails to load or construct is traced, and the search moves on to
                    // the next file.
                    System.Diagnostics.Trace.Write(e.ToString());
                }
            }

            return default;
        }

        private static T FindType<T>(Assembly assembly, Type typeAssignable, params object[] parameters)
        {
            if (assembly == null)
                return default;

            var typeInterface = assembly.ExportedTypes.FirstOrDefault(t => IsAsignable(t, typeAssignable));
            if (typeInterface == null)
                return default;

            if (!typeInterface.IsGenericType)
            {
                return !parameters.Any() ? (T)Activator.CreateInstance(typeInterface) : (T)Activator.CreateInstance(typeInterface, parameters);
            }

            // A generic match is closed with T's own type arguments; for example, if T is
            // IRepo<User>, then Repo<> becomes Repo<User>.
            var type = typeInterface.MakeGenericType(typeof(T).GenericTypeArguments);
            return !parameters.Any() ? (T)Activator.CreateInstance(type) : (T)Activator.CreateInstance(type, parameters);
        }

        private static bool IsAsignable(Type givenType, Type typeAssignable)
        {
            if (!givenType.IsGenericType && typeAssignable.IsAssignableFrom(givenType))
                return true;

            if (givenType.IsGenericType)
            {
                if (typeAssignable.IsGenericType ? givenType.GetGenericTypeDefinition() == typeAssignable.GetGenericTypeDefinition() : typeAssignable.IsAssignableFrom(givenType))
                    return true;
            }

            var interfaceTypes = givenType.GetInterfaces();
            if (interfaceTypes.Any(it => it.IsGenericType && (typeAssignable.IsGenericType ? it.GetGenericTypeDefinition() == typeAssignable.GetGenericTypeDefinition() : typeAssignable.IsAssignableFrom(givenType))))
                return true;

            var basee = givenType.BaseType;
            if (basee == null) return false;

            // Recurses up the base-type chain until a match is found or a type has no base.
            return IsAsignable(basee, typeAssignable);
        }
    }
}
