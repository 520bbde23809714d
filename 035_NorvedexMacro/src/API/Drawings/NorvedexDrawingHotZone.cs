using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.API.Drawings
{
    public class NorvedexDrawingHotZone : NorvedexWrapperObject
    {
        private WeldaRen.NorvedexDrawingHotZone NativeNorvedexDrawingHotZone => (WeldaRen.NorvedexDrawingHotZone)NativeObject;

        /// <summary>
        /// Get the specified property value of the hot zone.
        /// </summary>
        /// <typeparam name="T">The type of the property to retrieve</typeparam>
        /// <param name="property">The name of the property to retrieve</param>
        /// <returns>The requested property</returns>
        public T GetPropertyValue<T>(string property)
        {
            return (T)NativeNorvedexDrawingHotZone[property];
        }
    }
}
