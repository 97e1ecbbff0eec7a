/*
 * Builds and tears down the Inkoyo boss, a core enemy plus satellite spheres that share the core's
 * texture and point back to it through master. The core constructor draws a weapon per slot until
 * SetUpEndlessBossShot accepts every slot, then picks body and lightning colours and registers
 * itself in Main.enemies. The satellite constructor keeps only the master link, the texture and
 * its slot index num. Init, InitBoss, Spawning, Death and DeSpawning are overrides that branch on
 * isMaster, so cores and satellites get different health bars, spawn timing, drops and despawn
 * effects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Inkoyo : Enemy
        {
            Texture2D tex;

            Inkoyo master;
            Inkoyo[] satellites;

            bool isMaster;

            int num;

            int[] weapons;

            float[] distances;
            float[] distancetargets;

            float rotation;
            Vector2 facing;
            Vector2 facingtarget;

            int numalivesatellites;

            int attackingsatellite;

            int attacktimer;
            int shielddowntime;

            Color bodycolor;
            Color lightningcolor;

            bool initialized;

            List<LParticle> lparticles = new List<LParticle>();

            List<Particle> centerparticles = new List<Particle>();

            List<Particle> trackingparticles = new List<Particle>();

            public Inkoyo(int type, int subtype, Vector2 spawnposition, bool layer) : base()
            {
                tex = Main.Enemy.Content.Load<Texture2D>("bosses/inkoyo");

                position = spawnposition;

                // One weapon slot per satellite: type 0 gives 3 slots, type 2 gives 5.
                weapons = new int[type+3];
                enemytype = type;

                bool allshotsset = false;

                // The whole draw repeats until every slot is accepted; a rejected slot throws away
                // all picks, not just that one.
                while (!allshotsset)
                {
                    int[] possibleweaps = new int[]{0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 107, brickwidth};

                    for (int i = 0; i < weapons.Length; i ++)
                    {
                        bool isduplicate = true;
                        // Redraws slot i until it differs from every earlier slot; when Randomized
                        // is set the duplicate check never trips, so one draw per slot is taken.
                        while (isduplicate)
                        {
                            weapons[i] = possibleweaps[rand.Next(0, possibleweaps.Length)];
                            isduplicate = false;

                            for (int j = 0; j < i; j ++)
                            {
                                if (weapons[j] == weapons[i] && !Randomized)
                                {
                                    isduplicate = true;
                                }
                            }
                        }
                    }

                    // Every slot starts alive, so the count equals the weapon count.
                    numalivesatellites = weapons.Length;

                    isMaster = true;


                    hitpoints = 800;

                    allshotsset = true;
                    // Uses &= and not &&, so SetUpEndlessBossShot is still called for each slot
                    // after one has failed.
                    for (int i = 0; i < weapons.Length; i ++)
                    {
                        allshotsset &= SetUpEndlessBossShot(new List<int>{weapons[i]}, i, false, true);
                    }
                }

                // Fixed loadout used when inDatabase is set, overwriting the first three random
                // picks and their shot setups by name.
                if (inDatabase)
                {
                    weapons[0] = 0;
                    weapons[1] = 1;
                    weapons[2] = 10;

                    SetUpEndlessBossShot(new List<string>{"Homing Beam"}, 0, true);
                    SetUpEndlessBossShot(new List<string>{"Super Buster"}, 1, true);
                    SetUpEndlessBossShot(new List<string>{"Ballistic Gear"}, 2, true);
                }

                aurasize *= 4;

                Color[] bodycolors = new Color[]{Color.Red, Color.Red, Color.Yellow, new Color(0, 255, 0), new Color(0, 255, 255), Color.Blue, new Color(255, 0, 255), Color.White};
                Color[] lightningcolors = new Color[]{Color.Red, Color.Yellow, new Color(0, 255, 0), new Color(0, 255, 0), new Color(0, 255, 255), Color.Blue, new Color(255, 0, 255)};

                bodycolor = Color.White;
                lightningcolor = Color.White;

                // Both colours start as White, so the loop always runs at least once, and it
                // repeats until the two differ.
                while (bodycolor == lightningcolor)
                {
                    bodycolor = bodycolors[rand.Next(0, bodycolors.Length)];
                    lightningcolor = lightningcolors[rand.Next(0, lightningcolors.Length)];
                }

                if (inDatabase)
                {
                    bodycolor = Color.Red;
                    lightningcolor = new Color(0, 255, 0);
                }

                // Builds the body colour with its blue and green channels swapped: Yellow
                // (255,255,0) becomes (255,0,255), while Red and cyan (0,255,255) stay the same.
                bodycolor = new Color(bodycolor.R, bodycolor.B, bodycolor.G);

                Init();

                
                // With layer set the enemy goes to the front of Main.enemies instead of the end.
                if (layer)
                {
                    Main.enemies.Insert(0, this);
                }
                else
                {
                    Main.enemies.Add(this);
                }
            }
            /// <summary>
            /// Satellite constructor: the texture comes from the caller, and num is this sphere's
            /// slot index.
            /// </summary>
            public Inkoyo(Inkoyo master, Vector2 spawnposition, Texture2D tex, int num, bool layer) : base()
            {
                this.tex = tex;
                position = spawnposition;

                isMaster = false;
                this.master = master;
                this.num = num;

                // Satellites get a fixed 90 hit points against the core's 800, and half the core's
                // aura multiplier.
                hitpoints = 90;

                aurasize *= 2;

                nokillincrement = true;

                Init();

                if (layer)
                {
                    Main.enemies.Insert(0, this);
                }
                else
                {
                    Main.enemies.Add(this);
                }
            }

            public override void Init()
            {
                processoffscreen = true;
                diesfrombottom = false;
                diesfromtop = false;

                base.Init();
            }

            public override void InitBoss()
            {
                // Bars are created only when HixantExists() is false; base.InitBoss runs in both
                // cases.
                if (!HixantExists())
                {
                    if (isMaster)
                    {
                        // The core's health is halved here and the maximum is set to match: 800
                        // becomes 400 for both.
                        this.hitpoints = (int)(hitpoints*0.5f);
                        this.hitpointmax = hitpoints;
                        CreateHealthBar("Inkoyo Core");
                    }
                    else
                    {
                        CreateHealthBar(GetWeaponNameShort((int)weapons[num]) + " Sphere", false, 1);
                    }
                }

                base.InitBoss();
            }

            public override void Spawning()
            {
                this.spawnframe ++;

                // Satellites skip the spawn count by jumping straight to 20, so they finish
                // spawning on their first call; the core needs 20 calls.
                if (!isMaster)
                {
                    spawnframe = 20;
                }

                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                base.Death();

                // Runs for satellites only, once deathdelay is 1, after base.Death has run.
                if (!isMaster && deathdelay == 1)
                {
                    Items.HealthPickup pickup = new Items.HealthPickup(position, 10);
                    // Adds 20*60 = 1200 to the pickup's timer.
                    pickup.timer += 20*60;

                    // Every satellite not yet dead overwrites the second health bar slot, so the
                    // last live one in array order ends up shown.
                    for (int i = 0; i < master.satellites.Length; i ++)
                    {
                        if (!master.satellites[i].dead)
                        {
                            Main.Enemy.healthbardisplay[1] = master.satellites[i];
                        }
                    }
                }
            }

            public override void DeSpawning()
            {
                if (!isMaster)
                {
                    smallerdeatheffect = true;

                    // Satellite burst: seven blue particles with growing size (i from 1 to 7),
                    // then four rounds of three red particles and one blue, giving 12 red and 4
                    // blue.
                    for (int i = 1; i < 8; i ++)
                    {
                        Particle temppart = new Particle(position, Vector2.Zero, -1, 0, i*2, Color.White, new Color(0, 0, 255, 0), RandUnit()*5, (120 - i*5)/4, new Vector2(1 + RandUnit()*0.01f, 1), new Vector2(1, 1 + RandUnit()*0.01f), RandAngle());
                        temppart.rect = new Rectangle(961, 449, 62, 62);
                        temppart.smoothcolor = true;
                        temppart.draw = true;
                    }

                    for (int i = 1; i < 5; i ++)
                    {
                        for (int j = 0; j < 3; j ++)
                        {
                            Particle temppart = new Particle(position, Vector2.Zero, -1, 0, i*3, Color.White, new Color(255, 0, 0, 0), RandUnit()*10, rand.Next(20, 30), new Vector2(1 + RandUnit()*0.01f, 1), new Vector2(1, 1 + RandUnit()*0.01f), RandAngle());
                            temppart.rect = new Rectangle(961, 385, 62, 62);
                        }

                        Particle temppart1 = new Particle(position, Vector2.Zero, -1, 0, i*1.5f, Color.White, new Color(0, 0, 255, 0), RandUnit()*5, (50 - i*5)/4, new Vector2(1 + RandUnit()*0.01f, 1), new Vector2(1, 1 + RandUnit()*0.01f), RandAngle());
                        temppart1.rect = new Rectangle(961, 449, 62, 62);
                        temppart1.draw = true;
                    }

                    spawning = false;
                }
                else
                {
                    // The core hands its despawn to the shared boss routine instead of the
                    // satellite burst.
                    BossDespawning();
                }
            }
        }
    }
}
