// Stand-in for the core product's generators the web site (040) calls in a web access session: the
// person's name, the desktop's check and styles at load, the desktop, the heartbeat, an object's page,
// data and property wizard, the repository tree and lists, the diagram of an object, and the resources
// (data/resources); each answers from the session and the data. Binary content travels as
// hexadecimal text, as the web access server sends it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CoreServer
{
    public static class SiteGenerators
    {
        public static void Register(WebAccessServer webAccess, CoreData data)
        {
            var generators = webAccess.Generators;
            generators["vlX4EQX)OvC1"] = (sc, generator, dataObject) => Json(new { name = sc.Session.User.PersonName });

            // cmd=getDesktopInfoForLoad&desktopInfo=D&mobileDevice=B: whether the desktop is one of an
            // application of the session's repository, the site's styles ([Css] options) and the version.
            generators["C8CFC9234B98006F"] = (sc, generator, dataObject) =>
            {
                var query = HttpUtility.ParseQueryString(sc.User ?? "");
                if (query["cmd"] != "getDesktopInfoForLoad") return Reply.Error("Macro", "Unknown desktop command " + query["cmd"], 400, sc.Call);
                string desktop = string.IsNullOrEmpty(query["desktopInfo"]) ? sc.Session.Desktop : query["desktopInfo"];
                RepositoryObject application = Application(sc.Session, desktop);
                var errors = new List<object>();
                if (application == null)
                {
                    errors.Add(new { title = "Desktop " + desktop, content = "No application of repository " + sc.Session.Repository.Name + " opens on this desktop." });
                }
                data.SiteOptions.TryGetValue("Css", out var css);
                return Json(new
                {
                    CheckApplication = new { returnCode = errors.Count == 0 ? "1" : "0", errors },
                    css = css ?? new Dictionary<string, string>(),
                    version = Program.Version
                });
            };

            // The desktop (object-D): its application, the session's profile and repository, and the repository's objects.
            generators["73A074204ECA0734"] = (sc, generator, dataObject) =>
            {
                RepositoryObject application = Application(sc.Session, dataObject);
                if (application == null) return GenerationError("No application opens on desktop " + dataObject);
                return Json(new
                {
                    desktop = dataObject, person = sc.Session.User.PersonName, accessMode = sc.Session.AccessMode,
                    application = new { id = application.Id, name = application.Name },
                    profile = new { id = sc.Session.Profile.Id, name = sc.Session.Profile.Name },
                    repository = new { id = sc.Session.Repository.Id, name = sc.Session.Repository.Name },
                    objects = sc.Session.Repository.Objects.Select(o => new { id = o.Id, type = o.Type, name = o.Name })
                });
            };

            // The heartbeat ({"idle": minutes the user did nothing}): "close" once the idle time reaches the [Jalririo]SessionTimeout option.
            generators["Heartbeat"] = (sc, generator, dataObject) =>
            {
                int timeout = int.TryParse(data.Option("Jalririo", "SessionTimeout"), out int t) ? t : 20;
                JToken idle = JObject.Parse(string.IsNullOrEmpty(sc.User) ? "{}" : sc.User)["idle"];
                string state = idle != null && (int)idle >= timeout ? "close" : "alive";
                return Reply.Text("<reply><heartbeat>" + state + "</heartbeat><timeout>" + timeout + "</timeout></reply>", "text/xml");
            };

            // An object's page (object-ID or objpath-Name) as HTML.
            generators["a206a2074b2b0000"] = (sc, generator, dataObject) =>
            {
                RepositoryObject o = Find(sc.Session, dataObject ?? (sc.Parts.TryGetValue("objpath", out string path) ? path : null));
                if (o == null) return GenerationError("Unknown object " + (dataObject ?? sc.Data));
                return Reply.Text("<html><body><h1>" + SecurityElement.Escape(o.Name) + "</h1><table>" + string.Concat(Attributes(o).Select(a =>
                    "<tr><th>" + a.Key + "</th><td>" + SecurityElement.Escape(a.Value) + "</td></tr>")) + "</table></body></html>", "text/html");
            };

            // The property wizard ({"objectId": ID}): the object's attributes as the form's fields.
            generators["02AC0E724E8F5CCE"] = (sc, generator, dataObject) =>
            {
                RepositoryObject o = Find(sc.Session, (string)JObject.Parse(string.IsNullOrEmpty(sc.User) ? "{}" : sc.User)["objectId"]);
                if (o == null) return GenerationError("The property wizard needs the objectId of an object of " + sc.Session.Repository.Name);
                return Json(new
                {
                    title = o.Type + " " + o.Name,
                    readOnly = sc.Session.AccessMode == "RO",
                    fields = Attributes(o).Select(a => new { name = a.Key, value = a.Value, type = "string", readOnly = a.Key != "Name" })
                });
            };

            // The repository tree (data: a node): the object types under the root, the objects under a type.
            generators["BA57BB334B060062"] = (sc, generator, dataObject) =>
            {
                string node = HttpUtility.ParseQueryString(sc.User ?? "")["node"] ?? sc.User ?? "";
                var objects = sc.Session.Repository.Objects;
                if (node == "" || node == "root")
                {
                    return Json(objects.Select(o => o.Type).Distinct().Select(type => new { id = "type:" + type, text = type, leaf = false }));
                }
                if (node.StartsWith("type:", StringComparison.Ordinal) && objects.Any(o => "type:" + o.Type == node))
                {
                    return Json(objects.Where(o => "type:" + o.Type == node).Select(o => new { id = o.Id, text = o.Name, leaf = true }));
                }
                return GenerationError("Unknown tree node " + node);
            };

            // A list of the repository's objects (data: a type, or all), as a grid.
            generators["D1D5D2CF4B440088"] = (sc, generator, dataObject) =>
            {
                string type = HttpUtility.ParseQueryString(sc.User ?? "")["type"];
                return Json(new
                {
                    columns = new[] { new { id = "id_name", dataIndex = "name", header = "Name" }, new { id = "id_type", dataIndex = "type", header = "Type" } },
                    fields = new[] { new { name = "name", type = "string" }, new { name = "type", type = "string" } },
                    data = sc.Session.Repository.Objects.Where(o => string.IsNullOrEmpty(type) || o.Type == type).Select(o => new[] { o.Name, o.Type })
                });
            };

            // The diagram of an object (object-ID): the object amid the other objects of its repository;
            // cmd=shapes gives the shapes as JSON, cmd=svg the drawing.
            generators["C295C3AA49700003"] = (sc, generator, dataObject) =>
            {
                RepositoryObject center = Find(sc.Session, dataObject);
                if (center == null) return Reply.Text("<p>Unknown diagram " + SecurityElement.Escape(dataObject) + "</p>", "ErrGeneration:text/html");
                var others = sc.Session.Repository.Objects.Where(o => o != center).ToList();
                var shapes = new[] { new { id = center.Id, name = center.Name, x = 200, y = 150 } }
                    .Concat(others.Select((o, i) => new { id = o.Id, name = o.Name, x = 200 + (int)(150 * Math.Cos(2 * Math.PI * i / others.Count)), y = 150 + (int)(120 * Math.Sin(2 * Math.PI * i / others.Count)) }))
                    .ToList();
                string cmd = HttpUtility.ParseQueryString(sc.User ?? "")["cmd"];
                if (cmd == "shapes") return Json(shapes);
                if (cmd == "svg")
                {
                    return Reply.Text("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"400\" height=\"300\">" + string.Concat(shapes.Select(s =>
                        "<g id=\"" + s.id + "\"><rect x=\"" + (s.x - 45) + "\" y=\"" + (s.y - 12) + "\" width=\"90\" height=\"24\" fill=\"none\" stroke=\"black\"/><text x=\"" + (s.x - 40) + "\" y=\"" + (s.y + 4) + "\">"
                        + SecurityElement.Escape(s.name) + "</text></g>")) + "</svg>", "image/svg+xml");
                }
                return Reply.Text("{\"error\":\"unknown diagram command " + HttpUtility.JavaScriptStringEncode(cmd) + "\"}", "application/json");
            };

            // An object's data (object-ID, or object-ID+expression for its attribute values).
            webAccess.GenerationTypes["data"] = (sc, dataObject) =>
            {
                string[] target = (dataObject ?? "").Split(new[] { '+' }, 2);
                RepositoryObject o = Find(sc.Session, target[0]);
                if (o == null) return GenerationError("Unknown object " + target[0]);
                return target.Length == 2
                    ? Json(new { id = o.Id, values = Attributes(o).Select(a => new { attribute = a.Key, value = a.Value }) })
                    : Json(new { id = o.Id, type = o.Type, name = o.Name });
            };

            // A resource file of the data (object-name); a file (generationType-file) is the same, always sent as binary, for download.
            webAccess.GenerationTypes["resource"] = (sc, dataObject) => File(data, dataObject, false);
            webAccess.GenerationTypes["file"] = (sc, dataObject) => File(data, dataObject, true);
        }

        /// <summary>A file of data/resources; text is sent as it is unless binary is asked.</summary>
        static Reply File(CoreData data, string dataObject, bool binary)
        {
            string file = Path.Combine(data.Folder, "resources", Path.GetFileName(dataObject ?? ""));
            if (!System.IO.File.Exists(file)) return GenerationError("No resource " + dataObject);
            string type;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".gif": type = "image/gif"; break;
                case ".png": type = "image/png"; break;
                case ".svg": type = "image/svg+xml"; break;
                case ".css": type = "text/css"; break;
                case ".txt": type = "text/plain"; break;
                default: type = "application/octet-stream"; break;
            }
            byte[] content = System.IO.File.ReadAllBytes(file);
            return Reply.Text(type.StartsWith("text/") && !binary ? Encoding.UTF8.GetString(content) : string.Concat(content.Select(b => b.ToString("X2"))), type);
        }

        static Reply Json(object value) => Reply.Text(JsonConvert.SerializeObject(value), "application/json");

        static Reply GenerationError(string message) => Reply.Text("<p>" + SecurityElement.Escape(message) + "</p>", "ErrGeneration:text/html");

        static RepositoryObject Application(Session session, string desktop) =>
            session.Repository.Objects.FirstOrDefault(o => o.Type == "Application" && o.Desktop == desktop);

        static RepositoryObject Find(Session session, string idOrName) =>
            string.IsNullOrEmpty(idOrName) ? null
                : session.Repository.Objects.FirstOrDefault(o => o.Id == idOrName) ?? session.Repository.Objects.FirstOrDefault(o => string.Equals(o.Name, idOrName, StringComparison.OrdinalIgnoreCase));

        static IEnumerable<KeyValuePair<string, string>> Attributes(RepositoryObject o)
        {
            yield return new KeyValuePair<string, string>("Name", o.Name);
            yield return new KeyValuePair<string, string>("Type", o.Type);
            yield return new KeyValuePair<string, string>("Id", o.Id);
            if (o.Desktop != null) yield return new KeyValuePair<string, string>("Desktop", o.Desktop);
        }
    }
}
