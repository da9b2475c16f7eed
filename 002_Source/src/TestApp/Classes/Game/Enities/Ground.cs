/*
 * Builds a fixed ground line: init creates a body at the entity position and attaches a single
 * edge from (0,100) to (500,100), relative to that position, with zero density.
 */
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;
using Core.Classes.Game.Enities;
using Core.Classes.Render;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class Ground : Entity
    {
        public Ground(Overlay overlay)
        {
        }
        public override void init()
        {
            base.init();
            PolygonShape shape = new PolygonShape();
			
			Vector2[] vertices = new Vector2[] { new Vector2(0, 100), new Vector2(500, 100), new Vector2(250, 250)};
            shape.Set( vertices, 3);

            EdgeShape edge = new EdgeShape();
            edge.Set(vertices[0], vertices[1]);


            BodyDef grnd_body = new BodyDef();
            grnd_body.position = new Vector2(position.X,position.Y);
            body = MainGame.world.CreateBody(grnd_body);
            // BodyDef's default type is static, so this ground body does not move under
            // simulation.
            body.CreateFixture(edge, 0.0f);
            body.SetUserData(this);
        }
    }
}
