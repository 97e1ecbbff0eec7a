/*
 * Declares pause-menu state. Most fields are static, but pause, scrollarrowl and scrollarrowr
 * belong to each Main instance.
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
		// Pause menu state.
		public PauseMenu pause;
		public static float pausepercent;
		public static string descstring1 = "";
		public static string descstring2 = "";
		public static bool paused;
		public static float pausepercent2;
		public static float scrollarrowframe;
		public float scrollarrowl;
		public float scrollarrowr;
		public static float scrollarrowpos;
		public static float scrollarrowrtarget;
		public static float scrollarrowltarget;
		/// <summary>
		/// help is created when the static fields initialize. pause, by contrast, stays null until
		/// assigned.
		/// </summary>
		public static Help help = new Help();
		public static int pausetimer;
		public static string descstring2b = "";
		public static string descstring1b = "";
		public static bool pausetransition;
	}
}
