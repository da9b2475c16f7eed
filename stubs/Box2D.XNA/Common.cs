// Replaces Box2D.XNA: the small value types, enums and the contact listener interface of the physics engine.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public enum BodyType
	{
		Static,
		Dynamic
	}

	public struct AABB
	{
		public Vector2 lowerBound;
		public Vector2 upperBound;

		internal bool Overlaps(ref AABB o)
		{
			return lowerBound.X <= o.upperBound.X && o.lowerBound.X <= upperBound.X && lowerBound.Y <= o.upperBound.Y && o.lowerBound.Y <= upperBound.Y;
		}
	}

	public struct Filter
	{
		public ushort categoryBits;
		public ushort maskBits;
	}

	public struct FixedArray2<T>
	{
		private T _value0;
		private T _value1;

		public T this[int index]
		{
			get { return index == 0 ? _value0 : _value1; }
			set { if (index == 0) _value0 = value; else _value1 = value; }
		}
	}

	public struct ManifoldPoint
	{
		public float NormalImpulse;
		internal float TangentImpulse;
		// World point midway between the surfaces, their signed distance, and the features that made it.
		internal Vector2 Point;
		internal float Separation;
		internal uint Id;
	}

	// Points and normal in world coordinates; the normal points from fixture A to fixture B.
	public struct Manifold
	{
		public FixedArray2<ManifoldPoint> _points;
		internal Vector2 _normal;
		internal int _pointCount;
	}

	public struct WorldManifold
	{
		public Vector2 _normal;
		public FixedArray2<Vector2> _points;
	}

	public struct ContactImpulse
	{
		public FixedArray2<float> normalImpulses;
	}

	public struct FixtureProxy
	{
		public Fixture fixture;
	}

	public interface IContactListener
	{
		void BeginContact(Contact contact);
		void EndContact(Contact contact);
		void PreSolve(Contact contact, ref Manifold oldManifold);
		void PostSolve(Contact contact, ref ContactImpulse impulse);
	}

	internal static class MathUtils
	{
		public static float Cross(Vector2 a, Vector2 b)
		{
			return a.X * b.Y - a.Y * b.X;
		}

		public static Vector2 Cross(float s, Vector2 a)
		{
			return new Vector2(-s * a.Y, s * a.X);
		}

		public static Vector2 Rotate(Vector2 v, float c, float s)
		{
			return new Vector2(c * v.X - s * v.Y, s * v.X + c * v.Y);
		}

		public static Vector2 RotateBack(Vector2 v, float c, float s)
		{
			return new Vector2(c * v.X + s * v.Y, -s * v.X + c * v.Y);
		}
	}
}
