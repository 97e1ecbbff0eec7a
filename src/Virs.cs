/*
 * Defines Virs, an enemy that can become ridable after it is beaten. The constructor picks a
 * version from GetUpgradeVersion, sets hitpoints, immunities and two collision circles, and adds
 * the instance to the enemies list only when it spawns inside the play height or the level loops
 * vertically. Spawning fades it in over 45 calls, and DeSpawning counts spawnframe down. Death
 * plays the explosion effects, removes its own ZerynexMissile shots and runs the base death. Then,
 * unless the Virs has already been ridden, it revives it as a disabled, ridable wreck with fresh
 * hitpoints.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
    public partial class Virs : Enemy
    {
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// While true, Death revives this Virs as a ridable wreck instead of leaving it dead.
        /// </summary>
        public bool hasnotbeenridden = true;

        public Virs(int type, int subtype, Vector2 spawnposition, bool layer)
        {
            // Versions 1 and 3 fold down to 0 and 2, so a result of 1 behaves like 0 and a result
            // of 3 like 2.
            version = GetUpgradeVersion(nextversion);
            if (version == 1) version = 0;
            if (version == 3) version = 2;

            enemytype = type;

            position = spawnposition;

            // Runs while position still holds the raw spawn position, before FindSpawnPoint
            // replaces it.
            CalculateLegHitboxes();

            position = FindSpawnPoint(spawnposition, true);

            // Next(0, 2) gives 0 or 1, so the facing is -1 or 1 with equal odds, and walking
            // starts the same way.
            this.direction = Main.rand.Next(0, 2) * 2 - 1;
            this.walkdirection = this.direction;

            // Any version above 0 gets 500 hitpoints, so version 2 gets 500 while version 0 gets
            // 300.
            if(this.version > 0)
            {
                this.hitpoints = 500;
            }
            else
            {
                this.hitpoints = 300;
            }

            
            this.chargeupsounds = new List<SoundEffectInstance>();
            
            this.aurasize = 5f;
            this.acidimmune = true;
            this.lavaimmune = true;
            this.drawoffscreen = true;
            this.diesfromtop = false;
            this.diesfrombottom = false;
            
            if (IsLevel(Main.mission, "WeaponsHangar"))
            {
                this.processoffscreen = true;
            }
            
            this.breakplatforms = true;

            if(this.version > 0)
            {
                this.burnresistant = true;
            }
            else
            {
                this.burnresistant = true;
            }

            
            this.freezeimmune = true;
            // The offset and radius lists pair by index: a circle of radius 90 at (0, -50) and a
            // circle of radius 70 at (0, 50).
            this.collisionoffset = new List<Vector2>();
            this.collisionradius = new List<int>();
            base.collisionoffset.Add(new Vector2(0f, -50f));
            base.collisionoffset.Add(new Vector2(0f, 50f));
            this.collisionradius.Add(90);
            this.collisionradius.Add(70);
            // Init runs before startpos is recorded, so startpos holds the position as it stands
            // after Init.
            Init();
            this.startpos = position;
            // A spawn at or outside the vertical bounds is not added to enemies unless the level
            // loops vertically; layer picks the front or the back of the list.
            if ((position.Y > 0f && position.Y < (float)playheight) || loopvertically)
            {
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }
        }

        /// <summary>
        /// Spans x from -40 to 40 and y from -50 to 40; each foot rectangle spans x from -10 to 10
        /// and y from -30 to 40.
        /// </summary>
        Rectangle terraincollisionmain = new Rectangle(-40, -50, 80, 90);

        Rectangle terraincollisionleftfoot = new Rectangle(-10, -30, 20, 70);

        Rectangle terraincollisionrightfoot = new Rectangle(-10, -30, 20, 70);

        public float enteringanimation = -1f;

        int collisionoffsetdirection = 1;

        bool aggressive = true;

        bool onground = false;

        public override void Spawning()
        {
            this.spawnframe = 20;
            // Each call adds 1/45, so spawnpercent reaches 1 after 45 calls; it is clamped there
            // and spawning ends.
            this.spawnpercent += 1f / 45f;

            if (this.spawnpercent >= 1f)
            {
                this.spawnpercent = 1f;
                this.spawning = false;
            }
        }

        public override void Death()
        {
            // On the Unstoppable level, destroying a Virs sets canexit on every Dengrahx in the
            // enemies list.
            if (IsLevel(Main.mission, "Unstoppable"))
            {
                foreach (Enemy enemy in Main.enemies)
                {
                    if (enemy is Dengrahx)
                    {
                        (enemy as Dengrahx).canexit = true;
                    }
                }
            }

            this.aggressive = true;

            base.stoptime = 0;
            base.burntime = 0;
            if (Main.editmode)
            {
                base.donotspawnitems = true;
            }
            this.jumptimer = 0f;
            this.supershottimer = 0f;
            this.shotanimationtimer = 0f;
            this.disabledanimation = 0f;
            this.amounthealed = 0;
            // Brick and the sounds, particles, freeze and explosion all run only when
            // nodeatheffect is false.
            if (!nodeatheffect)
            {
                Brick();
                if (!nodeatheffect)
                {
                    Sound.Play("explode2", 1f, 1f, true, position);
                    Sound.Play("explode2", 1f, 0f, true, position);
                    Sound.Play("explode2", 1f, -1f, true, position);
                    Sound.Play("enemyexplode", 1f, -1f, true, position);
                }
                for (int i = 0; i < 20; i++)
                {
                    ParticleSp particleSp = new ParticleSp(ParticleSpType.Fire);
                    Vector2 vector = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * 70f;
                    // Forcing Y to zero or below keeps each fire particle at or above the centre's
                    // Y, up to 70 units away.
                    vector.Y = -Math.Abs(vector.Y);
                    particleSp.position = this.position + vector;
                    particleSp.speed = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * new Vector2(3f, 3f);
                    particleSp.scale = Vector2.One * ((float)Main.rand.NextDouble() * 3f + 3f);
                    particleSp.angle = Main.RandAngle();
                    particleSp.deletetime = Main.rand.Next(10, 30);
                    // Scale runs from 3 to 6 and the divisor from 40 to 79, so each particle
                    // shrinks by 1/40 to 1/79 of its starting scale per step.
                    particleSp.scaleadd = particleSp.scale / (float)(-(float)Main.rand.Next(40, 80));
                }
                new Particle(this.position, Vector2.Zero, 1, 5f, 10f, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2f, 40, 7);
                new Particle(this.position, Vector2.Zero, 3, 0f, 30f, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2f, 20, 7).isHitEffect = true;
                new Particle(this.position, Vector2.Zero, 3, 0f, 30f, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2f, 20, 7).isHitEffect = true;
                Main.FreezeForFrames(10);
                Main.BigExplosion(this.position, 30, 1f, 0.7f, Color.Red);
                // Deletes only ZerynexMissile shots whose owner is this Virs; other shots remain.
                for (int j = 0; j < Enumerable.Count<EnemyShot>(Main.enemyshots); j++)
                {
                    if (Main.enemyshots[j] is ZerynexMissile && Main.enemyshots[j].owner != null && Main.enemyshots[j].owner == this)
                    {
                        ((ZerynexMissile)Main.enemyshots[j]).delete = true;
                    }
                }
            }
            base.Death();

            // Runs after base.Death, so these assignments override any dead, delete and spawning
            // values that the base death set. For example, version 2 comes back with 200 + 2 × 50
            // = 300 hitpoints. A hitdamage of 65530 or more skips the revival.
            if (this.hasnotbeenridden && !Main.inDatabase && this.hitdamage < 65530)
            {
                this.hitpoints = 200 + this.version * 50;
                this.hitpointmax = this.hitpoints;

                this.ridable = true;
                this.arrow = false;
                this.dead = false;
                this.spawning = false;
                this.delete = false;
                this.disabled = true;

                this.isMetalTarget = false;
                this.isTarget = false;

                // The revived wreck is marked so that it does not count as a further kill.
                this.nokillincrement = true;
            }
        }


        public float walktimer = 0;

        float jumptimer = 0;

        float supershottimer = 0;

        int shotnum = 0;

        public int walkdirection = 1;

        public float animation = 0f;

        float shotanimationtimer = 0;

        bool shookscreen = false;

        int shotid = 0;

        int stompid = 0;

        bool ridable = false;

        public bool disabled = false;

        int playerexittimer = 0;

        float disabledanimation = 0;

        float flametimer = 0;

        int delayanimation = 0;

        public bool forcedexit = false;

        Vector2 startpos;
        int aishotdelay = 0;
        int aisundelay = 0;
        public float spawnpercent = 0;

        int offgroundframes = 0;
        int aihittingwalltime = 0;
        int aistoptimer = 0;
        int amounthealed = 0;

        public override void DeSpawning()
        {
            this.spawnframe -= 2;
            // Starting from the 20 set in Spawning, this takes 10 calls to reach 0 and end
            // spawning.
            if (this.spawnframe == 0)
            {
                this.spawning = false;
            }
        }
        public bool clawsmash = false;


        public bool clawsmashed = false;

        private bool playershotpressed = false;

        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        private List<SoundEffectInstance> chargeupsounds;

        public Player following = null;

        public bool canexit = true;

        public bool canenter = true;

        public int timesinceteleport = 0;
    }
    }
}
