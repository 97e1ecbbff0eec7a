/*
 * Declares results-screen state; every field is static except resultsactive.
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
		// Results screen state.
		public static string[] resultsstrings;
		public static int resultsmenux;
		public static int targetscore;
		public static int targettime;
		public bool resultsactive;
		public static float resultspercent;
		public static int targetdamage;
		public static int resultsmissiontocheckfor;
		public static int resultsmenuxlast;
		/// <summary>
		/// lastleveltime is created up front, while resultsstrings and resultsperfects stay null
		/// until arrays are assigned.
		/// </summary>
		public static Timer lastleveltime = new Timer();
		public static bool resultsselected;
		public static float resultsyoffset;
		/// <summary>
		/// The default Color has all four channels at 0 until a value is set.
		/// </summary>
		public static Color resultscolor;
		public static bool[] resultsperfects;
	}
}
