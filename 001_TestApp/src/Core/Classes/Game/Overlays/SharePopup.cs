/*
 * Shows a popup around an asset that the caller supplies, with a close button near the asset's
 * top-right edge. Both parts fade in and out over 500 ms. Clicking the button and the popup's
 * close callback both go to closePopup.
 */
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Platform;

namespace Core.Classes.Game.Overlays
{
    public class SharePopup : BasicPopup
    {
        public Asset asset;

        /// <summary>
        /// The asset field must be assigned before init runs, because init sets its transitions and
        /// reads its Rectangle to place the close button.
        /// </summary>
        public override void init()
        {
            base.init();
            asset.start_transition = new FadeTransition() { duration = 500 };
            asset.end_transition = new FadeTransition() { duration = 500 };
            AddAsset(asset);
            // The button's x is the screen centre plus half the asset width, so a 400-wide asset
            // on an 800-wide screen gives x = 600. Its y is the centre minus the asset height
            // minus half the close texture height.
            AddAsset(new ButtonItemAsset()
            {
                asset = "network/close",
                Align = Asset.RenderAlign.Center,
                index = 99,
                Position = new Microsoft.Xna.Framework.Vector2(GameRoot.width / 2 + asset.Rectangle.Width / 2,
                    GameRoot.height / 2 - asset.Rectangle.Height -  GameRoot.textures["network/close"].Height / 2),
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 },
                click_callback = delegate()
                {
                    closePopup();
                }
            }); ;
            CloseCallback = new BasicPopup.BasicCallback(closePopup);
        }
    }
}
