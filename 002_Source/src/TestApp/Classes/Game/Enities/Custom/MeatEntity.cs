/*
 * Runs a piece of meat that is eaten once a stackable body has rested on it for a full second. It
 * does not collide. init builds a static sensor body sized from the texture. update times how long
 * qualifying contact lasts and, at 1000 ms, plays the bite sound, sets meat_eaten and fades the
 * asset out over 500 ms. reset clears the timer, the flags and the fade so the level can replay.
 * MeatEntity2 changes only the texture.
 */
using System;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Core.Classes.Game;
using Core.Classes.Render;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using Core.Classes.Render.Assets.Transitions;
using TestApp.Classes.Game.Assets;
using TestApp.Classes.Game.Enities.Metal;
using TestApp.Classes.Game.Enities.Wood;

namespace TestApp.Classes.Game.Enities.Custom {
    public class MeatEntity : GameEntity {

        /// <summary>
        /// Holds the moment continuous qualifying contact began. It is null while nothing qualifies
        /// and again after the meat is eaten.
        /// </summary>
        TimeSpan? meat_start_time;
        public bool meat_eaten;
        public bool meat_removed;

        protected FixtureDef fixture_def;

        public MeatEntity() { texture = GameRoot.textures["meat_steak"]; }

        public override void init() {
            base.init();
            Origin = new Vector2(texture.Width / 2, texture.Height / 2);
            fixture_def = getFixtureDef();

            var bodyDef = new BodyDef();
            bodyDef.type = BodyType.Static;
            // Box2D works in meters, so the pixel position is divided by pixel_in_meter.
            bodyDef.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);
            body = MainGame.world.CreateBody(bodyDef);
            body.CreateFixture(fixture_def);
            // Lets code that holds the body find this entity again.
            body.SetUserData(this);

            // Replaces the centred origin set above with a fixed pixel offset.
            Origin = new Vector2(-45, -20);
        }

        
        public override Asset getNewAsset() {
            return new Meat() { meat_asset = texture.name };
        }
        public override void setBodyType(bool allow_dynamic) {
            // allow_dynamic is ignored, so the meat stays static.
            body.SetType(BodyType.Static);
        }

        protected FixtureDef getFixtureDef() {
            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = getShape();
            fixtureDef.density = 1f;
            fixtureDef.filter.maskBits = 1;
            // As a sensor, the fixture reports overlaps without pushing bodies apart. maskBits 1
            // limits which categories it sees.
            fixtureDef.isSensor = true;
            return fixtureDef;
        }

        public override void SetActive(bool active) {
            base.SetActive(active);
        }
      
        public virtual Shape getShape() {
            PolygonShape shape = new PolygonShape();
            // These are half-extents, so a 90 px wide texture at size.X 1 gives a half width of 45
            // / pixel_in_meter.
            shape.SetAsBox(texture.Width / MainGame.pixel_in_meter * size.X / 2, texture.Height / MainGame.pixel_in_meter * size.Y / 2);
            return shape;
        }

        public override void update()
        {
            base.update();
            
            // Only stackable entities whose first fixture is not a sensor count as contact.
            if (collisions.Where(item=> !item.body.GetFixtureList().IsSensor() && item.stackable).Count() > 0) {
                // The start is kept across frames, so any frame without contact restarts the
                // second.
                if (!meat_start_time.HasValue)
                    meat_start_time = MainGame.TotalGameTime;
            } else
                meat_start_time = null;

            if (meat_start_time.HasValue && !meat_eaten) {
                if ((MainGame.TotalGameTime - meat_start_time.Value).TotalMilliseconds >= 1000d) {
                    GameBase.PlaySound("bite", 1f);
                    meat_eaten = true;
                    // Clearing the timer and setting meat_eaten stop the bite from firing again.
                    meat_start_time = null;
                    asset.end_transition = new FadeTransition() { duration = 500 };
                }
            }
        }

        public override void reset() {
            base.reset();

            meat_removed = false;
            meat_eaten = false;
            meat_start_time = null;

            // Dropping the fade keeps a reset meat visible.
            asset.end_transition = null;
        }
    }

    public class MeatEntity2 : MeatEntity {
        public MeatEntity2() { texture = GameRoot.textures["meat_chicken"]; }
    }
}
