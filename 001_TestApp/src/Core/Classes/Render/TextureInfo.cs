/*
 * Plain record for one texture: names, a rectangle, a pack number and its instance.
 */
using Core;

namespace Core.Classes.Render
{
	public class TextureInfo
	{
		public string file_crc;
		public string name;
		public string alpha;
		public int x;
		public int y;
		public int width;
		public int height;
		public int pack;
		public TextureInstance TextureInstance;
	}
}
