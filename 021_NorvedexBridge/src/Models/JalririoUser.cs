/*
 * User record with an id, a username, an enabled flag and a sequence of claim strings.
 */
using System.Collections.Generic;

namespace Norvedex.Bridge.Models
{
	public class JalririoUser
	{
		public string Id { get; set; }

		public bool Enabled { get; set; }
		public string Username { get; set; }
		public IEnumerable<string> Claims { get; set; }
	}
}
