/*
 * Runs a sword swing, and part of a beam shot's firing delay, once per frame. Sword.Update has two
 * phases. While deletetimer is above -1 it only fades shadow clones until deletion. Otherwise it
 * splits the frame into division substeps; each substep advances time, builds the blade-tip offset
 * for the current swipenum, spawns particles and tests hits along the blade, then decides whether
 * to chain, fade or delete. State carries between frames through time, frame, lastposition,
 * shadowoffset and firstframe. BokiBeam.SetShotDelay sets a random cooldown and doubles it under
 * one powerup or cheat.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        #region sword
        public partial class Sword : PlayerShot
        {
            /// <summary>
            /// Called every frame. The substep loop reads lastposition, which is written only at
            /// the very end, so the first loop each frame interpolates from where the player was
            /// when the previous Update finished.
            /// </summary>
            public override void Update()
            {
                // Returning here skips the lastposition update and the tornado logic, so a dead
                // owner's sword does nothing but flag itself for deletion.
                if (!player.alive)
                {
                    delete = true;
                    return;
                }
                // Raises Boki's drillkickdelay to at least 2 on every frame the sword exists,
                // including during the fade phase.
                if (player is Boki && (player as Boki).drillkickdelay < 2)
                {
                    (player as Boki).drillkickdelay = 2;
                }
                // Any deletetimer above -1 means the swing has ended and is fading; the swing
                // branch below runs only while it is -1 or lower. Setting 1 gives a fade of about
                // ten frames, and setting 0 deletes on the next frame, because 0 - 0.1 is already
                // at or below 0.
                if (deletetimer > -1)
                {
                    deletetimer -= 0.1f;
                    if (deletetimer <= 0)
                    {
                        delete = true;
                    }
                    else if (typesb[3])
                    {
                        // Two clones mirrored 150 units either side of the player along
                        // splitangle, fading with the timer: at deletetimer 0.5 the opacity byte
                        // is 90.
                        player.shadowclones.Add(AngleToVector(splitangle) * -150);
                        player.shadowcloneopacity.Add((byte)(180*deletetimer));
                        player.shadowcloneframe.Add(-1);
                        player.shadowclones.Add(AngleToVector(splitangle) * 150);
                        player.shadowcloneopacity.Add((byte)(180 * deletetimer));
                        player.shadowcloneframe.Add(-1);
                    }
                    else if (typesb[7])
                    {
                        // Only swipe 1 leaves a fading clone, whose animation frame creeps from
                        // 36.6 to 37 as deletetimer falls from 1 to 0.
                        if (swipenum == 1)
                        {
                            player.shadowclones.Add(position - player.positioncenter());
                            player.shadowcloneopacity.Add((byte)(180 * deletetimer));
                            player.shadowcloneframe.Add(36.6f + (1-deletetimer) * 0.4f);
                        }
                    }
                }
                else
                {
                    if (typesb[3])
                    {
                        // On swipes 0 and 3 the clone opacity ramps up with time: time*3 is
                        // clamped to 1, so time 0.1 gives 54 and full 180 is reached near time
                        // 0.33.
                        if (swipenum == 0 || swipenum == 3)
                        {
                            // shadowoffset flips sign on every substep (further down), but since
                            // both signs are added as a pair, the two clones still sit on opposite
                            // sides.
                            player.shadowclones.Add(AngleToVector(splitangle) * -150 * shadowoffset);
                            player.shadowcloneopacity.Add((byte)(MathHelper.Clamp(time * 3, 0, 1) * 180));
                            player.shadowcloneframe.Add(-1);
                            player.shadowclones.Add(AngleToVector(splitangle) * 150 * shadowoffset);
                            player.shadowcloneopacity.Add((byte)(MathHelper.Clamp(time * 3, 0, 1) * 180));
                            player.shadowcloneframe.Add(-1);
                        }
                        else if (frame > 0)
                        {
                            player.shadowclones.Add(AngleToVector(splitangle) * -150 * shadowoffset);
                            player.shadowcloneopacity.Add((byte)180);
                            player.shadowcloneframe.Add(-1);
                            player.shadowclones.Add(AngleToVector(splitangle) * 150 * shadowoffset);
                            player.shadowcloneframe.Add(-1);
                            player.shadowcloneopacity.Add((byte)180);
                        }
                    }
                    else if (typesb[7])
                    {
                        // One clone at the blade origin relative to the player center, at full
                        // opacity. Its animation frame follows time: swipe 0 runs 34 to 35. Later
                        // swipes run 35 to 35.2 while time is under 0.4, then 36 onward; for
                        // example, time 0.7 gives 36.3.
                        player.shadowclones.Add(position - player.positioncenter());
                        player.shadowcloneopacity.Add((byte)255);
                        if (swipenum == 0)
                        {
                            player.shadowcloneframe.Add(34 + time);
                        }
                        else
                        {
                            if (time < 0.4f)
                            {
                                player.shadowcloneframe.Add(35 + time * 0.5f);
                            }
                            else
                            {
                                player.shadowcloneframe.Add(36 + (time - 0.4f) * 1f);
                            }
                        }
                    }

                    // Splitting the frame into division substeps samples the blade path more
                    // densely. Each substep adds 1/division of the per-frame time step, so the
                    // swing's length in frames does not depend on division.
                    for (int i = 0; i < division; i++)
                    {
                        // Local swords track the player: the origin is lerped from lastposition to
                        // the current center. With division 4, substep 0 sits 25% of the way. It
                        // is then moved 5 units in the facing direction and 10 in +Y. Remote shots
                        // keep their own position.
                        if (!remoteshot)
                        {
                            position = Vector2.Lerp(lastposition, player.positioncenter(), (float)(i + 1) / division);
                            position.X += player.direction * 5;
                            position.Y += 10;
                        }
                        // Per-frame time step: speed/11 for typesb[8], a fixed 1/10 for typesb[6]
                        // on swipe 3, speed/30 or speed/24 for swipe 2, speed/12 for swipe 3, and
                        // speed/10 otherwise. Example: speed 1, division 2, default case adds 1/20
                        // per substep, so time reaches 1 after 10 frames.
                        if (typesb[8])
                        {
                            time += speed * 1 / (11 * division);
                        }
                        else if (typesb[6] && swipenum == 3)
                        {
                            time += 1f / (10 * division);
                        }
                        else if (swipenum == 2)
                        {
                            if (typesb[6])
                            {
                                time += speed * 1 / (30 * division);
                            }
                            else
                            {
                                time += speed * 1 / (24 * division);
                            }
                        }
                        else if (swipenum == 3)
                        {
                            time += speed * 1 / (12 * division);
                        }
                        else //all others
                        {
                            time += speed * 1 / (10 * division);
                        }
                        // Split shape: length is 70 + 90·sin(πt), peaking at 160 when t is 0.5.
                        // The angle sweeps from 80° down to -130°, Y is squashed by 1.9, and even
                        // swipes are mirrored in Y, so chained swipes alternate. It always uses
                        // behindcharacter 0.
                        if (typesb[8]) //split
                        {
                            length = PercentageFull(time) * 90 + 70;
                            angle = MathHelper.ToRadians(80 - time * 210); 
                            offset = AngleToVector(angle) * length;
                            offset.Y /= 1.9f;
                            behindcharacter = 0;
                            if (swipenum % 2 == 0) { offset.Y = -offset.Y; }
                        }
                        else if (swipenum == 0)
                        {
                            // Swipe 0: length 50, rising to 110 at mid-swing, then back to 50. The
                            // angle sweeps from 130° to -130°, with Y halved. behindcharacter
                            // becomes 1 whenever the offset's Y is not positive; later lines use
                            // it to put particles on layer 0, or pass behindcharacter*3 as a
                            // layer.
                            length = PercentageFull(time) * 60 + 50; 
                            angle = MathHelper.ToRadians(130 - time * 260);
                            offset = AngleToVector(angle) * length;
                            offset.Y /= 2;
                            behindcharacter = offset.Y > 0 ? 0 : 1; 
                        }
                        else if (swipenum == 1)
                        {
                            // Swipe 1 sweeps the opposite way, from -140° to 45°, with length
                            // peaking at 150 and Y divided by 1.5.
                            length = PercentageFull(time) * 90 + 60;
                            angle = MathHelper.ToRadians(-140 + time * 185);
                            offset = AngleToVector(angle) * length; //0 is right
                            offset.Y /= 1.5f;
                            behindcharacter = offset.Y > 0 ? 0 : 1;
                        }
                        else if (swipenum == 2)
                        {
                            // Swipe 2 spins: length goes from 50 up to 180 at mid-swing. The angle
                            // lerps from 480° to -180°, which is 660°, or from 480° to -540° under
                            // typesb[6], which is 1020°.
                            length = PercentageFull(time) * 130 + 50;
                            if (typesb[6])
                            {
                                angle = MathHelper.ToRadians(MathHelper.Lerp(480, -540, time));
                            }
                            else
                            {
                                angle = MathHelper.ToRadians(MathHelper.Lerp(480, -180, time));
                            }
                            offset = AngleToVector(angle) * length; //0 is right
                            offset.Y /= 2; offset.X += 10;
                            // Until time 0.8, points with negative X are pulled in by 1.4. The
                            // whole tip is then shifted by up to -30 in Y as sin(πt/2) climbs
                            // toward 1.
                            if (offset.X < 0 && time < 0.8f)
                            {
                                offset.X /= 1.4f;
                            }
                            offset.Y -= PercentageHalf(time) * 30;
                            behindcharacter = offset.Y > 0 ? 0 : 1;
                        }
                        else if (swipenum == 3)
                        {
                            if (typesb[6])
                            {
                                // Under typesb[6], swipe 3 keeps turning at 360° per unit of time,
                                // and nothing below ends it by time alone. Length is 90 plus up to
                                // 30 from clamped time, plus a bonus of up to 100 that shrinks
                                // toward 0 as frame grows relative to division.
                                length = PercentageHalf(MathHelper.Clamp(time, 0, 1)) * 30 + 90;
                                length += 100 * MathHelper.Max(1 - frame / division / 100, 0);
                                angle = MathHelper.ToRadians(-130 + time * 360); 
                            }
                            else
                            {
                                length = PercentageFull(time) * 30 + 100;
                                // Plain swipe 3 turns through 400° with length between 100 and
                                // 130, and Y divided by 1.2.
                                angle = MathHelper.ToRadians(-130 + time * 400);
                            }
                            
                            offset = AngleToVector(angle) * length;
                            if (!typesb[6])
                            {
                                offset.Y /= 1.2f;
                            }
                            behindcharacter = offset.Y > 0 ? 0 : 1; 
                            if (typesb[6])
                            {
                                // Every third value of frame spawns a tornado particle at the
                                // origin, angled from the player center toward the previous center
                                // shifted by cameramove.
                                if (frame % 3 == 0)
                                {
                                    new ParticleTornado(position, AngleTo(player.positioncenter(), lastposition + new Vector2(cameramove,0)), 50, 1, color);
                                }
                            }
                        }
                        // Wind weather enlarges the typesb[6] blade by half again, before the
                        // facing mirror and type scaling.
                        if (typesb[6] && IsWeather(WeatherEffect.Wind))
                        {
                            offset *= 1.5f;
                        }
                        // The shapes above are defined for non-negative direction; facing the
                        // other way mirrors X here, so swipe angles need no per-direction
                        // variants.
                        direction = player.direction;
                        if (direction < 0) { offset.X = -offset.X; }
                        // Type scaling is applied last, and angle is then recomputed from the
                        // final offset, so particles and sparks point along the blade as drawn
                        // rather than the raw sweep angle.
                        if (typesb[3])
                        {
                            offset *= 0.85f;
                        }
                        else if (typesb[9])
                        {
                            offset *= 1.5f;
                        }
                        angle = AngleTo(Vector2.Zero, offset);

                        // typesb[6] picks white in wind; otherwise it picks full green with red
                        // and blue each random in 0..254 (the upper bound of Next is exclusive),
                        // rerolled every substep.
                        if (typesb[6])
                        {
                            if (IsWeather(WeatherEffect.Wind))
                            {
                                color = Color.White;
                            }
                            else
                            {
                                color = new Color((byte)rand.Next(0, 255), 255, (byte)rand.Next(0, 255));
                            }
                        }
                        // Under typesb[3] the origin jumps 150 units along splitangle, and the
                        // sign flips each substep. With division 2, substep 0 uses +150·s and
                        // substep 1 uses -150·s, so the blade effects alternate between the two
                        // clones.
                        if (typesb[3])
                        {
                            position = player.positioncenter() + AngleToVector(splitangle) * 150 * shadowoffset;
                            shadowoffset = -shadowoffset;
                        }
                        


                        // Effects are skipped during the first Update; firstframe is cleared only
                        // after the substep loop.
                        if (!firstframe)
                        {
                            // typesb[0] and typesb[2] draw a laser-style streak from origin to
                            // tip, unless powerup 8 is on. The loop body runs exactly once. The
                            // particle kind is wind for typesb[2], lightning under non-lava water,
                            // and laser otherwise.
                            if ((typesb[0] || typesb[2]) && !player.Powerup(8))
                            {
                                for (int l = 0; l < 1; l++)
                                {
                                    if (typesb[2])
                                    {
                                        particle = new ParticleSp(ParticleSpType.Wind);
                                    }
                                    else if (IsUnderWater(position + offset/2) && !waterIsLava)
                                    {
                                        particle = new ParticleSp(ParticleSpType.Lightning);
                                    }
                                    else
                                    {
                                        particle = new ParticleSp(ParticleSpType.Laser);
                                    }
                                    particle.speed = Vector2.Zero;
                                    // The shrink rate truncates 20·time to an int: time 0.5 gives
                                    // 10, so Y scale drops by 0.1 per tick, and later in the swing
                                    // it shrinks more slowly.
                                    particle.scaleadd = new Vector2(0, -1f / (int)(20f * time));
                                    particle.position = position;
                                    particle.position2 = position + offset;
                                    particle.speed = offset / 22;
                                    particle.deletetime = 1;
                                    particle.endparticle = false;
                                    particle.colorstart = Color.White;
                                    if (typesb[2])
                                    {
                                        if (type2 == 2)
                                        {
                                            particle.colortarget = Color.Purple;
                                        }
                                        else
                                        {
                                            particle.colortarget = Color.Aqua;
                                        }
                                        particle.laserwidth *= 2f;
                                    }
                                    else if (IsUnderWater(position + offset / 2) && !waterIsLava)
                                    {
                                        particle.laserwidth *= 2f;
                                        // Under water the target is the inverted colour, e.g.
                                        // (200,50,0) becomes (55,205,255), with double width and
                                        // 15% slower drift.
                                        particle.colortarget = new Color((255 - color.R), (255 - color.G), (255 - color.B));
                                        particle.speed *= 0.85f;
                                    }
                                    else
                                    {
                                        particle.colortarget = color;
                                    }
                                    particle.noflash = true;
                                    particle.particlepercent = 0;
                                    // Applies on top of any earlier doubling, so typesb[2] or
                                    // water widths end at 2.2 times the default.
                                    particle.laserwidth *= 1.1f;
                                    if (behindcharacter == 1) { particle.layer = 0; }
                                }
                                Vector2 scale = new Vector2(0.6f, 1);
                                // Every other substep, typesb[0] adds a narrow 0.6-wide particle
                                // at the tip, rotated along the blade.
                                if (i % 2 == 0 && typesb[0])
                                {
                                    new Particle(position + offset, Vector2.Zero, 5, 0.4f, 0, color, Color.White, 0, 30, scale, scale, AngleTo(Vector2.Zero, offset), behindcharacter*3);
                                }
                            }
                            else if (typesb[6])
                            {
                                // typesb[6] leaves two white-to-green particles at the tip; the
                                // second one drifts upward, except on swipe 3.
                                new Particle(position + offset, Vector2.Zero, 2, 1f, 0, Color.White, Color.Green, rand.Next(-10, 11), 20, behindcharacter * 3);
                                if (swipenum != 3) { new Particle(position + offset, new Vector2(0,-4), 2, 1.2f, 0.2f, Color.White, Color.Green, rand.Next(-10, 11), 20, behindcharacter*3); }
                            }
                            else if (typesb[9])
                            {
                                // typesb[9] streak runs from 60% of the blade to the tip, with its
                                // colour from HSV of time*2. A second particle at the tip uses the
                                // same HSV input with a random second argument in 0.5–1.
                                particle = new ParticleSp(ParticleSpType.Laser);
                                particle.speed = Vector2.Zero;
                                particle.scale = new Vector2(2, 1);
                                particle.scaleadd = new Vector2(0, -1f / (int)(30f * time));
                                particle.position = position + offset * 0.6f;
                                particle.speed = offset / 50;
                                particle.position2 = position + offset;
                                particle.deletetime = 1;
                                particle.endparticle = false;
                                particle.colortarget = HSV(time*2,1,1);
                                particle.particlepercent = 0;
                                particle.customlasercolor = true;
                                if (behindcharacter == 1) {particle.layer = 0;}
                                new Particle(position + offset, new Vector2(0, -1), 2, 1.5f, 1.5f, HSV(time * 2, (float)rand.NextDouble()*0.5f+0.5f, 1, 1), Color.Black, direction * 10, 50, behindcharacter * 3);
                            }
                            else if (i % 3 == 0 && typesb[4] && swipenum == 2 && time > 0.55f && time < 0.9f)
                            {
                                PlaySoundsBoki(new int[]{4}, 0.6f);
                                int splits = 0;
                                if ((IsUnderWater(position+offset)) || IsWeather(WeatherEffect.Rain))
                                {
                                    splits = 1;
                                }
                                for (int k = -splits; k <= splits; k++)
                                {
                                    // These use shotid2 with a small wavesize, unlike the swipe-3
                                    // shots, which reuse the sword's own shotid.
                                    CombinedShotBoki shot = new CombinedShotBoki(new int[] { 4, 5, -1, -1 }, new int[4], originalshottypes, position + offset, MathHelper.ToRadians(90 - direction * 90 + k * 45),true);
                                    shot.damage = damage;
                                    shot.shotid = shotid2;
                                    shot.wavesize = 0.1f;
                                }
                            }
                            else if (i == 0 && typesb[4] && swipenum == 3)
                            {
                                PlaySoundsBoki(new int[] { 4 }, 0.6f);
                                int splits = 0;
                                if ((IsUnderWater(position + offset) && !waterIsLava) || IsWeather(WeatherEffect.Rain))
                                {
                                    splits = 1;
                                }
                                for (int k = -splits; k <= splits; k++)
                                {
                                    CombinedShotBoki shot = new CombinedShotBoki(new int[] { 4, 5, -1, -1 }, new int[4], originalshottypes, position + offset, AngleTo(Vector2.Zero, offset) + k * (float)(Math.PI*0.25f), true);
                                    shot.damage = damage / 2;
                                    shot.shotid = shotid;
                                }
                            }
                            else if (!typesb[8])
                            {
                                // Default trail: one particle at the tip drifting outward at 2% of
                                // the offset, sized by time clamped to 0..1.
                                new Particle(position + offset, offset * 0.02f, 2, MathHelper.Clamp(time, 0, 1), 0, Color.White, color, rand.Next(-10, 11), 20, behindcharacter*3);
                            }
                        }
                        // Fire trail at the tip for typesb[2] or powerup 8, swapped for water
                        // under non-lava water, plus a one-in-three chance of a rising smoke
                        // streak. type2 == 2 moves the fire graphics rectangle down by 192.
                        if (typesb[2] || player.Powerup(8))
                        {
                            if (rand.Next(0, 3) == 0)
                            {
                                new Particle(position + offset, new Vector2(0f, -(float)rand.NextDouble()), 2, MathHelper.Clamp(time, 0, 1) * 2f, 1f, Color.White, Color.Black, 0, rand.Next(40, 120), new Vector2(0.2f, 1f), new Vector2(0f, 1f), 0, behindcharacter * 3);
                            }
                            if (IsUnderWater(position + offset) && !waterIsLava)
                            {
                                particle = new ParticleSp(ParticleSpType.Water);
                            }
                            else
                            {
                                particle = new ParticleSp(ParticleSpType.Fire);
                                if (typesb[2] && type2 == 2)
                                {
                                    particle.graphics.Y += 192;
                                }
                            }
                            particle.position = position + offset;
                            particle.scale = new Vector2(1, 1) * 0.7f;
                            particle.deletetime = 1;
                            particle.angle = angle;
                            if (behindcharacter == 1) { particle.layer = 0; }
                        }
                        

                        // Overriding length here changes only the sampling density of the loop
                        // below, since offset is already fixed: 60 for typesb[7], 55 for
                        // typesb[8].
                        if (typesb[7])
                        {
                            length = 60;
                        }
                        if (typesb[8])
                        {
                            length = 55;
                        }


                        bool coll = false;
                        // Samples the blade from 20% outward in steps of 20/length. For length 60
                        // the step is 1/3, giving a = 0.2, 0.533 and 0.867, so longer blades get
                        // more samples.
                        for (float a = 0.2f; a < 1; a += 1f / (float)(length / 20))
                        {
                            
                            // Types without the laser streak draw a particle at each sample
                            // instead; powerup 8 always does, with fire or water particles that
                            // drift toward the tip.
                            if ((!typesb[0] && !typesb[2]) || player.Powerup(8))
                            {
                                if (player.Powerup(8))
                                {
                                    if (IsUnderWater(position + offset *a) && !waterIsLava)
                                    {
                                        particle = new ParticleSp(ParticleSpType.Water);
                                    }
                                    else
                                    {
                                        particle = new ParticleSp(ParticleSpType.Fire);
                                    }
                                    particle.position = position + offset * a;
                                    particle.speed = offset * (1-a) / 20;
                                    particle.scale = new Vector2(2, 0.8f);
                                    // As with the streak, the int cast makes samples further out
                                    // or later in the swing shrink more slowly.
                                    particle.scaleadd = new Vector2(0, -1f / (int)(50f * a * time));
                                    particle.deletetime = 10;
                                    particle.angle = angle;
                                    if (behindcharacter == 1) { particle.layer = 0; }
                                }
                                else if (typesb[4])
                                {
                                    new Particle(position + offset * a, offset * (1 - a) * 0.05f, 1, 0.6f, 0.6f, Color.Lerp(Color.White, color, (float)rand.NextDouble() / 3), color, 0, (int)(30f * a * time), new Vector2(1, 1), new Vector2(1, 0), angle, behindcharacter * 3).draw = true;
                                }
                                else if (typesb[6] || typesb[3])
                                {
                                    new Particle(position + offset * a, offset * (1 - a) * 0.05f, 2, 1f, 1f, Color.Lerp(Color.White, color, (float)rand.NextDouble() / 3), color, 0, (int)(30f * a * MathHelper.Clamp(time, 0, 1)), new Vector2(1, 1), new Vector2(0, 1), angle, behindcharacter * 3).draw = true;
                                }
                                else if (typesb[8])
                                {
                                    // Split swings only decorate the outer fifth, with X pulled in
                                    // to 70% and a horizontal push in the facing direction.
                                    if (a > 0.8f)
                                        new Particle(new Vector2(position.X + offset.X * a * 0.7f, position.Y + offset.Y * a), new Vector2((direction * 25 - offset.X / 10) / 4, -offset.Y/20), 2, 2f, 2f, Color.Lerp(Color.White, color, (float)rand.NextDouble() / 3), color, 0, (int)(20f * a * time), new Vector2(1, 1), new Vector2(0, 1), angle, behindcharacter*3).draw = true;
                                }
                                else if (typesb[9])
                                {
                                    new Particle(position + offset * a, offset * (1 - a) * 0.03f, 2, 1.5f, 1f, HSV(time * 2 + a / 3, 1, 1, 1), color, 0, (int)(50f * a * time), new Vector2(1, 1), new Vector2(1, 0), angle, behindcharacter*3).draw = true;
                                }
                                else
                                {
                                    new Particle(position + offset * a, offset * (1 - a) * 0.05f, 2, 1f, 1f, Color.Lerp(Color.White, color, (float)rand.NextDouble() / 3), color, 0, (int)(30f * a * time), new Vector2(1, 1), new Vector2(1, 0), angle, behindcharacter * 3).draw = true;
                                }
                            }
                            // Hit tests run only on the first and last substep, or on every
                            // substep for typesb[7]. frame is incremented inside this block once
                            // per blade sample, so frame counts samples in those substeps, not
                            // frames, and the sound and shotid timings below are measured in that
                            // unit.
                            if (i == 0 || i == division - 1 || typesb[7])
                            {
                                Vector2 pos = position;
                                if (!typesb[3])
                                {
                                    // collisioninfo is filled again before every
                                    // CollisionRadiusEnemy call; coll is true only for a HitFull
                                    // result and is overwritten at each sample.
                                    if (typesb[0])
                                    {

                                        collisioninfo.Add("slice:1");
                                        collisioninfo.Add("electric:1");
                                        coll = CollisionRadiusEnemy(position + offset * a, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull;
                                        // Walks enemyshots by descending index and reflects live,
                                        // reflectable, non-player shots within 20 units of the
                                        // point at this fraction of the blade, measured from the
                                        // player center rather than the sword origin.
                                        for (int j = enemyshots.Count - 1; j >= 0; j--)
                                        {
                                            EnemyShot shot = enemyshots[j];
                                            if (!shot.isPlayerControlled && shot.reflectable && !shot.delete)
                                            {
                                                if (DistanceSq(shot.position, player.positioncenter() + offset * a) < 20 * 20)
                                                {
                                                    shot.Reflect(originalshottypes, position);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        collisioninfo.Add("slice:1");
                                        if (typesb[9])
                                        {
                                            collisioninfo.Add("plasma:1");
                                        }
                                        coll = CollisionRadiusEnemy(position + offset * a, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull;
                                    }
                                    
                                    // Breaks platforms at every sampled point of the blade.
                                    DestroyPlatforms(10f, position + offset * a, 1, true);
                                }
                                else
                                { 
                                    // The split type tests both clone blades, at +150 and -150
                                    // along splitangle from the player center. pos records which
                                    // one hit for the spark; if both hit, the minus side wins
                                    // because it is checked second.
                                    coll = false;
                                    collisioninfo.Add("slice:1");
                                    if (CollisionRadiusEnemy(player.positioncenter() + offset * a + AngleToVector(splitangle)*150, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull)
                                    {
                                        pos = player.positioncenter() + AngleToVector(splitangle) * 150;
                                        coll = true;
                                    }
                                    
                                    collisioninfo.Add("slice:1");
                                    if (CollisionRadiusEnemy(player.positioncenter() + offset * a - AngleToVector(splitangle) * 150, 5, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) == DamageRet.HitFull)
                                    {
                                        pos = player.positioncenter() - AngleToVector(splitangle) * 150;
                                        coll = true;
                                    }
                                    
                                    
                                    DestroyPlatforms(10f, player.positioncenter() + AngleToVector(splitangle) * 150  + offset * a, 1, true);
                                    DestroyPlatforms(10f, player.positioncenter() - AngleToVector(splitangle) * 150 + offset * a, 1, true);
                                }
                                // Hit spark: a thin flash rotated 90° from the blade direction, at
                                // the hit sample.
                                if (coll)
                                {
                                    float ang = AngleTo(Vector2.Zero, offset);
                                    ang += (float)Math.PI / 2;
                                    new Particle(pos + offset * a, Vector2.Zero, 4, 10, 10, Color.White, Color.White, 0, 10, new Vector2(1, 0.03f), new Vector2(1, 0), ang);
                                }
                                // A full hit under typesb[2] freezes for 5 frames, deals half
                                // damage in a 50-radius area with shotid -1 and horizontal
                                // knockback, and shakes the screen. position is temporarily moved
                                // to the sample point and moved back in both branches, because
                                // later samples and substeps still build on it.
                                if (coll && typesb[2])
                                {
                                    FreezeForFrames(5);
                                    position += offset * a; position -= offset * a;
                                    collisioninfo.Add("slice:1");
                                    CollisionRadiusEnemy(position + offset * a, 50, damage/2, -1, originalshottypes, piercedefense, knockback, new Vector2(player.direction, 0));
                                    ShakeScreen(30, 10f);
                                    position += offset * a;
                                    if (typesb[2] && type2 == 2)
                                    {
                                        position -= offset * a;
                                        // For type2 == 2 the origin has already been restored, so
                                        // both effects sit at the blade tip, position + offset.
                                        new ParticleIthirandh(position + offset * 1f, 3f, 23.75f, 8, true, 20, new Color(0, 1, 0), true, SpriteBlendMode.Additive);
                                        new ParticleIthirandh(position + offset * 1f, 3f, 23.75f, 8, true, 20, new Color(0, 1, 0), true, SpriteBlendMode.AlphaBlend);
                                        new ParticleFireExplosion(position + offset * 1f, Vector2.Zero, 20, 4f, 10, new Color(0, 1, 0), new Color(1,0,1), Color.White, true);
                                    }
                                    else
                                    {
                                        // Here the explosion is placed at the shifted position,
                                        // the hit sample; it is red unless under non-lava water,
                                        // where it is blue. The fire explosion after the restore
                                        // sits at the blade tip.
                                        if (!IsUnderWater(position) || waterIsLava)
                                        {
                                            BigExplosion(position, 10, 0.2f, 0.5f, Color.Red);
                                            RocketExplode(150, 25, Color.Red);
                                        }
                                        else  
                                        {
                                            BigExplosion(position, 10, 0.2f, 0.5f,Color.Blue);
                                            RocketExplode(150, 25,Color.Blue);
                                        }
                                        
                                        position -= offset * a;
                                        new ParticleFireExplosion(position + offset * 1f, Vector2.Zero, 20, 4f, 10, Color.Red, Color.Yellow, Color.White, true);
                                    }
                                    Sound.Play("explode2", 0.5f);
                                }
                                if (typesb[2])
                                {
                                    // On each sample, typesb[2] has a 50% chance to scatter two
                                    // fire particles within 10 units, when the point is out of
                                    // water and passes TerrainCheckCamera.
                                    if (!IsUnderWater(position + offset * a) && rand.Next(0, 2) == 0 && TerrainCheckCamera(position + offset * a))
                                    {
                                        for (int o = 0; o < 2; o++)
                                        {
                                            particle = new ParticleSp(ParticleSpType.Fire);
                                            particle.position = position + offset * a + AngleToVector(RandAngle()) * RandUnit() * 10;
                                            particle.speed = new Vector2(0, (float)rand.NextDouble() * -1);
                                            particle.scale = new Vector2(0.5f, 1) * (float)rand.NextDouble();
                                            particle.deletetime = rand.Next(10, 40);
                                            if (typesb[2] && type2 == 2)
                                            {
                                                particle.graphics.Y += 192;
                                            }
                                        }
                                    } 
                                }
                                frame += 1;
                                // framelimit sets the sample count that the swing sounds are paced
                                // against: 200 by default, 215 for typesb[2], and 280 for
                                // typesb[6].
                                float framelimit = 200;
                                if (typesb[2])
                                {
                                    framelimit = 215;
                                }
                                if (typesb[6])
                                {
                                    framelimit = 280;
                                }
                                float noise = 0;
                                float volume = 0;
                                // Swipe 2 plays every 20 samples before the limit, with volume
                                // rising as frame/framelimit (frame 100 of 200 gives 0.5) and the
                                // noise term from 1 - TriangleWaveSin.
                                if (frame % 20 == 0 && frame < framelimit && swipenum == 2)
                                {
                                    noise = (1f - TriangleWaveSin((float)Math.PI * frame / framelimit));
                                    volume = (float)frame / framelimit;
                                }
                                // Non-typesb[6] swipe 3 plays every 20 samples below 200, fading
                                // from 0.7 toward 0.
                                if (frame % 20 == 0 && frame < 200 && swipenum == 3 && !typesb[6])
                                {
                                    volume = (1 - (float)frame / framelimit) * 0.7f;
                                    noise = (1 - TriangleWaveSin((float)Math.PI * frame / framelimit));
                                }
                                // The typesb[6] tornado plays every 10 samples. Volume falls with
                                // frame but is floored at 0.4, then scaled by sin(angle) remapped
                                // into 0..1, so it pulses as the blade turns.
                                if (frame % 10 == 0 && swipenum == 3 && typesb[6])
                                {
                                    volume = 1f - (float)frame / framelimit;
                                    if (volume < 0.4f) { volume = 0.4f; }
                                    noise = (float)Math.Sin(angle) * 0.5f + 0.5f;
                                    volume *= noise;
                                }
                                if (volume > 0)
                                {
                                    // noise*2-1 maps the 0..1 noise to -1..1 for the third
                                    // argument; shot5 plays underneath at a fifth of the volume.
                                    Sound.Play("shot1", volume, noise * 2 - 1);
                                    Sound.Play("shot5", volume * 0.2f, noise * 2 - 1);
                                }
                                // The closing sounds play only if frame lands exactly on
                                // framelimit during swipe 2, which depends on how many samples the
                                // swing produces.
                                if (frame == (int)framelimit && swipenum == 2)
                                {
                                    PlaySoundsBoki(originalshottypes, 1);
                                    if (typesb[0])
                                    {
                                        Sound.Play("lightsaber", 1, RandUnit()*0.2f + 0.2f);
                                    }
                                }
                                if (frame == 140 && typesb[6] && swipenum == 2)
                                {
                                    PlaySoundsBoki(originalshottypes, 1);
                                }
                                // typesb[6] swaps in a new shotid at fixed sample counts: 90 and
                                // 270 on swipe 2, every 78 on swipe 3. Later samples then hit
                                // under a different id than earlier ones.
                                if (typesb[6] && frame == 90 && swipenum == 2 )
                                {
                                    shotid = NewShotID();
                                }
                                if (typesb[6] && frame == 270 && swipenum == 2)
                                {
                                    shotid = NewShotID();
                                }
                                if (frame % 78 == 0 && typesb[6] && swipenum == 3 )
                                {
                                    shotid = NewShotID();
                                }
                            }
                        }

                        if (typesb[8])
                        {
                            // Split swings chain by themselves: each time time passes 1 they reset
                            // time, advance swipenum and take a new shotid, up to swipe 3. After
                            // that, deletetimer 0 deletes without a fade. The check runs inside
                            // the substep loop, so the next substep already draws the new swipe.
                            if (swipenum < 3 && time > 1)
                            {
                                PlaySoundsBoki(new int[] { 5 }, 0.5f);
                                time = 0;
                                swipenum += 1;
                                shotid = NewShotID();//new shotid so absences can respond to it
                            }

                            else if (time > 1)
                            {
                                deletetimer = 0;
                            }
                        }
                        else if (!remoteshot)
                        {
                            // A local swing starts its fade once time passes 1. The typesb[6]
                            // swipe 3 is excluded and ends only through landing, stun or the
                            // tornado limit.
                            if (time > 1)
                            {
                                if (!typesb[6] || swipenum < 3)
                                {
                                    deletetimer = 1f;
                                }
                            }
                            // Landing or being stunned during swipe 3 fades it and sets a cooldown
                            // of 1.
                            if (player.onground || player.stunframes > 0)
                            {
                                if (swipenum == 3)
                                {
                                    deletetimer = 1;
                                    SetCooldown(1);
                                }
                            }
                            // Swipes 0–2 survive only while player.swordswipenum equals swipenum +
                            // 1; once the player starts another swipe, this sword is deleted on
                            // the next frame with no fade.
                            if (player.swordswipenum - 1 != swipenum && swipenum != 3)
                            {
                                deletetimer = 0;
                            }
                        }
                        else
                        {
                            if (time > 1)
                            {
                                // A remote swipe 0 spawns its successor at its own position and
                                // sets deletetimer to 0, so a later substep this frame cannot
                                // spawn a second one. That substep falls to the else and sets
                                // deletetimer to 1 instead.
                                if (swipenum < 1 && deletetimer != 0)
                                {
                                    new Sword(position, swipenum + 1, weapontype, originalshottypes, 0);
                                    deletetimer = 0;
                                }
                                else 
                                {
                                    deletetimer = 1;
                                }
                            }
                        }

                    }
                    
                    
                }
                // Cleared on every path that reaches here, including the fade phase.
                firstframe = false;

                // Tornado control runs outside the phase split, so it also runs during a fade.
                // Grounded, it sets a cooldown of 5. Airborne, it holds animation 38 or 39, sets a
                // cooldown of 30 each frame, scales positive yspeed by 0.8 and counts tornadotime.
                // After 240 counted frames it sets animation 3 and deletes.
                if (typesb[6] && swipenum == 3)
                {
                    if (player.onground)
                    {
                        SetCooldown(5);
                    }
                    else
                    {
                        if (player.animation != 38 && player.animation != 39) { player.SetPlayerAnim(38); }
                        SetCooldown(30);
                        if (player.yspeed > 0)
                        {
                            player.yspeed *= 0.8f;
                        }
                        tornadotime += 1;
                        if (tornadotime > 240)
                        {
                            SetCooldown(5);
                            player.SetPlayerAnim(3, true);
                            delete = true;
                        }
                    }
                }
                // Saved for the next frame's interpolation; the dead-owner return above is the
                // only path that skips it.
                lastposition = player.positioncenter();
            }
            /// <summary>
            /// sin(x·π/2): a quarter wave rising from 0 at 0 through about 0.707 at 0.5 to 1 at 1,
            /// used where a value should grow and then hold.
            /// </summary>
            public float PercentageHalf(float number)
            {
                return (float)Math.Sin(number * Math.PI * 0.5f);
            }
            /// <summary>
            /// sin(x·π): 0 at both ends and 1 at 0.5, so blade lengths grow to mid-swing and shrink
            /// back.
            /// </summary>
            public float PercentageFull(float number)
            {
                return (float)Math.Sin(number * Math.PI);
            }
            /// <summary>
            /// Left empty: the sword applies its own hits through CollisionRadiusEnemy inside
            /// Update.
            /// </summary>
            public override void Collision(bool isenemy)
            {
            }
        }
        #endregion
        #region bokibeam
        public partial class BokiBeam : PlayerShot
        {
            int gtimer;
            float xspeedadd;
            float speedmagnitude;
            Vector2 speedraw;
            /// <summary>
            /// Set by SetShotDelay when the doubled delay applies.
            /// </summary>
            bool super; 
            /// <summary>
            /// SetCooldown gets 12 or 13, since the upper bound of Next is exclusive. Powerup 9 or
            /// the Buster cheat then doubles whatever player.shotdelay holds after that call, and
            /// marks the beam super.
            /// </summary>
            public override void SetShotDelay()
            {
                SetCooldown(rand.Next(12, 14));
                if (player.Powerup(9) || Cheats.Active(Cheat.Buster))
                {
                    player.shotdelay *= 2;
                    super = true;
                }
            }
        }
        #endregion
    }
}
