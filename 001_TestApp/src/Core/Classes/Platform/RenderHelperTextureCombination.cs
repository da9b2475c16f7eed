/*
 * Keys for combined textures, compared by value so that equal inputs can reuse one rendered
 * result. CompareTo returns true only for the same subclass with every stored input equal, so a
 * font key never matches a nine-slice or three-slice key. The instance and rectangle fields locate
 * the result and take no part in the comparison.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Render;

namespace Core.Classes.Platform
{
    //what a texture RenderHelper.CombineTextures rendered shows, so the same one is drawn only once
    public abstract class RenderHelperTextureCombination
    {
        public TextureInstance instance;
        public Rectangle rectangle;

        /// <summary>
        /// An equality test, not an ordering: true means both keys describe the same texture.
        /// </summary>
        public abstract bool CompareTo(RenderHelperTextureCombination other);
    }

    public class RenderHelperTextureCombinationFont : RenderHelperTextureCombination
    {
        private string text;
        private Font font;

        public RenderHelperTextureCombinationFont(string text, Font font)
        {
            this.text = text;
            this.font = font;
        }

        public override bool CompareTo(RenderHelperTextureCombination other)
        {
            RenderHelperTextureCombinationFont o = other as RenderHelperTextureCombinationFont;
            // Text is compared by value but the font by reference, so two Font objects loaded from
            // the same name give different keys.
            return o != null && o.text == text && o.font == font;
        }
    }

    public class RenderHelperTextureCombinationNineSlice : RenderHelperTextureCombination
    {
        private string texture;
        private Rectangle control_rect;
        private Color center_color;
        private Point size;

        public RenderHelperTextureCombinationNineSlice(string texture, Rectangle control_rect, Color center_color, Point size)
        {
            this.texture = texture;
            this.control_rect = control_rect;
            this.center_color = center_color;
            this.size = size;
        }

        public override bool CompareTo(RenderHelperTextureCombination other)
        {
            RenderHelperTextureCombinationNineSlice o = other as RenderHelperTextureCombinationNineSlice;
            // Rectangle, Color and Point compare by value, so two backgrounds match only when
            // texture name, slice rectangle, centre tint and size are all identical.
            return o != null && o.texture == texture && o.control_rect == control_rect && o.center_color == center_color && o.size == size;
        }
    }

    public class RenderHelperTextureCombinationThreeSlice : RenderHelperTextureCombination
    {
        private string texture;
        private int control_size;
        private int size;

        public RenderHelperTextureCombinationThreeSlice(string texture, int control_size, int size)
        {
            this.texture = texture;
            this.control_size = control_size;
            this.size = size;
        }

        public override bool CompareTo(RenderHelperTextureCombination other)
        {
            RenderHelperTextureCombinationThreeSlice o = other as RenderHelperTextureCombinationThreeSlice;
            // Matches on texture name, control size and size.
            return o != null && o.texture == texture && o.control_size == control_size && o.size == size;
        }
    }
}
