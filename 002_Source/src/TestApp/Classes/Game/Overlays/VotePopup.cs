/*
 * Builds a rating popup on top of BasicPopup: a background group that slides in and out from the
 * top, a message line, a rate button, a close button and, while the purchase is still offered, a
 * VIP upgrade button. init assembles everything once. update keeps checking the VIP flags so the
 * VIP button disappears as soon as either flag turns true while the popup is open.
 */
using Core.Classes.Render.Assets;
using Core.Classes.Platform;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Render.Assets.Transitions;

using TestApp.Classes.Languages;

using Microsoft.Xna.Framework;

using TestApp;
using RenderAlign = Core.Classes.Render.Assets.Asset.RenderAlign;

namespace TestApp.Classes.Game.Overlays {
    class VotePopup : BasicPopup {
        AssetGroupButton VipButton;
        public override void init() {
            base.init();

            AssetGroup _popup_bg = new AssetGroup() {
                Align = RenderAlign.Center,
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Top2Bottom },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Top2Bottom },
                Position = new Vector2(GameRoot.width / 2, GameRoot.height / 2 - GameRoot.textures["rate_background"].Height / 2)
                
            };
            _popup_bg.AddAssets(new Core.Classes.Render.Assets.Asset[]{
                new Asset(){ asset = "rate_background" },
            });
            this.AddAsset(_popup_bg);

            // English gets a fixed sentence; any other language joins the localized share and Like
            // strings with a slash.
            if(Strings.Language == "EN")
                _popup_bg.AddAsset(new FontAsset() { asset = MainGame.Font, Align = RenderAlign.Center, Position = new Vector2(213, 180 + 65), text ="Let us know what you think!" });
            else
                 _popup_bg.AddAsset(new FontAsset() { asset = MainGame.Font, Align = RenderAlign.Center, Position = new Vector2(213, 180 + 65), text = Strings.Current.share + "/" +Strings.Current.Like });
            _popup_bg.AddAsset(new ButtonItemAsset(){
                asset = "rate_button",
                index = 99,
                Position = new Vector2(75, 180 + 91),
                    click_callback = delegate(){
                        // Unlocks the achievement before opening the review screen, then closes
                        // the popup.
                        MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                        PlatformFunctions.ShowReviews();
                        this.closePopup();
                    }
            });
            // Added to the popup rather than the group and placed in screen coordinates at the
            // background's top-right corner: 10 pixels in from the right edge and raised by half
            // its own height above the top edge, so it straddles the border.
            ButtonItemAsset closebutton = new ButtonItemAsset() { asset = "network/close", 
                Align=RenderAlign.Center,index=99,Position = new Vector2(GameRoot.width / 2 + _popup_bg.Rectangle.Width/2-10, GameRoot.height / 2 -_popup_bg.Rectangle.Height/2-GameRoot.textures["network/close"].Height/2),
                start_transition = new FadeTransition() { duration = 100 },
                end_transition = new FadeTransition() { duration = 100},
                click_callback = delegate(){ 
                    this.closePopup();
                } 
            };
            this.AddAsset(closebutton);

            // The button is always built and then dropped when the upgrade is already owned or not
            // offered; a null VipButton tells update that there is nothing to remove.
            VipButton = new VIPButtonAsset()
            {
                Position = new Vector2(GameRoot.width / 2, GameRoot.height - 200),
                start_transition = null,
                end_transition = null,
                index = 99
            };
            if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
            {
                VipButton = null;
            }
            else
            {
                this.AddAsset(VipButton);
            }
            // Routes BasicPopup's close request through the same closePopup used by both buttons.
            this.CloseCallback = this.closePopup;
        }
        public override void update()
        {
            if ( PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade)
            {
                // Clearing the field after removal means RemoveAsset is called only once.
                if (VipButton != null)
                {
                    this.RemoveAsset(VipButton);
                    VipButton=null;
                }
            }
            base.update();
        }
    }
}
