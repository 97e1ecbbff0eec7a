/*
 * Runs per-frame movement, shooting and drawing for a bouncing enemy with two kinds chosen by
 * enemytype and tiers chosen by version. Update runs the base update and advances the sprite
 * animation. It then moves the enemy in two substeps per frame, or seven while invisible; each
 * substep probes the terrain, bounces, applies gravity and counts down shot timers. bouncyframe
 * controls when probing resumes after a bounce. Members with isBunnyStack copy position, speed and
 * bouncyframe from the base of their stack and drop off when hit or when their support fails.
 * Swirly variants (enemytype 0, version above 0) are normally drawn by DrawSpecial with a fading
 * trail, the rest by Draw.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Waihnt : Enemy
        {
            public override void Update()
            {
                // Both flags are rebuilt every frame from the thresholds, so they follow any later
                // change to screentopthreshold or screenbottomthreshold.
                diesfromtop = screentopthreshold > 0;
                diesfrombottom = screenbottomthreshold < 0;
                // Type 0 at version 2 or higher gets no gravity in the substep loop, so this pull
                // is what brings it back down once it is more than 100 units above the top. It is
                // skipped when the level loops vertically.
                if (enemytype == 0 && version >= 2 && position.Y < -100 && !loopvertically)
                {
                    speed.Y += 0.1f;
                }

                // Horizontal speed is cleared here, and for stacked members that are not the base,
                // speed is later replaced outright by the base bunny's speed.
                if (isBunnyStack)
                {
                    speed.X = 0;
                }

                base.Update();                

                //Decide Animation
                if (animtimer <= 0)
                {
                    // animtimer counts the frames left on the current image. When it runs out the
                    // frame advances, and once animframe reaches animtime for the current
                    // animation, play switches to nextanim[animationnum] from frame 0, so
                    // animations can chain into each other.
                    animframe++;
                    if (animframe >= animtime[animationnum])
                    {
                        animationnum = nextanim[animationnum];
                        animframe = 0;
                    }
                    // SetGraphics must run after animationnum and animframe settle. The timer then
                    // reloads from the new animation's speed.
                    SetGraphics();
                    animtimer = animspeed[animationnum];
                }
                // Because the reload and this decrement happen in the same frame, an animspeed of
                // 5 keeps each image up for exactly 5 Update calls. Code below that sets animtimer
                // to 0 forces an advance on the next Update.
                animtimer--;

                //Move "position" in "speed" direction
                position -= speed;

                // bouncyframe drops by one every frame and goes negative. This block therefore
                // runs only on the frame it is exactly 0, which is once after each bounce's
                // cooldown has counted down.
                if (bouncyframe == 0)
                {
                    // Type 1 version 3 toggles invisibility on every second time through here.
                    // Turning visible again also requires CollisionRadiusPlayer with radius 80 to
                    // return 0. Knockback resets the count.
                    if (enemytype == 1 && version == 3 && !isBunnyStack)
                    {
                        bouncenum++;

                        bool TeleportConditionInstalled = false;
                        if (invisible)
                        {
                            TeleportConditionInstalled = bouncenum > 1 && CollisionRadiusPlayer(position, 80, 0, this) == 0;
                        }
                        else
                        {
                            TeleportConditionInstalled = bouncenum > 1;
                        }
                        if (TeleportConditionInstalled)
                        {
                            bouncenum = 0;
                            invisible = !invisible;
                            // noaura is kept equal to invisible.
                            noaura = invisible;
                            Sound.Play("ninja", 1, 1, true, position);

                            // Twenty passes with two particles each give 40 particles scattered
                            // within 40 units.
                            for (int i = 0; i < 20; i++)
                            {
                                new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 40, new Vector2(0, (float)rand.NextDouble() * -3), rand.Next(8, 10), 1, (float)rand.NextDouble(), Color.White, Color.TransparentWhite, RandUnit() * 5, rand.Next(10, 30), 4);
                                new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 40, new Vector2(0, (float)rand.NextDouble() * -3), rand.Next(8, 10), 0, 1, Color.White, Color.TransparentWhite, RandUnit() * 5, rand.Next(20, 40), 4);
                            }
                        }
                    }
                    // Non-swirly variants restart walking animation 3, and the zeroed timer makes
                    // it advance next frame. Spin is re-aimed unless HixantSucking reports true.
                    if (!isSwirly())
                    {
                        animationnum = 3; //reset walking
                        animframe = 0;
                        animtimer = 0;

                        if (!HixantSucking())
                        {
                            AdjustSpin();
                        }
                    }

                    // Type 1 (not stacked) plans a shot when framesuntilcollision is above 130, or
                    // above 110 at version 2 or higher.
                    if (enemytype == 1 && !isBunnyStack)
                    {
                        shottimer--;

                        int v2gap = 0;

                        if (version >= 2)
                        {
                            v2gap = 20;
                        }

                        // On a long enough flight it switches to animation 4, flips half the time,
                        // and arms framesuntilshot at 112, or 92 at version 2 or higher. The
                        // countdown drops once per substep, so 112 reaches zero after 56 frames
                        // with two substeps.
                        if (framesuntilcollision > (130 - v2gap))
                        {
                            animationnum = 4;

                            if (rand.Next(0, 2) == 0)
                            {
                                flip = SpriteEffects.FlipHorizontally;
                            }

                            // No shot is armed while HixantExists returns true.
                            if (!HixantExists())
                            {
                                framesuntilshot = (112 - v2gap);
                            }

                            shottimer = 0;
                        }
                    }
                }

                // Substeps per frame. An invisible one takes seven, so it covers 3.5 × speed per
                // frame against the one step removed above and leaves the streak drawn after the
                // loop.
                int velmor = 2;
                if (invisible)
                {
                    velmor = 7;
                }
                // Kept so the invisible streak can be drawn from the start to the end of this
                // frame's motion.
                Vector2 oldpos = position;

                for (int velm = 0; velm < velmor; velm++)
                {
                    if (bouncyframe <= 0)
                    {
                        // bouncyframemax counts probing passes since the last bounce and becomes
                        // the next cooldown, clamped to 0 through 10. A bounce 6 passes after the
                        // previous one blocks probing for 6 frames.
                        bouncyframemax++;
                        collided = false;
                        numcollisions = 0;
                        // Only the first probe that finds terrain causes a bounce in a pass; every
                        // hit probe adds to numcollisions.
                        for (int i = 0; i < collisionchecks.Count(); i++)
                        {
                            // Probe offsets are scaled by collisionmult, which a bounce resets to
                            // 0. The probe ring then starts at the centre and widens by 0.03 per
                            // pass, reaching 1 after about 34 passes.
                            if (TerrainCheckCamera(position + collisionchecks[i] * collisionmult) && !HixantSucking())
                            {
                                if (!collided)
                                {
                                    // A stacked member above the base whose upward probe (negative
                                    // Y) touches terrain bounces the base bunny instead. It also
                                    // forces the base's speed.Y to at least 2, pushing the base
                                    // away from the ceiling.
                                    if (isBunnyStack && collisionchecks[i].Y < 0 && GetStackHeight() != 0)
                                    {
                                        Waihnt bnyst = GetBaseBunny();
                                        bnyst.Bounce(bnyst.position + collisionchecks[i] * collisionmult, 1, 0, 10, false);
                                        bnyst.speed.Y = Math.Max(bnyst.speed.Y, 2);
                                    }
                                    flip = SpriteEffects.None;
                                    // rand.Next(-20, 21) yields -20 through 20 inclusive, so each
                                    // bounce deviates by up to 20 degrees either way.
                                    Bounce(position + collisionchecks[i] * collisionmult, 1.2f, (float)MathHelper.ToRadians(rand.Next(-20, 21)), 4, false);
                                    bouncyframe = (int)MathHelper.Clamp(bouncyframemax, 0, 10);
                                    bouncyframemax = 0;

                                    if (!isSwirly())
                                    {
                                        animationnum = 1;
                                        animframe = 0;
                                        animtimer = 0;
                                    }

                                    collided = true;

                                    // A value far below -16 disarms both shooting branches below
                                    // until the airtime check arms a new positive count.
                                    framesuntilshot = -60;

                                    if (isSwirly())
                                    {
                                        // Swirly variants carve a radius-20 hole halfway to the
                                        // probe. They zero bouncyframe so probing continues
                                        // without a cooldown, and set spin to ±0.3 following the
                                        // sign of speed.X.
                                        DestroyTerrainCircle(position + collisionchecks[i] * collisionmult * 0.5f, 20, 3, 2);
                                        bouncyframe = 0;
                                        if (speed.X < 0)
                                        {
                                            spin = -0.3f;
                                        }
                                        else
                                        {
                                            spin = 0.3f;
                                        }
                                    }

                                    collisionmult = 0;
                                }
                                numcollisions++;
                            }
                        }

                        // The probe ring grows back to full size, or to 0.8 for swirly variants,
                        // whose probes stay closer in.
                        if (!isSwirly() && collisionmult < 1)
                        {
                            collisionmult += 0.03f;
                        }
                        if (isSwirly() && collisionmult < 0.8f)
                        {
                            collisionmult += 0.03f;
                        }

                        // More than three probes inside terrain counts as stuck, and the enemy is
                        // relocated with FindSpawnPoint. If couldnotspawn is set and a radius-40
                        // carve removes nothing, it takes 10 damage every 20th frame.
                        if (numcollisions > 3)
                        {
                            position = FindSpawnPoint(position);

                            if (couldnotspawn && DestroyTerrainCircle(position, 40, 3, 2) == 0)
                            {
                                if (frame % 20 == 0)
                                {
                                    Damage(position, 10, NewShotID(), new int[0], true, 1, false, 0, Vector2.Zero, 0);
                                }
                            }
                        }
                        
                        // Underwater movement per pass is cut to 80 percent.
                        if (underwater)
                        {
                            position += speed / 2 * 0.8f;
                        }
                        else
                        {
                            position += speed / 2;
                        }

                        // Swirly variants add another quarter step per pass, so they move 1.5
                        // times as far as the others.
                        if (isSwirly())
                        {
                            if (underwater)
                            {
                                position += speed / 4 * 0.8f;
                            }
                            else
                            {
                                position += speed / 4;
                            }
                        }

                        // Gravity per pass: at two passes a frame this is 0.05 per frame in air
                        // and 0.04 underwater. Type 0 at version 2 or higher is exempt unless
                        // stacked.
                        if ((enemytype != 0 || version < 2 || isBunnyStack))
                        {
                            if (underwater)
                            {
                                speed.Y += 0.02f; //gravity
                            }
                            else
                            {
                                speed.Y += 0.025f; //gravity
                            }
                        }

                        // When screenbottomthreshold is not positive, an upward push of 0.05 per
                        // pass starts within 100 units of playheight.
                        if (screenbottomthreshold <= 0 && position.Y > playheight - 100 && !loopvertically)
                        {
                            speed.Y -= 0.05f;
                        }

                        // Non-randomized type 1 at version 2 or higher fires a three-shot burst
                        // when the countdown passes 0, -8 and -16, which is four frames apart at
                        // two passes. It never fires while invisible.
                        if ((enemytype == 1) && (version >= 2) && !Randomized && !isBunnyStack)
                        {
                            framesuntilshot--;

                            if ((framesuntilshot == 0 || framesuntilshot == -8 || framesuntilshot == -16) && !invisible)
                            {
                                if (framesuntilshot == -16)
                                {
                                    animationnum = 6;
                                }

                                // Aim is the sprite's angle turned a quarter turn. Flipped sprites
                                // aim the opposite way.
                                float bpis = graphicangle + (float)(Math.PI / 2);
                                if (flip == SpriteEffects.FlipHorizontally)
                                {
                                    bpis -= (float)Math.PI;
                                }

                                Vector2 dir = new Vector2((float)Math.Cos(bpis), (float)Math.Sin(bpis));

                                // Version 3 fires two shots in opposite directions, each with a 1
                                // in 15 chance (rand.Next(0, 15) returning 0) of being a missile
                                // instead of a carrot. Lower versions fire a single carrot.
                                for (int i = 0; i < (version == 3 ? 2 : 1); i++)
                                {
                                    if (version < 3 || rand.Next(0, 15) > 0)
                                    {
                                        new WaihntCarrot(version < 2 ? 0 : 1, position, RotateVectorAroundPoint(dir * 8, Vector2.Zero, i * (float)Math.PI), this);
                                    }
                                    else
                                    {
                                        new WaihntMissile(position, RotateVectorAroundPoint(dir * 4, Vector2.Zero, i * (float)Math.PI), this, true);
                                    }
                                }

                                Sound.Play("shing", 0.8f, 1, true, position);
                            }
                        }
                        else if (framesuntilshot > 0 && !invisible && !isBunnyStack)
                        {
                            framesuntilshot--;

                            // Randomized enemies fire PandemoniumShot at zero, and version 3 also
                            // fires at 20, giving two shots per flight.
                            if (framesuntilshot == 0 || (framesuntilshot == 20 && version >= 3))
                            {
                                if (Randomized)
                                {
                                    float bpis = graphicangle + (float)(Math.PI / 2);
                                    if (flip == SpriteEffects.FlipHorizontally)
                                    {
                                        bpis -= (float)Math.PI;
                                    }

                                    PandemoniumShot(version == 2 ? 0 : rand.Next(0, 2), (float)(version == 2 ? version : version / 2), position, bpis, true);
                                    animationnum = 6;
                                    animframe = 0;
                                    // Either continue skips only the ordinary shot below, since
                                    // nothing else follows in this pass. Only versions below 2
                                    // also recoil by 2 away from the aim and gain spin.
                                    if (version >= 2)
                                    {
                                        continue;
                                    }
                                    speed -= AngleToVector(bpis) * 2;
                                    AdjustSpin();
                                    // The extra spin has magnitude 4π / framesuntilcollision in a
                                    // random direction.
                                    spin -= ((float)Math.PI * 2 / framesuntilcollision * 2) * (2 * rand.Next(0, 2) - 1);
                                    continue;
                                }
                            }

                            if (framesuntilshot == 0)
                            {
                                animationnum = 6;

                                float bpis = graphicangle + (float)(Math.PI / 2);
                                if (flip == SpriteEffects.FlipHorizontally)
                                {
                                    bpis -= (float)Math.PI;
                                }

                                Vector2 dir = new Vector2((float)Math.Cos(bpis), (float)Math.Sin(bpis));

                                // Attacks alternate on the parity of meanieattack. Even counts
                                // fire a carrot at speed 3 with two sounds; odd counts fire a
                                // bouncing shot at version 0, or a missile otherwise, at speed 2.
                                if (meanieattack % 2 == 0)
                                {
                                    new WaihntCarrot(version < 2 ? 0 : 1, position, dir * 3, this);

                                    Sound.Play("shot3", 1, 0, true, position);
                                    Sound.Play("lasernew1", 1, 0, true, position);
                                }
                                else
                                {
                                    Sound.Play("shot3", 0.8f, 0.5f, true, position);
                                    if (version == 0)
                                    {
                                        new WaihntBounce(0, position, dir * 2, this);
                                    }
                                    else
                                    {
                                        new WaihntMissile(position, dir * 2, this, true);
                                    }
                                }
                                meanieattack++;

                                // Versions 0 and 1 recoil opposite the shot and take on a new
                                // spin.
                                if (version < 2)
                                {
                                    speed -= dir * 2;
                                    AdjustSpin();
                                    spin -= ((float)Math.PI * 2 / framesuntilcollision * 2) * (2 * rand.Next(0, 2) - 1);
                                }
                            }
                        }                           
                    }
                    else
                    {
                        // During the cooldown the probes are not used for bouncing. Instead, each
                        // of the four listed probes that finds terrain shifts the position 2 units
                        // along its axis, once per pass.
                        if (!HixantSucking())
                        {
                            //Corrects for Bounds
                            if (TerrainCheckCamera(position + collisionchecks[0])) //left
                            {
                                position.X -= 2;
                            }
                            if (TerrainCheckCamera(position + collisionchecks[4])) //right
                            {
                                position.X += 2;
                            }
                            if (TerrainCheckCamera(position + collisionchecks[2])) //up
                            {
                                position.Y -= 2;
                            }
                            if (TerrainCheckCamera(position + collisionchecks[6])) //down
                            {
                                position.Y += 2;
                            }
                        }
                    }
                }

                // The streak sits at the midpoint of this frame's travel, stretched along it with
                // a length of travel/10 and rotated to match its direction.
                if (invisible)
                {
                    float distance = Distance(oldpos, position) / 10;
                    new Particle((position + oldpos) / 2, Vector2.Zero, 5, 0.5f, 0.5f, Color.TransparentBlack, Color.Red, 0, 30, new Vector2(distance, 0.2f), new Vector2(distance, 0), AngleTo(oldpos, position), 0).draw = true;
                }

                // Probing in the loop runs again once this reaches 0 or below.
                bouncyframe--;

                if (!loopvertically)
                {
                    // Without vertical looping, Y stays between -200 and playheight + 200.
                    position.Y = MathHelper.Clamp(position.Y, -200, playheight + 200);
                }

                if (isSwirly())
                {
                    if (version == 1 || version == 3)
                    {
                        if (frame % 2 == 0 && !isBunnyStack)
                        {
                            // Opacity grows with squared speed × 50, capped at 255. A speed of 1
                            // gives about 0.2, and full opacity is reached near a speed of 2.26.
                            float alpha = MathHelper.Clamp(DistanceSq(Vector2.Zero, speed) * 50, 0, 255) / 255;
                            Color col = new Color((byte)rand.Next(50, 255), (byte)255, (byte)rand.Next(50, 255), (byte)(alpha * 255));
                            if (version == 3)
                            {
                                // Version 3 replaces the random tint with a hue that cycles every
                                // 240 frames.
                                col = HSV(frame / 240f, 0.5f, 1, 1);
                            }
                            new ParticleTornado(position, AngleTo(Vector2.Zero, speed), 30, 0.75f * alpha, col);
                        }
                    }
                }

                if (isSwirly() && version >= 2)
                {
                    // Each particlepos entry holds an angle (X) and a phase (Y) whose sine scales
                    // a radius of up to 40. particlespeed advances both every frame.
                    for (int pctsp = 0; pctsp < particlepos.Count; pctsp++)
                    {
                        new Particle(position + AngleToVector(particlepos[pctsp].X) * (float)Math.Sin(particlepos[pctsp].Y) * 40, speed2, 5, 0.1f, 0.1f, new Color(255, 255, 255, 220), Color.Black, 0, 10);
                        particlepos[pctsp] += particlespeed[pctsp] * new Vector2(2f / 60, 1f / 140);
                    }
                }

                // Spin turns the sprite at 80 percent underwater.
                if (underwater)
                {
                    graphicangle += spin * 0.8f;
                }
                else
                {
                    graphicangle += spin;
                }

                if (isBunnyStack)
                {
                    if (!isSwirly())
                    {
                        // Non-swirly stack members are held at π/2, which the draw code's -π/2
                        // offset renders unrotated.
                        graphicangle = (float)(Math.PI / 2);
                    }

                    // A hit removes the member from the stack unless it is shadowmetal. When
                    // GetStackHeight returns 1, stackedOn is released as well. Swirly releases get
                    // a random spin of 0.15 to 0.25 in either direction.
                    if (hit && !shadowmetal)
                    {
                        if (GetStackHeight() == 1)
                        {
                            stackedOn.isBunnyStack = false;
                            if (stackedOn.isSwirly())
                            {
                                stackedOn.spin = ((float)rand.NextDouble() * 0.1f + 0.15f) * (rand.Next(0, 2) * 2 - 1);
                            }
                            else
                            {
                                stackedOn.AdjustSpin();
                            }
                        }
                        if (isSwirly())
                        {
                            spin = ((float)rand.NextDouble() * 0.1f + 0.15f) * (rand.Next(0, 2) * 2 - 1);
                        }
                        else
                        {
                            AdjustSpin();
                        }

                        isBunnyStack = false;
                    }
                }

                // This must come after the stack release, which reads hit before it is cleared
                // here. Knockback is applied once and then zeroed. Swirly variants damp it to 85
                // percent, and version 3 takes half of it while the rest take two thirds.
                if (knockback.X != 0 || knockback.Y != 0)
                {
                    if (enemytype == 1 && version == 3)
                    {
                        bouncenum = 0;
                    }

                    hit = false;
                    if (isSwirly())
                    {
                        knockback *= 0.85f;
                    }
                    if (version == 3)
                    {
                        speed += knockback / 2;
                    }
                    else
                    {
                        speed += knockback / 1.5f;
                    }
                    if (shadowmetal && isBunnyStack)
                    {
                        // A shadowmetal stack member passes its new speed to the base, since every
                        // member copies the base's speed later in Update.
                        GetBaseBunny().speed = speed;
                    }
                    speedmult = 1;

                    if (!isSwirly())
                    {
                        animationnum = 0; //reset walking
                        animframe = 0;
                        animtimer = 0;
                    }

                    // The shot countdown is disarmed. Non-swirly variants also zero bouncyframe so
                    // probing resumes at once.
                    framesuntilshot = -60;
                    if (!isSwirly())
                    {
                        AdjustSpin();
                        bouncyframe = 0;
                    }
                    knockback = Vector2.Zero;
                }

                if (!invisible)
                {
                    //Player Collision
                    if (!isFriendly)
                    {
                        // Type 0 at version 3 passes 15 instead of 10 to CollisionRadiusPlayer.
                        int vd = 10;
                        if (version == 3 && enemytype == 0)
                        {
                            vd = 15;
                        }
                        if (!isSwirly())
                        {
                            // On result 2, the enemy takes 0.3 of the player's speed,
                            // sign-adjusted by direction.
                            if (CollisionRadiusPlayer(position, 12, vd, this) == 2)
                            {
                                speed = new Vector2(-player.xspeed * player.direction, -player.yspeed) * 0.3f;
                            }
                        }
                        else
                        {
                            // Swirly contact flings the player at 30 in a random direction, turned
                            // upward if the player is on the ground, plus an extra 5 upward. The
                            // player then faces away from the throw.
                            if (CollisionRadiusPlayer(position, 12, vd, false, 1, this) == 2)
                            {
                                float angle = RandAngle();
                                Vector2 vel = AngleToVector(angle) * 30;
                                if (player.onground && vel.Y > 0)
                                {
                                    vel.Y = -vel.Y;
                                }
                                player.xspeed = vel.X;
                                player.yspeed = vel.Y - 5;
                                if (vel.X < 0)
                                {
                                    player.direction = 1;
                                }
                                else
                                {
                                    player.direction = -1;
                                }
                                player.onground = false;
                                if (version == 3)
                                {
                                    Bounce(position, 1, 0, 1, false);
                                }
                                speed = new Vector2(-player.xspeed * player.direction, -player.yspeed) * 0.3f;
                            }
                        }

                        // Type 0 at version 3 homes on the nearest player. Each frame it turns at
                        // most cap radians, from about 0.014 at deltalevel 0 to about 0.042 at 1.
                        // Its speed eases toward 3 by a 40th of the gap, so a speed of 1 becomes
                        // 1.05.
                        if (enemytype == 0 && version == 3 && !isBunnyStack)
                        {
                            float speedSize = Distance(Vector2.Zero, speed);
                            
                            float speedAngle = AngleTo(Vector2.Zero, speed);
                            float playerAngle = AngleTo(position, GetNearestPlayer(position));
                            float angleDiff = MathHelper.WrapAngle(playerAngle - speedAngle);

                            float cap = MathHelper.Lerp(1f / 70, 2.5f / 60, deltalevel);
                            speedAngle += MathHelper.Clamp(angleDiff, -cap, cap);
                            
                            speedSize += (3 - speedSize) / 40;
                            speed = AngleToVector(speedAngle) * speedSize;
                        }
                    }
                    else
                    {
                        // A friendly enemy is hurt by enemy shots using minionshotid and the
                        // filter list { 14 }. Each hit loses 5 hitpoints, reverses the striker's
                        // knockback, moves it twice that far and kills it at 0 or below.
                        int[] minionattai = { 14 };
                        HandleFriendlyEnemyPowerups();
                        if (CollisionRadiusEnemy(position, 12, 10, minionshotid, minionattai, false, 1, Vector2.Zero, this) != 0)
                        {
                            hit = true;
                            knockback = -collidedid.knockback;
                            position += knockback * 2;
                            hitpoints -= 5;
                            if (hitpoints <= 0)
                            {
                                Death();
                            }
                        }
                    }
                }

                // Only members above the base follow the stack. They pop off with a random unit
                // nudge if the one below is dead, has 0 hitpoints or is no longer stacked.
                if (isBunnyStack && GetStackHeight() != 0)
                {
                    if (stackedOn != null)
                    {
                        if (stackedOn.dead || stackedOn.hitpoints == 0 || !stackedOn.isBunnyStack)
                        {
                            isBunnyStack = false; //Just pop off
                            speed += AngleToVector(RandAngle());

                            if (isSwirly())
                            {
                                spin = ((float)rand.NextDouble() * 0.1f + 0.15f) * (rand.Next(0, 2) * 2 - 1);
                            }
                            else
                            {
                                AdjustSpin();
                            }
                        }
                    }

                    if (isBunnyStack)
                    {
                        // Members still stacked snap to GetStackPos and copy the base's
                        // bouncyframe and speed, so the stack moves and probes as one.
                        position = GetStackPos();
                        Waihnt basebun = GetBaseBunny();

                        bouncyframe = basebun.bouncyframe;
                        speed = basebun.speed;
                    }
                }

                if (isSwirly())
                {
                    // speed2 closes a seventh of the gap to speed each frame; a jump from 0 to 7
                    // gives 1 after one frame. It sets the trail offsets in DrawSpecial and the
                    // particle velocity in Update.
                    speed2 += (speed - speed2) / 7;
                }
            }

            /// <summary>
            /// Swirly means type 0 at any version above 0. It decides drawing, animation, probe
            /// reach and bounce handling throughout the class.
            /// </summary>
            bool isSwirly()
            {
                return (enemytype == 0 && version > 0);
            }

            /// <summary>
            /// Builds a cell index on a 12-column sheet of 75-pixel cells. For example, swirly
            /// index 5 + 137 = 142 maps to column 10, row 11, or (750, 825). Type 1 adds
            /// brickheight, and at version 2 or higher it shifts 9 pixels down.
            /// </summary>
            void SetGraphics()
            {
                int actualnum = animstart[animationnum] + (animframe * animdir[animationnum]);
                if (enemytype == 1)
                {
                    actualnum += brickheight;
                }
                if (isSwirly())
                {
                    actualnum += 137;
                }
                graphics.X = actualnum % 12 * 75;
                graphics.Y = actualnum / 12 * 75;
                if (enemytype == 1 && version >= 2)
                {
                    graphics.Y += 9;
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Gives stack members a wobble of up to min(height, 3) × 2 units, which fades in over
            /// the first 120 frames and pulses between 0 and full with a sine. The base and
            /// unstacked enemies get zero.
            /// </summary>
            public Vector2 GetStackOffset()
            {
                if (!isBunnyStack)
                {
                    return Vector2.Zero;
                }

                int height = GetStackHeight();

                return AngleToVector(height + frame / 20f) * Math.Min(height, 3) * 2 * Math.Min(frame / 120f, 1) *
                    (float)(Math.Sin(-height + frame / 30f) * 0.5 + 0.5);
            }

            /// <summary>
            /// Draws nothing while invisible. Swirly variants that are not grayscaled draw here
            /// only when stacked on something; otherwise DrawSpecial handles them. The colour chain
            /// falls from friendly to grayscaled to the version-specific tints. The scale
            /// (spawnframe/20, 8 - spawnframe/20 × 7) runs from (0, 8) at spawnframe 0 to (1, 1) at
            /// 20.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (invisible)
                {
                    return;
                }

                if (isSwirly() && !grayscaled)
                {
                    if (!isBunnyStack || stackedOn == null)
                    {
                        return;
                    }
                }

                int etype = 1;
                if (enemytype == 1 && version >= 2)
                {
                    etype = 2;
                }

                Color matedcol = new Color(1, 0, 0, GetColorChangeAlpha());
                if (isFriendly)
                {
                    matedcol = GetDefaultColor();
                }
                else if (grayscaled)
                {
                    matedcol = new Color(1, 0.8f, 0.8f);
                }else if (enemytype == 1 && version == 1)
                {
                    matedcol = new Color(0, 1, 1, GetColorChangeAlpha());
                }else if (enemytype == 0 && version == 2)
                {
                    matedcol = new Color(0, 0, 1, GetColorChangeAlpha());
                }else if (enemytype == 0 && version == 3)
                {
                    matedcol = GetDefaultColor();
                }

                DrawBasic(spriteBatch, texture[etype], position + GetStackOffset(), graphics, graphicangle - (float)(Math.PI / 2),
                    new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), matedcol, flip);
            }

            /// <summary>
            /// Draws only the swirly cases that Draw skips, so each swirly is drawn once. It runs
            /// its own Begin/End pairs, so spriteBatch must not be open when this is called. Eight
            /// trail copies (i from 1 down to 0.125) trail back along speed2 by 20 × i and fade
            /// toward the back. At i = 0.5 the alpha is 153, then a third, giving 51. The main
            /// sprite then draws in a second batch under one effect chosen in this order:
            /// shadowmetal, friendly, version 3, default. The same effect's pass must be ended
            /// before the batch ends.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (invisible)
                {
                    return;
                }

                if (isSwirly() && !grayscaled)
                {
                    if (!isBunnyStack || stackedOn == null)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        if (version == 3)
                        {
                            enemyEffectS.Begin();
                            enemyEffectS.CurrentTechnique.Passes[0].Begin();
                        }
                        for (float i = 1; i > 0; i -= 0.125f)
                        {
                            Color magnetBeamColor;
                            if (version == 3)
                            {
                                magnetBeamColor = new Color(0, 0, 0, (1 - i) * 1.2f); //Black
                            }
                            else if (isFriendly)
                            {
                                magnetBeamColor = new Color(1, 0, 1, (1 - i) * 1.2f); //Friendly
                            }
                            else if (version == 2)
                            {
                                magnetBeamColor = new Color(1, 0, 0, (1 - i) * 1.2f);
                            }
                            else
                            {
                                magnetBeamColor = new Color(1, 1, 1, (1 - i) * 1.2f); //For grayscale
                            }
                            magnetBeamColor.A /= 3;
                            DrawBasic(spriteBatch, texture[1], position - speed2 * i * 20 + GetStackOffset(), graphics, graphicangle - (float)(Math.PI / 2) + i * spin * -9, Vector2.One * (spawnframe / 20f), magnetBeamColor, flip);
                        }
                        if (version == 3)
                        {
                            enemyEffectS.CurrentTechnique.Passes[0].End();
                            enemyEffectS.End();
                        }
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                        if (shadowmetal)
                        {
                            invincEffectEnemy.Begin();
                            invincEffectEnemy.CurrentTechnique.Passes[0].Begin();
                        }
                        else if (isFriendly)
                        {
                            enemyEffectF.Begin();
                            enemyEffectF.CurrentTechnique.Passes[0].Begin();
                        }
                        else if (version == 3)
                        {
                            enemyEffectS.Begin();
                            enemyEffectS.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            enemyEffectH.Begin();
                            enemyEffectH.CurrentTechnique.Passes[0].Begin();
                        }

                        Color mateder = new Color(1, 0, 0, GetColorChangeAlpha());
                        if (enemytype == 0 && version == 2)
                        {
                            mateder = new Color(0, 0, 1, GetColorChangeAlpha());
                        }
                        if (enemytype == 0 && version == 3)
                        {
                            mateder = GetDefaultColor();
                        }
                        if (isFriendly)
                        {
                            mateder = GetDefaultColor();
                        }

                        DrawBasic(spriteBatch, texture[1], position + GetStackOffset(), graphics, graphicangle - (float)(Math.PI / 2),
                            new Vector2(spawnframe / 20f, 8 - spawnframe / 20f * 7), mateder, flip);
                        if (shadowmetal)
                        {
                            invincEffectEnemy.CurrentTechnique.Passes[0].End();
                            invincEffectEnemy.End();
                        }
                        else if (isFriendly)
                        {
                            enemyEffectF.CurrentTechnique.Passes[0].End();
                            enemyEffectF.End();
                        }
                        else if (version == 3)
                        {
                            enemyEffectS.CurrentTechnique.Passes[0].End();
                            enemyEffectS.End();
                        }
                        else
                        {
                            enemyEffectH.CurrentTechnique.Passes[0].End();
                            enemyEffectH.End();
                        }
                        spriteBatch.End();
                    }
                }
            }

            /// <summary>
            /// Does the same bounce bookkeeping as a terrain hit, with Bounce's last argument true.
            /// Swirly stack members get a random spin. The final call goes to base.HitBottom, not
            /// this class's override, so HitBottom's reflection and speed cap are not applied here.
            /// </summary>
            public override void HitPlatform(int index, float platformy, float angle)
            {
                Bounce(position, 1.2f, (float)MathHelper.ToRadians(rand.Next(-20, 21)), 4, true);
                bouncyframe = (int)MathHelper.Clamp(bouncyframemax, 0, 10);
                bouncyframemax = 0;

                if (!isSwirly())
                {
                    animationnum = 1;
                    animframe = 0;
                    animtimer = 0;
                }else if (isBunnyStack)
                {
                    spin = ((float)rand.NextDouble() * 0.1f + 0.15f) * (rand.Next(0, 2) * 2 - 1);
                }

                collided = true;

                framesuntilshot = -60;
                collisionmult = 0;

                base.HitBottom();
            }

            /// <summary>
            /// Forces upward motion with speed.Y at or below -1, adds a random half-unit nudge and
            /// rescales to length 2 when longer. For example, (0, 3) becomes roughly (0, -2).
            /// </summary>
            public override void HitBottom()
            {
                base.HitBottom();

                speed.Y = Math.Abs(speed.Y) * -1;

                speed += AngleToVector(RandAngle()) / 2;
                if (speed.Y > -1)
                {
                    speed.Y = -1;
                }

                if (DistanceSq(Vector2.Zero, speed) > 4)
                {
                    speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * 2;
                }

                AdjustSpin();
            }

            /// <summary>
            /// Mirror of HitBottom: speed.Y is forced to at least 1 (downward) and speed is capped
            /// at length 2.
            /// </summary>
            public override void HitTop()
            {
                base.HitTop();

                speed.Y = Math.Abs(speed.Y) * 1;

                speed += AngleToVector(RandAngle()) / 2;
                if (speed.Y < 1)
                {
                    speed.Y = 1;
                }

                if (DistanceSq(Vector2.Zero, speed) > 4)
                {
                    speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * 2;
                }

                AdjustSpin();
            }

            /// <summary>
            /// Sends speed.X away from the wall given by side's sign. Left-side hits keep at least
            /// 1 and right-side hits at most -2. The result is capped at length 2.
            /// </summary>
            public override void HitSide(int side)
            {
                base.HitSide(side);

                speed.X = Math.Abs(speed.X) * -side;

                speed += AngleToVector(RandAngle()) / 2;
                if (side < 0 && speed.X < 1)
                {
                    speed.X = 1;
                }
                if (side > 0 && speed.X > -2)
                {
                    speed.X = -2;
                }

                if (DistanceSq(Vector2.Zero, speed) > 4)
                {
                    speed = AngleToVector(AngleTo(Vector2.Zero, speed)) * 2;
                }

                AdjustSpin();
            }

            /// <summary>
            /// Draws at the editor's position and size without rotation. It calls SetGraphics first
            /// so the cell matches the current animation state.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                Color matedcol = Color.Red;
                if (enemytype == 0 && version >= 2)
                {
                    matedcol = new Color(0, 0, 1, GetColorChangeAlpha());
                }
                else if (enemytype == 1 && version == 1)
                {
                    matedcol = new Color(0, 1, 1, GetColorChangeAlpha());
                }
                
                int etype = 1;
                if (enemytype == 1 && version >= 2)
                {
                    etype = 2;
                }
                SetGraphics();
                DrawBasic(spriteBatch, texture[etype], position, graphics, 0, Vector2.One * size, matedcol, flip);
            }
        }
    }
}
