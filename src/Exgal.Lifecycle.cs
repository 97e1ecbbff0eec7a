/*
 * Builds, stages and removes the Exgal boss. The constructor loads its textures and effect, sets
 * its flags and 5000 hit points, and starts boss music only in the last mission. It also switches
 * the shared background to the demon style and registers the boss in enemies. Death logs a first
 * kill entry, marks the boss dead and deleted with spawning set again, and calls DeSpawning, which
 * dissolves a textured mesh of triangle pieces from the bottom up, one step per call. When its
 * power passes 1, DeSpawning logs the final kill entry, clears spawning and marks the pieces for
 * deletion; with inDatabase set the dissolve runs twice as fast and adds blasts and sounds.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
#endregion
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Exgal : Enemy
        {
            /// <summary>
            /// Boss texture, also handed out as the spell-card texture by GetSpellTexture.
            /// </summary>
            public Texture2D tex;
            public Texture2D tex2;
            public Effect fx;
            List<Ulsev> ulsevs;
            /// <summary>
            /// Puts the shared background into the Demon style with black circuits, a magenta
            /// colour pair and the stained-glass and transition textures. It empties the foreground
            /// effect, particle, shape and line lists and resets the three shape-data slots, so no
            /// earlier decoration survives. It does nothing in edit mode.
            /// </summary>
            public static void SetBackground(ContentManager content)
            {
                if (editmode)
                {
                    return;
                }
                bg.backgroundType = BackgroundType.Demon;
                // InitBackground runs before the colour and texture assignments, so the values set
                // below win over whatever it sets.
                InitBackground(content, true);
                bg.circuitcolor = Color.Black;
                bg.circuitcolor2 = Color.Black;
                bg.bgcolor1 = new Color(255, 0, 255);
                bg.bgcolor2 = new Color(255, 0, 255);
                bg.backgroundtex1 = stainedglass;
                bg.backgroundtex2 = transition;
                bg.fgeffect = new List<int>();
                bg.fgparticles.Clear();
                bg.fgshapes.Clear();
                bg.fglines.Clear();
                bg.bg10data = new ShapeData();
                bg.bg11data = new ShapeData[0];
                bg.bg12data = new ShapeData[0];
            }
            public Exgal(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                tex = Content.Load<Texture2D>("bosses\\exgal");
                tex2 = Content.Load<Texture2D>("bosses\\exgal-drips");
                fx = Content.Load<Effect>("ulsev-exgal");
                // The boss keeps updating off screen and cannot die by leaving the top or bottom
                // of the play area.
                processoffscreen = true;
                diesfrombottom = false;
                diesfromtop = false;
                noarrows = true;
                hitpoints = 5000;
                ulsevs = new List<Ulsev>();
                // Music starts only in the last mission of Mission mode, outside the database view
                // and while the sound test has not locked sound. musicpitch is reset to 0 before
                // the two MusicPlay calls, which differ only in their second argument.
                if (!inDatabase && gamemode == GameMode.Mission && mission == lastmission && !SoundTest.soundlocked)
                {
                    Sound.musicpitch = 0;
                    Sound.MusicPlay(3, 1, 1, true, 1);
                    Sound.MusicPlay(3, 2, 1, true, 1);
                }
                SetBackground(Content);
                immunetostomp = true;
                if (!inDatabase)
                {
                    endlesstimer.stop = true;
                }
                Init();
                // With layer set the boss goes to the front of enemies, otherwise to the end;
                // DrawOnBottom runs after either insertion.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
                DrawOnBottom();
            }

            public override void Init()
            {
                base.Init();
                CreateHealthBar("exgal");
            }

            #region SpellCard
            public Texture2D GetSpellTexture()
            {
                return tex;
            }

            public static Texture2D GetSpellTextureStatic()
            {
                return Content.Load<Texture2D>("bosses\\exgal");
            }
            #endregion

            /// <summary>
            /// Skips any spawn-in: the first call clears the flag and runs a normal Update in the
            /// same frame.
            /// </summary>
            public override void Spawning()
            {
                spawning = false;
                Update();
            }

            /// <summary>
            /// With inDatabase set, two lavos sounds play that differ only in their last argument.
            /// This first AddEnemyKill passes 0, 0; DeSpawning passes 1 and version when the
            /// dissolve ends. spawning is set back to true next to dead and delete, and DeSpawning
            /// is called once here so the mesh is built on frame 0.
            /// </summary>
            public override void Death()
            {
                if (inDatabase)
                {
                    Sound.Play("lavos", 1, -1);
                    Sound.Play("lavos", 1, 0);
                }
                endlesstimer.stop = true;
                EnemyInfo.AddEnemyKill(type, enemytype, 0, 0);
                dead = true;
                spawning = true;
                delete = true;
                DeSpawning();
                if (gamemode == GameMode.Mission && !inDatabase && !SoundTest.soundlocked)
                {
                    Sound.MusicFade(400);
                }
            }
            /// <summary>
            /// Triangle pieces of the dissolving body, built on the first DeSpawning call and
            /// reshaped on every call after.
            /// </summary>
            public List<DeathParticle> deathparticles;

            /// <summary>
            /// Dissolve frames so far. Nothing here resets it, so the mesh is built only while it
            /// is still zero.
            /// </summary>
            int despawnframe;
            /// <summary>
            /// power grows by 1/250 per frame with inDatabase set, otherwise by 1/500. The first
            /// frame where it exceeds 1 (frame 251 or 501) ends the effect. levelendtimer is held
            /// at 0 on every frame of the dissolve.
            /// </summary>
            public override void DeSpawning()
            {
                levelendtimer = 0;
                float power = 0;
                if (despawnframe == 0)
                {
                    deathparticles = new List<DeathParticle>();
                    // k takes 0 and 384, giving two rows. Each row splits a 600 by 384 rectangle
                    // into four triangles through the x = 300 midline, and each triangle is
                    // subdivided to depth 5.
                    for (int k = 0; k < 768; k += 384)
                    {
                        SubdivideTriangle(new Vector2(0, k), new Vector2(300, k), new Vector2(0, 384 + k), 5);
                        SubdivideTriangle(new Vector2(300, k), new Vector2(600, k), new Vector2(600, 384 + k), 5);
                        SubdivideTriangle(new Vector2(300, 384 + k), new Vector2(300, k), new Vector2(0, 384 + k), 5);
                        SubdivideTriangle(new Vector2(300, k), new Vector2(300, 384 + k), new Vector2(600, 384 + k), 5);
                    }
                    if (inDatabase)
                    {
                        ScreenFlash(0.5f, 30);
                        Sound.Play("demonblast", 1, 0);
                        Sound.Play("demondeath", 1, 0);
                        Sound.Play("demondeath", 1, -1);

                    }
                }
                if (inDatabase)
                {
                    power = despawnframe / 250f;

                    // The blast climbs as power grows: its y is playheight times 0.75 at power 0
                    // and 0.25 at power 1, plus a small sine wobble.
                    BigExplosion(new Vector2(position.X + (float)Math.Sin(despawnframe) * 20, playheight * (0.75f - power / 2) + (float)Math.Cos(despawnframe * 1.1f) * 10), 2, 0.1f, 0.1f + 0.5f, Color.Red);
                }
                else
                {
                    power = despawnframe / 500f;
                }
                // A scream plays every 110 frames, starting on frame 0, whatever inDatabase is.
                if (despawnframe % 110 == 0)
                {
                    Sound.Play("scream", 1, RandUnit() * 0.8f);
                }
                if (despawnframe % 25 == 24 && inDatabase)
                {
                    Sound.Play("scream", 0.9f - power * 0.5f, RandUnit() * 0.4f - 0.3f);
                }
                if (despawnframe % 40 == 0 && inDatabase)
                {
                    Sound.Play("flame", 1, RandUnit() * 0.5f - 0.5f);
                }
                // One offset shared by all pieces this frame: a fixed shift, a small horizontal
                // wobble, and cameray so the mesh follows the camera vertically.
                Vector2 windOffset = new Vector2(100 + (float)Math.Sin((despawnframe) * 2) * 2, -80 + cameray);
                // Seeded with 0 on every call, so piece k draws the same random number each frame
                // and its twist direction stays steady instead of flickering.
                Random r = new Random(0);
                for (int k = 0; k < deathparticles.Count(); k++)
                {
                    DeathParticle d = deathparticles[k];
                    // ratio becomes the piece's scale; pieces further below the boss position
                    // start smaller, so the body dissolves from the bottom up. Lerp with amount 2
                    // extrapolates to 2*ratio - 0.5. Example: a piece 384 below gives 1 - 0.5 +
                    // 0.3 = 0.8, then 1.1. With inDatabase set, frame 25 has power 0.1, so 1.1 -
                    // 0.3 = 0.8, and the sine ease gives about 0.95.
                    float ratio = (1f - (d.position.Y - position.Y) / (768) + 0.3f);
                    ratio = MathHelper.Lerp(0.5f, ratio, 2f);
                    if (inDatabase)
                    {
                        ratio -= power * 3;
                    }
                    else
                    {
                        ratio -= power * 3.5f;
                    }
                    ratio = MathHelper.Clamp(ratio, 0, 1);
                    if (ratio != 0 && ratio != 1)
                    {
                        ratio = (float)Math.Sin(ratio * Math.PI / 2);
                    }
                    // Twist in radians: a random spin of up to 3 that grows as the piece shrinks,
                    // plus a shared drift of power/3.
                    float wind = (1 - ratio) * ((float)r.NextDouble() * 2 - 1) * 3;
                    wind += power / 3;
                    // Each corner is rotated by wind and scaled by ratio about the piece centre,
                    // then shifted by windOffset. The texture coordinate keeps the unscaled corner
                    // plus the fixed (1450, 512) offset, so a shrinking piece still shows the same
                    // image patch.
                    d.p.SetVertex(0, new Vector3(d.position + RotateVectorAroundPoint(d.point1, Vector2.Zero, wind) * ratio + windOffset, 0), Color.White, d.point1 + d.position + new Vector2(1450, 512));
                    d.p.SetVertex(1, new Vector3(d.position + RotateVectorAroundPoint(d.point2, Vector2.Zero, wind) * ratio + windOffset, 0), Color.White, d.point2 + d.position + new Vector2(1450, 512));
                    d.p.SetVertex(2, new Vector3(d.position + RotateVectorAroundPoint(d.point3, Vector2.Zero, wind) * ratio + windOffset, 0), Color.White, d.point3 + d.position + new Vector2(1450, 512));
                    deathparticles[k] = d;
                }
                despawnframe++;
                // End of the dissolve: count the kill, log the final kill entry, clear spawning
                // and mark every piece's polygon for deletion.
                if (power > 1)
                {
                    killsthisround++;
                    EnemyInfo.AddEnemyKill(type, enemytype, 1, version);
                    spawning = false;
                    foreach (DeathParticle p in deathparticles)
                    {
                        p.p.delete = true;
                    }
                }
            }
        }
    }
}
