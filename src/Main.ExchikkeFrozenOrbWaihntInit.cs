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
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using System.Windows.Forms;


#if __WINDOWS__ || __MACOS__
#endif

namespace kitty
{
    public partial class Main : Game
    {
        public class ExchikkeFrozenOrb : EnemyShot
        {
            public ExchikkeFrozenOrb(Vector2 spawnpos, Vector2 endpos, int numshots, Enemy Owner)
            {
                this.position = spawnpos;
                this.owner = Owner;
                this.endpos = endpos - spawnpos;
                this.numshots = numshots;
                baseshot = this;
                reflectable = false;
                piercing = true;
                piercebarriers = true;
                Main.InvertExplosion(0.5f, 20);
                Init();
            }

            public override void Update()
            {
                if (currentshot == -1)
                {
                    processed = false;
                    if (frame == 0)
                    {
                        Sound.Play("shot4", 1f, 0f, true, position + endpos);
                        Sound.Play("konthetlaser", 1f, 0f, true, position + endpos);

                        float dist = Main.Distance(Vector2.Zero, endpos);
                        Vector2 dir = AngleToVector(AngleTo(Vector2.Zero, endpos));
                        float walldist = 0f;
                        float walldist2 = -1f;
                        while (walldist < dist && walldist2 == -1)
                        {
                            Vector2 p1 = position + dir * walldist - new Vector2(camera, 0);
                            walldist += 5f;
                            Vector2 p2 = position + dir * walldist - new Vector2(camera, 0);
                            for (int i = 0; i < specialobjects.Count<SpecialTile>(); i++)
                            {
                                if (specialobjects[i].type == 1 && Main.BarrierCheck(p2, p1, new Vector2((float)specialobjects[i].pos1.X, (float)specialobjects[i].pos1.Y), new Vector2((float)specialobjects[i].pos2.X, (float)specialobjects[i].pos2.Y), false))
                                {
                                    walldist2 = walldist;
                                    break;
                                }
                            }
                        }

                        if (walldist2 >= 0f && walldist2 >= 30f)
                        {
                            endpos = dir * (walldist2 - 20f);
                        }

                        int shotindex = 0;
                        for (int j = 0; j < finalframe - traveltime; j += shotfreq)
                        {
                            Main.ExchikkeFrozenOrb childorb = new Main.ExchikkeFrozenOrb(position, position + endpos, numshots, owner);
                            childorb.currentshot = shotindex;
                            childorb.baseshot = this;
                            shotindex++;
                            numtotalshots++;
                        }
                    }
                    frame++;
                    if (frame > finalframe)
                    {
                        float dir2 = RandAngle();
                        int numothers = 0;
                        Vector2 pos = position + endpos;
                        foreach (EnemyShot enemyShot in enemyshots)
                        {
                            if (enemyShot is Main.ExchikkeFrozenOrb && (enemyShot as Main.ExchikkeFrozenOrb).baseshot == this && enemyShot != this && !enemyShot.isPlayerControlled)
                            {
                                numothers++;
                                pos = enemyShot.position;
                            }
                        }

                        //has been frozen for long enough - shoot!
                        if (numothers > 0)
                        {
                            position = pos;
                            {
                                bool[] series = new bool[numshots];
                                for (int i = 0; i < numshots * numothers / numtotalshots; i++)
                                {
                                    int slot;
                                    do
                                    {
                                        slot = rand.Next(0, numshots);
                                    }
                                    while (slot == -1 ||  series[slot]);
                                    series[slot] = true;
                                }
                                for (int k = 0; k < numshots; k++)
                                {
                                    if (series[k])
                                    {
                                        Main.ExchikkeIcicle exchikkeIcicle = new Main.ExchikkeIcicle(position, Main.AngleToVector(dir2) * 2f, 1f / (float)(30 + k % 2 * 10), owner);
                                        exchikkeIcicle.shotid = shotid;
                                        exchikkeIcicle.frame = rand.Next(0, 20);
                                        exchikkeIcicle.sounddisabletime = rand.Next(50, 90);
                                    }
                                    dir2 += 6.28318548f / (float)numshots;
                                }
                            }
                            for (int l = 0; l < 50 * numothers / numtotalshots; l++)
                            {
                                new Particle(position, Main.AngleToVector(Main.RandAngle()) * 20f * Main.RandUnit(), 2, 3f, 0f, Color.White, new Color(0f, (float)rand.NextDouble(), 1f), Main.RandUnit() * 5f, rand.Next(20, 40));
                            }
                            Main.InvertExplosion(0.5f, 20);
                            Sound.Play("shot4", 1f, 0f, true, position);
                            Sound.Play("konthetlaser", 1f, 0f, true, position);
                            ShakeScreen(10, 5f);
                            Sound.Play("shot2", 1f, 1f, true, position);
                            Sound.Play("shing", 1f, 1f, true, position);

                            for (int n = 0; n < 2; n++)
                            {
                                Main.ParticleSp splash = new Main.ParticleSp(Main.ParticleSpType.Water);
                                splash.position = position;
                                splash.scale = Vector2.One * 2f * (float)numothers / (float)numtotalshots;
                                splash.angle = Main.RandAngle();
                                splash.scaleadd = Vector2.One / 2f * (float)numothers / (float)numtotalshots;
                                splash.deletetime = 10;
                                splash.deletespeed *= 2f;
                                if (n == 0)
                                {
                                    splash.graphics.Y += 80;
                                }
                            }
                        }
                        delete = true;
                    }
                    return;
                }

                if (frame > traveltime + shotfreq * currentshot)
                {
                    reflectable = false;
                    piercing = true;
                    if (!baseshot.processed)
                    {
                        baseshot.processed = true;

                        Main.ParticleSp burst = new ParticleSp(Main.ParticleSpType.Water);
                        burst.position = position;
                        burst.angle = RandAngle();
                        burst.scale = new Vector2(5f, 5f) * (float)frame / (float)finalframe;
                        burst.deletetime = 10;
                        burst.scaleadd = new Vector2(burst.scale.X / (float)(-burst.deletetime), burst.scale.Y / (float)burst.deletetime);
                        if (frame % 2 == 0)
                        {
                            burst.graphics.Y += 80;
                        }
                        Main.CollisionRadiusPlayer(position, (int)(burst.scale.X * 15f), 10f, owner);
                    }
                }

                //lovely ice particles, hopefully
                float dirrotate = 0f;
                float startdir = 0f;
                int lastparticlepos = 0;
                Random iceRand = new Random(0);
                int timesshot = 0;
                for (int i = 0; i < finalframe - traveltime; i += shotfreq)
                {
                    int frametemp = frame - i;
                    float npos = (float)frametemp / (float)traveltime;
                    float opos = (float)(frametemp - 1) / (float)traveltime;
                    if (lastparticlepos % 2 == 0)
                    {
                        dirrotate = (float)iceRand.NextDouble() * 2f - 1f;
                        startdir = (float)iceRand.NextDouble() * 3.1415927f * 2f;
                    }
                    else
                    {
                        startdir += 3.1415927f;
                    }
                    timesshot++;
                    if (timesshot == currentshot + 1)
                    {
                        Vector2 swaydir = AngleToVector(startdir + (1f - npos) * dirrotate * 5f);
                        Vector2 oldswaydir = AngleToVector(startdir + (1f - opos) * dirrotate * 5f);
                        if (frametemp == 0)
                        {
                            Sound.Play("shot2", 1f, 0.3f, true, position);
                            Sound.Play("shot4", 1f, 1f, true, position);
                            new Particle(position, Vector2.Zero, 3, 1f, 4f, Color.White, new Color(0f, 0f, 1f, 0f), 3f, 10);
                            new Particle(position, Vector2.Zero, 3, 1f, 3f, Color.White, new Color(0f, 1f, 1f, 0f), 3f, 10);
                        }
                        if (npos > 0f && npos < 1f)
                        {
                            reflectable = true;
                            piercing = false;
                            Vector2 newpoint = position + endpos * MathHelper.Lerp(npos, 1f, npos * (float)frame / (float)finalframe);
                            float sway = (float)Math.Sin((double)(npos * 3.1415927f));
                            newpoint += swaydir * sway * 60f;
                            Vector2 oldpoint = position + endpos * MathHelper.Lerp(opos, 1f, opos * (float)frame / (float)finalframe);
                            float oldsway = (float)Math.Sin((double)(opos * 3.1415927f));
                            oldpoint += oldswaydir * oldsway * 60f;
                            if (frametemp % 2 == 0)
                            {
                                Main.ParticleSp icestreak = new Main.ParticleSp(Main.ParticleSpType.Water);
                                icestreak.position = position;
                                icestreak.angle = Main.AngleTo(oldpoint, newpoint);
                                icestreak.scale = new Vector2(Main.Distance(oldpoint, newpoint) / 8f, 0.5f);
                                icestreak.deletetime = 1;
                                icestreak.deletespeed *= 2f;
                                icestreak.graphics.Y += 80;
                            }
                            else
                            {
                                Main.ParticleSp icepuff = new Main.ParticleSp(Main.ParticleSpType.Water);
                                icepuff.position = position;
                                icepuff.angle = Main.RandAngle();
                                icepuff.scale = new Vector2(2f);
                                icepuff.deletetime = 3;
                                icepuff.deletespeed *= 8f;
                            }
                            position += newpoint - oldpoint;
                            Main.CollisionRadiusPlayer(position, 10, 10f, owner);
                        }
                    }
                }

                frame++;
                if (frame > finalframe)
                {
                    delete = true;
                }
                base.Update();
            }

            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f, true, reflectpoint);
                new Main.ParticleGuard(reflectpoint + AngleToVector(RandAngle()) * RandUnit() * 5f, 1f, Main.ParticleGuard.PType.Guard);
                delete = true;
            }

