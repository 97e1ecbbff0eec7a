using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// A floating energy container that drifts slowly around its home point and now and then
        /// fires a large bouncing shot (version 1: shots that orbit it before flying off; version
        /// 2 fires only when hit, and shakes harder as it cracks). It ruptures into many shots
        /// when destroyed, version 2 in a nova as well, and shorts out in water or rain.
        /// </summary>
        public partial class Desouck : Enemy
        {
            int attacktimer;

            public Desouck(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                version = GetUpgradeVersion(Enemy.nextversion);
                position = FindSpawnPoint(spawnposition, true);
                for (int i = 0; i < 2; i++)
                {
                    // The two drift channels start half a cycle apart, as on a Pirhibyt.
                    Move(i, i * 0.5f);
                }
                hitpoints = 25;
                aurasize = 2f;
                collisionradius[0] = 25;
                Init();
                if ((position.Y > 0 && position.Y < playheight) || loopvertically)
                {
                    if (layer)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
            }

            public override void Init()
            {
                dropchance = 20;
                weapondrop = 5;
                weapondroplist = new int[] { 5 };
                base.Init();
            }

            /// <summary>
            /// Grows in over 20 frames; the home point is then fixed, relative to the camera.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                    centerpos = position - new Vector2(camera, 0);
                }
            }

            /// <summary>
            /// On the first frame it ruptures into eight shots (version 2 also in a nova), then it
            /// shrinks away over 10 frames.
            /// </summary>
            public override void DeSpawning()
            {
                if (spawnframe == 20 && !isDayelo)
                {
                    Sound.Play("shot4", 1f, -0.5f, true, position);
                    Sound.Play("laser1", 0.6f, 0f, true, position);
                    float startangle = RandAngle();
                    for (int i = 0; i < 8; i++)
                    {
                        new DesouckShot(position, startangle + i * MathHelper.TwoPi / 8, 0.3f, 0, 0, this);
                    }
                    if (version == 2)
                    {
                        new DisaroNova(position, 1, this, 1.5f);
                    }
                }
                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            public override void Update()
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each channel lasts 120 frames, then picks a new drift.
                    movepercent[i] += 1 / 120f;
                    if (movepercent[i] > 1)
                    {
                        Move(i, 0);
                    }
                }
                // Each drift is weighted by (1 - cos(p*360°)) / 2, rising from 0 to 1 and back.
                speed = Vector2.Zero;
                for (int i = 0; i < 2; i++)
                {
                    speed += movetarget[i] * (0.5f - (float)Math.Cos(movepercent[i] * MathHelper.TwoPi) * 0.5f) * 0.5f;
                }
                if (TerrainCheckCamera(position) && !HixantSucking())
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Move(i, -1);
                    }
                    position = FindSpawnPoint(position);
                    if (couldnotspawn)
                    {
                        DestroyTerrainCircle(position, 30, 3f, 2);
                    }
                }
                animframe = (animframe + 0.5f) % 30;

                if (!HixantExists())
                {
                    attacktimer++;
                    if (version == 2)
                    {
                        if (hitthisframe)
                        {
                            Shoot(0);
                        }
                    }
                    else if (attacktimer >= 150)
                    {
                        attacktimer = 0;
                        // Version 1 shots circle the body for 120 frames before flying off.
                        Shoot(version == 1 ? 120 : 0);
                    }
                }

                // Shorts out in water or rain, like a Disaro.
                if ((IsUnderWater(position) || IsWeather(WeatherEffect.Rain)) && version < 3 && rand.Next(0, 50) == 0)
                {
                    hitpoints = 0;
                    Death();
                    BigExplosion(position, 30, 0.1f, 0.1f, Color.Yellow);
                    ShakeScreen(10, 10);
                }

                crackslastframe = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (HasCrack(i))
                    {
                        crackslastframe++;
                    }
                }
                shakeoffset = Vector2.Zero;
                if (version == 2)
                {
                    shakeoffset = AngleToVector(RandAngle()) * RandUnit() * (1 + crackslastframe);
                }

                collisioninfo.Add("electric:1");
                CollisionRadiusPlayer(position, 20, 10f, this);
                position += knockback;
                base.Update();
            }

            void Shoot(int releaseframes)
            {
                if (Randomized)
                {
                    PandemoniumShot(0, version, position, RandAngle(), true);
                    return;
                }
                new DesouckShot(position, RandAngle(), 1f, 0, releaseframes, this);
                Sound.Play("shot4", 1f, 0f, true, position);
                Sound.Play("laser1", 0.4f, 0f, true, position);
            }

            /// <summary>
            /// Drawn in DrawSpecial: DrawDesouck opens its own sprite batches, which cannot be
            /// done inside the shared enemy batch.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                DrawDesouck(spriteBatch, texture, shottexture, position, 1f, cameramatrix);
            }
        }
    }
}
