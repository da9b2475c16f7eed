/*
 * Builds a horizontally stretchable bar from a source laid out as a left cap control_size wide, a
 * 64-pixel middle and a right cap. The middle is tiled in slices of at most 64 pixels to cover
 * size, and the right cap is placed after it. finishLoading merges the pieces into the texture
 * that atlas_texture refers to, and it runs right away when GameRoot.loaded is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Classes.Render.Assets;
using Core.Classes.Platform;

namespace Core.Classes.Render.Assets
{
    public class ThreeSliceAsset : Asset
    {
        public int size;

        private TextureInstance texture_instance;
        private AtlasTexture atlas_texture;
        private List<GameRenderObject> render_objects;
        public int control_size;

        public ThreeSliceAsset()
        {
            texture_instance = new TextureInstance();
            atlas_texture = new AtlasTexture();
            render_objects = new List<GameRenderObject>();
        }

        protected override AtlasTexture getTexture()
        {
            render_objects.Clear();
            AtlasTexture texture = GameRoot.textures[asset];


            int w = 0;
            GameRenderObject obj;

            //left image
            obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X, texture.Rectangle.Y, control_size,texture.Rectangle.Height), texture.TextureInstance), Position = new Vector2(0, 0) };
            render_objects.Add(obj);
            //right image
            obj = new GameRenderObject () { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + 64 + control_size, texture.Rectangle.Y, texture.Rectangle.Width - control_size - 64, texture.Rectangle.Height), texture.TextureInstance), Position = new Vector2(size + control_size, 0) };
            render_objects.Add(obj);
            //center, only how many are needed
            for (w = 0;  w < size; w += 64)
            {
                int diff = 64;
                if ((size - w) < diff)
                {
                    diff = (size - w);
                }
                obj = new GameRenderObject() { texture = new AtlasTexture(new Rectangle(texture.Rectangle.X + control_size, texture.Rectangle.Y, diff, texture.Rectangle.Height), texture.TextureInstance), Position = new Vector2(control_size + w, 0) };
                render_objects.Add(obj);
            }

            if (GameRoot.loaded)
            {
                finishLoading();
            }

            return atlas_texture;
        }

        public override void finishLoading()
        {
            RenderHelperTextureCombinationThreeSlice ts = new RenderHelperTextureCombinationThreeSlice(asset, control_size, size);
            Rectangle rect = RenderHelper.CombineTextures(render_objects, texture_instance,true,ts);
            atlas_texture.Update(rect, texture_instance);
        }
    }
}
