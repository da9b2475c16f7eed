/*
 * Plays the intro comic. A full-screen black outline fades in, and its callback starts panel 1,
 * hides the background's bottom objects by scaling them to zero, and collapses the outline.
 * nextPanel chains itself: each panel fades and slides up 150 px, then slides off and fades while
 * the next panel starts. Reaching panel 5 ends the comic. A skip button is shown on panels 1–3.
 * unloadComic is guarded by a flag and switches to MainGameScreen, after a 2 s pause and fade
 * unless the comic was skipped. Back jumps to level select.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Core.Classes.Game.Overlays;
using Core.Classes.Render.Assets;
using TestApp.Classes.Game.Assets;
using TestApp.Classes.Languages;
using System.Collections.Generic;
using Core.Classes.Render.Assets.Transitions;
using Core.Classes.Game;
using Core.Classes.Platform;
using Core.Classes.Render;

namespace TestApp.Classes.Game.Overlays {
    public class ComicOverlay : Overlay {

        private Asset comic_panel, outline;
        private AssetGroupButton skip_comic;
        private bool unloading_comic;

        public override void init()
        {
            base.init();
            back_order = 1;
            should_hide_top_left = true;

            // The outline texture is stretched to the screen size and tinted black to act as a
            // full-screen cover.
            outline = new Asset() { asset = "outline", Scale = new Vector2(GameRoot.width, GameRoot.height), Color = Color.Black };
            outline.start_transition = new FadeTransition() { duration = 500, callback = delegate {
                nextPanel(1);
                scaleBackground(0);
                outline.Scale = Vector2.Zero;
            }};

            AddAsset(outline);

            MainGame.hideAd();

        }

        private void scaleBackground(int size)
        {
            BackgroundScreen bg = (BackgroundScreen)getOverlay(typeof(BackgroundScreen));
            foreach (GameRenderObject obj in bg.bottom_render_objects)
                obj.Scale = new Vector2(size, size);
        }

        private void nextPanel(int panel)
        {
            if (panel == 1)
                GameBase.PlayMusic("intro", false);

            if (panel == 4 && skip_comic != null) {
                skip_comic.end_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.OUT };
                RemoveAsset(skip_comic);
            }

            if (panel >= 5) {
                unloadComic(false);
                return;
            }

            // Art 480 px wide is scaled to the screen width, so a 960 px screen gives scale 2. The
            // panel starts at y = panel × 150 and slides to (panel − 1) × 150.
            comic_panel = new Asset() { asset = "comic" + panel, start_transition = new FadeTransition() { duration = 4800, pause = 500 }, Position = new Vector2(0, panel * 150), Scale = new Vector2(GameRoot.width / 480f, GameRoot.width / 480f) };
            AddAsset(comic_panel);

            AddTransition(new SlideTransition() { asset=comic_panel, duration = 4800, pause = 500, destination = new Vector2(0, (panel - 1) * 150), callback=delegate {

                // The exit destination is −200 + (panel − 1) × 150, plus 150 on panel 4. Panel 2
                // ends at −50 and panel 4 at 400, with a shorter 2000 ms move.
                AddTransition(new SlideTransition() { asset=comic_panel, duration=panel == 4 ? 2000 : 4300, pause = 0, destination = new Vector2(0, -200 + ((panel-1) * 150) + (panel == 4 ? 150 : 0))}, false);
                AddTransition(new FadeTransition() { asset=comic_panel,duration=panel == 4 ? 2000 : 5400, pause = 0, reverse = true }, false);


                // The next panel starts as soon as this one finishes arriving, so neighbouring
                // panels overlap on screen.
                nextPanel(panel + 1);
            }}, false);


            if (panel < 4) {
                RemoveAsset(skip_comic);
                // Only the first button slides in, so later panels replace it without the
                // animation replaying.
                bool first = skip_comic == null;
                skip_comic = new AssetGroupButton() { Position = new Vector2(GameRoot.width - 60, GameRoot.height - 110), Align = Asset.RenderAlign.RIGHT, click_callback = delegate {
                    unloadComic(true);
                }, tooltip_text = Strings.Current.next};

                if (first)
                    skip_comic.start_transition = new SlideTransition() { duration = 500, direction = SlideTransition.Direction.OUT };

                skip_comic.AddAssets(
                            new Asset() { asset = "ui/button_small" },
                            new Asset() { asset = "ui/skip_small", Position = new Vector2(25,25) }
                            );

                AddAsset(skip_comic);
            }
        }

        private void unloadComic(bool skip)
        {
            // The flag stops a skip click and the natural end from unloading twice.
            if (unloading_comic)
                return;

            unloading_comic = true;

            if (skip) {
                // Queued transitions are dropped so their callbacks cannot chain to further panels
                // after the skip.
                transitions.Clear();
                foreach (var asset in assets) {
                    asset.end_transition = new FadeTransition() { duration = 0 };
                    asset.Remove();
                }
            }
            // The outline is restored to cover the screen during the switch, and the background is
            // shown again.
            outline.Scale = new Vector2(GameRoot.width, GameRoot.height);
            scaleBackground(1);
            if (!skip)
                AddTransition(new FadeTransition() { asset=outline, duration = 500, pause = 2000, reverse = true,  callback = delegate {
                    setOverlay(typeof(MainGameScreen), true);
                }});
            else
                setOverlay(typeof(MainGameScreen), true);
        }

        public override void update()
        {
            base.update();
            if (closing)
                return;
            // Back clears everything immediately, and the flag is reset so this runs only once.
            if (back) {
                transitions.Clear();
                foreach (var asset in assets) {
                    asset.end_transition = new FadeTransition() { duration = 100 };
                    asset.Remove();
                }

                setOverlay(Config.LevelSelectMenuType, true);
                back = false;
            }
        }

        public override void unloading() {
            // The background is restored here too, since the overlay may close mid-comic.
            scaleBackground(1);
            GameBase.PlayMusic("main", true);
            base.unloading();
        }
    }
}
