/*
 * Drives three player attacks. The remote light tripwire runs one update per frame: it wraps its
 * portals and its position around the play area, spawns visual effects, and for wiretype 1 pulls
 * particles and enemies toward its centre. It then samples points every 10 units along the wire to
 * damage enemies, and it deletes itself once remainingtime drops below zero. The aurora star draws
 * a ten-segment star of laser particles that grows over about 20 frames, damages along each
 * segment and fades out between frames 30 and 45. The sword constructor chooses the swing's style
 * from the first matching weapon flag, then sets player animations, cooldown and locked frames.
 */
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
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {		
        public partial class RemoteLightTripwire : PlayerShot
        {
            /// <summary>
            /// Per-frame tick. Most effects are keyed to remainingtime modulo a period, so each one
            /// fires on a fixed beat. The counter is decremented once, at the very end.
            /// </summary>
            public override void Update()
            {
                if (portals != null)
                {
                    if (gamemode != GameMode.Mission) //if this wire dimension is loopable
                    {
                        // portals[1] serves as the reference point. When it leaves the play area,
                        // every portal is shifted by a full width or height, so the group keeps
                        // its shape and wraps together.
                        Vector2 portalmiddle = portals[1].position;

                        if (portalmiddle.X < 0)
                        {
                            for (int a = 0; a < portals.Count(); ++a)
                            {
                                portals[a].position.X += playwidth;
                            }
                        }

                        if (portalmiddle.X > playwidth)
                        {
                            for (int a = 0; a < portals.Count(); ++a)
                            {
                                portals[a].position.X -= playwidth;
                            }
                        }

                        if (loopvertically)
                        {
                            // The visible height in world units is screenheight / camerazoom. The
                            // vertical wrap window is the play height minus that span, centred on
                            // cameray. Portals are moved up or down by playheight once the
                            // reference portal leaves the band that starts at upperbound.
                            float tempcamerazoom = screenheight / camerazoom;

                            float playareaheight = playheight - tempcamerazoom;

                            float upperbound = cameray - playareaheight / 2;

                            if (portalmiddle.Y < (upperbound))
                            {
                                for (int a = 0; a < portals.Count(); ++a)
                                {
                                    portals[a].position.Y += playheight;
                                }
                            }

                            if (portalmiddle.Y > (upperbound + playheight))
                            {
                                for (int a = 0; a < portals.Count(); ++a)
                                {
                                    portals[a].position.Y -= playheight;
                                }
                            }
                        }
                    }

                    // One colour roll is shared by all portals in this frame, so they all switch
                    // together or none do.
                    int RandomColor = rand.Next(0, 3);
                    for (int i = 0; i < portals.Count(); i++)
                    {
                        // The auto-close timer is refreshed every frame. The portals therefore
                        // stay open only while this shot keeps updating.
                        portals[i].autoclosetime = 10;
                        // On frames where remainingtime % 10 is 5, a roll of 0 swaps portal
                        // particles to a dark-red whitepixel look. On frames where it is 0, they
                        // are set back to portalgfx with a bright red tint.
                        if (remainingtime % 10 == 5)
                        {
                            if (RandomColor == 0)
                            {
                                portals[i].particle.texture = whitepixel;
                                portals[i].particle.color = new Color((byte)rand.Next(128, 200), (byte)rand.Next(0, 16), (byte)rand.Next(0, 16));
                            }
                        }
                        else if (remainingtime % 10 == 0)
                            {
                                portals[i].particle.texture = portalgfx;
                                portals[i].particle.color = new Color((byte)255, (byte)rand.Next(0, 16), (byte)rand.Next(0, 16));
                            }
                    }
                }

                position = Loop(position);

                // Only wiretype 1 has the central vortex: a wind effect, particle suction, a
                // looping-sound volume, enemy suction and a centre hit.
                if (wiretype == 1)
                {
                    if (remainingtime % 14 == 0) //creates wind effect with radius, and animation is meant to match that radius
                    {
                        // The centre is position + centerpos. The start points are mirrored
                        // through that centre: speed = (centre − p) / 40 × 2, and adding speed ×
                        // 40 gives 2·centre − p. The speed is then negated, so over the 40-frame
                        // lifetime the wind travels back across the centre to the original
                        // endpoints.
                        time = 40;
                        ParticleSp a = new ParticleSp(ParticleSpType.Wind);
                        a.colortarget = new Color((byte)0, (byte)255, (byte)255);
                        a.position = position;
                        a.position2 = position + position2;
                        a.speed = (position + centerpos - a.position) / time * 2;
                        a.speed2 = (position + centerpos - a.position2) / time * 2;
                        a.position += a.speed * time; //when position is set back, it will be exploding out
                        a.position2 += a.speed2 * time;
                        a.speed *= -1;
                        a.speed2 *= -1;
                        a.deletetime = time;
                        a.deletespeed = 0.5f;
                        a.laserwidth = 0;
                        a.laserwidthaddframes = 2;
                        a.laserwidthadd = 0.5f;
                    }

                    for (int a = 0; a < particlesparts.Count; a++)
                    {
                        // Distances are squared throughout. 160000 is 400², the pull radius, and
                        // 100 is 10², the radius at which particles are deleted.
                        float distance = DistanceSq(particlesparts[a].position, position + centerpos);
                        float angle = AngleTo(particlesparts[a].position, position + centerpos);

                        // Outside missions the world wraps horizontally. The centre copies shifted
                        // by ±playwidth are also tested, and the nearest copy supplies both
                        // distance and angle.
                        if (gamemode != GameMode.Mission)
                        {
                            float tempdistance = DistanceSq(particlesparts[a].position, position + centerpos + new Vector2(playwidth, 0));
                            if (tempdistance < distance)
                            {
                                distance = tempdistance;
                                angle = AngleTo(particlesparts[a].position, position + centerpos + new Vector2(playwidth, 0));
                            }

                            tempdistance = DistanceSq(particlesparts[a].position, position + centerpos - new Vector2(playwidth, 0));
                            if (tempdistance < distance)
                            {
                                distance = tempdistance;
                                angle = AngleTo(particlesparts[a].position, position + centerpos - new Vector2(playwidth, 0));
                            }
                        }

                        if (distance < 160000) //stuff is within effect
                        {
                            if (distance < 100)
                            {
                                particlesparts[a].delete = true;
                            }
                            else
                            {
                                double distance2 = Math.Sqrt(distance);
                                // Pull falls off linearly from 1 at the centre to 0 at 400 units.
                                // For example, a particle 200 units away gets pull 0.5, and its
                                // speed moves 0.5 / 15 ≈ 3.3% of the way toward a 4-unit velocity
                                // aimed along the angle each frame.
                                float pull = 1.0f - (float)(distance2) / 400.0f;
                                particlesparts[a].speed = Vector2.Lerp(particlesparts[a].speed, AngleToVector(angle) * 4.0f, pull / 15);
                            }
                        }
                    }
                }

                if (wiretype == 1 && remainingtime % 10 == 0) //updates volume for looping sound
                {
                    // Volume is 1 at the player's position and falls linearly to 0 at 300 units;
                    // at 150 units it is 0.5. It is only ever raised here, never lowered.
                    float distance = (float)Math.Sqrt(DistanceSq(position, player.positioncenter()));
                    float newsoundvolume = (300 - distance) / 300;
                    if (newsoundvolume > 0 && newsoundvolume > soundvolume)
                    {
                        soundvolume = newsoundvolume;
                    }
                }

                if (wiretype == 1 && remainingtime % 2 == 0) //sucks in nearby enemies
                {
                    // Suction runs every other frame, centred on the vortex with radius 300.
                    SuckInEnemies(position + centerpos, 300, 2);
                }

                if (remainingtime % 30 == 0)
                {
                    float time = 60;
                    if (wiretype == 0)
                    {
                        // Only wiretype 0 emits this particle, every 30 frames. Its velocity is
                        // position2 / 60, so it drifts the wire's length over 60 frames.
                        new Particle(position, position2 / time, 2, 2.0f, 0, Color.White, Color.Yellow, 10, (int)time);
                    }
                }

                // The lightning list holds three groups. Indices 0–2 sit on the wire, 3–5 are
                // copies shifted right by playwidth, and 6 and above are shifted left. This keeps
                // the wire visible across the horizontal wrap.
                for (int a = 0; a < lightnings.Count(); a++)
                {
                    lightnings[a].position = position;
                    lightnings[a].position2 = position + position2;

                    if (a >= 6)
                    {
                        lightnings[a].position.X -= playwidth;
                        lightnings[a].position2.X -= playwidth;
                    }
                    else if (a >= 3)
                    {
                        lightnings[a].position.X += playwidth;
                        lightnings[a].position2.X += playwidth;
                    }
                }

                // Wiretypes other than 1 alternate a spark at the start point (remainingtime % 8
                // == 0) and at the end point (% 8 == 4).
                if (remainingtime % 8 == 0 && wiretype != 1)
                {
                    new Particle(position, Vector2.Zero, 0, 1, 0, Color.Black, new Color(255, (byte)rand.Next(100, 255), 100), 0, 15);
                }

                if (remainingtime % 8 == 4 && wiretype != 1)
                {
                    new Particle(position + position2, Vector2.Zero, 0, 1, 0, Color.Black, new Color(255, (byte)rand.Next(100, 255), 100), 0, 15);
                }

                // One collision sample is taken per 10 units of wire length. A 250-unit wire gives
                // 25 samples at percent 0, 0.04 … 0.96. A wire shorter than 10 units gets no
                // samples along its length.
                int number = (int)(Math.Sqrt(DistanceSq(Vector2.Zero, position2)) / 10);
                float percent /*position on the tripwire*/ = 0;
                for (int a = 0; a < number; a++)
                {
                    Vector2 position3 = position + position2 * percent;

                    // Plasma wires, wiretype 2, tag each sample as plasma in addition to electric.
                    if (wiretype == 2)
                    {
                        collisioninfo.Add("plasma:1");
                    }

                    collisioninfo.Add("electric:1");

                    DamageRet ret;

                    // Underwater samples that are not in lava use the same hit call but may also
                    // spawn a water-lightning effect. Chance is 1 in 5, and only on every seventh
                    // sample.
                    if (IsUnderWater(position3) && !waterIsLava)
                    {
                        ret = CollisionRadiusEnemy(position3, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection);
                        if (rand.Next(0, 5) == 0 && a % 7 == 0)
                        {
                            LightningWaterParticle(position3, 10, 2);
                        }
                    }
                    else
                    {
                        ret = CollisionRadiusEnemy(position3, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection);
                    }

                    if (ret != DamageRet.Miss)
                    {
                        CollisionEffect(position3);
                    }

                    // explodepercent grows by 1/15 per frame. Every fourth sample inside the band
                    // [explodepercent, explodepercent + 1/15) carves terrain, so over 15 frames
                    // the band sweeps from the wire's start to its end. After that, percent is
                    // never high enough to match.
                    if (a % 4 == 0 && percent >= explodepercent && percent < (explodepercent + 1.0f / 15) && wiretype == 1)
                    {
                        DestroyTerrainCircle(position + position2 * percent, 20, 3, 1);
                    }

                    percent += 1.0f / number;
                }

                if (wiretype == 1)
                {
                    collisioninfo.Add("electric:1");
                    // The vortex centre gets its own hit test. It uses fulltype rather than
                    // originalshottypes.
                    DamageRet ret = CollisionRadiusEnemy(position + centerpos, 5, damage, shotid, fulltype, piercedefense, knockback, knockbackdirection);

                    if (ret != DamageRet.Miss)
                    {
                        CollisionEffect(position + centerpos);
                    }
                }

                explodepercent += 1.0f / 15;

                if (remainingtime % 30 == 0 && wiretype == 2)
                {
                    // Plasma wires swap to a new shotid every 30 frames. Every collision call in
                    // this method passes shotid along.
                    shotid = Main.NewShotID();
                }

                remainingtime -= 1;
                if (remainingtime < 0)
                {
                    delete = true;
                }
            }

            /// <summary>
            /// Hit response. It does nothing for plasma, wiretype 2. For wiretype 0 it counts down
            /// remaininghits and deletes the shot when they run out. For wiretype 1 it never
            /// deletes; instead each hit decays damage and triggers a small explosion.
            /// </summary>
            private void CollisionEffect(Vector2 pos)
            {
                if (wiretype != 2) //AKA attack is not plasma
                {
                    remaininghits--;

                    if (remaininghits <= 0 && wiretype != 1)
                    {
                        delete = true;
                    }

                    if (wiretype == 1)
                    {
                        // Damage decays by 30% per hit with a floor of 2. For example, 30 becomes
                        // 21, then 14, 9, 6, 4 and 2, and then stays at 2.
                        damage = (int)(damage * 0.7f);
                        if (damage < 2)
                        {
                            damage = 2;
                        }
                    }

                    if (wiretype == 1)
                    {
                        for (int a = 0; a < 8; a++)
                        {
                            new Main.Particle(pos, new Vector2(rand.Next(-10, 11) / 6.0f, rand.Next(-10, 11) / 6.0f), 0, 1, rand.Next(10, 40) / 10.0f, Color.White, Color.Black, rand.Next(-10, 10), rand.Next(10, 25));
                            new Main.Particle(pos, new Vector2(rand.Next(-20, 21) / 2.0f, rand.Next(-20, 21) / 2.0f), 2, 4, 0, Color.White, Color.White, rand.Next(-10, 10), rand.Next(5, 25));
                        }
                        new Main.Particle(pos, Vector2.Zero, 1, 1, 8, new Color((byte)100, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10.0f, 80, 1);
                        new Main.Particle(pos, Vector2.Zero, 3, 1, 8, new Color((byte)brickheight, (byte)brickheight, (byte)230), Color.Black, rand.Next(-20, 21) / 10.0f, brickheight, 1);
                        // The explosion carves terrain in a radius of 70. It also deals half of
                        // the already-reduced damage to enemies within 50, with shot id -1.
                        Main.DestroyTerrainCircle(pos, 70, 15.0f, 5);
                        Main.CollisionRadiusEnemy(pos, 50, damage / 2, -1, fulltype, piercedefense, knockback, knockbackdirection);
                    }
                }
            }

            public override void Delete()
            {
                // Lightning effects are told to fade instead of being removed, before the base
                // deletion runs.
                for (int a = 0; a < lightnings.Count(); a++)
                {
                    lightnings[a].fade = true;
                }

                base.Delete();
            }

            public override void Collision(bool isenemy) //collision with enemies, and bossfightweapons
            {

            }
        }

        /// <summary>
        /// Plasma star burst that damages along its ten edges. It lives about 45 frames, driven
        /// entirely by its frame counter.
        /// </summary>
        public class AuroraStar : Main.PlayerShot
        {
            private int frame; //growing animation frame
            private List<ParticleSp> lasers = new List<ParticleSp>();
            /// <summary>
            /// A value of 2 selects the ultraviolet colour set; any other value uses the fluorine
            /// set.
            /// </summary>
            private int plasmamod;

            public override void SetShotDelay()
            {

            }

            /// <summary>
            /// radius is doubled and the main fields are set before Init runs. plasmamod, a random
            /// rotation and the spawn position are assigned after Init.
            /// </summary>
            public AuroraStar(Vector2 newposition, int[] types, int plasmamod, int shotid)
            {
                this.originalshottypes = types;
                this.shotid = shotid;
                this.damage = 30;
                this.piercedefense = true;
                this.plasmabased = true;
                radius *= 2;
                Init();
                this.plasmamod = plasmamod;
                angle = RandAngle();
                deletewhenoffscreen = false;
                position = newposition;

                Sound.Play("shine", 1, 0, true, this.position);
                Sound.Play("konthetlaser", 1, 1, true, this.position);
            }

            public override void Init()
            {
                base.Init();
            }

            public override void Update()
            {
                // The ten persistent laser particles are built once on the first frame. Every
                // later frame only moves their endpoints.
                if (frame == 0) //the general shape of the star is pregenerated to be modified
                {
                    for (int i = 0; i < 10; i++)
                    {
                        ParticleSp particle = new ParticleSp(ParticleSpType.Laser);
                        particle.position = position;
                        particle.position2 = position;
                        particle.deletetime = rand.Next(30, 40);
                        particle.laserwidth *= 2;
                        if (plasmamod == 2) //ultraviolet
                        {
                            particle.lasercolor = 5;
                        }
                        else //fluorine
                        {
                            particle.lasercolor = 3;
                        }
                        particle.wrap = true;
                        lasers.Add(particle);
                    }
                }

                // fade stays at 1 until frame 30, then falls linearly to 0 at frame 45, which is
                // when the shot deletes itself.
                float fade = 1.0f - MathHelper.Clamp((frame - 30) / 15.0f, 0, 1); //overall color transparency
                // Growth eases in with a quarter sine over the first 20 frames and then keeps
                // creeping by frame/180. At frame 20 it is about 1.11, and at frame 45 about 1.25.
                float percent = (float)(Math.Sin(MathHelper.Clamp((frame / 20.0f), 0.0f, 1.0f) * Math.PI / 2)) + (frame / 180.0f); //percentage of all lasers growing
                float percent2 = (float)(Math.Sin(MathHelper.Clamp(((frame - 1) / 20.0f), 0.0f, 1.0f) * Math.PI / 2)) + ((frame - 1) / 180.0f); //percentage of all lasers growing a frame ago (used in creating the laserss)

                for (int i = 0; i < 10; i++)
                {
                    //modifies existing particles
                    lasers[i].position = position + GetStarPoint(i, percent2);
                    // Each laser joins star point i, at last frame's size, to point i+1, at this
                    // frame's size. Even ids use radius 120 × percent and odd ids use 240 ×
                    // percent, which gives the zigzag star. Id 10 lands at 360°, back on the
                    // direction of point 0, with the same even radius, so the outline closes.
                    lasers[i].position2 = position + GetStarPoint(i + 1, percent);

                    //particles "tip" when they reach their full length
                    new Particle(lasers[i].position, Vector2.Zero, 2, 1 * fade, 0, Color.White, (plasmamod == 2) ? Color.Yellow : Color.Blue, 1, 30);

                    // On each frame two lasers, i and i+5, get an extra overlapping particle. This
                    // happens only while fade exceeds 0.5, that is up to frame 37.
                    if (frame % 5 == i % 5 && fade > 0.5f) //brightens stuff up every 5 frames
                    {
                        //generates a completely new particle as there's no way to brighten existing ones
                        ParticleSp particle = new ParticleSp(ParticleSpType.Laser);
                        particle.position = lasers[i].position;
                        particle.position2 = lasers[i].position2;
                        particle.deletetime = rand.Next(30, 40);
                        if (plasmamod == 2) //ultraviolet
                        {
                            particle.lasercolor = 5;
                        }
                        else //fluorine
                        {
                            particle.lasercolor = 3;
                        }
                        particle.wrap = true;
                    }

                    // Each edge is sampled at 10 points from 0% to 90% of its length, with radius
                    // 15. Knockback is directed from the star centre toward the sample.
                    for (int x = 0; x < 10; x++)
                    {
                        Vector2 position2 = Vector2.Lerp(lasers[i].position, lasers[i].position2, x / 10.0f);
                        collisioninfo.Add("plasma:1");
                        DamageRet ret = CollisionRadiusEnemy(position2, 15, damage, shotid, originalshottypes, true, 1, AngleToVector(AngleTo(position, position2)));
                    }
                }

                // frame is advanced before base.Update runs, so the counter values above refer to
                // the frame that has just been drawn.
                frame++;

                base.Update();

                if (fade <= 0)
                {
                    delete = true;
                }
            }

            //calculates points for stars in a weird way
            private Vector2 GetStarPoint(int id, float percent)
            {
                // Even ids give 120 × percent and odd ids 240 × percent. The direction is id × 36°
                // plus the star's random rotation.
                float diameter = (150 + (id % 2) * 150) * 0.8f * percent;

                Vector2 point = AngleToVector(MathHelper.ToRadians((id) * (360 / 10)) + angle);

                float distance = 0;

                // The ray is walked outward in 10-unit steps. Each step runs from pos2 to pos, in
                // coordinates offset by camera, and is tested against every type-1 special object.
                // The first barrier crossing returns the point at that step, which can overshoot
                // diameter by less than 10.
                while (distance < diameter)
                {
                    Vector2 pos2 = position + point * distance - new Vector2(camera, 0);
                    distance += 10;
                    Vector2 pos = position + point * distance - new Vector2(camera, 0);
                    for (int a = 0; a < specialobjects.Count(); ++a)
                    {
                        if (specialobjects[a].type == 1)
                        {
                            //barrier protects enemies
                            if (BarrierCheck(specialobjects[a], this, pos, pos2, new Vector2(specialobjects[a].pos1.X, specialobjects[a].pos1.Y), new Vector2(specialobjects[a].pos2.X, specialobjects[a].pos2.Y), false))
                            {
                                return point * distance;
                            }
                        }
                    }
                }

                // If no barrier is crossed, the full-length point is returned, relative to the
                // star's position.
                return point * diameter;
            }

            public override void Collision(bool isenemy)
            {

            }

            public override void Delete()
            {
                for (int i = 0; i < lasers.Count; i++)
                {
                    // Each laser particle still held is flagged for deletion before the base
                    // deletion runs.
                    if (lasers[i] != null)
                    {
                        lasers[i].delete = true;
                    }
                }

                base.Delete();
            }
        }


        public partial class Sword : Main.PlayerShot
        {
            private int numtypes;
            /// <summary>
            /// Flags are indexed by weapon type id, so every non-negative id in the type array must
            /// be below numweapons.
            /// </summary>
            private bool[] typesb = new bool[numweapons];
            private int[] weapontype;
            private int swipenum;
            private float deletetimer = -1;
            private float time;
            private Vector2 offset;
            private Vector2 lastposition;
            private float length;
            private bool firstframe = true;
            private int shadowoffset = 1;
            private int behindcharacter;
            private Main.ParticleSp particle;
            private float speed = 1f;
            private int division = 5;
            private int frame;
            private bool remoteshot;
            private int direction;
            private int tornadotime;
            private int type2;
            private int shotid2;
            private float splitangle;

            public override void SetShotDelay()
            {

            }

            /// <summary>
            /// The first set flag in the order 0, 2, 3, 4, 6, 7, 8, 9 picks the swing's colour and
            /// modifiers. Only one branch applies even when several types are combined.
            /// </summary>
            public Sword(Vector2 overrideposition, int overrideslash, int[] type, int[] fulltype, int variation)
            {
                shotid2 = NewShotID();
                player.norapidfire = true;
                framesuntilshot = -1;
                weapontype = type;
                originalshottypes = fulltype;
                // Negative entries in type are skipped. They neither set a flag nor count toward
                // numtypes.
                for (int a = 0; a < type.Length; a++)
                {
                    if (type[a] >= 0)
                    {
                        typesb[type[a]] = true;
                        numtypes++;
                    }
                }

                type2 = variation;

                timeslowimmune = true;
                piercebarriers = true;
                piercedefense = true;

                swipenum = player.swordswipenum;

                // On the ground the player's swipe counter selects one of three animations and
                // then advances. This is skipped when flag 8 is set and xspeed is at least 0.5. In
                // the air the swipe becomes 3 and the counter is reset to 0.
                if (player.onground)
                {
                    if (!typesb[8] || player.xspeed < 0.5f)
                    {
                        // With flag 7 a third swipe is treated as the second. Animations are set
                        // only when flag 7 is absent.
                        int thing = player.swordswipenum;

                        if (typesb[7] && thing == 2)
                        {
                            thing = 1;
                        }

                        if (!typesb[7])
                        {
                            if (thing == 0)
                            {
                                player.SetPlayerAnim(34);
                            }

                            if (thing == 1)
                            {
                                player.SetPlayerAnim(36);
                            }

                            if (thing == 2)
                            {
                                player.SetPlayerAnim(37);
                            }
                        }

                        player.swordswipenum++;
                    }
                }
                else
                {
                    swipenum = 3;
                    player.swordswipenum = 0;
                    if (!typesb[8])
                    {
                        if (!typesb[6])
                        {
                            // The aerial animation is 40, or 38 when flag 6 is set, and neither is
                            // played when flag 8 is set.
                            player.SetPlayerAnim(40, true);
                        }
                        else
                        {
                            player.SetPlayerAnim(38, true);
                        }
                    }
                }


                damage = 15;

                Init();

                if (typesb[0])
                {
                    if (type2 == 1)
                    {
                        color = Color.Red;
                    }
                    else
                    {
                        color = Color.Blue;
                    }
                    division = 8;
                    Sound.Play("lightsaber", 1, RandUnit() * 0.2f);
                }
                else if (typesb[2])
                {
                    // Flag 2 gives a heavy swing: double damage, speed 1/1.2, knockback 2, screen
                    // shake and division 3. The slower speed lengthens the cooldown below, for
                    // example 10 / 0.833 gives 12 frames.
                    damage *= 2;
                    speed /= 1.2f;
                    knockback = 2;
                    color = Color.Yellow;
                    ShakeScreen(10, 5);
                    division = 3;
                }
                else if (typesb[3])
                {
                    color = Color.Purple;
                }
                else if (typesb[4])
                {
                    color = Color.Blue;
                    division = 4;
                }
                else if (typesb[6])
                {
                    division = 4;
                    if (swipenum < 3)
                    {
                        // Ground swipes with flag 6 knock enemies upward.
                        knockbackdirection = new Vector2(0, -2);
                    }
                }
                else if (typesb[7])
                {
                    color = new Color((byte)255, (byte)128, (byte)0);
                    // Flag 7 places the swing at the given position with the given swipe number.
                    // Marking it remote skips the player cooldown block below, and it also
                    // re-enables rapid fire.
                    position = overrideposition;
                    remoteshot = true;
                    swipenum = overrideslash;
                    speed = 0.7f;
                    player.norapidfire = false;
                    damage = 10;
                }
                else if (typesb[8])
                {
                    color = new Color((byte)100, (byte)100, (byte)100);
                    // Flag 8 always uses swipe 0, resets the player's counter and doubles speed,
                    // which halves the speed-scaled timers.
                    swipenum = 0;
                    player.swordswipenum = 0;

                    speed *= 2;
                }
                else if (typesb[9])
                {
                    color = new Color((byte)255, (byte)200, (byte)255);
                    piercedefense = true;
                    division = 6;
                }
                else
                {
                    color = Color.Yellow;
                }

                // Ground swipes 0–1 use a cooldown of 10 / speed with an 18-frame lock. Swipe 2
                // uses a cooldown of 20 with a 38-frame lock. The aerial swipe uses 25 / speed
                // with a 5-frame lock.
                if (!remoteshot)
                {
                    if (swipenum <= 1)
                    {
                        SetCooldown((int)(10 / speed));
                        player.lockedframes = 18; //for sure not 19
                        player.combotimer = (int)(20 / speed);
                    }
                    else if (swipenum == 2)
                    {
                        SetCooldown(20);
                        player.lockedframes = 38;
                        if (typesb[0])
                        {
                            SetCooldown(20);
                        }
                    }
                    else
                    {
                        SetCooldown((int)(25 / speed));
                        player.lockedframes = 5;
                        if (typesb[6])
                        {
                            // Flag 6 in the air acts as an upward slash. It raises the player to
                            // at least an 8-unit upward speed and caps any remaining invincibility
                            // at 30 frames.
                            if (player.yspeed > -8.0f)
                            {
                                player.yspeed = -8.0f;
                                player.forcefulljump = true; //this tells the player class that yspeed is set to a value that is greater than jumphold
                            }

                            if (player.invincibilityframes > 30)
                            {
                                player.invincibilityframes = 30;
                            }
                        }
                    }
                }

                // Flag 8 overrides the timing set above: no lock and a fixed cooldown of 30,
                // applied even for remote swings.
                if (typesb[8])
                {
                    player.lockedframes = 0;
                    SetCooldown(30);
                }

                // shootangle is in degrees and is stored here in radians.
                splitangle = MathHelper.ToRadians(player.shootangle);

                // lastposition starts equal to the current position, so the first movement delta
                // is zero.
                lastposition = position;
            }



            public override void Init()
            {
                base.Init();
            }

        }
    }
}
