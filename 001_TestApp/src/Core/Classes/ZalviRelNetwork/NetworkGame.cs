/*
 * Plain data holder for a game's code, name and play count.
 */
namespace Core.Classes.ZalviRelNetwork
{
	public class NetworkGame
	{
		public string code;
		public string name;
		public int plays;
	}
}
