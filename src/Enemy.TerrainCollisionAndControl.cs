/*
 * Positions enemies at spawn, resolves their hitboxes against terrain and platforms, routes player
 * input to a controlled enemy, builds display names and runs a timed explosion used while
 * despawning. FindSpawnPoint walks an outward spiral from the requested point and tests every
 * offset from GetPositionList against terrain, leaving its outcome in couldnotspawn.
 * StandardCollision probes the hitbox's top edge, bottom edge and both sides, calls the virtual
 * Hit* hooks that nudge position by a pixel per hit, and returns the fraction of probe points that
 * touched something; InWallCheck acts on that fraction. The Controlled* methods return input only
 * while this enemy is player.enemycontrolling and player.control is set. ExplodeDespawning is
 * meant to be called once per frame, counting spawnframe down and firing effects on fixed frames
 * until spawning is cleared.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Linq;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Enemy
        {
            /// <summary>
            /// Offsets from a candidate spawn point that must all be free of terrain; the base
            /// version returns one zero offset, so only the point itself is tested.
            /// </summary>
            public virtual List<Vector2> GetPositionList()
            {
                return new List<Vector2> { new Vector2(0, 0) };
            }
            /// <summary>
            /// Passes false, so in mission mode the terrain search still runs unless the editor is
            /// active.
            /// </summary>
            public Vector2 FindSpawnPoint(Vector2 spawnpoint)
            {
                return FindSpawnPoint(spawnpoint, false);
            }
            public Vector2 FindSpawnPoint(Vector2 spawnpoint, bool overrideifmissionmode)
            {
                // In mission mode the editor or the override flag returns the point unchanged with
                // couldnotspawn cleared and no terrain test at all.
                if (gamemode == GameMode.Mission)
                {
                    if (editmode || overrideifmissionmode)
                    {
                        couldnotspawn = false;
                        return spawnpoint;
                    }
                }
                // Search radius in pixels: 100 by default, 150 in mission mode and 300 for bosses;
                // the boss check comes last, so a boss in mission mode gets 300.
                int variationrange = 100;
                if (gamemode == GameMode.Mission)
                {
                    variationrange = 150;
                }
                if (isBoss)
                {
                    variationrange = 300;
                }
                couldnotspawn = false;
                List<Vector2> positionlist = GetPositionList();
                bool cancel;
                Vector2 current = new Vector2();
                float length = 0;
                float angle = 0;
                // The probe walks a spiral: each step adds 0.5 to the radius and 80 degrees to the
                // angle. Step 0 tests the spawn point itself, step 1 tests 0.5 pixels out at 80
                // degrees, step 2 tests 1 pixel out at 160 degrees, and a radius of 100 gives 200
                // steps before giving up.
                float angleincrease = MathHelper.ToRadians(80);
                while (length < variationrange)
                {
                    current.X = (float)Math.Cos(angle) * length;
                    current.Y = (float)Math.Sin(angle) * length;
                    // cancel stays true only if no offset hits terrain; the loop condition stops
                    // at the first blocked offset.
                    cancel = true;
                    for (int i = 0; cancel && i < positionlist.Count(); i++)
                    {
                        if(TerrainCheckCamera(spawnpoint + current + positionlist[i]))
                        {
                            cancel = false;
                        }
                    }
                    // The first spiral point whose offsets are all clear is returned, so the
                    // result is the earliest free spot along the spiral, not a random one.
                    if (cancel)
                    {
                        return spawnpoint + current;
                    }
                    length += 0.5f;
                    angle += angleincrease;
                }
                // No free spot inside the radius: the flag is set and the untouched request is
                // returned, so callers must read couldnotspawn to tell the two outcomes apart.
                couldnotspawn = true;
                return spawnpoint;
            }
            public void TransformEffect()
            {
                Sound.Play("sun", 1.0f, 1f, true, position);
                Sound.Play("weapon", 1.0f, 0.5f, true, position);
                Sound.Play("weapon", 1.0f, -1f, true, position);
                // Fourteen evenly spaced directions (360/14 degrees apart), hue k/14 around the
                // colour wheel; each direction gets a fast ring particle (speed 6) and a slow one
                // (speed 1) with a longer lifetime.
                for (int k = 0; k < 14; k++)
                {
                    new Particle(position, Main.AngleToVector(k * MathHelper.ToRadians(360f / 14)) * 6, 2, 2, 0f, Main.HSV(k / 14f, 0.5f, 1f, 1f), Color.Black, 0f, Main.rand.Next(20, 40));
                    new Particle(position, Main.AngleToVector(k * MathHelper.ToRadians(360f / 14)) * 1, 2, 2, 0f, Main.HSV(k / 14f, 0.5f, 1f, 1f), Color.Black, 0f, Main.rand.Next(40, 70));
                }
                // The two distortion particles use opposite angles and swap which colour slot
                // holds the distortion colour.
                new Particle(position, Vector2.Zero, 0, 0, 5, Main.GetDistortionColor((float)(Math.PI / 2), 1), Color.Black, 0f, 40, 7);
                new Particle(position, Vector2.Zero, 0, 5, 0, Color.Black, Main.GetDistortionColor((float)(-Math.PI / 2), 1), 0f, 40, 7);
            }
            /// <summary>
            /// Default behaviour: run the Hit* reactions, ignore platforms, and allow one push per
            /// top and side probe.
            /// </summary>
            public float StandardCollision(Rectangle rect, int resolution)
            {
                return StandardCollision(rect, resolution, true, false);
            }
            public float StandardCollision(Rectangle rect, int resolution, bool performactions, bool includeplatforms)
            {
                return StandardCollision(rect, resolution, performactions, includeplatforms, 1, 1);
            }
            /// <summary>
            /// Each probe point adds to exactly one counter, successchecks when it touched terrain
            /// or a slope and checks otherwise, so the result is the share of touching probes from
            /// 0 to 1. While HixantSucking reports true, no probe runs and no hook is called.
            /// </summary>
            public float StandardCollision(Rectangle rect, int resolution, bool performactions, bool includeplatforms, int topchecks, int sidechecks)
            {
                if (HixantSucking())
                {
                    return 0;
                }
                int successchecks = 0;
                int checks = 0;
                // Every other frame the world-space hitbox is queued for the debug overlay.
                if (displayhitboxes && totalframes % 2 == 0)
                {
                    hitboxesrect.Add(new Rectangle((int)position.X + rect.X, (int)position.Y + rect.Y, rect.Width, rect.Height));
                }
                //UP
                for (int i = rect.Left - (int)speed.X + 1; i <= rect.Right - (int)speed.X - 1; i += resolution)
                {
                    // topchecks is not restored between columns, so it is a budget for the whole
                    // top edge: with the default of 1, only the first touching column triggers
                    // HitTop and later columns count as misses.
                    int topchecksoriginal = topchecks;
                    while (TerrainCheckCamera(position + new Vector2(i, rect.Top)) && topchecks > 0)
                    {
                        if(performactions)
                        {
                            HitTop();
                        }
                        if (topchecksoriginal == topchecks)
                        {
                            successchecks++;
                        }
                        topchecks--;
                    }
                    if (topchecksoriginal == topchecks)
                    {
                        checks++;
                    }
                    // Bottom probes run only while moving down or being knocked down, so a rising
                    // enemy passes through platforms and ground from below.
                    if (speed.Y > 0 || knockback.Y > 0.1)
                    {
                        //PLATFORMS
                        if (includeplatforms)
                        {
                            // Outside mission mode the platform is also tested one playwidth to
                            // the right of the camera offset, covering a horizontally wrapping
                            // level.
                            int platformloop = 1;
                            if (gamemode != GameMode.Mission)
                            {
                                platformloop = 2;
                            }
                            for (int c = 0; c < specialobjects.Count(); c++)
                            {
                                if (specialobjects[c].type == 4)
                                {
                                    int ystart = 0;
                                    // With vertical looping the platform is tested in the copies
                                    // one playheight above and below, aligned to the playheight
                                    // band holding cameray.
                                    if (loopvertically)
                                    {
                                        ystart = 1;
                                    }
                                    for (int yy = -ystart; yy <= ystart; yy++)
                                    {
                                        for (int cl = 0; cl < platformloop; cl++)
                                        {
                                            Vector2 platformoffset = new Vector2(camera, 0);
                                            platformoffset.Y += yy * playheight;
                                            if (loopvertically)
                                            {
                                                int ycamera = cameray / playheight;
                                                platformoffset.Y += ycamera * playheight;
                                            }
                                            platformoffset.X += cl * playwidth;
                                            Vector2 platformpos1 = new Vector2(specialobjects[c].GetPlatformPos1().X, specialobjects[c].GetPlatformPos1().Y) + platformoffset;
                                            Vector2 platformpos2 = new Vector2(specialobjects[c].GetPlatformPos2().X, specialobjects[c].GetPlatformPos2().Y) + platformoffset;
                                            Vector2 platformlocation = position + new Vector2(i, rect.Bottom);
                                            // The foot point is shifted by whole playwidths until
                                            // it lies inside the platform's span, so a wrapped
                                            // copy of the enemy still lands on it.
                                            if (gamemode != GameMode.Mission)
                                            {
                                                while (platformlocation.X < platformpos1.X)
                                                {
                                                    platformlocation.X += playwidth;
                                                }
                                                while (platformlocation.X > platformpos2.X)
                                                {
                                                    platformlocation.X -= playwidth;
                                                }
                                            }
                                            if (speed.Y >= 0 && platformlocation.X > platformpos1.X && platformlocation.X <= platformpos2.X)
                                            {
                                                // Platform thickness that counts as a landing: 20
                                                // pixels, or 30 for platform types 1, 2 and 3.
                                                float platformsize = 20;
                                                if (specialobjects[c].platformtype == 1 || specialobjects[c].platformtype == 2 || specialobjects[c].platformtype == 3)
                                                {
                                                    platformsize = 30;
                                                }
                                                float platformy = specialobjects[c].GetPlatformHeight(platformlocation.X - platformoffset.X) + platformoffset.Y;
                                                // Landing requires the foot strictly inside the slab
                                                // below the surface height at that X, which the
                                                // platform computes in its own coordinates, hence
                                                // the offset is removed and added back.
                                                if (platformy < platformlocation.Y && platformy + platformsize > platformlocation.Y)
                                                {
                                                    if (breakplatforms)
                                                    {
                                                        // Type 2 is damaged as if it were type 1, then its
                                                        // type is restored; the X passed to DamagePlatform
                                                        // is mapped back into the platform's own
                                                        // coordinates.
                                                        short platformtypebefore = specialobjects[c].platformtype;
                                                        if (specialobjects[c].platformtype == 2)
                                                        {
                                                            specialobjects[c].platformtype = 1;
                                                        }
                                                        DamagePlatform(specialobjects[c], 20, platformlocation.X + (specialobjects[c].pos1.X - platformpos1.X));
                                                        specialobjects[c].platformtype = platformtypebefore;
                                                    }
                                                    // Puts the foot one pixel below the surface; the
                                                    // base HitPlatform then calls HitBottom, which lifts
                                                    // it one pixel. Example: foot at 205 with surface
                                                    // 200 moves the enemy up 4, and HitBottom takes it
                                                    // up 1 more, to 200.
                                                    position.Y += platformy - platformlocation.Y + 1;
                                                    HitPlatform(-1, platformy, Main.AngleTo(platformpos1, platformpos2));
                                                    // The flag makes the conveyor and platform motion
                                                    // apply at most once, not once per column or
                                                    // platform copy that lands.
                                                    if (!movedonconveyorinstandardcollision)
                                                    {
                                                        Vector2 asdf = (platformpos2 - platformpos1);
                                                        asdf.Normalize();
                                                        asdf *= specialobjects[c].conveyorspeed;
                                                        position += asdf * specialobjects[c].conveyordirection;
                                                        position += specialobjects[c].movedir;
                                                        movedonconveyorinstandardcollision = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //TERRAIN

                        int cc = 7;
                        // Each column may push up to 7 times; with the base HitBottom that lifts
                        // the enemy out of at most 7 pixels of ground per column.
                        while ((TerrainCheckCamera(position + new Vector2(i, rect.Bottom)) && cc > 0))
                        {
                            if (cc == 7)
                            {
                                successchecks++;
                            }
                            cc--;
                            // While this ArikanD is in its retreatlight action, the damage value
                            // of each terrain tile under its feet is zeroed.
                            if (this is ArikanD && (this as ArikanD).action == ArikanD.Action.retreatlight)
                            {
                                Vector2 ii = position + new Vector2(i, rect.Bottom);
                                byte woiw = TerrainCheckSpecific(new Vector2((float)Math.Round(ii.X - camera), ii.Y));
                                SpecialTile.damages[woiw] = 0;
                            }
                            if (performactions)
                            {
                                HitBottom();
                            }
                            else
                            {
                                // Without actions the position never changes, so the loop stops
                                // after the first hit instead of testing the same pixel 7 times.
                                cc = 0;
                            }
                        }
                        if (cc == 7)
                        {
                            checks++;
                        }
                    }
                }
                //SIDES
                for (int y = rect.Top + 1; y <= rect.Bottom; y += resolution)
                {
                    // Unlike topchecks, the side budget is reset for every row.
                    int checkscopy = sidechecks;
                    while (TerrainCheckCamera(position + new Vector2(rect.Left, y)) && checkscopy > 0)
                    {
                        // Rows more than 3 pixels above the bottom count as walls; the lowest rows
                        // count as slopes. Example: Bottom 20 makes rows 17 to 20 the slope zone.
                        if (y < rect.Bottom - 3)
                        {
                            if (performactions)
                            {
                                HitSide(-1);
                            }
                            if (checkscopy == sidechecks)
                            {
                                successchecks++;
                            }
                        }
                        else
                        {
                            // A slope hit counts only when moving toward that side; otherwise the
                            // touching pixel counts as a miss.
                            if (speed.X < 0)
                            {
                                if (performactions)
                                {
                                    HitSlope(-1);
                                }
                                if (checkscopy == sidechecks)
                                {
                                    successchecks++;
                                }
                            }
                            else
                            {
                                if(checkscopy == sidechecks)
                                {
                                    checks++;
                                }
                            }
                        }
                        checkscopy--;
                    }
                    if (checkscopy == sidechecks)
                    {
                        checks++;
                    }
                    checkscopy = sidechecks;
                    // The right side is tested once per row, not in a loop, so it gets at most one
                    // push per row whatever sidechecks is.
                    if (TerrainCheckCamera(position + new Vector2(rect.Right, y)) && checkscopy > 0)
                    {
                        if (y < rect.Bottom - 3)
                        {
                            if (performactions)
                            {
                                HitSide(1);
                            }
                            if (checkscopy == sidechecks)
                            {
                                successchecks++;
                            }
                        }
                        else
                        {
                            if (speed.X > 0)
                            {
                                if (performactions)
                                {
                                    HitSlope(1);
                                }
                                if (checkscopy == sidechecks)
                                {
                                    successchecks++;
                                }
                            }
                            else
                            {
                                if (checkscopy == sidechecks)
                                {
                                    checks++;
                                }
                            }
                        }
                        checkscopy--;
                    }
                    if (checkscopy == sidechecks)
                    {
                        checks++;
                    }
                }
                return (float)successchecks / (successchecks + checks);
            }
            public virtual void HitTop()
            {
                // Each reaction moves the enemy one pixel away from the contact; StandardCollision
                // relies on this to walk it out of terrain step by step.
                position.Y += 1f;
            }
            public virtual void HitBottom()
            {
                position.Y -= 1f;
            }
            public virtual void HitPlatform(int index, float platformy, float angle)
            {
                HitBottom();
            }
            public virtual void HitSide(int side)
            {
                // side is -1 for the left edge and 1 for the right, so the enemy moves toward the
                // opposite side.
                position.X -= side;
            }
            public virtual void HitSlope(int side)
            {
            }
            /// <summary>
            /// Probes a half-size box centred in the hitbox and clears terrain when at least a
            /// quarter of its probes are inside. Example: (-20,-20,40,40) becomes (-10,-10,20,20),
            /// and on a hit the terrain in the hitbox grown 4 pixels per side (48 by 48) is
            /// destroyed.
            /// </summary>
            public bool InWallCheck(Rectangle hitbox)
            {
                Rectangle hitbox2 = hitbox;
                hitbox2.Width = hitbox2.Width / 2;
                hitbox2.Height = hitbox2.Height / 2;
                hitbox2.X += hitbox2.Width / 2;
                hitbox2.Y += hitbox2.Height / 2;
                // Resolution 3 with no actions and no platforms, so this test never moves the
                // enemy.
                if (StandardCollision(hitbox2, 3, false, false) >= 0.25f)
                {
                    hitbox2 = hitbox;
                    hitbox2.Inflate(4, 4);
                    DestroyTerrainBox(position, hitbox2);
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Each Controlled* accessor returns 0 unless this enemy is the one being controlled
            /// and the player currently has control.
            /// </summary>
            public bool IsControlled()
            {
                return player.enemycontrolling == this;
            }
            public short ControlledLeft()
            {
                if(!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Left();
            }
            public short ControlledUp()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Up();
            }
            public short ControlledRight()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Right();
            }
            public short ControlledDown()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Down();
            }
            public short ControlledJump()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Jump();
            }
            public short ControlledShot1()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                // Each shot slot is the bitwise OR of a general button and the matching numbered
                // shot input, so either one fires.
                return (short)(input.ShotCurrent() | input.Shot(0));
            }
            public short ControlledShot2()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return (short)(input.SwitchL() | input.Shot(1));
            }
            public short ControlledShot3()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return (short)(input.SwitchR() | input.Shot(2));
            }
            public short ControlledShot4()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return (short)(input.ShotSuper() | input.Shot(3));
            }
            public short ControlledShotAny()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                // Only slots 1 to 3 are combined; ControlledShot4 is not part of this result.
                return (short)(ControlledShot1() | ControlledShot2() | ControlledShot3());
            }
            public short ControlledKick()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Melee();
            }
            public short ControlledDrop()
            {
                if (!IsControlled() || !player.control)
                {
                    return 0;
                }
                return input.Drop();
            }
            public enum RandShotInfoType
            {
                name,
                drop1,
                drop2,
                eventflags,
                shotdistance
            }
            /// <summary>
            /// Tells which versions of a type and subtype exist: version 0 is always true, and
            /// versions 1 and 2 are probed by spawning a throwaway enemy with nextversion set and
            /// checking whether it kept that version.
            /// </summary>
            public static bool[] GetEnemyVersions(int type, int subtype)
            {
                bool[] ver = new bool[3];
                ver[0] = true;
                for(int v = 1; v < 3; v++)
                {
                    nextversion = v;
                    Enemy enemy = SpawnAuto(type, subtype, 0, Vector2.Zero, true);
                    // i never increases, so this removes index 0 until the list is empty, clearing
                    // every enemy in the list, not only the probe.
                    for (int i = 0; i < enemies.Count();)
                    {
                        enemies.RemoveAt(i);
                    }
                    for (int i = 0; i < enemiesbottomlayer.Count();)
                    {
                        enemiesbottomlayer.RemoveAt(i);
                    }
                    // The probe must not stay referenced by the health bar display after the lists
                    // are cleared.
                    if (healthbardisplay[0] == enemy)
                    {
                        healthbardisplay[0] = null;
                    }
                    if (healthbardisplay[1] == enemy)
                    {
                        healthbardisplay[1] = null;
                    }
                    if (enemy.version == v)
                    {
                        ver[v] = true;
                    }
                }
                return ver;
            }
            public void ExplodeDespawning(bool isExploderExchikke, Color c1, ParticleSp.FireColor flamegraphic)
            {
                ExplodeDespawning(isExploderExchikke, c1, flamegraphic, 100, -2);
            }
            /// <summary>
            /// radius arrives as a percentage of the base size, so the default 100 gives a factor
            /// of 1 before the position-based multiplier is applied.
            /// </summary>
            public void ExplodeDespawning(bool isExploderExchikke, Color c1, ParticleSp.FireColor flamegraphic, float radius, int shotid)
            {
                radius /= 100;
                radius *= ExplosionSizeMult(position);
                // spawnframe falls by 2 per call, so the events at 18 and 12 fire only when it
                // starts at an even value; an odd start skips them. It also falls during stoptime,
                // which blocks those events.
                spawnframe -= 2;
                BurnVines(position, radius * 80);
                if (spawnframe == 18 && stoptime == 0)
                {
                    // Frame 18 creates the sphere explosion; frame 12 does the blast, damage and
                    // debris below.
                    new SphereExplosion(position, (int)(90 * radius), 20, (int)flamegraphic, 0, 0, this);
                }
                if (spawnframe == 12 && stoptime == 0)
                {
                    SunExplosion(position, radius * 120);
                    new ParticleIthirandh(position, 1, 7, 6);
                    CheckIfExplosionCreatesLavaPillar(position);
                    if (Randomized)
                    {
                        // shotdirection is -1 or 1, giving four shots 90 degrees apart tilted by
                        // 22.5 degrees: 22.5, 112.5, 202.5 and 292.5 for +1. Only the first shot
                        // gets the true flag.
                        int shotdirection = rand.Next(0, 2) * 2 - 1;
                        for (int k = 0; k < 4; k++)
                        {
                            PandemoniumShot(0, version, position, MathHelper.ToRadians(90 * k + shotdirection * 22.5f), k == 0);
                        }
                    }
                    Sound.Play("crash", 0.6f, RandUnit() * 0.5f - 0.5f, true, position);
                    ShakeScreen(50, 6);
                    // The debris particles are skipped when 200 or more particles already exist.
                    if (particles.Count() < 200)
                    {
                        new Particle(position, Vector2.Zero, 1, 1, 14, new Color((byte)100, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10f, 80, 1);
                        new Particle(position, Vector2.Zero, 3, 1, 14, new Color((byte)brickheight, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);
                    }
                    if (!Randomized)
                    {
                        DestroyTerrainCircle(position, (int)(90 * radius), (int)(20 * radius), 4);
                        int playerdamage = 25;
                        // Players take 25 damage from the blast, or 15 when the exploding enemy is
                        // a Tasbeht.
                        if (this is Tasbeht)
                        {
                            playerdamage = 15;
                        }
                        CollisionRadiusPlayer(position, (int)(90 * radius), playerdamage, false, false, 2, this);
                        // Living enemies are counted before and after the blast so that kills by
                        // this explosion can be measured.
                        int aliveenemiesbefore = 0;
                        foreach (Enemy enemy in enemies)
                        {
                            if (enemy.hitpoints > 0)
                            {
                                aliveenemiesbefore++;
                            }
                        }
                        int[] drops;
                        // A drop list of -3 is passed unless item spawning is disabled, in which
                        // case the list is empty.
                        if (donotspawnitems)
                        {
                            drops = new int[0];
                        }
                        else
                        {
                            drops = new int[] { -3 };
                        }
                        CollisionRadiusEnemy(position, (int)(100 * radius), 25, shotid, drops, false, 3, Vector2.Zero, 1, true, this, typeof(Maszylg));
                        BigExplosion(position, brickheight, 0.4f, 0.6f, c1);
                        int aliveenemiesafter = 0;
                        foreach (Enemy enemy in enemies)
                        {
                            if (enemy.hitpoints > 0)
                            {
                                aliveenemiesafter++;
                            }
                        }
                        // The achievement counts only when at least three enemies died in this
                        // blast, the exploding enemy is flagged as the exploder, and saving is
                        // allowed.
                        if (aliveenemiesafter <= aliveenemiesbefore - 3 && Cheats.AllowSave())
                        {
                            if (isExploderExchikke)
                            {
                                achievements.Add("exploder", 1);
                            }
                        }
                    }
                    else
                    {
                        BigExplosion(position, brickheight, 0.4f, 0.6f, c1);
                    }
                }
                if (spawnframe <= 12 && stoptime == 0)
                {
                    UpdateRandomShots();
                    position = Loop(position);
                    // In randomized mode the trailing fire is emitted only on frame 12 itself;
                    // otherwise it continues on every frame from 12 down.
                    if (!Randomized || spawnframe >= 12)
                    {
                        // Four fire particles per frame, scaled down once more than 200 particles
                        // exist. Example: 350 particles gives 4 × (1 − 150/300) = 2; 500 or more
                        // gives none. The float limit rounds up, so 2.4 still spawns three.
                        float particleamount = 4;
                        int excessparticles = particles.Count();
                        excessparticles -= 200;
                        if (excessparticles > 0)
                        {
                            particleamount *= 1 - excessparticles / 300f;
                        }
                        for (int k = 0; k < particleamount; k++)
                        {
                            float size = (float)rand.NextDouble() * 6;
                            ParticleSp fire = new ParticleSp(ParticleSpType.Fire);
                            float distance = rand.Next(0, 20);
                            float angle = MathHelper.ToRadians(rand.Next(0, 360));
                            fire.position = position;
                            fire.position.X += (float)Math.Cos(angle) * distance;
                            fire.position.Y += (float)Math.Sin(angle) * distance;
                            distance = (float)rand.NextDouble() * 3 + 1;
                            angle = MathHelper.ToRadians(rand.Next(0, 360));
                            fire.speed.X = (float)Math.Cos(angle) * distance * radius;
                            fire.speed.Y = (float)Math.Sin(angle) * distance * radius;
                            fire.scale = new Vector2(size, size) * radius;
                            fire.angle = angle;
                            fire.deletetime = rand.Next(1, 50);
                            fire.scaleadd = new Vector2(-size / rand.Next(10, 50));
                            fire.SetFireColor(flamegraphic);
                        }
                        new Particle(position, new Vector2(rand.Next(-10, 11) / 6f, rand.Next(-10, 11) / 6f) * radius, 0, 1, rand.Next(10, brickheight) / 10f, RandomColorHSV(0, 30, 0, 0.5f, 1, 1, 1), Color.Black, rand.Next(-10, 10), rand.Next(10, 35));
                        new Particle(position, new Vector2(rand.Next(-20, 21) / 2f, rand.Next(-20, 21) / 2f) * radius, 2, 3, 0, Color.White, Color.White, rand.Next(-10, 10), rand.Next(10, 55));
                    }
                }
                // Spawning ends only once the countdown is done and UpdateRandomShots returns
                // true, so the sequence can last past frame 0.
                if (spawnframe <= 0 && UpdateRandomShots())
                {
                    spawning = false;
                }
            }
            public virtual bool KilledPlayerCutscene()
            {
                return false;
            }
            /// <summary>
            /// Builds "prefix name" from the name tables, with the prefix chosen by enemytype % 3,
            /// then a Greek version suffix for versions above 0. Mission mode returns an empty
            /// string, and any exception, such as a failed parse or index, returns "---".
            /// </summary>
            public virtual string GetName()
            {
                try
                {
                    if (gamemode == GameMode.Mission)
                    {
                        return "";
                    }
                    bool showversion = true;
                    string name = EnemyNames[type];
                    if (EnemyNames2[type, enemytype % 3] != "")
                    {
                        name = EnemyNames2[type, enemytype % 3] + " " + name;
                    }
                    // Redirect rows match on base name and prefix and apply when version is at
                    // least the row's threshold, replacing the prefix; later matching rows
                    // override earlier ones. When version equals the threshold, the Greek suffix
                    // is dropped. Example: a row with threshold 1 gives version 1 the new prefix
                    // alone and version 2 the new prefix plus its suffix.
                    for (int r = 0; r < EnemyInfo.enemydatabaseredirectstrings.GetLength(0); r++)
                    {
                        int redirectversion = int.Parse(EnemyInfo.enemydatabaseredirectstrings[r, 3]);
                        if (EnemyNames[type] == EnemyInfo.enemydatabaseredirectstrings[r, 0] && EnemyNames2[type, enemytype % 3] == EnemyInfo.enemydatabaseredirectstrings[r, 1] && version >= redirectversion)
                        {
                            name = EnemyInfo.enemydatabaseredirectstrings[r, 2] + " " + EnemyNames[type];
                            if (version == redirectversion)
                            {
                                showversion = false;
                            }
                        }
                    }
                    if (version > 0)
                    {
                        if (showversion)
                        {
                            name = name + " " + Font.Greek(version);
                        }
                    }
                    return name;
                }
                catch (Exception)
                {
                    return "---";
                }
            }
            public virtual string GetTitle()
            {
                return " ";
            }
            /// <summary>
            /// One row of [type, enemytype]; overrides can return more rows for enemies built from
            /// several parts.
            /// </summary>
            public virtual int[,] GetComponentTypes()
            {
                int[,] components = new int[1, 2];
                components[0, 0] = type;
                components[0, 1] = enemytype;
                return components;
            }
            public virtual string[] GetAttackNames()
            {
                return new string[] { "Rocket Punch", "Super Mega Beam", "Gemini Destroyer" };
            }
            public virtual string GetUniqueAttackName()
            {
                return "Unique";
            }
            /// <summary>
            /// Zeroes the per-slot random shot counters of every enemy that has them; enemies with
            /// a null array are skipped.
            /// </summary>
            public static void ClearPandemoniumShots()
            {
                foreach (Enemy enemy in enemies)
                {
                    if (enemy.numrandomshots != null)
                    {
                        for (int i = 0; i < enemy.numrandomshots.Count(); i++)
                        {
                            enemy.numrandomshots[i] = 0;
                        }
                    }
                }
            }
            /// <summary>
            /// Name and flag pair.
            /// </summary>
            public struct EnemyProperty
            {
                public string name;
                public bool value;

                public EnemyProperty(string n, bool v) 
                {
                    name = n;
                    value = v;
                }
            }
            /// <summary>
            /// Shared by all enemies: when set, ExplodeDespawning fires random shots and skips
            /// terrain, player and enemy damage.
            /// </summary>
            public static bool Randomized = false;
            public static int Randomseed = 0;
            public static int randomsuperid = 0;
            public static int randomsuperid2 = 0;
            /// <summary>
            /// Set by GetEnemyVersions before each probe spawn and left at 2 afterwards.
            /// </summary>
            public static int nextversion = 0;
            public static int nextupgrade = 0;
            public static bool hardmodeallowdelta = false;
            public static bool hixantExists = false;
            public static bool hixantSucking = false;
            public static int nextminionshotid = 0;
            public float randomhue = -1;
            public int basespeed = 1;
            public int[] weapondroplist = new int[0];
            public int[] weapondropsublist = new int[0];
            public List<int> hitby = new List<int>();
            public List<int> hittime = new List<int>();
            public int type = -1;
            public int version = -1;
            /// <summary>
            /// Paired by index with collisionoffset: one circle of radius 25 at the enemy's origin
            /// by default.
            /// </summary>
            public List<int> collisionradius = new List<int> { 25 };
            public List<Vector2> collisionoffset = new List<Vector2> { Vector2.Zero };
            public int hitpoints = 20;
            public int effectsize = 16;
            public bool isEnemy = true;
            public float bosscombothresholddrain = 0.05f;
            public float bosscombothreshold = 0.95f;
            public bool arrow = true;
            public int weapondrop = -1;
            public int weapondrop2 = -1;
            /// <summary>
            /// Computed from maxammo when each enemy is created.
            /// </summary>
            public int ammodrop = maxammo / 2;
            public int healthchance = 10;
            public int healthdrop = 10;
            public int ammochance = 15;
            public int genericammodrop = maxammo / 8;
            public float aurasize = 1;
            public float auradirection = -1;
            public Vector2 targetoffset = Vector2.Zero;
            public float defensepercent = 1;
            public Vector2 hitfrom = Vector2.Zero;
            public int hitid = -1;
            public int[] lasthittype = new int[0];
            /// <summary>
            /// A downward component above 0.1 enables the bottom probes in StandardCollision even
            /// when speed.Y is not positive.
            /// </summary>
            public Vector2 knockback = Vector2.Zero;
            public float knockbackdecay = 0.05f;
            public bool spawning = true;
            /// <summary>
            /// Countdown driven by ExplodeDespawning; events fire at 18 and 12, and spawning can
            /// end once it reaches 0.
            /// </summary>
            public int spawnframe = -1;
            public bool diesfromtop = true;
            public bool diesfrombottom = true;
            public int editornameoffset = 32;
            public int editordropoffset = 10;
            public float splashsize = 1;
            public Vector2[] platformCollisionPoint = new Vector2[0];
            public bool[] platformAdjustYpos = new bool[0];
            public int[] replacedshots = new int[1];
            private int scoringexploittime = -1;
            public Color randomizedcolor = Color.Black;
        }
    }
}
