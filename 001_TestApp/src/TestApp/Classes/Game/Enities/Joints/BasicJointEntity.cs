/*
 * Revolute joint marker with its motor disabled, so the connected bodies turn freely. On each
 * reposition it looks for up to two overlapping fixtures whose entities are world objects and not
 * joints, and drops any previous joint. It then joins the two bodies at the marker's position, or
 * joins a single found body to the marker's own body.
 */
using System;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;
using Box2D.XNA;
using Core.Classes.Game;
using Core.Classes.Game.Overlays;

namespace TestApp.Classes.Game.Enities.Joints
{
	public class BasicJointEntity : JointEntity
	{

		protected override JointDef getJointType(Body found_body)
		{
			RevoluteJointDef joint = new RevoluteJointDef();
			joint.Initialize(found_body, body, body.Position);
			joint.enableLimit = false;
			joint.maxMotorTorque = 1000;
			joint.motorSpeed = 1;
			joint.enableMotor = false;

			return joint;
		}

		protected JointDef getJointType(Body found_body, Body found_body2)
		{
			RevoluteJointDef joint = new RevoluteJointDef();
			joint.Initialize(found_body, found_body2, body.Position);
			joint.enableLimit = false;
			joint.maxMotorTorque = 1000;
			joint.motorSpeed = 1;
			joint.enableMotor = false;

			return joint;
		}

		public override void afterReposition()
		{
			base.afterReposition();
			Helper.CollisionTest collide = test =>
			{
				Entity found = (Entity)test.GetBody().GetUserData();
				if ((!(found is JointEntity)) && found.world_object)
				{
					return true;
				}

				return false;
			};

			Fixture a = Helper.FixtureColliding(body.GetFixtureList(), collide);

			Helper.CollisionTest collide_other = test =>
			{
				Entity found = (Entity)test.GetBody().GetUserData();
				// Skipping fixture a keeps the second query from returning the same fixture again.
				if ((!(found is JointEntity)) && found.world_object && (!test.Equals(a)))
				{
					return true;
				}

				return false;
			};

			Fixture b = Helper.FixtureColliding(body.GetFixtureList(), collide_other);

			removeJoint();

			// With no overlap at all, the old joint stays removed and none is created.
			if (a != null && b != null)
			{
				setJoint(getJointType(a.GetBody(), b.GetBody()));
			}
			else if (a != null)
			{
				setJoint(getJointType(a.GetBody()));
			}
		}

		public override string getName()
		{
			return "Free\nJoint";
		}
	}
}
