// Stand-in for the SignalR 2 server (Microsoft.AspNet.SignalR.Core): Hub and Hub<T> with their caller
// context and clients (Clients.Client(id) of a typed hub is a proxy of T; of an untyped hub or a hub
// context, a dynamic object), GlobalHost and HubName. A call a hub makes to a client is queued on that
// client's connection, from which the HTTP transport (Transport.cs) hands it out when polled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class HubNameAttribute : Attribute
    {
        public HubNameAttribute(string hubName)
        {
            HubName = hubName;
        }

        public string HubName { get; }
    }

    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }

    public interface IHubConnectionContext<T>
    {
        T Client(string connectionId);
    }

    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
    }

    /// <summary>The clients of a hub: one a connection, each a proxy queuing the calls made to it.</summary>
    internal class HubConnectionContext<T> : IHubCallerConnectionContext<T>
    {
        private readonly string _hubName;

        public HubConnectionContext(string hubName)
        {
            _hubName = hubName;
        }

        public T Client(string connectionId)
        {
            var connection = Connections.Find(connectionId);
            if (typeof(T) == typeof(object))
            {
                return (T)(object)new DynamicClient(_hubName, connection);
            }
            return (T)new TypedClient(typeof(T), _hubName, connection).GetTransparentProxy();
        }
    }

    internal class DynamicClient : DynamicObject
    {
        private readonly string _hubName;
        private readonly Connection _connection;

        public DynamicClient(string hubName, Connection connection)
        {
            _hubName = hubName;
            _connection = connection;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            _connection?.Send(_hubName, binder.Name, args);
            result = null;
            return true;
        }
    }

    internal class TypedClient : RealProxy
    {
        private readonly string _hubName;
        private readonly Connection _connection;

        public TypedClient(Type clientType, string hubName, Connection connection)
            : base(clientType)
        {
            _hubName = hubName;
            _connection = connection;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            _connection?.Send(_hubName, call.MethodName, call.Args);
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>A client's connection: the hub calls made to it, until polled.</summary>
    internal class Connection
    {
        private readonly ConcurrentQueue<JObject> _messages = new ConcurrentQueue<JObject>();
        private int _cursor;

        public Connection(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public void Send(string hubName, string method, object[] args)
        {
            _messages.Enqueue(new JObject { ["H"] = hubName, ["M"] = method, ["A"] = JArray.FromObject(args ?? new object[0]) });
        }

        /// <summary>The calls queued since the last poll, with a cursor counting the polls.</summary>
        public JObject Poll()
        {
            var messages = new JArray();
            while (_messages.TryDequeue(out JObject message)) messages.Add(message);
            return new JObject { ["C"] = (++_cursor).ToString(), ["M"] = messages };
        }
    }

    internal static class Connections
    {
        private static readonly ConcurrentDictionary<string, Connection> All = new ConcurrentDictionary<string, Connection>();

        public static Connection Open()
        {
            var connection = new Connection(Guid.NewGuid().ToString());
            All[connection.Id] = connection;
            return connection;
        }

        public static Connection Find(string connectionId) =>
            connectionId != null && All.TryGetValue(connectionId, out Connection connection) ? connection : null;

        public static bool Close(string connectionId) => connectionId != null && All.TryRemove(connectionId, out _);
    }
}

namespace Microsoft.AspNet.SignalR
{
    using Microsoft.AspNet.SignalR.Hubs;

    public abstract class Hub : IHub
    {
        public IHubCallerConnectionContext<dynamic> Clients { get; set; }

        public HubCallerContext Context { get; set; }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public abstract class Hub<T> : Hub where T : class
    {
        public new IHubCallerConnectionContext<T> Clients { get; set; }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public class HostConfiguration
    {
        /// <summary>The largest message a client may send over a web socket (null: no limit); this transport has no web sockets.</summary>
        public int? MaxIncomingWebSocketMessageSize { get; set; } = 64 * 1024;
    }

    public static class GlobalHost
    {
        public static HostConfiguration Configuration { get; } = new HostConfiguration();
    }
}
