/*
 * Editor tool entity that shows the "editor/fill" texture on a static box body and reports "Fill"
 * as its name.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities.Tools
{
	public class ToolFill : BasicEntity
	{
		public ToolFill()
			: base()
		{
			texture = GameRoot.textures["editor/fill"];
		}

		public override string getName()
		{
			return "Fill";
		}
	}
}
