/*
 * Editor tool entity that shows the "editor/tool_delete" texture on a static box body and reports
 * "Delete" as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolDelete : BasicEntity
	{
		public ToolDelete()
			: base()
		{
			texture = GameRoot.textures["editor/tool_delete"];
		}

		public override string getName()
		{
			return "Delete";
		}
	}
}
