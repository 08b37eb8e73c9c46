using System;
using System.Collections.Generic;
using System.Threading;
using AdvanceMath;
using Physics2DDotNet;

namespace BattleBots
{
	/// <summary>
	/// What a body in the arena is; it sits boxed in Body.Tags["type"].
	/// </summary>
	public enum BodyType : byte
	{
		Robot = 1,
		Bullet
	}

	public class Arena : IDisposable
	{
		// The rules of a match, in arena units, seconds and radians.
		public const float ArenaSize = 500;
		public const float RobotSize = 20;
		public const int RobotHealth = 100;
		public const float MaxSpeed = 50;
		public const float BulletSize = 4;
		public const float BulletSpeed = 200;
		public const float ReloadTime = 1;
		public const float HitRadius = 10;
		public const int BulletDamage = 10;
		public const float ScanTime = 0.5f;
		public const float Dt = 0.05f;
		const int StepMilliseconds = 50;
		// Robots start on a circle round the centre, each a golden angle on from the last.
		const float StartRadius = 180;
		const float StartAngleStep = 2.4f;

		List<Robot> m_Robots = new List<Robot>();
		List<Body> m_Bodies = new List<Body>();
		int m_Added;
		Thread m_Thread;
		ManualResetEvent m_Stopping = new ManualResetEvent(false);

		public event EventHandler<ArenaUpdatedEventArgs> Updated;
		public event EventHandler<ScanEventArgs> Scan;

		public Vector2D Size
		{
			get { return new Vector2D(ArenaSize, ArenaSize); }
		}

		public void AddRobot(IRobotBackend backend)
		{
			float place = m_Added++ * StartAngleStep;
			Vector2D centre = Size * 0.5f;
			Body body = CreateBody(BodyType.Robot, RobotSize, centre + Vector2D.FromLengthAndAngle(StartRadius, place), place + MathHelper.Pi);
			body.ID = backend.ID;
			m_Robots.Add(new Robot(this, backend, body));
			m_Bodies.Add(body);
		}

		/// <summary>
		/// Plays one step of Dt seconds: each living robot's program runs, then everything moves.
		/// </summary>
		public void Step()
		{
			foreach (Robot robot in m_Robots)
				robot.Backend.Update(robot);
			foreach (Robot robot in m_Robots)
			{
				// Two-wheeled drive: the mean of the wheels drives ahead, their difference turns.
				float left = robot.LeftWheel * MaxSpeed;
				float right = robot.RightWheel * MaxSpeed;
				PhysicsState state = robot.Body.State;
				state.Velocity = new ALVector2D((right - left) / RobotSize, Vector2D.FromLengthAndAngle((left + right) / 2, state.Position.Angular));
				robot.Timer = Math.Max(0, robot.Timer - Dt);
			}
			foreach (Body body in m_Bodies)
			{
				body.State.Position.Angular += body.State.Velocity.Angular * Dt;
				body.State.Position.Linear += body.State.Velocity.Linear * Dt;
			}
			foreach (Robot robot in m_Robots)
			{
				Vector2D position = robot.Body.State.Position.Linear;
				float half = RobotSize / 2;
				robot.Body.State.Position.Linear = new Vector2D(Math.Max(half, Math.Min(ArenaSize - half, position.X)), Math.Max(half, Math.Min(ArenaSize - half, position.Y)));
			}
			foreach (Body bullet in m_Bodies.ToArray())
			{
				if ((BodyType)bullet.Tags["type"] != BodyType.Bullet)
					continue;
				Vector2D position = bullet.State.Position.Linear;
				if (position.X < 0 || position.Y < 0 || position.X > ArenaSize || position.Y > ArenaSize)
				{
					m_Bodies.Remove(bullet);
					continue;
				}
				foreach (Robot robot in m_Robots)
				{
					if (robot.Body != bullet.Tags["owner"] && (robot.Body.State.Position.Linear - position).Magnitude <= HitRadius)
					{
						robot.Health -= BulletDamage;
						m_Bodies.Remove(bullet);
						break;
					}
				}
			}
			foreach (Robot robot in m_Robots.ToArray())
			{
				robot.ShowTags();
				if (robot.Health <= 0)
				{
					m_Robots.Remove(robot);
					m_Bodies.Remove(robot.Body);
				}
			}
			if (Updated != null)
				Updated(this, new ArenaUpdatedEventArgs(m_Bodies.ToArray(), Dt));
		}

