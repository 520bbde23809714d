/*
 * Wraps a native drawing object and exposes its geometry, styling, z-order and child items as
 * typed members, each forwarding straight to the wrapped object held by the base class. Nothing is
 * cached: every getter reads the native value at call time. Members that return wrappers build a
 * new wrapper on each read, or return null when the native member is null. Setters for
 * wrapper-typed members unwrap the given value back to its native object before assigning it.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingItem : NorvedexCOMObject
    {
        /// <summary>
        /// The object passed in goes to the base constructor unchanged, and every member below
        /// reaches it through nativeObject.
        /// </summary>
        public DrawingItem(object obj) : base(obj)
        {
        }

        public object Id => nativeObject.Id;
        public object DrawClass => nativeObject.DrawClass;
        public string DrawClassName => nativeObject.DrawClassName as string;
        /// <summary>
        /// A new collection wrapper is made on each read, so two reads are never the same instance
        /// by reference, even when they wrap the same native collection.
        /// </summary>
        public DrawingItemCollection SubDrawingItems => nativeObject.SubDrawingItems == null ? null : new DrawingItemCollection(nativeObject.SubDrawingItems);
        public int Width
        {
            get => (int)nativeObject.Width;
            set => nativeObject.Width = value;
        }

        public int Height
        {
            get => (int)nativeObject.Height;
            set => nativeObject.Height = value;
        }

        public int Abscissa
        {
            get => (int)nativeObject.Abscissa;
            set => nativeObject.Abscissa = value;
        }

        public int Ordinate
        {
            get => (int)nativeObject.Ordinate;
            set => nativeObject.Ordinate = value;
        }

        public int Top
        {
            get => (int)nativeObject.Top;
            set => nativeObject.Top = value;
        }

        public int Left
        {
            get => (int)nativeObject.Left;
            set => nativeObject.Left = value;
        }

        public int Right
        {
            get => (int)nativeObject.Right;
            set => nativeObject.Right = value;
        }

        public int Bottom
        {
            get => (int)nativeObject.Bottom;
            set => nativeObject.Bottom = value;
        }

        /// <summary>
        /// The Relative members are separate native members from the plain edge and position
        /// members; this wrapper computes no relation between them, and each reads and writes only
        /// its own native member.
        /// </summary>
        public int AbscissaRelative
        {
            get => (int)nativeObject.AbscissaRelative;
            set => nativeObject.AbscissaRelative = value;
        }

        public int OrdinateRelative
        {
            get => (int)nativeObject.OrdinateRelative;
            set => nativeObject.OrdinateRelative = value;
        }

        public int TopRelative
        {
            get => (int)nativeObject.TopRelative;
            set => nativeObject.TopRelative = value;
        }

        public int LeftRelative
        {
            get => (int)nativeObject.LeftRelative;
            set => nativeObject.LeftRelative = value;
        }

        public int RightRelative
        {
            get => (int)nativeObject.RightRelative;
            set => nativeObject.RightRelative = value;
        }

        public int BottomRelative
        {
            get => (int)nativeObject.BottomRelative;
            set => nativeObject.BottomRelative = value;
        }

        public NorvedexObject RepositoryObject => nativeObject.RepositoryObject == null ? null : NorvedexWrapperObject.Cast<NorvedexObject>(nativeObject.RepositoryObject);
        public string Shape { get => nativeObject.Shape as string; set => nativeObject.Shape = value; }

        /// <summary>
        /// The name is passed as given and the result comes back untyped, so callers must cast it
        /// themselves; the native method called is getCollection, with a lower-case g.
        /// </summary>
        public object GetCollection(string collection)
        {
            return nativeObject.getCollection(collection);
        }

        /// <summary>
        /// This is the read overload of ItemProperty: it takes only the name and returns the native
        /// value untyped, while the two-argument overload below writes instead.
        /// </summary>
        public object ItemProperty(string property)
        {
            return nativeObject.ItemProperty(property);
        }

        public void ItemProperty(string property, object value)
        {
            nativeObject.ItemProperty(property, value);
        }

        /// <summary>
        /// The setter reads value.NativeObject, so the value must not be null; the same
        /// precondition holds for the Brush, Shadow, Font and LineStyle setters.
        /// </summary>
        public DrawingPen Pen { get => nativeObject.Pen == null ? null : new DrawingPen(nativeObject.Pen);
            set { nativeObject.Pen = value.NativeObject; }
        }

        /// <summary>
        /// ColorMatrix is read-only here, with no setter, unlike the other style members.
        /// </summary>
        public ColorMatrix ColorMatrix { get => nativeObject.ColorMatrix == null ? null : new ColorMatrix(nativeObject.ColorMatrix); }
        public DrawingBrush Brush
        {
            get => nativeObject.Brush == null ? null : new DrawingBrush(nativeObject.Brush);
            set => nativeObject.Brush = value.NativeObject;
        }

        public DrawingShadow Shadow { get => nativeObject.Shadow == null ? null : new DrawingShadow(nativeObject.Shadow);
            set => nativeObject.Shadow = value.NativeObject;
        }

        public DrawingFont Font { get => nativeObject.Font == null ? null : new DrawingFont(nativeObject.Font);
            set => nativeObject.Font = value.NativeObject;
        }

        /// <summary>
        /// All four edges are set in one native call in the order left, top, right, bottom, which
        /// differs from the Top, Left, Right, Bottom order of the separate properties.
        /// </summary>
        public void SetPos(int left, int top, int right, int bottom)
        {
            nativeObject.SetPos(left, top, right, bottom);
        }

        /// <summary>
        /// The native highlight is wrapped in another DrawingItem, or null is returned when there
        /// is none.
        /// </summary>
        public DrawingItem Highlight => nativeObject.Highlight == null ? null : new DrawingItem(nativeObject.Highlight);
        /// <summary>
        /// PTop through PBottom have only getters, unlike Top through Bottom.
        /// </summary>
        public int PTop => (int)nativeObject.PTop;

        public int PLeft => (int)nativeObject.PLeft;

        public int PRight => (int)nativeObject.PRight;

		public int PBottom => (int)nativeObject.PBottom;

		public DrawingPointCollection BoundPolygon => nativeObject.BoundPolygon == null ? null : new DrawingPointCollection(nativeObject.BoundPolygon);
        public DrawingLineStyle LineStyle
		{
			get => nativeObject.LineStyle == null ? null : new DrawingLineStyle(nativeObject.LineStyle);
			set => nativeObject.LineStyle = value.NativeObject;
		}

		public void Erase()
        {
            nativeObject.Erase();
        }

        public bool IsVisible()
        {
            return (bool)nativeObject.isVisible();
        }

        /// <summary>
        /// The flag and the other item's native object are forwarded together; item must not be
        /// null, since its NativeObject is read.
        /// </summary>
        public void ZOrderInsert(bool before, DrawingItem item)
        {
            nativeObject.zOrderInsert(before, item.NativeObject);
        }

        /// <summary>
        /// The native comparison result is cast to int and returned unchanged; otherItem must not
        /// be null.
        /// </summary>
        public int ZOrderCompare(DrawingItem otherItem)
        {
            return (int)nativeObject.zOrderCompare(otherItem.NativeObject);
        }
        /// <summary>
        /// The given item's native object is passed to the native laneAdd method, so item must not
        /// be null.
        /// </summary>
        public void LaneAdd(DrawingItem item)
        {
            nativeObject.laneAdd(item.NativeObject);
        }
    }
}
