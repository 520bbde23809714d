/*
 * Class with no members, so its instances carry no data.
 */
namespace Norvedex.Bridge.Models
{
	public class JalririoSession
	{
	}
}
