/*
 * Wraps a NorvedexSite and exposes only its version information, which comes back as a new
 * RealNorvedexVersionInformation on every read.
 */
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    internal class RealNorvedexSite : RealNorvedexWrapperObject, INorvedexSite
    {
        private NorvedexSite RealSite { get { return (NorvedexSite)this.RealWrapperObject; } }

        public RealNorvedexSite(NorvedexSite realSite) : base(realSite)
        {
        }
        public INorvedexVersionInformation VersionInformation
        {
            get
            {
                return new RealNorvedexVersionInformation(this.RealSite.VersionInformation);
            }
        }
    }
}
