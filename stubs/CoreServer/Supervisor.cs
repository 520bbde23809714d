// Stand-in for the core product's server supervisor (SupervisorServices.aspx?action=launchCommand|
// getStatus|download): commands run in the background over the stand-in's log folder, its own web
// process and the web access server's sessions; callers poll getStatus until the command is done.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CoreServer
{
    public class Supervisor
    {
        readonly CoreData data;
        readonly WebAccessServer webAccess;
        readonly Dictionary<int, Command> commands = new Dictionary<int, Command>();
        int lastId;

        class Command
        {
            public int Id;
            public string Name, Args;
            public bool Processing = true;
            public int Progress;
            public string State = "launch", NextAction = "getStatus", Result = "";
            public byte[] File;
            public string FileType, FileName;
        }

        /// <summary>A command's work: text for getResult, or a file (Reply) for download.</summary>
        readonly Dictionary<string, Func<string, object>> work;

        public Supervisor(CoreData data, WebAccessServer webAccess)
        {
            this.data = data;
            this.webAccess = webAccess;
            work = new Dictionary<string, Func<string, object>>(StringComparer.OrdinalIgnoreCase)
            {
                ["GetLogsList"] = LogsList,
                ["DownloadFile"] = DownloadFile,
                ["logsDownload"] = args => Reply.Bytes(Zip(LogFiles(args, out _), true), "application/zip", "logs.zip"),
                ["zipLogs"] = args => Reply.Bytes(Zip(Directory.GetFiles(data.LogRoot, "*", SearchOption.AllDirectories), false), "application/zip", "alllogs.zip"),
                ["webprocesslist"] = args => ProcessList(),
                ["webprocessdump"] = ProcessDump,
            };
        }

        public Reply Handle(Call call)
        {
            switch (call["action"])
            {
                case "launchCommand":
                    {
                        var command = new Command { Name = call["command"] ?? "", Args = call["sArgs"] ?? "" };
                        lock (commands)
                        {
                            command.Id = ++lastId;
                            commands[command.Id] = command;
                        }
                        if (!work.TryGetValue(command.Name, out var run))
                        {
                            Finish(command, "validation error: unknown command " + command.Name, "", null);
                        }
                        else
                        {
                            Task.Run(() => Run(command, run));
                        }
                        return Status(command);
                    }
                case "getStatus":
                case "getResult":
                    {
                        Command command = Find(call["task"]);
                        return command != null ? Status(command, call["action"] == "getResult")
                            : Reply.Text(JsonConvert.SerializeObject(new { cmdId = 0, processing = false, progress = 0, state = "unknown task " + call["task"], nextAction = "", result = "" }), "application/json");
                    }
                case "download":
                    {
                        Command command = Find(call["task"]);
                        if (command == null || command.File == null) return Reply.Text("No file to download for task " + call["task"], "text/plain", 404);
                        return Reply.Bytes(command.File, command.FileType, command.FileName);
                    }
                default:
                    return Reply.Text("Unknown supervisor action " + call["action"], "text/plain", 400);
            }
        }

        Command Find(string task)
        {
            lock (commands) return int.TryParse(task, out int id) && commands.TryGetValue(id, out var c) ? c : null;
        }

        /// <summary>A command's status; its result only for getResult.</summary>
        Reply Status(Command c, bool withResult = false)
        {
            lock (c)
            {
                return Reply.Text(JsonConvert.SerializeObject(new { cmdId = c.Id, processing = c.Processing, progress = c.Progress, state = c.State, nextAction = c.NextAction, result = withResult ? c.Result : "" }), "application/json");
            }
        }

        void Run(Command c, Func<string, object> run)
        {
            // The work is done in steps so that callers see it in progress.
            foreach (int progress in new[] { 10, 50 })
            {
                Thread.Sleep(150);
                lock (c) { c.Progress = progress; c.State = "processing-progress"; }
            }
            try
            {
                object result = run(c.Args);
                if (result is Reply file) Finish(c, "successful", "download", file);
                else Finish(c, "successful", "getResult", null, (string)result);
            }
            catch (Exception ex)
            {
                Finish(c, "failed: " + ex.Message, "", null);
            }
        }

        static void Finish(Command c, string state, string nextAction, Reply file, string result = "")
        {
            lock (c)
            {
                c.Processing = false;
                c.Progress = 100;
                c.State = state;
                c.NextAction = nextAction;
                c.Result = file != null ? file.FileName : result;
                if (file != null) { c.File = file.Content; c.FileType = file.ContentType; c.FileName = file.FileName; }
            }
        }

        /// <summary>Files of the log categories whose flags are set in "flags|recursive"; errors name categories without a folder.</summary>
        List<string> LogFiles(string args, out List<string> errors)
        {
            string[] a = args.Split('|');
            int flags = int.Parse(a[0]);
            var option = a.Length > 1 && a[1] == "1" ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var files = new List<string>();
            errors = new List<string>();
            foreach (LogCategory category in data.LogCategories.Where(lc => (flags & lc.Flag) != 0))
            {
                string folder = Path.Combine(data.LogRoot, category.Folder);
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder, "*", option).OrderBy(f => f, StringComparer.Ordinal));
                else errors.Add(category.Name + " log folder not found: " + folder);
            }
            int unknown = flags & ~data.LogCategories.Aggregate(0, (all, lc) => all | lc.Flag);
            if (unknown != 0) errors.Add("unknown log categories 0x" + unknown.ToString("X"));
            return files;
        }

        string Relative(string file) => file.Substring(data.LogRoot.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');

        /// <summary>One line a log file, "#log:path|size|date|category", and one "ERR" line an error, CRLF-separated.</summary>
        string LogsList(string args)
        {
            List<string> files = LogFiles(args, out List<string> errors);
            var lines = files.Select(f =>
            {
                var info = new FileInfo(f);
                string category = Relative(f).Split('/')[0];
                return "#log:" + Relative(f) + "|" + info.Length + "|" + info.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + "|"
                    + data.LogCategories.First(lc => lc.Folder == category).Name;
            }).Concat(errors.Select(e => "ERR " + e));
            return string.Join("\r\n", lines) + "\r\n";
        }

        object DownloadFile(string path)
        {
            string full = Path.GetFullPath(Path.Combine(data.LogRoot, path));
            if (!full.StartsWith(data.LogRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
            {
                throw new Exception("log file not found: " + path);
            }
            return Reply.Bytes(File.ReadAllBytes(full), "text/plain", Path.GetFileName(full));
        }

        /// <summary>A zip of the given log files, with the system information when asked.</summary>
        byte[] Zip(IEnumerable<string> files, bool systemInfo)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (string file in files)
                    {
                        using (Stream entry = zip.CreateEntry(Relative(file)).Open())
                        using (Stream source = File.OpenRead(file))
                        {
                            source.CopyTo(entry);
                        }
                    }
                    if (systemInfo)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry("systeminfo.txt").Open(), new UTF8Encoding(false)))
                        {
                            writer.Write(webAccess.SystemInformation());
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        static string CreationDate(Process p)
        {
            DateTime start = p.StartTime;
            int offset = (int)TimeZoneInfo.Local.GetUtcOffset(start).TotalMinutes;
            return start.ToString("yyyyMMddHHmmss.ffffff") + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000");
        }

        static int ParentId(Process p)
        {
            try
            {
                string stat = File.ReadAllText("/proc/" + p.Id + "/stat");
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>The web processes (this stand-in's own), tab-separated under a #Fields: header, between the list markers.</summary>
        string ProcessList()
        {
            Process p = Process.GetCurrentProcess();
            string exe;
            try { exe = p.MainModule.FileName; } catch (Exception) { exe = AppDomain.CurrentDomain.BaseDirectory; }
            var sb = new StringBuilder();
            sb.Append("#web command webprocesslist\r\n");
            sb.Append("#Fields: Name\tProcessId\tCreationDate\tParentProcessId\tExecutablePath\tCommandLine\tVirtualSize\tWorkingSetSize\r\n");
            sb.Append("#norvedex process list :\r\n");
            sb.Append(string.Join("\t", p.ProcessName, p.Id, CreationDate(p), ParentId(p), exe, System.Environment.CommandLine.Trim(),
                p.VirtualMemorySize64, p.WorkingSet64)).Append("\r\n");
            sb.Append("#end web command webprocesslist\r\n");
            return sb.ToString();
        }

        /// <summary>"id|date#id|date" (spaces as '_'): a text dump of each listed web process, zipped.</summary>
        object ProcessDump(string args)
        {
            Process p = Process.GetCurrentProcess();
            var dumps = new List<KeyValuePair<string, string>>();
            foreach (string item in args.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] idDate = item.Split('|');
                if (idDate[0] != p.Id.ToString() || (idDate.Length > 1 && idDate[1].Replace('_', ' ') != CreationDate(p)))
                {
                    throw new Exception("web process " + item + " not found");
                }
                var sb = new StringBuilder();
                sb.Append("Dump of web process ").Append(p.ProcessName).Append(" (").Append(p.Id).Append("), created ").Append(CreationDate(p)).Append("\r\n");
                sb.Append("Taken: ").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Append("\r\n");
                sb.Append("Working set: ").Append(p.WorkingSet64).Append("\r\nVirtual size: ").Append(p.VirtualMemorySize64).Append("\r\n");
                sb.Append("Managed heap: ").Append(GC.GetTotalMemory(false)).Append("\r\n");
                sb.Append("Threads: ").Append(p.Threads.Count).Append("\r\n");
                sb.Append("Sessions:\r\n");
                foreach (Session s in webAccess.Sessions().Where(s => s.ProcessId == p.Id))
                {
                    sb.Append("  ").Append(s.User.Login).Append(" ").Append(s.Environment.Name).Append("/").Append(s.Repository.Name)
                      .Append(" ").Append(s.Profile.Name).Append(" since ").Append(s.Opened.ToString("s")).Append("\r\n");
                }
                dumps.Add(new KeyValuePair<string, string>(p.ProcessName + "_" + p.Id + ".dmp.txt", sb.ToString()));
            }
            if (dumps.Count == 0) throw new Exception("no web process given");
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var dump in dumps)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(dump.Key).Open(), new UTF8Encoding(false))) writer.Write(dump.Value);
                    }
                }
                return Reply.Bytes(memory.ToArray(), "application/zip", "webprocessdump.zip");
            }
        }
    }
}
