/*
 * An enemy shot that flies under gravity, rebounds off terrain a limited number of times and is
 * deleted on a hit, when it runs out of bounces, or when it leaves the play area. Update moves it,
 * sends terrain contact to Bounce, leaves trail particles, and applies gravity or underwater lift.
 * It tests for hits against the player, or against enemies once player-controlled. Bounce reflects
 * the speed about the direction from GetWallAngle. Reflect restores the bounce count, and Draw
 * picks the enemy or player sprite cell.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO.Compression;
using System.Linq;

namespace kitty
{
    public partial class Main
    {
        public class WaihntBounce : EnemyShot
        {
            int timer;
            /// <summary>
            /// Bounces left: 4 normally, 2 when Enemy.Randomized, and reset to 4 by Reflect.
            /// Touching terrain with none left deletes the shot.
            /// </summary>
            int bounces = 4;
            /// <summary>
            /// Frames of terrain contact ignored before bouncing. It counts down only while inside
            /// terrain and drops to 0 on the first frame outside, so only contact from the moment
            /// of spawning can be delayed.
            /// </summary>
            int inwalldelay = 15;

            public WaihntBounce(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                Init();
                speed = spawnspeed;
                position = spawnposition;

                reflectdamage = 15;
                if (Enemy.Randomized)
                {
                    bounces = 2;
                }
            }

            public override void Init()
            {
                collisionradius = 0;

                base.Init();
            }

            public override void Update()
            {
                // Fly off the screen - delete

                if (position.Y > playheight && !loopvertically)
                    delete = true;

                // With vertical looping, deletion uses the bottom of the camera view plus 50
                // instead, with the view height divided by camerazoom.
                if (position.Y > cameray + screenheight / camerazoom + 50 && loopvertically)
                    delete = true;

                // Travel

                position += speed;

                // Bounce from walls

                if (TerrainCheckCamera(position))
                {
                    // Every frame inside terrain after the delay costs a bounce, so a shot that
                    // stays in a wall spends its bounces on consecutive frames.
                    if (inwalldelay > 0)
                        inwalldelay--;
                    else
                    {
                        if (bounces <= 0)
                            delete = true;
                        else
                        {
                            // Keeps 90% of the speed, held between 1 and 5.
                            Bounce(position, 0.9f, 0f, 5f);

                            bounces--;
                        }
                    }
                }
                else
                {
                    inwalldelay = 0;
                }

                // Graphics

                timer++;
                // Every 6th frame, a stretched particle is aligned with the direction of travel
                // and sized by speed/8; e.g. speed 4 gives 0.5.
                if (timer % 6 == 0)
                {
                    float location = (float)Math.Sqrt(DistanceSq(Vector2.Zero, speed));

                    if (!isPlayerControlled)
                    {
                        // Enemy graphics

                        new Particle(position, Vector2.Zero,
                            5, location / 8f, location / 8f, new Color(200, (byte)brickheight, (byte)brickheight), Color.Black, 0f, 30, new Vector2(1, 0.2f), new Vector2(1, 0f), AngleTo(Vector2.Zero, speed));
                    }
                    else
                    {
                        // Player graphics

                        new Particle(position, Vector2.Zero,
                            5, location / 8f, location / 8f, new Color((byte)brickheight, 255, 255), Color.Black, 0f, 30, new Vector2(1, 0.2f), new Vector2(1, 0f), AngleTo(Vector2.Zero, speed));
                    }
                }

                // Every 3rd frame, a small dot with alpha 170.
                if (timer % 3 == 0)
                {
                    if (!isPlayerControlled)
                    {
                        // Enemy graphics

                        new Particle(position, Vector2.Zero,
                            3, 0.35f, 0f, new Color(200, (byte)brickheight, (byte)brickheight, 170), Color.Black, 0f, 30);
                    }
                    else
                    {
                        // Player graphics

                        new Particle(position, Vector2.Zero,
                            3, 0.35f, 0f, new Color((byte)brickheight, 255, 255, 170), Color.Black, 0f, 30);
                    }
                }

                // Gravity

                if (IsUnderWater(position))
                {
                    // In water the shot drifts by -0.03 Y per frame instead of gaining 0.04.
                    speed.Y -= 0.03f;
                }
                else
                {
                    speed.Y += 0.04f;
                }

                // Collisions

                if (!isPlayerControlled)
                {
                    // Enemy shots end only when the player is not projectile-immune and
                    // CollisionRadiusPlayer returns 2. Player-controlled shots end on any nonzero
                    // result from CollisionRadiusEnemy, using reflectdamage 15.
                    if (!player.projectileimmune && CollisionRadiusPlayer(position, 5, 5, owner) == 2)
                    {
                        delete = true;
                    }
                }
                else
                {
                    if (CollisionRadiusEnemy(position, 5, reflectdamage, shotid, shottypes, false, 1) != 0)
                    {
                        delete = true;
                    }
                }

                // Delete offscreen

                if (position.Y < -90 && !loopvertically)
                    delete = true;
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Uses the 32x32 cell at X 224 of the shot texture, at row 64 for enemy shots and row
            /// 0 once player-controlled, with no rotation.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                if (!isPlayerControlled)
                    DrawBasic(spriteBatch, shottexture, position,
                        new Rectangle(224, 64, 32, 32),
                        0f, Vector2.One, Color.White);

                else
                    DrawBasic(spriteBatch, shottexture, position,
                        new Rectangle(224, 0, 32, 32),
                        0f, Vector2.One, Color.White);
            }

            /// <summary>
            /// Same reflection as the enemy's Bounce: the outgoing angle is 2*angle2 - angle + pi,
            /// kept within 1 radian of straight out of the wall. Speed is scaled and held in [1,
            /// speedcap]; e.g. speed 6 with 0.9 and a cap of 5 gives 5 and a sample radius of 4.
            /// </summary>
            public void Bounce(Vector2 bounceposition, float speedmult, float angleadd, float speedcap)
            {
                float angle;
                float speedx;
                speedx = (float)Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y);
                speedx *= speedmult;
                speedx = MathHelper.Clamp(speedx, 1f, speedcap);

                int radius = (int)Math.Ceiling(speedx / 2 + 1);

                float angle2 = GetWallAngle(bounceposition, radius);

                angle = AngleTo(Vector2.Zero, speed);

                angle = (float)((-2f * angle + 4f * angle2 + Math.PI) * 0.5f + Math.PI / 2f);

                angle += angleadd;

                angle = MathHelper.Clamp(angle, angle2 + (float)Math.PI - 1f, angle2 + (float)Math.PI + 1f);

                speed = new Vector2((float)Math.Cos(angle) * speedx, (float)Math.Sin(angle) * speedx);
            }

            /// <summary>
            /// Sums the offsets of solid pixels in a square of side 2*radius+1; the angle of that
            /// sum points into the terrain.
            /// </summary>
            public float GetWallAngle(Vector2 bounceposition, int radius)
            {
                Vector2 averagenormal = new Vector2();
                for (int j = -radius; j < radius + 1; ++j)
                {
                    for (int k = -radius; k < radius + 1; ++k)
                    {
                        if (TerrainCheckCamera(bounceposition + new Vector2(j, k)))
                        {
                            averagenormal += new Vector2(j, k);
                        }
                    }
                }
                return AngleTo(Vector2.Zero, averagenormal);
            }

            /// <summary>
            /// Restores 4 bounces, including for shots that started with 2.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                bounces = 4;

                base.Reflect(newshottype, reflectpoint);
            }
        }
    }
}
