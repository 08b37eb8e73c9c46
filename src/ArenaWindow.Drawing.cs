/*
 * Draws the arena in a GTK window with Cairo, fed by the Arena's Updated and Scan events. The
 * handlers copy the body list and append scan entries under syncRoot. The expose handler takes the
 * same lock, prints robot tags to the console and draws bodies and scan wedges. Each update
 * subtracts its Dt from every scan's remaining time and drops expired scans. Start, destroy and
 * unmap set Running, which a redraw loop can poll.
 */
using System;
using Gtk;
using Cairo;
using Physics2DDotNet;
using System.Collections.Generic;
using System.Threading;
using BattleBots;
using AdvanceMath;
using GUI;

public partial class ArenaWindow: Gtk.Window
{
	/// <summary>
	/// Guards m_Bodies and the four scan lists, which the arena's event handlers change and the
	/// expose handler reads.
	/// </summary>
	object syncRoot;
	private List<Body> m_Bodies = new List<Body>();
	
	/// <summary>
	/// The four scan lists are parallel: index i in each describes one scan. They are added to and
	/// removed from together, because the draw loop indexes all four up to m_ScanCenter.Count.
	/// </summary>
	private List<PointD> m_ScanCenter = new List<PointD>();
	private List<float> m_ScanAngle = new List<float>();
	private List<float> m_ScanWidth = new List<float>();
	private List<float> m_TimeRemain = new List<float>();
	bool m_Running;
	Arena m_Field = new Arena();
	
	public ArenaWindow() :
			base(Gtk.WindowType.Toplevel)
	{
		Build();	
		m_Field.Updated+= onUpdate;
		m_Field.Scan+= onScan;
		syncRoot = new object();
	}
	
	public Arena Field
	{
		get
		{
			return m_Field;
		}
	}

	/// <summary>
	/// Appends one scan to each of the four parallel lists, under syncRoot.
	/// </summary>
	void onScan(object Sender, ScanEventArgs e)
	{
		lock(syncRoot)
		{
			m_ScanCenter.Add(ConvertPoint(e.Position));
			m_ScanAngle.Add(e.Angle);
			m_ScanWidth.Add(e.ScanWidth);
			m_TimeRemain.Add(e.ScanTime);
		}
	}
	
