/*
 * Exposes a native shape's size and code, and forwards picture export to the native SaveAsPicture,
 * bridging its object-typed ref outputs to the caller's refs.
 */
using System;

namespace Norvedex.Macro.API
{
    public class NorvedexShape : NorvedexWrapperObject
    {
        private MelvoDor.NorvedexShape NativeShape { get { return (MelvoDor.NorvedexShape)this.NativeObject; } }

        public Int32 Width { get { return NativeShape.Width; } }

        public Int32 Height { get { return NativeShape.Height; } }

        public string Code { get { return NativeShape.Code; } }

        public void SaveAsPicture(string fileName, Norvedex.Macro.API.Enums.NorvedexFilePictureFormat filePictureFormat, Int32 bitsPerPixel, Int32 quality, Int32 resolution, Int32 height, Int32 width, ref Int32 imageHeight, ref Object imageWidth)
        {
            // The native call takes ref object, so both outputs are boxed into locals first and
            // copied back after the call.
            object heightValue = imageHeight;
            object widthValue = imageWidth;
            this.NativeShape.SaveAsPicture(fileName, (MelvoDor.NorvedexFilePictureFormat)filePictureFormat, bitsPerPixel, quality, resolution, height, width, ref heightValue, ref widthValue, 0);
            // The (int) casts need the native side to leave boxed Int32 values; otherwise an
            // InvalidCastException is thrown after the export has already run.
            imageHeight = (int)heightValue;
            imageWidth = (int)widthValue;
        }
    }
}
