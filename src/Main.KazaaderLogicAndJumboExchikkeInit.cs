/*
 * Runs a burrowing drill enemy, Kazaader, as a four-state machine, and sets up the Jumbo Exchikke
 * boss. Kazaader's Update goes through shared fields each frame: it checks for being knocked loose
 * into the Stunned state, eases its body angle and drill extensions, then runs Pause, PeekOut and
 * Drill in separate switches, so a state change in one switch is acted on by a later switch in the
 * same frame. While it rests underground outside missions, it registers the pixels around it in
 * lockedgroundpixels and counts them up in terrainnochanges; ClearLockedGround counts the same
 * pixels down, and Delete calls it before the base removal. SetOptionNum and StartInGround fix the
 * starting direction and bury the enemy, and JumboExchikke's constructor picks a variant, texture
 * and shot sets before adding itself to Main.enemies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;

namespace kitty {
    public partial class Main : Game {
            public partial class Kazaader : Enemy {
            /// <summary>
            /// Cycle: Pause underground, PeekOut moving toward the surface, Drill across open space
            /// until fully buried again, then back to Pause; Stunned is entered from Pause or
            /// PeekOut when the ground around it is gone, and it ends in Drill.
            /// </summary>
            enum DrillAI {
                Pause,
                PeekOut,
                Drill,
                Stunned
            }

             public override void Update() {
                    bool peekondistance = true;
                    
                    // The loose-ground test runs only while the enemy should be resting in
                    // terrain, because in Drill it is meant to be in open air.
                    if (ai == DrillAI.Pause || ai == DrillAI.PeekOut)
                    {

                        // The center must be out of terrain, and then 11 probes on a 14-pixel ring
                        // are counted; with two or fewer of them touching terrain the enemy is
                        // taken as dug out, for example after the ground under it is destroyed.
                        if (!Main.TerrainCheckCamera(position))
                        {
                            int numcollisions = 0;
                            for (int i = 0; i < 11;i++ )
                            {
                                if (Main.TerrainCheckCamera(position+Main.AngleToVector(i*MathHelper.TwoPi*(1f/11f))*14f))
                                {
                                    numcollisions++;
                                }
                            }

                            if (numcollisions <= 2)
                            {
                                // Stunning resets the re-arm animation, pops the body upward at 3
                                // px/frame with a small random sideways drift, and releases any
                                // ground it had locked.
                                drillanim=0;
                                ai = DrillAI.Stunned;
                                aitimer=0;
                                speed.X =RandUnit()*1f;
                                speed.Y =- 3f;
                                Sound.Play("shutdown2", 0.9f, 1f,true,position);

                                ClearLockedGround();
                            }
                        }
                    }
                    // Only a tumbling, stunned body can't be stomped.
                    immunetostomp = ai == DrillAI.Stunned;
                    if (ai == DrillAI.Stunned)
                    {
                        // Drills retract while tumbling; they are extended again only once the
                        // body has been resting long enough, further down.
                        topdrilltarget = 0;
                        bottomdrilltarget = 0;
                        // Movement is split so no substep is longer than about 3 pixels, which
                        // keeps the 12-pixel probes from skipping through thin terrain; e.g. a
                        // speed of length 7 gives 2 steps of 3.5, and any speed under 3 still
                        // gives one step.
                        int substeps = (int)(Distance(Vector2.Zero,speed) / 3);
                        if (substeps == 0)
                        {
                            substeps = 1;
                        }
                        for (int i2 = 0; i2 < substeps;i2++ )
                        {
                            position += speed / substeps;
                            // Twelve probes at radius 12 act as the collision shape; each one in
                            // terrain bounces the body straight back, away from that probe.
                            for (int i3 = 0; i3 < 12;i3++ )
                            {
                                Vector2 v = AngleToVector(i3*MathHelper.TwoPi/12)*12;
                                if (TerrainCheckCamera(position+v))
                                {
                                    float angle = GetWallAngle(position + v, 8);

                                    // Bounce speed is 0.8 times the old speed minus 0.2, clamped
                                    // to 0..3; e.g. a speed of 5 gives 3.8, capped to 3, and a
                                    // speed of 0.2 gives -0.04, clamped to 0, so small bounces die
                                    // out.
                                    float mag = Distance(Vector2.Zero, speed);
                                    mag *= .8f;
                                    mag -= .2f;
                                    if (mag > 3)
                                    {
                                        mag = 3;
                                    }
                                    if (mag < 0)
                                    {
                                        mag = 0;
                                    }
                                    v.Normalize();
                                    speed = -v * mag;

                                    // aitimer counts frames since the last contact, so a landing
                                    // sound plays only after more than 10 airborne frames, with
                                    // volume rising over the next 30; e.g. 25 frames airborne
                                    // gives volume 0.5.
                                    if (aitimer > 10)
                                    {
                                        Sound.Play("yolomowalk", MathHelper.Clamp((aitimer-10)/30f, 0, 1), 0, true, position);
                                    }
                                    // Zero here marks this frame as touching ground, which both
                                    // skips gravity below and feeds the aitimer < 15 resting
                                    // tests.
                                    aitimer = 0;
                                }
                            }
                        }
                        // Rolls the body by up to 0.2 radians per frame according to horizontal
                        // speed.
                        bodyangle += MathHelper.Clamp(speed.X, -2, 2) * .1f;
                        bodyangle = MathHelper.WrapAngle(bodyangle);
                        // No gravity on a frame with contact, so a body at rest doesn't keep
                        // pushing into the floor; downward speed is capped at 9.
                        if (aitimer != 0)
                        {
                            speed.Y+=.1f;
                        }
                        if (speed.Y>9)
                        {
                            speed.Y=9;
                        }

                        // Resting means speed under 1 and a contact within the last 15 frames;
                        // about 120 such frames bring drillanim from 0 to 1.
                        if (Main.DistanceSq(Vector2.Zero, speed) < 1 && aitimer < 15)
                        {
                            drillanim += 1f / 120f;
                        }
                        // Once re-armed, both drills extend, and Drill starts after the bottom one
                        // passes 90%.
                        if (drillanim >= 1 && aitimer < 15)
                        {
                            topdrilltarget = 1;
                            bottomdrilltarget = 1;
                            if (bottomdrillpercent > .9f)
                            {
                                ai = DrillAI.Drill;
                                aitimer = 0;
                                // A zero X component (the up and down options, snapped to exactly
                                // 0 in SetOptionNum) is replaced by straight down in screen
                                // coordinates; otherwise the direction is first made to point
                                // right, then flipped to point left if the nearest player is to
                                // the right.
                                if (drilldirection.X == 0)
                                {
                                    drilldirection.Y = 1;
                                }
                                else
                                {
                                    if (drilldirection.X<0)
                                    {
                                        drilldirection *= -1;
                                    }
                                    if (GetNearestPlayer(position).X>position.X)
                                    {
                                        drilldirection *= -1;
                                    }
                                }
                                drillangle = AngleTo(Vector2.Zero, drilldirection);
                                speed = Vector2.Zero;
                            }
                        }
                        // aitimer keeps counting only if the state is still Stunned, so Drill
                        // starts from 0.
                        if (ai == DrillAI.Stunned)
                        {
                            aitimer++;
                        }
                    }
                    
                    // Body rotation toward the drill axis is skipped while tumbling with retracted
                    // drills, so the roll from speed stays visible.
                    if (ai != DrillAI.Stunned||topdrilltarget>=.5f)
                    {
                        // During Pause, turning waits until the top drill is almost fully
                        // retracted (10% or less).
                        if (ai != DrillAI.Pause || topdrillpercent <= .1f)
                        {
                            // The body sprite's axis is a quarter turn from the drill direction;
                            // it turns at up to 0.1 radians per frame and snaps once within that
                            // step.
                            float truetargetangle = drillangle + MathHelper.PiOver2;
                            truetargetangle = MathHelper.WrapAngle(truetargetangle);
                            float bodyrotatespeed = .1f;
                            if (Math.Abs(bodyangle - truetargetangle) < bodyrotatespeed)
                            {
                                bodyangle = truetargetangle;
                            }
                            else
                            {
                                bodyangle -= Math.Sign(bodyangle - truetargetangle) * bodyrotatespeed;
                            }
                        }
                    }

                    switch (ai)
                    {
                        case DrillAI.Pause:
                            aitimer++;
                            // peekondistance is set to true at the top of Update, so the checks
                            // below decide peeknow.
                            bool peeknow = true;

                            if (peekondistance)
                            {
                                peeknow = false;

                                // A box 160 wide and 400 tall above the enemy, tested in the
                                // body's own rotated frame by turning the player position back by
                                // bodyangle around the enemy, so it follows the drill axis
                                // whatever the orientation.
                                Rectangle droprectangle = new Rectangle((int)position.X - 80, (int)position.Y - 400, 160, 400);
                                Vector2 nearestplayerinvect = Main.RotateVectorAroundPoint(Main.GetNearestPlayer(position), position, -bodyangle);

                                if (droprectangle.Contains(new Point((int)nearestplayerinvect.X, (int)nearestplayerinvect.Y)))
                                {
                                    peeknow = true;
                                }
                                // Also peeks when the nearest player is within 140 pixels (80
                                // times 1.75) of a point 80 pixels ahead along the drill
                                // direction.
                                if (Main.DistanceSq(position + drilldirection * 80, Main.GetNearestPlayer(position + drilldirection * 80)) < 80 * 80 * 1.75 * 1.75)
                                {
                                    peeknow = true;
                                }
                                // Outside mission play, and in the database view, it also peeks on
                                // its own after 600 frames of waiting.
                                if (Main.gamemode != GameMode.Mission || Main.inDatabase)
                                {
                                    if (aitimer>60*10)
                                    {
                                        peeknow = true;
                                    }
                                }

                            }
                            // Whatever the trigger, at least brickheight frames of Pause must pass
                            // before peeking.
                            if (aitimer >= brickheight)
                            {
                                if (peeknow)
                                {
                                    ai = DrillAI.PeekOut;
                                    aitimer = 0;
                                }
                            }
                            break;
                    }

                    switch (ai)
                    {
                        case DrillAI.PeekOut:
                            topdrilltarget = 1;
                            // While still underground, aitimer runs negative as a frame count, so
                            // the drill sound repeats every 15 frames (at 0, -15, -30 and so on)
                            // while the body moves 2 pixels per frame along the drill direction.
                            if (!IsBodyHalfOutOfGround())
                            {
                                drillanim += 1f / 6f;
                                position += drilldirection * 2;
                                // A positive timer is reset to 0 so that count starts from zero.
                                if (aitimer>0)
                                {
                                    aitimer = 0;
                                }
                                if (-aitimer % 15 == 0)
                                {
                                    Sound.Play("drill", .7f, .2f, true, position);
                                }
                                // Dust comes from a random point up to 32 pixels to either side of
                                // the axis.
                                Vector2 ransideoff = RotateVectorAroundPoint(drilldirection, Vector2.Zero, MathHelper.PiOver2) * RandUnit() * 16 * 2;
                                // Scans from 64 pixels ahead back toward the body in 8-pixel steps
                                // and puts dust at the first solid sample; when the farthest
                                // sample is already solid, no dust is made.
                                for (int i = 64; i >= 0; i -= 8)
                                {
                                    if (Main.TerrainCheckCamera(position + ransideoff + drilldirection * i))
                                    {
                                        if (i == 64)
                                        {
                                            break;
                                        }
                                        List<Particle> dg = Main.DustSmall(position + ransideoff + drilldirection * i, 2,false, false);
                                        foreach (Particle particle in dg)
                                        {
                                            particle.speed += drilldirection*1;
                                        }
                                        break;
                                    }
                                }

                                aitimer--;
                            }
                            else
                            {
                                // Once half out, the timer turns positive and counts the pause at
                                // the surface; after brickheight frames the ground lock is
                                // released and Drill begins.
                                if (aitimer<0)
                                {
                                    aitimer = 0;
                                }
                                aitimer++;
                                if (aitimer >= brickheight) 
                                {
                                    ClearLockedGround();
										topdrilltarget = 1;
										bottomdrilltarget = 1;

										ai = DrillAI.Drill;
                                    aitimer = 0;
                                }
                            }
                            break;
                    }

                    switch (ai)
                    {
                        case DrillAI.Drill:

                            // A start sound on the first Drill frame, then a loop sound every 10
                            // frames.
                            if (aitimer % 10 == 0)
                            {
                                if (aitimer == 0)
                                {
                                    Sound.Play("drillstart", .8f, .4f, true, position);
                                }
                                else
                                {
                                    Sound.Play("drill", .6f, .4f, true, position);
                                }
                            }

                            // Base speed is 6 pixels per frame, with 20 tornado particles on the
                            // first frame and 1 per frame after that.
                            Vector2 vecspeed = drilldirection*3*2;
                            int amount = 1;
                            if (aitimer == 0)
                            {
                                amount = 20;
                            }
                            // With terrain 32 or 64 pixels ahead, speed drops to 2 px/frame,
                            // tornado particles and lightning stop, and dust comes from the first
                            // solid sample in a scan from 64 pixels behind to 64 ahead, skipped
                            // when the rearmost sample is solid.
                            if (Main.TerrainCheckCamera(position + drilldirection * 16 * 2) || Main.TerrainCheckCamera(position + drilldirection * 16 * 2 + drilldirection * 16 * 2))
                            {
                                vecspeed /= 3;
                                amount = 0;
                                Vector2 ransideoff= RotateVectorAroundPoint(drilldirection, Vector2.Zero,MathHelper.PiOver2) * RandUnit() * 16 * 2;
                                for (int i = -64; i <= 64; i += 8)
                                {
                                    if (Main.TerrainCheckCamera(position + ransideoff + drilldirection * i))
                                    {
                                        if (i == -64)
                                        {
                                            break;
                                        }
                                        List<Particle> dg = Main.DustSmall(position + ransideoff + drilldirection * i, 1,false, false);
                                        foreach (Particle particle in dg)
                                        {
                                            particle.speed = drilldirection*-5f;
                                        }
                                        break;
                                    }
                                }

                            }
                            for (int i = 0; i < amount; i++)
                            {
                                new ParticleTornado(position + drilldirection * 40 * 2, drillangle, rand.Next(10 + 5, 15 + 5), .8f, new Color(1, 1, (float)rand.NextDouble()));
                            }
                            // Lightning every fourth frame while particles are flowing, drifting
                            // with the body's own speed.
                            if (aitimer % 4 == 0 && amount > 0)
                            {
                                ParticleSp arand = new ParticleSp(ParticleSpType.Lightning);
                                arand.position = position + AngleToVector(RandAngle()) * RandUnit() * 16 * 2 + drilldirection * -32;
                                arand.position2 = arand.position;
                                arand.speed = vecspeed;
                                arand.deletetime = 5;
                                arand.customlasercolor=true;
                                arand.colortarget = new Color((float)rand.NextDouble(), 0, 1);
                                arand.laserwidth *= 2;
                                arand.layer=0;
                            }
                            aitimer ++;

                            drillanim += .5f;
                            position += vecspeed;
                            // While the body is out of the ground, both drills are forced fully
                            // out.
                            if (!IsBodyInGround())
                            {
                                topdrillpercent = 1;
                                bottomdrilltarget = 1;
                            }

                            // Reaching full burial ends the pass: the drills retract, the
                            // direction reverses so the next peek goes back the way it came, and
                            // Pause begins.
                            if (IsCompletelyInGround())
                            {
                                topdrilltarget = 0;
                                bottomdrilltarget = 0;
                                drilldirection = -drilldirection;
                                drillangle = AngleTo(Vector2.Zero, drilldirection);
                                ai = DrillAI.Pause;
                                aitimer = 0;

                                // Outside missions, locks an 81 by 81 pixel square (offsets -40 to
                                // 40) around the body by incrementing terrainnochanges; x is made
                                // relative to the camera and wrapped into 0..playwidth, and y is
                                // wrapped only when the level loops vertically.
                                if (Main.gamemode != Main.GameMode.Mission)
                                {
                                    for (int xoff = -16 - 24; xoff <= 16 + 24; xoff++)
                                    {
                                        for (int yoff = -16 - 24; yoff <= 16 + 24; yoff++)
                                        {
                                            int realy = (int)position.Y + yoff;
                                            int realx = (int)position.X + xoff - camera;

                                            while (realx < 0)
                                            {
                                                realx += playwidth;
                                            }
                                            realx %= playwidth;
                                            if (loopvertically)
                                            {
                                                while (realy < 0)
                                                {
                                                    realy += playheight;
                                                }
                                                realy %= playheight;
                                            }
                                            // Every pixel is recorded even when it is off the top
                                            // or bottom, and ClearLockedGround uses the same row
                                            // test as the increment below, so increments and
                                            // decrements match.
                                            lockedgroundpixels.Add(new Vector2(realx, realy));
                                            if (realy >= 0 && realy < playheight || loopvertically)
                                            {
                                                terrainnochanges[realy * playwidth + realx]++;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    

                    // Drill extension eases toward its target by a tenth of the gap per frame, or
                    // a fifth while drilling; e.g. from 0 toward 1 that is 0.1 versus 0.2 after
                    // one frame.
                    if (ai != DrillAI.Drill)
                    {
                        topdrillpercent += (topdrilltarget - topdrillpercent) / 10f;
                        bottomdrillpercent += (bottomdrilltarget - bottomdrillpercent) / 10f;
                    }
                    else
                    {
                        topdrillpercent += (topdrilltarget - topdrillpercent) / 5f;
                        bottomdrillpercent += (bottomdrilltarget - bottomdrillpercent) / 5f;
                    }

                    // Any part of the body in the ground makes it undamageable, and also hides it,
                    // removes its aura and makes homing ignore it.
                    if (IsBodyInGround())
                    {
                        nodamage = true;
                    }
                    else
                    {
                        nodamage = false;
                    }
                    noaura = nodamage;
                    invisible = nodamage;
                    ignoreHoming = nodamage;

                    // While drilling, three circles hurt players: the 18-radius body and two
                    // 24-radius circles at the drill tips, which sit 43 pixels out scaled by each
                    // drill's extension; each circle gets its own slice and electric tags, added
                    // just before its call.
                    if (ai == DrillAI.Drill)
                    {
                        
                        collisioninfo.Add("slice:1");
                        collisioninfo.Add("electric:1");
                        CollisionRadiusPlayer(position, 18, 15, this);
                        collisioninfo.Add("slice:1");
                        collisioninfo.Add("electric:1");
                        CollisionRadiusPlayer(position + drilldirection * -43 * bottomdrillpercent, 24, 15, this);
                        collisioninfo.Add("slice:1");
                        collisioninfo.Add("electric:1");
                        CollisionRadiusPlayer(position + drilldirection * 43 * topdrillpercent, 24, 15, this);
                    }
                    
                    // UpdateBase comes after the custom movement and collision.
                    UpdateBase();

                    
                    // In missions the enemy is removed once it is more than 128 pixels past either
                    // side of the current screen span.
                    if (position.X < -128 + camera || position.X > playwidth + 128 + camera)
                    {
                        if (gamemode == GameMode.Mission)
                        {
                            delete = true;
                        }
                    }
        }

        public override void Delete()
        {
            // Releases locked pixels before removal so terrainnochanges counts return to what they
            // were.
            ClearLockedGround();

            base.Delete();
        }

        /// <summary>
        /// Undoes the increments made when burying; x is wrapped again with a large positive offset
        /// so the index is in 0..playwidth-1. Outside missions the list is emptied, so a second
        /// call does nothing; in missions the method does nothing.
        /// </summary>
        public void ClearLockedGround()
        {
            if (gamemode != GameMode.Mission)
            {
                foreach (Vector2 v in lockedgroundpixels)
                {
                    if (v.Y >= 0 && v.Y < playheight)
                    {
                        terrainnochanges[(int)v.Y * playwidth + ((int)v.X+playwidth*10) % playwidth]--;
                    }
                }
                lockedgroundpixels = new List<Vector2>();
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Font font)
        {
            int width = 64;
            int height= 64;

            // Six animation columns (0 to 5) on the row at y = 960 of texture 42, stepped by
            // drillanim.
            int anime = (int)drillanim % 6;

                // Once dead, only the death fragments are drawn, using columns from 7 up, picked
                // by each fragment's graphic index.
                if (dead)
                {
                    for (int i3 = 0; i3 < deathparticles.Count();i3++ )
                    {
                        float deathsizemag = 1;
                        Color deathcol = Color.White;


                        DrawBasic(spriteBatch, texture[42], deathparticles[i3].position, new Rectangle(width * (7 + deathparticles[i3].graphic), 960, width, height), deathparticles[i3].angle, Vector2.One * deathsizemag, deathcol);
                    }
                    return;
                }

                // Five passes: the first four are tinted afterimages circling 2 pixels around the
                // body, drawn only while drilling, and the fifth is the normal sprite in the
                // default color.
                for (int i = 0; i < 5; i++)
                {
                    if (i == 4 || ai == DrillAI.Drill)
                    {
                        
                        Color c;

                        if (i < 4)
                        {
                            // Afterimage tints run from yellow to green as i goes 0 to 3, with
                            // alpha 0.
                            c = new Color(1 - i / 3f, 1, 0, 0);
                        }
                        else
                        {
                            c = GetDefaultColor();
                        }

                        Vector2 v = Vector2.Zero;
                        if (i<4)
                        {
                            v = AngleToVector(i * MathHelper.TwoPi / 4 + frame / 2f) * 2;
                        }
                        // Each drill half is drawn with an origin shifted 38 pixels times its
                        // extension, so it slides out along the body axis; the bottom half is the
                        // same frame turned half a circle. Spawn scale goes from (0, 8) at
                        // spawnframe 0 to (1, 1) at 20, and retracted drills are drawn at 80% of
                        // that.
                        DrawBasic(spriteBatch, texture[42], Main.RoundVector(position+v), new Rectangle(width * anime, 960, width, height), bodyangle, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7)*(.8f+.2f*topdrillpercent), c, SpriteEffects.None, new Vector2(32, 32 + 38 * topdrillpercent));
                        DrawBasic(spriteBatch, texture[42], Main.RoundVector(position + v), new Rectangle(width * anime, 960, width, height), bodyangle+MathHelper.Pi, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7) * (.8f + .2f * bottomdrillpercent), c, SpriteEffects.None, new Vector2(32, 32 + 38 * bottomdrillpercent));
                    
                        // The body shakes by 2 pixels only while drilling.
                        Vector2 v2 = AngleToVector((frame/2)*2) * 2;
                        if (ai != DrillAI.Drill)
                        {
                            v2 = Vector2.Zero;
                        }
                        DrawBasic(spriteBatch, texture[42], Main.RoundVector(position+v+v2), new Rectangle(width * 6, 960, width, height), bodyangle, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7), c);
                        // Drilling adds tip effects (column 14) 38 pixels out each way, flipped on
                        // alternate frames; the main pass draws them in white and the afterimages
                        // draw them at half the afterimage offset.
                        if (ai == DrillAI.Drill)
                        {
                            if (i == 4)
                            {
                                c = Color.White;
                            }
                            else
                            {
                                v /= 2;
                            }
                            DrawBasic(spriteBatch, texture[42], Main.RoundVector(position + v + drilldirection*(38)), new Rectangle(width * 14, 960, width, height), bodyangle, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7), c, anime % 2 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                            DrawBasic(spriteBatch, texture[42], Main.RoundVector(position + v + drilldirection * (-38)), new Rectangle(width * 14, 960, width, height), bodyangle + MathHelper.Pi, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7), c, anime % 2 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally);
                        }
                    }
                
                }
        }


        public override void DrawInEditor(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Vector2 position, float size, Effect effect) {
            // Outside the level editor, the preview always faces the default upright angle.
            if (!editmode)
            {
                bodyangle = 0;
            }

            Color col = Color.White;
        int width = 64;
            int height= 64;

            // When the placement can be buried, the editor shows the drills at 80%, matching what
            // it will look like in play; StartInGround(false) only tests and restores the
            // position.
            float olddrillpercent = 1;
            if (StartInGround(false))
            {
                olddrillpercent = .8f;
            }

                DrawBasic(spriteBatch, texture[42], Main.RoundVector(position), new Microsoft.Xna.Framework.Rectangle(width * 1, 960, width, height), bodyangle, Vector2.One * size, col, SpriteEffects.None, new Vector2(32, 32 + 38 * olddrillpercent));
                DrawBasic(spriteBatch, texture[42], Main.RoundVector(position), new Microsoft.Xna.Framework.Rectangle(width * 1, 960, width, height), bodyangle + MathHelper.Pi, Vector2.One * size, col, SpriteEffects.None, new Vector2(32, 32 + 38 * olddrillpercent));
                        DrawBasic(spriteBatch, texture[42], Main.RoundVector(position), new Rectangle(width * 6, 960, width, height), bodyangle, Vector2.One * size, col);
        }

        public override string[] GetOptionStrings()
        {
            // The label order has to match SetOptionNum, which treats index n as straight up
            // turned by n eighths of a full turn.
            return new string[] { "Up", "Up-Right", "Right", "Down-Right", "Down", "Down-Left", "Left", "Up-Left" };
        }

        public override void SetOptionNum(int num)
        {
            // Skipped in the database view, so that preview keeps its default direction.
            if (inDatabase)
            {
                return;
            }
            base.SetOptionNum(num);

            drilldirection = RotateVectorAroundPoint(new Vector2(0, -1), Vector2.Zero, num * MathHelper.TwoPi / 8);

            if (IsLevelFlippedHorizontally())
            {
                drilldirection.X *= -1;
            }
            if (IsLevelFlippedVertically())
            {
                drilldirection.Y *= -1;
            }

            // Rounding noise from the rotation, e.g. a tiny nonzero X for the up and down options,
            // is snapped to 0, which Update's drilldirection.X == 0 check relies on.
            if (Math.Abs(drilldirection.X) < .1f)
            {
                drilldirection.X = 0;
            }
            if (Math.Abs(drilldirection.Y) < .1f)
            {
                drilldirection.Y = 0;
            }

            drillangle = AngleTo(Vector2.Zero, drilldirection);
            bodyangle = drillangle+MathHelper.PiOver2;
            bodyangle = MathHelper.WrapAngle(bodyangle);

            // Only real mission play buries the enemy at placement, which also sets its Pause
            // state and full spawn size.
            if (!editmode&&gamemode==GameMode.Mission)
            {
                StartInGround(true);
            }
        }

        public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
        {
            // Hits are ignored while buried unless damage is 65530 or more.
            if (nodamage && damage < 65530)
            {
                return DamageRet.Miss;
            }
            // A hit whose shottype is exactly the single value -6 is ignored unless the enemy is
            // drilling.
            if (ai != DrillAI.Drill && shottype.Length == 1 && shottype[0] == -6)
            {
                return DamageRet.Miss;
            }
            return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);

        }

        /// <summary>
        /// Steps backward against the drill direction, 2 pixels at a time, for up to 25 checks
        /// (offsets 0 to 48 pixels), looking for a point where the body is fully buried. With
        /// permanent set, the enemy stays there in Pause at full spawn size; otherwise, or on
        /// failure, position and direction are put back.
        /// </summary>
        public bool StartInGround(bool permanent)
        {
            Vector2 sdrilldirection= drilldirection;
            Vector2 sposition=position;

            // Editor positions are screen-relative, so the camera offset is added before the
            // terrain tests.
            if (Main.editmode)
            {
                position.X += Main.camera;
            }

            // Reversal is temporary; the saved direction is restored on every return path.
            drilldirection *= -1;

            for (int i = 0; i < 25; i++)
            {

                if (IsCompletelyInGround())
                {
                    if (!permanent)
                    {
                        position = sposition;
                        drilldirection = sdrilldirection;
                    }
                    else
                    {
                        ai = DrillAI.Pause;
                        aitimer = 0;
                        drilldirection = sdrilldirection;
                        spawnframe = 20;
                    }
                    return true;
                }
                position += drilldirection * 2;
            }
            position = sposition;
            drilldirection = sdrilldirection;
            return false;

        }
    }       
    
    
    
    
        public partial class JumboExchikke : Enemy {
            /// <summary>
            /// Variant-dependent boss; the variant also decides the texture and shot sets loaded in
            /// the constructor.
            /// </summary>
            private Texture2D tex;
            private float spawnanim = 0;
            private float movetimer;
            private float animation;
            private float angle;
            private int attacktimer;
            private bool attacking;
            private bool attacked;
            private int attacknum;
            private Vector2 movedir = Vector2.Zero;
            private ExType extype;
            private List<Particle> auraparticles = new List<Particle>();
            private Texture2D meteor;
            private int shottimer;
            private float shootangle;

            public JumboExchikke(int type, int subtype, Vector2 spawnposition, bool layer) {
                enemytype = type;

                // The requested position goes through FindSpawnPoint before use.
                position = FindSpawnPoint(spawnposition, true);

                // Type 0 always gives the Slave variant; type 1 or more picks one of the ExType
                // values 1 through 4 at random, since the upper bound of rand.Next is exclusive.
                extype = ExType.Slave;
                if (type >= 1) {
                    extype =(ExType)rand.Next(1,5);
                }

                typesub = (int)extype;

                
                if (extype == ExType.ElemFire) {
                    tex = Content.Load<Texture2D>("bosses/jumbo2");
                }
                else if (extype == ExType.ElemWater) {
                    tex = Content.Load<Texture2D>("bosses/jumbo3");
                }
                else if (extype == ExType.ElemWind) {
                    tex = Content.Load<Texture2D>("bosses/jumbo4");
                }
                else {
                    tex = Content.Load<Texture2D>("bosses/jumbo1");
                }

                // Spawns invincible with 600 hitpoints and keeps updating when off screen.
                invincible = true;
                processoffscreen = true;
                hitpoints = 600;
                isBoss = true;

                // A single collision circle of radius 0 at the center.
                collisionradius.Add(0);
                collisionoffset.Add(Vector2.Zero);

                // Slave uses one shot list; Shadow fills shot slots 0 to 2, with Divine Spirit
                // listed twice in slots 1 and 2; the elemental variants use a unique shot in slot
                // 0 and a two-entry index list in slot 1.
                if (extype == ExType.Slave) {
                    SetUpEndlessBossShot(new List<string> { "Homing Beam" }, 0, true);
                }
                else if (extype == ExType.Shadow) {
                    SetUpEndlessBossShot(new List<string> { "Dark Matter" }, 0, false);
                    SetUpEndlessBossShot(new List<string> { "Wicked Serpent", "Killer Sprocket", "Ballistic Gear", "Divine Spirit", "Divine Spirit", "Homing Beam" }, 1, false);
                    SetUpEndlessBossShot(new List<string> { "Wicked Serpent", "Killer Sprocket", "Ballistic Gear", "Divine Spirit", "Divine Spirit", "Homing Beam" }, 2, false);
                }
                else {
                    List<int> indices = new List<int>();
                    if (extype==ExType.ElemFire) {
                        indices = new List<int>() { brickwidth, 2};
                    }
                    if (extype == ExType.ElemWater) {
                        indices = new List<int> { 107, 4 };
                    }
                    if (extype == ExType.ElemWind) {
                        indices = new List<int> { 6, 9 };
                    }
                    // The meteor texture is loaded only for the fire variant outside Randomized
                    // mode.
                    if (!Randomized && extype == ExType.ElemFire)
                    {
                        meteor = Content.Load<Texture2D>("bosses\\krijylmeteor");
                    }

                    SetUpEndlessBossShotUnique(0);
                    SetUpEndlessBossShot(indices, 1, false, false);
                }

                if (extype == ExType.Shadow) {
                    ignorerandomcolor = true;
                }

                // Init runs before the boss is added to Main.enemies.
                Init();

                // With layer set the boss goes to the front of Main.enemies; otherwise it is
                // appended.
                if (layer) {
                    Main.enemies.Insert(0, this);
                }
                else {
                    Main.enemies.Add(this);
                }
            }
            public override void Init() {
                
                base.Init();
            }
            public override void InitBoss() {
                // A health bar is made only when no Hixant exists.
                if (!HixantExists()) {
                    CreateHealthBar("Jumbo Exchikke");
                }

                base.InitBoss();
            }
            public override string GetName() {
                return "Jumbo Exchikke";
            }
            public override string GetTitle() {
                return "The Two-Faced Orb of Death";
            }
            public override void Spawning() {
                // Spawning lasts 20 frames.
                spawnframe++;
                if (spawnframe >= 20) {
                    spawning = false;
                }
            }

            public float GetSize() {
                // Size grows from 0.125 to 0.7 with spawnanim; e.g. spawnanim 0.5 gives 0.4125.
                return MathHelper.Lerp(.125f,.7f,spawnanim);
            }

            public override void Death() {
                base.Death();
            }
            public override void DeSpawning() {
                // Leaving goes through the shared boss despawn.
                BossDespawning();
            }
        }
           }
}
