/*
 * Runs one boss enemy frame by frame. A state machine over Action.Normal, LaserStraight,
 * LaserSweep and Spin uses a rotating attack counter to pick attacks. It also steers the boss,
 * spawns laser objects and summons helper enemies, and in newtype 2 variants raises the water and
 * turns it into lava. Every state shares animation, animframe and actiontimer. The animation chain
 * near the end of Update moves animation 1 to 2 to 3, 4 to 0, and 5 back to 3 with direction
 * flipped, so the attack branches wait for animation 3 or 5 before firing. Damage builds up in
 * accumulateddamage, which triggers charges and sets defensepercent after base.Update.
 * GetTentaclePos places the tentacles every frame, and Delete flags them and their particles for
 * removal.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Kumalo : Enemy
        {
            /// <summary>
            /// Runs in this order: lava and water handling, the hit reaction, the branch for the
            /// current action, animation chaining, tentacle placement, contact damage, base.Update,
            /// then defense from accumulated damage. The action checks are separate ifs, so an
            /// action chosen in the Normal block also runs its own block in the same call.
            /// </summary>
            public override void Update()
            {
                // While a lava rise is pending and switchlava is still set, two camera focus
                // points are added each frame. Their Y is lerped from the player's center toward
                // playheight by raiselavadelay / 10, so a delay of 5 gives the midpoint.
                // MathHelper.Lerp does not clamp, so delays above 10 push the point past
                // playheight.
                if (raiselavadelay > 0 && switchlava)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        camerafocuspoints.Add(new Vector2(player.position.X, MathHelper.Lerp(player.positioncenter().Y, playheight, raiselavadelay / 10f)));
                    }
                }

                // The sweep attack sets raiselavatime and it counts down here. Until the water
                // reaches the edge of the play area (0 when flipped, playheight otherwise) it
                // stays water. On the frame it arrives, waterIsLava is set and the rise begins the
                // next frame.
                if (raiselavatime > 0 && newtype == 2)
                {
                    if (!waterIsLava)
                    {
                        if (IsWaterFlippedVertically() && waterlevel <= 0)
                        {
                            waterIsLava = true;
                        }
                        if (!IsWaterFlippedVertically() && waterlevel >= playheight)
                        {
                            waterIsLava = true;
                        }
                    }
                    else
                    {
                        // Once the water is lava, the level moves toward the middle of the play
                        // area by 3 per frame, or 2 while switchlava is still set. The clamp stops
                        // it at playheight / 2 from either side, so it never crosses the midline.
                        int speed = 3;
                        if (switchlava)
                        {
                            speed = 2;
                        }
                        if (IsWaterFlippedVertically())
                        {
                            waterlevel = MathHelper.Clamp(waterlevel + speed, 0, playheight / 2);
                        }
                        else
                        {
                            waterlevel = MathHelper.Clamp(waterlevel - speed, playheight / 2, playheight);
                        }
                    }
                    raiselavatime--;
                    // The helper spawn and the effects fire once per rise, on the frame the
                    // countdown reaches 10.
                    if (raiselavatime == 10)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            // Each of the two helpers is retried until couldnotspawn is false or
                            // 2000 tries pass. The X spread widens by one unit per try, and Y is
                            // 30 below the lava surface, plus or minus 20. The last attempt is
                            // kept either way.
                            Enemy.nextversion = 1;
                            Philyk p;
                            int tries = 0;
                            do
                            {
                                p = new Philyk(0, 0, new Vector2(position.X + RandUnit() * (50 + tries), waterlevel + 30 + RandUnit() * 20), false);
                                tries++;
                            } while (p.couldnotspawn && tries < 2000);
                            // Both helpers get half health and are staggered by spawnframe (-15,
                            // then -5). They are thrown upward at -10 with horizontal speeds of -2
                            // and +2 taken from (i - 0.5) * 4.
                            p.hitpoints /= 2;
                            p.hitpointmax /= 2;
                            p.spawnframe = -15 + i * 10;
                            p.weapondrop = 4;
                            p.willdropweapon = true;
                            p.ammodrop = maxammo / 5;
                            p.speed.Y = -10;
                            p.speed.X = (i - 0.5f) * 4;
                        }

                        // On the first rise only, this block changes the background, resets the
                        // terrain fade, layers flame and nuke sounds at different pitches, flashes
                        // a screen-centred particle, fills the bottom with fire and shakes the
                        // screen. Clearing switchlava also stops the camera focus block above and
                        // makes later rises play only two flame sounds.
                        if (switchlava)
                        {
                            switchlava = false;

                            ChangeBackground("bg-kumalofire");

                            terrainfadepercent = 0;

                            Sound.Play("flame", 1, -1);
                            Sound.Play("flame", 1, -0.9f);
                            Sound.Play("flame", 1, -0.5f);

                            Sound.Play("nuke4", 1, -1);
                            Sound.Play("nuke4", 1, -0.9f);

                            new Particle(new Vector2(screenwidth / 2 / camerazoom, screenheight / 2 / camerazoom + cameray), Vector2.Zero, 1, 10, 30, new Color(100, 200, 0), Color.Black, 2, 120, 7);
                            // Places one fire particle every 40 units across the play width,
                            // offset by camera, rising from the screen bottom at 10 to 15 per
                            // frame. The angle is either 0 or about pi, and deletespeed picks a
                            // lifetime between brickheight and 180 frames.
                            for (int i = 0; i < playwidth; i += 40)
                            {
                                ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                                p.position = new Vector2(i + camera, screenheight / camerazoom);
                                p.speed = new Vector2(0, -(float)rand.NextDouble() * 5 - 10);
                                p.deletetime = 1;
                                p.deletespeed = 1f / rand.Next(brickheight, 180);
                                p.angle = rand.Next(0, 2) * 3.14f;
                                p.scale = new Vector2(5, 10);
                                p.scaleadd.Y = 1;
                                p.scaleadd.X = 0.1f;
                            }
                            ShakeScreen(brickheight, 20);
                        }
                        else
                        {
                            Sound.Play("flame", 1, -1);
                            Sound.Play("flame", 1, -0.9f);
                        }
                    }

                }
                else if (raiselavadelay > 0)
                {
                    // With no rise running, the pending delay drains by one per frame, which also
                    // ends the camera focus block once it reaches zero.
                    raiselavadelay--;
                }
                else if (waterIsLava && frame % 1 == 0)
                {
                    // After the lava has settled, the level drifts back by 1 per frame from the
                    // middle toward its own edge and stops a fifth of the height away from it.
                    // With playheight 600 and no flip, it moves within 300 to 480.
                    if (IsWaterFlippedVertically())
                    {
                        waterlevel = MathHelper.Clamp(waterlevel - 1, playheight / 5, playheight / 2);
                    }
                    else
                    {
                        waterlevel = MathHelper.Clamp(waterlevel + 1, playheight / 2, playheight * 4 / 5);
                    }
                }

                // The whole hit reaction is skipped while shadowmetal is set during Spin, but hit
                // is still cleared, so those hits are dropped rather than deferred.
                if (hit)
                {
                    if (!shadowmetal)
                    {
                        // No lava splashes are made while the player controls a FortressVirs or
                        // GigaDengrahx. Otherwise col picks the lava colour: 3 for version 0, or
                        // 6, 8 or 7 by newtype.
                        if (!(player.enemycontrolling != null && (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)))
                        {
                            int col = 3;
                            if (version > 0)
                            {
                                if (newtype == 0)
                                {
                                    col = 6;
                                }
                                else if (newtype == 1)
                                {
                                    col = 8;
                                }
                                else
                                {
                                    col = 7;
                                }
                            }
                            // One lava tile is made per point of damage. Its X is within 30 of the
                            // boss, snapped to the lavawidth grid in camera-relative coordinates,
                            // and its Y lies between 60 above and brickheight below the boss,
                            // snapped to lavaheight. Each tile is six lava cells tall.
                            accumulateddamage += hitdamage;
                            for (int i = 0; i < hitdamage; i++)
                            {
                                SpecialTile p = CreateLava(new Point(), new Point(), new Rectangle((int)((position.X + rand.Next(-30, 30) - camera) / lavawidth) * lavawidth, (int)((position.Y + rand.Next(-60, brickheight)) / lavaheight) * lavaheight, lavawidth, lavaheight * 6));
                                p.lavacolor = col;
                            }
                        }

                        // Integer division by 80 detects when a hit crosses an 80-hitpoint band.
                        // With hitpoints 159 and hitdamage 3, 158 / 80 = 1 but 161 / 80 = 2, so a
                        // helper spawns. Crossing several bands in one hit still spawns only one.
                        if (version == 0 && (hitpoints - 1) / 80 != (hitpoints - 1 + hitdamage) / 80)
                        {
                            Sound.Play("teleport", 1, 1);

                            Enemy.nextversion = 0;
                            // Version 0 throws a Konthet toward the nearest player at speed 5 and
                            // pushes it out of blocks.
                            Konthet k = new Konthet(0, 0, position, false);
                            k.ejectfromblocks = true;
                            k.spawnspeed = AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 5;
                            k.weapondrop = 9;
                            k.ammodrop = maxammo / 4;
                            k.willdropweapon = true;
                        }
                        // For version above 0, newtype 0 throws a Konthet at three quarters health
                        // toward the player's center at speed 3. Newtype 1 drops a Pirhibyt at
                        // half health. Newtype 2 summons nothing here.
                        if (version > 0 && (hitpoints - 1) / 80 != (hitpoints - 1 + hitdamage) / 80 && newtype != 2)
                        {
                            Sound.Play("teleport", 1, 1);

                            if (newtype == 0)
                            {
                                Enemy.nextversion = 1;

                                Konthet k = new Konthet(0, 0, position, false);
                                k.ejectfromblocks = true;
                                k.spawnspeed = AngleToVector(AngleTo(position, player.positioncenter())) * 3;
                                k.weapondrop = 9;
                                k.ammodrop = maxammo / 3;
                                k.hitpoints = (int)(k.hitpoints * 0.75f);

                                k.hitpointmax = k.hitpoints;
                                k.willdropweapon = true;
                            }
                            else
                            {
                                Enemy.nextversion = 1;

                                Pirhibyt k = new Pirhibyt(0, 0, position, false);
                                k.weapondrop = 4;
                                k.weapondrop2 = -1;
                                k.ammodrop = maxammo / 3;

                                k.hitpoints = (int)(k.hitpoints * 0.5f);

                                k.hitpointmax = k.hitpoints;
                                k.willdropweapon = true;
                            }
                        }
                    }
                    hit = false;
                }

                if (action == Action.Normal)
                {
                    // Aiming up is only set against a Savant player whose center is above
                    // position.Y + 50. It is forced off while the player controls a GigaDengrahx.
                    aimingup = (player is Savant && player.positioncenter().Y < position.Y + 50);
                    if (player.enemycontrolling != null && player.enemycontrolling is GigaDengrahx)
                    {
                        aimingup = false;
                    }
                    // Attacks are only chosen when animframe has just wrapped to 0. Each wrap
                    // counts once, so an attack starts after the fourth wrap, and none starts
                    // while HixantExists returns true.
                    if (animframe == 0)
                    {
                        actiontimer++;
                        if (actiontimer > 3 && !HixantExists())
                        {
                            bool lasershoot = false;
                            // attacknum mod 8 decides laser turns: 0, 2 and 5 for version 0, and
                            // 1, 4 and 6 otherwise.
                            if (version == 0)
                            {
                                lasershoot = attacknum % 8 == 0 || attacknum % 8 == 2 || attacknum % 8 == 5;
                            }
                            else
                            {
                                lasershoot = attacknum % 8 == 1 || attacknum % 8 == 4 || attacknum % 8 == 6;
                            }
                            int playerdir = Math.Sign(player.position.X - position.X);
                            // Spin happens when attacknum mod 4 is 3 for version 0 or newtype 2,
                            // so version 0 spins on attacks 3, 7, 11 and so on. For version above
                            // 0 with newtype below 2, it spins when attacknum mod 9 is 8.
                            if ((attacknum % 4 == 3 && (version == 0 || ((version > 0 && newtype == 2)))) || (attacknum % 9 == 8 && version > 0 && newtype < 2))
                            {
                                action = Action.Spin;
                            }
                            else
                            {
                                // A straight laser is used on laser turns, and on every turn for
                                // newtype 1 of version above 0. Newtype 0 of version above 0
                                // always sweeps instead. The boss turns to face the player first,
                                // unless the player is exactly level in X.
                                if (lasershoot || (version > 0 && newtype == 1))
                                {
                                    if (!(version > 0 && newtype == 0))
                                    {
                                        if (playerdir != 0)
                                        {
                                            direction = playerdir;
                                        }
                                        action = Action.LaserStraight;
                                        EyeGlow(GetColor(false, version, newtype));
                                        Sound.Play("shine", 1f, 0.5f);
                                    }
                                    else
                                    {
                                        action = Action.LaserSweep;
                                        EyeGlow(GetColor(true, version, newtype));
                                        Sound.Play("shine", 1f, 0.2f);
                                    }
                                }
                                else
                                {
                                    action = Action.LaserSweep;
                                    EyeGlow(GetColor(true, version, newtype));
                                    Sound.Play("shine", 1f, 0.2f);
                                }
                            }
                            // Both values reset or advance even when Spin was chosen, so the
                            // attack pattern keeps cycling.
                            actiontimer = 0;
                            attacknum++;
                        }
                    }
                    // Animation 4 is the recovery after an attack. The boss does not steer during
                    // it and keeps its last speed.
                    if (animation == 4)
                    {
                        animframe += 0.2f;
                    }
                    else
                    {
                        // Movement works in a cycle of 20 animframe units. A new heading is chosen
                        // when mod is 0, that is at animframe 2, 22, 42 and so on, which is every
                        // 40 updates at 0.5 per frame.
                        int mod = ((int)animframe + 18) % 20;
                        if (mod == 0)
                        {
                            // Version 0 and newtype 2 stay still for the first 40 frames of the
                            // frame counter.
                            if (!((version == 0 || newtype == 2) && frame < 40))
                            {
                                // X thrust is 0.5 to 1 in the facing direction, and Y starts at
                                // -0.5 to 0.5. Within 100 of the top or bottom, Y is pushed 0.7
                                // back inward. Otherwise it steers toward the player's Y, aiming
                                // above the player by the horizontal gap unless aiming up. A level
                                // player 200 away adds -2, which the clamp then limits to -1.
                                movedir.X = (float)rand.NextDouble() / 2 + 0.5f;
                                movedir.X *= direction;
                                movedir.Y = (float)rand.NextDouble() * 2 - 1;
                                movedir.Y *= 0.5f;
                                if (position.Y > playheight - 100)
                                {
                                    movedir.Y -= 0.7f;
                                }
                                else if (position.Y < 100)
                                {
                                    movedir.Y += 0.7f;
                                }
                                else
                                {
                                    float part = 1f;
                                    if (aimingup)
                                    {
                                        part = 0;
                                    }
                                    movedir.Y += (player.position.Y - Math.Abs(player.position.X - position.X) * part - position.Y) / 100;
                                }
                                movedir.Y = MathHelper.Clamp(movedir.Y, -1, 1);
                                // Damage above 10 is spent on a charge. Version 0 takes off 20 and
                                // can go negative; other versions take off 10. Only version above
                                // 0 actually charges.
                                if (accumulateddamage > 10)
                                {
                                    if (version == 0)
                                    {
                                        accumulateddamage -= 20;
                                    }
                                    else
                                    {
                                        accumulateddamage -= 10;
                                    }
                                    if (version > 0)
                                    {
                                        if (Math.Sign(player.positioncenter().X - position.X) != direction)
                                        {
                                            direction = -direction;
                                        }
                                        // The charge heading is the unit vector to the player
                                        // divided by (4, 2) and times 5, giving at most 1.25 in X
                                        // and 2.5 in Y. It is scaled by 1.1 beyond 450 units and
                                        // divided by 1.1 unless newtype is 2, then Y is clamped to
                                        // 1.5.
                                        movedir = AngleToVector(AngleTo(position, player.positioncenter())) / (new Vector2(4, 2)) * 5;
                                        if(DistanceSq(position,player.positioncenter())>450 * 450)
                                        {
                                            movedir *= 1.1f;
                                        }
                                        if (newtype != 2)
                                        {
                                            movedir /= 1.1f;
                                        }
                                        movedir.Y = MathHelper.Clamp(movedir.Y, -1.5f, 1.5f);
                                    }
                                }
                            }
                            else
                            {

                                movedir = Vector2.Zero;
                            }
                        }
                        animframe += 0.5f;
                        // Speed eases a quarter of the way to its target each frame. The target is
                        // (4, 2) times movedir cubed, fading over the cycle by (20 - mod) / 20.
                        // Cubing keeps the sign and damps small inputs: movedir.X of 1 at mod 0
                        // aims for 4 and at mod 10 for 2, while a charge X of 1.25 aims for about
                        // 7.8.
                        speed += (new Vector2(4, 2) * movedir * movedir * movedir * (20 - mod) / 20 - speed) / 4;
                        KeepOnScreen(-10);
                        // After the screen check, Y is held between 60 and playheight -
                        // brickheight.
                        position.Y = MathHelper.Clamp(position.Y, 60, playheight - brickheight);
                    }
                }
                if (action == Action.LaserStraight)
                {
                    // Newtype 2 of version above 0 always uses the upward pattern. The duration is
                    // 120 plus 15 per version, plus 30 when aiming up, so version 1 aiming up
                    // lasts 165 firing frames.
                    if (version > 0 && newtype == 2)
                    {
                        aimingup = true;
                    }
                    int time = 120 + version * 15;
                    if (aimingup)
                    {
                        time += 30;
                    }
                    if (animation == 1)
                    {
                        animframe += 0.25f;
                    }
                    else
                    {
                        animframe += 0.5f;
                    }
                    // The first frame starts the wind-up at animation 1, and the chain at the end
                    // of Update leads it on to 3, where firing begins.
                    if (actiontimer == 0 && animation == 0)
                    {
                        animation = 1;
                        animframe = 0;
                    }
                    // Firing runs during animations 3 and 5. actiontimer only counts here, so
                    // timings are measured from the first shot. The beam grows 15 per frame and is
                    // cut back to whatever length the new laser reports.
                    if ((animation == 3) || animation == 5)
                    {
                        laserlength += 15;
                        if (actiontimer == 0)
                        {
                            FirstLaserShot(GetColor(false, version, newtype), new Vector2(direction, 1.3f));
                            Sound.Play("konthetlaser", 1f, -0.5f);
                            laserlength = 0;
                        }
                        if (actiontimer % 3 == 0)
                        {
                            Sound.Play("laser5", 0.3f, RandUnit() * 0.5f);
                        }
                        KumaloLaserStraight p;
                        Vector2 d;

                        // During a turn (animation 5), start goes from 0 to 1 over the first 1 /
                        // 1.2 of the animation. cos(start * pi) then swings the muzzle from 30 in
                        // front of the boss to 30 behind it.
                        float start = 0;
                        if (animation == 5)
                        {
                            start = Math.Min(animframe / animtable[animation, 1] * 1.2f, 1f);
                        }
                        // Aiming up, the angle starts at 30 degrees and drops by 190 over the
                        // duration for version 0, or starts at 80 and drops by 415 otherwise,
                        // mirrored when facing left. With version 0 and time 150, the angle at
                        // actiontimer 75 is -65 degrees.
                        if (aimingup)
                        {
                            if (version == 0)
                            {
                                d = AngleToVector(MathHelper.ToRadians(30 - actiontimer * 190f / time));
                            }
                            else
                            {
                                d = AngleToVector(MathHelper.ToRadians(80 - actiontimer * 415f / time));
                            }
                            if (direction < 0)
                            {
                                d.X = -d.X;
                            }
                            int[] turnpoints;
                            if (version == 0)
                            {
                                turnpoints = new int[] { 90 };
                            }
                            else
                            {
                                turnpoints = new int[] { 80, 160 };
                            }
                            // Each turnpoint starts a turn animation. The X flips after each
                            // passed turnpoint compensate for the direction flip that ends every
                            // turn, and the second turnpoint also flips during its own turn.
                            for (int i = 0; i < turnpoints.Length; i++)
                            {
                                if (actiontimer == turnpoints[i])
                                {
                                    animation = 5;
                                    animframe = 0;
                                }
                                if (actiontimer > turnpoints[i] && animation == 3)
                                {
                                    d.X = -d.X;
                                }
                                if (i == 1 && actiontimer > turnpoints[i] && animation == 5)
                                {
                                    d.X = -d.X;
                                }
                            }
                        }
                        else if (version == 0)
                        {
                            // Without aiming up, the beam tilts from steeply down toward
                            // horizontal. For version above 0 the Y term is 2 - t / 120, so it
                            // reaches horizontal at t = 120.
                            d = new Vector2(direction, 1.3f - actiontimer / 160f);
                        }
                        else
                        {
                            d = new Vector2(direction, 2 - actiontimer / 120f);
                        }
                        p = new KumaloLaserStraight(position + new Vector2(30 * direction * (float)Math.Cos(start * Math.PI), -25), d, actiontimer, laserlength, newtype, this);
                        if (p.length < laserlength)
                        {
                            laserlength = p.length;
                        }
                        // Version above 0 traces a wind streak along the first 500 units of the
                        // beam. d is normalized here, so the streak length is in world units.
                        if (version > 0)
                        {
                            ParticleSp particle = new ParticleSp(ParticleSpType.Wind);

                            particle.deletetime = 1;
                            particle.deletespeed = 0.1f;

                            particle.position = p.position;
                            d.Normalize();
                            particle.wrap = false;
                            particle.position2 = p.position + d * Math.Min(p.length, 500);
                            particle.colortarget = Color.Black;
                        }
                        // Newtype 2 drops a half-health Konthet at the beam origin at firing
                        // frames 70 and 130, pushed backward at 4 and immune to lava and spikes.
                        if (version > 0 && newtype == 2)
                        {
                            if (actiontimer == 70 || actiontimer == 130)
                            {
                                Enemy.nextversion = 0;

                                Konthet k = new Konthet(0, 0, p.position, false);

                                k.spawnspeed = new Vector2(direction * -4, 0);

                                k.weapondrop = 9;
                                k.ammodrop = maxammo / 8;

                                k.hitpoints /= 2;
                                k.hitpointmax /= 2;

                                k.willdropweapon = true;
                                k.lavaimmune = true;
                                k.spikeimmune = true;
                            }
                        }
                        if (version > 0 && newtype == 2)
                        {
                            // On the last firing frame, newtype 2 makes the beam explode.
                            if (actiontimer == time - 1)
                            {
                                d.Normalize();
                                p.Explode();
                            }
                        }
                        actiontimer++;
                    }
                    // The attack ends only once time is reached while in animation 3, so a turn in
                    // progress finishes first. Speed stays zero for the whole attack, so the boss
                    // does not move while firing.
                    if (actiontimer >= time && animation == 3)
                    {
                        animation = 4;
                        action = Action.Normal;
                        actiontimer = 0;
                        movedir = Vector2.Zero;
                    }
                    speed = Vector2.Zero;
                }
                if (action == Action.LaserSweep)
                {
                    // Version above 0 never aims up in a sweep, except that newtype 2 sets it
                    // again when the water is flipped.
                    if (version > 0)
                    {
                        aimingup = false;
                    }
                    // A version 0 turn advances at 1/3 per frame, while other versions take 1/6,
                    // so their sweep turn lasts twice as long.
                    if (animation == 1)
                    {
                        animframe += 0.25f;
                    }
                    else if (animation == 5)
                    {
                        if (version == 0)
                        {
                            animframe += 1f / 3f;
                        }
                        else
                        {
                            animframe += 1f / 6f;
                        }
                    }
                    else
                    {
                        animframe += 0.5f;
                    }
                    if (actiontimer == 0)
                    {
                        animation = 1;
                        animframe = 0;
                    }
                    float angle = 0;
                    float start = 0;
                    if (animation == 3)
                    {
                        start = 0;
                    }
                    if (animation == 5)
                    {
                        start = Math.Min(animframe / animtable[animation, 1] * 1.2f, 1f);
                    }
                    // Facing right without aiming up, the sweep goes from 20 to 160 degrees as
                    // start goes from 0 to 1. Aiming up it goes from -10 to -170 degrees, and X is
                    // mirrored by direction.
                    if (!aimingup)
                    {
                        angle = MathHelper.ToRadians(20 + start * 140);
                    }
                    else
                    {
                        angle = MathHelper.ToRadians(-10 - start * 160);
                    }
                    if (animation == 3 || animation == 5)
                    {
                        if (version > 0 && newtype == 2)
                        {
                            // Mid-sweep, newtype 2 builds raiselavadelay by 2 per frame until it
                            // reaches 45 or more, so it peaks at 46. Once turning after frame 120,
                            // it sets raiselavatime and starts the lava block at the top of
                            // Update.
                            if (start != 1)
                            {
                                if (start != 0 && actiontimer > 120)
                                {
                                    raiselavatime = brickheight;
                                }
                                if (raiselavadelay < 45)
                                {
                                    raiselavadelay += 2;
                                }
                            }
                            // Newtype 2 aims at a floor point (or ceiling when flipped) that
                            // sweeps across the play width. st is reversed when facing right, so
                            // at start 0 the target is the right edge. The third argument is true
                            // only mid-turn.
                            float st = start;
                            if (direction > 0)
                            {
                                st = 1 - st;
                            }
                            Vector2 first = position + new Vector2(30 * direction * (float)Math.Cos(start * Math.PI), -25 + (float)Math.Sin(start * Math.PI) * 30);
                            Vector2 second = new Vector2(st * playwidth + camera, playheight);
                            if (IsWaterFlippedVertically())
                            {
                                second.Y = 0;
                                aimingup = true;
                            }
                            new KumaloLaserSweep(first, AngleToVector(AngleTo(first, second)), !(start == 0 || start == 1), aimingup, newtype, this);
                        }
                        else
                        {
                            new KumaloLaserSweep(position + new Vector2(30 * direction * (float)Math.Cos(start * Math.PI), -25 + (float)Math.Sin(start * Math.PI) * 30), AngleToVector(angle) * new Vector2(direction, 1), !(start == 0 || start == 1), aimingup, newtype, this);
                        }
                        if (actiontimer % 3 == 0)
                        {
                            Sound.Play("laser1", 0.5f, RandUnit());
                        }
                    }
                    actiontimer++;
                    // The turn begins on the first frame with actiontimer of at least brickheight
                    // while in animation 3, and only before frame 65.
                    if (actiontimer >= brickheight && animation == 3 && actiontimer < 65)
                    {
                        animation = 5;
                        animframe = 0;
                        Sound.Play("flame", 1, -1);
                    }
                    if (actiontimer == 45)
                    {
                        FirstLaserShot(GetColor(true, version, subtype), AngleToVector(angle));
                        Sound.Play("konthetlaser", 1f, -1f);
                    }
                    // From frame 130 on, newtype 2 pushes the water 5 per frame toward the edge
                    // where the top block turns it into lava.
                    if (actiontimer >= 130 && version > 0 && newtype == 2 && !waterIsLava)
                    {
                        if (IsWaterFlippedVertically())
                        {
                            waterlevel -= 5;
                            if (waterlevel < 0)
                            {
                                waterlevel = 0;
                            }
                        }
                        else
                        {
                            waterlevel += 5;
                            if (waterlevel > playheight)
                            {
                                waterlevel = playheight;
                            }
                        }
                    }
                    // The sweep ends after 150 frames whatever the animation is, leaving the boss
                    // stationary throughout.
                    if (actiontimer > 150)
                    {
                        animation = 4;
                        action = Action.Normal;
                        actiontimer = 0;
                        movedir = Vector2.Zero;
                    }
                    speed = Vector2.Zero;
                }
                if (action == Action.Spin)
                {
                    // After 30 frames, newtype 2 keeps a single cyclone following the boss.
                    // maxtime stays 5 frames past its timer, so it persists only while it is
                    // refreshed. percent is capped at (actiontimer - 30) / 90, for example 0.5 at
                    // 75, and the cyclone fades after 240.
                    if (version > 0 && newtype == 2 && actiontimer > 30)
                    {
                        if (cyclone == null)
                        {
                            cyclone = new StageCyclone(position.X, 0, 30, false);
                        }
                        cyclone.position.X = position.X;
                        cyclone.maxtime = cyclone.timer + 5;
                        cyclone.percent = Math.Min(cyclone.percent, (actiontimer - 30) / 90f);
                        if (actiontimer > 240)
                        {
                            cyclone.fading = true;
                        }
                    }
                    if (actiontimer == 0)
                    {
                        animation = 6;
                        animframe = 0;
                    }
                    // The spin-up speeds animframe by actiontimer / 60 + 0.5 until brickheight.
                    // After 240, the added speed shrinks as the spin winds down.
                    if (animation == 6)
                    {
                        if (actiontimer <= brickheight)
                        {
                            animframe += actiontimer / 60f + 0.5f;
                        }
                    }
                    if (animation == 6 && actiontimer >= 240)
                    {
                        animframe += (brickheight - (actiontimer - 240)) / 60f;
                    }
                    else if (animation == 7)
                    {
                        animframe += 0.25f;
                    }

                    // At brickheight the boss switches to animation 7 and sets shadowmetal, which
                    // suppresses the hit reaction until frame 240.
                    if (actiontimer == brickheight)
                    {
                        shadowmetal = true;
                        animation = 7;
                        animframe = 0;
                    }
                    // Because && binds tighter than ||, helpers come at frame 150 for version 0,
                    // or at 120 and 180 for other versions. Newtype 2 of version above 0 summons a
                    // Gomotra and the rest a Konsoob, each at half health.
                    if (actiontimer == 150 && version == 0 || ((actiontimer == 120 || actiontimer == 180) && version > 0))
                    {
                        if ((version > 0 && newtype == 2))
                        {
                            Enemy.nextversion = 2;
                            Gomotra k = new Gomotra(0, 0, position, true);
                            k.weapondrop = 106;
                            if (version == 0)
                            {
                                k.ammodrop = maxammo / 3;
                            }
                            else
                            {
                                k.ammodrop = maxammo / 3;
                            }
                            k.willdropweapon = true;
                            k.hitpoints /= 2;
                            k.hitpointmax /= 2;
                            Sound.Play("drillstart", 1, 1);
                            Sound.Play("drill", 1, 0);
                        }
                        else
                        {
                            Enemy.nextversion = 1;

                            Konsoob k = new Konsoob(0, 0, position, true);
                            k.weapondrop = 8;
                            if (version == 0)
                            {
                                k.ammodrop = maxammo / 3;
                            }
                            else
                            {
                                k.ammodrop = maxammo / 3;
                            }
                            k.willdropweapon = true;
                            k.hitpoints /= 2;
                            k.hitpointmax /= 2;
                            Sound.Play("blub", 1, 1);
                        }
                    }
                    // At 240 the armour ends, the spin animation restarts at a fixed frame, and
                    // every tentacle point is flung with a random X speed and a downward 3.
                    if (actiontimer == 240)
                    {
                        shadowmetal = false;
                        animation = 6;
                        animframe = 2.7500002f;
                        for (int i = 0; i < tentacles.Length; i++)
                        {
                            for (int j = 0; j < tentacles[i].positions.Length; j++)
                            {
                                tentacles[i].speeds[j] = new Vector2(RandUnit(), 3);
                            }
                        }
                    }
                    if (actiontimer >= 300)
                    {
                        animation = 0;
                        animframe = 0;
                        action = Action.Normal;
                        actiontimer = 0;
                    }
                    else if (actiontimer < 240)
                    {
                        for (int j = 0; j < tentacles.Length; j++)
                        {
                            for (int i = 0; i < tentacles[j].positions.Length; i++)
                            {
                                tentacles[j].positions[i] += (position + new Vector2(0, 40) - tentacles[j].positions[i]) * (actiontimer / 700f);
                                tentacles[j].speeds[i] *= 0.95f;
                            }
                        }
                        // The boss accelerates 1/18 per frame toward the nearest player.
                        // Normalizing a zero vector gives NaN, which is replaced by straight up.
                        Vector2 m = GetNearestPlayer(position) - position;
                        m.Normalize();
                        if (float.IsNaN(m.X))
                        {
                            m = new Vector2(0, -1);
                        }
                        speed += m / 18;
                    }
                    else
                    {
                        // Between 240 and 300 the glide slows by 5% per frame until the spin ends.
                        speed *= 0.95f;
                    }

                    // These checks bounce the boss off the play bounds by forcing the sign of each
                    // speed component.
                    if (position.Y < 60)
                    {
                        speed.Y = Math.Abs(speed.Y);
                    }
                    if (position.Y > playheight - brickheight)
                    {
                        speed.Y = -Math.Abs(speed.Y);
                    }
                    if (position.X > playwidth + camera - 50)
                    {
                        speed.X = -Math.Abs(speed.X);
                    }
                    if (position.X < camera + 50)
                    {
                        speed.X = Math.Abs(speed.X);
                    }
                    // The shot sound fades in over the first brickheight frames, and its volume
                    // fades out after 240 as (300 - t) / 60, giving 0.5 at 270. Pitch is ceng2 / 2
                    // - 0.3.
                    float ceng = 1;
                    float ceng2 = 1;
                    if (actiontimer < brickheight)
                    {
                        ceng2 = actiontimer / 60f;
                        ceng = ceng2;
                    }
                    if (actiontimer > 240)
                    {
                        ceng = ((240 - actiontimer) + 60) / 60f;
                    }
                    if (actiontimer % 3 == 0)
                    {
                        Sound.Play("shot3", ceng, ceng2 / 2 - 0.3f, true, position);
                    }
                    actiontimer++;
                }
                else
                {
                    // Any action other than Spin drops the cyclone reference, so the next spin
                    // creates a new one.
                    if (cyclone != null)
                    {
                        cyclone = null;
                    }
                }
                if (version > 0 && newtype == 2 && frame % 2 == 0)
                {
                    // Newtype 2 of version above 0 gives off a two-layer glow every other frame,
                    // with the green component of each layer pulsing in opposite phase.
                    new Particle(position, Vector2.Zero, 4, 2, 4 + RandUnit() * 1, new Color(1, (float)Math.Sin(frame / 10f) * 0.3f + 0.3f, 0, 0.8f), Color.Black, 0, 5, 3);
                    new Particle(position, Vector2.Zero, 4, 4, 8 + RandUnit() * 2, new Color(1, (float)Math.Sin(frame / 10f + Math.PI) * 0.3f + 0.3f, 0, 0.3f), Color.Black, 0, 5, 3);
                }

                // When an animation reaches its length from animtable, the chain moves it on. A
                // turn (5) returns to firing (3) and flips direction, which the laser branches
                // rely on.
                if (animframe >= animtable[animation, 1])
                {
                    animframe = 0;
                    if (animation == 1)
                    {
                        animation = 2;
                    }
                    else if (animation == 2)
                    {
                        animation = 3;
                    }
                    else if (animation == 4)
                    {
                        animation = 0;
                    }
                    else if (animation == 5)
                    {
                        animation = 3;
                        direction = -direction;
                    }
                }
                // The three tentacle positions are recomputed every frame, after the current
                // action's animation is known.
                for (int i = 0; i < 3; i++)
                {
                    tentacles[i].position = GetTentaclePos(i);
                }
                // Contact damage uses a radius of 90 during the armoured spin, and brickheight
                // otherwise.
                if (animation == 7)
                {
                    CollisionRadiusPlayer(position, 90, 10, this);
                }
                else
                {
                    CollisionRadiusPlayer(position, brickheight, 5, this);
                }
                base.Update();
                // Defense is set after base.Update from the remaining built-up damage, so more
                // unspent damage lowers defensepercent. For example, 30 gives 0.85 and 45 gives
                // 0.7.
                if (accumulateddamage > brickheight)
                {
                    defensepercent = 0.5f;
                }
                else if (accumulateddamage > 40)
                {
                    defensepercent = 0.7f;
                }
                else if (accumulateddamage > 20)
                {
                    defensepercent = 0.85f;
                }
                else
                {
                    defensepercent = 1;
                }
            }

            /// <summary>
            /// Each tentacle's base angle is i * 0.6 pi. During a turn, onebound moves from 1 to
            /// -1, mirroring the side, and during a spin the angle rotates a full turn per 16
            /// animframe in the facing direction. The result lies on an ellipse 22 wide and 5 tall,
            /// 50 below the body. With i = 0 facing right and no turn, the angle is pi, giving an
            /// offset of (0, 45).
            /// </summary>
            Vector2 GetTentaclePos(int i)
            {
                float angle = i * (float)Math.PI * 2 * 0.3f;

                float onebound = 1;
                if (animation == 5)
                {
                    onebound = 1 - Math.Min(animframe / animtable[animation, 1] * 1.2f, 1) * 2;
                }
                if (animation == 6)
                {
                    angle += animframe / 16f * (float)Math.PI * 2 * direction;
                }
                angle += (direction * onebound + 1) * (float)Math.PI / 2;
                return position + new Vector2((float)Math.Sin(angle) * 22, (float)Math.Cos(angle) * 5 + 50);
            }

            public override void Delete()
            {
                // tentacles may be null, so the check guards removal. Each tentacle's particle is
                // flagged before the tentacle itself.
                if (tentacles != null)
                {
                    for (int i = 0; i < tentacles.Length; i++)
                    {
                        tentacles[i].particle.delete = true;
                        tentacles[i].delete = true;
                    }
                }
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }
        }
    }
}
