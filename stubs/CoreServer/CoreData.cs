// Stand-in for the core product's repository of settings: the data file the core stand-in ships
// (environments with their repositories, objects and profiles, users, site options by section, the
// log folder and its categories, the security key), loaded once at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace CoreServer
{
    public class CoreData
    {
        public string SecurityKey { get; set; }
        public string LogFolder { get; set; }
        public List<LogCategory> LogCategories { get; set; } = new List<LogCategory>();
        public List<Environment> Environments { get; set; } = new List<Environment>();
        public List<User> Users { get; set; } = new List<User>();
        public Dictionary<string, Dictionary<string, string>> SiteOptions { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        [JsonIgnore] public string Folder { get; private set; }

        public static CoreData Load(string file)
        {
            var data = JsonConvert.DeserializeObject<CoreData>(File.ReadAllText(file));
            data.Folder = Path.GetDirectoryName(Path.GetFullPath(file));
            return data;
        }

        /// <summary>Full path of the log folder (relative paths are taken from the data file's folder).</summary>
        public string LogRoot => Path.GetFullPath(Path.Combine(Folder, LogFolder ?? "logs"));

        /// <summary>An environment by id or by name, or null.</summary>
        public Environment FindEnvironment(string idOrName) =>
            string.IsNullOrEmpty(idOrName) ? null
                : Environments.FirstOrDefault(e => e.Id == idOrName) ?? Environments.FirstOrDefault(e => string.Equals(e.Name, idOrName, StringComparison.OrdinalIgnoreCase));

        public User FindUser(string login) =>
            Users.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));

        public string Option(string section, string key) =>
            SiteOptions.TryGetValue(section, out var s) && s.TryGetValue(key, out var v) ? v : null;
    }

    public class LogCategory
    {
        public int Flag { get; set; }
        public string Name { get; set; }
        public string Folder { get; set; }
    }

    public class Environment
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<Repository> Repositories { get; set; } = new List<Repository>();
        public List<Profile> Profiles { get; set; } = new List<Profile>();

        public Repository FindRepository(string id) => Repositories.FirstOrDefault(r => r.Id == id || r.Name == id);
        public Profile FindProfile(string id) => Profiles.FirstOrDefault(p => p.Id == id || p.Name == id);
    }

    public class Repository
    {
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>Languages of the repository's data and of the interface (language ids).</summary>
        public string DataLanguage { get; set; }
        public string GuiLanguage { get; set; }
        public List<RepositoryObject> Objects { get; set; } = new List<RepositoryObject>();
        /// <summary>The datasets the dataset job generates: each the repository's objects of a type.</summary>
        public List<Dataset> Datasets { get; set; } = new List<Dataset>();
    }

    public class Dataset
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ObjectType { get; set; }
    }

    public class RepositoryObject
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        /// <summary>The desktop an application opens on.</summary>
        public string Desktop { get; set; }
    }

    public class Profile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Testable { get; set; }
        /// <summary>Access mode of the profile's sessions: RW (read-write) or RO (read-only).</summary>
        public string AccessMode { get; set; } = "RW";
    }

    public class User
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string WebUser { get; set; }
        public string Person { get; set; }
        public string PersonName { get; set; }
        public bool PasswordExpired { get; set; }
        /// <summary>Token of the activation link of an account to activate (or whose password was recovered).</summary>
        public string ActivationToken { get; set; }
        public string SecurityQuestion { get; set; }
        public string SecurityAnswer { get; set; }
        public bool AcceptedPolicy { get; set; }
        public List<string> Environments { get; set; } = new List<string>();
        public List<string> Profiles { get; set; } = new List<string>();
    }
}
