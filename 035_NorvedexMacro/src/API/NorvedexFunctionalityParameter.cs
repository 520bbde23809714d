/*
 * Wraps a native parameter object, held in the base class's NativeObject, and exposes its name,
 * type, value, section and format-qualified properties. Some members cast NativeObject to the
 * typed native parameter. The rest call methods on NativeObject directly and turn the result into
 * a string.
 */
using Norvedex.Macro.API.Library;

namespace Norvedex.Macro.API
{
    public class NorvedexFunctionalityParameter : NorvedexWrapperObject
    {
        /// <summary>
        /// Casts again on every access, so a NativeObject of another type throws on first use.
        /// </summary>
        private MelvoDor.NorvedexFunctionalityParameter NativeNorvedexFunctionalityParameter => (MelvoDor.NorvedexFunctionalityParameter) NativeObject;

        public string Name => NativeNorvedexFunctionalityParameter.Name;

        public string InternalName => NativeNorvedexFunctionalityParameter.InternalName;

        public string NorvedexType => NativeNorvedexFunctionalityParameter.Type;

        /// <summary>
        /// A T that does not match the stored value's runtime type throws at the cast.
        /// </summary>
        public T GetValue<T>() => (T) NativeNorvedexFunctionalityParameter.Value;

        public T GetDefaultValue<T>() => NativeNorvedexFunctionalityParameter.DefaultValue;

        public string Section => NativeNorvedexFunctionalityParameter.Section;

        public void SetValue(object value)
        {
            NativeNorvedexFunctionalityParameter.Value = value;
        }

        /// <summary>
        /// Reads the native indexer keyed by both property name and format.
        /// </summary>
        public string GetPropertyValue(string bstrProp, string bstrFormat)
        {
            return NativeNorvedexFunctionalityParameter[bstrProp, bstrFormat];
        }

        public void SetPropertyValue(string bstrProp, string bstrFormat, string value)
        {
            NativeNorvedexFunctionalityParameter[bstrProp, bstrFormat] = value;
        }

        /// <summary>
        /// Yields null instead of throwing when the native call returns null; the string members
        /// below do the same.
        /// </summary>
        public string Format => NativeObject.Format()?.ToString();

        public string Level => NativeObject.Level()?.ToString();

        public string Id => NativeObject.Id()?.ToString();

        /// <summary>
        /// True only when Locked() returns exactly 1; 0, 2 or any other value gives false.
        /// </summary>
        public bool IsLocked => (NativeObject.Locked() == 1);

        public string Localization => NativeObject.Localisation()?.ToString();

        public string Key => NativeObject.Key()?.ToString();

        public string DisplayMode => NativeObject.DisplayMode()?.ToString();

        public string FoundLocalization => NativeObject.FoundLocalisation()?.ToString();
    }
}
