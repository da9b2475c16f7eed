/*
 * Per-pack data; it holds only whether the pack is compressed.
 */
namespace Core.Classes.Render
{
	public class PackInfo
	{
		public bool compressed;
	}
}
