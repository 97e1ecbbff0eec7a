/*
 * Runs one enemy with two tentacles, one tick at a time. On the ground, timers (`traveltime`,
 * `inrangetime`, `overridegroundtime`) move it between idling, walking, turning, jumping and a
 * three-phase spray attack (animations 18–20). During that attack a 0..1 intensity `mult` drives
 * tentacle recoil, shots, a looping noise and how much gravity the tentacles feel. When
 * `underwater` is set, `swimming` switches `Update` over to `UpdateUnderwater` until the enemy
 * leaves the water. The `HitTop`/`HitSide`/`HitBottom` collision callbacks feed state back into
 * the next tick. `HitBottom` sets `overridegroundtime` to 3 and each ground tick counts it down,
 * so a value above zero means "recently landed". `UpdateTubes` re-anchors both tentacles to the
 * body after collision every tick, and `Delete` releases the noise and the tentacles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    partial class Main
    {
        public partial class Philyk : Enemy
        {
            /// <summary>
            /// Ground tick. The order is: behaviour decisions, then gravity and double jump, then
            /// knockback and `base.Update`, then collision, then tentacle anchoring. The anchoring
            /// must come after collision so the tentacles attach to the final body position.
            /// </summary>
            public override void Update()
            {
                // The `shadowmetal` flag is copied onto each tentacle particle every tick. It is
                // only ever set to true here, never cleared.
                if (shadowmetal)
                {
                    if (tubes != null)
                    {
                        foreach (Tentacle t in tubes)
                        {
                            t.particle.shadowmetal = true;
                        }
                    }
                }
                // Off-screen processing is on exactly while a looping noise instance exists, so a
                // sound started during an attack keeps being updated or stopped off screen.
                processoffscreen = (noise != null);
                diesfromtop = Main.screentopthreshold > 0;
                // `HitBottom` resets this to 3 on each landing and `Jump` zeroes it. So it stays
                // positive only while ground contact keeps happening within about three ticks.
                if (overridegroundtime > 0)
                    overridegroundtime--;
                // Knockback fades four times faster on the ground (0.12) than in the air (0.03).
                if (overridegroundtime > 0)
                    knockbackdecay = 0.12f;
                else
                    knockbackdecay = 0.03f;
                // `UpdateUnderwater` runs its own `base.Update`, collision and tentacle step.
                // Returning here keeps those from running twice in one tick.
                if (swimming)
                {
                    UpdateUnderwater();
                    return;
                }
                // Eases the body angle back to -π/2 by a fraction of the wrapped difference. For
                // example, from angle 0 on the ground the step is (-π/2)/5 ≈ -0.31 rad; in the air
                // it is /30 ≈ -0.05 rad.
                if (overridegroundtime > 0)
                    angle += MathHelper.WrapAngle(-(float)Math.PI / 2 - angle) / 5;
                else
                    angle += MathHelper.WrapAngle(-(float)Math.PI / 2 - angle) / 30;
                // "Aiming" means the player's center is within 120 px vertically of this enemy's
                // position, so the two are roughly on the same level.
                bool aiming = Math.Abs(player.positioncenter().Y - position.Y) < 120;
                // The detection radius widens from 200 to 300 once `inrangetime` has started
                // counting, so the player has to back further off to be lost than to be noticed.
                int maxrange = 200;
                if (inrangetime > 0)
                    maxrange = 300;
                // `facing` is true when this enemy points toward the player. `playerfacing` is
                // true when the player's direction points at this enemy and they are on the same
                // level.
                bool facing = (Math.Sign(player.position.X - position.X) == direction);
                bool playerfacing = Math.Sign(position.X - player.position.X) == player.direction && aiming;
                // In the database view both flags invert for alternating 600-frame spans. The
                // version offsets the phase: frames 0–599 invert for version 0 (0 % 2 == 0) but
                // not for version 1.
                if (inDatabase && (frame / 600 + version) % 2 == 0)
                {
                    facing = !facing;
                    playerfacing = !playerfacing;
                }

                // Compares squared distances, so no square root is needed. Being in range also
                // requires facing the player (or not being level with them) and an animation from
                // 0 to 8. Turns, the reversal animation 9 and the attack animations 18–20
                // therefore never count as in range.
                bool inrange = DistanceSq(position, player.positioncenter()) < maxrange * maxrange && (facing || !aiming) && animationnum >= 0 && animationnum <= 8;
                bool close = DistanceSq(position, player.positioncenter()) < 130 * 130 && overridegroundtime > 0;
                // `inrangetime` rises by one per grounded tick in range and falls by one per
                // grounded tick out of range. While airborne it is frozen.
                if (inrange && overridegroundtime > 0)
                {
                    inrangetime++;
                }
                else if (overridegroundtime > 0 && inrangetime > 0)
                {
                    inrangetime--;
                }
                // The player faces it while it is in range, level and grounded. Once more than 5
                // ticks have built up, it reverses direction into animation 9 and walks for 300
                // ticks. Earlier than that, or in the database view, it just drops `inrange` and
                // restarts the counter.
                if (inrange && playerfacing && aiming && overridegroundtime > 0)
                {
                    if (inrangetime > 5 && !inDatabase)
                    {
                        Sound.Play("glock", 1, 1, true, position);
                        animationnum = 9;
                        animframe = 0;
                        direction = -direction;
                        traveltime = 300;
                        moving = true;
                        willturn = false;
                    }
                    else
                    {
                        inrange = false;
                        inrangetime = 0;
                    }
                }
                // Frame and animation are saved before advancing so footsteps trigger only on the
                // tick the integer frame changes, not on every fractional step.
                float prevframe = animframe;
                int prevnum = animationnum;
                // The animation runs at half speed while it is grounded and in range, or in
                // animation 0.
                UpdateAnim((inrange && overridegroundtime > 0) || animationnum == 0 ? 0.5f : 1);
                // Footsteps fall on frames 2 and 7 of animation 2 and frames 2 and 6 of animation
                // 11. They are quieter (0.1 rather than 0.25 volume) while the player is in range.
                if (((int)animframe != (int)prevframe || animationnum != prevnum) && ((animationnum == 2 && ((int)animframe == 2 || (int)animframe == 7)) || (animationnum == 11 && ((int)animframe == 2 || (int)animframe == 6))))
                {
                    if (inrange)
                        Sound.Play("yolomowalk", 0.1f, 0.6f, true, position);
                    else
                        Sound.Play("yolomowalk", 0.25f, 0.6f, true, position);
                    DustSmall(position + new Vector2(direction * 5, 50), 5);
                }

                // `mult` is the spray intensity. It stays 0 outside animations 18–20, which later
                // stops the noise and gives the tentacles full gravity through `UpdateTubes(1 -
                // mult)`.
                float mult = 0;
                // Animation 18 ramps `mult` up, 19 holds it at 1 and 20 ramps it down. Throughout,
                // horizontal speed decays by a tenth per tick toward zero.
                if (animationnum >= 18 && animationnum <= 20)
                {
                    speed.X += (0 - speed.X) / 10;
                    mult = 0;
                    if (animationnum == 18)
                    {
                        // The length is taken with `Math.Abs`, matching `UpdateAnim`. For example,
                        // a length of 20 at `animframe` 5 gives `mult` = 0.25.
                        mult = animframe / Math.Abs(animdata[animationnum, 1]);
                    }
                    if (animationnum == 19)
                    {
                        mult = 1;
                    }
                    if (animationnum == 20)
                    {
                        mult = 1 - animframe / Math.Abs(animdata[animationnum, 1]);
                    }
                    // Runs once per tentacle. The tip direction is the angle from the
                    // second-to-last to the last node, wobbled by a sine whose phase differs by
                    // π/2 between the two tentacles.
                    for (int q = 0; q < 2; q++)
                    {
                        float angtotube = AngleTo(tubes[q].positions[tubes[q].positions.Length - 2], tubes[q].positions[tubes[q].positions.Length - 1]);
                        angtotube = angtotube + (float)Math.Sin(frame / 30.0f - q * Math.PI / 2);
                        Vector2 totube = AngleToVector(angtotube);
                        // Each node from index 1 on is pushed against its own wobbled segment
                        // direction, weighted twice, plus the tip direction, scaled by
                        // -0.8·`mult`. With `mult` 1 and the two directions aligned, that is a
                        // recoil of 2.4 per tick opposite the tentacle.
                        for (int i = 1; i < tubes[q].positions.Length; i++)
                        {
                            float ang = AngleTo(tubes[q].positions[i - 1], tubes[q].positions[i]);
                            ang = ang + (float)Math.Sin(frame / 20.0f + i * 0.05f + q * Math.PI / 2);
                            Vector2 to = AngleToVector(ang);

                            tubes[q].speeds[i] += (to * 2 + totube) * -0.8f * mult;
                        }

                        // Shots start once `mult` reaches 0.2, from the node six back from the
                        // tip. The shot type depends on the `Randomized` flag, the version and the
                        // weather; a non-randomized version other than 1 fires nothing while it is
                        // sunny.
                        if (mult >= 0.2f)
                        {
                            if (Enemy.Randomized)
                            {
                                // The period is 21 frames for version 0 and 15 for version 1. Both
                                // are odd, so the frame's parity picks exactly one tentacle per
                                // firing frame and the tentacles alternate.
                                if (frame % (21 - version * 6) == 0 && (frame + q) % 2 == 0)
                                {
                                    PandemoniumShot(0, 0, tubes[q].positions[tubes[q].positions.Length - 6], angtotube, true);
                                }
                            }
                            else if (version == 1)
                            {
                                if ((frame + q) % 2 == 0)
                                {
                                    // Version 1 fires magma from each tentacle on alternate frames
                                    // at speed 6·`mult`. The shot is put on layer 0 when
                                    // `GetArmLayer` is false for the tentacle index.
                                    var shot = new PhilykMagma(tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(angtotube) * mult * 6, 40, 1, this);
                                    if (!GetArmLayer(q))
                                        shot.fire.layer = 0;
                                }
                            }
                            else if (!IsWeather(WeatherEffect.Sunny))
                            {
                                // The fire shot is created at half scale with a timer of 20.
                                ExchikkeShot shot = new ExchikkeShot(1, tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(angtotube) * mult * 6, this);
                                if (!GetArmLayer(q))
                                    shot.fire.layer = 0;
                                shot.fire.scale /= 2;
                                shot.timer = 20;
                            }
                        }
                        // `per` climbs from 0 to 1 as `traveltime` runs down from the 240 set at
                        // attack start. The fast `sin(per * 200)` term makes the pitch warble.
                        // Example with `per` 0: `mult` 1 gives pitch 1 and `mult` 0.5 gives pitch
                        // 0.
                        float per = 1 - traveltime / 240.0f;
                        float pitch = (1 - per / 4 + (float)Math.Sin(per * 200) * 0.9f) * mult * 2 - 1;
                        // The looping noise is created lazily at zero volume, then volume, pitch
                        // and pan are set from `mult` and position. Both loop passes write the
                        // same values.
                        if (noise == null)
                            noise = Sound.Play("noise", 0, -1, true, position, true);
                        noise.Volume = mult * 0.15f * Sound.GetVolumeMult(position);
                        noise.Pitch = pitch;
                        noise.Pan = Sound.GetPan(position);
                        // Every third frame `shot2` plays once per tentacle, scaled by `mult`.
                        if (frame % 3 == 0)
                            Sound.Play("shot2", mult * 0.4f, pitch, true, position);
                    }
                    // The hold phase ends when `traveltime` runs out. Only animation 19 is
                    // switched to the ramp-down here.
                    traveltime--;
                    if (traveltime <= 0 && animationnum == 19)
                    {
                        animationnum = 20;
                        animframe = 0;
                    }
                }
                else
                {
                    // An attack starts only when all of these hold: grounded, in range, more than
                    // 30 ticks of `inrangetime`, and either close or `inrangetime` above
                    // `brickheight`. It holds for 240 ticks.
                    if ((close || inrangetime > brickheight) &&
                        inrange && inrangetime > 30 && overridegroundtime > 0)
                    {
                        animationnum = 18;
                        animframe = 0;

                        traveltime = 4 * 60;
                    }
                    else if (willturn)
                    {
                        // A pending turn starts animation 16 only from animation 0, 2 or 11.
                        // `UpdateAnim` flips direction and clears `willturn` when 16 ends.
                        if (animationnum == 0 || animationnum == 2 || animationnum == 11)
                        {
                            animationnum = 16;
                            animframe = 0;
                        }
                    }
                    else if (hitthisframe)
                    {
                        // On a hit the stored damage is cleared. If grounded, the enemy faces
                        // against the sign of `hitfrom.X`, switches to animation 11 and walks for
                        // 120–179 ticks (`rand.Next`'s upper bound is exclusive).
                        hitdamage = 0;
                        if (overridegroundtime > 0)
                        {
                            if (hitfrom.X > 0)
                            {
                                direction = -1;
                            }
                            if (hitfrom.X < 0)
                            {
                                direction = 1;
                            }
                            if (animationnum != 11)
                            {
                                animationnum = 11;
                                animframe = 0;
                            }
                            moving = true;
                            traveltime = rand.Next(120, 180);
                        }
                    }
                    else if (moving || overridegroundtime == 0)
                    {
                        // Walking also runs whenever it is airborne. Animation 0 advances to 1.
                        // Falling while in animation 2 drops into animation 5 at frame 3.
                        if (!(inrange && close))
                        {
                            if (animationnum == 0)
                            {
                                animationnum = 1;
                                animframe = 0;
                            }
                            if (speed.Y > 0 && overridegroundtime == 0 && animationnum == 2)
                            {
                                animationnum = 5;
                                animframe = 3;
                            }
                        }
                        // The walk timer runs only while out of range. It drains four per tick
                        // when neither side faces the other.
                        if (!inrange)
                        {
                            traveltime--;
                            if (!facing && !playerfacing)
                                traveltime -= 3;
                        }
                        // Base speed is 1.5, or 2.5 when heading toward an unaware player or in
                        // animation 11. It is divided by 3 in range and by a further 2 when close.
                        // For example, 2.5 becomes about 0.83, then about 0.42.
                        float walkspeed = 1.5f;
                        if ((!playerfacing && facing) || animationnum == 11)
                            walkspeed = 2.5f;
                        if (inrange)
                            walkspeed = walkspeed / 3;
                        if (inrange && close)
                        {
                            walkspeed = walkspeed / 2;
                        }
                        // Speed eases a fifth of the way to the target each tick. Animations 16,
                        // 7, 9 and 10 ease toward a standstill instead.
                        if (animationnum != 16 && animationnum != 7 && animationnum != 9 && animationnum != 10)
                            speed.X += (direction * walkspeed - speed.X) / 5;
                        else
                            speed.X += (0 - speed.X) / 5;
                        // Up close and in range it stops walking and idles for 20 ticks.
                        if (inrange && close)
                        {
                            traveltime = 20;
                            moving = false;
                        }
                        // When the walk ends, it jumps if the player is more than 50 px above and
                        // not facing it. It then idles for `rand.Next(30, brickheight)` ticks,
                        // doubled if the player is facing it.
                        if (traveltime <= 0)
                        {
                            if (player.position.Y < position.Y - 50 && !playerfacing)
                            {
                                Jump();
                            }
                            traveltime = rand.Next(30, brickheight);
                            if (playerfacing)
                            {
                                traveltime *= 2;
                            }
                            moving = false;
                        }
                    }
                    else
                    {
                        // Idle branch. Walking animations 2 and 11 drop to animation 3.
                        if (animationnum == 2 || animationnum == 11)
                        {
                            animationnum = 3;
                            animframe = 0;
                        }
                        // When both face each other the idle timer ticks only when `frame % 8 ==
                        // 0`, so the idle lasts eight times longer. Version 1 caps idles at 10
                        // ticks.
                        if (overridegroundtime > 0)
                        {
                            if (!(facing && playerfacing && frame % 8 > 0))
                                traveltime--;
                        }
                        if (version > 0 && traveltime > 10)
                            traveltime = 10;
                        speed.X += (0 - speed.X) / 5;
                        // When the idle expires it walks for 120–179 ticks. With probability 3/4
                        // it heads toward the player, or away if the player is facing it, and
                        // queues a turn when that differs from its current direction.
                        if (traveltime <= 0)
                        {
                            traveltime = rand.Next(120, 180);
                            moving = true;
                            if (rand.Next(0, 4) > 0)
                            {
                                int newdir;
                                if (player.position.X > position.X)
                                    newdir = 1;
                                else
                                    newdir = -1;
                                if (playerfacing)
                                    newdir = -newdir;
                                if (newdir != direction)
                                    willturn = true;
                            }
                        }
                    }
                }

                // The first collision point leads the body horizontally by four ticks of speed.
                collisionoffset[0] = new Vector2(speed.X * 4, 0);

                // Once `mult` is back to 0, for example after animation 20 ends, the attack noise
                // is stopped and released.
                if (mult == 0 && noise != null)
                {
                    noise.Stop();
                    noise = null;
                }

                // Gravity is 0.1 per tick. The rising animation 4 switches to 5 once upward speed
                // drops below 2.
                speed.Y += 0.1f;
                if (speed.Y > -2 && animationnum == 4)
                {
                    animationnum = 5;
                    animframe = 0;
                }
                // For version 1, while falling through the air, it makes one extra jump: speed.X
                // is halved and speed.Y set to -5. `HitBottom` restores the jump on landing and
                // `HitTop` cancels it. `doublejumppercent` then drives the effects below.
                if (speed.Y > 0 && version == 1 && hasdoublejump && overridegroundtime == 0)
                {
                    speed.X /= 2;
                    speed.Y = -5;
                    hasdoublejump = false;
                    animationnum = 4;
                    animframe = 0;
                    doublejumppercent = 1;
                    if (!HixantExists())
                    {
                        // Unless `HixantExists()` is true, an exploding `InensiShot` spawns midway
                        // between node 6 of the two tentacles.
                        new InensiShot((tubes[0].positions[6] + tubes[1].positions[6]) / 2, new Vector2(0, 0), this, 2, 1).explode = true;
                    }

                    if (Enemy.Randomized)
                    {
                        for (int q = 0; q < 2; q++)
                        {
                            if (Enemy.Randomized)
                            {
                                // With `Randomized` set, each tentacle fires a `PandemoniumShot`
                                // at angle π/2, with `version + 1` as the second argument.
                                PandemoniumShot(0, version + 1, tubes[q].positions[tubes[q].positions.Length - 6], (float)Math.PI / 2, q == 0);
                            }
                            else
                            {
                                var shot = new PhilykMagma(tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(RandAngle()) * doublejumppercent * 1, 20, 1, this);
                                if (!GetArmLayer(q))
                                    shot.fire.layer = 0;
                            }
                        }
                    }
                }

                // `doublejumppercent` drops by 0.05 per tick, so the burst lasts about 20 ticks.
                // Every third frame, when not randomized, each tentacle throws magma in a random
                // direction at a speed equal to the remaining percentage.
                if (doublejumppercent > 0)
                {
                    doublejumppercent -= 0.05f;
                    if (frame % 3 == 0 && !Enemy.Randomized)
                    {
                        for (int q = 0; q < 2; q++)
                        {
                            var shot = new PhilykMagma(tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(RandAngle()) * doublejumppercent * 1, 20, 1, this);
                            if (!GetArmLayer(q))
                                shot.fire.layer = 0;
                        }
                    }
                }

                // Knockback is applied to position directly, before `base.Update`, and independent
                // of `speed`.
                position += knockback;

                base.Update();

                // `HitSide` sets `hitwall` only while falling through the air. The per-tick
                // tallies below feed the turn decision in `HitBottom`.
                hitwall = false;

                // Moves the hitbox height one pixel per tick toward the 80 px ground height.
                ChangeHitbox(false, false);

                StandardCollision(hitbox, 3);

                if (hitwall)
                {
                    wallframes++;
                }
                else
                {
                    notwallframes++;
                }

                InWallCheck(hitbox);

                if (overridegroundtime == 0)
                {
                    // Counts ticks since the last landing. `HitBottom` treats more than 10 as a
                    // heavy landing.
                    inairframes++;
                }

                // Tentacle gravity falls as spray intensity rises: full at `mult` 0, none at
                // `mult` 1.
                UpdateTubes(1 - mult);

                // From the next tick, `Update` takes the swimming path. Platform collision points
                // are cleared while swimming, and leaving the water restores them.
                if (underwater)
                {
                    swimming = true;
                    platformCollisionPoint = new Vector2[0];
                    if (noise != null)
                    {
                        noise.Stop();
                        noise = null;
                    }
                }
            }
            /// <summary>
            /// Swimming tick. The enemy steers its velocity heading toward the player, or away from
            /// a player facing it. A periodic boost multiplies its speed by up to `maxmult`, fires
            /// from the tentacles and damages on contact.
            /// </summary>
            void UpdateUnderwater()
            {
                float maxmult = 4f;
                // Forces the swim animations 12–15. A pending turn starts animation 14 from 12 or
                // 13.
                if (animationnum < 12 || animationnum > 15)
                {
                    animationnum = 12;
                    animframe = 0;
                }
                if (willturn)
                {
                    if (animationnum == 12 || animationnum == 13)
                    {
                        animationnum = 14;
                        animframe = 0;
                    }
                }
                // Swim animation runs up to twice as fast during a boost.
                UpdateAnim(1 + swimmingboostpercent);

                // Unlike on land, `facing` here means only that the player points at this enemy;
                // there is no level check.
                bool facing = (Math.Sign(position.X - player.position.X) == player.direction);
                // `norm` is the unit heading. A zero velocity falls back to the facing direction,
                // because normalizing a zero vector gives NaN.
                Vector2 norm = speed;
                if (norm.X == 0 && norm.Y == 0)
                    norm = new Vector2(direction, 0);
                norm.Normalize();
                bool targetisvisible = true;

                // Line of sight is sampled at fractions 0, 0.1, 0.2 and so on of the way to the
                // player's center. Any terrain hit marks the player hidden.
                Vector2 targvec = player.positioncenter() - position;
                for (float i = 0; i < 1; i += 0.1f)
                {
                    if (targetisvisible && TerrainCheckCamera(position + targvec * i))
                    {
                        targetisvisible = false;
                    }
                }
                float swim;
                // While the player is hidden, or during the middle of a boost (between 0 and 0.8),
                // the heading drifts by at most 0.1 rad per tick.
                if (!targetisvisible || (swimmingboostpercent > 0 && swimmingboostpercent < 0.8f))
                {
                    swim = (float)Math.Sin(frame / 100.0f) * 0.1f;
                }
                else
                {
                    float ang = AngleTo(Vector2.Zero, norm);
                    float ang2 = AngleTo(position, player.positioncenter());
                    // When the player faces it, it steers toward the opposite bearing at an eighth
                    // of the gap per tick. Otherwise it steers toward the player at a third.
                    if (facing)
                    {
                        ang2 = ang2 + (float)Math.PI;
                        swim = MathHelper.WrapAngle(ang2 - ang) / 8;
                    }
                    else
                    {
                        swim = MathHelper.WrapAngle(ang2 - ang) / 3;
                    }
                }
                norm = RotateVectorAroundPoint(norm, Vector2.Zero, swim);
                // Boost 0 eases speed toward 1.5 at 1/30 per tick. Boost 1 eases toward 6 (1.5 ×
                // 4) at 1/5 per tick. The angle follow speed likewise goes from /20 to /5.
                speed = speed + (norm * 1.5f * MathHelper.Lerp(1, maxmult, swimmingboostpercent) - speed) / (30 - swimmingboostpercent * 25);
                angle += MathHelper.WrapAngle(AngleTo(Vector2.Zero, norm) - angle) / (20 - swimmingboostpercent * 15);

                // A 0.2 deadband on horizontal speed keeps small drift from queuing turns.
                if (speed.X > 0.2f && direction < 0)
                {
                    willturn = true;
                }
                if (speed.X < -0.2f && direction > 0)
                {
                    willturn = true;
                }

                position += knockback;

                base.Update();

                hitwall = false;

                // Grows the hitbox one pixel per tick toward the square swim height.
                ChangeHitbox(true, false);

                StandardCollision(hitbox, 3);

                InWallCheck(hitbox);

                // Tentacles get no gravity underwater.
                UpdateTubes(0);

                if (swimmingboostpercent > 0)
                {
                    // The boost decays by 1/120 per tick, so a full boost lasts 120 ticks.
                    swimmingboostpercent -= (1f / 120);
                    if (swimmingboostpercent > 0.3f && frame % (21 - 6 * version) == 0 && Enemy.Randomized)
                    {
                        // Randomized shots alternate tentacles by frame parity. They are fired
                        // along the tip direction from the second-to-last node.
                        int side = frame % 2;
                        float ang1 = AngleTo(tubes[side].positions[tubes[side].positions.Length - 2], tubes[side].positions[tubes[side].positions.Length - 1]);
                        PandemoniumShot(0, 0, tubes[side].positions[tubes[side].positions.Length - 2], ang1, true);
                    }
                    // Otherwise, every third frame while the boost is above 0.1, both tentacles
                    // fire along their tip direction, jittered by up to half of `RandUnit`, at 5×
                    // the boost.
                    if (swimmingboostpercent > 0.1f && frame % 3 == 0 && !Enemy.Randomized)
                    {
                        for (int q = 0; q < 2; q++)
                        {
                            float ang = AngleTo(tubes[q].positions[tubes[q].positions.Length - 2], tubes[q].positions[tubes[q].positions.Length - 1]);
                            ang = ang + RandUnit() * 0.5f;
                            if (version == 1)
                            {
                                var shot = new PhilykMagma(tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(ang) * swimmingboostpercent * 5, 40, 1, this);
                                if (!GetArmLayer(q))
                                    shot.fire.layer = 0;
                            }
                            else
                            {
                                ExchikkeShot shot = new ExchikkeShot(1, tubes[q].positions[tubes[q].positions.Length - 6], AngleToVector(ang) * swimmingboostpercent * 5, this);
                                if (!GetArmLayer(q))
                                    shot.fire.layer = 0;
                                shot.fire.scale /= 2;
                                shot.timer = 20;
                            }
                        }
                    }
                    if (swimmingboostpercent > 0.3f)
                    {
                        // Contact damage is active only in the stronger part of the boost (above
                        // 0.3).
                        CollisionRadiusPlayer(position, 30, 10, this);
                    }
                    if (noise == null)
                        noise = Sound.Play("noise", 0, -1, true, position, true);
                    noise.Volume = swimmingboostpercent * 0.5f * Sound.GetVolumeMult(position);
                    // Examples of the pitch: boost 0.95 gives min(0.5, 0.9) = 0.5, 0.5 gives
                    // min(5, 0) = 0, and 0.3 gives -0.4.
                    noise.Pitch = Math.Min((1 - swimmingboostpercent) * 10, swimmingboostpercent * 2 - 1);
                    noise.Pan = Sound.GetPan(position);
                    if (frame % 3 == 0)
                        Sound.Play("shot2", swimmingboostpercent * 0.2f, swimmingboostpercent, true, position);
                }
                else
                {
                    // Clamps small negative leftovers from the decay to zero.
                    swimmingboostpercent = 0;
                }

                // The delay counts down to 0, fires a boost, then passes through -1. On the next
                // tick it reloads to 240, or to 180 for version 1 in lava. So boosts come 242 (or
                // 182) ticks apart.
                if (swimmingattackdelay >= 0)
                {
                    if (swimmingattackdelay == 0)
                    {
                        if (version == 1)
                        {
                            new InensiShot((tubes[0].positions[6] + tubes[1].positions[6]) / 2, new Vector2(0, 0), this, 2, 1).explode = true;
                        }
                        swimmingboostpercent = 1;
                        // Current velocity is multiplied by 4 so the burst starts at once rather
                        // than easing in.
                        speed *= maxmult;
                        Sound.Play("shot3", 0.5f, 1, true, position);
                    }
                    swimmingattackdelay--;
                }
                else
                {
                    if (version == 1 && waterIsLava)
                        swimmingattackdelay = 180;
                    else
                        swimmingattackdelay = 240;
                }

                // Leaving the water pops it upward by 3 px/tick, or adds a small downward push in
                // vertically flipped water. It also restores the platform collision point and
                // enters the jump animation.
                if (!underwater)
                {
                    if (IsWaterFlippedVertically())
                        speed.Y += 0.5f;
                    else
                        speed.Y -= 3;

                    swimming = false;
                    animationnum = 4;
                    animframe = 0;
                    platformCollisionPoint = new Vector2[] { new Vector2(0, 50) };
                    swimmingboostpercent = 0;
                    // After the boost is zeroed, the attack delay is set to 40 ticks for the next
                    // dive.
                    if (swimmingboostpercent < 40)
                    {
                        swimmingattackdelay = 40;
                    }
                    Sound.Play("bubble", 0.4f, 0, true, position);

                    if (noise != null)
                    {
                        noise.Stop();
                        noise = null;
                    }
                }
            }
            /// <summary>
            /// The target rectangle starts at (-30, -30). Its height is 80 on land or `brickheight`
            /// when swimming. `instant` snaps the whole rectangle. Otherwise only `Height` moves by
            /// one pixel per tick (for example 80 toward 60 becomes 79), and X, Y and width stay as
            /// they are.
            /// </summary>
            void ChangeHitbox(bool isswimming, bool instant)
            {
                Rectangle newhitbox;
                if (isswimming)
                    newhitbox = new Rectangle(-30, -30, brickheight, brickheight);
                else
                    newhitbox = new Rectangle(-30, -30, brickheight, 80);
                if (instant)
                    hitbox = newhitbox;
                else
                {
                    hitbox.Height += Math.Sign(newhitbox.Height - hitbox.Height);
                }
            }
            /// <summary>
            /// Each `animdata` row holds the length in column 1 (used through `Abs`), the per-tick
            /// step in column 2 and the next animation in column 3. The `speed` parameter shadows
            /// the velocity field inside this method.
            /// </summary>
            void UpdateAnim(float speed)
            {
                animframe += animdata[animationnum, 2] * speed;
                if (animframe >= Math.Abs(animdata[animationnum, 1]))
                {
                    // Turn animations 16 (land) and 14 (swim) apply the direction flip only when
                    // they finish. The fractional frame left over at wrap is discarded.
                    if (animationnum == 16 || animationnum == 14)
                    {
                        direction = -direction;
                        willturn = false;
                    }
                    animframe = 0;
                    animationnum = (int)animdata[animationnum, 3];
                }
            }
            void UpdateTubes(float gravity)
            {
                // `realside` mirrors the arm index when facing left, so tentacle 0 follows the
                // other arm's offset and draw layer.
                for (int q = 0; q < 2; q++)
                {
                    int realside = q;
                    if (direction < 0)
                        realside = 1 - q;
                    if (tubes != null && tubes[q] != null)
                    {
                        Vector2 pos = tubes[q].position;

                        // The first two nodes are pinned to the truncated body position plus the
                        // arm offset rotated by `angle + π/2`. They are pulled back 12 and 2 px
                        // along the first segment's direction and shifted by `cameramove`.
                        float ang = AngleTo(tubes[q].positions[0], tubes[q].positions[2]);
                        Vector2 rotatethese = RotateVectorAroundPoint(GetArmPos(realside), Vector2.Zero, angle + (float)Math.PI / 2);
                        tubes[q].positions[0] = TruncVector(position) + rotatethese + AngleToVector(ang) * -12 + new Vector2(cameramove, 0);
                        tubes[q].positions[1] = TruncVector(position) + rotatethese + AngleToVector(ang) * -2 + new Vector2(cameramove, 0);

                        tubes[q].position = tubes[q].positions[0];

                        // If the anchor jumped more than 400 px horizontally from last tick's tube
                        // position, every node shifts by `playwidth` the same way. This carries
                        // the chain across a horizontal wrap instead of stretching it. The
                        // vertical check below uses 300 px and `playheight`.
                        int mult = 0;
                        if (tubes[q].position.X < pos.X - 400)
                        {
                            mult = -1;
                        }
                        if (tubes[q].position.X > pos.X + 400)
                        {
                            mult = 1;
                        }
                        if (mult != 0)
                        {
                            for (int i = 0; i < tubes[q].positions.Length; i++)
                            {
                                tubes[q].positions[i].X += mult * playwidth;
                            }
                        }

                        mult = 0;
                        if (tubes[q].position.Y < pos.Y - 300)
                        {
                            mult = -1;
                        }
                        if (tubes[q].position.Y > pos.Y + 300)
                        {
                            mult = 1;
                        }
                        if (mult != 0)
                        {
                            for (int i = 0; i < tubes[q].positions.Length; i++)
                            {
                                tubes[q].positions[i].Y += mult * playheight;
                            }
                        }

                        // The segment source rectangle is chosen by which side of the body the arm
                        // is on. Version 1 shifts it left by `brickheight`.
                        if (GetArmPos(realside).X < 0)
                        {
                            tubes[q].boxEven = new Rectangle(1000, 903, 24, 10);
                        }
                        else
                        {
                            tubes[q].boxEven = new Rectangle(974, 903, 24, 10);
                        }
                        if (version == 1)
                        {
                            tubes[q].boxEven.X -= brickheight;
                        }
                        tubes[q].particle.backLayer = !GetArmLayer(realside);
                        // Gravity is 0.1 ± 0.03 on a slow sine, phase-shifted per side, times the
                        // caller's factor. Width ramps from 0 to 1 over the first 30 frames.
                        tubes[q].gravity = (0.1f + (float)Math.Sin(frame / 60.0f + realside * Math.PI / 2) * 0.03f) * gravity;
                        tubes[q].width = Math.Min(frame / 30.0f, 1);
                        tubes[q].dampening = 0.03f;
                        tubes[q].movechange = 0.001f;
                    }
                }

                // Version 1 emits two particles every other frame: one 20 px along the body axis
                // and one at the center. Their green channels follow opposite-phase sines.
                if (version == 1 && frame % 2 == 0)
                {
                    new Particle(position + RotateVectorAroundPoint(new Vector2(0, 20), Vector2.Zero, angle + (float)Math.PI / 2), new Vector2(0, 0), 4, 1, 2 + RandUnit() * 0.5f, new Color(1, (float)Math.Sin(frame / 10.0f) * 0.3f + 0.3f, 0, 0.8f), Color.Black, 0, 5, 3);
                }
                if (version == 1 && frame % 2 == 0)
                {
                    new Particle(position, new Vector2(0, 0), 4, 2, 4 + RandUnit() * 1, new Color(1, (float)Math.Sin(frame / 10.0f + Math.PI) * 0.3f + 0.3f, 0, 0.3f), Color.Black, 0, 5, 3);
                }
            }
            /// <summary>
            /// Ceiling contact cancels upward knockback and upward speed. A swimmer gets a slight
            /// 0.1 downward push so it doesn't stick to the ceiling. Hitting a ceiling also cancels
            /// the pending double jump.
            /// </summary>
            public override void HitTop()
            {
                if (knockback.Y < 0)
                    knockback.Y = 0;
                if (speed.Y < 0)
                {
                    speed.Y = 0;
                    if (swimming)
                        speed.Y = 0.1f;
                }
                hasdoublejump = false;
                base.HitTop();
            }
            /// <summary>
            /// Horizontal knockback is always cleared. A swimmer gets a small bounce away from the
            /// wall.
            /// </summary>
            public override void HitSide(int side)
            {
                knockback.X = 0;
                if (swimming)
                {
                    speed.X = side * -0.1f;
                }
                else if(overridegroundtime > 0)
                {
                    // On the ground, it turns around if the wall is ahead while the player is more
                    // than 50 px below, or if a turn is already pending. It steps back 1 px and
                    // stops when facing the wall.
                    if ((side == direction && player.positioncenter().Y > position.Y + 50) || willturn)
                    {
                        willturn = true;
                        position.X -= direction;
                        if (direction == side)
                            speed.X = 0;
                        if (!moving)
                            moving = true;
                    }
                    else
                    {
                        // Otherwise it tries to jump the wall. If `Jump` did not enter animation 4
                        // (blocked, or in animation 7 or 8), walking is cancelled.
                        Jump();
                        if (!moving)
                            moving = true;

                        if (animationnum != 4)
                        {
                            moving = false;
                        }
                    }
                }
                else if(speed.Y > 0)
                {
                    // Only wall contact while falling through the air counts toward the landing
                    // turn check.
                    hitwall = true;
                }
                base.HitSide(side);
            }
            /// <summary>
            /// Jumping is refused while airborne, during landing animations 7–8, or when any
            /// collision is found in an 8 px strip above the hitbox, inset 4 px on each side.
            /// Zeroing `overridegroundtime` makes the next `Update` treat the enemy as airborne.
            /// </summary>
            void Jump()
            {
                if (overridegroundtime == 0)
                    return;
                if (animationnum == 7 || animationnum == 8)
                {
                    return;
                }
                Rectangle newhitbox = hitbox;
                newhitbox.Height = 8;
                newhitbox.Y -= 8;
                newhitbox.Inflate(-4, 0);
                if (StandardCollision(newhitbox, 3, false, false) > 0)
                    return;
                Sound.Play("yolomowalk", 0.3f, 0.65f, true, position);
                Sound.Play("bubble", 0.4f, 0, true, position);

                animationnum = 4;
                animframe = 0;
                wallframes = 0;
                notwallframes = 0;
                speed.Y = -5;
                overridegroundtime = 0;
            }
            /// <summary>
            /// Downward knockback reflects upward at half strength. A swimmer gets a slight 0.1
            /// upward push off the floor.
            /// </summary>
            public override void HitBottom()
            {
                if (knockback.Y > 0)
                    knockback.Y = -knockback.Y / 2;
                if (swimming)
                {
                    speed.Y = -0.1f;
                }
                else
                {
                    // A real landing is one from the jump or fall animations 4–6, or after more
                    // than 10 airborne ticks. The longer drop also plays heavy-landing sounds and
                    // dust, plus 8 magma bursts for version 1.
                    if ((animationnum >= 4 && animationnum <= 6) || inairframes > 10)
                    {
                        //falling
                        if (inairframes > 10)
                        {
                            Sound.Play("yolomowalk", 0.2f, 0.5f, true, position);
                            Sound.Play("yolomowalkdouble", 0.2f, 0.5f, true, position);
                            DustBig(position + new Vector2(direction * 5, 50), 5, direction);
                            if (version == 1)
                            {
                                for (int i = 0; i < 8; i++)
                                {
                                    new PhilykMagma(position + new Vector2(direction * 5, 50), new Vector2(RandUnit() * 4, -1 + RandUnit()), 30, 1, this);
                                }
                            }
                        }
                        // Turns if it touched walls on more than a third of its airborne ticks.
                        // For example, 4 wall ticks against 6 others gives 8 > 6.
                        if (wallframes * 2 > notwallframes)
                        {
                            willturn = true;
                        }
                        // An active attack (animations 18–20) is not interrupted by the landing
                        // animation.
                        if (animationnum < 18 || animationnum > 20)
                        {
                            animationnum = 7;
                            animframe = 0;
                        }
                    }
                    // Downward speed is capped at 2 on contact.
                    if (speed.Y > 2)
                    {
                        speed.Y = 2;
                    }
                    inairframes = 0; 
                    wallframes = 0;
                    notwallframes = 0;
                    // Three ticks of ground credit. Each grounded `Update` spends one, and the
                    // next floor contact renews them.
                    overridegroundtime = 3;

                    hasdoublejump = true;
                }
                base.HitBottom();
            }
            public override string[] GetOptionStrings()
            {
                return new string[] { "Facing left", "Facing right" };
            }
            /// <summary>
            /// Option 0 faces left and any other option faces right. The choice is mirrored in
            /// horizontally flipped levels.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                    direction = -1;
                else
                    direction = 1;
                if (IsLevelFlippedHorizontally())
                    direction *= -1;
                base.SetOptionNum(num);
            }
            /// <summary>
            /// Stops the looping noise with `Stop(true)` and marks both tentacles and their
            /// particles for deletion before the base removal.
            /// </summary>
            public override void Delete()
            {
                if (noise != null)
                {
                    noise.Stop(true);
                    noise = null;
                }
                for (int q = 0; q < 2; q++)
                {
                    if (tubes != null && tubes[q] != null)
                    {
                        tubes[q].particle.delete = true;
                        tubes[q].delete = true;
                    }
                }
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
        }
    }
}
