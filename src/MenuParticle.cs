/*
 * Holds the settings of one menu particle: start position and speed, a graphic index, start and
 * end scale, color and proportion, rotation speed, frame count and camera-follow share.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		public partial class MenuParticle
		{
			public bool delete = false;
			public Vector2 position;
			public Vector2 speed;
			public float scale1;
			public float scale2;
			public Vector2 proportion1;
			public Vector2 proportion2;
			public Color color1;
			public Color color2;
			public float rotationspeed;

			public int frames;
			public int currentframe;
			float percentage;

			public Vector2 scale;
			public Color color;
			public float angle;

			public float linearscale;
			public int graphic;
			public float followcamerapercent;
			public bool loop;
			public bool wrap = true; //true = camera wrapping, false = vertical/horizontal wraparound, false = no wraparound
			public bool layer;

			public MenuParticle(Vector2 p, Vector2 s, int g, float s1, float s2, Color c1, Color c2, float rs, int f, Vector2 prop1, Vector2 prop2, float ang, float followcamerapercent)
			{
				// Both constructors defer to InitParticle; this one passes false for wraparound.
				InitParticle(p, s, g, s1, s2, c1, c2, rs, f, prop1, prop2, ang, followcamerapercent, false);
			}

			public MenuParticle(Vector2 p, Vector2 s, int g, float s1, float s2, Color c1, Color c2, float rs, int f, Vector2 prop1, Vector2 prop2, float ang, float followcamerapercent, bool wraparound)
			{
				InitParticle(p, s, g, s1, s2, c1, c2, rs, f, prop1, prop2, ang, followcamerapercent, wraparound);
			}

			void InitParticle(Vector2 p, Vector2 s, int g, float s1, float s2, Color c1, Color c2, float rs, int f, Vector2 prop1, Vector2 prop2, float ang, float followcamerapercentnew, bool wraparound)
			{
				// wraparound is stored in loop, so wrap keeps its true default; scale, color,
				// percentage and linearscale are not set here.
				loop = wraparound;
				delete = false;
				position = p;
				speed = s;
				graphic = g;
				scale1 = s1;
				scale2 = s2;
				color1 = c1;
				color2 = c2;
				// rs is taken in degrees and kept in radians.
				rotationspeed = MathHelper.ToRadians(rs);
				frames = f;
				currentframe = 0;
				proportion1 = prop1;
				proportion2 = prop2;
				angle = ang;
				followcamerapercent = followcamerapercentnew;
			}
		}
	}
}
