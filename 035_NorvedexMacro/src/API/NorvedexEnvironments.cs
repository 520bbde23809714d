using Norvedex.Macro.API.Utils;
using System.Collections;
using System.Collections.Generic;

namespace Norvedex.Macro.API
{
    /// <summary>
    /// The wrapper class for a NORVEDEX Environment.
    /// </summary>
    public class NorvedexEnvironment : NorvedexWrapperObject
    {
        /// <summary>
        /// The native NORVEDEX object that wraps all the functionality.
        /// </summary>
        private MelvoDor.NorvedexEnvironment NativeNorvedexEnvironment => (MelvoDor.NorvedexEnvironment)NativeObject;

        /// <summary>
        /// Name of the Environment.
        /// </summary>
        public string Name => NativeNorvedexEnvironment.Name;

        /// <summary>
        /// Full Path of the Environment.
        /// </summary>
        public string Path => NativeNorvedexEnvironment.Path;

        /// <summary>
        /// UserPath of the Environment.
        /// </summary>
        public string UserPath => NativeNorvedexEnvironment.UserPath;

        /// <summary>
        /// Allows to specify the administrator account name to manage repositories without specifying a password.
        /// </summary>
        public string CurrentAdministrator
        {
            // The getter and setter both delegate straight to the native property; nothing is
            // stored in this wrapper.
            get => NativeNorvedexEnvironment.CurrentAdministrator;
            // Setting this lets later repository management run without a password, as described
            // above.
            set => NativeNorvedexEnvironment.CurrentAdministrator = value;
        }

        /// <summary>
        /// Gets or Sets the current language of the Environment.
        /// </summary>
        public NorvedexLanguage CurrentLanguage
        {
            // Each read wraps the current native language again, so two reads can give different
            // wrapper instances.
            get => CastIfAny<NorvedexLanguage>(NativeNorvedexEnvironment.CurrentLanguage);
            // The native object behind the wrapper is assigned to the native property.
            set => NativeNorvedexEnvironment.CurrentLanguage = value?.NativeObject;
        }

        /// <summary>
        /// Allows to specify the administrator password to manage repositories without specifying a password.
        /// </summary>
        public string CurrentPassword
        {
            // This property is write-only, so a password once set cannot be read back through this
            // wrapper.
            set => NativeNorvedexEnvironment.CurrentPassword = value;
        }

        /// <summary>
        /// Decrements the reference count of the object. It calls Release() function of IUnknow COM interface.
        /// </summary>
        public void UnReference()
        {
            // After releasing the native reference, this wrapper should not be used further.
            NativeNorvedexEnvironment.Unreference();
        }

        /// <summary>
        /// Compiles all the repository.
        /// </summary>
        /// <param name="languageId">May be one of the following:
        /// * A null id, in which case the operation will use the current language preference for all types; or
        /// *  An INfLanguage if it was passed as an explicit parameter (eg by SetPreference(L"Language")) and is associated with this environment.</param>
        /// <param name="options">a string containing the required options:
        /// *  'expression' to compile only database level expressions;
        /// *  'presentation' to compile language dependant presentation types;
        /// *  'type' to compile a specific information;
        /// *  'category' to compile a specific type category.</param>
        public void Compile(NorvedexId languageId, string options = null)
        {
            // A null languageId passes null to the native side, which selects the current language
            // preference.
            NativeNorvedexEnvironment.Compile(languageId?.Value,options);
        }

        /// <summary>
        /// Returns the language in which the compilation has been performed.
        /// </summary>
        public NorvedexLanguage CompilationLanguage => CastIfAny<NorvedexLanguage>(NativeNorvedexEnvironment.CompilationLanguage());

        /// <summary>
        /// True if the repository is fully compiled, false if not.
        /// </summary>
        public bool IsCompiled => NativeNorvedexEnvironment.IsCompiled() == 1;

        /// <summary>
        /// Returns whether or not this Environment is accessible by the current user.
        /// </summary>
        public bool IsAccessible => NativeNorvedexEnvironment.IsAccessible == 1;

        /// <summary>
        /// Gets the list of available and unavailable functionalities for this environment.
        /// </summary>
        public NorvedexFunctionalities Functionalities => CastIfAny<NorvedexFunctionalities>(NativeNorvedexEnvironment.Functionalities());

        /// <summary>
        /// Gets the list of databases for this environment.
        /// </summary>
        public NorvedexDatabases Databases => CastIfAny<NorvedexDatabases>(NativeNorvedexEnvironment.Databases());

        /// <summary>
        /// Gets the list of users for this environment.
        /// </summary>
        public NorvedexUsers Users => CastIfAny<NorvedexUsers>(NativeNorvedexEnvironment.Users());

        /// <summary>
        /// This property is used to get a list of Transactions in repository.
        /// </summary>
        public NorvedexTransactions Transactions => CastIfAny<NorvedexTransactions>(NativeNorvedexEnvironment.Transactions());

        /// <summary>
        /// Gets the list of available and defined languages for this environment.
        /// </summary>
        public NorvedexLanguages Languages => CastIfAny<NorvedexLanguages>(NativeNorvedexEnvironment.Languages());

        /// <summary>
        /// Gets the list of available profile sections for this environment.
        /// </summary>
        public NorvedexProfiles Profiles => CastIfAny<NorvedexProfiles>(NativeNorvedexEnvironment.Profiles());

