/*
 * Exposes a licence user's product list over HTTP: GET reads it, POST adds product codes and
 * DELETE removes them. Each action copies the route values into a parameter object, and for writes
 * also the request body's Codes list. It passes that object with an operation name to
 * LicenseService.launchOperation and returns the response unchanged.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace wlic.Api.Controllers
{
    /// <summary>
    /// Both placeholders bind by name to the licenceCode and userLogin arguments of every action
    /// below.
    /// </summary>
    [RoutePrefix("api/licences/{licenceCode}/users/{userLogin}")]
    public class LicenceUsersController: ApiController
    {
        private class UserProductsParameters
        {
            public string Licence { get; set; }
            public string Login { get; set; }
        }

        /// <summary>
        /// Public because Web API deserializes the request body into it, so the body must carry a
        /// Codes list.
        /// </summary>
        public class Products
        {
            public List<string> Codes { get; set; }
        }

        private class UserProductsSetParameters : UserProductsParameters
        {
            /// <summary>
            /// Carries the body's Codes list alongside the inherited licence and login values.
            /// </summary>
            public List<string> Productcodes { get; set; }
        }

        [Route("products")]
        [HttpGet]
        public HttpResponseMessage GetAllUserProducts(string licenceCode, string userLogin)
        {
            var p = new UserProductsParameters()
            {
                Licence = licenceCode,
                Login = userLogin
            };
            return LicenseService.launchOperation("GetUserProducts", p);
        }

        [Route("products")]
        [HttpPost]
        public HttpResponseMessage AddUserProducts(string licenceCode, string userLogin, [FromBody]Products postParams)
        {
            var p = new UserProductsSetParameters()
            {
                Licence = licenceCode,
                Login = userLogin,
                Productcodes = postParams.Codes
            };
            return LicenseService.launchOperation("AddUserProducts", p);
        }

        /// <summary>
        /// DELETE also reads the codes from the request body, so clients must send a body with the
        /// delete request.
        /// </summary>
        [Route("products")]
        [HttpDelete]
        public HttpResponseMessage RemoveUserProducts(string licenceCode, string userLogin, [FromBody]Products postParams)
        {
            var p = new UserProductsSetParameters()
            {
                Licence = licenceCode,
                Login = userLogin,
                Productcodes = postParams.Codes
            };
            return LicenseService.launchOperation("RemoveUserProducts", p);
        }
    }
}
