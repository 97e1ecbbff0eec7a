/*
 * Fires a short beam shot that carves a path, then blows up in one burst or, as a giant nuke,
 * charges in place and hands off to a NuclearWarhead. The constructor sets up the laser sprites
 * and launch effects and then calls Init. Update drives everything from the frame counter: frames
 * 0-9 move the shot and the laser ends, frame 15 calls Explode for a normal beam, and the giant
 * nuke charges until frame 90. Reflect resets frame and rebuilds the lasers so the sequence starts
 * again from its new state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;


namespace kitty
{
    public partial class Main
    {
        public class CavitationBeam : EnemyShot
        {
            /// <summary>
            /// Count of laser sprites: 1 in Mission mode, 3 otherwise; InitLasers sizes the laser
            /// array from it.
            /// </summary>
            int numlasers;
            ParticleSp[] laser;

            /// <summary>
            /// Frame counter that drives every phase in Update; Update can jump it to 15 or 80 on a
            /// hit, and Reflect sets it back to 0.
            /// </summary>
            int frame;

            /// <summary>
            /// Scales the launch bubble and particle counts and Explode's spike count, e.g. 0.5
            /// gives 15*0.5=7.5, so i runs 0..7 and makes 8 bubbles.
            /// </summary>
            float particlepercent;

            /// <summary>
            /// Chooses the slow charge-and-warhead ending instead of Explode, and also stops the
            /// shot at the vertical thresholds.
            /// </summary>
            bool isGiantNuke;

            public CavitationBeam(Vector2 Position, Vector2 Speed, Enemy Owner, float ParticlePercent, bool nuke)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                isGiantNuke = nuke;
                particlepercent = ParticlePercent;

                // Only one laser in Mission mode; otherwise lasers 1 and 2 are copies shifted one
                // playwidth right and left in InitLasers.
                if (gamemode == GameMode.Mission)
                {
                    numlasers = 1;
                }
                else
                {
                    numlasers = 3;
                }

                // InitLasers reads owner and position, so both must be assigned first, as they are
                // above.
                InitLasers();

                frame = 0;
                for (int i = 0; i < 15 * particlepercent; i++)
                {
                    if (owner.UseCustomFireColor())
                    {
                        Bubble(position, Speed * 3 + AngleToVector(RandAngle()) * RandUnit() * 2, 1, ParticleSp.GetFireColorRandom(owner.FireColor()));
                    }
                    else
                    {
                        Bubble(position, Speed * 3 + AngleToVector(RandAngle()) * RandUnit() * 2, 1, false);
                    }
                }
                // The fixed 20 gives a scale of 20/95 ≈ 0.21 for the launch particles and the
                // screen shake below; Explode uses its own nparticles.
                int nparticles = 20;
                int spikeparticles = 8;

                Color color = Color.Blue;
                if (owner.UseCustomFireColor())
                {
                    color = ParticleSp.GetFireColor(owner.FireColor());
                }

                for (int i = 0; i < 5 * particlepercent; i++)
                {
                    new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 3, 0, 4 * (nparticles / 95f), rand.Next(10, 40) / 10f, Color.White, new Color(color, (byte)0), rand.Next(-10, 10), rand.Next(10, 35));
                }
                for (int i = 0; i < spikeparticles * particlepercent; i++)
                {
                    Vector2 vel = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (nparticles / 95f);
                    new Particle(position + vel, vel / 10, 2, 5 * (nparticles / 95f), 0, Color.White, color, rand.Next(-10, 10), rand.Next(5, 30));
                }
                ShakeScreen(15, 30 * (nparticles / 95f));

                new Particle(position, Vector2.Zero, 1, 1, 9 * (nparticles / 95f), new Color((byte)100, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10f, 80, 1);
                new Particle(position, Vector2.Zero, 3, 1, 9 * (nparticles / 95f), new Color((byte)brickheight, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10f, brickheight, 1);

                reflectdamage = 30;

                // Init runs last, after all fields and reflectdamage are set.
                Init();
            }

            /// <summary>
            /// Builds numlasers laser sprites, each starting with both ends at the shot position;
            /// Update later pushes position2 forward by speed*24 each travel frame. The colour
            /// comes from the owner's custom fire colour first, then lasercolor 3 for a BurstKrijyl
            /// above version 0, and 2 otherwise.
            /// </summary>
            void InitLasers()
            {
                laser = new ParticleSp[numlasers];

                for (int i = 0; i < numlasers; i++)
                {
                    laser[i] = new ParticleSp(ParticleSpType.Laser);
                    laser[i].position = position;
                    if (i == 1)
                    {
                        laser[i].position.X += playwidth;
                    }
                    if (i == 2)
                    {
                        laser[i].position.X -= playwidth;
                    }
                    laser[i].position2 = laser[i].position;
                    if (owner.UseCustomFireColor())
                    {
                        laser[i].customlasercolor = true;
                        laser[i].colortarget = ParticleSp.GetFireColor(owner.FireColor());
                    }
                    else if (owner != null && owner is BurstKrijyl && owner.version > 0)
                    {
                        laser[i].lasercolor = 3;
                    }
                    else
                    {
                        laser[i].lasercolor = 2;
                    }
                    laser[i].laserwidth = 3;
                    laser[i].deletetime = 5;
                }
            }
            public override void Update()
            {
                // The first 8 frames test for hits. A player-controlled shot that hits an enemy
                // sets frame to 15 (or 80 for the nuke), which skips the rest of its travel. A
                // normal beam then explodes in this same Update, because frame == 15 is checked
                // below. A nuke goes on from 80 and reaches the warhead at 90, ten frames later.
                if (frame < 8)
                {
                    if (!isPlayerControlled)
                    {
                        CollisionRadiusPlayer(position, 15, 15, owner);
                    }
                    else
                    {
                        if (CollisionRadiusEnemy(position, 20, 50, shotid, shottypes, false, 1, Vector2.Zero) != 0)
                        {
                            frame = 15;
                            if (isGiantNuke)
                            {
                                frame = 80;
                            }
                        }
                    }
                }
                
                // The giant nuke stops once it passes the top or bottom threshold, unless the
                // level loops vertically.
                if (isGiantNuke)
                {
                    if (position.Y > playheight - screenbottomthreshold || position.Y < screentopthreshold)
                    {
                        if (!loopvertically)
                        {
                            speed = Vector2.Zero;
                        }
                    }
                }

                if (frame < 10)
                {
                    // Non-BurstKrijyl shots take three sub-steps of speed*8 and carve a 3-6 radius
                    // terrain hole near each one. BurstKrijyl shots jump the same speed*24 in a
                    // single step and leave the terrain alone. Either way the total matches the
                    // laser's position2 advance below.
                    if (owner == null || !(owner is BurstKrijyl))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            DestroyTerrainCircleBasic(position + AngleToVector(RandAngle()) * RandUnit() * 10, rand.Next(3, 7));
                            position += speed * 8;
                        }
                    }

                    else
                    {
                        position += speed * 8 * 3;
                    }
                    for (int i = 0; i < numlasers; i++)
                    {
                        laser[i].position2 += speed * 24;
                    }
                    bool red = true;
                    if (owner != null && owner is BurstKrijyl && owner.version > 0)
                    {
                        red = false;
                    }
                    // BurstKrijyl owners draw trail bubbles only on even frames; all other owners
                    // draw them every frame, at the head and 15 speed-lengths behind.
                    if (frame % 2 == 0 || owner == null || !(owner is BurstKrijyl))
                    {
                        if (owner.UseCustomFireColor())
                        {
                            Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 1, .5f, ParticleSp.GetFireColorRandom(owner.FireColor()));
                            Bubble(position - speed * 15, AngleToVector(RandAngle()) * RandUnit() * 1, .5f, ParticleSp.GetFireColorRandom(owner.FireColor()));
                        }
                        else
                        {
                            Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 1, .5f, red);
                            Bubble(position - speed * 15, AngleToVector(RandAngle()) * RandUnit() * 1, .5f, red);
                        }
                    }
                    
                }
                else
                {
                    if (isGiantNuke)
                    {
                        if (frame % 2 == 1)
                        {
                            reflectable = false;

                            // rad runs from 10/80 = 0.125 upward as the charge goes on. It grows
                            // the core particles, shrinks the inward ring count (1-rad)*6, e.g. at
                            // frame 41 rad ≈ 0.51 and gives 3, and moves the colour hues.
                            float rad = frame / 80f;

                            for (int i = 0; i < 2; i++)
                            {
                                new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 4, 0, 1 + rad, 0, Color.White, HSV((1 - rad) * 2, .8f, 1f), rand.Next(-10, 10), rand.Next(10, 35));
                            }

                            for (int i = 0; i < (1 - rad) * 6; i++)
                            {
                                float angle = RandAngle();
                                // Ring particles start 100-200 units out and move inward at one
                                // twentieth of that distance per step.
                                float distance = 100 + rad * 100;
                                new Particle(position + AngleToVector(angle) * distance, AngleToVector(angle) * distance / -20, 5, 1, 0, Color.White, HSV(rad * 4, 1f, 1), 0, 20, new Vector2(1, 1 - rad), new Vector2(1, 1 - rad), angle);
                            }
                        }
                        if (frame % 5 == 0)
                        {
                            // The third argument ramps with the charge, e.g. -0.75 at frame 10, 0
                            // at frame 40 and clamped to 1 from frame 80 on.
                            Sound.Play("error", 1, MathHelper.Clamp(-1 + frame / 80f * 2, -1, 1), true, position);
                        }
                        // A shockwave ring every 10 frames up to frame 70; its last argument,
                        // 80-frame, shrinks as the charge nears its end.
                        if (frame % 10 == 0 && frame <= 70)
                        {
                            new Particle(position, Vector2.Zero, 3, 4 + frame / 90f * 8, 0, Color.Black, HSV(frame / 80f, .5f, 1), 0, 80-frame);
                        }
                        // At frame 90 the charge becomes an already-exploded radial NuclearWarhead
                        // that keeps this shot's control and reflection state, and this shot is
                        // deleted.
                        if (frame >= 90)
                        {
                            NuclearWarhead warhead = new NuclearWarhead(position, Vector2.Zero, Vector2.Zero, 1.3f, true, owner);
                            warhead.isPlayerControlled = isPlayerControlled;
                            warhead.wasReflected = wasReflected;
                            warhead.exploded = true;
                            warhead.reflectable = false;
                            warhead.radial = true;
                            delete = true;
                        }
                    }
                    else
                    {
                        // A normal beam does nothing on frames 10-14 and explodes on frame 15.
                        if (frame == 15)
                        {
                            Explode();

                            delete = true;
                        }
                    }
                }
                frame++;
            }
            /// <summary>
            /// Produces the blast for a normal beam: effects, terrain damage, area hit, sound and
            /// bubbles, all sized from nparticles. It starts at 80, and for non-nuke shots
            /// ExplosionSize may change it. At 80 the area hit radius is 64 and the terrain hole
            /// radius is 80.
            /// </summary>
            public void Explode()
            {
                CheckIfExplosionCreatesLavaPillar(position);

                float nparticles = 80;
                if (!isGiantNuke)
                {
                    SunExplosion(position, nparticles);
                    nparticles = ExplosionSize(position, nparticles);
                }

                // Spike count is 5*particlepercent truncated, forced to 1 for BurstKrijyl and
                // raised to at least 1, so 0.1 still gives one spike pair.
                int spikeparticles = (int)(5 * particlepercent);
                Color color = Color.Red;

                bool red = true;

                if (owner != null && owner is BurstKrijyl && owner.version > 0)
                {
                    color = Color.Blue;
                    red = false;
                }
                else
                {
                    if (owner.UseCustomFireColor())
                    {
                        color = ParticleSp.GetFireColor(owner.FireColor());
                    }
                }
                if (owner != null && owner is BurstKrijyl)
                {
                    spikeparticles = 1;
                }
                

                if (spikeparticles < 1)
                {
                    spikeparticles = 1;
                }

                Color colorzero = color;
                // Raises green to the largest channel to get the second fire colour, e.g. red
                // (255,0,0) becomes (255,255,0) and blue (0,0,255) becomes (0,255,255).
                colorzero.G = Math.Max(color.G, Math.Max(color.R, color.B));

                new ParticleFireExplosion(position, AngleToVector(RandAngle()) * nparticles / 280, 30, nparticles / 25, nparticles / 25, color, colorzero, Color.White, false);
                new ParticleFireExplosion(position, AngleToVector(RandAngle()) * nparticles / 280, 30, nparticles / 50, nparticles / 25, color, colorzero, Color.White, false);
                new ParticleFireExplosion(position, AngleToVector(RandAngle()) * nparticles / 280, 10, nparticles / 55, nparticles / 10, color, colorzero, Color.White, false);
                for (int i = 0; i < spikeparticles; i++)
                {
                    new Particle(position, AngleToVector(RandAngle()) * nparticles / 50, 0, nparticles / 25, 0, Color.White, Color.Lerp(color, colorzero, (float)rand.NextDouble()), RandUnit() * 10, rand.Next(10, 20));
                    new Particle(position, Vector2.Zero, 2, nparticles / 5, 2, Color.White, Color.Lerp(color, colorzero, (float)rand.NextDouble()), RandUnit() * 5, rand.Next(10, 30), new Vector2(1, 0.1f), new Vector2(1, 0), RandAngle());
                }
                ShakeScreen(15, 30 * (nparticles / 95f));

                if (owner == null || !(owner is BurstKrijyl))
                {
                    DestroyTerrainCircle(position, (int)nparticles, (float)(int)(nparticles / 4f), 5);
                }

                if (!isPlayerControlled)
                {
                    CollisionRadiusPlayer(position, (int)(nparticles * 0.8f), 20, owner);
                }
                else
                {
                    CollisionRadiusEnemy(position, (int)(nparticles * 0.8f), 40, shotid, shottypes, false, 1, Vector2.Zero);
                }

                // Volume is min(nparticles/50, 1)*0.75, so 0.75 at the default 80; the two plays
                // differ only in the third argument, +1 and -1.
                Sound.Play("explode2", MathHelper.Clamp(nparticles / 50f, 0, 1) * 0.75f, 1f, true, position);
                Sound.Play("explode2", MathHelper.Clamp(nparticles / 50f, 0, 1) * 0.75f, -1f, true, position);

                for (int i = 0; i < 20; i++)
                {
                    if (owner.UseCustomFireColor())
                    {
                        Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2, 1, ParticleSp.GetFireColorRandom(owner.FireColor()));
                    }
                    else
                    {
                        Bubble(position, AngleToVector(RandAngle()) * RandUnit() * 2, 1, red);
                    }
                }

            }

            /// <summary>
            /// Spawns one bubble particle with a random start size up to 1.5*size, end size up to
            /// 0.5*size and a small negative Y acceleration. red=false gives blue-green tones (R
            /// 0-199, G 100-254, B 255); red=true keeps R at 255 and randomizes G and B from 0 to
            /// 254.
            /// </summary>
            public static void Bubble(Vector2 position, Vector2 speed, float size, bool red)
            {
                Color color;
                if (!red)
                {
                    color = new Color((byte)rand.Next(0, 200), (byte)rand.Next(100, 255), (byte)255);
                }
                else
                {
                    color = new Color((byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(0, 255));
                }
                float startsize = (float)rand.NextDouble() * 1.5f;
                float endsize = (float)rand.NextDouble() * 0.5f;
                Particle bubb = new Particle(position, speed, 3, startsize * size, endsize * size, color, Color.Black, rand.Next(-10, 10), rand.Next(50, 90));
                bubb.acceleration.Y = -0.04f;
            }
            /// <summary>
            /// Same bubble as the bool overload, but with the caller's colour, such as an owner's
            /// random fire colour.
            /// </summary>
            public static void Bubble(Vector2 position, Vector2 speed, float size, Color color)
            {
                float startsize = (float)rand.NextDouble() * 1.5f;
                float endsize = (float)rand.NextDouble() * 0.5f;
                Particle bubb = new Particle(position, speed, 3, startsize * size, endsize * size, color, Color.Black, rand.Next(-10, 10), rand.Next(50, 90));
                bubb.acceleration.Y = -0.04f;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                base.Draw(spriteBatch, texture, shottexture);
            }
            /// <summary>
            /// Restarts the frame sequence and rebuilds the lasers; InitLasers runs after
            /// base.Reflect so the new sprites start from the position and state the base leaves.
            /// </summary>
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                frame = 0;
                base.Reflect(newshottype, reflectpoint);
                InitLasers();
            }
        }
    }
}
