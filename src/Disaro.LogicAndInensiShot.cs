/*
 * Defines a hopping ground enemy (Disaro) and a small gravity-pulled shot sprite. The constructor
 * picks a spawn point, sets stats by type and version, and adds the enemy to Main.enemies only
 * when it lies inside the play height or vertical looping is on. Each frame, Update moves the
 * enemy in sub-steps against terrain probes. It then advances an animation state machine read from
 * static per-animation tables: finishing animation 4 launches a jump, animation 5 drives the air
 * attacks, and on the ground the enemy alternates timed walking and stopping. DeSpawning plays the
 * knocked-off fall until the enemy lands, and Update's deathcollision branch runs it for one step
 * per frame. Draw picks a tint by type and version and stretches the sprite by spawnframe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		private partial class InensiShot : Main.EnemyShot
		{
			// Set by the shooter: whether the shot blows up, whether it plays sounds, and the
			// offset and count of the follow-up explosions it chains.
			public bool explode;
			public bool sound = true;
			public Vector2 chainoffset;
			public int chainexplosions;
			/// <summary>
			/// Drives both the spin (frame / 3 radians) and the grow-in scale in Draw: the shot
			/// reaches full sizemult at frame 10, so frame 5 draws at half size.
			/// </summary>
			public int frame;
			public float sizemult;
			public int type;

			public InensiShot(Vector2 position, Vector2 speed, Main.Enemy owner, float sizemult, int type)
			{
				this.position = position;
				this.speed = speed;
				this.owner = owner;
				this.sizemult = sizemult;
				this.type = type;
				// Dropped and lobbed bombs fall under gravity.
				this.acceleration = new Vector2(0f, 0.15f);
				base.Init();
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
				// Draws a fixed 30x30 cell of the shot texture, scaled by sizemult and the frame
				// ramp.
				base.DrawBasicLooped(spriteBatch, shottexture, this.position, new Rectangle(321, 449, 30, 30), (float)this.frame / 3f, Vector2.One * this.sizemult * Math.Min((float)this.frame / 10f, 1f), Color.White);
			}
		}
		public partial class Disaro : Main.Enemy
		{
			/// <summary>
			/// Frames left in the current walking period; it counts down while walking and while
			/// airborne, and once it and stoppedtime are both used up a new period is rolled.
			/// </summary>
			private int traveltime;

			/// <summary>
			/// Frames of slowing to a halt after walking; rolled from brickheight up to 119, halved
			/// for version above 0 and halved again for version 3.
			/// </summary>
			private int stoppedtime;

			/// <summary>
			/// Either -1 or +1; positive values flip the sprite horizontally in Draw.
			/// </summary>
			private int traveldirection;

			/// <summary>
			/// Zero means no pending turn; wall pushes store the direction away from the wall here,
			/// and it is applied at the next travel roll.
			/// </summary>
			private int nextdirection;

			/// <summary>
			/// Set true by the floor push-up loop; cleared when gravity is applied on a
			/// collision-free sub-step or when a jump starts.
			/// </summary>
			private bool onground;

			/// <summary>
			/// Counts one-pixel terrain pushes summed over all sub-steps of a frame; at 80 the
			/// enemy counts as stuck and is relocated.
			/// </summary>
			private int collisionloops;

			/// <summary>
			/// Set to 10 after a hit; while it is non-zero, knockback alone does not cause contact
			/// damage.
			/// </summary>
			private int knockbacknodamagetimer;

			/// <summary>
			/// Position at the start of Update, used as the search origin when the enemy is stuck.
			/// </summary>
			private Vector2 oldposition;

			private int animframe;

			/// <summary>
			/// Advances by 1 per frame, by 2 for version above 0 and by 3 for version 3, until it
			/// reaches animspeed for the current animation.
			/// </summary>
			private int animtimer;

			/// <summary>
			/// Index into the animation tables. Animation 4 ends in a jump, 5 is the state in which
			/// attacks fire, 6 is forced whenever the enemy is airborne in an animation of 4 or
			/// lower, and 7 is forced on landing and holds horizontal speed at 0.
			/// </summary>
			private int animationnum = 6;

			/// <summary>
			/// Changed only by the spin in DeSpawning, by 0.1 per frame in the direction of the
			/// horizontal knockback.
			/// </summary>
			private float rotation;

			private List<Vector2> shotlist = new List<Vector2>();

			/// <summary>
			/// Ground countdown to the next jump wind-up; it is checked only when walking reaches
			/// animation 0 and fires once it is negative.
			/// </summary>
			private int attacktimer = 120;

			/// <summary>
			/// Ramps from 0 to 1 in steps of 0.1 while walking and back down to 0 while stopping,
			/// scaling horizontal speed.
			/// </summary>
			private float acceleration;

			/// <summary>
			/// Starts true so that the first landing (animationnum begins at 6) plays landing
			/// animation 7.
			/// </summary>
			private bool inairlastframe = true;

			/// <summary>
			/// Scratch reference to the most recent lightning particle; each use overwrites it.
			/// </summary>
			private Main.ParticleSp effect;

			/// <summary>
			/// Frames spent in type 1's hover state; it is reset when a jump starts and ends the
			/// hover once it passes 180.
			/// </summary>
			private int destructiontime;

			public bool grayscale;

			/// <summary>
			/// Set to 2 by HitBottom, or by a hit during deathcollision, and decremented each
			/// Update. While it is positive, the floor loop runs once for a falling enemy and
			/// DeSpawning treats the enemy as landed.
			/// </summary>
			public int platformframe;

			/// <summary>
			/// Frames for which airfreezepercent is held. Once this reaches 0, the percent falls by
			/// 0.05 per frame, so a full freeze of 1 releases over 20 frames.
			/// </summary>
			public int airfreezetime;

			/// <summary>
			/// Fraction in the range 0 to 1 by which movement and gravity are scaled down; 1 stops
			/// the enemy in mid-air.
			/// </summary>
			public float airfreezepercent;

			/// <summary>
			/// Blocks another air attack until it counts down to 0.
			/// </summary>
			public int attackcooldown;

			public Disaro(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				// When the spawn search sets couldnotspawn, all stat setup and registration below
				// are skipped and only the collision fields at the end are assigned.
				this.position = base.FindSpawnPoint(spawnposition, true);
				if (!this.couldnotspawn)
				{
					// The version is taken from the shared Main.Enemy.nextversion after
					// GetUpgradeVersion, and the result is written back to that shared field.
					Main.Enemy.nextversion = this.GetUpgradeVersion(Main.Enemy.nextversion);
					// Type 1 has no version 3, so that combination is built as type 0.
					if (type == 1 && Main.Enemy.nextversion == 3)
					{
						type = 0;
					}
					this.noithirandh = true;
					this.enemytype = type;
					if (type == 0)
					{
						this.version = Main.Enemy.nextversion;
						this.dropchance = 20;
						this.weapondrop = 5;
						// For example, version 3 gives 18 + 15 = 33 hitpoints.
						this.hitpoints = 18 + this.version * 5;
						if (this.version >= 1)
						{
							this.huechange = true;
						}
					}
					else if (type == 1)
					{
						this.huechange = true;
						this.hitpoints = 25;
						this.dropchance = 15;
						this.weapondrop = 15;
						this.ammodrop = Main.maxammo;
						// The first wind-up for type 1 therefore waits 240 ground frames instead
						// of 120.
						this.attacktimer *= 2;
					}
					this.weapondroplist = new int[]
					{
						this.weapondrop
					};
					this.aurasize = 1.5f;
					this.Init();
					this.collisionradius[0] = 20;
					// The enemy is registered only with Y strictly inside 0 to playheight unless
					// the level loops vertically; layer puts it at the front of the enemy list
					// instead of the end.
					if (((double)this.position.Y > 0.0 && this.position.Y < (float)Main.playheight) || Main.loopvertically)
					{
						if (layer)
						{
							Main.enemies.Insert(0, this);
						}
						else
						{
							Main.enemies.Add(this);
						}
					}
				}
				// The platform probe sits 30 pixels below the centre, the same feet offset that
				// Update uses for terrain checks.
				this.platformCollisionPoint = new Vector2[]
				{
					new Vector2(0f, 30f)
				};
				this.interactWithPerbegs = true;
				this.perbegHitbox = new Rectangle(-15, -10, 30, 40);
			}

			public override void Init()
			{
				// Picks -1 or +1 at random.
				this.traveldirection = Main.rand.Next(0, 2) * 2 - 1;
				base.Init();
			}

			public override void Spawning()
			{
				// Spawning lasts 20 frames. Draw uses spawnframe / 20 to stretch the sprite from
				// width 0 and height 8 to normal size, so spawnframe 10 draws at (0.5, 4.5).
				this.spawnframe++;
				if (this.spawnframe >= 20)
				{
					this.spawning = false;
				}
			}

			public override void DeSpawning()
			{
				// This variant only plays the spawn stretch in reverse and finishes once
				// spawnframe drops below 0.
				if (this.isDayelo)
				{
					this.spawnframe--;
					if (this.spawnframe < 0)
					{
						this.spawning = false;
					}
					return;
				}
				this.animationnum = 6;
				this.animframe = 0;
				this.animtimer = 0;
				// Knockback acts as the fall velocity, with 0.13 of gravity added per frame, while
				// the sprite spins toward the knockback side.
				this.position += this.knockback * 1.2f;
				this.knockback.Y += 0.13f;
				if (this.knockback.X < 0f)
				{
					this.rotation -= 0.1f;
				}
				else
				{
					this.rotation += 0.1f;
				}
				// Hitting terrain, water, or a platform (platformframe > 0) ends the fall in a
				// burst. The loop steps by about 2π/20, so it makes 20 lightning particles evenly
				// around the circle, starting 1.5 knockback steps behind the enemy.
				if (Main.TerrainCheckCamera(this.position) || Main.IsUnderWater(this.position) || this.platformframe > 0)
				{
					Sound.Play("explode", 0.4f, Main.RandUnit() * 0.3f + 0.7f, true, this.position);
					for (float angle = 0f; angle < 6.283185307179586; angle += 0.314159274f)
					{
						this.effect = new Main.ParticleSp(Main.ParticleSpType.Lightning);
						this.effect.position2 = this.position - this.knockback * 1.5f;
						this.effect.speed = Main.AngleToVector(angle) * ((float)Main.rand.NextDouble() + 1f);
						this.effect.speed2 = Main.AngleToVector(angle + 1f) * ((float)Main.rand.NextDouble() + 1f);
						this.effect.position = this.position - this.knockback * 1.5f + this.speed * 5f;
						this.effect.laserwidth *= 4f;
						this.effect.deletetime = Main.rand.Next(10, 25);
						// Color priority: friendly green, then randomized hue, then type 1 yellow,
						// then version 1 cyan or version 2 and above magenta; version 0 keeps the
						// particle's own color.
						if (this.isFriendly)
						{
							this.effect.colortarget = new Color(128, 255, 128);
						}
						else if (Main.Enemy.Randomized)
						{
							this.effect.colortarget = Main.HSV(this.GetRandomHue() + 0.5f, 1f, 1f, 1f);
						}
						else if (this.enemytype == 1)
						{
							this.effect.colortarget = new Color(255, 255, 0);
						}
						else if (this.version == 1)
						{
							this.effect.colortarget = new Color(0, 255, 255);
						}
						else if (this.version >= 2)
						{
							this.effect.colortarget = new Color(255, 0, 255);
						}
					}
					new Main.ParticleIthirandh(this.position);
					// Setting spawning to false is the signal that the fall has finished.
					this.spawning = false;
				}
				// Falling 64 pixels below the play area, or below the camera's bottom edge when
				// looping vertically, also finishes the fall.
				if ((!Main.loopvertically && this.position.Y > (float)(Main.playheight + 64)) || (Main.loopvertically && this.position.Y > Main.cameray + ((float)Main.screenheight / Main.camerazoom + 64f)))
				{
					this.spawning = false;
				}
			}

			public override void Update()
			{
				// In this branch, spawning is used as a sentinel: it is set true before
				// DeSpawning, and if DeSpawning clears it, the fall is over and the enemy is
				// deleted. Otherwise the flag is reset and the fall continues next frame.
				if (this.deathcollision)
				{
					Vector2 startposition = this.position;
					this.speed = Vector2.Zero;
					base.UpdateBase();
					Main.collisioninfo.Add("electric:1");
					// Contact damage of 5 in a radius of 10 while falling.
					Main.CollisionRadiusPlayer(this.position, 10, 5f, this);
					this.spawning = true;
					if (this.hit)
					{
						// Being hit while falling makes DeSpawning treat the enemy as landed, so
						// it bursts at once.
						this.platformframe = 2;
					}
					this.DeSpawning();
					if (!this.spawning)
					{
						this.delete = true;
					}
					else
					{
						this.spawning = false;
					}
					// The black spark runs through the midpoint of this frame's travel and spans
					// three times that travel, with half on each side.
					Vector2 midpoint = (this.position + startposition) / 2f;
					Vector2 offset = this.position - midpoint;
					Main.ParticleSp spark = new Main.ParticleSp(Main.ParticleSpType.Lightning);
					spark.layer = 0;
					spark.position = midpoint + offset * 3f;
					spark.position2 = midpoint - offset * 3f;
					spark.speed = Main.AngleToVector(Main.RandAngle()) * 1f;
					spark.speed2 = Main.AngleToVector(Main.RandAngle()) * 1f;
					spark.deletetime = 1;
					spark.customlasercolor = true;
					spark.colortarget = Color.Black;
					spark.laserwidth *= 2f;
					spark.deletespeed *= 1.5f;
					// Keeps the sprite drawn at full size during the fall.
					this.spawnframe = 20;
					return;
				}
				if (this.attackcooldown > 0)
				{
					this.attackcooldown--;
				}
				this.oldposition = this.position;
				float previousspeedy = this.speed.Y;
				if (this.hitthisframe)
				{
					this.platformframe = 0;
				}
				int phase = 0;
				this.collisionloops = 0;
				// Movement is split into sub-steps of about 3 pixels, from 1 to 10 of them. A
				// movement length of 12 gives 4 steps of 3 pixels; the movement is recomputed each
				// step because the collision loops change speed and knockback.
				Vector2 movement = this.speed + this.knockback * 1.5f;
				movement *= 1f - this.airfreezepercent;
				int steps = (int)MathHelper.Clamp(Main.Distance(Vector2.Zero, movement) / 3f, 1f, 10f);
				for (int i = 0; i < steps; i++)
				{
					movement = this.speed + this.knockback * 1.5f;
					movement *= 1f - this.airfreezepercent;
					this.position += movement / (float)steps;
					// Feet probe 30 pixels down: pushes up one pixel at a time while inside
					// terrain, and flips knockback upward at 90%. The platformframe clause allows
					// one pass for a falling enemy resting on a platform.
					while ((Main.TerrainCheckCamera(this.position + new Vector2(0f, 30f)) && this.collisionloops < 80) || (this.platformframe > 0 && this.collisionloops == 0 && this.speed.Y > 0f))
					{
						if (this.HixantSucking())
						{
							break;
						}
						this.position.Y -= 1f;
						this.knockback.Y = -Math.Abs(this.knockback.Y) * 0.9f;
						this.speed.Y = 5f;
						this.collisionloops++;
						this.onground = true;
						this.airfreezepercent = 0f;
						this.airfreezetime = 0;
					}
					// Head probe 10 pixels up: pushes down out of a ceiling and cancels upward
					// speed and knockback.
					while (Main.TerrainCheckCamera(this.position + new Vector2(0f, -10f)) && this.collisionloops < 80 && !this.HixantSucking())
					{
						this.position.Y += 1f;
						if (this.speed.Y < 0f)
						{
							this.speed.Y = 0f;
						}
						this.knockback.Y = 0f;
						this.collisionloops++;
					}
					if (phase == 0)
					{
						// Gravity is 0.2 per frame in total, divided across the sub-steps and
						// reduced by the freeze. Because collisionloops accumulates over the
						// frame, gravity stops for the rest of the frame after the first push.
						if (this.collisionloops == 0)
						{
							this.speed.Y = this.speed.Y + 0.2f * (1f - this.airfreezepercent) / (float)steps;
							this.speed.Y = MathHelper.Clamp(this.speed.Y, -10f, 10f);
							this.onground = false;
						}
						// The attack fires at the apex of a jump, when vertical speed was negative
						// at the start of the frame and is no longer. It requires animation 5, a
						// type other than 1, randomized mode or version above 1, a non-friendly
						// enemy and an expired cooldown.
						if (this.animationnum == 5 && this.enemytype != 1 && previousspeedy < 0f && this.speed.Y >= 0f && (Main.Enemy.Randomized || this.version > 1) && !this.isFriendly && this.attackcooldown == 0)
						{
							this.attackcooldown = brickheight;
							for (int j = 0; j < 5; j++)
							{
								new Main.Particle(this.position, Vector2.Zero, 2, (float)(5 + j), 0f, Color.White, Color.TransparentWhite, Main.RandUnit() * 10f, Main.rand.Next(20, brickheight));
							}
							if (Main.Enemy.Randomized && !this.isFriendly && this.version != 3)
							{
								this.PandemoniumShot(0, (float)this.version, this.position, MathHelper.ToRadians(-90f + Main.RandUnit() * 10f), false);
								this.PandemoniumShot(0, (float)this.version, this.position, MathHelper.ToRadians(90f + Main.RandUnit() * 10f), true);
								this.airfreezepercent = 1f;
								this.airfreezetime = 30;
							}
							else if (this.version == 3)
							{
								float startangle = Main.RandAngle();
								// Bolts are spread evenly around the circle from a random start.
								// For example, deltalevel 0.5 gives 8 bolts 400 pixels long, or 4
								// shots in randomized mode.
								int boltcount = (int)(6f + this.deltalevel * 4f);
								if (Main.Enemy.Randomized)
								{
									boltcount = (int)Math.Round((double)(3f + this.deltalevel * 2f));
								}
								for (int l = 0; l < boltcount; l++)
								{
									if (Main.Enemy.Randomized)
									{
										this.PandemoniumShot(0, 2f, this.position, ((float)l + Main.RandUnit() / 2f) * MathHelper.ToRadians(360f / (float)boltcount) + startangle, l == 0);
									}
									else
									{
										new Main.KrijylBolt(this.position, this.position + Main.AngleToVector((float)l * MathHelper.ToRadians(360f / (float)boltcount) + startangle) * 400f, 120, true, true, false, this)
										{
											damage = 15
										};
									}
								}
								for (int m = 0; m < 100; m++)
								{
									new Main.DisaroNova(this.position, 0, this);
								}
								Main.groundshake = 0f;
								Main.groundshakeadd = 0f;
								Main.ShakeScreen(30, 20f);
								this.airfreezepercent = 1f;
								this.airfreezetime = 50;
								Sound.Play("lightning", 1f, 1f, true, this.position);
								Sound.Play("lightning", 1f, 0.2f, true, this.position);
								Sound.Play("shot4", 1f, 0f, true, this.position);
								Sound.Play("shot4", 1f, 1f, true, this.position);
								Main.InvertExplosion(0.5f, 20);
							}
							else
							{
								// In the remaining case, two vertical bolts of 300 pixels go
								// straight up and down, followed by a 30-frame freeze.
								new Main.KrijylBolt(this.position, this.position + new Vector2(0f, 300f), 40, true, true, false, this)
								{
									damage = 15
								};
								new Main.KrijylBolt(this.position, this.position - new Vector2(0f, 300f), 40, true, true, false, this)
								{
									damage = 15
								};
								this.airfreezepercent = 1f;
								this.airfreezetime = 30;
								Sound.Play("lightning", 1f, 1f, true, this.position);
							}
						}
					}
					// Side probes 16 pixels out push the enemy away from walls. On the ground this
					// turns it away, queues the same direction in nextdirection, and raises
					// traveltime to at least the mode's lower bound.
					while (Main.TerrainCheckCamera(this.position + new Vector2(16f, 0f)) && this.collisionloops < 80 && !this.HixantSucking())
					{
						this.position.X -= 1f;
						this.collisionloops++;
						if (this.onground)
						{
							this.traveldirection = -1;
						}
						if (Main.gamemode == Main.GameMode.Mission)
						{
							this.traveltime = (int)MathHelper.Clamp((float)this.traveltime, 2f, (float)this.traveltime);
						}
						else
						{
							this.traveltime = (int)MathHelper.Clamp((float)this.traveltime, 10f, (float)this.traveltime);
						}
						this.nextdirection = -1;
					}
					while (Main.TerrainCheckCamera(this.position + new Vector2(-16f, 0f)) && this.collisionloops < 80 && !this.HixantSucking())
					{
						this.position.X += 1f;
						this.collisionloops++;
						if (this.onground)
						{
							this.traveldirection = 1;
						}
						if (Main.gamemode == Main.GameMode.Mission)
						{
							this.traveltime = (int)MathHelper.Clamp((float)this.traveltime, -1f, (float)this.traveltime);
						}
						else
						{
							this.traveltime = (int)MathHelper.Clamp((float)this.traveltime, 10f, (float)this.traveltime);
						}
						this.nextdirection = 1;
					}
					// Stuck after 80 pushes: the enemy is moved to a new spawn point near
					// oldposition. If none exists and no terrain could be destroyed around it, it
					// takes 5 damage every 30th frame.
					if (this.collisionloops >= 80)
					{
						this.couldnotspawn = false;
						this.position = base.FindSpawnPoint(this.oldposition);
						if (this.couldnotspawn && Main.DestroyTerrainBox(this.position, -50, -50, 50, 50) == 0 && this.frame % 30 == 0)
						{
							base.Damage(this.position, 5, Main.NewShotID(), new int[0], true, 1f, false, 1f, Vector2.Zero, 0);
						}
					}
				}
				// Speed is hidden from base.Update and restored afterward, so the base logic runs
				// with zero speed; the sub-steps above have already moved the enemy.
				Vector2 savedspeed = this.speed;
				this.speed = Vector2.Zero;
				base.Update();
				this.speed = savedspeed;
				this.animtimer++;
				if (this.version > 0)
				{
					this.animtimer++;
				}
				if (this.version == 3)
				{
					this.animtimer++;
				}
				if (this.animtimer >= Main.Disaro.animspeed[this.animationnum])
				{
					this.animframe++;
					if (this.animframe >= Main.Disaro.maxanimframe[this.animationnum])
					{
						// Finishing the wind-up launches the jump at speed (±2, -7), or (±2.8,
						// -9.8) for version 1.
						if (this.animationnum == 4)
						{
							this.speed.Y = -7f;
							this.speed.X = (float)this.traveldirection * 2f;
							if (this.version == 1)
							{
								this.speed *= 1.4f;
							}
							this.onground = false;
							this.destructiontime = 0;
							if (this.enemytype != 1)
							{
								Sound.Play("laser1", 0.6f, 1f);
							}
						}
						this.animationnum = Main.Disaro.nextanim[this.animationnum];
						this.animframe = 0;
					}
					this.animtimer = 0;
				}
				// Type 1 hovers in animation 5 instead of attacking at the apex: it rises at 0.45
				// per frame and ignores knockback. It spawns two novas per frame, or in randomized
				// mode a shot every 15 frames and leaves after 135 frames.
				if (this.animationnum == 5 && this.enemytype == 1 && !this.HixantExists())
				{
					if (!Main.Enemy.Randomized)
					{
						new Main.DisaroNova(this.position, this.destructiontime, this);
						new Main.DisaroNova(this.position, this.destructiontime, this);
					}
					else
					{
						if (this.destructiontime % 15 == 0)
						{
							this.PandemoniumShot(0, 2f, this.position, (float)this.frame * 0.6f, true);
							Sound.Play("lightning", 0.45f, Main.RandUnit() * 0.1f + 0.4f);
						}
						if (this.destructiontime % 2 == 0)
						{
							Main.Particle trail = new Main.Particle(this.position, Vector2.Zero, 0, 0f, ((float)Main.rand.NextDouble() * 7f + 7f) * 0.4f, Color.TransparentWhite, Main.HSV(this.GetRandomHue(), 1f, 1f, 1f), Main.RandUnit() * 5f, 15, Vector2.One, new Vector2(1f, 0f), Main.RandAngle());
							trail.draw = true;
						}
						if ((float)this.destructiontime > 135f)
						{
							this.animationnum++;
						}
					}
					this.speed.X = 0f;
					this.speed.Y = -0.45f;
					this.knockback = Vector2.Zero;
					this.destructiontime++;
					if (this.destructiontime > 180)
					{
						this.animationnum++;
					}
				}
				else if (this.onground)
				{
					// Landing from any animation above 4, other than landing itself, restarts
					// animation 7.
					if (this.inairlastframe && this.animationnum > 4 && this.animationnum != 7)
					{
						this.animationnum = 7;
						this.animframe = 0;
						this.animtimer = 0;
					}
					if (this.animationnum == 7 || this.animationnum == 4)
					{
						this.speed.X = 0f;
					}
					else if (this.traveltime > 0 || this.animationnum == 2)
					{
						if (this.acceleration < 1f)
						{
							this.acceleration += 0.1f;
						}
						else
						{
							this.acceleration = 1f;
						}
						// Full walking speed is 1, times 1.5 for version above 0, then times 1.4
						// for version 3, so version 3 walks at 2.1.
						this.speed.X = (float)this.traveldirection * this.acceleration;
						if (this.version > 0)
						{
							this.speed.X = this.speed.X * 1.5f;
						}
						if (this.version == 3)
						{
							this.speed.X = this.speed.X * 1.4f;
						}
						this.traveltime--;
						if (this.animationnum == 0)
						{
							// Reaching animation 0 while walking either starts the jump wind-up,
							// if attacktimer has run out, or continues the walk cycle with
							// animation 1.
							if (this.attacktimer < 0)
							{
								this.animationnum = 4;
								this.animframe = 0;
								this.animtimer = 0;
								this.speed.X = 0f;
								// For example, a roll of 200 for version 3 is halved to 100; at
								// deltalevel 1 it is then scaled by 0.3 to 30.
								this.attacktimer = Main.rand.Next(120, 300);
								if (this.enemytype == 1)
								{
									this.attacktimer *= 2;
								}
								if (this.version > 0)
								{
									this.attacktimer /= 2;
								}
								if (this.version == 3)
								{
									this.attacktimer = (int)((float)this.attacktimer * (1f - this.deltalevel * 0.7f));
								}
								if (Main.IsLevel(Main.mission, "WhenSavantGetsBored"))
								{
									this.traveldirection = -1;
								}
							}
							else
							{
								this.animationnum = 1;
								this.animframe = 0;
								this.animtimer = 0;
							}
						}
						// Sends animation 3 back to 2, so the walk cycle keeps looping while
						// travelling.
						if (this.animationnum == 3)
						{
							this.animationnum = 2;
							this.animframe = 0;
							this.animtimer = 0;
						}
					}
					else if (this.stoppedtime > 0)
					{
						this.stoppedtime--;
						if (this.acceleration > 0f)
						{
							this.acceleration -= 0.1f;
						}
						else
						{
							this.acceleration = 0f;
						}
						// While stopping, the enemy slides at up to 2 times acceleration, but only
						// in the walking animations 0 to 3.
						if (this.animationnum <= 3)
						{
							this.speed.X = (float)this.traveldirection * 2f * this.acceleration;
						}
					}
					else
					{
						// Both periods are used up, so new ones are rolled and the direction is
						// chosen again. A queued wall turn applies first, then there is a 50%
						// chance of a random direction.
						this.traveltime = Main.rand.Next(40, 90);
						this.stoppedtime = Main.rand.Next(brickheight, 120);
						if (this.version > 0)
						{
							this.stoppedtime /= 2;
						}
						if (this.version == 3)
						{
							this.stoppedtime /= 2;
						}
						if (this.nextdirection != 0)
						{
							this.traveldirection = this.nextdirection;
							this.nextdirection = 0;
						}
						if (Main.rand.Next(0, 2) == 0)
						{
							this.traveldirection = Main.rand.Next(0, 2) * 2 - 1;
						}
						// Upgraded versions then face the living player, half the time, or always
						// for version 3.
						if (this.version > 0 && (Main.rand.Next(0, 2) == 0 || this.version == 3) && Main.player.alive)
						{
							if (Main.player.position.X < this.position.X)
							{
								this.traveldirection = -1;
							}
							else
							{
								this.traveldirection = 1;
							}
						}
					}
					this.attacktimer--;
					this.inairlastframe = false;
				}
				else
				{
					this.inairlastframe = true;
					if (this.animationnum == 5 && this.enemytype != 1)
					{
						// The airborne attack state draws a ring of one-frame sparks of radius 14
						// to 19. A stronger freeze shrinks the ring but speeds up and widens the
						// sparks.
						int radius = (int)((float)Main.rand.Next(14, 20) * (1f - this.airfreezepercent));
						float sparkangle = Main.RandAngle();
						this.effect = new Main.ParticleSp(Main.ParticleSpType.Lightning);
						this.effect.position = this.position + Main.AngleToVector(sparkangle) * (float)radius;
						this.effect.position2 = this.position + Main.AngleToVector(sparkangle + 1f) * (float)radius;
						this.effect.speed = Main.AngleToVector(Main.RandAngle()) / 3f;
						this.effect.speed2 = Main.AngleToVector(Main.RandAngle()) / 3f;
						this.effect.speed *= 1f + this.airfreezepercent * 5f;
						this.effect.speed2 *= 1f + this.airfreezepercent * 5f;
						this.effect.laserwidth *= 2f + this.airfreezepercent * 2f;
						this.effect.deletetime = 1;
						if (this.isFriendly)
						{
							this.effect.colortarget = new Color(100, 255, 100);
						}
						else if (Main.Enemy.Randomized)
						{
							this.effect.colortarget = Main.HSV(this.GetRandomHue() + 0.5f, 1f, 1f, 1f);
						}
						else if (this.version == 1)
						{
							this.effect.colortarget = new Color(100, 255, 255);
							this.effect.laserwidth *= 2f;
						}
						else if (this.version >= 2)
						{
							this.effect.colortarget = new Color(255, 100, 255);
							this.effect.laserwidth *= 2f;
						}
					}
					if (this.animationnum <= 4)
					{
						this.animationnum = 6;
						this.animframe = 0;
						this.animtimer = 0;
					}
					this.traveltime--;
				}
				if (this.hitthisframe)
				{
					// A version 3 enemy in the wind-up or attack state keeps its momentum when
					// hit; any other hit stops it and starts the 10-frame no-damage window.
					if (this.version != 3 || (this.animationnum != 4 && this.animationnum != 5))
					{
						this.speed = Vector2.Zero;
						this.hitthisframe = false;
						this.knockbacknodamagetimer = 10;
					}
					else
					{
						this.hitthisframe = false;
					}
				}
				if (!this.isFriendly)
				{
					// The enemy hurts on contact while in the attack state, or when knockback
					// above length 2 (squared length 4) carries it after the no-damage window.
					if (this.animationnum == 5 || (Main.DistanceSq(Vector2.Zero, this.knockback) > 4f && this.knockbacknodamagetimer == 0))
					{
						int hitradius = 10;
						int damage;
						if (this.version > 0)
						{
							damage = 15;
						}
						else
						{
							damage = 10;
						}
						Main.collisioninfo.Add("electric:1");
						Main.CollisionRadiusPlayer(this.position, hitradius, (float)damage, this);
					}
				}
				else
				{
					base.HandleFriendlyEnemyPowerups();
					// A friendly enemy instead strikes other enemies in radius 16. It rebounds
					// opposite to the collided enemy's knockback and loses 5 hitpoints per
					// collision.
					if (Main.CollisionRadiusEnemy(this.position, 16, 10, this.minionshotid, new int[]
					{
						17
					}, false, 1f, Vector2.Zero, this) != 0)
					{
						this.hit = true;
						this.knockback = -Main.collidedid.knockback;
						this.position += this.knockback * 2f;
						this.hitpoints -= 5;
						if (this.hitpoints <= 0)
						{
							this.Death();
						}
					}
				}
				if (this.knockbacknodamagetimer > 0)
				{
					this.knockbacknodamagetimer--;
				}
				if (this.enemytype == 1 && this.frame % 2 == 0)
				{
					Color trailcolor = Color.Blue;
					if (Main.Enemy.Randomized)
					{
						trailcolor = Main.HSV(this.GetRandomHue(), 1f, 1f, 1f);
					}
					// Type 1 leaves a trail every other frame, drifting at half its speed
					// horizontally, and vertically too only while airborne.
					new Main.Particle(this.position + new Vector2(0f, 2f), this.speed * (this.onground ? new Vector2(0.5f, 0f) : new Vector2(0.5f, 0.5f)), 0, 0f, ((float)Main.rand.NextDouble() * 7f + 7f) * 0.2f, Color.TransparentWhite, trailcolor, Main.RandUnit() * 5f, 15, Vector2.One, new Vector2(1f, 0f), Main.RandAngle(), 3);
				}
				if (this.onground)
				{
					// Knockback decays faster on the ground than in the air.
					this.knockbackdecay = 0.05f;
				}
				else
				{
					this.knockbackdecay = 0.01f;
				}
				if (this.airfreezetime > 0)
				{
					bool canunfreeze = true;
					// In randomized mode, the freeze timer is held while any entry of
					// numrandomshots is positive.
					if (Main.Enemy.Randomized)
					{
						for (int n = 0; n < numrandomshots.Count<int>(); n++)
						{
							if (numrandomshots[n] > 0)
							{
								canunfreeze = false;
							}
						}
					}
					if (canunfreeze)
					{
						this.airfreezetime--;
					}
				}
				else
				{
					this.airfreezepercent -= 0.05f;
					if (this.airfreezepercent < 0f)
					{
						this.airfreezepercent = 0f;
					}
				}
				if (Main.IsUnderWater(this.position) || Main.IsWeather(Main.WeatherEffect.Rain))
				{
					// Under water or in rain, enemies below version 3 have a 1-in-50 chance per
					// frame to blow up. The blast radius is 50 plus 15 for type 1, and a friendly
					// blast damages enemies instead of the player.
					if (Main.rand.Next(0, 50) == 0 && this.version < 3)
					{
						this.hitpoints = 0;
						this.Death();
						Color explosioncolor;
						if (this.enemytype == 1)
						{
							explosioncolor = Color.Blue;
						}
						else if (!this.isFriendly)
						{
							explosioncolor = Color.Yellow;
						}
						else
						{
							explosioncolor = Color.Purple;
						}
						if (!this.isFriendly)
						{
							Main.CollisionRadiusPlayer(this.position, 50 + this.enemytype * 15, 15f, this);
						}
						else
						{
							Main.CollisionRadiusEnemy(this.position, 50, 20, -1, new int[]
							{
								17
							}, false, 1f, Vector2.Zero);
						}
						Main.BigExplosion(this.position, 30, 0.1f, 0.1f, explosioncolor);
						Main.ShakeScreen(5 + this.enemytype * 8, 5 + this.enemytype * 8);
						for (int k = 0; k < 15; k++)
						{
							new Main.Particle(this.position, Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 8f, 2, 4f, 0f, Color.White, explosioncolor, 0f, Main.rand.Next(10, 50));
						}
					}
				}
				if (this.platformframe > 0)
				{
					this.platformframe--;
				}
			}

			public override void HitBottom()
			{
				// Applies only when moving down. The knockback turns upward, and platformframe
				// lets the next Update's floor loop run once.
				if (this.speed.Y > 0f || this.knockback.Y > 0f)
				{
					this.knockback.Y = -Math.Abs(this.knockback.Y);
					this.platformframe = 2;
					base.HitBottom();
				}
			}

			public override void HitTop()
			{
				if (this.speed.Y < 0f)
				{
					this.speed.Y = 0f;
				}
				base.HitTop();
			}

			public override void HitSide(int side)
			{
				// side gives the wall's direction, so the enemy turns away from it. The horizontal
				// speed keeps its size but takes the opposite sign; for side 1, speed.X becomes
				// negative.
				this.traveldirection = -side;
				this.direction = -side;
				this.speed.X = Math.Abs(this.speed.X) * (float)-(float)side;
				base.HitSide(side);
			}

			public override List<Vector2> GetPositionList()
			{
				// Thirteen offsets around the centre reaching 46 pixels sideways and 40 pixels
				// vertically: the centre, points on each axis, and the four corners.
				return new List<Vector2>
				{
					new Vector2(0f, 0f),
					new Vector2(-20f, 0f),
					new Vector2(-46f, 0f),
					new Vector2(20f, 0f),
					new Vector2(46f, 0f),
					new Vector2(0f, -20f),
					new Vector2(0f, -40f),
					new Vector2(0f, 20f),
					new Vector2(0f, 40f),
					new Vector2(46f, 40f),
					new Vector2(-46f, 40f),
					new Vector2(-46f, -40f),
					new Vector2(46f, -40f)
				};
			}

			public override void Death()
			{
				// The check uses the feet point, 30 pixels below the centre.
				Main.CheckIfExplosionCreatesLavaPillar(this.position + new Vector2(0f, 30f));
				base.Death();
			}

			public override void Delete()
			{
				base.Delete();
			}

			private static Rectangle GetDisaroGraphicRect(int frame)
			{
				// The sheet is 16 cells of 64 pixels wide, so frame 17 maps to the cell at (64,
				// 64).
				return new Rectangle(frame % 16 * 64, frame / 16 * 64, 64, 64);
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				SpriteEffects spriteEffects = SpriteEffects.None;
				if (this.traveldirection > 0)
				{
					spriteEffects = SpriteEffects.FlipHorizontally;
				}
				// startanimframe is offset by one, so animframe 0 of an animation uses sheet frame
				// startanimframe - 1.
				int frame = Main.Disaro.startanimframe[this.animationnum] + this.animframe - 1;
				if (this.grayscale)
				{
					base.DrawBasic(spriteBatch, texture[13], this.position, Main.Disaro.GetDisaroGraphicRect(frame), this.rotation, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), new Color(1f, 0.85f, 0.85f, base.GetColorChangeAlpha()), spriteEffects);
					return;
				}
				// Tint priority: grayscale first, then version 1 yellow-green and version 2
				// magenta for plain type 0, then the default color for type 0 or randomized mode,
				// and finally cyan for type 1.
				if (this.enemytype == 0 && !Main.Enemy.Randomized && this.version == 1)
				{
					base.DrawBasic(spriteBatch, texture[13], this.position, Main.Disaro.GetDisaroGraphicRect(frame), this.rotation, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), new Color(0.9f, 1f, 0f, base.GetColorChangeAlpha()), spriteEffects);
					return;
				}
				if (this.enemytype == 0 && !Main.Enemy.Randomized && this.version == 2)
				{
					base.DrawBasic(spriteBatch, texture[13], this.position, Main.Disaro.GetDisaroGraphicRect(frame), this.rotation, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), new Color(1f, 0f, 1f, base.GetColorChangeAlpha()), spriteEffects);
					return;
				}
				if (this.enemytype == 0 || Main.Enemy.Randomized)
				{
					base.DrawBasic(spriteBatch, texture[13], this.position, Main.Disaro.GetDisaroGraphicRect(frame), this.rotation, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), this.GetDefaultColor(), spriteEffects);
					return;
				}
				if (this.enemytype == 1)
				{
					base.DrawBasic(spriteBatch, texture[13], this.position, Main.Disaro.GetDisaroGraphicRect(frame), this.rotation, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), new Color(0f, 1f, 1f, base.GetColorChangeAlpha()), spriteEffects);
				}
			}
		}
	}
}
