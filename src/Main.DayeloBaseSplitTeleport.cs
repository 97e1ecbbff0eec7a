/*
 * Drives two enemy kinds that share one layered drawing routine. DayeloBase.DrawDayelo builds each
 * body from cells of texture[3]: optional prongs, then the body, then the eye, with rows chosen by
 * graphicoffset, eyegraphic and blinktimer. DayeloSplit moves in eased diagonal bursts whose
 * directions come from a Random reseeded with movementseed and advanced by nummoves, so Update,
 * CreateClones and CreateClonesInfinite all replay one shared sequence. Type 0 keeps three one-hit
 * decoys and rotates which body moves; type 1 splits into children that share a counter on
 * clonebase, capped by maxclones. DayeloTeleport places itself at GetPoint(currentpoint) after
 * every update, jumps two points 50 frames after a hit, and fires paired opposite shots on a
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {

        // ---------------------------------------------------------------------
        //  Base class

        public partial class DayeloBase : Enemy
        {
            /// <summary>
            /// Draws with no prongs by passing a prong count and prong animation of zero.
            /// </summary>
            public void DrawDayelo(SpriteBatch spriteBatch, Texture2D[] texture, Vector2 dposition, Vector2 dscale, Color dcolor1, Color dcolor2, float eyefollow)
            {
                DrawDayelo(spriteBatch, texture, dposition, dscale, dcolor1, dcolor2, eyefollow, 0, 0);
            }
            /// <summary>
            /// Draws any prongs, then the body frame, then the eye frame, each rotated by rotation
            /// plus a lean of speed.X/8. dcolor1 tints the prongs and body, and dcolor2 tints the
            /// eye. eyefollow scales eyeoffset, so 0 keeps the eye centred and 1 applies the full
            /// offset.
            /// </summary>
            public void DrawDayelo(SpriteBatch spriteBatch, Texture2D[] texture, Vector2 dposition, Vector2 dscale, Color dcolor1, Color dcolor2, float eyefollow, int numprongs, float pronganimation)
            {

                // Fake bodies are skipped at blinktimer 0, 1, 5 and 6, which makes them flicker. A
                // fake that is still spawning is always drawn.
                if (isDayeloFake && (blinktimer == 0 || blinktimer == 1 || blinktimer == 5 || blinktimer == 6))
                {
                    if (!spawning)
                    {
                        return;
                    }
                }

                float tempangle = rotation;
                // The lean grows with horizontal speed, so a speed.X of 4 adds 0.5 radians.
                tempangle += speed.X / 8;

                // Each animation frame is a 64-pixel column, so animtimer 3 reads from x = 192.
                int sourcex = animtimer * 64;

                // The body row starts at 769 and steps 64 per graphicoffset: 0 gives 769, 1 gives
                // 833 and 2 gives 897.
                int sourcey = 769 + graphicoffset * 64;

                // In the mission editor the first frame is shown and the bob is skipped, so the
                // preview holds still. Everywhere else the body bobs up to 3 pixels with the
                // cosine of wavetimer.
                if (gamemode == GameMode.Mission && editmode)
                {
                    sourcex = 0;
                }
                else
                {
                    dposition.Y += (float)Math.Cos((double)wavetimer) * 3;
                }

                if (enemytype == 1)
                {
                    // angleadd is the spread between neighbouring prongs. With 3 prongs and
                    // pronganimation 1 it is 0.5 − 0.15 = 0.35 radians. Any animation value of 0
                    // or below gives no spread.
                    float angleadd = (0.5f - numprongs * 0.05f) * MathHelper.Clamp(pronganimation, 0, 1);
                    for (int j = 0; j < numprongs; j++)
                    {
                        // Negative animation pulls the prongs in along the body's up axis, from 3
                        // pixels at 0 to −9 pixels at −1.
                        float dist = 3 - MathHelper.Clamp(-pronganimation, 0, 1) * 12;

                        // Centres the prong indices around zero: 3 prongs give −1, 0 and 1, and 2
                        // prongs give −0.5 and 0.5.
                        float ang = j - (numprongs - 1) / 2f;

                        // Each prong uses the 64×32 strip at y 864 in the current animation
                        // column. It is drawn at half width, turned by π and pivoted at its top
                        // centre (32, 0).
                        DrawBasic(spriteBatch, texture[3], dposition + AngleToVector(tempangle - MathHelper.PiOver2) * dist, new Rectangle(sourcex, 864, 64, 32), tempangle + ang * angleadd + (float)Math.PI, dscale * 0.9f * new Vector2(0.5f, 1), dcolor1, SpriteEffects.None, new Vector2(32, 0));
                    }
                }

                // The graphicoffset 2 row is cut to 61 rows, so its cell ends at 958 rather than
                // 961.
                if (graphicoffset == 2)
                {
                    DrawBasic(spriteBatch, texture[3], dposition, new Rectangle(sourcex, sourcey, 64, 61), tempangle, dscale * 0.9f, dcolor1);
                }
                else
                {
                    DrawBasic(spriteBatch, texture[3], dposition, new Rectangle(sourcex, sourcey, 64, 64), tempangle, dscale * 0.9f, dcolor1);
                }

                // Eye cells sit in the column at x 960, and each eyegraphic steps down 128 pixels.
                sourcex = 960;
                sourcey = 768 + eyegraphic * 128;

                // Real bodies switch to the eye cell 64 rows lower while blinktimer is under 10.
                // Fakes always keep the first cell.
                if (blinktimer < 10 && !isDayeloFake)
                {
                    sourcey += 64;
                }

                // The eye is drawn at full dscale, while the body and prongs use 0.9 of it.
                DrawBasic(spriteBatch, texture[3], dposition + eyeoffset * eyefollow, new Rectangle(sourcex, sourcey, 64, 62), tempangle, dscale, dcolor2);

            }
        }



        // ---------------------------------------------------------------------
        //  Split enemy

        public class DayeloSplit : DayeloBase
        {
            /// <summary>
            /// Progress through the current move, rising 0.01 per frame. Any value above 1 makes
            /// Update choose a new move, and the starting value of 2 forces that on the first
            /// update.
            /// </summary>
            float movepercent = 2;
            /// <summary>
            /// Counted down once per move, with a split on the move that finds it already at zero.
            /// The default of 4 splits on the fifth move. Type 0 resets it to 5, and type 1 resets
            /// it to 3 or 4 plus clonetimeradd.
            /// </summary>
            int illusiontimer = 4;
            /// <summary>
            /// −1 makes the first moving frame draw a fresh delay of 70 to 89 frames.
            /// </summary>
            int shottimer = -1;

            /// <summary>
            /// The three decoys of a type 0 body. They are built on the first split and then
            /// replaced slot by slot. An entry with delete set counts as absent.
            /// </summary>
            List<DayeloSplit> clones = new List<DayeloSplit>();

            /// <summary>
            /// nummoving modulo 4 picks the body that moves: 0 is this body, and 1 to 3 are the
            /// clone at that index minus one.
            /// </summary>
            int nummoving = 0;
            DayeloSplit moving;

            /// <summary>
            /// Root of a type 1 split family. Children copy their parent's root, so the whole
            /// family shares the root's totalclones.
            /// </summary>
            DayeloSplit clonebase = null;
            int totalclones = 0;
            /// <summary>
            /// Static, so it is one cap shared by all split families.
            /// </summary>
            static int maxclones = 5;
            /// <summary>
            /// Taken from subtype for type 1 and added to each split interval. Children are built
            /// with one more, so each generation splits more slowly.
            /// </summary>
            int clonetimeradd = 0;

            /// <summary>
            /// Prong state from −1 to 1, passed to DrawDayelo: 1 is fully spread, 0 is gathered,
            /// and −1 is retracted.
            /// </summary>
            public float hornanimation = -1;

            float angle = 0;
            float maxspeed = 0;

            /// <summary>
            /// Set on the first split. Until then the clones list may be empty and must not be
            /// indexed.
            /// </summary>
            bool createdclones = false;

            /// <summary>
            /// Marks a type 0 decoy, built with subtype −1. A decoy never picks moves itself, and
            /// it only moves itself during the burst that CreateClones gives it.
            /// </summary>
            bool illusion = false;
            /// <summary>
            /// Set when a split finds no live decoys. This body then drives only itself while each
            /// fresh decoy runs its own first move.
            /// </summary>
            bool moveall = false;

            /// <summary>
            /// Derived from the spawn Y: a Y of 100 gives 43600 % 1023 = 634.
            /// </summary>
            public int movementseed = 0;
            public int nummoves = 0;

            /// <summary>
            /// Ensures Death and Delete change the family counter at most once per body.
            /// </summary>
            bool decrementedclones = false;

            /// <summary>
            /// Number of prongs drawn. It only changes once the prongs have fully gathered or
            /// retracted.
            /// </summary>
            public int numhorns = 0;

            /// <summary>
            /// Type 0 makes decoys and type 1 splits. Subtype −1 with type 0 builds a decoy, while
            /// for type 1 the subtype delays splitting. The instance adds itself to enemies.
            /// </summary>
            public DayeloSplit(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                if (type == 0)
                {
                    // Callers set nextversion before building children so the versions match.
                    // Version 1 is folded into 0, so only 0 and values of 2 or more differ.
                    version = GetUpgradeVersion(nextversion);

                    if (version == 1)
                    {
                        version = 0;
                    }

                    if (version > 0)
                    {
                        huechange = true;
                    }

                    processoffscreen = true;
                }
               

                if (subtype == -1 && type == 0)
                {
                    illusion = true;
                }

                if (illusion)
                {
                    // Decoys drop nothing and skip the death effect. Their real starting hitpoints
                    // are set after Init.
                    hitpoints = 1;

                    nodeatheffect = true;
                }
                else
                {
                    if (type == 0)
                    {
                        // Real type 0 bodies get 5 more hitpoints per version, so version 2 has
                        // 45.
                        hitpoints = 35 + version * 5;
                    }
                    else
                    {
                        hitpoints = 30;

                        replacedshots = new int[0];
                    }

                    dropchance = 65;
                    weapondrop = 3;
                    aurasize = 1.5f;
                }

                

                // Built after the branches, so decoys get the default weapondrop.
                weapondroplist = new int[] { weapondrop };

                enemytype = type;

                if (type == 1)
                {
                    graphicoffset = 1;
                    // rand.Next(3, 5) yields 3 or 4.
                    illusiontimer = rand.Next(3, 5) + subtype;
                    clonetimeradd = subtype;
                }

                // Overrides both types, so the first split comes on the second move.
                if (isDayelo)
                {
                    illusiontimer = 1;
                }

                Init();

                position = spawnposition;

                // The seed depends only on spawn height, so two bodies spawned at the same Y
                // choose the same directions.
                movementseed = (int)(position.Y * 436) % 1023;
                nummoves = 0;

                if (illusion)
                {
                    // Decoys start at brickheight hitpoints, and Update lowers this by one per
                    // frame down to 1. Damage ignores every hit until then, so a new decoy cannot
                    // be shot at once.
                    hitpoints = brickheight;
                }

                // Each body is its own root until CreateClonesInfinite links children to the
                // parent's root.
                clonebase = this;

                // With layer set, the enemy goes to the front of enemies instead of the end.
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
                base.Init();
            }

            public override void Spawning()
            {
                // Real bodies grow over 20 frames, while decoys appear at full size at once.
                if (!illusion)
                {
                    spawnframe++;
                    if (spawnframe >= 20)
                    {
                        spawning = false;
                    }
                }
                else
                {
                    spawnframe = 20;
                    spawning = false;
                }
            }

            public override void DeSpawning()
            {
                // Upgraded type 0 decoys that were fully shown fire one aimed shot as they vanish.
                if (enemytype == 0 && illusion && version > 0 && spawnframe == 20)
                {
                    Sound.Play("shutdown2", 0.8f, 1);
                    
                    if (Randomized)
                        PandemoniumShot(0, 0f, position, AngleTo(position, GetNearestPlayer(position)), true);
                    else
                        new DayeloShot(1, position, AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 7, true, this);
                }

                // A real type 0 body takes its decoys with it. It marks each one deleted and
                // spawning, and lowers any at full size to 19. Their own DeSpawning shot needs
                // exactly 20, so they vanish without firing.
                if (createdclones && enemytype == 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        clones[i].delete = true;

                        clones[i].spawning = true;
                        if (clones[i].spawnframe == 20)
                        {
                            clones[i].spawnframe--;
                        }
                    }
                }

                // Shrinks by 2 per call, so leaving from full size takes 10 calls.
                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                // Counts a decoy's hitpoints down to 1, which opens it to damage.
                if (illusion && hitpoints > 1)
                {
                    hitpoints--;
                }

                if (movepercent > 1 && !illusion)
                {
                    moveall = false;
                    // This local generator replays the seeded sequence. Skipping 2·nummoves draws
                    // makes the angle depend only on the seed and the move count. The result is
                    // always one of the diagonals: 45°, 135°, 225° or 315°.
                    Random rand = new Random(movementseed);
                    for (int i = 0; i < nummoves * 2; i++)
                    {
                        rand.Next(0, 4);
                    }
                    nummoves++;
                    angle = MathHelper.ToRadians(rand.Next(0, 4) * 90 + 45);
                    // Peak speed is drawn from 2 to 5. Missions pull it 70% toward 3.5, so 5
                    // becomes 3.95, and type 1 halves the result.
                    maxspeed = (float)Main.rand.NextDouble() * 3 + 2;

                    if (gamemode == GameMode.Mission)
                    {
                        maxspeed = MathHelper.Lerp(maxspeed, 3.5f, 0.7f);
                    }

                    if (enemytype == 1)
                    {
                        maxspeed /= 2;
                    }

                    movepercent = 0;

                    if (enemytype == 0)
                    {
                        // Steps to the next slot that holds a body, skipping deleted decoys, or
                        // every decoy slot if none were made. The loop stops at the next multiple
                        // of 4, which means this body.
                        nummoving++;
                        while (nummoving % 4 > 0 && (!createdclones || clones[nummoving % 4 - 1].delete))
                        {
                            nummoving++;
                        }
                    }

                    int numexist = 0;

                    bool[] clonesexist = new bool[3];

                    if (enemytype == 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (createdclones && !clones[i].delete)
                            {
                                numexist++;
                                clonesexist[i] = true;
                            }
                        }
                    }

                    // Type 0 refills the missing decoys around the chosen body. If none were
                    // alive, a random body is picked to move next and moveall lets the fresh
                    // decoys move alone.
                    if (illusiontimer == 0)
                    {
                        if (enemytype == 0)
                        {
                            illusiontimer = 5;
                            if (nummoving % 4 == 0 || !createdclones)
                            {
                                moving = this;
                            }
                            else
                            {
                                moving = clones[nummoving % 4 - 1];
                            }

                            CreateClones(moving, 3 - numexist);

                            if (numexist == 0)
                            {
                                nummoving = Main.rand.Next(0, 4);
                                moveall = true;
                            }
                        }
                        else
                        {
                            // Type 1 splits and restarts its timer. If the split goes ahead, this
                            // body has just died.
                            CreateClonesInfinite();
                            illusiontimer = Main.rand.Next(3, 5) + clonetimeradd;
                        }
                    }

                    // Type 0 holds its timer while all three decoys are alive. Type 1 always
                    // counts down.
                    if (numexist < 3 || enemytype == 1)
                    {
                        illusiontimer--;
                    }
                }

                // Decoys only run this while in their own burst.
                if (!illusion || movepercent <= 1 || moveall)
                {
                    // Otherwise this body steers the chosen decoy by writing that decoy's speed.
                    if (nummoving % 4 == 0 || illusion || moveall)
                    {
                        moving = this;
                    }
                    else
                    {
                        moving = clones[nummoving % 4 - 1];
                    }

                    if (!loopvertically)
                    {
                        Vector2 curAngleVec = AngleToVector(angle);
                        // bounce off of top and bottom walls
                        if (moving.position.Y < 20)
                            curAngleVec.Y = Math.Abs(curAngleVec.Y);
                        if (moving.position.Y > playheight - 20)
                            curAngleVec.Y = -Math.Abs(curAngleVec.Y);

                        // bounce off of left and right walls when in mission mode
                        // (because these walls don't teleport the player to the other side, unlike in normal stages)
                        if (gamemode == GameMode.Mission && moving.position.X < 20 + camera)
                        {
                            curAngleVec.X = Math.Abs(curAngleVec.X);
                        }
                        if (gamemode == GameMode.Mission && moving.position.X > playwidth - 20 + camera)
                        {
                            curAngleVec.X = -Math.Abs(curAngleVec.X);
                        }

                        // The angle is rebuilt from the reflected vector, so the bounce lasts for
                        // the rest of the move.
                        angle = AngleTo(Vector2.Zero, curAngleVec);
                    }
                    if (!loopvertically)
                        moving.position.Y = MathHelper.Clamp(moving.position.Y, 20, playheight - 20);

                    // Speed follows sin(movepercent·π): zero at both ends and maxspeed at 0.5, and
                    // at 0.25 it is about 0.71·maxspeed. A negative movepercent leaves the last
                    // speed unchanged, which is zero after a split, so the body waits 50 frames.
                    if(movepercent >= 0)
                    {
                        moving.speed.X = (float)Math.Cos(angle) * (float)Math.Sin(movepercent * Math.PI) * maxspeed;
                        moving.speed.Y = (float)Math.Sin(angle) * (float)Math.Sin(movepercent * Math.PI) * maxspeed;
                    }
                    

                    movepercent += .01f;
                    
                    if (shottimer < 0)
                    {
                        shottimer = rand.Next(70, 90);
                    }
                    else if (shottimer == 0 && enemytype == 0 && !illusion && !delete && !HixantExists())
                    {
                        if (!moving.delete)
                        {
                            float tempangle = MathHelper.ToRadians(rand.Next(0, 360));
                            if (Randomized)
                            {
                                PandemoniumShot(0, 0f, moving.position, tempangle, true);
                            }
                            else if (version > 0)
                            {
                                Sound.Play("laser3", .8f, 1, true, position);
                                Sound.Play("shot2", 0.8f, 1, true, position);
                                // Upgraded bodies aim at the nearest player with a random offset
                                // at speed 4. Others fire in a random direction at speed 3.
                                new DayeloShot(1, moving.position, AngleToVector(AngleTo(moving.position, GetNearestPlayer(position)) + RandUnit()) * 4, false, this);
                            }
                            else
                            {
                                Sound.Play("shot2", 0.8f, 1, true, position);
                                new DayeloShot(0, moving.position, new Vector2((float)Math.Cos(tempangle) * 3, (float)Math.Sin(tempangle) * 3), false, this);
                            }
                        }

                        // Dropping to −1 makes the next frame draw a fresh delay.
                        shottimer--;
                    }
                    else
                    {
                        shottimer--;
                    }
                }

                if (enemytype == 1)
                {
                    // Target spread comes from the family counter: 2 or more gives 1, 1 gives 0,
                    // and 0 gives −1.
                    int realcount = clonebase.totalclones;

                    if (realcount == numhorns)
                    {
                        float target = 1;
                        if (realcount == 1)
                        {
                            target = 0;
                        }
                        if (realcount == 0)
                        {
                            target = -1;
                        }

                        hornanimation += Math.Sign(target - hornanimation) * 0.1f;
                    }
                    else
                    {
                        // A changed count first folds the prongs 0.1 per frame. Once they reach 0
                        // or below, the new count is taken, as long as it is positive.
                        hornanimation -= 0.1f;

                        if (hornanimation <= 0 && realcount > 0)
                        {
                            numhorns = realcount;
                        }
                    }

                    hornanimation = MathHelper.Clamp(hornanimation, -1, 1);
                }
                
                // push away from walls
                for (int i = 0; i < 200; i++)
                {
                    // Probes along the diagonals in turn at growing distance: step i looks i·5
                    // pixels away at i·90° + 45°, so step 3 looks 15 pixels at 315°. At the first
                    // probe that fails TerrainCheckCamera, the body moves half a pixel that way,
                    // unless it is probe 0 at its own position.
                    Vector2 dir = AngleToVector((float)i * MathHelper.PiOver2 + MathHelper.PiOver4);
                    if (!TerrainCheckCamera(position + dir * (float)i * 5))
                    {
                        if (i > 0)
                        {
                            position += dir * 0.5f;
                        }

                        break;
                    }
                }

                if (!illusion)
                {
                    // Real bodies pass 10 as the third argument to CollisionRadiusPlayer, while
                    // decoys pass 0. A decoy that reports any contact dies at once.
                    CollisionRadiusPlayer(position, 8, 10, this);
                }
                else
                {
                    if (CollisionRadiusPlayer(position, 8, 0, this) > 0)
                    {
                        hitpoints = 0;
                        Death();
                    }
                }
                

                base.Update();
            }

            public override void Death()
            {
                if (!decrementedclones)
                {
                    if (enemytype == 1)
                    {
                        // Counter trace: a root splitting into 3 leaves the count at 3, and its
                        // own death drops it to 2. Two children then die at 2 and 1 and earn
                        // nothing. The last child dies with the count at 0 and is the only one
                        // that earns the kill and score.
                        if (clonebase.totalclones != 0)
                        {
                            nokillincrement = true;

                            score = 0;
                        }

                        clonebase.totalclones--;
                    }

                    decrementedclones = true;
                }

                base.Death();
            }

            void CreateClones(DayeloSplit enemy, int num)
            {
                Sound.Play("weapon", 1, -0.6f, true, position);

                // Using shottimer as its own upper bound raises it to at least 110, so 30 becomes
                // 110 while 150 is kept.
                shottimer = (int)MathHelper.Clamp(shottimer, 110, shottimer);

                Color clonecolor = new Color(255, 200, 50);
                if (Randomized)
                    clonecolor = HSV(GetRandomHue(), 0.7f, 1f, 1f);
                else if (version > 0)
                    clonecolor = new Color(100, 255, 100);

                for (int i = 0; i < 14; i++)
                {
                    // Fourteen particles are spread evenly, about 25.7° apart, at speed 6.
                    new Particle(enemy.position, AngleToVector((float)i * MathHelper.ToRadians(360 / 14f)) * 6, 2, 2, 0, clonecolor, Color.Black, 0, Main.rand.Next(30, 40), 0);
                }

                for (int i = 0; i < 5; i++)
                {
                    new Particle(enemy.position, Vector2.Zero, 3, 0, (float)i * .8f + 1, clonecolor, Color.Black, Main.rand.Next(-10, 11), Main.rand.Next(10, 40));
                }

                new Particle(enemy.position, Vector2.Zero, 0, 0, 5, GetDistortionColor(MathHelper.Pi / 2, 1), Color.Black, 0, 40, 7);

                float[] anglelist = new float[4];

                // Replays the seeded sequence past this move's own draw, then picks four distinct
                // diagonals by drawing again on any repeat. There are exactly four diagonals for
                // four slots, so the loop always finishes.
                Random rand = new Random(movementseed);
                for (int i = 0; i < nummoves * 2; i++)
                {
                    rand.Next(0, 4);
                }

                rand.Next(0, 4);

                for (int i = 0; i < 4; i++)
                {
                    bool repeated = true;

                    while (repeated)
                    {
                        repeated = false;

                        anglelist[i] = MathHelper.ToRadians(rand.Next(0, 4) * 90 + 45);

                        for (int j = 0; j < i; j++)
                        {
                            if (anglelist[i] == anglelist[j])
                            {
                                repeated = true;
                            }
                        }
                    }
                }

                // The chosen body takes the first angle. A real body also gets a movepercent of
                // −0.5 and zero speed, so it stays still for 50 frames before moving.
                enemy.angle = anglelist[0];
                enemy.movepercent = 0;
                enemy.maxspeed = 3;

                if (!enemy.illusion)
                {
                    enemy.movepercent = -0.5f;
                    enemy.speed = Vector2.Zero;
                }
                
                createdclones = true;

                // The first split builds three placeholders already marked deleted, so the loop
                // below replaces all three.
                if (clones.Count(e => true) == 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        nextversion = this.version;

                        clones.Add(new DayeloSplit(0, -1, enemy.position, false));
                        clones[i].donotspawnitems = true;
                        clones[i].nokillincrement = true;
                        clones[i].delete = true;
                    }
                }

                for (int i = 0; i < 3; i++)
                {
                    if (clones[i].delete)
                    {
                        nextversion = this.version;

                        // Each missing slot gets a new decoy at the chosen body's position, on one
                        // of the remaining angles, copying this body's drop settings and look.
                        // isDayeloFake makes it flicker, and one Update call runs its first frame
                        // at once.
                        clones[i] = new DayeloSplit(this.enemytype, -1, enemy.position, false);
                        clones[i].type = type;
                        clones[i].typesub = typesub;
                        clones[i].angle = anglelist[i + 1];
                        clones[i].movepercent = 0;
                        clones[i].maxspeed = 3;
                        clones[i].donotspawnitems = true;
                        if (willdropweapon)
                        {
                            clones[i].willdropweapon = true;
                        }
                        clones[i].ammochance = ammochance;
                        clones[i].healthchance = healthchance;
                        clones[i].weapondrop = weapondrop;
                        clones[i].nokillincrement = true;
                        clones[i].frame = frame;
                        clones[i].isDayelo = isDayelo;
                        clones[i].isDayeloFake = true;
                        clones[i].isEnemy = false;
                        clones[i].isTarget = isTarget;
                        clones[i].randomizedcolor = randomizedcolor;
                        clones[i].shadowmetal = shadowmetal;

                        clones[i].Update();
                    }
                }
            }

            void CreateClonesInfinite()
            {
                int splitcount = 0;

                // Gives splitcount = min(3, maxclones - live count). For example, with 3 alive and
                // maxclones 5, splitcount is 2.
                while (splitcount + clonebase.totalclones < maxclones && splitcount < 3)
                {
                    splitcount++;
                }

                // A split needs room for at least two bodies. A count of 4 with the cap at 5 gives
                // a splitcount of 1, so nothing happens.
                if (splitcount > 1)
                {
                    Sound.Play("weapon", 1, -0.3f, true, position);

                    shottimer = (int)MathHelper.Clamp(shottimer, 110, shottimer);

                    Color clonecolor = new Color(124, 77, 255);
                    if (Randomized)
                        clonecolor = HSV(GetRandomHue(), 0.7f, 1f, 1f);
                    else if (version > 0)
                        clonecolor = new Color(100, 255, 100);

                    for (int i = 0; i < 14; i++)
                    {
                        new Particle(position, AngleToVector((float)i * MathHelper.ToRadians(360 / 14f)) * 6, 2, 2, 0, clonecolor, Color.Black, 0, Main.rand.Next(30, 40), 0);
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        new Particle(position, Vector2.Zero, 3, 0, (float)i * .8f + 1, clonecolor, Color.Black, Main.rand.Next(-10, 11), Main.rand.Next(10, 40));
                    }

                    new Particle(position, Vector2.Zero, 0, 0, 5, GetDistortionColor(MathHelper.Pi / 2, 1), Color.Black, 0, 40, 7);

                    // Uses the same seeded draw as CreateClones, with one distinct diagonal per
                    // child.
                    float[] anglelist = new float[splitcount];

                    Random rand = new Random(movementseed);
                    for (int i = 0; i < nummoves * 2; i++)
                    {
                        rand.Next(0, 4);
                    }

                    rand.Next(0, 4);
                    

                    for (int i = 0; i < splitcount; i++)
                    {
                        bool repeated = true;

                        while (repeated)
                        {
                            repeated = false;

                            anglelist[i] = MathHelper.ToRadians(rand.Next(0, 4) * 90 + 45);

                            for (int j = 0; j < i; j++)
                            {
                                if (anglelist[i] == anglelist[j])
                                {
                                    repeated = true;
                                }
                            }
                        }
                    }

                    createdclones = true;

                    DayeloSplit enemy;

                    // Divides the parent's hitpoints with a floor of 1: 30 over 3 gives 10 each,
                    // and 2 over 3 gives 1.
                    int hp = hitpoints / splitcount;
                    hp = Math.Max(hp, 1);

                    // One random child inherits the parent's drops, and the others drop nothing.
                    int dropchild = Main.rand.Next(0, splitcount);

                    for (int i = 0; i < splitcount; i++)
                    {
                        nextversion = this.version;

                        enemy = new DayeloSplit(this.enemytype, clonetimeradd + 1, position, false);
                        enemy.type = type;
                        enemy.typesub = typesub;
                        enemy.angle = anglelist[i];
                        enemy.movepercent = 0;
                        enemy.maxspeed = 3;
                        enemy.donotspawnitems = true;
                        enemy.willdropweapon = false;
                        enemy.frame = frame;

                        enemy.hitpoints = hp;
                        // Starts one step short of full size.
                        enemy.spawnframe = 19;
                        enemy.isTarget = isTarget;
                        enemy.score = score;

                        enemy.shadowmetal = shadowmetal;

                        // Children continue the parent's seeded direction sequence.
                        enemy.movementseed = movementseed;
                        enemy.nummoves = nummoves;

                        enemy.ammochance = ammochance;
                        enemy.healthchance = healthchance;
                        
                        if (i == dropchild)
                        {
                            enemy.donotspawnitems = donotspawnitems;

                            enemy.willdropweapon = willdropweapon;
                            enemy.healthdrop = healthdrop;
                            enemy.genericammodrop = genericammodrop;
                            enemy.weapondrop = weapondrop;
                            enemy.weapondrop2 = weapondrop2;
                            enemy.ammodrop = ammodrop;
                        }
                        
                        enemy.Update();

                        // Linked to the family root only after its first update, then counted in
                        // the shared total.
                        enemy.clonebase = clonebase;

                        clonebase.totalclones++;
                    }

                    // The parent removes itself without drops or effect. Its Death finds the count
                    // nonzero, so it scores nothing.
                    spawnframe = 0;

                    donotspawnitems = true;
                    nodeatheffect = true;
                    hitpoints = 0;
                    Death();
                }
            }

            public override void Delete()
            {
                // Bodies removed without dying still take themselves off the family count.
                if (!decrementedclones && enemytype == 1)
                {
                    clonebase.totalclones--;
                }

                base.Delete();
            }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Decoys report a miss for every hit. Once their countdown reaches 1, any positive
                // damage also kills them.
                if (illusion)
                {
                    if (hitpoints > 1)
                    {
                        return DamageRet.Miss;
                    }

                    if (damage > 0 && hitpoints > 0)
                    {
                        hitpoints = 0;
                        Death();
                    }

                    return DamageRet.Miss;
                }

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (enemytype == 1)
                {
                    if (version > 0)
                    {
                        Color ghostcolor = new Color(1f, 1f, 1f, 0f);

                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 ghostoffset = AngleToVector((float)i * MathHelper.PiOver2) * 1;
                            // Upgraded type 1 bodies add four zero-alpha copies offset one pixel
                            // in each cardinal direction. These copies keep the eye centred.
                            DrawDayelo(spriteBatch, texture, position + new Vector2(0, -5) + ghostoffset, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), ghostcolor, ghostcolor, 0, numhorns, hornanimation);
                        }
                    }
                    
                    // Spawn stretch runs from (0, 8) at spawnframe 0 to (1, 1) at 20. A spawnframe
                    // of 10 gives (0.5, 4.5).
                    DrawDayelo(spriteBatch, texture, position + new Vector2(0, -5), new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), GetDefaultColor(), GetDefaultColor(), 1, numhorns, hornanimation);
                    return;
                }

                Color drawcolor1;
                // Version 2, when not Randomized, uses a blue body and a cyan eye whose alpha
                // comes from GetColorChangeAlpha.
                if (version == 2 && !Randomized)
                {
                    drawcolor1 = new Color(0f, 0f, 1f, GetColorChangeAlpha());
                }
                else
                {
                    drawcolor1 = GetDefaultColor();
                }

                Color drawcolor2;
                if (version == 2 && !Randomized)
                {
                    drawcolor2 = new Color(0f, 1f, 1f, GetColorChangeAlpha());
                }
                else
                {
                    drawcolor2 = GetDefaultColor();
                }

                if (version == 2)   //blink effect
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Version 2 draws two green copies whose scale is nudged by 0.3 toward
                        // opposite points of a circle that turns with frame.
                        DrawDayelo(spriteBatch, texture, position, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7) + AngleToVector((float)frame / -10 + (float)i * MathHelper.Pi) * 0.3f, new Color(0f, 1f, 0f, 0.4f), Color.Black, 1);
                    }
                }

                if (!illusion)
                {
                    DrawDayelo(spriteBatch, texture, position, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), drawcolor1, drawcolor2, 1);
                }
                else
                {
                    // Decoys keep their eye centred.
                    DrawDayelo(spriteBatch, texture, position, new Vector2((float)spawnframe / 20, 8 - (float)spawnframe / 20 * 7), drawcolor1, drawcolor2, 0);
                }
            }

            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                if (enemytype == 1)
                {
                    // The editor draws at a fixed size with no spawn stretch, no prongs and a
                    // centred eye.
                    DrawDayelo(spriteBatch, texture, position + new Vector2(0, -5), Vector2.One * size, GetDefaultColor(), GetDefaultColor(), 0);
                    return;
                }

                Color drawcolor1;
                // In the editor, version 2 uses a blue body and a green eye, whatever the
                // Randomized setting.
                if (version == 2)
                {
                    drawcolor1 = new Color(0f, 0f, 1f, GetColorChangeAlpha());
                }
                else
                {
                    drawcolor1 = GetDefaultColor();
                }

                Color drawcolor2;
                if (version == 2)
                {
                    drawcolor2 = new Color(0f, 1f, 0f, GetColorChangeAlpha());
                }
                else
                {
                    drawcolor2 = GetDefaultColor();
                }

                DrawDayelo(spriteBatch, texture, position, Vector2.One * size, drawcolor1, drawcolor2, 0);
            }
        }



        // ---------------------------------------------------------------------
        //  Teleport enemy

        public partial class DayeloTeleport : DayeloBase
        {
            int shottimer = 0;
            /// <summary>
            /// Set to the point two steps behind currentpoint.
            /// </summary>
            Vector2 teleportposition;

            public Vector2 pentagoncenter;
            /// <summary>
            /// Distance kept between pentagoncenter and the top and bottom margins.
            /// </summary>
            public int teleportradius = 150;
            public int currentpoint = 0;
            float pentagramrotation = 0;
            int teleportdelay = 0;

            /// <summary>
            /// Set to 1 when a jump happens and lowered 0.05 per frame, so it reaches 0 after 20
            /// frames.
            /// </summary>
            float teleporttimer = 0;

            public DayeloTeleport(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // Missions shift the spawn by the camera offset.
                if (gamemode == GameMode.Mission)
                {
                    spawnposition.X += camera;
                }

                hitpoints = 35;
                dropchance = 50;
                weapondrop = 1;
                weapondroplist = new int[] { weapondrop };
                aurasize = 1.5f;

                Init();
                // The first shot comes after a random delay from brickheight up to 119 frames.
                shottimer = rand.Next(brickheight, 120);

                pentagoncenter = spawnposition;
                teleportdelay = 0;
                currentpoint = 0;

                if (gamemode != GameMode.Mission)
                {
                    // Outside missions the body starts at point 0 with a random rotation. In
                    // missions it stays at the spawn, and SetOptionNum derives the center from
                    // that position.
                    pentagramrotation = RandAngle();

                    position = GetPoint(currentpoint);
                }
                else
                {
                    position = spawnposition;
                }

                teleportposition = position;

                processoffscreen = true;

                if (gamemode != GameMode.Mission && !loopvertically)
                {
                    // Moves the center, and the body with it, one pixel at a time until both ends
                    // are at least 32 pixels inside the play area. A center Y of 100 moves to 182.
                    if (pentagoncenter.Y - teleportradius < 32)
                    {
                        while (pentagoncenter.Y - teleportradius < 32)
                        {
                            pentagoncenter.Y++;
                            position.Y++;
                        }
                    }
                    if (pentagoncenter.Y + teleportradius > playheight - 32)
                    {
                        while (pentagoncenter.Y + teleportradius > playheight - 32)
                        {
                            pentagoncenter.Y--;
                            position.Y--;
                        }
                    }
                }
                
                if (gamemode == GameMode.Mission)
                {
                    if (screensidesthreshold + teleportradius > spawnposition.X)
                    {
                        spawnposition.X = (float)(screensidesthreshold + teleportradius);
                    }
                    if (spawnposition.X > playwidth - screensidesthreshold - teleportradius)
                    {
                        spawnposition.X = (float)(playwidth - screensidesthreshold - teleportradius);
                    }
                }

                // This picks the body row at 897 with its 61-row cell and the eye band starting at
                // 896.
                graphicoffset = 2;
                eyegraphic = 1;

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
                base.Init();
            }

            /// <summary>
            /// Option numbers 0 to 3 match the strings Top, Right, Bottom and Left, and give a
            /// rotation of num·90° − 90°. The center is set teleportradius back from position
            /// against that direction. The adjusted number is also passed to the base.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (gamemode == GameMode.Mission)
                {
                    if (IsLevelFlippedVertically())
                    {
                        if (num == 0 || num == 2)
                        {
                            // A vertical flip turns 0 into 2 and 2 into 4. 4 gives 270°, the same
                            // direction as 0's −90°, so Top and Bottom swap.
                            num += 2;
                        }
                    }
                    if (IsLevelFlippedHorizontally())
                    {
                        if (num == 1 || num == 3)
                        {
                            // A horizontal flip turns 1 into 3 and 3 into 5. 5 gives 360°, the
                            // same direction as 1's 0°, so Right and Left swap.
                            num += 2;
                        }
                    }
                    pentagramrotation = MathHelper.ToRadians(num * 90 - 90);
                    pentagoncenter = position - AngleToVector(pentagramrotation) * teleportradius;
                }

                base.SetOptionNum(num);
            }

            public override string[] GetOptionStrings()
            {
                return new string[] { "Start: Top", "Start: Right", "Start: Bottom", "Start: Left" };
            }


            public override void Spawning()
            {
                // Keeps the center moving with the camera while the spawn animation plays.
                pentagoncenter = AddCameraMovement(pentagoncenter);

                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override void DeSpawning()
            {
                pentagoncenter = AddCameraMovement(pentagoncenter);

                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                teleporttimer -= 0.05f;
                if (teleporttimer < 0)
                {
                    teleporttimer = 0;
                }

                if (hitthisframe)
                {
                    // A hit only starts the 50-frame delay when none is running, so repeated hits
                    // do not push the jump back.
                    if (teleportdelay == 0)
                    {
                        teleportdelay = 50;
                    }

                    hitthisframe = false;
                }

                if (teleportdelay > 0)
                {
                    teleportdelay--;

                    if (teleportdelay == 0)
                    {
                        teleporttimer = 1;

                        // Advances two points, resets the shot delay and starts teleporttimer.
                        currentpoint += 2;
                        shottimer = rand.Next(brickheight, 120);
                        Sound.Play("weapon", 1, 0, true, position);
                    }
                }

                // Rotation advances 0.003 radians per frame, about 2094 frames per full turn.
                pentagramrotation += .003f;
                
                if (shottimer <= 0 && !delete && !HixantExists())
                {
                    // Two shots leave in opposite directions at right angles to the current
                    // rotation, at speed 3.
                    float tempangle = pentagramrotation + MathHelper.PiOver2;
                    if (Randomized)
                    {
                        PandemoniumShot(0, 0f, position, tempangle, true);
                        PandemoniumShot(0, 0f, position, tempangle + MathHelper.Pi, false);
                    }
                    else
                    {
                        Sound.Play("shot2", 0.8f, 1, true, position);
                        new DayeloShot(0, position, AngleToVector(tempangle) * 3, true, this);
                        new DayeloShot(0, position, AngleToVector(tempangle + MathHelper.Pi) * 3, true, this);
                    }

                    shottimer = rand.Next(brickheight, 120);
                }
                else
                {
                    shottimer--;
                }

                CollisionRadiusPlayer(position, 8, 10, this);

                base.Update();

                // Position is set after base.Update, so any movement made there is replaced by
                // GetPoint.
                position = GetPoint(currentpoint);
                teleportposition = GetPoint(currentpoint - 2);
            }

            public override void OnCameraChange(int move)
            {
                // Position is rebuilt from pentagoncenter every frame, so the center must follow
                // the camera too.
                pentagoncenter = AddCameraMovement(pentagoncenter);

                base.OnCameraChange(move);
            }

            public override void Delete()
            {
                base.Delete();
            }
        }
    }
}
