using System;
using System.Diagnostics.Tracing;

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
        /// Message placeholders index WriteEvent arguments: {0} class, {1} token.
        /// </summary>
        [Event(1, Message = "Jalririo session is opened (token: {1}).", Level = EventLevel.Informational)]
        public void SessionOpened(string classType, string jalririoSessionToken)
        {
            // The IsEnabled check avoids boxing arguments when no listener is attached.
            if (IsEnabled())
                WriteEvent(1, classType, jalririoSessionToken);
        }

        /// <summary>
        /// Here {2} is the connection ID because isError sits at {1}.
        /// </summary>
        [Event(2, Message = "JobResult sent to client: {2}.", Level = EventLevel.Informational)]
        public void ClientsNotified(string classType, bool isError, string connectionId)
        {
            if (IsEnabled())
                WriteEvent(2, classType, isError, connectionId);
        }

        /// <summary>
        /// Event IDs must stay unique and match the WriteEvent calls.
        /// </summary>
        [Event(3, Message = "Jalririo session is closed (token: {1}).", Level = EventLevel.Informational)]
        public void SessionClosed(string classType, string jalririoSessionToken)
        {
            if (IsEnabled())
                WriteEvent(3, classType, jalririoSessionToken);
        }
    }
}
