/*
 * Runs one frame of behaviour for this enemy, in a fixed order: it turns the aim toward the
 * nearest player, adds looping sounds and aura particles, then advances one of two movement
 * cycles. Variants that dash use chargepercent, dashpercent and stunpercent as a charge → dash →
 * stun state machine. Every other variant runs the travel/attack cycle, which uses traveltime,
 * attackcounter and numshots. The local sepcharacteristics decides which of the two cycles writes
 * speed. Terrain contact, contact damage and the type 2 self-destruct then adjust the state. After
 * base.Update, both aura particle lists are shifted by the final speed so they stay with the
 * enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Exchikke : Enemy
		{
			public override void Update()
			{
				// The first Update stores the spawn point as rangecenter, with the horizontal
				// camera offset removed. The later leash checks subtract the same offset from
				// position, so both sides of the distance test are in the same camera-relative
				// frame.
				if (!rangeset)
				{
					rangeset = true;
					rangecenter = position - new Vector2(camera, 0);
				}

				// Each frame the aim turns toward the player by a fixed 0.015 rad. WrapAngle makes
				// it turn the short way across ±π: if shootangle is -3.1 and the target is 3.1,
				// the raw difference is -6.2, which wraps to about +0.08, so the step is +0.015.
				// Because only the sign is used, the aim jitters by ±0.015 once it lines up.
				float shootanglewant = AngleTo(position, GetNearestPlayer(position));
				shootangle += Math.Sign(MathHelper.WrapAngle(shootanglewant-shootangle))*0.015f;

				if (shadow)
				{
					// The looping shadow sound is created once and kept in a field. Later frames
					// only change its pitch, volume and pan, and they leave the previous settings
					// when the player is out of earshot (volume at or below 0.01).
					if (sound == null)
					{
						sound = Sound.Play("shadow", 0, RandUnit(), true, position, true);
					}
					float volume = Sound.GetVolumeMultPlayerProximity(position, 200, 400);
					if (volume > 0.01f)
					{
						float pitch = -0.3f;
						pitch += RandUnit() * 0.2f;
						sound.Pitch = pitch;
						sound.Volume = volume * 0.4f * Sound.soundvolume * Sound.soundvolumemult;
						// Lerp with amount 3 extrapolates past the enemy, to nearest + (position -
						// nearest) * 3. An enemy 50 px to the player's right is panned as if it
						// were 150 px away, which widens the stereo effect.
						sound.Pan = Sound.GetPan(Vector2.Lerp(GetNearestPlayer(position), position, 3));
					}
				}

				if (exalted)
				{
					// The sun sound repeats every brickheight frames. It is skipped when the
					// proximity volume is negligible.
					if (frame % brickheight == 0)
					{
						float volume = Sound.GetVolumeMultPlayerProximity(position, 200, 400);
						if (volume > 0.01f)
						{
							Sound.Play("sun", volume * 0.4f, 0.9f + RandUnit() * 0.1f, true, position);
						}
					}
				}

				// && binds tighter than ||, so this condition reads (enemytype 0 with version > 0)
				// or shadow or exalted. While HixantSucking() is true, sparktimer stops advancing,
				// so these particles pause.
				if (enemytype == 0 && version > 0 || shadow || exalted)
				{
					if (!HixantSucking())
					{
						sparktimer++;
						if (sparktimer % 5 == 0)
						{
							// Only one effect is chosen per tick, with shadow first, then exalted,
							// then version 1. Plain type 0 with any other version gets nothing
							// here. The colour overrides apply in order, so grayscaled always ends
							// up white.
							if (shadow)
							{
								Color c = Color.Red;
								if (element == 1)
								{
									// totalframes % 180 gives 0–179, which doubles to 0–358 and
									// shifts to -40–318, so the hue runs from about 1.11 down to
									// 0.12 over each 180 frames. At totalframes 20 the term is 0,
									// so the hue is 1.
									c = HSV(1 - (((int)(totalframes % 180) * 2) - 40) / 360f, 1, 1);
								}
								if (Enemy.Randomized)
								{
									c = HSV(GetRandomHue(), 1, 1);
								}
								if (grayscaled)
								{
									c = Color.White;
								}
								Particle p = new Particle(position, Vector2.Zero, 11, 3, 0, c, new Color(c, 0), 0, 40, new Vector2(0, 1), new Vector2(1, 1), RandAngle(), 5);
								auraparticles2.Add(p);
							}
							else if (exalted)
							{
								Color c = Color.Yellow;
								if (element == 1)
								{
									c = HSV(1 - (((int)(totalframes % 180) * 2) - 40) / 360f, 1, 1);
								}
								if (Enemy.Randomized)
								{
									c = HSV(GetRandomHue(), 1, 1);
								}
								if (grayscaled)
								{
									c = Color.White;
								}
								Particle p = new Particle(position, AngleToVector(RandAngle()) * 0.5f, 12, 0, 2.3f, c, Color.TransparentWhite, 0, 40, new Vector2(1, 1), new Vector2(1, 1), frame / 30f, 5);
								auraparticles2.Add(p);
							}
							else if (version == 1)
							{
								Color c = new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble());
								if (Enemy.Randomized)
								{
									c = HSV(GetRandomHue() + RandUnit() * 0.1f, (float)rand.NextDouble(), 1);
								}
								Particle p2 = new Particle(position, Vector2.Zero, 3, version * 1.5f, 0, Color.Black, c, rand.Next(-5, 6), 40, new Vector2(1, 1), new Vector2(1, 0), RandAngle(), 3);
								auraparticles2.Add(p2);
							}
						}
					}
				}

				// Type 1 emits on every fourth value of sparktimer. It advances its own sparktimer
				// at the end of this block, even while HixantSucking() is true.
				if (enemytype == 1)
				{
					if (sparktimer % 4 == 0 && !HixantSucking())
					{
						if (element == 0)
						{
							ParticleSp p;
							// rand.Next(0, 3) is 1 or 2 two times out of three, so version 2+ fire
							// auras use the water sprite, shifted down 80 px on its sheet, most of
							// the time.
							if (version >= 2 && rand.Next(0, 3) > 0)
							{
								p = new ParticleSp(ParticleSpType.Water);
								p.graphics.Y += 80;
							}
							else
							{
								p = new ParticleSp(ParticleSpType.Fire);
								if (version == 2)
								{
									p.color = new Color(128, 128, 128);
								}
							}
							p.position = position;
							p.scale = Vector2.One * 1;
							// In sunshine out of water the flame doubles in size. Version 1 and 2+
							// multiply it again below.
							if (IsWeather(WeatherEffect.Sunny) && !underwater)
							{
								p.scale *= 2;
							}
							p.scaleadd = new Vector2(-0.02f, 0);
							p.deletetime = 1;
							p.layer = 0; 
							if (Enemy.Randomized)
							{
								p.color = HSV(GetRandomHue(), 0.5f, 1);
							}
							p.wrap = true;
							p.speed = AngleToVector(RandAngle())*RandUnit();
							if (version == 1)
							{
								p.graphics.Y += 40;
								p.scale *= 1.2f;
							}
							// Versions 2+ reshape the particle into a wide streak at a random
							// angle: X starts at 3 and shrinks by 0.2 per frame, while Y grows by
							// 0.2 per frame.
							if (version >= 2)
							{
								p.scale *= 2;
								p.deletetime = 15;
								p.scaleadd.Y = 0.2f;
								p.scale.X = 3;
								p.scaleadd.X = -0.2f;
								p.deletetime = 10;
								p.angle = RandAngle();
							}
							auraparticles.Add(p);
							// In sunshine, every twelfth tick, a glow particle is added together
							// with two ray particles. The second ray is rotated by π, so the pair
							// points in opposite directions.
							if (IsWeather(WeatherEffect.Sunny) && !underwater && sparktimer % 12 == 0 && !Enemy.Randomized)
							{
								Particle p2 = new Particle(position, Vector2.Zero, 3, 3, 0, Color.Black, new Color(255, rand.Next(100, 255), rand.Next(0, 100), 255), rand.Next(-5, 6), 40);
								auraparticles2.Add(p2);
								float angle = RandAngle();
								for (int i = 0; i < 2; i++)
								{
									p2 = new Particle(position, Vector2.Zero, -1, 0.8f, 0.8f, Color.White, new Color(1, 1, 0.5f, 0), RandUnit() * 0.3f, rand.Next(30, 40), new Vector2(0.3f, 0.3f), new Vector2(1, 0.7f), angle, 3);
									p2.draw = true;
									p2.colorbias = 0.7f;
									p2.rect = new Rectangle(641, 513, 254, 62);
									p2.origin = new Vector2(2, 30);
									auraparticles2.Add(p2);
									angle += (float)Math.PI;
								}
							}
						}
						// The element 1 drop starts at 0.12 scale and grows 0.12 per frame in Y
						// and half that in X. Rain or being underwater doubles it.
						if (element == 1)
						{
							ParticleSp p;
							p = new ParticleSp(ParticleSpType.Water);
							p.position = position;
							p.scale = Vector2.One * 0.12f;
							p.scaleadd = Vector2.One * 0.12f;
							p.scaleadd.X /= 2;
							p.deletetime = 1;
							p.layer = 0;
							p.wrap = true;
							p.speed = AngleToVector(RandAngle()) * RandUnit();
							if (underwater || IsWeather(WeatherEffect.Rain))
							{
								p.scale *= 2;
							}
							if (version == 1)
							{
								p.graphics.Y += 80;
								p.scale *= 1.2f;
							}
							if (version >= 2)
							{
								p.scale *= 2;
								p.speed /= 3;
								p.angle = RandAngle();
								p.scaleadd.Y *= 2;
								p.scale.X = 2;
								p.scale.Y = 1;
								p.scaleadd.X = -0.05f;
								p.deletetime = 10;
							}
							if (Enemy.Randomized)
							{
								p.color = HSV(GetRandomHue(), 0.5f, 1);
							}
							auraparticles.Add(p);
							if (underwater || IsWeather(WeatherEffect.Rain))
							{
								if (sparktimer % 12 == 0 && !Enemy.Randomized)
								{
									Particle p2 = new Particle(position, Vector2.Zero, 3, 3, 0, Color.Black, new Color(rand.Next(0, 100), rand.Next(100, 255), 255, 150), rand.Next(-5, 6), 40);
									auraparticles2.Add(p2);
								}
							}
						}
						if (element == 2)
						{
							if (version < 2)
							{
								Color c = ElementColor(1);
								float rotation = rand.Next(0, 2) * 2 - 1;
								rotation *= (float)Math.PI / 4;
								rotation = frame;
								// Versions below 2 emit a ParticleTornado that is brickheight
								// tall, with its rotation taken from the frame counter and its
								// width halved.
								ParticleTornado p = new ParticleTornado(position, rotation, brickheight, 0.5f, c, true);
								p.particlewidth *= 0.5f;
								p.spinwidth = 0.75f;
								auraparticles.Add(p);
							}
							if (version >= 2)
							{
								// Versions 2+ choose an Earth or Wind sprite 50/50 instead of a
								// tornado. The particle is stretched like the fire streak but
								// lives 30 frames.
								ParticleSp p = new ParticleSp(rand.Next(0, 2) == 0 ? ParticleSpType.Earth : ParticleSpType.Wind);
								p.position = position;
								p.scale = Vector2.One * 0.12f;
								p.deletetime = 1;
								p.layer = 0;
								p.wrap = true;
								p.angle = RandAngle();
								p.scaleadd.Y = 0.2f;
								p.scale.X = 2;
								p.scale.Y = 1;
								p.scaleadd.X = -0.05f;
								p.deletetime = 30;
								p.graphics.Y += 40;
								auraparticles.Add(p);
							}
							// This sits inside the sparktimer % 4 gate, so the extra
							// element-coloured spark needs both a multiple-of-4 tick and an even
							// frame.
							if (version > 0 && frame % 2 == 0)
							{
								auraparticles.Add(new Particle(position, AngleToVector(RandAngle()), 2, 3, 0, ElementColor(1), ElementColor(1), 3, rand.Next(20, 40), 3));
							}
						}
					}
					sparktimer++;
				}

				// Type 2 gives off smoke every frame. Every fourth frame it adds two flicker
				// particles. Underwater or in stopped time, their end colour has zero alpha so
				// they fade out.
				if (enemytype == 2)
				{
					Vector2 s = new Vector2(0.5f, 1);
					if (!HixantSucking())
					{
						new Particle(position + AngleToVector(RandAngle()) * 6, new Vector2(0, -(float)rand.NextDouble() * 3), 0, (float)rand.NextDouble(), 0, new Color(255, 255, 255, 100), Color.Black, 0, rand.Next(20, 80), s, s, 0, 3);
						if (frame % 4 == 0)
						{
							Color c = Color.Red;
							if (version > 0)
							{
								c = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 0);
							}
							if (underwater || stoptime > 0)
							{
								c.A = 0;
							}
							Particle p = new Particle(position, Vector2.Zero, 0, 0, 2, Color.White, c, 0, 20, 3);
							auraparticles.Add(p);
							p = new Particle(position, Vector2.Zero, 0, 0, 1, Color.Lerp(c, Color.White, 0.5f), new Color(c, 0), 0, 20, 3);
							auraparticles.Add(p);
						}
						if (frame % 15 == 0)
						{
							if (version > 0)
							{
								// a advances 2.5° per frame and orients all three stacked
								// particles the same way. Each stack appears at a random point 10
								// px from the centre.
								float a = MathHelper.ToRadians(frame * 2.5f);
								if (!underwater && stoptime == 0)
								{
									Color c = Color.Red;
									Color hp = Color.Green;
									if (Enemy.Randomized)
									{
										c = HSV(GetRandomHue(), 1, 1);
										hp = HSV(GetRandomHue() + 0.33f, 1, 1);
									}
									else if (version == 2)
									{
										// Version 2 swaps the two layer colours every 15 frames:
										// frame % 30 < 15 selects green over magenta, and the
										// other half selects the reverse.
										if (frame % 30 < 15)
										{
											c = new Color(0, 255, 0);
											hp = new Color(255, 0, 255);
										}
										else
										{
											hp = new Color(0, 255, 0);
											c = new Color(255, 0, 255);
										}
									}
									Vector2 pos = position + AngleToVector(RandAngle()) * 10;
									new Particle(pos, Vector2.Zero, 14, 0, 2, c, new Color(255, 255, 128, 0), 2, brickheight, Vector2.One, Vector2.One, a, 5);
									new Particle(pos, Vector2.Zero, 14, 0, 2, Color.White, new Color(255, 0, 0, 0), 2, 20, Vector2.One, Vector2.One, a, 3);
									new Particle(pos, Vector2.Zero, 14, 0, 1.5f, hp, Color.Black, 2, brickheight, Vector2.One, Vector2.One, a, 3);
								}
							}
						}
					}

					// Every other frame a new random offset of length 1.5 is chosen (0.375
					// underwater or in stopped time). The aura loop at the end adds this offset so
					// the aura shakes.
					if (frame % 2 == 0)
					{
						offset = AngleToVector(RandAngle())*1.5f;
						if (underwater || stoptime > 0)
						{
							offset /= 4;
						}
					}
				}

				if (sparktimer % 8 == 0 && enemytype == 0 && version == 3)
				{
					new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 30, Vector2.Zero, 2, 1, 0, Color.White, Color.White, RandUnit() * 4, 20);
				}

				// Outside its dash, an exalted enemy collapses its collision shape to a single
				// circle of radius 25. During the dash the branch below clears and rebuilds the
				// lists after this step, so they then hold four circles.
				if (exalted)
				{
					if (collisionradius.Count() > 0)
					{
						collisionradius.Clear();
						collisionradius.Add(25);
						collisionoffset.Clear();
						collisionoffset.Add(Vector2.Zero);
					}
				}

				// Stays true when the normal travel/attack cycle should run and set speed from
				// speedraw * traveltime. Dash states set it false because they write speed
				// themselves.
				bool sepcharacteristics = true;
				if (exalteddashtimer > 0)
				{
					float anglewant = AngleTo(position, GetNearestPlayer(position));
					float max = 0.012f;
					// speedraw is rotated toward the player by at most 0.012 rad per frame, then
					// multiplied by 8 to give speed.
					speedraw = RotateVectorAroundPoint(speedraw, Vector2.Zero, MathHelper.Clamp(MathHelper.WrapAngle(anglewant - AngleTo(Vector2.Zero, speedraw)), -max, max));
					sepcharacteristics = false;
					speed = speedraw * 8;
					// Draining 1/70 per frame, a full timer of 1 lasts 70 frames.
					exalteddashtimer -= 1 / 70f;
					if (exalteddashtimer < 0)
					{
						exalteddashtimer = 0;
					}
					// sin(timer·π) peaks at the midpoint, with a 5% floor added. At timer 0.5 the
					// scale is 1, so the ring radius is 70 px. At the ends sin is 0, so the scale
					// is 0.05 and the radius is 3.5 px.
					float scale = (float)Math.Sin(exalteddashtimer * (float)Math.PI);
					scale += (1 - scale) * 0.05f;
					collisionoffset.Clear();
					collisionradius.Clear();
					int amt = 4;
					// Four points sit 90° apart and spin frame/15 rad per frame. Each one becomes
					// a collision circle of radius 15 and also makes its own CollisionRadiusPlayer
					// call.
					for (int i = 0; i < amt; i++)
					{
						Vector2 pos = position + AngleToVector(i * (float)Math.PI * 2 / amt + frame / 15f) * scale * 70;
						collisionoffset.Add(pos - position);
						collisionradius.Add(15);
						Particle p = new Particle(pos, speedraw * -2, 4, 0.5f, 0.5f, Color.White, Color.Yellow, 0, 10, new Vector2(1, 0.7f), new Vector2(1, 0), AngleTo(Vector2.Zero, speed), 0);
						p.draw = true;
						p = new Particle(pos, speedraw * -2, 4, 0.7f, 0.2f, Color.White, Color.Yellow, 0, 3, 0);
						p.draw = true;
						collisioninfo.Add("plasma:2");
						CollisionRadiusPlayer(pos, 10, 15, this);
					}
				}
				else if ((enemytype == 3 || enemytype == 2) && version > 0 || (enemytype == 0 && version == 3) || exalted)
				{
					// These variants run a dash state machine. The states are checked in order:
					// stun, then charge, then dash, then idle. The idle state picks travel legs
					// and may start a charge.
					if (isDashing)
					{
						// Type 0 version 3 already advances sparktimer in the aura block above, so
						// it skips the increment here.
						if (!(enemytype == 0 && version == 3))
						{
							sparktimer++;
						}

						if (sparktimer % 8 == 0 && enemytype == 3)
						{
							new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 30, Vector2.Zero, 2, 1, 0, Color.White, Color.White, RandUnit() * 4, 20);
						}

						Color c;
						if (enemytype == 2)
						{
							float r = (float)rand.NextDouble();
							c = new Color(r, 1 - r, r, 0.8f);
						}
						else if (version == 3)
						{
							c = HSV(frame / 30f, 0.5f, 1, 0.8f);
						}
						else if (exalted)
						{
							c = Color.Yellow;
						}
						else
						{
							c = new Color(1, (float)rand.NextDouble() * 0.5f + 0.5f, 0.5f, 0.5f);
						}
						// A stun drains 1/60 per frame, so it lasts 60 frames from 1. speed is not
						// rewritten, so the enemy keeps the reversed unit speed set on wall
						// impact.
						if (stunpercent > 0)
						{
							stunpercent -= 1 / 60f;
							sepcharacteristics = false;
						}
						else if (chargepercent > 0)
						{
							// Each particle starts chargepercent * 200 * scale px away and moves
							// -offset/20 per frame with a 20-frame life, so it reaches the centre
							// just as it expires. The ring closes in as the charge falls.
							sepcharacteristics = false;
							float angle = RandAngle();
							float scale = 1;
							if (enemytype == 2)
							{
								scale = 2;
							}
							Vector2 offset = AngleToVector(angle) * chargepercent * 200 * scale;
							new Particle(position + offset, -offset / 20, 0, scale, 0, shadow ? Color.Black : Color.White, c, 0, 20, new Vector2(1, 0), Vector2.One, angle, 3);
							if (!shadow)
							{
								angle = frame;
								// The ten inward streaks become more opaque as the charge runs
								// down. At chargepercent 0.9 the opacity is 0.5; below 0.8 it is
								// above 1.
								float opacity = (1 - chargepercent) * 5;
								for (int i = 0; i < 10; i++)
								{
									offset = AngleToVector(angle) * chargepercent;
									if (exalted)
									{
										offset *= 400;
									}
									else if (enemytype == 2)
									{
										offset *= 300;
									}
									else
									{
										offset *= 150;
									}
									new Particle(position + offset, AngleToVector(angle) * -300 / 60, 4, 1, 1, new Color(1, 1, 1, opacity), new Color(c, opacity), 0, 5, new Vector2(0.2f, 1), new Vector2(0, 1), angle, 0);
									angle += (float)Math.PI * 2 / 10;
								}
							}
							chargepercent -= 1 / 60f;
							// During the 60-frame charge the enemy backs away from its target at a
							// speed that falls to zero as chargepercent drains.
							speed = speedraw * chargepercent * -1;
							// When the charge ends the dash begins at full strength. exalteddashed
							// is reset here so the exalted ring fires once per dash.
							if (chargepercent <= 0)
							{
								dashpercent = 1;
								ShakeScreen(10, 5);
								Sound.Play("laser4", 1, 0, true, position);
								exalteddashed = false;
								if (exalted)
								{
									for (int i = 0; i < 20; i++)
									{
										new Particle(position, AngleToVector(angle) * 20, 4, 1, 2, Color.White, new Color(c, 0), 0, 15, new Vector2(1, 0.3f), new Vector2(1, 0), angle, 0);
										angle += (float)Math.PI / 10;
									}
								}
							}
						}
						else if (dashpercent > 0)
						{
							sepcharacteristics = false;
							// Exalted dashes drain in 60 frames. Once dashpercent falls below
							// 0.75, after about 16 frames, they start the 70-frame ring attack
							// above. Other variants drain over 120 frames.
							if (exalted)
							{
								dashpercent -= 1 / 60f;
								if (dashpercent < 0.75f && !exalteddashed)
								{
									exalteddashed = true;
									exalteddashtimer = 1;
									Sound.Play("laser4", 1, 1, true, position);
									Sound.Play("shine", 1, 1, true, position);
									Sound.Play("shine", 1, -1, true, position);
								}
							}
							else
							{
								dashpercent -= 1 / 120f;
							}
							// Dash speed starts at 8 px per frame (12 for version 3) and falls
							// linearly to zero.
							speed = speedraw * dashpercent * 8;
							if (version == 3)
							{
								speed *= 1.5f;
							}
							if (frame % 2 == 0)
							{
								// The trail fades in the last half of the dash: dashpercent 0.3
								// gives clamp(0.6) * 0.8 = 0.48.
								float opacity = MathHelper.Clamp(dashpercent * 2, 0, 1) * 0.8f;
								new Particle(position, Vector2.Zero, 4, opacity, opacity, Color.White, c, 0, 20, new Vector2(1, 0.7f), new Vector2(1, 0), AngleTo(Vector2.Zero, speed), 3);
							}
						}
						else
						{
							// When a travel leg ends, the counter goes down once, or twice when
							// the player is within 350 px or when version ≥ 3 on a type other than
							// 0. The next leg lasts 0.9 + RandUnit() * 0.1.
							if (traveltime <= 0)
							{
								if (!(enemytype == 0 && version == 3))
								{
									int attackrange = 350;
									attackcounter--;
									traveltime = 0.9f + RandUnit() * 0.1f;
									if (DistanceSq(position, GetNearestPlayer(position)) < attackrange * attackrange || (version >= 3 && enemytype != 0))
									{
										attackcounter--;
									}
									bool skip = false;
									// The line-of-sight test steps from the player back toward the
									// enemy 4 px at a time. For a distance of 10, it samples at
									// 10, 6 and 2. Any terrain hit cancels the charge. The NaN
									// check covers normalizing a zero vector when the enemy sits
									// on the player.
									if (attackcounter < 0 && player.alive)
									{
										Vector2 check = GetNearestPlayer(position) - position;
										check.Normalize();
										if (float.IsNaN(check.X))
										{
											check = new Vector2(0, 1);
										}
										float d = Distance(GetNearestPlayer(position), position);
										bool collide = false;
										for (; d > 0 && !collide; d -= 4)
										{
											if (TerrainCheckCamera(position + check * d))
											{
												collide = true;
											}
										}
										if (!collide && !HixantExists())
										{
											chargepercent = 1;
											attackcounter = 3;
											speedraw = GetNearestPlayer(position) - position;
											speedraw.Normalize();
											if (float.IsNaN(speedraw.X))
											{
												speedraw = new Vector2(0, 1);
											}
											// In the database view the dash is forced horizontal
											// toward the middle of the screen, with vertical
											// motion cut to a third. On the right half, (0.6, 0.8)
											// becomes (-1, 0.267), which normalizes to about
											// (-0.966, 0.258).
											if (inDatabase)
											{
												speedraw.X = 1;
												if (position.X > playwidth / 2)
												{
													speedraw.X = -1;
												}
												speedraw.Y /= 3;
												speedraw.Normalize();
											}
											Sound.Play("charge", 1, 1, true, position);
											skip = true;
										}
									}

									if (!skip)
									{
										// In Mission mode a hostile enemy outside its leash heads
										// back toward rangecenter, scattered by up to RandUnit() *
										// 0.5 rad. Otherwise it wanders toward the player within
										// -50..49°, or in any direction if the player is dead.
										if (gamemode == GameMode.Mission && !inDatabase && !isFriendly && DistanceSq(position - new Vector2(camera, 0), rangecenter) > range * range)
										{
											float anglewant = AngleTo(position - new Vector2(camera, 0), rangecenter);
											traveldirection = anglewant + RandUnit() * 0.5f;
										}
										else if (player.alive)
										{
											traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
										}
										else
										{
											traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
										}
										// The added (0, -0.3) biases every wander leg toward
										// negative Y.
										speedraw = AngleToVector(traveldirection) + new Vector2(0, -0.3f);
									}
								}
							}
						}
					}
				}
				// This is where type 0 version 3 leaves dash mode once all three timers have run
				// out, so it rejoins the normal cycle below.
				if (dashpercent <= 0 && chargepercent <= 0 && stunpercent <= 0 && enemytype == 0 && version == 3)
				{
					isDashing = false;
				}

				if (sepcharacteristics)
				{
					// traveltime drains 1/60 per frame. When it runs out outside a dash, the enemy
					// either fires or counts down and starts a new leg.
					if (traveltime <= 0 && !isDashing)
					{
						bool attacking = false;
						if (enemytype <= 1 || shadow)
						{
							// At attackcounter 0 the enemy first charges until chargepercent
							// reaches 1, which sets numshots. It then fires one volley per frame:
							// traveltime is not reset while attacking, so the gate stays open
							// until numshots runs out.
							if (attackcounter <= 0)
							{
								attacking = true;
								if (numshots > 0 && !HixantExists())
								{
									if (Enemy.Randomized && element != 2)
									{
										PandemoniumShot(0, version, position, AngleTo(position, GetNearestPlayer(position)), true);
									}
									else
									{
										if (shadow)
										{
											// The shadow volley sends three homing shots at the
											// aim and at ±2 rad. The sound pairs are delayed 0, 5
											// and 10 frames.
											new ExchikkeHomingShot(2, position, AngleToVector(shootangle), this, true);
											new ExchikkeHomingShot(2, position, AngleToVector(shootangle - 2), this, true);
											new ExchikkeHomingShot(2, position, AngleToVector(shootangle + 2), this, true);
											for (int i = 0; i < 3; i++)
											{
												Sound.PlayDelayed("pulse", 0.5f, 0, true, position, false, true, i * 5);
												Sound.PlayDelayed("demonblast", 1, 1, true, position, false, true, i * 5);
											}
										}
										else if (enemytype == 0)
										{
											if (version == 0)
											{
												Sound.Play("shot2", 1, -0.5f, true, position);
												Sound.Play("shot2", 1, 0.5f, true, position);
												new ExchikkeHomingShot(0, position, AngleToVector(shootangle), this);
											}
											else if (version == 1)
											{
												for (int i = 0; i < 2; i++)
												{
													Sound.PlayDelayed("shot2", 1, -0.5f, true, position, false, false, i * 10);
													Sound.PlayDelayed("shot2", 1, 0.5f, true, position, false, false, i * 10);
												}
												// Version 1 fires two homing shots 0.7 rad on either
												// side of the aim, with both sound pairs repeated 10
												// frames apart.
												new ExchikkeHomingShot(1, position, AngleToVector(shootangle - 0.7f), this);
												new ExchikkeHomingShot(1, position, AngleToVector(shootangle + 0.7f), this);
											}
											else if (version == 3)
											{
												InvertExplosion(0.5f, 30);
												for (int i = 0; i < 6; i++)
												{
													// Version 3 fires six delta shots 60° apart, in
													// absolute directions rather than aimed.
													new ExchikkeDeltaShot(2, position, AngleToVector(MathHelper.ToRadians(i * 360 / 6)), this);
												}
												Sound.Play("shot4", 1, 0, true, position);
												Sound.Play("konthetlaser", 1, 0, true, position);
											}
										}
										else
										{
											if (element == 0)
											{
												// The shot sound plays only on every fifth volley.
												if (numshots % 5 == 0 && version < 2)
												{
													Sound.Play("shot2", 0.7f, -0.3f, true, position);
												}
												// numshots starts at 20 + version * 30 and is
												// decremented after each volley, so 19 + version *
												// 30 is the second volley. In sunshine that volley
												// adds a sun explosion to the aura.
												if (numshots == 19 + version * 30 && IsWeather(WeatherEffect.Sunny))
												{
													List<Particle> particles = SunExplosion(position, 80);
													foreach (Particle p in particles)
													{
														auraparticles.Add(p);
													}
												}
												if (version == 3)
												{
													// Version 3 starts at 110 shots, so these bursts
													// land on the 11th volley (numshots 100) and the
													// 91st (numshots 20).
													if (numshots == 100 || numshots == 20)
													{
														InvertExplosion(0.5f, 20);
														Sound.Play("shot4", 1, 0, true, position);
														Sound.Play("konthetlaser", 1, 0, true, position);
														new ExchikkeMeteor(meteor, position, AngleToVector(shootangle) * 3 + new Vector2(0, -3), new Vector2(0, 0.05f), true, this);
														float angle = shootangle + MathHelper.PiOver2;
														for (int i = 0; i < 2; i++)
														{
															// The two boulders start 1.5 px per frame to either
															// side of the aimed launch. Both also get an upward
															// kick of 3 and a downward acceleration of 0.05 per
															// frame.
															ExchikkeBoulder b = new ExchikkeBoulder(position, AngleToVector(shootangle) * 3 + AngleToVector(angle) * 1.5f + new Vector2(0, -3), this);
															b.acceleration = new Vector2(0, 0.05f);
															angle += (float)Math.PI;
														}
													}
												}
												else
												{
													if (version == 0)
													{
														float shotspeed = (float)rand.NextDouble() * 2 + 1;
														if (IsWeather(WeatherEffect.Sunny) && !underwater)
														{
															shotspeed += 2;
														}
														new ExchikkeShot(0, position, AngleToVector(shootangle) * shotspeed + AngleToVector(RandAngle()) / 2, this);
													}
													else if (version == 1)
													{
														float shotspeed = (float)rand.NextDouble() * 2 + 2;
														float anglespeed = 0.5f;
														if (IsWeather(WeatherEffect.Sunny) && !underwater)
														{
															anglespeed = 1.5f;
														}
														new ExchikkeShot(0, position, AngleToVector(shootangle) * shotspeed + AngleToVector(frame) * anglespeed, this);
													}
													else
													{
														// Version 2 starts at 80 shots, so a boulder is
														// thrown at 72, 54, 36 and 18.
														if (numshots % 18 == 0)
														{
															Sound.Play("shot2", 1, -1, true, position);
															float shotspeed = (float)rand.NextDouble() * 3 + 2;
															new ExchikkeBoulder(position, AngleToVector(shootangle) * shotspeed + AngleToVector(RandAngle()) / 2 + new Vector2(0, -3), this);
														}
													}
												}
												// Versions 2+ in sunshine add one fast flame per
												// volley. The inner check passes here too, so the
												// speed falls between 3 and 5.
												if (IsWeather(WeatherEffect.Sunny) && !underwater && version > 1)
												{
													float shotspeed = (float)rand.NextDouble() * 2 + 2;
													if (IsWeather(WeatherEffect.Sunny) && !underwater)
													{
														shotspeed++;
													}
													new ExchikkeShot(0, position, AngleToVector(shootangle) * shotspeed + AngleToVector(frame) / 2, this);
												}
											}
											else if (element == 1)
											{
												bool skipblock = false;
												if (version == 3)
												{
													if (numshots == 55)
													{
														new ExchikkeFrozenOrb(position, position + AngleToVector(shootangle) * 350, 24, this);
													}
													skipblock = true;
												}
												else if (version == 2)
												{
													if (numshots % 9 == 0)
													{
														// The icicle spread widens as numshots falls. At
														// numshots 60, a is 0 and only one icicle flies; the
														// a != 0 test keeps it from being doubled. At 9, a
														// is 1.02 rad on each side.
														float a = (1 - numshots / 60f) * 1.2f;
														Sound.Play("shot2", 1, 1, true, position);
														Sound.Play("shing", 1, 1, true, position);
														float shotspeed = (float)rand.NextDouble() * 3 + 2;
														new ExchikkeIcicle(position, AngleToVector(shootangle + a), 0.025f, this);
														if (a != 0)
														{
															new ExchikkeIcicle(position, AngleToVector(shootangle - a), 0.025f, this);
														}
													}
													skipblock = true;
												}
												else if (!underwater && !IsWeather(WeatherEffect.Rain))
												{
													// Shots alternate sides on even and odd counts, and
													// the spread narrows as numshots falls. For version
													// 0, numshots 30 gives +1.0 rad and 29 gives about
													// -0.98. Version 1 halves the divisor and adds a
													// mirrored shot.
													float anglechange = 0;
													if (version == 0)
													{
														if (numshots % 2 == 0)
														{
															anglechange += numshots / 60f + 0.5f;
														}
														else
														{
															anglechange -= numshots / 60f + 0.5f;
														}
													}
													else
													{
														if (numshots % 2 == 0)
														{
															anglechange += numshots / 30f + 0.5f;
														}
														else
														{
															anglechange -= numshots / 30f + 0.5f;
														}
													}
													float shotspeed = (float)rand.NextDouble() * 0.5f + 2;
													if (numshots % 5 == 0)
													{
														Sound.Play("shot2", 0.7f, 0.3f, true, position);
													}
													new ExchikkeShot(1, position, new Vector2((float)Math.Cos(shootangle + anglechange) * shotspeed, (float)Math.Sin(shootangle + anglechange) * shotspeed), this);
													if (version == 1)
													{
														new ExchikkeShot(1, position, new Vector2((float)Math.Cos(shootangle + anglechange) * -shotspeed, (float)Math.Sin(shootangle + anglechange) * -shotspeed), this);
													}
													skipblock = true;
												}
												// The four-way spiral runs when no branch above set
												// skipblock, which is versions 0–1 in rain or
												// underwater. It also runs for versions 2+ in rain
												// or underwater.
												if (!skipblock || (version >= 2 && (underwater || IsWeather(WeatherEffect.Rain))))
												{
													if (numshots % 2 == 0)
													{
														for (int i = 0; i < 360; i += 90)
														{
															// On even counts, four shots 90° apart rotate by
															// numshots/60 × 90°. On every fourth count the
															// direction is mirrored. Shots move at half speed
															// when out of water.
															float anglea = numshots / 60f * MathHelper.ToRadians(90);
															anglea += MathHelper.ToRadians(i);
															if (numshots % 4 == 0)
															{
																anglea = -anglea;
															}
															float shotspeed = (float)rand.NextDouble() * 0.5f + 2;
															if (!underwater)
															{
																shotspeed /= 2;
															}
															new ExchikkeShot(1, position, new Vector2((float)Math.Cos(anglea) * shotspeed, (float)Math.Sin(anglea) * shotspeed), this);
														}
													}
													if (numshots % 4 == 0)
													{
														Sound.Play("shot2", 0.7f, 0.3f, true, position);
														Sound.Play("shot2", 0.7f, 0.7f, true, position);
													}
												}
											}
											else
											{
												if (Enemy.Randomized)
												{
													// Randomized wind below version 2 fires two
													// pandemonium shots straight up and down. Higher
													// versions fire four shots 90° apart, offset by 10°
													// or 80° at random.
													if (version < 2)
													{
														PandemoniumShot(0, version, position, -MathHelper.PiOver2, true);
														PandemoniumShot(0, version, position, MathHelper.PiOver2, false);
													}
													else
													{
														int offset = 10;
														if (rand.Next(0, 2) == 0)
														{
															offset = 80;
														}
														for (int i = 0; i < 4; i++)
														{
															PandemoniumShot(0, version / 2f, position, MathHelper.ToRadians((i * 90 + offset)), i == 0);
														}
													}
												}
												else
												{
													if (version == 3)
													{
														ExchikkeTornado t = new ExchikkeTornado(1, position, AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 7, this, false);
														t.super = true;
														// The super tornado flies at 7 px per frame toward
														// the player. explodeframes is the flight time to
														// the player's current spot: 350 px gives 50 frames.
														t.explodeframes = (int)(Distance(position, GetNearestPlayer(position)) / Distance(Vector2.Zero, t.speed));
														InvertExplosion(0.4f, 20);
														Sound.Play("shot4", 1, 0, true, position);
														Sound.Play("konthetlaser", 1, 0, true, position);
													}
													else if (version == 0)
													{
														int shotid = NewShotID();
														// Both vertical tornadoes share one shot ID.
														new ExchikkeTornado(1, position, new Vector2(0, 8), this, false).shotid = shotid;
														new ExchikkeTornado(1, position, new Vector2(0, -8), this, false).shotid = shotid;
													}
													else
													{
														int x = 0;
														if (version == 2)
														{
															// Version 2 offsets the cross by the player angle +
															// 45°, so the four tornadoes fly at +45, +135, +225
															// and +315 degrees from the aim, leaving the direct
															// line open.
															x = (int)MathHelper.ToDegrees(AngleTo(position, GetNearestPlayer(position))) + 45;
														}
														int shotid = NewShotID();
														for (int i = 0; i < 4; i++)
														{
															new ExchikkeTornado(1, position, AngleToVector(MathHelper.ToRadians(i * 90 + x)) * 8, this, version == 2).shotid = shotid;
														}
													}
												}
											}
										}
									}

									numshots--;
									// After the last volley the counter is reset. Version 3
									// outside Mission mode uses 6 - deltalevel * 4 and treats the
									// fraction as a chance: deltalevel 0.6 gives 3.6, so 3 or, 60%
									// of the time, 4. Other versions draw from Next(5, 7) or
									// Next(3, 5), whose upper bounds are exclusive.
									if (numshots <= 0)
									{
										chargepercent = 0;
										if (version == 3)
										{
											if (gamemode == GameMode.Mission)
											{
												attackcounter = 7;
												if (enemytype == 1 && element == 2)
												{
													attackcounter--;
												}
											}
											else
											{
												float attacks = 6 - deltalevel * 4;
												attackcounter = (int)attacks;
												if (rand.NextDouble() < attacks % 1)
												{
													attackcounter++;
												}
												if (enemytype == 1 && element == 2)
												{
													attackcounter--;
												}
											}
										}
										else
										{
											if (type == 0)
											{
												attackcounter = Main.rand.Next(5, 7);
											}
											else
											{
												attackcounter = Main.rand.Next(3, 5);
											}
										}
									}
								}
								else
								{
									// Once charged, the aim snaps exactly onto the player and
									// numshots is set for the volley. Element 1 uses brickheight
									// shots. Randomized enemies always fire once.
									if (chargepercent >= 1)
									{
										shootangle = AngleTo(position, GetNearestPlayer(position));
										if (enemytype == 0 || exalted || shadow)
										{
											numshots = 1;
										}
										else if (element == 0)
										{
											numshots = 20 + version * 30;
										}
										else if (element == 1)
										{
											numshots = brickheight;
										}
										else
										{
											numshots = 1;
										}
										if (Enemy.Randomized)
										{
											numshots = 1;
										}
									}
									else
									{
										if (!HixantExists())
										{												
											// Type 0 version 2 shifts both charge particles by
											// these two settings.
											int setting = 0;
											int setting2 = 0;
											if (enemytype == 0 && version == 2)
											{
												setting = 4;
												setting2 = 8;
											}
											// The charge grows 0.015 per frame, so it takes about
											// 67 frames to reach 1. A swelling particle spawns
											// each frame while the charge is at or below 0.1.
											// Every third frame a streak spawns whose opacity
											// falls as the charge rises.
											if (chargepercent <= 0.1f)
											{
												Particle p = new Particle(position, Vector2.Zero, 3 + setting2, (float)rand.NextDouble() * 3 + 4, 0, Color.TransparentBlack, ElementColor(0.4f), (float)rand.NextDouble() - 0.5f, 59, setting);
												p.colorbias = 1.3f;
											}
											chargepercent += 0.015f;
											chargeparticletimer++;
											if (chargeparticletimer >= 3)
											{
												float p2angle = MathHelper.ToRadians(rand.Next(0, 360));
												float opacity = (float)((rand.NextDouble() * 8 + 6) * (1-chargepercent));
												Particle p2 = new Particle(position, Vector2.Zero, 4 + setting2, opacity, opacity, Color.Black, ElementColor(1), (float)rand.NextDouble() - 0.5f, 30, new Vector2(1, 1 / 50f), new Vector2(1, 0), p2angle, setting);
												chargeparticletimer = 0;
											}
										}
									}
								}
							}
						}
						// Outside an attack, the counter goes down once per leg. For type 0,
						// shadow and exalted, it stops at 1 until the player is 200–500 px away.
						// For type 1 it stops at 1 until the player is within √(300² +
						// version·100²): version 2 gives about 332 px.
						if (!attacking)
						{
							float dif = DistanceSq(position, GetNearestPlayer(position));
							if (version == 3 || enemytype == 2)
							{
								attackcounter--;
							}
							else
							{ 
								if (enemytype == 0 || shadow || exalted)
								{
									if (attackcounter > 1 || (dif > 200 * 200 && dif < 500 * 500 && player.alive))
									{
										attackcounter--;
									}
								}
								if (enemytype == 1)
								{
									if (attackcounter > 1 || (dif < (300 * 300 + version * 100 * 100) && player.alive))
									{
										attackcounter--;
									}
								}
							}
							// An exalted enemy starts a new charge after every leg. When it sits
							// on the player, the NaN fallback aims up.
							if (exalted)
							{
								isDashing = true;
								chargepercent = 1;
								attackcounter = 2;
								speedraw = GetNearestPlayer(position) - position;
								speedraw.Normalize();
								if (float.IsNaN(speedraw.X))
								{
									speedraw = new Vector2(0, -1);
								}
								speed = speedraw;
								Sound.Play("charge", 1, 1, true, position);
							}
							else if ((enemytype == 0 && version == 3) || (enemytype == 2 && version > 0) || (enemytype == 3 && version > 0))
							{
								// Dashing variants start a charge only within 250 px, using the
								// same 4 px line-of-sight walk as above. The counter is zeroed
								// first, so a blocked check retries on the next leg.
								if (attackcounter <= 1 && dif < 250 * 250)
								{
									attackcounter = 0;
									Vector2 check = GetNearestPlayer(position) - position;
									check.Normalize();
									if (float.IsNaN(check.X))
									{
										check = new Vector2(0, 1);
									}
									float d = Distance(GetNearestPlayer(position), position);
									bool collide = false;
									for (; d > 0 && !collide; d -= 4)
									{
										if (TerrainCheckCamera(position + check * d))
										{
											collide = true;
										}
									}
									if (!collide && !HixantExists())
									{
										isDashing = true;
										chargepercent = 1;
										attackcounter = 3;
										speedraw = GetNearestPlayer(position) - position;
										speedraw.Normalize();
										if (float.IsNaN(speedraw.X))
										{
											speedraw = new Vector2(0, -1);
										}
										speed = speedraw;
										Sound.Play("charge", 1, 1, true, position);
									}
								}
							}
							// A new leg lasts 60 frames. Speed is speedraw * traveltime * 3, so it
							// starts at 3 px per frame and slows linearly to zero.
							traveltime = 1;
							if (!isDashing)
							{
								if (isFriendly)
								{
									// collidedid is cleared before the query so an enemy from an
									// earlier frame is not taken as a hit. A friendly enemy
									// leashes to any enemy within 250 px (radius 100), or
									// otherwise to the player's centre (radius 150).
									collidedid = null;
									CollisionRadiusEnemy(position, 250, 0, NewShotID(), new int[] { }, true, 0, Vector2.Zero, this);
									if (collidedid != null)
									{
										rangecenter = collidedid.position - new Vector2(camera, 0);
										range = 100;
									}
									else
									{
										rangecenter = player.positioncenter() - new Vector2(camera, 0);
										range = 150;
									}
								}
								if (gamemode == GameMode.Mission || isFriendly)
								{
									// Outside the leash the enemy heads back with some scatter.
									// Inside it, type 2 within 400 px and exalted enemies chase
									// the living player, and type 0 and shadow enemies chase
									// within 200 px. Everything else wanders at random.
									if (!inDatabase && DistanceSq(position - new Vector2(camera, 0), rangecenter) > range * range)
									{
										float anglewant = AngleTo(position - new Vector2(camera, 0), rangecenter);
										traveldirection = anglewant + RandUnit() * 0.5f;
									}
									else
									{
										if (enemytype == 2 && DistanceSq(position, GetNearestPlayer(position)) < 400 * 400 || exalted)
										{
											if (player.alive)
											{
												traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
											}
											else
											{
												traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
											}
										}
										else if ((enemytype == 0 || shadow) && DistanceSq(position, GetNearestPlayer(position)) < 200 * 200 && player.alive && !inDatabase)
										{
											traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
										}
										else
										{
											traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
										}
									}
								}
								else
								{
									if (enemytype == 2 && DistanceSq(position, GetNearestPlayer(position)) < 400 * 400 || exalted)
									{
										if (player.alive)
										{
											traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
										}
										else
										{
											traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
										}
									}
									else if ((enemytype == 0 || shadow) && DistanceSq(position, GetNearestPlayer(position)) < 200 * 200 && player.alive && !inDatabase)
									{
										traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
									}
									else
									{
										traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
									}
								}
								speedraw = new Vector2((float)Math.Cos(traveldirection), (float)Math.Sin(traveldirection));
								// Unless the playfield loops vertically, a leg that starts within
								// 32 px of the top or bottom edge is turned back toward the
								// middle.
								if (position.Y < 32 && !loopvertically) //if we are too far up/down, move down/up
								{
									speedraw.Y = Math.Abs(speedraw.Y);
								}
								if (position.Y > playheight - 32 && !loopvertically)
								{
									speedraw.Y = -Math.Abs(speedraw.Y);
								}
							}
						}
					}
					else
					{
						traveltime -= 1 / 60f;
					}
				}
				if (traveltime < 0)
				{
					traveltime = 0;
				}


				Vector2 collisionnormal = Vector2.Zero;
				// Six directions 60° apart are probed at 3 px and 6 px. collisionnormal sums the
				// offsets that hit terrain, so it points into the terrain. A wall to the right
				// that hits both probes at 0° gives (9, 0).
				for (int i = 0; i < 6; i++)
				{
					Vector2 add = AngleToVector(i * MathHelper.ToRadians(60)) * 3;
					if (TerrainCheckCamera(position + add))
					{
						collisionnormal += add;
					}
					add = AngleToVector(i * MathHelper.ToRadians(60)) * 6;
					if (TerrainCheckCamera(position + add))
					{
						collisionnormal += add;
					}
				}
				if (collisionnormal != Vector2.Zero && !HixantSucking())
				{
					// A type 2 enemy dies on impact while dashing above 0.3. Types 2 and 3 lose
					// any charge in progress on contact.
					if (enemytype == 2 && dashpercent > 0.3f)
					{
						Death();
					}
					if (enemytype == 2 || enemytype == 3)
					{
						chargepercent = 0;
					}
					if (version == 3)
					{
						// A version 3 dash that hits terrain between 0 and 0.8 stops, shakes the
						// screen and stuns for 60 frames, and rebounds with a reversed unit speed.
						// It releases deltalevel * 4 homing shots evenly spaced from the player
						// angle: deltalevel 0.5 gives 2 shots 180° apart.
						if (dashpercent > 0 && dashpercent < 0.8f)
						{
							dashpercent = 0;
							ShakeScreen(40, 5);
							Sound.Play("explode2", 1, 0, true, position);
							stunpercent = 1;
							speed.Normalize();
							if (float.IsNaN(speed.X))
							{
								speed = new Vector2(0, 1);
							}
							speed *= -1;
							Sound.Play("crash", 1, 0, true, position);
							float anglewant = AngleTo(position, GetNearestPlayer(position));
							if (Enemy.Randomized)
							{
								PandemoniumShot(1, deltalevel * 3, position, AngleTo(collisionnormal, Vector2.Zero), true);
							}
							else
							{
								int amt = (int)(deltalevel * 4);
								for (int i = 0; i < amt; i++)
								{
									new ExchikkeHomingShot(2, position, AngleToVector(anglewant + i * (float)Math.PI * 2 / amt), this, true);
								}
								for (int i = 0; i < amt; i++)
								{
									Sound.PlayDelayed("pulse", 0.5f, 0, true, position, false, true, i * 5);
									Sound.PlayDelayed("demonblast", 1, 1, true, position, false, true, i * 5);
								}
							}
						}
					}
					knockback = Vector2.Zero;
					bool wallhit = false;
					bool ceilinghit = false;
					// The wall angle is sampled 1 px toward the terrain. For a surface that is not
					// a wall, the travel direction is set opposite to it. For a wall, a circle of
					// terrain around the enemy is destroyed instead.
					float getangle = GetWallAngle(position + AngleToVector(AngleTo(Vector2.Zero, collisionnormal)), 10, out ceilinghit, out wallhit);
					if (!wallhit)
					{
						traveldirection = getangle + (float)Math.PI;
						speedraw = new Vector2((float)Math.Cos(traveldirection), (float)Math.Sin(traveldirection));
					}
					if (wallhit)
					{
						DestroyTerrainCircle(position, 20, 3, 2);
					}
				}
				if (sepcharacteristics)
				{
					if (enemytype == 2)
					{
						// Type 2 legs peak at 2.5 px per frame, and other legs at 3.
						speed = speedraw * traveltime * 2.5f;
					}
					else
					{
						speed = speedraw * traveltime * 3;
					}
				}
				// Water slows movement to 60% except for type 1 and element 1.
				if (underwater && enemytype != 1 && element != 1)
				{
					speed *= 0.6f;
				}
				// Knockback is added to speed except for type 3 version 1 and type 0 version 3.
				// Terrain contact above zeroes it.
				if (!(enemytype == 3 && version == 1 || (enemytype == 0 && version == 3)))
				{
					speed += knockback;
				}
				hittimer = MathHelper.Clamp(hittimer - 1, 0, hittimer);
				hitpercent += hitpercentadd;
				if (hitthisframe)
				{
					hit = false;
					// A hit during a charge cancels it for versions below 3 and sets the counter
					// to 2.
					if (version < 3 && chargepercent > 0)
					{
						chargepercent = 0;
						attackcounter = 2;
					}
				}

				if (enemytype == 2)
				{
					// While burning, type 2 deals damage equal to its own hitpoints through
					// Damage, with a critical marker and explosion sound.
					if (burntime > 0)
					{
						Sound.Play("enemyexplode", 1, 1, true, position);
						new ParticleGuard(position, 1, ParticleGuard.PType.Critical).frames += brickheight;
						Damage(position, hitpoints, -1, burntype, true, 1, true, 0, Vector2.Zero, -1);
					}
					if (!inDatabase && !HixantExists())
					{
						// The fuse counts while the player is within exploderadius. Once past 20
						// it keeps counting even if the player leaves. Stopped time resets it.
						if (CollisionRadiusPlayer(position, exploderadius, 0, true, this) > 0 || explodetimer > 20)
						{
							if (stoptime == 0)
							{
								explodetimer++;
							}
							else
							{
								explodetimer = 0;
							}
						}
						else
						{
							explodetimer = 0;
						}
					}
					else
					{
						explodetimer = 0;
					}
					if (explodetimer < 0)
					{
						explodetimer = 0;
					}
					if (explodetimer > 0)
					{
						// Eight spokes are drawn, half of them each frame, alternating by frame
						// parity. size is explodetimer/30, and each particle sits at exploderadius
						// * (1 - size), so at 15 frames the ring is at half radius. The second
						// layer, 2·size − 1, only appears after 15 frames.
						for (int i = frame % 2; i < 8; i += 2)
						{
							for (int j = 0; j < 2; j++)
							{
								float size = explodetimer / 30f;
								if (j == 1)
								{
									size *= 2;
									size--;
								}
								if (size > 0)
								{
									float anglee = (i + j / 2f) * (float)Math.PI * 2 / 8;
									float alpha = MathHelper.Clamp(size * 5, 0, 1);
									Particle p = new Particle(position + AngleToVector(anglee) * exploderadius * (1 - size), AngleToVector(RandAngle()), 0, 1, 1, new Color(1, 1, 1, alpha), HSV(RandUnit() * 0.05f, 1, 1, alpha), 0, 10, new Vector2(1, 0.3f), new Vector2(0, 0.3f), anglee);
								}
							}
						}
					}
					// The blast happens after 30 fuse frames or when the 16 px player check
					// returns 2. It gives no score.
					if (explodetimer >= 30 || CollisionRadiusPlayer(position, 16, 0, this) == 2)
					{
						score = 0;
						hitpoints = 0;
						Death();
					}
				}
				else
				{
					if (!isFriendly)
					{
						// During the exalted ring attack, the four ring points handle player
						// contact instead of this body check.
						if (exalteddashtimer == 0)
						{
							CollisionRadiusPlayer(position, 16, 10, true, this);
						}
					}
					else
					{
						HandleFriendlyEnemyPowerups();
						// A friendly enemy that touches another enemy is knocked back opposite to
						// that enemy's knockback and pushed out by twice that amount. It loses 5
						// hitpoints and dies at zero.
						if (CollisionRadiusEnemy(position, 16, 10, minionshotid, new int[] { 13 }, false, 1, Vector2.Zero, this) != 0)
						{
							hit = true;
							knockback = -collidedid.knockback;
							position += knockback * 2;
							hitpoints -= 5;
							if (hitpoints <= 0)
							{
								Death();
							}
						}
					}
				}

				if (chargepercent > 0 && enemytype != 3 && enemytype != 2 && !isDashing)
				{
					// While charging in place the sprite offset eases toward centre by 1/7 per
					// frame. Otherwise it eases by 1/15 toward speedraw * 5, clamped to ±3. For
					// speedraw (1, 0) the target is (3, 0), and the first step from zero is 0.2.
					graphictarget = Vector2.Zero;
					graphic += (graphictarget - graphic) / 7;
				}
				else
				{
					if (isBeingOverclocked)
					{
						graphictarget *= 0.98f;
					}
					else if (speedraw.X != 0 || speedraw.Y != 0)
					{
						graphictarget.X = MathHelper.Clamp(speedraw.X * 5, -3, 3);
						graphictarget.Y = MathHelper.Clamp(speedraw.Y * 5, -3, 3);
					}
					graphic += (graphictarget - graphic) / 15;
				}

				// speed is final by this point, before the base update.
				base.Update();

				// The list is walked backwards so RemoveAt does not skip entries. Type 1 auras
				// move with speed. Other auras also take the jitter offset and 80% of speed. Type
				// 2 auras are then pinned to position.
				for (int i = auraparticles.Count() - 1; i >= 0; i--)
				{
					if (enemytype == 1)
					{
						auraparticles[i].position += speed;
					}
					else
					{
						auraparticles[i].position += offset;
						auraparticles[i].position += speed * 0.8f;
					}
					if (!((enemytype == 1 && (element == 0 || element == 1) && version < 2)))
					{
						if (element == 2 && auraparticles[i] is ParticleTornado)
						{
							((ParticleTornado)auraparticles[i]).centerpos += speed * 0.8f;
						}
					}
					else
					{
						// Type 1 fire and water auras below version 2 rise by a further 0.1 px per
						// frame each frame.
						auraparticles[i].speed.Y -= 0.1f;
					}
					if (enemytype == 2)
					{
						auraparticles[i].position = position;
					}
					if (auraparticles[i].delete)
					{
						auraparticles.RemoveAt(i);
					}
				}

				bool phased = IsPhasedOut();
				// The second aura list moves by the full speed. An exalted enemy hides these
				// particles, its aura and itself while phased out.
				for (int i = auraparticles2.Count() - 1; i >= 0; i--)
				{
					if (exalted)
					{
						if (phased)
						{
							auraparticles2[i].draw = false;
						}
						else
						{
							auraparticles2[i].draw = true;
						}
					}
					auraparticles2[i].position += speed;
					if (auraparticles2[i].delete)
					{
						auraparticles2.RemoveAt(i);
					}
				}
				if (exalted)
				{
					if (phased)
					{
						noaura = true;
					}
					else
					{
						noaura = false;
					}
					invisible = noaura;
				}
			}
		}
	}
}
