/*
 * Checks driving, wall clamping, scanning, firing, hits and removal by stepping an arena of two
 * robots and reading the bodies each step publishes. Robots stand still until a test gives them an
 * Act, and an Act set before a step counts in that step, since programs run before anything moves.
 */
using System;
using System.Linq;
using AdvanceMath;
using BattleBots;
using NUnit.Framework;
using Physics2DDotNet;

/// <summary>
/// A robot program for the tests: it runs Act each step and counts its calls.
/// </summary>
class TestRobot : IRobotBackend
{
	public int ID { get; set; }
	public string Name { get; set; }
	public Action<Robot> Act = delegate {};
	public int Calls;

	public void Update(Robot robot)
	{
		Calls++;
		Act(robot);
	}
}

[TestFixture]
public class ArenaTests
{
	Arena arena;
	TestRobot[] robots;

	[SetUp]
	public void AddTwoRobots()
	{
		arena = new Arena();
		robots = new TestRobot[] { new TestRobot { ID = 0, Name = "a" }, new TestRobot { ID = 1, Name = "b" } };
		foreach (TestRobot robot in robots)
			arena.AddRobot(robot);
	}

	/// <summary>
	/// Subscribes for this one step only, so it returns the bodies published after it.
	/// </summary>
	Body[] Step()
	{
		Body[] bodies = null;
		EventHandler<ArenaUpdatedEventArgs> updated = delegate(object sender, ArenaUpdatedEventArgs e) {
			bodies = e.Bodies;
			Assert.AreEqual(0.05f, e.Dt);
		};
		arena.Updated += updated;
		arena.Step();
		arena.Updated -= updated;
		return bodies;
	}

	static Body RobotBody(Body[] bodies, int id)
	{
		// Null once the robot has been removed.
		return bodies.FirstOrDefault(b => (BodyType)b.Tags["type"] == BodyType.Robot && b.ID == id);
	}

	static Body[] Bullets(Body[] bodies)
	{
		return bodies.Where(b => (BodyType)b.Tags["type"] == BodyType.Bullet).ToArray();
	}

	/// <summary>The turret angle, relative to robot 0's body, that points at robot 1.</summary>
	float TurretAngleAtRobot1()
	{
		Body[] bodies = Step();
		ALVector2D from = RobotBody(bodies, 0).State.Position;
		Vector2D offset = RobotBody(bodies, 1).State.Position.Linear - from.Linear;
		return (float)Math.Atan2(offset.Y, offset.X) - from.Angular;
	}

	[Test]
	public void WheelsDriveAndTurnInsideTheArena()
	{
		ALVector2D start = RobotBody(Step(), 0).State.Position;
		robots[0].Act = r => { r.LeftWheel = 1; r.RightWheel = 1; };
		ALVector2D ahead = RobotBody(Step(), 0).State.Position;
		// Full ahead is 50 units/s, so one 0.05 s step moves 2.5 units.
		Assert.AreEqual(2.5f, (ahead.Linear - start.Linear).Magnitude, 1e-3);
		Assert.AreEqual(start.Angular, ahead.Angular);
		Assert.AreEqual(MathHelper.Cos(start.Angular), (ahead.Linear.X - start.Linear.X) / 2.5f, 1e-3);

		// -5 clamps to -1: the mean speed is 0 and the turn rate (50 + 50) / 20 = 5 rad/s, 0.25
		// rad a step.
		robots[0].Act = r => { r.LeftWheel = -5; r.RightWheel = 1; };
		ALVector2D turned = RobotBody(Step(), 0).State.Position;
		Assert.AreEqual(0, (turned.Linear - ahead.Linear).Magnitude, 1e-3);
		Assert.AreEqual(ahead.Angular + 0.25f, turned.Angular, 1e-4);

		robots[0].Act = r => { r.LeftWheel = 1; r.RightWheel = 1; };
		// 400 steps travel 1000 units, twice the arena's width, so the robot meets a wall and must
		// be held 10 units inside it.
		for (int i = 0; i < 400; i++)
		{
			Vector2D position = RobotBody(Step(), 0).State.Position.Linear;
			Assert.That(position.X >= 10 && position.X <= 490 && position.Y >= 10 && position.Y <= 490, "robot left the arena at " + position.X + ", " + position.Y);
		}
	}

