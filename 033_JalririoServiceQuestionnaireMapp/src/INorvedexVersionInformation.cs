/*
 * Declares disposable wrapped version information that exposes only a read-only name.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;
    using Norvedex.Macro.Wrapper;

    public interface INorvedexVersionInformation:INorvedexWrapperObject , IDisposable
    {
        string Name { get; }
        
    }
}
