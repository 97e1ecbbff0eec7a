/*
 * Defines a Konthet enemy that, outside missions, attaches itself at construction to the nearest
 * living hostile enemy as the one it protects. The constructor sets the version, hitpoints and
 * drops from the enemy type, and it must run Init before the enemy is inserted into the shared
 * enemies list. Spawning and DeSpawning are per-frame animations driven by the shared spawnframe
 * counter, where 20 means fully present. Spawning counts spawnframe up and DeSpawning counts it
 * down, and both end by clearing spawning. Death stops the enemy's sound before the base death
 * handling runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Compression;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace kitty {
    public partial class Main {
        public partial class Konthet : Enemy {
            public Vector2 look;
            public Vector2 looktarget;
            public bool looking;
            public Vector2 spawnspeed = Vector2.Zero;
            public float exclamationpercent;
            public int exclamationside;
            public int drawangle;
            public int spintime;
            public int shottimer;
            private bool trackingplayer;
            private int coreoffset;
            private float coreangle;
            private bool hasnotleftland = true;
            private int outofrangetime;
            public float driftangle;
            public float driftangleadd;
            public SoundEffectInstance sound;
            public Enemy protecting;
            public bool protectinghit;
            private int protectinglasthp;
            public int lasertimer;
            public float laserangle;
            private float radioanimation;
            private Vector2 lastprotectpos;
            private bool faderadio;
            public GigaDengrahx dengrahx;
            public bool ejectfromblocks;
            private bool initialized;
            public int orbitdir;
            public float orbitdirfloat;
            public bool disabled;
            public Konthet(int type, int subtype, Vector2 spawnposition, bool layer) {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                // Only type 0 takes its version from the upgrade sequence; a negative result is
                // then clamped to 0.
                if(type == 0)
                    version = GetUpgradeVersion(nextversion);
                if(version < 0) version = 0;
                // Each version adds 10 hitpoints, so version 0 has 20 and version 1 has 30.
                hitpoints = 20 + version * 10;
                if(version == 1) huechange = true;
                noithirandh = true;
                weapondrop = 9;
                // rand.Next(0, 2) yields 0 or 1, so type 1 has an even chance of dropping weapon 0
                // instead of 9.
                if(enemytype == 1 && rand.Next(0, 2) == 0) weapondrop = 0;
                if(enemytype == 1) weapondroplist = new int[] { 9, 0 };
                else {
                    weapondroplist = new int[] { 9 };
                    // The sub-drop entry follows the version, so upgraded versions drop variant 1
                    // of weapon 9.
                    weapondropsublist = new int[] { version > 0 ? 1 : 0 };
                    if(version > 0) weapondropsub = 1;
                }
                dropchance = 40;
                aurasize *= 1.5f;
                look = Vector2.Zero;
                looktarget = Vector2.Zero;
                outofrangetime = 0;
                radioanimation = 0;
                faderadio = false;
                lastprotectpos = Vector2.Zero;
                driftangle = RandAngle();
                if(gamemode != GameMode.Mission) {
                    float closedis = -1;
                    float c = 0;
                    // Keeps the closest enemy that is alive, hostile, not a bullet and not this
                    // one. closedis is updated only when a candidate qualifies, so a nearer enemy
                    // that fails the checks does not block a farther one that passes.
                    for(int a = 0; a < enemies.Count(); a++) {
                        c = DistanceSq(position, enemies[a].position);
                        if(c < closedis || closedis < 0) {
                            if(!enemies[a].dead && !enemies[a].isBullet && !enemies[a].isFriendly && enemies[a].isEnemy
                                && enemies[a] != this) {
                                SetEnemyToProtect(enemies[a]);
                                closedis = c;
                            }
                        }
                    }
                }
                driftangleadd = 0;
                Init();
                if(enemytype == 1) processoffscreen = true;
                if(layer) enemies.Insert(0, this);
                else enemies.Add(this);
            }

            /// <summary>
            /// A null target clears the protected enemy and leaves the stored hitpoint baseline
            /// unchanged.
            /// </summary>
            public void SetEnemyToProtect(Enemy e) {
                // Protecting a BurstKrijyl replaces this enemy's hitpoints and maximum with 15.
                if(e is BurstKrijyl) {
                    hitpoints = 15;
                    hitpointmax = 15;
                }
                this.protecting = e;
                // Records the target's current hitpoints as a baseline.
                if(e != null) protectinglasthp = e.hitpoints;
            }

            public override void Init() {
                base.Init();
            }

            public override void Spawning() {
                SetSoundThings();
                // Type 1 skips the visual build-up and finishes after counting 20 frames.
                if(enemytype == 1) {
                    spawnframe++;
                    if(spawnframe >= 20) spawning = false;
                    return;
                }
                // Re-rolls the core jitter (offset 0 to 4 and a random angle) every other frame,
                // so it flickers while forming.
                if(spawnframe % 2 == 0) {
                    coreoffset = Main.rand.Next(0, 5);
                    coreangle = RandAngle();
                }
                spawnpercent += TICK;
                spawnframe++;
                // spawnpercent grows by 1/60 per frame, so spawning lasts 60 frames; spawnframe is
                // then forced to 20, the fully spawned value.
                if(spawnpercent >= 1) {
                    spawnframe = 20;
                    spawning = false;
                } else {
                    if(spawnspeed == Vector2.Zero) {
                        // (spawnpercent * 128) % 64 - 32 sweeps the particle from -32 to +32 twice
                        // a second. At spawnpercent 0.25 the offset is 0.
                        new Particle(position + new Vector2((spawnpercent * 128) % 64 -32, 0), Vector2.Zero, 5, 1.5f, 1.5f, Color.White,
                            Color.White, 0, 3, new Vector2(0.01f, 1), new Vector2(0, 1), 0);
                    }
                }
            }

            /// <summary>
            /// Zeroes movement and stops any playing sound before the base death handling runs.
            /// </summary>
            public override void Death() {
                speed = Vector2.Zero;
                if(sound != null) {
                    sound.Stop();
                }
                base.Death();
            }
            private float spawnpercent;
            private float despawnanim;
            // One frame of a second at 60 frames per second; spawn and despawn run on seconds.
            const float TICK = 1f / 60f;
            private int despawnangle;
            public override void DeSpawning() {
                // Rerolls until nonzero, so the despawn spin never has a rate of zero.
                while(despawnangle == 0) {
                    despawnangle = (int)Math.Round(RandUnit() * 3);
                }
                if(!isDayelo) {
                    drawangle += despawnangle;
                    despawnanim += TICK;
                    // For the first half second (30 frames) the enemy only spins; the fall and
                    // explosion logic starts after that. despawnanim is then held at 1.
                    if(despawnanim > 0.5f) {
                        if(despawnanim > 1) despawnanim = 1;
                        bool found = false;
                        // Samples 10 points on a 20-pixel ring around the centre; found is set if
                        // any of them hits terrain.
                        for(int c = 0; c < 10; c++) {
                            if(TerrainCheckCamera(position + AngleToVector(c / 10f * (float)Math.PI * 2) * 20))
                                found = true;
                        }
                        // Phase one: the enemy falls under gravity while still touching its
                        // starting terrain. It leaves this phase once it is clear of terrain, or
                        // once it is near the bottom of a play area that does not loop vertically.
                        if(hasnotleftland) {
                            if(!found || (position.Y > playheight - screenbottomthreshold - 20 && !loopvertically)) hasnotleftland = false;
                            else {
                                speed.Y += 0.2f;
                                position += speed;
                            }
                        } else {
                            // Phase two: the enemy falls until it touches terrain again. Once the
                            // countdown has begun (spawnframe below 20), the countdown keeps
                            // running even after terrain contact is lost.
                            if(found || spawnframe < 20) {
                                {
                                    // The explosion fires only on the first landing frame, while
                                    // spawnframe is still 20.
                                    if(spawnframe == 20) {
                                        ShakeScreen(10, 6f);
                                        Sound.Play("explode", 0.4f, RandUnit() * 0.5f + 0.5f, true, position);
                                        new ParticleIthirandh(position, 1, 4, 5);
                                        for(int a = 0; a < 8; a++) {
                                            // Each fire particle has a size of 3 to 5 and a speed
                                            // of 0 to 5. Its angle is -130 to -51 degrees, which
                                            // aims it upward in screen space because Y grows
                                            // downward.
                                            float size= (float)rand.NextDouble() * 2 + 3;
                                            ParticleSp k = new ParticleSp(ParticleSpType.Fire);
                                            k.position = position;
                                            // This local speed belongs to the particle and is
                                            // separate from the enemy's own speed field.
                                            float speed = (float)rand.NextDouble() * 5;
                                            float angle = MathHelper.ToRadians(rand.Next(-40, 40) - 90);
                                            k.speed.X = (float)(Math.Cos(angle) * speed);
                                            k.speed.Y = (float)(Math.Sin(angle) * speed);
                                            k.scale = new Vector2(size, size);
                                            k.angle = angle;
                                            k.deletetime = rand.Next(1, 50);
                                            // Each step shrinks the particle by between 1/10 and
                                            // 1/29 of its size.
                                            k.scaleadd = new Vector2(-size / rand.Next(10, 30));
                                        }
                                    }
                                    // Counting down by 2 from 20 ends the despawn after 10 frames.
                                    spawnframe -= 2;
                                    if(spawnframe <= 0) spawning = false;
                                }
                            } else {
                                speed.Y += 0.2f;
                                position += speed;
                            }
                        }
                        // Despawning also ends if the enemy falls 64 pixels past the play area, or
                        // past the camera's bottom edge when vertical looping is on.
                        if((position.Y > playheight + 64 && !loopvertically) || (position.Y > cameray + screenheight / camerazoom + 64f && loopvertically)) {
                            spawning = false;
                        }
                    }
                } else {
                    // The isDayelo path skips the fall and only counts spawnframe down by one per
                    // frame until it goes below zero.
                    spawnframe--;
                    if(spawnframe < 0) {
                        spawning = false;
                    }
                }
            }
        }
    }
}
