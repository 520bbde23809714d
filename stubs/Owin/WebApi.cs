// Stand-in for System.Web.Http.Owin (Microsoft.AspNet.WebApi.Owin): UseWebApi runs Web API's HttpServer on
// each OWIN request, routing below the request's path base; a request no route matches goes on to the next
// middleware. HttpRequestMessage.GetOwinContext() gives the OWIN context of a Web API request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Microsoft.Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            var invoker = new HttpMessageInvoker(new HttpServer(configuration));
            return builder.Use(new Func<AppFunc, AppFunc>(next => environment => System.Web.Http.Owin.HttpMessageHandlerAdapter.Invoke(invoker, environment, next)));
        }
    }
}

namespace System.Web.Http.Owin
{
    internal static class HttpMessageHandlerAdapter
    {
        internal const string OwinContextKey = "MS_OwinContext";

        public static async Task Invoke(HttpMessageInvoker invoker, IDictionary<string, object> environment, AppFunc next)
        {
            var context = new OwinContext(environment);
            var request = new HttpRequestMessage(new HttpMethod((string)environment["owin.RequestMethod"]), context.Request.Uri)
            {
                Content = new StreamContent(context.Request.Body ?? Stream.Null)
            };
            foreach (var header in (IDictionary<string, string[]>)environment["owin.RequestHeaders"])
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            request.Properties["MS_OwinEnvironment"] = environment;
            request.Properties[OwinContextKey] = context;
            string pathBase = (string)environment["owin.RequestPathBase"];
            request.SetRequestContext(new OwinHttpRequestContext(context, request)
            {
                VirtualPathRoot = pathBase == "" ? "/" : pathBase,
                IsLocal = environment.TryGetValue("server.IsLocal", out var isLocal) && (bool)isLocal,
            });

            using (request)
            using (var response = await invoker.SendAsync(request, (CancellationToken)environment["owin.CallCancelled"]))
            {
                if (response.StatusCode == Net.HttpStatusCode.NotFound && request.Properties.ContainsKey(HttpPropertyKeys.NoRouteMatched))
                {
                    await next(environment);
                    return;
                }
                environment["owin.ResponseStatusCode"] = (int)response.StatusCode;
                environment["owin.ResponseReasonPhrase"] = response.ReasonPhrase;
                var headers = (IDictionary<string, string[]>)environment["owin.ResponseHeaders"];
                foreach (var header in response.Headers)
                    headers[header.Key] = header.Value.ToArray();
                if (response.Content != null)
                {
                    foreach (var header in response.Content.Headers)
                        headers[header.Key] = header.Value.ToArray();
                    await response.Content.CopyToAsync((Stream)environment["owin.ResponseBody"]);
                }
            }
        }
    }

    /// <summary>The request context Web API reads: the user is the OWIN request's user.</summary>
    internal class OwinHttpRequestContext : HttpRequestContext
    {
        private readonly IOwinContext _context;

        public OwinHttpRequestContext(IOwinContext context, HttpRequestMessage request)
        {
            _context = context;
            Url = new UrlHelper(request);
        }

        public override IPrincipal Principal
        {
            get => _context.Request.User;
            set
            {
                _context.Request.User = value;
                Thread.CurrentPrincipal = value;
            }
        }

        public override bool IncludeErrorDetail
        {
            get
            {
                var policy = Configuration?.IncludeErrorDetailPolicy ?? IncludeErrorDetailPolicy.Default;
                return policy == IncludeErrorDetailPolicy.Always || (policy != IncludeErrorDetailPolicy.Never && IsLocal);
            }
            // A value set here is dropped, so the policy and IsLocal always decide. Web API's OWIN
            // request context keeps a value that is set and returns it instead of the policy.
            set { }
        }
    }
}

namespace System.Net.Http
{
    using System.Web.Http.Owin;

    public static class OwinHttpRequestMessageExtensions
    {
        /// <summary>The OWIN context of a request served through UseWebApi; null otherwise.</summary>
        public static IOwinContext GetOwinContext(this HttpRequestMessage request) =>
            request.Properties.TryGetValue(HttpMessageHandlerAdapter.OwinContextKey, out var context) ? (IOwinContext)context : null;
    }
}
