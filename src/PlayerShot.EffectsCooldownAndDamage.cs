/*
 * Builds the visual particle bursts for player shots and computes shot cooldowns and damage from a
 * boolean weapon-flag array, with separate rules for Boki and Savant players. AddShotEffects
 * chooses which burst methods run for a flag set. The GetCooldown methods multiply a base delay by
 * per-flag factors, then apply combo adjustments; when asked, they store the result through
 * SetCooldown into player.shotdelay and firingrate. The GetDamage methods multiply a base value by
 * per-weapon factors for every index present in the full type list, then apply combo bonuses.
 * RocketExplode draws explosions, and GetParticleMultiplier scales particle counts down as the
 * number of live player shots grows.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class PlayerShot
        {
			public void ForceShotEffect()
			{
				// Eight particles are thrown backwards: 180 degrees from the shot angle, plus or
				// minus up to 20 degrees. rand.Next's upper bound is exclusive, so the offset runs
				// from -20 to 19.
				for (int j = 0; j < 8; j++)
				{
					var angleoff = angle + MathHelper.ToRadians(180 + rand.Next(-20, 20));
					// Integer division: rand.Next(20, 120) / 10 gives a whole speed from 2 to 11,
					// for example 119 / 10 = 11, before it is doubled.
					var speed = rand.Next(20, 120) / 10;
					var p = new Particle(position, new Vector2((float)Math.Cos(angleoff) * speed, (float)Math.Sin(angleoff) * speed) * 2, 2, 1, 0, Color.White, Color.White, (float)rand.Next(-20, 20), rand.Next(4, 12));
				}
			}

			public void QuickShotEffect()
			{
				var p = new Particle(position, AngleToVector(angle) * rand.Next(6, 12), 2, 4, 2,
				new Color((byte)rand.Next(150, 255), 255, (byte)rand.Next(150, 255)),
				Color.Black, 0, 15, new Vector2(0.5f, 1f), new Vector2(0, 0.5f), angle);
			}

			public void ExplodeShotEffect()
			{
				// Starts perpendicular to the shot. Adding Pi each pass alternates the eight
				// particles between the two opposite sides of the shot.
				float colorangle = angle + MathHelper.PiOver2;
				for (int i = 0; i < 8; i++)
				{
                    
					// Requires brickheight to be at least 10, or Random.Next throws. A smaller
					// speed gives a larger velocity below (160 / speed), and speed / 2 is an
					// integer lifetime.
					var speed = rand.Next(10, brickheight);

					byte d = (byte)rand.Next(100, 255);

					var col = new Color(255, d, d);
					var p = new Particle(position, AngleToVector(colorangle + (float)rand.NextDouble() * .8f - .4f) * (float)rand.NextDouble() * 160 / speed * 2, 2, 2, 0, col, col, (float)rand.Next(-4, 5), speed / 2);
					colorangle += MathHelper.Pi;
				}
			}

			public void SplitShotEffect()
			{
				// Adding PiOver2 each pass visits 45, 135, 225 and 315 degrees off the shot angle,
				// so each of the four diagonals gets two of the eight particles.
				float colorangle = angle + MathHelper.PiOver4;
				for (int i = 0; i < 8; i++)
				{
					byte d = (byte)rand.Next(100, 255);

					var col = new Color(255, d, 255);
					var p = new Particle(position, AngleToVector(colorangle + RandUnit() * .1f) * (2 + RandUnit() * .3f) * 2, 2, 3, 3,
						col, col, 0, rand.Next(7, 12), new Vector2(0, .4f), new Vector2(1, 0), colorangle);
					colorangle += MathHelper.PiOver2;
				}
			}

			public void TornadoShotEffect()
			{
				for (int i = 0; i < 15; i++)
				{
					var p = new ParticleTornado(position, angle, rand.Next(15, 20), 1.2f, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()));
				}
			}

			public void WaveShotEffect()
			{
				// i runs 1 to 3. Each pass emits a mirrored pair at +125 and -125 degrees, with
				// speeds 2, 4 and 6 and opposite spin signs.
				for (int i = 1; i < 4; i++)
				{
					var col = new Color((byte)rand.Next(100, 200), (byte)rand.Next(100, 200), 255);
					var p = new Particle(position, AngleToVector(angle + MathHelper.ToRadians(125)) * i * 2, 2, 3, 0,
						col, col, 1, 10, new Vector2(1, .3f), new Vector2(1, .3f), angle);
					var p2 = new Particle(position, AngleToVector(angle - MathHelper.ToRadians(125)) * i * 2, 2, 3, 0,
						col, col, -1, 10, new Vector2(1, .3f), new Vector2(1, .3f), angle);
				}
			}

			public void BounceShotEffect()
			{
				// Two passes only. (i + 1) / 3f is float division, giving 0.667 and then 1.0 for
				// the third constructor argument.
				for (int i = 1; i < 3; i++)
				{

					var col = new Color((byte)rand.Next(100, 255), 255, 255);
					var p = new Particle(position, Vector2.Zero, 3, 0, (i + 1) / 3f,
						col, Color.Black, 0, rand.Next(7, 14));
				}
			}

			public void PlasmaShotEffect()
			{
				for (int i = 0; i < 10; i++)
				{
					Color c;
					// With shottypemod 2, red and green are full and blue varies. Otherwise red is
					// full and green and blue vary independently.
					if (shottypemod == 2)
					{
						c = new Color(255, 255, (byte)rand.Next(150, 255));
					}
					else
					{
						c = new Color(255, (byte)rand.Next(150, 255), (byte)rand.Next(150, 255));
					}
					// Next(-20, 21) includes both ends, so the spread is an inclusive plus or
					// minus 20 degrees around the shot angle.
					var p = new Particle(position, AngleToVector(angle + MathHelper.ToRadians(rand.Next(-20, 21))) * (float)rand.NextDouble() * 14, 2, 2, 0,
						c,
						Color.Black, rand.Next(-4, 5), 15);
				}
			}

			public void PlasmaShotEffectRing()
			{
				// Ten particles start from a random angle and are spaced TwoPi / 10 (36 degrees)
				// apart, forming an evenly spaced ring of fixed speed 6.
				float ang = RandAngle();

				for (int i = 0; i < 10; i++)
				{
					Color c;
					if (shottypemod == 2)
					{
						c = new Color(255, 255, (byte)rand.Next(150, 255));
					}
					else
					{
						c = new Color(255, (byte)rand.Next(150, 255), (byte)rand.Next(150, 255));
					}
					var p = new Particle(position, AngleToVector(ang) * 6, 2, 2, 0,
						c,
						Color.Black, rand.Next(-4, 5), 15);
					ang += MathHelper.TwoPi / 10;
				}
			}


			/// <summary>
			/// typesb is indexed 0 to 9 and must hold at least ten entries. Indexes 5 and 7 select
			/// no burst of their own here.
			/// </summary>
			public void AddShotEffects(bool[] typesb)
			{

				// Savant plasma shots draw effects only on even shotnum values, which halves the
				// particle load. A negative shotnum gives a remainder of 0 or less and is never
				// skipped.
				if (player is Savant && typesb[9] && shotnum % 2 > 0)
					return;

				// When indexes 1 and 6 are both set, exactly one burst is drawn, chosen by the
				// priority order 0, 2, 3, 4, 8, 9. If none of these is set, the quick burst is
				// used.
				if (typesb[1] && typesb[6])
				{
					if (typesb[0]) ForceShotEffect();
					else if (typesb[2]) ExplodeShotEffect();
					else if (typesb[3]) SplitShotEffect();
					else if (typesb[4]) WaveShotEffect();
					else if (typesb[8]) BounceShotEffect();
					else if (typesb[9]) PlasmaShotEffect();
					else
					{
						QuickShotEffect();
					}
					return;
				}

				// Without that pair, every flagged burst is added independently, so several can
				// stack on the same shot.
				if (typesb[0])
				{
					ForceShotEffect();
				}
				if (typesb[1])
				{
					QuickShotEffect();
				}
				if (typesb[2])
				{
					ExplodeShotEffect();
				}
				if (typesb[3])
				{
					SplitShotEffect();
				}
				// The wave burst is suppressed whenever index 7 is also set.
				if (typesb[4] && !typesb[7])
				{
					WaveShotEffect();
				}
				if (typesb[8])
				{
					BounceShotEffect();
				}
				if (typesb[9])
				{
					PlasmaShotEffect();
				}
			}

			/// <summary>
			/// Returns the turn needed toward the best target, relative to angle, rather than an
			/// absolute heading. If nothing qualifies, it returns defaultreturn.
			/// </summary>
			public static float HomingAngle(Vector2 position, float angle, float anglemax, float distanceratio, float maxdistance, float defaultreturn, int shotid)
			{
				bool hit = false;

				float closestangle = anglemax;
				float closestdistance = -1;

				foreach (var e in enemies)
				{
					// An enemy must pass every filter here, including horizontal on-screen bounds
					// and not having been hit by this shotid already.
					if (!e.invincible && !e.shadowmetal && !e.spawning && !e.isFriendly && e.isEnemy && e.position.X >= 0 && e.position.X < screenwidth / camerazoom && player.enemycontrolling != e && !e.ignoreHoming && !e.donothing && !e.hitby.Contains(shotid))
					{
						// Each collision offset is scored as a separate aim point, so a large
						// enemy can offer several candidates.
						for (int i = 0; i < e.collisionoffset.Count(); i++)
						{
							float diff = MathHelper.WrapAngle((float)Math.Atan2(e.position.Y + e.collisionoffset[i].Y - position.Y, e.position.X + e.collisionoffset[i].X - position.X) - angle);

							// The score adds the angular error, scaled by the current best angle,
							// to the distance divided by distanceratio. Example: with anglemax
							// 0.5, a point 0.25 rad off at distance 100 and distanceratio 200
							// scores 0.5 + 0.5 = 1.0. Because closestangle changes as better
							// points are found, later scores use a different scale.
							float dr = Math.Abs(diff) / Math.Abs(closestangle) + (float)Math.Sqrt(Math.Pow(Math.Abs(e.position.X + e.collisionoffset[i].X - position.X), 2) + Math.Pow(Math.Abs(e.position.Y + e.collisionoffset[i].Y - position.Y), 2)) / distanceratio;
							// A point must beat the best score so far (or be the first), and only
							// then is it checked against the angle window.
							if (dr < closestdistance || closestdistance < 0)
							{
								if (Math.Abs(diff) < anglemax)
								{
									// DistanceSq is compared directly with maxdistance, so callers
									// must pass maxdistance already squared. -1 turns the range
									// limit off.
									if (maxdistance == -1 || DistanceSq(position, e.position + e.collisionoffset[i]) < maxdistance)
									{
										closestangle = diff;
										closestdistance = dr;
										hit = true;
									}
								}
							}
						}
					}
				}

				return hit ? closestangle : defaultreturn;
			}

            public float GetCooldownBoki(bool[] typesb, bool updateshotdelay)
            {
                // Starts from 10 frames and multiplies in the factor of every set flag. Example:
                // indexes 0 and 2 give 10 × 1 × 2.5 = 25, which becomes 22.5 after the 0.9 factor
                // near the end.
                float timenum = 10;

                // Must have at least numweapons entries, because the loop indexes it with the same
                // bound.
                float[] typetime = { 1, 0.25f, 2.5f, 1.5f, 1, 1.5f, 1, 1.5f, 1.35f, 2.5f };
                for (int i = 0; i < numweapons; i++)
                {
                    if (typesb[i])
                    {
                        timenum *= typetime[i];
                    }
                }

                if (typesb[2] && typesb[4])
                {
                    timenum *= 0.7f;
                }

                if (typesb[9] && typesb[3] && !typesb[0])
                {
                    timenum /= 1.5f; //triple bonus
                }

                // The index 6 branch adds tornadodelay on top of the scaled time. Its sub-cases
                // adjust either the time or tornadodelay first.
                if (typesb[6])
                {
                    if (typesb[1]) //tornado is replaced with charge!
                    {
                        // tornadodelay is not a local, so halving it here also changes its value
                        // for later calls.
                        tornadodelay /= 2;
                        timenum *= 2f;
                    }
                    else if (typesb[0] && !typesb[2]) //force tornado
                    {
                        timenum *= 0.75f;
                    }
                    else if (typesb[7])
                    {
                        // Dividing by typetime[7] cancels index 7's earlier factor in this case.
                        timenum /= typetime[7];
                        tornadodelay /= 2;
                    }
                    timenum += tornadodelay;
                    if (typesb[0] && typesb[2]) //gigatornado
                    {
                        timenum += 400;
                    }
                }
                else if (typesb[8] && typesb[9])
                {
                    timenum /= 1.5f; //plasma bounce
                }

                if (typesb[5] && typesb[7] && !typesb[1] && !typesb[2])
                {
                    timenum *= 2; //wave spread
                }
                if (typesb[0] && typesb[6] && typesb[7])
                {
                    timenum /= 2; //wave force tornado
                }

                if (typesb[0] && typesb[5] && !typesb[6])
                {
                    timenum *= 1.3f; //force wave
                }

                if (typesb[4] && typesb[3] && typesb[7])
                {
                    timenum *= 3; //split wave
                }

                if (typesb[2] && typesb[3] && typesb[4])
                {
                    timenum *= 0.7f; //quadruple explode split wave
                }

                if (typesb[0] && typesb[3] && typesb[8])
                {
                    timenum *= 0.5f; //force split bounce
                }
                else if (typesb[0] && typesb[3] && !typesb[6])
                {
                    timenum *= 0.75f; //double force split
                }

                if (typesb[0] && typesb[2])
                {
                    timenum *= 0.9f; //double force explode
                }

                // The stored cooldown is taken here, so the adjustments after this block change
                // only the returned value, not player.shotdelay.
                if (updateshotdelay)
                {
                    SetCooldown((int)Math.Round(timenum));
                    // rainbowtimer is set 5 frames past the cooldown that was just stored.
                    player.rainbowtimer = player.shotdelay + 5;
                }

                if (typesb[9] && typesb[6])
                {
                    // Only the part above tornadodelay is shrunk. Example: timenum 50 and
                    // tornadodelay 30 give (50 − 30) / 2 + 30 = 40.
                    timenum = (timenum - tornadodelay) / 2 + tornadodelay;
                    if (typesb[5])
                    {
                        timenum = (timenum - tornadodelay) / 3.5f + tornadodelay;
                    }
                }

                if (typesb[1] && typesb[2] && typesb[9]) //plasma
                {
                    timenum *= .5f; //more bullets = less time
                }

                if (typesb[1] && typesb[6] && typesb[8])
                {
                    timenum *= 1.7f; //quick bounce tornado stretch
                }

                return timenum;
            }

            public float GetDamageBoki(int[] fulltype, bool[] typesb)
            {
                // The array is rebuilt on every call, so the underwater override below never
                // carries over to another call.
                float[] typedmg = { 1, 0.35f, 1.7f, 0.8f, 0.7f, 0.5f, 0.5f, 1.2f, 1.2f, 1.5f };
                if (IsUnderWater(position) && !waterIsLava)
                {
                    typedmg[4] = .95f;
                }
                float damage = 10;
                int numtypes = 0;
                // Each weapon index found in fulltype counts once, however often it appears.
                // numtypes is the number of distinct indexes found.
                for (int i = 0; i < numweapons; i++)
                {
                    if (fulltype.Contains(i))
                    {
                        numtypes++;
                        damage *= typedmg[i];
                    }
                }

                if (typesb[0] || typesb[4])
                {
                    if (typesb[5])
                    {
                        if (typesb[4] && typesb[9])
                        {
                            damage *= 2.5f;
                        }
                        else
                        {
                            damage *= 1.5f;
                        }
                    }
                }

                // This writes into the caller's array, so the caller sees index 7 set afterwards
                // whenever fulltype contains 7.
                if (fulltype.Contains(7))
                    typesb[7] = true;

                // The bonuses below are applied in sequence and compound. With indexes 2, 6 and 9
                // set, for example, the ×4 at this step is skipped, but the ×4 water tornado and
                // the /1.5 weakening both apply.
                if (typesb[6] && typesb[9] && !typesb[2])
                {
                    damage *= 4; //quad tornado
                }

                if (typesb[5] && typesb[6] && typesb[9]) //spread fork tornado
                {
                    damage *= 4;
                }

                if (typesb[2] && typesb[6])
                {
                    damage *= 4; //water tornado
                }

                if (typesb[2] && typesb[8])
                {
                    damage /= 1.2f; //water bounce
                }

                if (typesb[2] && typesb[6] && typesb[9]) //plasma water tornado
                {
                    damage /= 1.5f; //weaken it
                }

                if (typesb[0] && typesb[1])
                {
                    damage *= .7f;
                }



                if (typesb[0] && typesb[9])
                {
                    damage *= 1.3f;
                }
                else if (typesb[3] && typesb[9])
                {
                    damage *= 1.5f;
                }


                //plasma quad
                if (typesb[1] && typesb[2] && typesb[9])
                {
                    damage *= 2;
                }

                if (typesb[7] && typesb[9])
                {
                    damage *= .65f; //plasma wave
                }

                if (typesb[2] && typesb[7])
                {
                    damage *= 1.2f; //explode wave
                }

                if (typesb[7] && typesb[9] && typesb[2])
                {
                    damage *= 1.45f; //plasma double explode wave
                }

                if (typesb[7] && typesb[9] && typesb[4])
                {
                    damage *= 1.25f; //plasma triple wave
                }

                if (typesb[7] && typesb[4] && typesb[8])
                {
                    damage *= .65f; //wave triple bounce
                }

                if (typesb[0] && typesb[6] && typesb[9]) //force plasma tornado
                {
                    damage *= .8f;
                }

                if (typesb[0] && typesb[5])
                {
                    damage *= .75f; //force tornado
                }

                if (typesb[0] && typesb[4] && typesb[9])
                {
                    damage *= 1.3f; //quad force plasma wave
                }

                if (typesb[2] && typesb[5] && typesb[7])
                {
                    damage *= .5f; //water wave quad spread
                }

                if (typesb[4] && typesb[5] && typesb[6])
                {
                    damage *= 2; //wave fork
                }

                if (typesb[0] && typesb[6] && !typesb[2] && !typesb[9])
                {
                    damage *= .8f; //force tornado is not that cool
                }

                if (typesb[1] && typesb[6])
                {
                    damage *= 2;
                    if (typesb[8])
                        damage *= 2.5f; //BOUNCE TORNADO
                    if (typesb[0])
                    {
                        damage /= 2; //force tornado
                    }
                }

                // Example: fulltype {4, 6} out of water, with typesb matching, gives 10 × 0.7 ×
                // 0.5 = 3.5, then × 1.5 = 5.25.
                if (typesb[4] && typesb[6] && numtypes == 2)
                {
                    damage *= 1.5f; //if you have two times it's actually good
                }
                if (typesb[5] && typesb[6] && numtypes == 2)
                {
                    // This assignment replaces every earlier multiplier with a flat 5, and it is
                    // applied last.
                    damage = 5; //if there is a spread tornado there is no point to quick
                }


                return damage;
            }



            public float GetCooldownSavant(bool[] typesb, bool updateshotdelay)
            {
                float timenum = 10;

                // Unlike the Boki table, Savant's index 1 lengthens the delay (×2) and index 9
                // shortens it (×0.6).
                float[] typetime = { 1, 2, 2.5f, 1.5f, 1, 0.45f, 1, 2, 1.2f, 0.6f };
                for (int i = 0; i < numweapons; i++)
                {
                    if (typesb[i])
                    {
                        timenum *= typetime[i];
                    }
                }

                if (typesb[9])
                {
                    // Lerp(t, 15, 0.5) − 5 equals t / 2 + 2.5. Example: index 9 alone gives 10 ×
                    // 0.6 = 6, then 5.5.
                    timenum = MathHelper.Lerp(timenum, 15, .5f) - 5f;
                }

                if (typesb[6])
                {
                    if (typesb[9])
                    {
                        timenum += 10;
                    }
                    else
                    {
                        timenum += 45;
                    }
                }

                // These assignments discard everything computed so far. The index 5 and 6
                // combination gets a fixed delay, 60 frames with index 1 or Drill.Delay − 2
                // otherwise, though the two multipliers that follow still apply.
                if (typesb[5] && typesb[6])
                {
                    if (typesb[1])
                    {
                        timenum = 60;
                    }
                    else
                    {
                        timenum = Drill.Delay - 2;
                    }
                }

                if (typesb[9] && typesb[1] && typesb[5])
                {
                    timenum *= 4;
                }

                if (typesb[3] && typesb[4] && typesb[6])
                {
                    timenum *= 2;
                }

                if (updateshotdelay)
                {
                    SetCooldown((int)Math.Round(timenum));
                    player.rainbowtimer = player.shotdelay + 5;
                }
                // The return value is rounded the same way as the stored cooldown. Math.Round
                // rounds halves to even, so 5.5 becomes 6 and 4.5 becomes 4.
                return (int)Math.Round(timenum);
            }

            /// <summary>
            /// Keeps player.shotdelay and firingrate equal. Both receive the rounded value.
            /// </summary>
            public void SetCooldown(float cooldown)
            {
                player.shotdelay = (int)Math.Round(cooldown);
                firingrate = player.shotdelay;
            }

            public float GetDamageSavant(int[] fulltype, bool[] typesb)
            {
                float[] typedmg;
                float damage;
                // Index 6 without index 5 uses a separate table and base, and returns early with
                // only one combo bonus. Example: fulltype {6} gives 15 × 1.2 = 18.
                if (typesb[6] && !typesb[5])
                {
                    typedmg = new float[10] { .9f, .6f, 1.2f, 1.2f, 1, .9f, 1.2f, .7f, 1, .75f };
                }
                else
                {
                    typedmg = new float[10] { 1, .5f, 1.7f, 0.8f, 0.7f, .65f, 3f, .6f, 1, .4f };
                }
                // typedmg is a new array in both branches, so this override lasts only for this
                // call.
                if (IsUnderWater(position) && !waterIsLava)
                {
                    typedmg[4] = .95f;
                }
                if (typesb[6] && !typesb[5])
                {
                    damage = 15;
                    for (int i = 0; i < numweapons; i++)
                    {
                        if (fulltype.Contains(i))
                        {
                            damage *= typedmg[i];
                        }
                    }

                    //force tornado
                    if (typesb[1] && typesb[9])
                    {
                        damage *= 1.5f; //BOOM!! force plasma tornado
                    }


                    return damage; //done!
                }

                // Every other combination starts from 10. Example: fulltype {7, 9} gives 10 × 0.6
                // × 0.4 = 2.4, then ×1.8 for plasma wave = 4.32.
                damage = 10;
                for (int i = 0; i < numweapons; i++)
                {
                    if (fulltype.Contains(i))
                    {
                        damage *= typedmg[i];
                    }
                }

                if (typesb[2] && typesb[5] && typesb[9])
                {
                    damage *= 2.5f; //explode spread clone
                }


                if (typesb[3] && typesb[7] && typesb[8])
                {
                    damage *= 2f; //intensive bounce wave
                }

                if (typesb[7] && typesb[9])
                {
                    damage *= 1.8f; //plasma wave
                }

                if (typesb[2] && typesb[7] && typesb[9])
                {
                    damage *= 1.5f; //plasma double explode wave
                }

                if (typesb[1] && typesb[7] && typesb[9])
                {
                    damage *= 2f; //quick plasma wave
                }

                //fork tornado
                if (typesb[2] && typesb[6])
                {
                    damage *= 2; //strong fork tornado
                }

                if (typesb[5] && typesb[7])
                {
                    damage *= 1.5f; //wave spread
                }


                return damage;
            }

            /// <summary>
            /// Shorthand that keeps both the sound and the distortion particles.
            /// </summary>
            public void RocketExplode(int size, int numparticles, Color color)
            {
                RocketExplode(size, numparticles, color, true, true);
            }

            public void RocketExplode(int size, int numparticles, Color color, bool sound, bool distort)
            {
                // Green is capped at 0x80. The second colour then takes the strongest of the
                // capped green, red and blue as its green. Example: (255, 200, 0) becomes (255,
                // 128, 0), with second colour (255, 255, 0).
                if (color.G > 0x80) color.G = 0x80;
                // The full overload also shakes the screen, so this path triggers two shakes.
                ShakeScreen(10, 20f * (size / 95f));
                var col1 = color;
                col1.G = Math.Max(color.G, Math.Max(color.R, color.B));

                RocketExplode(size, numparticles, color, col1, Color.White, sound, distort);
            }

            public void RocketExplode(int size, int numparticles, Color color, Color color2, Color color3, bool sound, bool distort)
            {
                // Runs before any particles are created, with the shot's current position.
                CheckIfExplosionCreatesLavaPillar(position);

                ShakeScreen(10, 20 * (size / 95f));
                // The three fire clouds drift at size / 280 in random directions. Their size
                // arguments are fractions of size, so larger explosions grow proportionally.
                var p1 = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * size / 280, 30, size / 25f, size / 25f, color, color2, color3);
                var p2 = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * size / 280, 30, size / 50f, size / 25f, color, color2, color3);
                var p3 = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * size / 280, 10, size / 55f, size / 10f, color, color2, color3);

                // Integer division: fewer than 4 numparticles makes no extra particles, and each
                // pass makes two.
                for (int i = 0; i < numparticles / 4; i++)
                {
                    var p = new Particle(position, AngleToVector(RandAngle()) * size / 50, 0, size / 25f, 0, Color.White, Color.Lerp(color, color2, (float)rand.NextDouble()), RandUnit() * 10, rand.Next(10, 20));
                    var p22 = new Particle(position, Vector2.Zero, 2, size / 5f, 2, Color.White, Color.Lerp(color, color2, (float)rand.NextDouble()), RandUnit() * 5, rand.Next(10, 30), new Vector2(1, .1f), new Vector2(1, 0), RandAngle());
                }
                if (sound)
                {
                    // Volume scales with size and is clamped, so any size of 70 or more plays at
                    // 0.75.
                    Sound.Play("explode2", MathHelper.Clamp(size / 70f, 0, 1) * .75f, RandUnit() * .3f + .3f, true, position);
                }
                if (distort)
                {
                    var pdraw = new Particle(position, Vector2.Zero, 1, 1f, 9 * (size / 95f), new Color(100, (byte)brickheight, 230), Color.Black, rand.Next(-20, 21) / 10f, 40, 1);
                    var pdraw2 = new Particle(position, Vector2.Zero, 3, 1f, 9 * (size / 95f), new Color((byte)brickheight, (byte)brickheight, 230), Color.Black, rand.Next(-20, 21) / 10f, 30, 1);
                }
            }

			public float GetParticleMultiplier()
			{
				// Non-Shiny modes start at 1.5 (a 0.67 multiplier) instead of 1.
				float divider = GetGraphicMode() != GraphicMode.Shiny ? 1.5f : 1;
				var divide2 = 15;
				if (GetGraphicMode() == GraphicMode.Simple)
				{
					divide2 = 15;
				}
				if (GetGraphicMode() == GraphicMode.Ugly)
				{
					divide2 = 10;
				}
				// The shot count is divided as integers, so it steps up once every 15 shots (every
				// 10 in Ugly mode). E.g. 30 shots in a non-Shiny mode give 1.5 + 2 = 3.5, a
				// multiplier of about 0.29.
				divider += playershots.Count() / divide2;
				// The cap of 4 keeps the multiplier at 0.25 or above. For example, 45 shots
				// outside Shiny mode would give 4.5 and are held at 4.
				if (divider > 4)
				{
					divider = 4;
				}
				return 1 / divider;
			}

			public int GetParticleMultiplier(int num)
			{
				// Rounds halves to even. Example: 10 × 0.25 = 2.5 rounds to 2.
				num = (int)Math.Round(num * GetParticleMultiplier());
				// Never returns fewer than 2, even when num is 0 or negative.
				num = Math.Max(num, 2);
				return num;
			}
		}

    }
}
