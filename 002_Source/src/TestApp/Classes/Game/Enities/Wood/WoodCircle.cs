/*
 * Defines a wooden Circle that cannot be destroyed or stacked, uses variant 0 and the
 * wooden-circle texture, and plays qb6 at the volume it is given.
 */
using Core.Classes.Platform;

namespace TestApp.Classes.Game.Enities.Wood
{
    public class WoodCircle : Circle
    {
        public WoodCircle() {
            texture = GameRoot.textures["wooden-circle"];
            destructable = false;
            stackable = false;
            BodyNum = 0;
        }
         public override string getName() { return "Wood\nCircle"; }

         protected override void CollideSound(float volume)
         {
             GameBase.PlaySound("qb6", volume);
         }
    }
}
