/*
 * Draws a text string as one texture. getTexture creates left-aligned glyph objects at the origin
 * from the font named by asset, tints them with Color, keeps them in font_objects and returns
 * atlas_texture as the render object's texture. finishLoading merges the glyphs into
 * texture_instance and points atlas_texture at the resulting rectangle. getTexture runs
 * finishLoading at once when GameRoot.loaded is set, and finishLoading needs getTexture to have
 * run first because it reads font_instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Core.Classes.Game;
using System.Collections.Generic;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;

namespace Core.Classes.Render.Assets
{
	public class FontAsset : Asset
	{
        public string text;
		private FontInstance font_instance;
		private TextureInstance texture_instance;
		private AtlasTexture atlas_texture;
        public List<GameRenderObject> font_objects;


		public FontAsset()
		{
			texture_instance = new TextureInstance();
			atlas_texture = new AtlasTexture();
		}
		
		public override void Remove ()
		{
            base.Remove();
		}
		
		protected override AtlasTexture getTexture()
		{
			font_instance = GameRoot.fonts[asset].Create(text, new Vector2(0, 0),Asset.RenderAlign.Left);
            foreach (GameRenderObject obj in font_instance.objects)
            {
                obj.Color = Color;
            }
            font_objects = font_instance.objects;

            if (GameRoot.loaded)
            {
                finishLoading();
            }
            
            return atlas_texture;
		}

        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                
                base.Position = value;
            }
        }



        public override void finishLoading()
        {
            RenderHelperTextureCombinationFont cb = new RenderHelperTextureCombinationFont(text, font_instance.font);
            Rectangle rect = RenderHelper.CombineTextures(font_objects, texture_instance,true, cb);
             atlas_texture.Update( rect, texture_instance);
        }
	}
}
