/*
 * Single-body pivot marker that collides with nothing itself. After each reposition it finds the
 * first overlapping fixture whose entity is a world object and not another joint, and destroys any
 * joint it already held. If it found something, it creates a motorized revolute joint between that
 * body and its own and turns its texture green. Removing the joint turns it red again. Subclasses
 * change the joint through getJointType and setJoint.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
using Box2D.XNA;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;

namespace TestApp.Classes.Game.Enities.Joints
{
	public class JointEntity : BasicEntity
	{

		public Joint joint;

		public JointEntity()
			: base() 
		{
			texture = GameRoot.textures["editor/joint_red"]; 
			order = 99;
		}

		public override void update()
		{
			base.update();
		}

		public override void init() 
		{
			base.init();

			destructable = false;
		}

		protected override FixtureDef getFixtureDef()
		{
			FixtureDef fixture_def = base.getFixtureDef();
			fixture_def.filter.maskBits = 0; // 0 allways
			return fixture_def;
		}

		public override string getName()
		{
			return "Pivot\nJoint(L)";
		}

		public override void afterReposition()
		{
			base.afterReposition();
			Helper.CollisionTest collide = test =>
			{
				// Relies on every body storing its entity as user data, as BasicEntity.init does.
				Entity found = (Entity)test.GetBody().GetUserData();
				if ((!(found is JointEntity)) && found.world_object)
				{
					return true;
				}

				return false;
			};

			Fixture a = Helper.FixtureColliding(body.GetFixtureList(), collide);
			
			// Removing first means a reposition that finds nothing leaves the marker unjoined
			// rather than holding a stale joint.
			removeJoint();

			if (a != null)
			{
				setJoint(getJointType(a.GetBody()));
			}
		}

		protected virtual void setJoint(JointDef joint_def)
		{
			if (joint_def != null)
			{
				joint = MainGame.world.CreateJoint(joint_def);
				texture = GameRoot.textures["editor/joint_green"];
				asset.asset = texture.name;
				asset.render_object.texture = texture;
			}
		}

		protected virtual void removeJoint()
		{
			if (joint != null)
			{
				MainGame.world.DestroyJoint(joint);
			}

			joint = null;

			texture = GameRoot.textures["editor/joint_red"];
			asset.asset = texture.name;
			asset.render_object.texture = texture;
		}

		public override void remove()
		{
			removeJoint();
			base.remove();
		}

		protected virtual JointDef getJointType(Body found_body)
		{
			RevoluteJointDef jointDef = new RevoluteJointDef();
			// The found body is body A and the marker's body is body B, anchored at the marker's
			// position; motor speed 1 with torque up to 1000 turns it.
			jointDef.Initialize(found_body, body, body.Position);
			jointDef.enableLimit = false;
			jointDef.maxMotorTorque = 1000;
			jointDef.motorSpeed = 1;
			jointDef.enableMotor  = true;

			return jointDef;
		}

		public override void SetEditMode(Overlay overlay, bool editing)
		{
			base.SetEditMode(overlay, editing);
			if (!editing)
			{
				overlay.RemoveAsset(this.asset);
			}
			else
			{
				if (!overlay.assets.Contains(this.asset))
				{
					overlay.AddAsset(this.asset);
				}
			}
		}
	}
}
