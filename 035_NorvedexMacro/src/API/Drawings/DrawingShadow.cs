/*
 * Wraps a native drawing shadow, exposing its read-only Id and its readable and writable style,
 * color and size, each passed straight to the native object as an integer.
 */
namespace Norvedex.Macro.API.Drawings
{
    public class DrawingShadow : NorvedexCOMObject
    {
        public DrawingShadow(object obj) : base(obj)
        {
        }

        public int Id
        {
            get { return (int)nativeObject.Id; }
        }

        public int Style
        {
            get { return (int)nativeObject.Style; }
            set { nativeObject.Style = value; }
        }

        public int Color
        {
            get { return (int)nativeObject.Color; }
            set { nativeObject.Color = value; }
        }

        /// <summary>
        /// Sets the color from separate alpha, red, green and blue parts in one call, instead of
        /// through the Color property.
        /// </summary>
        public void ColorSet(short alpha, short red, short green, short blue)
        {
            nativeObject.colorSet(alpha, red, green, blue);
        }

        public int SizeCx
        {
            get { return (int)nativeObject.SizeCx; }
            set { nativeObject.SizeCx = value; }
        }

        public int SizeCy
        {
            get { return (int)nativeObject.SizeCy; }
            set { nativeObject.SizeCy = value; }
        }
    }
}
