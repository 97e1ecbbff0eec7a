/*
 * Holds the game's 2D particle types, which are short-lived sprites that move, fade and scale over
 * a fixed number of frames. A base particle is set up by InitParticle, which may first retint or
 * swap its sheet cell when the static iceColor or fireColor flags are set, then joins one of
 * Main's particle lists chosen by its draw order, then runs Update once. Update moves it, blends
 * colour and scale by the fraction of life used, and sets delete when that life ends. The
 * subclasses replace Update: one orbits a moving centre, one steps through explosion sheet cells,
 * one spawns three layered fire sprites, and one flashes a hit marker. The Particles cheat
 * stretches every lifetime by scaling the frame count.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;

namespace kitty
{
public partial class Main : Microsoft.Xna.Framework.Game
{
	#region Particle
	public class Particle
	{
		//Position, speed, graphic, scale1, scale2, color1, color2, rotationspeed, frames

		// Cells of the particle sheet that some particles are named by (the graphic argument).
		public static class types
		{
			public const int goo = 2;
			public const int star = 5;
			public const int ring = 6;
		}
		// Draw orders (the draworder argument): 4 is the alpha-blended layer above the tiles.
		public static class priorities
		{
			public const int aboveTiles = 4;
		}
		
		public bool wrap = true;
		/// <summary>
		/// Set by Update once the lifetime has run out; InitParticle clears it again.
		/// </summary>
		public bool delete;
		
		public bool draw;
		public Vector2 position;
		public Vector2 speed;
		public Vector2 acceleration = Vector2.Zero;
		public Texture2D texture = particlegraphics;
		public float scale1;
		public float scale2;
		public Vector2 proportion1;//scale1 as a Vector2
		public Vector2 proportion2;//scale2 as a Vector2
		public Color color1;
		public Color color2;
		public float colorbias = 0;//Makes colorlerp nonlinear
		public float rotationspeed;
		public int frames;
		public int currentframe;//Calculate frame with (float)currentframe / frames and 1 - that
		public Vector2 origin = new Vector2(-1, -1);
		
		/// <summary>
		/// currentframe times the cheat multiplier, divided by frames; it runs from 0 toward 1
		/// while the particle is alive.
		/// </summary>
		private float percentage;//Fraction of life elapsed
		public Vector2 scale;
		public Color color;
		public float angle;
		public float linearscale;
		public bool isHitEffect;
		
		public int graphic;
		public Rectangle rect;
		
		/// <summary>
		/// These are static, so they retint every particle created while they are set, not just
		/// one.
		/// </summary>
		public static bool iceColor;
		public static bool fireColor;
		
		public bool smoothcolor;
		
		public SpriteEffects flip;
		
		public Enemy owner;
		
		public Particle() { }
		
		/// <summary>
		/// Each constructor forwards to InitParticle with defaults: proportions of Vector2.One, a
		/// random angle and draw order 0, unless the caller passes its own.
		/// </summary>
		public Particle(Vector2 position, Vector2 speed, int drawType, float size, float sizediff, Color initialColor, Color initialColor2, float amountToChange, int frames)
		{
			InitParticle(position, speed, drawType, size, sizediff, initialColor, initialColor2, amountToChange, frames, Vector2.One, Vector2.One, RandAngle(), 0);
		}
		
		public Particle(Vector2 position, Vector2 speed, int drawType, float size, float sizediff, Color initialColor, Color initialColor2, float amountToChange, int frames, int draworder)
		{
			InitParticle(position, speed, drawType, size, sizediff, initialColor, initialColor2, amountToChange, frames, Vector2.One, Vector2.One, RandAngle(), draworder);
		}
		
		public Particle(Vector2 position, Vector2 speed, int drawType, float size, float sizediff, Color initialColor, Color initialColor2, float amountToChange, int frames, Vector2 vector, Vector2 vector2)
		{
			InitParticle(position, speed, drawType, size, sizediff, initialColor, initialColor2, amountToChange, frames, vector, vector2, RandAngle(), 0);
		}
		
		public Particle(Vector2 position, Vector2 speed, int drawType, float size, float sizediff, Color initialColor, Color initialColor2, float amountToChange, int frames, Vector2 vector, Vector2 vector2, float angle)
		{
			InitParticle(position, speed, drawType, size, sizediff, initialColor, initialColor2, amountToChange, frames, vector, vector2, angle, 0);
		}
		
		public Particle(Vector2 position, Vector2 speed, int drawType, float size, float sizediff, Color initialColor, Color initialColor2, float amountToChange, int frames, Vector2 vector, Vector2 vector2, float angle, int draworder)
		{
			InitParticle(position, speed, drawType, size, sizediff, initialColor, initialColor2, amountToChange, frames, vector, vector2, angle, draworder);
		}
		
		public void InitParticle(Vector2 p, Vector2 s, int g, float s1, float s2, Color c1, Color c2, float rs, int f, Vector2 prop1, Vector2 prop2, float ang, int type)
		{
			delete = false;
			
			position = p;
			
			// Draw order 2 uses the sheet cell 8 to the right, so goo (2) is drawn from cell 10,
			// at x = 641.
			if (type == 2)
			{
				g += 8;
			}
			
			// Ice retinting skips both explosion subclasses and draw orders 1 and 7.
			if (iceColor && (this is ParticleFireExplosion) == false && (this is ParticleCircleExplosion) == false && type != 7 && type != 1)
			{
				// An end colour of black would turn black again through GetElementColor, so it
				// becomes transparent white, which fades to a transparent tint.
				if (type == 0 || type == 3)
				{
					if (c2 == Color.Black || c2 == Color.TransparentBlack)
					{
						if (c1 != Color.Black)
						{
							c2 = Color.TransparentWhite;
						}
					}
				}
				if (type == 4 || type == 5)
				{
					if (c2.A == 0)
					{
						c2 = Color.TransparentWhite;
					}
				}
				// whitepercent 1 makes the start colour near white, and 0 makes the end colour the
				// pure element tint.
				c1 = GetElementColor(c1, 1);
				c2 = GetElementColor(c2, 0);
				
				// The ifs run in turn, but none feeds the next: 6/14 become goo at 5x size, 0/8
				// become goo at 2x size, and 3/11 move one cell right at 1.5x size.
				if (g == 6 || g == 14)
				{
					g -= 4;
					s1 *= 5;
					s2 *= 5;
				}
				if (g == 0 || g == 8)
				{
					g += 2;
					s1 *= 2;
					s2 *= 2;
				}
				if (g == 3 || g == 11)
				{
					g++;
					s1 *= 1.5f;
					s2 *= 1.5f;
				}
			}
			// If both flags are set, this block runs after the ice block, so it sees the graphic
			// and sizes that block has already changed.
			if (fireColor && (this is ParticleFireExplosion) == false && (this is ParticleCircleExplosion) == false && type != 7 && type != 1)
			{
				if (g == 0 || g == 8 || g == 1 || g == 9 || g == 2 || g == 10 || g == 3 || g == 11 || g == 6 || g == 14)
				{
					// For these cells with draw order 0 or 3, a ParticleSp fire sprite takes the
					// place of this particle. The early return leaves this object without fields
					// set and out of every list.
					if (type == 0 || type == 3)
					{
						if (g == 2 || g == 10)
						{
							s1 /= 1.5f;
							s2 /= 1.5f;
						}
						
						ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
						
						fire.position = position;
						fire.speed = s;
						
						fire.scale = prop1 * s1;
						fire.deletetime = f;
						// The scale moves in equal steps per frame from prop1*s1 to prop2*s2. For
						// example s1 2, s2 0 and f 10 give a start of 2 and a step of -0.2.
						fire.scaleadd = ((prop2 * s2) - fire.scale) / fire.deletetime;
						
						fire.angle = ang;
						fire.rotationspeed = rs;
						
						// An end colour that is transparent or black sets a fade rate of 1/f and
						// halves deletetime.
						if (c2.A == 0 || (c2.R == 0 && c2.B == 0 && c2.G == 0))
						{
							fire.deletespeed = 1f / fire.deletetime;
							fire.deletetime /= 2;
						}
						
						// Draw order 3 is the under-tiles list here, so the fire sprite takes
						// layer 0 to match.
						if (type == 3) { fire.layer = 0; }
						
						return;
					}
				}
				
				// Other cells and draw orders only get their colours retinted, using the same
				// rules as the ice block.
				if (type == 0 || type == 3)
				{
					if (c2 == Color.Black || c2 == Color.TransparentBlack)
					{
						if (c1 != Color.Black)
						{
							c2 = Color.TransparentWhite;
						}
					}
				}
				if (type == 4 || type == 5)
				{
					if (c2.A == 0)
					{
						c2 = Color.TransparentWhite;
					}
				}
				c1 = GetElementColor(c1, 1);
				c2 = GetElementColor(c2, 0);
			}
			
			scale1 = s1;
			scale2 = s2;
			
			graphic = g;
			
			color1 = c1;
			color2 = c2;
			
			// rs is given in degrees and is added to angle each frame as radians.
			rotationspeed = MathHelper.ToRadians(rs);
						
			frames = f;
			currentframe = 0;
			
			proportion1 = prop1;
			proportion2 = prop2;
			
			angle = ang;
			
			// Cells are 64 px wide in the top row, trimmed by 1 px on each side. For example
			// graphic 5 gives the rectangle (321, 1, 62, 62).
			rect = new Rectangle(graphic * 64 + 1, 1, 62, 62);
			
			// In graphic mode 0 about half of the particles are drawn. Other modes draw all of
			// them, and draw orders 1 and 2 are always drawn.
			draw = (rand.Next(0, 2) == 0);
			if (GetGraphicMode() != 0) { draw = true; }
			if (type == 1 || type == 2) { draw = true; }//Always draw
			
			// Draw order picks the list: 0 normal, 1 distort, 2 colour, 3 under, 4 alpha, 5 alpha
			// under, 6 water and 7 shockwave. Any other value joins no list.
			if (type == 0)
			{
				particles.Add(this);
			}
			
			if (type == 1)
			{
				// The distort list holds at most 150, and particles past that are not stored.
				if (particlesdistort.Count() < 150)
				{
					particlesdistort.Add(this);
				}
			}
			
			if (type == 2)
			{
				particlescolor.Add(this);
			}
			
			if (type == 3)
			{
				particlesunder.Add(this);
			}
			
			if (type == 4)
			{
				particlesalpha.Add(this);
			}
			
			if (type == 5)
			{
				particlesalphaunder.Add(this);
			}
			
			if (type == 6)
			{
				particleswater.Add(this);
			}
			
			if (type == 7)
			{
				particleshockwave.Add(this);
				smoothcolor = true;
			}
			
			// Update is virtual, so the subclass override runs here. speed is assigned only
			// afterwards, so this first step does not move a new particle from p, and it leaves
			// currentframe at 1.
			Update();
			
			speed = s;
		}
		
		/// <summary>
		/// Picks one of four 32x16 cells in the row at y = 452.
		/// </summary>
		public static Rectangle LeafRect()
		{
			return new Rectangle(rand.Next(0, 4) * 32, 452, 32, 16);
		}
		
		public virtual void Update()
		{
			// At 0.3 the life lasts 1/0.3 times as long. With frames 10 the particle is deleted
			// when currentframe reaches 34, because 34 * 0.3 >= 10.
			float cheatmult = 1;
			if (Cheats.Active(Cheat.Particles))
			{
				cheatmult = 0.3f;
			}
			
		    // Position takes the old speed before acceleration is added.
		    position += speed;
			speed += acceleration;
			
			percentage = ((float)(currentframe * cheatmult)) / frames;
			
			// On the frame it is deleted, colour, scale and angle are left as they were.
			if (currentframe * cheatmult >= frames)
			{
				delete = true;
			}
			else
			{
				float calcpercentage = percentage;
				
				if (smoothcolor)
				{
					// Eases the colour blend so it changes fast early on. For example percentage
					// 0.5 gives sin(pi/4), about 0.71.
					calcpercentage = (float)Math.Sin((percentage * MathHelper.Pi) / 2);
				}
				if (colorbias == 0)
				{
					color = Color.Lerp(color1, color2, calcpercentage);
				}
				else
				{
					// A bias of 1 or more finishes the blend early: bias 2 reaches color2 at half
					// life.
					if (colorbias >= 1)
					{
						color = Color.Lerp(color1, color2, MathHelper.Clamp(calcpercentage * colorbias, 0, 1));
					}
					else
					{
						// A bias between 0 and 1 holds color1, then blends over the last bias part
						// of life. With 0.75 the blend is (p - 0.25) / 0.75, so it starts at p =
						// 0.25.
						color = Color.Lerp(color1, color2, MathHelper.Clamp((calcpercentage - (1 - colorbias)) / colorbias, 0, 1));
					}
				}

				// Scale always uses the plain percentage and ignores the colour easing.
				linearscale = MathHelper.Lerp(scale1, scale2, percentage);
				// The shape blends from proportion1 to proportion2 while the size blends from
				// scale1 to scale2. At half life with sizes 2 to 0 and shapes (1, 0.03) to (1, 0),
				// scale is (1, 0.015).
				scale = ((proportion1 * (1 - percentage) + proportion2 * percentage) * linearscale);
				angle += rotationspeed;
			}
			
			// Graphic 100 switches at random between two 64 px cells at y = 256 on about one frame
			// in ten.
			if (graphic == 100)
			{
				//Blood
				if (rand.Next(0, 10) == 0)
				{
					rect = new Rectangle(rand.Next(0, 2) * 64, 256, 64, 64);
				}
			}
			
			currentframe++;
		}

		/// <summary>
		/// Makes the particle always drawn and unrotated, with wrap turned off.
		/// </summary>
		public void FullScreenParticle()
		{
			wrap = false;
			draw = true;
			angle = 0;
		}
		
		/// <summary>
		/// Works out the grey level g as the mean of R, G and B, then blends white (1.3g each)
		/// toward a tint by 1 - whitepercent. The tint is orange (1.3g, 0.8g, 0) with both flags
		/// set, red (1.3g, 0, 0) with fire only, and blue (0, 0.5g, 1.3g) with ice only. Alpha is
		/// kept. For example white under ice with whitepercent 0 gives about (0, 128, 255), since
		/// Color clamps 1.3 down to 1.
		/// </summary>
		public static Color GetElementColor(Color c, float whitepercent)
		{
			//Gets a color representing it with a different color, with whitepercent referring to how points are given to white
			
			//It works by getting the color's white saturation and averaging it into a gray scale, then greatly oversaturating
			//it to get a white color. Then it takes the color's remaining red=blue=green value and adding it, lerping it with
			//the appropriate color
			
			if (fireColor && iceColor)
			{
				float whitecolor = ((float)c.R / 255 + (float)c.G / 255 + (float)c.B / 255) / 3;//Makes color into grayscale
				Color mixcolor = Color.Lerp(new Color(whitecolor * 1.3f, whitecolor * 1.3f, whitecolor * 1.3f), new Color(whitecolor * 1.3f, whitecolor * 0.8f, 0), 1 - whitepercent);
				mixcolor.A = c.A;
				return mixcolor;
			}
			else if (fireColor)
			{
				float whitecolor = ((float)c.R / 255 + (float)c.G / 255 + (float)c.B / 255) / 3;
				Color mixcolor = Color.Lerp(new Color(whitecolor * 1.3f, whitecolor * 1.3f, whitecolor * 1.3f), new Color(whitecolor * 1.3f, 0, 0), 1 - whitepercent);
				mixcolor.A = c.A;
				return mixcolor;
			}
			else if (iceColor)
			{
				float whitecolor = ((float)c.R / 255 + (float)c.G / 255 + (float)c.B / 255) / 3;//Makes color into grayscale
				Color mixcolor = Color.Lerp(new Color(whitecolor * 1.3f, whitecolor * 1.3f, whitecolor * 1.3f), new Color(0, whitecolor * 0.5f, whitecolor * 1.3f), 1 - whitepercent);
				mixcolor.A = c.A;
				return mixcolor;
			}
			
			// With neither flag set the colour comes back unchanged.
			return c;
		}
	}
	#endregion
	
	#region ParticleTornado
	/// <summary>
	/// Each frame it finds a point on an ellipse around centerpos. The radius grows over the life,
	/// and the ellipse is squeezed in x by spinwidth, then turned by offsetangle. The sprite is
	/// stretched along the line from the last point to the new one, so the frames trace a spiral.
	/// </summary>
	public class ParticleTornado : Particle
	{
		//The same as Particle, but it's on a circular graph that rotates around a center position
		
		public Vector2 centerpos;
		private float size = 1;//Used to scale the radius and the angle width
		private Vector2 positionadd;
		private Vector2 lastpos;
		private float rotationposition;
		private float offsetangle;
		/// <summary>
		/// For size 1 this is 0.125, so the horizontal reach is an eighth of the vertical.
		/// </summary>
		public float spinwidth;//1 / (8 * size)
		
		public float radius = 100;
		
		/// <summary>
		/// The radius is full at frames / extendmult. For example 2 makes it full at half life.
		/// </summary>
		public float extendmult = 1;//Extends animation by multiplying
		
		public float particlewidth = 1;
		
		/// <summary>
		/// InitParticle is not called, so the particle goes straight into particles and keeps one
		/// fixed colour.
		/// </summary>
		public ParticleTornado(Vector2 p, float a, int f, float s, Color c)
		{
			Init(p, a, f, s, c);
			particles.Add(this);
		}

		public ParticleTornado(Vector2 p, float a, int f, float s, Color c, bool under)
		{
			Init(p, a, f, s, c);
			if (under) { particlesunder.Add(this); }
			else { particles.Add(this); }
		}
		
		private void Init(Vector2 p, float a, int f, float s, Color c)
		{
			offsetangle = a;
						
			lastpos = Vector2.Zero;
			
			rotationspeed = 0.1f;
			rotationposition = RandAngle();
			
			graphic = 5;
			scale = Vector2.Zero;
			
			centerpos = p;
			
			frames = f;
			currentframe = 0;

			if (iceColor || fireColor)
			{
				// The amount of white is random for each tornado, so their tints differ.
				c = GetElementColor(c, (float)rand.NextDouble());
			}
			
			color = c;
			
			size = s;
			spinwidth = (1f / (8f * size));
			
			rect = new Rectangle(320, 0, 64, 64);
			
			// Tornadoes are hidden in graphic mode 0.
			if (GetGraphicMode() == 0)
			{
				draw = false;
			}
			else
			{
				draw = true;
			}
		}

		public override void Update()
		{
			float cheatmult = 1;
			if (Cheats.Active(Cheat.Particles))
			{
				cheatmult = 0.3f;
			}
			
			// The orbit moves on by 0.1 rad per frame, or by 0.03 with the cheat.
			rotationposition += rotationspeed * cheatmult;
			
			float leng = MathHelper.Clamp(currentframe * cheatmult / frames * extendmult, 0, 1);
			positionadd = AngleToVector(rotationposition) * leng * radius;
			
			positionadd *= size;
			positionadd.X *= spinwidth;
			
			// lastpos is stored before the offset turn, so the direction is worked out unturned
			// and offsetangle is then added.
			angle = AngleTo(positionadd, lastpos) + offsetangle;
			// Width is the length of the segment / 32, so it covers the distance moved. Height
			// shrinks from 0.25 * particlewidth to 0 over the life.
			scale = new Vector2((float)Math.Sqrt(DistanceSq(positionadd, lastpos)) / 32, MathHelper.Lerp(1f, 0f, cheatmult * currentframe / frames) * 0.25f * particlewidth);
			
			lastpos = positionadd;
			
			centerpos = AddCameraMovement(centerpos);
			centerpos += speed;
			
			float leng2 = (float)Math.Sqrt(DistanceSq(positionadd, Vector2.Zero));
			// Turns the offset by offsetangle and keeps its length.
			positionadd = AngleToVector(AngleTo(Vector2.Zero, positionadd) + offsetangle) * leng2;
			
			position = centerpos + positionadd;
			
			currentframe++;
			// The test is strictly greater than, so this lives one frame longer than the base
			// particle.
			if (currentframe * cheatmult > frames)
			{
				delete = true;
			}
		}
	}
	#endregion

	#region ParticleCircleExplosion
	public class ParticleCircleExplosion : Particle
	{
		/// <summary>
		/// The number of frames to wait before starting. While waiting, currentframe does not move,
		/// so the life starts after the delay.
		/// </summary>
		private int delay;
		
		/// <summary>
		/// InitParticle is not called, so the element flags never retint this explosion.
		/// </summary>
		public ParticleCircleExplosion(Vector2 p, int d, int f, float s, Color c1, Color c2)
		{
			Init(p, d, f, s, c1, c2);
			particles.Add(this);
		}

		public ParticleCircleExplosion(Vector2 p, int d, int f, float s, Color c1, Color c2, bool under)
		{
			Init(p, d, f, s, c1, c2);
			if (under) { particlesunder.Add(this); }
			else { particles.Add(this); }
		}
		
		private void Init(Vector2 p, int d, int f, float s, Color c1, Color c2)
		{
			position = p;
			frames = f;
			currentframe = 0;
			color1 = c1;
			color2 = c2;
			scale1 = s;
			delay = d;
			
			draw = true;
		}

		public override void Update()
		{
			if (delay > 0)
			{
				delay--;
				return;
			}
			
			float cheatmult = 1;
			if (Cheats.Active(Cheat.Particles))
			{
				cheatmult = 0.3f;
			}
			
			// graphiccalc runs from 0 to 9 over the life. Scale reaches scale1 after the first
			// third.
			float graphiccalc = (float)(9) * ((currentframe * cheatmult) / frames);
			scale = new Vector2(Math.Min(graphiccalc / 3, 1) * scale1);
			graphiccalc = Math.Max(graphiccalc - 1, 0);
			
			// The cell index is graphiccalc - 1, never below 0, in rows of four cells from (705,
			// 385). For example 5.5 gives 4.5, which is column 0 of row 1, at (705, 449).
			rect = new Rectangle((int)(graphiccalc % 4f) * 64 + 1 + 64 * 11, (int)(graphiccalc / 4f) * 64 + 385, 62, 62);

			currentframe++;
			if (currentframe * cheatmult > frames)
			{
				delete = true;
				return;
			}
			
			// Colour is set after the frame counts up, so it does not change on the frame it is
			// deleted.
			color = Color.Lerp(color1, color2, ((float)(currentframe * cheatmult) / frames));
		}
	}
	#endregion

	#region ParticleFireExplosion
	public class ParticleFireExplosion : Particle
	{
		/// <summary>
		/// The number of frames each of the four animation cells is shown.
		/// </summary>
		private int animspeed;
		private int yoffset;
		
		/// <summary>
		/// Acts only as a spawner. It joins no list itself and creates three layered children that
		/// share one random angle, using sheet rows 0 to 2.
		/// </summary>
		public ParticleFireExplosion(Vector2 pos, Vector2 speed, int frames, float size1, float size2, Color c1s, Color c2s, Color c3s, Color c1f, Color c2f, Color c3f, bool under)
		{
			// With fire only, the layers are pure red, yellow and white. The start colours keep
			// the caller's alpha and the end colours have alpha 0.
			if (fireColor && iceColor == false)
			{
				c1s = new Color((byte)255, (byte)0, (byte)0, c1s.A);
				c2s = new Color((byte)255, (byte)255, (byte)0, c2s.A);
				c3s = new Color((byte)255, (byte)255, (byte)255, c3s.A);
				
				c1f = new Color((byte)255, (byte)0, (byte)0, (byte)0);
				c2f = new Color((byte)255, (byte)255, (byte)0, (byte)0);
				c3f = new Color((byte)255, (byte)255, (byte)255, (byte)0);
			}
			else if (iceColor)
			{
				// With ice, the first layer gets the full tint (whitepercent 0) and the other two
				// stay nearly white.
				c1s = GetElementColor(c1s, 0);
				c2s = GetElementColor(c2s, 1);
				c3s = GetElementColor(c3s, 1);
			
				c1f = GetElementColor(c1f, 0);
				c2f = GetElementColor(c2f, 1);
				c3f = GetElementColor(c3f, 1);
			}
			
			float angle = RandAngle();
			
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c1s, c1f, angle, 0, under);
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c2s, c2f, angle, 1, under);
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c3s, c3f, angle, 2, under);
		}
		
		public ParticleFireExplosion(Vector2 pos, Vector2 speed, int frames, float size1, float size2, Color c1s, Color c2s, Color c3s, bool under = false)
		{
			if (fireColor && iceColor == false)
			{
				c1s = new Color((byte)255, (byte)0, (byte)0);
				c2s = new Color((byte)255, (byte)255, (byte)0);
				c3s = new Color((byte)255, (byte)255, (byte)255);
			}
			else if (iceColor)
			{
				c1s = GetElementColor(c1s, 0);
				c2s = GetElementColor(c2s, 1);
				c3s = GetElementColor(c3s, 1);
			}
			
			float angle = RandAngle();
			
			// Each end colour is its start colour with alpha 0, so every layer fades out.
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c1s, new Color(c1s, (byte)0), angle, 0, under);
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c2s, new Color(c2s, (byte)0), angle, 1, under);
			new ParticleFireExplosion(pos, speed, frames, size1, size2, c3s, new Color(c3s, (byte)0), angle, 2, under);
		}
		
		public ParticleFireExplosion(Vector2 pos, Vector2 speed, int frames, float size1, float size2, Color c1, Color c2, float angle, int y, bool under)
		{
			animspeed = 3;
			
			// Draw order 3 when under, otherwise 0. InitParticle skips its retinting because this
			// is a ParticleFireExplosion.
			InitParticle(pos, speed, 0, size1, size2, c1, c2, 0, frames, Vector2.One, Vector2.One, angle, (under) ? 3 : 0);
			yoffset = y;
			draw = true;
			colorbias = 0.75f;
			// InitParticle's own Update ran before yoffset was set, so it used row 0. This second
			// call sets the right row, and it is also the first step to use colorbias 0.75.
			Update();
		}
		
		public override void Update()
		{
			float cheatmult = 1;
			if (Cheats.Active(Cheat.Particles))
			{
				// This 0.7 slows only the cell animation. The life, in base.Update, uses its own
				// 0.3.
				cheatmult = 0.7f;
			}
			
			// Worked out before base.Update adds to currentframe. For example currentframe 7 with
			// animspeed 3 gives cell 2.
			int animframe = ((int)(cheatmult * currentframe) / animspeed) % 4;
			
			base.Update();
			scale /= 2;
			
			// Uses 128 px cells, one row per layer, from y = 513.
			rect = new Rectangle(animframe * 128 + 1, 513 + yoffset * 128, 126, 126);
		}
	}
	#endregion

	#region ParticleGuard
	/// <summary>
	/// A hit marker that floats up 1 px each frame, pops open, shrinks from triple size and flashes
	/// between two colours.
	/// </summary>
	public class ParticleGuard : Particle
	{
		//Used in Guard Stance and Counter (and other related skills) as an effect where melee or other attacks hit on Kat's guard.
		private int delay;

		/// <summary>
		/// The value is used as an index. Each one picks a 22 px strip 23 px higher on the sheet,
		/// at y = 609 - 23 * type, so Guard is at 609 and Critical at 517.
		/// </summary>
		public enum PType { Guard, Reflect, Immune, Muscles, Critical }

		public ParticleGuard(Vector2 p, float s, PType type)
		{
			position = p;
			// The life in frames comes from brickheight.
			frames = brickheight;
			currentframe = 0;

			// Muscles uses Reflect's colours, and Critical falls through to the last branch.
			if (type == PType.Guard)
			{
				color1 = Color.Blue;
				color2 = new Color((byte)0, (byte)255, (byte)255);
			}
			else if ((type == PType.Reflect) || (type == PType.Muscles))
			{
				color1 = Color.Red;
				color2 = Color.White;
			}
			else if (type == PType.Immune)
			{
				color1 = new Color((byte)0, (byte)255, (byte)0);
				color2 = new Color((byte)0, (byte)255, (byte)255);
			}
			else
			{
				color1 = new Color((byte)255, (byte)255, (byte)0);
				color2 = new Color((byte)255, (byte)128, (byte)255);
			}
			scale1 = s;

			rect = new Rectangle(513, 489 - 23 * (int)type + 97 + 23, 125, 22);

			draw = true;
			isHitEffect = true;

			// InitParticle is not called, so the marker is never retinted and goes straight into
			// the alpha list.
			particlesalpha.Add(this);
		}

		public override void Update()
		{
			position.Y--;
			// Width follows min(5 sin(pi * t), 1), so it opens to full within the first few
			// percent of the life and closes again at the end. Height stays at 1.
			scale = new Vector2((float)Math.Min(Math.Sin((double)(((float)currentframe / (float)frames) * 3.1415927f)) * 5, 1), 1) * scale1;
			// This multiplier drops from 3 to 1 over the first 20 frames. For example at frame 10
			// it is 3 - 2 sin(pi/4), about 1.59.
			scale *= 3f - ((float)Math.Sin((double)(Math.Min((float)currentframe / 20f, 1f) * (3.1415927f / 2f))) * 2f);
			currentframe++;
			// Colours switch every 4 frames.
			if (currentframe % 8 < 4)
			{
				color = color1;
			}
			else
			{
				color = color2;
			}
			if (currentframe > frames)
			{
				delete = true;
			}
		}
	}
	#endregion

	#region ParticleIthirandh
	public partial class ParticleIthirandh : Particle
	{
		private float jiggleframe;
		private Vector2 jiggle;
		
		private float angleslow;
		private float stretchslow;
		private bool dripping;
		
		private float size;
		private bool inground;
		private int numframes;
		private int frame;
		
		private Particle3D particle;
		
		private float jigglespeed = 1;
		
		/// <summary>
		/// Inside this class this float hides the inherited Vector2 scale.
		/// </summary>
		private float scale = 1f;
		private bool firstframe = true;
		
		public static Texture2D particlegraphics;
		
		private SpriteBlendMode blend;
		
		/// <summary>
		/// The same as the four-argument constructor with Size 1, Speed 4 and num 5.
		/// </summary>
		public ParticleIthirandh(Vector2 Position)
		{
			Init(Position, 1, 4, 5, true, 90, Color.White, false, SpriteBlendMode.AlphaBlend);
		}
		
		public ParticleIthirandh(Vector2 Position, float Size, float Speed, int num)
		{
			Init(Position, Size, Speed, num, true, 90, Color.White, false, SpriteBlendMode.AlphaBlend);
		}
	}
	#endregion
}
}
