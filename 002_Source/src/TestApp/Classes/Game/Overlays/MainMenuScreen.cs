/*
 * Builds the main menu overlay and keeps it in step with platform state. init lays out the logo, a
 * centered play button sized to its localized label, and a bottom row of editor, share and options
 * buttons. It also adds a VIP badge, a Meat asset and, when no upgrade is owned, a VIP purchase
 * button, each with matching start and end transitions. update runs after base.update, does
 * nothing once closing, and otherwise reveals the badge and drops the purchase button when the
 * upgrade appears. It also turns the back flag into an Android home-screen intent. The two fields
 * carry assets made in init over to update.
 */
using System;
using Core.Classes.Render;
using Core.Classes.Render.Assets;
using Microsoft.Xna.Framework;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Platform;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using TestApp.Classes.Languages;
using TestApp.Classes.Game.Assets;
using Android.Content;

namespace TestApp.Classes.Game.Overlays
{
    public class MainMenuScreen : Overlay
    {
        /// <summary>
        /// Kept so update can recolor the badge once the upgrade is owned, without searching the
        /// asset list.
        /// </summary>
        private Asset VipAsset;
        /// <summary>
        /// Null whenever no purchase button is on screen; update relies on that null to remove the
        /// button at most once.
        /// </summary>
        private Asset VipButton;
        public MainMenuScreen()
            : base()
        {

        }

        /// <summary>
        /// Assigns VipAsset unconditionally, and update dereferences it whenever HasVIPUpgrade is
        /// true.
        /// </summary>
        public override void init()
        {
            base.init();

            back_order = 1;
            
            // Registers the font only if it is missing, so a repeated init reuses the cached
            // instance instead of replacing it.
            if (!GameRoot.fonts.ContainsKey("play_font")) GameRoot.fonts["play_font"] = new Font("play_font");

            String font = "play_font";
            
            // Only the five listed codes switch to MainGame.Font; every other language, for
            // example "EN", keeps "play_font".
            switch (Strings.Language)
            {
                case "KR":
                case "JA":
                case "AR":
                case "RU":
                case "ZH":
                    font = MainGame.Font;
                    break;
            }

            Point CenterPoint = new Point(GameRoot.width / 2, GameRoot.height / 2);

            // This one measurement drives both the background width and the text offset, so both
            // must use this same upper-cased string and font.
            Vector2 measure = RenderHelper.MeasureString(Strings.Current.play.ToUpper(), GameRoot.fonts[font]);

            this.AddAsset(new Asset()
            {
                asset = "logo",
                Position = new Vector2(GameRoot.width / 2, 100f),
                Align = Asset.RenderAlign.TopCenter,
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 }
            });

            // The play button's top edge sits 106 px above the vertical center of the screen.
            this.AddAsset(new AssetGroupButton()
            {
                Align = Asset.RenderAlign.TopCenter,
                Position = new Vector2(GameRoot.width / 2, CenterPoint.Y - 106),
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 },
                click_callback = delegate()
                {
                    this.setOverlay(typeof(NewPackScreen), true);
                }
            }.AddAssets(new Asset[]{
                new ThreeSliceAsset() { 
                    // The slice is the label width plus 50, leaving 25 px on each side. The text
                    // is placed at 80 minus half the width, so it centers on the same x of 80. A
                    // 120 px label gives size 170 and a text x of 20.
                    asset = "pack_bg",  
                    control_size = 19, 
                    size = (int)measure.X + 50,
                    Align= Asset.RenderAlign.TopCenter,
                    Position = new Vector2(80f, 130f)
                },
                new Asset() { asset = "play_button" },
		new FontAsset() { 
                    asset = font, 
                    text = Strings.Current.play.ToUpper() ,
                    Position = new Vector2(80f - (measure.X / 2), 157f)
                }
	    }));

