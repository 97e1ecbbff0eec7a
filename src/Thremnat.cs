/*
 * A robot enemy in three setups chosen by type and upgrade version: two ground versions with
 * different sprite sheets, hit points and drops, and a type 2 robot with a jetpack. The
 * constructor registers it in Main.enemies. Spawning then lifts it above the camera and drops it
 * 23 px per frame until it lands, except a mission type 2 robot, which starts already flying.
 * JetpackUpdate and CreateFlame drive the jetpack robot's flight, laser and flames. After Death,
 * DeSpawning plays a slide, slice or crash phase that lowers despawnpercent to 0, explodes once,
 * and ends spawning on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Thremnat : Enemy
        {
            /// <summary>
            /// Set in Init to a random value from brickheight up to 179.
            /// </summary>
            int traveltime = 0;
            /// <summary>
            /// Either −1 or 1, chosen at random in Init; a non-zero direction replaces it in
            /// JetpackUpdate. It mirrors the death slide, the jetpack flames and the laser aim.
            /// </summary>
            public int traveldirection = 0;

            bool onground = false;

            bool barrier = false;

            /// <summary>
            /// While this is above zero, JetpackUpdate returns at once.
            /// </summary>
            public int spiketimer = 0;

            int collisionloops = 0;

            Vector2 oldposition = Vector2.Zero;
            Vector2 movementthisframe = Vector2.Zero;

            List<Vector2> shotlist = new List<Vector2>();

            /// <summary>
            /// Sprite grid settings chosen per version by the constructor: cell width in pixels,
            /// cells per row and texture index.
            /// </summary>
            int graphicwidth = 0;
            int numperrow = 0;
            int graphicpage = 0;
            int animationnum = 0;
            int animframe = 0;
            int animtimer = 0;

            int lastswordattack = 0;
            int lastlaser = 0;

            /// <summary>
            /// The shield size is 35 for early versions and 50 for version 2 and up.
            /// </summary>
            int barriersize = 0;

            /// <summary>
            /// Frames until the next jetpack shot. It is a float but is decremented in whole steps,
            /// so the exact test against 40 in JetpackUpdate still matches.
            /// </summary>
            float shoottimer = 0;
            int gunoffsetx  = 0;
            int gunoffsety  = 0;

            bool exploded = false;

            /// <summary>
            /// Drawing offset, changed to (15, 0) for versions 2 and up.
            /// </summary>
            Vector2 positionoffset = new Vector2(0, -4);
            /// <summary>
            /// Runs from 1 down to 0 during the death phase; reaching 0 triggers the explosion.
            /// </summary>
            public float despawnpercent = 1;

            Vector2 shieldcenter = Vector2.Zero;

            /// <summary>
            /// Pixels per frame, used both to lift the robot above the camera and for its fall back
            /// down.
            /// </summary>
            float spawndropspeed = 23;
            /// <summary>
            /// For a Dayelo, DeSpawning shrinks this by 0.1 per call and ends spawning once it
            /// drops below zero.
            /// </summary>
            float spawnwidth = 0;

            bool chargeshot = false;
            int chargecooldown = 0;
            /// <summary>
            /// Death sets slicedeath when the "slice" collision info is present. The death phase
            /// then moves sliceposition instead of sliding the robot.
            /// </summary>
            bool slicedeath = false;
            float sliceposition = 0;

            /// <summary>
            /// When 1, the spawn fall stops at once and the robot finishes spawning where it is.
            /// </summary>
            int overridegroundtime = 0;

            /// <summary>
            /// Frames the jetpack robot spends airborne after death; more than 120 forces the
            /// explosion.
            /// </summary>
            int deadtime = 0;
            int invincibletime = 0;
            /// <summary>
            /// Minimum frames the spawn fall must last, counted while the robot is lifted above the
            /// camera.
            /// </summary>
            int spawnmintime = 0;

            Texture2D jetpacktexture;
            /// <summary>
            /// Mode 0 stands until the blaster appears, and mode 1 flies.
            /// </summary>
            int jetpackmode = 0;
            /// <summary>
            /// Tilt in radians. It also rotates the flame offsets and aims the laser.
            /// </summary>
            float angle = 0;
            public float jetpackappeartime = 0;
            /// <summary>
            /// Bob phases in turns, randomised at takeoff so robots bob out of step.
            /// </summary>
            float xoscillate = 0;
            float yoscillate = 0;

            /// <summary>
            /// Animation tables indexed by animationnum: 0 stand, 1 start walking, 2 walk, 3 stop,
            /// 4 raise the cannon, 5 aim, 6 fire, 7 lower the cannon (then a new walk starts), 8
            /// death, 9 ground sword combo, 10 jump, 11 rising sword leap, 12 blade held, 13 blade
            /// retract. Frame counts, ticks per frame, the animation that follows, and whether the
            /// frontal shield is up (1). All four must keep the same length.
            /// </summary>
            static int[] maxanimframe = new int[] { 1, 2, 8, 2, 3, 1, 3, 3, 1, 12, 4, 8, 1, 5 };
            static int[] animspeed = new int[] { 4, 4, 4, 4, 3, 4, 2, 3, 4, 2, 4, 2, 4, 3 };
            static int[] nextanim = new int[] { 0, 2, 2, 0, 5, 5, 5, 0, 8, 0, 0, 12, 12, 0 };
            static int[] animshield = new int[] { 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0 };


            /// <summary>
            /// Type 1 becomes type 0 at version 2 or higher, and version 1 falls back to 0, so a
            /// ground robot is version 0 or version 2 and up. Type 0 below version 2 uses the 128
            /// px sheet, 30 hit points and a 50% drop chance. Type 0 from version 2 uses the 170 px
            /// sheet, 45 hit points plus 5 per version above 2, and a 75% drop chance. Any other
            /// type gets 65 hit points.
            /// </summary>
            public Thremnat(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                nextversion = GetUpgradeVersion(nextversion);
                if (type == 1)
                {
                    type = 0;
                    if (nextversion < 2)
                    {
                        nextversion = 2;
                    }
                }
                if (nextversion == 1)
                {
                    nextversion = 0;
                }

                position = FindSpawnPoint(spawnposition, true);
                editornameoffset = brickheight;
                editordropoffset = 20;
                enemytype = type;
                collisionradius[0] = 30;
                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-30, -40, brickheight, 96);

                if (enemytype == 0 && nextversion < 2)
                {
                    graphicwidth = 128;
                    numperrow = 8;
                    graphicpage = 16;
                    barriersize = 35;

                    hitpoints = 30;
                    gunoffsetx = 39;
                    gunoffsety = -11;
                    platformCollisionPoint = new Vector2[] { new Vector2(0, 56) };
                    interactWithPerbegs = true;
                    perbegHitbox = new Rectangle(-30, -40, brickheight, 96);
                    dropchance = 50;
                    weapondrop = 0;
                    ammodrop = maxammo / 2;
                    weapondroplist = new int[] { weapondrop };

                    version = nextversion;
                }
                else if (enemytype == 0 && nextversion >= 2)
                {
                    score *= 2; //Better point penalty

                    graphicwidth = 170;
                    numperrow = 6;
                    graphicpage = 17;
                    positionoffset.X = 15;
                    positionoffset.Y = 0;
                    barriersize = 50;

                    hitpoints = 45 + (nextversion - 2) * 5;
                    gunoffsetx = 39;
                    gunoffsety = -8;
                    platformCollisionPoint = new Vector2[] { new Vector2(0, 56) };
                    interactWithPerbegs = true;
                    perbegHitbox = new Rectangle(-30, -40, brickheight, 96);

                    dropchance = 75;
                    weapondrop = 1;
                    // Half the time the drop is 5 instead of 1. After that, a one-in-four roll
                    // overrides it to drop 1 together with a second drop of 5.
                    if (Main.rand.Next(0, 2) == 0)
                    {
                        weapondrop = 5;
                    }
                    if (Main.rand.Next(0, 4) == 0)
                    {
                        weapondrop = 1;
                        weapondrop2 = 5;
                    }
                    ammodrop = maxammo / 2;

                    weapondroplist = new int[] { 1, 5 };

                    version = nextversion; 
                }
                else
                {

                    hitpoints = 65;
                    if (gamemode != GameMode.Mission)
                    {
                        // 65 × 1.5 = 97.5, truncated to 97.
                        hitpoints = (int)(hitpoints * 1.5f);
                    }
                    weapondrop = 9;
                    dropchance = brickheight;
                    ammodrop = maxammo / 2;

                    weapondroplist = new int[] { 9 };
                    ignorerandomcolor = true;
                }
                diesfrombottom = false;
                noithirandh = true; //We can drop items all right! >_<

                Init();
                // The robot joins Main.enemies only when its spawn Y lies strictly between 0 and
                // playheight, or the level loops vertically, and couldnotspawn is not set. With
                // layer set, it is inserted at the front of the list instead of appended.
                if (position.Y > 0 && position.Y < playheight || loopvertically)
				{
                    if (!couldnotspawn)
					{
                        if (layer == true)
                        {
                            Main.enemies.Insert(0, this);
                        }
                        else
                        {
                            Main.enemies.Add(this);
                        }
                    }
                }

                if (enemytype == 0)
                {
                    // Version 3 replaces shots 0 to 2 and version 2 replaces shots 0 and 1.
                    if (version == 3)
                    {
                        replacedshots = new int[] { 0, 1, 2 };
                    }
                    else if (version == 2)
                    {
                        replacedshots = new int[] { 0, 1 };
                    }
                }

                if (!hasVerticalBorders)
                {
                    spawnmintime = 0;
                }

                if (enemytype == 2)
                {
                    targetsizeoverride = 4.5f;
                }
            }

            public override void Init()
            {
                traveldirection = Main.rand.Next(0, 2) * 2 - 1;
                traveltime = Main.rand.Next(brickheight, 180);

                // diesfromtop is true only while base.Init runs and false afterwards. Spawning
                // turns it back on once the robot lands after its fall from above the camera.
                diesfromtop = true;
                aurasize = 2.5f;
                base.Init();
                diesfromtop = false;
            }

            public override void Spawning()
            {
                // Platform snapping starts only once spawnframe reaches spawnmintime, so platforms
                // don't catch the robot while it is still falling back from above the camera.
                if ((spawnframe >= spawnmintime))
                {
                    platformAdjustYpos = new bool[] { true };
                }
                else
                {
                    platformAdjustYpos = new bool[] { false };
                }

                if (isDayelo)
                {
                    spawning = false;
                }
                else
                {
                    // Every case except a mission type 2 robot drops in; that one starts flying at
                    // once in the else branch.
                    if (gamemode != GameMode.Mission || enemytype != 2)
                    {
                        if (Sound.currentsong == 0)
                        {
                            if (IsLevel(mission, "MegatonKick"))
                            {
                                Sound.MusicPlay(2, 2, 30, false, 30);
                            }
                        }
                        // First frame: lift the robot in 23 px steps until it is at least 100 px
                        // above the camera top, counting steps into spawnmintime. Example:
                        // starting 360 px below cameray takes 20 steps and ends exactly at cameray
                        // − 100. The fall then lasts at least 20 frames, which brings it back to
                        // its start height.
                        if (spawnframe == 0)
                        {
                            interactWithPerbegs = false;
                            processoffscreen = true;
                            if (gamemode != GameMode.Mission || enemytype != 2)
                            {
                                while (position.Y > -100 + Main.cameray)
                                {
                                    position.Y -= spawndropspeed;
                                    spawnmintime++;
                                }
                            }
                            overridegroundtime = 0;
                        }
                        // If it falls out of a non-looping level outside missions, it restarts at
                        // the top at a random X from −200 to 199. In missions it is deleted and,
                        // when the level counts it, scored as a kill.
                        if (position.Y > Main.playheight + 100 && Main.loopvertically == false)
                        {
                            if (gamemode != GameMode.Mission)
                            {
                                position.Y = -100;
                                position.X = Main.rand.Next(-200, 200);
                            }
                            else
                            {
                                delete = true;
                                Sound.Play("thremnat", 1f, 0f, true, position);
                                if (bosslevel == false || isBoss)
                                {
                                    if (shadowmetal == false && isFriendly == false && isEnemy == true)
                                    {
                                        killsthisround++;
                                    }
                                }
                                if (isTarget)
                                {
                                    lasttarget = this;
                                }
                            }
                        }
                        // In a vertically looping level, passing the bottom of the view by more
                        // than 100 screen pixels forces the landing.
                        if (position.Y > Main.cameray + (Main.screenheight + 100) / Main.camerazoom && Main.loopvertically == true)
                        {
                            overridegroundtime = 1;
                        }
                        spawnframe++;
                        if (spawnframe >= spawnmintime)
                        {
                            interactWithPerbegs = true;
                        }

                        // The robot keeps falling while the point 56 px below its centre, its
                        // platform collision point, is clear, or while the minimum fall time is
                        // not over. A player-controlled robot or a forced landing skips the fall
                        // and lands this frame.
                        if (TerrainCheckCamera(position + new Vector2(0, 56)) == false || spawnframe < spawnmintime)
                        {

                            if (IsControlled() == false && overridegroundtime == 0)
                            {
                                position.Y += spawndropspeed;
                                Color col;
                                // The fall trail is yellowish for early versions, bluish for
                                // version 2 and up, and magenta for other types.
                                if (this.enemytype == 0 && this.version < 2)
                                {
                                    col = new Color(255, 255, (byte)Main.rand.Next(100, 255));
                                }
                                else if (this.enemytype == 0 && this.version >= 2)
                                {
                                    byte temp = (byte)Main.rand.Next(0, 255);
                                    col = new Color(temp, temp, 255);
                                }
                                else
                                {
                                    col = new Color(255, (byte)Main.rand.Next(100, 255), 255);
                                }
                                new Particle(position, new Vector2(Main.RandUnit(), 0), 0, 1.5f, 1.5f, col, Color.Black, 0, 10, new Vector2(0.2f, 1), new Vector2(0.1f, 1), 0);
                                return;
                            }
                        }
                        // On landing, only the type 2 robot keeps processing off screen, and
                        // diesfromtop comes on now that the robot is in play.
                        Sound.Play("teleport", 1f, 1f, true, position);
                        spawning = false;
                        if (enemytype != 2)
                        {
                            processoffscreen = false;
                        }
                        this.diesfromtop = true;
                    }
                    else
                    {
                        // A mission type 2 robot skips the fall and starts in flying mode, with
                        // the same setup JetpackUpdate applies at takeoff.
                        spawnframe = 20;
                        spawning = false;
                        this.diesfromtop = true;

                        animframe = 17;
                        angle = 0;
                        shoottimer = Main.rand.Next(200, 300);

                        xoscillate = (float)Main.rand.NextDouble();
                        yoscillate = (float)Main.rand.NextDouble();
                        jetpackmode = 1;
                    }
                }
            }

            public override void Death()
            {
                // If the "slice" collision info is positive, the death counts as a slice for
                // DeSpawning. A type 2 robot still in jetpack mode 0 has its tilt reset.
                if (CheckCollisionInfo("slice") > 0)
                {
                    slicedeath = true;
                }
                if (enemytype == 2)
                {
                    if (jetpackmode == 0)
                    {
                        angle = 0;
                    }
                }

                base.Death();
            }

            /// <summary>
            /// Runs on each frame of the death phase. Each branch lowers despawnpercent toward 0;
            /// at 0 a single explosion fires, and the following call ends spawning.
            /// </summary>
            public override void DeSpawning()
            {
                if (isDayelo)
                {
                    spawnwidth -= 0.1f;
                    if (spawnwidth < 0)
                    {
                        spawning = false;
                    }
                }
                else
                {
                    if (enemytype < 2)
                    {
                        // Ground robots hold the first frame of death animation 8, which is reset
                        // on every call.
                        animationnum = 8;
                        animframe = 0;
                        animtimer = 0;
                    }
                    if (enemytype == 2)
                    {
                        // The jetpack robot falls with gravity 0.1 per frame and is deleted once
                        // it is 200 px below a non-looping level.
                        if (position.Y > Main.playheight + 200 && Main.loopvertically == false)
                        {
                            delete = true;
                            Sound.Play("thremnat", 1f, 0f, true, position);
                            spawning = false;
                        }
                        frame++;
                        // Frames 18 and 19 alternate every 3 frames.
                        animframe = 18 + (int)(frame / 3) % 2;
                        speed.Y += 0.1f;

                        position += speed;

                        // notonground is true when any collision point is inside terrain. In that
                        // case the vertical step is undone, sideways speed loses 5% a frame, and
                        // despawnpercent drops 0.02, so 50 grounded frames lead to the explosion.
                        List<Vector2> list = GetPositionList();
                        bool notonground = false;
                        for (int i = 0; i < list.Count(); i++)
                        {
                            if (TerrainCheckCamera(position + list[i]))
                            {
                                notonground = true;
                            }
                        }
                        if (notonground)
                        {
                            position.Y -= speed.Y;
                            speed.Y = 0;
                            speed.X *= 0.95f;
                            despawnpercent -= 0.02f;
                        }
                        else
                        {
                            // deadtime counts only airborne frames and is never reset, so 121
                            // airborne frames in total also end the phase.
                            deadtime++;
                            if (deadtime > 120)
                            {
                                despawnpercent = 0;
                                notonground = true;
                            }
                        }
                        if (jetpacktexture != null)
                        {
                            int numparticle = 1;
                            if (despawnpercent <= 0)
                            {
                                numparticle = 20;
                            }
                            // One flame per frame, or 20 faster ones on the exploding frame. Each
                            // starts at a random pixel of the jetpack texture with alpha above
                            // 200, found by repeated random picks in x 3–299 and y 18–169. Its
                            // position is then measured from the sprite point (242, 124).
                            for (int i = 0; i < numparticle; i++)
                            {
                                bool foundcolor = false;
                                Color[] array = new Color[1];
                                int x = 0;
                                int y = 0;
                                while (!foundcolor)
                                {
                                    x = Main.rand.Next(3, 300);
                                    y = Main.rand.Next(18, 170);
                                    jetpacktexture.GetData<Color>(0, new Rectangle(x, y, 1, 1), array, 0, 1);
                                    if (array[0].A > 200)
                                    {
                                        foundcolor = true;
                                    }
                                }
                                float flamespeed = (float)Main.rand.NextDouble() + 1;
                                if (despawnpercent <= 0)
                                {
                                    flamespeed = (float)Main.rand.NextDouble() * 4;
                                }
                                CreateFlame(new Vector2((float)x, (float)y) - new Vector2(242, 124), new Vector2(Main.RandUnit(), -1), flamespeed, 1);
                            }
                        }
                    }
                    else
                    {
                        // A normal death slides the robot against traveldirection, 3 px times the
                        // remaining despawnpercent per frame, over 45 frames. A slice death lasts
                        // 60 frames and moves sliceposition instead.
                        if (!slicedeath)
                        {
                            despawnpercent -= 1 / 45f;
                            position += new Vector2(-3 * traveldirection, 0) * despawnpercent;
                        }
                        else
                        {
                            despawnpercent -= 1 / 60f;
                            sliceposition += 0.3f * -traveldirection * despawnpercent;
                        }
                    }
                    // This test runs before the despawnpercent test, so the explosion happens once
                    // and the next call ends spawning.
                    if (exploded)
                    {
                        spawning = false;
                        return;
                    }
                    if (despawnpercent <= 0)
                    {
                        Sound.Play("thremnat", 0.6f, 0f, true, position);
                        if (enemytype == 0 && version >= 2)
                        {
                            Sound.Play("thremnat", 0.6f, -1f, true, position);
                        }
                        Color particlecol;
                        if (this.enemytype == 0 && this.version < 2)
                        {
                            particlecol = new Color(255, 255, 100);
                        }
                        else if (this.enemytype == 0 && this.version >= 2)
                        {
                            particlecol = new Color(150, 150, 255);
                        }
                        else
                        {

                            particlecol = new Color(255, 100, 255);
                        }
                        exploded = true;
                        // Eight large explosions every 45° (360 / 8), then four small ones every
                        // 90°.
                        int numparticle = 8;
                        for (int i = 0; i < numparticle; i++)
                        {
                            new ThremnatExplosion(position, MathHelper.ToRadians(i * (360 / numparticle)), 1f, particlecol, 100);
                        }
                        numparticle = 4;
                        for (int i = 0; i < numparticle; i++)
                        {
                            new ThremnatExplosion(position, MathHelper.ToRadians(i * (90)), 0.4f, particlecol, 100);
                        }
                        new ParticleIthirandh(position);
                        new ParticleIthirandh(position);
                        if (this.enemytype == 0 && this.version >= 2)
                        {
                            BigExplosion(position, 25, 0.2f, 0.3f, Color.Blue);
                        }
                        // The jetpack robot adds a burst of particles and fire, a bigger screen
                        // shake, its own blast sound and a lava pillar check.
                        if (this.enemytype == 2)
                        {
                            for (int ii = 0; ii < 15; ii++)
                            {
                                new Particle(position, AngleToVector(RandAngle()) * (float)Main.rand.NextDouble() * 3, 0, 4, Main.rand.Next(10, 40) / 10.0f, Color.White, new Color(particlecol, 0), Main.rand.Next(-10, 10), Main.rand.Next(10, 35));
                            }
                            for (int ii = 0; ii < 25; ii++)
                            {
                                Vector2 particoffset = AngleToVector(RandAngle()) * (float)Main.rand.NextDouble() * 70;
                                new Particle(position + particoffset, particoffset / 10, 2, 5, 0, Color.White, particlecol, Main.rand.Next(-10, 10), Main.rand.Next(5, 30));
                                ParticleSp particle = new ParticleSp(ParticleSpType.Fire);

                                particle.position = position;
                                particle.speed = AngleToVector(RandAngle()) * RandUnit() * 4;
                                particle.scale = new Vector2((float)Main.rand.NextDouble() + 1);
                                particle.deletetime = Main.rand.Next(20, 40);
                                if (Main.rand.Next(0, 2) == 0)
                                {
                                    particle.graphics.Y += 40;
                                }

                            }
                            
                            ShakeScreen(20, 20);
                            BigExplosion(position, 20, 0.2f, 0.3f, Color.Pink);
                            Sound.Play("explode2", 0.7f, 1f, true, position);
                            CheckIfExplosionCreatesLavaPillar(position);
                        }
                        ShakeScreen(15, 5);
                        new Particle(position, Vector2.Zero, 1, 0f, 15f, new Color(255, 0, 0, 100), Color.Black, 0, 100, 1);
                    }
                }
            }

            /// <summary>
            /// The Gunner's flight; Update leaves everything else to it. Until the blaster has
            /// appeared (jetpackappeartime counts seconds up to 2) the robot stands where it
            /// landed. Then it flies, bobbing around one spot and never turning round, and every
            /// 150 to 249 frames charges and fires a laser along its facing, which pushes it back.
            /// </summary>
            void JetpackUpdate()
            {
                // Under the spike timer the normal Update path moves and finishes the robot.
                if (spiketimer > 0)
                {
                    return;
                }
                // A spawner that sets direction chooses the facing.
                if (direction != 0)
                {
                    traveldirection = direction;
                }
                if (jetpackappeartime < 2)
                {
                    jetpackappeartime += 1 / 60f;
                }
                if (!IsControlled())
                {
                    CollisionRadiusPlayer(position, 25, 5f, this);
                }

                // Mode 0 holds still until jetpackappeartime reaches 2, which takes 120 calls at
                // 1/60 each. It then takes off with random bob phases and a first shot 200 to 299
                // frames away.
                if (jetpackmode == 0)
                {
                    speed = Vector2.Zero;
                    if (jetpackappeartime >= 2)
                    {
                        jetpackmode = 1;
                        animframe = 17;
                        shoottimer = rand.Next(200, 300);
                        xoscillate = (float)rand.NextDouble();
                        yoscillate = (float)rand.NextDouble();
                        Sound.Play("explode2", 0.5f, 1f, true, position);
                    }
                }
                else
                {
                    // The phases are in turns. The speeds are cosines of them, so the robot swings
                    // about 48 px sideways (300-frame period) and 29 px up and down (180 frames).
                    xoscillate += 1 / 300f;
                    yoscillate += 1 / 180f;
                    speed = new Vector2((float)Math.Cos(xoscillate * MathHelper.TwoPi), (float)Math.Cos(yoscillate * MathHelper.TwoPi));
                    // Thrust lifts it off any ground below.
                    if (TerrainCheckCamera(position + new Vector2(0, 60)))
                    {
                        speed.Y = -2;
                    }
                    // The tilt follows sideways speed plus knockback, mirrored by facing; sideways
                    // speed 1 with no knockback gives 0.08 rad.
                    angle = (speed.X + knockback.X) * 0.08f * traveldirection;

                    if (frame % 2 == 0)
                    {
                        CreateFlame(new Vector2(rand.Next(20, 80), 150) - new Vector2(242, 124), new Vector2(RandUnit() * 0.3f, 1), (float)rand.NextDouble() * 2 + 3, 1);
                    }

                    // The shot timer runs only once the blaster has fully appeared.
                    if (jetpackappeartime >= 2)
                    {
                        shoottimer--;
                    }
                    // Forward is the tilt direction mirrored horizontally by facing, and the
                    // muzzle sits 58 px along it.
                    Vector2 forward = AngleToVector(angle) * new Vector2(traveldirection, 1);
                    Vector2 muzzle = position + forward * 58;
                    if (shoottimer == 40)
                    {
                        Sound.Play("charge", 1, -0.4f, true, position);
                    }
                    // In the last 40 frames before a shot, every other frame draws a one-frame
                    // bolt from the muzzle to a point 80 px away in a random direction, whose far
                    // end moves inward at 4 px per frame.
                    if (shoottimer < 40 && frame % 2 == 0)
                    {
                        Vector2 unitvector = AngleToVector(RandAngle());
                        ParticleSp particle = new ParticleSp(ParticleSpType.Lightning);
                        particle.position = muzzle;
                        particle.position2 = muzzle + unitvector * 80;
                        particle.speed2 = -unitvector * 4f;
                        particle.customlasercolor = true;
                        particle.colortarget = new Color(255, 100, 255);
                        particle.deletetime = 1;
                    }
                    if (shoottimer <= 0)
                    {
                        // The laser travels forward at 8 per frame and is player controlled when
                        // the robot is. The knockback of 6 opposite to forward is added to
                        // position each call below.
                        new ReallyBigLaser(muzzle, forward * 8, this, true).isPlayerControlled = IsControlled();
                        knockback = -forward * 6;
                        shoottimer = rand.Next(150, 250);
                    }
                }

                // Knockback is applied to position before base.Update, so the recoil moves the
                // robot in the same call.
                knockbackdecay = 0.03f;
                position += knockback;
                base.Update();
            }

            /// <summary>
            /// One flame of the jetpack. offset is a point on the jetpack sprite measured from the
            /// robot's centre, mirrored with the facing and turned with the tilt; direction is the
            /// flame's direction on screen.
            /// </summary>
            void CreateFlame(Vector2 offset, Vector2 direction, float flamespeed, int layer)
            {
                // The offset is mirrored by facing and then rotated by the tilt about the robot's
                // centre.
                offset.X *= traveldirection;
                ParticleSp flame = new ParticleSp(ParticleSpType.Fire);
                flame.position = position + RotateVectorAroundPoint(offset, Vector2.Zero, angle);
                flame.speed = direction * flamespeed;
                flame.angle = AngleTo(Vector2.Zero, flame.speed);
                flame.scale = new Vector2((float)rand.NextDouble() + 0.5f);
                flame.deletetime = rand.Next(10, 30);
                // scaleadd shrinks the flame to zero over its lifetime; scale 1 with deletetime 20
                // loses 0.05 a frame.
                flame.scaleadd = flame.scale / -flame.deletetime;
                flame.layer = layer;
            }
        }
    }
}
