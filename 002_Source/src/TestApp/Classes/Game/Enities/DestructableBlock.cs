/*
 * A Box variant marked destructable, drawn with the "grass3" texture, named "Breakable", and
 * always kept static.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Render;
using Core.Classes.Game;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class DestructableBlock : Box
    {
        public DestructableBlock()
        {
            texture_name = "grass3";
            texture = GameRoot.textures[texture_name];
            destructable = true;
        }
        /// <summary>
        /// Ignores allow_dynamic so the body never turns dynamic.
        /// </summary>
        public override void setBodyType(bool allow_dynamic)
        {
            body.SetType(BodyType.Static);
        }
        public override string getName()
        {
            return "Breakable";
        }
    }
}