            private Vector2 endpos;

            private int frame;

            private int numshots;

            private ExchikkeFrozenOrb baseshot;

            private bool processed;

            private int numtotalshots;

            private int currentshot = -1;

            private int finalframe = 120;

            private int traveltime = 50;

            private int shotfreq = 7;
        }
        public partial class Waihnt : Enemy
        {
            public Waihnt(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                this.position = this.FindSpawnPoint(spawnposition, true);
                if (!this.couldnotspawn)
                {
                    this.weapondrop = 8 - type;
                    this.dropchance = 35;
                    this.enemytype = type;
                    this.aurasize *= 1.5f;
                    this.version = this.GetUpgradeVersion(Enemy.nextversion);
                    if (this.enemytype == 2)
                    {
                        this.enemytype = 0;
                        if (this.version < 1)
                        {
                            this.version = 1;
                        }
                    }
                    this.framesuntilshot = -60;
                    float spawnangle = MathHelper.ToRadians((float)Main.rand.Next(0, 360));
                    int spawnradius = 0;
                    while (Main.TerrainCheckCamera(this.position) && ((this.position.Y > 0f && this.position.Y < Main.playheight) || Main.loopvertically) && !this.HixantSucking())
                    {
                        spawnangle = MathHelper.ToRadians((float)Main.rand.Next(0, 360));
                        this.position.X = spawnposition.X + (float)Math.Cos((double)spawnangle) * (float)spawnradius;
                        this.position.Y = spawnposition.Y + (float)Math.Sin((double)spawnangle) * (float)spawnradius;
                        spawnradius += 2;
                    }
                    this.huechange = true;
                    if (this.enemytype == 1)
                    {
                        if (this.version == 1)
                        {
                            this.meanieattack++;
                        }
                        this.graphics.X = 0;
                        this.graphics.Y = 375;
                        this.weapondroplist = new int[]
                        {
                            7,
                            8
                        };
                        if (this.version >= 2)
                        {
                            this.dropchance = 50;
                            this.weapondroplist = new int[]
                            {
                            7,
                            8,
                            2
                            };
                            this.weapondrop = this.weapondroplist[Main.rand.Next(0, this.weapondroplist.Length)];
                        }
                        Main.Waihnt waihnt = this;
                        int[] replacements = new int[2];
                        replacements[1] = 1;
                        waihnt.replacedshots = replacements;
                        this.weapondropsublist = new int[]
                        {
                        1,
                        0,
                        0
                        };
                        if (this.weapondrop == 7)
                        {
                            this.weapondropsub = 1;
                        }
                    }
                    else if (this.enemytype == 0)
                    {
                        if (this.version == 0)
                        {
                            this.weapondroplist = new int[]
                            {
                            8
                            };
                        }
                        else
                        {
                            this.animtime[0] = 19;
                            if (this.version == 1)
                            {
                                this.weapondroplist = new int[]
                                {
                                6,
                                8
                                };
                            }
                            else
                            {
                                this.weapondroplist = new int[]
                                {
                                6,
                                8,
                                105
                                };
                            }
                            this.weapondrop = 6;
                            if (Main.rand.Next(0, 2) == 0)
                            {
                                if (this.version == 1)
                                {
                                    this.weapondrop = 8;
                                }
                                else
                                {
                                    this.weapondrop = 105;
                                }
                            }
                            if (this.version >= 2)
                            {
                                this.particlepos = new List<Vector2>();
                                this.particlespeed = new List<Vector2>();
                                for (int i = 0; i < 3; i++)
                                {
                                    this.particlepos.Add(new Vector2(RandUnit(), RandUnit()) * 3.1415927f);
                                    this.particlespeed.Add(new Vector2(RandUnit(), RandUnit()) * 3.1415927f);
                                }
                            }
                        }
                        if (this.version == 3)
                        {
                            Main.Waihnt waihnt = this;
                            int[] replacements = new int[3];
                            replacements[1] = 1;
                            replacements[2] = 2;
                            waihnt.replacedshots = replacements;
                        }
                    }
                    if (this.enemytype == 0)
                    {
                        this.hitpoints = 18 + this.version * 8;
                    }
                    if (this.enemytype == 1)
                    {
                        this.hitpoints = 24 + this.version * 8;
                    }
                    if (this.version == 3)
                    {
                        this.hitpoints = 30;
                    }
                    this.Init();
                    this.platformCollisionPoint = new Vector2[]
                    {
                    new Vector2(0f, 20f)
                    };
                    this.interactWithPerbegs = true;
                    this.perbegHitbox = new Rectangle(-20, -20, 40, 40);
                    if ((this.position.Y > 0f && this.position.Y < Main.playheight) || Main.loopvertically)
                    {
                        if (layer)
                        {
                            Main.enemies.Insert(0, this);
                            return;
                        }
                        Main.enemies.Add(this);
                    }
                }
            }

            public override void Init()
            {
                base.Init();
                for (int i = 0; i < 8; i++)
                {
                    this.collisionchecks[i].X = (float)Math.Cos((double)i * 6.2831853071795862 / 8.0) * 22f;
                    this.collisionchecks[i].Y = (float)Math.Sin((double)i * 6.2831853071795862 / 8.0) * 22f;
                }
                this.traveldirection = MathHelper.ToRadians((float)Main.rand.Next(0, 360));
                this.graphicangle = 1.5707964f;
                float startspeed = (float)Main.rand.NextDouble() * 0.5f;
                if (this.enemytype == 0 && this.version >= 2)
                {
                    this.speed = Main.AngleToVector(RandAngle()) * 1.5f;
                }
                else
                {
                    this.speed = new Vector2((float)Math.Cos((double)this.traveldirection), (float)Math.Sin((double)this.traveldirection)) * startspeed;
                }
                if (!Main.editmode)
                {
                    AdjustSpin();
                }
                else
                {
                    this.spin = 0f;
                }
                if (isSwirly())
                {
                    this.spin = 0.3f;
                }
                this.SetGraphics();
            }

            public override List<Vector2> GetPositionList()
            {
                return this.collisionchecks.ToList<Vector2>();
            }

            public override void Spawning()
            {
                this.spawnframe++;
                if (this.spawnframe >= 20)
                {
                    this.spawning = false;
                }
            }

            public override void DeSpawning()
            {
                this.spawnframe -= 2;
                if (this.spawnframe <= 0)
                {
                    this.spawning = false;
                }
            }

            private float traveldirection;

            private float collisionmult;

            private int bouncyframemax = 12;

            private float spin;

            private int animationnum;

            private int animframe;

            private int animtimer;

            private bool collided;

            private int numcollisions;

            private int framesuntilcollision;

            private float graphicangle = -1.5707964f;

            private SpriteEffects flip;

            private Rectangle graphics = new Rectangle(0, 0, 75, 75);

            private int bouncyframe = -1;

            private int[] animstart = new int[]
            {
            0,
            20,
            26,
            26,
            60,
            76,
            76
            };

            private int[] animtime = new int[]
            {
            20,
            7,
            1,
            33,
            16,
            1,
            12
            };

            private int[] nextanim = new int[]
            {
            0,
            2,
            2,
            0,
            5,
            5,
            0
            };

            private int[] animspeed = new int[]
            {
            2,
            1,
            2,
            3,
            3,
            2,
            3
            };

            private int[] animdir = new int[]
            {
            1,
            1,
            1,
            1,
            1,
            1,
            -1
            };

            private Vector2[] collisionchecks = new Vector2[8];

            private int shottimer = 1;

            private int framesuntilshot = -1;

            private List<Vector2> particlepos;

            private List<Vector2> particlespeed;

            public float speedmult = 1f;

            private Vector2 speed2 = Vector2.Zero;

            public bool grayscaled;

            public int bouncenum;

            public bool isBunnyStack;

            public Main.Waihnt stackedOn;

            public int meanieattack;
        }
    }
}
