/*
 * Defines a wooden Box that cannot be destroyed or stacked, uses body variant 0 and the wooden_box
 * texture, and plays qb6 at the volume it is given.
 */
using Core.Classes.Platform;

namespace TestApp.Classes.Game.Enities.Wood
{
    public class WoodBox : Box
    {
        public WoodBox()
        {
            BodyNum = 0;
            texture = GameRoot.textures["wooden_box"];
            destructable = false;
            stackable = false;
        }
         public override string getName() { return "Wood\nBox"; }

         protected override void CollideSound(float volume)
         {
             GameBase.PlaySound("qb6", volume);
         }
    }
}
