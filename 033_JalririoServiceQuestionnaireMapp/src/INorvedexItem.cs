namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;

    /// <summary>
    /// An item of the repository (object, root or collection): its root and the functions it can
    /// call by method id; disposing releases the wrapped item.
    /// </summary>
    public interface INorvedexItem : INorvedexWrapperObject, IDisposable
    {
        INorvedexRoot Root { get; }

        INorvedexItem CallFunction(string functionId, params object[] args);

        bool CallFunctionValue(string functionId, params object[] args);

        string CallFunctionString(string functionId, params object[] args);

        INorvedexWizardContext CallWizardContext(string wizardId);
    }
}