        /// <summary>
        /// Prompts for login, password, and database to use if Norvedex is in Multi-User mode and identification is needed.
        /// </summary>
        public void PromptIdentificationDialog()
        {
            // This can show a dialog, so it should only be called where user interaction is
            // possible.
            NativeNorvedexEnvironment.IdentificationQuery();
        }

        /// <summary>
        /// Executes the graph to reassemble user core files.
        /// </summary>
        /// <param name="options">an optional string containing one or several of the following, separated by commas:
        /// *  'Compile: whether to recompile the user Environment.
        /// *  'RecomputeOn': whether to recompute the database. This parameter is not useful if
        /// $INITRECOMPUTE keyword is specified in the NorvedexLoader. 'Off'': Does not execute
        /// databases' computations. 'On': executes databases' computations.
        /// *  'SkipCmpTyp: keeps presentation untouched.
        /// Returns: 0 if the user core graph has been successfully executed.</param>
        public int UserGraphCompile(string options = "")
        {
            // The result is returned without checking it; 0 means success, as documented above.
            int executed = NativeNorvedexEnvironment.UserGraphCompile(options);

            // Callers must inspect the return value themselves, because failure does not throw
            // here.
            return executed;
        }

        /// <summary>
        /// Returns if the environment has issued an identification query during its last Logon
        /// operation. Returns zero if identification is not needed but there are several users and the
        /// database has not been selected. Otherwise returns a nonzero value.
        /// </summary>
        public bool IsIdentificationAvailable => NativeNorvedexEnvironment.IsIdentificationAvailable == 1;

        /// <summary>
        /// Passes the attribute's native object to GetProp, as the id overload below passes its Value.
        /// </summary>
        public string GetPropertyValue(NorvedexAttribute property)
        {
            // The native side is responsible for interpreting the attribute object.
            return NativeNorvedexEnvironment.GetProp(NativeObjectOf(property));
        }

        /// <summary>
        /// Reads a property by id; a null id is sent to the native side as null.
        /// </summary>
        public string GetPropertyValue(NorvedexId propertyId)
        {
            // The native value is returned as a string, with no conversion.
            return NativeNorvedexEnvironment.GetProp(propertyId?.Value);
        }

        /// <summary>
        /// Contains the url to Web service to use to access the site.
        /// </summary>
        public NorvedexSite Site => CastIfAny<NorvedexSite>(NativeNorvedexEnvironment.Site);
    }

    /// <summary>
    /// Container class for NorvedexEnvironments.
    /// </summary>
    public class NorvedexEnvironments : NorvedexWrapperObject, INorvedexCollection<NorvedexEnvironment>
    {
        /// <summary>
        /// Typed view of the native collection; the cast throws if NativeObject has another type.
        /// </summary>
        private MelvoDor.NorvedexEnvironments NativeNorvedexEnvironments => (MelvoDor.NorvedexEnvironments)NativeObject;

        /// <summary>
        /// Returns a specific NorvedexEnvironment in this collection);
        /// </summary>
        /// <param name="index">Zero based index.</param>
        /// <returns></returns>
        public NorvedexEnvironment Item(int index)
        {
            // The index is forwarded unchanged and is zero-based, so the native indexer decides
            // what happens when it is out of range.
            return CastIfAny<NorvedexEnvironment>(NativeNorvedexEnvironments[index]);
        }

        /// <summary>
        /// Number of environments in this collection.
        /// </summary>
        public int Count => NativeNorvedexEnvironments.Count;

        /// <summary>
        /// Look for an Environment window at the specified path, otherwise reference it
        /// </summary>
        /// <param name="path">The specified path.</param>
        /// <returns></returns>
        public NorvedexEnvironment Reference(string path)
        {
            // Passes the path unchanged to the native Reference call.
            return CastIfAny<NorvedexEnvironment>(NativeNorvedexEnvironments.Reference(path));
        }

        /// <summary>
        /// Creates a new environment without opening a window.
        /// </summary>
        /// <param name="path">The path where the environment should be created.</param>
        /// <param name="options">:
        /// "/PZE" If set, do not include the xeo file in the exported file.
        /// "/Language" Any specific options for language, one of:
        /// "/GEN" Generate only the minimal set of footprints.
        /// "/EN" Generate only an English repository.
        /// "/all" Generate all available languages footprints.
        /// "/specific" Any specific comma-separated template id. 
        /// "/macrolib" Any specific template id that must contain the macro-library.
        /// "/connectionstring" An ODBC connection string.</param>
        public NorvedexEnvironment Create(string path,string options)
        {
            // Both path and options are forwarded verbatim to the native Create call.
            return CastIfAny<NorvedexEnvironment>(NativeNorvedexEnvironments.Create(path,options));
        }

        #region IEnumerable

        /// <summary>
        /// Each call starts a fresh native enumerator, so separate enumerations do not share
        /// position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexEnvironment>(NativeNorvedexEnvironments.GetEnumerator());
        }
        /// <summary>
        /// The generic form builds the same enumerator as the non-generic one, which keeps both in
        /// step.
        /// </summary>
        IEnumerator<NorvedexEnvironment> IEnumerable<NorvedexEnvironment>.GetEnumerator()
        {
            return new NativeCollectionEnumerator<NorvedexEnvironment>(NativeNorvedexEnvironments.GetEnumerator());
        }

        #endregion

    }
}
