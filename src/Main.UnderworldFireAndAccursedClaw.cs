/*
 * Three player-shot types whose constructors and Init set up state that Update then drives each
 * frame. The enemy constructor marks the shot as enemy-owned and calls Init itself, while the
 * parameterless constructor only sets shot type ids. UnderworldFire flies along a wobbling path
 * that ramps up and back down. AccursedClaw sweeps a burning arc, and when enemy-owned it first
 * draws a harmless guideline arc. ProfaneEdict sets damage, position and screen flashes.
 * Throughout, e == null means a player shot, and a Boki with empty air (airpercent == 0) gets
 * stronger movement, hitboxes and effects.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Main : Game
	{
		/// <summary>
		/// A wobbling fire bolt. position2 is the straight-line base path, and the drawn and
		/// colliding position is position2 plus a sideways sine offset.
		/// </summary>
		public class UnderworldFire : PlayerShot
		{
			int waveoffset;
			float wavesize;
			Vector2 acceleration;
			Vector2 wavespeedmult;
			public Enemy e;
			public bool hurtenemies = true;

			Vector2 lasttrailpos;

			/// <summary>
			/// Enemy-owned variant: Init runs here, and base.Init is skipped inside it.
			/// </summary>
			public UnderworldFire(Enemy enemy, Vector2 Position, float Angle)
			{
				deletewhenoffscreen = false;
				e = enemy;
				ownedbyenemy = true;
				position = Position;
				angle = Angle;

				framesuntilshot = -1;

				Init();
			}

			public UnderworldFire()
			{
				deletewhenoffscreen = false;
				shottype = 20;
				originalshottypes = new int[] { 20 };
			}

			public override void SetShotDelay()
			{}

			public override void Init()
			{
				// A Boki player pays 1/90 of its air per shot and briefly shows the gauge while
				// blocking refill.
				if (e == null && player is Boki)
				{
					player.airpercent -= 1f / 90;
					player.airdisplaytime = 30;
					player.airnorefilltime = 30;
				}

				damage = 13;
				if (e == null)
				{
					base.Init();
				}
				else
				{
					// Enemy-owned fire does half damage and skips the base setup.
					damage /= 2;
				}

				timeslowimmune = true;

				knockback = 0.5f;

				if (e == null && player is Boki)
					position += AngleToVector(angle) * 70;

				float rangle = RandAngle();
				new Particle(position, Vector2.Zero, 13, 0, 4, new Color(255, 0, 100), Color.Red, 0, 20, Vector2.One, new Vector2(1, 0), rangle, 4);
				new Particle(position, Vector2.Zero, 13, -.5f, 3.5f, Color.Black, Color.Black, 0, 20, Vector2.One, new Vector2(1, 0), rangle, 4);

				position2 = position;

				graphic2 = new Rectangle(384, 256, 128, 128);

				time = 0;

				acceleration = new Vector2(0);

				// rand.Next(70, 100) yields 70..99, so the speed magnitude is 7.0 to 9.9.
				float mag = rand.Next(70, 100) / 10f;
				speed = AngleToVector(angle) * mag;

				// The wobble axis is roughly perpendicular to travel: 90 degrees plus or minus up
				// to 50.
				wavespeedmult = AngleToVector(angle + MathHelper.ToRadians(90 + (rand.Next(-50, 51))));

				// The shot starts invisible and grows as acceleration ramps up in Update.
				scale = Vector2.Zero;
				scale2 = Vector2.Zero;

				waveoffset = rand.Next(0, 360);
				wavesize = 0;

				bluractive = true;

				piercedefense = true;
				piercebarriers = true;

				// There is a 1 in 2 chance of the laser sound, then either the explosion sound (2
				// in 3) or the flame sound (1 in 3).
				if (rand.Next(0, 2) == 0)
				{
					Sound.Play("laser2", 0.6f, RandUnit() / 3 - .5f, true, position);
				}
				if (rand.Next(0, 3) != 0)
				{
					Sound.Play("explode", 0.6f, RandUnit() / 2 - .5f, true, position);
				}
				else
				{
					Sound.Play("flame", 0.3f, RandUnit() / 2 - .5f, true, position);
				}
			}

			public override void Update()
			{
				// Round(sin) is -1, 0 or 1, so the wobble phase moves by -5, 0 or +5 degrees per
				// frame, changing direction slowly as timer counts down.
				waveoffset += (int)Math.Round(((float)Math.Sin(timer / 70f)) * 1) * 5;

				// While timer is above 270, acceleration climbs 0.04 per frame, reaching 1 after
				// 25 frames. Afterwards it falls at the same rate, and the shot deletes once it
				// goes below zero.
				if (timer > 270 - 0)
				{
					acceleration.X = MathHelper.Clamp(acceleration.X + .04f, -1, 1);

					if ((player.airpercent == 0 && player is Boki) || e != null)
					{
						// Each frame the wobble amplitude closes 1/20 of its gap to the target:
						// 160 for empowered or enemy shots, 80 otherwise.
						wavesize += (160 - wavesize) / 20;
					}
					else
					{
						wavesize += (80 - wavesize) / 20;
					}
				}
				else
				{
					wavesize += (0 - wavesize) / 20;

					acceleration.X = MathHelper.Clamp(acceleration.X - .04f, -1, 1);
					if (acceleration.X < 0)
						delete = true;
				}
				// Both components are kept equal so multiplying speed by acceleration scales it
				// uniformly.
				acceleration.Y = acceleration.X;

				if (e != null)
				{
					// Displacement grows with acceleration squared. For example, at acceleration
					// 0.5 the step is speed × 0.25 × 1.5.
					position2 += speed * acceleration * acceleration * 1.5f;
				}
				else if ((player.airpercent == 0 && player is Boki) || e != null)
				{
					position2 += speed * acceleration * acceleration * 2.5f;
				}
				else
				{
					position2 += speed * acceleration * acceleration * 1.5f;
				}

				// Scale follows acceleration, so at full ramp the sprite is at half size, or full
				// size when empowered. scale2 keeps the unboosted value.
				scale = Vector2.One * (acceleration.X / 2);
				scale2 = scale;
				if ((player.airpercent == 0 && player is Boki) || e != null)
					scale *= 2;

				position = position2 + wavespeedmult * (float)Math.Sin(MathHelper.ToRadians(waveoffset)) * (wavesize);
                
				// The sprite faces back along its actual movement, so the wobble shows in its
				// heading.
				angle = AngleTo(positionabsolute, positionabsolutelastframe);
				if (timer % 3 == 0)
                {
					color = new Color((float)rand.NextDouble(), 0, 0);
                }
				if (timer % 4 == 0)
				{
					// Spark style follows the global particle palette flags: water only when ice
					// is set without fire.
					bool w = Particle.iceColor && !Particle.fireColor;
					ParticleSp spark;
					if (w)
					{
						spark = new ParticleSp(ParticleSpType.Water);
					}
					else
					{
						spark = new ParticleSp(ParticleSpType.Fire);
					}
					spark.position = position;
					var r = rand.NextDouble();
					spark.speed = Vector2.Zero;
					spark.scale = new Vector2(1.5f, 0.5f) * 4 * scale;
					spark.deletetime = 1;
					spark.angle = (float)(rand.NextDouble() - 0.5f) * 0.5f + AngleTo(positionabsolutelastframe, positionabsolute);
					if (!Particle.fireColor)
						spark.color = new Color(255, 0, 255);
					// An empowered Boki moves the spark to a different sprite row and turns it
					// white.
					if (player.airpercent == 0 && player is Boki && e == null)
					{
						spark.graphics.Y += 272;
						spark.color = new Color(255, 255, 255);
					}
					else if (Particle.iceColor)
					{
						spark.color = Color.White;
						spark.graphics.Y = 129;
					}
					if (Particle.fireColor || Particle.iceColor)
						spark.scale *= 1.5f;

					// The spark shrinks vertically faster when the shot is larger.
					spark.scaleadd.Y = -.05f * scale.X;
				}

				// timer counts down one per frame, which drives both the phase test above and the
				// wobble speed.
				timer--;
				BurnVines(position, 15);
				// Enemy-owned fire checks the player with radius×3. When hurtenemies is set it
				// also hits enemies with radius×7 at double damage, passing its owner e and the
				// Ulsev type.
				if (e != null)
				{
					collisioninfo.Add("shadow:1");
					int x = CollisionRadiusPlayer(position, radius * 3, 15, false, 0, e);

					if (hurtenemies)
					{
						collisioninfo.Add("slice:1");
						if (CollisionRadiusEnemy(position, (int)(radius * 7), damage * 2, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, 1, true, e, e != null ? typeof(Ulsev) : null) == DamageRet.HitFull)
						{
							CollisionEnemy();
						}
					}
				}
				else
				{
					// A player's empowered Boki shot uses a radius×7 hitbox and double damage, and
					// the normal shot uses radius×3 and base damage.
					if (player.airpercent == 0 && player is Boki && e == null)
					{
						if (CollisionRadiusEnemy(position, (int)(radius * 7), damage * 2, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull)
						{
							CollisionEnemy();
						}
					}
					else
					{
						if (CollisionRadiusEnemy(position, (int)(radius * 3), damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull)
						{
							CollisionEnemy();
						}
					}
				}
				
			}
			/// <summary>
			/// Hit feedback only; damage was already applied in Update's collision calls.
			/// </summary>
			public override void Collision(bool isenemy)
			{
				if (isenemy)
				{
					Sound.Play("shing", 0.5f, (float)rand.NextDouble() * 0.3f - 1f, true, position);

					// Two short full-screen flashes, pink then black, centered on the camera's
					// vertical offset.
					Particle p = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 128, 30), Color.TransparentBlack, 0, 10, 3);
					p.FullScreenParticle();
					p.isHitEffect = true;
					p = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 30), Color.TransparentBlack, 0, 8, 3);
					p.FullScreenParticle();
					p.isHitEffect = true;

					if (player != null && player.airpercent == 0 && player is Boki)
                    {
                        Sound.Play("explode2", 1f, (float)rand.NextDouble(), true, position);
						Sound.Play("scythe", 1f, (float)rand.NextDouble(), true, position);
						for (int i = 0; i < 3; i++)
						{
							new Particle(position, Vector2.Zero, 11, 0, 15, Color.Black, new Color(255, 0, 0, 0), RandUnit() * 3, 10, 4);
						}
						FreezeForFrames(3);
					}
					else
					{
						// rand.Next(1, 3) gives a hit-stop of 1 or 2 frames, while the empowered
						// branch above always freezes for 3.
						FreezeForFrames(rand.Next(1, 3));
					}
					ShakeScreen(10, 10);

					// Starting from travel direction plus 45 degrees and adding 90 degrees before
					// each particle places the four streaks on the diagonals.
					float collisionangle = AngleTo(positionabsolutelastframe, positionabsolute);
					collisionangle += (float)Math.PI / 4;
					for(int i = 0; i < 4; i++)
                    {
						collisionangle += (float)Math.PI / 2;
						new Particle(position, Vector2.Zero, 12, 13, 13, new Color(255, 0, 0), new Color(255, 0, 128), RandUnit(), 30, new Vector2(1, .03f), new Vector2(1, 0), collisionangle, 4).isHitEffect = true;
						if (player != null && player.airpercent == 0 && player is Boki)
						{
							new Particle(position, Vector2.Zero, 12, 13, 13, new Color(255, 255, 255), new Color(0, 128, 255), RandUnit(), 30, new Vector2(1, .03f), new Vector2(1, 0), collisionangle + RandUnit() * 0.1f, 7).isHitEffect = true;
                        }
					}
				}
			}
		}

		/// <summary>
		/// A claw swipe sampled along an elliptical arc. It keeps its own particle lists, which it
		/// updates and draws itself, and percent tracks progress through the sweep.
		/// </summary>
		public class AccursedClaw : PlayerShot
		{

			/// <summary>
			/// p holds the arc's bright particles and p2 their dark shadow copies. The shot deletes
			/// once both are empty.
			/// </summary>
			List<Particle> p = new List<Particle>();
			List<Particle> p2 = new List<Particle>(); //Shadows
			float percent;
			/// <summary>
			/// Distance from position to the arc.
			/// </summary>
			float range = 200;
			public Enemy e;
			bool isGuideline;
			Vector2 lastClawPos = Vector2.Zero;
			bool lastClawPosSet;
			public bool hurtenemies = true;

			/// <summary>
			/// Enemy claws start as a guideline: a thin warning arc that does no harm before the
			/// real swipe.
			/// </summary>
			public AccursedClaw(Enemy enemy, Vector2 Position, float Angle)
			{
				isGuideline = true;
				e = enemy;
				ownedbyenemy = true;
				position = Position;
				angle = Angle;
				position += AngleToVector(angle) * 100;

				framesuntilshot = -1;

				Init();
			}

			public AccursedClaw()
			{
				shottype = 21;
				originalshottypes = new int[] { 21 };
			}

			public override void SetShotDelay()
			{ }

			public override void Init()
			{
				if (e == null)
				{
					base.Init();
				}
				damage = 80;
				knockback = 4.5f;
				if (e == null)
				{
					// The player's claw is centered 200 units ahead along the aim, so the arc
					// surrounds a point in front of the player.
					position += AngleToVector(angle) * range;
				}
				else
				{
					damage /= 2;
				}

				float rangle = RandAngle();
				position2 = position;

				time = 0;

				piercedefense = true;
				piercebarriers = true;
				ShakeScreen(20, 10);

				timeslowimmune = true;

				// Boki is thrown away from the claw center with an upward tilt of 0.2 before
				// renormalizing. xspeed is multiplied by player.direction and 10, yspeed by 20,
				// and a fast horizontal launch (over 6) keeps 0.9 momentum.
				if (e == null && player is Boki)
				{
					Vector2 launchdirection = player.positioncenter() - position;
					launchdirection.Normalize();
					launchdirection.Y -= 0.2f;
					launchdirection.Normalize();
					player.xspeed = launchdirection.X * player.direction * 10;
					player.yspeed = launchdirection.Y * 20;

					if (Math.Abs(player.xspeed) > 6)
						player.xmomentum = 0.9f;
					player.xmomentumdamage = false;

					player.forcefulljump = true;
					player.onground = false;
					// Puts Boki into an 18-frame stun of type 1 while playing the slide animation.
					player.stunframes = 18;
					player.stunpar = 0;
					player.stuntype = 1;
					player.SetPlayerAnim(55); //slide
				}
				if (e == null && player is Savant)
				{
					SetCooldown(40);
				}

				if (e == null)
				{
					Sound.Play("demonslash", 1f, 0, true, position);
					Sound.Play("demonslash", 1f, 1, true, position);
					Sound.Play("explode2", 1f, -1, true, position);
					for (int i = 0; i < 4; i++)
					{
						Particle particle = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 90), Color.TransparentBlack, 0, 10 * i + 10, 5);
						particle.FullScreenParticle();
					}
					Particle particle2 = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 150), Color.TransparentBlack, 0, 8, 4);
					particle2.FullScreenParticle();
				}
				else
				{
					// An enemy claw plays only one slash here; the full sounds and flashes come
					// when the guideline ends in Update.
					Sound.Play("demonslash", 1f, 1, true, position);
				}
			}

			public override void Update()
			{
				// Runs three sub-steps per frame, so percent moves 0.1 per frame and one sweep
				// from 0 to 1 takes 10 frames.
				for (int i = 0; i < 3; i++)
				{
					if (percent < 1)
					{
						//Direction
						float p1percent = percent * 0.8f + 0.1f;
						Vector2 clawDir = AngleToVector(p1percent * (float)Math.PI * 2 + (float)Math.PI);
						clawDir.X *= 0.75f;
						clawDir = RotateVectorAroundPoint(clawDir, Vector2.Zero, angle);
						// Arc thickness peaks at 1 at the middle of the sweep (percent 0.5) and
						// falls to 0 at both ends.
						float size = 1 - Math.Abs(0.5f - percent) * 2;

						int p3x = 80;

						if (!isGuideline)
						{
							p.Add(new Particle(position + clawDir * range, Vector2.Zero, 13, 2, 2, new Color(1f, 0.5f, 0), new Color(1f, 0, 0), 0, p3x, new Vector2(size, 1), new Vector2(0, 1), AngleTo(Vector2.Zero, clawDir), -1));
							p2.Add(new Particle(position + clawDir * range, Vector2.Zero, 13, 2, 2, new Color(0, 0, 0), new Color(0, 0, 0), 0, p3x, new Vector2(size - 0.1f, 0.9f), new Vector2(-0.1f, 0.9f), AngleTo(Vector2.Zero, clawDir), -1));
						}
						else
						{
							// Guideline particles are thin (size/6) and last 120 ticks, longer
							// than the 80 ticks of the real arc.
							p.Add(new Particle(position + clawDir * range, Vector2.Zero, 13, 2, 2, new Color(1f, 0, 0), new Color(1f, 1f, 1f), 0, 120, new Vector2(size / 6, 1), new Vector2(size / 12, 1), AngleTo(Vector2.Zero, clawDir), -1));
						}

						if (!isGuideline)
						{
							for (int j = -1; j <= 1; j += 2)
							{
								new Particle(position + clawDir * range, RotateVectorAroundPoint(clawDir, Vector2.Zero, (float)Math.PI / 2 * j) * 20, 5, 1, 1, Color.Black, Color.Red, 0, 16, Vector2.One * size, new Vector2(0, size), AngleTo(Vector2.Zero, clawDir), 5);
							}

							//Collision
							if (hurtenemies)
							{
								collisioninfo.Add("slice:1");
								// Hit radius follows arc thickness, so the ends of the sweep
								// barely hit. Knockback points outward along clawDir.
								if (CollisionRadiusEnemy(position + clawDir * range, (int)(60 * size), damage, shotid, originalshottypes, piercedefense, knockback, clawDir, 1, true, e, e != null ? typeof(Ulsev) : null) == DamageRet.HitFull)
								{
									CollisionEnemy();
								}
							}
							if (e != null)
							{
								collisioninfo.Add("shadow:1");
								collisioninfo.Add("slice:1");
								// Enemy claws hit the player with 20 damage, and a return value of
								// 2 triggers the hit response.
								if (CollisionRadiusPlayer(position + clawDir * range, (int)(60 * size), 20, false, 2, e) == 2)
								{
									CollisionEnemy();
								}
							}
							// A small probe at radius 20×size runs first; only if it removes
							// terrain is a wider 50×size circle cleared.
							if (e == null && DestroyTerrainCircle(position + clawDir * range, (int)(20 * size), 0, 0) > 0)
							{
								//destroy terrain
								DestroyTerrainCircle(position + clawDir * range, (int)(50 * size), (int)(30 * size), 2);
							}

							// Lightning bolts join the previous sample to the current one. Each
							// bolt's control offsets come from a triangle wave, and the two bolts
							// are a quarter period out of phase.
							if (lastClawPosSet)
							{
								for (int j = 0; j < 2; j++)
								{
									Vector2 offset = clawDir * (TriangleWaveSin((percent * 12 + j * (float)Math.PI / 2) * (float)Math.PI / 2) * 40);
									Vector2 offsetOld = lastClawPos * (TriangleWaveSin(((percent - 0.025f) * 12 + j * (float)Math.PI / 2) * (float)Math.PI / 2) * 40);

									ParticleSp p5 = new ParticleSp(ParticleSpType.Lightning);
									p5.position = position + clawDir * range;
									p5.position2 = position + lastClawPos * range;
									p5.speed = offset / 20;
									p5.speed2 = offsetOld / 20;
									p5.laserwidth = size * 3;
									if (j == 0)
										p5.colortarget = new Color(0, 1f, 1f);
									else
										p5.colortarget = new Color(0, 0.5f, 1f);
									p5.deletetime = 20;
								}
							}
							// Stores the direction rather than a position; it is multiplied by
							// range when used.
							lastClawPos = clawDir;
							lastClawPosSet = true;
							
						}
					}

					// percent keeps rising after 1. Past that point no new arc is emitted, but the
					// particles keep aging.
					percent += 1f / 30;

					// Particles are updated in every sub-step, so they age three ticks per frame.
					// Each sub-step adds a third of cameramove, which sums to one full camera
					// shift per frame. The loop runs backwards so RemoveAt does not skip entries.
					for (int i2 = p.Count - 1; i2 >= 0; i2--)
					{
						Particle p5 = p[i2];
						p5.Update();
						p5.position.X += cameramove / 3f;
						if (p5.delete)
							p.RemoveAt(i2);
					}
					for (int i2 = p2.Count - 1; i2 >= 0; i2--)
					{
						Particle p5 = p2[i2];
						p5.Update();
						p5.position.X += cameramove / 3f;
						if (p5.delete)
							p2.RemoveAt(i2);
					}
					// Guideline claws are never deleted here. A real claw deletes only after every
					// arc and shadow particle, including any leftover guideline ones, has expired.
					if (p.Count() == 0 && p2.Count() == 0 && !isGuideline)
						delete = true;

					//End guideline
					if (isGuideline && percent > 3)
					{
						Sound.Play("demonslash", 1f, 0, true, position);
						Sound.Play("demonslash", 1f, 1, true, position);
						Sound.Play("explode2", 1f, -1, true, position);
						percent = 0;
						isGuideline = false;
						for (int i2 = 0; i2 < 4; i2++)
						{
							Particle particle = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 90), Color.TransparentBlack, 0, 10 * i2 + 10, 5);
							particle.FullScreenParticle();
						}
						Particle particle2 = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 150), Color.TransparentBlack, 0, 8, 4);
						particle2.FullScreenParticle();
					}
				}

			}

			/// <summary>
			/// Heavier hit feedback than the fire shot: a big white explosion, layered red and
			/// black flashes, strong shake and a 4-frame freeze.
			/// </summary>
			public override void Collision(bool isenemy)
			{
				if (isenemy)
				{
					Sound.Play("shing", 0.5f, (float)rand.NextDouble() * 0.3f - 1f, true, position);
					Sound.Play("shing", 0.7f, -0.5f, true, position);
					ShakeScreen(50, 30);
					Sound.Play("explode2", 0.7f, -1, true, position);
					Sound.Play("explode2", 0.7f, 1, true, position);

					BigExplosion(position, 10, 0.5f, 0.3f, Color.White);

					Sound.Play("shing", 0.8f, -1, true, position);

					Particle p4 = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 50), Color.TransparentBlack, 0, 10, 3);
					p4.FullScreenParticle();
					p4 = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 50), Color.TransparentBlack, 0, 8, 4);
					p4.FullScreenParticle();
					FreezeForFrames(4);
				}
			}

			/// <summary>
			/// Draws both owned lists in one alpha-blended batch with the camera transform. The
			/// shadow list is drawn after the bright list.
			/// </summary>
			public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameramatrix, Effect effect3d)
			{
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				DrawParticles(spriteBatch, p, false);
				DrawParticles(spriteBatch, p2, false);
				spriteBatch.End();
			}
		}

		public partial class ProfaneEdict : PlayerShot
		{
			public Enemy e;
			public float percent;

			List<Particle> p = new List<Particle>();
			List<Particle> p2 = new List<Particle>(); //Shadows
			public PlayerShot parentshot;
			/// <summary>
			/// Damage 130, halved for enemies. A Boki player's shot starts at the player's center.
			/// </summary>
			public Vector2 enemyoffset;
			public bool hurtenemies = true;
			public ProfaneEdict(Enemy enemy, Vector2 Position, float Angle)
			{
				e = enemy;
				ownedbyenemy = true;
				position = Position;
				angle = Angle;
				
				framesuntilshot = -1;
				
				Init();
			}

			public ProfaneEdict()
			{
				// The player variant sets only the original type id 22 here.
				originalshottypes = new int[] { 22 };
			}

			public override void SetShotDelay()
			{ }

			public override void Init()
			{
				if(e == null)
				{
					base.Init();
				}

				graphic2 = new Rectangle(384, 256, 128, 128);

				bluractive = true;

				damage = 130;
				knockback = 4.5f;
				if (e == null)
				{
					if (player is Boki)
						position = player.positioncenter();
				}
				else
				{
					damage /= 2;
				}

				float rangle = RandAngle();
				position2 = position;

				time = 0;

				piercedefense = true;
				piercebarriers = true;

				timeslowimmune = true;

				if(e == null && player is Boki)
                {
					// Boki is held in the crouch startup animation for 10 ticks.
					player.SetPlayerAnim(45); //crouch startup
					player.resetanimtimer = 10;
				}

				// Four black flashes with staggered lifetimes of 20, 40, 60 and 80 stack into a
				// fade-out darkening, over which a 30-tick red tint is added.
				for (int i = 0; i < 4; i++)
				{
					Particle particle = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 90), Color.TransparentBlack, 0, 20 * i + 20, 5);
					particle.FullScreenParticle();
				}
				Particle particle2 = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 40), Color.TransparentBlack, 0, 30, 4);
				particle2.FullScreenParticle();
			}

		}
	}
}
