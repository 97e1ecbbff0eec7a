/*
 * Runs the Vopila enemy, whose body is placed from two leg points that move, collide and carry
 * speed of their own. The constructor picks an upgrade version and registers the enemy. It then
 * builds a ring of body collision points and, for version 2, a tread outline. Each Update steps
 * the legs with rules chosen by version, then sets the body angle from the legs and tests the body
 * ring against terrain. After that it applies knockback, carries a riding player and runs the
 * attack timer and frame table. hitplatform is read near the start of Update and cleared at its
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
	public partial class Main
	{

		public partial class Vopila : Enemy
		{

			/// <summary>
			/// Target horizontal leg speed, multiplied by direction (±1) and by legmove, so a
			/// controlled Vopila with no left or right input eases its legs toward zero.
			/// </summary>
			private float movespeed = 2f;
			/// <summary>
			/// Claw offsets and firing angles (degrees), indexed by attacktype. X is multiplied by
			/// attackdir and the offset is rotated by the body angle before use.
			/// </summary>
			private int[] clawpositionx = new int[] {99, 110, 92};
			private int[] clawpositiony = new int[] { -10, -25, 25 };
			private int[] clawangles = new int[] {0, -33, 30};
			/// <summary>
			/// Per attacktype body rotations, times attackdir: the start value is eased toward
			/// while the frame table reads -1, and the end value is snapped to when the attack
			/// finishes.
			/// </summary>
			private float[] attackstartrotation = new float[] {1f, 0.5f, 0.5f};
			private float[] attackendrotation = new float[] {0.8f, 0.5f, 0.5f};
			/// <summary>
			/// Base sprite index per attacktype; the current attackframes entry is added to it to
			/// give attackgraphicindex.
			/// </summary>
			private int[] attackstartframe = new int[] {8, 16, 24};
			/// <summary>
			/// Indexed by (int)attackframe, which rises 0.5 per update, so the 44 entries last 88
			/// updates when not controlled. -1 marks wind-up, and the first entry of 6 or more
			/// (index 32, reached after 64 updates) fires the projectile.
			/// </summary>
			private int[] attackframes = new int[] {-1, -1, -1, -1, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4, 5, 6, 6, 6, 6, 6, 6, 6, 6, 6, 6, 7, 7};
			/// <summary>
			/// Platform contact flags: entries 0 and 2 count as ground under leg 0, entries 1 and 3
			/// under leg 1. Odd versions ignore them.
			/// </summary>
			private bool[] hitplatform = new bool[4];

			public Vopila(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				// Hitpoints rise 25 per version, so version 2 starts with 100.
				version = GetUpgradeVersion(nextversion);
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				hitpoints = 50 + (version * 25);
				Init();
				// Outside the vertical play range the enemy is only added to enemies when the
				// level loops vertically; layer true puts it at the front of the list instead of
				// the end.
				if ((position.Y > 0 && position.Y < playheight) || loopvertically)
				{
					if (layer)
					{
						enemies.Insert(0, this);
					}
					else
					{
						enemies.Add(this);
					}
				}
				// The legs start 60 apart, the same span Update keeps with legdistance.
				leg = new Vector2[2];
				leg[0] = position + new Vector2(-30, 40);
				leg[1] = position + new Vector2(30, 40);
				legspeed = new Vector2[2];
				legspeed[0] = Vector2.Zero;
				legspeed[1] = Vector2.Zero;
				bodyrotation = 0;
				bodyrotationtarget = 0;
				CalculateBodyPosition();
				leganimation = 0;
				// Picks -1 or 1 at random.
				direction = (rand.Next(0, 2) * 2) - 1;
				bodyrotationwave = (float)rand.NextDouble();

				collisionradius[0] = 40;
				lavaimmune = true;

				bodycollision = new List<Vector2>();
				// Two rings of 12 points (radius 15 and 30) with Y halved form a 60 by 30 ellipse
				// of 24 points. Update tests these against terrain.
				int sides = 12;
				for (int size = 15; size <= 30; size += 15)
				{
					for (int i = 0; i < sides; i++)
					{
						Vector2 add = AngleToVector(i * (float)Math.PI * 2f / (float)sides) * (float)size;
						add.Y /= 2f;
						bodycollision.Add(add);
					}
				}
				bodycollisionrotated = new List<Vector2>();

				if (version == 2)
				{
					huechange = true;
					// Tread outline of two 16-point rings. Y is squashed, capped at 0.5 to flatten
					// the bottom, scaled and dropped by 35, and the raised ends are pulled up. At
					// angle 0 X becomes 2, so Y = 35 - (14 - 3) = 24 and X = 30 or 60. The bottom
					// point is capped ("droop") at 42.5 or 50, and the top sits at 25 or 15.
					treadcollision = new List<Vector2>();
					sides = 16;
					for (int size = 15; size <= 30; size += 15)
					{
						for (int i = 0; i < sides; i++)
						{
							Vector2 add = AngleToVector(i * (float)Math.PI * 2f / (float)sides);
							add.Y /= 1.5f;
							bool droop = false;
							if (add.Y > 0.5f)
							{
								add.Y = 0.5f;
								droop = true;
							}
							add.X *= 2;
							add.Y *= size;
							add.Y += 35;
							if (!droop)
							{
								add.Y -= Math.Max((Math.Abs(add.X) * 7) - 3, 0);
							}
							add.X *= size;
							treadcollision.Add(add);
						}
					}
					treadcollisionrotated = new List<Vector2>();
					spikeimmune = true;
					breakspikes = true;
				}
				// First attack comes after 0.5 to 1.0 timer units, cut to 0.125 to 0.25 for every
				// version except 2.
				timeuntilattack = (float)rand.NextDouble() * 0.5f + 0.5f;
				if (version != 2)
				{
					timeuntilattack /= 4;
				}
				if (version >= 1)
				{
					huechange = true;
				}
			}

			public override void Init()
			{
				// Version 2 and above swap the second drop weapon from 9 to 7.
				int pandemoniumweapon = 9;
				if (version >= 2)
				{
					pandemoniumweapon = 7;
				}
				dropchance = 50;
				weapondrop = 2;
				// Half the time the single drop becomes pandemoniumweapon. Then one time in four
				// the drop is reset to 2 and pandemoniumweapon is added as a second drop.
				if (rand.Next(0, 2) == 0)
				{
					weapondrop = pandemoniumweapon;
				}
				if (rand.Next(0, 4) == 0)
				{
					weapondrop = 2;
					weapondrop2 = pandemoniumweapon;
				}
				ammodrop = maxammo / 2;
				aurasize = 2f;
				processoffscreen = true;
				weapondroplist = new int[] {2, pandemoniumweapon};
				base.Init();
			}

			public override void Spawning()
			{
				// In a normal mission level (not edit mode, database view or boss level) spawning
				// ends at once with spawnframe already 20. Otherwise it counts up one per call
				// until it reaches 20.
				if (gamemode == GameMode.Mission && !editmode && !inDatabase && !bosslevel)
				{
					spawnframe = 20;
					spawning = false;
				}
				else
				{
					spawnframe++;
					if (spawnframe >= 20)
					{
						spawning = false;
					}
				}
			}

			public override void Death()
			{
				base.Death();
			}

			public override void DeSpawning()
			{
				// Counts down one per call and finishes only when spawnframe equals exactly 0.
				spawnframe--;
				if (spawnframe == 0)
				{
					spawning = false;
				}
			}

			public override void OnCameraChange(int move)
			{
				// Only the leg X values move with the camera shift; Y is untouched.
				leg[0].X += move;
				leg[1].X += move;
			}

			public override void Update()
			{
				// onground is cleared every frame for the controlling player and set again further
				// down only when a leg dug into ground or the body touched terrain.
				if (IsControlled())
				{
					player.onground = false;
				}
				int legmove = 1;
				if (IsControlled() && ControlledLeft() == 0 && ControlledRight() == 0)
				{
					legmove = 0;
				}
				int reversecontrols = 1;
				// Past about 81.8 degrees of tilt (PI/2.2) the body counts as flipped, and left
				// and right swap. Left is checked after right, so it wins when both are held.
				if (Math.Abs(angle) > Math.PI / 2.2)
				{
					reversecontrols = -1;
				}
				if (ControlledRight() != 0)
				{
					direction = reversecontrols;
				}
				if (ControlledLeft() != 0)
				{
					direction = -1 * reversecontrols;
				}
				// Leg animation per version: version 0 cycles 0 to 23 forward, version 2 runs
				// against direction within 0 to 15, and versions 1 and 3 wrap into 0 to 7. The
				// hover code can lift 1 and 3 into 8 to 15 for a frame.
				if (version == 0)
				{
					leganimation += 1 * legmove;
					if (leganimation >= 24)
					{
						leganimation -= 24;
					}
				}
				if (version == 2)
				{
					leganimation -= direction * legmove;
					if (leganimation >= 16)
					{
						leganimation -= 16;
					}
					if (leganimation < 0)
					{
						leganimation += 16;
					}
				}
				if (version == 1 || version == 3)
				{
					leganimation -= direction;
					while (leganimation >= 8)
					{
						leganimation -= 8;
					}
					while (leganimation < 0)
					{
						leganimation += 8;
					}
				}
				float legdistance = 60;
				Vector2 lastposition = position;
				CalculateBodyPosition();
				// Swings both legs around the body by the smoothed angular speed. angvelsoft then
				// closes a tenth of its gap to angvel each frame.
				leg[0] = RotateVectorAroundPoint(leg[0], position, angvelsoft);
				leg[1] = RotateVectorAroundPoint(leg[1], position, angvelsoft);
				angvelsoft += (angvel - angvelsoft) / 10f;
				bool legbeingpushed = false;
				bool hittingground = false;
				// Version 2 tread: every outline point is rotated by the leg-to-leg angle and
				// tested. Points left of centre act only on leg 0 and points right of centre only
				// on leg 1; a point at X = 0 acts on both.
				if (version == 2)
				{
					float legangle = AngleTo(leg[0], leg[1]);
					treadcollisionrotated = new List<Vector2>();
					foreach (Vector2 collisionpoint in treadcollision)
					{
						Vector2 point = RotateVectorAroundPoint(collisionpoint, Vector2.Zero, legangle) + position;
						treadcollisionrotated.Add(point);
						int checksmaxnum = 1;
						for (int checksnum = 0; checksnum < checksmaxnum; checksnum++)
						{
							int minside = -1;
							int start = 0;
							int end = 1;
							if (collisionpoint.X < 0)
							{
								end = 0;
							}
							if (collisionpoint.X > 0)
							{
								start = 1;
							}
							for (int side = start; side <= end; side++)
							{
								// Terrain just above a point stops upward leg speed and raises
								// hoverlower, which decays by 1% per frame below.
								if (TerrainCheckCamera(point + new Vector2(0, -2)) && !HixantSucking())
								{
									if (legspeed[side].Y < 0)
									{
										legspeed[side].Y = 0;
									}
									hoverlower += 1f;
								}
								if (TerrainCheckCamera(point + new Vector2(0, 2)) && !HixantSucking())
								{
									legspeed[side].X += ((direction * legmove * movespeed) - legspeed[side].X) / 10f;
									if (legspeed[side].Y > 2)
									{
										legspeed[side].Y = 2;
									}
									angvel /= 1.2f;
									int dig = 0;
									// dig counts how many pixels upward the point stays inside
									// terrain, up to 15. If it surfaces, that leg rises by dig and
									// the other by dig/2 in integer division (dig 5 lifts them 5
									// and 2). When tilted past 0.5 sideways, both legs also slide
									// by half of dig.
									while (TerrainCheckCamera(point + new Vector2(0, -dig)) && dig < 15 && !HixantSucking())
									{
										hittingground = true;
										dig++;
									}
									if (dig < 15 && !TerrainCheckCamera(point + new Vector2(0, -dig)) && !HixantSucking())
									{
										leg[side].Y += -dig;
										leg[1 - side].Y += -dig / 2;
                                        float anglor = Main.AngleToVector(angle - MathHelper.ToRadians(90)).X;
                                        if (Math.Abs(anglor) > 0.5f)
                                        {
                                            anglor = Math.Sign(anglor);
                                            leg[side].X += dig * anglor * 0.5f;
                                            leg[1 - side].X += dig * anglor * 0.5f;
                                        }
									}
									else
									{
										// Buried 15 or more: an uncontrolled Vopila turns away
										// from the point's side and both legs go to full speed.
										// The leg is then re-placed with FindSpawnPoint, and a leg
										// that moved becomes the anchor below.
										if (Math.Sign(collisionpoint.X) != 0 && !IsControlled())
										{
											direction = -Math.Sign(collisionpoint.X);
										}
										legspeed[0].X = direction * movespeed;
										legspeed[1].X = direction * movespeed;
										Vector2 tryposition = leg[side];
										leg[side] = FindSpawnPoint(leg[side]);
										if (leg[side] != tryposition)
										{
											minside = side;
										}
									}
								}
								// Gravity and motion are divided by the number of tread points, so
								// each point adds only its share of one frame's step. Downward leg
								// speed is capped at 20.
								legspeed[side].Y += 0.4f / (float)checksmaxnum / (float)treadcollision.Count();
								leg[side] += (2f * legspeed[side] / (float)checksmaxnum / (float)treadcollision.Count());
								if (legspeed[side].Y > 20)
								{
									legspeed[side].Y = 20;
								}
							}
							double dist = Math.Sqrt(DistanceSq(leg[0], leg[1]));
							int reallyminside;
							// The faster leg is the anchor unless a leg was re-placed. The body
							// angle is taken from the anchor, and the other leg is set exactly
							// legdistance (60) away, keeping the span rigid.
							if (DistanceSq(Vector2.Zero, legspeed[0]) > DistanceSq(Vector2.Zero, legspeed[1]))
							{
								reallyminside = 0;
							}
							else
							{
								reallyminside = 1;
							}
							if (minside >= 0)
							{
								reallyminside = minside;
							}
							angle = AngleTo(leg[reallyminside], leg[1 - reallyminside]);
							leg[1 - reallyminside] = leg[reallyminside] + (AngleToVector(angle) * legdistance);
						}
					}
				}
				hoverlower *= 0.99f;
				bool[] legcollision = new bool[2];
				if (version == 1 || version == 3)
				{
					// Versions 1 and 3 hover: spin decays 1% per frame and is pulled back toward
					// upright by the wrapped angle error over 330.
					angvel *= 0.99f;
					angvel += MathHelper.WrapAngle(0 - angle) / 330f;

					for (int i = 0; i < 2; i++)
					{
						Vector2 check = leg[i];
						// Hover height is 130, with a ±5 sine sway in opposite phase per leg,
						// minus hoverlower. It is halved when flipped or when down is held and
						// raised by half when up is held.
						float desiredheight = 130 + ((float)Math.Sin(frame / 40f) * 5 * ((i * 2) - 1)) - hoverlower;
						if (Math.Abs(angle) >= Math.PI / 2.2)
						{
							desiredheight /= 2;
						}
						else if (ControlledDown() != 0)
						{
							desiredheight /= 2;
						}
						else if (ControlledUp() != 0)
						{
							desiredheight *= 1.5f;
						}
						int legcheck = 0;
						int yoffset = 30;
						// The probe runs at least once, starting 35 below the leg and stepping 5
						// further each pass with random sideways drift, until it hits terrain or
						// reaches the desired height.
						while (legcheck == 0 || (!TerrainCheckCamera(check) && yoffset < desiredheight))
						{
							yoffset += 5;
							check.X += RandUnit() * 30;
							check.Y = leg[i].Y + yoffset;
							legcheck++;
						}
						// Ground closer than the desired height acts as a damped spring: ground at
						// 80 with a desired 130 adds -0.075 to Y speed. The leg is also marked
						// grounded for the walking code.
						if (yoffset < desiredheight)
						{
							legspeed[i].Y *= 0.995f;
							legspeed[i].Y += 0.0015f * (yoffset - desiredheight);
							legcollision[i] = true;
							if (leganimation < 8)
							{
								leganimation += 8;
							}
						}
					}
				}
				if (hitplatform[0] && version % 2 != 1)
				{
					legcollision[0] = true;
				}
				if (hitplatform[1] && version % 2 != 1)
				{
					legcollision[1] = true;
				}
				if (hitplatform[2] && version % 2 != 1)
				{
					legcollision[0] = true;
				}
				if (hitplatform[3] && version % 2 != 1)
				{
					legcollision[1] = true;
				}
				// Versions 0, 1 and 3 step their legs in two substeps, each applying half the
				// gravity and half the speed.
				if (version != 2)
				{
					int legchecks = 2;
					for (int legcheckscounter = 0; legcheckscounter < legchecks; legcheckscounter++)
					{
						int minside = -1;
						for (int side = 0; side < 2; side++)
						{
							bool floating = false;
							// Terrain just above a leg stops its upward speed, skips gravity for
							// that leg and doubles the dig allowance to 24.
							if (TerrainCheckCamera(leg[side] + new Vector2(0, -2)) && !HixantSucking())
							{
								if (legspeed[side].Y < 0)
								{
									legspeed[side].Y = 0;
								}
								floating = true;
							}
							if (TerrainCheckCamera(leg[side] + new Vector2(0, 2)) || legcollision[side])
							{
								if (!HixantSucking())
								{
									// Ground grip per version: 0.1 for version 0, 0.025 for 1 and
									// 0.05 for 3. Except in version 0, a flipped body gets no
									// walking drive and its X speed decays by 1/30.
									float movementmult = 0.1f;
									if (version == 1)
									{
										movementmult = 0.025f;
									}
									if (version == 3)
									{
										movementmult = 0.05f;
									}
									if (version == 0 || Math.Abs(angle) < Math.PI / 2.2)
									{
										legspeed[side].X += ((direction * legmove * movespeed) - legspeed[side].X) * movementmult;
									}
									else
									{
										legspeed[side].X += (0 - legspeed[side].X) / 30f;
									}
									if (legspeed[side].Y > 2)
									{
										legspeed[side].Y = 2;
									}
									angvel /= 1.2f;
									int dig = 0;
									int maxdig = 12;
									if (floating)
									{
										maxdig = 24;
									}
									// Same surfacing test as the tread, but only the touching leg
									// is lifted.
									while (TerrainCheckCamera(leg[side] + new Vector2(0, -dig)) && dig < maxdig && !HixantSucking())
									{
										hittingground = true;
										dig++;
									}
									if (dig < maxdig && !TerrainCheckCamera(leg[side] + new Vector2(0, -dig)) && !HixantSucking())
									{
										leg[side].Y -= dig;
									}
									else
									{
										// A leg that cannot surface makes an uncontrolled Vopila
										// reverse. The leg is re-placed, and a moved leg becomes
										// the anchor.
										if (!IsControlled())
										{
											direction = -direction;
											legspeed[0].X = direction * movespeed;
											legspeed[1].X = direction * movespeed;
										}
										Vector2 tryposition = leg[side];
										leg[side] = FindSpawnPoint(leg[side]);
										if (leg[side] != tryposition)
										{
											minside = side;
										}
									}
								}
							}
							if (!floating)
							{
								// Version 0 gets 0.2 gravity per frame across both substeps; the
								// others get 0.1.
								if (version == 0)
								{
									legspeed[side].Y += 0.2f / (float)legchecks;
								}
								else
								{
									legspeed[side].Y += 0.1f / (float)legchecks;
								}
							}
							leg[side] += (legspeed[side] / (float)legchecks);
						}
						double dist = Math.Sqrt(DistanceSq(leg[0], leg[1]));
						int reallyminside;
						if (DistanceSq(Vector2.Zero, legspeed[0]) > DistanceSq(Vector2.Zero, legspeed[1]))
						{
							reallyminside = 0;
						}
						else
						{
							reallyminside = 1;
						}
						if (minside >= 0)
						{
							reallyminside = minside;
						}
						angle = AngleTo(leg[reallyminside], leg[1 - reallyminside]);
						leg[1 - reallyminside] = leg[reallyminside] + (AngleToVector(angle) * legdistance);
					}
				}
				CalculateBodyPosition();

				// Wrapping the body also moves both legs by the same offset, so they stay attached
				// across the loop.
				Vector2 oldbodyposition = position;
				position = Loop(position);
				leg[0] += (position - oldbodyposition);
				leg[1] += (position - oldbodyposition);

				if (!IsControlled())
				{
					// Uncontrolled, the target is the X part of the direction to the nearest
					// player in the body's own frame, a value from -1 to 1.
					bodyrotationtarget = AngleToVector(AngleTo(position, GetNearestPlayer(position)) - angle).X;
				}
				else
				{
					bodyrotationtarget = direction;
				}
				if (couldnotspawn)
				{
					// Clears a terrain circle of radius 80 (legdistance plus 20) around a Vopila
					// that could not spawn, then drops the flag so this happens once.
					DestroyTerrainCircle(position, (int)legdistance + 20, 4, 4);
					couldnotspawn = false;
				}
				if (IsControlled())
				{
					if (hittingground || legbeingpushed)
					{
						player.onground = true;
					}
				}

				bodycollisionrotated = new List<Vector2>();
				int collisions = 0;
				int collisionside = 0;
				// Each body point inside terrain damps the legs and spin. It pushes both legs back
				// by half of their average speed plus a unit vector at the body angle minus 90
				// degrees, and the leg on the hit side also steps back.
				foreach (Vector2 collisionpoint in bodycollision)
				{
					Vector2 point = RotateVectorAroundPoint(collisionpoint, Vector2.Zero, angle) + position;
					bodycollisionrotated.Add(point);
					if (TerrainCheckCamera(point) && !HixantSucking())
					{
						legbeingpushed = true;
						if (version == 0 || version == 2)
						{
							legspeed[0].X /= 1.2f;
							legspeed[1].X /= 1.2f;
						}
						angvel /= 1.2f;
						
						Vector2 change = (legspeed[0] + legspeed[1]) / 2f;
						change += AngleToVector(angle - MathHelper.ToRadians(90));
						if (Math.Sign(collisionpoint.X) < 0)
						{
							leg[0] -= legspeed[0] / 2;
						}
						else
						{
							leg[1] -= legspeed[1] / 2;
						}

						leg[0] -= change / 2;
						leg[1] -= change / 2;

						if (legspeed[0].Y > 0)
						{
							legspeed[0].Y /= 1.3f;
						}
						if (legspeed[1].Y > 0)
						{
							legspeed[1].Y /= 1.3f;
						}
						// Hover versions lose all downward leg speed on body contact. Versions 0
						// and 2 lose upward speed only when the hit point is on the upper half.
						if (version == 1 || version == 3)
						{
							if (legspeed[0].Y > 0)
							{
								legspeed[0].Y = 0;
							}
							if (legspeed[1].Y > 0)
							{
								legspeed[1].Y = 0;
							}
						}
						else if (collisionpoint.Y < 0)
						{
							if (legspeed[0].Y < 0)
							{
								legspeed[0].Y = 0;
							}
							if (legspeed[1].Y < 0)
							{
								legspeed[1].Y = 0;
							}
						}
						// An off-centre upper hit sets a spin of 0.05 toward that side.
						if (collisionpoint.Y < 0 && Math.Abs(collisionpoint.X) > 0.5f)
						{
							angvel = Math.Sign(collisionpoint.X) * 0.05f;
						}
						CalculateBodyPosition();
						if (!IsControlled())
						{
							if (Math.Sign(collisionpoint.X) > 0)
							{
								direction = -1;
							}
							else
							{
								direction = 1;
							}
						}
						collisionside += Math.Sign(collisionpoint.X);
						collisions++;
					}
				}
				// With more than half of the 24 body points (13 or more) in terrain, a circle of
				// radius 50 is cleared.
				if (collisions > (bodycollision.Count() * 0.5f))
				{
					DestroyTerrainCircle(position, 50, 5, 3);
				}
				if (knockback != Vector2.Zero)
				{
					// Version 3 takes half knockback. When grounded or pushed, downward knockback
					// turns into upward knockback at half strength.
					if (version == 3)
					{
						knockback /= 2f;
					}
					if (legbeingpushed || hittingground)
					{
						if (knockback.Y > 0)
						{
							knockback.Y /= -2;
						}
					}
					// The leg whose wrapped offset lies farther from hitfrom picks the spin sign.
					// Spin strength is the knockback length over 150, so a knockback of 8 gives
					// 0.053. Knockback is used up here.
					Vector2 whatsleg1 = Loop(new Vector2((float)Math.Abs(leg[0].X - position.X), (float)Math.Abs(leg[0].Y - position.Y)));
					Vector2 whatsleg2 = Loop(new Vector2((float)Math.Abs(leg[1].X - position.X), (float)Math.Abs(leg[1].Y - position.Y)));
					float dist1 = DistanceSq(whatsleg1, hitfrom);
					float dist2 = DistanceSq(whatsleg2, hitfrom);
					float anglestrength = (float)Math.Sqrt(DistanceSq(Vector2.Zero, knockback));
					anglestrength /= 150;
					if (dist1 > dist2)
					{
						legspeed[0] = knockback;
						legspeed[1] = knockback;
						angvel = -anglestrength;
					}
					else
					{
						legspeed[0] = knockback;
						legspeed[1] = knockback;
						angvel = anglestrength;
					}
					knockback = Vector2.Zero;
				}

				// Only an upright body can be stood on.
				if (Math.Abs(angle) < Math.PI / 2.2)
				{
					immunetostomp = true;
				}
				else
				{
					immunetostomp = false;
				}
				// The riding surface is the line through a point 20 units out at the body angle
				// minus 90 degrees, laid along the body angle. A falling player within 50 units
				// (2500 squared) and below that line minus 2 is snapped 2 below it. The player is
				// then carried by the body's movement this frame.
				Vector2 ridingpoint = position + (AngleToVector(angle - MathHelper.ToRadians(90)) * 20);
				float ridingy = YOnLineFromX(ridingpoint, ridingpoint + AngleToVector(angle), player.position.X);
				float playerdist = DistanceSq(ridingpoint, player.position);
				if (playerdist < 2500 && immunetostomp && player.position.Y > ridingy - 2 && player.yspeed > 0)
				{					
					Vector2 gotoplace = new Vector2(player.position.X, ridingy + 2);
					if (player.MoveTo(gotoplace))
					{
						player.MoveTo(player.position + position - lastposition);
						player.onground = true;
						player.ridingtime = 2;
						player.yspeed = 2;
						riding = true;
						Scoring.vopilatime.Tick();
						stoptime = 0;
					}
				}
				else if (riding)
				{
					// On leaving the ride, a body rising faster than the player passes its
					// vertical step on as the player's speed and sets forcefulljump.
					float boundarypoint = (position.Y - lastposition.Y);
					if (boundarypoint < player.yspeed)
					{
						player.forcefulljump = true;
						player.yspeed = boundarypoint;
					}
					riding = false;
				}

				if (!attacking)
				{
					bodyrotation += (bodyrotationtarget - bodyrotation) / 10f;
					attackgraphicindex = -1;
					if (version == 3)
					{
						// Timer drain per update: 1/180 for version 0, 1/330 for version 1, 1/220
						// for version 2 and 1/(130 - 70·deltalevel) for version 3, so 1/60 at
						// deltalevel 1.
						timeuntilattack -= 1f / (130f - (deltalevel * 70f));
					}
					else if (version == 0)
					{
						timeuntilattack -= 1f / 180f;
					}
					else if (version == 1)
					{
						timeuntilattack -= 1f / 330f;
					}
					else
					{
						timeuntilattack -= 1f / 220f;
					}
					// Control holds the timer at 1, so only shot input starts an attack.
					// HixantExists blocks only the timed start.
					if (IsControlled())
					{
						timeuntilattack = 1;
					}
					if ((timeuntilattack < 0 && !HixantExists()) || ControlledShotAny() == input.push)
					{
						timeuntilattack = (float)rand.NextDouble() * 0.4f + 0.6f;
						attacking = true;
						firedlaserbeam = false;
						attackframe = 0;
						Vector2 towardsplayer = AngleToVector(AngleTo(position, GetNearestPlayer(position)) - angle);
						// Attack choice in the body frame: type 2 when the player lies more than
						// 0.4 along +Y, type 1 below -0.4, and type 0 otherwise. A bodyrotation of
						// zero faces +1.
						if (!IsControlled())
						{
							if (towardsplayer.Y > 0.4f)
							{
								attacktype = 2;
							}
							else if (towardsplayer.Y < -0.4f)
							{
								attacktype = 1;
							}
							else
							{
								attacktype = 0;
							}
							if (bodyrotation < 0)
							{
								attackdir = -1;
							}
							else
							{
								attackdir = 1;
							}
						}
						else
						{
							if (ControlledUp() != 0)
							{
								attacktype = 1;
							}
							else if (ControlledDown() != 0)
							{
								attacktype = 2;
							}
							else
							{
								attacktype = 0;
							}
							attackdir = direction;
						}
					}
				}
				else
				{
					attackframe += 0.5f;
					// While controlled, frames advance 1.5 per update until frame 26, which
					// shortens the wind-up.
					if ((IsControlled()) && attackframe < 26f)
					{
						attackframe += 1f;
					}
					if (!firedlaserbeam && attackframes[(int)attackframe] >= 6)
					{
						firedlaserbeam = true;
						// Facing -1 mirrors the claw angle to 180 minus it.
						int attackangle = clawangles[attacktype];
						if (attackdir < 0)
						{
							attackangle = 180 - attackangle;
						}
						Vector2 shoothere = AngleToVector(MathHelper.ToRadians((float)attackangle) + angle);
						Vector2 beamposition = new Vector2((float)clawpositionx[attacktype] * (float)attackdir, (float)clawpositiony[attacktype]);
						beamposition = RotateVectorAroundPoint(beamposition, Vector2.Zero, angle);
						// With Randomized on and no controller, a PandemoniumShot is fired. It has
						// strength 5 for version 3 and max(version, 1) otherwise, and it replaces
						// the version's own projectile.
						if (Randomized && !IsControlled())
						{
							if (version == 3)
							{
								PandemoniumShot(0, 5f, position + beamposition, AngleTo(Vector2.Zero, shoothere), true);
							}
							else
							{
								PandemoniumShot(0, Math.Max((float)version, 1f), position + beamposition, AngleTo(Vector2.Zero, shoothere), true);
							}
						}
						// Versions 0 and 3 fire a CavitationBeam with recoil of 8 opposite the
						// shot. Recoil doubles in a sandstorm and, when controlled, grows 1.5
						// times with 3 more upward.
						if (version == 0 || version == 3)
						{
							if (!Randomized || IsControlled())
							{
								new CavitationBeam(position + beamposition, shoothere, this, 1, version == 3).isPlayerControlled = IsControlled();
							}
							if (version == 3)
							{
								Sound.Play("explode2", 1, -1, true, position);
								InvertExplosion(0.5f, 20);
							}
							knockback = shoothere * -8;
							if (IsWeather(WeatherEffect.Sandstorm))
							{
								knockback *= 2;
							}
							if (IsControlled())
							{
								knockback *= 1.5f;
								knockback.Y -= 3;
							}
						}
						else if (version == 2)
						{
							if (!Randomized || IsControlled())
							{
								new NuclearWarhead(position + beamposition, shoothere * 5 + new Vector2(0, -2), new Vector2(0, 0.1f), 1, true, this).isPlayerControlled = IsControlled();
							}
							// Version 2's recoil is 2 when upright and 8 when flipped.
							if (Math.Abs(angle) < Math.PI / 2.2)
							{
								knockback = shoothere * -2;
							}
							else
							{
								knockback = shoothere * -8;
							}
							if (IsWeather(WeatherEffect.Sandstorm))
							{
								knockback *= 2;
							}
						}
						else
						{
							// Version 1 fires a RightAngleLaser and only recoils when controlled.
							if (!Randomized || IsControlled())
							{
								new RightAngleLaser(position + beamposition, shoothere * 8, 1, this).isPlayerControlled = IsControlled();
							}
							if (IsControlled())
							{
								knockback = shoothere * new Vector2(-6, -0.5f);
								if (IsWeather(WeatherEffect.Sandstorm))
								{
									knockback *= 2;
								}
							}
						}
						// Downward recoil is turned upward at half strength. An uncontrolled
						// Vopila then halves it on ground, or adds 4 upward while its body is
						// pushed.
						if (knockback.Y > 0)
						{
							knockback.Y /= -2;
						}
						if (!IsControlled())
						{
							if (hittingground)
							{
								knockback.Y /= 2;
							}
							else if (legbeingpushed)
							{
								knockback.Y -= 4;
							}
						}
						else
						{
							if (AngleToVector(attackangle).Y > 0)
							{
								knockback.Y -= 1;
							}
						}
						// The claw offset is kept so the next knockback pass can pick which way to
						// spin.
						hitfrom = beamposition;
					}
					// Past the last of the 44 entries the attack ends, and the body snaps to the
					// end rotation so it does not ease back from the attack pose.
					if (attackframe >= attackframes.Length)
					{
						attacking = false;
						attackgraphicindex = -1;
						bodyrotation = attackendrotation[attacktype] * attackdir;
						bodyrotationtarget = bodyrotation;
					}
					else if (attackframes[(int)attackframe] == -1)
					{
						bodyrotation += (attackstartrotation[attacktype] * attackdir - bodyrotation) / 10f;
					}
					else
					{
						attackgraphicindex = attackframes[(int)attackframe] + attackstartframe[attacktype];
					}
				}
				// Without vertical looping, body and legs are pushed down one unit at a time until
				// all three are at or below -64.
				while ((position.Y < -64 || leg[0].Y < -64 || leg[1].Y < -64) && !loopvertically)
				{
					position.Y += 1;
					leg[0].Y += 1;
					leg[1].Y += 1;
				}
				base.Update();
				if (platformframe > 0)
				{
					platformframe = 0;
				}
				// Even versions (0 and 2) expose four platform points: both legs relative to the
				// body and two points 25 units out, one radian to each side of the leg angle minus
				// 90 degrees. Odd versions expose none.
				if (version % 2 == 0)
				{
					platformCollisionPoint = new Vector2[4];
					platformCollisionPoint[0] = leg[0] - position;
					platformCollisionPoint[1] = leg[1] - position;
					float platformangle = AngleTo(leg[0], leg[1]);
					platformCollisionPoint[2] = AngleToVector(platformangle - ((float)Math.PI / 2f) - 1) * 25;
					platformCollisionPoint[3] = AngleToVector(platformangle - ((float)Math.PI / 2f) + 1) * 25;
				}
				else
				{
					platformCollisionPoint = new Vector2[0];
				}
				// The flags are cleared after use, so each one counts for only the next Update.
				for (int i = 0; i < 4; i++)
				{
					hitplatform[i] = false;
				}
			}
		}
	}
}
