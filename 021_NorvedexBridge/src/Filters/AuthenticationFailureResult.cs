/*
 * Web API action result that yields a 401 Unauthorized response carrying the given reason phrase
 * and linked to the original request.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Norvedex.Bridge.Filters
{
	public class AuthenticationFailureResult : IHttpActionResult
	{
		public string ReasonPhrase { get; private set; }

		public HttpRequestMessage Request { get; private set; }

		public AuthenticationFailureResult(string reasonPhrase, HttpRequestMessage request)
		{
			ReasonPhrase = reasonPhrase;
			Request = request;
		}

		/// <summary>
		/// Completes synchronously, and the cancellation token is not used.
		/// </summary>
		public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
		{
			return Task.FromResult(Execute());
		}

		private HttpResponseMessage Execute()
		{
			return new HttpResponseMessage(HttpStatusCode.Unauthorized)
			{
				RequestMessage = Request,
				ReasonPhrase = ReasonPhrase
			};
		}
	}
}
