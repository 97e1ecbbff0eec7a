/*
 * Declares the level-loading and loading-screen state of the partial Main class. Most of it is
 * static, so every part of Main reads and writes one shared copy.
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
		// Level and loading-screen state.
		public static int loadingscreentype = -2;
		/// <summary>
		/// This is an instance field and is null until a Texture2D is assigned.
		/// </summary>
		public Texture2D loadingenemy;
		public static bool abortLevelLoad;
		public static bool levelLoadFinished;
		/// <summary>
		/// The array has three slots, all 0 at start.
		/// </summary>
		public static int[] loadingscreentypeslast = new int[3];
		public static bool loadingscreen;
		public static int loadingseed;
		public static int levelloadfail;
		/// <summary>
		/// Stays null until a Thread is assigned.
		/// </summary>
		public static Thread levelLoadThread;
		public static bool doneloadingloadingimage;
		public string loadingscreen1 = "";
		public string loadingscreen2 = "";
	}
}
