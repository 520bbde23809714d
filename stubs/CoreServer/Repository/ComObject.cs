// Stand-in for the COM runtime's view of the core product's automation objects: what a macro holds for
// one of them. Like a COM object it can be cast to any interop interface (QueryInterface), and a call
// through such an interface reaches the object by the member's name (IDispatch), so the object needs
// no managed interface of its own. Calls on the object's own members (C# dynamic, reflection) pass
// through as they are. Repository objects going out are wrapped, and coming back are unwrapped.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace CoreServer.RepositoryObjects
{
    public class ComObject : RealProxy, IRemotingTypeInfo
    {
        readonly Automation target;

        ComObject(Automation target) : base(target.GetType())
        {
            this.target = target;
        }

        /// <summary>A repository object as a macro receives it; other values are returned as they are.</summary>
        public static object Wrap(object value)
        {
            if (value is Automation automation && !RemotingServices.IsTransparentProxy(value))
                return new ComObject(automation).GetTransparentProxy();
            if (value is IEnumerator enumerator && !(value is Automation))
                return new Enumerator(enumerator);
            return value;
        }

        /// <summary>The repository object behind a value a macro passes back.</summary>
        public static object Unwrap(object value)
        {
            if (value != null && RemotingServices.IsTransparentProxy(value) && RemotingServices.GetRealProxy(value) is ComObject com)
                return com.target;
            return value;
        }

        public string TypeName
        {
            get => target.GetType().FullName;
            set { }
        }

        /// <summary>
        /// Any interop interface is answered, as QueryInterface on an automation object, its members found by
        /// name when called; the framework's own interfaces (IDisposable, IConvertible...) only if the object has them.
        /// </summary>
        public bool CanCastTo(Type fromType, object o) =>
            fromType.IsInterface && !(fromType.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            try
            {
                var args = call.Args.Select(Unwrap).ToArray();
                object result;
                if (method.DeclaringType.IsInterface && !method.DeclaringType.IsInstanceOfType(target))
                {
                    result = target.Dispatch(DispatchName(method, out var kind), kind, args);
                    result = Automation.Convert(Wrap(result), method.ReturnType == typeof(void) ? typeof(object) : method.ReturnType);
                }
                else
                {
                    result = Wrap(method.Invoke(target, args));
                }
                return new ReturnMessage(method.ReturnType == typeof(void) ? null : result, args.Select(Wrap).ToArray(), args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        /// <summary>
        /// The name an interop member is dispatched under: get_X and set_X are the property X (an
        /// indexer's name is its IndexerName), and a member's name otherwise.
        /// </summary>
        static string DispatchName(MethodInfo method, out DispatchKind kind)
        {
            kind = DispatchKind.Method;
            if (method.Name.StartsWith("get_", StringComparison.Ordinal))
            {
                kind = DispatchKind.Get;
                return method.Name.Substring(4);
            }
            if (method.Name.StartsWith("set_", StringComparison.Ordinal))
            {
                kind = DispatchKind.Put;
                return method.Name.Substring(4);
            }
            return method.Name;
        }

        /// <summary>An enumerator of repository objects (IEnumVARIANT) handing out each as a macro receives it.</summary>
        class Enumerator : IEnumerator
        {
            readonly IEnumerator inner;

            public Enumerator(IEnumerator inner)
            {
                this.inner = inner;
            }

            public object Current => Wrap(inner.Current);

            public bool MoveNext() => inner.MoveNext();

            public void Reset() => inner.Reset();
        }
    }
}
