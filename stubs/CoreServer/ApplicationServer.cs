// Stand-in for the core product's application server, which hosts 031-style web services (part 033's
// questionnaire services): it finds the classes marked [JalririoWebService] in the C# macro assemblies
// (assemblies_usr, then assemblies, in the dotnet folder beside the exe's folder), routes a request to
// the service whose route its path begins with (an "api/" before it is dropped), checks the profile of
// the request's web access session (query "token") against the service's authorized profiles, turns
// the body into the service's parameter (a new one for a request without body), hands the service its
// context (the root of the session's repository, the request, a logger) and turns the JalririoResponse
// into HTTP: an "err:" content type as an error envelope, a binary body as its bytes. One request runs
// at a time, as in one repository session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CoreServer.RepositoryObjects;
using Jalririo.ApplicationServer.WebServices;
using Newtonsoft.Json;

namespace CoreServer
{
    public static class ApplicationServer
    {
        /// <summary>The repositories the services and the questionnaire macro work on; requests on them run one at a time under Gate.</summary>
        public static RepositoryStore Repositories => repositories.Value;

        public static readonly object Gate = new object();

        static readonly Lazy<RepositoryStore> repositories = new Lazy<RepositoryStore>(() =>
            RepositoryStore.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Repository", "repository.json")));

        static readonly Lazy<List<KeyValuePair<JalririoWebServiceAttribute, Type>>> services =
            new Lazy<List<KeyValuePair<JalririoWebServiceAttribute, Type>>>(FindServices);

        static List<KeyValuePair<JalririoWebServiceAttribute, Type>> FindServices()
        {
            var found = new List<KeyValuePair<JalririoWebServiceAttribute, Type>>();
            foreach (var folder in new[] { "assemblies_usr", "assemblies" })
            {
                var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "dotnet", folder);
                if (!Directory.Exists(directory))
                    continue;
                foreach (var file in Directory.GetFiles(directory, "*.dll"))
                {
                    Type[] types;
                    try
                    {
                        types = Assembly.LoadFrom(file).GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    found.AddRange(types.Where(t => !t.IsAbstract && typeof(IJalririoWebService).IsAssignableFrom(t))
                        .Select(t => new KeyValuePair<JalririoWebServiceAttribute, Type>(t.GetCustomAttribute<JalririoWebServiceAttribute>(), t))
                        .Where(s => s.Key != null && found.All(f => f.Key.Route != s.Key.Route)));
                }
            }
            // The longest route first, so that a route is preferred to a shorter one it begins with.
            return found.OrderByDescending(s => s.Key.Route.Length).ToList();
        }

        static KeyValuePair<JalririoWebServiceAttribute, Type> Find(string path)
        {
            var relative = path.Trim('/').ToLowerInvariant();
            if (relative.StartsWith("api/"))
                relative = relative.Substring(4);
            return services.Value.FirstOrDefault(s => relative == s.Key.Route || relative.StartsWith(s.Key.Route + "/"));
        }

        public static bool Routes(string path) => Find(path).Value != null;

        public static Reply Handle(Call call, WebAccessServer webAccess)
        {
            var service = Find(call.Path);
            var session = webAccess.Sessions().FirstOrDefault(s => s.Token == call["token"]);
            if (session == null)
                return ToReply(JalririoResponse.Error(401, "No web access session: the request needs the token of an open session."));
            var profiles = (service.Key.AuthorizedProfiles ?? "").Split(',');
            if (!profiles.Any(p => p == "*" || string.Equals(p, session.Profile.Id, StringComparison.OrdinalIgnoreCase)
                || string.Equals(p, session.Profile.Name, StringComparison.OrdinalIgnoreCase)))
                return ToReply(JalririoResponse.Error(403, "The profile " + session.Profile.Name + " may not use " + service.Key.Route + "."));

            var parameterType = ParameterType(service.Value);
            object parameter;
            try
            {
                parameter = string.IsNullOrWhiteSpace(call.Body) ? null : JsonConvert.DeserializeObject(call.Body, parameterType);
            }
            catch (JsonException e)
            {
                return ToReply(JalririoResponse.Error(400, e.Message));
            }

            var request = new JalririoRequest
            {
                Path = call.Path.TrimStart('/'),
                Query = call.Query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => call.Query.GetValues(k)),
                Headers = new Dictionary<string, string[]>(),
                Start = int.TryParse(call["start"], out var start) ? start : 0,
                Limit = int.TryParse(call["limit"], out var limit) ? limit : 0,
                CorrelationId = Guid.NewGuid().ToString(),
            };
            lock (Gate)
            {
                try
                {
                    var instance = (IJalririoWebService)Activator.CreateInstance(service.Value);
                    instance.SetJalririoContext(Repositories.Open(session.Repository.Id) ?? Repositories.Open(session.Repository.Name), request, new Log());
                    var execute = service.Value.GetMethod("Execute", new[] { parameterType });
                    var response = ((Task<JalririoResponse>)execute.Invoke(instance, new[] { parameter ?? Activator.CreateInstance(parameterType) })).Result;
                    return ToReply(response);
                }
                catch (Exception e)
                {
                    while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
                        e = e.InnerException;
                    return ToReply(JalririoResponse.Error(500, e.Message));
                }
            }
        }

        /// <summary>TParam of the JalririoWebService&lt;TParam&gt; the service derives from.</summary>
        static Type ParameterType(Type service)
        {
            for (var type = service; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(JalririoWebService<>))
                    return type.GetGenericArguments()[0];
            return typeof(NoArgs);
        }

        static Reply ToReply(JalririoResponse response)
        {
            if (response.IsBinary)
            {
                var content = new MemoryStream();
                response.Body.CopyTo(content);
                return new Reply { Status = response.StatusCode, ContentType = response.ContentType, Content = content.ToArray() };
            }
            var contentType = response.ContentType ?? "application/json";
            if (contentType.StartsWith("err:", StringComparison.Ordinal))
                return Reply.Text(JsonConvert.SerializeObject(new JalririoResponseValue(null, new JalririoResponseError { Message = response.Value?.ToString() })),
                    contentType.Substring(4), response.StatusCode);
            return Reply.Text(response.Value as string ?? (response.Value == null ? "" : JsonConvert.SerializeObject(response.Value)), contentType, response.StatusCode);
        }

        /// <summary>The services' log: lines on the console, with the name of the macro a line is about.</summary>
        class Log : ILogger
        {
            static readonly List<string> macros = new List<string>();

            public int InitMacroId(string macroName)
            {
                lock (macros)
                {
                    if (!macros.Contains(macroName))
                        macros.Add(macroName);
                    return macros.IndexOf(macroName);
                }
            }

            string Macro(int macroId)
            {
                lock (macros)
                    return macroId >= 0 && macroId < macros.Count ? "[" + macros[macroId] + "] " : "";
            }

            public void LogInformation(string msg) => Console.WriteLine(msg);

            public void LogInformation(string msg, int macroId) => Console.WriteLine(Macro(macroId) + msg);

            public void LogError(Exception ex, string msg = null) => Console.Error.WriteLine((msg == null ? "" : msg + ": ") + ex);

            public void LogError(Exception ex, int macroId, string msg = null) => Console.Error.WriteLine(Macro(macroId) + (msg == null ? "" : msg + ": ") + ex);
        }
    }
}
