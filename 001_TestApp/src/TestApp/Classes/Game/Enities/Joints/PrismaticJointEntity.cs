/*
 * Marker pair that gets a prismatic joint instead of a distance joint, because DistanceJointEntity
 * checks for this type.
 */
using Microsoft.Xna.Framework;
using Core.Classes.Game.Enities;
using Core.Classes.Platform;
using Box2D.XNA;

namespace TestApp.Classes.Game.Enities.Joints
{
	class PrismaticJointEntity : DistanceJointEntity
	{
		public PrismaticJointEntity() : base()
		{
		}
	}
}
