/*
 * Describes a steel cross that cannot be destroyed or stacked and is always a static body, since
 * setBodyType ignores its argument. Its collision outline is built from nine triangles, and its
 * name is shown on two lines.
 */
using Core.Classes.Platform;
using Microsoft.Xna.Framework;

namespace TestApp.Classes.Game.Enities.Metal
{
    public class MetalCross2 : ComplexGameEntity
    {
        public MetalCross2()
        {
            texture = GameRoot.textures["steel_cross2"];
            destructable = false;
            stackable = false;
        }

        /// <summary>
        /// The newline splits the label into two lines.
        /// </summary>
        public override string getName() { return "Static\nCross"; }

        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(Box2D.XNA.BodyType.Static);
        }

        /// <summary>
        /// Each inner array is one triangle, and together they fill the cross outline. Seven of the
        /// nine share the vertex (2.56, 0.04) as a fan hub, which keeps every piece convex.
        /// </summary>
        protected override Vector2[][] getShape()
        {
            return new Vector2[][] {
                new Vector2[] { new Vector2(1.64f, 1.52f), new Vector2(1.68f, 0.48f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(0.52f, 3.68f), new Vector2(0.04f, 3.16f), new Vector2(1.64f, 1.52f) },
                new Vector2[] { new Vector2(0.52f, 3.68f), new Vector2(1.64f, 1.52f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(2.24f, 2.04f), new Vector2(0.52f, 3.68f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(2.84f, 2.04f), new Vector2(2.24f, 2.04f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(4.64f, 3.76f), new Vector2(2.84f, 2.04f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(3.44f, 1.44f), new Vector2(5.12f, 3.12f), new Vector2(4.64f, 3.76f) },
                new Vector2[] { new Vector2(3.44f, 1.44f), new Vector2(4.64f, 3.76f), new Vector2(2.56f, 0.04f) },
                new Vector2[] { new Vector2(2.56f, 0.04f), new Vector2(3.40f, 0.40f), new Vector2(3.44f, 1.44f) }
            };
        }
    }
}
