// Stand-in for the core product's repository objects as macros see them through the macro API (035):
// the root of a repository, its objects, collections and attributes, over the data of RepositoryStore.
// Member names are those the API's wrappers call (interop interfaces, dynamic and reflective calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CoreServer.RepositoryObjects
{
    /// <summary>A repository object (or an empty one, when an id names none).</summary>
    public class NativeObject : Automation
    {
        internal readonly NativeRoot Root;
        internal readonly StoredObject Data;
        internal NativeCollection Source;

        internal NativeObject(NativeRoot root, StoredObject data, NativeCollection source = null)
        {
            Root = root ?? (NativeRoot)this;
            Data = data;
            Source = source;
        }

        RepositoryStore Store => Root.Store;

        public object GetID => Data?.Id;

        public object GetClassID => Data?.Class;

        public object GetTypeID => Data?.Class;

        public object GetRoot => Root;

        public object GetSource => Source?.Owner;

        public int Exists => Data != null && !Data.Deleted ? 1 : 0;

        public int IsConfidential(object level = null) => 0;

        public bool SameID(object id) => Data != null && Ids.Key(Data.Id) == Ids.Key(id);

        /// <summary>The object's name, or its id ("~" and its key) when it has no name; with format NONAME, its id.</summary>
        public string NorvedexField(object format = null)
        {
            var name = Value(NameProperty);
            return string.IsNullOrEmpty(name) || string.Equals(format as string, "NONAME", StringComparison.OrdinalIgnoreCase)
                ? "~" + Ids.Key(Data?.Id) : name;
        }

        const string NameProperty = "~210000000900[Name]";

        const string IdAbsProperty = "310000000D00";

        public object GetPropID(object name) => Store.Metamodel.Properties.FirstOrDefault(p => Ids.Same(p.Id, name))?.Id;

        public object GetCollectionID(object name) => Store.Metamodel.Links.FirstOrDefault(l => Ids.Same(l.Id, name))?.Id;

        /// <summary>
        /// A property value: as stored in the internal and physical formats, as text in the others; the
        /// property _idAbs is the object's key.
        /// </summary>
        public object GetProp(object propertyId, string format = null)
        {
            var value = Ids.Key(propertyId) == IdAbsProperty ? Ids.Key(Data?.Id) : Property(propertyId);
            if (value == null || value.Type == JTokenType.Null)
                return "";
            if (IsInternal(format))
                return ((JValue)value).Value;
            return value.Type == JTokenType.Date ? ((DateTime)value).ToString("yyyy/MM/dd HH:mm:ss") : value.ToString();
        }

        public void SetProp(object propertyId, object value, string format = null)
        {
            if (Data == null)
                throw new InvalidOperationException("The object does not exist.");
            var key = Data.Properties.Keys.FirstOrDefault(k => Ids.Same(k, propertyId))
                ?? Store.Metamodel.Properties.FirstOrDefault(p => Ids.Same(p.Id, propertyId))?.Id
                // A repository object may serve as a property: a questionnaire's answer holds its value on the node.
                ?? Root.GetObjectFromID(propertyId).Data?.Id
                ?? throw new ArgumentException(propertyId + " is not a property of the metamodel.");
            Data.Properties[key] = value == null ? JValue.CreateNull() : JToken.FromObject(IsInternal(format) ? value : value.ToString());
        }

        public string GetFormated(object propertyId, object format = null, object fieldProcessor = null, object flags = null) =>
            GetProp(propertyId)?.ToString();

        static bool IsInternal(string format) =>
            string.Equals(format, "internal", StringComparison.OrdinalIgnoreCase) || string.Equals(format, "physical", StringComparison.OrdinalIgnoreCase);

        JToken Property(object propertyId) =>
            Data?.Properties.FirstOrDefault(p => Ids.Same(p.Key, propertyId)).Value;

        internal string Value(object propertyId) => Property(propertyId)?.ToString();

        public NativeAttribute GetAttribute(object propertyId, object format = null) => new NativeAttribute(this, propertyId);

        /// <summary>The objects a link leads to, sorted by up to three (direction, property) pairs.</summary>
        public virtual NativeCollection GetCollection2(object linkId, object sort1 = null, object sort2 = null, object sort3 = null,
            object sort4 = null, object sort5 = null, object sort6 = null, object sort7 = null)
        {
            if (Data == null)
                throw new InvalidOperationException("The object does not exist.");
            var link = Store.Metamodel.Links.FirstOrDefault(l => Ids.Same(l.Id, linkId))
                ?? throw new ArgumentException(linkId + " is not a link of the metamodel.");
            var key = Data.Links.Keys.FirstOrDefault(k => Ids.Same(k, link.Id)) ?? link.Id;
            if (!Data.Links.TryGetValue(key, out var ids))
                Data.Links[key] = ids = new List<string>();
            return new NativeCollection(Root, ids, this, link.Target).Sorted(sort1, sort2, sort3, sort4, sort5, sort6);
        }

        public NativeCollection GetCollection(object linkId, object sort1 = null, object sort2 = null, object sort3 = null,
            object sort4 = null, object sort5 = null, object sort6 = null, object sort7 = null) =>
            GetCollection2(linkId, sort1, sort2, sort3, sort4, sort5, sort6, sort7);

        /// <summary>The description (metaclass object) of the object's class.</summary>
        public NativeObject GetClassObject() => Root.GetClassDescription(Data?.Class);

        public NativeObject GetTypeObject() => GetClassObject();

        /// <summary>
        /// The object as its physical type (an object of the stand-in has one class): itself, or with a
        /// metaclass, itself when it is of that class and no object otherwise.
        /// </summary>
        public NativeObject GetType(object metaclassId = null) =>
            metaclassId == null || Ids.Same(Data?.Class, metaclassId) ? this : new NativeObject(Root, null);

        public void Delete(string options = null)
        {
            if (Data == null)
                return;
            foreach (var other in Root.Objects)
                foreach (var ids in other.Links.Values)
                    ids.RemoveAll(id => id == Data.Id);
            Root.Objects.Remove(Data);
            Data.Deleted = true;
        }

        /// <summary>Takes the object out of the collection it was read from.</summary>
        public void Remove() => Source?.Remove(this);

        /// <summary>Calls a method of the object by its method id, that is by the method's name.</summary>
        public object CallFunction(object methodId, object argument1 = null, object argument2 = null, object argument3 = null,
            object argument4 = null, object argument5 = null, object argument6 = null) =>
            Dispatch(Ids.Name(methodId), DispatchKind.Method, new[] { argument1, argument2, argument3, argument4, argument5, argument6 }
                .Select(a => a ?? System.Reflection.Missing.Value).ToArray());

        public void CallMethod(object methodId, object argument1 = null, object argument2 = null, object argument3 = null,
            object argument4 = null, object argument5 = null, object argument6 = null) =>
            CallFunction(methodId, argument1, argument2, argument3, argument4, argument5, argument6);
    }

    /// <summary>The root of a repository: its objects, selections, descriptions, context objects and transaction.</summary>
    public class NativeRoot : NativeObject
    {
        internal readonly RepositoryStore Store;
        internal readonly RepositoryData Repository;
        readonly Dictionary<string, object> context = new Dictionary<string, object>(StringComparer.Ordinal);
        internal readonly NativeDebug Debug = new NativeDebug();
        int privileges;
        bool closed;
        string openToken;
        object modifier;

        internal NativeRoot(RepositoryStore store, RepositoryData repository)
            : base(null, new StoredObject { Id = repository.Id, Properties = { ["~210000000900[Name]"] = repository.Name } })
        {
            Store = store;
            Repository = repository;
            context["#Window"] = new NativeProgress();
            modifier = store.Environment.CurrentUser;
        }

        internal List<StoredObject> Objects => Repository.Objects;

        public NativeObject GetObjectFromID(object id) =>
            new NativeObject(this, Objects.FirstOrDefault(o => Ids.Key(o.Id) == Ids.Key(id)));

        /// <summary>An object by its path; the stand-in's paths are absolute ids.</summary>
        public NativeObject GetObjectFromPath(object path) => GetObjectFromID(path);

        /// <summary>
        /// A selection query: "Select Class [Where Property = "value"]" (Like compares with * as wildcard),
        /// the class and property by absolute id, [Name] or name. An empty query gives an empty selection.
        /// </summary>
        public NativeCollection GetSelection(string query, object sort1 = null, object sort2 = null, object sort3 = null,
            object sort4 = null, object sort5 = null, object sort6 = null)
        {
            var selection = new NativeCollection(this, new List<string>(), null, null);
            if (string.IsNullOrWhiteSpace(query))
                return selection;
            var match = Query.Match(query);
            if (!match.Success)
                throw new ArgumentException("Invalid query: " + query);
            var classRef = Unbracket(match.Groups["class"].Value);
            var found = Objects.Where(o => Ids.Same(o.Class, classRef));
            if (match.Groups["property"].Success)
            {
                var property = Unbracket(match.Groups["property"].Value);
                var value = match.Groups["value"].Value;
                Func<string, bool> test = match.Groups["op"].Value == "="
                    ? (Func<string, bool>)(v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase))
                    : new Regex("^" + Regex.Escape(value).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase).IsMatch;
                found = found.Where(o => test(new NativeObject(this, o).Value(property) ?? ""));
            }
            selection.Members.AddRange(found.Select(o => o.Id));
            return selection.Sorted(sort1, sort2, sort3, sort4, sort5, sort6);
        }

        static readonly Regex Query = new Regex(
            @"^\s*select\s+(?<class>\[[^\]]+\]|~.{12}(\[[^\]]*\])?|\w+)(\s+where\s+(?<property>\[[^\]]+\]|~.{12}(\[[^\]]*\])?|\w+)\s*(?<op>=|like)\s*""(?<value>[^""]*)"")?\s*$",
            RegexOptions.IgnoreCase);

        internal static string Unbracket(string reference) => reference.StartsWith("[") ? reference.Substring(1, reference.Length - 2) : reference;

        /// <summary>On the root, a metaclass id gives all objects of that class; a link, the root's own collection.</summary>
        public override NativeCollection GetCollection2(object linkId, object sort1 = null, object sort2 = null, object sort3 = null,
            object sort4 = null, object sort5 = null, object sort6 = null, object sort7 = null)
        {
            var metaclass = Store.Metamodel.Classes.FirstOrDefault(c => Ids.Same(c.Id, linkId));
            if (metaclass == null)
                return base.GetCollection2(linkId, sort1, sort2, sort3, sort4, sort5, sort6, sort7);
            var ids = Objects.Where(o => Ids.Same(o.Class, metaclass.Id)).Select(o => o.Id).ToList();
            return new NativeCollection(this, ids, null, metaclass.Id).Sorted(sort1, sort2, sort3, sort4, sort5, sort6);
        }

        public NativeObject GetClassDescription(object classId) => Describe(Store.Metamodel.Classes, classId);

        public NativeObject GetCollectionDescription(object linkId) => Describe(Store.Metamodel.Links, linkId);

        internal NativeObject PropertyDescription(object propertyId) => Describe(Store.Metamodel.Properties, propertyId);

        NativeObject Describe(List<MetaItem> items, object id)
        {
            var item = items.FirstOrDefault(i => Ids.Same(i.Id, id));
            return new NativeObject(this, item == null ? null
                : new StoredObject { Id = item.Id, Properties = { ["~210000000900[Name]"] = item.Name } });
        }

        public object get_ContextObject(string name) => context.TryGetValue(name, out var value) ? value : null;

        public void set_ContextObject(string name, object value) => context[name] = value;

        public void NorvedexCommit() => Store.Save();

        public void NorvedexRollback() => Store.Reload();

        /// <summary>The undo collection of a series of updates (Start, Stop, Abort).</summary>
        public NativeUndo CreateUndoCollection() => new NativeUndo(this);

        /// <summary>Enters a privileged (updating) context; LeavePrivilege leaves it.</summary>
        public object EnterPrivilege(string description) => ++privileges;

        public object TryPrivilege(string description) => EnterPrivilege(description);

        public void LeavePrivilege() => privileges = Math.Max(0, privileges - 1);

        public void Print(object value) => Console.WriteLine(value);

        public int GetExecutionStatus => 0;

        public void SetOpenToken(string token) => openToken = token;

        public object GetUpdator() => modifier;

        public object Modifier
        {
            get => modifier;
            set => modifier = value;
        }

        public NativeEnvironment CurrentEnvironment => new NativeEnvironment(this);

        public int BaseCanClose() => closed ? 1 : 0;

        public void BaseClose() => closed = true;

        /// <summary>The root of the system repository (named SystemDb), or this root when there is none.</summary>
        public NativeRoot GetSystemRoot()
        {
            var system = Store.Repositories.FirstOrDefault(r => r.Name == "SystemDb");
            return system == null || system == Repository ? this : new NativeRoot(Store, system);
        }
    }

    /// <summary>A collection of repository objects: a link of an object, all objects of a class, or a selection.</summary>
    public class NativeCollection : Automation, IEnumerable
    {
        internal readonly NativeRoot Root;
        internal readonly List<string> Members;
        internal readonly NativeObject Owner;
        readonly string defaultClass;
        /// <summary>The collection a typed part of a collection (GetType) belongs to: what joins or leaves it does too.</summary>
        NativeCollection whole;

        internal NativeCollection(NativeRoot root, List<string> ids, NativeObject owner, string defaultClass)
        {
            Root = root;
            Members = ids;
            Owner = owner;
            this.defaultClass = defaultClass;
        }

        NativeObject At(string id) => new NativeObject(Root, Root.Objects.FirstOrDefault(o => o.Id == id), this);

        public int Count => Members.Count;

        /// <summary>An item by its 1-based position, or by its id; null when there is none.</summary>
        public NativeObject Item(object index)
        {
            if (index is int || index is short || index is long || index is double)
            {
                int position = System.Convert.ToInt32(index);
                return position >= 1 && position <= Members.Count ? At(Members[position - 1]) : null;
            }
            var id = Members.FirstOrDefault(i => Ids.Key(i) == Ids.Key(index));
            return id == null ? null : At(id);
        }

        public NativeObject Item2(object index) => Item(index);

        public IEnumerator GetEnumerator() => Members.ToList().Select(At).GetEnumerator();

        /// <summary>The items of the given class (or whose name matches a filter "Class" or "[Class]").</summary>
        public NativeCollection GetType(object filter)
        {
            var reference = NativeRoot.Unbracket(filter?.ToString() ?? "");
            var ids = Members.Where(id => Ids.Same(At(id).Data?.Class, reference)).ToList();
            return new NativeCollection(Root, ids, Owner, reference) { whole = this };
        }

        void Join(string id)
        {
            if (!Members.Contains(id))
                Members.Add(id);
            whole?.Join(id);
        }

        public NativeCollection GetType2(object typeId) => GetType(typeId);

        /// <summary>Adds an existing object, by id or by its field (its name), to the collection.</summary>
        public NativeObject Add2(object objectId, object propertyId = null)
        {
            var item = Root.GetObjectFromID(objectId);
            if (item.Data == null)
                item = new NativeObject(Root, Root.Objects.FirstOrDefault(o => new NativeObject(Root, o).NorvedexField() == objectId?.ToString()));
            if (item.Data == null)
                throw new ArgumentException(objectId + " is not an object of the repository.");
            Join(item.Data.Id);
            item.Source = this;
            return item;
        }

        public NativeObject Add(object objectId, object propertyId = null) => Add2(objectId, propertyId);

        /// <summary>
        /// Creates an object of the collection's class, given its id ("~" and its key) or its name, with
        /// (property, value) pairs, and adds it.
        /// </summary>
        public NativeObject Create2(object idOrName = null, object property1 = null, object value1 = null, object property2 = null,
            object value2 = null, object parameter6 = null)
        {
            var metaclass = Root.Store.Metamodel.Classes.FirstOrDefault(c => Ids.Same(c.Id, defaultClass))
                ?? throw new ArgumentException(defaultClass + " is not a class of the metamodel.");
            var given = idOrName?.ToString() ?? "";
            var data = new StoredObject { Id = given.StartsWith("~") ? Ids.Key(given) : Ids.Generate(), Class = metaclass.Id };
            if (given != "" && !given.StartsWith("~"))
                data.Properties["~210000000900[Name]"] = given;
            Root.Objects.Add(data);
            Join(data.Id);
            var created = At(data.Id);
            if (property1 != null)
                created.SetProp(property1, value1, "ASCII");
            if (property2 != null)
                created.SetProp(property2, value2, "ASCII");
            return created;
        }

        public NativeObject Create(object idOrName = null, object property1 = null, object value1 = null, object property2 = null,
            object value2 = null, object parameter6 = null) => Create2(idOrName, property1, value1, property2, value2, parameter6);

        /// <summary>Calls a function of the collection by its method id, that is by the function's name.</summary>
        public object CallFunction(object methodId, object argument1 = null, object argument2 = null, object argument3 = null,
            object argument4 = null, object argument5 = null, object argument6 = null) =>
            Dispatch(Ids.Name(methodId), DispatchKind.Method, new[] { argument1, argument2, argument3, argument4, argument5, argument6 }
                .Select(a => a ?? System.Reflection.Missing.Value).ToArray());

        /// <summary>The wizard that creates an object of the collection's class.</summary>
        public NativeWizard InstanceCreator() => NativeWizard.For(this);

        /// <summary>Inserts an object, or every object of a collection.</summary>
        public void Insert(object toInsert)
        {
            var added = toInsert is NativeCollection collection ? collection.Members.ToList() : new List<string> { ((NativeObject)toInsert).Data.Id };
            Members.AddRange(added.Where(id => !Members.Contains(id)));
        }

        /// <summary>Removes an object (or an id) from the collection.</summary>
        public void Remove(object item)
        {
            var key = Ids.Key(item is NativeObject o ? o.Data?.Id : item);
            Members.RemoveAll(id => Ids.Key(id) == key);
            whole?.Remove(item);
        }

        /// <summary>Sorts by (direction, property) pairs: direction 1 ascending, -1 descending.</summary>
        internal NativeCollection Sorted(params object[] criteria)
        {
            IOrderedEnumerable<string> sorted = null;
            for (int i = 0; i + 1 < criteria.Length; i += 2)
            {
                var property = criteria[i + 1];
                if (property == null || property is System.Reflection.Missing || property.ToString() == "")
                    break;
                Func<string, string> key = id => At(id).Value(property) ?? "";
                bool descending = System.Convert.ToInt32(criteria[i]) < 0;
                sorted = sorted == null
                    ? (descending ? Members.OrderByDescending(key, StringComparer.OrdinalIgnoreCase) : Members.OrderBy(key, StringComparer.OrdinalIgnoreCase))
                    : (descending ? sorted.ThenByDescending(key, StringComparer.OrdinalIgnoreCase) : sorted.ThenBy(key, StringComparer.OrdinalIgnoreCase));
            }
            if (sorted == null)
                return this;
            return new NativeCollection(Root, sorted.ToList(), Owner, defaultClass);
        }
    }

    /// <summary>A property of an object as an attribute: its value in a format, its description and its owner.</summary>
    public class NativeAttribute : Automation
    {
        readonly NativeObject owner;
        readonly object propertyId;

        internal NativeAttribute(NativeObject owner, object propertyId)
        {
            this.owner = owner;
            this.propertyId = propertyId;
        }

        public object Value(object format = null) => owner.GetProp(propertyId, format as string);

        public void set_Value(object value) => owner.SetProp(propertyId, value, "ASCII");

        public void set_Value(object format, object value) => owner.SetProp(propertyId, value, format as string ?? "ASCII");

        public object TextType(object format = null) => "ASCII";

        public object DescriptionObject => owner.Root.PropertyDescription(propertyId);

        public object SourceObject => owner;

        public NativeAttribute Translate(object language) => this;

        public string GetFormated(object format, object fieldProcessor = null, object options = null) => owner.GetFormated(propertyId);

        /// <summary>An empty text when the value can be set; the reason otherwise.</summary>
        public string TestValue(object value, object format = null) =>
            owner.Exists == 1 ? "" : "The object does not exist.";

        public int Status() => 0;

        public object GetAttributeValue(object value = null) => Value(value);
    }
}
