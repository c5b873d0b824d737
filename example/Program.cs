// Does the game's part for Rampage.Main through the stand-in of stubs/: makes the world, loads the
// script, then takes one command a line from standard input and prints the frame that follows it.
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;

static class Program {
	static void Main(string[] args) {
		// Width and height are taken from the first two arguments only when at least two are
		// given, so a single argument is ignored and the default 1920x1080 is used; int.Parse
		// throws on a non-numeric size.
		Host.NewWorld(args.Length > 1 ? int.Parse(args[0]) : 1920, args.Length > 1 ? int.Parse(args[1]) : 1080);
		for (int i = 0; i < 3; i++) {
			Host.AddPed("M_Y_CITIZEN");
			Host.AddVehicle();
		}
		new Rampage.Main();
		Player player = Host.Player;
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int n = 0;
			Keys key;
			// A counted command is exactly two words with an integer second word, so "tick 5"
			// passes 5000 ms of game time, while "tick x" fails here and falls through to the key
			// and unknown cases.
			bool counted = words.Length == 2 && int.TryParse(words[1], out n);
			if (counted && words[0] == "tick")
				Host.Pass(1000 * n);
			else if (counted && words[0] == "kill")
				foreach (Ped enforcer in World.GetAllPeds(new Model("M_M_ENFORCER")).Where(ped => !ped.isDead).Take(n))
					enforcer.Health = 0;
			else if (counted && words[0] == "hurt")
				player.Character.Health -= n;
			else if (counted && words[0] == "wanted")
				player.WantedLevel = n;
			else if (words.Length == 1 && char.IsLetter(words[0][0]) && Enum.TryParse(words[0], out key))
				Host.Press(key);
			else {
				Console.WriteLine("unknown command: " + line);
				// An unknown command skips the frame and status output below.
				continue;
			}
			foreach (Drawn drawn in Host.Draw().Drawn)
				Console.WriteLine(drawn);
			if (Host.Message != null)
				Console.WriteLine("message: " + Host.Message);
			Ped me = player.Character;
			Console.WriteLine("health " + me.Health + "/" + me.MaxHealth + ", money " + player.Money + ", wanted " + player.WantedLevel
				+ ", speed " + Game.TimeScale + ", weapon " + me.Weapons.Current + " (" + me.Weapons.FromType(me.Weapons.Current).Ammo + ")"
				+ ", peds " + World.GetAllPeds().Length + ", vehicles " + World.GetAllVehicles().Length);
		}
	}
}
