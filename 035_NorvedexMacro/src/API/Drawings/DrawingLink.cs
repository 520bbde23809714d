/*
 * Exposes a dynamic native link object, whose ends are called legs, as typed read-only properties.
 * No value is cached: every getter reads the native member again on each access. Nested native
 * objects are wrapped in new DrawingObject, DrawingPointCollection or DrawingItem instances, or
 * returned as null when the native member is null.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingLink : NorvedexBaseWrapper
    {
        public DrawingLink(dynamic obj) : base((object)obj)
        {
        }
        /// <summary>
        /// The identifiers are passed through as dynamic without conversion, so their runtime type
        /// is whatever the native object supplies, unlike the names, which are cast to string.
        /// </summary>
        public dynamic DirectLegId { get =>  nativeObject.directLegId; }
        public string DirectLegName { get => (string)nativeObject.directLegname; }
        public dynamic OppositeLegId { get =>  nativeObject.oppositeLegId; }
        public string OppositeLegName { get => (string)nativeObject.oppositeLegName; }
        /// <summary>
        /// A new wrapper is built on every read, so two reads give different DrawingObject
        /// instances even when they wrap the same native object.
        /// </summary>
        public DrawingObject DirectDrawingObject { get => nativeObject.directDrawingObject != null ? new DrawingObject(nativeObject.directDrawingObject) : null; }
        public DrawingObject OppositeDrawingObject { get => nativeObject.oppositeDrawingObject != null ? new DrawingObject(nativeObject.oppositeDrawingObject) : null; }
        public int Width { get => (int)nativeObject.Width; }
        public int Height { get => (int)nativeObject.Height; }
        public int Abscissa { get => (int)nativeObject.Abscissa; }
        public int Ordinate { get => (int)nativeObject.Ordinate; }
        public int Top { get => (int)nativeObject.Top; }
        public int Bottom { get => (int)nativeObject.Bottom; }
        public int Left { get => (int)nativeObject.Left; }
        public int Right { get => (int)nativeObject.Right; }
        public int AbscissaRelative { get => (int)nativeObject.AbscissaRelative; }
        public int OrdinateRelative { get => (int)nativeObject.OrdinateRelative; }
        public int TopRelative { get => (int)nativeObject.TopRelative; }
        public int BottomRelative { get => (int)nativeObject.BottomRelative; }
        public int LeftRelative { get => (int)nativeObject.LeftRelative; }
        public int RightRelative { get => (int)nativeObject.RightRelative; }
        /// <summary>
        /// Like the other wrapped members, a null native collection yields null rather than an
        /// empty collection, so callers must check before enumerating.
        /// </summary>
        public DrawingPointCollection DrawingPoints { get => nativeObject.DrawingPoints != null ? new DrawingPointCollection(nativeObject.DrawingPoints) : null; }
        public DrawingItem DrawingItem { get => nativeObject.DrawingItem != null ? new DrawingItem(nativeObject.DrawingItem) : null; }
    }
}
