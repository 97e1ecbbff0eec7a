/*
 * Defines the pentagram-and-crossfade drawing of DayeloTeleport, the DayeloTransform enemy, the
 * DayeloShot projectile and Yolomo's construction and initial state. DayeloTransform drifts in
 * eased diagonal legs and, after a few legs, deletes itself and spawns a random enemy from its
 * paired type/subtype tables, handing over its hit points, drops, version and score. DayeloShot
 * moves in a straight line, checks hits against the player or the enemies depending on who
 * controls it, and leaves a particle trail whose colours depend on its type, colour flag and
 * optional override colour. Yolomo's constructor picks the version and attack ranges, then calls
 * Init and registers itself in Main.enemies only if the spawn succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class DayeloTeleport : Main.DayeloBase
		{
			/// <summary>
			/// Line alpha falls from 255 at spawnframe 0 to 155 at spawnframe 20; it is passed as
			/// the Y of a 1x1 source rectangle in Main.gradienttrans. With teleporttimer at zero
			/// the body is drawn once, otherwise it is cross-faded between position and
			/// teleportposition.
			/// </summary>
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				// GetPoint places point i at i*72 degrees, so indices 5 and 6 land on points 0 and
				// 1; the i+1 edges close the pentagon and the i+2 edges draw the star.
				for (int i = 0; i < 5; i++)
				{
					this.DrawLine(i, i + 1, spriteBatch, 255 - (int)((float)this.spawnframe / 20f * 100f));
					this.DrawLine(i, i + 2, spriteBatch, 255 - (int)((float)this.spawnframe / 20f * 100f));
				}
				if (this.teleporttimer == 0f)
				{
					// Spawn stretch: scale is (0, 8) at spawnframe 0 and (1, 1) at spawnframe 20,
					// e.g. (0.5, 4.5) at spawnframe 10.
					this.DrawDayelo(spriteBatch, texture, this.position, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), this.GetDefaultColor(), this.GetDefaultColor(), 1f);
					return;
				}
				// The old spot shrinks by 1 - teleporttimer and fades out fast: with damagecolor 0
				// and teleporttimer 0.2 the alpha is 0.4, and it is clamped to 0 once
				// teleporttimer reaches 1/3.
				Color fadecolor = new Color(1f, 1f, 1f, MathHelper.Clamp(1f - this.damagecolor / 255f - this.teleporttimer * 3f, 0f, 1f));
				this.DrawDayelo(spriteBatch, texture, this.position, new Vector2(1f - this.teleporttimer), fadecolor, fadecolor, 1f);
				// The new spot mirrors this and grows with teleporttimer; its alpha stays 0 until
				// teleporttimer passes 2/3, so for teleporttimer between 0 and 1 the two copies
				// are never both visible.
				fadecolor = new Color(1f, 1f, 1f, MathHelper.Clamp(1f - this.damagecolor / 255f - (1f - this.teleporttimer) * 3f, 0f, 1f));
				this.DrawDayelo(spriteBatch, texture, this.teleportposition, new Vector2(this.teleporttimer), fadecolor, fadecolor, 1f);
			}
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
			}
			public Vector2 GetPoint(int i)
			{
				// 72 degrees is a fifth of a turn, so the five points sit on a circle of
				// teleportradius around pentagoncenter, turned by pentagramrotation.
				float pointstep = MathHelper.ToRadians(72f);
				return this.pentagoncenter + Main.AngleToVector((float)i * pointstep + this.pentagramrotation) * (float)this.teleportradius;
			}
			public void DrawLine(int index1, int index2, SpriteBatch spriteBatch, int alpha)
			{
				Vector2 linestart = this.GetPoint(index1);
				Vector2 lineend = this.GetPoint(index2);
				// Line thickness shrinks as the magnitude of Main.hixantpercent grows and reaches
				// zero at 1.
				float thickness = 1f - Math.Abs(Main.hixantpercent);
				// The origin (0, 0.5) anchors the line at its start point, centred across its
				// thickness, so the X scale equal to the distance stretches it exactly to lineend.
				this.DrawBasic(spriteBatch, Main.gradienttrans, linestart, new Rectangle(0, alpha, 1, 1), Main.AngleTo(linestart, lineend), new Vector2(Main.Distance(linestart, lineend), thickness), Color.White, SpriteEffects.None, new Vector2(0f, 0.5f));
			}
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				// The option number picks a quarter-turn: option 0 gives -90 degrees, option 1
				// gives 0. The centre is set back from position by one radius along that angle, so
				// GetPoint(0) falls exactly on position.
				this.pentagramrotation = MathHelper.ToRadians((float)(this.GetOptionNum() * 90 - 90));
				this.pentagoncenter = position - Main.AngleToVector(this.pentagramrotation) * (float)this.teleportradius;
				// Preview lines are only drawn at full size, with a fixed row 128 of the gradient.
				if (size == 1f)
				{
					for (int i = 0; i < 5; i++)
					{
						this.DrawLine(i, i + 1, spriteBatch, 128);
						this.DrawLine(i, i + 2, spriteBatch, 128);
					}
				}
				this.DrawDayelo(spriteBatch, texture, position, Vector2.One * size, this.GetDefaultColor(), this.GetDefaultColor(), 0f);
			}
		}
		public class DayeloTransform : Main.DayeloBase
		{
			/// <summary>
			/// Starting above 1 makes the first Update pick a heading at once. Each leg takes about
			/// 118 updates (1 / 0.0085), and transformtimer counts legs: 2 → 1 → 0, so Transfooorm
			/// runs at the start of the third leg after spawning.
			/// </summary>
			private float movepercent = 2f;
			private float angle;
			private float angleadd;
			private float maxspeed;
			private int transformtimer = 2;
			private int shottimer;
			/// <summary>
			/// Paired with enemysubtypes by index, and both tables hold 33 entries. A type listed
			/// several times, such as 16 or 20, is picked more often.
			/// </summary>
			private static int[] enemytypes = new int[]
			{
				1,
				16,
				16,
				16,
				1,
				2,
				2,
				3,
				3,
				3,
				4,
				4,
				5,
				5,
				6,
				9,
				9,
				10,
				10,
				13,
				13,
				14,
				15,
				17,
				17,
				18,
				20,
				20,
				20,
				21,
				22,
				35,
				27
			};
			private static int[] enemysubtypes = new int[]
			{
				0,
				0,
				1,
				2,
				2,
				0,
				1,
				0,
				1,
				2,
				0,
				1,
				0,
				1,
				0,
				0,
				1,
				0,
				1,
				0,
				1,
				0,
				0,
				0,
				1,
				0,
				0,
				1,
				2,
				0,
				0,
				0,
				0
			};
			/// <summary>
			/// weapondrop is drawn from 0 to 9, which always falls in weapondroplist. The version
			/// read from Main.Enemy.nextversion is how Transfooorm passes its own version on to a
			/// replacement.
			/// </summary>
			public DayeloTransform(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				this.hitpoints = 50;
				this.dropchance = 50;
				this.weapondrop = Main.rand.Next(0, 10);
				this.weapondroplist = new int[]
				{
					0,
					1,
					2,
					3,
					4,
					5,
					6,
					7,
					8,
					9
				};
				this.version = base.GetUpgradeVersion(Main.Enemy.nextversion);
				this.aurasize = 1.5f;
				this.Init();
				this.position = spawnposition;
				this.shottimer = Main.rand.Next(brickheight, 120);
				this.graphicoffset = 3;
				this.animspeed = 2;
				// layer puts the enemy at index 0 of Main.enemies instead of at the end.
				if (layer)
				{
					Main.enemies.Insert(0, this);
					return;
				}
				Main.enemies.Add(this);
			}
			public override void Init()
			{
				base.Init();
			}
			/// <summary>
			/// Counts spawnframe up to 20, one step per call; Draw uses it for the spawn stretch.
			/// </summary>
			public override void Spawning()
			{
				this.spawnframe++;
				if (this.spawnframe >= 20)
				{
					this.spawning = false;
				}
			}
			/// <summary>
			/// Counts down two per call. When donotspawnitems is set, as Transfooorm does, terrain
			/// is carved on multiples of 3. From 20 these are 18, 12, 6 and 0, with radii 32, 38,
			/// 44 and 50.
			/// </summary>
			public override void DeSpawning()
			{
				this.spawnframe -= 2;
				if (this.spawnframe <= 0)
				{
					this.spawning = false;
				}
				if (this.spawnframe % 3 == 0 && this.donotspawnitems)
				{
					Main.DestroyTerrainCircle(this.position, (int)(((float)(20 - this.spawnframe) * 1f) + 30f), 3f, 1);
				}
			}
			public override void Update()
			{
				// A new leg picks one of the four diagonals (45, 135, 225 or 315 degrees) and a
				// peak speed from 2 to 5, then checks whether to transform. The transform is
				// skipped while hitpoints is 1 or less.
				if ((double)this.movepercent > 1.0)
				{
					this.angle = (float)MathHelper.ToRadians((float)(Main.rand.Next(0, 4) * 90 + 45));
					this.angleadd = (float)Main.rand.NextDouble() - 0.5f;
					this.maxspeed = (float)(Main.rand.NextDouble() * 3.0 + 2.0);
					this.movepercent = 0f;
					if (this.transformtimer <= 0 && this.hitpoints > 1)
					{
						this.Transfooorm();
					}
					this.transformtimer--;
				}
				this.movepercent += 0.0085f;
				Vector2 heading = Main.AngleToVector(this.angle);
				// Near an edge, the heading component pointing outward is flipped inward.
				// Horizontal bounds are applied only in Mission mode and are relative to the
				// camera.
				if (!Main.loopvertically)
				{
					if (this.position.Y < 20f)
					{
						heading.Y = Math.Abs(heading.Y);
					}
					if ((double)this.position.Y > (double)Main.playheight - 20.0)
					{
						heading.Y = -Math.Abs(heading.Y);
					}
					if (Main.gamemode == Main.GameMode.Mission && (double)this.position.X < 20.0 + (double)Main.camera)
					{
						heading.X = Math.Abs(heading.X);
					}
					if (Main.gamemode == Main.GameMode.Mission && (double)this.position.X > (double)Main.playwidth - 20.0 + (double)Main.camera)
					{
						heading.X = -Math.Abs(heading.X);
					}
				}
				// Storing the flipped heading back into angle keeps the bounce for the rest of the
				// leg.
				this.angle = Main.AngleTo(Vector2.Zero, heading);
				// Speed eases along sin(movepercent * pi): it is 0 at the leg's ends and full at
				// its middle. With maxspeed 4 it is 4 at movepercent 0.5 and about 2.83 at 0.25.
				this.speed.X = (float)Math.Cos((double)this.angle) * (float)Math.Sin((double)(this.movepercent * 3.1415926535897931)) * this.maxspeed;
				this.speed.Y = (float)Math.Sin((double)this.angle) * (float)Math.Sin((double)(this.movepercent * 3.1415926535897931)) * this.maxspeed;
				Main.CollisionRadiusPlayer(this.position, 8, 10f, this);
				base.Update();
			}
			public override void Death()
			{
				// Two rings of 14 particles, 360/14 degrees apart, each going the opposite way at
				// a slower top speed, with hues stepping round the wheel. They are skipped after a
				// transform because Transfooorm sets donotspawnitems.
				if (!this.donotspawnitems)
				{
					for (int i = 0; i < 14; i++)
					{
						new Main.Particle(this.position, Main.AngleToVector(MathHelper.ToRadians((float)i * 360f / 14f)) * (float)(Main.rand.NextDouble() * 3.0), 2, 5f, 0f, Main.HSV((float)i / 14f, 0.5f, 1f, 1f), Color.Black, 0f, Main.rand.Next(50, 90), 0);
						new Main.Particle(this.position, Main.AngleToVector(MathHelper.ToRadians((float)i * 360f / 14f + 180f)) * (float)(Main.rand.NextDouble() * 2.0), 2, 5f, 0f, Main.HSV((float)i / 14f, 0.5f, 1f, 1f), Color.Black, 0f, Main.rand.Next(50, 90), 0);
					}
				}
				base.Death();
			}
			/// <summary>
			/// Marks this enemy for silent deletion (no drops, no death effect), then rerolls
			/// random table entries until one passes DoNotSpawn and the wave check and the spawned
			/// enemy does not report couldnotspawn.
			/// </summary>
			public void Transfooorm()
			{
				Main.DestroyTerrainCircle(this.position, 30, 3f, 1);
				this.spawning = true;
				this.delete = true;
				this.donotspawnitems = true;
				this.nodeatheffect = true;
				bool searching = true;
				Main.Enemy replacement = this;
				while (searching)
				{
					int pickindex = Main.rand.Next(0, Enumerable.Count<int>(Main.DayeloTransform.enemytypes));
					while (Main.DoNotSpawn(Main.DayeloTransform.enemytypes[pickindex], Main.DayeloTransform.enemysubtypes[pickindex]))
					{
						pickindex = Main.rand.Next(0, Enumerable.Count<int>(Main.DayeloTransform.enemytypes));
					}
					int picktype = Main.DayeloTransform.enemytypes[pickindex];
					// In Debug and Mission modes the minimum-wave requirement from
					// Main.minwave[type, subtype] is ignored.
					if (Main.gamemode == Main.GameMode.Debug || Main.gamemode == Main.GameMode.Mission || Main.minwave[picktype, Main.DayeloTransform.enemysubtypes[pickindex]] <= Main.wavenum)
					{
						// Set just before SpawnAuto so the replacement's constructor reads this
						// version, as this class's own constructor does through GetUpgradeVersion.
						Main.Enemy.nextversion = this.version;
						replacement = Main.Enemy.SpawnAuto(picktype, Main.DayeloTransform.enemysubtypes[pickindex], this.threat, this.position, true, true);
						// Damage taken and drop settings carry over. The position is set again
						// because a constructor can move the spawn point, as Yolomo's does with
						// FindSpawnPoint.
						replacement.hitpoints = this.hitpoints;
						replacement.weapondrop = this.weapondrop;
						replacement.ammodrop = this.ammodrop;
						replacement.healthchance = this.healthchance;
						replacement.ammochance = this.ammochance;
						replacement.willdropweapon = this.willdropweapon;
						replacement.isDayelo = true;
						replacement.position = this.position;
						replacement.threat = this.threat;
						replacement.isTarget = this.isTarget;
						replacement.score = this.score;
						replacement.dayeloVersion = this.version;
						this.donotspawnitems = true;
						if (!replacement.couldnotspawn)
						{
							searching = false;
						}
					}
				}
				this.TransformEffect();
				new Main.Particle(this.position, Vector2.Zero, 3, 0f, 5f, new Color(0, 255, 0, 90), Color.Black, 1f, brickheight, 1);
			}
			public override void Delete()
			{
				base.Delete();
			}
			/// <summary>
			/// Four copies in shifting hues orbit 2 pixels out, a quarter-turn apart, turning by
			/// frame/2 radians; hue cycles once every 120 frames. The real sprite is drawn last, on
			/// top.
			/// </summary>
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				for (int i = 0; i < 4; i++)
				{
					Color color = Main.HSV((float)i / 4f + (float)this.frame / 120f, 1f, 1f, 0f);
					Vector2 orbitoffset = Main.AngleToVector((float)i * 3.14159274f / 2f + (float)this.frame / 2f) * 2f;
					this.DrawDayelo(spriteBatch, texture, this.position + orbitoffset, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), color, color, 0f);
				}
				this.DrawDayelo(spriteBatch, texture, this.position, new Vector2((float)this.spawnframe / 20f, 8f - (float)this.spawnframe / 20f * 7f), this.GetDefaultColor(), this.GetDefaultColor(), 1f);
			}
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
			{
				this.DrawDayelo(spriteBatch, texture, position, Vector2.One * size, new Color(1f, 1f, 1f), new Color(1f, 1f, 1f), 0f);
			}
		}
		public class DayeloShot : Main.EnemyShot
		{
			private int timer;
			private float rotation;
			private float flip;
			public int deletetime = 120;
			private int shottype;
			private bool color;
			public Color overridecolor = Color.Black;
			/// <summary>
			/// Spawns a muzzle particle moving at half the shot's speed, then randomises rotation
			/// and flip in Init.
			/// </summary>
			public DayeloShot(int type, Vector2 spawnposition, Vector2 spawnspeed, bool shotcolor, Main.Enemy Owner)
			{
				this.owner = Owner;
				this.shottype = type;
				this.speed = spawnspeed;
				this.position = spawnposition;
				this.color = shotcolor;
				new Main.Particle(this.position, this.speed / 2f, 3, 0.5f, 2.7f, Color.White, Color.TransparentWhite, -10f, 10, Vector2.One, Vector2.One, this.rotation)
				{
					draw = true
				};
				this.Init();
			}
			public override void Init()
			{
				this.rotation = MathHelper.ToRadians((float)Main.rand.Next(0, 360));
				this.flip = MathHelper.ToRadians((float)Main.rand.Next(0, 360));
				base.Init();
			}
			public override void Update()
			{
				// The shot lives through timer == deletetime, which is its last visible frame
				// (lifemult 3), and is deleted on the next update.
				this.timer++;
				if (this.timer > this.deletetime)
				{
					this.delete = true;
					return;
				}
				// Color.Black marks "no override", so an override of exactly black is treated as
				// none.
				bool hasoverride = this.overridecolor != Color.Black;
				this.position += this.speed;
				// Enemy-fired shots hit the player unless the player is projectile-immune, with a
				// larger radius for type 1. Player-controlled shots test the enemies instead.
				if (!this.isPlayerControlled)
				{
					if (!Main.player.projectileimmune)
					{
						Main.CollisionRadiusPlayer(this.position, 5, (float)((this.shottype == 1) ? 10 : 5), this.owner);
					}
				}
				else
				{
					Main.CollisionRadiusEnemy(this.position, 5, 15, this.shotid, this.shottypes, false, 1f, Vector2.Zero);
				}
				int lifemult = 1;
				if (this.timer == this.deletetime)
				{
					lifemult = 3;
				}
				// Type 1 gives a burst on its last frame and a streak plus spark on every second
				// frame. The streak scales with speed/20, so speed 10 gives 0.5. Rotation and flip
				// are only advanced for the other types.
				if (this.shottype == 1)
				{
					if (this.timer == this.deletetime)
					{
						new Main.Particle(this.position, Vector2.Zero, 7, 0.5f, 0.9f, Color.White, Color.TransparentWhite, (float)Main.rand.Next(-3, 4), 3 * lifemult, Vector2.One, Vector2.One, this.rotation)
						{
							draw = true
						};
					}
					if (this.timer % 2 == 0)
					{
						float speedlength = Main.Distance(Vector2.Zero, this.speed);
						// Colour priority is the override, then the red set when color is true,
						// then green; each branch returns once its particles are made.
						if (hasoverride)
						{
							new Main.Particle(this.position, Vector2.Zero, 5, speedlength / 20f, speedlength / 20f, Color.Lerp(this.overridecolor, Color.White, 0.5f), Color.Black, 0f, 30, new Vector2(1f, 0.3f), new Vector2(1f, 0f), Main.AngleTo(Vector2.Zero, this.speed), 3);
							new Main.Particle(this.position, this.speed / 2f, 7, 0.6f, 0.3f, Color.White, this.overridecolor, (float)Main.rand.Next(-3, 4), 6, Vector2.One, Vector2.One, this.rotation)
							{
								draw = true
							};
							return;
						}
						if (this.color)
						{
							new Main.Particle(this.position, Vector2.Zero, 5, speedlength / 20f, speedlength / 20f, new Color(255, 150, 150), Color.Black, 0f, 30, new Vector2(1f, 0.3f), new Vector2(1f, 0f), Main.AngleTo(Vector2.Zero, this.speed), 3);
							new Main.Particle(this.position, this.speed / 2f, 7, 0.6f, 0.3f, Color.White, new Color(255, 0, 0, 0), (float)Main.rand.Next(-3, 4), 6, Vector2.One, Vector2.One, this.rotation)
							{
								draw = true
							};
							return;
						}
						new Main.Particle(this.position, Vector2.Zero, 5, speedlength / 20f, speedlength / 20f, new Color(200, 255, 200), Color.Black, 0f, 30, new Vector2(1f, 0.3f), new Vector2(1f, 0f), Main.AngleTo(Vector2.Zero, this.speed), 3);
						new Main.Particle(this.position, this.speed / 2f, 7, 0.6f, 0.3f, Color.White, new Color(0, 255, 0, 0), (float)Main.rand.Next(-3, 4), 6, Vector2.One, Vector2.One, this.rotation)
						{
							draw = true
						};
						return;
					}
				}
				else
				{
					// The override colour replaces both spark and puff colours. Otherwise color
					// picks blue/cyan over yellow/orange.
					Vector2 puffscale = new Vector2(0.5f, 1f);
					Color sparkcolor;
					Color puffcolor;
					if (hasoverride)
					{
						sparkcolor = this.overridecolor;
						puffcolor = this.overridecolor;
					}
					else
					{
						if (!this.color)
						{
							sparkcolor = new Color(255, 255, 0, 0);
							puffcolor = new Color(255, 70, 0, 0);
						}
						else
						{
							sparkcolor = new Color(100, 100, 255, 0);
							puffcolor = new Color(100, 255, 255, 0);
						}
					}
					// On the last frame lifemult 3 makes the spark move at a third of the shot's
					// speed, end three times larger and live three times longer.
					new Main.Particle(this.position, this.speed / (float)lifemult, 3, 0.5f, 0.3f * (float)lifemult, Color.White, sparkcolor, (float)Main.rand.Next(-3, 4), 3 * lifemult, Vector2.One, Vector2.One, this.rotation)
					{
						draw = true
					};
					if (this.timer % 3 == 0)
					{
						// Every third frame a puff appears 5 pixels behind the shot and drifts
						// backward at a quarter of its speed.
						new Main.Particle(this.position + Main.AngleToVector(Main.AngleTo(Vector2.Zero, this.speed)) * -5f, -this.speed / 4f, 3, 0.3f, 0.2f, Color.White, puffcolor, 0f, 20, puffscale, puffscale, Main.AngleTo(Vector2.Zero, this.speed), 3);
					}
					this.rotation += 0.3f;
					this.flip += 0.71f;
				}
			}
			public override void Delete()
			{
				base.Delete();
			}
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
			}
			/// <summary>
			/// Resetting timer gives a reflected shot a full new lifetime.
			/// </summary>
			public override void Reflect(int[] newshottype, Vector2 reflectpoint)
			{
				base.Reflect(newshottype, reflectpoint);
				this.timer = 0;
			}
		}
		public partial class Yolomo : Main.Enemy
		{
			/// <summary>
			/// Set to -1 when Init chooses moonwalking.
			/// </summary>
			private int moonwalkmult = 1;
			private int traveltime;
			private bool moving;
			private int traveldirection;
			private bool onground;
			private float shaking;
			private bool moonwalking;
			private bool abouttoturn;
			private int collisionloops;
			private Vector2 oldposition;
			private Vector2 movementthisframe;
			private Vector2 speedbeforeboost;
			private Vector2 shake;
			private bool standstill;
			private int animationnum;
			private int animframe;
			private int animtimer;
			private float shoryukentimer;
			private int shoryukendamage;
			private int shoryukenspeed;
			private float blasttimer;
			private float blastangle;
			private float blastspeed;
			private float shoottimer;
			private float displayangle;
			private float tempangle;
			private int lastsoundtime;
			private int shotid;
			private int shoryukendelay;
			private int overridegroundtime;
			private bool spinning;
			private bool hadokencharge;
			private float hadokenchargetime;
			private bool combokick;
			private bool hasdoublejump;
			private int chargetarget;
			private int kickdelay;
			private List<Vector2> shotlist = new List<Vector2>();
			/// <summary>
			/// Trigger boxes relative to the enemy, one per facing: the left box ends at x 0 and
			/// the right box starts there.
			/// </summary>
			private Rectangle shoryukencheckL = new Rectangle(-130, -150, 130, 130);
			private Rectangle shoryukencheckR = new Rectangle(0, -150, 130, 130);
			private Rectangle shotcheckL = new Rectangle(-140, -30, 140, 60);
			private Rectangle shotcheckR = new Rectangle(0, -30, 140, 60);
			private Rectangle shotrect;
			private List<Main.Yolomo.Kick> kicks = new List<Main.Yolomo.Kick>();
			public Main.Inensi flyingon;
			/// <summary>
			/// Version 1 is mapped to 0. If FindSpawnPoint sets couldnotspawn, nothing else is set
			/// and the enemy is never added; Transfooorm checks that flag to retry.
			/// </summary>
			public Yolomo(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				this.position = this.FindSpawnPoint(spawnposition, true);
				this.version = base.GetUpgradeVersion(Main.Enemy.nextversion);
				if (this.version == 1)
				{
					this.version = 0;
				}
				if (!this.couldnotspawn)
				{
					this.enemytype = type;
					// Type 0 always uses speed 14 and damage 20. Other types deal 10 damage, using
					// speed 14 when upgraded and 8 with huechange otherwise.
					if (type == 0)
					{
						this.shoryukendamage = 20;
						this.shoryukenspeed = 14;
					}
					else
					{
						if (this.version > 0)
						{
							this.shoryukenspeed = 14;
						}
						else
						{
							this.shoryukenspeed = 8;
							this.huechange = true;
						}
						this.shoryukendamage = 10;
					}
					if (this.enemytype == 0 && this.version > 0)
					{
						this.shotcheckL = new Rectangle(-200, -70, 200, 100);
						this.shotcheckR = new Rectangle(0, -70, 200, 100);
					}
					// Randomized mode widens both shot boxes by 100 away from the enemy: the left
					// box moves its X back by 100, so -140/140 becomes -240/240, and the right box
					// only grows its width.
					if (Main.Enemy.Randomized)
					{
						this.shotcheckL.Width = this.shotcheckL.Width + 100;
						this.shotcheckL.X = this.shotcheckL.X - 100;
						this.shotcheckR.Width = this.shotcheckR.Width + 100;
					}
					this.interactWithPerbegs = true;
					this.perbegHitbox = new Rectangle(-35, -20, 70, 56);
					this.Init();
					this.collisionradius[0] = 25;
					// An enemy built outside the vertical play area, without vertical looping, is
					// never put in Main.enemies.
					if ((this.position.Y > 0f && this.position.Y < (float)Main.playheight) || Main.loopvertically)
					{
						if (layer)
						{
							Main.enemies.Insert(0, this);
							return;
						}
						Main.enemies.Add(this);
					}
				}
			}
			public override void Init()
			{
				// Hit points are 35 at version 0, 55 at 2 and 65 at 3. traveldirection is -1 or 1.
				this.hitpoints = 35 + this.version * 10;
				this.traveldirection = Main.rand.Next(0, 2) * 2 - 1;
				this.traveltime = Main.rand.Next(brickheight, 180);
				this.diesfromtop = true;
				this.diesfrombottom = true;
				this.breakspikes = true;
				// One chance in 128, and never in Mission mode.
				if (Main.rand.Next(0, 128) == 0 && Main.gamemode != Main.GameMode.Mission)
				{
					this.moonwalking = true;
					this.moonwalkmult = -1;
				}
				else
				{
					this.moonwalking = false;
				}
				if (this.enemytype == 0)
				{
					this.weapondrop = brickwidth;
				}
				else
				{
					this.weapondrop = 107;
				}
				// Later assignments win: the 50% switch to drop 17 can itself be replaced by 100
				// for upgraded type 0. For that case dropchance becomes 40.
				if (Main.rand.Next(0, 2) == 0)
				{
					this.weapondrop = 17;
					if (this.enemytype == 1)
					{
						this.weapondropsub = 1;
					}
				}
				if (this.version >= 2)
				{
					this.dropchance = 30;
				}
				else
				{
					this.dropchance = 20;
				}
				if (this.enemytype == 0 && this.version >= 2)
				{
					if (Main.rand.Next(0, 3) == 0)
					{
						this.weapondrop = 100;
					}
					this.dropchance = 40;
				}
				this.ammodrop = Main.maxammo / 2;
				this.aurasize = 2f;
				this.platformCollisionPoint = new Vector2[]
				{
					new Vector2(0f, 36f)
				};
				if (this.enemytype == 0)
				{
					if (this.version >= 2)
					{
						this.weapondroplist = new int[]
						{
							brickwidth,
							17,
							6,
							100
						};
					}
					else
					{
						this.weapondroplist = new int[]
						{
							brickwidth,
							17,
							6
						};
					}
				}
				else
				{
					this.weapondroplist = new int[]
					{
						107,
						17,
						6
					};
				}
				if (this.enemytype == 1)
				{
					this.weapondropsublist = new int[]
					{
						0,
						1
					};
				}
				// Version 3 is tested before the general version > 0 branches so it gets its own
				// list. Type 0 at version 0 gets no replacedshots here.
				if (this.enemytype == 0 && this.version == 3)
				{
					this.replacedshots = new int[]
					{
						2,
						5,
						6
					};
				}
				else
				{
					if (this.enemytype == 1 && this.version == 3)
					{
						this.replacedshots = new int[]
						{
							0,
							1,
							3
						};
					}
					else
					{
						if (this.enemytype == 0 && this.version > 0)
						{
							this.replacedshots = new int[]
							{
								0,
								5
							};
						}
						else
						{
							if (this.enemytype == 1 && this.version > 0)
							{
								this.replacedshots = new int[]
								{
									0,
									1
								};
							}
						}
					}
				}
				this.noforbiddenattacks = true;
				base.Init();
			}
			/// <summary>
			/// Same 20-step count-up as DayeloTransform; Yolomo's count-down carves no terrain.
			/// </summary>
			public override void Spawning()
			{
				this.spawnframe++;
				if (this.spawnframe >= 20)
				{
					this.spawning = false;
				}
			}
			public override void DeSpawning()
			{
				this.spawnframe -= 2;
				if (this.spawnframe <= 0)
				{
					this.spawning = false;
				}
			}
		}
	}
}
