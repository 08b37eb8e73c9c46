using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using Microsoft.CSharp;

namespace BattleBots
{
	/// <summary>
	/// Reads robot files, &lt;robot name="…" version="…" author="…" email="…" file="…"/&gt;, and
	/// compiles the robot programs that they name.
	/// </summary>
	public static class RobotLoader
	{
		/// <summary>
		/// Throws for a file that is not a robot file: not XML, another root, or no name or file.
		/// </summary>
		public static void GetRobotInfoFromFile(string path, out string name, out string version, out string author, out string authorEmail, out string file)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			XmlElement robot = document.DocumentElement;
			if (robot.Name != "robot" || robot.GetAttribute("name") == "" || robot.GetAttribute("file") == "")
				throw new FormatException(path + " is not a robot file");
			name = robot.GetAttribute("name");
			version = robot.GetAttribute("version");
			author = robot.GetAttribute("author");
			authorEmail = robot.GetAttribute("email");
			file = robot.GetAttribute("file");
		}

		/// <summary>
		/// Compiles the program file, relative to the robot file's folder, and returns its first
		/// IRobotBackend with the given ID and the robot file's name.
		/// </summary>
		public static IRobotBackend LoadRobotFromFile(string path, string file, int id)
		{
			string name, version, author, authorEmail, programFile;
			GetRobotInfoFromFile(path, out name, out version, out author, out authorEmail, out programFile);
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", typeof(IRobotBackend).Assembly.Location });
			parameters.GenerateInMemory = true;
			string source = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), file);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, source);
			foreach (CompilerError error in results.Errors)
			{
				if (!error.IsWarning)
					throw new InvalidOperationException(string.Format("{0}({1}): {2}", error.FileName, error.Line, error.ErrorText));
			}
			foreach (Type type in results.CompiledAssembly.GetTypes())
			{
				if (typeof(IRobotBackend).IsAssignableFrom(type) && !type.IsAbstract)
				{
					IRobotBackend robot = (IRobotBackend)Activator.CreateInstance(type);
					robot.ID = id;
					robot.Name = name;
					return robot;
				}
			}
			throw new InvalidOperationException(source + " holds no IRobotBackend");
		}
	}
}
