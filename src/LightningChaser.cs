/*
 * A lightning shot runs in straight segments of 13 units per frame and, every fourth update, can
 * turn exactly 90 degrees toward a homing target and start a fresh laser segment at its current
 * point. The constructor reads the player's shoot angle and locks the player for 25 frames, Update
 * handles re-aiming, movement, per-frame damage and the lifetime, and Delete lets the current
 * segment go. Collisions are ignored, so the shot runs its full lifetime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public class LightningChaser : PlayerShot
        {
            /// <summary>
            /// Counts down each update; the first update skips homing and only starts a segment,
            /// and from then on homing runs every fourth update (the fifth, ninth and so on).
            /// </summary>
            public int reaimtimer;

            /// <summary>
            /// Updates left; the shot is deleted on the 61st.
            /// </summary>
            public int timeout;

            public bool noincreaseuses;

            public bool noplayeranim = false;

            ParticleSp laser;

            Enemy target;

            /// <summary>
            /// Unit direction; Update multiplies it by 13 for movement.
            /// </summary>
            public Vector2 speed2;

            public int plasmamod;

            public int wavemod;


            public LightningChaser(Vector2 newposition, int[] types, int plasmamod, int wavemod)
            {
                knockback = 0;
                piercedefense = true;
                hitintensity = 0.25f;

                hitdistort = false;
                originalshottypes = types;
                player.lockedframes = 25;


                laser = new ParticleSp(ParticleSpType.Laser);
                // This placeholder laser sits at Y -50 until the first update replaces it.
                laser.position.Y = -50f;
                laser.position2.Y = -50f;

                reaimtimer = -1;
                timeout = 60;

                speed2 = AngleToVector(player.shootangle);

                position = newposition;
                position2 = newposition;

                damage = 2;

                this.plasmamod = plasmamod;
                this.wavemod = wavemod;
            }

            public override void Init()
            {
                base.Init();
                
                WaveShotEffect();
                PlasmaShotEffect();
            }

            public override void Update()
            {
                // Two of every three timer values run the wave distance check.
                if (timer % 3 > 0)
                {
                    CheckWaveDistance();
                }
                reaimtimer--;
                if (reaimtimer < 0)
                {
                    bool reaimed = false;

                    if (reaimtimer >= -1)
                    {

                        float anglenew = AngleTo(Vector2.Zero, speed2);
                        // Only the sign and size past 90 degrees matter below: beyond -90 turns
                        // left 90 degrees, beyond +90 turns right, anything smaller keeps the
                        // heading.
                        float targetangle = HomingAngle(position, anglenew, (float)Math.PI * 2, 1, shotid);

                        if (targetangle < -Math.PI / 2)
                        {
                            anglenew -= (float)Math.PI / 2;
                            reaimed = true;
                        }
                        if (targetangle > Math.PI / 2)
                        {
                            reaimed = true;
                            anglenew += (float)Math.PI / 2;
                        }

                        speed2 = AngleToVector(anglenew);

                        if (reaimed)
                        {
                            Sound.Play("shot1", 1f, 0f, true, position);
                        }

                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5, 5, 0.2f, 0, Color.White, wavemod == 1 ? Color.Red : Color.Blue, 0, 30, Vector2.One, Vector2.One, anglenew);
                        new Particle(position, Vector2.Zero, 5, 0.2f, 0.2f, Color.White, wavemod == 1 ? new Color(1f, 0, 0, 0) : new Color(0, 0, 1f, 0), 0, 30, Vector2.One, Vector2.One, anglenew);
                        // Every re-aim takes a fresh shot id.
                        shotid = NewShotID();
                    }

                    // The old segment lingers for 20 frames after being replaced.
                    laser.deletetime = 20;
                    laser = new ParticleSp(ParticleSpType.Laser);
                    laser.endparticle = false;
                    laser.position = position;
                    laser.position2 = position;
                    // Plasma modifier 2 wins over wave modifier 1; otherwise colour 3.
                    if (plasmamod == 2)
                    {
                        laser.lasercolor = 5;
                    }
                    else if (wavemod == 1)
                    {
                        laser.lasercolor = 6;
                    }
                    else
                    {
                        laser.lasercolor = 3;
                    }
                    laser.wrap = false;
                    laser.particlepercent /= 8;
                    reaimtimer = 3;

                    

                
                }

                
                
                position += speed2 * 13;
                // The segment's far end moves with the shot, so each segment stretches from its
                // start point to the current position.
                laser.position2 += speed2 * 13;
                position = Loop(position);
                // Damage is rerolled each frame to 3 or 4.
                damage = rand.Next(3, 5);
                collisioninfo.Add("plasma:1");
                base.Update();

                timeout--;
                if (timeout < 0)
                {
                    delete = true;
                }
            }

            public override void Delete()
            {
                laser.deletetime = 1;
                base.Delete();
            }

            /// <summary>
            /// Empty, so hits never stop or delete the shot.
            /// </summary>
            public override void Collision(bool isenemy)
            {

            }
        }
    }
}
