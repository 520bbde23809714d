using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
        private readonly Process _core, _otherCore;

        public CoreFixture()
        {
            _core = StartCore(null, out CoreUrl);
            _otherCore = StartCore(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "otherkey.json"), out OtherCoreUrl);
            CorePid = _core.Id;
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

        private static Process StartCore(string data, out string url)
        {
            int port = HostedProgram.FreePort();
            url = "http://127.0.0.1:" + port;
            string exe = Path.Combine(HostedProgram.Root, "stubs", "CoreServer", "bin", "Debug", "net48", "CoreServer.exe");
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + (data == null ? "" : " --data \"" + data + "\""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (int i = 0; i < 300; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return process; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("the core stand-in did not start");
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
            foreach (var p in new[] { _core, _otherCore })
            {
                try { p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { }
            }
        }
    }
}
