/*
 * Holds, as static fields of Main, the state of enemy waves and spawning: counters and timers,
 * enemy lists, and the spawn tables, which BuildEnemyTable and BuildEnemyList fill as the class is
 * initialized. Fields without an initializer start at zero, false or null.
 */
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
		// Enemy waves and spawning.
		public static int wavenum;
		public static int killsthisround;
		public static List<Enemy> enemiesbottomlayer = new List<Enemy>();
		public static int levelendtimer;
		public static int enemytospawn;
		public static bool bosslevel;
		public static int enemysubtospawn;
		public static List<Enemy> bosses = new List<Enemy>();
		public static int enemiesuntilnextwave;
		public static int startwave = 1;
		public static int totalenemies;
		public static int[] enemysubtypes = BuildEnemyList(false);
		public static int enemyspawnnum;
		public static int wavetimer;
		public static int enemyspawndelay;
		public static int numbertospawn;
		// Midboss spawns of endless mode: type, subtype, first wave.
		public static int[,] deltaspawns = new int[,] { { 23, 0, 0 } };
		public static int[] typesspawned;
		/// <summary>
		/// Built with argument 1; rarity, minwave and enemyscores come from the same builder with
		/// 2, 3 and 5.
		/// </summary>
		public static int[,] enemythreat = BuildEnemyTable(1);
		public static float[] rejectchance;
		public static float dropchancemod = 1f;
		public static float maxthreat;
		public static List<int> previousbosses = new List<int>();
		public static int[,] minwave = BuildEnemyTable(3);
		public static int lastenemies;
		// Endless-mode spawn tables, indexed [type, subtype].
		public static int[,] rarity = BuildEnemyTable(2);
		public static float threatmod = 1f;
		public static bool randomizationfinished;
		public static bool firstwave;
		public static int maxtypesspawned;
		public static int enemyprocessradius = 200;
		public static int numenemieswithoutdrop;
		public static int numenemieswithouthealthdrop;
		public static bool advancewave;
		public static bool clearwavenum;
		public static int[] rarity2;
		public static bool spawned;
		/// <summary>
		/// Both start as empty strings rather than null, so they can be concatenated or compared
		/// before anything sets them.
		/// </summary>
		public static string randomizedname = "";
		public static string enemyspawnname = "";
		public static int totalrarity;
		/// <summary>
		/// Listed in digit order, so numpads[d] is the key for digit d.
		/// </summary>
		public static Keys[] numpads = new Keys[] { Keys.NumPad0, Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9 };
		public static int enemyprocessradiusvert = 200;
		public static int finalenemies;
		// Every type/subtype pair of the named enemies, for the editor and debug spawner.
		public static int[] enemytypes = BuildEnemyList(true);
		public static int[,] enemyscores = BuildEnemyTable(5);
	}
}
