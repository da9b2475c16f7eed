// Replaces Box2D.XNA: the collision shapes (convex polygon, circle, edge) with their bounds, mass and point tests.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public abstract class Shape
	{
		// Polygon and edge vertices (an edge is a two-vertex polygon with both face normals), empty for a circle.
		internal Vector2[] _vertices = new Vector2[0];
		internal Vector2[] _normals = new Vector2[0];

		internal abstract float Radius { get; }

		internal abstract void ComputeMass(float density, out float mass, out Vector2 center, out float inertia);

		internal void SetVertices(Vector2[] vertices, int count)
		{
			_vertices = new Vector2[count];
			Array.Copy(vertices, _vertices, count);
			float area = 0;
			for (int i = 0; i < count; i++)
			{
				area += MathUtils.Cross(_vertices[i], _vertices[(i + 1) % count]);
			}
			if (area < 0)
			{
				// Clockwise input is reversed here; Box2D takes polygon vertices as given and
				// expects them counter-clockwise.
				Array.Reverse(_vertices);
			}
			_normals = new Vector2[count];
			for (int i = 0; i < count; i++)
			{
				Vector2 edge = _vertices[(i + 1) % count] - _vertices[i];
				_normals[i] = Vector2.Normalize(new Vector2(edge.Y, -edge.X));
			}
		}

		internal AABB ComputeAABB(Vector2 p, float c, float s)
		{
			AABB aabb = new AABB();
			if (_vertices.Length == 0)
			{
				aabb.lowerBound = p - new Vector2(Radius);
				aabb.upperBound = p + new Vector2(Radius);
				return aabb;
			}
			aabb.lowerBound = new Vector2(float.MaxValue);
			aabb.upperBound = new Vector2(float.MinValue);
			foreach (Vector2 v in _vertices)
			{
				Vector2 w = p + MathUtils.Rotate(v, c, s);
				aabb.lowerBound = Vector2.Min(aabb.lowerBound, w);
				aabb.upperBound = Vector2.Max(aabb.upperBound, w);
			}
			return aabb;
		}

		// The point is in body coordinates.
		internal bool TestPoint(Vector2 local)
		{
			if (_vertices.Length == 0)
			{
				return local.LengthSquared() <= Radius * Radius;
			}
			if (_vertices.Length < 3)
			{
				return false;
			}
			for (int i = 0; i < _vertices.Length; i++)
			{
				if (Vector2.Dot(_normals[i], local - _vertices[i]) > 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	public class PolygonShape : Shape
	{
		/// <summary>
		/// The skin radius is zero, so bounds are the bare vertices; Box2D gives polygons and edges
		/// a small fixed skin radius.
		/// </summary>
		internal override float Radius { get { return 0; } }

		public void SetAsBox(float hx, float hy)
		{
			SetVertices(new Vector2[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) }, 4);
		}

		public void Set(Vector2[] vertices, int count)
		{
			SetVertices(vertices, count);
		}

		internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
		{
			// Triangle fan around the first vertex: area, centroid and second moment about the origin.
			float area = 0, moment = 0;
			Vector2 sum = Vector2.Zero;
			Vector2 o = _vertices.Length > 0 ? _vertices[0] : Vector2.Zero;
			for (int i = 1; i + 1 < _vertices.Length; i++)
			{
				Vector2 e1 = _vertices[i] - o, e2 = _vertices[i + 1] - o;
				float d = MathUtils.Cross(e1, e2);
				float a = 0.5f * d;
				area += a;
				sum += a * (o + (e1 + e2) / 3f);
				float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
				float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
				// Moment about o, then shifted to the origin through the triangle's centroid.
				Vector2 tc = o + (e1 + e2) / 3f;
				Vector2 tco = (e1 + e2) / 3f;
				moment += d / 12f * (intx2 + inty2) - a * tco.LengthSquared() + a * tc.LengthSquared();
			}
			mass = density * area;
			center = area > 0 ? sum / area : o;
			inertia = density * moment;
		}
	}

	public class EdgeShape : Shape
	{
		internal override float Radius { get { return 0; } }

		public void Set(Vector2 v1, Vector2 v2)
		{
			_vertices = new Vector2[] { v1, v2 };
			Vector2 n = Vector2.Normalize(new Vector2(v2.Y - v1.Y, v1.X - v2.X));
			_normals = new Vector2[] { n, -n };
		}

		internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
		{
			mass = 0;
			inertia = 0;
			center = (_vertices[0] + _vertices[1]) / 2;
		}
	}

	public class CircleShape : Shape
	{
		public float _radius;

		internal override float Radius { get { return _radius; } }

		internal override void ComputeMass(float density, out float mass, out Vector2 center, out float inertia)
		{
			mass = density * MathHelper.Pi * _radius * _radius;
			// Always the body origin; Box2D's circle has a local position that sets its centre.
			center = Vector2.Zero;
			inertia = 0.5f * mass * _radius * _radius;
		}
	}
}
