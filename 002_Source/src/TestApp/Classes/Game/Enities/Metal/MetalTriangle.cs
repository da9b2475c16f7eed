/*
 * A Triangle drawn with "steel_triangle", not stackable or destructable, named "Static" over
 * "Triangle", whose setBodyType ignores allow_dynamic and keeps the body static.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities.Metal
{
    public class MetalTriangle : Triangle
    {
        public MetalTriangle()
        {
            texture = GameRoot.textures["steel_triangle"];
            BodyNum = 0;
            destructable = false;
            stackable = false;
        }
        public override string getName()
        {
            return "Static\nTriangle";
        }
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
    }
}
