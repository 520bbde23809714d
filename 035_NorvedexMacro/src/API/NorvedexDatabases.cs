using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API
{
    public class NorvedexDatabases : NorvedexWrapperObject, INorvedexCollection<NorvedexDatabase>
    {

        /// <summary>
        /// The cast throws if the native object is of another type.
        /// </summary>
        private MelvoDor.NorvedexDatabases NativeNorvedexDatabases { get { return (MelvoDor.NorvedexDatabases)NativeObject; } }


        /// <summary>
        /// Returns the <code>NorvedexWrapperObject</code> for the corresponding index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>A <code>NorvedexDatabase</code> object</returns>
        public NorvedexDatabase Item(int index)
        {
            // Item uses CastIfAny, while Create and Reference below use Cast.
            return CastIfAny<NorvedexDatabase>(NativeNorvedexDatabases[index]);
        }

        /// <summary>
        /// Returns the element number of the collection
        /// </summary>
        public int Count
        {
            get
            {
                return NativeNorvedexDatabases.Count;
            }
        }

        /// <summary>
        /// Creates a new database or to re-open a database with write access.
        /// </summary>
        /// <param name="name">The name of the database</param>
        /// <param name="path">The absolute path of the database descriptor file</param>
        /// <param name="options">Specifies the options of the database creation</param>
        public NorvedexDatabase Create(string name, string path, string options = null)
        {
            // A null options value is passed straight through to the native call.
            return Cast<NorvedexDatabase>(NativeNorvedexDatabases.Create(name, path, options));
        }

        /// <summary>
        /// Opens a database for access in reading only without having to declare it in the site information.
        /// </summary>
        /// <param name="fileName">The absolute path of the database descriptor file</param>
        public NorvedexDatabase Reference(string fileName)
        {
            return Cast<NorvedexDatabase>(NativeNorvedexDatabases.Reference(fileName));
        }

        /// <summary>
        /// Both enumerators wrap the native enumerator, so the collection is read live rather than
        /// copied.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexDatabase>(NativeNorvedexDatabases.GetEnumerator());
        }

        IEnumerator<NorvedexDatabase> IEnumerable<NorvedexDatabase>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexDatabase>(NativeNorvedexDatabases.GetEnumerator());
        }
    }
}
