/*
 * Runs the per-frame behaviour and drawing of the Konthet enemy and the construction of its
 * KonthetLaser shot. Update branches on enemytype. A type 0 instance fills shottimer while a
 * player is within 300 units, then spins and fires a ring of KonthetLaser shots. A type 1 instance
 * drifts or orbits the enemy it protects and fires a KonthetInstantLaser when that enemy loses
 * hitpoints. Update writes shared fields such as look, looktarget, drawangle, coreoffset,
 * exclamationpercent and radioanimation, which Draw, DrawSpecial and DrawSection read to pick and
 * place sprite cells. When dengrahx is set, the instance moves faster, draws nothing in Draw and
 * passes its damage to dengrahx.
 */
#define dotNet
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Konthet : Enemy
        {
            /// <summary>
            /// Runs once per frame in a fixed order: timers and jitter first, then movement (speed)
            /// for the drifting kinds, then the spin and aiming logic that writes look and
            /// looktarget, then easing, spawn impulse, sound, radio fade, death when disabled, and
            /// finally base.Update().
            /// </summary>
            public override void Update()
            {

                // A version 3 type 0 instance spawns its two companions on its first Update only;
                // initialized stops this from repeating. Each one is built with first argument 1,
                // set to protect this instance, marked shadowmetal and given the version that
                // GetUpgradeVersion(3) returns.
                if (version == 3 && !initialized && enemytype == 0)
                {
                    initialized = true;
                    for (int i = 0; i < 2; i++)
                    {
                        nextversion = 3;
                        Konthet satellite = new Konthet(1, 0, position, false);
                        satellite.SetEnemyToProtect(this);
                        satellite.shadowmetal = true;
                        satellite.version = GetUpgradeVersion(nextversion);
                    }
                }
                // The warning mark decays to zero: 0.011111111 is about 1/90, so a mark set to 1
                // lasts 90 frames for enemytype 1. The step 0.014285714 is about 1/70, so it lasts
                // 70 frames otherwise.
                if (enemytype == 1)
                {
                    exclamationpercent -= 0.011111111f;
                }
                else
                {
                    exclamationpercent -= 0.014285714f;
                }
                if (exclamationpercent < 0)
                {
                    exclamationpercent = 0;
                }
                // While attached to dengrahx, collision radius slot 0 is forced to 90 every frame.
                if (dengrahx != null)
                {
                    collisionradius[0] = 90;
                }
                // Frame 0 is replaced by a random start in [1, brickheight), which staggers the
                // frame-modulo timers below (frame % 20, % 40, % 120, % 300) between instances.
                if (frame == 0)
                {
                    frame = rand.Next(1, brickheight);
                }
                // radioanimation grows by 0.02 per frame with no cap here; the draw code caps it
                // with Math.Min(..., 1). Once faderadio is set, it is clamped to 1 and falls by
                // 0.05 per frame, reaching 0 after about 20 frames. At that point faderadio clears
                // and the growth starts again.
                if (protecting != null)
                {
                    if (!faderadio)
                    {
                        radioanimation += 0.02f;
                    }
                    else
                    {
                        if (radioanimation > 1)
                        {
                            radioanimation = 1;
                        }
                        radioanimation -= 0.05f;
                        if (radioanimation <= 0)
                        {
                            radioanimation = 0;
                            faderadio = false;
                        }
                    }
                }
                // A type 1 instance beeps every 40 frames, and every 20 frames while lasertimer
                // runs. Volume falls linearly with distance to the nearest player: 300 units away
                // gives 0.5, and at 600 units or more it is not played. The third argument is 0.3
                // instead of 0 while firing.
                if (enemytype == 1)
                {
                    if ((frame % 20 == 0 && lasertimer > 0) || frame % 40 == 0)
                    {
                        float vol = 1 - Distance(position, GetNearestPlayer(position)) / 600;
                        if (vol > 0)
                        {
                            if (lasertimer == 0)
                            {
                                Sound.Play("beep", 1 * vol, 0, true, position);
                            }
                            else
                            {
                                Sound.Play("beep", 1 * vol, 0.3f, true, position);
                            }
                        }
                    }
                }
                // Every second frame the core jitter and angle are re-rolled. Random.Next excludes
                // its upper bound, so type 0 gets 0 to 4, a firing type 1 gets 2 or 3, and the
                // rest get -1 to 1. Draw adds coreoffset to sprite column 10.
                if (frame % 2 == 0)
                {
                    if (enemytype == 0)
                    {
                        coreoffset = rand.Next(0, 5);
                    }
                    else if (enemytype == 1 && lasertimer > 0)
                    {
                        coreoffset = rand.Next(2, 4);
                    }
                    else
                    {
                        coreoffset = rand.Next(-1, 2);
                    }
                    coreangle = RandAngle();
                }
                // Pushes the instance out of solid terrain. This runs outside Mission mode, when
                // ejectfromblocks is set, or always for enemytype 1, and only when the terrain
                // check at the camera-shifted position reports 2 or more. Up to 200 probes are
                // tried: probe j uses angle argument j*80 and reaches j*5 units out. At the first
                // probe reading below 2, the position moves 0.3 units toward it. If that first
                // clear probe is j = 0, nothing moves.
                if ((gamemode != GameMode.Mission || ejectfromblocks != false || enemytype == 1) && TerrainCheckSpecific(position - new Vector2(camera, 0)) >= 2)
                {
                    for (int j = 0; j < 200; j++)
                    {
                        Vector2 probedir = AngleToVector(j * 80);
                        if (TerrainCheckSpecific(Loop(position + probedir * j * 5 - new Vector2(camera, 0))) < 2)
                        {
                            if (j > 0)
                            {
                                position += probedir * 0.3f;
                            }
                            break;
                        }
                    }
                }
                // Type 0 aims 20 units lower in Y than the nearest player.
                Vector2 target = GetNearestPlayer(position);
                if (enemytype == 0)
                {
                    target -= new Vector2(0, 20);
                }
                // Only enemytype 1, version 3 or dengrahx-attached instances move here. Any other
                // Konthet has speed zeroed each frame, leaving only the bob and spawn impulse
                // added later.
                if (enemytype == 1 || version == 3 || dengrahx != null)
                {
                    Color drawcolor;
                    // lasertimer above zero is the beam phase. The radio link is hidden, the
                    // colour is red, and the eye turns 7 degrees per frame.
                    if (lasertimer > 0)
                    {
                        radioanimation = 0;
                        // For the first 30 frames of firing the satellite drifts along the laser
                        // angle. Its speed eases from 2 down to 0 along a sine curve, so at driftpercent =
                        // 0.5 it is about 0.59.
                        float driftpercent = lasertimer / 30f;
                        if (driftpercent < 1)
                        {
                            speed = AngleToVector(laserangle);
                            speed.Normalize();
                            speed *= (1 - (float)Math.Sin(driftpercent * MathHelper.PiOver2)) * 2;
                        }
                        else
                        {
                            speed = new Vector2(0, 0);
                        }
                        drawcolor = Color.Red;
                        drawangle += 7;
                        // look is the laser direction rotated against drawangle and scaled to 5,
                        // so the eye keeps pointing along the beam while the body turns. The scale
                        // matches the ±5 range that Draw maps to eye frames.
                        look = RotateVectorAroundPoint(AngleToVector(laserangle), new Vector2(0, 0), -MathHelper.ToRadians(drawangle)) * 5;
                        looktarget = look;
                        lasertimer++;
                        // The beam phase lasts 230 frames (350 for version 3). lasertimer starts
                        // at 1, the "konthetlaser" sound plays when it reaches exactly the limit,
                        // and one frame later it resets to 0, which re-arms the trigger.
                        int time = 230;
                        if (version == 3)
                        {
                            time = 350;
                        }
                        if (lasertimer == time)
                        {
                            Sound.Play("konthetlaser", 0.4f, 1f);
                        }
                        if (lasertimer > time)
                        {
                            lasertimer = 0;
                            // On reset, the protected enemy's current hitpoints become the new
                            // baseline, so damage it took during the beam does not retrigger the
                            // laser. If that enemy is dead, gone from enemies, or a disabled Virs
                            // or Dengrahx, this instance dies without dropping items.
                            if (protecting != null)
                            {
                                protectinglasthp = protecting.hitpoints;
                                protectinghit = false;
                                if ((protecting.dead || enemies.Contains(protecting) == false || (protecting is Virs && (protecting as Virs).disabled == true) || (protecting is Dengrahx && (protecting as Dengrahx).disabled == true)))
                                {
                                    hitpoints = 0;
                                    donotspawnitems = true;
                                    Death();
                                }
                            }
                        }

                    }
                    else
                    {
                        // Idle drift speed is 0.4 along driftangle. It is doubled for version 3,
                        // doubled again when protecting a FortressVirsCrystal, and multiplied by 8
                        // with dengrahx. These stack: version 3 with dengrahx gives 0.4 * 2 * 8 =
                        // 6.4.
                        drawcolor = Color.Green;
                        speed = AngleToVector(driftangle) * 0.4f;
                        if (version == 3)
                        {
                            speed *= 2;
                        }
                        if (protecting is FortressVirsCrystal)
                        {
                            speed *= 2;
                        }

                        if (dengrahx != null)
                        {
                            speed *= 8;
                        }
                        // driftangle turns by driftangleadd each frame. On frame 1, and with a 1
                        // in 120 chance per frame, a new rate RandUnit() / 90 is drawn.
                        driftangle += driftangleadd;
                        if (rand.Next(0, 120) == 0 || frame == 1)
                        {
                            driftangleadd = RandUnit() / 90;
                        }
                        // Near the top or bottom band, type 1 gets a 0.02 vertical push back
                        // inward. speed is rebuilt above each frame, so the push does not
                        // accumulate.
                        if (enemytype == 1)
                        {
                            if (position.Y > playheight - screenbottomthreshold)
                            {
                                speed.Y -= 0.02f;
                            }
                            if (position.Y < screentopthreshold)
                            {
                                speed.Y += 0.02f;
                            }
                            // Orbits the protected enemy, except a BurstKrijyl. At frame % 300 ==
                            // 10 it counts the earlier type 1 Konthets in enemies that protect the
                            // same target. An even count gives orbitdir 1 and an odd count gives
                            // -1, so neighbours circle in alternate directions. For example, the
                            // third such unit in list order counts 2 and gets 1.
                            if (protecting != null && (protecting is BurstKrijyl) == false)
                            {
                                if (frame % 300 == 10)
                                {
                                    int satellitesbefore = 0;
                                    for (int i = 0; i < enemies.Count(); i++)
                                    {
                                        if (enemies[i] is Konthet && enemies[i].enemytype == 1)
                                        {
                                            if (enemies[i] == this)
                                            {
                                                break;
                                            }
                                            if ((enemies[i] as Konthet).protecting == protecting)
                                            {
                                                satellitesbefore++;
                                            }
                                        }
                                    }
                                    if (satellitesbefore % 2 == 0)
                                    {
                                        orbitdir = 1;
                                    }
                                    else
                                    {
                                        orbitdir = -1;
                                    }
                                }
                                // orbitdirfloat closes 1/20 of its gap to orbitdir each frame, so
                                // a switch between -1 and 1 turns smoothly.
                                orbitdirfloat += (orbitdir - orbitdirfloat) / 20;
                                // The orbit point lies on the current bearing from the protected
                                // enemy, plus a lead of 0.13 times orbitdirfloat, at a distance
                                // clamped to 150–300. Position moves 1% of the way there each
                                // frame, and driftangle turns 1% toward it. A unit 400 units out
                                // is pulled about 1 unit inward per frame.
                                float leadangle = 0.2f * 0.65f;
                                float angle = AngleTo(protecting.position, position) + leadangle * orbitdirfloat;
                                float dist = Distance(protecting.position, position);
                                dist = MathHelper.Clamp(dist, 150, 300);
                                Vector2 orbitpoint = protecting.position + AngleToVector(angle) * dist;
                                position += (orbitpoint - position) * 0.01f;
                                driftangle += MathHelper.WrapAngle(AngleTo(position, orbitpoint) - driftangle) * 0.01f;
                            }
                            // If the protected enemy heals, the baseline rises with it, so only a
                            // drop below the highest value seen counts as a hit.
                            if (protecting != null)
                            {
                                if (protectinglasthp < protecting.hitpoints)
                                {
                                    protectinglasthp = protecting.hitpoints;
                                }
                            }
                            // The laser triggers when the protected enemy fell below the baseline
                            // or died. With nothing to protect, it triggers when this unit was hit
                            // this frame. It also triggers whenever protectinghit is set, which is
                            // cleared first.
                            if ((protecting != null && protectinglasthp > protecting.hitpoints) || (protecting != null && protecting.dead == true) || ((protecting == null && hitthisframe == true) || protectinghit == true))
                            {
                                protectinghit = false;
                                // The laser fires only once spawnspeed has a length under 1.
                                // Otherwise SetEnemyToProtect is called again with the same target
                                // instead.
                                if (DistanceSq(Vector2.Zero, spawnspeed) < 1)
                                {
                                    // lasertimer = 1 starts the beam phase from the next frame.
                                    // laserangle is fixed at the target's current direction and is
                                    // not updated while firing.
                                    exclamationpercent = 1;
                                    lasertimer = 1;
                                    laserangle = AngleTo(position, target);
                                    // Protecting a version 3 type 0 Konthet gives three yellow
                                    // beams, at laserangle and laserangle ±1, instead of one red
                                    // beam.
                                    if (protecting is Konthet && protecting.enemytype == 0 && protecting.version == 3)
                                    {
                                        new KonthetInstantLaser(position, laserangle, Color.Yellow, this, 45, 20, true);
                                        new KonthetInstantLaser(position, laserangle - 1, Color.Yellow, this, 45, 20, true);
                                        new KonthetInstantLaser(position, laserangle + 1, Color.Yellow, this, 45, 20, true);
                                    }
                                    else
                                    {
                                        new KonthetInstantLaser(position, laserangle, Color.Red, this, 45, 20, true);
                                    }
                                    Sound.Play("alert", 0.8f);
                                }
                                else
                                {
                                    SetEnemyToProtect(protecting);
                                }
                            }
                            // Outside the beam phase, type 1 spins its body 2 degrees per frame
                            // and turns look and looktarget 2 degrees the other way. This keeps
                            // the eye's on-screen direction steady.
                            drawangle += 2;
                            look = RotateVectorAroundPoint(look, new Vector2(0, 0), -MathHelper.ToRadians(2));
                            looktarget = RotateVectorAroundPoint(looktarget, new Vector2(0, 0), -MathHelper.ToRadians(2));
                        }
                    }
                    // When not looping vertically, driftangle is folded into [0, π] near the top
                    // band and into [-π, 0] near the bottom band, reflecting the drift off the
                    // edges.
                    if (position.Y < screentopthreshold && loopvertically == false)
                    {
                        driftangle = Math.Abs(MathHelper.WrapAngle(driftangle));
                    }
                    else if (position.Y > playheight - screenbottomthreshold && loopvertically == false)
                    {
                        driftangle = -Math.Abs(MathHelper.WrapAngle(driftangle));
                    }
                    // Each frame, type 1 emits a glow at its centre and a trail particle from one
                    // of its three orbs, cycling with frame % 3. The trail moves opposite to
                    // speed.
                    if (enemytype == 1)
                    {
                        new Particle(position, Vector2.Zero, 0, 0.5f, 1.5f, Color.White, new Color(drawcolor, 0), RandUnit() * 5, 10, 3);
                        new Particle(GetOrbPos(frame % 3, 1), -speed * 2, 0, 0.5f, 0, drawcolor, drawcolor, RandUnit() * 5, 20, 3);
                    }
                    KeepOnScreen(0);
                }
                else
                {
                    speed = Vector2.Zero;
                }
                // outofrangetime counts frames a plain type 0 spends farther than 300 units (90000
                // squared) from its target. Type 1 and dengrahx instances keep it at 0, and
                // HixantExists() pins it at 600.
                if (DistanceSq(position, target) < 90000 || enemytype == 1 || dengrahx != null)
                {
                    outofrangetime = 0;
                }
                else
                {
                    outofrangetime++;
                }
                if (HixantExists())
                {
                    outofrangetime = 600;
                }
                // This is the type 0 spin, counting spintime down from 160. At spintime 30, a
                // version 2+ instance with outofrangetime below brickheight adds 8 (or 28 when
                // Randomized). spintime later returns to 30, so the extension repeats for as long
                // as that condition holds.
                if (spintime > 0 && enemytype == 0)
                {
                    if (version >= 2 && spintime == 30 && outofrangetime < brickheight)
                    {
                        if (Enemy.Randomized)
                        {
                            spintime += 28;
                        }
                        else
                        {
                            spintime += 8;
                        }
                    }
                    // This local speed shadows the field: it is the 9-degree spin step, applied to
                    // drawangle and undone on look and looktarget.
                    int speed = 9;
                    drawangle += speed;
                    look = RotateVectorAroundPoint(look, new Vector2(0, 0), -MathHelper.ToRadians(speed));
                    looktarget = RotateVectorAroundPoint(looktarget, new Vector2(0, 0), -MathHelper.ToRadians(speed));

                    spintime--;
                    // Since spintime is decremented before this check, a spin from 160 fires at
                    // 156, 152, … 32, which is 32 shots, unless a Hixant exists.
                    if (spintime % 4 == 0 && spintime > 30 && !HixantExists())
                    {
                        // laserdir is the eye's world direction: the angle of looktarget plus
                        // drawangle.
                        Vector2 laserdir = AngleToVector(AngleTo(Vector2.Zero, looktarget) + MathHelper.ToRadians(drawangle));
                        // Randomized mode adds a PandemoniumShot at spintime values that are
                        // multiples of 28, no more than 140 and above 30: 140, 112, 84 and 56.
                        if (Enemy.Randomized && spintime <= 140 && spintime % 28 == 0)
                        {
                            PandemoniumShot(0, version / 2f, position + laserdir, AngleTo(Vector2.Zero, laserdir), true);
                        }
                        // The shot colour is a random hue in Randomized mode, else red, green or
                        // yellow for versions 0–2. Higher versions take the hue from frame / 120
                        // at half saturation.
                        Color color;
                        if (Enemy.Randomized == true)
                        {
                            color = HSV(GetRandomHue(), 1, 1, 1);
                        }
                        else if (version == 0)
                        {
                            color = new Color(255, 50, 50);
                        }
                        else if (version == 1)
                        {
                            color = new Color(0, 255, 0);
                        }
                        else if (version == 2)
                        {
                            color = new Color(255, 255, 0);
                        }
                        else
                        {
                            color = HSV(frame / 120f, 0.5f, 1, 1);
                        }
                        // Later shots in a spin get a smaller Num and a larger Time: spintime 156
                        // gives 39 and -61, while spintime 32 gives 8 and 63. Dengrahx-attached
                        // shots start 15 look-lengths out instead of 3, move twice as fast and use
                        // lasertype 1. Randomized shots use a fixed 180 and 0.
                        if (dengrahx != null)
                        {
                            new KonthetLaser(position + laserdir * 15 * Distance(Vector2.Zero, looktarget), laserdir * 8, new Color(0, (float)rand.NextDouble(), 1), (int)(spintime / 4f), 8, 95 - spintime, this, 1);
                        }
                        else
                        {
                            if (Enemy.Randomized == true)
                            {
                                new KonthetLaser(position + laserdir * 3 * Distance(Vector2.Zero, looktarget), laserdir * 4, color, 180, 8, 0, this, 0);
                            }
                            else
                            {
                                new KonthetLaser(position + laserdir * 3 * Distance(Vector2.Zero, looktarget), laserdir * 4, color, (int)(spintime / 4f), 8, 95 - spintime, this, 0);
                            }
                        }
                        // The clamped third argument rises from 0 at spintime 180 to 1 at spintime
                        // 100 (0.3 at 156). Versions below 2 subtract version * 0.5. Version 2+
                        // layers two sounds, one with that offset.
                        if (version < 2)
                        {
                            Sound.Play("shot3", 0.8f, MathHelper.Clamp((180 - spintime) / 80f, 0, 1) - version * 0.5f, true, position);
                        }
                        else
                        {
                            Sound.Play("shot3", 0.6f, MathHelper.Clamp((180 - spintime) / 80f, 0, 1), true, position);
                            Sound.Play("shot3", 0.6f, MathHelper.Clamp((180 - spintime) / 80f, 0, 1) - version * 0.5f, true, position);
                        }
                    }
                    // Version 2+ steers during the spin. The eye's world angle closes 1/100 of its
                    // wrapped gap to the target each frame (1/50 with dengrahx). It is then turned
                    // back into a body-relative looktarget by subtracting drawangle.
                    if (version >= 2)
                    {
                        float targetangle = AngleTo(position, target);
                        float aimangle = AngleTo(Vector2.Zero, looktarget) + MathHelper.ToRadians(drawangle);
                        if (dengrahx != null)
                        {
                            aimangle += MathHelper.WrapAngle(targetangle - aimangle) / 50;
                        }
                        else
                        {
                            aimangle += MathHelper.WrapAngle(targetangle - aimangle) / 100;
                        }
                        looktarget = CircleToSquare(AngleToVector(aimangle - MathHelper.ToRadians(drawangle))) * 5;
                    }
                }
                else
                {
                    // Outside a spin, a type 0 keeps turning 9 per frame until drawangle is a
                    // multiple of 360. Negative values are first raised into the positive range.
                    if (enemytype == 0)
                    {
                        while (drawangle < 0)
                        {
                            drawangle += 360;
                        }
                        if (drawangle % 360 != 0)
                        {
                            drawangle += 9;
                        }
                    }
                    // && binds before ||, so this engages when within 300 units, for an idle type
                    // 1, with dengrahx, or while the mark is showing.
                    if (DistanceSq(position, target) < 90000 || enemytype == 1 && lasertimer == 0 || dengrahx != null || exclamationpercent > 0)
                    {
                        float angle = AngleTo(position, target);
                        // An idle type 1 looks along its travel direction instead of at the
                        // target.
                        if (enemytype == 1 && lasertimer == 0)
                        {
                            angle = AngleTo(Vector2.Zero, speed);
                        }
                        looktarget = CircleToSquare(AngleToVector(angle - MathHelper.ToRadians(drawangle))) * 5;
                        // On first sighting, a plain type 0 shows the mark on the side opposite
                        // looktarget.X and plays an alert. looking stays true while engaged, so
                        // this happens once per engagement.
                        if (looking == false && exclamationpercent == 0 && enemytype == 0 && dengrahx == null && HixantSucking() == false)
                        {
                            exclamationpercent = 1;
                            exclamationside = -Math.Sign(looktarget.X);
                            Sound.Play("alert", 0.4f, 0.2f);
                        }
                        looking = true;
                        // shottimer gains 1 per engaged frame. Above 140 (or above 100 for version
                        // 2+) it starts a 160-frame spin. Disengaged frames drain it by 1, with a
                        // floor of 0, so a short escape only partly resets it.
                        shottimer++;
                        if (shottimer > 140 || (shottimer > 100 && version >= 2))
                        {
                            spintime = 160;
                            shottimer = 0;
                        }
                        trackingplayer = true;
                    }
                    else
                    {
                        looking = false;
                        shottimer -= 1;
                        if (shottimer < 0)
                        {
                            shottimer = 0;
                        }
                        // When disengaged, version 3 looks along its drift. Others pick a random
                        // integer eye offset from -5 to 5 on each axis at frame % 120 == 119, or
                        // right after losing track of the player.
                        if (version == 3)
                        {
                            looktarget = CircleToSquare(AngleToVector(driftangle)) * 5;
                        }
                        else if (frame % (60 * 2) == 119 || trackingplayer == true)
                        {
                            looktarget = new Vector2(rand.Next(-5, 6), rand.Next(-5, 6));
                            trackingplayer = false;
                        }
                    }
                }
                // look closes 10% of its gap to looktarget each frame. A gap of 5 shrinks to about
                // 0.6 after 20 frames.
                look = Vector2.Lerp(look, looktarget, 0.1f);
                // Adds a vertical bob of up to ±0.3 with a period of 40π, about 126 frames.
                speed.Y += (float)Math.Sin(frame / 20f) * 0.3f;
                // The spawn impulse adds twice its value and decays 6% per frame, falling to about
                // 29% after 20 frames.
                speed += spawnspeed * 2;
                spawnspeed *= 0.94f;
                SetSoundThings();
                // If the protected enemy's offset has shifted more than 40 units from
                // lastprotectpos while the link is visible, the link starts fading. Otherwise
                // lastprotectpos follows the offset, and DrawSpecial draws the link from that
                // stored offset.
                if (enemytype == 1 && faderadio == false && protecting != null)
                {
                    if (radioanimation > 0 && DistanceSq(protecting.position - position, lastprotectpos) > 40 * 40)
                    {
                        faderadio = true;
                    }
                    else
                    {
                        lastprotectpos = protecting.position - position;
                    }
                }
                // A disabled instance that still has hitpoints dies at once without dropping
                // items.
                if (disabled == true && hitpoints > 0)
                {
                    hitpoints = 0;
                    donotspawnitems = true;
                    Death();
                }
                base.Update();
            }
            /// <summary>
            /// A type 0 instance without dengrahx starts its looping "konthet" sound once, at
            /// volume 0 and outside Mission edit mode. Each frame the volume is 1 - d/400, times
            /// 1.3 plus 0.2, clamped to 0..1, then scaled by GetVolumeMult. At 200 units this gives
            /// 0.85, and it reaches 0 only beyond about 462 units.
            /// </summary>
            void SetSoundThings()
            {
                if (enemytype == 0 && sound == null && dengrahx == null)
                {
                    if (gamemode != GameMode.Mission || editmode == false)
                    {
                        sound = Sound.Play("konthet", 0, RandUnit() * 0.3f, true, position, true);
                    }
                }
                if (enemytype == 0 && sound != null)
                {
                    float volume = 1 - Distance(position, GetNearestPlayer(position)) / 400;
                    volume = MathHelper.Clamp(volume * 1.3f + 0.2f, 0, 1);
                    sound.Volume = Sound.GetVolumeMult(position) * volume;
                    sound.Pan = Sound.GetPan(position);
                }
            }
            /// <summary>
            /// With dengrahx, the shot id is logged in hitby and hittime (time 0). The damage then
            /// goes to dengrahx on hitbox 0, and its result is returned.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                if (dengrahx != null)
                {
                    hitby.Add(shotid);
                    hittime.Add(0);
                    return dengrahx.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, 0);
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override void Delete()
            {
                base.Delete();
            }
            /// <summary>
            /// Draws editor cell (12, 7) unrotated, then cell (14, 1) rotated by drawangle, both
            /// scaled by size. DrawSection moves version 2+ type 0 cells 8 rows down.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                DrawSection(spriteBatch, texture, position, 12, 7, 0, 64, 0, Vector2.One * size);
                DrawSection(spriteBatch, texture, position, 14, 1, 0, 64, MathHelper.ToRadians(drawangle), Vector2.One * size);
            }
            /// <summary>
            /// The radio link is drawn in its own camera-transformed batch. This happens only for a
            /// live type 1 outside cutscenes whose protected enemy is another live, undeleted
            /// enemy, and only while radioanimation is above 0.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (enemytype == 1 && dead == false && protecting != this && radioanimation > 0 && inEnemyCutscene == false && protecting != null && protecting.deleteimmediately == false && protecting.dead == false)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    DrawRadioThing(spriteBatch, position, lastprotectpos, radioanimation, 48, 90, frame);
                    spriteBatch.End();
                }
            }
            /// <summary>
            /// Dots are placed every spacing units from position + pos2 back toward position,
            /// scrolling 2 units per frame. A zero-length link draws nothing. Dot width ramps over
            /// the first and last mindistance units: with mindistance 90 on a 300-unit link, a dot
            /// at 45 has factor 0.5.
            /// </summary>
            public void DrawRadioThing(SpriteBatch spriteBatch, Vector2 position, Vector2 pos2, float radioanimation, int spacing, int mindistance, int frame)
            {
                float linklength = Distance(Vector2.Zero, pos2);
                float angle = AngleTo(pos2, Vector2.Zero);
                {
                    int dotdist = frame * 2 % spacing;
                    while (dotdist < linklength)
                    {
                        float dotpercent = (float)dotdist / linklength;
                        float rad = Math.Min((float)dotdist / mindistance, 1);
                        rad *= Math.Min((linklength - dotdist) / mindistance, 1);
                        // Dot height follows radioanimation capped at 1, scaled by 0.7 plus 0.3
                        // times TriangleWaveSin. Alpha is 0.5 times 1 - hixantpercent, capped at
                        // 1.
                        DrawBasic(spriteBatch, particlegraphics, position + pos2 * (1 - dotpercent), new Rectangle(145, 262, 53, 53), angle, new Vector2(0.5f * rad, 0.5f * Math.Min(radioanimation, 1)) * (TriangleWaveSin(dotdist / 10f) * 0.3f + 0.7f), new Color(0, 1, 0, 0.5f * Math.Min(1 - hixantpercent, 1)));
                        dotdist += spacing;
                    }
                }
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (dengrahx != null)
                {
                    return;
                }
                // look's X and Y are rounded, shifted by 5 and clamped to 0..10, giving index Y +
                // X*11 in 0..120, laid out 16 per row. For example, look (0, 0) gives 60: column
                // 12, row 3.
                int eyeframe = (int)MathHelper.Clamp((float)Math.Round(look.Y + 5), 0, 10) + (int)MathHelper.Clamp((float)Math.Round(look.X + 5), 0, 10) * 11;
                int eyecolumn = eyeframe % 16;
                int eyerow = (int)eyeframe / 16;
                // The type 0 spawn reveal: over the first half of spawnpercent the ring widens to
                // 64 pixels. Over the second half the core and eye sweep across from the left,
                // covering it. At 0.75 the ring shows pixels 32–64 and the core 0–32.
                if (spawning == true && dead == false && enemytype == 0)
                {
                    int ringreveal = (int)(spawnpercent * 128);
                    int corereveal = (int)(spawnpercent * 128) - 64;
                    ringreveal = (int)MathHelper.Clamp(ringreveal, 0, 64);
                    corereveal = (int)MathHelper.Clamp(corereveal, 0, 64);
                    DrawSection(spriteBatch, texture, position, 9, 7, corereveal, ringreveal, MathHelper.ToRadians(drawangle), Vector2.One);
                    DrawSection(spriteBatch, texture, position, 10 + coreoffset, 7, 0, corereveal, 0, Vector2.One);
                    DrawSection(spriteBatch, texture, position, eyecolumn, eyerow, 0, corereveal, MathHelper.ToRadians(drawangle), Vector2.One);
                    return;
                }
                // A type 1 draws three orbs clipped by despawnanim. The scale (spawnframe/20, 8 -
                // spawnframe/20*7) goes from (0, 8) at spawnframe 0 to (1, 1) at 20, and the orbs
                // use 0.6 of it.
                if (enemytype == 1)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        DrawSection(spriteBatch, texture, GetOrbPos(i, 1), 10 + coreoffset, 7, 0, (int)(64 - despawnanim * 64), coreangle + i + 2, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7) * 0.6f);
                    }
                }
                // During despawn, a full backdrop cell (column 15 for type 0, 14 for type 1) sits
                // under the core, which shrinks from the right as despawnanim rises.
                if (despawnanim > 0)
                {
                    if (enemytype == 0)
                    {
                        DrawSection(spriteBatch, texture, position, 15, 7, 0, 64, coreangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7));
                    }
                    else
                    {
                        DrawSection(spriteBatch, texture, position, 14, 7, 0, 64, coreangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7));
                    }

                }
                DrawSection(spriteBatch, texture, position, 10 + coreoffset, 7, 0, (int)(64 - despawnanim * 64), coreangle, new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7));
                DrawSection(spriteBatch, texture, position, eyecolumn, eyerow, 0, 64, MathHelper.ToRadians(drawangle), new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7));
                if (exclamationpercent > 0 && dead == false)
                {
                    // The warning mark pops in: its width reaches full almost at once, and its
                    // scale shrinks from 3 to 1 over the first 10 units of poptime.
                    float poptime = (1 - exclamationpercent) * 90;
                    float markwidth = (float)Math.Sin(poptime / 90 * 3.1415926536f) * 4;
                    markwidth = Math.Min(markwidth * 3, 1);
                    float markscale = 3 - poptime / 5;
                    if (markscale < 1)
                    {
                        markscale = 1;
                    }
                    // The type 0 mark is drawn at 80% size.
                    if (enemytype == 0)
                    {
                        markscale *= 0.8f;
                    }
                    if (exclamationpercent > 0)
                    {
                        // The mark sits 20 units up and 20 to one side. Type 1 uses the side
                        // opposite the laser's horizontal direction; type 0 uses the side chosen
                        // when it spotted the player.
                        int side;
                        if (enemytype == 1)
                        {
                            side = -Math.Sign(AngleToVector(laserangle).X);
                        }
                        else
                        {
                            side = exclamationside;
                        }
                        DrawBasic(spriteBatch, texture[32], RoundVector(position + new Vector2(side * 20, -20)), new Rectangle(960, 448, 64, 64), 0, new Vector2(markwidth, 1) * markscale, Color.White);
                    }
                }
            }
            /// <summary>
            /// Places the three orbs 120 degrees apart and 15 * size from the centre, turning with
            /// drawangle.
            /// </summary>
            Vector2 GetOrbPos(int i, float size)
            {
                return position + AngleToVector(i * MathHelper.ToRadians(120) - MathHelper.ToRadians(drawangle)) * 15 * size;
            }
            /// <summary>
            /// Draws horizontal pixels leftborder..rightborder of the 64×64 cell at (x, y). The
            /// origin moves by leftborder so the slice stays where it sits in the full cell.
            /// Version 1 is tinted green, type 0 uses sheet 26 and type 1 sheet 32. Borders outside
            /// 0..64 or reversed draw nothing.
            /// </summary>
            void DrawSection(SpriteBatch spriteBatch, Texture2D[] texture, Vector2 position, int x, int y, int leftborder, int rightborder, float angle, Vector2 scale)
            {
                Color color;
                if (version != 1)
                {
                    color = GetDefaultColor();
                }
                else
                {
                    color = new Color(0, 1, 0, GetDefaultAlpha());
                }
                if (version >= 2 && enemytype == 0)
                {
                    y += 8;
                }
                if (rightborder < leftborder || leftborder < 0 || rightborder > 64)
                {
                    return;
                }
                int sheetindex = 26;
                if (enemytype == 1)
                {
                    sheetindex = 32;
                }
                DrawBasic(spriteBatch, texture[sheetindex], position, new Rectangle(x * 64 + leftborder, y * 64, rightborder - leftborder, 64), angle, scale, color, SpriteEffects.None, new Vector2(32 - leftborder, 32));
            }
            /// <summary>
            /// Version 3 appends Font.Greek(3) to the name.
            /// </summary>
            public override string GetName()
            {
                if (version == 3)
                {
                    return "Konthet " + Font.Greek(3);
                }
                return base.GetName();
            }
            /// <summary>
            /// Returns a 2×2 array holding (type, 0) and (type, 1).
            /// </summary>
            public override int[,] GetComponentTypes()
            {
                int[,] componenttypes = new int[2, 2];
                componenttypes[0, 0] = type;
                componenttypes[1, 0] = type;
                componenttypes[1, 1] = 1;
                return componenttypes;
            }
            /// <summary>
            /// Returns the two attack names in this order.
            /// </summary>
            public override string[] GetAttackNames()
            {
                return new string[] { "0Spaser Helix", "Satellite Beam" };
            }
        }
        public partial class KonthetLaser : EnemyShot
        {
            /// <summary>
            /// The base length is scaled by the owner's version: ×1.3 for version 1, ×1.8 for
            /// version 2 and above.
            /// </summary>
            float length;
            /// <summary>
            /// Holds one particle strand, or three when swirly; only the first strand emits
            /// particles.
            /// </summary>
            List<ParticleSp> lasers;
            /// <summary>
            /// time starts at 0 and maxtime takes the Time argument.
            /// </summary>
            int time;
            int maxtime;
            int num;
            /// <summary>
            /// True when the owner's version is above 0 or the owner is a GigaDengrahx, which gives
            /// three strands instead of one.
            /// </summary>
            bool swirly;
            /// <summary>
            /// owner is assigned first because length and swirly read its version. lasertype 1 uses
            /// PlasmaWind strands with triple width, 20× particles and square particles. Other
            /// types use Laser strands with graphics shifted 128 in Y. The first strand's
            /// particlepercent is then scaled by 0.03 and the rest are zeroed. Each strand is
            /// updated once before being stored.
            /// </summary>
            public KonthetLaser(Vector2 Position, Vector2 Speed, Color color, int Num, float Length, int Time, Enemy Owner, int lasertype)
            {
                owner = Owner;
                position = Position;
                speed = Speed;
                length = Length;
                if (owner.version == 1)
                {
                    length *= 1.3f;
                }
                if (owner.version >= 2)
                {
                    length *= 1.8f;
                }
                time = 0;
                maxtime = Time;
                num = Num;
                swirly = owner.version > 0 || owner is GigaDengrahx;
                lasers = new List<ParticleSp>();
                for (int i = 0; i < (swirly ? 3 : 1); i++)
                {
                    ParticleSp laser;
                    if (lasertype == 1)
                    {
                        laser = new ParticleSp(ParticleSpType.PlasmaWind);
                        laser.laserwidth *= 3;
                        laser.particlepercent *= 20;
                        laser.squareparticles = true;
                    }
                    else
                    {
                        laser = new ParticleSp(ParticleSpType.Laser);
                        laser.graphics.Y += 128;
                    }
                    laser.colortarget = color;
                    laser.customlasercolor = true;
                    if (i == 0)
                    {
                        laser.particlepercent *= 0.03f;
                    }
                    else
                    {
                        laser.particlepercent = 0;
                    }
                    laser.endparticle = false;
                    laser.Update();
                    lasers.Add(laser);
                }
                // A flash particle is spawned in the first strand's colour, oriented along speed,
                // before Init() runs.
                new Main.Particle(position, Vector2.Zero, 3, 0, 3, lasers[0].color, Color.Black, 0, 10, new Vector2(0.2f, 1), new Vector2(0.2f, 1), AngleTo(Vector2.Zero, speed));
                Init();
            }
        }
    }
}
