/*
 * Wraps a native drawing pen, forwarding id, dash style, color and width straight to the native
 * getters and setters without keeping any local copy.
 */
using Norvedex.Macro.API.Enums;
using WeldaRen;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingPen : NorvedexWrapperObject
    {
        private WeldaRen.NorvedexDrawingPen NativeNorvedexDrawingPen
        {
            get { return (WeldaRen.NorvedexDrawingPen)NativeObject; }
        }
        public int Id => NativeNorvedexDrawingPen.Id;
        public DashStyle DashStyle
        {
            // DashStyle is handled as a short on the native side, so the enum is cast in both
            // directions.
            get { return (DashStyle)NativeNorvedexDrawingPen.get_DashStyle(); }
            set { NativeNorvedexDrawingPen.set_DashStyle((short)value); }
        }

        public int Color
        {
            get { return NativeNorvedexDrawingPen.get_Color(); }
            set { NativeNorvedexDrawingPen.set_Color(value); }
        }
        /// <summary>
        /// Sets the color from four separate channel values, as an alternative to assigning the int
        /// Color property directly.
        /// </summary>
        public void SetColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingPen.ColorSet(alpha, red, green, blue);
        }
        public int Width
        {
            get { return NativeNorvedexDrawingPen.get_Width(); }
            set { NativeNorvedexDrawingPen.set_Width(value); }
        }
    }
}
