/*
 * Wraps a native drawing object, exposing its drawing item and looking up named collections by
 * string index, with each result wrapped through CastIfAny.
 */
namespace Norvedex.Macro.API.Drawings
{
    class NorvedexDrawingObject : NorvedexWrapperObject
    {
        WeldaRen.NorvedexDrawingObject NativeDrawingObject => (WeldaRen.NorvedexDrawingObject) NativeObject;

        public NorvedexDrawingItem DrawingItem => CastIfAny<NorvedexDrawingItem>(NativeDrawingObject.DrawingItem);

        public NorvedexCollection GetCollection(string collection) => CastIfAny<NorvedexCollection>(NativeDrawingObject[collection]);
    }
}
