/*
 * Builds the Gomotra enemy. The constructor picks a version, then derives hit points, size,
 * damage, aura and drop tables from the type and version. It calls Init and adds the enemy to the
 * shared enemies list if its spawn point lies inside the play height. Type 0 is the larger form;
 * type 1 is smaller, has its own drops and never keeps version 2 or 3. Init randomizes the heading
 * and turn direction and fills the direction probes. Spawning and DeSpawning move spawnframe up to
 * 20 or down to 0 and then end that phase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Gomotra : Enemy
        {
            Vector2 split1 = Vector2.Zero;
            Vector2 split2 = Vector2.Zero;

            /// <summary>
            /// Init fills this with unit-length directions spaced a tenth of a turn apart around a
            /// circle.
            /// </summary>
            List<Vector2> positionchecks = new List<Vector2>();
            
            int shottimer;

            /// <summary>
            /// Random heading in radians, a whole number of degrees from 0 to 359, set by Init.
            /// </summary>
            float movementangle;

            Vector2 dodgespeed;
            float dodgetimer;

            List<Vector2> shotpositions = new List<Vector2>();

            float angle;

            /// <summary>
            /// Either +1 or -1: rand.Next(0, 2) gives 0 or 1, so doubling and subtracting one maps
            /// it to -1 or 1.
            /// </summary>
            int rotationdir;

            int shottype;

            float graphicangle;

            float spinspeedadd;

            float chargetimer;
            int chargedelay = 120;

            ParticleSp[] lightningeffect = new ParticleSp[2];
            int[] lightningtimer = new int[2];

            bool setbuzzangle;

            bool phased;

            int splitheight;
            int splittimer;

            float splitcolor;

            /// <summary>
            /// Larger values mean a smaller enemy: aurasize is 4 / sizedivide, so 2 gives 2, 1.5
            /// gives about 2.67 and 2.75 gives about 1.45.
            /// </summary>
            float sizedivide;

            int damage;

            bool createdlightning;

            int framesuntildodge;

            bool underwatercharge;

            bool attacksounded;

            int consecutiveattacks;

            public Gomotra(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                Enemy.nextversion = GetUpgradeVersion(Enemy.nextversion);
                // A type 1 enemy rolled at version 3 becomes type 0. At version 2 it is held at
                // version 1 below, so type 1 only keeps versions below 2.
                if (Enemy.nextversion == 3 && type == 1)
                {
                    type = 0;
                }
                enemytype = type;
                if ((type == 1) && (Enemy.nextversion == 2))
                {
                    version = 1;
                }
                else
                {
                    version = Enemy.nextversion;
                }

                acidimmune = true;
                lavaimmune = true;
                spikeimmune = true;

                

                if (type == 0)
                {
                    // Stats grow by 5 per version; for example, version 2 gives 30 hit points and
                    // 30 damage.
                    hitpoints = 20 + version * 5;
                    sizedivide = 2f;
                    collisionradius[0] = 24;
                    huechange = true;
                    if (version > 0)
                    {
                        sizedivide = 1.5f;
                        collisionradius[0] = 32;
                    }
                    damage = 20 + version * 5;
                    // Even coin flip between drops 4 and 106.
                    if (rand.Next(0,2) == 0)
                    {
                        weapondrop = 4;
                    }
                    else
                    {
                        weapondrop = 106;
                    }
                    weapondroplist = new int[] {4,106};
                    dropchance = 50;
                }
                else
                {
                    hitpoints = 20 + version * 5;
                    huechange = true;
                    sizedivide = 2.75f;
                    damage = 15 + version * 5;
                    collisionradius[0] = 16;

                    if (rand.Next(0, 2) == 0)
                    {
                        weapondrop = 5;
                    }
                    else
                    {
                        weapondrop = 106;
                    }
                    // One roll in five overrides the earlier coin flip with drop 101.
                    if (rand.Next(0, 5) == 0)
                    {
                        weapondrop = 101;
                    }
                    weapondroplist = new int[] { 5,106,4,101 };
                    dropchance = 40;
                }

                

                // Every type 1 enemy, and type 0 from version 2 up, gets this replacement list.
                if (((version >= 2) || (enemytype == 1)))
                {
                    replacedshots = new int[] { 0, 1 };
                }

                ammodrop = maxammo / 2;

                // Init runs before the spawn position is assigned on the next line.
                Init();

                position = spawnposition;

                spikeimmune = true;

                // Outside the vertical bounds (0 and playheight excluded), the enemy is only added
                // when the level loops vertically. The layer flag puts it at the front of the list
                // instead of the end.
                if (((position.Y > 0) && (position.Y < playheight)) || (loopvertically))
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
                if (version > 0)
                {
                    shottype = 1;
                }
                else
                {
                    shottype = 0;
                }

                aurasize = 4f / sizedivide;
            }

            public override void Init()
            {
                movementangle = MathHelper.ToRadians(rand.Next(0, 360));

                dodgetimer = 0;
                shottimer = 0;
                rotationdir = rand.Next(0, 2) * 2 - 1;

                base.Init();

                for (float i = 0; i < MathHelper.TwoPi; i += MathHelper.TwoPi / 10)
                {
                    positionchecks.Add(new Vector2((float)Math.Cos(i), (float)Math.Sin(i)));
                }
            }

            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void DeSpawning()
            {
                // Counts down twice as fast as Spawning counts up, so leaving from frame 20 takes
                // 10 calls instead of 20.
                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
        }
    }
}
