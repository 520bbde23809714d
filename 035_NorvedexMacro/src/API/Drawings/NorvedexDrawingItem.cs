/*
 * Wraps one native drawing item, reached through NativeObject, so macro code can read and change
 * its geometry, styling, properties and stacking order through typed members. Every member
 * forwards to the native interface. Native objects coming back are wrapped with CastIfAny into the
 * matching wrapper type, and wrapper arguments are unwrapped before being handed over. Native
 * integer flags are mapped to and from bool, with 1 meaning true. Two property names and one
 * collection name take a different lookup path than the plain native indexer.
 */
using System;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
  public class NorvedexDrawingItem : NorvedexWrapperObject
  {
    /// <summary>
    /// Converts NativeObject to the native item interface through dynamic on each access, so an
    /// underlying object of another type fails at runtime when a member is first used, not at
    /// compile time.
    /// </summary>
    private WeldaRen.NorvedexDrawingItem NativeNorvedexDrawingItem
    {
      get { return (dynamic) NativeObject; }
    }

    /// <summary>
    /// Builds a new NorvedexDrawingId around the native Id on every read.
    /// </summary>
    public NorvedexDrawingId Id
    {
      get { return new NorvedexDrawingId(NativeNorvedexDrawingItem.Id); }
    }    

    public string DrawClassName
    {
      get { return NativeNorvedexDrawingItem.DrawClassName; }
    }    

    public NorvedexDrawingItems SubDrawingItems
    {
      // The native sub-collection is handed back wrapped as NorvedexDrawingItems.
      get { return CastIfAny<NorvedexDrawingItems>(NativeNorvedexDrawingItem.SubDrawingItems); }
    }    

    public int Width
    {
      // Coordinates are read through the interop properties and written through their set_
      // accessor methods. The same pattern applies to all the size and position members below.
      get { return NativeNorvedexDrawingItem.Width; }
      set { NativeNorvedexDrawingItem.set_Width(value); }
    }    

    public int Height
    {
      get { return NativeNorvedexDrawingItem.Height; }
      set { NativeNorvedexDrawingItem.set_Height(value); }
    }    

    public int Abscissa
    {
      get { return NativeNorvedexDrawingItem.Abscissa; }
      set { NativeNorvedexDrawingItem.set_Abscissa(value); }
    }    

    public int Ordinate
    {
      get { return NativeNorvedexDrawingItem.Ordinate; }
      set { NativeNorvedexDrawingItem.set_Ordinate(value); }
    }    

    public int Top
    {
      get { return NativeNorvedexDrawingItem.Top; }
      set { NativeNorvedexDrawingItem.set_Top(value); }
    }    

    public int Left
    {
      get { return NativeNorvedexDrawingItem.Left; }
      set { NativeNorvedexDrawingItem.set_Left(value); }
    }    

    public int Right
    {
      get { return NativeNorvedexDrawingItem.Right; }
      set { NativeNorvedexDrawingItem.set_Right(value); }
    }    

    public int Bottom
    {
      get { return NativeNorvedexDrawingItem.Bottom; }
      set { NativeNorvedexDrawingItem.set_Bottom(value); }
    }    

    public int AbscissaRelative
    {
      get { return NativeNorvedexDrawingItem.AbscissaRelative; }
      set { NativeNorvedexDrawingItem.set_AbscissaRelative(value); }
    }    

    public int OrdinateRelative
    {
      get { return NativeNorvedexDrawingItem.OrdinateRelative; }
      set { NativeNorvedexDrawingItem.set_OrdinateRelative(value); }
    }    

    public int TopRelative
    {
      get { return NativeNorvedexDrawingItem.TopRelative; }
      set { NativeNorvedexDrawingItem.set_TopRelative(value); }
    }    

    public int LeftRelative
    {
      get { return NativeNorvedexDrawingItem.LeftRelative; }
      set { NativeNorvedexDrawingItem.set_LeftRelative(value); }
    }    

    public int RightRelative
    {
      get { return NativeNorvedexDrawingItem.RightRelative; }
      set { NativeNorvedexDrawingItem.set_RightRelative(value); }
    }    

    public int BottomRelative
    {
      get { return NativeNorvedexDrawingItem.BottomRelative; }
      set { NativeNorvedexDrawingItem.set_BottomRelative(value); }
    }    

    public NorvedexObject RepositoryObject
    {
      get { return CastIfAny<NorvedexObject>(NativeNorvedexDrawingItem.RepositoryObject); }
    }    

    /// <summary>
    /// The name "ModeOcc_TextFields" is not resolved on this item. Instead, ItemProperty fetches
    /// the wrapped drawing object held in the "ModeOcc_DrawingObject" property, and that object is
    /// asked for the collection under the same name. Every other name goes to the native
    /// get_GetCollection. The match is exact and case-sensitive, and a null name throws at Equals.
    /// </summary>
    public T GetCollection<T>(string collection) where T : NorvedexWrapperObject, new()
    {
      if (collection.Equals("ModeOcc_TextFields"))
        return CastIfAny<T>(ItemProperty<NorvedexDrawingObject>("ModeOcc_DrawingObject").GetCollection(collection));
      else
        return CastIfAny<T>(NativeNorvedexDrawingItem.get_GetCollection(collection));
    }    

    /// <summary>
    /// For "ModeLink_OppositeLegId", the property value is wrapped as a NorvedexDrawingLink and its
    /// OppositeLegId is returned instead of the value itself. For "ModeLink_DirectLegId", the value
    /// passes through the link wrapper before the final cast to T.
    /// </summary>
    public T ItemProperty<T>(string property) where T : NorvedexWrapperObject, new()
    {
      // Two link-leg property names are routed through typed NorvedexDrawingLink lookups. All other
      // names read the native indexer directly.
      if(property.Equals("ModeLink_DirectLegId"))
        return CastIfAny<T>(CastIfAny<NorvedexDrawingLink>(NativeNorvedexDrawingItem[property]));
      else if (property.Equals("ModeLink_OppositeLegId"))
        return CastIfAny<T>(CastIfAny<NorvedexDrawingLink>(NativeNorvedexDrawingItem[property]).OppositeLegId);
      else
        return CastIfAny<T>(NativeNorvedexDrawingItem[property]);
    }

    /// <summary>
    /// This is the write counterpart of ItemProperty&lt;T&gt;: NativeObjectOf converts the value to
    /// native form, and it is stored under the given name with no special-casing of the link or
    /// drawing-object names.
    /// </summary>
    public void ItemProperty(string property, object value)
    {
      NativeNorvedexDrawingItem[property] = NativeObjectOf(value);
    }

    /// <summary>
    /// The setter stores the native pen taken from the wrapper, and the getter wraps whatever
    /// native pen the item holds at that time. Brush, Shadow, Font and LineStyle follow the same
    /// pattern.
    /// </summary>
    public NorvedexDrawingPen Pen
    {
      get { return CastIfAny<NorvedexDrawingPen>(NativeNorvedexDrawingItem.Pen); }
      set { NativeNorvedexDrawingItem.Pen = value.GetNativeObject<WeldaRen.NorvedexDrawingPen>(); }
    }

    public NorvedexColorMatrix ColorMatrix
    {
      get { return CastIfAny<NorvedexColorMatrix>(NativeNorvedexDrawingItem.ColorMatrix); }
    }

    public NorvedexDrawingBrush Brush
    {
      get { return CastIfAny<NorvedexDrawingBrush>(NativeNorvedexDrawingItem.Brush); }
      set { NativeNorvedexDrawingItem.Brush = value.GetNativeObject<WeldaRen.NorvedexDrawingBrush>(); }
    }

    public NorvedexDrawingShadow Shadow
    {
      get { return CastIfAny<NorvedexDrawingShadow>(NativeNorvedexDrawingItem.Shadow); }
      set { NativeNorvedexDrawingItem.Shadow = value.GetNativeObject<WeldaRen.NorvedexDrawingShadow>(); }
    }

    public NorvedexDrawingFont Font
    {
      get { return CastIfAny<NorvedexDrawingFont>(NativeNorvedexDrawingItem.Font); }
      set { NativeNorvedexDrawingItem.Font = value.GetNativeObject<WeldaRen.NorvedexDrawingFont>(); }
    }

    /// <summary>
    /// Sets all four edges in one native SetPos call, in the order left, top, right, bottom,
    /// instead of four separate set_ calls.
    /// </summary>
    public void SetPosition(int left, int top, int right, int bottom)
    {
      NativeNorvedexDrawingItem.SetPos(left, top, right, bottom);
    }

    public NorvedexDrawingItem Highlight
    {
      get { return CastIfAny<NorvedexDrawingItem>(NativeNorvedexDrawingItem.Highlight); }
    }

    /// <summary>
    /// These are read-only views of the native pTop, pLeft, pRight and pBottom values, and unlike
    /// Top and the other edges they have no setters.
    /// </summary>
    public int PreviousTop
    {
      get { return NativeNorvedexDrawingItem.pTop; }
    }

    public int PreviousLeft
    {
      get { return NativeNorvedexDrawingItem.pLeft; }
    }

    public int PreviousRight
    {
      get { return NativeNorvedexDrawingItem.pRight; }
    }

    public int PreviousBottom
    {
      get { return NativeNorvedexDrawingItem.pBottom; }
    }

    public NorvedexDrawingPoints BoundPolygon
    {
      get { return CastIfAny<NorvedexDrawingPoints>(NativeNorvedexDrawingItem.BoundPolygon); }
    }

    public NorvedexDrawingLineStyle LineStyle
    {
      get { return CastIfAny<NorvedexDrawingLineStyle>(NativeNorvedexDrawingItem.LineStyle); }
      set { NativeNorvedexDrawingItem.LineStyle = value.GetNativeObject<WeldaRen.NorvedexDrawingLineStyle>(); }
    }

    public void Erase()
    {
      NativeNorvedexDrawingItem.Erase();
    }

    /// <summary>
    /// Only exactly 1 counts as visible, so a native value such as -1 or 2 gives false.
    /// </summary>
    public bool IsVisible
    {
      get { return NativeNorvedexDrawingItem.IsVisible == 1; }
    }

    /// <summary>
    /// The bool is sent as 1 or 0, and the other item is passed as its native interface.
    /// </summary>
    public void ZOrderInsert(bool before, NorvedexDrawingItem item)
    {
      NativeNorvedexDrawingItem.ZOrderInsert(before ? 1 : 0, item.NativeNorvedexDrawingItem);
    }

    /// <summary>
    /// Unlike ZOrderInsert, this passes the other item's raw NativeObject, and the dynamic result
    /// is converted to int at runtime.
    /// </summary>
    public int ZOrderCompare(NorvedexDrawingItem otherItem)
    {
      return (int) NativeNorvedexDrawingItem.get_ZOrderCompare(otherItem.NativeObject);
    }

    public void LaneAdd(NorvedexDrawingItem item)
    {
      NativeNorvedexDrawingItem.LaneAdd(item.NativeNorvedexDrawingItem);
    }
  }
}
