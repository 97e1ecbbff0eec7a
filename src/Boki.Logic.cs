/*
 * Advances the Boki player by one frame once the base Player update returns true. It first blends
 * or cycles its three colours and handles buffered jump and dodge input. It then picks one
 * movement regime from an if/else chain: squish, animation 45, animations 66/67, scripted no-input
 * frames, free control or stun. Free control layers dodge rolls, run and turn, stomps, jumps,
 * variable jump height, gravity, shots and kicks, then pulls xspeed toward goalspeed by xmomentum.
 * Shared steps follow: lock and shot-delay countdowns, ground and air animation choice, rapid
 * fire, look timers and a push back up near the screen bottom.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{

		public partial class Boki : Player
		{
			/// <summary>
			/// The whole body except the final drillkickdelay, conveyor override and falltime
			/// updates is gated on base.Update() returning true, and the method returns true either
			/// way.
			/// </summary>
			public override bool Update()
			{
				if (base.Update())
				{
					// Colours ease 30% of the remaining gap per frame when Rainbow is off or the
					// current weapon index is 19 to 21; e.g. a channel at 0 with target 100 goes
					// to 30, then 51.
					if (!Cheats.Active(Cheat.Rainbow) || ((weapon[currentweapon] >= 19 && weapon[currentweapon] <= 21)))
					{
						color1 = Color.Lerp(color1, color1target, 0.3f);
						color2 = Color.Lerp(color2, color2target, 0.3f);
						color3 = Color.Lerp(color3, color3target, 0.3f);
					}
					else
					{
						// With Rainbow active, ApplyRainbow runs only on frames where totalframes
						// is divisible by 3, and it gets each colour and its target by reference
						// so both may change.
						if (totalframes % 3 == 0)
						{
							ApplyRainbow(ref color1, ref color1target);
							ApplyRainbow(ref color2, ref color2target);
							ApplyRainbow(ref color3, ref color3target);
						}

					}

					// This method only ever sets running to true; the 2-unit forward speed cap in
					// the acceleration step applies only while it is false.
					if (control)
					{
						running = true;
					}

					// During forced crouch frames a jump or dodge press is stored rather than
					// acted on, and buffereddown records whether down was held or pressed at the
					// moment of the jump.
					if (forcecrouchframes > 0)
					{
						forcecrouchframes--;
						if (input.Jump() == input.push)
						{
							bufferedjump = true;
							if (input.Down() == input.hold || input.Down() == input.push)
							{
								buffereddown = true;
							}
							else
							{
								buffereddown = false;
							}
							buffertime = 0;
						}
						if(input.Dodge() == input.push)
                        {
							buffereddodge = true;
							buffertime = 0;
                        }
					}

					
					// A press stored this frame leaves buffertime at 1 after this increment, so
					// the three buffered flags are dropped 19 frames later when it reaches 20.
					buffertime++;
					if (buffertime >= 20)
					{
						bufferedjump = false;
						buffereddown = false;
						buffereddodge = false;
					}

					// On the ground, nearly stopped (|xspeed| < 1.5) and with shotdelay under 15,
					// any positive lastshotpress entry sets noruninput, which blocks run
					// acceleration and forces the slow-down branch below.
					bool noruninput = false;
					if ((shotdelay < 15) && onground && Math.Abs(xspeed) < 1.5f)
					{
						for (int i = 0; i < lastshotpress.Length; i++)
						{
							if (lastshotpress[i] > 0)
							{
								noruninput = true;
							}
						}
					}

					bool higherground = false;
					int runinput = 0;

					// invincframesadd only counts down once invincibilityframes has run out.
					if (invincibilityframes <= 0 && invincframesadd > 0)
					{
						invincframesadd--;
					}

					// Touching ground or being underwater restores the air jump.
					if (onground || underwater)
					{
						doublejumped = false;
					}

					// For stuntype at most 1, or a conveyor stun of type 3, pressing jump in the
					// air with control before the air jump is spent zeroes stunframes, so the
					// free-movement branch runs this same frame.
					if (stuntype <= 1 || (stuntype == 3 && isconveyorstun))
					{
						if (onground == false && doublejumped == false)
						{
							if (input.Jump() == input.push && control == true)
							{
								stunframes = 0;
							}
						}
					}

					// While squishpercent is positive the player is pinned: speeds zeroed, a
					// 5-frame type-0 stun, animation 27 and invincibility raised to at least
					// brickheight; squishpercent drains 2/60 per frame, so 1.0 lasts 30 frames and
					// the value is clamped at 0.
					if (squishpercent > 0)
					{
						falltime = 0;
						if (invincibilityframes < brickheight)
						{
							invincibilityframes = brickheight;

						}
						rolling = false;
						yspeed = 0;
						stunframes = 5;
						stuntype = 0;
						stunpar = 0;
						onground = true;
						xspeed = 0;
						xmomentum = 0;
						SetPlayerAnim(27, true);
						squishpercent -= 2.0f / 60;
						if (squishpercent < 0)
						{
							squishpercent = 0;
						}

					}
					else if (animation == 45)
					{
						// Animation 45 halts horizontal motion, holds a slight upward yspeed and
						// blocks jumping; resetanimtimer switches to animation 17 only on the
						// frame it steps from 1 to 0, so a timer already at 0 never triggers it.
						xspeed = 0;
						yspeed = -0.1f;
						forcefulljump = true;
						cantjump = true;
						if (resetanimtimer > 0)
						{
							resetanimtimer--;
							if (resetanimtimer == 0)
							{
								SetPlayerAnim(17);
							}
						}

					}
					else if (animation == 66 || animation == 67)
					{
						// Animations 66 and 67 skip all movement here; the ground branch further
						// down applies their friction.
						falltime = 0;
					}
					else if (noinputframes > 0) //cutscene moves
					{
						// Scripted frames count down and reset shot timing; on the landing frame
						// (onground now, not last frame, shot type not 4) they play dust, the
						// terrain sound and one landing sound chosen by the Squeak cheat, then
						// powerup 4, then the default.
						noinputframes--;
						ResetLastPlayerShotTime();

						if (onground == true && ongroundlastframe == false && Player.bokianimation[animation, shot] != 4)
						{
							if (Cheats.Active(Cheat.Ninja) == false)
							{
								DustBig(position, 3, 1);
								DustBig(position, 3, -1);
							}
							byte bextra = TerrainCheckSpecific(position + new Vector2(-camera, 4));

							PlayTerrainSound(bextra);
							if (Cheats.Active(Cheat.Squeak))
							{
								Sound.Play("squeak", 0.4f, 1, true, positioncenter());
							}
							else if (Powerup(4))
							{
								Sound.Play("yolomowalkdouble", 0.3f, -0.8f, true, positioncenter());
							}
							else
							{
								Sound.Play("stepdouble", 1.0f, 1.0f, true, positioncenter());
							}
							LandingAnimation();
						}
						if (onground)
						{
							falltime = 0;
						}

					}
					else if (stunframes <= 0)
					{
						// goalspeed starts as the current xspeed; HandleShots may replace it, and
						// the blend at the end moves xspeed toward it by the fraction xmomentum.
						float goalspeed = xspeed;

						// invincibilityframes only count down in this branch, so they hold still
						// during squish, animation 45, scripted frames and stun.
						if (invincibilityframes > 0)
						{
							invincibilityframes--;
						}
						if (control == true)
						{
							if (input.Right() == input.hold)
							{
								runinput = 1;
							}

							else if (input.Left() == input.hold)
							{
								runinput = -1;
							}

						}
						else
						{
							// Without control, runinput steers toward target.X with a 10-pixel
							// dead zone either side of the centre; e.g. a target 15 pixels right
							// gives 1, one 5 pixels right gives 0.
							if (target.X > positioncenter().X + 10)
							{
								runinput = 1;
							}

							else if (target.X < positioncenter().X - 10)
							{
								runinput = -1;
							}

						}


						// xspeed is measured along the facing direction (see the drill kick's
						// horzInput * 13 * direction), so this turn flips facing and pushes
						// backward at -15; clearing cutscenedirection makes it fire once.
						if (Cutscene.inCutscene && cutscenedirection != 0 && cutscenedirection != direction)
						{
							runpercent = 1;
							SetPlayerAnim(55, true);
							direction = cutscenedirection;
							xspeed = -15;
							cutscenedirection = 0;
						}

						// runpercent closes a tenth of its gap to 1 while running is allowed (0,
						// 0.1, 0.19 …), and closes a fifth of its gap to 0 only once |xspeed| < 1.
						if (runinput != 0 && noruninput == false)
						{
							runpercent += (1.0f - runpercent) / 10;
						}
						else if (Math.Abs(xspeed) < 1)
						{
							runpercent += (0.0f - runpercent) / 5;
						}

						// reflecttime cancels run input on the ground after runpercent has already
						// been updated from it.
						if (reflecttime > 0 && onground)
						{
							runinput = 0;
						}

						// rolling is cleared every frame and only the dodge-roll step or a dive
						// kick sets it again.
						rolling = false;
						if (animation == 5)
						{
							xspeed *= 0.5f;
						}

						// The animation state is saved before LandingAnimation replaces it; with
						// forcecrouchframes under 20, some air animations resume as ground ones:
						// 29 to 20, 26 to 21 at frame + 1, 12–15 to 8–11 and 16 to 63, the last
						// two keeping shoot state. E.g. landing during 14 continues as 10 at the
						// same frame.
						if (onground == true && ongroundlastframe == false && Player.bokianimation[animation, shot] != 4)
						{
							if (Cheats.Active(Cheat.Ninja) == false)
							{
								DustBig(position, 3, 1);
								DustBig(position, 3, -1);
							}
							byte bextra = TerrainCheckSpecific(position + new Vector2(-camera, 4));

							PlayTerrainSound(bextra);
							if (Cheats.Active(Cheat.Squeak))
							{
								Sound.Play("squeak", 0.4f, 1, true, positioncenter());
							}
							else if (Powerup(4))
							{
								Sound.Play("yolomowalkdouble", 0.3f, -0.8f, true, positioncenter());
							}
							else
							{
								Sound.Play("stepdouble", 1.0f, 1.0f, true, positioncenter());
							}
							int pa = animation;
							float pf = frame;
							float pSF = shootFrame;
							ShootState pSS = shootState;
							LandingAnimation();
							if (forcecrouchframes < 20)
							{
								if (pa == 29)
								{
									animation = 20;
									frame = pf;
								}
								if (pa == 26)
								{
									animation = 21;
									frame = pf + 1;
								}
								if (pa >= 12 && pa <= 15)
								{
									animation = pa - 4;
									frame = pf;
									shootFrame = pSF;
									shootState = pSS;
								}
								if (pa == 16)
								{
									animation = 63;
									frame = pf;
									shootFrame = pSF;
									shootState = pSS;
								}
							}

						}
						else if (animation == 48) //bouncing animation
						{
							// Animation 48 loses 40% of xspeed per frame and keeps shotdelay at
							// least 2; the landing step above takes priority over it in this
							// chain.
							xspeed *= 0.6f;
							if (shotdelay < 2)
							{
								shotdelay = 2;
							}
						}
						else if (dodgerolltime > 0)
						{
							// Roll dust appears on even frames only while dodgerolltime is between
							// 0.5 and 0.85 on the ground.
							if (dodgerolltime > 0.5f && dodgerolltime < 0.85f && onground && totalframes % 2 == 0 && !Cheats.Active(Cheat.Ninja))
							{
								DustBig(position + new Vector2(direction * 20, 0), 1, direction * -4);
							}

							if (shotdelay < 2)
							{
								shotdelay = 2;
							}
							// With powerup 6, above 0.2 the roll becomes a terrain-breaking move
							// every third frame: a 50-radius circle centred 30 pixels ahead is
							// cleared, and particles plus a second sound follow only when
							// DestroyTerrainCircle returns a positive count; a GomotraRoll spawns
							// each time regardless.
							if (Powerup(6))
							{
								if (dodgerolltime > 0.2f)
								{
									if (totalframes % 3 == 0)
									{
										Sound.Play("laser1", 1f, 0.75f, true, position);
										if (DestroyTerrainCircle(positioncenter() + new Vector2(player.direction, -0.3f) * 30, 50, 5.0f, 1) > 0)
										{

											for (int i = 0; i < 10; i++)
											{
												float angle2 = RandAngle();
												new Particle(position + AngleToVector(angle2 + 1.57f) * rand.Next(20, 30), AngleToVector(angle2) * (float)(rand.NextDouble() + 1) * 3, 0, 1.7f, 0, bg.circuitcolor, Color.White, 0, rand.Next(20, brickheight), new Vector2(1, 0.15f), new Vector2(1, 0.15f), angle2);
											}
											Sound.Play("shot2", 0.4f, 1, true, position);
										}
										new GomotraRoll(new Vector2(player.xspeed * player.direction, player.yspeed), 9);
									}

									// Both roll particles rotate by dodgerolltime * 2, negated
									// when facing right, and they are mirrored in opposite
									// facings.
									float rotation = dodgerolltime * 4 / 2;
									if (direction > 0)
									{
										rotation = -rotation;
									}
									Color rollcolor;
									// Powerup 7 gives the light blue roll colour, alternating with
									// red every 4 frames when powerup 8 is also active; powerup 8
									// alone gives red, and neither gives orange.
									if (Powerup(7) && (Powerup(8) == false || totalframes % 8 < 4))
									{
										rollcolor = new Color(50, 255, 255);
									}
									else if (Powerup(8))
									{
										rollcolor = new Color(255, 50, 50);
									}
									else
									{
										rollcolor = new Color(230, 160, 50);
									}
									var p = new Particle(positioncenter() + new Vector2(0, 12), Vector2.Zero, 7, 2.3f, 0, rollcolor, Color.Black, direction / 2, 10, Vector2.One, Vector2.One, rotation, 3);
									if (direction > 0) p.flip = SpriteEffects.FlipHorizontally;
									var p2 = new Particle(positioncenter() + new Vector2(0, 12), Vector2.Zero, 7, 1.7f, 0, new Color(40, 30, 20), Color.Black, -direction / 2, 10, Vector2.One, Vector2.One, -rotation);
									if (direction < 0) p2.flip = SpriteEffects.FlipHorizontally;
								}

								// mul = min(3t, 1): from t = 1/3 upward the speeds snap to 20t and
								// -t; below that they blend, e.g. t = 0.2 gives mul 0.6 and xspeed
								// moves 60% of the way to 4.
								float mul = (float)Math.Min((dodgerolltime) * 3, 1);
								xspeed += ((dodgerolltime) * 20 - xspeed) * mul;
								yspeed += ((-1) * (dodgerolltime) - yspeed) * mul;


								// Each unit of dodgerolltime lasts 30 frames at slowpercent 1 and
								// 60 frames at slowpercent 0.
								dodgerolltime -= 2.0f / 60 * MathHelper.Lerp(0.5f, 1, slowpercent);
							}
							else
							{
								// Without powerup 6, xspeed is set straight from the timer, e.g. t
								// = 0.5 gives 4.75.
								xspeed = dodgerolltime * 9.5f;
								dodgerolltime -= 2 / 60.0f * MathHelper.Lerp(0.5f, 1, slowpercent);
							}

							if (dodgerolltime < 0)
							{
								dodgerolltime = 0;
							}

							// Rolling (set only while t > 0.35) is withheld while
							// invincibilityframes is 2 or more.
							if (dodgerolltime > 0.35f && invincibilityframes < 2)
							{
								rolling = true;
							}
							// Leaving the ground during animation 44 while not riding switches to
							// animation 3, with the frame capped at 20.
							if (onground == false && animation == 44)
							{
								if (player.ridingtime == 0)
								{
									float pf = frame;
									SetPlayerAnim(3);
									if (pf < 20)
									{
										frame = pf;
									}
									else
									{
										frame = 20;
									}

								}

							}
							// A jump press or buffered jump in the air cancels the roll into an
							// air jump of -14, unless commanddodge is on and down is held or
							// buffered.
							if ((input.Jump() == input.push || bufferedjump)
								&& (input.commanddodge == false || (input.Down() == 0 && !buffereddown))
								&& onground == false && control == true)
							{
								bufferedjump = false; buffereddown = false; buffereddodge = false;
								dodgerolltime = 0;
								yspeed = -14;
								JumpInAir();
							}
						}
						else if ((animation >= 0 && Player.bokianimation[animation, shot] != 4) || reverseanim == true)
						{
							// forcefulljump is set by stomps and air kicks and blocks the
							// jump-release cut below; landing clears it.
							if (onground == true)
							{
								forcefulljump = false;
							}


							// Slow-down or turn runs when input does not match facing (including
							// none), when locked or crouching on the ground, during animation 55
							// with input along facing, or with noruninput. It removes 0.3 + 0.4(1
							// − runpercent) per frame, plus 0.2 in the air, without control or
							// with noruninput: 0.3 at full run on the ground, 0.9 from rest in the
							// air.
							if (runinput != direction
								|| (lockedframes > 0 && onground == true) ||
								(
								(input.Down() == input.hold || forcecrouch || forcecrouchframes > 0) &&
								onground == true && control == true)
								|| (animation == 55 && direction == runinput) || noruninput)
							{
								xspeed -= 0.3f + (1 - runpercent) * 0.4f;
								if(!onground || !control || noruninput)
                                {
									xspeed -= 0.2f;
                                }

								if (walktime > 0)
								{
									walktime--;
								}

								// Holding backward in the air caps the effective speed xspeed(1 −
								// xmomentum) at -4. Otherwise backward speed closes (1 −
								// xmomentum) of its gap to 0, so with xmomentum 0 it is zeroed at
								// once; the division needs xmomentum below 1.
								if (runinput == -direction && onground == false)
								{
									if (xspeed * (1 - xmomentum) <= -4)
									{
										xspeed = -4 / (1 - xmomentum);
									}
								}
								else if (xspeed < 0)
								{
									xspeed += (0 - xspeed) * (1 - xmomentum);
								}

								// Turning happens only when nearly stopped, with input against
								// facing and no lock (or an unlocking case). It flips direction,
								// mirrors the hand x offset, marks higherground for the turn
								// animations below and negates xspeed so the leftover motion keeps
								// its world direction.
								if ((xmomentum) * Math.Abs(xspeed) < 1 && Math.Abs(xspeed) < 1
									&& direction != runinput && runinput != 0 &&
									(lockedframes <= 0 || Player.bokianimation[animation, shot] == 0 || (firstframe == (int)frame && onground == false || rapidfiretime > 0)))
								{
									direction = runinput;
									if (Player.bokianimation[animation, handx] > 0)
									{
										handpos.X = (int)Player.bokianimation[animation, handx] * direction;
									}


									higherground = true;


									xspeed = -xspeed;

								}
							}

							else if ((onground == false || input.Down() != input.hold || control == false) && noruninput == false)
							{
								// Forward input adds 1.2 per frame up to 5, or up to 2 while not
								// running; e.g. from rest: 1.2, then 2.4 capped to 2.
								xspeed += 1.2f;
								if (xspeed > 5)
								{
									xspeed = 5;
								}
								if (xspeed > 2 && !running)
								{
									xspeed = 2;
								}
							}

							if (onground == false)
							{
								// Falling faster than 5 makes a stomp check in a 30×5 box under
								// the feet. StompPercent sets damage: below 0.4 gives 3, default
								// 8, above 0.6 gives 14, and 1.0 or more (or the Jump cheat) gives
								// 25 with a megajump tag.
								if (yspeed > 5)
								{
									collisioninfo.Add("kick:1");
									collisioninfo.Add("stomp:1");
									int damage = 8;
									if (StompPercent() < 0.4f)
									{
										damage = 3;
									}
									if (StompPercent() > 0.6f)
									{
										damage = 14;
									}
									if(StompPercent() >= 1.0f || Cheats.Active(Cheat.Jump))
                                    {
                                        damage = 25;
										collisioninfo.Add("megajump:1");
                                    }
									
									if (CollisionAABBEnemy(new Rectangle((int)position.X - 15, (int)position.Y, 30, 5), damage, -1, new int[] { -2 }, false, 1, true, 1, new Vector2(0, 1)) != 0)
									{
										// On a hit: a -10 bounce, animation 2 from frame 0, the
										// air jump restored, 15 locked frames, shotdelay at least
										// 15, volume by StompPercent and a freeze of 7 ×
										// StompPercent frames truncated (0.5 gives 3).
										StompPercent();
										forcefulljump = true;
										yspeed = -10;
										animation = 2;
										doublejumped = false;
										frame = 0;
										reverseanim = false;
										lockedframes = 15;
										if (shotdelay < 15) shotdelay = 15;

										Sound.Play("explode2", StompPercent(), 1, true, position);
										FreezeForFrames((int)(7 * StompPercent()));
									}
								}
							}

							// doublejumptime drops each eligible frame; an air jump needs it at 0
							// or below, and ground jumps set it to 10. cantjump is cleared after
							// this block, so it blocks jumping for one pass.
							if (cantjump == false && control == true && forcecrouchframes == 0)
							{
								doublejumptime--;

								// A dodge press, a buffered dodge, or a jump while forcecrouch is
								// set becomes a ground or air roll, with all buffers consumed.
								if (input.Dodge() == input.push || buffereddodge || (forcecrouch && (input.Jump() == input.push || bufferedjump)))
								{
									bufferedjump = false; buffereddown = false; buffereddodge = false;
									if (onground)
									{
										AttemptRollGround(yspeed, runinput);
									}
									else
									{
										AttemptRollAir(yspeed);
									}
								}
								else if ((input.Jump() == input.push || bufferedjump && control == true && forcecrouch == false) && (onground || (doublejumped == false && doublejumptime <= 0) || Powerup(5) || ((input.Down() == input.hold || buffereddown) && (Powerup(6) || weapon[currentweapon] == 18) && input.commanddodge)))
								{
									// By && precedence a fresh jump press counts alone, while a
									// buffered jump also needs control and no forcecrouch. Jumping
									// is allowed on the ground, with the air jump unused and its
									// timer out, always under powerup 5, or with down and
									// commanddodge under powerup 6 or weapon 18. bruh keeps the
									// pre-jump yspeed for roll attempts.
									float bruh = yspeed;
									if (onPlatformTime > 0)
									{
										position.Y -= yspeed;
									}
									yspeed = -(14);
									if (Powerup(5) && animation != 38 && animation != 39)
									{
										SetPlayerAnim(38);
									}

									if (onground == false)
									{
										// AttemptRollAir is called only when down is held or
										// buffered and commanddodge is on; if it is not called or
										// fails, a normal air jump happens.
										if (input.Down() != input.hold && buffereddown == false || (input.commanddodge == false || AttemptRollAir(bruh) == false))
										{
											JumpInAir();
										}
										onground = false;
									}
									else if (input.Down() != input.push && forcecrouch == false && !buffereddown && input.Down() != input.hold || (onground == false || input.commanddodge == false || AttemptRollGround(bruh, runinput) == false))
									{
										// On the ground AttemptRollGround is likewise tried only
										// when down or forcecrouch applies with commanddodge on. A
										// jump out of a shot-type-3 animation turns 20, 24 and 25
										// into 29 and others into 26, falling back to 2 if the
										// frame is past its length; otherwise animation 48 is used
										// unless powerup 5 is active.
										if (Player.bokianimation[animation, shot] == 3)
										{
											if (animation == 20 || animation == 24 || animation == 25)
											{
												animation = 29;
												frame++;
											}
											else
											{
												animation = 26;
											}
											if (frame >= Player.bokianimation[animation, length])
											{
												SetPlayerAnim(2);
											}


											byte bextra = TerrainCheckSpecific(position + new Vector2(-camera, 4));

											JumpFromGroundEffect(this, bextra);

											PlayTerrainSound(bextra);
											doublejumptime = 10;
											onground = false;
										}
										else if (!Powerup(5))
										{
											SetPlayerAnim(48);
											if (shotdelay < 2) shotdelay = 2;
										}
										doublejumptime = 10;
										onground = false;
										// lastplatform is dropped only when onPlatformTime was
										// already 0; onPlatformTime itself is always reset.
										if (onPlatformTime == 0)
										{
											lastplatform = null;
										}
										onPlatformTime = 0;
									}
									lockedframes = 0;

									fulljump = true;
									bufferedjump = false; buffereddown = false; buffereddodge = false;
								}
								else if (input.Jump() != input.hold && yspeed < 0 && !forcefulljump && animation != 58)
								{
									// Releasing jump while rising (not forcefulljump, not
									// animation 58) cuts the climb once yspeed is above -12: with
									// gravity at or above 0 it adds 2 and caps at -6, so -10
									// becomes -6; with negative gravity it adds 1.
									if (yspeed > -12)
									{
										if (Main.gravity >= 0)
										{
											yspeed += 2;
											if (yspeed < -6)
											{
												yspeed = -6;
											}
										}
										else
										{
											yspeed += 1;
										}
									}
								}
							}

							if (onground == false)
							{
								// Animation 7 in the air switches to 6 or 79 played in reverse
								// from the last frame of animation 6.
								if (animation == 7)
								{
									if (running)
									{
										SetPlayerAnim(6);
									}
									else
									{
										SetPlayerAnim(79);
									}
									frame = Player.bokianimation[6, length] - 1;
									reverseanim = true;
									reverseto = 64;
								}
								// Air gravity is 0.5 + g/4, or 0.3 + g/4 underwater, where g is
								// Main.gravity scaled by 0.85 when positive and forced to -1 in
								// Space terrain; gravity 1 gives 0.7125 per frame, Space gives
								// 0.25.
								float mygrav = Main.gravity;
								if (terrainType == TerrainType.Space)
								{
									mygrav = -1;
								}
								if (mygrav > 0)
								{
									mygrav *= 0.85f;
								}
								if (underwater)
								{
									yspeed += 0.3f + mygrav / 4;
								}
								else
								{
									yspeed += 0.5f + mygrav / 4;
								}
							}

						}
						else
						{
							// A negative animation or one of shot type 4, when not playing in
							// reverse, is handed to DropKick instead of normal movement.
							DropKick();
						}



						cantjump = false;

						if (dodgerolltime == 0 && animation != 45 && control == true)
						{
							// Shots and melee need no active roll, no animation 45 and control;
							// HandleShots may change goalspeed.
							goalspeed = HandleShots(runinput, goalspeed, 12);

							// With the Kick pickup type, a melee press first tries to pick up an
							// item and is consumed if that succeeds.
							bool pickedup = input.Melee() == input.push && input.pickuptype == Input.PickupType.Kick && item.PickUpItems(3, true, input.AutoSwitch(), false);
							if (pickedup == false && input.Melee() == input.push)
							{
								// Kicks are refused during a shot-type-3 animation with more than
								// 15 locked frames, during shot type 4 or forced crouch; run input
								// sets facing first.
								if (Player.bokianimation[animation, shot] != 3 || lockedframes <= 15)
								{
									if (Player.bokianimation[animation, shot] != 4 && forcecrouchframes == 0)
									{
										if (runinput != 0)
										{
											player.direction = runinput;
										}
										if (onground == true && (Cheats.Active(Cheat.DrillKick) == false || input.Up() == 0))
										{
											bool pH0 = false;
											if (direction > 0)
											{
												pH0 = (input.Right() & (input.hold | input.push)) > 0;
											}
											else
											{
												pH0 = (input.Left() & (input.hold | input.push)) > 0;
											}
											bool pH2 = (input.Up() & (input.hold | input.push)) > 0;//force kick
											bool pH3 = (input.Down() & (input.hold | input.push)) > 0;

											// Ground kick choice: forcecrouch with down gives 77;
											// up without forward, or forcecrouch alone, gives 21;
											// up with forward gives 24; down gives 25; otherwise
											// 20. Each locks for 35 frames.
											if (forcecrouch && pH3)
											{
												SetPlayerAnim(77, true);
												lockedframes = (int)(20 / Player.bokianimation[animation, speed]);
												lockedframes = 35;
											}
											else if (pH2 && !pH0 || forcecrouch)
											{
												SetPlayerAnim(21, true);
												lockedframes = 35;
											}
											else if (pH2)
											{
												SetPlayerAnim(24, true);
												lockedframes = 35;
											}
											else
											{
												if (pH3)
												{
													SetPlayerAnim(25, true);
												}
												else
												{
													SetPlayerAnim(20, true);
												}
												lockedframes = 35;
											}
										}
										else if (lockedframes == 0 && drillkickdelay == 0)
										{

											// Air kicks, and ground kicks under DrillKick while
											// holding up, need lockedframes and drillkickdelay at
											// 0; without down or the cheat they play 29, or 26
											// with up, locked for 20/speed frames (speed 0.5 gives
											// 40).
											onground = false;
											if ((input.Down() & (input.hold | input.push)) == 0 && Cheats.Active(Cheat.DrillKick) == false)
											{
												bool pH0 = (input.Up() & (input.hold | input.push)) > 0;//force kick
												if (!pH0)
												{
													SetPlayerAnim(29, true);
												}
												else
												{
													SetPlayerAnim(26, true);
												}
												lockedframes = (int)(20 / Player.bokianimation[animation, speed]);
												forcefulljump = true;
											}
											else
											{
												// The dive kick starts at yspeed 20 and xspeed 13
												// when any horizontal input is held, else 0, with
												// momentum cleared; powerup 0 multiplies xspeed by
												// 1.5.
												dropkicktime = 0;
												if (input.Right() != 0)
												{
													direction = 1;
													xspeed = 13;
												}
												else if (input.Left() != 0)
												{
													direction = -1;
													xspeed = 13;
												}
												else
												{
													xspeed = 0;
												}
												xmomentum = 0;
												SetPlayerAnim(22, true);
												yspeed = 20;
												if (Cheats.Active(Cheat.DrillKick))
												{
													// Right overrides left and down overrides up since
													// each is checked later; with no input the dive goes
													// forward.
													int horzInput = 0;
													int vertInput = 0;
													if (input.Left() != 0)
													{
														horzInput = -1;
													}
													if (input.Right() != 0)
													{
														horzInput = 1;
													}
													if (input.Up() != 0)
													{
														vertInput = -1;
													}
													if (input.Down() != 0)
													{
														vertInput = 1;
													}

													if (horzInput == 0 && vertInput == 0)
													{
														horzInput = direction;
													}

													// Multiplying by direction makes the speed
													// facing-relative: facing -1 and holding left gives
													// +13, forward.
													xspeed = horzInput * 13 * direction;
													yspeed = vertInput * 13;

													// Straight up keeps a small forward drift of 3, and
													// a purely horizontal dive gets a slight upward -3;
													// powerup 0 scales xspeed by 1.2 here.
													if (horzInput == 0 && vertInput == -1)
													{
														xspeed = 3;
													}
													if (horzInput != 0 && vertInput == 0)
													{
														yspeed = -3;
													}
													if (Powerup(0))
													{
														xspeed *= 1.2f;
													}
												}
												else if (Powerup(0))
												{
													xspeed *= 1.5f;
												}

												Sound.Play("swosh", 0.5f, 1);
												Sound.Play("laser5", 0.5f, 1);
												Sound.Play("laser1", 0.5f, 1);
												SetDrillKickAngle();
												Kick(animation, false);
												rolling = true;
												// The dive gets a fresh shot id before DropKick runs
												// for the first time this same frame.
												kickshotid = NewShotID();
												DropKick();
											}
										}
									}
								}
							}
						}




						// xmomentum shrinks 5% per frame when input opposes motion, on the ground
						// or below speed 1, else 0.5%, then loses 0.001 with a floor of 0; e.g.
						// 0.5 on the ground becomes 0.474.
						xspeed += (goalspeed - xspeed) * xmomentum;

						if ((runinput != Math.Sign(xspeed * direction) && runinput != 0) || (onground || Math.Abs(xspeed) < 1))
						{
							xmomentum *= 0.95f;
						}
						else
						{
							xmomentum *= 0.995f;
						}
						xmomentum -= 0.001f;
						if (xmomentum < 0)
						{
							xmomentum = 0;
						}
					}
					else
					{
						// Stun clears fall time, any roll and all shot presses; stunpar counts
						// stun frames and ends the stun after 120, or after brickheight for type
						// 2.
						falltime = 0;
						dodgerolltime = 0;

						for (int i = 0; i < lastshotpress.Length; i++)
						{
							lastshotpress[i] = 0;
						}
						stunpar++;
						if (stunpar > 120)
						{
							stunframes = 0;
						}
						if (stunpar > brickheight && stuntype == 2)
						{
							stunframes = 0;
						}
						// Type -1 freezes in place and counts down even in the air; type 0 pulls
						// xspeed toward -6 × stunframes/20, e.g. 20 frames left targets -6.
						if (stuntype == -1)
						{
							xspeed = 0;
							yspeed = 0;
							stunframes--;
						}
						else if (stuntype == 0)
						{
							xspeed += ((-6 * (stunframes / 20.0f)) - xspeed) * (1 - xmomentum);
						}
						else if (stuntype == 1)
						{
							if (onground)
							{
								xspeed = -1.5f * (stunframes / 24.0f);
							}
							else
							{
								SetPlayerAnim(27, true);
								yspeed -= 0.1f;
								xspeed += ((-3) - xspeed) * (1 - xmomentum);
							}
						}
						else if (stuntype == 2)
						{
							if (!onground)
							{
								SetPlayerAnim(27, true);
								if (isconveyorstun)
								{
									// Type 2 arcs yspeed from -20 to 25 over 60 stun frames, or
									// rises from conveyorsuperyspeed - 2 by half a unit per frame
									// on a conveyor.
									yspeed = conveyorsuperyspeed - 2 + stunpar / 2.0f;
								}
								else
								{
									yspeed = MathHelper.Lerp(-20, 25, stunpar / 60.0f);
								}
								// Backward speed eases from -15 at stunpar 0 to -3 at stunpar 200,
								// then holds.
								xspeed = MathHelper.Clamp(-10 + stunpar / 25.0f, -10, -2) * 1.5f;
							}
							else
							{
								if (conveyorsuperspeedoverride == 0)
								{
									xspeed = -1.5f * (stunframes / 30.0f);
								}
								else
								{
									xspeed = 0;
								}
							}
						}
						else if (stuntype == 3)
						{
							if (!onground)
							{
								SetPlayerAnim(28, true);
								xspeed = 3;
							}
							else
							{
								xspeed = 1.5f * (stunframes / 30.0f);
							}
						}



						// Stuns other than -1 count down only on the ground, so an airborne stun
						// lasts until landing or the stunpar limit.
						if (stunframes > 0)
						{
							if (onground)
							{
								stunframes--;
							}
						}

						// Stun gravity is 0.75, skipped for type -1 and while the conveyor
						// override runs.
						if (onground == false && stuntype > -1 && conveyorsuperspeedoverride == 0)
						{
							yspeed += 0.75f;
						}
					}

					lockedframes--;
					if (lockedframes < 0) lockedframes = 0;

					if (shotdelay > 0)
					{
						// shotdelay counts down every frame on the ground or with noairdifference,
						// and skips every fifth frame in the air; superpower or weaponrandomtime
						// removes one extra while above 3, so 10 becomes 8.
						if ((noairdifference || onground) || totalframes % 5 != 0)
						{
							shotdelay--;
							if (superpowerpercent > 0 || weaponrandomtime > 0)
							{
								if (shotdelay > 3)
								{
									shotdelay--;
								}
							}
						}


					}

					// Animation choice is skipped during a roll and animation 45.
					if (dodgerolltime <= 0 && animation != 45)
					{
						if (onground == false)
						{
							walktime++;
							// Rising animation 2 becomes 4 once yspeed passes -2, and the listed
							// ground animations switch to 4 at frame 4 on leaving the ground.
							if (animation == 2 && yspeed > -2)
							{
								SetPlayerAnim(4);
							}
							if (animation == 0 || animation == 1 || animation == 5 ||
								animation == 6 || animation == 7 || animation == 8 || animation == 9 ||
								animation == 10 || animation == 11 || animation == 41 || animation == 42 ||
								animation == 43 || animation == 46 || animation == 47 || animation == 55
								|| animation == 56 || animation == 57 || animation == 63 || animation == 64 || animation == 65 || animation == 79)
							{
								SetPlayerAnim(4);
								frame = 4;
							}
						}
						else
						{

							if (animation != 66 && animation != 67)
							{

								numkicks = 0;

								// A shot-type-2 animation on the ground maps back by subtracting 4
								// at the same frame (13 becomes 9), with 16 treated as 15.
								if (animation >= 0 && Player.bokianimation[animation, shot] == 2)
								{
									float pf = frame;
									if (animation == 16)
									{
										animation = 15;
									}
									SetPlayerAnim(animation - 4, true);
									frame = pf;
								}
								else
								{
									bool animhandled = false;

									if (animation == 55)
									{
										// During turn animation 55, while still turning or moving
										// faster than 2 and not holding down, dust is made and
										// below speed 0.7 the turn resolves to 19 or 56; the
										// walking logic is then skipped.
										if (runinput != direction || Math.Abs(xspeed) > 2)
										{
											if (input.Down() != input.hold)
											{
												if (onground && Cheats.Active(Cheat.Ninja) == false)
												{
													DustSmall(position + new Vector2(direction * 20, 0), 1);
												}
												if (Math.Abs(xspeed) < 0.7f)
												{
													if (runinput != direction && runinput != 0)
													{
														SetPlayerAnim(19);
													}
													else
													{
														SetPlayerAnim(56);
													}
												}
												animhandled = true;
											}
										}
									}


									if (!animhandled && runinput != 0 && lockedframes <= 0)
									{
										if (input.Down() != input.hold || control == false)
										{
											if (forcecrouch == false && forcecrouchframes == 0)
											{
												// walktime grows to 45 while pushing along facing; a
												// turn frame plays animation 19 with dust when
												// sliding backward, and touching a wall returns idle
												// animations to neutral.
												if (runinput == direction && walktime < 45)
												{
													walktime += 1;
												}

												if (running == false && runinput != 0 && animation != 47)
												{
													SetPlayerAnim(47);
													frame = 5;
												}

												bool keepanim = (animation == 1 || animation == 18 || animation == 47
													|| animation == 89 || animation == 19) && higherground == false || noruninput;

												if ((animation == 0 || animation == 1 || animation == 18 || animation == 19) && touchingwall == true)
												{
													PlayNeutralAnimation();
												}
												else if (keepanim == false)
												{
													if (higherground == true)
													{
														if (xspeed < 0 && Cheats.Active(Cheat.Ninja) == false)
														{
															DustBig(position, 9, -direction);
														}
														SetPlayerAnim(19);
													}
													else if (animation == 6 || animation == 7)
													{
														SetPlayerAnim(89);
													}
													else if (animation != 5)
													{
														SetPlayerAnim(18);
													}
												}
												animhandled = true;
											}
										}
									}

									if (!animhandled && animation >= 0 && Player.bokianimation[animation, shot] == 0)
									{
										// Idle crouch uses 46 on a turn frame, else 6 or 79.
										// Releasing crouch plays 6 or 79 in reverse from frame 5
										// at most, ending at 64 or 0; otherwise the neutral
										// animation plays unless the scene is "Exgal".
										if (input.Down() == input.hold && control == true ||
											(control == false && controlduck == true)
											|| forcecrouch || forcecrouchframes > 0)
										{
											if (higherground == true)
											{
												SetPlayerAnim(46, true);

											}
											else if (animation != 7 && animation != 46 && animation != 90)
											{
												if (running)
												{
													SetPlayerAnim(6);
												}
												else
												{
													SetPlayerAnim(79);
												}
											}
										}
										else if (animation != 5)
										{
											if (animation == 6 || animation == 79)
											{
												reverseanim = true;
												if (animation == 6)
												{
													reverseto = 64;
												}
												else
												{
													reverseto = 0;
												}
												if (frame >= 5) frame = 5;
											}
											else if (animation == 7)
											{
												if (running)
												{
													SetPlayerAnim(6);
													reverseto = 64;
												}
												else
												{
													SetPlayerAnim(79);
													reverseto = 0;
												}
												frame = 5;
												reverseanim = true;
											}
											else if (Cutscene.currentScene != "Exgal")
											{
												PlayNeutralAnimation();
											}
										}
									}
								}
							}
							else
							{
								// Animations 66 and 67 on the ground lose 5% speed per frame;
								// reversevictory plays 66 backwards from its last frame and adds
								// half its speed to frame while below 4.
								xspeed *= 0.95f;

								if (reversevictory && animation == 67)
								{
									SetPlayerAnim(66);
									frame = Player.bokianimation[66, length] - 1;
									reverseanim = true;
									reverseto = 64;
								}
								if (reversevictory && animation == 66 && frame < 4)
								{
									frame += Player.bokianimation[66, speed] * 0.5f;
								}

							}
						}
					}

					// While rapidfireactive, shooting animations (shot types 1 and 2) are pinned
					// to frame 7 until rapidfiretime runs out.
					if (rapidfiretime > 0)
					{
						rapidfiretime--;
						if (rapidfireactive)
						{
							if (Player.bokianimation[animation, shot] == 1 || Player.bokianimation[animation, shot] == 2)
							{
								frame = 7;
							}
						}

					}


					if (control == true)
					{
						// lookingdowntime counts frames holding down, or falling with no
						// enemycontrolling, unless controllookup; lookinguptime counts holding up
						// (not while grounded against a wall) or controllookup.
						if ((input.Down() == input.hold || (yspeed > 0 && onground == false && enemycontrolling == null)) && controllookup == false)
						{
							lookingdowntime++;
						}
						else
						{
							lookingdowntime = 0;
						}

						if ((input.Up() == input.hold && (onground == false || touchingwall == false))
							|| controllookup == true)
						{
							lookinguptime++;
						}
						else
						{
							lookinguptime = 0;
						}

						// standstilltime counts idle frames in the listed animations only while
						// neither look timer is running.
						if ((lookingdowntime == 0 && lookinguptime == 0) && ((animation == 0 || animation == 64
							|| animation == 65 || (animation >= 68 && animation <= 71))))
						{
							standstilltime++;
						}
						else
						{
							standstilltime = 0;
						}

					}
					else
					{
						// Without control, lookinguptime drains by brickheight per frame to 0,
						// except with an Aekros CutsceneMaster or in training.
						if ((CutsceneMaster is Aekros) == false && !training)
						{
							lookinguptime -= brickheight;
							if (lookinguptime < 0)
							{
								lookinguptime = 0;
							}
						}
						lookingdowntime = 0;
						standstilltime = 0;
					}
					if ((Main.screenbottomthreshold <= 0 && Main.loopvertically == false))
					{
						float h;
						if (gravity == 0)
						{
							h = ((position.Y - (playheight - 140)) / 100);
						}
						else
						{
							h = ((position.Y - (playheight - 80)) / 50);
						}
						if (h > 0)
						{
							// Below that line, falling is capped at 20 and braked by 0.5h per
							// frame, with an extra 0.1h once moving up. The frame the push turns
							// upward restores the air jump, ends positive-type stuns and sets
							// animation 2 from 3, 4 or 17.
							if (yspeed > 20)
							{
								yspeed = 20;
							}
							if (yspeed > 0)
							{
								forcefulljump = true;
							}
							float pf = yspeed;
							yspeed -= 0.5f * h;
							if (yspeed < 0)
							{
								yspeed -= 0.1f * h;
								if (pf >= 0)
								{
									doublejumped = false;
									if (stuntype > 0)
									{
										stunframes = 0;
										stunpar = 0;
									}

									if (animation == 3 || animation == 4 || animation == 17)
									{
										SetPlayerAnim(2);
									}
								}
							}

							if (yspeed < -20)
							{
								yspeed = -20;
							}



						}
						// A hard floor sits at playheight + 100; with crouched equal to 2 it
						// forces animation 4 and a 40-frame drill kick delay.
						if (position.Y > playheight + 100)
						{
							position.Y = playheight + 100;
							if (crouched == 2)
							{
								SetPlayerAnim(4);
								drillkickdelay = 40;
							}
						}
					}

					// Saved last so the next frame's landing checks compare against this frame's
					// ground state.
					ongroundlastframe = onground;
					if (onground && dropkicktotaltime > 0)
                    {
						// dropkicktotaltime drains only on frames spent on the ground.
						dropkicktotaltime--;
                    }
				}

				if(drillkickdelay > 0)
                {
					drillkickdelay--;
                }

				if (conveyorsuperspeedoverride > 0)
				{
					// When the conveyor override reaches 0, position.Y is moved back by the
					// current yspeed once.
					conveyorsuperspeedoverride--;
					if (conveyorsuperspeedoverride == 0)
					{
						position.Y -= yspeed;
					}
				}

				// falltime counts consecutive frames falling in the air and resets on any other
				// frame.
				if (onground == false && yspeed > 0)
                {
					falltime++;
                }
                else
                {
					falltime = 0;
                }

                return true;
			}
		}
	}
}
