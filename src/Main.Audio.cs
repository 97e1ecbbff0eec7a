/*
 * Declares static audio state shared across Main: two sound instances, four per-layer music arrays
 * of five entries each, and plain counters and levels.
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
		// Music layers and ambient sounds.
		public static SoundEffectInstance rainsound;
		// Music layers of the current song (a song has up to 5, Sound.numtracks); layer 0 plays at first.
		public static float[] musicfadepercent = new float[] { 1f, 0f, 0f, 0f, 0f };
		public static int musictype;
		/// <summary>
		/// musicfade, musicfadeadd and musicvolume have five entries each, like musicfadepercent,
		/// so one index picks the same layer in all four arrays.
		/// </summary>
		public static bool[] musicfade = new bool[5];
		public static int nextmusic;
		public static SoundEffectInstance windsound;
		public static int musictrack;
		public static int nextmusicvariation;
		public static int thunderdelay;
		public static float windsoundvolume;
		public static float[] musicfadeadd = new float[5];
		public static bool onbeat;
		public static int tornadodelay;
		public static float windsoundpitch;
		public static float musicwarningvolume;
		public static float windsoundpitchadd;
		/// <summary>
		/// Every layer starts at full volume, unlike musicfadepercent, where only layer 0 starts at
		/// 1.
		/// </summary>
		public static float[] musicvolume = new float[] { 1f, 1f, 1f, 1f, 1f };
	}
}
