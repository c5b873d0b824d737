/*
 * Sets up and tears down the game modes that run from the main script: startingSettings picks a
 * random weapon and clears the world of peds and vehicles, enemySpawn builds a wave of enforcer
 * peds, and EndRampage pays out and deletes the peds it is given. enemyGroup, enBlip and
 * enemyArray are static, so every instance shares one group and one wave.
 */
using System;
using GTA;
using GTA.Native;
using System.Drawing;

namespace Rampage
{
	class Functions : Script
	{
		 public static Group enemyGroup;
		 public static Blip enBlip;
		 public static Ped[] enemyArray;	 
	
		
	public void rampageSettings() {
		
		Player.Character.Health = 100;
		Player.Character.Armor = 100;
		World.CarDensity = 0.0F;
		World.PedDensity = 0.0F;
	}
	
	/// <summary>
	/// Adds 2 health every 500 ms up to 100, with the flag true while this runs; from 90 that is
	/// 90, 92, …, 100, about three seconds of blocking Wait calls.
	/// </summary>
	public void healthRegen(ref bool healthRegen) {
		healthRegen = true;
		for(int i = Player.Character.Health; i <= 100; i +=2) {
			Player.Character.Health = i;
			Wait(500);
		}
		
		healthRegen = false;
	}
	
		
	public void startingSettings(Weapon[] weaponArray, ref Weapon weapon) {
		Random rand = new Random();
		// Next's upper bound is exclusive, so the index stays inside the array, which must hold at
		// least one weapon.
		weapon = weaponArray[rand.Next(0, weaponArray.Length)];
		World.CarDensity = 0.0F;
		World.PedDensity = 0.0F;
		
		Ped[] peds = World.GetAllPeds();
		Vehicle[] vehicles = World.GetAllVehicles();
			
		for(int i = 0; i < peds.Length; i++) {
			if(peds[i] != Player.Character && Exists(peds[i]))
				peds[i].Delete();
		}
		
		for(int i = 0; i < vehicles.Length; i++) {
			vehicles[i].Delete();
		}
	}
	
	/// <summary>
	/// Creates 50 to 99 peds, with a pause of 1.5 to 7 seconds after each one, so the call blocks
	/// for minutes.
	/// </summary>
	public void enemySpawn(ref bool spawning) {
		Main.firstTick.Start();
		spawning = true;
		Random r = new Random();
		int numEn = r.Next(50, 100);
		enemyArray = new Ped[numEn];
		
		for (int i = 0; i < numEn; i++) {
			Vector3 position = World.GetNextPositionOnStreet(Player.Character.Position.Around(100));
			
			enemyArray[i] = World.CreatePed(new Model("M_M_ENFORCER"), position, RelationshipGroup.Criminal); 
		
		// The first ped must found enemyGroup before any changeAI call, because changeAI adds each
		// later ped to that group.
		if(i == 0)
			enemyGroup = new Group(enemyArray[i]);
		else
			changeAI(enemyArray[i]);
		
		Wait(r.Next(1500, 7000));
		}
		
	}
	
	public void EndRampage(int kill, Ped[] enemyToDestroy) {
		Wait(5000);
	// Integer payout: 3 kills gives 15000 / 4 = 3750.
	Player.Money += ((5000 * kill) / 4);
		World.CarDensity = 1.0F;
		World.PedDensity = 1.0F;
		
		foreach(Ped ped in enemyToDestroy)
			if(Exists(ped) && ped != Player.Character)
				ped.Delete();
	}
	
		public void EndGameGUI(int timeInRage, Weapon weapon, int kills, GraphicsEventArgs e) {
		
		string weaponUsed = "Weapon: " + Convert.ToString(weapon);
		string totalTimeInRage = "Time spent in Rage: " + Convert.ToString(timeInRage);
		string killCount = "Number of kills: " + Convert.ToString(kills);
		
		e.Graphics.DrawRectangle(Game.Resolution.Width/2, Game.Resolution.Height/2, 400, 400, Color.FromArgb(70, Color.Black));
		e.Graphics.DrawText(weaponUsed, 350, 100, Color.Black);
		e.Graphics.DrawText(totalTimeInRage, 350, 200, Color.Black);
		e.Graphics.DrawText(killCount, 350, 300, Color.Black);
		
	}

		
	/// <summary>
	/// Each call replaces enBlip, so the field keeps only the last ped's blip.
	/// </summary>
	public void changeAI(Ped e) {
		enBlip = e.AttachBlip();
		e.SetPathfinding(true, true, true);
		e.ChangeRelationship(RelationshipGroup.Player, Relationship.Hate);
		e.AlwaysDiesOnLowHealth = true;
		e.RandomizeOutfit();
		e.CowerInsteadOfFleeing = true;
		e.Task.GoTo(Player.Character);
		
		Weapon weapon = Weapon.SMG_MP5;
		e.Weapons.FromType(weapon).Ammo = 500;
		e.Weapons.Select(weapon);
		
		e.Task.FightAgainst(Player.Character);
		enemyGroup.AddMember(e);
	}
		
		
	}
	
}
