/*
 * A player shot that acts as a floating window beside its owner, either a Savant player or an
 * ArikanD. Its type number selects a behaviour in GetPosition, which returns the target point for
 * the frame and, for some types, also changes shootvector, direction, lockpercent or
 * deletewhenoffscreen. Update eases the window toward that target, or snaps to it for ArikanD, and
 * stops it at type-1 barriers. It then runs per-type effects and fades percent up while active and
 * down while deleting, deleting the shot when percent reaches 0. Init merges duplicates, so a
 * second window for the same owner deletes itself and points window at the existing one.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
	public partial class Main
	{
		public partial class SavantWindow : PlayerShot
		{
			public int type;
			public Vector2 shootvector;
			int direction;
			public Savant player;
			/// <summary>
			/// This is the fade level, from 0 to 1; it rises by 0.125 per update while active and
			/// falls by 1/12 while deleting.
			/// </summary>
			float percent = 0;
			int frame = 0;
			int soundframe = 0;
			public bool deleting = false;
			public int drilldirection = 0;
			public float drillpercent = 0;
			public int drilldelay = 0;
			/// <summary>
			/// This refers to this object, or to the surviving window when Init finds a duplicate.
			/// </summary>
			public SavantWindow window;
			public bool hitwall = false;
			public bool stopmoving = false;

			/// <summary>
			/// Weapon 10 maps to 0 with mod 0 and to 3 with mod 1, while 11, 15, 17 and 14 map to
			/// 8, 5, 2 and 10. Any other value of 10 or more, including 10 with another mod,
			/// becomes -1. Values below 10 pass through unchanged.
			/// </summary>
			public static int GetType(int playerweapon, int weaponmod)
			{
				int type = playerweapon;
				if (type == 10 && weaponmod == 0) { type = 0; }
				if (type == 10 && weaponmod == 1) { type = 3; }
				if (type == 11) { type = 8; }
				if (type == 15) { type = 5; }
				if (type == 17) { type = 2; }
				if (type == 14) { type = 10; }
				else if (type >= 10) { type = -1; }
				return type;
			}

			public SavantWindow(Savant p, int Type)
			{
				window = this;

				player = p;
				type = Type;
				radius = 0;
				damage = 0;
				knockback = 0;
				position = player.positioncenter();
				shootvector = AngleToVector(p.shootangle);
				direction = p.direction;

				originalshottypes = new int[0];
			}

			/// <summary>
			/// Drill windows for ArikanD always use type 10, and the enum picks shootvector. The
			/// vector is not normalised, so a diagonal has length √2 and the drill reaches about
			/// 1.41 times farther along it.
			/// </summary>
			public SavantWindow(ArikanD a, AstralDrill.DrillTypeOverride type)
			{
				window = this;

				this.arikan = a;
				this.type = 10;
				radius = 0;
				damage = 0;
				knockback = 0;
				if (type == AstralDrill.DrillTypeOverride.U) { shootvector = new Vector2(0, -1); }
				if (type == AstralDrill.DrillTypeOverride.FU || type == AstralDrill.DrillTypeOverride.DrillFU) { shootvector = new Vector2(a.direction, -1); }
				if (type == AstralDrill.DrillTypeOverride.F || type == AstralDrill.DrillTypeOverride.DrillF) { shootvector = new Vector2(a.direction, 0); }
				if (type == AstralDrill.DrillTypeOverride.FD || type == AstralDrill.DrillTypeOverride.DrillFD) { shootvector = new Vector2(a.direction, 1); }
				if (type == AstralDrill.DrillTypeOverride.D) { shootvector = new Vector2(0, 1); }
				direction = a.direction;

				originalshottypes = new int[0];
			}

			public ArikanD arikan;
			public AstralDrill.DrillTypeOverride arikandrilltype;

			/// <summary>
			/// This is decremented in every Update, so the window starts fading on the 11th update.
			/// </summary>
			public int arikandeletedelay = 10;

			public int overridegraphic = -1;

			public override void Init()
			{
				base.Init();

				position = GetPosition();

				// If another live window has the same arikan and the same player, this one copies
				// its position and offscreen flag, marks itself deleted and returns before
				// touching the player animation.
				for (int z = 0; z < playershots.Count(); z++)
				{
					if (playershots[z] is SavantWindow)
					{
						if (playershots[z] != this && !(playershots[z] as SavantWindow).deleting && !playershots[z].delete)
						{
							if ((playershots[z] as SavantWindow).arikan == arikan)
							{
								if ((playershots[z] as SavantWindow).player == player)
								{
									position = playershots[z].position;
									deletewhenoffscreen = playershots[z].deletewhenoffscreen;
									delete = true;
									deleting = true;
									window = playershots[z] as SavantWindow;
									return;
								}
							}
						}
					}
				}

				// Types 6 and 10 set fixed animations; otherwise the sine of shootangle chooses 17
				// below -0.1, 18 above 0.1, and 3 in between.
				if (player != null)
				{
					if (type == 6)
					{
						player.SetPlayerAnim(9 + 10);
					}
					else if (type == 10)
					{
						player.SetPlayerAnim(10 + 10);
					}
					else if (Math.Sin(MathHelper.ToRadians(player.shootangle)) < -0.1f)
					{
						player.SetPlayerAnim(7 + 10);
					}
					else if (Math.Sin(MathHelper.ToRadians(player.shootangle)) > 0.1f)
					{
						player.SetPlayerAnim(8 + 10);
					}
					else
					{
						player.SetPlayerAnim(3);
					}
				}
			}
			public Vector2 GetPosition()
			{
				if (stopmoving)
				{ 
					return position;
				}

				if (type == -1)
				{ //Basic
					deletewhenoffscreen = false;
					return player.positioncenter() + shootvector * 60;
				}
				if (type == 8)
				{
					deletewhenoffscreen = false;
					// Normalize changes the stored shootvector, not just this result.
					shootvector.Normalize();
					float dist = 110;
					return player.positioncenter() + shootvector * dist;
				}
				if (type == 1)
				{ //Laser
					// For the laser, enemies are placed in a frame rotated to the aim, with its
					// origin 80 units behind the player. X is the distance along the aim and must
					// be under 440; Y is the sideways offset. The enemy with the smallest |Y| /
					// 140 below 1 wins if the point is clear of terrain, so an enemy 70 units to
					// the side scores 0.5. The window then slides sideways to line up with that
					// enemy.
					bool locked = false;
					deletewhenoffscreen = false;

					Vector2 dir = AngleToVector(MathHelper.ToRadians(player.shootangle + 90));
					Vector2 origin = player.positioncenter() + AngleToVector(MathHelper.ToRadians(player.shootangle)) * -80;
					Vector2 defaultp = origin;
					int screenx = 140;
					float closestscreen = 1;
					foreach (Enemy e in enemies)
					{
						if (!e.invincible && !e.shadowmetal && !e.spawning && !e.isFriendly && e.isEnemy && e.position.X >= 0 && e.position.X < screenwidth)
						{
							if (player.enemycontrolling != e && !e.ignoreHoming && !e.donothing)
							{
								Vector2 screenlink = RotateVectorAroundPoint(e.position - origin, Vector2.Zero, -MathHelper.ToRadians(player.shootangle));
								if (screenlink.X > 0 && screenlink.X < 440)
								{ 
									float screenpercent = Math.Abs(screenlink.Y) / screenx;
									if (screenpercent < closestscreen)
									{
										if (!TerrainCheckCamera(origin + dir * screenlink.Y))
										{
											closestscreen = screenpercent;
											defaultp = origin + dir * screenlink.Y;
											lockdir = RotateVectorAroundPoint(new Vector2(screenlink.X, 0), Vector2.Zero, MathHelper.ToRadians(player.shootangle));
											locked = true;
										}
									}
								}
							}
						}
					}
					if (frame > 0)
					{
						// lockpercent drops by 1/15 per frame. Gaining a lock from 0 pushes it to
						// 2 and plays a sound, and while the lock holds it decays and settles at
						// 1. Because 1 - 1/15 stays above 13/15, the sound does not repeat. Losing
						// the lock lets it fall to 0 over 15 frames.
						lockpercent -= 1 / 15.0f;
						if (locked && lockpercent < (1 / 15.0f) * 13)
						{
							lockpercent = 2;
							Sound.Play("pause");
						}
						if (locked && lockpercent < 1)
						{
							lockpercent = 1;
						}
						if (!locked && lockpercent < 0)
						{
							lockpercent = 0;
						}
					}
					return defaultp;
				}
				if (type == 2)
				{ //Slicer
					deletewhenoffscreen = false;
					return player.positioncenter() + AngleToVector(player.shootangle) * 130;
				}
				if (type == 9)
				{ //Slicer
					deletewhenoffscreen = false;
					// On the first frame this stores an anchor 50 units ahead. After that the
					// target is the anchor pushed away from the player by half their offset: a
					// player 40 units right of the anchor puts the target 20 units left of it.
					if (frame == 0)
					{
						position2 = player.positioncenter() + new Vector2(direction * 50, 0);
						return position2;
					}
					else
					{
						return position2 - ((player.positioncenter() - position2) / 2f);
					}
				}
				if (type == 3)
				{
					deletewhenoffscreen = false;
					// On frame 0 this only records position2, then falls through to the final
					// return of the player's centre.
					if (frame == 0)
					{
						position2 = player.positioncenter() + shootvector * 70;
					}
					else
					{
						return position2 + AngleToVector(player.shootangle) * 40;
					}
				}
				if (type == 5)
				{ //Spark
					deletewhenoffscreen = false;
					float dist = 100;
					// After the first frame, the search looks at enemy collision points within 120
					// of the window and 400 of the player. If one is found, the window circles it
					// at 80 units; otherwise it circles the player at 100. If it is already closer
					// than that distance, it stays put; otherwise it moves onto the circle along
					// the line toward its current position.
					if (frame == 0)
					{
						return player.positioncenter() + new Vector2(direction * dist, 0);
					}
					else
					{
						Vector2 p = player.positioncenter();
						Vector2 target = new Vector2();
						float dis = 120 * 120;
						foreach (Enemy e in enemies)
						{
							for (int p2 = 0; p2 < e.collisionoffset.Count(); p2++)
							{
								if (!e.invincible && !e.shadowmetal && !e.spawning && !e.isFriendly && e.isEnemy && e.position.X >= 0 && e.position.X < screenwidth)
								{
									if (player.enemycontrolling != e && !e.ignoreHoming && !e.donothing)
									{
										float adis = (float)Math.Abs(DistanceSq(e.position + e.collisionoffset[p2], position));
										if (adis < dis)
										{
											if (DistanceSq(e.position + e.collisionoffset[p2], player.positioncenter()) < 400 * 400)
											{
												dis = adis;
												target = e.position + e.collisionoffset[p2];
											}
										}
									}
								}
							}
						}
						if (dis < 120 * 120)
						{
							p = target;
							dist = 80;
						}
						float dist2 = Distance(position, p);
						if (dist2 < dist)
						{
							return position;
						}
						else
						{
							return p + AngleToVector(AngleTo(p, position)) * dist;
						}
					}
				}
				if (type == 0)
				{
					deletewhenoffscreen = false;
					Vector2 aim = Vector2.Zero;
					if (input.Up() == input.hold)
					{
						aim.Y = -1;
					}
					else if (input.Down() == input.hold)
					{
						aim.Y = 1;
					}
					if (input.Left() == input.hold || input.Right() == input.hold)
					{
						aim.X = player.direction;
					}
					// The shield turns at most 0.05 radians per call, so a quarter-turn takes
					// about 32 frames. A non-zero shielddisabletime, set through SetShootAngle,
					// makes the turn instant, uses the facing direction when no direction is held,
					// and clears the flag.
					float turnspeed = 0.05f;
					if (shielddisabletime > 0)
					{
						if (aim == Vector2.Zero)
						{
							aim.X = player.direction;
						}
						turnspeed = 100;
						shielddisabletime = 0;
					}
					if (aim != Vector2.Zero)
					{
						float anglediff = MathHelper.WrapAngle(AngleTo(Vector2.Zero, aim) - AngleTo(Vector2.Zero, shootvector));
						if (Math.Abs(anglediff) < turnspeed)
						{
							shootvector = aim;
						}
						else
						{
							shootvector = RotateVectorAroundPoint(shootvector, Vector2.Zero, Math.Sign(anglediff) * turnspeed);
						}
						shootvector.Normalize();
					}
					return player.positioncenter() + shootvector * 50;
				}
				if (type == 6)
				{
					// Direction changes only when the aim's X is beyond ±0.1; otherwise it keeps
					// its last value. The X coordinate is clamped to 32 from each edge of the
					// zoomed view.
					float facing = AngleToVector(MathHelper.ToRadians(player.shootangle)).X;
					if (facing > 0.1f)
					{
						direction = 1;
					}
					if (facing < -0.1f)
					{
						direction = -1;
					}
					deletewhenoffscreen = false;
					Vector2 behind = player.positioncenter() + new Vector2(direction * -200, 0);
					behind.X = MathHelper.Clamp(behind.X, 32, screenwidth / camerazoom - 32);
					return behind;
				}
				if (type == 7)
				{
					// A type-7 window moves from its own position rather than from the player's.
					// It steps 70 along the aim when no shot input is held and 20 otherwise, with
					// Update easing a tenth of that step. Detonation or leaving the screen starts
					// the fade and resets shotnum.
					if (detonate && !deleting)
					{
						soundframe = 1;
						player.shotnum = 0;
						deleting = true;
					}
					shootvector = AngleToVector(MathHelper.ToRadians(player.shootangle));
					if (frame == 0)
					{
						return player.positioncenter() + shootvector * 30;
					}
					if (!Main.OnScreen(position, -30))
					{
						if (!deleting)
						{
							soundframe = 1;
							player.shotnum = 0;
						}
						deleting = true;
					}
					if (player.input.ShotCurrent() == 0 && player.input.ShotSuper() == 0 && player.input.Shot(0) == 0 && player.input.Shot(1) == 0 && player.input.Shot(2) == 0 && player.input.Shot(3) == 0)
					{
						return position + shootvector * 70;
					}
					return position + shootvector * 20;
				}
				if (type == 4)
				{ //Meteor
					deletewhenoffscreen = false;
					Vector2 p = player.positioncenter();
					Vector2 u = AngleToVector(MathHelper.ToRadians(player.shootangle));
					// The point travels around a 60 by 150 ellipse, one turn every 30π frames
					// (about 94). The ellipse is rotated to the aim and pushed 130 units forward.
					Vector2 newp = p + RotateVectorAroundPoint(AngleToVector((frame / 15.0f) - AngleTo(Vector2.Zero, u)) * new Vector2(60, 150), Vector2.Zero, AngleTo(Vector2.Zero, u));
					newp += u * 130;
					return newp;
				}
				if (type == 10)
				{ //drill
					deletewhenoffscreen = false;
					if (drilldirection == 0) { drilldirection = 1; }
					// The reach runs from 50 at drillpercent 0 to 250 at 1.
					float distext = 50 + 200 * drillpercent;
					if (arikan != null)
					{
						return arikan.position + shootvector * distext;
					}
					else
					{
						return player.positioncenter() + AngleToVector(MathHelper.ToRadians(player.shootangle)) * distext;
					}
				}
				return player.positioncenter();
			}

			/// <summary>
			/// Only the shield changes the angle: a press snaps it at once through
			/// shielddisabletime and an immediate GetPosition call, and the result is the shield
			/// vector's angle in whole degrees. Every other type returns the angle it was given.
			/// </summary>
			public int SetShootAngle(int shootangle, bool pressedonly)
			{
				if (type == 0)
				{
					if (pressedonly)
					{
						shielddisabletime = 1;
						GetPosition();
					}
					return (int)MathHelper.ToDegrees(AngleTo(Vector2.Zero, shootvector));
				}
				return shootangle;
			}
			
			public float lockpercent = 0;
			public Vector2 lockdir = Vector2.Zero;

			int shielddisabletime = 0;

			public override void Update()
			{
				timer = 5 * 60;

				// Player windows beep on frames 1, 4, 7, 10 and 13 with rising pitch.
				if (frame % 3 == 1 && frame < 16 && !deleting && arikan == null)
				{
					Sound.Play("beep2", 0.15f, (float)frame / 16f);
				}

				frame++;
				soundframe++;

				base.Update();

				if (player != null)
				{
					// Because && binds tighter than ||, a dead player always starts the fade.
					// Releasing the shot starts it only after 30 frames and never for type 7.
					// soundframe and shotnum reset only on the first call.
					if (!player.shooting && type != 7 && frame > 30 || !player.alive)
					{
						if (!deleting)
						{
							soundframe = 1;
							player.shotnum = 0;
						}
						deleting = true;
					}
				}
				if (arikan != null)
				{
					arikandeletedelay--;
					if (arikandeletedelay < 0)
					{
						if (!deleting)
						{
							soundframe = 1;
						}
						deleting = true;
					}
				}

				// Each update moves the window a fraction of the remaining gap: 100 units away at
				// 0.2 gives a 20-unit step. A drill in its delay creeps at 0.01.
				float speedfraction = 0.1f;
				if (type == 0 || type == 8 || type == 2 || type == 5 || type == 10)
				{
					speedfraction = 0.2f;
				}
				if (type == 10 && drilldelay > 0)
				{
					speedfraction = 0.01f;
				}

				if (!deleting)
				{
					// The camera shift is added for the movement and the barrier test and taken
					// off again afterwards.
					position.X += cameramove;

					Vector2 oldpos = position;

					// On the first update the barrier test runs from the owner's centre, so a
					// window cannot appear on the far side of a barrier.
					if (frame == 1)
					{
						if (arikan != null)
						{
							oldpos = arikan.position;
						}
						else if (player != null)
						{
							oldpos = player.positioncenter();
						}
					}
					if (arikan != null)
					{
						position = GetPosition();
					}
					else
					{ 
						position += (GetPosition() - position) * speedfraction;
					}

					for (int z = 0; z < specialobjects.Count(); z++)
					{
						if (specialobjects[z].type == 1)
						{
							// Crossing a barrier sends the window back to oldpos; a type-7 window
							// with its shot released also starts to fade.
							if (BarrierCheck(specialobjects[z], this, oldpos + new Vector2(-camera, 0), position + new Vector2(-camera, 0),
								new Vector2(specialobjects[z].pos1.X, specialobjects[z].pos1.Y), new Vector2(specialobjects[z].pos2.X, specialobjects[z].pos2.Y), false))
							{
								position = oldpos;
								if (type == 7 && !player.shooting)
								{
									deleting = true;
								}
							}
						}
					}

					position.X -= cameramove;

					// While it is not on cooldown, the type-8 window removes shots in one circle
					// ahead of it and three across its face, with radius 32 ahead at dilate 0.8.
					// Any removal starts a 50-frame cooldown, counted down in the else branch. The
					// "delete:1" entry is present only during those removal calls.
					if (type == 8)
					{
						if (shielddisabletime == 0)
						{
							float dilate = 0.8f;
							int num = 0;
							collisioninfo.Add("delete:1");
							num += DeleteShotsInCircle(position + shootvector * 35 * dilate, 40 * dilate, false, false, true, false, false);
							for (int y = -1; y <= 1; y++)
							{
								num += DeleteShotsInCircle(position + RotateVectorAroundPoint(new Vector2(20, -40 * y), Vector2.Zero, angle) * dilate, 30 * dilate, false, false, true, false, false);
							}

							Particle p = new Particle(position + shootvector * 5, Vector2.Zero,
						-1, (1.5f + (float)rand.NextDouble()) * dilate, (2.5f) * dilate,
						new Color(1f, 1f, 1f, 0.5f),
						new Color(0f, 1f, 1f, 0.5f),
						0, 4, Vector2.One, Vector2.One, angle - (float)(Math.PI / 4) - 0.1f);
							p.rect = new Rectangle(449 * 2, 451, brickheight, brickheight);

							if (num > 0) { shielddisabletime = 50; }

							collisioninfo.Clear();
							CollisionRadiusEnemy(position + shootvector * 5, 30, 1, shotid, new int[1]{0}, false, 4, shootvector);

						}
						else
						{
							shielddisabletime--;
						}
					}
					if (type == 7)
					{
						if (player.input.Melee() == input.push)
						{
							deleting = true;
						}
					}
				}

				if (type == 3)
				{
					// The clone sits at position2 mirrored away from the window. Copies are offset
					// by one playwidth each way for wrap-around and added only when within 40
					// units of the screen. Their opacity is 200 * percent.
					Vector2 placeposition = Loop(position2 - ((position - position2)/2f));
					if (player != null)
					{
						for (int z = -1; z <= 1; z++)
						{
							Vector2 p = placeposition + new Vector2(playwidth * z, (float)Math.Sin(frame / 20f) * 5);
							if (p.X + 40 > 0 && p.X - 40 < screenwidth)
							{
								player.shadowclones.Add(p - player.position);
								player.shadowcloneopacity.Add((byte)(200 * percent));
							}
						}
					}
				}
				if (deletewhenoffscreen)
				{
					if (!OnLevel(position, 0) || ((position.Y < 0 || position.Y > playheight) && !loopvertically))
					{
						// Drill windows ignore going off screen.
						if (type != 10)
						{
							deleting = true;
						}
					}
				}
				if (deleting)
				{
					percent -= (1/12f);
					// The fade from 1 takes 12 updates. After Delete, the return skips the rest of
					// the update.
					if (percent <= 0)
					{
						delete = true;
						Delete();
						return;
					}
					else
					{
						if (soundframe % 3 == 1 && arikan == null)
						{
							Sound.Play("beep2", 0.15f, -0.5f + percent);
						}
					}
				}
				else
				{
					if (type == 10 && player != null)
					{
						// After drilldelay runs out, a player drill extends by 0.05 per frame,
						// reaching 1 in 20 frames. It then retracts by 1/90 per frame over 90
						// frames and rests at 0, because drilldirection stays -1.
						if (drilldelay > 0)
						{
							drilldelay--;
						}
						else
						{
							if (drilldirection > 0)
							{
								drillpercent += 0.05f;
								if (drillpercent >= 1)
								{
									drilldirection = -1;
								}
							}
							else
							{
								drillpercent -= 1 / 90f;
								if (drillpercent <= 0)
								{
									drillpercent = 0;
								}
							}
						}
					}
					else
					{
						drilldelay = 0;
					}

					percent += 0.125f;			
					if (percent > 1)
					{
						percent = 1;
					}
				}
			}
		}
	}
}
