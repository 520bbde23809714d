/*
 * Thin wrapper over a native color-matrix object: each member passes its arguments unchanged to
 * nativeObject, and the element getter casts the native result to float.
 */
using Norvedex.Macro.API;

namespace Norvedex.Macro.API.Drawings {
    public class ColorMatrix : NorvedexCOMObject {

        public ColorMatrix(object obj) : base(obj) { }

        public float M(short row, short col) {
            return (float)nativeObject.m(row, col);
        }

        /// <summary>
        /// This overload of M takes a third argument and writes the element instead of reading it.
        /// </summary>
        public void M(short row, short col, float value) {
            nativeObject.m(row, col, value);
        }

        public void Initialize() {
            nativeObject.initialize();
        }

        public void TargetColorSet(short red, short green, short blue) {
            nativeObject.targetColorSet(red, green, blue);
        }

        public void GrayscaleMatrix() {
            nativeObject.grayscaleMatrix();
        }
        public void Flush() {
            nativeObject.Flush();
        }
    }
}
