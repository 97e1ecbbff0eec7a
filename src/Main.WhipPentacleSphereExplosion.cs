/*
 * Defines three shots: a whip that swings out from an anchor, a pentacle that fires five lasers,
 * and a timed fire sphere that deals damage in a radius. Each Whip Update advances a frame counter
 * and re-anchors the whip root. During frames 1–5 it probes terrain and platforms along the swing,
 * which can end the extension early and launch the player. It then eases the segments into a line,
 * tests hits at both old and new segment positions, spawns particles, may grab an item pickup and
 * reel it in, and fades out. Draw stores the shot texture in whip.particle.texture, which the next
 * Update compares to whitepixel. Pentacle does all its work in Init and deletes itself, while
 * SphereExplosion counts down while damaging, then fades.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Whip : PlayerShot
        {
            /// <summary>
            /// Runs once per game frame. Frames below 0 are a wind-up, frames 1–5 extend the whip,
            /// and from frame 10 the whip fades until deletion.
            /// </summary>
            public override void Update()
            {
				// Fires only on the single Update where the counter still reads -6 before it is
				// incremented, so the kickback pose is set once per swing.
				if (frame == -6 && player is Boki && e == null)
				{
					player.frame = 0;
					player.shootState = Player.ShootState.BigKickback;
					player.shootFrame = 0;
				}
                
				frame++;
                // With e set, the root follows e plus eoffset and hits are tested against the
                // player instead of enemies. If e is dead, the root stays where it was last frame.
                if (e != null) {
                    if (!e.dead) {
                        Microsoft.Xna.Framework.Vector2 enemyCenter = e.position;
                        // Picks the copy of e's X, shifted by -playwidth, 0 or +playwidth, nearest
                        // the current root, so the whip never jumps across the wrap seam. For
                        // example, with playwidth 800, root X 790 and e at X 10, candidate 810 is
                        // 20 away against 780, so 810 is used. Y is handled the same way only when
                        // loopvertically is set.
                        if (gamemode != GameMode.Mission) {
                            for (int x = -1; x <= 1; x++) {
                                if (Math.Abs(e.position.X + x * playwidth - whip.position.X) < Math.Abs(enemyCenter.X - whip.position.X)) {
                                    enemyCenter.X = e.position.X + x * playwidth;
                                }
                            }
                            if (loopvertically) {
                                for (int y = -1; y <= 1; y++) {
                                    if (Math.Abs(e.position.Y + y * playheight - whip.position.Y) < Math.Abs(enemyCenter.Y - whip.position.Y)) {
                                        enemyCenter.Y = e.position.Y + y * playheight;
                                    }
                                }
                            }
                        }
                        whip.position = enemyCenter + eoffset;
                    }
                } else if (player is Boki) {
					whip.position = player.position + player.handpos;
				} else {
					whip.position = position;
				}
                // The sprite height doubles as the spacing between segments, so a taller segment
                // box gives a longer whip.
                int segmentsize = whip.boxEven.Height;
                // A copy of the segment positions before they move this frame. Collision tests
                // both old and new points, which sweeps the whole motion, and particles streak
                // from old to new.
                Microsoft.Xna.Framework.Vector2[] oldpos = new Microsoft.Xna.Framework.Vector2[whip.positions.Length];
                for (int a = 0; a < oldpos.Length; a++) {
                    oldpos[a] = whip.positions[a];
                }
                bool attack = false;
                // Extension phase. Four sub-steps per frame sample points further along the reach.
                if (frame >= 1 && frame <= 5) {
                    for (int i = 0; i < 4; i++) {
                        if (frame <= 5) {
                            // A hook swing needs an upward aim (speed.Y below -0.2), no e, an
                            // airborne player and a Boki player. Its probe starts from the shot's
                            // own position rather than the whip root.
                            bool hook = speed.Y < -0.2f && e == null && !player.onground && player is Boki;
                            // For frame 1 the ratio is negative and is clamped to 0. Frame 2 with
                            // i=0 gives 0, and frame 5 with i=3 gives 3.75/4 = 0.9375 of the full
                            // reach of 0.8 × segments × segmentsize.
                            float ratio = (frame - 2 + i / 4f) / 4f;
                            if (ratio < 0) {
                                ratio = 0;
                            }
                            Microsoft.Xna.Framework.Vector2 wpos;
                            if (hook) {
                                wpos = position + speed * whip.speeds.Length * segmentsize * 0.8f * ratio;
                            } else {
                                wpos = whip.position + speed * whip.speeds.Length * segmentsize * 0.8f * ratio;
                            }
                            // A terrain hit counts as an attack. When aimed upward, every segment
                            // is snapped to the hit point, so the whip appears stuck there.
                            if (TerrainCheckCamera(wpos) && frame <= 5) {
                                attack = true;
                                if (speed.Y < -0.2f) {
                                    for (int j = 0; j < whip.speeds.Length; j++) {
                                        whip.positions[j] = wpos;
                                    }
                                }
                            }
                            // Done on the first sub-step only. For each platform object of type 4
                            // and platformtype 0, the endpoints are shifted by camera and wrapped,
                            // and right is pushed by playwidth until it is not left of left. A
                            // short probe from one segment behind wpos to three ahead counts as a
                            // crossing when its X range overlaps the platform and its ends lie on
                            // opposite sides of the platform line.
                            if (i == 0) {
                                if (hook) {
                                    for (int j = 0; j < specialobjects.Count(); j++) {
                                        if (specialobjects[j].type == 4 && specialobjects[j].platformtype == 0) {
                                            Microsoft.Xna.Framework.Vector2 left = new Microsoft.Xna.Framework.Vector2(specialobjects[j].GetPlatformPos1().X + camera, specialobjects[j].GetPlatformPos1().Y);
                                            Microsoft.Xna.Framework.Vector2 right = new Microsoft.Xna.Framework.Vector2(specialobjects[j].GetPlatformPos2().X + camera, specialobjects[j].GetPlatformPos2().Y);
                                            left = Loop(left);
                                            right = Loop(right);
                                            while (right.X < left.X) {
                                                right.X += playwidth;
                                            }
                                            Microsoft.Xna.Framework.Vector2 topos = wpos + speed * segmentsize * 3;
                                            Microsoft.Xna.Framework.Vector2 frompos = wpos - speed * segmentsize * 1;
                                            if (topos.X > left.X || frompos.X > left.X) {
                                                if (topos.X < right.X || frompos.X < right.X) {
                                                    if (Math.Sign(SideOfLine(left, right, topos)) != Math.Sign(SideOfLine(left, right, frompos))) {
                                                        attack = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Jumping frame to 6 ends the extension, because the frame <= 5 checks
                            // make the remaining sub-steps do nothing. attack stays true for the
                            // rest of this Update, so the collision and particle blocks below
                            // still run once.
                            if (attack) {
                                frame = 6;
				                // Hook launch. When the aim has a horizontal part above 0.1,
				                // direction takes its sign, so xspeed becomes |speed.X| × 15. For
				                // example, speed.X -0.5 gives direction -1 and xspeed 7.5. yspeed
				                // is set to -15, the shot delay is cut by 3, and the double jump
				                // is restored.
				                if (hook) {
					                Sound.Play("dooropen", 1, 1);
					                player.SetPlayerAnim(3);
					                if (Math.Abs(speed.X) > 0.1f) {
						                player.direction = Math.Sign(speed.X);
					                }
					                player.xspeed = speed.X * 15 * player.direction;
					                if (Math.Abs(speed.X) > 0.1f) {
					                    player.xmomentum = 0.8f;
					                }
					                player.xmomentumdamage = false;
					                player.yspeed = -15;
					                player.shotdelay -= 3;
					                player.forcefulljump = true;
					                player.doublejumped = false;
				                }
                            }
                        }
                    }
                }
                // Runs for frames 0–4, and again on the frame an attack is found. Segment a
                // targets the root plus a × segmentsize along speed. Without an attack, each frame
                // closes 40% of the gap and halves the speeds, but on an attack the positions stay
                // put, for example snapped to a terrain hit.
                if (frame >= 0 && frame < 5 || attack) {
                    bool attackhit = false;
                    Microsoft.Xna.Framework.Vector2 xspeed = speed;
                    for (int a = 0; a < whip.speeds.Length; a++) {
                        Microsoft.Xna.Framework.Vector2 wpos = whip.position + xspeed * segmentsize * a;
                        if (!attack) {
                            whip.positions[a] += (wpos - whip.positions[a]) * 0.4f;
                            whip.speeds[a] *= 0.5f;
                        }
                        // Without e, enemies are tested with radius 5 and damage 18 at the new and
                        // old points. For whiptypes 1, 2 and 6 an electric entry is added to
                        // collisioninfo before each of the two calls. With e, the player is tested
                        // with damage 10, and a return of 2 counts as a hit.
                        if (e == null) {
                            if (whiptype == 1 || whiptype == 2 || whiptype == 6) {
                                collisioninfo.Add("electric:" + 1);
                            }
                            attackhit |= CollisionRadiusEnemy(whip.positions[a], 5, 18, shotid, originalshottypes, true, 1, speed) == DamageRet.HitFull;
                            if (whiptype == 1 || whiptype == 2 || whiptype == 6) {
                                collisioninfo.Add("electric:" + 1);
                            }
                            attackhit |= CollisionRadiusEnemy(oldpos[a], 5, 18, shotid, originalshottypes, true, 1, speed) == DamageRet.HitFull;
                        } else {
                            attackhit |= CollisionRadiusPlayer(whip.positions[a], 10, 10, e) == 2;
                            attackhit |= CollisionRadiusPlayer(oldpos[a], 5, 10, e) == 2;
                        }
                    }
                    // Reacts once per Update however many segments hit: a 3-frame freeze, an
                    // explosion at the tip and two sounds.
                    if (attackhit) {
                        FreezeForFrames(3);
                        BigExplosion(whip.positions[whip.positions.Length - 1], 5, 0.1f, 0.1f, Microsoft.Xna.Framework.Graphics.Color.White);
                        Sound.Play("crash", 1, 1);
                        Sound.Play("explode3", 1, 1);
                    }
                }
                if (frame < 5 || attack) {
                    for (int i = 0; i < whip.speeds.Length; i++) {
                        // Streak scale grows with distance moved, so a 40-pixel move gives 0.2.
                        // Life rises from 5 at the root to 7 near the tip. With 10 segments, i=4
                        // gives 5 + 1 (1.2 truncated) and i=7 gives 5 + 2.
                        float scale = Distance(oldpos[i], whip.positions[i]) * 0.005f;
                        int life = 5 + (int)(3f * i / whip.speeds.Length);
                        // With e, whiptypes 0, 5 and 7 use this branch. Without e, they use it
                        // only when Powerup(7) is absent. Powerup(8) selects it on its own,
                        // whatever e is.
                        if ((e != null && (whiptype == 0 || whiptype == 5 || whiptype == 7)) || (e == null && ((whiptype == 0 || whiptype == 5 || whiptype == 7) && !player.Powerup(7)) || player.Powerup(8))) {
                            int type = 5;
                            float size = 5;
                            float ratio = 1;
                            // The larger particle type applies only without e, even though
                            // Powerup(8) can select this branch when e is set.
                            if (e == null && player.Powerup(8)) {
                                type = 1;
                                size = 10;
                                ratio = 3;
                            }
                            // During the wind-up (negative frames) the particles are drawn at half
                            // size.
                            if (frame < 0) {
                                size /= 2;
                            }
                            // The last two segments use a different tint from the rest. Whiptype 5
                            // instead sweeps the hue by (i-2)/(n-2) across the segments.
                            Microsoft.Xna.Framework.Graphics.Color c = i >= whip.positions.Length - 2 ? new Microsoft.Xna.Framework.Graphics.Color(255, 50, 50) : new Microsoft.Xna.Framework.Graphics.Color(50, 255, 50);
                            Microsoft.Xna.Framework.Graphics.Color d = Microsoft.Xna.Framework.Graphics.Color.White;
                            if (whiptype == 7) {
                                c = i >= whip.positions.Length - 2 ? new Microsoft.Xna.Framework.Graphics.Color(50, 50, 255) : new Microsoft.Xna.Framework.Graphics.Color(255, 50, 50);
                                d = Microsoft.Xna.Framework.Graphics.Color.Magenta;
                            }
                            if (whiptype == 5) {
                                c = HSV((float)(i - 2) / (float)(whip.positions.Length - 2), 1, 1, 1);
                                d = Microsoft.Xna.Framework.Graphics.Color.Lerp(c, Microsoft.Xna.Framework.Graphics.Color.White, 0.5f);
                            }
                            Particle p = new Particle((oldpos[i] + whip.positions[i]) / 2, Microsoft.Xna.Framework.Vector2.Zero, type, size, size, c, d, 0, life, new Microsoft.Xna.Framework.Vector2(scale, 0.05f * ratio), new Microsoft.Xna.Framework.Vector2(scale, 0), AngleTo(oldpos[i], whip.positions[i]), 3);

                        } else if (whiptype == 1 || whiptype == 2 || whiptype == 6 || player.Powerup(7)) {
                            ParticleSp p = new ParticleSp(ParticleSpType.Lightning);
                            p.position = oldpos[i];
                            p.position2 = whip.positions[i];
                            p.deletetime = 1;
                            p.deletespeed = 1f / life;
                            p.laserwidth *= 3;
                            if (frame < 0) {
                                p.laserwidth /= 4;
                            }
                            p.layer = 0;
                            if ((i >= whip.positions.Length - 1 && whiptype == 1) || whiptype == 6) {
                                p.customlasercolor = true;
                                p.colortarget = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 0);
                            }
                        }
                        else if (whiptype == 3 || whiptype == 4) {
                            int type = 5;
                            float size = 5;
                            float ratio = 1;
                            if (e == null && player.Powerup(8)) {
                                type = 1;
                                size = 10;
                                ratio = 3;
                            }
                            if (frame < 0) {
                                size /= 2;
                            }
                            if (i < whip.positions.Length - 1) {
                                Particle p = new Particle((oldpos[i] + whip.positions[i]) / 2, Microsoft.Xna.Framework.Vector2.Zero, type, size, size, (whiptype == 4) ? new Microsoft.Xna.Framework.Graphics.Color(255, 128, 50) : new Microsoft.Xna.Framework.Graphics.Color(50, 200, 255), Microsoft.Xna.Framework.Graphics.Color.White, 0, life, new Microsoft.Xna.Framework.Vector2(scale, 0.05f * ratio), new Microsoft.Xna.Framework.Vector2(scale, 0), AngleTo(oldpos[i], whip.positions[i]), 3);
                            } else {
                                ParticleSp p;
                                if (whiptype == 3)
                                    p = new ParticleSp(ParticleSpType.Water);
                                else
                                    p = new ParticleSp(ParticleSpType.Fire);
                                p.position = (oldpos[i] + whip.positions[i]) / 2;
                                if (whiptype == 3) {
                                    p.scale = new Microsoft.Xna.Framework.Vector2(scale, 0.1f * ratio) * this.scale * 8;
                                } else {
                                    p.scale = new Microsoft.Xna.Framework.Vector2(scale, 0.05f * ratio) * this.scale * 8;
                                }
                                p.deletetime = 1;
                                p.angle = AngleTo(oldpos[i], whip.positions[i]);
                                p.layer = 0;
                                // Starting at (1,1), whose squared length is 2, forces at least
                                // one random draw. Draws repeat until the vector lies inside the
                                // unit circle and are then divided by 3, so the drift is at most
                                // 1/3.
                                p.speed = new Microsoft.Xna.Framework.Vector2(1);
                                while (DistanceSq(Microsoft.Xna.Framework.Vector2.Zero, p.speed) > 1) {
                                    p.speed = new Microsoft.Xna.Framework.Vector2(RandUnit(), RandUnit());
                                }
                                p.speed /= 3;
                            }
                        }
                    }
                }
                // Sounds play only on frame 0, and only when playsound is set. Either powerup
                // replaces the per-type second sound with a quieter common one.
                if (frame == 0 && playsound) {
                    Sound.Play("swosh", 0.5f, 1f, true, whip.position);
                    if (player.Powerup(8) && e == null) {
                        Sound.Play("flame", 0.5f, 1f, true, whip.position);
						Sound.Play("explode", 0.6f, 1f, true, whip.position);
                    }
                    if (player.Powerup(7) && e == null) {
                        Sound.Play("shine", 1f, 1f, true, whip.position);
                    }
                    if (!player.Powerup(7) && !player.Powerup(8)) {
                        if (whiptype == 1) {
                            Sound.Play("zap", 1f, 1f, true, whip.position);
                        } else if (whiptype == 3 || whiptype == 4) {
                            Sound.Play("blub", 1f, 1f, true, whip.position);
                            if (whiptype == 3)
                                Sound.Play("drillstart", 0.2f, 1f, true, whip.position);
                            else
                                Sound.Play("explode", 0.6f, 1f, true, whip.position);
                        } else if (whiptype == 2 || whiptype == 6) {
                            Sound.Play("drillstart", 0.5f, 0.8f, true, whip.position);
                        } else {
                            Sound.Play("drillstart", 0.5f, 1f, true, whip.position);
                        }
                    } else {
                        Sound.Play("drillstart", 0.3f, 1f, true, whip.position);
                    }
                }
                // Fade amount: 0 until frame 10 and 1 at frame 20. With e it is divided by 8, so
                // it reaches 1 at frame 90. It drives the glow size, the whip width, the drawn tip
                // and deletion.
                float ratio2 = (frame - 10) / 10f;
                if (e != null) {
                    ratio2 /= 8;
                }
                ratio2 = Microsoft.Xna.Framework.MathHelper.Clamp(ratio2, 0, 1);
                // Per-frame glow particles at the tip and/or the root, chosen by powerup and then
                // whiptype. They shrink as the fade amount rises.
                if (frame >= 0) {
                    if (e == null && (player.Powerup(8) || player.Powerup(7))) {
                        Particle p = new Particle(whip.positions[whip.positions.Length - 1], Microsoft.Xna.Framework.Vector2.Zero, 2, 0.6f * (1 - ratio2), 0, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Blue, 0, 20);
                    } else if (whiptype == 0) {
                        Particle p = new Particle(whip.position, Microsoft.Xna.Framework.Vector2.Zero, 12, 0.1f * (1 - ratio2), 0.2f * (1 - ratio2), Microsoft.Xna.Framework.Graphics.Color.Green, new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, 1f), 0, 5, 5);
                    } else if (whiptype == 5) {
                        Particle p = new Particle(whip.position, Microsoft.Xna.Framework.Vector2.Zero, 12, 0.1f * (1 - ratio2), 0.2f * (1 - ratio2), Microsoft.Xna.Framework.Graphics.Color.Pink, new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, 1f), 0, 5, 5);
                    } else if (whiptype == 7) {
                        Particle p = new Particle(whip.position, Microsoft.Xna.Framework.Vector2.Zero, 12, 0.1f * (1 - ratio2), 0.2f * (1 - ratio2), Microsoft.Xna.Framework.Graphics.Color.Red, new Microsoft.Xna.Framework.Graphics.Color(1f, 0f, 0f, 1f), 0, 5, 5);
                    } else if (whiptype == 1) {
                        Particle p = new Particle(whip.positions[whip.positions.Length - 1], Microsoft.Xna.Framework.Vector2.Zero, 2, 0.6f * (1 - ratio2), 0, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Blue, 0, 20);
                        Particle p2 = new Particle(whip.positions[0], Microsoft.Xna.Framework.Vector2.Zero, 2, 0.6f * (1 - ratio2), 0, Microsoft.Xna.Framework.Graphics.Color.White, Microsoft.Xna.Framework.Graphics.Color.Blue, 0, 20);
                    } else if (whiptype == 2) {
                        Particle p = new Particle(whip.positions[whip.positions.Length - 1], Microsoft.Xna.Framework.Vector2.Zero, 5, 0.2f * (1 - ratio2), 0.3f * (1 - ratio2), new Microsoft.Xna.Framework.Graphics.Color(200, 200, 200), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 0, 5, Microsoft.Xna.Framework.Vector2.One, Microsoft.Xna.Framework.Vector2.One, AngleTo(whip.positions[whip.positions.Length - 2], whip.positions[whip.positions.Length - 1]), 4);
                        Particle p2 = new Particle(whip.position, Microsoft.Xna.Framework.Vector2.Zero, 5, 0.2f * (1 - ratio2), 0.3f * (1 - ratio2), new Microsoft.Xna.Framework.Graphics.Color(200, 200, 200), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 0, 5, Microsoft.Xna.Framework.Vector2.One, new Microsoft.Xna.Framework.Vector2(1, 0), AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speed), 5);
                    } else if (whiptype == 6) {
                        Particle p = new Particle(whip.positions[whip.positions.Length - 1], Microsoft.Xna.Framework.Vector2.Zero, 5, 0.2f * (1 - ratio2), 0.3f * (1 - ratio2), new Microsoft.Xna.Framework.Graphics.Color(224, 91, 0), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 0, 5, Microsoft.Xna.Framework.Vector2.One, Microsoft.Xna.Framework.Vector2.One, AngleTo(whip.positions[whip.positions.Length - 2], whip.positions[whip.positions.Length - 1]), 4);
                        Particle p2 = new Particle(whip.position, Microsoft.Xna.Framework.Vector2.Zero, 5, 0.2f * (1 - ratio2), 0.3f * (1 - ratio2), new Microsoft.Xna.Framework.Graphics.Color(224, 91, 0), Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 0, 5, Microsoft.Xna.Framework.Vector2.One, new Microsoft.Xna.Framework.Vector2(1, 0), AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speed), 5);
                    }
                }
                // Grabbing is possible only in frames 2–10 while nothing is held. The tip must
                // come within size × 48 of a point size × 32 above the pickup. The loop does not
                // stop at the first match, so the last matching pickup in the list is kept, and
                // every match has its timer raised to at least 300.
                if (grabbeditem == null && !(frame < 2 || frame > 10)) {
                    for (int i = 0; i < Items.itempickups.Count(); i++) {
                        if (Items.itempickups[i].delete == false) {
                            if (DistanceSq(whip.positions[whip.positions.Length - 1], Items.itempickups[i].position + new Microsoft.Xna.Framework.Vector2(0, Items.itempickups[i].size * -32)) < Items.itempickups[i].size * 48 * Items.itempickups[i].size * 48) {
                                grabbeditem = Items.itempickups[i];
                                if (Items.itempickups[i].timer < 300) {
                                    Items.itempickups[i].timer = 300;
                                }
                                if (e == null) {
                                    Sound.Play("dooropen", 1f, 1f);
                                }
                            }
                        }
                    }
                }
                if (grabbeditem != null) {
                    // The sine ease goes from 0 at frame 10 to 1 at frame 20; at frame 15 it is
                    // sin(π/4) ≈ 0.707. The target slides from the tip to the root, shifted down
                    // by size × 32 to undo the upward offset used in the grab test. Pulling stops
                    // once the ease reaches 1.
                    float ratio = (frame - 10) / 10f;
                    ratio = Microsoft.Xna.Framework.MathHelper.Clamp(ratio, 0, 1);
                    ratio = (float)Math.Sin(ratio * pi / 2);
                    if (ratio < 1f) {
                        Microsoft.Xna.Framework.Vector2 toobj = Microsoft.Xna.Framework.Vector2.Lerp(whip.positions[whip.positions.Length - 1], whip.position, ratio) + new Microsoft.Xna.Framework.Vector2(0, grabbeditem.size * 32);
                        // The item is first moved to its wrapped copy nearest the root, then 30%
                        // of the way to the target each frame, so it never drifts across the seam.
                        Microsoft.Xna.Framework.Vector2 objcenter = grabbeditem.position;
                        for (int x = -1; x <= 1; x++) {
                            if (Math.Abs(grabbeditem.position.X + x * playwidth - whip.position.X) < Math.Abs(objcenter.X - whip.position.X)) {
                                objcenter.X = grabbeditem.position.X + x * playwidth;
                            }
                        }
                        if (loopvertically) {
                            for (int y = -1; y <= 1; y++) {
                                if (Math.Abs(grabbeditem.position.Y + y * playheight - whip.position.Y) < Math.Abs(objcenter.Y - whip.position.Y)) {
                                    objcenter.Y = grabbeditem.position.Y + y * playheight;
                                }
                            }
                        }
                        grabbeditem.position = objcenter;
                        grabbeditem.position += (toobj - grabbeditem.position) * 0.3f;
                    }
                }
                if (whiptype == 1) {
                    // Whiptype 1 cycles its sprite row. Multiplication binds before %, so frame 7
                    // gives 864 - 35 % 32 = 861. C# keeps the sign of a remainder, so frame -2
                    // gives 864 + 10 = 874.
                    whip.boxEven.Y = 864 - frame * 5 % (32);
                    whip.boxOdd.Y = whip.boxEven.Y;
                    whip.boxEnd.Y = whip.boxEven.Y;
                }
                whip.width = 1f - ratio2;
                if (whiptype == 1) {
                    // The random factor, 0.25 to 1.0, is seeded from frame/2. Frames 4 and 5 both
                    // seed 22 × 237, so the flicker holds for two frames and repeats identically
                    // on every run.
                    whip.width *= (float)new Random((frame / 2 + 20) * 237).NextDouble() * 0.75f + 0.25f;
                }
                // Without e, either powerup draws the whip as a chain of Fire or Water particles,
                // one per adjacent segment pair, scaled by the gap / 25. Width is then zeroed so
                // the normal whip is hidden. With both powerups, each particle is stretched ×3,
                // halved in height, given a random drift and moved 232 down its sprite sheet.
                if (e == null && (player.Powerup(8) || player.Powerup(7))) {
                    for (int i = 0; i < whip.positions.Length - 1; i++) {
                        ParticleSp p;
                        if (player.Powerup(8))
                            p = new ParticleSp(ParticleSpType.Fire);
                        else
                            p = new ParticleSp(ParticleSpType.Water);
                        p.position = (whip.positions[i] + whip.positions[i + 1]) / 2;
                        p.angle = AngleTo(whip.positions[i], whip.positions[i + 1]);
                        p.scale = new Microsoft.Xna.Framework.Vector2(Distance(whip.positions[i], whip.positions[i + 1]) / 25, 0.15f * whip.width);
                        if (player.Powerup(7))
                            p.scale.X *= 1.5f;
                        p.deletetime = 1;
                        p.deletespeed = 0.1f;
                        if (player.Powerup(7) && player.Powerup(8)) {
                            p.scale.X *= 3;
                            p.scale.Y /= 2;
                            p.speed = new Microsoft.Xna.Framework.Vector2(1);
                            while (DistanceSq(Microsoft.Xna.Framework.Vector2.Zero, p.speed) > 1) {
                                p.speed = new Microsoft.Xna.Framework.Vector2(RandUnit(), RandUnit());
                            }
							p.graphics.Y += 232;
                        }
                    }
                    whip.width = 0;
                }
                // Draw copies shotgraphics into this texture. While it equals whitepixel the whip
                // is drawn at zero width.
                if (whip.particle.texture == whitepixel)
                    whip.width = 0;
                // Deletion follows the fade, at frame 20, or frame 90 when e is set.
                if (ratio2 >= 1)
                    delete = true;
            }
            /// <summary>
            /// Draw runs separately from Update. It records the shot texture for Update's check and
            /// draws the tip sprite additively for whiptypes 0, 5 and 7, unless the powerup chain
            /// is in use.
            /// </summary>
            public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D shotgraphics, Microsoft.Xna.Framework.Matrix cameraMatrix, Microsoft.Xna.Framework.Graphics.Effect effect3d)
            {
                whip.particle.texture = shotgraphics;	
				spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameraMatrix);
                if (e == null && (player.Powerup(8) || player.Powerup(7))) {

                }
                else if (whiptype == 0 || whiptype == 5 || whiptype == 7) {
                    float ratio2 = (frame - 10) / 10f;
                    if (e != null) {
                        ratio2 /= 8;
                    }
                    ratio2 = Microsoft.Xna.Framework.MathHelper.Clamp(ratio2, 0, 1);
                    // ratioend runs from 1 at frame 0 to 0 at frame 5, so the tip grows in as the
                    // whip extends. At frame 2, scale is 1 - max(0, 0.6) = 0.4. It shrinks again
                    // as the fade amount rises.
                    float ratioend = 1 - Microsoft.Xna.Framework.MathHelper.Clamp(frame / 5f, 0, 1);
                    int offset = 0;
                    if (whiptype == 5)
                        offset = 1;
                    if (whiptype == 7)
                        offset = 2;
                    // The source column moves 32 pixels per whiptype offset. The origin (15,15)
                    // centers the 30×30 frame, and the rotation is the aim angle plus a spin of
                    // frame/20.
                    spriteBatch.Draw(shotgraphics, whip.positions[whip.positions.Length - 1], new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(385 + offset * 32, 929, 30, 30)), Microsoft.Xna.Framework.Graphics.Color.White, AngleTo(Microsoft.Xna.Framework.Vector2.Zero, speed) + frame / 20f, Microsoft.Xna.Framework.Vector2.One * 15, 1 - Math.Max(ratio2, ratioend), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
                }
				spriteBatch.End();
            }
            public override void Collision(bool isenemy)
            {
            }
            public override void Delete()
            {
                // Forwards deletion so the whip object's own cleanup runs together with the
                // shot's.
                whip.Delete();
            }
        }
        public class Pentacle : PlayerShot
        {
            /// <summary>
            /// Does all the shot's work at creation and deletes the shot at the end, so Update
            /// never matters.
            /// </summary>
            public override void Init()
            {
                base.Init();
				if (player is Boki) {
					position = player.positioncenter();
				}
                // Five laser5 sounds staggered by i × 4 (0, 4, 8, 12, 16), plus one immediate
                // play.
                for (int i = 0; i < 5; i++) {
                    Sound.PlayDelayed("laser5", 1f, 1f, true, position, false, false, i*4);
                }
                Sound.Play("laser5", 1, -1, true, position);
                BigExplosion(position, 30, 0.3f, 0.2f, Microsoft.Xna.Framework.Graphics.Color.Yellow, true);
                // Each line starts 100 pixels (5 × 20) out at angle i × 72° - 90° and ends at the
                // vertex two steps on, (i+2) × 72° - 90°. Joining every second vertex of five
                // draws a pentagram, and both ends keep moving outward at speed 5.
                for (int i = 0; i < 5; i++) {
                    ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                    p.lasercolor = 5;
                    p.position = position;
                    p.position2 = position;
                    p.speed = AngleToVector(i * pi * 2 / 5 - pi / 2) * 5;
                    p.speed2 = AngleToVector((i + 2) * pi * 2 / 5 - pi / 2) * 5;
                    p.position += p.speed * 20;
                    p.position2 += p.speed2 * 20;
                    p.deletetime = 30;
                }
                // AimRemoteAtEnemy fills five offsets around a point 250 ahead. Offsets no longer
                // than 1 are replaced by a random valid one, so every laser still gets a target.
                // If none are valid, the offsets stay near zero and every laser heads for aimpos
                // itself.
                Microsoft.Xna.Framework.Vector2 aimpos = position + AngleToVector(angle) * 250;
                Microsoft.Xna.Framework.Vector2[] positions = new Microsoft.Xna.Framework.Vector2[5];
                positions = AimRemoteAtEnemy(aimpos, positions, 250, 5, false);
                List<Microsoft.Xna.Framework.Vector2> goodpositions = new List<Microsoft.Xna.Framework.Vector2>();
                for (int i = 0; i < positions.Length; i++) {
                    if (DistanceSq(Microsoft.Xna.Framework.Vector2.Zero, positions[i]) > 1) {
                        goodpositions.Add(positions[i]);
                    }
                }
                if (goodpositions.Count() > 0) {
                    for (int i = 0; i < positions.Length; i++) {
                        if (DistanceSq(Microsoft.Xna.Framework.Vector2.Zero, positions[i]) <= 1) {
                            positions[i] = goodpositions[rand.Next(0, goodpositions.Count())];
                        }
                    }
                }
                // A random rotation dir decides which star direction each laser starts moving in.
                // Laser i launches at (i+dir) × 72° - 90° with speed 6 toward its target, as a
                // player-controlled shot with 10 damage.
                int dir = rand.Next(0, 5);
				
                for (int i = 0; i < 5; i++) {
                    GehligrukaiLaser g = new GehligrukaiLaser(position, aimpos + positions[i], AngleToVector((i + dir) * pi * 2 / 5 - pi / 2) * 6, 10);
                    g.isPlayerControlled = true;
                    g.reflectdamage = 10;
                }
                delete = true;
            }
            public override void Collision(bool isenemy)
            {
            }
            public override void SetShotDelay()
            {
                // Cooldown of 60 between casts.
                SetCooldown(60);
            }
        }
        public class SphereExplosion : EnemyShot
        {
            /// <summary>
            /// Current radius. It grows by radiusadd every Update, including during the fade.
            /// </summary>
            float radius;
            /// <summary>
            /// Frames of damage left. Once it reaches 0 the sphere only fades and deals no more
            /// damage.
            /// </summary>
            int time;
            int damage;
            int palette;
            /// <summary>
            /// Fades from 1 to 0 at disappearspeed per frame after the countdown, which is 30
            /// frames at the default 1/30. Deletion happens when it reaches 0.
            /// </summary>
            float explodepercent = 1;
            /// <summary>
            /// Grows from 0 toward 1. It scales both the hit radius and the drawn size.
            /// </summary>
            float expandpercent = 0;
            public Microsoft.Xna.Framework.Graphics.Color color = Microsoft.Xna.Framework.Graphics.Color.White;
            public float radiusadd;
            public float angle = 0;
            public float alpha = 1;
            public bool rainbow = false;
            public float disappearspeed = 1f / 30;
            /// <summary>
            /// playerdamage goes into reflectdamage and is used against enemies when the shot is
            /// player controlled. enemydamage is used against the player otherwise. Init runs last,
            /// after all fields are set.
            /// </summary>
            public SphereExplosion(Microsoft.Xna.Framework.Vector2 position, float radius, int time, int palette, int playerdamage, int enemydamage, Enemy owner)
            {
                this.position = position;
                this.radius = radius;
                this.time = time;
                this.palette = palette;
                reflectdamage = playerdamage;
                damage = enemydamage;
                this.owner = owner;
                reflectable = false;
                unbreakable = true;
                piercing = true;
                Init();
            }
            public override void Update()
            {
                // Each active frame adds the remaining time to collisioninfo and tests one side. A
                // damage of 0 or less skips the test.
                time--;
                if (time <= 0) {
                    explodepercent -= disappearspeed;
                    if (explodepercent <= 0) {
                        delete = true;
                    }
                } else {
                    bool attackhit = false;
                    collisioninfo.Add("hittime:" + time);
                    if (isPlayerControlled == false) {
                        if (damage > 0) {
                            // The hit radius is truncated to int and uses expandpercent before
                            // this frame's growth, so the first active frame tests radius 0.
                            attackhit = CollisionRadiusPlayer(position, (int)(radius * expandpercent), damage, owner) == 2;
                        }
                    } else {
                        if (reflectdamage > 0) {
                            attackhit = CollisionRadiusEnemy(position, (int)(radius * expandpercent), reflectdamage, shotid, shottypes, true, 2, Microsoft.Xna.Framework.Vector2.Zero) == DamageRet.HitFull;
                        }
                    }
                    // A hit freezes for 15 frames against the player but only 5 when player
                    // controlled, and it always shakes the screen.
                    if (attackhit) {
                        BigExplosion(position, 10, 0.3f, 0.3f, Microsoft.Xna.Framework.Graphics.Color.White);
                        Sound.Play("explode2", 1, -1, true, position);
                        if (isPlayerControlled == false) {
                            FreezeForFrames(15);
                        } else {
                            FreezeForFrames(5);
                        }
                        ShakeScreen(40, 10);
                    }
                }
                // Each frame closes a third of the remaining gap: 0, 0.333, 0.556, 0.704 and so
                // on. The clamp is only a guard.
                expandpercent += (1 - expandpercent) / 3;
                if (expandpercent > 1) {
                    expandpercent = 1;
                }
                radius += radiusadd;
                // Base update runs after the radius and expansion changes.
                base.Update();
            }
            public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture)
            {
                
            }
            /// <summary>
            /// The visible sphere is drawn here rather than in Draw, as two layered fire spheres.
            /// </summary>
            public override void DrawSpecial(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix)
            {
                // factor eases from expandpercent × 4 toward expandpercent as expansion rises,
                // giving a small overshoot. At 0.5 it is lerp(2, 0.5, 0.5) = 1.25, for a scale of
                // 0.625 × radius/128. At 0.802 it gives about 1.025 × radius/128, settling at
                // radius/128.
                float factor = Microsoft.Xna.Framework.MathHelper.Lerp(expandpercent * 4, expandpercent, expandpercent);
                float scale = radius * expandpercent / 128 * factor;
                float alphaadd = 1;
                // Only once time is below zero, i.e. after the last damaging frame, the sphere
                // turns half as bright and 5% smaller. flashpercent rises from 0 to 1 as it fades.
                if (time < 0) {
                    alphaadd = 0.5f;
                    scale *= 0.95f;
                }
                float flashpercent = 1 - explodepercent;
                float rainbow = (this.rainbow) ? 1 : 0;
                int palette = this.palette;
                // An owner with a custom fire color overrides the stored palette, but only for
                // drawing.
                if (owner != null && owner.UseCustomFireColor()) {
                    palette = (int)owner.FireColor();
                }
                // An additive outer layer at 1.1× scale and half alpha sits over an alpha-blended
                // inner layer. Both are animated by time at different rates (÷50 and ÷30) and
                // offset by ±0.2 plus angle.
                Main.DrawFireSphere(spriteBatch, cameramatrix, Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, transition, position, scale * 1.1f, -time / 50f, 0, 0.5f * alphaadd * alpha, flashpercent / 2 + 0.5f, 0.2f + angle, palette, rainbow, color);
                Main.DrawFireSphere(spriteBatch, cameramatrix, Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, transition, position, scale * 1, -time / 30f, 0.5f, alphaadd * alpha, flashpercent, -0.2f + angle, palette, rainbow, color);
            }
        }
    }
}
