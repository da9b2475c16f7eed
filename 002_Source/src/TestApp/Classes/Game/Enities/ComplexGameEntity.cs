/*
 * Base for entities whose collision outline is a set of triangles. init creates a body at the
 * entity position, then setShape turns each vertex array from getShape into its own fixture on
 * that body, so all pieces move as one. Subclasses supply the outline by overriding getShape,
 * since the base returns null.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Core.Classes.Render;
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class ComplexGameEntity : GameEntity
    {
        public override void init()
        {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Height / 2);

            BodyDef b_def = new BodyDef();
            b_def.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);
            this.body = MainGame.world.CreateBody(b_def);
            setShape();

            body.SetUserData(this);
        }
        public virtual void setShape()
        {
            Vector2[][] shapes = getShape();
            foreach (Vector2[] shape_vertices in shapes) {
                for (int i = 0; i < shape_vertices.Length;i++ )
                {
                    // Vertices arrive in meters measured from the texture's top-left corner;
                    // subtracting Origin centers them on the body and size then scales them. The
                    // arrays are changed in place.
                    shape_vertices[i].X -= Origin.X / MainGame.pixel_in_meter;
                    shape_vertices[i].Y -= Origin.Y / MainGame.pixel_in_meter;
                    shape_vertices[i].X *= size.X;
                    shape_vertices[i].Y *= size.Y;
                }
                PolygonShape shape = new PolygonShape();
                // Only the first three vertices of each array are used, so each array stands for
                // one triangle.
                shape.Set(shape_vertices, 3);
                FixtureDef fixt_def = new FixtureDef();
                fixt_def.shape = shape;
                fixt_def.density = 1f;
                fixt_def.restitution = 0.05f;
                body.CreateFixture(fixt_def);
            }
        }
        protected virtual Vector2[][] getShape()
        {
            return null;
        }
    }
}
