using System.Threading.Tasks;

namespace Jalririo.ApplicationServer.WebServices
{
    /// <summary>
    /// Unlike JalririoWebService, it gets no context, only a Logger set inside the assembly.
    /// </summary>
    public abstract class InternalWebService<TParam> where TParam : class
    {
        public abstract Task<JalririoResponse> Execute(TParam arg);

        public ILogger Logger { get; internal set; }

    }


}
