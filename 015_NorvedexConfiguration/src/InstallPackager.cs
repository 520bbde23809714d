/*
 * Copies each top-level file from a named subfolder of the configured source directory into the
 * application's binary folder, overwriting existing files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web.Hosting;

namespace Norvedex.Configuration
{
    public class InstallPackager : IInstallPackager
    {
        private readonly string _packageSource;


        public InstallPackager(string packageSource)
        {
            _packageSource = packageSource;
        }

        public void InstallPackage(string packagesource)
        {
            // A null source root turns every call into a no-op.
            if (_packageSource == null)
                return;

            packagesource = Path.Combine(_packageSource,packagesource);

            // A missing package folder returns silently.
            if (!Directory.Exists(packagesource))
                return;

            // Only top-level files are copied; subfolders are ignored.
            var files = Directory.GetFiles(packagesource);

            foreach (var file in files)
            {
                var filename = Path.GetFileName(file);

              
                try
                {
                    // The target is bin in a hosted web app, otherwise the base directory.
                    File.Copy((file), Path.Combine(AppDomain.CurrentDomain.BaseDirectory,HostingEnvironment.IsHosted?"bin":string.Empty,filename), true);
                }
                catch(Exception e)
                {
                    // A failed copy is traced and the loop moves on to the next file.
                    Trace.Write(e.ToString());
                }
            }
        }
    }
}
