// Replaces Box2D.XNA: rigid bodies, their definition and mass.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class BodyDef
	{
		public BodyType type = BodyType.Static;
		public Vector2 position;
		public bool fixedRotation;
	}

	internal struct Transform
	{
		public Vector2 p;
		public float c, s;

		public Vector2 Apply(Vector2 v)
		{
			return p + MathUtils.Rotate(v, c, s);
		}
	}

	public class Body
	{
		internal World _world;
		internal BodyType _type;
		internal Transform _xf;
		internal float _angle;
		internal Vector2 _localCenter, _center;
		internal Vector2 _v;
		internal float _w;
		internal float _invMass, _invI;
		internal bool _fixedRotation, _active = true, _awake = true, _destroyed;
		internal float _sleepTime;
		internal Fixture _fixtureList;
		internal object _userData;
		internal int _island;

		internal Body(World world, BodyDef def)
		{
			_world = world;
			_type = def.type;
			_fixedRotation = def.fixedRotation;
			SetTransform(def.position, 0);
			ResetMassData();
		}

		public Vector2 Position
		{
			get { return _xf.p; }
		}

		public float Rotation
		{
			get { return _angle; }
			set { SetTransform(_xf.p, value); }
		}

		public Vector2 GetPosition()
		{
			return _xf.p;
		}

		public Vector2 GetWorldCenter()
		{
			return _center;
		}

		public object GetUserData()
		{
			return _userData;
		}

		public void SetUserData(object data)
		{
			_userData = data;
		}

		public Fixture GetFixtureList()
		{
			return _fixtureList;
		}

		public bool IsActive()
		{
			return _active;
		}

		public Fixture CreateFixture(FixtureDef def)
		{
			Fixture f = new Fixture { _body = this, _shape = def.shape, _density = def.density, _friction = def.friction, _restitution = def.restitution, _isSensor = def.isSensor, _filter = def.filter };
			f._next = _fixtureList;
			_fixtureList = f;
			f.Synchronize();
			if (def.density > 0)
			{
				ResetMassData();
			}
			return f;
		}

		public Fixture CreateFixture(Shape shape, float density)
		{
			return CreateFixture(new FixtureDef { shape = shape, density = density });
		}

		// Mass, centre and rotational inertia from the fixtures' shapes and densities; a dynamic body without any weighs 1 kg.
		public void ResetMassData()
		{
			float mass = 0, inertia = 0;
			Vector2 sum = Vector2.Zero;
			for (Fixture f = _fixtureList; f != null && _type == BodyType.Dynamic; f = f._next)
			{
				float m, i;
				Vector2 c;
				f._shape.ComputeMass(f._density, out m, out c, out i);
				mass += m;
				sum += m * c;
				inertia += i;
			}
			_localCenter = mass > 0 ? sum / mass : Vector2.Zero;
			inertia -= mass * _localCenter.LengthSquared();
			_invMass = _type != BodyType.Dynamic ? 0 : mass > 0 ? 1 / mass : 1;
			_invI = inertia > 0 && !_fixedRotation ? 1 / inertia : 0;
			// Box2D also corrects the linear velocity here for the shift of the centre, adding the
			// angular velocity crossed with that shift; this stub leaves the velocities unchanged.
			_center = _xf.Apply(_localCenter);
		}

		public void SetType(BodyType type)
		{
			if (_type == type)
			{
				return;
			}
			_type = type;
			ResetMassData();
			if (type == BodyType.Static)
			{
				_v = Vector2.Zero;
				_w = 0;
			}
			_world.DestroyContacts(this, null);
			SetAwake(true);
		}

		public void SetActive(bool active)
		{
			if (_active == active)
			{
				return;
			}
			_active = active;
			if (!active)
			{
				_world.DestroyContacts(this, null);
			}
			else
			{
				SetAwake(true);
			}
		}

		public void SetAwake(bool awake)
		{
			if (awake)
			{
				_sleepTime = 0;
			}
			else
			{
				_v = Vector2.Zero;
				_w = 0;
			}
			_awake = awake;
		}

		public void SetLinearVelocity(Vector2 v)
		{
			if (_type == BodyType.Dynamic)
			{
				_v = v;
				SetAwake(_awake || v != Vector2.Zero);
			}
		}

		public void SetAngularVelocity(float w)
		{
			if (_type == BodyType.Dynamic)
			{
				_w = w;
				SetAwake(_awake || w != 0);
			}
		}

		public Vector2 GetLinearVelocityFromWorldPoint(Vector2 point)
		{
			return _v + MathUtils.Cross(_w, point - _center);
		}

		public void SetTransform(Vector2 position, float angle)
		{
			// Box2D's SetTransform leaves the sleep state alone and looks for new contacts at
			// once; this stub wakes the body, and its new contacts wait for the next step.
			SetAwake(true);
			_angle = angle;
			_xf.p = position;
			_xf.c = (float)Math.Cos(angle);
			_xf.s = (float)Math.Sin(angle);
			_center = _xf.Apply(_localCenter);
			for (Fixture f = _fixtureList; f != null; f = f._next)
			{
				f.Synchronize();
			}
		}

		// Moves the body so that its centre of mass lies at the given point.
		internal void SetCenter(Vector2 center, float angle)
		{
			_angle = angle;
			_xf.c = (float)Math.Cos(angle);
			_xf.s = (float)Math.Sin(angle);
			_xf.p = center - MathUtils.Rotate(_localCenter, _xf.c, _xf.s);
			_center = center;
		}

		internal Vector2 ToLocal(Vector2 point)
		{
			return MathUtils.RotateBack(point - _xf.p, _xf.c, _xf.s);
		}
	}
}
