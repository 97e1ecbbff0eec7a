/*
 * Runs one enemy's per-frame behaviour and its damage handling, in two modes. In normal mode it
 * walks on a wheel-and-body collision pair, hops on a timer, and carries fluff that soaks up hits
 * until it bursts. Once defluffed it fires shots, and the fluff regrows later. In helicopter mode,
 * frames 0–599 of helicoptertimer are a scripted fall-over with music fade-out that returns early
 * from Update. After that it chases the nearest player, zaps, and fades the music back in. Damage
 * feeds fluffhp, and Update turns every 12 points of fluffhp into one spore Gertar.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
namespace kitty
{
   public partial class Main : Game
    {
        public partial class Desibon : Enemy
        {
            public override void Update()
            {
                // Database entries at version 1 are forced into the defluffed state on every
                // frame.
                if (inDatabase && version == 1)
                {
                    defluffed = true;
                }
                if (bg.decorationtype == DecorationType.Grass)
                {
                    bg.decorationtype = DecorationType.Flowers;
                }
                // Both rectangles are offsets from position and describe the fully fallen-over
                // shape. The lerps below blend from collrect1/collrect2 at falloverpercent 0 to
                // these values at 1; for example, if collrect1.X were -30, a falloverpercent of
                // 0.5 would give Lerp(-30, -10, 0.5) = -20.
                Rectangle wheelrect = new Rectangle(-10, -10, 20, 20);
                Rectangle bodyrect = new Rectangle(-40, -30, 80, brickheight);
                wheelrect.X = (int)MathHelper.Lerp(collrect1.X, wheelrect.X, falloverpercent);
                wheelrect.Y = (int)MathHelper.Lerp(collrect1.Y, wheelrect.Y, falloverpercent);
                wheelrect.Width = (int)MathHelper.Lerp(collrect1.Width, wheelrect.Width, falloverpercent);
                // In helicopter mode both lerp ends are 20, so the wheel height stays 20 whatever
                // falloverpercent is.
                if (helicoptermode)
                {
                    wheelrect.Height = (int)MathHelper.Lerp(20, wheelrect.Height, falloverpercent);
                }
                else
                {
                    wheelrect.Height = (int)MathHelper.Lerp(collrect1.Height, wheelrect.Height, falloverpercent);
                }
                bodyrect.X = (int)MathHelper.Lerp(collrect2.X, bodyrect.X, falloverpercent);
                bodyrect.Y = (int)MathHelper.Lerp(collrect2.Y, bodyrect.Y, falloverpercent);
                bodyrect.Width = (int)MathHelper.Lerp(collrect2.Width, bodyrect.Width, falloverpercent);
                bodyrect.Height = (int)MathHelper.Lerp(collrect2.Height, bodyrect.Height, falloverpercent);
                if (helicoptermode)
                {
                    // While upright in helicopter mode the body sits 20 px higher; the lift
                    // shrinks to 0 as falloverpercent reaches 1.
                    bodyrect.Y -= (int)(20 * (1 - falloverpercent));
                }
                // Triangle weight over helicoptertimer: 0 at 0, 1 at 600, back to 0 at 1200, and
                // negative outside that span. For example, a timer of 300 gives 1 - 300/600 = 0.5.
                float helicoptertimerpow = 1 - Math.Abs(600 - helicoptertimer) / 600f;
                if (helicoptertimerpow > 0)
                {
                    Vector2 camtarget = GetNearestPlayer(position);
                    float targetdistance = Distance(camtarget, position);
                    // The override grows only with distance beyond 100 px and is scaled by the
                    // triangle weight. For example, a player 400 px away with a weight of 0.5
                    // gives an override of 300 * 0.5 = 150 px along the angle between the two
                    // points.
                    float overridedistance = targetdistance - 100;
                    if (overridedistance < 0)
                    {
                        overridedistance = 0;
                    }
                    player.endlesscameraoverride = AngleToVector(AngleTo(camtarget, position)) * overridedistance * helicoptertimerpow;
                }
                // A value of 1 means normal movement. In the revenge phase it ramps up from 0, and
                // values below 1 steer and damp the base movement further down.
                float offscreenpercent = 1;
                // This is the scripted phase. Every cooldown and despawn timer is zeroed each
                // frame and combo drain is paused, and the block ends with a return, so none of
                // the chase, shooting or fluff logic below runs until the timer reaches 600.
                if (helicoptermode && helicoptertimer < 600)
                {
                    shootdelay = 0;
                    burntime = 0;
                    stoptime = 0;
                    Scoring.stopcombodrain = true;
                    deathdelay = 0;
                    bossdespawntimer = 0;
                    endlessbossalivetime = 0;
                    // While falling over, type-0 special tiles whose top lies between 0 and 50 px
                    // below position push the body sideways by one pixel per tile edge per frame.
                    if (falloverpercent > 0)
                    {
                        foreach (SpecialTile specialTile in specialobjects)
                        {
                            if (specialTile.type == 0 && specialTile.rect.Y > position.Y && specialTile.rect.Y < position.Y + 50)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    int tilex;
                                    if (i == 0)
                                    {
                                         // Loop plus camera converts the tile edge into the same X
                                         // space as position. The two while loops then shift it by
                                         // whole playwidths until it lands within 200 px of the
                                         // enemy, so wrapped copies are also caught.
                                         tilex = Loop(specialTile.rect.Left + camera);
                                    }
                                    else
                                    {
                                         tilex = Loop(specialTile.rect.Right + camera);
                                    }
                                    while (tilex < position.X - 200)
                                    {
                                        tilex += playwidth;
                                    }
                                    while (tilex > position.X + 200)
                                    {
                                        tilex -= playwidth;
                                    }
                                    // The edge counts when it falls inside the body span widened
                                    // by 4 px on each side. An edge left of the body centre moves
                                    // the enemy right and one on the right moves it left, so the
                                    // body slides off the edge.
                                    if (tilex > bodyrect.Left + position.X - 4 && tilex < bodyrect.Right + position.X + 4)
                                    {
                                        int centerx = bodyrect.Center.X + (int)position.X;
                                        if (tilex < centerx)
                                        {
                                            position.X++;
                                        }
                                        else
                                        {
                                            position.X--;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    invincible = true;
                    stretch = Vector2.One;
                    // Going up by 0.05 per frame, the fall-over completes in 20 frames and is then
                    // held at 1.
                    falloverpercent += 0.05f;
                    if (falloverpercent > 1)
                    {
                        falloverpercent = 1;
                    }
                    direction = -1;
                    animdirection = -1;
                    animation = 0;
                    animtimer = 0;
                    // The enemy hangs in place for the first 120 frames, then starts falling with
                    // 0.1 px/frame² of gravity.
                    if (helicoptertimer > 120)
                    {
                        speed.Y += 0.1f;
                    }
                    else
                    {
                        speed.Y = 0f;
                    }
                    speed.X = 0f;
                    base.Update();
                    // Two collision passes. The wheel and body flags tell StandardCollision which
                    // shape is being resolved, and numcollisions counts contacts across both
                    // passes.
                    numcollisions = 0;
                    collidedthisframe = false;
                    iswheelcollision = true;
                    StandardCollision(wheelrect, 2);
                    InWallCheck(wheelrect);
                    iswheelcollision = false;
                    isstandardcollision = true;
                    StandardCollision(bodyrect, 2);
                    InWallCheck(bodyrect);
                    isstandardcollision = false;
                    // More than 40 contacts in one frame is treated as being stuck. The code tries
                    // to carve out terrain, and if DestroyTerrainCircle returns 0 it moves the
                    // enemy to a spawn point found by FindSpawnPoint.
                    if (numcollisions > 40 && DestroyTerrainCircle(position, brickheight, 2f, 3) == 0)
                    {
                        position = FindSpawnPoint(position, false);
                    }
                    // Any contact resets the fall speed to 2, so the enemy settles slowly instead
                    // of building up gravity.
                    if (numcollisions > 0)
                    {
                        speed.Y = 2;
                    }
                    transformpercent = 0;
                    defluffed = true;
                    // helicoptertimer goes up by exactly one per frame, so this equality sends the
                    // endless-mode wave advance exactly once.
                    if (helicoptertimer == 200 && gamemode == GameMode.Endless)
                    {
                        advancewave = true;
                    }
                    if (!SoundTest.soundlocked)
                    {
                        // Linear fade to silence over 400 frames; a timer of 100 gives 1 - 100/400
                        // = 0.75 of the normal music volume.
                        float musicfadeout = 1 - helicoptertimer / 400f;
                        if (musicfadeout < 0)
                        {
                            musicfadeout = 0;
                        }
                        Sound.audioEngine.GetCategory("Music").SetVolume(Sound.musicvolume * Sound.musicvolumemult[Sound.currentsong] * musicfadeout);
                    }
                    helicoptertimer++;
                    // The platform collision points are emptied for the whole scripted phase.
                    if (platformCollisionPoint.Length > 0)
                    {
                        platformCollisionPoint = new Vector2[0];
                    }
                    return;
                }
                if (helicoptermode)
                {
                    // On the first frame after the scripted phase in endless mode, the wave number
                    // is cleared and terrain generation is asked to produce a blank stretch
                    // playwidth + 20 wide.
                    if (helicoptertimer == 600 && gamemode == GameMode.Endless)
                    {
                        clearwavenum = true;
                        terraingen.generateblanktime = playwidth + 20;
                        terraingen.generateblank = true;
                        generateterrain = true;
                    }
                    int revengetime = helicoptertimer - 600;
                    if (!SoundTest.soundlocked)
                    {
                        // musicfadein runs from 0 to 1 over 400 frames. Volume uses four times
                        // that value, capped at 1, so it is back to full 100 frames in, while
                        // pitch climbs from -1 to 0 across all 400. For example, revengetime 50
                        // gives fadein 0.125, a volume factor of 0.5 and a pitch of -0.875.
                        float musicfadein = revengetime / 400f;
                        if (musicfadein > 1)
                        {
                            musicfadein = 1;
                        }
                        Sound.audioEngine.GetCategory("Music").SetVolume(Sound.musicvolume * Sound.musicvolumemult[Sound.currentsong] * Math.Min(musicfadein * 4, 1));
                        Sound.musicpitch = -1 + musicfadein;
                    }
                    helicoptertimer++;
                    // Ramps from 0 to 1 over 500 frames, and also sets the damage defense for that
                    // ramp.
                    offscreenpercent = MathHelper.Clamp(revengetime / 500f, 0, 1);
                    defensepercent = offscreenpercent;
                    Scoring.stopcombodrain = false;
                    name = "Desibon's Revenge";
                    invincible = false;
                    defluffed = true;
                    // Each frame removes a fixed 1/150 and then 4% of what remains, clamped at 0.
                    // Starting from 1, one frame gives 0.99333 and then 0.99333 - 0.03973 ≈
                    // 0.9536.
                    falloverpercent -= 0.006666667f;
                    falloverpercent += 0 - falloverpercent * 0.04f;
                    if (falloverpercent < 0)
                    {
                        falloverpercent = 0;
                    }
                    // The left-facing still pose is kept until the enemy is fully upright again.
                    if (falloverpercent > 0)
                    {
                        direction = -1;
                        animdirection = -1;
                        animation = 0;
                        animtimer = 0;
                    }
                }
                if (helicoptermode)
                {
                    // Refreshed every frame so platform collision stays off the whole time it is
                    // flying.
                    platformdisabletime = 10;
                    Vector2 nearestPlayer = GetNearestPlayer(position);
                    // Proximity is measured from where the enemy will be in 60 frames at its
                    // current speed. It is 1 at 0 px and 0 at 350 px, then doubled, clamped and
                    // shifted into 1..2. For example, 262.5 px gives 0.25, then 0.5, then 1.5, and
                    // chasespeed eases toward it by 1/20 of the gap per frame.
                    float proximity = 1 - Distance(position + speed * 60, nearestPlayer) / 350;
                    proximity = MathHelper.Clamp(proximity * 2, 0, 1) + 1;
                    chasespeed += (proximity - chasespeed) / 20;
                    // When the player is more than 50 px below, there is a 1-in-brickheight chance
                    // per frame to start a descent lasting as many frames as the vertical gap. A
                    // new descent is only armed on a frame where movedowntime is exactly 0.
                    if (nearestPlayer.Y > position.Y + 50 && rand.Next(0, brickheight) == 0 && movedowntime == 0)
                    {
                        movedowntime = (int)(nearestPlayer.Y - position.Y);
                    }
                    // The && binds first. The enemy eases downward during a descent, or when it
                    // faces the player and is no more than 20 px below them; otherwise it climbs
                    // by 0.1 per frame.
                    if (movedowntime > 0 || Math.Sign(nearestPlayer.X - position.X) == direction && position.Y < nearestPlayer.Y + 20)
                    {
                        speed.Y += (chasespeed * 2 - speed.Y) / 40;
                    }
                    else
                    {
                        speed.Y -= 0.1f;
                    }
                    movedowntime--;
                    // Horizontal speed eases toward direction * chasespeed * 2, which is 2 to 4
                    // px/frame.
                    speed.X += (direction * chasespeed * 2 - speed.X) / 10;
                    // The rotor pitch target is (proximity - 1) / 2 + 0.5, so it runs from 0.5
                    // when far away to 1 when close.
                    helicopterpitch += ((proximity - 1) / 2 + 0.5f - helicopterpitch) / 20;
                }
                else
                {
                    // On the ground the rotor pitch fades toward 0, and gravity of 0.1 is capped
                    // at a fall speed of 6.
                    helicopterpitch += 0 - helicopterpitch / 20;
                    speed.Y += 0.1f;
                    if (speed.Y > 6)
                    {
                        speed.Y = 6;
                    }
                }
                float platformfallspeed = 2;
                // After more than 6 frames of platform contact without a hit, the vertical speed
                // is pinned to 2 so the enemy rests on the platform.
                if (platformcollisiontime > 6 && !hit)
                {
                    speed.Y = platformfallspeed;
                }
                if (offscreenpercent < 1)
                {
                    if (GetNearestPlayer(position).X > position.X)
                    {
                        direction = 1;
                    }
                    else
                    {
                        direction = -1;
                    }
                }
                // During the ramp, speed is temporarily blended toward 4 px/frame straight at the
                // nearest player and then scaled by offscreenpercent, for the base movement only.
                // The stored speed is restored afterwards. At 0 the weight is fully on homing, but
                // the scale of 0 means no movement at all.
                if (offscreenpercent < 1)
                {
                    Vector2 savedspeed = speed;
                    speed = Vector2.Lerp(speed, AngleToVector(AngleTo(position, GetNearestPlayer(position))) * 4, 1 - offscreenpercent);
                    speed *= offscreenpercent;
                    base.Update();
                    speed = savedspeed;
                }
                else
                {
                    base.Update();
                }
                // Shooting sets stoppercent to 1, and it decays back to 0 over 10 frames.
                stoppercent -= 0.1f;
                if (stoppercent < 0)
                {
                    stoppercent = 0;
                }
                // The muzzle sits 70 px ahead and 45 px up, scaled by stretch. Y blends from 50
                // when stretch.Y is 0 to -45 at 1, and the point is then rotated with the drawn
                // body around a pivot 20 * stretch.Y above position.
                Vector2 shotoffset = new Vector2(70 * direction, -45);
                shotoffset.X *= stretch.X;
                shotoffset.Y = MathHelper.Lerp(50, shotoffset.Y, stretch.Y);
                shotoffset = RotateVectorAroundPoint(shotoffset, new Vector2(0, -20 * stretch.Y), GetDrawAngle());
                helicopter.Pitch = helicopterpitch;
                // Rotor volume is twice the pitch, capped at 1, so it is full from pitch 0.5
                // upward, then scaled by player proximity and the sound setting.
                helicopter.Volume = Math.Min(helicopterpitch * 2, 1) * Sound.GetVolumeMultPlayerProximity(position, 700, 1200) * Sound.soundvolume;
                helicopter.Pan = Sound.GetPan(position);
                // bleattime counts down and re-rolls to 120–299 frames when it reaches 0 or on a
                // frame where the fluff burst.
                bleattime--;
                if (bleattime == 0 || fluffexploded)
                {
                    bleattime = -1;
                }
                if (bleattime <= 0)
                {
                    bleattime = rand.Next(120, 300);
                }
                // Same two-pass collision as the scripted phase, but collidedthisframe is saved
                // after the wheel pass so the ground test below ignores contacts from the body
                // pass.
                numcollisions = 0;
                collidedthisframe = false;
                iswheelcollision = true;
                StandardCollision(wheelrect, 2);
                InWallCheck(wheelrect);
                bool wheelcollided = collidedthisframe;
                iswheelcollision = false;
                isstandardcollision = true;
                StandardCollision(bodyrect, 2);
                InWallCheck(bodyrect);
                isstandardcollision = false;
                if (numcollisions > 40 && DestroyTerrainCircle(position, brickheight, 2f, 3) == 0)
                {
                    position = FindSpawnPoint(position, false);
                }
                // On the ground out of helicopter mode, horizontal speed eases toward 2 px/frame
                // in the facing direction.
                if ((collidedthisframe || platformcollisiontime > 0) && !helicoptermode)
                {
                    speed.X += (direction * 2 - speed.X) / 10;
                }
                // Ledge test: from each bottom corner of collrect1, probe downward in 2 px steps
                // for up to 18 px. A depth of 18 means no ground was found. If only the leading
                // side has no ground, the enemy treats it like a wall through HitSide, drops
                // horizontal knockback and halves its forward speed.
                if (wheelcollided && !helicoptermode)
                {
                    int ledgecheckdepth = 18;
                    int ledgecheckstep = 2;
                    int leftdepth = 0;
                    while (leftdepth < ledgecheckdepth && !TerrainCheckCamera(position + new Vector2(collrect1.Left, collrect1.Bottom + 2 + leftdepth)))
                    {
                        leftdepth += ledgecheckstep;
                    }
                    int rightdepth = 0;
                    while (!TerrainCheckCamera(position + new Vector2(collrect1.Right, collrect1.Bottom + 2 + rightdepth)) && rightdepth < ledgecheckdepth)
                    {
                        rightdepth += ledgecheckstep;
                    }
                    if (rightdepth == ledgecheckdepth && leftdepth < ledgecheckdepth && direction > 0)
                    {
                        HitSide(1);
                        knockback.X = 0;
                        if (speed.X > 0)
                        {
                            speed.X /= 2;
                        }
                    }
                    if (leftdepth == ledgecheckdepth && rightdepth < ledgecheckdepth && direction < 0)
                    {
                        HitSide(-1);
                        knockback.X = 0;
                        if (speed.X < 0)
                        {
                            speed.X /= 2;
                        }
                    }
                }
                // Both counters go down every frame and may go negative; other code only tests
                // whether they are above 0 or above 6–7.
                collisiontime--;
                platformcollisiontime--;
                // In helicopter mode a hit adds the whole knockback to speed at once. Otherwise
                // knockback is fed in at one twentieth per frame below.
                if (helicoptermode && hit)
                {
                    speed += knockback;
                    knockback = Vector2.Zero;
                }
                hit = false;
                if (knockback != Vector2.Zero)
                {
                    // Upward knockback on a frame with a collision cancels the downward speed, so
                    // the launch is not absorbed by the ground.
                    if (knockback.Y < 0 && speed.Y > 0 && collidedthisframe)
                    {
                        speed.Y = 0;
                    }
                    speed += knockback / 20;
                    // Upward knockback while on a platform drops the platform contact and disables
                    // platforms for 2 frames so the enemy can leave it.
                    if (knockback.Y < -0.1f && speed.Y > 0 && platformcollisiontime > 7)
                    {
                        speed.Y = 0;
                        platformcollisiontime = 0;
                        platformdisabletime = 2;
                    }
                }
                if (!helicoptermode)
                {
                    // fluffexploded stays true for one frame only. During that frame it also
                    // resets bleattime (read earlier) and stops a kick in Damage from bursting the
                    // fluff again.
                    if (fluffexploded)
                    {
                        fluffexploded = false;
                    }
                    if (CollisionRadiusPlayer(position, 40, 5, this) == 2)
                    {
                        FluffExplode(0.5f);
                        fluffexploded = true;
                    }
                }
                else if (offscreenpercent > 0.9f)
                {
                    // The zap period is 90 frames. Version 3 shortens it with deltalevel, from 90
                    // at 0 to 50 at 1, giving 70 at 0.5.
                    int zapinterval = 90;
                    if (version == 3)
                    {
                        zapinterval = (int)MathHelper.Lerp(90, 50, deltalevel);
                    }
                    if (frame % zapinterval == 0)
                    {
                        if (Randomized)
                        {
                            PandemoniumShot(2, 1f, position + new Vector2(0, 15), (float)Math.PI / 2f, true);
                        }
                        else
                        {
                            Sound.Play("zap", 0.5f, 0f, true, position);
                            DesouckShot desouckShot = new DesouckShot(position + new Vector2(0, 15), RandAngle(), 0.5f, 0, 0, this);
                            desouckShot.totalsize /= 2;
                            desouckShot.speed = new Vector2(0, 0.5f);
                            desouckShot.remainingtime = (int)(desouckShot.remainingtime * 0.75f);
                        }
                    }
                    // Touching the player knocks the helicopter away at 8 px/frame and zeroes
                    // chasespeed, so its chase speed builds up again from 0.
                    if (CollisionRadiusPlayer(position, 30, version > 0 ? 10 : 5, this) == 2)
                    {
                        speed = AngleToVector(AngleTo(player.positioncenter(), position)) * 8;
                        chasespeed = 0f;
                    }
                }
                if (defluffed)
                {
                    // The shot period in frames is 110 - 20 * enemytype, floored at 40: type 0
                    // gives 110, type 2 gives 70 and type 4 or above gives 40. shootdelay goes
                    // past 1 after that many frames.
                    int shotinterval = 110 - enemytype * 20;
                    if (shotinterval < 40)
                    {
                        shotinterval = 40;
                    }
                    shootdelay += 1f / shotinterval;
                    // Until donewithrandomshots is set, shootdelay is capped at 0.5, so the shot
                    // below never fires.
                    if (shootdelay > 0.5f && !donewithrandomshots)
                    {
                        shootdelay = 0.5f;
                    }
                    if (falloverpercent > 0)
                    {
                        shootdelay = 0;
                    }
                    if (shootdelay > 1 && !turning)
                    {
                        stoppercent = 1;
                        if (helicoptermode)
                        {
                            // Helicopter attacks alternate between patterns 0 and 1.
                            PandemoniumShot(attacknum, 1 + enemytype, position + shotoffset, AngleTo(Vector2.Zero, new Vector2(direction, 0)), true);
                            attacknum++;
                            attacknum %= 2;
                        }
                        else if (Randomized)
                        {
                            PandemoniumShot(3, 1 + enemytype, position + shotoffset, AngleTo(Vector2.Zero, new Vector2(direction, 0)), true);
                        }
                        else
                        {
                            // The two NabbelShots share one shot id and differ only in the sign of
                            // their vertical speed, 3 px/frame forward with one going up and one
                            // going down.
                            int newshotid = NewShotID();
                            for (int side = -1; side <= 1; side += 2)
                            {
                                NabbelShot nabbelShot = new NabbelShot
                                (position + shotoffset, new Vector2(direction * 3, side), 2, 0, this, side == 1);
                                nabbelShot.shotid = newshotid;
                            }
                        }
                        shootdelay = 0f;
                        // After a shot there is a 50% chance to turn toward the nearest player, or
                        // 75% in helicopter mode because of the second roll.
                        if (rand.Next(0, 2) == 0 || (helicoptermode && rand.Next(0, 2) == 0))
                        {
                            if (GetNearestPlayer(position).X > position.X)
                            {
                                direction = 1;
                            }
                            else
                            {
                                direction = -1;
                            }
                        }
                    }
                    fluffregrowtime++;
                    // Fluff regrows after 600 frames defluffed or once damage this cycle exceeds a
                    // third of hitpointmax, but never for database entries or in helicopter mode.
                    // fluffhp and the spore counter both restart from 0.
                    if ((fluffregrowtime > 600 || damagethiscycle > hitpointmax / 3) && !inDatabase && !helicoptermode)
                    {
                        fluffhp = 0;
                        numgertars = 0;
                        defluffed = false;
                    }
                }
                else
                {
                    shootdelay = 0;
                }
                if (defluffed)
                {
                    // The visual transform eases by 1/30 of the gap per frame, toward 0 when
                    // defluffed and toward 1 when fluffed.
                    transformpercent += 0 - transformpercent / 30;
                }
                else
                {
                    transformpercent += (1 - transformpercent) / 30;
                }
                // Losing 1/30 per frame only while grounded, jumpdelay starts a jump after 30
                // grounded frames.
                if (collisiontime > 0 || platformcollisiontime > 7)
                {
                    jumpdelay -= 0.033333335f;
                }
                if (jumpdelay < 0)
                {
                    jumpframe = 1;
                    jumpdelay = 1;
                }
                // Jump sequence: frames 2–19 crouch toward stretch.Y 0.8, frame 20 decides the
                // jump, frames 23–90 wobble, and the sequence ends after 90.
                if (jumpframe > 0)
                {
                    jumpdelay = 1;
                    jumpframe++;
                    if (jumpframe < 20)
                    {
                        stretch.Y += (0.8f - stretch.Y) / 10;
                    }
                    if (jumpframe == 20)
                    {
                        // Jumps from the ground, or from a platform in the lower half of the play
                        // area or when the level loops vertically, are strong launches with upward
                        // knockback near 17.5. Jumps from a platform in the upper half are only a
                        // small hop with platforms disabled for brickheight frames, so the enemy
                        // drops through. In mid-air the jump is cancelled.
                        if (collisiontime > 0 || (platformcollisiontime > 0 && (position.Y > playheight / 2 || loopvertically)))
                        {
                            knockback.Y = -17.5f + (RandUnit() * 0.5f);
                            platformcollisiontime = 0;
                            platformdisabletime = 5;
                            position.Y -= 2;
                            speed.Y = 0;
                        }
                        else if (platformcollisiontime > 0)
                        {
                            speed.Y = -2;
                            platformdisabletime = brickheight;
                            platformcollisiontime = 0;
                            speed.X /= 2;
                        }
                        else
                        {
                            jumpframe = 0;
                        }
                    }
                    if (jumpframe > 22)
                    {
                        // The wobble weight fades from 1 at frame 20 to 0 at frame 90, and is 0.5
                        // at frame 55. jumpframe / 3 is integer division, so the sine steps once
                        // every 3 frames.
                        float wobble = 1 - (jumpframe - 20) / 70f;
                        if (wobble < 0)
                        {
                            wobble = 0;
                        }
                        float targetstretch = 1 + wobble * 0.2f + (float)Math.Sin(jumpframe / 3) * wobble * 0.15f;
                        stretch.Y += (targetstretch - stretch.Y) / 4;
                    }
                    // Width is tied to height so that stretch.X + stretch.Y stays 2, giving
                    // squash-and-stretch.
                    stretch.X = 2 - stretch.Y;
                    if (jumpframe > 90)
                    {
                        jumpframe = 0;
                    }
                }
                else
                {
                    stretch += (Vector2.One - stretch) / 20;
                }
                if (stretchlandingtime > 0)
                {
                    // Each landing frame moves 0.02 from height into width.
                    stretch += new Vector2(0.1f, -0.1f) / 5;
                    stretchlandingtime--;
                }
                // The lists are rebuilt every frame in matching order: a radius-35 circle at (0,
                // -70) and a lower circle at (0, -10) that shrinks from 50 to 40 once the fluff is
                // gone.
                collisionradius.Clear();
                collisionradius.Add(35);
                if (defluffed)
                {
                    collisionradius.Add(40);
                }
                else
                {
                    collisionradius.Add(50);
                }
                collisionoffset.Clear();
                collisionoffset.Add(new Vector2(0, -70));
                collisionoffset.Add(new Vector2(0, -10));
                // The single platform foot point at the bottom of collrect1 is removed while
                // platforms are disabled or the enemy is fallen over, and added back only when the
                // array is empty.
                if (platformdisabletime > 0)
                {
                    platformdisabletime--;
                    if (platformCollisionPoint.Length == 1)
                    {
                        platformCollisionPoint = new Vector2[0];
                    }
                }
                else if (falloverpercent > 0)
                {
                    if (platformCollisionPoint.Length == 1)
                    {
                        platformCollisionPoint = new Vector2[0];
                    }
                }
                else if (platformCollisionPoint.Length == 0)
                {
                    platformCollisionPoint = new[] { new Vector2(0, collrect1.Bottom) };
                }
                animtimer++;
                // Animation frames advance every 4 ticks while turning and every 2 otherwise. A
                // turn plays 4 frames and then flips the drawn facing, and the normal cycle is 8
                // frames.
                if (animtimer >= 4 || (!turning && animtimer >= 2))
                {
                    animation++;
                    animtimer = 0;
                    if (turning && animation >= 4)
                    {
                        animation = 0;
                        turning = false;
                        animdirection = -animdirection;
                    }
                    if (animation >= 8)
                    {
                        animation = 0;
                    }
                }
                // A turn starts on a frame boundary when the drawn facing lags behind direction,
                // but only when the shot cooldown is at least 0.2 or the enemy is fluffed, and
                // only after donewithrandomshots.
                if (direction != animdirection && !turning && animtimer == 0 && (shootdelay >= 0.2f || !defluffed) && (donewithrandomshots == true))
                {
                    turning = true;
                    animation = 0;
                }
                // One spore is allowed for every 12 fluffhp, and at most one spawns per frame; 100
                // fluffhp allows 8.
                int targetgertars = fluffhp / 12;
                if (targetgertars > numgertars)
                {
                    // The spawn point is random inside a 30×50 ellipse centred 10 px above
                    // position. Each particle's acceleration brings its velocity to (0, -2) by the
                    // end of its lifetime.
                    Vector2 sporeposition = position + AngleToVector(RandAngle()) * new Vector2(30, 50) * RandUnit() + new Vector2(0, -10);
                    for (int j = 0; j < 20; j++)
                    {
                        Vector2 offset = AngleToVector(RandAngle()) * new Vector2(30, 30) * RandUnit();
                        Vector2 particlespeed = offset / 20;
                        int lifetime = rand.Next(20, 40);
                        Particle particle = new Particle(sporeposition, particlespeed, 10, 2, 0, Color.White, Color.White, RandUnit() * 5, lifetime, 4);
                        particle.acceleration = (new Vector2(0, -2) - particlespeed) / lifetime;
                    }
                    // A spawn point inside terrain is stepped up to 10 times by one unit against
                    // the (0, 1) direction until it is clear.
                    if (TerrainCheckCamera(sporeposition))
                    {
                        for (int k = 0; k < 10; k++)
                        {
                            if (TerrainCheckCamera(sporeposition))
                            {
                                sporeposition -= AngleToVector(AngleTo(Vector2.Zero, new Vector2(0, 1)));
                            }
                        }
                    }
                    Gertar gertar = new Gertar(0, 2, sporeposition, true);
                    gertar.position = sporeposition;
                    gertar.speed = new Vector2(RandUnit(), -2 + (RandUnit() / 2));
                    // The launch is rotated by the angle of (0, 1) minus π/2 and scaled by 4, and
                    // any downward part is quartered so spores mostly fly upward.
                    gertar.speed = RotateVectorAroundPoint(gertar.speed, Vector2.Zero, AngleTo(Vector2.Zero, new Vector2(0, 1)) - (float)Math.PI / 2f);
                    gertar.speed *= 4f;
                    if (gertar.speed.Y > 0)
                    {
                        gertar.speed.Y /= 4f;
                    }
                    // Spores are weakened Gertars: quarter hit points, no threat, no item or
                    // weapon drops and no kill count. They plant after 180–239 frames and are
                    // invincible for their first 20.
                    gertar.nokillincrement = true;
                    Sound.Play("shot2", 1f, 1f, true, position);
                    Sound.Play("swosh", 1f, 0f, true, position);
                    gertar.notplantedyet = true;
                    gertar.spore = true;
                    gertar.threat = 0;
                    gertar.hitpoints /= 4;
                    gertar.hitpointmax /= 4;
                    gertar.spawnframe = 19;
                    gertar.popuptimer = rand.Next(180, 240);
                    gertar.donotspawnitems = true;
                    gertar.willdropweapon = false;
                    gertar.invincibletime = 20;
                    numgertars++;
                }
            }
            /// <summary>
            /// The index of each entry is the num passed to SetOptionNum.
            /// </summary>
            public override string[] GetOptionStrings()
            {
                return new string[]
                {
                    "Facing left",
                    "Facing right"
                };
            }
            /// <summary>
            /// Option 0 faces left and any other value faces right. Database entries with an odd
            /// version + enemytype are mirrored, and a horizontally flipped level mirrors the
            /// result again. For example, version 1, type 0 and option 0 ends up facing right in an
            /// unflipped level.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                if (num == 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
                if (inDatabase && (version + enemytype) % 2 == 1)
                {
                    direction = -direction;
                }
                if (IsLevelFlippedHorizontally())
                {
                    direction *= -1;
                }
                base.SetOptionNum(num);
            }
            /// <summary>
            /// Three paths: fluffed non-kick hits are absorbed by fluff, kicks on fluff do no
            /// damage, and all other hits are added to damagethiscycle before going through the
            /// base handler.
            /// </summary>
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // When defluffed on the ground, knockback is always pushed vertically away from
                // the nearest player: upward by at least 0.1 when below them, downward when above.
                if (defluffed && !helicoptermode)
                {
                    if (position.Y > GetNearestPlayer(position).Y)
                    {
                        knockbackdir.Y = MathHelper.Min(knockbackdir.Y, -0.1f);
                    }
                    else
                    {
                        knockbackdir.Y = MathHelper.Max(knockbackdir.Y, 0.1f);
                    }
                }
                if (defluffed && helicoptermode)
                {
                    hitknockback /= 2f;
                }
                // While fluffed, a hit is fully added to fluffhp but only half of it reaches hit
                // points; 30 damage adds 30 to fluff and deals 15. Damage of 65530 or more and
                // kicks skip this path.
                if (damage > 0 && !defluffed && CheckCollisionInfo("kick") == 0 && damage < 65530)
                {
                    fluffhp += damage;
                    damage /= 2;
                    // Hitbox 0 takes the hit with full defense, while other hitboxes take it with
                    // no defense and half hit intensity. defensepercent is set back to 1 after the
                    // call.
                    if (hitboxid == 0)
                    {
                        defensepercent = 1;
                    }
                    else
                    {
                        defensepercent = 0;
                        hitintensity /= 2;
                    }
                    base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    defensepercent = 1;
                    if (hitboxid != 0)
                    {
                        damagecolor = 0;
                    }
                    // Reaching 100 fluff caps it, starts a new regrowth cycle, defluffs, records
                    // the shot so it is not counted again, bursts the fluff and repeats a
                    // zero-damage base hit for the hit effects.
                    if (fluffhp >= 100)
                    {
                        fluffhp = 100;
                        damagethiscycle = 0;
                        fluffregrowtime = 0;
                        defluffed = true;
                        hitby.Add(shotid);
                        hittime.Add(0);
                        FluffExplode(1);
                        base.Damage(hitposition, 0, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
                    }
                    // Absorbed hits always report a full hit, whether or not the fluff burst.
                    return DamageRet.HitFull;
                }
                // A kick on fluff deals no damage and marks the hit. It bursts the fluff at half
                // size and adds a guard particle, but at most once until Update clears
                // fluffexploded.
                if (CheckCollisionInfo("kick") > 0 && !defluffed)
                {
                    hitby.Add(shotid);
                    hittime.Add(0);
                    hit = true;
                    hitthisframe = true;
                    if (!fluffexploded)
                    {
                        fluffexploded = true;
                        FluffExplode(0.5f);
                        new ParticleGuard(position + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 10, 1f, ParticleGuard.PType.Guard);
                    }
                    damage = 0;
                }
                // Defluffed hits, large hits and zeroed kicks are all tallied here, and this total
                // drives fluff regrowth in Update.
                damagethiscycle += damage;
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            /// <summary>
            /// Spawns 50 * amount fluff particles, so 0.5 gives 25, in the same ellipse as the
            /// spores. Lifetimes run from 20 up to brickheight - 1 frames, and each particle drifts
            /// to (0, -2) by the end of its life. A single swoosh sound plays with the burst.
            /// </summary>
            public void FluffExplode(float amount)
            {
                for (int i = 0; i < 50 * amount; i++)
                {
                    Vector2 offset = AngleToVector(RandAngle()) * new Vector2(30, 50) * RandUnit() + new Vector2(0, -10);
                    Vector2 particlespeed = offset / 20;
                    int lifetime = rand.Next(20, brickheight);
                    Particle particle = new Particle(position + offset, particlespeed, 10, 3, 0, Color.White, Color.White, RandUnit() * 5, lifetime, 4);
                    particle.acceleration = (new Vector2(0, -2) - particlespeed) / lifetime;
                }
                Sound.Play("swosh", 1f, 0f, true, position);
            }
        }
    }
}
