/*
 * Declares an embedded COM dispatch interface whose Substitute call passes a collection and an
 * optional diagram, both marshalled as IDispatch pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WeldaRen
{
    [ComImport]
    [TypeIdentifier]
    [Guid("A52B00F1-CE42-41D3-8F88-E1E631368A68")]
    public interface DiagramsObjectsSubstitute
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Substitute([In][MarshalAs(UnmanagedType.IDispatch)] object pCollection, [Optional][In][MarshalAs(UnmanagedType.IDispatch)] object pDiagram);
    }
}
