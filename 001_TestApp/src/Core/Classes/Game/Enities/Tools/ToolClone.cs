/*
 * Editor tool entity that shows the "editor/tool_clone" texture on a static box body and reports
 * "Clone" as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolClone : BasicEntity
	{
		public ToolClone()
			: base()
		{
			texture = GameRoot.textures["editor/tool_clone"];
		}

		public override string getName()
		{
			return "Clone";
		}
	}
}
