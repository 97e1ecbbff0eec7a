/*
 * Runs one Gomotra enemy each frame: it orbits, charges at the nearest player in a wind-up and
 * then a dash, dodges nearby shots, fires shot rings, phases while overlapping terrain and trails
 * lightning sparks, with enemytype, version and Randomized choosing the variant. chargetimer is
 * the central state: above 0.5 is wind-up, 0.5 to 0 is the dash, and below zero it keeps falling
 * so orbit speed ramps back up. Fields such as angle, shottimer and dodgetimer are shared between
 * these behaviours, and the charge zeroes shottimer and dodgetimer on every charging frame to hold
 * the other behaviours off. DrawSpecial chooses a shader and calls DrawGomotra, which picks
 * sprite-sheet cells from graphicangle and, while phased, splits the sprite using slice values
 * that Update refreshes every other frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Gomotra : Enemy
        {
            /// <summary>
            /// Six degrees (360/60), shared by all instances; the draw code turns the fraction of
            /// graphicangle into a small wobble of up to ±3 degrees, e.g. graphicangle 5.25 gives
            /// 0.25*6° - 3° = -1.5°.
            /// </summary>
            static float partialrot = MathHelper.ToRadians(360f / 60);
            public override void Update()
            {
                base.Update();

                // A steady turn whose sign comes from rotationdir; in normal movement this angle
                // sets the orbit velocity.
                movementangle += 0.04f * rotationdir;
                // Falls 0.1 per frame with no lower bound; values in (0,1] blend dodgespeed into
                // speed, and the dodge check below reopens once it reaches -2.5.
                dodgetimer -= 0.1f;

                chargedelay--;
                // Version 3 widens the trigger range the longer the charge is overdue, e.g.
                // chargedelay -20 gives 190 + 20*3 = 250.
                int cd = 190;//charge distance
                if (version == 3 && chargedelay < 0)
                {
                    cd += Math.Abs(chargedelay) * 3;
                }
                // A charge starts either when the cooldown has run out and the nearest player is
                // in range, or as a queued follow-up. The charge block writes chargedelay = 240 on
                // every charging frame, so the follow-up clause fires about five frames after a
                // charge ends (240 counted down to 235), with no range or phase check.
                if (((!phased || version == 3) && chargedelay <= 0 && DistanceSq(GetNearestPlayer(position), position) < cd * cd && player.alive && !HixantExists()) || (chargedelay <= 235 && consecutiveattacks > 0))
                {
                    for (int i = 0; i < 15; i++)
                    {
                        new Particle(position, Vector2.Zero, 2, rand.Next(20, brickheight) / 10f, 0, Color.TransparentWhite, RandomColorHSV(0.5f,0.6f, 1, 1, 1, 1, 1), rand.Next(0, 7), rand.Next(brickheight, 120));
                    }
                    // Clearing both flags lets the new charge lock its aim once and play its
                    // strike effects once.
                    setbuzzangle = false;
                    attacksounded = false;
                    // By operator precedence this reads as underwater, or rain, or (enemytype 1
                    // and version 2), or version 3.
                    if (underwater || IsWeather(WeatherEffect.Rain) || (enemytype == 1 && version == 2 || version == 3))
                    {
                        underwatercharge = true;
                    }
                    Sound.Play("charge", 1f, 0.8f, true, position);
                    // The first charge of a qualifying variant queues one follow-up and gets the
                    // full wind-up from 1. The follow-up starts at 0.5, so it skips the wind-up
                    // and goes straight into the dash.
                    if (consecutiveattacks == 0 && ((enemytype == 1 && version >= 1) || (enemytype == 0 && version == 3)))
                    {
                        consecutiveattacks = 1;
                        chargetimer = 1;
                    }
                    else if (consecutiveattacks > 0)
                    {
                        consecutiveattacks--;
                        chargetimer = 0.5f;
                    }
                    else
                    {
                        chargetimer = 1;
                    }
                }
                if (chargetimer <= 0)//normal movement
                {
                    if (enemytype == 0)
                    {
                        // Orbit speed scales with how far chargetimer has fallen below zero, and
                        // the dodge blend crossfades toward dodgespeed. For example, chargetimer
                        // -0.5 with dodgetimer 0 gives half orbit speed; dodgetimer 1 gives pure
                        // dodgespeed.
                        this.speed = new Vector2((float)Math.Cos(movementangle), (float)Math.Sin(movementangle)) * MathHelper.Clamp(1 - dodgetimer, 0, 1) * -MathHelper.Clamp(chargetimer, -1, 0) + dodgespeed * MathHelper.Clamp(dodgetimer, 0, 1);
                    }
                    else
                    {
                        float spspeed = 1;
                        if (underwatercharge)
                        {
                            spspeed = 1.5f;
                        }
                        // Same blend as the enemytype 0 case, but the orbit part is 1.5 times
                        // faster once underwatercharge has been set.
                        this.speed = new Vector2((float)Math.Cos(movementangle), (float)Math.Sin(movementangle)) * MathHelper.Clamp(1 - dodgetimer, 0, 1) * -MathHelper.Clamp(chargetimer, -1, 0) * spspeed + dodgespeed * MathHelper.Clamp(dodgetimer, 0, 1);
                    }
                    if (player.alive)
                    {
                        // angle is shared scratch: the dodge and the ring-shot loop overwrite it
                        // too, and the charge relocks it before dashing.
                        angle = AngleTo(GetNearestPlayer(position), position);
                        if (enemytype == 0)
                        {
                            // The per-frame nudge along the angle to the nearest player is 0.6
                            // here and 1.0 for the other type.
                            position -= new Vector2((float)Math.Cos(angle) * 0.6f, (float)Math.Sin(angle) * 0.6f);
                        }
                        else
                        {
                            position -= new Vector2((float)Math.Cos(angle) * 1.0f, (float)Math.Sin(angle) * 1.0f);
                        }
                    }
                    // Contact check outside a charge uses the fixed 15 in the slot where the
                    // ordinary charge passes damage.
                    CollisionRadiusPlayer(position, (int)(40 / sizedivide), 15, this);
                }
                if (chargetimer > 0)
                {
                    // Everything in this block is charge behaviour; chargetimer starts at 1 (or
                    // 0.5) and is counted down at the end of Update.
                    DestroyPlatforms(collisionradius[0], position, 1, true);
                    // Mirrors the conditions that set the flag, so electric mode drops if the
                    // enemy leaves water or rain mid-charge, while enemytype 1 version 2 and all
                    // version 3 keep it.
                    if (!underwater && !IsWeather(WeatherEffect.Rain) && !(enemytype == 1 && version == 2) && version < 3)
                    {
                        underwatercharge = false;
                    }
                    if (enemytype == 1 || version == 3)
                    {
                        collisioninfo.Add("electric:1");
                    }
                    if (enemytype == 0 || version == 3)
                    {
                        collisioninfo.Add("slice:1");
                    }
                    // The electric charge uses a fixed radius of 25 and value of 30 instead of the
                    // size-scaled radius and damage.
                    if ((enemytype == 1 && underwatercharge) || version == 3)
                    {
                        CollisionRadiusPlayer(position, (int)(25), 30f, this);
                        int unitieslmao = 1;
                        // One spark per frame during the wind-up, three during the dash.
                        if (chargetimer < 0.5f)
                        {
                            unitieslmao = 3;
                        }
                        for (int i = 0; i < unitieslmao; i++)
                        {
                            ParticleSp electric = new kitty.Main.ParticleSp(kitty.Main.ParticleSpType.Lightning);
                            electric.position = position;
                            if (version == 0)
                                electric.colortarget = new Color(0, 0, 255);
                            else if (version == 1)
                                electric.colortarget = new Color(0, 255, 0);
                            else
                                electric.colortarget = new Color(0, 0, 0);
                            float ang = RandAngle();
                            if (chargetimer > 0.5f)
                            {
                                electric.deletetime = 40;
                                electric.speed = AngleToVector(ang) * RandUnit() * 3;
                            }
                            else
                            {
                                electric.deletetime = 10;
                                electric.speed = AngleToVector(ang) * RandUnit() * 3;
                            }
                            electric.position2 = position;
                        }
                        new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 10, 2, 1, 0, Color.Black, Color.Yellow, rand.Next(-10, +11), rand.Next(10, 40));
                        if (chargetimer < 0.5f)
                        {
                            new Particle(position, AngleToVector(RandAngle()) * RandUnit(), 2, 4, 0, new Color((byte)rand.Next(100, 255), (byte)rand.Next(100, 255), 100), Color.Black, rand.Next(-10, 11), rand.Next(10, 40));
                        }
                    }
                    else
                    {
                        CollisionRadiusPlayer(position, (int)(30 / sizedivide), damage, this);
                    }
                    // The aim locks once per charge, when chargetimer first drops below 0.8. A
                    // charge started at 1 locks 0.2 into the wind-up (48 frames for enemytype 0 at
                    // 1/240 per frame, 40 for enemytype 1). A follow-up started at 0.5 locks on
                    // its first frame.
                    if (chargetimer < 0.8f && !setbuzzangle)
                    {
                        angle = AngleTo(GetNearestPlayer(position), position);
                        setbuzzangle = true;
                    }
                    // Wind-up: the enemy is held in place while the laser sound climbs.
                    if (chargetimer > 0.5f)
                    {
                        speed = Vector2.Zero;
                        if (frame % 3 == 0)
                        {
                            // ss grows from 0 to 0.5 over the wind-up, and the third argument
                            // rises with it. For enemytype 0 that argument is -1 at chargetimer 1
                            // and 0.5 at chargetimer 0.5.
                            float ss = 1 - chargetimer;
                            Sound.Play("laser1", ss, 0.5f + enemytype * 0.5f - (chargetimer - 0.5f) * 3, true, position);
                            if ((enemytype == 1 && underwatercharge) || version == 3)
                            {
                                Sound.Play("laser1", ss, 0.5f - (chargetimer - 0.5f) * 3, true, position);
                            }
                        }
                    }
                    else
                    {
                        // attacksounded makes the strike sound, the optional PandemoniumShot and
                        // the version 3 freeze, invert and shake happen once per dash.
                        if (!attacksounded)
                        {
                            if ((underwatercharge && enemytype == 1) || version == 3)
                            {
                                Sound.Play("lightning", 1f, 1);
                            }
                            if (version >= 2 || enemytype == 1)
                            {
                                if (Randomized)
                                    PandemoniumShot(1, version + 2, position, angle + (float)Math.PI, true);
                            }
                            if (version == 3)
                            {
                                FreezeForFrames(7);
                                InvertExplosion(0.5f);
                                ShakeScreen(10, 5);
                                Sound.Play("konthetlaser", 1f, 0, true, position);
                            }
                            attacksounded = true;
                        }
                        if (frame % 3 == 0)
                        {
                            // Follows chargetimer so it fades from 0.5 to 0, but is held at 1
                            // while another follow-up is queued.
                            float ss = chargetimer;
                            if (consecutiveattacks > 0)
                                ss = 1;
                            Sound.Play("laser1", ss, 0.5f + enemytype * 0.5f, true, position);
                            if (enemytype == 1 && underwatercharge)
                            {
                                Sound.Play("laser1", ss, 0.5f, true, position);
                            }
                            if (version >= 2 && enemytype == 0 && !Randomized)
                            {
                                // A pair of shots flies out perpendicular to the charge angle in
                                // both directions at speed 2, every third dash frame; version 3
                                // adds a random jitter of up to 1/3.
                                Vector2 gshotvel = AngleToVector(angle + MathHelper.ToRadians(90)) * 2;
                                if (version == 3)
                                {
                                    gshotvel += AngleToVector(RandAngle()) * RandUnit() / 3;
                                }
                                new GomotraShot(1, position, gshotvel, this);
                                new GomotraShot(1, position, -gshotvel, this);
                            }
                        }
                        // chargespeed = (cos(chargetimer*360°) - 1)/2 is negative: -1 at 0.5, -0.5
                        // at 0.25, 0 at 0. The dash starts at full speed and eases to a stop. The
                        // negative sign moves the enemy against the angle vector, matching the
                        // position -= convention above.
                        float chargespeed = (float)(Math.Cos(MathHelper.ToRadians(chargetimer * 360)) - 1) / 2;
                        float dis2 = MathHelper.ToRadians(rand.Next(0, 360));
                        if ((enemytype == 1 && underwatercharge) || version == 3)
                        {
                            if (TerrainCheckCamera(position))
                            {
                                // Three jagged cracks are carved in 5x5 boxes along random paths
                                // of 10 to 139 pixels, in 5-pixel steps.
                                for (int ech = 0; ech < 3; ech++)
                                {
                                    int length = rand.Next(10, 140);
                                    float direction = RandAngle();
                                    // Despite the names, sinz holds the x component (cosine) and
                                    // cosz the y component (sine).
                                    float sinz = (float)Math.Cos(direction);
                                    float cosz = (float)Math.Sin(direction);
                                    for (int i = 0; i < length; i += 5)
                                    {
                                        // There is a 1-in-7 chance per step to bend the crack by
                                        // up to ±0.5 radians.
                                        if (rand.Next(0, 7) == 0)
                                        {
                                            direction += RandUnit() * 0.5f;
                                            sinz = (float)Math.Cos(direction);
                                            cosz = (float)Math.Sin(direction);
                                        }
                                        DestroyTerrainBox(position + new Vector2(sinz * i, cosz * i), -1, -1, 5, 5);
                                    }
                                }
                            }
                        }
                        else//random destroy terrain
                        {
                            // A circle is carved every third frame; the debris particle and sound
                            // play only when the call reports something removed.
                            if (frame % 3 == 0 && DestroyTerrainCircle(position, (int)(rand.Next(40, 80) / sizedivide), 5f) > 0)
                            {
                                new Particle(position + AngleToVector(dis2 + MathHelper.ToRadians(90)) * rand.Next(20, 30), AngleToVector(dis2) * (float)(rand.NextDouble() + 1) * 3, 0, 0.7f, 0, bg.circuitcolor, Color.White, 0, rand.Next(20, brickheight), new Vector2(1, 0.15f), new Vector2(1, 0.15f), dis2);
                                Sound.Play("shot2", 0.4f, 1, true, position);
                            }
                        }
                        // Peak dash speed is 12 for enemytype 0 below version 3 and 16 otherwise.
                        if (enemytype == 0 && version < 3)
                        {
                            this.speed = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * chargespeed * 12;
                            new Particle(position + AngleToVector(dis2) * (float)rand.Next(20, 30), AngleToVector(dis2 - 90) * (float)(rand.NextDouble() + 1), 2, 0.5f * chargespeed, 0, Color.White, Color.White, rand.Next(0, 5), rand.Next(20, brickheight));//particle
                        }else
                        {

                            this.speed = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * chargespeed * 16;
                            new Particle(position + AngleToVector(dis2) * (float)rand.Next(20, 30), AngleToVector(dis2 - 90) * (float)(rand.NextDouble() + 1), 2, 0.5f * chargespeed, 0, Color.White, Color.White, rand.Next(0, 5), rand.Next(20, brickheight));//particle
                        }
                    }//else
                    // Written on every charging frame, so the 240-frame cooldown counts from the
                    // end of the charge.
                    chargedelay = 240;
                    // Spin boost ramps with charge progress: chargetimer 1 gives 0, 0.75 gives 4,
                    // and 0.5 or below gives the full 8.
                    spinspeedadd = MathHelper.Clamp((1 - chargetimer) * 2, 0, 1) * 8;
                    // Zeroing these each charging frame keeps ring shots and dodges, which both
                    // overwrite angle, from firing mid-charge.
                    shottimer = 0;
                    dodgetimer = 0;
                }else if (dodgetimer <= -2.5f || dodgetimer > 0.8f)//dodge
                {
                    // Reached only when not charging. After a dodge sets dodgetimer to 1, one more
                    // frame (0.9) passes the test; then it closes until dodgetimer falls to -2.5,
                    // about 35 frames after the dodge.
                    shotpositions = DetectShotsCircle(position, 120);
                    if (shotpositions.Count > 0 && version > 0)
                    {
                        // framesuntildodge is reset to 5 whenever no shot is seen, or for version
                        // 0, and counts down on each frame with shots. The dodge fires on the
                        // sixth such frame, and again on any later open frame while the counter
                        // stays below zero.
                        if (framesuntildodge <= 0)
                        {
                            Vector2 closestShot = Vector2.Zero;
                            // Starts just beyond the 120 detection radius, so any detected shot
                            // can become the closest.
                            int cd2 = 14641;//121*121
                            foreach (Vector2 vec in shotpositions)
                            {
                                if (DistanceSq(position, vec) < cd2)
                                {
                                    cd2 = (int)DistanceSq(position, vec);
                                    closestShot = vec;
                                }
                            }
                            {
                                float ds = 4; //dodgespeed
                                if (enemytype == 1)
                                {
                                    ds = 5;
                                }
                                angle = AngleTo(closestShot, position);
                                // At full blend the dodge moves 4 per frame (5 for enemytype 1)
                                // along the angle between the closest shot and the enemy.
                                dodgespeed = new Vector2((float)Math.Cos(angle) * ds, (float)Math.Sin(angle) * ds);
                                dodgetimer = 1;
                                // Version 3 keeps its ring-shot timer running through a dodge; the
                                // others restart it.
                                if (version < 3)
                                    shottimer = 0;
                                spinspeedadd = 4;
                            }
                        }
                        framesuntildodge--;
                    }
                    else
                    {
                        framesuntildodge = 5;
                    }
                }
                if (dodgetimer > 0 && !phased)
                {
                    // While the dodge blend is active and the enemy is not phased, terrain is
                    // carved every frame rather than every third.
                    if (DestroyTerrainCircle(position, (int)(rand.Next(40, 80) / sizedivide), 5f) > 0)//random terrain destroying
                    {
                        Sound.Play("shot2", 0.4f, 1, true, position);
                        float dis2 = MathHelper.ToRadians(rand.Next(0, 360));
                        new Particle(position + AngleToVector(dis2 + MathHelper.ToRadians(90)) * rand.Next(20, 30), AngleToVector(dis2) * (float)(rand.NextDouble() + 1) * 3, 0, 0.7f, 0, bg.circuitcolor, Color.White, 0, rand.Next(20, brickheight), new Vector2(1, 0.15f), new Vector2(1, 0.15f), dis2);
                    }
                }
                // This extra decrement doubles the rate at 0.5 and below. Enemytype 0: wind-up
                // 1→0.5 takes 120 frames, the dash 60, and recovery to -1 another 120. Enemytype
                // 1: 100-frame wind-up and 50-frame dash, or a 60-frame dash in water or rain.
                if (chargetimer <= 0.5f)
                {
                    if (enemytype == 0)
                    {
                        chargetimer -= 0.004166667f;
                    }
                    else
                    {
                        if (underwater || IsWeather(WeatherEffect.Rain))
                        {
                            chargetimer -= 0.0033333334f;
                        }
                        else
                        {
                            chargetimer -= 0.005f;
                        }
                    }
                }
                if (enemytype == 0)
                {
                    chargetimer -= 0.004166667f;
                }
                else
                {
                    chargetimer -= 0.005f;
                }
                // Sprite spin is 0.5 per frame at rest and 4.5 with the full spin boost of 8; the
                // boost decays 0.2 per frame.
                graphicangle += 0.5f * (spinspeedadd + 1);
                // Wrapping keeps the value in [0, 28), so the %14 column index cycles through the
                // 14 sheet columns.
                if (graphicangle >= 14 * 2)
                {
                    graphicangle -= 14 * 2;
                }
                spinspeedadd -= 0.2f;
                if (spinspeedadd < 0)
                {
                    spinspeedadd = 0;
                }
                shottimer++;
                // Only enemytype 0 fires rings, after 180 frames without a charge (which zeroes
                // the timer) and while no Hixant exists.
                if (shottimer >= 180 && enemytype == 0 && !HixantExists())
                {
                    if (Randomized)
                    {
                        // Four shots go out at 45°, 135°, 225° and 315°; only the first passes
                        // true.
                        int count = 4;
                        for (int f = 0; f < count; f++)
                        {
                            angle = MathHelper.ToRadians(45 + f * 360f / count);
                            PandemoniumShot(0, version - 1.5f, position, angle, f == 0);
                        }
                        shottimer = 0;
                    }
                    else if(version == 3)
                    {
                        // Version 3 fires a burst instead of a ring: shots at timer values 180,
                        // 183, …, 210 make 11 exploding shots, and the timer resets at 211.
                        if (shottimer % 3 == 0)
                        {
                            new KumaloExplodingShot(position, AngleToVector(RandAngle()) * ((float)rand.NextDouble() + 1) * 3, this);
                        }
                        if(shottimer > 14*15)
                        {
                            shottimer = 0;
                        }
                    }
                    else
                    {
                        // The ring spacing is offset by 45°, e.g. shottype 1 gives 8 shots 45°
                        // apart at speed 4.
                        int total = 4 + shottype * 4;
                        for (int i = 0; i < total; i++)
                        {
                            angle = MathHelper.ToRadians(45 + i * 360f / total);
                            Vector2 shotvel = new Vector2((float)Math.Cos(angle) * 4, (float)Math.Sin(angle) * 4);
                            if (version != 2)
                            {
                                new GomotraShot(shottype, position, shotvel, this);
                            }
                            else
                            {
                                new GomotraShot(1, position, shotvel, this);//lightning cause no color change
                            }
                        }
                        Sound.Play("shot3", 0.7f, 0, true, position);
                        Sound.Play("shot3", 0.7f, 1, true, position);
                        shottimer = 0;
                    }
                }
                if (!loopvertically)
                {
                    // Without vertical looping the enemy stays within half the top and bottom
                    // thresholds of the play area.
                    position.Y = MathHelper.Clamp(position.Y, screentopthreshold / 2, playheight - screenbottomthreshold / 2);
                }
                if (splittimer % 2 == 0)
                {
                    // New slice parameters every other frame for the split sprite drawn while
                    // phased. The x offsets are -2..2, split1.Y is -2..0, and split2.Y, negated,
                    // is 0..2, so the halves jitter apart vertically.
                    splitheight = rand.Next(0, 128);
                    splitcolor = (float)rand.NextDouble() * 0.5f + 0.5f;
                    split1.X = rand.Next(-2, 3);
                    split2.X = rand.Next(-2, 3);
                    split1.Y = rand.Next(-2, 1);
                    split2.Y = rand.Next(-2, 1) * -1;
                }
                if (splittimer % 10 == 0)
                {
                    bool orgphased = phased;
                    phased = false;
                    // phased is recomputed every 10 frames. It becomes true if any probe point,
                    // scaled by 40/sizedivide and wrapped by Loop, hits terrain, unless a Hixant
                    // is sucking; the !phased test skips the rest once one point hits. Being
                    // phased blocks charging except for version 3, stops dodge carving and
                    // switches the draw to split slices.
                    for (int i = 0; i < positionchecks.Count(); i++)
                    {
                        Vector2 checkpos = position + positionchecks[i] * (40f / sizedivide);
                        checkpos = Loop(checkpos);
                        if (!phased && TerrainCheckCamera(checkpos) && !HixantSucking())
                        {
                            phased = true;
                        }
                    }
                    // An aqua burst marks each change in phase.
                    if (phased != orgphased)
                    {
                        new Particle(position, Vector2.Zero, 2, 7, 0, Color.TransparentWhite, Color.Aqua, 10, 10);
                        int angled = 0;
                        float len = 0;
                        for (int i = 0; i < 5; i++)
                        {
                            angled = rand.Next(0, 360);
                            len = rand.Next(0, 70) / 10f;
                            new Particle(position, AngleToVector(angled) * len, 2, 1, 0, Color.TransparentWhite, Color.Aqua, 10, 30);
                        }
                    }
                }
                splittimer++;
                if (enemytype == 1 || version == 3)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        // Two persistent sparks follow the enemy; each one is replaced when its
                        // timer runs out.
                        if (lightningtimer[j] <= 0)
                        {
                            // createdlightning keeps the fade from being applied before either
                            // slot has been filled once.
                            if (createdlightning)
                                lightningeffect[j].fade = true;
                            lightningeffect[j] = new Main.ParticleSp(Main.ParticleSpType.Lightning);
                            lightningeffect[j].position = position;
                            if(version == 3)
                            {
                                // Version 3 uses a random hue at triple width; the others tint
                                // spark 0 by version and keep spark 1 white.
                                lightningeffect[j].colortarget = Main.HSV((float)rand.NextDouble(), 1, 1);
                                lightningeffect[j].laserwidth *= 3;
                            }else if(j == 0)
                            {
                                if (version == 0)//opposite colors for parrows
                                    lightningeffect[j].colortarget = new Color(0, 0, 255);//blue
                                else if (version == 1)
                                    lightningeffect[j].colortarget = new Color(0, 255, 0);//green
                                else
                                    lightningeffect[j].colortarget = new Color(0, 0, 0);
                            }
                            else
                            {
                                lightningeffect[j].colortarget = new Color(255, 255, 255);
                            }
                            lightningeffect[j].deletetime = brickheight;
                            lightningtimer[j] = rand.Next(5, 20);//frames till new spark is created upon old one getting deleted
                            float ang = MathHelper.ToRadians(rand.Next(0, 360));//random angle 
                            lightningeffect[j].speed = AngleToVector(ang) * (float)rand.NextDouble();
                            // From version 2 up, sparks drift twice as fast and live twice as
                            // long.
                            if (version >= 2)
                            {
                                lightningeffect[j].speed *= 2;
                                lightningeffect[j].deletetime *= 2;
                            }
                        }
                        // Updated every frame so the spark's second end tracks the enemy.
                        lightningeffect[j].position2 = position;
                        lightningtimer[j]--;
                    }
                    createdlightning = true;
                }
            }
            /// <summary>
            /// This override draws nothing.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                
            }
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // The glow pass below uses enemyEffect because the version and flag choice is made
                // only after it.
                Effect effecttouse = enemyEffect;
                // Versions 1 and 2 get a tinted, slightly enlarged glow of the lower layer, drawn
                // behind the main pass with zero alpha under additive blending.
                if (version > 0 && version < 3)
                {
                    // The effect and its first pass begin inside the sprite batch and end in
                    // reverse order before spriteBatch.End.
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    effecttouse.Begin();
                    effecttouse.CurrentTechnique.Passes[0].Begin();
                    if (enemytype == 1)
                    {
                        DrawGomotra(spriteBatch, texture, new Color(0.8f, 0.2f, 1, 0), 1.15f, false);
                    }
                    else if (version == 1)
                    {
                        DrawGomotra(spriteBatch, texture, new Color(0, 0, 1, 0), 1.05f, false);
                    }
                    else
                    {
                        DrawGomotra(spriteBatch, texture, new Color(1, 0, 0, 0), 1.1f, false);
                    }
                    effecttouse.CurrentTechnique.Passes[0].End();
                    effecttouse.End();
                    spriteBatch.End();
                }
                // Shader precedence: version 3 first, then shadowmetal, then huechange, else the
                // default enemyEffect.
                if (version == 3)
                {
                    effecttouse = enemyEffectS;//"solid"
                }
                else if (shadowmetal)
                {
                    effecttouse = invincEffectEnemy;
                }else if (huechange)
                {
                    effecttouse = enemyEffectH;
                }
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                effecttouse.Begin();
                effecttouse.CurrentTechnique.Passes[0].Begin();
                // The main pass uses the defaults: scale 1 with the top layer on.
                DrawGomotra(spriteBatch, texture, GetColor());
                effecttouse.CurrentTechnique.Passes[0].End();
                effecttouse.End();
                spriteBatch.End();
            }
            public void DrawGomotra(SpriteBatch spriteBatch, Texture2D[] texture, Color color, float scale = 1f, bool toplayer = true)
            {
                // The glow pass (toplayer false) lags the spin by 0.9, almost one sheet column.
                float gangle = graphicangle;
                if (!toplayer)
                {
                    gangle -= 0.9f;
                }
                if (!phased)
                {
                    // Texture 2 is a sheet of 128-pixel cells: the column is the integer part of
                    // gangle%14, and this lower layer sits in the row at y 128. Scale gives a
                    // spawn-in stretch: spawnframe 0 gives (0, 8), and spawnframe 20 gives (1, 1),
                    // before sizedivide and scale.
                    DrawBasic(spriteBatch, texture[2], position, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), 128, 128, 128), gangle % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                    // For enemytype 1 version 0 the top layer uses the default colour instead of
                    // the passed one.
                    if (enemytype == 1 && version == 0)
                    {
                        if (toplayer)
                            color = GetDefaultColor();
                    }
                    if (toplayer)
                    {
                        // The top layer comes from row 0, and its wobble advances at half the rate
                        // of the lower layer's (gangle/2).
                        DrawBasic(spriteBatch, texture[2], position, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), 0, 128, 128), gangle / 2 % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                    }
                }
                else
                {
                    if (toplayer)
                    {
                        // Phased top-layer colour is 70% of the way to white.
                        color = Color.Lerp(color, Color.White, 0.7f);
                    }
                    // For example, splitheight 64 with sizedivide 1 gives offsety (64-128)/4 =
                    // -16, placing the slices at -48 and +16.
                    float offsety = ((splitheight - 128 / sizedivide) / 4);//how much the slices are from the center

                    // splittimer%6/3 is integer 0 for 0–2 and 1 for 3–5, so the source row
                    // alternates between y 128 and y 256 every three frames. This slice takes the
                    // upper splitheight pixels of that row.
                    DrawBasic(spriteBatch, texture[2], position + new Vector2(0, offsety - 32 / sizedivide) + split1, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), 128 + splittimer % 6 / 3 * 128, 128, splitheight), gangle % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                    // The lower slice takes the remaining 128 - splitheight pixels, starting
                    // splitheight pixels down in the same row.
                    DrawBasic(spriteBatch, texture[2], position + new Vector2(0, offsety + 32 / sizedivide) + split2, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), 128 + splittimer % 6 / 3 * 128 + splitheight, 128, 128 - splitheight), gangle % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                    if (toplayer)
                    {
                        // The top-layer halves are cut from row 0 at the same split line.
                        DrawBasic(spriteBatch, texture[2], position + new Vector2(0, offsety - 32 / sizedivide) + split1, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), 0, 128, splitheight), gangle % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                        DrawBasic(spriteBatch, texture[2], position + new Vector2(0, offsety + 32 / sizedivide) + split2, new Rectangle((int)(Math.Truncate(gangle % 14) * 128), splitheight, 128, 128 - splitheight), gangle % 1f * partialrot - partialrot / 2, new Vector2(spawnframe / 20f / sizedivide, (8 - spawnframe / 20f * 7) / sizedivide) * scale, color);
                    }
                }
            }
            /// <summary>
            /// The editor preview skips the spawn stretch, scales by size/sizedivide, and draws the
            /// top layer in white.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Microsoft.Xna.Framework.Graphics.Effect effect)
            {
                Color color = GetColor();

                DrawBasic(spriteBatch, texture[2], position, new Rectangle((int)(Math.Truncate(graphicangle % 14) * 128), 128, 128, 128), graphicangle % 1f * partialrot - partialrot / 2, Vector2.One / sizedivide * size, color);
                DrawBasic(spriteBatch, texture[2], position, new Rectangle((int)(Math.Truncate(graphicangle % 14) * 128), 0, 128, 128), graphicangle / 2 % 1f * partialrot - partialrot / 2, Vector2.One / sizedivide * size, Color.White);
            }
            /// <summary>
            /// Randomized variants use a random hue. Otherwise enemytype 0 is blue for version 2,
            /// magenta for version 1, else red, and the other type is white for versions 1 and 2,
            /// else green. Version 3 falls to red or green, and alpha comes from
            /// GetColorChangeAlpha.
            /// </summary>
            private Color GetColor()
            {
                Color color;
                if (Randomized)
                {
                    color = HSV(GetRandomHue(), 0.8f, 1f);
                }
                else if (enemytype == 0)
                {
                    if (version == 2)
                    {
                        color = new Color(0, 0, 1, GetColorChangeAlpha());
                    }
                    else if (version == 1)
                    {
                        color = new Color(1, 0, 1, GetColorChangeAlpha());
                    }
                    else
                    {
                        color = new Color(1, 0, 0, GetColorChangeAlpha());
                    }
                }
                else
                {
                    if (version == 2)
                    {
                        color = new Color(1, 1, 1, GetColorChangeAlpha());
                    }
                    else if (version == 1)
                    {
                        color = new Color(1, 1, 1, GetColorChangeAlpha());
                    }
                    else
                    {
                        color = new Color(0, 1, 0, GetColorChangeAlpha());
                    }
                }
                return color;
            }
            public override int[,] GetComponentTypes()
            {
                // [0,0] and [1,0] hold this enemy's type, [1,1] is 1, and [0,1] stays at the array
                // default 0.
                int[,] types = new int[2, 2];
                types[0, 0] = this.type;
                types[1, 0] = this.type;
                types[1, 1] = 1;
                return (types);
            }
            public override string GetName()
            {
                // Only version 3 overrides the base name, appending Font.Greek(3).
                if (version == 3)
                {
                    return "Gomotra " + Font.Greek(3);
                }
                return base.GetName();
            }
            public override string[] GetAttackNames()
            {
                // Each name starts with a digit before its text.
                return new string[] { "0Spark Storm", "1Sky Shredder" };
            }
        }
        public partial class GomotraShot : EnemyShot
        {
            int timer;
            int shottype;
            float angle;
        }
    }
}
