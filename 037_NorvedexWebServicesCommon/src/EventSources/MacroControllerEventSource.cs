using System;
using System.Diagnostics.Tracing;
using System.Threading;

namespace Norvedex.WebServices.Common.EventSources
{
    /// <summary>
    /// Telemetry for a controller executing a macro.
    /// </summary>
    [EventSource(Name = "MacroControllerEventSource")]
    public class MacroControllerEventSource : EventSource
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static readonly Lazy<MacroControllerEventSource> Log = new Lazy<MacroControllerEventSource>(() => new MacroControllerEventSource());

        /// <summary>
        /// Message placeholders index WriteEvent arguments: {0} class, {1} thread id, {2} token.
        /// </summary>
        [Event(1, Message = "Jalririo session is opened (token: {2}).", Level = EventLevel.Informational)]
        public void SessionOpened(string classType, string jalririoSessionToken)
        {
            // The IsEnabled check avoids boxing arguments when no listener is attached.
            if (IsEnabled())
                WriteEvent(1, classType, Thread.CurrentThread.ManagedThreadId, jalririoSessionToken);
        }

        /// <summary>
        /// Here {3} is the connection ID because isError sits at {2}.
        /// </summary>
        [Event(2, Message = "JobResult sent to client: {3}.", Level = EventLevel.Informational)]
        public void ClientsNotified(string classType, bool isError, string connectionId)
        {
            if (IsEnabled())
                WriteEvent(2, classType, Thread.CurrentThread.ManagedThreadId, isError, connectionId);
        }

        /// <summary>
        /// Event IDs must stay unique and match the WriteEvent calls.
        /// </summary>
        [Event(3, Message = "Jalririo session is closed (token: {2}).", Level = EventLevel.Informational)]
        public void SessionClosed(string classType, string jalririoSessionToken)
        {
            if (IsEnabled())
                WriteEvent(3, classType, Thread.CurrentThread.ManagedThreadId, jalririoSessionToken);
        }
    }
}
