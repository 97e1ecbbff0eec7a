/*
 * Three pieces of the Main game class live here. The first is a shot that moves up to three
 * ParticleSp laser segments, either straight or weaving sideways. The second is an instant beam
 * that shows a thin warning line, then fires to the screen border, and the player can reflect it
 * back at enemies. The third is the Maszylg boss's setup and its death timeline. Each shot's
 * Update moves its state, places its laser particles, calls base.Update and then runs collision,
 * while Delete and Reflect pass changes on to the particles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class KonthetLaser : EnemyShot
		{
			public override void Update()
			{
				this.position = this.position + this.speed;
				// Maps the parity of a non-negative num to ±1: even num gives 0*2-1 = -1 and odd
				// gives +1, so paired shots weave in mirror image.
				int sideSign = this.num % 2 * 2 - 1;
				Vector2 offset;
				if (!this.swirly)
				{
					offset = Vector2.Zero;
					// Straight mode uses only lasers[0], a segment centred on position that
					// reaches length speed-steps ahead and behind.
					this.lasers[0].position = this.position + offset + this.speed * this.length;
					this.lasers[0].position2 = this.position + offset - this.speed * this.length;
				}
				else
				{
					// Sideways offset along the perpendicular of the travel direction (+90°), a
					// sine with a 30-frame period and 40-pixel amplitude. It feeds only the hitbox
					// below, not the drawn segments.
					offset = Main.AngleToVector(Main.AngleTo(Vector2.Zero, this.speed) + 1.57079637f) * (float)sideSign * (float)System.Math.Sin((double)((float)this.time * 3.14159274f * 2f / 30f)) * 40f;
					int spacing = 4;
					for (int i = 0; i < 3; i++)
					{
						int shift = 0;
						if (i == 1)
						{
							shift = 3;
						}
						if (i == 2)
						{
							shift = -3;
						}
						// Each segment samples its own sine of time/5 at time-4+shift and
						// time+4+shift. It is also shifted by speed*shift, so segment 1 sits three
						// steps ahead, segment 2 three behind, and together they trace a wavy
						// chain.
						Vector2 start = Main.AngleToVector(Main.AngleTo(Vector2.Zero, this.speed) + 1.57079637f) * (float)sideSign * (float)System.Math.Sin((double)(((float)this.time - (float)spacing + (float)shift) / 5f)) * 40f - this.speed * (float)spacing + this.speed * (float)shift;
						Vector2 end = Main.AngleToVector(Main.AngleTo(Vector2.Zero, this.speed) + 1.57079637f) * (float)sideSign * (float)System.Math.Sin((double)(((float)this.time + (float)spacing + (float)shift) / 5f)) * 40f + this.speed * (float)spacing + this.speed * (float)shift;
						this.lasers[i].position = this.position + start;
						this.lasers[i].position2 = this.position + end;
					}
				}
				base.Update();
				// Time advances after base.Update, so the next frame's sine samples move one frame
				// on.
				this.time++;
				// Deleted when the lifetime passes maxtime, or when off-screen with a null owner
				// or one that is neither a GigaDengrahx nor a Konthet with a non-null dengrahx.
				// Those owners keep the shot alive off-screen.
				if (this.time > this.maxtime || (!Main.OnScreen(this.position, -5) && (this.owner == null || ((!(this.owner is Konthet) || (this.owner as Konthet).dengrahx == null) && !(this.owner is GigaDengrahx)))))
				{
					this.delete = true;
				}
				else if (!this.isPlayerControlled)
				{
					// The player hitbox sits at position plus offset, so it follows the 30-frame
					// weave; in straight mode offset is zero.
					Main.CollisionRadiusPlayer(this.position + offset, 3, 10f, this.owner);
				}
				else
				{
					Main.CollisionRadiusEnemy(this.position + offset, 5, 5, this.shotid, this.shottypes, false, 1f, Vector2.Zero);
				}
			}

			public override void Delete()
			{
				foreach (ParticleSp current in this.lasers)
				{
					// Segments get deletetime 2. Pushing time to maxtime means the next increment
					// exceeds it, so any later Update also marks the shot deleted.
					current.deletetime = 2;
				}
				this.time = this.maxtime;
				base.Delete();
			}

			public override void Reflect(int[] newshottype, Vector2 reflectpoint)
			{
				foreach (ParticleSp current in this.lasers)
				{
					// Reflected segments turn cyan before base.Reflect handles the new shot type.
					current.colortarget = new Color(0, 255, 255);
				}
				base.Reflect(newshottype, reflectpoint);
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
			}
		}
		/// <summary>
		/// A beam from position along angle to the screen border. It stays thin for delay frames,
		/// then hits hard for time frames, and is deleted once both counters are used up.
		/// </summary>
		public class KonthetInstantLaser : EnemyShot
		{
			private float angle;

			private Color color;

			private bool trackOwner;

			/// <summary>
			/// Frames of warning line left. Reaching zero triggers the sound and the line of charge
			/// particles once.
			/// </summary>
			private int delay;

			/// <summary>
			/// Frames of active beam left, counted down only after delay reaches zero.
			/// </summary>
			private int time;

			/// <summary>
			/// Made lazily on the first Update with deletetime delay + time, so it lasts through
			/// both phases.
			/// </summary>
			private Main.ParticleSp laser;

			public KonthetInstantLaser(Vector2 Position, float Angle, Color Color, Enemy Owner, int Delay, int Time, bool TrackOwner)
			{
				this.position = Position;
				this.angle = Angle;
				this.color = Color;
				this.owner = Owner;
				this.trackOwner = TrackOwner;
				this.delay = Delay;
				this.time = Time;
				this.timeslowimmune = true;
				this.reflectdamage = 20;
				this.Init();
			}

			public override void Update()
			{
				// While tracking, the beam starts 10 pixels out from the owner along angle. If the
				// owner has died, the shot and its laser are flagged, but the rest of this Update
				// still runs.
				if (this.trackOwner && this.owner != null)
				{
					this.position = this.owner.position + Main.AngleToVector(this.angle) * 10f;
					if (this.owner.dead)
					{
						this.delete = true;
						if (this.laser != null)
						{
							this.laser.deletetime = 2;
						}
					}
				}
				if (this.laser == null)
				{
					// Starts as a 0.5-wide line with no particles: the warning stage.
					this.laser = new Main.ParticleSp(Main.ParticleSpType.Laser);
					this.laser.wrap = false;
					this.laser.particlepercent = 0f;
					this.laser.deletetime = this.delay + this.time;
					this.laser.customlasercolor = true;
					this.laser.colortarget = this.color;
					this.laser.minlaserwidth = 0.5f;
					this.laser.laserwidth = 0.5f;
				}
				// Both ends are refreshed every frame, so tracking and reflection move the drawn
				// line too.
				this.laser.position = this.position;
				this.laser.position2 = this.GetEndPos();
				if (this.delay > 0)
				{
					this.delay--;
					if (this.delay == 0)
					{
						// A version 3 Konthet plays the sound twice with different last arguments;
						// any other owner plays it once.
						if (this.owner != null && this.owner is Konthet && this.owner.version == 3)
						{
							Sound.Play("konthetlaser", 0.8f, -0.4f);
							Sound.Play("konthetlaser", 0.8f, 0f);
						}
						else
						{
							Sound.Play("konthetlaser", 1f, 0f);
						}
						Vector2 endPos = this.GetEndPos();
						float distance = Main.Distance(endPos, this.position);
						// Particles go every 20 pixels from 20 up to the beam length. Scale grows
						// with length, e.g. distance 70 gives (70-10)/120 = 0.5, and any length of
						// 130 or more gives 1. The first particle lives time plus 0–4 frames, so
						// it lasts about as long as the firing phase.
						for (float step = 20f; step < distance; step += 20f)
						{
							float scale = MathHelper.Clamp((distance - 10f) / 120f, 0f, 1f);
							new Main.Particle(this.position + (endPos - this.position) * ((float)step / distance), Vector2.Zero, 4, 2f, 2f, Color.Lerp(this.color, Color.White, (float)Main.rand.NextDouble() * 0.5f + 0.5f), Color.Lerp(this.color, Color.White, (float)Main.rand.NextDouble() * 0.5f), 0f, this.time + Main.rand.Next(0, 5), new Vector2(0.5f, 0.35f * scale), new Vector2(1f, 0.35f * scale), this.angle);
							new Main.Particle(this.position + (endPos - this.position) * ((float)step / distance), Vector2.Zero, 4, 2f, 5f, Color.White, new Color(this.color, 0), 0f, 10, new Vector2(0.5f, 0f), new Vector2(0.3f, 1f * scale), this.angle);
						}
					}
				}
				else if (this.time > 0)
				{
					// Firing phase: the line widens to 2 and starts emitting particles.
					this.laser.laserwidth = 2f;
					this.laser.minlaserwidth = 0f;
					this.laser.particlepercent = 0.01f;
					Vector2 endPos = this.GetEndPos();
					float distance = Main.Distance(endPos, this.position);
					Vector2 direction = Main.AngleToVector(this.angle);
					// Every third frame, sparks appear at random points along the beam, one per
					// 100 pixels of length: a 450-pixel beam gets 5, at offsets 0, 100, 200, 300
					// and 400.
					if (this.time % 3 == 0)
					{
						Vector2 side = Main.AngleToVector(this.angle + 0.7853982f);
						for (float offset = 0f; offset < distance; offset += 100f)
						{
							new Main.Particle(this.position + (endPos - this.position) * (float)Main.rand.NextDouble(), direction * Main.RandUnit() * 8f + side * Main.RandUnit(), 5, 1f, 1f, Color.White, this.color, 0f, Main.rand.Next(30, 50), new Vector2(0.5f, 0.25f), new Vector2(1f, 0f), this.angle);
						}
					}
					// Collision is sampled every 20 pixels along the beam, starting at its origin.
					for (float step = 0f; step < distance; step += 20f)
					{
						if (!this.isPlayerControlled)
						{
							bool hit = false;
							int damage = 10;
							// An immune player takes 0 damage, but the hit is still reported,
							// which the reflect test below needs.
							if (Main.player.projectileimmune)
							{
								damage = 0;
							}
							hit |= (Main.CollisionRadiusPlayer(this.position + direction * step, 10, (float)damage, this.owner) > 0);
							// On a reflected hit, the beam restarts at the player's centre, turns
							// 180° plus a homing correction, stops tracking, becomes a magenta
							// player shot of type 15 and resets step. The remaining samples then
							// go through the enemy branch.
							if (Main.player.reflecttime > 0 && Main.player.projectileimmune && hit)
							{
								this.position = Main.player.positioncenter();
								this.angle += MathHelper.ToRadians(180f);
								this.angle += Main.PlayerShot.HomingAngle(this.position, this.angle, 0.3f, 1f, this.shotid);
								endPos = this.GetEndPos();
								this.trackOwner = false;
								this.shottypes = new int[]
								{
									15
								};
								this.isPlayerControlled = true;
								this.color = new Color(255, 0, 255);
								this.laser.colortarget = this.color;
								step = 0f;
							}
						}
						else
						{
							// Once player-controlled, each sample damages enemies by
							// reflectdamage, which the constructor sets to 20.
							Main.CollisionRadiusEnemy(this.position + direction * step, 10, this.reflectdamage, this.shotid, this.shottypes, true, 1f, Vector2.Zero);
						}
					}
					this.time--;
				}
				else
				{
					// Both counters are used up, so the shot ends.
					this.delete = true;
				}
				base.Update();
			}

			private Vector2 GetEndPos()
			{
				// Sends a point 300 pixels out along angle to GetScreenBorderPoint with 20f, so
				// the end sits at the screen border however long the beam is.
				return Main.GetScreenBorderPoint(this.position, this.position + Main.AngleToVector(this.angle) * 300f, 20f);
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
			{
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				spriteBatch.End();
			}
		}
		public partial class Maszylg : Enemy
		{
			private List<Vector2> smokepos = new List<Vector2>();

			private List<Vector4> smokespeed = new List<Vector4>();

			private List<Main.Particle> fireparticles = new List<Main.Particle>();

			private int alarmframe = -1;

			private Microsoft.Xna.Framework.Graphics.Texture2D[] tex;

			private Main.MaszylgArm[] arms;

			private int attackdir;

			private int thwompdirection;

			private int thwomppausetime;

			private float thwompytarget;

			private int timesinceimpact;

			private int armattacktimer;

			private int facefiredirection;

			private float bodyframe;

			private float firetimer;

			private bool disabledfirehitbox;

			public float backgroundpercent;

			private int numexchikkesspawned;

			/// <summary>
			/// Frames elapsed in the upgraded death timeline; DeSpawning counts it up.
			/// </summary>
			private int bigdeathtimer;

			/// <summary>
			/// Frames elapsed in the version 0 death sequence.
			/// </summary>
			private int deathtimer;

			private Font savedFont;

			public Maszylg(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				// Any upgrade above 0 becomes 4, so only versions 0 and 4 occur. That gives 600
				// hit points for version 0 (500+100) and 700 for version 4 (500+200).
				this.version = this.GetUpgradeVersion(Main.Enemy.nextversion);
				if (this.version > 0)
				{
					this.version = 4;
				}
				this.tex = new Texture2D[1];
				this.tex[0] = Main.Enemy.Content.Load<Texture2D>("bosses\\maszylgmain");
				this.enemytype = type;
				this.position = base.FindSpawnPoint(spawnposition, true);
				// Y is overridden after the spawn search: 4000 normally, 550 in the database view.
				this.position.Y = 4000f;
				if (Main.inDatabase)
				{
					this.position.Y = 550f;
				}
				this.diesfrombottom = false;
				this.diesfromtop = false;
				this.processoffscreen = true;
				this.spikeimmune = true;
				this.donotspawnitems = true;
				this.timesinceimpact = 600;
				this.hitpoints = 500 + this.version * 50;
				if (this.version == 0)
				{
					this.hitpoints = this.hitpoints + 100;
				}
				if (!Main.inDatabase)
				{
					this.invincible = true;
				}
				this.DrawOnBottom();
				if (!Main.editmode)
				{
					// The four arms are built only outside edit mode, in order 3 to 0. Death
					// indexes arms 0–3, so it relies on them.
					this.arms = new Main.MaszylgArm[4];
					this.arms[3] = new Main.MaszylgArm(3, this);
					this.arms[2] = new Main.MaszylgArm(2, this);
					this.arms[1] = new Main.MaszylgArm(1, this);
					this.arms[0] = new Main.MaszylgArm(0, this);
					this.Init();
					this.spawnframe = 20;
					this.spawning = false;
				}
				// When layer is set the boss goes to the front of the enemies list; otherwise it
				// is appended.
				if (layer)
				{
					Main.enemies.Insert(0, this);
				}
				else
				{
					Main.enemies.Add(this);
				}
			}

			public override void Init()
			{
				base.Init();
				// Version 0 is labelled "Maszylg"; version 4 is "Atomic Maszylg".
				if (this.version == 0)
				{
					this.CreateHealthBar("Maszylg", false, 0);
					return;
				}
				this.CreateHealthBar("Atomic Maszylg", false, 0);
			}

			public override void Spawning()
			{
				// Marks spawning as finished straight away, with the same values the constructor
				// sets.
				this.spawnframe = 20;
				this.spawning = false;
			}

			public override void Death()
			{
				base.Death();
				// Each arm still alive is killed by zeroing its hit points and calling its Death.
				for (int i = 0; i < 4; i++)
				{
					if (!this.arms[i].dead)
					{
						this.arms[i].hitpoints = 0;
						this.arms[i].Death();
					}
				}
			}

			public override void DeSpawning()
			{
				// Runs every frame after death; smoke is handled in its ending mode and fire
				// particles are cleared.
				this.frame++;
				this.fireparticles.Clear();
				this.HandleSmoke(true);
				if (this.version > 0 && !Main.inDatabase)
				{
					Main.camerafocuspoints.Add(this.position);
					// For the first brickheight frames, each frame hits enemies with 65535 damage
					// in a radius of bigdeathtimer*50 (frame 10 gives 500). Scoring is off and
					// killsthisround is restored, so these kills don't count, and every enemy shot
					// not under player control is deleted.
					if (this.bigdeathtimer < brickheight)
					{
						Scoring.ScoreOff();
						int savedKills = Main.killsthisround;
						Main.CollisionRadiusEnemy(this.position, this.bigdeathtimer * 50, 65535, -1, new int[0], true, 1.5f, Vector2.Zero, 0f, false);
						Scoring.ScoreOn();
						Main.killsthisround = savedKills;
						foreach (EnemyShot shot in Main.enemyshots)
						{
							if (!shot.isPlayerControlled)
							{
								shot.delete = true;
							}
						}
					}
					// The alarm sounds at frames 0, 80 and 160.
					if (this.bigdeathtimer == 0 || this.bigdeathtimer == 80 || this.bigdeathtimer == 160)
					{
					    Sound.Play("alarm", 1f, 0.8f);
					}
					// Each entry's X is a frame and Y,Z an offset from position. The explosion
					// fires when bigdeathtimer equals X+1: (60,50,90) fires at frame 61 at
					// position+(50,90).
					Vector3[] explosionPoints = new Vector3[]
					{
						new Vector3(0f, 0f, 0f),
						new Vector3(60f, 50f, 90f),
						new Vector3(90f, 10f, -40f),
						new Vector3(110f, -80f, 90f),
						new Vector3(170f, 40f, 130f),
						new Vector3(175f, -90f, -30f),
						new Vector3(182f, 90f, -70f)
					};
					for (int i = 0; i < explosionPoints.Count<Vector3>(); i++)
					{
						if (this.bigdeathtimer == explosionPoints[i].X + 1f)
						{
							this.DeathExplosion(this.position + new Vector2(explosionPoints[i].Y, explosionPoints[i].Z), 0.5f);
							Sound.Play("explode2", 1f, -1f);
							Sound.Play("bossexplode", 0.5f, 1f);
							Sound.Play("mechstep", 1f, -1f);
							Sound.Play("crash", 1f, -1f);
							Main.ShakeScreen(10, 10f);
						}
					}
					// The finale comes at frame 250, the green-to-white flash at 290, and the
					// fade-out, with the body hidden, at 290 + brickheight.
					int finalExplosionTime = 250;
					int flashDelay = 40;
					int fadeTime = brickheight;
					if (this.bigdeathtimer == finalExplosionTime)
					{
						this.DeathExplosion(this.position, 1.5f);
						this.DeathExplosion(this.position, 1f);
						Main.BigExplosion(this.position, 480, 0.5f, 1f, Color.Orange);
						Main.FreezeForFrames(5);
						Main.ShakeScreen(300, 20f);
						Sound.Play("explode2", 1f, -1f);
						Sound.Play("bossexplode", 1f, 1f);
						Sound.Play("bossexplode", 1f, 0f);
						Sound.Play("bossexplode", 1f, -1f);
						Sound.Play("flame", 1f, -1f);
						Sound.Play("enemyexplode", 1f, -1f);
						Sound.Play("mechstep", 1f, -1f);
						Sound.Play("nuke4", 1f, -1f);
						Sound.Play("crash", 1f, -1f);
						for (int j = 0; j < 10; j++)
						{
							ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
							fire.position = this.position;
							fire.angle = Main.RandAngle();
							fire.speed = Main.AngleToVector(Main.RandAngle()) * 2f;
							fire.scale = Vector2.Zero;
							fire.scaleadd = Vector2.One * 0.3f;
							fire.deletetime = 1;
							fire.rotationspeed = Main.RandUnit() * 4f;
							fire.deletespeed = 1f / (float)(120 + j * 20);
						}
					}
					if (this.bigdeathtimer == finalExplosionTime + flashDelay)
					{
						new Main.Particle(this.position, Vector2.Zero, 6, 0f, 40f, new Color(0f, 1f, 0f), Color.White, 0f, fadeTime, Vector2.One, Vector2.One, 0f).draw = true;
					}
					if (this.bigdeathtimer == finalExplosionTime + flashDelay + fadeTime)
					{
						this.donotdraw = true;
						new Main.Particle(this.position, Vector2.Zero, 6, 40f, 40f, Color.White, new Color(0, 255, 0, 0), 0f, fadeTime, Vector2.One, Vector2.One, 0f).draw = true;
						// 39 layered particles of size 40 down to 2, with lifetimes of brickheight
						// + 7k, so the larger ones fade first.
						for (int k = 0; k < 39; k++)
						{
							new Main.Particle(this.position, Vector2.Zero, 4, (float)(40 - k), (float)(40 - k), Color.White, new Color(1f, 0f, 0f, 0f), 0f, brickheight + k * 7, Vector2.One, new Vector2(1f, 0f), Main.RandAngle()).draw = true;
						}
					}
					this.bigdeathtimer++;
					// Until frame 280 the level-end timers are held at 10 and bossdespawntimer at
					// 1 every frame.
					if (this.bigdeathtimer < finalExplosionTime + 30)
					{
						Main.levelendexplosiontimer = 10;
						Main.levelendtimer = 10;
						this.bossdespawntimer = 1;
						return;
					}
				}
				else
				{
					// Version 0 outside the database shakes the screen and explodes on its first
					// frame. It then calls BossDespawning each frame and adds a small green
					// explosion while spawning is false.
					if (!Main.inDatabase && this.version == 0)
					{
						if (this.deathtimer == 0)
						{
							Main.ShakeScreen(300, 15f);
							Main.BigExplosion(this.position, 300, 1f, 1f, Color.Green);
							Sound.Play("bossexplode", 1f, -1f);
						}
						base.BossDespawning();
						if (!this.spawning)
						{
							Main.BigExplosion(this.position, 300, 0.1f, 1f, Color.Green);
						}
						this.deathtimer++;
						return;
					}
					// In the database view only the plain boss despawn runs.
					base.BossDespawning();
				}
			}

			/// <summary>
			/// Two dark expanding particles, then 10*size rounds of fire and three flash particles,
			/// then a BigExplosion. Size 0.5 gives 5 rounds and 1.5 gives 15.
			/// </summary>
			private void DeathExplosion(Vector2 pos, float size)
			{
				new Main.Particle(pos, Vector2.Zero, 8, 5f * size, 10f * size, new Microsoft.Xna.Framework.Graphics.Color(0f, 0f, 0f, 1f), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 10f, brickheight, 4);
				new Main.Particle(pos, Vector2.Zero, 8, 0f, 20f * size, new Microsoft.Xna.Framework.Graphics.Color(0f, 0f, 0f, 1f), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 6f, 120, 4);
				for (int i = 0; i < 10f * size; i++)
				{
					Main.ParticleSp particleSp = new Main.ParticleSp(Main.ParticleSpType.Fire);
					particleSp.position = pos;
					particleSp.angle = Main.RandAngle();
					particleSp.speed = Main.AngleToVector(Main.RandAngle()) * 2f * size;
					particleSp.scale = Vector2.Zero;
					particleSp.scaleadd = Vector2.One * 0.2f * size;
					particleSp.deletetime = 1;
					particleSp.rotationspeed = Main.RandUnit() * 10f;
					particleSp.deletespeed = 1f / (float)Main.rand.Next(brickheight, 120);
					new Main.Particle(pos, Vector2.Zero, 6, 0f, (8f + Main.RandUnit() * 6f) * size, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Red, Main.RandUnit(), Main.rand.Next(20, brickheight), Vector2.One, new Vector2(1f, 0f), Main.RandAngle());
					new Main.Particle(pos, Vector2.Zero, 6, 0f, (12f + Main.RandUnit() * 6f) * size, Microsoft.Xna.Framework.Graphics.Color.White, new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0, 0), Main.RandUnit(), Main.rand.Next(brickheight, 120), Vector2.One, new Vector2(1f, 0f), Main.RandAngle());
					new Main.Particle(pos, Vector2.Zero, 6, 0f, (16f + Main.RandUnit() * 6f) * size, Microsoft.Xna.Framework.Graphics.Color.Red, new Microsoft.Xna.Framework.Graphics.Color(255, 255, 0, 0), Main.RandUnit(), Main.rand.Next(brickheight, 120), Vector2.One, new Vector2(1f, 0f), Main.RandAngle());
				}
				Main.BigExplosion(pos, 20, 0.7f * size, 1f * size, Microsoft.Xna.Framework.Graphics.Color.Orange);
			}
		}
	}
}
