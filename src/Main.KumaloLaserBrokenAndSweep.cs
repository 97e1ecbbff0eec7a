/*
 * Two laser shots for the Kumalo enemy, both seen only through particles. On each update
 * KumaloLaserStraightBroken lays particles and hit checks behind its head, opposite its speed, up
 * to 100 units long. It slows by 1% a frame until it is deleted. KumaloLaserSweep traces its whole
 * beam on its first update, stopping at terrain or the level edge, then either deletes itself or
 * jumps to the beam's end to burn and detonate after brickheight frames. The static LastPos is
 * shared by every sweep, so a sweep ending within 40 units of the last stored end point does not
 * explode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class KumaloLaserStraightBroken : EnemyShot
        {
            public override void Update()
            {
                // timer is 1 on the first update; length is the distance travelled so far, capped
                // at 100.
                timer++;
                int length = (int)Math.Min(timer * Distance(Vector2.Zero, speed), 100f);
                int i = 0;
                int j = 0;
                Vector2 normal = -speed;
                normal.Normalize();
                float angle2;
                Color c;
                // First update only: a burst of 10 particles, in a random hue or a fixed light
                // blue.
                if (timer == 1)
                {
                    if (Enemy.Randomized)
                    {
                        c = HSV(owner.GetRandomHue(), 1, 1, 1);
                    }
                    else
                    {
                        c = new Color((byte)0, (byte)160, (byte)255);
                    }
                    for (int k = 0; k < 10; k++)
                    {
                        Vector2 normal2 = normal + AngleToVector(RandAngle()) / 3;
                        angle2 = AngleTo(Vector2.Zero, normal2);
                        new Particle(position, normal2 * 4, 2, 4, 4, Color.White, c, 0, rand.Next(10, 30), Vector2.One, new Vector2(1, 0), angle2);
                    }
                }
                Vector2 perp = RotateVectorAroundPoint(normal, Vector2.Zero, (float)(Math.PI / 2));
                angle2 = AngleTo(Vector2.Zero, normal);
                // The beam is walked 5 units per step, with a hit check on every fourth step,
                // every 20 units. Example: length 100 gives 20 steps, with checks at 20, 40, 60,
                // 80 and 100.
                while (i < length)
                {
                    i += 5;
                    j++;
                    if (j % 4 == 0)
                    {
                        // No checks run while the player is projectile-immune. A player-controlled
                        // beam checks enemies instead of the player.
                        if (!player.projectileimmune)
                        {
                            if (isPlayerControlled)
                            {
                                CollisionRadiusEnemy(position + normal * i, 15, 10, shotid, shottypes, true, 1, normal);
                            }
                            else
                            {
                                CollisionRadiusPlayer(position + normal * i, 15, 10, owner);
                            }
                        }
                    }

                    if (Enemy.Randomized)
                    {
                        c = HSV(owner.GetRandomHue(), 1, 1, 1);
                    }
                    else
                    {
                        c = Kumalo.GetColor(false, owner.version, 0);
                    }
                    // (j + timer) % 7 picks a different set of steps each frame, so the glow
                    // shifts along the beam. One in five of those steps also drops a slower spark.
                    if ((j + timer) % 7 == 0)
                    {
                        Particle p = new Particle(position + normal * i + perp * RandUnit() * 4, Vector2.Zero, 5, 0.4f, 0.6f, Color.White, c, 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), angle2);
                        p.draw = true;
                        p.acceleration = perp * RandUnit() * 2 / 5;
                        if (rand.Next(0, 5) == 0)
                        {
                            Particle p2 = new Particle(position + normal * i, Vector2.Zero, 3, 0.6f, 0, Color.White, c, 0, 30);
                            p2.acceleration = perp * RandUnit() * 0.3f;
                        }
                    }
                }
                base.Update();
                // Speed shrinks by 1% per update, and the shot is deleted once its squared speed
                // is below 0.5, a speed under about 0.707. Example: from speed 10 this takes about
                // 264 updates.
                speed *= 0.99f;
                if (DistanceSq(Vector2.Zero, speed) < 0.5f)
                {
                    delete = true;
                }
            }

            /// <summary>
            /// Draw and DrawSpecial are empty; the beam is seen only through its particles.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {

            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {

            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
            }
        }

        public class KumaloLaserSweep : EnemyShot
        {
            /// <summary>
            /// Level-space end point of the last sweep that kept its explosion, shared by every
            /// instance. A new end point replaces it only when it lies more than 40 units away.
            /// </summary>
            public static Vector2 LastPos;
            Vector2 normal;
            bool explode;
            bool aimingup;
            /// <summary>
            /// 0 on the first update, which traces the beam; after that it counts the burn before
            /// detonation.
            /// </summary>
            int timer = 0;
            /// <summary>
            /// Subtype 2 ignores terrain and stops only at the level edge. It also feeds the colour
            /// choice and, when the owner's version is above 0, the detonation style.
            /// </summary>
            int subtype;
            public KumaloLaserSweep(Vector2 position, Vector2 normal, bool explode, bool aimingup, int subtype, Enemy owner)
            {
                this.position = position;
                this.normal = normal;
                // Normalized so that each trace step of 5 advances exactly 5 units.
                this.normal.Normalize();
                this.owner = owner;
                this.explode = explode;
                this.aimingup = aimingup;
                this.subtype = subtype;
                Init();
            }

            public override void Update()
            {
                if (timer == 0)
                {
                    Vector2 normal2 = normal + AngleToVector(RandAngle()) / 3;
                    float angle2 = AngleTo(Vector2.Zero, normal2);
                    new Particle(position, normal2 * 4, 2, 4, 4, Color.White, Kumalo.GetColor(true, owner.version, subtype), 0, rand.Next(10, 30), Vector2.One, new Vector2(1, 0), angle2);
                    int length = 1200;
                    int i = 0;
                    int j = 0;
                    Vector2 perp = RotateVectorAroundPoint(normal, Vector2.Zero, (float)(Math.PI / 2));
                    angle2 = AngleTo(Vector2.Zero, normal);
                    // The trace runs in 5-unit steps up to 1200. Terrain stops it only beyond the
                    // first 80 units, so terrain close to the muzzle never cuts it short. Subtype
                    // 2 ignores terrain and breaks at the first point off the level.
                    while (i < length && (!(TerrainCheckCamera(position + normal * i)) || i < 80 || subtype == 2))
                    {
                        i += 5;
                        j++;
                        // Explosive beams drop a particle on about one step in three, plain beams
                        // on about one in fifteen.
                        if (!explode && rand.Next(0, 15) == 0 || explode && rand.Next(0, 3) == 0)
                        {
                            Particle p = new Particle(position + normal * i, normal * RandUnit() * 2, 5, 0.4f, 0.6f, Color.White, Kumalo.GetColor(true, owner.version, subtype), 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), angle2);
                            p.draw = true;
                        }
                        if (subtype == 2 && !OnLevel(position + normal * i, 0))
                        {
                            break;
                        }
                    }

                    // The camera offset is removed here and when the value is stored, so both
                    // sides of this comparison are in level space.
                    if (DistanceSq(position + normal * i - new Vector2(camera, 0), LastPos) > 40 * 40)
                    {
                        // Only end points far from the last one are stored. A near repeat keeps
                        // the old LastPos and cancels this sweep's explosion, so sweeps landing on
                        // one spot do not stack blasts.
                        LastPos = position + normal * i - new Vector2(camera, 0);
                    }
                    else
                    {
                        explode = false;
                    }
                    // A sweep without an explosion is only the instant beam and deletes itself;
                    // otherwise it moves to the beam's end to burn there.
                    if (!explode)
                    {
                        delete = true;
                    }
                    else
                    {
                        position += normal * i;
                    }
                }
                else
                {
                    // Burn phase: flame puffs every 4 frames and rising sparks every 10, until
                    // detonation.
                    if (timer % 4 == 0)
                    {
                        ParticleFireExplosion p = new ParticleFireExplosion(position, AngleToVector(RandAngle()) * 1, 15, 0.5f, 1.5f, Kumalo.GetColor(true, owner.version, subtype), new Color(1f, 0, 0), Color.White, false);
                    }
                    if (timer % 10 == 0)
                    {
                        Particle p = new Particle(position + new Vector2(RandUnit() * 20, 0), new Vector2(RandUnit(), -1 + RandUnit()), 5, 0.4f, 0.6f, Color.White, Kumalo.GetColor(true, owner.version, subtype), 0, 20, new Vector2(1, 0.5f), new Vector2(0, 1), 0);
                        p.draw = true;
                    }
                    // Detonates on the update where timer equals brickheight, brickheight updates
                    // after the trace.
                    if (timer == brickheight)
                    {
                        // One player hit check of radius 50, with 15 as its third argument.
                        CollisionRadiusPlayer(position, 50, 15, owner);
                        if (owner.version > 0 && subtype == 2)
                        {
                            // For subtype 2 with owner version above 0, the blast is clamped to
                            // the bottom edge of the view, cameray plus screenheight over
                            // camerazoom. The larger BigExplosion is used only when the owner is a
                            // Kumalo with switchlava set.
                            if (position.Y > cameray + screenheight / camerazoom)
                            {
                                position.Y = cameray + screenheight / camerazoom;
                            }
                            if (owner is Kumalo && ((Kumalo)owner).switchlava)
                            {
                                BigExplosion(position, 30, 0.7f, 0.5f, new Color(1f, (float)rand.NextDouble(), 0));
                            }
                            else
                            {
                                BigExplosion(position, 30, 0.3f, 0.25f, new Color(1f, (float)rand.NextDouble(), 0));
                            }
                        }
                        if (aimingup)
                        {
                            // Upward beams leave 8 lava tiles near the impact, each snapped to the
                            // lava grid and 6 tiles tall. Example: with lavawidth 20, a
                            // camera-relative x of 107 snaps to 100.
                            for (int i = 0; i < 8; i++)
                            {
                                SpecialTile l = CreateLava(new Point(0, 0), new Point(0, 0), new Rectangle((int)((position.X + rand.Next(-10, 10) - camera) / lavawidth) * lavawidth, (int)((position.Y + rand.Next(-10, 10)) / lavaheight) * lavaheight, lavawidth, lavaheight * 6));
                                l.lavacolor = 4;
                            }
                        }
                        // power 40 gives a smaller blast than the exploding shot: shake is
                        // 20*40/95, about 8.4, and volume is clamp(0.8, 0, 1)*0.75 = 0.6.
                        float power = 40;
                        for (int i = 0; i < 10; i++)
                        {
                            Vector2 speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (power / 95f);
                            ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                            p.position = position + speed;
                            p.speed = speed / 20;
                            // Vertical speed is forced upward at ten times its scaled size, then
                            // flipped downward for beams aiming up.
                            p.speed.Y = Math.Abs(p.speed.Y) * -10;
                            if (aimingup)
                            {
                                p.speed.Y *= -1;
                            }
                            p.scale = Vector2.One * 3;
                            int time = rand.Next(15, 40);
                            p.scaleadd = -Vector2.One * 3 / time;
                            p.deletetime = time;
                            // For subtype 2 with owner version above 0, the sprite offset is
                            // skipped and the base fire region is kept.
                            if (owner.version <= 0 || subtype != 2)
                            {
                                p.graphics.Y += 194;
                                if (owner.version > 0)
                                {
                                    p.graphics.Y += 40;
                                }
                            }
                            p.acceleration.Y = -0.8f;
                        }
                        Vector2 randscale = new Vector2(1, (float)rand.NextDouble());
                        new Particle(position, Vector2.Zero, 3, 0, 6f + RandUnit() * 3, Color.White, Kumalo.GetColor(true, owner.version, subtype), 0, rand.Next(10, 30), randscale, randscale, RandAngle());
                        ShakeScreen(10, 20f * (power / 95f));
                        Sound.Play("explode2", MathHelper.Clamp(power / 50f, 0, 1f) * 0.75f, RandUnit() * 0.7f + 0.3f, true, position);
                        delete = true;
                    }
                    if (timer > brickheight)
                    {
                        delete = true;
                    }
                }
                // timer advances after both branches, so the trace branch runs only on the first
                // update.
                timer++;
            }

            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
            }
        }
    }
}
