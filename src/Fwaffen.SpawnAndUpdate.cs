/*
 * Runs an enemy that drifts under knockback, grows a second, upper collision circle while sunny
 * weather lasts, and releases Gertar spores as it loses health. The constructor adds it to the
 * shared enemies list. Each Update applies weather effects, turns knockback into speed, then moves
 * and resizes the upper circle. It also calls HandleSpores, which turns lost health into spore
 * releases through Gertar(bool). Each spawned Gertar keeps a reference back to this enemy, which
 * Gertar(bool) counts to cap sun-triggered spawns. Burning spreads between Fwaffen whose upper
 * circles are close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace kitty
{
    public partial class Main
    {
        public partial class Fwaffen : Enemy
        {
            /// <summary>
            /// Grows by 0.01 per update up to 1, so it reaches its cap after 100 updates.
            /// </summary>
            float fluffcollisionsize;
            float angle;
            /// <summary>
            /// Nudged by horizontal knockback in Update, by at most 0.01 per update.
            /// </summary>
            float angvel;
            bool collided;
            float animframe;
            /// <summary>
            /// Spore releases already paid out for lost health, compared with the health stage in
            /// HandleSpores; the silent off-top death sets it to 100 so no stage can exceed it
            /// again.
            /// </summary>
            int sporesscattered;
            int consecutivewalltime;
            float[] hitplatforms;
            float soundpercent;

            /// <summary>
            /// Its sign sets which way animframe cycles; the constructor sets it to -1.
            /// </summary>
            float traveldirection = 1;
            Vector2 gravity = new Vector2(0f, (float)0.07);
            /// <summary>
            /// Glow particles that are pinned to the upper collision circle every update.
            /// </summary>
            List<Particle> sunparticles = new List<Particle>();
            /// <summary>
            /// Kept in 0..1: rises by 1/120 per update in sunny weather and falls at the same rate
            /// otherwise, so a full swing takes 120 updates.
            /// </summary>
            float fatpercent;
            /// <summary>
            /// Counts up by 1/60 per update while fatpercent is above 0.5 and releases a spore on
            /// reaching 1, so once every 60 updates.
            /// </summary>
            float fattimer;

            public Fwaffen(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                traveldirection = -1;

                hitpoints = 35;
                // Circle 0 is the body; circle 1 is added here with a zero offset and is
                // repositioned and resized on every Update.
                collisionradius[0] = 25;
                collisionradius.Add(30);
                collisionoffset.Add(Vector2.Zero);

                aurasize *= 1.6f;

                replacedshots = new int[]{};
                weapondroplist = new int[]{ (int)Items.Weapons.BioMissile, 24 };
                weapondrop = (int)Items.Weapons.BioMissile;
                // Picks one of the two drop list entries with equal odds.
                if (rand.Next(0, 2) == 0)
                {
                    weapondrop = 24;
                }
                dropchance = 30;

                Init();
                // Outside the vertical play range without looping, the enemy is initialised but
                // never joins the shared enemies list.
                if ((position.Y <= 0 || position.Y >= playheight) && !loopvertically)
                {
                    return;
                }
                // Inserting at index 0 puts it first in enemies; otherwise it goes last.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }

            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                // Counts up to 20 frames of spawn-in.
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public override void Death()
            {
                base.Death();
            }
            public override void DeSpawning()
            {
                // Keeps paying out spores owed for lost health while spawnframe counts back down.
                HandleSpores();
                spawnframe--;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }

            public override List<Vector2> GetPositionList()
            {
                List<Vector2> positionlist = new List<Vector2>();
                // Rectangle takes x, y, width and height, so its edges are Left -25, Right 0, Top
                // -50 and Bottom 30.
                Rectangle spriterect = new Rectangle(-25, -(50), 25, 80);
                // Samples the top and bottom edges every 2 units at x = -25, -23 ... -1, which is
                // 13 columns; the x = 0 column comes from the second loop.
                for (int ix = spriterect.Left; ix <= spriterect.Right; ix += 2)
                {
                    positionlist.Add(new Vector2(ix, spriterect.Top));
                    positionlist.Add(new Vector2(ix, spriterect.Bottom));
                }
                for (int iy = spriterect.Top; iy <= spriterect.Bottom; iy += 2)
                {
                    positionlist.Add(new Vector2(spriterect.Left, iy));
                    positionlist.Add(new Vector2(spriterect.Right, iy));
                }
                return positionlist;
            }
            public override void Update()
            {
                // Near the top with no downward gravity, the enemy keeps processing off screen;
                // once it is above -50 it dies with no effect, no drops and no spores.
                if (position.Y < 70 && gravity.Y <= 0)
                {
                    if (position.Y < -(50))
                    {
                        // 100 exceeds every spore stage (0..7), so HandleSpores spawns nothing
                        // more.
                        sporesscattered = 100;
                        nodeatheffect = true;
                        willdropweapon = false;
                        healthchance = 0;
                        ammochance = 0;
                        hitpoints = 0;
                        spawnframe = 0;
                        if (!nokillincrement)
                        {
                            killsthisround++;
                        }
                        Death();
                    }
                    processoffscreen = true;
                }
                else
                {
                    processoffscreen = false;
                }

                if (Main.screenbottomthreshold <= 0)
                {
                    diesfrombottom = false;
                }

                if (IsWeather(WeatherEffect.Sunny))
                {
                    fatpercent += 1f / 120f;
                }
                else
                {
                    fatpercent -= 1f / 120f;
                }
                fatpercent = MathHelper.Clamp(fatpercent, 0, 1f);

                

                // Gusts are checked every 20th frame with a 1 in 5 chance; each kicks the enemy
                // upward by 4 to 6 and adds a random sideways push.
                if (IsWeather(WeatherEffect.Wind) && frame % 20 == 0 && rand.Next(0, 5) == 0)
                {
                    knockback.Y = -4 - (float)rand.NextDouble() * 2;
                    knockback.X = RandUnit() * 6;
                }
                fluffcollisionsize += 0.01f;
                if (fluffcollisionsize > 1)
                {
                    fluffcollisionsize = 1;
                }


                MoveIncrement();

                UpdateBase();
                // Knockback becomes acceleration at a third of its size, capped to length 2. For
                // example, knockback (0, -6) gives (0, -2), which is exactly length 2 (squared 4,
                // not above 4), so speed gains (0, -0.4).
                Vector2 accel = knockback / 3;
                if (DistanceSq(Vector2.Zero, accel) > 4)
                {
                    accel.Normalize();
                    accel *= 2;
                }
                speed += accel / 5;

                angvel += MathHelper.Clamp((float)knockback.X / 50, -0.01f, 0.01f);
                // Knockback decays by 5% per update, so gusts fade out instead of stopping at
                // once.
                knockback *= 0.95f;

                // animframe wraps into [0, 8); stepping by 1/3 shows each of the 8 frames for 3
                // updates.
                animframe += traveldirection / 3;
                if (animframe < 0)
                {
                    animframe += 8;
                }
                if (animframe >= 8)
                {
                    animframe -= 8;
                }

                // The upper circle sits 45 to 60 units above the body, rotated by angle, and its
                // radius grows from 30 to 45 as fatpercent goes from 0 to 1.
                collisionoffset[1] = RotateVectorAroundPoint(new Vector2(0, -45 - fatpercent * 15), Vector2.Zero, angle);
                collisionradius[1] = (int)(30 + fatpercent * 15);

                // The aim point lies halfway between the body and the upper circle.
                targetoffset = collisionoffset[1] / 2;


                // Player contact uses smaller circles than the enemy's own: radius 15 at the body
                // and 15 to 30 at the upper circle.
                CollisionRadiusPlayer(position, 15, 5, this);
                CollisionRadiusPlayer(position + collisionoffset[1], (int)(15 + fatpercent * 15), 5, this);

                // Above half fattening, one extra spore is released per 60 updates, subject to the
                // cap in Gertar(bool).
                if (fatpercent > 0.5f)
                {
                    fattimer += 1f / 60f;
                    if (fattimer >= 1f)
                    {
                        fattimer = 0f;
                        //Rand spore scatter on too much fattening
                        Gertar(true);
                    }
                }


                // On every 12th frame while fattened, a glow particle scaled by 1.5 x fatpercent
                // is added.
                if (frame % 12 == 0 && fatpercent > 0)
                {
                    float sunsizemult = 1.5f * fatpercent;
                    Particle particle = new Particle(position, Vector2.Zero, -1, 1f * sunsizemult, 2 * sunsizemult, Color.White, new Color(1f, 1f, 0.5f, 0.0f), RandUnit() * 0.5f, 40, new Vector2(0.25f, 0), new Vector2(0.35f, 0.70f), frame * 3, 3);
                    particle.draw = true;
                    particle.colorbias = 0.4f;
                    particle.rect = new Rectangle(641, 513, 254, 62);
                    particle.origin = new Vector2(2, 30);
                    sunparticles.Add(particle);
                }
                // Walks the list backwards so that RemoveAt does not skip the next element;
                // particles that remain follow the upper circle.
                for (int i = sunparticles.Count() - 1; i >= 0; i--)
                {
                    if (sunparticles[i].delete)
                    {
                        sunparticles.RemoveAt(i);
                    }
                    else
                    {
                        sunparticles[i].position = collisionoffset[1] + position;
                    }
                }

                HandleSpores();

                // With no killing bottom edge and no vertical looping, the lowest 150 units push
                // the enemy upward, harder if it is already rising. It is also held no lower than
                // 100 below playheight, with downward speed capped at 5.
                if (screenbottomthreshold <= 0 && !loopvertically)
                {
                    if (position.Y > playheight - 150)
                    {
                        if (speed.Y < 0)
                        {
                            speed.Y -= 0.24f;
                        }
                        else
                        {
                            speed.Y -= 0.14f;
                        }
                    }
                    if (position.Y > playheight + 100)
                    {
                        position.Y = playheight + 100;
                        if (speed.Y > 5)
                        {
                            speed.Y = 5;
                        }
                    }
                }

                // A burning Fwaffen ignites others whose upper circles are within 30 units (900 is
                // 30 squared). Only targets with burntime below 10 are reset to 180, so two
                // burning neighbours do not keep refreshing each other.
                if (burntime > 0)
                {
                    foreach (Enemy enemy in enemies)
                    {
                        if (enemy is Fwaffen && this != enemy)
                        {
                            Fwaffen fwaf = (enemy as Fwaffen);
                            if (DistanceSq(fwaf.position + fwaf.collisionoffset[1], position + this.collisionoffset[1]) < 900 && !this.spawning && !fwaf.spawning && fwaf.burntime < 10)
                            {
                                fwaf.burntime = 180;
                                fwaf.burntype = this.burntype;
                            }
                        }
                    }
                }
            }

            private void HandleSpores()
            {
                // Maps lost health to a stage from 0 to 7; for example, 17 of 35 hit points gives
                // (1 - 0.486) x 8 = 4.11, which is stage 4.
                int sporestage = (int)((1-(float)this.hitpoints / (float)this.hitpointmax) * 8);
                sporestage = (int)MathHelper.Clamp((float)sporestage, 0, 7);
                // At most one spore is paid out per call, so a big hit is released over several
                // updates. While burning, the stage is still counted but no Gertar spawns.
                if (sporestage > this.sporesscattered)
                {
                    this.sporesscattered++;
                    if (this.burntime == 0)
                    {
                        this.Gertar(false);
                    }
                }
            }

            private void Gertar(bool fatgertar)
            {
                // Counts live Gertars linked back to this enemy; sun-triggered spawns stop once
                // there are more than 10.
                int gertarcount = 0;
                foreach (Enemy enemy in enemies)
                {
                    if (enemy is Gertar && (enemy as Gertar).fwaffen == this)
                    {
                        gertarcount++;
                    }
                }
                if (fatgertar && gertarcount > 10)
                {
                    return;
                }
                // Counts 1 to 7 place the spore at a fixed diagonal around the upper circle; any
                // other count, such as 0 for sun spawns, uses the circle's centre.
                Vector2 randadd = Vector2.Zero;
                if (sporesscattered == 1)
                {
                    randadd = new Vector2(-1, -1);
                }
                if (sporesscattered == 2)
                {
                    randadd = new Vector2(1, 1);
                }
                if (sporesscattered == 3)
                {
                    randadd = new Vector2(1, -1);
                }
                if (sporesscattered == 4)
                {
                    randadd = new Vector2(-1, 1);
                }
                if (sporesscattered == 5)
                {
                    randadd = new Vector2(-1, -1);
                }
                if (sporesscattered == 6)
                {
                    randadd = new Vector2(-1, -1);
                }
                if (sporesscattered == 7)
                {
                    randadd = new Vector2(1, -1);
                }
                // A diagonal offset becomes about 28 units after the x20 scale and is rotated with
                // the body.
                Vector2 spawnpos = position + collisionoffset[1] + RotateVectorAroundPoint(randadd, Vector2.Zero, angle) * 20;

                // Each burst particle accelerates so that its velocity reaches (0, -2) when its
                // duration ends, because vel + acceleration x duration = (0, -2).
                for (int i = 0; i < 20; i++)
                {
                    Vector2 randpos = AngleToVector(RandAngle()) * new Vector2(30, 30) * RandUnit();
                    Vector2 vel = randpos / 20;
                    int duration = rand.Next(20, 40);
                    Particle particle = new Particle(spawnpos, vel, 10, 2, 0, Color.White, Color.White, RandUnit() * 5, duration, 4);
                    particle.acceleration = (new Vector2(0, -2) - vel) / duration;
                }
                // A point inside terrain is stepped against the gravity direction, up to 10 times,
                // until it is clear.
                if (TerrainCheckCamera(spawnpos))
                {
                    for (int i = 0; i < 10; i++)
                    {
                        if (TerrainCheckCamera(spawnpos))
                        {
                            spawnpos -= AngleToVector(AngleTo(Vector2.Zero, gravity));
                        }
                    }
                }
                Gertar sporut = new Gertar(0, 2, spawnpos, true);
                sporut.position = spawnpos;
                // The launch speed is rotated by the gravity angle minus a quarter turn and then
                // multiplied by 4; any downward part is cut to a quarter.
                sporut.speed = new Vector2(RandUnit(), -2f + RandUnit() / 2);
                sporut.speed = RotateVectorAroundPoint(sporut.speed, Vector2.Zero, AngleTo(Vector2.Zero, gravity) - (float)Math.PI / 2);
                sporut.speed *= 4;
                if (sporut.speed.Y > 0)
                {
                    sporut.speed.Y /= 4;
                }
                // Spore kills do not count toward the round.
                sporut.nokillincrement = true;
                Sound.Play("shot2", 1f, 1f, true, position);
                Sound.Play("swosh", 1f, 0f, true, position);
                sporut.notplantedyet = true;
                sporut.spore = true;
                // Sun spores die to a single hit; damage spores keep a quarter of their default
                // health.
                if (fatgertar)
                {
                    sporut.hitpoints = 1;
                    sporut.hitpointmax = 1;
                }
                else
                {
                    sporut.hitpoints /= 4;
                    sporut.hitpointmax /= 4;
                }
                sporut.spawnframe = 19;
                sporut.popuptimer = rand.Next(180, 240);
                sporut.donotspawnitems = true;
                sporut.willdropweapon = false;
                sporut.invincibletime = 20;
                // This link is what the count at the start of this method looks for.
                sporut.fwaffen = this;
            }

            public override void HitPlatform(int index, float platformy, float angle)
            {
                // Records the y of each platform touched, by platform index.
                hitplatforms[index] = platformy;
            }
        }
    }
}
