/*
 * Replaces the given object with a wizard that its root builds from the object's Id, then forwards
 * Run, Context and Picture to that wizard by name.
 */
namespace Norvedex.Macro.API.Utils
{
    using Norvedex.Macro.API;
    
    public class NorvedexWizard : NorvedexWrapperObject
    {
        protected override void SetNativeObject(object value)
        {
            // The root is disposed once the call returns; a null root leaves the native object
            // null.
            using (NorvedexRoot root = ((NorvedexObject)value).Root)
            {
                base.SetNativeObject(root?.CallFunction<NorvedexWrapperObject>("~AfLYxbu47b00[WizardRun]", ((NorvedexObject)value).Id, null, null, null, null, null));
            }
        }

        public bool Run() => this.InvokeFunction<bool>("Run", null);

        public NorvedexWizardContext Context() => this.InvokeFunction<NorvedexWizardContext>("Manager", null);

        public void Picture(NorvedexId pictureId)
        {
            // A null id sends null.
            this.InvokeMethod("Picture", pictureId != null ? pictureId.Value : null);
        }
    }
}
