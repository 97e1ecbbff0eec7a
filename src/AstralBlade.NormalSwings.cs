/*
 * Runs one frame of a sword-swing shot that belongs either to the player or to the enemy held in
 * arikan. Each frame the blade's root is moved from lastposition to the owner's current position
 * in several steps. At every step the swing progress time advances, the blade offset and angle are
 * rebuilt for the attack type, trail particles are spawned, and the first and last step also test
 * for hits. After that loop the method handles one-time openers, hovering while airborne, the
 * up-slash lift and its lightning, enemy combo chaining and the beam launch, then stores
 * lastposition for the next frame.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace kitty {
	public partial class Main : Game {
		public partial class AstralBlade : PlayerShot {
			void UpdateNormal () {
				#region update			
				// A deletetimer above -1 means the swing has ended and is fading out; set to 1 by
				// the end of the swing, it reaches 0 after about ten frames at 0.1 per frame.
				if (deletetimer > -1) {
					deletetimer -= 0.1f;
					if (deletetimer <= 0) {
						delete = true;
					}
				}
				else {
					// Each frame is split into sub-steps so the blade sweeps smoothly even when
					// the owner moves fast; the Up swing drops to 2 sub-steps after 40% progress.
					var partitions = 4;
					if (attacktype == SwordType.Up && time > 0.4f) { partitions = 2; }
					for (int a = 0; a < partitions; a++) {
						if (!ownedbyenemy) {
							// Lerp from last frame's root to the owner's current centre, e.g. with
							// 4 partitions the sub-steps sit at 25%, 50%, 75% and 100% of the way.
							position = Vector2.Lerp(lastposition, player.positioncenter(), (float)(a + 1) / (float)partitions);
							position.X += player.direction * 5;
						}
						else {
							position = Vector2.Lerp(lastposition, arikan.position, (float)(a + 1) / (float)partitions);
							position.X += arikan.direction * 5;
						}
						position.Y += 10;
						// Every branch divides its step by partitions, so one whole frame adds
						// speed/N to time. With speed 1, Normal1/Normal2 finish in about 7 frames,
						// Beam in 5, Up in 22, and Normal3 in 18 (24 at power 3).
						if (attacktype == SwordType.Normal3) {
							if (power == 3) {
								time += speed * (1f / (24 * partitions));
							}
							else {
								time += speed * (1f / (18 * partitions));
							}
						}
						else if (attacktype == SwordType.Normal1 || attacktype == SwordType.Normal2) {
							time += speed * (1f / (7 * partitions));
						}
						else if (attacktype == SwordType.Beam) {
							time += speed * (1f / (5 * partitions));
						}
						else {
							time += speed * (1f / (22 * partitions));
						}
						if (attacktype == SwordType.Up) {
							// The Up arc sweeps from 480 to -180 degrees as time goes 0 to 1. It
							// gets an extra early twist that fades out by time 0.25, and the whole
							// ellipse rotates half a turn over the swing.
							length = PercentageFull(time) * 70 + 50 + (1f - time) * (1f - time) * 40;
							angle = MathHelper.ToRadians(MathHelper.Lerp(480, -180, time));
							angle += (1f - Math.Min(time * 4, 1f)) * 2;
							offset = AngleToVector(angle) * length;
							offset.Y /= 2f;
							offset = RotateVectorAroundPoint(offset, Vector2.Zero, time * 3.1415927f);
							offset.X += 30;
							if (offset.X < 0 && time < 0.8f) { offset.X /= 1.4f; }
							offset.Y -= PercentageHalf(time) * 30;
							behindcharacter = (offset.Y > 0 ? 0 : 1);
						}
						else if (attacktype == SwordType.Normal1) {
							length = PercentageFull(time) * 60 + 50;
							// Normal1 sweeps from 130 degrees at time 0 down to -130 degrees at
							// time 1.
							angle = MathHelper.ToRadians((130) - time * (130 *2));
							offset = AngleToVector(angle) * length;
							offset.Y /= 2f;
							behindcharacter = (offset.Y > 0 ? 0 : 1);
						}
						else if (attacktype == SwordType.Normal2 || attacktype == SwordType.Beam) {
							length = PercentageFull(time) * 90 + 60;
							if (attacktype == SwordType.Beam) { length /= 1.3f; }
							// Normal2 and Beam sweep from -140 degrees to 45 degrees; Beam uses a
							// shorter blade.
							angle = MathHelper.ToRadians(-140 + time * 185);
							offset = AngleToVector(angle) * length;
							offset.Y /= 1.5f;
							behindcharacter = (offset.Y > 0 ? 0 : 1);
						}
						else if (attacktype == SwordType.Normal3) {
							// For an enemy owner, time is mirrored before the shape is computed
							// and restored afterwards, so the sweep runs in reverse without
							// changing how progress advances.
							if (ownedbyenemy) { time = 1f - time; }
							length = PercentageFull(time) * 130 + 50;
							if (power >= 2) {
								length *= 1.5f;
								knockback = 5f;
							}
							if (power == 3) {
								// At power 3 the lerp factor runs from -0.5 to 1, so the blade
								// starts at 810 degrees and covers one and a half extra turns
								// before reaching -180.
								angle = MathHelper.ToRadians(MathHelper.Lerp(480, -180, time * 1.5f - 0.5f));
							}
							else {
								angle = MathHelper.ToRadians(MathHelper.Lerp(480, -180, time));
							}
							offset = AngleToVector(angle) * length;
							offset.Y /= 2f;
							offset.X += 10;
							if (offset.X < 0 && time < 0.8f) { offset.X /= 1.4f; }
							offset.Y -= PercentageHalf(time) * 30;
							behindcharacter = (offset.Y > 0 ? 0 : 1);
							if (ownedbyenemy) { time = 1f - time; }
						}
						// The length and offset are scaled up for every attack type after the
						// shape has been chosen.
						length *= 1.3f;
						offset *= 1.3f;
						if (!ownedbyenemy) { direction = player.direction; }
						else { direction = arikan.direction; }
						// All shapes are built facing right and mirrored here for a left-facing
						// owner.
						if (direction < 0) {
							offset.X = -offset.X;
						}
						// The angle is recomputed from the final, mirrored offset so particles
						// line up with the drawn blade.
						angle = AngleTo(Vector2.Zero, offset);
						var p = new Particle(position + offset, Vector2.Zero, 2, 0.5f, 0.5f, Color.White, color, 0f, 30, new Vector2(1, 1), new Vector2(0, 1), angle, 4 + behindcharacter);
						p.draw = true;
						p.rect.X = 640;
						p.rect.Y = 256;
						// Odd sub-steps start half a spacing later, so consecutive sub-steps
						// interleave their sample points along the blade, roughly every 1/12 of
						// its length.
						for (float i = 0.0833333f * (a % 2); i <= 1; i += 0.1666667f) {
							// Maps the position along the blade to a colour ramp that stays 0 for
							// the inner third, e.g. i=0.5 gives 0.25 and i=1 gives 1.
							var thingy = MathHelper.Lerp(-0.5f, 1, i);
							if (thingy < 0) { thingy = 0; }
							if (attacktype == SwordType.Up) { color = new Color(1f, thingy, 1f - thingy); }
							else if (attacktype == SwordType.Beam) { color = new Color(0f, 1f - thingy, thingy); }
							else { color = new Color(1f, 1f - thingy, 0f); }
							if (power == 0) { color = Color.Lerp(color, new Color(thingy / 2f, thingy / 2f, thingy / 2f), 0.85f); }
							
							// This local time is a particle lifetime in frames, multiplied below
							// by the swing's progress through this.time, so trail pieces spawned
							// later in the swing live longer.
							var time = rand.Next(20, 25);
							var scale = (float)rand.NextDouble() * 0.2f + 0.8f;
							var rotationdifference = 0f;
							if (power >= 2) { time *= 2; rotationdifference = 180f; scale *= 1.5f; }
							p = new Particle(position + offset * i, offset * (1f - i) * 0.02f, 2, scale, scale, Color.Lerp(Color.White, color, i), color, rotationdifference, (int)(time * this.time), new Vector2(1, i), new Vector2(1, 0), angle, 4 + behindcharacter);
							p.draw = true;
							p.rect.X = 640;
							p.rect.Y = 256;
							if (power >= 2) { p.rect.Y += 128; }
							p = new Particle(position + offset * i, offset * (1f - i) * 0.02f, 2, scale, scale, new Color(1f,1f,1f,0.5f), Color.White, rotationdifference, (int)(time * this.time), new Vector2(1, i), new Vector2(1, 0), angle, 4 + behindcharacter);
							p.draw = true;
							p.rect.X = 640;
							p.rect.Y = 320;

							// Hits, terrain cutting and sound are only checked on the first and
							// last sub-step, which limits how often collisions run per frame.
							if (a == 0 || a == partitions - 1) {
								var particlewhere = position;
								var destroyedaplat = false;
								// A power-0 Beam swing deals no melee damage to enemies.
								if (!ownedbyenemy && !(attacktype == SwordType.Beam && power == 0)) {
									collisioninfo.Add("slice:1");
									if (attacktype == SwordType.Normal3 && power > 0) {
										collisioninfo.Add("burn:300");
									}
									// The result of the enemy hit test is stored in destroyedaplat
									// and drives the impact effects below.
									destroyedaplat = (CollisionRadiusEnemy(position + offset * i, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull);
								}
								if (ownedbyenemy) {
									// Enemy-owned Beam and Normal2 swings never damage the player;
									// Normal3 deals 15 and the others deal 10.
									if (!(attacktype == SwordType.Beam || attacktype == SwordType.Normal2)) {
										if (attacktype == SwordType.Normal3) { damage = 15; }
										else { damage = 10; }
										collisioninfo.Add("slice:1");
										destroyedaplat = (CollisionRadiusPlayer(position + offset * i, 5, damage, arikan) == 2);
									}
								}
								if (attacktype == SwordType.Normal3 && power > 0) { BurnVines(position + offset * i, 20); }
								DestroyPlatforms(10, position + offset * i, 1, true);
								if (destroyedaplat) {
									var sliceangle = AngleTo(Vector2.Zero, offset);
									sliceangle += MathHelper.PiOver2;
									new Particle(particlewhere + offset * i, Vector2.Zero, 4, 10, 10, Color.White, Color.White, 0f, 10, new Vector2(1, 0.03f), new Vector2(1, 0), sliceangle);
								}
								if (destroyedaplat && attacktype == SwordType.Normal3 && power > 0) {
									// The hit-stop shrinks with each hit, e.g. at power 3 it is
									// 15, then 10, then 5 frames.
									if (power == 3) { FreezeForFrames(15 - numhits * 5); }
									else if (power == 2) { FreezeForFrames(10 - numhits * 3); }
									else { FreezeForFrames(5 - numhits * 2); }
									numhits++;
									position += offset * i;
									position -= offset * i;
									if (!ownedbyenemy) {
										collisioninfo.Add("slice:1");
										// The follow-up blast uses radius 50, shot id -1 and
										// knockback in the player's facing direction.
										CollisionRadiusEnemy(position + offset * i, 50, damage, -1, originalshottypes, piercedefense, knockback, new Vector2(player.direction, 0));
									}
									ShakeScreen(30, 10);
									if (power >= 2) { BigExplosion(position + offset * i, 10, 0.2f, 0.5f, Color.Red); }
									else { BigExplosion(position + offset * i, 10, 0.2f, 0.2f, Color.Red); }
									RocketExplode(70, 25, Color.Red);

									Sound.Play("explode2", 0.7f, 0, false, Vector2.Zero);
									if (power >= 2) {
										Sound.Play("explode2", 0.7f, 0.1f, false, Vector2.Zero);
										Sound.Play("explode2", 0.7f, -0.1f, false, Vector2.Zero);
									}

								}
								if (destroyedaplat && attacktype == SwordType.Up && power >= 1) {
									FreezeForFrames(3);
									position += offset * i;
									position -= offset * i;
									if (!ownedbyenemy) {
										collisioninfo.Add("slice:1");
										CollisionRadiusEnemy(position + offset * i, 50, damage, -1, originalshottypes, piercedefense, knockback, new Vector2(player.direction, 0));
									}
									ShakeScreen(30, 10);
									Sound.Play("explode2", 1f);
									Sound.Play("lightning", 1f, 1f);
									BigExplosion(position + offset * i, 10, 0.2f, 0.2f, Color.Yellow);
									RocketExplode(70, 25, Color.Yellow);
								}
								// Half the time at power 2 or more, two fire particles are spawned
								// at this sample; they are full size only where TerrainCheckCamera
								// returns true.
								if (attacktype == SwordType.Normal3 && power >= 2 && rand.Next(0, 2) == 0) {
									var probability = 0.5f;
									if (TerrainCheckCamera(position + offset * i)) { probability = 1f; }
									for (var j = 0; j < 2; j++) {
										particle = new ParticleSp(ParticleSpType.Fire);
										particle.position = position + offset * i + AngleToVector(RandAngle()) * RandUnit() * 10;
										particle.speed = new Vector2(0, (float)rand.NextDouble() * -0.8f);
										particle.scale = new Vector2(0.5f, 1) * (float)rand.NextDouble() * 1.5f * probability;
										particle.deletetime = (int)(rand.Next(30, 70) * probability);
									}
								}

								// frame counts collision samples rather than game frames, so the
								// charge-up sounds below follow how many samples were taken.
								frame++;
								if (arikan == null) {
									var sack = 0f;
									var sack2 = 0f;
									var maxsoundtime = 150f;
									// Every 20th sample before 150, Normal3 plays a shot sound
									// whose volume rises with frame, e.g. 20/150 ≈ 0.13 at the
									// first one; the sack value feeds the pan.
									if (frame % 20 == 0 && frame < maxsoundtime && attacktype == SwordType.Normal3) {
										sack = 1f - TriangleWaveSin(MathHelper.Pi * frame / maxsoundtime);
										sack2 = frame / maxsoundtime;
									}
									if (sack2 > 0) {
										Sound.Play("shot1", sack2, sack * 2 - 1);
										Sound.Play("shot5", sack2 * 0.2f, sack * 2 - 1);
									}
									// Exactly at sample 150 a louder finishing burst of sounds
									// plays once.
									if (frame == maxsoundtime) {
										PlaySoundsBoki(new int[] { 1, 5 }, 1);
										Sound.Play("harshlaser", 0.65f, 1);
										Sound.Play("harshlaser", 0.65f, 0);
									}
								}
							}
						}

						if (time > 1) {
							deletetimer = 1;
						}
						if (!ownedbyenemy) {
							// A player's Normal1 or Normal2 blade is dropped at once when the
							// player's swipe number no longer matches this attack, letting the
							// next swipe replace it.
							if (player.swordswipenum - 1 != (int)attacktype && attacktype != SwordType.Beam && attacktype != SwordType.Up && attacktype != SwordType.Normal3) {
								deletetimer = 0;
							}
						}
					}
				}
				#endregion
				// firstframe limits this to the swing's first update: a Normal3 swing at power 2
				// or more spawns a flash 120 units ahead, plus six boulders at power 3.
				if (firstframe && attacktype == SwordType.Normal3 && power >= 2) {
					var where = Vector2.Zero;
					if (!ownedbyenemy) { where = player.positioncenter() + new Vector2(120 * direction, 0); }
					else { where = arikan.position + new Vector2(120 * direction, 0); }
					new Particle(where, Vector2.Zero, 1, 4, 10, new Color(200, 200, 0), Color.Black, direction * 3, 90, 7);
					if (power == 3) {
						for (var i = 0; i < 6; i++) {
							ExchikkeBoulder ass;
							if (!ownedbyenemy) {
								// Player-made boulders get no enemy owner and are marked
								// player-controlled with this shot's types and a reflect damage of
								// 20.
								ass = new ExchikkeBoulder(where + AngleToVector(RandAngle()) * RandUnit() * 30, new Vector2(direction * ((float)rand.NextDouble() * 5f + 2f), RandUnit() * 5f - 3f), null);
								ass.isPlayerControlled = true;
								ass.shottypes = originalshottypes;
								ass.reflectdamage = 20;
							}
							else {
								ass = new ExchikkeBoulder(where, new Vector2(direction * ((float)rand.NextDouble() * 5f), RandUnit() * 4f - 2f), arikan);
							}
						}
					}
				}
				firstframe = false;
				#region particle fall thing
				// While the player is airborne and not rising, a swing stops vertical speed and
				// cuts horizontal speed to 10%, so swinging in midair hovers, with sparkle
				// particles under the feet.
				if (!ownedbyenemy && !player.onground && player.yspeed >= 0) {
					var pos = Vector2.Zero;
					var ssd = new Vector2(0.7f, 0.8f);
					if (!ownedbyenemy) {
						pos = (player.position);
						player.yspeed = 0;
						player.xspeed *= 0.1f;
						color = HSV((float)rand.NextDouble(), 0.5f, 1f);
					}
					else {
						pos = (arikan.position + new Vector2(0, 55));
						arikan.speed.X = 0;
						arikan.position.Y -= 1;
						color = HSV(((float)rand.NextDouble() / 6f), 0.5f, 1f);
						ssd.X *= 1.2f;
						ssd.Y *= 1.5f;
					}
					pos += new Vector2(0, 7);
					pos += new Vector2(RandUnit() * 20f, 0);
					pos += new Vector2(0, RandUnit() * 5f);
					var speed1 = new Vector2(RandUnit() * 2f, 0);
					var p = new Particle(pos, speed1, 2, 1, 0, color, new Color(color, (byte)0), 0, 20, ssd, ssd, MathHelper.PiOver2, 4);
					p.draw = true;
					p.rect.X = 640;
					p.rect.Y = 256;
					p = new Particle(pos, speed1, 2, 1, 0, new Color(1f, 1f, 1f, 0.5f), Color.TransparentWhite, 0, 20, ssd, ssd, MathHelper.PiOver2, 4);
					p.draw = true;
					p.rect.X = 640;
					p.rect.Y = 320;
				}
				#endregion
				#region upslash
				// During the Up swing the owner is launched upward. The lift is -24*(1-time),
				// ramped in by min(30*time², 1), which reaches full strength near time 0.18; e.g.
				// at time 0.1 the player's yspeed is -24*0.9*0.3 ≈ -6.5.
				if (attacktype == SwordType.Up && time < 1) {
					if (!ownedbyenemy) {
						player.noinputframes = 2;
						// Invincibility is raised to at least power²*10+10 frames: 10, 20, 50 or
						// 100 for powers 0 to 3.
						var hjk = power * power * 10 + 10;
						if (player.invincibilityframes < hjk) { player.invincibilityframes = hjk; }
						player.xspeed = (2f * (1f - time));
						player.yspeed = (-24f * (1f - time)); player.yspeed *= Math.Min(time * time * 30, 1f);
						if (power == 0) { player.yspeed *= 0.75f; }
						player.onground = false;
						player.direction = direction;
					}
					else {
						arikan.speed.X = (2f * (1f - time));
						arikan.speed.Y = (-24f * (1f - time)); arikan.speed.Y *= Math.Min(time * time * 30, 1f);
						if (power == 0) { arikan.speed.Y *= 0.75f; }
					}
				}
				// Because dashslicetime must be 0, this fires once when a powered Up swing passes
				// 85% progress; dashslicetime is incremented at the end to mark it done.
				if (attacktype == SwordType.Up && power > 0 && time > 0.85f + dashslicetime * 0.2f && dashslicetime == 0) {
					if (power >= 2 && !ownedbyenemy) {
						for (var j = 0; j < 3; j++) {
							new Particle(new Vector2(screenwidth / 2, playheight / 2), Vector2.Zero, 5, 100, 100, new Color(0, 0, 0, 170), new Color(0, 0, 0, (byte)0), 0f, 2 + j * 2, 5);
						}
					}
					if (dashslicetime == 0) {
						Sound.Play("lightning", 0.8f, 0);
						if (power >= 2) {
							Sound.Play("lightning", 0.8f, -0.5f);
						}
						if (power == 3) {
							var id = NewShotID();
							// At power 3, eleven bolt warnings are placed 90 units apart around
							// the blade, sharing one shot id; the second argument grows from 1 at
							// the centre to 26 at the edges.
							for (var i = -5; i <= 5; i++) {
								KrijylBoltWarning ass;
								if (!ownedbyenemy) {
									ass = new KrijylBoltWarning((int)position.X + i * 90 + direction * 50, Math.Abs(i) * 5 + 1, 40, arikan);
									ass.isPlayerControlled = true;
									ass.shotid = id;
									ass.reflectdamage = this.damage;
									ass.shottypes = originalshottypes;
								}
								else
								{
									ass = new KrijylBoltWarning((int)position.X + i * 90 + direction * 50, Math.Abs(i) * 5 + 1, 50, arikan);
								}
							}
						}
					}
					if (dashslicetime == 0 && ownedbyenemy) {
						if (power >= 2) { FreezeForFrames(2); }
						KrijylBolt k = null;
						var shotidid = shotid;
						if (power >= 2) { shotidid = NewShotID(); }
						var where = position + new Vector2(direction * 50, -50);
						// The step max(3-power, 1) gives 2 bolts at power 1 (i=1,3) and 4 at power
						// 2 or more (i=1..4), aimed at multiples of 90 degrees from a point above
						// and ahead of the enemy.
						for (var i = 1; i < 5; i += Math.Max(3 - power, 1)) {
							k = new KrijylBolt(where, where + AngleToVector((float)Math.PI * i * 0.5f) * 350, brickheight, true, true, true, arikan);
							k.shottypes = originalshottypes;
							k.shotid = shotidid;
							k.damage /= 2;
						}

					}
					if (dashslicetime == 0 && !ownedbyenemy) {
						if (power >= 2) { FreezeForFrames(2); }
						// The player's position is moved ahead and up only while the lightning
						// objects are created, then restored below, so they start from that
						// shifted spot.
						var positionthing = player.position;
						if (ownedbyenemy) { player.position = arikan.position; }
						player.position.X += direction * brickheight;
						player.position.Y -= 30;
						LightningB2 l = null;
						var shotidid = shotid;
						if (power >= 2) { shotidid = NewShotID(); }
						// Bolt count is power²*5+4: 9, 24 or 49. At power 2 or more they cycle
						// through four directions 90 degrees apart; otherwise they alternate
						// between two opposite directions.
						for (var i = 0; i < (power * power * 5 + 4); i++) {
							l = new LightningB2();
							l.speedmult = (float)(rand.NextDouble()) + 0.5f;
							l.shotid = shotidid;
							l.Init();
							l.damage = this.damage;
							if (power >= 2) {
								l.movementangle = (float)Math.PI * i * 0.5f;
								l.width = 20;
							}
							else {
								l.movementangle = (float)Math.PI * (i + 0.5f);
								l.width = 40;
							}
							l.speed *= 2;
							l.willExplode = true;
						}
						player.position = positionthing;
						for (var j = 0; j < 2; j++) {
							var thang = 0;
							if (power >= 2) { thang = 3; }
							// Each of the two diagonal slash marks is drawn as one particle, or
							// seven at power 2 or more, all placed at the last bolt's position.
							for (var i = -thang; i <= thang; i++) {
								new Particle(l.position, Vector2.Zero, 4, 10, 10, Color.White, Color.White, i, rand.Next(40, 40 * power), new Vector2(1, 0.02f), new Vector2(1, 0), (MathHelper.PiOver4 + j * MathHelper.PiOver2));
							}
						}
					}
					dashslicetime++;
				}
				#endregion
				// An enemy combo chains Normal1 into Normal2 and Normal2 into Normal3 once
				// framesuntilshot drops below -14 or -19. Until then delete is held false so the
				// current blade stays alive.
				if (combo && ownedbyenemy && arikan.astral == this) {
					if (attacktype == SwordType.Normal1) {
						if (framesuntilshot < -14) {
							arikan.astral = new AstralBlade(arikan, SwordTypeOverride.Normal2, poweroverride);
						}
					else {delete = false;}
					}
					if (attacktype == SwordType.Normal2) {
						if (framesuntilshot < -19) {
							arikan.astral = new AstralBlade(arikan, SwordTypeOverride.Normal3, poweroverride);
						}
						else { delete = false; }
					}
				}
				// Near the end of a Beam swing a separate BeamProjectile blade is launched once;
				// setting dashslicetime to 1 stops it repeating.
				if (attacktype == SwordType.Beam && time > 0.9f && dashslicetime == 0) {
					dashslicetime = 1;
					if (!ownedbyenemy) {
						new AstralBlade(player, SwordTypeOverride.BeamProjectile, power);
					}
					else {
						new AstralBlade(arikan, SwordTypeOverride.BeamProjectile, power);
					}
				}
				// Saved as the starting point for next frame's sub-step interpolation.
				if (!ownedbyenemy) { lastposition = player.positioncenter(); }
				else { lastposition = arikan.position; }
		}
	}
}
}
