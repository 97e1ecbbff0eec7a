/*
 * Runs a time-themed enemy in the three forms set by enemytype. Shadow clones take a short path
 * through UpdateShadow, fire one gear volley, fade and delete themselves. The other two forms
 * cycle through three phases: moving while stoptimer is negative, stopping to charge, and
 * teleporting, when they are invisible and invincible and drift along teleportmove. While moving,
 * the gear kind fires gear volleys that depend on version, and SlowDownShots freezes nearby shots
 * on most frames. UpdateAnim advances the layered sprite frames that DrawYinimro puts together,
 * and Draw adds afterimages during spins and teleports.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Yinimro : Enemy
        {
            /// <summary>
            /// The enemytype values: 0 the gear Yinimro, 1 the Paradox one (Planara), 2 the shadow
            /// clone.
            /// </summary>
            enum EnemyType { Yinimro, Planara, YinimroShadow }

            /// <summary>
            /// Runs once per frame. The stop/teleport logic comes first, then either movement and
            /// shooting or the teleport drift, then animation, the tick sound, the base update and
            /// collision.
            /// </summary>
            public override void Update()
            {
                // Shadow clones skip movement, shooting and teleporting entirely. Only version-3
                // shadows also freeze nearby shots.
                if (enemytype == (int)EnemyType.YinimroShadow)
                {
                    UpdateShadow();
                    if (version == 3)
                        SlowDownShots();
                    return;
                }

                // The cancelledteleport flag makes this zeroing of teleporttimer happen a single
                // time after isDayelo becomes true.
                if (!cancelledteleport && isDayelo)
                {
                    teleporttimer = 0;
                    cancelledteleport = true;
                }

                // The stop/teleport cycle below only starts once this countdown reaches zero or
                // less.
                framesuntilteleport--;

                // There is a 1-in-1000 chance per frame to start layer 1 at 0.1 frames per tick,
                // but only while that layer rests at frame 0. If the layer is non-looping,
                // UpdateAnim stops it again after one pass.
                if (enemytype == (int)EnemyType.Planara && rand.Next(0, 1000) == 0
                    && animframe[1] == 0)
                    animspeed[1] = 0.1f;

                bool teleportedoffscreen = false;
                // Leaving the vertical play area forces a teleport back, unless the enemy is
                // spinning, being pulled (HixantSucking), already teleporting or allowed to loop
                // vertically. The flag stops a second teleport from the charge logic in the same
                // frame.
                if (position.Y > playheight || position.Y < 0)
                {
                    if (spinnyanim == 0 && !HixantSucking() && !teleporting && !loopvertically)
                    {
                        Teleport(false, false);
                        teleportedoffscreen = true;
                    }
                }

                if (!teleportedoffscreen && framesuntilteleport <= 0 && spinnyanim == 0)
                {
                    // This restarts layer 3 whenever stoptimer sits at 119, 79 or 39. That is
                    // three times in a 120-frame stop and once in a 40-frame stop. Negative values
                    // never match, because C# % keeps the sign, so -1 % 40 is -1.
                    if (stoptimer % 40 == 39)
                    {
                        animspeed[3] = 0.25f;
                        animframe[3] = 0;
                    }

                    // A negative stoptimer means the enemy is moving. With no dashes left, a new
                    // stop begins. A version-3 Planara without its aura takes the aura branch
                    // instead.
                    if (stoptimer <= -1 && numdashes <= 0)
                    {
                        // The aura branch runs only while noaura is true and clears it, so it
                        // happens once per enemy.
                        if (enemytype == (int)EnemyType.Planara && version == 3 && noaura)
                        {
                            noaura = false;
                            InvertExplosion(0.6f, 30);
                            RandomDirection();
                            // Both timers get a 180-frame grace period. Clearing launchedgears
                            // makes DrawYinimro show the orbiting gears again.
                            framesuntilteleport = 180;
                            framesuntilshot = 180;
                            launchedgears = false;

                            if (Randomized && !IsControlled())
                            {
                                PandemoniumShot(0, 9, position, AngleTo(position, GetNearestPlayer(position)), true);
                            }
                            else
                            {
                                // Three homing gears are launched from the same offsets that
                                // DrawYinimro uses to draw the orbiting gears.
                                for (int i = 0; i < 3; i++)
                                    new YinimroHomingGear((float)rand.NextDouble() * 2, position, new Vector2(gearposx[i], gearposy[i]), gearsize[i], this);

                                for (int i = 0; i < 3; i++)
                                {
                                    // Each iteration plays a left and a right gear sound. Every
                                    // later pair starts 7 frames later and is 0.03 quieter.
                                    Sound.PlayDelayed("gear", 0.7f - (float)i * 0.03f, 0.5f, true, position, false, true, i * 7);
                                    Sound.PlayDelayed("gear", 0.7f - (float)i * 0.03f, -0.5f, true, position, false, true, i * 7);
                                }
                            }

                            new Particle(position, Vector2.Zero, (int)ParticleType.Smoke, 0, 10, new Color(0, 0, 200), Color.Black, 5, 90, 7);
                            new Particle(position, Vector2.Zero, (int)ParticleType.Smoke, 0, 10, new Color(0, 0, 200), Color.Black, 5, 180, 7);
                        }
                        else
                        {
                            // The stop starts at full accel. accel then drops by 1/40 per frame
                            // while stoptimer is not negative, so it reaches 0 after 40 frames.
                            accel = 1;
                            if (version == 3 && enemytype == (int)EnemyType.Yinimro)
                                stoptimer = 40;
                            else
                                stoptimer = 120;
                        }
                    }
                    else
                    {
                        // t ramps from 0 to 1 as stoptimer falls from 60 to 0, and it clamps to 0
                        // above 60. For example, stoptimer 30 gives t = 0.5 and
                        // globalanimationspeed 2.5, up to 4 at the end.
                        float t = MathHelper.Clamp(1 - (float)stoptimer / 60, 0, 1);
                        globalanimationspeed = t * 3 + 1;

                        if (enemytype == (int)EnemyType.Yinimro)
                        {
                            // Gear layers 1 and 2 spin up with t. At t = 1, layer 1 runs at 10/360
                            // + 10/30, about 0.361, and layer 2 at about 0.833.
                            animspeed[1] = 10f / 360 + t * (10f / 30);
                            animspeed[2] = 10f / 30 + t * 0.5f;
                        }

                        // A controlled enemy counts down twice per frame, which halves its charge
                        // time.
                        stoptimer--;
                        if (IsControlled())
                            stoptimer--;

                        // A teleport happens when the charge ends, unless the enemy is being
                        // pulled or is already teleporting. A controlled enemy teleports
                        // immediately when ControlledJump reports a pull.
                        if ((stoptimer <= -1 && !HixantSucking() && !teleporting) || ControlledJump() == input.pull)
                        {
                            // Dash counts are set as follows. A version-3 Planara refills to 10
                            // once empty. A version-2 Planara gets 2 only when the count is
                            // exactly 0. Every other case gets 1. numdashes decides whether the
                            // stop branch above can start again.
                            if (enemytype == (int)EnemyType.Planara && version == 3)
                            {
                                if (numdashes <= 0)
                                    numdashes = 10;
                            }
                            else if (enemytype == (int)EnemyType.Planara && version == 2 && numdashes == 0)
                                numdashes = 2;
                            else
                                numdashes = 1;

                            Teleport(true, false);
                        }
                    }
                }

                if (!teleporting)
                {
                    // A controlled enemy whose player lacks control gets accel 0, which makes its
                    // speed zero this frame.
                    if (IsControlled() && !player.control)
                        accel = 0;

                    // For example, speedraw (1,0) with accel 0.5 gives speed (0.35,0), and version
                    // 3 doubles that to (0.7,0). accel is clamped only here, so it may drift
                    // outside 0..1.
                    speed = speedraw * (float)0.7 * MathHelper.Clamp(accel, 0, 1);
                    if (version == 3)
                        speed *= 2;
                    // The enemy is visible and hittable on every frame it is not teleporting.
                    invisible = false;
                    invincible = false;

                    // While moving, accel rises by 1/60 per frame, so it goes from 0 to 1 in 60
                    // frames. While stopped, it falls by 1/40.
                    if (stoptimer <= -1)
                    {
                        accel += 1f / 60;
                    }
                    else
                    {
                        accel -= 1f / 40;
                    }

                    if (IsControlled())
                    {
                        // Keeping the teleport countdown at 0 makes the charge/teleport cycle
                        // available to the controlling player at all times.
                        framesuntilteleport = 0;

                        // Holding framesuntilshot at 2 means the countdown below alone reaches
                        // only 1. A fire push subtracts one more and reaches 0, so a controlled
                        // enemy shoots only on frames with a push and no spin.
                        framesuntilshot = 2;

                        // When ControlledJump returns 0, stoptimer is forced to -1, which keeps
                        // the enemy in its moving phase.
                        if (ControlledJump() == 0)
                            stoptimer = -1;

                        // This is the per-frame steering step added to speedraw for each held
                        // direction.
                        float ABC = 0.1f;

                        if (ControlledLeft() == input.hold)
                        {
                            speedraw.X -= ABC;
                            player.direction = -1;
                        }
                        if (ControlledRight() == input.hold)
                        {
                            speedraw.X += ABC;
                            player.direction = 1;
                        }
                        if (ControlledUp() == input.hold)
                            speedraw.Y -= ABC;
                        if (ControlledDown() == input.hold)
                            speedraw.Y += ABC;

                        // Normalizing a zero vector gives NaN components, so that case is replaced
                        // by zero. The Lerp then pulls speedraw 10% toward unit length each frame;
                        // for example, (2,0) becomes (1.9,0).
                        Vector2 thing = speedraw;
                        thing.Normalize();
                        if (float.IsNaN(thing.X))
                            thing = new Vector2(0, 0);

                        speedraw = Vector2.Lerp(speedraw, thing, 0.1f);
                    }

                    // Shot freezing runs on every frame the enemy is not teleporting, whether it
                    // is moving or stopped.
                    SlowDownShots();

                    if (stoptimer <= -1)
                    {
                        // The shot countdown only advances while moving. A push of any fire
                        // control counts an extra frame when no spin is active.
                        framesuntilshot--;
                        if (ControlledShotAny() == input.push && spinnyanim == 0)
                            framesuntilshot--;

                        // Only the gear kind fires here. Planara launches gears through the aura
                        // branch instead.
                        if (framesuntilshot <= 0 && enemytype == (int)EnemyType.Yinimro)
                        {
                            // No volley is fired without a living player or while a Hixant exists.
                            // The next-shot timer below is still reset in that case.
                            if (player.alive && !HixantExists())
                            {
                                Vector2 appr = GetNearestPlayer(position);
                                // A controlled enemy aims at a point 1000 speedraw lengths along
                                // its current heading instead of at the nearest player.
                                if (IsControlled())
                                    appr = position + speedraw * 1000;

                                // Randomized mode replaces the volley with PandemoniumShot. Its
                                // level is 7 for version 3, otherwise version + 2, so versions 0,
                                // 1 and 2 give 2, 3 and 4.
                                if (Randomized && !IsControlled())
                                    PandemoniumShot(0, (version == 3 ? 7 : version + 2), position, AngleTo(position, appr), true);
                                else if (version == 3)
                                {
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 10, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, brickheight, 7);
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 0, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, brickheight, 7);
                                    InvertExplosion(0.5f, 30);

                                    // The loops skip mul = 1 when i = 0, which yields five gears
                                    // at offsets of 0, ±2π/5 and ±4π/5 from the aim angle. That is
                                    // an even five-way ring, 72° apart.
                                    int helix = 0;
                                    for (int i = 2; i >= 0; i--)
                                    {
                                        for (int mul = -1; mul <= 1; mul += 2)
                                        {
                                            if (mul == -1 || i != 0)
                                            {
                                                Vector2 vel = AngleToVector(AngleTo(position, appr) + ((float)i * (float)mul * 2 * PI / 5));
                                                YinimroGear g = new YinimroGear(0, position, vel, 2.5f, this);

                                                if (i == 3 && mul == -1)
                                                    helix = g.shotid;

                                                if (IsControlled())
                                                    g.isPlayerControlled = true;
                                                g.shotid = helix;
                                            }
                                        }
                                    }

                                    Sound.Play("explode2", 0.7f, -1, true, position, false, true);
                                    Sound.Play("gear", 0.7f, -1, true, position, false, true);

                                    // Five left/right sound pairs follow, each 10 frames after the
                                    // last and 0.04 quieter.
                                    for (int i = 0; i < 5; i++)
                                    {
                                        Sound.PlayDelayed("gear", 0.7f - (float)i * 0.04f, 0, true, position, false, true, i * 10);
                                        Sound.PlayDelayed("gear", 0.7f - (float)i * 0.04f, 1, true, position, false, true, i * 10);
                                    }
                                }
                                else if (version == 2)
                                {
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 0, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, 30, 7);
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 10, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, 30, 7);

                                    // Version 2 fires a single gear from 60 px above the centre,
                                    // moving at half speed toward the target.
                                    Vector2 boss = position + new Vector2(0, -60);
                                    YinimroGear g = new YinimroGear(0, boss, AngleToVector(AngleTo(boss, appr)) / 2, 2.5f, this);

                                    if (IsControlled())
                                        g.isPlayerControlled = true;

                                    Sound.Play("gear", 0.7f, 1, true, position, false, true);
                                    Sound.Play("gear", 0.7f, 0, true, position, false, true);
                                    Sound.Play("gear", 0.7f, -1, true, position, false, true);
                                }
                                else if (version == 1)
                                {
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 0, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, 30, 7);
                                    // Version 1 fires three gears in the same direction at full,
                                    // 2/3 and 1/3 speed, so they spread into a line as they
                                    // travel.
                                    new YinimroGear(0, position, AngleToVector(AngleTo(position, appr)) * 3 / 3, 1.5f, this);
                                    new YinimroGear(0, position, AngleToVector(AngleTo(position, appr)) * 2 / 3, 1.5f, this);
                                    new YinimroGear(0, position, AngleToVector(AngleTo(position, appr)) * 1 / 3, 1.5f, this);

                                    for (int i = 0; i < 3; i++)
                                        Sound.PlayDelayed("gear", 0.7f - (float)i * 0.1f, 0, true, position, false, true, i * 10);
                                }
                                else
                                {
                                    // Version 0 fires one size-1 gear straight at the target.
                                    new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 0, 10, GetDistortionColor(-PI / 2, 1), Color.Black, 0, 30, 7);
                                    YinimroGear gear = new YinimroGear(0, position, AngleToVector(AngleTo(position, appr)), 1, this);
                                    if (IsControlled())
                                        gear.isPlayerControlled = true;

                                    Sound.Play("gear", 0.7f, 0, true, position, false, true);
                                }
                                // Starting the spin halts acceleration and makes Draw show
                                // afterimages.
                                spinnyanim = 1;
                            }

                            // The next shot comes in 180–299 frames. Version 3 uses 400–499 scaled
                            // by (1 - deltalevel * 0.5); for example, 450 with deltalevel 0.4
                            // gives 360.
                            framesuntilshot = rand.Next(180, 300);
                            if (version == 3)
                                framesuntilshot = (int)(rand.Next(400, 500) * (1 - deltalevel * 0.5f));
                        }
                    }

                    // spinnyangle advances every non-teleport frame, but only Draw reads it.
                    spinnyangle += 0.6f;
                    if (spinnyanim > 0)
                    {
                        // During a spin the enemy cannot accelerate and cannot teleport for at
                        // least 5 frames. spinnyanim falls by 0.025 per frame, so a spin from 1
                        // lasts 40 frames.
                        accel = 0;
                        if (framesuntilteleport < 5)
                            framesuntilteleport = 5;

                        spinnyanim -= 0.025f;
                        if (spinnyanim < 0)
                            spinnyanim = 0;
                    }
                }
                else
                {
                    // While teleporting, the enemy is motionless, invisible and invincible. It
                    // moves only by the drift below.
                    speed = Vector2.Zero;
                    invisible = true;
                    invincible = true;

                    float da = 1;

                    // A version-3 Planara teleports four times faster, with a step of 0.2 instead
                    // of 0.05.
                    if (enemytype == (int)EnemyType.Planara && version == 3)
                        da = 0.2f;
                    else
                        da = 0.05f;

                    // Position moves by teleportmove * da whenever teleporttimer drops by da. The
                    // total drift therefore equals teleportmove times the starting teleporttimer;
                    // for example, from 1 at 0.05 per frame it takes 20 frames.
                    teleporttimer -= da;
                    position += teleportmove * da;
                    if (teleporttimer <= 0)
                    {
                        // Ending a teleport undoes the charge-phase speed-ups to the animation.
                        teleporting = false;
                        globalanimationspeed = 1;
                        ResetAnimationSpeed();
                    }
                }

                UpdateAnim();

                // The tick sound alternates between pitch 1.7 and 1. The gear kind always waits
                // exactly 20 frames, since Random.Next's upper bound is exclusive; the others wait
                // 10–20.
                ticktimer--;
                if (ticktimer <= 0)
                {
                    Sound.Play("tick", 1, tickpitch ? 1.7f : 1, true, position);
                    if (enemytype == (int)EnemyType.Yinimro)
                        ticktimer = rand.Next(20, 21);
                    else
                        ticktimer = rand.Next(10, 21);
                    tickpitch = !tickpitch;
                }

                base.Update();

                // The collision check with players is skipped while teleporting, for shadows and
                // when controlled.
                if (!teleporting && enemytype != (int)EnemyType.YinimroShadow && !IsControlled())
                    CollisionRadiusPlayer(position, 20, 5, this);

                // processoffscreen is true exactly while the enemy is teleporting.
                if (teleporting)
                    processoffscreen = true;
                else
                    processoffscreen = false;

                // Panning uses position blended toward oldposition by teleporttimer. With
                // teleporttimer at 0, it is simply position.
                sound.Pan = Sound.GetPan(Vector2.Lerp(position, oldposition, teleporttimer));
            }

            /// <summary>
            /// Sets noupdate on every non-immune player and enemy shot within 130 px, spawning a
            /// pow particle tinted by kind and version. This method only ever sets the flag.
            /// </summary>
            void SlowDownShots()
            {
                // Records whether any shot was frozen during this call.
                bool bab = false;
                Color col;

                // The gear kind gets bluish random tints. Planara gets red, orange or yellow tints
                // depending on version.
                if (enemytype == (int)EnemyType.Yinimro)
                {
                    if (version == 2)
                        col = new Color((byte)rand.Next(200, 256), (byte)rand.Next(200, 256), (byte)rand.Next(200, 256));
                    else if (version == 1)
                        col = new Color((byte)rand.Next(64, 256), (byte)rand.Next(64, 256), 255);
                    else
                        col = new Color((byte)rand.Next(64, 256), 64, 255);
                }
                else if (version == 2)
                    col = new Color(255, (byte)rand.Next(64, 256), (byte)rand.Next(64, 256));
                else if (version == 1)
                    col = new Color(255, (byte)rand.Next(128, 256), 64);
                else
                    col = new Color(255, 255, (byte)rand.Next(64, 256));

                // Freezing runs on 2 of every 3 frames. Version 2 adds frames where totalframes %
                // 6 is 3, so it skips only multiples of 6.
                if ((totalframes % 3 != 0) || (version == 2 && totalframes % 6 >= 3))
                {
                    // Player shots are compared after adding camera to positionabsolute. Shots are
                    // skipped while their own framesuntilshot is still -3 or higher.
                    foreach (PlayerShot ge in playershots)
                    {
                        if (ge.noupdate == false && DistanceSq(ge.positionabsolute + new Vector2(camera, 0), position) < 130 * 130 && !ge.timeslowimmune && ge.framesuntilshot < -3)
                        {
                            ge.noupdate = true;
                            new Particle(ge.positionabsolute + new Vector2(camera, 0), Vector2.Zero, (int)ParticleType.Pow, 4, 0, Color.Black, col, 4, 8);
                            bab = true;
                        }
                    }

                    foreach (EnemyShot ge in enemyshots)
                    {
                        if (ge.noupdate == false && DistanceSq(ge.position, position) < 130 * 130 && !ge.timeslowimmune)
                        {
                            ge.noupdate = true;
                            new Particle(ge.position, Vector2.Zero, (int)ParticleType.Pow, 4, 0, Color.Black, col, 4, 8);
                            bab = true;
                        }
                    }
                }

                // If anything was frozen, two larger pow particles mark the enemy itself.
                if (bab)
                {
                    for (int i = 0; i < 2; i++)
                        new Particle(position, Vector2.Zero, (int)ParticleType.Pow, 8, 0, Color.Black, col, 4, 8, 3);
                }
            }

            /// <summary>
            /// Per-frame logic for a shadow clone. It launches its gears once after frame 100,
            /// starts fading after frame 200, and flickers its grey shade.
            /// </summary>
            public void UpdateShadow()
            {
                // The launch is limited to versions below 3 and guarded by launchedgears, so it
                // happens once.
                if (frame > 100 && !launchedgears && version < 3)
                {
                    launchedgears = true;

                    if (Randomized && !IsControlled())
                    {
                        PandemoniumShot(0, version, position, AngleTo(position, GetNearestPlayer(position)), true);
                    }
                    else
                    {
                        for (int i = 0; i < 3; i++)
                            new YinimroHomingGear(1, position, new Vector2(gearposx[i], gearposy[i]), gearsize[i], this);

                        new Particle(position, Vector2.Zero, (int)ParticleType.Distortion, 0, 10, GetDistortionColor(PI / 2, 1), Color.Black, 0, 30, 7);
                        for (int i = 0; i < 3; i++)
                        {
                            Sound.PlayDelayed("gear", 0.7f - (float)i * 0.03f, 0.5f, true, position, false, true, i * 7);
                        }
                    }
                }

                // Alpha drops by 1/60 per frame, so a clone starting at 1 is deleted 60 frames
                // after fading begins.
                if (frame > 200)
                {
                    shadowalpha -= 1f / 60;
                    if (shadowalpha <= 0)
                        delete = true;
                }

                // The grey shade is picked anew every third frame to make the clone flicker.
                if (frame % 3 == 0)
                    shadowcolor = (float)rand.NextDouble();

                UpdateAnim();

                base.Update();
            }

            /// <summary>
            /// Advances each layer by animspeed times globalanimationspeed and wraps it at
            /// animframemax. The gear kind has 5 layers, the others 3. Non-looping layers stop and
            /// reset to frame 0 after a pass. For example, 9.8 + 0.333 with a max of 10 becomes
            /// 0.133 when looping, or 0 and stopped when not.
            /// </summary>
            public void UpdateAnim()
            {
                for (int i = 0; i < (enemytype == (int)EnemyType.Yinimro ? 5 : 3); i++)
                {
                    animframe[i] += animspeed[i] * globalanimationspeed;
                    while (animframe[i] >= animframemax[i])
                    {
                        animframe[i] -= animframemax[i];
                        // Neither check applies to shadow clones, so their layers always loop.
                        if (enemytype == (int)EnemyType.Yinimro && !loopanim[i] || enemytype == (int)EnemyType.Planara && !loopanimp[i])
                        {
                            animspeed[i] = 0;
                            animframe[i] = 0;
                        }
                    }
                }
            }

            /// <summary>
            /// Shadow clones below version 3 are drawn by DrawSpecial, not here. Other enemies are
            /// drawn with spin or teleport afterimages, plus aim markers when controlled.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (enemytype != (int)EnemyType.YinimroShadow || version == 3)
                {
                    Vector2 drawpos;
                    // A teleporttimer of 0 or less counts as not teleporting for drawing purposes.
                    if (teleporttimer <= 0)
                    {
                        drawpos = position;

                        if (spinnyanim > 0)
                        {
                            drawpos = position;
                            // The spin radius is (1 - cos(spinnyanim * 2π)) * 20. It is 0 at the
                            // start and end of a spin and 40 px at spinnyanim 0.5. The three
                            // copies trail at angles 1.2 and 0.6 behind the last.
                            drawpos += AngleToVector(spinnyangle - 1.2f) * (-(float)Math.Cos((double)(spinnyanim * MathHelper.ToRadians(360))) + 1) * 20;
                            DrawYinimro(drawpos, spriteBatch, texture, shottexture, false);

                            drawpos = position;
                            drawpos += AngleToVector(spinnyangle - 0.6f) * (-(float)Math.Cos((double)(spinnyanim * MathHelper.ToRadians(360))) + 1) * 20;
                            DrawYinimro(drawpos, spriteBatch, texture, shottexture, false);

                            drawpos = position;
                            drawpos += AngleToVector(spinnyangle) * (-(float)Math.Cos((double)(spinnyanim * MathHelper.ToRadians(360))) + 1) * 20;
                        }

                        DrawYinimro(drawpos, spriteBatch, texture, shottexture, false);
                    }
                    else
                    {
                        // The offset is 30 * min(sin(teleporttimer * π) * 3, 1). For example,
                        // teleporttimer 0.5 gives sin 1, clamped to 1, for a 30 px split; 0.05
                        // gives about 14 px.
                        float mytemporary = Math.Min((float)Math.Sin((double)(teleporttimer * PI)) * 3, 1);

                        Vector2 tp = teleportmove;
                        tp.Normalize();

                        drawpos = position + tp * 30 * mytemporary;
                        DrawYinimro(drawpos, spriteBatch, texture, shottexture, false);

                        drawpos = position - tp * 30 * mytemporary;
                        DrawYinimro(drawpos, spriteBatch, texture, shottexture, false);

                        DrawYinimro(position, spriteBatch, texture, shottexture, false);
                    }

                    // Four small white bars form a cross around the aim point. They blink every 5
                    // frames and pulse between 15 and 20 px every 20 frames.
                    if (IsControlled())
                    {
                        Color cl = new Color(0, 0, 0, 0.5f);
                        if (frame % 10 < 5)
                            cl = Color.White;

                        Vector2 si = new Vector2(8, 2);

                        float ia = 0;
                        Vector2 ed = speedraw;
                        ed.Normalize();
                        if (float.IsNaN(ed.X))
                            ed = new Vector2(0, 0);

                        // The aim point is 150 px ahead along the heading, or at position +
                        // NewTeleportPos() with a rotating, larger cross.
                        if (ControlledJump() == 0)
                            ed *= 150;
                        else
                        {
                            ed = NewTeleportPos();
                            ia = (float)frame / 30;
                            si = new Vector2(12, 4);
                        }

                        int far = 15;
                        if (frame % 40 < 20)
                            far = 20;

                        for (int i = 0; i < 4; i++)
                        {
                            // Each bar sits at i * 90° plus the rotation ia and is oriented along
                            // that same angle.
                            float f = (float)i * MathHelper.ToRadians(90) + ia;

                            spriteBatch.Draw(whitepixel, position + ed + AngleToVector(f) * far,
                                null, cl, f, Vector2.One / 2, si,
                                SpriteEffects.None, 0f);
                        }
                    }
                }
            }

            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // The editor draws a single copy at the given position and scale, without spawn
                // stretching or the gear spin.
                DrawYinimro(position, spriteBatch, texture, shottexture, false, true, size);
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Only shadow clones below version 3 are drawn here, in their own additive batch
                // under the camera matrix.
                if (enemytype == (int)EnemyType.YinimroShadow && version < 3)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                    // The enemy effect wraps the draws only on a Shadow background. Its pass is
                    // begun after the effect and ended before it.
                    if (bg.backgroundType == BackgroundType.Shadow)
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }

                    DrawYinimro(position, spriteBatch, texture, shottexture, false);
                    // Two dimmer copies orbit 4 px from the centre on opposite sides. They turn at
                    // frame/20 radians.
                    DrawYinimro(position + Main.AngleToVector(frame / 20f) * 4, spriteBatch, texture, shottexture, true);
                    DrawYinimro(position - Main.AngleToVector(frame / 20f) * 4, spriteBatch, texture, shottexture, true);

                    if (bg.backgroundType == BackgroundType.Shadow)
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }

                    spriteBatch.End();
                }
            }

            /// <summary>
            /// Passes shadow only for versions below 3, so version-3 shadows never use the dim
            /// shadow tint.
            /// </summary>
            void DrawYinimro(Vector2 drawpos, SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, bool shadow)
            {
                DrawYinimro(drawpos, spriteBatch, texture, shottexture, shadow && version < 3, false, 1);
            }

            /// <summary>
            /// Composes the layered sprite. The gear kind uses 5 layers from texture[6]; the others
            /// use 3 from texture[12]. It adds a version badge, and Planara adds orbiting gears.
            /// </summary>
            void DrawYinimro(Vector2 drawpos, SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, bool shadow, bool ineditor, float size)
            {
                // Rounding to whole pixels keeps the sprite crisp on screen.
                drawpos.X = (float)Math.Round((double)drawpos.X);
                drawpos.Y = (float)Math.Round((double)drawpos.Y);

                Color col = GetDefaultColor();
                // A version-3 shadow keeps its normal colour until frame 200, then switches to the
                // fading grey.
                if (enemytype == (int)EnemyType.YinimroShadow && (version < 3 || frame >= 200))
                {
                    if (!shadow)
                        col = new Color(shadowcolor, shadowcolor, shadowcolor, 0.8f * shadowalpha);
                    else
                        col = new Color(0.4f, 0.4f, 0.4f, 0.5f * shadowalpha);
                }

                if (enemytype == (int)EnemyType.Yinimro)
                {
                    // A controlled gear enemy is tinted cyan. It turns red from layer 1 and
                    // magenta from layer 3 onward, since col carries over to later layers.
                    if (IsControlled())
                    {
                        huechange = true;
                        col = new Color(0, 1, 1, GetControlledAlpha());
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        if (IsControlled())
                        {
                            if (i == 1)
                                col = new Color(1, 0, 0, GetControlledAlpha());
                            if (i == 3)
                                col = new Color(1, 0, 1, GetControlledAlpha());
                        }

                        if (!ineditor)
                        {
                            // Frame n maps to cell column n % graphicr and row n / graphicr,
                            // offset by animorder[i] * 2 rows. The scale (spawnframe/20, 8 -
                            // spawnframe/20 * 7) goes from (0,8) at spawnframe 0 to (1,1) at 20.
                            DrawBasic(spriteBatch, texture[6], drawpos,
                                new Rectangle((int)animframe[i] % graphicr * graphicw, (int)animframe[i] / graphicr * graphich + animorder[i] * graphich * 2, graphicw, graphich), 0,
                                new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col);

                            // The version badge is cell 23 + version, drawn over the last layer
                            // for versions above 0.
                            if (version > 0 && i == 4)
                                DrawBasic(spriteBatch, texture[6], drawpos,
                                    new Rectangle((23 + version) % graphicr * graphicw, (23 + version) / graphicr * graphich + animorder[i] * graphich * 2, graphicw, graphich), 0,
                                    new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col);
                        }
                        else
                        {
                            DrawBasic(spriteBatch, texture[6], drawpos,
                                new Rectangle((int)animframe[i] % graphicr * graphicw, (int)animframe[i] / graphicr * graphich + animorder[i] * graphich * 2, graphicw, graphich), 0,
                                Vector2.One * size, col);

                            if (version > 0 && i == 4)
                                DrawBasic(spriteBatch, texture[6], drawpos,
                                    new Rectangle((23 + version) % graphicr * graphicw, (23 + version) / graphicr * graphich + animorder[i] * graphich * 2, graphicw, graphich), 0,
                                    Vector2.One * size, col);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (!ineditor)
                        {
                            DrawBasic(spriteBatch, texture[12], drawpos,
                                new Rectangle((int)animframe[i] % graphicr * graphicw, (int)animframe[i] / graphicr * graphich + animorderp[i] * graphich * 2, graphicw, graphich), 0,
                                new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col);

                            if (version > 0 && i == 2 && version < 3)
                                DrawBasic(spriteBatch, texture[12], drawpos,
                                    new Rectangle((23 + version) % graphicr * graphicw, (23 + version) / graphicr * graphich + animorderp[i] * graphich * 2, graphicw, graphich), 0,
                                    new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), col);

                            // Three gears orbit the body on layer 1 until they are launched,
                            // except on dim shadow copies. In game they spin at frame *
                            // gearrotation * 0.3.
                            if (i == 1 && !shadow && !launchedgears)
                            {
                                for (int k = 0; k < 3; k++)
                                    DrawBasic(spriteBatch, shottexture, drawpos + new Vector2(gearposx[k], gearposy[k]),
                                        new Rectangle(0, 384, 128, 128), frame * gearrotation[k] * 0.3f, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) * gearsize[k] * 0.5f, version == 3 ? col : GetDefaultColor());
                            }
                        }
                        else
                        {
                            DrawBasic(spriteBatch, texture[12], drawpos,
                                new Rectangle((int)animframe[i] % graphicr * graphicw, (int)animframe[i] / graphicr * graphich + animorderp[i] * graphich * 2, graphicw, graphich), 0,
                                Vector2.One * size, col);

                            if (version > 0 && i == 2)
                                DrawBasic(spriteBatch, texture[12], drawpos,
                                    new Rectangle((23 + version) % graphicr * graphicw, (23 + version) / graphicr * graphich + animorderp[i] * graphich * 2, graphicw, graphich), 0,
                                    Vector2.One * size, col);

                            if (i == 1 && !shadow && !launchedgears)
                            {
                                for (int k = 0; k < 3; k++)
                                    DrawBasic(spriteBatch, shottexture, drawpos + new Vector2(gearposx[k], gearposy[k]) * size,
                                        new Rectangle(0, 384, 128, 128), 0, Vector2.One * size * gearsize[k] * 0.5f, GetDefaultColor());
                            }
                        }
                    }
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Restores the default per-layer speeds with a fresh array. Planara also resets layer
            /// 1 to frame 0, ending its occasional idle animation.
            /// </summary>
            void ResetAnimationSpeed()
            {
                if (enemytype == (int)EnemyType.Yinimro)
                {
                    animspeed = new float[5] { 10f / 30, 10f / 360, 10f / 30, 0, 0.5f };
                }
                else
                {
                    animspeed = new float[5] { 10f / 30, 0, 10f / 30, 0, 0 };
                    animframe[1] = 0;
                }
            }
        }
    }
}
