/*
 * Holds a single public int field, points, with no behaviour.
 */
namespace Core.Classes.ZalviRelNetwork
{
	public class NetworkUser
	{
		public int points;
	}
}
