/*
 * Sets up and animates a two-armed enemy with two hanging tentacles, taking its stats, drop table
 * and immunities from an upgrade version capped at 1. The constructor registers the enemy only
 * when it spawns inside the play height or the level loops vertically, and it creates the
 * tentacles then too. Spawning and DeSpawning run a 20-frame counter that scales the two
 * tentacles' width. Death adds eight loose, self-deleting segments to those tentacles. The
 * animation table drives both GetAnimFrame and GetArmPos, which share animationnum and animframe
 * to place each arm per frame and mirror it for the second arm and for facing left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
    public partial class Main
    {
        public partial class Philyk : Enemy
        {
            int traveltime;

            bool moving;

            bool onground;

            float shaking;

            bool abouttoturn;
            int collisionloops;

            Vector2 oldposition;

            bool standstill;
            int animationnum;
            float animframe;
            int overridegroundtime;
            int inrangetime;
            bool hitwall;
            int wallframes;
            int notwallframes;
            int inairframes;
            bool willturn;
            float angle;
            bool swimming;

            SoundEffectInstance noise;

            /// <summary>
            /// The constructor fills this with two tentacles only for an enemy it registers. Death
            /// then grows it to ten entries.
            /// </summary>
            Tentacle[] tubes;
            float swimmingboostpercent;
            Rectangle hitbox = Rectangle.Empty;

            public Philyk(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                //Basics
                version = GetUpgradeVersion(Enemy.nextversion);
                
                // Any upgrade level above 1 is treated as 1, so every version check below sees
                // only 0 or 1.
                if (version > 1)
                {
                    version = 1;
                }

                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);

                // Gives 45 hit points for version 0 and 55 for version 1.
                hitpoints = 45 + version * 10;

                // Next(0, 2) returns 0 or 1, which maps to a facing of -1 or 1.
                direction = rand.Next(0, 2) * 2 - 1;
            
                traveltime = rand.Next(brickheight, 90 * 2);
            
                diesfromtop = true;
                diesfrombottom = true;

                collisionradius[0] = 40;

                huechange = true;

                aurasize *= 2.5f;

                //Drops
                if (version == 1)
                {
                    weapondrop = brickwidth;
                }
                else
                {
                    weapondrop = 4;
                }

                // One spawn in three overrides the version's weapon with 11. Integer division runs
                // before the multiply, so a maxammo of 100 gives 33 * 2 = 66 ammo.
                if (rand.Next(0, 3) == 0)
                {
                    weapondrop = 11;
                    ammodrop = Main.maxammo / 3 * 2;
                }

                if (version == 1)
                {
                    weapondropsub = 4;
                }
                else
                {
                    weapondropsub = 3;
                }

                dropchance = 30;

                if (version == 1)
                {
                    weapondroplist = new int[] { 4, 11, brickwidth };
                }
                else
                {
                    weapondroplist = new int[] { 4, 11 };
                }

                // Built before the subtype may be cleared below, so index 1 of this list, which
                // pairs with weapon 11 in weapondroplist, keeps the version's subtype of 3 or 4.
                weapondropsublist = new int[] { 0, weapondropsub, 0 };

                // Only weapon 11 uses a subtype, so any other rolled drop carries subtype 0.
                if (weapondrop != 11)
                {
                    weapondropsub = 0;
                }

                platformCollisionPoint = new Vector2[] { new Vector2(0, 50) };

                interactWithPerbegs = true;
                perbegHitbox = new Rectangle(-30, -30, brickheight, 80);

                //Immune to acid
                acidimmune = true;
                if (version == 1)
                {
                    lavaimmune = true;
                }

                ChangeHitbox(false, true);
                
                angle = -MathHelper.PiOver2;

                Init();

                // Spawns above 0 or below playheight without vertical looping never join the
                // enemies list and get no tentacles.
                if ((position.Y > 0 && position.Y < playheight) || loopvertically == true)
                {
                    //Suckerfish hanging from it
                    tubes = new Tentacle[2];

                    for (int i = 0; i < 2; i++)
                    {
                        if (tubes[i] != null)
                        {
                            tubes[i].particle.delete = true;
                            tubes[i].delete = true;
                        }

                        // Starts at width 0, and Spawning and DeSpawning scale it with spawnframe.
                        // Its particle is taken out of particle3d straight after.
                        tubes[i] = new Tentacle(position, whitepixel, Rectangle.Empty, Rectangle.Empty, Rectangle.Empty, 10, 0.03f, 0.03f, 0.001f, true, false, true);
                        tubes[i].width = 0;
                        tubes[i].overrideverticalloop = true;
                        particle3d.Remove(tubes[i].particle);
                    }

                    // Inserting at index 0 puts the enemy at the front of the list, while other
                    // spawns go at the end.
                    if (layer == true)
                    {
                        enemies.Insert(0, this);
                    }
                    else
                    {
                        enemies.Add(this);
                    }
                }
            }

            /// <summary>
            /// Traces the edge of the same rectangle as perbegHitbox every 2 units. With Top -30
            /// and Bottom 50, the vertical sides add 41 points each. Corner points come out twice.
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> poslist = new List<Vector2>();

                Rectangle killbox = new Rectangle(-30, -30, brickheight, 80);

                for (int i = killbox.Left; i <= killbox.Right; i += 2)
                {
                    poslist.Add(new Vector2(i, killbox.Top));
                    poslist.Add(new Vector2(i, killbox.Bottom));
                }

                for (int i = killbox.Top; i <= killbox.Bottom; i += 2)
                {
                    poslist.Add(new Vector2(killbox.Left, i));
                    poslist.Add(new Vector2(killbox.Right, i));
                }

                return poslist;
            }

            public override void Init()
            {
                base.Init();
            }

            int swimmingattackdelay = -1;
            bool hasdoublejump;
            float doublejumppercent;

            /// <summary>
            /// Counts spawnframe up from its current value and stops spawning at 20. It also copies
            /// the shadowmetal look onto both tentacles each frame.
            /// </summary>
            public override void Spawning()
            {
                if (shadowmetal == true && tubes != null)
                {
                    foreach (Tentacle tube in tubes)
                    {
                        tube.particle.shadowmetal = true;
                    }
                }

                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            /// <summary>
            /// The loop below leaves ten tentacles: the original two and eight new loose pieces. It
            /// needs tubes to already hold the two tentacles the constructor made, because it reads
            /// oldtubes[0] and oldtubes[1] directly.
            /// </summary>
            public override void Death()
            {
                if (noise != null)
                {
                    // Stop(true) ends the looping sound at once rather than letting it finish, and
                    // clearing the reference keeps it from being stopped again.
                    noise.Stop(true);
                    noise = null;
                }

                int suckersegments = 8;

                Tentacle[] oldtubes = tubes;

                tubes = new Tentacle[suckersegments + 2];

                tubes[0] = oldtubes[0];
                tubes[1] = oldtubes[1];

                for (int i = 0; i < suckersegments; i++)
                {
                    Vector2 tubeangle = new Vector2(0, -1);

                    Tentacle newtube = new Tentacle(position, whitepixel, new Rectangle(6 * 64, 864, 16, 32), new Rectangle(6 * 64, 832, 16, 32), new Rectangle(6 * 64, 896, 16, 32), 10, 0.05f, 0.01f, 0.01f, true, true, true);
                    
                    // Segments vanish in a staggered order: the first after 20 frames, the last (i
                    // = 7) after 90.
                    newtube.deletetime = i * 10 + 20;
                    newtube.deletespeed = 1f / 60f;

                    newtube.freehanging = true;

                    // Widths scale from 1x for i = 0 up to 1.875x for i = 7.
                    newtube.width *= (float)i / (float)suckersegments + 1; 

                    if (rand.Next(0, 2) == 0)
                    {
                        newtube.boxEven = new Rectangle(1000, 903, 24, 10);
                    }
                    else
                    {
                        newtube.boxEven = new Rectangle(974, 903, 24, 10);
                    }

                    if (version == 1)
                    {
                        newtube.boxEven.X -= brickheight;
                    }

                    // Each node starts moving mostly upward, (0, -1), with a random push of length
                    // 4 added.
                    for (int x = 0; x < newtube.speeds.Length; x++)
                    {
                        newtube.speeds[x] = tubeangle + AngleToVector(RandAngle()) * 4;
                    }

                    if (shadowmetal == true)
                    {
                        newtube.particle.shadowmetal = true;
                    }

                    tubes[i + 2] = newtube;
                }

                Sound.Play("glass2", 0.7f, 0, true, position);

                base.Death();
            }

            /// <summary>
            /// Runs spawnframe back down to 0, so the tentacles shrink from full width at 20 to
            /// nothing.
            /// </summary>
            public override void DeSpawning()
            {
                // Emits two additive particles every third frame. The version 1 color is red with
                // a random green of 0 to 0.5, which gives red to orange.
                if (spawnframe % 3 == 0)
                {
                    Color particlecolor;
                    
                    if (version == 1)
                    {
                        particlecolor = new Color(1f, (float)rand.NextDouble() / 2, 0);
                    }
                    else
                    {
                        particlecolor = new Color(50, 128, 255);
                    }

                    new ParticleIthirandh(position, 3, 3, 2, true, rand.Next(30, 90), particlecolor, true, SpriteBlendMode.Additive);
                    new ParticleIthirandh(position, 3, 3, 2, false, rand.Next(30, 90), particlecolor, true, SpriteBlendMode.Additive);
                }

                for (int i = 0; i < 2; i++)
                {
                    if (tubes != null && tubes[i] != null)
                    {
                        tubes[i].width = spawnframe / 20f;
                    }
                }

                spawnframe--;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            /// <summary>
            /// Each row is one animation. Column 0 is the first sheet frame, and column 1 is the
            /// frame count, whose sign sets playback direction. GetAnimFrame and GetArmPos read
            /// only these two columns, and rows are indexed by animationnum.
            /// </summary>
            float[,] animdata = new float[,] {
                { 0, 16, 1f/3f, 0 }, //Forwards long legs
                { 16, 4, 1f/3f, 2 * 2 }, //Standing up from forwards
                { 20, 10, 1f/3f, 2 * 2 }, //Forwards short legs

                { 30, 4, 1f/3f, 0*3 }, //Start jumping
                { 34, 3, 1f/3f, 4 * 1 }, //Jumping up 
                { 37, 6, 1f/4f, 2 * 3 }, //Almost falling
                { 43, 3, 1f/3f, 6 * 1 }, //Falling

                { 46, 1, 1f/10f, 8 * 1 }, //Landing
                { 47, 2, 1f/3f, 0 }, //Long legs falling

                { 49, 1, 1f/25f, 10 * 1 }, //Starting to throw ball
                { 50, 3, 1f/5f, 11 }, //Throwing ball
                { 53, 8, 1f/3f, 11 }, //Holding ball above head lookign in air
                { 61, 4, 1f/5f, 13}, //Bringing ball down
                { 65, -4, 1f/5f, 12 }, //Pulling hand up, bringing ball down
                { 65, 4, 1f/3f, 15 }, //Bringing ball down final
                { 68, -4, 1f/3f, 13 }, //Pulling hand up, forwards short legs
                { 69, 4, 1f/3f, 17 }, //Throwing ball 2
                { 72, -4, 1f/3f, 0 }, //Reversed final throw ball
                { 73, 3, 1f/4f, 19 }, //Jumpy short legs
                { 76, 1, 1f/4f, 19 }, //Forwards short legs, on ground
                { 75, -3, 1f/4f, 0 }, //Pulling back forwards long legs
            };

            /// <summary>
            /// Counts forward or backward from the row's first frame. Row 13 {65, -4} at animframe
            /// 2 gives 65 - 2 = 63. The int cast truncates toward zero, so row 17 {72, -4} at
            /// animframe 1.5 gives 72 - 1 = 71.
            /// </summary>
            int GetAnimFrame()
            {
                return (int)animdata[animationnum, 0] + (int)(animframe * Math.Sign(animdata[animationnum, 1]));
            }

            /// <summary>
            /// Returns the offset of arm index (0 or 1) from the body for the current animation
            /// frame. Most cases interpolate between two fixed points by arm1i, the fraction of the
            /// row already played.
            /// </summary>
            Vector2 GetArmPos(int index)
            {
                int ibyframe = (int)animframe;

                Vector2 armpos = new Vector2(0, 0);

                // animdata is a float array, so this divides as floats: frame 3 of a 16-frame row
                // gives 0.1875.
                float arm1i = (int)animframe / Math.Abs(animdata[animationnum, 1]);

                switch (animationnum)
                {
                    // Bobs the arm up in every other quarter of the cycle. Frame 5 gives (6/16)*4
                    // = 1.5, which is odd, and its fraction 0.5 peaks the triangle wave at 1,
                    // raising Y by 1. Frame 3 gives exactly 1.0, so the wave is 0 and there is no
                    // lift.
                    case 0:
                        armpos = new Vector2(-8, 17);

                        arm1i += 1f / 16f;
                        arm1i *= 4;

                        if ((int)arm1i % 2 == 1)
                        {
                            arm1i %= 1;
                            arm1i = 1 - Math.Abs(0.5f - arm1i) * 2;

                            armpos.Y -= arm1i * 1;
                        }
                        break;
                    case 1:
                        armpos = Vector2.Lerp(new Vector2(-8, 17), new Vector2(-8, 14), arm1i);
                        break;
                    case 2:
                    case 11:
                        // Doubling and wrapping makes two triangle waves per cycle, so the arm
                        // moves between Y 14 and 17 twice per loop.
                        arm1i *= 2;
                        arm1i %= 1;

                        arm1i = 1 - Math.Abs(0.5f - arm1i) * 2;

                        armpos = Vector2.Lerp(new Vector2(-8, 14), new Vector2(-8, 17), arm1i);
                        break;
                    case 3:
                        armpos = Vector2.Lerp(new Vector2(-8, 17), new Vector2(-8, 14), 1 - arm1i);
                        break;
                    case 4:
                        armpos = new Vector2(-13, 20);
                        break;
                    case 5:
                        // Moves during the first half of the row, then stays at the end point.
                        arm1i *= 2;
                        if (arm1i > 1)
                        {
                            arm1i = 1;
                        }

                        armpos = Vector2.Lerp(new Vector2(-13, 20), new Vector2(-11, 18), arm1i);
                        break;
                    case 6:
                        armpos = new Vector2(-11, 18);
                        break;
                    case 7:
                        armpos = new Vector2(-7, 19);
                        break;
                    case 8:
                        armpos = new Vector2(-7 - arm1i * 2, 19 - arm1i * 1);
                        break;
                    case 9:
                        armpos = new Vector2(-12, 19);
                        break;
                    case 10:
                        armpos = Vector2.Lerp(new Vector2(-13, 19), new Vector2(-8, 14), arm1i);
                        // Sheet frame 1 of the throw pushes the arm a further 6 units back.
                        if (ibyframe == 1) 
                        {
                            armpos.X -= 6;
                        }
                        break;
                    case 12:
                    case 13:
                        armpos = new Vector2(-7, 18);
                        break;
                    case 14:
                        armpos = Vector2.Lerp(new Vector2(-7, 18), new Vector2(-19, 18), arm1i);
                        break;
                    case 15:
                        // Row 14 has four frames and stops at t = 3/4. This row starts at 1 - 1/4
                        // = 3/4 and runs back, so it continues from where row 14 ended.
                        armpos = Vector2.Lerp(new Vector2(-7, 18), new Vector2(-19, 18), 1 - (1f/4f + arm1i));
                        break;
                    case 16:
                        armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-16, 15), arm1i);
                        break;
                    case 17:
                        armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-16, 15), 1 - (1f / 4f + arm1i));
                        break;
                    case 18:
                        if (index == 0)
                        {
                            armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-17, 18), arm1i);
                        }
                        else
                        {
                            armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-17, 12), arm1i);
                        }
                        break;
                    case 20:
                        if (index == 0)
                        {
                            // Row 18 has three frames and ends at 2/3. This reversed form starts
                            // at 1 - 1/3 = 2/3 and reaches 0 at its third frame.
                            armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-17, 18), 1 - (1f / 3f + arm1i));
                        }
                        else
                        {
                            armpos = Vector2.Lerp(new Vector2(-12, 17), new Vector2(-17, 12), 1 - (1f / 3f + arm1i));
                        }
                        break;
                    case 19:
                        if (index == 0)
                        {
                            armpos = new Vector2(-17, 18);
                        }
                        else
                        {
                            armpos = new Vector2(-17, 12);
                        }
                        break;
                }

                

                // The second arm is mirrored to the other side of the body. Facing left mirrors
                // both arms again, so arm 1 ends up with the unflipped X.
                if (index == 1)
                {
                    armpos.X = -armpos.X;
                }

                if (direction < 0)
                {
                    armpos.X = -armpos.X;
                }

                return armpos;
            }

            /// <summary>
            /// Returns true for arm 0 and false for arm 1. During the first two frames of
            /// animations 9 and 10, the two values are swapped.
            /// </summary>
            bool GetArmLayer(int index)
            {
                bool layerer = true;

                if (index == 1)
                {
                    layerer = false;
                }

                if (animationnum == 9 || animationnum == 10)
                {
                    if (animframe < 2)
                    {
                        layerer = !layerer;
                    }
                }

                return layerer;
            }
        }
    }
}
