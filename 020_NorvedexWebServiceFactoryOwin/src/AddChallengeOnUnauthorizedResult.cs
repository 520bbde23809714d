/*
 * Wraps another action result and, after it runs, adds a WWW-Authenticate challenge to the
 * response only when that response is a 401 that carries no challenge of the same scheme; every
 * other response passes through unchanged.
 */
namespace Norvedex.WebServiceFactory.Owin
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;

    public class AddChallengeOnUnauthorizedResult : IHttpActionResult
    {
        public AddChallengeOnUnauthorizedResult(AuthenticationHeaderValue challenge, IHttpActionResult innerResult)
        {
            Challenge = challenge;
            InnerResult = innerResult;
        }

        private AuthenticationHeaderValue Challenge { get; }

        private IHttpActionResult InnerResult { get; }

        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await InnerResult.ExecuteAsync(cancellationToken);

            // The scheme comparison is ordinal and case-sensitive; with no existing challenges All
            // returns true, so a bare 401 receives the challenge.
            if (response.StatusCode == HttpStatusCode.Unauthorized && response.Headers.WwwAuthenticate.All(h => h.Scheme != Challenge.Scheme))
            {
                response.Headers.WwwAuthenticate.Add(Challenge);
            }

            return response;
        }
    }
}
