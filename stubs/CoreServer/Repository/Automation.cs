// Stand-in for the core product's automation (IDispatch) objects: the base of every repository object
// of the core stand-in. A member is called by name, matched without case as IDispatch matches names;
// a name reads a method or a property alike, a parameterised property is a method (X or get_X, and
// set_X for its put), the default member is Item, and a member read without its arguments waits for
// them as COM's indexed properties do (d.ContextObject["#Window"]). C# dynamic calls reach Dispatch
// through the meta object below; casts to interop interfaces and reflection go through ComObject.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace CoreServer.RepositoryObjects
{
    public enum DispatchKind { Method, Get, Put }

    public abstract class Automation : MarshalByRefObject, IDynamicMetaObjectProvider
    {
        /// <summary>Calls a member by name; an empty name is the default member. A put takes the value last.</summary>
        public object Dispatch(string name, DispatchKind kind, object[] args)
        {
            if (string.IsNullOrEmpty(name))
                name = "Item";
            args = (args ?? new object[0]).Select(ComObject.Unwrap).ToArray();
            var type = GetType();
            if (kind == DispatchKind.Put)
            {
                var value = args[args.Length - 1];
                var index = Supplied(args.Take(args.Length - 1).ToArray());
                var property = type.GetProperty(name, Public | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == index.Length)
                {
                    property.SetValue(this, Convert(value, property.PropertyType), index);
                    return null;
                }
                var setter = Methods("set_" + name).FirstOrDefault(m => Fits(m, index.Length + 1));
                if (setter != null)
                    return Call(setter, index.Concat(new[] { value }).ToArray());
                throw new MissingMemberException(type.Name, name);
            }

            args = Supplied(args);
            var method = Methods(name).Concat(Methods("get_" + name)).Where(m => Fits(m, args.Length))
                .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            if (method != null)
                return Call(method, args);
            var getter = type.GetProperties(Public).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                && p.GetIndexParameters().Length == args.Length)
                ?? type.GetProperties(Public).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                && p.GetIndexParameters().Length == 0);
            if (getter != null)
            {
                var indexed = getter.GetIndexParameters();
                var result = getter.GetValue(this, indexed.Length == 0 ? null : args.Select((a, i) => Convert(a, indexed[i].ParameterType)).ToArray());
                if (indexed.Length == 0 && args.Length > 0)
                {
                    // A property read with arguments indexes the value it returns (its default member).
                    var automation = result as Automation
                        ?? throw new MissingMemberException(type.Name, name + "(" + args.Length + " arguments)");
                    return automation.Dispatch("", DispatchKind.Get, args);
                }
                return result;
            }
            if (args.Length == 0 && Methods(name).Concat(Methods("get_" + name)).Any())
                return new PendingMember(this, name);
            throw new MissingMemberException(type.Name, name);
        }

        const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance;

        IEnumerable<MethodInfo> Methods(string name) =>
            GetType().GetMethods(Public).Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
                && typeof(Automation).IsAssignableFrom(m.DeclaringType) && m.DeclaringType != typeof(Automation));

        static bool Fits(MethodInfo method, int count)
        {
            var parameters = method.GetParameters();
            return count <= parameters.Length && parameters.Skip(count).All(p => p.IsOptional);
        }

        /// <summary>Omitted arguments (Type.Missing) at the end are dropped, as COM drops omitted optional arguments.</summary>
        static object[] Supplied(object[] args)
        {
            int count = args.Length;
            while (count > 0 && args[count - 1] is Missing)
                count--;
            return args.Take(count).ToArray();
        }

        object Call(MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            var values = parameters.Select((p, i) => i < args.Length && !(args[i] is Missing)
                ? Convert(args[i], p.ParameterType)
                : p.HasDefaultValue ? p.DefaultValue : Convert(null, p.ParameterType)).ToArray();
            try
            {
                return method.Invoke(this, values);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Converts a variant argument to the parameter's type, as IDispatch coerces variants.</summary>
        internal static object Convert(object value, Type type)
        {
            if (type.IsByRef)
                type = type.GetElementType();
            if (value == null || value is Missing)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            if (type.IsEnum)
                return Enum.ToObject(type, System.Convert.ToInt32(value));
            if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime)))
                return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            return value;
        }

        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter) => new LateBound(parameter, this);

        /// <summary>Binds every C# dynamic operation on a repository object to Dispatch.</summary>
        class LateBound : DynamicMetaObject
        {
            static readonly MethodInfo DispatchMethod = typeof(Automation).GetMethod(nameof(Dispatch));

            public LateBound(Expression expression, Automation value) : base(expression, BindingRestrictions.Empty, value) { }

            DynamicMetaObject Bind(string name, DispatchKind kind, IEnumerable<DynamicMetaObject> args, Type returnType)
            {
                Expression call = Expression.Call(Expression.Convert(Expression, typeof(Automation)), DispatchMethod,
                    Expression.Constant(name), Expression.Constant(kind),
                    Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a.Expression, typeof(object)))));
                if (returnType == typeof(void))
                    call = Expression.Block(typeof(void), call);
                return new DynamicMetaObject(call, BindingRestrictions.GetTypeRestriction(Expression, LimitType));
            }

            public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args) =>
                Bind(binder.Name, DispatchKind.Method, args, binder.ReturnType);

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder) =>
                Bind(binder.Name, DispatchKind.Get, new DynamicMetaObject[0], binder.ReturnType);

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value) =>
                Bind(binder.Name, DispatchKind.Put, new[] { value }, binder.ReturnType);

            public override DynamicMetaObject BindGetIndex(GetIndexBinder binder, DynamicMetaObject[] indexes) =>
                Bind("", DispatchKind.Get, indexes, binder.ReturnType);

            public override DynamicMetaObject BindSetIndex(SetIndexBinder binder, DynamicMetaObject[] indexes, DynamicMetaObject value) =>
                Bind("", DispatchKind.Put, indexes.Concat(new[] { value }), binder.ReturnType);

            public override DynamicMetaObject BindInvoke(InvokeBinder binder, DynamicMetaObject[] args) =>
                Bind("", DispatchKind.Method, args, binder.ReturnType);

            public override DynamicMetaObject BindConvert(ConvertBinder binder)
            {
                // An interop interface is reached as a COM object's is: by casting the object.
                if (binder.Type.IsInterface)
                    return new DynamicMetaObject(Expression.Convert(Expression, binder.Type),
                        BindingRestrictions.GetTypeRestriction(Expression, LimitType));
                return base.BindConvert(binder);
            }
        }
    }

    /// <summary>A parameterised member read without its arguments: indexing or calling it supplies them.</summary>
    public class PendingMember : Automation
    {
        readonly Automation owner;
        readonly string name;

        public PendingMember(Automation owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public object Item(object argument1, object argument2 = null, object argument3 = null) =>
            owner.Dispatch(name, DispatchKind.Get, new[] { argument1, argument2 ?? Missing.Value, argument3 ?? Missing.Value });
    }
}
