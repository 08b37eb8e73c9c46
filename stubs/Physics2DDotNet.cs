// Stand-in for the Physics2DDotNet physics engine, which no registry here serves: only the members
// that this project calls, written from its callers. It has no solver: the arena moves its bodies.
using System.Collections;
using AdvanceMath;

namespace Physics2DDotNet
{
	public class Body
	{
		public int ID;
		/// <summary>A key never set reads as null.</summary>
		public Hashtable Tags = new Hashtable();
		public PhysicsState State = new PhysicsState();
		public PolygonShape Shape;

		public Body(PolygonShape shape)
		{
			Shape = shape;
		}
	}

	public class PhysicsState
	{
		public ALVector2D Position;
		public ALVector2D Velocity;
	}

	public class PolygonShape
	{
		/// <summary>Corner points relative to the body's centre.</summary>
		public Vector2D[] Vertexes;

		public PolygonShape(Vector2D[] vertexes)
		{
			Vertexes = vertexes;
		}
	}
}
