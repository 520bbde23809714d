using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Norvedex.Tests;

namespace CoreJobs.Tests
{
    /// <summary>
    /// The core stand-in on a free port (its shipped data), a second one holding another security key
    /// and no log folder, and the monitoring API (042) and consoles portal (043) on the web host with
    /// their site provider setting pointed at the first; one session is open for mary.
    /// </summary>
    public sealed class CoreFixture : IDisposable
    {
        public readonly string CoreUrl, OtherCoreUrl;
        public readonly HostedProgram Monitor, Consoles;
        public readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "data", "core.json")));
        public readonly int CorePid;
        private readonly HostedProgram _core, _otherCore;

        public CoreFixture()
        {
            _core = HostedProgram.Core();
            _otherCore = HostedProgram.Core(dataFile: Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "otherkey.json"));
            CoreUrl = _core.Url;
            OtherCoreUrl = _otherCore.Url;
            CorePid = _core.ProcessId;
            Monitor = HostedProgram.Web("wmon", new System.Collections.Generic.Dictionary<string, string>
            {
                ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP",
            });
            Consoles = HostedProgram.Web("webconsoles", new System.Collections.Generic.Dictionary<string, string>
            {
                ["NorvedexSiteProvider"] = CoreUrl + "/NorvedexSSP",
            });
            OpenSession("mary", "Spring-2024", "Kq8v1Hn2Pz0E", "Rb3mA9cT1qW0", "P1gWy4Ec8Ah6");
        }

        /// <summary>Signs in through the site provider's sign-in macro and opens a web access session with its token.</summary>
        private void OpenSession(string login, string password, string env, string repository, string profile)
        {
            string key = "7F3A9C21B4D84E6A";
            using (var client = new HttpClient())
            {
                var signIn = JObject.Parse(client.PostAsync(CoreUrl + "/NorvedexSSP/macro.mgsp?skey=" + key + "&env=" + env + "&macro=7426764A4DC10C5E",
                    new StringContent("{\"WebUserName\":\"" + login + "\",\"WebUserPwd\":\"" + password + "\",\"AuthToken\":\"\"}", Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result);
                string reply = client.PostAsync(CoreUrl + "/mwas/SessionToken.mwas?skey=" + key + "&env=" + env + "&db=" + repository + "&login=" + login + "&profil=" + profile,
                    new StringContent((string)signIn["AuthToken"], Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
                if (!reply.Contains("##TOKEN##")) throw new InvalidOperationException("no session: " + reply);
            }
        }

        public void Dispose()
        {
            Monitor.Dispose();
            Consoles.Dispose();
            _core.Dispose();
            _otherCore.Dispose();
        }
    }
}
