/*
 * Advances one combined player shot by a single frame, picking its movement, look and hit
 * behaviour from the flags in typesb. A few flag combinations do not move frame by frame: on frame
 * 0 they call Update in a loop until the shot is deleted or has gone a set distance, then return.
 * Otherwise the frame moves the shot, re-aims homing shots, picks sprites and scales, spawns trail
 * particles, checks enemies and screen bounds, and adds 1 to frame. Those loops depend on that
 * last step, so frame++ must stay at the end.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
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
	public partial class Main : Game
	{
		public partial class CombinedShotSavant : PlayerShot
		{
			public override void Update()
			{
				// haslasers is true only when exactly two of the four originalshottypes entries
				// are non-negative; it later picks between two sprite sets for typesb[4].
				bool haslasers = false;
				int laserlevel = 0;
				for (int i = 0; i < 4; i++)
				{
					if (originalshottypes[i] >= 0)
					{
						laserlevel++;
					}
				}
				if (laserlevel == 2)
				{
					haslasers = true;
				}
				// While quickdelay is non-negative the shot waits in place. Each frame it returns
				// early, so none of the code below runs. Starting at 1, the sounds play on the
				// frame it reaches 0 and the effects on the next frame, when it reaches -1.
				if (quickdelay >= 0)
				{
					// During the wait the shot moves with its window by that window's movement
					// since the last frame, so it stays fixed relative to the window.
					if (currentwindow != null && !typesb[9])
					{
						position += currentwindow.positionabsolute - currentwindow.positionabsolutelastframe;
						position2 += currentwindow.positionabsolute - currentwindow.positionabsolutelastframe;
					}
					quickdelay--;
					if (quickdelay == 0)
					{
						PlaySoundsSavant(types);
						nolaser = false;
					}
					if (quickdelay == -1)
					{
						// Effects are skipped only when flags 9, 5 and 6 are all set.
						if (!typesb[9] || !typesb[5] || !typesb[6])
						{
							AddShotEffects(typesb);
						}
					}
					return;
				}
				if (typesb[4] && !typesb[9])
				{
					CheckWaveDistance();
				}
				// Instant path for typesb[9]. frame is raised before the loop, so each nested
				// Update skips this block and runs the normal per-frame path. The loop then does
				// the extra laser and terrain work after each step until something sets delete.
				if (typesb[9] && frame == 0)
				{
					if (typesb[1] && typesb[5] && typesb[9])
					{
						speed /= 2;
					}
					frame++;
					List<Vector2> lines = new List<Vector2>();
					while (!delete)
					{
						Update();
						// With typesb[5], every sixth frame adds three laser spokes. Their ends
						// lie on an ellipse squashed to 0.3 in x and are rotated to the direction
						// of travel.
						int i = 6;
						if (typesb[5] && frame % i == 0)
						{
							float angle = AngleTo(Vector2.Zero, speed);
							if (typesb[1])
							{
								angle += frame / 7f - shotnum / 5f;
							}
							float offset = shotnum / 3f + frame;
							for (int j = 0; j < 3; j++)
							{
								float topangle = -0.15f;
								if (typesb[4])
								{
									topangle = -1f;
								}
								// The spoke grows by 30 for every six frames; at frame 12 the
								// length is 12/6*30+40 = 100. typesb[1] fixes it at 150.
								float length = frame / i * 30 + 40;
								if (typesb[1])
								{
									length = 150;
								}
								Vector2 start = position;
								Vector2 offset1 = AngleToVector(offset + j * MathHelper.TwoPi / 3) * new Vector2(0.3f, 1) * length;
								Vector2 offset2 = AngleToVector(offset + (j + topangle) * MathHelper.TwoPi / 3) * new Vector2(0.3f, 1) * length;
								offset1 = RotateVectorAroundPoint(offset1, Vector2.Zero, angle);
								offset2 = RotateVectorAroundPoint(offset2, Vector2.Zero, angle);
								// percent is the share of the spoke kept before terrain cuts it
								// off. typesb[4] keeps the whole spoke. The other paths step in
								// tenths until they hit terrain or reach 1.
								float percent = 0;
								if (typesb[4])
								{
									percent = 1;
								}
								else if (plasmabased)
								{
									bool done = false;
									// The subtraction makes the first test run at percent 0. A
									// terrain byte from 1 to 31 counts as solid.
									percent -= 0.1f;
									while (!done)
									{
										percent += 0.1f;
										byte col1 = TerrainCheckSpecific(start + offset1 * percent - new Vector2(camera, 0));
										if ((col1 > 0 && col1 < 32) || percent >= 1)
										{
											done = true;
										}
									}
								}
								else
								{
									while (!TerrainCheckCamera(start + offset1 * percent) && percent < 1)
									{
										percent += 0.1f;
									}
								}
								offset1 *= percent;
								offset2 *= percent;
								ParticleSp p = new ParticleSp(ParticleSpType.Laser);
								p.deletetime = 10;
								p.deletespeed = 0.1f;
								p.position = start + offset1;
								p.position2 = start + offset2;
								p.speed = offset1 * -0.01f;
								p.speed2 = offset2 * -0.01f;
								p.particlepercent = 0;
								p.laserwidth *= 2;
								p.wrap = false;
								if (typesb[1])
								{
									p.customlasercolor = true;
									p.colortarget = HSV(shotnum / 20f, 1, 1, 1);
								}
								else if (typesb[2])
								{
									p.lasercolor = 2;
								}
								else if (typesb[8])
								{
									p.lasercolor = 1;
								}
								else if (typesb[3])
								{
									p.customlasercolor = true;
									p.colortarget = new Color(1f, 0, 1);
								}
								if (typesb[4] && typesb[5] && typesb[9])
								{
									p.customlasercolor = true;
									p.colortarget = HSV(frame / 20f, 1, 1, 1);
								}
								// Enemies are tested at the spoke tip and at its midpoint. Only
								// full hits are stored in lines, which the 2+5+9 combination uses
								// for explosions.
								if (OnScreen(start + offset1))
								{
									if (typesb[9])
									{
										collisioninfo.Add("plasma:1");
									}
									if (CollisionRadiusEnemy(start + offset1, 15, damage, shotid, originalshottypes, piercedefense) == DamageRet.HitFull)
									{
										lines.Add(start + offset1);
										if (typesb[2] && typesb[5] && typesb[9])
										{
											FreezeForFrames(2);
										}
									}
								}
								if (OnScreen(start + (offset1 + offset2) / 2))
								{
									if (typesb[9])
									{
										collisioninfo.Add("plasma:1");
									}
									if (CollisionRadiusEnemy(start + (offset1 + offset2) / 2, 15, damage, shotid, originalshottypes, piercedefense) == DamageRet.HitFull)
									{
										lines.Add(start + (offset1 + offset2) / 2);
										if (typesb[2] && typesb[5] && typesb[9])
										{
											FreezeForFrames(2);
										}
									}
								}
							}
						}
						if (plasmabased)
						{
							byte col = TerrainCheckSpecific(position - new Vector2(camera, 0));
							if (col > 0 && col < 32)
							{
								Collision(false);
								lines.Add(position);
							}
						}
						else if (TerrainCheckCamera(position))
						{
							Collision(false);
							lines.Add(position);
						}
						// Each hit point gets a small explosion that does damage. player.shotdelay
						// is saved and put back around each ExplodeS.Collision call, so those
						// explosions leave the player's fire rate unchanged.
						if (lines.Count() > 0)
						{
							if (typesb[2] && typesb[5] && typesb[9])
							{
								BigExplosion(lines[0], 20, 0.3f, 0.3f, Color.Red);
								Sound.Play("explode", 0.75f, RandUnit() * 0.3f, true, position);
								Sound.Play("explode2", 0.75f, (float)rand.NextDouble() * 0.5f + 0.5f, true, position);
								foreach (Vector2 vector in lines)
								{
									int delay = player.shotdelay;
									ExplodeS e = new ExplodeS();
									if (typesb[4])
									{
										e.blue = true;
									}
									e.size = 1;
									e.nosplit = true;
									e.createWindow = false;
									e.position = vector;
									e.Init();
									e.shotid = shotid;
									e.originalshottypes = originalshottypes;
									e.speed = Vector2.Zero;
									e.damage = damage;
									e.noflash = true;
									e.Collision(true);
									player.shotdelay = delay;
								}
								lines.Clear();
							}
						}
						HandleBarriers();
					}
					if (trailparticle != null)
					{
						trailparticle.position2 = position;
					}
					return;
				}
				// On the first normal frame, position2 records the launch point and boomerangangle
				// the launch direction. The boomerang path below uses both. boomerangdir becomes
				// -1 or +1 at random unless it is already set.
				if (frame == 0)
				{
					position2 = position;
					boomerangangle = AngleTo(Vector2.Zero, speed);
					if (boomerangdir == 0)
					{
						boomerangdir = rand.Next(0, 2) * 2 - 1;
					}
				}
				// For typesb[7] with typesb[5], the shot is moved step by step in one call. It
				// stops when frame times speed magnitude reaches 300, or 400 with flag 0 or 1, or
				// when it is deleted. It then hits at the end point unless typesb[2] is set, and
				// is always deleted.
				if (typesb[7] && typesb[5] && frame == 0)
				{
					int distance = 300;
					if (typesb[0] || typesb[1])
					{
						distance = 400;
					}
					Vector2 start = position;
					frame++;
					while (!delete && frame * Distance(Vector2.Zero, speed) < distance)
					{
						Update();
						if (TerrainCheckCamera(position))
						{
							Collision(false);
						}
					}
					if (!delete && !typesb[2])
					{
						Collision(false);
					}
					delete = true;
					if (trailparticle != null)
					{
						trailparticle.position2 = position;
					}
					// With typesb[4], the trail becomes a laser from the start point to the end
					// point that fades over 10 frames. Afterwards it is released so nothing else
					// moves it.
					if (typesb[4] && trailparticle != null)
					{
						trailparticle.laserwidth /= 2;
						trailparticle.deletetime = 10;
						SetLaser();
						trailparticle.position = start;
						trailparticle.position2 = position;
						trailparticle.speed = (position - start) / 10;
						trailparticle.deletetime = 10;
						trailparticle.deletespeed = 1f;
						trailparticle = null;
					}
					return;
				}
				float opacity = 1;
				// With typesb[8], opacity falls with timer during the last 40 ticks; at timer 20
				// it is 0.5. At timer 1 the shot hits, unless typesb[4] is set.
				if (typesb[8] && timer < 40)
				{
					opacity = timer / 40f;
					if (timer == 1 && !typesb[4])
					{
						Collision(false);
					}
				}
				// A slice is typesb[3] without flags 9, 0 or 8. It takes the boomerang path below.
				bool isslice = typesb[3] && !typesb[9] && !typesb[0] && !typesb[8];
				UnderwaterCheck(true);
				// typesb[4] with typesb[9] turns speed each frame by a cosine wobble; typesb[7]
				// makes the wobble 1.5 times wider. typesb[8] goes straight until it has collided.
				// The trail endpoint is updated every four frames.
				if (typesb[4] && typesb[9])
				{
					if (typesb[7])
					{
						position += RotateVectorAroundPoint(opacity * speed, Vector2.Zero, (float)Math.Cos(frame / 3 - shotnum / 3f) * 1.5f);
					}
					else if (typesb[8] && !collided)
					{
						position += speed;
					}
					else
					{
						position += RotateVectorAroundPoint(opacity * speed, Vector2.Zero, (float)Math.Cos(frame / 3 - shotnum / 3f));
					}
					if (frame % 4 == 0)
					{
						trailparticle.position2 = position;
						trailparticle.deletetime = 10;
						trailparticle.particlepercent = 0;
						SetLaser();
					}
				}
				else if (!isslice)
				{
					// typesb[8] splits the move into two half steps. Terrain is checked after
					// every step except the last one, unless typesb[9] is set. So a single step
					// without typesb[9] does no terrain check here.
					int i = 1;
					if (typesb[8])
					{
						i = 2;
					}
					for (int j = 0; j < i; j++)
					{
						position += opacity * speed / i;
						if (j != i - 1 || typesb[9])
						{
							if (plasmabased)
							{
								byte col = TerrainCheckSpecific(position - new Vector2(camera, 0));
								if (col > 0 && col < 32)
								{
									Collision(false);
								}
							}
							else if (TerrainCheckCamera(position))
							{
								Collision(false);
							}
						}
					}
				}
				else
				{
					// Boomerang path. With f = frame/60, X = sin(pi·f)·350 goes out and back, and
					// Y = sin(2pi·f)·20 makes an S curve whose side is set by boomerangdir. At f =
					// 0.5 the offset is (350, 0). The shot is deleted at frame 60, when f reaches
					// 1.
					speed = Vector2.Zero;
					float f = frame / 60f;
					Vector2 vect = Vector2.Zero;
					vect.X = (float)Math.Sin(f * MathHelper.ToRadians(180)) * 350;
					vect.Y = (float)Math.Sin(f * MathHelper.ToRadians(360)) * 20 * -boomerangdir;
					if (typesb[7])
					{
						vect.X *= 0.7f;
					}
					if (typesb[4])
					{
						vect.Y *= -2;
					}
					if (typesb[2])
					{
						vect.Y *= 2;
					}
					// With typesb[5] and typesb[7], the whole path is turned 0.9 rad toward
					// boomerangdir.
					if (typesb[5] && typesb[7])
					{
						vect.Y *= 2;
						position = position2 + RotateVectorAroundPoint(vect, Vector2.Zero, boomerangangle + boomerangdir * 0.9f);
					}
					else
					{
						position = position2 + RotateVectorAroundPoint(vect, Vector2.Zero, boomerangangle);
					}
					if (f >= 1)
					{
						delete = true;
					}
				}
				timer--;
				// Homing. Without typesb[7], the shot re-aims whenever reaimtimer runs out. With
				// typesb[7], re-aiming happens only before frame 40, and only after 150 units of
				// travel unless typesb[4] is set.
				if (typesb[0])
				{
					if (!typesb[7])
					{
						reaimtimer--;
					}
					bool reaimnow = false;
					if (typesb[7] && frame % 10 == 0)
					{
						reaimnow = true;
					}
					if ((reaimtimer <= 0 && !typesb[7]) || (typesb[7] && frame < 40 && ((reaimtimer <= 0 && frame * Distance(Vector2.Zero, speed) >= 150) || typesb[4])))
					{
						float change = 0;
						if (typesb[7])
						{
							// typesb[7] steers to the homing angle, or back toward the player's
							// shooting angle when there is no target. typesb[4] limits each turn
							// and adds a sine weave.
							change = HomingAngle(position, angle, 3, 150, -1, 0, shotid);
							if (change == 0 && !typesb[4])
							{
								change += MathHelper.ToRadians(player.shootangle) - angle;
							}
							change = MathHelper.WrapAngle(change);
							if (typesb[4])
							{
								change = MathHelper.Clamp(change, -0.16f, 0.16f) / 2;
								change += (float)Math.Sin(frame / 10f + shotid * 4) * 0.1f;
							}
						}
						else if (frame != 0)
						{
							change = HomingAngle(position, angle, 1, 150, -1, 0, shotid) * 0.8f;
							// a swaps between -1 and +1 with bustertimer, so each re-aim bends the
							// path the other way.
							float a = (bustertimer + shotnum) % 2 * 2 - 1;
							if (typesb[9] && !typesb[2])
							{
								change += a * 0.1f;
							}
							else if (change == 0)
							{
								change += a * 0.4f;
							}
							else
							{
								change += a * 0.3f;
							}
							if (typesb[9])
							{
								change /= 2;
							}
						}
						if (change != 0)
						{
							// The turn keeps the old speed magnitude and only changes the
							// direction.
							float speed = Distance(Vector2.Zero, this.speed);
							angle += change;
							this.speed = AngleToVector(angle) * speed;
							if (trailparticle != null)
							{
								trailparticle.position2 = position;
								trailparticle.deletetime = 10;
								SetLaser();
							}
						}
						// The next re-aim comes after 10 to 14 frames.
						reaimtimer = rand.Next(10, 15);
						new Particle(position, Vector2.Zero, 5, 0.3f, 0, trailcolor, trailcolor, 0, 10, Vector2.One, Vector2.One, angle);
						reaimnow = true;
					}
					// Trail colour and sprite row change on every re-aim. Odd and even bustertimer
					// values use different colour sets, so the colour alternates.
					if (reaimnow)
					{
						if (bustertimer % 2 == 1)
						{
							if (typesb[3])
							{
								trailcolor = new Color(255, 100, 255);
							}
							else if (typesb[4])
							{
								trailcolor = new Color(128, 128, 255);
							}
							else if (typesb[1])
							{
								trailcolor = new Color(255, 255, 255);
							}
							else
							{
								trailcolor = new Color(255, 200, 128);
							}
						}
						else
						{
							if (typesb[2])
							{
								trailcolor = new Color(255, 128, 128);
							}
							else if (typesb[8])
							{
								trailcolor = new Color(100, 255, 255);
							}
							else
							{
								trailcolor = new Color(128, 200, 255);
							}
						}
						if (!overridecolor)
						{
							color = trailcolor;
						}
						graphic = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32);
						graphic2 = graphic;
						bustertimer++;
					}
				}
				bool illuminate = false;
				// The scales are reset every frame and built up again from the sprite choice, the
				// flag multipliers, opacity and sprite height.
				scale = Vector2.One;
				scale2 = Vector2.One;
				float xscale = 1;
				if (typesb[0])
				{
					graphic = new Rectangle(0, 32 * ((timer / 5) % 2), 64, 32);
				}
				else if (typesb[4] && (!typesb[8] || !typesb[1]))
				{
					if (!haslasers)
					{
						graphic = new Rectangle(320, 0, 32, 32);
						angle = 0;
					}
					else
					{
						if (typesb[1])
						{
							graphic = new Rectangle(64, 64 * ((timer / 5) % 2), 32, 32);
							if (typesb[4])
							{
								scale *= 1.5f;
							}
							illuminate = true;
						}
						else if (typesb[7])
						{
							graphic = new Rectangle(160, 64, 32, 32);
							if (!typesb[2])
							{
								scale *= 1.5f;
							}
							illuminate = true;
						}
						else if (typesb[8])
						{
							graphic = new Rectangle(352, 0, 32, 32);
						}
						else if (typesb[3])
						{
							graphic = new Rectangle(320, 384, 32, 32);
							scale *= 1.5f;
							illuminate = true;
						}
						else
						{
							graphic = new Rectangle(96, 128 + 16 * ((timer / 4) % 4), 32, 16);
							xscale = 0.5f;
						}
					}
				}
				else if (typesb[1])
				{
					graphic = new Rectangle(64, 64 * ((timer / 5) % 2), 32, 32);
					if (typesb[4])
					{
						scale *= 1.5f;
					}
					illuminate = true;
				}
				else if (typesb[7])
				{
					graphic = new Rectangle(160, 64, 32, 32);
					if (!typesb[2])
					{
						scale *= 1.5f;
					}
					illuminate = true;
				}
				else if (typesb[8])
				{
					graphic = new Rectangle(352, 0, 32, 32);
				}
				else if (typesb[3])
				{
					graphic = new Rectangle(320, 384, 32, 32);
					scale *= 1.5f;
					illuminate = true;
				}
				else
				{
					graphic = new Rectangle(96, 128 + 16 * ((timer / 4) % 4), 32, 16);
					xscale = 0.5f;
				}
				if (typesb[2])
				{
					scale *= 1.5f;
				}
				// radius is taken before the pulse, xscale, opacity and height scaling. typesb[1]
				// with typesb[2] gives 1.5·1.5·10, so radius 22.
				radius = (int)(scale.X * 10);
				if (typesb[4])
				{
					// Each pulse component stays between (1.2−0.5)/1.2 and (1.2+0.5)/1.2, about
					// 0.58 to 1.42.
					scale *= (AngleToVector(speedmagnitude * frame / 34) * 0.5f + Vector2.One * 1.2f) / 1.2f;
				}
				scale *= xscale;
				bluractive = false;
				if (typesb[3] && illuminate)
				{
					bluractive = true;
					graphic2 = new Rectangle(320, 384, 32, 32);
				}
				else if (typesb[4])
				{
					bluractive = true;
					scale2 = (AngleToVector(speedmagnitude * frame / 34) * 0.5f + Vector2.One * 1.2f) / 1.2f;
					graphic2 = new Rectangle(320, 0, 32, 32);
					if (typesb[9] && typesb[7])
					{
						trailcolor = Color.White;
					}
					else
					{
						trailcolor = Color.Blue;
					}
				}
				else if (typesb[8])
				{
					bluractive = true;
					graphic2 = new Rectangle(352, 0, 32, 32);
					scale2 /= 2;
				}
				else if (typesb[1])
				{
					bluractive = true;
					scale2 = scale / 2;
					graphic2 = new Rectangle(64, 64 * ((timer / 5) % 2) + 32, 32, 32);
				}
				else if (typesb[7])
				{
					bluractive = true;
					graphic2 = new Rectangle(160, 64, 32, 32);
					scale2 *= 1.5f;
				}
				else if (typesb[0])
				{
					bluractive = true;
					scale2 = scale / 2;
					graphic2 = new Rectangle(0, 32 * ((timer / 5) % 2), 64, 32);
				}
				else if (typesb[3])
				{
					bluractive = true;
					trailcolor = new Color(255, 0, 255);
				}
				// The 3+7+8 combination has no sprites. Instead, pairs of white and black
				// particles weave on both sides of the path, sin(2pi·f)·20 away, and fade in step
				// with timer. The sides swap when f+0.2 passes a whole number, first at frame 24.
				if (typesb[3] && typesb[7] && typesb[8])
				{
					graphic = new Rectangle();
					graphic2 = new Rectangle();
					if (frame % 1 == 0)
					{
						float f = frame / 30f;
						int side = (int)(f + 0.2f) % 2;
						float opaq = Math.Min(timer / 60f, 1);
						Vector2 side2 = AngleToVector(AngleTo(Vector2.Zero, speed) + MathHelper.PiOver2);
						Vector2 pos = side2 * (float)Math.Sin(f * MathHelper.Pi * 2) * 20 * opaq;
						int particlelife = 20;
						if (GetGraphicMode() == GraphicMode.Simple)
						{
							particlelife = 15;
						}
						if (GetGraphicMode() == GraphicMode.Ugly)
						{
							particlelife = 10;
						}
						for (int i = -1; i <= 1; i += 2)
						{
							int j = i;
							if (side == 1)
							{
								j = -j;
							}
							Vector2 randvector = Vector2.One;
							// Rejection sampling: random vectors are drawn until one falls inside
							// the unit circle, which then sets the particle drift.
							while (Main.DistanceSq(Vector2.Zero, randvector) >= 1)
							{
								randvector = new Vector2(RandUnit(), RandUnit());
							}
							for (int k = 0; k < 2; k++)
							{
								Color c;
								// The colour is white when exactly one of j == -1 and k == 0
								// holds, so each pair holds one white and one black particle.
								if (j == -1 ^ k == 0)
								{
									c = Color.White;
								}
								else
								{
									c = Color.Black;
								}
								Particle p = new Particle(position + pos * j, randvector / 4, 13, opaq * (0.4f - k * 0.1f), 0, c, c, 0, particlelife - k * 3, 4);
								p.draw = true;
							}
						}
					}
				}
				else if (!(typesb[2] && typesb[5] && typesb[9]))
				{
					// Sparkles come every frame, or every second frame if flag 9, 1 or 3 is set.
					// Each burst tries up to three times and stops at the first try that returns
					// true.
					if (!typesb[9] && !typesb[1] && !typesb[3] || frame % 2 == 0)
					{
						int num = 1;
						if (typesb[9] && typesb[4] && typesb[7])
						{
							num = 2;
						}
						for (int i = 0; i < num; i++)
						{
							bool done = false;
							for (int j = 0; j < 3; j++)
							{
								if (!done)
								{
									sparkletimer++;
									done = AddSparklesSavant(position, types, numtypes, sparkletimer, opacity, typesb, trailcolor);
								}
							}
						}
					}
				}
				if (illuminate)
				{
					angle += 0.4f;
				}
				scale *= opacity;
				scale2 *= opacity;
				// Sprites are scaled back to a height of 32. The 32×16 strip is doubled, which
				// cancels its xscale of 0.5 and leaves scale at opacity.
				if (graphic.Height > 0)
				{
					scale *= 32f / graphic.Height;
				}
				if (graphic2.Height > 0)
				{
					scale2 *= 32f / graphic2.Height;
				}
				if (timer <= 0 || (position.Y < -200 && !loopvertically))
				{
					delete = true;
				}
				// Only typesb[8] without flags 9 or 5 survives leaving the screen and wraps
				// through Loop. All other shots hit once and are deleted when off screen.
				bool rr = false;
				if (typesb[8])
				{
					rr = true;
				}
				if (typesb[9] || typesb[5])
				{
					rr = false;
				}
				if (!rr && !OnScreen(position))
				{
					Collision(false);
					delete = true;
				}
				else
				{
					position = Loop(position);
				}
				// The normal enemy check is skipped only for the 2+5+9 combination, which deals
				// its damage on the instant path. The tags are added before the call that receives
				// them.
				if (!typesb[2] || !typesb[5] || !typesb[9])
				{
					if (typesb[3])
					{
						if (isslice)
						{
							collisioninfo.Add("slice:1");
						}
					}
					if (lightningbased)
					{
						collisioninfo.Add("electric:1");
					}
					if (typesb[9])
					{
						collisioninfo.Add("plasma:1");
					}
					if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0)
					{
						Collision(true);
					}
				}
				if (trailparticle != null)
				{
					if (isslice && frame % 10 == 0)
					{
						trailparticle.position2 = position;
						trailparticle.deletetime = 10;
						SetLaser();
					}
				}
				// typesb[2] without typesb[9] adds two glow particles every third timer tick,
				// unless typesb[5] and typesb[7] are both set. Their colour is red, or the shot
				// colour if it is not white, or yellow with typesb[5].
				if (typesb[2] && timer % 3 == 0 && !typesb[9])
				{
					if (!typesb[5] || !typesb[7])
					{
						if (auraparticles == null)
						{
							auraparticles = new List<Particle>();
						}
						Color c = new Color(1f, 0, 0);
						if (color != Color.White)
						{
							c = color;
						}
						else if (typesb[5])
						{
							c = Color.Yellow;
						}
						Particle p = new Particle(position, speed, 0, 0, radius * 0.15f, Color.Lerp(c, Color.White, 0.5f), new Color(c, 0), RandUnit() * 3, 10, Vector2.One, Vector2.One, angle, 3);
						p.draw = true;
						p.colorbias = 0.7f;
						auraparticles.Add(p);
						p = new Particle(position, speed, 0, 0, radius * 0.12f, Color.White, new Color(c, 0), RandUnit() * 3, 10, Vector2.One, Vector2.One, angle, 3);
						p.draw = true;
						p.colorbias = 0.7f;
						auraparticles.Add(p);
					}
				}
				// Glow particles are moved onto the shot every frame, so they follow it instead of
				// drifting with their own speed.
				if (auraparticles != null)
				{
					for (int i = 0; i < auraparticles.Count(); i++)
					{
						auraparticles[i].position = position;
					}
				}
				if (trailparticle != null)
				{
					trailparticle.position2 = position;
				}
				frame++;
			}
		}
	}
}
