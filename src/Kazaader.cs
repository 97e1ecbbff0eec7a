/*
 * Sets up a drilling enemy that is immune to acid, lava and spikes, tests its body against
 * terrain, and plays a two-stage death. The constructor picks drops and a drill direction, derives
 * drillangle and bodyangle, and registers the enemy only when it is vertically in play or the
 * level loops. Death breaks the body and drills into particles held in deathparticles. DeSpawning
 * then counts spawnframe down, drops the pieces, explodes them on terrain and ends despawning once
 * none remain.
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
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Kazaader : Enemy
        {
            /// <summary>
            /// Init runs before replacedshots, drill direction and immunities are set.
            /// </summary>
            public Kazaader(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                hitpoints = 40;
                dropchance = 30;
                // Either weapon 5 or weapon 6 is chosen at random as this enemy's drop.
                if (rand.Next(0, 2) == 0)
                {
                    weapondrop = 5;
                }
                else
                    weapondrop = 6;
                weapondroplist = new int[] { 5, 6, 106 };
                Init();
                replacedshots = new int[] { };
                if (gamemode != GameMode.Mission)
                {
                    drilldirection.X = 0;
                    drilldirection.Y = 1;
                    // Outside Mission mode, the drill starts pointing down and flips up when the
                    // nearest player is higher on screen (smaller Y).
                    if (GetNearestPlayer(position).Y < position.Y)
                        drilldirection.Y = -1;
                    if (Randomized)
                    {
                        // The step count is 3 to 9, or 12 to 18 when seed % 16 < 8, in 10-degree
                        // steps. For example, seed 20 gives 6 + 3 = 9, plus 9 = 18, which is 180
                        // degrees and turns a downward drill upward.
                        int rdir = Randomseed % 7 + 3;
                        if (Randomseed % 16 < 8)
                            rdir += 9;
                        drilldirection = Main.RotateVectorAroundPoint(drilldirection, Vector2.Zero, MathHelper.ToRadians(rdir * 10));
                    }
                }
                aurasize *= 2;
                acidimmune = true;
                lavaimmune = true;
                spikeimmune = true;
                if (inDatabase)
                    drilldirection = new Vector2(1, 0);
                // The body is a quarter turn from the drill direction, wrapped to the range [-pi,
                // pi]. Death pieces take this angle.
                drillangle = AngleTo(Vector2.Zero, drilldirection);
                bodyangle = drillangle + (float)(Math.PI / 2);
                bodyangle = MathHelper.WrapAngle(bodyangle);
                // && binds before ||, so loopvertically alone is enough to register the enemy.
                // Otherwise an enemy spawned outside 0 to playheight never joins enemies.
                if (position.Y > 0 && position.Y < playheight || loopvertically)
                {
                    DrawOnBottom();
                    if (layer)
                        enemies.Insert(0, this);
                    else
                        enemies.Add(this);
                }
            }
            Vector2 drilldirection = new Vector2(0, 1);
            DrillAI ai = DrillAI.Drill;
            float drillangle;
            int aitimer;
            float topdrillpercent;
            float bottomdrillpercent;
            float topdrilltarget = 1;
            float bottomdrilltarget = 1;
            float drillanim;
            float bodyangle;
            bool nodamage;
            /// <summary>
            /// True only when all 8 points on a ring of radius 16 around the body are terrain.
            /// </summary>
            public bool IsBodyInGround()
            {
                return InGround(16, Vector2.Zero);
            }
            /// <summary>
            /// Samples 8 points at radius 12 and returns true when at most 4 of them are in
            /// terrain.
            /// </summary>
            public bool IsBodyHalfOutOfGround()
            {
                int ingroundpointnum = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (TerrainCheckCamera(position + AngleToVector(i * (float)Math.PI * 2 / 8) * 12))
                        ingroundpointnum++;
                }
                return ingroundpointnum <= 4;
            }
            /// <summary>
            /// Requires the body ring plus two more rings 24 and 48 pixels behind it, opposite the
            /// drill direction.
            /// </summary>
            public bool IsCompletelyInGround()
            {
                return InGround(16, Vector2.Zero) && InGround(16, drilldirection * -24) && InGround(16, drilldirection * -48);
            }
            /// <summary>
            /// Returns false at the first ring point that is not terrain.
            /// </summary>
            public bool InGround(float radius, Vector2 offset)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (!TerrainCheckCamera(position + offset + AngleToVector(i * (float)Math.PI * 2 / 8) * radius))
                    {
                        return false;
                    }
                }
                return true;
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// Once spawnframe reaches 20, Update runs in the same tick that spawning ends.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawnframe = 20;
                    spawning = false;
                    Update();
                }
            }
            List<Particle> deathparticles = new List<Particle>(); List<Vector2> lockedgroundpixels = new List<Vector2>();
            public override void Death()
            {
                ClearLockedGround();
                base.Death();
                // The empty-list check builds the pieces only once, however often Death runs.
                // spawnframe becomes a countdown: 25, or 50 after a slice. Four body pieces
                // (graphics 3 to 6) are created, plus three pieces per drill that is more than 0.2
                // out.
                if (dead && deathparticles.Count() == 0)
                {
                    spawnframe = 25;
                    if (CheckCollisionInfo("slice") > 0)
                        spawnframe = 50;
                    for (int i = 0; i < 4; i++)
                        DeathParticle(Vector2.Zero, 3 + i);
                    if (topdrillpercent > 0.2f)
                        for (int i = 0; i < 3; i++)
                        {
                            DeathParticle(new Vector2(0, -38), i);
                        }
                    if (bottomdrillpercent > 0.2f)
                        for (int i = 0; i < 3; i++)
                        {
                            DeathParticle(new Vector2(0, 38), i);
                        }
                    drawoffscreen = true;
                }
            }
            private void DeathParticle(Vector2 offset, int graphicid)
            {
                // The offset is rotated by bodyangle. Pieces below the centre are turned 180
                // degrees.
                Particle newparticle = new Particle(position + RotateVectorAroundPoint(offset, Vector2.Zero, bodyangle), Vector2.Zero, -1, 1, 1, Color.White, Color.White, 0, rand.Next(290, 300), Vector2.One, Vector2.One, bodyangle, 0);
                newparticle.rect = new Rectangle(0, 0, 0, 0);
                newparticle.graphic = graphicid;
                if (offset.Y > 1)
                    newparticle.angle += (float)Math.PI;
                // A slice pushes the pieces apart. For example, offset (0,-38) gives speed
                // (-0.5,-0.8) before rotation. Acceleration is set to -speed / spawnframe, the
                // rate that cancels the speed over spawnframe steps.
                if (CheckCollisionInfo("slice") > 0)
                {
                    if (Math.Abs(offset.Y) < 1)
                    {
                        if (graphicid == 3 || graphicid == 4)
                            newparticle.speed.Y = -1;
                        else
                            newparticle.speed.Y = 1;
                    }
                    else
                        newparticle.speed.Y = Math.Sign(offset.Y);
                    newparticle.speed.X = newparticle.speed.Y / 2;
                    newparticle.speed.Y *= 0.8f;
                    newparticle.speed = RotateVectorAroundPoint(newparticle.speed, Vector2.Zero, bodyangle);
                    newparticle.acceleration = -newparticle.speed / spawnframe;
                }
                deathparticles.Add(newparticle);
            }
            public override void DeSpawning()
            {
                ClearLockedGround();
                spawnframe--;
                // Iterating backwards keeps indices valid across RemoveAt. At spawnframe 0 every
                // piece gets a small random speed, gravity 0.13 and spin.
                for (int i = deathparticles.Count() - 1; i >= 0; i--)
                {
                    if (spawnframe == 0)
                    {
                        deathparticles[i].speed = AngleToVector(RandAngle()) * 0.3f;
                        deathparticles[i].acceleration.Y = 0.13f;
                        deathparticles[i].rotationspeed = RandUnit() * 0.02f;
                    }
                    // Terrain deletes a piece only after the countdown passes 0. Fire and sound
                    // need spawnframe below -1, so a piece removed at -1 vanishes silently.
                    if (TerrainCheckCamera(deathparticles[i].position) && spawnframe < 0)
                        deathparticles[i].delete = true;
                    if (deathparticles[i].delete)
                    {
                        if (spawnframe < -1)
                        {
                            for (int j = 0; j < 4; j++)
                            {
                                ParticleSp sp = new ParticleSp(ParticleSpType.Fire);
                                sp.position = deathparticles[i].position + AngleToVector(RandAngle()) * 8;
                                sp.speed = AngleToVector(RandAngle()) * RandUnit();
                                sp.scale = Vector2.One * (1 + (float)rand.NextDouble()) / 2;
                                sp.angle = RandAngle();
                                sp.deletetime = j * 5 + 10;
                                // Each fire particle's scaleadd is -scale / deletetime, the rate
                                // that brings its scale to zero over deletetime steps.
                                sp.scaleadd = -sp.scale / sp.deletetime;
                            }
                            Sound.Play("explode", 0.5f, 0.7f + RandUnit() * 0.1f, true, deathparticles[i].position);
                        }
                        deathparticles.RemoveAt(i);
                    }
                }
                // spawning stays true until every piece is gone.
                if (deathparticles.Count() == 0)
                    spawning = false;
            }
        }
    }
}
