/*
 * Defines a stackable circle entity: a static Box2D body with one circular fixture whose radius
 * follows the texture width. The constructor loads the texture, init sets the origins and creates
 * the body, and getShape is the hook a subclass can replace.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Box2D.XNA;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
namespace TestApp.Classes.Game.Enities
{
    public class Circle : GameEntity
    {
        Vector2 shadow_origin;
        public Circle()
        {
            stackable = true;
            BodyNum = 6;
            // BodyNum 6 makes the lookup key end in "6-body"; MetalCircle swaps this texture
            // afterwards in its own constructor.
            texture = GameRoot.textures[texture_name + BodyNum + "-body"];
            face_positions = new Vector2[] { new Vector2(34, 19), new Vector2(24, 32), new Vector2(31, 18), new Vector2(34, 14), new Vector2(25, 20), new Vector2(27, 20) };
        }
        public override void init()
        {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Width / 2);
            shadow_origin = new Vector2(texture.Width / 2/2, texture.Height / 2);
            FixtureDef fixt_def = new FixtureDef();
            fixt_def.shape = getShape();
            fixt_def.density = 1f;
            fixt_def.restitution = 0f;

            BodyDef b_def = new BodyDef();
            b_def.type = BodyType.Static;
            b_def.position = new Vector2(position.X/MainGame.pixel_in_meter, position.Y/MainGame.pixel_in_meter);
            this.body = MainGame.world.CreateBody(b_def);
            body.CreateFixture(fixt_def);
            body.SetUserData(this);
        }
        public virtual Shape getShape()
        {
            CircleShape shape = new CircleShape();
            // Radius is half the texture width in meters, times size.X; a 64-pixel texture at size
            // 1 gives a 32-pixel radius.
            shape._radius = (texture.Width / MainGame.pixel_in_meter / 2) * size.X;
            return shape;
        }
        protected override void CollideSound(float volume)
        {
            GameBase.PlaySound("qb1", volume);
        }
    }
}
