// Stand-in for Katana's Microsoft.Owin: the OWIN context over a request's environment dictionary
// (request, response, authentication manager) and PathString, with the members the programs call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
        IAuthenticationManager Authentication { get; }
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(IDictionary<string, object> environment)
        {
            Request = new OwinRequest(environment);
            Response = new OwinResponse(environment);
            Authentication = new AuthenticationManager(Request, environment);
        }

        public IOwinRequest Request { get; }
        public IOwinResponse Response { get; }
        public IAuthenticationManager Authentication { get; }
    }

    public interface IOwinRequest
    {
        IPrincipal User { get; set; }
        IReadableStringCollection Query { get; }
        Stream Body { get; }
        Uri Uri { get; }
        RequestCookieCollection Cookies { get; }
        Task<IReadableStringCollection> ReadFormAsync();
    }

    public class OwinRequest : IOwinRequest
    {
        private readonly IDictionary<string, object> _environment;

        public OwinRequest(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        private T Get<T>(string key) => _environment.TryGetValue(key, out var value) ? (T)value : default(T);

        private string Header(string name) =>
            Get<IDictionary<string, string[]>>("owin.RequestHeaders").TryGetValue(name, out var values) ? string.Join(",", values) : null;

        public IPrincipal User
        {
            get => Get<IPrincipal>("server.User");
            set => _environment["server.User"] = value;
        }

        public IReadableStringCollection Query => new ReadableStringCollection(Get<string>("owin.RequestQueryString"));

        public Stream Body => Get<Stream>("owin.RequestBody");

        public Uri Uri
        {
            get
            {
                string query = Get<string>("owin.RequestQueryString");
                return new Uri(Get<string>("owin.RequestScheme") + "://" + Header("Host") + Get<string>("owin.RequestPathBase")
                    + Get<string>("owin.RequestPath") + (string.IsNullOrEmpty(query) ? "" : "?" + query));
            }
        }

        public RequestCookieCollection Cookies => new RequestCookieCollection(Header("Cookie"));

        /// <summary>The url-encoded form in the body, read once and kept in the environment.</summary>
        public async Task<IReadableStringCollection> ReadFormAsync()
        {
            var form = Get<IReadableStringCollection>("Microsoft.Owin.Form#collection");
            if (form == null)
            {
                string text;
                using (var reader = new StreamReader(Body, Encoding.UTF8, false, 4096, true))
                    text = await reader.ReadToEndAsync();
                _environment["Microsoft.Owin.Form#collection"] = form = new ReadableStringCollection(text);
            }
            return form;
        }
    }

    public interface IOwinResponse
    {
        void Redirect(string location);
    }

    public class OwinResponse : IOwinResponse
    {
        private readonly IDictionary<string, object> _environment;

        public OwinResponse(IDictionary<string, object> environment)
        {
            _environment = environment;
        }

        public void Redirect(string location)
        {
            _environment["owin.ResponseStatusCode"] = 302;
            ((IDictionary<string, string[]>)_environment["owin.ResponseHeaders"])["Location"] = new[] { location };
        }
    }

    public struct PathString
    {
        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/')
                throw new ArgumentException("The path in 'value' must start with '/'.", nameof(value));
            Value = value;
        }

        public string Value { get; }
    }

    public interface IReadableStringCollection
    {
        /// <summary>The values of the key joined by commas; null when absent.</summary>
        string this[string key] { get; }
    }

    /// <summary>Name/value pairs of a query string or url-encoded form.</summary>
    public class ReadableStringCollection : IReadableStringCollection
    {
        private readonly Dictionary<string, string[]> _values;

        public ReadableStringCollection(string text)
        {
            _values = (text ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => Decode(pair[0]), pair => pair.Length > 1 ? Decode(pair[1]) : "", StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.ToArray(), StringComparer.OrdinalIgnoreCase);
        }

        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        public string this[string key] => _values.TryGetValue(key, out var values) ? string.Join(",", values) : null;
    }

    /// <summary>The cookies of the request's Cookie header.</summary>
    public class RequestCookieCollection : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _cookies;

        /// <summary>
        /// This stub offers only enumeration of the name/value pairs, unlike Katana's
        /// RequestCookieCollection, which also gives a cookie's value by name through an indexer.
        /// </summary>
        public RequestCookieCollection(string header)
        {
            _cookies = (header ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(cookie => cookie.Split(new[] { '=' }, 2))
                .Select(cookie => new KeyValuePair<string, string>(cookie[0].Trim(), cookie.Length > 1 ? Uri.UnescapeDataString(cookie[1].Trim()) : ""))
                .ToList();
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _cookies.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; set; }

        /// <summary>The authentication middleware of the pipeline (what a login page lists): type and caption.</summary>
        IEnumerable<AuthenticationDescription> GetAuthenticationTypes();

        /// <summary>Answers 401 and asks the middleware of these types to challenge (with these properties).</summary>
        void Challenge(AuthenticationProperties properties, params string[] authenticationTypes);
    }

    /// <summary>The request's user (as a ClaimsPrincipal), the pipeline's authentication middleware and the challenges to them.</summary>
    internal class AuthenticationManager : IAuthenticationManager
    {
        private readonly IOwinRequest _request;
        private readonly IDictionary<string, object> _environment;

        public AuthenticationManager(IOwinRequest request, IDictionary<string, object> environment)
        {
            _request = request;
            _environment = environment;
        }

        public ClaimsPrincipal User
        {
            get => _request.User as ClaimsPrincipal ?? (_request.User == null ? null : new ClaimsPrincipal(_request.User));
            set => _request.User = value;
        }

        public IEnumerable<AuthenticationDescription> GetAuthenticationTypes()
        {
            var descriptions = new List<AuthenticationDescription>();
            if (_environment.TryGetValue(Infrastructure.SecurityKeys.Authenticate, out var authenticate))
                ((Func<string[], Action<IIdentity, IDictionary<string, string>, IDictionary<string, object>, object>, object, Task>)authenticate)(
                    null, (identity, properties, description, state) => descriptions.Add(new AuthenticationDescription(description)), null).Wait();
            return descriptions;
        }

        public void Challenge(AuthenticationProperties properties, params string[] authenticationTypes)
        {
            // Each call replaces any challenge already stored for the request, unlike Katana,
            // which adds the new authentication types to a challenge set earlier in the same
            // request.
            _environment["owin.ResponseStatusCode"] = 401;
            _environment[Infrastructure.SecurityKeys.Challenge] = Tuple.Create(authenticationTypes, (properties ?? new AuthenticationProperties()).Dictionary);
        }
    }
}
