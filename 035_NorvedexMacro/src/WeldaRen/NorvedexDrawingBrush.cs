/*
 * Declares the COM interface for a drawing brush, described by a type, a solid colour, hatch style
 * and colours, and linear and path gradient settings. Most colours come as a trio of members: an
 * int getter, a setter taking a VARIANT that shares the getter's DispId, and a separate ...Set
 * method with its own DispId that takes four shorts in alpha, red, green, blue order. The runtime
 * forwards every call to the COM object, so no brush state is held on the managed side.
 */
namespace WeldaRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Uses the same COM import pattern as the drawing interface: the Guid selects the brush
    /// interface, and with no InterfaceType attribute early-bound calls use vtable slots in
    /// declaration order, so members must not be reordered or inserted between.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [ComImport()]
    [Guid("731DA9C7-5CCE-4878-B7F6-00420EEFF727")]
    public interface NorvedexDrawingBrush
    {
        
        /// <summary>
        /// Type reads back as a short but is written through set_Type with a VARIANT. Because the
        /// accessors differ in type, they are split into SpecialName methods sharing DispId 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [SpecialName()]
        short get_Type();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [SpecialName()]
        void set_Type([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object BrushType);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [SpecialName()]
        int get_Color();
        
        /// <summary>
        /// The solid colour can be written through this VARIANT setter or through ColorSet; both
        /// reach the same brush colour that get_Color returns as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [SpecialName()]
        void set_Color([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        /// <summary>
        /// Sets the solid colour from four separate components instead of one value, in alpha, red,
        /// green, blue order. Each is a 16-bit short, so the range of values actually accepted is
        /// up to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ColorSet([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        /// <summary>
        /// Hatch style is a plain int property with matching accessors, so it needs no split into
        /// methods.
        /// </summary>
        [DispId(4)]
        int HatchStyle
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// The hatch foreground and background colours repeat the trio pattern: getter and setter
        /// share DispIds 5 and 7, and their four-component setters use DispIds 6 and 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [SpecialName()]
        int get_HatchColorFore();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [SpecialName()]
        void set_HatchColorFore([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void HatchColorForeSet([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [SpecialName()]
        int get_HatchColorBack();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [SpecialName()]
        void set_HatchColorBack([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void HatchColorBackSet([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        /// <summary>
        /// Linear gradient mode is an ordinary int property; the two gradient colours after it use
        /// the trio pattern at DispIds 10 to 13.
        /// </summary>
        [DispId(9)]
        int LinearGradientMode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [SpecialName()]
        int get_LinearGradientColor1();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [SpecialName()]
        void set_LinearGradientColor1([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void LinearGradientColor1Set([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [SpecialName()]
        int get_LinearGradientColor2();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [SpecialName()]
        void set_LinearGradientColor2([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LinearGradientColor2Set([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        /// <summary>
        /// The path gradient boundary and centre colours follow the same trio pattern at DispIds 14
        /// to 17.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [SpecialName()]
        int get_PathGradientColorBoundary();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        [SpecialName()]
        void set_PathGradientColorBoundary([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void PathGradientColorBoundarySet([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [SpecialName()]
        int get_PathGradientColorCenter();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [SpecialName()]
        void set_PathGradientColorCenter([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] object argb);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void PathGradientColorCenterSet([System.Runtime.InteropServices.InAttribute()] short alpha, [System.Runtime.InteropServices.InAttribute()] short red, [System.Runtime.InteropServices.InAttribute()] short green, [System.Runtime.InteropServices.InAttribute()] short blue);
        
        /// <summary>
        /// This Id is a read-only int, unlike the drawing's Id, which is returned as a VARIANT.
        /// </summary>
        [DispId(18)]
        int Id
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(18)]
            get;
        }
    }
}
