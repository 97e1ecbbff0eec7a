/*
 * Drives an AstralBlade shot through a flight and impact lifecycle on each update. While
 * dashslicetime is 0 the blade moves 12 pixels per update along direction and emits trail sprites.
 * It stops when it carves terrain, fails TerrainCheckCamera, hits a target, or leaves the screen
 * (player shots), or when an enemy-owned blade reaches frame 40. The impact sets dashslicetime,
 * and power then picks the aftermath: a short fade at power 0, a lingering pulse at power 1, or a
 * swaying twin-column beam at power 2 and above, with novas and icicle rings added at power 3.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class AstralBlade : PlayerShot
		{
			enum SwordType{Normal1, Normal2, Normal3, Dash, Up, Down, Beam, BeamProjectile}
			/// <summary>
			/// Public selection list; None comes first, so it is the enum's default value.
			/// </summary>
			public enum SwordTypeOverride{None, Dash, BeamProjectile, Normal1, Normal2, Normal3, Combo, Up, Down, Beam, NormalShot}

			void UpdateBeam()
			{
				// Enemy-owned shots pass their position through Loop on every update; player shots
				// do so only during the beam phase below.
				if (ownedbyenemy)
				{
					position = Loop(position);
				}
				// The beam phase is reached only after an impact has set dashslicetime at power 2
				// or more. It lasts until time reaches 1, which is 240 updates, since time grows
				// by 1/240 on each pass.
				if (power >= 2 && dashslicetime > 0)
				{
					position = Loop(position);
					if (power == 3)
					{
						// A DisaroNova spawns on every update for the first 300 frames.
						// Player-owned ones get a doubled explosion radius and a reflectdamage of
						// 0 or 1, because the upper bound of Random.Next is exclusive.
						if (frame < 300)
						{
							DisaroNova bomb = new DisaroNova(position, frame, arikan);
							if (ownedbyenemy)
								bomb.damage = 0;
							else
							{
								bomb.isPlayerControlled = true;
								bomb.reflectdamage = rand.Next(0, 2);
								bomb.explosionradius *= 2;
							}
						}
						// At frames 0, brickheight and 120, a ring of 20 icicles fires from a
						// random starting angle, spaced 360/20 = 18 degrees apart and sharing one
						// shot id.
						if (frame == 0 || frame == brickheight || frame == 120)
						{
							if (ownedbyenemy == false)
							{
								int shootid = NewShotID();
								float shootangle = RandAngle();
								int count = ownedbyenemy == false ? 20 : 11;
								for (int j = 0; j < count; j++)
								{
									ExchikkeIcicle icicle;
									icicle = new ExchikkeIcicle(position, AngleToVector(shootangle + j * MathHelper.ToRadians(360f / count)), 1f, arikan);
									icicle.shottypes = originalshottypes;
									icicle.freezes = false;
									if (ownedbyenemy == false)
									{
										icicle.isPlayerControlled = true;
										icicle.shotid = shootid;
										icicle.reflectdamage = 25;
									}
									else
									{
										icicle.graphicoffset = 10 * -16;
										icicle.color = Color.Orange;
									}
								}
							}
						}
					}
					
					// The offset circles three full turns over the beam's life. Its radius stays 0
					// until time passes 1/6, then grows to 150 (it is 60 at time 0.5). Dividing Y
					// by 10 flattens the circle into a mostly sideways sway.
					Vector2 offset = AngleToVector((float)(time * Math.PI *6)) * (float)Math.Max(time*1.2f - 0.2f, 0) * 150;
					offset.Y /= 10;
					// Height grows from 50 to 550 pixels by time 0.5. Percentage stays 1 until
					// time 5/6, then falls linearly to 0 at time 1, fading sound, particles and
					// suction.
					int height = (int)(50 + Math.Min(time * 2, 1) * 500);
					float percentage = 1f - (float)Math.Max(time * 6 - 5, 0);
					if (frame%2 == 0 && ownedbyenemy == false)
						SuckInEnemies(position, 200 * time + 200, time * 4 * percentage);
					if (frame % 15 == 0)
					{
						Sound.Play("pulse", 0.5f * percentage, -0.4f + time / 2);
						Sound.Play("pulse", 0.5f * percentage, -0.4f - time / 2);
						Sound.Play("charge", 0.7f * percentage, 0 + time);
						Sound.Play("charge", 0.7f * percentage, 0 - time);
					}
					// Starting p at time*500 modulo 40 makes the rungs scroll outward by about 2
					// pixels per update while keeping 40-pixel spacing. The variable i mirrors
					// each rung above and below the centre.
					for (float p = time*500%40; p < height/2; p+=40)
					{
						for (int i = -1; i <= 1; i+=2) // top and bottom
						{
							float opacity = Distance(Vector2.Zero, offset) / 160f;
							
							// Size ramps in over the first 30 pixels and out over the last fifth
							// of the half-height. At p = 0.8 * height/2 the second factor is 1,
							// and at height/2 it is 0.
							float size = (float)Math.Min(p / 30, 1);
							size *= 1-(float)Math.Min(p/(height/2f)*5 - 4, 1);
							new Particle(position + new Vector2(0, -p * i), new Vector2(), 5, 5, 5, new Color(1, 1, 1f, percentage * size / 2), new Color(1, 1, 1f, percentage * size / 2), 0, 2, new Vector2(opacity, 0.015f), new Vector2(opacity, 0), AngleTo(Vector2.Zero, offset));
							// Reused as a sine wobble that shifts the outer lines up to 25 pixels
							// sideways.
							opacity = (float)Math.Sin(p / 30 - time * 50);
							for (int j = -1; j <= 1; j+=2) // outside lines
							{
								Color linecolor;
								if (!ownedbyenemy)
								{
									linecolor = new Color(0, 0.5f + j * 0.5f, 1f, percentage);
								}else{
									linecolor = new Color(1, 0.5f + j * 0.5f, 0, percentage);
								}
								// The variable j puts one line at position + offset and one at
								// position - offset, matching the two hitboxes below.
								new Particle(position + offset * j + new Vector2(opacity * 25 * j, -p * i), new Vector2(0, (float)rand.NextDouble() * -5 * i), 5, 0.8f, 0.8f, new Color(1f, 1f, 1f, percentage * 0.6f), linecolor, 0, 25, new Vector2(0.3f, 1), new Vector2(0, 0.5f));
							}
						}
					}
					new Particle(position, new Vector2(0, RandUnit() * -15 * height / 500), 2, 5, 5, new Color(1f, 1f, 1f, percentage * 0.6f), ownedbyenemy ? new Color(1, 0.5f, 0, percentage) : new Color(0, 0, 1f, percentage), 0, 50, new Vector2(1, 0.2f), new Vector2(0, 0.2f));
					if (frame %20 == 0)
					{
						new Particle(position, new Vector2(), 3, 0, 7f, new Color(0.5f*percentage, 0.5f*percentage,0), Color.Black, 0, 40, 7);
					}
					// Frame advances here during the beam; the later increment is skipped in this
					// state, so frame counts once per update.
					frame++;
					if (ownedbyenemy == false)
					{
						// Each column's hitbox is 40 pixels wide and height tall, centred on
						// position ± offset. Enemy-owned beams hurt the player only while
						// percentage is exactly 1, so the fade-out does no damage.
						CollisionAABBEnemy(new Rectangle((int)(position.X + offset.X) - 20, (int)(position.Y + offset.Y) - height / 2, 40, height), 25, this.shotid, new int[1] { 18 }, true, 1f, true, 3f, new Vector2(0, -1));
						CollisionAABBEnemy(new Rectangle((int)(position.X - offset.X) - 20, (int)(position.Y - offset.Y) - height / 2, 40, height), 25, this.shotid, new int[1] { 18 }, true, 1f, true, 3f, new Vector2(0, -1)); // damage enemies
					}else if (percentage == 1)
					{
						// damage only
						CollisionAABBPlayer(new Rectangle(Loop((int)(position.X + offset.X) - 20), (int)(position.Y + offset.Y) - height / 2, 40, height), 15, false, false, 2, 0, arikan);
						CollisionAABBPlayer(new Rectangle(Loop((int)(position.X - offset.X) - 20), (int)(position.Y - offset.Y) - height / 2, 40, height), 15, false, false, 2, 0, arikan);
					}
					time += 1f/240;
					if (time >= 1)
					{
						delete = true;
					}
					// Only about the first 48 updates of the beam fall through to the blade-body
					// code below.
					if (time > 0.2f)
					{
						return;
					}
				}
				// Power 0 is drawn gray. Otherwise the tint is blue for player shots or red for
				// enemy shots, mixed at random with up to 50% white on each update.
				if (power == 0)
				{
					color = Color.Gray;
				}else if (ownedbyenemy == false)
				{
					color = Color.Lerp(new Color(0,0,1f), Color.White, (float)rand.NextDouble()/2);
				}
				else
				{
					color = Color.Lerp(new Color(1f, 0f, 0f), Color.White, (float)rand.NextDouble()/2);
				}
				if (dashslicetime == 0)
					new Particle(position, AngleToVector(RandAngle()) * 1, 6, 1, -1.5f, Color.Lerp(Color.White, ownedbyenemy ? Color.Red : Color.Blue, (float)Math.Sin(frame * 3) * 0.5f + 0.5f), Color.TransparentWhite, RandUnit() * 5, 20);
				else
					new Particle(position, AngleToVector(RandAngle()) * 1, 6, (power == 0) ? 2 : 3, 0, Color.Lerp(Color.White, (power == 0) ? Color.DimGray : (ownedbyenemy ? Color.Red : Color.Blue), (float)Math.Sin(frame * 3) * 0.5f + 0.5f), Color.TransparentWhite, RandUnit() * 5, 20);
				Vector2 pos = position;
				Vector2 partspeed = new Vector2(0, (float)Math.Sin(frame * 3));
				float rotation = (float)Math.PI / 2;
				Vector2 scale = Vector2.One;
				Vector2 origin = new Vector2(0, 1);
				// While slicing, the sprite takes a random angle and jitters perpendicular to it,
				// instead of pointing straight up with a vertical bob.
				if (dashslicetime > 0)
				{
					rotation = RandAngle();
					partspeed = AngleToVector(rotation + (float)Math.PI / 2) * RandUnit() * 5;
				}
				// Two stacked sprites: a tinted one with rect at (640,256) and a half-transparent
				// white overlay with rect at (640,320).
				Particle part = new Particle(pos, partspeed, 2, 1, 1, color, Color.White, 0, 50, scale, origin, rotation, 4);
				part.draw = true;
				part.rect.X = 640;
				part.rect.Y = 256;
				part = new Particle(pos, partspeed, 2, 1, 1, new Color(1f,1f,1f, 0.5f), Color.TransparentWhite, 0, 50, scale, origin, rotation, 4);
				part.draw = true;
				part.rect.X = 640;
				part.rect.Y = 320;
				if (power > 0)
				{
					if (dashslicetime == 0)
					{
						new Particle(position, Vector2.Zero, 4, 3, 3, Color.White, Color.Blue, RandUnit()*2, 40, new Vector2(1,0.02f), new Vector2(1, 0), RandAngle());
					}
					else
					{
						new Particle(position, Vector2.Zero, 4, 7, 3, Color.White, Color.Blue, RandUnit()*2, 40, new Vector2(1,0.02f), new Vector2(1, 0), RandAngle());
					}
				}
				if (power < 2 || dashslicetime == 0)
				{
					frame++;
				}
				// The freeze tag is added before the impact test so that the CollisionRadiusEnemy
				// call inside the condition carries it; collisioninfo is cleared right after.
				if (power > 0) collisioninfo.Add("freeze:600");
				if (dashslicetime == 0)
				{
					// This is the impact test while the blade is still flying. The || chain stops
					// at the first true term, so terrain is carved before any collision is
					// checked.
					if (DestroyTerrainCircle(position, 20) > 0 || TerrainCheckCamera(position) || !ownedbyenemy && !OnScreen(position) || !ownedbyenemy && CollisionRadiusEnemy(position, 40, 0, shotid, originalshottypes) > 0 || ownedbyenemy && (CollisionRadiusPlayer(position, 40, 15f, false, 2, arikan) > 0 || frame == 40))
					{
						Sound.Play("harshlaser", 0.7f, 0);
						Sound.Play("harshlaser", 0.7f, 1);
						Sound.Play("crash", 0.7f, 1);
						// Power 0 counts dashslicetime down to deletion, and power 1 counts down
						// while pulsing. Power 2 and above keeps it at 19, so the beam ends only
						// through time.
						if (power == 1)
						{
							dashslicetime = 120;
						}else{
							dashslicetime = 19;
						}
						if (power > 0)
						{
							BigExplosion(position, 10, 0.2f, 0.3f, Color.Blue);
							new Particle(position, new Vector2(), 3, 0f, 10f, Color.DarkRed, Color.Black, 0, 20, 7);
							new Particle(position, new Vector2(), 3, 0f, 10f, Color.DarkRed, Color.Black, 0, 40, 7);
						}
						if (power == 1)
						{
							Sound.Play("harshlaser", 1f, -1);
							Sound.Play("crash", 0.8f, -1);
						}
						if (power >= 2)
						{
							// Resetting frame restarts the beam's frame-based events (novas and
							// icicle rings) from the moment of impact.
							frame = 0;
							for (int i = 0; i < 30; i++)
							{
								new Particle(position, new Vector2(RandUnit() * 2, RandUnit() * -15), 5, 1, 1, new Color(1f,1f,1f,1f), ownedbyenemy ? new Color(1f,0f,0f,1f) : new Color(0f,0f,1f,1f), 0, brickheight, new Vector2(1,1), new Vector2(0, 1));
							}
							Sound.Play("harshlaser", 0.8f, -1);
							Sound.Play("crash", 0.6f, -1);
							Sound.Play("nuke4", 0.3f, 1);
							Sound.Play("nuke4", 0.3f, 0);
						}
						// For player shots, powers 0, 2 and 3 deal an immediate 8-damage burst on
						// impact. Power 1 deals its damage through the pulses below instead.
						if (power != 1 && ownedbyenemy == false)
						{
							if (power > 0) collisioninfo.Add("freeze:600");
							CollisionRadiusEnemy(position, 70, 8, NewShotID(), originalshottypes, true, -1, new Vector2(0, 0)); // deal 8 damage to enemies within 70 pixels of the slice location
						}
					}
				}
				collisioninfo.Clear();
				// Within this method, only the 120-update countdown of power 1 passes multiples of
				// 20 (120, 100 and so on down to 20). The pulse therefore fires six times, the
				// first on the impact update itself.
				if (dashslicetime > 0 && dashslicetime % 20 == 0)
				{
					if (power == 1)
					{
						collisioninfo.Add("slice:1");
						collisioninfo.Add("freeze:600");
						if (ownedbyenemy == false)
						{
							CollisionRadiusEnemy(position, 100, damage / 5, NewShotID(), originalshottypes, true, -1, new Vector2(0, 0));
						}else{
							CollisionRadiusPlayer(position, 100, 15f, arikan);
						}
						Sound.Play("pulse", 0.3f, -0.7f);
						Sound.Play("charge", 0.5f, -0.3f);
					}
					new Particle(position, new Vector2(), 3, 0f, 7f, new Color(0.5f,0.5f,0), Color.Black, 0, 40, 7);
					// The carved radius grows as the countdown shrinks: (120 - 100) * 0.8 = 16
					// pixels at the second pulse, 0 at the first and 80 at the last.
					DestroyTerrainCircle(position, (int)((120 - dashslicetime) * 0.8f), 70 - dashslicetime / 2, 7);
				}
				if (dashslicetime == 0)
				{
					position.X += direction * 12;
				}else{
					// Only powers below 2 count down, and the shot is deleted when the count
					// reaches 0.
					if (power < 2)
					{
						dashslicetime--;
						if (dashslicetime <= 0)
						{
							delete = true;
						}
					}
				}
			}

			/// <summary>
			/// Quarter sine easing: 0.5 gives about 0.71 and 1 gives 1.
			/// </summary>
			public float PercentageHalf(float number)
			{
				// input the percentage, output the curve
				return (float)Math.Sin(number * Math.PI / 2);
			}

			/// <summary>
			/// Half sine that rises and falls: 0 and 1 give 0, and 0.5 gives 1.
			/// </summary>
			public float PercentageFull(float number)
			{
				// input the percentage, output the curve
				return (float)Math.Sin(number * Math.PI);
			}

			/// <summary>
			/// Empty because UpdateBeam performs its own hit checks.
			/// </summary>
			public override void Collision(bool isenemy){}

			/// <summary>
			/// Holds two five-colour palettes. Colorset 0 picks the first and any other value picks
			/// the second; any num outside 0 to 3 falls through to the last entry.
			/// </summary>
			public static Color GetColor(int num, int colorset)
			{
				if (colorset == 0)
				{
					if (num == 0)
					{
						return Color.Blue;
					}else if (num == 1)
					{
						return Color.Yellow;
					}else if (num == 2)
					{
						return Color.Red;
					}else if (num == 3)
					{
						return new Color(0, 255, 0);
					}else{
						return new Color(255, 0, 255);
					}
				}else{
					if (num == 0)
					{
						return new Color(0, 255, 0);
					}else if (num == 1)
					{
						return new Color(0, 128, 255);
					}else if (num == 2)
					{
						return new Color(128, 0, 255);
					}else if (num == 3)
					{
						return new Color(255, 128, 0);
					}else{
						return new Color(255, 0, 0);
					}
				}
			}
		}
	}
}
