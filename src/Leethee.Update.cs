/*
 * Runs one frame of a walking enemy: it advances the animation, runs a guard state that can return
 * hits as shots, and pushes the body out of terrain one pixel at a time. It then takes exactly one
 * behavior branch: relocate after getting stuck, fire a four-beam laser, charge that laser, or the
 * normal walk, jump, provoke and shoot cycle. enemytype and version select variant behavior
 * throughout: lightning flicker, prism mirror, plasma wind and laser strength. State carried
 * between frames drives the sequence; for example timeuntillaser counts down into a charge phase
 * at 120, the laser starts at 0 and runs for lasertimer frames, and then timeuntillaser is
 * refilled. Knockback and underwater damping wrap the call to base.Update, and an energy burst
 * fires whenever totalenergy reaches 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
namespace kitty
{
    public partial class Main : Game
    {
        public partial class Leethee : Enemy
        {
            public override void Update()
            {
                // rest is not reassigned anywhere in this method, so each version-3 test that
                // reads it takes its rest side: the mirror and aura path rather than the guard
                // path.
                var rest = true;
                // Collects this frame's terrain pushes so that the prism hue, the airborne wire
                // move and similar later uses see only corrections made in this update.
                movementthisframe = Vector2.Zero;
                // Underwater the timer advances only on even frames, which halves animation speed;
                // with timermax 2 a frame changes every 2 updates on land and every 4 underwater.
                if (!underwater || frame % 2 == 0)
                {
                    animtimer++;
                }
                if (animtimer >= timermax)
                {
                    animframe++;
                    // Footstep sounds are tied to fixed frames of animation 1, the one set while
                    // travelling and while firing the laser, so they stay in step with the cycle
                    // at any timermax.
                    if (animationnum == 1 && animframe == 10)
                    {
                        Sound.Play("yolomowalk", 0.15f, 0.97f, true, position);
                    }
                    if (animationnum == 1 && animframe == 19)
                    {
                        Sound.Play("yolomowalk", 0.15f, 1f, true, position);
                    }
                    if (animationnum == 10 && animframe == 1)
                    {
                        Sound.Play("yolomowalkdouble", 0.15f, 1f, true, position);
                    }
                    // maxanimframe gives each animation's length and nextanim chains it to the one
                    // that follows. Finishing animation 5 negates gravity, which mirrors every
                    // gravity-scaled offset, check and speed in the rest of this method.
                    if (animframe >= maxanimframe[animationnum])
                    {
                        if (animationnum == 5)
                        {
                            gravity = -gravity;
                        }
                        animationnum = nextanim[animationnum];
                        animframe = 0;
                        // Each chained animation starts at the default pace of one frame per 2
                        // updates, dropping any slower or faster pace set for the previous one.
                        timermax = 2;
                    }
                    animtimer = 0;
                }

                // guardmax drains by 1/300 per frame at all times. While guarding it also gains
                // 1/150, a net rise of 1/300, so 300 guarding frames reach 1. It is then set to 2
                // and cannotguard is raised. From 2 it needs 600 frames to drain below 0, which is
                // the only place cannotguard is cleared again.
                guardmax -= 0.0033333334f;
                if (guardmax < 0f)
                {
                    cannotguard = false;
                    guardmax = 0f;
                }
                // Guard state: defense is pushed very high and any incoming hit is handled by the
                // reflect logic below instead of normal damage.
                if (guardtimer > 0)
                {
                    guardmax += 0.006666667f;
                    if (guardmax >= 1f)
                    {
                        cannotguard = true;
                        guardmax = 2f;
                    }
                    // Every 5 frames a ring of six particles is drawn 60 degrees apart at radius
                    // 50. Their size is the 60-degree chord: 2·50·sin(30°) = 50, times 0.68 = 34,
                    // divided by 32 gives about 1.06. Each particle moves inward at 50·0.6/15 = 2
                    // per frame for 15 frames, so it ends at radius 20, which matches endscale
                    // 0.4.
                    if (frame % 5 == 0)
                    {
                        var ringangle = 0f;
                        var thinscale = 0.07f;
                        var ringradius = 50f;
                        var endscale = 0.4f;
                        var color = new Color((byte)rand.Next(100, 200), (byte)rand.Next(150, 255), 255);
                        for (int i = 0; i < 6; i++)
                        {
                            var particlesize = 2f * ringradius * (float)Math.Sin(0.5235987755982988);
                            particlesize *= 0.68f;
                            particlesize /= 32f;
                            var particle = new Particle(position + AngleToVector(ringangle) * ringradius, -AngleToVector(ringangle) * ringradius * (1f - endscale) / 15f, 5, particlesize, particlesize, color, color, 0f, 15, new Vector2(thinscale, 1f), new Vector2(thinscale, endscale), ringangle);
                            particle.draw = true;
                            ringangle += 1.0471976f;
                        }
                    }
                    guardtimer--;
                    defense = 1000;
                    // fullhitdamage above zero means a hit landed this frame. The return only
                    // happens when hitdamage is 0 and no Hixant exists, but the hit is consumed
                    // either way.
                    if (fullhitdamage > 0)
                    {
                        if (hitdamage == 0 && !HixantExists())
                        {
                            new ParticleGuard(position + AngleToVector(RandAngle()) * RandUnit() * 20f, 1f, ParticleGuard.PType.Reflect);
                            var launchdir = Vector2.Zero;
                            // The reflect count is (damage − 3) / 3, truncated, with a floor of 1.
                            // For example 12 damage gives 3 shots, while 5 damage gives 0.67,
                            // truncated to 0 and raised to 1.
                            var shotcount = (int)((fullhitdamage - 3) / 3f);
                            if (shotcount < 1)
                            {
                                shotcount = 1;
                            }
                            if (Enemy.Randomized)
                            {
                                // In randomized mode the reflection is a single pandemonium shot
                                // whose strength is shotcount-1, instead of shotcount separate shots.
                                PandemoniumShot(1, shotcount - 1, position, AngleTo(Vector2.Zero, hitfrom) + (float)(rand.NextDouble() - 0.5), true);
                            }
                            else
                            {
                                for (var j = 0; j < shotcount; j++)
                                {
                                    // Each returned shot heads along the hitfrom direction with up
                                    // to ±0.5 rad of random spread. It spawns 20 px out from the
                                    // body and moves at a random speed between 2 and 6.
                                    var returnangle = AngleTo(Vector2.Zero, hitfrom) + (float)(rand.NextDouble() - 0.5);
                                    launchdir = new Vector2((float)Math.Cos(returnangle), (float)Math.Sin(returnangle));
                                    new LeetheeShot(1, position + launchdir * 20f, launchdir * (float)(rand.NextDouble() * 4.0 + 2.0), this);
                                }
                            }
                            // Recoil sets speed along hitfrom with half of gravity added to the Y
                            // part, scaled by damage / 1.5; a 12-damage hit gives a factor of 8.
                            var recoilangle = AngleTo(Vector2.Zero, hitfrom);
                            launchdir = new Vector2((float)Math.Cos(recoilangle), (float)Math.Sin(recoilangle) + gravity / 2);
                            speed = launchdir * (float)fullhitdamage / 1.5f;
                            Sound.Play("reflect", 0.9f, 0.5f, true, position);
                        }
                        hit = false;
                        // Each hit during the guard refills guardtimer to 40 frames, so repeated
                        // hits keep the guard up. Clearing fullhitdamage makes sure a hit is
                        // handled only once.
                        guardtimer = 40;
                        fullhitdamage = 0;
                    }
                }
                else if (animationnum == 3)
                {
                    animationnum = 4;
                    animtimer = 0;
                    hit = false;
                }
                else
                {
                    // Outside the guard, defense returns to 0 and any pending hit flag is dropped.
                    defense = 0;
                    hit = false;
                }
                colortimer++;
                // enemytype 1 spawns a lightning streak every 6 frames at a random height offset
                // of ±30. Its vertical step is drawn around −offset, so the streak tends to run
                // back toward the body's centre line; for example an offset of 20 gives a step
                // between −1.75 and −0.25 per unit. Versions above 0 draw it three times wider and
                // in cyan.
                if ((colortimer % 6 == 0) && enemytype == 1)
                {
                    lightningoffset = rand.Next(-30, 31);
                    effect = new ParticleSp(ParticleSpType.Lightning);
                    effect.speed2 = new Vector2(0f, rand.Next(-lightningoffset - 15, -lightningoffset + 15) / 20f);
                    effect.position = position + new Vector2(rand.Next(-15, 16), lightningoffset) - effect.speed2 * -10f;
                    effect.position2 = effect.position + effect.speed2 * 10f;
                    effect.wrap = true;
                    effect.deletetime = 1;
                    if (version > 0)
                    {
                        effect.laserwidth *= 3f;
                        effect.colortarget = new Color((byte)0, (byte)255, (byte)255);
                    }
                }
                // Every second frame the color is re-rolled. For versions above 0 the colortimer%4
                // test means frames where it is 0 turn pure red and frames where it is 2 get a
                // random tint, so the two alternate.
                if (enemytype == 1 && !Enemy.Randomized && !isDayelo && colortimer % 2 == 0)
                {
                    if (version > 0 && colortimer % 4 < 2)
                    {
                        color = new Vector3(255f, 0f, 0f);
                    }
                    else
                    {
                        color = new Vector3(rand.Next(150, 255), rand.Next(150, 255), rand.Next(0, 255));
                    }
                }
                // oldposition is the fallback for FindSpawnPoint when the body gets stuck, and it
                // also gives the trail particle its drift.
                oldposition = position;
                // collisionloops is shared by all four push loops below: together they stop at 80
                // pushes, and 40 or more triggers a relocation.
                collisionloops = 0;
                // Ground push: while terrain lies 36 px in the gravity direction, the body moves 1
                // px against gravity per pass. A positive platformtime forces at least one pass
                // even when no terrain is found, so the body counts as grounded on a platform.
                // HixantSucking suspends all terrain correction.
                while (((TerrainCheckCamera(position + new Vector2(0f, 36f) * gravity) && collisionloops < 80) || (collisionloops == 0 && platformtime > 0)) && !HixantSucking())
                {
                    // Landing from the airborne animations 8 or 9 chooses animation 10 when
                    // vertical speed is above 3 and animation 0 otherwise, so a hard landing gets
                    // its own animation and sound.
                    if (animationnum == 8 || animationnum == 9)
                    {
                        if (Math.Abs(speed.Y) > 3f)
                        {
                            animationnum = 10;
                        }
                        else
                        {
                            animationnum = 0;
                        }
                        animframe = 0;
                        animtimer = 0;
                    }
                    position.Y -= gravity;
                    movementthisframe.Y -= gravity;
                    // Speed is set to a small value toward the surface rather than zero, which
                    // keeps the body pressed against the ground it just landed on.
                    speed.Y = 2 * gravity;
                    collisionloops++;
                    onground = true;
                }
                // No ground pass means airborne: speed gains 0.2 per frame in the gravity
                // direction and is capped at ±10.
                if (collisionloops == 0)
                {
                    speed.Y += 0.2f * gravity;
                    speed.Y = MathHelper.Clamp(speed.Y, -10f, 10f);
                    onground = false;
                }
                // Ceiling push: terrain 20 px against gravity moves the body back toward gravity
                // and stops vertical speed. Knockback pointing into the ceiling is cancelled so it
                // cannot drive the body back in.
                while (TerrainCheckCamera(position + new Vector2(0f, -20f) * gravity) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.Y += gravity;
                    movementthisframe.Y += gravity;
                    speed.Y = 0f;
                    collisionloops++;
                    if (Math.Sign(knockback.Y) == -gravity)
                    {
                        knockback.Y = 0f;
                    }
                }
                // A wall within 45 px ahead while walking right on the ground triggers a jump:
                // animation 7 and an upward speed of 6. It adds Flip(3) if the body is already
                // moving at 1 or more, or on a 1-in-5 roll. The jump is skipped while the laser is
                // active, and in Mission mode it only happens when inDatabase is set.
                if (onground && traveldirection == 1 && TerrainCheckCamera(position + new Vector2(45f, 0f)) && !laseractive && ((gamemode != GameMode.Mission) || inDatabase) && !HixantSucking())
                {
                    animationnum = 7;
                    animframe = 0;
                    animtimer = 0;
                    speed.Y = -6 * gravity;
                    if (speed.X >= 1f || rand.Next(0, 5) == 0)
                    {
                        Flip(3);
                    }
                }
                // Overlap with terrain 20 px to the right pushes left 1 px per pass and turns the
                // body left. MathHelper.Clamp lets min win over max, so traveltime is raised to a
                // random 5–9 when it is lower; for example 2 with a roll of 7 becomes 7, while 50
                // stays 50. nextdirection queues the new heading for the next walk cycle.
                while (TerrainCheckCamera(position + new Vector2(20f, 0f)) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.X -= 1f;
                    movementthisframe.X -= 1f;
                    collisionloops++;
                    traveldirection = -1;
                    traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), (float)traveltime);
                    nextdirection = -1;
                    acceleration = 1f;
                }
                // Mirror of the right-hand wall jump for travel to the left.
                if (onground && traveldirection == -1 && TerrainCheckCamera(position + new Vector2(-45f, 0f)) && !laseractive && ((gamemode != GameMode.Mission) || inDatabase) && !HixantSucking())
                {
                    animationnum = 7;
                    animframe = 0;
                    animtimer = 0;
                    speed.Y = -6 * gravity;
                    if (speed.X >= 1f || rand.Next(0, 5) == 0)
                    {
                        Flip(3);
                    }
                }
                // Mirror of the right-hand push: left-side overlap moves the body right and turns
                // it right.
                while (TerrainCheckCamera(position + new Vector2(-20f, 0f)) && (collisionloops < 80 && !HixantSucking()))
                {
                    position.X += 1f;
                    movementthisframe.X += 1f;
                    collisionloops++;
                    traveldirection = 1;
                    traveltime = (int)MathHelper.Clamp(traveltime, rand.Next(5, 10), (float)traveltime);
                    nextdirection = 1;
                    acceleration = 1f;
                }
                // While a Hixant exists, or while one is sucking and fewer than 300 frames remain,
                // the laser countdown is held at 300 so the laser cannot start.
                if (HixantExists() || (HixantSucking() && timeuntillaser < 300))
                {
                    timeuntillaser = 300;
                }
                // 40 or more pushes in one frame means the body is stuck. It is moved to a spawn
                // point found from oldposition, and if none was found a 100×100 box of terrain
                // around it is destroyed. This takes precedence over every behavior branch below
                // for the frame.
                if (collisionloops >= 40)
                {
                    position = FindSpawnPoint(oldposition);
                    if (couldnotspawn)
                    {
                        DestroyTerrainBox(position, -50, -50, 50, 50);
                    }
                }
                else if (lasertimer > 0)
                {
                    // Firing phase. The walk animation restarts only on entry, so it is not reset
                    // every frame.
                    if (animationnum != 1)
                    {
                        animframe = 0;
                        animtimer = 0;
                    }
                    animationnum = 1;
                    // bobamount is a triangle wave over the walk frames: 0 at frame 0, 1 at frame
                    // 10 and 0 again at frame 20. It sways the beam origins.
                    var bobamount = 1f - Math.Abs(10 - animframe) / 10f;
                    // The body crawls at 0.5 per frame in its travel direction while firing.
                    speed.X = traveldirection * 0.5f;
                    // All beams are anchored at next frame's body position via position + speed,
                    // with camera movement added.
                    laser1.position = AddCameraMovement(position + speed);
                    laser2.position = AddCameraMovement(position + speed);
                    laser3.position = AddCameraMovement(position + speed);
                    laser4.position = AddCameraMovement(position + speed);
                    // laser1 is the main beam. It starts 10–15 px ahead and 10 px toward gravity,
                    // then runs laserlength against gravity, with its far end clamped inside
                    // 0..playheight.
                    laser1.position.X += traveldirection * (10f + bobamount * 5f);
                    laser1.position.Y += gravity * 10;
                    laser1.position2 = laser1.position;
                    if (gravity > 0)
                    {
                        laser1.position2.Y -= laserlength;
                    }
                    else
                    {
                        laser1.position2.Y += laserlength;
                    }
                    laser1.position2.Y = MathHelper.Clamp(laser1.position2.Y, 0f, playheight);
                    // laser3 and laser4 copy laser1, shifted back by 5–10 and 8–18 px and 40 px
                    // against gravity, and kept vertical by matching their end X to their start X.
                    laser3.position = laser1.position;
                    laser3.position2 = laser1.position2;
                    laser3.position.X -= (5f + 5f * bobamount) * traveldirection;
                    laser3.position.Y -= 40 * gravity;
                    laser3.position2.X = laser3.position.X;
                    laser4.position = laser1.position;
                    laser4.position2 = laser1.position2;
                    laser4.position.X -= (8f + 10f * bobamount) * traveldirection;
                    laser4.position.Y -= 40 * gravity;
                    laser4.position2.X = laser4.position.X;
                    // laser2 is a short angled segment near the body. It does not grow with
                    // laserlength, and it is never cut, collided or reflected below.
                    laser2.position2 = laser2.position;
                    laser2.position.X += traveldirection * (20f - 10f * bobamount);
                    laser2.position.Y -= gravity * 4;
                    laser2.position2.X -= traveldirection * (15f - 15f * bobamount);
                    laser2.position2.Y -= gravity * 6;
                    CollisionRadiusPlayer(position, 20, 10f, this);
                    // The cut flags record whether a beam's far end is stopped by a barrier, a
                    // player shield or the screen edge. Later they decide whether side shots fire.
                    var cut1 = false;
                    var cut3 = false;
                    var cut4 = false;
                    cut1 |= OffsetLaserBarriers(laser1);
                    cut3 |= OffsetLaserBarriers(laser3);
                    cut4 |= OffsetLaserBarriers(laser4);
                    // If either shield is above 50, the stronger of the two is passed to
                    // OffsetLaser, which can shorten the beams. Only without shields and without
                    // reflecttime do the beams run LaserCollision against the player.
                    if (player.shield1 > 50f || player.shield2 > 50f)
                    {
                        var shieldstrength = player.shield1;
                        if (player.shield2 > player.shield1)
                        {
                            shieldstrength = player.shield2;
                        }
                        cut1 |= OffsetLaser(laser1, shieldstrength);
                        cut3 |= OffsetLaser(laser3, shieldstrength);
                        cut4 |= OffsetLaser(laser4, shieldstrength);
                    }
                    else if (player.reflecttime == 0)
                    {
                        LaserCollision(laser1);
                        LaserCollision(laser3);
                        LaserCollision(laser4);
                    }
                    // Reflection test: the box starts 30 px left of and 30 px beyond the body, is
                    // brickheight wide, and covers the full beam length on the side the beam
                    // extends. For a Savant player, one overlapping player shot with reflecttime
                    // set is enough. Otherwise the player's own body must overlap while
                    // reflecttime is above 0.
                    if (player.reflecttime > 0 || (player is Savant))
                    {
                        var laserreflected = false;
                        if (player is Savant)
                        {
                            Rectangle rect;
                            if (gravity > 0)
                            {
                                rect = new Rectangle((int)position.X - 30, (int)position.Y - laserlength - 30, brickheight, laserlength + brickheight);
                            }
                            else
                            {
                                rect = new Rectangle((int)position.X - 30, (int)position.Y - 30, brickheight, laserlength + brickheight);
                            }
                            for (var i = 0; i < playershots.Count(); i++)
                            {
                                if (playershots[i].reflecttime > 0 && CollisionAABB(rect, playershots[i].position, 40f))
                                {
                                    laserreflected = true;
                                }
                            }
                        }
                        else
                        {
                            if (gravity > 0)
                            {
                                if (CollisionAABBPlayer(new Rectangle((int)position.X - 30, (int)position.Y - laserlength - 30, brickheight, laserlength + brickheight), 0f, true, true, this) > 0)
                                {
                                    laserreflected = true;
                                }
                            }
                            else if (CollisionAABBPlayer(new Rectangle((int)position.X - 30, (int)position.Y - 30, brickheight, laserlength + brickheight), 0f, true, true, this) > 0)
                            {
                                laserreflected = true;
                            }
                        }
                        // Version 3 survives a reflection. The laser ends, terrain is blasted,
                        // three LaserSpawn calls run and nearby enemies take 50. Because
                        // lasertimer becomes 0 and is then decremented to −1 below, the beam
                        // cleanup runs in this same frame.
                        if (laserreflected && version == 3)
                        {
                            lasertimer = 0;
                            DestroyTerrainCircle(position, 190, 150f, 12);
                            ShakeScreen(50, 10f);
                            BigExplosion(position, 65, 0.5f, 0.8f, Color.Green);
                            LaserSpawn();
                            LaserSpawn();
                            LaserSpawn();
                            CollisionRadiusEnemy(position, 200, 50, -1, new int[]
							{
							    -1
							}, false, 5f, Vector2.Zero);
                        }
                        else if (laserreflected)
                        {
                            Sound.Play("konthetlaser", 1f, 1f);
                            DestroyTerrainCircle(position, 190, 150f, 12);
                            ShakeScreen(50, 10f);
                            BigExplosion(position, 65, 0.5f, 0.8f, Color.Green);
                            LaserSpawn();
                            LaserSpawn();
                            LaserSpawn();
                            delete = true;
                            hitpoints = 0;
                            spawning = true;
                            Death();
                            CollisionRadiusEnemy(position, 200, 30, -1, new int[]
							{
							    -1
							}, false, 5f, Vector2.Zero);
                            if (player is Boki)
                            {
                                weapongridboki.IncreaseKills(new int[]
								{
								    15
								}, player);
                            }
                            else
                            {
                                weapongridsavant.IncreaseKills(new int[]
								{
								    15
								}, player);
                            }
                            Sound.Play("bossexplode", 0.3f, 1f);
                            Sound.Play("explode2", 1f, 1f);
                        }
                    }
                    // A beam whose end passes the screen edge counts as cut. The edge is fixed in
                    // Mission mode and follows cameray otherwise. Since laser1's end is clamped to
                    // 0..playheight, a full-length Mission beam ends at 0 or playheight, which is
                    // past the 10 px margin, so it is cut.
                    if (gravity > 0)
                    {
                        float topedge;
                        if (gamemode == GameMode.Mission)
                        {
                            topedge = 10f;
                        }
                        else
                        {
                            topedge = 10 + cameray;
                        }
                        cut1 |= laser1.position2.Y < topedge;
                        cut3 |= laser3.position2.Y < topedge;
                        cut4 |= laser4.position2.Y < topedge;
                    }
                    else
                    {
                        float bottomedge;
                        if (gamemode == GameMode.Mission)
                        {
                            bottomedge = playheight - 10;
                        }
                        else
                        {
                            bottomedge = screenheight - 10 + cameray;
                        }
                        cut1 |= laser1.position2.Y > bottomedge;
                        cut3 |= laser3.position2.Y > bottomedge;
                        cut4 |= laser4.position2.Y > bottomedge;
                    }
                    // Version 2 and above fire side shots from cut beams, staggered by
                    // lasertimer%30 so that beams 1, 3 and 4 each fire once per 30 frames, 10
                    // frames apart. Version 3 adds a heavy beam effect every 2 frames.
                    if (version >= 2)
                    {
                        if (lasertimer % 30 == 0)
                        {
                            if (cut1)
                            {
                                ShootLaserSideShots(laser1.position2);
                            }
                        }
                        if (lasertimer % 30 == 10)
                        {
                            if (cut3)
                            {
                                ShootLaserSideShots(laser3.position2);
                            }
                        }
                        if (lasertimer % 30 == 20)
                        {
                            if (cut4)
                            {
                                ShootLaserSideShots(laser4.position2);
                            }
                        }
                        if (lasertimer % 2 == 0 && version == 3)
                        {
                            BigLaserEffect(laser1);
                            BigLaserEffect(laser3);
                            BigLaserEffect(laser4);
                        }
                    }
                    // When the timer runs out the beams are flagged for deletion and the next
                    // laser is 600 frames away. For version 3 it is Lerp(600, 300, deltalevel); a
                    // deltalevel of 0.5 gives 450.
                    lasertimer--;
                    if (lasertimer <= 0)
                    {
                        laseractive = false;
                        laser1.deletetime = 1;
                        laser2.deletetime = 1;
                        laser3.deletetime = 1;
                        laser4.deletetime = 1;
                        timeuntillaser = 600;
                        if (version == 3)
                        {
                            timeuntillaser = (int)MathHelper.Lerp(600f, 300f, deltalevel);
                        }
                    }
                    // The beams grow 10 px per frame, or 25 for version 3, until the edge clamp
                    // stops them. Version 3 also runs LaserEffect twice per frame.
                    laserlength += 10;
                    if (version == 3)
                    {
                        laserlength += 15;
                        LaserEffect();
                    }
                    LaserEffect();
                }
                else if (timeuntillaser <= 0)
                {
                    lasersound.Stop();
                    lasersound = Sound.Play("laser", 0.5f * laservolume, 0f);
                    laserpitch = 0f;
                    if (version == 2)
                    {
                        ShakeScreen(brickheight, 20f);
                        Sound.Play("konthetlaser", 1f, -0.4f, true, position);
                    }
                    if (version == 3)
                    {
                        ShakeScreen(brickheight, 20f);
                        Sound.Play("konthetlaser", 1f, -1f, true, position);
                        InvertExplosion(0.5f, 120);
                    }
                    // Beam color and width by version: 3 is Color.Red at 3, 2 is full red at 2.5,
                    // and anything else is green at 1.5.
                    numlasersideshots = 0;
                    Color color;
                    float beamwidth;
                    if (version == 3)
                    {
                        color = Color.Red;
                        beamwidth = 3f;
                    }
                    else if (version == 2)
                    {
                        color = new Color((byte)255, (byte)0, (byte)0);
                        beamwidth = 2.5f;
                    }
                    else
                    {
                        color = new Color((byte)0, (byte)255, (byte)0);
                        beamwidth = 1.5f;
                    }
                    laseractive = true;
                    // All four beams are created off-screen with zero length. The firing branch
                    // positions them from the next frame on.
                    laser1 = new ParticleSp(ParticleSpType.Laser);
                    laser1.position = new Vector2(0f, -100f);
                    laser1.position2 = new Vector2(0f, -100f);
                    laser1.particlepercent = 0.05f;
                    laser1.customlasercolor = true;
                    laser1.laserwidth = beamwidth;
                    laser1.colortarget = color;
                    laser2 = new ParticleSp(ParticleSpType.Laser);
                    laser2.position = new Vector2(0f, -100f);
                    laser2.position2 = new Vector2(0f, -100f);
                    laser2.particlepercent = 0.05f;
                    laser2.customlasercolor = true;
                    laser2.laserwidth = beamwidth;
                    laser2.colortarget = color;
                    laser3 = new ParticleSp(ParticleSpType.Laser);
                    laser3.position = new Vector2(0f, -100f);
                    laser3.position2 = new Vector2(0f, -100f);
                    laser3.particlepercent = 0.05f;
                    laser3.customlasercolor = true;
                    laser3.laserwidth = beamwidth;
                    laser3.colortarget = color;
                    laser4 = new ParticleSp(ParticleSpType.Laser);
                    laser4.position = new Vector2(0f, -100f);
                    laser4.position2 = new Vector2(0f, -100f);
                    laser4.particlepercent = 0.05f;
                    laser4.customlasercolor = true;
                    laser4.laserwidth = beamwidth;
                    laser4.colortarget = color;
                    // The beams start 40 px long and fire for 400 frames.
                    laserlength = 40;
                    lasertimer = 400;
                    LaserSpawn();
                    // A burst of 2·brickheight sparks is spawned, half flying outward and half
                    // rising against gravity, tinted red for version 2 and above and green
                    // otherwise.
                    for (var k = 0; k < brickheight; k++)
                    {
                        Color color2;
                        if (version >= 2)
                        {
                            color2 = new Color((byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
                        }
                        else
                        {
                            color2 = new Color((byte)rand.Next(0, 255), (byte)255, (byte)rand.Next(0, 255), (byte)rand.Next(150, 255));
                        }
                        var burstspark = new Particle(position, AngleToVector(RandAngle()) * (float)rand.NextDouble() * 10f, 2, 2f, 0f, color2, color2, 0f, rand.Next(10, brickheight));
                        var risespark = new Particle(position + AngleToVector(RandAngle()) * rand.Next(0, 30), new Vector2(0f, (float)rand.NextDouble() * -20f * gravity), 2, 2f, 0f, color2, color2, 0f, rand.Next(10, brickheight));
                    }
                }
                else if (timeuntillaser <= 120)
                {
                    // At exactly 120 the charge sound starts. Version 3 plays three layers, at
                    // pitches 1, 0.5 and 0, and version 2 plays two. lasersound keeps only the
                    // last, pitch-0 layer, which is the one stopped when firing starts.
                    if (timeuntillaser == 120)
                    {
                        if (version == 3)
                        {
                            lasersound = Sound.Play("lasercharge", 0.5f * laservolume, 1f);
                        }
                        if (version >= 2)
                        {
                            lasersound = Sound.Play("lasercharge", 0.5f * laservolume, 0.5f);
                        }
                        lasersound = Sound.Play("lasercharge", 0.5f * laservolume, 0f);
                        laserpitch = 0f;
                    }
                    // The body stands still horizontally while charging.
                    speed.X = 0f;
                    // Glows spawn at 120, 100, 80, 60 and 40. Each lives timeuntillaser frames, so
                    // all five end about when the laser fires.
                    if (timeuntillaser % 20 == 0 && timeuntillaser >= 40)
                    {
                        var chargeglow = new Particle(position, Vector2.Zero, 3, 4f, 0f, Color.Black, (version >= 2) ? new Color((byte)255, (byte)100, (byte)100) : new Color((byte)100, (byte)255, (byte)100), 2f, timeuntillaser);
                    }
                    LaserEffect();
                    timeuntillaser--;
                }
                else
                {
                    // enemytype 3 fades the previous laser sound after firing. laserpitch falls
                    // from 0 to −1 over 30 frames and scales the volume to zero; at −0.5 the
                    // volume is a quarter of laservolume × soundvolume.
                    if (enemytype == 3 && laserpitch > -1f)
                    {
                        laserpitch -= 0.033333335f;
                        lasersound.Volume = (laserpitch + 1f) * 0.5f * laservolume * Sound.soundvolume;
                    }
                    // In this branch only enemytype 3 counts timeuntillaser down, and only on the
                    // ground.
                    if (onground && enemytype == 3)
                    {
                        timeuntillaser--;
                    }
                    // The watch box is 140×80 in front of the body: from X to X+140 when facing
                    // right and from X−140 to X when facing left. It is shifted 10 px toward
                    // gravity.
                    var shotbox = new Rectangle((int)position.X - (-traveldirection + 1) * 70, (int)position.Y - 40 + gravity * 10, 140, 80);
                    shotlist = DetectShotsRectangle(shotbox);
                    // The body is provoked by shots in the box while damagecolor is 0. The prism
                    // variant (enemytype 2, version above 0) is also provoked by being in the
                    // database or being hit this frame, even with no shots nearby.
                    if ((shotlist.Count > 0 && damagecolor == 0) || ((inDatabase || hitthisframe) && (enemytype == 2 && version > 0)))
                    {
                        provoked = true;
                        // Guard response: unless the guard is worn out, a 90-frame guard begins.
                        // It plays animation 2 only when not already in animations 2–4 and stops
                        // horizontal acceleration.
                        if ((enemytype == 2 && version == 0) || (version >= 3 && !rest))
                        {
                            if (!cannotguard)
                            {
                                if (animationnum <= 1 || animationnum >= 5)
                                {
                                    animationnum = 2;
                                    animtimer = 0;
                                    animframe = 0;
                                    acceleration = 0f;
                                }
                                guardtimer = 90;
                            }
                        }
                        else if ((enemytype == 2 && version > 0) || (version == 3 && rest))
                        {
                            if (mirrortime <= 0 && mirror == null)
                            {
                                mirror = CreateBarrier(position + new Vector2(-camera, 0f), position + new Vector2(-camera, 0f));
                                mirror.link = this;
                                mirror.nextpos1 = mirror.pos1;
                                mirror.nextpos2 = mirror.pos2;
                                if (shotlist.Count<Vector2>() == 0)
                                {
                                    mirrorangle = AngleTo(Vector2.Zero, new Vector2(0f, -gravity));
                                }
                                else
                                {
                                    mirrorangle = AngleTo(position, shotlist[0]);
                                }
                                absorb = true;
                            }
                        }
                        else if (onground)
                        {
                            // This branch is only reached through detected shots, since the
                            // no-shot provoke case always takes the mirror branch, so shotlist[0]
                            // exists. The body turns toward the shot and jumps with Flip(7), and
                            // shottimer 1 lets it fire on the next airborne frame.
                            if (shotlist[0].X < position.X)
                            {
                                traveldirection = -1;
                            }
                            else
                            {
                                traveldirection = 1;
                            }
                            if (shotlist[0].X < position.X)
                            {
                                traveldirection = -1;
                            }
                            else
                            {
                                traveldirection = 1;
                            }
                            Flip(7);
                            acceleration = 1f;
                            shottimer = 1;
                        }
                    }
                    if (onground)
                    {
                        // A version-1+ enemytype 1 landing from a flip fires a lightning missile
                        // along the ground in its travel direction. In randomized mode it fires a
                        // pandemonium shot instead.
                        if (flipping && enemytype == 1 && version > 0)
                        {
                            if (Enemy.Randomized)
                            {
                                PandemoniumShot(1, 1f, position, AngleTo(Vector2.Zero, new Vector2(traveldirection, 0f)), true);
                            }
                            else
                            {
                                Sound.Play("explode2", 0.8f, 0.5f, true, position);
                                var zerynexMissile = new ZerynexMissile(position, new Vector2(traveldirection * 5, 0f), null, new Rectangle(640, 960, 128, 64), this);
                                zerynexMissile.type = ZerynexMissile.Type.Lightning;
                                zerynexMissile.leetheeshot = true;
                            }
                        }
                        flipping = false;
                        provoked = false;
                        if (hitthisframe)
                        {
                            if (enemytype <= 1)
                            {
                                rand.Next(0, 10);
                            }
                        }
                        // Walk cycle: during traveltime, acceleration climbs 0.1 per frame,
                        // possibly overshooting 1 for one frame before being reset, and speed is
                        // 2·acceleration. During stoppedtime it falls back to 0 while the walk
                        // animation runs at double pace. Then a new cycle rolls 40–89 travel
                        // frames and 30–89 stop frames and applies any heading queued by a wall
                        // push.
                        if (guardtimer <= 0)
                        {
                            if (traveltime > 0)
                            {
                                if (acceleration < 1f)
                                {
                                    acceleration += 0.1f;
                                }
                                else
                                {
                                    acceleration = 1f;
                                }
                                speed.X = traveldirection * 2 * acceleration;
                                traveltime--;
                                if (animationnum == 0)
                                {
                                    animationnum = 1;
                                    animframe = 0;
                                    animtimer = 0;
                                    timermax = 2;
                                }
                            }
                            else if (stoppedtime > 0)
                            {
                                stoppedtime--;
                                if (animationnum == 1)
                                {
                                    timermax = 1;
                                }
                                if (acceleration > 0f)
                                {
                                    acceleration -= 0.1f;
                                }
                                else
                                {
                                    acceleration = 0f;
                                }
                                speed.X = traveldirection * 2 * acceleration;
                            }
                            else
                            {
                                traveltime = rand.Next(40, 90);
                                stoppedtime = rand.Next(30, 90);
                                if (nextdirection != 0)
                                {
                                    traveldirection = nextdirection;
                                    nextdirection = 0;
                                }
                                // Outside missions, or inside the database, a new cycle has a
                                // 1-in-10 chance to start with Flip(3).
                                if (rand.Next(0, 10) == 0 && ((gamemode != GameMode.Mission) || inDatabase))
                                {
                                    Flip(3);
                                }
                            }
                        }
                        else
                        {
                            // Guarding on the ground bleeds speed by a third each frame.
                            speed /= 1.5f;
                        }
                    }
                    else
                    {
                        // While flipping in the air, the wire end follows this frame's speed plus
                        // terrain corrections.
                        if (flipping)
                        {
                            acceleration = 0f;
                            wire.MoveEndPosition(speed + movementthisframe);
                        }
                        // Leaving the ground from animation 0 or 1 switches to airborne animation
                        // 8 at a slower pace of one frame per 3 updates.
                        if (animationnum <= 1)
                        {
                            animationnum = 8;
                            animframe = 0;
                            animtimer = 0;
                            timermax = 3;
                        }
                        if (guardtimer > 0)
                        {
                            speed.X *= 0.98f;
                        }
                        else if (provoked || enemytype == 1 || version == 3)
                        {
                            if (shottimer == 0 && player.alive && !HixantExists())
                            {
                                if ((!Enemy.Randomized && enemytype != 1 && enemytype != 3) || (Enemy.Randomized && enemytype <= 1))
                                {
                                    if (enemytype != 2)
                                    {
                                        var aimangle = AngleTo(position, GetNearestPlayer(position));
                                        if (!Enemy.Randomized)
                                        {
                                            if (version > 0)
                                            {
                                                new PirhibytShot(0, position, aimangle, this);
                                                Sound.Play("shot2", 1f, 0f, true, position);
                                                Sound.Play("shot2", 1f, 1f, true, position);
                                            }
                                            else
                                            {
                                                Sound.Play("shot0", 0.9f, 0f, true, position);
                                                // Version 0 fires a slower shot at speed 3.5 with up
                                                // to ±13 degrees of aim error.
                                                aimangle += MathHelper.ToRadians(rand.Next(-13, 14));
                                                new LeetheeShot(0, position, new Vector2((float)Math.Cos(aimangle) * 3.5f, (float)Math.Sin(aimangle) * 3.5f), this);
                                            }
                                        }
                                        else
                                        {
                                            PandemoniumShot(0, version / 2, position, aimangle, true);
                                        }
                                    }
                                }
                            }
                        }
                        // Travel time keeps running in the air, so a long jump can use up the walk
                        // phase.
                        traveltime--;
                    }
                    // shottimer cycles 9..0, so it is 0 once every 10 frames, or once every 31
                    // frames in randomized mode, where it resets to 30.
                    shottimer--;
                    if (shottimer < 0)
                    {
                        if (Enemy.Randomized)
                        {
                            shottimer = 30;
                        }
                        else
                        {
                            shottimer = 9;
                        }
                    }
                    CollisionRadiusPlayer(position, 20, 10f, this);
                }
                if (enemytype == 2)
                {
                    // Prism hue drifts 0.005 per frame plus an amount from this frame's motion,
                    // with vertical motion weighted a quarter as much as horizontal.
                    prismcolor += (movementthisframe.X + speed.X + (movementthisframe.Y + speed.Y) / 4f) / 80f + 0.005f;
                    if (!isDayelo && !Enemy.Randomized)
                    {
                        if (version == 0)
                        {
                            color = HSV(prismcolor, 0.27f, 1f, 1f).ToVector3() * 255f;
                        }
                        else
                        {
                            Vector3 targetcolor;
                            // With stored energy the body flashes white for part of each period.
                            // The period is 60 − 55·energy frames and the white fraction is 0.2 +
                            // 0.4·energy; at energy 0.5 that is a 32.5-frame period, white 40% of
                            // the time.
                            if (totalenergy > 0f && frame / (60f - totalenergy * 55f) % 1f < 0.2f + totalenergy * 0.4f)
                            {
                                targetcolor = new Vector3(255f, 255f, 255f);
                            }
                            else
                            {
                                targetcolor = HSV(prismcolor, 0.77f, 0.2f, 1f).ToVector3() * 255f;
                            }
                            // The displayed color moves two thirds of the way toward the target
                            // each frame, which smooths the flash edges.
                            color += (targetcolor - color) / 1.5f;
                        }
                    }
                    // Spark rate rises with version: every 4 frames at version 0, every 3 at 1,
                    // every 2 at 2 and every frame at 3.
                    if (frame % (4 - version) == 0)
                    {
                        var sparkangle = (float)MathHelper.ToRadians(rand.Next(0, 360));
                        var sparkdir = new Vector2((float)Math.Cos(sparkangle), (float)Math.Sin(sparkangle));
                        var prismspark = new Particle(position + sparkdir * (float)rand.NextDouble() * 30f, sparkdir * (float)rand.NextDouble() * 2f, 2, 0.4f, 0f, Color.White, HSV(prismcolor, 1f, 1f, 1f), (float)(rand.NextDouble() - 0.5) * 2f, 20);
                    }
                    // frame % 1 is always 0, so an edge glow spawns every frame.
                    if (frame % 1 == 0)
                    {
                        var glowangle = RandAngle();
                        var edgeglow = new Particle(position + AngleToVector(glowangle) * 32f, Vector2.Zero, 2, 2f, 2f, HSV(prismcolor, 0.3f, 1f, 1f), Color.Black, 0f, 10, new Vector2(1f, 0.3f), new Vector2(1f, 0f), glowangle, 3);
                    }
                }
                if (enemytype == 3 && version < 3)
                {
                    if (version == 2)
                    {
                        // Version 2 fades from green toward grey over 20 frames and then jumps
                        // back.
                        color = Vector3.Lerp(new Vector3(0f, 255f, 128f), new Vector3(128f, 128f, 128f), frame / 20f % 1f);
                    }
                    if (frame % 3 == 0)
                    {
                        var plasmawind = new ParticleSp(ParticleSpType.PlasmaWind);
                        plasmawind.position = position;
                        plasmawind.position2 = position;
                        plasmawind.particlepercent = 0.05f;
                        plasmawind.customlasercolor = true;
                        if (version == 2)
                        {
                            plasmawind.laserwidth = 3f;
                            plasmawind.colortarget = new Color((byte)0, (byte)255, (byte)255);
                        }
                        else
                        {
                            plasmawind.laserwidth = 1f;
                            plasmawind.colortarget = new Color((byte)255, (byte)0, (byte)255);
                        }
                        // The two ends of each plasma streak fly apart at 2 per frame in opposite
                        // directions. Both also carry half the body's velocity, with vertical
                        // velocity ignored on the ground, so the streak trails the moving body.
                        plasmawind.speed = AngleToVector(RandAngle()) * 2f;
                        plasmawind.speed2 = plasmawind.speed * -1f;
                        var bodyspeed = speed;
                        if (onground)
                        {
                            bodyspeed.Y = 0f;
                        }
                        plasmawind.speed += bodyspeed / 2f;
                        plasmawind.speed2 += bodyspeed / 2f;
                        plasmawind.layer = 0;
                        plasmawind.deletetime = 1;
                    }
                }
                if (lasersound != null)
                {
                    // The laser sound is panned by the body's position relative to the vertical
                    // middle of the screen.
                    lasersound.Pan = Sound.GetPan(new Vector2(position.X, (float)(screenheight / 2 + cameray)));
                }
                fliptimer--;
                auradirection = -gravity;
                // Knockback applies in full on the ground and decays faster there (0.08). In the
                // air it applies at 70% with a slow 0.01 decay, and the flip wire end is moved by
                // the same amount.
                if (onground)
                {
                    knockbackdecay = 0.08f;
                    position += knockback;
                }
                else
                {
                    knockbackdecay = 0.01f;
                    position += knockback * 0.7f;
                    if (wire != null && flipping)
                    {
                        wire.MoveEndPosition(knockback * 0.7f);
                    }
                }
                base.Update();
                if (underwater)
                {
                    // Underwater, half the speed is taken back after the base update, and the flip
                    // wire end follows.
                    position -= speed * 0.5f;
                    if (wire != null && flipping)
                    {
                        wire.MoveEndPosition(speed * -0.5f);
                    }
                }
                // platformtime counts down the frames during which the ground loop is forced to
                // run at least once.
                if (platformtime > 0)
                {
                    platformtime--;
                }
                if (frame % 3 == 0 && enemytype == 0 && version > 0)
                {
                    var trailbit = new Particle(position, AngleToVector(RandAngle()) + (oldposition - position) / 2f, 5, 0.6f, 0f, new Color((byte)rand.Next(50, 125), (byte)rand.Next(50, 125), (byte)125), Color.TransparentBlack, rand.Next(-2, 3), 50, 3);
                }
                // The aura pulse period shrinks with energy: 60 frames at energy 0, 35 at 0.5 and
                // 10 at 1.
                var pulseperiod = (int)(60f - totalenergy * 50f);
                if ((enemytype == 2 && version > 0) || (version == 3 && rest))
                {
                    if (totalenergy > 0f && frame % pulseperiod == 0)
                    {
                        // Each pulse spawns three rings, white, black and white, each 10% smaller
                        // than the last. They are kept in auraparticles so they can be moved with
                        // the body.
                        for (var j = 0; j < 3; j++)
                        {
                            var ringcolor = Color.White;
                            if (j == 1)
                            {
                                ringcolor = Color.Black;
                            }
                            var auraring = new Particle(position, speed / 2f, 11, 1f + totalenergy * 4f * (1f - j * 0.1f), 0f, new Color(ringcolor, 0f), new Color(ringcolor, 1f), 3f, pulseperiod * 2 - j, Vector2.One, Vector2.One, 1f, 5);
                            auraring.colorbias = 2f;
                            auraring.draw = true;
                            if (auraparticles == null)
                            {
                                auraparticles = new List<Particle>();
                            }
                            auraparticles.Add(auraring);
                        }
                    }
                }
                // The pulse sound shares the aura period. Over its first 120 frames mirrorramp
                // rises to 1, pulling the proximity ranges in from 300/1400 to 200/700. Volume and
                // pitch rise with energy: at energy 1 the volume factor is 1 and the pitch is 0.5.
                if (mirrorsoundtimer % pulseperiod == 0 && totalenergy > 0f)
                {
                    var mirrorramp = Math.Min(mirrorsoundtimer / 120f, 1f);
                    Sound.Play("pulse", Sound.GetVolumeMultPlayerProximity(position, 300f - mirrorramp * 100f, 1400f - 700f * mirrorramp) * (0.5f + totalenergy * 0.5f), -1f + totalenergy * 1.5f, true, position);
                }
                mirrorsoundtimer++;
                if (auraparticles != null)
                {
                    // Aura rings are pinned to the body every frame. Every 120 frames, rings
                    // flagged for deletion are dropped, walking backward so that RemoveAt does not
                    // skip the next entry.
                    for (var i = 0; i < auraparticles.Count<Particle>(); i++)
                    {
                        auraparticles[i].position = position;
                    }
                    if (frame % 120 == 0)
                    {
                        for (var i = auraparticles.Count<Particle>() - 1; i >= 0; i--)
                        {
                            if (auraparticles[i].delete)
                            {
                                auraparticles.RemoveAt(i);
                            }
                        }
                    }
                }
                if (mirror != null)
                {
                    // The mirror opens while its cooldown is 0, closing a tenth of the remaining
                    // gap per frame, and closes while the cooldown runs.
                    if (mirrortime <= 0)
                    {
                        mirrorpercent += (1f - mirrorpercent) / 10f;
                    }
                    else
                    {
                        mirrorpercent += (0f - mirrorpercent) / 10f;
                    }
                    // Both ends sit 110 px out at ±0.9·mirrorpercent rad, a 1.8 rad span when
                    // fully open. Camera is subtracted from X to match the space the barrier was
                    // created in.
                    var mirrorend1 = position + AngleToVector(mirrorangle - 0.9f * mirrorpercent) * 110f;
                    var mirrorend2 = position + AngleToVector(mirrorangle + 0.9f * mirrorpercent) * 110f;
                    mirror.nextpos1 = new Point((int)mirrorend1.X - camera, (int)mirrorend1.Y);
                    mirror.nextpos2 = new Point((int)mirrorend2.X - camera, (int)mirrorend2.Y);
                    var playerangle = AngleTo(position, GetNearestPlayer(position));
                    // The mirror turns 0.01 rad per frame toward the nearest player, taking the
                    // shorter way round via WrapAngle.
                    mirrorangle += Math.Sign(MathHelper.WrapAngle(playerangle - mirrorangle)) * 0.01f;
                    // Once nearly closed during cooldown, the barrier is removed from
                    // specialobjects and mirror is cleared, which lets a new one be created after
                    // mirrortime ends.
                    if (mirrorpercent < 0.1f && mirrortime > 0)
                    {
                        specialobjects.Remove(mirror);
                        mirror = null;
                    }
                }
                if (mirrortime > 0)
                {
                    mirrortime--;
                }
                // Energy burst at full energy: the screen shakes, play freezes for 20 frames, and
                // four waves of three rings spawn with lifetimes of 10, 20, 30 and 40 frames.
                if (totalenergy >= 1f)
                {
                    ShakeScreen(20, 5f);
                    FreezeForFrames(20);
                    for (var i = 0; i < 4; i++)
                    {
                        for (var j = 0; j < 3; j++)
                        {
                            var ringcolor = Color.White;
                            if (j == 1)
                            {
                                ringcolor = Color.Black;
                            }
                            var flashring = new Particle(position, Vector2.Zero, 11, 0f, 13f * (1f - j * 0.1f), new Color(ringcolor, 1f), new Color(ringcolor, 0f), 3f, 10 + i * 10, Vector2.One, Vector2.One, i, 5);
                            flashring.isHitEffect = true;
                            flashring.draw = true;
                        }
                    }
                    Sound.Play("harshlaser", 1f, -1f, true, position);
                    Sound.Play("harshlaser", 1f, 0f, true, position);
                    Sound.Play("konthetlaser", 1f, 1f, true, position);
                    Sound.Play("crash", 1f, -1f, true, position);
                    // mirrortime 300 starts the mirror closing and blocks a new mirror for 300
                    // frames.
                    mirrortime = 300;
                    if (Enemy.Randomized)
                    {
                        // A projectile is released along the mirror's current angle, or two
                        // pandemonium shots in randomized mode.
                        PandemoniumShot(0, 4f, position, mirrorangle, true);
                        PandemoniumShot(2, 4f, position, mirrorangle, true);
                    }
                    else
                    {
                        new ZerynexBall(position, AngleToVector(mirrorangle) * 5f, this);
                    }
                    totalenergy = 0f;
                    // An active laser is cut short: lasertimer 1 reaches 0 on the next firing
                    // frame, which runs the normal beam cleanup and refills timeuntillaser.
                    if (laseractive)
                    {
                        lasertimer = 1;
                    }
                    absorb = false;
                }
            }
        }
    }
}
