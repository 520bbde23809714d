using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API
{
    public class NorvedexFunctionalityParameters : NorvedexWrapperObject, INorvedexCollection<NorvedexFunctionalityParameter>
    {

        private MelvoDor.NorvedexFunctionalityParameters NativeNorvedexFunctionalityParameters { get { return (MelvoDor.NorvedexFunctionalityParameters)NativeObject; } }

        /// <summary>
        /// Returns the <code>NorvedexWrapperObject</code> for the corresponding index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>A <code>NorvedexFunctionalityParameter</code> object</returns>
        public NorvedexFunctionalityParameter Item(int index)
        {
            // CastIfAny is used here, unlike Cast in NorvedexDatabases.Create and Reference.
            return CastIfAny<NorvedexFunctionalityParameter>(NativeNorvedexFunctionalityParameters[index]);
        }

        /// <summary>
        /// Returns the element number of the collection
        /// </summary>
        public int Count
        {
            get
            {
                return NativeNorvedexFunctionalityParameters.Count;
            }
        }

        /// <summary>
        /// Both enumerators wrap the native enumerator, so the collection is read live rather than
        /// copied.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexFunctionalityParameter>(NativeNorvedexFunctionalityParameters.GetEnumerator());
        }

        IEnumerator<NorvedexFunctionalityParameter> IEnumerable<NorvedexFunctionalityParameter>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexFunctionalityParameter>(NativeNorvedexFunctionalityParameters.GetEnumerator());
        }
    }
}
