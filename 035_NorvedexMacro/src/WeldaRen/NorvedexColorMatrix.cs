/*
 * Declares an embedded COM interface for a colour matrix. It exposes an indexed property m read
 * and written by row and column, plus Initialize, TargetColorSet from short red, green and blue
 * components, GrayscaleMatrix and Flush, each bound to its own dispatch id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WeldaRen
{
    [ComImport]
    [Guid("24D415F1-0D72-4E32-A71D-C8B0152D6311")]
    [TypeIdentifier]
    public interface NorvedexColorMatrix
    {
        /// <summary>
        /// Shares dispatch id 1 with set_m below; SpecialName marks the pair as the accessors of
        /// one indexed property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1)]
        float get_m([In] short row, [In] short col);

        /// <summary>
        /// The value arrives as an object marshalled as a VARIANT, while get_m returns a float.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1)]
        void set_m([In] short row, [In] short col, [MarshalAs(UnmanagedType.Struct)][In] object __MIDL__NorvedexColorMatrix0000);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Initialize();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void TargetColorSet([In] short red, [In] short green, [In] short blue);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void GrayscaleMatrix();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Flush();
    }
}
