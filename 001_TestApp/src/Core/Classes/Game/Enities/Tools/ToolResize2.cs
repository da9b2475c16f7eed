/*
 * Editor tool entity with the "editor/tool_resize2" texture; it reports the same name, "Resize",
 * as ToolResize.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolResize2 : BasicEntity
	{
		public ToolResize2() : base()
		{
			texture = GameRoot.textures["editor/tool_resize2"];
		}

		public override string getName()
		{
			return "Resize";
		}
	}
}
