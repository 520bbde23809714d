/*
 * Read-only views of a request context: a native root object plus request headers, query values,
 * paging bounds, path and correlation id.
 */
using System.Collections.Generic;

namespace Jalririo.ApplicationServer.WebServices
{
    public interface IJalririoContext
    {
        IJalririoRequest Request { get; }

        object NativeRoot { get; }
    }

    public interface IJalririoRequest
    {
        string CorrelationId { get; }

        IDictionary<string, string[]> Headers { get; }

        int Start { get; }
        int Limit { get; }
        string Path { get; }

        IDictionary<string, string[]> Query { get; }
    }

}
