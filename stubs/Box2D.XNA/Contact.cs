// Replaces Box2D.XNA: contacts between two fixtures, the narrow phase that finds their points, and their impulses.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class Contact
	{
		internal const float TouchSlop = 0.01f, LinearSlop = 0.005f;

		internal Fixture _fixtureA, _fixtureB;
		internal Manifold _manifold;
		internal bool _touching, _destroyed;
		private Vector2[] _rA = new Vector2[2], _rB = new Vector2[2], _localA = new Vector2[2], _localB = new Vector2[2];
		private float[] _normalMass = new float[2], _tangentMass = new float[2], _vn0 = new float[2];
		private Vector2 _localNormal;
		private float _friction, _restitution;

		internal Contact(Fixture a, Fixture b)
		{
			_fixtureA = a;
			_fixtureB = b;
		}

		public Fixture GetFixtureA()
		{
			return _fixtureA;
		}

		public Fixture GetFixtureB()
		{
			return _fixtureB;
		}

		public void GetManifold(out Manifold manifold)
		{
			manifold = _manifold;
		}

		public bool IsTouching()
		{
			return _touching;
		}

		/// <summary>
		/// This stub copies the world points stored by the last Update, and always fills both slots
		/// even when fewer points are in use, so bodies moved since then are not reflected. Box2D
		/// instead recomputes the points from local ones using the bodies' current transforms.
		/// </summary>
		public void GetWorldManifold(ref WorldManifold worldManifold)
		{
			worldManifold._normal = _manifold._normal;
			worldManifold._points[0] = _manifold._points[0].Point;
			worldManifold._points[1] = _manifold._points[1].Point;
		}

		internal bool IsSensor
		{
			get { return _fixtureA._isSensor || _fixtureB._isSensor; }
		}

		// Recomputes the points (keeping the impulses of points made by the same features) and reports changes.
		internal void Update(IContactListener listener, float dt)
		{
			Manifold old = _manifold;
			bool wasTouching = _touching;
			Body a = _fixtureA._body, b = _fixtureB._body;
			_manifold = new Manifold();
			// Sensor contacts get manifold points here just as solid ones do. Box2D gives a sensor
			// contact an empty manifold and only tests for overlap.
			Collide(_fixtureA, _fixtureB, 4 * LinearSlop + (a._v - b._v).Length() * dt, ref _manifold);
			_touching = false;
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				ManifoldPoint p = _manifold._points[i];
				// Touching needs a point closer than TouchSlop, so points found only within the
				// wider maxSep margin do not count. Box2D counts a non-sensor contact as touching
				// as soon as its manifold has any point.
				_touching |= p.Separation < TouchSlop;
				for (int j = 0; j < old._pointCount && !IsSensor; j++)
				{
					if (old._points[j].Id == p.Id)
					{
						p.NormalImpulse = old._points[j].NormalImpulse;
						p.TangentImpulse = old._points[j].TangentImpulse;
					}
				}
				_manifold._points[i] = p;
			}
			if (listener == null)
			{
				return;
			}
			if (_touching && !wasTouching)
			{
				listener.BeginContact(this);
			}
			if (!_touching && wasTouching)
			{
				listener.EndContact(this);
			}
			if (_touching && !IsSensor && !_destroyed)
			{
				listener.PreSolve(this, ref old);
			}
		}

		// The shape's vertices (or, with rotateOnly, its normals) in world coordinates.
		private static Vector2[] ToWorld(Vector2[] local, Body body, bool rotateOnly)
		{
			Vector2[] w = new Vector2[local.Length];
			for (int i = 0; i < w.Length; i++)
			{
				w[i] = rotateOnly ? MathUtils.Rotate(local[i], body._xf.c, body._xf.s) : body._xf.Apply(local[i]);
			}
			return w;
		}

		// Points whose separation is below maxSep; normal from A to B.
		internal static void Collide(Fixture fa, Fixture fb, float maxSep, ref Manifold m)
		{
			Shape sa = fa._shape, sb = fb._shape;
			Body a = fa._body, b = fb._body;
			bool circleA = sa._vertices.Length == 0, circleB = sb._vertices.Length == 0;
			if (circleA && circleB)
			{
				Vector2 d = b._xf.p - a._xf.p;
				float dist = d.Length(), sep = dist - sa.Radius - sb.Radius;
				if (sep > maxSep)
				{
					return;
				}
				Vector2 n = dist > 1e-6f ? d / dist : new Vector2(0, 1);
				m._normal = n;
				AddPoint(ref m, a._xf.p + n * (sa.Radius + sep / 2), sep, 0);
			}
			else if (circleB)
			{
				PolygonCircle(ToWorld(sa._vertices, a, false), ToWorld(sa._normals, a, true), b._xf.p, sb.Radius, maxSep, false, ref m);
			}
			else if (circleA)
			{
				PolygonCircle(ToWorld(sb._vertices, b, false), ToWorld(sb._normals, b, true), a._xf.p, sa.Radius, maxSep, true, ref m);
			}
			else
			{
				Polygons(ToWorld(sa._vertices, a, false), ToWorld(sa._normals, a, true), ToWorld(sb._vertices, b, false), ToWorld(sb._normals, b, true), maxSep, ref m);
			}
		}

		private static void AddPoint(ref Manifold m, Vector2 point, float separation, uint id)
		{
			m._points[m._pointCount++] = new ManifoldPoint { Point = point, Separation = separation, Id = id };
		}

		private static void PolygonCircle(Vector2[] v, Vector2[] normals, Vector2 c, float r, float maxSep, bool flip, ref Manifold m)
		{
			int face = 0;
			float sep = float.MinValue;
			for (int i = 0; i < v.Length; i++)
			{
				float s = Vector2.Dot(normals[i], c - v[i]);
				if (s > sep)
				{
					sep = s;
					face = i;
				}
			}
			if (sep > r + maxSep)
			{
				return;
			}
			// The face's own region, or the region of the nearer end vertex when the centre lies beyond it.
			int next = (face + 1) % v.Length, vertex = -1;
			if (sep > 0 && Vector2.Dot(c - v[face], v[next] - v[face]) < 0)
			{
				vertex = face;
			}
			else if (sep > 0 && Vector2.Dot(c - v[next], v[face] - v[next]) < 0)
			{
				vertex = next;
			}
			Vector2 surface = vertex < 0 ? c - normals[face] * sep : v[vertex], n = vertex < 0 ? normals[face] : Vector2.Normalize(c - surface);
			float separation = Vector2.Dot(c - surface, n) - r;
			if (separation > maxSep)
			{
				return;
			}
			m._normal = flip ? -n : n;
			AddPoint(ref m, surface + n * separation / 2, separation, vertex < 0 ? 0x100 | (uint)face : (uint)vertex);
		}

		private static float MaxSeparation(Vector2[] v1, Vector2[] n1, Vector2[] v2, out int face)
		{
			face = 0;
			float max = float.MinValue;
			for (int i = 0; i < v1.Length; i++)
			{
				float s = float.MaxValue;
				foreach (Vector2 w in v2)
				{
					s = Math.Min(s, Vector2.Dot(n1[i], w - v1[i]));
				}
				if (s > max)
				{
					max = s;
					face = i;
				}
			}
			return max;
		}

		// Keeps the part of segment p1-p2 where dot(d, p) <= o; a cut end takes the id clipId.
		private static bool Clip(ref Vector2 p1, ref Vector2 p2, ref uint id1, ref uint id2, Vector2 d, float o, uint clipId)
		{
			float d1 = Vector2.Dot(d, p1) - o, d2 = Vector2.Dot(d, p2) - o;
			if (d1 > 0 && d2 > 0)
			{
				return false;
			}
			if (d1 > 0)
			{
				p1 += (p2 - p1) * (d1 / (d1 - d2));
				id1 = clipId;
			}
			else if (d2 > 0)
			{
				p2 = p1 + (p2 - p1) * (d1 / (d1 - d2));
				id2 = clipId;
			}
			return true;
		}

		// Separating axes; the face of least penetration is the reference, the other polygon's most opposed face is clipped to it.
		private static void Polygons(Vector2[] va, Vector2[] na, Vector2[] vb, Vector2[] nb, float maxSep, ref Manifold m)
		{
			int faceA, faceB;
			float sepA = MaxSeparation(va, na, vb, out faceA);
			if (sepA > maxSep)
			{
				return;
			}
			float sepB = MaxSeparation(vb, nb, va, out faceB);
			if (sepB > maxSep)
			{
				return;
			}
			bool flip = sepB > sepA + 0.1f * LinearSlop;
			Vector2[] rv = flip ? vb : va, iv = flip ? va : vb, inormals = flip ? na : nb;
			int rf = flip ? faceB : faceA;
			Vector2 n = flip ? nb[rf] : na[rf];
			int inc = 0;
			float min = float.MaxValue;
			for (int i = 0; i < inormals.Length; i++)
			{
				float d = Vector2.Dot(n, inormals[i]);
				if (d < min)
				{
					min = d;
					inc = i;
				}
			}
			Vector2 r1 = rv[rf], r2 = rv[(rf + 1) % rv.Length], t = Vector2.Normalize(r2 - r1);
			Vector2 p1 = iv[inc], p2 = iv[(inc + 1) % iv.Length];
			uint id1 = 0, id2 = 1;
			if (!Clip(ref p1, ref p2, ref id1, ref id2, -t, -Vector2.Dot(t, r1), 2) || !Clip(ref p1, ref p2, ref id1, ref id2, t, Vector2.Dot(t, r2), 3))
			{
				return;
			}
			m._normal = flip ? -n : n;
			uint key = (flip ? 1u << 24 : 0) | (uint)rf << 16 | (uint)inc << 8;
			float s1 = Vector2.Dot(n, p1 - r1), s2 = Vector2.Dot(n, p2 - r1);
			if (s1 <= maxSep)
			{
				AddPoint(ref m, p1 - n * s1 / 2, s1, key | id1);
			}
			if (s2 <= maxSep)
			{
				AddPoint(ref m, p2 - n * s2 / 2, s2, key | id2);
			}
		}

		internal void InitVelocity()
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			Vector2 n = _manifold._normal, t = new Vector2(n.Y, -n.X);
			_friction = (float)Math.Sqrt(_fixtureA._friction * _fixtureB._friction);
			_restitution = Math.Max(_fixtureA._restitution, _fixtureB._restitution);
			_localNormal = MathUtils.RotateBack(n, a._xf.c, a._xf.s);
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				ManifoldPoint p = _manifold._points[i];
				_rA[i] = p.Point - a._center;
				_rB[i] = p.Point - b._center;
				_localA[i] = a.ToLocal(p.Point - n * p.Separation / 2);
				_localB[i] = b.ToLocal(p.Point + n * p.Separation / 2);
				_normalMass[i] = 1 / EffectiveMass(_rA[i], _rB[i], n);
				_tangentMass[i] = 1 / EffectiveMass(_rA[i], _rB[i], t);
				_vn0[i] = Vector2.Dot(n, RelativeVelocity(i));
				Apply(i, p.NormalImpulse * n + p.TangentImpulse * t);
			}
		}

		private float EffectiveMass(Vector2 rA, Vector2 rB, Vector2 dir)
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			float ca = MathUtils.Cross(rA, dir), cb = MathUtils.Cross(rB, dir);
			return a._invMass + b._invMass + a._invI * ca * ca + b._invI * cb * cb;
		}

		private Vector2 RelativeVelocity(int i)
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			return b._v + MathUtils.Cross(b._w, _rB[i]) - a._v - MathUtils.Cross(a._w, _rA[i]);
		}

		private void Apply(int i, Vector2 p)
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			a._v -= a._invMass * p;
			a._w -= a._invI * MathUtils.Cross(_rA[i], p);
			b._v += b._invMass * p;
			b._w += b._invI * MathUtils.Cross(_rB[i], p);
		}

		// One pass of friction then non-penetration impulses; a gap may close only as far as it goes this step.
		internal void SolveVelocity(float dt)
		{
			Vector2 n = _manifold._normal, t = new Vector2(n.Y, -n.X);
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				ManifoldPoint p = _manifold._points[i];
				float max = _friction * p.NormalImpulse;
				float impulse = MathHelper.Clamp(p.TangentImpulse - _tangentMass[i] * Vector2.Dot(t, RelativeVelocity(i)), -max, max);
				Apply(i, (impulse - p.TangentImpulse) * t);
				p.TangentImpulse = impulse;
				_manifold._points[i] = p;
			}
			float k11, k12, k22, x1, x2;
			BlockMass(n, out k11, out k12, out k22);
			ManifoldPoint p1 = _manifold._points[0], p2 = _manifold._points[1];
			// Both points of a face at once keep stacks level where one point after the other would tilt them.
			float v1 = Vector2.Dot(n, RelativeVelocity(0)) + Math.Max(p1.Separation, 0) / dt - k11 * p1.NormalImpulse - k12 * p2.NormalImpulse;
			float v2 = Vector2.Dot(n, RelativeVelocity(1)) + Math.Max(p2.Separation, 0) / dt - k12 * p1.NormalImpulse - k22 * p2.NormalImpulse;
			if (_manifold._pointCount == 2 && Lcp(k11, k12, k22, v1, v2, out x1, out x2))
			{
				SetNormalImpulse(0, x1);
				SetNormalImpulse(1, x2);
				return;
			}
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				PushNormal(i, -Math.Max(_manifold._points[i].Separation, 0) / dt);
			}
		}

		// Raises the normal impulse of point i until its normal velocity reaches target, never pulling.
		private void PushNormal(int i, float target)
		{
			float vn = Vector2.Dot(_manifold._normal, RelativeVelocity(i));
			SetNormalImpulse(i, Math.Max(_manifold._points[i].NormalImpulse - _normalMass[i] * (vn - target), 0));
		}

		private void SetNormalImpulse(int i, float impulse)
		{
			ManifoldPoint p = _manifold._points[i];
			Apply(i, (impulse - p.NormalImpulse) * _manifold._normal);
			p.NormalImpulse = impulse;
			_manifold._points[i] = p;
		}

		private void BlockMass(Vector2 n, out float k11, out float k12, out float k22)
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			float a1 = MathUtils.Cross(_rA[0], n), a2 = MathUtils.Cross(_rA[1], n), b1 = MathUtils.Cross(_rB[0], n), b2 = MathUtils.Cross(_rB[1], n);
			float m = a._invMass + b._invMass;
			k11 = m + a._invI * a1 * a1 + b._invI * b1 * b1;
			k22 = m + a._invI * a2 * a2 + b._invI * b2 * b2;
			k12 = m + a._invI * a1 * a2 + b._invI * b1 * b2;
		}

		// Impulses x >= 0 with K x + v >= 0, each point either pushed or left alone: both pushed, only the first,
		// only the second, or none. False when the two points act too much alike (K nearly singular).
		private static bool Lcp(float k11, float k12, float k22, float v1, float v2, out float x1, out float x2)
		{
			float det = k11 * k22 - k12 * k12;
			x1 = (k12 * v2 - k22 * v1) / det;
			x2 = (k12 * v1 - k11 * v2) / det;
			if (k11 * k11 >= 1000 * det)
			{
				return false;
			}
			if (x1 < 0 || x2 < 0)
			{
				x1 = -v1 / k11;
				x2 = 0;
				if (x1 < 0 || k12 * x1 + v2 < 0)
				{
					x1 = 0;
					x2 = -v2 / k22;
					if (x2 < 0 || k12 * x2 + v1 < 0)
					{
						x2 = 0;
					}
				}
			}
			return true;
		}

		// Points that were hit faster than 1 m/s and pushed leave again at the restitution share of that speed.
		internal void ApplyRestitution()
		{
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				if (_restitution > 0 && _vn0[i] < -1 && _manifold._points[i].NormalImpulse > 0)
				{
					PushNormal(i, -_restitution * _vn0[i]);
				}
			}
		}

		// Pushes overlapping bodies apart, a fifth of the overlap beyond the slop at a time.
		internal void SolvePosition()
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			Vector2 n = MathUtils.Rotate(_localNormal, a._xf.c, a._xf.s);
			float[] c = new float[2];
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				Vector2 pA = a._xf.Apply(_localA[i]), pB = b._xf.Apply(_localB[i]);
				c[i] = MathHelper.Clamp(0.2f * (Vector2.Dot(pB - pA, n) + LinearSlop), -0.2f, 0);
				_rA[i] = (pA + pB) / 2 - a._center;
				_rB[i] = (pA + pB) / 2 - b._center;
			}
			float k11, k12, k22, x1, x2;
			BlockMass(n, out k11, out k12, out k22);
			if (_manifold._pointCount == 1 || !Lcp(k11, k12, k22, c[0], c[1], out x1, out x2))
			{
				// One point, or two that act alike: push by the deeper.
				x1 = -Math.Min(c[0], c[1]) / k11;
				x2 = 0;
			}
			Move((x1 + x2) * n, x1 * MathUtils.Cross(_rA[0], n) + x2 * MathUtils.Cross(_rA[1], n), x1 * MathUtils.Cross(_rB[0], n) + x2 * MathUtils.Cross(_rB[1], n));
		}

		// Position step for an impulse p pushing B (and -p pushing A), with its moments about each centre.
		private void Move(Vector2 p, float momentA, float momentB)
		{
			Body a = _fixtureA._body, b = _fixtureB._body;
			if (a._invMass > 0)
			{
				a.SetCenter(a._center - a._invMass * p, a._angle - a._invI * momentA);
			}
			if (b._invMass > 0)
			{
				b.SetCenter(b._center + b._invMass * p, b._angle + b._invI * momentB);
			}
		}

		internal ContactImpulse GetImpulse()
		{
			ContactImpulse impulse = new ContactImpulse();
			for (int i = 0; i < _manifold._pointCount; i++)
			{
				impulse.normalImpulses[i] = _manifold._points[i].NormalImpulse;
			}
			return impulse;
		}
	}
}
