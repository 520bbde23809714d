// Stand-in for the core product's session objects as macros see them through the macro API (035): the
// current environment of a root, its site, toolkit, resources, debug log, language and version, and the
// progress control a root holds under the context name "#Window".
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoreServer.RepositoryObjects
{
    public class NativeEnvironment : Automation
    {
        readonly NativeRoot root;

        internal NativeEnvironment(NativeRoot root)
        {
            this.root = root;
        }

        EnvironmentData Data => root.Store.Environment;

        public string EnvironmentPath => Data.Path;

        public string Path => Data.Path;

        public object GetCurrentUserID => Data.CurrentUser;

        public NativeSite Site => new NativeSite(root);

        public NativeToolkit Toolkit() => new NativeToolkit();

        public NativeResources Resources => new NativeResources(root);

        public string GetUserOption(string sectionName, string keyName) =>
            Data.UserOptions.TryGetValue(sectionName, out var section) && section.TryGetValue(keyName, out var value) ? value : "";

        /// <summary>A macro of the repository by its id; null when there is none.</summary>
        public object GetMacro(string macroName) =>
            Ids.Same(QuestionnaireObjectsMacro.Id, macroName) ? new QuestionnaireObjectsMacro() : null;
    }

    public class NativeSite : Automation
    {
        readonly NativeRoot root;

        internal NativeSite(NativeRoot root)
        {
            this.root = root;
        }

        SiteData Data => root.Store.Environment.Site;

        public string Name() => Data.Name;

        public string CompanyName() => Data.CompanyName;

        public string Path() => Data.Path;

        public NativeLanguage Language() => new NativeLanguage(Data.Language);

        public NativeVersionInformation VersionInformation() => new NativeVersionInformation(Data);

        public NativeToolkit Toolkit() => new NativeToolkit();

        public NativeDebug Debug => root.Debug;
    }

    /// <summary>The site's debug log: lines written to the console, errors counted.</summary>
    public class NativeDebug : Automation
    {
        public int ErrorCount { get; private set; }

        public string LastErrorMessage { get; private set; }

        public void LogWrite(string text) => Console.WriteLine(text);

        public void ErrWrite(string text)
        {
            ErrorCount++;
            LastErrorMessage = text;
            Console.Error.WriteLine(text);
        }

        public void ExceptionReport(string text, int mode = 0) => ErrWrite(text);
    }

    public class NativeLanguage : Automation
    {
        readonly string name;

        internal NativeLanguage(string name)
        {
            this.name = name;
        }

        public string Name() => name;
    }

    public class NativeVersionInformation : Automation
    {
        readonly SiteData data;

        internal NativeVersionInformation(SiteData data)
        {
            this.data = data;
        }

        public string Name() => data.VersionName;

        public int ReleaseNumber() => data.ReleaseNumber;

        public int PatchNumber() => data.PatchNumber;
    }

    /// <summary>Ids as text: an id is its 12-character key; its string form is "~key".</summary>
    public class NativeToolkit : Automation
    {
        public object GenerateID() => Ids.Generate();

        public string GetString64FromID(object id) => Ids.Key(id);

        public string GetStringFromID(object id) => "~" + Ids.Key(id);

        public object GetIDFromString(string text) => Ids.Key(text);

        public int SameID(object id1, object id2) => id1 != null && id2 != null && Ids.Key(id1) == Ids.Key(id2) ? 1 : 0;
    }

    /// <summary>Names of metamodel items and objects, and the code templates of the environment.</summary>
    public class NativeResources : Automation
    {
        readonly NativeRoot root;

        internal NativeResources(NativeRoot root)
        {
            this.root = root;
        }

        public string Name(object id, object format = null)
        {
            var metamodel = root.Store.Metamodel;
            var item = metamodel.Classes.Concat(metamodel.Properties).Concat(metamodel.Links).FirstOrDefault(i => Ids.Key(i.Id) == Ids.Key(id));
            return item?.Name ?? root.GetObjectFromID(id).NorvedexField();
        }

        public string CodeTemplate(object id, object format = null) =>
            root.Store.Environment.CodeTemplates.FirstOrDefault(t => Ids.Same(t.Key, id)).Value ?? "";
    }

    /// <summary>The progress control of a session: its texts, range and gauge, parts and icons, and its abort flag.</summary>
    public class NativeProgress : Automation
    {
        public bool Created { get; private set; }
        public string Text { get; set; } = "";
        public string Status { get; set; } = "";
        public int Current { get; private set; }
        public int Maximum { get; private set; }
        public int SubPart { get; private set; }
        public List<int> Icons { get; } = new List<int>();
        bool aborted;
        bool cancelable = true;

        public void Create() => Created = true;

        public void Destroy() => Created = false;

        public void Abort() => aborted = true;

        public void Abort(bool flag) => aborted = flag;

        public bool IsAborted() => aborted;

        public int IsCancelable() => cancelable ? 1 : 0;

        public void IsCancelable(bool value) => cancelable = value;

        public void SetRange(int current, int maximum)
        {
            Current = current;
            Maximum = maximum;
        }

        public void SetGauge(int current) => Current = current;

        public void IncrementRange(int amount) => Maximum += amount;

        public void SubPartEnter(int level) => SubPart = level;

        public void SubPartLeave() => SubPart = 0;

        public void AddIcon(object pictureId, int iconNumber) => Icons.Add(iconNumber);
    }
}
