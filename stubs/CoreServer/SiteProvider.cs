// Stand-in for the core product's site provider (/NorvedexSSP/{service}.mgsp): environments,
// repositories, macros (sign-in, testable profiles, the web user's mapping, privacy policy, account
// and password check), site options, the web access node, session lookup and closing, supervision
// events, service commands (checks, version, UAS certificate, performance test results),
// diagnostics and jobs (performance tests).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CoreServer
{
    /// <summary>
    /// Handle switches on the service name and answers with XML, JSON or text built from CoreData
    /// and the web access server; macros run from the Macros table by id, in the named environment
    /// or the default one. The constructor also gives the account macro to the web access server as
    /// a generator, so it runs for a session's user. The macros change users under a lock on data.
    /// NewJob numbers jobs J1, J2… under the sync lock and refuses a name whose running jobs reach
    /// maxjob. It then runs the job macro on a task, and the LoadFile service commands read the
    /// result, which is set under the job's lock.
    /// </summary>
    public class SiteProvider
    {
        const string SignInMacro = "7426764A4DC10C5E";
        const string TestableProfilesMacro = "zzVyBCVHMDRG";
        const string PerformanceTestMacro = "5NnPNVs6M92U";
        const string MappingMacro = "7CF97DDE4E0D22F8";
        const string PrivacyMacro = "7FF183FF4F211A5F";
        const string AccountMacro = "0A26344F4FCEF856";
        const string PasswordCheckMacro = "0A26344F4FCEF856";

        readonly CoreData data;
        readonly WebAccessServer webAccess;
        readonly object sync = new object();
        readonly List<string> supervisionEvents = new List<string>();
        readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
        int lastJob;

        /// <summary>Macros run by macro.mgsp, by macro id: (call, environment, JSON body) → reply.</summary>
        public readonly Dictionary<string, Func<Call, Environment, string, Reply>> Macros;

        /// <summary>Job macros run by job.mgsp: (job, JSON body) → result text, run in the background.</summary>
        public readonly Dictionary<string, Func<Job, JObject, string>> JobMacros;

        public class Job
        {
            public string Id, Name, Type, Macro;
            public Environment Environment;
            public bool Done;
            public string Result;
        }

        public SiteProvider(CoreData data, WebAccessServer webAccess)
        {
            this.data = data;
            this.webAccess = webAccess;
            Macros = new Dictionary<string, Func<Call, Environment, string, Reply>>
            {
                [SignInMacro] = SignIn,
                [TestableProfilesMacro] = (c, env, body) => Reply.Text(JsonConvert.SerializeObject(
                    env.Profiles.Where(p => p.Testable).Select(p => new { id = p.Id, name = p.Name })), "application/json"),
                [MappingMacro] = Mapping,
                [PrivacyMacro] = (c, env, body) => Privacy(body),
                [AccountMacro] = (c, env, body) => Account(c, env, body, null),
                [PasswordCheckMacro] = (c, env, body) => CheckPassword(c, body),
            };
            // The account macro also runs in a web access session, for the session's user.
            webAccess.Generators[AccountMacro] = (sc, generator, dataObject) => Account(sc.Call, sc.Session.Environment, sc.User, sc.Session.User);
            JobMacros = new Dictionary<string, Func<Job, JObject, string>>
            {
                [PerformanceTestMacro] = PerformanceTest,
            };
        }

        public Reply Handle(string service, Call call)
        {
            switch (service)
            {
                case "env":
                    return Reply.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><Environments>" + string.Concat(data.Environments.Select(e =>
                        "<Environment><Id>" + e.Id + "</Id><Name>" + SecurityElement.Escape(e.Name) + "</Name></Environment>")) + "</Environments>", "text/xml");
                case "base":
                    {
                        Environment env = data.FindEnvironment(call["env"]);
                        if (env == null) return UnknownEnvironment(call);
                        return Reply.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><EnvironmentDatabases>" + string.Concat(env.Repositories.Select(r =>
                            "<Base><Id>" + r.Id + "</Id><Name>" + SecurityElement.Escape(r.Name) + "</Name></Base>")) + "</EnvironmentDatabases>", "text/xml");
                    }
                case "macro":
                    {
                        // A macro naming no environment runs in the site's default one ([Jalririo]DefaultEnvironment).
                        Environment env = data.FindEnvironment(string.IsNullOrEmpty(call["env"]) ? data.Option("Jalririo", "DefaultEnvironment") : call["env"]);
                        if (env == null) return UnknownEnvironment(call);
                        return Macros.TryGetValue(call["macro"] ?? "", out var macro)
                            ? macro(call, env, call.Body)
                            : Reply.Error("Macro", "Unknown macro " + call["macro"], 404, call);
                    }
                case "sitecfg":
                    {
                        data.SiteOptions.TryGetValue(call["section"] ?? "", out var section);
                        if (call["key"] == null)
                        {
                            return Reply.Text(section == null ? "null" : JsonConvert.SerializeObject(section.Select(kv => new { key = kv.Key, value = kv.Value })), "application/json");
                        }
                        string value = null;
                        bool found = section != null && section.TryGetValue(call["key"], out value);
                        return Reply.Text(JsonConvert.SerializeObject(new { found, value }), "application/json");
                    }
                case "mwasnode":
                    {
                        // msg=env-E|datalang-D|guilang-G|profile-P
                        string envId = (call["msg"] ?? "").Split('|').Where(p => p.StartsWith("env-")).Select(p => p.Substring(4)).FirstOrDefault();
                        if (!string.IsNullOrEmpty(envId) && data.FindEnvironment(envId) == null) return UnknownEnvironment(call, envId);
                        return Reply.Text(webAccess.NodeUrl);
                    }
                case "findsession":
                    {
                        // prm=person;CloseAllUsrSess closes the person's sessions, person;FindAnyUsrSess finds any of them.
                        string[] prm = (call["prm"] ?? "").Split(';');
                        if (prm.Length == 2 && prm[1] == "CloseAllUsrSess")
                        {
                            return Reply.Text(webAccess.CloseSessions(prm[0], call["env"]) + " session(s) closed", "application/text");
                        }
                        Session s = webAccess.FindSession(prm.Length == 2 && prm[1] == "FindAnyUsrSess" ? prm[0] : call["prm"], call["env"]);
                        return s == null ? Reply.Text("", "application/text") : Reply.Text("findsession##INFOS##" + webAccess.Infos(s), "application/text");
                    }
                case "sprvs":
                    lock (sync) supervisionEvents.Add(call.Body);
                    return Reply.Text("");
                case "service": return Service(call);
                case "diag": return Diagnostic(call);
                case "job": return NewJob(call);
                default: return Reply.Error("Service", "Unknown site provider service " + service, 404, call);
            }
        }

        Reply UnknownEnvironment(Call call, string env = null) =>
            Reply.Error("Environment", "Unknown environment " + (env ?? call["env"]), 404, call);

        /// <summary>
        /// The sign-in macro: checks the login and password (or, without a login, a sign-in token) of the
        /// JSON body against the users. An expired password signs in, saying so, for it to be changed.
        /// </summary>
        Reply SignIn(Call call, Environment env, string body)
        {
            JObject p = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
            string login = (string)p["WebUserName"], password = (string)p["WebUserPwd"], token = (string)p["AuthToken"];
            User user;
            string error = null;
            if (string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(token))
            {
                AuthTicket known = webAccess.FindTicket(token);
                user = known?.User;
                if (known == null || known.Environment != env) error = "Unknown authentication token";
            }
            else
            {
                user = data.FindUser(login);
                if (user != null && string.IsNullOrEmpty(user.Password)) error = "Account not activated";
                else if (user == null || user.Password != password) error = "Invalid login name or password";
            }
            if (error == null && user.Environments.Count > 0 && !user.Environments.Contains(env.Id))
            {
                error = "User " + user.Login + " has no access to environment " + env.Name;
            }
            if (error != null)
            {
                return Reply.Text(JsonConvert.SerializeObject(new
                {
                    AuthenticatedPerson = "", AuthenticatedWebUser = "", AuthenticatedLogin = login ?? "", AuthToken = "",
                    IsAuthenticated = false, PasswdIsExpired = user != null && user.PasswordExpired, Error = error
                }), "application/json");
            }
            AuthTicket ticket = string.IsNullOrEmpty(login) ? webAccess.FindTicket(token) : webAccess.IssueTicket(user, env);
            return Reply.Text(JsonConvert.SerializeObject(new
            {
                AuthenticatedPerson = user.Person, AuthenticatedWebUser = user.WebUser, AuthenticatedLogin = user.Login, AuthToken = ticket.Token,
                IsAuthenticated = true, PasswdIsExpired = user.PasswordExpired, Error = ""
            }), "application/json");
        }

        static Reply Json(object value) => Reply.Text(JsonConvert.SerializeObject(value), "application/json");

        /// <summary>
        /// The mapping macro: the person a web user (or a Windows account named as a login) is, and
        /// what the person may connect to in the environment: each repository with its languages, the
        /// workspaces kept there, and the user's profiles with the repository's applications and their desktops.
        /// </summary>
        Reply Mapping(Call call, Environment env, string body)
        {
            JObject p = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
            string webUser = (string)p["WebUser"] ?? "";
            User user = data.Users.FirstOrDefault(u => u.WebUser == webUser) ?? data.FindUser(webUser);
            if (user == null || (user.Environments.Count > 0 && !user.Environments.Contains(env.Id)))
            {
                return Json(new { Error = "NoMappedUser" });
            }
            return Json(new
            {
                Error = "", AuthenticatedUser = user.Person, ConnectionRole = "P", HasAcceptedPolicy = user.AcceptedPolicy,
                Bases = env.Repositories.Select(r => new
                {
                    BaseId = r.Id, BaseName = r.Name,
                    Languages = new { Data = r.DataLanguage, Ihm = r.GuiLanguage },
                    Workspaces = webAccess.KeptWorkspaces(user, r).Select(w => new { id = w, Name = w }),
                    roles = env.Profiles.Where(profile => user.Profiles.Contains(profile.Id)).Select(profile => new
                    {
                        ProfilId = profile.Id, ProfilName = profile.Name, baselines = "",
                        Applications = r.Objects.Where(o => o.Type == "Application").Select(o => new
                        {
                            id = o.Id, Name = o.Name,
                            Desktops = new { available = o.Desktop == null ? new object[0] : new object[] { new { id = o.Desktop, access = "W", @default = true, AccessMode = profile.AccessMode, SessionMode = "MS" } } }
                        }),
                        WETs = new object[0]
                    })
                })
            });
        }

        /// <summary>The privacy macro: the user of the login has accepted the privacy policy.</summary>
        Reply Privacy(string body)
        {
            User user = data.FindUser((string)JObject.Parse(body)["PrivacyLogin"]);
            if (user == null) return Json(new { Error = "UnknownLogin" });
            lock (data) user.AcceptedPolicy = true;
            return Json(new { Error = "" });
        }

        int PasswordMinLength => int.TryParse(data.Option("Password", "MinLength"), out int length) ? length : 8;

        User UserOfActivationToken(string token) =>
            string.IsNullOrEmpty(token) ? null : data.Users.FirstOrDefault(u => u.ActivationToken == token);

        /// <summary>
        /// The account macro's commands: CheckTok and GetSecInfo (an activation link's token, the
        /// password rules), ExecAccountInit (sets the password and security question of the account of
        /// an activation token, a sign-in token or the session's user; done from a session, it locks
        /// that session's account until the user signs in again), GetUserQuest and ExecPasswdRecovery
        /// (a new activation link for a lost password, given the answer to the security question).
        /// </summary>
        Reply Account(Call call, Environment env, string body, User sessionUser)
        {
            JObject p = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
            string cmd = (string)p["cmd"];
            User user;
            switch (cmd)
            {
                case "CheckTok":
                    return Json(new { Error = UserOfActivationToken((string)p["InitTok"]) == null ? "InvalidToken" : "" });
                case "GetSecInfo":
                    return Json(new { Error = "", PasswdInfo = "PasswordRules", MinLength = PasswordMinLength });
                case "ExecAccountInit":
                    {
                        user = sessionUser ?? UserOfActivationToken((string)p["InitTok"]) ?? webAccess.FindTicket((string)p["AuthToken"])?.User;
                        string password = (string)p["Password"] ?? "";
                        string error = user == null ? "InvalidToken" : password.Length < PasswordMinLength ? "PasswordTooShort" : password == user.Password ? "PasswordUnchanged" : "";
                        if (error != "") return Json(new { Error = error, AccountLocked = 0 });
                        lock (data)
                        {
                            user.Password = password;
                            user.PasswordExpired = false;
                            user.ActivationToken = null;
                            if (!string.IsNullOrEmpty((string)p["SecQuest"]))
                            {
                                user.SecurityQuestion = (string)p["SecQuest"];
                                user.SecurityAnswer = (string)p["SecAns"];
                            }
                        }
                        return Json(new { Error = "", AuthToken = webAccess.IssueTicket(user, env).Token, AccountLocked = sessionUser != null ? 1 : 0 });
                    }
                case "GetUserQuest":
                    user = data.FindUser((string)p["Login"]);
                    if (user == null) return Json(new { Error = "UnknownLogin", SecQuest = "" });
                    if (string.IsNullOrEmpty(user.SecurityQuestion)) return Json(new { Error = "NoSecurityQuestion", SecQuest = "" });
                    return Json(new { Error = "", SecQuest = "<label for=\"answer\">" + SecurityElement.Escape(user.SecurityQuestion) + "</label>" });
                case "ExecPasswdRecovery":
                    user = data.FindUser((string)p["Login"]);
                    if (user == null || string.IsNullOrEmpty(user.SecurityAnswer) || !string.Equals(user.SecurityAnswer, (string)p["SecAnswer"], StringComparison.OrdinalIgnoreCase))
                    {
                        return Json(new { Error = "WrongAnswer" });
                    }
                    lock (data) user.ActivationToken = Guid.NewGuid().ToString("N").Substring(0, 12);
                    return Json(new { Error = "" });
                default:
                    return Reply.Error("Macro", "Unknown account command " + cmd, 400, call);
            }
        }

        /// <summary>The password check before a session: whether a password keeps the rules, for the account of an activation token.</summary>
        Reply CheckPassword(Call call, string body)
        {
            JObject p = JObject.Parse(string.IsNullOrEmpty(body) ? "{}" : body);
            if ((string)p["cmd"] != "CheckPwd") return Reply.Error("Macro", "Unknown password command " + p["cmd"], 400, call);
            if (UserOfActivationToken((string)p["InitTok"]) == null) return Json(new { Error = "InvalidToken", Valid = false });
            bool valid = ((string)p["Password"] ?? "").Length >= PasswordMinLength;
            return Json(new { Error = valid ? "" : "PasswordTooShort", Valid = valid });
        }


        Reply Service(Call call)
        {
            string cmd = call["cmd"] ?? "";
            switch (cmd)
            {
                case "check":
                    {
                        // Same checks as the web access server's "check" token.
                        var sc = new ServiceCall { Token = "check", Data = call["prm"], Call = call };
                        return webAccess.Tokens["check"](sc);
                    }
                case "version": return Reply.Text(Program.Version);
                case "CheckUASCertificate": return CheckUasCertificate();
                case "RDBMSTests-LoadFile":
                case "NORVEDEXTests-LoadFile":
                    {
                        Job job;
                        lock (sync) jobs.TryGetValue(call["prm"] ?? "", out job);
                        string type = cmd.Substring(0, cmd.IndexOf("Tests", StringComparison.Ordinal));
                        if (job == null || job.Type != type) return Reply.Error("NotFound", "No " + type + " test result " + call["prm"], 404, call);
                        lock (job) return Reply.Text(job.Done ? job.Result : "Test " + job.Id + " (" + job.Name + ") is still running.");
                    }
                default: return Reply.Error("Service", "Unknown service command " + cmd, 404, call);
            }
        }

        /// <summary>
        /// Reports on the sign-in server's signing certificate named by the site option [UAS]SigningCertificate,
        /// looked up by friendly name in the LocalMachine personal store as the sign-in server does.
        /// </summary>
        Reply CheckUasCertificate()
        {
            string name = data.Option("UAS", "SigningCertificate");
            X509Certificate2 found = null;
            if (!string.IsNullOrEmpty(name))
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    found = store.Certificates.Cast<X509Certificate2>().Where(c => c.FriendlyName == name).OrderByDescending(c => c.NotAfter).FirstOrDefault();
                }
                catch (Exception) { }
                finally { store.Close(); }
            }
            if (found == null)
            {
                return Reply.Text("UAS signing certificate " + (string.IsNullOrEmpty(name) ? "(no [UAS]SigningCertificate option)" : name)
                    + " not found in the LocalMachine certificate store", "ErrCertificate:text/plain");
            }
            int days = (found.NotAfter - DateTime.Now).Days;
            if (found.NotAfter <= DateTime.Now) return Reply.Text("The UAS certificate " + name + " expired on " + found.NotAfter.ToString("yyyy-MM-dd"));
            if (days <= 30) return Reply.Text("The UAS certificate " + name + " will expire on " + found.NotAfter.ToString("yyyy-MM-dd") + " (" + days + " days)");
            return Reply.Text("valid certificate");
        }

        Reply Diagnostic(Call call)
        {
            bool keyAccepted = call["skey"] == data.SecurityKey;
            var steps = new List<object> { WebAccessServer.Step("Security key", keyAccepted ? "Security key accepted." : "Invalid security key", keyAccepted ? 1 : 0) };
            // With a wrong key the diagnostic stops at its first step.
            if (!keyAccepted) return Reply.Text(JsonConvert.SerializeObject(new { Steps = steps }), "application/json");
            foreach (Environment env in data.Environments)
            {
                steps.Add(WebAccessServer.Step("Environment " + env.Name, env.Repositories.Count + " repositories, " + env.Profiles.Count(p => p.Testable) + " testable profiles",
                    env.Repositories.Count > 0 ? 1 : 0));
            }
            steps.Add(WebAccessServer.Step("Site configuration", data.SiteOptions.Count + " sections", data.SiteOptions.Count > 0 ? 1 : 0));
            int running;
            lock (sync) running = jobs.Values.Count(j => !j.Done);
            steps.Add(WebAccessServer.Step("Jobs", running + " running job(s)", 1));
            lock (sync) steps.Add(WebAccessServer.Step("Supervision", supervisionEvents.Count + " event(s) received", 1));
            return Reply.Text(JsonConvert.SerializeObject(new { Steps = steps }), "application/json");
        }

        /// <summary>job.mgsp?cmd=new&amp;env=..&amp;macro=..&amp;name=..&amp;type=..&amp;maxjob=..: queues a job macro; answers the job as JSON.</summary>
        Reply NewJob(Call call)
        {
            if (call["cmd"] != "new") return Reply.Error("Job", "Unknown job command " + call["cmd"], 400, call);
            Environment env = data.FindEnvironment(call["env"]);
            if (env == null) return UnknownEnvironment(call);
            if (!JobMacros.TryGetValue(call["macro"] ?? "", out var macro)) return Reply.Error("Macro", "Unknown job macro " + call["macro"], 404, call);
            JObject body = JObject.Parse(string.IsNullOrEmpty(call.Body) ? "{}" : call.Body);
            int maxjob = int.TryParse(call["maxjob"], out int m) ? m : int.MaxValue;
            Job job;
            lock (sync)
            {
                if (jobs.Values.Count(j => !j.Done && j.Name == call["name"]) >= maxjob)
                {
                    return Reply.Error("Job", "Too many running " + call["name"] + " jobs (max " + maxjob + ")", 429, call);
                }
                job = new Job { Id = "J" + (++lastJob), Name = call["name"], Type = (string)body["type"] ?? call["type"], Macro = call["macro"], Environment = env };
                jobs[job.Id] = job;
            }
            Task.Run(() =>
            {
                string result;
                try { result = macro(job, body); }
                catch (Exception ex) { result = "Result: FAILED\r\nError: " + ex.Message + "\r\n"; }
                lock (job) { job.Result = result; job.Done = true; }
            });
            return Reply.Text(JsonConvert.SerializeObject(new { id = job.Id, name = job.Name, type = call["type"], environment = env.Name, state = "queued" }), "application/json");
        }

        /// <summary>
        /// The performance test macro: RDBMS reads every object of the repository, NORVEDEX does the same
        /// under a profile; the result lists what was read and how long it took.
        /// </summary>
        string PerformanceTest(Job job, JObject body)
        {
            string type = (string)body["type"];
            Repository repository = job.Environment.FindRepository((string)(body["base"] ?? body["baseId"]) ?? "");
            if (repository == null) throw new Exception("Unknown repository " + (body["base"] ?? body["baseId"]) + " in environment " + job.Environment.Name);
            Profile profile = null;
            if (type == "NORVEDEX")
            {
                profile = job.Environment.FindProfile((string)body["profileId"] ?? "");
                if (profile == null || !profile.Testable) throw new Exception("Profile " + body["profileId"] + " is not a testable profile of " + job.Environment.Name);
            }
            else if (type != "RDBMS")
            {
                throw new Exception("Unknown performance test type " + type);
            }

            var watch = Stopwatch.StartNew();
            int access = 0;
            var read = new StringBuilder();
            int rounds = type == "NORVEDEX" ? 3 : 1;
            for (int round = 0; round < rounds; round++)
            {
                foreach (RepositoryObject o in repository.Objects)
                {
                    access++;
                    if (round == 0) read.Append("  ").Append(o.Type).Append(" ").Append(o.Name).Append(" (").Append(o.Id).Append(")\r\n");
                    Thread.Sleep(20);
                }
            }
            watch.Stop();
            return "Id: " + job.Id + "\r\nTest: " + type + "\r\nEnvironment: " + job.Environment.Name + "\r\nRepository: " + repository.Name
                + "\r\nProfile: " + (profile?.Name ?? "") + "\r\nAccess: " + access + "\r\nDate: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                + "\r\nElapsedTime: " + watch.ElapsedMilliseconds + " ms\r\nResult: OK\r\nObjects read:\r\n" + read;
        }
    }
}
