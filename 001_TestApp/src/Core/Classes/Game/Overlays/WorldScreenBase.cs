/*
 * Base overlay for the playing world, keeping static level and editor flags and offering methods
 * with Box2D contact callback signatures. BeginContact tells both entities of a new touching
 * contact and may play one collision sound, and EndContact tells both when it ends. update steps
 * every entity in MainGame.entities and, when set_awake is raised, wakes every body once and
 * lowers the flag again. PlayLevel, LoadLevel, CheckLevel and the editor-button getters do nothing
 * or return null here, so subclasses supply the real behaviour.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using OpenTK.Graphics.ES11;
using Core.Classes.Render;
using Core.Classes.Platform;
using System.Xml.Linq;
using Core.Classes.Game.Enities;
using Core.Classes.Render.Assets;
using System.Diagnostics.Contracts;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;

namespace Core.Classes.Game.Overlays
{ 
	public class WorldScreenBase : Overlay
	{

		
		public static int current_level=1;
		public static bool editor = false;
		public static bool edit_state = true;
		public static bool editing=false;
		
		private Contact contact;
		private int counter;
		private float max_manifold;
		private Manifold manifold;
		public static XElement custom_level_data;
		private Entity collision_entity_a;
		private Entity collision_entity_b;
		private WorldManifold world_manifold;
		/// <summary>
		/// Raised elsewhere to wake all bodies on the next update; update clears it after one pass.
		/// </summary>
		public static bool set_awake;
		public float DefaultObjectScale = 0.5f;
		
		public virtual void assignAchievements ()
		{

		}

		public void BeginContact (Contact contact)
		{

			if (contact.IsTouching ()) {

				// Each body's user data must be an Entity, otherwise the cast throws.
				Entity e = (Entity)contact.GetFixtureA ().GetBody ().GetUserData ();
				Entity c = (Entity)contact.GetFixtureB ().GetBody ().GetUserData ();
				contact.GetManifold (out manifold);

				// Both entities get the first manifold point's normal impulse; the last argument
				// is true for fixture A's entity and false for fixture B's.
				e.initCollision (c, manifold._points [0].NormalImpulse, true);
				c.initCollision (e, manifold._points [0].NormalImpulse, false);

				// Collision state is set even for inactive bodies; only the sound step is skipped
				// for them.
				if (!e.body.IsActive () || !c.body.IsActive ()) {
					return;
				}

				contact.GetWorldManifold (ref world_manifold);

				Microsoft.Xna.Framework.Vector2 p = world_manifold._points [0];

				Microsoft.Xna.Framework.Vector2 va = e.body.GetLinearVelocityFromWorldPoint (p);
				Microsoft.Xna.Framework.Vector2 vb = c.body.GetLinearVelocityFromWorldPoint (p);


				// Only one sound is played per contact, and A's downward-facing speed is checked
				// first; B's entity plays only when A's Y velocity is 5 or less.
				if (va.Y > 5f) {
					// The 150 ms throttle uses the other entity's timestamp, so if c last sounded
					// at 1000 ms and now is 1100 ms, no sound plays.
					if (c.last_sound == null || ( MainGame.TotalGameTime - c.last_sound.Value ).TotalMilliseconds>150) {
						c.last_sound = MainGame.TotalGameTime;
						e.playCollision (c, va.Y);
					}
				} else if (vb.Y > 5f) {
					if (e.last_sound == null || ( MainGame.TotalGameTime - e.last_sound.Value ).TotalMilliseconds>150) {
						e.last_sound = MainGame.TotalGameTime;
						c.playCollision (e, vb.Y);
					}

				}

			}

		}

		public void EndContact (Contact contact)
		{
			
			// Unlike BeginContact there is no touching check, so every ended contact is reported
			// to both entities.
			collision_entity_a = (Entity)contact.GetFixtureA ().GetBody ().GetUserData ();
			collision_entity_b = (Entity)contact.GetFixtureB ().GetBody ().GetUserData ();

			collision_entity_a.endCollidesWith (collision_entity_b, contact);
			collision_entity_b.endCollidesWith (collision_entity_a, contact);
		}

		
		public void PostSolve (Contact contact, ref ContactImpulse impulse)
		{

		}


		public void PreSolve(Contact contact, ref Manifold oldManifold)
		{
		}
		
		public override void update ()
		{

			foreach (Entity e in MainGame.entities) {
				// Bodies are woken before each entity updates, so updates see awake bodies on that
				// pass.
				if (set_awake) {
					e.body.SetAwake (true);
				}
				e.update ();

			}

			if (set_awake) {
				set_awake = false;
			}
		}
			
		public virtual void PlayLevel (Overlay overlay, XElement data)
		{

		}
		
		public virtual void LoadLevel (IEnumerable<XElement> elements, Core.Classes.Render.Assets.AssetGroup bg_overlay_asset, bool editor)
		{

		}
		
		public virtual string CheckLevel (List<Core.Classes.Game.Enities.Entity> Entities, bool publish)
		{
			// The default reports nothing; overrides decide what a non-null string means.
			return null;
		}
		
		public virtual Entity[] GetEditorButtons ()
		{
			return null;
		}
		
		public virtual Entity[][] GetExtraEditorButtons ()
		{
			return null;
		}
}



}
