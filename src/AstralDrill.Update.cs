/*
 * Runs one frame of a drill shot that is held in front of a window. While the drill is active it
 * stops the player from starting the same drill again. It spawns trail particles and runs the
 * behaviour of its DrillType: a tornado column, a water spray, magma, lightning or a crystal
 * clamp. Power is compared with the previous frame through lastpower and lastpowerflat, so a drop
 * in GetPowerFlat() acts as the release and can trigger a finishing shockwave ball or fire beam.
 * The window's delete, drilldirection, drillpercent and stopmoving fields are shared state. When
 * the shot's time runs out it waits for its own particles to age away and then deletes itself.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class AstralDrill : PlayerShot
		{
			public override void Update()
			{
				// Unit vector of the drill's angle. It is reused below for placement, the release
				// beam and the collision offset.
				Vector2 a = AngleToVector(angle);
				// The shot follows a live window and sits 70 units out along the drill direction.
				// Once the window is deleted, the shot stays where it last was.
				if (window != null && !window.delete)
				{
					position = window.position + a * 70;
				}
				// The drill slot stays disabled only during the active span of Delay * cycles
				// frames. It is refreshed to 5 each frame, so it lapses a few frames after the
				// span ends. An FD drill blocks the slot only while its window drills in the
				// negative direction.
				if (frame < Delay * cycles && (d != DrillType.FD || window.drilldirection < 0))
				{
					if (player != null)
					{
						player.astraldisableframe[(int)d] = 5;
					}
				}
				// The very first shot runs this body 15 times on frame 0. Because frame stays 0
				// inside the loop, each pass passes the frame % 4 test, which pre-fills the trail
				// with staggered particles. Every other case runs it once.
				for (int k = 0; k < (shotnum == 1 && frame == 0 ? 15 : 1); k++)
				{
					//particles
					for (int i = particles.Count() - 1; i >= 0; i--)
					{
						// The particle type is copied out, changed and written back because the
						// element is replaced by index. Each pass adds 1/30, so a particle lives
						// 30 passes before it is removed.
						DrillParticle aged = particles[i];
						aged.time = aged.time + (1f / 30);
						particles[i] = aged;
						if (particles[i].time >= 1)
						{
							particles.RemoveAt(i);
						}
					}
					// Trail particles are added every 4th frame for one cycle past the active
					// span. Aging above still runs after spawning stops.
					if (frame % 4 == 0 && frame < Delay * (cycles + 1))
					{
						DrillParticle particle = new DrillParticle
						{
							time = 0f,
							offset = (float)rand.NextDouble() * 16,
						};
						// The base colour is chosen by drill type. F also changes colour for the
						// Arikan fight at 1 hitpoint, and for the ArikanD cutscene while the
						// player has no control.
						float mixPercent = 0.3f;
						if (d == DrillType.D)
						{
							particle.color = new Color(0, 255, 0);
						}
						else if (d == DrillType.FU)
						{
							particle.color = Color.Aqua;
						}
						else if (d == DrillType.F)
						{
							if (arikan != null && arikan.hitpoints == 1)
							{
								particle.color = new Color(255, 128, 0);
							}
							else if (player != null && !player.control && CutsceneMaster is ArikanD)
							{
								particle.color = new Color(128, 255, 0);
							}
							else
							{
								particle.color = new Color(255, 0, 255);
							}
						}
						else if (d == DrillType.FD)
						{
							particle.color = Color.Orange;
						}
						else
						{
							particle.color = Color.Red;
						}
						// The colour is pulled 30% toward gray, then each channel is moved by
						// RandUnit scaled by the same 30%.
						particle.color = Color.Lerp(particle.color, Color.Gray, mixPercent);
						particle.color = new Color(particle.color.R / 255f + RandUnit() * mixPercent, particle.color.G / 255f + RandUnit() * mixPercent, particle.color.B / 255f + RandUnit() * mixPercent);
						particles.Add(particle);
						ParticleSp property = new ParticleSp(ParticleSpType.PlasmaWind);
						float mult = (float)rand.NextDouble();
						// mult moves the point from +100 to -100 along the drill axis. The
						// sideways spread shrinks toward the near end: mult 0.5 gives x = 0 and y
						// within RandUnit * 50. The point is then rotated by angle around the
						// shot.
						property.position = new Vector2(100 - mult * 200, RandUnit() * mult * 100);
						property.position = position + RotateVectorAroundPoint(property.position, Vector2.Zero, angle);
						
						mult = (float)rand.NextDouble();
						property.position2 = new Vector2(100 - mult * 200, RandUnit() * mult * 100);
						property.position2 = position + RotateVectorAroundPoint(property.position2, Vector2.Zero, angle);
						
						property.speed = a * -5;
						property.deletetime = 1;
						property.laserwidth *= 2;
						if (rand.Next(0, 5) > 0)
						{
							property.layer = 0;
						}
						// The target colour is the channel-wise inverse of the particle colour.
						// For example, R 200 becomes 1 - 200/255.
						property.colortarget = new Color(1 - particle.color.R / 255f, 1 - particle.color.G / 255f, 1 - particle.color.B / 255f);
					}
					//drills
					if (frame < Delay * cycles && GetPower() > 0)
					{
						if (d == DrillType.D)
						{
							// D drills move the window in the negative direction. Its sounds are
							// chosen by powerlevel and play every 8 frames.
							window.drilldirection = -1;
							if (frame % 8 == 0 && powerlevel != 1)
							{
								Sound.Play("plasmatornado", 0.5f + GetPower() * 0.5f, RandUnit() * 0.2f - 0.8f, true, position);
							}
							if (frame % 8 == 0 && powerlevel > 0)
							{
								Sound.Play("lightsaber", 0.5f + GetPower() * 0.5f, RandUnit() * 0.2f, true, position);
							}
							// The hit column spans from 50 above the shot to 150 * power below it.
							// p0.Y is clamped so it is never greater than cameray - 50.
							Vector2 p1 = position + new Vector2(0, 150 * GetPower());
							Vector2 p0 = position + new Vector2(0, -50);
							if (p0.Y > cameray - 50)
							{
								p0.Y = cameray - 50;
							}
							
							// The width is capped at power 0.7. At power 0.5, r0 = 100 and r = 80,
							// so the hit box is 160 wide while the effects spread over ±100.
							int r0 = (int)(200 * Math.Min(GetPower(), 0.7f));
							int r = r0 - 20;
							// Without arikan the column damages enemies. With arikan it is an
							// enemy attack and hits the player instead.
							if (arikan == null)
							{
								CollisionAABBEnemy(new Rectangle((int)position.X - r, (int)p0.Y, r * 2, (int)(p1.Y - p0.Y)), (int)(6 * GetPower()), shotid, originalshottypes, piercedefense, 0.3f, false, 0.5f, new Vector2(0, -1));
							}
							else
							{
								CollisionAABBPlayer(new Rectangle((int)position.X - r, (int)p0.Y, r * 2, (int)(p1.Y - p0.Y)), 0.1f, arikan);
							}
							Color c;
							if (powerlevel == 0)
							{
								c = new Color(0, 255, 0);
							}
							else if (powerlevel == 1)
							{
								c = new Color(255, 200, 255);
							}
							else
							{
								c = new Color(255, 100, 100);
							}
							if (powerlevel > 0)
							{
								// From powerlevel 1 up, two streak pairs run from the top of the
								// column down to p1 over 30 frames. Each pair is a coloured
								// particle plus a black one at 0.8 of its size.
								Vector2 p = new Vector2(position.X + RandUnit() * r0, p0.Y);
								for (int i = 2 - 1; i >= 0; i--)
								{
									new Particle(p, new Vector2(0, (p1.Y - p.Y) / 30), 13, powerlevel, 0, c, c, 0, 30, 4);
									new Particle(p, new Vector2(0, (p1.Y - p.Y) / 30), 13, 0.8f * powerlevel, 0, Color.Black, Color.Black, 0, 25, 4);
								}
							}
							else
							{
								for (int i = 3 - 1; i >= 0; i--)
								{
									int dir = rand.Next(0, 2) * 2 - 1;
									// At powerlevel 0, sparks start at a random side edge (dir is
									// ±1) and move inward at r0/10 per frame.
									new Particle(new Vector2(position.X + dir * r0, rand.Next((int)p0.Y, (int)p1.Y)), new Vector2(-r0 * dir / 10f, 0), 5, 0.5f, 0, c, Color.White, 0, 10, new Vector2(0, 1), new Vector2(1, 0), 0);
								}
							}
							if (powerlevel != 1)
							{
								for (int i = 6 - 1; i >= 0; i--)
								{
									if (powerlevel == 0)
									{
										c = new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble());
									}
									else if (powerlevel == 1)
									{
										c = new Color(1, (float)rand.NextDouble(), 1);
									}
									else
									{
										c = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
									}
									new ParticleTornado(new Vector2(position.X, rand.Next((int)p0.Y, (int)p1.Y)), (float)Math.PI / 2, 30, ((float)r0 / 60), c);
								}
							}
							// dir alternates every 4 frames: frames 0–3 give -1 and frames 4–7
							// give +1. It is set to 0 before position2, so the wind streak runs
							// from a side edge to the centre line.
							if (powerlevel >= 1 && frame % 2 == 0)
							{
								int dir = (frame / 4) % 2 * 2 - 1;
								ParticleSp particle = new ParticleSp(ParticleSpType.Wind);
								particle.wrap = false;
								particle.position = new Vector2(position.X + dir * r0, rand.Next((int)p0.Y, (int)p1.Y));
								dir = 0;
								particle.position2 = new Vector2(position.X + dir * r0, rand.Next((int)p0.Y, (int)p1.Y));
								particle.deletetime = 1;
								particle.speed = new Vector2(0, -4 * (float)rand.NextDouble());
								particle.speed2 = new Vector2(0, -4 * (float)rand.NextDouble());
								particle.laserwidth *= 4;
								particle.colortarget = new Color(128, 255, 0);
							}
							if (frame == 4)
							{
								// && binds tighter than ||. A meteor drops on frame 4 when
								// powerlevel > 0 and shotnum is a multiple of 3, or when
								// powerlevel > 1 and shotnum is even. Its size is scaled down,
								// less at powerlevel 2.
								if (powerlevel > 0 && shotnum % 3 == 0 || powerlevel > 1 && shotnum % 2 == 0)
								{
									KrijylMeteor meteorshot = new KrijylMeteor(meteor, p0, new Vector2(RandUnit() * 0.5f, 1 + (float)rand.NextDouble()) * 4, Vector2.Zero, true, arikan);
									meteorshot.isPlayerControlled = player != null;
									if(powerlevel == 2)
									{
										meteorshot.size *= 0.7f;
									}
									else
									{
										meteorshot.size *= 0.3f;
									}
								}
							}
						}
						if (d == DrillType.FU)
						{
							// FU drives the window positively and caps drillpercent at 1.
							window.drilldirection = 1;
							if (window.drillpercent > 1)
							{
								window.drillpercent = 1;
							}
							if (frame % 2 == 1)
							{
								// At power 1 and powerlevel 1, speed is 5 and time is 90, then
								// randomised to 45–89. The water is given twice that lifetime.
								float speed = GetPower() * (3 + powerlevel * 2);
								int time = (int)(GetPower() * 50 + 40);
								time = rand.Next(time / 2, time);
								// The spray direction turns 0.3 rad per total frame. It is wrapped
								// through totalframes % 6550 before the multiply.
								Vector2 q = AngleToVector((int)(totalframes % 6550) * 0.3f);
								float mix = 0.3f;
								// Thirty percent of the window's movement this frame is added to
								// the water, except when arikan owns the shot.
								if (arikan != null)
								{
									mix = 0;
								}
								AstralWater w = new AstralWater(position + q * 40, q * speed / 2 + (window.positionabsolute - window.positionabsolutelastframe) * mix, new Vector2(0, 0.2f) / 2, powerlevel, time * 2, arikan);
								w.isPlayerControlled = player != null;
								w.shottypes = originalshottypes;
								Sound.Play("shot0", GetPower() * 1.5f, -0.2f - (float)rand.NextDouble() * 0.4f, true, position);
								Sound.Play("shot2", GetPower() * 1.5f, (float)rand.NextDouble() * 0.4f, true, position);
								if (powerlevel > 0)
								{
									Sound.Play("shot0", GetPower() * 1.5f, 0.5f + (float)rand.NextDouble() * 0.4f, true, position);
								}
							}
							if (frame % 9 == 0 && powerlevel > 1)
							{
								Sound.Play("lightning", 1f, (float)rand.NextDouble() * 0.5f + 0.5f, true, position);
							}
							// Above powerlevel 1, a flash particle and a 400-unit bolt in a random
							// direction are made every 6 frames. The bolt carries this shot's id.
							if (frame % 6 == 0 && powerlevel > 1)
							{
								Sound.Play("zap", 1f, (float)rand.NextDouble() * 0.5f + 0.5f, true, position);
								Vector2 p = position + new Vector2(RandUnit() * 30f, RandUnit() * 30f);
								new Particle(p, Vector2.Zero, 0, 1.7f, 0.7f, Color.White, Color.TransparentWhite, RandUnit() * 2f, 30).rect = new Rectangle(0, 512, 128, 128);
								KrijylBolt bolt = new KrijylBolt(position, position + AngleToVector(RandAngle()) * 400, brickheight, true, true, false, arikan);
								bolt.shotid = shotid;
								bolt.isPlayerControlled = player != null;
							}
						}
						// This second D block runs after the column block above, so a D drill also
						// sprays magma and burns within a radius of 100 * power.
						if (d == DrillType.D)
						{
							// With arikan present, sound timing follows shotnum instead of frame.
							int cr = frame;
							if (arikan != null)
							{
								cr = shotnum;
							}
							if (cr % 12 == 0)
							{
								Sound.Play("flame", GetPower(), GetPower() * 2 - 1, true, position);
							}
							if (cr % 4 == 0)
							{
								Sound.Play("maraca", GetPower(), GetPower() * 2 - 1, true, position);
							}
							MagmaBall(GetPower(), powerlevel, position);
							collisioninfo.Add("burn:300");
							if (arikan == null)
							{
								CollisionRadiusEnemy(position, (int)(100 * GetPower()), damage, shotid, originalshottypes, piercedefense, 2, Vector2.Zero, hitintensity, hitdistort);
							}
							else
							{
								CollisionRadiusPlayer(position, (int)(100 * GetPower()), 10 + powerlevel * 5, arikan);
							}
						}
						if (d == DrillType.F)
						{
							// The lightning effect is skipped during the ArikanD cutscene.
							if (!(CutsceneMaster is ArikanD))
							{
								window.drilldirection = -1;
								for (int j = 0; j < 1; j++)
								{
									// At power 1, time is 20 and the start point is 200 units out.
									// speed2 brings position2 back to the centre in time frames.
									// The acceleration, starting from zero speed, moves position
									// by -speed over the same frames, so both ends converge
									// together.
									int time = (int)(30 - GetPower() * 10);
									Vector2 speed = AngleToVector(RandAngle()) * (GetPower() * 150 + 50);
									ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
									p.position = position + speed + AngleToVector(RandAngle()) * 20;
									p.position2 = p.position;
									p.speed2 = speed / -time;
									p.speed = new Vector2(0, 0);
									p.acceleration = -speed / (0.5f * time * time);
									p.deletetime = time;
									p.deletespeed = 1;
									p.wrap = false;
									p.laserwidth *= 1 + GetPower() * 6;
									p.customlasercolor = true;
									if (powerlevel == 0)
									{
										p.colortarget = new Color(0, 255, 0);
									}
									else if(powerlevel == 1)
									{
										p.colortarget = new Color(180, 0, 255);
									}
									else if(powerlevel == 1)
									{
										p.colortarget = new Color(0, 0, 0);
									}
								}
							}
						}
					}
				}
				// FD holds drillpercent at most 0.7 on every frame, even after the active span.
				if (d == DrillType.FD)
				{
					if (window.drillpercent > 0.7f)
					{
						window.drillpercent = 0.7f;
					}
				}
				//shockwave
				if (lastpower > 0.4f && d == DrillType.D && GetPowerFlat() < lastpowerflat && !window.delete)
				{
					Sound.Play("flame", lastpower, -1, true, position);
					Sound.Play("demonblast", lastpower, 0, true, position);
					Sound.Play("explode2", lastpower, -1, true, position);
					if (powerlevel > 0)
					{
						Sound.Play("beastrumble", lastpower, 0, true, position);
						Sound.Play("nuke4", lastpower, 0, true, position);
						Sound.Play("nuke4", lastpower, 1, true, position);
					}
					window.delete = true;
					Vector2 aim;
					if (player != null)
					{
						// The aim starts forward-up in the player's facing direction and is
						// refined toward an enemy. Shots with no player aim at Main.player. The
						// vector is then normalised to speed 5.
						aim = new Vector2((player.direction * 2), -1);
						aim = AimRemoteAtEnemy(position, new Vector2[] { aim }, 600, 1, true)[0];
					}
					else
					{
						aim = Main.player.positioncenter() - position;
					}
					aim.Normalize();
					AstralMagmaBall ball = new AstralMagmaBall(position, aim * 5, lastpower, powerlevel, arikan);
					ball.isPlayerControlled = player != null;
					ball.shottypes = originalshottypes;
					if (player != null)
					{
						// Stored drill power is cleared and rapid fire is blocked for the player
						// after the shockwave.
						player.astraldrillpower[(int)d] = 0;
						player.norapidfire = true;
					}
				}
				// On FD release, crystals that share this shot's player and owner stop growing,
				// and the window may move again.
				if (d == DrillType.FD && GetPowerFlat() < lastpowerflat)
				{
					for (int i = 0; i < enemyshots.Count(); i++)
					{
						if (enemyshots[i] is AstralCrystal && (enemyshots[i] as AstralCrystal).player == player && (enemyshots[i] as AstralCrystal).owner == arikan)
						{
							(enemyshots[i] as AstralCrystal).stopgrowing = true;
						}
					}
					window.stopmoving = false;
				}
				// FD crystals with the same player and owner are raised to this drill's
				// powerlevel. Crystals with a higher level are left unchanged.
				if (d == DrillType.FD && powerlevel > 0)
				{
					for (int i = 0; i < enemyshots.Count(); i++)
					{
						if (enemyshots[i] is AstralCrystal && (enemyshots[i] as AstralCrystal).player == player && (enemyshots[i] as AstralCrystal).owner == arikan && (enemyshots[i] as AstralCrystal).powerlevel < powerlevel)
						{
							(enemyshots[i] as AstralCrystal).powerlevel = powerlevel;
						}
					}
				}
				//Fire beam
				if (d == DrillType.F && GetPowerFlat() < lastpowerflat && lastpower > 0.4f && !window.delete)
				{
					// The beam fires only when no player is attached or the player has control.
					if (player == null || player.control)
					{
						Sound.Play("konthetlaser", lastpower, 1, true, position);
						Sound.Play("harshlaser", lastpower, -1, true, position);
						if (player != null)
						{
							player.norapidfire = true;
						}
						window.delete = true;
						ShakeScreen(10, 5);
						if (powerlevel > 1)
						{
							new Particle(position, Vector2.Zero, 1, 30f, 30f, GetDistortionColor(MathHelper.ToRadians((float)(-90 + direction * 90)), 1f), Color.Black, 10f, 50, 7);
							InvertExplosion(0.7f, 15);
							Sound.Play("explode2", lastpower, 0, true, position);
							Sound.Play("explode", lastpower, -1, true, position);
							Sound.Play("konthetlaser", lastpower, 0, true, position);
							int newid = NewShotID();
							// Above powerlevel 1, five power shots fan out with i from -2 to 2.
							// The centre shot has the fastest backward speed (8) and the outer
							// ones slow to 6. All of them share one new shot id.
							for (int i = -2; i <= 2; i++)
							{
								AstralPowershot shot = new AstralPowershot(position, new Vector2(direction * -(8 - Math.Abs(i)), i * 1.5f), new Vector2(0.2f * direction, 0), powerlevel, 120, arikan);
								shot.shottypes = originalshottypes;
								shot.shotid = newid;
								shot.isPlayerControlled = player != null;
							}
						}
						else if (powerlevel > 0)
						{
							InvertExplosion(0.7f, 10);
							Sound.Play("explode2", lastpower, 0, true, position);
							Sound.Play("explode", lastpower, -1, true, position);
							Sound.Play("flame", lastpower, 1 - lastpower, true, position);
							Sound.Play("konthetlaser", lastpower, 0.5f, true, position);
						}
						// The beam starts 20 behind the shot. pos2 advances up to 20 steps of 10
						// to reach the screen, then keeps stepping until it leaves it, so the beam
						// ends just off screen.
						Vector2 pos1 = position - a * 20;
						Vector2 pos2 = pos1;
						for (int i = 0; i < 20 && !OnScreen(pos2); i++)
						{
							pos2 += a * 10;
						}	
						for (; OnScreen(pos2); pos2 += a * 10)
						{
						}
						if (powerlevel > 1)
						{
							BigExplosion(pos2, 30, 0.05f, 1, new Color(255, 255, 0));
						}
						else if (powerlevel > 0)
						{
							BigExplosion(pos2, 30, 0.05f, 1, new Color(255, 0, 0));
						}
						// The beam is drawn every 5 units. Because d only takes multiples of 5, d
						// % 10 is exact and the beam hits every 10 units.
						float dist = Distance(pos1, pos2);
						for (int i = 0; i < 60f * lastpower; i++)
						{
							Vector2 speed = AngleToVector(RandAngle()) * lastpower * (float)rand.NextDouble() * 30;
							new Particle(pos1, speed, 2, 10, 0, Color.White, new Color(255, 0, 255), RandUnit() * 5, rand.Next(10, 30)).isHitEffect = true;
						}
						Vector2 f = AngleToVector(angle + (float)Math.PI / 2);
						bool b2 = false;
						// Every hit point shares one new id.
						int collisionid = NewShotID();
						for (float d = 0; d < dist; d += 5)
						{
							Vector2 pos = pos1 + a * d;
							Vector2 speed = f * RandUnit() * 12 * lastpower - a * 5 * lastpower;
							if (d % 10 == 0)
							{
								collisioninfo.Add("slice:1");
								if (arikan == null)
								{
									// At lastpower 1 and powerlevel 2, each hit has radius 130 and
									// damage 100. b2 records whether any hit was full.
									b2 |= CollisionRadiusEnemy(pos, (int)(70 * lastpower + powerlevel * 30), (int)((40 + powerlevel * 30) * lastpower), collisionid, originalshottypes, piercedefense, 2, new Vector2(direction, 0), hitintensity, hitdistort) == DamageRet.HitFull;
								}
								else
								{
									b2 |= CollisionRadiusPlayer(pos, (int)(70 * lastpower + powerlevel * 10), 10 + powerlevel * 5, arikan) == 2;
								}
							}
							if (powerlevel == 0)
							{
								new Particle(pos, speed, 5, 1, 1, Color.White, new Color(128, 0, 255), 0, rand.Next(20, 30), new Vector2(0.5f, 1), new Vector2(1, 0), AngleTo(Vector2.Zero, speed)).isHitEffect = true;

								if (d % 10 == 0)
								{
									new Particle(pos, Vector2.Zero, 2, lastpower * 8, 0, Color.White, new Color(128, 0, 255), RandUnit() * 5, rand.Next(50, 80));
								}
							}
							else
							{
								new Particle(pos, speed, 4, 2, 2, Color.White, powerlevel == 1 ? new Color(128, 255, 0) : new Color(255, 0, 0), 0, rand.Next(20, 30), new Vector2(0.5f, 1), new Vector2(1, 0), AngleTo(Vector2.Zero, speed)).isHitEffect = true;
								if (d % 10 == 0)
								{
									new Particle(pos, Vector2.Zero, 2, lastpower * 8, 0, Color.White, powerlevel == 1 ? new Color(128, 255, 0) : new Color(255, 0, 0), RandUnit() * 5, rand.Next(30, brickheight));
								}
								// Every 20 units, three layered particles are placed at one spot.
								// The green and magenta roles are swapped at random.
								if (d % 20 == 0)
								{
									Color bcolor;
									Color mcolor;
									if (rand.Next(0, 2) == 0)
									{
										bcolor = new Color(0, 255, 0);
										mcolor = new Color(255, 0, 255);
									}
									else
									{
										mcolor = new Color(0, 255, 0);
										bcolor = new Color(255, 0, 255);
									}
									Vector2 ppos = pos + AngleToVector(RandAngle()) * 10 + new Vector2(0, RandUnit() * lastpower * 50);
									Vector2 pspeed = AngleToVector(RandAngle()) * lastpower * 1;
									float prot = RandUnit() * 5;
									float pang = RandAngle();
									var p = new Particle(ppos, pspeed, 14, 0, 2, bcolor, new Color(255, 255, 128, 0), prot, rand.Next(70, 120), Vector2.One, Vector2.One, pang, 5);
									p = new Particle(ppos, pspeed, 14, 0, 2, Color.White, new Color(255, 0, 0, 0), prot, 20, Vector2.One, Vector2.One, pang, 3);

									p = new Particle(ppos, pspeed, 14, 0, 1.5f, mcolor, Color.Black, prot, rand.Next(70, 120), Vector2.One, Vector2.One, pang, 3);
								}
							}
						}
						// A full hit anywhere on the beam freezes the game for 10 frames and adds
						// heavier shakes and sounds.
						if (b2)
						{
							FreezeForFrames(10);
							ShakeScreen(20, 20);
							Sound.Play("explode2", 1, 1);
							Sound.Play("explode2", 1, 0.5f);
							Sound.Play("explode2", 1, 0);
							if (powerlevel > 1)
							{
								Sound.Play("explode2", 1, -1);
								Sound.Play("nuke4", 1, 1);
							}
							if (powerlevel > 2)
							{
								Sound.Play("nuke4", 1, 0.3f);
							}
						}
					}
				}
				//Arikan
				if (arikan != null && GetPowerFlat() < lastpowerflat)
				{
					window.delete = true;
				}
				// These values must be stored after every release check, so the next frame
				// compares against this one.
				lastpower = GetPower();
				lastpowerflat = GetPowerFlat();
				
				// After Delay * (cycles + 1), the method returns before collision and frame++.
				// frame stops there, particles keep aging in the loop above, and the shot deletes
				// once the list is empty.
				if (frame >= Delay * (cycles + 1))
				{
					if (particles.Count() == 0)
					{
						delete = true;
					}
					return;
				}
				
				//drill collision
				int ofs = 0;
				// Drill contact damage is off during the ArikanD cutscene. The contact point is 20
				// units ahead of the shot.
				if (!(CutsceneMaster is ArikanD))
				{
					if (arikan == null)
					{
						if (damage > 0)
						{
							collisioninfo.Add("slice:1");
							// A full hit on an enemy calls CollisionEnemy.
							if (CollisionRadiusEnemy(position + a * 20, radius, damage, shotid, originalshottypes, piercedefense, ofs, a, hitintensity, hitdistort) == DamageRet.HitFull)
							{
								CollisionEnemy();
							}
						}
					}
					if (arikan != null)
					{
						collisioninfo.Add("slice:1");
						// A full hit on the player flashes and shakes the screen.
						if (CollisionRadiusPlayer(position + a * 20, radius, 15f, arikan) == 2)
						{
							ScreenFlash(0.5f, 10);
							ShakeScreen(20, 5);
						}
					}
				}
				if (frame % 4 == 0 && frame < Delay * cycles)
				{
					Sound.Play("error", 0.75f, (float)rand.NextDouble() * 0.5f + 0.5f);
				}
				frame++;
				// Contact damage ends with the active span, so the damage > 0 check above skips
				// enemy collision afterwards.
				if (frame >= Delay * cycles)
				{
					damage = 0;
				}
				if (sound != null)
				{
					sound.Pitch = GetPitch();
				}
			}
			/// <summary>
			/// Loads the meteor texture into the shared static field on the first call only.
			/// </summary>
			public static new void LoadImage(ContentManager content)
			{
				if (meteor == null)
				{
					meteor = content.Load<Texture2D>("bosses\\krijylmeteor");
				}
			}
			/// <summary>
			/// Gives a phase from 0 to 1 that repeats every 2 * Delay frames. Odd shotnum is offset
			/// by half. With Delay 10 and frame 5, even gives 0.25 and odd gives 0.75.
			/// </summary>
			float Percent()
			{
				if (shotnum % 2 == 0)
				{
					return ((float)frame / Delay / 2) % 1;
				}
				else
				{
					return ((float)frame / Delay / 2 + 0.5f) % 1;
				}
			}
		}
	}
}
