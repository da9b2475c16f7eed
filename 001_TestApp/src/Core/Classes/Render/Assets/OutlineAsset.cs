/*
 * Draws a frame size pixels thick around the Rectangle field, enlarged by padding. The frame is
 * made of four stretched "outline" pieces tinted with the color field. Unlike other assets, it
 * puts the pieces straight into GameBase rather than ordering them through the overlay, and Remove
 * takes those same pieces out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Core.Classes.Platform;

namespace Core.Classes.Render.Assets
{
    public class OutlineAsset : Asset
    {
        /// <summary>
        /// This field hides the inherited Rectangle property. Read through an Asset reference, that
        /// property returns Rectangle.Empty, because this class's AddToStage does not set
        /// render_object.
        /// </summary>
        public Rectangle Rectangle;
        public int padding;
        public List<GameRenderObject> render_objects;
        public Color color;
        public int size = 1;

        public OutlineAsset()
        {
            render_objects = new List<GameRenderObject>();
        }

        public override void AddToStage(Game.Overlays.Overlay overlay)
        {
            // The list is cleared so it holds only the four pieces built by this call.
            render_objects.Clear();


            // Example: Rectangle (10,10,100,50), padding 2 and size 1 give rect (8,8,104,54). The
            // top bar sits at (7,7) scaled 106 by 1, the sides sit at X 7 and 112 from Y 8 with
            // height 55, and the bottom bar sits at (7,62).
            Rectangle rect = new Rectangle(Rectangle.X - padding, Rectangle.Y - padding, Rectangle.Width + (padding * 2), Rectangle.Height + (padding * 2));
            GameRenderObject ro = new GameRenderObject() { texture = GameRoot.textures["outline"], Scale = new Vector2(rect.Width + (size * 2), size) };
            ro.Color = color;
            ro.Position = new Vector2(rect.X - size, rect.Y - size);

            render_objects.Add(ro);


            ro = new GameRenderObject() { texture = GameRoot.textures["outline"], Scale = new Vector2(size, rect.Height + size) };
            ro.Color = color;
            ro.Position = new Vector2(rect.X - size, rect.Y);
            render_objects.Add(ro);

            ro = new GameRenderObject() { texture = GameRoot.textures["outline"], Scale = new Vector2(size, rect.Height + size) };
            ro.Color = color;
            ro.Position = new Vector2(rect.X + rect.Width, rect.Y );
            render_objects.Add(ro);

            ro = new GameRenderObject() { texture = GameRoot.textures["outline"], Scale = new Vector2(rect.Width + (size * 2), size) };
            ro.Color = color;
            ro.Position = new Vector2(rect.X - size, rect.Y + rect.Height);
            render_objects.Add(ro);

            foreach (GameRenderObject renderObject in render_objects)
            {
                GameBase.Instance.addItem(renderObject);
            }
        }

        public override void Remove()
        {
            GameBase.Instance.removeItems(render_objects);
        }
    }
}
