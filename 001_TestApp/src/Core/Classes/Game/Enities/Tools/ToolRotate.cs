/*
 * Editor tool entity that shows the "editor/tool_rotate" texture on a static box body and reports
 * "Rotate" as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolRotate : BasicEntity
	{
		public ToolRotate()
			: base()
		{
			texture = GameRoot.textures["editor/tool_rotate"];
		}

		public override string getName()
		{
			return "Rotate";
		}
	}
}
