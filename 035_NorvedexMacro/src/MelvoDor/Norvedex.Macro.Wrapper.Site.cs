namespace MelvoDor {

    using System;

    /// <summary>
    /// Site-level queries that take no state from the caller: the string methods return names and
    /// paths, the interface methods return child objects, and two methods take an argument. They
    /// are declared as methods rather than properties, so C# callers write Name() with parentheses,
    /// while IDispatch callers reach the same members through their DispIds.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B8B9D884-9729-4C91-862D-901455EB2FDD")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexSite {
        
        /// <summary>
        /// DispId 1 is the number used when the member is invoked late-bound through IDispatch,
        /// while early-bound C# calls go through the vtable slot given by this member's position.
        /// The returned BSTR is converted to a managed string and freed by the marshaler; a null
        /// BSTR arrives as a null string, so callers should not assume a non-null result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Name();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string CompanyName();
        
        /// <summary>
        /// The DispIds in this interface do not follow declaration order (Path is 8 and sits third,
        /// UserPath is 3 and sits eighth). Each DispId must match the server's own numbering and
        /// each position must match its vtable, so keep both when editing rather than renumbering
        /// to look sequential.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Path();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string InstallationPath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ExeFilePath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ConfigurationPath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string StandardPath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string UserPath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string LocalApplicationDataPath();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ProfileFileName();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string WorkStationConfigurationFileName();
        
        /// <summary>
        /// The returned COM interface pointer is wrapped in a runtime callable wrapper for
        /// NorvedexEnvironments; a null pointer comes back as null. The wrapper holds a reference
        /// on the server object until it is collected or released with Marshal.ReleaseComObject,
        /// and the same holds for the other interface-returning members below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexEnvironments Environments();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexFunctionalities Functionalities();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexLanguage Language();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexVersionInformation VersionInformation();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexToolkit Toolkit();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ComputerName();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ComputerID();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ProcessID();
        
        /// <summary>
        /// Index is marshaled as a 32-bit integer and passed in only. The valid range and base of
        /// Index are set by the server, not by this declaration, so a value it rejects surfaces as
        /// the COMException raised from the failing call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string ProductName([System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Component is marshaled as a VARIANT whose type follows the runtime type of the argument,
        /// for example an int goes as VT_I4 and a string as VT_BSTR. The result is an int rather
        /// than bool, so the raw value returned by the server reaches the caller unchanged and any
        /// truth test is the caller's to make.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        int IsAvailable([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Component);
    }

    /// <summary>
    /// One transaction on the server, exposed mostly as read-only properties, with methods that act
    /// on it (Abort, Dispatch, Refresh, Check) and a write-only Password. It is returned by
    /// NorvedexTransactions through its indexer and Create.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("38405FFA-E2BF-4E37-90DB-F312D53850AB")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexTransaction {
        
        /// <summary>
        /// For a property the DispId is placed on both the property and its get accessor, and both
        /// carry the same value; keep them equal when changing one, because late-bound callers and
        /// the accessor must agree on the member number.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Name {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Marshaled as a VARIANT into object, so the managed type seen depends on the VARIANT type
        /// the server returns; callers should inspect the runtime type instead of casting to a
        /// fixed one.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        object ObjectID {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Returns the user linked to this transaction as a NorvedexUser wrapper, which can be
        /// passed on to that interface's members such as Profile or GetProp.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        NorvedexUser User {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(12)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        NorvedexDatabase Database {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            }
        
        /// <summary>
        /// The parameter carries OptionalAttribute, marking it optional in COM metadata; when an
        /// argument is given it is sent as a BSTR, and how an absent or null format changes the
        /// returned text is up to the server. Type and OpenMode below follow the same pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Activity([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OuputFormat);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Type([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OuputFormat);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string OpenMode([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string OuputFormat);
        
        /// <summary>
        /// No MarshalAs is given, so the COM DATE (an OLE Automation date, a double counting days)
        /// is converted to a DateTime by the default marshaling; the returned value carries no time
        /// zone information.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        System.DateTime CreationDate {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(15)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        System.DateTime LastConnectionDate {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            get;
            }
        
        /// <summary>
        /// Returns nothing, so the only sign of failure is a COMException raised when the server
        /// returns a failing HRESULT. Options is an optional BSTR passed in only; Dispatch and
        /// Refresh below share this shape.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void Abort([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Options);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void Dispatch([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Options);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void Refresh([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Options);
        
        /// <summary>
        /// Both arguments are optional BSTRs passed in only, in the order DumpFileName then
        /// Options; swapping them would send each string into the other parameter. The int result
        /// is returned as the server gives it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        int Check([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string DumpFileName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Options);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        string Code {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(13)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            }
        
        /// <summary>
        /// Takes no arguments and returns the server's int result unchanged; what the value means
        /// is defined by the server.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        int PasswordQuery();
        
        /// <summary>
        /// A read-only int property, not a bool, so the server's value is passed through without
        /// conversion.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        int IsIdentificationAvailable {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(7)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        System.DateTime LastValidationDate {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(16)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        string HostName {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(17)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        int StateNumber {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(18)]
            get;
            }
        
        /// <summary>
        /// Only a set accessor is declared, so the value can be written from C# but not read back
        /// through this interface. The string is marshaled in as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        string Password {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(19)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
            }
        
        /// <summary>
        /// GetProp takes a VARIANT property identifier and returns the property value as a BSTR, so
        /// every property comes back as text whatever its underlying type; NorvedexUser and
        /// NorvedexVersionInformation declare the same member with DispId 50.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetProp([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object PropID);
    }

    /// <summary>
    /// Collection of transactions that can be enumerated with foreach, indexed through the default
    /// member, counted, and extended with Create.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8AB8C636-8D0D-4D15-8865-F8033A338186")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexTransactions : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, the standard COM enumerator member. The custom marshaler
        /// wraps the server's IEnumVARIANT as a managed IEnumerator, so each item yielded by
        /// foreach is a plain object and must be cast to NorvedexTransaction. This declaration
        /// hides IEnumerable.GetEnumerator, so a foreach over this interface type binds to it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// DispId 0 is DISPID_VALUE, the default member, which lets late-bound callers write
        /// collection(index). Index is sent as a VARIANT whose type follows the argument's runtime
        /// type, so an int and a string of the same digits arrive at the server as different keys.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        NorvedexTransaction this[[System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index] {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            }
        
        /// <summary>
        /// Count is read from the server on each access rather than cached, so it can change
        /// between reads if the collection changes in between.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
            }
        
        /// <summary>
        /// Database and User are each sent as a VARIANT, so the argument's runtime type sets the
        /// VARIANT type the server receives. The new transaction comes back as an interface
        /// wrapper; any failure on the server side appears as a COMException, not as a null return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexTransaction Create([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Database, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object User);
    }

    /// <summary>
    /// A user on the server, with read-only Name, ObjectID, IsAdministrator and Type, plus methods
    /// returning its functionalities and profile objects and a GetProp string lookup.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A0C9CC1B-A19D-411F-9C08-D1A0A3D7DEC3")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexUser {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Name {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        object ObjectID {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            }
        
        /// <summary>
        /// Uses DispId 15, the same number NorvedexSite gives its Functionalities method; DispIds
        /// are scoped to each interface, so the two do not clash.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexFunctionalities Functionalities();
        
        /// <summary>
        /// A read-only int rather than bool, so the server's value reaches the caller unchanged and
        /// any test against zero or another value is the caller's choice.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int IsAdministrator {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            get;
            }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        NorvedexProfile Profile();
        
        /// <summary>
        /// Unlike NorvedexTransaction.Type, which is a method with an optional format argument,
        /// this Type is a read-only property taking no argument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        string Type {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetProp([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object PropID);
    }

    /// <summary>
    /// Collection of users offering enumeration, default-member indexing and Count, but with no
    /// Create member unlike NorvedexTransactions.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B47CB3C2-BB6E-4446-BC96-3887EA346386")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexUsers : System.Collections.IEnumerable {
        
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator, so calls through this interface type
        /// use this COM-marshaled enumerator. DispId -4 marks it as the COM enumerator, and the
        /// custom marshaler wraps IEnumVARIANT as an IEnumerator whose items are objects to be cast
        /// to NorvedexUser.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
            "CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
            "a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// Default member at DispId 0, taking a VARIANT index and returning a NorvedexUser wrapper;
        /// the keys the server accepts are not fixed by this declaration.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        NorvedexUser this[[System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index] {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            }
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
            }
    }

    /// <summary>
    /// Version data from the server: a name string, three numeric parts and a GetProp string lookup
    /// by VARIANT identifier. It is reached through NorvedexSite.VersionInformation.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("38F077B3-90A8-4775-B8EF-86744F82DACB")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface NorvedexVersionInformation {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Name();
        
        /// <summary>
        /// Returns a plain int with no MarshalAs, passed by value as a 32-bit integer; PatchNumber
        /// and ReleaseNumber below use the same marshaling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int InternalNumber();
        
        /// <summary>
        /// DispId 4 follows DispId 2 with no DispId 3 in this interface; late-bound calls must use
        /// the numbers as declared rather than assume a sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        int PatchNumber();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        int ReleaseNumber();
        
        /// <summary>
        /// Same DispId 50 and signature as the GetProp members in NorvedexTransaction and
        /// NorvedexUser, returning the requested property as a BSTR whatever its underlying type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetProp([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object PropID);
    }
}
