/*
 * Spinning missile whose position orbits a moving centre: each update removes last frame's orbit
 * offset, steers and runs base.Update, then adds a new offset on a growing radius, so the shot
 * loops as it travels. When owned by a Zerynex, it homes on the player at a capped speed. It
 * bounces off terrain once, reversing its spin, and bursts into 30 Fireworks on the next wall
 * contact or on a hit; Reflect switches it to straight, faster flight.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public class WaihntMissile : EnemyShot
        {
            float scale;
            float angle;
            float time;
            int frame;
            /// <summary>
            /// Hue passed to HSV, random at spawn and advanced by 1/180 per update, so the trail
            /// colour shifts slowly.
            /// </summary>
            float color;
            float spinpercent;
            float spinangle;
            int numbounces;
            int timesincebounce;
            int direction;
            private bool straight;
            float maxspeed;
            /// <summary>
            /// Starting grace: the first 20 updates spent touching terrain are ignored.
            /// </summary>
            int inwalldelay = 20;
            public WaihntMissile(Vector2 pos, Vector2 spd, Enemy Owner, bool sound)
            {
                color = (float)rand.NextDouble();
                position = pos;
                if (sound) Sound.Play("squeak", 0.4f, 1, true, position);
                speed = spd;
                owner = Owner;
                angle = AngleTo(Vector2.Zero, speed);
                maxspeed = Distance(Vector2.Zero, speed);
                scale = 0.8f;
                time = 0;
                frame = 0;
                spinpercent = 0;
                spinangle = RandAngle();
                direction = rand.Next(0, 2) * 2 - 1;
                Init();
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Update()
            {
                piercebarriers = true;
                // Taking back the orbit offset leaves the centre for steering and base.Update; the
                // offset is added back after the spin advances.
                position -= AngleToVector(spinangle) * spinpercent;
                // The homing pull scales with time and reaches 1 after 15 updates.
                time += 1.0f / 15;
                // A point 12.8 pixels behind the nose at scale 0.8: particles spawn there, and the
                // homing step subtracts it.
                Vector2 add = AngleToVector(angle) * -16 * scale;
                if (owner is Zerynex)
                {
                    Vector2 dir;
                    if (player.alive) dir = player.position - position;
                    else dir = AngleToVector(angle);
                    dir.Normalize();
                    angle = AngleTo(Vector2.Zero, (speed + dir) / 2);
                    dir *= time;
                    // The pull is divided by 100 + frame, so steering weakens as the missile ages,
                    // and the result is capped at the spawn speed.
                    speed += (dir - add) / (100 + frame);
                    if (Distance(Vector2.Zero, speed) > maxspeed) speed = Vector2.Normalize(speed) * maxspeed;
                }
                base.Update();
                frame++;
                // The orbit radius eases a fiftieth of the way toward 40 each update: 0.8, then
                // about 1.58.
                if (!straight) spinpercent += (40 - spinpercent) / 50;
                // The spin rate is 0.1 radians per update, doubled after one bounce, with
                // direction giving the sign.
                spinangle += 0.1f * (numbounces + 1) * direction;
                // Faces along the orbit tangent, a quarter turn ahead of spinangle.
                if (!straight) angle = spinangle + MathHelper.ToRadians(90 * direction);
                else angle = AngleTo(Vector2.Zero, speed);
                position += AngleToVector(spinangle) * spinpercent;
                Color pcolor1 = HSV(color + RandUnit() * 0.1f, 0.7f, 1);
                new Particle(position + add, AngleToVector(angle) * -1 + AngleToVector(RandAngle()) / 2, 10, 1, 2, pcolor1, new Color(pcolor1, 0), RandUnit() * 3, rand.Next(12, 25), 5);
                color += 1.0f / 180;
                timesincebounce--;
                bool collisiondelete = false;
                // && binds tighter than ||, so the check 8 pixels ahead only counts after 40
                // frames, while the centre check always counts.
                if (TerrainCheckCamera(position) || TerrainCheckCamera(position + AngleToVector(angle) * 8) && frame > 40)
                {
                    // After the grace, a bounce is allowed for the first wall, or for any contact
                    // within 5 updates of the last bounce, which re-aims without counting again;
                    // any later wall ends the missile.
                    if (inwalldelay > 0) inwalldelay--;
                    else if (numbounces < 1 || timesincebounce > 0)
                    {
                        float distance = Distance(Vector2.Zero, speed);
                        bool isup;
                        // Keeps the current speed but points it away from the wall angle;
                        // GetWallAngleCircular may also request deletion through collisiondelete.
                        speed = AngleToVector(GetWallAngleCircular(position, 5, out isup, out collisiondelete)) * -distance;
                        spinpercent = 0;
                        // Only the first contact of a bounce flips the spin and counts.
                        if (timesincebounce <= 0)
                        {
                            direction = -direction;
                            numbounces++;
                            Sound.Play("squeak", 0.4f, 0.8f, true, position);
                        }
                        timesincebounce = 5;
                    }
                    else collisiondelete = true;
                }
                else
                {
                    inwalldelay = 0;
                    // A player result of 2, or any nonzero enemy result, ends the missile.
                    if (!isPlayerControlled && CollisionRadiusPlayer(position, 8, 5, owner) == 2) collisiondelete = true;
                    else if (isPlayerControlled && CollisionRadiusEnemy(position, 15, 20, shotid, shottypes) != 0) collisiondelete = true;
                }
                if (collisiondelete)
                {
                    delete = true;
                    // Thirty fireworks scatter in random directions, with multipliers from 1 to
                    // 3.5 and hues within 0.2 of the missile's.
                    for (int i = 0; i < 30; i++) new Firework(position, AngleToVector(RandAngle()), (float)rand.NextDouble() * 2.5f + 1, HSV(color + RandUnit() * 0.2f, 0.5f, 1));
                    Sound.Play("explode2", 0.3f, RandUnit() * 0.3f - 0.4f, true, position);
                    Sound.Play("squeak", 0.6f, 0, true, position);
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(256, 256, 64, 64), angle, Vector2.One * scale, Color.White);
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
                // A reflected missile drops the orbit and flies along its velocity at 3.5 times
                // the speed, with its bounce count reset.
                straight = true;
                spinpercent = 0;
                speed *= 3.5f;
                numbounces = 0;
                achievements.Add("squeaky", 1);
            }
        }
    }
}
