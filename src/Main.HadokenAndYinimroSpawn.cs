/*
 * Builds and runs the Hadoken charged shot and sets up the Yinimro enemy when it spawns. A
 * Hadoken's constructor turns the charge it is given into a power level from 0 to 2. Higher
 * charges also fire extra, weaker Hadokens in a fan, so one call can create several shots. Update
 * then moves the shot each frame, checks hits against the player or against enemies depending on
 * who fired it, and leaves fire, ice and lightning particles behind. Yinimro's constructor places
 * the enemy, scales its hitpoints by upgrade version, picks a weapon drop and chooses how it first
 * appears before adding it to the enemies list.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Color = Microsoft.Xna.Framework.Graphics.Color;
using FileMode = System.IO.FileMode;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Size = System.Drawing.Size;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Hadoken : EnemyShot
		{
			public Hadoken(Vector2 spawnposition, Vector2 spawnspeed, int chargelevel, bool sound, Enemy Owner)
			{
				position = spawnposition;
				reflectdamage = 25;
				// The caller's charge is shifted down by one. An input of 4 reaches the 3 branch
				// and an input of 5 reaches the 4 branch; after those branches the level is one of
				// 0, 1 or 2.
				chargelevel--;
				// Charge 3 fires two side shots, rotated ±0.6 rad at 60% speed. Each is built with
				// charge 3, which becomes level 2 inside it, so it cannot branch again. The main
				// shot then drops to level 1.
				if (chargelevel == 3)
				{
					for (int i = -1; i <= 1; i++)
					{
						if (i != 0)
						{
							Hadoken hadoken = new Hadoken(spawnposition, RotateVectorAroundPoint(spawnspeed * 0.6f, Vector2.Zero, i * 0.6f), 3, false, Owner);
							hadoken.isPlayerControlled = Owner.IsControlled();
						}
					}

					if (sound)
						Sound.Play("bossexplode", 1f, 1.0f, true, position);

					InvertExplosion(0.5f, 30);
					// Setting this to 1 means the charge-4 test below cannot also pass for this
					// shot.
					chargelevel = 1;
				}

				// Charge 4 fires six side shots. At i = ±2 they are level 2 at 80% speed, rotated
				// ±0.6 rad. At i = ±1 and ±3 they are level 1 at 60% speed, rotated ±0.3 and ±0.9
				// rad. The main shot becomes level 2.
				if (chargelevel == 4)
				{
					for (int i = -3; i <= 3; i++)
					{
						if (i != 0)
						{
							if (Math.Abs(i) % 2 == 0)
							{
								Hadoken hadoken = new Hadoken(spawnposition, RotateVectorAroundPoint(spawnspeed * (1 - Math.Abs(i) * 0.1f), Vector2.Zero, i * 0.3f), 3, false, Owner);
								hadoken.isPlayerControlled = Owner.IsControlled();
							}
							else
							{
								Hadoken hadoken = new Hadoken(spawnposition, RotateVectorAroundPoint(spawnspeed * 0.6f, Vector2.Zero, i * 0.3f), 2, false, Owner);
								hadoken.isPlayerControlled = Owner.IsControlled();
							}
						}
					}

					InvertExplosion(0.5f, 30);
					chargelevel = 2;
					if (sound)
					{
						Sound.Play("bossexplode", 1f, 1.0f, true, position);
						Sound.Play("bossexplode", 1f, 0.3f, true, position);
						Sound.Play("konthetlaser", 1f, -1f, true, position);
					}
				}
				if (sound)
				{
					Sound.Play("explode3", 0.5f, 1f, true, position);
					Sound.Play("laser5", 1f, 0f, true, position);
					Sound.Play("laser5", 1f, 1f, true, position);
					if (chargelevel > 0)
						Sound.Play("shot3", 1f, 0f, true, position);
				}
				// A level-0 shot keeps reflectdamage 25 and the default piercenum. Level 1 can hit
				// on 4 frames before it is removed, and 999 lets level 2 pass through in practice.
				if (chargelevel == 1)
				{
					reflectdamage = 40;
					piercenum = 4;

					if (sound)
						Sound.Play("laser5", 1f, -0.54f, true, position);
				}
				if (chargelevel == 2)
				{
					reflectdamage = 55;
					piercenum = 999;
					if (sound)
					{
						Sound.Play("laser5", 1f, -0.74f, true, position);
						Sound.Play("shot3", 1f, -1f, true, position);
						Sound.Play("flame", 1f, 1f, true, position);
						Sound.Play("flame", 1f, 0f, true, position);
					}
				}
				owner = Owner;
				level = chargelevel;
				speed = spawnspeed;
				float spawnangle = AngleTo(Vector2.Zero, speed);
				if (level == 2)
				{
					Color col = GetDistortionColor(spawnangle);
					new Particle(position, Vector2.Zero, 3, 0f, 5f, col, Color.Black, 0f, 30, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), spawnangle, 7);
					new Particle(position, Vector2.Zero, 3, 0f, 5f, col, Color.Black, 0f, brickheight, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), spawnangle, 7);
					BigExplosion(position, 10, 0.1f, 0.4f, Color.Red);
					ShakeScreen(10, 4f);
				}
				// Spawns the burst effect: ten sparks thrown back against the travel direction,
				// and lightning bolts placed 30 units away in random directions.
				for (int i = 0; i < 10; i++)
				{
					new Particle(position, -speed * (float)rand.NextDouble() * 2f + AngleToVector(RandAngle()) * (float)rand.NextDouble() * 5f, 2, 3f, 0f, Color.White, color, (float)rand.Next(-3, 4), 15);
					light = new ParticleSp(ParticleSpType.Lightning);
					light.position = position + AngleToVector(RandAngle()) * 30;
					light.position2 = light.position;
					light.customlasercolor = true;
					light.colortarget = new Color(0, 255, 255);
					light.speed = Vector2.Zero;
					light.speed2 = AngleToVector(RandAngle()) * RandUnit() * 10;
					light.deletetime = 10;
					light.wrap = false;
				}
				// The angle is recomputed from the final speed so that Draw and the trail
				// particles point along the direction of travel.
				angle = AngleTo(Vector2.Zero, speed);
				Init();
			}

			public override void PlayerInit(Vector2 newposition, float newangle, int subtype)
			{
				base.PlayerInit(newposition, newangle, subtype);
				position = newposition;
				speed = AngleToVector(newangle) * 10f;
				angle = newangle;
				// The level is incremented after base.PlayerInit, so the value raised is whatever
				// level the shot holds at that point.
				level += 1;
				if (subtype == 1)
					ice = true;
				Sound.Play("explode3", 0.5f, 1f, true, position);
				Sound.Play("laser5", 1f, 0f, true, position);
				Sound.Play("laser5", 1f, 1f, true, position);
				Sound.Play("shot3", 1f, 0f, true, position);
				Color col = GetDistortionColor(newangle);
				new Particle(position, Vector2.Zero, 3, 0f, 5f, col, Color.Black, 0f, 15, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), newangle, 7);
				new Particle(position, Vector2.Zero, 3, 0f, 5f, col, Color.Black, 0f, 30, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), newangle, 7);
				if (!ice)
					BigExplosion(position, 10, 0.1f, 0.4f, Color.Red);
				else
					BigExplosion(position, 10, 0.1f, 0.4f, Color.Aqua);
				ShakeScreen(10, 4f);
				base.Init();
				// reflectdamage is assigned after base.Init, so 35 is the value in place once
				// initialisation ends.
				reflectdamage = 35;
			}

			public override void Init()
			{
				base.Init();
			}

			public override void Update()
			{
				// On the first frame, if a player-controlled Yolomo fired the shot while riding
				// something, the shot's id is added to that mount's hitby list with a hittime of
				// -100.
				if (timer == 0)
				{
					if (owner != null && owner is Yolomo && owner.IsControlled() && ((Yolomo)owner).flyingon != null)
					{
						((Yolomo)owner).flyingon.hitby.Add(shotid);
						((Yolomo)owner).flyingon.hittime.Add(-100);
					}
				}
				timer++;
				// The vine-burning radius matches the hit radius 15 + level*17, which is 15, 32
				// and 49 for levels 0 to 2. Ice shots skip it.
				if (!ice)
					BurnVines(position, 15 + level * 17);
				position += speed;
				// shrink rises from 0 to 1 over the first 60 frames and scales the lightning and
				// level-2 spiral effects.
				float shrink = Math.Min(timer / 60f, 1);

				// The shot is removed once it leaves the screen after its first 20 frames, or
				// after 180 frames in any case.
				if ((!OnScreen(position, -5) && timer > 20) || timer > 180)
				{
					delete = true;
					return;
				}
				bool dellaser = false;
				if (!isPlayerControlled)
				{
					// Against the player, damage is 10, 15 or 20 for levels 0 to 2, or 25 when the
					// owner is a Thremnat. A return value of 2 marks a full hit.
					int a = 10 + level * 5;
					if (owner != null && owner is Thremnat)
						a = 25;
					if (!player.projectileimmune)
						dellaser = CollisionRadiusPlayer(position, 15 + level * 17, a, owner) == 2;
				}
				else
				{
					// Against enemies, damage is 10 + level*10. Each frame also adds a burn or
					// freeze status tag to collisioninfo before the collision check.
					int a = 10 + level * 10;
					if (level == 2)
						a = 30;
					if (!ice)
					{
						collisioninfo.Add("burn:120");
					}
					else
					{
						collisioninfo.Add("freeze:180");
					}
					DamageRet state = CollisionRadiusEnemy(position, 15 + level * 17, a, shotid, shottypes);
					if (state != 0)
					{
						if (state == DamageRet.HitFull)
							dellaser = true;
						// Each frame with a nonzero hit result uses up one pierce, whether or not
						// the hit was full.
						piercenum--;
						if (piercenum <= 0)
							delete = true;
					}
				}

				// A full hit by a level-2 shot triggers the heavy impact: a 3-frame freeze,
				// explosions, screen shake and two tinted flashes at the centre of the view. The
				// shot itself is not deleted here.
				if (dellaser && level == 2)
				{
					FreezeForFrames(3);
					BigExplosion(position, 5, 0.2f, 0.7f, Color.Orange);
					Sound.Play("explode2", 0.8f);
					Sound.Play("explode2", 0.8f, -1f);
					Sound.Play("shot3", 1f, -1f);
					ShakeScreen(20, 5f);
					new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50f, 50f, new Color(255, 128, 0, 30), Color.TransparentBlack, 0f, 15, 3);
					new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50f, 50f, new Color(255, 0, 0, 30), Color.TransparentBlack, 0f, 15, 4);
				}
				// Every other frame, shots above level 0 get a short lightning arc. It starts
				// inside a radius of level*30*shrink and runs back to the shot.
				if (timer % 2 == 0 && level > 0)
				{
					light = new ParticleSp(ParticleSpType.Lightning);
					light.position = position + AngleToVector(RandAngle()) * (RandUnit() * level * 30 * shrink);
					light.position2 = position;
					light.customlasercolor = true;
					if (owner != null && owner is Thremnat)
						light.colortarget = new Color(0, rand.Next(0, 255), 255);
					else if (!ice)
						light.colortarget = new Color(255, rand.Next(0, 255), 0);
					else
						light.colortarget = new Color(0, rand.Next(0, 255), 255);
					light.colortarget.A = 70;
					light.speed2 = -speed * (float)rand.NextDouble();
					light.speed = speed;
					light.deletetime = 4;
					light.wrap = false;
					light.laserwidth = 5;
				}
				ParticleSp follower;
				if (!ice)
					follower = new ParticleSp(ParticleSpType.Fire);
				else
					follower = new ParticleSp(ParticleSpType.Water);
				follower.position = position;
				follower.speed = speed * (float)rand.NextDouble();
				// The trail scale is 4*(level+1)/3, which gives about 1.33, 2.67 and 4 for levels
				// 0 to 2. scaleadd.Y then shrinks the height to zero over deletetime frames.
				follower.scale = Vector2.One * 4f * (level / 3f + 1f / 3f);
				follower.deletetime = rand.Next(5, 15);
				follower.scaleadd.Y = -follower.scale.Y / follower.deletetime;
				follower.angle = angle;
				if (rand.Next(0, 2) == 0)
					follower.angle += (float)Math.PI;
				// Half the time the growth is moved to the X axis and the sprite is turned 90°, so
				// it still shrinks along what is now its screen height.
				if (rand.Next(0, 2) == 0)
				{
					follower.scaleadd = new Vector2(follower.scaleadd.Y, follower.scaleadd.X);
					follower.angle += (float)Math.PI / 2;
				}
				if (timer % 2 == 0)
				{
					new Particle(position, speed, 0, 0f, (0.5f + (float)rand.NextDouble() * 0.5f) * follower.scale.X, Color.White, (!ice) ? new Color(1f,0.5f,0f,0f) : new Color(0f,0.5f,1f,0f), rand.Next(-3, 4), 15, Vector2.One, Vector2.One, RandAngle(), 3);
				}
				// Level 2 adds two mirrored spiral strands. The offset swings ±70 across the
				// travel direction, and odd frames use the opposite phase (+π). Its amplitude
				// eases in through a sine ramp and shrink.
				if (level == 2)
				{
					int dir;
					Vector2 offset;
					if (timer % 2 == 0)
					{
						offset = RotateVectorAroundPoint(AngleToVector(timer / 5f) * new Vector2(0f, 70), Vector2.Zero, angle);
					}
					else
					{
						offset = RotateVectorAroundPoint(AngleToVector(timer / 5f + (float)Math.PI) * new Vector2(0f, 70), Vector2.Zero, angle);
					}
					dir = 40;
					if (owner != null && owner is Thremnat)
					{
						follower = new ParticleSp(ParticleSpType.Lightning);
						// The Thremnat variant uses cyan lightning with half the amplitude and a
						// 20-frame ramp.
						follower.position = position + offset * (float)Math.Sin(Math.Min(timer / 20f, 1f) * Math.PI / 2) * shrink / 2;
						follower.position2 = follower.position;
						follower.deletetime = rand.Next(20, 30);
						follower.speed = -speed;
						follower.customlasercolor = true;
						follower.colortarget = new Color(0,255,255,128);
					}
					else
					{
						follower = new ParticleSp(ParticleSpType.Fire);
						follower.position = position + offset * (float)Math.Sin(Math.Min(timer / 30f, 1f) * Math.PI / 2) * shrink;
						follower.scale = Vector2.One * 1;
						follower.deletetime = rand.Next(20, 30);
						// Fire particles drift back toward the point where the shot was when they
						// spawned, covering the gap over 60 frames.
						follower.speed = (position - follower.position) / 60f;
						follower.angle = RandAngle();
						follower.color.A = 128;
						follower.graphics.Y += dir;
					}
				}
			}

			public override void Delete()
			{
				base.Delete();
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
				// The pulse size depends on level: a fixed 0.5 at level 0, 0.8±0.2 at level 1 and
				// 0.9±0.5 at level 2. It scales the sprite and pulls it back along the angle by
				// shrink*15.
				float shrink = 0.5f;
				if (level == 1)
					shrink = 0.8f + (float)Math.Sin(timer / 4f) / 5;
				if (level == 2)
					shrink = 0.9f + (float)Math.Sin(timer / 2f) / 2;
				// The source rectangle steps through three 32-pixel rows, moving to the next row
				// every two frames.
				DrawBasic(spriteBatch, shottexture, position - AngleToVector(angle) * shrink * 15, new Rectangle(0, (timer / 2 % 3) * 32, 64, 32), angle, new Vector2(2f, 2.5f) * shrink, Color.White);
				float shadowalpha = 0.7f;
				if (level == 0)
					shadowalpha = 0.3f;
				if (level == 2)
					shadowalpha = 0.9f;
				// The shadow's opacity flickers between 0.6 and 0.3 every three frames, and its
				// size grows with level through shadowalpha.
				float b = 0.6f;
				if (timer % 6 < 3)
					b = 0.3f;

				DrawBasic(spriteBatch, shottexture, position + new Vector2(-cameramove, 0f), new Rectangle(321, 449, 30, 30), angle, new Vector2(6, 4) * shadowalpha, new Color(0f,0f,0f,b));
			}

			public override void Reflect(int[] newshottype, Vector2 reflectpoint)
			{
				// Reflection ignores the contact point and only passes on the new shot type.
				ReflectStraight(newshottype);
			}
		}

		public partial class Yinimro : Enemy
		{
			private Vector2 oldposition;
			private float[] animspeed;
			private float[] animframe = new float[5];
			private int stoptimer = -1;
			private float globalanimationspeed = 1;
			private float shadowalpha = 1f;
			private float teleporttimer;
			private int graphicw = 64;
			private int graphich = 100;
			private int graphicr = 16;
			private int framesuntilteleport;
			private int framesuntilshot;
			private float accel;
			private float spinnyanim;
			private float spinnyangle;
			private Vector2 speedraw;
			private Vector2 teleportmove;
			private bool teleporting = false;
			private bool cancelledteleport;
			private float shadowcolor;
			private bool launchedgears;
			private int ticktimer;
			private bool tickpitch;
			private int numdashes;
			private SoundEffectInstance sound;
			bool limitedrange;
			Vector2 rangecenter = Vector2.Zero;
			float range;

			public Yinimro(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				enemytype = type;
				position = spawnposition;
				sound = Sound.Play("shot0", 0, 0, true, position);

				// Outside missions, every type except 2 is moved to a random X on screen and
				// placed 80 units above the top. With loopvertically, that height is measured from
				// cameray.
				if (enemytype != 2 && gamemode != GameMode.Mission)
				{
					position.X = rand.Next(0, screenwidth);
					if (loopvertically)
						position.Y = cameray - 80;
					else
						position.Y = -80;
				}

				if (enemytype == 1 || enemytype == 2)
				{
					graphicw = 75;
					graphich = 125;
					graphicr = 13;
				}

				// hitpoints is 25 + 15*version, so version 0 has 25 and version 2 has 55.
				version = GetUpgradeVersion(Enemy.nextversion);

				hitpoints = 25 + 15 * version;
				dropchance = 70;
				freezeimmune = true;
				if (gamemode == GameMode.Mission && inDatabase == false)
				{
					// In missions outside the database, movement is limited to a range of 300
					// around the spawn point. The camera offset is subtracted from the stored
					// centre.
					limitedrange = true;
					range = 300f;
					rangecenter = position - new Vector2((float)camera, 0);
				}
				// weapondropsublist is built before weapondropsub is cleared, so its first entry
				// keeps the type-based value. For example, type 0 at version 2 picks 10 or 4, each
				// with chance 1/2. If it picks 4, weapondropsub becomes 0 but the list still holds
				// 2.
				weapondropsub = enemytype;
				if (enemytype == 0 && version >= 2) weapondropsub = 2;
				if (enemytype == 0) weapondroplist = new int[2] { 10, 4 };
				else weapondroplist = new int[3] { 10, 0, 3 };
				weapondropsublist = new int[3] { weapondropsub, 0, 0 };
				weapondrop = weapondroplist[rand.Next(0, weapondroplist.Length)];
				if (weapondrop != 10)
					weapondropsub = 0;
				aurasize = 2f;
				diesfromtop = false;
				diesfrombottom = false;
				spikeimmune = true;
				acidimmune = true;
				lavaimmune = true;
				noithirandh = true;
				overrideautoloop = true;

				// Init runs before RandomDirection and the teleport choice below, and those steps
				// use the position set above.
				Init();

				RandomDirection();
				// rand.Next excludes its upper bound, so the first shot comes after 180 to 299
				// frames.
				framesuntilshot = rand.Next(180, 300);
				if (enemytype == 2)
				{
					isEnemy = false;
					willdropweapon = false;
					invincible = true;
					donotspawnitems = true;
				}
				else if (inDatabase)
				{
					Vector2 oldpos = position;
					position.Y = -50;
					position.X = rand.Next(0, playwidth);
					// The database view starts the enemy above the screen and teleports it.
					// teleportmove then holds the vector from wherever Teleport left it back to
					// the original spawn point.
					Teleport(false, true);
					teleportmove = oldpos - position;
				}
				else if (gamemode != GameMode.Mission)
				{
					Teleport(false, true);
				}
				else
				{
					// Mission spawns wait before their first teleport: 120 to 239 frames for type
					// 0, and 120 to 179 for the other types.
					if (enemytype == 0)
						framesuntilteleport = rand.Next(120, 240);
					else
						framesuntilteleport = rand.Next(120, 180);
					teleporttimer = 0;
				}




				// When layer is true the enemy is inserted at the front of the enemies list
				// instead of being appended.
				if (layer)
					enemies.Insert(0, this);
				else
					enemies.Add(this);
				ResetAnimationSpeed();
			}

			public override void Init()
			{
				base.Init();
			}

			public override void Spawning()
			{
				// Spawning ends at once, with spawnframe set to its full value of 20.
				spawnframe = 20;
				spawning = false;
			}

			public override void Death()
			{
				new ParticleIthirandh(position, 1, 3, 8);
				base.Death();
			}

			public override void DeSpawning()
			{
				// Starting from 20, spawnframe falls by 2 per call and reaches 0 after ten calls.
				spawnframe -= 2;
				if (spawnframe <= 0)
				{
					spawning = false;
				}
			}
		}
	}
}
