/*
 * Runs three game modes from key input and a one-second timer: "Time" (inRampage) counts down
 * gameDuration minutes, "Survival" (Time.gamemodeTime) counts down a seconds budget that kills
 * extend, and "TillYouDie" runs until the player dies. The constructor scales the HUD positions
 * from 1920x1080 fractions to the current resolution and reads the minutes setting. It then hooks
 * drawText to each frame, mainTick to firstTick and keyTick to key presses. keyTick starts modes,
 * rage and the settings menu. Each second, mainTick counts down, spawns enemies, counts dead
 * enforcers as kills and ends the mode through Functions.EndRampage, setting showReport so
 * drawText shows the report until Return.
 */
using System;
using GTA;
using GTA.Native;
using System.Drawing;
using System.Windows.Forms;
using Timer = GTA.Timer;
using KeyEventArgs = GTA.KeyEventArgs;

namespace Rampage
{


/// <summary>
/// Used as a data holder for Survival: time is the seconds left, minutes is the figure shown before
/// them, and gamemodeTime says the mode is running.
/// </summary>
public class TimeGM : Script {
    public int time;
    public bool showPlusN;
    public int timeToIncrease;
    public bool gamemodeTime;
    public int minutes;
}

public class Main : Script
{
	private String timerToShow;
	private float width;
	private float height;
	/// <summary>
	/// Fractions of a 1920x1080 screen that the constructor multiplies by the real size; at width
	/// 1280, x becomes 1730/1920 × 1280 ≈ 1153.3.
	/// </summary>
	private float x = 1730/(float)1920;
	private float y = 847/(float)1080;
	private float y2 = 900/(float)1080;
	private float wordX = 1660/(float)1920;
	private float word1Y = 887/(float)1080;
	private float word2Y = 834/(float)1080;
	/// <summary>
	/// Six strip positions 5 px apart to the left of the panel; each is scaled by the width minus
	/// moveFadingOnX, so the strips line up per resolution.
	/// </summary>
	private float[] fadingX = { 1642/(float)1920, 1637/(float)1920, 1632/(float)1920, 1628/(float)1920, 1623/(float)1920, 1618/(float)1920 };
	/// <summary>
	/// Per-resolution pixel offsets, left at zero for heights the constructor's switch does not
	/// list.
	/// </summary>
	private float addY2 = 0 ;
	private float addWordY = 0;
	private float moveWordOnX = 0;

	/// <summary>
	/// menuJustOpened makes F1 and NumPad0 refuse a second toggle until mainTick clears it, which
	/// can take up to a second.
	/// </summary>
	private bool menuOpened;
	
	private Color timerSettings = Color.Red;
	private Color gametypeSettings = Color.White;
	/// <summary>
	/// Compared as strings in drawText and keyTick; the item is "GameType" or "GameDuration", and
	/// the mode is "Time", "Survival" or "TillYouDie".
	/// </summary>
	private string currentMenuItem = "GameType";
	private string currentGameMode = "Time";
	private int moveFadingOnX = 0;
	
	
	private bool durationMenuOpened = false;
	private bool menuJustOpened;
	
	/// <summary>
	/// Minutes left in Time mode; the menu steps it from 1 to 15.
	/// </summary>
	private int gameDuration;
	private bool showReport = false;
	
	private bool inRage;

	private TimeGM Time = new TimeGM();
	private int timeSpentInRage = 0;
	
	
	
	
	
	
	private Weapon[] randomWeapon = { Weapon.Rifle_M4, Weapon.Rifle_AK47, Weapon.SMG_MP5, Weapon.SMG_Uzi, Weapon.Shotgun_Basic };
	/// <summary>
	/// Rage meter, capped at 15: it drains by one each tick while raging and refills by one
	/// otherwise.
	/// </summary>
	private int rage = 15;
	private int killcount = 0;
	private Functions functions = new Functions();
	private bool inRampage = false;
	private bool inTillYouDie = false;
	private bool healthIsBeingAdded = false;
	private bool canSpawn = false;
	
	private static int minutes ;
	public static int seconds;
	
	Ped enemy;
	Blip enBlip;
	/// <summary>
	/// Static so Functions.enemySpawn can start it.
	/// </summary>
	public static Timer firstTick;
	Weapon weapon;
	Timer secondTimer;
	
