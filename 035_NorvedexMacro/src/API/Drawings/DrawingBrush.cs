using System;

namespace Norvedex.Macro.API.Drawings
{
  /// <summary>
  /// Wraps a brush object passed to the base class and keeps no state of its own, so each getter,
  /// setter and method forwards straight to nativeObject and reads or changes the wrapped brush.
  /// </summary>
  public class DrawingBrush : NorvedexCOMObject
  {
    public DrawingBrush(object obj) : base(obj)
    {
      
    }
    
    /// <summary>
    /// Read-only: with no setter, the id can't be changed through this wrapper.
    /// </summary>
    public int Id
    {
      // The native value is cast to int on each read, so the value is never cached.
      get { return (int)nativeObject.Id; }
    }

    public short Type
    {
      get { return (short)nativeObject.Type; }
      set { nativeObject.Type = value; }
    }

    public int Color
    {
      get { return (int)nativeObject.Color; }
      set { nativeObject.Color = value; }
    }

    /// <summary>
    /// Passes alpha, red, green and blue separately to the native colorSet instead of one int as
    /// the Color setter does; no range check is done here.
    /// </summary>
    public void ColorSet(short alpha, short red, short green, short blue)
    {
      nativeObject.colorSet(alpha, red, green, blue);
    }

    /// <summary>
    /// The three hatch properties and their Set methods follow the same pattern as Color, with one
    /// int property and one four-channel method per colour.
    /// </summary>
    public int HatchStyle
    {
      get { return (int)nativeObject.HatchStyle; }
      set { nativeObject.HatchStyle = value; }
    }

    public int HatchColorFore
    {
      get { return (int)nativeObject.HatchColorFore; }
      set { nativeObject.HatchColorFore = value; }
    }

    public void HatchColorForeSet(short alpha, short red, short green, short blue)
    {
      nativeObject.hatchColorForeSet(alpha, red, green, blue);
    }

    public int HatchColorBack
    {
      get { return (int)nativeObject.HatchColorBack; }
      set { nativeObject.HatchColorBack = value; }
    }

    public void HatchColorBackSet(short alpha, short red, short green, short blue)
    {
      nativeObject.hatchColorBackSet(alpha, red, green, blue);
    }

    /// <summary>
    /// LinearGradientColor1 and LinearGradientColor2 each have both an int property and a
    /// four-channel Set method below.
    /// </summary>
    public int LinearGradientMode
    {
      get { return (int)nativeObject.LinearGradientMode; }
      set { nativeObject.LinearGradientMode = value; }
    }

    public int LinearGradientColor1
    {
      get { return (int)nativeObject.LinearGradientColor1; }
      set { nativeObject.LinearGradientColor1 = value; }
    }

    public int LinearGradientColor2
    {
      get { return (int)nativeObject.LinearGradientColor2; }
      set { nativeObject.LinearGradientColor2 = value; }
    }

    public void LinearGradientColor1Set(short alpha, short red, short green, short blue)
    {
      nativeObject.linearGradientColor1Set(alpha, red, green, blue);
    }

    public void LinearGradientColor2Set(short alpha, short red, short green, short blue)
    {
      nativeObject.linearGradientColor2Set(alpha, red, green, blue);
    }

    /// <summary>
    /// The path-gradient boundary and center colours each pair an int property with a four-channel
    /// Set method.
    /// </summary>
    public int PathGradientColorBoundary
    {
      get { return (int)nativeObject.PathGradientColorBoundary; }
      set { nativeObject.PathGradientColorBoundary = value; }
    }

    public void PathGradientColorBoundarySet(short alpha, short red, short green, short blue)
    {
      nativeObject.pathGradientColorBoundarySet(alpha, red, green, blue);
    }

    public int PathGradientColorCenter
    {
      get { return (int)nativeObject.PathGradientColorCenter; }
      set { nativeObject.PathGradientColorCenter = value; }
    }

    public void PathGradientColorCenterSet(short alpha, short red, short green, short blue)
    {
      nativeObject.pathGradientColorCenterSet(alpha, red, green, blue);
    }
  }
}
