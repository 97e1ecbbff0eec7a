/*
 * Runs the Terebryll enemy as a per-frame cycle of three states: it hops off the ground, drills
 * through terrain along a vertical direction, then stands, charges and fires before hopping again.
 * While drilling it wraps to the opposite vertical edge when it leaves the play area. It also
 * places itself sideways relative to the nearest player before dropping back to a standing pose.
 * The collision callbacks set onground, hitleft, hitright and timesincecollision, and Update reads
 * these on the same or next frame. currentcollision tells the callbacks which collision rectangle
 * is being tested. DrawSpecial layers tinted copies of the body and drills, and Damage ignores
 * most hits while the body is buried.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms.Design;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Terebryll : Enemy
        {
            /// <summary>
            /// States of Update's cycle: Hop leads to Drill, Drill to Stand, and Stand back to Hop.
            /// </summary>
            enum DrillAI
            {
                Hop,
                Drill,
                Stand
            }

            /// <summary>
            /// Picks the particle kinds and colours while drilling, the draw tint, and the wave
            /// count and speed of the first attack.
            /// </summary>
            public enum DrillType
            {
                Red,
                Blue,
                Yellow
            }

            /// <summary>
            /// Handles the active state first and may switch states on the way. It then runs the
            /// shared movement, collision, rotation, drill extension and contact-damage steps, and
            /// moves by speed only after collision has been resolved.
            /// </summary>
            public override void Update()
            {
                // Body angle the enemy rotates toward, derived from the gravity direction.
                // Standing rotation keeps bodyangle within 0.5 radians of it, and other states
                // ease toward it.
                float anglewant = AngleTo(Vector2.Zero, gravitydir) + MathHelper.PiOver2;
                anglewant += MathHelper.Pi;

                if (ai == DrillAI.Drill)
                {
                    // Called on every drilling frame and undone by RemoveFromBottom on every other
                    // frame.
                    DrawOnBottom();

                    // Plays a sound every tenth frame. aitimer is reset to 0 when drilling starts,
                    // so the first sound is the start sound.
                    if (aitimer % 10 == 0)
                    {
                        if (aitimer == 0)
                            Sound.Play("drillstart", 0.8f, 0.4f, true, position);
                        else
                            Sound.Play("drill", 0.6f, 0.4f, true, position);
                    }

                    // Red and Blue leave two trail particles per frame. Each is 32 units behind
                    // the body along its axis, jittered up to 10 units sideways, and skipped when
                    // that point is inside terrain.
                    if (drilltype == DrillType.Red || drilltype == DrillType.Blue)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            Vector2 pos = position + AngleToVector(bodyangle + MathHelper.PiOver2) * -32
                                + AngleToVector(bodyangle) * RandUnit() * 10;
                            if (!TerrainCheckCamera(pos))
                            {
                                ParticleSp sp;

                                if (drilltype == DrillType.Red)
                                    sp = new ParticleSp(ParticleSpType.Fire);
                                else
                                    sp = new ParticleSp(ParticleSpType.Water);
                                sp.position = pos;
                                // Flies backward against the drill direction at a random speed
                                // from 0 to 5.
                                sp.speed = drilldirection * -((float)rand.NextDouble() * 5);
                                sp.deletetime = 15;
                                sp.scale = Vector2.One;
                                // Shrinks the width to zero over the particle's life: 1/15 per
                                // frame for a scale of 1.
                                sp.scaleadd.X = -sp.scale.X / sp.deletetime;
                                // Randomly 0 or π, so half the particles are turned half a turn.
                                sp.angle = rand.Next(0, 2) * MathHelper.Pi;
                                sp.layer = 0;

                                // Only Blue reaches here besides Red, so Blue particles are drawn
                                // at half alpha.
                                if (drilltype != DrillType.Red)
                                    sp.color.A /= 2;
                            }

                            // On the first pass only, adds one more particle 40 units back. It is
                            // twice as tall and moves with the body's own speed plus a random
                            // scatter of up to 2.
                            if (i == 0)
                            {
                                pos = position + AngleToVector(bodyangle + MathHelper.PiOver2) * -40
                                    + AngleToVector(bodyangle) * RandUnit() * 5;
                                if (!TerrainCheckCamera(pos))
                                {
                                    ParticleSp sp;

                                    if (drilltype == DrillType.Red)
                                        sp = new ParticleSp(ParticleSpType.Fire);
                                    else
                                        sp = new ParticleSp(ParticleSpType.Water);
                                    sp.position = pos;
                                    sp.speed = speed + AngleToVector(RandAngle()) * RandUnit() * 2;
                                    sp.deletetime = 10;
                                    sp.scale = new Vector2(1, 2);
                                    sp.scaleadd.X = -sp.scale.X / sp.deletetime;
                                    sp.angle = rand.Next(0, 2) * MathHelper.Pi + MathHelper.PiOver2;
                                    sp.layer = 0;

                                    if (drilltype != DrillType.Red)
                                        sp.color.A /= 2;
                                }
                            }
                        }
                    }

                    // Yellow leaves a single lightning streak 16 units back. position2 keeps the
                    // start point and position is pushed 10 frames of speed further back, so the
                    // streak starts with length.
                    if (drilltype == DrillType.Yellow)
                    {
                        Vector2 pos = position + AngleToVector(bodyangle + MathHelper.PiOver2) * -16
                            + AngleToVector(bodyangle) * RandUnit() * 10;
                        if (!TerrainCheckCamera(pos))
                        {
                            ParticleSp sp = new ParticleSp(ParticleSpType.Lightning);
                            sp.position = pos;
                            sp.position2 = pos;
                            sp.speed = drilldirection * -((float)rand.NextDouble() * 5);
                            sp.position += sp.speed * 10;
                            sp.deletetime = 15;
                            sp.angle = rand.Next(0, 2) * MathHelper.Pi;
                            sp.layer = 0;
                        }
                    }

                    // Drilling speed is 6 per frame along drilldirection. It replaces speed
                    // entirely further down, so gravity has no effect while drilling.
                    Vector2 drillspeed = drilldirection * 6;

                    // Number of tornado particles this frame. It is 20 on the first drill frame as
                    // a burst, 1 after that, and 0 while terrain lies just ahead.
                    int howmanyeffects = 1;
                    if (aitimer == 0)
                        howmanyeffects = 20;

                    // Probes 32 and 64 units ahead for terrain. If the nearest player is within
                    // 200 units (40000 is 200 squared), the drill slows to a third, 2 per frame.
                    if (TerrainCheckCamera(position + drilldirection * 32) ||
                        TerrainCheckCamera(position + drilldirection * 64))
                    {
                        if (DistanceSq(position, GetNearestPlayer(position)) < 40000)
                            drillspeed /= 3;

                        howmanyeffects = 0;

                        // Picks a random sideways offset up to 32 units and scans from 64 behind
                        // to 64 ahead in steps of 8 for the first solid sample. If even the
                        // rearmost sample is solid, the line is fully buried and no dust appears;
                        // otherwise dust at the surface is blown backward at 5.
                        Vector2 offset = RotateVectorAroundPoint(drilldirection, Vector2.Zero, MathHelper.PiOver2) * RandUnit() * 32;
                        for (int i = -64; i <= 64; i += 8)
                        {
                            if (TerrainCheckCamera(position + offset + drilldirection * i))
                            {
                                if (i == -64)
                                    break;

                                List<Particle> particles = DustSmall(position + offset + drilldirection * i, 1, false, false);
                                foreach (Particle p in particles)
                                {
                                    p.speed = drilldirection * -5;
                                }
                                break;
                            }
                        }
                    }

                    {
                        // Picks a random point inside the unit disc by rejection. The seed (1,1)
                        // has squared length 2, so the loop always draws at least once. It spawns
                        // a heal effect 30 units out only when that point is inside terrain.
                        Vector2 vector = Vector2.One;
                        while (DistanceSq(Vector2.Zero, vector) > 1)
                            vector = new Vector2(RandUnit(), RandUnit());
                        Vector2 pos = position + vector * 30;
                        if (TerrainCheckCamera(pos))
                            new VirsHealEffect(pos, pos, 20, null);
                    }

                    // Red tornadoes are full red with random green and blue. Yellow has red and
                    // green in 0.5–1 and blue in 0–0.5. Blue has full blue with random red and
                    // green.
                    for (int i = 0; i < howmanyeffects; i++)
                    {
                        Color c;
                        if (drilltype == DrillType.Red)
                            c = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
                        else if (drilltype == DrillType.Yellow)
                            c = new Color((float)rand.NextDouble() * 0.5f + 0.5f,
                                (float)rand.NextDouble() * 0.5f + 0.5f, (float)rand.NextDouble() * 0.5f);
                        else
                            c = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1);
                        // Tornadoes spawn 110 units ahead of the body, at the drill tip.
                        new ParticleTornado(position + drilldirection * 110, drillangle,
                            rand.Next(15, 20), 0.8f, c);
                    }

                    // Every fourth frame, unless terrain is just ahead, a lightning particle
                    // appears up to 64 units around a point 64 behind and moves with the drill.
                    // Its colortarget zeroes the red channel for Red, keeps only blue for Yellow,
                    // and zeroes blue for Blue.
                    if (aitimer % 4 == 0 && howmanyeffects > 0)
                    {
                        ParticleSp sp = new ParticleSp(ParticleSpType.Lightning);
                        sp.position = position + AngleToVector(RandAngle()) * RandUnit() * 64
                            + drilldirection * -64;
                        sp.position2 = sp.position;
                        sp.speed = drillspeed;
                        sp.deletetime = 5;
                        sp.customlasercolor = true;

                        if (drilltype == DrillType.Red)
                            sp.colortarget = new Color(0, (float)rand.NextDouble(), (float)rand.NextDouble());
                        else if (drilltype == DrillType.Yellow)
                            sp.colortarget = new Color(0, 0, (float)rand.NextDouble());
                        else
                            sp.colortarget = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 0);

                        sp.laserwidth *= 2;
                        sp.layer = 0;
                    }

                    // Speed is set, not added, so drilling motion is fully controlled here.
                    aitimer++;
                    drillanim += 0.5f;
                    speed = drillspeed;

                    // More than 40 units past the top or bottom: re-enters from the opposite edge
                    // still heading the same way. It also clears drilldown, which lets the stop
                    // check below succeed, so at least one wrap happens after each hop.
                    if (position.Y > playheight + 40 || position.Y < -40)
                    {
                        drilldown = false;

                        if (position.Y > playheight / 2)
                        {
                            drilldirection = new Vector2(0, 1);
                            position.Y = -30;
                        }
                        else
                        {
                            drilldirection = new Vector2(0, -1);
                            position.Y = playheight + 30;
                        }

                        // The sideways offset from the nearest player depends on the next attack's
                        // shot distance code: C gives 100, R gives 300, E a random 150–299, and
                        // anything else 150. The sign is random, so R can put the enemy 300 left
                        // or right of the player.
                        string shotdist = GetRandShotInfo(GetRandShotId(nextattacknum, 0),
                            RandShotInfoType.shotdistance);
                        int height = 150;
                        if (shotdist == "C")
                            height = 100;
                        if (shotdist == "R")
                            height = 300;
                        if (shotdist == "E")
                            height = rand.Next(150, 300);
                        if (rand.Next(0, 2) == 0)
                            height = -height;
                        position.X = GetNearestPlayer(position).X + height;
                        // In the database view, X ignores the player. Upward drilling enters
                        // 100–249 from the left edge and downward drilling the same range from the
                        // right edge.
                        if (inDatabase)
                        {
                            if (drilldirection.Y < 0)
                                position.X = rand.Next(100, 250);
                            else
                                position.X = screenwidth - rand.Next(100, 250);
                        }
                    }

                    // Animation advances every second frame through 0–7.
                    if (frame % 2 == 0)
                    {
                        animframe++;
                        if (animframe > 7)
                            animframe = 0;
                    }

                    // Stops drilling once the following all hold. More than 5 frames have passed
                    // since a non-standing collision callback. The animation is on frame 7, 0 or
                    // 1. The body is within 90 units of a point 60 past the player, within 20 of
                    // mid-screen, or has drilled over 120 frames. A wrap has happened since the
                    // hop.
                    float posy = GetNearestPlayer(position).Y + drilldirection.Y * 60;
                    if (timesincecollision > 5 && (animframe == 0 || animframe == 1 || animframe == 7)
                        && (Math.Abs(position.Y - posy) < 90 || Math.Abs(position.Y - (playheight / 2 +
                        drilldirection.Y * 20)) < 20 || aitimer > 120) && !drilldown)
                    {
                        // Standing starts with full defence and aitimer at -30, so charging waits
                        // up to 30 frames unless it lands first. Gravity points against the travel
                        // direction it arrived with.
                        defensepercent = 1;
                        animframe = 0;
                        ai = DrillAI.Stand;
                        aitimer = -30;
                        gravitydir.Y = -drilldirection.Y;
                    }
                }
                else
                    RemoveFromBottom();

                // Stand settles under gravity, charges for 30 frames, fires once at aitimer 31,
                // and hops after 70.
                if (ai == DrillAI.Stand)
                {
                    // The negative lead-in counts up toward 0 whether grounded or not.
                    if (aitimer < 0)
                        aitimer++;

                    speed.X *= 0.95f;
                    speed += gravitydir / 4;

                    // Charging begins at 0 only once grounded. After the first increment aitimer
                    // is positive, so it keeps counting in the air.
                    if (onground || aitimer > 0)
                    {
                        if (aitimer >= 0)
                        {
                            // percent runs 0 to 1 over 30 frames. Five particles on a rotating
                            // ring shrink from radius 300 toward the centre: at aitimer 15 the
                            // radius is 150.
                            float percent = (float)aitimer / 30;
                            if (percent < 1 && nextattacknum >= 0)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    float ang = i * MathHelper.Pi * 2 / 5;
                                    ang += frame / 10f;
                                    new Particle(position + AngleToVector(ang) * 300 * (1 - percent), Vector2.Zero,
                                        5, 1, 1, Color.White, GetColor(drilltype), 0, 20, new Vector2(0, 0.2f), new Vector2(1, 0), ang);
                                }
                            }

                            aitimer++;
                        }
                    }

                    // Fires once. aitimer reaches 31 by the increment above on the same frame and
                    // then moves past it.
                    if (aitimer == 31)
                    {
                        float spawndist = 30, disttofire = 10;
                        // Shots leave 10 units along bodyangle minus π/2, then a further 30 along
                        // each shot direction.
                        Vector2 shootpos = AngleToVector(bodyangle - MathHelper.PiOver2) * disttofire;

                        if (nextattacknum >= 0)
                        {
                            // Attack 0 fires howmany waves of three missiles: body-up, body-left
                            // and body-right, all sharing one shot id. howmany is 1 (Blue 2) plus
                            // enemytype. Only the first missile of the first wave plays the launch
                            // sound.
                            if (nextattacknum == 0)
                            {
                                int id = NewShotID();
                                int howmany = drilltype == DrillType.Blue ? 2 : 1;
                                howmany += enemytype;
                                for (int i = 0; i < howmany; i++)
                                {
                                    // This local shadows the speed field. Red or Yellow waves go
                                    // 4, 5.6, 7.2, and so on. Blue with exactly two waves goes 2
                                    // and 3.6, otherwise 2, 2.8, and so on.
                                    float speed = 4;
                                    if (drilltype == DrillType.Blue)
                                        speed = 2;
                                    if (drilltype == DrillType.Blue && howmany == 2)
                                        speed *= 1 + i * 0.8f;
                                    else
                                        speed *= 1 + i * 0.4f;

                                    float ang = AngleTo(Vector2.Zero, new Vector2(0, -1)) + bodyangle;
                                    DrillMissile dm = new DrillMissile(position + shootpos + AngleToVector(ang) * spawndist, AngleToVector(ang) * speed,
                                        120, drilltype, i == 0, this);
                                    dm.shotid = id;

                                    ang = AngleTo(Vector2.Zero, new Vector2(-1, 0)) + bodyangle;
                                    DrillMissile dm2 = new DrillMissile(position + shootpos + AngleToVector(ang) * spawndist, AngleToVector(ang) * speed,
                                        120, drilltype, false, this);
                                    dm2.shotid = id;

                                    ang = AngleTo(Vector2.Zero, new Vector2(1, 0)) + bodyangle;
                                    DrillMissile dm3 = new DrillMissile(position + shootpos + AngleToVector(ang) * spawndist, AngleToVector(ang) * speed,
                                        120, drilltype, false, this);
                                    dm3.shotid = id;
                                }
                            }
                            else
                            {
                                // Other attacks go through PandemoniumShot in the same three
                                // directions. Speed is 1 + 1.5 × enemytype, plus 1 for "Aqua Jet"
                                // or 0.5 for "Phasing Shot"; only the first call passes true.
                                float speed = 1 + enemytype * 1.5f;
                                if (IsRandomShotThisOne(nextattacknum, "Aqua Jet"))
                                    speed += 1;

                                if (IsRandomShotThisOne(nextattacknum, "Phasing Shot"))
                                    speed += 0.5f;

                                float ang = AngleTo(Vector2.Zero, new Vector2(0, -1)) + bodyangle;
                                PandemoniumShot(nextattacknum, speed,
                                    position + shootpos + AngleToVector(ang) * spawndist, ang, true);
                                ang = AngleTo(Vector2.Zero, new Vector2(-1, 0)) + bodyangle;
                                PandemoniumShot(nextattacknum, speed,
                                    position + shootpos + AngleToVector(ang) * spawndist, ang, false);
                                ang = AngleTo(Vector2.Zero, new Vector2(1, 0)) + bodyangle;
                                PandemoniumShot(nextattacknum, speed,
                                    position + shootpos + AngleToVector(ang) * spawndist, ang, false);
                            }
                        }
                    }

                    // Advances the attack index cyclically and launches at speed 5 against
                    // gravity.
                    if (aitimer > 70)
                    {
                        nextattacknum++;
                        nextattacknum %= numattacks;

                        ai = DrillAI.Hop;
                        aitimer = 0;
                        speed = gravitydir * -5;
                    }
                }
                // Hop accelerates by a fifth of gravity per frame. Starting at 5 against gravity,
                // vertical speed changes sign after about 25 frames. Math.Sign of zero is 0, so
                // drilling starts only once speed actually points with gravity.
                if (ai == DrillAI.Hop)
                {
                    speed += gravitydir / 5;
                    if (Math.Sign(speed.Y) == Math.Sign(gravitydir.Y))
                    {
                        ai = DrillAI.Drill;
                        aitimer = 0;
                        drilldown = true;
                        // Flips the drill direction so it drills back toward the surface it hopped
                        // from, toward gravity.
                        if (drilldirection.Y < 0)
                            drilldirection = new Vector2(0, 1);
                        else
                            drilldirection = new Vector2(0, -1);
                    }
                }

                // Counts frames since the last collision callback in a non-standing state; those
                // callbacks reset it to 0.
                timesincecollision++;

                // Cleared before UpdateBase and collision, so onground is true only if a callback
                // sets it this frame.
                onground = false;
                UpdateBase();
                // Legs extend over 21 frames while standing and retract otherwise.
                if (ai == DrillAI.Stand)
                    legpercent += 1f / 21;
                else
                    legpercent -= 1f / 21;
                legpercent = MathHelper.Clamp(legpercent, 0, 1);

                // Local references to the arrays; writes through them change the fields.
                float[] drillpercents = this.drillpercents;
                float[] drillpercentstarget = this.drillpercenttargets;

                // currentcollision 0 marks the main rectangle. The callbacks set hitleft or
                // hitright only for the side rectangles.
                hitleft = false;
                hitright = false;
                currentcollision = 0;

                StandardCollision(GetCollisionRect(0), 3, true, ai != DrillAI.Drill, 7, 1);

                
                // While standing and charging, tests the left (-1) and right (+1) foot rectangles
                // to learn which side touches ground.
                if (ai == DrillAI.Stand && aitimer >= 0)
                {
                    for (int i = -1; i <= 1; i += 2)
                    {
                        currentcollision = i;

                        StandardCollision(GetCollisionRect(i), 3, true, ai != DrillAI.Drill, 7, 1);
                    }

                    // If exactly one foot touches, rotation builds by 0.003 per frame toward that
                    // side, up to 0.1, and restarts from 0 if it was turning the other way. The
                    // touching foot's collision centre is recorded before rotating and restored
                    // after by shifting position, so the body pivots on that foot.
                    if (hitleft || hitright)
                    {
                        if (hitleft && hitright)
                            rotationspeed *= 0.97f;
                        else
                        {
                            int sign = -1;
                            if (hitright)
                                sign = 1;

                            if (Math.Sign(rotationspeed) != sign)
                                rotationspeed = 0;
                            rotationspeed += sign * 0.003f;
                            rotationspeed = MathHelper.Clamp(rotationspeed,
                                -.1f, .1f);

                            Vector2 newpos = GetCollisionCenter(sign);

                            bodyangle -= rotationspeed;
                            // Normalises bodyangle to within π of anglewant before clamping, so
                            // the ±0.5 limit is measured on the near side.
                            while (bodyangle < anglewant - MathHelper.Pi)
                                bodyangle += MathHelper.TwoPi;
                            while (bodyangle > anglewant + MathHelper.Pi)
                                bodyangle -= MathHelper.TwoPi;
                            bodyangle = MathHelper.Clamp(bodyangle,
                                anglewant - .5f, anglewant + .5f);

                            Vector2 oldpos = GetCollisionCenter(sign);
                            position += newpos - oldpos;
                        }
                    }
                    else
                        rotationspeed *= 0.97f;
                }
                else
                {
                    // In other states, closes 15% of the wrapped angle gap to anglewant each
                    // frame.
                    rotationspeed = 0;

                    bodyangle += MathHelper.WrapAngle(anglewant - bodyangle) * 0.15f;
                }

                // Only the first drill extends, during Hop and Drill. Each drill eases a tenth of
                // the way to its target per frame, or a fifth while drilling.
                for (int i = 0; i < drillpercents.Length; i++)
                {
                    drillpercentstarget[i] = 0;
                }
                if (ai == DrillAI.Hop || ai == DrillAI.Drill)
                    drillpercentstarget[0] = 1;

                if (ai != DrillAI.Drill)
                {
                    for (int i = 0; i < drillpercents.Length; i++)
                        drillpercents[i] += (drillpercentstarget[i] - drillpercents[i]) / 10;
                }
                else
                {
                    for (int i = 0; i < drillpercents.Length; i++)
                        drillpercents[i] += (drillpercentstarget[i] - drillpercents[i]) / 5;
                }

                // While the body is not half out of the ground it takes no damage, has no aura and
                // is hidden.
                if (!IsBodyHalfOutOfGround())
                    nodamage = true;
                else
                    nodamage = false;

                noaura = nodamage;
                invisible = nodamage;

                // While drilling, the body (radius 28) and each drill tip, 43 × extension along
                // its angle, damage the player. The slice and electric tags are added before each
                // call.
                if (ai == DrillAI.Drill)
                {
                    collisioninfo.Add("slice:1");
                    collisioninfo.Add("electric:1");
                    CollisionRadiusPlayer(position, 28, 15, this);

                    for (int i = 0; i < drillpercents.Length; i++)
                    {
                        collisioninfo.Add("slice:1");
                        collisioninfo.Add("electric:1");
                        CollisionRadiusPlayer(position + AngleToVector(GetDrillAngle(i)) * 43 * drillpercents[i],
                            24, 15, this);
                    }
                }

                // Moves only after collision has resolved speed for this frame.
                position += speed;

                // The eye sits 20 units along the body's up direction. lookdir eases a fifth of
                // the way per frame toward the player's direction in body space, scaled by
                // distance / 30 and clamped to 1: a player 15 units away gives 0.5.
                Vector2 eyepos = position + RotateVectorAroundPoint(new Vector2(0, -20), Vector2.Zero, bodyangle);
                float eyeangle = AngleTo(eyepos, GetNearestPlayer(eyepos));
                Vector2 lookwantdir = AngleToVector(eyeangle - bodyangle);
                lookwantdir *= MathHelper.Clamp(Distance(eyepos, GetNearestPlayer(eyepos)) / 30, 0, 1);
                lookdir += (lookwantdir - lookdir) / 5;
            }

            /// <summary>
            /// Drill 0 points a quarter turn from bodyangle, drill 1 half a turn, and drill 2 three
            /// quarters of a turn.
            /// </summary>
            private float GetDrillAngle(int num)
            {
                return (num + 1) * MathHelper.PiOver2 + bodyangle;
            }

            /// <summary>
            /// A floor hit counts as landing only when gravity points down. When gravity points up,
            /// foot-rectangle hits are ignored entirely. Outside Stand it only resets
            /// timesincecollision. In Stand a hard landing (over 3) plays a sound, and speed is
            /// capped to 1 before the base response.
            /// </summary>
            public override void HitBottom()
            {
                if (gravitydir.Y > 0)
                {
                    onground = true;

                    if (ai == DrillAI.Stand && currentcollision != 0)
                    {
                        if (currentcollision < 0)
                            hitleft = true;
                        if (currentcollision > 0)
                            hitright = true;
                    }
                }
                else
                {
                    if (currentcollision != 0)
                        return;
                }

                if (ai != DrillAI.Stand)
                {
                    timesincecollision = 0;
                    return;
                }

                if (speed.Y > 3)
                    Sound.Play("yolomowalk", 1, -1, true, position);
                if (speed.Y > 1)
                    speed.Y = 1;

                base.HitBottom();
            }
            /// <summary>
            /// Mirror of HitBottom for upward gravity: ceiling hits count as landing and upward
            /// speed is capped to -1.
            /// </summary>
            public override void HitTop()
            {
                if (gravitydir.Y < 0)
                {
                    onground = true;

                    if (ai == DrillAI.Stand && currentcollision != 0)
                    {
                        if (currentcollision < 0)
                            hitleft = true;
                        if (currentcollision > 0)
                            hitright = true;
                    }
                }
                else
                {
                    if (currentcollision != 0)
                        return;
                }
                    

                if (ai != DrillAI.Stand)
                {
                    timesincecollision = 0;
                    return;
                }

                if (speed.Y < -3)
                    Sound.Play("yolomowalk", 1, -1, true, position);
                if (speed.Y < -1)
                    speed.Y = -1;

                base.HitTop();
            }
            /// <summary>
            /// Outside Stand, side hits only reset timesincecollision, so drilling passes through
            /// walls.
            /// </summary>
            public override void HitSide(int side)
            {
                if (ai != DrillAI.Stand)
                {
                    timesincecollision = 0;
                    return;
                }

                base.HitSide(side);
            }

            /// <summary>
            /// Draws nothing before spawning. Passes 0–3 run only while drilling and draw jittered
            /// copies that blend from white to the type colour, with zero alpha. Pass 4 always
            /// runs, switching to enemyEffectH, with alpha from GetColorChangeAlpha and green and
            /// blue swapped.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture,
                Matrix cameramatrix, bool isInBackground)
            {
                if (spawnframe == 0)
                    return;

                Effect currenteffect = enemyEffect;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                    SaveStateMode.None, cameramatrix);
                currenteffect.Begin();
                currenteffect.CurrentTechnique.Passes[0].Begin();

                for (int j = 0; j < 5; j++)
                {
                    if (j == 4 || ai == DrillAI.Drill)
                    {
                        if (j == 4)
                        {
                            currenteffect.CurrentTechnique.Passes[0].End();
                            currenteffect.End();
                            spriteBatch.End();

                            currenteffect = enemyEffectH;

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                                SaveStateMode.None, cameramatrix);
                            currenteffect.Begin();
                            currenteffect.CurrentTechnique.Passes[0].Begin();
                        }

                        int drillanimint = (int)drillanim % 6;

                        Color col;
                        if (j < 4)
                        {
                            col = GetColor(drilltype);
                            col = Color.Lerp(Color.White, col, j / 3f);
                            col.A = 0;
                        }
                        else
                        {
                            col = new Color(GetColor(drilltype), GetColorChangeAlpha());
                            byte b = col.G;
                            col.G = col.B;
                            col.B = b;
                        }

                        Vector2 rectoffset = Vector2.Zero;
                        // The shake offset has length 3, cut to 1 outside Drill. Each of passes
                        // 0–3 adds a further 2 units in its own quarter direction, rotating over
                        // time.
                        rectoffset = AngleToVector(frame / 2 * 2) * 3;
                        if (ai != DrillAI.Drill)
                            rectoffset /= 3;

                        if (j < 4)
                            rectoffset += AngleToVector(j * MathHelper.Pi * 2 / 4 + frame / 2f) * 2;

                        int distbetween = 48;
                        for (int i = 0; i < drillpercents.Length; i++)
                        {
                            if (drillpercents[i] >= 0.01f)
                            {
                                // Spawn scale is (spawnframe/20, 8 − spawnframe/20 × 7): at
                                // spawnframe 10 it is (0.5, 4.5), thin and tall, and at 20 it is
                                // (1, 1). Each drill's origin is pushed out by 48 × extension.
                                DrawBasic(spriteBatch, texture[42], RoundVector(position + rectoffset),
                                    new Rectangle(64 * drillanimint, 960, 64, 64), GetDrillAngle(i) + MathHelper.PiOver2,
                                    new Vector2((float)spawnframe / 20, 8f - (float)spawnframe / 20 * 7) * (0.8f + 0.2f *
                                    drillpercents[i]), col, SpriteEffects.None, new Vector2(32, 32 + distbetween * drillpercents[i]));
                                // While drilling, a bit sprite is drawn at the extended tip and
                                // mirrored on odd animation frames to suggest spinning.
                                if (ai == DrillAI.Drill)
                                {
                                    Color drillcolor = col;
                                    if (j == 4)
                                        drillcolor = Color.White;

                                    DrawBasic(spriteBatch, texture[42], RoundVector(position + rectoffset +
                                        AngleToVector(GetDrillAngle(i)) * (float)distbetween * drillpercents[i]),
                                        new Rectangle(64 * 14, 960, 64, 64), GetDrillAngle(i) + MathHelper.PiOver2,
                                        new Vector2((float)spawnframe / 20, 8f - (float)spawnframe / 20 * 7), drillcolor,
                                        drillanimint % 2 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                                }
                            }
                        }

                        int yoloframe = 7;

                        // Two legs from frame 7 are turned a quarter turn either way from the
                        // body. They are pushed out by 26 × legpercent through the origin.
                        for (int i = -1; i <= 1; i += 2)
                        {
                            DrawBasic(spriteBatch, tex, RoundVector(position + rectoffset),
                                new Rectangle(yoloframe % 8 * 128 + 40, yoloframe / 8 * 128, 48, 64), bodyangle + MathHelper.PiOver2 * i,
                                new Vector2(0.7f, 1) * (float)spawnframe / 20, col, SpriteEffects.None, new Vector2(24 + i * 10, 40 + 26 * legpercent));
                        }

                        // With legs fully retracted the body plays animframe + 7; otherwise the
                        // frame moves from 7 toward 0 as legs extend: legpercent 0.5 gives frame
                        // 3.
                        if (legpercent == 0)
                            yoloframe = animframe + 7;
                        else
                            yoloframe = (int)(7f - legpercent * 7);

                        DrawBasic(spriteBatch, tex, RoundVector(position + rectoffset), new Rectangle(yoloframe % 8 * 128, yoloframe / 8 * 128, 128, 128),
                            bodyangle, new Vector2((float)spawnframe / 20, 8f - (float)spawnframe / 20 * 7), col);

                        // The eye (frame 15) is drawn only with legs out, offset by lookdir scaled
                        // (10, 4) in body space and by leg extension.
                        if (legpercent > 0)
                        {
                            Vector2 off = lookdir;
                            off *= new Vector2(10, 4);
                            off = RotateVectorAroundPoint(off, Vector2.Zero, bodyangle) * legpercent;

                            yoloframe = 15;
                            DrawBasic(spriteBatch, tex, RoundVector(position + rectoffset + off), new Rectangle(yoloframe % 8 * 128, yoloframe / 8 * 128, 128, 128),
                                bodyangle, new Vector2((float)spawnframe / 20, 8f - (float)spawnframe / 20 * 7), col);
                        }
                    }
                }

                currenteffect.CurrentTechnique.Passes[0].End();
                currenteffect.End();

                spriteBatch.End();
            }

            /// <summary>
            /// While buried, damage below 65530 misses; larger values still go through to the base
            /// handler.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage,
            int shotid, int[] shottype, bool piercedefense, float hitintensity,
            bool hitdistort, float hitknockback, Vector2 knockbackdir,
            int hitboxid)
            {
                if (nodamage && damage < 65530)
                    return DamageRet.Miss;

                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity,
                    hitdistort, hitknockback, knockbackdir, hitboxid);
            }

            public override int[,] GetComponentTypes()
            {
                return new int [,] {{49, 0}, {49, 0}, {9, 2 } };
            }

            /// <summary>
            /// The first name belongs to attack 0, the DrillMissile volley in Update.
            /// </summary>
            public override string[] GetAttackNames()
            {
                return new string[] { "Drill Breaker", "1", "2" };
            }

            public override string GetTitle()
            {
                return "The Extraterrestrial Excavator";
            }
        }

        private partial class DrillMissile : EnemyShot
        {
            Vector2 speed2 = Vector2.Zero;
            int timer, homingtime;

            float soundvolume;
            float appearpercent;
            Terebryll.DrillType drilltype;
            int soundtimer;

            int explodetime;

            LeetheeTripwire wire;

            /// <summary>
            /// Only the missile created with sound set starts at full volume and plays the launch
            /// sound. Init runs after all fields are assigned.
            /// </summary>
            public DrillMissile(Vector2 pos, Vector2 spd, int homingtime, Terebryll.DrillType drilltype, bool sound, Enemy owner)
            {
                position = pos;
                speed = spd;
                this.homingtime = homingtime;
                this.owner = owner;
                this.drilltype = drilltype;
                if (sound)
                {
                    soundvolume = 1;
                    Sound.Play("drillstart", 1, 1, true, position);
                }
                Init();
            }
        }
    }
}
