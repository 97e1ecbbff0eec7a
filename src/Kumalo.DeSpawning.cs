/*
 * Runs the Kumalo boss's despawn for one frame and is meant to be called repeatedly while
 * bossdespawntimer advances. It first nudges waterlevel one unit toward a range chosen by newtype.
 * When version is above zero it plays a staged exit: a one-time burst on the first frame, a glow
 * and sound up to frame 90, then a fall that stops on terrain, a pause, and a countdown of
 * spawnframe that finally clears spawning. Otherwise it defers to BossDespawning and shrinks type
 * 3 acid tiles. Tentacles are deleted whenever spawning is false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        //Boss
        public partial class Kumalo : Enemy
        {
            public override void DeSpawning()
            {
                //Set the water level based on the new world
                if (newtype == 2)
                {
                    // The clamp also snaps an out-of-range level straight into range. With
                    // playheight 600 the flipped range is 120 to 300 and the normal range is 300
                    // to 480, so each frame moves the level one unit toward 120 or 480.
                    if (IsWaterFlippedVertically())
                    {
                        waterlevel = MathHelper.Clamp(waterlevel - 1, playheight / 5, playheight / 2);
                    }
                    else
                    {
                        waterlevel = MathHelper.Clamp(waterlevel + 1, playheight / 2, playheight * 4 / 5);
                    }
                }
                // Both lowering ranges end at playheight / 2, so flipped or not, the level creeps
                // toward the middle of the play area by one unit every second frame.
                if (version > 0)
                {
                    //Lower the water level if necessary
                    if (newtype != 2 && bossdespawntimer % 2 == 0 && !inDatabase && !waterIsLava)
                    {
                        float lowerwaterspeed = 1;
                        if (IsWaterFlippedVertically())
                        {
                            waterlevel = MathHelper.Clamp(waterlevel + lowerwaterspeed, 0, playheight / 2);
                        }
                        else
                        {
                            waterlevel = MathHelper.Clamp(waterlevel - lowerwaterspeed, playheight / 2, playheight);
                        }
                    }
                    // Zero marks the first despawn frame. Setting the timer to 1 here keeps this
                    // setup from running again.
                    if (bossdespawntimer == 0)
                    {
                        ScreenFlash(1, 30);
                        animation = 8;
                        animframe = 0;
                        bossdespawntimer = 1;
                        speed = Vector2.Zero;
                        spawning = true;
                        Color colorofscreen;
                        // The same three-way colour choice by newtype is repeated in the per-frame
                        // glow below.
                        if (newtype == 0)
                        {
                            colorofscreen = new Color(255, 255, 50);
                        }
                        else if (newtype == 1)
                        {
                            colorofscreen = new Color(50, 150, 255);
                        }
                        else
                        {
                            colorofscreen = new Color(255, 50, 50);
                        }

                        for (int i = 0; i < 120; i++)
                        {
                            float angle = RandAngle();
                            new Particle(position, AngleToVector(angle) * RandUnit() * 5, 5, 0.3f, 1, Color.White, colorofscreen, 0, rand.Next(30, 120), Vector2.One, new Vector2(1, 0), angle, (int)SpriteBlendMode.None);
                        }
                        for (int i = 0; i < 20; i++)
                        {
                            new ParticleIthirandh(position + new Vector2(0, 20), 1, 1.5f, 1, true, rand.Next(brickheight, 120), colorofscreen, true, SpriteBlendMode.Additive);
                        }
                        // The array is emptied after each Delete, so the check at the end of the
                        // method finds nothing left to delete on this path.
                        for (int i = 0; i < tentacles.Length; i++)
                        {
                            tentacles[i].Delete();
                        }
                        tentacles = new Tentacle[0];

                        //This is the new world! We're about to switch
                        Enemy.nextversion = version;
                        // nextversion is assigned before the head is created, so the head is built
                        // after the shared value changes.
                        new KumaloHead(0, newtype, position + new Vector2(0, -40), true);

                        levelendexplosiontimer = 0;
                        levelendtimer = 0;
                    }
                    else if (spawnframe < 20)
                    {
                        spawnframe--;
                        if (spawnframe <= 0)
                        {
                            spawning = false;
                        }
                    }
                    else
                    {
                        spawning = true;
                        // Adds one additive glow particle every fourth frame, for example on
                        // frames 4, 8 and 12.
                        if (bossdespawntimer % 4 == 0)
                        {
                            Color colorofscreen;
                            if (newtype == 0)
                            {
                                colorofscreen = new Color(255, 255, 50);
                            }
                            else if (newtype == 1)
                            {
                                colorofscreen = new Color(50, 150, 255);
                            }
                            else
                            {
                                colorofscreen = new Color(255, 50, 50);
                            }
                            new ParticleIthirandh(position + new Vector2(0, 20), 1, 1.5f, 1, true, rand.Next(brickheight, 120), colorofscreen, true, SpriteBlendMode.Additive);
                        }
                        if (bossdespawntimer == 90)
                        {
                            Sound.Play("decompression", 1f);
                        }
                        // After frame 90 the boss falls, gaining 0.2 speed per frame.
                        if (bossdespawntimer > 90)
                        {
                            speed.Y += 0.2f;
                            // Scans a 60 by 100 box of offsets around position. Any terrain hit
                            // zeroes the vertical speed, so the boss stops once it touches ground.
                            for (int i = -30; i < 30; i++)
                            {
                                for (int j = -50; j < 50; j++)
			                    {
                                    if (TerrainCheckCamera(position + new Vector2(i, j)))
                                    {
                                        speed.Y = 0;
                                    }
                                }
                            }
                            if (speed.Y == 0)
                            {
                                // Once landed, speed.X serves only as a frame counter in this
                                // method. After it passes 60, each frame emits 20 particles and
                                // lowers spawnframe by one, until the branch above takes over.
                                speed.X++;
                                if (speed.X > 60)
                                {
                                    Color colorofscreen1;
                                    if (newtype == 0)
                                    {
                                        colorofscreen1 = new Color(255, 255, 50);
                                    }
                                    else if (newtype == 1)
                                    {
                                        colorofscreen1 = new Color(50, 200, 255);
                                    }
                                    else
                                    {
                                        colorofscreen1 = new Color(255, 200, 50);
                                    }
                                    for (int i = 0; i < 20; i++)
                                    {
                                        new ParticleIthirandh(position, 3, 5, 1, true, rand.Next(brickheight, 120), colorofscreen1, true, SpriteBlendMode.Additive);
                                    }

                                    spawnframe--;
                                }
                            }
                            //Move the image down so it becomes some cool opening effect
                            position.Y += speed.Y;

                            // The frame advances a quarter step per frame and then holds on the
                            // last frame in animtable for the current animation.
                            animframe += 0.25f;
                            if (animframe >= animtable[animation, 1])
                            {
                                animframe = animtable[animation, 1] - 1;
                            }
                        }


                        // The timer advances only in this branch. The first frame sets it
                        // directly, and the countdown branch leaves it unchanged.
                        bossdespawntimer++;
                    }
                }
                else
                {
                    BossDespawning();
                    foreach (SpecialTile item in specialobjectsacid)
                    {
                        // A tile shrinks only while its height is at least lavaheight, so the
                        // height never goes negative. For example, with lavaheight 4 a height of
                        // 10 goes to 6, then 2, then stays at 2.
                        if (item.type == 3 && item.rect.Height >= lavaheight)
                        {
                            item.rect.Height -= lavaheight;
                        }
                    }
                }
                // When spawning is false, this runs every frame on both the version paths.
                if (!spawning)
                {
                    for (int i = 0; i < tentacles.Length; i++)
                    {
                        tentacles[i].Delete();
                    }
                }
            }
        }
    }
}
