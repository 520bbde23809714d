/*
 * Plain carrier of a server name, event name and event data.
 */
namespace Norvedex.Bridge.Models
{
	public class JalririoMessage
	{
		public string ServerName { get; set; }
		public string EventName { get; set; }
		public string EventData { get; set; }
	}
}
