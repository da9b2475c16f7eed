/*
 * Editor tool entity that shows the "editor/tool_resize" texture on a static box body and reports
 * "Resize" as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolResize : BasicEntity
	{
		public ToolResize()
			: base()
		{
			texture = GameRoot.textures["editor/tool_resize"];
		}

		public override string getName()
		{
			return "Resize";
		}
	}
}
