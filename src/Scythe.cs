/*
 * A one-shot scythe sweep. On its first Update it lays an arc of particles in front of the player
 * and tests enemy collisions along it, counting full hits. With hits, the player heals, the game
 * freezes briefly, and the next Update plays an impact burst scaled by the hit count, replays the
 * arc without collisions, and deletes the shot. With no hits it deletes after the first sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    #region Scythe
    public partial class Main
    {
        public class Scythe : PlayerShot
        {
            /// <summary>
            /// Full hits from the sweep frame, kept until the next Update plays the impact and
            /// clears them.
            /// </summary>
            int numhits = 0;
            List<Particle> p = new List<Particle>();
            List<Particle> p2 = new List<Particle>();

            public Scythe()
            {
            }

            /// <summary>
            /// Empty override, so the base shot delay is not applied.
            /// </summary>
            public override void SetShotDelay()
            {
            }

            public override void Init()
            {
                originalshottypes = new int[] { 24 };
                base.Init();

                damage = 80;
                knockback = 4.5f;

                if (player is Boki)
                {
                    // Boki's animation is also forced to frame 1 and refreshed right away.
                    player.SetPlayerAnim(34); //uppercut
                    player.frame = 1;
                    player.PlayerGraphicsHandling();
                }

                RandAngle();
                position2 = position;
                time = 0;
                piercedefense = true;
                piercebarriers = true;
                timeslowimmune = true;
            }

            public override void Update()
            {
                bool deleted = false;
                #region main attack
                // Second pass: a shot with hits plays the impact and falls through to redraw the
                // arc with collisions skipped; a deleted shot without hits just stops.
                if (delete || numhits > 0)
                {
                    if (numhits > 0)
                    {
                        // Pitch rises by 0.2 per hit from 0.5 and caps at 1: one hit gives 0.7,
                        // three or more give 1.
                        float pitch = 0.5f + numhits * 0.2f;
                        if (pitch > 1)
                            pitch = 1;
                        Sound.Play("explode2", pitch, 0f);
                        Sound.Play("explode2", pitch, -1f);
                        Sound.Play("scythe", 1, -1f);
                        Sound.Play("mechstep", pitch, -1f);
                        Sound.Play("demonblast", (pitch), -1f);
                        Sound.Play("demonblast", (pitch), 0);
                        Sound.Play("shing", (pitch), -1f);
                        Sound.Play("enemyexplode", (pitch), -1f);

                        Particle pa = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 150), Color.TransparentBlack, 0, (int)(30 + pitch * 30), 4);
                        pa.FullScreenParticle();

                        pa.isHitEffect = true;

                        numhits = 0;
                        // deleted turns off the collision checks for the rest of this Update.
                        deleted = true;
                        delete = true;
                    }
                    else
                    {
                        delete = true;
                        return;
                    }
                }

                ShakeScreen(10, 10);

                Sound.Play("scythe", 1, 1f);
                Sound.Play("scythe", 1, 0f);
                Sound.Play("scythe", 1, -1f);
                Sound.Play("explode2", 1, -1f, true, position);

                float start = -1f;
                float end = 1f;
                int dir = player.direction;
                // Boki's sweep is anchored just beside its center. Others keep their position and
                // take facing from the aim angle unless it is nearly vertical (|x| of 0.1 or
                // less).
                if (player is Boki)
                {
                    position = player.positioncenter() + new Vector2(player.direction * 10, 20);
                }
                else
                {
                    float h = (float)AngleToVector(MathHelper.ToRadians(player.shootangle)).X;
                    if (Math.Abs(h) > 0.1f)
                        dir = Math.Sign(h);
                }
                // dir 1 sweeps from -1.5 to 0.5 radians. dir -1 adds π+0.5 and swaps the ends,
                // giving 4.64 to 2.64, the mirror image of the first arc about the vertical axis.
                if (dir < 0)
                {
                    start += 3.6415927f;
                    end += 3.6415927f;
                    var t = start;
                    start = end;
                    end = t;
                }
                else
                {
                    start -= 0.5f;
                    end -= 0.5f;
                }
                new Particle(position + new Vector2(dir * 130, -50), Vector2.Zero, 12, 10, 10, Color.Red, Color.TransparentBlack, 0, 120).isHitEffect = true;

                Vector2 pos = position;
                // About 21 steps along the arc; the radius bulges from 150 at the ends to 250 in
                // the middle.
                for (float p = 0; p <= 1; p += 0.05f)
                {
                    float twave = TriangleWaveSin(p * (float)Math.PI);
                    float r = 150 + 100 * (float)Math.Sin(p * (float)Math.PI);
                    float v = start + p * (end - start);
                    float angle2 = Main.AngleTo(Vector2.Zero, Main.AngleToVector(v) * r);

                    new Particle(pos + AngleToVector(v) * r, Vector2.Zero, 4, 4, 5, new Color(1 - twave, twave, 1), new Color(1, 0, 0), 0, (int)(20 + p * 60), new Vector2(0.5f, 1f), new Vector2(0, 1f), angle2, 3).isHitEffect = true;
                    new Particle(pos + AngleToVector(v) * r, Vector2.Zero, 12, 4, 4, Color.Black, Color.Black, 0, (int)(20 + p * 60), new Vector2(0.5f, 1f), new Vector2(0, 1f), angle2, 4).isHitEffect = true;

                    ParticleSp sp = new ParticleSp(ParticleSpType.Wind);
                    sp.position = pos + AngleToVector(v) * r;
                    sp.position2 = sp.position + AngleToVector(v + (float)Math.PI) * 20;
                    sp.position = sp.position - AngleToVector(v + (float)Math.PI) * 20;
                    sp.deletetime = (int)(1 + p * 20);
                    sp.laserwidth *= 5;
                    sp.colortarget = new Color(1-twave, 1, 0);
                    sp.isHitEffect = true;

                    sp = new ParticleSp(ParticleSpType.Lightning);
                    sp.position = pos + AngleToVector(v) * r;
                    sp.position2 = sp.position;
                    sp.speed = AngleToVector(v + (float)Math.PI / 2) * 2;
                    sp.speed2 = AngleToVector(v + (float)Math.PI / 2) * -2;
                    sp.deletetime = (int)(1 + p * 20);
                    sp.laserwidth *= 4;
                    sp.colortarget = new Color(1, twave, 0);
                    sp.isHitEffect = true;

                    // Nine samples along each spoke, from 20% to 100% of the radius. Each is a
                    // collision check of radius 40 for 150 damage that pierces defense, so one
                    // sweep makes roughly 189 checks.
                    for (float k = 0.2f; k <= 1; k += 0.1f)
                    {
                        Vector2 locatio = pos + AngleToVector(v) * r * k;
                        new Particle(locatio, Vector2.Zero, 8, 1, 1, new Color(k, p, 1), Color.Black, 1, (int)(20 + p * 60 + k * 30), new Vector2(1f, 0.2f), new Vector2(1f, 0f), v, 5).isHitEffect = true;

                        if (!deleted)
                        {
                            collisioninfo.Add("slice:1");
                            if (CollisionRadiusEnemy(locatio, 40, 150, shotid, originalshottypes, true, 4, AngleToVector(v)) == DamageRet.HitFull)
                            {
                                numhits++;
                            }
                        }
                    }
                }

                for (int i = 0; i < 4; i++)
                {
                    Particle pa = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 90), Color.TransparentBlack, 0, i * 10 + 10, 5);
                    pa.FullScreenParticle();
                }
                Particle pag = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 150), Color.TransparentBlack, 0, 10, 5);
                pag.FullScreenParticle();
                pag.isHitEffect = true;

                // Heal 5 HP per hit, up to the maximum, unless the OneHP cheat is active. Then
                // freeze for 30 plus up to 5 frames: 31 for one hit, 35 for five or more.
                if (numhits > 0)
                {
                    if (!Cheats.Active(Cheat.OneHP))
                    {
                        player.hitpoints += 5 * numhits;
                        if (player.hitpoints > player.GetMaxHP())
                            player.hitpoints = player.GetMaxHP();
                    }
                    FreezeForFrames(30 + (int)Math.Min(numhits, 5));
                    Sound.Play("shing", 1, -1f);
                }
                else
                delete = true;
                #endregion
            }

            public override void Collision(bool isenemy)
            {
                base.Collision(isenemy);
            }

            /// <summary>
            /// Nothing is drawn here; all visuals are the particles spawned in Update.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameramatrix, Effect effect3d)
            {

            }
        }
    }
    #endregion
}
