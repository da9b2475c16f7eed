/*
 * Defines a wooden Cross that cannot be destroyed or stacked, has a two-line label, and plays qb6
 * at the volume it is given on collision.
 */
using Core.Classes.Platform;

namespace TestApp.Classes.Game.Enities.Wood
{
    public class WoodCross : Cross
    {
        public WoodCross() {
            texture = GameRoot.textures["wooden_cross"];
            destructable = false;
            stackable = false;
        }
        public override string getName() { return "Wood\nCross"; }

        protected override void CollideSound(float volume)
        {
            GameBase.PlaySound("qb6", volume);
        }
    }
}
