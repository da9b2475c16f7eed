// Replaces Box2D.XNA: the world that keeps bodies, contacts and joints and steps them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class World
	{
		private const float SleepTime = 0.5f, SleepLinear = 0.01f, SleepAngular = 2f / 180f * MathHelper.Pi;

		private Vector2 _gravity;
		private bool _allowSleep;
		private List<Body> _bodies = new List<Body>();
		private List<Joint> _joints = new List<Joint>();
		private List<Contact> _contacts = new List<Contact>();
		private HashSet<(Fixture, Fixture)> _pairs = new HashSet<(Fixture, Fixture)>();

		public World(Vector2 gravity, bool doSleep)
		{
			_gravity = gravity;
			_allowSleep = doSleep;
		}

		public IContactListener ContactListener { get; set; }

		public int BodyCount
		{
			get { return _bodies.Count; }
		}

		public Body CreateBody(BodyDef def)
		{
			Body body = new Body(this, def);
			_bodies.Add(body);
			return body;
		}

		public void DestroyBody(Body body)
		{
			if (body._destroyed)
			{
				return;
			}
			body._destroyed = true;
			foreach (Joint joint in _joints.ToArray())
			{
				if (joint._bodyA == body || joint._bodyB == body)
				{
					DestroyJoint(joint);
				}
			}
			DestroyContacts(body, null);
			_bodies.Remove(body);
		}

		public Joint CreateJoint(JointDef def)
		{
			// A def that is neither revolute nor distance is cast to PrismaticJointDef, so any
			// other joint def throws InvalidCastException here, while Box2D also builds mouse,
			// pulley, gear, weld and other joints.
			Joint joint = def is RevoluteJointDef ? new RevoluteJoint((RevoluteJointDef)def) : def is DistanceJointDef ? new DistanceJoint((DistanceJointDef)def) : (Joint)new PrismaticJoint((PrismaticJointDef)def);
			_joints.Add(joint);
			// These contacts end at once; Box2D only flags them and drops them at its next step.
			if (!joint._collideConnected)
			{
				foreach (Contact c in _contacts.ToArray())
				{
					if (Joined(c._fixtureA._body, c._fixtureB._body))
					{
						DestroyContact(c);
					}
				}
			}
			// Box2D does not wake the bodies when a joint is created; this stub does.
			joint._bodyA.SetAwake(true);
			joint._bodyB.SetAwake(true);
			return joint;
		}

		public void DestroyJoint(Joint joint)
		{
			if (_joints.Remove(joint))
			{
				joint._bodyA.SetAwake(true);
				joint._bodyB.SetAwake(true);
			}
		}

		public void QueryAABB(Func<FixtureProxy, bool> callback, ref AABB aabb)
		{
			foreach (Body body in _bodies.ToArray())
			{
				for (Fixture f = body._fixtureList; f != null && body._active; f = f._next)
				{
					// Tested against the fixture's tight bounds; Box2D tests the broad phase's
					// enlarged bounds, so it can report fixtures a little outside the box.
					if (f._aabb.Overlaps(ref aabb) && !callback(new FixtureProxy { fixture = f }))
					{
						return;
					}
				}
			}
		}

		// Ends the contacts of a body, or of one of its fixtures.
		internal void DestroyContacts(Body body, Fixture fixture)
		{
			foreach (Contact c in _contacts.ToArray())
			{
				if (fixture != null ? c._fixtureA == fixture || c._fixtureB == fixture : c._fixtureA._body == body || c._fixtureB._body == body)
				{
					DestroyContact(c);
				}
			}
		}

		private void DestroyContact(Contact c)
		{
			if (c._destroyed)
			{
				return;
			}
			c._destroyed = true;
			_contacts.Remove(c);
			_pairs.Remove((c._fixtureA, c._fixtureB));
			if (c._touching && !c.IsSensor)
			{
				c._fixtureA._body.SetAwake(true);
				c._fixtureB._body.SetAwake(true);
			}
			if (c._touching && ContactListener != null)
			{
				c._touching = false;
				ContactListener.EndContact(c);
			}
		}

		private static bool Moving(Body b)
		{
			return b._type == BodyType.Dynamic && b._awake && b._active;
		}

		private bool Joined(Body a, Body b)
		{
			foreach (Joint j in _joints)
			{
				if (!j._collideConnected && (j._bodyA == a && j._bodyB == b || j._bodyA == b && j._bodyB == a))
				{
					return true;
				}
			}
			return false;
		}

		private bool ShouldCollide(Fixture fa, Fixture fb)
		{
			Body a = fa._body, b = fb._body;
			// Only category and mask bits are tested; Box2D's filter also has a group index that
			// can force or forbid a pair.
			return a != b && (Moving(a) || Moving(b)) && (fa._filter.maskBits & fb._filter.categoryBits) != 0 && (fb._filter.maskBits & fa._filter.categoryBits) != 0 && !Joined(a, b);
		}

		// Sweep over the fixtures' bounds, widened by how far their bodies move in a step, to find new pairs.
		private void FindNewContacts(float dt)
		{
			List<Fixture> fixtures = new List<Fixture>();
			foreach (Body body in _bodies)
			{
				for (Fixture f = body._fixtureList; f != null && body._active; f = f._next)
				{
					Vector2 margin = new Vector2(4 * Contact.LinearSlop + body._v.Length() * dt);
					f._fat = new AABB { lowerBound = f._aabb.lowerBound - margin, upperBound = f._aabb.upperBound + margin };
					fixtures.Add(f);
				}
			}
			fixtures.Sort((x, y) => x._fat.lowerBound.X.CompareTo(y._fat.lowerBound.X));
			for (int i = 0; i < fixtures.Count; i++)
			{
				Fixture fa = fixtures[i];
				for (int j = i + 1; j < fixtures.Count && fixtures[j]._fat.lowerBound.X <= fa._fat.upperBound.X; j++)
				{
					Fixture fb = fixtures[j];
					if (fa._fat.Overlaps(ref fb._fat) && !_pairs.Contains((fa, fb)) && !_pairs.Contains((fb, fa)) && ShouldCollide(fa, fb))
					{
						_contacts.Add(new Contact(fa, fb));
						_pairs.Add((fa, fb));
					}
				}
			}
		}

		// Two half steps: at the game's 30 steps a second, tall stacks only settle with the finer steps.
		public void Step(float dt, int velocityIterations, int positionIterations)
		{
			// Box2D also solves time of impact for fast bodies; these steps do not, so a fast body
			// can pass through a thin shape.
			for (int i = 0; i < 2 && dt > 0; i++)
			{
				SubStep(dt / 2, velocityIterations, positionIterations);
			}
		}

		private void SubStep(float dt, int velocityIterations, int positionIterations)
		{
			FindNewContacts(dt);
			// Listeners may destroy or change bodies, so walk a copy and skip what is gone.
			foreach (Contact c in _contacts.ToArray())
			{
				Body a = c._fixtureA._body, b = c._fixtureB._body;
				if (c._destroyed || !Moving(a) && !Moving(b))
				{
					continue;
				}
				if (!c._fixtureA._fat.Overlaps(ref c._fixtureB._fat))
				{
					DestroyContact(c);
					continue;
				}
				c.Update(ContactListener, dt);
			}

			// Islands: dynamic bodies joined by contacts or joints wake, move and sleep together.
			List<Body> bodies = new List<Body>();
			foreach (Body body in _bodies)
			{
				body._island = -1;
				if (body._type == BodyType.Dynamic && body._active)
				{
					body._island = bodies.Count;
					bodies.Add(body);
				}
			}
			int[] parent = new int[bodies.Count];
			for (int i = 0; i < parent.Length; i++)
			{
				parent[i] = i;
			}
			List<Contact> contacts = new List<Contact>();
			foreach (Contact c in _contacts)
			{
				if (c._manifold._pointCount > 0 && !c.IsSensor)
				{
					contacts.Add(c);
					Union(parent, c._fixtureA._body._island, c._fixtureB._body._island);
				}
			}
			List<Joint> joints = new List<Joint>();
			foreach (Joint j in _joints)
			{
				if (j._bodyA._active && j._bodyB._active && (j._bodyA._island >= 0 || j._bodyB._island >= 0))
				{
					joints.Add(j);
					Union(parent, j._bodyA._island, j._bodyB._island);
				}
			}
			bool[] awake = new bool[bodies.Count];
			foreach (Body body in bodies)
			{
				awake[Find(parent, body._island)] |= body._awake;
			}
			foreach (Body body in bodies)
			{
				if (awake[Find(parent, body._island)] && !body._awake)
				{
					body.SetAwake(true);
				}
			}
			bodies.RemoveAll(body => !body._awake);
			contacts.RemoveAll(c => !Moving(c._fixtureA._body) && !Moving(c._fixtureB._body));
			joints.RemoveAll(j => !Moving(j._bodyA) && !Moving(j._bodyB));

			bodies.ForEach(body => body._v += dt * _gravity);
			joints.ForEach(j => j.InitVelocity(dt));
			contacts.ForEach(c => c.InitVelocity());
			for (int i = 0; i < velocityIterations; i++)
			{
				joints.ForEach(j => j.SolveVelocity(dt));
				contacts.ForEach(c => c.SolveVelocity(dt));
			}
			contacts.ForEach(c => c.ApplyRestitution());
			bodies.ForEach(body => body.SetCenter(body._center + dt * body._v, body._angle + dt * body._w));
			for (int i = 0; i < positionIterations; i++)
			{
				joints.ForEach(j => j.SolvePosition());
				contacts.ForEach(c => c.SolvePosition());
			}

			bool[] restless = new bool[awake.Length];
			foreach (Body body in bodies)
			{
				for (Fixture f = body._fixtureList; f != null; f = f._next)
				{
					f.Synchronize();
				}
				bool still = body._v.LengthSquared() < SleepLinear * SleepLinear && body._w * body._w < SleepAngular * SleepAngular;
				body._sleepTime = still ? body._sleepTime + dt : 0;
				restless[Find(parent, body._island)] |= body._sleepTime < SleepTime;
			}
			foreach (Body body in bodies)
			{
				if (_allowSleep && !restless[Find(parent, body._island)])
				{
					body.SetAwake(false);
				}
			}

			foreach (Contact c in contacts)
			{
				if (ContactListener != null && !c._destroyed && c._touching)
				{
					ContactImpulse impulse = c.GetImpulse();
					ContactListener.PostSolve(c, ref impulse);
				}
			}
		}

		private static int Find(int[] parent, int i)
		{
			while (parent[i] != i)
			{
				i = parent[i] = parent[parent[i]];
			}
			return i;
		}

		private static void Union(int[] parent, int a, int b)
		{
			if (a >= 0 && b >= 0)
			{
				parent[Find(parent, a)] = Find(parent, b);
			}
		}
	}
}