		internal float ScanFrom(Robot robot, float angle, float width)
		{
			Vector2D position = robot.Body.State.Position.Linear;
			float direction = robot.Body.State.Position.Angular + robot.Turret + angle;
			// The reach shrinks as the arc widens, as the arena window draws it.
			float reach = 1000 / (MathHelper.Pi * width);
			float nearest = -1;
			foreach (Robot other in m_Robots)
			{
				Vector2D offset = other.Body.State.Position.Linear - position;
				float distance = offset.Magnitude;
				double bearing = Math.IEEERemainder(Math.Atan2(offset.Y, offset.X) - direction, 2 * Math.PI);
				if (other != robot && distance <= reach && Math.Abs(bearing) <= width / 2 && (nearest < 0 || distance < nearest))
					nearest = distance;
			}
			if (Scan != null)
				Scan(this, new ScanEventArgs(position, direction, width, ScanTime));
			return nearest;
		}

		internal bool Fire(Robot robot)
		{
			if (robot.Timer > 0)
				return false;
			float direction = robot.Body.State.Position.Angular + robot.Turret;
			Body bullet = CreateBody(BodyType.Bullet, BulletSize, robot.Body.State.Position.Linear, direction);
			bullet.State.Velocity.Linear = Vector2D.FromLengthAndAngle(BulletSpeed, direction);
			bullet.Tags["owner"] = robot.Body;
			m_Bodies.Add(bullet);
			robot.Timer = ReloadTime;
			return true;
		}

		static Body CreateBody(BodyType type, float size, Vector2D position, float angle)
		{
			float half = size / 2;
			Body body = new Body(new PolygonShape(new Vector2D[] {
				new Vector2D(-half, -half), new Vector2D(half, -half), new Vector2D(half, half), new Vector2D(-half, half) }));
			body.State.Position = new ALVector2D(angle, position);
			body.Tags["type"] = type;
			return body;
		}

		/// <summary>
		/// Runs a step every 50 ms on the arena's own thread until Stop.
		/// </summary>
		public void Start()
		{
			if (m_Thread != null)
				return;
			m_Stopping.Reset();
			m_Thread = new Thread(delegate() {
				while (!m_Stopping.WaitOne(StepMilliseconds))
					Step();
			});
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}

		public void Stop()
		{
			m_Stopping.Set();
			if (m_Thread != null)
				m_Thread.Join();
			m_Thread = null;
		}

		public void Dispose()
		{
			Stop();
		}
	}

	public class ArenaUpdatedEventArgs : EventArgs
	{
		public ArenaUpdatedEventArgs(Body[] bodies, float dt)
		{
			Bodies = bodies;
			Dt = dt;
		}

		/// <summary>Every body now in the arena, robots and bullets.</summary>
		public Body[] Bodies { get; private set; }
		/// <summary>The seconds that the step covered.</summary>
		public float Dt { get; private set; }
	}

	public class ScanEventArgs : EventArgs
	{
		public ScanEventArgs(Vector2D position, float angle, float scanWidth, float scanTime)
		{
			Position = position;
			Angle = angle;
			ScanWidth = scanWidth;
			ScanTime = scanTime;
		}

		/// <summary>Where the scanning robot stands.</summary>
		public Vector2D Position { get; private set; }
		/// <summary>The absolute angle of the arc's centre.</summary>
		public float Angle { get; private set; }
		/// <summary>The arc's width in radians.</summary>
		public float ScanWidth { get; private set; }
		/// <summary>How long the arena window shows the scan.</summary>
		public float ScanTime { get; private set; }
	}
}
