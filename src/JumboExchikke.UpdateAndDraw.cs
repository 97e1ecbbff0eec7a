/*
 * Runs the JumboExchikke boss each frame and draws it. Update fades it in over about 60 frames,
 * then loops between stepping toward the nearest player and attacking; the attack is chosen by
 * attacknum modulo the number of boss shots. Depending on extype, the attack is an element attack,
 * a homing ring or a spread of shots. Per-frame state (movetimer, attacktimer, shottimer,
 * attacking and attacked) carries the loop from phase to phase. Update also places two collision
 * circles and spawns aura particles that are dragged along with the body. Draw turns the same
 * animation and angle values into a sprite-sheet cell, with orbiting copies for the Shadow type.
 * The remaining overrides report components and attack names by extype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class JumboExchikke : Enemy
        {
            enum ExType { Slave, ElemFire, ElemWater, ElemWind, Shadow }

            public override void Update()
            {
                // Aura radius follows the current size, seven units per size unit.
                aurasize = GetSize() * 7;

                // Adds one sixtieth per update, so the fade-in takes 60 updates before it clamps
                // at 1.
                spawnanim += 1/60f;
                if (spawnanim > 1)
                {
                    spawnanim = 1;
                    invincible = false; //yeah make me vulnerable
                }

                // Speed is cleared each frame and set again only in the moving branch, so the boss
                // stands still while attacking.
                speed = Vector2.Zero;

                // Shots and charge effects start 225 units above the body, scaled by size: at size
                // 2 that is 450 above.
                Vector2 bullspawnpos = new Vector2(0, -225)*GetSize() + position;

                if (attacking)
                {
                    // Eases animation and angle back toward zero, closing one twelfth of the
                    // remaining gap each frame.
                    animation +=  (0 - animation)/12;
                    angle += (0 - angle)/12;

                    if (!attacked)
                    {
                        // On entry movetimer is still 1 from the last move step, so this gives a
                        // wind-up of 60 frames before the first shot frame.
                        movetimer -= 1/60f;

                        if (movetimer <= 0)
                        {
                            // shottimer is 0 only on the first firing frame of each attack, so
                            // this colour burst plays once per attack: red by default, blue for
                            // water, green for wind.
                            if (shottimer == 0)
                            {
                                Color tempcol2 = new Color(255, 0, 0, 0);

                                if (extype == ExType.ElemWater)
                                {
                                    tempcol2 = new Color(0, 0, 255, 0);
                                }
                                if (extype == ExType.ElemWind)
                                {
                                    tempcol2 = new Color(0, 255, 0, 0);
                                }


                                for (int i = 0; i < 10; i ++)
                                {
                                    new Particle(bullspawnpos, Vector2.Zero, 3, 0, 2 + i, Color.White, tempcol2, RandUnit()*5, rand.Next(10, 20), Vector2.One, new Vector2(1, 1+RandUnit()*0.5f), RandAngle());
                                }
                            }

                            bool done = true;

                            // Pinning movetimer to 0 means the recovery branch later counts down
                            // from zero.
                            movetimer = 0;

                            // Cycles through the shot slots: with 3 shots, attacknum 4 uses slot
                            // 1.
                            int shotatk = attacknum%bossshotids.Count();

                            if (IsRandomShotThisOne(shotatk, "Unique")) //element attacks
                            {
                                if (extype == ExType.ElemFire)
                                {
                                    shottimer ++;

                                    // Fire fires twice: at shottimer 1 and again when shottimer
                                    // equals brickheight.
                                    if (shottimer == 1 || shottimer == brickheight)
                                    {
                                        shootangle = AngleTo(bullspawnpos, GetNearestPlayer(position));

                                        InvertExplosion(0.5f, 20);

                                        Sound.Play("shot4", 1, 0, true, position);
                                        Sound.Play("konthetlaser", 1, 0, true, position);

                                        new ExchikkeMeteor(meteor, bullspawnpos, AngleToVector(shootangle)*5 + new Vector2(0, -1.5f), new Vector2(0, 0.05f), true, this);
                                        float tempang = shootangle + RandAngle();

                                        // enemytype boulders are spread evenly around a random
                                        // offset angle, so type 3 puts them a third of a turn
                                        // apart; type 0 skips the loop, so no division by zero
                                        // happens.
                                        for (int i = enemytype; i > 0; i --)
                                        {
                                            ExchikkeBoulder boulder = new ExchikkeBoulder(bullspawnpos, AngleToVector(shootangle)*3+AngleToVector(tempang)*1.5f + new Vector2(0, -3), this);

                                            boulder.acceleration = new Vector2(0, 0.05f);

                                            tempang += MathHelper.TwoPi/enemytype;
                                        }
                                    }

                                    // Holds the attack open until shottimer reaches 80, which
                                    // takes 80 frames.
                                    if (shottimer < 80)
                                    {
                                        done = false;
                                    }
                                }
                                if (extype == ExType.ElemWater)
                                {
                                    shootangle = AngleTo(bullspawnpos, GetNearestPlayer(position));

                                    if (shottimer == 0)
                                    {
                                        // One orb is sent toward the point 350 units along the aim
                                        // line, created on the first frame only.
                                        new ExchikkeFrozenOrb(bullspawnpos, bullspawnpos + AngleToVector(shootangle)*350, 24, this);
                                    }
                                    shottimer ++;

                                    if (shottimer < 80)
                                    {
                                        done = false;
                                    }
                                }
                                if (extype == ExType.ElemWind)
                                {
                                    shootangle = AngleTo(bullspawnpos, GetNearestPlayer(position));

                                    if (shottimer == 0)
                                    {
                                        ExchikkeTornado tornado = new ExchikkeTornado(1, bullspawnpos, AngleToVector(AngleTo(bullspawnpos, GetNearestPlayer(position)))*7, this, false);
                                        tornado.super = true;

                                        // Lifetime in frames equals the distance to the player at
                                        // launch divided by the speed of 7: a player 350 units
                                        // away gives 50 frames.
                                        tornado.explodeframes = (int)(Distance(bullspawnpos, GetNearestPlayer(position))/Distance(Vector2.Zero, tornado.speed));

                                        InvertExplosion(0.4f, 20);

                                        Sound.Play("shot4", 1, 0, true, position);
                                        Sound.Play("konthetlaser", 1, 0, true, position);
                                    }
                                    shottimer ++;

                                    // Wind finishes after 40 frames, half as long as fire and
                                    // water.
                                    if (shottimer < 40)
                                    {
                                        done = false;
                                    }
                                }
                            }
                            else if (IsRandomShotThisOne(shotatk, "Homing Beam"))
                            {
                                Sound.Play("shot2", 1, -0.5f, true, position);
                                Sound.Play("shot2", 1, -1, true, position);
                                Sound.Play("shot2", 1, 0.5f, true, position);

                                // Ring count grows with enemytype: type 2 gives 5 + 8 = 13 shots
                                // spaced evenly after a random rotation.
                                int ringshots = 5 + enemytype*4;

                                float tempang = RandAngle();

                                for (int i = 0; i < ringshots; i ++)
                                {
                                    ExchikkeHomingShot temps = new ExchikkeHomingShot(0, bullspawnpos, AngleToVector(i*MathHelper.Pi*2/ringshots+tempang)*4, this, false);
                                    temps.passthroughwalls = true;

                                    // Each shot gets its own negative starting timer, so the ring
                                    // does not act in unison.
                                    temps.timer = -rand.Next(40, brickheight);
                                }
                            }
                            else //shotgun
                            {
                                // Spread of 2 + 2*enemytype shots aimed from the spawn point at
                                // the nearest player; it finishes in one frame because done stays
                                // true.
                                PandemoniumShot(shotatk, 2 + enemytype*2, bullspawnpos, AngleTo(bullspawnpos, GetNearestPlayer(bullspawnpos)), true, true, NewShotID());
                            }

                            // Only a finished attack advances attacknum, so element attacks keep
                            // running here frame after frame until their shottimer limit.
                            if (done)
                            {
                                attacknum ++;
                                attacked = true;
                            }
                        }
                    }
                    else
                    {
                        // Recovery counts down twice as fast as the wind-up: from 0 it passes -1
                        // after about 31 frames, but it ends only once donewithrandomshots is also
                        // set.
                        movetimer -= 1/30f;

                        if (movetimer < -1 && donewithrandomshots)
                        {
                            attacking = false;
                            attacktimer = 0;
                            shottimer = 0;
                        }
                    }
                }
                else if (spawnanim == 1) //moving
                {
                    // Step length by enemytype: 90 frames for type 0, 70 for type 1 and 50 for all
                    // others.
                    if (enemytype == 0)
                    {
                        movetimer -= 1/90f;
                    }
                    else if (enemytype == 1)
                    {
                        movetimer -= 1/70f;
                    }
                    else
                    {
                        movetimer -= 1/50f;
                    }

                    if (movetimer <= 0)
                    {
                        // Vertical aim uses a point 100*size above the body, not its centre.
                        float playery = position.Y - GetSize()*100;

                        movetimer = 1;
                        Vector2 plrpos = GetNearestPlayer(position);

                        // Horizontal direction is only -1, 0 or 1; vertical is the height gap over
                        // 200, clamped, so a player 100 units below the reference point gives 0.5.
                        movedir.X = Math.Sign(plrpos.X - position.X);

                        movedir.Y = MathHelper.Clamp((plrpos.Y - playery)/200, -1, 1);

                        attacktimer ++;

                        int attackdelay = 2;

                        if (enemytype == 0)
                        {
                            attackdelay = 3;
                        }

                        // attacktimer rises once per step and resets after each attack, so type 0
                        // makes three moving steps before attacking and the other types make two.
                        if (attacktimer > attackdelay)
                        {
                            attacking = true;
                            attacked = false;

                            Color tempcol2 = new Color(255, 0, 0, 0);

                            if (extype == ExType.ElemWater)
                            {
                                tempcol2 = new Color(0, 0, 255, 0);
                            }
                            if (extype == ExType.ElemWind)
                            {
                                tempcol2 = new Color(0, 255, 0, 0);
                            }

                            // The charge flash keeps the element colour only when the next slot is
                            // 0 or Randomized is set; otherwise it is transparent white.
                            if (attacknum%bossshotids.Count() != 0 && !Randomized)
                            {
                                tempcol2 = Color.TransparentWhite;
                            }

                            for (int i = 0; i < 10; i ++)
                            {
                                new Particle(bullspawnpos, Vector2.Zero, 3, 2 + i, 0, tempcol2, new Color(Color.Lerp(tempcol2, Color.White, 0.4f), 0.8f), RandUnit()*5, brickheight, new Vector2(1, 1+RandUnit()*0.5f), Vector2.One, RandAngle());
                                new Particle(bullspawnpos, Vector2.Zero, 4, 2 + i*2, 0, Color.White, Color.Lerp(tempcol2, Color.White, 0.4f), RandUnit()*2, brickheight, new Vector2(1, 0), new Vector2(1, 0.03f), RandAngle());
                            }
                        }
                    }

                    if (!attacking)
                    {
                        // Speed fades linearly over the step as movetimer drops: movedir (1, 0.5)
                        // at movetimer 0.5 gives (1.5, 0.25).
                        speed = movedir*new Vector2(3, 1)*movetimer;

                        animation += (movedir.X - animation)/20;

                        // Tilt toward movedir.Y*movedir.X*0.2, so rising while moving right and
                        // falling while moving left lean the same way.
                        angle += (movedir.Y*movedir.X*0.2f - angle)/15;
                    }
                }

                // Circle 0 is the body at the origin; circle 1 is a smaller head whose offset is
                // rotated by angle and slides with animation: (0, -200) at rest and (50, -170) at
                // animation 1, both times size.
                collisionradius[0] = (int)(140*GetSize());

                collisionradius[1] = (int)(50*GetSize());
                collisionoffset[1] = RotateVectorAroundPoint(new Vector2(animation*50, -170 - (1 - Math.Abs(animation))*30), Vector2.Zero, angle)*GetSize();

                // Contact damage starts only after spawnanim passes 0.9, about frame 55 of the
                // fade-in.
                if (spawnanim > 0.9f)
                {
                    if (extype == ExType.Shadow)
                    {
                        // The shadow tag is added separately before each of the two contact
                        // checks.
                        collisioninfo.Add("shadow:1");
                    }
                    CollisionRadiusPlayer(position, (int)(140*GetSize()), 10, this);

                    if (extype == ExType.Shadow)
                    {
                        collisioninfo.Add("shadow:1");
                    }
                    CollisionRadiusPlayer(position + collisionoffset[1], (int)(50*GetSize()), 10, this);
                }

                // Shadow aura every fifth frame, with a random hue when Randomized is set and
                // plain red otherwise.
                if (frame%5 == 0)
                {
                    if (extype == ExType.Shadow)
                    {
                        Color tempcol2;

                        if (Randomized)
                        {
                            tempcol2 = HSV(GetRandomHue(), 1, 1, 1);
                        }
                        else
                        {
                            tempcol2 = Color.Red;
                        }

                        Particle temppart = new Particle(position, Vector2.Zero, 11, GetSize()*15, GetSize()*3, tempcol2, new Color(tempcol2, 0), 0, 50, new Vector2(0, 1), new Vector2(1, 1), RandAngle(), 5);

                        auraparticles.Add(temppart);
                    }
                }
                if (frame%2 == 0)
                {
                    if (extype == ExType.ElemWind)
                    {
                        Color tempcol2 = new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble());

                        float tornadoangle = rand.Next(0, 2)*2-1;

                        tornadoangle *= MathHelper.Pi/4;
                        tornadoangle = frame;

                        ParticleTornado tempp2 = new ParticleTornado(position, tornadoangle, brickheight, GetSize()*3, tempcol2);
                        tempp2.particlewidth *= 3;
                        tempp2.spinwidth = 0.75f;
                        // The tornado is moved from Main.particles to Main.particlesunder and kept
                        // in auraparticles so it can be dragged along with the body.
                        Main.particles.Remove(tempp2);
                        Main.particlesunder.Add(tempp2);

                        auraparticles.Add(tempp2);
                    }
                }
                if (frame%5 == 0)
                {
                    if (extype == ExType.ElemFire || extype == ExType.ElemWater)
                    {
                        Vector2 tempspeed = AngleToVector(RandAngle())*3;

                        // Fire spawns two particles every fifth frame and water spawns one; the
                        // particles in a batch share one random velocity.
                        int particlecount = 1;
                        if (extype == ExType.ElemFire)
                        {
                            particlecount = 2;
                        }

                        for (int i = 0; i < particlecount; i ++)
                        {
                            ParticleSp temppart;
                            if (extype == ExType.ElemFire)
                            {
                                temppart = new ParticleSp(ParticleSpType.Fire);
                                temppart.color = new Color(1, 1, 1, 0.5f);
                            }
                            else
                            {
                                temppart = new ParticleSp(ParticleSpType.Water);
                            }
                            temppart.position = position;
                            temppart.scale = new Vector2(GetSize()*12);
                            temppart.deletetime = 2;
                            temppart.angle = RandAngle();
                            temppart.rotationspeed = RandUnit()*2;
                            temppart.speed = tempspeed;
                            temppart.layer = 0;

                            auraparticles.Add(temppart);
                        }
                    }
                }

                base.Update();

                if (!Main.loopvertically)
                {
                    // Unless the field loops vertically, the body is kept 100*size inside the top
                    // and bottom of the play height, after base.Update has moved it.
                    position.Y = MathHelper.Clamp(position.Y, 100*GetSize(), playheight - 100*GetSize());
                }

                // Walks backwards so RemoveAt does not skip entries; live particles move by this
                // frame's speed so the aura stays with the body, tornadoes through centerpos.
                for (int i = auraparticles.Count() - 1; i >= 0; i --)
                {
                    if (auraparticles[i].delete)
                    {
                        auraparticles.RemoveAt(i);
                    }
                    else if (auraparticles[i] is ParticleTornado)
                    {
                        (auraparticles[i] as ParticleTornado).centerpos += speed;
                    }
                    else
                    {
                        auraparticles[i].position += speed;
                    }
                }
            }

            public override void Delete()
            {
                base.Delete();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                Vector2 tempanim;

                // Spawn stretch: scale is (finalsize/20, 8 - 7*finalsize/20) times size, so
                // spawnframe 0 gives a tall sliver (0, 8), 10 gives (0.5, 4.5) and 20 or more
                // gives (1, 1).
                int finalsize = spawnframe;
                if (finalsize > 20)
                {
                    finalsize = 20;
                }

                // Passes 4 down to 1 run only for Shadow and draw orbiting copies; pass 0 draws
                // the main body last, on top.
                for (int i = 4; i >= 0; i --)
                {
                    if (i <= 0 || extype == ExType.Shadow)
                    {
                        // A small wobble of radius 3 applies only while spawnanim is strictly
                        // between 0 and 1.
                        tempanim = AngleToVector(frame*2)*3;
                        if (spawnanim == 0 || spawnanim == 1)
                        {
                            tempanim = Vector2.Zero;
                        }

                        Color tempcolor = GetDefaultColor();

                        if (i > 0)
                        {
                            // Copies sit a quarter turn apart at radius 12*size and spin at rates
                            // set by 8 - i²/3: 7.67 for i = 1 and 2.67 for i = 4, so higher copies
                            // turn faster.
                            tempanim += AngleToVector(i*MathHelper.Pi*2/4 + (frame+spawnframe)/(8-i*i/3f))*(GetSize()*12);

                            if (Randomized)
                            {
                                tempcolor = HSV(GetRandomHue(), 1, 1,  0);
                            }
                            else
                            {
                                tempcolor = new Color(255, 0, 0, 0);
                            }
                        }
                        else if (extype == ExType.Shadow)
                        {
                            // The Shadow body's tint moves from transparent black toward
                            // transparent white as damagecolor rises toward 512.
                            tempcolor = Color.Lerp(Color.TransparentBlack, Color.TransparentWhite, (float)(damagecolor)/512);
                        }



                        Vector2 tempscale = new Vector2((float)finalsize/20, 8 - (float)finalsize/20*7)*GetSize();

                        // Chooses one of four 512x512 cells in a two-column sheet: tempx 3
                        // (animation 0) is the front pose and 0 is full profile; tempx 1 maps to
                        // cell (512, 0).
                        int tempx = (int)Math.Round(3 - Math.Abs(animation)*3);

                        // During fade-in, eight dark copies circle the body at radius 1 -
                        // spawnanim, shrinking to nothing as the fade completes.
                        if (spawnanim < 1 && extype != ExType.Shadow && !Randomized)
                        {
                            for (int j = 0; j < 8; j ++)
                            {
                                DrawBasic(spriteBatch, tex, RoundVector(position + AngleToVector(j*MathHelper.Pi*2/8)*(1-spawnanim) + tempanim), new Rectangle(tempx%2*512, tempx/2*512, 512, 512), angle, tempscale, Color.TransparentBlack, tempx < 3 && animation > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(256, 286));
                            }
                        }
                        DrawBasic(spriteBatch, tex, RoundVector(position + tempanim), new Rectangle(tempx%2*512, tempx/2*512, 512, 512), angle, tempscale, tempcolor, tempx < 3 && animation > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(256, 286));
                    }
                }
            }


            public override int[,] GetComponentTypes()
            {
                // The Fire, Water, Wind and Shadow types each have their own component row; Slave
                // falls through to the default.
                if (extype == ExType.ElemFire)
                {
                    return new int[,]{{16, 0, 0}};
                }
                if (extype == ExType.ElemWater)
                {
                    return new int[,]{{16, 1, 0}};
                }
                if (extype == ExType.ElemWind)
                {
                    return new int[,]{{16, 2, 0}};
                }
                if (extype == ExType.Shadow)
                {
                    return new int[,]{{0, 4, 0}};
                }
                return new int[,]{{1, 0, 0}};
            }

            public override string[] GetAttackNames()
            {
                // Labels are shot indices as strings; any count other than 2 or 3, including 0,
                // gets the single label "0".
                if (bossshotids.Count() == 3)
                {
                    return new string[]{"0", "1", "2"};
                }
                else if (bossshotids.Count() == 2)
                {
                    return new string[]{"0", "1"};
                }
                else
                {
                    return new string[]{"0"};
                }
            }

            public override string GetUniqueAttackName()
            {
                // Only the three element types have a named unique attack; Slave and Shadow fall
                // through to the final return.
                if (extype == ExType.ElemFire)
                {
                    return "Meteor Mash";
                }
                if (extype == ExType.ElemWater)
                {
                    return "Cryosphere";
                }
                if (extype == ExType.ElemWind)
                {
                    return "Distortion Twister";
                }
                return "";
            }
        }
    }
}
