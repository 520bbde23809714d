// Stand-in for IdentityServer3's events (IdentityServer3.Core.Events): what the framework hands the
// event service registered in the factory.
using System;

namespace IdentityServer3.Core.Events
{
    public enum EventTypes
    {
        Success = 1,
        Failure = 2,
        Information = 3,
        Error = 4
    }

    public class Event<T>
    {
        public Event(string category, string name, EventTypes type, int id, T details = default(T), string message = null)
        {
            Category = category;
            Name = name;
            EventType = type;
            Id = id;
            Details = details;
            Message = message;
            // The time is stamped here, when the event is made; IdentityServer3 keeps it in a
            // Context that it fills in when the event is raised.
            TimeStamp = DateTimeOffset.UtcNow;
        }

        public string Category { get; set; }

        public string Name { get; set; }

        public EventTypes EventType { get; set; }

        public int Id { get; set; }

        public string Message { get; set; }

        public T Details { get; set; }

        public DateTimeOffset TimeStamp { get; set; }
    }
}
