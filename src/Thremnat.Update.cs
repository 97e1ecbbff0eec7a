/*
 * Runs one frame of a walking, jumping, shooting enemy and its collision callbacks. Update first
 * handles falling off the play area and the spike death countdown. Otherwise it steps the
 * animation and pushes the body out of terrain in several passes that share one collisionloops
 * budget. It then runs one behavior branch chosen by animationnum: sword slash, jumping laser
 * slash, or the walk-then-shoot cycle driven by traveltime and shoottimer. Shield, invincibility
 * and knockback follow, then base.Update. Under IsControlled, input polls replace the AI's
 * direction, jump and fire choices. HitBottom, HitTop and HitSide adjust ground override, vertical
 * speed and facing before deferring to the base handlers.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;



namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Thremnat : Enemy
        {

            /// <summary>
            /// Per-frame logic. Every path ends in base.Update except the enemytype 2 early return
            /// inside the non-spike branch.
            /// </summary>
            public override void Update()
            {

                // Any non-empty array is swapped for an empty one, so no entries carry over into
                // this frame.
                if (platformAdjustYpos.Length > 0)
                {
                    platformAdjustYpos = new bool[0];
                }

                // Dropping more than 200 units below playheight removes the enemy, unless the
                // level wraps vertically.
                if (position.Y > playheight + 200 && !loopvertically)
                {
                    delete = true;

                    Sound.Play("thremnat", 1, 0, true, position);

                    // A fall-off counts as a kill only in Mission mode, only on a normal level or
                    // for the boss itself, and only for a non-shadowmetal, non-friendly enemy
                    // flagged isEnemy.
                    if (Main.gamemode == GameMode.Mission)
                    {
                        if (!bosslevel || isBoss == true)
                        {
                            if (!shadowmetal && !isFriendly)
                            {
                                if (isEnemy)
                                {
                                    killsthisround++;
                                }
                            }
                        }
                    }
                    if (isTarget)
                    {
                        lasttarget = this;
                    }
                }
                
                // The jetpack variant updates here. It then returns at the enemytype 2 check
                // below, so it skips walking, shooting and base.Update whenever it is not spiked.
                if (enemytype == 2)
                {
                    JetpackUpdate();
                }



                // While spiked the enemy is frozen and the timer counts up once per frame.
                // Starting from 1, it passes 50 after 50 frames, and the enemy is then zeroed and
                // killed.
                if (spiketimer > 0)
                {
                    speed = new Vector2(0, 0);
                    spiketimer++;

                    if (spiketimer > 50)
                    {
                        hitpoints = 0;
                        despawnpercent = 0;
                        Death();
                        DeSpawning();
                        DeSpawning();
                    }

                }
                else
                {
                    // The spawn scale grows 0.1 per frame and is clamped to exactly 1, so it is
                    // full after about ten frames from zero. The clamp matters because the walk
                    // start below tests spawnwidth == 1 exactly.
                    spawnwidth += 0.1f;
                    if (spawnwidth > 1)
                    {
                        spawnwidth = 1;
                    }

                    if (enemytype == 2) { return; }

                    // movementthisframe collects every push-out step taken by the terrain passes
                    // below, so it restarts at zero each frame.
                    movementthisframe = new Vector2(0, 0);


                    // animtimer counts frames up to the current animation's speed, then animframe
                    // advances. Past the last frame, the animation jumps to nextanim's entry for
                    // it.
                    animtimer += 1;
                    if (animtimer >= animspeed[animationnum])
                    {
                        animframe++;
                        if (animframe >= maxanimframe[animationnum])
                        {
                            if (animationnum == 7) // new random change direction
                            {
                                // rand.Next(0, 2) yields 0 or 1, so the direction becomes 0*2-1 =
                                // -1 or 1*2-1 = 1. The new walk lasts 180 to 239 frames because
                                // the upper bound is exclusive.
                                traveldirection = rand.Next(0, 2) * 2 - 1;
                                traveltime = rand.Next(180, 240);
                            }
                            animationnum = nextanim[animationnum];
                            animframe = 0;
                        }
                        animtimer = 0;
                    }

                    // The position before terrain correction is kept so that an overrun of the
                    // push budget can respawn from it (see the brickheight check).
                    oldposition = position;

                    if (!IsControlled())
                    {
                        // Contact check with radius 25. The third argument rises from 5 to 15
                        // during the sword special animations 11 and 12.
                        if (animationnum == 11 || animationnum == 12) // sword special
                        {
                            CollisionRadiusPlayer(position, 25, 15f, this);
                        }
                        else // normal
                        {
                            CollisionRadiusPlayer(position, 25, 5f, this);
                        }
                    }


                    // HitBottom sets this to 3, and it is decremented before use. That forces one
                    // upward step in each of the next two Updates: 3→2 and 2→1 force a step, 1→0
                    // does not.
                    if (overridegroundtime > 0)
                    {
                        overridegroundtime--;
                    }
                    // One budget of 80 single-unit steps is shared by the floor, ceiling and side
                    // passes. A large total triggers the respawn checks further down.
                    collisionloops = 0;
                    // Seven foot probes from x = -15 to 15, 56 below the origin. While any probe
                    // reports terrain, the body rises one unit, is marked grounded, and speed.Y is
                    // set to 6. The override clause can add only one step, because it needs
                    // collisionloops == 0.
                    for (int i = -15; i <= 15; i += 5)
                    {
                        while ((TerrainCheckCamera(position + new Vector2(i, 56)) && collisionloops < 80 || (overridegroundtime > 0 && collisionloops == 0)) && !HixantSucking())
                        {
                            position.Y -= 1;
                            movementthisframe.Y -= 1;
                            speed.Y = 6f;
                            collisionloops++;
                            onground = true;
                        }
                    }

                    // When the screen-edge thresholds are active and the level does not wrap, Y is
                    // clamped to the range 0 to playheight.
                    if (screentopthreshold > 0 && loopvertically == false)
                    {
                        position.Y = MathHelper.Max(position.Y, 0);
                    }
                    if (screenbottomthreshold > 0 && loopvertically == false)
                    {
                        position.Y = MathHelper.Min(position.Y, playheight);
                    }



                    // No floor push this frame means the enemy is airborne. If it was grounded and
                    // still had the downward 6 from the push-out, that speed is zeroed so a walk
                    // off a ledge starts falling from rest.
                    if (collisionloops == 0)
                    {
                        if (onground == true && speed.Y > 0)
                        {
                            speed.Y = 0;
                        }

                        // Gravity adds 0.4 per frame up to 15. From rest the cap is reached on the
                        // 38th frame, because 0.4 × 38 = 15.2 is clamped.
                        speed.Y += 0.4f;
                        if (speed.Y > 15f)
                        {
                            speed.Y = 15f;
                        }
                        onground = false;

                    }

                    // The whole 80-step budget was spent, which means the enemy is buried. It is
                    // moved to a spawn point near here, and if none is found, a circle of radius
                    // 40 is cleared instead.
                    if (collisionloops >= 80)
                    {
                        position = FindSpawnPoint(position);
                        if (couldnotspawn)
                        {
                            DestroyTerrainCircle(position, 40, 3f, 3);
                        }
                    }




                    // Head check at the origin. Each step pushes the body down one unit, cancels
                    // upward knockback and zeroes vertical speed. This pass shares the remaining
                    // budget.
                    while (TerrainCheckCamera(position + new Vector2(0, 0)) && collisionloops < 80 && !HixantSucking())
                    {
                        position.Y += 1;
                        movementthisframe.Y += 1;
                        if (knockback.Y < 0)
                        {
                            knockback.Y = 0;
                        }
                        speed.Y = 0;
                        collisionloops++;
                    }


                    if (onground == true && TerrainCheckCamera(position + new Vector2(-35 * traveldirection, 20)))
                    {
                        HixantSucking();
                    }



                    // AI jump: probes at heights 10 to 30, 35 units ahead in the facing direction.
                    // If the enemy is grounded, not in a shot countdown, and finds terrain ahead,
                    // it jumps with speed.Y = -13.
                    if (!IsControlled())
                    {
                        for (int i = 10; i <= 30; i += 5)
                        {
                            if (shoottimer <= 0 && onground == true && TerrainCheckCamera(position + new Vector2(35 * traveldirection, i)) && !HixantSucking())
                            {
                                if (enemytype == 0 &&
                                    version >= 2)
                                {
                                    animationnum = 10;
                                    animframe = 0;
                                    animtimer = 0;
                                }
                                // Version 3 turns the ledge jump into the sword special (animation
                                // 11, overriding 10 set just above) and restarts the 120-frame
                                // sword cooldown.
                                if (version == 3)
                                {
                                    lastswordattack = 120;
                                    animationnum = 11;
                                    animtimer = 0;
                                    animframe = 0;
                                }

                                speed.Y = -13;
                                // Clamp with traveltime as its own maximum acts as max(traveltime,
                                // roll). A traveltime of 5 becomes a roll of 20 to 29, while 100
                                // stays 100, so the walk outlasts the jump. Several probe heights
                                // can each reroll within one frame.
                                traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(20, 30), traveltime);
                            }
                        }
                    }
                    else
                    {
                        // Under control, a jump happens only on a fresh press, and the version 2+
                        // jump animation is used when that type applies.
                        if (ControlledJump() == input.push)
                        {
                            if (enemytype == 0 &&
                                version >= 2)
                            {
                                animationnum = 10;
                                animframe = 0;
                                animtimer = 0;
                            }

                            speed.Y = -13;
                        }
                    }


                    // Right-side probes 20 units ahead at heights 15 to 30 push the body left one
                    // unit per step. If it was moving right and is grounded or falling with no
                    // shot pending, the AI turns left. Its walk is also extended to at least 5 to
                    // 9 frames (same Clamp trick as above).
                    for (int i = 15; i <= 30; i += 5)
                    {
                        while (TerrainCheckCamera(position + new Vector2(20, i)) && collisionloops < 80 && !HixantSucking())
                        {
                            position.X -= 1;
                            movementthisframe.X -= 1;
                            collisionloops++;
                            if (traveldirection == 1)
                            {
                                if (onground || speed.Y > 0)
                                {
                                    if (shoottimer <= 0)
                                    {
                                        if (!IsControlled())
                                        {
                                            traveldirection = -1;
                                        }
                                        traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), traveltime);
                                    }
                                }
                            }
                        }
                    }

                    for (int i = 15; i <= 30; i += 5)
                    {
                        // Mirror of the right-side pass: terrain on the left pushes the body
                        // right, and the AI turns around to face right.
                        while (TerrainCheckCamera(position + new Vector2(-20, 20)) && collisionloops < 80 && !HixantSucking())
                        {
                            position.X += 1;
                            movementthisframe.X += 1;
                            collisionloops++;
                            if (traveldirection == -1)
                            {
                                if (onground || speed.Y > 0)
                                {
                                    if (shoottimer <= 0)
                                    {
                                        if (!IsControlled())
                                        {
                                            traveldirection = 1;
                                        }
                                        traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), traveltime);
                                    }
                                }
                            }
                        }
                    }


                    // A total push count of brickheight or more is treated as stuck. The body
                    // respawns from the pre-correction oldposition, and if that fails, a box from
                    // (-50, -60) to (50, brickheight) around it is cleared.
                    if (collisionloops >= brickheight)
                    {
                        position = FindSpawnPoint(oldposition);

                        if (couldnotspawn)
                        {
                            DestroyTerrainBox(position, -50, -60, 50, brickheight);
                        }



                    }


                    // Both cooldowns fall every frame without a floor. The attack checks below
                    // fire only once they are negative, so after being set to 120 a sword attack
                    // is possible again after 121 frames.
                    lastswordattack--;
                    lastlaser--;
                    // Animation 9 is the ground sword slash. While grounded the enemy stops, and
                    // on frames 0 and 10 it lunges at 4 units per frame with a small -2 hop.
                    if (animationnum == 9)
                    {
                        if (onground == true)
                        {
                            speed.X = 0;
                            if (animframe == 0 || animframe == 10)
                            {
                                speed.X = traveldirection * 4;
                                speed.Y = -2f;
                            }
                        }
                        if (animframe == 3 || animframe == 10)
                        {
                            // animtimer is 0 only on the first tick of a frame, so each swing
                            // sound plays once per frame 3 or 10. Version 3 layers a lower-pitched
                            // copy.
                            if (animtimer == 0)
                            {
                                Sound.Play("lightsaber", 1, 0, true, position);
                                if(version == 3)
                                {
                                    Sound.Play("lightsaber", 1, -0.6f, true, position);
                                }
                            }
                        }
                        // On hit frames 5 and 11, circles are sampled along a line from the body
                        // to 90 units ahead, and each sample adds the slice and electric tags
                        // before the check. At i = 0.4 the center is 36 units ahead and the radius
                        // is 30 - 6 = 24.
                        if (animframe == 5 || animframe == 11)
                        {
                            for (float i = 0; i < 1; i += 0.2f)
                            {
                                collisioninfo.Add("slice:1");
                                collisioninfo.Add("electric:1");
                                CollisionRadiusPlayer(position + new Vector2(traveldirection * 90, 0) * i, 30 - (int)(i * 15f), 20, this);
                            }
                            if (animtimer == 0)
                            {
                                // Only on the first tick of the hit frame, eight particles are
                                // placed at 30 to 100 units ahead and drift back toward the body.
                                for (int i = 30; i < 101; i += 10)
                                {
                                    new Particle(
                                        position + new Vector2(traveldirection * i, 0),
                                        new Vector2(-traveldirection * 2, RandUnit() * 2),
                                        5,
                                        0.4f, 0.7f,
                                        Color.White,
                                        Color.Red,
                                        0, rand.Next(10, 30), new Vector2(1f, 1), new Vector2(1, 0), 0);
                                }

                                if (version == 3)
                                {
                                    ShakeScreen(10, 10);
                                }
                            }
                        }
                    }
                    else if (animationnum >= 11)
                    {
                        // Animations 11 to 13 are the jumping laser slash. The launch fires once,
                        // on the tick where frame 0 has animtimer 1, right after the reset to 0.
                        // lastlaser must also be negative, and it is then set to brickheight as
                        // the cooldown.
                        if (animationnum == 11 && animframe == 0 && animtimer == 1 && lastlaser < 0)
                        {
                            lastlaser = brickheight;

                            if (version == 3)
                            {
                                // Only version 3 launches a projectile here, aimed up and forward
                                // along (traveldirection, -1). Randomized mode uses
                                // PandemoniumShot, otherwise a ReallyBigLaser that inherits the
                                // controlled flag. Every version plays the higher swing sound.
                                if (Randomized)
                                {
                                    PandemoniumShot(2, version, position, AngleTo(Vector2.Zero, new Vector2(traveldirection, -1)), true);
                                }
                                else
                                {
                                    new ReallyBigLaser(position, new Vector2(traveldirection, -1) * 5, this, true).isPlayerControlled = IsControlled();
                                }
                                Sound.Play("lightsaber", 1, 0, true, position);
                            }
                            Sound.Play("lightsaber", 1, 0.5f, true, position);
                        }


                        // slicefactor extends the blade hitbox along (traveldirection ×
                        // brickheight, -52). During 11 it grows as animframe/7 (frame 3 gives
                        // about 0.43), during 12 it is fully out at 1, and during 13 it retracts
                        // as 1 - animframe/5 (frame 2 gives 0.6).
                        float slicefactor = 0;
                        if (animationnum == 11)
                        {
                            slicefactor = (float)animframe / 7;
                        }
                        else if (animationnum == 12)
                        {
                            slicefactor = 1;
                        }
                        else if (animationnum == 13)
                        {
                            slicefactor = 1 - animframe / 5f;
                        }
                        collisioninfo.Add("slice:1");
                        collisioninfo.Add("electric:1");
                        CollisionRadiusPlayer(position + new Vector2(traveldirection * brickheight, -52) * slicefactor, 20, 15, this);
                        // While rising, one particle per frame appears somewhere along the blade.
                        // It moves back along the blade angle at speed 2 plus up to 2 of random
                        // sideways drift.
                        if (speed.Y < 0)
                        {
                            float angleto = AngleTo(Vector2.Zero, new Vector2(traveldirection * brickheight, -52));
                            new Particle(
                                position + new Vector2(traveldirection * brickheight, -52) * MathHelper.Lerp(0.4f, 1.3f, (float)rand.NextDouble() * slicefactor),
                                AngleToVector(angleto) * -2 + AngleToVector(angleto + (float)Math.PI / 2) * RandUnit() * 2,
                                5,
                                0.4f, 0.7f,
                                Color.White,
                                Color.Red,
                                0, rand.Next(10, 30), new Vector2(1f, 1), new Vector2(1, 0), angleto);
                        }

                        // As soon as the jump turns downward, the slash jumps to the retract
                        // animation 13. The < 13 check keeps it from restarting 13 every frame.
                        if (speed.Y > 0 && animationnum < 13)
                        {
                            animationnum = 13;
                            animframe = 0;
                            animtimer = 0;
                        }
                    }
                    else
                    {

                        // Walk/shoot cycle. A positive traveltime walks, 0 stops, -30 arms a
                        // volley, and below 0 the enemy shoots. traveltime stays pinned at -60
                        // while shoottimer runs, then counts on until animation 7 rerolls a new
                        // walk.
                        traveltime -= 1;
                        barrier = animshield[animationnum] == 1;


                        // Under control, holding a direction keeps traveltime at 3, so the walk
                        // branch runs. Releasing drops a positive value to 0 so the stop animation
                        // plays. Movement input is ignored while shoottimer is above 5.
                        if (IsControlled())
                        {
                            if (ControlledLeft() == input.hold && shoottimer <= 5)
                            {
                                traveltime = 3;
                                traveldirection = -1;
                            }
                            else if (ControlledRight() == input.hold && shoottimer <= 5)
                            {
                                traveltime = 3;
                                traveldirection = 1;
                            }
                            else
                            {
                                if (traveltime > 0)
                                {
                                    traveltime = 0; // stop
                                }
                            }
                            // A press sets shoottimer to 26 directly, because the -30 arming step
                            // never runs under control. The -1 floor below keeps traveltime from
                            // ever reaching -30.
                            if (ControlledShotAny() == input.push && shoottimer <= 20)
                            {
                                shoottimer = 26; // soon
                            }

                            if (traveltime < -1)
                            {
                                traveltime = -1;
                            }
                        }


                        if (traveltime > 0)
                        {
                            // Version 2+ AI that is hit while walking on the ground turns to the
                            // sign of hitfrom.X: negative gives -1, otherwise 1.
                            if (onground == true && enemytype == 0 && version >= 2 && hitthisframe == true && IsControlled() == false)
                            {
                                if (hitfrom.X < 0)
                                {
                                    traveldirection = -1;
                                }
                                else
                                {
                                    traveldirection = 1;
                                }
                            }
                            // The walk animation starts only once the spawn scale has reached
                            // exactly 1.
                            if (animationnum == 0 && spawnwidth == 1)
                            {
                                animationnum = 1;
                                animframe = 0;
                                animtimer = 0;
                            }

                            // Horizontal speed is set only during walk animations 1 to 3: 2 for
                            // the first versions of type 0, otherwise 2.5.
                            if (animationnum >= 1 && animationnum <= 3)
                            {
                                if (enemytype == 0 &&
                                    version < 2)
                                {
                                    speed.X = traveldirection * 2;
                                }
                                else
                                {
                                    speed.X = traveldirection * 2.5f;
                                }
                            }


                            // 12100 is 110², so a nearest player within 110 units starts ground
                            // slash 9, facing the player. Failing that, a player within 90 units
                            // (8100 = 90²) of a point 40 ahead and 80 up starts the jumping slash
                            // 11 with a -12 leap.
                            if (onground == true && enemytype == 0 && version >= 2 && lastswordattack < 0 && player.alive && DistanceSq(GetNearestPlayer(position), position) < 12100)
                            {
                                lastswordattack = 120;
                                animationnum = 9;
                                animtimer = 0;
                                animframe = 0;
                                if (position.X < player.position.X)
                                {
                                    traveldirection = 1;
                                }
                                else
                                {
                                    traveldirection = -1;
                                }

                            }
                            else if (onground == true && enemytype == 0 && version >= 2 && lastswordattack < 0 && player.alive && DistanceSq(GetNearestPlayer(position), position + new Vector2(traveldirection * 40, -80)) < 8100)
                            {
                                lastswordattack = 120;

                                animationnum = 11;
                                animtimer = 0;
                                animframe = 0;
                                speed.Y = -12;
                                speed.X = traveldirection * 2;
                            }

                        }
                        else if (traveltime == 0)
                        {
                            // The walk timer ran out: play the stop animation once. Only the exact
                            // value 0 triggers it.
                            animationnum = 3;
                            animframe = 0;
                            animtimer = 0;
                        }
                        else if (traveltime == -30)
                        {
                            // Arming happens one frame before shooting begins. Type 0 below
                            // version 2 gets 90 frames, everything else 80. rand.Next(0, 3) gives
                            // 0, 1 or 2, so the charge mode flips with chance 2 in 3.
                            chargecooldown = 0;
                            if (enemytype == 0 &&
                                version < 2)
                            {
                                shoottimer = 90;
                            }
                            else
                            {
                                shoottimer = 80;
                            }
                            if(rand.Next(0, 3) > 0)
                            {
                                chargeshot = !chargeshot;
                            }
                            if(chargeshot && enemytype == 0 && version >= 2)
                            {
                                Sound.Play("charge", 1, -0.4f, true, position);
                                Sound.Play("charge", 1, -0.7f, true, position);
                                Sound.Play("charge", 1, -0.9f, true, position);
                            }
                        }
                        else if (traveltime < 0)
                        {
                            // Firing stops while HixantExists reports true, and then traveltime is
                            // not pinned, so it keeps counting down.
                            if (shoottimer > 0 && HixantExists() == false)
                            {
                                // First firing frame from idle: start aiming animation 4 and, for
                                // the AI, face the main player. For a normal volley, a grounded
                                // enemy whose nearest player is more than 100 units higher
                                // (smaller Y) jumps 10 to 13 units per frame and moves once at
                                // once.
                                if (animationnum == 0)
                                {
                                    animationnum = 4;
                                    animframe = 0;
                                    animtimer = 0;

                                    if (IsControlled() == false)
                                    {
                                        if (position.X < player.position.X)
                                        {
                                            traveldirection = 1;
                                        }
                                        else
                                        {
                                            traveldirection = -1;
                                        }
                                    }

                                    if(chargeshot == false || enemytype != 0 || version < 2)
                                    {
                                        if (onground == true && position.Y - GetNearestPlayer(position).Y > 100)
                                        {
                                            onground = false;
                                            speed.Y = -rand.Next(10, 14);
                                            position += speed;
                                            if (enemytype == 0 &&
                                                version >= 2)
                                            {
                                                animationnum = 10;
                                                animframe = 0;
                                                animtimer = 0;
                                            }
                                        }
                                    }
                                }

                                // After a charge release, chargecooldown holds shoottimer still
                                // for 30 frames.
                                if (chargecooldown <= 0)
                                {
                                    shoottimer--;
                                }
                                else
                                {
                                    chargecooldown--;
                                }
                                // Early type 0 fires a volley of easy shots. In Randomized mode
                                // PandemoniumShot fires at shoottimer 60 and 35.
                                if (enemytype == 0 && 
                                    version < 2)
                                {
                                    if (Randomized)
                                    {
                                        if (shoottimer == 35 ||
                                            shoottimer == 60)
                                        {
                                            animationnum = 6;
                                            animframe = 0;
                                            animtimer = 0;


                                            PandemoniumShot(0, version, position + new Vector2(gunoffsetx * traveldirection, gunoffsety), AngleTo(Vector2.Zero, new Vector2(traveldirection, 0)), true, true, NewShotID());

                                        }
                                    }
                                    else if (shoottimer % 25 == 20) //basic easy harmless shots, 3 at a time
                                    {
                                        int shotsleft = 0;
                                        // Only controlled enemies count their live shots, which
                                        // caps them at three in flight. The AI always fires.
                                        if (IsControlled())
                                        {
                                            foreach (EnemyShot i in enemyshots)
                                            {
                                                if (i.owner == this)
                                                {
                                                    shotsleft++;
                                                }
                                            }
                                        }

                                        if (shotsleft < 3)
                                        {
                                            animationnum = 6;
                                            animframe = 0;
                                            animtimer = 0;

                                            ThremnatShot shot = new ThremnatShot(position + new Vector2(gunoffsetx * traveldirection, gunoffsety), new Vector2(traveldirection * 4, 0), 0, this);

                                            // Shots fired under control move at double speed and
                                            // use a timer value of 90.
                                            if (IsControlled())
                                            {
                                                shot.isPlayerControlled = true;
                                                shot.speed *= 2;
                                                shot.timer = 90;
                                            }

                                            Sound.Play("shot2", 1, 0.5f, true, position);
                                            Sound.Play("shot3", 1, 0.5f, true, position);
                                        }
                                    }
                                }
                                else if(chargeshot)
                                {
                                    // On even frames above 25, a lightning particle is spawned and
                                    // shoottimer is bumped back up, cancelling that frame's
                                    // decrement. The charge-up above 25 therefore runs at about
                                    // half speed.
                                    if(shoottimer > 25 && frame % 2 == 0)
                                    {
                                        Vector2 unitvector = AngleToVector(RandAngle());
                                        ParticleSp particle = new ParticleSp(ParticleSpType.Lightning);
                                        particle.position = position + new Vector2(gunoffsetx * traveldirection, gunoffsety);
                                        particle.position2 = particle.position + unitvector * 120;
                                        particle.speed2 = -unitvector * 6f;
                                        particle.wrap = true;
                                        particle.customlasercolor = true;
                                        particle.colortarget = new Color(0, 255, 255);
                                        particle.laserwidth *= 2f;
                                        particle.deletetime = 1;

                                        shoottimer++;
                                    }

                                    if (shoottimer > 15)
                                    {
                                        // chargepercent runs from 0 at shoottimer 80 to 1 at 15;
                                        // at 47.5 it is 0.5. It drives volume, and the pitch 1.5 ×
                                        // percent - 1 rises from -1 to 0.5, with the sound
                                        // replayed every fifth frame.
                                        float chargepercent = (80f - shoottimer) / 65f;
                                        if(version == 3 && gamemode != GameMode.Mission)
                                        {
                                            BigExplosion(position, 30, chargepercent / 8f + 0.2f, chargepercent / 4f, HSV(frame / 10f, 0.5f, 1, 1));
                                        }
                                        if(frame % 5 == 0)
                                        { 
                                            Sound.Play("laser5", chargepercent, (chargepercent * 1.5f) - 1, true, position);
                                            if (version == 3)
                                            {
                                                Sound.Play("pulse", chargepercent, (chargepercent * 1.5f) - 1, true, position);
                                            }
                                        }
                                    }

                                    // Release at shoottimer 15. Randomized mode fires
                                    // PandemoniumShot type 1 at version + 4. Version 3 spreads
                                    // Hadokens, and other versions fire one ThremnatChargeShot at
                                    // 7 units per frame.
                                    if(shoottimer == 15)
                                    {
                                        animationnum = 6;
                                        animframe = 0;
                                        animtimer = 0;

                                        if (Randomized)
                                        {
                                            PandemoniumShot(1, version + 4, position + new Vector2(gunoffsetx * traveldirection, gunoffsety), AngleTo(Vector2.Zero, new Vector2(traveldirection, 0)), true, true, NewShotID());
                                        }
                                        else if(version == 3)
                                        {
                                            InvertExplosion(0.5f, 30);

                                            // Version 3 pattern: i = 1 adds two diagonals at 2.5
                                            // units per frame with ±1.5 vertical, and i = 2 adds
                                            // two diagonals at 5 plus one straight at 7. That
                                            // makes five Hadokens.
                                            for (int i = 1; i < 3; i++)
                                            {
                                                if (i == 2)
                                                {
                                                    new Hadoken(position, new Vector2(traveldirection * 3.5f, 0) * i, 3, true, this).isPlayerControlled = IsControlled();
                                                }
                                                new Hadoken(position, new Vector2(traveldirection * 2.5f * i, -1.5f), 3, false, this).isPlayerControlled = IsControlled();

                                                new Hadoken(position, new Vector2(traveldirection * 2.5f * i, 1.5f), 3, false, this).isPlayerControlled = IsControlled();
                                            }

                                        }
                                        else
                                        {
                                            new ThremnatChargeShot(position + new Vector2(gunoffsetx * traveldirection, gunoffsety), new Vector2(traveldirection * 7, 0), 1, this);

                                            Sound.Play("shot2", 1, 0.3f, true, position);
                                            Sound.Play("shot2", 1, -1, true, position);
                                        }

                                        Sound.Play("shot3", 1, 0.2f, true, position);
                                        Sound.Play("shot3", 1, -1, true, position);

                                        // Recoil pushes the enemy back and up. The extra decrement
                                        // to 14 matters because shoottimer is frozen during the 30
                                        // cooldown frames, and without it the == 15 release would
                                        // repeat on each of them.
                                        knockback = new Vector2(traveldirection * -8, -7);

                                        ShakeScreen(30, 10);
                                        chargecooldown = 30;
                                        shoottimer--;
                                    }
                                }
                                else
                                {
                                    // Normal burst. Randomized mode fires PandemoniumShot at
                                    // shoottimer 60, 40 and 20 with slight vertical spread.
                                    if (Randomized)
                                    {
                                        if (shoottimer == 20 ||
                                            shoottimer == 40 ||
                                            shoottimer == 60)
                                        {
                                            animationnum = 6;
                                            animframe = 0;
                                            animtimer = 0;


                                            PandemoniumShot(0, version - 1, position + new Vector2(gunoffsetx * traveldirection, gunoffsety), AngleTo(Vector2.Zero, new Vector2(traveldirection, RandUnit() * 0.2f)), true);
                                        }
                                    }
                                    else if (shoottimer % 12 == 8)
                                    {
                                        animationnum = 6;
                                        animframe = 0;
                                        animtimer = 0;

                                        if (version == 3)
                                        {
                                            new ThremnatChargeShot(position + new Vector2(gunoffsetx * traveldirection, gunoffsety), new Vector2(traveldirection * 6 + RandUnit() / 2f, RandUnit() * 2), 1, this);

                                            Sound.Play("shot2", 1, 0.3f, true, position);
                                            Sound.Play("shot2", 1, -1, true, position);

                                            Sound.Play("shot3", 1, 0.2f, true, position);
                                            Sound.Play("shot3", 1, -1, true, position);
                                        }
                                        else
                                        {
                                            new ThremnatShot(position + new Vector2(gunoffsetx * traveldirection, gunoffsety), new Vector2(traveldirection * 4 + RandUnit() / 3f, RandUnit() / 2f), 1, this);

                                            Sound.Play("shot2", 1, 0.3f, true, position);

                                            Sound.Play("shot3", 1, 0.2f, true, position);
                                        }
                                    }
                                }
                                // While a volley runs, traveltime is pinned at -60 each frame.
                                // When shoottimer reaches 0 it resumes at -61 and continues down
                                // toward the -70 check.
                                traveltime = -60; // last delay
                            }

                            speed.X = 0;

                            // Past -70, animation 5 switches to 7, whose end rerolls the direction
                            // and sets a new 180 to 239 frame walk.
                            if(traveltime < -70 && animationnum == 5)
                            {
                                animationnum = 7;
                                animframe = 0;
                                animtimer = 0;
                            }
                        }
                    }

                    if (animationnum == 5 && traveltime > 0)
                    {
                        animationnum = 7;
                        animframe = 0;
                        animtimer = 0;
                    }


                    // When the current animation's shield entry is 1, the AI shield removes shots
                    // inside a circle of radius barriersize, centered 20 units ahead and 10 up.
                    // Any hit grants two frames of invincibility.
                    if (barrier == true && IsControlled() == false)
                    {
                        invincible = true;
                        bool playertoo = false;
                        shieldcenter = new Vector2(traveldirection * 20, -10) +
                            position;
                        int hitshots = DeleteShotsInCircle(
                            shieldcenter,
                            barriersize,
                            true,
                            false,
                            true,
                            playertoo,
                            false);
                        if (hitshots > 0)
                        {
                            invincibletime = 2;
                        }
                        invincible = false;
                    }

                    // invincible is rederived here from the counter every frame, so it stays true
                    // while invincibletime is positive.
                    if (invincibletime > 0)
                    {
                        invincibletime--;
                    }
                    if (invincibletime == 0)
                    {
                        invincible = false;
                    }
                    else
                    {
                        invincible = true;
                    }

                    // knockbackdecay is set higher on the ground (0.09) than in the air (0.03).
                    // Nine tenths of the current knockback is applied to the position each frame.
                    if (onground == true)
                    {
                        knockbackdecay = 0.09f;
                    }
                    else
                    {
                        knockbackdecay = 0.03f;
                    }
                    position += knockback * 0.9f;


                }


                // Runs after both the spike branch and the normal branch.
                base.Update();
            }

            public override void HitBottom()
            {
                // Landings are ignored during spawning until spawnframe passes spawnmintime.
                if (spawning == false || spawnframe > spawnmintime)
                {
                    overridegroundtime = 3;
                    base.HitBottom();
                }
            }

            public override void HitTop()
            {
                // Hitting a ceiling cancels only upward speed, so a falling enemy keeps its fall.
                if (speed.Y < 0)
                {
                    speed.Y = 0;
                }

                base.HitTop();
            }

            public override void HitSide(int side)
            {
                // Both travel and facing point away from the hit side: side 1 gives -1.
                traveldirection = -side;
                direction = -side;
                base.HitSide(side);
            }

        }
    }
}
