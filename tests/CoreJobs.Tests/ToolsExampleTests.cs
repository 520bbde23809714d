using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Norvedex.Tests;
using Xunit;

namespace CoreJobs.Tests
{
    // The tools library's example (001/examples), run as the README says, against the core stand-in.
    public class ToolsExampleTests
    {
        [Fact]
        public void TheExampleRunsAMacroInASessionItOpensAndClosesThenAWrongPasswordIsRefused()
        {
            // A GUID in the name keeps repeated runs from sharing a folder.
            string folder = Path.Combine(Path.GetTempPath(), "norvedex-tools-example-" + Guid.NewGuid().ToString("N"));
            HostedProgram.Copy(Path.Combine(HostedProgram.Root, "001_norvedextoolscommon", "examples", "bin", "Debug", "net48"), folder);
            using (var core = HostedProgram.Core())
            {
                HostedProgram.Configure(Path.Combine(folder, "norvedex.tools.common.Example.exe.config"), new Dictionary<string, string>
                {
                    ["NorvedexSiteProvider"] = core.Url + "/NorvedexSSP", ["NorvedexWebAccessProvider"] = core.Url + "/mwas",
                });
                // UseShellExecute must be false for standard output to be redirected.
                var info = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "norvedex.tools.common.Example.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                using (var example = Process.Start(info))
                {
                    // Reading all output before WaitForExit keeps the child from blocking on a
                    // full pipe.
                    string output = example.StandardOutput.ReadToEnd();
                    example.WaitForExit();
                    Assert.Equal(0, example.ExitCode);
                    Assert.Contains("Signed in: mary, person O6fVx2Fb6Zg5", output);
                    Assert.Contains("Macro (application/json): {\"name\":\"Mary Brennan\"}", output);
                    Assert.Contains("Session found: True" + Environment.NewLine + "Session found after closing: False", output);
                    Assert.Contains("Wrong password: Authentication failed", output);
                }
            }
            Directory.Delete(folder, true);
        }
    }
}
