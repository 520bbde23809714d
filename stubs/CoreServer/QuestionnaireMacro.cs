// Stand-in for the core product running the questionnaire macro (93D194465E1D692D, part 033's Macro)
// for the web access server: a generator call on a session runs the macro's Generate through the C#
// macro loader (034) with the root of the session's repository, the call's context and its user data,
// and answers what Generate writes out; a call of generation type json runs GetJson instead and
// answers the script it returns.
using System;
using System.Linq;
using Norvedex.Macro;

namespace CoreServer
{
    public static class QuestionnaireMacro
    {
        public const string Id = "93D194465E1D692D";

        public static void Register(WebAccessServer webAccess)
        {
            webAccess.Generators[Id] = (sc, generator, dataObject) =>
            {
                bool json = sc.Data.Split('|').Contains("generationType-json");
                object root = ApplicationServer.Repositories.Open(sc.Session.Repository.Id) ?? ApplicationServer.Repositories.Open(sc.Session.Repository.Name);
                try
                {
                    lock (ApplicationServer.Gate)
                    using (var dispatcher = new MacroDispatcher("Jalririo.Service.Questionnaire.Mapping", "Jalririo.Service.Questionnaire.Mapping.Macro"))
                    {
                        var args = new object[] { root, sc.Context, sc.User, null };
                        var result = dispatcher.Invoke(dispatcher.GetIDOfName(json ? "GetJson" : "Generate"), false, args);
                        return json ? Reply.Text((string)result, "application/javascript") : Reply.Text((string)args[3], "application/json");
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
