using System.Configuration;
using System.Threading.Tasks;
using System.Web.Http;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;
using Norvedex.WebServiceFactory.Extensions.Core;
using Norvedex.WebServices.Common.Models;

namespace Norvedex.WebServices.Common
{
    /// <summary>
    /// Base class for all controllers executing a query
    /// </summary>
    public class QueryControllerBase : ApiController
    {
        private readonly IMacroBridge _macroBridge;

        /// <summary>
        /// The bridge is resolved per controller instance from the plugin container.
        /// </summary>
        public QueryControllerBase()
        {
            _macroBridge = PluginContainer.GetService<IMacroBridge>();
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public virtual async Task<IHttpActionResult> ExecuteQuery(Query query)
        {
            // The macro to run is always taken from the QueryMacroId app setting; the request
            // cannot choose it.
            var queryMacroMetadata = new MacroMetadata
                                     {
                                         Id = ConfigurationManager.AppSettings["QueryMacroId"],
                                         Parameter = query.Parameter,
                                         AuthenticationToken = Request?.Headers.Authorization.Parameter,
                                         EnvironmentId = query.EnvironmentId,
                                         RepositoryId = query.RepositoryId,
                                         ProfileId = query.ProfileId
                                     };
            // The session must be opened before CallMacro, which reads JalririoSessionToken from the
            // same metadata.
            queryMacroMetadata.JalririoSessionToken = _macroBridge.BeginSession(queryMacroMetadata);
            // Runs the blocking macro call on a pool thread so the request thread is freed while
            // it waits.
            try
            {
                var result = await Task.Run(() => _macroBridge.CallMacro(queryMacroMetadata));

                return Ok(result.Result);
            }
            finally
            {
                // Closes the session whether or not CallMacro succeeds.
                _macroBridge.CloseSession(queryMacroMetadata.JalririoSessionToken);
            }
        }
    }
}
