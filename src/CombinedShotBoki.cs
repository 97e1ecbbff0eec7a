/*
 * Handles collision, split spawning, portal shaping and deletion for the spawner shot, and builds
 * a combined shot from a set of weapon type indices. The constructor sets a flag in typesb for
 * each non-negative index, keeps a sorted copy of the types with their mods, and then derives
 * knockback, speed, damage, bounces, colors and laser or lightning effects from combinations of
 * those flags. SpawnSplit reads the same kind of flags to choose between a ring of small split
 * shots and a ring of new combined shots, after first nudging the spawn point out of terrain.
 * ExpandPortal moves this shot and its two lightning targets until the triangle they form has an
 * area inside a fixed band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class CombinedShotSpawnerBoki : PlayerShot
		{
			/// <summary>
			/// Stops the shot on a hit unless an early flag combination makes it ignore the hit.
			/// The first two returns leave speed and colliding untouched. Movement type 7 with type
			/// 8 but not type 2 bounces instead of stopping.
			/// </summary>
			public override void Collision(bool isenemy)
			{
				if (typesb[4] && typesb[7] && originalshottypes.Contains(3) && isRemote)
				{
					return;
				}
				if (typesb[4] && typesb[7] && (typesb[8] || typesb[5]))
				{
					return;
				}
				if (movementtype == 7 && typesb[8] && !typesb[2])
				{
					relativespeed = 0f;
					Bounce(1f, false);
					return;
				}
				// Types 2 and 8 together only raise grenadetimer to at least 270: 100 becomes 270,
				// and 300 stays 300. This branch then falls through, so the shot still stops.
				if (typesb[2] && typesb[8])
				{
					norotate = true;
					bluractive = false;
					if (grenadetimer < 270)
					{
						grenadetimer = 270;
					}
					graphic.Width = 32;
				}
				// An enemy hit still zeroes relativespeed below, but it does not set colliding.
				if (!isenemy)
				{
					colliding = true;
				}
				relativespeed = 0f;
			}

			/// <summary>
			/// types2 is an array, so clearing its type 3 entries below also changes the caller's
			/// array.
			/// </summary>
			private void SpawnSplit(int[] types2, int[] typesmod2, Vector2 pos, int num)
			{
				Vector2 origin = pos;
				float spinAngle = 0f;
				// Unless type 4 is present, this searches a spiral for a point outside terrain.
				// Distance grows by 0.5 and the angle by 80° per probe, so there are at most 40
				// probes out to 19.5. The first probe has distance 0, so a clear origin is kept
				// unchanged.
				if (!types2.Contains(4))
				{
					int searchRange = 20;
					Vector2 offset = Vector2.Zero;
					bool found = false;
					float distance = 0f;
					while (distance < (float)searchRange && !found)
					{
						offset.X = (float)Math.Cos(spinAngle) * distance;
						offset.Y = (float)Math.Sin(spinAngle) * distance;
						if (!TerrainCheckCamera(origin + offset))
						{
							found = true;
						}
						distance += 0.5f;
						spinAngle += MathHelper.ToRadians(80f);
					}
					if (found)
					{
						pos += offset;
					}
				}
				Scoring.IncreaseExplosions(1uL);
				// Types 0, 3 and 8 together force six pieces, whatever num was passed.
				if (types2.Contains(0) && types2.Contains(3) && types2.Contains(8))
				{
					num = 6;
				}
				float phase = MathHelper.ToRadians(rand.Next(0, 360));
				spinAngle = (float)MathHelper.ToRadians(rand.Next(0, 360));
				// No non-negative type other than 3 is present, so the split makes small shots.
				// smallMod takes the mod of the last type 3 entry, or 0 if there is none.
				if (types2.Count((int p) => p >= 0 && p != 3) <= 0)
				{
					int smallMod = 0;
					for (int i = 0; i < types2.Length; i++)
					{
						if (types2[i] == 3)
						{
							smallMod = typesmod2[i];
						}
					}
					for (int j = 0; j < num; j++)
					{
						SplitSmallB smallShot = new SplitSmallB();
						smallShot.shottypemod = smallMod;
						smallShot.Init();
						// Small shots start from this shot's own position, set back by 3.5 frames
						// of speed. They do not start from the adjusted pos.
						smallShot.position = position - speed * 3.5f;
						smallShot.UnderwaterCheck(false);
						// 360 / num is integer division. With num = 6 the step is 60°. With num =
						// 7 the step is 51°, which leaves a 54° gap between the last piece and the
						// first.
						smallShot.angle = MathHelper.ToRadians(j * (360 / num)) + spinAngle;
						smallShot.angle += HomingAngle(smallShot.position, smallShot.angle, MathHelper.ToRadians(180 / num), 150f, shotid);
						// rand.Next excludes its upper bound, so the speed ranges from 8.0 to
						// 11.9.
						float splitSpeed = (float)rand.Next(80, 120) / 10f;
						smallShot.speed = new Vector2((float)(Math.Cos(smallShot.angle) * (double)splitSpeed), (float)(Math.Sin(smallShot.angle) * (double)splitSpeed));
						smallShot.damage = (int)GetDamageBoki(originalshottypes, typesb);
						smallShot.shotid = shotid;
						smallShot.originalshottypes = originalshottypes;
						if (originalshottypes.Contains(5))
						{
							smallShot.fire.graphics.Y += 192;
						}
					}
				}
				else
				{
					// Type 3 entries become -1 before types2 is handed to the child shots, so the
					// children are built without type 3.
					for (int i = 0; i < types2.Length; i++)
					{
						if (types2[i] == 3)
						{
							types2[i] = -1;
						}
					}
					// A single random hue is drawn per burst. The children share it when types 7,
					// 3 and 2 are all set, and with types 2, 3 and 7 it also tints this shot.
					float hue = (float)rand.NextDouble();
					Color clr = HSV(hue, 0.8f, 1f, 1f);
					if (typesb[2] && typesb[3] && typesb[7])
					{
						color = HSV(hue, 0.8f, 1f, 1f);
					}
					for (int k = 0; k < num; k++)
					{
						// k * 360 / num is also integer arithmetic. This ring is rotated by phase,
						// while the small-shot ring uses spinAngle.
						float splitAngle = MathHelper.ToRadians(k * 360 / num) + phase;
						splitAngle += HomingAngle(pos, splitAngle, MathHelper.ToRadians(180 / num), 150f, shotid);
						Vector2 spawnOffset = new Vector2((float)Math.Cos(splitAngle) * 15f, (float)Math.Sin(splitAngle) * 15f);
						PlayerShot shot;
						// Types 3, 7 and 4 spawn spawner shots with types 7 and 4 instead. Their
						// position is reset to this shot's position, their speed points outward at
						// 3.75 with 2 added upward, and their damage is cut to a third. continue
						// skips the combined-shot branches.
						if (typesb[3] && typesb[7] && typesb[4])
						{
							shot = new CombinedShotSpawnerBoki(new int[4]
							{
								7,
								4,
								-1,
								-1
							}, new int[4], originalshottypes, pos + spawnOffset, splitAngle, true);
							shot.position = position;
							shot.UnderwaterCheck(false);
							shot.speed = spawnOffset / 4f;
							shot.speed.Y -= 2f;
							shot.damage /= 3;
							continue;
						}
						// Types 3 and 9 skip pieces that would start inside terrain unless type 4
						// is set. Laser color is chosen in priority order: type 4, then original
						// type 5, then type 6, and otherwise a custom hue spread evenly over the
						// ring by k / num.
						if (typesb[3] && typesb[9])
						{
							if (!typesb[4] && TerrainCheckCamera(pos + spawnOffset))
							{
								continue;
							}
							shot = new CombinedShotBoki(types2, typesmod2, originalshottypes, pos + spawnOffset, splitAngle, true);
							shot.shotid = shotid;
							if (typesb[7])
							{
								// With type 7, even k keeps full speed and id, while odd k gets
								// half speed and shotid + 1.
								shot.speed /= (float)(k % 2 + 1);
								shot.shotid += k % 2;
								((CombinedShotBoki)shot).lasereffect.type = ParticleSpType.PlasmaWind;
							}
							if (typesb[4])
							{
								((CombinedShotBoki)shot).lasereffect.lasercolor = 3;
							}
							else if (originalshottypes.Contains(5))
							{
								((CombinedShotBoki)shot).lasereffect.lasercolor = 5;
							}
							else if (typesb[6])
							{
								((CombinedShotBoki)shot).lasereffect.lasercolor = 4;
							}
							else
							{
								((CombinedShotBoki)shot).lasereffect.customlasercolor = true;
								((CombinedShotBoki)shot).lasereffect.color = HSV((float)k / (float)num, 1f, 1f, 1f);
							}
							shot.UnderwaterCheck(false);
						}
						else if (typesb[4] || !TerrainCheckCamera(pos + spawnOffset))
						{
							shot = new CombinedShotBoki(types2, typesmod2, originalshottypes, pos + spawnOffset, splitAngle, true);
							shot.shotid = shotid;
							if (typesb[8])
							{
								shot.speed /= 2f;
							}
							if (typesb[7] && typesb[3] && typesb[2])
							{
								shot.color = clr;
							}
							shot.UnderwaterCheck(false);
						}
					}
				}
				// The three burst particles are placed at pos whichever branch ran.
				new Particle(pos, Vector2.Zero, 3, 0f, 3f, new Color(byte.MaxValue, 128, byte.MaxValue), Color.Black, rand.Next(-20, 21) / 10f, 20, 0);
				new Particle(pos, Vector2.Zero, 3, 0f, 1f, new Color(byte.MaxValue, 128, byte.MaxValue), Color.Black, rand.Next(-20, 21) / 10f, 20, 0);
				new Particle(pos, Vector2.Zero, 3, 0f, 8f, new Color(75, 0, 150), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
			}

			/// <summary>
			/// Moves this shot and both lightning targets until the triangle on their position2
			/// points has an area inside the band. The shoelace sum here is not halved, so the
			/// 80000 and 20000 bounds match triangle areas of 40000 and 10000.
			/// </summary>
			private void ExpandPortal()
			{
				Vector2[] corners = new Vector2[3]
				{
					position2,
					LightningTarget.position2,
					LightningTarget2.position2
				};
				Vector2 center = Vector2.Zero;
				// The center is computed once, before the loop, and is not updated as the corners
				// move.
				center = (corners[0] + corners[1] + corners[2]) / 3f;
				bool adjusting = true;
				while (adjusting)
				{
					Vector2 p0 = corners[0];
					Vector2 p1 = corners[1];
					Vector2 p2 = corners[2];
					float area = Math.Abs(p0.X * (p1.Y - p2.Y) + p1.X * (p2.Y - p0.Y) + p2.X * (p0.Y - p1.Y));
					// Pulling every corner 5% toward the center scales the area by 0.95², which is
					// about 0.90, on each pass.
					if (area > 80000f)
					{
						corners[0] += (center - corners[0]) * 0.05f;
						corners[1] += (center - corners[1]) * 0.05f;
						corners[2] += (center - corners[2]) * 0.05f;
					}
					else if (area < 20000f)
					{
						// A triangle that is too small pushes the corner nearest the center
						// outward by 5. It pulls the other two corners back by 3, plus a random
						// unit vector each. The loop exits only once the area falls inside the
						// band.
						int nearest = 0;
						for (int i = 1; i < 3; i++)
						{
							if (DistanceSq(center, corners[i]) < DistanceSq(center, corners[nearest]))
							{
								nearest = i;
							}
						}
						Vector2 outward = corners[nearest] - center;
						outward = AngleToVector(AngleTo(Vector2.Zero, outward));
						corners[nearest] += outward * 5f;
						corners[(nearest + 1) % 3] -= outward * 3f + AngleToVector(RandAngle());
						corners[(nearest + 2) % 3] -= outward * 3f + AngleToVector(RandAngle());
					}
					else
					{
						adjusting = false;
					}
				}
				// Each shot's position moves by the same delta as its position2, so both ends of
				// each shot shift together. All speeds are then zeroed so the shape holds.
				position += corners[0] - position2;
				position2 = corners[0];
				LightningTarget.position += corners[1] - LightningTarget.position2;
				LightningTarget.position2 = corners[1];
				LightningTarget2.position += corners[2] - LightningTarget2.position2;
				LightningTarget2.position2 = corners[2];
				speed = Vector2.Zero;
				LightningTarget.speed = Vector2.Zero;
				LightningTarget2.speed = Vector2.Zero;
			}

			/// <summary>
			/// Halts every ParticleSp in otherlasers before the base deletion runs.
			/// </summary>
			public override void Delete()
			{
				if (otherlasers != null)
				{
					for (int i = 0; i < otherlasers.Count<ParticleSp>(); i++)
					{
						otherlasers[i].speed = Vector2.Zero;
						otherlasers[i].speed2 = Vector2.Zero;
					}
				}
				base.Delete();
			}
		}

		public partial class CombinedShotBoki : PlayerShot
		{
			/// <summary>
			/// Sorted copy of the constructor's type list, with -1 entries first. typesmod is kept
			/// aligned index for index with this array.
			/// </summary>
			private int[] types;

			private int[] typesmod;

			public int explosionradius;

			private Vector2 lastposition;

			public int waveoffset;

			public float wavesize;

			private int direction;

			public float speedmagnitude;

			private bool accelunderwateroverride;

			private bool colliding;

			private int timesincelastspawn;

			private bool collidedlastframe;

			private float startingangle;

			private bool rotategraphic;

			private ParticleSp lightningeffect;

			private int lightningtimer;

			public ParticleSp lasereffect;

			private Color trailcolor;

			/// <summary>
			/// Counts each non-negative entry, so duplicate types are counted more than once.
			/// </summary>
			private int numtypes;

			public bool doesDecel;

			private Vector2 acceleration = Vector2.Zero;

			private Vector2 accelunderwater = Vector2.Zero;

			/// <summary>
			/// The constructor overwrites this with 5 or 2 depending on the types. The last
			/// assignment that applies wins.
			/// </summary>
			private int numbounces = -1;

			private int graphictimer = rand.Next(0, 256);

			private Color lightningcolor = new Color(0, 0, byte.MaxValue);

			private List<Particle> auraparticles;

			/// <summary>
			/// Indexed by weapon type. Any type value of Main.numweapons or above throws when the
			/// constructor sets its flag.
			/// </summary>
			private bool[] typesb = new bool[Main.numweapons];

			private float acceltimer = 1f;

			public int decelframes = 120;


			public CombinedShotBoki(int[] type, int[] typemod, int[] fulltype, Vector2 spawnposition, float shootangle, bool acceptangle)
			{
				framesuntilshot = -1;
				// Knockback factors stack. Types 2 and 9 together give 2.5 × 1.5 = 3.75, and type
				// 1 then halves that.
				for (int i = 0; i < type.Length; i++)
				{
					if (type[i] >= 0)
					{
						typesb[type[i]] = true;
						numtypes++;
					}
				}
				if (typesb[2] || typesb[7])
				{
					knockback *= 2.5f;
				}
				if (typesb[9])
				{
					knockback *= 1.5f;
				}
				if (typesb[1])
				{
					knockback *= 0.5f;
				}
				bluractive = false;
				radius = 7;
				types = new int[type.Length];
				for (int j = 0; j < type.Length; j++)
				{
					types[j] = type[j];
				}
				Array.Sort(types);
				typesmod = new int[typemod.Length];
				// Copies each mod to every sorted slot holding the same type. If a type appears
				// twice, the mod of its last occurrence ends up in both slots.
				for (int k = 0; k < types.Length; k++)
				{
					for (int l = 0; l < types.Length; l++)
					{
						if (types[l] == type[k])
						{
							typesmod[l] = typemod[k];
						}
					}
				}
				// If the last type 4 entry has mod 1, the loop below forces type 0's mod to 0.
				int type4Mod = 0;
				for (int m = 0; m < types.Length; m++)
				{
					if (types[m] == 4)
					{
						type4Mod = typesmod[m];
					}
				}
				for (int n = 0; n < types.Length; n++)
				{
					if (types[n] == 9 && typesb[1] && typesb[2])
					{
						typesmod[n] = 1;
					}
					if (types[n] == 9 && typesb[9] && typesb[2])
					{
						typesmod[n] = 1;
					}
					if (types[n] == 8 && typesb[5])
					{
						typesmod[n] = 1;
					}
					if (types[n] == 0 && type4Mod == 1)
					{
						typesmod[n] = 0;
					}
					if (types[n] == 2 && typesb[8] && typesb[6])
					{
						typesmod[n] = 1;
					}
				}
				originalshottypes = fulltype;
				explosionradius = 0;
				speedmagnitude = 10f;
				// Type 6 entries are left at 0 in the array passed to PlaySoundsBoki.
				int[] soundTypes = new int[type.Length];
				for (int i = 0; i < type.Length; i++)
				{
					if (type[i] != 6)
					{
						soundTypes[i] = type[i];
					}
				}
				PlaySoundsBoki(soundTypes, 1f);
				shottype = -1;
				// base.Init runs here, before position, speed and the effects are assigned. The
				// class's own Init override does nothing.
				base.Init();
				waveoffset = rand.Next(0, 360);
				position = spawnposition;
				position2 = spawnposition;
				lastposition = spawnposition;
				UnderwaterCheck(false);
				// Per-type speed bonuses, added to a base of 10 for each type present. Types 2 and
				// 8 give 10 - 2 - 2 = 6. Type 9 alone gives 20.
				float[] speedBonuses = new float[]
				{
					0f,
					0f,
					-2f,
					0f,
					0f,
					0f,
					0f,
					0f,
					-2f,
					10f
				};
				// Type 1's bonus ranges from -4.0 to -0.1, and type 5's from -4.0 to 3.9.
				speedBonuses[1] = rand.Next(-40, 0) / 10f;
				speedBonuses[5] = rand.Next(-40, 40) / 10f;
				float[] bonuses = speedBonuses;
				for (int n = 0; n < Main.numweapons; n++)
				{
					if (typesb[n])
					{
						speedmagnitude += bonuses[n];
					}
				}
				if (typesb[1] && typesb[8])
				{
					speedmagnitude += 2f;
					if (typesb[2])
					{
						speedmagnitude += 2f;
					}
				}
				float damageBoki = GetDamageBoki(fulltype, typesb);
				// Rounds the damage and adds one, so 3.4 becomes 4.
				damage = (int)Math.Round((double)damageBoki) + 1;
				// Type 0 or type 4 cancels type 5's random bonus.
				if (typesb[0] || typesb[4])
				{
					if (typesb[5])
					{
						speedmagnitude -= bonuses[5];
					}
				}
				if (typesb[0])
				{
					Color[] trailColors = new Color[3]
					{
						Color.MediumPurple,
						Color.LightGreen,
						Color.LightYellow
					};
					trailcolor = trailColors[rand.Next(0, 3)];
					if (Cheats.Active(Cheat.Fruit))
					{
						trailcolor = Color.LightGreen;
					}
				}
				// This overwrites every bonus applied so far, but later multipliers still apply.
				if (typesb[4] && typesb[6] && !typesb[9])
				{
					speedmagnitude = 15f;
				}
				if (typesb[6])
				{
					lightningcolor = new Color(byte.MaxValue, 0, byte.MaxValue);
				}
				if (typesb[0])
				{
					numbounces = 5;
					if (typesb[5])
					{
						lightningcolor = new Color(0, 0, 0);
					}
					else if (rand.Next(0, 2) == 0)
					{
						lightningcolor = new Color(0, 128, 0);
					}
					else
					{
						lightningcolor = new Color(128, 0, 128);
					}
					if (typesb[1])
					{
						if (typesb[4])
						{
							color = new Color(150, 150, byte.MaxValue);
						}
						else if (typesb[2])
						{
							color = new Color(byte.MaxValue, 150, 150);
						}
						else if (Cheats.Active(Cheat.Fruit))
						{
							color = Color.White;
						}
						else if (rand.Next(0, 3) == 0)
						{
							color = new Color(byte.MaxValue, 180, byte.MaxValue);
						}
						else if (rand.Next(0, 2) == 0)
						{
							color = new Color(180, byte.MaxValue, 180);
						}
						else
						{
							color = new Color(byte.MaxValue, byte.MaxValue, 180);
						}
					}
				}
				direction = player.direction;
				// lasereffect is created only in this block. The later uses of it at the type 1
				// and type 5 steps are both guarded by the type 9 flag.
				if (typesb[9])
				{
					plasmabased = true;
					piercedefense = true;
					if (typesb[5] && !typesb[0])
					{
						lasereffect = new ParticleSp(ParticleSpType.PlasmaWind);
						lasereffect.wrap = false;
						lasereffect.noflash = false;
						if (typesb[6])
						{
							lasereffect.customlasercolor = true;
							lasereffect.colortarget = HSV(position.Y / (float)screenheight, 1f, 1f, 1f);
						}
						if (typesb[5] && typesb[4])
						{
							lasereffect.particlepercent *= 100f;
						}
					}
					else
					{
						lasereffect = new ParticleSp(ParticleSpType.Laser);
					}
					int laserMod = 0;
					for (int i = 0; i < types.Length; i++)
					{
						if (types[i] == 9)
						{
							laserMod = typesmod[i];
						}
					}
					lasereffect.position = position;
					lasereffect.position2 = position;
					numbounces = 5;
					// Setting laser color 4 here stops the type 5 branch below, which checks for
					// 4, from replacing it.
					if ((typesb[4] && typesb[5]) || typesb[0])
					{
						lasereffect.graphics.Y += 64;
						lasereffect.lasercolor = 4;
						speedmagnitude /= 1.5f;
						lasereffect.wrap = false;
						radius *= 2;
						if (fulltype.Contains(7) && typesb[0])
						{
							lasereffect.laserwidth *= 4f;
							lasereffect.particlepercent *= 3f;
						}
					}
					if (typesb[0] || (typesb[1] && typesb[4]))
					{
						lasereffect.particlepercent *= 3f;
					}
					if (typesb[0] && typesb[1])
					{
						lasereffect.lasercolor = rand.Next(2, 5);
					}
					if (typesb[2])
					{
						if (typesb[4])
						{
							lasereffect.lasercolor = 3;
						}
						else if (typesb[1])
						{
							lasereffect.customlasercolor = true;
							lasereffect.colortarget = Color.White;
						}
						else
						{
							lasereffect.lasercolor = 2;
						}
						lasereffect.laserwidth *= 2f;
					}
					else if (typesb[5] && lasereffect.lasercolor != 4)
					{
						lasereffect.lasercolor = 5;
					}
					else if (!typesb[9] || laserMod != 2 || (typesb[0] && typesb[1]))
					{
						if (typesb[4] && (!typesb[5] || !typesb[9]))
						{
							lasereffect.lasercolor = 3;
						}
						else if (typesb[8])
						{
							lasereffect.lasercolor = 1;
						}
					}
					else
					{
						lasereffect.lasercolor = 5;
					}
					if (typesb[4] && !typesb[5])
					{
						lasereffect.squareparticles = true;
					}
				}
				// This runs before acceptangle is applied. The 20° tilt toward the player's
				// direction therefore only survives for shots that do not accept an angle, and
				// only when the unit vector's Y is above -0.7.
				if (typesb[2])
				{
					explosionradius = 80;
					if (typesb[1] || typesb[6])
					{
						explosionradius = brickheight;
					}
					if (!typesb[0] && !typesb[1] && !typesb[9] && !typesb[4] && !typesb[8])
					{
						acceleration.Y = 0.15f;
						if (AngleToVector(angle).Y > -0.7f)
						{
							angle -= MathHelper.ToRadians(player.direction * 20);
						}
						angle = angle;
					}
					lightningcolor = new Color(0, byte.MaxValue, byte.MaxValue);
					numbounces = 2;
					if (typesb[0] && typesb[8])
					{
						// speed is reassigned from speedmagnitude at the end, so the tripled
						// magnitude is what sets the final speed.
						speed *= 3f;
						speedmagnitude *= 3f;
					}
					if (typesb[4])
					{
						radius *= 2;
					}
				}
				if (typesb[3])
				{
					numbounces = 2;
				}
				// Replaces any earlier tilt. The type 1 and type 5 jitter below is still added on
				// top.
				if (acceptangle)
				{
					angle = shootangle;
					angle = shootangle;
				}
				if (typesb[1])
				{
					bluractive = true;
					graphic2 = new Rectangle(64, 32, 32, 32);
					if (typesb[8])
					{
						// Angle jitter in steps of 0.1 radians, from -0.5 to 0.5.
						angle += rand.Next(-5, 6) / 10f;
						if (Cheats.Active(Cheat.Fruit))
						{
							color = Color.White;
						}
						else if (rand.Next(0, 3) == 0)
						{
							color = new Color(byte.MaxValue, 100, byte.MaxValue);
						}
						else if (rand.Next(0, 2) == 0)
						{
							color = new Color(100, byte.MaxValue, 100);
						}
						else
						{
							color = new Color(byte.MaxValue, byte.MaxValue, 100);
						}
					}
					if (typesb[9])
					{
						// Up to ±2/15 radians of angle jitter and ±2.0 of speed.
						angle += rand.Next(-2, 3) / 15f;
						speedmagnitude += rand.Next(-20, 21) / 10f;
						lasereffect.particlepercent /= 2f;
					}
					lightningcolor = new Color(byte.MaxValue, byte.MaxValue, 200);
				}
				if (typesb[5])
				{
					if (!typesb[4] && !typesb[0])
					{
						angle += MathHelper.ToRadians(rand.Next(-10, 11));
						angle = angle;
					}
					if (typesb[9])
					{
						lasereffect.particlepercent /= 5f;
					}
					else if (!typesb[4])
					{
						// Takes lightningcolor as it stands at this point. The type 8 and type 4
						// color changes made below do not reach this effect.
						lightningeffect = new ParticleSp(ParticleSpType.Lightning);
						lightningeffect.position = position2;
						lightningeffect.position2 = position2;
						lightningeffect.colortarget = lightningcolor;
						lightningtimer = rand.Next(10, 25);
					}
					lightningbased = true;
				}
				// Deceleration depends on the full original type list, not just this shot's types.
				if (fulltype.Contains(7) && !fulltype.Contains(3) && !fulltype.Contains(6))
				{
					doesDecel = true;
					acceltimer = 0.5f;
				}
				if (typesb[8])
				{
					// Gives a type 8 shot an arc: gravity of 0.25 in air and -0.2 under water.
					// This is skipped with types 0 or 9, or when the shot decelerates.
					if (!typesb[0] && !typesb[9] && !doesDecel)
					{
						acceleration.Y = 0.25f;
						accelunderwateroverride = true;
						accelunderwater.Y = -0.2f;
						if (!typesb[6])
						{
							speed *= 1.5f;
							speedmagnitude *= 1.5f;
						}
					}
					lightningcolor = new Color(byte.MaxValue, 0, 0);
					if (!typesb[9])
					{
						bounceonwater = true;
					}
				}
				if (typesb[4])
				{
					lightningcolor = new Color(200, 200, 0);
				}
				if (typesb[7] && typesb[2] && typesb[4])
				{
					speedmagnitude *= 1.5f;
				}
				// Final speed from angle and magnitude. A magnitude of 10 at angle 0 gives (10,
				// 0).
				speed = new Vector2((float)(Math.Cos(angle) * speedmagnitude), (float)(Math.Sin(angle) * speedmagnitude));
				// Adds the player's motion unless type 7, type 6 or original type 3 is present.
				if (!typesb[7] && !typesb[6] && !originalshottypes.Contains(3))
				{
					SetSpeedRelativeToPlayer(player);
				}
				// Only shots fired directly, not split children given an angle, get this vertical
				// kick of 2. It points downward under water and upward in air.
				if (typesb[8] && !acceptangle && !typesb[0] && !typesb[9])
				{
					if (IsUnderWater(position))
					{
						speed.Y += 2f;
					}
					else
					{
						speed.Y -= 2f;
					}
				}
				startingangle = angle;
				if (typesb[8])
				{
					timer /= 2;
				}
				AddShotEffects(typesb);
				// Types 9 and 2 without original type 7 emit ten bubbles. Each one moves along the
				// shot's direction at 2, plus a random offset of up to 2.
				if (typesb[9] && typesb[2] && !fulltype.Contains(7))
				{
					for (int i = 0; i < 10; i++)
					{
						CavitationBeam.Bubble(position, Vector2.Normalize(speed) * 2f + AngleToVector(RandAngle()) * RandUnit() * 2f, 0.7f, false);
					}
				}
			}

			/// <summary>
			/// Left empty, so calling Init after construction neither redoes nor resets the
			/// constructor's setup.
			/// </summary>
			public override void Init()
			{
			}
		}
	}
}
