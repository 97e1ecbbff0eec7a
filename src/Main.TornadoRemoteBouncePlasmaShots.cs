/*
 * Defines several player projectile kinds as nested classes of Main: a widening wind sweep, a
 * launcher that splits into two aimed children, a bouncing shot, a beam that completes its whole
 * flight the moment it is fired, and a rock chunk that falls and then explodes. Each class
 * overrides members of PlayerShot; Update advances one frame and Collision reacts to enemy or
 * terrain contact. TornadoS reads a bool array of type flags, typesb, to vary its motion, hit
 * shape, colours and side effects. It can spawn smaller copies of itself or an explosion shot, and
 * it reads the player's shot delay before each spawn and reapplies it afterwards. RemoteS deletes
 * itself inside Init after spawning its children, and PlasmaS loops Update inside Init until its
 * flight ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main
    {

        public partial class TornadoS : Main.PlayerShot
        {
            /// <summary>
            /// Particles dragged along with the shot. Each frame, every entry's particle is shifted
            /// by the shot's movement times that entry's percent, so an entry with percent 1
            /// follows fully and one with 0.5 moves half as far.
            /// </summary>
            List<ParticleFollow> follow = new List<ParticleFollow>();



            /// <summary>
            /// Advances the shot one frame. It first waits out quickdelay, then runs one movement
            /// sub-step, or six when typesb[8] is set. Each sub-step grows percent, moves the shot,
            /// sweeps five enemy hit points across its width and probes terrain. Afterwards it
            /// drags the followed particles and spawns the visual particles. percent drives range,
            /// damage tier and knockback. The shot deletes itself once percent reaches 1, unless
            /// typesb[4] is set, and always once percent reaches 3.
            /// </summary>
            public override void Update()
            {
                // Taken before percent changes this frame, so it reflects last frame's size; it is
                // compared with big later to find the frame on which the shot first becomes big.
                wasbig = IsBig();
                bool big = IsBig();
                float range = 128;
                // Start-of-frame position. It is used to move followed particles by this frame's
                // displacement and to draw the streak for shots that are not big.
                Vector2 lastpos = position;

                if (typesb[7])
                {
                    isRemote = true;
                }
                if (typesb[9])
                {
                    plasmabased = true;
                }

                // While quickdelay is zero or more, the shot only rides along with currentwindow's
                // movement and counts down. Example: quickdelay 2 gives three waiting frames (2 to
                // 1, 1 to 0, 0 to -1). Sounds and effects fire on the third frame, and motion
                // begins on the frame after it.
                if (quickdelay >= 0)
                {
                    if (currentwindow != null)
                    {
                        position += currentwindow.positionabsolute - currentwindow.positionabsolutelastframe;
                        position2 += currentwindow.positionabsolute - currentwindow.positionabsolutelastframe;
                    }
                    quickdelay--;
                    if (quickdelay == -1)
                    {
                        PlaySoundsSavant(originalshottypes);
                        nolaser = false;
                    }
                    if (quickdelay == -1)
                    {
                        AddShotEffects(typesb);
                    }
                    return;
                }


                // Applied once, on the first frame. Speed is doubled later, on the frame the shot
                // first becomes big, so it ends at 1.5 times the original speed.
                if (frame == 0)
                {
                    if (typesb[2])
                    {
                        speed *= 0.75f;
                    }
                }
                float amp = 1;
                Vector2 movediff = Vector2.Zero;
                float ang = 0;

                if (typesb[4])
                {
                    deletewhenoffscreen = false;
                }

                // With six sub-steps each move is divided by count. The distance per frame stays
                // the same, while the hit and terrain checks run six times along the way.
                int count = 1;
                if (typesb[8])
                {
                    count = 6;
                }

                for (int j = 0; j < count; j++)
                {
                    float tspeed = 2;

                    // tspeed is 2 at this point in every sub-step, so percent reaches 1 at frame
                    // 45 and 3 at frame 135. The later switch to 3 changes only the movement.
                    percent = tspeed * frame / 90.0f;

                    // Small shots start partly grown: percent is halved, then moved halfway toward
                    // 1. Example: frame 0 gives 0, then 0.5; frame 45 gives 1, then 0.5, then
                    // 0.75.
                    if (small)
                    {
                        percent /= 2; //base percent
                        if (percent < 1)
                        {
                            percent += (1 - percent) / 2;
                        }
                    }

                    // Perpendicular to the direction of travel. The five hit points and the drawn
                    // lines are spread along this axis, so the shot sweeps a wall across its path.
                    // With typesb[9] it turns a further 90 degrees, so the line lies along the
                    // travel direction instead.
                    ang = AngleTo(Vector2.Zero, speed) + MathHelper.ToRadians(90);

                    if (typesb[9])
                    {
                        ang += MathHelper.ToRadians(90);
                    }
                    // Componentwise product of a unit vector that turns with frame and a rotated
                    // (5, 20) offset. This gives a wobble that is added to the hit points and to
                    // the drawn lines.
                    movediff = (AngleToVector(frame / 4.0f + angle) * RotateVectorAroundPoint(new Vector2(5, 20), Vector2.Zero, ang));
                    radius = 20;

                    // With typesb[4] the shot outlives full size, and slowdownpercent moves
                    // halfway to 1 on each sub-step (0, 0.5, 0.75, and so on), so forward motion
                    // fades out. Without that flag, reaching full size ends the shot.
                    if (percent >= 1)
                    {
                        if (typesb[4])
                        {
                            slowdownpercent += (1 - slowdownpercent) / 2;
                        }
                        else
                        {
                            delete = true;
                        }
                    }
                    if (percent >= 3)
                    {
                        delete = true;
                    }

                    amp = 1;
                    // The forward speed factor falls from 2 at percent 0 to about 1.41 at 0.5 and
                    // to 0 at 1, so the shot slows as it grows.
                    amp = (float)Math.Cos(MathHelper.Clamp(percent, 0, 1) * Math.PI / 2) * 2;
                    // With typesb[1] there are two movement passes at tspeed 3 per sub-step. Frame
                    // advances once per pass here and once more below, so the shot ages three
                    // frames per update instead of one. frame and timer advance only on the first
                    // sub-step.
                    for (int i = 0; i < (typesb[1] ? 2 : 1); i++)
                    {
                        if (typesb[1])
                        {
                            tspeed = 3;
                        }


                        if (j == 0)
                        {
                            frame++;
                            timer--;
                        }

                        if (typesb[3])
                        {
                            // Replaces the decaying factor with one full sine cycle scaled by (1 -
                            // percent), so forward motion swings ahead and back. A constant drift
                            // of 5 along angle is added on top.
                            amp = (float)Math.Sin(percent * MathHelper.ToRadians(360)) * (1 - percent);
                            position += speed * (1 - slowdownpercent) * amp * tspeed / (float)count;
                            position += (AngleToVector(angle) * 5 * (1 - slowdownpercent) * tspeed / (float)count);
                        }
                        else
                        {
                            position += speed * amp * (1 - slowdownpercent) * tspeed / (float)count;
                        }
                    }

                    // This clamped value is what range, knockback and the graphics use for the
                    // rest of the sub-step; the deletion tests above already saw the unclamped
                    // value. With typesb[1], anything above 0.3 snaps straight to full size.
                    if (percent > 1 || typesb[1] && percent > 0.3f)
                    {
                        percent = 1;
                    }

                    if (typesb[1] && j == 0)
                    {
                        frame++;
                        timer--;
                    }

                    if (!OnScreen(position) && deletewhenoffscreen)
                    {
                        delete = true;
                    }

                    big = IsBig();
                    range = 128;
                    if (typesb[1])
                    {
                        range *= 0.25f;
                    }
                    else if (small)
                    {
                        range *= 0.25f;
                    }
                    // Lerp(percent, 1, 0.5) equals (percent + 1) / 2. Example: a non-small, big
                    // shot at percent 1 gets 128; at percent 0.3 and not big it gets 128 * 0.65 /
                    // 5 = 16.64.
                    range *= MathHelper.Lerp(percent, 1, 0.5f);



                    if (!big)
                    {
                        range /= 5;
                    }

                    // Half damage until the shot is big. Integer division drops the remainder, so
                    // damage 7 gives 3.
                    int tdmg = damage / 2;
                    if (big)
                    {
                        tdmg = damage;
                    }

                    // Knockback grows with percent and caps at 4 once percent reaches about 0.77.
                    knockback = Math.Min(percent * 1.3f, 1f) * 4;

                    knockbackdirection = speed;
                    knockbackdirection.Normalize();

                    // Five hit samples at offsets -range, -range/2, 0, range/2 and range along
                    // ang, plus the wobble. position is shifted for each sample and then restored,
                    // so the shot ends the loop where it started. Each sample adds the wind tag to
                    // collisioninfo before testing, and the plasma tag as well with typesb[9].
                    for (int ry = -2; ry <= 2; ry++)
                    {
                        Vector2 rpos = position;
                        position += AngleToVector(ang) * range * ry / 2 + movediff;

                        collisioninfo.Add("wind:1");

                        if (typesb[9])
                        {
                            collisioninfo.Add("plasma:1");
                        }
                        // Only a full hit calls CollisionEnemy.
                        if (CollisionRadiusEnemy(position, radius, tdmg, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, hitintensity, hitdistort) == Main.DamageRet.HitFull)
                        {
                            CollisionEnemy();
                        }

                        position = rpos;
                    }

                    for (int ry = -2; ry <= 2; ry++)
                    {
                        // Terrain probe point used for spawning child shots. Its spread along ang
                        // grows from 0 to 128 over the first 30 frames and does not depend on
                        // range.
                        Vector2 diff = position + AngleToVector(ang) * 128 * MathHelper.Clamp(frame / 30.0f, 0, 1) * ry / 2;
                        Vector2 rpos = position;
                        position += AngleToVector(ang) * range * ry / 2;

                        // After frame 15, each hit sample that touches terrain adds to
                        // slowdownpercent, per sample and per sub-step: 1/60 normally, 1/120 with
                        // typesb[8] (which also has six sub-steps), and 1/180 when typesb[3] is
                        // set as well. typesb[4] shots skip this.
                        if (!typesb[4])
                        {
                            if (frame > 15)
                            {
                                if (TerrainCheckCamera(position))
                                {
                                    if (typesb[3] && typesb[8])
                                    {
                                        slowdownpercent += 1 / 180.0f;
                                    }
                                    else if (typesb[8])
                                    {
                                        slowdownpercent += 1 / 120.0f;
                                    }
                                    else
                                    {
                                        slowdownpercent += 1 / 60.0f;
                                    }
                                }
                            }

                        }

                        // collidedparts holds one flag per sample, so each of the five parts
                        // spawns at most one child. With typesb[1], only the centre part is
                        // checked.
                        if (!collidedparts[ry + 2]) //collide with tile
                        {
                            if (ry == 0 || !typesb[1])
                            {
                                if (TerrainCheckCamera(diff))
                                {
                                    // Only typesb[8] shots that are not small spawn children. The
                                    // children are marked small, so they never spawn children of
                                    // their own.
                                    if (typesb[8] && !small)
                                    {
                                        // Sums the offsets of every solid point in a 21 by 21
                                        // square around the probe, so the sum points from the
                                        // probe toward the bulk of the terrain. If the sum nearly
                                        // cancels (squared length under 0.5), nothing spawns and
                                        // the part stays unmarked, so it can be tried again later.
                                        int dist = 10; //radius
                                        Vector2 sum = Vector2.Zero;
                                        for (int x = -dist; x < dist + 1; x++)
                                        {
                                            for (int y = -dist; y < dist + 1; y++)
                                            {
                                                if (TerrainCheckCamera(diff + new Vector2(x, y)))
                                                {
                                                    sum += new Vector2(x, y);
                                                }
                                            }
                                        }
                                        if (DistanceSq(Vector2.Zero, sum) >= .5f)
                                        {
                                            collidedparts[ry + 2] = true;

                                            float angle2 = AngleTo(Vector2.Zero, sum);

                                            // Simplifies to 2 * angle2 - angle + pi. This mirrors
                                            // the travel angle across the surface line
                                            // perpendicular to angle2, which is a bounce. Example:
                                            // angle 0 meeting terrain at angle2 0 gives pi,
                                            // straight back.
                                            float targetangle = (float)(.5 * (-2 * angle + 4 * angle2 + Math.PI) + Math.PI / 2);

                                            float homingangle = PlayerShot.HomingAngle(diff, targetangle, 1, 150, shotid);

                                            // The homing correction is scaled by 1 plus 0.3 times
                                            // RandUnit(), so repeated bounces do not all take the
                                            // same path.
                                            targetangle += homingangle * (1 + RandUnit() * .3f);

                                            // The player's shot delay is read before the child is
                                            // built and reapplied through SetCooldown afterwards,
                                            // so the delay is set again once the spawn is done.
                                            int storedelay = player.shotdelay;
                                            TornadoS bomb = new TornadoS();
                                            bomb.createWindow = false;
                                            bomb.Init();
                                            bomb.position = diff;

                                            // angle and speed are turned by the same difference,
                                            // so the child travels in the direction it faces.
                                            float angulardiff = targetangle - bomb.angle;

                                            bomb.angle += angulardiff;
                                            bomb.speed = RotateVectorAroundPoint(bomb.speed, Vector2.Zero, angulardiff);

                                            // The child receives the same typesb array object, not
                                            // a copy, so it carries exactly the parent's flags.
                                            bomb.typesb = typesb;
                                            bomb.originalshottypes = originalshottypes;
                                            bomb.shotid = shotid;
                                            bomb.small = true;

                                            SetCooldown(storedelay);
                                        }
                                    }
                                }
                            }
                        }

                        position = rpos;
                    }

                    // Caps slowdownpercent at 1, so the factor (1 - slowdownpercent) used in
                    // movement never goes below zero.
                    if (slowdownpercent > 1)
                    {
                        slowdownpercent = 1;
                    }

                }


                // Each followed particle moves by this frame's displacement times its percent. For
                // laser particles that are less than half faded, on shots that are not small, even
                // indices spark at the first end and odd indices at the second.
                for (int i = 0; i < follow.Count; i++)
                {
                    ParticleFollow f = follow[i];
                    f.p.position += (position - lastpos) * f.percent;
                    if (f.p is ParticleSp)
                    {
                        ParticleSp sp = f.p as ParticleSp;
                        sp.position2 += (position - lastpos) * f.percent;
                        if (sp.type == ParticleSpType.Laser)
                        {
                            if (sp.fadepercent < 0.5f && !small)
                            {
                                if (i % 2 == 0)
                                {
                                    new Particle(sp.position, Vector2.Zero, 2, 2, 0, Color.White, sp.color, 0, 5);
                                }
                                else
                                {
                                    new Particle(sp.position2, Vector2.Zero, 2, 2, 0, Color.White, sp.color, 0, 5);
                                }
                            }
                        }
                    }
                    follow[i] = f;
                }

                //graphics
                if ((frame % 2 == 0) || typesb[1])
                {
                    // Visuals are built on even frames, and on every update with typesb[1], since
                    // that flag steps frame by three.
                    float animationoffset;

                    if (typesb[0])
                    {
                        // animationoffset runs from 0.5 at percent 0 to 1 at percent 1. The sprite
                        // uses one of three 32-pixel rows picked at random on each pass, is scaled
                        // 1 to 1.5 times that offset, and is quartered while not big.
                        animationoffset = 0.5f + (percent * 0.5f);
                        if (big)
                        {
                            Particle p1 = new Particle(position + AngleToVector(RandAngle()) * 10, -speed * (1 - slowdownpercent) * amp, 5, 1 * (1 - percent) * animationoffset, 1 * (1 - percent) * animationoffset, Color.White, Color.Brown, 0, 10, new Vector2(1, 0.5f), new Vector2(1, 0), this.angle);
                        }

                        graphic = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32);
                        graphic2 = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32); 
                            bluractive = true;

                        scale = Vector2.One * (1 + (float)rand.NextDouble() * .5f) * animationoffset;
                        if (!big)
                        {
                            scale /= 4;
                        }
                        scale2 = scale;

                        // Each graphics pass turns angle and speed by one sixth of the homing
                        // angle, so the heading eases toward a target instead of snapping to it.
                        float angletarget = PlayerShot.HomingAngle(position, angle, .5f, 150, shotid);


                        if (angletarget != 0)
                        {
                            double magnitude = Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y);

                            angle += angletarget / 6;

                            speed = RotateVectorAroundPoint(speed, Vector2.Zero, angletarget / 6);
                        }
                    }
                    
                    int partcount = 1;
                    // On the first frame the shot becomes big (never frame 0), ten line sets are
                    // spawned as a burst instead of one, and typesb[2] doubles the speed.
                    if (big && !wasbig && frame > 0)
                    {
                        partcount = 10;

                        if (typesb[2])
                        {
                            speed *= 2;
                        }
                    }
                    for (int jk = 0; jk < partcount; jk++)
                    {
                        ParticleSp spspawn;
                        if (big)
                        {
                            // Big shots draw a line from +range to -range along ang, the full
                            // width covered by the hit samples. Burst entries after the first are
                            // passed to AddParticle with jk / partcount, so a ten-part burst uses
                            // 0.1 up to 0.9.
                            spspawn = new ParticleSp(ParticleSpType.Wind);
                            if (jk > 0)
                            {
                                AddParticle(spspawn, jk / (float)partcount);
                            }
                            spspawn.position = position + AngleToVector(ang) * range + movediff;
                            spspawn.position2 = position - AngleToVector(ang) * range + movediff;
                            spspawn.deletetime = 1;

                            spspawn.deletespeed = 0.1f;

                            if (typesb[9])
                            {
                                // The hue follows frame / 20, so the colour cycles over time;
                                // typesb[4] then sets red and green to full, and typesb[8] sets
                                // red to full.
                                spspawn.colortarget = HSV(frame / 20.0f, 1, 1, 1);
                                if (typesb[4])
                                {
                                    spspawn.colortarget.R = 255;
                                    spspawn.colortarget.G = 255;
                                }
                                if (typesb[8])
                                {
                                    spspawn.colortarget.R = 255;
                                }
                            }
                            else
                            {
                                spspawn.colortarget = Color.Black;
                            }

                            spspawn.laserwidth *= 1;

                        }

                        // The second line is skipped for small typesb[1] shots. It is a laser with
                        // typesb[9] and wind otherwise, and typesb[1] lines linger with deletetime
                        // 10 instead of 1.
                        if (!typesb[1] || big)
                        {
                            if (typesb[9])
                            {
                                spspawn = new ParticleSp(ParticleSpType.Laser);
                                spspawn.customlasercolor = true;
                                spspawn.deletespeed *= 3;
                            }
                            else
                            {
                                spspawn = new ParticleSp(ParticleSpType.Wind);
                            }
                            if (big)
                            {
                                AddParticle(spspawn, jk == 0 ? 1 : jk / (float)partcount);

                            }

                            if (typesb[1])
                            {
                                spspawn.deletetime = 10;
                            }
                            else
                            {
                                spspawn.deletetime = 1;
                            }
                            spspawn.position = position + AngleToVector(ang) * range + movediff;
                            spspawn.position2 = position - AngleToVector(ang) * range + movediff;

                            if (typesb[9])
                            {
                                // Updated once right away so its colour is available for the two
                                // end dots.
                                spspawn.Update();
                                new Particle(spspawn.position, Vector2.Zero, 2, 3, 0, spspawn.color, spspawn.color, 0, 10);
                                new Particle(spspawn.position2, Vector2.Zero, 2, 3, 0, spspawn.color, spspawn.color, 0, 10);
                            }

                            spspawn.particlepercent = 0;
                            spspawn.customlasercolor = true;

                            // The colour is picked by the first flag set, in the order 8, 4, 2, 1,
                            // 7, 9, 3. With none of these set it gets random red and blue and no
                            // green. With typesb[9] reached in this order, the laser keeps its own
                            // colour.
                            if (typesb[8])
                            {
                                spspawn.colortarget = new Color((float)rand.NextDouble() / 2, 0, 0);
                            }
                            else if (typesb[4])
                            {
                                spspawn.colortarget = new Color((float)rand.NextDouble() / 2 + .5f, (float)rand.NextDouble() / 2 + .5f, 0);
                            }
                            else if (typesb[2])
                            {
                                spspawn.colortarget = new Color(0, (float)rand.NextDouble() / 2 + .5f, (float)rand.NextDouble() / 2 + .5f);
                            }
                            else if (typesb[1])
                            {
                                spspawn.deletespeed *= 2;
                                spspawn.colortarget = new Color((float)rand.NextDouble() / 2 + .5f, (float)rand.NextDouble() / 2 + .5f, (float)rand.NextDouble() / 2 + .5f);
                            }
                            else if (typesb[7])
                            {
                                spspawn.colortarget = new Color(0, (float)rand.NextDouble() / 2, (float)rand.NextDouble() / 2 + .5f);
                            }
                            else if (typesb[9])
                            {
                                spspawn.customlasercolor = false;
                            }
                            else if (typesb[3])
                            {
                                spspawn.colortarget = new Color(0, (float)rand.NextDouble() / 2, 0);
                            }
                            else
                            {
                                spspawn.colortarget = new Color((float)rand.NextDouble(), 0, (float)rand.NextDouble());
                            }

                            // The line width follows percent, so at percent 0 the line has no
                            // width.
                            spspawn.laserwidth *= percent * 3;
                            // Shots with typesb[9] but neither typesb[2] nor typesb[8] get no end
                            // particles. All other shots spawn two, one at each end of the line.
                            if (typesb[9] && !typesb[2] && !typesb[8])
                            {
                            }
                            else
                            {
                                for (int j2 = 0; j2 < 2; j2++)
                                {
                                    ParticleSp spspawn2 = new ParticleSp(spspawn.type);
                                    spspawn2.customlasercolor = spspawn.customlasercolor;
                                    spspawn2.deletetime = 1;
                                    spspawn2.deletespeed *= 4;
                                    spspawn2.laserwidth *= percent * 2;
                                    if (j2 == 0)
                                    {
                                        spspawn2.position = spspawn.position;
                                    }
                                    else
                                    {
                                        spspawn2.position = spspawn.position2;
                                    }
                                    spspawn2.position2 = spspawn2.position;
                                    // time2 is three times deletetime plus 1 / deletespeed. The
                                    // speeds carry each end particle's two points toward the main
                                    // line's two points over that time, so they travel roughly a
                                    // third of the way before the particle's lifespan is over.
                                    float time2 = spspawn2.deletetime + 1 / spspawn2.deletespeed;
                                    time2 *= 3;
                                    spspawn2.speed = (spspawn.position - spspawn2.position) / time2;
                                    spspawn2.speed2 = (spspawn.position2 - spspawn2.position) / time2;
                                    spspawn2.colortarget = spspawn.colortarget;

                                    AddParticle(spspawn2, 0.5f);
                                    // Effects are stronger on big shots: opacity 0.7 instead of
                                    // 0.2, and scaleextra is quartered when the shot is not big.
                                    float opac = .2f;

                                    if (big)
                                    {
                                        opac = .7f;
                                    }

                                    float scaleextra = 1;

                                    if (!big)
                                    {
                                        scaleextra /= 4;
                                    }

                                    // typesb[2] adds a fire explosion at a random point between
                                    // the line end and the shot centre, only for the first burst
                                    // entry. On small shots it has a one in four chance, and with
                                    // typesb[1] it appears only on even frames.
                                    if (typesb[2])
                                    {
                                        if (!typesb[1] || frame % 2 == 0)
                                        {
                                            if (!small || rand.Next(0, 4) == 0)
                                            {
                                                if (jk == 0)
                                                {
                                                    new ParticleFireExplosion(Vector2.Lerp(spspawn2.position, position, (float)rand.NextDouble()), Vector2.Zero, 30, (1 + (float)rand.NextDouble()) * scaleextra, (1 + (float)rand.NextDouble()) * scaleextra, new Color(1, 0, 0, opac), new Color(1, 1, 0, opac), new Color(1, 1, 1, opac), false);
                                                }
                                            }
                                        }
                                    }
                                    if (big)
                                    {
                                        // The colour is picked by the first flag set, in the order
                                        // 4, 8, 2, 0 or 5, 9, 3, 1. If none is set it stays random
                                        // red and blue with full green.
                                        Color pcol = new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble());
                                        if (typesb[4])
                                        {
                                            pcol = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), 1);
                                        }
                                        else if (typesb[8])
                                        {
                                            pcol = new Color((float)rand.NextDouble(), (float)rand.NextDouble() * .5f + .5f, 1);
                                        }
                                        else if (typesb[2])
                                        {
                                            pcol = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
                                        }
                                        else if (typesb[0] || typesb[5])
                                        {
                                            pcol = new Color(1, 1, (float)rand.NextDouble());
                                        }
                                        else if (typesb[9])
                                        {
                                            pcol = HSV(frame / 30.0f, .5f, 1, 1);
                                        }
                                        else if (typesb[3])
                                        {
                                            pcol = new Color(1, (float)rand.NextDouble(), 1);
                                        }
                                        else if (typesb[1])
                                        {
                                            pcol = Color.White;
                                        }
                                        // typesb[1] shots always get this effect, because this
                                        // block already runs only for big shots. Other shots get
                                        // it only when they are not small.
                                        if (typesb[1])
                                        {
                                            if (big)
                                            {
                                                new ParticleTornado(spspawn2.position, ang, 30, 1, pcol);
                                            }
                                        }
                                        else
                                        {
                                            if (!small)
                                            {
                                                new ParticleTornado(spspawn2.position, ang, big ? 30 : 10, 1, pcol);
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }

                }

                // Shots that are not big draw a thin white streak over this frame's movement,
                // stretched 5 pixels past each end along the direction of travel.
                if (!big)
                {
                    ParticleSp spspawn = new ParticleSp(ParticleSpType.Wind);
                    spspawn.position = lastpos;
                    spspawn.position2 = position;
                    spspawn.laserwidth *= .5f;
                    spspawn.deletetime = 5;
                    spspawn.deletespeed = 0.1f;
                    spspawn.colortarget = Color.White;

                    Vector2 diff = AngleToVector(AngleTo(lastpos, position));
                    spspawn.position -= diff * 5;
                    spspawn.position2 += diff * 5;
                }

                wasbig = big;
            }
            /// <summary>
            /// Shots with typesb[9] count as big from the start. Other shots become big once
            /// percent passes 0.4, which for a non-small shot happens after frame 18 (2 * 18 / 90 =
            /// 0.4).
            /// </summary>
            bool IsBig()
            {
                if (typesb[9])
                {
                    return true;
                }
                return percent > 0.4f;
            }

            /// <summary>
            /// Ignored while quickdelay is positive. Only enemy contact has an effect, and in every
            /// branch only for big shots.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (quickdelay > 0)
                {
                    return;
                }

                if (isenemy)
                { //to slow down enemybullets
                    // Setting slowdownpercent to 1 stops forward motion entirely, because movement
                    // is scaled by 1 - slowdownpercent.
                    if (typesb[1] && IsBig())
                    {
                        slowdownpercent = 1;
                    }
                    if (typesb != null && typesb[2] && IsBig())
                    {
                        // Turns the contact into an explosion shot at the current spot. It heads
                        // along speed at magnitude 5, carries this shot's damage and runs its own
                        // Collision at once. The player's shot delay is read before and reapplied
                        // after.
                        int storedelay = player.shotdelay;
                        ExplodeS newst = new ExplodeS();
                        newst.size = 1;
                        newst.nosplit = true;
                        newst.createWindow = false;
                        newst.position = position;
                        newst.Init();
                        newst.shotid = shotid;
                        newst.originalshottypes = originalshottypes;
                        newst.angle = AngleTo(Vector2.Zero, speed);
                        newst.speed = AngleToVector(newst.angle) * 5;
                        newst.damage = damage;
                        newst.noflash = true;
                        newst.Collision(isenemy);
                        SetCooldown(storedelay);
                    }
                    else if (IsBig())
                    {
                        // Otherwise a big shot calls FreezeForFrames(1), plays the sound twice
                        // with the second value at 0.5 and then 0.2, and draws three thin white
                        // streaks at random angles with staggered lifetimes of 10, 15 and 20.
                        FreezeForFrames(1);
                        Sound.Play("shing", percent, 0.5f);
                        Sound.Play("shing", percent, 0.2f);

                        for (int i = 0; i < 3; i++)
                        {
                            float ang = (float)RandUnit();
                            Particle p = new Particle(position, Vector2.Zero, 4, 10, 10, Color.White, Color.White, 0, 10 + i * 5, new Vector2(1, .03f), new Vector2(1, 0), ang);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A launcher that never moves: Init spawns two children and marks itself deleted in the
        /// same call.
        /// </summary>
        public class RemoteS : Main.PlayerShot
        {
            public override void SetShotDelay()
            {
                SetCooldown(30);
            }
            public override void Init()
            {
                int[] fulltype = new int[] { 7 };
                originalshottypes = fulltype;

                base.Init();

                // Unit vector along angle. AimRemoteAtEnemy receives this and its opposite and
                // returns an aim vector for each, and the code reads the first two entries.
                speed = AngleToVector(angle);
                
                Vector2[] speeds = AimRemoteAtEnemy(position, new Vector2[]{ speed, -speed }, 500, 2, true);

                for (int i = 0; i < 2; i++)
                {
                    RemoteS2 b = new RemoteS2();
                    b.Init();
                    // Each child moves at 8 times its returned vector and shares the launcher's
                    // shotid.
                    b.speed = speeds[i] * 8;
                    b.shotid = shotid;
                }
                piercebarriers = true;

                delete = true;
            }
        }
        public class RemoteS2 : Main.PlayerShot
        {

            /// <summary>
            /// trail is declared here but nothing in this class reads or assigns it.
            /// </summary>
            ParticleSp trail;
            int frame;
            /// <summary>
            /// Empty, so spawning these children sets no cooldown of their own.
            /// </summary>
            public override void SetShotDelay()
            {
            }
            public override void Init()
            {
                int[] fulltype = new int[] { 7 };
                originalshottypes = fulltype;

                base.Init();

                // These values are set after base.Init, so they replace whatever Init assigned.
                damage = 9;
                knockback = 1;
                radius = 15;

                graphic = new Rectangle(160, 64, 32, 32);
                graphic2 = new Rectangle(160, 64, 32, 32);

                scale *= 1.5f;
                scale2 *= 1.5f;
                bluractive = true;
                piercebarriers = true;
            }
            public override void Update()
            {
                base.Update();
                // Spins 0.1 radians per frame. Every fourth timer tick it adds sparkles using a
                // flag array where only index 7 is set, the same number as in originalshottypes.
                angle += .1f;
                if (timer % 4 == 0)
                {
                    bool[] typesb = new bool[] { false, false, false, false, false, false, false, true, false, false };

                    AddSparklesSavant(position, new int[] { 7 }, 1, timer, 1, typesb, new Color(255, 128, 0));
                }
                frame++;
            }

            public override void Collision(bool isenemy)
            {
                // Enemy contact ends the child at once. Terrain contact ends it only after its own
                // frame count passes 5, so it can get clear of its spawn point even if it starts
                // inside terrain. It then spawns five sparks whose speed grows with the loop
                // index, and deletes itself.
                if (isenemy || frame > 5)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * i * .5f, 5, .7f, 0, Color.White, new Color(1, .7f, .2f, 1), 3, rand.Next(10, 20), 0);
                    }
                    delete = true;
                }
            }
            /// <summary>
            /// Empty override, so deleting this shot runs no extra cleanup here.
            /// </summary>
            public override void Delete()
            {
            }
        }

        public class BounceS : Main.PlayerShot
        {
            public override void SetShotDelay()
            {
                SetCooldown(15);
            }
            /// <summary>
            /// Random start from 0 to 4, so sparkles from different shots are out of step.
            /// </summary>
            int sparkletimer = rand.Next(0, 5);
            public override void Init()
            {
                int[] fulltype = new int[] { 8 };
                originalshottypes = fulltype;

                base.Init();

                damage = 14;
                graphic = new Rectangle(352, 0, 32, 32);
                graphic2 = new Rectangle(352, 0, 32, 32);
                float shotspeed = 8;
                radius = 15;
                speed = new Vector2((float)(Math.Cos(angle) * shotspeed), (float)(Math.Sin(angle) * shotspeed));
                BounceShotEffect();

                bluractive = true;

                // Cuts the lifetime to a third of what base.Init set.
                timer /= 3;
            }
            public override void Update()
            {
                float animampscale = 1;
                // Near the end of its life the shot shrinks and slows: once timer drops below
                // brickheight, the factor becomes timer / 60. Example: timer 30 gives 0.5.
                if (timer < brickheight)
                {
                    animampscale = timer / 60.0f;
                }
                // Two half-steps per frame, each checked for enemy and terrain, so a shot at speed
                // 8 is tested every 4 pixels.
                for (int i = 0; i < 2; i++)
                {
                    position += animampscale * speed / 2;
                    if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection) != 0)
                    {
                        CollisionEnemy();
                    }
                    else if (TerrainCheckCamera(position))
                    {

                        // Terrain contact goes through Collision(false), which bounces the shot.
                        Collision(false);
                    }
                }
                scale = Vector2.One * 1.2f * animampscale;
                scale2 = scale * .5f;

                position = Loop(position);
                angle -= .4f;

                if (sparkletimer % 3 == 0)
                {
                    // Sparkle size swings between 0.1 and 0.5 as sparkletimer advances.
                    float size = .3f + (float)Math.Sin(sparkletimer / 4.0f) * .2f;
                    Particle p1 = new Particle(position + AngleToVector(RandAngle()) * 6 * animampscale, Vector2.Zero, 5, size, size, Color.White, Color.Aqua, 0, 30, new Vector2(1, .5f), new Vector2(1, 0), AngleTo(Vector2.Zero, speed));
                }

                UnderwaterCheck(true);

                sparkletimer++;

                timer--;
                if (timer < 0)
                {
                    delete = true;
                }
            }
            /// <summary>
            /// Enemy contact is ignored here; only terrain contact bounces.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (!isenemy)
                {
                    Bounce(1, true);
                }
            }
        }

        public class PlasmaS : Main.PlayerShot
        {
            public ParticleSp trail;
            public override void SetShotDelay()
            {
                SetCooldown(5);
            }
            /// <summary>
            /// The whole flight runs inside Init: Update and HandleBarriers are looped until delete
            /// is set. The shot therefore reaches its end on the frame it is fired, and the trail
            /// spans from start to finish.
            /// </summary>
            public override void Init()
            {
                int[] fulltype = new int[] { 9 };
                originalshottypes = fulltype;

                base.Init();

                damage = 4;
                knockback = 0;
                // A zero-sized rectangle, so no sprite is drawn and the trail is the only visual.
                graphic = new Rectangle(0, 0, 0, 0);
                

                float magnitude = 5;
                speed = AngleToVector(angle) * magnitude;
                
                plasmabased = true;
                piercedefense = true;

                trail = new ParticleSp(ParticleSpType.Laser);
                trail.position = position;
                trail.particlepercent *= 0;
                trail.laserwidth *= 3;

                PlasmaShotEffect();

                while (!delete)
                {
                    Update();
                    HandleBarriers();
                }
            }
            public override void Update()
            {
                position += speed;

                if (!OnScreen(position))
                {
                    delete = true;
                }

                if (!delete)
                {
                    // Enemies are tested every sixth timer tick, which at speed 5 is once per 30
                    // pixels of travel.
                    if (timer % 6 == 0)
                    {
                        collisioninfo.Add("plasma:1");
                        if (CollisionRadiusEnemy(position, 10, damage, shotid, originalshottypes, piercedefense, knockback, speed) != 0)
                        {
                            CollisionEnemy();
                        }
                    }

                    // Reads the terrain byte at the position minus the camera offset; values from
                    // 1 to 31 count as a hit.
                    byte crash = TerrainCheckSpecific(position - new Vector2(camera, 0));
                    if (crash > 0 && crash < 32)
                    {
                        Collision(false);
                    }
                }

                trail.position2 = position;

                timer--;
                if (timer <= 0)
                {
                    delete = true;
                }

                if (delete)
                {
                    Vector2 d1 = AngleToVector(AngleTo(trail.position, trail.position2) + (float)Math.PI / 2);
                    // The loop runs once for each whole number below length / 130. Example: a
                    // 300-pixel trail gives 2.31 and three particles. Each is placed at a random
                    // point along the trail and shifted sideways by up to 30.
                    float den = Distance(trail.position, trail.position2) / 130;

                    for (int i = 0; i < den; i++)
                    {
                        Particle p = new Particle(Vector2.Lerp(trail.position, trail.position2, (float)rand.NextDouble()) + d1 * RandUnit() * 30, speed, 5, .5f, .5f, Color.White, trail.color, 0, 13, new Vector2(0, 1), new Vector2(1, 0), AngleTo(trail.position, trail.position2));
                    }
                }
            }
            /// <summary>
            /// Enemy contact does nothing, so the shot keeps going through enemies; terrain contact
            /// goes to the base handler.
            /// </summary>
            public override void Collision(bool isenemy)
            {
                if (isenemy)
                {
                }
                else
                {
                    base.Collision(false);
                }
            }
            public override void Delete()
            {
                // Sets the trail to fade instead of removing it at once.
                if (trail != null)
                {
                    trail.fade = true;
                }
            }
        }

        public partial class RockChunkP : Main.PlayerShot
        {
            /// <summary>
            /// Added to speed every frame after base.Update, so the chunk arcs under this pull.
            /// </summary>
            Vector2 acceleration;
            float size;
            float rotation;
            int graphicindex;
            float colorindex;
            bool exploding;
            float explodepercent;
            bool flaming;
            public override void SetShotDelay()
            {
            }
            /// <summary>
            /// Fields that must be in place before Init are set first. damage, radius and the
            /// motion values are set after Init, so they replace Init's values. radius truncates
            /// Size, so 7.9 becomes 7.
            /// </summary>
            public RockChunkP(Vector2 Position, Vector2 Speed, Vector2 Accel, float Size, int[] fulltype, bool Flaming)
            {
                framesuntilshot = -1;
                originalshottypes = fulltype;
                deletewhenoffscreen = false;
                Init();

                damage = 7;
                radius = (int)Size;
                piercebarriers = true;

                position = Position;
                speed = Speed;
                size = Size;
                acceleration = Accel;

                angle = RandAngle();
                // Spin rate; angle turns by rotation / 10 each frame.
                rotation = RandUnit();
                graphicindex = rand.Next(0, 2);
                colorindex = (float)rand.NextDouble();
                flaming = Flaming;
            }
            public override void Init()
            {
                base.Init();
            }
            /// <summary>
            /// -1 disables the countdown. A positive value counts down each frame and starts the
            /// explosion when it reaches 0.
            /// </summary>
            public int timeremaining = -1;
            public override void Update()
            {
                // The explosion phase lasts about 20 frames at 0.05 per frame. It returns early,
                // so the chunk neither moves nor spawns flames while exploding.
                if (exploding)
                {
                    explodepercent += .05f;
                    if (explodepercent > 1)
                    {
                        delete = true;
                    }
                    return;
                }
                if (timeremaining > 0)
                {
                    timeremaining--;
                    if (timeremaining == 0)
                    {
                        exploding = true;
                    }
                }

                // Every third timer tick a flaming chunk emits a fire particle on its rim,
                // drifting backward. Its scale shrinks linearly to zero over its 20 to 29 frame
                // lifetime.
                if (timer % 3 == 0 && flaming)
                {
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position + AngleToVector(RandAngle()) * radius;
                    p.angle = AngleTo(Vector2.Zero, speed);
                    p.speed = speed * (float)rand.NextDouble() * -.3f;
                    p.scale = Vector2.One * .8f;
                    p.deletetime = rand.Next(20, 30);
                    p.scaleadd = -p.scale / p.deletetime;
                    p.layer = 0;

                }
                // The rock tag is added before base.Update.
                collisioninfo.Add("rock:1");
                base.Update();
                position = Loop(position);
                {
                    // The explosion starts when timer reaches 1, or when the chunk falls 64 pixels
                    // below the play area, or below the bottom of the camera view when looping
                    // vertically. timer is then reset to 300.
                    if (timer == 1 || (!loopvertically && position.Y > playheight + 64) || (loopvertically && position.Y > cameray + screenheight + 64))
                    {
                        exploding = true;
                        timer = 60 * 5;
                    }
                }
                speed += acceleration;
                angle += (float)rotation / 10;
            }

        }
    }
}
