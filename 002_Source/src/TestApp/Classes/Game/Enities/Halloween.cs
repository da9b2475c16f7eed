/*
 * Defines three stackable game entities that differ mainly in texture and collision shape:
 * Halloween1 uses a circle, Halloween2 a box, and Halloween3 a set of triangles handed to
 * ComplexGameEntity. Each constructor takes its texture from GameRoot.textures and fills the same
 * face_positions table. Halloween1 and Halloween2 then build their own static Box2D body in init,
 * converting the entity's pixel position into world units through MainGame.pixel_in_meter and
 * attaching the shape returned by getShape. All three play the same "qb1" sound on collision.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core.Classes.Game;
using Core.Classes.Platform;

using Microsoft.Xna.Framework;

using Box2D.XNA;

namespace TestApp.Classes.Game.Enities {
    /// <summary>
    /// Round entity whose collision body is a single circle sized by size.X.
    /// </summary>
    public class Halloween1 : GameEntity {
        Vector2 shadow_origin;

        public Halloween1() {
            this.stackable = true;
            this.BodyNum = 0;
            this.texture = GameRoot.textures["halloween1"];
            face_positions = new Vector2[] {
                new Vector2(34, 19), 
                new Vector2(24, 32),  
                new Vector2(31, 18),  
                new Vector2(34, 14), 
                new Vector2(25, 20),
                new Vector2(27, 20)                                                
            };

        }
        /// <summary>
        /// Reads texture, position and size, so these must be set before init runs; base.init() is
        /// called before any of them is used.
        /// </summary>
        public override void init() {
            base.init();

            // Both coordinates come from texture.Width; the vertical one sits 15 pixels below the
            // midpoint, so a 100-pixel-wide texture gives an origin of (50, 65).
            this.Origin = new Vector2(texture.Width / 2, texture.Width / 2 + 15);
            this.shadow_origin = new Vector2(texture.Width / 2 / 2, texture.Height / 2);

            FixtureDef fdef = new FixtureDef();
            fdef.shape = getShape();
            fdef.density = 1;
            fdef.restitution = 0;

            BodyDef _def = new BodyDef();
            // A static body takes part in collisions but is not moved by the simulation.
            _def.type = BodyType.Static;
            // Box2D works in world units, so the pixel position is divided by pixel_in_meter.
            _def.position = new Vector2(this.position.X / MainGame.pixel_in_meter, this.position.Y / MainGame.pixel_in_meter);
            body = MainGame.world.CreateBody(_def);
            body.CreateFixture(fdef);
            // Storing the entity as user data lets code that gets this body back from the world
            // reach the entity that owns it.
            body.SetUserData(this);

        }

        /// <summary>
        /// The 105-pixel diameter is halved to a radius, scaled by size.X only, and converted to
        /// world units; being virtual, a subclass can supply another shape before init uses it.
        /// </summary>
        public virtual Shape getShape() {
            CircleShape shape = new CircleShape();
            shape._radius = (105 / MainGame.pixel_in_meter)/2 * this.size.X;
            return shape;
        }

        protected override void CollideSound(float volume) {
            GameBase.PlaySound("qb1", volume);
        }


    }

    public class Halloween2 : GameEntity {
        Vector2 shadow_origin;

      public Halloween2() {
            this.stackable = true;
            this.BodyNum = 0;
            this.texture = GameRoot.textures["halloween2"];
            face_positions = new Vector2[] {
                new Vector2(34, 19), 
                new Vector2(24, 32),  
                new Vector2(31, 18),  
                new Vector2(34, 14), 
                new Vector2(25, 20),
                new Vector2(27, 20)                                                
            };

        }
        public override void init() {
            base.init();

            this.Origin = new Vector2(texture.Width / 2, texture.Width / 2 + 15);
            this.shadow_origin = new Vector2(texture.Width / 2 / 2, texture.Height / 2);

            FixtureDef fdef = new FixtureDef();
            fdef.shape = getShape();
            fdef.density = 1;
            fdef.restitution = 0;

            BodyDef _def = new BodyDef();
            _def.type = BodyType.Static;
            _def.position = new Vector2(this.position.X / MainGame.pixel_in_meter, this.position.Y / MainGame.pixel_in_meter);
            body = MainGame.world.CreateBody(_def);
            body.CreateFixture(fdef);
            body.SetUserData(this);

        }

        /// <summary>
        /// SetAsBox takes half-extents, hence the division by 2. The box is 101 by 105 pixels,
        /// trimmed by 8 pixels on each axis when BodyNum is above zero; with BodyNum 0 from the
        /// constructor and size (1, 1), the half-extents are 50.5 and 52.5 pixels before
        /// conversion.
        /// </summary>
        public virtual Shape getShape() {
            PolygonShape shape = new PolygonShape();
            shape.SetAsBox((101-(BodyNum > 0 ? 8 : 0)) / MainGame.pixel_in_meter * this.size.X/2, (105-(BodyNum > 0 ? 8 : 0)) / MainGame.pixel_in_meter * this.size.Y/2);
            return shape;
        }

        protected override void CollideSound(float volume) {
            GameBase.PlaySound("qb1", volume);
        }
    }

    public class Halloween3 : ComplexGameEntity {
        Vector2 shadow_origin;

        public Halloween3() {
            this.stackable = true;
            this.BodyNum = 0;
            this.texture = GameRoot.textures["halloween3"];
            face_positions = new Vector2[] {
                new Vector2(34, 19), 
                new Vector2(24, 32),  
                new Vector2(31, 18),  
                new Vector2(34, 14), 
                new Vector2(25, 20),
                new Vector2(27, 20)                                                
            };

        }

        /// <summary>
        /// Returns the outline as four triangles that all share the vertex (1.92, 1.16). Each
        /// triangle is convex on its own, as Box2D polygons must be, so together they can cover an
        /// outline one polygon could not. These values are not divided by pixel_in_meter or scaled
        /// by size here.
        /// </summary>
        protected override Vector2[][] getShape() {
            return new Vector2[][] {
                new Vector2[]{new Vector2(0.28f, 4.8f),new Vector2(0.2f, 4.2f),new Vector2(1.92f, 1.16f) },  
                new Vector2[]{new Vector2(4.68f, 4.88f),new Vector2(0.28f, 4.8f),new Vector2(1.92f, 1.16f)},   
                new Vector2[]{new Vector2(4.88f, 4.08f), new Vector2(4.68f, 4.88f), new Vector2(1.92f, 1.16f) },                                                            
                new Vector2[]{ new Vector2(1.92f, 1.16f), new Vector2(3.16f, 1.08f), new Vector2(4.88f, 4.08f) }
                
            }; ;
        }
        protected override void CollideSound(float volume) {
            GameBase.PlaySound("qb1", volume);
        }

      
        
    }
}
