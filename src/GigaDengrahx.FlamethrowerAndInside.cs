/*
 * Runs part of a boss fight: a beam-style flamethrower, a barrier meter, an "inside" phase set in
 * a 600×600 room, and the spawning of minions. Flamethrower builds one beam per active small
 * mouth, or a single main-mouth beam if none is active. Each beam adds particles, tests for hits
 * along three lanes and destroys nearby cannonballs. LoadInside sets up the room once: it clears
 * hitboxes, carves terrain, creates the core crystal and places the player. UpdateInside then runs
 * each frame until insidepercent reaches 1, when it hands the player control of this boss and
 * moves the fight on. GetInsideRect anchors all room geometry to the boss position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class GigaDengrahx : Enemy
        {
            bool IsAttackingWithSmallMouths()
            {
                // Returns true as soon as any mouth has a positive attack percent; an empty array
                // returns false.
                for (int a = 0; a < mouthattackpercent.Length; a++)
                {
                    if (mouthattackpercent[a] > 0.0f)
                    {
                        return true;
                    }
                }
                return false;
            }

            float GetAIStep()
            {
                float thresh = 0.65f;
                // Maps health to an AI step from 0 to 1, reaching 1 at or below 65% health. For
                // example, 82.5% health gives (0.825-0.65)/0.35 = 0.5, so the result is 0.5; full
                // health gives 0.
                float hppercent = (float)hitpoints / (float)hitpointmax;
                return 1.0f - MathHelper.Clamp((hppercent - thresh) / (1.0f - thresh),0,1);
            }

            void Flamethrower()
            {
                // Each Vector4 packs a beam as X,Y = start point, Z = angle, W = extension scale.
                // The loop indexes mouthattackpercent by chain index, so that array must be at
                // least as long as chains, and each chain needs two or more positions.
                List<Vector4> targets = new List<Vector4>();
                for (int a = 0; a < chains.Length; a++)
                {
                    if (mouthattackpercent[a] > 0.2f)
                    {
                        // A small-mouth beam starts at the chain tip and points along its last
                        // segment, at half extension, so it is 450 long instead of 900.
                        targets.Add(new Vector4(chains[a].positions[chains[a].positions.Length - 1], AngleTo(chains[a].positions[chains[a].positions.Length - 2], chains[a].positions[chains[a].positions.Length - 1]), 0.5f));
                    }
                }
                // The main-mouth fallback means targets always holds at least one entry, which
                // keeps the later division by targets.Count() from ever dividing by zero.
                if (targets.Count() == 0)
                {
                    targets.Add(new Vector4(position + headpos + AngleToVector(mouthangle) * 150, mouthangle, 1.0f));
                }
                // Sums the midpoint of every beam; after the loop the average is used to place the
                // explosion.
                Vector2 pos = Vector2.Zero;
                for (int targetid = 0; targetid < targets.Count(); targetid++)
                {
                    float mouthextend = targets[targetid].W;
                    float ridenerf = 1.0f;
                    if (!ridable)
                    {
                        // A non-ridable boss scales beam width, particle size, trail spacing and
                        // hit radius by 0.8.
                        ridenerf *= 0.8f;
                    }
                    Vector2 pos1 = new Vector2(targets[targetid].X, targets[targetid].Y);
                    Vector2 pos2 = pos1 + AngleToVector(targets[targetid].Z) * 900 * mouthextend;
                    pos += (pos1 + pos2) / 2;
                    float angle = AngleTo(pos1, pos2);
                    Vector2 offsetdir = AngleToVector(angle + MathHelper.PiOver2);
                    if (version > 0)
                    {
                        for (int b = 0; b < 2; b++)
                        {
                            ParticleSp p = new ParticleSp(ParticleSpType.Wind);
                            p.layer = -1;
                            p.position = Vector2.Lerp(pos1, pos2, (float)rand.NextDouble());
                            p.position2 = Vector2.Lerp(pos1, pos2, (float)rand.NextDouble());
                            // Picks a random side of the beam (±1) and a lateral speed of 20 to
                            // 40, scaled by extension. The second speed reverses half of it.
                            p.speed = offsetdir * (rand.Next(0,2)*2-1) * ((float)rand.NextDouble() * 20 + 20) * mouthextend;
                            p.speed2 = p.speed / -2;
                            p.deletetime = 12;
                            p.deletespeed = 0.5f;
                            p.wrap = false;
                            p.customlasercolor = true;
                            p.colortarget = new Color(0f, 1f, 1f);
                            p.laserwidth *= 10 * mouthextend;
                            positivelightning.Add(p);
                        }
                    }
                    if ((mouthextend >= 1.0f) && (version == 0))
                    {
                        //particles where flames start
                        for (int b = 0; b < 2; b++)
                        {
                            // Only full-length main-mouth beams in version 0 spawn these start
                            // particles. They are spread up to 200×extension×ridenerf to either
                            // side of the beam.
                            float offsetcmod = RandUnit();
                            positiveparticles.Add(new Particle(
                                Vector2.Lerp(pos1, pos2, (float)rand.NextDouble()) + (offsetdir * offsetcmod * mouthextend * ridenerf * 200),
                                offsetdir * offsetcmod * 6 + AngleToVector(angle) * -26,
                                5, 1 * mouthextend * ridenerf, 0 * mouthextend * ridenerf, Color.White, Color.Yellow, 0, 20, Vector2.One, new Vector2(1, 0), angle, 0) { draw = false });
                        }
                    }
                    //trail length
                    if (frame % (int)((2.0f / mouthextend) * ridenerf) == 0)
                    {
                        // The trail is emitted every N frames, where N =
                        // (int)(2/extension×ridenerf). The main beam gives N = 2 when ridable and
                        // 1 when not (1.6 truncates). A small-mouth beam gives 4, or 3 (from 3.2).
                        // A wider blue line goes to positivelightning and a narrower white line to
                        // negativelightning.
                        ParticleSp newp8 = new ParticleSp(ParticleSpType.Wind);
                        newp8.layer = -1;
                        newp8.position = pos2;
                        newp8.position2 = pos1;
                        newp8.deletetime = 1;
                        newp8.laserwidth = 25 * mouthextend * ridenerf;
                        newp8.wrap = false;
                        newp8.deletespeed *= 1.5f;
                        if (version > 0)
                        {
                            // Higher versions fade the blue trail three times faster on top of the
                            // 1.5× speedup.
                            newp8.deletespeed *= 3;
                        }
                        newp8.customlasercolor = true;
                        newp8.colortarget = new Color((byte)0, (byte)0, (byte)255);
                        positivelightning.Add(newp8);
                        newp8 = new ParticleSp(ParticleSpType.Wind);
                        newp8.layer = -1;
                        newp8.deletetime = 1;
                        newp8.position = pos2;
                        newp8.position2 = pos1;
                        newp8.laserwidth = 15 * mouthextend * ridenerf;
                        newp8.colortarget = Color.White;
                        newp8.deletespeed *= 1.5f;
                        newp8.wrap = false;
                        negativelightning.Add(newp8);

                        //middle glows
                        positiveparticles.Add(new Particle(
                            pos1,
                            (pos2 - pos1) / rand.Next(40, brickheight),
                            0, 0 * mouthextend * ridenerf, 25 * mouthextend * ridenerf, version > 0 ? Color.White : Color.Yellow, Color.Red, 0, 8, Vector2.One, new Vector2(0, 1), angle, 0) { draw = false });
                    }
                    // Samples 10 points along the beam at fractions 0 to 0.9, each with three
                    // lanes offset -1, 0 and +1 to the side.
                    for (int a = 0; a < 10; a++)
                    {
                        for (int range = -1; range <= 1; range++)
                        {
                            Vector2 position;
                            if (IsControlled())
                            {
                                // The lane offset uses (extension×ridenerf) squared. A full
                                // ridable beam spaces lanes 100 apart, and a non-ridable one 64
                                // apart. Uncontrolled beams use 70 instead of 100.
                                position = Vector2.Lerp(pos1, pos2, a / 10f) + offsetdir * range * mouthextend * ridenerf * mouthextend * ridenerf * 100;
                            }
                            else
                            {
                                position = Vector2.Lerp(pos1, pos2, a / 10f) + offsetdir * range * mouthextend * ridenerf * mouthextend * ridenerf * 70;
                            }
                            if (IsControlled())
                            {
                                // When controlled, each sample hits enemies within
                                // 100×extension×ridenerf using flamehitid. Otherwise it tests the
                                // player within 70×extension×ridenerf.
                                CollisionRadiusEnemy(position, (int)(100 * mouthextend * ridenerf), 100, flamehitid, new int[] { -1 }, true, 4, AngleToVector(angle));
                            }
                            else
                            {
                                CollisionRadiusPlayer(position, (int)(70 * mouthextend * ridenerf), 20, this);
                            }
                            //destroy cannonballs
                            for (int shotid = 0; shotid < Main.enemyshots.Count(); shotid++)
                            {
                                // Any cannonball within 100 units of any sample point is marked
                                // collided. Other shot types are left alone.
                                Cannonball cb = Main.enemyshots[shotid] as Cannonball;
                                if (cb != null && DistanceSq(position, Main.enemyshots[shotid].position) < 100 * 100)
                                {
                                    cb.collided = true;
                                }
                            }
                        }
                    }
                }
                Main.ShakeScreen(2, 3);
                // The explosion sits at the average beam midpoint, pushed 100 units in a random
                // direction.
                Main.BigExplosion(pos / targets.Count() + AngleToVector(RandAngle()) * 100, 10, 0.2f, 0.08f, Color.Orange);
            }
            float GetBarrierSize()
            {
                return 640;
            }
            float GetBarrierDestructionPercent()
            {
                // Checks run in priority order: a broken barrier reads fully destroyed, then a
                // player-controlled FortressVirs, then this boss being controlled, then the
                // face-damage timer.
                if (broken)
                {
                    return 1;
                }
                if (Main.player.enemycontrolling != null && Main.player.enemycontrolling is FortressVirs)
                {
                    // While the player controls a FortressVirs, the meter mirrors sparksize
                    // inversely.
                    return 1.0f - sparksize;
                }
                if (IsControlled())
                {
                    // When controlled, the meter falls from 1 at frame 140 to 0 at frame 220. For
                    // example, frame 180 gives 1-40/80 = 0.5.
                    return 1.0f - MathHelper.Clamp((frame - 140) / 80.0f, 0, 1);
                }
                // Rises over 240 frames of face damage; 120 frames reads 0.5.
                return MathHelper.Clamp(facebrokenframes / 240.0f, 0, 1);
            }
            void LoadInside()
            {
                // Dropping every hitbox leaves the boss untouchable until UpdateInside rebuilds
                // them. The invincible flag set next adds to that.
                collisionradius.Clear();
                collisionoffset.Clear();

                invincible = true;
                isInside = true;
                // The angle is taken before the player is moved, because it picks which side of
                // the room the player lands on.
                float anglefrompos = AngleTo(new Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y), Main.player.positioncenter());
                Main.noarrows = true;
                faceBroken = false;
                DrawOnBottom();

                Rectangle r = GetInsideRect();
                
                // Terrain is carved only when no checkpoint is named, so a checkpoint restart
                // keeps the map as it stands.
                if (Main.Checkpoint.name == "")
                {
                    //clear along roundish rectangle to allow for easier prediction
                    ClearInsideSegment(new Vector2(841, 508), new Vector2(912, 539), new Point(1, 0));
                    ClearInsideSegment(new Vector2(912, 539), new Vector2(987, 717), new Point(1, 0));
                    ClearInsideSegment(new Vector2(987, 717), new Vector2(928, 898), new Point(1, 0));
                    ClearInsideSegment(new Vector2(928, 898), new Vector2(729, 973), new Point(1, 0));
                    ClearInsideSegment(new Vector2(729, 973), new Vector2(530, 896), new Point(-1, 0));
                    ClearInsideSegment(new Vector2(530, 896), new Vector2(474, 713), new Point(-1, 0));
                    ClearInsideSegment(new Vector2(474, 713), new Vector2(551, 541), new Point(-1, 0));
                    ClearInsideSegment(new Vector2(551, 541), new Vector2(623, 508), new Point(-1, 0));
                    ClearInsideSegment(new Vector2(429, 973), new Vector2(1029, 973), new Point(0,1));
                    ClearInsideSegment(new Vector2(423, 508), new Vector2(1041, 508), new Point(0, -1));

                    //circular clearing in center
                    int inrad = 54;
                    // Clears a disc of radius 54 around the room center. The terrain map's X index
                    // is in screen space, so the world X is shifted by Main.camera, and
                    // out-of-range cells are skipped.
                    for (int x = -inrad; x <= inrad; x++)
                    {
                        for (int y = -inrad; y <= inrad; y++)
                        {
                            if (DistanceSq(Vector2.Zero, new Vector2(x, y)) <= inrad * inrad)
                            {
                                Point pt = new Point(x - Main.camera + GetInsideRect().Center.X, y + GetInsideRect().Center.Y);
                                if (pt.X >= 0 && pt.X < terrainmap.GetLength(0) && pt.Y >= 0 && pt.Y < terrainmap.GetLength(1))
                                {
                                    terrainmap[pt.X, pt.Y] = 0;
                                }
                            }
                        }
                    }
                }
                Main.bg.groundtexnum = -1;
                faceBroken = false;
                facebrokenframes = 0;

                // Also updated in UpdateInside's exit code? No: sparkregentime is set here to
                // brickheight so spark regeneration restarts when the room opens.
                sparkregentime = brickheight;

                nextversion = version;
                // The core crystal sits 150 above the room center and takes over this boss's
                // health, combo thresholds and name. The health bar then shows the core instead of
                // the boss.
                core = new GigaDengrahxCrystal(0, 0, new Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y - 150), false, tex[3], this);
                core.hitpoints = hitpoints;
                core.hitpointmax = hitpointmax;
                core.bosscombothreshold = bosscombothreshold;
                core.bosscombothresholddrain = bosscombothresholddrain;
                Main.Enemy.healthbardisplay[0] = core;
                core.name = name;

                Main.zoomtarget = 1;
                Main.zoomspeed = 1;

                for (int a = 0; a < Main.enemyshots.Count(); a++)
                {
                    // Every enemy and player shot is deleted so nothing from the outside fight
                    // carries into the room.
                    Main.enemyshots[a].delete = true;
                }
                for (int a = 0; a < Main.playershots.Count(); a++)
                {
                    Main.playershots[a].delete = true;
                }
                //position players star wars style
                if (anglefrompos < MathHelper.PiOver4)
                {
                    // Below PiOver4 the player lands 130 left of center, otherwise 130 right. The
                    // spawn position is set to match so respawns happen there.
                    Main.player.position.X = GetInsideRect().Center.X - 130;
                }
                else
                {
                    Main.player.position.X = GetInsideRect().Center.X + 130;
                }
                Main.player.position.Y = GetInsideRect().Center.Y;
                Main.player.SetSpawnPosition(Main.player.position);
            }
            void ClearInsideSegment(Vector2 pos1, Vector2 pos2, Point dir)
            {
                //pos1 and pos2 as positions inside rectangle
                //remove rec center
                pos1.X -= 735;
                // The inputs are in a fixed layout frame. Both points are re-based so the same
                // outline lands around wherever GetInsideRect currently is.
                pos1.Y -= 746;
                pos2.X -= 735;
                pos2.Y -= 746;
                //add inside rect center
                pos1.X += GetInsideRect().Center.X;
                pos1.Y += GetInsideRect().Center.Y;
                pos2.X += GetInsideRect().Center.X;
                pos2.Y += GetInsideRect().Center.Y;
                // Orders the endpoints so x can step upward from pos1 to pos2.
                if (pos1.X > pos2.X)
                {
                    Vector2 s = pos2;
                    pos2 = pos1;
                    pos1 = s;
                }

                Rectangle r = GetInsideRect();

                float stretch = 1;
                // Halves the x step until horizontal span ≥ vertical span × step, so a steep line
                // still touches every row. For example, dx 59 and dy 181 goes 1 → 0.5 → 0.25.
                // Horizontal segments keep a step of 1.
                while (Math.Abs(pos1.X - pos2.X) < Math.Abs(pos1.Y - pos2.Y) * stretch)
                {
                    stretch /= 2;
                }
                for (float x = pos1.X; x <= pos2.X; x += stretch)
                {
                    int screenspaceposition = (int)(x - Main.camera);
                    // pt holds the world point from YOnLineFromX at x, and screenspaceposition
                    // holds its terrain column. Both move together by dir.X.
                    Point pt = new Point((int)x, (int)YOnLineFromX(pos1, pos2, x, pos1.Y));
                    // From each point on the line, cells are cleared in direction dir until the
                    // point leaves the room rectangle. The outline therefore empties everything
                    // between it and the room edge on that side.
                    while (r.Contains(pt))
                    {
                        if (screenspaceposition >= 0 && screenspaceposition < terrainmap.GetLength(0) && pt.Y >= 0 && pt.Y < terrainmap.GetLength(1))
                        {
                            // Cleared cells become empty (0), in a cutscene or not.
                            if (Cutscene.inCutscene)
                            {
                                terrainmap[screenspaceposition, pt.Y] = 0;
                            }
                            else
                            {
                                terrainmap[screenspaceposition, pt.Y] = 0;
                            }
                        }
                        pt.X += dir.X;
                        pt.Y += dir.Y;
                        screenspaceposition += dir.X;
                    }
                }
            }
            void UpdateInside()
            {
                Rectangle r = GetInsideRect();
                // Keeps the player inside the room horizontally, and no lower than 8 below the
                // bottom. The upper limit of 80 below the top applies only while the player has
                // control, so scripted movement can leave through the top.
                if (Main.player.position.X < r.X)
                {
                    Main.player.position.X = r.X;
                }
                if (Main.player.position.X > r.Right)
                {
                    Main.player.position.X = r.Right;
                }
                if (Main.player.position.Y < r.Y + 80 && Main.player.control)
                {
                    Main.player.position.Y = r.Y + 80;
                }
                if (Main.player.position.Y > r.Bottom + 8)
                {
                    Main.player.position.Y = r.Bottom + 8;
                }

                if (glassbroken)
                {
                    // Once the glass breaks it takes 120 frames to reach full break. After that
                    // the core becomes damageable, while the boss itself stays invincible.
                    glassbreakpercent += 1.0f / 120;
                    if (glassbreakpercent >= 1)
                    {
                        glassbreakpercent = 1;
                        core.invincible = false;
                    }
                    invincible = true;
                }
                else
                {
                    //force out any enemies originally from main fight
                    for (int enemyid = 0; enemyid < enemies.Count(); enemyid++)
                    {
                        // Freezes every enemy except this boss, the core, Konthet minions and any
                        // enemy the player controls. The exit code later unfreezes exactly the
                        // donothing ones and deletes the rest.
                        if (!(enemies[enemyid] is GigaDengrahx) && enemies[enemyid] != core &&
                            !(enemies[enemyid] is Konthet) &&
                            !enemies[enemyid].IsControlled())
                        {
                            enemies[enemyid].donothing = true;
                        }
                    }

                    //force everything to the center
                    if (Main.player.enemycontrolling != null)
                    {
                        // r2 (5 px margin) is the target area. r3 (30 px margin) decides whether
                        // the controlled enemy has strayed far enough to count as a teleport.
                        Rectangle r2 = r;
                        r2.Inflate(5,5);
                        Rectangle r3 = r;
                        r3.Inflate(30, 30);
                        //teleport if too far off to the corner
                        bool teleport = false;
                        if (!r3.Contains(new Point((int)Main.player.enemycontrolling.position.X, (int)Main.player.enemycontrolling.position.Y)))
                        {
                            teleport = true;
                        }
                        if (!r2.Contains(new Point((int)Main.player.enemycontrolling.position.X, (int)Main.player.enemycontrolling.position.Y)))
                        {
                            if (teleport)
                            {
                                r2 = r;
                                // A teleport aims 20 px inside the room instead of 5 px outside
                                // it, so the enemy lands clearly inside.
                                r2.Inflate(-20, -20);
                            }
                            Vector2 add = new Vector2(r2.Center.X, r2.Center.Y) - Main.player.enemycontrolling.position;
                            add.Normalize();
                            // Guards against a zero-length direction, which Normalize turns into
                            // NaN components; it falls back to pushing right.
                            if (float.IsNaN(add.X))
                            {
                                add = new Vector2(1, 0);
                            }
                            while (!r2.Contains(new Point((int)Main.player.enemycontrolling.position.X, (int)Main.player.enemycontrolling.position.Y)))
                            {
                                // Steps one unit at a time toward the center until the controlled
                                // enemy's position is inside the target rectangle.
                                Main.player.enemycontrolling.position += add;
                            }
                            if (teleport)
                            {
                                // After a teleport the spawn position moves with the controlled
                                // enemy, keeping the player's offset from their own center.
                                Main.player.SetSpawnPosition(Main.player.position - Main.player.positioncenter() + Main.player.enemycontrolling.position);
                            }
                        }
                    }
                    invincible = false;
                    //center must be above this "line" when taking damage
                    if (Main.player.position.Y < r.Center.Y)
                    {
                        Main.player.position.Y = r.Center.Y;
                    }
                    collisionradius.Clear();
                    collisionoffset.Clear();
                    // Builds 15 hitboxes of radius 50, spaced 30 apart from -210 to +210 across
                    // the center, 140 above the room center. They are stored relative to position,
                    // as the collision lists expect.
                    for (int a = -7; a <= 7; a++)
                    {
                        collisionradius.Add(50);
                        collisionoffset.Add(new Vector2(r.Center.X + a * 30, r.Center.Y - 140) - position);
                    }
                }

                for (int a = 0; a < 4; a++)
                {
                    // The room center is added four times, which weights the camera toward it
                    // against other focus points.
                    Main.camerafocuspoints.Add(new Vector2(GetInsideRect().Center.X, GetInsideRect().Center.Y));
                }

                if (insidepercent >= 1)
                {
                    insidefade = false;
                    //open map
                    int tilewidth = 80;// these are half of sizes
                    // The metal ground covers the room plus an 80 px border. It is used only to
                    // clear terrain beneath it and then marked deleted at once, and this is
                    // skipped on a checkpoint restart or the superpopper level.
                    if (Main.Checkpoint.name == "" && !IsLevel(mission, "superpopper"))
                    {
                        SpecialTile st = Main.CreateMetalGround(new Rectangle(r.X - tilewidth - Main.camera, r.Y - tilewidth, r.Width + tilewidth * 2, r.Height + tilewidth * 2), true);
                        ClearTerrainUnderMetalGround(Main.specialobjects.IndexOf(st), 0);
                        st.deleted = true;
                    }
                    // Leaving the room resets the boss to a fixed screen X, clears effect
                    // particles except tentacles, and restarts its AI with a 300-frame SlowChomp.
                    position.X = 420 + Main.camera;
                    isInside = false;
                    Main.particlesspecial.Clear();
                    for (int a = 0; a < Main.particles.Count(); a++)
                    {
                        if (!(Main.particles[a] is Tentacle))
                        {
                            Main.particles[a].delete = true;
                        }
                    }
                    frame = 0;
                    mouthextendpercent = 1.0f;
                    action = Action.SlowChomp;
                    actiontimer = 300;
                    aiclawaim = 3;

                    sparkactive = true;

                    //remove minions that aren't existing enemies
                    for (int a = 0; a < Main.enemies.Count(); a++)
                    {
                        // Enemies frozen on entry come back to life. Everything else apart from
                        // this boss is removed, which includes any minions spawned inside.
                        if (Main.enemies[a].donothing)
                        {
                            Main.enemies[a].donothing = false;
                        }
                        else if (Main.enemies[a] != this)
                        {
                            Main.enemies[a].deleteimmediately = true;
                        }
                    }
                    for (int a = 0; a < Main.enemyshots.Count(); a++)
                    {
                        Main.enemyshots[a].delete = true;
                    }
                    for (int a = 0; a < Main.playershots.Count(); a++)
                    {
                        Main.playershots[a].delete = true;
                    }

                    // From here the player controls this boss, which now has a fresh 1000 hit
                    // points. A checkpoint is saved so a restart resumes at this stage.
                    Main.player.enemycontrolling = this;

                    hitpointmax = 1000;
                    hitpoints = 1000;
                    Main.Checkpoint.Create("RobotFight");

                    Main.marathonfulldeath = true;
                    killsthisround++; //make completion of the two the same
                    Main.Enemy.healthbardisplay[0] = null;
                    Main.bg.groundtexnum = 0;
                    bg.fgtype = ForegroundType.Brick;
                    // Spawns a FortressVirs at the right edge of the play area;
                    // GetBarrierDestructionPercent reads sparksize while the player controls one.
                    new FortressVirs(0, 0, new Vector2(playwidth, 0), false);
                    Main.Enemy.healthbardisplay[0] = null;
                    Main.zoomtarget = 1;
                    Main.zoomspeed = 1;

                    sparksize = 0;
                }
                if (core.shatterpercent >= 1 && Main.player.enemycontrolling != null)
                {
                    // After the core fully shatters while the player controls an enemy, the value
                    // runs on from 1 to 2 over 120 frames. The level then ends with every kill
                    // counted.
                    core.shatterpercent += 1.0f / 120.0f;
                    if (core.shatterpercent >= 2)
                    {
                        levelendtimer = 10000;
                        killsthisround = totalenemies;
                    }
                }
                else if (core.shatterpercent >= 1 && Main.player.enemycontrolling == null)
                {
                    // Runs once: starting the cutscene takes control away, so this block cannot
                    // repeat. It also carves a band upward from just below the room top, giving
                    // the player an exit.
                    if (Main.player.control == true)
                    {
                        if (version > 0)
                        {
                            Cutscene.StartCutscene("SavantDengrahxHard");
                        }
                        else
                        {
                            Cutscene.StartCutscene("SavantDengrahx");
                        }
                        Main.player.control = false;
                        
                        ClearInsideSegment(new Vector2(423, 528), new Vector2(1041, 528), new Point(0, -1));
                    }

                    if (Cutscene.inCutscene)
                    {
                        // During the cutscene the player aims at their own center, so they stay
                        // put.
                        Main.player.target = Main.player.positioncenter();
                    }
                    else
                    {
                        // After the cutscene the player is steered out. While low in the room,
                        // they rise toward the top at least 100 off center on their own side. Once
                        // high, they head for 100 above the room's top center.
                        int dir = 1;
                        if (Main.player.position.X < GetInsideRect().Center.X)
                        {
                            dir = -1;
                        }
                        if (Main.player.positioncenter().Y > GetInsideRect().Center.Y - 100)
                        {
                            if (Math.Abs(Main.player.position.X - GetInsideRect().Center.X) < 100)
                            {
                                Main.player.target.X = GetInsideRect().Center.X + dir * 100;
                            }
                            else
                            {
                                Main.player.target.X = Main.player.position.X;
                            }
                            Main.player.target.Y = GetInsideRect().Top;
                        }
                        else
                        {
                            Main.player.target.X = GetInsideRect().Center.X;
                            Main.player.target.Y = GetInsideRect().Top - 100;
                            // The fade starts once the player's center is within 50 of the top.
                            // The insidefade flag stops the frame reset and music from firing
                            // again.
                            if (Main.player.positioncenter().Y < GetInsideRect().Top + 50 && !insidefade)
                            {
                                frame = 0;
                                insidefade = true;
                                Sound.MusicPlay(6, 2, 1, true, 400);
                            }
                        }
                    }
                }

                for (int a = 0; a < 3; a++)
                {
                    sounds[a].Pan = 0;
                }

                // All three loops fade out as insidepercent approaches 1. This code needs at least
                // three entries in sounds.
                float soundvolume = Sound.soundvolume * (1.0f - insidepercent);
                float swapspeed = (float)(frame % 230) / (float)230;
                // sounds[0] sweeps pitch from -1 toward 0 over a 230-frame cycle. Its volume
                // follows TriangleWaveSin of the cycle phase times Pi.
                sounds[0].Pitch = -1.0f + swapspeed;
                sounds[0].Volume = soundvolume * TriangleWaveSin(swapspeed * MathHelper.Pi);
                sounds[1].Pitch = -1;
                sounds[1].Volume = soundvolume * 0.2f;
                swapspeed = (float)(frame % 360) / (float)360;
                // sounds[2] runs on a 360-frame cycle, with pitch falling from -0.5 toward -1 at
                // half the volume of sounds[0].
                sounds[2].Pitch = -swapspeed / 2 - 0.5f;
                sounds[2].Volume = soundvolume * TriangleWaveSin(swapspeed * MathHelper.Pi) * 0.5f;
            }
            public Rectangle GetInsideRect()
            {
                int w = 600;
                int h = 600;
                // The room is 600×600 and its center is 20 left of and 100 above the boss
                // position. For a boss at (1000, 800) that gives the rectangle (680, 400, 600,
                // 600) centered at (980, 700).
                return new Rectangle((int)position.X - w / 2 - 20, (int)position.Y - h / 2 - 100, w, h);
            }
            void SpawnEnemy(Vector2 pos)
            {
                Sound.Play("teleport", 1, 1, true, pos, false, true);
                //spawn enemy
                Enemy e = null;
                // Minion types cycle in a fixed order of five, based on how many have spawned so
                // far.
                int spawntype = enemiesspawned % 5;
                enemyspawnglow = 1;

                // The launch direction is the mouth direction plus a random jitter of length 0.5,
                // plus a random sideways part.
                Vector2 speed = AngleToVector(mouthangle) + AngleToVector(RandAngle()) * 0.5f + AngleToVector(mouthangle + MathHelper.PiOver2) * RandUnit() / 2;

                // nextversion is set before each enemy is constructed: 2 for higher boss versions,
                // otherwise 0. Indmai always resets it to 0.
                nextversion = 0;
                if (version > 0)
                {
                    nextversion = 2;
                }

                if (spawntype == 0)
                {
                    e = new Exchikke(0, 0, pos, false);
                    e.knockback = speed * 20;
                    e.hitthisframe = true;
                    e.spawnframe = 19;
                }
                else if (spawntype == 1)
                {
                    e = new Thremnat(2, 0, pos, false);
                    (e as Thremnat).jetpackappeartime = 2;
                    e.position.Y = pos.Y;
                    e.spawning = false;
                    e.Spawning();
                    e.knockback = speed * 20;
                    e.Update();
                }
                else if (spawntype == 2)
                {
                    e = new Gehligrukai(0, 0, pos, false, false);
                    e.weapondrop = 4;
                    e.weapondrop2 = -1;
                    e.knockback = speed * 20;
                    e.spawnframe = 19;
                }
                else if (spawntype == 3)
                {
                    e = new Konthet(0, 0, pos, false);
                    (e as Konthet).spawnspeed = speed * 7;
                    // Runs Konthet's spawn step brickheight times right away, so it starts fully
                    // spawned and moving at its spawn speed.
                    for (int a = 0; a < brickheight; a++)
                    {
                        e.Spawning();
                    }
                    e.hitthisframe = true;
                    e.spawnframe = 19;
                    e.weapondrop = 9;
                }
                else if (spawntype == 4)
                {
                    nextversion = 0;
                    e = new Indmai(0, 0, pos, false);
                    e.SetOptionNum(2);
                    e.weapondrop = 2;
                    e.weapondrop2 = -1;
                    e.speed = speed * 10;
                }
                // Every minion gets half ammo drop and half health; integer division rounds odd
                // values down.
                e.ammodrop /= 2; //easier
                e.hitpoints /= 2;
                e.hitpointmax /= 2;

                if (e.weapondrop >= 0)
                {
                    // Minions drop a weapon only when their weapondrop is non-negative. Spawns
                    // with Thremnat's own default weapondrop are unaffected by the values set
                    // here.
                    e.willdropweapon = true;
                }
                e.ammochance = 0;
                e.processoffscreen = true;

                // The count is tested before it is incremented, so spawns 6, 18, 30 and so on drop
                // health instead of a weapon.
                if (enemiesspawned % 12 == 6)
                {
                    e.healthchance = 100;
                    e.healthdrop = 30;
                    e.willdropweapon = false;
                }
                enemiesspawned++;
            }
        }
    }
}
