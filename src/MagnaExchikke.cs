/*
 * Runs a boss enemy whose Update is a timer-driven state machine. The states are stunned,
 * charging, dashing, picking a new travel leg, and drifting, checked in that priority order, and
 * the active one sets both the next state and the movement speed. Movement is applied in three
 * substeps against a 40-point ring hitbox, so terrain contact can bounce the boss, or end a dash
 * in a crash and stun. Each frame also cycles fire, water and air aura particles that follow the
 * boss, ages smoke puffs, calls Spawn once timesincespawn passes the interval, and releases
 * tracked helpers from invincibility. DeSpawning releases every tracked helper at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class MagnaExchikke : Enemy
		{
			/// <summary>
			/// Counts travel legs until the next charge. Each leg subtracts 1, so from 3 the fourth
			/// leg drives it below zero and starts a charge. Hits also lower it.
			/// </summary>
			private float attackcounter = 3f;
			private Vector2 offset = Vector2.Zero;
			private List<Enemy> spawnedenemies = new List<Enemy>();
			/// <summary>
			/// smokepos and smokespeed are parallel lists that share indices. Each Vector4 holds
			/// velocity in X and Y, age in Z and a growing value in W.
			/// </summary>
			private List<Vector2> smokepos = new List<Vector2>();
			private List<Vector4> smokespeed = new List<Vector4>();
			public float traveltime;
			private float traveldirection;
			public Vector2 speedraw;
			private int element;
			/// <summary>
			/// spawntypes and spawnsubtypes both have four entries and line up by position; the H
			/// pair both have thirteen.
			/// </summary>
			private int[] spawntypes = new int[4]
			{
				0,
				1,
				1,
				2
			};
			private int[] spawnsubtypes = new int[4]
			{
				0,
				0,
				1,
				0
			};
			private int[] spawntypesH = new int[13]
			{
				3,
				1,
				1,
				3,
				1,
				2,
				0,
				3,
				1,
				1,
				3,
				1,
				2
			};
			private int[] spawnsubtypesH = new int[13]
			{
				0,
				0,
				1,
				0,
				2,
				0,
				0,
				0,
				0,
				1,
				0,
				2,
				0
			};
			private float dashpercent;
			private float chargepercent;
			private float stunpercent;
			private int timesincespawn;
			private Vector2 graphic;
			public Vector2 graphictarget;
			private List<Vector2> hitbox;
			public float hittimer;
			public float hitpercent;
			public float hitpercentadd;
			public Vector2 hitfromunit;
			private int sparktimer;
			private List<Particle> auraparticles;
			private Texture2D[] tex;
			public bool drophealth;
			private int plasmadrop;
			private int lastspawned;

			public MagnaExchikke(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				tex = new Texture2D[2];
				tex[0] = Content.Load<Texture2D>("bosses/magna");
				// Sets hitpoints, hitbox and flags, then calls Init before registering in enemies.
				// Any upgraded version is raised to 4, so hitpoints are 630 at version 0 (500 +
				// 130) or 1000 at version 4 (500 + 4 * 125).
				tex[1] = Content.Load<Texture2D>("bosses/magna2");
				position = spawnposition;
				collisionradius[0] = 50;
				version = GetUpgradeVersion(nextversion);
				if (version > 0)
				{
					version = 4;
				}
				if (version > 0)
				{
					huechange = true;
				}
				hitpoints = 500 + version * 125;
				if (version == 0)
				{
					hitpoints += 130;
				}
				traveltime = 0.7f;
				speedraw = Vector2.Zero;
				burnresistant = true;
				hitbox = new List<Vector2>();
				for (int i = 0; i < 40; i++)
				{
					// The 40 hitbox points sit on a ring at 0.8 of the collision radius, so 40 px
					// out from the centre.
					hitbox.Add(AngleToVector(MathHelper.TwoPi / 40f * (float)i) * (float)collisionradius[0] * 0.8f);
				}
				processoffscreen = true;
				auraparticles = new List<Particle>();
				Init();
				enemies.Add(this);
			}

			public override void Init()
			{
				base.Init();
			}

			public override void InitBoss()
			{
				CreateHealthBar("Magna Exchikke");
				base.InitBoss();
			}

			public override void Spawning()
			{
				spawnframe++;
				if (spawnframe >= 20)
				{
					spawning = false;
				}
			}

			public override void Death()
			{
				base.Death();
			}

			public override void DeSpawning()
			{
				// Clears invincibility on every helper still tracked before the list is dropped,
				// so none stays invulnerable after the boss leaves.
				for (int i = spawnedenemies.Count() - 1; i >= 0; i--)
				{
					spawnedenemies[i].invincible = false;
				}
				spawnedenemies.Clear();
				BossDespawning();
			}

			public override void Update()
			{
				// Aura work runs only on even sparktimer frames. element then advances 0, 1, 2, so
				// each element's particle appears once every 6 frames.
				if (sparktimer % 2 == 0 && !HixantSucking())
				{
					if (version > 0)
					{
						Vector2 sparkspeed = AngleToVector(RandAngle()) * 5f;
						Color color;
						if (shadowmetal && bg.fgtype == ForegroundType.Noise)
						{
							color = Color.Lerp(Color.Black, Color.Gray, (float)rand.NextDouble());
						}
						else
						{
							color = new Color(1f, 0f, (float)rand.NextDouble());
						}
						// Upgraded versions also throw a spark. Its acceleration is the opposite
						// of its speed divided by 40, so it slows steadily.
						new Particle(position, sparkspeed, 5, 1f, 0f, color, Color.Black, 0f, 40, 5).acceleration = sparkspeed / -40f;
					}
					element = (element + 1) % 3;
					if (element == 0)
					{
						ParticleSp fireaura = new ParticleSp(ParticleSpType.Fire)
						{
							position = position,
							scale = Vector2.One * 2.8f,
							scaleadd = new Vector2(-0.05f, 0f),
							deletetime = 1,
							layer = 0,
							wrap = true
						};
						fireaura.speed = AngleToVector(RandAngle()) * RandUnit();
						auraparticles.Add(fireaura);
					}
					if (element == 1)
					{
						ParticleSp wateraura = new ParticleSp(ParticleSpType.Water)
						{
							position = position,
							scale = Vector2.One * 0.28f,
							scaleadd = 0.28f * new Vector2(1f, 0.5f),
							deletetime = 1,
							layer = 0,
							wrap = true
						};
						wateraura.speed = AngleToVector(RandAngle()) * RandUnit();
						wateraura.speed.X *= 3f;
						wateraura.speed.Y += 1f;
						auraparticles.Add(wateraura);
					}
					if (element == 2)
					{
						for (int i = 0; i < 2; i++)
						{
							Color aircolor = ElementColor(1f);
							float radians = (float)(rand.Next(0, 2) * 2 - 1) * ((float)Math.PI / 4f);
							radians = frame;
							ParticleTornado airaura = new ParticleTornado(position, radians, brickheight, 1.2f, aircolor, true);
							airaura.particlewidth *= 0.8f;
							airaura.spinwidth = 0.75f;
							auraparticles.Add(airaura);
						}
					}
				}
				sparktimer++;
				// While a Hixant exists the boss is frozen: its speed is zeroed, only the base
				// update runs, and all AI below is skipped.
				if (HixantExists())
				{
					speed = Vector2.Zero;
					UpdateBase();
					return;
				}
				// Stun drains in 60 frames. Charge drains in 30 frames when upgraded, otherwise
				// 60. Dash drains in 120 frames, and a travel leg in 90 (1/90 per frame from 1).
				if (stunpercent > 0f)
				{
					stunpercent -= 1f / 60f;
				}
				else if (chargepercent > 0f)
				{
					if (sparktimer % 3 == 0)
					{
						Vector2 chargescale = new Vector2((float)rand.NextDouble(), 1f);
						new Particle(position, Vector2.Zero, 3, 5f + (float)rand.NextDouble() * 5f - chargepercent * 5f, 0f, HSV((float)(sparktimer) / 20f, 0.5f, 1f, 0.5f), Color.Black, 0f, 20, chargescale, chargescale, RandAngle(), 3);
					}
					if (version > 0)
					{
						chargepercent -= 0.033333335f;
					}
					else
					{
						chargepercent -= 1f / 60f;
					}
					// The charge ends by starting the dash at full strength. It also resets
					// timesincespawn, which delays the next helper spawn.
					if (chargepercent <= 0f)
					{
						dashpercent = 1f;
						ShakeScreen(10, 5f);
						timesincespawn = 0;
						Sound.Play("laser4", 1f, -1f, true, position);
						Sound.Play("flame", 1f, 0.5f);
					}
				}
				else if (dashpercent > 0f)
				{
					dashpercent -= 1f / 120f;
				}
				else if (traveltime <= 0f)
				{
					traveltime = 1f;
					attackcounter -= 1f;
					// No charge starts while the player is dead. The counter then stays negative
					// and simply ends another travel leg.
					if (attackcounter < 0f && player.alive)
					{
						chargepercent = 1f;
						if (version > 0)
						{
							attackcounter = 2f;
						}
						else
						{
							attackcounter = 3f;
						}
						speedraw = GetNearestPlayer(position) - position;
						speedraw.Normalize();
						// Normalizing a zero vector, for example when the boss is on the nearest
						// player, gives NaN. The dash then falls back to straight down.
						if (float.IsNaN(speedraw.X))
						{
							speedraw = new Vector2(0f, 1f);
						}
						// The dash vector's length sets dash speed. At dashpercent 1 times 8 it is
						// 12 px per frame at version 0, or about 18.55 when upgraded.
						if (version > 0)
						{
							speedraw *= 2.319f;
						}
						else
						{
							speedraw *= 1.5f;
						}
						Sound.Play("charge", 1f, 0.7f, true, position);
					}
					else
					{
						if (player.alive)
						{
							traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
						}
						else
						{
							traveldirection = MathHelper.ToRadians(rand.Next(0, 360));
						}
						// Travel heads toward the nearest player within ±50 degrees, or in any
						// direction if the player is dead. It has a constant 0.3 upward bias
						// added.
						speedraw = AngleToVector(traveldirection) + new Vector2(0f, -0.3f);
					}
				}
				else
				{
					traveltime -= 0.011111111f;
				}
				if (chargepercent > 0f)
				{
					// While charging, the boss backs away from its dash direction, slowing as
					// chargepercent falls to zero. A travel leg likewise decelerates from speedraw
					// * 2 to zero as traveltime runs out.
					speed = speedraw * -2f * chargepercent;
				}
				else if (dashpercent > 0f)
				{
					speed = speedraw * dashpercent * 8f;
				}
				else if (stunpercent <= 0f && chargepercent <= 0f)
				{
					speed = speedraw * traveltime * 2f;
				}
				else
				{
					speed = Vector2.Zero;
				}
				if (underwater)
				{
					speed *= 0.6f;
				}
				speed += knockback * 0.15f;
				// speed is zeroed while base.Update runs and restored afterwards. The movement is
				// then applied by the substep loop below.
				Vector2 savedspeed = speed;
				speed = Vector2.Zero;
				base.Update();
				speed = savedspeed;
				int substeps = 3;
				// Three substeps keep a fast dash from passing through thin terrain: 18 px per
				// frame becomes three 6 px moves, each checked on all 40 ring points.
				for (int i = 0; i < substeps; i++)
				{
					position += speed / (float)substeps;
					for (int j = 0; j < hitbox.Count(); j++)
					{
						if (TerrainCheckCamera(position + hitbox[j]) && !HixantSucking())
						{
							Vector2 contactpoint = position + hitbox[j];
							Vector2 freespot = FindSpawnPoint(position + hitbox[j]);
							// Shifts the boss so the blocked ring point lands on the free spot. If
							// no free spot was found, terrain around the boss is cleared instead.
							position = freespot - hitbox[j];
							if (couldnotspawn)
							{
								DestroyTerrainCircle(position, collisionradius[0] + 10, 3f, 2);
							}
							// A charge ignores contact beyond the push-out. A dash that hits
							// terrain ends at once with a crater, screen shake, a full stun and a
							// volcano.
							if (chargepercent > 0f)
							{
								continue;
							}
							if (dashpercent > 0f)
							{
								DestroyTerrainCircle(position, 90, 15f, 6);
								ShakeScreen(70, 15f);
								dashpercent = 0f;
								stunpercent = 1f;
								Sound.Play("crash", 1f, 0f, true, position);
								Volcano();
							}
							else
							{
								// In any other state the boss bounces away from the contact point.
								// The new direction has unit length, so the travel bias is
								// dropped.
								traveldirection = AngleTo(contactpoint, position);
								speedraw = new Vector2((float)Math.Cos(traveldirection), (float)Math.Sin(traveldirection));
							}
						}
					}
				}
				position.X = MathHelper.Clamp(position.X, 50 + camera, playwidth - 50 + camera);
				if (!loopvertically)
				{
					position.Y = MathHelper.Clamp(position.Y, 50f, playheight - 50);
				}
				// Counts hittimer down by one per frame without going below zero.
				hittimer = MathHelper.Clamp(hittimer - 1f, 0f, hittimer);
				hitpercent += hitpercentadd;
				if (hit)
				{
					hit = false;
					// Damage shortens the wait for the next charge. For example, a 10-damage hit
					// removes 0.5 from attackcounter, or 1 when upgraded.
					attackcounter -= hitdamage / 20f;
					if (version > 0)
					{
						attackcounter -= hitdamage / 20f;
					}
				}
				if (!isFriendly)
				{
					CollisionRadiusPlayer(position, 40, 15f, true, this);
				}
				else if (CollisionRadiusEnemy(position, 16, 10, -1, new int[1]
				{
					13
				}, false, 1f, Vector2.Zero) != 0)
				{
					hit = true;
					knockback = -collidedid.knockback;
					position += knockback * 2f;
					hitpoints -= 5;
					if (hitpoints <= 0)
					{
						Death();
					}
				}
				// The graphic lean eases one fifteenth of the way per frame toward speedraw * 5,
				// clamped to ±3 on each axis. It keeps its last target while speedraw is zero.
				if (speedraw.X != 0f || speedraw.Y != 0f)
				{
					graphictarget.X = MathHelper.Clamp(speedraw.X * 5f, -3f, 3f);
					graphictarget.Y = MathHelper.Clamp(speedraw.Y * 5f, -3f, 3f);
				}
				graphic += (graphictarget - graphic) / 15f;
				for (int auraindex = auraparticles.Count() - 1; auraindex >= 0; auraindex--)
				{
					// Aura particles travel with the boss. During a dash their drift is reversed,
					// so they stream behind it. Non-tornado particles also rise.
					Vector2 auradrift = speed;
					if (dashpercent > 0f)
					{
						auradrift = -auradrift;
					}
					auraparticles[auraindex].position += auradrift;
					if (auraparticles[auraindex] is ParticleTornado)
					{
						((ParticleTornado)auraparticles[auraindex]).centerpos += auradrift;
					}
					else
					{
						auraparticles[auraindex].speed.Y -= 0.15f;
					}
					if (auraparticles[auraindex].delete)
					{
						auraparticles.RemoveAt(auraindex);
					}
				}
				for (int smokeindex = smokepos.Count() - 1; smokeindex >= 0; smokeindex--)
				{
					Vector2 puffpos = smokepos[smokeindex];
					Vector4 puffspeed = smokespeed[smokeindex];
					puffpos.X += puffspeed.X + cameramove;
					puffpos.Y += puffspeed.Y;
					puffspeed.Y -= 0.1f;
					// Z ages a puff by 1/30 per frame, so each puff is removed after 30 frames.
					// Both lists are removed at the same index so they stay aligned.
					puffspeed.Z += 1f / 30f;
					puffspeed.W += 4f;
					if ((double)puffspeed.Z < 1.0)
					{
						smokepos[smokeindex] = puffpos;
						smokespeed[smokeindex] = puffspeed;
						continue;
					}
					smokepos.RemoveAt(smokeindex);
					smokespeed.RemoveAt(smokeindex);
				}
				timesincespawn++;
				int spawninterval = 0;
				if (version == 0)
				{
					spawninterval = 140;
				}
				else
				{
					spawninterval = 100;
				}
				// Helpers spawn once timesincespawn exceeds 140 frames at version 0, or 100 when
				// upgraded.
				if (timesincespawn > spawninterval)
				{
					Spawn();
				}
				for (int helperindex = spawnedenemies.Count() - 1; helperindex >= 0; helperindex--)
				{
					// A tracked helper loses invincibility once its frame count passes 80 and is
					// then no longer tracked.
					if (spawnedenemies[helperindex].frame > 80)
					{
						spawnedenemies[helperindex].invincible = false;
						spawnedenemies.RemoveAt(helperindex);
					}
				}
			}

			private Color ElementColor(float alpha)
			{
				// Picks a random colour from a range chosen by the current element. Any value
				// other than 0 or 1 uses the third range.
				if (element == 0)
				{
					return RandomColorHSV(0f, 0.2f, 0.4f, 1f, 1f, 1f, alpha);
				}
				if (element == 1)
				{
					return RandomColorHSV(0.5f, 0.7f, 0f, 1f, 1f, 1f, alpha);
				}
				return RandomColorHSV(0.2f, 0.4f, 0f, 1f, 1f, 1f, alpha);
			}

			public override void Delete()
			{
				base.Delete();
			}
		}
	}
}
