/*
 * Describes a stackable star whose body texture key is built from texture_name and BodyNum. It has
 * six face offsets, a collision outline made of thirteen triangles, and a collision sound played
 * quieter than the incoming volume.
 */
using Core.Classes.Platform;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TestApp.Classes.Game.Assets;
using Core.Classes.Game;
using Core.Classes.Render;

namespace TestApp.Classes.Game.Enities
{
    public class Star : ComplexGameEntity
    {

        public Star()
        {
            texture_name = "star";
            BodyNum = 6;
            // The key becomes "star6-body" from "star" + 6 + "-body".
            texture = GameRoot.textures[texture_name + BodyNum + "-body"];
            face_positions = new Vector2[] { 
                new Vector2(32,45),
                new Vector2(32,48),
                new Vector2(32,48),
                new Vector2(32,46),
                new Vector2(31,46),
                new Vector2(31,44)
            };
            // Being stackable is one of the two conditions MeatEntity.update checks before timing
            // contact on meat.
            stackable = true;
        }
     
        /// <summary>
        /// Each inner array is one triangle. Thirteen small convex pieces approximate the star, and
        /// six of them meet at the vertex (2.44, 0.04).
        /// </summary>
        protected override Vector2[][] getShape()
        {    
            return new Vector2[][] {
                new Vector2[] { new Vector2(0.04f, 2.00f), new Vector2(0.04f, 1.84f), new Vector2(1.96f, 1.80f) },
                new Vector2[] { new Vector2(1.68f, 3.00f), new Vector2(0.04f, 2.00f), new Vector2(1.96f, 1.80f) },
                new Vector2[] { new Vector2(1.68f, 3.00f), new Vector2(1.96f, 1.80f), new Vector2(2.44f, 0.04f) },
                new Vector2[] { new Vector2(1.12f, 4.68f), new Vector2(1.04f, 4.68f), new Vector2(1.68f, 3.00f) },
                new Vector2[] { new Vector2(2.48f, 3.68f), new Vector2(1.12f, 4.68f), new Vector2(1.68f, 3.00f) },
                new Vector2[] { new Vector2(2.48f, 3.68f), new Vector2(1.68f, 3.00f), new Vector2(2.44f, 0.04f) },
                new Vector2[] { new Vector2(4.04f, 4.76f), new Vector2(2.48f, 3.68f), new Vector2(2.44f, 0.04f) },
                new Vector2[] { new Vector2(3.52f, 2.96f), new Vector2(4.16f, 4.68f), new Vector2(4.04f, 4.76f) },
                new Vector2[] { new Vector2(3.52f, 2.96f), new Vector2(4.04f, 4.76f), new Vector2(2.44f, 0.04f) },
                new Vector2[] { new Vector2(5.00f, 1.72f), new Vector2(5.00f, 1.88f), new Vector2(3.52f, 2.96f) },
                new Vector2[] { new Vector2(3.12f, 1.64f), new Vector2(5.00f, 1.72f), new Vector2(3.52f, 2.96f) },
                new Vector2[] { new Vector2(3.12f, 1.64f), new Vector2(3.52f, 2.96f), new Vector2(2.44f, 0.04f) },
                new Vector2[] { new Vector2(2.44f, 0.04f), new Vector2(2.60f, 0.08f), new Vector2(3.12f, 1.64f) },
            };
        }

        protected override void CollideSound(float volume)
        {
            // The volume is scaled to 30%, so an impact at 1.0 plays at 0.3.
            GameBase.PlaySound("qb3", volume * 0.3f);
        }
    }
}
