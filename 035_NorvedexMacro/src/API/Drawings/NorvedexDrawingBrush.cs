/*
 * Wraps a native drawing brush so macro code can read and change its type and its solid, hatch,
 * linear-gradient and path-gradient colors. Each member passes straight through to the WeldaRen
 * brush cast from NativeObject, and nothing is cached, so every read goes back to the native
 * object. Most colors can be set either as one int through a property or as separate alpha, red,
 * green and blue shorts through a Set method, and each form uses its own native call.
 */
using Norvedex.Macro.API.Enums;
using Norvedex.Macro.API.Utils;
using System;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingBrush : NorvedexWrapperObject
    {
        /// <summary>
        /// The brush is recast on each use rather than stored in a field.
        /// </summary>
        private WeldaRen.NorvedexDrawingBrush NativeNorvedexDrawingBrush => (WeldaRen.NorvedexDrawingBrush)NativeObject;

        public int Id => NativeNorvedexDrawingBrush.Id;
        
        public BrushType Type
        {
            // Type is held natively as a short and converted to and from BrushType here. The
            // setter narrows the enum value to short before sending it.
            get => (BrushType)NativeNorvedexDrawingBrush.get_Type();
            set => NativeNorvedexDrawingBrush.set_Type((short)value);
        }
        
        /// <summary>
        /// The int color is passed through as is; this class never packs or unpacks channels.
        /// </summary>
        public int Color
        {
            get => NativeNorvedexDrawingBrush.get_Color();
            set => NativeNorvedexDrawingBrush.set_Color(value);
        }

        /// <summary>
        /// The four channels are sent separately with no range check here, so values outside 0 to
        /// 255 reach the native call unchanged.
        /// </summary>
        public void SetColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.ColorSet(alpha, red, green, blue);
        }
        
        public int HatchStyle
        {
            get => NativeNorvedexDrawingBrush.HatchStyle;
            set => NativeNorvedexDrawingBrush.HatchStyle = value;
        }

        public int ForegroundHatchColor
        {
            get => NativeNorvedexDrawingBrush.get_HatchColorFore();
            set => NativeNorvedexDrawingBrush.set_HatchColorFore(value);
        }

        public void SetForegroundHatchColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.HatchColorForeSet(alpha, red, green, blue);
        }
        
        public int BackgroundHatchColor
        {
            get => NativeNorvedexDrawingBrush.get_HatchColorBack();
            set => NativeNorvedexDrawingBrush.set_HatchColorBack(value);
        }
        
        public void SetBackgroundHatchColor(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.HatchColorBackSet(alpha, red, green, blue);
        }

        public LinearGradientMode LinearGradientMode
        {
            // LinearGradientMode is stored natively as an int, and the getter casts it without
            // checking. An undefined native value comes back as an unnamed LinearGradientMode
            // rather than as an error.
            get => (LinearGradientMode)NativeNorvedexDrawingBrush.LinearGradientMode;
            set => NativeNorvedexDrawingBrush.LinearGradientMode = (int)value;
        }

        public int LinearGradientColor1
        {
            get => NativeNorvedexDrawingBrush.get_LinearGradientColor1();
            set => NativeNorvedexDrawingBrush.set_LinearGradientColor1(value);
        }

        public int LinearGradientColor2
        {
            get => NativeNorvedexDrawingBrush.get_LinearGradientColor2();
            set => NativeNorvedexDrawingBrush.set_LinearGradientColor2(value);
        }
        
        public void SetLinearGradientColor1(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.LinearGradientColor1Set(alpha, red, green, blue);
        }
        
        public void SetLinearGradientColor2(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.LinearGradientColor2Set(alpha, red, green, blue);
        }
        
        public int PathGradientColorBoundary
        {
            get => NativeNorvedexDrawingBrush.get_PathGradientColorBoundary();
            set => NativeNorvedexDrawingBrush.set_PathGradientColorBoundary(value);
        }
        
        public void SetPathGradientColorBoundary(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.PathGradientColorBoundarySet(alpha, red, green, blue);
        }
        
        public int PathGradientColorCenter
        {
            get => NativeNorvedexDrawingBrush.get_PathGradientColorCenter();
            set => NativeNorvedexDrawingBrush.set_PathGradientColorCenter(value);
        }
        
        public void SetPathGradientColorCenter(short alpha, short red, short green, short blue)
        {
            NativeNorvedexDrawingBrush.PathGradientColorCenterSet(alpha, red, green, blue);
        }
    }
}
