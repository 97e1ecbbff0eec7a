/*
 * Holds the mission menu's shared state: the icon grid layout, level name lists for each
 * character, level pack strings, save data for each level keyed by string, and counts of levels
 * beaten. Every field here is static, so one copy serves the whole game.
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
		// Mission menu, level lists and level packs.
		// Mission menu grid: icons per row and rows per page, their size and spacing on the 800 x 600 screen.
		public static int missionmenuperrow = 5;
		public static List<MissionIcon> icons = new List<MissionIcon>();
		/// <summary>
		/// Five icons per row and four rows per page give 20 icons on each page.
		/// </summary>
		public static int missionmenupercolumn = 4;
		public static int missionmenucursorbottom;
		public static bool creatingpack;
		public static float missionmenutransitionpercent;
		/// <summary>
		/// This is null until a string array is assigned; levelssavant starts the same way.
		/// </summary>
		public static string[] levelsboki;
		public static int selectmode;
		public static float missionmenupercent;
		public static List<string> levelpackstrings;
		public static int numbottombuttons;
		public static string levelsubdirectory = "";
		/// <summary>
		/// This is null until a byte array is assigned.
		/// </summary>
		public static byte[] worldconnections;
		public static string tag = "";
		public static int missionmenunumindexpages;
		public static string levelinfostring = "";
		public static bool confirmationwindow;
		public static int missionmenulastpage;
		public static float packoptiondisplay;
		public static int packmenu;
		public static int missionmenunumpages;
		public static float packmenudisplay;
		public static bool missionmenulevelselected;
		public static float selectmodedisplay;
		public static int missionmenuheight = 90;
		public static float currentcharacterlerp;
		public static int missionmenuwidth = 120;
		public static string[] levelssavant;
		public static bool taglocals;
		// Index of the first Extra mission, found on first use (-1 until then).
		public static int firstextramission = -1;
		public static int numcustomlevels;
		public static bool refreshing;
		public static long levelstotalscoresavant;
		/// <summary>
		/// Unlike Results' lastleveltime, neither total-time Timer is created here, so both stay
		/// null until assigned.
		/// </summary>
		public static Timer levelstotaltimesavant;
		public static long levelstotalscoreboki;
		public static Timer levelstotaltimeboki;
		public static List<string> levelpackstringnames;
		public static bool allowtotaglocals = true;
		public static int levelinfodifficulty;
		/// <summary>
		/// The dictionary holds one LevelSaveData per key. Setting a key through the indexer
		/// replaces the entry, while Add with a key already present throws.
		/// </summary>
		public static Dictionary<string, LevelSaveData> levelsaves = new Dictionary<string, LevelSaveData>();
		public static bool nextdifficulty;
		public static int levelsperfected;
		public static bool recalculatedunlockedlevels;
		public static bool incrementcustomleveltime;
		public static int customleveltime;
		public static string customlevelid = "";
		public static int missionmenuspacingx = 150;
		public static int missionmenuspacingy = 100;
		/// <summary>
		/// This is a plain List, so nothing here stops the same level index from being added twice.
		/// </summary>
		public static List<int> hiddenlevels = new List<int>();
		public static int numlevelsbeaten;
		public static int numlevelsbeatenhard;
		public static int missionmenutop = 140;
	}
}
