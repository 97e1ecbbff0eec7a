/*
 * Collision responses and drawing for the Desibon enemy. Each hit callback increments
 * numcollisions and adjusts speed, walking direction and the timers movedowntime,
 * platformcollisiontime, collisiontime and stretchlandingtime. Draw builds a frame index from the
 * turning, facing, helicopter, transform and fall-over state and maps it onto sprite sheets of 6
 * by 6 cells. During a transformation it also draws 20 brick fragments. Delete stops the
 * helicopter sound before the base delete runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main
	{
		public partial class Desibon : Enemy
		{
			public static Rectangle collrect1 = new Rectangle(-12, -60, 24, 110);
			public static Rectangle collrect2 = new Rectangle(-35, -60, 70, 90);

			public override void HitBottom()
			{
				numcollisions++;

				base.HitBottom();

				// Landing caps downward speed at 5 while not defluffed; once defluffed, downward
				// speed is zeroed and the body is lifted by one pixel on each bottom hit.
				if (!defluffed && speed.Y > 5)
				{
					speed.Y = 5;
				}
				if (speed.Y > 0 && defluffed)
				{
					speed.Y = 0;
				}
				if (defluffed)
				{
					position.Y -= 1;
				}
				// Dust is spawned only on the first bottom hit of a frame, because
				// collidedthisframe is set just below. It also needs a wheel collision and no
				// fall-over in progress.
				if (iswheelcollision && !collidedthisframe && falloverpercent == 0)
				{
					DustSmall(position + new Vector2(0, 52), 1);
				}

				collidedthisframe = true;
				movedowntime = 0;

				// Platform contacts and ground contacts each have their own timer. The landing
				// stretch of 5 starts only when the matching timer has already run out, so
				// repeated contact that keeps refreshing the timer to 10 does not restart it.
				if (!isstandardcollision && !iswheelcollision)
				{
					if (platformcollisiontime <= 0)
					{
						stretchlandingtime = 5;
					}
					platformcollisiontime = 10;
				}
				if (iswheelcollision || isstandardcollision)
				{
					if (collisiontime <= 0)
					{
						stretchlandingtime = 5;
					}
					collisiontime = 10;
				}
			}

			public override void HitSide(int side)
			{
				numcollisions++;

				// Walking direction flips away from the wall only while movedowntime is under 20.
				// After a ceiling hit sets it to 30 or more, side hits keep the current direction.
				if (movedowntime < 20)
				{ 
					direction = -side;
				}

				base.HitSide(side);
			}

			public override void HitTop()
			{
				platformdisabletime = 8;
				numcollisions++;

				base.HitTop();
				if (speed.Y < 0)
				{
					speed.Y = 0;
				}
				// This gives a random value from rand.Next(30, 90); HitBottom sets it back to 0.
				movedowntime = rand.Next(30, 90);
			}

			public override void Delete()
			{
				if (helicopter != null)
				{
					helicopter.Stop();
				}
				base.Delete();
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				// A negative spawnframe draws nothing at all.
				if (spawnframe < 0) { return; }

				float drawangle = GetDrawAngle();

				// The sprite is raised 15 pixels, plus a further shift tied to vertical stretch: a
				// stretch.Y of 1.1 gives an offset of -15 + 0.1 * -60 = -21.
				Vector2 drawoffset = new Vector2(0, -15 + (stretch.Y - 1) * -60);
				Color drawcolor = GetDefaultColor();
				// While shootdelay is above 0.8, the sprite alternates two frames normal and two
				// frames translucent yellow (frame % 4 < 2), except in clean screenshots.
				if (shootdelay > 0.8f && frame % 4 < 2 && !IsCleanScreenshot())
				{
					drawcolor = new Color(1f, 1f, 0, 0.4f);
				}

				// Offsets are added for turning (+8), positive animdirection (+12), and helicopter
				// mode (+52) or an incomplete transform (+24). Indices of 72 and above are folded
				// back: animation 3 while turning, facing right and in the helicopter gives 75,
				// which becomes 63 - 3 = 60.
				int animationdraw = animation;
				if (turning)
				{
					animationdraw += 8;
				}
				if (animdirection > 0)
				{
					animationdraw += 12;
				}
				if (helicoptermode)
				{
					animationdraw += 52;
				}
				else if (transformpercent < 0.8f)
				{
					animationdraw += 24;
				}
				if (animationdraw >= 72)
				{
					animationdraw = 63 - (animationdraw - 72);
				}

				if (falloverpercent > 0)
				{
					// Falling over overrides the frame: falloverpercent 0 gives 51 and 1 gives 48,
					// while the angle tilts by up to a quarter turn and the offset slides up to
					// (-30, 20).
					animationdraw = 51 - (int)Math.Round(falloverpercent * 3);
					drawangle += (float)(Math.PI / 2) * falloverpercent;
					drawoffset += new Vector2(-30, 20) * falloverpercent;
				}

				// Each sheet holds 36 cells, so animationdraw / 36 picks the texture. Cells are
				// 170 pixels, 6 per row, read with a 1-pixel inset as 168 squares. Frame 40, for
				// example, reads tex[1] at (681, 1).
				DrawBasic(spriteBatch, tex[animationdraw / 36], TruncVector(position + drawoffset), new Rectangle((animationdraw % 6) * 170 + 1, ((animationdraw / 6) % 6) * 170 + 1, 168, 168),
					drawangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * stretch, drawcolor, SpriteEffects.None, new Vector2(84, 100));

				// Seeding with brickheight regenerates the same sequence on every draw, so each
				// fragment's path depends only on transformpercent.
				Random brickrandom = new Random(brickheight);
				if (transformpercent > 0.01f && transformpercent < 0.99f)
				{
					for (int z = 0; z < 20; z++)
					{
						float percentvar = (float)brickrandom.NextDouble() * 0.2f;
						float angle = (float)brickrandom.NextDouble() * ((float)Math.PI * 2);
						// percent shrinks as transformpercent rises, and fragments are drawn only
						// while it lies strictly between 0 and 1.
						float percent = (1 - transformpercent) * (1.2f + (float)brickrandom.NextDouble()) - percentvar;
						Vector2 drawpos = AngleToVector(angle) * (percent * brickrandom.Next(brickheight, 90) * 2 + brickrandom.Next(0, 30));
						float angleadd = (float)brickrandom.NextDouble() * ((float)Math.PI * 2);

						float rotatee = (float)brickrandom.NextDouble() * 2 - 1;
						if (defluffed)
						{
							rotatee = rotatee / 3;
						}
						angleadd += ((float)brickrandom.NextDouble() * 2 - 1) * percent * 3;
						
						if (percent > 0 && percent < 1)
						{
							drawpos = RotateVectorAroundPoint(drawpos, Vector2.Zero, rotatee * 4 * percent);

							// blocknum picks one of eight 128-pixel cells. The size is min(5 *
							// percent, 1 - percent): percent 0.1 gives 0.5, and percent 0.5 also
							// gives 0.5.
							int blocknum = (int)(percent * 8);
							float a = 1 - percent;
							a = Math.Min((1 - a) * 5, a);
							DrawBasic(spriteBatch, texture[42], position + drawpos + new Vector2(0, -15), new Rectangle(blocknum * 128, 0, 128, 128), angleadd, Vector2.One * a, drawcolor, SpriteEffects.None);
						}
					}
				}
			}

			float GetDrawAngle()
			{
				// This is a sway of up to ±0.06 radians with a period of about 63 frames (20π),
				// fading to nothing as falloverpercent reaches 1.
				return (float)Math.Sin(frame / 10f) * 0.06f * (1 - falloverpercent);
			}

			public override int[,] GetComponentTypes()
			{
				return new int[,] { { 40,0 }, { 40,0 }, { 45,0 }, { 45,0 }, { 51,0 }, { 51,0 }, { 2,0 }, { 2,1} };
			}

			public override string GetTitle() { return "Carrier of Boundless Fluff and Dreams"; }

			public override string[] GetAttackNames()
			{
				return new string[] { "3", "0", "1", "2" };
			}
		}
	}
}
