// Stand-in for the core product's web access server (MWAS, /mwas/{Method}.mwas): the sessions it
// opens for users the site provider authenticated, the settings pushed to it, the workspaces of the
// transactions kept at a session's close, and CallService with its system tokens; any other token is
// a session token whose call runs a generator macro from the Generators table.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace CoreServer
{
    public class Session
    {
        public string Token;
        public User User;
        public Environment Environment;
        public Repository Repository;
        public Profile Profile;
        public string DataLanguage, GuiLanguage, Desktop, Application, SessionMode, AccessMode, Baselines, Workspace;
        public int ProcessId;
        public DateTime Opened;
    }

    /// <summary>
    /// A sign-in the site provider granted: the token a session may then be opened with. The token
    /// carries a 4-character type prefix, which callers may drop.
    /// </summary>
    public class AuthTicket
    {
        public const string Prefix = "t_A4";

        public string Token;
        public User User;
        public Environment Environment;
        public DateTime Issued;
    }

    /// <summary>One CallService request, unpacked from ##TOK##..##CTX##..##DATA##..##USR##...</summary>
    public class ServiceCall
    {
        public string Token, Context, Data, User;
        public Call Call;
        public Session Session;
        /// <summary>The data's "name-value" parts by name, any case (generationtype, generator, object, metaclass ...).</summary>
        public Dictionary<string, string> Parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public class WebAccessServer
    {
        readonly CoreData data;
        readonly object sync = new object();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly Dictionary<string, AuthTicket> tickets = new Dictionary<string, AuthTicket>();
        readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        readonly List<KeptWorkspace> keptWorkspaces = new List<KeptWorkspace>();
        string registeredNodeUrl;
        int executionMode;

        /// <summary>CallService's system tokens.</summary>
        public readonly Dictionary<string, Func<ServiceCall, Reply>> Tokens;

        /// <summary>Generator macros run by CallService on a session, by macro id (data "generationType-standard|generator-ID[|object-ID]").</summary>
        public readonly Dictionary<string, Func<ServiceCall, string, string, Reply>> Generators = new Dictionary<string, Func<ServiceCall, string, string, Reply>>();

        /// <summary>What CallService generates, by generation type, for data naming no generator ("generationType-resource|object-x.gif").</summary>
        public readonly Dictionary<string, Func<ServiceCall, string, Reply>> GenerationTypes = new Dictionary<string, Func<ServiceCall, string, Reply>>(StringComparer.OrdinalIgnoreCase);

        public WebAccessServer(CoreData data)
        {
            this.data = data;
            Tokens = new Dictionary<string, Func<ServiceCall, Reply>>
            {
                ["CheckSystem"] = c => Reply.Text(Check("CheckSystem", false), "text/xml"),
                ["check"] = c => Reply.Text(Check("check", c.Data == "repair"), "text/xml"),
                ["Diagnostic"] = Diagnostic,
                ["NorvedexSystemInformation"] = c => Reply.Text(SystemInformation()),
                ["ActiveProfileList"] = c => Reply.Text(ActiveProfileList(), "text/xml"),
            };
        }

        public string NodeUrl => Program.BaseUrl + "/mwas";

        public Reply Handle(string method, Call call)
        {
            switch (method)
            {
                case "SetConfiguration": return SetConfiguration(call.Body);
                case "SetExecutionMode":
                    executionMode = int.Parse(call["mode"] ?? "0");
                    return Reply.Text("");
                case "SessionToken": return OpenSession(call);
                case "FindSession":
                    {
                        Session s = FindSession(call["person"], call["env"]);
                        return s == null ? Reply.Text("") : Reply.Text("session##INFOS##" + Infos(s), "application/infos");
                    }
                case "CloseSession":
                case "CloseUpdateSession":
                    lock (sync)
                    {
                        if (!sessions.TryGetValue(call.Body.Trim(), out Session closed))
                        {
                            return Reply.Error("Session", "Unknown session token", 404, call);
                        }
                        sessions.Remove(closed.Token);
                        // A kept transaction keeps its workspace for a later session of the person in the repository.
                        if (call["close"] == "KeepTransaction")
                        {
                            keptWorkspaces.Add(new KeptWorkspace { Person = closed.User.Person, Repository = closed.Repository,
                                Id = string.IsNullOrEmpty(closed.Workspace) ? "WS-" + closed.Token.Substring(0, 8) : closed.Workspace });
                        }
                    }
                    return Reply.Text(call["close"] ?? "");
                case "Discard": return Discard(int.Parse(call["scope"] ?? "0"), call["title"]);
                case "CallService": return CallService(call);
                default: return Reply.Error("Method", "Unknown web access method " + method, 404, call);
            }
        }

        Reply SetConfiguration(string body)
        {
            lock (sync)
            {
                if (body.StartsWith("#MWASURL:", StringComparison.Ordinal))
                {
                    registeredNodeUrl = body.Substring("#MWASURL:".Length);
                }
                else
                {
                    // "/Name=value"
                    string setting = body.TrimStart('/');
                    int eq = setting.IndexOf('=');
                    if (eq <= 0) return Reply.Text("Invalid setting: " + body, "text/plain", 400);
                    settings[setting.Substring(0, eq)] = setting.Substring(eq + 1);
                }
            }
            return Reply.Text("");
        }

        /// <summary>Scope -1 or 2 drops the settings and every session; another scope the sessions of the environment named by title.</summary>
        Reply Discard(int scope, string title)
        {
            int closed;
            lock (sync)
            {
                var gone = sessions.Values.Where(s => scope == -1 || scope == 2 || string.IsNullOrEmpty(title)
                    || s.Environment.Id == title || s.Environment.Name == title).Select(s => s.Token).ToList();
                gone.ForEach(t => sessions.Remove(t));
                closed = gone.Count;
                if (scope == -1 || scope == 2) settings.Clear();
            }
            return Reply.Text(closed + " session(s) discarded");
        }

        public AuthTicket IssueTicket(User user, Environment environment)
        {
            var ticket = new AuthTicket { Token = AuthTicket.Prefix + Guid.NewGuid().ToString("N").ToUpperInvariant(), User = user, Environment = environment, Issued = DateTime.Now };
            lock (sync) tickets[ticket.Token] = ticket;
            return ticket;
        }

        /// <summary>A ticket by its token, with or without the token's prefix.</summary>
        public AuthTicket FindTicket(string token)
        {
            lock (sync)
            {
                return token != null && (tickets.TryGetValue(token, out var t) || tickets.TryGetValue(AuthTicket.Prefix + token, out t)) ? t : null;
            }
        }

        /// <summary>Opens a session for a user the site provider signed in (the body is the sign-in token).</summary>
        Reply OpenSession(Call call)
        {
            string token = call.Body.Trim();
            AuthTicket ticket = FindTicket(token);
            // The person may come with its type letter: P (a person) before its 12-character id.
            string person = call["person"] ?? "";
            if (person.Length == 13 && person[0] == 'P') person = person.Substring(1);
            // A delegated login has no sign-in ticket: the web server authenticated the user, and the site
            // (whose key was checked) names the person to open the session for.
            User user = ticket?.User ?? (token == "" && person != "" ? data.Users.FirstOrDefault(u => u.Person == person) : null);
            if (user == null) return Reply.Text("Session refused: unknown authentication token.");
            if (ticket != null && user.PasswordExpired) return Reply.Text("Session refused: the password of " + user.Login + " has expired.");
            string login = string.IsNullOrEmpty(call["login"]) ? user.Login : call["login"];
            if (!string.Equals(login, user.Login, StringComparison.OrdinalIgnoreCase))
                return Reply.Text("Session refused: the authentication token was not issued to " + login + ".");
            Environment env = data.FindEnvironment(call["env"]);
            if (env == null) return Reply.Text("Session refused: unknown environment " + call["env"] + ".");
            if (ticket != null && env != ticket.Environment) return Reply.Text("Session refused: the authentication token is for environment " + ticket.Environment.Name + ".");
            if (user.Environments.Count > 0 && !user.Environments.Contains(env.Id)) return Reply.Text("Session refused: " + login + " has no access to " + env.Name + ".");
            Repository repository = env.FindRepository(call["db"]);
            if (repository == null) return Reply.Text("Session refused: unknown repository " + call["db"] + " in " + env.Name + ".");
            Profile profile = env.FindProfile(call["profil"]);
            if (profile == null || !user.Profiles.Contains(profile.Id))
                return Reply.Text("Session refused: profile " + call["profil"] + " is not granted to " + login + ".");
            if (person != "" && person != user.Person)
                return Reply.Text("Session refused: person " + call["person"] + " does not match " + login + ".");

            var session = new Session
            {
                Token = Guid.NewGuid().ToString("N").ToUpperInvariant(),
                User = user, Environment = env, Repository = repository, Profile = profile,
                DataLanguage = call["lngdata"], GuiLanguage = call["lngitf"], Desktop = call["desk"], Application = call["app"],
                SessionMode = call["smode"], AccessMode = call["amode"], Baselines = call["baselines"], Workspace = call["workspace"],
                ProcessId = Process.GetCurrentProcess().Id, Opened = DateTime.Now
            };
            lock (sync) sessions[session.Token] = session;
            return Reply.Text("session##TOKEN##" + session.Token, "application/token");
        }

        /// <summary>The open session of a person in an environment; person may be "person;profile;accessmode".</summary>
        public Session FindSession(string person, string environment)
        {
            string[] p = (person ?? "").Split(';');
            Environment env = data.FindEnvironment(environment);
            lock (sync)
            {
                return sessions.Values.FirstOrDefault(s => s.User.Person == p[0] && s.Environment == env
                    && (p.Length < 2 || p[1] == "" || s.Profile.Id == p[1])
                    && (p.Length < 3 || p[2] == "" || s.AccessMode == p[2]));
            }
        }

        /// <summary>Closes the sessions of a person in an environment; answers how many.</summary>
        public int CloseSessions(string person, string environment)
        {
            Environment env = data.FindEnvironment(environment);
            lock (sync)
            {
                var gone = sessions.Values.Where(s => s.User.Person == person && s.Environment == env).Select(s => s.Token).ToList();
                gone.ForEach(t => sessions.Remove(t));
                return gone.Count;
            }
        }

        class KeptWorkspace
        {
            public string Person, Id;
            public Repository Repository;
        }

        /// <summary>The workspaces kept for a user in a repository.</summary>
        public List<string> KeptWorkspaces(User user, Repository repository)
        {
            lock (sync) return keptWorkspaces.Where(w => w.Person == user.Person && w.Repository == repository).Select(w => w.Id).ToList();
        }

        /// <summary>A session's '#'-separated infos: the session token is field 12, the person's name field 16, the node URL the last.</summary>
        public string Infos(Session s) => string.Join("#", new[]
        {
            s.Environment.Id, s.Repository.Id, s.DataLanguage, s.GuiLanguage, s.Environment.Name, s.Desktop, s.User.Person, s.User.Login,
            s.Profile.Id, "", s.SessionMode, s.AccessMode, s.Token, s.Baselines, s.Workspace, "", s.User.PersonName, NodeUrl
        });

        public List<Session> Sessions()
        {
            lock (sync) return sessions.Values.ToList();
        }

        Reply CallService(Call call)
        {
            var sc = new ServiceCall
            {
                Token = Between(call.Body, "##TOK##", "##CTX##"),
                Context = Between(call.Body, "##CTX##", "##DATA##"),
                Data = Between(call.Body, "##DATA##", "##USR##"),
                User = Between(call.Body, "##USR##", null),
                Call = call
            };
            if (Tokens.TryGetValue(sc.Token, out var handler))
            {
                return handler(sc);
            }
            // A "!" before the token asks for a fresh generation; nothing is cached here.
            lock (sync) sessions.TryGetValue(sc.Token.TrimStart('!'), out sc.Session);
            if (sc.Session == null)
            {
                return Reply.Error("Session", "Unknown session token " + sc.Token, 404, call);
            }
            // generationType-standard|generator-ID[|object-ID]
            string generator = null, dataObject = null;
            foreach (string part in sc.Data.Split('|'))
            {
                if (part.StartsWith("generator-", StringComparison.Ordinal)) generator = part.Substring("generator-".Length);
                else if (part.StartsWith("object-", StringComparison.Ordinal)) dataObject = part.Substring("object-".Length);
                int dash = part.IndexOf('-');
                if (dash > 0) sc.Parts[part.Substring(0, dash)] = part.Substring(dash + 1);
            }
            if (generator != null && Generators.TryGetValue(generator, out var run))
            {
                return run(sc, generator, dataObject);
            }
            if (generator == null && sc.Parts.TryGetValue("generationType", out string type) && GenerationTypes.TryGetValue(type, out var generate))
            {
                return generate(sc, dataObject);
            }
            return Reply.Error("Macro", "Unknown generator macro " + generator, 404, call);
        }

        static string Between(string text, string start, string end)
        {
            int s = text.IndexOf(start, StringComparison.Ordinal);
            if (s < 0) return "";
            s += start.Length;
            int e = end == null ? -1 : text.IndexOf(end, s, StringComparison.Ordinal);
            return e < 0 ? text.Substring(s) : text.Substring(s, e - s);
        }

        /// <summary>"&lt;root&gt;&lt;/root&gt;" when every check passes, otherwise one error element a problem; repair recreates missing log folders.</summary>
        string Check(string root, bool repair)
        {
            var problems = new List<string>();
            foreach (LogCategory category in data.LogCategories)
            {
                string folder = Path.Combine(data.LogRoot, category.Folder);
                if (!Directory.Exists(folder))
                {
                    if (repair) Directory.CreateDirectory(folder);
                    else problems.Add("Log folder missing: " + folder);
                }
            }
            foreach (Environment env in data.Environments.Where(e => e.Repositories.Count == 0))
            {
                problems.Add("Environment " + env.Name + " has no repository");
            }
            return "<" + root + ">" + string.Concat(problems.Select(p => "<error>" + SecurityElement.Escape(p) + "</error>")) + "</" + root + ">";
        }

        Reply Diagnostic(ServiceCall c)
        {
            if (c.Data != data.SecurityKey)
            {
                return Reply.Error("Security", "Diagnostic refused: invalid security key", 401, c.Call);
            }
            var steps = new List<object>();
            int nsettings;
            lock (sync) nsettings = settings.Count;
            steps.Add(nsettings > 0
                ? Step("MWAS", "MWAS component configured (" + nsettings + " settings).", 1)
                : Step("MWAS", "MWAS component configuration pending.", 0));
            foreach (Environment env in data.Environments)
            {
                steps.Add(Step("Environment " + env.Name, env.Repositories.Count + " repositories, " + env.Profiles.Count + " profiles", env.Repositories.Count > 0 ? 1 : 0));
            }
            steps.Add(Step("Sessions", Sessions().Count + " open session(s)", 1));
            bool logs = Directory.Exists(data.LogRoot);
            steps.Add(Step("Logs", logs ? "Log folder " + data.LogRoot : "Log folder missing: " + data.LogRoot, logs ? 1 : 0));
            return Reply.Text(Newtonsoft.Json.JsonConvert.SerializeObject(new { Steps = steps }), "application/json");
        }

        public static object Step(string name, string message, int result) => new { name, message, result };

        public string SystemInformation()
        {
            var p = Process.GetCurrentProcess();
            var sb = new StringBuilder();
            sb.Append("Machine: ").Append(System.Environment.MachineName).Append("\r\n");
            sb.Append("OS: ").Append(System.Environment.OSVersion).Append("\r\n");
            sb.Append("CLR: ").Append(System.Environment.Version).Append("\r\n");
            sb.Append("Process: ").Append(p.Id).Append(" started ").Append(p.StartTime.ToString("yyyy-MM-dd HH:mm:ss")).Append("\r\n");
            sb.Append("Execution mode: ").Append(executionMode).Append("\r\n");
            lock (sync)
            {
                sb.Append("Settings: ").Append(string.Join(" ", settings.Select(kv => "/" + kv.Key + "=" + kv.Value))).Append("\r\n");
                sb.Append("Registered node: ").Append(registeredNodeUrl ?? NodeUrl).Append("\r\n");
            }
            foreach (Environment env in data.Environments)
            {
                sb.Append("Environment ").Append(env.Name).Append(" (").Append(env.Id).Append("): ")
                  .Append(string.Join(", ", env.Repositories.Select(r => r.Name + " [" + r.Objects.Count + " objects]"))).Append("\r\n");
            }
            sb.Append("Open sessions: ").Append(Sessions().Count).Append("\r\n");
            return sb.ToString();
        }

        string ActiveProfileList()
        {
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><ActiveProfiles>");
            foreach (Session s in Sessions())
            {
                sb.Append("<ActiveProfile><Context>")
                  .Append("<NORVEDEXSubProcess><ProcessID>").Append(s.ProcessId.ToString("X")).Append("h</ProcessID></NORVEDEXSubProcess>")
                  .Append("<NorvedexUser><Name>").Append(SecurityElement.Escape(s.User.PersonName)).Append("</Name><Login>").Append(SecurityElement.Escape(s.User.Login)).Append("</Login></NorvedexUser>")
                  .Append("<Environment>").Append(SecurityElement.Escape(s.Environment.Name)).Append("</Environment>")
                  .Append("<Repository>").Append(SecurityElement.Escape(s.Repository.Name)).Append("</Repository>")
                  .Append("<Profile>").Append(SecurityElement.Escape(s.Profile.Name)).Append("</Profile>")
                  .Append("<Opened>").Append(s.Opened.ToString("s")).Append("</Opened>")
                  .Append("</Context></ActiveProfile>");
            }
            return sb.Append("</ActiveProfiles>").ToString();
        }
    }
}
