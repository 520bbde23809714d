/*
 * Wraps a native drawing line style in typed properties: integer flags become bools, the style
 * code becomes a LineStyle, and other values pass through unchanged. Nothing is cached; every get
 * and set goes to the native object.
 */
using System;
using Norvedex.Macro.API.Enums;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingLineStyle : NorvedexWrapperObject
    {
        WeldaRen.NorvedexDrawingLineStyle NativeNorvedexDrawingLineStyle => (WeldaRen.NorvedexDrawingLineStyle) NativeObject;

        /// <summary>
        /// True only when the native value is exactly 1, so any other nonzero value reads false;
        /// setting writes 1 or 0. The other bool flags work the same way.
        /// </summary>
        public bool Double { get { return NativeNorvedexDrawingLineStyle.Double == 1; } set { NativeNorvedexDrawingLineStyle.Double = value ? 1 : 0; } }

        public bool Spline { get { return NativeNorvedexDrawingLineStyle.Spline == 1; } set { NativeNorvedexDrawingLineStyle.Spline = value ? 1 : 0; } }

        public bool RoundCorner { get { return NativeNorvedexDrawingLineStyle.RoundCorner == 1; } set { NativeNorvedexDrawingLineStyle.RoundCorner = value ? 1 : 0; } }

        public bool StraightEnds { get { return NativeNorvedexDrawingLineStyle.StraightEnds == 1; } set { NativeNorvedexDrawingLineStyle.StraightEnds = value ? 1 : 0; } }

        /// <summary>
        /// A native int with no matching member still casts to LineStyle as that number.
        /// </summary>
        public LineStyle Style { get { return (LineStyle) NativeNorvedexDrawingLineStyle.get_Style(); } set { NativeNorvedexDrawingLineStyle.set_Style((int) value); } }

        public int StartStyle { get { return NativeNorvedexDrawingLineStyle.get_StartStyle(); } set { NativeNorvedexDrawingLineStyle.set_StartStyle(value); } }

        public int EndStyle { get { return NativeNorvedexDrawingLineStyle.get_EndStyle(); } set { NativeNorvedexDrawingLineStyle.set_EndStyle(value); } }

        public bool StartOnFrame { get { return NativeNorvedexDrawingLineStyle.StartOnFrame == 1; } set { NativeNorvedexDrawingLineStyle.StartOnFrame = value ? 1 : 0; } }

        public bool EndOnFrame { get { return NativeNorvedexDrawingLineStyle.EndOnFrame == 1; } set { NativeNorvedexDrawingLineStyle.EndOnFrame = value ? 1 : 0; } }

        /// <summary>
        /// Reads through NativeObject rather than the typed cast, converting to and from an int.
        /// </summary>
        public BridgeStyle BridgeStyle { get { return (BridgeStyle) NativeObject.BridgeStyle; } set { NativeObject.BridgeStyle = (int) value; } }
    }
}
