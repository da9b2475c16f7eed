/*
 * Builds a two-choice popup whose layout follows its text: init wraps the text, measures its
 * height and uses that height to size the panel, lift it and push the buttons down. Everything
 * goes into one sliding AssetGroup, which init then adds to the popup. Init reads the public
 * fields when it runs. The two callbacks are the exception: they are read only when their button
 * is clicked.
 */
using Core.Classes.Game;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using Microsoft.Xna.Framework;
using System;
namespace Core.Classes.Game.Overlays
{
    // A popup with a title, a text and two buttons (yes/no, save/publish), built as AlertPopup builds its one button.
    public class BooleanPopup : BasicPopup
    {
        /// <summary>
        /// The sliding panel that carries the background, the close button, the text, both buttons
        /// and the title, so they all move in and out together.
        /// </summary>
        private AssetGroup bg_overlay_asset;
        public string first_button_asset;
        public string first_button_text;
        public BasicPopup.BasicCallback first_button_callback;
        public string second_button_asset;
        public string second_button_text;
        public BasicPopup.BasicCallback second_button_callback;
        public string title;
        /// <summary>
        /// Init replaces this with its wrapped form, and a null text becomes empty.
        /// </summary>
        public string text;
        public override void init()
        {
            base.init();
            // Layout width: its half, 161, is the x of the title and the centre point between the
            // two buttons.
            int width = 322;
            this.text = GameRoot.fonts[MainGame.Font].WrapText(this.text ?? "", 265);
            FontAsset fontAsset = new FontAsset
            {
                asset = MainGame.Font,
                text = this.text,
                start_transition = new FadeTransition
                {
                    duration = 100
                },
                end_transition = new FadeTransition
                {
                    duration = 100
                },
                Position = new Vector2(30f, 60f)
            };
            Vector2 v = RenderHelper.MeasureString(fontAsset.text, GameRoot.fonts[MainGame.Font]);
            // Scales the measured height by the number of wrapped lines, so three lines give three
            // times the Y that MeasureString reported.
            v.Y *= this.text.Split('\n').Length;
            // Centred horizontally and lifted by half the text height; with v.Y at 60 the panel
            // sits at height/2 - 190.
            this.bg_overlay_asset = new AssetGroup
            {
                start_transition = new SlideTransition
                {
                    duration = 500,
                    direction = SlideTransition.Direction.Bottom
                },
                end_transition = new SlideTransition
                {
                    duration = 500,
                    direction = SlideTransition.Direction.Bottom
                },
                Position = new Vector2(GameRoot.width / 2, GameRoot.height / 2 - 160 - v.Y / 2f),
                Align = Asset.RenderAlign.Center
            };
            // The background grows with the text: 60 units of text give a 290 by 210 panel.
            this.bg_overlay_asset.AddAssets(new NineSliceAsset
            {
                asset = "network/network_main_bg",
                control_rect = new Rectangle(16, 15, 64, 64),
                CenterColor = new Color(0, 0, 0, 235),
                size = new Point(290, 150 + (int)v.Y)
            }, new ButtonItemAsset
            {
                asset = "network/close",
                Position = new Vector2(280f, -20f),
                click_callback = delegate
                {
                    // Closes the popup without running either callback.
                    this.closePopup();
                },
                index = 1
            });
            this.bg_overlay_asset.AddAsset(fontAsset);
            // The buttons sit 70 either side of 161, at x 91 and 231, just below the text. Both
            // callback fields must be non-null by the time their button is clicked.
            this.bg_overlay_asset.AddAsset(Button(width / 2 - 70, 75f + v.Y, this.first_button_asset, this.first_button_text, delegate { this.first_button_callback(); }));
            this.bg_overlay_asset.AddAsset(Button(width / 2 + 70, 75f + v.Y, this.second_button_asset, this.second_button_text, delegate { this.second_button_callback(); }));
            this.bg_overlay_asset.AddAsset(new FontAsset
            {
                Color = Color.Yellow,
                Position = new Vector2(width / 2, 20f),
                Align = Asset.RenderAlign.Center,
                asset = MainGame.Font,
                text = this.title
            });
            this.AddAsset(this.bg_overlay_asset);
        }

        // One button: its image with its label below; a click runs the callback, then the popup closes (if the callback did not).
        private Asset Button(int x, float y, string asset, string text, BasicPopup.BasicCallback callback)
        {
            return new AssetGroupButton
            {
                Position = new Vector2(x, y),
                Align = Asset.RenderAlign.Center,
                click_callback = delegate
                {
                    // The callback runs first and closePopup second, whichever button was pressed.
                    callback();
                    this.closePopup();
                },
                index = 1
            }.AddAssets(new Asset
            {
                asset = asset,
                Align = Asset.RenderAlign.Center
            }, new FontAsset
            {
                Position = new Vector2(0f, 63f),
                asset = MainGame.Font,
                Align = Asset.RenderAlign.Center,
                text = text
            });
        }
    }
}
