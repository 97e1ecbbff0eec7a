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
		// Level editor state.
		public List<Vector2> editterrainpolygon = new List<Vector2>();
		public int[] editmenuoptions = new int[8];
		public static Vector2 editpos2;
		public static Vector2 editpos;
		EditType edittype;
		public static Vector2 leveltopleft;
		public static Vector2 levelbottomright;
		public int numberofundos;
		public static int enemyselectmenu;
		public static bool editpaused;
		public static Vector2 levelmove;
		public Enemy currentlyselected;
		public bool createland;
		public List<Vector2> spawnpoints = new List<Vector2>();
		// Option rows per edit type (Terrain, Enemies, Features, Weather, Info) between the title row and Grid/Save/Test/Exit.
		public static int[] editoptionslength = new int[] { 5, 6, 6, 5, 5 };
		public static int enemyselectmenu2;
		public static int levelresizecursory;
		public static int levelresizecursorx;
		public int gridsize;
		public static bool modified;
		public static int saveconfirmationtimer;
		public static List<SpecialTile> continuousplacelist;
		public static int movetime;
		/// <summary>
		/// Resize-screen controls are in screen pixels. This bar spans x 300-500 and y 460-500.
		/// </summary>
		public static Rectangle levelresizelava = new Rectangle(300, 460, 200, 40);
		public Rectangle rightclickmenu;
		public int savemessagetime;
		public int featuresubtype;
		public static int levelwidth;
		public static int levelheight;
		public static bool enemyselectversionmenuopen;
		/// <summary>
		/// Confirm (x 300-395) and Back (x 405-500) sit 10 pixels below the bar and 10 pixels
		/// apart, together matching its 200-pixel width.
		/// </summary>
		public static Rectangle levelresizeconfirm = new Rectangle(300, 510, 95, 40);
		public static Rectangle levelresizeback = new Rectangle(405, 510, 95, 40);
		public bool editgrabbing;
		public int featuretype;
		public bool waterlevelsetting;
		public static bool placingspikes;
		public static bool saved;
		public int groundmode;
		public static bool removingspikes;
		public bool levelresizing;
		// Editor grid steps; 1 is no grid.
		public int[] gridsizepixels = new int[] { 1, 5, 10, 20, 40 };
		public bool enemyselectmenuopen;
		public static int levelresizingexit;
		public bool rightclickmenuactive;
		public static float enemyselectmenucamera;
		public static bool levelresizegrab;
		public static bool levelresizegrabbable;
		public static int editgrab;
		public bool placeplayerspawn;
		public string savemessage;
		public int numberofredos;
		public static bool levelresizeinputframe;
		public static float editcursoranim;
		public static int enemyselectversion;
		public static string levelauthor = "";
		public static bool[] currentenemyversions;
		/// <summary>
		/// Kept parallel to gridsizepixels with the same length and order, so "None" labels the
		/// 1-pixel step and each other label matches its size.
		/// </summary>
		public static string[] gridsizestrings = new string[] { "None", "5", "10", "20", "40" };
		public static List<EnemyQueue> enemyqueuebeforegrab;
		public static Vector2 editposlastframe;
		public string placehelpmessage = "";
		public int editbottomborder = 40;
		public int placehelpmessagetime;
		public static float infoalphatarget;
		public float infoalpha;
		public static bool lockedenemies = false;
		public static List<SpecialTile> specialobjectsbeforegrab;
		public const int maxundos = 30;
		public static string currenteditmenu = "";
		/// <summary>
		/// Display names for the three ground modes, in the same order as the groundmode values
		/// they label.
		/// </summary>
		public string[] groundmodestrings = new string[] { "Polygon", "Rectangle", "Freehand" };
		public int[] visualoptionsoffset = new int[3];
	}
}
