/*
 * Web API action result that answers with 401 Unauthorized, carrying the given reason phrase and
 * attaching the originating request to the response.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;

    public class AuthenticationFailureResult : IHttpActionResult
    {
        /// <summary>
        /// Leaves the reason phrase and request unset, so both are null when the response is built.
        /// </summary>
        public AuthenticationFailureResult()
        {
        }

        public AuthenticationFailureResult(string reasonPhrase, HttpRequestMessage request)
        {
            ReasonPhrase = reasonPhrase;
            Request = request;
        }

        private string ReasonPhrase { get; }

        private HttpRequestMessage Request { get; }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The response is built synchronously and returned as a completed task, and the
            // cancellation token is never consulted.
            return Task.FromResult(Execute());
        }

        private HttpResponseMessage Execute()
        {
            return new HttpResponseMessage(HttpStatusCode.Unauthorized) { RequestMessage = Request, ReasonPhrase = ReasonPhrase };
        }
    }
}
