/*
 * Wraps the host's current environment. Each read of Toolkit or Site and each GetMacro call builds
 * a new wrapper, while EnvironmentPath and user options pass through as plain strings.
 */
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public interface INorvedexCurrentEnvironment : INorvedexWrapperObject
    {
        INorvedexToolkit Toolkit { get; }
        INorvedexSite Site { get; }
        INorvedexWrapperObject GetMacro(string macroId);
        string GetUserOption(string sectionName, string keyName);
    }
    internal class RealNorvedexCurrentEnvironment : RealNorvedexWrapperObject, INorvedexCurrentEnvironment
    {
        private NorvedexCurrentEnvironment RealEnvironment { get { return (NorvedexCurrentEnvironment)this.RealWrapperObject; } }

        public RealNorvedexCurrentEnvironment(NorvedexCurrentEnvironment realEnvironment) : base(realEnvironment)
        {
        }

        public INorvedexToolkit Toolkit
        {
            get
            {
                // A new wrapper is built on each read, so two reads of Toolkit, or of Site, never
                // return the same instance.
                return new RealToolkit(this.RealEnvironment.Toolkit);
            }
        }

        public INorvedexSite Site
        {
            get
            {
                return new RealNorvedexSite(this.RealEnvironment.Site);
            }
        }

        /// <summary>
        /// Defined on the class only, so callers holding INorvedexCurrentEnvironment must cast to reach
        /// it.
        /// </summary>
        public string EnvironmentPath
        {
            get
            {
                return this.RealEnvironment.EnvironmentPath;
            }
        }

        public INorvedexWrapperObject GetMacro(string macroId)
        {
            // The macro comes back as a plain RealNorvedexWrapperObject with no typed members of
            // its own.
            return new RealNorvedexWrapperObject(this.RealEnvironment.GetMacro(macroId));
        }

        public string GetUserOption(string sectionName, string keyName)
        {
            // Both key names go to the native call unchanged, and its string result is returned as
            // it is.
            return this.RealEnvironment.GetUserOption(sectionName, keyName);
        }
    }
}
