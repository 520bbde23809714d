/*
 * Declares a disposable wizard context with a settable creation mode and a Create method that
 * returns an untyped object.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using Norvedex.Macro.API.Enums;
    using Norvedex.Macro.Wrapper;

    public interface INorvedexWizardContext:INorvedexWrapperObject, System.IDisposable
    {
        WizardCreateMode Mode { get; set; }
        object Create();

    }
}
