/*
 * Wraps a native drawing shadow. Every property reads from or writes to the native object
 * directly, so nothing is cached on this side.
 */
using Norvedex.Macro.API.Enums;
using WeldaRen;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingShadow : NorvedexWrapperObject
    {
        private WeldaRen.NorvedexDrawingShadow NativeNorvedexDrawingShadow
        {
            get { return (WeldaRen.NorvedexDrawingShadow)NativeObject; }
        }
        public int Id => NativeNorvedexDrawingShadow.Id;


        public ShadowStyle Style
        {
            // Style is held natively as a short, so the ShadowStyle enum is cast each way.
            get { return (ShadowStyle)NativeNorvedexDrawingShadow.get_Style(); }
            set { NativeNorvedexDrawingShadow.set_Style((short)value); }
        }
        

        public int Color
        {
            get { return NativeNorvedexDrawingShadow.get_Color(); }
            set { NativeNorvedexDrawingShadow.set_Color(value); }
        }
        /// <summary>
        /// Sets the color channel by channel, as an alternative to assigning the int Color
        /// property.
        /// </summary>
        public void SetColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingShadow.ColorSet(alpha, red, green, blue);
        }

        /// <summary>
        /// SizeCx and SizeCy are separate native integer values passed through unchanged.
        /// </summary>
        public int SizeCx
        {
            get { return NativeNorvedexDrawingShadow.get_SizeCx(); }
            set { NativeNorvedexDrawingShadow.set_SizeCx(value); }
        }
        public int SizeCy
        {
            get { return NativeNorvedexDrawingShadow.get_SizeCy(); }
            set { NativeNorvedexDrawingShadow.set_SizeCy(value); }
        }
    }
}
