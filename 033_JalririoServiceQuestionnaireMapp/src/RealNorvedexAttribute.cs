/*
 * Wraps a NorvedexAttribute behind INorvedexAttribute. Values are read and written through the
 * native object, and each translation comes back as a new wrapper.
 */
using Norvedex.Macro.API;

namespace Jalririo.Service.Questionnaire.Mapping
{
    public interface INorvedexAttribute : INorvedexWrapperObject
    {
        INorvedexAttribute Translate(NorvedexId languageId);
        object GetValue();
        void SetValue(object value);
    }

    internal class RealNorvedexAttribute : RealNorvedexWrapperObject, INorvedexAttribute
    {
        private NorvedexAttribute RealAttribute { get { return (NorvedexAttribute)this.RealWrapperObject; } }

        internal RealNorvedexAttribute(NorvedexAttribute realNorvedexAttribute) : base(realNorvedexAttribute)
        {
        }
        
        public object GetValue()
        {
            // Reads pass the "display" argument to the native Value, but SetValue assigns Value
            // without any argument, so reads and writes use different forms of the native access.
            return RealAttribute.NativeObject.Value("display");
        }

        public void SetValue(object value)
        {
            RealAttribute.NativeObject.Value = value;
        }

        public INorvedexAttribute Translate(NorvedexId languageId)
        {
            // Each call wraps the translated native attribute in a new RealNorvedexAttribute and
            // leaves this wrapper unchanged.
            return new RealNorvedexAttribute(this.RealAttribute.Translate(languageId));
        }
    }
}
