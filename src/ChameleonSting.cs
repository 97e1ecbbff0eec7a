/*
 * A homing player shot trails a green laser, loses speed each frame and, once below a quarter of
 * full speed, deals an area hit and splits into three sub-shots 40 degrees apart. The constructor
 * stores the shot types and heading, Init builds the laser and the starting velocity, and Update
 * steers, moves and drags the laser tail behind the shot. Sub-shots take the angle passed to their
 * constructor as heading and never slow down, so only the first shot bursts. Delete hands the
 * laser a one-frame lifetime before the base cleanup.
 */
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
        public class ChameleonSting : PlayerShot
        {

            ParticleSp laser;

            /// <summary>
            /// Full-speed velocity along the current heading; Update scales it by speedpercent into
            /// speed every frame.
            /// </summary>
            Vector2 speed2;

            bool subshot;

            /// <summary>
            /// Heading used only by sub-shots, applied in Init.
            /// </summary>
            float overrideangle;

            /// <summary>
            /// Length of the laser tail behind the shot, grown by the distance moved each frame and
            /// capped at 80.
            /// </summary>
            float length;

            /// <summary>
            /// Fraction of full speed; the main shot loses 0.05 per update and bursts below 0.25,
            /// roughly sixteen updates after starting at 1.
            /// </summary>
            float speedpercent = 1f;

            float speedmagnitude = 10;

            public ChameleonSting(Vector2 newposition, int[] types, float newangle, bool Subshot)
            {
                originalshottypes = types;
                subshot = Subshot;
                position = newposition;
                damage = 14;

                overrideangle = newangle;
                piercedefense = true;

                // Doubles whatever radius the base shot starts with.
                radius *= 2;
            }

            public override void Init()
            {
                base.Init();
                laser = new ParticleSp(ParticleSpType.Laser);
                laser.customlasercolor = true;
                laser.colortarget = new Color(0f, 1f, 0f);
                laser.graphics.Y += 128;
                laser.endparticle = false;

                if (subshot)
                {
                    angle = overrideangle;
                }
                // Computed after the subshot check so the velocity matches the final heading.
                speed2 = AngleToVector(angle) * speedmagnitude;
                plasmabased = true;
            }

            public override void Update()
            {
                float homingangle = HomingAngle(position, angle, 0.5f, 150f, shotid);
                // A zero correction leaves heading and velocity untouched; otherwise only an
                // eighth of it is applied per frame, so turns are gradual.
                if (homingangle != 0)
                {
                    angle += homingangle / 8;
                    speed2 = AngleToVector(angle) * speedmagnitude;
                }
                speed = speed2 * speedpercent;
                base.Update();
                // A sub-shot at full speed adds 10 a frame and reaches the cap on its eighth
                // update.
                length += speedmagnitude * speedpercent;
                if (length > 80)
                {
                    length = 80;
                }

                if (!subshot)
                {
                    speedpercent -= 0.05f;
                }
                // Sub-shots keep speedpercent at 1, so only the main shot reaches this burst.
                if (speedpercent < 0.25f)
                {
                    delete = true;
                    // Area hit of radius 40 around the burst point, under a fresh shot id.
                    CollisionRadiusEnemy(position, 40, damage, NewShotID(), originalshottypes, piercedefense, knockback, Vector2.Zero, 2f, true);
                    // i of -1, 0 and 1 gives headings 40 degrees left, straight ahead and 40
                    // degrees right.
                    for (int i = -1; i < 2; i++)
                    {
                        ChameleonSting newshot = new ChameleonSting(position, originalshottypes, angle + MathHelper.ToRadians(i * 40), true);
                        // Init runs before position and shot id are copied, so each child ends
                        // with the parent's position and shot id.
                        newshot.Init();
                        newshot.position = position;
                        newshot.shotid = shotid;
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        new Particle(position, Vector2.Zero, 3, 0, i * 0.5f + 0.5f, new Color((byte)rand.Next(100, 200), 255, (byte)rand.Next(100, 200)), Color.Black, 0, 20);
                    }
                }


                laser.position = position;



                new Particle(position, -speed * (float)rand.NextDouble() / 2, 2, (float)rand.NextDouble() * 1f, 0, laser.color, laser.color, 0, 20);
                new Particle(position, Vector2.Zero + AngleToVector(RandAngle()) * (float)rand.NextDouble() * 2, 5, 0.2f, 0.2f, Color.Black, new Color((byte)rand.Next(100, 200), 255, (byte)rand.Next(100, 200)), 0, rand.Next(20, 40), Vector2.One, new Vector2(1, 0), angle);

                // The laser spans from the shot back along its heading by the current tail length.
                laser.position2 = position - AngleToVector(angle) * length;

            }

            /// <summary>
            /// Enemy hits do nothing here, so the shot flies through enemies; only non-enemy
            /// collisions reach the base handler.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (!isenemy)
                {
                    base.Collision(false);
                }
            }

            public override void Delete()
            {
                // Guards the case where Init never created the laser.
                if (laser != null)
                {
                    laser.deletetime = 1;
                }
                base.Delete();
            }
        }
    }
}
