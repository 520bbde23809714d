/*
 * Wraps a native version-information object. Name and the internal, patch and release numbers are
 * read through a typed cast of NativeObject, and property values are looked up by object, id or
 * name-or-field string through the one native GetProp call.
 */
using MelvoDor;

namespace Norvedex.Macro.API
{
    public class NorvedexVersionInformation : NorvedexWrapperObject
    {
        /// <summary>
        /// The cast is made again on each member access rather than stored once.
        /// </summary>
        MelvoDor.NorvedexVersionInformation NativeNorvedexVersionInformation => (MelvoDor.NorvedexVersionInformation)NativeObject;

        public string Name => NativeNorvedexVersionInformation.Name();

        public int InternalNumber => NativeNorvedexVersionInformation.InternalNumber();

        public int PatchNumber => NativeNorvedexVersionInformation.PatchNumber();

        public int ReleaseNumber => NativeNorvedexVersionInformation.ReleaseNumber();

        public string GetPropertyValue(NorvedexObject property)
        {
            return NativeNorvedexVersionInformation.GetProp(NativeObjectOf(property));
        }

        public string GetPropertyValue(NorvedexId propertyId)
        {
            return NativeNorvedexVersionInformation.GetProp(propertyId?.Value);
        }
        
        public string GetPropertyValue(string nameOrFieldId)
        {
            return NativeNorvedexVersionInformation.GetProp(nameOrFieldId);
        }
        
        /// <summary>
        /// These two read straight from NativeObject without the cast, and the ?. operator makes
        /// them return null when the native value is null.
        /// </summary>
        public string CompilationMode => NativeObject.CompilationMode?.ToString();
        
        public string ReleasePackNumber => NativeObject.ReleasePackNumber?.ToString();
    }
}
