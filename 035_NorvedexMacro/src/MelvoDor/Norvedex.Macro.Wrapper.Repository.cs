/*
 * Gives the repository and administration objects a typed shape for interop calls: an environment
 * leads to its functionalities, databases, users, transactions, languages and profiles; a database
 * opens to a root and exposes its log; and a functionality lists its parameters. Each plural
 * interface declared here is an enumerable with a Count and an indexer by object key, while
 * NorvedexItem2, NorvedexObject, NorvedexCollection, NorvedexCurrentEnv and IxveRolication declare
 * no members.
 */
namespace MelvoDor
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    // The interop types the wrappers and the other interop files name that the embedded interop
    // does not declare, with the members the wrappers call on them, in the interop's own forms
    // (get_X methods for parameterised properties, VARIANTs as object, or dynamic where the
    // wrappers convert the value implicitly).

    public interface NorvedexItem2
    {
    }

    public interface NorvedexItem
    {
        /// <summary>
        /// GetRoot, GetTypeID and GetSource are properties despite their verb names, so they are
        /// read without parentheses, and each yields an untyped value that the caller must cast or
        /// convert.
        /// </summary>
        object GetRoot { get; }

        object GetTypeID { get; }

        object GetSource { get; }

        /// <summary>
        /// The item's text is read through this indexer, which takes the format as its one,
        /// optional, argument.
        /// </summary>
        string this[[Optional] object format] { get; }

        object get_GetMethodID(object Name);

        /// <summary>
        /// CallMethod gives no result, while get_CallFunction returns the function's result
        /// untyped; both take the id plus up to six optional arguments, so a seventh cannot be
        /// passed.
        /// </summary>
        void CallMethod(object MetaMethodId, [Optional] object Argument1, [Optional] object Argument2, [Optional] object Argument3, [Optional] object Argument4, [Optional] object Argument5, [Optional] object Argument6);

        object get_CallFunction(object MetaFunctionId, [Optional] object Argument1, [Optional] object Argument2, [Optional] object Argument3, [Optional] object Argument4, [Optional] object Argument5, [Optional] object Argument6);
    }

    public interface NorvedexObject
    {
    }

    public interface NorvedexCollection
    {
    }

    public interface NorvedexCurrentEnv
    {
    }

    public interface IxveRolication
    {
    }

    public interface NorvedexToolkit : _NorvedexToolkit
    {
    }

    /// <summary>
    /// The members get the implicit values 0 to 3 in declaration order, so inserting or reordering
    /// them changes the number passed for each format.
    /// </summary>
    public enum NorvedexFilePictureFormat
    {
        norvedexFPFbmp,
        norvedexFPFpng,
        norvedexFPFjpg,
        norvedexFPFsvg
    }

    public interface NorvedexLanguage
    {
        string Name();

        object ObjectID { get; }

        int LocaleID();

        string NorvedexUpper(string String);

        short NorvedexStringCompare(string String1, string String2);

        string DBCSSpecificUpperGet(short Index);

        string GetProp(object PropID);
    }

    public interface NorvedexLanguages : IEnumerable
    {
        NorvedexLanguage this[object Index] { get; }

        int Count { get; }

        /// <summary>
        /// The new modifier redeclares GetEnumerator on this interface, and foreach over a
        /// NorvedexLanguages variable binds to it; the other collections below repeat the pattern.
        /// </summary>
        new IEnumerator GetEnumerator();
    }

    public interface NorvedexEnvironment
    {
        string Name { get; }

        string Path { get; }

        string UserPath { get; }

        string CurrentAdministrator { get; set; }

        object CurrentLanguage { get; set; }

        /// <summary>
        /// This property is set-only: a password can be supplied but not read back through this
        /// interface.
        /// </summary>
        string CurrentPassword { set; }

        void Unreference();

        void Compile([Optional] object LanguageID, [Optional] string Options);

        NorvedexLanguage CompilationLanguage();

        /// <summary>
        /// IsCompiled, IsAccessible and IsIdentificationAvailable return int rather than bool, so
        /// callers test them as numbers.
        /// </summary>
        int IsCompiled();

        int IsAccessible { get; }

        NorvedexFunctionalities Functionalities();

        NorvedexDatabases Databases();

        NorvedexUsers Users();

        NorvedexTransactions Transactions();

        NorvedexLanguages Languages();

        NorvedexProfiles Profiles();

        void IdentificationQuery();

        int UserGraphCompile([Optional] string Options);

        int IsIdentificationAvailable { get; }

        string GetProp(object PropID);

        object Site { get; }
    }

    public interface NorvedexEnvironments : IEnumerable
    {
        NorvedexEnvironment this[object Index] { get; }

        int Count { get; }

        NorvedexEnvironment Reference(string Path);

        NorvedexEnvironment Create(string Path, [Optional] string Options);

        new IEnumerator GetEnumerator();
    }

    public interface NorvedexFunctionality
    {
        string Name { get; }

        string Comment { get; }

        NorvedexFunctionalityParameters Parameters { get; }

        void Flush();

        string GetValue(string Section, string Key);

        void SetValue(string Section, string Key, string Value);
    }

    public interface NorvedexFunctionalities : IEnumerable
    {
        NorvedexFunctionality this[object Index] { get; }

        int Count { get; }

        new IEnumerator GetEnumerator();
    }

    public interface NorvedexFunctionalityParameter
    {
        string Name { get; }

        string InternalName { get; }

        string Type { get; }

        object Value { get; set; }

        dynamic DefaultValue { get; }

        string Section { get; }

        /// <summary>
        /// This indexer is read and written by two keys at once, a property name and a format.
        /// </summary>
        string this[string Prop, string Format] { get; set; }
    }

    public interface NorvedexFunctionalityParameters : IEnumerable
    {
        NorvedexFunctionalityParameter this[object Index] { get; }

        int Count { get; }

        new IEnumerator GetEnumerator();
    }

    public interface NorvedexDatabase
    {
        string Name { get; }

        object ObjectID { get; }

        int IsSystem { get; }

        string BaseFileName { get; }

        string SemaphoreFileName { get; }

        string Path { get; }

        string WorkingDirectory { get; }

        int StateNumber { get; }

        int DiskSize { get; }

        string format { get; }

        int HasTransaction { get; }

        DateTime CreationDate { get; }

        DateTime LastFlushDate { get; }

        NorvedexLanguage Language();

        void ChangeLanguage(object Language);

        void Unreference();

        /// <summary>
        /// Open takes no mode and OpenEx passes an open mode as a string; both return the
        /// database's root.
        /// </summary>
        NorvedexRoot Open();

        NorvedexRoot OpenEx(string OpenMode);

        void Destroy(string Options);

        void LogicalSave(string OutputFileName, string Options);

        void HistoryReset(DateTime FromDate, [Optional] string Options);

        NorvedexDatabaseLog Log();

        void Reset();

        void LockPurge(string Options);

        string GetProp(object PropID);

        int Import(string ImportFileName, string RejectFileName, [Optional] string Options);

        string UserAccess(object User);

        /// <summary>
        /// Beyond its named members, a database answers an int for an index given as an object.
        /// </summary>
        int this[object Index] { get; }
    }

    public interface NorvedexDatabases : IEnumerable
    {
        NorvedexDatabase this[object Index] { get; }

        int Count { get; }

        NorvedexDatabase Create(string Name, string Path, [Optional] string Options);

        NorvedexDatabase Reference(string FileName);

        new IEnumerator GetEnumerator();
    }

    public interface NorvedexDatabaseLog
    {
        string SecureFileName { get; }

        /// <summary>
        /// This property is readable and writable as an int, unlike the read-only file name beside
        /// it.
        /// </summary>
        int SecureActivation { get; set; }

        void Export(string OutputFileName, [Optional] string Options);

        void Reset();

        void Consolidate();
    }
}
