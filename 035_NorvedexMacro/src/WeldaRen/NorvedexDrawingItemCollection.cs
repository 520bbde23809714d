/*
 * Declares the COM collection interface returned for an item's children and for its bound polygon.
 * It offers a count, a VARIANT-keyed default indexer and an enumerator, so callers can loop with
 * foreach or read entries by key.
 */
namespace WeldaRen
{
    /// <summary>
    /// The enumerator at DispId -4 goes through EnumeratorToEnumVariantMarshaler, which wraps the
    /// object's IEnumVARIANT as an IEnumerator so that foreach works. As a dual interface, member
    /// order fixes the vtable slots.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("671F5228-FA8E-49DA-A0CB-579932F4B90A")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface NorvedexDrawingItemCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// Gets an enumerator for this collection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-4)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Custo" +
            "mMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// DispId 0 makes this the default member for late-bound callers. Key and result are both
        /// VARIANTs, so the COM object decides which keys it accepts and what type comes back.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        object this[[System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index] {
            [System.Runtime.InteropServices.DispId(0)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
        }
        
        /// <summary>
        /// Returns the number of items in this collection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        int Count
        {
            [System.Runtime.InteropServices.DispId(1)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
    }
}
