/*
 * Builds and destroys the Ulsev satellite. Its three constructors differ in where texture and
 * effect come from, which owner they link (none, an Exgal or an Aekros) and starting hitpoints
 * (450, 550, 700). Each one resets the static numdied, finds a spawn point, calls Init and adds
 * itself to enemies. Spawning ends after 20 frames, and Exgal reads that flag to pause its
 * attacks. Death sends out particle bursts whose size depends on inDatabase and on whether the
 * owner is Aekros, then hands over to base.Death.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {

        public partial class Ulsev : Enemy
        {
            Texture2D tex;
            Effect fx;
            int attacktimer;
            /// <summary>
            /// Shared by every Ulsev; each constructor sets it back to 0.
            /// </summary>
            static int numdied;
            float spellcircleangle;
            float spellcircleflashpercent;
            public Exgal exgal;
            public Aekros aekros;
            bool isAekros;

            int spell;

            List<Particle> lightparticles;
            List<Particle> darkparticles;

            bool particlecollided;
            Vector2 playerlockposition;
            Vector2 playerspeed;

            int despawnanimtime;

            //normal constructor for regular enemies
            public Ulsev(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                numdied = 0;
                this.spell = type;
                enemytype = 0;
                position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                diesfrombottom = false;
                diesfromtop = false;
                hitpoints = 450;
                arrow = false;
                // This standalone form loads its own assets; the other two reuse the owner's
                // texture and effect.
                tex = Content.Load<Texture2D>("bosses\\exgal");
                fx = Content.Load<Effect>("ulsev-exgal");
                exgal = null;
                Init();
                DrawOnBottom();

                if (layer)
                {
                    // With layer set the Ulsev goes to the front of enemies, otherwise to the end.
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }


            public Ulsev(int type, int subtype, Vector2 spawnposition, bool layer, Texture2D Tex, Effect Fx, Exgal Exgal)
            {
                numdied = 0;
                this.spell = type;
                enemytype = 0;
                position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                hitpoints = 550;
                arrow = false;
                tex = Tex;
                fx = Fx;
                exgal = Exgal;
                Init();
                DrawOnBottom();

                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }

            /// <summary>
            /// The Aekros form skips DrawOnBottom, and isAekros later switches Death to the yellow
            /// explosion.
            /// </summary>
            public Ulsev(int type, int subtype, Vector2 spawnposition, bool layer, Texture2D Tex, Effect Fx, Aekros Aekros)
            {
                numdied = 0;
                this.spell = type;
                enemytype = 0;
                position = FindSpawnPoint(spawnposition, true);
                processoffscreen = true;
                hitpoints = 700;
                arrow = false;
                tex = Tex;
                fx = Fx;
                aekros = Aekros;
                isAekros = true;
                Init();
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
                // type is set before base.Init and the die-offscreen flags after it, so they end
                // up false whatever base.Init sets.
                type = 38;

                base.Init();
                diesfrombottom = false;
                diesfromtop = false;
                CreateHealthBar("Ulsev", false);
            }
            public override void Spawning()
            {
                //arrive
                spawnframe++;
                // After 20 spawning updates the flag clears; until then Exgal treats a dead,
                // spawning Ulsev as a reason to hold behavior at -1.
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                // Effects play when deathdelay is positive or in the database view; the sounds and
                // freeze are skipped in the database view unless spell is 0.
                if (deathdelay > 0 || inDatabase)
                {
                    if (!inDatabase || spell == 0)
                    {
                        Sound.Play("bossexplode", 1, 1, true, position);
                        Sound.Play("explode2", 1, position: position);
                        FreezeForFrames(10);
                    }
                    // Streak count is 120·mult·extramult: 42 for a regular Ulsev and 84 for
                    // Aekros. In the database view mult is 0.21, so a regular one gives
                    // 120·0.21·0.5 = 12.6, which the loop runs 13 times.
                    float mult = 0.7f;
                    int speedmod = 2;
                    float extramult = 1;
                    if (inDatabase)
                    {
                        mult *= 0.3f;
                        speedmod = 2;
                    }

                    if (!isAekros)
                    {
                        //aekros explosion is massive
                        extramult /= 2;
                    }

                    for (int i = 0; i < 120 * mult * extramult; i++)
                    {
                        float ang = RandAngle();
                        Particle dp = new Particle(position, AngleToVector(ang) * RandUnit() * 10, 2, 20, 20, Color.White, Color.Yellow, 0, (int)((rand.Next(brickheight, 240) * mult) / speedmod), new Vector2(1, 0.3f), new Vector2(1, 0), ang, 0);
                        dp.Update();
                    }
                    Particle dp2 = new Particle(position, Vector2.Zero, 4, 5, 10, Color.White, new Color(1, 1, 0, 0), 0, 180 / speedmod); dp2.Update();

                    if (isAekros)
                    {
                        //yellow explosion for aekros
                        BigExplosion(position, brickheight, 0.2f, 0.2f, new Color(1f, 1f, 0f));
                    }

                    if (!isAekros)
                    {
                        //red explosion for regular ulsev
                        for (int i = 0; i < 120 * mult * extramult; i++)
                        {
                            float ang = RandAngle();
                            Particle dp = new Particle(position, AngleToVector(ang) * RandUnit() * 10, 4, 1f, 0, new Color(1, 0.5f, 0.5f), new Color(1, 0, (float)rand.NextDouble()), 0, (int)((rand.Next(brickheight, 240) * mult) / speedmod), Vector2.One, new Vector2(1f, 0f), ang, 0);
                            dp.Update();
                        }
                        for (int i = 0; i < 200 * mult * extramult; i++)
                        {
                            int spd = (int)((rand.Next(200, 360) * mult) / speedmod);
                            Particle dp = new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 5, 3, 2f, 0, new Color(1, 0, (float)rand.NextDouble()), Color.Black, 0, spd, new Vector2(1), new Vector2(1), 0);
                            // Acceleration is divided by the particle's lifetime, so the total
                            // drift over its life stays about the same whatever spd is.
                            dp.acceleration = AngleToVector(RandAngle()) * RandUnit() * 1f / spd;
                            dp.Update();
                        }
                        BigExplosion(position, brickheight, 0.2f, 0.2f, new Color(1f, 0f, 1f));
                    }


                    // A distortion hit effect at the death spot, drawn for both the Aekros and the
                    // regular form.
                    Particle p = new Particle(position, Vector2.Zero, 1, 10, 10, GetDistortionColor(-MathHelper.PiOver2, 1), Color.TransparentBlack, 1, 30, 7);
                    p.isHitEffect = true;
                    p.draw = true;
                    p.Update();
                }
                base.Death();
            }
        }
    }
}
