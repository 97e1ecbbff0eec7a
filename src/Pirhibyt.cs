/*
 * A drifting Pirhibyt enemy that bursts its shell when a player comes near, plus the shards it
 * leaves when it despawns. Movement blends two random direction vectors on cosine cycles half a
 * period apart. In Mission mode those vectors are pulled back toward where the enemy first
 * appeared. Within 150 pixels of a player it plays a "breaking" animation that widens its contact
 * circle, and version 3 also fires a ring of shots. Otherwise, once attacktimer passes 300 it
 * slows to a stop and fires aimed shots until the timer resets at 440. DrawPirhibyt draws both in
 * play and in the editor, while PirhibytDeathShard moves ten fading fragments for about 45 ticks
 * and then removes itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
		public class Pirhibyt : Enemy
		{
			/// <summary>
			/// Frame in the shell sheet: 0 to 10 loops while idle, and 10 to 48 plays while
			/// breaking.
			/// </summary>
			private float animframe;
			/// <summary>
			/// Shell sheet cells are 170x128 pixels, with 6 per row.
			/// </summary>
			private int gwidth = 170;
			private int gheight = 128;
			private int numperrow = 6;
			/// <summary>
			/// Frames added per tick. It is set to 1/3 at construction and rises to 0.5 over time.
			/// </summary>
			private float animspeed = 1f;
			/// <summary>
			/// Burst progress from 0 to 1, which feeds graphicscale.
			/// </summary>
			private float animframe2;
			private bool breaking;
			/// <summary>
			/// Two movement components, each with its own progress from 0 to 1 over 120 ticks.
			/// </summary>
			private Vector2[] movetarget = new Vector2[2];
			private float[] movepercent = new float[2];
			/// <summary>
			/// Counts up every tick; version 3 counts twice per tick until it reaches 300.
			/// </summary>
			private int attacktimer;
			/// <summary>
			/// Ranges from 0 to 1: how far the shell pieces spread while breaking. It also enlarges
			/// the contact circle.
			/// </summary>
			private float graphicscale;
			/// <summary>
			/// Inner overlay frame, cycling from 0 up to 23 in steps of 0.5.
			/// </summary>
			private float technoframe;
			/// <summary>
			/// Speed before speedmult is applied, used as the look target while wandering.
			/// </summary>
			private Vector2 speedraw;
			private float speedmult = 1f;
			/// <summary>
			/// Eye offset, eased toward looktarget; both stay within ±0.5 on each axis.
			/// </summary>
			private Vector2 look;
			private Vector2 looktarget;
			public bool wasEjectorLeethee;
			/// <summary>
			/// Position on the first Update with the camera X removed. Mission mode keeps the enemy
			/// within range (40 pixels) of it.
			/// </summary>
			private Vector2 rangecenter = Vector2.Zero;
			private float range = 40;
			private bool rangeset;

			/// <summary>
			/// Only an upgraded version of 3 is copied into version. The two movement components
			/// start at progress 0 and 0.5, so they peak at different times. The enemy joins the
			/// list only if it is inside the play height or vertical looping is on, and layer puts
			/// it at the front.
			/// </summary>
			public Pirhibyt(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				Enemy.nextversion = GetUpgradeVersion(Enemy.nextversion);
				look = Vector2.Zero;
				looktarget = Vector2.Zero;
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				if (Enemy.nextversion == 3)
				{
					version = Enemy.nextversion;
				}
				for (int i = 0; i < 2; i++)
				{
					Move(i, i * 0.5f);
				}
				animspeed = 0.33333334f;
				if ((this.position.Y > 0f && this.position.Y < playheight) || loopvertically)
				{
					if (layer)
					{
						enemies.Insert(0, this);
					}
					else
					{
						enemies.Add(this);
					}
				}
				hitpoints = 30;
                aurasize = 2f;
                collisionradius[0] = 33;
				acidimmune = true;
				Init();
			}

			public override void Init()
			{
				// weapondrop is 1 or 4 with equal odds, and a 1-in-5 roll then forces 4 with
				// weapondrop2 set to 1.
				this.dropchance = brickheight;
				this.weapondrop = 4;
				if (rand.Next(0, 2) == 0)
				{
					this.weapondrop = 1;
				}
				if (rand.Next(0, 5) == 0)
				{
					this.weapondrop = 4;
					this.weapondrop2 = 1;
				}
				this.weapondroplist = new int[]
				{
					4, 1
				};
				base.Init();
			}

			/// <summary>
			/// Takes 20 ticks. spawnframe sets the draw scale (s/20, 8 - 7s/20), which runs from
			/// (0, 8) at spawn to (1, 1) when done.
			/// </summary>
			public override void Spawning()
			{
				this.spawnframe++;
				if (this.spawnframe >= 20)
				{
					this.spawning = false;
				}
			}

			public override void Death()
			{
				base.Death();
			}

			public override void DeSpawning()
			{
                // Leaves a PirhibytDeathShard that animates the broken shell after this enemy is
                // gone.
                Sound.Play("glass2", 0.7f, 0, true, this.position);
				new PirhibytDeathShard(enemytype, this.position);
				this.spawning = false;
			}

			public override void Update()
			{
				if (!this.rangeset)
				{
					this.rangecenter = this.position - new Vector2((float)Main.camera, 0f);
					this.rangeset = true;
				}
				for (int i = 0; i < 2; i++)
				{
					// An increase of 1/120 per tick gives a 120-tick cycle, after which Move picks
					// a fresh vector and progress restarts at 0.
					this.movepercent[i] += 0.008333334f;
					if (this.movepercent[i] > 1f)
					{
						this.Move(i, 0f);
					}
					if (gamemode == GameMode.Mission && !inDatabase)
					{
						// Outside the 40-pixel range, the target eases 1% per tick toward a
						// homeward vector of length 2 times pullstrength. At 65 pixels away,
						// pullstrength is (65-40)/50+1 = 1.5, so the length is 3; the strength
						// stops growing at 2.
						float homedistsq = DistanceSq(this.position - new Vector2((float)camera, 0f), this.rangecenter);
						if (homedistsq > this.range * this.range)
						{
							float pullstrength = MathHelper.Clamp((float)Math.Sqrt((double)homedistsq) - range, 0f, 50f) / 50f + 1f;
							Vector2 homepull = kitty.Main.AngleToVector(AngleTo(this.position - new Vector2((float)camera, 0f), rangecenter)) * 2f * pullstrength;
							this.movetarget[i] += (homepull - this.movetarget[i]) / 100f;
						}
					}
				}
				// Each component is weighted by cos(p*360+180)/2+0.5, which is 0 at p=0, 1 at
				// p=0.5 and 0 again at p=1, so it eases in and out. Because the cycles are offset
				// by half, one component peaks while the other is at rest.
				this.speed = this.movetarget[0] * ((float)Math.Cos((double)MathHelper.ToRadians(this.movepercent[0] * 360f + 180f)) * 0.5f + 0.5f) + this.movetarget[1] * ((float)Math.Cos((double)MathHelper.ToRadians(this.movepercent[1] * 360f + 180f)) * 0.5f + 0.5f);
				this.speedraw = this.speed;
				this.speed *= this.speedmult;
				// Inside terrain (unless a Hixant is pulling it), both vectors are re-rolled with
				// progress kept (-1), and the enemy is moved to a free spot. If no spot was found,
				// a circle of terrain is cut out instead.
				if (TerrainCheckCamera(this.position) && !HixantSucking())
				{
					for (int i = 0; i < 2; i++)
					{
						this.Move(i, -1f);
					}
					this.position = FindSpawnPoint(this.position);
					if (couldnotspawn)
					{
						DestroyTerrainCircle(this.position, 30, 3f, 2);
					}
				}
				if (this.breaking)
				{
					this.animspeed = 0.5f;
				}
				else if (this.animspeed < 0.5f)
				{
					this.animspeed += 0.0055555557f;
				}
				this.animframe += this.animspeed;
				// When a burst ends, the shell returns to idle with animspeed 0. That speed then
				// climbs by 1/180 per tick and takes 90 ticks to get back to 0.5.
				if (!this.breaking && this.animframe >= 10f)
				{
					this.animframe -= 10f;
				}
				else if (this.breaking && this.animframe >= 48f)
				{
					this.breaking = false;
					this.animframe = 0f;
					this.animspeed = 0f;
				}
				// Alone, this lets speedmult recover to full. In the aim phase the -0.04 outweighs
				// it, for a net drop of 0.02 per tick until the clamp stops it at 0.
				this.speedmult += 0.02f;
				this.attacktimer++;
				if (this.version == 3 && this.attacktimer < 300)
				{
					this.attacktimer++;
				}
				if (DistanceSq(this.position, GetNearestPlayer(this.position)) < 22500f && Main.player.alive && !HixantExists())
				{
					// A burst starts only while the idle frame is below 1 and more than 150 ticks
					// have passed since the last reset.
					if ((int)this.animframe == 0 && this.attacktimer > 150)
					{
						this.animframe = 10f;
						this.breaking = true;
						this.attacktimer = 0;
                        Sound.Play("glass2", 1f, 1, true, this.position);
                        Sound.Play("glass", 1f, 1, true, this.position);
						if (this.version == 3)
						{
							// The ring uses evenly spaced angles of 360/shotcount degrees from a
							// random starting angle; 10 shots normally, or 4 in randomized mode.
							int shotcount = 10;
							if (Randomized)
							{
								shotcount = 4;
							}
                            Sound.Play("shot2", 1f, -1, true, this.position);
                            Sound.Play("shot2", 1f, 0, true, this.position);
                            Sound.Play("shot4", 1f, 0, true, this.position);
                            Sound.Play("konthetlaser", 1f, 0, true, this.position);
                            InvertExplosion(0.5f, 30);
							float burstangle = kitty.Main.RandAngle();
							for (int j = 0; j < shotcount; j++)
							{
								if (Randomized)
								{
                                    PandemoniumShot(1, 1f, this.position, (float)j * MathHelper.ToRadians(360f / (float)shotcount) + burstangle, j == 0);
								}
								else
								{
                                    // This local shadows the speedmult field and only scales the
                                    // shots fired here, to half and a third of 1 + deltalevel.
                                    float speedmult = 1f + deltalevel;
                                    // Each burst fires 2*shotcount shots, alternating a main ring with a
                                    // slower ring offset by half a step.
                                    new PirhibytShot(2, this.position, (float)j * MathHelper.ToRadians(360f / (float)shotcount) + burstangle, this).speed *= speedmult / 2;
                                    new PirhibytShot(2, this.position, ((float)j + 0.5f) * MathHelper.ToRadians(360f / (float)shotcount) + burstangle, this).speed *= speedmult / 3;
								}
							}
						}
					}
				}
				else if (this.attacktimer >= 300 && !HixantExists())
				{
					this.speedmult -= 0.04f;
					if (this.attacktimer >= 440)
					{
						this.attacktimer = 0;
					}
                    else if (Randomized && (attacktimer == 320 || attacktimer == 380))
                    {
                        PandemoniumShot(0, version, Loop(position + new Vector2(0, 8) + look * 5), AngleTo(Vector2.Zero, looktarget), true);
                    }
                    else if (!Randomized && attacktimer % 6 == 0 && attacktimer > 320 && version == 3)
					{
						// Shots leave from 8 pixels below centre, pushed 5 pixels along look,
						// wrapped by Loop, and head along looktarget.
						PirhibytShot pirhibytshot = new PirhibytShot(3, Loop(this.position + new Vector2(0, 8) + this.look * 5), AngleTo(Vector2.Zero, looktarget), this);
                        Sound.Play("shot2", 1f, 0, true, this.position);
                        Sound.Play("shot2", 1f, 1, true, this.position);
                        Sound.Play("shot4", 1f, 0, true, this.position);
						if (this.attacktimer == 326)
                        {
                            InvertExplosion(0.5f, 30);
                            Sound.Play("konthetlaser", 1f, 0, true, this.position);
                        }
						pirhibytshot.speed *= 1f + deltalevel;
					}
                    else if (!Randomized && attacktimer % 20 == 0 && attacktimer > 320 && version < 3)
					{
                        new PirhibytShot(0, Loop(position + new Vector2(0, 8) + look * 5), AngleTo(Vector2.Zero, looktarget), this);
                        Sound.Play("shot2", 1f, 0, true, this.position);
                        Sound.Play("shot2", 1f, 1, true, this.position);
					}
				}
				this.speedmult = MathHelper.Clamp(this.speedmult, 0f, 1f);
				if (this.breaking)
				{
					// The burst starts at frame 10, so frame 10 gives 0 and frame 36.7 reaches 1.
					// The cosine term makes graphicscale 0 at the ends and 1 at 0.5, so the pieces
					// fly out and come back.
					this.animframe2 = ((int)this.animframe - 10) * 1.5f;
					this.animframe2 /= 40f;
					this.animframe2 = MathHelper.Clamp(this.animframe2, 0f, 1f);
					this.graphicscale = 1f - ((float)Math.Cos((double)this.animframe2 * Math.PI * 2) / 2f + 0.5f);
				}
				else
				{
					this.graphicscale = 0f;
				}
				// At 0.5 per tick the 23-frame overlay loop takes 46 ticks.
				this.technoframe += 0.5f;
				this.technoframe %= 23f;
				this.position += this.knockback;
				// While wandering, the eyes follow movement. At tick 300 they lock onto the
				// nearest player, and that direction is pushed to the square's edge and halved.
				if (this.attacktimer < 300)
				{
					this.looktarget = this.speedraw;
				}
				if (this.attacktimer == 300)
				{
					this.looktarget = AngleToVector(AngleTo(this.position + new Vector2(0f, 9f), GetNearestPlayer(this.position)));
					this.looktarget = CircleToSquare(this.looktarget) / 2f;
				}
				this.looktarget.X = MathHelper.Clamp(this.looktarget.X, -0.5f, 0.5f);
				this.looktarget.Y = MathHelper.Clamp(this.looktarget.Y, -0.5f, 0.5f);
				this.look += (this.looktarget - this.look) / 5f;
				if (frame % 3 == 0)
				{
					new Particle(this.position + new Vector2(0, 8), -this.speed / 2 + AngleToVector(RandAngle()) / 10, 5, 0.4f, 0, new Color((byte)rand.Next(50, 125), (byte)rand.Next(50, 125), 125), Color.TransparentBlack, (float)rand.Next(-2, 3), 50, 3);
				}
				if (breaking)
				{
					collisioninfo.Add("slice:1");
				}
                // The contact circle grows from 20 to 70 pixels with graphicscale, and damage
                // rises from 10 to 15 once the spread passes 0.1.
                CollisionRadiusPlayer(position, 20 + (int)(graphicscale * 50), graphicscale > 0.1f ? 15 : 10, this);
                base.Update();
			}

			public override void Delete()
			{
				base.Delete();
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				int drawcount = 1;
				// With this flag set, the same sprite is drawn four times at the same spot.
				if (wasEjectorLeethee)
				{
					drawcount = 4;
				}
				for (int i = 0; i < drawcount; i++)
				{
					this.DrawPirhibyt(spriteBatch, texture, shottexture, this.position, 1f, true);
				}
			}

			/// <summary>
			/// Fixes the state for a preview: fully spawned, eyes at (-0.5, 0.5), which gives eye
			/// cell 0, and shell frame 10.
			/// </summary>
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				this.spawnframe = 20;
				this.look = new Vector2(-0.5f, 0.5f);
				this.animframe = 10f;
				this.DrawPirhibyt(spriteBatch, texture, shottexture, position, size,false);
			}

			public void DrawPirhibyt(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 pos, float scale, bool sinewave)
			{
				float bobheight = (float)Math.Sin((double)((float)frame / 10f)) * 2f;
                if (!sinewave)
                {
                    bobheight = 0;
                }
				// Eye offsets are rounded to -2 to 2 and index a 5x5 block of a 20-column,
				// 50-pixel sheet starting at y=850. With look (0.25, -0.5), eyex is 1, eyey is 2,
				// and the cell is 4*5+3 = 23, which is source (150, 900).
				int eyex = (int)Math.Round((double)(this.look.X * 4f));
				int eyey = (int)Math.Round((double)(-this.look.Y * 4f));
				int spritecell = (eyey + 2) * 5 + (eyex + 2);
				this.DrawBasic(spriteBatch, texture[12], pos + new Vector2(0f, 8f + bobheight) * scale, new Rectangle(spritecell % 20 * 50, 850 + spritecell / 20 * 50, 50, 50), 0f, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f) * 0.75f * scale, this.GetDefaultColor(), Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
				// Overlay cells come right after the 25 eye cells, at indexes 25 to 47.
				spritecell = (int)this.technoframe + 25;
				this.DrawBasic(spriteBatch, texture[12], pos + new Vector2(0f, 8f + bobheight) * scale, new Rectangle(spritecell % 20 * 50, 850 + spritecell / 20 * 50, 50, 50), 0f, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f) * 0.75f * scale, this.GetDefaultColor(), Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
				if (!this.breaking)
				{
					this.DrawBasic(spriteBatch, texture[14], pos + new Vector2(0f, -3f) * scale, new Rectangle((int)this.animframe % this.numperrow * this.gwidth, (int)this.animframe / this.numperrow * this.gheight, this.gwidth, this.gheight), 0f, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f) * scale, this.GetDefaultColor(), Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
					return;
				}
				// While breaking, four copies of the shell are drawn at 0, 90, 180 and 270
				// degrees, pushed out by graphicscale*50 and enlarged by up to 10%.
				for (float shellangle = 0f; shellangle < MathHelper.TwoPi; shellangle += MathHelper.PiOver2)
				{
					this.DrawBasic(spriteBatch, texture[14], pos + kitty.Main.AngleToVector(shellangle) * this.graphicscale * 50f + new Vector2(0f, -3f), new Rectangle((int)this.animframe % this.numperrow * this.gwidth, (int)this.animframe / this.numperrow * this.gheight, this.gwidth, this.gheight), 0f, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f) * (1f + this.graphicscale / 10f), this.GetDefaultColor(), Microsoft.Xna.Framework.Graphics.SpriteEffects.None);
				}
			}

			/// <summary>
			/// Picks a random angle, or, when outside the Mission range, the direction home plus a
			/// RandUnit offset. The speed is from 2 to 3. A negative reset leaves the component's
			/// progress as it was.
			/// </summary>
			public void Move(int index, float reset)
			{
				float angle = MathHelper.ToRadians((float)rand.Next(0, 360));
				if (gamemode == GameMode.Mission && !inDatabase && DistanceSq(this.position - new Vector2((float)camera, 0f), this.rangecenter) > this.range * this.range)
				{
					angle = AngleTo(this.position - new Vector2((float)camera, 0f), rangecenter) + kitty.Main.RandUnit();
				}
				this.movetarget[index] = kitty.Main.AngleToVector(angle) * ((float)rand.NextDouble() + 2f);
				if (reset >= 0f)
				{
					this.movepercent[index] = reset;
				}
			}

			public override string[] GetAttackNames()
			{
				return new string[] { "0Pulse Tendril", "1Hellfire Wave" };
			}
		}

	public class PirhibytDeathShard : Enemy
	{
		/// <summary>
		/// Three parallel lists of ten entries each. In frameandangle, X is progress from 0 to 1
		/// and Y is the draw rotation.
		/// </summary>
		private List<Vector2> positions;
		private List<Vector2> speeds;
		private List<Vector2> frameandangle;
		private int gwidth = 170;
		private int gheight = 128;
		private int numperrow = 6;
		public PirhibytDeathShard(int type, Vector2 spawnposition)
		{
			this.enemytype = type;
			this.position = spawnposition;
			this.isEnemy = false;
			this.positions = new List<Vector2>();
			this.speeds = new List<Vector2>();
			this.frameandangle = new List<Vector2>();
			// The shards fan out: each next shard turns by a third of a fresh random angle and
			// gets a speed from 0 to 7.
			float shardangle = kitty.Main.RandAngle();
			for (int i = 0; i < 10; i++)
			{
				this.positions.Add(spawnposition);
				this.speeds.Add(kitty.Main.AngleToVector(shardangle) * (float)kitty.Main.rand.NextDouble() * 7f);
				this.frameandangle.Add(new Vector2(0f, kitty.Main.RandAngle()));
				shardangle += kitty.Main.RandAngle() / 3f;
			}
			// The shards are only an effect: they cannot be hit, they are not drawn through the
			// normal path, and they keep updating off-screen.
			invincible = true;
			invisible = true;
			processoffscreen = true;
			enemies.Add(this);
		}

		public override void Init()
		{
			base.Init();
		}

		public override void Death()
		{
			base.Death();
		}

		public override void DeSpawning()
		{
			this.spawning = false;
		}

		public override void Update()
		{
			for (int i = 0; i < this.positions.Count(); i++)
			{
				// Speed is scaled by (1 - progress), so the shards slow to a stop. X also follows
				// camera movement.
				Vector2 shardentry = this.positions[i] + this.speeds[i] * (1f - this.frameandangle[i].X);
				shardentry.X = AddCameraMovement(shardentry.X);
				this.positions[i] = shardentry;
				shardentry = this.frameandangle[i];
				shardentry.X += 0.022222223f;
				this.frameandangle[i] = shardentry;
			}
			// All shards advance at the same 1/45 per tick, so checking the first one is enough to
			// know when they are all done.
			if (this.frameandangle[0].X > 1f)
			{
				this.deleteimmediately = true;
			}
		}

		public override void Delete()
		{
			base.Delete();
		}

        public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
        {
        }

        /// <summary>
        /// Opens its own batch with the camera matrix. Shards are black on Shadow backgrounds.
        /// </summary>
        public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
		{
			Color color = Color.White;
			if (bg.backgroundType == BackgroundType.Shadow)
			{
				color = Color.Black;
			}
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
			for (int i = 0; i < this.positions.Count(); i++)
			{
				// Progress maps to shell frames 10 to 26. Alpha is min(2 - 2p, 1), which stays
				// full until halfway and then fades to 0.
				int frame = (int)(this.frameandangle[i].X * 16f + 10f);
				for (int j = 0; j < 3; j++)
				{
					this.DrawBasic(spriteBatch, texture[14], this.positions[i] + new Vector2(0f, -3f), new Rectangle(frame % this.numperrow * this.gwidth, frame / this.numperrow * this.gheight, this.gwidth, this.gheight), this.frameandangle[i].Y, Vector2.One, new Color(color, Math.Min(2f - this.frameandangle[i].X * 2f, 1f)));
				}
			}
			spriteBatch.End();
		}
	}

}
}
