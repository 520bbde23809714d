/*
 * Server monitoring record that combines event fields with process and host metrics. Validation
 * limits EventName to 100 characters, EventType to 1, EventData to 1024, and CpuLoad to the range
 * 0 to 100.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Norvedex.Bridge.Models
{
	public class JalririoSupervisorEvent
	{
		public DateTime Time { get; set; }
		public string ServerName { get; set; }

		[StringLength(100)]
		public string EventName { get; set; }

		[StringLength(1)]
		public string EventType { get; set; }

		public int EventTime { get; set; }
		public int ErrorCounter { get; set; }
		public int ProcessHandleCount { get; set; }
		public long ProcessVirtualMemory { get; set; }
		public long ProcessPhysicalMemory { get; set; }
		public float ServerVirtualFreeMemory { get; set; }
		public float ServerPhysicalFreeMemory { get; set; }

		[Range(0, 100)]
		public int CpuLoad { get; set; }

		public int ServerFreeDiskSpace { get; set; }
		public string ProcessId { get; set; }

		[StringLength(1024)]
		public string EventData { get; set; }

		/// <summary>
		/// Time is stamped with local time, not UTC, and all metrics stay zero until they are set.
		/// </summary>
		public JalririoSupervisorEvent(string serverName, string eventName)
		{
			Time = DateTime.Now;
			ServerName = serverName;
			EventName = eventName;
		}
	}
}
