/*
 * Shows a message over a full-screen tint that darkens a step per draw call, with an optional
 * texture centered horizontally near the middle of the screen. The constructor puts the tint
 * object into GameBase at zero alpha. draw must then be called every frame to raise the alpha.
 * hideMessage takes the tint and the texture's object off the stage and sets handled so the caller
 * knows the alert is finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Classes.Render.Assets;
using Core.Classes.Game;
using Core.Classes.Platform;

namespace Core.Classes.Render
{
    public class Alert
    {
        private Vector2 _position;
        private Rectangle rect;

        public bool handled;
        public ButtonItemAsset button_item;
        private byte alpha;
        private AtlasTexture texture;
        private AtlasTexture fade_texture;
        private GameRenderObject render_object;
        private Asset asset;
        public bool fade = true;
        private Color fade_color = new Color(0,0,0,0);

        public Alert(AtlasTexture texture, bool handle_click)
        {
            this.texture = texture;
            // X is the screen center, and Y lifts the top by half the texture height: a 600-tall
            // screen and a 100-tall texture give Y 250. asset is still null at this point, so the
            // setter only stores the value.
            Position = new Vector2(GameRoot.width/ 2, GameRoot.height/2 - (texture != null ? texture.Height / 2 : 0));
            rect = new Rectangle(0, 0, GameRoot.width, GameRoot.height);
            // fade's field initializer runs before the constructor body, so this branch is taken
            // on every construction.
            if ( fade )
            {
                fade_texture = GameRoot.textures["outline"];
            }
            // A Scale equal to the screen size, with fit_texture, stretches the tint over the
            // whole screen. Alpha 0 keeps it invisible until draw runs.
            render_object = new GameRenderObject() { texture = fade_texture, Color = fade_color, fit_texture = true, Scale = new Vector2(GameRoot.width, GameRoot.height) };
            GameBase.Instance.addItem(render_object);

            if (texture != null)
            {
                asset = new Asset() { asset = texture.name, Position = new Vector2((int) Position.X, (int) Position.Y), Align =  Asset.RenderAlign.Center};
            }
        }

        public Vector2 Position
        {
            set
            {
                _position = value;

                if (asset != null)
                {
                    asset.render_object.Position = _position;
                }
                
            }
            get
            {
                return _position;
            }
        }

        public void draw()
        {
            if (fade)
            {
                // Alpha climbs 0, 10, ... 210 over 21 calls and then holds, so the byte never
                // wraps.
                if (alpha < 210)
                {
                    alpha += 10;
                }
                fade_color.A = alpha;
            }

            render_object.Color = fade_color;
        }

        public void hideMessage()
        {

            GameBase.Instance.RemoveItem(render_object);
            if (asset != null)
            {
                GameBase.Instance.RemoveItem(asset.render_object);
            }

            handled = true;
        }
    }
}
