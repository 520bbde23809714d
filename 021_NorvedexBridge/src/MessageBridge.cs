/*
 * Turns supervision messages into fixed-layout, tab-separated lines and sends each one through the
 * manager's SSP channel under "sprvs". Each public setter maps a message to an event with a
 * one-letter type (A event, W warning, E error, S snapshot). LogElement then stamps that event
 * with figures from the current process before formatting it. The last line sent is kept in
 * Message, so every call overwrites it for all callers of one instance.
 */
using System;
using System.Diagnostics;
using Norvedex.Bridge.Core;
using Norvedex.Bridge.Interfaces;
using Norvedex.Bridge.Models;

namespace Norvedex.Bridge
{
    public class MessageBridge : IMessageBridge
    {
        private readonly IJalririoManager _jalririoManager;
        /// <summary>
        /// Holds the most recent line built by LogElement; it is null until the first message is
        /// logged.
        /// </summary>
        public string Message { get; private set; }

        public MessageBridge() 
            : this(new JalririoManager("", ""))
        {
        }

        internal MessageBridge(IJalririoManager jalririoManager)
        {
            _jalririoManager = jalririoManager;
        }

        /// <summary>
        /// Sets the warning.
        /// </summary>
        /// <param name="jalririoEvent"></param>
        public void SetWarning(JalririoMessage jalririoEvent)
        {
            // The message's server and event names become the event's identity, and EventData is
            // copied unchanged.
            var jalririoSupervisorEvent = new JalririoSupervisorEvent(jalririoEvent.ServerName, jalririoEvent.EventName)
            {
                EventType = "W",
                EventData = jalririoEvent.EventData
            };
            
            LogElement(jalririoSupervisorEvent);
        }

        /// <summary>
        /// Sets the event.
        /// </summary>
        /// <param name="jalririoEvent"></param>
        public void SetEvent(JalririoMessage jalririoEvent)
        {
            var jalririoSupervisorEvent = new JalririoSupervisorEvent(jalririoEvent.ServerName, jalririoEvent.EventName)
            {
                EventType = "A",
                EventData = jalririoEvent.EventData
            };
            
            LogElement(jalririoSupervisorEvent);
        }

        /// <summary>
        /// Sets the monitor notification.
        /// </summary>
        /// <param name="jalririoMonitor"></param>
        public void SetMonitor(JalririoMessage jalririoMonitor)
        {
            // Snapshots carry no event data, and the event name gets Snapshot appended, so Orders
            // becomes OrdersSnapshot.
            var jalririoSupervisorEvent = new JalririoSupervisorEvent(jalririoMonitor.ServerName, jalririoMonitor.EventName + "Snapshot")
            {
                EventType = "S",
            };

            LogElement(jalririoSupervisorEvent);
        }

        /// <summary>
        /// Sets the error.
        /// </summary>
        /// <param name="jalririoError"></param>
        public void SetError(JalririoMessage jalririoError)
        {
            var jalririoSupervisorEvent = new JalririoSupervisorEvent(jalririoError.ServerName, jalririoError.EventName)
            {
                EventType = "E",
                EventData = jalririoError.EventData
            };

            LogElement(jalririoSupervisorEvent);
        }

        /// <summary>
        /// Gets the error level used for messages sent to JALRIRIO.
        /// </summary>
        /// <returns></returns>
        public JalririoErrorLevel GetErrorLevel()
        {
            // Returns Default in every case; no setting is consulted.
            return JalririoErrorLevel.Default;
        }

