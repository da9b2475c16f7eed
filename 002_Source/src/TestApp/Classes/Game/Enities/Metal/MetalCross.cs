/*
 * A Cross with the "steel_cross" texture, not stackable or destructable, named "Static" over
 * "Cross", whose body always stays static; its arm length follows the new texture's width.
 */
using Core.Classes.Platform;
using Box2D.XNA;

namespace TestApp.Classes.Game.Enities.Metal
{
    public class MetalCross : Cross
    {
        public MetalCross()
        {
            texture = GameRoot.textures["steel_cross"];
            destructable = false;
            stackable = false;
        }
        public override string getName()
        {
            return "Static\nCross";
        }
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
    }
}
