/*
 * Builds the settings overlay and runs its two volume sliders, one for music and one for sound
 * effects. init lays out the title, labels, back button and, for each slider, a centered
 * background bar, a green left-aligned fill bar and a draggable knob, then places each knob from
 * the value saved in storage. update drags the held knob while the mouse is down and, on mouse up,
 * stores both values. updateVolume is the shared step that turns a knob position into a fraction,
 * applies it to the game and resizes the matching fill bar.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Classes.Game;
using Box2D.XNA;
using Core.Classes.Render;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using TestApp.Classes.Languages;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using System.Globalization;
namespace TestApp.Classes.Game.Overlays
{
    public class OptionsMenuScreen : Overlay
    {
        Point volume_none_rect;
        Point volume_low_rect;
        Point volume_mid_rect;
        Point volume_high_rect;
        Point volume_none_rect2;
        Point volume_low_rect2;
        Point volume_mid_rect2;
        Point volume_high_rect2;
        Vector2 button_back_to_menu;

        Asset music_volume_slider;
        Asset sound_volume_slider;

        /// <summary>
        /// The knob being dragged, or null when none is held; set on mouse down and cleared on
        /// mouse up.
        /// </summary>
        Asset down_slider;
        ThreeSliceAsset scale_bar;
        ThreeSliceAsset music_volume_slider_scale_bar;
        ThreeSliceAsset sound_volume_slider_scale_bar;
        /// <summary>
        /// Starts as the width given to the ThreeSliceAssets and is replaced in init by the
        /// rendered bar width, which all later slider math uses.
        /// </summary>
        int bar_size = 300;
        public override void init()
        {
            base.init();

            back_order = 1;
            Asset menu_title = new Asset();
            menu_title.asset = "settings";
            menu_title.Position = new Vector2(GameRoot.width / 2, 80);
            menu_title.Align = Asset.RenderAlign.center;
            menu_title.start_transition = new FadeTransition() { duration = 500 };
            menu_title.end_transition = new FadeTransition() { duration = 500 };
            AddAsset(menu_title);
            FontAsset music_title = new FontAsset();
            music_title.asset = MainGame.Font;
            music_title.Position = new Vector2(GameRoot.width / 2, 260);
            music_title.Align = Asset.RenderAlign.center;
            music_title.text = Strings.Current.music_volume;
            AddAsset(music_title);
            FontAsset sound_title = new FontAsset();
            sound_title.asset = MainGame.Font;
            sound_title.Position = new Vector2(GameRoot.width / 2, 410);
            sound_title.Align = Asset.RenderAlign.center;
            sound_title.text = Strings.Current.sound_volume;
            AddAsset(sound_title);
            button_back_to_menu = new Vector2(40, GameRoot.height - 145);

            Asset back_button = new AssetGroupButton()
            {
                Align = Asset.RenderAlign.center,
                Position = new Vector2(GameRoot.width / 2 - 150, GameRoot.height - 250),
                start_transition = new SlideTransition() { direction = SlideTransition.Direction.Up, duration = 500 },
                end_transition = new SlideTransition() { direction = SlideTransition.Direction.Up, duration = 500 },
                click_callback = () =>
                {
                    setOverlay(typeof(MainMenuScreen), true);
                },
                tooltip_text = Strings.Current.back
            }.AddAssets(new Asset[] { new Asset(){ 
                                                    asset = "ui/button_small"
                                                  },
                                        new Asset(){ 
                                                    asset = "ui/button_back_small",
                                                    Position = new Vector2(19,27)
                                                  }
            });
            AddAsset(back_button);

            scale_bar = new ThreeSliceAsset();
            scale_bar.asset = "ui/scale_bar";
            scale_bar.Position = new Vector2(GameRoot.width / 2, 300);
            scale_bar.control_size = 10;
            scale_bar.size = bar_size;
            scale_bar.Align = Asset.RenderAlign.center;
            AddAsset(scale_bar);

            music_volume_slider_scale_bar = new ThreeSliceAsset();
            music_volume_slider_scale_bar.asset = "ui/scale_bar";
            // Shifting left by half the background's rendered width lines the left-aligned fill
            // bar up with the left edge of the centered background.
            music_volume_slider_scale_bar.Position = new Vector2(GameRoot.width / 2 - (int)(scale_bar.render_object.Width / GameRoot.scale / 2), 300);
            music_volume_slider_scale_bar.control_size = 10;
            music_volume_slider_scale_bar.size = bar_size;
            music_volume_slider_scale_bar.Align = Asset.RenderAlign.left;
            AddAsset(music_volume_slider_scale_bar);

            music_volume_slider = new Asset();
            music_volume_slider.asset = "ui/scale_current";
            music_volume_slider.Position = new Vector2(GameRoot.width / 2 - 150, 292);
            AddAsset(music_volume_slider);

            // scale_bar is reused for the sound background, so after init it refers to that bar.
            scale_bar = new ThreeSliceAsset();
            scale_bar.asset = "ui/scale_bar";
            scale_bar.Position = new Vector2(GameRoot.width / 2, 450);
            scale_bar.control_size = 10;
            scale_bar.size = bar_size;
            scale_bar.Align = Asset.RenderAlign.center;
            AddAsset(scale_bar);
            sound_volume_slider_scale_bar = new ThreeSliceAsset();
            sound_volume_slider_scale_bar.asset = "ui/scale_bar";
            sound_volume_slider_scale_bar.Position = new Vector2(GameRoot.width / 2 - (int)(scale_bar.render_object.Width / GameRoot.scale / 2), 450);
            sound_volume_slider_scale_bar.control_size = 10;
            sound_volume_slider_scale_bar.size = bar_size;
            sound_volume_slider_scale_bar.Align = Asset.RenderAlign.left;
            AddAsset(sound_volume_slider_scale_bar);
            sound_volume_slider = new Asset();
            sound_volume_slider.asset = "ui/scale_current";
            sound_volume_slider.Position = new Vector2(GameRoot.width / 2 - 150, 442);
            AddAsset(sound_volume_slider);

            music_volume_slider_scale_bar.render_object.Color = new Color(0, 255, 0);
            sound_volume_slider_scale_bar.render_object.Color = new Color(0, 255, 0);

            // From here bar_size is the sound background's width in layout units; both backgrounds
            // get the same size, so it serves both sliders.
            bar_size = (int)(scale_bar.render_object.Width / GameRoot.scale);
            // The knob's travel is the bar width minus its own width; with a 300-wide bar and a
            // 20-wide knob, a stored 0.5 puts the knob 140 past the left end.
            float size = bar_size - music_volume_slider.render_object.Width / GameRoot.scale;
            // Values are read with the invariant culture, matching how update writes them; a
            // missing key gives a volume of 1.
            float sound_v = float.Parse(MainGame.storage.get("sound_volume", "1"), CultureInfo.InvariantCulture);
            float music_v = float.Parse(MainGame.storage.get("volume", "1"), CultureInfo.InvariantCulture);
            sound_volume_slider.render_object.Position = new Vector2(GameRoot.width / 2 - bar_size / 2 + sound_v * size, sound_volume_slider.render_object.Position.Y);
            music_volume_slider.render_object.Position = new Vector2(GameRoot.width / 2 - bar_size / 2 + music_v * size, music_volume_slider.render_object.Position.Y);
            // Running updateVolume here applies the stored values and sizes the fill bars before
            // any drag happens.
            updateVolume(music_volume_slider);
            updateVolume(sound_volume_slider);
        }
        void setSoundVolume(float volume) {
            GameBase.sound_volume_multiplier = volume;
        }
        void setMusicVolume(float volume) {
            GameBase.volume_multiplier = volume;
            PlatformFunctions.UpdateMusicVolume();
        }
        public override void update()
        {
            base.update();
            // Once the overlay is closing no input is handled.
            if (closing)
                return;
            // A back request leads to the main menu, the same as the back button.
            if (back)
            {
                back = false;
                setOverlay(typeof(MainMenuScreen), true);
                return;
            }

            Helper.OnMouseUp((in_range) =>
            {
                if (down_slider != null) {
                    // A knob left at the muted position stays red; any other knob goes from gray
                    // back to white.
                    down_slider.render_object.Color = down_slider.render_object.Color != Color.Red ? Color.White : Color.Red;
                    down_slider = null;
                    // Both volumes are written on every release as invariant-culture text, so init
                    // can parse them under any locale.
                    MainGame.storage.set("sound_volume", GameBase.sound_volume_multiplier.ToString(CultureInfo.InvariantCulture)); 
                    MainGame.storage.set("volume", GameBase.volume_multiplier.ToString(CultureInfo.InvariantCulture));
                }
            });
            Helper.OnMouseDown((in_range) =>
            {
                // A new grab needs the cursor over the bar or up to 30 units past either end, and
                // within 30 of a knob's vertical center; if both knobs matched, the sound knob
                // wins because it is checked last. While a knob is held this test is skipped, so
                // the knob keeps following the cursor's x.
                if (GameBase.mouse_state.X > GameRoot.width / 2 - bar_size / 2 - 30 && GameBase.mouse_state.X < GameRoot.width / 2 + bar_size / 2 + 30 && down_slider == null) {
                    if (Math.Abs(music_volume_slider.render_object.Position.Y + music_volume_slider.render_object.Height / 2 - GameBase.mouse_state.Y) < 30) {
                        down_slider = music_volume_slider;
                    }
                    if (Math.Abs(sound_volume_slider.render_object.Position.Y + sound_volume_slider.render_object.Height / 2 - GameBase.mouse_state.Y) < 30)
                    {
                        down_slider = sound_volume_slider;
                    }
                }
                if (down_slider != null)
                {
                    // The knob is centered on the cursor, then clamped: anything closer than 10
                    // units to the left end snaps to the left end, so small volumes drop to
                    // exactly 0, and the knob's right edge stops at the bar's end. With the left
                    // end at 490, a new_pos of 495 becomes 490 and the volume 0.
                    int new_pos = GameBase.mouse_state.X - (int)(down_slider.render_object.Width / GameRoot.scale) / 2;
                    if (new_pos < GameRoot.width / 2 - bar_size / 2 + 10)
                        new_pos = GameRoot.width / 2 - bar_size / 2;
                    if (new_pos > GameRoot.width / 2 + bar_size / 2 - (int)(down_slider.render_object.Width / GameRoot.scale))
                        new_pos = GameRoot.width / 2 + bar_size / 2 - (int)(down_slider.render_object.Width / GameRoot.scale);
                    down_slider.render_object.Position = new Vector2(new_pos, down_slider.render_object.Position.Y);
                    updateVolume(down_slider);
                }
            });
        }
        void updateVolume(Asset slider)
        {
            // Fraction of the knob's travel: distance from the bar's left end divided by bar width
            // minus knob width, the inverse of the placement in init; a knob 140 past the left end
            // on a 300-wide bar with a 20-wide knob gives 0.5.
            float size = (slider.render_object.Position.X - (GameRoot.width / 2 - bar_size / 2)) / ((GameRoot.width / 2 + bar_size / 2 - slider.render_object.Width / GameRoot.scale) - (GameRoot.width / 2 - bar_size / 2));
            // Red marks zero volume, gray a knob being dragged, white an idle knob.
            slider.render_object.Color = size > 0 ? (slider == this.down_slider ? Color.Gray : Color.White) : Color.Red;
            ThreeSliceAsset scale_bar = null;
            // Any slider other than the music knob is treated as the sound knob.
            if (slider == music_volume_slider)
            {
                scale_bar = music_volume_slider_scale_bar;
                setMusicVolume(size);
            }
            else
            {
                scale_bar = sound_volume_slider_scale_bar;
                setSoundVolume(size);
            }
            // The fill bar's texture region is cut to fraction times bar_size wide, so 0.5 on a
            // 300-wide bar shows 150 units of green.
            scale_bar.render_object.texture.Update(new Rectangle(scale_bar.render_object.texture.Rectangle.X, scale_bar.render_object.texture.Rectangle.Y, (int)(size * bar_size), scale_bar.render_object.texture.Rectangle.Height), scale_bar.render_object.texture.TextureInstance);
            scale_bar.render_object.texture.Update();
        }
        /// <summary>
        /// Switches to the main menu in the same way as the back button.
        /// </summary>
        void backToMainMenu() {
            setOverlay(typeof(MainMenuScreen), true);
        }
    }
}
