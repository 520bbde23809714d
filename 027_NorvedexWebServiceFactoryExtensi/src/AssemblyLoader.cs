/*
 * Finds the application's Norvedex assemblies. It scans the base directory, or its bin folder when
 * running under ASP.NET hosting, for Norvedex*.dll files. It then starts from the matching
 * non-dynamic assemblies already loaded in the AppDomain and loads each file whose name is not yet
 * among them. GetTypes flattens those assemblies into every defined type assignable to T.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Hosting;

namespace Norvedex.WebServiceFactory.Extensions.Core
{
    public static class AssemblyLoader
    {
        public static IEnumerable<Assembly> FindAssemblies()
        {
            var runtimePath = AppDomain.CurrentDomain.BaseDirectory;
            // Under ASP.NET hosting the base directory is the site root, so the DLLs are looked up
            // in its bin subfolder.
            if (HostingEnvironment.IsHosted)
                runtimePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
            // Subdirectories are searched too.
            var norvedexFiles = new DirectoryInfo(runtimePath).GetFiles("Norvedex*.dll", SearchOption.AllDirectories)
                .Select(file => new { file.FullName, Name = Path.GetFileName(file.FullName) }).ToList();

            // With no matching files on disk, even already loaded Norvedex assemblies are not
            // returned.
            if (!norvedexFiles.Any()) return Enumerable.Empty<Assembly>();

            // Dynamic assemblies are excluded because their Location cannot be read.
            var list = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsDynamic && x.FullName.StartsWith("Norvedex", StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (var dll in norvedexFiles)
                if (!list.Any(x =>
                    {
                        var fileName = Path.GetFileName(x.Location);
                        return fileName != null && fileName.Equals(dll.Name);
                    }))
                    list.Add(LoadAssembly(dll.FullName));
            return list;
        }

        public static Assembly LoadAssembly(string arg) => Assembly.LoadFrom(arg);

        /// <summary>
        /// Interfaces, abstract types and T itself pass this filter too.
        /// </summary>
        public static IEnumerable<Type> GetTypes<T>() =>
            FindAssemblies().SelectMany(t => t.DefinedTypes.Where(x => typeof(T).IsAssignableFrom(x)));
    }
}
