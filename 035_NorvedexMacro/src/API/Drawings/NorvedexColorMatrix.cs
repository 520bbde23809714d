/*
 * Exposes a native color matrix to macro code by passing every call, with its arguments unchanged,
 * to the WeldaRen object held in NativeObject; this class keeps no state of its own.
 */
using Norvedex.Macro.API.Drawings;
using Norvedex.Macro.API.Enums;
using Norvedex.Macro.API.Utils;
using System.Diagnostics.CodeAnalysis;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexColorMatrix : NorvedexWrapperObject
    {
        /// <summary>
        /// NativeObject is cast again on every access, so a wrong underlying type only throws
        /// InvalidCastException when a member is first used.
        /// </summary>
        private WeldaRen.NorvedexColorMatrix NativeColorMatrix => (WeldaRen.NorvedexColorMatrix)NativeObject;

        public float GetMatrix(short row, short col)
        {
            return NativeColorMatrix.get_m(row, col);
        }

        public void SetMatrix(short row, short col, float value)
        {
            NativeColorMatrix.set_m(row, col, value);
        }

        public void Initialize()
        {
            NativeColorMatrix.Initialize();
        }

        public void TargetColorSet(short red, short green, short blue)
        {
	        NativeColorMatrix.TargetColorSet(red, green, blue);
        }

        public void GrayscaleMatrix()
        {
	        NativeColorMatrix.GrayscaleMatrix();
        }

        public void Flush()
        {
            NativeColorMatrix.Flush();
        }
    }
}
