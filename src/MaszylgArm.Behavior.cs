/*
 * Drives one arm of the Maszylg boss: each tick Update rebuilds the arm's position from the body's
 * position, its side and the eased ypos, then runs a four-step state machine (idle, wind-up,
 * strike, retract) chosen by armtype, with steptimer timing each step. Attack is the only shown
 * entry into the wind-up, and it also starts the looping saw sound that the saw's strike adjusts
 * and Death stops. DrawSpecial, DrawPart, GetBuzzsawPos and GetBuzzsawAngle turn animframe and
 * steptimer into sprite cells, offsets and rotation. The hit circles, terrain damage and extra
 * projectiles for nonzero version are all produced inside Update.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class MaszylgArm : Enemy
		{
			/// <summary>
			/// Picks which branch of Update runs, and so which animation ranges, offsets and hit
			/// shapes the arm uses.
			/// </summary>
			enum ArmType
			{
				Saw,
				Drill,
				Hammer,
				Mace,
			}

			public override void Update()
			{
				// The shared base point moves 16 px sideways and 140 px down for each unit of
				// ypos, mirrored by side; each arm type then adds its own offsets.
				position = maszylg.position;
				position.X += 16 * ypos * side;
				position.Y += 140 * ypos;

				if (armtype == ArmType.Saw)
				{
					collisionradius[0] = Main.brickheight;

					// The wind-up pose waits until ypos reaches 0.5, keeping the arm invincible
					// meanwhile; steptimer still counts during that wait, so it uses up part of
					// the 130-tick wind-up.
					if (attackstep == 0 || (attackstep == 1 && ypos < 0.5f))
					{
						invincible = true;
						animframe = (frame / 2) % 3;
					}
					else if (attackstep == 1)
					{
						invincible = false;
						animframe += 0.5f;
						if (animframe >= 7)
							animframe -= 3;
						if (steptimer >= 130)
						{
							Servo();
							attackstep = 2;
							steptimer = 0;
						}
					}
					else if (attackstep == 2)
					{
						// steptimer is held at 0 until the extension frames reach 13, so the
						// strike's duration counts only from full extension.
						if (animframe < 13)
							steptimer = 0;
						animframe += 0.5f;
						if (animframe >= 16)
							animframe -= 3;
						if ((steptimer >= 100 && version == 0) || (steptimer >= 150))
						{
							Servo();
							attackstep = 3;
							steptimer = 0;
						}
					}
					else if (attackstep == 3)
					{
						// Running backwards through the extension frames, the jump of 4 at frame 7
						// skips the wind-up loop (4..6) and lands near 3, so the arm returns to
						// idle once it drops to 2.
						animframe -= 1 / 3f;
						if ((int)animframe == 7)
							animframe -= 4;
						if (animframe <= 2)
							attackstep = 0;
					}


					// Extension weight: frame 7 gives 0 and frame 12 gives 1; for example frame
					// 9.5 gives 0.5, moving the saw by (-62.5 * side, 87.5).
					float xoffs = (animframe - 7) / 5f;
					xoffs = MathHelper.Clamp(xoffs, 0, 1);
					position += new Vector2(-125 * side, 175) * xoffs;


					position.X += 280 * side;
					position.Y -= 140;


					// GetBuzzsawPos is non-zero only during the thrown-blade strike, so the hit
					// point follows the drawn blade, scaled slightly outward.
					position += GetBuzzsawPos() * 1.05f;

					if (attackstep == 2)
					{
						// Five circles along the blade's direction, 30 px apart, with radii 40 at
						// the centre, 30 next to it and 20 at the ends.
						Vector2 v = AngleToVector(GetBuzzsawAngle() + 0.8f);
						for (int i = -2; i <= 2; i++)
						{
							CollisionRadiusPlayer(position + v * i * 30, 40 - Math.Abs(i) * 10, 15, maszylg);
						}

						sound.Pan = Sound.GetPan(position);
						// The saw sound's pitch rises by 0.05 each strike tick and stays at 0.2
						// once it gets there.
						float a = sound.Pitch;
						a += 0.05f;
						if (a > 0.2f)
							a = 0.2f;
						sound.Pitch = a;
					}
				}

				if (armtype == ArmType.Drill)
				{
					if (attackstep == 0 || (attackstep == 1 && ypos < 0.5f))
					{
						invincible = true;
						animframe = (frame / 2) % 4;
					}
					else if (attackstep == 1)
					{
						invincible = false;
						animframe += 0.5f;
						if (animframe >= 10)
							animframe -= 4;
						if (steptimer >= 130)
						{
							Servo();
							attackstep = 2;
							steptimer = 0;
						}
						// Every third tick two charge sounds play, their pitch rising with the
						// wind-up: at steptimer 65 the pitches are 0.5 and -0.75.
						if (frame % 3 == 0)
						{
							float sound2 = steptimer / 130f;
							Sound.Play("laser1", 0.5f, sound2, true, position);
							Sound.Play("laser1", 0.5f, sound2 / 2 - 1, true, position);
						}
					}
					else if (attackstep == 2)
					{
						animframe += 0.5f;
						if (animframe >= 16)
							animframe -= 4;
						if (steptimer >= 120)
						{
							Servo();
							attackstep = 3;
							steptimer = 0;
						}
						else if (frame % 3 == 0)
						{
							// Volume stays at full until steptimer 80 and then fades to 0 at 120;
							// at 100 it is (1 - 100/120) * 3 = 0.5.
							float volume = 1 - steptimer / 120f;
							volume *= 3;
							if (volume > 1)
								volume = 1;
							Sound.Play("laser1", volume * 0.5f, 1, true, position);
							Sound.Play("laser1", volume * 0.5f, -0.5f, true, position);
						}
					}
					else if (attackstep == 3)
					{
						animframe -= 1 / 3f;
						// The jump at frame 9 skips the wind-up loop (6..9) on the way back to
						// idle.
						if ((int)animframe == 9)
							animframe -= 4;
						if (animframe <= 2)
							attackstep = 0;
					}


					position.X += 295 * side;
					position.Y -= 130;

					// Extension weight runs from 0 at frame 10 to 1 at frame 12, which also grows
					// the hit radius from 80 to 140.
					float xoffs = (animframe - 10) / 2f;
					xoffs = MathHelper.Clamp(xoffs, 0, 1);
					position += new Vector2(-130 * side, 75) * xoffs;
					collisionradius[0] = (int)MathHelper.Lerp(80, 140, xoffs);


					// Frames 12 and above are the drilling pose: every tick it damages the player,
					// shakes the screen and carves terrain.
					if (animframe >= 12)
					{
						Main.CollisionRadiusPlayer(position, 110, 20, false, 1, maszylg);
						Main.ShakeScreen(5, 2);

						Vector2 pos = position;
						float angle = RandAngle();
						Vector2 v = AngleToVector(angle);
						// Three joined segments of 20 to 49 px each, with the heading turning by
						// up to 0.3 rad between them; 10 px boxes are cleared every 2 px along
						// them.
						for (int i = 0; i < 3; i++)
						{
							int num = rand.Next(20, 50);
							for (int o = 0; o < num; o += 2)
								DestroyTerrainBox(pos + v * o, -5, -5, 5, 5);
							pos += v * num;
							angle += RandUnit() * 0.3f;
							v = AngleToVector(angle);
						}

						if (steptimer < 120 && version > 0)
						{
							// Pull strength is clamp(4 - distance / 100, 0, 1): full within 300 px
							// and none beyond 400; at 350 px the player moves 0.75 px per tick
							// toward the drill.
							float multiplier = Distance(position, player.positioncenter()) / 400f;
							multiplier = MathHelper.Clamp(4 - multiplier * 4, 0, 1);
							player.position += AngleToVector(AngleTo(player.positioncenter(), position)) * 1.5f * multiplier;

							angle = RandAngle();
							new Particle(position + AngleToVector(angle) * 110, AngleToVector(angle - MathHelper.ToRadians(90)) * 5, 5, 1, 2, Color.White, Color.Green, 0, 20, new Vector2(0.2f, 1), new Vector2(0, 1), angle);
							new Particle(position + AngleToVector(angle) * 300, AngleToVector(angle) * -5, 5, 0, 2, Color.White, Color.Green, 0, 20, new Vector2(0.2f, 1), new Vector2(0, 1), angle);
						}
					}

				}

				// Set only on the hammer's impact tick, and read after the hammer's position is
				// final so the effects spawn where it struck.
				bool star = false;
				if (armtype == ArmType.Hammer)
				{
					if (attackstep == 0 || (attackstep == 1 && ypos < 0.5f))
					{
						invincible = true;
						animframe = 0;
					}
					else if (attackstep == 1)
					{
						invincible = false;
						animframe += 1 / 3f;
						if (animframe >= 6)
							animframe -= 2;
						if (steptimer >= 140)
						{
							Servo();
							Sound.Play("swosh", 1, 0.3f, true, position);
							// Rounds animframe down to a multiple of 0.5, so the 0.5 steps of the
							// strike land exactly on 10.0, the impact frame.
							animframe = (float)Math.Floor(animframe * 2) / 2f;
							attackstep = 2;
							steptimer = 0;
						}
					}
					else if (attackstep == 2)
					{
						animframe += 0.5f;
						// Fires once, when animframe reaches 10; the decrement below then keeps it
						// cycling between 10.5 and 11.5, which never doubles to 20 again.
						if ((int)(animframe * 2) == 20)
						{
							Sound.Play("explode2", 1, 0, true, position);
							ShakeScreen(brickheight, 20);
							star = true;
						}
						if (animframe > 11)
							animframe--;
						if (steptimer >= 120)
						{
							Servo();
							attackstep = 3;
							steptimer = 0;
						}
					}
					else if (attackstep == 3)
					{
						invincible = true;
						animframe += 1 / 3f;
						if (animframe >= 16)
						{
							attackstep = 0;
							animframe = 0;
						}
					}


					position.X += 35 * side;
					position.Y -= 225;

					// Uses the whole frame number: the head moves from frame 6 (weight 0) to frame
					// 10 (weight 1), reaching (310 * side, 270).
					float xoffs = ((int)animframe - 6) / 4f;
					xoffs = MathHelper.Clamp(xoffs, 0, 1);
					position += new Vector2(310 * side, 270) * xoffs;
					collisionradius[0] = 80;


					// Only in frames 7 to 9, and only when the hit call returns 2, is the player
					// turned to face away from the arm's side.
					if (animframe > 6 && animframe < 10 && CollisionRadiusPlayer(position, 90, 20, false, 2, maszylg) == 2)
					{
						player.direction = -side;
					}

					if (star)
					{
						new Particle(position, Vector2.Zero, 3, 0, 7, new Color(200, 200, 0), Color.Black, 0, Main.brickheight, 7);
						new Particle(position, Vector2.Zero, 3, 7, 7, new Color(255, 255, 255), Color.Black, 0, 300, 1);
						new Particle(position, Vector2.Zero, 1, 7, 7, new Color(255, 255, 255), Color.Black, 0, 300, 1);

						if (version > 0)
						{
							float a = RandAngle();
							// Seven boulders spread evenly around a random start angle with an
							// upward push of 3, then 30 shots in an even ring at random speeds
							// from 0 to 2.
							for (int i = 0; i < 7; i++)
								new ExchikkeBoulder(position, AngleToVector(a + i * MathHelper.ToRadians(360 / 7f)) * 3 + new Vector2(0, -3), this);
							for (int i = 0; i < 30; i++)
								new ExchikkeShot(0, position, AngleToVector(a + i * MathHelper.ToRadians(360 / 30f)) * (float)rand.NextDouble() * 2, this);
						}
					}
				}

				if (armtype == ArmType.Mace)
				{
					if (attackstep == 0 || (attackstep == 1 && ypos < 0.5f))
					{
						invincible = true;
						// Ping-pongs the idle frame between 3 and 0, changing once every 7 ticks.
						animframe = Math.Abs(3 - (frame / 7) % 6);
					}
					else if (attackstep == 1)
					{
						invincible = false;
						animframe += 1 / 2f;
						if (animframe >= 8)
							animframe -= 2;
						if (steptimer >= 130)
						{
							Servo();
							attackstep = 2;
							steptimer = 0;
						}
					}
					else if (attackstep == 2)
					{
						animframe += 0.5f;
						// Once extended to frame 11 the mace drops 20 px per tick; the checks
						// below end the drop by frame 60 at the latest.
						if (animframe >= 11)
						{
							animframe = 11;
							macepos += 20;
						}
					}
					else if (attackstep == 3)
					{
						if (steptimer == 80)
						{
							Servo();
						}
						// The mace waits 80 ticks after landing, then is pulled back 10 px per
						// tick and plays the retract frames up to 16, where it returns to idle.
						if (steptimer > 80)
						{
							invincible = true;
							if (macepos > 0)
								macepos -= 10;
							if (macepos <= 0)
							{
								macepos = 0;
								animframe += 1 / 3f;
								if ((int)animframe == 16)
								{
									animframe = 0;
									attackstep = 0;
								}
							}
						}
					}

					position.X += 255 * side;
					position.Y -= 205;

					// Extension weight runs from 0 at frame 8 to 1 at frame 10, used for the
					// offset and for the body radius set below.
					float collisionradiustemp = (animframe - 8) / 2f;
					collisionradiustemp = MathHelper.Clamp(collisionradiustemp, 0, 1);
					position += new Vector2(-50 * side, 150) * collisionradiustemp;
					position.Y += macepos;

					

					// Eight probes at 45 degree steps, 150 px out, check for terrain; a hit ends
					// the drop with a screen shake, and without one the drop still ends once
					// macepos passes 50.
					if (attackstep == 2 && macepos > 0)
					{
						bool collision = false;
						for (int i = 0; i < 8; i++)
						{
							Vector2 v = AngleToVector(i * MathHelper.ToRadians(360 / 8f));
							if (TerrainCheckCamera(position + v * 150))
								collision = true;
						}
						if (collision)
						{
							attackstep = 3;
							steptimer = 0;
							ShakeScreen(brickheight, 15);
						}
						else if (macepos > 50)
						{
							attackstep = 3;
							steptimer = 0;
						}


						if (attackstep == 3)
						{
							Sound.Play("explode2", 1, -0.5f, true, position);

							// The extra slam effects are tied to the tick on which the mace
							// switches to step 3.
							if (version > 0)
							{
								Sound.Play("explode2", 1, 0.5f, true, position);
								BigExplosion(new Vector2(position.X, screenheight + cameray), 40, 0.1f, 0.1f, Color.White);

								for (int i = 0; i < 10; i++)
								{
									new MaszylgDebris(new Vector2(rand.Next(-50, screenwidth + 50), cameray - rand.Next(20, 50)), new Vector2(0, (float)rand.NextDouble()));
								}
								new ZerynexShockwave(new Vector2(position.X, position.Y + 60), new Vector2(1, 0), brickheight, this);
								new ZerynexShockwave(new Vector2(position.X, position.Y + 60), new Vector2(-1, 0), brickheight, this);
							}
						}
					}
					// The large hit circle covers the drop and the first two ticks after landing
					// (steptimer 0 and 1); after that a smaller circle applies until the retract
					// begins at tick 81.
					if (attackstep == 2 || (steptimer < 2 && attackstep == 3))
					{
						CollisionRadiusPlayer(position, 130, 20, maszylg);
					}
					else if (attackstep == 3 && !invincible)
					{
						CollisionRadiusPlayer(position, 80, 15, maszylg);
					}
					collisionradius[0] = (int)MathHelper.Lerp(50, 80, collisionradiustemp);
				}

				// Advanced after every branch, so a step that resets steptimer to 0 sees 1 on its
				// next tick.
				steptimer++;

				// ypos moves toward targetypos by 0.05 per tick and stops exactly on it.
				if (ypos < targetypos)
				{
					ypos += 0.05f;
					if (ypos > targetypos)
						ypos = targetypos;
				}
				if (ypos > targetypos)
				{
					ypos -= 0.05f;
					if (ypos < targetypos)
						ypos = targetypos;
				}
				base.Update();
			}

			/// <summary>
			/// Starts the wind-up. For the saw it also stores the looping sound that the strike
			/// adjusts and Death stops.
			/// </summary>
			public void Attack()
			{
				attackstep = 1;
				animframe = 3;
				steptimer = 0;
				moltenpercent = 0.4f;
				Servo();
				if (armtype == ArmType.Saw)
					sound = Sound.Play("awesomesaw", 0.4f, -0.5f, true, position);
			}

			void Servo()
			{
				Sound.Play("servo", 0.5f, RandUnit() * 0.1f, true, position);
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				// Drawn only in the background pass and not once the body is fully in the
				// background; red tint for version 0, magenta otherwise.
				float backgroundpercent = (maszylg as Maszylg).backgroundpercent;

				if (isInBackground && backgroundpercent != 1)
				{
					spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					enemyEffectH.Begin();
					enemyEffectH.CurrentTechnique.Passes[0].Begin();

					Color mix;
					if (version == 0)
						mix = new Color(1, 0, 0, GetDefaultAlpha());
					else
						mix = new Color(1, 0, 1, GetDefaultAlpha());


					Vector2 posvec = GetArmJointPos();
					posvec.Y += macepos;

					Vector2 origin = new Vector2(326, 280);
					// The sheet is mirrored for side 1, so the pivot is mirrored as well: 512 - 2
					// - 326 = 184.
					if (side == 1)
						origin.X = 512 - 2 - origin.X;

					// During the thrown-blade strike the arm (cell 16) and the blade (animframe +
					// 4) are drawn apart, with an additive trail between them.
					if (armtype == ArmType.Saw && animframe >= 13 && version > 0)
					{
						DrawPart(spriteBatch, RoundVector(posvec), 0, mix, 16, origin);

						enemyEffectH.CurrentTechnique.Passes[0].End();
						enemyEffectH.End();
						spriteBatch.End();
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

						// The trail stays fully visible until the last 30 ticks, then fades: at
						// steptimer 135 alpha is 0.5.
						float alpha = 1 - steptimer / 150f;
						alpha = (float)Math.Min(alpha * 5, 1);

						Vector2 offs = new Vector2(318, 350);
						int oldstepcounter = steptimer;
						// steptimer is set back by 20, 15, 10, 5 and 0 ticks so GetBuzzsawPos and
						// GetBuzzsawAngle give earlier blade poses; the older copies are fainter
						// and bluer.
						for (int i = 4; i >= 0; i--)
						{
							steptimer = oldstepcounter - i * 5;
							if (steptimer >= 0)
							{
								DrawPart(spriteBatch, RoundVector(posvec + GetBuzzsawPos()) + (offs - origin), GetBuzzsawAngle(), new Color(1, 1, i / 5f, (1 - i / 5f) * alpha), animframe + 4, offs);
							}
						}

						spriteBatch.End();
						spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						enemyEffectH.Begin();
						enemyEffectH.CurrentTechnique.Passes[0].Begin();
						// steptimer must be restored before the final blade and before the next
						// Update, which times the strike from it.
						steptimer = oldstepcounter;

						DrawPart(spriteBatch, RoundVector(posvec + GetBuzzsawPos()) + (offs - origin), GetBuzzsawAngle(), mix, animframe + 4, offs);
					}
					else
						DrawPart(spriteBatch, RoundVector(posvec + GetBuzzsawPos()), GetBuzzsawAngle(), mix, animframe, origin);
					enemyEffectH.CurrentTechnique.Passes[0].End();
					enemyEffectH.End();
					spriteBatch.End();

					// An invincible arm gets a dark overlay; as the body goes into the background
					// a 1 px outline darkens it with alpha backgroundpercent^4, for example 0.0625
					// at 0.5.
					if (invincible && !inDatabase)
					{
						spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						DrawPart(spriteBatch, RoundVector(posvec), 0, new Color(0, 0, 0, 0.2f), animframe, origin);
						if (backgroundpercent > 0)
						{
							for (int x = -1; x <= 1; x++)
							{
								for (int y = -1; y <= 1; y++)
								{
									if (Math.Abs(x) + Math.Abs(y) == 1)
										DrawPart(spriteBatch, RoundVector(posvec) + new Vector2(x, y), 0, new Color(0, 0, 0, (float)Math.Pow(backgroundpercent, 4)), animframe, origin);
								}
							}
						}

						spriteBatch.End();
					}
				}
			}

			/// <summary>
			/// Each sheet holds 16 cells of 512 px in a 4x4 grid: frame 13 is sheet 0, column 1,
			/// row 3. The arm tilts by side / -8 rad plus the given angle and is flipped for side
			/// 1.
			/// </summary>
			void DrawPart(SpriteBatch spriteBatch, Vector2 pos, float angle, Color color, float animframe, Vector2 origin)
			{
				DrawBasic(spriteBatch, tex[(int)animframe / 16], pos, new Rectangle((int)animframe % 4 * 512, (int)(animframe % 16) / 4 * 512, 512, 512), side / -8f + angle, Vector2.One, color, side == 1 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, origin);
			}

			/// <summary>
			/// Flight path of the thrown saw over 150 ticks: it is (0, 0) at both 0 and 150, and at
			/// 75 it is about (302, -141), so the blade leaves the arm and comes back to it.
			/// </summary>
			Vector2 GetBuzzsawPos()
			{
				if (armtype == ArmType.Saw && animframe >= 13 && attackstep == 2 && version > 0)
				{
					float alpha = steptimer / 150f;
					Vector2 offs = new Vector2(((float)Math.Sin(alpha * MathHelper.Pi * 1.5f) * 0.5f + alpha * 0.5f) * 500, ((float)Math.Sin((1 - alpha) * MathHelper.Pi * 1.5f) * 0.5f + (1 - alpha) * 0.5f) * -350);
					offs.Y += (float)Math.Sin(Math.Pow(1 - alpha, 2) * MathHelper.Pi) * 100;
					return offs;
				}
				else
					return Vector2.Zero;
			}

			/// <summary>
			/// One full turn backwards over the 150-tick throw.
			/// </summary>
			float GetBuzzsawAngle()
			{
				if (armtype == ArmType.Saw && animframe >= 13 && attackstep == 2 && version > 0)
				{
					float a = steptimer / 150F;
					return a * MathHelper.Pi * -2;
				}
				else
					return 0;
			}

			/// <summary>
			/// The shoulder point, shifted by ypos the same way as Update's base point; used as the
			/// draw pivot and the source of the death fire.
			/// </summary>
			Vector2 GetArmJointPos()
			{
				Vector2 v = maszylg.position;
				v.X += 132 * side;
				v.Y -= 40;
				v.X += 16 * ypos * side;
				v.Y += 140 * ypos;
				return v;
			}

			/// <summary>
			/// Pays out health only once and never while in the database, stops the saw sound, and
			/// throws the arm up and outward.
			/// </summary>
			public override void Death()
			{
				if (!inDatabase && !dead)
				{
					if (version == 0)
					{
						new Items.HealthPickup(position, 5).timer += 600;
					}
					else
					{
						new Items.HealthPickup(position, 10).timer += 600;
					}
				}
				if (sound != null)
				{
					sound.Stop();
				}

				deathspeed.Y = -1;
				deathspeed.X = side;

				nodeatheffect = true;
				dead = true;

				Sound.Play("enemyexplode", 1, RandUnit() * 0.3f - 0.5f, true, position);

				damagecolor = 0;

				base.Death();
				// After base.Death the arm is placed back on the body.
				position = maszylg.position;

				ShakeScreen(15, 20);

				angle = side - MathHelper.ToRadians(90);

				// Fire bursts from the shoulder, brickheight particles in all; the random offs
				// makes particles either fast with short lives or slow with longer ones.
				for (int r = 0; r < brickheight; r++)
				{
					float offs = (float)rand.NextDouble();

					ParticleSp p = new ParticleSp(ParticleSpType.Fire);
					p.position = GetArmJointPos();
					p.speed = AngleToVector(angle + rand.Next(-50, 51) / 80f) * (float)rand.NextDouble() * 8 * (2 - offs);
					p.speed.Y += rand.Next(0, 30) / 30f * offs;
					p.scale = Vector2.One * ((float)rand.NextDouble() * 5 + 1);
					p.angle = RandAngle();
					p.deletetime = (int)(rand.Next(10, 50) * offs + 1);
					p.scaleadd = p.scale / -rand.Next(15, 50) * offs;
					p.acceleration.X = -speed.X / rand.Next(10, 20);
					p.acceleration.Y = -0.3f;
				}
				// The body is pushed 5 px per tick away from the lost arm's side.
				maszylg.speed.X = side * -5;
			}

			/// <summary>
			/// Leaving removes the arm from the boss list.
			/// </summary>
			public override void DeSpawning()
			{
				spawning = false;
				bosses.Remove(this);
			}
		}
	}
}
