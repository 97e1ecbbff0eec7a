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
		// Camera movement, focus and zoom.
		public static int cameramove;
		public static List<Vector2> camerafocuspoints = new List<Vector2>();
		/// <summary>
		/// The view spans screenwidth / camerazoom world units, as DrawArrow uses it, so at zoom 2
		/// an 800-wide screen shows 400 units.
		/// </summary>
		public static float zoomtarget = 1f;
		public static float groundshake;
		public static float camera2;
		public static float zoomspeed;
		public static int cameracenterx;
		public static int cameramovey;
		public static int cameracentery;
		public static int cameraysquare;
		public static float groundshakeadd;
		public static int cameraunlimited;
		public static CameraFocusType camerafocustype;
		public static int camerathreshold = 40;
		public static bool disablecamera;
		public static float lastcamerazoom = 1f;
		public static Vector2 screenoffset;
	}
}
