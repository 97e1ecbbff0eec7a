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
		// Display and game settings chosen on the start screen and in the options.
		public static GraphicMode graphicmode;
		public static int screenwidthd = 800;
		public static int resolution;
		public static int sideborder;
		public static byte warningsound;
		public static VSyncSetting vsync;
		public static int screenheightd = 600;
		public static ContrastMode contrastmode;
		public static TimeStepSetting timestep;
		public static bool usenativeres;
		public static int defaultresolution = 1;
		// Windowed resolutions offered on the start screen; defaultresolution is 800 x 600.
		public static int[] resolutionsx = new int[] { 640, 800, 1024, 1280, 1600 };
		public static int[] resolutionsy = new int[] { 480, 600, 768, 960, 1200 };
		public static int delaytofixresolutionoptionbug;
		public static GraphicsDeviceManager graphics;
	}
}
