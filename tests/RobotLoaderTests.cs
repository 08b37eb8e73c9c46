/*
 * Checks that the loader reads the Spinner robot file, refuses bad robot files and programs that
 * fail to compile, and yields a program whose tags show in an arena.
 */
using System;
using System.IO;
using BattleBots;
using NUnit.Framework;
using Physics2DDotNet;

[TestFixture]
public class RobotLoaderTests
{
	public static readonly string Spinner = Path.Combine(Path.GetDirectoryName(typeof(RobotLoaderTests).Assembly.Location), "../robots/Spinner.robot");

	static string TempFile(string name, string text)
	{
		// Reuses a fixed name in the temp folder, overwriting any earlier file.
		string path = Path.Combine(Path.GetTempPath(), name);
		File.WriteAllText(path, text);
		return path;
	}

	[Test]
	public void ReadsARobotFile()
	{
		string name, version, author, authorEmail, file;
		RobotLoader.GetRobotInfoFromFile(Spinner, out name, out version, out author, out authorEmail, out file);
		Assert.AreEqual(new string[] { "Spinner", "1.0", "Spinner.cs" }, new string[] { name, version, file });
	}

	[Test]
	public void RefusesFilesThatAreNotRobotFiles()
	{
		string name, version, author, authorEmail, file;
		// Cases: not XML, another root, no name, no file; Assert.Catch accepts any exception type.
		foreach (string text in new string[] { "not xml", "<bot name='a' file='a.cs'/>", "<robot file='a.cs'/>", "<robot name='a'/>" })
		{
			string path = TempFile("refused.robot", text);
			Assert.Catch(() => RobotLoader.GetRobotInfoFromFile(path, out name, out version, out author, out authorEmail, out file), text);
		}
	}

	[Test]
	public void LoadedRobotDrivesInAnArena()
	{
		IRobotBackend spinner = RobotLoader.LoadRobotFromFile(Spinner, "Spinner.cs", 3);
		Assert.AreEqual(3, spinner.ID);
		Arena arena = new Arena();
		arena.AddRobot(spinner);
		Body robot = null;
		// Spinner alone finds nothing to scan, so it never fires and its body stays the only one.
		arena.Updated += (sender, e) => robot = e.Bodies[0];
		arena.Step();
		Assert.AreEqual("Spinner", robot.Tags["name"]);
		Assert.AreEqual("0.8 / 0.5", robot.Tags["wheels"]);
	}

	[Test]
	public void RefusesSourceThatDoesNotCompile()
	{
		TempFile("Broken.cs", "using BattleBots;\npublic class Broken : IRobotBackend { }\n");
		string path = TempFile("broken.robot", "<robot name='Broken' file='Broken.cs'/>");
		Exception error = Assert.Catch(() => RobotLoader.LoadRobotFromFile(path, "Broken.cs", 0));
		StringAssert.Contains("Broken.cs(2)", error.Message);
	}
}
