// Stand-in for the core product's repositories: the repository objects of the core stand-in's data
// file (Repository/repository.json): the metamodel (classes, properties and links by their absolute
// ids "~key[Name]"), the objects of each repository with their property values and links, and the
// environment the sessions run in. Ids are matched by their key, or by name without case as the core
// accepts names. Changes are kept in memory until a commit writes the data file back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CoreServer.RepositoryObjects
{
    public class RepositoryStore
    {
        public EnvironmentData Environment { get; set; } = new EnvironmentData();
        public MetamodelData Metamodel { get; set; } = new MetamodelData();
        public List<RepositoryData> Repositories { get; set; } = new List<RepositoryData>();

        [JsonIgnore] public string File { get; private set; }

        public static RepositoryStore Load(string file)
        {
            var store = JsonConvert.DeserializeObject<RepositoryStore>(System.IO.File.ReadAllText(file));
            store.File = Path.GetFullPath(file);
            return store;
        }

        /// <summary>The native root of a repository (by id or name), as the core hands it to a macro; null if there is none.</summary>
        public object Open(string repository)
        {
            var data = Repositories.FirstOrDefault(r => Ids.Key(r.Id) == repository || string.Equals(r.Name, repository, StringComparison.OrdinalIgnoreCase));
            return data == null ? null : ComObject.Wrap(new NativeRoot(this, data));
        }

        readonly object gate = new object();

        /// <summary>Writes the data file with the changes made so far.</summary>
        public void Save()
        {
            lock (gate)
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(this, new JsonSerializerSettings
                {
                    Formatting = Formatting.Indented,
                    ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
                }));
        }

        /// <summary>Reads the data file again, dropping the changes not saved.</summary>
        public void Reload()
        {
            lock (gate)
            {
                var saved = JsonConvert.DeserializeObject<RepositoryStore>(System.IO.File.ReadAllText(File));
                Environment = saved.Environment;
                Metamodel = saved.Metamodel;
                foreach (var repository in saved.Repositories)
                {
                    // Open roots keep their repository: its objects are replaced in place.
                    var current = Repositories.FirstOrDefault(r => r.Id == repository.Id);
                    if (current == null)
                        Repositories.Add(repository);
                    else
                    {
                        current.Objects.Clear();
                        current.Objects.AddRange(repository.Objects);
                    }
                }
            }
        }
    }

    public class EnvironmentData
    {
        public string Path { get; set; }
        public string CurrentUser { get; set; }
        public Dictionary<string, Dictionary<string, string>> UserOptions { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, string> CodeTemplates { get; set; } = new Dictionary<string, string>();
        public SiteData Site { get; set; } = new SiteData();
    }

    public class SiteData
    {
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Path { get; set; }
        public string Language { get; set; }
        public string VersionName { get; set; }
        public int ReleaseNumber { get; set; }
        public int PatchNumber { get; set; }
    }

    public class MetamodelData
    {
        public List<MetaItem> Classes { get; set; } = new List<MetaItem>();
        public List<MetaItem> Properties { get; set; } = new List<MetaItem>();
        public List<MetaItem> Links { get; set; } = new List<MetaItem>();
    }

    /// <summary>A metaclass, property or link: its absolute id, and for a link the class it leads to.</summary>
    public class MetaItem
    {
        public string Id { get; set; }
        public string Target { get; set; }

        [JsonIgnore] public string Name => Ids.Name(Id);
    }

    public class RepositoryData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<StoredObject> Objects { get; set; } = new List<StoredObject>();
    }

    public class StoredObject
    {
        public string Id { get; set; }
        public string Class { get; set; }
        public Dictionary<string, JToken> Properties { get; set; } = new Dictionary<string, JToken>();
        public Dictionary<string, List<string>> Links { get; set; } = new Dictionary<string, List<string>>();
        [JsonIgnore] public bool Deleted { get; set; }
    }

    /// <summary>Absolute ids: "~" and a 12-character key, then the readable name in brackets; a bare key or a name also names an item.</summary>
    public static class Ids
    {
        static readonly Regex Absolute = new Regex(@"^~(?<key>.{12})(\[(?<name>.*)\])?$");

        public static string Key(object id)
        {
            var text = id?.ToString() ?? "";
            var match = Absolute.Match(text);
            return match.Success ? match.Groups["key"].Value : text;
        }

        public static string Name(object id)
        {
            var match = Absolute.Match(id?.ToString() ?? "");
            return match.Success ? match.Groups["name"].Value : id?.ToString();
        }

        /// <summary>True when a reference (an absolute id, a key or a name) names the item with this id; an absolute id names it by its key alone.</summary>
        public static bool Same(string id, object reference)
        {
            if (reference == null || id == null)
                return false;
            return Key(id) == Key(reference) || !Absolute.IsMatch(reference.ToString()) && string.Equals(Name(id), Name(reference), StringComparison.OrdinalIgnoreCase);
        }

        static readonly Random random = new Random();
        const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz()";

        public static string Generate()
        {
            lock (random)
                return new string(Enumerable.Range(0, 12).Select(_ => Alphabet[random.Next(Alphabet.Length)]).ToArray());
        }

        /// <summary>A key of twelve digits, the same as the id's numeric form.</summary>
        public static string GenerateNumeric()
        {
            lock (random)
                return random.Next(100000, 1000000).ToString() + random.Next(0, 1000000).ToString("D6");
        }
    }
}
