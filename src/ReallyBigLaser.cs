/*
 * A long bolt that an enemy fires and that can be turned back on enemies. The constructor builds a
 * ParticleSp beam with both ends at the muzzle. Each Update then grows the length, places the tail
 * that far behind the head, recolours the beam by who controls the shot and tests hits at points
 * along it. Delete and Reflect act on the same time and length fields: Delete ends the countdown
 * and Reflect restarts the growth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// A wide laser bolt. Its tail stays behind the head until the beam is 300 px long; it
        /// hurts along its whole length and passes through everything it hits, until maxtime
        /// frames are up or it has left the screen.
        /// </summary>
        public class ReallyBigLaser : EnemyShot
        {
            /// <summary>
            /// Update increments time before comparing it with maxtime, so with the default the
            /// bolt is removed on its 91st update.
            /// </summary>
            public int maxtime = 90;
            int time;
            /// <summary>
            /// Distance from tail to head. It grows by the speed's magnitude each update, capped at
            /// maxlength. For example, at 15 px per frame it is 75 after five updates.
            /// </summary>
            float length;
            const float maxlength = 300;
            ParticleSp laser;

            public ReallyBigLaser(Vector2 Position, Vector2 Speed, Enemy Owner, bool sound)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                reflectdamage = 30;
                radius = 20;
                laser = new ParticleSp(ParticleSpType.Laser);
                laser.position = position;
                laser.position2 = position;
                laser.customlasercolor = true;
                laser.colortarget = new Color(255, 60, 60);
                laser.laserwidth = 12;
                laser.endparticle = false;
                laser.Update();
                if (sound)
                {
                    Sound.Play("lightsaber", 1, -0.5f, true, position);
                    Sound.Play("laser5", 1, -1, true, position);
                }
                new Particle(position, Vector2.Zero, 3, 0, 6, laser.colortarget, Color.Black, 0, 15, new Vector2(0.3f, 1), new Vector2(0.3f, 1), AngleTo(Vector2.Zero, speed), 7);
                ShakeScreen(10, 4);
                Init();
            }

            public override void Update()
            {
                base.Update();
                time++;
                length = Math.Min(length + speed.Length(), maxlength);
                // A zero speed gives a zero direction rather than normalizing a zero vector, so
                // the tail stays on the head.
                Vector2 direction = speed == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(speed);
                Vector2 tail = position - direction * length;
                laser.position = tail;
                laser.position2 = position;
                laser.colortarget = isPlayerControlled ? new Color(0, 255, 255) : new Color(255, 60, 60);
                laser.deletetime = 2;
                // Both ends must be more than 100 px off screen, so a bolt whose head has left
                // keeps hurting while its tail is still visible.
                if (time > maxtime || (!OnScreen(position, 100) && !OnScreen(tail, 100)))
                {
                    delete = true;
                    return;
                }
                // Hits are tested every 20 px from the tail to the head.
                for (float d = 0; d <= length; d += 20)
                {
                    // With length 75 the points are 0, 20, 40 and 60 px from the tail. The last 15
                    // px near the head rely on the collision radius alone.
                    Vector2 point = tail + direction * d;
                    if (!isPlayerControlled)
                    {
                        if (!player.projectileimmune)
                        {
                            CollisionRadiusPlayer(point, 12, 20, owner);
                        }
                    }
                    else
                    {
                        CollisionRadiusEnemy(point, 20, reflectdamage, shotid, shottypes, true, 1, direction);
                    }
                }
                if (time % 3 == 0)
                {
                    new Particle(position, AngleToVector(RandAngle()) * 2, 2, 2, 0, Color.White, laser.colortarget, RandUnit() * 3, rand.Next(8, 15), 3);
                }
            }

            public override void Delete()
            {
                laser.deletetime = 2;
                // Moving time to maxtime makes the next Update pass the limit and end the bolt at
                // once.
                time = maxtime;
                base.Delete();
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
                // The beam regrows from the reflect point instead of stretching back along its old
                // path.
                length = 0;
            }
        }
    }
}
