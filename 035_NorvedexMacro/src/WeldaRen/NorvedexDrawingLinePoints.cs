/*
 * Declares the COM interface for the points of a line or polygon. It gives a count, per-point
 * Abscissa and Ordinate values addressed by an int index, and insertion and removal of single
 * points, with every coordinate passed as a plain int.
 */
namespace WeldaRen
{
    /// <summary>
    /// A dual interface with this Guid, so declaration order fixes the vtable slots and
    /// get_Ordinate and set_Ordinate must stay after the indexer.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("D4D52B50-5F4D-4B0E-8E77-C50B3A87D4DE")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface NorvedexDrawingLinePoints
    {
        /// <summary>
        /// A read-only number of points; there is no setter, so the size changes through
        /// InsertPointBefore and RemovePoint.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        int Count
        {
            [System.Runtime.InteropServices.DispId(1)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Sets or returns points Abscissa at index nPos.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Abscissa")]
        [System.Runtime.InteropServices.DispId(2)]
        int this[[System.Runtime.InteropServices.InAttribute()] int nPos] {
            // Reading points[n] in C# calls this getter; IndexerName publishes the indexer as
            // Abscissa for reflection and other .NET languages.
            [System.Runtime.InteropServices.DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // Writing points[n] = value sets the Abscissa of point n through the same DispId 2.
            [System.Runtime.InteropServices.DispId(2)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Returns points Ordinate at index nPos.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        int get_Ordinate([System.Runtime.InteropServices.InAttribute()] int nPos);
        
        /// <summary>
        /// Ordinate takes the same int index as the Abscissa indexer, and C# cannot declare two
        /// indexers with the same parameter list. So it is reached through the methods
        /// get_Ordinate(n) and set_Ordinate(n, value), which share DispId 3 for late-bound callers.
        /// </summary>
        [System.Runtime.InteropServices.DispId(3)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        void set_Ordinate([System.Runtime.InteropServices.InAttribute()] int nPos, [System.Runtime.InteropServices.InAttribute()] int plValue);
        
        /// <summary>
        /// Insert a point in the polygon object at index nPos.
        /// </summary>
        [System.Runtime.InteropServices.DispId(4)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InsertPointBefore([System.Runtime.InteropServices.InAttribute()] int nPos, [System.Runtime.InteropServices.InAttribute()] int lAbscissa, [System.Runtime.InteropServices.InAttribute()] int lOrdinate);
        
        /// <summary>
        /// Delete a point in the polygon object from index nPos.
        /// </summary>
        [System.Runtime.InteropServices.DispId(5)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemovePoint([System.Runtime.InteropServices.InAttribute()] int nPos);
    }
}
