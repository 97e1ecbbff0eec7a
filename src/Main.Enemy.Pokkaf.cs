/*
 * Runs a sheep-like enemy that switches between a fluffy walking state and a transformed flying
 * state with a rotor sound. Update runs each frame in a fixed order: it steps an animation state
 * machine, sets speed by state, plays sounds, then runs two collision passes whose Hit overrides
 * set flags that the rest of Update reads. Damage drives the state changes: a normal hit strips
 * the fluff and sets shootshots, which the next Update consumes to launch fire shots, and stage
 * lightning turns the sheep into its electric version. DrawSpecial sets inDrawSpecial and wraps
 * Draw in a shader, which lets fire sheep past Draw's early return.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Pokkaf : Enemy
        {
			/// <summary>
			/// The versions: Beta is the electric sheep, Gamma the fire one, Delta both.
			/// </summary>
			enum Types { Normal, Electric, Fire, Pandemonium }
			/// <summary>
			/// Narrow collider, 24 wide and reaching from 30 above to 50 below position; used for
			/// the wheel pass and for the ledge probes under its bottom corners.
			/// </summary>
			public static Rectangle collrect1 = new Rectangle(-12, -30, 24, 80);
			/// <summary>
			/// Wide 90 by 60 body collider used for the standard pass.
			/// </summary>
			public static Rectangle collrect2 = new Rectangle(-45, -30, 90, 60);

			/// <summary>
			/// Order matters: animation and speed come first, then base.Update, then the collision
			/// passes, because HitBottom, HitSide and HitTop set the flags and counters read later
			/// in this method.
			/// </summary>
			public override void Update()
            {
				// In Randomized mode, versions 0 to 2 look one step higher, so version 1 fires the
				// fire shots meant for version 2; version 3 stays 3.
				int visualversion = version;
				if (Randomized && version < 3)
				{
					visualversion++;
				}

				// Damage sets this to 30; while it is positive the stiffness animation is held at
				// frame 0.
				if (headtuckedtime > 0)
				{
					headtuckedtime--;
				}

				// On every 13th frame, a 1-in-5 chance throws a fluffy sheep upward by 7 to 11 and
				// sideways by RandUnit times 9; clearing platformcollisiontime keeps the forced
				// platform fall from overriding the throw.
				if (IsWeather(WeatherEffect.Wind) && frame % 13 == 0 && rand.Next(0, 5) == 0 && !isTransformed)
				{
					knockback.Y = -7 - (float)rand.NextDouble() * 4;
					knockback.X = RandUnit() * 9;
					platformcollisiontime = 0;
				}

				// Both immunities apply only while the sheep is fluffy.
				acidimmune = !isTransformed;

                lavaimmune = acidimmune;

                //stiffness

                if ((animationnum == 1 || animationnum == 0) && headtuckedtime > 0)
				{
					animationnum = 0;
					animationframe = 0;
				}

				//walk
				else if (animationnum == 1 && direction != animdirection)
				{
					// Turning from a walk jumps to frame 8 of animation 0 so the branch below
					// counts down to 0 before flipping animdirection.
					animationnum = 0;
					animationframe = 8;
				}

				//wheel
				if (animationnum == 3 && direction != animdirection)
				{
					// The wheel turns at once, with no turn animation.
					animdirection = direction;
				}

				//trans
				if (animationnum == 2 && !isTransformed)
				{
					// A regrowing sheep plays the transform strip backward at 0.125 per frame:
					// from frame 7 this takes 56 frames, then it walks.
					animationframe -= 0.125f;
					if (animationframe <= 0)
					{
						animationnum = 1;
					}
				}

				//others
				else
				{
					if ((animationnum == 0 || animationnum == 4) && direction != animdirection)
					{
						// Turning runs the strip backward by 0.25 per frame; at 0 the facing
						// flips, and the forward branch then counts back up. From frame 8 that is
						// 32 frames down plus 32 up before animation 0 hands over to walking.
						animationframe -= 0.25f;
						if (animationframe <= 0)
						{
							animdirection = direction;
						}
					}
					else
					{
						if (animationnum == 0)
						{
							animationframe += 0.25f;
						}

						//walk to wheel
						if (animationnum == 1)
						{
							animationframe += 0.25f;
						}

						//transform
						if (animationnum == 2)
						{
							animationframe += 0.25f;
						}

						//wheel
						if (animationnum == 3)
						{
							// Wheel speed follows chasespeed, which eases toward 1 to 2 and is
							// zeroed on player contact, so the wheel slows after touching the
							// player.
							animationframe += chasespeed / 2;
						}

						//turn
						if (animationnum == 4)
						{
							animationframe += 0.25f;
						}
					}
				}

				//anim timer
				if (animationframe >= 8)
				{
                    // At the end of an 8-frame strip, stiffness goes to walking, and both
                    // transform and turn go to the wheel. Walking and the wheel just loop from
                    // frame 0.
                    if (animationnum == 0)
					{
						animationnum = 1;
					}

					//transing
					if (animationnum == 2)
					{
						animationnum = 3;
					}

					if (animationnum == 4)
					{
						animationnum = 3;
					}

					animationframe = 0;
				}

				float value;
				if (isTransformed)
				{
					// The distance is taken from the position one second ahead at 60 frames per
					// second. At 125 px, 1 - 0.5 = 0.5, doubled to 1, giving 2; at 250 px or more
					// the clamp gives 0 and value 1. So value runs from 1 (far) to 2 (close).
					value = 1 - Distance(position + speed * 60, GetNearestPlayer(position)) / 250;
					value = MathHelper.Clamp(value * 2, 0, 1) + 1;

					// chasespeed closes 1/20 of the gap each frame.
					chasespeed += (value - chasespeed) / 20;

					// The sheep sinks toward a fall speed of 2 times chasespeed while movedowntime
					// is positive (HitTop sets it) or while it faces the player from more than 20
					// px above; otherwise it climbs by 0.1 per frame.
					if (movedowntime > 0 || Math.Sign(player.position.X - position.X) == direction && position.Y < player.position.Y + 20)
					{
						speed.Y += (chasespeed * 2 - speed.Y) / 40;
					}
					else
					{
						speed.Y -= 0.1f;
					}

					// This counter keeps falling below zero; only the test for positive matters,
					// and HitBottom resets it to 0.
					movedowntime -= 1;

					// Horizontal speed eases toward 2 to 4 px per frame in the facing direction.
					speed.X += (direction * chasespeed * 2 - speed.X) / 10;

					// The pitch target (value - 1) / 2 + 0.5 runs from 0.5 to 1 in flight; fluffy
					// sheep ease it to 0, which also fades the rotor volume below.
					helicopterpitch += ((value - 1) / 2 + 0.5f - helicopterpitch) / 20;
				}
				else
				{
					helicopterpitch += (0 - helicopterpitch) / 20;

					// Gravity of 0.1 per frame, capped at a fall speed of 6.
					speed.Y += 0.1f;

					if (speed.Y > 6)
					{
						speed.Y = 6;
					}
				}

				// platformcollisiontime counts down from the 10 that HitBottom sets for hits
				// outside both collision passes. While it is above 6 the sheep falls at exactly 4
				// px per frame; at 8 the code below turns it and lifts it back by the same 4.
				float platformspeedy = 4;
				if (platformcollisiontime > 6 && !hit)
				{
					speed.Y = platformspeedy;
				}

				base.Update();

				helicopter.Pitch = helicopterpitch;

				// Volume is min(pitch × 2, 1), so it is full at pitch 0.5 or more and fades as the
				// pitch falls toward 0.
				helicopter.Volume = Math.Min(helicopterpitch * 2, 1) * Sound.GetVolumeMultPlayerProximity(position, 300, 700) * Sound.soundvolume;
				helicopter.Pan = Sound.GetPan(position);

				// The bleat fires when the countdown hits exactly 0 or on a fluff puff. Setting -1
				// afterward makes the check below roll a new delay of 120 to 299 frames.
				bleattime--;
				if (bleattime == 0 || fluffexploded)
				{
					if (version == 3)
					{
						Sound.Play("sheep", Sound.GetVolumeMultPlayerProximity(position, 300, 1200) * 0.5f, 0 + RandUnit() * 0.2f);
						// Version 3 plays two bleats with different third-argument offsets.
						Sound.Play("sheep", Sound.GetVolumeMultPlayerProximity(position, 300, 1200) * 0.5f, -0.8f + RandUnit() * 0.2f);
					}
					else
					{
						float pan = 0;
						if (version == 1)
						{
							pan = 0.4f;
						}
						if (version == 2)
						{
							pan = -0.5f;
						}
						float s = Sound.GetVolumeMultPlayerProximity(position, 300, 700);
						// In this level, a sheep left of screenwidth bleats at full volume
						// whatever its distance.
						if (IsLevel(mission, "WhenSavantGetsBored") && position.X < screenwidth)
						{
							s = 1;
						}
						Sound.Play("sheep", s * 0.5f, RandUnit() * 0.2f + pan);
					}

					// Fire versions add a flame sound and electric versions add lightning, so
					// version 3 plays both.
					if (version == 2 || version == 3)
					{
						Sound.Play("flame", Sound.GetVolumeMultPlayerProximity(position, 300, 700) * 0.5f, 0, true, position);
					}

					if (version == 1 || version == 3)
					{
						Sound.Play("lightning", Sound.GetVolumeMultPlayerProximity(position, 300, 700) * 0.5f, 0, true, position);
					}

					bleattime = -1;
				}

				if (bleattime <= 0)
				{
					bleattime = rand.Next(120, 300);
				}

				// numcollisions counts only the Hit calls from the two passes below, because it is
				// reset after base.Update.
				numcollisions = 0;

				// Only HitBottom sets this, so wallcol records whether the narrow wheel pass found
				// ground.
				collidedthisframe = false;

				//walking: use balloony and wheel colliders

				iswheelcollision = true;
				// The wheel flag tells HitBottom to raise dust and not to start the platform
				// timer.
				StandardCollision(collrect1, 2);
				InWallCheck(collrect1);

				bool wallcol = collidedthisframe;

				iswheelcollision = false;
				// The standard flag also keeps HitBottom from starting the platform timer.
				isstandardcollision = true;
				StandardCollision(collrect2, 2);
				InWallCheck(collrect2);

				isstandardcollision = false;

				// More than 40 hits in one frame counts as being stuck in terrain. The sheep tries
				// to carve a circle; if that returns 0, it takes 1 point of piercing damage.
				if (numcollisions > 40 && DestroyTerrainCircle(position, brickheight, 2, 3) == 0)
				{
					Damage(position, 1, NewShotID(), new int[0], true, 0, false, 0, Vector2.Zero, 0);
				}

				if (collidedthisframe || platformcollisiontime > 0)
				{
					if (!isTransformed)
					{
						// A grounded fluffy sheep eases its horizontal speed toward 2 px per frame
						// in its facing direction.
						speed.X += (direction * 2 - speed.X) / 10;
					}
				}

				// Ledge check: each bottom corner of collrect1 is probed downward in 2 px steps. A
				// probe that finds no terrain leaves its counter at 18. Example: facing right, the
				// right probe reads 18 and the left finds ground at 4, so HitSide(1) turns the
				// sheep and forward speed is halved. Animation 0 is skipped so a turn in progress
				// is not restarted.
				if (wallcol && !isTransformed && animationnum != 0)
				{
					int maxdistance = 18;
					int movestep = 2;
					
					int skyh;
					for (skyh = 0; skyh < maxdistance; skyh += movestep)
					{
						if (TerrainCheckCamera(position + new Vector2(collrect1.Left, collrect1.Bottom + 2 + skyh)))
						{
							break;
						}
					}
					
					int skyh2;
					for (skyh2 = 0; skyh2 < maxdistance; skyh2 += movestep)
					{
						if (TerrainCheckCamera(position + new Vector2(collrect1.Right, collrect1.Bottom + 2 + skyh2)))
						{
							break;
						}
					}
					
					if (skyh2 == maxdistance && skyh < maxdistance && direction > 0)
					{
						HitSide(1);
						knockback.X = 0;
						if (speed.X > 0)
						{
							speed.X /= 2;
						}
					}
					
					if (skyh == maxdistance && skyh2 < maxdistance && direction < 0)
					{
						HitSide(-1);
						knockback.X = 0;
						if (speed.X < 0)
						{
							speed.X /= 2;
						}
					}
				}

				// At exactly 8 the sheep turns via HitSide, keeps its speed magnitude but reverses
				// it, and undoes one frame of the forced fall.
				platformcollisiontime--;
				if (platformcollisiontime == 8 && !isTransformed)
				{
					HitSide(animdirection);
					speed.X = Math.Abs(speed.X) * -animdirection;
					position.Y -= platformspeedy;
				}

				//rotors are not in hit state
				if (isTransformed && hit)
				{
					// A transformed sheep takes the full knockback into speed at once and clears
					// it.
					speed += knockback;
					knockback = Vector2.Zero;
				}

				// hit lasts only one frame; the kick path in Damage sets it.
				hit = false;

				if (knockback != Vector2.Zero)
				{
					// Upward knockback on the ground cancels downward speed. Knockback then adds
					// 1/20 of itself to speed each frame and is not reduced here.
					if (knockback.Y < 0 && speed.Y > 0 && collidedthisframe)
					{
						speed.Y = 0;
					}

					speed += knockback / 20;
				}

				//weapon
				if (!isTransformed)
				{
					// A puff replays the transform strip backward from frame 3 and clears the
					// flag. The bleat check above already reacted to the same flag this frame.
					if (fluffexploded)
					{
						animationnum = 2;
						animationframe = 3;
						fluffexploded = false;
					}

					// No contact attack while the transform strip plays.
					if (animationnum != 2)
					{
						if (haslightningeffect)
						{
							// The electric tag is added before the contact check so that check
							// carries it.
							collisioninfo.Add("electric:1");
						}

						// Contact damage is 5 × clamp(version + 1, 1, 3): 5 for version 0, 10 for
						// version 1, 15 for versions 2 and 3. A result of 2 triggers a half-size
						// puff.
						if (CollisionRadiusPlayer(position, 30, 5 * MathHelper.Clamp(version + 1, 1, 3), this) == 2)
						{
							FluffExplode(0.5f);
							fluffexploded = true;
						}
					}
				}
				else
				{
					int shotfreq = 90;
					
					if (version == 3)
					{
						// Version 3 shortens the 90-frame shot period as deltalevel rises; at 0.5
						// it is 70.
						shotfreq = (int)MathHelper.Lerp(90, 50, deltalevel);
					}
					
					if (visualversion == 1 || visualversion == 3)
					{
						if (frame % shotfreq == 0)
						{
							if (Randomized)
							{
								PandemoniumShot(0, 1, position, RandAngle(), true);
							}
							else
							{
								Sound.Play("zap", 0.5f, 0, true, position);

								// A half-size shot with 75% of its lifetime. It stays in place
								// except in version 3, where its speed scales with deltalevel.
								DesouckShot shot = new DesouckShot(position, RandAngle(), 0.5f, 0, 0, this);
								shot.totalsize /= 2;

								if (version == 3)
								{
									shot.speed *= deltalevel;
								}
								else
								{
									shot.speed *= 0;
								}

								shot.remainingtime = (int)(shot.remainingtime * 0.75f);
							}
						}
					}

					if (haslightningeffect)
					{
						collisioninfo.Add("electric:1");
					}

					// On contact the flying sheep bounces at speed 8 along the angle from the
					// player's center, and chasespeed drops to 0 so it must build up again.
					if (CollisionRadiusPlayer(position, 30, version > 0 ? 10 : 5, this) == 2)
					{
						speed = AngleToVector(AngleTo(player.positioncenter(), position)) * 8;
						chasespeed = 0;
					}

					// In flight the fluff regrows after 600 frames. Outside missions, version 3
					// regrows early once damage taken in flight exceeds a third of hitpointmax;
					// stage lightning sets 1000 to force regrowth.
					fluffregrowtime++;

					//flying pokkafs fluff up faster
					if (fluffregrowtime > 600 || version == 3 && untransformeddamage > hitpointmax / 3 && gamemode != GameMode.Mission)
					{
						if (!inDatabase)  //force not transform in database
						{
							// Starting at frame 7 of animation 2 lets the backward branch play the
							// regrowth.
							isTransformed = false;
							animationnum = 2;
							animationframe = 7;
						}
					}
				}

				if (isTransformed)
				{
					// transformpercent eases toward 1 while fluffy and 0 in flight; it scales the
					// burning particles.
					transformpercent += (0 - transformpercent) / 10;
				}
				else
				{
					transformpercent += (1 - transformpercent) / 10;
				}

				if (isonfire && !isTransformed)
				{
					BurnVines(position, 50);
					
					bool fire = true;
					
					if (Randomized)
					{
						if (GetRandomHue() * 1000 % 2 == 0)
						{
							fire = false;
						}
					}

					ParticleSp fireparticle;
					if (fire)
					{
						fireparticle = new ParticleSp(ParticleSpType.Fire);
					}
					else
					{
						fireparticle = new ParticleSp(ParticleSpType.Water);
					}
					// Rejection sampling: (1,1) lies outside the unit disc, so the loop always
					// runs at least once and ends with a point inside it, later scaled to radius
					// 25.
					fireparticle.position = Vector2.One;
					while (DistanceSq(Vector2.Zero, fireparticle.position) > 1)
					{
						fireparticle.position = new Vector2(RandUnit(), RandUnit());
					}
					fireparticle.position = position + fireparticle.position * 25;
					fireparticle.deletetime = 1;
					fireparticle.scale = Vector2.One * transformpercent;
					fireparticle.scaleadd = Vector2.One * transformpercent / 10;

					int seed;
					if (Randomized)
					{
						// The seed depends only on the hue and version, so each frame picks the
						// same colour from a fresh Random while the hue holds.
						seed = (int)(GetRandomHue() * 100000 + version * 10000);

						if (fire)
						{
							fireparticle.SetFireColor((ParticleSp.FireColor)new System.Random(seed).Next(0, Enum.GetNames(typeof(ParticleSp.FireColor)).Length));
						}
						else
						{
							fireparticle.SetWaterColor((ParticleSp.WaterColor)new System.Random(seed).Next(0, Enum.GetNames(typeof(ParticleSp.WaterColor)).Length));
						}

						fireparticle.color = HSV(GetRandomHue(), 0.5f, 1, 1 - hixantpercent);
					}
					else if (visualversion == 3)
					{
						fireparticle.color = new Color(1, 1, 1, 0.1f);
					}
					// Alpha shrinks with the magnitude of hixantpercent.
					fireparticle.color.A = (byte)(fireparticle.color.A * (1 - Math.Abs(hixantpercent)));

					// Each particle keeps its offset so it follows the sheep. The loop goes
					// backward so RemoveAt does not skip entries.
					Fire orb = new Fire();
					orb.particle = fireparticle;
					orb.pos = fireparticle.position - position;
					fireparticles.Add(orb);

					for (int i = fireparticles.Count() - 1; i >= 0; i--)
					{
						fireparticles[i].particle.position = position + fireparticles[i].pos;

						if (fireparticles[i].particle.delete)
						{
							fireparticles.RemoveAt(i);
						}
					}
				}

				// shootshots is set by Damage when fluff is blown off and is used once here. Fire
				// visuals launch 8 shots; version 3 launches 6 to 14 by deltalevel, e.g. 10 at
				// 0.5. All share one shot id.
				if (shootshots)
				{
					shootshots = false;

					if (visualversion == 2 || visualversion == 3)
					{
						if (!Randomized)
						{
							Sound.Play("flame", 1, 1, true, position);

							Sound.Play("explode", 1, 0, true, position);

							Sound.Play("flame", 1, -1, true, position);
						}
						
						int shotid = NewShotID();
						int shotnum = 8;
						
						if (version == 3)
						{
							shotnum = (int)MathHelper.Lerp(6, 14, deltalevel);
						}
						
						for (int i = 0; i < shotnum; i++)
						{
							if (Randomized)
							{
								PandemoniumShot(1, 0, position, RandAngle(), i == 0);
							}
							else
							{
								// Each napalm gets a random direction at 3 to 6 px per frame, plus
								// 3 upward, and a time of 450.
								FluffNapalm shot = new FluffNapalm(position, AngleToVector(RandAngle()) * (1 + (float)rand.NextDouble()) * 3 + new Vector2(0, -3), 450, this);
								shot.shotid = shotid;
							}
						}
					}
				}
            }
			
			public override string[] GetOptionStrings()
            {
                return new string[] { "Facing left", "Facing right" };
            }

            /// <summary>
            /// Option 0 faces left (-1) and any other faces right. In the database, an odd version
            /// + enemytype mirrors it, e.g. 1 + 2 = 3 turns right into left; a flipped level
            /// mirrors it again. Setting animdirection keeps a turn animation from playing at
            /// spawn.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
                
                if (inDatabase && (version + enemytype) % 2 == 1)
                {
                    direction = -direction;
                }
                
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }
                
                animdirection = direction;

                base.SetOptionNum(num);
            }
			
			public override string[] GetUpgradeStrings()
			{
				// Only the plain version offers upgrades.
				if (version == (int)Types.Normal)
				{
					return new string[] { "Gamma (Fire)", "Beta (Electric)" };
				}

				return base.GetUpgradeStrings();
			}
			
			public override int GetUpgradeVersionHard(int version, int upgradenum)
			{
				if (version == 0)
				{
				// Index 0 maps to Fire (2) and 1 to Electric (1), in the same order as the upgrade
				// strings.
				return (new int[] {(int)Types.Fire, (int)Types.Electric})[upgradenum];
				}

				return base.GetUpgradeVersionHard(version, upgradenum);
			}

			public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
			{
				// Stage lightning is ignored by version 3 and by sheep already at the target
				// version (2 in Randomized mode, else 1). Other sheep switch to that version, heal
				// fully, regrow their fluff next frame and freeze for 10 frames.
				if (CheckCollisionInfo("stagelightning") > 0)
				{
					int vershift = 1;
                    if (Randomized)
                    {
                        vershift = 2;
                    }
                    if (version == vershift || version == 3)
					{
						return DamageRet.Miss;
					}

					//light it up.
					for (int i = 0; i < 10; i++)
					{
						// Ten lightning bolts burst from the sheep.
						ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);

						lightning.position = position;
						lightning.position2 = position;
						float angle = RandAngle();
						lightning.speed = AngleToVector(angle) * (5 + (float)rand.NextDouble() * 3);
						lightning.speed2 = AngleToVector(angle + 0.5f) * (5 + (float)rand.NextDouble() * 3);
						lightning.position += lightning.speed * 5;
						lightning.position2 += lightning.speed * 5;

						lightning.laserwidth *= 5;
						lightning.isHitEffect = true;
						lightning.wrap = false;
						lightning.deletetime = rand.Next(10, 30);
					}

					Sound.Play("zap", 1, -1, true, position);

					Sound.Play("lightning", 1, -1, true, position);

					Sound.Play("lightning", 1, 1, true, position);

					Sound.Play("sheep", 1, 1, true, position);

					Sound.Play("sheep", 1, 0.95f, true, position);

					Sound.Play("sheep", 1, 0.9f, true, position);

					Sound.Play("sheep", 1, -1, true, position);

					version = vershift;
					haslightningeffect = true;

					if (Randomized)
					{
						isonfire = true;
					}
					else
					{
						isonfire = false;
					}

					hitpoints = hitpointmax;
					fluffexploded = false;

					fluffhp = 1;
					fluffregrowtime = 1000;

					FreezeForFrames(10);

					return DamageRet.Miss;
				}

				// A non-kick hit on a fluffy sheep tucks its head for 30 frames. Version 3
				// registers the hit with zero damage and with defensepercent briefly at 0, and
				// collects the damage in fluffhp; it transforms only once fluffhp exceeds 30 + 40
				// × deltalevel (50 at 0.5). Other versions transform on the first hit. Either way,
				// no hit points are lost.
				if (damage > 0 && !isTransformed && CheckCollisionInfo("kick") == 0 && damage < 65530)
				{
					headtuckedtime = 30;

					if (version == 3)
					{
						defensepercent = 0;
						base.Damage(hitposition, 0, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
						defensepercent = 1;
						fluffhp += damage;
					}

					if (version < 3 ||
						fluffhp > 30 + deltalevel * 40)
					{
						untransformeddamage = 0;

						fluffhp = 0;
						fluffregrowtime = 0;
						isTransformed = true;
						animationnum = 2;
						animationframe = 0;
						hitby.Add(shotid);
						hittime.Add(0);
						FluffExplode(1);
						shootshots = true;
						base.Damage(hitposition, 0, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
					}

					return DamageRet.HitFull;
				}

				// A kick on a fluffy sheep does no damage. It puffs only if no puff is pending,
				// and not once the transform strip is past frame 2.
				if (CheckCollisionInfo("kick") > 0 && !isTransformed)
				{
					hitby.Add(shotid);
					hittime.Add(0);
					hit = true;
					hitthisframe = true;

					if (animationnum != 2 || animationframe < 2)
					{
						if (!fluffexploded)
						{
							fluffexploded = true;
							FluffExplode(0.5f);
							new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Guard);
						}
					}

					damage = 0;
				}

				// Hits reaching here add to a total that is reset when the fluff is blown; version
				// 3 regrowth compares it to hitpointmax.
				untransformeddamage += damage;

				return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
			}
			
			public void FluffExplode(float amount)
			{
				// 50 × amount particles, e.g. 25 for a half puff. The acceleration is (target -
				// pspeed) / lifetime, so after lifetime frames each particle moves at (0, -2).
				for (int i = 0; i < 50 * amount; i++)
				{
					Vector2 ppos = AngleToVector(RandAngle()) * new Vector2(40, 30) * RandUnit();
					Vector2 pspeed = ppos / 20;
					int lifetime = rand.Next(20, brickheight);

					new Particle(position + ppos, pspeed, 10, 3, 0, Color.White, Color.White, RandUnit() * 5, lifetime, 4).acceleration = (new Vector2(0, -2) - pspeed) / lifetime;
				}

				Sound.Play("swosh", 1, 0, true, position);
			}

#region hits

			/// <summary>
			/// Caps a fluffy fall at 5 and stops a flyer's descent. Dust rises only on the first
			/// ground hit of the wheel pass in a frame. The platform timer starts only for hits
			/// outside both passes.
			/// </summary>
			public override void HitBottom()
			{
				numcollisions++;

				base.HitBottom();

				if (!isTransformed && speed.Y > 5)
				{
					speed.Y = 5;
				}

				if (speed.Y > 0 && isTransformed)
				{
					speed.Y = 0;
				}

				if (isTransformed)
				{
					position.Y -= 1;
				}

				if (iswheelcollision && !collidedthisframe)
				{
					DustSmall(position + new Vector2(0, 52), 1);
				}

				collidedthisframe = true;

				movedowntime = 0;

				if (!isstandardcollision && !iswheelcollision)
				{
					platformcollisiontime = 10;
				}
			}
			
			public override void HitSide(int side)
			{
				numcollisions++;

				// The sheep turns to face away from the side it hit.
				direction = -side;

				base.HitSide(side);
			}
			
			public override void HitTop()
			{
				numcollisions++;

				base.HitTop();

				//screws with platforms too
				if (speed.Y < 0)
				{
					speed.Y = 0;
				}

				// After hitting a ceiling the flyer descends for 30 to 89 frames.
				movedowntime = rand.Next(30, 90);
			}

			public override void Delete()
			{
				if (helicopter != null)
				{
					// Stops the looping rotor sound before removal.
					helicopter.Stop();
				}

				base.Delete();
			}

			#endregion

			#region graphics

			public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
			{
				// Non-randomized fire sheep draw only from DrawSpecial or as shadowmetal.
				if (version == (int)Types.Fire && !Randomized && !inDrawSpecial && !shadowmetal)
				{
					return;
				}

				if (spawnframe < 0)
				{
					return;
				}

				float s = (float)Math.Sin(frame / 10.0f) * 0.1f;
				// s is a sway of ±0.1 used for both rotation and offset. In animation 0 the offset
				// blends toward 4 px at frame 0.
				Vector2 r = new Vector2(animdirection * 10 + s * animdirection * -10, 0);

				if (animationnum == 0)
				{
					r.X += (animdirection * 4 - r.X) * (1 - animationframe / 8);
				}
				// Each animation has 8 frames in a sheet 4 frames wide, e.g. animation 3 frame 5
				// is frame 29: column 1, row 7.
				int texframe = animationnum * 8 + (int)animationframe;

				Color scolor;

				if (haslightningeffect && inDrawSpecial && Randomized)
				{
					scolor = HSV(GetRandomHue() * 3 + 0.5f, 1, 1, 1);
				}
				//special effect
				else if (haslightningeffect && inDrawSpecial)
				{
					scolor = new Color(0, 1, 0, 1);
				}
				//green
				else if (version == (int)Types.Electric)
				{
					scolor = new Color(0, 1, 0, GetColorChangeAlpha());
				}
				else
				{
					scolor = GetDefaultColor();
				}
				// The scale is (spawnframe/20, 8 - spawnframe/20 × 7): (0, 8) at spawn and (1, 1)
				// at 20.
				DrawBasic(spriteBatch, texture[34], position + r, new Rectangle(texframe % 4 * 256, texframe / 4 * 128, 256, 128), s, new Vector2(spawnframe / 20.0f, 8 - spawnframe / 20.0f * 7), scolor, animdirection > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
			}

			public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
			{
				if (shadowmetal)
				{
					return;
				}
				// Electric-effect sheep (version 3 only in flight) and non-randomized fire sheep
				// are redrawn through a shader. inDrawSpecial lets Draw pass its early return and
				// choose the effect colour.
				if (haslightningeffect && (version < 3 || isTransformed) || version == (int)Types.Fire && !Randomized)
				{
					inDrawSpecial = true;

					Effect drawtoscreenalongterrain;
                    if (version == (int)Types.Fire && !Randomized)
                    {
                        drawtoscreenalongterrain = TankEffect;
                        // The fire shader animation repeats every 300 frames.
                        TankEffect.Parameters["anim"].SetValue((frame / 300.0f) % 1);
                        TankEffect.Parameters["alpha"].SetValue(1);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                    }
                    else
                    {
                        drawtoscreenalongterrain = auroraEffect;
                        auroraEffect.Parameters["texturescroll"].SetValue(frame / 30.0f);
                        auroraEffect.Parameters["texturescale"].SetValue(Vector2.One);
                        device.Textures[1] = clouds2;
                        device.Textures[2] = clouds;
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                    }
					drawtoscreenalongterrain.Begin();
					drawtoscreenalongterrain.CurrentTechnique.Passes[0].Begin();

					Draw(spriteBatch, texture, shottexture, null);

					drawtoscreenalongterrain.CurrentTechnique.Passes[0].End();
					drawtoscreenalongterrain.End();
					spriteBatch.End();

					inDrawSpecial = false;
				}
			}

			/// <summary>
			/// The editor always shows frame 8, the first walking frame. Versions 1 to 3 end the
			/// caller's batch and effect to draw through a shader, then reopen both, since the
			/// caller expects them open.
			/// </summary>
			public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                int texframe = 8;
                
				if (version == (int)Types.Normal || version == (int)Types.Electric)
				{
					DrawBasic(spriteBatch, texture[34], position, new Rectangle(texframe % 4 * 256, texframe / 4 * 128, 256, 128), 0, Vector2.One * size, version == (int)Types.Electric ? new Color(0, 1, 0, GetColorChangeAlpha()) : GetDefaultColor(), direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
				}

				if (version == 1 || version == (int)Types.Fire || version == (int)Types.Pandemonium)
				{
					effect.CurrentTechnique.Passes[0].End();
					effect.End();
					spriteBatch.End();

					Effect drawtoscreenalongterrain;
                    if (version == (int)Types.Pandemonium)
                    {
                        drawtoscreenalongterrain = enemyEffectS;
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    }
                    else if (version == (int)Types.Fire)
                    {
                        drawtoscreenalongterrain = TankEffect;
                        TankEffect.Parameters["anim"].SetValue(0);
                        TankEffect.Parameters["alpha"].SetValue(1);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                    }
                    else
                    {
                        drawtoscreenalongterrain = auroraEffect;
                        auroraEffect.Parameters["texturescroll"].SetValue(0);
                        auroraEffect.Parameters["texturescale"].SetValue(Vector2.One);
                        device.Textures[1] = clouds2;
                        device.Textures[2] = clouds;
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                    }
					drawtoscreenalongterrain.Begin();
					drawtoscreenalongterrain.CurrentTechnique.Passes[0].Begin();

					DrawBasic(spriteBatch, texture[34], position, new Rectangle(texframe % 4 * 256, texframe / 4 * 128, 256, 128), 0, Vector2.One * size, version == 1 ? new Color(0, 1, 0, 1) : GetDefaultColor(), direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None);

					drawtoscreenalongterrain.CurrentTechnique.Passes[0].End();
					drawtoscreenalongterrain.End();
					spriteBatch.End();
					
					if (version >= 2)
					{
						spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Texture, SaveStateMode.None);
						// A fixed seed of 0 makes the 40 fading glow sprites identical on every
						// draw.
						Random seed = new Random(0);
						for (float a = 0; a < 1; a += 0.025f)
						{
							DrawBasic(spriteBatch, particlegraphics, position + new Vector2(10 * -direction, 0) * size + AngleToVector((float)seed.NextDouble() * 30) * size * a * 30, new Rectangle(705, 65, 38, 38), (float)seed.NextDouble() * 10, Vector2.One * size * (2 + a), new Color(1, 1, 1, 1 - a));
						}
						spriteBatch.End();
					}

					spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.None);
					effect.Begin();
					effect.CurrentTechnique.Passes[0].Begin();
				}
			}

			/// <summary>
			/// A burning particle paired with its offset from the sheep.
			/// </summary>
			struct Fire
			{
				public ParticleSp particle;
				public Vector2 pos;
			}

			#endregion
        }

        public partial class FluffNapalm : EnemyShot
        {
			int time;
			int inairtime = 0;
			int passthroughlandtime = 15;

            /// <summary>
            /// Init runs after position, speed, time and owner are set.
            /// </summary>
            public FluffNapalm(Vector2 pos, Vector2 spd, int time, Enemy owner)
            {
                position = pos;
                speed = spd;

				this.time = time;
				this.owner = owner;

                Init();
            }
        }
		
    }
}
