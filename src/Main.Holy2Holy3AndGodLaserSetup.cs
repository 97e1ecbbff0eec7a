/*
 * Three special shots, each usable by the player or by an enemy owner. Holy2 picks a free spot
 * near its origin, spawns one Holy2Sub there with a burst of particles, and removes itself at
 * once. Holy2Sub waits out a delay, then flies and curves toward targets while damping its own
 * speed, dealing radius damage and leaving a trail until its speed factor drops below zero. Holy3
 * is a wide, short-lived beam that hits along a line of points across its direction and clears
 * shots it passes over. GodLaser's constructor registers the shot with the player, loads the
 * textures and sounds, and sets its aim.
 */
namespace kitty
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    public partial class Main : Game
    {
        public partial class Holy2 : PlayerShot
        {
            /// <summary>
            /// Holy2 only exists to place and launch one Holy2Sub; it marks itself deleted before
            /// its first update.
            /// </summary>
            public override void Init()
            {
                base.Init();

                // enemy init
                if (e != null)
                {
                    // With an enemy owner, the spawn point and direction come from basepos and
                    // baseangle instead of whatever base.Init set.
                    position = basepos;
                    angle = baseangle;

                }
                rand.NextDouble(); // JUST TO GENERATE SEEDS!

                Vector2 shootpos = position;
                // no overlapping shot


                bool overlapping = true;
                // Tries up to 1000 random points 50 to 99 units from the origin (25 to 49.5 with
                // an enemy owner) and accepts the first point with no Holy2Sub within 50 units. If
                // all 1000 tries fail, the last candidate is used anyway.
                for (int i = 1000; overlapping && i > 0; i--)
                {
                    overlapping = false;
                    shootpos = AngleToVector(RandAngle()) * rand.Next(50, 100);
                    if (e != null)
                    {
                        shootpos /= 2;
                    }
                    shootpos += position;
                    for (int j = 0; j < enemyshots.Count(); j++)
                    {
                        // Compares squared distance against 50 * 50 = 2500 to avoid a square root.
                        if (enemyshots[j] is Holy2Sub && DistanceSq(enemyshots[j].position, shootpos) < (50 * 50))
                        {
                            overlapping = true;
                        }
                    }
                }
                // The child starts with speed 15 along the aim and a 40-frame delay before it
                // launches; the enemy owner, or null for the player, is passed on and later
                // decides how it behaves.
                ret = new Holy2Sub(shootpos, AngleToVector(angle) * 15f, 40, e);

                ret.shottypes = originalshottypes;
                var nparticle = 10;
                var particleangle = RandAngle();
                // Ten streaks spaced 36 degrees apart, all rotated by one random offset, mark
                // where the child appeared.
                for (int i = 0; i < nparticle; i++)
                {
                    Vector2 spd = AngleToVector(i * pi * 2 / nparticle + particleangle) * 5f;
                    new Particle(shootpos, spd, 2, 3, 3, Color.White, new Color(0, 1, 0), 0f, 10, new Vector2(1, .2f), new Vector2(1, 0), AngleTo(Vector2.Zero, spd));
                }
                delete = true;
            }
        }

        /// <summary>
        /// A delayed homing bolt: it sits still while its delay counts down, launches on the frame
        /// the delay reaches zero, and then uses the negative delay as its age.
        /// </summary>
        public class Holy2Sub : EnemyShot
        {
            /// <summary>
            /// Positive while waiting; 0 on the launch frame; negative afterward, where minus delay
            /// is the number of frames since launch.
            /// </summary>
            int delay;
            /// <summary>
            /// Per-shot turning bias, drawn once in the constructor: in [-2, 2) for the player and
            /// [-0.5, 0.5) for enemies.
            /// </summary>
            float randomrot;
            /// <summary>
            /// Particles that are moved along with the shot each frame so they stay attached to it.
            /// </summary>
            List<Particle> list = new List<Particle>();

            public Holy2Sub(Vector2 pos, Vector2 spd, int delay, Enemy e)
            {
                owner = e;
                position = pos;
                speed = spd;
                this.delay = delay;
                // Init runs before isPlayerControlled is set, so any code reached from Init sees
                // the field's earlier value.
                Init();
                isPlayerControlled = (e == null);
                // Example: NextDouble 0.75 gives (0.75 * 2 - 1) * 2 = 1.0, then 0.25 for an enemy
                // shot.
                randomrot = ((float)(rand.NextDouble() * 2 - 1)) * 2;
                if (!isPlayerControlled)
                {
                    randomrot /= 4;
                }

                var col = new Color(0.5f, 1f, 0.3f);
                var p = new Particle(position, Vector2.Zero, 3, 0, 2, Color.White, col, 0, 5, Vector2.One, Vector2.One);
                p.draw = true;
                p = new Particle(position, Vector2.Zero, 11, 0, 2, Color.Black, col, 0, 5, new Vector2(1.1f), new Vector2(1.1f), 0, 5);
                p.draw = true;

                Sound.Play("shot1", 1f, 1, true, position);
            }

            public override void Update()
            {
                var col = new Color(0.5f, 1f, 0.3f);

                // Waiting phase: on even delay values it adds a pair of particles with random
                // drift to the attached list, then counts down.
                if(delay>0)
                {
                    if(delay%2==0)
                    {
                        var dirvec = AngleToVector(RandAngle());
                        var p = new Particle(position, dirvec, 4, 0, 1, Color.White, col, 0, 5, Vector2.One, Vector2.One);
                        p.draw = true;
                        list.Add(p);
                        p = new Particle(position, dirvec, 12, 0, 1.5f, Color.Black, col, 0, 5, new Vector2(1.1f), new Vector2(1.1f), 0, 5);
                        p.draw = true;
                        p.colorbias = 0.4f;
                        list.Add(p);
                    }
                    delay--;

                    // Speed is zeroed only for the duration of base.Update and then restored, so
                    // the base update sees a still shot while the launch velocity is kept for
                    // later.
                    var oldspeed = speed;
                    speed = Vector2.Zero;
                    base.Update();
                    speed = oldspeed;
                    return;
                }
                // Runs once, on the launch frame: plays the launch sounds and, for the player,
                // turns the stored velocity toward a homing target minus a third of randomrot.
                if (delay == 0)
                {
                    Sound.Play("pulse", 0.3f, 1, true, position);
                    Sound.Play("laser1", 1f, 1, true, position);
                    Sound.Play("laser1", 1f, 0.9f, true, position);
                    if (isPlayerControlled)
                    {
                        speed = RotateVectorAroundPoint(speed, Vector2.Zero,  PlayerShot.HomingAngle(position, AngleTo(Vector2.Zero, speed), 1.5f, 300, shotid) - randomrot / 3);
                    }
                    var nparticle = 10;
                    var baseangle = RandAngle();
                    for (int i = 0; i < nparticle; i++)
                    {
                        Vector2 tspd = AngleToVector(i * pi * 2 / nparticle + baseangle) * 10;
                        // Each burst streak gets an extra 10 units along the flight direction, so
                        // the ring of ten is pushed forward.
                        tspd += AngleToVector(AngleTo(Vector2.Zero, speed))*10;
                        new Particle(position, tspd, 2, 5, 5, Color.White, new Color(0, 1, 0), 0f, 10, new Vector2(1, .2f), new Vector2(1, 0), AngleTo(Vector2.Zero, tspd));
                    }
                }
                // fc is 0 on the launch frame and grows by one each frame after it.
                int fc = -delay;
                delay--;

                

                var oldpos = position;


                // per falls from 1 at launch to 0 at fc = 60; at fc = 61 it is about -0.017 and
                // the shot is deleted at the end of that update. Example: fc = 30 gives per = 0.5.
                var per = 1 - (fc / 60f);
                var rot = 0f;
                if (isPlayerControlled)
                {
                    // Homing with id -1; a result of exactly 0 is treated as no target, and the
                    // shot then just curls by randomrot.
                    rot = PlayerShot.HomingAngle(position, AngleTo(Vector2.Zero, speed), 3f, 300f, -1);
                }
                if (rot == 0f)
                {
                    rot = randomrot;
                }
                else
                {
                    // With a target, the turn starts as pure randomrot (per = 1) and moves
                    // linearly toward the homing turn as per falls.
                    rot = MathHelper.Lerp(rot, randomrot, per);
                }

                // Turn strength grows with age: per = 1 scales rot by 0.03, per = 0 by 0.15, and
                // per = 0.5 by 0.09.
                speed = RotateVectorAroundPoint(speed, Vector2.Zero, rot * MathHelper.Lerp(0.15f, .03f, per));

                // Speed is scaled by per only during base.Update, so the shot slows to a stop by
                // fc = 60 while the stored velocity keeps its full length for the turn math.
                var ospeed = speed;
                speed*=per;
                base.Update();
                speed = ospeed;

                // Moves every attached particle by this frame's displacement. The list is never
                // trimmed here, so it grows by two particles each frame.
                foreach (var item in list)
                {
                    item.position += position - oldpos;
                }

                // The trail is placed halfway between the old and new positions, scaled along its
                // length by 0.05 of the distance moved, and pointed back toward the old position.
                var trail = Distance(position, oldpos) * 0.05f;
                var traila = AngleTo(position, oldpos);

                // Trail thickness is full while per is at least 1/3 and then thins; per = 0.2
                // gives 0.6.
                var trailmul = MathHelper.Clamp(per * 3, 0f, 1f);
                var prtcl = new Particle((position + oldpos) / 2, Vector2.Zero, 4, 1, 1, Color.White, col, 0, 30, new Vector2(trail, .1f * trailmul), new Vector2(trail, 0), traila);
                prtcl.draw = true;
                prtcl = new Particle((position + oldpos) / 2, Vector2.Zero, 12, 1, 1, Color.Black, col, 0, 30, new Vector2(trail + .1f, .4f * trailmul), new Vector2(trail, 0), traila, 5);
                prtcl.draw = true;

                var tar = AngleToVector(RandAngle());
                prtcl = new Particle(position, tar, 4, 0, 1, Color.White, col, 0, 5, Vector2.One, Vector2.One);
                prtcl.draw = true;
                list.Add(prtcl);
                prtcl = new Particle(position, tar, 12, 0, 1.5f, Color.Black, col, 0, 5, new Vector2(1.1f), new Vector2(1.1f), 0, 5);
                prtcl.draw = true;
                prtcl.colorbias = 0.4f;
                list.Add(prtcl);

                var dmgret = DamageRet.Miss;

                // Enemy-owned bolts deal 20 / 2 = 10 damage instead of 20.
                var dmgreduction = 1;
                if(!isPlayerControlled)
                {
                    dmgreduction = 2;
                }
                // The godlaser tag is added just before the enemy collision call, which receives
                // the hit direction from the old to the new position.
                collisioninfo.Add("godlaser:1");
                dmgret = CollisionRadiusEnemy(position, 15, 20 / dmgreduction, shotid, shottypes, true, 1, AngleToVector(AngleTo(oldpos, position)),1,true,isPlayerControlled ? null : owner, owner is Aekros ? typeof(Ulsev) : null);
                if (!isPlayerControlled)
                {
                    // For an enemy bolt, a player collision result of 2 is treated the same as a
                    // full enemy hit, so it triggers the heavy effects below.
                    if (Main.CollisionRadiusPlayer(position, 15, 10, owner) == 2)
                    {
                        dmgret = DamageRet.HitFull;
                    }
                }

                if (dmgret!=DamageRet.Miss)
                {
                    // Any hit plays a shine and a laser sound; only a full hit adds the
                    // lower-pitched sounds, a one-frame freeze, screen shake and an explosion.
                    if (dmgret == DamageRet.HitFull)
                    {
                        Sound.Play("shine", 1f, 0.6f);
                        Sound.Play("explode", 1f, 0.8f);
                    }
                    Sound.Play("shine", 1f, 1);
                    Sound.Play("laser1", 1, 0);
                    if (dmgret == DamageRet.HitFull)
                    {
                        FreezeForFrames(1);
                        ShakeScreen(10, 5);
                        BigExplosion(position, 10, 0.4f, 0.05f, col);
                    }

                    // Three hit rings with lifetimes 5, 13 and 21 frames.
                    for (int i = 0; i < 3; i++)
                    {
                        Particle p = new Particle(position, Vector2.Zero, 4, 1, 3, Color.White, new Color(col, 0), 0, 5 + i * 8);
                        p.draw = true;
                        p.isHitEffect = true;
                        p.colorbias = 0.4f;
                    }
                }

                // Only the speed factor ends the bolt; the empty override below removes the
                // reaction the base class would have when the shot leaves the screen.
                if(per<0)
                {
                    delete = true;
                }
            }

            public override void OnOffScreenDelete()
            {

            }
        }

        /// <summary>
        /// A broad beam that moves forward, widens over its first 10 frames, fades over 10 frames
        /// from fadestart, and is deleted once fully faded.
        /// </summary>
        public class Holy3 : PlayerShot
        {
            bool isPlayer;
            Enemy owner;
            int timer;
            Vector2 basepos;
            float baseangle;
            List<Particle> list = new List<Particle>();
            /// <summary>
            /// The player constructor does not call Init itself; the enemy constructor does, after
            /// storing the spawn point and angle.
            /// </summary>
            public Holy3(Player p)
            {
                isPlayer = true;
                originalshottypes = new int[] { 28 };
            }

            public Holy3(Enemy e, Vector2 position, float angle)
            {
                basepos = position;
                baseangle = angle;
                owner = e;
                isPlayer = false;
                deletewhenoffscreen = false;
                ownedbyenemy = true;
                originalshottypes = new int[] { 28 };
                Init();
            }

            /// <summary>
            /// The two pierce flags are set before base.Init is called.
            /// </summary>
            public override void Init()
            {
                piercebarriers = true;
                piercedefense = true;
                base.Init();


                // enemy init
                if (!isPlayer)
                {
                    position = basepos;
                    angle = baseangle;
                    
                }

                var col = new Color(.3f, .3f, 1);
                var rotvec = AngleToVector(angle + MathHelper.PiOver2);
                // Ten particles fan out sideways from the origin. mov = i - sign(i) maps i = ±1 to
                // 0 and i = ±5 to ±4, so the two innermost particles share the center.
                for (int i = -5; i <= 5; i++)
                {
                    if (i != 0)
                    {
                        var mov = i - Math.Sign(i);

                        var p = new Particle(position, rotvec * mov * 4 + AngleToVector(angle), 4, 1, 1, Color.White, col, 0, rand.Next(10,20), new Vector2(1, 1), new Vector2(0, 1),angle);
                        p.draw = true;
                    }
                }
                BigExplosion(position, 10,0.5f, 0.2f, col);
                ShakeScreen(20, 10);
                Sound.Play("shine", 1, -0.4f, true, position);
                Sound.Play("laser5", 1, 1f, true, position);
                Sound.Play("shing", 1, 1, true, position);
                Sound.Play("sun", 0.3f, 0.9f, true, position);
                var nparticle = 15;
                var particleangle = RandAngle();
                for (int i = 0; i < nparticle; i++)
                {
                    Vector2 spd = AngleToVector(i * pi * 2 / nparticle + particleangle) * 20f;
                    spd += AngleToVector(angle) * 10;
                    new Particle(position, spd, 2, 5, 5, Color.White, new Color(0, 0, 1), 0f, 10, new Vector2(1, .2f), new Vector2(1, 0), AngleTo(Vector2.Zero, spd));
                }
            }

            public override void Update()
            {
                // Damage is zeroed every frame; hits below pass their damage straight to the
                // collision calls.
                damage = 0;
                var col = new Color(.3f, .3f, 1);
                var oldpos = position;
                base.Update();
                float extraspd = 1;
                // Enemy beams move 1.7 times faster: 4.5 units per frame for the first 20 frames,
                // then 1.
                if(!isPlayer)
                {
                    extraspd = 1.7f;
                }
                if(timer < 20)
                {
                    position += AngleToVector(angle) * 4.5f * extraspd;
                }
                else
                {
                    position += AngleToVector(angle) * 1 * extraspd;
                }
                foreach (var item in list)
                {
                    item.position += position - oldpos;
                }
                timer++;
                // Width factor ramps linearly over the first 10 frames; timer 5 gives 0.5.
                var laserwidth = MathHelper.Clamp(timer / 10f, 0, 1);
                float fadestart;
                if (isPlayer)
                {
                    fadestart = 40f;
                }
                else
                {
                    fadestart = 120f;
                }
                // Player beams fade from timer 40 to 50, enemy beams from 120 to 130. Example:
                // player, timer 45 gives fade 0.5; timer 50 gives 0 and the beam is deleted before
                // any collision runs.
                var fade = 1f - MathHelper.Clamp(timer - fadestart, 0f, 10f) / 10f;
                if (fade < 0.01f)
                {
                    delete = true;
                    return;
                }
                var poslist = new List<Vector2>();
                // Thirteen collision points from -6 to 6 steps of 18 * laserwidth units,
                // perpendicular to the beam, so the full line spans 216 units at full width.
                var width = AngleToVector(angle + MathHelper.PiOver2) * 18 * laserwidth;
                for (int i = -6; i <= 6; i++)
                {
                    // The tags are added for each point and cleared at the end of that same
                    // iteration, so each collision call sees only its own point's tags.
                    collisioninfo.Add("hittime:60");
                    collisioninfo.Add("slice:1");
                    collisioninfo.Add("godlaser:1");
                    // Only enemy beams test the player; a result of 2 records the point for hit
                    // effects.
                    if(!isPlayer && CollisionRadiusPlayer(position + width * i, 15, 15, owner)==2)
                    {
                        
                        poslist.Add(position + width * i);
                    }
                    // Damage is halved by integer division whenever owner is set: 65 / 2 = 32.
                    int dmgred = 1;
                    if (owner != null)
                    {
                        dmgred = 2;
                    }

                    if (CollisionRadiusEnemy(position + width * i, 15, 65 / dmgred, shotid, originalshottypes, piercedefense, 5, AngleToVector(angle), 3, false, owner, owner is Aekros ? typeof(Ulsev) : null) == DamageRet.HitFull)
                    {
                        poslist.Add(position + width * i);
                    }
                    collisioninfo.Add("kick:1");
                    // The kick tag is added after the enemy hit test, so only this shot-clearing
                    // call sees it.
                    DeleteShotsInCircle(position + width * i, 15, !isPlayer, false,true, false, true);
                    collisioninfo.Clear();
                }
                var width2 = AngleToVector(angle + MathHelper.PiOver2) * 0.65f * laserwidth;
                // Edge particles sit at move = 1 or 2 steps on each side. A side is skipped on
                // frames where timer % 3 equals its move, so move 1 is skipped at timer 4 and move
                // 2 at timer 5.
                for (int i = -3; i <= 3; i++)
                {
                    if (i != 0)
                    {
                        int move = i - Math.Sign(i);
                        if (timer % 3 != Math.Abs(move))
                        {
                            var tmover = AngleToVector(angle) * -2 * Math.Abs(move);
                            var thang = AngleToVector(angle) * 5 * RandUnit();
                            tmover = AngleToVector(angle) * RandUnit();
                            tmover += thang / -10;
                            // Sideways offset is 0.65 * 50 = 32.5 units per move step at full
                            // width, and each particle drifts outward by 8 * 0.65 * laserwidth
                            // units per frame.
                            var p = new Particle(position + width2 * move * 50 + thang, width2 * Math.Sign(i) * 8 + tmover, 4, 1, 1, Color.Lerp(col, Color.White, 0.5f), col, 0, 10, new Vector2(.5f, .5f * fade), new Vector2(0, 1), angle);
                            p.draw = true;
                            list.Add(p);
                            for (int k = 0; k < 2; k++)
                            {
                                var glow = new Particle(position + width2 * move * 50 + thang, width2 * Math.Sign(i) * 8 + tmover, 12, 1, 1, Color.Black, col, 0, 10, new Vector2(.7f, .5f * fade + .2f), new Vector2(0, 1.2f), angle, 4);
                                glow.colorbias = 0.3f;
                                glow.draw = p.draw;
                                list.Add(glow);
                            }
                        }
                    }

                }
                for (int i = 0; i < 2; i++)
                {
                    var randomvec = new Vector2(RandUnit() * 20 * fade, 180 * RandUnit());
                    randomvec = RotateVectorAroundPoint(randomvec, Vector2.Zero, angle);
                    // Backward drift shrinks linearly and reaches 0 at timer = fadestart + 10, the
                    // frame the beam is deleted.
                    var p = new Particle(position + randomvec, AngleToVector(angle) * -5 * (1f - (timer / (fadestart + 10f))), 4, 0.5f, 0, Color.White, col, 0, 10, Vector2.One, Vector2.One, angle, 0);
                    p.draw = true;
                    p = new Particle(position + randomvec, AngleToVector(angle) * -5 * (1f - (timer / (fadestart + 10f))), 4, 0.19f, 0, Color.White, col, 0, brickheight, Vector2.One, Vector2.One, angle, 0);
                    p.colorbias = 2f;


                }

                // A streak along the beam is added on odd frames only.
                if (timer % 2 == 1)
                {
                    var p = new Particle(position, Vector2.Zero, 4, 6, 6, Color.White, col, 0, 6, new Vector2(0, 1), new Vector2(.05f, 1), angle);
                    p.draw = true;
                    list.Add(p);
                }
                // Frame-wide effects play once however many points were hit, with the explosion
                // only at the first recorded point; the per-point bursts repeat for each point.
                if (poslist.Count() > 0)
                {
                    Sound.Play("shine", 1f, 0.8f);
                    Sound.Play("explode2", 1f, 0.8f);
                    Sound.Play("laser1", 1f, 0f);
                    Sound.Play("shing", 1, 0f);
                    FreezeForFrames(7);
                    ShakeScreen(20, 5);
                    BigExplosion(poslist[0], 10, 0.4f, 0.5f, col);
                    foreach (Vector2 a in poslist)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            var p = new Particle(a, Vector2.Zero, 4, 2, 6, Color.White, new Color(col, 0), 0, 10+i*10);
                            p.draw = true;
                            p.isHitEffect = true;
                            p.colorbias = 0.4f;
                        }

                        for (int i = 0; i < 30; i++)
                        {
                            float angle = RandAngle();
                            Particle p = new Particle(a, AngleToVector(angle) * RandUnit() * 20, 4, 4, 4, Color.White, col, 0, rand.Next(10, 20), new Vector2(1, .1f), new Vector2(1, 0), angle);
                            p.draw = true;
                            p.isHitEffect = true;
                            p.colorbias = 0.4f;
                        }
                    }
                }
            }

            /// <summary>
            /// Empty override: this shot does nothing of its own when a collision is reported.
            /// </summary>
            public override void Collision(bool isenemy)
            {

            }
        }
        

        public partial class GodLaser : PlayerShot
        {
            /// <summary>
            /// Starts at -1 in the constructor.
            /// </summary>
            public int frame;
            int totalframe;
            /// <summary>
            /// Starts at Step.chargeup.
            /// </summary>
            public Step step;

            Texture2D spellcircles;
            float percent;
            float spellcircleangle;

            RenderTarget2D target;

            List<Particle3D> tentacles;


            public Font font;
            public float playermovespeed =1;
            /// <summary>
            /// Set to 50 units above the player's center Y when the shot is created.
            /// </summary>
            public float playerlock;

            Particle3D[] laser;
            float laserwidthtotal;
            float[] laserwidths;

            public float bgpercent;

            float shakeangle;
            SoundEffect[] sounds;


            public bool isFinishingBlow;

            public Aekros aekroscore;

            public Vector2 clashpoint;
            /// <summary>
            /// The shot registers itself on the player as aekrossuper and turns on allaekrosrings
            /// as soon as it is constructed.
            /// </summary>
            public GodLaser()
            {
                // The render target matches the screen size.
                target = new RenderTarget2D(device, screenwidth, screenheight, 1,SurfaceFormat.Bgr32);
                piercebarriers = true;
                piercedefense = true;
                timeslowimmune = true;
                overridedraw = true;
                deletewhenoffscreen = false;
                player.allaekrosrings = true;
                player.aekrossuper = this;
                playerlock = player.positioncenter().Y - 50;
                // If several Aekros enemies exist, the last one in the list supplies the texture
                // and sounds; the static versions are used only when no Aekros is found.
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i] is Aekros r)
                    {
                        spellcircles = r.GetSpellTexture();
                        sounds = r.GetSounds();
                    }
                }
                if (spellcircles == null)
                {
                    spellcircles = Aekros.GetSpellTextureStatic();
                }
                if (sounds == null)
                {
                    sounds = Aekros.GetSoundsStatic();
                }

                // Four beam strips, all using the spell circle texture with additive blending.
                laser = new Particle3D[4];
                for (int i = 0; i < 4; i++)
                {
                    laser[i] = new Particle3D(spellcircles, PrimitiveType.TriangleStrip, SpriteBlendMode.Additive, 0, Color.White, false);
                }
                spellcircleangle = 0;
                step = Step.chargeup;
                frame = -1;
                tentacles = new List<Particle3D>();
                originalshottypes = new int[0];
                // Init runs before the aim is computed below, so the angle assigned after it is
                // the one the shot keeps.
                Init();

                angle = MathHelper.ToRadians(player.shootangle);
                var lookvector = AngleToVector(angle);

                float xdir;
                // A near-vertical aim, with a horizontal component under ToRadians(30) (about
                // 0.52), takes its side from player.direction; otherwise the sign of the aim's X
                // is used.
                if (Math.Abs(lookvector.X) < MathHelper.ToRadians(30))
                {
                    xdir = player.direction;
                }
                else
                {
                    xdir = Math.Sign(lookvector.X);
                }
                // Bends the aim 30% toward horizontal on the chosen side. Example: look (0.6, 0.8)
                // with xdir 1 becomes (0.72, 0.56) before being turned back into an angle.
                lookvector = Vector2.Lerp(lookvector, new Vector2(xdir, 0), 0.3f);
                angle = AngleTo(Vector2.Zero, lookvector);
            }
        }
    }
}
