/*
 * Runs one frame of a Gehligrukai enemy, which plays an entry rise when it is a throne, handles
 * its shields, moves it and picks its attacks by enemytype, version and Randomized. Movement is a
 * timed glide: when waittimer runs out, a destination offset (targetpos), a start point (oldpos,
 * stored relative to the camera) and a rate (movespeed) are chosen, and traveltime then counts
 * down from 1 while the position is interpolated. animationnum and animframe form a small state
 * machine; attacks start an animation and some fire on a later frame of it. Each frame ends with
 * base.Update, contact damage, Transform once transformtimer is non-negative, and, for a throne,
 * its aura and ring mesh.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Net.Security;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Gehligrukai : Enemy
		{
			/// <summary>
			/// While a throne is still rising, only the rise branch runs and the method returns
			/// early, so movement, attacks and collision below wait until the rise ends.
			/// </summary>
			public override void Update()
			{
				// Both throne particles are pinned to the enemy each frame with their frame held
				// at 0, and they scale with the aura; throneradius 300 gives 300/28 ≈ 10.7.
				// particlec being deleted triggers a rebuild.
				if (particled != null && particlec != null)
				{
					if (particlec.delete)
					{
						CreateThroneParticles();
					}
					particled.position = position;
					particled.currentframe = 0;
					particled.scale1 = throneradius / 28f;
					particled.scale2 = throneradius / 28f;
					particlec.position = position;
					particlec.currentframe = 0;
					particlec.scale1 = throneradius / 28f;
					particlec.scale2 = throneradius / 28f;
				}
				if (sunparticles != null)
				{
					// Walks backward so that RemoveAt does not skip the item that slides into the
					// freed slot.
					for (int i = sunparticles.Count() - 1; i >= 0; i--)
					{
						if (sunparticles[i].delete)
						{
							sunparticles.RemoveAt(i);
							continue;
						}
						// Sun flares follow only the vertical position; their horizontal placement
						// is left as spawned.
						sunparticles[i].position.Y = position.Y;
					}
				}
				if (throne && throneappeartime < 1)
				{
					noaura = false;
					invisible = false;
					// Keeps the player at 3 or more invincibility frames, without the usual
					// effect, for the whole rise.
					if (player.invincibilityframes < 3)
					{
						player.invincibilityframes = 3;
						player.noinvinceffect = true;
					}
					// A particle is made and animframe advanced on every third frame, with
					// animframe wrapping at 16.
					animtimer++;
					if (animtimer > 2)
					{
						// stretchpercent goes from 0 to 1 over the first half of the rise. It is used to widen
						// the particle's stretch.
						float stretchpercent = MathHelper.Clamp((1f - throneappeartime) * 2, 0, 1);
						Particle particle = new Particle(position, new Vector2(RandUnit(), RandUnit()), 5, 50, 50, new Color(255, 255, 255, 50), new Color(255, 255, 0, 0), 0, brickheight, new Vector2(0, 1), new Vector2(7f / 100f * stretchpercent, 1), 0, 3)
						{
							draw = true
						};
						animtimer = 0;
						animframe++;
					}
					if (animframe >= 16)
					{
						animframe = 0;
					}
					if (frame % 6 == 0)
					{
						// scale stays 1 until throneappeartime reaches 0.75, then falls to 0 at 1;
						// at 0.9 it is 0.4. Four flares are spread a quarter turn apart from an
						// angle that drifts with frame.
						float scale = MathHelper.Clamp((1f - throneappeartime) * 4, 0, 1);
						float startangle = frame + RandUnit() / 2f;
						for (int i = 0; i < 4; i++)
						{
							Particle flare = new Particle(position, Vector2.Zero, -1, 2f * scale, 2f * scale, Color.White, new Color(1f, 1f, 0.5f, 0f), RandUnit() * 0.1f, rand.Next(30, 40), new Vector2(0.5f, 0f), new Vector2(1f, 0.5f), (i * MathHelper.Pi * 2 / 4 + startangle))
							{
								draw = true,
								colorbias = 0.4f,
								rect = new Rectangle(641, 513, 254, 62),
								origin = new Vector2(2, 30)
							};
							sunparticles.Add(flare);
						}
					}
					// The step is about 1/240, so the rise lasts about 240 frames.
					throneappeartime += 0.00416666666f;
					// Speed eases from 2.5 per frame at the start to 0 at the end; the average
					// factor is 2/π, so the enemy travels about 240 × 1.59 ≈ 382 pixels along +Y.
					position.Y += (float)Math.Sin((1 - throneappeartime) * MathHelper.Pi / 2) * 2.5f;
					// The rise ends with a 10-frame freeze, an explosion and layered shine, laser
					// and pulse sounds at several pitches.
					if (throneappeartime >= 1)
					{
						FreezeForFrames(10);
						BigExplosion(position, 20, 0.5f, 0.7f, Color.Yellow);
						Sound.Play("shine", 1, 1);
						Sound.Play("shine", 1, 0.9f);
						Sound.Play("shine", 1, 0.2f);
						Sound.Play("laser5", 1, 0);
						Sound.Play("laser5", 1, -0.5f);
						Sound.Play("laser5", 1, 1);
						Sound.Play("laser5", 1, -1);
						Sound.Play("risepulse", 1, 1);
						Sound.Play("risepulse", 1, 0.8f);
						Sound.Play("risepulse", 1, 0.6f);
						float startangle = RandAngle();
						// Thirty flares are spaced 12° apart from a random start; each is updated
						// once and then given speed 3 outward along its own angle.
						for (int i = 0; i < 30; i++)
						{
							Particle flare = new Particle(position, Vector2.Zero, -1, 4, 4, Color.White, new Color(1f, 1f, 0.5f, 0f), RandUnit() * 0.1f, rand.Next(30, 40), new Vector2(0.3f, 0.8f), new Vector2(0.7f, 0f), (i * MathHelper.Pi * 2 / 30 + startangle))
							{
								draw = true,
								colorbias = 0.4f,
								isHitEffect = true,
								rect = new Rectangle(641, 513, 254, 62),
								origin = new Vector2(2, 30)
							};
							flare.Update();
							flare.speed = AngleToVector(flare.angle) * 3;
						}
						// Makes the enemy damageable, plays animation 7 and, outside missions,
						// switches the background.
						invincible = false;
						animationnum = 7;
						animframe = 0;
						if (gamemode != GameMode.Mission)
						{
							ChangeBackground("bg-throne");
						}
					}
					UpdateBase();
					return;
				}
				if(throne)
				{
					invincible = false;
				}
				// Off-screen deaths apply only when a threshold is positive, and never to a throne
				// or to enemytype 2.
				diesfromtop = (screentopthreshold > 0) && !throne && enemytype != 2;
				diesfrombottom = (screenbottomthreshold > 0) && !throne && enemytype != 2;
				// With the shield gone, a transforming enemy that has made a shield first drifts
				// toward the screen centre (scaled by camerazoom) until it is on screen, then
				// starts transformtimer. Each drift step covers 1/100 of the gap, so 1000 pixels
				// away it moves 10; after the timer starts the step is 1/400. Other non-throne
				// enemies count shieldtimer down toward a new shield.
				if (shield.delete)
				{
					if (willtransform && transformtimer < 0 && madeshield)
					{
						if (OnScreen(position, -100))
						{
							transformtimer = 1;
						}
						else
						{
							if (!inDatabase)
								position += (new Vector2(screenwidth / 2 / camerazoom, screenheight / 2 / camerazoom) - position) / 100;
						}
					}
					else if (willtransform && transformtimer > 0 && madeshield)
					{
						if (!inDatabase)
							position += (new Vector2(screenwidth / 2 / camerazoom, screenheight / 2 / camerazoom) - position) / 400;
					}
					else if (!throne)
					{
						shieldtimer--;
					}
					// Lava immunity holds only while the shield exists.
					lavaimmune = false;
				}
				else
				{
					lavaimmune = true;
				}
				if (enemytype == 0 && Randomized)
				{
					// Randomized enemytype 0: after 240 counted frames, and only while idle, it
					// plays animation 7 and fires two shots in random directions.
					smallshieldtimer++;
					if (animationnum == 0 && smallshieldtimer > 240)
					{
						animationnum = 7;
						animframe = 0;
						smallshieldtimer = 0;
						PandemoniumShot(0, version, position, RandAngle(), true);
						PandemoniumShot(0, version, position, RandAngle(), false);
					}
				}
				if (enemytype == 2)
				{
					if (gamemode != GameMode.Mission)
					{
						// Defense rises linearly from 0.1 to 1 over the first 1200 frames (frame
						// 600 gives 0.55); in missions it is fixed at 1.
						defensepercent = MathHelper.Lerp(0.1f, 1f, Math.Min(frame / 1200f, 1f));
					}
					else
					{
						defensepercent = 1;
					}
					if (shield != null && !shield.delete)
					{
						defense /= 2;
					}
				}
				if (enemytype == 0 && version >= 2)
				{
					// Small shields are counted down only while fewer than 3 exist. Dead or
					// deleted ones are dropped, and once the count passes 240, an idle,
					// non-transforming enemy spawns one moving at speed 1 in a random direction.
					if (smallshields != null && !Randomized)
					{
						if (smallshields.Count() < 3)
						{
							smallshieldtimer++;
						}
						for (int i = smallshields.Count() - 1; i >= 0; i--)
						{
							if (smallshields[i].dead || smallshields[i].delete)
							{
								smallshields.RemoveAt(i);
							}
						}
						if (animationnum == 0 && smallshieldtimer > 240 && !willtransform)
						{
							animationnum = 7;
							animframe = 0;
							Sound.Play("lightsaber", 0.9f, 1, true, position);
							GehligrukaiShield newshld = new GehligrukaiShield(enemytype, 1, position, version);
							newshld.speed = (AngleToVector(RandAngle()) * 1);
							smallshields.Add(newshld);
							smallshieldtimer = 0;
						}
					}
				}
				// Near the end of a glide, animations 2 and 5 move on to 3 and 6.
				if (traveltime < 0.3f)
				{
					if (animationnum == 2 || animationnum == 5)
					{
						animationnum++;
						animframe = 0;
					}
					if (throne)
					{
						if (laserdelay > 0.3f)
						{
							hit = false;
						}
						// A throne volley needs laserdelay at or below 0 and hit set. The first
						// pass starts animation 7, and the shot fires when that animation reaches
						// frame 2; a living player and no Hixant are also required.
						if (laserdelay <= 0f && hit)
						{
							if (animationnum == 0 || animationnum == 7)
							{
								if (!HixantExists() && player.alive)
								{
									if (animationnum == 0)
									{
										animationnum = 7;
										animframe = 0;
									}
									else if (animframe == 2)
									{
										hit = false;
										// laserdelay returns to 1 and is drained by the rate set
										// further down, which spaces the volleys.
										laserdelay = 1;
										if (!Randomized)
										{
											// Five laser sounds 4 frames apart, then two rings of
											// five lasers sharing one shot id: the outer ring at
											// speed 6 with 8 as the last argument, the inner at
											// speed 3 with 7. Angles are offset by a quarter turn.
											for (int i = 0; i < 5; i++)
											{
												Sound.PlayDelayed("laser5", 1, 1, true, position, false, false, i * 4);
											}
											Sound.Play("laser5", 1, -1, true, position);
											BigExplosion(position, 30, 0.3f, 0.2f, Color.Yellow);
											int lightid = NewShotID();
											for (int i = 0; i < 2; i++)
											{
												for (int j = 0; j < 5; j++)
												{
													GehligrukaiLaser laser = new GehligrukaiLaser(position, GetNearestPlayer(position), AngleToVector(j * MathHelper.Pi * 2 / 5 - MathHelper.PiOver2) * (6 - i * 3), 8 - i);
													laser.shotid = lightid;
												}
											}
										}
										else
										{
											PandemoniumShot(0, 3f, position, AngleTo(position, GetNearestPlayer(position)), true);
										}
										// Ray i runs from pentagon point i to point i+2, so the
										// five rays form a pentagram. Each end starts 5 × 20 = 100
										// pixels from the centre, and the rays last 30 frames.
										for (int i = 0; i < 5; i++)
										{
											ParticleSp lightray = new ParticleSp(ParticleSpType.Laser);
											lightray.lasercolor = 5;
											lightray.position = position;
											lightray.position2 = position;
											lightray.speed = AngleToVector(i * MathHelper.Pi * 2 / 5 - MathHelper.PiOver2) * 5;
											lightray.speed2 = AngleToVector((i + 2) * MathHelper.Pi * 2 / 5 - MathHelper.PiOver2) * 5;
											lightray.position += lightray.speed * 20;
											lightray.position2 += lightray.speed2 * 20;
											lightray.deletetime = 30;
										}
									}
								}
							}
						}
					}
					// When shieldtimer runs out on an idle, non-throne enemy with no Hixant, a new
					// shield is made at version 2 or lower, and the next one comes 500 frames
					// later. Its defensepercent is 3 for isDayelo and 2 for transforming enemies.
					// In the database a transforming enemy's shield is deleted at once.
					if (shieldtimer <= 0)
					{
						if (animationnum == 0)
						{
							if (!HixantExists() && !throne)
							{
								madeshield = true;
								animationnum = 7;
								animframe = 0;
								shield = new GehligrukaiShield(enemytype, 0, position, Math.Min(version, 2));
								Sound.Play("lightsaber", 0.7f, 0.8f, true, position);
								Sound.Play("lightsaber", 0.7f, 0.7f, true, position);
								shieldtimer = 500;
								if (isDayelo)
								{
									shield.defensepercent = 3f;
								}
								else if (willtransform)
								{
									shield.defensepercent = 2;
								}
								if (inDatabase && willtransform)
								{
									shield.delete = true;
								}
							}
						}
					}
				}
				if (throne)
				{
					// At full health the blend factor is 1, giving 1/120 per frame, so volleys are
					// 120 frames apart. At or below about 23% health the factor is 0, giving 1/80,
					// so volleys are 80 frames apart. At 50% the factor is 0.35, about 1/90.6.
					laserdelay -= MathHelper.Lerp(1 / 80f, 1 / 120f, MathHelper.Clamp((float)hitpoints / hitpointmax * 1.3f - 0.3f, 0, 1));
				}
				// traveltime goes from 1 toward 0 during a glide. Once it drops below -0.2,
				// outside animation 7, waittimer counts down to the next glide.
				traveltime -= movespeed;
				if (traveltime < -0.2f && animationnum != 7)
				{
					waittimer--;
					if (waittimer <= 0)
					{
						traveltime = 1;
						// oldpos is stored without the camera offset, and the camera is added back
						// when the position is rebuilt.
						oldpos = Loop(position);
						oldpos.X -= camera;
						// enemytype 0 seeks other enemies, skipping its own type, its shield's
						// type and four listed types. Distance is measured with half weight on the
						// vertical term and divided by threat (at least 1). The chosen offset gets
						// a random 60-pixel jitter, or 120 for a throne, and is redrawn up to 100
						// times while TerrainCheckCamera holds.
						if (enemytype == 0 && (!inDatabase || !willtransform))
						{
							Vector2 movetoward = new Vector2();
							float nearestdistsq = -1;
							foreach (Enemy enemy in enemies)
							{
								if (this.GetType() != enemy.GetType() && shield.GetType() != enemy.GetType() && enemy.isEnemy && !(enemy is Tasbeht || enemy is Perbeg || enemy is Ulsev || enemy is Aekros))
								{
									float enemydistsq = (float)(Math.Pow(enemy.position.X - position.X, 2) + Math.Pow(enemy.position.Y - position.Y, 2) / 2);
									enemydistsq *= 1 / Math.Max(enemy.threat, 1);
									if (this.GetType() != enemy.GetType() && shield.GetType() != enemy.GetType())
									{
										if (nearestdistsq == -1 || enemydistsq < nearestdistsq)
										{
											nearestdistsq = enemydistsq;
											for (int tries = 0; tries == 0 || TerrainCheckCamera(position + movetoward) && tries < 100; tries++)
											{
												movetoward = enemy.position - position;
												if (throne)
												{
													movetoward += AngleToVector(RandAngle()) * 120;
												}
												else
												{
													movetoward += AngleToVector(RandAngle()) * 60;
												}
											}
										}
									}
									if (gamemode != GameMode.Mission)
									{
										// Outside missions, both x values are shifted by half the
										// play width and wrapped before they are compared. With
										// playwidth 1000, an enemy at 950 and self at 50 give 450
										// − 550 = −100. If this unscaled distance is nearer, the
										// unjittered offset replaces the target.
										enemydistsq = (float)(Math.Pow(((enemy.position.X + (playwidth / 2)) % playwidth) - ((position.X + (playwidth / 2)) % playwidth), 2) + Math.Pow(enemy.position.Y - position.Y, 2) / 2);
									}
									if (nearestdistsq == -1 || enemydistsq < nearestdistsq)
									{
										nearestdistsq = enemydistsq;
										movetoward = enemy.position - position;
										if (gamemode != GameMode.Mission)
										{
											movetoward.X = ((enemy.position.X + (playwidth / 2)) % playwidth) - ((position.X + (playwidth / 2)) % playwidth);
										}
									}
								}
							}
							float wanderradius = 30;
							// 250000 is 500 squared. A target in range gets a 30-pixel wander;
							// otherwise a throne heads 80% of the way to the nearest player, and
							// any other enemy wanders up to 500 pixels around its spot.
							if (nearestdistsq > -1 && nearestdistsq < 250000)
							{
								targetpos.X = movetoward.X;
								targetpos.Y = movetoward.Y;
							}
							else if (throne)
							{
								targetpos = (GetNearestPlayer(position) - position) * 0.8f;
							}
							else
							{
								targetpos = Vector2.Zero;
								wanderradius = 500;
							}
							float angle = 0;
							float wanderdist = 0;
							angle = (float)MathHelper.ToRadians(rand.Next(0, 360));
							// Wander distance lies between half and all of the radius (15 to 30
							// for radius 30), and its vertical part is halved.
							wanderdist = (float)(rand.NextDouble() * (wanderradius / 2f) + wanderradius / 2f);
							targetpos.X += (float)Math.Cos(angle) * wanderdist;
							targetpos.Y += (float)Math.Sin(angle) * (wanderdist / 2f);
							if (enemytype < 2)
							{
								waittimer = rand.Next(brickheight, 180);
							}
							else
							{
								waittimer = rand.Next(30, 90);
							}
							// If the destination lies within 30 pixels of the top or bottom edge,
							// and the field does not loop vertically, the glide is cancelled.
							// traveltime -1 with waittimer 1 makes a new choice on the next frame.
							if (targetpos.Y + oldpos.Y >= playheight - 30 || targetpos.Y + oldpos.Y <= 30 || wanderdist == 0)
							{
								if (!loopvertically)
								{
									targetpos = Vector2.Zero;
									waittimer = 1;
									traveltime = -1;
								}
							}
							if (inDatabase)
							{
								targetpos.X = MathHelper.Clamp(targetpos.X + position.X, 100, playwidth - 100) - position.X;
							}
							// Speed is the inverse of the distance times a random 1 to 2, so a
							// glide takes about 1/movespeed frames. For 200 pixels at a factor of
							// 1.5, that is 0.0075, about 133 frames. The clamp keeps a glide
							// between 30 and 240 frames.
							movespeed = (1 / (float)Math.Sqrt(DistanceSq(Vector2.Zero, targetpos))) * ((float)rand.NextDouble() + 1f);
							movespeed = MathHelper.Clamp(movespeed, 1 / 240f, 1 / 30f);
							if (throne)
							{
								movespeed *= 2;
							}
						}
						else
						{
							// Other types head for the nearest player, or for a random spot in the
							// database. Beyond 300 pixels (90000 squared), or with the player
							// dead, the move is cut to 300 pixels in that direction. More than 500
							// pixels off screen, the enemy stays put.
							targetpos = GetNearestPlayer(position) - position;
							if (inDatabase)
							{
								targetpos = new Vector2(rand.Next(100, playwidth - 100) + camera, rand.Next(50, playheight - 50)) - position;
							}
							float targetdistsq = DistanceSq(position, targetpos + position);
							if (!OnScreen(position, 500))
							{
								targetpos = Vector2.Zero;
							}
							else if (targetdistsq > 90000 || !player.alive)
							{
								float angle = AngleTo(position, targetpos + position);
								targetpos.X = (float)Math.Cos(angle) * 300;
								targetpos.Y = (float)Math.Sin(angle) * 300;
							}
							// Horizontal reach is doubled, so a capped move can cover up to 600
							// pixels across.
							targetpos.X *= 2;
							if (inDatabase && willtransform)
							{
								targetpos.X = MathHelper.Clamp(targetpos.X + position.X, 200, playwidth - 200) - position.X;
								targetpos.Y = playheight / 2 - position.Y;
							}
							else if (inDatabase)
							{
								targetpos.X = MathHelper.Clamp(targetpos.X + position.X, 100, playwidth - 100) - position.X;
							}
							// The random factor here is 2 to 3, and glides last 30 to 200 frames.
							// Versions 1 and 3 are 1.5 times faster, enemytype 2 is another 1.3
							// times faster, and version 2 and above waits only 2 frames between
							// glides.
							movespeed = (1 / (float)Math.Sqrt(DistanceSq(Vector2.Zero, targetpos))) * ((float)rand.NextDouble() + 2f);
							movespeed = MathHelper.Clamp(movespeed, 1 / 200f, 1 / 30f);
							if (version == 1 || version == 3)
							{
								movespeed *= 1.5f;
							}
							waittimer = rand.Next(30, 90);
							if (enemytype == 2)
							{
								movespeed *= 1.3f;
							}
							if (version >= 2)
							{
								waittimer = 2;
							}
						}
					}
				}
				if (traveltime >= 0 && transformtimer < 0)
				{
					// x eases on a cosine, slow at both ends, while y uses a sine that starts fast
					// and settles. At traveltime 0.5, x has covered half of targetpos.X and y
					// about 0.707 of targetpos.Y.
					xmovement = targetpos.X * (float)(Math.Cos(traveltime * Math.PI) + 1) / 2;
					ymovement = targetpos.Y * (float)(Math.Sin((1 - traveltime) * Math.PI / 2));
					if (gamemode != GameMode.Mission)
					{
						// Adding playwidth before the modulo keeps x within 0 to playwidth even
						// when the sum is negative, as long as it stays above -playwidth.
						position.X = (oldpos.X + xmovement + camera + playwidth) % playwidth;
					}
					else
					{
						position.X = oldpos.X + xmovement + camera;
					}
					position.Y = oldpos.Y + ymovement;
					position = Loop(position);
				}
				else
				{
					xmovement = 0;
				}
				if (inDatabase)
				{
					position.X = MathHelper.Clamp(position.X, 1 + camera, playwidth + camera);
				}
				// Early in an idle glide, moving more than 1 pixel left starts animation 1 and
				// moving more than 1 pixel right starts animation 4.
				if (traveltime >= 0.3f && animationnum == 0)
				{
					if (xmovement < -1)
					{
						animationnum = 1;
						animframe = 0;
						animtimer = 0;
					}
					else if (xmovement > 1)
					{
						animationnum = 4;
						animframe = 0;
						animtimer = 0;
					}
				}
				else if (traveltime > 0.3f && enemytype == 1 && animationnum < 7)
				{
					// enemytype 1 slashes when the player is near the midpoint of its remaining
					// move, or, when Randomized, whenever traveltime is between 0.3 and 0.4.
					// Animation 2 becomes 8 and 5 becomes 9, and a Randomized enemy also fires a
					// shot opposite its motion.
					if (CollisionRadiusPlayer(position + new Vector2(xmovement, ymovement) / 2, 5, 0, true, this) > 0 || Randomized && (int)(traveltime * 10) == 3)
					{
						if (animationnum == 2)
						{
							animationnum = 8;
							animframe = 0;
							animtimer = 0;
							if (Randomized)
							{
								PandemoniumShot(0, version + 1, position, AngleTo(Vector2.Zero, -new Vector2(xmovement, ymovement / 2)), true);
							}
						}
						else if (animationnum == 5)
						{
							animationnum = 9;
							animframe = 0;
							animtimer = 0;
							if (Randomized)
							{
								PandemoniumShot(0, version + 1, position, AngleTo(Vector2.Zero, -new Vector2(xmovement, ymovement)), true);
							}
						}
					}
				}
				// Every 153 frames, with no Hixant, enemytype 2 fires one of two patterns.
				// Randomized gives 3 shots 120° apart. Otherwise it fires 10 full-speed shots 36°
				// apart, with 10 half-speed shots set 18° between them.
				if (frame % 153 == 0 && enemytype == 2)
				{
					if (!HixantExists())
					{
						float angle = RandAngle();
						if (Randomized)
						{
							int shotcount = 3;
							for (int i = 0; i < shotcount; i++)
							{
								PandemoniumShot(0, 2f, position, i * MathHelper.ToRadians(360f / shotcount) + angle, i == 0);
							}
						}
						else
						{
							int shotcount = 10;
							Sound.Play("shot2", 1, -1, true, position);
							Sound.Play("shot2", 1, 0, true, position);
							for (int i = 0; i < shotcount; i++)
							{
								new PirhibytShot(2, position, i * MathHelper.ToRadians(360f / shotcount) + angle, this);
								new PirhibytShot(2, position, (i + 0.5f) * MathHelper.ToRadians(360f / shotcount) + angle, this).speed /= 2f;
							}
						}
					}
				}
				if (frame % 45 == 0 && enemytype == 2)
				{
					// The flame volume falls linearly to 0 at 600 pixels (300 pixels gives 0.5)
					// and is halved without a shield.
					float vol = 1 - Distance(position, GetNearestPlayer(position)) / 600;
					if (shield.delete)
						vol /= 2;
					if (vol > 0)
						Sound.Play("flame", 1 * vol, RandUnit() / 2, true, position);
				}
				if (frame % brickheight == 0 && enemytype == 2)
				{
					// The sun sound fades the same way but reaches 0 at 800 pixels.
					float vol = 1 - Distance(position, GetNearestPlayer(position)) / 800;
					if (vol > 0)
						Sound.Play("sun", 1 * vol, RandUnit() / 2 - 0.5f, true, position);
				}
				shield.position = position;
				animtimer++;
				// A frame advances once animtimer passes that animation's speed. At the last frame
				// the animation jumps to nextanim, and the idle animation plays a swish at frame
				// 12 unless the enemy is a throne.
				if (animtimer > animspeed[animationnum])
				{
					animtimer = 0;
					animframe++;
					if (animationnum == 0 && animframe == 12)
					{
						if (!throne)
							Sound.Play("swosh", Sound.GetVolumeMultPlayerProximity(position, 100), 0.2f, true, position);
					}
					if (animframe >= maxanimframe[animationnum])
					{
						animframe = 0;
						animationnum = nextanim[animationnum];
					}
				}
				knockbackdecay = 0.08f;
				// Transforming enemies ignore knockback. enemytype 2 and thrones take 20% of it,
				// enemytype 1 at version 2 or above takes none, and the rest take 80%.
				if(willtransform)
				{
					knockback = Vector2.Zero;
				}
				if (enemytype == 2 || throne)
				{
					position += knockback * 0.2f;
				}
				else if (enemytype != 1 || version < 2)
				{
					position += knockback * 0.8f;
				}
				base.Update();
				// Contact damage: enemytype 0 has radius 20 and deals 5. enemytype 1 has radius
				// 18, a slice tag, and deals 15, 20 or 25 by version unless overridden. enemytype
				// 2 has radius 20 and deals 15.
				if (enemytype == 0)
				{
					CollisionRadiusPlayer(position, 20, 5, this);
				}
				else if (enemytype == 1)
				{
					collisioninfo.Add("slice:1");
					int damage = 15 + Math.Min(version, 2) * 5;
					if(valkyriedamageoverride != 0)
					{
						damage = valkyriedamageoverride;
					}
					CollisionRadiusPlayer(position, 18, damage, this);
				}
				else
				{
					CollisionRadiusPlayer(position, 20, 15, this);
				}
				if (transformtimer >= 0)
				{
					Transform();
				}
				if (throne)
				{
					// For song 7 the beat count is shifted by 8.
					beatnum = (int)Sound.beatnum;
					if (Sound.currentsong == 7)
					{
						beatnum += 8;
					}
					beattime = (float)Sound.beatpercent;
					// The aura radius eases a tenth of the way toward 300 each frame; starting
					// from 0 it reaches 30, then 57.
					throneradius += (300 - throneradius) / 10;
					// Trumpet volume is 1 inside the aura and falls to 0 at three radii; with
					// radius 300, a player 600 pixels away gives 0.5. This code only ever raises
					// it.
					float vol = Distance(position, GetNearestPlayer(position));
					vol -= throneradius;
					vol /= throneradius * 2;
					vol = 1 - vol;
					vol = Microsoft.Xna.Framework.MathHelper.Clamp(vol, 0, 1);
					if (vol > trumpetvolume)
					{
						trumpetvolume = vol;
					}
					// Marks enemies inside the aura, skipping friendly, bullet, deleted and
					// spawning ones, other thrones, and two listed types. Shifted copies of the
					// aura are checked horizontally only outside missions and vertically only when
					// the field loops. An enemy whose thronetime was below 5 has just entered, so
					// it flashes and plays a sound.
					foreach (Enemy enemy in enemies)
					{
						if (!enemy.isFriendly && enemy.isEnemy && !enemy.isBullet && !enemy.delete && !enemy.spawning)
						{
							if (!(enemy is Gehligrukai && (enemy as Gehligrukai).throne))
							{
								if (!(enemy is Aekros || enemy is Ulsev))
								{
									for (int i = -1; i <= 1; i++)
									{
										for (int j = -1; j <= 1; j++)
										{
											if (j == 0 || loopvertically)
											{
												if (i == 0 || gamemode != GameMode.Mission)
												{
													Vector2 auracenter = position + new Vector2(i * playwidth, j * playheight);
													if (DistanceSq(enemy.position, auracenter) < throneradius * throneradius)
													{
														if (enemy.thronetime < 5)
														{
															enemy.damagecolor = 255;
															Sound.Play("shine", 1, 0.7f, true, enemy.position);
														}
														enemy.thronetime = 10;
													}
												}
											}
										}
									}
								}
							}
						}
					}
					// With 20 segments the strip has 21 ring points of 2 vertices each, 42 per
					// copy, and a second copy is added outside missions. The band extends 30
					// pixels on each side of the radius.
					int segments = 20;
					float bandhalfwidth = 30;
					int numscreens = 1;
					int yscreens = 1;
					if (gamemode != GameMode.Mission)
					{
						numscreens = 2;
					}
					if (throneeffect == null)
					{
						throneeffect = new Particle3D(whitepixel, PrimitiveType.TriangleStrip, SpriteBlendMode.Additive, (segments * 2 + 2) * numscreens * yscreens, Color.White, false);
					}
					throneeffect.position = position;
					if (numscreens > 1)
					{
						while (throneeffect.position.X + throneradius + 80 > playwidth)
						{
							throneeffect.position.X -= playwidth;
						}
					}
					// The vertices carry absolute coordinates, so the effect itself stays at the
					// origin.
					throneeffect.position = Vector2.Zero;
					int onyscreen = 0;
					float oldxpos = 0;
					// The texture repeats 3 times around the ring, at 3/20 per segment.
					float vtexpos = 3 / (float)segments;
					for (int xscreen = 0; xscreen < numscreens; xscreen++)
					{
						for (int yscreen = 0; yscreen < yscreens; yscreen++)
						{
							for (int i = 0; i < segments + 1; i++)
							{
								Vector2 ringpoint = AngleToVector(i * MathHelper.Pi * 2 / segments + oldxpos) * (throneradius + 0);
								// The second copy sits one play width to the right. Outside
								// missions, when the centre is near or past a screen edge, both
								// copies shift one play width left.
								ringpoint.X += xscreen * playwidth;
								ringpoint.Y += (yscreen + onyscreen) * playheight;
								ringpoint += position;
								if (position.X < -throneradius || position.X > screenwidth - throneradius)
								{
									if (gamemode != GameMode.Mission)
									{
										ringpoint.X -= playwidth;
									}
								}
								Vector2 bandoffset = AngleToVector(i * MathHelper.Pi * 2 / segments + oldxpos) * bandhalfwidth;
								// Scrolls the texture along the ring by 1/260 per frame.
								float uscroll = frame / 260f;
								// Each copy fills its own block of 42 vertices. The outer point (v
								// 0.8203125) and the inner point (v 1) alternate so the triangle
								// strip forms the band.
								throneeffect.vertices[i * 2 + xscreen * (segments * 2 + 2)] = new VertexPositionColorTexture(new Vector3(ringpoint + bandoffset, 0), Color.White, new Vector2(vtexpos * i + uscroll, 0.8203125f));
								throneeffect.vertices[i * 2 + xscreen * (segments * 2 + 2) + 1] = new VertexPositionColorTexture(new Vector3(ringpoint - bandoffset, 0), Color.White, new Vector2(vtexpos * i + uscroll, 1f));
							}
						}
					}
				}
			}
		}
	}
}
