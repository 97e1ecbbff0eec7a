/*
 * Runs the interior phase of the FortressVirs boss fight, where the player is shut inside a fixed
 * rectangle with a crystal core behind a glass wall. LoadInside resets the boss's attack state,
 * creates the core at the rectangle's centre and moves the player there. UpdateInside then runs
 * each frame while inside. It clamps the player and any controlled enemy into the rectangle and
 * plays the glass-break and core cutscene. Once insidepercent reaches 1 it restores the outside
 * scene, hands the boss to the player and starts the robot fight. GetInsideRect is the shared
 * geometry for the clamps, spawn points, hitboxes and DrawCutscene's bars, so all of them move
 * with the boss's position. Damage lets only the glass be hit while inside, and scales and
 * forwards hits otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class FortressVirs : Enemy
        {
            /// <summary>
            /// Sets up the interior: the boss is first pulled left so its screen x is at most
            /// playwidth - 400. For example, with playwidth 1280, camera 500 and position.X 1500,
            /// the screen x of 1000 exceeds 880, so position.X becomes 1380. This must happen
            /// before GetInsideRect is read, since the rectangle is derived from position.
            /// </summary>
            void LoadInside()
            {
                noarrows = true;
                if (position.X - camera > playwidth - 400)
                {
                    position.X = playwidth - 400 + camera;
                }
                // Resets attack, laser and cutscene state so a repeated entry starts from the same
                // point; clearing the collision lists leaves the boss without hitboxes until
                // UpdateInside rebuilds the glass column.
                attack = Attack.None;
                attacktimer = 0;
                gatepercent = 0;
                charginglaser = false;
                laserchargetime = 0;
                collisionradius.Clear();
                collisionoffset.Clear();
                // Invincible only for this frame: UpdateInside turns it off while the glass is
                // intact and back on once the glass breaks.
                invincible = true;
                isInside = true;
                faceBroken = false;
                glassbroken = false;
                glassbreakpercent = 0;
                corecutscene = false;
                corecutscenetimer = 0;
                DrawOnBottom();
                Rectangle rect = GetInsideRect();
                // Each wall below is built from the interior rectangle grown by thickness: top and
                // bottom span rect.Width + 40, the sides span rect.Height, all shifted by -camera;
                // the tile each call returns is then removed from specialobjects.
                int thickness = 20;
                //for endurance
                if (Main.Checkpoint.name == "" && !IsLevel(mission, "superpopper"))
                {
                    specialobjects.Remove(CreateMetalGround(new Rectangle(rect.X - thickness - camera, rect.Y - thickness, rect.Width + thickness * 2, thickness), true));
                    specialobjects.Remove(CreateMetalGround(new Rectangle(rect.X - thickness - camera, rect.Bottom, rect.Width + thickness * 2, thickness), true));
                    specialobjects.Remove(CreateMetalGround(new Rectangle(rect.X - thickness - camera, rect.Y, thickness, rect.Height), true));
                    specialobjects.Remove(CreateMetalGround(new Rectangle(rect.Right - camera, rect.Y, thickness, rect.Height), true));
                }
                // Interior look: no ground texture, cave foreground, dark lighting; these are set
                // back to ground 0, Brick and Normal when the phase ends.
                bg.groundtexnum = -1;
                bg.fgtype = ForegroundType.Cave;
                bg.lightingtype = LightingType.Dark;
                secondphase = false;
                shotrathiscycle = false;
                armrotationback = 0f;
                armrotationfront = 0f;
                // nextversion starts equal to version; SpawnEnemy later overwrites it depending on
                // the slot spawned.
                nextversion = version;
                // The core takes over the boss's hitpoints, maximum and combo thresholds, and goes
                // into health bar slot 0, so the bar continues from the boss's current health.
                core = new FortressVirsCrystal(0, 0, new Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y), false, tex[2]);
                core.hitpoints = hitpoints;
                core.hitpointmax = hitpointmax;
                core.bosscombothreshold = bosscombothreshold;
                core.bosscombothresholddrain = bosscombothresholddrain;
                healthbardisplay[0] = core;
                core.name = name;
                zoomtarget = 1f;
                zoomspeed = 1f;
                // Every enemy and player shot is flagged for deletion so nothing in flight carries
                // into the interior.
                for (int i = 0; i < enemyshots.Count(); i++)
                {
                    enemyshots[i].delete = true;
                }
                for (int i = 0; i < playershots.Count(); i++)
                {
                    playershots[i].delete = true;
                }
                // Spawn point is 40 px right of the rectangle's left edge on its bottom line.
                player.SetSpawnPosition(new Vector2(rect.X + 40, rect.Bottom));
                insidesound = Sound.Play("tank", 0, 0, false, Vector2.Zero, true);
            }

            /// <summary>
            /// Per-frame interior logic. Its stages are chosen from glassbroken,
            /// core.shatterpercent and insidepercent, and it ends by switching back to the outside
            /// fight once insidepercent reaches 1.
            /// </summary>
            void UpdateInside()
            {
                // The walking loop sound is stopped, and the arm sound levels fall by 0.1 per
                // frame, so from 1 they reach the 0 floor in 10 frames.
                if (legsound != null)
                {
                    legsound.Stop();
                    legsound = null;
                }
                armsoundlpercent -= 0.1f;
                armsoundrpercent -= 0.1f;
                if (armsoundlpercent < 0)
                {
                    armsoundlpercent = 0;
                }
                if (armsoundrpercent < 0)
                {
                    armsoundrpercent = 0;
                }
                // Clamp the player to the interior; the bottom allows 8 px of slack below the
                // rectangle.
                Rectangle rect = GetInsideRect();
                if (player.position.X < rect.X)
                {
                    player.position.X = rect.X;
                }
                if (player.position.X > rect.Right)
                {
                    player.position.X = rect.Right;
                }
                if (player.position.Y < rect.Y)
                {
                    player.position.Y = rect.Y;
                }
                if (player.position.Y > rect.Bottom + 8)
                {
                    player.position.Y = rect.Bottom + 8;
                }
                // A controlled enemy is checked against two margins: pullrect is 5 px bigger than
                // the interior and farrect 30 px bigger. If it is outside pullrect it is stepped
                // one unit at a time toward the centre until it is back inside. If it was also
                // outside farrect, the target shrinks to the rectangle inset by 20 px and the
                // player's spawn point follows it. Example: an interior spanning x 100..530 and an
                // enemy at x 540 gives pullrect 95..535 (outside) and farrect 70..560 (inside), so
                // it is nudged about 5 px left.
                if (player.enemycontrolling != null)
                {
                    Rectangle pullrect = rect;
                    pullrect.Inflate(5, 5);
                    Rectangle farrect = rect;
                    farrect.Inflate(30, 30);
                    bool contain = false;
                    if (!farrect.Contains(new Point((int)player.enemycontrolling.position.X, (int)player.enemycontrolling.position.Y)))
                    {
                        contain = true;
                    }
                    if (!pullrect.Contains(new Point((int)player.enemycontrolling.position.X, (int)player.enemycontrolling.position.Y)))
                    {
                        if (contain)
                        {
                            pullrect = rect;
                            pullrect.Inflate(-20, -20);
                        }
                        Vector2 unit = new Vector2(pullrect.Center.X, pullrect.Center.Y) - player.enemycontrolling.position;
                        // Normalizing a zero-length vector yields NaN, so the step falls back to
                        // pointing left.
                        unit.Normalize();
                        if (float.IsNaN(unit.X))
                        {
                            unit = new Vector2(-1, 0);
                        }
                        // Each pass moves about one pixel along the unit vector toward the target
                        // centre, so the loop ends once the integer point lands inside pullrect.
                        while (!pullrect.Contains(new Point((int)player.enemycontrolling.position.X, (int)player.enemycontrolling.position.Y)))
                        {
                            player.enemycontrolling.position += unit;
                        }
                        if (contain)
                        {
                            // Sets the spawn point so that the player's centre lands on the
                            // controlled enemy's corrected position.
                            player.SetSpawnPosition(player.position - player.positioncenter() + player.enemycontrolling.position);
                        }
                    }
                }
                // Once broken, the glass animation advances 1/120 per frame; after it passes 1
                // (121 frames) the core becomes damageable, while the boss itself stays invincible
                // so hits go to the core.
                if (glassbroken)//broken glass
                {
                    glassbreakpercent += 1 / 120f;
                    if (glassbreakpercent > 1)//when glass is fully shattered
                    {
                        core.invincible = false;
                    }
                    invincible = true;
                }
                else
                {
                    // With the glass intact the boss takes hits and the player cannot pass 80 px
                    // left of the centre, where the glass stands; the same limit is forced on a
                    // controlled enemy.
                    invincible = false;
                    if (player.position.X > rect.Center.X - 80)
                    {
                        player.position.X = rect.Center.X - 80;
                        player.touchingwall = true;
                        if (player.enemycontrolling != null)
                        {
                            player.enemycontrolling.position.X = rect.Center.X - 80;
                        }
                    }
                    // Rebuilds the glass hitbox every frame as 15 circles of radius 50, spaced 30
                    // px apart from 210 px above to 210 px below the centre. The offsets are
                    // relative to position, so they are recomputed each frame.
                    collisionradius.Clear();
                    collisionoffset.Clear();
                    for (int i = -7; i <= 7; i++)
                    {
                        collisionradius.Add(50);
                        collisionoffset.Add(new Vector2(rect.Center.X, rect.Center.Y + i * 30) - position);
                    }
                }
                // Every enemy except the boss, the core, Konthet and a player-controlled enemy is
                // frozen with donothing; the exit step uses that flag to pick which enemies to
                // release.
                for (int i = 0; i < enemies.Count(); i++)
                {
                    if (!(enemies[i] is FortressVirs) && enemies[i] != core && !(enemies[i] is Konthet) && !enemies[i].IsControlled())
                    {
                        enemies[i].donothing = true;
                    }
                    // While the core lives, each Konthet is kept inside the interior inset by 5 px
                    // by moving it to where the line from the core to it crosses that box, and it
                    // drifts up 0.5 px per frame while within 120 px of the bottom.
                    if (enemies[i] is Konthet)
                    {
                        if (core != null && !core.dead)
                        {
                            Rectangle keeprect = GetInsideRect();
                            keeprect.Inflate(-5, -5);
                            if (!keeprect.Contains((int)enemies[i].position.X, (int)enemies[i].position.Y))
                            {
                                enemies[i].position = GetPointWhereLineIntersectsRectangle(keeprect, core.position, enemies[i].position, 0);
                            }
                            if (enemies[i].position.Y > keeprect.Bottom - 120)
                            {
                                enemies[i].position.Y -= 0.5f;
                            }
                        }
                    }
                }
                if (camerafocuspoints != null)
                {
                    for (int i = 0; i < 4; i++)//so the camera zooms centred
                    {
                        // The interior centre is added four times per frame, weighting the camera
                        // focus toward it.
                        camerafocuspoints.Add(new Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y));
                    }
                }
                // core.shatterpercent drives the ending. From 1 upward, and only while the player
                // controls an enemy, it rises 1/120 per frame and ends the level at 2, after about
                // 120 frames. Above 0.6 without a controlled enemy the riding cutscene runs. Below
                // that, riding is reset.
                if (core.shatterpercent >= 1 && player.enemycontrolling != null)
                {
                    core.shatterpercent += 1 / 120f;
                    if (core.shatterpercent >= 2)//end level
                    {
                        levelendtimer = 10000;
                        killsthisround = totalenemies;
                    }
                }
                else if (core.shatterpercent > 0.6f)//rubble mode
                {
                    if (player.enemycontrolling == null)
                    {
                        // The ride line is 150 px below the interior centre. Riding starts when
                        // the player is falling within 50 px of the centre horizontally and
                        // between 2 px above and 15 px below that line. After that the player is
                        // pinned 2 px below it each frame with control removed.
                        float riderange = GetInsideRect().Center.Y + 150;
                        if (riding || (Math.Abs(player.position.X - rect.Center.X) < 50 && player.position.Y > riderange - 2 && player.position.Y < riderange + 15 && player.yspeed > 0))
                        {
                            player.position.Y = riderange + 2;
                            player.onground = true;
                            player.ridingtime = 2;
                            player.yspeed = 1;
                            riding = true;
                            player.control = false;
                            player.target = player.positioncenter();
                            player.running = false;
                            corecutscene = true;
                            // When the timer equals brickheight the player jumps with yspeed -10.
                            // From then on they walk 1 px per frame toward the centre until within
                            // 2 px.
                            if (corecutscenetimer == brickheight)
                            {
                                Sound.Play("step2", 0.9f, 1f);
                                Sound.Play("stepdouble", 0.9f, 1f);
                                player.SetPlayerAnim(3);
                                player.yspeed = -10f;
                                player.forcefulljump = true;
                            }
                            if (corecutscenetimer >= brickheight && Math.Abs(player.position.X - rect.Center.X) > 2)//walk towards the core
                            {
                                player.position.X += Math.Sign(rect.Center.X - player.position.X);
                            }
                            else//stop and sit down
                            {
                                player.running = true;
                            }
                            // Because Y is re-pinned every frame above, this is an absolute lift,
                            // not an accumulating one. It starts after frame 59: at timer 79,
                            // percent 0.5 gives sin(0.35π)·130 ≈ 116 px; from timer 99 percent is
                            // capped at 1, giving sin(0.7π)·130 ≈ 105 px, so the player rises and
                            // settles slightly.
                            float percent = (corecutscenetimer - 59) / 40f;
                            if (percent > 0)
                            {
                                player.position.Y -= (float)Math.Sin(Math.Min(percent, 1) * MathHelper.Pi * 0.7f) * 130;
                                player.onground = false;
                                player.ridingtime = 0;
                            }
                            if (corecutscenetimer == 100)
                            {
                                Sound.Play("shing", 0.2f);
                                Sound.Play("hixant", 1f, -1f);
                                ScreenFlash(0.5f, 30);
                            }
                            // From frame 100 the power-up runs. powerf stays 1 until frame 200,
                            // then falls linearly to 0 at frame 380; for example, frame 290 gives
                            // 1 - 90/180 = 0.5.
                            if (corecutscenetimer >= 100)
                            {
                                const float dur = 300;
                                float powerf = 1;
                                if (corecutscenetimer > 200)
                                {
                                    powerf = 1 - (corecutscenetimer - 200) / 180f;
                                }
                                // While powerf is positive, sounds repeat every 20 and 6 frames
                                // with pitch rising over the 300-frame dur, explosions swell with
                                // a sine pulse and the player bobs up to 4 px.
                                if (powerf > 0)
                                {
                                    if (corecutscenetimer % 20 == 0)
                                    {
                                        Sound.Play("sun", 0.5f, -0.5f + (corecutscenetimer - 100) / dur);
                                    }
                                    if (corecutscenetimer % 6 == 0)
                                    {
                                        Sound.Play("swosh", (corecutscenetimer - 100) / dur + 0.5f, -1f + (corecutscenetimer - 100) / 200f);
                                    }
                                    BigExplosion(player.positioncenter(), 3, powerf * (float)Math.Sin((corecutscenetimer - 100) * 0.03f) + (corecutscenetimer - 100) / dur, MathHelper.Lerp(powerf, 1, 0.5f) * Math.Min((corecutscenetimer - 100) / 600f + 0.2f, 1) * 0.1f, Color.Yellow);
                                    player.SetPlayerAnim(45);
                                    player.position.Y += (float)Math.Sin((corecutscenetimer - 100) * 0.1f) * 4;
                                }
                                else
                                {
                                    if (corecutscenetimer % 20 == 0)
                                    {
                                        Sound.Play("sun", 0.5f, (corecutscenetimer - 380) / dur);
                                    }
                                    if (corecutscenetimer % 4 == 0)
                                    {
                                        Sound.Play("shine", (corecutscenetimer - 380) / dur + 0.3f, (corecutscenetimer - 380) / dur);
                                    }
                                    if (corecutscenetimer % 190 == 0)
                                    {
                                        Sound.Play("lightning", 0.5f, (float)rand.NextDouble() / 2 + 0.5f);
                                    }
                                    // Frame 380 marks the second stage: a long flash, and a looped
                                    // arm sound started at volume 0.
                                    if (corecutscenetimer == 380)
                                    {
                                        ScreenFlash(0.7f, 120);
                                        Sound.Play("hixant", 1f, 1f);
                                        Sound.Play("lasercharge", 0.5f, -0.8f);
                                        armsoundl = Sound.Play("hixant", 0, -1f);
                                    }
                                    // That sound's volume ramps to full over 30 frames, and its
                                    // pitch climbs from -0.5 by 1/120 per frame, reaching about
                                    // 0.83 at frame 540.
                                    if (armsoundl != null)
                                    {
                                        armsoundl.Volume = Sound.soundvolume * Math.Min((corecutscenetimer - 380) / 30f, 1);
                                        armsoundl.Pitch = Math.Min((corecutscenetimer - 380) / 120f - 0.5f, 1);
                                    }
                                    BigExplosion(player.positioncenter(), 2, 0.1f, 0.1f, Color.Yellow);
                                    player.drawbelowenemies = true;
                                    player.SetPlayerAnim(67);
                                    ShakeScreen(2, 10f);
                                    // Four beam particles per frame alternate up and down; speed
                                    // is 250 divided by lifetime, so speed times lifetime is
                                    // always 250 px, for example life 10 gives 25 px per frame.
                                    for (int i = 0; i < 4; i++)//laser
                                    {
                                        ParticleSp p = new ParticleSp(ParticleSpType.PlasmaWind);
                                        p.position = player.positioncenter() + new Vector2(RandUnit() * 20, 0);
                                        p.position2 = p.position;
                                        int laserlife = rand.Next(10, 20);
                                        p.speed = new Vector2(0, 250f / laserlife);
                                        if (i % 2 == 0)
                                        {
                                            p.speed.Y *= -1;
                                        }
                                        p.deletetime = laserlife / 2;
                                        p.deletespeed = 2f / laserlife;
                                        p.endparticle = false;
                                        p.customlasercolor = true;
                                        p.colortarget = new Color(0, 0, 1f, 0.5f);
                                        p.particlepercent = 0;
                                    }
                                }
                                // A wind particle is emitted every frame from frame 100. While
                                // powerf is positive its horizontal speed is scaled by
                                // max(2·powerf - 1, 0), so once powerf drops below 0.5 (after
                                // frame 290) the wind blows only vertically.
                                ParticleSp windparticle = new ParticleSp(ParticleSpType.PlasmaWind);
                                windparticle.position = player.positioncenter();
                                windparticle.position2 = windparticle.position;
                                windparticle.speed = AngleToVector(RandAngle()) * RandUnit() * new Vector2(30, 60) / 5;
                                if (powerf > 0)
                                {
                                    windparticle.speed.X *= Math.Max(powerf * 2 - 1, 0);
                                }
                                windparticle.speed2 = windparticle.speed / 2;
                                windparticle.deletetime = rand.Next(30, brickheight);
                                windparticle.endparticle = false;
                                windparticle.customlasercolor = true;
                                windparticle.colortarget = new Color(0, 0, 1f, 1f);
                                new Particle(player.positioncenter(), AngleToVector(RandAngle()) * RandUnit() * 7, 2, 4, 0, Color.White, Color.Yellow, RandUnit() * 10, rand.Next(30, brickheight));
                            }
                            // At frame 540 the fade-out is requested and the arm sound reference
                            // is dropped.
                            corecutscenetimer++;
                            if (corecutscenetimer >= 540)
                            {
                                insidefade = true;
                                armsoundl = null;
                            }
                        }
                    }
                }
                else
                {
                    riding = false;
                }
                // The exit, once insidepercent reaches 1, restores the outside fight: zoom, music
                // (except in superpopper), lighting and the boss 300 px left of the screen's right
                // edge.
                if (insidepercent >= 1)
                {
                    zoomtarget = 0.9f;
                    zoomspeed = 1;
                    if (!IsLevel(mission, "superpopper"))
                    {
                        Sound.MusicPlay(6,1,1,true,400);
                    }
                    insidefade = false;
                    int thickness = 80;
                    // An 80 px-thick tile covering the interior plus margin is used only to clear
                    // the terrain under that area, then marked deleted.
                    if (Main.Checkpoint.name == "" && !IsLevel(mission, "superpopper"))//for endurance
                    {
                        Main.SpecialTile s = CreateMetalGround(new Rectangle(rect.X - thickness - camera, rect.Y - thickness, rect.Width + thickness * 2, rect.Height + thickness * 2), true);
                        Main.ClearTerrainUnderMetalGround(specialobjects.IndexOf(s));
                        s.deleted = true;
                    }
                    position.X = playwidth - 300 + camera;
                    isInside = false;
                    flagdeploypercent = 1;
                    particlesspecial.Clear();
                    // All particles except Tentacle are removed.
                    for (int i = 0; i < particles.Count(); i++)
                    {
                        if (!(particles[i] is Tentacle))
                        {
                            particles[i].delete = true;
                        }
                    }
                    frame = 0;
                    // Enemies frozen inside are released, except Virs, which are removed. Every
                    // other enemy apart from the boss is removed, including the core and any
                    // controlled enemy, since those were never frozen.
                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        if (enemies[i].donothing)
                        {
                            enemies[i].donothing = false;
                            if (enemies[i] is Virs)
                            {
                                enemies[i].deleteimmediately = true;
                            }
                        }
                        else if (enemies[i] != this)
                        {
                            enemies[i].deleteimmediately = true;
                        }
                    }
                    for (int i = 0; i < enemyshots.Count(); i++)
                    {
                        enemyshots[i].delete = true;
                    }
                    for (int i = 0; i < playershots.Count(); i++)
                    {
                        playershots[i].delete = true;
                    }
                    // The player now controls the boss itself, with 1000 hitpoints and raised
                    // arms.
                    player.enemycontrolling = this;
                    hitpointmax = 1000;
                    hitpoints = 1000;
                    armrotationfront = -0.4f;
                    armrotationback = -0.7f;
                    healthbardisplay[0] = null;
                    bg.groundtexnum = 0;
                    bg.fgtype = ForegroundType.Brick;
                    bg.lightingtype = LightingType.Normal;
                    // Except in the superpopper level, a GigaDengrahx is created at the boss's
                    // position and the RobotFight checkpoint is set.
                    if(!(mission > 0 && mission <= levels.Length && levels[mission - 1] == "superpopper"))
                    {
                        GigaDengrahx robot = new GigaDengrahx(0, 0, position, true);
                        Checkpoint.Create("RobotFight");
                    }
                    marathonfulldeath = true;
                    killsthisround++;
                    healthbardisplay[0] = null;
                }
            }
            /// <summary>
            /// Interior box is 430×440 with its top-left at (position.X - 165, position.Y - 570).
            /// For example, position (1000, 700) gives a box at (835, 130) with its centre at
            /// (1050, 350).
            /// </summary>
            Rectangle GetInsideRect()
            {
                int width = 430;
                int height = 440;
                return new Rectangle((int)position.X - width / 2 + 50, (int)position.Y - height / 2 - 350, width, height);
            }
            /// <summary>
            /// Picks the enemy from a five-slot cycle on enemiesspawned. When version &gt; 0 and
            /// more than two have spawned, slot 1 is skipped by moving to slot 2 and counting an
            /// extra spawn. For example, version 1 with enemiesspawned 6 spawns a Gehligrukai and
            /// leaves the count at 8. spawnnum keeps the count from before that skip.
            /// </summary>
            void SpawnEnemy(Vector2 pos)
            {
                Sound.Play("teleport", 1f, 1f, true, pos, false, true);
                Enemy e;
                int spawnnum = enemiesspawned;
                int cycleslot = enemiesspawned % 5;
                if (cycleslot == 1 && version > 0 && enemiesspawned > 2)
                {
                    enemiesspawned++;
                    cycleslot++;
                }
                // nextversion is reset here and set again only by slots 3 and 4.
                nextversion = 0;
                if (cycleslot == 0)//exchikke
                {
                    if (version == 0)
                    {
                        e = new Exchikke(0, 0, pos, true);
                    }
                    else
                    {
                        e = new Exchikke(1, 0, pos, true);
                    }
                }
                else if (cycleslot == 1)//thremnat
                {
                    if (version == 0)
                    {
                        e = new Thremnat(0, 0, pos, true);
                        e.position.Y = pos.Y;
                        e.spawning = false;
                    }
                    else
                    {
                        // The Virs variant is placed at a fixed height 110 px above the screen
                        // bottom threshold instead of the given y.
                        pos.Y = playheight - screenbottomthreshold - 110;
                        e = new Virs(0, 0, pos, true);
                    }
                }
                else if (cycleslot == 2)//grukai
                {
                    e = new Gehligrukai(1, 0, pos, true, false);
                    e.weapondrop = 5;//gassprayer
                    e.weapondrop2 = -1;
                }
                else if (cycleslot == 3)//thremnat 2
                {
                    nextversion = 2;
                    e = new Thremnat(0, 0, pos, true);
                    e.weapondrop = 5;//gassprayer
                    e.weapondrop2 = -1;
                    e.position.Y = pos.Y;
                    e.spawning = false;
                }
                else//vopila
                {
                    if (version > 0)
                    {
                        nextversion = 1;
                    }
                    else
                    {
                        nextversion = 0;
                    }
                    e = new Vopila(0, 0, pos, true);
                    e.weapondrop = 9;//gas pistol
                    e.ammodrop = maxammo / 4;
                    e.weapondrop2 = -1;
                }
                // Every spawn gets half its hitpoints (integer division), no ammo chance, and
                // keeps updating off screen; it is marked to drop a weapon only when weapondrop is
                // non-negative.
                e.hitpoints /= 2;
                e.hitpointmax /= 2;
                if (e.weapondrop >= 0)
                {
                    e.willdropweapon = true;
                }
                e.ammochance = 0;
                e.processoffscreen = true;
                // Spawns whose count before the skip ends in 6 (6, 16, 26…) carry a 30-point
                // health drop with chance 100.
                if (spawnnum % 10 == 6)
                {
                    e.healthchance = 100;
                    e.healthdrop = 30;
                }
                enemiesspawned++;
            }
            /// <summary>
            /// Returns leg and body offsets. num 0 is the body: a bob of up to 30 px up, lowered by
            /// fortresspercent·165 and jumpcharge·120. num -1 and 1 are opposite legs swinging ±80
            /// px, each lifting up to 60 px in alternate halves of the cycle. num 2 builds on num
            /// 0; any other num gives zero.
            /// </summary>
            Vector2 GetLegPos(int num)
            {
                Vector2 pos = Vector2.Zero;
                if (num == 2)
                {
                    // Adds armheightfront on both axes plus (-80, 360) scaled by fortresspercent.
                    return GetLegPos(0) + new Vector2(armheightfront, armheightfront) + new Vector2(-80, 360) * fortresspercent;
                }
                else if (num == 0)
                {
                    pos.Y = Math.Abs(TriangleWaveSin(legposition * (float)Math.PI + (float)Math.PI)) * -30;
                    pos.Y += (fortresspercent) * 165;
                    pos.Y += jumpcharge * 120;
                    pos = TruncVector(pos);
                }
                else if (num == -1)
                {
                    pos.X = TriangleWaveCos(legposition * (float)Math.PI) * 80;
                    pos.Y = MathHelper.Clamp(TriangleWaveSin(legposition * (float)Math.PI + (float)Math.PI), 0, 1) * -60;
                    pos = TruncVector(pos);
                }
                else if(num == 1)//right leg
                {
                    pos.X = TriangleWaveCos(legposition * (float)Math.PI) * -80;
                    pos.Y = MathHelper.Clamp(TriangleWaveSin(legposition * (float)Math.PI + (float)Math.PI), -1, 0) * 60;
                    pos = TruncVector(pos);
                }
                return pos;
            }
            /// <summary>
            /// While insidepercent is positive, draws four black bars closing in on a centre point:
            /// the interior centre while inside, otherwise 50 px left of and 350 px above the boss.
            /// Bar width is 200 + 700·insidepercent, capped at 800, which leaves a gap of 1600 -
            /// 2·width. For example, 0.5 gives width 550 and a 500 px gap; from about 0.857 the gap
            /// is closed.
            /// </summary>
            public override void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
            {
                if (insidepercent > 0)
                {
                    // Alpha grows at 1.2 times insidepercent, so the bars darken faster than they
                    // close.
                    Color drawColor = new Color(0, 0, 0, insidepercent * 1.2f);
                    int width = 800;
                    int widthmin = (int)(insidepercent * 700f) + 200;
                    if(widthmin > width)
                    {
                        widthmin = width;
                    }
                    int x;
                    int y;
                    if (isInside)
                    {
                        Rectangle rect = GetInsideRect();
                        x = (int)(rect.Center.X * camerazoom);
                        y = (int)((GetInsideRect().Center.Y - cameray) * camerazoom);
                    }
                    else
                    {
                        x = (int)((position.X - 50)* camerazoom);
                        y = (int)((position.Y - 350 - cameray) * camerazoom);
                    }
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    spriteBatch.Draw(whitepixel, new Rectangle(x - width, 0, widthmin, screenheight), drawColor);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, y - width, screenwidth, widthmin), drawColor);


                    spriteBatch.Draw(whitepixel, new Rectangle(x + width - widthmin, 0, width, screenheight), drawColor);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, y + width - widthmin, screenwidth, width), drawColor);
                    spriteBatch.End();
                }
            }
            /// <summary>
            /// Damage passes through a chain of integer-truncated scalings. For example, 30 from a
            /// shot typed [0, 5] (the gas pistol branch) becomes 40 after ÷0.75, then 26 after the
            /// general ÷1.5. Dying, the finishing move, victory and stomp hits always miss.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (attack == Attack.Dying || finishingmovepercent > 0 || attack == Attack.Victory)
                {
                    return DamageRet.Miss;
                }
                if (player.enemycontrolling != null && player.enemycontrolling is GigaDengrahx)//easier if different damage values
                {
                    damage /= 5;
                }
                // Each shottype check is guarded by Length or Contains, so an empty array skips
                // every weapon scaling.
                if (shottype.Length > 0 && shottype[0] == 10)//stun gun
                {
                    damage /= 2;
                }
                if (shottype.Length == 1 && shottype[0] == 5)//gas sprayer
                {
                    damage = (int)(damage * 0.7f);
                }
                if(shottype.Length > 0 && shottype.Contains(0) && shottype.Contains(5))//gas pistol
                {
                    damage = (int)(damage / 0.75f);
                }
                else if (shottype.Length > 0 && shottype.Contains(9))//gas gun
                {
                    damage = (int)(damage / 1.5f);
                }
                damage = (int)(damage / 1.5f);
                // During the second phase, damage is halved unless a shot already landed this
                // cycle or the face is broken.
                if (secondphase && shotrathiscycle == false && !faceBroken)
                {
                    damage /= 2;
                }
                if (CheckCollisionInfo("virs") > 0) //shield
                {
                    damage /= 4;
                }
                if (CheckCollisionInfo("stomp") > 0)
                {
                    return DamageRet.Miss;
                }
                // Inside, only the glass reacts. It breaks on a kick that is not a stomp, or on
                // any hit while the player controls an enemy. Other hits just clang, and each of
                // these returns HitFull without changing hitpoints. Once broken, the boss always
                // misses so shots reach the core.
                if (isInside)
                {
                    if (!glassbroken)
                    {
                        // Negative shot ids are not recorded in hitby.
                        if (shotid >= 0)
                        {
                            hitby.Add(shotid);
                            hittime.Add(0);
                        }
                        if ((CheckCollisionInfo("kick") > 0 && CheckCollisionInfo("stomp") == 0) || player.enemycontrolling != null)
                        {
                            FreezeForFrames(5);
                            BigExplosion(hitposition, 20, 0f, 0.3f, Color.White);
                            glassbroken = true;
                            Sound.Play("shing", 1f, 1f);
                            Sound.Play("shing", 1f, 0.62f);
                            Sound.Play("glass2", 0.7f, 0.9f);
                            Sound.Play("sparkle", 1f, 1f);
                            Sound.Play("sparkle", 1f, 0.9f);
                            Sound.Play("konthetlaser", 1f, 1f);
                            // The player is knocked back at xspeed -10 with momentum damage, and a
                            // health pickup of 100, or 70 when version is 0, appears at the
                            // interior centre.
                            player.xmomentum = 1f;//so player doesn't slide into core
                            player.xmomentumdamage = true;
                            player.xspeed = -10;
                            if (version > 0)
                            {
                                Rectangle rect = GetInsideRect();
                                new Items.HealthPickup(new Vector2(rect.Center.X, GetInsideRect().Center.Y), 100);
                            }
                            else
                            {
                                Rectangle rect = GetInsideRect();
                                new Items.HealthPickup(new Vector2(rect.Center.X, GetInsideRect().Center.Y), 70);
                            }
                        }
                        else
                        {
                            Sound.Play("clang", 0.5f * hitintensity, Main.RandUnit() * 0.1f + 0.7f, true, hitposition);
                        }
                        return DamageRet.HitFull;
                    }
                    else
                    {
                        return DamageRet.Miss;
                    }
                }
                else
                {
                    // Outside, a positive-damage kick counts toward the kickvirs achievement
                    // before the normal damage path runs.
                    if (damage > 0)
                    {
                        if (CheckCollisionInfo("kick") > 0)
                        {
                            achievements.Add("kickvirs", 1);
                        }
                    }
                    return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                }
            }
            /// <summary>
            /// This override has an empty body, so drawing through this call does nothing.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {

            }
        }
    }
}
