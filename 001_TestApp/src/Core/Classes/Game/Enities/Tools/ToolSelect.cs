/*
 * Editor tool entity that shows the "editor/tool_select" texture on a static box body and reports
 * "Select" as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolSelect : BasicEntity
	{
		public ToolSelect()
			: base()
		{
			texture = GameRoot.textures["editor/tool_select"];
		}

		public override string getName()
		{
			return "Select";
		}
	}
}
