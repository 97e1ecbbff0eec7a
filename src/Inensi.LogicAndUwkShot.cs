/*
 * Runs two hostile units. Inensi is either a wall-crawling spider (type 0) or a buzzing flyer
 * (type 1, whose movement is handed to UpdateFlying). On a countdown, the crawler cycles through
 * modes 0 to 3: crawl along terrain, pick an aim, fire a web strand that falls under gravity, then
 * reel itself along the strand while digging terrain. Death turns knockback and the wall angle
 * into a fling velocity, and DeSpawning then plays out the corpse, either by following a body
 * particle or by dropping the flyer into a fiery crash. UwkShot is a spinning, shrinking triangle
 * projectile that draws itself only through particles it refreshes every frame and releases in
 * Delete.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Inensi : Enemy
        {
            /// <summary>
            /// Either -1 or +1, chosen at spawn. It sets which way the crawler walks along a wall,
            /// the sign of the web aim bias, the sprite flip at death and the flyer's sideways
            /// drift while it falls.
            /// </summary>
            public float movedir;

            private bool inwall;
            /// <summary>
            /// Holds inwall as it was before this update's wall checks, so squishing starts only
            /// when the spider is stuck in terrain on two frames in a row.
            /// </summary>
            private bool inwalllastframe;
            /// <summary>
            /// State for the crawler: 0 crawls, 1 picks a web direction, 2 has the web strand in
            /// flight or stuck, 3 reels along the strand.
            /// </summary>
            private int mode;
            private bool inair;
            private bool inairlastframe = true;
            private bool onplayer;
            /// <summary>
            /// web1 is the spider's end of the strand and moves with the spider's speed. web2 is
            /// the far end, which flies with webspeed until webhit is set.
            /// </summary>
            private Vector2 web1;
            private Vector2 web2;
            private bool webactive;
            private Vector2 webspeed;
            /// <summary>
            /// Counts down once per update, and a value below zero lets the current mode advance.
            /// In mode 0 inside the database it counts down twice per update.
            /// </summary>
            private int modetimer = 400;
            private float wallangle;
            /// <summary>
            /// Per-animation tables indexed by animation: first sprite frame, frame count, playback
            /// direction, the animation that follows, and frames advanced per update. For example,
            /// animation 1 has 6 frames at 0.2, so it lasts 30 updates before handing over to 2,
            /// which is one frame long and names itself as its successor, so it holds.
            /// </summary>
            private int[] animstart = new int[7] { 1, 21, 26, 26, 27, 32, 32 };
            private int[] animlen = new int[7] { 20, 6, 1, 6, 6, 1, 6 };
            private int[] animdir = new int[7] { 1, 1, 0, -1, 1, 0, -1 };
            private int[] nextanim = new int[7] { 0, 2, 2, 0, 5, 5, 0 };
            private float[] animspeed = new float[7] { 1f, 0.2f, 1, 0.2f, 1f, 1, 0.5f };
            private int animation;
            private float animframe;
            private float graphicangle;
            private bool webhit;
            public bool flyingmode;
            private bool riding;
            /// <summary>
            /// Flyer's cruising height, taken from the spawn Y and capped at 400 outside missions.
            /// </summary>
            public float flyingypos;
            private Color v3color = Color.White;
            private float flyingsquishpercent;
            private int bombtimer;
            /// <summary>
            /// Frames spent squished. Zero means not squished, and mode 0 resets it to zero.
            /// </summary>
            private int squishedtime;
            /// <summary>
            /// Counts down each update. While it is positive, the crawler steps down by one unit
            /// instead of re-seating on terrain, a reel with an expired timer ends, and a falling
            /// flyer crashes.
            /// </summary>
            private int platformtime;
            private float platformangle;
            /// <summary>
            /// First body piece spawned at death. DeSpawning copies its position until the piece is
            /// deleted.
            /// </summary>
            private ParticlePart deathpart;
            /// <summary>
            /// Looping buzz, started only for the flyer and stopped when its corpse lands.
            /// </summary>
            private SoundEffectInstance sound;
            private float soundpitch;
            private float soundpitchtarget;
            /// <summary>
            /// Tripwire laid by version 2 when reeling starts. Its end is dragged along by the reel
            /// speed.
            /// </summary>
            private LeetheeTripwire wire;
            private int disablecollisionframes;
            private Vector2 deathspeed;
            /// <summary>
            /// Builds the enemy from its type and the pending upgrade version, sets drops, size,
            /// health and immunities, then registers it in enemies.
            /// </summary>
            public Inensi(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                enemytype = type;
                diesfrombottom = true;
                diesfromtop = true;
                // The version (0 to 3 as used below) drives drops, health, aura, stomp immunity,
                // hue and crawl speed.
                version = GetUpgradeVersion(nextversion);
                if (type == 0)
                {
                    if (version == 2)
                    {
                        weapondrop = 5;
                        weapondroplist = new int[3] { 8, 5, 101 };
                        // There is a 1 in 5 chance that version 2 drops weapon 101 instead of 5.
                        if (rand.Next(0, 5) == 0)
                        {
                            weapondrop = 101;
                        }
                    }
                    else if (version == 1)
                    {
                        weapondrop = 107;
                        weapondroplist = new int[2] { 8, 107 };
                    }
                    else
                    {
                        weapondrop = 8;
                        weapondroplist = new int[1] { 8 };
                    }
                }
                else
                {
                    // There is a 1 in 20 chance that the flyer drops weapon 105 instead of 2.
                    if (rand.Next(0, 20) == 0)
                    {
                        weapondrop = 105;
                    }
                    else
                    {
                        weapondrop = 2;
                    }
                    weapondroplist = new int[2] { 2, 105 };
                    // The buzz is skipped only when the game is a mission in edit mode.
                    if ((gamemode != GameMode.Mission) || !editmode)
                    {
                        sound = Sound.Play("bee", 0f, 0f, true, position, true);
                    }
                }
                dropchance = 15;
                collisionradius[0] = 14;
                noithirandh = true;
                spikeimmune = true;
                position = spawnposition;
                speed = Vector2.Zero;
                // rand.Next(0, 2) yields 0 or 1, which maps to -1 or +1.
                movedir = (rand.Next(0, 2) * 2) - 1.0f;
                flyingypos = position.Y;
                // Outside missions, a flyer spawned low gets its cruising height capped at 400.
                if ((gamemode != GameMode.Mission) && (flyingypos > 400f))
                {
                    flyingypos = 400f;
                }
                flyingmode = false;
                // Starts the sprite rotated a quarter turn (pi/2).
                graphicangle = 1.57079637f;
                // Health grows by 10 per version: version 0 has 10 and version 2 has 30.
                hitpoints = 10 + (version * 10);
                // The aura is scaled by 1.3 first. A version 2 flyer ends at 1.95 times the base,
                // and a version 3 flyer at 2.6 times the base with a collision radius of 24.
                aurasize *= 1.3f;
                if ((version == 2) && (enemytype == 1))
                {
                    aurasize *= 1.5f;
                }
                if ((version == 3) && (enemytype == 1))
                {
                    aurasize *= 2f;
                    collisionradius[0] = 0x18;
                }
                // Only version 3 can be stomped.
                if (version != 3)
                {
                    immunetostomp = true;
                }
                // A single platform probe, 7 units below the centre.
                platformCollisionPoint = new Vector2[1]
                {
                    new Vector2(0f, 7f)
                };
                if (version > 0)
                {
                    huechange = true;
                }
                Init();
                enemies.Add(this);
                // Inside the database the first web attempt comes after 200 frames instead of 400.
                if (inDatabase)
                {
                    modetimer = 200;
                }
            }

            public override void Init()
            {
                base.Init();
            }

            public override void Spawning()
            {
                // spawnframe advances by 2 per update, so spawning ends after 10 updates.
                spawnframe += 2;
                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }

            public override void Death()
            {
                // Sets the fling direction. A spider that is buried, airborne or riding the player
                // is flung straight along its knockback.
                wallangle = GetWallAngle(position, 6);
                if (inwall || inair || onplayer)
                {
                    wallangle = AngleTo(Vector2.Zero, -knockback);
                }
                else
                {
                    // On a surface, this works out to 2*wallangle - a + pi, with a the angle from
                    // knockback to the origin, so the knockback direction is mirrored about the
                    // wall.
                    float bounceangle = (float)(0.5 * ((-2f * AngleTo(knockback, Vector2.Zero)) + (4f * wallangle) + 3.1415926535897931) + 1.5707963267948966);
                    wallangle = MathHelper.Clamp(bounceangle, wallangle - 1f, wallangle + 1f);
                    wallangle = bounceangle;
                }
                // The fling speed equals the knockback length. It is negated because AngleToVector
                // of wallangle points the opposite way.
                float knockbackspeed = (float)Math.Sqrt(DistanceSq(Vector2.Zero, -knockback));
                deathspeed = AngleToVector(wallangle) * -knockbackspeed;
                // Only a non-Dayelo crawler breaks into body pieces. The piece kept in deathpart
                // carries no extra value in the 0 or 2 argument the others get.
                if (!isDayelo && (enemytype == 0))
                {
                    SpriteEffects side = SpriteEffects.None;
                    if (movedir > 0f)
                    {
                        side = SpriteEffects.FlipHorizontally;
                    }
                    deathpart = new ParticlePart(1, 0, 0, position, deathspeed, 0f, isDayelo, huechange, isFriendly, graphicangle, side);
                    new ParticlePart(1, 0, 3, position, deathspeed, 2f, isDayelo, huechange, isFriendly, graphicangle, side);
                    new ParticlePart(1, 0, 2, position, deathspeed, 2f, isDayelo, huechange, isFriendly, graphicangle, side);
                    new ParticlePart(1, 0, 1, position, deathspeed, 2f, isDayelo, huechange, isFriendly, graphicangle, side);
                }
                base.Death();
            }

            public override void DeSpawning()
            {
                // A negative frame marks a randomized flyer that has already crashed. It keeps
                // firing random shots until UpdateRandomShots reports it is done.
                if (frame < 0)
                {
                    if (UpdateRandomShots())
                    {
                        spawning = false;
                    }
                }
                else
                {
                    // A Dayelo corpse ends at once, and the flyer's buzz is stopped with it.
                    if (isDayelo)
                    {
                        spawning = false;
                        if (enemytype == 1)
                        {
                            sound.Stop();
                        }
                    }
                    else
                    {
                        // The crawler corpse rides its body particle, then ends with an ithirandh
                        // burst once that particle is deleted.
                        if (enemytype == 0)
                        {
                            position = deathpart.position;
                            if (deathpart.delete)
                            {
                                spawning = false;
                                new ParticleIthirandh(position);
                            }
                        }
                        else
                        {
                            // The flyer corpse falls at a fixed 5 per frame while drifting 1.5 to
                            // the side and spinning through 8 frames.
                            speed.X = movedir * 1.5f;
                            speed.Y = 5f;
                            position += speed;
                            animframe += 0.5f;
                            animframe %= 8f;
                            // Every other frame it sheds a small fire puff and picks a new random
                            // pitch target for the buzz.
                            if (frame % 2 == 0)
                            {
                                float particlescale = ((float)rand.NextDouble() * 0.3f) + 0.5f;
                                ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                                particle.position = position + new Vector2(0f, -5f);
                                particle.speed = AngleToVector(RandAngle()) * 2f;
                                particle.scale = new Vector2(particlescale, particlescale);
                                particle.angle = RandAngle();
                                particle.deletetime = rand.Next(1, 50);
                                particle.scaleadd = new Vector2(-particlescale / rand.Next(10, 30));
                                soundpitchtarget = (float)rand.NextDouble();
                            }
                            UpdateSoundThings(5f);
                            frame++;
                            // The fall ends on terrain or during platform contact.
                            if (TerrainCheckCamera(position) || (platformtime > 0))
                            {
                                sound.Stop();
                                // Outside randomized mode despawning ends here. Otherwise frame is
                                // set to -1, so later calls go to the random-shot branch at the
                                // top.
                                if (!Enemy.Randomized)
                                {
                                    spawning = false;
                                }
                                else
                                {
                                    frame = -1;
                                }
                                new ParticleIthirandh(position);
                                for (int i = 0; i < 5; i++)
                                {
                                    float particlescale = (float)rand.NextDouble() * 1.5f + 1.5f;
                                    ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                                    particle.position = position;
                                    particle.speed = AngleToVector(RandAngle()) * 2f;
                                    particle.scale = new Vector2(particlescale, particlescale);
                                    particle.angle = RandAngle();
                                    particle.deletetime = rand.Next(1, 50);
                                    particle.scaleadd = new Vector2(-particlescale / rand.Next(10, 30));
                                }
                                // Only version 2 fires on impact.
                                if (version == 2)
                                {
                                    if (Enemy.Randomized)
                                    {
                                        // Randomized mode fires three shots 120 degrees apart from
                                        // a random start angle, and only the first is flagged
                                        // true.
                                        float shotangle = RandAngle();
                                        for (int i = 0; i < 3; i++)
                                        {
                                            PandemoniumShot(0, version - 1, position, shotangle + (i * MathHelper.ToRadians(120f)), i == 0);
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise one exploding shot is fired, carrying the fall
                                        // speed with its vertical part halved.
                                        new InensiShot(position + new Vector2(0f, 5f), speed * new Vector2(1f, 0.5f), this, 0.6f, 2)
                                        {
                                            explode = true
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }

            public override void Update()
            {
                // Platform contact decays by one frame per update.
                if (platformtime > 0)
                {
                    platformtime--;
                }
                // The flyer has its own update path and skips everything below.
                if (enemytype == 1)
                {
                    UpdateFlying();
                }
                else
                {
                    // Advances the current animation by its speed. On reaching its length the
                    // animation restarts at frame 0 as its successor.
                    animframe += animspeed[animation];
                    if (animframe >= animlen[animation])
                    {
                        animframe = 0f;
                        animation = nextanim[animation];
                    }
                    // While HixantSucking returns true, the spider skips all movement, timers and
                    // the base update.
                    if (HixantSucking())
                    {
                        return;
                    }
                    inwalllastframe = inwall;
                    // Animations 4 to 6 are the squished states, and they override every mode.
                    if (animation >= 4)
                    {
                        if (squishedtime == 0)
                        {
                            Sound.Play("squish", 0.5f, 0.5f, true, position);
                        }
                        squishedtime++;
                        // After 30 squished frames each further frame adds to the squish
                        // achievement, but only when cheats allow saving.
                        if ((squishedtime > 30) && Cheats.AllowSave())
                        {
                            achievements.Add("squish", 1);
                        }
                        // Cancels the countdown at the end of the update, so no web is fired while
                        // squished.
                        modetimer++;
                        wallangle = GetWallAngle(position, 9);
                        // While still buried, the spider is pushed to a free spot. If
                        // FindSpawnPoint sets couldnotspawn and the terrain blast returns 0, the
                        // spider is deleted.
                        if (inwall)
                        {
                            position = FindSpawnPoint(position);
                            if (couldnotspawn && (DestroyTerrainCircle(position, 30, 3f, 2) == 0))
                            {
                                delete = true;
                            }
                        }
                        else
                        {
                            // Once free, it plays the unsquish animation 6, which leads back to 0
                            // after 12 updates.
                            if (animation != 6)
                            {
                                animation = 6;
                                animframe = 0f;
                            }
                        }
                    }
                    else
                    {
                        if (mode == 0)
                        {
                            squishedtime = 0;
                            // Crawling runs two substeps per update, so the spider moves twice as
                            // far.
                            for (int i = 0; i < 2; i++)
                            {
                                wallangle = GetWallAngle(position, 9);
                                if (inwall)
                                {
                                    position = FindSpawnPoint(position);
                                    if (couldnotspawn && (DestroyTerrainCircle(position, 30, 3f, 2) == 0))
                                    {
                                        delete = true;
                                    }
                                    // Buried on this frame and the last with no squish yet, so it
                                    // starts squishing.
                                    if (inwalllastframe && (squishedtime == 0))
                                    {
                                        animation = 4;
                                        animframe = 0f;
                                    }
                                }
                                // In the air it falls with a gravity of 0.1 per substep, and on a
                                // surface it stops dead.
                                if (inair)
                                {
                                    speed.Y += 0.1f;
                                }
                                else
                                {
                                    speed.X = 0f;
                                    speed.Y = 0f;
                                }
                                if (!inwall && !inair)
                                {
                                    if (animation == 0)
                                    {
                                        // Re-seats on the wall. It backs out of terrain along the
                                        // wall vector for up to 10 steps, then walks back in for
                                        // up to 10 steps until it touches, then backs off 6, which
                                        // leaves it hugging the surface.
                                        Vector2 walldir = AngleToVector(wallangle);
                                        for (int j = 0; (TerrainCheckCamera(position) && (j < 10)); j++)
                                        {
                                            position -= walldir;
                                        }
                                        int k = 0;
                                        if (platformtime == 0)
                                        {
                                            while (!TerrainCheckCamera(position) && (k < 10))
                                            {
                                                position += walldir;
                                                k++;
                                            }
                                            position -= walldir * 6f;
                                        }
                                        else
                                        {
                                            // On a platform the wall search is skipped and the
                                            // spider sinks one unit instead.
                                            position.Y += 1f;
                                        }
                                        if (squishedtime == 0)
                                        {
                                            // Steps along the surface, perpendicular to the wall
                                            // angle and to the movedir side, at version/2 + 1 per
                                            // substep (1 for version 0, 2 for version 2).
                                            position += AngleToVector(wallangle + MathHelper.ToRadians(90f) * movedir) * ((version / 2f) + 1f);
                                        }
                                    }
                                    // Version 1 spits a shot out from the wall every 9 frames.
                                    if (((version == 1) && (frame % 9 == 0)) && !HixantSucking())
                                    {
                                        new YolomoShot(30, position - (AngleToVector(wallangle) * 5f), AngleToVector(wallangle) * 1f, this, 1f, true);
                                    }
                                }
                                inairlastframe = inair;
                            }
                            // While it rides the player, the spider is carried with the player's
                            // horizontal motion.
                            if (onplayer)
                            {
                                position.X += player.xspeed * player.direction;
                            }
                            // A squished spider keeps its old sprite angle.
                            if (squishedtime == 0)
                            {
                                graphicangle = wallangle;
                            }
                            // When the countdown runs out, it moves to aiming unless it is Dayelo
                            // or being sucked.
                            if ((modetimer < 0) && (!isDayelo && !HixantSucking()))
                            {
                                mode = 1;
                                modetimer = brickheight;
                            }
                        }
                        else
                        {
                            if (mode == 1)
                            {
                                animframe = 0f;
                                // Aiming needs a surface. Otherwise it drops back to crawling with
                                // a fresh timer.
                                wallangle = GetWallAngle(position, 6);
                                if (!inwall && !inair)
                                {
                                    // Aims away from the wall with up to ±0.15 rad of jitter and a
                                    // 0.5 rad bias against movedir.
                                    wallangle += ((float)rand.NextDouble() - 0.5f) * 0.3f + (float)Math.PI;
                                    wallangle += movedir * -0.5f;
                                    mode = 2;
                                    modetimer = brickheight;
                                    webactive = true;
                                    web1 = position;
                                    web2 = web1;
                                    webhit = false;
                                    webspeed = AngleToVector(wallangle) * 9f;
                                }
                                else
                                {
                                    mode = 0;
                                    modetimer = brickheight;
                                }
                            }
                            else
                            {
                                if (mode == 2)
                                {
                                    // Faces the sprite along the strand, rotated a quarter turn
                                    // toward movedir.
                                    graphicangle = AngleTo(web1, web2) + MathHelper.ToRadians(-90f * movedir);
                                    speed = Vector2.Zero;
                                    if (!webhit)
                                    {
                                        animframe = 0f;
                                        web2 += webspeed;
                                        webspeed.Y += 0.1f;
                                    }
                                    // The tip stops on terrain or water. The correction loops
                                    // share a budget of 40 steps, and if that runs out the tip
                                    // goes back to where it was stopped.
                                    if ((TerrainCheckCamera(web2) || IsUnderWater(web2)) && !webhit)
                                    {
                                        Vector2 webstart = web2;
                                        int j = 40;
                                        for (; TerrainCheckCamera(web2) && (j > 0); j--)
                                        {
                                            web2 -= (speed * 0.05f);
                                        }
                                        while (!TerrainCheckCamera(web2) && (j > 0))
                                        {
                                            web2 += (speed * 0.05f);
                                            j--;
                                        }
                                        if (j == 0)
                                        {
                                            web2 = webstart;
                                        }
                                        webhit = true;
                                        // Reeling begins about 30 frames after the strand sticks,
                                        // while animation 1 plays.
                                        modetimer = 30;
                                        animation = 1;
                                        animframe = 0f;
                                    }
                                    else
                                    {
                                        // A tip that falls 100 below the play area is abandoned.
                                        // The next web waits 400 - 70*version frames: 400, 330 or
                                        // 260.
                                        if (web2.Y > playheight + 100)
                                        {
                                            animation = 0;
                                            animframe = 0f;
                                            mode = 0;
                                            modetimer = 400 - (version * 70);
                                            webactive = false;
                                        }
                                        else
                                        {
                                            if ((modetimer < 0) && webhit)
                                            {
                                                // At reel start, version 2 lays a tripwire with a
                                                // third of its timer when not randomized. Randomized
                                                // versions other than 1 instead fire a shot to one
                                                // side of the strand.
                                                if ((version == 2) && !Randomized)
                                                {
                                                    Sound.Play("zap", 0.7f, 0.5f, true, position);
                                                    wire = new LeetheeTripwire(0, position, this);
                                                    wire.timer /= 3;
                                                }
                                                if (Randomized && (version != 1))
                                                {
                                                    PandemoniumShot(0, version, position, graphicangle + MathHelper.ToRadians(90f), true);
                                                }
                                                webhit = true;
                                                mode = 3;
                                                // Reeling digs terrain only once this short timer
                                                // has run out.
                                                modetimer = 4;
                                            }
                                        }
                                    }
                                    // Both ends follow the camera's horizontal scroll, and web1
                                    // also follows the spider.
                                    web1 += speed;
                                    web1.X += cameramove;
                                    web2.X += cameramove;
                                }
                                else
                                {
                                    if (mode == 3)
                                    {
                                        // Plays an explosion sound every 4 frames, with pitch
                                        // stepping from 0.4 to 0.6 as frame/11 wraps.
                                        if (frame % 4 == 0)
                                        {
                                            Sound.Play("explode", 0.5f, 0.4f + (((float)frame / 11f % 1f) * 0.2f), true, position);
                                        }
                                        graphicangle = AngleTo(web1, web2) + MathHelper.ToRadians(-90f * movedir);
                                        float webdistance = (float)Math.Sqrt(DistanceSq(web1, web2));
                                        // Moves toward the far end of the strand.
                                        speed = AngleToVector(AngleTo(web1, web2)) * MathHelper.Clamp(10f, 0f, DistanceSq(web1, web2));
                                        // Reeling ends within 20 units of the tip, or on platform
                                        // contact after the timer expires. Randomized versions
                                        // other than 0 fire a shot to the opposite side.
                                        if ((webdistance < 20f) || ((platformtime > 0) && (modetimer < 0)))
                                        {
                                            if (Randomized && (version != 0))
                                            {
                                                PandemoniumShot(0, version, position, graphicangle - MathHelper.ToRadians(90f), true);
                                            }
                                            animation = 0;
                                            animframe = 0f;
                                            mode = 0;
                                            modetimer = 400 - (version * 70);
                                            webactive = false;
                                        }
                                        else
                                        {
                                            // Beyond 30 units, two radius-15 circles of terrain
                                            // are cut, one at the spider and one half a step
                                            // behind it.
                                            if ((webdistance > 30f) && (modetimer < 0))
                                            {
                                                DestroyTerrainCircleBasic(position, 15);
                                                DestroyTerrainCircleBasic(position - (speed / 2f), 15);
                                            }
                                        }
                                        ParticleSp trail;
                                        // Versions 0 and 2 leave a fire trail, and the others
                                        // leave water.
                                        if ((version == 0) || (version == 2))
                                        {
                                            trail = new ParticleSp(ParticleSpType.Fire);
                                        }
                                        else
                                        {
                                            trail = new ParticleSp(ParticleSpType.Water);
                                        }
                                        trail.position = position;
                                        trail.scale = new Vector2(0.6f);
                                        trail.scaleadd = new Vector2(-0.6f / rand.Next(5, 20));
                                        trail.deletetime = 30;
                                        web1 += speed;
                                        web1.X += cameramove;
                                        web2.X += cameramove;
                                        // The reeling body hurts the player within a radius of 5.
                                        CollisionRadiusPlayer(position, 5, 15f, this);
                                        if (wire != null)
                                        {
                                            wire.MoveEndPosition(speed);
                                        }
                                        // Two Inensi both reeling within 20 units of each other
                                        // (400 is 20 squared), neither still spawning, kill each
                                        // other with a fire burst.
                                        foreach (Enemy enemy in enemies)
                                        {
                                            if ((GetType() == enemy.GetType()) && (this != enemy))
                                            {
                                                Inensi other = (Inensi)enemy;
                                                if ((((other.mode == 3) && (DistanceSq(other.position, position) < 400f)) && !spawning) && !other.spawning)
                                                {
                                                    hitpoints = 0;
                                                    Death();
                                                    other.hitpoints = 0;
                                                    enemy.Death();
                                                    Vector2 midpoint = (enemy.position + other.position) / 2f;
                                                    for (int j = 0; j < 10; j++)
                                                    {
                                                        ParticleSp burst;
                                                        burst = new ParticleSp(ParticleSpType.Fire)
                                                        {
                                                            position = midpoint,
                                                            scale = new Vector2(3f),
                                                            scaleadd = new Vector2(-3f / rand.Next(5, 30)),
                                                            deletetime = 30,
                                                            speed = AngleToVector(RandAngle()) * ((float)rand.NextDouble() * 5f)
                                                        };
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    modetimer--;
                    if ((mode == 0) && inDatabase)
                    {
                        modetimer--;
                    }
                    float oldy = position.Y;
                    // Keeps the spider above the waterline, and the test flips when water is
                    // flipped. web1 shifts by the same amount so the strand stays attached. A reel
                    // that touches water is cancelled, and the next web waits 400 frames.
                    if (position.Y > waterlevel - 2f ^ IsWaterFlippedVertically())
                    {
                        position.Y = waterlevel - 2f;
                        web1.Y += position.Y - oldy;
                        if (mode == 3)
                        {
                            animation = 0;
                            animframe = 0f;
                            mode = 0;
                            modetimer = 400;
                            webactive = false;
                        }
                    }
                    // Leaving the vertical play band kills the spider at its last legal height.
                    if ((position.Y < screentopthreshold - 10) || (position.Y > playheight - screenbottomthreshold + 10))
                    {
                        position.Y = oldy;
                        hitpoints = 0;
                        Death();
                    }
                    // Every 4 frames version 2 flickers its tint between white and blue and throws
                    // a short lightning spark between two random points 20 units out.
                    if ((frame % 4 == 0) && (version == 2))
                    {
                        float brightness = (float)rand.NextDouble();
                        v3color = new Color(brightness, brightness, 1f);
                        ParticleSp spark = new ParticleSp(ParticleSpType.Lightning);
                        spark.position = position + AngleToVector(RandAngle()) * 20f;
                        spark.position2 = position + AngleToVector(RandAngle()) * 20f;
                        spark.deletetime = 5;
                        spark.colortarget = new Color(brightness, 0f, 1f - brightness);
                    }
                    base.Update();
                }
            }
        }


        public partial class UwkShot : Enemy
        {
            /// <summary>
            /// Spinning triangle shot. settlepercent goes from 0 to 1 over the first 15 frames and controls
            /// the initial burst: larger triangle arms, thicker lines and doubled speed, all
            /// settling down as settlepercent reaches 1.
            /// </summary>
            public override void Update()
            {
                float settlepercent = MathHelper.Clamp(particletimer / 15f, 0f, 1f);
                // Pushes the particles' lifetimes back to 10 each frame, so the drawn shape lasts
                // only while the shot keeps updating.
                for (int i = 0; i < 3; i++)
                {
                    tri[i].deletetime = 10;
                }
                center.deletetime = 10;
                // Grows to full size in 10 frames.
                sizepercent += 0.1f;
                if (sizepercent > 1f)
                {
                    sizepercent = 1f;
                }
                // Every 10 frames it leaves a purple streak, stretched by percentage and thinned
                // by sizepercent.
                if (particletimer % 10 == 9)
                {
                    new ParticleSp(ParticleSpType.Water)
                    {
                        position = position,
                        angle = travelangle,
                        scale = new Vector2(1.8f * percentage, 0.3f * sizepercent),
                        scaleadd = new Vector2(0f, (-0.01f) * sizepercent),
                        deletetime = 30
                    }.SetWaterColor(ParticleSp.WaterColor.Purple);
                }
                for (int i = 0; i < 3; i++)
                {
                    tri[i].position = position;
                    // Three arms 120 degrees apart, spun by angle. At full size they measure 30 on
                    // the first frame and settle to 20.
                    tri[i].position2 = position + (AngleToVector(angle + MathHelper.ToRadians(i * 120 + 120)) * 20f * sizepercent * (1.5f - settlepercent * 0.5f));
                    // Line width eases from 7 to 3 as the shot settles.
                    tri[i].laserwidth = 7f - settlepercent * 4f;
                }
                // Spins 0.3 rad per frame.
                angle += 0.3f;
                particletimer++;
                speed = speed2 * percentage * (2f - settlepercent);
                // percentage drops by 1/360 per frame and the shot is deleted below 0.5. Starting
                // from 1, that takes 180 frames, and the speed fades with it.
                percentage -= 0.0027777778f;
                if (percentage < 0.5f)
                {
                    delete = true;
                }
                invincitime--;
                // A return of 2 from the player collision ends the shot.
                if (CollisionRadiusPlayer(position, 8, 10f, owner) == 2)
                {
                    delete = true;
                }
                center.position = position;
                // Leaving the vertical bounds ends the shot unless it loops vertically, and
                // touching terrain ends it in any case.
                if (((position.Y < -10f) || (position.Y > playheight + 10)) && !loopvertically || TerrainCheckCamera(position))
                {
                    delete = true;
                }
                base.Update();
            }

            public override void Delete()
            {
                // Shortens the arms' lifetime to 1 and thins them, so the triangle vanishes right
                // after the shot.
                for (int i = 0; i < 3; i++)
                {
                    tri[i].deletetime = 1;
                    tri[i].laserwidth = 5f;
                }
                base.Delete();
            }

            /// <summary>
            /// Draws nothing itself, because the shape is made entirely of the tri and center
            /// particles.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font) { }

            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Invincibility blocks every hit except damage of 65530 or more.
                if (invincitime > 0 && damage < 65530)
                {
                    return DamageRet.Miss;
                }
                // A player reflector destroys the shot outright and records it as the collided
                // object.
                if (CheckCollisionInfo("playerreflector") > 0)
                {
                    delete = true;
                    collidedid = this;
                    return DamageRet.HitFull;
                }
                DamageRet result = base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                // On a kill, the centre particle swells and lingers for 40 frames alongside a zap
                // sound.
                if (hitpoints <= 0)
                {
                    Sound.Play("zap", 0.5f, 1f, true, position);
                    center.scaleadd = Vector2.One / 5f;
                    center.deletetime = 40;
                    center.deletespeed = 1f / 15f;
                }
                return result;
            }
        }
    }
}
