// Stand-in for SignalR's OWIN endpoint (MapSignalR): under {app}/signalr, "negotiate" opens a connection
// and gives its id, "send?connectionId=" (form field data = {"H": hub, "M": method, "A": [arguments],
// "I": id}) invokes a hub method on a new hub instance and answers {"I": id, "R": result} or
// {"I": id, "E": error}, "poll?connectionId=" answers {"C": cursor, "M": [the calls made to the
// connection since the last poll]}, and "abort?connectionId=" closes the connection. Hubs are the
// public Hub classes of the application's assemblies, named by HubName or their class name, any case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder builder)
        {
            var endpoint = new Microsoft.AspNet.SignalR.Hubs.HubEndpoint("/signalr");
            return builder.Use(new Func<AppFunc, AppFunc>(next => environment => endpoint.Invoke(environment, next)));
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    internal class HubEndpoint
    {
        private readonly string _path;
        private readonly Lazy<Dictionary<string, Type>> _hubs = new Lazy<Dictionary<string, Type>>(FindHubs);

        public HubEndpoint(string path)
        {
            _path = path;
        }

        public async Task Invoke(IDictionary<string, object> environment, AppFunc next)
        {
            string path = (string)environment["owin.RequestPath"];
            if (!path.StartsWith(_path + "/", StringComparison.OrdinalIgnoreCase))
            {
                await next(environment);
                return;
            }
            var query = new ReadableStringCollection((string)environment["owin.RequestQueryString"]);
            int status = 200;
            JObject reply;
            switch (path.Substring(_path.Length + 1).ToLowerInvariant())
            {
                case "negotiate":
                    {
                        var connection = Connections.Open();
                        // The connection token is the connection id itself. SignalR's negotiate
                        // gives a protected token instead, which the client must send back with
                        // later requests.
                        reply = new JObject { ["ConnectionId"] = connection.Id, ["ConnectionToken"] = connection.Id, ["ProtocolVersion"] = "1.5", ["TryWebSockets"] = false };
                        break;
                    }
                case "send":
                    {
                        var connection = Connections.Find(query["connectionId"]);
                        if (connection == null)
                        {
                            status = 400;
                            reply = new JObject { ["E"] = "Unrecognized connection " + query["connectionId"] };
                            break;
                        }
                        string body;
                        using (var reader = new StreamReader((Stream)environment["owin.RequestBody"], Encoding.UTF8))
                            body = await reader.ReadToEndAsync();
                        var data = JObject.Parse(new ReadableStringCollection(body)["data"] ?? "{}");
                        // Hub methods may block; they run off the request's thread, as SignalR runs them.
                        reply = await Task.Run(() => Invoke(connection, data));
                        break;
                    }
                case "poll":
                    {
                        var connection = Connections.Find(query["connectionId"]);
                        // The poll answers at once with whatever is queued, even when nothing is.
                        // SignalR's long-polling transport holds the request open until a message
                        // arrives or the poll times out.
                        reply = connection?.Poll();
                        if (reply == null)
                        {
                            status = 400;
                            reply = new JObject { ["E"] = "Unrecognized connection " + query["connectionId"] };
                        }
                        break;
                    }
                case "abort":
                    reply = new JObject { ["Closed"] = Connections.Close(query["connectionId"]) };
                    break;
                default:
                    status = 404;
                    reply = new JObject { ["E"] = "Unknown SignalR request " + path };
                    break;
            }
            byte[] content = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            environment["owin.ResponseStatusCode"] = status;
            ((IDictionary<string, string[]>)environment["owin.ResponseHeaders"])["Content-Type"] = new[] { "application/json; charset=UTF-8" };
            await ((Stream)environment["owin.ResponseBody"]).WriteAsync(content, 0, content.Length);
        }

        /// <summary>Runs data's hub method with its arguments on a new hub for the connection.</summary>
        private JObject Invoke(Connection connection, JObject data)
        {
            var reply = new JObject { ["I"] = data["I"]?.ToString() ?? "0" };
            string hubName = (string)data["H"] ?? "", methodName = (string)data["M"] ?? "";
            var args = data["A"] as JArray ?? new JArray();
            if (!_hubs.Value.TryGetValue(hubName, out Type hubType))
            {
                reply["E"] = "'" + hubName + "' Hub could not be resolved.";
                return reply;
            }
            var method = hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => IsHubMethod(m) && m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
            if (method == null)
            {
                reply["E"] = "'" + methodName + "' method could not be resolved on hub '" + hubName + "' with " + args.Count + " argument(s).";
                return reply;
            }
            try
            {
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray();
                using (var hub = (IHub)Activator.CreateInstance(hubType))
                {
                    hub.Context = new HubCallerContext(connection.Id);
                    string name = HubName(hubType);
                    foreach (var clients in hubType.GetProperties().Where(p => p.Name == "Clients"))
                    {
                        var context = Activator.CreateInstance(typeof(HubConnectionContext<>).MakeGenericType(clients.PropertyType.GetGenericArguments()[0]), name);
                        clients.SetValue(hub, context);
                    }
                    object result = method.Invoke(hub, values);
                    if (result is Task task)
                    {
                        task.Wait();
                        result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                    }
                    if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task)) reply["R"] = result == null ? JValue.CreateNull() : JToken.FromObject(result);
                }
            }
            catch (Exception ex)
            {
                while ((ex is TargetInvocationException || ex is AggregateException) && ex.InnerException != null) ex = ex.InnerException;
                // The client always gets the exception's own message. SignalR by default sends a
                // generic error, and passes the message on only for a HubException or when
                // detailed errors are enabled.
                reply["E"] = ex.Message;
            }
            return reply;
        }

        private static bool IsHubMethod(MethodInfo method) =>
            !method.IsSpecialName && method.DeclaringType != typeof(object) && method.DeclaringType != typeof(Hub)
            && !(method.DeclaringType.IsGenericType && method.DeclaringType.GetGenericTypeDefinition() == typeof(Hub<>))
            && method.Name != "Dispose";

        private static string HubName(Type hubType) => hubType.GetCustomAttribute<HubNameAttribute>()?.HubName ?? hubType.Name;

        /// <summary>The public, concrete hubs of the application's assemblies (of bin/, when hosted), by name in any case.</summary>
        private static Dictionary<string, Type> FindHubs()
        {
            IEnumerable<Assembly> assemblies = HostingEnvironment.IsHosted
                ? BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                : AppDomain.CurrentDomain.GetAssemblies();
            var hubs = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var assembly in assemblies.Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => t.IsClass && t.IsPublic && !t.IsAbstract && typeof(IHub).IsAssignableFrom(t)))
                {
                    hubs[HubName(type)] = type;
                }
            }
            return hubs;
        }
    }
}
