/*
 * Static editor entity that differs from BasicEntity only by drawing the "editor/save" texture.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities
{
	public class SaveButton : BasicEntity
	{
		public SaveButton()
			: base()
		{
			this.texture = GameRoot.textures["editor/save"];
		}
	}
}
