// Stand-in for GTA IV and its .NET script hook: scripts, timers, settings, keys and frame drawing,
// with Host as the game's side that loads the world, lets game time pass, presses keys and draws frames.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GTA.Native {
	public static class Placeholder { }
}

namespace GTA {
	public class KeyEventArgs : EventArgs {
		public Keys Key { get; }
		public KeyEventArgs(Keys key) { Key = key; }
	}

	public class GraphicsEventArgs : EventArgs {
		public Frame Graphics { get; } = new Frame();
	}

	/// <summary>One text (Text set) or rectangle drawn in a frame.</summary>
	public class Drawn {
		public string Text;
		public float X, Y, Width, Height;
		public Color Color;
		public override string ToString() {
			return Text != null ? "text \"" + Text + "\" at " + X + ", " + Y + " " + Color
				: "rectangle at " + X + ", " + Y + " size " + Width + "x" + Height + " " + Color;
		}
	}

	/// <summary>What the scripts drew in one frame, in order.</summary>
	public class Frame {
		public readonly List<Drawn> Drawn = new List<Drawn>();
		public void DrawRectangle(float x, float y, float width, float height, Color color) {
			Drawn.Add(new Drawn { X = x, Y = y, Width = width, Height = height, Color = color });
		}
		public void DrawText(string text, float x, float y, Color color) {
			Drawn.Add(new Drawn { Text = text ?? "", X = x, Y = y, Color = color });
		}
	}

	/// <summary>Integer values of an INI file: [CATEGORY] lines, then name=value lines.</summary>
	public class ScriptSettings {
		readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal ScriptSettings(string file) {
			if (!File.Exists(file))
				return;
			string category = "";
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				int equals = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]"))
					category = line.Substring(1, line.Length - 2).Trim();
				else if (equals > 0)
					values[category + "/" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
			}
		}

		public int GetValueInteger(string name, string category, int defaultValue) {
			string value;
			int number;
			return values.TryGetValue(category + "/" + name, out value) && int.TryParse(value, out number) ? number : defaultValue;
		}
	}

	public class Script {
		internal static readonly List<Script> Loaded = new List<Script>();

		public event EventHandler<KeyEventArgs> KeyDown;
		public event EventHandler<GraphicsEventArgs> PerFrameDrawing;
		public int Interval { get; set; }
		/// <summary>The INI file named after the script's assembly, beside it.</summary>
		public ScriptSettings Settings { get; }
		public Player Player { get { return Host.Player; } }

		public Script() {
			Settings = new ScriptSettings(Path.ChangeExtension(GetType().Assembly.Location, ".ini"));
			Loaded.Add(this);
		}

		/// <summary>Lets no time pass: game time moves only when the host lets it.</summary>
		public void Wait(int ms) { }

		public static bool Exists(Ped ped) {
			return ped != null && World.Peds.Contains(ped);
		}

		internal void Press(Keys key) {
			if (KeyDown != null)
				KeyDown(this, new KeyEventArgs(key));
		}

		internal void Draw(GraphicsEventArgs e) {
			if (PerFrameDrawing != null)
				PerFrameDrawing(this, e);
		}
	}

	public class Timer {
		internal static readonly List<Timer> All = new List<Timer>();

		public event EventHandler Tick;
		readonly int interval;
		int elapsed;
		bool running;

		public Timer(int interval) {
			this.interval = interval;
			All.Add(this);
		}

		public void Start() { running = true; }

		internal void Elapse() {
			if (running && ++elapsed >= interval) {
				elapsed = 0;
				if (Tick != null)
					Tick(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>The game's side: a fresh world, game time, key presses and frames.</summary>
	public static class Host {
		static string message;
		static int messageUntil;
		/// <summary>Game time in milliseconds since the world was made.</summary>
		static int time;

		public static Player Player { get; private set; }
		/// <summary>The text that Game.DisplayText shows now, or null.</summary>
		public static string Message { get { return time < messageUntil ? message : null; } }

		/// <summary>Forgets the scripts, timers, peds and vehicles, and makes the player anew.</summary>
		public static void NewWorld(int width, int height) {
			Script.Loaded.Clear();
			Timer.All.Clear();
			World.Peds.Clear();
			World.Vehicles.Clear();
			time = messageUntil = 0;
			Game.Resolution = new Size(width, height);
			Game.TimeScale = World.CarDensity = World.PedDensity = 1;
			Player = new Player(AddPed("PLAYER"));
		}

		public static Ped AddPed(string model) {
			return World.CreatePed(new Model(model), new Vector3(), RelationshipGroup.Player);
		}

		public static void AddVehicle() {
			World.Vehicles.Add(new Vehicle());
		}

		internal static void Show(string text, int ms) {
			message = text;
			messageUntil = time + ms;
		}

		public static void Press(Keys key) {
			foreach (Script script in Script.Loaded.ToArray())
				script.Press(key);
		}

		/// <summary>Lets game time pass a millisecond at a time, firing the timers that are due.</summary>
		public static void Pass(int ms) {
			for (; ms > 0; ms--) {
				time++;
				foreach (Timer timer in Timer.All.ToArray())
					timer.Elapse();
			}
		}

		public static Frame Draw() {
			GraphicsEventArgs e = new GraphicsEventArgs();
			foreach (Script script in Script.Loaded.ToArray())
				script.Draw(e);
			return e.Graphics;
		}
	}
}
