// Stand-in for the core product's C# bridge macro (E43FECDC57E37A15): the web access server runs the
// C# macro its metadata names through the macro loader (034), with the root of the session's
// repository and the caller's parameter.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace CoreServer
{
    public static class BridgeMacro
    {
        public static void Register(WebAccessServer webAccess)
        {
            var repositories = RepositoryObjects.RepositoryStore.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Repository", "repository.json"));
            webAccess.Generators["E43FECDC57E37A15"] = (sc, generator, dataObject) =>
            {
                var macro = JObject.Parse(sc.User);
                object root = repositories.Open(sc.Session.Repository.Id) ?? repositories.Open(sc.Session.Repository.Name);
                try
                {
                    using (var dispatcher = new Norvedex.Macro.MacroDispatcher((string)macro["Assembly"], (string)macro["Type"]))
                    {
                        var result = dispatcher.Invoke(dispatcher.GetIDOfName((string)macro["Method"]), false, new[] { root, (string)macro["Parameter"] });
                        return Reply.Text(result?.ToString());
                    }
                }
                catch (Exception e)
                {
                    return Reply.Error("Macro", (e as System.Reflection.TargetInvocationException)?.InnerException.Message ?? e.Message, 500, sc.Call);
                }
            };
        }
    }
}
