/*
 * Declares the root entry point, which finds objects by id or path, describes collections, returns
 * the current environment and selections, prints messages, reads code templates and creates
 * progress controls.
 */
using System;
using Jalririo.Service.Questionnaire.Mapping;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Enums;

namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;

    using Norvedex.Macro.Wrapper;

    /// <summary>
    /// Because it extends INorvedexObject, a root also has every object member.
    /// </summary>
    public interface INorvedexRoot : INorvedexObject, INorvedexItem, INorvedexWrapperObject, IDisposable
    {
        INorvedexCurrentEnvironment CurrentEnvironment { get; }
        INorvedexObject GetObjectFromId(NorvedexId objectId);
        INorvedexObject GetObjectFromPath(string objectId);
        INorvedexObject GetCollectionDescription(NorvedexId collectionId);
        INorvedexProgressControl CreateNorvedexProgressControl();
        INorvedexCollection GetSelection(string str);
        void PrintMessage(string message);
        string GetCodeTemplateValue(string codeTemplate);

    }
}
