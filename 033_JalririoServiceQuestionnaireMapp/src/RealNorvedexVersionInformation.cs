/*
 * Lets callers read the version name through INorvedexVersionInformation, and RealNorvedexSite
 * builds a new instance on each read.
 */
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    /// <summary>
    /// Exposes only the version name of the wrapped NorvedexVersionInformation.
    /// </summary>
    internal class RealNorvedexVersionInformation : RealNorvedexWrapperObject, INorvedexVersionInformation
    {
        /// <summary>
        /// This is cast from the base wrapper's object on every access, so it throws if the base
        /// holds another type.
        /// </summary>
        private NorvedexVersionInformation RealVersionInformation { get { return (NorvedexVersionInformation)this.RealWrapperObject; } }

        public RealNorvedexVersionInformation(NorvedexVersionInformation realVersionInformation) : base(realVersionInformation)
        {
        }

        public string Name
        {
            get
            {
                return this.RealVersionInformation.Name;
            }
        }
    }
}
