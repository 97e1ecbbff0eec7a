/*
 * Runs two hostile objects: a drill missile that homes, sheds particles, bores through terrain and
 * may explode, and the Ghemzaw boss, which alternates between a spin-up phase and a charge attack.
 * DrillMissile.Update first turns its velocity toward a target. It then checks collisions while
 * temporary collisioninfo tags are set, runs base.Update, and afterwards carves terrain and
 * triggers effects. DrawSpecial draws the drill with its own blend states and resets the shared
 * effect alpha at the end. Ghemzaw's constructor picks one of four shot sets, and its Update is a
 * two-state machine (AI.Spin, AI.Attack) driven by aitimer, which is reset to 0 at every
 * transition. nextattack cycles through numattacks slots, and slot 0 is the special spinning
 * attack.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		private partial class DrillMissile : EnemyShot
		{
			public override void Update()
			{
				// Heading taken from the current velocity before any turn this frame, so particles
				// are placed along the pre-turn direction.
				var angle = AngleTo(Vector2.Zero, speed);
				// homingtime drops by one per steering frame; once it reaches zero the drill keeps
				// a straight course.
				if (homingtime > 0)
				{
					var turnspeed = 0.012f;
					if (drilltype == Terebryll.DrillType.Red)
					{
						turnspeed *= 1.3f;
					}

					// Both branches below overwrite this value, so the initial heading is never
					// used as the turn.
					float turnamount = angle;
					if (!isPlayerControlled)
					{
						turnamount = AngleTo(position, GetNearestPlayer(position));
						// The difference is wrapped to [-π, π] so the clamp turns the short way
						// round. Example: heading 3.0 and target -3.0 give a raw -6.0, which wraps
						// to about 0.283, so the drill turns positively.
						turnamount = MathHelper.WrapAngle(turnamount - angle);
					}
					else
					{
						// For player-owned drills, PlayerShot.HomingAngle supplies the relative
						// turn, which is clamped the same way.
						turnamount = PlayerShot.HomingAngle(position, angle, 1f, 150f, shotid);
					}

					// This caps the turn per frame. The base is 0.012 rad, and Red drills get
					// 0.012 × 1.3 = 0.0156 rad. A turn of about 180° therefore takes roughly 200
					// frames.
					turnamount = MathHelper.Clamp(turnamount, -turnspeed, turnspeed);
					// Rotating about the origin changes only the direction; the speed magnitude is
					// kept.
					speed = RotateVectorAroundPoint(speed, Vector2.Zero, turnamount);
					homingtime--;
				}

				if (drilltype == Terebryll.DrillType.Red)
				{
					// The local offset (-16, random×12) is rotated by the heading, which places
					// the flame behind the drill with some sideways scatter.
					var particlepos = RotateVectorAroundPoint(new Vector2(-16, RandUnit() * 12f), Vector2.Zero, angle) + position;
					var fire = new ParticleSp(ParticleSpType.Fire);
					fire.position = particlepos;
					// The particle drifts backward at a random fraction of 4 units per frame.
					fire.speed = AngleToVector(angle) * -4f * (float)rand.NextDouble();
					fire.deletetime = 10;
					fire.scale = new Vector2(1f, 1f);
					// X scale shrinks by 1/10 per frame, so it reaches zero exactly when the
					// 10-frame life ends.
					fire.scaleadd.X = -fire.scale.X / fire.deletetime;
					// rand.Next(0, 2) yields 0 or 1, so the sprite lies perpendicular to the
					// heading and is randomly flipped by π.
					fire.angle = rand.Next(0, 2)*3.14159265358979f + angle + MathHelper.PiOver2;
					fire.layer = 0;
				}

				if (drilltype == Terebryll.DrillType.Blue)
				{
					var particlepos = RotateVectorAroundPoint(new Vector2(-16, RandUnit() * 12f), Vector2.Zero, angle) + position;
					var water = new ParticleSp(ParticleSpType.Water);
					water.position = particlepos;
					water.speed = AngleToVector(angle) * -4f * (float)rand.NextDouble();
					water.deletetime = 10;
					water.scale = new Vector2(1f, 1f);
					water.scaleadd.X = -water.scale.X / water.deletetime;
					water.angle = rand.Next(0, 2)*3.14159265358979f + angle + MathHelper.PiOver2;
					water.layer = 0;
					// Water particles are drawn at half their colour's alpha.
					water.color.A /= 2;
				}

				soundtimer--;
				// The sound plays only on the frame the counter hits exactly 0. On the next frame
				// it becomes -1 and is reset to 8–10, so plays come every 9–11 frames.
				if (soundtimer == 0)
				{
					var percent = Sound.GetVolumeMultPlayerProximity(position, 100, 400);
					// Volume blends from soundvolume to the proximity volume over the first 60
					// frames; at timer 30 it is halfway.
					percent = MathHelper.Lerp(soundvolume, percent, MathHelper.Clamp(timer/60f, 0f, 1f));
					Sound.Play("drill", percent, 1f, true, position);
				}
				if (soundtimer < 0)
				{
					soundtimer = rand.Next(8, 11);
				}
				timer++;

				// Screen wrapping stays on for the first brickheight frames. After that the shot
				// is deleted once OnScreen(position, 20) fails.
				if (timer < brickheight)
				{
					wraparound = true;
				}
				else
				{
					wraparound = false;
					if (!OnScreen(position, 20))
					{
						delete = true;
					}
				}

				// Eases toward 1 by a tenth of the remaining gap each frame: 0, 0.1, 0.19, and so
				// on.
				appearpercent += (1f - appearpercent) / 10f;
				// Collision radius is 32×size truncated: 32 normally, 41 for Red and 19 for
				// Yellow.
				float size = 1f;
				if (drilltype == Terebryll.DrillType.Red)
				{
					size = 1.3f;
				}
				if (drilltype == Terebryll.DrillType.Yellow)
				{
					size = 0.6f;
				}

				bool willexplode = false;

				// Tags are added just before the hit tests and cleared right after them, so they
				// apply only to this drill's hits.
				collisioninfo.Add("slice:1");
				collisioninfo.Add("electric:1");

				if (!isPlayerControlled)
				{
					// Enemy drills explode only when CollisionRadiusPlayer returns 2 and the
					// player is not projectile-immune.
					if (!player.projectileimmune && CollisionRadiusPlayer(position, (int)(32 * size), 10f, owner) == 2)
					{
						willexplode = true;
					}
				}
				else
				{
					// Player-owned drills explode only on a full hit against an enemy.
					if (CollisionRadiusEnemy(position, (int)(32 * size), reflectdamage, shotid, shottypes) == DamageRet.HitFull)
					{
						willexplode = true;
					}
				}

				collisioninfo.Clear();

				base.Update();

				// speed2 trails speed by 1/15 of the gap each frame.
				speed2 += (speed - speed2)/15f;

				if (drilltype == Terebryll.DrillType.Red)
				{
					// A radius-5 probe counts terrain hit. More than 2 returned particles means
					// solid ground, which triggers the explosion and a radius-40 hole. One debris
					// particle is spawned per 50 returned.
					int particles = DestroyTerrainCircle(position, 5, 3f, 1);
					if (particles > 2)
					{
						willexplode = true;
						particles = DestroyTerrainCircle(position, 40, 10, 1);
						for (int i = 0; i < particles/50; i++)
						{
							var tpos = position + AngleToVector(RandAngle())*RandUnit()*40;
							var tcol2 = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
							var t = new Particle(tpos, AngleToVector(angle) * -4, 8, 0.5f, 0f, tcol2, tcol2, RandUnit() * 10f, 10, 4);
						}
					}
				}

				// Yellow drills carve a radius-30 circle on every 8th frame, with the same
				// one-per-50 debris rule.
				if (drilltype == Terebryll.DrillType.Yellow && timer % 8 == 0)
				{
					int particles = DestroyTerrainCircle(position, 30, 10, 1);
					for (int i = 0; i < particles/50; i++)
					{
						var tpos = position + AngleToVector(RandAngle())*RandUnit()*40;
						var tcol2 = Color.Lerp(bg.circuitcolor, bg.circuitcolor2, (float)rand.NextDouble());
						var t = new Particle(tpos, AngleToVector(angle) * -4, 8, 0.5f, 0f, tcol2, tcol2, RandUnit() * 10f, 10, 4);
					}
				}

				explodetime++;
				// Only Red drills explode; willexplode set for other types has no effect here.
				if (willexplode && drilltype == Terebryll.DrillType.Red)
				{
					// mag drives the effect sizes. Shake is 20×80/95 ≈ 16.8, sound volume is
					// clamp(80/70)×0.75 = 0.75, and particles/4 = 7 loop passes of two particles
					// each.
					float mag = 80;
					var particles = 30;
					explodetime = 0;
					CheckIfExplosionCreatesLavaPillar(position);
					ShakeScreen(10, 20f*(mag/95f));
					var flashcol = new Color(255, 0, 0);
					var flashcol2 = new Color(0, 255, 0);
					var flashcol3 = new Color(0, 0, 255);
					var fire = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * mag / 280, 30, mag / 25, mag / 25, flashcol, flashcol2, flashcol3, false);
					fire = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * mag / 280, 30, mag / 50, mag / 25, flashcol, flashcol2, flashcol3, false);
					fire = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * mag / 280, 10, mag / 55, mag / 10, flashcol, flashcol2, flashcol3, false);
					for (int i = 0; i < particles/4; i++)
					{
						Particle t = new Particle(position, AngleToVector(RandAngle()) * mag / 50, 0, mag / 25, 0, Color.White, Color.Lerp(flashcol, flashcol2, (float)rand.NextDouble()), RandUnit() * 10, rand.Next(10, 20));
						t = new Particle(position, Vector2.Zero, 2, mag / 5, 2, Color.White, Color.Lerp(flashcol, flashcol2, (float)rand.NextDouble()), RandUnit() * 5, rand.Next(10, 30), new Vector2(1, 0.1f), new Vector2(1, 0), RandAngle());
					}
					Sound.Play("explode2", MathHelper.Clamp(mag/70f, 0f, 1f)*0.75f, (RandUnit() * 0.3f) + 0.3f, true, position);
				}

				// A new tripwire starts at timer 1, 21, 41, and so on. Only the newest one stays
				// in wire and has its end moved by the drill's speed each frame.
				if (drilltype == Terebryll.DrillType.Yellow && timer%20==1)
				{
					wire = new LeetheeTripwire(0, position, owner);
					wire.timer = brickheight;
				}
				if (wire != null)
				{
					wire.MoveEndPosition(speed);
				}
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
			{
				float scale = 1;
				if (drilltype == Terebryll.DrillType.Red)
				{
					scale = 1.3f;
				}
			
				// timer/2 is integer division, so the jitter changes every two frames, stepping
				// 2.3 rad around a radius of 2 (1 for Blue).
				var offset = AngleToVector((timer/2)*2.3f)*2f;

				if (drilltype == Terebryll.DrillType.Blue)
				{
					offset /= 2;
				}
			
				float rotationspeed = timer/8f;
				float rotation = AngleTo(Vector2.Zero, speed);
				// The type colour has its green and blue channels swapped before use.
				Color color1 = Terebryll.GetColor(drilltype);
				{
					var temp = color1.G;
					color1.G = color1.B;
					color1.B = temp;
				}
				Color color2 = Color.White;
				// Copies at -playwidth, 0 and +playwidth are drawn. The side copies appear only
				// while wraparound is on and the mode is not Mission.
				for (int l = -1; l <= 1; l++)
				{
					if (l == 0 || gamemode != GameMode.Mission)
					{
						if (l == 0 || wraparound)
						{
							var t2 = position + offset;
							if (wraparound)
								t2 = Loop(t2);
							t2.X += playwidth * l;
							float percent0 = rotationspeed%1f;
							// Copies whose sprite, with a 70×scale margin, lies outside the
							// visible width are skipped.
							if (t2.X + 70 * scale >= 0 && t2.X - 70 * scale <= screenwidth/camerazoom)
								{
									// Oscillates between 0 and 1 with a 10-frame period, pulsing
									// the body tint between colour1 and white.
									float percent3 = (float)Math.Sin(Math.PI*2*timer/10)*0.5f+0.5f;
									// The drill starts 4× large and shrinks toward 1× as
									// appearpercent rises, while its X scale grows from 0.
									var scale2 = (Vector2.One * scale) * MathHelper.Lerp(4, 1, appearpercent);
									scale2.X *= appearpercent;
									if (drilltype == Terebryll.DrillType.Yellow)
									{
										scale2 *= new Vector2(1.5f, 0.75f);
									}
									scale2 /= 2f;

									// (int)(timer/8×4) equals timer/2 truncated, so the four
									// frames advance every two ticks.
									var animframe = (int)(rotationspeed*4)%4;
									var sourcerect = new Rectangle(animframe*64+1, 513, 62, 62);
				
									// Blue gets two passes: alpha-blended at alpha 1/5, then
									// additive at alpha 1. Other types draw one alpha-blended pass
									// at alpha 1.
									for (int addictive = 0; addictive < 2; addictive++)
									{
										if (!(addictive == 1 && drilltype != Terebryll.DrillType.Blue))
										{
											if (drilltype == Terebryll.DrillType.Blue)
											{
												if (addictive == 0)
												{
													enemyEffectH.Parameters["alpha"].SetValue(1f/5f);
													spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
												}
												else
												{
													enemyEffectH.Parameters["alpha"].SetValue(1);
													spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
												}
											}
											else
											{
												enemyEffectH.Parameters["alpha"].SetValue(1);
												spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
											}
											enemyEffectH.Begin();
											enemyEffectH.CurrentTechnique.Passes[0].Begin();
											// Body frame: 62×62 cells stepping 64 pixels across,
											// drawn at twice scale2 about its centre.
											spriteBatch.Draw(
												shottexture, 
												t2, 
												sourcerect, 
												Color.Lerp(color1, color2, percent3), 
												rotation, 
												new Vector2(32, 32), 
												scale2*2f, 
												SpriteEffects.None, 
												0);
											// The 126×62 piece is drawn twice. One copy is
											// anchored at its bottom edge (origin y 63), the other
											// flipped vertically with origin y 1, giving a
											// mirrored shape around the centre.
											spriteBatch.Draw(
												shottexture, 
												t2, 
												new Rectangle(257, 513, 126, 62), 
												Color.White, 
												rotation, 
												new Vector2(64, 63), 
												scale2, 
												SpriteEffects.None, 
												0);
											spriteBatch.Draw(
												shottexture, 
												t2, 
												new Rectangle(257, 513, 126, 62), 
												Color.White, 
												rotation, 
												new Vector2(64, 1), 
												scale2, 
												SpriteEffects.FlipVertically, 
												0);
											enemyEffectH.CurrentTechnique.Passes[0].End();
											enemyEffectH.End();
											spriteBatch.End();
										}
									}
								}
						}
					}
				}
				// Restores alpha to 1 so later users of enemyEffectH do not inherit the 1/5 value.
				enemyEffectH.Parameters["alpha"].SetValue(1);
			}
		}
		public partial class Ghemzaw : Enemy
		{
			private Texture2D tex;
			private float animframe;
			private float sawspinspeed;
			private float angle = MathHelper.PiOver2;
			private int numattacks;
			private Vector2 lookdirection = Vector2.Zero;
			/// <summary>
			/// Attack slot to use next. 0 is the spinning fan attack and 1..numattacks-1 are the
			/// random-shot charges; it starts at 1.
			/// </summary>
			private int nextattack = 1;
			private float spawnpercent = 1f;
			private AI ai;
			private int aitimer;
			private Vector2 movedir = Vector2.Zero;
			private float bodyspinspeed;
			/// <summary>
			/// Set to 1 or 2 when an attack or volley starts, and decays by 1/30 per attack frame
			/// to 0.
			/// </summary>
			private float shakepercent;
			private float shakeangle;
			private float targetangle;
			private float glowpercent;
			/// <summary>
			/// Four looping sound slots: 0 and 1 play laser1, and 2 and 3 play shot4 during the
			/// spinning attack.
			/// </summary>
			private List<SoundEffectInstance> sounds;
			private int shotid;
			private Color c;
			private int attackdelay;
			private Color shotcolor;
			public Ghemzaw(int type, int subtype, Vector2 spawnposition, bool layer)
			{
				enemytype = type;
				position = FindSpawnPoint(spawnposition, true);
				processoffscreen = true;
				hitpoints = 600;
				ignorerandomcolor = true;

				isBoss = true;
				diesfrombottom = false;
				diesfromtop = false;

				numattacks = 3;
				SetUpEndlessBossShotUnique(0);
				aurasize = 4f;

				var randpattern = new List<string>();
				var randshot = new List<string>();

				// t is 0–3 and selects the pattern for slot 1, the shot pool for slot 2, and both
				// colours; the database view forces t = 0.
				var t = rand.Next(0, 4);
				if (inDatabase)
				{
					t = 0;
				}
				if (t == 0)
				{
					randpattern.Add("Twister");
					c = new Color(1f, 0, 0);
					shotcolor = new Color(0f, 255, 0);
					randshot = new List<string>()
					{
						"Diffusion Sphere",
						"Power Leak",
						"Phasing Shot",
						"Snaking Shot",
					};
				}
				if (t == 1)
				{
					randpattern.Add("Killer Sprocket");
					randpattern.Add("Ballistic Gear");
					c = new Color(0.5f, 1f, 1f);
					shotcolor = new Color(255, 0, 255);
					randshot = new List<string>()
					{
						"Killer Sprocket",
						"Ballistic Gear",
						"Diffusion Sphere",
						"Phasing Shot",
						"Snaking Shot",
					};
				}
				if (t == 2)
				{
					randpattern.Add("Snaking Shot");
					c = new Color(0f, 0f, 1f);
					shotcolor = new Color(0f, 0, 255);
					randshot = new List<string>()
					{
						"Ballistic Gear",
						"Phasing Shot",
						"Aqua Jet",
						"Twister",
					};
				}
				if (t == 3)
				{
					randpattern.Add("Flamethrower");
					c = new Color(0f, 1f, 0);
					shotcolor = new Color(255, 0, 0);
					randshot = new List<string>()
					{
						"Twister",
						"Flamethrower",
						"Killer Sprocket",
						"Napalm Wool",
					};
				}
				// Slot 1 takes the pattern list. Slot 2 takes the random pool, or only Phasing
				// Shot in the database view.
				SetUpEndlessBossShot(randpattern, 1, false);
				if (inDatabase)
				{
					SetUpEndlessBossShot(new List<string>()
					{
						"Phasing Shot",
					}, 2, false);
				}
				else
				{
					SetUpEndlessBossShot(randshot, 2, false);
				}

				Init();
				tex = Content.Load<Texture2D>("bosses/gomotraboss");
				ai = AI.Spin;

				// aurasize becomes 4 × 2 = 8.
				aurasize *= 2f;

				acidimmune = true;
				lavaimmune = true;
				spikeimmune = true;

				shotid = NewShotID();

				huechange = true;

				// Four instances start at volume 0 so Update can always Stop and replace each slot
				// by index.
				sounds = new List<SoundEffectInstance>();
				sounds.Add(Sound.Play("laser1", 0f));
				sounds.Add(Sound.Play("laser1", 0f));
				sounds.Add(Sound.Play("shot4", 0f));
				sounds.Add(Sound.Play("shot4", 0f));

				// The boss joins enemies only if its Y lies strictly inside the play height, or
				// vertical looping is on. layer inserts it at the front.
				if ((position.Y > 0 && position.Y < playheight) || loopvertically)
				{
					if (layer)
						enemies.Insert(0, this);
					else
						enemies.Add(this);
				}
			}
			public override void Init()
			{
				base.Init();
			}
			public override void InitBoss()
			{
				// A Ghemzaw health bar is created only when no Hixant exists.
				if (!HixantExists())
				{
					CreateHealthBar("Ghemzaw", false);
				}
				base.InitBoss();
			}
			public override void Spawning()
			{
				spawnframe++;
				// Spawning lasts 20 frames; the first Update then runs on the same frame.
				if (spawnframe >= 20)
				{
					spawnframe = 20;
					spawning = false;
					Update();
				}
			}
			public override void Death()
			{
				base.Death();
			}
			public override void DeSpawning()
			{
				BossDespawning();
			}
			public override void Update()
			{			
				// The shake angle advances about 2 rad every other frame.
				if (frame%2 == 0)
				{
					shakeangle += 2f + RandUnit() * 0.2f;
				}

				collisionradius[0] = 45*2;
			
				var masterpercent = 0f;
				if (ai == AI.Spin)
				{
					// Regular charge: aims at the player only during the first 30 frames. The turn
					// gain grows to 0.2 by frame 60, and the saw spin ramps to 0.5 by aitimer 50.
					if (nextattack != 0)
					{
						masterpercent = aitimer/80f;

						if (aitimer < 30)
						{
							targetangle = AngleTo(position, GetNearestPlayer(position));
						}

						var percent = aitimer/60f;
						percent = MathHelper.Clamp(percent, 0f, 1f)*0.2f;
						angle += MathHelper.WrapAngle(targetangle - angle)*percent;

						sawspinspeed = aitimer / 50f * 0.5f;
						if (sawspinspeed > 0.5f)
							sawspinspeed = 0.5f;

						if (aitimer >= 80)
							aitimer = 1000;
					}
					else
					{
						// Spin-up for attack 0: body spin is aitimer/80 capped at 0.4 rad per
						// frame, which it reaches at aitimer 32. The saw spins 4× that, up to 1.6.
						if (aitimer == 0)
						{
							Sound.Play("risepulse", 1f, -1, true, position, false, true);
						}
						masterpercent = aitimer/80f;

						targetangle = AngleTo(position, GetNearestPlayer(position));

						int direction = 1;
						bodyspinspeed = aitimer/80f;
						if (bodyspinspeed > 0.4f)
							bodyspinspeed = 0.4f;
						bodyspinspeed *= direction;

						sawspinspeed = bodyspinspeed*2;
						if (nextattack == 0)
						{
							sawspinspeed *= 2f;
						}
						angle += bodyspinspeed;
					}

					aitimer++;

					// && binds tighter than ||. The spinning attack fires after frame 80 once the
					// heading is within 1.5× the spin step of the target (0.6 rad at full spin); a
					// regular charge fires at aitimer 80.
					if (aitimer > 80 && Math.Abs(MathHelper.WrapAngle(angle - targetangle)) < Math.Abs(bodyspinspeed) * 1.5f && nextattack == 0 || aitimer >= 80 && nextattack != 0)
					{
						if (nextattack != 0)
						{
							sawspinspeed = 1f;
							ai = AI.Attack;
							aitimer = 0;
							shakepercent = 1f;
						}
						else
						{
							// The spinning attack snaps to the target, sets saw speed to ±2 and
							// shake to 2, and cuts the body spin to ±0.01.
							sawspinspeed = Math.Sign(bodyspinspeed);
							Sound.Play("lightning", 1f, -1, true, position, false, true);
							ShakeScreen(10, 10f);
							sawspinspeed *= 2f;
							angle = targetangle;
							ai = AI.Attack;
							aitimer = 0;
							shakepercent = 2f;
							bodyspinspeed = Math.Sign(bodyspinspeed) * 0.01f;
						}

						// Each attack gets a fresh shot id shared by all its projectiles.
						shotid = NewShotID();

						// The charge direction is fixed here; only the edge steering below bends
						// it.
						movedir = AngleToVector(angle);
					}
				}

				if (ai == AI.Attack)
				{
					if (position.Y < 50f || position.Y > playheight - 50)
					{
						if (!loopvertically)
						{
							position.Y = MathHelper.Clamp(position.Y, -50f, playheight + 50);

							// Steering strength stays 1 until aitimer 45, then falls to 0 at 90,
							// and is forced off before frame 20. Each frame turns up to 0.1 rad
							// away from the top or bottom edge.
							var percent = MathHelper.Clamp((1 - aitimer/90f)*2f, 0f, 1f);
							if (aitimer < 20) percent = 0f;
							if (percent > 0f)
							{
								var direction = 1f;
								if (movedir.X > 0f)
								{
									direction = -1f;
								}
								if (position.Y < 100)
								{
									direction *= -1;
								}
								var turningamount = percent*direction*0.1f;
								movedir = RotateVectorAroundPoint(movedir, Vector2.Zero, turningamount);
								angle += turningamount;
							}
						}
					}
					// Speed falls linearly from 7.5 to 0 over 90 frames. It is ×1.2 for the
					// spinning attack and ×1, 1.5 or 2 for enemytype 0, 1 or 2+.
					speed = movedir*MathHelper.Clamp(1f - aitimer/90f, 0f, 1f)*7.5f;
					if (nextattack == 0)
					{
						speed *= 1.2f;
					}

					speed *= 1f + Math.Min(enemytype, 2)*0.5f;

					if (aitimer < 90)
					{
						glowpercent += (1f - glowpercent) / 5f;
					}
					else
					{
						glowpercent += (0f - glowpercent) / 5f;
					}

					angle += bodyspinspeed;
					bodyspinspeed *= 0.97f;

					shakepercent -= 0.033333335f;
					if (shakepercent < 0f)
						shakepercent = 0f;
				
					aitimer++;

					// maxtime is 70, 60 or 50 for enemytype 0, 1 or 2+; the spinning attack uses
					// 180.
					var maxtime = 70 - Math.Min(enemytype, 2)*10;

					if (nextattack == 0)
					{
						targetangle = AngleTo(position, GetNearestPlayer(position));;
						var percent = MathHelper.Clamp(1f - aitimer/90f, 0f, 1f);
						angle += MathHelper.WrapAngle(targetangle - angle) * percent * 0.02f;

						maxtime = 180;

						// Between aitimer 71 and 179, every 5th frame fires a fan of shots.
						if (aitimer > 70 && aitimer < maxtime)
						{
							if (aitimer%5==0)
							{
								shakepercent = 1f;
								Sound.Play("laser3", 1f, 1f, true, position);
								Sound.Play("shot2", 1f, 1f, true, position);
								float extraangle = RandUnit();
								for (int i = -50; i <= 50; i++)
								{
									
									// Shots are spaced 1.7/3 rad. The drift is added before the
									// ±1.7 test, so the fan sweeps inside a fixed window and shots
									// outside it are dropped. With no drift, i runs from -3 to 3
									// for 7 shots.
									float da = i/3f * (1.7f);
									da += (aitimer/5)/15f*Math.Sign(sawspinspeed);
									if (Math.Abs(da) <= 1.7f)
									{
										da += angle;
										float sp2 = 5f;
										var proj = new DayeloShot(1, position + AngleToVector(da)*70, AngleToVector(da)*sp2, false, this);
										// Shots alternate between dark grey and shotcolor by the
										// parity of i.
										if ((i+50)%2 == 0)
										{
											proj.overridecolor = new Color(40, 40, 40);	
										}
										else
										{
											proj.overridecolor = shotcolor;	
										}
										// Life is the range over speed: (300+50×type)/5, which is
										// 60 frames at type 0.
										proj.deletetime = (int)((300 + enemytype*50)/sp2);
										proj.shotid = shotid;
									}
								}
							}
						}
					}
					else
					{
						int sign = 1;
						if (nextattack % 2 == 0)
						{
							sign = -1;
						}
						// Volleys fire at aitimer 40, 50 and brickheight. The later ones are
						// offset by ±0.8 rad, with the sign alternating between odd and even
						// attack slots.
						if (aitimer == 40 || aitimer == 50 || aitimer == brickheight)
						{
							// Example: enemytype 1 with Phasing Shot fires 1+2+1 = 4 shots.
							int numshots = 1 + enemytype*2;
							if (IsRandomShotThisOne(nextattack, "Power Leak") && numshots < 2)
							{
								numshots = 2;
							}
							if (IsRandomShotThisOne(nextattack, "Phasing Shot"))
							{
								numshots += 1;
							}
							if (IsRandomShotThisOne(nextattack, "Sparkshooter"))
							{
								numshots += 2;
							}

							shakepercent = 1f;

							int factor = 0;
							if (aitimer == 50)
							{
								factor = sign;
							}
							if (aitimer == brickheight)
							{
								factor = -sign;
							}
							var play = angle + factor*0.8f;
							PandemoniumShot(nextattack, numshots, position + AngleToVector(play)*70, play, true, true, shotid);
						}
					}
					// After the attack, the saw slows by 0.04 per frame above 1 and by 0.013 below
					// it, snapping to 0 under 0.013. The drone volume follows its speed.
					if (aitimer >= maxtime && donewithrandomshots)
					{
						if (Math.Abs(sawspinspeed) < 0.013f)
						{
							sawspinspeed = 0;
						}
						else if (Math.Abs(sawspinspeed) > 1f)
						{
							sawspinspeed -= Math.Sign(sawspinspeed) * 0.04f;
						}
						else
						{
							sawspinspeed -= Math.Sign(sawspinspeed) * 0.013f;
						}

						masterpercent = Math.Abs(sawspinspeed*1f);
					}
					else
					{
						masterpercent = 1f;
					}

					// Every 10th frame of an active attack carves a radius-80 hole.
					if (frame%10==0 && aitimer < maxtime)
					{
						DestroyTerrainCircle(position, 80, 5, 1);
					}

					if (aitimer >= maxtime && sawspinspeed == 0f)
					{
						attackdelay++;
						var percent = (float)hitpoints / (float)hitpointmax;
						// Rest length is (60 − hp fraction×30)×(1 − 0.5×type): 30 frames at full
						// health and 60 near death for type 0, with no wait at type 2. nextattack
						// then cycles 1, 2, 0.
						if (attackdelay > (60 - percent*30)*(1f-enemytype*0.5f))
						{
							attackdelay = 0;

							ai = AI.Spin; 
							aitimer = 0;
							nextattack++;
							if (nextattack >= numattacks)
								nextattack = 0;	
						}
					}
				}

				animframe += sawspinspeed;
				animframe += 7f;
				// Adding 7 before the modulo keeps the frame in [0, 7) for spin speeds down to -7.
				animframe %= 7f;

				// Gaze vector from a point 100 units behind the heading to the player, divided by
				// 30, capped at unit length, and eased in by 1/5.
				var target3 = GetNearestPlayer(position) - (position + RotateVectorAroundPoint(new Vector2(-100, 0), Vector2.Zero, angle));
				target3 /= 30f;
				if (DistanceSq(target3, Vector2.Zero) > 1f)
				{
					target3.Normalize();
				}
				lookdirection += (target3 - lookdirection) / 5f;

				// Every third frame the drone sounds are restarted. In Spin the pitch rises from
				// -1 to 1; in Attack the volume tracks masterpercent; slot 1 is pitched 0.5 lower.
				if (frame%3 == 0 && masterpercent > 0f)
				{
					masterpercent = MathHelper.Clamp(masterpercent, 0f, 1f);

					for (int l = 0; l < 2; l++)
					{
						float soundpitch = 1f;
						if (ai == AI.Spin)
						{
							soundpitch = -1f + masterpercent * 2f;
						}
						float volume = 1f;
						if (ai == AI.Attack)
						{
							volume = masterpercent;
						}
						if (l == 1)
						{
							soundpitch -= 0.5f;
						}
						volume *= 0.8f;
						sounds[l].Stop();
						sounds[l] = Sound.Play("laser1", volume, soundpitch, true, position, false, true);

						if (nextattack == 0)
						{
							sounds[l+2].Stop();
							sounds[l+2] = Sound.Play("shot4", volume, soundpitch, true, position, false, true);
						}
					}
				}

				// Five radius-20 hit circles form a chevron behind the centre at (-80+15|i|, 30i),
				// for example (-80, 0) and (-50, ±60).
				for (int i = -2; i <= 2; i++)
				{
					CollisionRadiusPlayer(position + RotateVectorAroundPoint(new Vector2((int)(-80 + Math.Abs(i)*15), i * 30), Vector2.Zero, angle), 20, 10, this);
				}
				
				collisioninfo.Add("slice:1");
				// The saw hit circle has radius 80 and sits 10 units ahead, tagged as slicing.
				CollisionRadiusPlayer(position + AngleToVector(angle)*10, 80, 15f, false, false, 2, this);

				base.Update();
			}
			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
			}
		}
	}
}
