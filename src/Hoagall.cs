/*
 * Drives a roaming enemy that drifts by blending two eased random move vectors and is pushed away
 * from nearby terrain. It alternates between a roaming phase and a suck phase. While roaming it
 * fires Volcano on a timer and spends energy to spawn other enemies from its top. While sucking it
 * slows to a halt and carves terrain in a growing fan around it, and each hit refills energy.
 * Energy also speeds the animation, raises the spawn chance and shortens the wait before the next
 * suck phase. Flooding (underwater or rain, below version 3) fades out the movement and makes it
 * settle onto terrain. Smoke puffs live in two parallel lists that Update advances and Draw
 * renders. HoagallSuckEffect is a short-lived shot, placed relative to the enemy, that one
 * successful suck creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class Hoagall : Enemy
        {
            /// <summary>
            /// Per-enemytype sprite layout tables, indexed by enemytype, so only types 0 to 2 have
            /// entries: frame width, Y of the first row, frames per row, and texture page index.
            /// </summary>
            private int[] graphicwidths = new int[]{ 128, 150, 128 };
            private int[] graphicy = new int[]{ 0, 384, 384};
            private int[] perrow = new int[]{ 8, 6, 8 };
            private int[] page = new int[]{ 7, 7, 11 };
            /// <summary>
            /// Starts at 60 so random spawning waits 60 roaming frames after creation; Spawn sets
            /// it back to 20.
            /// </summary>
            private int timesincespawn = 60;

            /// <summary>
            /// Two independent movement components, each with a target vector and a 0..1 progress;
            /// Update sums them with cosine easing.
            /// </summary>
            private Vector2[] movetarget = new Vector2[2];
            private float[] movepercent = new float[2];

            /// <summary>
            /// Counts down by random amounts each frame while not flooded; the suck phase starts
            /// once it goes below zero.
            /// </summary>
            private float sucktimer = 400;

            /// <summary>
            /// Scales roaming speed; it falls to 0 during the suck phase and recovers to 1
            /// otherwise, and Draw uses 1 - speedmult as the amount of jitter.
            /// </summary>
            private float speedmult = 1f;
            /// <summary>
            /// Sucking adds 0.2 per terrain hit, up to 3; Spawn subtracts 1; random spawning needs
            /// at least 1.
            /// </summary>
            private float energy = 2;

            /// <summary>
            /// Parallel to smokespeed by index; in each Vector4, X and Y are velocity, Z is age
            /// (the puff is removed at 1 and shrinks as Z grows) and W is rotation in degrees.
            /// </summary>
            private List<Vector2> smokepos = new List<Vector2>();
            private List<Vector4> smokespeed = new List<Vector4>();

            /// <summary>
            /// Frames until the next timed Volcano; the constructor replaces the -1 through
            /// ResetFireTimer.
            /// </summary>
            private int firetimer = -1;

            public Hoagall(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // Spawn and DeSpawning set nextversion just before constructing other enemies, and
                // this constructor reads it, so code creating a Hoagall must set nextversion
                // first.
                version = GetUpgradeVersion(nextversion);
                huechange = true;
                // Type 0 drops weapon 12, type 1 drops 13, and any other type drops 16.
                if (type == 0)
                {
                    weapondrop = 12;
                }
                else if (type == 1)
                {
                    weapondrop = 13;
                }
                else
                {
                    weapondrop = 16;
                }
                weapondroplist = new int[]{weapondrop};
                dropchance = 15;
                ammodrop = maxammo;

                aurasize = 2.5f;

                position = spawnposition;

                // The two components start at progress 0 and 0.5, so their eased pulses are half a
                // cycle apart.
                for (int i = 0; i < 2; i++)
                {
                    Move(i, i * 0.5f);
                }

                enemytype = type;
                collisionradius[0] = 40;

                collisionangles = new List<Vector2>();
                collisionpoints = new List<Vector2>();

                // Builds an 11 by 11 grid of probe points 9 apart (from -45 to 45), leaving out
                // the centre, for 120 points. Each point is paired with its unit direction from
                // the centre, and Update adds up the directions of the points that lie inside
                // terrain.
                for (int i = -5; i <= 5; i++)
                {
                    for (int o = -5; o <= 5; o++)
                    {
                        if (i != 0 || o != 0)
                        {
                            Vector2 newpoint = new Vector2(i * 9, o * 9);
                            collisionpoints.Add(newpoint);
                            collisionangles.Add(AngleToVector(AngleTo(Vector2.Zero, newpoint)));
                        }
                    }
                }

                ResetFireTimer();
                
                replacedshots = new int[0];

                // Init runs before the enemy is added to the enemies list.
                Init();

                // With layer set, the enemy goes to the front of the enemies list; otherwise it is
                // appended.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }

            public override void Init()
            {
                // Sets the first frame rectangle from the type's frame width; Draw later moves its
                // X and Y each frame.
                hitpoints = 80;
                graphic = new Rectangle(0, 0, graphicwidths[enemytype], 128);
                smokegraphic = new Rectangle(768, 768, 256, 256);

                base.Init();
            }

            /// <summary>
            /// Counts spawnframe up to 20. Draw uses spawnframe / 20 for the stretch-in scale: (0,
            /// 8) at frame 0 and (1, 1) at frame 20.
            /// </summary>
            public override void Spawning()
            {
                spawnframe ++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                new ParticleIthirandh(position, 1.5f, 6, 10);
                base.Death();
            }

            /// <summary>
            /// Only when fully spawned (spawnframe 20) it creates 7 enemies that are already dead
            /// and calls Death on each, with random knockback. Type 0 creates Exchikke and type 2
            /// creates Disaro; type 1 creates none. It then always clears the spawn state and
            /// shakes the screen.
            /// </summary>
            public override void DeSpawning()
            {
                if (spawnframe == 20)
                {
                    for (int i = 0; i < 7; i ++)
                    {
                        if (enemytype == 0)
                        {
                            nextversion = 0;
                            Exchikke exchikke;
                            // Version 0 uses Exchikke type 3. Higher versions use type 0,
                            // grayscaled, with nextversion one below this enemy's version.
                            if (version == 0)
                            {
                                exchikke = new Exchikke(3, 0, position, true);
                            }
                            else
                            {
                                nextversion = version -1;
                                exchikke = new Exchikke(0, 0, position, true);
                                exchikke.grayscaled = true;
                                exchikke.huechange = true;
                            }
                            exchikke.spawnframe = 20;
                            exchikke.hitpoints = 0;
                            exchikke.donotspawnitems = true;
                            exchikke.willdropweapon = false;
                            exchikke.nokillincrement = true;
                            exchikke.nodeatheffect = true;
                            exchikke.speedraw = Vector2.Zero;
                            exchikke.knockback = AngleToVector(RandAngle()) * 4f * RandUnit();
                            exchikke.knockback.Y -= 1f;
                            exchikke.delete = true;
                            exchikke.spawning = true;
                            exchikke.dead = true;
                            exchikke.Death();
                        }
                        if (enemytype == 2)
                        {
                            nextversion = version;
                            Disaro disaro = new Disaro(0, 0, position, true);
                            disaro.spawnframe = 20;
                            disaro.hitpoints = 0;
                            disaro.donotspawnitems = true;
                            disaro.willdropweapon = false;
                            disaro.nokillincrement = true;
                            disaro.nodeatheffect = true;
                            disaro.knockback = AngleToVector(RandAngle()) * 5f * RandUnit();
                            disaro.knockback.Y -= 1f;
                            disaro.delete = true;
                            disaro.spawning = true;
                            disaro.huechange = true;
                            disaro.grayscale = true;
                            disaro.dead = true;
                            disaro.Death();
                        }
                    }
                }
                spawning = false;
                spawnframe = 0;
                spikeimmune = true;
                ShakeScreen(10, 8);
            }

            public override void Update()
            {
                // Animation speed is 1 + energy / 4; at energy 2 that is 1.5, so graphictimer
                // advances 0.75 per frame (1.0 for type 1 version 2). The step is scaled by 1 -
                // floodpercent, so a full flood freezes the animation.
                float graphicspeed = 1 + energy / 4f;
                if (enemytype == 1 && version == 2)
                {
                    graphictimer += graphicspeed / 1.5f * (1f - floodpercent);
                }
                else
                {
                    graphictimer += graphicspeed / 2f * (1f - floodpercent);
                }
                // Keeps graphictimer in 0..20, the 20-frame animation cycle that topposition also
                // relies on.
                if (graphictimer >= 20)
                {
                    graphictimer -= 20;
                }
                // Progress grows by 1/120 per frame, so each component picks a new random target
                // every 120 frames. The half-cycle offset makes the two components switch targets
                // 60 frames apart.
                for (int i = 0; i < 2; i++)
                {
                    movepercent[i] += 0.008333334f;
                    if (movepercent[i] > 1)
                    {
                        Move(i, 0);
                    }
                }

                // The push vector decays by 1/120 of itself each frame and gains the direction of
                // every probe point inside terrain. Hits are not added while HixantSucking is
                // true.
                collisions -= collisions / 120;
                for (int i = 0; i < collisionpoints.Count; i++)
                {
                    if (TerrainCheckCamera(position + collisionpoints[i]) && !HixantSucking())
                    {
                        collisions += collisionangles[i];
                    }
                }

                // floodpercent rises from 0 to 1 over 180 frames while underwater or in rain, and
                // falls back at the same rate otherwise. Version 3 never floods.
                if ((underwater || IsWeather(WeatherEffect.Rain)) && version < 3)
                {
                    floodpercent += 1f / 180;
                    if (floodpercent > 1)
                    {
                        floodpercent = 1;
                    }
                }
                else
                {
                    floodpercent -= 1f / 180;
                    if (floodpercent < 0)
                    {
                        floodpercent = 0;
                    }
                }

                // Caps the push vector at length 300, comparing squared lengths to avoid a square
                // root.
                if (DistanceSq(Vector2.Zero, collisions) > 300 * 300)
                {
                    collisions = Vector2.Normalize(collisions) * 300;
                }

                if (floodpercent < 1f)
                {
                    // Each component adds target * (0.5 - 0.5 cos(360 * p)), a bump that is 0 at p
                    // = 0 and p = 1 and full at p = 0.5; at p = 0.25 it gives half the target.
                    // Both terms are scaled down by flooding.
                    speed = movetarget[0] * ((float)Math.Cos(MathHelper.ToRadians(movepercent[0] * 360 + 180)) * 0.5f + 0.5f) * (1f - floodpercent) +
                            movetarget[1] * ((float)Math.Cos(MathHelper.ToRadians(movepercent[1] * 360 + 180)) * 0.5f + 0.5f) * (1f - floodpercent);

                    speed *= speedmult;
                    // Moves away from terrain contact; at the capped length of 300 the push is 3
                    // per frame.
                    speed -= collisions / 100;

                    // A suckpercent of zero means the roaming phase; any positive value means the
                    // suck phase.
                    if (suckpercent == 0)
                {
                    numsucked = 0;
                    // When the countdown reaches zero, Volcano fires, and Volcano itself restarts
                    // the countdown at 400 to 499.
                    firetimer --;
                    if (firetimer <= 0)
                    {
                        Volcano();
                    }
                    speedmult += 0.02f;
                    if (speedmult > 1)
                    {
                        speedmult = 1;
                    }
                    // Spawn chance per frame is 1 in clamp(100 + 3 * numspawns - 20 * (int)energy,
                    // 10, 300). With energy 2 and no spawns that is 1 in 60; after 10 spawns at
                    // energy 3 it is 1 in 70.
                    if (timesincespawn <= 0 && rand.Next(0, (int)MathHelper.Clamp(100 + numspawns * 3 - (int)energy * 20, 10, 300)) == 0)
                    {
                        // If the spawn point at 0.8 of topposition is inside terrain, Volcano
                        // fires instead. Otherwise a spawn needs at least 1 energy and comes with
                        // a burst of 7 smoke puffs that live twice as long.
                        if (TerrainCheckCamera(position + topposition() * (0.8f)))
                        {
                            Volcano();
                        }
                        else if (energy >= 1)
                        {
                            for (int i = 0; i < 7; i ++)
                            {
                                smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * 8);
                                smokespeed.Add(new Vector4(rand.Next(-1, 1), rand.Next(-3, 0), -1, rand.Next(0, 360)));
                            }
                            Spawn();
                        }
                    }
                    // Counts down only in the roaming phase, so the spawn cooldown pauses while
                    // sucking.
                    timesincespawn --;
                }
                else
                {
                    // In the suck phase the push decays faster (by 1/50 per frame), and speedmult
                    // reaches 0 within 20 frames.
                    collisions -= collisions / 50f;
                    speedmult -= 0.05f;
                    if (speedmult < 0)
                    {
                        speedmult = 0;
                    }
                    // Pitch follows hits, saturating at 10. The sound plays every 15 - 8 * pitch
                    // frames after truncation: every 15 frames at 0 hits, 11 at 5 hits and 7 at 10
                    // or more. The pitch goes from -0.9 up to 1.0.
                    float drillpitch = numsucked / 10f;
                    drillpitch = MathHelper.Clamp(drillpitch, 0, 1);
                    if (frame % (int)(15 - (drillpitch * 8)) == 0)
                    {
                        Sound.Play("drill", 0.5f, -0.9f + (drillpitch * 1.9f), true, position);
                    }
                    for (int a = 0; a < 3; a ++)
                    {
                        // Each sample picks a random angle within 20 degrees and a reach of 200 +
                        // 100 cos(2 * angle), which is 300 at the centre and about 277 at 20
                        // degrees. It is turned a quarter turn and scaled by suckpercent, so the
                        // reach grows from nothing to full over the phase.
                        int suckheight = rand.Next(10, 30);
                        float suckangle = MathHelper.ToRadians(rand.Next(-20, 21));
                        float suckdistance = 200 + (float)Math.Cos(suckangle * 2) * 100;
                        suckangle += (float)Math.PI / 2;
                        Vector2 offset = AngleToVector(suckangle) * suckpercent * suckdistance + new Vector2(0, 30);
                        if (a == 0)
                        {
                            // A small probe of radius 10 checks for terrain. On a positive result
                            // it counts a hit, carves a larger circle of radius 30, and spawns a
                            // HoagallSuckEffect lasting distance / 4 frames (50 frames at distance
                            // 200). Each hit also adds 0.2 energy, up to 3.
                            if (DestroyTerrainCircle(position + offset, 10, 0, 0) > 0)
                            {
                                numsucked ++;
                                DestroyTerrainCircle(position + offset, 30, 5, 3);
                                Sound.Play("doorknock", 1, 1, true, position);
                                new HoagallSuckEffect(position + offset, position + new Vector2(0, 30), (int)(Distance(position + offset, position + new Vector2(0, 30)) / 4), this);
                                energy += 0.2f;
                                if (energy > 3f)
                                {
                                    energy = 3f;
                                }
                            }
                            // The particle lives for suckheight frames (10 to 29) and is given
                            // -offset / suckheight, a vector that points from the sample back
                            // toward the enemy.
                            new Particle(position + offset, -offset / suckheight, 5, 1, 1, new Color((byte)90, (byte)90, (byte)90, (byte)255), Color.Black, 0, suckheight, new Vector2(0.3f), new Vector2(1, 0), AngleTo(Vector2.Zero, offset), 3);
                        }
                    }

                    // The suck phase ends once suckpercent passes 1, about 120 frames after it
                    // starts, and the next wait begins at 400.
                    if (suckpercent > 1)
                    {
                        sucktimer = 400;
                        suckpercent = 0;
                    }
                }

                // Each frame drains 0 to 1 from sucktimer, plus another 0 to 1 below 2 energy and
                // another below 1. On average the 400 wait lasts about 800 frames at full energy,
                // 400 below 2 and about 267 below 1.
                sucktimer -= (float)rand.NextDouble();
                if (energy < 2)
                {
                    sucktimer -= (float)rand.NextDouble();
                }
                if (energy < 1)
                {
                    sucktimer -= (float)rand.NextDouble();
                }
                // Version 3 pins sucktimer at 100, so it never sucks. Instead it regains energy
                // passively, one unit per 240 frames for type 0 and per 180 frames otherwise.
                if (version == 3)
                {
                    sucktimer = 100;
                    if (enemytype == 0)
                    {
                        energy += 0.004166667f;
                    }
                    else
                    {
                        energy += 0.0055555557f;
                    }
                }
                // A negative timer starts or continues the suck phase unless a Hixant exists.
                // Otherwise, while energy is above 2, the timer is held at 0.4, so a suck phase
                // cannot begin until energy has dropped to 2 or below.
                if (sucktimer < 0 && !HixantExists())
                {
                    suckpercent += 0.008333334f;
                }
                else if (sucktimer < 0.4f && energy > 2)
                {
                    sucktimer = 0.4f;
                }
                // Idle smoke is added every 4 frames while roaming or sucking.
                if (frame % 4 == 0)
                {
                    smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * 8);
                    smokespeed.Add(new Vector4(rand.Next(-1, 1), rand.Next(-1, 1), 0, rand.Next(0, 360)));
                }
                }
                else
                {
                    // At full flood the eased movement is replaced by gravity of 0.07 per frame
                    // and horizontal damping.
                    speedmult = 1f;
                    speed.Y += 0.07f;
                    speed.X *= 0.9f;

                    // The first loop lifts the enemy until the point 30 below its centre leaves
                    // terrain. If it was lifted, the second loop lowers it until that point just
                    // touches terrain again, for at most 300 steps in total. Example: a probe 4 px
                    // deep is lifted 5 px and lowered 1 px, ending exactly on the surface.
                    int steps = 0;
                    while (TerrainCheckCamera(position + new Vector2(0, 30)) && steps < 300)
                    {
                        position.Y -= 1f;
                        steps++;
                        speed.Y = 0;
                    }
                    while (steps > 0 && !TerrainCheckCamera(position + new Vector2(0, 30)) && steps < 300)
                    {
                        position.Y += 1f;
                        steps++;
                        speed.Y = 0;
                    }
                    if (frame % 6 == 0)
                    {
                        smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * 8);
                        smokespeed.Add(new Vector4(rand.Next(-1, 1), rand.Next(-1, 1), 0, rand.Next(0, 360)));
                    }
                }

                // Walks backwards so RemoveAt does not skip entries. The local speed hides the
                // enemy's speed field inside this loop.
                for (int i = smokepos.Count - 1; i >= 0; i--)
                {
                    Vector2 pos = smokepos[i];
                    Vector4 speed = smokespeed[i];
                    // Horizontal motion includes cameramove so puffs scroll with the world. Puffs
                    // rise at 0.1 per frame per frame and turn 4 degrees a frame. With Z growing
                    // by 1/30, puffs created at Z = 0 last 30 frames and those at Z = -1 last 60.
                    pos.X += speed.X + cameramove;
                    pos.Y += speed.Y;
                    speed.Y -= 0.1f;
                    speed.Z += 1 / 30f;
                    speed.W += 4f;
                    if (speed.Z < 1)
                    {
                        smokepos[i] = pos;
                        smokespeed[i] = speed;
                    }
                    else
                    {
                        smokepos.RemoveAt(i);
                        smokespeed.RemoveAt(i);
                    }
                }

                // Knockback is applied at 30 percent on top of the base movement.
                position += knockback * 0.3f;

                base.Update();

                CollisionRadiusPlayer(position, 40, 5, this);

                // A new random angle each frame; Draw offsets the sprite along it by 2 * (1 -
                // speedmult) pixels, so the enemy shakes while sucking and is still at full speed.
                randoffset = MathHelper.ToRadians(rand.Next(0, 360));

                // Without vertical looping, Y is clamped to the play area; when there is no bottom
                // threshold, only the top limit applies.
                if (!loopvertically)
                {
                    if (screenbottomthreshold <= 0)
                    {
                        position.Y = Math.Max(position.Y, screentopthreshold);
                    }
                    else
                    {
                        position.Y = MathHelper.Clamp(position.Y, screentopthreshold, playheight - screenbottomthreshold);
                    }
                }
            }

            /// <summary>
            /// Consumes one energy, starts a 20-frame spawn cooldown and raises numspawns, which
            /// lowers the future spawn chance. Children appear at 0.8 of topposition with
            /// spawnframe 19 and hitpoints 1 (13 in version 3). They are knocked outward at speed 5
            /// along the angle from (0, 60) to the top point.
            /// </summary>
            public void Spawn()
            {
                energy --;
                timesincespawn = 20;
                numspawns ++;
                Sound.Play("flame", 1, 1, true, position);
                Sound.Play("teleport", 0.7f, 1, true, position);
                if (enemytype == 0)
                {
                    nextversion = 0;
                    Exchikke exchikke;
                    if (version == 0)
                    {
                        exchikke = new Exchikke(3, 0, position + topposition() * 0.8f, true);
                    }
                    else if (version == 1)
                    {
                        exchikke = new Exchikke(0, 0, position + topposition() * 0.8f, true);
                        exchikke.grayscaled = true;
                        exchikke.huechange = true;
                    }
                    else if (version == 2)
                    {
                          nextversion = 1;
                          exchikke = new Exchikke(0, 0, position + topposition() * 0.8f, true);
                          exchikke.grayscaled = true;
                          exchikke.huechange = true;
                    }
                    else
                    {
                        // Version 3 type 0 counts the Exchikke of type 4 in play: with fewer than
                        // 3 it adds another type 4, otherwise a type 0 with nextversion 1.
                        int numexchikke = 0;
                        for (int i = 0; i < enemies.Count; i ++)
                        {
                            if (enemies[i] is Exchikke && enemies[i].type == 4)
                            {
                                numexchikke ++;
                            }
                        }
                        if (numexchikke < 3)
                        {
                            nextversion = 0;
                            exchikke = new Exchikke(4, 1, position + topposition() * 0.8f, true);
                        }
                        else
                        {
                            nextversion = 1;
                            exchikke = new Exchikke(0, 1, position + topposition() * 0.8f, true);
                        }
                    }
                    exchikke.spawnframe = 19;
                    if (version != 3)
                    {
                        exchikke.hitpoints = 1;
                    }
                    else
                    {
                        exchikke.hitpoints = 13;
                    }
                    exchikke.hitpointmax = exchikke.hitpoints;
                    exchikke.donotspawnitems = true;
                    exchikke.willdropweapon = false;
                    exchikke.nokillincrement = true;
                    exchikke.smallerdeatheffect = true;
                    exchikke.speedraw = Vector2.Zero;
                    exchikke.traveltime = 0.5f;
                    exchikke.moltenpercent = 1;
                    float kangle = AngleTo(new Vector2(0, 60), topposition());
                    exchikke.knockback = AngleToVector(kangle) * 5;
                }
                else if (enemytype == 1)
                {
                    nextversion = 0;
                    Waihnt waihnt;
                    if (version == 0)
                    {
                        waihnt = new Waihnt(0, 0, position + topposition() * 0.8f, true);
                    }
                    else if (version == 1)
                    {
                        waihnt = new Waihnt(1, 0, position + topposition() * 0.8f, true);
                    }
                    else if (version == 2)
                    {
                        waihnt = new Waihnt(2, 0, position + topposition() * 0.8f, true);
                    }
                    else
                    {
                        // Version 3 type 1 counts the Waihnt with enemytype 1 and version 2: with
                        // fewer than 3 it prepares nextversion 2 and sets deltaaura, otherwise
                        // nextversion 1.
                        int numwaihnt = 0;
                        for (int i = 0; i < enemies.Count; i ++)
                        {
                            if (enemies[i] is Waihnt && enemies[i].enemytype == 1 && enemies[i].version == 2)
                            {
                                numwaihnt ++;
                            }
                        }
                        if (numwaihnt < 3)
                        {
                            nextversion = 2;
                            waihnt = new Waihnt(1, 0, position + topposition() * 0.8f, true);
                            waihnt.deltaaura = true;
                        }
                        else
                        {
                            nextversion = 1;
                            waihnt = new Waihnt(1, 0, position + topposition() * 0.8f, true);
                        }
                    }
                    waihnt.spawnframe = 19;
                    if (version != 3)
                    {
                        waihnt.hitpoints = 1;
                    }
                    else
                    {
                        waihnt.hitpoints = 13;
                    }
                    waihnt.hitpointmax = waihnt.hitpoints;
                    waihnt.donotspawnitems = true;
                    waihnt.willdropweapon = false;
                    waihnt.nokillincrement = true;
                    waihnt.smallerdeatheffect = true;
                    waihnt.moltenpercent = 1;
                    if (version != 3)
                    {
                        waihnt.grayscaled = true;
                        waihnt.huechange = true;
                    }
                    float kangle = AngleTo(new Vector2(0, 60), topposition());
                    waihnt.knockback = AngleToVector(kangle) * 5;
                    waihnt.hit = true;
                }
                else if (enemytype == 2)
                {
                    // Type 2 releases 3 Disaro, or 4 in version 3 with nextversion cycling 0, 1,
                    // 2, 0. In version 3 the Disaro keep half their hitpoints, unless more than 10
                    // Disaro already exist; in that case, as in all lower versions, they get 1
                    // hitpoint.
                    bool dying = false;
                    int numbot = 3;
                    if (version == 3)
                    {
                        numbot = 4;
                        int disaros = 0;
                        for (int i = 0; i < enemies.Count; i ++)
                        {
                            if (enemies[i] is Disaro)
                            {
                                disaros ++;
                            }
                        }
                        if (disaros > 10)
                        {
                            dying = true;
                        }
                    }
                    for (int i = 0; i < numbot; i ++)
                    {
                        if (version == 3)
                        {
                            nextversion = i % 3;
                        }
                        else
                        {
                            nextversion = version;
                        }
                        Disaro disaro = new Disaro(0, 0, position + topposition() * 0.8f, true);
                        disaro.spawnframe = 19;
                        if (version >= 3 && !dying)
                        {
                            disaro.hitpoints /= 2;
                        }
                        else
                        {
                            disaro.hitpoints = 1;
                        }
                        disaro.hitpointmax = disaro.hitpoints;
                        disaro.donotspawnitems = true;
                        disaro.willdropweapon = false;
                        disaro.nokillincrement = true;
                        disaro.smallerdeatheffect = true;
                        disaro.moltenpercent = 1;
                        if (version < 3)
                        {
                            disaro.huechange = true;
                            disaro.grayscale = true;
                        }
                        if (version == 3)
                        {
                            disaro.deltaaura = true;
                        }
                        // Adds 0.5 * RandUnit to the launch angle and 2 * RandUnit to the speed of
                        // 5, so several Disaro spread apart.
                        float kangle = AngleTo(new Vector2(0, 60), topposition()) + RandUnit() * 0.5f;
                        disaro.knockback = AngleToVector(kangle) * (5 + RandUnit() * 2);
                    }
                }
            }

            /// <summary>
            /// Unless a Hixant exists, it emits 10 long-lived smoke puffs and exactly one attack,
            /// chosen in this order: Randomized mode, then version 3, then type 2 or type 1 above
            /// version 0, then the default burst of 23. The fire timer resets either way, so a
            /// blocked attack is skipped, not postponed.
            /// </summary>
            public void Volcano()
            {
                if (!HixantExists())
                {
                    for (int i = 0; i < 10; i ++)
                    {
                        smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * 8);
                        smokespeed.Add(new Vector4(rand.Next(-1, 1), rand.Next(-3, 0), -1, rand.Next(0, 360)));
                    }
                    if (Randomized)
                    {
                        // Aims within 10 degrees of -90 at speed 3 to 6, then stretches X by 2.5
                        // so the spread is wider than it is tall.
                        float pangle = MathHelper.ToRadians(-90 + rand.Next(-10, 11));
                        Vector2 vector = AngleToVector(pangle) * (((float)rand.NextDouble() + 1) * 3);
                        vector.X *= 2.5f;
                        PandemoniumShot(0, version + 1, position + topposition(), AngleTo(Vector2.Zero, vector), true);
                    }
                    else if (version == 3)
                    {
                        InvertExplosion(0.5f, 30);
                        Sound.Play("shot4", 1, 0, true, position);
                        Sound.Play("konthetlaser", 1f, 0f, true, position);
                        for (int i = 0; i < 6; i++)
                        {
                            float pangle = MathHelper.ToRadians(-90 + rand.Next(-10, 11));
                            Vector2 vector = AngleToVector(pangle) * (((float)rand.NextDouble() + 1) * 3);
                            vector.X *= 2.5f;
                            new ExchikkeBoulder(position + topposition(), vector, this);
                        }
                    }
                    else if (enemytype == 2 && version > 0)
                    {
                        for (int i = 0; i < 5; i ++)
                        {
                            new KrijylBolt(topposition() + position, topposition() + position + new Vector2(0, -300) + AngleToVector(RandAngle()) * 40, rand.Next(30, 90), true, true, false, this).damage = 15;
                        }
                        Sound.Play("shot2", 0.8f, 1f, true, position);
                        Sound.Play("shot2", 0.8f, -1f, true, position);
                        Sound.Play("lightning", 1, 1, true, position);
                    }
                    else if (enemytype == 1 && version > 0)
                    {
                        for (int i = 0; i < 4; i ++)
                        {
                            float cangle = MathHelper.ToRadians(-90 + RandUnit() * 10);
                            Vector2 vector = AngleToVector(cangle) * (((float)rand.NextDouble() + 1) * 1.5f);
                            new WaihntCarrot(0, topposition() + position, vector * 2, this);
                        }
                        Sound.Play("shot3", 0.8f, 0f, true, position);
                        Sound.Play("shot2", 0.8f, 1f, true, position);
                        Sound.Play("shot2", 0.8f, -1f, true, position);
                        Sound.Play("lasernew1", 1f, 0f, true, position);
                    }
                    else
                    {
                        for (int i = 0; i < 23; i++)
                        {
                            new HoagallVolcano(position + topposition(), this);
                        }
                    }
                    Sound.Play("shot2", 0.8f, 1, true, position);
                    Sound.Play("shot2", 0.8f, -1, true, position);
                }

                ResetFireTimer();
            }

            private void ResetFireTimer()
            {
                // The next timed Volcano comes 400 to 499 frames later.
                firetimer = rand.Next(400, 500);
            }

            /// <summary>
            /// Sets a random direction with length 1 to 2. When the enemy is below waterlevel -
            /// 100, the Y component is forced to be non-positive. reset becomes the component's new
            /// progress.
            /// </summary>
            public void Move(int index, float reset)
            {
                float angle = MathHelper.ToRadians(rand.Next(0, 360));
                movetarget[index] = AngleToVector(angle) * (((float)rand.NextDouble() + 1));
                if (position.Y > waterlevel - 100)
                {
                    movetarget[index].Y = -Math.Abs(movetarget[index].Y);
                }
                movepercent[index] = reset;
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Smoke scale is 0.2 * (1 - Z): a puff created at Z = -1 starts at 0.4, one at Z =
                // 0 starts at 0.2, and both shrink to nothing.
                for (int i = smokepos.Count - 1; i >= 0; i --)
                {
                    DrawBasic(spriteBatch, texture[7], smokepos[i], smokegraphic, MathHelper.ToRadians(smokespeed[i].W), new Vector2(0.2f) * (1 - smokespeed[i].Z), Color.White);
                }
                // Frame column is graphictimer % perrow and row is graphictimer / perrow. For type
                // 1 (6 per row, 150 wide) at timer 13 that gives X = 150 and Y = 2 * 128 + 384 =
                // 640.
                graphic.X = ((int)graphictimer % perrow[enemytype]) * graphicwidths[enemytype];
                graphic.Y = ((int)graphictimer / perrow[enemytype]) * 128 + graphicy[enemytype];
                DrawBasic(spriteBatch, texture[page[enemytype]], position + AngleToVector(randoffset) * (1 - speedmult) * 2, graphic, 0, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), GetColor());
            }

            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                // The editor always shows animation frame 10; for type 0 that is column 2, row 1,
                // at X = 256 and Y = 128.
                graphic.X = (10 % perrow[enemytype]) * graphicwidths[enemytype];
                graphic.Y = (10 / perrow[enemytype]) * 128 + graphicy[enemytype];
                DrawBasic(spriteBatch, texture[page[enemytype]], position + new Vector2(0, -7), graphic, 0, Vector2.One * size * 0.75f, GetColor());
            }

            private Color GetColor()
            {
                // Red is the default for any type and version pair not listed, which includes
                // every version 3.
                Color color = new Color(1, 0f, 0f, GetColorChangeAlpha());
                if (enemytype == 0 && version == 1)
                {
                    color = new Color(1, 0.8f, 0f, GetColorChangeAlpha());
                }
                else if (enemytype == 0 && version == 2)
                {
                    color = new Color(0f, 1f, 0f, GetColorChangeAlpha());
                }
                else if (enemytype == 1 && version == 0)
                {
                    color = new Color(1, 0.8f, 0.8f, GetColorChangeAlpha());
                }
                else if (enemytype == 1 && version == 1)
                {
                    color = new Color(1f, 0f, 1f, GetColorChangeAlpha());
                }
                else if (enemytype == 1 && version == 2)
                {
                    color = new Color(0.5f, 1f, 1f, GetColorChangeAlpha());
                }
                else if (enemytype == 2 && version == 1)
                {
                    color = new Color(1, 1f, 0f, GetColorChangeAlpha());
                }
                else if (enemytype == 2 && version == 2)
                {
                    color = new Color(1f, 0f, 1f, GetColorChangeAlpha());
                }
                return color;
            }

            private Vector2 topposition()
            {
                // Traces an ellipse 15 wide and 3 tall, centred 30 above the enemy. Each animation
                // frame is 18 degrees, so one 20-frame cycle is a full turn. At graphictimer 5 the
                // angle is 0, giving (15, -30).
                return new Vector2((float)Math.Cos((graphictimer - 5) * MathHelper.ToRadians(18)) * 15, (float)Math.Sin((graphictimer - 5) * MathHelper.ToRadians(18)) * 3 - 30);
            }

            public override string[] GetAttackNames()
            {
                // Every type from 0 to 2 shares the first entry; other types fall back to the base
                // list.
                if (enemytype == 0)
                {
                    return new string[]{ "0Slag Rain", "Shadow Smelt" };
                }
                else if (enemytype == 1)
                {
                    return new string[]{ "0Slag Rain", "Secret Ninja Formation Technique" };
                }
                else if (enemytype == 2)
                {
                    return new string[]{ "0Slag Rain", "Battery Battery" };
                }
                return base.GetAttackNames();
            }
        }

        public partial class HoagallSuckEffect : EnemyShot
        {
            /// <summary>
            /// Both ends are stored relative to the followed enemy's position at creation, and
            /// position is taken from that enemy.
            /// </summary>
            private Vector2 startpos, endpos;
            private bool exploding;
            private float explodepercent;
            private float angle;
            private float rotation;
            private float colorindex;
            private int timer;
            private int graphicindex;
            private int shotnum;
            private float angleoffset;
            private float percent = 0;
            private Enemy follow;
            private int maxtime;

            /// <summary>
            /// The effect registers itself in enemyshots as soon as it is constructed. time is its
            /// lifetime in frames.
            /// </summary>
            public HoagallSuckEffect(Vector2 Position, Vector2 endpos, int time, Enemy follow)
            {
                startpos = Position - follow.position;
                this.endpos = endpos - follow.position;
                position = follow.position;
                this.follow = follow;
                maxtime = time;
                // Random per-instance values for variety: shot number, colour phase, spin rate,
                // graphic choice 0 or 1, and angle offset.
                shotnum = rand.Next(0, 100);
                colorindex = (float)rand.NextDouble();
                rotation = RandUnit();
                graphicindex = rand.Next(0, 2);
                angleoffset = RandAngle();
                wraparound = false;
                reflectable = false;
                timeslowimmune = true;
                piercing = true;
                enemyshots.Add(this);
            }

            public override void Update()
            {
                // Once exploding, only explodepercent advances, by 0.05 a frame, so the object is
                // deleted after about 20 frames.
                if (exploding)
                {
                    explodepercent += 0.05f;
                    if (explodepercent > 1)
                    {
                        delete = true;
                    }
                    return;
                }
                timer ++;

                angle += rotation / 10f;
                // percent reaches 1 after maxtime updates, for example 50 updates for a time of
                // 50. A time of 0 makes the step infinite, so the effect is deleted on its first
                // update.
                percent += 1f / maxtime;
                if (percent >= 1)
                {
                    delete = true;
                }
            }
        }
    }
}
