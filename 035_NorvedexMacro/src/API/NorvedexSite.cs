
/*
 * Wraps a native site object for macro code, exposing its user and company names, folder and file
 * paths, host and process details, and sub-objects as read-only members. Every member is
 * expression-bodied, so each access calls the native object again and nothing is cached.
 * Sub-objects come back through the base class's CastIfAny, typed as the wrapper class named at
 * each call.
 */
namespace Norvedex.Macro.API
{
    public class NorvedexSite: NorvedexWrapperObject
    {
        /// <summary>
        /// Throws an invalid cast if NativeObject is not a NorvedexSite.
        /// </summary>
        MelvoDor.NorvedexSite NativeNorvedexSite => (MelvoDor.NorvedexSite)NativeObject;

        /// <summary>
        /// Every member from here through IsAvailable reads through the cast property above, so
        /// each of them fails the same way when the native object is of another type.
        /// </summary>
        public string UserName => NativeNorvedexSite.Name();

        public string CompanyName => NativeNorvedexSite.CompanyName();

        public string Path => NativeNorvedexSite.Path();

        public string InstallationPath => NativeNorvedexSite.InstallationPath();

        public string ExeFilePath => NativeNorvedexSite.ExeFilePath();

        public string ConfigurationPath => NativeNorvedexSite.ConfigurationPath();

        public string StandardPath => NativeNorvedexSite.StandardPath();

        public string UserPath => NativeNorvedexSite.UserPath();

        public string LocalApplicationDataPath => NativeNorvedexSite.LocalApplicationDataPath();

        public string ProfileFileName => NativeNorvedexSite.ProfileFileName();

        public string WorkStationConfigurationFileName => NativeNorvedexSite.WorkStationConfigurationFileName();

        /// <summary>
        /// The native sub-object is passed to CastIfAny with the wrapper type this property
        /// returns.
        /// </summary>
        public NorvedexEnvironments Environments => CastIfAny<NorvedexEnvironments>(NativeNorvedexSite.Environments());

        public NorvedexFunctionalities Functionalities => CastIfAny<NorvedexFunctionalities>(NativeNorvedexSite.Functionalities());

        public NorvedexLanguage Language => CastIfAny<NorvedexLanguage>(NativeNorvedexSite.Language());

        public NorvedexVersionInformation VersionInformation => CastIfAny<NorvedexVersionInformation>(NativeNorvedexSite.VersionInformation());

        public NorvedexToolkit Toolkit => CastIfAny<NorvedexToolkit>(NativeNorvedexSite.Toolkit());

        public string HostComputerName => NativeNorvedexSite.ComputerName();

        public string HostComputerId => NativeNorvedexSite.ComputerID();

        public string ProcessId => NativeNorvedexSite.ProcessID();

        public string GetProductName(int productNumber) => NativeNorvedexSite.ProductName(productNumber);

        /// <summary>
        /// Only a native result of exactly 1 gives true; 0, -1 or any other value gives false.
        /// </summary>
        public bool IsAvailable(object component) => NativeNorvedexSite.IsAvailable(component) == 1;

        /// <summary>
        /// From here to the end, calls go to NativeObject directly and not through the cast
        /// property, so these members skip that cast.
        /// </summary>
        public NorvedexWrapperObject RunningObjects => CastIfAny<NorvedexWrapperObject>(NativeObject.RunningObjects());

        public NorvedexWrapperObject Debug => CastIfAny<NorvedexWrapperObject>(NativeObject.DEBUG());

        public NorvedexWrapperObject Net => CastIfAny<NorvedexWrapperObject>(NativeObject.Net());

        public bool JScriptMode => NativeObject.JScriptMode;

        public NorvedexProducts Products => CastIfAny<NorvedexProducts>(NativeObject.Products());

        public string SystemInformation => NativeObject.SystemInformations();

        /// <summary>
        /// Unlike the members above, this is a method, and the native result is converted to int by
        /// an explicit cast.
        /// </summary>
        public int ThreadDispatchNorvedexIdMode() => (int)NativeObject.ThreadDispatchNorvedexIdMode();
    }
}
