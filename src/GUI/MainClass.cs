using System;
using Gtk;
using Cairo;
using Physics2DDotNet;
using System.Collections.Generic;
using System.Threading;
using BattleBots;
using AdvanceMath;

namespace GUI
{	
	class MainClass
	{
		static ArenaWindow win;
		public static void Main(string[] args)
		{
			// The redraw thread takes GTK's lock, which the main loop releases while it waits.
			Gdk.Threads.Init();
			Application.Init ();
			Gdk.Threads.Enter();
			// With robot files on the command line the match starts at once and the selection
			// window is skipped.
			if(args.Length > 0)
			{
				List<IRobotBackend> Robots = new List<IRobotBackend>();
				foreach(string arg in args)
				{
					string name, version, author, authorEmail, file;
					try
					{
						RobotLoader.GetRobotInfoFromFile(arg, out name, out version, out author, out authorEmail, out file);
					}
					catch
					{
						// Files whose robot info cannot be read are skipped.
						continue;
					}
					Robots.Add(RobotLoader.LoadRobotFromFile(arg, file, Robots.Count));
					// Spaces loads apart so two robots are not loaded under the same filename.
					Thread.Sleep(100); //so we dont try to load 2 robots with the same filename.
				}
				// No robot is loaded if every argument fails, and the match then starts with an
				// empty array.
				OnStart(null, new StartMatchEventArgs(Robots.ToArray()));
				Application.Run ();
			}
			else
			{
				MainWindow win = new MainWindow();
				win.Start+= OnStart;
				win.Show ();
				Application.Run ();
			}
			Gdk.Threads.Leave();
		}
		
		private static void OnStart(object sender, StartMatchEventArgs e)
		{
			win = new ArenaWindow();
			win.Show();
			foreach(IRobotBackend R in e.Robots)
				win.Field.AddRobot(R);
				
			// The redraw loop runs on its own thread so Main and the GTK loop are not blocked.
			Thread t = new Thread(new ThreadStart(RedrawLoop));
			t.Start();
		}
		
		static void RedrawLoop()
		{
			win.Start();
			Console.WriteLine("Started");
			while(win.Running)
			{
				// Forces a redraw of the whole window about every 60 ms until the arena stops, under
				// GTK's lock, and skips a window closed meanwhile.
				Gdk.Threads.Enter();
				if(win.Running)
				{
					int width = 0;
					int height = 0;
					win.GetSize(out width, out height);
					win.Draw (new Gdk.Rectangle(0, 0, width, height));
				}
				Gdk.Threads.Leave();
				Thread.Sleep(60);
			}
		}
	}
	
	public class RobotColours
	{
		public static Cairo.Color[] Colours = {
			new Cairo.Color(100,0,0),
			new Cairo.Color(0,100,0),
			new Cairo.Color(0,0,100),
			new Cairo.Color(100,100,0)
		};
	}
}
