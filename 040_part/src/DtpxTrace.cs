using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Norvedex.Trace.Dtpx
{
    /// <summary>
    /// The site's trace: the "Dtpx" trace source (its switch and listeners come from Web.config), and
    /// the number of traces written of each level since the start.
    /// </summary>
    public class DtpxTrace
    {
        private static readonly TraceSource Source = new TraceSource("Dtpx");
        private static readonly ConcurrentDictionary<TraceEventType, int> Counts = new ConcurrentDictionary<TraceEventType, int>();

        public static void WriteVerbose(string message)
        {
            Write(TraceEventType.Verbose, 0, message);
        }

        public static void WriteError(string message)
        {
            Write(TraceEventType.Error, 0, message);
        }

        public static void WriteException(string message, Exception exception, TraceEventType eventType, int id)
        {
            Write(eventType, id, message + ": " + exception);
        }

        public static int GetTraceCount(TraceEventType eventType)
        {
            return Counts.TryGetValue(eventType, out int count) ? count : 0;
        }

        private static void Write(TraceEventType eventType, int id, string message)
        {
            Counts.AddOrUpdate(eventType, 1, (type, count) => count + 1);
            Source.TraceEvent(eventType, id, message);
        }
    }
}

namespace Dtpx
{
    /// <summary>The same trace, as the pages that import only Norvedex.Trace name it.</summary>
    public class DtpxTrace : Norvedex.Trace.Dtpx.DtpxTrace
    {
    }
}
