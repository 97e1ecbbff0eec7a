/*
 * Runs the Yolomacho boss. The constructor sets its stats from the upgrade version, Spawning keeps
 * the camera on it for 20 frames, and Death and DeSpawning play its defeat. Upgraded versions go
 * through a long staged death in DeSpawning: quick random poses with flashes, then BossDespawning,
 * then a hand-off into the Dead action with actiontimer at -150. Version 0 enters Dead directly
 * from Death. The Dead action plays a scripted stomp from the animdata table, clears other enemies
 * and shots, and can pin the player under its foot.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public partial class Yolomacho : Enemy
        {
            List<Particle> reflectparticles = new List<Particle>();
            List<EnemyShot> reflectshots = new List<EnemyShot>();
            float beampercent = 1;
            /// <summary>
            /// Each row is one animation. This file reads column 1 as the frame count, column 2 as
            /// the frames advanced per tick, and column 3 as the row played next. Rows 25, 27 and
            /// 29 name themselves as next, so they hold their last pose. Example: row 26 has 3
            /// frames at 1/4 per tick, which Dead halves to 1/8, so it runs 24 ticks before moving
            /// to row 27.
            /// </summary>
            float[,] animdata =
            {
                {0, 1, 1, 0},
                {1, 1, 1, 1},
                {2, 1, 1, 2},
                {3, 1, 1, 3},

                {4, 6, 1.0f / 4, 4},

                {10, 4, 1.0f / 7, 6},
                {13, 1, 1.0f / 4, 6},
                {14, 3, 1.0f / 8, 8},
                {17, 1, 1.0f / 4, 8},
                {18, 2, 1.0f / 4, 10},
                {20, 3, 1.0f / 3, 10},
                {23, 2, 1.0f / 8, 12},
                {25, 4, 1.0f / 4, 12},
                {29, 1, 1.0f / 4, 13},
                {30, 1, 1.0f / 6, 15},
                {31, 1, 1.0f / 4, 15},
                {32, 1, 1.0f / 6, 17},
                {33, 1, 1.0f / 4, 17},
                {34, 2, 1.0f / 6, 19},
                {36, 1, 1.0f / 4, 19},
                {37, 1, 1.0f / 30, 21},
                {38, 2, 1.0f / 6, 22},
                {40, 1, 1.0f / 4, 22},
                {42, 2, 1.0f / 6, 4},
                {41, 1, 1.0f / 4, 24},
                {44, 1, 1.0f / 4, 25},
                {45, 3, 1.0f / 4, 27},
                {48, 1, 1.0f / 4, 27},
                {49, 3, 1.0f / 4, 29},
                {51, 1, 1.0f / 4, 29},
                {52, 3, 1.0f / 8, 6},

            };

            public Yolomacho(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                // Any positive upgrade version collapses to 4, so only versions 0 and 4 reach the
                // rest of the class, including the effect choice below.
                version = GetUpgradeVersion(nextversion);

                if (version > 0)
                    version = 4;

                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);

                tex = new Texture2D[2];
                tex[0] = Content.Load<Texture2D>("bosses/yolomacho");
                tex[1] = Content.Load<Texture2D>("bosses/yolomacho2");
                if (version == 0)
                    fx = enemyEffect;
                else
                    fx = Content.Load<Effect>("yolomachofx");

                processoffscreen = true;

                action = Action.Opening;
                actiontimer = 0;
                animation = 0;
                direction = -1;

                // Version 0 gives 1000 hit points and version 4 gives 1440.
                hitpoints = 1000 + version * 110;

                invincible = true;
                breakspikes = true;
                lavaimmune = true;
                collisionradius.Add(0);
                collisionradius.Add(0);
                collisionoffset.Add(Vector2.Zero);
                collisionoffset.Add(Vector2.Zero);

                // The three foot points sit 107 below the centre, the same distance DeSpawning
                // uses as the floor for the impale check.
                platformCollisionPoint = new Vector2[] { new Vector2(-30, 107), new Vector2(0, 107), new Vector2(30, 107) };

                Init();

                if (layer == true)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }

            public override void Init()
            {
                score = 500;
                base.Init();
            }

            public override void InitBoss()
            {
                CreateHealthBar("Yolomacho");
                base.InitBoss();
            }

            public override void Spawning()
            {
                // This runs every frame while spawning, so the camera focus list gets the boss
                // position eight times per frame for 20 frames.
                for (int i = 0; i < 8; i++)
                {
                    camerafocuspoints.Add(position);
                }

                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                // Non-boss instances return before base.Death, so none of the defeat handling
                // below runs for them.
                if (!isBoss)
                    return;

                Vector2 yoffset = new Vector2(0, -50);
                // Only version 0 with a pending death delay switches to Dead here. Upgraded
                // versions keep their action and get their staged death in DeSpawning. The 50-unit
                // lift stays in place through base.Death and the Damage call.
                if (deathdelay > 0 && version <= 0)
                {
                    action = Action.Dead;
                    actiontimer = 0;

                    animation = 25;
                    animframe = 0;

                    direction = 1;

                    position += yoffset;
                    speed = Vector2.Zero;
                }

                ammochance = 0;
                healthchance = 0;

                base.Death();

                // After base.Death, a Dead boss becomes a plain enemy with no score and no kill
                // count. It takes a 200-damage hit at its own position and is then lowered back by
                // the 50 units added above.
                if (action == Action.Dead)
                {
                    score = 0;
                    isBoss = false;

                    nokillincrement = true;
                    Damage(position, 200, NewShotID(), new int[] { }, true, 1, true);
                    position -= yoffset;
                }
            }

            public override void DeSpawning()
            {
                // This is the staged death for upgraded versions. It runs until the hand-off below
                // sets donewithstupiddeathanimation.
                if (version > 0 && donewithstupiddeathanimation == false)
                {
                    speed.X = 0;
                    speed.Y += 0.4f;
                    Rectangle rect = new Rectangle(-50, -50, 100, 157);
                    knockback = Vector2.Zero;
                    StandardCollision(rect, 4);
                    position += speed;

                    for (int i = 0; i < 8; i++)
                    {
                        camerafocuspoints.Add(position);
                    }

                    if (levelendtimer > 5)
                        levelendtimer = 5;

                    // During the first two poses, every enemy within radius 10000 is hit with
                    // scoring turned off. The round's kill count is restored afterward so those
                    // kills add nothing, and non-player enemy shots are deleted.
                    if (deathpose < 2)
                    {
                        Scoring.ScoreOff();
                        int keepkillscount = killsthisround;
                        CollisionRadiusEnemy(position, 10000, ushort.MaxValue, -1, new int[]
                        {
                        }, true, 1.5f, Vector2.Zero);
                        Scoring.ScoreOn();
                        killsthisround = keepkillscount;

                        foreach (EnemyShot o in enemyshots)
                        {
                            if (!o.isPlayerControlled)
                                o.delete = true;
                        }
                    }

                    // The wait between poses is 60 times 0.88 to the power of deathpose, with a
                    // floor of 5, and zero before the first pose. Example: at deathpose 5 the wait
                    // is about 31.7 ticks, and from deathpose 20 on the floor of 5 applies.
                    float delaytime = 60;
                    for (int i = 0; i < deathpose; i++)
                    {
                        delaytime *= 0.88f;
                    }
                    if (delaytime < 5)
                        delaytime = 5;

                    if (deathpose == 0)
                        delaytime = 0;

                    if (deathposedelay > delaytime)
                    {
                        deathposedelay = 0;
                        deathpose++;

                        int keepanimation = animation;

                        // Seeding with deathpose squared plus 1000 makes the pose sequence the
                        // same in every run. The loop draws again until the pick differs from the
                        // current animation.
                        Random rand = new Random(deathpose * deathpose + 1000);
                        int[] possible = new int[] { 0, 1, 2, 3, 30, 10, 17 };
                        while (animation == keepanimation)
                        {
                            keepanimation = possible[rand.Next(0, possible.Length)];
                        }

                        // Poses 1 to 4 override the random pick and show rows 0 to 3 in order.
                        if (deathpose <= 4)
                            keepanimation = deathpose - 1;

                        // Flash and shake fade as poses add up: pose 15 gives 0.5, so a
                        // half-strength flash and a shake of 5. Explosion volume falls as
                        // bossdespawntimer rises toward 80.
                        float localvolfromdeath = 1f - deathpose / 30f;
                        float globalvolfromdeath = 1 - bossdespawntimer / 80f;
                        Sound.Play("explode2", 1f * globalvolfromdeath, 0);
                        Sound.Play("explode2", 1f * globalvolfromdeath, -1);
                        if (localvolfromdeath > 0)
                            ScreenFlash(localvolfromdeath, 15);
                        ShakeScreen(30, 10f * localvolfromdeath);

                        animation = keepanimation;
                        animframe = 0;
                    }

                    frame++;
                    deathposedelay++;

                    // After pose 20, the generic boss despawn runs each tick, with the position
                    // lifted 50 units only for that call.
                    if (deathpose > 20)
                    {
                        if (bossdespawntimer == 0)
                            Sound.Play("bossexplode", 1, -1);

                        Vector2 yoffset = new Vector2(0, -50);
                        Vector2 keepposition = position;
                        position += yoffset;
                        BossDespawning();
                        position = keepposition;

                        // Once spawning reads false after BossDespawning, the boss switches to
                        // Dead with actiontimer at -150. This makes the Dead script start 150
                        // ticks later than it does for version 0, and spawning is set back to
                        // true.
                        if (spawning == false)
                        {
                            //we are now onto normal death
                            donewithstupiddeathanimation = true;
                            spawning = true;
                            action = Action.Dead;
                            actiontimer = -150;

                            animation = 25;
                            animframe = 0;

                            direction = 1;
                        }
                    }
                }
                else if (action == Action.Dead)
                {
                    // During that negative lead-in, the level-end countdown is held at brickheight
                    // or lower.
                    if (actiontimer < 0 && levelendtimer > brickheight)
                        levelendtimer = brickheight;

                    frame++;

                    speed.Y += 0.4f;
                    Rectangle rect = new Rectangle(-50, -50, 100, 157);
                    knockback = Vector2.Zero;
                    StandardCollision(rect, 4);
                    position += speed;

                    direction = 1;

                    // Animation runs at half the table speed in this state, and when a row ends
                    // the next row comes from column 3.
                    animframe += animdata[animation, 2] / 2;
                    if (animframe >= animdata[animation, 1])
                    {
                        // The end of row 26 is the landing: it plays stomp sounds and six dust
                        // clouds along the floor, from 90 left to 60 right of centre.
                        if (animation == 26 && animdata[animation, 3] == 27)
                        {
                            Sound.Play("yolomowalkdouble", 0.7f, -0.32f, true, position);
                            Sound.Play("yolomowalkdouble", 0.7f, -0.72f, true, position);

                            Sound.Play("mechstep", 0.7f, 0, true, position);

                            Sound.Play("crash", 1, -.62f, true, position);
                            Sound.Play("crash", 1, -1, true, position);
                            for (int i = -3; i <= 2; i++)
                            {
                                DustBig(position + new Vector2(i * 30, 100), 10, direction);
                            }
                        }
                        animation = (int)animdata[animation, 3];
                        animframe = 0;
                    }

                    actiontimer++;
                    // Timeline: row 26 starts at tick 120 and row 28 at tick 180. The achievement
                    // at tick 240 is granted only when saving is allowed and the level is not
                    // custom.
                    if (actiontimer == 120)
                    {
                        animation = 26;
                        animframe = 0;
                    }
                    if (actiontimer == 180)
                    {
                        animation = 28;
                        animframe = 0;
                    }

                    if (actiontimer == 240 && Cheats.AllowSave() && !customlevel)
                    {
                        achievements.Add("yolomacho", 1);
                    }

                    // On the first Dead tick, the same clean-up as the staged death runs, clearing
                    // other enemies and enemy shots with no score or kill credit.
                    if (actiontimer == 1)
                    {
                        Scoring.ScoreOff();
                        int keepkillscount = killsthisround;
                        CollisionRadiusEnemy(position, 10000, ushort.MaxValue, -1, new int[]
                        {
                        }, true, 1.5f, Vector2.Zero);
                        Scoring.ScoreOn();
                        killsthisround = keepkillscount;

                        foreach (EnemyShot o in enemyshots)
                        {
                            if (!o.isPlayerControlled)
                                o.delete = true;
                        }
                    }

                    // impaleradius is 1 in rows 27 to 29. In row 26 it ramps from -1 to 1 across
                    // the three frames, so it turns positive once animframe passes 1.5.
                    float impaleradius = 0;
                    if (animation == 27 || animation == 28 || animation == 29)
                        impaleradius = 1;
                    if (animation == 26)
                        impaleradius = MathHelper.Lerp(-1, 1, animframe / animdata[animation, 1]);

                    float floor = position.Y + 107;

                    float floordist = Math.Abs(player.position.Y - floor);
                    // The player is caught when within 70 horizontally and either within 20 of the
                    // floor during row 26 or already squished. Once squished, the floor distance
                    // no longer matters.
                    if (Math.Abs(player.position.X - position.X) < 70)
                    {
                        if ((floordist < 20 && animation == 26) || player.squishpercent > 0)
                        {
                            if (impaleradius > 0 && player.enemycontrolling == null)
                            {
                                // The 10 damage lands only on the first caught tick. After that
                                // the player is pulled a tenth of the way to the floor each tick,
                                // frozen and kept stunned, with squishpercent clamped to 0..1.
                                if (player.squishpercent == 0)
                                    DamagePlayer(position, 10, 2);
                                player.position.Y += (floor - player.position.Y) / 10;
                                player.yspeed = 0;
                                player.onground = true;
                                player.xspeed = 0;
                                player.squishpercent = impaleradius;
                                player.stunframes = 2;
                                player.squishpercent = MathHelper.Clamp(player.squishpercent, 0, 1);
                            }
                        }
                    }

                    bossdespawntimer++;
                }
                else
                {
                    // Any other despawn case, with no staged death pending and no Dead action,
                    // uses the generic boss despawn.
                    BossDespawning();
                }
            }
        }
    }
}
