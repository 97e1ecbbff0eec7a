/*
 * Runs a per-frame state machine for a leg-walking enemy. It waits, winds its legs up, jumps,
 * spits projectiles near the top of the jump, then falls back, and on some versions melts into a
 * puddle and re-forms. Update moves the ai state through Wait, Charge, Delay, Jump, Spit and Fall,
 * then adjusts leg wind-up and shifts the body so leg-length changes keep the feet planted. It
 * then calls MoveFrog for gravity and collision, and last checks contact with the player. MoveFrog
 * runs StandardCollision on separate body, leg and face rectangles and sets currentcollision
 * before each call, so the overridden Hit callbacks know which part touched. A groundheights array
 * sampled around position lets the melted form follow terrain, and the version field selects
 * gravity, sounds, projectile types and whether the melt-teleport runs.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class Greljant : Enemy
        {
            public override void Update()
            {
                // HitSide sets facehittime to 4 when the face rectangle touches a wall, so this
                // per-frame countdown stays positive for a few frames after that contact.
                facehittime--;
                
                // Draw returns early while groundheights is null, and GetGroundHeight indexes the
                // array without a null check, so this first-frame setup gates both drawing and the
                // ground lookups.
                if (groundheights == null)
                {
                    InitializeFrogPos();
                }

                // Gravity is reassigned every frame and the later check wins. Version 2 in the
                // database gets 0.12, any other version of 1 or higher gets 0.07, and version 0
                // keeps whatever gravity was set elsewhere.
                if (version >= 1)
                {
                    gravity = 0.07f;
                }
                if (version >= 2 && inDatabase)
                {
                    gravity = 0.12f;
                }

                // shockpercent is set from landing speed in Fall and decays by 1/60 per frame, so
                // a full shock fades in 60 frames. BodyOffset combines it with shocktimer to bob
                // the body.
                shocktimer++;
                shockpercent -= 1f / 60;
                if (shockpercent < 0)
                {
                    shockpercent = 0;
                }

                // By default winduppercent relaxes toward 0 by a twelfth of its current value each
                // frame, so at 0.6 it drops by 0.05. Charge and Delay override this rate further
                // down.
                float windupchangerate = -winduppercent / 12;
                // Captured before any state change, so the jump launched in Delay uses the current
                // facing.
                float spittingspeed = movespeed * direction;

                // With Randomized set, UpdateRandomShots supplies this flag. A false value blocks
                // the hop from Wait into Fall, blocks the Spit-to-Fall switch unless the frog is
                // grounded, skips the melt pre-simulation, and prevents a version 3 landing.
                bool randomizedshooting = true;
                if (Randomized)
                {
                    randomizedshooting = UpdateRandomShots();
                }

                //Handle animation
                animframe += animdata[animation, 2];
                // Each animdata row gives the frame advance per update in column 2 and the length
                // in column 1, taken as an absolute value. Column 3 gives the animation to chain
                // into once that length is reached, with animframe restarting at 0.
                if (animframe >= Math.Abs(animdata[animation, 1]))
                {
                    animation = (int)animdata[animation, 3];
                    animframe = 0;
                }
                // If a grounded state has seen more than 8 consecutive airborne MoveFrog calls,
                // the frog is switched to Fall so the landing logic handles it.
                if (ai == FrogAI.Wait || ai == FrogAI.Charge || ai == FrogAI.Delay)
                {
                    if (offgroundtime > 8)
                    {
                        ai = FrogAI.Fall;
                        aitimer = 0;
                    }
                }

                //Spread out ground height calculation evenly
                if (onground && frame % 2 == 0)
                {
                    // Only one sample is recomputed every other frame while grounded.
                    // lastcalculatedground keeps growing and CalculateGroundHeight wraps it with a
                    // modulo, so the whole array is refreshed over twice its length in frames,
                    // each sample relative to the position at that moment.
                    CalculateGroundHeight(lastcalculatedground);
                    lastcalculatedground++;
                }

                //Materialize stuff
                materializedelay -= 1f / 60;
                // After a teleport this is set to 1. Wait logic resumes once it falls below 0.1,
                // after about 55 frames, and melt contact damage resumes only when it reaches
                // exactly 0.
                if (materializedelay < 0)
                {
                    materializedelay = 0;
                }

                // Cleared only during the first frames of a Jump, when legadd is being pushed
                // instead of easing back to 0.
                bool shouldextendlegs = true;

                if (ai == FrogAI.Wait)
                {
                    // Version 3 outside Mission mode relocates while melted instead of re-forming
                    // in place. This runs only when Spit queued a melt, and the melt flag is
                    // consumed here.
                    if (version == 3 && melt && gamemode != GameMode.Mission)
                    {
                        melt = false;
                        jumpsbeforeteleport = 2;

                        Vector2 oldpos = position;
                        Vector2 oldspeed = speed;

                        bool trytospawn = true;
                        // Each attempt passes a random offset, scaled by 300 from the old
                        // position, to FindSpawnPoint. couldnotspawn is cleared after every failed
                        // attempt, so the next candidate starts fresh, and at most 1000 attempts
                        // are made.
                        int leftattempts = 1000;
                        while (trytospawn && leftattempts > 0)
                        {
                            Vector2 testpos = FindSpawnPoint(oldpos + AngleToVector(RandAngle()) * RandUnit() * new Vector2(300, 300));
                            if (!couldnotspawn)
                            {
                                position = testpos;

                                // The candidate is dropped with MoveFrog for at most 300 frames
                                // while fully melted, so gravity is eight times stronger.
                                // framesuntilground records how long landing took, which Fall
                                // later uses for melt timing.
                                framesuntilground = 0;
                                meltpercent = 1;
                                onground = false;

                                while (!onground && framesuntilground < 300)
                                {
                                    MoveFrog();
                                    framesuntilground++;
                                }
                                if (!onground)
                                {
                                    framesuntilground = 0;
                                    couldnotspawn = true;
                                }

                                // Ground is resampled around the new spot so the puddle and the
                                // melt contact checks use the terrain there.
                                CalculateAllGroundHeights();

                                // Candidates are rejected within 200 units of the old spot (40000
                                // is 200 squared) or within 150 units of the player's center
                                // (22500 is 150 squared).
                                if (DistanceSq(position, oldpos) < 40000 || DistanceSq(position, player.positioncenter()) < 22500)
                                {
                                    couldnotspawn = true;
                                }
                                else
                                {
                                    trytospawn = false;
                                    ai = FrogAI.Wait;
                                }
                            }
                            if (couldnotspawn)
                            {
                                leftattempts--;
                                couldnotspawn = false;
                                // When the last attempt fails, the original position and speed are
                                // restored, and the frog re-forms where it was.
                                if (leftattempts == 0)
                                {
                                    position = oldpos;
                                    speed = oldspeed;
                                }
                            }
                        }

                        position = Loop(position);

                        // Turns to face the player. When direction flips, X shifts by -(legxfront
                        // + legxback) times the new direction. For example, with the frog at p
                        // facing right, the feet are at p+legxfront and p+legxback. After turning
                        // left, the position becomes p+legxfront+legxback, so the two feet land on
                        // the same two spots, swapped.
                        int newdirection = 1;
                        if (player.position.X < position.X)
                        {
                            newdirection = -1;
                        }
                        if (direction != newdirection)
                        {
                            int delta = -legxfront - legxback;
                            position.X += delta * newdirection;
                            direction = newdirection;
                        }

                        // Holds off the Wait logic below and the melt contact damage while the
                        // frog re-forms at its new spot.
                        materializedelay = 1;

                        Sound.Play("gloopdown", 1, -1, true, position);
                        Sound.Play("gloopup", 1, -1, true, position);
                    }
                    else if (materializedelay < 0.1f)
                    {
                        // Animations 2 and 3 come from Spit and Fall. With randomizedshooting,
                        // versions above 0 drop straight back into Fall with framesuntilground 20,
                        // which gives a 30-frame melt there, since 20 + 3 is raised to the minimum
                        // of 30.
                        if (animation == 2 || animation == 3)
                        {
                            aitimer++;
                            if (randomizedshooting)
                            {
                                if (animation != 3)
                                {
                                    animation = 3;
                                    animframe = 0;
                                }
                                if (version > 0)
                                {
                                    CalculateAllGroundHeights();
                                    ai = FrogAI.Fall;
                                    aitimer = 0;
                                    onground = false;
                                    framesuntilground = 20;
                                }
                            }
                        }
                        else
                        {
                            // The rising sound plays only on the first re-forming frame, while
                            // meltpercent is still exactly 1.
                            if (meltpercent == 1)
                            {
                                Sound.Play("gloopup", 1, version == 2 ? -.5f : 0, true, position);
                            }
                            // Re-forming runs at 1/50 per frame, so full melt to solid takes 50
                            // frames.
                            meltpercent -= 1f / 50;
                            if (meltpercent < 0)
                            {
                                meltpercent = 0;
                            }

                            aitimer++;

                            // Charging needs more than 30 frames in Wait, except in version 2,
                            // plus a settled shake under 0.1 and meltpercent of at most 0.3. From
                            // fully melted, 1 - n/50 <= 0.3 takes 35 frames. Version 3 also needs
                            // aitimer to reach brickheight.
                            if (aitimer > 30 || version == 2)
                            {
                                if (shakepercent < .1f && meltpercent <= .3f)
                                {
                                    if (aitimer >= brickheight || version != 3)
                                    {
                                        ai = FrogAI.Charge;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ai == FrogAI.Charge)
                {
                    // Charge keeps re-forming and winds up at 1/40 per frame, so a wind-up
                    // starting from 0 reaches 1 and enters Delay after 40 frames.
                    meltpercent -= 1f / 50;
                    if (meltpercent < 0)
                    {
                        meltpercent = 0;
                    }
                    windupchangerate = 1f / 40;
                    if (winduppercent >= 1)
                    {
                        ai = FrogAI.Delay;
                        aitimer = 0;
                    }
                }
                else if (ai == FrogAI.Delay)
                {
                    // Delay freezes the wind-up while shakepercent builds further down. The jump
                    // launches on the 41st frame.
                    windupchangerate = 0;
                    aitimer++;
                    if (aitimer > 40)
                    {
                        ai = FrogAI.Jump;
                        aitimer = 0;

                        // In Mission mode, a launch with neither leg touching the ground is a
                        // failed jump. It gets no upward speed, and legadd is instead pushed 20
                        // per frame during the first Jump frames.
                        if (!frontleghit && !backleghit && gamemode == GameMode.Mission)
                        {
                            failedjump = true;
                        }
                        else
                        {
                            failedjump = false;
                            // Uses v = sqrt(2gh) so the jump peaks near jumpheight. For example,
                            // gravity 0.07 and jumpheight 350 give sqrt(49), an upward speed of 7.
                            speed.Y = -(float)Math.Sqrt(2 * gravity * jumpheight);
                        }

                        Sound.Play("bubble", .4f, -.2f, true, position);
                        // Horizontal speed is movespeed times direction, doubled for version 3.
                        // attacknum's parity later picks version 3's projectile type.
                        speed.X = spittingspeed;
                        if (version == 3)
                        {
                            speed.X *= 2;
                        }
                        jumpsbeforeteleport--;
                        attacknum++;
                    }
                }

                if (ai == FrogAI.Jump)
                {
                    // Cleared every Jump frame so a value from an earlier pre-simulation does not
                    // carry into this airborne phase.
                    framesuntilground = 0;
                    aitimer++;
                    if (aitimer == 20)
                    {
                        animation = 1;
                        animframe = 0;
                    }
                    // During the first 12 Jump frames the legs stay extended. legadd grows by the
                    // upward speed (speed.Y is negative) instead of easing back toward 0.
                    if (aitimer < 12)
                    {
                        if (failedjump)
                        {
                            legadd += 20;
                        }
                        else
                        {
                            legadd -= speed.Y;
                        }
                        shouldextendlegs = false;
                    }
                    // Once upward speed has slowed to 2 or less, near the apex, the frog croaks at
                    // a version-specific pitch and enters Spit with horizontal speed halved.
                    // Version 3 plays three croaks at pitches -1/6, 0 and 1/6.
                    if (speed.Y >= -2)
                    {
                        if (version == 0)
                        {
                            Sound.Play("frog", 1, 0, true, position);
                        }
                        if (version == 1)
                        {
                            Sound.Play("frog", 1, .25f, true, position);
                        }
                        if (version == 2)
                        {
                            Sound.Play("frog", 1, -.5f, true, position);
                        }
                        if (version == 3)
                        {
                            for (int i = -1; i <= 1; i++)
                            {
                                Sound.Play("frog", 1, i * 2 / 12f, true, position);
                            }
                        }
                        if (animation == 0)
                        {
                            animation = 1;
                            animframe = 0;
                        }
                        ai = FrogAI.Spit;
                        aitimer = 0;
                        speed.X /= 2;
                    }
                }
                else if (ai == FrogAI.Spit)
                {
                    // Projectiles spawn only while animation 2 plays. aitimer also advances only
                    // here, so the Spit timings count animation-2 frames.
                    if (animation == 2)
                    {
                        // In Randomized mode, PandemoniumShot fires once at aitimer 10 from the
                        // mouth, 35 units ahead and 17 down. Version 2 fires two shots at 0.5
                        // radians either side of facing, and the other versions fire one straight
                        // ahead.
                        if (Randomized)
                        {
                            if (aitimer == 10)
                            {
                                if (version == 2)
                                {
                                    PandemoniumShot(version == 3 && attacknum % 2 == 1 ? 1 : 0, version - 1, position + new Vector2(direction * 35, 17), AngleTo(Vector2.Zero, new Vector2(direction, 0)) + .5f, true);
                                    PandemoniumShot(version == 3 && attacknum % 2 == 1 ? 1 : 0, version - 1, position + new Vector2(direction * 35, 17), AngleTo(Vector2.Zero, new Vector2(direction, 0)) - .5f, false);
                                }
                                else
                                {
                                    PandemoniumShot(version == 3 && attacknum % 2 == 1 ? 1 : 0, version + 1, position + new Vector2(direction * 35, 17), AngleTo(Vector2.Zero, new Vector2(direction, 0)), true);
                                }
                            }
                        }
                        else
                        {
                            // Version 3 outside Randomized mode gets a frame freeze, inverted
                            // flash and screen shake at frame 10, then a stream of Normal bubbles
                            // every waittime frames, each rotated by a random amount. For example,
                            // deltalevel 1 gives 10 - 5, a bubble every 5 frames.
                            if (version == 3 && aitimer >= 10)
                            {
                                if (aitimer == 10)
                                {
                                    FreezeForFrames(3);
                                    InvertExplosion(.5f, 10);
                                    ShakeScreen(10, 5f);

                                    Sound.Play("konthetlaser", 1, 0, true, position);
                                }

                                int waittime = (int)(10 - deltalevel * 5);
                                if (aitimer % waittime == 0)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), RotateVectorAroundPoint(new Vector2(direction * (3 + deltalevel * 2 + RandUnit()), -1), Vector2.Zero, RandUnit()), true, AcidBubble.BubbleType.Normal, this);
                                }
                            }
                            // The bubble type follows version: 0 is Normal, 1 and even-numbered
                            // version 3 attacks are Acid, 2 and odd version 3 attacks are Fire.
                            // Each type fires a flat shot at frame 10 and a rising shot at frame
                            // 20, and the version 3 Acid pattern adds one at frame 15.
                            if (version == 0)
                            {
                                if (aitimer == 10)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, 0), true, AcidBubble.BubbleType.Normal, this).leftground = true;
                                }
                                if (aitimer == 20)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, -2), true, AcidBubble.BubbleType.Normal, this).leftground = true;
                                }
                            }
                            else if (version == 1 || (version == 3 && attacknum % 2 == 0))
                            {
                                if (aitimer == 10)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, 0), true, AcidBubble.BubbleType.Acid, this).leftground = true;
                                }
                                if (aitimer == 15 && version == 3)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 4, -1), true, AcidBubble.BubbleType.Acid, this).leftground = true;
                                }
                                if (aitimer == 20)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, -2), true, AcidBubble.BubbleType.Acid, this).leftground = true;
                                }
                            }
                            else if (version == 2 || (version == 3 && attacknum % 2 == 1))
                            {
                                if (aitimer == 10)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, 0), true, AcidBubble.BubbleType.Fire, this).leftground = true;
                                }
                                if (aitimer == 20)
                                {
                                    new AcidBubble(position + new Vector2(direction * 35, 17), new Vector2(direction * 3, -2), true, AcidBubble.BubbleType.Fire, this).leftground = true;
                                }
                            }
                        }
                        aitimer++;
                        // After 30 Spit frames the frog enters Fall, and doubling restores the
                        // horizontal speed halved at the apex. Without randomizedshooting it must
                        // also already be grounded.
                        if (aitimer > 30 && (randomizedshooting || onground))
                        {
                            aitimer = 0;
                            ai = FrogAI.Fall;
                            if (randomizedshooting)
                            {
                                animation = 3;
                                animframe = 0;
                            }
                            speed.X *= 2;

                            // Versions above 0 queue a melt unless HixantExists returns true.
                            if (version > 0 && !HixantExists())
                            {
                                melt = true;
                            }

                            if (melt)
                            {
                                // The landing is pre-simulated. The frog is dropped fully melted
                                // with MoveFrog to count framesuntilground, ground is sampled
                                // around the landing spot, and then position, speed and melt state
                                // are restored for the real fall.
                                if (randomizedshooting)
                                {
                                    Vector2 oldpos = position;
                                    Vector2 oldspeed = speed;

                                    onground = false;
                                    framesuntilground = 0;
                                    meltpercent = 1;

                                    while (!onground && framesuntilground < 300)
                                    {
                                        MoveFrog();
                                        framesuntilground++;
                                    }
                                    if (!onground)
                                    {
                                        framesuntilground = 0;
                                    }

                                    CalculateAllGroundHeights();

                                    position = oldpos;
                                    speed = oldspeed;
                                    onground = false;
                                    meltpercent = 0;
                                }
                            }
                        }
                    }
                }
                else if (ai == FrogAI.Fall)
                {
                    if (randomizedshooting && animation == 2)
                    {
                        animation = 3;
                        animframe = 0;
                    }

                    bool runalmightslam = false;

                    // With a queued melt and a known landing time, meltpercent rises over
                    // max(framesuntilground + 3, 30) frames so the melt completes about when the
                    // frog lands. A 60-frame fall gives a 63-frame melt, and a 10-frame fall gives
                    // 30.
                    if (groundheights != null)
                    {
                        if ((version > 0 && !onground) || meltpercent > 0)
                        {
                            if (framesuntilground > 0)
                            {
                                if (randomizedshooting && melt)
                                {
                                    int meltframes = framesuntilground + 3;
                                    if (meltframes < 30)
                                    {
                                        meltframes = 30;
                                    }

                                    if (meltpercent == 0)
                                    {
                                        Sound.Play("gloopdown", 1, version == 2 ? -.5f : 0, true, position);
                                    }
                                    meltpercent += 1f / meltframes;
                                    if (meltpercent > 1)
                                    {
                                        meltpercent = 1;
                                    }

                                    runalmightslam = true;
                                }
                            }
                        }
                    }
                    // Version 3 melts over a fixed 30 frames when the timed melt above did not
                    // run.
                    if (!runalmightslam && version == 3)
                    {
                        if (randomizedshooting)
                        {
                            int meltframes = 30;

                            if (meltpercent == 0)
                            {
                                Sound.Play("gloopdown", 1, version == 2 ? -.5f : 0, true, position);
                            }
                            meltpercent += 1f / meltframes;
                            if (meltpercent > 1)
                            {
                                meltpercent = 1;
                            }

                            runalmightslam = true;
                        }
                    }

                    // While HixantSucking returns true, the melt reverses at 1/60 per frame and
                    // the queued melt is cancelled.
                    if (HixantSucking())
                    {
                        meltpercent -= 1f / 60;
                        if (meltpercent < 0)
                        {
                            meltpercent = 0;
                        }
                        melt = false;
                    }
                    
                    // On landing, horizontal speed stops. The state returns to Wait only if the
                    // frog is fully melted or not melting, and version 3 also requires
                    // randomizedshooting and a full melt. Shock is the last fall speed over 3,
                    // clamped to 1, so falling at 1.5 gives 0.5 and at 3 or more gives full shock.
                    if (onground)
                    {
                        speed.X = 0;
                        if ((meltpercent == 1 || !runalmightslam) && (version != 3 || randomizedshooting) && (version != 3 || meltpercent == 1))
                        {
                            shockpercent = MathHelper.Clamp(lastyspeed / 3, 0, 1);
                            shocktimer = 0;

                            // A fully melted landing turns to face the player, or a random side in
                            // the database, using the same foot-swapping shift as the teleport. A
                            // solid landing plays a bubble sound scaled by shock.
                            if (meltpercent == 1 && version > 0)
                            {
                                int newdirection = 1;
                                if (player.position.X < position.X)
                                {
                                    newdirection = -1;
                                }
                                if (inDatabase)
                                {
                                    newdirection = rand.Next(0, 2) * 2 - 1;
                                }
                                if (direction != newdirection)
                                {
                                    int delta = -legxfront - legxback;
                                    position.X += delta * newdirection;
                                    direction = newdirection;
                                }
                            }
                            else
                            {
                                Sound.Play("bubble", .2f * shockpercent, .2f, true, position);
                            }
                            ai = FrogAI.Wait;
                        }
                    }
                    else
                    {
                        lastyspeed = speed.Y;
                    }
                }

                // legadd eases a twentieth of the way back to 0 each frame. legaddtimer counts
                // frames since the legs were last held.
                if (shouldextendlegs)
                {
                    legadd += (-legadd) / 20;
                    legaddtimer++;
                }
                else
                {
                    legaddtimer = 0;
                }

                // Delay builds shake by 0.1 per frame after frame 10, up to about 1. Elsewhere
                // shake decays, more slowly (1/60) while above 1. Only a player hit sets it that
                // high, to 2.
                if (ai == FrogAI.Delay)
                {
                    if (shakepercent < 1 && aitimer > 10)
                    {
                        shakepercent += .1f;
                    }
                }
                else
                {
                    if (shakepercent > 1)
                    {
                        shakepercent -= 1f / 60;
                    }
                    else
                    {
                        shakepercent -= 1f / 30;
                    }
                    if (shakepercent < 0)
                    {
                        shakepercent = 0;
                    }
                }

                // Leg lengths are measured before and after the wind-up change. The body then
                // moves by the larger difference so the feet stay on the ground.
                int startframetotallegfront = TotalLegLengthFront();
                int startframetotallegback = TotalLegLengthBack();

                // The servo loop is created at volume 0 when wind-up starts, ramps its level up
                // 0.1 per frame while winding, and fades 0.05 per frame otherwise. It is stopped
                // and released at 0. Every 10th frame a knock plays, with pitch rising from 0.5 to
                // 1 with wind-up.
                if (winduppercent < 1 && windupchangerate > 0)
                {
                    if (servo == null)
                    {
                        servo = Sound.Play("servoloop", 0, 0, false, Vector2.Zero, true);
                    }
                    servopitch += .1f;
                    if (servopitch > 1)
                    {
                        servopitch = 1;
                    }
                    if (frame % 10 == 0)
                    {
                        Sound.Play("doorknock", Sound.GetVolumeMultPlayerProximity(position, 200, 700) * .5f, winduppercent * .5f + .5f, true, position);
                    }
                }
                else
                {
                    servopitch -= .05f;
                    if (servopitch < 0)
                    {
                        servopitch = 0;
                    }
                    if (servopitch == 0 && servo != null)
                    {
                        servo.Stop();
                        servo = null;
                    }
                }

                if (servo != null)
                {
                    // Volume combines player proximity, the ramp level and the global sound
                    // volume. Pitch tops out at 0.5 when the ramp is full.
                    servo.Volume = Sound.GetVolumeMultPlayerProximity(position, 200, 700) * servopitch * 1 * Sound.soundvolume;
                    servo.Pitch = servopitch * .5f;
                    servo.Pan = Sound.GetPan(position);
                }

                winduppercent += windupchangerate;
                winduppercent = MathHelper.Clamp(winduppercent, 0, 1);

                int endframetotallegfront = TotalLegLengthFront();
                int endframetotallegback = TotalLegLengthBack();

                // For example, if the front leg shrank by 6 and the back leg by 4, max(-6, -4) is
                // -4 and position.Y increases by 4, following the less-shortened leg.
                position.Y -= Math.Max(endframetotallegfront - startframetotallegfront, endframetotallegback - startframetotallegback);

                MoveFrog();
                // Collision circle 0 follows the BodyOffset bob, 4 units below it, with radius 30.
                collisionoffset[0] = new Vector2(direction, BodyOffset() + 4);
                collisionradius[0] = 30;

                // A frog melted to 0.2 or more is invincible. Below that, invincibility clears
                // unless HixantSucking returns true.
                if (meltpercent < .2f)
                {
                    if (!HixantSucking())
                    {
                        invincible = false;
                    }
                    ignoreHoming = false;
                }
                else
                {
                    invincible = true;
                    ignoreHoming = false;
                }

                // The aura shrinks with melt as sin(clamp(1 - 2m) * pi/2) * 2. At m 0 it is 2, at
                // m 0.25 about 1.41, and at m 0.5 or more 0, which sets noaura.
                aurasize = (float)Math.Sin(MathHelper.Clamp(1 - meltpercent * 2, 0, 1) * MathHelper.PiOver2) * 2;
                if (aurasize <= .001f)
                {
                    noaura = true;
                }
                else
                {
                    noaura = false;
                }

                // The target point sinks up to 75 units with melt. At 0.2 or more it moves to
                // playheight * 10.
                targetoffset = collisionoffset[0] + new Vector2(0, 75 * meltpercent);
                if (meltpercent >= .2f)
                {
                    targetoffset.Y = playheight * 10;
                }

                bool hitplayer = false;

                // Melt contact checks five points spread across i * 20 * meltpercent, each pulled
                // toward its ground sample by clamp(2m). At m 0.5 the points sit at -20, -10, 0,
                // 10 and 20, fully on the ground. Points whose sample is NaN are skipped.
                if (meltpercent > 0 && materializedelay == 0)
                    //Hit with melting
                {
                    for (int i = -2; i <= 2; i++)
                    {
                        float xpos = i * 20 * meltpercent;
                        // GetGroundHeight takes an offset from position, not a world X.
                        float ypos = GetGroundHeight(xpos);
                        if (!float.IsNaN(ypos))
                        {
                            if (CollisionRadiusPlayer(position + new Vector2(xpos, (ypos - position.Y) * MathHelper.Clamp(meltpercent * 2, 0, 1)), 10, 10, this) == 2)
                            {
                                hitplayer = true;
                            }
                        }
                    }
                }
                // Solid contact uses a radius of 35 at the bobbing body, and only when not melted
                // at all.
                if (meltpercent == 0 && CollisionRadiusPlayer(position + new Vector2(direction, BodyOffset() + 4), 35, 10, this) == 2)
                    //Hit normally
                {
                    hitplayer = true;
                }

                // On player contact, the frog itself explodes and is damaged. Grounded states drop
                // back to Wait, which lets the wind-up relax again.
                if (hitplayer)
                {
                    Vector2 hitpos = position;
                    float groundhere = GetGroundHeight(hitpos.X - position.X);
                    if (!float.IsNaN(groundhere))
                    {
                        hitpos.Y += (groundhere - hitpos.Y) * MathHelper.Clamp(meltpercent * 2, 0, 1);
                    }

                    if (ai == FrogAI.Wait || ai == FrogAI.Charge || ai == FrogAI.Delay)
                    {
                        ai = FrogAI.Wait;
                    }

                    FreezeForFrames(5);
                    // The explosion bubble is placed 30 units from the hit spot toward the player,
                    // with its type chosen by version. It is updated once at once so the explosion
                    // happens this frame.
                    AcidBubble.BubbleType bubbletype = AcidBubble.BubbleType.Normal;
                    if (version == 1)
                    {
                        bubbletype = AcidBubble.BubbleType.Acid;
                    }
                    if (version >= 2)
                    {
                        bubbletype = AcidBubble.BubbleType.Fire;
                    }
                    AcidBubble bubble = new AcidBubble(hitpos + AngleToVector(AngleTo(hitpos, player.positioncenter())) * 30, Vector2.Zero, false, bubbletype, this);
                    bubble.explode = true;
                    bubble.Update();

                    shakepercent = 2;

                    // Unless shadowmetal is set, the frog takes 25 damage. If that is lethal, it
                    // is first moved down to the hit spot's height so it dies where the puddle
                    // touched.
                    if (!shadowmetal)
                    {
                        int dmg = 25;
                        if (hitpoints - dmg <= 0)
                        {
                            position.Y = hitpos.Y;
                        }
                        Damage(bubble.position, 25, Main.NewShotID(), lasthittype, true, 1, true, 1, Vector2.Zero, 0);
                    }

                    Sound.Play("explode2", .6f, 1, true, position);
                }

                UpdateBase();
            }

            /// <summary>
            /// Reallocates the samples, one per groundheightresolution step from groundheightleft.
            /// For example, left -100, right 100 and resolution 10 give 20 samples at offsets -100
            /// through 90.
            /// </summary>
            public void CalculateAllGroundHeights()
            {
                int amount = (groundheightright - groundheightleft) / groundheightresolution;
                groundheights = new float[amount];
                for (int i = 0; i < amount; i++)
                {
                    CalculateGroundHeight(i);
                }
            }

            /// <summary>
            /// The index wraps so the ever-growing counter from Update stays in range. Sampling
            /// starts 75 below position and first tries platform heights at five vertical offsets
            /// from -22 to 22.
            /// </summary>
            public void CalculateGroundHeight(int i)
            {
                int amount = (groundheightright - groundheightleft) / groundheightresolution;
                i %= amount;
                float xpos = position.X + groundheightleft + i * groundheightresolution;
                float ypos = position.Y + 75;
                Vector2 groundpos = new Vector2(xpos, ypos);
                int j;
                for (j = -22; j <= 22; j += 11)
                {
                    float groundheight = GetNearestPlatformHeight(new Vector2(groundpos.X, groundpos.Y + j), 2, 12);
                    if (!float.IsNaN(groundheight))
                    {
                        groundheights[i] = groundheight;
                        return;
                    }
                }
                // Otherwise the scan steps down 2 units at a time into terrain, then up out of it.
                // Either search taking 14 steps gives NaN, so solid ground is found only from the
                // start point to 26 units below it.
                j = 0;
                while (!TerrainCheckCamera(groundpos) && j < 14)
                {
                    groundpos.Y += 2;
                    j++;
                }
                if (j == 14)
                {
                    groundheights[i] = float.NaN;
                    return;
                }
                j = 0;
                while (TerrainCheckCamera(groundpos) && j < 14)
                {
                    groundpos.Y -= 2;
                    j++;
                }
                if (j == 14)
                {
                    groundheights[i] = float.NaN;
                    return;
                }
                groundheights[i] = groundpos.Y;
            }

            /// <summary>
            /// Maps an offset from position to a sample index, truncating and clamping to the array
            /// ends. For example, left -100 and resolution 10 with offset -3 give index 9. The
            /// result can be NaN.
            /// </summary>
            public float GetGroundHeight(float xpos)
            {
                int index = (int)((xpos - groundheightleft) / groundheightresolution);
                if (index < 0)
                {
                    index = 0;
                }
                if (index >= groundheights.Length)
                {
                    index = groundheights.Length - 1;
                }
                return groundheights[index];
            }

            /// <summary>
            /// The bob has an amplitude of 10 * shockpercent and a period of about 21 frames
            /// (2pi/0.3), rounded to whole units.
            /// </summary>
            public float BodyOffset()
            {
                return (float)Math.Round(Math.Sin(shocktimer * .3f) * 10 * shockpercent);
            }

            /// <summary>
            /// Full length lerps from min to max by leglengthfront. Wind-up subtracts scrunchamount
            /// * winduppercent, where scrunchamount is measured from the shorter leg down to
            /// scrunchedlength and capped at 24. For example, min 20, max 60, front 1, back 0.5 and
            /// scrunched 30 give 60 - 10 = 50 at full wind-up.
            /// </summary>
            public int TotalLegLengthFront()
            {
                float startlegmax = MathHelper.Lerp(minleglength, maxleglength, Math.Min(leglengthfront, leglengthback));
                float scrunchamount = startlegmax - scrunchedlength;
                if (scrunchamount > 24)
                {
                    scrunchamount = 24;
                }
                float legmax = MathHelper.Lerp(minleglength, maxleglength, leglengthfront);
                return (int)(legmax - scrunchamount * winduppercent);
            }

            /// <summary>
            /// Uses the same scrunch amount as the front leg, so both legs shorten equally during
            /// wind-up.
            /// </summary>
            public int TotalLegLengthBack()
            {
                float startlegmax = MathHelper.Lerp(minleglength, maxleglength, Math.Min(leglengthfront, leglengthback));
                float scrunchamount = startlegmax - scrunchedlength;
                if (scrunchamount > 24)
                {
                    scrunchamount = 24;
                }
                float legmax = MathHelper.Lerp(minleglength, maxleglength, leglengthback);
                return (int)(legmax - scrunchamount * winduppercent);
            }

            /// <summary>
            /// Leg rectangles are built from offsets, legxfront * direction and 27 down, and the
            /// body spans horizontally between the two leg centers whichever way the frog faces.
            /// </summary>
            public void MoveFrog()
            {
                position += speed;

                Rectangle frontleg = new Rectangle(legxfront * direction - 5, 27, 10, TotalLegLengthFront());

                Rectangle backleg = new Rectangle(legxback * direction - 5, 27, 10, TotalLegLengthBack());

                Rectangle body;

                if (direction > 0)
                {
                    body = new Rectangle(frontleg.Center.X, hitbox.Top, backleg.Center.X - frontleg.Center.X, hitbox.Height);
                }
                else
                {
                    body = new Rectangle(backleg.Center.X, hitbox.Top, frontleg.Center.X - backleg.Center.X, hitbox.Height);
                }

                backleghit = false;
                frontleghit = false;
                onground = false;

                // The face strip is used only for a moving frog. It sits body.Width + 3 ahead in
                // the facing direction, and currentcollision 3 makes HitSide set facehittime.
                if (movespeed > 0)
                {
                    currentcollision = 3;
                    Rectangle face = new Rectangle(body.Center.X - 5, body.Top, 10, body.Height);
                    face.X += (body.Width + 3) * direction;
                    StandardCollision(face, 2);
                }

                // currentcollision tags each pass: 0 is the body, 1 the front leg, -1 the back
                // leg. HitBottom turns these tags into the leg hit flags cleared above.
                currentcollision = 0;
                StandardCollision(body, 2);
                currentcollision = 1;
                StandardCollision(frontleg, 2, true, true);
                currentcollision = -1;
                StandardCollision(backleg, 2, true, true);

                // The frog counts as grounded if both legs touch, a zero-length leg touches, or
                // onground was set during these collisions. The 2-unit foot strips are then
                // collided as 2, which passes to the base HitBottom, and speed.Y of 1 keeps the
                // frog pressed down.
                if (((frontleghit && backleghit) || (frontleghit && leglengthfront == 0) || (backleghit && leglengthback == 0) || onground))
                {
                    currentcollision = 2;
                    frontleg = RectBottom(frontleg, 2);
                    backleg = RectBottom(backleg, 2);
                    StandardCollision(frontleg, 2);
                    StandardCollision(backleg, 2);

                    onground = true;
                    speed.Y = 1;
                }
                else
                {
                    // Otherwise a touching leg retracts by fall speed over the leg range, and a
                    // free leg extends 0.05 per frame. For example, falling at 4 with a range of
                    // 40 retracts the touching leg by 0.1.
                    float falldist = 0;
                    if (speed.Y > 0)
                    {
                        falldist = speed.Y / (maxleglength - minleglength);
                    }

                    if (frontleghit)
                    {
                        leglengthfront -= falldist;
                    }
                    else
                    {
                        leglengthfront += .05f;
                    }
                    if (backleghit)
                    {
                        leglengthback -= falldist;
                    }
                    else
                    {
                        leglengthback += .05f;
                    }

                    leglengthfront = MathHelper.Clamp(leglengthfront, 0, 1);
                    leglengthback = MathHelper.Clamp(leglengthback, 0, 1);
                }

                // A melted frog falls at eight times gravity. A frog in Spit that is descending
                // gets a third of gravity, so it hangs at the apex. Otherwise normal gravity
                // applies, capped at 15.
                if (!onground)
                {
                    if (meltpercent > 0)
                    {
                        speed.Y += gravity * 8;
                    }
                    else
                    {
                        if (ai == FrogAI.Spit && speed.Y >= 0)
                        {
                            speed.Y += gravity / 3;
                        }
                        else
                        {
                            speed.Y += gravity;
                        }
                        if (speed.Y > 15)
                        {
                            speed.Y = 15;
                        }
                    }
                }

                if (onground)
                {
                    offgroundtime = 0;
                }
                else
                {
                    offgroundtime++;
                }
            }

            /// <summary>
            /// Only the body and foot strips reach the base HitBottom. Leg column hits just flag
            /// legs, so the legs compress instead of stopping the fall.
            /// </summary>
            public override void HitBottom()
            {
                if (currentcollision == 0 || currentcollision == 2)
                {
                    base.HitBottom();
                }

                if (currentcollision == 0)
                {
                    frontleghit = true;
                    backleghit = true;
                }
                if (currentcollision == 1)
                {
                    frontleghit = true;
                }
                if (currentcollision == -1)
                {
                    backleghit = true;
                }
            }

            /// <summary>
            /// Only the body reacts to ceilings, and it loses any upward speed.
            /// </summary>
            public override void HitTop()
            {
                if (currentcollision == 0)
                {
                    base.HitTop();
                    if (speed.Y < 0)
                    {
                        speed.Y = 0;
                    }
                }
            }

            /// <summary>
            /// Side hits from the body and face strip go to the base handling, while leg sides are
            /// ignored.
            /// </summary>
            public override void HitSide(int side)
            {
                if (currentcollision == 0 || currentcollision == 3)
                {
                    base.HitSide(side);
                }
                if (currentcollision == 3)
                {
                    facehittime = 4;
                }
            }

            public override void Delete()
            {
                // Stops the looping servo sound so it does not keep playing after the enemy is
                // removed.
                if (servo != null)
                {
                    servo.Stop();
                }
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (groundheights == null)
                {
                    return;
                }

                DrawEntireFrog(spriteBatch, texture, shottexture, position, 1, GetDefaultColor(), true);
            }
        }
    }
}
