// Replaces Box2D.XNA: fixtures, which attach a shape with its material and collision filter to a body.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class FixtureDef
	{
		public Shape shape;
		public float density;
		public float friction = 0.2f;
		public float restitution;
		public bool isSensor;
		public Filter filter = new Filter { categoryBits = 1, maskBits = 0xFFFF };
	}

	public class Fixture
	{
		internal Body _body;
		internal Fixture _next;
		internal Shape _shape;
		internal float _density, _friction, _restitution;
		internal bool _isSensor;
		internal Filter _filter;
		internal AABB _aabb, _fat;

		public Body GetBody()
		{
			return _body;
		}

		public Fixture GetNext()
		{
			return _next;
		}

		public bool IsSensor()
		{
			return _isSensor;
		}

		public void SetSensor(bool sensor)
		{
			if (_isSensor == sensor)
			{
				return;
			}
			_isSensor = sensor;
			// Touching contacts end now; the next step finds the pair again with its new kind.
			_body._world.DestroyContacts(_body, this);
			_body.SetAwake(true);
		}

		public bool TestPoint(Vector2 point)
		{
			return _shape.TestPoint(_body.ToLocal(point));
		}

		internal void Synchronize()
		{
			// Box2D also sweeps from the previous transform and moves its broad-phase proxy.
			_aabb = _shape.ComputeAABB(_body._xf.p, _body._xf.c, _body._xf.s);
		}
	}
}
