/*
 * Advances one frame of a Yolomo enemy, with separate paths for when IsControlled() is true and
 * for the AI. It ages the fire-kick effects, steps the animation state machine and its
 * frame-triggered events, attaches to or rides an Inensi carrier, and pushes the body out of
 * terrain. It then runs the movement and attack logic: hadoken charge, shoot stream, blast,
 * walking or air control, shoryuken, and finally contact damage. Branches key off enemytype 0 or 1
 * and version 0, above 0, or 3. Ground, ceiling and wall push-out share one collisionloops budget,
 * so their order matters, and knockback is added just before base.Update().
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Yolomo : Enemy
        {
            /// <summary>
            /// Order inside matters. The ground push-out sets onground before the control and
            /// action blocks read it, and knockback is added only after every speed change, just
            /// before base.Update().
            /// </summary>
            public override void Update()
            {
                // diesfromtop follows screentopthreshold every update. The same threshold also
                // pins position.Y at 0 further down when vertical looping is off.
                diesfromtop = screentopthreshold > 0;

                // Walks kicks backwards, so RemoveAt(i) does not shift an unvisited element into
                // index i and skip it.
                for (int i = kicks.Count() - 1; i >= 0; i--)
                {
                    var kick = kicks[i];
                    // Each kick advances a third of a frame per update and is dropped once frame
                    // reaches 3, so it lives for about nine updates.
                    kick.frame += 1f / 3f;
                    if (kick.frame >= 3)
                    {
                        kicks.RemoveAt(i);
                    }
                    else
                    {
                        // The advanced kick is written back at index i so that the next update
                        // sees the new frame value.
                        kicks[i] = kick;
                        // Two fire particles per kick per update. The second (j = 1) lags by 1/6
                        // in ratio: at frame 1.5 the ratios are 0.5 and about 0.33, so the pair
                        // draws a short trail along the swing.
                        for (int j=0; j<2; j++)
                        {
                            var ratio = kick.frame / 3f - j / 6f;
                            // Arc centre is kick.pos plus 30 px along the kick angle (20 × 1.5),
                            // shifted 30 px down from the body.
                            var kickpos = position + kick.pos + Main.AngleToVector(kick.angle) * 20f * 1.5f + new Vector2(0, 30);
                            // The point sweeps an ellipse with radii 129 by 39 (86 and 26 times
                            // 1.5), from 100° at ratio 0 down to -70° at ratio 1, so the particles
                            // trace the swing over the kick's life.
                            var kickpos2 = Main.AngleToVector(MathHelper.ToRadians(100f - 170f * ratio)) * new Vector2(86, 26) * 1.5f;
                            // For a left-pointing kick the rotation is near π, which maps (x, y)
                            // to (-x, -y). Negating Y first leaves (-x, y), so the arc is mirrored
                            // horizontally instead of also being turned upside down.
                            if (Math.Cos(kick.angle) < 0)
                                kickpos2.Y = -kickpos2.Y;
                            var particle = new ParticleSp(Main.ParticleSpType.Fire);
                            particle.position = kickpos + Main.RotateVectorAroundPoint(kickpos2, Vector2.Zero, kick.angle);
                            // Particles drift backward along the kick, opposite its angle, at a
                            // random 0 to 4 px per update.
                            particle.speed = Main.AngleToVector(kick.angle + (float)Math.PI) * (float)rand.NextDouble() * 4;
                            // Lifetime is 15 to 24 updates. scaleadd.Y removes the whole Y scale
                            // over that lifetime, so each particle flattens to zero height as it
                            // expires.
                            particle.deletetime = rand.Next(15, 25);
                            particle.scale = Vector2.One;
                            particle.angle = kick.angle;
                            particle.scaleadd.Y = -particle.scale.Y / particle.deletetime;
                            // Version 3 shifts graphics.Y by 40 on even animationnum values,
                            // giving alternating particle graphics.
                            if (version == 3 && animationnum % 2 == 0)
                                particle.graphics.Y += 40;
                            // Each fire particle position is passed to BurnVines with 15, so the
                            // kick affects vines along its whole sweep.
                            Main.BurnVines(particle.position, 15);
                        }
                    }
                }

                // Vertical speed is limited to ±10 per update before anything else in this method
                // changes it.
                speed.Y = MathHelper.Clamp(speed.Y, -10, 10);

                // movementthisframe collects only the 1 px push-out corrections from the terrain
                // loops below, starting from zero each update.
                movementthisframe = Vector2.Zero;
                animtimer++;
                // mult scales the frame duration animspeed[animationnum]. A value of 1 leaves it
                // unchanged, larger values hold the current frame longer, and 0 makes the frame
                // advance on the next check.
                float mult = 1;

                // For enemytype 1 above version 0 in walk animation 1, frames near 5 and 15 are
                // slowed. temp is the distance to the nearer of the two: 0 gives a tenfold hold,
                // and 1 to 4 scale by (5 - temp) / 2. For example, animframe 6 gives temp 1 and
                // roughly a double hold.
                if (enemytype == 1 && version > 0 && animationnum == 1)
                {
                    var temp = Math.Min(Math.Abs(animframe - 5), Math.Abs(animframe - 15));
                    if (temp == 0)
                        mult = 10f;
                    else if (temp <= 4)
                        mult = (5 - temp) / 2;
                }

                // Frame 2 of animation 19 is where Hadoken() fires below. Holding that frame six
                // times longer stretches the release pose.
                if (animationnum == 19 && animframe == 2)
                    mult = 6;

                // Frame 3 of the kick animations 20 to 24 is the hit frame. It is held three times
                // as long in version 3 and six times as long otherwise.
                if (animationnum >= 20 && animationnum <= 24 && animframe == 3)
                    if (version == 3)
                        mult = 3;
                    else
                        mult = 6;

                // enemytype 0 above version 0 plays even walk frames at double speed.
                if (enemytype == 0 && version > 0 && animationnum == 1 && animframe % 2 == 0)
                    mult = 0.5f;

                // Version 3 plays idle animation 0 at double speed.
                if (version == 3 && animationnum == 0)
                    mult = 0.5f;

                // Once the timer reaches the scaled duration, the frame advances. animtimer is
                // reset at the end of this block, so it counts the updates spent on the current
                // frame.
                if (animtimer >= animspeed[animationnum] * mult)
                {
                    animframe++;

                    // Past the last frame, the animation jumps to the entry in nextanim. Animation
                    // 19 also ends early from frame 5, but only when onground is true; in the air
                    // it runs to maxanimframe.
                    if (animframe >= maxanimframe[animationnum] || animationnum == 19 && animframe >= 5 && onground == true)
                    {
                        if (animationnum == 22)
                        {
                            // Leaving animation 22 ends the combo kick.
                            combokick = false;
                        }
                        animationnum = nextanim[animationnum];
                        animframe = 0;
                    }
                    // Checked after the wrap, so it fires on the update that enters frame 2 of
                    // animation 19, the pose held by the mult of 6 above. Clearing hadokencharge
                    // keeps the charge branch from running again.
                    if (animationnum == 19 && animframe == 2)
                    {
                        Hadoken();
                        hadokencharge = false;
                    }
                    if (animationnum == 1 && animframe == 0)
                    {
                        // Footstep sounds play on walk frames 0 and 10, the second at a lower
                        // pitch.
                        Sound.Play("yolomowalk", 0.3f, 0, true, position);
                    }
                    if (animationnum == 1 && animframe == 10)
                    {
                        Sound.Play("yolomowalk", 0.3f, -0.5f, true, position);
                    }
                    // enemytype 1 above version 0 throws on entering frame 6 of idle animation 0.
                    // The spawn point is 40 px behind the facing (traveldirection × moonwalkmult)
                    // and 20 px up, and the shot then flies forward.
                    if (animationnum == 0 && animframe == 6 && enemytype == 1 && version > 0)
                    {
                        var shotpos = position + new Vector2(-40 * traveldirection * moonwalkmult, -20);

                        // Randomized AI uses PandemoniumShot instead. version is set to 0 for the
                        // call and restored afterwards, and half the saved version is passed in.
                        if (Randomized && !IsControlled())
                        {
                            var preservedversion = version;
                            version = 0;
                            PandemoniumShot(1, preservedversion / 2, shotpos, AngleTo(Vector2.Zero, new Vector2((float)traveldirection * moonwalkmult, -0.5f)), true);
                            version = preservedversion;
                        }
                        else
                        if (IsWeather(WeatherEffect.Sunny) == false || version == 3)
                        {
                            // Snowballs are thrown unless the weather is Sunny; version 3 throws
                            // regardless. The default is 8 px per update forward with a slight
                            // upward -2, and the AI then replaces speedy with an aimed value.
                            var speedy = -2f;
                            var speedx = 8f * traveldirection * moonwalkmult;

                            if (IsControlled() == false)
                            {
                                // The AI aims only when the player is ahead in the facing
                                // direction, or in any direction outside Mission mode.
                                if (Math.Sign(traveldirection * moonwalkmult) == Math.Sign(player.position.X - shotpos.X)
                                    || gamemode != GameMode.Mission)
                                {
                                    var distance = player.position.X - shotpos.X;
                                    // A player behind the thrower is measured the long way round
                                    // by adding playwidth in the facing direction. For example,
                                    // facing right with the player 100 px behind and a playwidth
                                    // of 800, distance becomes 700, so time stays positive.
                                    if (Math.Sign(traveldirection * moonwalkmult) != Math.Sign(player.position.X - shotpos.X))
                                        distance += traveldirection * moonwalkmult * playwidth;

                                    var accel = Snowball.accel;
                                    // Flight time comes from the constant horizontal speed, and
                                    // speedy then solves dy = v·t + ½·a·t² for v. Distance 160 at
                                    // speed 8 gives t = 20; with dy 0 and an accel of 0.2, speedy
                                    // is (0 - 40) / 20 = -2.
                                    var time = distance / speedx;
                                    var distancey = GetNearestPlayer(position).Y - shotpos.Y;
                                    speedy = (distancey - 0.5f * accel * time * time) / time;
                                    // The aimed vertical speed is limited to -8 .. 2, so far or
                                    // high targets get a capped lob rather than an extreme speed.
                                    speedy = MathHelper.Clamp(speedy, -8, 2);
                                }
                            }

                            // Controlled throws ignore aim: holding up lobs at -7, holding down
                            // throws at a shallow downward 1.
                            if (ControlledUp() == input.hold)
                                speedy = -7;
                            if (ControlledDown() == input.hold)
                                speedy = 1;

                            Sound.Play("swosh", 0.85f, 1, true, position);
                            if (version == 3)
                                Sound.Play("harshlaser", 0.8f, 1, true, position);

                            var snowball = new Snowball(0, shotpos, new Vector2(speedx, speedy), this);
                            if (IsControlled())
                                snowball.isPlayerControlled = true;

                            // Version 3 adds four more snowballs rotated from the base velocity by
                            // ±0.5 and ±1.0 radians (i × 0.5). i = 0 is skipped because that one
                            // is already made, giving a five-way spread.
                            if (version == 3)
                            {
                                for (int i = -2; i <= 2; i++)
                                {
                                    if (i != 0)
                                    {
                                        snowball = new Snowball(0, shotpos, RotateVectorAroundPoint(new Vector2(speedx, speedy), Vector2.Zero, i * 0.5f), this);
                                        if (IsControlled())
                                            snowball.isPlayerControlled = true;
                                    }
                                }
                            }
                        }
                    }
                    // Reset only after a frame advance, so a check for animtimer == 0 is true on
                    // exactly the first update of a frame. The kick hit below depends on this.
                    animtimer = 0;
                }

                // Saved before any movement, so the wall-stuck recovery below can return the body
                // to where this update started.
                oldposition = position;

                // Distance from position down to the feet probe; the enemytype 1 above version 0
                // body uses 39.
                int height = 36;
                if (enemytype == 1 && version > 0)
                    height = 39;

                // Seat on a carrier is 5 px behind the facing and height + 8 above the carrier's
                // position, so once eased onto it the feet rest 8 px above the carrier.
                var offset = new Vector2(traveldirection * -5, -height - 8);
                // Only a free Yolomo looks for a carrier: not already riding, not in a shoryuken
                // and not combo kicking.
                if (flyingon == null && shoryukentimer <= 0 && combokick == false)
                {
                    foreach (var enemy in enemies)
                    {
                        // A carrier is an Inensi of enemytype 1 whose seat is above this Yolomo
                        // (smaller Y) and within 32 px.
                        if (enemy is Inensi && enemy.enemytype == 1)
                            if (position.Y > (enemy.position + offset).Y)
                                if (Main.DistanceSq(position, enemy.position + offset) < 32 * 32)
                        {
                                    // cont marks a carrier that another Yolomo already rides; such
                                    // a carrier is skipped.
                                    var cont = false;
                                    foreach (var other in enemies)
                                    {
                                        if (other is Yolomo && ((Yolomo)other).flyingon == enemy)
                                            cont = true;
                                    }
                                    if (!cont)
                                    {
                                        // SetOptionNum(GetOptionNum()) runs with traveldirection
                                        // saved and restored around it. The loop keeps going after
                                        // a match, so if several carriers qualify, the last one
                                        // found in enemies is kept.
                                        var temptravel = traveldirection;
                                        SetOptionNum(GetOptionNum());
                                        traveldirection = temptravel;
                                        flyingon = (Inensi)enemy;
                                        tryswap = true;
                                    }
                            }
                    }
                }
                if (flyingon != null)
                {
                    // Controlled riders steer the carrier. Holding up sets flyingmode and puts
                    // flyingypos 10 px above its current Y. Holding down nudges it 1 px down,
                    // clears flyingmode and puts flyingypos 50 px above.
                    if (IsControlled())
                    {
                        if (ControlledUp() == input.hold)
                        {
                            flyingon.flyingmode = true;
                            flyingon.flyingypos = flyingon.position.Y - 10;
                        }
                        if (ControlledDown() == input.hold)
                        {
                            flyingon.position.Y += 1;
                            flyingon.flyingmode = false;
                            flyingon.flyingypos = flyingon.position.Y - 50;
                        }
                    }

                    // The ride lasts only while the seat is within 32 px and the carrier is not
                    // dead; otherwise flyingon is cleared and normal physics take over.
                    if (Main.DistanceSq(position, flyingon.position + offset) < 32 * 32 && flyingon.dead == false)
                    {
                        // The rider copies the carrier's speed, then closes 20% of the remaining
                        // gap to the seat each update; a 10 px gap becomes 8, then 6.4.
                        position += flyingon.speed;
                        position += ((flyingon.position + offset) - position) * 0.2f;
                        if (!IsControlled())
                            traveldirection = (int)flyingon.movedir * moonwalkmult;
                        // A value of 3 survives the decrement below (it becomes 2), so the ground
                        // loop makes one forced pass this update and marks the floating rider as
                        // onground.
                        overridegroundtime = 3;
                        moving = false;
                        // While riding, traveltime is kept at 30 or more. The enemytype 0 AI above
                        // version 0 shoots each time it drops under 30, then waits 30 to 59 more
                        // updates.
                        if (traveltime < 30)
                        {
                            if (enemytype == 0 && version > 0 && !IsControlled())
                            {
                                Shoot();
                                traveltime = rand.Next(0, 30) + 30;
                            }
                            else
                                traveltime = 30;
                        }
                    }
                    else
                    {
                        flyingon = null;
                    }
                }

                if (overridegroundtime > 0)
                    overridegroundtime--;

                // collisionloops is shared by the ground, ceiling and wall loops below. Each pass
                // moves the body 1 px, and the running total drives both stuck-recovery checks.
                collisionloops = 0;
                // Feet inside terrain are pushed up 1 px per pass, for up to 80 passes. With
                // overridegroundtime set, at least one pass runs even over air. No pass runs while
                // HixantSucking() is true.
                while ((TerrainCheckCamera(position + new Vector2(0, height)) && collisionloops < 80 ||
                    (collisionloops == 0 && overridegroundtime > 0)) && !HixantSucking())
                {
                    // Landing from jump animation 2 or 3: a fall faster than 3 px per update plays
                    // the heavy landing animation 4, and a slower one goes straight to idle 0.
                    if (animationnum == 2 || animationnum == 3)
                    {
                        if (Math.Abs(speed.Y) > 3)
                        {
                            // lastsoundtime is re-armed to 10 on every hard-landing pass and
                            // counts down once per update, so the landing sound plays only if no
                            // hard landing happened in the previous 10 updates.
                            if (lastsoundtime == 0)
                            {
                                Sound.Play("yolomowalk", 0.3f, -1, true, position);
                                Sound.Play("yolomowalk", 0.3f, 0, true, position);
                            }
                            lastsoundtime = 10;
                            animationnum = 4;
                            // enemytype 1 stops walking after a hard landing and waits at least
                            // brickheight updates, picking brickheight to 179 if the timer is
                            // shorter. Version 3, when not riding, also turns to face the player.
                            if (enemytype == 1)
                            {
                                moving = false;
                                if (traveltime < brickheight)
                                    traveltime = rand.Next(brickheight, 180);
                                if (version == 3 && flyingon == null)
                                {
                                    if (player.position.X > position.X)
                                        traveldirection = 1;
                                    else
                                        traveldirection = -1;
                                }
                            }
                        }
                        else
                            animationnum = 0;
                        animframe = 0;
                        animtimer = 0;
                    }
                    // A kick animation still on frame 0 when the feet touch terrain is cancelled
                    // into landing animation 4, and the combo ends.
                    if (animationnum >= 20 && animationnum <= 24 && animframe == 0)
                    {
                        animationnum = 4;
                        animframe = 0;
                        animtimer = 0;
                        combokick = false;
                    }

                    position.Y -= 1;
                    movementthisframe.Y -= 1;

                    // While grounded, vertical speed is held at 2 and the gravity step below is
                    // skipped, because collisionloops is no longer 0.
                    speed.Y = 2;
                    collisionloops++;
                    onground = true;
                    spinning = false;
                    // enemytype 0 above version 0 gets its double jump back on every grounded
                    // update.
                    if (enemytype == 0 && version > 0)
                        hasdoublejump = true;
                }
                
                if (lastsoundtime > 0)
                    lastsoundtime--;

                // Without vertical looping, positive thresholds pin position.Y inside 0 ..
                // playheight.
                if (screentopthreshold > 0 && !loopvertically)
                    position.Y = Math.Max(position.Y, 0);
                if (screenbottomthreshold > 0 && !loopvertically)
                    position.Y = Math.Min(position.Y, playheight);

                // No ground pass means airborne. Gravity per update is 0.08 in a combo kick, 0.1
                // underwater or for enemytype 1 above version 0, and 0.15 otherwise; with the ±10
                // clamp, a 0.15 fall reaches the cap after about 67 updates.
                if (collisionloops == 0)
                {
                    if (combokick == true)
                        speed.Y += 0.08f;
                    else if (underwater || (enemytype == 1 && version > 0))
                        speed.Y += 0.1f;
                    else
                        speed.Y += 0.15f;

                    onground = false;
                }
                // 80 passes means the body is buried, so it is moved by FindSpawnPoint. If that
                // left couldnotspawn set, a terrain circle of radius 40 is removed around the new
                // position.
                if (collisionloops >= 80)
                {
                    position = FindSpawnPoint(position);
                    if (couldnotspawn)
                        Main.DestroyTerrainCircle(position, 40, 3, 3);
                }

                // Head probe 20 px above position: the body is pushed down 1 px per pass, upward
                // knockback is cancelled and vertical speed is zeroed. It shares the 80-pass
                // budget, so it does nothing after a buried recovery.
                while (TerrainCheckCamera(position + new Vector2(0, -20)) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.Y += 1;
                    movementthisframe.Y += 1;

                    if (knockback.Y < 0)
                        knockback.Y = 0;
                    speed.Y = 0;
                    collisionloops++;
                }
                
                // Airborne spin attack for enemytype 1 above version 0. It runs only while
                // spinning, which the jump code sets and every ground pass clears, and only when
                // no blast or shoryuken is active.
                if (!onground && enemytype == 1 && version > 0 && blasttimer <= 0 && shoryukentimer <= 0 && spinning == true)
                {
                    // A controlled spinner drifts at 2 px per update in its travel direction.
                    if (IsControlled())
                        speed.X = traveldirection * 2;
                    // One YolomoShot per update falls from a random point within 20 px, at 3 to 8
                    // px down and -2 to 2 sideways. The last argument alternates with frame
                    // parity, and the shot is skipped while HixantExists().
                    if (!HixantExists())
                        new YolomoShot(40, position + new Vector2(rand.Next(-20, 20), rand.Next(-20, 20)),
                            new Vector2((float)rand.NextDouble() * 4 - 2, (float)rand.NextDouble() * 5 + 3), this, 1, frame % 2 == 0)
                            .isPlayerControlled = IsControlled();
                    // Version 3 also throws every 12th frame. Randomized AI uses PandemoniumShot
                    // at a random angle with version set to 0 for the call; others toss a snowball
                    // upward at -8 to -5.
                    if (frame % 12 == 0 && version == 3)
                    {
                        if (Randomized && !IsControlled())
                        {
                            var preservedversion = version;
                            version = 0;
                            PandemoniumShot(3, preservedversion - 2, position, RandAngle(), true);
                            version = preservedversion;
                        }
                        else
                        {
                            Sound.Play("swosh", 0.85f, 0.9f, true, position);
                            var snow = new Snowball(0, position,
                            new Vector2((float)rand.NextDouble() * 4 - 2, (float)rand.NextDouble() * 3 - 8), this);
                            snow.isPlayerControlled = IsControlled();
                        }
                    }
                }

                #region Controls
                // AI jump triggers: terrain 45 px behind the travel direction, or 35 px ahead of
                // it, while grounded, not standing still and not riding. Only the front probe
                // starts the spin. The jump speed applies even during an attack timer; only the
                // animation change waits for the timers to end.
                if (!IsControlled())
                {
                    if (onground && TerrainCheckCamera(position + new Vector2(-45 * traveldirection, 0)) && !HixantSucking() && !standstill && flyingon == null)
                    {
                        if (shoottimer <= 0 && blasttimer <= 0 && shoryukentimer <= 0)
                        {
                            animationnum = 2;
                            animframe = 0;
                            animtimer = 0;
                            // overridegroundtime is cleared so the next update's ground loop is
                            // not forced and the jump can leave the ground.
                            overridegroundtime = 0;
                        }
                        // Jump impulse is -6, or -4 underwater.
                        if (underwater)
                            speed.Y = -4;
                        else
                            speed.Y = -6;
                        overridegroundtime = 0;
                    }
                    if (onground && TerrainCheckCamera(position + new Vector2(35 * traveldirection, 0)) && !HixantSucking() && !standstill && flyingon == null)
                    {
                        if (shoottimer <= 0 && blasttimer <= 0 && shoryukentimer <= 0)
                        {
                            animationnum = 2;
                            animframe = 0;
                            animtimer = 0;
                            spinning = true;
                            overridegroundtime = 0;
                        }
                        if (underwater)
                            speed.Y = -4;
                        else
                            speed.Y = -6;
                        overridegroundtime = 0;
                    }
                }
                else if (ControlledJump() == input.push && onground && shoottimer <= 0 && blasttimer <= 0 && shoryukentimer <= 0 && hadokencharge == false)
                {
                    // A controlled jump on push always spins and leaves any carrier. It needs
                    // ground, no running attack timer and no hadoken charge.
                    flyingon = null;
                    animationnum = 2;
                    animframe = 0;
                    animtimer = 0;
                    spinning = true;
                    overridegroundtime = 0;
                    if (underwater)
                        speed.Y = -4;
                    else
                        speed.Y = -6;
                    overridegroundtime = 0;
                }

                // Wall push-out: terrain 20 px to the right pushes the body left, terrain 20 px to
                // the left pushes it right, 1 px per pass within the shared budget.
                while (TerrainCheckCamera(position + new Vector2(20, 0)) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.X -= 1;
                    movementthisframe.X -= 1;
                    collisionloops++;
                    // An AI facing into the wall turns round with animation 14 and reverses,
                    // unless an attack or charge is active.
                    if (shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0 && hadokencharge == false && traveldirection == 1 && !IsControlled())
                    {
                        animationnum = 14;
                        animframe = 0;
                        animtimer = 0;
                        traveldirection = -1;
                    }
                    // MathHelper.Clamp with the value itself as maximum can only raise it. A
                    // traveltime below the random 5..9 floor is lifted to that floor: 2 becomes 5
                    // to 9, while 40 stays 40.
                    traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), traveltime);
                }
                while (TerrainCheckCamera(position + new Vector2(-20, 0)) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.X += 1;
                    movementthisframe.X += 1;
                    collisionloops++;
                    if (shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0 && hadokencharge == false && traveldirection == -1 && !IsControlled())
                    {
                        animationnum = 14;
                        animframe = 0;
                        animtimer = 0;
                        traveldirection = 1;
                    }
                    traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), traveltime);
                }
                // If the combined passes reach brickheight, the body goes back to its
                // start-of-update spot via FindSpawnPoint(oldposition). If no spawn point was
                // found, a box spanning -50 to 50 around it is cleared.
                if (collisionloops >= brickheight)
                {
                    position = FindSpawnPoint(oldposition);
                    if (couldnotspawn)
                        Main.DestroyTerrainBox(position, -50, -50, 50, 50);
                }
                #endregion
                #region Action
                // Shaking decays by 0.025 per update. The charge, shoot and blast branches add
                // 0.05, and the value is clamped to 0..1 near the end.
                shaking -= 0.025f;
                // Combo kick: the player can steer in the air at 0.3 per update up to 2.5 px per
                // update, and any hadoken charge time is dropped.
                if (combokick)
                {
                    if (ControlledLeft() != 0 && speed.X > -2.5f)
                        speed.X -= 0.3f;
                    if (ControlledRight() != 0 && speed.X < 2.5f)
                        speed.X += 0.3f;
                    hadokenchargetime = 0;
                    // Starts kick animation 23 in version 3, or 20 otherwise, unless the animation
                    // is already 20 or higher or is animation 10, which the shoryuken end sets.
                    if (animationnum < 20 && animationnum != 10)
                    {
                        if (version == 3)
                            animationnum = 23;
                        else
                            animationnum = 20;
                        animframe = 0;
                        animtimer = 0;
                    }
                    if (animationnum >= 20 && animationnum <= 24)
                    {
                        // displayangle is zeroed for as long as a kick animation plays.
                        displayangle = 0;
                        if (animframe == 2 && animtimer == 0 && !HixantExists())
                            Sound.Play("flame", 0.8f, 1, true, position);

                        // Visual kicks spawn on every update of frame 2 and on the first update of
                        // frame 3. Only that first frame-3 update, with animtimer still 0 after
                        // the advance, also tests for a hit, so each kick animation hits once.
                        if ((animframe == 2 || (animframe == 3 && animtimer == 0)) && !HixantExists())
                        {
                            var kick = new Kick();
                            // kick.pos is a random offset of length RandUnit() in a random
                            // direction, 15 px up. The angle is RandUnit() / 5, biased by +0.1,
                            // -0.1 and -0.5 radians for animations 20, 21 and 22.
                            kick.pos = AngleToVector(RandAngle()) * RandUnit() + new Vector2(0, -15);
                            kick.angle = RandUnit() / 5f;
                            if (animationnum == 20)
                                kick.angle += 0.1f;
                            if (animationnum == 21)
                                kick.angle -= 0.1f;
                            if (animationnum == 22)
                                kick.angle -= 0.5f;
                            // Facing left mirrors the angle as π - angle. For example, -0.5 (right
                            // and up) becomes about 3.64 radians, which points left and still up.
                            if (traveldirection < 0)
                                kick.angle = (float)Math.PI - kick.angle;
                            kick.frame = 0;
                            kicks.Add(kick);

                            if (animframe == 3 && animtimer == 0)
                            {
                                // The hit point is 100 px along the kick angle and 20 px down from
                                // the body.
                                var targetloc = position + Main.AngleToVector(kick.angle) * 100 + new Vector2(0, 20);

                                var hit = false;
                                if (IsControlled())
                                {
                                    // Controlled kicks test against enemies, and only a HitFull
                                    // result counts. Animation 22 passes 30, 3f and the kick
                                    // direction; the other kicks pass 20, 1f and straight up.
                                    if (animationnum == 22)
                                        hit = Main.CollisionRadiusEnemy(targetloc, 50, 30, Main.NewShotID(), new[] { 100 }, false, 3f,
                                            Main.AngleToVector(kick.angle), this) == Main.DamageRet.HitFull;
                                    else
                                        hit = Main.CollisionRadiusEnemy(targetloc, 50, 20, Main.NewShotID(), new[] { 100 }, false, 1f, new Vector2(0, -1), this) == Main.DamageRet.HitFull;
                                }
                                else if (animationnum == 22)
                                {
                                    // AI kicks count as a hit when CollisionRadiusPlayer returns
                                    // 2. A player left with more than 1 hitpoint is turned toward
                                    // this Yolomo, and the lighter kicks also set 5 invincibility
                                    // frames.
                                    hit = Main.CollisionRadiusPlayer(targetloc, 50, 10, false, 2, this) == 2;
                                    if (hit && player.hitpoints > 1)
                                        player.direction = Math.Sign(position.X - player.position.X);
                                }
                                else
                                {
                                    hit = Main.CollisionRadiusPlayer(targetloc, 50, 5, this) == 2;
                                    if (hit && player.hitpoints > 1)
                                    {
                                        player.invincibilityframes = 5;
                                        player.direction = Math.Sign(position.X - player.position.X);
                                    }
                                }
                                // Any hit shakes the screen and makes a red explosion. Heavy kick
                                // 22 and every controlled hit also freeze the game for 5 frames
                                // and play the louder sound.
                                if (hit)
                                {
                                    Main.ShakeScreen(10, 15f);
                                    Main.BigExplosion(position, 10, 0.1f, 0.6f, Color.Red);
                                    if (animationnum == 22 || IsControlled())
                                    {
                                        Main.FreezeForFrames(5);
                                        Sound.Play("explode2", 0.8f, 0, false, Vector2.Zero);
                                    }
                                    else
                                        Sound.Play("explode2", 0.4f, 0, false, Vector2.Zero);
                                }
                                // On a miss, or on every controlled kick, version 3 kicks 22 and
                                // 23 release a hadoken from the hit point. It moves forward at 4
                                // with a random vertical speed of -1..1, and randomized AI uses
                                // PandemoniumShot instead.
                                if (!hit || IsControlled())
                                {
                                    if (version == 3)
                                    {
                                        if (animationnum == 23 || animationnum == 22)
                                        {
                                            if (Randomized && !IsControlled())
                                                PandemoniumShot(2, version - 1, targetloc,
                                                    AngleTo(Vector2.Zero, new Vector2(4 * traveldirection,
                                                        (float)Main.rand.NextDouble() * 2 - 1)), true);
                                            else
                                            {
                                                var hadoken = new Hadoken(targetloc,
                                                    new Vector2(4 * traveldirection, (float)Main.rand.NextDouble() * 2 - 1),
                                                    1, true, this);
                                                hadoken.isPlayerControlled = IsControlled();
                                            }
                                        }
                                    }
                                }
                                // Terrain is carved at the hit point and halfway back to the body.
                                // Each carve that removed something (a result above 0) plays its
                                // own sound and shake.
                                if (DestroyTerrainCircle(targetloc, 50, 10, 5) > 0)
                                {
                                    Sound.Play("explode2", 0.5f, 0, false, Vector2.Zero);
                                    Main.ShakeScreen(10, 8);
                                }
                                if (DestroyTerrainCircle(Vector2.Lerp(targetloc, position, 0.5f), 40, 10, 5) > 0)
                                {
                                    Sound.Play("explode2", 0.5f, 0, false, Vector2.Zero);
                                    Main.ShakeScreen(10, 8);
                                }
                            }
                        }
                    }
                }
                else if (animationnum != 19)
                {

                    // Outside a combo kick and outside hadoken release 19, the first matching
                    // branch runs: charge, then shoot stream, blast, grounded, airborne.
                    if (hadokencharge == true)
                    {
                        if (ControlledLeft() != 0)
                            traveldirection = -1;

                        if (ControlledRight() != 0)
                            traveldirection = 1;

                        // A grounded charge clears shoryukendelay, so the delay does not block a
                        // shoryuken right after.
                        if (shoryukentimer <= 0 && onground == true)
                            shoryukendelay = 0;

                        // Only idle, walk, jump and landing animations (0 to 4) are replaced by
                        // the charge pose 17.
                        if (animationnum <= 4)
                        {
                            animationnum = 17; //yolomohadokencharge
                            animframe = 0;
                            animtimer = 0;
                        }
                        // Horizontal speed fades by 10% per update: 2, then 1.8, then 1.62.
                        speed.X *= 0.9f;
                        shaking += 0.05f;
                        if (shaking > 1)
                            shaking = 1;

                        // Reading the level before and after the increment finds the single update
                        // where charging crosses into a new level.
                        var oldchargelevel = GetChargeLevel();
                        hadokenchargetime++;
                        var chargelevel = GetChargeLevel();
                        var hadokenpos = position + new Vector2(traveldirection * 5, 20);

                        if (chargelevel != oldchargelevel)
                        {
                            // On each new level, an AI that is not riding turns toward the player.
                            // Two bursts of particles follow: red at every level, orange from
                            // level 2, and purple plus green from level 3.
                            if (!IsControlled() && flyingon == null)
                            {
                                if (player.position.X > position.X)
                                    traveldirection = 1;
                                else
                                    traveldirection = -1;
                            }

                            for (int i = 0; i < 2; i++)
                            {
                                new Particle(hadokenpos, Vector2.Zero, 3, 0, 2, Color.Red, new Color(Color.Red, 0), 0, 10);
                                if (chargelevel > 1)
                                {
                                    new Particle(hadokenpos, Vector2.Zero, 3, 0, 3, Color.Orange, new Color(Color.Orange, 0), 0, 20);
                                }
                                if (chargelevel > 2)
                                {
                                    new Particle(hadokenpos, Vector2.Zero, 3, 0, 4, Color.Purple, new Color(Color.Purple, 0), 0, 15);
                                    new Particle(hadokenpos, Vector2.Zero, 3, 0, 3, new Color(0, 255, 0), new Color(0, 255, 0, 0), 0, 30);
                                }
                            }
                        }

                        // Version 3 shifts the level down by 2 for the pulse sound, then up by 1
                        // for the particles, so its particles run one tier below GetChargeLevel().
                        if (version == 3)
                            chargelevel -= 2;

                        // pitch is 0 at levels 0 and 1, 0.5 at level 2 and 1 at level 3. The pulse
                        // then repeats every 20, 15 or 10 updates, and its sound pitch goes -1, 0,
                        // 1.
                        var pitch = Math.Max(chargelevel - 1, 0) / 2f;

                        if (hadokenchargetime % (int)(20 - (pitch * 10)) == 0)
                            Sound.Play("pulse", 0.7f, -1 + pitch * 2, true, position);

                        if (version == 3)
                            chargelevel++;

                        // Tiered charge glow. Level 1 is a small particle lasting 3 updates. Level
                        // 2 doubles the scale, makes the speed 12 times larger (3 px), points the
                        // particle along its motion and shrinks it over 10 updates. Level 3
                        // stretches X by 4 and picks graphics.Y by frame. Level 4 stretches X
                        // again and, while on screen, flashes explosions cycling green, magenta
                        // and orange.
                        if (chargelevel > 0)
                        {
                            var particle = new ParticleSp(Main.ParticleSpType.Fire);
                            particle.position = hadokenpos;
                            particle.scale = Vector2.One * 0.3f;
                            particle.speed = AngleToVector(Main.RandAngle()) * 0.25f;
                            particle.deletetime = 3;

                            if (chargelevel >= 2)
                            {
                                particle.scale *= 2;
                                particle.speed *= 4;
                                particle.angle = AngleTo(Vector2.Zero, particle.speed);
                                particle.speed *= 3;
                                particle.deletetime = 10;
                                particle.scaleadd.Y = -particle.scale.Y / particle.deletetime;
                            }
                            if (chargelevel >= 3)
                            {
                                particle.scale.X *= 4;
                                if (frame % 3 == 0)
                                    particle.graphics.Y += 40;
                                else if (frame % 3 == 1)
                                    particle.graphics.Y += 192;
                            }
                            if (chargelevel >= 4)
                            {
                                particle.scale.X *= 4;
                                Color color = new Color(255, 128, 0);
                                if (frame % 6 <= 3)
                                    color = new Color(255, 0, 255);
                                if (frame % 6 <= 1)
                                    color = new Color(0, 255, 0);
                                if (OnScreen(position, 20))
                                {
                                    BigExplosion(position, 5, 0.1f, 0.15f, color);
                                }
                            }
                        }

                        // Release happens for a controlled Yolomo when ControlledShot4() reads 0,
                        // and for the AI once hadokenchargetime reaches chargetarget. Either way
                        // the charge level must be above 0. Animation 19 then fires Hadoken() on
                        // its frame 2.
                        if (((IsControlled() && ControlledShot4() == 0) || (!IsControlled() &&
                             hadokenchargetime >= chargetarget)) && GetChargeLevel() > 0)
                        {
                            animationnum = 19; //yolomohadoken
                            animframe = 0;
                            animtimer = 0;
                        }
                    }
                    else
                    if (shoottimer > 0)
                    {
                        // Shoot stream: the body stops, and shoottimer falls by 1/90 per update,
                        // so a timer of 1.0 lasts 90 updates.
                        shaking += 0.05f;
                        speed.X = 0;
                        var oldshoottimer = shoottimer;
                        shoottimer -= 0.011111111f;
                        // Comparing the old and new timer catches each crossing of 0.8 and 0.3
                        // exactly once, and randomized AI fires PandemoniumShot at each crossing.
                        if ((oldshoottimer >= 0.8f && shoottimer < 0.8f) || (oldshoottimer >= 0.3f && shoottimer < 0.3f))
                        {
                            if (Randomized && !IsControlled())
                            {
                                PandemoniumShot(0, version, position, AngleTo(Vector2.Zero,
                                    new Vector2((float)traveldirection * moonwalkmult, 0)), true);
                            }
                        }
                        // At zero, a controlled Yolomo still holding kick keeps one step left so
                        // the stream goes on. Otherwise it ends in animation 7 and stands for
                        // brickheight updates.
                        if (shoottimer <= 0)
                        {
                            if (IsControlled() && ControlledKick() == input.hold)
                                shoottimer = 0.011111111f;
                            else
                            {
                                animationnum = 7; //yolomoend
                                traveltime = brickheight;
                                moving = false;
                            }
                        }
                        // Firing in the air turns into a blast: 180° when facing right, 0° when
                        // facing left. The remaining shoot time becomes the blast time, and the
                        // saved animation fields are restored over whatever Blast() set.
                        if (!onground)
                        {
                            var tempanimationnum = animationnum;
                            var tempanimframe = animframe;
                            var tempanimtimer = animtimer;
                            Blast(MathHelper.ToRadians(90 + 90 * traveldirection * moonwalkmult), 4);
                            blasttimer = shoottimer;
                            animationnum = tempanimationnum;
                            animframe = tempanimframe;
                            animtimer = tempanimtimer;
                            shoottimer = 0;
                        }
                        else if (animationnum >= 6)
                        {
                            // Recoil: when riding, the carrier is pushed 2 px backward per update;
                            // otherwise the body slides at 0.75 backward.
                            if (flyingon != null)
                                flyingon.position.X -= 2 * traveldirection * moonwalkmult;
                            else
                                speed.X = -0.75f * traveldirection * moonwalkmult;

                            var particlepos = position + speed;
                            Vector2 particlespeed;
                            // Stream speed ramps with clamp((1 - shoottimer) × 3 - 0.5, 0, 1).
                            // That is 0 at shoottimer 1, 0.1 at 0.8, and the full 12 px per update
                            // from 0.5 down; enemytype 1 is 1.5 times faster.
                            particlespeed.X = 12 * traveldirection * MathHelper.Clamp((1 - shoottimer) * 3 - 0.5f, 0, 1) * moonwalkmult;
                            particlespeed.Y = 0;
                            particlespeed.X += ((float)Main.rand.NextDouble() - 0.5f);
                            particlespeed.Y += ((float)Main.rand.NextDouble() - 0.5f);
                            if (enemytype == 1)
                                particlespeed *= 1.5f;
                            // Smoke is near-black, tinted by red and green for enemytype 0 and by
                            // green and blue for enemytype 1.
                            Color color;
                            if (enemytype == 0)
                                color = new Color((byte)Main.rand.Next(0, 20), (byte)Main.rand.Next(0, 20), 0, 255);
                            else
                                color = new Color(0, (byte)Main.rand.Next(0, 20), (byte)Main.rand.Next(0, 20), 255);

                            particlepos.Y -= 7;
                            particlepos.X += 10 * traveldirection;
                            if (enemytype == 0)
                            {
                                new Particle(particlepos, particlespeed, 0, 1.5f, 1f, color, new Color(color, 0), 0, Main.rand.Next(10, 20),1);
                                new Particle(particlepos, particlespeed, 0, 1.5f, .5f, new Color(255, (byte)Main.rand.Next(0, 255), 0, 100), new Color(255, (byte)Main.rand.Next(0, 255), 0, 0), 0, Main.rand.Next(10, 20),2);
                                if (frame % 2 == 0)
                                    new ParticleFireExplosion(particlepos + new Vector2(0, 5), particlespeed, Main.rand.Next(10, 20), 1f, 0.5f, new Color(255, 0, 0, 50), new Color(255, 255, 0, 50), new Color(255, 255, 255, 50), true);
                            }
                            else
                            {
                                new Particle(particlepos, particlespeed, 0, 2f, 1f, color, new Color(color, 0), 0, Main.rand.Next(10, 20),1);
                                new Particle(particlepos, particlespeed, 0, 2f, .5f, new Color((byte)Main.rand.Next(0, 255), 255, 255,100), new Color((byte)Main.rand.Next(0, 255), 255, 255, 0), 0, Main.rand.Next(10, 20),2);
                            }
                            // A controlled Yolomo holding kick pins the timer at 0.5, the point
                            // where the ramp is at full strength, so the stream stays full while
                            // kick is held.
                            if (IsControlled() && shoottimer < 0.5f && ControlledKick() == input.hold)
                                shoottimer = 0.5f;
                            // volume is 2·sin(π·t) clamped to 1, so it is full from t ≈ 0.83 down
                            // to 0.17 and fades at both ends. The drill sound plays when frame % 7
                            // is 1, and also when it is 4 while fading; its pitch rises with
                            // volume.
                            var volume = MathHelper.Clamp((float)Math.Sin(shoottimer * Math.PI) * 2, 0, 1);

                            if ((frame % 7) == 1 || ((frame % 7) == 4 && volume < 1))
                                Sound.Play("drill", volume * 0.45f, -1 + volume * (enemytype == 0 ? 1.8f : 2f), true, position);

                            // The extra emission starts up to 25 px from the nozzle in a random
                            // direction. enemytype 0 adds a particle every update. enemytype 1
                            // adds a YolomoShot at half the stream speed every third frame, except
                            // for randomized AI.
                            var angle = MathHelper.ToRadians(Main.rand.Next(0, 360));
                            var drift = Main.rand.Next(0, 250) / 10f;
                            particlepos.X += (float)Math.Cos(angle) * drift;
                            particlepos.Y += (float)Math.Sin(angle) * drift;
                            if (enemytype == 0)
                                new Particle(particlepos, particlespeed, 2, 0.5f, 0,
                                new Color(255, (byte)Main.rand.Next(150, 255), 150, 220), Color.TransparentWhite, 0,
                                    Main.rand.Next(20, 40), 0);
                            else if (frame % 3 == 0 && !HixantExists())
                            {
                                if (!Randomized || IsControlled())
                                {
                                    var yolomoshot = new YolomoShot(20, particlepos, particlespeed / 2, this, 1, true);
                                    if (IsControlled())
                                        yolomoshot.isPlayerControlled = true;
                                }
                            }
                            // The hitbox grows with the same ramp to at most 150 px long. It spans
                            // 10 px above and below position and extends left of position when
                            // facing left.
                            var tempscale = 150 * MathHelper.Clamp((1 - shoottimer) * 3 - 0.5f, 0, 1);
                            shotrect.X = (int)position.X;
                            if (traveldirection * moonwalkmult < 0)
                                shotrect.X -= (int)tempscale;
                            shotrect.Y = (int)position.Y - 10;
                            shotrect.Width = (int)tempscale;
                            shotrect.Height = 20;

                            // Randomized AI deals no stream damage. Controlled enemytype 0 tests
                            // enemies every 4th frame. AI enemytype 0 tests the player unless
                            // Powerup(8) is active, and on a return of 2 raises lavapercent to at
                            // least 1.5. enemytype 1 only pushes.
                            if (!(Randomized && !IsControlled()))
                            {
                                if (IsControlled())
                                {
                                    if (frame % 4 == 0 && enemytype == 0)
                                        CollisionAABBEnemy(shotrect, 3, Main.NewShotID(), new int[] { -1 }, true, 0.5f, false, 0, Vector2.Zero, this);
                                }
                                else
                                if (enemytype == 0 && player.Powerup(8) == false)
                                {
                                    if (CollisionAABBPlayer(shotrect, 0.3f, this) == 2)
                                        player.lavapercent = Math.Max(player.lavapercent, 1.5f);
                                }
                            }
                            // The push applies in every case, along the facing.
                            PushBackPlayer(shotrect, new Vector2((float)traveldirection * moonwalkmult, 0));
                        }
                    }
                    else if (blasttimer > 0)
                    {
                        // Controlled blasts steer: the unit vector moves 5% of the way toward
                        // GetAim() each update, and the angle is read back from the result.
                        if (IsControlled())
                        {
                            var anglevec = AngleToVector(blastangle);
                            var aimvec = GetAim();
                            blastangle = AngleTo(Vector2.Zero, Vector2.Lerp(anglevec, aimvec, 0.05f));
                        }

                        shaking += 0.05f;
                        // Velocity is rebuilt every update from the angle and scaled by (1 -
                        // blasttimer) × blastspeed, tripled underwater. At timer 0.9 that is 0.1 ×
                        // blastspeed, and at 0.5 it is 0.5 ×, so the blast speeds up as the timer
                        // runs down.
                        speed.X = (float)Math.Cos(blastangle);
                        speed.Y = (float)Math.Sin(blastangle);

                        if (underwater)
                            speed *= (1 - blasttimer) * blastspeed * 3;
                        else
                            speed *= (1 - blasttimer) * blastspeed;

                        // The timer falls 0.01 per update, so a blast starting from 1.0 lasts 100
                        // updates. A controlled Yolomo that lets go of jump ends it once the timer
                        // is below 0.5.
                        blasttimer -= 0.01f;

                        if (ControlledJump() == 0 && IsControlled())
                            if (blasttimer < 0.5f)
                                blasttimer = 0;
                    // At zero, holding jump keeps a controlled blast alive one more step.
                    // Otherwise it ends in animation 7: the AI gets a 1 in 3 chance to turn when
                    // animation 3 next plays, and a moonwalking controlled Yolomo flips its
                    // direction.
                    if (blasttimer <= 0)
                        {
                            if (IsControlled() && ControlledJump() != 0)
                            {
                                blasttimer = 0.01f;
                            }
                            else
                            {
                                animationnum = 7;
                                if (rand.Next(0, 3) == 0 && !IsControlled())
                                    abouttoturn = true;
                                if (IsControlled() && moonwalking == true)
                                    traveldirection = -traveldirection;
                            }
                        }

                        // Loudness follows 2·sin(π·t) as in the shoot stream. Controlled blasts
                        // use at least 0.5 for t, which gives full volume whenever the timer is at
                        // or below 0.5.
                        float temp;
                        if (IsControlled())
                            temp = MathHelper.Clamp((float)Math.Sin(Math.Max(blasttimer, 0.5f) * Math.PI) * 2, 0, 1);
                        else
                            temp = MathHelper.Clamp((float)Math.Sin(blasttimer * Math.PI) * 2, 0, 1);

                        if ((frame % 7) == 1 || ((frame % 7) == 4 && temp < 1))
                            Sound.Play("drill", temp * 0.3f, -1 + temp * (enemytype == 0 ? 1.8f : 2f), true, position);
                        
                        var particlepos = position + speed;
                        var particlespeed = -speed * 2.5f;
                        particlespeed.X += ((float)Main.rand.NextDouble() - 0.5f);
                        particlespeed.Y += ((float)Main.rand.NextDouble() - 0.5f);

                        Color color;
                        color = new Color((byte)Main.rand.Next(0, 20), (byte)Main.rand.Next(0, 20), 0, 255);

                        new Particle(particlepos, particlespeed, 0, 1f, 1f, color, new Color(color, 0), 0, Main.rand.Next(10, 20),1);
                        new Particle(particlepos, particlespeed, 0, 1f, .5f, new Color(Color.White,50), new Color(Color.White, 0), 0, Main.rand.Next(10, 20),2);
                        // speedbeforeboost is added on top while clamp(3·t - 2, 0, 1) is positive:
                        // fully at t 1, 0.4 at 0.8 and none below about 0.67. The earlier momentum
                        // therefore fades out over the first third of the blast.
                        this.speed += this.speedbeforeboost * MathHelper.Clamp(blasttimer * 3 - 2, 0, 1);
                        // enemytype 1 adds an offset exhaust. The fixed offset (-7, 10 ×
                        // traveldirection), about 12.2 px long, is turned by displayangle, with
                        // cosine feeding Y and sine feeding X.
                        if (enemytype == 1)
                        {
                            particlespeed.X += ((float)Main.rand.NextDouble() - 0.5f);
                            particlespeed.Y += ((float)Main.rand.NextDouble() - 0.5f);
                            if (enemytype == 1)
                                particlespeed *= 1.5f;
                            if (enemytype == 0)
                                color = new Color((byte)Main.rand.Next(0, 20), (byte)Main.rand.Next(0, 20), 0, 255);
                            else
                                color = new Color(0, (byte)Main.rand.Next(0, 20), (byte)Main.rand.Next(0, 20), 255);
                            

                            var angle = AngleTo(Vector2.Zero, new Vector2(-7, 10 * traveldirection));
                            var distance = (float)Math.Sqrt(DistanceSq(Vector2.Zero, new Vector2(-7, 10 * traveldirection)));
                            angle += displayangle;
                            particlepos.Y += (float)Math.Cos(angle) * distance;
                            particlepos.X += (float)Math.Sin(angle) * distance;
                            new Particle(particlepos, particlespeed, 0, 2f, 1f, color, new Color(color, 0), 0, Main.rand.Next(10, 20),1);
                            new Particle(particlepos, particlespeed, 0, 2f, .5f, new Color((byte)Main.rand.Next(0, 255), 255, 255,100), new Color((byte)Main.rand.Next(0, 255), 255, 255, 0), 0, Main.rand.Next(10, 20),2);

                            angle = MathHelper.ToRadians(Main.rand.Next(0, 360));
                            distance = Main.rand.Next(0, 250) / 10f;
                            particlepos.X += (float)Math.Cos(angle) * distance;
                            particlepos.Y += (float)Math.Sin(angle) * distance;
                            // Every third frame it also adds a YolomoShot scattered up to 25 px,
                            // unless HixantExists().
                            if (frame % 3 == 0 && !HixantExists())
                            {
                                var yolomoshot = new YolomoShot(20, particlepos, particlespeed / 2, this, 1, true);
                            
                                if (IsControlled())
                                    yolomoshot.isPlayerControlled = true;
                                }
                        }
                    }

                    

                    else if (onground)
                    {
                        // Grounded: kickdelay is reset, and so is shoryukendelay unless a
                        // shoryuken is running.
                        kickdelay = 0;
                        if (shoryukentimer <= 0)
                            shoryukendelay = 0;
                        // Controlled walking: left or right sets moving and the direction.
                        // traveltime is always set to 2, so after the decrement below it never
                        // reaches 0 and the AI walk timer does not fire.
                        if (IsControlled())
                        {
                            var oldmoving = moving;
                            if (ControlledLeft() == input.hold)
                            {
                                // Turning round while riding shifts the body 8 px against the new
                                // direction.
                                if (traveldirection == 1 && flyingon != null)
                                    position.X += 8;
                                moving = true;
                                traveldirection = -1;
                                traveltime = 2;
                            }
                            else if (ControlledRight() == input.hold)
                            {
                                if (traveldirection == -1 && flyingon != null)
                                    position.X -= 8;
                                moving = true;
                                traveldirection = 1;
                                traveltime = 2;
                            }
                            else
                            {
                                traveltime = 2;
                                moving = false;
                            }
                            // Riders never walk themselves; the carrier moves them.
                            if (flyingon != null)
                                moving = false;
                            // Moonwalk is chosen only on the update walking starts. Holding Shot4
                            // then sets moonwalkmult to -1, which flips every facing-based offset
                            // in this method; enemytype 0 above version 0 cannot moonwalk.
                            if (oldmoving == false && moving == true)
                            {
                                if (ControlledShot4() == input.hold && (enemytype != 0 || version <= 0))
                                {
                                    moonwalking = true;
                                    moonwalkmult = -1;
                                }
                                else
                                {
                                    moonwalking = false;
                                    moonwalkmult = 1;
                                }
                            }
                        }
                        // Being grounded cancels a pending turn and zeroes blastangle, which lets
                        // displayangle ease back toward 0 below.
                        abouttoturn = false;
                        blastangle = 0;
                        traveltime--;
                        // Standing still pins the timer at brickheight and stops walking.
                        if (standstill)
                        {
                            traveltime = brickheight;
                            moving = false;
                        }
                        else
                        if (traveltime <= 0)
                        {
                            // When the timer runs out, the AI toggles between walking and idling.
                            // The exception is enemytype 1 above version 0 in idle animation 0
                            // past frame 2, which waits, so the throw on frame 6 of that animation
                            // is reached.
                            if (moving == true ||
                                !(enemytype == 1 && version > 0 && animationnum == 0 && animframe > 2))
                            {
                                if (moving == true)
                                {
                                    // A walk lasts 20 to brickheight - 1 updates. An idle lasts
                                    // 180 to 299, with a 1 in 4 chance to Shoot when no attack is
                                    // active.
                                    traveltime = rand.Next(20, brickheight);
                                }
                                else
                                {
                                    traveltime = rand.Next(180, 300);
                                    if (rand.Next(0, 4) == 0 && shoottimer <= 0 && blasttimer <= 0 &&
                                        shoryukentimer <= 0 && hadokencharge == false && !IsControlled())
                                        Shoot();
                                }
                                moving = !moving;
                                // enemytype 1 above version 0 idles twice as long, or four times
                                // as long and facing the player in version 3, so an idle of 200
                                // becomes 400 or 800. Its walks last 1.5 times as long, except in
                                // version 3.
                                if (enemytype == 1 && version > 0)
                                    if (moving == false)
                                    {
                                        traveltime *= 2;
                                        if (version == 3)
                                        {
                                            traveltime *= 2;
                                            if (player.position.X > position.X)
                                                traveldirection = 1;
                                            else
                                                traveldirection = -1;
                                        }
                                    }
                                    else if (version != 3)
                                    {
                                        traveltime = (int)(traveltime * 1.5f);
                                    }

                                // enemytype 0 above version 0 halves every new timer. At each
                                // switch it may Shoot (1 in 2, when grounded) or Shoryuken (1 in
                                // 5).
                                if (enemytype == 0 && version > 0)
                                {
                                    traveltime /= 2;
                                    if (rand.Next(0, 2) == 0 && onground == true)
                                        Shoot();
                                    if (rand.Next(0, 5) == 0 && hadokencharge == false)
                                        Shoryuken();
                                }
                            }
                        }
                        // Walking needs all attack timers idle. Idle animation 0 turns into walk
                        // 1, or into moonwalk 12.
                        if (moving == true && shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0)
                        {
                            if (animationnum == 0)
                            {
                                animationnum = 1;
                                if (moonwalking)
                                    animationnum = 12;
                                animframe = 0;
                                animtimer = 0;
                            }
                            // Walk speed is 1 px per update (0.3 underwater), doubled above
                            // version 0 and multiplied by 1.5 more for enemytype 1 version 3, so
                            // that case walks at 3 on land. The speed uses traveldirection alone,
                            // so a moonwalk moves opposite to traveldirection × moonwalkmult.
                            if (animationnum <= 1 || animationnum == 12)
                            {
                                if (underwater)
                                    speed.X = 0.3f * traveldirection;
                                else
                                    speed.X = traveldirection;
                                if (version > 0)
                                    speed.X *= 2;
                                if (enemytype == 1 && version == 3)
                                    speed.X *= 1.5f;
                            }
                            else
                                speed.X = 0;
                        }
                        else if (shoryukentimer <= 0)
                        {
                            // Stopping: a walk past frame 10 switches to its stop animation, 11,
                            // or 13 for a moonwalk. Earlier walk frames keep their current speed,
                            // and other animations stop at once.
                            if (animationnum == 1 || animationnum == 12)
                            {
                                if (animframe > 10)
                                {
                                    animationnum = 11;
                                    if (moonwalking)
                                        animationnum = 13;
                                }
                            }
                            else
                                speed.X = 0;
                        }
                        if (!IsControlled())
                        {
                            // Each update a free AI has a 1 in 5 chance to test the shoryuken
                            // rectangle on its facing side against the nearest player's offset.
                            // That local player is a position, so liveness is read from
                            // Main.player.
                            if (shoryukentimer <= 0 && shoottimer <= 0 && blasttimer <= 0 && hadokencharge == false && rand.Next(0, 5) == 0)
                            {
                                var player = Main.GetNearestPlayer(position);
                                if (traveldirection * moonwalkmult > 0 &&
                                    shoryukencheckR.Contains((int)(player.X - position.X), (int)(player.Y - position.Y)) && Main.player.alive)
                                    Shoryuken();
                                else if (traveldirection * moonwalkmult < 0 && shoryukencheckL.Contains((int)(player.X - position.X), (int)(player.Y - position.Y)) && Main.player.alive)
                                    Shoryuken();
                            }
                            // The test is rand.Next(0, 100) / 100f < shotchance. At 1/30 it passes
                            // for draws 0 to 3, a 4% chance; at 1/90 it passes for 0 and 1, a 2%
                            // chance.
                            var shotchance = 1f / 30;
                            if (enemytype == 1 && version > 0)
                                shotchance = 1f / 90;
                            if (shoryukentimer <= 0 && shoottimer <= 0 && blasttimer <= 0 && hadokencharge == false && rand.Next(0, 100) / 100f < shotchance)
                            {
                                var player = Main.GetNearestPlayer(position);
                                if (traveldirection * moonwalkmult > 0 && shotcheckR.Contains((int)(player.X - position.X), (int)(player.Y - position.Y)) && Main.player.alive)
                                {
                                    // For a target inside the shot rectangle, grounded enemytype 0
                                    // above version 0 uses DelayJumpKick; every other case Shoots.
                                    if (enemytype == 0 && version > 0 && onground)
                                        DelayJumpKick();
                                    else
                                        Shoot();
                                }
                                else if (traveldirection * moonwalkmult < 0 && shotcheckL.Contains((int)(player.X - position.X), (int)(player.Y - position.Y)) && Main.player.alive)
                                {
                                    if (enemytype == 0 && version > 0 && onground)
                                        DelayJumpKick();
                                    else
                                        Shoot();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Airborne: kickdelay counts down, and an AI starts a combo kick only on
                        // the update it reaches exactly 0, provided it is not charging or
                        // releasing a hadoken.
                        kickdelay--;
                        if (kickdelay == 0 && hadokencharge == false && !IsControlled() && animationnum != 19)
                            combokick = true;
                        if (shoryukendelay > 0 && shoryukentimer <= 0)
                            shoryukendelay--;
                        blastangle = 0;
                        traveltime--;
                        // Leaving the ground mid-walk switches to jump animation 2.
                        if (animationnum <= 1 || animationnum == 12)
                        {
                            animationnum = 2;
                            animframe = 0;
                            animtimer = 0;
                        }
                        // Controlled air control. The target speed is 1, × 1.5 for enemytype 0
                        // above version 0, × 4 for enemytype 1 above version 0, and × 1.5 more in
                        // its version 3, 6 in all. Speed closes 1/20 of the gap per update, so 0
                        // toward 6 gives 0.3. With no input the target equals the current speed,
                        // so speed is kept. An AI with zero horizontal speed drifts at 1 in its
                        // direction.
                        if (IsControlled())
                        {
                            var tempspeed = speed.X;
                            var velocity = 1f;
                            if (version > 0 && enemytype == 0)
                                velocity *= 1.5f;
                            if (version > 0 && enemytype == 1)
                                velocity *= 4;
                            if (version == 3 && enemytype == 1)
                                velocity *= 1.5f;
                            if (ControlledLeft() == input.hold && speed.X > -velocity)
                            {
                                traveldirection = -1;
                                tempspeed = -velocity;
                            }
                            else if (ControlledRight() == input.hold && speed.X < velocity)
                            {
                                traveldirection = 1;
                                tempspeed = velocity;
                            }
                            speed.X += (tempspeed - speed.X)  / 20;
                        }
                        else if (speed.X == 0f)
                            speed.X = traveldirection;
                    }
                }
                // A turn left pending by a blast's end plays turn animation 14 once falling
                // animation 3 is reached.
                if (animationnum == 3 && abouttoturn == true)
                {
                    animationnum = 14;
                    animframe = 0;
                    animtimer = 0;
                    traveldirection = -traveldirection;
                    abouttoturn = false;
                }
                // Shoryuken: the timer falls 0.025 per update, so from 1.0 there are 8 still
                // windup updates above 0.8, then 32 updates of rising motion.
                if (shoryukentimer > 0)
                {
                    // A controlled shoryuken keeps player.invincibilityframes at 4 or more
                    // throughout.
                    if (IsControlled() && player.invincibilityframes < 4)
                        player.invincibilityframes = 4;
                    if (shoryukentimer < 0.8f)
                    {
                        // Speed is proportional to the remaining timer: at 0.8 it rises at 0.8 ×
                        // shoryukenspeed and moves forward at half that. enemytype 0 above version
                        // 0 blends toward fixed values: Y uses lerp(-t, -1, 0.1), which is -0.82
                        // at t 0.8 and still -0.1 at t 0.
                        if (enemytype == 0 && version > 0)
                        {
                            speed.Y = MathHelper.Lerp(-shoryukentimer, -1f, 0.1f) * shoryukenspeed;
                            speed.X = MathHelper.Lerp(shoryukentimer, 1f, 0.3f) * shoryukenspeed * 0.5f * traveldirection * moonwalkmult;
                        }
                        else
                        {
                            speed.Y = -shoryukentimer * shoryukenspeed;
                            speed.X = shoryukentimer * shoryukenspeed * 0.5f * traveldirection * moonwalkmult;
                        }
                        // overridegroundtime is cleared so the ground loop does not pin the rising
                        // body.
                        overridegroundtime = 0;
                    }
                    else
                    {
                        speed.X = 0;
                        speed.Y = 0;
                    }
                    var oldshoryukentimer = shoryukentimer;
                    shoryukentimer -= 0.025f;
                    if (animationnum == 9 || shoryukentimer < 0.8f)
                    {
                        // On the update that crosses 0.8, enemytype 0 fires. Randomized AI of
                        // version 2 and up uses PandemoniumShot, version 3 launches two hadokens
                        // (steep and flatter), and version 2 launches one.
                        if (oldshoryukentimer >= 0.8f && shoryukentimer < 0.8f && enemytype == 0)
                        {
                            Sound.Play("flame", 0.8f, 1);
                            if (Randomized && !IsControlled() && version >= 2)
                                PandemoniumShot(5, version, position, AngleTo(Vector2.Zero, new Vector2((float)traveldirection * 5, -5)), true);
                            else
                            if (version == 3)
                            {
                                new Hadoken(position, new Vector2((float)traveldirection * 5, -5) * 1.5f, 2, true, this).isPlayerControlled = IsControlled();
                                new Hadoken(position, new Vector2((float)traveldirection * 6, -3) * 1.5f, 2, false, this).isPlayerControlled = IsControlled();
                            }
                            else if (version == 2)
                                new Hadoken(position, new Vector2((float)traveldirection * 5, -5) * 1.5f, 1, true, this).isPlayerControlled = IsControlled();
                        }
                        // Trail particles start 25 px up and 22 px ahead of the body and move
                        // against the body's speed, with ±0.5 jitter.
                        var particlepos = position + speed;
                        particlepos.Y -= 25;
                        particlepos.X += 22 * traveldirection * moonwalkmult;
                        var particlespeed = -speed;
                        particlespeed.X += ((float)Main.rand.NextDouble() - 0.5f) * 1;
                        particlespeed.Y += ((float)Main.rand.NextDouble() - 0.5f) * 1;
                        var col = new Color(0, 255, (byte)Main.rand.Next(0, 256), 255);
                        new Particle(particlepos, particlespeed, 0,
                            -speed.Y * 0.15f, 0, Color.White, col, 30 * traveldirection, Main.rand.Next(10, 15));
                        if (enemytype == 0)
                        {
                            Main.BurnVines(particlepos, 10);
                            var particle = new ParticleSp(Main.ParticleSpType.Fire);
                            particle.position = particlepos;
                            particle.speed = particlespeed;
                            particle.wrap = true;
                            particle.scale = new Vector2(0.75f, 0.75f);
                            particle.scaleadd = new Vector2(-0.025f, -0.025f);
                            if (version > 0)
                            {
                                particle.scale *= 2;
                                particle.scaleadd *= 2;
                                // Above version 0 the fire puff gets an extra push along (4 ×
                                // direction, 4), scaled by sin(1.5π·t - π/2). That factor is about
                                // 0.81 at t 0.8, 0 at t 1/3 and -1 at t 0, so the push reverses
                                // late in the rise.
                                particle.speed += new Vector2(traveldirection * 4, 4) *
                                    (float)Math.Sin(shoryukentimer * Math.PI * 1.5f - Math.PI / 2);
                                ShakeScreen(4, 4);
                            }
                            particle.angle = 0;
                            particle.deletetime = 1;

                            if (version > 0)
                            {
                                new Particle(particlepos, particlespeed + AngleToVector(RandAngle()) * RandUnit() * 2,
                                    6, 0,
                                    (float)Main.rand.NextDouble() * 2 + 3,
                                    new Color(1f, (float)Main.rand.NextDouble(), 0f, 1),
                                    new Color(1f, (float)Main.rand.NextDouble(), 0f, 0), 5,
                                    Main.rand.Next(10, 40));
                            }
                        }
                        // enemytype 1 above version 0 trails a Water particle nudged in a random
                        // unit direction, where enemytype 0 trails fire.
                        if (enemytype == 1 && version > 0)
                        {
                            var particle = new ParticleSp(Main.ParticleSpType.Water);
                            particle.position = particlepos;
                            particle.speed = particlespeed + AngleToVector(RandAngle());
                            particle.wrap = true;
                            particle.scale = new Vector2(1f, 1f);
                            particle.scaleadd = new Vector2(-0.025f, -0.025f);
                            particle.angle = 0;
                            particle.deletetime = 1;
                        }
                    }
                    // The move ends when the timer reaches 0, or 0.2 for enemytype 0 above version
                    // 0, and switches to animation 10 unless combo kicking. That enemytype then
                    // chains into a combo kick: always for the AI, and for a controlled Yolomo
                    // only while kick is held with no charge under way.
                    if (shoryukentimer <= 0 || (shoryukentimer <= 0.2f && enemytype == 0 && version > 0))
                        if (!combokick)
                        {
                            animationnum = 10;

                            if (enemytype == 0 && version > 0)
                                if (!IsControlled() || (ControlledKick() != 0 && hadokencharge == false &&
                                                        hadokenchargetime == 0))
                                    combokick = true;
                        }
                }
                // Controlled action inputs, first match wins. A shot press does a shoryuken (once
                // the delay has run out, not in a combo). A kick press on the ground does the kick
                // hop or Shoot, and a kick press in the air starts a combo. A Shot4 press Shoots,
                // and a jump press in the air blasts toward the aim or double jumps.
                if (IsControlled() && shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0)
                {
                    if (ControlledShotAny() == input.push && shoryukendelay <= 0 && combokick == false)
                        Shoryuken();
                    else if (ControlledKick() == input.push && onground == true)
                        if (enemytype == 0 && version > 0)
                        {
                            // The kick hop moves forward at 1.5 and up at -2.5, leaves any carrier
                            // and starts the combo.
                            speed.X = traveldirection * 1.5f;
                            speed.Y = -2.5f;
                            overridegroundtime = 0;
                            combokick = true;
                            flyingon = null;
                        }
                        else
                        {
                            Shoot();
                        }
                    else if (ControlledKick() == input.push && onground == false && enemytype == 0 && version > 0 && combokick == false)
                        combokick = true;
                    else if (ControlledShot4() == input.push && onground == true && enemytype == 0 && version > 0 && combokick == false && hadokencharge == false)
                        Shoot();
                    else if (ControlledJump() == input.push && onground == false)
                        if (enemytype != 0 || version <= 0)
                        {
                            // Before an air blast toward the aim, the direction is set opposite to
                            // the held direction.
                            if (ControlledLeft() == input.hold)
                                traveldirection = 1;
                            if (ControlledRight() == input.hold)
                                traveldirection = -1;
                            var tempangle = AngleTo(Vector2.Zero, GetAim());
                            Blast(tempangle, 4);
                        }
                        else if (hasdoublejump && kickdelay <= 0)
                            DoubleJump();
                }

                // tempint gives a 1-in-N chance per update of a random AI blast. N is 400 by
                // default; for enemytype 0 above version 0 it is 150 in landing animation 4 and
                // 1000 otherwise.
                var tempint = 400;
                if (enemytype == 0 && version > 0)
                {
                    // enemytype 0 above version 0 also has a 1 in 200 chance per grounded update
                    // to Shoryuken.
                    if (!IsControlled() && shoryukentimer <= 0 && blasttimer <= 0 &&
                        shoottimer <= 0 && hadokencharge == false && animationnum != 19 && rand.Next(0, 200) == 0 &&
                        onground == true)
                        Shoryuken();

                    if (animationnum == 4)
                        tempint = 150;
                    else
                        tempint = 1000;
                }
                // Animation 10 adds a 1-in-50 chance. Random blasts wait until frame passes 90 and
                // aim within a 90° span starting at 225 - 45 × facing degrees: 180..270 facing
                // right, 270..360 facing left.
                if (shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0)
                    if (rand.Next(0, tempint) == 0 || (animationnum == 10 && rand.Next(0, 50) == 0))
                        if (frame > 90 && !IsControlled())
                            Blast((float)(Main.rand.NextDouble() * MathHelper.ToRadians(90) +
                                          MathHelper.ToRadians(225 - 45 * traveldirection * moonwalkmult)), 4);
                // When hit on the ground, the AI sets its direction to -1 if hitfrom.X is negative
                // and +1 otherwise, unless standing still. It may then blast at -90 + 35 × facing
                // degrees (1 in 7, above version 0) or Shoryuken (1 in 3, enemytype 0 version 3).
                if (shoryukentimer <= 0 && blasttimer <= 0 && shoottimer <= 0 && hitthisframe == true &&
                    onground == true && !IsControlled())
                {
                    if (standstill == false)
                    {
                        traveldirection = 1;
                        if (hitfrom.X < 0)
                            traveldirection = -1;
                    }
                    if (version > 0 && rand.Next(0, 7) == 0)
                        Blast((float)MathHelper.ToRadians(-90 + 35 * traveldirection * moonwalkmult), 6);
                    if (version == 3 && enemytype == 0 && rand.Next(0, 3) == 0)
                        Shoryuken();
                }

                // displayangle eases 1/20 of the way toward blastangle each update, with 180°
                // added while blasting with a positive facing. WrapAngle keeps that target inside
                // -π..π.
                tempangle = blastangle;
                if (traveldirection * moonwalkmult > 0 && blasttimer > 0)
                    tempangle = tempangle + MathHelper.ToRadians(180);

                tempangle = MathHelper.WrapAngle(tempangle);
                displayangle += (tempangle - displayangle) / 20;

                // Shoryuken reach is 25, or 35 for enemytype 0 above version 0.
                var range = 25;
                if (enemytype == 0 && version > 0)
                    range = 35;

                #endregion
                #region Attack
                // AI contact damage. Outside the rising phase (timer at 0 or still in the windup),
                // a fixed check with 20 and 5 is used. During the rise, range and shoryukendamage
                // are passed, and a result of 2 triggers the hit effects.
                if (!IsControlled())
                {
                    if (!combokick)
                    {
                        if (shoryukentimer <= 0 || shoryukentimer >= 0.8f)
                            Main.CollisionRadiusPlayer(position, 20, 5, this);
                        else
                        {
                            int result = 0;
                            result = Main.CollisionRadiusPlayer(position, range, shoryukendamage, this);
                            
                            if (enemytype == 0 && result == 2)
                            {
                                Main.BigExplosion(position, 10, 0.1f, 0.6f, Color.Red);
                                Main.FreezeForFrames(5);
                                Sound.Play("explode2", 0.8f, 0, false, Vector2.Zero);
                                Main.ShakeScreen(10, 15f);
                            }

                            // When enemytype 1 above version 0 lands a shoryuken, any upward
                            // player speed is stopped. 20 YolomoShots with invincibleoverride set
                            // are scattered ±20 by ±80 px around the player's centre.
                            if (enemytype == 1 && version > 0 && result == 2)
                            {
                                Main.BigExplosion(position, 120, 0.1f, 0.6f, new Color(0, 255, 255));
                                Main.FreezeForFrames(5);
                                Sound.Play("shine", 1f, 1, false, Vector2.Zero);
                                Sound.Play("shine", 1f, 0, false, Vector2.Zero);
                                Sound.Play("demonslash", 0.8f, 1, false, Vector2.Zero);
                                if (player.yspeed < 0)
                                    player.yspeed = 0;
                                Main.ShakeScreen(10, 15f);

                                for (int i = 0; i < 20; i++)
                                {
                                var yolomoshot = new YolomoShot(5, player.positioncenter() + new Vector2(Main.rand.Next(-20, 20), Main.rand.Next(-80, 80)), Vector2.Zero,this, 4, true);
                                yolomoshot.invincibleoverride = true;
                                    
                                }
                            }

                        }
                    }
                }
                else if (shoryukentimer > 0 && shoryukentimer < 0.8)
                {
                    // A controlled shoryuken tests enemies from a point 25 px ahead and 25 px up,
                    // with radius range - 15 (10 or 20). This local position hides the field,
                    // hence this.position below.
                    var position = this.position + new Vector2(traveldirection * 25, -25);

                    if (Main.CollisionRadiusEnemy(position, range - 15, 20, shotid, new[] { 100 }, false, 1, speed, this) == Main.DamageRet.HitFull)
                    {
                        if (enemytype == 0)
                        {
                            Main.BigExplosion(position, 10, 0.1f, 0.6f, Color.Red);
                        }
                        else
                        if (version > 0)
                        {
                            // enemytype 1 above version 0 freezes the enemy just hit, through
                            // Main.collidedid, for 300 (5 × 60).
                            Main.collidedid.Freeze(5 * 60);
                            Main.BigExplosion(this.position, 120, 0.1f, 0.6f, new Color(0, 255, 255));
                            Main.FreezeForFrames(5);
                            Sound.Play("ninja", 1f, 1, false, Vector2.Zero);
                            Sound.Play("demonslash", 0.8f, 1, false, Vector2.Zero);

                        }
                        else
                        {
                            Main.BigExplosion(position, 10, 0.1f, 0.6f, Color.Aqua);
                        }
                        Main.FreezeForFrames(5);
                        Sound.Play("explode2", 0.8f, 0, false, Vector2.Zero);
                        Main.ShakeScreen(10, 15f);
                    }
                    // Every fifth frame of the rise, terrain around the hit point is carved.
                    if (frame % 5 == 0 && Main.DestroyTerrainCircle(position, 40, 10, 5) > 0)
                    {
                        Sound.Play("explode2", 0.3f, 0, false, Vector2.Zero);
                        Main.ShakeScreen(10, 8);
                    }
                }
                #endregion
                shaking = MathHelper.Clamp(shaking, 0, 1);

                if (onground == true)
                {
                    knockbackdecay = 0.12f;
                }
                else
                {
                    knockbackdecay = 0.03f;
                }

                // Knockback moves the body directly, after all speed logic, and base.Update() then
                // runs with the knockbackdecay chosen just above: 0.12 on the ground and 0.03 in
                // the air.
                position += knockback;

                base.Update();
            }
        }
    }
}
