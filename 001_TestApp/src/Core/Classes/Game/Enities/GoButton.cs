/*
 * Static editor entity that differs from BasicEntity only by drawing the "editor/go" texture.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities
{
	public class GoButton : BasicEntity
	{
		public GoButton() : base()
		{
			this.texture = GameRoot.textures["editor/go"];
		}
	}
}
