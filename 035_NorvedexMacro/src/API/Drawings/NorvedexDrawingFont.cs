/*
 * Wraps a native drawing font so macro code can set its name, size, colors, background mode, style
 * flags, layout options and justification. Each member forwards to the WeldaRen font cast from
 * NativeObject. The native side stores the style and layout flags as ints, and this class turns
 * them into bools.
 */
using Norvedex.Macro.API.Enums;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingFont : NorvedexWrapperObject
    {
        private WeldaRen.NorvedexDrawingFont NativeNorvedexDrawingFont => (WeldaRen.NorvedexDrawingFont)NativeObject;

        public int Id => NativeNorvedexDrawingFont.Id;
        
        public string Name
        {
            get => NativeNorvedexDrawingFont.Name;
            set => NativeNorvedexDrawingFont.Name = value;
        }
        
        public int TextColor
        {
            get => NativeNorvedexDrawingFont.get_TextColor();
            set => NativeNorvedexDrawingFont.set_TextColor(value);
        }
        
        public int BackgroundColor
        {
            get => NativeNorvedexDrawingFont.get_BackgroundColor();
            set => NativeNorvedexDrawingFont.set_BackgroundColor(value);
        }
        
        public BackgroundMode BackgroundMode
        {
            // BackgroundMode is converted between int and the enum with plain casts, so an
            // undefined native value is returned as an unnamed enum value.
            get => (BackgroundMode)NativeNorvedexDrawingFont.BackgroundMode;
            set => NativeNorvedexDrawingFont.BackgroundMode = (int)value;
        }
        
        public int Size
        {
            get => NativeNorvedexDrawingFont.get_size();
            set => NativeNorvedexDrawingFont.set_size(value);
        }
        
        public bool Bold
        {
            // The getter returns true only when the native flag is exactly 1, so any other nonzero
            // value reads as false; the setter always stores 1 or 0. Italic, Underline, Strikeout,
            // WordWrap and AutoWidth follow the same rule.
            get => NativeNorvedexDrawingFont.Bold == 1;
            set => NativeNorvedexDrawingFont.Bold = value ? 1 : 0;
        }
        
        public bool Italic
        {
            get => NativeNorvedexDrawingFont.Italic == 1;
            set => NativeNorvedexDrawingFont.Italic = value ? 1 : 0;
        }
        
        public bool Underline
        {
            get => NativeNorvedexDrawingFont.Underline == 1;
            set => NativeNorvedexDrawingFont.Underline = value ? 1 : 0;
        }
        
        public bool Strikeout
        {
            get => NativeNorvedexDrawingFont.Strikeout == 1;
            set => NativeNorvedexDrawingFont.Strikeout = value ? 1 : 0;
        }
        
        public bool WordWrap
        {
            get => NativeNorvedexDrawingFont.WordWrap == 1;
            set => NativeNorvedexDrawingFont.WordWrap = value ? 1 : 0;
        }
        
        public bool AutoWidth
        {
            get => NativeNorvedexDrawingFont.AutoWidth == 1;
            set => NativeNorvedexDrawingFont.AutoWidth = value ? 1 : 0;
        }
        
        /// <summary>
        /// Justify is passed through as a raw int, with no enum or range check.
        /// </summary>
        public int Justify
        {
            get => NativeNorvedexDrawingFont.Justify;
            set => NativeNorvedexDrawingFont.Justify = value;
        }

        public void SetTextColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingFont.TextColorSet(alpha, red, green, blue);
        }
        
        public void SetBackgroundColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingFont.BackgroundColorSet(alpha, red, green, blue);
        }
        
        /// <summary>
        /// SizeUp and SizeDown change the size on the native side. The step and any limits are not
        /// set here, so read Size afterward to get the new value.
        /// </summary>
        public void SizeUp()
        {
            NativeNorvedexDrawingFont.SizeUp();
        }
        
        public void SizeDown()
        {
            NativeNorvedexDrawingFont.SizeDown();
        }
    }
}