	public Main()
	{
		switch(Game.Resolution.Height) 
		{
			case 600 : 
				addY2 = 30;
				break;
			case 768 :
				addY2 = 20;
				addWordY = 19;
				moveFadingOnX = 30;
				break;
			case 720 : 
				addY2 = 21;
				addWordY= 20;
				moveFadingOnX = 30;
				break;
			case 800 :
				addY2 = 18;
				moveFadingOnX = 34;
				addWordY= 20;
				break;
			case 960 :
				addY2 = 10;
				moveWordOnX = 11;
				moveFadingOnX = 34;
				addWordY= 13;
				break;
			case 1024 :
				addY2 = 5;
				moveFadingOnX = 17;
				addWordY = 6;
				break;
			case 900 :
				addY2 = 9;
				moveFadingOnX = 17;
				addWordY = 8;
				break;
			case 1050 :
				moveFadingOnX = 12;
				break;
		}
		
		// Runs after the switch, so for 1280x1024 it replaces the moveFadingOnX of 17 set by the 1024
		// case.
		if(Game.Resolution.Width == 1280  &&  Game.Resolution.Height == 1024 ) {
			moveFadingOnX = 34;
			moveWordOnX = 16;
		}
		
		// At height 768 with addWordY 19: 887/1080 × 787 ≈ 646.4.
		word1Y = word1Y * (Game.Resolution.Height + addWordY);
		word2Y = word2Y * Game.Resolution.Height;
		wordX = wordX * (Game.Resolution.Width - moveWordOnX);
		for (int i = 0; i < 6; i++) {
			Game.DisplayText(Convert.ToString(i));
			fadingX[i] = fadingX[i] * (Game.Resolution.Width - moveFadingOnX);
			
			
			
		}
		x = x * (Game.Resolution.Width);
		y = y * Game.Resolution.Height;
		y2 = y2 * (Game.Resolution.Height + addY2);
		
		
		width = Game.Resolution.Width * 170;
		height = Game.Resolution.Width * 50;
		seconds = 59;
		secondTimer = new Timer(1000);
		// Reads key "minutes" in section "TIMER", defaulting to 2.
		minutes = Settings.GetValueInteger("minutes", "TIMER", 2 );
		gameDuration = minutes;
		
		// mainTick runs on firstTick every 1000 ms, not on this interval.
		this.Interval = 250;
		firstTick = new Timer(1000);

		
		PerFrameDrawing += drawText; 
		firstTick.Tick += mainTick;
		firstTick.Start();
		
		KeyDown += keyTick;	
	}


	
	/// <summary>
	/// Draws two 170x50 panels at y and y2, each with six 5-pixel strips whose alpha drops from 55
	/// to 5, then the report and the menu when their flags are set.
	/// </summary>
	public void drawText(object sender, GraphicsEventArgs e) {
	if(inRampage || Time.gamemodeTime || inTillYouDie) {
		e.Graphics.DrawRectangle(x, y, 170, 50, Color.FromArgb(65, Color.Black));
		e.Graphics.DrawRectangle(fadingX[0], y2, 5, 50, Color.FromArgb(55, Color.Black));
		
		e.Graphics.DrawRectangle(fadingX[1], y2, 5, 50, Color.FromArgb(45, Color.Black));
		e.Graphics.DrawRectangle(fadingX[2], y2, 5, 50, Color.FromArgb(35, Color.Black));
		e.Graphics.DrawRectangle(fadingX[3], y2, 5, 50, Color.FromArgb(25, Color.Black));
		e.Graphics.DrawRectangle(fadingX[4], y2, 5, 50, Color.FromArgb(15, Color.Black));
		e.Graphics.DrawRectangle(fadingX[5], y2, 5, 50, Color.FromArgb(5, Color.Black));

		e.Graphics.DrawText("KILLS          " + Convert.ToString(killcount), wordX, word2Y, Color.Red);
		e.Graphics.DrawText(timerToShow, wordX, word1Y, Color.White);

		e.Graphics.DrawRectangle(x, y2, 170, 50, Color.FromArgb(65, Color.Black));
		e.Graphics.DrawRectangle(fadingX[0], y, 5, 50, Color.FromArgb(55, Color.Black));
		
		e.Graphics.DrawRectangle(fadingX[1], y, 5, 50, Color.FromArgb(45, Color.Black));
		e.Graphics.DrawRectangle(fadingX[2], y, 5, 50, Color.FromArgb(35, Color.Black));
		e.Graphics.DrawRectangle(fadingX[3], y, 5, 50, Color.FromArgb(25, Color.Black));
		e.Graphics.DrawRectangle(fadingX[4], y, 5, 50, Color.FromArgb(15, Color.Black));
		e.Graphics.DrawRectangle(fadingX[5], y, 5, 50, Color.FromArgb(5, Color.Black));
		
		}
		if(showReport) {
e.Graphics.DrawRectangle(Game.Resolution.Width/2, Game.Resolution.Height/2, 400, 400, Color.FromArgb(70, Color.Black));
		e.Graphics.DrawText("Weapon: " + Convert.ToString(weapon), Game.Resolution.Width/2 - 150, Game.Resolution.Height/2 -150 , Color.White);
		e.Graphics.DrawText("Time spent raging: " + Convert.ToString(this.timeSpentInRage), Game.Resolution.Width/2 - 150, Game.Resolution.Height/2 -200 , Color.White);
		e.Graphics.DrawText("Number of kills: " + Convert.ToString(killcount), Game.Resolution.Width/2 - 150, Game.Resolution.Height/2 -100 , Color.White);
		// Same formula as EndRampage, so the report matches the money paid.
		e.Graphics.DrawText("Money earned: " + Convert.ToString((5000*killcount)/4), Game.Resolution.Width/2 - 150, Game.Resolution.Height/2 -50 , Color.White);
		e.Graphics.DrawText("End game report" + '\n' + "press " + Keys.Return + " to close.", Game.Resolution.Width/2 - 150, Game.Resolution.Height/2 +50  , Color.White);
		
		}
		
		if(menuOpened) {
			e.Graphics.DrawText("Rampage settings menu, when done press " + Keys.Return, 125, 100 , Color.Silver);
			
			// The selected item is drawn in red.
			if(currentMenuItem == "GameType") {
				e.Graphics.DrawText("Select your gamemode: ", 100, 125 , Color.Red);
				e.Graphics.DrawText(currentGameMode, 500, 125 , Color.Red);
			}
			else
			{
				e.Graphics.DrawText("Select your gamemode: ", 100, 125 , Color.White);
				e.Graphics.DrawText(currentGameMode, 500, 125 , Color.White);
			}
			
			// NumPad2 only ever sets timerSettings to red and gametypeSettings to white, so the
			// duration value is red only while its item is selected.
			if(currentMenuItem == "GameDuration") {
				e.Graphics.DrawText("Press " + Keys.Add + " to increment the timer", 100, 150 , Color.Red);
				e.Graphics.DrawText(Convert.ToString(gameDuration), 500, 150 , timerSettings);
			}
			else
			{
				e.Graphics.DrawText("Press " + Keys.Add + " to increment the timer", 100, 150 , Color.White);
				e.Graphics.DrawText(Convert.ToString(gameDuration), 500, 150 , gametypeSettings);
			}
		}
	}
	
