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
		// Title, main menu, character select and exit screen state.
		public static List<MenuMessage> menumessages = new List<MenuMessage>();
		public static float menupercent;
		public static int menuframe;
		public static float menumessagepercent;
		public static float mainmenuspeed = 1f;
		public static string[] menuoptions;
		public static int menunum;
		public static float cloudscroll;
		public static float characterSelectPercent;
		public static float menudarken;
		public static float titlefadepercent;
		public static float menuframe2;
		// Title size and place: 1 is full size at the corner spot.
		public static float titlesize = 1f;
		public static bool baremenu = false;
		public static bool exitinggame;
		// The shutdown cutscenes played last, oldest first.
		public static string[] lastexits = new string[5];
		public static SavantKick exitingsavantblip;
		public static AppearEffect menueffect;
		public static bool menuinvisible;
		public static bool characterSelectExit;
		public static float logoalpha;
		public static int menumessagetime;
		public static List<Vector2> oldcursorpositions = new List<Vector2>();
		public static float faceflash;
		public static bool characterSelectActive;
		public static float exitgamepercent;
		public static bool characterSelectConfirmed;
		public static float menudarkentarget;
		public static float logoframe;
		public static List<MenuParticle> particlesmenu = new List<MenuParticle>();
		public static bool drawCharacterSelect;
		public static float cloudscroll2;
		public static float exitgamecenteralpha;
		public static List<MenuLine> lines2 = new List<MenuLine>();
		public static int exitgameframe;
		public static int characterselectframe;
		public static int secretnum;
		// No title image is loaded at first, so the first LoadTitleImage loads one.
		public static int currenttitlebackground = -1;
		public static bool watchedplugmessage;
		public static bool reloadtitleimage;
		// Best wave needed for each further starting-weapon option.
		public static long[] minimumwaveforoptions = new long[] { 0, 0, 11, 21, 31 };
		public static float mousetrailpercent;
		public const int cursortraillength = 10;
		public static bool watchedpiracymessage;
		// Key sequence of the secret in the endless menu.
		public static Keys[] secret = new Keys[] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Left, Keys.Right, Keys.Left, Keys.Right, Keys.B, Keys.A };
	}
}
