using System;
using Physics2DDotNet;

namespace BattleBots
{
	/// <summary>
	/// What a robot program implements; the loader sets ID and Name.
	/// </summary>
	public interface IRobotBackend
	{
		int ID { get; set; }
		string Name { get; set; }
		/// <summary>Called once a step while the robot lives.</summary>
		void Update(Robot robot);
	}

	/// <summary>
	/// The robot that a program drives; its body's tags show these values.
	/// </summary>
	public class Robot
	{
		Arena m_Arena;
		float m_LeftWheel;
		float m_RightWheel;

		internal Robot(Arena arena, IRobotBackend backend, Body body)
		{
			m_Arena = arena;
			Backend = backend;
			Body = body;
			Health = Arena.RobotHealth;
			ShowTags();
		}

		internal IRobotBackend Backend { get; private set; }
		internal Body Body { get; private set; }

		/// <summary>From -1 (full reverse) to 1 (full ahead).</summary>
		public float LeftWheel
		{
			get { return m_LeftWheel; }
			set { m_LeftWheel = Math.Max(-1, Math.Min(1, value)); }
		}

		/// <summary>From -1 (full reverse) to 1 (full ahead).</summary>
		public float RightWheel
		{
			get { return m_RightWheel; }
			set { m_RightWheel = Math.Max(-1, Math.Min(1, value)); }
		}

		/// <summary>The turret's angle in radians, relative to the body.</summary>
		public float Turret { get; set; }
		public int Health { get; internal set; }
		/// <summary>Seconds until the gun can fire again.</summary>
		public float Timer { get; internal set; }

		/// <summary>
		/// Scans an arc centred on angle, relative to the turret; returns the distance to the nearest
		/// other robot in it, or -1.
		/// </summary>
		public float Scan(float angle, float width)
		{
			return m_Arena.ScanFrom(this, angle, width);
		}

		/// <summary>Fires along the turret; false while the gun reloads.</summary>
		public bool Fire()
		{
			return m_Arena.Fire(this);
		}

		internal void ShowTags()
		{
			Body.Tags["name"] = Backend.Name;
			Body.Tags["health"] = Health;
			Body.Tags["timer"] = Timer;
			Body.Tags["wheels"] = LeftWheel + " / " + RightWheel;
			Body.Tags["turret"] = Turret;
		}
	}
}
