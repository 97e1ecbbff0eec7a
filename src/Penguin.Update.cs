/*
 * Runs one frame of a penguin enemy that slides and bounces through terrain, and of a larger
 * variant that can fire twin eye lasers. The update moves the penguin by probing a ring of terrain
 * points, reflecting its speed off walls or applying gravity or buoyancy. It then handles
 * knockback, player contact, elastic collisions with other penguins and kick damage to other
 * enemies, all scaled by a damage percent derived from speed. Sparkle particles, a floor push near
 * the bottom of the play area and base.Update follow. Laser penguins then carry eye positions,
 * beam particles and hit checks along with the body, run a repeating fire cycle through
 * lasertimer, and on one level also adjust music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Main : Game
    {
        public partial class Penguin : Enemy
        {
            public override void Update()
            {
                // Counts down each frame; while it is above zero the penguin-versus-penguin
                // collision pass below is skipped.
                if (disableinterpenguincollisiontime > 0)
                {
                    disableinterpenguincollisiontime--;
                }
                // Kept so the laser eye particles can later be shifted by how far the eyes moved
                // in world space this frame.
                Vector2 oldposition = position;
                // Built once per small penguin: three points at 0.7 of collisionradius[0], spread
                // 0.7 radians either side of the angle 1.57079637, with only the middle one
                // flagged in platformAdjustYpos.
                if (!setplatformcollision && !isBig)
                {
                    platformCollisionPoint = new Vector2[3];
                    for (int i = 0; i <= 2; i++)
                    {
                        platformCollisionPoint[i] = AngleToVector((float)(i - 1) * 0.7f + 1.57079637f) * (float)collisionradius[0] * 0.7f;
                    }
                    platformAdjustYpos = new bool[3];
                    platformAdjustYpos[1] = true;
                    setplatformcollision = true;
                }
                if (laserpenguin && lasertimer >= -0.2f)
                {
                    animspeed = MathHelper.Clamp(animspeed, -0.3f, 0.3f);
                }
                // The laser penguin's animation speed is fixed at 0.35 before lasertimer reaches 1
                // and at 0.25 from then on.
                if (laserpenguin)
                {
                    if (!(lasertimer >= 1f))
                    {
                        animspeed = 0.35f;
                    }
                    else
                    {
                        animspeed = 0.25f;
                    }
                }
                // The frame runs forward when facing matches movement direction and backward
                // otherwise, over a 30-frame cycle.
                if (direction == graphicdirection)
                {
                    frame += animspeed;
                }
                else
                {
                    frame -= animspeed;
                }
                // Brings a negative frame back into range before the modulo, e.g. -0.5 becomes
                // 29.5; the modulo then wraps 30.2 to 0.2.
                if (frame < 0f)
                {
                    frame += 30f;
                }
                frame %= 30f;
                inwall = false;
                List<Vector2> wallpoints = new List<Vector2>();
                bool reverseanim = false;
                // Probes 32 angles (step π/16), at distances 4, 8, 12 and so on while below 28 *
                // size. At size 1 that is six rings, 192 points, and each solid point is stored as
                // an offset from the penguin. While HixantSucking() is true no point is recorded,
                // so the penguin falls or floats instead of bouncing.
                for (float checkangle = 0f; checkangle < (float)Math.PI * 2f; checkangle += 0.19634955f)
                {
                    for (float checkdistance = 4f; checkdistance < 28f * size; checkdistance += 4f)
                    {
                        Vector2 checkdirection = AngleToVector(checkangle);
                        if (TerrainCheckCamera(position + checkdirection * checkdistance) && !HixantSucking())
                        {
                            wallpoints.Add(checkdirection * checkdistance);
                        }
                    }
                }
                // Speed before any bounce; it is used below as the magnitude of the reflected
                // velocity.
                speedmagnitude = (float)Math.Sqrt((double)(speed.X * speed.X + speed.Y * speed.Y));
                if (wallpoints.Count() > 0)
                {
                    // The angle of travel is taken from the incoming speed, then a new velocity of
                    // the same magnitude is built along reflectangle. That angle is derived from
                    // angle and the direction of the summed Bounce offsets, then damped by 5%.
                    angle = AngleTo(Vector2.Zero, speed);
                    speed = Vector2.Zero;
                    Vector2 bouncesum = default(Vector2);
                    foreach (Vector2 point in wallpoints)
                    {
                        bouncesum += Bounce(point);
                    }
                    float normalangle = AngleTo(Vector2.Zero, bouncesum);
                    float reflectangle = (float)(0.5 * (-2f * angle + 4f * normalangle + Math.PI) + Math.PI / 2.0);
                    speed += new Vector2((float)Math.Cos((double)reflectangle) * speedmagnitude, (float)Math.Sin((double)reflectangle) * speedmagnitude);
                    speed *= 0.95f;
                    // When the summed bounce direction points mostly upward (Y below -0.8), big
                    // penguins are pushed one pixel down, and small ones have their animation
                    // reversed later this frame.
                    if (AngleToVector(normalangle).Y < -0.8f)
                    {
                        if (isBig)
                        {
                            position.Y += 1f;
                        }
                        else
                        {
                            reverseanim = true;
                        }
                    }
                    Vector2 pushout = AngleToVector(AngleTo(Vector2.Zero, bouncesum));
                    position.X -= pushout.X;
                    speedmagnitude = (float)Math.Sqrt((double)(speed.X * speed.X + speed.Y * speed.Y));
                    // Stops drifting: any speed below about 0.447 (squared length 0.2) is zeroed.
                    if (DistanceSq(Vector2.Zero, speed) < 0.2f)
                    {
                        speed = Vector2.Zero;
                    }
                }
                else if (!IsUnderWater(position))
                {
                    speed.Y += 0.2f;
                }
                else
                {
                    speed.Y -= 0.2f;
                    speed *= 0.98f;
                }
                if (inwall)
                {
                    position = FindSpawnPoint(position);
                }
                // Knockback counts only above length 0.3. Big penguins add half of it to their
                // speed. Small ones take it as their new speed plus an upward kick of 3 and turn
                // to face along it. It is cleared so it applies once.
                if (DistanceSq(Vector2.Zero, knockback) > 0.09f)
                {
                    if (isBig)
                    {
                        speed += knockback / 2f;
                    }
                    else
                    {
                        speed = knockback;
                        speed.Y -= 3f;
                        graphicdirection = ((knockback.X < 0f) ? -1 : 1);
                    }
                    knockback = Vector2.Zero;
                }
                // Big penguins turn only while touching terrain or when hit this frame. A laser
                // penguin keeps its facing while lasertimer is at or above -0.2. Otherwise facing
                // follows horizontal speed past ±0.3.
                bool updatedirection = true;
                if (isBig && wallpoints.Count() == 0 && !hitthisframe)
                {
                    updatedirection = false;
                }
                if (laserpenguin && lasertimer >= -0.2f)
                {
                    updatedirection = false;
                }
                if (updatedirection)
                {
                    if (speed.X < -0.3f)
                    {
                        direction = -1;
                    }
                    else if (speed.X > 0.3f)
                    {
                        direction = 1;
                    }
                }
                // Animation speed grows with speed, e.g. speedmagnitude 5 gives 0.8. It is negated
                // for the upward-bounce case and cut to a third for big penguins.
                animspeed = 0.3f + speedmagnitude / 10f;
                if (reverseanim)
                {
                    animspeed *= -1f;
                }
                if (isBig)
                {
                    animspeed /= 3f;
                }
                // The id passed to the player collision is 5 only for a big penguin whose
                // damagepercent is above 0.65, and 0 otherwise. The contact radius is 30 * size,
                // minus 20 for big penguins.
                int id = 0;
                if ((double)damagepercent > 0.65 && isBig)
                {
                    id = 5;
                }
                int playercollision = Main.CollisionRadiusPlayer(position, (int)((float)30 * size) - (isBig ? 20 : 0), (float)id, this);
                // On a result of 2 the penguin rebounds straight away from the player at its own
                // speed. With id 0 the player is also thrown along the penguin-to-player direction
                // at 10 (horizontal part negated when the player faces left) and locked for 10
                // frames.
                if (playercollision == 2)
                {
                    Vector2 toplayer = AngleToVector(AngleTo(position, player.positioncenter()));
                    if (id == 0)
                    {
                        player.xspeed = toplayer.X * 10f;
                        if (player.direction < 0)
                        {
                            player.xspeed = 0f - player.xspeed;
                        }
                        player.yspeed = toplayer.Y * 10f;
                        player.forcefulljump = true;
                        player.lockedframes = 10;
                    }
                    speed = -toplayer * speedmagnitude;
                }
                // Damage ramps up with speed: small penguins start at 8 and are full at 13 (speed
                // 10 gives 0.4). Big penguins start at 5 and are full at 12. Only the speed before
                // any player rebound is used.
                if (isBig)
                {
                    damagepercent = MathHelper.Clamp((speedmagnitude - 5f) / 7f, 0f, 1f);
                }
                else
                {
                    damagepercent = MathHelper.Clamp((speedmagnitude - 8f) / 5f, 0f, 1f);
                }
                int collisioncount = 0;
                if (disableinterpenguincollisiontime == 0)
                {
                    // Only other Penguin instances are tested. The shotid comparison means each
                    // pair is resolved once per frame, by the penguin with the larger shotid. Size
                    // is halved for small penguins, so two size-1 small penguins collide under
                    // 19.5 apart.
                    foreach (Enemy enemy in Main.enemies)
                    {
                        if (GetType() == enemy.GetType())
                        {
                            Main.Penguin penguin = (Main.Penguin)enemy;
                            float mysize = size / 2f;
                            float othersize = penguin.size / 2f;
                            if (isBig)
                            {
                                mysize *= 2f;
                            }
                            if (penguin.isBig)
                            {
                                othersize *= 2f;
                            }
                            float averagesize = (mysize + othersize) / 2f;
                            if (this != enemy && DistanceSq(position, enemy.position) < 39f * averagesize * (39f * averagesize) && shotid > ((Main.Penguin)enemy).shotid)
                            {
                                Vector2 toother = AngleToVector(AngleTo(position, penguin.position));
                                // Both penguins are placed 40 * averagesize apart about their
                                // midpoint (20 for two small size-1 penguins). The equal-mass
                                // exchange then swaps their speeds along the line between them,
                                // with a 1.01 factor that adds a little energy.
                                position = (position + enemy.position) / 2f;
                                enemy.position = position + toother * (40f * averagesize / 2f);
                                position -= toother * (40f * averagesize / 2f);
                                float myspeed = Vector2.Dot(speed, toother);
                                float otherspeed = Vector2.Dot(enemy.speed, toother);
                                float impulse = 2f * (myspeed - otherspeed) / 2f;
                                speed -= impulse * toother * 1.01f;
                                enemy.speed += impulse * toother * 1.01f;
                                // Only from the fourth overlap resolved in one frame onward do
                                // both penguins take 2 damage, so a crowd wears itself down.
                                if (collisioncount > 2)
                                {
                                    enemy.Damage(position, 2, -1, new int[0]);
                                    Damage(position, 2, -1, new int[0]);
                                }
                                collisioncount++;
                            }
                        }
                    }
                }
                // A penguin moving fast enough to have any damage percent kicks other enemies
                // within 20 * size. Damage is 40 * damagepercent * size, a third of that for big
                // penguins, e.g. 16 at 0.4 and size 1. When it strikes a different enemy type,
                // both split half the speed: the penguin bounces back and the target is knocked
                // on.
                if (damagepercent > 0f)
                {
                    collisioninfo.Add("kick:1");
                    int kickdamage = (int)(40f * damagepercent * size);
                    if (isBig)
                    {
                        kickdamage /= 3;
                    }
                    if (Main.CollisionRadiusEnemy(position, (int)(20f * size), kickdamage, shotid, new int[1] { -4 }, false, 0f, Vector2.Zero, 0.5f, true, this, GetType()) != 0 && collidedid.GetType() != GetType())
                    {
                        Vector2 toenemy = AngleToVector(AngleTo(position, collidedid.position));
                        speed = -toenemy * speedmagnitude * 0.5f;
                        collidedid.knockback = toenemy * speedmagnitude * 0.5f;
                    }
                }
                hit = false;
                // Sparkles are spawned only on even values of penguinsparkle, so every other frame
                // while dangerous. Big penguins add one more particle at a random point 140 out
                // and fade to red. Small ones fade to blue, or orange with the Pumpkin cheat.
                if (damagepercent > 0f && penguinsparkle % 2 == 0)
                {
                    if (isBig)
                    {
                        new Particle(position + AngleToVector(Main.RandAngle()) * 140f, Vector2.Zero, 2, 1.8f * damagepercent + 0.2f, 0f, Color.White, Color.Blue, 0f, 30, Vector2.One, new Vector2(0f, 1f), frame * 0.20943952f * (float)graphicdirection, 3);
                    }
                    Color target = Color.Blue;
                    if (isBig)
                    {
                        target = Color.Red;
                    }
                    else if (Cheats.Active(Cheat.Pumpkin))
                    {
                        target = new Color(1f, 0.5f, 0f);
                    }
                    float rotation = AngleTo(Vector2.Zero, speed);
                    float sparklesize = Distance(Vector2.Zero, speed * 2f) / 30f;
                    new Particle(position, Vector2.Zero, 4, sparklesize, sparklesize, Color.White, target, 0f, isBig ? 30 : 10, new Vector2(1f, 0.2f + damagepercent / 3f * size), new Vector2(1f, 0f), rotation, 3);
                }
                penguinsparkle++;
                // Keeps the penguin moving: any horizontal speed under 1 is set to 1 in the facing
                // direction.
                if ((double)Math.Abs(speed.X) < 1.0 && direction < 0)
                {
                    speed.X = -1f;
                }
                if ((double)Math.Abs(speed.X) < 1.0 && direction > 0)
                {
                    speed.X = 1f;
                }
                // Splash size scales with vertical speed, e.g. speed.Y of 4.5 gives 1 and anything
                // up to 1.5 gives 0.
                splashsize = Math.Abs(speed.Y / 3f) - 0.5f;
                splashsize = MathHelper.Clamp(splashsize, 0f, 1f);
                // Near the bottom, the penguin is held at most 100 below playheight. Within 140 of
                // playheight it is pushed up in proportion to depth: at playheight - 40,
                // bottompush is 1 and the push of 0.2 cancels gravity. Upward speed beyond -15 is
                // eased back by 10% of the excess.
                if (Main.screenbottomthreshold <= 0)
                {
                    if ((double)position.Y > (double)playheight + 100.0)
                    {
                        position.Y = (float)playheight + 100f;
                    }
                    float bottompush = (position.Y - (float)(Main.playheight - 140)) / 100f;
                    if ((double)bottompush > 0.0)
                    {
                        diesfrombottom = false;
                        if (speed.Y < -15f)
                        {
                            speed.Y += (-15f - speed.Y) * 0.1f;
                        }
                        speed.Y -= bottompush / 5f;
                    }
                }
                if (isBig)
                {
                    acidimmune = true;
                }
                // base.Update runs after all of this frame's speed changes. The cutscene and laser
                // code below act on the result.
                base.Update();
                // In this cutscene the penguin is kept on screen: it is thrown back in from beyond
                // 50 past either side or 100 past the top or bottom. Each frame it has a 1 in 300
                // chance of a random new velocity.
                if (Cutscene.currentScene == "SavantPenguinError")
                {
                    if ((double)position.X < -50.0)
                    {
                        speed.X = 7f;
                    }
                    if ((double)position.X > (double)screenwidth + 50.0)
                    {
                        speed.X = -7f;
                    }
                    if ((double)position.Y > (double)cameray + (double)screenheight + 100.0)
                    {
                        speed.Y = -15f;
                        speed.X = Main.RandUnit() * 10f;
                    }
                    if ((double)position.Y < (double)cameray - 100.0)
                    {
                        speed.Y = 7f;
                        speed.X = Main.RandUnit() * 10f;
                    }
                    if (rand.Next(0, 300) == 0)
                    {
                        speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 10f;
                    }
                }
                if (laserpenguin)
                {
                    Vector2[] oldeyes = eyes;
                    Vector2[] oldeyeaims = eyeaims;
                    // One full animation cycle of 30 frames turns the eyes through a full circle
                    // about the body.
                    float eyerotation = frame * 3.14159274f * 2f / 30f;
                    eyes = new Vector2[2];
                    // Eye offsets and aim points are given for a left-facing sprite and mirrored
                    // in X when graphicdirection is positive. They are then rotated, and the aims
                    // are normalized into unit beam directions.
                    eyes[0] = new Vector2(-146f, -35f);
                    eyes[1] = new Vector2(-5f, -31f);
                    eyeaims = new Vector2[2];
                    eyeaims[0] = new Vector2(-168f, -33f);
                    eyeaims[1] = new Vector2(-286f, -112f);
                    for (int i = 0; i < 2; i++)
                    {
                        if ((float)graphicdirection > 0f)
                        {
                            eyes[i].X *= -1f;
                            eyeaims[i].X *= -1f;
                        }
                        eyes[i] = RotateVectorAroundPoint(eyes[i], Vector2.Zero, eyerotation);
                        eyeaims[i] = RotateVectorAroundPoint(eyeaims[i], Vector2.Zero, eyerotation);
                        eyeaims[i].Normalize();
                    }
                    // Particles already attached to an eye are shifted by that eye's world
                    // movement since last frame. Lists are walked backward so items flagged for
                    // deletion can be removed in place.
                    if (seteyes)
                    {
                        for (int i = movewitheye0.Count() - 1; i >= 0; i--)
                        {
                            if (movewitheye0[i].delete)
                            {
                                movewitheye0.RemoveAt(i);
                            }
                            else
                            {
                                movewitheye0[i].position += position + eyes[0] - (oldposition + oldeyes[0]);
                            }
                        }
                        for (int i = movewitheye1.Count() - 1; i >= 0; i--)
                        {
                            if (movewitheye1[i].delete)
                            {
                                movewitheye1.RemoveAt(i);
                            }
                            else
                            {
                                movewitheye1[i].position += position + eyes[1] - (oldposition + oldeyes[1]);
                            }
                        }
                        // Beam segments also turn about the eye by 80% of the change in aim angle,
                        // wrapped to ±π so a crossing of the angle seam does not spin them the
                        // long way.
                        float turnangle = AngleTo(Vector2.Zero, eyeaims[0]) - AngleTo(Vector2.Zero, oldeyeaims[0]);
                        turnangle = MathHelper.WrapAngle(turnangle) * 0.8f;
                        for (int i = movewitheye0sp.Count() - 1; i >= 0; i--)
                        {
                            if (movewitheye0sp[i].delete)
                            {
                                movewitheye0sp.RemoveAt(i);
                            }
                            else
                            {
                                movewitheye0sp[i].position += position + eyes[0] - (oldposition + oldeyes[0]);
                                movewitheye0sp[i].position = RotateVectorAroundPoint(movewitheye0sp[i].position, position + eyes[0], turnangle);
                                movewitheye0sp[i].position2 += position + eyes[0] - (oldposition + oldeyes[0]);
                                movewitheye0sp[i].position2 = RotateVectorAroundPoint(movewitheye0sp[i].position2, position + eyes[0], turnangle);
                            }
                        }
                        turnangle = AngleTo(Vector2.Zero, eyeaims[1]) - AngleTo(Vector2.Zero, oldeyeaims[1]);
                        turnangle = MathHelper.WrapAngle(turnangle) * 0.8f;
                        for (int i = movewitheye1sp.Count() - 1; i >= 0; i--)
                        {
                            if (movewitheye1sp[i].delete)
                            {
                                movewitheye1sp.RemoveAt(i);
                            }
                            else
                            {
                                movewitheye1sp[i].position += position + eyes[1] - (oldposition + oldeyes[1]);
                                movewitheye1sp[i].position = RotateVectorAroundPoint(movewitheye1sp[i].position, position + eyes[1], turnangle);
                                movewitheye1sp[i].position2 += position + eyes[1] - (oldposition + oldeyes[1]);
                                movewitheye1sp[i].position2 = RotateVectorAroundPoint(movewitheye1sp[i].position2, position + eyes[1], turnangle);
                            }
                        }
                    }
                    else
                    {
                        // First frame as a laser penguin: the attachment lists are created and
                        // maximum hit points are doubled and refilled. seteyes keeps this to a
                        // single run.
                        seteyes = true;
                        movewitheye0 = new List<Particle>();
                        movewitheye0sp = new List<ParticleSp>();
                        movewitheye1 = new List<Particle>();
                        movewitheye1sp = new List<ParticleSp>();
                        hitpointmax *= 2;
                        hitpoints = hitpointmax;
                    }
                    float oldlasertimer = lasertimer;
                    // Adds 1/60 per frame. The beams fire while lasertimer is at least 0; on
                    // reaching 1 it drops by 2 to -1, so 60 frames of firing alternate with 60
                    // frames of waiting.
                    lasertimer += 0.0166666675f;
                    if (lasertimer >= 0f)
                    {
                        // While firing, a penguin slower than 4 eases a twentieth of the way each
                        // frame toward a recoil opposite the two beam directions, with an extra
                        // upward pull of 1.
                        Vector2 recoil = (eyeaims[0] + eyeaims[1]) * -1.5f + new Vector2(0f, -1f);
                        if (DistanceSq(Vector2.Zero, speed) < 16f)
                        {
                            speed += (recoil - speed) / 20f;
                        }
                        // The firing sounds play only on the frame the timer crosses 0.
                        if (oldlasertimer < 0f)
                        {
                            Sound.Play("laser2", 1f, 0f, true, position);
                            Sound.Play("konthetlaser", 1f, 0f, true, position);
                        }
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                float particleangle = RandAngle();
                                Particle particle = new Particle(position + eyes[i], AngleToVector(particleangle) * 10f, 4, 0.5f, 1.5f, Color.Red, Color.White, 0f, 10, new Vector2(1f, 0.2f), new Vector2(1f, 0f), particleangle);
                                if (i == 0)
                                {
                                    movewitheye0.Add(particle);
                                }
                                else
                                {
                                    movewitheye1.Add(particle);
                                }
                            }
                            // The beam is traced in 3-pixel steps until terrain or maxlength,
                            // which grows as it fires: 100 at the start, 400 at lasertimer 0.5.
                            float laserlength = 0f;
                            float maxlength = 100f + lasertimer * 600f;
                            for (int j = 0; (float)j < maxlength; j += 3)
                            {
                                laserlength += 3f;
                                if (TerrainCheckCamera(position + eyes[i] + eyeaims[i] * laserlength))
                                {
                                    break;
                                }
                            }
                            // Each beam is drawn in two passes, a wide cyan one and a narrow blue
                            // one. Each pass is cut into 200-pixel pieces that run 50 past their
                            // slot, clamped to the beam end, e.g. a 450 beam gives pieces from 0,
                            // 200 and 400 ending at 250, 450 and 450.
                            for (int j = 0; j < 2; j++)
                            {
                                int segmentlength = 200;
                                for (int k = 0; (float)k < laserlength; k += segmentlength)
                                {
                                    ParticleSp particleSp = new ParticleSp(ParticleSpType.PlasmaWind);
                                    particleSp.position = eyes[i] + position + eyeaims[i] * (float)k;
                                    particleSp.position2 = eyes[i] + position + eyeaims[i] * Math.Min((float)(k + segmentlength + 50), laserlength);
                                    particleSp.deletetime = 2;
                                    particleSp.deletespeed *= 4f;
                                    particleSp.endparticle = false;
                                    if (j == 0)
                                    {
                                        particleSp.laserwidth *= 1.5f;
                                        particleSp.colortarget = new Color(0, 255, 255);
                                    }
                                    else
                                    {
                                        particleSp.laserwidth *= 0.3f;
                                        particleSp.colortarget = new Color(0, 0, 255);
                                    }
                                    particleSp.wrap = false;
                                    if (i == 0)
                                    {
                                        movewitheye0sp.Add(particleSp);
                                    }
                                    else
                                    {
                                        movewitheye1sp.Add(particleSp);
                                    }
                                }
                            }
                            // Damage is checked every 15 pixels along the beam, against the player
                            // and against other enemy types.
                            for (int j = 0; (float)j < laserlength; j += 15)
                            {
                                Main.CollisionRadiusPlayer(eyes[i] + position + eyeaims[i] * (float)j, 10, 15f, this);
                                Main.CollisionRadiusEnemy(eyes[i] + position + eyeaims[i] * (float)j, 10, 15, shotid, new int[1] { -4 }, true, 0f, eyeaims[0], 0.5f, true, this, GetType());
                            }
                            // The impact point jitters by up to 5 pixels each frame and gets two
                            // short glow particles plus a wider 40-radius hit check.
                            Vector2 laserend = position + eyes[i] + eyeaims[i] * laserlength + Main.AngleToVector(Main.RandAngle()) * 5f;
                            Particle glow = new Particle(laserend, Vector2.Zero, -1, 1f, 5f, new Color(255, 0, 0), new Color(255, 0, 0, 0), 0f, 4);
                            glow.rect = new Rectangle(961, 449, 62, 62);
                            glow.Update();
                            glow = new Particle(laserend, Vector2.Zero, -1, 1f, 3f, new Color(255, 255, 255), new Color(255, 255, 0, 0), 0f, 4);
                            glow.rect = new Rectangle(961, 449, 62, 62);
                            glow.Update();
                            Main.CollisionRadiusPlayer(laserend, 40, 15f, this);
                            Main.CollisionRadiusEnemy(laserend, 40, brickheight, shotid, new int[1] { -4 }, true, 0f, eyeaims[0], 0.5f, true, this, GetType());
                            if ((base.frame % 3 == 0 && base.frame / 3 % 2 == i))
                            {
                                Sound.Play("explode2", 1f, Main.RandUnit() * 0.2f, true, laserend);
                            }
                        }
                        if (lasertimer >= 1f)
                        {
                            lasertimer -= 2f;
                        }
                    }
                    // On this level the big laser penguin starts its music once it is below 600
                    // and the player is alive. Fade levels are capped at 0.85 and pitch follows
                    // the fade, reaching 1/12 at 0.85.
                    if (isBig && laserpenguin && Main.IsLevel(Main.mission, "UnleashthePenguin") && !SoundTest.soundlocked)
                    {
                        if (position.Y > 600f && player.alive)
                        {
                            Main.Penguin.sawlaserpenguin = true;
                            Sound.MusicPlay(5, 3, 120, true, 120);
                        }
                        if (Main.musicfadepercent[2] > 0.85f)
                        {
                            Main.musicfadepercent[2] = 0.85f;
                            Main.musicfade[2] = false;
                        }
                        if (Main.musicfadepercent[2] > Main.musicfadepercent[1])
                        {
                            if (Main.musicfadepercent[1] > 0.85f)
                            {
                                Main.musicfadepercent[1] = 0.85f;
                            }
                            Main.musicfadepercent[1] = Main.musicfadepercent[2];
                            Main.musicfade[1] = false;
                        }
                        if (!player.alive && Main.musictrack == 2)
                        {
                            Sound.MusicPlay(5, 2, 120, true, 120);
                        }
                        Sound.musicpitch = Main.musicfadepercent[2] * (1f / 0.85f) / 12f;
                    }
                }
            }
        }
    }
}
