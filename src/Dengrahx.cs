/*
 * Two game objects live here: a falling napalm shot that sticks to terrain and burns, and the
 * setup, collision shape and death handling of the large Dengrahx walker enemy. FluffNapalm.Update
 * carries the shot's whole life: gravity, sticking to ground, the fire particles that are its only
 * visuals, damage checks and expiry. Dengrahx's constructor sets immunities, collision circles and
 * platform points, builds its chain tentacle and engine sound, then registers it in the enemy
 * list. GetCollRect1 and GetCollRect2 give its two hull rectangles, which bend with turning and
 * tilt; GetPositionList samples them as a grid. Death can bring the enemy back as a disabled,
 * ridable machine instead of removing it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public partial class FluffNapalm : EnemyShot
        {
            public override void Update()
            {
                // A small smoke particle is spawned every frame, whether the shot is flying or
                // stuck.
                new Particle(position, Main.AngleToVector(Main.RandAngle()) * 1, 2, 2, 0, Color.White, Color.Black, Main.RandUnit() * 3, 10);

                // Gravity of 0.1 per frame is added first, so a stuck shot still gets it before
                // its speed is zeroed below.
                speed.Y += 0.1f;

                // airb is 0 while airborne and 1 while stuck; it scales flame push, flame size and
                // the hit-zone offset below.
                float airb = 0;
                float angle = -(float)Math.PI / 2; //default upwards

                // Touching terrain or burning vines both count as landing.
                if (Main.TerrainCheckCamera(position) || Main.BurnVines(position, 10))
                {
                    inairtime = 0;
                    // A nonzero passthroughlandtime lets the shot fall through terrain for that
                    // many frames before it can stick.
                    if (passthroughlandtime == 0)
                    {
                        speed.X = 0;
                        speed.Y = 0;
                        airb = 1;
                        // The flame points away from the wall (the wall angle turned by pi), not
                        // straight up.
                        angle = Main.GetWallAngle(position, 5) + (float)Math.PI; //overrides the 'default upwards'
                        // time is the burn time given to the constructor; each stuck frame
                        // spends one, and the shot is deleted once it drops below zero.
                        time--;
                    }
                    else
                    {
                        passthroughlandtime--;
                    }
                }
                else
                {
                    // Leaving terrain cancels any remaining pass-through frames, so the next
                    // contact sticks at once.
                    passthroughlandtime = 0;
                    inairtime++;
                    // A shot airborne for more than 180 frames in a row is removed; the counter
                    // resets whenever it touches terrain.
                    if (inairtime > 180)
                    {
                        delete = true;
                    }
                }

                ParticleSp s = new ParticleSp(ParticleSpType.Fire);
                s.position = position;
                // In the air only the random jitter applies (airb 0). When stuck, a push of 3
                // along the flame angle is added.
                s.speed = Main.AngleToVector(angle) * 3 * airb + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                // The particle angle is either the flame angle or that angle flipped by pi, chosen
                // at random.
                s.angle = angle + Main.rand.Next(0, 2) * (float)Math.PI;
                s.deletetime = 10;
                s.deletespeed = 0.1f;
                s.scale = new Vector2(1 + (float)Main.rand.NextDouble(), 1 + (float)Main.rand.NextDouble());
                // Airborne flames are drawn at 0.67 of their size and stuck ones at full size; for
                // example, a base scale of 1.5 gives about 1.0 in the air and 1.5 when stuck.
                s.scale *= 0.67f + airb / 3f;
                // Only stuck flames shrink each frame, and only in height, by a tenth of their
                // scale, so they look like tall, fading tongues.
                s.scaleadd = new Vector2(0, -(airb / 10f)) * s.scale;
                // Player-controlled shots change graphics.Y by 272; only enemy shots can take the
                // owner's custom fire color.
                if (isPlayerControlled)
                {
                    s.graphics.Y += 272;
                }
                else if (owner.UseCustomFireColor())
                {
                    s.SetFireColor(owner.FireColor());
                }

                if (!isPlayerControlled)
                {
                    // The hit circle of radius 20 sits 10 units along the flame direction when
                    // stuck and on the shot itself in the air. Enemy napalm tests the player;
                    // player-controlled napalm tests enemies with knockback airb * 2 along the
                    // flame.
                    Main.CollisionRadiusPlayer(position + Main.AngleToVector(angle) * 10 * airb, 20, 10, owner);
                }
                else
                {
                    Main.CollisionRadiusEnemy(position + Main.AngleToVector(angle) * 10 * airb, 20, reflectdamage, shotid, shottypes, false, airb * 2, Main.AngleToVector(angle));
                }

                base.Update();

                // Expiry is checked after base.Update, so the last frame still runs its particles
                // and damage.
                if (time < 0)
                {
                    delete = true;
                }
            }
            /// <summary>
            /// Drawing is empty on purpose: the shot is seen only through the particles it spawns
            /// in Update.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
        }
        public partial class Dengrahx : Enemy
        {
            Texture2D texture = whitepixel;
            public bool canexit = true;
            int nextdirection = 1;
            float leganimation = 0;
            float turnanimationtime = 0;
            bool turning = false;
            public float fuel = 1;
            bool onground = false;
            /// <summary>
            /// offgroundtime starts at 10 rather than 0.
            /// </summary>
            int offgroundtime = 10;
            int directionpressed = 0;
            float angle = 0;
            bool settexture = false;
            Vector2 headpos;
            Tentacle chain;
            bool chainattack = false;
            bool chainretracting = false;
            float chainattacktime = 0;
            float chainanimationtime = 0;
            int headframe = 0;
            int shotdelay = 0;
            float headaim = 0;
            float flamethrowerangle = 0;
            int destructiontime = 0;
            int turndelay = 0;
            int flameshotid = 0;
            int ramshotid = 0;
            int flamethrowertime = -60;
            bool hasnotbeenridden = true;
            SoundEffectInstance sound;
            bool ridable = false;
            public bool disabled = false;
            bool ontop = false;
            bool standingonfront = false;
            bool weakpoint = false;
            int mouthcollided = 0;
            float flametimer = 0;
            int aiboostertime = 0;
            int aimissiledelay = 180;
            float aichompdelay = 0;
            float aiflamethrowerdelay = 1;
            bool aichargingflame = false;
            float flamethrowerlength = 0;
            public float enteringanimation = -1;
            public int timesinceteleport = 0;
            public Player following;
            public bool inactive = false;
            int playerexittimer = 0;
            public bool forcedexit = false;
            /// <summary>
            /// Sets up the enemy and adds it to the enemies list only when its Y lies inside
            /// 0..playheight or the level loops vertically; otherwise it is built but never
            /// registered.
            /// </summary>
            public Dengrahx(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                if (!editmode)
                {
                    // In edit mode the spawn position is kept as given; otherwise FindSpawnPoint
                    // adjusts it.
                    position = FindSpawnPoint(spawnposition, true);
                }
                // Two shot ids are reserved up front, one stored for the flames and one for
                // ramming.
                flameshotid = Main.NewShotID();
                ramshotid = Main.NewShotID();
                direction = 1;
                immunetostomp = true;
                version = GetUpgradeVersion(nextversion);
                // An upgrade version of 1 is treated the same as version 0.
                if (version == 1)
                {
                    version = 0;
                }
                // Three hit circles: a large one of radius 120 lowered 20 units, plus radius 40
                // and 30 at the center.
                collisionradius = new List<int> { 120, 40, 30 };
                collisionoffset = new List<Vector2> { new Vector2(0, 20), Vector2.Zero, Vector2.Zero };
                processoffscreen = true;
                ignorerandomcolor = true;
                acidimmune = true;
                lavaimmune = true;
                lavapillarimmune = true;
                breakspikes = true;
                healthchance = 0;
                ammochance = 0;
                // Upgraded versions ignore burning entirely; the base version only resists it.
                if (version > 0)
                {
                    burnimmune = true;
                }
                else
                {
                    burnresistant = true;
                }
                freezeimmune = true;
                breakplatforms = true;
                platformCollisionPoint = new Vector2[7];
                // Seven platform contact points span x = -90 to 90 in steps of 30 at y = 110; for
                // example i = 0 gives -90 and i = 6 gives 90.
                for (int i = 0; i < 7; i++)
                {
                    platformCollisionPoint[i] = new Vector2((i - 3) * 30, 110);
                }

                Init();
                if ((position.Y > 0 && position.Y < playheight) || Main.loopvertically)
                {
                    if (!editmode)
                    {
                        // The looping engine sound and the chain are created only outside edit
                        // mode, so in the editor both stay null.
                        sound = Sound.Play("tank", 0f, 0f, true, position, true);
                        Rectangle startRect = new Rectangle(522, 728, brickheight, 49);
                        Rectangle endRect = startRect;
                        endRect.Y += startRect.Height;
                        chain = new Tentacle(DefaultHeadPos(), Main.whitepixel, startRect, endRect, startRect, 7, 0.1f, 0.005f, 0.02f, true, false, false);
                        // The chain is taken out of the shared particle lists, so this enemy alone
                        // holds and drives it.
                        particles.Remove(chain);
                        particle3d.Remove(chain.particle);
                    }
                    // With layer set, the enemy goes to the front of the list instead of the back.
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
            /// Restarts the looping engine sound, which Death and DeSpawning may have stopped.
            /// </summary>
            public override void Reload()
            {
                sound = Sound.Play("tank", 0f, 0f, true, position, true);
            }
            public override void Init()
            {
                // Health grows by 30 per version level; for example, version 2 gives 360.
                hitpoints = 300 + version * 30;
                aurasize = 5;
                base.Init();
            }
            /// <summary>
            /// Returns points every 5 units over both hull rectangles, each grown by 5 on every
            /// side. The points are offsets from the enemy, not world positions. For the unturned,
            /// untilted case the 250x110 hull becomes 260x120, giving 53 x 25 points. The 140x180
            /// body becomes 150x190, giving 31 x 39 points. That makes 2534 points in all.
            /// </summary>
            public override List<Vector2> GetPositionList()
            {
                List<Vector2> temp = new List<Vector2>();
                for (int k = 0; k < 2; k++)
                {
                    Rectangle r;
                    if (k == 1)
                    {
                        r = GetCollRect1();
                    }
                    else
                    {
                        r = GetCollRect2();
                    }
                    r.Inflate(5, 5);
                    for (int i = r.Left; i <= r.Right; i += 5)
                    {
                        for (int j = r.Top; j <= r.Bottom; j += 5)
                        {
                            temp.Add(new Vector2(i, j));
                        }
                    }
                }
                return temp;
            }
            /// <summary>
            /// The spawn-in lasts 20 frames.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            public bool playertouchedfront = false;
            public override void Death()
            {
                stoptime = 0;
                burntime = 0;
                mouthcollided = 0;
                ignoreHoming = true;
                base.Death();
                // A first death that has never been ridden turns into a disarm. This needs the
                // enemy not to be shadow metal, not to be in the database view, and the hit's
                // damage below the shown limit. The enemy stays in play, disabled and ridable,
                // with fresh, low health.
                if (hasnotbeenridden && !shadowmetal && !inDatabase && hitdamage < 65530)
                {
                    // AI timers are cleared so the disabled machine does not go on charging or
                    // firing.
                    aiboostertime = 0;
                    aichargingflame = false;
                    aichompdelay = 0;
                    aiflamethrowerdelay = 0;
                    aimissiledelay = 0;
                    hitpoints = 80 + version * 30; //can hit it very hard with basic weapons
                    // Also sets the maximum, so the health counter shows the new pool as full.
                    hitpointmax = hitpoints; //to fix the counter
                    ridable = true;
                    dead = false;
                    spawning = false;
                    delete = false; //hack the death code
                    disabled = true;
                    isMetalTarget = false;
                    isTarget = false; //has to be disarmed instead of killed
                    alwaysflashred = true;
                    arrow = false;
                    // Both shot and missile delays are raised to brickheight frames before any
                    // firing can resume.
                    shotdelay = brickheight;
                    aimissiledelay = brickheight;
                    // Missiles this enemy already fired are removed so they cannot hit anyone
                    // after the disarm.
                    for (int i = 0; i < enemyshots.Count(); i++)
                    {
                        if (enemyshots[i] is ZerynexMissile)
                        {
                            if (enemyshots[i].owner != null && enemyshots[i].owner == this)
                            {
                                enemyshots[i].delete = true;
                            }
                        }
                    }
                }
                else
                {
                    // Only a real death stops the engine loop; a disarmed machine keeps its sound.
                    if (sound != null)
                    {
                        sound.Stop();
                    }
                }
                // The explosion effects also play on a disarm, unless nodeatheffect is set.
                if (!nodeatheffect)
                {
                    // Three explode2 sounds at pitches 1, 0 and -1 are layered for a deeper blast.
                    Sound.Play("explode2", 1f, 1f, true, position);
                    Sound.Play("explode2", 1f, 0, true, position);
                    Sound.Play("explode2", 1f, -1f, true, position);
                    Sound.Play("enemyexplode", 1f, -1f, true, position);
                }
                // r and body have the same shapes as GetCollRect1 and GetCollRect2 without turn
                // scaling or tilt. Each fire burst picks one of them at random to start inside.
                int mid = 70;
                Rectangle r = new Rectangle(-125 + direction * 15, 0, 250, 110);
                Rectangle body = new Rectangle(-mid - direction * 35, -70, mid * 2, 180);
                if (!nodeatheffect)
                {
                    for (int i = 0; i < 30; i++)
                    {
                        ParticleSp s = new ParticleSp(ParticleSpType.Fire);
                        if (rand.Next(0, 2) == 0)
                        {
                            s.position = position + new Vector2(rand.Next(r.Left, r.Right), rand.Next(r.Top, r.Bottom));
                        }
                        else
                        {
                            s.position = position + new Vector2(rand.Next(body.Left, body.Right), rand.Next(body.Top, body.Bottom));
                        }
                        s.speed = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * new Vector2(7, 7);
                        // Adds a downward bias of 0 to 1.45 to each burst's speed; acceleration.Y
                        // of -0.1 then pulls it back up over its life.
                        s.speed.Y += rand.Next(0, 30) / 20f;
                        s.scale = Vector2.One * ((float)Main.rand.NextDouble() * 3 + 3); ;
                        s.angle = Main.RandAngle();
                        s.deletetime = Main.rand.Next(40, 80);
                        // The scale falls to zero over 40 to 80 frames, picked apart from
                        // deletetime, so some flames vanish before they shrink away and others
                        // shrink away first.
                        s.scaleadd = s.scale / -Main.rand.Next(40, 80);
                        s.acceleration.Y = -0.1f;

                        ParticleSp e = new ParticleSp(ParticleSpType.Fire);
                        e.position = s.position;
                        e.speed = Main.AngleToVector(Main.RandAngle()) * (float)Main.rand.NextDouble() * new Vector2(2, 2);
                        e.scale = Vector2.One * ((float)Main.rand.NextDouble() * 3 + 6); ;
                        e.angle = Main.RandAngle();
                        e.deletetime = Main.rand.Next(10, 30);

                        // Circle explosions are skipped in the database view.
                        if (!inDatabase)
                        {
                            ParticleCircleExplosion p = new ParticleCircleExplosion(s.position, Main.rand.Next(0, 80),
                                Main.rand.Next(8, 12), (1f + (float)Main.rand.NextDouble() * 2f), new Color(1.0f, 1f, 1f, 1f), new Color(1, 0, 0, 1f));
                        }
                    }


                    new Particle(position, Vector2.Zero, 1, 5, 10, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2, 40, 7);
                    new Particle(position, Vector2.Zero, 3, 0, 30, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2f, 20, 7).isHitEffect = true;
                    new Particle(position, Vector2.Zero, 3, 0, 30, Main.GetDistortionColor(-1.5707964f, 1f), Color.Black, 2f, 20, 7).isHitEffect = true;
                    // The game freezes for 10 frames to give the blast weight.
                    Main.FreezeForFrames(10);

                    BigExplosion(position, 30, 1, 0.7f, Color.Red);
                }
            }
            /// <summary>
            /// Stops the engine loop and runs the spawn counter back down to zero.
            /// </summary>
            public override void DeSpawning()
            {
                if (sound != null)
                {
                    sound.Stop();
                }
                spawnframe--;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
            int delayanimation = 0;
            /// <summary>
            /// Lower hull rectangle, relative to the enemy. Its X offset is 15 * direction; during
            /// a turn it shrinks toward 0 as turnanimationtime moves through turnanim. For example,
            /// with direction 1, halfway through the turn the offset is 7.
            /// </summary>
            public Rectangle GetCollRect1()
            {
                float turnanimationmod = direction;
                if (turning)
                {
                    turnanimationmod *= 1 - turnanimationtime / turnanim.Length;
                }
                int yy = 0;
                // The hull is raised only when the body tilts against its facing; a tilt of 0
                // never raises it. For example, with direction 1 and angle -0.25, yy is -30.
                if (Math.Sign(angle) == -direction)
                {
                    yy -= (int)(Math.Abs(angle) * 120);
                }
                return new Rectangle(-125 + (int)(turnanimationmod * 15), yy, 250, 110);
            }
            /// <summary>
            /// Upper body rectangle. It uses the same turn scaling and tilt lift as GetCollRect1,
            /// but its offset is 35 against the facing, so it sits toward the rear.
            /// </summary>
            public Rectangle GetCollRect2()
            {
                float turnanimationmod = direction;
                if (turning)
                {
                    turnanimationmod *= 1 - turnanimationtime / turnanim.Length;
                }
                int yy = 0;
                if (Math.Sign(angle) == -direction)
                {
                    yy -= (int)(Math.Abs(angle) * 120);
                }
                int mid = 70;
                // The rectangle is 140 wide and 180 tall, with its top 70 above the origin plus
                // any tilt lift.
                return new Rectangle(-mid - (int)(turnanimationmod * 35), -70 + yy, mid * 2, 180);
            }
        }
    }
}
