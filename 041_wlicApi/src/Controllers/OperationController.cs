/*
 * Returns, for an execution id taken from the URL, whatever response
 * LicenseService.getOperationStatus produces, unchanged.
 */
using System.Net.Http;
using System.Web.Http;

namespace wlic.Api.Controllers
{
    [RoutePrefix("api/operation/{executionId}")]
    public class OperationController : ApiController
    {
        [Route("")]
        [HttpGet]
        public HttpResponseMessage GetOperationResult(string executionId)
        {
            return LicenseService.getOperationStatus(executionId);
        }
    }
}
