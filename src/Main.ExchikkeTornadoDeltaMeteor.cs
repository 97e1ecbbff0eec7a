/*
 * Defines four enemy shots as nested classes of Main: an icicle, a tornado that can also act as a
 * branching laser, a homing shot on a curved scripted path, and a meteor. Each overrides Update,
 * which runs once per frame to move the shot, spawn particles and sounds, and test hits.
 * isPlayerControlled picks the target side: CollisionRadiusPlayer for enemy shots,
 * CollisionRadiusEnemy for reflected or player shots. Update ends a shot by setting delete.
 * Tornadoes spawn child tornadoes that copy the parent's fields. The DrawSpecial methods each open
 * and close their own sprite batch and enemyEffect pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;

namespace kitty
{
    public partial class Main
    {
        public partial class ExchikkeIcicle : EnemyShot
        {
            public override void Update()
            {
                // Per-frame step factor. With speedpercent 1 and speedmult 1, the shot moves speed
                // times 5 each frame; speedpercent later climbs to at most 1.2.
                float speedp = speedpercent * 5 * speedmult;
                position += speed * speedp;
                if (frame % 4 == 0)
                {
                    // The drift of the sparkle shrinks with fadepercent, so a fading icicle sheds
                    // slower sparkles.
                    Vector2 offset = AngleToVector(RandAngle()) * 0.3f * fadepercent;
                    // The sparkle is skipped when Enemy.Randomized is set, but the freezing
                    // YolomoShot below is still spawned.
                    if (!Enemy.Randomized)
                        new Particle(position, offset, 2, 0.5f, 0, Color.White, color, 0, 40, 3);
                    if (freezes)
                    {
                        // The YolomoShot takes this shot's isPlayerControlled, so it hits the same
                        // side as the icicle.
                        YolomoShot y = new YolomoShot(40, position, offset, owner, 2, false);
                        y.isPlayerControlled = isPlayerControlled;
                    }
                }

                // Hits only while fully opaque. Once frame passes 180 and fadepercent drops by
                // 1/30, it no longer equals 1, so a fading icicle is harmless.
                if (fadepercent == 1)
                {
                    if (!isPlayerControlled)
                    {
                        if (!player.projectileimmune)
                            CollisionRadiusPlayer(position, 10, damage, owner);
                    }
                    else
                    {
                        // The freeze:300 tag is queued in collisioninfo before the enemy test. The
                        // last argument is the unit vector of the travel direction.
                        collisioninfo.Add("freeze:300");
                        CollisionRadiusEnemy(position, 10, reflectdamage, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed)));
                    }
                }
                // Distance covered since the last streak, in multiples of speed, so the next
                // streak can span exactly that path.
                movementsincelastparticle += speedp;
                particletime++;
                // Runs every third frame when the nearest player is within 150 units (22500 is 150
                // squared). Volume falls linearly with distance: at 75 units it is 0.5, played at
                // 0.4. Sound plays only while sounddisabletime is negative; it drops by one every
                // frame.
                if (frame % 3 == 0 && DistanceSq(position, GetNearestPlayer(position)) < 22500)
                {
                    float volume = 1 - Distance(position, GetNearestPlayer(position)) / 150;
                    if (volume > 0 && sounddisabletime < 0)
                    {
                        Sound.Play("shot4", volume * 0.8f, (float)rand.NextDouble(), true, position);
                    }
                }
                sounddisabletime--;
                // particletime resets to 0 and must exceed 4, so a streak appears every fifth
                // frame. It is centred between the old and new positions and stretched along that
                // segment. Example: 25 speed units at a speed length of 2 gives a 50-unit path and
                // an x scale of 50/56 ≈ 0.89.
                if (particletime > 4)
                {
                    Vector2 previousposition = position - speed * movementsincelastparticle;
                    float stretch = Distance(position, previousposition);
                    float angle = AngleTo(position, previousposition);
                    stretch /= 56;
                    new Particle((position + previousposition) / 2, Vector2.Zero, 5, 1, 1, new Color(255, 255, 255, 128), new Color(color, (byte)128), 0, 30, new Vector2(stretch, 0.2f * fadepercent), new Vector2(stretch, 0), angle, 3);
                    particletime = 0;
                    movementsincelastparticle = 0;
                }
                // speedpercent rises by accel and is capped at 1.2. On every frame it stays below
                // 1, barrierpierceframes is set to 1.
                speedpercent += accel;
                if (speedpercent > 1.2f)
                    speedpercent = 1.2f;
                if (speedpercent < 1)
                    barrierpierceframes = 1;
                frame++;
                // After frame 180, fadepercent drops by 1/30 each frame, so starting from 1 the
                // icicle is deleted 30 frames later.
                if (frame > 180)
                    fadepercent -= 1f / 30;
                if (fadepercent <= 0)
                    delete = true;
            }
            /// <summary>
            /// Starts its own camera-space batch, then the enemyEffect pass. The batch is ended
            /// before the pass and effect are closed.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                // f alternates between 0 and 1 every 4 frames, picking a 62x30 cell at x 257 or
                // 321. The vertical flip toggles every 8 frames, so all four looks repeat every 16
                // frames.
                int f = (frame % 8) / 4;
                SpriteEffects spriteEffects = SpriteEffects.None;
                if (frame % 16 < 8)
                {
                    spriteEffects = SpriteEffects.FlipVertically;
                }
                // Drawn 4 units back along angle. Its vertical scale follows fadepercent, so the
                // sprite thins as it fades.
                DrawBasicLooped(spriteBatch, shottexture, position - AngleToVector(angle) * 4, new Rectangle(256 + f * 64 + 1, 192 + graphicoffset, 62, 30), angle, new Vector2(1, fadepercent), Color.White, spriteEffects);
                spriteBatch.End();
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                base.Reflect(newshottype, reflectpoint);
                // The sprite angle is recomputed from the speed left by base.Reflect so the icicle
                // faces its new heading.
                angle = AngleTo(Vector2.Zero, speed);
            }
        }

        /// <summary>
        /// Has two modes, chosen by IsLaser. The first is a drifting tornado that fires
        /// ExchikkeShot pairs and, when super, bursts into four lasers. The second is a laser
        /// segment that stretches out, damages along its whole length, then splits once into two
        /// smaller lasers.
        /// </summary>
        public class ExchikkeTornado : EnemyShot
        {
            /// <summary>
            /// In laser mode this counts frames since spawn and times growth, splitting and
            /// deletion. In tornado mode it is compared modulo shotfreq. The constructor always
            /// replaces the initial 4.
            /// </summary>
            int shottimer = 4;
            /// <summary>
            /// Scales laser lifetime, reach and particles. Each split child is 0.15 smaller than
            /// its parent.
            /// </summary>
            public float size = 1;
            
            ParticleSp laser;
            public bool super;
            bool makesound = true;
            int frame;
            /// <summary>
            /// Frames between shot pairs in tornado mode. Update forces it to 10 when super.
            /// </summary>
            public int shotfreq = 20;
            /// <summary>
            /// A super tornado bursts once frame passes this value, even without touching terrain.
            /// </summary>
            public int explodeframes = 40;
            /// <summary>
            /// Multiplies how many points along the laser are tested for hits.
            /// </summary>
            public float collisionprecision = 1;
            public int lasergraphic;
            bool collided;
            bool isLaser;
            /// <summary>
            /// type is not used. Init runs after owner is set but before speed and position. In
            /// tornado mode, shottimer -1 marks the first update, and size 0 lets the tornado grow
            /// in.
            /// </summary>
            public ExchikkeTornado(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner, bool IsLaser)
            {
                isLaser = IsLaser;
                owner = Owner;
                Init();
                speed = spawnspeed;
                position = spawnposition;
                if (isLaser)
                {
                    shottimer = 0;
                }
                else
                {
                    shottimer = -1;
                    size = 0;
                }
            }
            public override void Init()
            {
                // Zero radius, set before base.Init. Hits come only from the explicit radius
                // checks in Update.
                collisionradius = 0;
                base.Init();
            }
            public override void Update()
            {
                frame++;
                if (isLaser)
                {
                    // Sound plays only on the first update (shottimer 0) and only if makesound.
                    // Volume is 0.5×size and pitch is 1−size, so smaller branches play quieter and
                    // higher.
                    if (makesound && shottimer == 0)
                    {
                        Sound.Play("laser4", size * 0.5f, 1 - size, true, position);
                    }
                    // The laser particle is created on the first update with both ends at the
                    // spawn point. Later only position2 follows the head, so the beam runs from
                    // the spawn point to the head. Particle density scales with size and is zero
                    // below 0.3.
                    if (laser == null)
                    {
                        laser = new ParticleSp(ParticleSpType.Laser);
                        laser.position = position;
                        laser.position2 = position;
                        laser.laserwidth = 1.5f;
                        laser.particlepercent *= size;
                        if (size < 0.3f)
                        {
                            laser.particlepercent = 0;
                        }
                        laser.endparticle = false;
                        laser.deletetime = brickheight;
                        laser.minlaserwidth = 0.3f;
                        if (isPlayerControlled)
                        {
                            laser.customlasercolor = true;
                            laser.colortarget = new Color((byte)0, (byte)255, (byte)0);
                        }
                        laser.graphics.Y += lasergraphic;
                    }
                    // Super enemy lasers shift hue each frame, and children copy frame, so a whole
                    // branching tree changes colour in step.
                    if (laser != null && super && !isPlayerControlled)
                    {
                        laser.customlasercolor = true;
                        laser.colortarget = HSV((float)frame / 60, 1, 1, 1);
                    }
                    // The head advances 0.8×speed per frame only while shottimer ≤ 20×size (21
                    // updates at size 1), then stays put.
                    if (shottimer <= 20 * size)
                    {
                        position += speed * 0.8f;
                        laser.position2 += speed * 0.8f;
                    }
                    //Collision
                    for (float i = 0f; i <= 1f; i += 0.2f / MathHelper.Max(size, 0.01f) / collisionprecision)
                    {
                        // The enclosing loop samples the beam from start to head in steps of
                        // 0.2/size/collisionprecision. At size 1 and precision 1 that is about six
                        // points; at size 0.55 it is about three. Max(size, 0.01) keeps the step
                        // finite when size is zero or below.
                        if (!isPlayerControlled)
                        {
                            if (!player.projectileimmune)
                            {
                                collisioninfo.Add("plasma:1");
                                CollisionRadiusPlayer(Vector2.Lerp(laser.position, laser.position2, i), 4, 15, owner);
                            }
                        }
                        else
                        {
                            collisioninfo.Add("plasma:1");
                            CollisionRadiusEnemy(Vector2.Lerp(laser.position, laser.position2, i), 10, 30, shotid, shottypes);
                        }
                    }
                    // a records whether the threshold was already passed before the increment, so
                    // the split fires only on the one frame shottimer first exceeds 30×size. At
                    // size 1 that is when it goes from 30 to 31.
                    bool a = shottimer > 30 * size;
                    shottimer++;
                    {
                        if (shottimer > 30 * size && !a && size > 0)
                        {
                            float dist = Distance(Vector2.Zero, speed);
                            // i = −1 and i = 1 make two children at the head, turned by ±0.65π
                            // from this heading, with the same speed length.
                            for (int i = -1; i <= 1; i += 2)
                            {
                                ExchikkeTornado t = new ExchikkeTornado(0, position, AngleToVector(AngleTo(Vector2.Zero, speed) + i * (float)Math.PI * 0.65f) * dist, owner, true);
                                // Sizes fall 1, 0.85, 0.7 … by 0.15 per generation. A branch whose
                                // size is not positive never splits, and it is deleted on its
                                // first update because 75×size ≤ 0 < shottimer.
                                t.size = size - 0.15f;
                                t.isPlayerControlled = this.isPlayerControlled;
                                t.shotid = this.shotid;
                                t.super = this.super;
                                t.frame = this.frame;
                                t.collisionprecision = this.collisionprecision;
                                t.lasergraphic = this.lasergraphic;
                                t.shottypes = this.shottypes;
                                // Only the i = 1 child can make sound, and only if this laser
                                // could. Each tree therefore plays one line of laser sounds.
                                if (i < 0 || !makesound)
                                {
                                    t.makesound = false;
                                }
                            }
                        }
                    }
                    // Lifetime is 75×size frames, about 75 at size 1 and about 41 at size 0.55. On
                    // deletion the beam particle is given 10 frames before it goes.
                    if (shottimer > 75 * size)
                    {
                        delete = true;
                    }
                    if (delete)
                    {
                        laser.deletetime = 10;
                    }
                }
                else
                {
                    // In tornado mode size eases toward 1 by a tenth of the gap each frame: 0,
                    // 0.1, 0.19, 0.271, and so on.
                    size += (1 - size) / 10;
                    // Culling uses the dominant axis of travel. Mostly vertical shots are bounded
                    // by playheight ±50, or by the camera view when loopvertically. Mostly
                    // horizontal shots lose wraparound and are removed outside 0..playwidth.
                    if (Math.Abs(speed.Y) > Math.Abs(speed.X))
                    {
                        if (!loopvertically)
                        {
                            if (position.Y < -50 || position.Y > playheight + 50)
                            {
                                delete = true;
                            }
                        }
                        if (loopvertically)
                        {
                            if (position.Y < -50 + cameray || position.Y > screenheight / camerazoom + cameray + 50)
                            {
                                delete = true;
                            }
                        }
                    }
                    else
                    {
                        wraparound = false;
                        if (position.X < 0 || position.X > playwidth)
                        {
                            delete = true;
                        }
                    }
                    if (shottimer < 0)
                    {
                        // The first update turns −1 into half a period. With shotfreq 20 the
                        // counter starts at 10 and is incremented below, so the first pair fires
                        // on the tenth update.
                        shottimer = shotfreq / 2;
                    }
                    if (!delete)
                    {
                        Color elementcolor;
                       {
                            // Element colour has four cases. Orzinav owners get random greenish
                            // tints. Super tornadoes cycle hue with frame. Other non-Exchikke
                            // owners derive a hue from type and enemytype plus slight jitter.
                            // Exchikke owners supply their own ElementColor.
                            if (owner is Orzinav)
                            {
                                elementcolor = new Color((float)rand.NextDouble(), 1f, (float)rand.NextDouble());
                            }
                            else
                            {
                                if (super)
                                {
                                    elementcolor = HSV((float)frame / 30, 1, 1, 1);
                                }
                                else
                                {
                                    if (!(owner is Exchikke))
                                    {
                                        elementcolor = HSV(owner.type * 0.8453f + owner.enemytype * 0.3538f + RandUnit() * 0.05f, 0.8f, 1, 1);
                                    }
                                    else
                                    {
                                        elementcolor = (owner as Exchikke).ElementColor(1.0f);
                                    }
                                }
                            }
                        }
                        position += speed;
                        if (super)
                        {
                            new Particle(position, Vector2.Zero, 0, 1, 0.5f, elementcolor, Color.TransparentWhite, RandUnit() * 2, 30);
                        }
                        float dir = AngleTo(Vector2.Zero, speed);
                        // Four particles orbit on an ellipse with radii 10×size and 40×size,
                        // turned to the heading. j is −1 for even shotid and +1 for odd shotid,
                        // which sets the spin direction; shotid also offsets the phase. Odd-index
                        // particles sit at 80% of the radius and are shorter-lived.
                        for (int i = 0; i < 4; i++)
                        {
                            int j = shotid % 2 * 2 - 1;
                            Vector2 ppos = AngleToVector(j * shottimer / 4f + shotid + (float)(i * Math.PI / 2)) * new Vector2(20f, 80f) * size / 2;
                            if (i % 2 == 1)
                                ppos *= 0.8f;
                            ppos = RotateVectorAroundPoint(ppos, Vector2.Zero, dir);
                            new Particle(position + ppos, Vector2.Zero, 2, i % 2 == 0 ? 1.5f : 0.8f, 0, Color.White, elementcolor, RandUnit() * 10, i % 2 == 0 ? rand.Next(25, 35) : rand.Next(5, 10)).draw = true;
                        }
                        ParticleTornado ptornado = new ParticleTornado(position, dir, 40, 1, elementcolor);
                        // Doubles the spawned ParticleTornado's extendmult.
                        ptornado.extendmult *= 2;
                        if (!isPlayerControlled)
                        {
                            if (!player.projectileimmune)
                                CollisionRadiusPlayer(position, 15, 5, owner);
                        }
                        else
                        {
                            CollisionRadiusEnemy(position, 10, 20, shotid, shottypes);
                        }
                        shottimer++;
                        if (super)
                            shotfreq = 10;
                        // Every shotfreq frames, two type-2 ExchikkeShots leave with local offsets
                        // (0, −y) and (0, +y), turned by the heading. y is 1.5×[0.5, 1.5), which
                        // is 0.75 to 2.25.
                        if (shottimer % shotfreq == 0)
                        {
                            Sound.Play("shot0", 0.6f, 1, true, position);
                            Sound.Play("shot2", 0.6f, 1, true, position);
                            ExchikkeShot s = new ExchikkeShot(2, position, RotateVectorAroundPoint(new Vector2(0, (float)(rand.NextDouble() + 0.5) * -1.5f), Vector2.Zero, dir), owner);
                            s.isPlayerControlled = isPlayerControlled;
                            ExchikkeShot s2 = new ExchikkeShot(2, position, RotateVectorAroundPoint(new Vector2(0, (float)(rand.NextDouble() + 0.5) * 1.5f), Vector2.Zero, dir), owner);
                            s2.isPlayerControlled = isPlayerControlled;
                        }
                        if (shottimer % 4 == 0) Sound.Play("shot2", 0.3f, 0.5f, true, position);
                        if (super)
                        {
                            // && binds tighter than ||. A super tornado sets collided when it is
                            // on terrain after frame 40 and not deleted, or on any frame past
                            // explodeframes. ShieldCollision can also set collided.
                            if (TerrainCheckCamera(position) && frame > 40 && !delete || frame > explodeframes)
                            {
                                collided = true;
                            }
                        }
                        if (collided)
                        {
                            // Burst: an inverted explosion effect and sounds, then four super
                            // lasers at 90° steps from the heading with speed 7 and default size
                            // 1. A ring of 50 particles cycles its hue input three times around
                            // the circle.
                            Main.InvertExplosion(0.5f, 20);
                            Sound.Play("shot4", 1, 0, true, position);
                            Sound.Play("konthetlaser", 1, 0, true, position);
                            for (int i = 0; i < 4; i++)
                            {
                                ExchikkeTornado t = new ExchikkeTornado(1, position, AngleToVector(MathHelper.ToRadians(i * 90)
                                    + dir) * 7, owner, true);
                                t.shotid = this.shotid;
                                t.isPlayerControlled = isPlayerControlled;
                                t.shottypes = shottypes;
                                t.super = true;
                            }
                            for (int i = 0; i < 50; i++)
                            {
                                float dir2 = (float)Math.PI * 2 * i / 50;
                                Color PColor2 = HSV(dir2 / ((float)Math.PI * 2) * 3, 1, 1, 1);
                                new Particle(position, AngleToVector(dir2) * 10, 0, 1, 0, Color.Lerp(PColor2, Color.White, 0.5f), new Color(PColor2, (byte)0), RandUnit() * 5, rand.Next(45, 50));
                            }
                            delete = true;
                        }
                    }
                }
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Empty; all of this shot's visuals come from particles and the laser particle.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Bounces the shot straight back. An existing beam turns green, the same colour
                // the laser branch gives player-controlled lasers.
                ReflectStraight(newshottype);
                if (laser != null)
                {
                    laser.customlasercolor = true;
                    laser.colortarget = new Color((byte)0, (byte)255, (byte)0);
                }
            }
            public override void ShieldCollision()
            {
                // A super shot backs up 30 units against its heading, sets collided and runs
                // Update at once, so a tornado bursts this frame clear of the shield. The laser
                // branch never reads collided; there the extra Update only advances the beam one
                // step.
                if (super)
                {
                    collided = true;
                    position -= AngleToVector(AngleTo(Vector2.Zero, speed)) * 30;
                    Update();
                }
                base.ShieldCollision();
            }
        }

        /// <summary>
        /// Homing shot whose motion adds a scripted path step from GetPosition to steering toward
        /// the nearest target. It leaves a trail made of beam segments, with a new one started
        /// every 10 frames.
        /// </summary>
        public class ExchikkeDeltaShot : EnemyShot
        {
            /// <summary>
            /// Frames since spawn; it drives the scripted path, steering strength and speed limits.
            /// Reflect sets it to 110.
            /// </summary>
            public int timer;
            float angle;
            /// <summary>
            /// Offset from the spawn point to the nearest player, taken at construction. The
            /// scripted path reaches it when timer equals timetarget.
            /// </summary>
            Vector2 target;
            ParticleSp lightning;
            public ExchikkeDeltaShot()
            {

            }
            /// <summary>
            /// type is not used, and spawnspeed only sets the starting bulge direction angle; speed
            /// is not assigned here.
            /// </summary>
            public ExchikkeDeltaShot(int type, Vector2 spawnposition, Vector2 spawnspeed, Enemy Owner)
            {
                owner = Owner;
                angle = AngleTo(Vector2.Zero, spawnspeed);
                position = spawnposition;
                Init();
                target = GetNearestPlayer(position) - position;
            }
            public override void Init()
            {
                collisionradius = 0;
                base.Init();
            }
            public override void Update()
            {
                // Colour follows shotid mod 3, and the trail uses the inverse of each channel.
                Color[] colorsetc = { new Color(255, 50, 128), new Color(128, 255, 128), new Color(255, 255, 128) };
                Color color = colorsetc[shotid % 3];
                int timetarget = 110;
                // Every 10 frames the current segment gets 30 frames to fade and a new one starts
                // at the shot. Owners with version 1 get a laser segment; a null owner or any
                // other version gets lightning.
                if (timer % 10 == 0)
                {
                    if (lightning != null)
                        lightning.deletetime = 30;
                    if (owner == null || owner.version != 1)
                        lightning = new ParticleSp(ParticleSpType.Lightning);
                    else
                    {
                        lightning = new ParticleSp(ParticleSpType.Laser);
                        lightning.endparticle = false;
                    }
                    lightning.customlasercolor = true;
                    lightning.colortarget = new Color(1 - (float)color.R / 255, 1 - (float)color.G / 255, 1 - (float)color.B / 255);
                    lightning.position = position;
                    lightning.position2 = position;
                    lightning.laserwidth *= 2;
                }
                // The path step between this frame and the next is added to speed here and removed
                // after base.Update. Everything in between sees the combined value, but the stored
                // speed keeps only steering and bounce changes.
                Vector2 offset = GetPosition(timetarget);
                // The bulge direction turns 0.04 rad per frame at first, 0.008 at timer 110, and
                // stops at timer 137.5, curling the path.
                angle += Math.Max(0, 0.1f - 0.08f * ((float)timer / timetarget)) * 0.4f;
                timer++;
                Vector2 offset2 = GetPosition(timetarget);
                speed += offset2 - offset;
                if (timer % 2 == 0)
                {
                    new Particle(position, Vector2.Zero, 2, 2, 2, Color.White, color, 0, 20, new Vector2(0.5f, 1), new Vector2(1, 0), angle + timer / 10f).draw = true;
                }
                // Steering lasts for the first 330 frames (three times timetarget).
                if (timer < timetarget * 3)
                {
                    List<Vector2> nearestpos = new List<Vector2>();
                    // Player shots choose among live, hostile, not-yet-hit, non-spawning,
                    // uncontrolled enemies. Enemy shots use the nearest player unless the player
                    // is controlling the owner.
                    if (isPlayerControlled)
                    {
                        foreach (Enemy e in enemies)
                        {
                            if (!e.invincible && !e.hitby.Contains(shotid) && !e.isFriendly && e.isEnemy && !e.spawning && !e.IsControlled())
                            {
                                nearestpos.Add(e.position);
                            }
                        }
                    }
                    else
                    {
                        if (player.enemycontrolling != owner)
                            nearestpos.Add(GetNearestPlayer(position));
                    }
                    {
                        // Picks the closest candidate within 5000 units, compared squared. With no
                        // candidates mindist stays at the limit and there is no steering.
                        int maxdist = 5000;
                        {
                            Vector2 nearpos = Vector2.Zero;
                            {
                                float mindist = maxdist * maxdist;
                                foreach (Vector2 v in nearestpos)
                                {
                                    float dist2 = Math.Abs(DistanceSq(v, position));
                                    if (dist2 < mindist)
                                    {
                                        mindist = dist2;
                                        nearpos = v;
                                    }
                                }
                                if (mindist < maxdist * maxdist)
                                {
                                    float dist = AngleTo(position, nearpos);
                                    // The pull toward the target grows with timer/timetarget,
                                    // capped at 2. An enemy shot gets 0.025 per frame at timer 55
                                    // and 0.1 from timer 220 on; player shots get double.
                                    if (isPlayerControlled)
                                        speed += AngleToVector(dist) * Math.Min((float)timer / timetarget, 2) * 0.1f;
                                    else
                                        speed += AngleToVector(dist) * Math.Min((float)timer / timetarget, 2) * 0.05f;
                                    // The speed cap shrinks from 12 to 6. At timer 110 it is 12 −
                                    // 0.7×6 = 7.8, and it reaches 6 at about timer 157.
                                    float speedmax = 12 - Math.Min((float)timer / timetarget * 0.7f, 1) * 6;
                                    if (DistanceSq(Vector2.Zero, speed) > speedmax * speedmax)
                                        speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * speedmax;
                                    if (timer > timetarget)
                                    {
                                        // After timetarget, a floor of 1.5 keeps the shot from
                                        // stalling near its target.
                                        float speedmin = 1.5f;
                                        if (DistanceSq(Vector2.Zero, speed) < speedmin * speedmin)
                                            speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * speedmin;
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    float s = 1f;
                    {
                        int size = 1;
                        if (!isPlayerControlled)
                        {
                            // Radius is 2. An enemy shot is deleted only when
                            // CollisionRadiusPlayer returns more than 1; a player shot is deleted
                            // on any nonzero return.
                            if (!player.projectileimmune && CollisionRadiusPlayer(position, 2 * size, 10.0f * s, owner) > 1)
                            {
                                delete = true;
                            }
                        }
                        else if (CollisionRadiusEnemy(position, 2 * size, reflectdamage, shotid, shottypes) != 0)
                        {
                            delete = true;
                        }
                        // Leaving the level removes the shot only after timetarget, so early loops
                        // off the edge are allowed.
                        if (!OnLevel(position, -10) && timer > timetarget)
                        {
                            delete = true;
                        }
                        if (lightning != null)
                        {
                            lightning.position2 = position;
                        }
                        base.Update();
                        // During the first 220 frames, and when not looping vertically, the shot
                        // bounces within 10 units of the top or bottom. target.Y flips too so the
                        // scripted path mirrors.
                        if (position.Y > playheight - 10 && timer < timetarget * 2 && !loopvertically)
                        {
                            speed.Y = -Math.Abs(speed.Y);
                            target.Y = -Math.Abs(target.Y);
                        }
                        if (position.Y < 10 && timer < timetarget * 2 && !loopvertically)
                        {
                            speed.Y = Math.Abs(speed.Y);
                            target.Y = Math.Abs(target.Y);
                        }
                        // Removes the path step added earlier; see the note at its addition.
                        speed -= offset2 - offset;
                        UnderwaterCheck(true);
                    }
                }
            }
            private Vector2 GetPosition(int timetarget)
            {
                // Offset from spawn at the current timer, with t = timer/timetarget. It is
                // t×target plus a bulge of up to 100 units along angle: sin(πt) while t < 1,
                // peaking at t = 0.5, then 2(t − 1), giving 100 at t = 1.5. The difference between
                // calls before and after timer++ is one frame's step.
                Vector2 pos = target * ((float)timer / timetarget);
                float inversify = (float)timer / timetarget;
                if (inversify < 1)
                    inversify = (float)Math.Sin((float)timer / timetarget * MathHelper.ToRadians(180));
                else
                {
                    inversify--;
                    inversify *= 2;
                }
                pos += inversify * AngleToVector(angle) * 100;
                return pos;
            }
            public override void Delete()
            {
                // Gives the trail segment 30 frames to fade instead of vanishing with the shot.
                if (lightning != null)
                    lightning.deletetime = 30;
                base.Delete();
            }
            /// <summary>
            /// Empty; visuals come from the spinning particles and the trail.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture)
            {
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // timer is set before base.Reflect so the reflected shot is already in the
                // post-target phase, with its bulge then realigned to the new heading.
                timer = 110;
                base.Reflect(newshottype, reflectpoint);
                angle = AngleTo(Vector2.Zero, speed);
            }
        }

        /// <summary>
        /// Falling meteor that caps its speed, trails fire, burns vines and hits within a radius
        /// set by size and sizepercent. Without hascollision it is a harmless grey decoy drawn in
        /// flickering tones.
        /// </summary>
        public class ExchikkeMeteor : EnemyShot
        {
            /// <summary>
            /// 0 or 1; selects the 256-wide column of meteortex.
            /// </summary>
            int graphic;
            float angle;
            float rotation;
            int frame;
            public float size;
            bool hascollision;
            Texture2D meteortex;
            /// <summary>
            /// Grows from 0 toward 1 by a tenth of the gap each frame, and scales drawing, the hit
            /// radius and the burn radius.
            /// </summary>
            float sizepercent;
            public ExchikkeMeteor(Texture2D tex, Vector2 spawnpos, Vector2 spawnspeed, Vector2 accel, bool hasCollision, Enemy Owner)
            {
                position = spawnpos;
                speed = spawnspeed;
                owner = Owner;
                meteortex = tex;
                hascollision = hasCollision;
                acceleration = accel;
                graphic = Main.rand.Next(0, 2);
                angle = RandAngle();
                // Spin is 0.5 to 1 with the sign of speed.X (zero when speed.X is 0). It is
                // applied as rotation/10 per frame, which is 0.05 to 0.1 rad.
                rotation = (1f + (float)rand.NextDouble()) * Math.Sign(speed.X) / 2;
                size = 0.7f;
                reflectdamage = 10;
                Init();

                // Spawning itself is the impact: it plays crash sounds and shakes the screen once
                // here.
                Sound.Play("crash", 1, 0f, true, position);
                Sound.Play("explode2", 1, -1f, true, position);
                Main.ShakeScreen(10, 5);

                float angle2 = AngleTo(Vector2.Zero, speed);
                for (int i = 0; i < 40; i++)
				{
                    float y = RandUnit();
					ParticleSp p = new ParticleSp(ParticleSpType.Fire);
					// Forty fire particles spread across the heading by y×40×size, with velocity
					// along negative local x turned by the heading.
					p.position = position + RotateVectorAroundPoint(new Vector2(0, y * 40) * size, Vector2.Zero, angle2);
					p.speed = RotateVectorAroundPoint(new Vector2((float)rand.NextDouble() * -10, y * 3) * size, Vector2.Zero, angle2);
					p.scale = Vector2.One * 2 * size;
					p.deletetime = Main.rand.Next(10, 20);
					// Spreads a further scale.Y of growth over each particle's lifetime.
					p.scaleadd = new Vector2(0f, p.scale.Y / p.deletetime);
					p.angle = AngleTo(Vector2.Zero, p.speed);
                }
            }
            public override void Update()
            {
                sizepercent += (1 - sizepercent) * 0.1f;
                position += speed;
                speed += acceleration;
                // Speed is capped at length 6 after acceleration is applied.
                if (DistanceSq(Vector2.Zero, speed) > 6 * 6)
                {
                    speed.Normalize();
                    speed *= 6;
                }
                // One trail particle per frame at a random point 100×size from the centre, moving
                // against speed, with its y scale set to shrink by its full height over its
                // lifetime.
                ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                p.position = position + AngleToVector(RandAngle()) * 100 * size;
                p.angle = AngleTo(Vector2.Zero, speed);
                p.speed = speed * -1;
                p.scale = new Vector2(2, 0.5f) * size;
                p.deletetime = Main.rand.Next(20, 30);
                p.scaleadd.Y = -p.scale.Y / p.deletetime;
                p.angle = AngleTo(Vector2.Zero, speed);
                if (!hascollision)
                    p.color = new Color((byte)128, (byte)128, (byte)128);
                // Every 10 frames a colliding meteor burns vines in its current radius and sheds a
                // large fire puff. Flame volume is full within 200 units of the nearest player and
                // zero beyond 700 (0.5 at 450). A brickheight-based bonus applies while frame <
                // brickheight; the total is capped at 1 and scaled by 0.3.
                if (frame % 10 == 0 && hascollision)
                {
                    BurnVines(position, 90 * size * sizepercent);
                    ParticleSp p2 = new ParticleSp(ParticleSpType.Fire);
                    p2.position = position;
                    p2.angle = AngleTo(Vector2.Zero, speed);
                    p2.speed = size * speed * -1 + AngleToVector(RandAngle()) / 4;
                    p2.scale = new Vector2(5, 5) * size;
                    p2.deletetime = Main.rand.Next(10, 20);
                    p2.angle = AngleTo(Vector2.Zero, speed);
                    p2.deletespeed /= size;
                    p2.layer = 0;
                    float dist = Distance(position, GetNearestPlayer(position));
                    float volume = 1 - MathHelper.Clamp((dist - 200) / 500, 0, 1);
                    volume += (float)Math.Max(((float)brickheight - frame) / 60, 0) / 2;
                    volume = Math.Min(volume, 1);
                    if (volume > 0)
                    {
                        // The sound is placed at the meteor's X but the nearest player's Y.
                        Sound.Play("flame", volume * 0.3f, (float)Main.rand.NextDouble() - 1, true, new Vector2(position.X, GetNearestPlayer(position).Y));
                    }
                }
                angle += rotation / 10;
                // Hit radius is 90×size×sizepercent, so 63 at the default size 0.7 once fully
                // grown. Player-side hits queue burn:300 first.
                if (hascollision)
                {
                    if (!isPlayerControlled)
                    {
                        if (!player.projectileimmune)
                            CollisionRadiusPlayer(position, (int)(90 * size * sizepercent), 15, owner);
                    }
                    else
                    {
                        collisioninfo.Add("burn:300");
                        CollisionRadiusEnemy(position, (int)(90 * size * sizepercent), reflectdamage, shotid, shottypes, false, 0.5f, AngleToVector(AngleTo(Vector2.Zero, speed)));
                    }
                }
                frame++;
                // && binds tighter than ||. The meteor is removed below playheight + 128, or above
                // −128 while not moving downward.
                if (position.Y > playheight + 128 || position.Y < -128 && speed.Y <= 0)
                {
                    delete = true;
                }
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();

                // A colliding meteor draws two layers from rows at y 1 and y 257. The base pulses
                // between white and a tint with sin(frame/5), and the overlay alternates tints
                // every 3 frames. A decoy draws one layer that switches tint every 4 frames.
                // Player-controlled meteors use their own tint set.
                if (hascollision)
                {
                    Color color;
                    if (isPlayerControlled)
                        color = new Color((byte)255, (byte)0, (byte)255, (byte)0);
                    else
                        color = new Color((byte)255, (byte)0, (byte)0, (byte)0);
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 1, 254, 254), angle, Vector2.One * size * sizepercent, Color.Lerp(Color.White, color, (float)(Math.Sin((double)frame / 5) * 0.5 + 0.5)));
                    if (isPlayerControlled)
                        color = frame % 6 < 3 ? new Color((byte)255, (byte)0, (byte)100, (byte)0) : new Color((byte)255, (byte)0, (byte)255, (byte)0);
                    else
                        color = frame % 6 < 3 ? new Color((byte)255, (byte)100, (byte)0, (byte)0) : new Color((byte)255, (byte)0, (byte)0, (byte)0);
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 257, 254, 254), angle, Vector2.One * size * sizepercent, color);
                }
                else
                {
                    Color color;
                    if (isPlayerControlled)
                        color = frame % 8 < 4 ? new Color((byte)0, (byte)0, (byte)0, (byte)180) : new Color((byte)180, (byte)0, (byte)128, (byte)200);
                    else
                        color = frame % 8 < 4 ? new Color((byte)0, (byte)0, (byte)0, (byte)180) : new Color((byte)180, (byte)0, (byte)0, (byte)200);
                    DrawBasicLooped(spriteBatch, meteortex, position, new Rectangle(graphic * 256 + 1, 1, 254, 254), angle, Vector2.One * size * sizepercent, color);
                }

                spriteBatch.End();
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
            }
            public override void Reflect(int[] newshottype, Vector2 reflectpoint)
            {
                // Reflection only sends the meteor straight back; its angle, spin and acceleration
                // are kept.
                ReflectStraight(newshottype);
            }
        }
    }
}