	void onUpdate(object sender, ArenaUpdatedEventArgs e)
	{	
		lock(syncRoot)
		{
			m_Bodies.Clear();
			m_Bodies.AddRange(e.Bodies);
			// For example, with ScanTime 0.25 and Dt 0.1, the time left goes 0.15, 0.05, then
			// -0.05. The scan is drawn after two updates and removed at the third.
			for(int i = 0; i < m_TimeRemain.Count; i++)
			{
				m_TimeRemain[i] -= e.Dt;
				if(m_TimeRemain[i] <= 0)
				{
					m_TimeRemain.RemoveAt(i);
					m_ScanAngle.RemoveAt(i);
					m_ScanCenter.RemoveAt(i);
					m_ScanWidth.RemoveAt(i);
					// Steps back so the entry shifted into slot i by the removals is checked too.
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// RetVal true marks the delete event handled, so GTK does not run its default destroy;
	/// quitting the main loop ends the program instead.
	/// </summary>
	protected void OnDeleteEvent (object sender, DeleteEventArgs a)
	{
		m_Running = false;
		m_Field.Dispose();
		m_Field = null;
		m_Bodies.Clear();
		m_Bodies = null;
		Application.Quit ();
		a.RetVal = true;
	}
	
	protected virtual void OnExposeEvent (object o, Gtk.ExposeEventArgs args)
	{
	}

	protected virtual void OnEnterNotifyEvent (object o, Gtk.EnterNotifyEventArgs args)
	{
	}
	
	/// <summary>
	/// Copies arena coordinates unchanged; the scale to pixels comes from g.Scale in the expose
	/// handler.
	/// </summary>
	private PointD ConvertPoint(Vector2D v)
	{
		return new PointD(v.X, v.Y);
	}
	
	private PointD[] ConvertPoint(Vector2D[] v)
	{
		return Array.ConvertAll<Vector2D, PointD>(v, ConvertPoint);
	}
	
	/// <summary>
	/// Draws the shape's vertexes in a frame moved to the body's position and turned by its angle.
	/// Save and Restore keep that transform and colour from carrying over to the next body.
	/// </summary>
	private void DrawBody(Body b, Cairo.Context g)
	{	
		Cairo.PointD point;
		
		g.Save ();
		point = ConvertPoint(b.State.Position.Linear);
		g.Translate(point.X, point.Y);
		g.Rotate(b.State.Position.Angular);
		Cairo.Color colour;
		// Robots cycle through RobotColours by ID, so with four colours ID 5 gets index 1.
		if((BodyType)b.Tags["type"] == BodyType.Robot)
			colour = RobotColours.Colours[ b.ID % RobotColours.Colours.Length ];
		else if((BodyType)b.Tags["type"] == BodyType.Bullet)
			colour = new Cairo.Color(100, 0, 0);
		else
			colour = new Cairo.Color(100, 100, 100);

		DrawPolygon(ConvertPoint(b.Shape.Vertexes), g, colour);
		
			if((BodyType)b.Tags["type"] == BodyType.Robot)
		{			
			g.Color = new Cairo.Color(0.5, 0.5, 0.5);
			// The turret is a 15-unit line from the body's centre, at the "turret" angle measured
			// within the already rotated frame.
			float turretPos = (float)b.Tags["turret"];
			g.MoveTo(0,0);
			g.LineTo(15*MathHelper.Cos(turretPos), 15*MathHelper.Sin(turretPos));
			g.LineWidth = 1.5;
			g.Stroke();
			g.MoveTo(0,0);
			g.NewPath();
		}
		
		g.Rotate(-b.State.Position.Angular);
		g.Translate(-point.X, -point.Y);
		g.Restore();
	}
	
	private void DrawScan(PointD centre, float angle, float scanWidth, Cairo.Context g)
	{
		g.Save();
		g.Translate(centre.X, centre.Y);
		g.Rotate(angle);
		// Narrower scans reach farther. A width of π/2 gives a half-angle of π/4 and a radius of
		// 500/(π²/4), about 202.6.
		float radius = 500/(scanWidth/2 * MathHelper.Pi);
		// With no current point, Cairo's LineTo acts as a MoveTo. The path then arcs from +half to
		// -half and returns to the centre, closing a wedge.
		g.LineTo( new PointD( MathHelper.Cos(scanWidth/2)*radius, MathHelper.Sin(scanWidth/2)*radius));
		g.ArcNegative(0, 0, radius, scanWidth/2, -scanWidth/2);
		g.LineTo(0,0);
		g.ClosePath();
		
		g.Color = new Cairo.Color(100,100,100);
		g.Antialias = Cairo.Antialias.Subpixel;
		g.LineWidth = 1;
		g.Stroke();
		
		g.Rotate(-angle);
		g.Translate(-centre.X, -centre.Y);
		g.Restore();
	}
	
	/// <summary>
	/// Needs at least one point, since points[0] is read first.
	/// </summary>
	private void DrawPolygon(PointD[] points, Cairo.Context g, Cairo.Color colour)
	{
		g.MoveTo(points[0]);
		foreach(PointD p in points)
		{
			g.LineTo(p);
		}
		g.ClosePath();
		g.Color = colour;
		g.Stroke();
	}

	protected virtual void OnDrawingarea2ExposeEvent (object o, Gtk.ExposeEventArgs args)
	{
		if(o is Gtk.DrawingArea)
		{
			using(Cairo.Context g = Gdk.CairoHelper.Create (args.Event.Window))
			{
				int width = 0;
				int height = 0;
				GetSize(out width, out height);
				// Maps the arena's size onto the window's size. A window of 800×600 over an arena
				// of 400×300 scales by 2.
				g.Scale((double)width/m_Field.Size.X, (double)height/m_Field.Size.Y);
				g.Antialias = Antialias.Subpixel;
				g.SetSourceRGB(0,0,0);
				g.Paint();
				
				// Held for the whole draw so an update or scan cannot change the lists partway
				// through.
				lock(syncRoot)
				{
					// The console is cleared and rewritten on each redraw, so it shows only
					// current robot tags; null tags print as blank.
					Console.Clear();
					foreach(Body b in m_Bodies)
					{	
						if((BodyType)b.Tags["type"] == BodyType.Robot)
						{
							Console.WriteLine("\t\t*ROBOT #" + b.ID);
							Console.WriteLine("\t\t   Name: " + (b.Tags["name"] ?? ""));
							Console.WriteLine("\t\t   Health: " +  (b.Tags["health"] ?? ""));
							Console.WriteLine("\t\t   Timer: " +  (b.Tags["timer"] ?? ""));
							Console.WriteLine("\t\t   Wheels: " +  (b.Tags["wheels"] ?? ""));
						}
					}
						
					foreach(Body b in m_Bodies)
					{
						DrawBody(b, g);
					}
					
        			for(int i = 0; i < m_ScanCenter.Count; i++)
        				DrawScan(m_ScanCenter[i], m_ScanAngle[i], m_ScanWidth[i], g);
				}
			}
		}
	}

	protected virtual void OnDestroyEvent (object o, Gtk.DestroyEventArgs args)
	{
		m_Field.Stop();
		m_Running = false;
		m_Field.Dispose();
	}
	
	/// <summary>
	/// Running is set before the arena starts.
	/// </summary>
	public void Start()
	{
		m_Running = true;
		m_Field.Start();
	}

	protected virtual void OnUnmapped (object sender, System.EventArgs e)
	{
		m_Field.Stop();
		m_Running = false;
		m_Field.Dispose();
	}
	
	public bool Running
	{
		get
		{
			return m_Running;
		}
	}
}
