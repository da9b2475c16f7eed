/*
 * Defines a wooden Triangle that cannot be destroyed or stacked, uses variant 0 and the
 * wooden_triangle texture, and plays qb6 at the volume it is given.
 */
using Core.Classes.Platform;

namespace TestApp.Classes.Game.Enities.Wood
{
    public class WoodTriangle : Triangle
    {
        public WoodTriangle() {
            texture = GameRoot.textures["wooden_triangle"];
            BodyNum = 0;
            destructable = false;
            stackable = false;
        }
        public override string getName() { return "Wood\nTriangle"; }

        protected override void CollideSound(float volume)
        {
            GameBase.PlaySound("qb6", volume);
        }
    }
}
