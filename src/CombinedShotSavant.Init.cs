/*
 * Builds one combined player shot from several weapon type indices. The constructor sets a flag
 * for each non-negative index in a per-instance boolean table and keeps a sorted copy of the
 * indices. It then plays the sounds and derives speed, damage, knockback and pierce flags from the
 * set flags. When flag 5 or 9 is set it calls SetLaser, which picks the trail particle's kind,
 * color and width from combinations of the same flags and places the particle at the shot's
 * position. The flag table is filled by a field initializer before the constructor body runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class CombinedShotSavant : PlayerShot
        {
            /// <summary>
            /// Each entry of type must be below numweapons, because it indexes typesb directly;
            /// negative entries are skipped. A duplicate entry sets the same flag again but still
            /// increments numtypes.
            /// </summary>
            public CombinedShotSavant(int[] type, int[] fulltype,Vector2 spawnposition, float shootangle, bool acceptangle, int qdelay, bool init)
            {
                framesuntilshot = -1;
                for (int i = 0; i < type.Length; i++)
                {
                    if (type[i] >= 0)
                    {
                        typesb[type[i]] = true;
                        numtypes++;
                    }
                }

                bluractive = false;
                
                types = new int[type.Length];
                for (int i = 0; i < type.Length; i++)
                {
                    types[i] = type[i];
                }
                // Sorting a copy leaves the caller's array untouched; negative entries stay in
                // types and sort to the front.
                Array.Sort(types);
                
                originalshottypes = fulltype;
                // Entries equal to 6 are not copied, so they stay at the default 0; for example
                // {6, 2, -1} becomes {0, 2, -1}.
                int[] soundtypes = new int[type.Length];
                speedmagnitude = 7f;
               
                for (int i = 0; i < type.Length; i++)
                {
                    if (type[i] != 6)
                    {
                        soundtypes[i] = type[i];
                    }
                }
                PlaySoundsSavant(soundtypes,1f);
                shottype = -1;
               
                position = (spawnposition);
                position2 = (spawnposition);
                if (acceptangle)
                {
                    angle = shootangle;
                }
                if (init) { base.Init(); }
                // Position is assigned again after the optional base.Init call, so the spawn point
                // is the final value whether or not that call runs.
                position = spawnposition;
                position2 = spawnposition;
                // The loop reads mults[i] for every i below numweapons, so numweapons must not
                // exceed the ten entries. For example, flags 1 and 5 give 7 * 2.0 * 1.5 = 21.
                float[] mults = new float[] {1.0f,2.0f,0.8f,1.0f,1.0f,1.5f,1.0f,1.3f,1.5f,2.0f};
                for (int i = 0; i < numweapons; i++)
                {
                    if (typesb[i])
                    {
                        speedmagnitude *= mults[i];
                    }
                }
                // Flags 2 and 4 together double the product again: 7 * 0.8 * 1.0 * 2 = 11.2.
                if (typesb[2] && typesb[4])
                {
                    speedmagnitude *= 2f;
                }
                float damage = GetDamageSavant(fulltype, typesb);
                // The damage is rounded and then raised by one, so 3.4 becomes 4.
                this.damage = (int)Math.Round(damage) + 1;
                if (typesb[0])
                {
                    Color[] stuff = new Color[] { Color.MediumPurple, Color.LightGreen, Color.LightYellow };
                    trailcolor = (stuff[rand.Next(0, 3)]);
                }
                if (typesb[9])
                {
                    // This runs before the flag 2 doubling, so a shot with both flags 9 and 2 ends
                    // at half its knockback.
                    knockback /= 4;
                    plasmabased = true;
                    piercedefense = true;
                }
                if (typesb[7])
                {
                    piercebarriers = true;
                }
                if (typesb[2])
                {
                    knockback *= 2f;
                }
                radius = 10;
                trailcolor = (Color.White);
                color = Color.White;
                // The velocity must be built after every speed multiplier has been applied.
                speed = (AngleToVector(angle) * speedmagnitude);
                quickdelay = qdelay;
                if (quickdelay > 0)
                {
                    nolaser = true;
                }
                if (typesb[8])
                {
                    // The lifetime shrinks as the shot gets faster. Flag 8 alone gives a speed of
                    // 7 * 1.5 = 10.5, and 1000 / 10.5 truncates to 95, for a timer of 115.
                    timer = (int)(1000f / speedmagnitude) + 20;
                }
                if (typesb[9] || typesb[5])
                {
                    // SetLaser reads position and radius, so it runs last.
                    SetLaser();
                }
            }
            /// <summary>
            /// Lightning is used only when flag 5 is set, flag 6 is clear, and flags 7 and 9 are
            /// not both set. In that case the laser color and width block below is skipped.
            /// </summary>
            void SetLaser()
            {
                bool lightning = false;
                if (typesb[5] && !typesb[6])
                {
                    if (!(typesb[7] && typesb[9]))
                    {
                        trailparticle = new ParticleSp(ParticleSpType.Lightning);
                        trailparticle.laserwidth *= 2f;
                        // For the lightning color the first match among flags 2, 4, 3 and 1 wins.
                        if (typesb[2])
                        {
                            trailparticle.colortarget = new Color(0f, 1f, 1f);
                        }
                        else if (typesb[4])
                        {
                            trailparticle.colortarget = new Color(1f, 1f, 0f);
                        }
                        else if (typesb[3])
                        {
                            trailparticle.colortarget = new Color(0f, 1f, 0f);
                        }
                        else if (typesb[1])
                        {
                            trailparticle.colortarget = new Color(0, 0, 0);
                        }
                        trailparticle.deletespeed = trailparticle.deletespeed * 2;
                        lightning = true;
                    }
                    else
                    {
                        trailparticle = new ParticleSp(ParticleSpType.Laser);

                    }
                }
                else
                {
                    trailparticle = new ParticleSp(ParticleSpType.Laser);
                }
                if (!lightning)
                {
                    // The branches are checked in order and only the first match applies, so flag
                    // 2 takes priority over flags 4, 8 and 3.
                    if (typesb[4] && typesb[7] && typesb[9])
                    {
                        trailparticle.customlasercolor = true;
                        trailparticle.colortarget = Color.White;
                        trailparticle.minlaserwidth = 0.5f;
                        trailparticle.particlepercent *= 2;
                        trailparticle.squareparticles = true;
                    }
                    else if (typesb[5] && typesb[6])
                    {
                        trailparticle.customlasercolor = true;
                        trailparticle.colortarget = HSV((float)rand.NextDouble(), 1, 1, 1);
                    }
                    else if (typesb[1])
                    {
                        trailparticle.customlasercolor = true;
                        // The hue is shotnum divided by 20, so consecutive shots shift their
                        // color.
                        trailparticle.colortarget = HSV((shotnum) / ((float)(20)), 1, 1, 1);

                    }
                    else if (typesb[2])
                    {
                        trailparticle.lasercolor = 2;
                    }
                    else if (typesb[4])
                    {
                        trailparticle.lasercolor = 3;
                    }
                    else if (typesb[8])
                    {
                        trailparticle.lasercolor = 1;
                    }
                    else if (typesb[3])
                    {
                        trailparticle.customlasercolor = true;
                        trailparticle.colortarget = (new Color(1f, 0f, 1f));
                    }
                    // With flag 0 the width stays unchanged; otherwise flag 2 triples it and any
                    // other case doubles it.
                    if (typesb[0])
                    {
                        trailparticle.laserwidth *= 1f;
                    }
                    else if (typesb[2])
                    {
                        trailparticle.laserwidth *= 3;
                    }
                    else
                    {

                        trailparticle.laserwidth *= 2;
                    }
                }
                // These overrides come after both branches, so they replace the earlier color and
                // type. The radius grows from 10 to 30.
                if (typesb[5] && typesb[7] && typesb[4])
                {
                    trailparticle.laserwidth *= 2;
                    trailparticle.type = ParticleSpType.PlasmaWind;
                    trailparticle.customlasercolor = true;
                    trailparticle.colortarget = new Color(0, 0f, 1f);
                    radius *= 3;
                }
                if (typesb[0] && typesb[4] && typesb[9])
                {
                    trailparticle.customlasercolor = true;
                    // The next block runs later, so when flags 0, 4, 5 and 9 are all set its hue
                    // replaces this yellow.
                    trailparticle.colortarget =  new Color(255,255,0);
                 
                   
                }
                if (typesb[4] && typesb[5] && typesb[9])
                {
                    trailparticle.customlasercolor = true;
                    trailparticle.colortarget = (HSV(((frame) / ((float)(20))), 1, 1, 1));

                }


                // The trail starts at the shot's current spawn point.
                trailparticle.wrap = false;
                trailparticle.position = (position);
                trailparticle.position2 = (position);
            }

            /// <summary>
            /// The table has one flag per weapon index and is sized by numweapons.
            /// </summary>
            private bool[] typesb = new bool[numweapons];
            /// <summary>
            /// This is empty, so calling Init on this shot does nothing; base setup happens only
            /// through the constructor's init argument.
            /// </summary>
            public override void Init()
            {

            }
        }
    }
}
