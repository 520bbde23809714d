// Stand-in for Swashbuckle.Core 5.x: HttpConfiguration.EnableSwagger(...) maps swagger/docs/{apiVersion},
// which answers the Swagger 2.0 document of the API as Web API's ApiExplorer describes it (each action's
// path, verb and parameters, the OAuth2 scheme, then the operation filters applied to each operation);
// EnableSwaggerUi(...) maps swagger and swagger/ui/{*assetPath}, a plain page listing the operations (index) and the
// page a sign-in returns to (o2c-html).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger;

namespace Swashbuckle.Swagger
{
    public interface IOperationFilter
    {
        void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription);
    }

    /// <summary>The schemas the document defines, by name.</summary>
    public class SchemaRegistry
    {
        public IDictionary<string, JObject> Definitions { get; } = new Dictionary<string, JObject>();
    }

    /// <summary>A Swagger 2.0 operation (lower-case names, as they are written).</summary>
    public class Operation
    {
        public IList<string> tags;
        public string operationId;
        public IList<string> consumes;
        public IList<string> produces;
        public IList<Parameter> parameters;
        public IDictionary<string, Response> responses;
        public bool? deprecated;
        public IList<IDictionary<string, IEnumerable<string>>> security;
    }

    public class Parameter
    {
        public string name;
        public string @in;
        public bool? required;
        public string type;
    }

    public class Response
    {
        public string description;
    }
}

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal Func<HttpRequestMessage, string> RootUrlResolver = request => request.RequestUri.GetLeftPart(UriPartial.Authority) + request.GetRequestContext()?.VirtualPathRoot?.TrimEnd('/');
        internal readonly Dictionary<string, string> Versions = new Dictionary<string, string>();
        internal readonly Dictionary<string, OAuth2SchemeBuilder> SecuritySchemes = new Dictionary<string, OAuth2SchemeBuilder>();
        internal readonly List<Func<IOperationFilter>> OperationFilters = new List<Func<IOperationFilter>>();

        public void RootUrl(Func<HttpRequestMessage, string> rootUrlResolver) => RootUrlResolver = rootUrlResolver;

        public void SingleApiVersion(string version, string title)
        {
            Versions.Clear();
            Versions[version ?? "v1"] = title;
        }

        public OAuth2SchemeBuilder OAuth2(string name) => SecuritySchemes[name] = new OAuth2SchemeBuilder();

        public void OperationFilter<TFilter>() where TFilter : IOperationFilter, new() => OperationFilters.Add(() => new TFilter());
    }

    public class OAuth2SchemeBuilder
    {
        internal readonly JObject Scheme = new JObject { ["type"] = "oauth2" };

        public OAuth2SchemeBuilder Description(string description) { Scheme["description"] = description; return this; }

        public OAuth2SchemeBuilder Flow(string flow) { Scheme["flow"] = flow; return this; }

        public OAuth2SchemeBuilder AuthorizationUrl(string url) { Scheme["authorizationUrl"] = url; return this; }

        public OAuth2SchemeBuilder Scopes(Action<IDictionary<string, string>> configure)
        {
            var scopes = new Dictionary<string, string>();
            configure(scopes);
            Scheme["scopes"] = JObject.FromObject(scopes);
            return this;
        }
    }

    public class SwaggerUiConfig
    {
        internal string ClientId, Realm, AppName;
        internal bool Validator = true;

        /// <summary>
        /// Only the client id, realm and application name are kept, and they are only shown as text
        /// on the index page. The client secret, scope separator and extra query parameters are
        /// ignored here, whereas Swashbuckle passes all of them to the Swagger UI's OAuth2 sign-in.
        /// </summary>
        public void EnableOAuth2Support(string clientId, string clientSecret, string realm, string appName, string scopeSeperator = " ", Dictionary<string, string> additionalQueryStringParams = null)
        {
            ClientId = clientId;
            Realm = realm;
            AppName = appName;
        }

        /// <summary>
        /// Nothing in this stub reads the flag; in Swashbuckle it removes the online validator
        /// badge from the Swagger UI page.
        /// </summary>
        public void DisableValidator() => Validator = false;
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docs;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            _config = config;
            _docs = docs;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            var ui = new SwaggerUiConfig();
            configure?.Invoke(ui);
            _config.Routes.MapHttpRoute("swagger_ui_shortcut", "swagger", null, null, new RedirectHandler("swagger/ui/index"));
            _config.Routes.MapHttpRoute("swagger_ui", "swagger/ui/{*assetPath}", null, null, new SwaggerUiHandler(_docs, ui));
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig, Action<SwaggerDocsConfig> configure = null)
        {
            var docs = new SwaggerDocsConfig();
            configure?.Invoke(docs);
            httpConfig.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerDocsHandler(docs));
            return new SwaggerEnabledConfiguration(httpConfig, docs);
        }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docs;

        public SwaggerDocsHandler(SwaggerDocsConfig docs)
        {
            _docs = docs;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string version = (string)request.GetRouteData().Values["apiVersion"];
            if (!_docs.Versions.TryGetValue(version, out string title))
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound, "Unknown API version " + version));
            }
            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(Document(request, version, title).ToString(), Encoding.UTF8, "application/json")
            };
            return Task.FromResult(response);
        }

        internal JObject Document(HttpRequestMessage request, string version, string title)
        {
            var root = new Uri(_docs.RootUrlResolver(request));
            var registry = new SchemaRegistry();
            var filters = _docs.OperationFilters.Select(create => create()).ToList();
            var paths = new JObject();
            // Actions that share a path and verb are reduced to the first one here, whereas
            // Swashbuckle throws for such a conflict unless ResolveConflictingActions is
            // configured.
            foreach (var description in Describe(request))
            {
                string path = "/" + description.RelativePath.Split('?')[0];
                // The responses are always a bare 200 and body parameters carry no schema, so the
                // definitions stay empty unless a filter adds some. Swashbuckle describes the
                // return type (204 for void) and registers the models of bodies and results in the
                // schema registry.
                var operation = new Operation
                {
                    tags = new List<string> { description.ActionDescriptor.ControllerDescriptor.ControllerName },
                    operationId = description.ActionDescriptor.ControllerDescriptor.ControllerName + "_" + description.ActionDescriptor.ActionName,
                    consumes = new List<string>(),
                    produces = new List<string> { "application/json", "text/json", "application/xml", "text/xml" },
                    parameters = description.ParameterDescriptions.SelectMany(p => Parameters(p, path)).ToList(),
                    responses = new Dictionary<string, Response> { ["200"] = new Response { description = "OK" } },
                    deprecated = false
                };
                foreach (var filter in filters)
                {
                    filter.Apply(operation, registry, description);
                }
                var item = (JObject)(paths[path] ?? (paths[path] = new JObject()));
                item[description.HttpMethod.Method.ToLowerInvariant()] = JObject.FromObject(operation, JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            var document = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = version, ["title"] = title },
                ["host"] = root.Authority,
                ["basePath"] = root.AbsolutePath.TrimEnd('/') == "" ? "/" : root.AbsolutePath.TrimEnd('/'),
                ["schemes"] = new JArray(root.Scheme),
                ["paths"] = paths,
                ["definitions"] = JObject.FromObject(registry.Definitions),
            };
            if (_docs.SecuritySchemes.Count > 0)
            {
                document["securityDefinitions"] = new JObject(_docs.SecuritySchemes.Select(s => new JProperty(s.Key, s.Value.Scheme)));
            }
            return document;
        }

        /// <summary>The API's actions, one a path and verb (the first described wins), in path order.</summary>
        internal static IEnumerable<ApiDescription> Describe(HttpRequestMessage request) =>
            request.GetConfiguration().Services.GetApiExplorer().ApiDescriptions
                .GroupBy(d => d.RelativePath.Split('?')[0].ToLowerInvariant() + " " + d.HttpMethod.Method)
                .Select(g => g.First())
                .OrderBy(d => d.RelativePath.Split('?')[0], StringComparer.Ordinal);

        /// <summary>A parameter in the path, the query or the body; a complex type bound from the URI gives one query parameter a property.</summary>
        private static IEnumerable<Parameter> Parameters(ApiParameterDescription description, string path)
        {
            Type type = description.ParameterDescriptor?.ParameterType ?? typeof(string);
            if (description.Source == ApiParameterSource.FromBody)
            {
                yield return new Parameter { name = description.Name, @in = "body", required = true };
                yield break;
            }
            if (Type.GetTypeCode(type) == TypeCode.Object && type != typeof(Guid))
            {
                foreach (var property in type.GetProperties().Where(p => p.CanWrite))
                {
                    yield return new Parameter { name = property.Name, @in = "query", required = false, type = TypeName(property.PropertyType) };
                }
                yield break;
            }
            bool inPath = path.IndexOf("{" + description.Name + "}", StringComparison.OrdinalIgnoreCase) >= 0;
            yield return new Parameter
            {
                name = description.Name,
                @in = inPath ? "path" : "query",
                required = inPath || !(description.ParameterDescriptor?.IsOptional ?? false),
                type = TypeName(type)
            };
        }

        /// <summary>
        /// Only a type name is given, and dates fall to string with no format, while Swashbuckle
        /// also writes formats such as int32, int64 or date-time.
        /// </summary>
        private static string TypeName(Type type)
        {
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type))
            {
                case TypeCode.Boolean: return "boolean";
                case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: return "integer";
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return "number";
                default: return "string";
            }
        }
    }

    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docs;
        private readonly SwaggerUiConfig _ui;

        public SwaggerUiHandler(SwaggerDocsConfig docs, SwaggerUiConfig ui)
        {
            _docs = docs;
            _ui = ui;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            string asset = (string)request.GetRouteData().Values["assetPath"];
            if (asset == "o2c-html")
            {
                // The page a sign-in returns to: it hands the answer in its query to the UI page that opened the sign-in.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("<!DOCTYPE html><html><head><title>Swagger UI</title></head><body><script>var qp = {};"
                        + "location.search.substring(1).split('&').forEach(function (p) { var kv = p.split('='); qp[decodeURIComponent(kv[0])] = decodeURIComponent(kv[1] || ''); });"
                        + "if (window.opener && window.opener.onOAuthComplete) { window.opener.onOAuthComplete(qp); window.close(); }</script></body></html>", Encoding.UTF8, "text/html")
                });
            }
            // Any other asset, such as the scripts and styles Swashbuckle embeds for the Swagger
            // UI, is answered 404 here, so the page has no interactive console.
            if (asset != "index")
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound, "No Swagger UI asset " + asset));
            }
            string root = _docs.RootUrlResolver(request).TrimEnd('/');
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>Swagger UI</title></head><body>");
            foreach (var version in _docs.Versions)
            {
                html.Append("<h1>").Append(SecurityElement.Escape(version.Value)).Append("</h1><p><a href=\"").Append(root).Append("/swagger/docs/")
                    .Append(Uri.EscapeDataString(version.Key)).Append("\">swagger/docs/").Append(SecurityElement.Escape(version.Key)).Append("</a></p>");
            }
            if (_ui.ClientId != null)
            {
                html.Append("<p>OAuth2: client ").Append(SecurityElement.Escape(_ui.ClientId)).Append(", realm ").Append(SecurityElement.Escape(_ui.Realm ?? ""))
                    .Append(", application ").Append(SecurityElement.Escape(_ui.AppName ?? "")).Append("</p><p id=\"oauth2\"></p><script>function onOAuthComplete(qp) {"
                    + " document.getElementById('oauth2').textContent = qp.access_token ? 'Signed in (' + qp.state + ')' : 'Sign-in failed: ' + qp.error; }</script>");
            }
            html.Append("<ul>");
            foreach (var description in SwaggerDocsHandler.Describe(request))
            {
                html.Append("<li>").Append(description.HttpMethod.Method).Append(" /").Append(SecurityElement.Escape(description.RelativePath.Split('?')[0])).Append("</li>");
            }
            html.Append("</ul></body></html>");
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(html.ToString(), Encoding.UTF8, "text/html") });
        }
    }

    internal class RedirectHandler : HttpMessageHandler
    {
        private readonly string _target;

        public RedirectHandler(string target)
        {
            _target = target;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = request.CreateResponse(HttpStatusCode.Moved);
            response.Headers.Location = new Uri(request.RequestUri.GetLeftPart(UriPartial.Authority) + request.GetRequestContext().VirtualPathRoot.TrimEnd('/') + "/" + _target);
            return Task.FromResult(response);
        }
    }
}
