using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
	public partial class Main : Game
	{
		// Weapon tables: names, colours, ammo use and weapon statistics.
		// Basic weapons 0-9, the ones that combine (the weapon grid is 10 x 10 x 10).
		public const int numweapons = 10;
		public static int[] ammousagesavant = Enumerable.Range(0, 30).Select(i => i == 0 ? 0 : 5).ToArray();
		// Weapon colour tables: basic ones by weapon + 1, EX ones by weapon - 10.
		public static Color[] auracolorsEX = WeaponColorTable(19, 0f, 0.6f);
		// Names of weapons -1..9 (index weapon + 1), after their shot classes.
		public static string[] WeaponNames = new string[] { "None", "Force", "Quick", "Explode", "Split", "Wave", "Lightning", "Tornado", "Remote", "Bounce", "Plasma" };
		// Names of weapons 10 and up (index weapon - 9).
		public static string[] WeaponNamesEX = new string[] { "", "Gear", "Whip", "Spawner", "Spawner", "Reflector", "Nova", "Thunder", "Shoryuken", "Astral Blade", "Underworld Fire", "Accursed Claw", "Profane Edict", "Exchikkalibur", "Scythe", "Nature Bomb", "Pentacle", "Holy", "Holy Laser", "Holy Crystal" };
		public static Color[] auracolors2EX = WeaponColorTable(19, 0.5f, 0.6f);
		public static List<int[]> weapondecay = new List<int[]>();
		public static float ammomod = 1f;
		public static Color[] auracolors2 = WeaponColorTable(11, 0.5f, 0.6f);
		public static Color[] weaponcolorsEX = WeaponColorTable(19, 0f, 0.8f);
		// Weapon combinations that scale total ammo: weapon a, b, c and the factor. None here.
		public static float[,] ammocasesboki = new float[0, 4];
		public static float[,] ammocasessavant = new float[0, 4];
		public static int currentshotid;
		public static int decayindex;
		public static Color[] auracolors = WeaponColorTable(11, 0f, 0.6f);
		public const int numdecayslots = 10;
		public static Color[] weaponcolorsmain = WeaponColorTable(10, 0f, 0.8f);
		public static Color[] weaponcolors2EX = WeaponColorTable(19, 0.33f, 0.8f);
		public static Color[] weaponcolors2 = WeaponColorTable(11, 0.33f, 0.8f);
		public static string[] combonamesboki = BuildComboNames();
		public static string[] combonamessavant = BuildComboNames();
		public static Color[] weaponcolors3EX = WeaponColorTable(19, 0.66f, 0.8f);
		public static Color[] weaponcolors = WeaponColorTable(11, 0f, 0.8f);
		public static Color[] weaponcolors3 = WeaponColorTable(11, 0.66f, 0.8f);
		public static WeaponGrid weapongridboki = new WeaponGrid();
		public static WeaponGrid weapongridsavant = new WeaponGrid();
		// Ammo used per shot, indexed by weapon + 1 (0 is the empty slot).
		public static int[] ammousageboki = Enumerable.Range(0, 30).Select(i => i == 0 ? 0 : 5).ToArray();
		// Shot delay of the weapons from 10 up, indexed by weapon - 10.
		public static int[] shotdelayEXBoki = Enumerable.Repeat(20, 19).ToArray();
	}
}
