/*
 * Turns a textured entity into a static Box2D body. init centres the origin on the texture and
 * builds a fixture through the overridable getFixtureDef and getShape. It then stores the entity
 * as the body's user data, so collision queries can map fixtures back to entities. Subclasses
 * assign texture in their constructors because init reads its size.
 */
using System.Xml.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Core.Classes.Game.Enities;
using Core.Classes.Game.Overlays;
using Core.Classes.Platform;

namespace Core.Classes.Game.Enities
{
	public class BasicEntity: Entity
	{
		protected FixtureDef fixture_def;

		public BasicEntity()
			: base()
		{

		}

		public override void init()
		{
			base.init();

			Origin = new Vector2 (
				texture.Width / 2,
				texture.Height / 2
			);

			fixture_def = getFixtureDef();

			BodyDef body_def = new BodyDef();
			body_def.type = BodyType.Static;
			// Box2D works in meters, so the pixel position is divided by the pixels-per-meter
			// scale.
			body_def.position = new Vector2(position.X / MainGame.pixel_in_meter, position.Y / MainGame.pixel_in_meter);

			body = MainGame.world.CreateBody(body_def);
			body.CreateFixture(fixture_def);
			body.SetUserData(this);
		}

		protected virtual FixtureDef getFixtureDef()
		{
			FixtureDef fixture_def = new FixtureDef
			{
				shape = getShape(),
				density = 1
			};

			return fixture_def;
		}

		public virtual Shape getShape()
		{
			PolygonShape dynamicBox = new PolygonShape();
			// SetAsBox takes half-extents: a 64-pixel texture at size 1 gives a half-width of 32
			// pixels in meters.
			dynamicBox.SetAsBox(
				texture.Width / MainGame.pixel_in_meter * size.X / 2,
					texture.Height / MainGame.pixel_in_meter * size.Y / 2);

			return dynamicBox;
		}

		public override void setBodyType(bool allow_dynamic)
		{
			// Whatever the caller asks, the body is never made dynamic.
			base.setBodyType(false);
		}
	}
}
