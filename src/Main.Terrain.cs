/*
 * Holds, as static fields of the partial Main class, the shared state of the play area: the
 * terrain map and its graphics caches, water and lava settings, metal-block counters and the
 * mission weather list. Nothing here runs logic. Apart from the initialized lists and a few
 * numeric defaults, every field starts at its type's default until other code of Main assigns it.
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
		// The play area: size, terrain map, water and lava, border thresholds.
		public static int playheight;
		public static bool loopvertically;
		public static TerrainType terrainType;
		public static float waterlevel;
		public static int screenbottomthreshold;
		/// <summary>
		/// Starts null and must be allocated before any read; as a byte array, each cell holds 0 to
		/// 255.
		/// </summary>
		public static byte[,] terrainmap;
		public static List<MgData> mgdata = new List<MgData>();
		public static int screentopthreshold;
		public static SpecialTile metalblocklocking;
		public static int screensidesthreshold = 32;
		public static int lavawidth = 20;
		public static List<Vector2>[] terrainmapupdates;
		public static int waterleveltarget;
		internal static TerrainGenerator terraingen = new TerrainGenerator();
		public static TerrainType nextTerrainType;
		public static bool generateterrain;
		public static int metalblocksremaining;
		public static int numterraingraphics;
		public static int crusherdelay;
		public static int numterraingraphicsy;
		public static List<int> terrainmapupdatescolumns = new List<int>();
		/// <summary>
		/// A grid whose cells are Color arrays of their own; the grid and each cell's array both
		/// start null and need allocating separately.
		/// </summary>
		public static Color[,][] terraingraphicscolors;
		public static Texture2D[,] terraingraphics;
		public static byte[] terrainnochanges;
		public static int nextgroundtexnum;
		public static int metalblockdelay;
		public static int waterwavesremaining;
		/// <summary>
		/// Unlike its neighbours this is an instance field, counted from the members of TerrainType
		/// when a Main is constructed, so it follows that enum.
		/// </summary>
		public int numterraintypes = Enum.GetValues(typeof(TerrainType)).Length;
		public static int lavatimer;
		public static List<HexagonLine> lines = new List<HexagonLine>();
		/// <summary>
		/// Twenty entries, None first and Null last; an index into the array selects the effect at
		/// that position, so reordering changes what each index picks.
		/// </summary>
		public static WeatherEffect[] weathersinmission = { WeatherEffect.None, WeatherEffect.Rain, WeatherEffect.Thunder, WeatherEffect.Wind, WeatherEffect.Tornado, WeatherEffect.Sunny, WeatherEffect.Clouds, WeatherEffect.Sandstorm, WeatherEffect.AcidRain, WeatherEffect.Meteors, WeatherEffect.Timeshift, WeatherEffect.Portals, WeatherEffect.Snow, WeatherEffect.IonClouds, WeatherEffect.Leaves, WeatherEffect.Manashift, WeatherEffect.LowGravity, WeatherEffect.Desert, WeatherEffect.Rainbow, WeatherEffect.Null };
		public static float waterwave1;
		public static float waterwave2;
		public static int lavafrequency = 60;
		public static float[,] vdata;
		public static bool unlockedanymetalblocks;
		public static int lastterrainhash;
		public static int[,] tindices;
		public static bool hasVerticalBorders;
		public static int waterlevelvariation = 8;
		public static Color[,][] cacheterraingraphicscolors;
		public static Texture2D tempterraingraphics;
		public static int maxweathereffects;
		public static int maxcameraymove = 50;
		public static int lavafallspeed = 3;
	}
}
