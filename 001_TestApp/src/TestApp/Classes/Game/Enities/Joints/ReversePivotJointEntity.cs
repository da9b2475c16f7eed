/*
 * Pivot marker identical to JointEntity except that its motor turns the other way.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;
using Box2D.XNA;
using Core.Classes.Game;

namespace TestApp.Classes.Game.Enities.Joints
{
	public class ReversePivotJointEntity : JointEntity
	{
		protected override JointDef getJointType(Body found_body)
		{
			RevoluteJointDef jointDef = new RevoluteJointDef();
			jointDef.Initialize(found_body, body, body.Position);
			jointDef.enableLimit = false;
			jointDef.maxMotorTorque = 1000;
			// Negative speed reverses the rotation direction of the base pivot's motor.
			jointDef.motorSpeed = -1;
			jointDef.enableMotor = true;

			return jointDef;
		}

		public override string getName()
		{
			return "Pivot\nJoint(R)";
		}
	}
}
