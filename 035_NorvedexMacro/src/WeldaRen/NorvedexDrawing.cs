/*
 * Declares COM interfaces and enums for a drawing model: line styles, links with direct and
 * opposite legs, drawing objects with named collections, pens, points, shadows, page orientation
 * and picture file formats. As in the other interop files, every member is InternalCall with
 * runtime code type and is dispatched to the external component, so DispIds and member order must
 * keep matching its type library. Where a getter returns a typed int or short but the setter takes
 * a VARIANT, the pair is declared as separate SpecialName get_/set_ methods, because a C# property
 * cannot have a getter and setter of different types. Enums carry TypeIdentifier with a scope GUID
 * and a full name, which is how embedded copies of them are matched across assemblies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WeldaRen
{
    // NorvedexDrawingLineStyle Interface
    [ComImport, Guid("B560FE54-0BAB-4C2C-AD8C-F074A80662A3"), TypeIdentifier]
    public interface NorvedexDrawingLineStyle
    {
        /// <summary>
        /// Plain int properties marshal as 32-bit integers in both directions; each accessor
        /// repeats the property's DispId, and the two must stay the same.
        /// </summary>
        [DispId(1)]
        int Double
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
            [param: In]
            set;
        }

        [DispId(2)]
        int Spline
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            [param: In]
            set;
        }

        [DispId(3)]
        int RoundCorner
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            [param: In]
            set;
        }

        [DispId(4)]
        int StraightEnds
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
            [param: In]
            set;
        }

        /// <summary>
        /// Style, StartStyle and EndStyle read back as int but are written as a boxed VARIANT, so
        /// the setter accepts any object and leaves type checking to the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(5)]
        int get_Style();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(5)]
        void set_Style([MarshalAs(UnmanagedType.Struct), In] object pnStyle);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(6)]
        int get_StartStyle();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(6)]
        void set_StartStyle([MarshalAs(UnmanagedType.Struct), In] object pnStyle);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(7)]
        int get_EndStyle();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(7)]
        void set_EndStyle([MarshalAs(UnmanagedType.Struct), In] object pnStyle);

        /// <summary>
        /// StartOnFrame and EndOnFrame are ordinary int get/set properties, unlike the VARIANT-set
        /// style methods before them.
        /// </summary>
        [DispId(8)]
        int StartOnFrame
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(8)]
            [param: In]
            set;
        }

        [DispId(9)]
        int EndOnFrame
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(9)]
            [param: In]
            set;
        }
    }

    // NorvedexDrawingLink Interface
    [ComImport, Guid("C376B80F-59C1-4624-8F90-50304439641D"), TypeIdentifier]
    public interface NorvedexDrawingLink
    {
        /// <summary>
        /// Returned as a VARIANT, so the caller receives a boxed value whose runtime type is
        /// decided by the component, not by this declaration.
        /// </summary>
        [DispId(1)]
        object DirectLegId
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// The leg names come back as BSTRs converted to .NET strings; both legs expose read-only
        /// id and name properties.
        /// </summary>
        [DispId(2)]
        string DirectLegName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(3)]
        object OppositeLegId
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        [DispId(4)]
        string OppositeLegName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// DispId 22 here and 21 on NorvedexDrawingObject both return a NorvedexDrawingItem. The numbers
        /// differ per interface and must not be unified.
        /// </summary>
        [DispId(22)]
        NorvedexDrawingItem DrawingItem
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(22)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    // NorvedexDrawingObject Interface
    [ComImport, Guid("B3BC8D0E-0A16-4ADA-A1B4-6C91A4CC810E"), TypeIdentifier]
    public interface NorvedexDrawingObject
    {
        /// <summary>
        /// Marshaled as an interface pointer, so the returned value can be used directly as the
        /// drawing item type without a cast.
        /// </summary>
        [DispId(21)]
        NorvedexDrawingItem DrawingItem
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IndexerName makes the indexer visible as GetCollection; the name goes in as a BSTR and
        /// the collection comes back as a VARIANT that the caller must cast.
        /// </summary>
        [IndexerName("GetCollection"), DispId(22)]
        object this[[MarshalAs(UnmanagedType.BStr), In] string sCollectionName]
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(22)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }

    // NorvedexDrawingPageOrientation Enum
    [Guid("C5BD2305-AF40-4A0B-A9C2-2472308F29B7"), TypeIdentifier("654706e6-3948-11d3-9543-006008662e28", "WeldaRen.NorvedexDrawingPageOrientation")]
    public enum NorvedexDrawingPageOrientation
    {
        /// <summary>
        /// With no explicit values, Portrait is 0 and Landscape is 1; inserting or reordering
        /// members shifts these numbers and changes what the component receives.
        /// </summary>
        norvedexDPOPortrait,
        norvedexDPOLandscape
    }

    // NorvedexDrawingPen Interface
    [ComImport, Guid("4E407D9A-6BB8-4AEE-AFDE-D6B829662E08"), TypeIdentifier]
    public interface NorvedexDrawingPen
    {
        /// <summary>
        /// DashStyle reads back as a 16-bit short while the setter takes a VARIANT, so a caller
        /// passing an int has it boxed and converted by the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(1)]
        short get_DashStyle();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(1)]
        void set_DashStyle([MarshalAs(UnmanagedType.Struct), In] object DashStyle);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(2)]
        int get_Color();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(2)]
        void set_Color([MarshalAs(UnmanagedType.Struct), In] object argb);

        /// <summary>
        /// Takes four separate 16-bit channel values, while set_Color takes one VARIANT; each call
        /// reaches its own DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        void ColorSet([In] short alpha, [In] short red, [In] short green, [In] short blue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(4)]
        int get_Width();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(4)]
        void set_Width([MarshalAs(UnmanagedType.Struct), In] object PenWidth);

        /// <summary>
        /// Read-only: no setter is declared, so the id can only be read.
        /// </summary>
        [DispId(5)]
        int Id
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
            get;
        }
    }

    // NorvedexDrawingPoint Interface
    [ComImport, Guid("C1A77268-A338-4BA8-9F26-024C9CDFF177"), TypeIdentifier]
    public interface NorvedexDrawingPoint
    {
        /// <summary>
        /// Both coordinates are read-only ints; a point can be read through this interface but
        /// never moved.
        /// </summary>
        [DispId(1)]
        int Abscissa
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
            get;
        }

        [DispId(2)]
        int Ordinate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
            get;
        }
    }

    // NorvedexDrawingShadow Interface
    [ComImport, Guid("87E82242-1D33-4990-97BE-14DCA2FA6330"), TypeIdentifier]
    public interface NorvedexDrawingShadow
    {
        /// <summary>
        /// Like the pen, the shadow style is read as a short and written as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(1)]
        short get_Style();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(1)]
        void set_Style([MarshalAs(UnmanagedType.Struct), In] object Style);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(2)]
        int get_Color();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(2)]
        void set_Color([MarshalAs(UnmanagedType.Struct), In] object argb);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        void ColorSet([In] short alpha, [In] short red, [In] short green, [In] short blue);

        /// <summary>
        /// The horizontal and vertical sizes use separate DispIds 4 and 5, each read as int and
        /// written as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(4)]
        int get_SizeCx();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(4)]
        void set_SizeCx([MarshalAs(UnmanagedType.Struct), In] object size);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(5)]
        int get_SizeCy();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), SpecialName, DispId(5)]
        void set_SizeCy([MarshalAs(UnmanagedType.Struct), In] object size);

        [DispId(6)]
        int Id
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(6)]
            get;
        }
    }

    // NorvedexFilePictureFormat Enum
    [Guid("F7A1B9AE-641E-47E2-96E7-5E6585F77C02"), TypeIdentifier("654706e6-3948-11d3-9543-006008662e28", "WeldaRen.NorvedexFilePictureFormat")]
    public enum NorvedexFilePictureFormat
    {
        /// <summary>
        /// Implicit values run from 0 for bmp through 3 for svg, so the member order is the numeric
        /// code passed to the component.
        /// </summary>
        norvedexFPFbmp,
        norvedexFPFpng,
        norvedexFPFjpg,
        norvedexFPFsvg
    }
}
