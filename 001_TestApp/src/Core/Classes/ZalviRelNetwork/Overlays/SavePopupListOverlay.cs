/*
 * A BooleanPopup subclass whose init only runs the base initialization and adds no behaviour of
 * its own.
 */
using Core.Classes.Game;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Microsoft.Xna.Framework;
using Core.Classes.Logic;
using TestApp.Classes.Languages;
using Core.Classes.Game.Overlays;

namespace Core.Classes.ZalviRelNetwork.Overlays {
	class SavePopupListOverlay : BooleanPopup {
	
		public override void init ()
		{			
			base.init ();

		}
	
	}
}
