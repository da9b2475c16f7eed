/*
 * Defines a stackable triangle entity on a static Box2D body with one three-sided polygon fixture
 * sized from the texture. The constructor picks the "triangle6-body" texture, init sets the
 * origins and builds the body, and getShape is the overridable hook for the outline.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Box2D.XNA;
using Core.Classes.Render;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class Triangle : GameEntity
    {
        Vector2 shadow_origin;
        public Triangle()
        {
            texture_name = "triangle";
            BodyNum = 6;
            texture = GameRoot.textures[texture_name + BodyNum + "-body"];
            face_positions = new Vector2[] { new Vector2(28, 45), new Vector2(30, 42), new Vector2(22, 44), new Vector2(30, 42), new Vector2(26, 40), new Vector2(27, 40) };
            stackable = true;
        }
        public override void init()
        {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            shadow_origin = new Vector2(30, 30);

            FixtureDef fixt_def = new FixtureDef();
            fixt_def.shape = getShape();
            fixt_def.density = 1;
            fixt_def.restitution = 0.1f;

            BodyDef b_def = new BodyDef();
            b_def.type = BodyType.Static;
            b_def.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);
            this.body = MainGame.world.CreateBody(b_def);
            body.CreateFixture(fixt_def);
            body.SetUserData(this);
        }
        public virtual Shape getShape()
        {
            PolygonShape shape = new PolygonShape();
            // The apex sits half the texture height above the center and the two base corners half
            // the width to either side, at half the width minus 5 pixels below center, all in
            // meters and scaled by size; a 60 by 60 texture at size 1 puts the apex 30 pixels up
            // and the corners 30 pixels left and right, 25 pixels down.
            shape.Set(new Vector2[] { 
                  new Vector2(0, -(texture.Height / 2 / MainGame.pixel_in_meter) * size.Y),
                  new Vector2((texture.Width / 2 / MainGame.pixel_in_meter) * size.X, ((texture.Width / 2 - 5) / MainGame.pixel_in_meter) * size.Y),
                  new Vector2(-(texture.Width / 2 / MainGame.pixel_in_meter) * size.X, ((texture.Width / 2 - 5) / MainGame.pixel_in_meter) * size.Y),
              }, 3);
            return shape;
        }
        protected override void CollideSound(float volume)
        {
            GameBase.PlaySound("qb4", volume);
        }
    }
}
