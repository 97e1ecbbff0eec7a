/*
 * Runs a boss enemy that hovers between randomly chosen safe points and then uses one of three
 * attacks in turn. It also defines the delayed line-segment lasers that its Weaponization attack
 * builds its patterns from. Each frame, Update steps a state machine driven by timer, movetype,
 * attacknum and stuntimer. Which Weaponization pattern runs, and which fire colour is used,
 * depends on tapestrynum. Each laser first traces its path with thin fire particles, then waits,
 * then burns along its length a segment at a time, testing for player contact every 10 pixels.
 * Falling below each hit-point threshold triggers an item drop and a stun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class AncientKrijyl : Enemy
		{
			public override void Update()
			{
				// The looping buzz starts only once, and only when no Hixant is present. Every
				// path that reaches the sound.Pan and sound.Volume lines below has passed this
				// point without a Hixant, so by then the sound has been started.
				if(!initialized && !HixantExists())
				{
					initialized = true;
					sound = Sound.Play("buzz", 0, -1, false, Vector2.Zero, true);
				}

				// Spin speed eases a tenth of the way toward its target each frame. spinanimation
				// wraps within 0 to 16, which matches the 4 by 4 grid of sprite cells that
				// DrawSpecial reads.
				spinspeed += (spinspeedtarget - spinspeed) / 10;
				spinanimation += spinspeed;
				if(spinanimation >= 16)
				{
					spinanimation -= 16;
				}

				// Each drop lowers the threshold by a quarter of max HP. With hitpointmax 400, the
				// drops come below 400, 300, 200 and then 100. A drop only happens on a frame
				// where the enemy was hit while not attacking. This check runs before the Hixant
				// early return, so drops still happen while a Hixant exists.
				if(hitpoints < hitpointmax - itemdropnum * hitpointmax / 4f && !attacking && hitthisframe)
				{
					// A knockback of almost zero has no usable direction, so it is replaced with
					// straight up before being normalized and scaled to length 10.
					if(Distance(Vector2.Zero, knockback) < 0.1f)
					{
						knockback = new Vector2(0, -1);
					}
					knockback.Normalize();
					knockback *= 10;
					Sound.Play("explode2", 1);
					ShakeScreen(30, 20);
					for(int i = 0; i < 90; i++)
					{
						// randunit links each particle's traits. A larger value gives a slower
						// speed factor (2 - randunit, between 1 and 2), a longer life and a faster
						// shrink.
						float randunit = (float)rand.NextDouble();
						ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
						particle.position = position;
						particle.speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 4 * (2 - randunit);
						particle.scale = Vector2.One * ((float)rand.NextDouble() * 5 + 1);
						particle.angle = RandAngle();
						particle.deletetime = (int)(rand.Next(10, 50) * randunit + 1);
						particle.scaleadd = particle.scale / -rand.Next(15, 50) * randunit;
					}
					Sound.Play("gravity", 1, 1);
					if(Enemy.Randomized)
					{
						SetRandomDrop();
					}
					else
					{
						// Each entry is picked with equal chance, so 2 is twice as likely as the
						// others. Values of 100 or more become misc pickups with 100 subtracted.
						int[] drops = { 2, 2, 100, brickwidth};
						weapondrop = drops[rand.Next(0, drops.Length)];
						weapondropsub = 0;
					}

					// Inside the database no pickup is spawned. A weapon drop carries half of
					// maxammo.
					if(!inDatabase)
					{
						if(weapondrop < 100)
						{
							Items.Pickup item = new Items.WeaponPickup(FindSpawnPoint(position), weapondrop, maxammo / 2, false, weapondropsub);
						}
						else
						{
							Items.Pickup item = new Items.MiscPickup(FindSpawnPoint(position), weapondrop - 100, 50);
						}
					}

					// Raising itemdropnum moves the next threshold down. stuntimer then blocks
					// movement and new attacks until it counts back to zero.
					itemdropnum++;
					timer = 0;
					stuntimer = brickheight;
				}

				if(HixantExists())
				{
					base.UpdateBase();
					return;
				}

				// numtimes sets how many times the state machine advances this frame. An angry
				// boss that is idle runs it twice. An angry boss that is attacking runs it twice
				// only on every third frame, and only when version is above 0.
				int numtimes = 1;
				if(angry)
				{
					if(!attacking)
					{
						numtimes = 2;
					}
					else
					{
						if(version > 0 && frame % 3 == 0)
						{
							numtimes = 2;
						}
					}
				}

				if(stuntimer > 0)
				{
					stuntimer--;
				}

				for(int loop = 0; loop < numtimes; loop++)
				{
					if(!attacking && stuntimer == 0)
					{
						if(movetype == -1)
						{
							// rand.Next(0, 1) returns 0, so move type 0 is the one that gets
							// chosen.
							movetype = rand.Next(0, 1);
							timer = 0;
						}

						#region move
						if(movetype == 0)
						{
							// On the first tick of a move, up to 1000 candidate targets are tried
							// until one passes both the terrain test and the player-path test. If
							// none passes, the last candidate is kept.
							if(timer == 0)
							{
								bool close = false;
								for(int i = 0; !close && i < 1000; i++)
								{
									close = true;

									if(inDatabase)
									{
										movetarget.X = position.X;
										while(Math.Abs(movetarget.X - position.X) < 150)
										{
											movetarget.X = rand.Next(10, playwidth - 10) + camera;
										}
									}
									else
									{
										// rand.Next(0, 2) * 2 - 1 gives -1 or +1, so the boss
										// jumps 300 to 500 pixels to the left or right.
										movetarget.X = position.X + rand.Next(300, 500) * (rand.Next(0, 2) * 2 - 1);
									}

									movetarget.Y = rand.Next(100, (int)waterlevel - 100);
									if(inDatabase)
									{
										movetarget.Y = rand.Next(100, playheight - 50);
									}

									// attacknum still holds the previous attack here. A value of 1
									// means the next attack is Weaponization, so its pattern is
									// lined up with the nearest player. After 800 tries this rule
									// is dropped so that a target can still be found.
									if(attacknum == 1 && i < 800)
									{
										if(tapestrynum == 0)
										{
											movetarget.Y = GetNearestPlayer(position).Y + 80 + rand.Next(-20, 20);
										}
										if(tapestrynum == 2)
										{
											movetarget.X = GetNearestPlayer(position).X + rand.Next(-20, 20);
										}
									}

									// Two boxes above the candidate are sampled on a 4 pixel grid
									// of 21 by 21 points. One spans 80 pixels centred 70 above,
									// the other spans 40 pixels centred 30 above. Any terrain hit
									// in either box rejects the candidate.
									for(int i2 = -40; i2 <= 40; i2 += 4)
									{
										for(int j = -40; j <= 40; j += 4)
										{
											if(TerrainCheckCamera(movetarget + new Vector2(i2, j - 70)) || TerrainCheckCamera(movetarget + new Vector2(i2 / 2, j / 2 - 30)))
											{
												close = false;
											}
										}
									}

									// From here on, movetarget is an offset from the current
									// position. The Move block eases testposition toward that
									// offset.
									movetarget -= position;

									if(close)
									{
										// The straight path is walked in 15 pixel steps. Any step
										// within 100 pixels of the player's centre (10000 squared)
										// rejects the candidate. Only player is checked.
										List<Vector2> playerposes = new List<Vector2>();
										playerposes.Add(player.positioncenter());
										Vector2 vectortotarget = movetarget;
										float distancetotarget = Distance(Vector2.Zero, vectortotarget);
										vectortotarget = AngleToVector(AngleTo(Vector2.Zero, vectortotarget));
										for(int i2 = 0; i2 < distancetotarget; i2 += 15)
										{
											for(int j = 0; j < playerposes.Count(); j++)
											{
												if(Main.DistanceSq(position + vectortotarget * i2, playerposes[j]) < 10000)
												{
													close = false;
												}
											}
										}
									}
								}

								// testposition tracks how much of the offset has been covered so
								// far, and movespeed ramps up again from 0.
								testposition = Vector2.Zero;
								movespeed = 0;
							}

							// After 110 ticks of moving, the boss switches to attacking. attacknum
							// cycles 1, 2, 0, 1 and starts at 1 when it was -1. timer is set to -1
							// because the increment below makes it 0 for the attack's first tick.
							if(timer >= 110)
							{
								timer = -1;
								attacking = true;
								if(attacknum == -1)
								{
									attacknum = 1;
								}
								else
								{
									attacknum++;
									if(attacknum > 2)
									{
										attacknum = 0;
									}
								}
								movetype = -1;
							}
						}
						#endregion

						timer++;
					}
					else if(attacking)
					{
						#region Ornamental Flame
						// Ornamental Flame fires one shot every 5 ticks from timer 50 to 80, which
						// is 7 shots with bulletnum 2 through 8. Each step turns the angle by
						// 4π/7, and 2 and 7 share no factor, so the seven shots land on all seven
						// 2π/7 directions. For example, timer 50 gives bulletnum 2 and an angle of
						// -π/2 + 8π/7.
						if(attacknum == 0)
						{
							if(timer == 0)
							{
								flash = true;
								flashcolor = ParticleSp.GetFireColor(FireColor());
								// The flash colour is the fire colour with its channels rotated.
								// Each attack rotates them differently, so the attacks flash in
								// different colours.
								flashcolor = new Color(flashcolor.G, flashcolor.B, flashcolor.R);
							}
							if(timer >= 50 && timer <= 80 && timer % 5 == 0)
							{
								float angle = -(float)Math.PI / 2;
								int bulletnum = (timer - 40) / 5;
								angle += bulletnum * (float)Math.PI * 2 * 2 / 7;
								Vector2 shotpos = position + new Vector2(0, -80);
								PandemoniumShot(1, enemytype + 1 + (Enemy.Randomized ? 1 : 0), shotpos, angle, true);
							}
							if(timer == 50)
							{
								flash = false;
							}
							// Every attack lasts 150 ticks. movetype was already reset to -1, so
							// the next idle pass picks a new move.
							if(timer >= 150)
							{
								attacking = false;
							}
						}
						#endregion
						#region Exploding Blades
						else if(attacknum == 1)
						{
							if(timer == 0)
							{
								flash = true;
								flashcolor = ParticleSp.GetFireColor(FireColor());
								flashcolor = new Color(flashcolor.B, flashcolor.R, flashcolor.G);
							}
							if(timer == 50)
							{
								Vector2 shotpos = position + new Vector2(0, -80);
								PandemoniumShot(2, enemytype * 2 + 2 + (Enemy.Randomized ? 1 : 0), shotpos, AngleTo(shotpos, GetNearestPlayer(shotpos)), true);
							}
							if(timer == 70)
							{
								flash = false;
							}
							if(timer >= 150)
							{
								attacking = false;
								numspawns++;
							}
						}
						#endregion
						#region Weaponization
						else if(attacknum == 2)
						{
							if(timer == 0)
							{
								flash = true;
								flashcolor = ParticleSp.GetFireColor(FireColor());
							}
							if(timer == 70)
							{
								flash = false;
								// This pattern is horizontal zigzags with enemytype + 1 layers,
								// each layer 80 pixels further out. numreps is how many 200 pixel
								// spans fit in half of playwidth. Each span emits two lasers that
								// form a V through its midpoint. On even layers the peak sits at
								// the midpoint, and on odd layers at the ends. Appear delays of
								// x*20 and x*20+10 make the pattern grow outward from the boss.
								if(tapestrynum == 0)
								{
									for(int i = 0; i <= enemytype; i++)
									{
										int spacing = 200;
										int heightoffset = 80 + i * 80;

										int numreps = playwidth / 2 / spacing;
										Vector2 shootpos = position + new Vector2(0, -80);
										for(int x = 0; x < numreps; x++)
										{
											for(int m = -1; m <= 1; m += 2)
											{
												for(int n = -1; n <= 1; n += 2)
												{
													int y1 = 0, y2 = 0;
													if(i % 2 == 0)
													{
														y1 = heightoffset * n;
													}
													else
													{
														y2 = heightoffset * n;
													}
													new AncientExplodingLaser(shootpos + new Vector2(m * spacing * x, y2), shootpos + new Vector2(m * spacing * (x + 0.5f), y1), 40, 10, x * 20, m == 1 && n == 1, i == 0, this);
													new AncientExplodingLaser(shootpos + new Vector2(m * spacing * (x + 0.5f), y1), shootpos + new Vector2(m * spacing * (x + 1), y2), 40, 10, x * 20 + 10, m == 1 && n == 1, false, this);
												}
											}
										}
									}
								}
								// This pattern is 2 + enemytype rings of 16 segments each,
								// starting at radius 200 and growing by 80 per ring. angleadd
								// flips sign so that neighbouring rings trace in opposite
								// directions. The delay 3*i sweeps each ring around over 48 ticks.
								if(tapestrynum == 1)
								{
									int width = 16;
									int angleadd = 1;
									int dist = 200;
									for(int j = 0; j < 2 + enemytype; j++)
									{
										for(int i = 0; i < width; i++)
										{
											Vector2 pos = AngleToVector(-(float)Math.PI / 2 + (float)Math.PI * 2 * angleadd * i / width) * dist;
											Vector2 pos2 = AngleToVector(-(float)Math.PI / 2 + (float)Math.PI * 2 * angleadd * (i + 1) / width) * dist;
											new AncientExplodingLaser(position + pos, position + pos2, 40, 3, 3 * i, j == 0, i == 0, this);
										}
										angleadd = -angleadd;
										dist += 80;
									}
								}
								// This pattern is wavy columns at ±50*(i+1) pixels from the boss.
								// Each column runs from playheight down to 0 in 50 pixel steps and
								// wobbles by up to 100 pixels, with a random period iter and phase
								// timeoffset. On the first pass lasflyhUnused is not lowered, so
								// the first segment joins the boss's X to the column's top point
								// at the same height.
								if(tapestrynum == 2)
								{
									for(int i = 0; i < 3 + enemytype * 2; i++)
									{
										for(int m = -1; m <= 1; m += 2)
										{
											float lasflyhUnused = Main.playheight;
											float raypointX = position.X;
											float iter = rand.Next(Main.brickheight, 100);
											// width is passed as ignitionlength, so it sets how
											// many frames the segment takes to burn, which is 4 to
											// brickheight/10 here.
											float width = rand.Next(40, Main.brickheight) / 10f;
											float timeoffset = Main.RandAngle();
											bool first = true;

											int passes = 0;
											while(lasflyhUnused > 0)
											{
												float prevX = raypointX;
                                                float prevY = lasflyhUnused;
                                                if(!first)
                                                {
													lasflyhUnused -= 50;
                                                }
												raypointX = position.X + m * (i + 1) * 50;
												raypointX += (float)Math.Sin(lasflyhUnused / iter + timeoffset) * 100;
												new AncientExplodingLaser(new Vector2(prevX, prevY), new Vector2(raypointX, lasflyhUnused), brickheight, (int)width, (int)(passes * bg.linespeed), i == 0 && m == 1, first, this);
												first = false;
												passes++;
											}
										}
									}
								}
								// This pattern fires 2*enemytype+1 rays spread 0.6 radians apart
								// around the nearest player. Each ray ends at the near edge of a
								// figure centred on its target. Targets closer than radius+20 are
								// pushed outward one pixel at a time. With a speed of 15,
								// ignitionlength is distance/15, so each ray burns about 15 pixels
								// per frame.
								if(tapestrynum == 3)
								{
									float radius = 80 + enemytype * 20;
									Vector2 shootpos = position + new Vector2(0, -80);
									int halfangle = enemytype;
									for(int i = -halfangle; i <= halfangle; i++)
									{
										Vector2 target = GetNearestPlayer(shootpos);
										target = RotateVectorAroundPoint(target, shootpos, i * 0.6f);
										Vector2 nudge = target - shootpos;
										nudge = AngleToVector(AngleTo(shootpos, target));
										float distance = Distance(shootpos, target);
										while(distance < radius + 20)
										{
											distance++;
											target += nudge;
										}
										int speed = 15;
										new AncientExplodingLaser(shootpos, target - nudge * radius, 50, (int)distance / speed, 0, i == 0, true, this);
										float angle = AngleTo(shootpos, target) + (float)Math.PI;
										for(int m = 0; m < 5; m++)
										{
											// This if has no braces, so it guards only the spoke
											// line. The two pentagon lines run for every
											// enemytype.
											if(enemytype > 0)
											new AncientExplodingLaser(target + AngleToVector(m * (float)Math.PI * 2 / 5 + angle) * radius / 2, target, brickheight, 2, (int)distance / speed + m * 6, false, false, this);
											new AncientExplodingLaser(target + AngleToVector(m * (float)Math.PI * 2 / 5 + angle) * radius / 2, target + AngleToVector((m + 1) * (float)Math.PI * 2 / 5 + angle) * radius / 2, brickheight, 2, (int)distance / speed + m * 6, i == 0, false, this);
											new AncientExplodingLaser(target + AngleToVector(m * (float)Math.PI * 2 / -5 + angle) * radius, target + AngleToVector((m + 1) * (float)Math.PI * 2 / -5 + angle) * radius, brickheight, 2, (int)distance / speed + m * 6, false, false, this);
										}
										for(int m = 0; m < 15; m++)
										{
											float firsty = 2.0f;
											float secondy = 2.0f;
											// Each segment's end lies at either radius or 2 ×
											// radius. For m = 0, 1, 2 the pairs are 1 to 2, 2 to 2
											// and 2 to 1. That repeats five times around 15
											// segments, giving five raised bumps.
											if(m % 3 == 0)
											{
												firsty = 1;
											}
											else if(m % 3 == 2)
											{
												secondy = 1;
											}
											new AncientExplodingLaser(target + AngleToVector(m * (float)Math.PI * 2 / 15 + angle) * radius * firsty, target + AngleToVector((m + 1) * (float)Math.PI * 2 / 15 + angle) * radius * secondy, brickheight, 2, (int)distance / speed + m * 2, false, false, this);
										}
									}
								}
							}
							if(timer >= 150)
							{
								attacking = false;
								numspawns++;
							}
						}
						#endregion
						timer++;
					}

					#region Move
					// Each tick, testposition closes 1/30 of the remaining gap, scaled by
					// movespeed. position moves by the same amount. movespeed climbs by 1/60 per
					// tick and reaches 1 after 60 ticks.
					if(movetarget != Vector2.Zero && stuntimer == 0)
					{
						Vector2 old = testposition;

						testposition += (movetarget - testposition) / 30 * movespeed;
						position += testposition - old;
					}
					#endregion
					movespeed += 1 / 60.0f;
					if(movespeed > 1)
					{
						movespeed = 1;
					}
				}

				// flashtimer goes round once every 6 frames. DrawSpecial tints only while it is
				// below 0.5, so the flash shows for 3 frames and then hides for 3.
				flashtimer += 1 / 6.0f;
				if(flashtimer >= 1)
				{
					flashtimer -= 1;
				}

				if(frame % 4 == 0)
				{
					ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
					particle.position = position + new Vector2(0, -30);
					particle.speed = new Vector2(0, 3);
					particle.scale = Vector2.One * 3;
					particle.scaleadd = Vector2.One / 7;
					particle.deletetime = 1;
					particle.angle = RandAngle();
					particle.SetFireColor(FireColor());
					particle.color = new Color(1.0f, 1, 1, 0.5f);
					particle.layer = 0;
				}

				sound.Pan = Sound.GetPan(position);
				// Volume is 1.5 - d/300 clamped to the range 0 to 1. It is full within 150 pixels
				// of the nearest player and silent beyond 450. For example, d = 300 gives 0.5,
				// which is then scaled by 0.4 and by soundvolume.
				sound.Volume = MathHelper.Clamp(1 - (Distance(position, GetNearestPlayer(position)) / 300 - 0.5f), 0, 1) * 0.4f * Sound.soundvolume;

				// Three circles cover the body for player contact: one at the middle, one at the
				// top and one at the bottom.
				CollisionRadiusPlayer(position + new Vector2(0, -20), 40, 10, this);
				CollisionRadiusPlayer(position + new Vector2(0, -80), 30, 10, this);
				CollisionRadiusPlayer(position + new Vector2(0, 10), 30, 10, this);

				position += knockback;
				// The relative movetarget is shifted by the same knockback as position.
				if(movetarget != Vector2.Zero)
				{
					movetarget += knockback;
				}
				knockbackdecay = 0.2f;

				base.Update();
			}

			/// <summary>
			/// tapestrynum 0, 1 and 2 map to green, orange and purple, and any other value maps to
			/// blue. Lasers pick up this colour through owner.FireColor().
			/// </summary>
			public override ParticleSp.FireColor FireColor()
			{
				if(tapestrynum == 0)
				{
					return ParticleSp.FireColor.Green;
				}
				else if(tapestrynum == 1)
				{
					return ParticleSp.FireColor.Orange;
				}
				else if(tapestrynum == 2)
				{
					return ParticleSp.FireColor.Purple;
				}
				else
				{
					return ParticleSp.FireColor.Blue;
				}
			}

			public override bool UseCustomFireColor()
			{
				return true;
			}

			/// <summary>
			/// Spawns one lightning particle 160 pixels tall at xoffset. Both ends share a random
			/// base drift, plus their own random jitter. The colour is full blue with a random
			/// green.
			/// </summary>
			private void LightningEffect(float xoffset, float xspeed, float width)
			{
				ParticleSp particle = new ParticleSp(ParticleSpType.Lightning);
				particle.position = position + new Vector2(xoffset, -80);
				particle.position2 = position + new Vector2(xoffset, 80);
				Vector2 randomspeed = new Vector2(RandUnit() * xspeed, RandUnit() * 1);
				particle.speed = randomspeed + AngleToVector(RandAngle()) * RandUnit() * 2;
				particle.speed2 = randomspeed + AngleToVector(RandAngle()) * RandUnit() * 2;
				particle.deletetime = rand.Next(1, 20);
				particle.customlasercolor = true;
				particle.colortarget = new Color(0, (byte)rand.Next(0, Byte.MaxValue), Byte.MaxValue);
				particle.laserwidth = width;
				particle.layer = 0;
			}

			public override void Delete()
			{
				base.Delete();
			}

			/// <summary>
			/// Draws nothing itself; the sprite is drawn in DrawSpecial.
			/// </summary>
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				
			}

			/// <summary>
			/// Draws five layers. The first four orbit 2 pixels from the centre in the fire colour,
			/// pulsing toward white out of phase. The last is centred in the default colour and is
			/// blended toward flashcolor during the flash's on-phase.
			/// </summary>
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				Effect fx = enemyEffectNoRandom;
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				fx.Begin();
                fx.CurrentTechnique.Passes[0].Begin();

				for(int m = 0; m < 5; m++)
				{
					// The frame is column spinanimation % 4 and row spinanimation / 4, in 256
					// pixel cells. For example, 9.3 gives column 1, row 2.
					int spinframe = (int)spinanimation % 4;
					int spinrow = (int)spinanimation / 4;
					Color color = GetDefaultColor();
					Vector2 offset;
					if(m == 4)
					{
						offset = Vector2.Zero;

						if(flash && flashtimer < 0.5f)
						{
							color = Color.Lerp(color, new Color(flashcolor, (byte)0), 0.7f);
						}
					}
					else
					{
						offset = AngleToVector((float)Math.PI * 2 * m / 4 + frame / 30.0f);
						offset *= 2;

						color = ParticleSp.GetFireColor(FireColor());
						color = new Color(Color.Lerp(color, Color.White, (float)Math.Sin((float)Math.PI * 2 * m / 4 + frame / 3.0f) * 0.5f + 0.5f), (byte)0);
					}

					if(version > 0)
					{
						// The scale runs from (0, 8) at spawnframe 0 to (1, 1) at spawnframe 20,
						// so the sprite opens from a tall thin line into full size.
						DrawBasic(spriteBatch, texture[3], EyePos() + offset, new Rectangle(494, 686, 64, 64), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), color);
					}

					DrawBasic(spriteBatch, tex, position + offset, new Rectangle(spinframe * 256, spinrow * 256, 256, 256), 0, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), color);
				}

				fx.CurrentTechnique.Passes[0].End();
				fx.End();

				spriteBatch.End();
			}

			private Vector2 EyePos()
			{
				// The eye bobs 5 pixels up and down. sin(frame/20) repeats about every 126 frames.
				return position + new Vector2(0, -95 + (float)Math.Sin(frame / 20.0f) * 5);
			}

			public override string[] GetAttackNames()
			{
				return new string[] { "Ornamental Flame", "1", "2" };
			}

			public override string GetUniqueAttackName()
			{
				return "Ornamental Flame";
			}

			public override int[,] GetComponentTypes()
			{
				// Hoagall (11), Konsoob (35) and Gomotra (4), Pinwheel and Golden.
				return new int[,]{ {11, 0}, 
								   {35, 0}, 
								   {4, 0}, 
								   {4, 1}, 
								   };
			}

			public override string GetTitle()
			{
				return "The War-Chariot of Ages Past";
			}
		}

		/// <summary>
		/// A single delayed line segment from pos to pos2. It goes through four stages in order:
		/// trace, wait for appeardelay, wait for timebeforeignition, then burn over ignitionlength
		/// frames, after which it deletes itself.
		/// </summary>
		private class AncientExplodingLaser : Main.EnemyShot
		{
			Vector2 pos;
			Vector2 pos2;
			int timebeforeignition;
			int ignitionlength;
			int appeardelay;
			int appearframe;
			int ignitionframe;
			bool first;
			bool sound;

			public AncientExplodingLaser(Vector2 pos, Vector2 pos2, int timebeforeignition, int ignitionlength, int appeardelay, bool sound, bool first, Enemy owner)
			{
				// position is fixed at the screen centre plus cameray. pos and pos2 are stored
				// relative to it, so world points are position + pos.
				this.position = new Vector2(Main.screenwidth / 2, Main.screenheight / 2 + Main.cameray);

				this.pos = pos - position;
				this.pos2 = pos2 - position;

				this.timebeforeignition = timebeforeignition;
				this.ignitionlength = ignitionlength;
				this.appeardelay = appeardelay;
				this.owner = owner;
				this.sound = sound;
				this.first = first;

				this.reflectable = false;
				this.timeslowimmune = true;

				// appearframe starts negative, and those frames spawn nothing because end is 0 or
				// below. For example, appeardelay 20 gives -10, so tracing starts 10 frames in
				// while appeardelay counts down at the same time.
				appearframe = appeardelay / -2;

				Init();
			}

			public override void Update()
			{
				if(appearframe < ignitionlength)
				{
					float distance = Distance(pos, pos2);
					float angle = AngleTo(pos, pos2);
					Vector2 vec = pos2 - pos;
					vec.Normalize();
					// Each trace frame covers distance/(ignitionlength/2), so the trace is
					// complete once appearframe reaches half of ignitionlength.
					float start = distance * appearframe / (ignitionlength / 2);
					float end = distance * (appearframe + 1) / (ignitionlength / 2);

					// Tracing lasers with sound set play a crackle on about one frame in three, at
					// the middle of the current segment.
					if(sound && rand.Next(0, 3) == 0)
					{
						Sound.Play("explode", 0.7f, RandUnit() * 0.5f + 0.5f, true, pos + vec * ((start + end) / 2));
					}

					for(int i = 0; i < distance; i += 10)
					{
						if(i >= start && i < end)
						{
							ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
							particle.position = position + pos + vec * i;
							particle.scale = new Vector2(1, 0.1f);
							// Trace particles live for the remaining delay, so they last about
							// until ignition begins.
							particle.deletetime = timebeforeignition + appeardelay;
							particle.angle = angle;
							particle.deletespeed *= 2;
							particle.SetFireColor(owner.FireColor());
						}
					}

					appearframe++;
				}

				if(appeardelay > 0)
				{
					appeardelay--;
				}
				else
				{
					if(timebeforeignition > 0)
					{
						timebeforeignition--;
					}
					else
					{
						if(ignitionframe < ignitionlength)
						{
							float distance = Distance(pos, pos2);
							float angle = AngleTo(pos, pos2);
							Vector2 vec = pos2 - pos;
							vec.Normalize();
							// Each burn frame covers distance/ignitionlength. For example,
							// distance 400 with ignitionlength 10 burns 40 pixels a frame, sampled
							// at i = 0, 10, 20 and 30 of that span.
							float start = distance * ignitionframe / ignitionlength;
							float end = distance * (ignitionframe + 1) / ignitionlength;

							if(sound)
							{
								Sound.Play("explode2", 0.7f, RandUnit() * 0.5f, true, pos + vec * ((start + end) / 2));
							}

							for(int i = 0; i < distance; i += 10)
							{
								if(i >= start && i < end)
								{
									// A result of 2 from the collision call triggers a freeze, an
									// explosion, a screen shake and a sound at that point.
									if(CollisionRadiusPlayer(position + pos + vec * i, 10, 10, false, false, 2, owner) == 2)
									{
										FreezeForFrames(15);
										BigExplosion(position + pos + vec * i, 30, 0.5f, 1, ParticleSp.GetFireColor(owner.FireColor()));
										ShakeScreen(30, 20);
										Sound.Play("explode2", 1, -1);
									}

									ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
									particle.position = position + pos + vec * i;
									particle.scale = new Vector2(1, 0.7f);
									particle.deletetime = 40;
									particle.angle = angle;
									particle.deletespeed *= 2;
									particle.SetFireColor(owner.FireColor());

									particle = new ParticleSp(ParticleSpType.Fire);
									particle.position = position + pos + vec * i;
									particle.scale = new Vector2(1, 0.7f) * 3;
									particle.scaleadd = new Vector2(1, 0.7f) / -5;
									particle.deletetime = 5;
									particle.angle = angle;
									particle.deletespeed *= 2;
									particle.speed = AngleToVector(RandAngle()) * 2;
									particle.SetFireColor(owner.FireColor());

									particle = new ParticleSp(ParticleSpType.Fire);
									particle.position = position + pos + vec * i;
									particle.scale = new Vector2(2, 0.5f);
									particle.scaleadd.Y = particle.scale.Y / -20;
									particle.deletetime = 20;
									particle.speed = AngleToVector(RandAngle()) * rand.Next(10, 20);
									particle.angle = AngleTo(Vector2.Zero, particle.speed);
									particle.SetFireColor(owner.FireColor());
								}
							}

							ignitionframe++;
						}
						else
						{
							// Once burning finishes, lasers with sound set shake the screen. Those
							// that are also marked first play the flame sound, so a pattern plays
							// it once rather than once per segment.
							if(sound)
							{
								ShakeScreen(10, 15);
							}

							if(sound && first)
							{
								Sound.Play("flame", 1, 0);
							}

							delete = true;
						}
					}
				}
			}
		}

		public partial class Aekros : Enemy
		{


			public float crackpercent;
			public float destroypercent;
			public bool drawingTopLayer;



			int numsincehealthdrop;


			public List<DeathParticle> deathparticles;
			int despawnframe;
			public Vector2 playertarget;
			public Vector2 movetarget;
			float movespeed;
			bool playershoot;

			CoreAttack coreattack;
			int coreattackvariation;
			float coreattackpower;


			float whitefade;



			public bool clashing;


			public SoundEffectInstance clashsound;
			public float clashsoundvolume;
			public float clashsoundmaxvolume;

			public int numbuttonspressed;
			public float buttonpresstimer;
			public int framessincelastbutton;


			/// <summary>
			/// Takes a ContentManager but does nothing with it.
			/// </summary>
			public static void SetBackground(ContentManager content)
			{
				
			}
		}
	}
}
