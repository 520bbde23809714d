/*
 * Declares a disposable wrapped site that exposes its version information as a read-only property.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;
    using Norvedex.Macro.Wrapper;

    public interface INorvedexSite : INorvedexWrapperObject , IDisposable
    {
        INorvedexVersionInformation VersionInformation { get; }
        
    }
}
