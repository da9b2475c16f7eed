/*
 * Base for modal popups. It draws a full-screen dark fade behind its content and closes itself
 * when a back press is flagged. Closing removes every asset through its end transition and marks
 * the overlay for deactivation. Overlay.update then finishes the switch once all transitions have
 * drained. CloseCallback fires as soon as closing starts, not when the fade ends.
 */
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Microsoft.Xna.Framework;
namespace Core.Classes.Game.Overlays
{
    public class BasicPopup : Overlay
    {
        public delegate void BasicCallback();
        public delegate void IntCallback(int value);
        public BasicPopup.BasicCallback CloseCallback;
        public BasicPopup()
        {
            // Popups draw at index 100, one below the ad overlay.
            this.index = 100;
            this.back_order = 4;
        }
        public override void init()
        {
            base.init();
            // The "outline" asset is scaled to the screen size in pixels and tinted to a dark,
            // mostly opaque overlay.
            this.AddAsset(new Asset
            {
                asset = "outline",
                tag = "simple_popup",
                Color = new Color(0, 0, 0, 210),
                start_transition = new FadeTransition
                {
                    duration = 500
                },
                end_transition = new FadeTransition
                {
                    duration = 500
                },
                Scale = new Vector2(GameRoot.width, GameRoot.height)
            });
        }
        /// <summary>
        /// Repeated calls, or calls on an inactive popup, are ignored. Setting closing with
        /// deactivation makes Overlay.update call changeOverlay once every end transition has
        /// finished, which deactivates this popup's type.
        /// </summary>
        public void closePopup()
        {
            if (!this.active || this.closing)
            {
                return;
            }
            this.closing = true;
            this.closing_deactive_current = true;
            this.RemoveAssets(this.assets);
            if (this.CloseCallback != null)
                this.CloseCallback();
        }
        public override void update()
        {
            base.update();
            if (this.closing)
            {
                return;
            }
            // back is only acted on while not already closing, so a held back press cannot start a
            // second close.
            if (this.back)
            {
                this.closePopup();
            }
        }
    }
}
