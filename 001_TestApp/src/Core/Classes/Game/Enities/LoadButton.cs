/*
 * Static editor entity that differs from BasicEntity only by drawing the "editor/load" texture.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;

namespace Core.Classes.Game.Enities
{
	public class LoadButton : BasicEntity
	{
		public LoadButton()
			: base()
		{
			this.texture = GameRoot.textures["editor/load"];
		}
	}
}
