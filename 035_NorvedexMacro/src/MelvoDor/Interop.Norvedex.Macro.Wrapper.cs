#pragma warning disable CS1591

namespace MelvoDor
{
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with TypeIdentifier makes this an embedded interop type matched by GUID, so the
    /// GUID must equal the COM interface's IID. With no InterfaceType attribute it is treated as
    /// dual, so calls use vtable slots in declaration order; reordering, inserting or removing
    /// members would call the wrong slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7CB6D926-8038-4A93-BDD0-212CAB8FE01F")]
    public interface NorvedexCollection2 : NorvedexItem2, System.Collections.IEnumerable {
        
        /// <summary>
        /// Dispatch ID 0 makes this the default member, and IndexerName exposes the accessor as
        /// get_Item2 instead of get_Item. Index is an optional VARIANT.
        /// </summary>
        [DispIdAttribute(0)]
        [System.Runtime.CompilerServices.IndexerNameAttribute("Item2")]
        NorvedexObject2 this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object Index] {
            [DispId(0)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Each read of Count is a separate COM call; cache it in a loop only if the collection
        /// cannot change meanwhile.
        /// </summary>
        [DispIdAttribute(65545)]
        int Count {
            [DispId(65545)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Dispatch ID -4 is the standard new-enumerator member; the custom marshaler wraps the
        /// IEnumVARIANT the COM object returns as an IEnumerator, which lets foreach walk the
        /// collection through the IEnumerable base.
        /// </summary>
        [DispIdAttribute(-4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// SpecialName marks this as the accessor of a COM property that takes arguments, which C#
        /// cannot declare as a property, so it is called as a method; the result is another
        /// NorvedexCollection2.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(65546)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexCollection2 get_GetType2([In, Optional, MarshalAs(UnmanagedType.Struct)] object TypeID);
        
        /// <summary>
        /// ObjectID is required and PropID optional; both travel as VARIANTs, so the managed side
        /// accepts any boxable value and performs no type check.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(65550)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexObject2 get_Add2([In, MarshalAs(UnmanagedType.Struct)] object ObjectID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object PropID);
        
        /// <summary>
        /// All six arguments are optional VARIANTs; an omitted one reaches the COM object as a
        /// missing-argument marker rather than a value, so trailing arguments can be left out.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(65553)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexObject2 get_Create2([In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter1, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter2, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter3, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter4, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter5, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Parameter6);
        
        /// <summary>
        /// An ordinary method with no return value, taking one required VARIANT.
        /// </summary>
        [DispIdAttribute(65569)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Insert([In, MarshalAs(UnmanagedType.Struct)] object toInsert);
        
        /// <summary>
        /// Returns a NorvedexAdviseToken for the given target; this interface declares no member
        /// that takes the token back.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(65600)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexAdviseToken get_AdviseRegister([In, MarshalAs(UnmanagedType.Interface)] NorvedexAdviseTarget Target);
    }
    
    /// <summary>
    /// Same embedded-type rules as the collection: the GUID must match the COM IID, and slot order
    /// follows member order, so members must stay in place.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("33D6C7C0-7D1B-450E-B8A4-8A8611D5B40F")]
    public interface NorvedexCurrentEnvironment {
        
        /// <summary>
        /// The VARIANT arrives boxed in object, so the caller must unbox or convert it to whatever
        /// type the COM side stores.
        /// </summary>
        [DispIdAttribute(1)]
        object GetCurrentLanguageID {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(2)]
        string GetCurrentLanguageName {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// The macro name is sent as a BSTR and the result is a raw IDispatch in object, so its
        /// members can only be reached late-bound, for example through dynamic.
        /// </summary>
        [DispIdAttribute(3)]
        [System.Runtime.CompilerServices.IndexerNameAttribute("GetMacro")]
        object this[[In, MarshalAs(UnmanagedType.BStr)] string MacroName] {
            [DispId(3)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// Password is an optional BSTR; the result is the same NorvedexRoot type that get_OpenBase
        /// returns.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexRoot get_GetRoot([In, Optional, MarshalAs(UnmanagedType.BStr)] string Password);
        
        /// <summary>
        /// The path getters differ only in dispatch ID, so the ID, not the property name, decides
        /// which path the server reports.
        /// </summary>
        [DispIdAttribute(13)]
        string UserPath {
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(14)]
        string WorkingPath {
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(15)]
        string Path {
            [DispId(15)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Four members return NorvedexLanguage: this one, GetDatabaseLanguage, GetSystemLanguage
        /// and CompilationLanguage; each is a separate COM call.
        /// </summary>
        [DispIdAttribute(16)]
        NorvedexLanguage GetCurrentLanguage {
            [DispId(16)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetOpenToken([In, MarshalAs(UnmanagedType.BStr)] string Token);
        
        [DispIdAttribute(19)]
        object GetCurrentUserID {
            [DispId(19)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Declared as a method, not a property, so it is called with parentheses even though it
        /// takes no arguments.
        /// </summary>
        [DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexToolkit Toolkit();

        [DispIdAttribute(21)]
        NorvedexLanguage GetDatabaseLanguage
        {
            [DispId(21)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispIdAttribute(22)]
        NorvedexLanguage GetSystemLanguage
        {
            [DispId(22)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Returned as int rather than bool; the declaration does not say which values mean open,
        /// so interpret it as the COM server defines.
        /// </summary>
        [DispIdAttribute(23)]
        int IsSessionOpen {
            [DispId(23)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(25)]
        object GetCurrentProfileID {
            [DispId(25)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(26)]
        string EnvironmentWorkingPath {
            [DispId(26)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(27)]
        string NorvedexUserPath {
            [DispId(27)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// ShortFileName is required and Version is an optional VARIANT; the path comes back as a
        /// BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_GetNorvedexFilePath([In, MarshalAs(UnmanagedType.BStr)] string ShortFileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Version);
        
        /// <summary>
        /// Reads one value by section and key; SetUserParameter writes the same pair with a third
        /// KeyValue string.
        /// </summary>
        [DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetUserParameter([In, MarshalAs(UnmanagedType.BStr)] string SectionName, [In, MarshalAs(UnmanagedType.BStr)] string KeyName);
        
        [DispIdAttribute(30)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetUserParameter([In, MarshalAs(UnmanagedType.BStr)] string SectionName, [In, MarshalAs(UnmanagedType.BStr)] string KeyName, [In, MarshalAs(UnmanagedType.BStr)] string KeyValue);
        
        /// <summary>
        /// BaseID and ValidRoot are required VARIANTs and Options an optional BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexRoot get_OpenBase([In, MarshalAs(UnmanagedType.Struct)] object BaseID, [In, MarshalAs(UnmanagedType.Struct)] object ValidRoot, [In, Optional, MarshalAs(UnmanagedType.BStr)] string Options);
        
        [DispIdAttribute(32)]
        string EnvironmentPath {
            [DispId(32)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(33)]
        IxveRolication Site {
            [DispId(33)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// EnterBatchUpdate and LeaveBatchUpdate are unlinked here, so nothing enforces their
        /// order; wrapping the work in try/finally keeps an exception from skipping the Leave call.
        /// </summary>
        [DispIdAttribute(34)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void EnterBatchUpdate();
        
        [DispIdAttribute(35)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LeaveBatchUpdate();
        
        /// <summary>
        /// Same section-and-key shape as GetUserParameter but a distinct dispatch ID, so it reaches
        /// a different server member.
        /// </summary>
        [DispIdAttribute(36)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetUserOption([In, MarshalAs(UnmanagedType.BStr)] string SectionName, [In, MarshalAs(UnmanagedType.BStr)] string KeyName);
        
        /// <summary>
        /// DateTime marshals by default as an OLE Automation DATE, which carries no time zone, so
        /// the value's Kind is Unspecified.
        /// </summary>
        [DispIdAttribute(37)]
        System.DateTime ConnectionTime {
            [DispId(37)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        [DispIdAttribute(38)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexLanguage CompilationLanguage();
        
        /// <summary>
        /// These Is methods return int, not bool; IsAvailable takes its object ID as a VARIANT.
        /// </summary>
        [DispIdAttribute(39)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsCompiled();
        
        [DispIdAttribute(40)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsConfidentialityEnabled();
        
        [DispIdAttribute(41)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsConfidentialityActive();
        
        [DispIdAttribute(42)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsAvailable([In, MarshalAs(UnmanagedType.Struct)] object vObjectID);
        
        [DispIdAttribute(43)]
        object GetCurrentRoleID {
            [DispId(43)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Currency is sent as a VARIANT, so the managed type of the argument decides the VARIANT
        /// type the server receives.
        /// </summary>
        [DispIdAttribute(44)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCurrentCurrency([In, MarshalAs(UnmanagedType.Struct)] object Currency);
    }
}
