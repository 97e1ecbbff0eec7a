/*
 * Runs one frame of a segmented serpent boss and its body segments, all of them Eadrarm instances
 * linked through the head's segments list and each segment's head reference. On its first update
 * the head builds the segments, and after that it is the only one that creates movement: whenever
 * its action queue empties it appends a turn-and-speed Action and gives every segment its own
 * copy. Each frame it also pushes movespeed and currentcolor to the segments, so all queues are
 * consumed at the same pace. The head draws lightning arcs between neighbouring links, picks which
 * segment shoots every 120 frames, and explodes segments one at a time from the tail once all are
 * destroyed, then enters an exploding phase with periodic bolts. RandLightning builds branching
 * bolts by recursion, and GetHP reports the head's cached total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Eadrarm : Enemy
        {
            public override void Update()
            {
                // Captured once at the top so the whole frame uses one value; explodedelay turns
                // negative only after the chain explosion further down reaches segment index 2, so
                // the exploding behaviour starts on the next frame.
                bool exploding = explodedelay < 0;

                // Kept so the end of the update can shift the mouth lightning particles by exactly
                // this frame's displacement.
                Vector2 oldpos = position;

                // Runs once per head: after this block segments is non-null, so the construction
                // never repeats.
                if (isHead && segments == null)
                {
                    zoomtarget = 0.7f;
                    zoomspeed = 0.001f;

                    // Body length grows with enemytype: 0 gives 7 segments, 2 gives 13.
                    int segmentcount = 7 + enemytype * 3;
                    segments = new List<Eadrarm>();
                    for (int i = 0; i < segmentcount; i++)
                    {
                        Eadrarm segment = new Eadrarm(this);
                        // Each segment takes an equal share of the head's hitpoints as they stand
                        // before the head's own value is reset below.
                        segment.hitpoints = hitpoints / segmentcount;
                        segment.position = position;
                        segment.angle = angle;
                        segment.bosscombothreshold = 0;
                        segment.bosscombothresholddrain = 1;
                        segment.Init();
                        // Spawning is pumped to completion here, so the segment is fully spawned
                        // before it joins the body.
                        while (segment.spawning)
                        {
                            segment.Spawning();
                        }
                        // Before any copied action, segment i stands still (zero turn, zero speed)
                        // for (i+1)*180 movement steps, 180 for the first and 1260 for the
                        // seventh, so each segment starts along the shared path later than the one
                        // in front of it.
                        segment.actions.Add(new Action(0, 0, (i + 1) * 180));
                        // Each segment starts its offset behind the head (angle plus pi), tilted
                        // by a sine over the body length, and scaled by i/segmentcount, so segment 0 has no
                        // offset and the last one has almost a full unit.
                        segment.startingmoveoffset = AngleToVector(angle + 3.1415926535f + (float)Math.Sin(i * 3.1415926535f * 2 / segmentcount) / 4) * ((float)i / segmentcount);
                        segment.startingmovetime = 0;
                        // The starting wave below advances startingmovetime by
                        // 1/startingmovemaxtime per frame, so it lasts this many frames, and later
                        // segments wave longer.
                        segment.startingmovemaxtime = (i + 1) * brickheight + 180;
                        segment.bossshotids = bossshotids;
                        segment.colors = colors;
                        segment.weapons = weapons;
                        segment.enemytype = enemytype;
                        segment.nokillincrement = true;
                        segment.threat = 0;
                        segment.noaura = true;
                        segments.Add(segment);
                    }
                    // With the segments in place the head's own pool is rebuilt: CalcHP runs with
                    // hitpointmax zeroed, the head's maximum becomes a third of GetMaxHP, and
                    // CalcHP runs again so the cached totals include the new value.
                    hitpointmax = 0;
                    CalcHP();
                    hitpointmax = GetMaxHP() / 3;
                    hitpoints = hitpointmax;
                    CalcHP();
                }

                // Adds a sine-shaped displacement along startingmoveoffset each frame while
                // startingmovetime runs from 0 to 1; at 0.25 the wave is 1 and the body moves by
                // twice the offset that frame, and once the time clamps at 1 the sine is back near
                // zero, so the push fades out.
                if (startingmoveoffset != Vector2.Zero)
                {
                    float wave = (float)Math.Sin(startingmovetime * 3.1415926535f * 2);
                    position += wave * startingmoveoffset * 2;
                    startingmovetime += 1f / startingmovemaxtime;
                    if (startingmovetime > 1)
                    {
                        startingmovetime = 1;
                    }
                    float perc = MathHelper.Clamp(startingmovetime * 2 - 1, 0, 1);
                    defensepercent = MathHelper.Lerp(0.3f, 1f, perc);
                }
                else
                {
                    defensepercent = 1;
                }

                if (isHead)
                {
                    // The head's defense falls from 1 toward 0.3 as speedaddpercent rises to 1,
                    // and segments read the head's value so the whole body shares it;
                    // speedaddpercent 0.5 gives 0.65.
                    defensepercent = MathHelper.Lerp(1f, 0.3f, speedaddpercent);
                }
                else
                {
                    defensepercent = MathHelper.Lerp(1f, 0.3f, head.speedaddpercent);
                }

                // Marks the cached hitpoint total stale so GetHP recomputes it on its next call.
                calculatehp = true;

                // movespeed is accumulated and spent in whole movement steps, so fractional speeds
                // average out: at 2.5 the loop runs 2 steps one frame, leaving 0.5, and 3 the
                // next.
                move += movespeed;
                Vector2 newspeed = Vector2.Zero;
                while (move >= 1)
                {
                    move -= 1;

                    if(actions.Count() > 0)
                    {
                        // Each step spends one tick of the front action. The head and every
                        // segment hold copies of the same actions in the same order, so with equal
                        // movespeed they trace the same turns, with segments lagging by their
                        // initial still action.
                        Action firstaction = actions[0];
                        Vector2 moveamt = AngleToVector(angle) * firstaction.speed;
                        newspeed += moveamt;
                        angle += firstaction.turn;
                        firstaction.time--;
                        if(firstaction.time <= 0)
                        {
                            actions.RemoveAt(0);
                        }
                    }

                    // Only the head creates new actions, and only once its queue has run dry;
                    // segments just consume the copies it hands them.
                    if (actions.Count() == 0 && isHead)
                    {
                        // generate random wiggle
                        float randturn = 0;
                        float randspeed = 1;

                        bool confirm = true;
                        int steps = 120;

                        if (exploding)
                        {
                            // While exploding, the head steers toward the nearest player over 40
                            // steps, covering half the wrapped angle gap. A player a quarter turn
                            // away gives a per-step turn of about 0.0196 radians and leaves the
                            // head 45 degrees closer. continue skips the random-wiggle search for
                            // this step.
                            steps = 40;
                            float playerangle = AngleTo(position, GetNearestPlayer(position));

                            Action action = new Action(Microsoft.Xna.Framework.MathHelper.WrapAngle(playerangle - angle) / 2 / steps, randspeed, steps);

                            actions.Add(action);
                            foreach(Eadrarm seg in segments)
                            {
                                // Each segment gets its own Action through the copy constructor,
                                // so ticking time down in one queue does not consume the others.
                                seg.actions.Add(new Action(action));
                            }
                            continue;
                        }

                        // Retries random turns until one is acceptable. Each try simulates steps
                        // moves at unit speed from the current pose and is accepted if the end
                        // point passes OnLevel or the level loops vertically. steps grows by one
                        // after every try, the accepted one included, so a first-try success
                        // yields a 121-step action.
                        while (confirm)
                        {
                            // Dividing by movespeed keeps the turn per frame roughly independent
                            // of speed, since a faster head runs more steps per frame.
                            randturn = RandUnit() / 40 / movespeed;
                            Vector2 newpos = position;
                            float newangle = angle;
                            for (int j = 0; j < steps; j++)
                            {
                                newpos += AngleToVector(newangle) * randspeed;
                                newangle += randturn;
                            }
                            if (OnLevel(newpos, 0) || loopvertically)
                            {
                                confirm = false;
                            }
                            steps++;
                        }

                        Action newaction = new Action(randturn, randspeed, steps);

                        actions.Add(newaction);
                        foreach (Eadrarm seg in segments)
                        {
                            seg.actions.Add(new Action(newaction));
                        }
                    }
                }
                // The sprite velocity eases toward the summed movement of this frame's steps,
                // closing 1/20 of the gap each frame, so the velocity-based directions used below
                // lag slightly behind turns.
                speed += (newspeed - speed) / 20;

                base.Update();

                if(isHead)
                {
                    if (!exploding)
                    {
                        // The mouth frame cycles from 0 to 11, advancing every third frame, so a
                        // full cycle takes 36 frames.
                        if (frame % 3 == 0)
                        {
                            mouthanim++;
                        }
                        mouthanim %= 12;
                    }
                    // Every fourth frame a short bolt in the inverted body colour is placed 6
                    // units ahead along the velocity and kept in lightninginmouth so it follows
                    // the head, and terrain around the head is carved away.
                    if(frame % 4 == 0)
                    {
                        ParticleSp newelectric = new ParticleSp(ParticleSpType.Lightning);
                        newelectric.position = position + AngleToVector(AngleTo(Vector2.Zero, speed)) * 6;
                        newelectric.position2 = newelectric.position;
                        newelectric.speed = AngleToVector(RandAngle()) * 1;
                        newelectric.speed2 = -newelectric.speed;
                        newelectric.deletetime = 10;
                        newelectric.laserwidth *= 10;
                        newelectric.colortarget = new Color(1 - colors[currentcolor].R / 255f, 1 - colors[currentcolor].G / 255f, 1 - colors[currentcolor].B / 255f);
                        newelectric.wrap = true;
                        newelectric.layer = -1;
                        lightninginmouth.Add(newelectric);
                        DestroyTerrainCircle(position, 48, 16, 2);
                    }
                    // Wing lightning starts 60 units behind the head, opposite the velocity, and
                    // alternates sides each frame through dir.
                    float angleto = AngleTo(Vector2.Zero, -speed);
                    Vector2 electricend = position + AngleToVector(angleto) * 60;
                    int dir;
                    if (frame % 2 == 0)
                    {
                        dir = -1;
                    }
                    else
                    {
                        dir = 1;
                    }
                    float anglefrom = angleto;
                    float distpushout = 0;
                    // distpushout is the backward vector's X component on dir's side, clamped to
                    // 0..1, and the start angle is offset by dir*lerp(1,-1,distpushout). With X =
                    // 0 it is 0 on both frames, so the wing alternates between angleto-1 and
                    // angleto+1 radians. With X = -1 the dir -1 frame gets 1 and the dir 1 frame
                    // gets 0, so both frames use angleto+1.
                    if (dir < 0)
                    {
                        distpushout = MathHelper.Clamp(-AngleToVector(angleto).X, 0, 1);
                    }
                    else
                    {
                        distpushout = MathHelper.Clamp(AngleToVector(angleto).X, 0, 1);
                    }
                    anglefrom += dir * MathHelper.Lerp(1, -1, distpushout);
                    float angleend = angleto;
                    float chablow = 1;
                    // voffset maps |X| through *1.3-0.3 into 0..1: |X| below about 0.23 gives 0
                    // and |X| of 1 gives 1. This narrows the wing's X spread to 0.4 when the
                    // backward direction has no horizontal part, and chablow of 1 leaves mult at
                    // (shapeamt, 1).
                    float voffset = MathHelper.Clamp(Math.Abs(AngleToVector(angleto).X) * 1.3f - 0.3f, 0, 1);
                    float shapeamt = MathHelper.Lerp(0.4f, 1f, voffset);
                    Vector2 mult = new Vector2(shapeamt, 1) * MathHelper.Lerp(0, 1, chablow);
                    float dangle = angleend - anglefrom;
                    // Half the angle back toward angleto is passed as the per-branch rotation, so
                    // recursive wing branches fan back toward the trailing direction.
                    RandLightning(electricend, electricend, AngleToVector(anglefrom), mult, 200, true, MathHelper.WrapAngle(dangle / 2), 0);

                    // After the scan maxsegment holds the highest index whose segment has not
                    // exploded, or 0 if there is none; segments explode from the tail, so this is
                    // the live tail end.
                    maxsegment = 0;
                    for(int i = this.maxsegment; i < segments.Count(); i++)
                    {
                        if (!segments[i].exploded)
                        {
                            maxsegment = i;
                        }
                    }

                    // Arc i joins the head (i = 0) or segment i-1 to segment i, and arc
                    // maxsegment+1 closes off the tail. Starting at frame%5 and stepping by 5
                    // draws about a fifth of the arcs per frame and every arc once per five
                    // frames; at frame 7 with maxsegment 8, arcs 2 and 7 are drawn.
                    for (int i = frame % 5; i <= maxsegment + 1; i += 5)
                    {
                        Eadrarm thisseg;
                        if (i == 0)
                        {
                            thisseg = this;
                        }
                        else
                        {
                            thisseg = segments[i - 1];
                        }
                        Eadrarm nextseg;
                        if (i <= maxsegment)
                        {
                            nextseg = segments[i];
                        }
                        else
                        {
                            nextseg = segments[i - 1];
                        }
                        Vector2 thisspeed = AngleToVector(AngleTo(Vector2.Zero, thisseg.speed));
                        Vector2 nextspeed = AngleToVector(AngleTo(Vector2.Zero, nextseg.speed));
                        // The arc runs from 16 units behind thisseg's motion to 64 units ahead of
                        // nextseg's.
                        Vector2 thispos = thisseg.position - thisspeed * 16;
                        Vector2 nextpos = nextseg.position + nextspeed * 64;
                        // On the closing arc nextseg equals thisseg, so the end point is pulled back behind
                        // the last segment instead of ahead of it.
                        if(i > maxsegment)
                        {
                            nextpos = nextseg.position - nextspeed * 64;
                        }
                        Vector2 midpos = (thisseg.position - thisspeed * 100 + (nextseg.position + nextspeed * 100)) / 2;
                        midpos = Vector2.Lerp(midpos, thispos, 0.2f);
                        for (int j = 0; j < 1; j++)
                        {
                            ParticleSp electric = new ParticleSp(ParticleSpType.Lightning);
                            if (j == 0)
                            {
                                electric.position = thispos;
                            }
                            else
                            {
                                electric.position = nextpos;
                            }
                            electric.position2 = nextpos;
                            Vector2 closest = electric.position2;
                            // The end point is replaced by whichever of its nine copies, shifted
                            // by one play width and/or height, lies nearest the start, so an arc
                            // crossing a wrapping edge takes the short way instead of spanning the
                            // screen.
                            for (int t = -1; t <= 1; t++)
                            {
                                for (int k = -1; k <= 1; k++)
                                {
                                    Vector2 pos = electric.position2 + new Vector2(playwidth * t, playheight * k);
                                    if (DistanceSq(electric.position, closest) > DistanceSq(electric.position, pos))
                                    {
                                        closest = pos;
                                    }
                                }
                            }
                            electric.position2 = closest;
                            // Both ends get a small random jitter so consecutive arcs flicker.
                            electric.position += AngleToVector(RandAngle()) * RandUnit() * 2;
                            electric.position2 += AngleToVector(RandAngle()) * RandUnit() * 2;
                            electric.deletetime = 10;
                            electric.laserwidth *= 4;
                            electric.colortarget = new Color(1 - colors[currentcolor].R / 255f, 1 - colors[currentcolor].G / 255f, 1 - colors[currentcolor].B / 255f);
                            electric.wrap = true;
                            electric.layer = 0;
                        }
                    }

                    if(frame % 6 == 0)
                    {
                        // Despite its name, randomsegment steps through the head (-1) and then
                        // each segment in order, one per six frames; with 7 segments, frames 0, 6
                        // and 48 pick -1, 0 and -1. A chosen destroyed segment is skipped, and
                        // otherwise a bolt fires with even odds.
                        int randomsegment = frame / 6 % (segments.Count() + 1) - 1;
                        bool shoot = true;
                        Vector2 endhere;
                        if (randomsegment == -1)
                        {
                            endhere = position;
                        }
                        else
                        {
                            endhere = segments[randomsegment].position;
                            if (segments[randomsegment].destroyed)
                            {
                                shoot = false;
                            }
                        }
                        if(shoot && rand.Next(0, 2) == 0)
                        {
                            RandLightning(endhere, endhere, AngleToVector(RandAngle()), Vector2.One, 150, false, 0, 0);
                            Sound.Play("zap", 0.5f * Sound.GetVolumeMultPlayerProximity(endhere, 200, 400), 1, true, endhere);
                        }
                    }

                    // Each link from the head or the previous segment to segment i, up to
                    // maxsegment, becomes a damaging line. The far end is resolved to its nearest
                    // wrapped copy as for the arcs, then collision checks tagged electric are
                    // placed at fractions 0, 0.2, 0.4 and so on along it.
                    for (int i = 0; i <= maxsegment; i++)
                    {
                        Vector2 segpos = segments[i].position;
                        Vector2 closesttarget;
                        if (i == 0)
                        {
                            closesttarget = position;
                        }
                        else
                        {
                            closesttarget = segments[i - 1].position;
                        }
                        Vector2 closestwarped = closesttarget;
                        for (int t = -1; t <= 1; t++)
                        {
                            for (int k = -1; k <= 1; k++)
                            {
                                Vector2 pos = closesttarget + new Vector2(playwidth * t, playheight * k);
                                if (DistanceSq(segpos, closestwarped) > DistanceSq(segpos, pos))
                                {
                                    closestwarped = pos;
                                }
                            }
                        }
                        for(float ti = 0; ti <= 1; ti += 0.2f)
                        {
                            collisioninfo.Add("electric:1");
                            CollisionRadiusPlayer(segpos + (closestwarped - segpos) * ti, 15, 10, this);
                        }
                    }
                }

                // Segment mouth animation, stepped every fourth frame: an idle, undestroyed
                // segment with no pending attack has a 1-in-8 chance to play the chains sound and
                // open to 8 or -1. The counter then drops by one per step; from 8 it reaches 0
                // after 8 steps, and from -1 it reaches -8, which snaps back to 0, after 7.
                if (!isHead)
                {
                    if (frame % 4 == 0)
                    {
                        if (mouthanim == 0)
                        {
                            if (rand.Next(0, 8) == 0 && attackdelay == 0 && !destroyed)
                            {
                                Sound.Play("chains", 0.5f * Sound.GetVolumeMultPlayerProximity(position, 300, 700), -0.1f + RandUnit() * 0.05f, true, position);
                                if (rand.Next(0, 2) == 0)
                                {
                                    mouthanim = -1;
                                }
                                else
                                {
                                    mouthanim = 8;
                                }
                            }
                        }
                        else
                        {
                            mouthanim--;
                            if (mouthanim == -8)
                            {
                                mouthanim = 0;
                            }
                        }
                    }
                }

                // The body itself is always a contact hazard, tagged electric while alive and
                // checked with a smaller third argument once destroyed.
                if (!destroyed)
                {
                    collisioninfo.Add("electric:1");
                    CollisionRadiusPlayer(position, 40, 10, this);
                }
                else
                {
                    CollisionRadiusPlayer(position, 40, 5, this);
                }

                if (isHead)
                {
                    // Once every segment counts as destroyed, the head explodes them one at a time
                    // from the tail, one every 11 frames as explodedelay counts back up from 0.
                    // Indices 0 and 1 are never exploded here, and exploding index 2 sets
                    // explodedelay to -1, which starts the exploding phase. With 7 segments,
                    // indices 6 down to 2 go off, five explosions in all.
                    if(explodedelay >= 0 && GetNumSegmentsDestroyed() == segments.Count())
                    {
                        explodedelay++;
                        if (explodedelay > 10)
                        {
                            int segmentsleft = 2;
                            for (int i = segments.Count() - 1; i >= segmentsleft; i--)
                            {
                                if (!segments[i].exploded)
                                {
                                    explodedelay = 0;
                                    segments[i].exploded = true;
                                    segments[i].Death();
                                    if (i == segmentsleft)
                                    {
                                        explodedelay = -1;
                                    }
                                    endlessbossalivetime = 0;
                                    break;
                                }
                            }
                        }
                    }
                    // Every 120 frames the intact segment with the lowest GetAimRating, below
                    // 1000000, is told to shoot in 29 frames; if all segments are destroyed, none
                    // is chosen.
                    atktimer++;
                    if(atktimer >= 120)
                    {
                        float bestrating = 1000000;
                        int bestshooter = -1;
                        for(int i = 0; i < segments.Count(); i++)
                        {
                            if (!segments[i].destroyed)
                            {
                                float rating = segments[i].GetAimRating();
                                if (rating < bestrating)
                                {
                                    bestrating = rating;
                                    bestshooter = i;
                                }
                            }
                        }
                        atktimer = 0;
                        if(bestshooter >= 0)
                        {
                            segments[bestshooter].attackdelay = 29;
                        }
                    }
                }
                if (attackdelay > 0)
                {
                    // A segment's countdown pauses while its mouth animation is away from 0, so a
                    // segment mid-animation fires late; the head ignores its mouth.
                    if (mouthanim == 0 || isHead)
                    {
                        attackdelay--;
                        if (attackdelay == 0)
                        {
                            float from;
                            // Picks whichever side perpendicular, angle plus or minus a quarter
                            // turn, is closer to the nearest player, then rotates halfway toward
                            // the player. For angle 0 and the player at 1.0 radian, +pi/2 wins
                            // (gap 0.57 against 2.57) and from becomes 1.5708 - 0.2854 = 1.2854.
                            if (Math.Abs(Microsoft.Xna.Framework.MathHelper.WrapAngle((angle + 1.5707964f) - AngleTo(position, GetNearestPlayer(position)))) < Math.Abs(Microsoft.Xna.Framework.MathHelper.WrapAngle((angle - 1.5707964f) - AngleTo(position, GetNearestPlayer(position)))))
                            {
                                from = angle + 1.5707964f;
                            }
                            else
                            {
                                from = angle - 1.5707964f;
                            }
                            float to = AngleTo(position, GetNearestPlayer(position));
                            float percent = 0.5f;
                            from += Microsoft.Xna.Framework.MathHelper.WrapAngle(to - from) * percent;
                            PandemoniumShot(currentcolor, 1 + enemytype, position, from, true);
                            // A second shot leaves in the opposite direction, differing from the
                            // first only in the last flag.
                            PandemoniumShot(currentcolor, 1 + enemytype, position, from + 3.1415926535f, false);
                        }
                    }
                }

                // Exploding phase: lightningdelay runs from 1 down to 0 at 1/240 per frame (240
                // frames), fires two bolts when it crosses 0, then runs to -1 at 1/45 per frame
                // (45 frames) and jumps back to 1. Every third frame the mouth frame advances,
                // wrapping at 12, until it reaches 6 while lightningdelay is below 0.2 or above
                // 0.8, and 0 otherwise.
                if (exploding)
                {
                    int mouthtarget = 0;
                    if (lightningdelay < 0.2f || lightningdelay > 0.8f)
                    {
                        mouthtarget = 6;
                    }
                    if (frame % 3 == 0 && mouthanim != mouthtarget)
                    {
                        mouthanim++;
                    }
                    mouthanim %= 12;

                    if (lightningdelay > 0)
                    {
                        lightningdelay -= 1 / 240f;
                        if (lightningdelay <= 0)
                        {
                            float randomangle = AngleTo(position, GetNearestPlayer(position));
                            float pcnt = 0.5f;
                            // Both bolts aim halfway between the current heading and the nearest
                            // player and differ only in the root flag.
                            StageLightning rootbolt = new StageLightning(position, angle + MathHelper.WrapAngle(randomangle - angle) * pcnt, 1.5f, 8 + enemytype * 6, 800 + enemytype * 800, 45, true, this);
                            StageLightning nonrootbolt = new StageLightning(position, angle + MathHelper.WrapAngle(randomangle - angle) * pcnt, 1.5f, 8 + enemytype * 6, 800 + enemytype * 800, 45, false, this);
                        }
                    }
                    else
                    {
                        lightningdelay -= 1f / 45f;
                        if(lightningdelay <= -1)
                        {
                            lightningdelay = 1;
                        }
                    }
                }

                if (isHead)
                {
                    // Speed is 2.5 scaled up by speedaddpercent, giving 5 at 1. speedaddpercent
                    // then decays by 1/240 per frame and never drops below 0, so a full boost
                    // fades within 240 frames.
                    movespeed = 2.5f * (1 + speedaddpercent);
                    speedaddpercent -= 1 / 240f;
                    if(speedaddpercent < 0)
                    {
                        speedaddpercent = 0;
                    }
                    if (exploding)
                    {
                        // While exploding the head stops whenever lightningdelay is below 0.2,
                        // that is the 48 frames before each bolt and the 45 frames after it, and
                        // otherwise moves at 4.
                        if(lightningdelay < 0.2f)
                        {
                            movespeed = 0;
                        }
                        else
                        {
                            movespeed = 4;
                        }
                    }
                    // Segments must consume their copied actions at the head's rate or the body
                    // would drift off the head's path, so the head's movespeed is copied to all of
                    // them every frame.
                    foreach (Eadrarm e in segments)
                    {
                        e.movespeed = movespeed;
                    }

                    if (!exploding)
                    {
                        // Body colour is the count of destroyed segments modulo the number of
                        // colours, so 4 destroyed with 3 colours gives colour 1. It is pushed to
                        // every segment only when it changes, and it stays fixed while exploding.
                        int destroyedcount = 0;
                        for(int i = 0; i < segments.Count(); i++)
                        {
                            if (segments[i].destroyed)
                            {
                                destroyedcount++;
                            }
                        }
                        destroyedcount %= colors.Count();
                        if (destroyedcount != currentcolor)
                        {
                            currentcolor = destroyedcount;
                            foreach (Eadrarm e in segments)
                            {
                                e.currentcolor = currentcolor;
                            }
                        }
                    }
                }

                // Walked backwards so RemoveAt does not skip the next entry; surviving mouth bolts
                // are moved with the head so they stay attached.
                for (int i = lightninginmouth.Count() - 1; i >= 0; i--)
                {
                    if (lightninginmouth[i].delete)
                    {
                        lightninginmouth.RemoveAt(i);
                    }
                    else
                    {
                        lightninginmouth[i].position += position - oldpos;
                        lightninginmouth[i].position2 += position - oldpos;
                    }
                }

                if (!isHead)
                {
                    // A segment dies with its head, marked exploded before Death runs, the same
                    // order the head uses when exploding segments itself.
                    if (head.dead)
                    {
                        exploded = true;
                        hitpoints = 0;
                        Death();
                    }
                }
            }

            /// <summary>
            /// Draws one bolt piece from position to a new point pos and recurses from pos to
            /// branch the bolt, with startpos fixed as the origin and distance as the reach. A wing
            /// piece heads 60 units along move plus a random offset scaled by 20. A plain piece
            /// goes 30 to 49 units on its first call, and later 50 to 99 plus 50 to 79 in a random
            /// direction, with every offset scaled per axis by movemult.
            /// </summary>
            void RandLightning(Vector2 startpos, Vector2 position, Vector2 move, Vector2 movemult, float distance, bool isWing, float angleadd, int iteration)
            {
                Vector2 pos;
                if (isWing)
                {
                    pos = position + (move * 60 + AngleToVector(RandAngle()) * RandUnit() * 20) * movemult;
                }
                else
                {
                    if (iteration == 0)
                    {
                        pos = position + move * movemult * rand.Next(30, 50);
                    }
                    else
                    {
                        pos = position + move * movemult * rand.Next(50, 100);
                        pos += AngleToVector(RandAngle()) * rand.Next(50, 80) * movemult;
                    }
                }
                // A point beyond reach is pulled back onto the circle of radius distance around
                // startpos and ends that branch; pieces inside reach keep branching until
                // iteration 3.
                if (DistanceSq(startpos, pos) > distance * distance)
                {
                    pos = startpos + AngleToVector(AngleTo(startpos, pos)) * distance;
                }
                else
                {
                    if (iteration < 3)
                    {
                        // Wing branches add three collision samples along the piece, at fractions
                        // 0, 0.34 and 0.68, then rotate move by half of angleadd before each
                        // child. Only iterations 0 and 1 spawn the first child, giving at most
                        // 1+2+4+4 = 11 pieces. Plain bolts rotate by the full angleadd and always
                        // branch twice, up to 1+2+4+8 = 15 pieces.
                        if (isWing)
                        {
                            if (iteration < 3)
                            {
                                for (float i = 0; i < 1; i += 0.34f)
                                {
                                    collisioninfo.Add("electric:1");
                                    CollisionRadiusPlayer(position + (pos - position) * i, 5, 5, this);
                                }
                            }
                            move = RotateVectorAroundPoint(move, Vector2.Zero, angleadd / 2);
                            if (iteration < 2)
                            {
                                RandLightning(startpos, pos, move, movemult, distance, isWing, angleadd, iteration + 1);
                            }
                            move = RotateVectorAroundPoint(move, Vector2.Zero, angleadd / 2);
                            RandLightning(startpos, pos, move, movemult, distance, isWing, angleadd, iteration + 1);
                        }
                        else
                        {
                            move = RotateVectorAroundPoint(move, Vector2.Zero, angleadd);
                            RandLightning(startpos, pos, move, movemult, distance, isWing, angleadd, iteration + 1);
                            RandLightning(startpos, pos, move, movemult, distance, isWing, angleadd, iteration + 1);
                        }
                    }
                }

                // draw
                ParticleSp electric = new ParticleSp(ParticleSpType.Lightning);
                electric.position = position;
                electric.position2 = pos;
                electric.deletetime = rand.Next(1, 15);
                // Every piece is drawn, clamped ones included; wing pieces are wider, with a
                // shorter deletetime and tripled deletespeed, and all pieces use the inverted body
                // colour.
                if (isWing)
                {
                    electric.laserwidth *= 2;
                    electric.deletespeed *= 3;
                    electric.deletetime = rand.Next(1, 5);
                }
                else
                {
                    electric.laserwidth *= 0.5f;
                    electric.layer = 0;
                }
                electric.colortarget = new Color(1 - colors[currentcolor].R / 255f, 1 - colors[currentcolor].G / 255f, 1 - colors[currentcolor].B / 255f);
                electric.wrap = true;
            }

            /// <summary>
            /// Segments, and a head whose segments are not built yet, use the base value. A built
            /// head returns hptotal, recomputed by CalcHP only when calculatehp is set, which
            /// Update does each frame.
            /// </summary>
            public override int GetHP()
            {
                if (!isHead || segments == null)
                {
                    return base.GetHP();
                }
                if (calculatehp)
                {
                    CalcHP();
                }
                return hptotal;
            }
        }
    }
}
