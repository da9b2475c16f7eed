/*
 * A non-stackable, non-destructable Box with the "steel_box" texture, shown as "Static" over
 * "Box", whose body always stays static.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities.Metal
{
    public class MetalBox : Box
    {
        public MetalBox() {
            // BodyNum 0 makes Box.getShape use the full texture size without the 8-pixel trim.
            BodyNum = 0;
            texture = GameRoot.textures["steel_box"];
            destructable = false;
            stackable = false;
        }
        public override string getName()
        {
            return "Static\nBox";
        }
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
    }
}
