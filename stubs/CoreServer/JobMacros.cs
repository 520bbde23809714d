// Stand-in for the core product's job server and its export, dataset and import job macros (ExportJob,
// DatasetJob, ImportJob), run by CallService in a web access session. A call's data is a step of a job
// (JSON: JobId, JobStep Start|GetStatus|GetResult, MacroId, Data): Start runs the job in the background
// and answers its id; GetStatus answers {"job_status": RUNNING|TERMINATED, "job_info": {reason DONE|ERROR,
// result, rejects, rejects_file_name, errmsg, step, counts, time_ellapsed}}; GetResult answers
// "file;content" once the job is done: the export of the repository objects named (XML, in hexadecimal),
// the dataset named (JSON: the repository's objects of the dataset's type), the rejects of the file
// imported (XML, in hexadecimal; the accepted objects join the repository). Jobs are found by id in the
// session's repository, from any session.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CoreServer
{
    /// <summary>
    /// Registers three generators that share one dispatcher, Run, which reads the step from the
    /// call, starts a Job on a background task under the given id or a generated one, or finds an
    /// existing Job in the static Jobs map and answers its status or result. The work delegates
    /// (Export, Dataset, Import) fill the Job's counts, file name and content under a lock on the
    /// job, and Run takes that same lock when it reads them. Repository reads and writes lock the
    /// Repository object. Jobs and cached datasets are kept in static maps that nothing in the
    /// class ever clears.
    /// </summary>
    public static class JobMacros
    {
        class Job
        {
            public string Id, Step, Error, FileName, Content;
            public Repository Repository;
            public bool Done, Rejects;
            public int Collected, Written;
            public Stopwatch Watch = Stopwatch.StartNew();
        }

        static readonly string[] Steps = { "Start", "GetStatus", "GetResult" };
        static readonly ConcurrentDictionary<string, Job> Jobs = new ConcurrentDictionary<string, Job>();
        static readonly ConcurrentDictionary<string, string> Datasets = new ConcurrentDictionary<string, string>();

        public static void Register(WebAccessServer webAccess, CoreData data)
        {
            // The object types the repositories hold are the ones an import may create.
            var types = new HashSet<string>(data.Environments.SelectMany(e => e.Repositories).SelectMany(r => r.Objects).Select(o => o.Type));
            webAccess.Generators["ExportJob"] = (sc, generator, dataObject) => Run(sc, "Export", (job, p) => Export(job, sc.Session.Repository, p));
            webAccess.Generators["DatasetJob"] = (sc, generator, dataObject) => Run(sc, "Dataset", (job, p) => Dataset(job, sc.Session.Repository, p));
            webAccess.Generators["ImportJob"] = (sc, generator, dataObject) => Run(sc, "Import", (job, p) => Import(job, sc.Session.Repository, p, types));
        }

        static Reply Run(ServiceCall sc, string kind, Action<Job, JObject> work)
        {
            JObject call = JObject.Parse(string.IsNullOrEmpty(sc.User) ? "{}" : sc.User);
            JToken stepToken = call["JobStep"];
            string step = stepToken?.Type == JTokenType.Integer ? Steps.ElementAtOrDefault((int)stepToken) : (string)stepToken;
            string jobId = (string)call["JobId"];
            if (step == "Start")
            {
                var job = new Job { Id = string.IsNullOrEmpty(jobId) ? kind + "-" + Guid.NewGuid().ToString("N").Substring(0, 12) : jobId, Step = kind, Repository = sc.Session.Repository };
                if (!Jobs.TryAdd(job.Id, job)) return Reply.Error("Job", "Job " + job.Id + " already exists", 409, sc.Call);
                JObject parameters = JObject.Parse(string.IsNullOrEmpty((string)call["Data"]) ? "{}" : (string)call["Data"]);
                Task.Run(() =>
                {
                    try { work(job, parameters); }
                    catch (Exception e) { job.Error = e.Message; }
                    lock (job) { job.Done = true; job.Watch.Stop(); }
                });
                return Reply.Text(job.Id);
            }
            if (string.IsNullOrEmpty(jobId) || !Jobs.TryGetValue(jobId, out Job found) || found.Repository != sc.Session.Repository)
            {
                return Reply.Error("Job", "Unknown job " + jobId + " in repository " + sc.Session.Repository.Name, 404, sc.Call);
            }
            lock (found)
            {
                switch (step)
                {
                    case "GetStatus":
                        return Reply.Text(JsonConvert.SerializeObject(new
                        {
                            job_status = found.Done ? "TERMINATED" : "RUNNING",
                            job_info = new
                            {
                                reason = found.Done ? (found.Error == null ? "DONE" : "ERROR") : null,
                                result = found.Done && found.Error == null ? found.FileName : null,
                                rejects = found.Rejects,
                                rejects_file_name = found.Rejects ? found.FileName : null,
                                errmsg = found.Error,
                                step = found.Step,
                                nb_objects_collected = found.Collected,
                                nb_objects_written = found.Written,
                                time_ellapsed = (int)found.Watch.ElapsedMilliseconds
                            }
                        }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), "application/json");
                    case "GetResult":
                        if (!found.Done) return Reply.Error("Job", "Job " + jobId + " is still running", 409, sc.Call);
                        if (found.Error != null) return Reply.Error("Job", "Job " + jobId + " failed: " + found.Error, 500, sc.Call);
                        return Reply.Text(found.FileName + ";" + found.Content);
                    default:
                        return Reply.Error("Job", "Unknown job step " + step, 400, sc.Call);
                }
            }
        }

        static string Hex(string text) => string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b.ToString("X2")));

        static XElement Element(RepositoryObject o) =>
            new XElement("object", new XAttribute("id", o.Id), new XAttribute("type", o.Type), new XAttribute("name", o.Name));

        /// <summary>The objects named (ids or names, separated by commas or semicolons) in XML, with the export's options.</summary>
        static void Export(Job job, Repository repository, JObject p)
        {
            string format = (string)p["format"] ?? "XML";
            if (!format.Equals("XML", StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException("Unsupported export format " + format);
            string[] names = ((string)p["objects"] ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
            if (names.Length == 0) throw new InvalidOperationException("No object to export");
            var objects = new List<RepositoryObject>();
            lock (repository)
            {
                foreach (string name in names)
                {
                    RepositoryObject o = repository.Objects.FirstOrDefault(x => x.Id == name)
                        ?? repository.Objects.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (o == null) throw new InvalidOperationException("Unknown object " + name + " in repository " + repository.Name);
                    objects.Add(o);
                }
            }
            var export = new XElement("export", new XAttribute("repository", repository.Name), new XAttribute("format", format.ToUpperInvariant()),
                new XAttribute("perimeter", (string)p["perimeter"] ?? ""), new XAttribute("propagate", (bool?)p["propagate"] ?? true),
                objects.Select(Element));
            lock (job)
            {
                job.Collected = job.Written = objects.Count;
                job.FileName = job.Id + ".xml";
                job.Content = Hex(new XDeclaration("1.0", "utf-8", null) + export.ToString(SaveOptions.DisableFormatting));
            }
        }

        /// <summary>The dataset named: a row a repository object of its type; kept, and given again unless regenerated.</summary>
        static void Dataset(Job job, Repository repository, JObject p)
        {
            string id = (string)p["datasetId"];
            Dataset dataset = repository.Datasets.FirstOrDefault(d => d.Id == id || string.Equals(d.Name, id, StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException("Unknown dataset " + id + " in repository " + repository.Name);
            string key = repository.Id + "/" + dataset.Id;
            string content;
            if (((bool?)p["regenerate"] ?? true) || !Datasets.TryGetValue(key, out content))
            {
                List<RepositoryObject> rows;
                lock (repository) rows = repository.Objects.Where(o => o.Type == dataset.ObjectType).ToList();
                content = JsonConvert.SerializeObject(new
                {
                    dataset = dataset.Name,
                    generated = DateTime.UtcNow.ToString("o"),
                    columns = new[] { "id", "name" },
                    rows = rows.Select(o => new[] { o.Id, o.Name })
                });
                Datasets[key] = content;
            }
            lock (job)
            {
                job.Collected = job.Written = JObject.Parse(content)["rows"].Count();
                job.FileName = dataset.Id + ".json";
                job.Content = content;
            }
        }

        /// <summary>
        /// The file's objects (XML: object elements with type, name and an optional id) join the repository;
        /// an object without a name or of a type the repository does not know is rejected.
        /// </summary>
        static void Import(Job job, Repository repository, JObject p, HashSet<string> types)
        {
            byte[] file = p["file"]?["FileContent"]?.ToObject<byte[]>() ?? new byte[0];
            string fileName = (string)p["parameters"]?["filename"];
            XDocument document;
            try { document = XDocument.Parse(Encoding.UTF8.GetString(file).TrimStart('\uFEFF')); }
            catch (System.Xml.XmlException e) { throw new InvalidOperationException("The file " + fileName + " is not XML: " + e.Message); }
            var rejects = new XElement("rejects", new XAttribute("file", fileName ?? ""));
            var objects = document.Root.Elements("object").ToList();
            int written = 0;
            lock (repository)
            {
                foreach (XElement o in objects)
                {
                    string type = (string)o.Attribute("type"), name = (string)o.Attribute("name"), oid = (string)o.Attribute("id");
                    string reason = string.IsNullOrWhiteSpace(name) ? "The object has no name"
                        : !types.Contains(type ?? "") ? "Unknown object type " + type : null;
                    if (reason != null)
                    {
                        rejects.Add(new XElement("reject", new XAttribute("reason", reason), o));
                        continue;
                    }
                    RepositoryObject existing = oid == null ? null : repository.Objects.FirstOrDefault(x => x.Id == oid);
                    if (existing != null) existing.Name = name;
                    else repository.Objects.Add(new RepositoryObject { Id = oid ?? "O" + Guid.NewGuid().ToString("N").Substring(0, 11), Type = type, Name = name });
                    written++;
                }
            }
            lock (job)
            {
                job.Collected = objects.Count;
                job.Written = written;
                job.Rejects = written < objects.Count;
                job.FileName = "rejects-" + job.Id + ".xml";
                job.Content = Hex(new XDeclaration("1.0", "utf-8", null) + rejects.ToString(SaveOptions.DisableFormatting));
            }
        }
    }
}
