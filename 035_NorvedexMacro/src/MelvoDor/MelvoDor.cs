/*
 * Declares three COM interfaces that the runtime binds to an external component by GUID: a
 * notification sink, the advise token that each notification carries, and an attribute object with
 * value, formatting, translation and test calls. Every member is marked InternalCall with runtime
 * code type, so no managed body exists and each call goes through COM interop. TypeIdentifier
 * marks each interface as an embedded interop type, so it can be treated as equivalent to an
 * interface with the same GUID in another assembly. A token handed to the sink can then be queried
 * for Stamp or Data, asked for its related objects, locked to another token or revoked.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MelvoDor
{
    // NorvedexAdviseTarget Interface
    [ComImport, Guid("7BA76478-4718-45B8-8C6D-ADD5FDC9712E")]
    [TypeIdentifier]
    public interface NorvedexAdviseTarget
    {
        /// <summary>
        /// No InterfaceType attribute is given, so these interfaces default to dual: both the
        /// declaration order (which sets the vtable slots) and the DispId numbers must match the
        /// component, or early-bound and late-bound calls reach the wrong member.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnDestroy([MarshalAs(UnmanagedType.Interface)] NorvedexAdviseToken Token);

        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnChange([MarshalAs(UnmanagedType.Interface)] NorvedexAdviseToken Token);

        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnAdd([MarshalAs(UnmanagedType.Interface)] NorvedexAdviseToken Token);

        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnRemove([MarshalAs(UnmanagedType.Interface)] NorvedexAdviseToken Token);
    }

    // NorvedexAdviseToken Interface
    [ComImport, Guid("3003BF50-4788-4E89-9769-DDA48B00B82E")]
    [TypeIdentifier]
    public interface NorvedexAdviseToken
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Revoke();

        /// <summary>
        /// BStr marshaling converts between a .NET string and a COM BSTR on get and set; the In on
        /// the setter marks the value as passed only into the component.
        /// </summary>
        [DispId(2)]
        string Stamp
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(3)]
        int Data
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            [param: In]
            set;
        }

        /// <summary>
        /// Marshaled as IDispatch, so the result arrives as a plain object that must be cast to a
        /// known imported interface or used late-bound through dynamic.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Object();

        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddedObject();

        /// <summary>
        /// The owner is passed as an interface pointer of the same token type, so a token can be
        /// tied to another token.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Lock([MarshalAs(UnmanagedType.Interface)] NorvedexAdviseToken Owner);
    }

    // NorvedexAttribute Interface
    [ComImport, Guid("D7762E13-ED8A-4E8D-983D-CCAC328CA120")]
    [TypeIdentifier]
    public interface NorvedexAttribute
    {
        /// <summary>
        /// DispId 0 is the COM default member, so a late-bound call on the attribute object itself
        /// lands here; IndexerName exposes the C# indexer as Value, and the optional format is
        /// marshaled as a VARIANT that may be left out.
        /// </summary>
        [DispId(0)]
        [IndexerName("Value")]
        object this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object format]
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Declared as a SpecialName method rather than a property because it takes an argument; an
        /// omitted format reaches the component as a missing VARIANT.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_TextType([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object format);

        [DispId(3)]
        object DescriptionObject
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [DispId(4)]
        object GetAsPrivateProfile
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// Translate takes a language argument and returns another NorvedexAttribute.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        NorvedexAttribute get_Translate([In, MarshalAs(UnmanagedType.Struct)] object Language);

        [DispId(6)]
        object SourceObject
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// Only format is required; fieldProcessor and Options are optional VARIANTs, and the
        /// formatted text comes back as a BSTR.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_GetFormated([In, MarshalAs(UnmanagedType.Struct)] object format, [In, Optional, MarshalAs(UnmanagedType.Struct)] object fieldProcessor, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string TestValue([In, MarshalAs(UnmanagedType.Struct)] object Value, [In, Optional, MarshalAs(UnmanagedType.Struct)] object format);

        /// <summary>
        /// The int result is returned directly, with no VARIANT wrapping.
        /// </summary>
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int Status();

        /// <summary>
        /// The optional Value is passed as a VARIANT, and the result is an IDispatch that has to be
        /// cast before early-bound use.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetAttributeValue([In, Optional, MarshalAs(UnmanagedType.Struct)] object Value);
    }
}
