/*
 * Defines projectiles spawned within the game's Main class: a missile that steers each frame
 * toward the player or, when player-controlled, toward the nearest eligible enemy, and a shockwave
 * that moves in a straight line and tests hits at three points across its front. The missile's
 * Update runs in this order: tripwire handling, steering, trail particles, extra flame shots, base
 * update, collision, then an expiry check that sets off an explosion. Draw and DrawSpecial divide
 * rendering by missile type. The shockwave and its nested part class count frames against a
 * lifetime and delete themselves once frame divided by time reaches 1.
 */
using System;
using System.IO.Compression;

using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		public partial class ZerynexBall : Enemy
		{
			enum Type
			{
				Dark,
				Heart,
				Gray
			}

		}

		/// <summary>
		/// Homing shot whose velocity eases toward a goal direction scaled by a growing time value,
		/// so it speeds up the longer it lives; type selects the trail, the extra spawns and the
		/// draw path.
		/// </summary>
		public class ZerynexMissile : EnemyShot
		{
			private Texture2D tex;
			private Rectangle rect;
			private float scale;
			private float angle;
			/// <summary>
			/// Grows by 1/15 per Update, sets the goal speed, and ends the missile once above 80/3,
			/// which is after about 400 updates.
			/// </summary>
			private float time;
			public int frame;
			public enum Type
			{
				Normal, Fire, Lightning
			}
			public Type type;
			/// <summary>
			/// Starts at 0, so a Lightning missile creates a wire on its first Update; it is then
			/// reset to brickheight and counted down each frame, so a new wire appears each time it
			/// returns to 0.
			/// </summary>
			int tripwiredelay;
			LeetheeTripwire wire;
			/// <summary>
			/// When set, swaps the fire trail and fire explosion for lightning particles and draws
			/// the spinning sprite in DrawSpecial.
			/// </summary>
			public bool leetheeshot;

			public ZerynexMissile(Vector2 pos, Vector2 spd, Texture2D Tex, Rectangle Rect, Enemy Owner)
			{
				position = pos;
				speed = spd;
				tex = Tex;
				rect = Rect;
				owner = Owner;

				// Initial facing is the direction of the launch velocity, measured from the
				// origin.
				angle = AngleTo(Vector2.Zero, speed);

				// Starts at half size; Update eases it toward 0.7.
				scale = 0.5f;

				time = 0;
				frame = 0;

				Init();
			}

			public override void Init()
			{
				base.Init();
			}

			public override void Update()
			{
				piercebarriers = true;

				if (tripwiredelay == 0 && type == Main.ZerynexMissile.Type.Lightning)
				{
					wire = new LeetheeTripwire(0, position, owner);

					if (isPlayerControlled)
					{
						// A player wire lasts brickheight frames, the same as the delay before the
						// next wire; an enemy wire lasts 120 updates.
						wire.timer = brickheight;
					}
					else
					{
						wire.timer = 2 * 60;
					}
					wire.shotid = shotid;
					wire.isPlayerControlled = isPlayerControlled;
					tripwiredelay = brickheight;
				}

				if (type == ZerynexMissile.Type.Lightning && wire != null)
				{
					// Outside Mission mode the wire end goes to whichever copy of the missile lies
					// nearest the wire's GetPos2 point. Copies are shifted by playwidth, and also
					// by playheight when loopvertically is set. E.g. with playwidth 800, a missile
					// at X 790 and GetPos2 at X 10, the copy at X -10 is 20 away rather than 780,
					// so it becomes the goal.
					Vector2 goal = position;

					if (gamemode != GameMode.Mission)
					{
						float mindistsq = DistanceSq(wire.GetPos2(), goal);

						for (int i = -1; i <= 1; i++)
						{
							if (i == 0 || loopvertically)
							{
								for (int q = -1; q <= 1; q++)
								{
									Vector2 result = position + new Vector2(q * playwidth, i * playheight);

									float distsq = DistanceSq(wire.GetPos2(), result);

									if (distsq < mindistsq)
									{
										goal = result;
										mindistsq = distsq;
									}
								}
							}
						}
					}

					// The goal is passed relative to GetPos2, not as an absolute position.
					wire.MoveEndPosition(goal - wire.GetPos2());

				}

				tripwiredelay--;



				// Exponential ease: from 0.5 the first step adds (0.7-0.5)/20 = 0.01, and the
				// remaining gap shrinks by 5% each frame.
				scale += (.7f - scale) / 20f;
				time += 1f / 15f;

				Vector2 goaldir;

				// Enemy shots chase the player; when the player controls a FortressVirs, the aim
				// point is offset by (-140,-400) from the player.
				if (player.alive && !isPlayerControlled)
				{
					if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs)
					{
						goaldir = player.position + new Vector2(-140, -400) - position;
					}
					else
					{
						goaldir = player.position - position;
					}
				}
				else if (isPlayerControlled)
				{
					Vector2 target = Vector2.Zero;
					// Squared search radius, compared against squared distances: at camerazoom 2
					// the radius is 250, so the limit is 62500.
					float targetting = 500 / camerazoom * (500 / camerazoom);

					foreach (Enemy enemy in enemies)
					{
						// Eligible targets are hostile, not invincible, shadowmetal, spawning,
						// idle or ignoring homing, lie within the horizontal screen span, are not
						// the enemy the player controls, and have not yet been hit by this shotid.
						if (!enemy.invincible && !enemy.shadowmetal && !enemy.spawning && !enemy.isFriendly && enemy.isEnemy && enemy.position.X >= 0 && enemy.position.X < screenwidth / camerazoom &&
							player.enemycontrolling != enemy && !enemy.ignoreHoming && !enemy.donothing && !enemy.hitby.Contains(shotid))
						{
							float discheck = Math.Abs(DistanceSq(enemy.position, position));
							if (discheck < targetting)
							{
								targetting = discheck;

								if (enemy is FortressVirs)
								{
									target = enemy.position + new Vector2(-140, -350);
								}
								else
								{
									target = enemy.position;
								}
							}
						}
					}

					// Zero marks that no target was found; the missile then uses its current
					// velocity as the goal direction.
					if (target != Vector2.Zero)
					{
						goaldir = AngleToVector(AngleTo(position, target));
					}
					else
					{
						goaldir = speed;
					}
				}
				else
				{
					// Neither player-alive nor player-controlled: keep flying along the current
					// facing.
					goaldir = AngleToVector(angle);
				}

				// Normalizing before the time scaling below means time alone sets the goal speed.
				goaldir.Normalize();

				// Enemy shots snap to face the average of velocity and goal direction; player
				// shots turn a tenth of the gap per frame, and WrapAngle keeps that gap within -π
				// to π so the turn takes the short way round.
				if (!isPlayerControlled)
				{
					angle = AngleTo(Vector2.Zero, (speed + goaldir) / 2);
				}
				else
				{
					angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, (speed + goaldir) / 2) - angle) / 10f;
				}

				// Goal speed equals elapsed time: after 30 updates time is 2, so the target speed
				// is 2, or 4 for a player-controlled Lightning missile.
				goaldir *= time;

				if (type == Type.Lightning && isPlayerControlled)
				{
					goaldir *= 2f;
				}

				// For the first 15 updates velocity closes 1/20 of the gap per frame; after that
				// the divisor is 50 + 15·time, e.g. 80 at time 2, so steering grows slower and
				// turns grow wider late in flight.
				if (time < 1)
				{
					speed += (goaldir - speed) / 20f;
				}
				else
				{
					speed += (goaldir - speed) / (50f + time * 15);
				}

				// Tail offset: 16 units behind the facing, scaled with the sprite.
				Vector2 vec = AngleToVector(angle) * -16f * scale;

				if (!leetheeshot)
				{
					ParticleSp s2 = new ParticleSp(ParticleSpType.Fire);
					s2.position = position + vec + Main.AngleToVector(Main.RandAngle()) * 3 + Main.AngleToVector(angle) * -5;
					s2.speed = Main.AngleToVector(angle) * ((float)rand.NextDouble() * 3f + 1f);
					s2.scale = new Vector2(.8f, .5f);
					s2.scaleadd = new Vector2(0, -.025f);
					s2.deletetime = 20;
					s2.angle = angle;
					s2.layer = 0;
					// Fire trail particles live twice as long, start twice as big, stay in place
					// and shrink four times more slowly.
					if (type == Type.Fire)
					{
						s2.deletetime *= 2;
						s2.scale *= 2;
						s2.scaleadd /= 4;
						s2.speed = Vector2.Zero;
						if (isPlayerControlled)
						{
							s2.SetFireColor(ParticleSp.FireColor.Purple);
							s2.color = new Color(1, 1, 1, 0.1f);
						}
					}
					// On even frames a Fire missile tints the tail particle, then reuses s2 for a
					// flare ahead of the nose; its X scale drops by 2/20 = 0.1 per frame, so it
					// reaches zero width at the end of its 20-frame life.
					if (type == Type.Fire && frame % 2 == 0)
					{
						if (isPlayerControlled)
						{
							s2.color = new Color(1, 1, 1, 0.1f);
						}
						else
						{
							s2.color = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
						}
						s2 = new ParticleSp(ParticleSpType.Fire);
						s2.position = position + Main.AngleToVector(angle) * 8;
						s2.speed = speed / 2;
						s2.deletetime = 20;
						s2.scale = Vector2.One * 2f;
						s2.scaleadd = new Vector2(-s2.scale.X, 0) / s2.deletetime;
						s2.angle = RandAngle();
						s2.color = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
						// Among these even frames, those that are multiples of 10 (0, 10, 20, ...)
						// keep the default layer.
						if (frame % 10 > 0)
						{
							s2.layer = 0;
						}
						if (isPlayerControlled)
						{
							s2.SetFireColor(ParticleSp.FireColor.Purple);
							s2.color = new Color(1, 1, 1, 0.3f);
						}
					}
				}

				// Every fourth frame a Fire missile drops an ExchikkeShot at its tail, moving
				// along the backward unit direction plus a random offset, all divided by 3, and
				// inheriting shotid and control side.
				if (type == Type.Fire && frame % 4 == 0)
				{
					ExchikkeShot bh = new ExchikkeShot(0, position + vec, (AngleToVector(AngleTo(Vector2.Zero, vec)) + AngleToVector(RandAngle()) * RandUnit()) / 3f, owner);
					bh.isPlayerControlled = isPlayerControlled;
					if (isPlayerControlled)
					{
						bh.fire.SetFireColor(ParticleSp.FireColor.Purple);
						bh.fire.color = new Color(1, 1, 1, 0.3f);
					}
					else
					{
						bh.fire.color = new Color(1, (float)rand.NextDouble()*0.5f+0.5f, (float)rand.NextDouble()*0.5f+0.5f);
					}
					bh.shotid = shotid;
					bh.timer = 50;
					bh.reflectdamage = 15;
				}

				base.Update();

				bool del = false;

				if (!isPlayerControlled)
				{
					if (type == Type.Lightning)
					{
						collisioninfo.Add("electric:1");
					}
					// Only a result of 2 from the player collision marks the shot for deletion.
					if (CollisionRadiusPlayer(position, 10, 10, owner) == 2) { del = true; }
				}
				else
				{
					if (owner is Dengrahx)
					{
						collisioninfo.Add("dengrahx:1");
					}
					// Player shots delete on any nonzero enemy collision result; the direction
					// argument is the unit vector of the current velocity.
					if ((int)CollisionRadiusEnemy(position, 15, 20, shotid, shottypes, false, 2, AngleToVector(AngleTo(Vector2.Zero, speed))) != 0)
					{
						del = true;
					}
				}

				// Every 5 frames a leetheeshot emits a bolt whose colour cycles red, black, yellow
				// as frame/5 mod 3 runs 0, 1, 2.
				int timing = 5;

				if (leetheeshot && frame % timing == 0)
				{
					ParticleSp li = new ParticleSp(ParticleSpType.Lightning);
					Vector2 dif = Main.AngleToVector(Main.RandAngle()) * 20;
					li.position = position + dif;
					li.position2 = position - dif;
					li.speed = speed;
					li.speed2 = speed;
					li.deletetime = 5;
					li.laserwidth *= 2;
					li.layer = 0;
					if (frame / timing % 3 == 0)
					{
						li.colortarget = new Color(0xFF, (byte)0, (byte)0);
					}
					else if (frame / timing % 3 == 1)
					{
						li.colortarget = new Color((byte)0, (byte)0, (byte)0);
					}
					else
					{
						li.colortarget = new Color(0xff, 0xff, (byte)0);
					}
				}

				// && binds tighter than ||, so the nose terrain probe counts only after frame 40,
				// while terrain at the centre, a collision, time above 80/3 or frame above 600
				// ends the shot at once.
				if (TerrainCheckCamera(position) || TerrainCheckCamera(position + Main.AngleToVector(angle) * 8) && frame > 40 || del || time > 80 / 3f || frame > 10 * 60)
				{
					delete = true;
					// Blast size is 40 for Normal and 70 for Fire and Lightning. Spread and shake
					// scale by size/95 and volume by size/50: size 70 gives shake 20·70/95 ≈ 14.7
					// and volume min(1.4,1)·0.75 = 0.75, while size 40 gives volume 0.8·0.75 =
					// 0.6.
					float size = 40;
					if (type == Type.Fire || type == Type.Lightning)
					{
						size = 70;
					}

					Main.CheckIfExplosionCreatesLavaPillar(position);

					if (!leetheeshot)
					{

						for (int i = 0; i < 25; i++)
						{
							// Random point within 70·size/95 of the centre; each particle flies
							// outward at a tenth of that offset and shrinks from 3 to 0 over a
							// random life of 8 to 19 frames.
							Vector2 vec2 = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * 70 * (size / 95f);
							ParticleSp s2 = new ParticleSp(ParticleSpType.Fire);
							s2.position = position + vec2;
							s2.speed = vec2 / 10f;
							s2.scale = Vector2.One * 3;
							int num2 = Main.rand.Next(8, 20);
							s2.scaleadd = -Vector2.One * 3 / num2;
							s2.deletetime = num2;
						}

						DestroyTerrainCircle(position, (int)size, 7, 3);
						Main.ShakeScreen(10, 20f * (size / 95f));
						Sound.Play("explode2", MathHelper.Clamp(size / 50, 0, 1) * .75f, Main.RandUnit() * .3f - .4f, true, position);
					}
					else
					{

						// Ten bolts burst from the centre, each with opposite end speeds so it
						// stretches both ways, coloured by i mod 3 in the same cycle as the flight
						// bolts.
						for (int i = 0; i < 10; i++)
						{
							ParticleSp li = new ParticleSp(ParticleSpType.Lightning);
							li.position = position ;
							li.position2 = position ;
							li.speed = Main.AngleToVector(Main.RandAngle()) * Main.rand.Next(1,4);
							li.speed2 = -li.speed;
							li.deletetime = Main.rand.Next(5, 15);
							li.laserwidth *= 5;
							if (i % 3 == 0)
							{
								li.colortarget = new Color(0xFF, (byte)0, (byte)0);
							}
							else if (i % 3 == 1)
							{
								li.colortarget = new Color((byte)0, (byte)0, (byte)0);
							}
							else
							{
								li.colortarget = new Color(0xff, 0xff, (byte)0);
							}
						}

						DestroyTerrainCircle(position, (int)size, 7, 3);
						Main.ShakeScreen(10, 20f * (size / 95f));
						Sound.Play("lightning", MathHelper.Clamp(size / 50, 0, 1) * .75f, 1f, true, position);
					}

					// Fire adds a second explosion sound at pitch offset +0.4 instead of -0.4, a
					// repeat enemy collision at the blast point for player shots, and two fire
					// explosions sized 10 and 20.
					if (type == Type.Fire)
					{
						Sound.Play("explode2", MathHelper.Clamp(size / 50, 0, 1) * .75f, Main.RandUnit() * .3f + .4f, true, position);
						if (isPlayerControlled)
						{
							CollisionRadiusEnemy(position, 15, 20, shotid, shottypes, false, 2, AngleToVector(AngleTo(Vector2.Zero, speed)));
						}

						for (int i = 0; i < 2; i++)
						{
							ParticleFireExplosion e = new ParticleFireExplosion(position, Vector2.Zero, 10 + i * 10, 1, 4, Color.Red, Color.Yellow, Color.White, false);
						}
					}
				}

				// frame advances last, so every check above sees 0 during the first Update.
				frame++;
			}

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
			{
				// Only Normal missiles draw here; the other types and leetheeshot draw through an
				// effect in DrawSpecial.
				if (type == Type.Normal)
				{
					DrawBasicLooped(spriteBatch, tex, position, rect, angle + MathHelper.ToRadians(180f), Vector2.One * scale, Color.White);
				}
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
			{
				// Falls back to sprite 37 of the shared array when the missile was built without a
				// texture.
				if (tex == null)
				{
					tex = texture[37];
				}

				// Two copies of one 32x32 cell turn 0.1 radian per frame, half a turn apart. On
				// Shadow backgrounds enemyEffect is always used; otherwise it is used on 4 of
				// every 8 frames, with the tint alternating every 8 frames, which makes the sprite
				// blink.
				if (leetheeshot)
				{
					Effect e = Main.enemyEffectH;
					Color c = new Color((byte)0, (byte)255, (byte)255, (byte)255);
					if (bg.backgroundType == BackgroundType.Shadow)
					{
						e = Main.enemyEffect;
					}
					else if (frame % 8 < 4)
					{
						e = Main.enemyEffect;
						if (frame % 16 < 8)
						{
							c = new Color((byte)128, (byte)200, (byte)255, (byte)100);
						}
						else
						{
							c = Color.TransparentWhite;
						}
					}
					// The method opens and closes its own SpriteBatch, and the batch, effect and
					// first pass must be begun and ended in nested order.
					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
					e.Begin();
					e.CurrentTechnique.Passes[0].Begin();


					DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(160, 64, 32, 32), frame / 10f + (float)Math.PI, Vector2.One * scale * 2f, c);
					DrawBasicLooped(spriteBatch, shottexture, position, new Rectangle(160, 64, 32, 32), frame / 10f, Vector2.One * scale * 2f, c);

					e.CurrentTechnique.Passes[0].End();
					e.End();
					spriteBatch.End();
				}
				else if (type != Type.Normal)
				{
					Effect e = Main.TankEffect;

					// anim runs from 0 to 1 every 300 frames, e.g. 0.5 at frame 450; these
					// parameters are set on TankEffect even when e switches to enemyEffect.
					TankEffect.Parameters["anim"].SetValue((frame / 300f) % 1f);
					TankEffect.Parameters["alpha"].SetValue(1);
					if (bg.backgroundType == BackgroundType.Shadow)
					{
						e = Main.enemyEffect;
					}

					{
						spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
						e.Begin();
						e.CurrentTechnique.Passes[0].Begin();


						DrawBasicLooped(spriteBatch, tex, position, rect, angle + MathHelper.ToRadians(180), Vector2.One * scale, Color.White);


						e.CurrentTechnique.Passes[0].End();
						e.End();
						spriteBatch.End();
					}
				}
			}
		}

		/// <summary>
		/// Straight-moving wave that lives Time updates, moves 5·speed per update, and tests player
		/// hits at its centre and 35 units to each side across its path.
		/// </summary>
		public class ZerynexShockwave : EnemyShot
		{
			private int time;
			private float angle;
			private float perpendicularangle;

			private int frame;

			public ZerynexShockwave(Vector2 pos, Vector2 spd, int Time, Enemy Owner)
			{
				if (Owner is Zerynex)
				{
					Sound.Play("glock", .8f, 0, true, pos);
				}

				// Twenty burst particles with random hues; for a Zerynex owner each takes a random
				// 128-pixel cell at Y 384 or 256, inset by 2 pixels on each side.
				for (int i = 0; i < 20; i++)
				{
					Vector2 vec = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 5;
					Particle p = new Particle(pos, vec, 2, 2f, 0f, Color.TransparentWhite, Main.HSV((float)rand.NextDouble(), 1, 1, 1), Main.RandUnit() * 5f, rand.Next(30, brickheight), new Vector2(1, 1), new Vector2(1, 1), Main.RandUnit(), 0);
					if (Owner is Zerynex)
					{
						p.rect = new Rectangle(468, 256, 128, 128);
						p.rect.Inflate(-2, -2);
						p.rect = new Rectangle(468, 384 - 128 * rand.Next(0, 2), 128, 128);
						p.rect.Inflate(-2, -2);
					}
				}

				position = pos;
				speed = spd;
				time = Time;
				owner = Owner;

				angle = Main.AngleTo(Vector2.Zero, speed);
				// Perpendicular to travel; used to place the side hit probes.
				perpendicularangle = angle + MathHelper.ToRadians(90f);

				frame = 0;

				Init();
			}

			public override void Init()
			{
				base.Init();
			}

			public override void Update()
			{
				// Fraction of life used; with time 30 the wave deletes at frame 30, before
				// emitting anything that frame.
				float percent = (float)frame / time;
				if (percent >= 1)
				{
					delete = true;
					return;
				}
				// Two wind streaks per frame for a Zerynex owner, four otherwise, placed 40
				// speed-lengths ahead; green for Zerynex, magenta otherwise.
				for (int i = 0; i < ((owner is Zerynex) ? 2 : 4); i++)
				{
					ParticleSp p = new ParticleSp(ParticleSpType.Wind);
					p.position = position + speed * 40;
					p.position2 = p.position;
					p.speed = speed * 5;
					p.speed2 = -speed * 2;
					p.laserwidth *= 10;
					p.deletetime = 1;

					if (owner is Zerynex)
					{
						p.colortarget = new Color(0f, 1f, 0f);
						p.laserwidth *= 0.85f;
					}
					else
					{
						p.colortarget = new Color(1f, 0f, 1f);
					}
					p.customlasercolor = true;
				}

				if (owner is Zerynex)
				{
					Particle p = new Particle(position, Main.RotateVectorAroundPoint(new Vector2(Main.RandUnit() * 5f, Main.RandUnit() * 3f), Vector2.Zero, angle), 14, 0.7f, 0f, Main.HSV(Main.RandUnit() / 10f, 0.5f, 1f, 1f), Color.TransparentWhite, Main.RandUnit() * 10f, brickheight, new Vector2(1f, 1f), new Vector2(1f, 1f), angle + Main.RandUnit() / 20f, 5);
					p.rect = new Rectangle(468, 384, 128, 128);
					p.rect.Inflate(-2, -2);
				}
				else
				{
					Particle p = new Particle(position, Main.RotateVectorAroundPoint(new Vector2(Main.RandUnit() *5f, Main.RandUnit() * 3f), Vector2.Zero, angle), 14, 0.7f, 1, Main.HSV(Main.RandUnit() / 10f + 0.3f, 0.5f, 1f, 1f), Color.TransparentWhite, Main.RandUnit() * 10f, brickheight, new Vector2(1f, 1f), new Vector2(1f, 1f), angle + Main.RandUnit() / 20f, 5);
					p = new Particle(position, Main.RotateVectorAroundPoint(new Vector2(Main.RandUnit() * 5f, Main.RandUnit() * 3f), Vector2.Zero, angle), 8, 0.7f, 0f, Main.HSV(Main.RandUnit() / 10f + 0.3f, 0.5f, 1f, 1f), Color.TransparentWhite, Main.RandUnit() * 10f, 50, new Vector2(1f, 1f), new Vector2(1f, 1f), angle + Main.RandUnit() / 20f, 5);
				}

				// Three probes 35 units apart along the perpendicular, each of radius 40, span
				// about 150 units across the wave.
				CollisionRadiusPlayer(position, 40, 10, owner);
				CollisionRadiusPlayer(position + Main.AngleToVector(perpendicularangle)*35, 40, 10, owner);
				CollisionRadiusPlayer(position - Main.AngleToVector(perpendicularangle)*35, 40, 10, owner);

				if (owner is Zerynex)
				{
					// Zerynex waves also test other enemies, passing a random value from 2 to 5
					// and the direction (0,-1).
					CollisionRadiusEnemy(position, 40, 3, shotid, new int[0], false, 2 + (float)rand.NextDouble() * 3, new Vector2(0, -1));
				}

				position += speed * 5;

				frame++;

			}

			/// <summary>
			/// Wave segment: on its first update it emits side particles; then, for the first 80%
			/// of its life, a single 20-radius probe alternates between the two sides of its line
			/// and reaches outward as percent squared.
			/// </summary>
			private class ZerynexShockwavePart : EnemyShot
			{
				
				private int time;
				private float angle;
				private float perpendicularangle;
				private float size;

				private int frame;

				private int damage;

				public ZerynexShockwavePart(Vector2 pos, Vector2 spd, float Size, int Time, int Damage, int Shotid, Enemy Owner)
				{
					damage = Damage;
					position = pos;
					speed = spd;
					size = Size;
					// Size is pulled halfway toward 1: 3 becomes 2 and 0 becomes 0.5; a Zerynex
					// owner then doubles it.
					size = MathHelper.Lerp(size, 1, 0.5f);
					owner = Owner;
					if (owner is Zerynex)
					{
						size *= 2;
					}
					time = Time;

					angle = Main.AngleTo(Vector2.Zero, speed);
					perpendicularangle = angle + MathHelper.ToRadians(90f);

					frame = 0;
					shotid = Shotid;

					Init();
				}

				public override void Init()
				{
					base.Init();
				}

				public override void Update()
				{

					float percent = (float)frame / time;

					if (frame == 0)
					{
						// q = 1 and 2 make two layers whose particles last time and 2·time updates
						// and spread proportionally wider.
						for (int q = 1; q < 3; q++)
						{
							if (owner is Zerynex)
							{
								for (int i = 0; i < 2; i++)
								{
									ParticleSp p = new ParticleSp(ParticleSpType.Wind);
									p.position = position;
									p.position2 = p.position;
									p.speed = speed;
									p.speed2 = -speed;
									p.laserwidth *= 7;
									p.deletetime = 1;

									p.colortarget = new Color(0f, 1f, 0f);
									p.customlasercolor = true;
								}
							}
							else
							{
								Particle p = new Particle(position, Vector2.Zero, 2, 0f, size * 15, Main.HSV(Main.RandUnit() / 10f + 0.3f, 0.5f, 1f, 1f), Color.TransparentBlack, Main.RandUnit(), time * q, new Vector2(0, 1), new Vector2(0.5f, 1), angle + Main.RandUnit() / 20f);
							}

							for (int i = -1; i <= 1; i += 2)
							{
								for (int j = 0; j < 1; j++)
								{
									// Sideways scatter along the perpendicular, scaled by q, size
									// and random factors, plus a small horizontal jitter.
									Vector2 vec = Main.AngleToVector(perpendicularangle) * q * i * size * (float)rand.NextDouble() * 4f * (1f + Main.RandUnit() / 5f);
									vec.X += Main.RandUnit()*2f;
									if (!(owner is Zerynex))
									{
										Particle p = new Particle(position, vec, 14, 1f, 0, Main.HSV(Main.RandUnit() / 10f + 0.3f, 0.5f, 1f, 1f), Color.TransparentWhite, Main.RandUnit() * 10f, time * q, new Vector2(1f, 1f), new Vector2(1f, 1f), angle + Main.RandUnit() / 20f, 5);
										// Constant deceleration that brings the particle's
										// velocity to zero after time·q updates, matching its
										// life.
										p.acceleration = -vec/(time*q);

										p = new Particle(position, vec, 8, 2f, 0, Main.HSV(Main.RandUnit() / 10f + 0.3f, 0.5f, 1f, 1f), Color.TransparentWhite, Main.RandUnit() * 10f, (int)(time*q*0.4f), new Vector2(1f, 1f), new Vector2(1f, 1f), angle + Main.RandUnit() / 20f, 5);
									}
								}
							}
						}

					}

					if (percent >= 1)
					{
						delete = true;
						return;
					}

					// dirnx is -1 on even frames and +1 on odd ones. The reach is
					// percent²·size·130, e.g. 65 units for size 2 at percent 0.5; probes stop at
					// 80% of life and never run when damage is 0.
					if (damage > 0 && percent < 0.8f)
					{
						int dirnx = ((frame % 2) * 2 - 1);
						Vector2 vec = position + Main.AngleToVector(perpendicularangle) * percent*percent * size * 130 * dirnx;
						CollisionRadiusPlayer(vec, 20, damage, owner);
						if (owner is Zerynex)
						{
							CollisionRadiusEnemy(vec, 20, 1, shotid, new int[0], false, (float)rand.NextDouble() * 2 + 3, new Vector2(0, dirnx), owner);
						}
					}



					// Counted after the frame-0 burst, so the particle spawn runs only once.
					frame++;

				}
			}
		}

		public partial class ArikanS : Enemy
		{
			private Texture2D[] tex;
			private int animation;
			private float animframe;
			private int waitingtime;

			private float gemanimation;

			public bool onground;
			public bool onPlatform;
			public bool hasDoubleJump;

			public AstralBlade astral;
			public Font font;

			public bool poweredup;

			public Action action;
			private int actiontimer;

			AstralBlade.SwordTypeOverride nextattack;

			private float stunpercent;

			private int numpixelsonground;

			private int randomattacktimer;

			private int normalattackdelay;

			bool semiinvincible;

			private int bgeffectbackup;

			private bool normaldeath;

			private bool skippedAstral;

			private int deadframes;
			private bool shouldbedead;

			private bool playedCutscene;
		}
	}
}