            // Editor button, 150 px left of center on the row at height minus 220, which it shares
            // with the share and options buttons; it slides in and out to the left.
            this.AddAsset(new AssetGroupButton()
            {
                Align = Asset.RenderAlign.TopCenter,
                Position = new Vector2(GameRoot.width / 2 - 150, GameRoot.height - 220),
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Left },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Left },
                click_callback = delegate()
                {
                    this.setOverlay(typeof(EditScreen), true);
                },
                tooltip_text = Strings.Current.level_editor
            }.AddAssets(new Asset[]{
                new Asset() { asset = "ui/button_medium" },
                new Asset() { asset = "ui/button_editor_medium", Position = new Vector2(21, 27) }
	        }));
            
            // Share button, mirrored 150 px right of center and sliding to the right.
            this.AddAsset(new AssetGroupButton()
            {
                Align = Asset.RenderAlign.TopCenter,
                Position = new Vector2(GameRoot.width / 2 + 150, GameRoot.height - 220),
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Right },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Right },
                tooltip_text = Strings.Current.share,
                click_callback = delegate()
                {
                    // A new popup is built on every click. Its group is placed so its top sits one
                    // about_bg texture height above the screen middle, so that texture must be
                    // loaded by click time.
                    SharePopup overlay = new SharePopup();

                    overlay.asset = new AssetGroup()
                    {
                        Align = Asset.RenderAlign.TopCenter,
                        Position = new Vector2(GameRoot.width / 2, GameRoot.height/2 - GameRoot.textures["about_bg"].Height)
                    }.AddAssets(new Asset[]{
                        new Asset() { asset = "about_bg" },
                        new Asset() { asset = "about_logo", Position = new Vector2(15f,88f) },
                        new Asset() { asset = "about_creds", Position = new Vector2(20f,23f) },
                        new ButtonItemAsset() { asset = "ui/share_facebook", Position = new Vector2(188f,86f), 
                            index = 99,
                            click_callback = delegate()
                            {
                                // The achievement is skipped when there is no network object, but
                                // the page is opened either way.
                                if (MainGame.network != null) MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                                PlatformFunctions.OpenWebsite("http://www.facebook.com/pages/Example-Studio/100000000000000");
                            } 
                        },
                        new ButtonItemAsset() { asset = "ui/share_twitter", Position = new Vector2(254f,86f), 
                            index = 99,
                            click_callback = delegate()
                            {
                                // Same pattern as the other share button: optional achievement,
                                // then the page opens regardless.
                                if (MainGame.network != null) MainGame.network.unlockAchievement("hpg_ms2_cry_everytim");
                                PlatformFunctions.OpenWebsite("https://mobile.twitter.com/ExampleStudio");
                            } 
                        }
                    });

                    // Shown through MainGame.activateOverlay with a ready instance, whereas the
                    // other buttons call setOverlay with a screen type.
                    MainGame.activateOverlay(overlay);
                }
            }.AddAssets(new Asset[]{
                new Asset() { asset = "ui/button_medium" },
                new Asset() { asset = "ui/button_share_medium", Position = new Vector2(17, 25) }
	        }));

            // Options button, centered on the bottom row and sliding downward.
            this.AddAsset(new AssetGroupButton()
            {
                Align = Asset.RenderAlign.TopCenter,
                Position = new Vector2(GameRoot.width / 2, GameRoot.height - 220),
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Down },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Down },
                click_callback = delegate()
                {
                    this.setOverlay(typeof(OptionsMenuScreen), true);
                },
                tooltip_text = Strings.Current.options
            }.AddAssets(new Asset[]{
                new Asset() { asset = "ui/button_medium" },
                new Asset() { asset = "ui/button_settings_medium", Position = new Vector2(23, 26) }
	        }));

            this.VipAsset = new Asset()
            {
                asset = "vip",
                Position = new Vector2(GameRoot.width / 2 + 110, 234),
                start_transition = new FadeTransition() { duration = 500 },
                end_transition = new FadeTransition() { duration = 500 },
            };

            // The badge is fully transparent when the upgrade is not owned or NoVIPUpgrade is set.
            // It is still added so update can later make it visible just by changing its color.
            if (!PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade) VipAsset.Color = new Color(0,0,0,0);

            this.AddAsset(VipAsset);

            // Placed 150 px right of center at y 220 and slides upward.
            this.AddAsset(new Meat()
            {
                Position = new Vector2(GameRoot.width / 2 + 150, 220),
                start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Up },
                end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.Up },
            });

            VipButton = new VIPButtonAsset()
            {
                Position = new Vector2(GameRoot.width - 92, 12)
            };

            // The purchase button is added only when neither HasVIPUpgrade nor NoVIPUpgrade holds;
            // otherwise the field is cleared so update has nothing to remove.
            if (PlatformFunctions.HasVIPUpgrade || PlatformFunctions.NoVIPUpgrade) VipButton = null;
            else this.AddAsset(VipButton);
        }

        public override void update()
        {
            base.update();

            // Returning here while closing means back presses and upgrade changes are ignored
            // during the exit transition.
            if (closing) return;

            // This is not latched, so the unlock call repeats on every update while NOADS is set
            // and a network object exists.
            if (Config.NOADS && MainGame.network != null)
            {
                MainGame.network.unlockAchievement(Config.VIPUnlockAchievement);
            }

            // Unlike init, this check ignores NoVIPUpgrade. Owning the upgrade therefore always
            // ends with an opaque white badge.
            if (PlatformFunctions.HasVIPUpgrade)
            {
                VipAsset.Color = new Color(255, 255, 255, 255);

                // The null check together with the reset makes the removal happen only on the
                // first update after the upgrade appears.
                if (VipButton != null){
                    this.RemoveAsset(VipButton);
                    VipButton = null;
                }
            }

            if (back)
            {
                // The flag is cleared before the intent is sent, so one back press starts exactly
                // one activity.
                back = false;

                // An ACTION_MAIN intent in the HOME category brings up the device home screen,
                // putting this app in the background rather than closing it.
                Intent startMain = new Intent(Intent.ActionMain);
                startMain.AddCategory(Intent.CategoryHome);
                startMain.SetFlags(ActivityFlags.NewTask);
                Core.Classes.Platform.AndroidBase.AndroidWindow.context.StartActivity(startMain);
            }
        }
    }
}
