/*
 * A Box variant drawn with the "grass" texture that cannot be stacked and whose body always stays
 * static.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Render;
using Core.Classes.Game;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;
namespace TestApp.Classes.Game.Enities
{
    public class Grass : Box
    {
        public Grass()
        {
            texture_name = "grass";
            texture = GameRoot.textures[texture_name];
            // Replaces the true value set by the Box constructor.
            stackable = false;
        }
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
    }
}
