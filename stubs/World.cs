// Stand-in for GTA IV and its .NET script hook: the world held in memory, its peds and vehicles until
// deleted, the player, and the game's screen, messages and speed.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GTA {
	public enum Weapon { Unarmed, Rifle_M4, Rifle_AK47, SMG_MP5, SMG_Uzi, Shotgun_Basic }
	public enum RelationshipGroup { Player, Criminal }
	public enum Relationship { Hate, Companion }

	public struct Vector3 {
		static readonly Random random = new Random();
		public float X, Y, Z;

		public Vector3(float x, float y, float z) {
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>A point that far from this one, in a random direction on the ground.</summary>
		public Vector3 Around(float distance) {
			double angle = random.NextDouble() * 2 * Math.PI;
			return new Vector3(X + distance * (float)Math.Cos(angle), Y + distance * (float)Math.Sin(angle), Z);
		}
	}

	public class Model {
		public string Name { get; }
		public Model(string name) { Name = name; }
	}

	public class Blip { }

	public class Vehicle {
		public void Delete() { World.Vehicles.Remove(this); }
	}

	public class Group {
		public readonly List<Ped> Members = new List<Ped>();
		public Group(Ped leader) { Members.Add(leader); }
		public void AddMember(Ped ped) { Members.Add(ped); }
	}

	public class Player {
		public Ped Character { get; }
		public int Money { get; set; }
		public int WantedLevel { get; set; }
		internal Player(Ped character) { Character = character; }
	}

	public class PedTasks {
		public Ped Target { get; private set; }
		public void FightAgainst(Ped ped) { Target = ped; }
		public void GoTo(Ped ped) { Target = ped; }
	}

	public class WeaponSlot {
		public int Ammo { get; set; }
	}

	public class PedWeapons {
		readonly Dictionary<Weapon, WeaponSlot> slots = new Dictionary<Weapon, WeaponSlot>();
		public Weapon Current { get; private set; }

		public WeaponSlot FromType(Weapon weapon) {
			if (!slots.ContainsKey(weapon))
				slots[weapon] = new WeaponSlot();
			return slots[weapon];
		}

		public void Select(Weapon weapon) { Current = weapon; }
	}

	public class Ped {
		public Model Model { get; }
		public RelationshipGroup RelationshipGroup { get; }
		public Vector3 Position { get; set; }
		public int Health { get; set; } = 100;
		public int MaxHealth { get; set; } = 100;
		public int Armor { get; set; }
		public bool isDead { get { return Health <= 0; } }
		public bool AlwaysDiesOnLowHealth { get; set; }
		public bool CowerInsteadOfFleeing { get; set; }
		public Blip Blip { get; private set; }
		public readonly Dictionary<RelationshipGroup, Relationship> Relationships = new Dictionary<RelationshipGroup, Relationship>();
		public PedTasks Task { get; } = new PedTasks();
		public PedWeapons Weapons { get; } = new PedWeapons();

		internal Ped(Model model, Vector3 position, RelationshipGroup group) {
			Model = model;
			Position = position;
			RelationshipGroup = group;
		}

		public void Delete() { World.Peds.Remove(this); }
		public Blip AttachBlip() { return Blip = new Blip(); }
		/// <summary>
		/// Changes nothing in this stub, unlike the game, where it sets how the ped may use roads,
		/// climbing and jumping to find its way.
		/// </summary>
		public void SetPathfinding(bool useRoads, bool climb, bool jump) { }
		public void ChangeRelationship(RelationshipGroup group, Relationship relationship) { Relationships[group] = relationship; }
		/// <summary>
		/// Ignores both arguments here, so the ped can still be hurt by that group; in the game
		/// this shields it from the named group.
		/// </summary>
		public void CantBeDamagedByRelationshipGroup(RelationshipGroup group, bool value) { }
		/// <summary>
		/// Leaves the ped's look as it is, unlike the game, which gives it a random outfit.
		/// </summary>
		public void RandomizeOutfit() { }
	}

	public static class World {
		internal static readonly List<Ped> Peds = new List<Ped>();
		internal static readonly List<Vehicle> Vehicles = new List<Vehicle>();

		public static float CarDensity { get; set; }
		public static float PedDensity { get; set; }

		public static Ped[] GetAllPeds() { return Peds.ToArray(); }
		public static Ped[] GetAllPeds(Model model) { return Peds.FindAll(ped => ped.Model.Name == model.Name).ToArray(); }
		public static Vehicle[] GetAllVehicles() { return Vehicles.ToArray(); }

		public static Ped CreatePed(Model model, Vector3 position, RelationshipGroup group) {
			Ped ped = new Ped(model, position, group);
			Peds.Add(ped);
			return ped;
		}

		/// <summary>There is no street map, so the point itself is the nearest street.</summary>
		public static Vector3 GetNextPositionOnStreet(Vector3 position) { return position; }
	}

	public static class Game {
		public static Size Resolution { get; internal set; }
		public static float TimeScale { get; set; }

		public static void DisplayText(string text) { DisplayText(text, 2000); }
		public static void DisplayText(string text, int ms) { Host.Show(text, ms); }
	}
}
