/*
 * Distance joint pair made springy: soft at 2.5 Hz with 0.5 damping, and the connected bodies no
 * longer collide with each other.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
using Box2D.XNA;
using Core.Classes.Game;

namespace TestApp.Classes.Game.Enities.Joints
{
	class SpringJoint : DistanceJointEntity
	{
		protected override JointDef getJointType(Body found_body)
		{
			DistanceJointDef joint = base.getJointType(found_body) as DistanceJointDef;
			if (joint != null)
			{
				joint.collideConnected = false;
				joint.frequencyHz = 2.5f;
				joint.dampingRatio = 0.5f;
				// Rest length is half the current distance between the bodies: 4 meters apart
				// gives 2, so the spring starts stretched.
				joint.length = Vector2.Distance(joint_body.Position, child.joint_body.Position) / 2;
			}

			return joint;
		}

		public override string getName()
		{
			return "Spring\nJoint";
		}
	}
}
