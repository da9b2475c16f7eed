/*
 * Defines a stackable cross entity: a static Box2D body made of two crossing rectangular fixtures,
 * one upright and one level, both centered on the body. init creates the body and setShape adds
 * the two fixtures, keeping the upright one in secondary_fixture.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class Cross : GameEntity
    {
        Vector2 shadow_origin;
        /// <summary>
        /// Fixture of the upright bar, so other code can tell it apart from the level bar on the
        /// same body.
        /// </summary>
        public Fixture secondary_fixture;
        public Cross()
        {
            texture_name = "wooden_cross";
            texture = GameRoot.textures[texture_name];
            stackable = true;
        }
        public override void init()
        {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            shadow_origin = new Vector2(texture.Width / 2, texture.Height / 2);

            BodyDef b_def = new BodyDef();
            b_def.type = BodyType.Static;
            b_def.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);
            this.body = MainGame.world.CreateBody(b_def);
            setShape();
            body.SetUserData(this);
        }
        public virtual void setShape()
        {
            PolygonShape shape = new PolygonShape();
            // The upright bar is 20 pixels wide and as tall as the texture is wide, converted to
            // meters, scaled by size and given as half-extents.
            shape.SetAsBox( 20 / MainGame.pixel_in_meter*size.X / 2, texture.Width / MainGame.pixel_in_meter*size.Y / 2);
            FixtureDef fixt_def = new FixtureDef();
            fixt_def.shape = shape;
            fixt_def.density = 1f;
            fixt_def.restitution = 0.1f;
            secondary_fixture = body.CreateFixture(fixt_def);

            PolygonShape shape2 = new PolygonShape();
            // The level bar swaps the two sizes, so with a square texture both arms span the whole
            // texture.
            shape2.SetAsBox(texture.Width / MainGame.pixel_in_meter * size.X / 2, 20 / MainGame.pixel_in_meter*size.Y / 2);
            FixtureDef fixt_def2 = new FixtureDef();
            fixt_def2.shape = shape2;
            fixt_def2.density = 1f;
            fixt_def2.restitution = 0.1f;
            body.CreateFixture(fixt_def2);
        }
    }
}
