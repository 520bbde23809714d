/*
 * Contract for installing a package named by a source string.
 */
namespace Norvedex.Configuration
{
    public interface IInstallPackager
    {
        void InstallPackage(string packagesource);
    }
}
