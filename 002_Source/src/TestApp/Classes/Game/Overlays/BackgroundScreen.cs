/*
 * Draws a generated striped background split across several render objects, with ten translucent
 * black circles that drift upward and respawn below. init builds the background pieces and the
 * circles. finishLoading creates the texture and generates the first pattern from the stored
 * background setting. generateNewBackground can later rebuild the pattern from another seed.
 * update moves the circles before the base overlay update.
 */
using System.Collections.Generic;
using System.Globalization;
using Core;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;
using Core.Classes.Render;
using Microsoft.Xna.Framework;

namespace TestApp.Classes.Game.Overlays
{
    public class BackgroundScreen : Overlay
    {
        private TextureInstance bottom_bg_texture;
        public List<GameRenderObject> bottom_render_objects;
        private bool has_bottom_texture;
        private bool use_alt_texture;
        private Rectangle render_rect;

        private System.Random rand;

        private List<Circle> circles;

        public override void init()
        {
            base.init();
            index = -1;
            bottom_bg_texture = new TextureInstance();
            render_rect = new Rectangle(0, 0, (int) (AtlasTexture.PageSize/GameRoot.scale), (int) (AtlasTexture.PageSize/GameRoot.scale));
            bottom_render_objects = RenderHelper.BreakBackground(bottom_bg_texture);
            GameBase.Instance.addItems(bottom_render_objects);

            circles = new List<Circle>();
            var count = 10;
            for (var j = 0; j < count; j++)
            {
                // Sizes fall in [0.5, 1.0). X and Y range from minus 256 times the size up to the
                // screen size, so a circle can start partly past the left or top edge.
                var size = (float) GameBase.rand.NextDouble()*0.5f + 0.5f;
                var position = new Vector2(
                    GameBase.rand.Next((int) (-size*256), GameRoot.width), GameBase.rand.Next((int) (-size*256), GameRoot.height));
                var render_object = new GameRenderObject
                {
                    texture = GameRoot.textures["256x256circle"],
                    fit_texture = true,
                    Position = position
                };
                // Speed falls in [0.1, 0.35), and alpha runs from 0 to 69 out of 255.
                var circle = new Circle
                {
                    size = size,
                    position = position,
                    speed = (float) GameBase.rand.NextDouble()/4.0f + 0.1f,
                    color = new Color(0, 0, 0, GameBase.rand.Next(0, 70)),
                    render_object = render_object
                };
                circles.Add(circle);

                render_object.Scale = new Vector2(circle.size, circle.size);
                render_object.Color = circle.color;
                GameBase.Instance.addItem(render_object);
            }
        }

        public override void finishLoading()
        {
            // The texture is created and the flag is set before generating, so the first
            // generation already takes the scale-and-blend branch. A missing setting defaults to
            // 0, and a non-numeric one makes int.Parse throw.
            bottom_bg_texture.CreateTexture();
            has_bottom_texture = true;
            generateNewBackground(int.Parse(MainGame.storage.get("background", "0"), CultureInfo.InvariantCulture));
            base.finishLoading();
        }

        public void generateNewBackground(int seed)
        {
            // Wait until screen has loaded before generating
            if (!GameRoot.loaded)
                return;
            // Stored values 0, 1, 4 and 5 are remapped, and any other value is used as is. For
            // example, 0 seeds Random with 504. The same seed gives the same random sequence.
            switch (seed)
            {
                case 0:
                    seed = 504;
                    break;
                case 1:
                    seed = 501;
                    break;
                case 4:
                    seed = 514;
                    break;
                case 5:
                    seed = 0;
                    break;
            }
            rand = new System.Random(seed);

            RenderHelper.MapVerticies(bottom_bg_texture, DynamicTextureHelper.StripedCurvedTexture(rand));
            // Every background piece is pointed at the one shared texture instance.
            foreach (var render_object in bottom_render_objects)
                render_object.texture.TextureInstance = bottom_bg_texture;

            if (has_bottom_texture)
            {
                foreach (var b in bottom_render_objects)
                {
                    b.Scale = new Vector2(1f, 1f);
                    b.texture.blending = true;
                }
            }

            has_bottom_texture = true;
            use_alt_texture = !use_alt_texture;
        }

        /// <summary>
        /// Circle is a class, so update can change position in place while iterating the list.
        /// </summary>
        private class Circle
        {
            public Vector2 position;

            public GameRenderObject render_object;
            public float size;
            public float speed;
            public Color color;
        }

        public override void update()
        {
            foreach (var circle in circles)
            {
                circle.position.Y -= circle.speed/2;
                // Each update, a circle rises by half its speed. Once it is fully above the top,
                // it moves down by the screen height plus its old scaled size. It then gets a
                // smaller size in [0.25, 0.5), a new X and a new speed. Example: with size 0.5 and
                // height 800, Y -128.1 becomes 799.9, just inside the bottom.
                if (circle.position.Y < -circle.size*256)
                {
                    circle.position.Y += GameRoot.height + circle.size*256;
                    circle.size = (float) GameBase.rand.NextDouble()*0.25f + 0.25f;
                    circle.render_object.Scale = new Vector2(circle.size, circle.size);
                    circle.position.X = GameBase.rand.Next((int) (-circle.size*256), GameRoot.width);
                    circle.speed = (float) GameBase.rand.NextDouble()/4.0f + 0.1f;
                }
                circle.render_object.Position = circle.position;
            }
            base.update();
        }
    }
}
