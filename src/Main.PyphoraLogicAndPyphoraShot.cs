/*
 * Drives a portal-dwelling boss enemy and defines the base class for the projectiles it conjures.
 * Pyphora runs a state machine. It rises out of a portal and spawns a ring of fish shots into its
 * left and right lists. It then waits and bobs until a player comes near. In Attacking it fires
 * the left list and later the right list by setting each shot's shoot flag, then sinks back into
 * the portal and reappears elsewhere. Each PyphoraShot keeps a reference to its master so its
 * portal depth is measured against the boss's portaly until it is released. Damage, drawing and
 * the portal particles all depend on how far the body sits below that portal line.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Pyphora : Enemy
		{
			/// <summary>
			/// Phases of the boss. SwitchAction is the usual way to change phase so that
			/// actiontimer restarts at zero; Spawn is replaced by OutPortal directly.
			/// </summary>
			enum Action
			{
				Wait,
				Alerted,
				Attacking,
				InPortal,
				OutPortal,
				Spawn
			}
			/// <summary>
			/// Chooses which PyphoraShot subclass OutPortal spawns and which name GetAttackNames
			/// reports.
			/// </summary>
			enum FishType
			{
				Dolphin,
				Shark,
				Jelly,
				Starfish,
				Eel
			}
			public override void Update()
			{
				{
					// alerttime is 1 when an alert starts and counts down to exactly 0. It sits at
					// -1 when the boss may be alerted again, and since only non-negative values
					// tick, -1 survives until the next alert.
					if (alerttime >= 0)
					{
						if (enemytype > 0)
                        {
							// With enemytype above 0 the countdown from 1 lasts 40 ticks;
							// otherwise it lasts 60.
							alerttime -= 0.025f;
                        }
						else
                        {
							alerttime -= 1f / 60f;
                        }
						if (alerttime < 0)
						{
							alerttime = 0;
						}
					}
					// && binds tighter than ||, so detection runs while waiting, or while emerging
					// once actiontimer passes brickheight.
					if (action == Action.OutPortal && actiontimer > brickheight || action == Action.Wait)
                    {
						// hit alone is enough; the 140-pixel proximity check is skipped in
						// database mode.
						if (hit || DistanceSq(position, GetNearestPlayer(position)) < 140 * 140 && !inDatabase)
						{
							// Only the reset value -1 passes, so an alert fires once per portal
							// cycle: afterwards alerttime is held at 0 until a teleport sets it
							// back to -1.
							if (alerttime < -0.01f)
							{
								hit = true;
								alerttime = 1;
								// play warning noise
								Sound.Play("alert", 0.7f, -0.3f, true, position);
							}
						}
					}
				}
				
					
				// Lifts the portal line by portaloffset and starts the body 50 below it, then
				// falls into the OutPortal block in the same tick.
				if (action == Action.Spawn)
                {
					position.Y += portaloffset;
					portaly = position.Y;
					position.Y += 50;
					action = Action.OutPortal;
					alerttime = -1;
                }
				// open portal
				if (action == Action.OutPortal)
				{
					// Re-anchors the portal 50 above the body at the start of each emergence;
					// after Spawn or a teleport this reproduces the portaly already set.
					if (actiontimer == 0)
					{
						portaly = position.Y - 50;
					}
					// Closes a tenth of the remaining gap to 1 per tick; the body starts rising
					// only once the portal is more than 90% open.
					portalpercent += (1f - portalpercent) / 10f;
					if (portalpercent > 0.9f)
					{
						int open = 120;
						float t = actiontimer / (float)open;
						// Damped bounce: the cosine is scaled by (1 - t)² below, so the wobble is
						// 70 at t=0 and dies out at t=1.
						float f = (float)Math.Cos(actiontimer / (float)open * Math.PI * 3f) * 70f;
						// The inner Lerp equals 2t - t², an ease-out; at t=0.5 the body has
						// covered 0.75 of -portaloffset, and at t=1 it rests at portaly -
						// portaloffset.
						float timer = MathHelper.Lerp(0, -portaloffset, MathHelper.Lerp(t, 1f, t));
						position.Y = portaly + timer + f * (1f - t) * (1f - t);
						actiontimer++;
						// Shots are created at tick 90, which is also the earliest tick at which
						// an alert may end the rise below.
						if (actiontimer == open - 30)
						{
							if (fish == FishType.Dolphin)
							{
								// The ring grows by two shots per side per enemytype. At enemytype
								// 1 there are 4 shots spaced 90° from a random start angle. Each
								// right-hand shot gets the negated vector, and only the first shot
								// on each side is not hidden.
								int shots = 2 + enemytype * 2;
								Vector2 angle = AngleToVector(RandAngle()) * 50;
								for (int i = 0; i < shots; i++)
								{
									left.Add(new PyphoraDolphin(new Vector2(position.X - 30, portaly + 50), angle, i != 0, -1, portalcolor, shottex, this));
									right.Add(new PyphoraDolphin(new Vector2(position.X + 30, portaly + 50), -angle, i != 0, 1, portalcolor, shottex, this));
									angle = RotateVectorAroundPoint(angle, Vector2.Zero, (float)Math.PI * 2f / shots);
								}
							}
							if (fish == FishType.Shark)
							{
								int shots = 2 + enemytype * 2;
								Vector2 angle = AngleToVector(RandAngle()) * 200;
								for (int i = 0; i < shots; i++)
								{
									left.Add(new PyphoraShark(new Vector2(position.X - 30, portaly + 50), angle, i != 0, -1, portalcolor, shottex, this));
									right.Add(new PyphoraShark(new Vector2(position.X + 30, portaly + 50), -angle, i != 0, 1, portalcolor, shottex, this));
									angle = RotateVectorAroundPoint(angle, Vector2.Zero, (float)Math.PI * 2f / shots);
								}
							}
							if (fish == FishType.Jelly)
							{
								// Jelly rings carry one more shot than the others, e.g. 5 per side
								// spaced 72° at enemytype 1.
								int shots = 3 + enemytype * 2;
								Vector2 angle = AngleToVector(RandAngle()) * 200;
								for (int i = 0; i < shots; i++)
								{
									left.Add(new PyphoraJelly(new Vector2(position.X - 30, portaly + 50), angle, i != 0, -1, portalcolor, shottex, this));
									right.Add(new PyphoraJelly(new Vector2(position.X + 30, portaly + 50), -angle, i != 0, 1, portalcolor, shottex, this));
									angle = RotateVectorAroundPoint(angle, Vector2.Zero, (float)Math.PI * 2f / shots);
								}
							}
							if (fish == FishType.Starfish)
							{
								int shots = 2 + enemytype * 2;
								Vector2 angle = AngleToVector(RandAngle()) * 200;
								for (int i = 0; i < shots; i++)
								{
									left.Add(new PyphoraStarfish(new Vector2(position.X - 30, portaly + 50), angle, i != 0, -1, portalcolor, shottex, this));
									right.Add(new PyphoraStarfish(new Vector2(position.X + 30, portaly + 50), -angle, i != 0, 1, portalcolor, shottex, this));
									angle = RotateVectorAroundPoint(angle, Vector2.Zero, (float)Math.PI * 2f / shots);
								}
							}
							if (fish == FishType.Eel)
							{
								// One eel per side, each with its own random direction, neither
								// hidden.
								Vector2 angle = AngleToVector(RandAngle()) * 100;
								left.Add(new PyphoraEel(new Vector2(position.X - 30, portaly + 50), angle, false, -1, portalcolor, shottex, this));
								angle = AngleToVector(RandAngle()) * 100;
								right.Add(new PyphoraEel(new Vector2(position.X + 30, portaly + 50), angle, false, 1, portalcolor, shottex, this));
							}
						}
						// Ends at tick 120, or from tick 90 on if already hit, so the attack can
						// begin as soon as the shots exist.
						if (actiontimer >= open || (actiontimer >= open - 30 && hit))
						{
							SwitchAction(Action.Wait);
						}
					}
				}
				else if (action == Action.Wait)
				{
					// Every brickheight ticks, including tick 0, the body's spot is checked with
					// FindSpawnPoint. If that fails or would move it more than 2 pixels, terrain
					// is cleared with a 128-by-128 box at offset -64,-64.
					if (actiontimer % brickheight == 0)
                    {
						couldnotspawn = false;
						Vector2 spawn = FindSpawnPoint(position);
						if (DistanceSq(position, spawn) > 2*2 || couldnotspawn)
                        {
							DestroyTerrainBox(position, new Rectangle(-64, -64, 128, 128));
                        }
						// Cleared again so this probe's result does not carry over to later
						// FindSpawnPoint calls.
						couldnotspawn = false;
					}


					// Idle bob with a period of 160 ticks, moving at most 0.2 pixels per tick.
					position.Y += (float)Math.Sin((actiontimer / 240f) * (float)Math.PI * 3f) * 0.2f;
					actiontimer++;

					if (hit) 
					{
						SwitchAction(Action.Alerted);
					}

					// In database mode the boss attacks by itself after 200 idle ticks.
					if (inDatabase && actiontimer > 200)
						hit = true;

					// After 600 idle ticks off screen, pending shots are flagged for deletion and
					// the boss relocates through InPortal without attacking.
					if (!inDatabase && actiontimer >= 600 && !OnScreen(position, 64))
					{
						foreach (EnemyShot shot in left)
						{
							shot.delete = true;
						}
						foreach (EnemyShot shot in right)
						{
							shot.delete = true;
						}
						SwitchAction(Action.InPortal);
					}
				}
				else if (action == Action.Alerted)
				{
					// Holds for the first half of the alert countdown (20 or 30 ticks), which is
					// when DrawSpecial shakes the body.
					if (alerttime < 0.5f)
					{
						SwitchAction(Action.Attacking);
					}
				}
				else if (action == Action.Attacking)
				{
					// The frame advances every 3 ticks, so reaching frame 25 takes about 75 ticks.
					if (actiontimer % 3 == 2)
					{
						animframe++;
						int sidefinger = 0;
						int side = 0;
						// Frames 7–10 and 19–22 give sidefinger 1–4 on the left (-1) and right
						// (+1); frames 6 and 18 give 0 and emit nothing. The pitch below steps
						// -0.75, -0.5, -0.25, 0.
						if (animframe >= 6 && animframe <= 10)
						{
							sidefinger = animframe - 6;
							side = -1;
						}
						if (animframe >= 18 && animframe <= 22)
						{
							sidefinger = animframe - 18;
							side = 1;
						}
						if (sidefinger > 0)
						{
							Sound.Play("shot3", 0.9f, -1 + sidefinger / (float)4 * 1f, true, position);
							for (int i = 0; i < 3; i++)
							{
								// Fingertip offset is x = (45 + 9·sidefinger)·side and y = 50 -
								// 20·sidefinger, e.g. (-63, 10) for sidefinger 2 on the left.
								Particle p = new Particle(position + new Vector2((45 + sidefinger * 9) * side, 50 + sidefinger * -20), Vector2.Zero, 5, 0.3f, 0, Color.White, portalcolor, 0, rand.Next(40, brickheight), Vector2.One, new Vector2(0, 1), 0, 4);
								p.position += AngleToVector(RandAngle()) * 10 * RandUnit();
								p.speed = new Vector2((9 * side), -20) * 0.1f;
								p.acceleration = new Vector2(0, 0.08f);
								p.draw = true;
								p = new Particle(position + new Vector2((45 + sidefinger * 9) * side, 50 + sidefinger * -20), Vector2.Zero, 2, 1f, 0, Color.White, portalcolor, RandUnit() * 10, rand.Next(brickheight, 80));
								p.position += AngleToVector(RandAngle()) * 10 * RandUnit();
								p.speed = new Vector2((9 * side), -20) * 0.1f;
								p.acceleration = new Vector2(0, 0.08f);
								p.draw = true;
							}
						}
						// Frame 9 releases the left ring and frame 21 the right; clearing the list
						// means the off-screen cleanup in Wait no longer reaches released shots.
						if (animframe == 9)
						{
							foreach(PyphoraShot shot in left)
                            {
								shot.shoot = true;
                            }
							left.Clear();
						}
						if (animframe == 21)
						{
							foreach (PyphoraShot shot in right)
							{
								shot.shoot = true;
							}
							right.Clear();
						}
						if (animframe == 9 || animframe == 21)
                        {
							Sound.Play("shot3", 1, -0.3f, true, position);
							Sound.Play("shot3", 1, 0.3f, true, position);
							// Six trailing echoes fade from 0.6 to 0.1 volume, each with delay
							// argument i*5.
							for (int i = 0; i < 6; i++)
                            {
								Sound.PlayDelayed("shot3", 0.6f - i * 0.1f, 0.3f, true, position, false, true, i * 5);
                            }
                        }
					}
					actiontimer++;
					if (animframe == 25)
					{
						SwitchAction(Action.InPortal);
					}
				}
				else if (action == Action.InPortal)
				{
					if (actiontimer % 3 == 2)
					{
						animframe++;
					}
					if (animframe > 31)
						animframe = 31;
					actiontimer++;
					// For 20 ticks vel rises from 0 to 2 and lifts the body. After that the
					// quadratic term wins: at tick 25, vel ≈ 2.77 - 7.5 = -4.73, so the body drops
					// ever faster.
					float vel = (1 - (float)Math.Cos(actiontimer * Math.PI / 2f / 20f)) * 2f;
					if (actiontimer > 20)
						vel -= (actiontimer - 20) * (actiontimer - 20) * 0.3f;
					position.Y -= vel;
					// Once the body has sunk 50 below the portal line it is pinned there, and the
					// portal closes by 0.1 per tick.
					if (position.Y > portaly + 50)
					{
						position.Y = portaly + 50;
						portalpercent -= 0.1f;
						if (portalpercent <= 0)
						{
							Sound.Play("teleport", 0.7f, 1, true, position);
							Sound.Play("portalopen", 0.7f, 0f, true, position);
							// Restarting damagepercycle at 0 returns Damage's defensepercent to
							// its 1.5 end.
							stoptime = 0;
							burntime = 0;
							animframe = 0;
							damagepercycle = 0;
							SwitchAction(Action.OutPortal);
							if (inDatabase)
							{
								position.X = rand.Next(50, playwidth - 50);
								position.Y = rand.Next(80, playheight - 80);
							}
							else
							{
								// now find the position!
								bool retry = true;
								// minrange is the base distance from the old spot, and maxrange is
								// the closest a player may be. tries grows with each attempt, so
								// the first radius is 500–599 and the window widens. seerange
								// loosens the on-screen margin by one after each off-screen
								// rejection.
								int minrange = 500;
								float maxrange = 200;
								Vector2 startpos = position;
								int seerange = 20;
								int tries = 100;
								while (retry)
								{
									retry = false;
									position = startpos + AngleToVector(RandAngle()) * (minrange + rand.Next(0, tries));
									couldnotspawn = false;
									position = FindSpawnPoint(position);
									if (couldnotspawn)
                                    {
										retry = true;
                                    }
									else if (DistanceSq(position, GetNearestPlayer(position)) < maxrange * maxrange && !inDatabase)
                                    {
										retry = true;
									}
									else if (position.Y < 100 || (position.Y > playheight - 100 && !inDatabase))
                                    {
										retry = true;
									}
									else if (!OnScreen(position, seerange))
									{
										retry = true;
										seerange++;
									}
									tries++;
								}
							}
							// The portal goes portaloffset below the found point, with the body 50
							// below it, fully inside.
							portaly = position.Y + portaloffset;
							position.Y = portaly + 50;
							hit = false;
							alerttime = -1;
							// The nested call runs OutPortal at actiontimer 0, so emergence starts
							// this tick; base.Update and the bookkeeping below run in it and again
							// here.
							Update();
						}
					}
				}
				// Portal spray appears only while the body straddles the line; sinking doubles it
				// to 14 particles per tick.
				if (InPortalPercent() > 0.1f && InPortalPercent() < 0.9f)
				{
					int chances = 7;
					if (action == Action.InPortal)
						chances = 14;
					for (int loop = 0; loop < chances; loop++)
					{
						Particle p = new Particle(new Vector2(position.X + RandUnit() * 40, portaly), new Vector2(0, RandUnit() * 2),
							2, 0.7f, 0, Color.White, portalcolor, 0, 30);
					}
				}
				// Whatever base.Update does to endlessbossalivetime is undone while waiting; every
				// other state adds 3 on top.
				int oldtime = endlessbossalivetime;
				base.Update();
				if (action == Action.Wait)
				{
					endlessbossalivetime = oldtime;
				}
				else
				{
					endlessbossalivetime += 3;
				}
				aurasize = 2 * (1f - InPortalPercent());
			}
			// where 0 is no portal and 1 is entirely in portal
			private float InPortalPercent()
			{
				// Maps body height over ±48 pixels around the portal: portaly - 48 gives 0,
				// portaly gives 0.5, and portaly + 48 gives 1. The resting spot at portaly + 50
				// counts as fully inside.
				float dist = (position.Y - portaly) / 48f;
				dist++;
				dist /= 2f;
				return MathHelper.Clamp(dist, 0, 1f);
			}
			private void SwitchAction(Action a)
			{
				action = a;
				actiontimer = 0;
			}
			public override void Delete()
			{
				base.Delete();
			}
			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
			{
				// Attacks miss while more than half the body is in the portal.
				if (InPortalPercent() > 0.5f)
				{
					return DamageRet.Miss;
				}
				int oldhp = hitpoints;
				// Defense slides from 1.5 to 0.3 as damage this cycle nears a fifth of max hp.
				// With hitpointmax 1000 and 100 taken, the ratio 0.5 gives 0.9.
				float max = hitpointmax / 5;
				defensepercent = MathHelper.Lerp(1.5f, 0.3f, MathHelper.Clamp(damagepercycle / max, 0, 1));
				DamageRet ret = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort,
					hitknockback, knockbackdir, hitboxid);
				// Counts hp actually lost after base.Damage applied defensepercent.
				damagepercycle += oldhp - hitpoints;
				return ret;
			}

			/// <summary>
			/// Empty; all rendering happens in DrawSpecial.
			/// </summary>
			public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Font font)
			{
			}
			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				Vector2 drawpos = position;
				// The shake shows only while alerttime is above 0.5; the Clamp maps 0.5 to 0
				// pixels and 1 to 5.
				if (alerttime > 0)
					drawpos += AngleToVector(frame / 2 * 3f) * 5 * MathHelper.Clamp(alerttime * 2f - 1, 0, 1f);
				drawpos = RoundVector(drawpos);
				// each swirl occurs every 0.4 dimension
				Color c = new Color(portalcolor.R, portalcolor.B, portalcolor.G);
				Vector2 vec = new Vector2(portalpercent, 0.6f);
				int i = (frame / 3) % 4;
				float timer;
				// Rings start at frame/30 mod 0.4 and step by 0.4 below 1, so 2 or 3 are drawn,
				// e.g. 0, 0.4, 0.8 at frame 0. Each gets its own Deferred batch so its alpha is
				// set when the batch flushes.
				for (timer = (frame / 30f) % 0.4f; timer < 1; timer += 0.4f)
				{
					enemyEffectH.Parameters["alpha"].SetValue(1 - timer);

					spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					enemyEffectH.Begin();
					enemyEffectH.CurrentTechnique.Passes[0].Begin();
					// One portal copy grows with timer and one shrinks, using cell i of the 200x64
					// row at y 448.
					DrawBasic(spriteBatch, tex, RoundVector(new Vector2(position.X, portaly)), new Rectangle(200 * i, 448, 200, 64), 0, vec * (1 + timer / 2f), c, SpriteEffects.None, new Vector2(100, 32));
					DrawBasic(spriteBatch, tex, RoundVector(new Vector2(position.X, portaly)), new Rectangle(200 * i, 448, 200, 64), 0, vec * (1 - timer * 0.8f), c, SpriteEffects.None, new Vector2(100, 32));
					enemyEffectH.End();
					enemyEffectH.CurrentTechnique.Passes[0].End();
					spriteBatch.End();
				}
				
				enemyEffectH.Parameters["alpha"].SetValue(1);
				Effect effect = enemyEffectNoRandom;
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				effect.Begin();
				effect.CurrentTechnique.Passes[0].Begin();
				for (timer = (frame / 30f) % 0.4f; timer < 1; timer += 0.4f)
				{
					// Source height is cut by InPortalPercent so the part below the portal line is
					// hidden. Scale goes from a 0×8 sliver at spawnframe 0 to 1×1 at 20. The glow
					// copies darken with timer and carry alpha 0.
					DrawBasic(spriteBatch, tex, drawpos, new Rectangle((animframe % 10) * 96, (animframe / 10) * 96, 96, (int)(96 - 96 * InPortalPercent())),
						0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1 + timer / 3f), new Color(Color.Lerp(portalcolor, Color.Black, timer * 0.8f + 0.2f), 0), SpriteEffects.None, new Vector2(48, 48));
					DrawBasic(spriteBatch, tex, drawpos, new Rectangle((animframe % 10) * 96, (animframe / 10) * 96, 96, (int)(96 - 96 * InPortalPercent())),
						0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * (1 - timer / 3f), new Color(Color.Lerp(portalcolor, Color.Black, timer * 0.8f + 0.2f), 0), SpriteEffects.None, new Vector2(48, 48));
				}
				effect.End();
				effect.CurrentTechnique.Passes[0].End();
				spriteBatch.End();
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
				enemyEffectH.Begin();
				enemyEffectH.CurrentTechnique.Passes[0].Begin();
				// Solid pass: tinted portal cell, then the fixed cell 4 in white, then the body in
				// bodycolor.
				DrawBasic(spriteBatch, tex, RoundVector(new Vector2(position.X, portaly)), new Rectangle((200 * i), 448, 200, 64), 0, vec, c, SpriteEffects.None, new Vector2(100, 32));
				i = 4;
				DrawBasic(spriteBatch, tex, RoundVector(new Vector2(position.X, portaly)), new Rectangle(200 * i, 448, 200, 64), 0, vec, Color.White, SpriteEffects.None, new Vector2(100, 32));
				DrawBasic(spriteBatch, tex, drawpos, new Rectangle((animframe % 10) * 96, (animframe / 10) * 96, 96, (int)(96 - 96 * InPortalPercent())),
					0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), new Color(bodycolor, GetColorChangeAlpha()), SpriteEffects.None, new Vector2(48, 48));
				enemyEffectH.End();
				enemyEffectH.CurrentTechnique.Passes[0].End();
				spriteBatch.End();

				if (alerttime > 0)
				{
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					// timer2 runs 0 to 90 as alerttime falls from 1 to 0. Width
					// min(12·sin(timer2·π/90), 1) reaches 1 by timer2 ≈ 2.4 and collapses only
					// near the end; scale falls from 3 to 1 by timer2 = 10.
					float timer2 = (1 - alerttime) * 90;
					float t = (float)((float)Math.Sin(timer2 / 90 * Math.PI) * 4);
					t = (float)Math.Min(t * 3, 1);
					float scale = 3 - timer2 / 5f;
					scale = (float)Math.Max(scale, 1);
					int xx = 1;
					DrawBasic(spriteBatch,
						texture[32], RoundVector(position + new Vector2(xx * 30, -40)), new Rectangle(960, 448, 64, 64),
					   0, 1 * new Vector2(t, 1) * scale, Color.White);
					spriteBatch.End();
				}
			}
			public override int[,] GetComponentTypes()
			{
				return new int[,] {
					{ 27, 1 },
					{ 14, 1 },
					{ 30, 1 },
					{ 7, 0 }
				};
			}
			public override string[] GetAttackNames()
			{
				// Yields a one-element array; the name stays empty only if fish matches none of
				// the five checks.
				string name = "";
				if (fish == FishType.Dolphin)
				{
					name = "Delphi Pod";
				}
				if (fish == FishType.Shark)
				{
					name = "Lurking Fang";
				}
				if (fish == FishType.Jelly)
				{
					name = "Dome Stinger";
				}
				if (fish == FishType.Starfish)
				{
					name = "Ossicle Eversion";
				}
				if (fish == FishType.Eel)
				{
					name = "Volt Tail";
				}
				return new string[] { name };
			}
		}
		/// <summary>
		/// Until shoot is set, a shot belongs to its Pyphora's ring and ignores shield and reflect
		/// hits.
		/// </summary>
		public class PyphoraShot : EnemyShot
		{
			public Pyphora master;
			public bool shoot;
			public bool firstframeshot;
			/// <summary>
			/// InPortalPercent uses half of this as the ± range around master.portaly.
			/// </summary>
			public int height;
			public int frame;
			public float InPortalPercent()
			{
				// Released shots always count as out of the portal.
				if (shoot)
					return 0;
				float dist = (position.Y - master.portaly) / (height / 2f);
				dist++;
				dist /= 2f;
				return MathHelper.Clamp(dist, 0, 1f);
			}
			public override void ShieldCollision()
			{
				if (!shoot)
					return;
				if (CheckCollisionInfo("kick") > 0 || CheckCollisionInfo("delete") > 0)
				{
					// Turns the velocity to point from the player's centre through the shot.
					float dir = AngleTo(player.positioncenter(), position);
					float oldangle = AngleTo(Vector2.Zero, speed);
					speed = RotateVectorAroundPoint(speed, Vector2.Zero, dir - oldangle);
					// Rotation keeps a zero vector zero, and Normalize would yield NaN, so a unit
					// vector along dir replaces it.
					if (speed == Vector2.Zero)
					{
						speed = AngleToVector(dir);
					}
					speed.Normalize();
					// Kicked or deleted shots leave at 15, faster than Reflect's 10.
					speed *= 15f;
					Sound.Play("clang", 0.6f, RandUnit() * 0.1f + 0.5f, true, position);
				}
				else
				{
					base.ShieldCollision();
				}
			}
			public override void Reflect(int[] newshottype, Vector2 reflectpoint)
			{
				if (!shoot)
					return;
				// Kicks go through ShieldCollision, heading away from the player instead of from
				// reflectpoint.
				if (CheckCollisionInfo("kick") > 0)
				{
					ShieldCollision();
					return;
				}

				float dir = AngleTo(reflectpoint, position);

				float oldangle = AngleTo(Vector2.Zero, speed);
				speed = RotateVectorAroundPoint(speed, Vector2.Zero, dir - oldangle
				);

				{
					speed.Normalize();
					speed *= 10f;
					Sound.Play("clang", 0.6f, RandUnit() * 0.1f + 0.5f, true, position);
				}
			}
		}
		public partial class PyphoraDolphin : PyphoraShot
		{
			int direction;
			Texture2D tex;
			float animspeed = 0.2f;
			float animframe;
			float angle;
			/// <summary>
			/// Pyphora sets this for every ring member but the first on each side.
			/// </summary>
			bool hideuntilshot;
			/// <summary>
			/// For dolphins Pyphora passes a length-50 vector, negated for the right-hand ring.
			/// </summary>
			Vector2 homingoffset;
			Color c;
			int dolphinnoisetimer;
			/// <summary>
			/// direction is -1 for the left ring and 1 for the right; height 96 gives the same ±48
			/// portal range as the boss. Init runs after every field is set.
			/// </summary>
			public PyphoraDolphin(Vector2 pos, Vector2 homingoffset, bool hideuntilshot, int direction, Color c, Texture2D tex, Pyphora master)
			{
				this.master = master;
				this.direction = direction;
				position = pos;
				this.hideuntilshot = hideuntilshot;
				this.homingoffset = homingoffset;
				this.tex = tex;
				this.c = c;
				angle = (float)-Math.PI / 2f;
				height = 96;
				Init();
			}
		}
	}
}
