/*
 * Runs one frame of the boss's second form as a state machine on coreaction: Intro, then FlyAway,
 * then Normal, then Dead. Every call first keeps the boss at full hitpoints and with a single
 * 150-radius collision circle, then runs the branch for the current action. In Normal the method
 * drives the player's position itself: it handles dashes, shots and the super button, and a
 * button-mashing clash measured by clashpercent. Losing the clash restarts the attack rounds, and
 * winning it moves to Dead. coretimer counts frames within an action and is advanced at the end,
 * or inside the Dead branch, and speedlerp smooths speed last.
 */
using System;
using System.Linq;

using WinForms = System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Aekros : Enemy
		{
			public void SecondFormUpdate()
			{
				player.noinvinceffect = true;
				if (coreaction != CoreAction.Dead)
				{
					// Ambient hum while alive: quieter (0.4) in Normal, 0.8 otherwise, scaled by
					// player proximity, on two cadences (every brickheight frames and every 40
					// frames) with different third arguments.
					float vol = 0.8f;
					if (coreaction == CoreAction.Normal) { vol = 0.4f; }

					if (frame % brickheight == 0)
					{
						Sound.Play("sun", Sound.GetVolumeMultPlayerProximity(position, 300f, 700f) * vol, 0f);
					}
					if (frame % 40 == 0)
					{
						Sound.Play("sun", Sound.GetVolumeMultPlayerProximity(position, 300f, 700f) * vol, 1f);
					}
				}
				// Reset every frame so damage never accumulates; the fight ends only through the
				// clash outcome in the Normal branch.
				hitpoints = hitpointmax; //immortal

				// Collapses any multi-circle collision shape to one circle at zero offset; after
				// the first pass Count is 1 and this is skipped. The indexer below needs at least
				// one entry to exist.
				if (collisionradius.Count() > 1)
				{
					collisionradius.Clear();
					collisionradius.Add(0);
					collisionoffset.Clear();
					collisionoffset.Add(Vector2.Zero);
				}
				collisionradius[0] = 150;

				if (coreaction == CoreAction.Intro)
				{
					int lookstart = 40;
					float approachframes = 40f;
					int flyawayframe = 130;
					// After lookstart frames the boss eases toward a point 250 above the player,
					// offset in player.direction; approach ramps 0..1 over 40 frames and ease
					// reaches 1 after a third of that.
					if (coretimer > lookstart)
					{
						player.controllookup = true;
						player.lookinguptime = 100;
						float approach = (coretimer - lookstart) / approachframes;
						if (approach > 1f) { approach = 1f; }
						// Example: coretimer 50 gives approach 10/40 = 0.25 and ease 0.75, so the
						// horizontal offset is 350 - 25 = 325 and X speed is the gap /20 * 0.25 *
						// 0.75.
						float targetx = player.positioncenter().X + player.direction * (350f - approach * 100f);
						float targety = player.positioncenter().Y - 250f;
						float ease = MathHelper.Clamp(approach * 3f, 0f, 1f);
						speed.X = (targetx - position.X) / 20f * approach * ease;
						speed.Y = (targety - position.Y) / 15f * ease;
						if (player.onground) { player.xmomentum = 0f; }

						// Checked inside the coretimer > lookstart block; coretimer steps by one,
						// so it hits 130 exactly once.
						if (coretimer == flyawayframe)
						{
							coreaction = CoreAction.FlyAway;
							coretimer = 0;
						}
					}
					player.target = player.positioncenter();
					player.direction = -1;
					// Player faces the boss: direction 1 when the boss is to the player's right.
					if (position.X > player.position.X) { player.direction = 1; } //aekros faces player
				}

				if (coreaction == CoreAction.FlyAway)
				{
					player.target = player.positioncenter();
					player.direction = -1;
					if (position.X > player.position.X) { player.direction = 1; } //aekros faces player

					if (coretimer == 40) { player.lookinguptime = 0; }

					if (coretimer == 47) { player.SetPlayerAnim(80); }
					// Boss accelerates upward by 0.5 per frame while horizontal speed decays 2%
					// per frame; player cues are keyed to exact coretimer values 40, 47, 130 and
					// 140.
					speed.Y -= 0.5f;
					speed.X *= 0.98f;

					if (coretimer == 130) { player.controlduck = true; }

					if (coretimer == 140)
					{
						player.controlduck = false;
						ShakeScreen(30, 20f);
						Sound.Play("shine", 1f, 1f, true, player.positioncenter());
						Vector2 poof = new Vector2(0f, -1f);
						// 40 radial particles spaced 2π/40 apart, plus 40 puffs scattered within
						// 30 units of the player and sent along poof.
						for (int i = 0; i < 40; i++)
						{
							float ang = i * Pi * 2 / 40;
							new Particle(player.positioncenter(), AngleToVector(ang) * 10f, 2, 1f, 2f, Color.White, Color.Yellow, 0f, rand.Next(17, 20), new Vector2(1f, 1f), new Vector2(1f, 0f), ang);
							new Particle(player.positioncenter() + AngleToVector(RandAngle()) * 30 * (RandUnit()), poof * RandUnit() * 10f, 2, 2f, 3f, Color.White, Color.Yellow, 0f, rand.Next(20, 25), new Vector2(1f, 1f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, poof));
						}
					}

					if (coretimer >= 140)
					{
						player.ignorecollision = true;
						player.SetPlayerAnim(2);
						// Launch accelerates each frame: at coretimer 140 yspeed is -(40)/2 - 12 =
						// -32, at 160 it is -42.
						player.yspeed = -(coretimer - 100) / 2f - 12f;
					}

					if (coretimer >= 140)
					{
						// fadeout rises 1/30 per frame, so about 30 frames after 140 it passes 1
						// and the scene switches to Normal with frame and timers zeroed, the boss
						// parked offscreen right at mid height for zoom 0.8, the camera reset and
						// the letterbox removed.
						fadeout += 1 / 30f;
						if (fadeout > 1f)
						{
							FreezeForFrames(10);
							player.aekrossuper = null;
							player.controllookup = false;
							fadeout = 1f;
							coreaction = CoreAction.Normal;
							coretimer = 0;
							frame = 0;
							position.Y = screenheight / 0.8f / 2; //camzoom 0.8
							position.X = screenwidth + 200;
							camera = cameray = 0;
							speed = Vector2.Zero;
							letterboxpercent = 0f;
						}
					}
				}

				if (coreaction == CoreAction.Normal)
				{
					CollisionRadiusPlayer(position, 150, 10f, this);

					//setup
					int camerafocusbuffer = 30;
					// Play bounds in world units: screen edges inset 30 pixels (70 vertically)
					// divided by zoom; at zoom 0.8 minx is 37.5.
					float minx = camerafocusbuffer / camerazoom;
					float maxx = (screenwidth - camerafocusbuffer) / camerazoom;
					float miny = (camerafocusbuffer + 40) / camerazoom;
					float maxy = (screenheight - camerafocusbuffer - 40) / camerazoom;
					float clashoffset = 400f; //player end height difference
					int frametotalfinal = 150;
					int frametotal = 150;
					int frametotalmove = 160;
					int frametotalshootafter = 200;

					// backgroundtype = clamp(frame/75 - 2): -1 until frame 75, 0 at 150, 1 from
					// 225.
					backgroundtype = -1f + frame / (float)frametotalfinal;
					backgroundtype = MathHelper.Clamp(backgroundtype * 2, -1f, 1f);
					// Scroll angle lerps from 1.5π to 0 as backgroundtype goes -1 to 1, and
					// magnitude peaks mid-transition: at frame 150 the angle is 0.75π and length
					// 5*2 = 10, at either end the length is 2.
					Vector2 dir = AngleToVector(MathHelper.Lerp(Pi * 1.5f,0f,(backgroundtype + 1f) / 2f));
					dir *= MathHelper.Lerp(5f, 1f, Math.Abs(backgroundtype));
					dir *= 2f;
					backgroundscroll += dir;

					if (!finisheractivated)
					{
						zoomtarget = 0.8f;
						zoomspeed = 0.05f * 20;
					}

					// Set on frames where position is written directly, so the movetarget-based
					// speed below does not overwrite it.
					bool dontapply = false;
					//start
					if (coreattacknum == -1)
					{
						if (finisheractivated)
						{
							if (player.aekrossuper.step == GodLaser.Step.laser3)
							{
								// During laser3 the boss target slides toward the right edge,
								// raised by clashpercent * 400, weighted by the super's frame over
								// 120.
								movetarget = Vector2.Lerp(movetarget, new Vector2((screenwidth / camerazoom) - 80f, (maxy + miny) / 2 - (clashpercent * clashoffset)), MathHelper.Clamp(player.aekrossuper.frame / 120f, 0f, 1f));
							}
							speed = (movetarget - position) / 15f;
						}
						else
						{
							int startupframes = 50;
							// Opening: for 50 frames the boss climbs 25 units per frame from maxy
							// + 100, then waits offscreen right until frame 160, then glides in
							// and starts attack 0 once frame passes 160 + brickheight.
							if (frame < startupframes)
							{
								dontapply = true;
								position.X = (maxx - minx) / 2f;
								position.Y = maxy - 25 * frame + 100f;
								speed.Y = -25f;
								speed.X = 0f;
							}
							else if (frame < frametotalmove)
							{
								position.X = screenwidth / camerazoom + 250f;
								position.Y = (maxy - miny) / 2 + 400f;
							}
							else
							{
								movespeed = 0.05f;
								movetarget.X = 600f / camerazoom;
								movetarget.Y = (maxy - miny) / 2 + 100f;

								if (frame > frametotalmove + brickheight)
								{
									coreattacknum = 0;
									coretimer = 0;
								}
							}
						}
					}
					else
					{
						AttackScripts();
					}

					if (!dontapply)
					{
						// Proportional approach: with movespeed 0.05 the boss covers 5% of the
						// remaining gap per frame.
						speed = (movetarget - position) * movespeed;
					}

					// Trail points drift left 10 per frame once the opening is past frame 150 or
					// attacks run; before that they sink 5 per frame.
					if (frame >= frametotal || coreattacknum != -1)
					{
						for (int i = 0; i < player.trailpositions.Length; i++)
						{
							player.trailpositions[i].X -= 10f;
						}
					}
					else
					{
						//move player trail offscreen
						for (int i = 0; i < player.trailpositions.Length; i++)
						{
							player.trailpositions[i].Y += 5f;
						}
					}

					if (frame < frametotal && coreattacknum == -1 && !finisheractivated)
					{
						// Player rises 25 per frame from maxy + 1000 until frame 140, then for the
						// last 10 frames of the opening jumps to x -100 with a target at x 200,
						// mid screen, and eases 1/10 of the vertical gap per frame.
						if (frame < frametotal - 10)
						{
							player.position.X = (minx + maxx) / 2f;
							player.position.Y = maxy - 25 * frame + 1000f;
							playertarget = player.positioncenter();
							player.SetPlayerAnim(2);
						}
						else
						{

							player.SetPlayerAnim(88);
							player.position.X = -100f;
							playertarget.X = 200f;
							playertarget.Y = screenheight / 2 / camerazoom;
							if (player.position.Y < -200f) { player.position.Y = -200f; }
							player.position.Y += (playertarget.Y - player.positioncenter().Y) / 10f;
						}
						player.direction = 1;
					}
					else
					{
						//shooting phase
						float shootingfocuspull = (frame - 25) / 30f;
						if (coreattacknum >= 0)
						{
							shootingfocuspull = 1f;
						}
						shootingfocuspull = MathHelper.Clamp(shootingfocuspull, 0f, 1f);
						if (coretimer < 0) { shootingfocuspull /= 2f; }
						if (player.xmomentum > 0.2f && coretimer >= 0) { shootingfocuspull *= 3; }

						player.direction = 1;

						if(finisheractivated && player.aekrossuper.step == GodLaser.Step.laser3)
						{
							// Mirrors the boss target: the player slides toward x 50 lowered by
							// clashpercent * 400, so at clashpercent 1 the two sit 800 apart
							// vertically.
							playertarget = Vector2.Lerp(playertarget, new Vector2(50f, (maxy + miny) / 2f + (clashpercent * clashoffset)), MathHelper.Clamp(player.aekrossuper.frame/120f,0f,1f));
						}

						player.position += (playertarget - player.positioncenter()) / (20 - shootingfocuspull * 5);

						Vector2 dir2 = Vector2.Zero;
						// Later checks override earlier ones: Down wins over Up and Right over
						// Left.
						if (input.Up() == input.hold) { dir2.Y = -1f; }
						if (input.Down() == input.hold) { dir2.Y = 1f; }
						if (input.Left() == input.hold) { dir2.X = -1f; }
						if (input.Right() == input.hold) { dir2.X = 1f; }

						if (player.xmomentum < 0.2f) { player.allaekrosrings = true; }

						// Movement input is read only after frame 200, not mid-dash, and not while
						// the super is in laser3.
						if (player.xmomentum < 0.2f && frame > frametotalshootafter)
						{
							if (player.aekrossuper == null || player.aekrossuper.step != GodLaser.Step.laser3)
							{
								// Animation swap: holding left while 88 plays runs 87 in reverse
								// from frame 3 back to 86; otherwise 86 moves on to 87.
								if (dir2.X != 0f || Math.Abs(player.position.X - playertarget.X) <= 10f)
								{
									if (dir2.X < 0f)
									{
										if (player.animation == 88)
										{
											player.SetPlayerAnim(87);
											player.reverseanim = true;
											player.frame = 3;
											player.reverseto = 86;
										}
									}
									else if (player.animation == 86)
									{
										player.SetPlayerAnim(87);
									}
								}

								if ((input.Jump() == input.push || input.Dodge() == input.push) && !finisheractivated)
								{
									// Dash: target jumps 230 units along the held direction, or
									// right if none is held; 5 invincibility frames. Momentum 0.5
									// decays 5% per frame, so it drops below 0.2 after 18 frames
									// and input resumes.
									playertarget = player.positioncenter();
									player.invincibilityframes = 5;
									player.xmomentum = 0.5f;

									if (DistanceSq(Vector2.Zero, dir2) < 0.1f * 0.1f) { dir2 = new Vector2(1f, 0f); }
									playertarget += dir2 * 23 * 10;

									Sound.Play("shine", 1f, 1f, true, player.positioncenter());
									for (int i = 0; i < 40; i++)
									{
										float ang = i * Pi * 2 / 40;
										new Particle(player.positioncenter(), AngleToVector(ang) * 10f, 2, 1f, 2f, Color.White, Color.Yellow, 0f, rand.Next(17, 20), new Vector2(1f, 1f), new Vector2(1f, 0f), ang);
										new Particle(player.positioncenter() + AngleToVector(RandAngle()) * 30 * (RandUnit()), dir2 * RandUnit() * 10f, 2, 2f, 3f, Color.White, Color.Yellow, 0f, rand.Next(20, 25), new Vector2(1f, 1f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, dir2));
									}
								}
								else if(dir2 != Vector2.Zero)
								{
									// Steering moves the target 10 units per frame, scaled by the
									// super's playermovespeed during the finisher.
									dir2.Normalize();
									if (finisheractivated)
									{
										dir2 *= player.aekrossuper.playermovespeed * 0.5f;
									}
									playertarget += dir2 * 10f;
								}
							}
						}

						if (finisheractivated)
						{
							// During the finisher the player is kept in the left 40% of the screen
							// and the boss between 60% and 50 short of the right edge.
							playertarget.X = MathHelper.Clamp(playertarget.X, 50f, screenwidth / camerazoom * 0.4f);
							movetarget.X = MathHelper.Clamp(movetarget.X, screenwidth / camerazoom * 0.6f, screenwidth / camerazoom - 50f);
						}

						Vector2 playertargetclamp = playertarget;
						playertargetclamp.X = MathHelper.Clamp(playertarget.X, minx, maxx);
						playertargetclamp.Y = MathHelper.Clamp(playertarget.Y, miny, maxy);

						// Bounds blend in with weight 1 - 4*momentum: ignored at momentum 0.25 or
						// more, so a dash may overshoot; the left bound is enforced fully just
						// below.
						playertarget = Vector2.Lerp(playertarget, playertargetclamp, MathHelper.Clamp(1f - player.xmomentum * 4, 0f, 1f));

						if (playertarget.X < playertargetclamp.X)
						{
							playertarget.X = playertargetclamp.X;
						}

						player.xmomentum *= 0.95f;

						// Shot presses latch in playershoot until one fires, so a press during
						// cooldown still fires once shotdelay reaches 0; shots are spaced 12
						// frames apart.
						playershoot |= player.input.ShotCurrent() == input.push || player.input.Shot(0) == input.push || player.input.Shot(1) == input.push || player.input.Shot(2) == input.push;
						if (player.xmomentum < 0.2f && playershoot && player.shotdelay == 0 && !finisheractivated && frame > frametotalshootafter)
						{
							new AekrosShot(player.positioncenter() + new Vector2(20f, 0), new Vector2(15f, 0f), 1f, CoreAttack.Spray, null) { isPlayerControlled = true }.ShotEffect(true);
							player.shotdelay = 12;
							playershoot = false;
						}

						if (player.input.ShotSuper() == input.push || player.input.Shot(3) == input.push)
						{
							if (!finisheractivated)
							{
								// The super needs a full meter (exactly 1). Two GodLaser objects
								// are created and each updated once, the first linked to this
								// boss, and coreattacknum -1 hands movement to the finisher branch
								// above.
								if (chargemeter == 1f)
								{
									finisheractivated = true;
									GodLaser g = new GodLaser();
									g.isFinishingBlow = true;
									g.aekroscore = this;
									g.Update();
									g = new GodLaser();
									g.isFinishingBlow = true;
									g.Update();
									coreattacknum = -1;
								}
								else
								{
									chargeflash = 1f;
									Sound.Play("error", 1f, 0f);
									Sound.Play("error", 1f, 0f);
								}
							}
						}
					}

					// Player physics is overridden every frame: speeds zeroed and input locked,
					// while position is written directly by this method.
					player.control = true;
					player.noinputframes = 300;
					player.xspeed = 0;
					player.yspeed = 0;

					// Fades in by 1/30 per frame after frame 5.
					if (frame > 5) { fadeout -= 1 / 30f; }
					if (player.invincibilityframes > 0) { player.invincibilityframes--; }

					for (int i = 0; i < 10; i++)
					{
						camerafocuspoints.Add(Vector2.One * -10000f);
					}

					// Clashing without an active finisher: a large blast clears player shots,
					// knocks the player to x 1200 with momentum 2 and a target at x 0, halves the
					// charge meter, resets clash counters and restarts attacks with Rapidfire
					// after a 120-frame negative coretimer countdown.
					if (clashing && !finisheractivated)
					{
						Sound.soundtotalvolume = 0f;
						Sound.Play("nuke4", 1f, 0f);
						Sound.Play("nuke4", 1f, -1f);
						Sound.Play("sun", 1f, -1f);
						Sound.Play("explode2", 1f, -1f);
						Sound.Play("explode2", 1f, 0f);
						Sound.Play("shutdown2", 1f, -1f);
						Sound.Play("demondeath", 1f, 0f);
						Sound.Play("demondeath", 1f, -1f);
						Sound.Play("explode3", 1f, -0.8f);
						Sound.Play("explode3", 1f, -0.9f);
						Sound.Play("explode3", 1f, -1f);
						player.SetPlayerAnim(86, true);
						groundshake = 0f;
						groundshakeadd = 0f;
						ShakeScreen(60 * 4, 20f);
						ScreenFlash(1f, 180);
						clashing = false;
						foreach (PlayerShot ps in playershots)
						{
							ps.delete = true;
							ps.Delete();
						}
						playershots.Clear();

						position.Y = screenheight / 0.8f / 2; //camzoom 0.8
						player.position.Y += (position.Y - player.positioncenter().Y);
						player.position.X = 1200f;
						playertarget = player.positioncenter();
						movetarget = position;
						DamagePlayer(position, 20f, 0, -1, true, this);
						player.xmomentum = 2f;
						playertarget.X = 0f;

						for (int i = 0; i < 3; i++) { player.aekrosringoverridepercent[i] = 0f; }
						player.allaekrosrings = false;

						chargemeter = 0.5f;
						maxchargemeter = 0.5f;
						chargemeterlast = 1f;
						chargemeterchunkdisplay = 1f;
						clashpercent = -0.2f;
						numbuttonspressed = 0;
						buttonpresstimer = 0f;
						framessincelastbutton = 0;
						finisheractivated = false;
						playershoot = false;

						FreezeForFrames(20);
						coreattack = CoreAttack.Rapidfire;
						coretimer = -120 * 1;
						coreattacknum = 0;
						clashsoundvolume = 0f;
						clashsoundmaxvolume = 0f;
						if (clashsound != null)
						{
							clashsound.Stop();
							clashsound = null;
						}
					}
					else if (clashing)
					{
						// Mash feedback decays 0.05 per frame from the 1.5 set on each press.
						buttonpresstimer -= 0.05f;
						if (buttonpresstimer < 0f)
						{
							buttonpresstimer = 0f;
						}

						framessincelastbutton++;
						// Any listed button counts as a press; once clashpercent reaches 1,
						// presses are also generated every 10th idle frame or at random one frame
						// in ten.
						if (input.ShotCurrent() == input.push || input.ShotSuper() == input.push || input.Shot(0) == input.push || input.Shot(1) == input.push || input.Shot(2) == input.push || input.Jump() == input.push || input.Dodge() == input.push || input.SwitchL() == input.push || input.SwitchR() == input.push || (clashpercent >= 1f && framessincelastbutton > 5 && (framessincelastbutton % 10 == 0 || rand.Next(0,10) == 0)))
						{
							numbuttonspressed++;
							if (numbuttonspressed > 200) { numbuttonspressed = 200; }
							if (clashpercent < 1f)
							{
								// Each press adds (7 + n/20)/350 while below 1, with n capped at
								// 200: the first press adds about 0.020, the 200th about 0.049.
								clashpercent += (7 + (numbuttonspressed / 20f)) * 1f / 350;
							}
							Sound.Play("laser5", 1f, Main.RandUnit() * 0.3f + 0.2f, true, player.aekrossuper.clashpoint);
							Sound.Play("laser5", 1f, Main.RandUnit() * 0.3f - 0.5f, true, player.aekrossuper.clashpoint);
							buttonpresstimer = 1.5f;
							framessincelastbutton = 0;
							clashsoundvolume = 1f;
						}
						// Loop volume: its ceiling ramps up over 300 frames, and the per-press
						// level decays after 10 idle frames to a floor of 0.3.
						clashsoundmaxvolume += 1f / 300;
						if (clashsoundmaxvolume > 1f) { clashsoundmaxvolume = 1f; }
						if (framessincelastbutton > 10) { clashsoundvolume -= 1f / 30f; }
						if (clashsoundvolume < 0.3f) { clashsoundvolume = 0.3f; }
						if (clashsound == null)
						{
							clashsound = Sound.PlayPreLoaded(sounds[3], 0f, 0f, false, Vector2.Zero, true, true);
						}
						clashsound.Volume = Sound.soundvolume * Sound.soundvolumemult * clashsoundvolume * clashsoundmaxvolume * 0.55f;

						// Lost clash: at -1 with 40 idle frames the finisher is cancelled;
						// clashing is not cleared here, and the reset branch above runs whenever
						// clashing is set without a finisher.
						if (clashpercent <= -1f && framessincelastbutton >= 40)
						{
							ShakeScreen(brickheight, 20f);
							ScreenFlash(1f, brickheight);
							FreezeForFrames(brickheight);
							finisheractivated = false;

							Sound.Play("konthetlaser", 1f, -1f);
							Sound.Play("explode3", 1f, -0.8f);
							Sound.Play("explode3", 1f, -0.9f);
							Sound.Play("explode3", 1f, -1f);

							clashsoundvolume = 0f;
							clashsoundmaxvolume = 0f;
							if (clashsound != null)
							{
								clashsound.Stop();
								clashsound = null;
							}
						}
						else if (clashpercent >= 1f)
						{
							// Won clash: clashpercent climbs 0.0025 per frame from 1 to 2 (400
							// frames), whitening the screen and lowering sound through whitefade,
							// then switches to Dead.
							Sound.MusicFade(370);
							clashpercent += 0.2f / 80;
							if (clashpercent > 2f)
							{
								clashpercent = 2f;
								coreaction = CoreAction.Dead;
								coretimer = 0;
								player.aekrossuper = null;
							}
							whitefade = MathHelper.Clamp(clashpercent - 1f, 0f, 1f);
							Sound.soundvolumemult = 1f - whitefade;
						}
						else
						{
							// difficultymult starts at 3, falls to 2 by frame 120, then to 1 by
							// frame 1200; at frame 600 it is 1.5, so idle drain is 4.5/350, about
							// 0.013 per frame.
							float difficultymult = 2f - Math.Min(frame / 1200f, 1f);
							difficultymult += 1f - Math.Min(frame / 120f, 1f);
							if ((numbuttonspressed >= 10 || frame >= 300) && framessincelastbutton > brickheight)
							{
								clashpercent -= 3f * difficultymult * 1f / 350;
							}
							else if (numbuttonspressed < 10 && frame < 300) { clashpercent -= 0.4f * difficultymult * 1f / 350; }
							else { clashpercent -= 0.6f * difficultymult * 1f / 350; }

							clashpercent = MathHelper.Clamp(clashpercent, -1f, 1f);
						}
					}
				}

				//game end animation
				if (coreaction == CoreAction.Dead)
				{
					Cutscene.currentScene = "AekrosExplode";
					int defloorframe = 135;
					int fallframes = 120;
					int breathpausebeforenuke = 80;
					// For 135 frames the player is held at y -600 and stripped of weapons, rings,
					// shots, particles and cape; coretimer advances here because the else branch
					// has its own increment.
					if (coretimer < defloorframe) //go to floor
					{
						endlesstimer.stop = true;
						player.ignorecollision = true;
						zoomtarget = 0.7f;
						zoomspeed = 1 / 15f;
						coretimer++;
						player.position.X = playwidth / 2 + camera;
						player.position.Y = -600f;
						player.forcefulljump = true;
						player.noinputframes = 5;
						player.invincibilityframes = 0;
						player.weapon[0] = -1;
						player.weapon[1] = -1;
						player.weapon[2] = -1;
						player.aekrosringoverridepercent[0] = 0f;
						player.aekrosringoverridepercent[1] = 0f;
						player.aekrosringoverridepercent[2] = 0f;
						foreach (PlayerShot ps in playershots) { ps.delete = true; }
						particles.Clear();
						particlesunder.Clear();
						player.cape = null;
						player.TryAddCape(false);
					}
					else
					{
						// land is 285: until then the player hovers at mid play height with a
						// 30-unit sine bob, eased 1/30 of the gap per frame; at 285 comes a burst
						// and a small hop, and after it the player falls at 0.5 per frame squared
						// until grounded.
						int land = defloorframe + 150;
						if (coretimer == land)
						{
							Sound.Play("shine", 0.7f, 1f);
							for (int i = 0; i < 40; i++)
							{
								float ang = i * Pi * 2 / 40;
								new Particle(player.positioncenter(), AngleToVector(ang) * 10f, 2, 1f, 2f, Color.White, Color.Yellow, 0f, rand.Next(27, 30), new Vector2(1f, 1f), new Vector2(0f, 1f), ang);
							}
							player.yspeed = -6f;
							player.SetPlayerAnim(3);
							player.allaekrosrings = false;
							player.controllookup = false;
						}
						else if (coretimer < land)
						{
							player.SetPlayerAnim(83);
							player.ignorecollision = true;
							float y = playheight / 2 + 30 + (float)Math.Sin(coretimer * 0.1f) * 30;
							player.position.Y += (y - player.positioncenter().Y) / 30f;
							player.yspeed = 0f;
						}
						else
						{
							//is on floor
							if (!player.onground) { player.falltime = 30; } //not invincible anymore
							player.lookinguptime = 0;
							player.ignorecollision = false;
							if (!player.onground) { player.yspeed += 0.1f * 5; }
						}

						// Camera lift ramps 0..1 over coretimer 315 to 355, moving the focus up to
						// 230 above the player.
						float percent = MathHelper.Clamp((coretimer - land - 30) / 40f, 0f, 1f);

						for (int i = 0; i < 2; i++)
						{
							camerafocuspoints.Add(player.positioncenter() + new Vector2(0f,-230f) * percent + new Vector2(40f,0f));
						}

						zoomtarget = 1f;
						zoomspeed = 0.005f;

						// whitefade falls 0.4/60 per frame, so a full white clears in 150 frames.
						whitefade -= 0.4f / 60;
						if (whitefade < 0f) { whitefade = 0f; }
						Sound.soundvolumemult = 1f - whitefade;

						player.noinputframes = 600;
						if (player.onground && coretimer > land + fallframes - 20)
						{
							player.VictoryLoop();
						}

						// Fires once at coretimer 485 (285 + 120 + 80); the list check keeps the
						// boss from being added twice.
						if (coretimer == land + fallframes + breathpausebeforenuke)
						{
							ScreenFlash(1f, brickheight);
							ShakeScreen(200, 20f);
							Scoring.score += 100000;
							Sound.Play("bossexplode", 1f, -1f);
							Sound.Play("bossexplode", 1f, 0f);
							Sound.Play("bossexplode", 1f, 1f);
							Sound.Play("nuke4", 1f, -1f);
							Sound.Play("nuke4", 1f, 0f);
							Sound.Play("nuke4", 1f, 1f);
							Sound.Play("sun", 1f, -1f);
							Sound.Play("demondeath", 1f, -1f);
							Sound.Play("shine", 1f, -1f);
							Sound.Play("shing", 1f, -1f);

							if (!enemiesbottomlayer.Contains(this))
							{
								enemiesbottomlayer.Add(this);
							}
						}

						if (coretimer >= land + fallframes + breathpausebeforenuke)
						{
							int framesformax = 300;
							int superframe = coretimer - land - fallframes - breathpausebeforenuke;
							// superframe counts from 485; crackpercent = (1 - s/300)^2, e.g. 0.25
							// at s 150 and 0 from s 300, which also stops the crack sounds.
							crackpercent = 1f - (float)(superframe) / (float)framesformax;
							if (crackpercent < 0f) { crackpercent = 0f; }
							crackpercent *= crackpercent;
							hixantpercent = -crackpercent * 3f;
							hixantcenter = new Vector2(400f, -1 * 1000f);

							if ((frame % 4) == 0 && crackpercent > 0f)
							{
								Sound.Play("explode", crackpercent, Main.RandUnit());
							}
							if ((frame % 9) == 0 && crackpercent > 0f)
							{
								Sound.Play("laser5", crackpercent, crackpercent * 2f - 1f);
							}
							if ((frame % 24) == 0 && crackpercent > 0f)
							{
								Sound.Play("flame", crackpercent, (float)(Main.rand.NextDouble()) - 1f);
							}

							int nukeframetotal = 180;
							// zpercent is negative until superframe 240 and reaches 1 at 420; the
							// boss slides linearly from (400, 0) toward (200, 600), extrapolated
							// outside that range.
							float zpercent = (superframe - 120 * 2) / (float)nukeframetotal;
							position.X = 400f - zpercent * 200f;
							position.Y = 0f + zpercent * 600f;

							if(superframe == 120 * 2 + 16)
							{
								Sound.Play("flame", 0.3f, -1f, true, new Vector2(100f, cameray + screenheight / 2));
							}

							if (zpercent > 0f && zpercent < 1f)
							{
								// Rumble intensity follows a half sine over zpercent 0..1, peaking
								// at 0.5.
								float intensity = (float)Math.Sin(zpercent * Pi);
								if (intensity > 0f && frame % 7 == 0)
								{
									Sound.Play("explode", intensity * 0.3f, Main.RandUnit() * 0.4f - 0.6f, true, new Vector2(100f, cameray + screenheight / 2));
								}
							}

							// At zpercent 1.5 (superframe 510, coretimer 995) the boss dies
							// without a death effect or item drops and is deleted.
							if (zpercent > 1.5f)
							{
								levelendtimer = 1230;
								player.allaekrosrings = false;
								nodeatheffect = true;
								donotspawnitems = true;
								killsthisround++;
								Death();
								delete = true;
							}
						}
						coretimer++;
					}
				}
				else if (coretimer > 0 || player.onground || coreaction != CoreAction.Intro)
				{
					coretimer++;
				}

				//smooth out movement to hide that its moving by jerking ticks
				speedlerp += (speed - speedlerp) / 3;
			}
		}
	}
}
