// Drives Rampage.Main as the game does, through the stand-in's Host: keys, game time, frames and the
// world's peds. Each test makes a fresh world at 1920x1080 and loads the script into it.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rampage.Tests {
	/// <summary>
	/// xUnit makes a new instance for each test, so the constructor builds a fresh world each time;
	/// the assembly turns off test parallelization because Host, World, Script and Timer hold
	/// static lists that every test shares.
	/// </summary>
	public class MainTests {
		Player player;

		public MainTests() { Load(1920, 1080); }

		void Load(int width, int height) {
			Host.NewWorld(width, height);
			Host.AddPed("M_Y_CITIZEN");
			Host.AddVehicle();
			new Main();
			player = Host.Player;
		}

		static void Press(params Keys[] keys) {
			foreach (Keys key in keys)
				Host.Press(key);
		}

		/// <summary>
		/// Each second passes as 1000 single milliseconds, so every timer that falls due in between
		/// fires in order.
		/// </summary>
		static void Tick(int seconds = 1) { Host.Pass(1000 * seconds); }

		static Drawn[] Texts() { return Host.Draw().Drawn.Where(d => d.Text != null).ToArray(); }

		/// <summary>
		/// Finds the one text within half a pixel of the point; SingleOrDefault gives null when
		/// none is there and throws when two are, so Clock() and Kills() throw if their text is
		/// missing.
		/// </summary>
		static Drawn At(float x, float y) {
			return Texts().SingleOrDefault(d => Math.Abs(d.X - x) < 0.5 && Math.Abs(d.Y - y) < 0.5);
		}

		static string Clock() { return At(1660, 887).Text; }
		static string Kills() { return At(1660, 834).Text; }
		/// <summary>
		/// Gives the only text that starts with the given words, or null, which lets tests assert
		/// that the end-of-game report is absent.
		/// </summary>
		static string Report(string line) { return Texts().Select(d => d.Text).SingleOrDefault(text => text.StartsWith(line)); }
		static Ped Enforcer() { return Host.AddPed("M_M_ENFORCER"); }
		static Ped[] Enforcers() { return World.GetAllPeds(new Model("M_M_ENFORCER")); }

		/// <summary>
		/// The menu opens with the mode row selected; each NumPad6 steps the mode, so 0 presses
		/// start Time, 1 Survival and 2 TillYouDie, as the menu test shows.
		/// </summary>
		static void StartFromMenu(int modePresses) {
			Press(Keys.F1);
			for (int i = 0; i < modePresses; i++)
				Press(Keys.NumPad6);
			Press(Keys.Return);
		}

		[Fact]
		public void LoadScalesTheHudToTheResolutionAndReadsTheTimerSetting() {
			// The field is static and survives each new Load, so the last assertion of this test
			// checks that loading without an INI file resets it to 2.
			FieldInfo minutes = typeof(Main).GetField("minutes", BindingFlags.NonPublic | BindingFlags.Static);
			string ini = Path.ChangeExtension(typeof(Main).Assembly.Location, ".ini");
			// The file is named after the script's assembly and placed beside it, which is where
			// ScriptSettings looks; the finally block removes it so later loads get the default.
			File.WriteAllText(ini, "[TIMER]\nminutes=7\n");
			try {
				Load(1280, 1024);
			} finally {
				File.Delete(ini);
			}
			Assert.Equal(7, minutes.GetValue(null));
			Press(Keys.End);
			Drawn[] drawn = Host.Draw().Drawn.ToArray();
			// HUD positions scale from 1920x1080: the first box at 1730, 847 becomes 1730 × 1280 /
			// 1920 = 1153.33 and 847 × 1024 / 1080 = 803.08.
			Assert.Equal(1153.33, drawn[0].X, 2);
			Assert.Equal(803.08, drawn[0].Y, 2);
			Assert.Equal(1065.59, drawn[1].X, 2);
			Assert.Equal(857.50, drawn[1].Y, 2);
			Assert.Equal(1050.01, drawn[6].X, 2);
			Assert.Equal(1092.83, drawn[7].X, 2);
			Assert.Equal(790.76, drawn[7].Y, 2);
			Assert.Equal(845.94, drawn[8].Y, 2);
			Tick();
			// With 7 minutes set, one second into the game the clock shows 07:58, just as the
			// default 2 shows 02:58.
			Assert.Equal("TIME      07:58", Texts().Single(d => d.Text.StartsWith("TIME")).Text);
			Load(1280, 1024);
			Assert.Equal(2, minutes.GetValue(null));
		}

		[Fact]
		public void HShowsTheHelpForFiveSecondsAndPClearsTheWantedLevel() {
			Press(Keys.H);
			// Game.DisplayText keeps the text until game time reaches its end, so after 4 seconds
			// it is still shown and after 5 it is gone.
			Assert.StartsWith("End to start Rampage\nZ to go into rage mode", Host.Message);
			Tick(4);
			Assert.NotNull(Host.Message);
			Tick();
			Assert.Null(Host.Message);
			player.WantedLevel = 3;
			Press(Keys.P);
			Assert.Equal(0, player.WantedLevel);
		}

		[Fact]
		public void EndStartsATimedGameInAnEmptiedCity() {
			Press(Keys.End);
			// Starting a game deletes every ped except the player and every vehicle, and sets both
			// densities to zero.
			Assert.Equal(new[] { player.Character }, World.GetAllPeds());
			Assert.Empty(World.GetAllVehicles());
			Assert.Equal(0f, World.CarDensity);
			Assert.Equal(0f, World.PedDensity);
			Tick();
			Assert.Contains(player.Character.Weapons.Current, new[] { Weapon.Rifle_M4, Weapon.Rifle_AK47, Weapon.SMG_MP5, Weapon.SMG_Uzi, Weapon.Shotgun_Basic });
			Assert.Equal("TIME      02:58", Clock());
		}

		[Fact]
		public void TheMenuShowsTheSelectedRowInRedAndClosesOnlyAfterTheSecondItOpenedIn() {
			Press(Keys.F1);
			Assert.StartsWith("Rampage settings menu, when done press ", Texts()[0].Text);
			Assert.Equal(new[] { "Select your gamemode: ", "Time", "Press Add to increment the timer", "2" }, Texts().Skip(1).Select(d => d.Text));
			// Both the label and the value of the selected row are red; the other row's are white.
			Assert.Equal(new[] { Color.Red, Color.Red, Color.White, Color.White }, Texts().Skip(1).Select(d => d.Color));
			Press(Keys.NumPad2, Keys.NumPad6);
			Assert.Equal(new[] { Color.White, Color.White, Color.Red, Color.Red }, Texts().Skip(1).Select(d => d.Color));
			Assert.Equal("3", At(500, 150).Text);
			Press(Keys.NumPad2, Keys.NumPad6);
			Assert.Equal("Survival", At(500, 125).Text);
			Press(Keys.NumPad6);
			Assert.Equal("TillYouDie", At(500, 125).Text);
			// NumPad0 pressed in the same second the menu opened leaves it open; after a tick
			// NumPad0 closes it, and the F1 that follows at once draws nothing.
			Press(Keys.NumPad6, Keys.NumPad0);
			Assert.Equal("Time", At(500, 125).Text);
			Tick();
			Press(Keys.NumPad0, Keys.F1);
			Assert.Empty(Texts());
		}

		[Fact]
		public void TheDurationWrapsFrom15BackTo1() {
			// NumPad2 moves the selection to the timer row, which starts at 2, so 13 presses reach
			// 15 and the 14th wraps to 1.
			Press(Keys.F1, Keys.NumPad2);
			for (int i = 2; i < 15; i++)
				Press(Keys.NumPad6);
			Assert.Equal("15", At(500, 150).Text);
			Press(Keys.NumPad6);
			Assert.Equal("1", At(500, 150).Text);
		}

		[Fact]
		public void ATimedGameTakesAMinuteWhenTheSecondsReachZeroAndEndsAtOne() {
			Press(Keys.F1, Keys.Return);
			Tick(59);
			// Traced for 2 minutes: 02:58 after 1 second, 02:0 after 59 (zero has no padding),
			// 01:59 after 60; the report is still absent after 177 seconds and appears after 178.
			Assert.Equal("TIME      02:0", Clock());
			Assert.Equal(Color.White, At(1660, 887).Color);
			Assert.Equal("KILLS          0", Kills());
			Assert.Equal(Color.Red, At(1660, 834).Color);
			Tick();
			Assert.Equal("TIME      01:59", Clock());
			Tick(117);
			Assert.Null(Report("Number of kills"));
			Tick();
			Assert.Equal("Number of kills: 0", Report("Number of kills"));
			// Return dismisses the report; End then starts a new game with the default 2 minutes.
			Press(Keys.Return, Keys.End);
			Tick();
			Assert.Equal("TIME      02:58", Clock());
		}

		[Fact]
		public void ASurvivalGameStartsAtTwentySecondsAndEachKillAddsTwo() {
			StartFromMenu(1);
			Assert.Null(Report("Rampage settings menu"));
			Tick();
			Assert.Equal("TIME      00:20", Clock());
			Enforcer().Health = 0;
			// The kill is counted on the next tick, and its two added seconds offset the two that
			// passed, so the clock stays at 00:20; the game then ends 21 seconds later, paying
			// 1250.
			Tick(2);
			Assert.Equal("TIME      00:20", Clock());
			Tick(18);
			Assert.Null(Report("Number of kills"));
			Tick();
			Assert.Equal("Number of kills: 1", Report("Number of kills"));
			Assert.Equal(1250, player.Money);
		}

		[Fact]
		public void ATillYouDieGameHasNoClockAndGoesOnWhileThePlayerLives() {
			Press(Keys.End);
			Tick();
			// The timed game that End started is ended by death first, then health is restored
			// before the TillYouDie game is started from the menu.
			player.Character.Health = 0;
			Tick();
			Press(Keys.Return);
			player.Character.Health = 100;
			StartFromMenu(2);
			Assert.Null(Report("Rampage settings menu"));
			Tick(200);
			// In TillYouDie the clock is drawn as an empty text, not left out, so At still finds
			// it.
			Assert.Equal("", Clock());
			Assert.Equal("KILLS          0", Kills());
			Assert.Null(Report("Number of kills"));
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void DeathEndsEachModeWithPayAndTheReport(int modePresses) {
			StartFromMenu(modePresses);
			Tick();
			Enforcer().Health = 0;
			Tick();
			// This enforcer is still alive when the player dies; the end of the game must remove
			// it too.
			Ped alive = Enforcer();
			player.Character.Health = 0;
			Tick();
			Assert.Equal(1250, player.Money);
			Assert.Equal(1f, World.CarDensity);
			Assert.Equal(1f, World.PedDensity);
			Assert.False(Script.Exists(alive));
			Assert.Equal(new[] { player.Character }, World.GetAllPeds());
			Assert.Equal("Weapon: " + player.Character.Weapons.Current, Report("Weapon: "));
			Assert.Equal("Number of kills: 1", Report("Number of kills"));
			Assert.Equal("Money earned: 1250", Report("Money earned"));
			Press(Keys.Return);
			Assert.Empty(Texts());
			Press(Keys.End);
			Assert.Equal("KILLS          0", Kills());
		}

		[Fact]
		public void EachSecondOfAGameRestoresAmmoWeaponHealthAndWantedLevelAndMaySpawnAnEnforcer() {
			Press(Keys.End);
			Tick();
			Ped me = player.Character;
			Weapon chosen = me.Weapons.Current;
			me.Weapons.FromType(chosen).Ammo = 3;
			me.Weapons.Select(Weapon.Unarmed);
			me.Health = 50;
			player.WantedLevel = 2;
			// After one second the chosen weapon is selected again, its ammo is back to 500,
			// wanted level is 0 and health goes from 50 to 60; another second leaves health at 60.
			Tick();
			Assert.Equal(chosen, me.Weapons.Current);
			Assert.Equal(500, me.Weapons.FromType(chosen).Ammo);
			Assert.Equal(60, me.Health);
			Assert.Equal(0, player.WantedLevel);
			Tick();
			Assert.Equal(60, me.Health);
			Tick(40);
			// After 42 seconds the count of enforcers may range from 8 to 34, since spawning is
			// random.
			Assert.InRange(Enforcers().Length, 8, 34);
			Assert.All(Enforcers(), enforcer => {
				Assert.NotNull(enforcer.Blip);
				Assert.Equal(Relationship.Hate, enforcer.Relationships[RelationshipGroup.Player]);
				Assert.Same(me, enforcer.Task.Target);
				Assert.Equal(Weapon.SMG_MP5, enforcer.Weapons.Current);
				Assert.Equal(500, enforcer.Weapons.FromType(Weapon.SMG_MP5).Ammo);
			});
		}

		[Fact]
		public void ADeadEnforcerIsCountedOnceAndRemoved() {
			Press(Keys.End);
			Ped enforcer = Enforcer();
			enforcer.Health = 0;
			// The dead enforcer is removed at the next tick and counted; the following tick must
			// not count it again.
			Tick();
			Assert.False(Script.Exists(enforcer));
			Assert.Equal("KILLS          1", Kills());
			Tick();
			Assert.Equal("KILLS          1", Kills());
		}

		[Fact]
		public void RageNeedsATimedGameAndPointsAndEndsOnXOrWhenThePointsRunOut() {
			// Z before a game does nothing; in a game it halves time scale and sets health and max
			// health to 300, and X brings back 1 and 100.
			Press(Keys.Z);
			Assert.Equal(1f, Game.TimeScale);
			Press(Keys.End, Keys.Z);
			Assert.Equal(0.5f, Game.TimeScale);
			Assert.Equal(300, player.Character.MaxHealth);
			Assert.Equal(300, player.Character.Health);
			Tick(3);
			Press(Keys.X);
			Assert.Equal(1f, Game.TimeScale);
			Assert.Equal(100, player.Character.MaxHealth);
			Assert.Equal(100, player.Character.Health);
			Tick(3);
			// After 3 seconds of rage and 3 without, a new rage lasts 14 ticks and ends on the
			// 15th; Z at once after that does nothing, but works again one second later.
			Press(Keys.Z);
			Tick(14);
			Assert.Equal(0.5f, Game.TimeScale);
			Tick();
			Assert.Equal(1f, Game.TimeScale);
			Assert.Equal(100, player.Character.MaxHealth);
			Press(Keys.Z);
			Assert.Equal(1f, Game.TimeScale);
			Tick();
			Press(Keys.Z);
			Assert.Equal(0.5f, Game.TimeScale);
		}

		[Fact]
		public void AGameThatEndsWhileRagingBringsBackSpeedAndHealthAndReportsTheRagingTimeOnce() {
			Press(Keys.End, Keys.Z);
			Tick(3);
			player.Character.Health = 0;
			Tick();
			Assert.Equal("Time spent raging: 3", Report("Time spent raging"));
			// Speed and health come back one tick after the death that ends the game, and the next
			// game, with no rage, reports 0 seconds.
			Tick();
			Assert.Equal(1f, Game.TimeScale);
			Assert.Equal(100, player.Character.MaxHealth);
			Assert.Equal(100, player.Character.Health);
			Press(Keys.Return, Keys.End);
			player.Character.Health = 0;
			Tick();
			Assert.Equal("Time spent raging: 0", Report("Time spent raging"));
		}

		[Fact]
		public void TheHudPanelIsTwoBoxesWithSixStripsFadingToTheirLeft() {
			Assert.Empty(Host.Draw().Drawn);
			Press(Keys.End);
			Drawn[] drawn = Host.Draw().Drawn.Where(d => d.Text == null).ToArray();
			// At 1920x1080 the two 170x50 boxes sit unscaled at 1730, 847 and 1730, 900.
			Assert.Equal(new[] { new PointF(1730, 847), new PointF(1730, 900) }, drawn.Where(d => d.Width == 170 && d.Height == 50).Select(d => new PointF(d.X, d.Y)));
			Drawn[] strips = drawn.Where(d => d.Width == 5 && d.Height == 50).ToArray();
			Assert.Equal(12, strips.Length);
			// Each box has six 5x50 strips, with alpha falling from 55 to 5 in steps of 10 and X
			// stepping left about 4.8 pixels from 1642, so they fade out to the left.
			Assert.Equal(new[] { 55, 45, 35, 25, 15, 5, 55, 45, 35, 25, 15, 5 }, strips.Select(d => (int)d.Color.A));
			Assert.Equal(new[] { 1642, 1637, 1632, 1628, 1623, 1618 }, strips.Take(6).Select(d => (int)Math.Round(d.X)));
		}
	}
}
