/*
 * Describes one special level tile: metal blocks, barriers, spikes, lava, platforms or conveyors,
 * and portals. Each tile takes a new id from the shared shot counter, can be cloned, compared and
 * clamped into the play area. For platforms it measures the girders, or the vines hanging from the
 * ends, computes the walking height at any x with sag, wave and burn effects, and draws the
 * girders. It also gives metal hit points, a widened hit box and which player shots pass through.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		public class SpecialTile
		{
			/// <summary>
			/// Each constructor replaces this with a fresh ID and copies it to id, so it holds the
			/// last ID issued.
			/// </summary>
			public static int shotid = NewShotID();
			public int id;
			public int type; //0 -- platform; 1 -- metal block:  2 -- lava pit
			public bool save = true;
			public bool hardmodeonly;
			public bool draw = true;
			public Point pos1;
			public Point pos2;
			public Point nextpos1; //for laser techniques
			public Point nextpos2; //for laser techniques
			public Rectangle rect;
			public float animation1 = 0;
			public float animation2 = 0;
			public float animation3 = 0;
			public float animation4 = 0;
			public bool deleted = false;
			public EnemyQueue lockenemyqueue;
			public Enemy lockenemy;
			public bool broken = false;
			public Vector2 breakpos;
			public Vector2 breakspeed;
			public int lavacolor;
			public int conveyordirection; //sign is direction, magnitude is speed
			public int girderlength1;
			public int girderlength2;
			public float conveyorspeed;
			public float conveyoranim = 0;
			/// <summary>
			/// 1 keeps a regular platform at pos1/pos2; lower values lift it along its girders in
			/// GetPlatformPos1/2.
			/// </summary>
			public float rolldown = 1;
			public int hitpoints;
			public Vector2 movedir; //for enemies
			public Enemy link;
			public short platformtype;
			public float leftstand;
			public float rightstand;
			public int vineburncenter;
			public int vineburntime;
			public byte crystalid;
			public static byte nextcrystalid;
			public static byte[] damages;

			public static SoundEffectInstance conveyorsound1;
			public static SoundEffectInstance conveyorsound2;
			public static SoundEffectInstance conveyorsound3;
			public static float conveyorvolume1 = 0f;
			public static float conveyorvolume2 = 0f;
			public static float conveyorvolume3 = 0f;

			public static int minmetalsize = 32;

			/// <summary>
			/// The type numbers, as CreateSpecialTile builds them: 0 metal block, 1 energy barrier,
			/// 2 spike, 3 lava (acid), 4 platform (conveyor when conveyordirection is set), 5 portal.
			/// </summary>
			public enum Type { MetalGround, Barrier, Spike, Lava, Platform, Portal }
			public const int metalblock = (int)Type.MetalGround, energybarrier = (int)Type.Barrier, spike = (int)Type.Spike, platform = (int)Type.Platform, portal = (int)Type.Portal;

			public SpecialTile(int Type, Point Pos1, Point Pos2, Rectangle Rect)
			{
				shotid = NewShotID();
				id = shotid;
				type = Type;
				pos1 = Pos1;
				pos2 = Pos2;
				rect = Rect;
				leftstand = pos1.X;
				rightstand = pos2.X;
			}

			public SpecialTile(int Type, Point Pos1, Point Pos2, Rectangle Rect, bool Save, EnemyQueue LockEnemyQueue)
			{
				shotid = NewShotID();
				id = shotid;
				type = Type;
				pos1 = Pos1;
				pos2 = Pos2;
				rect = Rect;
				save = Save;
				lockenemyqueue = LockEnemyQueue;
			}

			public SpecialTile Clone()
			{
				// The copy gets a new id; fields not listed, such as hitpoints, animations and
				// girder lengths, start at their defaults.
				return new SpecialTile(type, pos1, pos2, rect, save, lockenemyqueue) {lockenemy = lockenemy, crystalid = crystalid, conveyordirection = conveyordirection, platformtype = platformtype, hardmodeonly = hardmodeonly};
			}

			public bool Equals(SpecialTile other)
			{
				// Compares layout and the queue reference only; id, platformtype and conveyor
				// settings are ignored.
				return type == other.type && pos1 == other.pos1 && pos2 == other.pos2 && rect == other.rect && lockenemyqueue == other.lockenemyqueue;
			}

			public override string ToString()
			{
				return type.ToString();
			}

			public void ClampToBounds()
			{
				pos1.X = ClampPart(pos1.X, false);
				pos1.Y = ClampPart(pos1.Y, true);

				pos2.X = ClampPart(pos2.X, false);
				pos2.Y = ClampPart(pos2.Y, true);

				// Right and bottom are taken before X and Y move, so the rect shrinks to fit
				// instead of shifting; e.g. X -10, width 50 becomes X at the side threshold with
				// the right edge still at 40.
				int right = rect.Right;
				int bottom = rect.Bottom;
				rect.X = ClampPart(rect.X, false);
				rect.Y = ClampPart(rect.Y, true);
				right = ClampPart(right, false);
				bottom = ClampPart(bottom, true);
				rect.Width = right - rect.X;
				rect.Height = bottom - rect.Y;
			}

			private int ClampPart(int num, bool vertical)
			{
				// Steps one pixel at a time into [screensidesthreshold, playwidth -
				// screensidesthreshold], or vertically into [screentopthreshold + 1, playheight -
				// screenbottomthreshold].
				if (!vertical)
				{
					while (num < screensidesthreshold)
						num += 1;
					while (num > playwidth - screensidesthreshold)
						num -= 1;
				}
				else
				{ 
					while (num < screentopthreshold + 1)
						num += 1;
					while (num > playheight - screenbottomthreshold)
						num -= 1;
				}
				return num;
			}

			public void CalculateGirders()
			{
				// Regular platforms measure girders upward; types 1 to 3 measure downward.
				int dir = 1;
				if(platformtype == 1 || platformtype == 2 || platformtype == 3)
					dir = -1;
				var goal = Vector2.Zero;
				goal.X = pos1.X;
				goal.Y = pos1.Y;
				while ((TerrainCheckSpecific(goal) != 2 || gamemode != GameMode.Mission) && (goal.Y > 0 && goal.Y < playheight)) //infinite length if not on mission
					goal.Y -= minmetalsize * dir;
				if(gamemode == GameMode.Mission)
					while (TerrainCheckSpecific(goal) == 2 && goal.Y < pos1.Y)
						goal.Y += dir;
				girderlength1 = (int)(pos1.Y - goal.Y) * dir;

				goal.X = pos2.X;
				goal.Y = pos2.Y;
				while ((TerrainCheckSpecific(goal) != 2 || gamemode != GameMode.Mission) && (goal.Y > 0 && goal.Y < playheight)) //infinite length if not on mission
					goal.Y -= minmetalsize * dir;
				if (gamemode == GameMode.Mission)
					while (TerrainCheckSpecific(goal) == 2 && goal.Y < pos2.Y)
						goal.Y += dir;
				girderlength2 = (int)(pos2.Y - goal.Y) * dir;
			}

			public void MakeMetalBlockCrystal()
			{
				crystalid = nextcrystalid;
				// The byte counter wraps to 0 after 255.
				nextcrystalid++;
			}

			public Point GetPlatformPos1()
			{
				if (platformtype == 0) //regular
				{
					// Lifts the end by the rolled-up part of the girder; e.g. girderlength1 320
					// and rolldown 0.5 give 160 px above pos1.
					return new Point(pos1.X, pos1.Y - (int)(girderlength1 * (1 - rolldown)));
				}
				else
				{
					return pos1;
				}
			}

			public Point GetPlatformPos2()
			{
				if (platformtype == 0) //regular
				{
					return new Point(pos2.X, pos2.Y - (int)(girderlength2 * (1 - rolldown)));
				}
				else
				{
					return pos2;
				}
			}

			public float GetPlatformHeight(float x)
			{
				if (gamemode != GameMode.Mission)
				{
					// Outside missions x is shifted by whole playwidths toward the span between
					// the ends.
					while (x < pos1.X)
						x += playwidth;
					while (x > pos2.X)
						x -= playwidth;
				}
				if (platformtype == 1 || platformtype == 2 || platformtype == 3)
				{
					if (x > pos1.X && x < pos2.X)
					{
						// A positive vineburntime opens a hole of that half-width around
						// vineburncenter; a negative one opens half-width -(vineburntime + 30),
						// e.g. -100 gives ±70 and -30 to -1 none, reported as float.MaxValue.
						if(vineburntime > 0 && x > vineburncenter - vineburntime && x < vineburncenter + vineburntime)
							return float.MaxValue;
						if (vineburntime < 0 && x > vineburncenter + (vineburntime + 30) && x < vineburncenter - (vineburntime + 30))
							return float.MaxValue;
					}
				}
				return GetPlatformHeightWithoutBurn(x);
			}

			public float GetPlatformHeightWithoutBurn(float x)
			{
				Vector2 p1 = new Vector2((int)GetPlatformPos1().X, (int)GetPlatformPos1().Y);
				Vector2 p2 = new Vector2((int)GetPlatformPos2().X, (int)GetPlatformPos2().Y);
				if (gamemode != GameMode.Mission) //automatic movements
				{
					while (x < p1.X)
						x += playwidth;
					while (x > p2.X)
						x -= playwidth;
				}
				// While inDatabase the stand points are reset to the ends, so no wave is drawn.
				if (inDatabase) //reset waves back to normal so it looks right
				{
					leftstand = p1.X;
					rightstand = p2.X;
				}
				if (platformtype == 1 || platformtype == 2 || platformtype == 3)
				{
					if (x > p1.X && x < p2.X)
					{
						// Each stand point's wave is TriangleWaveSin of its share of the span
						// times π.
						float leftwave = TriangleWaveSin((leftstand - p1.X) / (p2.X - p1.X) * (float)System.Math.PI);
						float rightwave = TriangleWaveSin((rightstand - p1.X) / (p2.X - p1.X) * (float)System.Math.PI);
						float movemod = 0;
						if (x == leftstand)
						{
							movemod = leftwave;
						}
						else if (x == rightstand)
						{
							movemod = rightwave;
						}
						else if (x < leftstand)
						{
							// movemod rises linearly from 0 at p1 to leftwave, blends between the
							// stands, and falls back to 0 at p2.
							movemod += (x - p1.X) / (leftstand - p1.X) * leftwave;
						}
						else if (x > rightstand)
						{
							movemod += ((1 - (x - rightstand) / (p2.X - rightstand))) * rightwave;
						}
						else
						{
							movemod = MathHelper.Lerp(leftwave, rightwave, (x - leftstand) / (rightstand - leftstand)); //arc between
						}

						// A stand point sitting on an end makes a 0/0 ratio; NaN is then treated
						// as no wave.
						if (float.IsNaN(movemod))
							movemod = 0;

						float flexmove = (float)System.Math.Sin((x - p1.X) / (p2.X - p1.X) * (float)System.Math.PI) * 0.4f;
						// flexmove is a sine sag peaking at 0.4 mid-span; flexheight is 20 plus a
						// thirtieth of the span, e.g. 40 for 600 px.
						float flexheight = 20 + (GetPlatformPos2().X - GetPlatformPos1().X) / 30;
						// Burning shifts movemod fully to the doubled sag once |vineburntime|
						// reaches 80 and deepens the sag by 1 + |vineburntime|/400, except when
						// linked to Vaerzet.
						var burnpercent = (float)System.Math.Abs(vineburntime) / 400;
						if (!(link is Vaerzet))
							movemod = MathHelper.Lerp(movemod, flexmove * 2, MathHelper.Clamp(burnpercent * 5, 0f, 1f));
						if (burnpercent > 0 && !(link is Vaerzet))
							flexheight *= (1 + burnpercent);
						float jerkmove = 0;
						if (platformtype == 2)
						{
							// Type 2 adds a travelling ripple up to 4 px mid-span, tripled once
							// vineburntime falls to -60.
							jerkmove = (float)System.Math.Sin((x + Main.totalframes * 2) / 30) * 10 * flexmove;
							if (vineburntime < 0)
							{
								var burnboost = MathHelper.Clamp(vineburntime / -60f, 0f, 1f);
								jerkmove *= burnboost * burnboost * burnboost * 2 + 1;
							}
						}
						// The straight line between the ends plus the sag; e.g. span 600, movemod
						// 0 puts mid-span 16 px below it, movemod 1 the full 40.
						return YOnLineFromX(p1, p2, x, p1.Y) + MathHelper.Lerp(flexmove, 1f, movemod) * flexheight + jerkmove;
					}
				}

				return YOnLineFromX(p1, p2, x, p1.Y);
			}

			public void DrawGirder(SpriteBatch spriteBatch, Point pos, Texture2D specialtiles, int maxlength)
			{
				bool vinedead = false;
				// With the VineDead hard option, type 2 loses its cement look and draws like type
				// 3 vines.
				if (InHardModeMenu() || hardmode)
				{
					if (hardoptions.Contains("VineDead"))
						vinedead = true;
				}
				if (platformtype == 0)
				{
					maxlength = (int)(maxlength * rolldown);
				}
				var drawpos = Vector2.Zero;
				drawpos.X = pos.X + camera;
				drawpos.Y = pos.Y;
				// The camera offset can push x outside the play width, so it is wrapped back into
				// 0..playwidth.
				while (drawpos.X < 0)
					drawpos.X += playwidth;
				while (drawpos.X > playwidth)
					drawpos.X -= playwidth;

				if (platformtype == 0)
				{
					if(System.Math.Abs(conveyordirection) > 5)
					{
						var conveyormagnitude = System.Math.Abs(conveyordirection * conveyorspeed);
						var conveyorshake = Vector2.Zero;
						// Fast conveyors shake the girder by (magnitude - 4)/4 px along
						// conveyoranim, e.g. magnitude 8 gives 1 px.
						if(conveyormagnitude > 4)
							conveyorshake = AngleToVector(conveyoranim) * (conveyormagnitude - 4) / 4;
						drawpos += RoundVector(conveyorshake);
					}
				}

				// Shade starts at 200 (140 for types 0 and 2) and darkens by 20 per 32 px segment
				// down to its floor.
				byte greenness = 200;
				byte mingreenness = brickheight;
				if (platformtype == 0 || platformtype == 2)
				{
					greenness = 140;
					mingreenness = 30;
				}
				while (maxlength > 0)
				{
					// Types 1 to 3 draw segments downward; regular girders draw upward from the
					// platform.
					if (platformtype == 1) //rivit
					{
						spriteBatch.Draw(specialtiles, drawpos + new Vector2(0, 32), new Rectangle(0, 368, 8, System.Math.Min(maxlength, 32)), new Color((byte)(greenness / 2), greenness, (byte)(greenness / 2)),
						   (float)System.Math.PI, new Vector2(4, 0), new Vector2(animation3, 1), SpriteEffects.None, 0);
						drawpos.Y += 32;
					}
					else if(platformtype == 2 && !vinedead) //cement + vines
					{
						spriteBatch.Draw(specialtiles, drawpos + new Vector2(0, 32), new Rectangle(0, 368, 8, System.Math.Min(maxlength, 32)), new Color(greenness, greenness, greenness),
						   (float)System.Math.PI, new Vector2(4, 0), new Vector2(animation3, 1), SpriteEffects.None, 0);
						drawpos.Y += 32;
					}
					else if (platformtype == 3 || platformtype == 2) //vines
					{
						spriteBatch.Draw(specialtiles, drawpos + new Vector2(0,32), new Rectangle(0, 368, 8, System.Math.Min(maxlength, 32)), new Color(greenness, (byte)(greenness / 2), (byte)(greenness / 4)),
						   (float)System.Math.PI, new Vector2(4, 0), new Vector2(animation3, 1), SpriteEffects.None, 0);
						drawpos.Y += 32;
					}
					else
					{
						spriteBatch.Draw(specialtiles, drawpos, new Rectangle(1, 0, 8, System.Math.Min(maxlength, 32)), new Color(greenness, greenness, greenness),
						   (float)System.Math.PI, new Vector2(4, 0), new Vector2(animation3, 1), SpriteEffects.None, 0); //otherwise it looks like metal vine thing
						drawpos.Y -= 32;
					}
					greenness -= 20;
					if (greenness < mingreenness)
						greenness = mingreenness;
					maxlength -= 32;
				}
			}

			public int MaxHP()
			{
				// e.g. a 64 by 32 block gets (64 + 32) * 80 = 7680 HP.
				return (rect.Width + rect.Height) * 80;
			}

			public Rectangle GetRect()
			{
				// Metal blocks touching the top or bottom edge get 64 px more hit box beyond that
				// edge.
				if (type == 0 && rect.Top <= 2)
				{
					var lift = rect;
					lift.Height += 64;
					lift.Y -= 64;
					return lift;
				}
				else if (type == 0 && rect.Bottom >= playheight - 2)
				{
					var lift = rect;
					lift.Height += 64;
					return lift;
				}
				return rect;
			}

			public bool PiercedByPlayerShot(PlayerShot s)
			{
				// Remote, barrier-piercing, non-updating or deleted shots always pass; plasma
				// shots and SavantWindow also pass when linked to Leethee.
				if(s.isRemote || s.piercebarriers || s.noupdate || s.delete)
					return true;
				if (link != null && link is Leethee)
				    if (s.plasmabased || s is SavantWindow)
						return true;
				return false;
			}
		}
	}
}
