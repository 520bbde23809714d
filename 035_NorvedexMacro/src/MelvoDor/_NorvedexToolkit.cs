/*
 * Declares a COM interface whose methods have no C# bodies: each call is passed to an external
 * component through the runtime's COM interop. Identifiers cross the boundary as VARIANTs
 * (UnmanagedType.Struct), so callers pass and receive them as object. Text crosses as BSTRs and
 * arrives as string.
 */
namespace MelvoDor
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// ComImport with this Guid binds the interface to the native interface with that IID.
    /// TypeIdentifier makes it an embedded interop type, which the runtime treats as equivalent to
    /// other copies carrying the same Guid, so the Guid must not change.
    /// </summary>
    [ComImport]
    [Guid("BBDE060A-A15B-4A90-B225-119426E8B2C0")]
    [TypeIdentifier]
    public interface _NorvedexToolkit
    {
        /// <summary>
        /// With no InterfaceType attribute the interface is dual, so early-bound calls go through
        /// the vtable in declaration order. Reordering members would therefore call the wrong
        /// native slot, and each DispId must match the component's own.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        object GetIDFromString([In][MarshalAs(UnmanagedType.BStr)] string StringID);

        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetStringFromID([In][MarshalAs(UnmanagedType.Struct)] object ObjectID);

        /// <summary>
        /// The result is marshalled as an IDispatch pointer, so the returned object is only
        /// reachable through late binding unless it is cast to a known interface.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        object CreateNorvedexObject([In][MarshalAs(UnmanagedType.Struct)] object ObjectID);

        /// <summary>
        /// PreserveSig is not set, so a failing HRESULT from any member throws a COMException. The
        /// int here is the native retval, not the HRESULT.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int LastErrorCode();

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string LastErrorComment();

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int IsDebugMode();

        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        object GenerateID();

        [DispId(15)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetString64FromID([In][MarshalAs(UnmanagedType.Struct)] object ObjectID);

        /// <summary>
        /// The language argument is passed as a COM interface pointer, so it must be an object
        /// implementing NorvedexLanguage.
        /// </summary>
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string RTFToHTML([In][MarshalAs(UnmanagedType.Interface)] NorvedexLanguage pINorvedexLangage, [In][MarshalAs(UnmanagedType.BStr)] string bstrRTF);

        [DispId(17)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string AnsiToHTML([In][MarshalAs(UnmanagedType.Interface)] NorvedexLanguage pINorvedexLangage, [In][MarshalAs(UnmanagedType.BStr)] string bstrAnsi);

        [DispId(18)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetWorkstationParameter([In][MarshalAs(UnmanagedType.BStr)] string SectionName, [In][MarshalAs(UnmanagedType.BStr)] string KeyName);

        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetWorkstationParameter([In][MarshalAs(UnmanagedType.BStr)] string SectionName, [In][MarshalAs(UnmanagedType.BStr)] string KeyName, [In][MarshalAs(UnmanagedType.BStr)] string KeyValue);

        [DispId(24)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string HTMLToRTF([In][MarshalAs(UnmanagedType.BStr)] string HTMLString);

        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int SameID([In][MarshalAs(UnmanagedType.Struct)] object ID1, [In][MarshalAs(UnmanagedType.Struct)] object ID2);

        [DispId(28)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string FieldID([In][MarshalAs(UnmanagedType.Struct)] object ID);

        /// <summary>
        /// Because Input is [Optional] with no default, a caller may omit it. The marshaller then
        /// sends a missing-argument VARIANT.
        /// </summary>
        [DispId(31)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string ExecCmd([In][MarshalAs(UnmanagedType.BStr)] string Command, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Input);
    }
}
