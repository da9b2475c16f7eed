/*
 * A Circle that uses the "steel_circle" texture, cannot be stacked or destroyed, shows its name as
 * "Static" over "Circle", and whose setBodyType ignores allow_dynamic and keeps the body static.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities.Metal
{
    public class MetalCircle : Circle
    {
        public MetalCircle() {
            texture = GameRoot.textures["steel_circle"];
            destructable = false;
            stackable = false;
            BodyNum = 0;
        }
        public override string getName()
        {
            return "Static\nCircle";
        }
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
    }
}
