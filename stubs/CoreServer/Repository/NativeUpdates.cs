// Stand-in for the core product's update tools as macros see them through the macro API (035): the undo
// collection of a series of updates, and the wizard that creates an object of a collection's class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Newtonsoft.Json;

namespace CoreServer.RepositoryObjects
{
    /// <summary>A series of updates: Start keeps the repository's objects as they are, Abort puts them back, Stop ends the series.</summary>
    public class NativeUndo : Automation
    {
        readonly NativeRoot root;
        string kept;

        internal NativeUndo(NativeRoot root)
        {
            this.root = root;
        }

        public string Name { get; private set; }

        public void Start(string name)
        {
            Name = name;
            kept = JsonConvert.SerializeObject(root.Objects);
        }

        public void Stop() => kept = null;

        public void Abort()
        {
            if (kept == null)
                return;
            var objects = JsonConvert.DeserializeObject<List<StoredObject>>(kept);
            root.Objects.Clear();
            root.Objects.AddRange(objects);
            kept = null;
        }
    }

    /// <summary>
    /// The wizard creating an object of a collection's class. Its parameters are properties of the new
    /// object, which IDispatch names by their ids ("~key[Name]"); callers binding by reflection find each
    /// as a property of the wizard's type, so that type is built with one property a property of the
    /// metamodel.
    /// </summary>
    public class NativeWizard : Automation
    {
        NativeCollection collection;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal static NativeWizard For(NativeCollection collection)
        {
            var wizard = (NativeWizard)Activator.CreateInstance(TypeFor(collection.Root.Store.Metamodel));
            wizard.collection = collection;
            return wizard;
        }

        /// <summary>Sets a parameter of the wizard (the built type's property setters call it).</summary>
        public void Put(string propertyId, object value) => parameters[propertyId] = value;

        /// <summary>Creates the object; its id comes back as a number, as the core hands ids, written with the twelve digits of its key.</summary>
        public double Create()
        {
            var key = Ids.GenerateNumeric();
            var created = collection.Create2("~" + key);
            foreach (var parameter in parameters)
                created.SetProp(parameter.Key, parameter.Value, "ASCII");
            return double.Parse(key);
        }

        static readonly Dictionary<MetamodelData, Type> types = new Dictionary<MetamodelData, Type>();

        static Type TypeFor(MetamodelData metamodel)
        {
            lock (types)
            {
                if (types.TryGetValue(metamodel, out var built))
                    return built;
                var module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("NativeWizards" + types.Count), AssemblyBuilderAccess.Run)
                    .DefineDynamicModule("NativeWizards");
                var type = module.DefineType(typeof(NativeWizard).FullName + "Context", TypeAttributes.Public | TypeAttributes.Class, typeof(NativeWizard));
                var put = typeof(NativeWizard).GetMethod(nameof(Put));
                foreach (var id in metamodel.Properties.Select(p => p.Id).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    var setter = type.DefineMethod("set_" + id, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                        null, new[] { typeof(object) });
                    var il = setter.GetILGenerator();
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldstr, id);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Call, put);
                    il.Emit(OpCodes.Ret);
                    type.DefineProperty(id, PropertyAttributes.None, typeof(object), null).SetSetMethod(setter);
                }
                return types[metamodel] = type.CreateType();
            }
        }
    }
}
