namespace Norvedex.Macro.API
{
    public static class NorvedexWrapperObjectExtensions
    {
        /// <summary>
        /// NorvedexWrapperObject.CastIfAny called on the native object: a wrapper of type T, or null
        /// when the native object is null.
        /// </summary>
        public static T CastIfAny<T>(this object nativeObject) where T : NorvedexWrapperObject, new()
        {
            return NorvedexWrapperObject.CastIfAny<T>(nativeObject);
        }
    }
}
