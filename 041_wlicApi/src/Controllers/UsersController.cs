/*
 * Exposes the user list, one user's licence and bulk user removal. Each action passes an operation
 * name and an optional parameter object to LicenseService.launchOperation and returns its
 * response.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace wlic.Api.Controllers
{
    [RoutePrefix("api/users")]
    public class UsersController : ApiController
    {
        [Route("")]
        [HttpGet]
        public HttpResponseMessage GetAllUsers()
        {
            // This operation takes no parameters, so null is passed as the parameter object.
            return LicenseService.launchOperation("GetUsers", null);
        }

        private class UserParameter
        {
            public string login { get; set; }
        }

        [Route("{userLogin}/licence")]
        [HttpGet]
        public HttpResponseMessage GetUserLicence(string userLogin)
        {
            var p = new UserParameter()
            {
                login = userLogin
            };
            return LicenseService.launchOperation("GetUserLicence", p);
        }

        public class UsersToRemove
        {
            public List<string> logins { get; set; }
        }

        /// <summary>
        /// Shares the empty route with GetAllUsers, and the HTTP verb decides which action runs.
        /// </summary>
        [Route("")]
        [HttpDelete]
        public HttpResponseMessage RemoveUsers([FromBody]UsersToRemove postParams)
        {
            // The body object is forwarded as is, not copied into a separate parameter class as in
            // the other actions.
            return LicenseService.launchOperation("RemoveUsers", postParams);
        }
    }
}
