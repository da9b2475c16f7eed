/*
 * ButtonItemAsset is a single-texture button: Click runs click_callback and the pressed tint is
 * fixed at Gray. CombinedButtonItemAsset draws a button from the "ui/button" pieces. Its
 * getTexture, reached through the base AddToStage, lays out a left cap, middle slices of up to 64
 * pixels, a right cap, an optional add_part icon and the uppercased text glyphs in local
 * coordinates. AddToStage then shrinks the result if it runs past the screen's right edge. SizeAll
 * gives a set of buttons one shared size so they render at equal width, and it must run before
 * they are staged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;

namespace Core.Classes.Render.Assets
{  
    public class ButtonItemAsset : Asset, ButtonItemInterface
    {
        public delegate void ButtonClick();

        public ButtonClick click_callback;
        public ButtonClick down_callback;
        public string text;
        public int size;
        public int index;
        public string tooltip_text;

        public void Click()
        {
            click_callback();
        }

        private Color DownColor = Color.Gray;
        public Color GetDownColor()
        {
            return DownColor;
        }
    }

    public class CombinedButtonItemAsset : ButtonItemAsset
    {
        public Font font_type;

        private List<GameRenderObject> render_objects;
        private TextureInstance texture_instance;
        private AtlasTexture atlas_texture;

        public readonly Rectangle rect;
        public string add_part;
        public int part_offset = 8;


        public CombinedButtonItemAsset()
        {
            texture_instance = new TextureInstance();
            atlas_texture = new AtlasTexture();
            render_objects = new List<GameRenderObject>();
            // The font is looked up in GameRoot.fonts under MainGame.Font, so it must be loaded
            // before a button is created.
            font_type = GameRoot.fonts[MainGame.Font];
            asset = "ui/button";
        }

        public override void AddToStage(Overlay overlay)
        {
            base.AddToStage(overlay);
            if ( render_object != null )
            {
                int add = 0;
                // add moves from the anchor to the left edge: Center subtracts half the width and
                // Right subtracts all of it.
                switch ( render_object.Align )
                {
                    case RenderAlign.Center:
                        add = -((int) render_object.Width / 2);
                        break;
                    case RenderAlign.Right:
                        add = -((int) render_object.Width);
                        break;
                }
                // Example: Center alignment, X 700 and width 200 put the right edge at 800, so on
                // a 780-wide screen the object drops to 0.75 scale. Only the render object's scale
                // changes, not the Scale property.
                if ( Position.X + render_object.Width + add > GameRoot.width )
                {
                    render_object.Scale = new Vector2(0.75f, 0.75f);
                }
            }
        }

        protected override AtlasTexture getTexture()
        {
            render_objects.Clear();
            if (text == null)
            {
                text = "* NULL *";
            }
            text = text.ToUpper();

            FontInstance font = font_type.Create(text,new Vector2(0,0));
            // A size of 0 means size to fit: the text width plus any icon. A set size is the
            // middle width, and the content is centered inside it.
            int size = this.size == 0 ? font.width : this.size;

            int add_part_width = 0;
            if (add_part != null)
            {
                add_part_width = GameRoot.textures[add_part].Width + part_offset;
            }

            if ( this.size == 0 )
            {
                size += add_part_width;
            }
            //Second ensure border is there or it adds as part of size, font needs offset before its by border
            Vector2 offset = new Vector2(GameRoot.textures[asset + "1"].Width + (this.size == 0 ? 0 : this.size - font.width - add_part_width) / 2, GameRoot.textures[asset + "1"].Height /2 -  font.height /2);
            font.move(offset);

            //First we build the button ui itself
            GameRenderObject obj = null;
            int width = 0;
            string part = "0";
            for (int i = 0, l = size + 2; i < l; i++)
            {
                int diff = 64;
                AtlasTexture texture;
                if ( i == 0 )
                {
                    part = "1";
                    texture = GameRoot.textures[asset + part];
                }
                else if (i == size + 1)
                {
                    part = "3";
                    texture = GameRoot.textures[asset + part];
                }
                else
                {
                    part = "2";
                    // Each middle piece covers up to 64 pixels, and i jumps past them. For size
                    // 100 (l = 102), i = 1 takes 64 and moves to 65, then i = 65 takes the last 36
                    // and jumps to 100, so the next pass draws the right cap at 101.
                    if ( l - 1 - i < 64)
                    {
                        diff = l - 1 - i;
                        i = size;
                    }
                    else
                    {
                        i += 63;
                    }
                    texture = new AtlasTexture(new Rectangle(GameRoot.textures[asset +"2_64"].Rectangle.X, GameRoot.textures[asset +"2_64"].Rectangle.Y, diff, GameRoot.textures[asset +"2_64"].Rectangle.Height), GameRoot.textures[asset +"2_64"].TextureInstance);
                }
                obj = new GameRenderObject() {texture =  texture,scalable = false};
                obj.Position = new Vector2( width, 0);
                // Pieces are placed edge to edge, each one starting where the previous one's width
                // ended.
                width += (int)obj.Width;
                render_objects.Add(obj);
            }

            if (add_part != null)
            {
                obj = new GameRenderObject() { texture = GameRoot.textures[add_part], scalable = false };
                // The icon sits part_offset pixels after the text and is top-aligned with it.
                obj.Position = new Vector2(offset.X + font.width + part_offset, offset.Y);
                render_objects.Add(obj);
            }

            //Then we add the font text
            render_objects.AddRange(font.objects);

            //Draw it all
            if ( GameRoot.loaded )
            {
                finishLoading();
            }

            return atlas_texture;
        }

        public static void SizeAll(List<CombinedButtonItemAsset> buttons_to_add)
        {
            int max_size = 0;
            foreach (CombinedButtonItemAsset button in buttons_to_add)
            {
                int size = (int) RenderHelper.MeasureString(button.text.ToUpper(), button.font_type).X;
                if (button.add_part != null)
                {
                    size += GameRoot.textures[button.add_part].Width + button.part_offset;
                }

                if (size > max_size)
                {
                    max_size = size;
                }
            }

            foreach (CombinedButtonItemAsset button in buttons_to_add)
            {
                // Example: measured widths of 80 and 120 give every button size 150. The extra 30
                // pixels become padding split around the centered content.
                button.size = max_size + 30;
            }
        }
    }
}
