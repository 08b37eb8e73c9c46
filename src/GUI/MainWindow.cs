/*
 * Lets the user add robot files one at a time. Each readable file gets a row in a NodeView and is
 * loaded as a backend whose ID is the count of robots before it. Start raises the Start event with
 * a snapshot of the loaded robots and hides the window.
 */
using System;
using System.Collections.Generic;
using AdvanceMath;
using BattleBots;
using Gtk;
using Cairo;

namespace GUI
{	
	public partial class MainWindow : Gtk.Window
	{	
		/// <summary>
		/// A robot's index in this list equals the ID passed to the loader and shown in the RobotID
		/// column.
		/// </summary>
		private List<IRobotBackend> Robots = new List<IRobotBackend>();
		
		public MainWindow() : 
				base(Gtk.WindowType.Toplevel)
		{
			Build();
			NodeView robotView = new NodeView(Store);
			// GTK# 2.12's NodeView(NodeStore) constructor leaves the view without a model; the
			// property sets it.
			robotView.NodeStore = Store;
			this.hbox2.Add(robotView);
	        // Column numbers 0 to 2 match the TreeNodeValue columns on RobotList.
	        robotView.AppendColumn ("RobotID", new CellRendererText (), "text", 0);
	        robotView.AppendColumn ("Name", new CellRendererText (), "text", 1);
	        robotView.AppendColumn ("Version", new CellRendererText (), "text", 2);
	        robotView.ShowAll ();
		}
		
		public event EventHandler<StartMatchEventArgs> Start;
		
		protected virtual void OnStart (object sender, System.EventArgs e)
		{
			// With no subscriber, starting does nothing and the window stays shown.
			if(Start != null)
			{
				Start(this, new StartMatchEventArgs(Robots.ToArray()));
				HideAll();
			}
		}
		
		protected virtual void OnButton12Clicked (object sender, System.EventArgs e)
		{
			// The chooser picks one file at a time; GTK# 2.12's Filenames list frees its strings twice
			// when finalized and aborts the program, so the single Filename is read.
			foreach(string file in new string[] { filechooserwidget3.Filename })
			{
				string name, version, author, authorEmail, robotfile;
				try
				{
					RobotLoader.GetRobotInfoFromFile(file, out name, out version, out author, out authorEmail, out robotfile);
				}
				catch
				{
					// A file whose robot info cannot be read is skipped without any message.
					continue;
				}
				
				Store.AddNode(new RobotList(name, version, Robots.Count));
				Robots.Add(RobotLoader.LoadRobotFromFile(file, robotfile, Robots.Count));
			}
		}
	}
	
    /// <summary>
    /// ListOnly makes the store a flat list with no child rows.
    /// </summary>
    [TreeNode(ListOnly=true)]
    public class RobotList : Gtk.TreeNode
    {
    	int id;
    	
    	string m_Name;
    	string m_Version;

        public RobotList (string name, string version, int Id)
        {
        	this.id = Id;
        	
        	m_Name = name;
        	m_Version = version;
        }
        
        
        [TreeNodeValue(Column=1)]
        public string Name
        {
        	get
        	{
        		return m_Name;
        	}
        }
        
        [TreeNodeValue(Column=2)]
        public string Version
        {
        	get
        	{
        		return m_Version;
        	}
        }
        
        [TreeNodeValue(Column=0)]
        public int RobotID
        {
        	get
        	{
        		return id;
        	}
        }
    }
    
    /// <summary>
    /// ToArray at the call site passes a copy, so robots added after Start do not change the array.
    /// </summary>
    public class StartMatchEventArgs : System.EventArgs
    {
    	IRobotBackend[] m_Robots;
		public StartMatchEventArgs (IRobotBackend[] robots)
		{
			m_Robots = robots;
		}
		
		public IRobotBackend[] Robots
		{
			get
			{
				return m_Robots;
			}
		}
    }
}