        /// <summary>
        /// User-mode processor time as a rounded percentage of the process's total processor time;
        /// for example, 300 ms user out of 400 ms total gives 75.
        /// </summary>
        private int GetCpuLoad()
        {
            Process cur = Process.GetCurrentProcess();
            return (int)Math.Round((cur.UserProcessorTime.TotalMilliseconds / cur.TotalProcessorTime.TotalMilliseconds * 100.0), 0);
        }
        /// <summary>
        /// LogElement
        /// </summary>
        /// <param name="jalririoSupervisorEvent"></param>
        private void LogElement(JalririoSupervisorEvent jalririoSupervisorEvent)
        {
            // Each branch fills the process handle count, private memory and CPU load; errors and
            // snapshots also add managed heap size and a disk-space marker of -1. ProcessId is set
            // to the process id, a dash and the local time.
            switch (jalririoSupervisorEvent.EventType)
            {
                case "A":
                case "W":
                    // Process.GetCurrentProcess() is called for each figure, so each value is read
                    // from a fresh process snapshot.
                    jalririoSupervisorEvent.ProcessHandleCount = Process.GetCurrentProcess().HandleCount;
                    jalririoSupervisorEvent.ProcessVirtualMemory = Process.GetCurrentProcess().PrivateMemorySize64;
                    // The physical-memory field receives the same private-memory byte count as the
                    // virtual one.
                    jalririoSupervisorEvent.ProcessPhysicalMemory = jalririoSupervisorEvent.ProcessVirtualMemory;
                    jalririoSupervisorEvent.CpuLoad = GetCpuLoad();
                    
                    jalririoSupervisorEvent.ProcessId = Process.GetCurrentProcess().Id +" - " +  DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                    break;

                case "E":
                    jalririoSupervisorEvent.ProcessHandleCount = Process.GetCurrentProcess().HandleCount;
                    jalririoSupervisorEvent.ProcessVirtualMemory = Process.GetCurrentProcess().PrivateMemorySize64;
                    jalririoSupervisorEvent.ProcessPhysicalMemory = jalririoSupervisorEvent.ProcessVirtualMemory;
                    // GC.GetTotalMemory(false) reports the bytes currently thought allocated on
                    // the managed heap without forcing a collection; the same number fills both
                    // server memory fields.
                    jalririoSupervisorEvent.ServerVirtualFreeMemory = GC.GetTotalMemory(false);
                    jalririoSupervisorEvent.ServerPhysicalFreeMemory = jalririoSupervisorEvent.ServerVirtualFreeMemory;
                    jalririoSupervisorEvent.CpuLoad = GetCpuLoad();
                    jalririoSupervisorEvent.ServerFreeDiskSpace = -1;
                    
                    jalririoSupervisorEvent.ProcessId = Process.GetCurrentProcess().Id + " - " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"); 
                    break;

                case "S":
                    // Snapshots reset the event time to 0 before formatting.
                    jalririoSupervisorEvent.EventTime = 0;

                    jalririoSupervisorEvent.ProcessHandleCount = Process.GetCurrentProcess().HandleCount;
                    jalririoSupervisorEvent.ProcessVirtualMemory = Process.GetCurrentProcess().PrivateMemorySize64;
                    jalririoSupervisorEvent.ProcessPhysicalMemory = jalririoSupervisorEvent.ProcessVirtualMemory;
                    jalririoSupervisorEvent.ServerVirtualFreeMemory = GC.GetTotalMemory(false);
                    jalririoSupervisorEvent.ServerPhysicalFreeMemory = jalririoSupervisorEvent.ServerVirtualFreeMemory;
                    jalririoSupervisorEvent.CpuLoad = GetCpuLoad();
                    jalririoSupervisorEvent.ServerFreeDiskSpace = -1;
                     
                    jalririoSupervisorEvent.ProcessId = Process.GetCurrentProcess().Id + " - " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                    break;

                default:
                    jalririoSupervisorEvent.ProcessHandleCount = Process.GetCurrentProcess().HandleCount;
                    jalririoSupervisorEvent.ProcessVirtualMemory = Process.GetCurrentProcess().PrivateMemorySize64;
                    jalririoSupervisorEvent.ProcessPhysicalMemory = jalririoSupervisorEvent.ProcessVirtualMemory;
                    jalririoSupervisorEvent.CpuLoad = GetCpuLoad();
                     
                    jalririoSupervisorEvent.ProcessId = Process.GetCurrentProcess().Id + " - " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                    // An unrecognized type is still logged, with a note naming it appended to the
                    // event data.
                    jalririoSupervisorEvent.EventData = jalririoSupervisorEvent.EventData + " - Event type not supported (" + jalririoSupervisorEvent.EventType + "). Supported event types are (A, W, E, S)";
                    break;
            }
            // Fields are joined in a fixed order, and the runs of tabs place each value in its
            // column of the receiving layout, so changing any count shifts every later field. The
            // time is formatted as HH:mm:ss, and the literal F sits between ProcessId and the
            // event type.
            Message = string.Format("{0:HH:mm:ss}\t", jalririoSupervisorEvent.Time) + jalririoSupervisorEvent.ServerName + "\t\t" + jalririoSupervisorEvent.EventName + "\t" + string.Format("{0}\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t", jalririoSupervisorEvent.EventTime) + string.Format("{0}\t\t\t\t\t\t\t\t", jalririoSupervisorEvent.ErrorCounter) + string.Format("{0}\t", jalririoSupervisorEvent.ProcessHandleCount) + string.Format("{0}\t", jalririoSupervisorEvent.ProcessVirtualMemory) + string.Format("{0}\t\t", jalririoSupervisorEvent.ProcessPhysicalMemory) + string.Format("{0}\t", jalririoSupervisorEvent.ServerVirtualFreeMemory) + string.Format("{0}\t", jalririoSupervisorEvent.ServerPhysicalFreeMemory) + string.Format("{0}\t", jalririoSupervisorEvent.CpuLoad) + string.Format("{0}\t", jalririoSupervisorEvent.ServerFreeDiskSpace) + jalririoSupervisorEvent.ProcessId + "\tF\t" + jalririoSupervisorEvent.EventType + "\t\t" + jalririoSupervisorEvent.EventData + "\t\t";
            // The line goes out as the third argument with an empty second argument, and no reply
            // is read.
            _jalririoManager.CallSsp("sprvs", string.Empty, Message);
        }
    }
}
