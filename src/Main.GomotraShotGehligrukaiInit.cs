/*
 * Two enemy types for an XNA game, set up and animated tick by tick. GomotraShot is a short-lived
 * projectile: it bursts out particles when made, then each Update moves it along a sine-shaped
 * speed curve, tests hits against the player or against enemies, sheds trail particles and deletes
 * itself after 120 ticks, while Draw scales its sprite from the same timer. Gehligrukai chooses
 * its final form in the constructor, from the requested type and subtype, upgrade state, database
 * mode and a random transform roll through WillTransform. It then sets stats and sprite-sheet
 * sizes for that form and adds itself to the shared enemies list. Spawning and DeSpawning run the
 * enter and leave sequences.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Game
    {
        public partial class GomotraShot : EnemyShot
        {
            /// <summary>
            /// Builds the shot and sends out a fan of particles that mirror each other across its
            /// heading.
            /// </summary>
            public GomotraShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                // Init runs before speed, position and type are set, so these assignments decide
                // the final values.
                Init();
                speed = spawnspeed;
                position = spawnposition;
                shottype = type;
                angle = AngleTo(Vector2.Zero, spawnspeed);
                // Three passes give six particles: one pair per pass, angled 125 degrees to each
                // side of the heading, at speeds 2, 4 and 6.
                for (int i = 1; i < 4; i++)
                {
                    // Red and green fall in 100..199 because the upper bound of Random.Next is
                    // exclusive, and blue is full, so each pass gets a bluish tint.
                    Color c = new Color((byte)rand.Next(100, 200), (byte)rand.Next(100, 200), (byte)255);
                    new Particle(position, AngleToVector(angle + MathHelper.ToRadians(125)) * i * 2, 2, 3, 0, c, c, 1f, rand.Next(15, 21), new Vector2(1f, 0.3f), new Vector2(1f, 0.3f), angle);
                    new Particle(position, AngleToVector(angle - MathHelper.ToRadians(125)) * i * 2, 2, 3, 0, c, c, -1f, rand.Next(15, 21), new Vector2(1f, 0.3f), new Vector2(1f, 0.3f), angle);
                }
            }
            public override void Init()
            {
                collisionradius = 0;
                base.Init();
            }
            /// <summary>
            /// One game tick: lifetime, movement, hit tests, then particles.
            /// </summary>
            public override void Update()
            {
                timer++;
                if (timer > 120)
                {
                    delete = true;
                    return;
                }
                // The speed is scaled by sin of timer*1.5 degrees, which runs 0 to 180 degrees
                // over the lifetime: the shot speeds up to full speed at tick 60 and slows back to
                // a stop at tick 120 (tick 30 gives sin 45° ≈ 0.71 of speed).
                position += speed * (float)Math.Sin(MathHelper.ToRadians((float)timer * 180f / 120f));
                if (!isPlayerControlled)
                {
                    // Player hits stop at tick 110, so the shot can no longer hurt the player in
                    // its last 10 ticks.
                    if (!player.projectileimmune && timer < 110)
                    {
                        CollisionRadiusPlayer(position, 8, 10, owner);
                    }
                }
                else
                {
                    CollisionRadiusEnemy(position, 8, 10, shotid, shottypes, false, 1f, Vector2.Zero);
                }
                // Particles are made only on every fourth tick.
                if (timer % 4 == 0)
                {
                    // The cast to float comes before the division, so a spans 50/70 to 149/70,
                    // about 0.71 to 2.13.
                    float a = (float)rand.Next(50, 150) / 70;
                    // Only shot types 0 and 1 give off this drifting puff, with a horizontal speed
                    // from -0.5 to 0.5. Type 0 is bluish and type 1 varies red as well. Every type
                    // gets the trail particle below.
                    if (shottype == 0)
                    {
                        new Particle(position, new Vector2((float)rand.Next(-5, 6) / 10, 0), 3, a / 4, a / 6, new Color((byte)150, (byte)150, (byte)rand.Next(150, 255)), Color.Black, 0, 20, 3);
                    }
                    else if (shottype == 1)
                    {
                        new Particle(position, new Vector2((float)rand.Next(-5, 6) / 10, 0), 3, a / 4, a / 6, new Color((byte)rand.Next(150, 255), (byte)150, (byte)rand.Next(150, 255)), Color.Black, 0, 20, 3);
                    }
                    // The trail is thrown backwards against the travel direction at up to three
                    // times the speed, plus a random unit jitter.
                    new Particle(position, -speed * (float)rand.NextDouble() * 3 + AngleToVector(RandAngle()), 4, 1f, 0, new Color((byte)150, (byte)150, (byte)rand.Next(150, 255)), new Color((byte)150, (byte)150, (byte)rand.Next(150, 255)), 0, 20, new Vector2(1f, 0.3f), new Vector2(1f, 0), AngleTo(Vector2.Zero, speed), 3);
                }
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
                // Three timer curves: a fades over the last 10 ticks, b grows in over the first 7,
                // and c starts at 2 and falls to 1 by tick 15. Tick 7 gives min(1,1)*1.53 ≈ 1.53,
                // tick 3 gives 0.43*1.8 ≈ 0.77, tick 60 gives 1, and tick 115 gives 0.5.
                float a = Math.Min(1f, (float)(120 - timer) / 10f);
                float b = (float)timer / 7;
                float c = MathHelper.Clamp(1 - (float)timer / 15f, 0, 1) + 1;
                a = Math.Min(a, b) * c;
                // The frame row is timer % 12 / 3 in integer math, so the four 32-pixel rows at x
                // 192 each show for 3 ticks and loop every 12. The sprite is drawn first at 1.5
                // times and then at 1 times the scale.
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(192, timer % 12 / 3 * 32, 32, 32), angle, Vector2.One * 1.5f * a, new Color(1f, 1f, 1f, 1f));
                DrawBasic(spriteBatch, shottexture, position, new Rectangle(192, timer % 12 / 3 * 32, 32, 32), angle, Vector2.One * a, Color.White);
            }
        }
        public partial class Gehligrukai : Enemy
        {
            /// <summary>
            /// With extras unlocked, both chances become the range used by WillTransform's roll of
            /// 0..6, so 7 in 666. Otherwise the fallen chance is 7 in 100.
            /// </summary>
            public static void SetTransformChance(bool unlockedextras)
            {
                if (unlockedextras)
                {
                    transformchancefallen = 666;
                    transformchancethrone = 666;
                    return;
                }
                transformchancefallen = 100;
                transformchancethrone = 0;
            }
            GehligrukaiShield shield;
            List<GehligrukaiShield> smallshields;
            int smallshieldtimer;
            int shieldtimer = 180;
            int waittimer;
            int animframe;
            int animtimer;
            int graphicy;
            int graphicwidth;
            int graphicheight;
            int graphicsperrow;
            float movespeed;
            public Vector2 oldpos;
            public Vector2 targetpos;
            float traveltime = -1;
            float xmovement;
            float ymovement;
            int graphicfile;
            bool madeshield;
            bool willtransform;
            float throneradius;
            Particle3D throneeffect;
            float throneappeartime;
            int animationnum = 7;
            Vector2 positionoffset = Vector2.Zero;
            /// <summary>
            /// Per-animation tables, indexed by animationnum: first frame, frame count, the
            /// animation that follows, and speed. They are instance fields, so the throne's edits
            /// below change only that enemy.
            /// </summary>
            int[] startanimframe = new int[] { 0, 16, 21, 21, 26, 31, 31, 37, 52, 66 };
            int[] maxanimframe = new int[] { 16, 6, 4, 6, 6, 4, 6, 13, 12, 12 };
            int[] nextanim = new int[] { 0, 2, 2, 0, 5, 5, 0, 0, 2, 5 };
            int[] animspeed = new int[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };
            float transformtimer = -1;
            int beatnum;
            float beattime;
            public static float trumpetvolume;
            public static bool playtrumpets;
            Particle particled;
            Particle particlec;
            List<Particle> sunparticles;
            float laserdelay = 1;
            public bool thronespawnaniminmissions;
            public int valkyriedamageoverride;
            public bool throne;
            int transformframe;
            /// <summary>
            /// Works out the final type and throne flag before any stats are set.
            /// </summary>
            public Gehligrukai(int type, int subtype, Vector2 spawnposition, bool layer, bool dayelo)
            {
                enemytype = type;
                throne = subtype == 1;
                // When GetUpgradeVersion(0) returns -1, a requested type 2 becomes a throne (type
                // 0, subtype 1), and a requested throne becomes type 2.
                if (type == 2 && subtype == 0 && GetUpgradeVersion(0) == -1)
                {
                    type = 0; subtype = 1;
                }
                else if (subtype == 1 && GetUpgradeVersion(0) == -1)
                {
                    type = 2; subtype = 0;
                }
                // The throne flag is cleared here and set again only from the adjusted subtype
                // further down.
                throne = false;
                // In the database outside the Demon background, type 2 is shown as a type 0 that
                // will transform.
                if (type == 2 && inDatabase && subtype == 0 && bg.backgroundType != BackgroundType.Demon)
                {
                    type = 0;
                    willtransform = true;
                }
                if (inDatabase)
                {
                    thronespawnaniminmissions = true;
                }
                isDayelo = dayelo;
                // A random roll can turn a type 1 into a transforming type 0. Setting the fallen
                // chance to 666 also puts it at 500 or above, so the wave-50 certainty in
                // WillTransform stops applying.
                if (type == 1 && !isDayelo && WillTransform(false) && !inDatabase)
                {
                    defensepercent = 0;
                    transformchancefallen = 666;
                    type = 0;
                    willtransform = true;
                }
                spikeimmune = true;
                acidimmune = true;
                lavaimmune = true;
                enemytype = type;
                if (subtype == 1)
                {
                    throne = true;
                }
                position = spawnposition;
                // The shield field holds an object from construction on, already flagged for
                // deletion.
                shield = new GehligrukaiShield(0, 0, position, version);
                shield.delete = true;
                traveltime = -1;
                // Equals 1/120.
                movespeed = 0.008333334f;
                waittimer = 0;
                targetpos = position;
                if (throne)
                {
                    invisible = true;
                    noaura = true;
                    threat = 100;
                    enemytype = 0;
                    if (gamemode == GameMode.Mission)
                    {
                        version = 0;
                    }
                    else
                    {
                        version = nextversion;
                    }
                    // Version 0 in missions gives 350 hit points, and version 1 elsewhere gives
                    // 400.
                    hitpoints = 350 + version * 50;
                    graphicfile = 44;
                    graphicy = 0;
                    graphicwidth = 156;
                    graphicheight = 128;
                    graphicsperrow = 6;
                    shieldtimer = 0;
                    weapondrop = 25;
                    dropchance = 100;
                    weapondroplist = new int[] { 25, 104 };
                    ammodrop = maxammo;
                    // Shortens animation 7 for the throne, from 13 to 10 frames starting at 36
                    // instead of 37.
                    maxanimframe[7] -= 3;
                    startanimframe[7] -= 1;
                    score = 250;
                    acidimmune = true;
                    lavaimmune = true;
                    diesfrombottom = false;
                    diesfromtop = false;
                    sunparticles = new List<Particle>();
                    CreateThroneParticles();
                }
                else if (type == 0)
                {
                    version = GetUpgradeVersion(nextversion);
                    hitpoints = 20 + version * 10;
                    if (version >= 1)
                    {
                        huechange = true;
                    }
                    if (version == 2)
                    {
                        // The small-shield list is only created at version 2, and stays null
                        // otherwise.
                        smallshields = new List<GehligrukaiShield>();
                    }
                    graphicy = 0;
                    graphicwidth = 97;
                    graphicheight = 80;
                    graphicsperrow = 10;
                    dropchance = 30;
                    weapondrop = 102;
                    weapondroplist = new int[] { weapondrop, 0 };
                    healthchance = 40;
                    healthdrop = 20;
                    graphicfile = 5;
                }
                else if (type == 1)
                {
                    version = GetUpgradeVersion(nextversion);
                    hitpoints = 50 + version * 10;
                    if (version >= 1)
                    {
                        huechange = true;
                    }
                    graphicy = 0;
                    graphicwidth = 100;
                    graphicheight = 105;
                    graphicsperrow = 10;
                    dropchance = brickheight;
                    weapondrop = 5;
                    // The result is weapon 1 in 40% of cases, weapon 5 alone in 40%, and weapon 5
                    // with weapon 1 as a second drop in 20%.
                    if (rand.Next(0, 2) == 0)
                    {
                        weapondrop = 1;
                    }
                    if (rand.Next(0, 5) == 0)
                    {
                        weapondrop = 5;
                        weapondrop2 = 1;
                    }
                    weapondroplist = new int[] { 1, 5, 102 };
                    graphicfile = 6;
                    positionoffset.Y -= 5;
                }
                else
                {
                    if (gamemode == GameMode.Mission)
                    {
                        version = 0;
                    }
                    else
                    {
                        version = nextversion;
                    }
                    hitpoints = 150 + version * 20;
                    graphicy = 512;
                    graphicwidth = 97;
                    graphicheight = 80;
                    graphicsperrow = 10;
                    dropchance = 40;
                    weapondrop = 103;
                    graphicfile = 5;
                    // Type 2 starts with its wait and shield timers already past 120.
                    waittimer = 120 + 1;
                    shieldtimer = 120;
                    lavaimmune = true;
                    diesfrombottom = false;
                    diesfromtop = false;
                    weapondroplist = new int[] { 103, brickwidth };
                    score = 250;
                }
                if (!huechange)
                {
                    ignorerandomcolor = true;
                }
                processoffscreen = true;
                aurasize = 2f;
                diesfromtop = false;
                diesfrombottom = false;
                spikeimmune = true;
                Init();
                // With layer set, the enemy goes in front of every existing entry in enemies
                // instead of at the end.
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
            /// Rolls whether a new enemy should be the transforming kind. It can only be true in
            /// Endless mode after wave 20.
            /// </summary>
            public static bool WillTransform(bool throne)
            {
                bool a = false;
                int c;
                if (!throne)
                {
                    c = transformchancefallen;
                    // Past wave 50, a fallen chance below 500 becomes 2. Since rand.Next(0, 2)
                    // gives 0 or 1, the roll then always passes.
                    if (wavenum > 50 && transformchancefallen < 500)
                    {
                        c = 2;
                    }
                }
                else
                {
                    c = transformchancethrone;
                }
                // Random.Next's upper bound is exclusive, so the roll passes for results 0..6:
                // chance 100 gives 7 in 100.
                if (wavenum > 20 && gamemode == GameMode.Endless && rand.Next(0, c) <= 6)
                {
                    a = true;
                    // A pass is cancelled if any Gehligrukai in the list is type 2, is set to
                    // transform, or is a throne, so only one can be active at a time. It is also
                    // cancelled on boss waves.
                    foreach (Enemy i in enemies)
                    {
                        if ((i is Gehligrukai && i.enemytype == 2) || (i is Gehligrukai && (i as Gehligrukai).willtransform) || (i is Gehligrukai && (i as Gehligrukai).throne))
                        {
                            a = false;
                        }
                    }
                    if (IsBossWave(wavenum))
                    {
                        a = false;
                    }
                }
                return a;
            }
            /// <summary>
            /// Two particles with no velocity at the throne's position, kept in fields so Spawning
            /// can hold them at frame 0.
            /// </summary>
            void CreateThroneParticles()
            {
                particled = new Particle(position, Vector2.Zero, 3, 0, 0, new Color((byte)0, (byte)255, (byte)0, (byte)255), new Color((byte)0, (byte)255, (byte)0, (byte)255), -2, 10, 1);
                particlec = new Particle(position, Vector2.Zero, 3, 0, 0, new Color((byte)255, (byte)255, (byte)100, (byte)100), new Color((byte)255, (byte)255, (byte)100, (byte)100), -2, 10, 3);
            }
            public override void Init()
            {
                base.Init();
            }
            public override void Spawning()
            {
                if (throne)
                {
                    // In missions without the spawn animation, the throne waits 20 ticks and then
                    // appears at once on animation 7.
                    if (gamemode == GameMode.Mission && !thronespawnaniminmissions)
                    {
                        spawnframe++;
                        if (spawnframe >= 20)
                        {
                            spawning = false;
                            invincible = false;
                            invisible = false;
                            throneappeartime = 1;
                            animationnum = 7;
                            animframe = 0;
                        }
                    }
                    else if (!(gamemode == GameMode.Mission && !OnScreen(position, -50)))
                    {
                        Sound.Play("sun", 1f, 1f);
                        Sound.Play("sun", 1f, 0.7f);
                        Sound.Play("sun", 1f, 0.4f);
                        Sound.Play("sun", 1f, 0.1f);
                        animationnum = 0;
                        spawnframe = 20;
                        spawning = false;
                        if (gamemode == GameMode.Mission)
                        {
                            position.Y -= 400;
                        }
                        else
                        {
                            // Outside missions the throne is placed 50 above the camera's y and
                            // 130 to the left or right of the player, as rand gives 0 or 1, mapped
                            // to -1 or 1.
                            position.Y = cameray - 50;
                            position.X = player.position.X + (float)(rand.Next(0, 2) * 2 - 1) * 130;
                        }
                    }
                    if (particlec != null && particled != null)
                    {
                        particled.currentframe = 0;
                        particlec.currentframe = 0;
                    }
                    // Outside the database, invincible is set on every throne spawning tick,
                    // whichever branch ran above.
                    if (!inDatabase)
                    {
                        invincible = true;
                    }
                    return;
                }
                // The non-throne entry advances one animation frame every third tick, about six
                // frames over its 20 spawn ticks.
                animtimer++;
                if (animtimer > 2)
                {
                    animtimer = 0;
                    animframe++;
                }
                if (particlec != null && particled != null)
                {
                    particled.currentframe = 0;
                    particlec.currentframe = 0;
                }
                spawnframe++;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            /// <summary>
            /// Removes the throne effect, then counts spawnframe down by 2 per tick, so from 20 it
            /// ends after 10 ticks.
            /// </summary>
            public override void DeSpawning()
            {
                if (throneeffect != null)
                {
                    throneeffect.delete = true;
                }
                spawnframe -= 2;
                if (spawnframe <= 0)
                {
                    spawning = false;
                }
            }
        }
    }
}
