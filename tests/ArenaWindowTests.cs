/*
 * Loads the Spinner robot as ID 4, plays one step so its wheels are set, then expects the window's
 * drawing to print its status to the console.
 */
using System;
using System.IO;
using BattleBots;
using NUnit.Framework;

[TestFixture]
public class ArenaWindowTests
{
	[Test]
	public void WindowPrintsEachRobotsStatus()
	{
		Gtk.Application.Init();
		ArenaWindow window = new ArenaWindow();
		window.Field.AddRobot(RobotLoader.LoadRobotFromFile(RobotLoaderTests.Spinner, "Spinner.cs", 4));
		window.Field.Step();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// The finally puts the console back and destroys the window even when drawing throws.
		try
		{
			window.QueueDraw();
			while (Gtk.Application.EventsPending())
				Gtk.Application.RunIteration();
		}
		finally
		{
			Console.SetOut(console);
			window.Destroy();
		}
		StringAssert.Contains("*ROBOT #4", output.ToString());
		StringAssert.Contains("Name: Spinner", output.ToString());
		StringAssert.Contains("Wheels: 0.8 / 0.5", output.ToString());
	}
}
