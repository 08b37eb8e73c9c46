using BattleBots;

/// <summary>
/// Drives in a wide circle, sweeping its turret round until a scan finds a robot, then fires at it.
/// </summary>
public class Spinner : IRobotBackend
{
	public int ID { get; set; }
	public string Name { get; set; }

	public void Update(Robot robot)
	{
		robot.LeftWheel = 0.8f;
		robot.RightWheel = 0.5f;
		if (robot.Scan(0, 0.2f) >= 0)
			robot.Fire();
		else
			robot.Turret += 0.15f;
	}
}
