// Replaces Box2D.XNA: joints (revolute, distance/spring, prismatic) solved as velocity and position constraints.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class JointDef
	{
		public Body bodyA;
		public Body bodyB;
		public bool collideConnected;
		internal Vector2 localAnchorA;
		internal Vector2 localAnchorB;
	}

	public class RevoluteJointDef : JointDef
	{
		public bool enableLimit;
		public bool enableMotor;
		public float maxMotorTorque;
		public float motorSpeed;

		public void Initialize(Body bA, Body bB, Vector2 anchor)
		{
			bodyA = bA;
			bodyB = bB;
			localAnchorA = bA.ToLocal(anchor);
			localAnchorB = bB.ToLocal(anchor);
		}
	}

	public class DistanceJointDef : JointDef
	{
		public float length = 1;
		public float frequencyHz;
		public float dampingRatio;

		public void Initialize(Body bA, Body bB, Vector2 anchorA, Vector2 anchorB)
		{
			bodyA = bA;
			bodyB = bB;
			localAnchorA = bA.ToLocal(anchorA);
			localAnchorB = bB.ToLocal(anchorB);
			length = Vector2.Distance(anchorA, anchorB);
		}
	}

	public class PrismaticJointDef : JointDef
	{
		internal Vector2 localAxisA;
		internal float referenceAngle;
		public bool enableLimit;
		public float lowerTranslation;
		public float upperTranslation;
		public bool enableMotor;
		public float motorSpeed;

		public void Initialize(Body bA, Body bB, Vector2 anchor, Vector2 axis)
		{
			bodyA = bA;
			bodyB = bB;
			localAnchorA = bA.ToLocal(anchor);
			localAnchorB = bB.ToLocal(anchor);
			localAxisA = MathUtils.RotateBack(Vector2.Normalize(axis), bA._xf.c, bA._xf.s);
			referenceAngle = bB._angle - bA._angle;
		}
	}

	public abstract class Joint
	{
		internal Body _bodyA, _bodyB;
		internal bool _collideConnected;
		internal Vector2 _localAnchorA, _localAnchorB;
		// Anchor arms from the centres of mass, set each step.
		internal Vector2 _rA, _rB;

		internal Joint(JointDef def)
		{
			_bodyA = def.bodyA;
			_bodyB = def.bodyB;
			_collideConnected = def.collideConnected;
			_localAnchorA = def.localAnchorA;
			_localAnchorB = def.localAnchorB;
		}

		public Body GetBodyA()
		{
			return _bodyA;
		}

		public Body GetBodyB()
		{
			return _bodyB;
		}

		// Sets the arms and answers the offset from anchor A to anchor B.
		internal Vector2 ComputeArms()
		{
			_rA = MathUtils.Rotate(_localAnchorA - _bodyA._localCenter, _bodyA._xf.c, _bodyA._xf.s);
			_rB = MathUtils.Rotate(_localAnchorB - _bodyB._localCenter, _bodyB._xf.c, _bodyB._xf.s);
			return _bodyB._center + _rB - _bodyA._center - _rA;
		}

		internal abstract void InitVelocity(float dt);
		internal abstract void SolveVelocity(float dt);
		internal abstract void SolvePosition();

		// Impulse p on B and -p on A with the angular impulses it makes about each centre, as a velocity or a position step.
		internal void Push(Vector2 p, float angularA, float angularB, bool position)
		{
			Body a = _bodyA, b = _bodyB;
			if (position)
			{
				a.SetCenter(a._center - a._invMass * p, a._angle - a._invI * angularA);
				b.SetCenter(b._center + b._invMass * p, b._angle + b._invI * angularB);
				return;
			}
			a._v -= a._invMass * p;
			a._w -= a._invI * angularA;
			b._v += b._invMass * p;
			b._w += b._invI * angularB;
		}

		// Inverse mass felt by an impulse along dir (unit, or zero for a pure turn) with angular factors sA and sB.
		internal float K(Vector2 dir, float sA, float sB)
		{
			return (_bodyA._invMass + _bodyB._invMass) * dir.LengthSquared() + _bodyA._invI * sA * sA + _bodyB._invI * sB * sB;
		}

		// Impulse along dir with angular factors sA and sB that removes the rate (or error) c.
		internal void Push1(Vector2 dir, float sA, float sB, float c, bool position)
		{
			float k = K(dir, sA, sB);
			if (k > 0)
			{
				Push(-c / k * dir, -c / k * sA, -c / k * sB, position);
			}
		}

		// Point-to-point impulse that removes the anchors' relative velocity (or offset) c in both directions.
		internal void Push2(Vector2 c, bool position)
		{
			float mA = _bodyA._invMass, mB = _bodyB._invMass, iA = _bodyA._invI, iB = _bodyB._invI;
			float k11 = mA + mB + iA * _rA.Y * _rA.Y + iB * _rB.Y * _rB.Y;
			float k12 = -iA * _rA.X * _rA.Y - iB * _rB.X * _rB.Y;
			float k22 = mA + mB + iA * _rA.X * _rA.X + iB * _rB.X * _rB.X;
			float det = k11 * k22 - k12 * k12;
			if (det != 0)
			{
				Vector2 p = -new Vector2(k22 * c.X - k12 * c.Y, k11 * c.Y - k12 * c.X) / det;
				Push(p, MathUtils.Cross(_rA, p), MathUtils.Cross(_rB, p), position);
			}
		}

		internal Vector2 RelativeVelocity()
		{
			return _bodyB._v + MathUtils.Cross(_bodyB._w, _rB) - _bodyA._v - MathUtils.Cross(_bodyA._w, _rA);
		}
	}

	public class RevoluteJoint : Joint
	{
		private bool _enableMotor;
		private float _maxMotorTorque, _motorSpeed, _motorImpulse;

		internal RevoluteJoint(RevoluteJointDef def) : base(def)
		{
			_enableMotor = def.enableMotor;
			_maxMotorTorque = def.maxMotorTorque;
			_motorSpeed = def.motorSpeed;
		}

		internal override void InitVelocity(float dt)
		{
			ComputeArms();
			_motorImpulse = 0;
		}

		internal override void SolveVelocity(float dt)
		{
			float iSum = _bodyA._invI + _bodyB._invI;
			if (_enableMotor && iSum > 0)
			{
				// Turns B against A at the motor speed with at most the motor torque.
				float old = _motorImpulse, max = _maxMotorTorque * dt;
				_motorImpulse = MathHelper.Clamp(old - (_bodyB._w - _bodyA._w - _motorSpeed) / iSum, -max, max);
				Push(Vector2.Zero, _motorImpulse - old, _motorImpulse - old, false);
			}
			Push2(RelativeVelocity(), false);
		}

		internal override void SolvePosition()
		{
			Push2(ComputeArms(), true);
		}
	}

	public class DistanceJoint : Joint
	{
		private float _length, _frequencyHz, _dampingRatio;
		private Vector2 _u;
		private float _gamma, _bias, _impulse;

		internal DistanceJoint(DistanceJointDef def) : base(def)
		{
			_length = def.length;
			_frequencyHz = def.frequencyHz;
			_dampingRatio = def.dampingRatio;
		}

		// Sets the direction between the anchors and answers how far their distance is from the length.
		private float Prepare()
		{
			Vector2 d = ComputeArms();
			float len = d.Length();
			_u = len > 0.005f ? d / len : Vector2.Zero;
			return len - _length;
		}

		private float Mass()
		{
			float k = K(_u, MathUtils.Cross(_rA, _u), MathUtils.Cross(_rB, _u));
			return k > 0 ? 1 / k : 0;
		}

		internal override void InitVelocity(float dt)
		{
			float c = Prepare(), m = Mass();
			_impulse = 0;
			_gamma = 0;
			_bias = 0;
			if (_frequencyHz > 0 && m > 0)
			{
				// A spring: stiffness and damping from the frequency and damping ratio of the joined mass.
				float omega = 2 * MathHelper.Pi * _frequencyHz;
				_gamma = 1 / (dt * (2 * m * _dampingRatio * omega + dt * m * omega * omega));
				_bias = c * dt * m * omega * omega * _gamma;
			}
		}

		internal override void SolveVelocity(float dt)
		{
			float m = Mass();
			m = m > 0 ? 1 / (1 / m + _gamma) : 0;
			float impulse = -m * (Vector2.Dot(_u, RelativeVelocity()) + _bias + _gamma * _impulse);
			_impulse += impulse;
			Push(impulse * _u, impulse * MathUtils.Cross(_rA, _u), impulse * MathUtils.Cross(_rB, _u), false);
		}

		internal override void SolvePosition()
		{
			if (_frequencyHz == 0)
			{
				float c = MathHelper.Clamp(Prepare(), -0.2f, 0.2f);
				Push1(_u, MathUtils.Cross(_rA, _u), MathUtils.Cross(_rB, _u), c, true);
			}
		}
	}

	public class PrismaticJoint : Joint
	{
		private Vector2 _localAxisA, _axis, _perp;
		private float _referenceAngle, _lower, _upper, _translation, _lowerImpulse, _upperImpulse;
		private bool _enableLimit;
		// Angular factors of the perpendicular and axial impulses about A and B.
		private float _s1, _s2, _a1, _a2;

		internal PrismaticJoint(PrismaticJointDef def) : base(def)
		{
			_localAxisA = def.localAxisA;
			_referenceAngle = def.referenceAngle;
			_enableLimit = def.enableLimit;
			_lower = def.lowerTranslation;
			_upper = def.upperTranslation;
		}

		// Sets axis and factors and answers the offset between the anchors.
		private Vector2 Prepare()
		{
			Vector2 d = ComputeArms();
			_axis = MathUtils.Rotate(_localAxisA, _bodyA._xf.c, _bodyA._xf.s);
			_perp = new Vector2(-_axis.Y, _axis.X);
			_s1 = MathUtils.Cross(d + _rA, _perp);
			_s2 = MathUtils.Cross(_rB, _perp);
			_a1 = MathUtils.Cross(d + _rA, _axis);
			_a2 = MathUtils.Cross(_rB, _axis);
			return d;
		}

		private float Rate(Vector2 dir, float sA, float sB)
		{
			return Vector2.Dot(dir, _bodyB._v - _bodyA._v) + _bodyB._w * sB - _bodyA._w * sA;
		}

		internal override void InitVelocity(float dt)
		{
			Vector2 d = Prepare();
			_translation = Vector2.Dot(_axis, d);
			_lowerImpulse = 0;
			_upperImpulse = 0;
		}

		// One-sided limit on the axis (sign 1 keeps the translation above the lower limit, -1 below the upper);
		// the bodies may close the remaining gap within this step.
		private float Limit(float accumulated, float gap, float sign, float dt)
		{
			float impulse = Math.Max(accumulated - (sign * Rate(_axis, _a1, _a2) + (gap > 0 ? gap : 0.2f * gap) / dt) / K(_axis, _a1, _a2), 0);
			float delta = sign * (impulse - accumulated);
			Push(delta * _axis, delta * _a1, delta * _a2, false);
			return impulse;
		}

		internal override void SolveVelocity(float dt)
		{
			if (_enableLimit)
			{
				_lowerImpulse = Limit(_lowerImpulse, _translation - _lower, 1, dt);
				_upperImpulse = Limit(_upperImpulse, _upper - _translation, -1, dt);
			}
			Push1(_perp, _s1, _s2, Rate(_perp, _s1, _s2), false);
			Push1(Vector2.Zero, 1, 1, _bodyB._w - _bodyA._w, false);
		}

		internal override void SolvePosition()
		{
			Vector2 d = Prepare();
			Push1(_perp, _s1, _s2, Vector2.Dot(_perp, d), true);
			Push1(Vector2.Zero, 1, 1, _bodyB._angle - _bodyA._angle - _referenceAngle, true);
		}
	}
}
