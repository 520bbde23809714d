namespace Norvedex.Macro.API
{
    /// <summary>
    /// Wraps the environment of the current session, as the root's CurrentEnvironment hands it out.
    /// </summary>
    public class NorvedexCurrentEnvironment : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexCurrentEnvironment NativeNorvedexCurrentEnvironment => (MelvoDor.NorvedexCurrentEnvironment)NativeObject;

        public NorvedexSite Site => CastIfAny<NorvedexSite>(NativeNorvedexCurrentEnvironment.Site);

        public NorvedexToolkit Toolkit => CastIfAny<NorvedexToolkit>(NativeNorvedexCurrentEnvironment.Toolkit());

        public string EnvironmentPath => NativeNorvedexCurrentEnvironment.EnvironmentPath;

        public NorvedexId CurrentUserId => NorvedexId.Create(NativeNorvedexCurrentEnvironment.GetCurrentUserID);

        /// <summary>
        /// Not on the interop interface, so it is reached through the dynamic native object.
        /// </summary>
        public NorvedexResources Resources => CastIfAny<NorvedexResources>(NativeObject.Resources);

        public NorvedexWrapperObject GetMacro(string macroName) => CastIfAny<NorvedexWrapperObject>(NativeNorvedexCurrentEnvironment[macroName]);

        public string GetUserOption(string sectionName, string keyName) => NativeNorvedexCurrentEnvironment.GetUserOption(sectionName, keyName);
    }
}
