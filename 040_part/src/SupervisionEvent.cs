/*
 * Holds one supervision record and fills in its missing measurements from the current process, the
 * machine's memory counters, the application's disk and a shared CPU measurer. A static
 * constructor creates the counters once, only when the UsePerformanceCounters setting parses as
 * true. CompleteEventAsync checks each counter for null before use. Values the caller has already
 * set are kept, and the event type decides which groups of values are gathered. The creation time
 * is captured so that completion can report how long the event lasted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using Norvedex.Trace.Dtpx;

/// <summary>
/// Class that contain supervision event information
/// </summary>
public class SupervisionEvent
{
    /// <summary>
    /// Shared by all instances; each stays null when counters are disabled or their creation
    /// throws. Because the measurer is built first, a failure there leaves all four null, while a
    /// failure on a later counter keeps those already made.
    /// </summary>
    private static CpuLoadMeasurer _cpuMeasurer;
    private static PerformanceCounter _ramCounter;
    private static PerformanceCounter _commitLimitCounter;
    private static PerformanceCounter _commitBytesCounter;
    /// <summary>
    /// Static flags, so each kind of failure is traced once per application domain rather than on
    /// every event.
    /// </summary>
    private static bool hasTracedCurrentProcessException = false;
    private static bool hasTracedDriveException = false;
    /// <summary>
    /// Captured at construction; for Action and Snapshot events, Duration is the time from here to
    /// completion.
    /// </summary>
    private readonly DateTime _creationTime = DateTime.Now;

    static SupervisionEvent()
    {
        // A missing or unparsable value counts as false.
        if (!bool.TryParse(WebConfigurationManager.AppSettings["UsePerformanceCounters"], out bool bUsePerformanceCounters))
        {
            bUsePerformanceCounters = false;
        }

        if (bUsePerformanceCounters)
        {
            try
            {
                _cpuMeasurer = new CpuLoadMeasurer();
                _ramCounter = new PerformanceCounter("Memory", "Available MBytes");
                _commitLimitCounter = new PerformanceCounter("Memory", "Commit Limit");
                _commitBytesCounter = new PerformanceCounter("Memory", "Committed Bytes");
            }
            catch (Exception ex)
            {
                DtpxTrace.WriteVerbose($"Cannot access Performance Counters. Exception={ex.Message}");
            }
        }
        else
        {
            DtpxTrace.WriteVerbose("Performance counters disabled for supervision events. Consider adding a UsePerformanceCounters key with a true value in Web.Config");
        }
    }

    public DateTime? Time { get; set; }
    public string ServerName { get; set; }
    public string Name { get; set; }
    public SupervisionEventType Type { get; set; }
    public TimeSpan? Duration { get; set; }
    public int? ErrorCount { get; set; }
    public int? HandleCount { get; set; }
    public long? ProcessVirtualMemory { get; set; }
    public long? ProcessPhysicalMemory { get; set; }
    public float? ServerFreeVirtualMemory { get; set; }
    public float? ServerFreePhysicalMemory { get; set; }
    public float? CpuLoad { get; set; }
    public long? ServerFreeDiskSpace { get; set; }
    public int? ProcessId { get; set; }
    public string Data { get; set; }

    public SupervisionEvent(string name, SupervisionEventType type)
    {
        Name = name;
        Type = type;
    }

    /// <summary>
    /// Complete the supervision event if its type requires it
    /// </summary>
    public async Task CompleteEventAsync()
    {
        // Each ?? keeps a value the caller already set, so callers can pre-fill fields before
        // completion.
        Time = Time ?? DateTime.Now;
        ServerName = ServerName ?? Environment.MachineName;

        // Time and ServerName are set before this block, so a failure here does not lose them.
        // ProcessId is assigned before the type-specific reads, so it can be present even if they
        // fail.
        try
        {
            // get the current process
            var process = Process.GetCurrentProcess();
            ProcessId = ProcessId ?? process.Id;

            if (Type == SupervisionEventType.Action ||
                Type == SupervisionEventType.Snapshot ||
                Type == SupervisionEventType.Error)
            {
                // Process memory is reported in whole megabytes, truncated by integer division;
                // 1572864 bytes gives 1.
                HandleCount = HandleCount ?? process.HandleCount;
                ProcessVirtualMemory = ProcessVirtualMemory ?? BytesToMegabytes(process.VirtualMemorySize64);
                ProcessPhysicalMemory = ProcessPhysicalMemory ?? BytesToMegabytes(process.WorkingSet64);
            }
        }
        catch (Exception exp)
        {
            if (!hasTracedCurrentProcessException)
            {
                DtpxTrace.WriteVerbose($"Cannot access CurrentProcess information. Exception={exp.Message}");
            }
            hasTracedCurrentProcessException = true; // don't trace anymore in case of error :'(
        }

        if (Type == SupervisionEventType.Snapshot ||
            Type == SupervisionEventType.Error)
        {
            // The counter already reports megabytes, so the value is not converted; it stays null
            // when the counters are off.
            ServerFreePhysicalMemory = ServerFreePhysicalMemory ?? _ramCounter?.NextValue();

            // Free virtual memory is the commit limit minus committed bytes; 17179869184 minus
            // 8589934592 bytes gives 8192 MB. The float overload keeps any fraction.
            if (!ServerFreeVirtualMemory.HasValue && _commitLimitCounter != null && _commitBytesCounter != null)
            {
                float commitLimit = _commitLimitCounter.NextValue();
                float usedCommitBytes = _commitBytesCounter.NextValue();
                ServerFreeVirtualMemory = BytesToMegabytes(commitLimit - usedCommitBytes);
            }

            if (ServerFreeDiskSpace == null)
            {
                try
                {
                    // Reads free space on the drive that holds the application root. Without a
                    // current HTTP context, or with an inaccessible path, the exception is caught
                    // and the field stays null.
                    var drive = new DriveInfo(Path.GetPathRoot(HttpContext.Current.Server.MapPath("~")));
                    ServerFreeDiskSpace = BytesToMegabytes(drive.AvailableFreeSpace);
                }
                catch (Exception exp)
                {
                    if (!hasTracedDriveException)
                    {
                        DtpxTrace.WriteVerbose($"Cannot access path or drive information. Exception={exp.Message}");
                    }
                    hasTracedDriveException = true; // don't trace anymore in case of error :'(
                }
            }
        }

        // Duration and error count are filled only for Action and Snapshot, so Error events leave
        // them null unless the caller set them.
        if (Type == SupervisionEventType.Action || Type == SupervisionEventType.Snapshot)
        {
            ErrorCount = ErrorCount ?? GetErrorCount();
            Duration = Duration ?? DateTime.Now - _creationTime;
        }

        // CPU load is measured for every type whenever the measurer exists. It comes last, so all
        // other fields are set before the await.
        if (_cpuMeasurer != null)
        {
            CpuLoad = CpuLoad ?? await _cpuMeasurer.MeasureAsync().ConfigureAwait(false);
        }
    }

    private int GetErrorCount()
    {
        // Warnings are counted together with critical and error entries, using the trace helper's
        // totals.
        return
            DtpxTrace.GetTraceCount(TraceEventType.Critical) +
            DtpxTrace.GetTraceCount(TraceEventType.Error) +
            DtpxTrace.GetTraceCount(TraceEventType.Warning);
    }

    /// <summary>
    /// Converts bytes to megabytes
    /// </summary>
    private static long BytesToMegabytes(long bytes)
    {
        return bytes / 1024 / 1024;
    }

    private static float BytesToMegabytes(float bytes)
    {
        return bytes / 1024 / 1024;
    }
}
