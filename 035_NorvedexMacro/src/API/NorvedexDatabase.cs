using Norvedex.Macro.API.Utils;
using System;
using System.Linq;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// Encapsulates the access to a logical database
    /// </summary>
    public class NorvedexDatabase : NorvedexWrapperObject
    {
        /// <summary>
        /// The native NORVEDEX object that wraps all the functionality.
        /// </summary>
        private MelvoDor.NorvedexDatabase NativeNorvedexDatabase => (MelvoDor.NorvedexDatabase)NativeObject;

        /// <summary>
        /// Name of the NorvedexDatabase
        /// </summary>
        public string Name => NativeNorvedexDatabase.Name;

        /// <summary>
        /// Gets the identifier of this database.
        /// </summary>
        public NorvedexId Id => NorvedexId.Create(NativeNorvedexDatabase.ObjectID);

        /// <summary>
        /// Is this database a system database?
        /// </summary>
        public bool IsSystem => NativeNorvedexDatabase.IsSystem == 1;

        /// <summary>
        /// The base file name is the name of the physical database.
        /// </summary>
        public string BaseFileName => NativeNorvedexDatabase.BaseFileName;

        /// <summary>
        /// Semaphore used for repair and recover.
        /// </summary>
        public string SemaphoreFileName => NativeNorvedexDatabase.SemaphoreFileName;

        /// <summary>
        /// The path of the physical files: everything except the basefile name.
        /// </summary>
        public string Path => NativeNorvedexDatabase.Path;

        /// <summary>
        /// The home directory or the working sub directory if the database is baseName.<rootname>
        /// </summary>
        public string WorkingDirectory => NativeNorvedexDatabase.WorkingDirectory;

        /// <summary>
        /// Current state of the working database
        /// </summary>
        public int StateNumber => NativeNorvedexDatabase.StateNumber;

        /// <summary>
        /// Size of the overall database.
        /// </summary>
        public int DiskSize => NativeNorvedexDatabase.DiskSize;

        /// <summary>
        /// Gets the format of the database.
        /// </summary>
        public string Format => NativeNorvedexDatabase.format;

        /// <summary>
        /// Does the physical database contains at least one pseudo state ?
        /// </summary>
        public bool HasTransaction => NativeNorvedexDatabase.HasTransaction == 1;

        /// <summary>
        /// Gets the creation date of the database.
        /// </summary>
        public DateTime CreationDate => NativeNorvedexDatabase.CreationDate;

        /// <summary>
        /// Gets the date of the last recorded transaction, or 1900-01-01 if there is none or the API cannot return it.
        /// </summary>
        public DateTime LastFlushDateTime => NativeNorvedexDatabase.LastFlushDate;

        /// <summary>
        /// Gets or sets the current language.
        /// </summary>
        public NorvedexLanguage Language
        {
            // The native getter is a method call, so each read asks the COM object again and wraps
            // whatever it returns; the wrapper is not cached.
            get => CastIfAny<NorvedexLanguage>(NativeNorvedexDatabase.Language());
            // Setting goes through the same native ChangeLanguage call as the ChangeLanguage
            // method below, so both paths have identical effects.
            set => NativeNorvedexDatabase.ChangeLanguage(value?.NativeObject);
        }

        /// <summary>
        /// Decrements the reference count of the object. It calls Release() function of IUnknow COM interface.
        /// </summary>
        public void UnReference()
        {
            // After this call the native reference count is lower, so this wrapper should not be
            // used again unless the object is still referenced elsewhere.
            NativeNorvedexDatabase.Unreference();
        }

        /// <summary>
        /// Opens the database and returns its root.
        /// </summary>
        public NorvedexRoot Open()
        {
            // The root is wrapped through CastIfAny, so the caller receives whatever wrapper that
            // helper yields for the native result, including when nothing is returned.
            return CastIfAny<NorvedexRoot>(NativeNorvedexDatabase.Open());
        }

        /// <summary>
        /// Erases and closes the database.
        /// </summary>
        /// <param name="options"></param>
        public void Destroy(string options)
        {
            // The options string is passed through unchanged, including null; its meaning is
            // defined by the native Destroy method.
            NativeNorvedexDatabase.Destroy(options);
        }

        /// <summary>
        /// The semantics of this method depends on the format under which the file is read.
        /// If the format is an import format logical save and logical forms should be consistent: 
        /// logical save would be performed as a series of specialized imports followed with a 
        /// hierarchical save. 
        /// If the format is the native reference format, then logical save and logical forms 
        /// should be totally different: a logical save is performed as a series of standard 
        /// imports followed with a hierarchical save. If the format is a dump file format, in 
        /// which case dump and logical save are indeed the same operations , then any errors 
        /// encountered will be directly reported to the reject file operation where 
        /// the inverse import/export will be performed to diagnostic the errors. 
        /// Using the same operation for dumping or for logically saving a core file should be 
        /// preferred wherever possible.
        /// </summary>
        /// <param name="outputFileName">an optional absolute or relative path to the file to be produced. 
        /// When omitted, the operation is aborted.</param>
        /// <param name="options">any of the following, separated by ",": 
        /// "Format" Specifies the format which is to be either one of the standard import/export 
        /// format tags, or the identifier of a format specification. When omitted, a call to the 
        /// override of GetPreference() returns the preference that was set by any call to 
        /// SetPreference(L"Format") or, in the absence of any call, the default format. 
        /// This default can be set with the $XDBFMT User Profile Option. Format tags for the 
        /// application are those that can be passed to NorvedexEnvironment.SetPreference as well 
        /// as "XDB", and "XIF" to save the effective structure as a core file. Alternately, the 
        /// word "same" can be passed to indicate that the reference format of the database 
        /// should be used if the method is saving to the main backup directory, or that the 
        /// original format of the key file should be used if the method is saving to any other 
        /// directory.
        /// </param>
        public void LogicalSave(string outputFileName, string options)
        {
            // Both arguments are forwarded as they are; a null or empty output file name is left
            // to the native side to handle.
            NativeNorvedexDatabase.LogicalSave(outputFileName, options);
        }

        /// <summary>
        /// Resets the transaction history of the database.
        /// </summary>
        /// <param name="fromDate">The date from which the transactions are deleted.
        /// </param>
        /// <param name="options"></param>
        public void HistoryReset(DateTime fromDate, string options = null)
        {
            // A null options value is forwarded as null rather than an empty string, because the
            // default parameter value is null.
            NativeNorvedexDatabase.HistoryReset(fromDate, options);
        }

        /// <summary>
        /// Operation logging manager.
        /// </summary>
        public NorvedexDatabaseLog Log => CastIfAny<NorvedexDatabaseLog>(NativeNorvedexDatabase.Log());

        /// <summary>
        /// Resets the database core file to its initial status. This constitute a cleanup of 
        /// complementary disk files as well. This operation shrinks the database as well. 
        /// The reset of the core file, precedes a phase during which transactions are replayed 
        /// from the transaction file. This operation allows to bypass any error that may have 
        /// occurred during the last update procedure.
        /// If On and if the transaction file has not been flagged as in error, then the database is 
        /// reset from the state in transaction file that superset the current state in the core file.
        /// </summary>
        public void Reset()
        {
            // This takes no options and cannot be scoped; the whole core file is reset.
            NativeNorvedexDatabase.Reset();
        }

        /// <summary>
        /// Updates the language of the environment and all objects owned by root
        /// </summary>
        /// <param name="language"></param>
        public void ChangeLanguage(NorvedexLanguage language)
        {
            // This is the same native call as the Language setter, kept as an explicit method for
            // callers that prefer one.
            NativeNorvedexDatabase.ChangeLanguage(language?.NativeObject);
        }

        /// <summary>
        /// The LockPurge operation removes from the physical file all the data not needed by a process 
        /// with read-only access. This can be used to lock a core so that it can be freely distributed 
        /// and accessed while restricting any attempt at writing to it. Because it restricts access to 
        /// the original formulas, the "Lock" mode is also a way of distributing a value-added application 
        /// without disclosing the underlying business logic to the licensee.
        /// </summary>
        /// <param name="options">Comma Separated Options </param>
        public void LockPurge(string options)
        {
            // The options string is forwarded verbatim as a comma-separated list.
            NativeNorvedexDatabase.LockPurge(options);
        }

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="propertyId"></param>
        /// <returns></returns>
        public string GetPropertyValue(NorvedexId propertyId)
        {
            // A null id passes null to GetProp through the null-conditional operator instead of
            // throwing here.
            return NativeNorvedexDatabase.GetProp(propertyId?.Value);
        }

        /// <summary>
        /// Imports an external format database into the active one.
        /// </summary>
        /// <param name="importFilename"></param>
        /// <param name="rejectFilename"></param>
        /// <param name="options"></param>
        public int Import(string importFilename, string rejectFilename, string options = null)
        {
            // The native integer result is returned untouched; this wrapper gives its value no
            // meaning.
            return NativeNorvedexDatabase.Import(importFilename, rejectFilename, options);
        }

        /// <summary>
        /// Retrieves the access control for the database.
        /// </summary>
        /// <param name="user">User instance or null for the current user.</param>
        public string UserAccess(NorvedexUser user)
        {
            // The native object behind the user wrapper is passed to the native call, and null
            // stands for the current user as stated above.
            return NativeNorvedexDatabase.UserAccess(user?.NativeObject);
        }

        
       


        /// <summary>
        /// Gets the size of the data partition according to active user options _Meta and Include.
        /// </summary>
        public int UsedSize => NativeNorvedexDatabase[1];

        /// <summary>
        /// Gets the start state of the database.
        /// </summary>
        public string StartState
        {
            // The property name is converted to an id on every read, and the value comes back as a
            // raw string.
            get
            {
                // The "GetStartState" key is looked up through GetPropertyValue, so a null result
                // from the native side is passed through.
                return GetPropertyValue((NorvedexId)"GetStartState");
            }
        }


        /// <summary>
        /// Gets the storage type string through the generic property lookup under the "StorageType"
        /// key.
        /// </summary>
        public string StorageType
        {
            get
            {
                // This performs a fresh native lookup on each access, with no caching.
                return GetPropertyValue((NorvedexId)"StorageType");
            }
        }


        /// <summary>
        /// Gets the environment identifier that the native side exposes under the "EnvHexaIdAbs"
        /// property key.
        /// </summary>
        public string EnvironmentIdentifier
        {
            get
            {
                // The value is returned exactly as the native string; no parsing or formatting
                // happens here.
                return GetPropertyValue((NorvedexId)"EnvHexaIdAbs");
            }
        }

        /// <summary>
        /// Opens the database using the given mode string and returns its root, wrapped the same
        /// way as in Open.
        /// </summary>
        public NorvedexRoot OpenEx(string openMode)
        {
            // The openMode value is forwarded unchanged to the native OpenEx call.
            return CastIfAny<NorvedexRoot>(NativeNorvedexDatabase.OpenEx(openMode));
        }

        /// <summary>
        /// This calls through NativeObject directly instead of the typed native wrapper, and it is
        /// true only when the native result is exactly 1.
        /// </summary>
        public bool IsMicroTransaction => (NativeObject.CheckMicroTran() == 1);
      

    }
}