	public void mainTick(object sender, EventArgs e) {
		// Clearing this once per second ends the menu toggle debounce.
		menuJustOpened = false;
		// Snapshot taken before this tick's spawn, so a ped created below is only checked from the
		// next tick.
		Ped[] enemies = World.GetAllPeds(new Model("M_M_ENFORCER")); 
		
		// Rage is dropped, with normal speed and health back, whenever the timed mode is not running.
		if((inRage && !inRampage) && (!inRampage || !Time.gamemodeTime)) {
			inRage = false;
			Game.TimeScale = 1f;
			Player.Character.MaxHealth = 100;
			Player.Character.Health = 100;
		}
		if(inRage)
			this.rage--;
		else 
		{
			rage++;
		}
		
		if(this.rage > 15)
			this.rage = 15;
		if(this.rage <= 0) {
			Game.TimeScale = 1f;
			Player.Character.MaxHealth = 100;
			Player.Character.Health = 100;
			this.inRage = false;
		}
		
		// Decrement, then show: with gameDuration 2 and seconds 59 the first tick shows "TIME
		// 02:58". Seconds are not zero-padded, so 1 to 0 shows "02:0", after which gameDuration
		// drops to 1 and seconds becomes 60, and the next tick shows "01:59".
		if(inRampage) {
			seconds --;
			timerToShow = "TIME      0" + Convert.ToString(gameDuration) + ":" + Convert.ToString(seconds);
			
			if(seconds <= 0) {
				gameDuration --;
				seconds = 60;
			}
		}
		
		// Survival shows the value before decrementing, so 20 shows "00:20" first.
		if(Time.gamemodeTime == true) {
			timerToShow = "TIME      0" + Convert.ToString(Time.minutes) + ":" + Convert.ToString(Time.time);
			Time.time--;
			
		}
		
		// Dying ends any mode; the report then waits for Return.
		if(Player.Character.isDead) {
			if(inRampage) {
				this.inRampage = false;
				this.functions.EndRampage(killcount, enemies);
				// Restores the duration for the next Time game.
				gameDuration = minutes;
			this.showReport = true;
			}
			if(Time.gamemodeTime) {
				Time.gamemodeTime = false;
				this.functions.EndRampage(killcount, enemies);
				this.showReport = true;
			}
			if(inTillYouDie) {
				inTillYouDie = false;
				this.functions.EndRampage(killcount, enemies);
				this.showReport = true;
			}
			
		}
			
		
		// While any mode runs, the weapon is refilled to 500 and kept selected, health at 50 or
		// below gains 10 per tick, and the wanted level is cleared.
		if(inRampage || Time.gamemodeTime || inTillYouDie) {	
			Player.Character.Weapons.FromType(weapon).Ammo = 500;
			if(Player.Character.Weapons.Current != weapon)
				Player.Character.Weapons.Select(weapon);
			
			if(Player.Character.Health <= 50 && !healthIsBeingAdded) 
				Player.Character.Health += 10;
			
			if(Player.WantedLevel > 0) 
				Player.WantedLevel = 0;
			
			
			Random rand = new Random();
			
			
			Vector3 position = World.GetNextPositionOnStreet(Player.Character.Position.Around(100));
			
			// Even numbers are 50 of the 100 values, so about half the ticks spawn one enemy on a
			// street near the player.
			canSpawn = ((rand.Next(0,100) % 2) == 0);
			
			if(canSpawn) {

				enemy = World.CreatePed(new Model("M_M_ENFORCER"), position, RelationshipGroup.Criminal);
				enBlip = enemy.AttachBlip();
				enemy.SetPathfinding(true, true, true);
				enemy.ChangeRelationship(RelationshipGroup.Player, Relationship.Hate);
				// Together with the next line, enforcers side with and cannot hurt others in the
				// Criminal group.
				enemy.ChangeRelationship(RelationshipGroup.Criminal, Relationship.Companion);
				enemy.CantBeDamagedByRelationshipGroup(RelationshipGroup.Criminal, true);
				enemy.AlwaysDiesOnLowHealth = true;
				enemy.RandomizeOutfit();
				enemy.CowerInsteadOfFleeing = true;
				enemy.Task.GoTo(Player.Character);
				Weapon weapon = Weapon.SMG_MP5;
				enemy.Weapons.FromType(weapon).Ammo = 500;
				enemy.Weapons.Select(weapon);
				enemy.Task.FightAgainst(Player.Character);
			}
			
			// Deleting each dead enforcer once it is counted keeps it from being counted again; in
			// Survival each kill adds 2 seconds.
			for(int i = 0; i < enemies.Length; i++) {
			if(Exists(enemies[i]) && enemies[i].isDead && (enemies[i] != Player.Character)) {
				enemies[i].Delete();
				killcount++;
				if(Time.gamemodeTime)
					Time.time += 2;
				
			}
		}
			
		// Reloads minutes from the settings, so a duration chosen in the menu lasts for only one
		// game.
		if(gameDuration <= 0 && seconds <= 1 && inRampage) {
				inRampage = false;
				this.functions.EndRampage(killcount, enemies);
				minutes = Settings.GetValueInteger("minutes", "TIMER", 2 );
				gameDuration = minutes;
				showReport = true;
		}
		
		// Time.time is reset to 10 here, but starting Survival from the menu sets it to 20 anyway.
		if( (Time.time <= 0 && Time.gamemodeTime) ||  (Player.Character.isDead && Time.gamemodeTime) ) {
			Time.gamemodeTime = false;
			this.functions.EndRampage(killcount, enemies);
			Time.time = 10;
			showReport = true;
			}
			
			// Counts ticks, which are seconds, spent raging, but only while a mode runs.
			if(inRage == true)
				timeSpentInRage++;
			
			
			}
			
			
	}
	
	
	
	
	public void keyTick(object sender, KeyEventArgs e) // Player pressed a key.
	{
		if(e.Key == Keys.P)
			Player.WantedLevel = 0;
		
		if(e.Key == Keys.H) 
			Game.DisplayText(Keys.End + " to start Rampage" + '\n' + Keys.Z + " to go into rage mode while you're playing rampage" + '\n' + Keys.X + " to leave rage mode", 5000);
		// Starts Time mode without the menu, keeping the current gameDuration and seconds.
		if(e.Key == Keys.End && !inRampage) { 
			functions.startingSettings(this.randomWeapon, ref this.weapon);
			inRampage = true;
		}
		
		// Rage needs Time mode and a non-empty meter, and gives 300 health at half game speed
		// until X is pressed or the meter empties.
		if(inRampage && e.Key == Keys.Z && rage > 0 && !inRage) {
			this.inRage = true;
			Player.Character.MaxHealth = 300;
			Player.Character.Health = 300;
			Game.TimeScale = .5f;

		}
		
		if(inRampage && e.Key == Keys.X && inRage) {
			this.inRage = false;
			Player.Character.MaxHealth = 100;
			Player.Character.Health = 100;
			Game.TimeScale = 1f;

		}
		
		// Closing the report clears kills and raging time so the next game starts from zero.
		if(showReport)
			if(e.Key == Keys.Return) {
				killcount = 0;
				timeSpentInRage = 0;
				this.showReport = false;
				seconds = 59;
			}
		
		// F1 opens the menu and NumPad0 closes it, and either one sets the debounce flag.
		if(Keys.F1 == e.Key  && !menuOpened && !menuJustOpened)  {
				this.menuOpened = true;
				this.menuJustOpened = true;
		}
		else if (Keys.NumPad0 == e.Key && menuOpened && !menuJustOpened)  {
				this.menuOpened = false; 
				this.menuJustOpened = true;
				}
				
		// Switches between the two items; both branches set the same colours.
		if(Keys.NumPad2 == e.Key && menuOpened) {
		switch(currentMenuItem) {
			case "GameType" : 
			currentMenuItem = "GameDuration";
				this.gametypeSettings = Color.White;
				this.timerSettings = Color.Red;
			break;
			case "GameDuration": 
			this.gametypeSettings = Color.White;
				this.timerSettings = Color.Red;
			this.currentMenuItem = "GameType";
			break;
		}
		
			
		}
		
		// Return starts the selected mode and closes the menu; "TillYouDie" has no clock, so its time
		// line is left empty.
		if(menuOpened && e.Key == Keys.Return) {
			// Survival starts with a 20-second budget and no minutes.
			if(currentGameMode == "Survival") {
				Time.time = 20;
				Time.minutes = 0;
				functions.startingSettings(randomWeapon, ref weapon);
				Time.gamemodeTime = true;
				menuOpened = false;
			}
			
			// Time mode uses the gameDuration currently set in the menu.
			if(currentGameMode == "Time") {
				seconds = 59;
				functions.startingSettings(randomWeapon, ref weapon);
				inRampage = true;
				menuOpened = false;
			}
			
			if(currentGameMode == "TillYouDie") {
				timerToShow = "";
				functions.startingSettings(randomWeapon, ref weapon);
				inTillYouDie = true;
				menuOpened = false;
			}
				
			
		}
		// On GameType this cycles Time → Survival → TillYouDie → Time; on GameDuration it adds
		// one, wrapping 15 to 1, so 14 becomes 15 and 15 becomes 1.
		if(Keys.NumPad6 == e.Key) {
		
		if(currentMenuItem == "GameType") {
			switch(currentGameMode) {
				case "Time" : 
				currentGameMode = "Survival";
				break;
				case "Survival" : 
				currentGameMode = "TillYouDie";
				break;
				case "TillYouDie" : 
				currentGameMode = "Time";
				break;
			}
		
		}
		else if (currentMenuItem ==	"GameDuration") {
			if(gameDuration < 15) {
				gameDuration++;
			}
			else if(gameDuration >= 15) 
				gameDuration = 1;
		}
	}
		
			
	}
}
}
