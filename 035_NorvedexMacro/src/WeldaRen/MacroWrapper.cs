/*
 * Declares two COM interfaces through which managed code reaches objects from an external host: a
 * font with colour, size, style and layout settings, and a hot zone whose properties are read by
 * name. Calls go straight to the wrapped COM object. TypeIdentifier lets the runtime treat these
 * as equivalent to other declarations with the same GUID. Getter and setter of one property share
 * a DispId, and slots follow declaration order, so reordering or inserting members misroutes every
 * later call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WeldaRen
{
    /// <summary>
    /// The GUID must match the interface the COM object exposes, or casting a returned object to
    /// this type fails.
    /// </summary>
    [ComImport]
    [Guid("730853DA-BE1E-4766-8DCF-6F33D57345C4")]
    [TypeIdentifier]
    public interface NorvedexDrawingFont
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int get_TextColor();

        /// <summary>
        /// The colour is sent as a VARIANT (object with MarshalAs Struct) but read back as a plain
        /// int, so reads and writes use different wire types.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_TextColor([In] [MarshalAs(UnmanagedType.Struct)] object argb);

        /// <summary>
        /// Takes the colour as four separate 16-bit components instead of one value; no range is
        /// enforced on this side.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void TextColorSet([In] short alpha, [In] short red, [In] short green, [In] short blue);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int get_BackgroundColor();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_BackgroundColor([In] [MarshalAs(UnmanagedType.Struct)] object argb);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BackgroundColorSet([In] short alpha, [In] short red, [In] short green, [In] short blue);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int get_size();

        /// <summary>
        /// Like the colour setters, size is written as a VARIANT but read back as an int.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_size([In] [MarshalAs(UnmanagedType.Struct)] object size);

        /// <summary>
        /// Neither SizeUp nor SizeDown takes an argument, so the caller cannot choose the step.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SizeUp();

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SizeDown();

        /// <summary>
        /// Style flags are ints, not bools, so callers pass and compare whatever integers the host
        /// uses.
        /// </summary>
        [DispId(8)]
        int Bold
        {
            [DispId(8)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(8)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(9)]
        int Italic
        {
            [DispId(9)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(9)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(10)]
        int Underline
        {
            [DispId(10)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(10)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(11)]
        int Strikeout
        {
            [DispId(11)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(11)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(12)]
        int Justify
        {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(12)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// The name crosses as a BSTR both ways; the interop marshaler allocates and frees the
        /// native string.
        /// </summary>
        [DispId(13)]
        string Name
        {
            [DispId(13)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(13)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Only a getter is declared, so Id cannot be assigned through this interface.
        /// </summary>
        [DispId(14)]
        int Id
        {
            [DispId(14)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(15)]
        int WordWrap
        {
            [DispId(15)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(15)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(16)]
        int AutoWidth
        {
            [DispId(16)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(16)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(17)]
        int BackgroundMode
        {
            [DispId(17)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(17)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    [ComImport]
    [Guid("0A1EBBE4-63FF-4BEC-9079-3384CB963F7E")]
    [TypeIdentifier]
    public interface NorvedexDrawingHotZone
    {
        /// <summary>
        /// IndexerName makes the indexer appear to reflection and other languages as GetProp
        /// instead of Item; C# callers still write zone["name"].
        /// </summary>
        [DispId(1)]
        [IndexerName("GetProp")]
        object this[[In] [MarshalAs(UnmanagedType.BStr)] string sPropertyName]
        {
            // The result arrives as a VARIANT converted to object, so callers must check or cast
            // its runtime type.
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
