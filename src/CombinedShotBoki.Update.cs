/*
 * Advances one CombinedShotBoki shot by a single frame. It counts down its lifetime, moves it,
 * shapes its path, picks its sprites and colors, spawns effect particles, tests it against enemies
 * and ages its acceleration timer. Behavior is selected by the boolean array typesb and, in
 * places, by the parallel integer arrays types/typesmod and the originalshottypes collection.
 * position2 is the base path point that speed advances; position is the drawn and collision point,
 * derived from position2 plus any wave displacement. Setting delete does not stop the method, so
 * the rest of the frame still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
	public partial class Main : Game
	{
		public partial class CombinedShotBoki : PlayerShot
		{
			public override void Update()
			{
				UnderwaterCheck(true);
				// timer falls by one each frame. Later code uses timer % n to space out effects,
				// and treats 300 - timer as elapsed frames for the spiral and for one color blend.
				timer--;
				if (typesb[4] && !delete)
				{
					// The spiral combination skips the wave distance check. delete was false
					// before this check, so if it is true afterwards, CheckWaveDistance set it. A
					// typesb[2] shot then collides and returns early, skipping movement and
					// drawing for this frame.
					if (!typesb[2] || !originalshottypes.Contains(3))
					{
						CheckWaveDistance();
						if (typesb[2] && delete)
						{
							Collision(true);
							return;
						}
					}
				}
				// Leaving the top by more than 200 pixels ends the shot only when it does not wrap
				// vertically.
				if (timer <= 0 || (position.Y < -200f && !loopvertically))
				{
					delete = true;
				}
				bool spiralMotion = typesb[2] && typesb[4] && originalshottypes.Contains(3);
				float speedMultiplier = 1f;
				// The terrain speed factor applies only to typesb[4] shots without typesb[9].
				// Spiral shots keep 1, others get 1.2 when TerrainCheckCamera is true and 0.7
				// otherwise.
				if (typesb[4] && !typesb[9])
				{
					if (spiralMotion)
					{
						speedMultiplier = 1f;
					}
					else
					{
						if (TerrainCheckCamera(position2))
						{
							speedMultiplier = 1.2f;
						}
						else
						{
							speedMultiplier = 0.7f;
						}
					}
				}
				// This stacks on the terrain factor, for example 1.2 * 1.8 = 2.16.
				if (IsWeather(WeatherEffect.Sunny) && typesb[7])
				{
					speedMultiplier *= 1.8f;
				}
				// Movement is split into sixths so terrain is sampled at five intermediate points.
				// The five sixths in the loop plus the final sixth add up to one full step. For
				// example, speed (12,0) with acceltimer 1 and multiplier 1 moves 2 pixels per
				// substep, 12 in all.
				if (typesb[8] || typesb[9])
				{
					bool hitTerrain = false;
					for (int i = 0; i < 5; i++)
					{
						// After the first terrain hit, remaining substeps are skipped unless both
						// typesb[4] and typesb[8] are set.
						if (!hitTerrain || (typesb[4] && typesb[8]))
						{
							position2 += speedMultiplier * (speed * MathHelper.Clamp(acceltimer, 0f, 1f)) / 6f;
							// The lookup point is shifted left by camera first. A nonzero byte
							// counts as terrain, but plasmabased shots pass through values of 32
							// and above.
							byte terrain = TerrainCheckSpecific(position2 - new Vector2((float)camera, 0f));
							if (terrain > 0 && (terrain < 32 || !plasmabased))
							{
								// hitTerrain makes Collision(false) fire at most once per frame.
								// Every free substep calls NotCollision.
								if (!hitTerrain)
								{
									Collision(false);
									hitTerrain = true;
								}
							}
							else
							{
								NotCollision();
							}
						}
					}
					// The last sixth is skipped after a hit, unless typesb[4] is set.
					if (!hitTerrain || typesb[4])
					{
						position2 += speedMultiplier * (speed * MathHelper.Clamp(acceltimer, 0f, 1f)) / 6f;
					}
					if (!rotategraphic)
					{
						angle = (float)Math.Atan2((double)speed.Y, (double)speed.X);
					}
					else
					{
						// Spinning sprites turn in proportion to horizontal speed instead of
						// facing their heading.
						angle += 0.05f * (speed.X * MathHelper.Clamp(acceltimer, 0f, 1f));
					}
				}
				else
				{
					if (spiralMotion)
					{
						// Spiral shots face along their actual frame-to-frame motion, because the
						// spiral offset added below is not part of speed.
						angle = AngleTo(positionabsolute, positionabsolutelastframe);
					}
					else if (!rotategraphic)
					{
						angle = (float)Math.Atan2((double)speed.Y, (double)speed.X);
					}
					else
					{
						angle += 0.05f * speed.X;
					}
					position2 += speedMultiplier * (speed * MathHelper.Clamp(acceltimer, 0f, 1f));
				}
				// Under this flag combination, position2 is wrapped through Loop before the wave
				// offset is built on it.
				if (typesb[8] && !typesb[9] && !typesb[0])
				{
					position2 = Loop(position2);
				}
				if (spiralMotion)
				{
					// Spiral progress ramps from 0 to 1 over 120 frames, from timer 300 down to
					// 180. The Prev value is the same ramp one frame earlier.
					float spiralProgress = MathHelper.Clamp((float)(300 - timer) / 120f, 0f, 1f);
					float spiralProgressPrev = MathHelper.Clamp((float)(300 - (timer + 1)) / 120f, 0f, 1f);
					// Forward speed points 1.5 radians off startingangle and grows with progress
					// up to a magnitude of 6.
					speed = AngleToVector(startingangle + 1.5f) * MathHelper.Clamp(spiralProgress, 0f, 1f) * 6f;
					// The offset is a point on a circle of radius 500 * progress, turning 1/20
					// radian per frame. Only this frame's change in offset is added, weighted by 1
					// - progress, so the circling fades out as forward motion takes over. For
					// example, at timer 240 progress is 0.5, speed is 3 and the weight is 0.5.
					Vector2 spiralOffset = AngleToVector((float)timer / 20f + startingangle) * spiralProgress * 500f;
					Vector2 spiralOffsetPrev = AngleToVector((float)(timer + 1) / 20f + startingangle) * spiralProgressPrev * 500f;
					position += (spiralOffset - spiralOffsetPrev) * (1f - spiralProgress);
					position2 += (spiralOffset - spiralOffsetPrev) * (1f - spiralProgress);
				}
				// Underwater shots with the override use accelunderwater in place of the normal
				// acceleration.
				if (underwater && accelunderwateroverride)
				{
					speed += accelunderwater;
				}
				else
				{
					speed += acceleration;
				}
				// Aura particles spawn every third frame. auraMod comes from the last entry of
				// types that equals 2, or 0 if there is none.
				if (typesb[2] && timer % 3 == 0)
				{
					if (auraparticles == null)
					{
						auraparticles = new List<Particle>();
					}
					int auraMod = 0;
					for (int j = 0; j < types.Length; j++)
					{
						if (types[j] == 2)
						{
							auraMod = typesmod[j];
						}
					}
					Color auraColor = new Color(1f, 0f, 0f);
					if (auraMod == 1)
					{
						auraColor = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 0f);
					}
					if (auraMod == 2)
					{
						auraColor = new Color(0f, 1f, 0f);
					}
					else if (this.color != Color.White)
					{
						auraColor = this.color;
					}
					else if (typesb[5] && !typesb[4] && !typesb[0])
					{
						auraColor = Color.Yellow;
					}
					if (auraMod == 1)
					{
						// rand.Next(0, 2) returns only 0 or 1, so this either keeps the color or
						// replaces it with a new random red-green mix.
						auraColor = Color.Lerp(auraColor, new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 0f), (float)rand.Next(0, 2));
					}
					// The tinted particle and the second particle spawned below are both added to
					// auraparticles.
					Particle particle = new Particle(position, speed, 0, 0f, 1.5f, Color.Lerp(auraColor, Color.White, 0.5f), new Color(auraColor, 0), RandUnit() * 3f, 10, Vector2.One, Vector2.One, angle, 3);
					particle.draw = true;
					particle.colorbias = 0.7f;
					auraparticles.Add(particle);
					if (auraMod == 2)
					{
						new Particle(position + speed, AngleToVector(RandAngle()), 12, radius * 0.03f, 0f, new Color(0.5f, 1f, 0.5f, 1f), new Color(0f, 1f, 0f, 1f), RandUnit() * 4f, rand.Next(10, 40), 5);
						if (timer % 7 == 0)
						{
							Main.ParticleIthirandh particleIthirandh = new Main.ParticleIthirandh(position, 1f, 1f, 1, false, 30, new Color(0f, 1f, 0f), true, SpriteBlendMode.Additive);
							Main.particles.Remove(particleIthirandh);
							Main.particlesunder.Add(particleIthirandh);
						}
					}
					else
					{
						particle = new Particle(position, speed, 0, 0f, 1f, Color.White, new Color(auraColor, 0), RandUnit() * 3f, 10, Vector2.One, Vector2.One, angle, 3);
						particle.draw = true;
						particle.colorbias = 0.7f;
						auraparticles.Add(particle);
					}
				}
				// Every aura particle is pinned to the shot each frame. This method only adds to
				// the list and never trims it.
				if (auraparticles != null)
				{
					for (int k = 0; k < auraparticles.Count<Particle>(); k++)
					{
						auraparticles[k].position = position;
					}
				}
				if (typesb[4] && typesb[5] && acceleration.Y != 0f)
				{
					angle = (float)Math.Atan2((double)speed.Y, (double)speed.X);
				}
				// startingangle follows the velocity here, so the wave below is laid across the
				// current heading.
				if (typesb[8] && typesb[5] && typesb[4])
				{
					startingangle = (float)Math.Atan2((double)speed.Y, (double)speed.X);
				}
				// waveoffset is an angle in degrees. It advances 14 per frame, or a net 7 for
				// typesb[0] without typesb[4]. In that case it is capped at 90, where the sine
				// stays at its peak of 1.
				if ((typesb[0] || typesb[4]) && typesb[5])
				{
					waveoffset += 14;
					if (typesb[0] && !typesb[4])
					{
						waveoffset -= 7;
					}
					if (typesb[0] && !typesb[4] && waveoffset > 90)
					{
						waveoffset = 90;
					}
					// The displacement is sin(waveoffset) * wavesize * 50 pixels. For example,
					// waveoffset 90 with wavesize 1 gives 50, or 75 after one of the 1.5 boosts
					// below.
					float waveDisplacement = (float)Math.Sin((double)MathHelper.ToRadians((float)waveoffset)) * wavesize * 50f;
					lastposition = position;
					if (typesb[4] && typesb[5] && typesb[9])
					{
						waveDisplacement *= 1.5f;
					}
					if (typesb[0] && typesb[5])
					{
						waveDisplacement *= 1.5f;
					}
					// The displacement is applied perpendicular to startingangle (startingangle +
					// 90°), added to position2.
					position = position2 + new Vector2((float)(waveDisplacement * Math.Cos((double)(startingangle + MathHelper.ToRadians(90f)))), (float)(waveDisplacement * Math.Sin((double)(startingangle + MathHelper.ToRadians(90f)))));
					if (typesb[8] && !typesb[9] && !typesb[0])
					{
						position = Loop(position);
					}
					if (typesb[0])
					{
						// Homing turns angle by a fraction of HomingAngle (1/8 with typesb[9],
						// otherwise 1/11), then rebuilds speed at the same magnitude along the new
						// angle.
						float homingTurn = HomingAngle(position, angle, 1f, 150f, shotid);
						if (homingTurn != 0f)
						{
							float currentSpeed = (float)Math.Sqrt((double)(speed.X * speed.X + speed.Y * speed.Y));
							if (typesb[9])
							{
								angle += homingTurn / 8f;
							}
							else
							{
								angle += homingTurn / 11f;
							}
							speed = new Vector2((float)Math.Cos((double)angle) * currentSpeed, (float)Math.Sin((double)angle) * currentSpeed);
						}
					}
				}
				else if (typesb[1] && !typesb[5] && !typesb[8] && !typesb[9])
				{
					// In this wave the phase advances 5° per frame, a full cycle every 72 frames.
					// wavesize grows by 1 per frame up to 60, so the swing reaches ±60 pixels.
					waveoffset += 5;
					wavesize = MathHelper.Clamp(wavesize + 1f, 0f, 60f);
					float waveDisplacement = (float)Math.Sin((double)MathHelper.ToRadians((float)waveoffset)) * wavesize;
					lastposition = position;
					position = position2 + new Vector2((float)(waveDisplacement * Math.Cos((double)(startingangle + MathHelper.ToRadians(90f)))), (float)(waveDisplacement * Math.Sin((double)(startingangle + MathHelper.ToRadians(90f)))));
					if (!rotategraphic)
					{
						// The heading comes from this frame's change in drawn position, so the
						// sprite follows the wave.
						angle = (float)Math.Atan2((double)(position.Y - lastposition.Y), (double)(position.X - lastposition.X));
					}
					else
					{
						angle += 0.05f * direction;
					}
				}
				else
				{
					// Homing runs every second frame. The divisor is 4, 3 or 8 depending on which
					// of typesb[3], typesb[2] or typesb[7] is paired with typesb[8]. Speed
					// magnitude is kept.
					if (typesb[0] && !typesb[1] && timer % 2 == 0)
					{
						float homingTurn;
						if (typesb[8] && typesb[3])
						{
							homingTurn = HomingAngle(position, angle, 0.5f, 150f, shotid) / 4f;
						}
						else if (typesb[8] && typesb[2])
						{
							homingTurn = HomingAngle(position, angle, 0.5f, 150f, shotid) / 3f;
						}
						else if (typesb[8] && typesb[7])
						{
							homingTurn = HomingAngle(position, angle, 0.5f, 150f, shotid) / 3f;
						}
						else
						{
							homingTurn = HomingAngle(position, angle, 0.5f, 150f, shotid) / 8f;
						}
						if (homingTurn != 0f)
						{
							float currentSpeed = (float)Math.Sqrt((double)(speed.X * speed.X + speed.Y * speed.Y));
							angle += homingTurn;
							speed = new Vector2((float)Math.Cos((double)angle) * currentSpeed, (float)Math.Sin((double)angle) * currentSpeed);
						}
					}
					// Without a wave, the drawn point is the base path point.
					position = position2;
				}
				// Finds the nearest eligible enemy collision point within 300 pixels (90000 is 300
				// squared). Each enemy's collisionoffset entries are checked separately, and
				// enemies that are on-screen horizontally and not excluded by the listed flags or
				// hitby count.
				if (typesb[0] && typesb[1] && enemies.Count<Enemy>() > 0)
				{
					Vector2 nearestTarget = Vector2.Zero;
					float nearestDistanceSq = 90000f;
					foreach (Enemy enemy in enemies)
					{
						for (int l = 0; l < enemy.collisionoffset.Count<Vector2>(); l++)
						{
							if (!enemy.invincible && !enemy.shadowmetal && !enemy.spawning && !enemy.isFriendly && enemy.isEnemy && enemy.position.X >= 0f && enemy.position.X < (float)screenwidth && player.enemycontrolling != enemy && !enemy.ignoreHoming && !enemy.donothing && !enemy.hitby.Contains(shotid))
							{
								float distanceSq = (float)Math.Abs(DistanceSq(enemy.position + enemy.collisionoffset[l], position));
								if (distanceSq < nearestDistanceSq)
								{
									nearestDistanceSq = distanceSq;
									nearestTarget = enemy.position + enemy.collisionoffset[l];
								}
							}
						}
					}
					if (nearestDistanceSq < 90000f)
					{
						// A locked target shrinks a large wave by 2 per frame, but never below 25.
						if (wavesize > 25f)
						{
							wavesize = MathHelper.Clamp(wavesize - 2f, 25f, 60f);
						}
						float targetAngle = (float)Math.Atan2((double)(nearestTarget.Y - position.Y), (double)(nearestTarget.X - position.X));
						// The pull toward the target is 1 at zero distance and falls linearly to 0
						// at 300 pixels. For example, a target 150 pixels away adds a push of 0.5.
						float pull = MathHelper.Lerp(1f, 0f, (float)Math.Sqrt((double)nearestDistanceSq) / 300f);
						speed.X += (float)Math.Cos((double)targetAngle) * pull;
						speed.Y += (float)Math.Sin((double)targetAngle) * pull;
						// Speed above 8 (64 is 8 squared) is rescaled to exactly 8 along its
						// current direction.
						if (DistanceSq(Vector2.Zero, speed) > 64f)
						{
							targetAngle = (float)Math.Atan2((double)speed.Y, (double)speed.X);
							speed.X = (float)Math.Cos((double)targetAngle) * 8f;
							speed.Y = (float)Math.Sin((double)targetAngle) * 8f;
						}
					}
				}
				if (!OnScreen(position))
				{
					delete = true;
				}
				// While colliding, typesb[4] shots whose originalshottypes contain 7 take one
				// extra unscaled step.
				if (typesb[4] && !typesb[9] && !typesb[5] && colliding)
				{
					Vector2 step = speed * MathHelper.Clamp(acceltimer, 0f, 1f);
					if (originalshottypes.Contains(7))
					{
						position += step;
						position2 += step;
					}
				}
				if (typesb[5] && !typesb[9] && !typesb[4])
				{
					// The lightning effect is replaced when lightningtimer runs out. The old one
					// is faded, and the new interval is GetParticleMultiplier of a random 10–24.
					lightningtimer--;
					if (lightningtimer <= 0)
					{
						lightningeffect.fade = true;
						lightningeffect = new ParticleSp(ParticleSpType.Lightning);
						Vector2 lightningStart = position;
						// With vertical wrapping, the start is moved by one playheight up or down
						// when that copy lies nearer the effect's current position.
						if (loopvertically)
						{
							Vector2 wrapOffset = new Vector2(0f, (float)playheight);
							if (DistanceSq(lightningeffect.position, lightningStart + wrapOffset) < DistanceSq(lightningeffect.position, lightningStart))
							{
								lightningStart += wrapOffset;
							}
							if (DistanceSq(lightningeffect.position, lightningStart - wrapOffset) < DistanceSq(lightningeffect.position, lightningStart))
							{
								lightningStart -= wrapOffset;
							}
						}
						lightningeffect.position = lightningStart;
						lightningeffect.position = position;
						lightningeffect.colortarget = lightningcolor;
						lightningeffect.laserwidth *= GetParticleMultiplier();
						lightningtimer = GetParticleMultiplier(rand.Next(10, 25));
					}
					// The far end of the lightning follows the shot every frame.
					lightningeffect.position2 = position;
				}
				if (typesb[9])
				{
					if (typesb[4] && typesb[5])
					{
						// The laser segment is centered on the shot and spans five speed steps
						// each way.
						lasereffect.position2 = position + speed * MathHelper.Clamp(acceltimer, 0f, 1f) * 5f;
						lasereffect.position = position - speed * MathHelper.Clamp(acceltimer, 0f, 1f) * 5f;
						if (timer % 2 == 0)
						{
							new Particle(Vector2.Lerp(lasereffect.position, lasereffect.position2, (float)rand.NextDouble()), speed / -2f, 2, 2f, 0f, Color.White, new Color(0f, 1f, (float)rand.NextDouble()), 0f, 5);
						}
						float particleScale = (float)rand.NextDouble() * 1f;
						new Particle(position, -speed * (float)rand.NextDouble(), 5, 0f, particleScale, Color.White, Color.Blue, 0f, 20, new Vector2(1f, 1f), new Vector2(1f, 0f), angle);
					}
					else if (typesb[0] || typesb[4])
					{
						if (originalshottypes.Contains(7))
						{
							lasereffect.position = position;
							if (typesb[0])
							{
								// This beam trails behind the heading. Its length, 150 * (1 -
								// acceltimer), grows as acceltimer decays, while the width of
								// acceltimer * 15 shrinks. The shot is deleted once acceltimer
								// goes negative.
								lasereffect.position2 = position + AngleToVector(angle) * -150f * (1f - acceltimer);
							}
							else
							{
								lasereffect.position2 = position + AngleToVector(angle) * -50f;
							}
							lasereffect.laserwidth = acceltimer * 15f;
							radius = 15;
							if (acceltimer < 0f)
							{
								delete = true;
							}
						}
						else
						{
							lasereffect.position2 = position + speed * MathHelper.Clamp(acceltimer, 0f, 1f) * 2f;
							lasereffect.position = position - speed * MathHelper.Clamp(acceltimer, 0f, 1f) * 2f;
							if (!originalshottypes.Contains(7))
							{
								new Particle(position, -speed * (float)rand.NextDouble(), 2, (float)rand.NextDouble() * 2f, 0f, lasereffect.color, lasereffect.color, 0f, 20);
							}
						}
					}
					else
					{
						// The beam end tracks position2, using whichever vertically wrapped copy
						// lies nearest the current end.
						Vector2 laserEnd = position2;
						if (loopvertically)
						{
							Vector2 wrapOffset = new Vector2(0f, (float)playheight);
							if (DistanceSq(lasereffect.position2, laserEnd + wrapOffset) < DistanceSq(lasereffect.position2, laserEnd))
							{
								laserEnd += wrapOffset;
							}
							if (DistanceSq(lasereffect.position2, laserEnd - wrapOffset) < DistanceSq(lasereffect.position2, laserEnd))
							{
								laserEnd -= wrapOffset;
							}
						}
						lasereffect.position2 = laserEnd;
					}
				}
				// growth stays 1 while acceltimer is 0 or more and falls to 0 as acceltimer
				// reaches -0.5. For example, -0.25 gives 0.5. It scales every sprite below.
				float growth = MathHelper.Clamp(acceltimer * 2f + 1f, 0f, 1f);
				scale = Vector2.One * growth;
				scale2 = Vector2.One * growth;
				// Primary sprite selection takes only the first matching branch. Frame rows come
				// from graphictimer, and /3 % 4 cycles four 32-pixel frames, each held for three
				// frames.
				if (typesb[4] && typesb[6] && !typesb[9])
				{
					graphic = new Rectangle(96, graphictimer / 3 % 4 * 32, 32, 32);
					graphic2 = graphic;
					bluractive = true;
					if (graphictimer % 3 == 0)
					{
						if (typesb[2])
						{
							color = new Color((float)rand.NextDouble(), 0f, (float)rand.NextDouble());
						}
						else if (typesb[0])
						{
							color = new Color(1f, (float)rand.NextDouble(), (float)rand.NextDouble());
							// Swapping the channels keeps green at least as strong as blue.
							if (color.B > color.G)
							{
								color = new Color(color.R, color.B, color.G);
							}
						}
						else
						{
							Color blueShade = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1f);
							Color greenShade = new Color((float)rand.NextDouble(), 1f, (float)rand.NextDouble());
							color = Color.Lerp(blueShade, greenShade, (float)(300 - timer) / 30f);
						}
					}
				}
				else if (typesb[0] && !typesb[9])
				{
					if (typesb[5])
					{
						// Rows here are 16 pixels tall and change every two frames. typesb[4]
						// shots use rows 64 pixels lower.
						graphic = new Rectangle(64, 128 + 16 * (graphictimer / 2 % 4), 32, 16);
						if (typesb[4])
						{
							graphic.Y += 64;
						}
						graphic2 = graphic;
						// rand.Next(5, 8) / 10 gives 0.5, 0.6 or 0.7.
						scale2 = Vector2.One * growth * (float)rand.Next(5, 8) / 10f;
						bluractive = true;
						if (graphictimer % 2 == 0)
						{
							color = new Color(255f, 255f, 255f, (float)(graphictimer / 2 * 200 + 55));
						}
					}
					else if (typesb[1])
					{
						// typeMod comes from the last entry of types equal to 4. Mode 1 blinks:
						// timer % 8 from 0 to 4 gives five dark frames, then three red.
						int typeMod = 0;
						for (int m = 0; m < types.Length; m++)
						{
							if (types[m] == 4)
							{
								typeMod = typesmod[m];
							}
						}
						if (typeMod == 1)
						{
							if (timer % 8 <= 4)
							{
								color = new Color(50, 50, 50);
							}
							else
							{
								color = new Color(byte.MaxValue, 0, 0);
							}
						}
						graphic = new Rectangle(64, 0, 32, 32);
						// Under the Fruit cheat, shots whose shotid % 4 is 0 or 1 use the sprite
						// 64 pixels lower.
						if (Cheats.Active(Cheat.Fruit) && shotid % 4 <= 1)
						{
							graphic.Y += 64;
						}
						scale = Vector2.One * 0.75f * growth;
						rotategraphic = true;
						radius = 4;
					}
					else
					{
						// The sprite row, scale and tint are re-rolled only every third frame and
						// held in between.
						if (graphictimer % 3 == 0)
						{
							graphic = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32);
							if (typesb[8] && originalshottypes.Contains(3) && !Cheats.Active(Cheat.Fruit))
							{
								graphic.Y += 96;
							}
							scale = Vector2.One * ((float)rand.NextDouble() * 0.5f + 0.5f) * growth;
							if (Cheats.Active(Cheat.Fruit))
							{
								scale = Vector2.One * growth;
							}
							radius = 7;
							if (typesb[4])
							{
								int typeMod = 0;
								for (int n = 0; n < types.Length; n++)
								{
									if (types[n] == 4)
									{
										typeMod = typesmod[n];
									}
								}
								if (typeMod == 1)
								{
									if (timer % 8 <= 4)
									{
										color = new Color(50, 50, 50);
									}
									else
									{
										color = new Color(byte.MaxValue, 0, 0);
									}
								}
								else if (timer % 8 <= 4)
								{
									color = new Color(128, 200, byte.MaxValue);
								}
								else
								{
									color = new Color(0, 0, byte.MaxValue);
								}
							}
						}
					}
				}
				else if (typesb[1] && !typesb[4])
				{
					graphic = new Rectangle(64, 0, 32, 32);
					if (Cheats.Active(Cheat.Fruit) && shotid % 4 <= 1)
					{
						graphic.Y += 64;
					}
					scale = Vector2.One * 0.75f * growth;
					rotategraphic = true;
					radius = 4;
				}
				else if (typesb[4] && (!typesb[5] || !typesb[9]))
				{
					graphic = new Rectangle(192, graphictimer / 2 % 4 * 32, 32, 32);
				}
				else if (typesb[8] && !typesb[9])
				{
					graphic = new Rectangle(224, 0, 32, 32);
					rotategraphic = true;
				}
				else if (typesb[9])
				{
					graphic = new Rectangle(0, 0, 0, 0);
				}
				else if (typesb[2])
				{
					graphic = new Rectangle(321, 449, 30, 30);
				}
				else if (typesb[5])
				{
					graphic = new Rectangle(0, 0, 0, 0);
					if (timer % 3 == 0 && lightningeffect != null)
					{
						ParticleSp spark = new ParticleSp(ParticleSpType.Lightning);
						spark.position = position;
						spark.position2 = position - speed * 3f;
						spark.deletetime = 1;
						spark.laserwidth *= 2f;
						spark.colortarget = lightningeffect.colortarget;
					}
				}
				else
				{
					graphic = new Rectangle(96, graphictimer / 3 % 4 * 32, 32, 32);
				}
				// This overrides any radius set by the sprite branches above.
				if (typesb[2])
				{
					radius = 15;
				}
				if (lasereffect != null)
				{
					// laserMod comes from the last entry of types equal to 9.
					int laserMod = 0;
					for (int t = 0; t < types.Length; t++)
					{
						if (types[t] == 9)
						{
							laserMod = typesmod[t];
						}
					}
					float laserScale = MathHelper.Clamp(acceltimer * 2f + 1f, 0f, 1f);
					if (laserMod == 0 || (typesb[1] && typesb[0]))
					{
						// Spawns one particle on each side, perpendicular to the velocity (π/2 off
						// it), each pushed outward at about 1.5 ±0.3.
						for (int side = -1; side <= 1; side += 2)
						{
							float sideAngle = AngleTo(Vector2.Zero, speed);
							Vector2 sideSpeed = AngleToVector(sideAngle + 1.5707964f) * (float)side * (1.5f + RandUnit() * 0.3f);
							int particleMultiplier = GetParticleMultiplier(10);
							Particle sideParticle = new Particle(position, sideSpeed, 4, 1f, 0f, lasereffect.color, lasereffect.color, 0f, particleMultiplier, new Vector2(0.4f, 0.2f), new Vector2(1f, 0f), sideAngle);
							sideParticle.draw = true;
							sideParticle.rect = new Rectangle(641, 193, 62, 62);
						}
					}
					else
					{
						for (int side = -1; side <= 1; side += 2)
						{
							float sideAngle = AngleTo(Vector2.Zero, speed);
							// Stationary particles sit on both sides at a distance that oscillates
							// with sin(timer / 4), scaled by radius and laserScale.
							Vector2 sideOffset = AngleToVector(sideAngle + 1.5707964f) * (float)side * (float)radius * 1.5f * laserScale * (float)Math.Sin((double)((float)timer / 4f));
							int lifetime = GetParticleMultiplier(10);
							if (typesb[0])
							{
								lifetime /= 2;
							}
							Particle sideParticle = new Particle(position + sideOffset, Vector2.Zero, 4, laserScale, laserScale, lasereffect.color, lasereffect.color, 0f, lifetime, new Vector2(0.6f, 0.2f), new Vector2(1f, 0f), sideAngle);
							sideParticle.draw = true;
							sideParticle.rect = new Rectangle(641, 193, 62, 62);
						}
					}
				}
				// The secondary sprite also takes only the first matching branch. If none matches,
				// graphic2 and scale2 keep earlier values.
				if (typesb[0] && typesb[1])
				{
					graphic2 = new Rectangle(64, 96, 32, 32);
					scale2 = Vector2.One * 0.4f * growth;
					bluractive = true;
				}
				else if (typesb[8] && !typesb[9])
				{
					graphic2 = new Rectangle(224, 32, 32, 32);
					scale2 = Vector2.One * 0.5f * growth;
					bluractive = true;
				}
				else if (typesb[0] && !typesb[9] && !typesb[5])
				{
					graphic2 = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32);
					scale2 = Vector2.One * ((float)rand.NextDouble() * 0.5f + 0.5f) * growth * 0.65f;
					if (Cheats.Active(Cheat.Fruit))
					{
						scale2 *= 0f;
					}
					bluractive = true;
				}
				else if (typesb[1])
				{
					graphic2 = new Rectangle(64, 32, 32, 32);
					if (Cheats.Active(Cheat.Fruit) && shotid % 4 <= 1)
					{
						graphic2.Y += 64;
					}
					scale2 = Vector2.One * 0.4f * growth;
					bluractive = true;
					if (typesb[4])
					{
						bluractive = false;
					}
				}
				graphictimer++;
				AddSparklesBoki(position, types, typesmod, numtypes, acceltimer, colliding, direction, typesb, trailcolor);
				if (typesb[0] && typesb[2] && typesb[8])
				{
					// The second sparkle pass runs with timer one higher, so any timer-based
					// choice inside it sees a different frame. The decrement afterwards restores
					// the countdown.
					timer++;
					AddSparklesBoki(position, types, typesmod, numtypes, acceltimer, colliding, direction, typesb, trailcolor);
					timer--;
				}
				if (typesb[2] && typesb[9] && !originalshottypes.Contains(7))
				{
					if (typesb[1])
					{
						float startScale = (float)rand.NextDouble() * 1.5f;
						float endScale = (float)rand.NextDouble() * 0.5f;
						Particle bubble = new Particle(position, Vector2.Zero, 3, startScale * 0.5f, endScale * 0.5f, new Color(byte.MaxValue, byte.MaxValue, (byte)rand.Next(0, 255)), Color.Black, (float)rand.Next(-10, 10), rand.Next(50, 90));
						bubble.acceleration.Y = -0.04f * (float)rand.NextDouble();
					}
					else
					{
						CavitationBeam.Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2f, 0.5f, true);
					}
					if (typesb[4])
					{
						CavitationBeam.Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2f, 0.5f, false);
					}
				}
				timesincelastspawn--;
				// Beam collision samples every 25 pixels from the shot toward
				// lasereffect.position, tagging each sample as plasma. A beam 110 pixels long is
				// tested at offsets 0, 25, 50, 75 and 100. Only a HitFull result triggers
				// Collision.
				if (typesb[9] && typesb[7] && !typesb[0] && !originalshottypes.Contains(6))
				{
					Vector2 beam = lasereffect.position - position;
					float beamLength = Distance(Vector2.Zero, beam);
					if (beam != Vector2.Zero)
					{
						beam.Normalize();
						for (int offset = 0; offset < beamLength; offset += 25)
						{
							collisioninfo.Add("plasma:1");
							if (CollisionRadiusEnemy(position + beam * (float)offset, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull)
							{
								Collision(true);
							}
						}
					}
					// A negative acceltimer is forced to -1, which is below the deletion threshold
					// checked at the end of this method.
					if (acceltimer < 0f)
					{
						acceltimer = -1f;
					}
				}
				else
				{
					// Element tags are queued before the single radius test. Any result other than
					// Miss counts as a hit.
					if (lightningbased)
					{
						collisioninfo.Add("electric:1");
					}
					if (typesb[6])
					{
						collisioninfo.Add("wind:1");
					}
					if (plasmabased)
					{
						collisioninfo.Add("plasma:1");
					}
					if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != DamageRet.Miss)
					{
						Collision(true);
					}
				}
				if (doesDecel)
				{
					// The countdown drops 1/decelframes per frame while positive, then twice as
					// fast. With decelframes 20, it takes 20 frames to go from 1 to 0, and about 5
					// more to reach -0.5.
					if (acceltimer > 0f)
					{
						acceltimer -= 1f / decelframes;
					}
					else
					{
						acceltimer -= 2f / decelframes;
					}
				}
				// -0.5 is the same point where growth shrinks the sprites to zero.
				if (acceltimer < -0.5f)
				{
					delete = true;
				}
			}
		}
	}
}