	[Test]
	public void ScanFindsTheRobotInsideItsArcOnly()
	{
		float aim = TurretAngleAtRobot1();
		Body[] bodies = Step();
		float distance = (RobotBody(bodies, 1).State.Position.Linear - RobotBody(bodies, 0).State.Position.Linear).Magnitude;
		ScanEventArgs scan = null;
		arena.Scan += (sender, e) => scan = e;
		float found = 0, behind = 0, tooFar = 0;
		robots[0].Act = r => {
			// Turret 0.1 plus angle aim - 0.1 centres the arc on robot 1; width 0.1 reaches about
			// 3183.
			r.Turret = 0.1f;
			found = r.Scan(aim - 0.1f, 0.1f);
			behind = r.Scan(aim + MathHelper.Pi, 0.1f);
			// A wide arc reaches 1000/(pi * width), here 318 units, short of robot 1.
			tooFar = r.Scan(aim - 0.1f, 1);
		};
		Step();
		Assert.AreEqual(distance, found, 1e-3);
		Assert.AreEqual(-1, behind);
		Assert.Greater(distance, 1000 / MathHelper.Pi);
		Assert.AreEqual(-1, tooFar);
		Assert.AreEqual(RobotBody(bodies, 0).State.Position.Linear.X, scan.Position.X);
		Assert.AreEqual(RobotBody(bodies, 0).State.Position.Angular + aim - 0.1f + 0.1f, scan.Angle, 1e-4);
		Assert.AreEqual(1, scan.ScanWidth);
		Assert.AreEqual(0.5f, scan.ScanTime);
	}

	[Test]
	public void FireWaitsForTheReload()
	{
		int shots = 0;
		robots[0].Act = r => { r.Turret = 0.5f; if (r.Fire()) shots++; };
		Body[] bodies = Step();
		ALVector2D robot = RobotBody(bodies, 0).State.Position;
		Vector2D bullet = Bullets(bodies)[0].State.Position.Linear;
		// Firing sets the timer to 1 and the same step takes 0.05 off; the bullet starts at the
		// robot's centre and flies 200 × 0.05 = 10 units.
		Assert.AreEqual(10, (bullet - robot.Linear).Magnitude, 1e-3);
		Assert.AreEqual(MathHelper.Cos(robot.Angular + 0.5f), (bullet.X - robot.Linear.X) / 10, 1e-3);
		Assert.AreEqual(0.95f, (float)RobotBody(bodies, 0).Tags["timer"], 1e-4);
		// A 1 s reload is about 20 steps, so 45 steps hold three shots but not four.
		for (int i = 1; i < 45; i++)
			Step();
		Assert.AreEqual(3, shots);
	}

	[Test]
	public void BulletsHitOtherRobotsAndLeaveTheArena()
	{
		float aim = TurretAngleAtRobot1();
		bool fired = false;
		robots[0].Act = r => { r.Turret = aim; if (!fired) fired = r.Fire(); };
		// Robot 1 backs away along its own bullet for one step, so the bullet stays near its centre.
		robots[1].Act = r => {
			// Its body faces its start angle plus pi, so turret pi aims its bullet outward from
			// the centre, away from robot 0.
			r.Turret = MathHelper.Pi;
			r.LeftWheel = r.RightWheel = -1;
			r.Fire();
			// Replacing its own Act makes robot 1 fire only once.
			robots[1].Act = s => s.LeftWheel = s.RightWheel = 0;
		};
		Body[] bodies = Step();
		Assert.AreEqual(2, Bullets(bodies).Length);
		for (int i = 0; i < 100; i++)
			bodies = Step();
		Assert.AreEqual(0, Bullets(bodies).Length);
		// Robot 0 fired once and robot 1's bullet flew off, so only robot 1 lost 10 health.
		Assert.AreEqual(100, RobotBody(bodies, 0).Tags["health"]);
		Assert.AreEqual(90, RobotBody(bodies, 1).Tags["health"]);
	}

	[Test]
	public void DestroyedRobotLeavesTheArena()
	{
		float aim = TurretAngleAtRobot1();
		robots[0].Act = r => { r.Turret = aim; r.Fire(); };
		Body[] bodies = Step();
		// Ten hits of 10 are needed at one shot per second, which 400 steps, 20 s, leave room for.
		for (int i = 0; i < 400 && RobotBody(bodies, 1) != null; i++)
			bodies = Step();
		Assert.IsNull(RobotBody(bodies, 1));
		// A removed robot's program is no longer called.
		int calls = robots[1].Calls;
		Step();
		Assert.AreEqual(calls, robots[1].Calls);
	}
}
