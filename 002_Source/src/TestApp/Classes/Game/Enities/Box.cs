/*
 * Defines a stackable box entity backed by a static Box2D body with one rectangular fixture. The
 * constructor picks the texture and flags, init builds the body from the entity position and
 * texture size, and getFixtureDef and getShape are virtual hooks that init calls and that the Box
 * subclasses inherit.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Core.Classes.Render;
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Render.Assets;
using Core.Classes.Game;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class Box : GameEntity
    {
        Vector2 shadow_origin;
        public Box() {
            texture_name = "box";
            BodyNum = 1;
            // With texture_name "box" and BodyNum 1 the lookup key is "box1-body"; subclasses that
            // set their own texture later in their constructor replace this one.
            texture = GameRoot.textures[texture_name + BodyNum + "-body"];
            face_positions = new Vector2[] { new Vector2(24, 30), new Vector2(23, 15), new Vector2(48, 24), new Vector2(82, 30), new Vector2(115, 23), new Vector2(150, 23) };
            stackable = true;
        }
        public override void init()
        {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            shadow_origin = new Vector2(30, 30);
            FixtureDef fixt_def = getFixtureDef();

            BodyDef b_def = new BodyDef();
            b_def.type = BodyType.Static;
            // Box2D works in meters, so the pixel position is divided by pixel_in_meter.
            b_def.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);
            b_def.fixedRotation = false;
            this.body = MainGame.world.CreateBody(b_def);
            body.CreateFixture(fixt_def);
            // Storing the entity as user data lets code that only has the body find this entity
            // again.
            body.SetUserData(this);
        }
        protected virtual FixtureDef getFixtureDef() {
            FixtureDef fixt_def = new FixtureDef();
            fixt_def.shape = getShape();
            fixt_def.density = 1;
            fixt_def.restitution = 0.1f;
            fixt_def.friction = 1f;
            return fixt_def;
        }
        public virtual Shape getShape() {
            PolygonShape shape = new PolygonShape();
            // Half-extents come from the texture size, trimmed by 8 pixels when BodyNum is above
            // 0, converted to meters and scaled by size; a 68-pixel-wide texture with BodyNum 1
            // and size.X 1 gives a 60-pixel-wide box, so a half-extent of 30 pixels in meters.
            shape.SetAsBox((texture.Width - (BodyNum > 0 ? 8 : 0)) / MainGame.pixel_in_meter * size.X / 2, (texture.Height - (BodyNum > 0 ? 8 : 0)) / MainGame.pixel_in_meter * size.Y / 2);
            return shape;
        }
        protected override void CollideSound(float volume)
        {
            GameBase.PlaySound("qb2", volume);
        }
    }
}
