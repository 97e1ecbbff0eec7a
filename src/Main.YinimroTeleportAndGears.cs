/*
 * Runs the Yinimro enemy's teleport and the two gear projectiles it fires. Teleport searches at
 * random for a destination, or uses a heading-based jump from NewTeleportPos when the enemy is
 * controlled, and only records the move in oldposition, teleportmove and teleporting. YinimroGear
 * and YinimroHomingGear share one per-frame pattern. Update moves the gear, tests hits, and
 * appends a Vector4 trail point (X, Y, rotation, alpha) that then fades and jitters. DrawSpecial
 * draws the trail first and the gear body second, each in its own SpriteBatch pass. Setting
 * deleting stops movement and hits, and delete is set only after every trail point has faded away.
 */
using System;
using System.Linq;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class Yinimro : Enemy
		{
			/// <summary>
			/// Plays a sound chosen by enemytype and version. With createshadow it leaves a
			/// particle and, for enemytype 1 when HixantExists is false, spawns a type-2 Yinimro.
			/// It then picks a destination, resets the dash and timer state, and stores the offset
			/// in teleportmove without moving position.
			/// </summary>
			public void Teleport(bool createshadow, bool nodistancelimit)
			{
				if (enemytype == 0)
				{
					sound = Sound.Play("bell", 0.8f, 0f);
				}
				else if (version == 3 && createshadow)
				{
					Sound.Play("shot4", 1f, 0f, true, position);
					InvertExplosion(0.5f, 10);
				}
				else
				{
					sound = Sound.Play("bell", 0.8f, -0.32f);
				}
				if (createshadow)
				{
					new Particle(position, Microsoft.Xna.Framework.Vector2.Zero, 3, 0f, 10f, new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)0, (byte)200), Microsoft.Xna.Framework.Graphics.Color.Black, 0f, brickheight, 7);
				}
				if (createshadow && enemytype == 1 && !HixantExists())
				{
					// The spawned instance gets this one's version, hitpoints, israndomsuper and
					// replacedshots as they stand at the moment of teleport.
					var shadow = new Yinimro(2, 0, position, false);
					shadow.version = version;
					shadow.hitpoints = hitpoints;
					shadow.israndomsuper = israndomsuper;
					shadow.replacedshots = replacedshots;
				}
				var newposition = player.positioncenter();
				bool offscreen = false;
				if (!player.alive)
				{
					newposition.Y = -1000f;
				}
				// The limits are squared so they can be compared directly with DistanceSq.
				// Enemytype 1 stays between 120 and 300 units of its current spot, and other types
				// between 150 and 1000.
				int distmin = 150 * 150;
				int distmax = 1000 * 1000;
				if (enemytype == 1)
				{
					distmin = 120 * 120;
					distmax = 300 * 300;
				}
				// Only the upper bound is lifted; the type's minimum distance still applies.
				if (nodistancelimit)
				{
					distmax = 1000 * 1000;
				}
				// Because offscreen starts false, the body always runs at least once. After that
				// it rerolls while the candidate is within 150 of the player, too near or too far
				// from the current position, or TerrainCheckCamera is true. After 1000 tries the
				// last candidate is kept whatever it is.
				for (int tries = 0; ((DistanceSq(newposition, player.positioncenter()) < 150f * 150f || DistanceSq(newposition, position) < distmin || DistanceSq(newposition, position) > distmax || TerrainCheckCamera(newposition) || !offscreen) && tries < 1000); offscreen = true, tries++)
				{
					if (limitedrange)
					{
						// X is drawn from camera up to camera + playwidth - 1, since rand.Next
						// excludes its upper bound. The inner loop rerolls until the point lies
						// within range of rangecenter shifted by camera, except when controlled,
						// where the first pick is kept.
						newposition = new Microsoft.Xna.Framework.Vector2((float)(rand.Next(0, playwidth) + camera), rand.Next(0, playheight));
						while (DistanceSq(newposition, rangecenter + new Microsoft.Xna.Framework.Vector2((float)camera, 0)) > range * range && !IsControlled())
						{
							newposition = new Microsoft.Xna.Framework.Vector2((float)(rand.Next(0, playwidth) + camera), rand.Next(0, playheight));
						}
					}
					else
					{
						// The candidate is drawn from a zoom-scaled screen area. X runs from 0 up
						// to screenwidth/camerazoom, and Y is offset by cameray.
						newposition = new Microsoft.Xna.Framework.Vector2((float)rand.Next(0, (int)(screenwidth / camerazoom)), rand.Next(0, (int)(screenheight / camerazoom)) + cameray);
					}
				}
				// The dash counter drops on every teleport. Once it reaches zero or below, the
				// pause before the next teleport is reloaded: 120–239 frames for enemytype 0,
				// 120–179 otherwise.
				numdashes--;
				if (numdashes <= 0)
				{
					if (enemytype == 0)
					{
						framesuntilteleport = rand.Next(120, 240);
					}
					else
					{
						framesuntilteleport = rand.Next(120, 180);
					}
				}
				teleporttimer = 1f;
				oldposition = position;
				// The random search result is discarded here. The destination becomes a jump along
				// the current heading, clamped to the play width in Mission mode and to the play
				// height unless the level loops vertically.
				if (createshadow && IsControlled())
				{
					newposition = position + NewTeleportPos();
					if (gamemode == GameMode.Mission)
					{
						newposition.X = Microsoft.Xna.Framework.MathHelper.Clamp(newposition.X, 0f, playwidth);
					}
					if (!loopvertically)
					{
						newposition.Y = Microsoft.Xna.Framework.MathHelper.Clamp(newposition.Y, 0f, playheight);
					}
				}
				teleportmove = newposition - position;
				accel = 0f;
				// Uncontrolled enemies get a new random heading. For enemytype 1 version 3 on a
				// shadow teleport, speedraw is then zeroed, overriding that heading, and noaura is
				// set.
				if (!IsControlled())
				{
					RandomDirection();
					if (enemytype == 1 && version == 3)
					{
						if (createshadow)
						{
							speedraw = new Microsoft.Xna.Framework.Vector2(0f, 0f);
							noaura = true;
						}
					}
				}
				teleporting = true;
			}
			/// <summary>
			/// Picks a whole-degree angle from 0 to 359, converts it to radians and stores
			/// AngleToVector of it as the heading.
			/// </summary>
			public void RandomDirection()
			{
				float angle = Microsoft.Xna.Framework.MathHelper.ToRadians(rand.Next(0, 360));
				speedraw = AngleToVector(angle);
			}
			public Microsoft.Xna.Framework.Vector2 NewTeleportPos()
			{
				// jumpscale runs from 1 at stoptimer 0 down to 0 at stoptimer 120, so the jump shrinks
				// from 400 to 100. For example, stoptimer 60 gives 250. Past 120, jumpscale goes negative
				// and Lerp falls below 100.
				float jumpscale = 1f - (float)stoptimer / 120f;
				// Only the heading of speedraw is used. Its angle is taken and turned back into a
				// vector, so the length of speedraw never changes the jump distance.
				return AngleToVector(AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speedraw)) * Microsoft.Xna.Framework.MathHelper.Lerp(100f, 400f, jumpscale);
			}
			/// <summary>
			/// Enemytype 0 returns two attack names, and every other type returns three.
			/// </summary>
			public override string[] GetAttackNames()
			{
				if (enemytype == 0)
				{
					return new[]{ "0Eternity Gear", "Inertia Break" };
				}
				else
				{
					return new[]{ "Infinity Paradox", "0Malefic Sprocket", "Inertia Break" };
				}
			}
			/// <summary>
			/// Only the fourth slot of the three animation tables is non-looping, and it is also
			/// the one slot with a 12-frame maximum instead of 24.
			/// </summary>
			private static int[] animorder = new int[5]
			{
			0,
			1,
			2,
			4,
			3
			};
			private static bool[] loopanim = new bool[5]
			{
			true,
			true,
			true,
			false,
			true
			};
			private static int[] animframemax = new int[5]
			{
			24,
			24,
			24,
			12,
			24
			};
			private static int[] animorderp = new int[3]
			{
			0,
			1,
			2
			};
			private static bool[] loopanimp = new bool[3]
			{
			true,
			false,
			true
			};
			private static int[] animframemaxp = new int[3]
			{
			24,
			24,
			24
			};
			/// <summary>
			/// The gear offset, size and rotation tables each hold three entries, matched by index.
			/// </summary>
			private static int[] gearposx = new int[3]
			{
			-20,
			14,
			12
			};
			private static int[] gearposy = new int[3]
			{
			0,
			-14,
			17
			};
			private static float[] gearsize = new float[]
			{
			0.6f,
			0.8f,
			0.5f
			};
			private static float[] gearrotation = new float[]
			{
			-0.1f,
			0.2f,
			-0.2f
			};
		}
		/// <summary>
		/// A straight-moving gear shot. PlayerInit sets it up for the player, and the five-argument
		/// constructor sets it up for an enemy owner; Update drives both kinds every frame.
		/// </summary>
		public class YinimroGear : EnemyShot
		{
			/// <summary>
			/// Once true, Update skips movement and hit tests and only ages the trail. Delete
			/// follows on a later frame, after the trail list is empty.
			/// </summary>
			public bool deleting;
			private int timer;
			private int shottype;
			private float accel;
			private float accel2;
			private float size = 1f;
			/// <summary>
			/// Sets the direction only. Each frame the gear moves by speedraw * accel.
			/// </summary>
			private Microsoft.Xna.Framework.Vector2 speedraw;
			private Microsoft.Xna.Framework.Rectangle graphic;
			private Microsoft.Xna.Framework.Rectangle graphic2;
			private float rotation;
			private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector4> trails;
			private float alpha;
			private float alphaadd;
			private float color;
			/// <summary>
			/// Holds subtype % 2 and picks which tint the body's second layer uses in DrawSpecial.
			/// </summary>
			private int type;
			public YinimroGear()
			{
			}
			/// <summary>
			/// Subtype 1 is replaced by two gears angled 0.3 rad to either side, and this instance
			/// is marked for deletion. The four-argument overload never splits, so calling it with
			/// subtype 1 does not recurse. Each half ends with size 1/1.5 ≈ 0.67 and reflectdamage
			/// 17 / 2 = 8 by integer division.
			/// </summary>
			public override void PlayerInit(Microsoft.Xna.Framework.Vector2 newposition, float newangle, int subtype)
			{
				if (subtype == 1)
				{
					for (int splitside = -1; splitside <= 1; splitside += 2)
					{
						var gear = new YinimroGear();
						// Only the gear with splitside == 1 plays a sound, so the split gives one sound
						// and not two.
						gear.PlayerInit(newposition, newangle + 0.3f * splitside, subtype, splitside == 1);
						gear.isPlayerControlled = true;
						gear.size /= 1.5f;
						gear.reflectdamage /= 2;
					}
					delete = true;
				}
				else
				{
					PlayerInit(newposition, newangle, subtype, true);
				}
			}
			/// <summary>
			/// Subtype 2 is the large gear: size 2.5, pushed 50 units ahead along newangle, with a
			/// distortion particle. It is done before Init and before position is assigned, so the
			/// offset position is the one stored.
			/// </summary>
			public void PlayerInit(Microsoft.Xna.Framework.Vector2 newposition, float newangle, int subtype, bool sound)
			{
				if (subtype == 2)
				{
					size = 2.5f;
					newposition += AngleToVector(newangle) * 50f;
					new Particle(newposition, Microsoft.Xna.Framework.Vector2.Zero, 0, 0f, 7f, GetDistortionColor(-Microsoft.Xna.Framework.MathHelper.PiOver2, 1f), Microsoft.Xna.Framework.Graphics.Color.Black, 0f, 20, 7);
				}
				Init();
				wraparound = false;
				unbreakable = true;
				speedraw = AngleToVector(newangle);
				position = newposition;
				shottype = 0;
				timer = 0;
				// Subtypes 0 and 2 use sprite row 256, and subtype 1 uses row 384.
				graphic = new Microsoft.Xna.Framework.Rectangle(0, 256 + subtype % 2 * 128, 128, 128);
				graphic2 = new Microsoft.Xna.Framework.Rectangle(128, 256 + subtype % 2 * 128, 128, 128);
				type = subtype % 2;
				reflectdamage = 17;
				if (subtype == 2)
				{
					reflectdamage = 28;
				}
				trails = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector4>();
				// At 1/15 per frame, alpha reaches 1 after about 15 frames.
				alphaadd = 0.06666667f;
				// Simulates 20 frames of acceleration up front. This leaves accel2 at 0.06 and
				// accel at 0.003 × (1+…+20) = 0.63, so a player gear moves from its first frame.
				for (int prerunframe = 0; prerunframe < 20; prerunframe++)
				{
					accel2 += 0.003f;
					accel += accel2;
				}
				timeslowimmune = true;
				if (sound)
				{
					Sound.Play("gear", 0.35f, 0.3f, true, position, false, true);
					if (subtype == 2)
					{
						Sound.Play("gear", 0.35f, -0.7f, true, position, false, true);
					}
				}
			}
			/// <summary>
			/// Enemy gears skip the pre-run, so accel starts at 0. It only grows once alpha reaches
			/// 1 after about 30 frames, which means the gear sits still while it fades in. Reflect
			/// damage scales with size: Size 1.5 gives 30.
			/// </summary>
			public YinimroGear(int type, Microsoft.Xna.Framework.Vector2 spawnposition, Microsoft.Xna.Framework.Vector2 spawnspeed, float Size, Enemy Owner)
			{
				owner = Owner;
				Init();
				reflectdamage = (int)(20f * Size);
				wraparound = true;
				speedraw = spawnspeed;
				position = spawnposition;
				shottype = type;
				timer = 0;
				graphic = new Microsoft.Xna.Framework.Rectangle(0, 256, 128, 128);
				graphic2 = new Microsoft.Xna.Framework.Rectangle(128, 256, 128, 128);
				trails = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector4>();
				alphaadd = 0.033333335f;
				size = Size;
				timeslowimmune = true;
			}
			public override void Init()
			{
				collisionradius = 0;
				radius = 40;
				base.Init();
			}
			/// <summary>
			/// Enemy gears wrap around only during their first 90 frames. For a version-3 owner,
			/// the check further down overrides this with a 110-frame limit because it runs later
			/// in the frame.
			/// </summary>
			public override void Update()
			{
				if (!isPlayerControlled)
				{
					wraparound = (timer < 90);
				}
				else
				{
					wraparound = false;
					unbreakable = true;
				}
				if (!deleting)
				{
					bool gothit = false;
					if (!isPlayerControlled)
					{
						if (!player.projectileimmune)
						{
							collisioninfo.Add("shadow:1");
							// The hit radius is 30 × size. The second value is 10 at size 1 and
							// grows by 10 per extra unit of size up to a cap of 20, so size 2.5
							// also gives 20. A return value of 2 counts as a hit.
							gothit |= (CollisionRadiusPlayer(position, (int)(30f * size), (int)Math.Min(10f + (size - 1f) * 10f, 20f), false, 2, owner) == 2);
						}
					}
					else
					{
						if (owner == null)
						{
							float heading = AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speedraw);
							// Turning is scaled by alpha. A fading-in gear barely homes at first
							// and only reaches full turn rate once alpha is 1.
							speedraw = RotateVectorAroundPoint(speedraw, Microsoft.Xna.Framework.Vector2.Zero, alpha * PlayerShot.HomingAngle(position, heading, 0.5f, 150f, shotid) / 35f);
						}
						gothit |= (CollisionRadiusEnemy(position, (int)(40f * size), reflectdamage, shotid, shottypes, true, 5f, AngleToVector(AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speedraw))) == DamageRet.HitFull);
					}
					if (gothit)
					{
						// Larger gears freeze the game for 3 frames on a hit. The 0.67-size split
						// gears freeze it for 1 frame.
						if (size > 0.7f)
						{
							FreezeForFrames(3);
						}
						else
						{
							FreezeForFrames(1);
						}
						Sound.Play("gear", 0.8f, 1f, true, position, false, true);
					}
					if (owner != null && owner.version == 3)
					{
						if (timer > 110)
						{
							wraparound = false;
						}
						else
						{
							wraparound = true;
						}
					}
					// Position is advanced before accel grows, so the new acceleration takes
					// effect next frame. Accel is capped at 8, while accel2 keeps rising.
					position += speedraw * accel;
					if (alpha == 1f)
					{
						accel2 += 0.003f;
						accel += accel2;
					}
					accel = Microsoft.Xna.Framework.MathHelper.Clamp(accel, 0f, 8f);
					timer++;
					// Off-level removal waits 120 frames and uses a margin of 40 × size, so large
					// gears must leave fully before they fade out.
					if (!OnLevel(position, (int)(40f * size)) && timer > 120)
					{
						deleting = true;
					}
					// With vertical looping, the gear is removed once accel2 passes 0.36 and it is
					// more than 100 units above or below the view. That takes 120 accelerating
					// frames for an enemy gear, or 100 for a player gear, which starts at 0.06.
					if (loopvertically && accel2 > 0.36f && (position.Y < cameray - 100 || position.Y > cameray + (float)screenheight / camerazoom + 100f))
					{
						deleting = true;
					}
					rotation += 0.05f;
					alpha += alphaadd;
					if (alpha > 1f)
					{
						alpha = 1f;
					}
					trails.Add(new Microsoft.Xna.Framework.Vector4(position.X, position.Y, rotation, alpha));
					// Maps accel2 to a tint in the range 0..1. It stays at 0.5 while accel2 is
					// still 0.
					color = (float)Math.Sin((double)(accel2 * 150f)) * 0.5f + 0.5f;
					// Gears larger than size 2 probe a 5-radius circle at a random point on the
					// rim, at radius 25 × size - 5 (57.5 at size 2.5). If that probe reports more
					// than 10, they carve a full 25 × size circle with shake, sound and seven fire
					// particles. Owners of version 3 or above skip this.
					if (size > 2f)
					{
						if (owner == null || owner.version < 3)
						{
							int destroyedterrain = DestroyTerrainCircle(position + AngleToVector(RandAngle()) * (25f * size - 5f), 5, 0f, 0);
							if (destroyedterrain > 10)
							{
								DestroyTerrainCircle(position, (int)(25f * size), 5f, 1);
								ShakeScreen(5, 3f);
								Sound.Play("explode2", 0.3f, RandUnit() * 0.5f);
								for (int j = 0; j < 7; j++)
								{
									var particleSp = new ParticleSp(ParticleSpType.Fire);
									particleSp.position = position + RotateVectorAroundPoint(AngleToVector(AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speedraw)), Microsoft.Xna.Framework.Vector2.Zero, RandUnit()) * 50f * size;
									particleSp.speed = speedraw * -10f;
									particleSp.scale = Microsoft.Xna.Framework.Vector2.One;
									particleSp.scaleadd = Microsoft.Xna.Framework.Vector2.One / -20f;
									particleSp.deletetime = 1;
								}
							}
						}
					}
				}
				else if (trails.Count == 0)
				{
					delete = true;
				}
				// Trails stop ageing only for a live player gear while the Laserbeam cheat is
				// active. Points lose 1/rand.Next(10, brickheight) alpha each frame, jitter by up
				// to ±4, and scroll with cameramove. The loop runs backwards so RemoveAt does not
				// skip entries.
				if (deleting || !isPlayerControlled || !Cheats.Active(Cheat.Laserbeam))
				{
					var trailpoint = default(Microsoft.Xna.Framework.Vector4);
					for (int i = trails.Count() - 1; i >= 0; i--)
					{
						trailpoint = trails[i];
						trailpoint.W -= 1f / rand.Next(10, brickheight);
						trailpoint.X += (float)rand.NextDouble() * 8f - 4f;
						trailpoint.Y += (float)rand.NextDouble() * 8f - 4f;
						trailpoint.X += cameramove;
						if (trailpoint.W <= 0f)
						{
							trails.RemoveAt(i);
						}
						else
						{
							trails[i] = trailpoint;
						}
					}
				}
			}
			/// <summary>
			/// Leaving the screen or hitting a shield starts the fade-out instead of removing the
			/// gear at once.
			/// </summary>
			public override void OnOffScreenDelete()
			{
				deleting = true;
			}
			public override void ShieldCollision()
			{
				deleting = true;
			}
			public override void Delete()
			{
				base.Delete();
			}
			public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture)
			{
			}
			/// <summary>
			/// Uses two batches: trails, then body. Additive blending is used for a version-3 owner
			/// (green, run through enemyEffectH) or a player gear with powerup 7 or 8, unless the
			/// background is Shadow. The Shadow background instead subtracts the trails at 0.2
			/// strength. The blend function is reset to Add between the batches so the body is
			/// unaffected.
			/// </summary>
			public override void DrawSpecial(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix)
			{
				bool mirrored = false;
				var gearcolor = Microsoft.Xna.Framework.Graphics.Color.White;
				if (owner != null && owner.version == 3 && bg.backgroundType != BackgroundType.Shadow)
				{
					mirrored = true;
					gearcolor = new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)0);
					spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
				}
				else
				{
					if (isPlayerControlled)
					{
						if (player.Powerup(7) || player.Powerup(8))
						{
							if (bg.backgroundType != BackgroundType.Shadow)
							{
								spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
							}
							else
							{
								spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
							}
						}
						else
						{
							spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
						}
					}
					else
					{
						spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
					}
				}
				var trailstrength = 1f;
				if (bg.backgroundType == BackgroundType.Shadow)
				{
					device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.ReverseSubtract;
					trailstrength = 0.2f;
				}
				for (int i = 0; i < trails.Count(); i++)
				{
					var trailtint = Microsoft.Xna.Framework.Graphics.Color.White;
					if (isPlayerControlled)
					{
						if (player.Powerup(8) && player.Powerup(7))
						{
							trailtint = Microsoft.Xna.Framework.Graphics.Color.Lerp(Microsoft.Xna.Framework.Graphics.Color.Yellow, Microsoft.Xna.Framework.Graphics.Color.White, (float)Math.Sin(trails[i].W * 25f));
						}
						else if (player.Powerup(8))
						{
							trailtint = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f - trails[i].W, 0f);
						}
						else if (player.Powerup(7))
						{
							trailtint = new Microsoft.Xna.Framework.Graphics.Color(0f, trails[i].W, 1f);
						}
					}
					// Trail alpha is trailstrength × W / 2, so trails are at most half opaque, or
					// 0.1 on the Shadow background.
					DrawBasicLooped(spriteBatch, shottexture, new Microsoft.Xna.Framework.Vector2(trails[i].X, trails[i].Y), graphic, trails[i].Z, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(trailtint, trailstrength * trails[i].W / 2f));
				}
				spriteBatch.End();
				device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
				spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
				if (mirrored || bg.backgroundType == BackgroundType.Shadow)
				{
					enemyEffectH.Begin();
					enemyEffectH.CurrentTechnique.Passes[0].Begin();
				}
				if (!deleting)
				{
					DrawBasicLooped(spriteBatch, shottexture, position, graphic, rotation, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(gearcolor, alpha));
					// With both powerups, this branch runs only while timer % 12 < 6. For the
					// other 6 frames the powerup-7 branch draws instead, so the layer alternates
					// every 6 frames.
					if (isPlayerControlled && player.Powerup(8) && (!player.Powerup(7) || (timer % 12) < 6))
					{
						DrawBasicLooped(spriteBatch, shottexture, position, graphic2, rotation, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(1f, color, color, alpha));
					}
					else if (isPlayerControlled && player.Powerup(7))
					{
						DrawBasic(spriteBatch, shottexture, position, graphic2, rotation, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(color, 1f, 1f, alpha));
					}
					else if (type == 0)
					{
						DrawBasicLooped(spriteBatch, shottexture, position, graphic2, rotation, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(1f, color, 1f, alpha));
					}
					else
					{
						DrawBasicLooped(spriteBatch, shottexture, position, graphic2, rotation, new Microsoft.Xna.Framework.Vector2(0.5f * size), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, color, alpha));
					}
				}
				if (mirrored || bg.backgroundType == BackgroundType.Shadow)
				{
					enemyEffectH.CurrentTechnique.Passes[0].End();
					enemyEffectH.End();
				}
				spriteBatch.End();
			}
			/// <summary>
			/// base.Reflect works on speed, so speedraw is copied in and read back normalized.
			/// After a reflection the heading has length 1.
			/// </summary>
			public override void Reflect(int[] newshottype, Microsoft.Xna.Framework.Vector2 reflectpoint)
			{
				speed = speedraw;
				base.Reflect(newshottype, reflectpoint);
				speedraw = Microsoft.Xna.Framework.Vector2.Normalize(speed);
			}
		}
		/// <summary>
		/// A gear that homes along an angle instead of a velocity vector. Both the constructor and
		/// Update read owner.version, so it needs a non-null owner.
		/// </summary>
		public class YinimroHomingGear : EnemyShot
		{
			public bool deleting;
			private int timer;
			private float shottype;
			private float accel;
			private float accel2;
			private float startingvel = 1f;
			private Microsoft.Xna.Framework.Rectangle graphic;
			private Microsoft.Xna.Framework.Rectangle graphic2;
			private float angle;
			private float rotation;
			private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector4> trails;
			private float alpha;
			private float alphaadd;
			private float color;
			private float scale;
			private int homingtime = 90;
			public YinimroHomingGear()
			{
			}
			public YinimroHomingGear(float type, Microsoft.Xna.Framework.Vector2 position1, Microsoft.Xna.Framework.Vector2 position2, float size, Enemy Owner)
			{
				owner = Owner;
				Init();
				wraparound = true;
				// The start heading points from (0, -5) toward the offset position2, and the gear
				// spawns at position1 + position2.
				angle = AngleTo(new Microsoft.Xna.Framework.Vector2(0f, -5f), position2);
				position = position1 + position2;
				shottype = type;
				timer = 0;
				graphic = new Microsoft.Xna.Framework.Rectangle(0, 384, 128, 128);
				graphic2 = new Microsoft.Xna.Framework.Rectangle(128, 384, 128, 128);
				trails = new System.Collections.Generic.List<Microsoft.Xna.Framework.Vector4>();
				// At 0.025 per frame, the fade-in takes 40 frames. Version-3 owners double the
				// homing time to 180 frames.
				alphaadd = 0.025f;
				scale = size;
				accel = 0.5f;
				timeslowimmune = true;
				if (owner.version == 3)
				{
					homingtime *= 2;
				}
			}
			public override void Init()
			{
				reflectdamage = 20;
				collisionradius = 0;
				base.Init();
			}
			public override void Update()
			{
				if (!isPlayerControlled)
				{
					wraparound = (timer < 90);
				}
				else
				{
					wraparound = false;
					unbreakable = true;
				}
				bool dstop = false;
				if (!deleting)
				{
					bool gothit = false;
					if (!isPlayerControlled)
					{
						// Enemy gears of non-version-3 owners can only hit the player once
						// startingvel has decayed to 0. That takes 20 frames at 0.05 per frame.
						if (!player.projectileimmune && (startingvel == 0f || owner.version == 3))
						{
							gothit |= (CollisionRadiusPlayer(position, (int)(20f * scale), 15f, false, owner) == 2);
						}
					}
					else
					{
						gothit |= (CollisionRadiusEnemy(position, (int)(20f * scale), reflectdamage, shotid, shottypes, false, 1f, Microsoft.Xna.Framework.Vector2.Zero) == DamageRet.HitFull);
					}
					if (gothit)
					{
						FreezeForFrames(3);
						Sound.Play("gear", 0.8f, 1f, true, position, false, true);
					}
					if (homingtime > 0 && (owner is Yinimro || startingvel < 0.2f || owner.version == 3))
					{
						if (!isPlayerControlled)
						{
							// Turns 1/40 of the wrapped angle gap toward the nearest player each
							// frame, so the angle closes in gradually without overshooting.
							angle += Microsoft.Xna.Framework.MathHelper.WrapAngle(AngleTo(position, GetNearestPlayer(position)) - angle) / 40f;
						}
						else
						{
							angle += PlayerShot.HomingAngle(position, angle, 0.5f, 150f, shotid) / 30f;
						}
						homingtime--;
					}
					// Speed is accel plus a decaying burst. For version 3 with shottype 0, it
					// starts at 0.5 + 1 × 1.5 = 2.0; for other versions it starts at 0.5 + 2.5 =
					// 3.0.
					if (owner.version == 3)
					{
						position += AngleToVector(angle) * (accel + startingvel * 1.5f * (shottype + 1f));
					}
					else if (owner.version == 0 || timer < 90 || timer > 150)
					{
						position += AngleToVector(angle) * (accel + startingvel * 2.5f);
					}
					else
					{
						if (owner.version == 2)
						{
							homingtime = 30;
						}
						dstop = true;
					}
					accel2 += 0.001f;
					accel += accel2;
					if (owner.version == 3)
					{
						// The burst decays at 50/90/100 ≈ 0.0056 per frame, so it lasts 180
						// frames. Scale eases 1/60 of the way toward 2.5 each frame, and
						// wraparound switches off once scale passes 2.1, overriding the timer rule
						// above.
						startingvel -= 50f / 90 / 100;
						scale += (2.5f - scale) / 60;
						if (scale > 2.1f)
						{
							wraparound = false;
						}
						else
						{
							wraparound = true;
						}
						accel = Microsoft.Xna.Framework.MathHelper.Clamp(accel, 0f, 5f);
					}
					else
					{
						startingvel -= 0.05f;
						accel = Microsoft.Xna.Framework.MathHelper.Clamp(accel, 0f, 8f);
					}
					if (startingvel < 0f)
					{
						startingvel = 0f;
					}
					timer++;
					if (owner.version < 3)
					{
						if (!OnLevel(position, 40) && timer > 120)
						{
							deleting = true;
						}
					}
					// Version 3 removes the gear only when it is fully off the level with no
					// margin, is no longer wrapping, and is past frame 120.
					if (owner.version == 3)
					{
						if (!OnLevel(position, 0) && !wraparound && timer > 120)
						{
							deleting = true;
						}
					}
					if (!dstop)
					{
						rotation += 0.05f;
					}
					alpha += alphaadd;
					if (alpha > 1f)
					{
						alpha = 1f;
					}
					trails.Add(new Microsoft.Xna.Framework.Vector4(position.X, position.Y, rotation, alpha));
					color = (float)Math.Sin((double)(accel2 * 150f * 3f)) * 0.5f + 0.5f;
				}
				else if (trails.Count == 0)
				{
					delete = true;
				}
				if (deleting || !isPlayerControlled || !Cheats.Active(Cheat.Laserbeam))
				{
					var trailpoint = default(Microsoft.Xna.Framework.Vector4);
					for (int i = trails.Count() - 1; i >= 0; i--)
					{
						trailpoint = trails[i];
						// While paused, trail points neither fade nor jitter, but they still
						// scroll with the camera.
						if (!dstop)
						{
							trailpoint.W -= 1f / rand.Next(10, brickheight);
							trailpoint.X += (float)rand.NextDouble() * 8f - 4f;
							trailpoint.Y += (float)rand.NextDouble() * 8f - 4f;
						}
						trailpoint.X += cameramove;
						if (trailpoint.W <= 0f)
						{
							trails.RemoveAt(i);
						}
						else
						{
							trails[i] = trailpoint;
						}
					}
				}
			}
			public override void ShieldCollision()
			{
				deleting = true;
			}
			public override void OnOffScreenDelete()
			{
				deleting = true;
			}
			public override void Delete()
			{
				base.Delete();
			}
			public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture)
			{
			}
			/// <summary>
			/// Trails are drawn at scale/3 and the body at scale/2. For a version-3 owner or a
			/// Shadow background, the batch is restarted with alpha blending and the body runs
			/// through enemyEffectS. Otherwise trails and body share one batch.
			/// </summary>
			public override void DrawSpecial(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix)
			{
				bool mirrored = (owner != null && owner.version == 3);
				if (mirrored || bg.backgroundType == BackgroundType.Shadow)
				{
					spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
				}
				else
				{
					spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
				}
				var trailstrength = 1f;
				if (bg.backgroundType == BackgroundType.Shadow)
				{
					device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.ReverseSubtract;
					trailstrength = 0.4f;
				}
				for (int i = 0; i < trails.Count(); i++)
				{
					DrawBasic(spriteBatch, shottexture, new Microsoft.Xna.Framework.Vector2(trails[i].X, trails[i].Y), graphic, trails[i].Z, new Microsoft.Xna.Framework.Vector2(scale / 3f), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, trailstrength * trails[i].W / 2f));
				}
				if (mirrored || bg.backgroundType == BackgroundType.Shadow)
				{
					spriteBatch.End();
					device.RenderState.BlendFunction = Microsoft.Xna.Framework.Graphics.BlendFunction.Add;
					spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
					enemyEffectS.Begin();
					enemyEffectS.CurrentTechnique.Passes[0].Begin();
				}
				if (!deleting)
				{
					// The body is always drawn fully opaque. Alpha only affects the trail points.
					DrawBasic(spriteBatch, shottexture, position, graphic, rotation, new Microsoft.Xna.Framework.Vector2(scale / 2f), new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, 1f));
					var col = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, color);
					// Version 0 varies the blue channel and later versions vary green and blue. A
					// version-3 owner overrides this with zero alpha.
					if (owner.version >= 1)
					{
						col = new Microsoft.Xna.Framework.Graphics.Color(1f, color, color);
					}
					if (mirrored)
					{
						col = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, 0f);
					}
					DrawBasic(spriteBatch, shottexture, position, graphic2, rotation, new Microsoft.Xna.Framework.Vector2(scale / 2f), col);
				}
				if (mirrored || bg.backgroundType == BackgroundType.Shadow)
				{
					enemyEffectS.CurrentTechnique.Passes[0].End();
					enemyEffectS.End();
				}
				spriteBatch.End();
			}
			/// <summary>
			/// Reflection converts the angle to speed for base.Reflect and reads the new heading
			/// back. It then restarts the timer, halves accel and accel2 (accel 8 becomes 4), and
			/// restores 90 homing frames.
			/// </summary>
			public override void Reflect(int[] newshottype, Microsoft.Xna.Framework.Vector2 reflectpoint)
			{
				speed = AngleToVector(angle);
				base.Reflect(newshottype, reflectpoint);
				angle = AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speed);
				timer = 0;
				accel /= 2;
				accel2 /= 2;
				homingtime = 90;
			}
		}
		public partial class Hoagall : Enemy
		{
			private Microsoft.Xna.Framework.Rectangle graphic;
			private Microsoft.Xna.Framework.Rectangle smokegraphic;
			private float graphictimer;
			private int numspawns;
			private float suckpercent;
			private float randoffset;
			private int numsucked;
			private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> collisionpoints;
			private System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2> collisionangles;
			private Microsoft.Xna.Framework.Vector2 collisions;
			private float floodpercent;
		}
	}
}
