/*
 * Builds a resizable panel from a source texture that control_rect splits into borders and a
 * middle. Corners are copied as they are, the four edges are tiled in slices of at most 64 pixels
 * to span size, and the middle is the "outline" texture stretched to size and tinted CenterColor.
 * Every piece is placed in the panel's local space. finishLoading merges the pieces into the
 * texture that atlas_texture refers to. GetObjects exposes the pieces so the inherited Scale and
 * Color setters act on them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Classes.Render.Assets;
using Core.Classes.Platform;

namespace Core.Classes.Render.Assets
{
    class NineSliceAsset : Asset
    {
        /// <summary>
        /// X and Y are the left and top border widths in the source, and Width and Height span its
        /// middle. Whatever lies to the right of and below the middle forms the right and bottom
        /// borders.
        /// </summary>
        public Rectangle control_rect;
        /// <summary>
        /// Size of the stretched middle. The panel measures control_rect.X plus size.X plus the
        /// right border across, and the same pattern down.
        /// </summary>
        public Point size;

        private TextureInstance texture_instance;
        private AtlasTexture atlas_texture;
        private List<GameRenderObject> render_objects;
        public Color CenterColor;

        public NineSliceAsset()
        {
            texture_instance = new TextureInstance();
            atlas_texture = new AtlasTexture();
            render_objects = new List<GameRenderObject>();
        }

        protected override AtlasTexture getTexture()
        {
            render_objects.Clear();
            AtlasTexture texture = GameRoot.textures[asset];
            //top-left
            GameRenderObject obj;

            GameRenderObject o = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X, texture.Rectangle.Y, control_rect.X, control_rect.Y), texture.TextureInstance), Position = new Vector2(0, 0) };
            render_objects.Add(o);
            
            //top-right
            o = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_rect.X + control_rect.Width, texture.Rectangle.Y, texture.Width - control_rect.X - control_rect.Width, control_rect.Y), texture.TextureInstance), Position = new Vector2(control_rect.X + size.X,0) };
            render_objects.Add(o);

            //bottom-left
            o = new GameRenderObject() { texture = new AtlasTexture( new Rectangle(texture.Rectangle.X, texture.Rectangle.Y + control_rect.Y + control_rect.Height, control_rect.X, texture.Height - control_rect.Y - control_rect.Height), texture.TextureInstance), Position = new Vector2(0, size.Y + control_rect.Y) };
            render_objects.Add(o);

            //botom-right
            o = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_rect.X + control_rect.Width, texture.Rectangle.Y + control_rect.Y + control_rect.Height, texture.Width - control_rect.X - control_rect.Width, texture.Height - control_rect.Y - control_rect.Height), texture.TextureInstance), Position = new Vector2(size.X + control_rect.X, size.Y + control_rect.Y) };
            render_objects.Add(o);

            //Center
            o = new GameRenderObject() { texture = GameRoot.textures["outline"], Color = CenterColor, Position = new Vector2(control_rect.X, control_rect.Y), Scale = new Vector2(size.X, size.Y) };
            render_objects.Add(o);


            //Now do top and bottom sides
            int w = 0;
            int diff;
            // Example: size.X 150 yields slices of 64, 64 and 22 at offsets 0, 64 and 128 past the
            // left border. Each slice reads up to 64 source pixels starting at control_rect.X.
            for (; w < size.X; w += 64)
            {
                diff = 64;
                if ( (size.X - w) < diff)
                {
                    diff = (size.X - w);
                }

                // Top slices take the top border's height. The matching bottom slices come from
                // below the source middle and sit under the stretched middle.
                obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_rect.X, texture.Rectangle.Y, diff, control_rect.Y), texture.TextureInstance), Position = new Vector2(control_rect.X + w, 0) };
                render_objects.Add(obj);
                obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_rect.X, texture.Rectangle.Y + control_rect.Y + control_rect.Height, diff, texture.Height - control_rect.Y - control_rect.Height), texture.TextureInstance), Position = new Vector2(control_rect.X + w, control_rect.Y + size.Y) };
                render_objects.Add(obj);
            }


            //Now do left and right sides
            w = 0;
            // The same tiling runs down the left and right borders, using size.Y.
            for (; w < size.Y; w += 64)
            {
                diff = 64;
                if ((size.Y - w) < diff)
                {
                    diff = (size.Y - w);
                }

                obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X, texture.Rectangle.Y + control_rect.Y, control_rect.X, diff), texture.TextureInstance), Position = new Vector2(0, control_rect.Y + w) };
                render_objects.Add(obj);
                obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_rect.X + control_rect.Width, texture.Rectangle.Y + control_rect.Y, texture.Width - control_rect.X - control_rect.Width, diff), texture.TextureInstance), Position = new Vector2(control_rect.X + size.X, control_rect.Y + w) };
                render_objects.Add(obj);
            }

            // Before GameRoot.loaded is set, merging waits for a later finishLoading call, and
            // atlas_texture is returned as it stands.
            if ( GameRoot.loaded )
            {
                finishLoading();
            }

            return atlas_texture;
        }

        public override List<GameRenderObject> GetObjects()
        {
            return render_objects;
        }


        public override void finishLoading()
        {
            RenderHelperTextureCombinationNineSlice ts = new RenderHelperTextureCombinationNineSlice(asset, control_rect, CenterColor, size);
            Rectangle rect = RenderHelper.CombineTextures(render_objects, texture_instance,true, ts);
            atlas_texture.Update(rect, texture_instance);
        }
    }
}
