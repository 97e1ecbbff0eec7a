/*
 * Runs the per-frame update for two AstralBlade attacks, a downward stab and a dash. Each branches
 * on ownedbyenemy, so the same code drives either the player or the arikan object. UpdateDownstab
 * has three phases. A backward wind-up runs while time is below 1. A steered dive follows and
 * lasts until ground, wall or a hit. At power 2 or more, a landing arms laserexplodetimer, which
 * fires a fan of beam hit tests when it counts down. UpdateDash pushes the owner forward while
 * time is below 1 and saves a slice position every second frame into dashslicepositions. It then
 * replays cuts at those positions over 40 ticks of dashslicetime. Both methods end the shot by
 * setting delete. Positions kept across frames are stored with camera removed and have it added
 * back when used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class AstralBlade : PlayerShot
        {
            /// <summary>
            /// Called once per frame. The wind-up runs while time &lt; 1. The dive runs after that
            /// while laserexplodetimer is below zero. The countdown block runs once a power 2+
            /// landing has set laserexplodetimer positive.
            /// </summary>
            void UpdateDownstab()
            {

                // Beam reach for the detonation. Combined with laserspeed below, the player's beam
                // span is 300 * 1.2 = 360 and arikan's is 200 * 0.8 = 160.
                float radius = 300;

                if (ownedbyenemy)
                    radius = 200;

                if (!ownedbyenemy)
                {
                    // The player side tops up its cooldown and checks for interruption only while
                    // no detonation is armed. Once laserexplodetimer is positive, the countdown
                    // continues even if the player is stunned.
                    if (laserexplodetimer < 0)
                    {
                        SetCooldown(10);
                        // A stun or enemy control cancels the attack at once, before any movement
                        // is applied this frame.
                        if (player.stunframes > 0 || player.enemycontrolling != null)
                        {
                            delete = true;
                            return;
                        }
                        // At time 0, the first update, player input is locked for 23 frames; the
                        // dive later re-locks it two frames at a time.
                        if (time == 0)
                            player.noinputframes = 23;
                    }
                }

                // Wind-up: time climbs by 1/30 per frame, or 2/30 when power > 0, so it lasts
                // about 30 or 15 frames. During it the owner is pushed back and up with a speed
                // that shrinks toward zero as time nears 1.
                if (time < 1)
                {
                    if (!ownedbyenemy)
                    {

                        if (power > 0 && player.invincibilityframes < 5)
                            player.invincibilityframes = 5;

                        player.animation = 3;
                        float animlen = Player.bokianimation[3, Player.length];

                        // Plays animation 3 backwards. At time 0 the frame is the animation's full
                        // length, and it approaches 0 as time approaches 1.
                        player.frame = animlen - time * animlen;
                    }

                    time += 1f / 30f;

                    if (!ownedbyenemy)
                    {
                        // The player's speeds are written without a direction factor while
                        // arikan's X is multiplied by direction, so player.xspeed is
                        // facing-relative. On the first frame time is already 1/30, so both
                        // components are -7 * 29/30, about -6.77.
                        player.xspeed =
                            -7 * (1 - time);
                        player.yspeed =
                            -7 * (1 - time);
                    }
                    else
                    {
                        arikan.speed.X =
                            -7 * (1 - time) * direction;
                        arikan.speed.Y =
                            -7 * (1 - time);
                    }

                    // With power, the wind-up runs twice as fast and the push doubles. Power 2
                    // multiplies again by 1.5 for the player (2 for arikan), so the player's
                    // first-frame push is about -6.77 * 3 = -20.3.
                    if (power > 0)
                    {
                        time += 1f / 30f;

                        if (ownedbyenemy)
                            arikan.speed *= 2;
                        else
                        {
                            player.xspeed *= 2;
                            player.yspeed *= 2;
                        }
                    }
                    if (power >= 2)
                    {
                        if (ownedbyenemy)
                            arikan.speed *= 2;
                        else
                        {
                            player.xspeed *= 1.5f;
                            player.yspeed *= 1.5f;
                        }
                    }

                    if (!ownedbyenemy)
                    {
                        player.direction = direction;
                        player.onground = false;
                    }
                    else
                        arikan.direction = direction;
                }
                else if (laserexplodetimer < 0)
                {
                    // After 120 dive frames, a shot whose arikan is null can be cancelled by
                    // pressing jump.
                    if (frame > 120 && arikan == null
                        && input.Jump() == input.push)
                        delete = true;

                    if (!ownedbyenemy)
                    {
                        player.SetPlayerAnim(2);
                        player.frame = 2;
                    }



                    // Speed moves 20% of the way to the target each frame, but the first dive
                    // frame (frame 0) snaps straight to it with lerpamount 1.
                    float lerpamount = .2f;

                    if (frame == 0)
                    {
                        lerpamount = 1;
                        if (power > 0)
                            PlaySoundsBoki(new int[] { 1, 5, 3 }, 2f);

                        Sound.Play("shing", .5f, 0f);
                    }

                    // Fading echoes of the shing sound at frames 0, 7, 14, 21 and 28. frame / 7 is
                    // integer division, so at frame 14 the volume is (1 - 2 / 5) * .3 = .18.
                    if (frame % 7 == 0 && frame / 7 < 5)
                        Sound.Play("shing", (1 - frame / 7 / 5f) * .3f, 0f);

                    if (frame % 15 == 0 && power > 0)
                        Sound.Play("pulse", .3f, -1f);

                    // At power 2 or more, each 15-frame pulse plays three times with rising pitch
                    // arguments, since the power > 0 pulse above also fires.
                    if (frame % 15 == 0 && power > 1)
                    {
                        Sound.Play("pulse", .3f, 0f);
                        Sound.Play("pulse", .3f, .3f);
                    }

                    // Steering is read as facing-relative values. buttonheld is +1 toward the
                    // facing direction and -1 away from it; right wins over left and down over up
                    // because they are checked later. An enemy has no input and steers by 2 -
                    // power instead.
                    int buttonheld = 0;
                    int yholdamount = 0;
                    if (!ownedbyenemy)
                    {
                        if (input.Left() == input.push || input.Left() == input.hold)
                            buttonheld = -1 * direction;
                        if (input.Right() == input.push || input.Right() == input.hold)
                            buttonheld = direction;
                        if (input.Up() == input.push || input.Up() == input.hold)
                            yholdamount = -1;
                        if (input.Down() == input.push || input.Down() == input.hold)
                            yholdamount = 1;
                    }
                    else
                        buttonheld = 2 - power;

                    Vector2 speed = ownedbyenemy ? arikan.speed
                        * new Vector2(direction, 1)
                        : new Vector2(player.xspeed, player.yspeed);
                    // Example: holding forward and down gives 1 - 1 = 0, and holding forward and
                    // up gives 2, which the clamp cuts to 1.
                    float angleholdamount = buttonheld - yholdamount;

                    angleholdamount = MathHelper.Clamp(angleholdamount, -1, 1);

                    // Below power 2 steering is squeezed to .6 of its range and shifted by -.2. It
                    // then spans -0.8 to 0.4, and no input gives -0.2.
                    if(power < 2)
                        angleholdamount = angleholdamount * .6f - .2f;

                    // The target speed is 15 at angle PiOver4 minus half the steer value. With no
                    // input below power 2, that angle is Pi/4 + 0.1 radians.
                    Vector2 to = AngleToVector(-angleholdamount / 2 + MathHelper.PiOver4) * 15;//desired speed

                    // Superpower and power 2 each multiply the target by 1.5, so the target
                    // reaches at most 15 * 2.25 = 33.75.
                    if (!ownedbyenemy && player.superpowerpercent > 0)
                        to *= 1.5f;

                    if (power >= 2)
                        to *= 1.5f;

                    speed = Vector2.Lerp(speed, to, lerpamount);

                    // Writes the blended speed back; arikan's X is turned back into world terms by
                    // multiplying with direction again.
                    if (!ownedbyenemy)
                    {
                        player.xspeed = speed.X;
                        player.yspeed = speed.Y;
                    }
                    else
                    {
                        arikan.speed = speed;
                        arikan.speed.X *= direction;
                    }

                    if (!ownedbyenemy)
                    {
                        // Re-locking input for 2 frames on every dive frame hands control back
                        // shortly after the dive ends. angledraw tilts the sprite from the speed
                        // with X negated.
                        player.noinputframes = 2;
                        if (player.invincibilityframes < 5)
                            player.invincibilityframes = 5;
                        player.direction = direction;

                        player.angledraw = AngleTo(Vector2.Zero,
                         new Vector2(-player.xspeed, player.yspeed)) + 2;
                    }

                    float angle;

                    Vector2 v;//pos at end of slice

                    // angle is the direction of travel in world terms (player xspeed times
                    // direction). v is the point 60 units ahead along it, where the slice
                    // particles spawn.
                    if (!ownedbyenemy)
                    {
                        angle = AngleTo(Vector2.Zero,
                             new Vector2(player.xspeed * direction, player.yspeed));

                        v = player.positioncenter() + AngleToVector(angle) * 60;
                    }
                    else
                    {
                        angle = AngleTo(Vector2.Zero,
                         arikan.speed);

                        v = arikan.position + AngleToVector(angle) * 60;
                    }

                    Vector2 starpos;

                    if (!ownedbyenemy)
                        starpos = player.positioncenter();
                    else
                        starpos = arikan.position;


                    // Trail flashes appear every third frame with power. G is 255 when direction
                    // is below zero and 0 otherwise. The trail is darkened more toward black below
                    // power 2 (.85) than at power 2 (.6).
                    if (frame % 3 == 0 && power > 0)
                    {
                        Color col;
                        col = new Color(255, 0, 128);

                        if (direction < 0)
                            col.G = 255;
                        else
                            col.G = 0;

                        if (frame == 0)
                            new Particle(starpos, Vector2.Zero, 3, 0, 7, col, Color.Black, 0, 90, new Vector2(.4f, 1), new Vector2(.4f, 1), angle, 7);
                        else if (power >= 2)
                        {
                            col = Color.Lerp(col, Color.Black, .6f);

                            new Particle(starpos, Vector2.Zero, 5, 0, 4, col, Color.Black, RandUnit() * 2, 120, new Vector2(.4f, 1), new Vector2(.4f, 1), angle, 7);


                        }
                        else
                        {
                            col = Color.Lerp(col, Color.Black, .85f);

                            new Particle(starpos, Vector2.Zero, 5, 0, 4, col, Color.Black, RandUnit() * 2, 80, new Vector2(.4f, 1), new Vector2(.4f, 1), angle, 7);
                        }
                    }

                    // An opening flash for frames 0 to 3; its sizes shrink by b = 1 - frame / 4,
                    // from 1 down to .25.
                    if (frame <= 3)
                    {
                        float b = 1 - frame / 4f;

                        new Particle(starpos, Vector2.Zero, 3, 0, b * 6, Color.Green, Color.TransparentWhite, 0, 60, new Vector2(.2f, 1), new Vector2(.2f, 1), angle);
                        new Particle(starpos, Vector2.Zero, 1, 0, b * 8, new Color(255, 255, 255, 255), Color.TransparentWhite, 0, 50, new Vector2(.2f, 1), new Vector2(.2f, 1), angle);
                        new Particle(starpos, Vector2.Zero, 0, 0, b * 16, Color.Green, Color.TransparentWhite, 0, 20, new Vector2(.2f, 1), new Vector2(.2f, 1), angle);
                    }

                    int i;

                    if (power > 0)
                    for (i = 0; i < 3; i++)
                        new ParticleTornado(v,
                            angle, rand.Next(20,60), i / 3f + .2f, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()));

                    // At least one burst of slice particles even at power 0, and one per power
                    // level above that. At power 0 the burst is gray.
                    int max = Math.Max(power, 1);


                    for (i = 0; i < max; i++)
                    {
                        Vector2 offset = AngleToVector(RandAngle()) * RandUnit() * 60;

                        if (power == 0)
                            color = Color.Gray;
                        else
                            color = Color.Lerp(new Color((float)rand.NextDouble(), 1, 0),
                            Color.White, (float)rand.NextDouble());

                        // rand.Next excludes its upper bound, so lifetimes run from 20 to 69, or
                        // 20 to 99 at power 2.
                        int maxtime = rand.Next(20, 70);

                        if (power >= 2)
                            maxtime = rand.Next(20, 100);

                        // Each burst lays 2 to 5 particle pairs trailing backwards along angle
                        // with speed ii / 1.5. Each pair is a colored layer whose rect sits at
                        // (640, 256), or (640, 384) at power 2, plus a white layer at (640, 320).
                        for (int v2 = rand.Next(2, 6), ii = 0; ii < v2; ii++)
                        {
                            Particle p = new Particle(v + offset,
                                AngleToVector(angle) * -ii / 1.5f, 5, 1,
                                            -2, color, color, 0, maxtime,
                                            new Vector2(1, 1), new Vector2(0, 1), angle + MathHelper.PiOver2,
                                            5);

                            p.rect.X = 640;
                            p.rect.Y = 256;

                            if (power >= 2)
                                p.rect.Y += 128;

                            p = new Particle(v + offset,
                                AngleToVector(angle) * -ii / 1.5f, 5, 1,
                                           -2, Color.White, Color.White, 0, maxtime,
                                           new Vector2(1, 1), new Vector2(0, 1), angle + MathHelper.PiOver2,
                                           5);

                            p.rect.X = 640;
                            p.rect.Y = 320;
                        }
                    }

                    // frame is advanced before the hit tests, so the frame > 5 wall check below
                    // sees this frame's updated count.
                    frame++;

                    bool playerhit;

                    // Hits are tested at the owner's center with radius 50. Only DamageRet.HitFull
                    // against an enemy, or a return of exactly 2 from the player test, counts as a
                    // connecting hit.
                    if (!ownedbyenemy)
                    {
                        collisioninfo.Add("slice:1");//counts
                        playerhit = CollisionRadiusEnemy(starpos, 50, damage, shotid,
                            originalshottypes, false, 1,
                            new Vector2(direction, -1)) == DamageRet.HitFull;
                    }
                    else
                    {
                        collisioninfo.Add("slice:1");//counts
                        playerhit = CollisionRadiusPlayer(starpos, 50, 10, arikan) == 2;
                    }

                    // A connecting hit freezes the action for 3 frames, and an enemy owner also
                    // stops dead.
                    if (playerhit)
                    {
                        FreezeForFrames(3);
                        Sound.Play("shing", .8f, -.5f);
                        if (ownedbyenemy)
                            arikan.speed = Vector2.Zero;
                    }

                    // At power 2 or more, hitting an enemy does not end the dive; only terrain
                    // does.
                    if (power >= 2)
                        playerhit = false;

                    // && binds tighter than ||, so ground or platform contact counts at once,
                    // while touching a wall counts only once frame is above 5.
                    if (!ownedbyenemy)
                        playerhit |= player.onground || player.onPlatformTime > 0 || player.touchingwall && frame > 5;
                    else
                        playerhit |= arikan.onground || arikan.onPlatform;

                    if (playerhit)//collided with the ground/wall
                    {
                        if (power > 0)
                            Sound.Play("explode2", .65f, .5f);

                        if (power > 1)
                        {
                            Sound.Play("explode2", .8f, -.5f);

                            Sound.Play("crash", .8f, 1);
                            Sound.Play("laser4", .6f, 1);
                        }

                        // The impact point is 50 units ahead in the facing direction, and 50 units
                        // lower for arikan.
                        if (!ownedbyenemy)
                            v = player.position + new Vector2(direction * 50, 0);
                        else
                            v = arikan.position + new Vector2(direction * 50, 50);

                        // Power 2 or more arms a delayed detonation instead of ending the shot: 30
                        // frames for arikan, 3 for the player. The point is stored minus camera
                        // and re-based when it fires.
                        if (power >= 2)
                        {
                            if (ownedbyenemy)
                                laserexplodetimer = 30;
                            else
                                laserexplodetimer = 3;

                            laserexplodepos = v - new Vector2(camera, 0);


                            // laserangle is built from the travel vector with world X negated and
                            // scaled by .7 and Y scaled by 1.3, then turned half a turn by adding
                            // Pi. The two formulas match because arikan.speed already holds world
                            // X.
                            if (!ownedbyenemy)
                                laserangle = AngleTo(Vector2.Zero,
                                 new Vector2(player.xspeed * -direction * .7f, player.yspeed * 1.3f)) + MathHelper.Pi;
                            else
                                laserangle = AngleTo(Vector2.Zero,
                                 arikan.speed * new Vector2(-.7f, 1.3f)) + MathHelper.Pi;


                            // Preview streaks for three directions .5 radians apart. Each has four
                            // particles whose speed falls as 20 * laserspeed / k.
                            float laserspeed = 1.2f * (radius / 300);

                            for (int _e = -1; _e <= 1; _e++)
                            {
                                float angle2 = laserangle + _e / 2f;
                                for (int k = 2; k <= 5; k++)
                                {
                                    Particle p = new Particle(v, AngleToVector(angle2 + RandUnit() / 15) * laserspeed * 20 / k,
                                        5, 0, 6.6f * laserspeed, new Color((float)rand.NextDouble(), 1, k / 9.0f),
                                        new Color((float)rand.NextDouble(), 1, k / 9.0f), 0, 10 * k, new Vector2(.1f, 1),
                                        new Vector2(0, 1), angle2 + MathHelper.PiOver2);

                                    p.rect.X = 640;
                                    p.rect.Y = 192;
                                    p.rect.Inflate(-1, -1);
                                }
                            }
                        }




                        // Impact effects. Below power 2 the shot ends here; at power 2 or more,
                        // delete waits for the countdown.
                        if (power > 0)
                            BigExplosion(v, 12, .3f, .4f, Color.Green);
                        if (power == 1)
                        {
                            for (int k = 0; k < 20; k++)
                                new Particle(v, AngleToVector(RandAngle()) * RandUnit() * 3, 5, 1,
                                    0, Color.White, Color.Green, 0, rand.Next(30, 60),
                                    Vector2.One, Vector2.One, 0);
                        }

                        if (power < 2)
                            delete = true;


                        // Player recoil. The power 2 ender throws the player back with xspeed -12
                        // and stuns for 20 frames, covered by at least 60 invincibility frames.
                        // Lower power bounces the player forward and up instead.
                        if (!ownedbyenemy)
                        {
                            if (power >= 2)//ender slice
                            {
                                player.yspeed = -5;
                                player.xspeed = -12;
                                player.stunframes = 20;
                                player.stunpar = 0;
                                player.stuntype = 1;

                                if (player.invincibilityframes < 60)
                                    player.invincibilityframes = 60;
                            }
                            else
                            {
                                player.yspeed = -6;
                                player.xspeed = 7;
                                player.SetPlayerAnim(3, true);
                                if (player.invincibilityframes < 10)
                                    player.invincibilityframes = 10;
                            }

                            player.forcefulljump = true;
                            player.onground = false;
                        }
                    }

                }

                // Once armed, the dive branch above is skipped because it needs a negative timer,
                // so only this countdown runs until it reaches 0 and fires.
                if (laserexplodetimer > 0)
                {
                    laserexplodetimer--;

                    if (laserexplodetimer == 0)
                    {
                        delete = true;

                        Sound.Play("shing", 1, -1);
                        Sound.Play("laser4", .6f, -1);
                        Sound.Play("laser4", .6f, -.5f);

                        // The current camera is added back, so the point has moved by however much
                        // camera changed during the delay.
                        laserexplodepos.X += camera;

                        // Three beams .5 radians apart, or five at power 3.
                        int outerspread = 1;

                        if (power == 3)
                            outerspread = 2;

                        for (int _e = -outerspread; _e <= outerspread; _e++)
                        {
                            float angle2 = laserangle + _e / 2f;

                            int i;
                            Vector2 v = new Vector2();
                            Vector2 acc;

                            Particle p;
                            // 30 debris particles per beam. Each starts from a random offset of up
                            // to 5, lifted by 5, widened .8 in X and doubled in Y. Its
                            // acceleration drags X back over 20 to 39 frames and adds .13 in Y.
                            // Both vectors are turned by angle2 + PiOver2 to follow the beam and
                            // are halved when applied.
                            for (i = 0; i < 30; i++)
                            {
                                v = AngleToVector(RandAngle()) * RandUnit() * 5
                                   + new Vector2(0, -5);
                                v.X *= .8f;
                                v.Y *= 2;

                                acc = new Vector2(-v.X / (float)rand.Next(20, 40), .13f);

                                v = RotateVectorAroundPoint(v, Vector2.Zero, angle2 + MathHelper.PiOver2);
                                acc = RotateVectorAroundPoint(acc, Vector2.Zero, angle2 + MathHelper.PiOver2);
                                p = new Particle(laserexplodepos, v / 2, 2, 3, 0, Color.White, Color.Green, RandUnit() * 6,
                                   rand.Next(60, 140));

                                p.acceleration = acc / 2;
                            }

                            float laserspeed = 1.2f * (radius / 300);

                            // Nine streaks per beam. Speed 20 * laserspeed / i and lifetime 10 * i
                            // make the slow streaks last longest; the player's first streak starts
                            // at 24 with lifetime 10.
                            for (i = 1; i <= 9; i++)
                            {
                                p = new Particle(laserexplodepos, AngleToVector(angle2 + RandUnit() / 15) * laserspeed * 20 / i,
                                    5, 0, 6.6f * laserspeed, Color.White,
                                    new Color((float)rand.NextDouble(), 1, i / 9.0f), 0, 10 * i, new Vector2(.4f, 1),
                                    new Vector2(0, 1), angle2 + MathHelper.PiOver2);

                                p.rect.X = 640;
                                p.rect.Y = 192;
                                p.rect.Inflate(-1, -1);
                            }

                            // Damage is tested at f = 0, .2, .4, .6 and .8 of radius * laserspeed,
                            // each with radius 40. That puts the player's points at 0, 72, 144,
                            // 216 and 288 units out, and arikan's at 0 to 128 in steps of 32. The
                            // marker particle is skipped at f = 0.
                            for (float f = 0; f < 1; f += .2f)
                            {
                                if (f > 0)
                                {
                                    new Particle(laserexplodepos + AngleToVector(angle2) * (radius) * (f) * laserspeed, Vector2.Zero, 5, 1, 1,
                                        new Color(128, 128, 0), Color.Black, RandUnit() * 2, rand.Next(60, 120), 7);
                                }

                                collisioninfo.Add("slice:1");//counts

                                if (!ownedbyenemy)
                                    CollisionRadiusEnemy(laserexplodepos + AngleToVector(angle2) * (radius) * (f) * laserspeed, 40 ,
                                        damage, shotid, originalshottypes, true, 3, AngleToVector(angle2));
                                else
                                {
                                    CollisionRadiusPlayer(laserexplodepos + AngleToVector(angle2) * (radius) * (f) * laserspeed, 40 ,
                                        10, arikan);
                                }
                            }
                        }


                        // Power 3 adds four ExchikkeTornado shots 90 degrees apart, turned 22
                        // degrees against direction. The player's shots share one NewShotID and
                        // the original shot types and move at 12; arikan's move at 7.
                        if (power == 3)
                        {
                            int heroid = NewShotID();

                            for (int i = 0; i < 4; i++)
                            {
                                if (!ownedbyenemy)
                                {
                                    var exchikkeshot = new ExchikkeTornado(1, laserexplodepos,
                                    AngleToVector(MathHelper.ToRadians((i) * 90 - direction * 22)) * 12, arikan, true);

                                    exchikkeshot.isPlayerControlled = true;
                                    exchikkeshot.shotid = heroid;
                                    exchikkeshot.shottypes = originalshottypes;
                                }
                                else
                                {
                                    var exchikkeshot = new ExchikkeTornado(1, laserexplodepos,
                                   AngleToVector(MathHelper.ToRadians((i) * 90 - direction * 22)) * 7, arikan,true);
                                }
                            }
                        }

                    }
                }

                // An enemy-owned stab ends once its arikan is dead; this check runs after every
                // phase.
                if (ownedbyenemy && arikan.dead)
                    delete = true;
            }

            /// <summary>
            /// Called once per frame. While time &lt; 1 it moves the owner and records slice
            /// points. It then counts dashslicetime to 40, drawing and hit-testing cuts at the
            /// recorded points, before deleting the shot.
            /// </summary>
            void UpdateDash()
            {
                // Slice count and sound spacing by power: 2 slices every 6 frames at power 0, 3
                // every 5 at power 1, and 5 every 4 at power 2 or more.
                int maxslicenum = 2;
                int mod = 6;
                if (power == 1)
                {
                    maxslicenum = 3;
                    mod = 5;
                }
                if (power >= 2)
                {
                    maxslicenum = 5;
                    mod = 4;
                }


                // Sound ticks fall at frames 0, mod, 2 * mod and so on for maxslicenum ticks, e.g.
                // 0, 5 and 10 at power 1. frame keeps counting in both phases, so later ticks can
                // land in the slice phase.
                if (frame % mod == 0 && frame / mod < maxslicenum)
                {
                    if (frame == 0 && power > 0)
                        Sound.Play("shing", .5f, 1);

                    // The power 2 shing rises in volume with integer frame / mod over maxslicenum:
                    // 0, .2, .4, .6, .8.
                    if (power >= 2)
                        Sound.Play("shing", frame / mod / (float)maxslicenum,
                            0.5f);

                    Sound.Play("shing-small", .5f+power/10f);
                }



                if (time < 1)
                {
                    // While no Enemy.hixantExists, a player dash at power 2 or more sets
                    // hixantpercent to 1 and hixantcenter to (-1000, -1000). The slice phase fades
                    // hixantpercent out and zeroes it at the end.
                    if (!Enemy.hixantExists)
                    if (power >= 2 && !delete && !ownedbyenemy)
                    {
                        hixantpercent = 1;
                        hixantcenter = new Vector2(-1000, -1000);
                    }


                    if (!ownedbyenemy)
                    {
                        // The player dash is a fixed xspeed of 45 with input locked, yspeed 3 at
                        // power 0 and 0 otherwise. arikan gets the same in world terms unless
                        // nomoveduringdash holds it still.
                        player.noinputframes = 20;
                        player.xspeed = 45;

                        if (power == 0)
                            player.yspeed = 3;
                        else
                            player.yspeed = 0;

                        player.onground = false;

                        player.direction = direction;
                    }
                    else if (!nomoveduringdash)
                    {
                        arikan.speed.X = 45 * direction;
                        if (power == 0)
                            arikan.speed.Y = 3;
                        else
                            arikan.speed.Y = 0;

                        arikan.direction = direction;
                    }

                    // time rises by 1 / (2 * maxslicenum - 1), so the dash lasts about 3, 5 or 9
                    // frames. Its even frames save maxslicenum positions, e.g. frames 0, 2 and 4
                    // at power 1.
                    time += 1f / (maxslicenum * 2 - 1);

                    if (frame % 2 == 0)
                    {
                        Vector2 c;

                        if (!ownedbyenemy)
                            c = player.positioncenter();
                        else
                            c = arikan.position;
                        //center of slice
                        dashslicepositions.Add(c - new Vector2(camera, 0));//save position

                        // dir is -1 at frame 0 and +1 at frame 2, alternating between saved points
                        // and mirrored by direction, so the .4 marker tilt swaps side each slice.
                        int dir = frame / 2 % 2;//which direction to place particles

                        dir = dir * 2 - 1;

                        dir *= direction;

                        float angle = AngleTo(Vector2.Zero, new Vector2(dir * .4f, 1));





                        // The red channel follows time, so markers shade from blue toward magenta
                        // as the dash advances.
                        color = new Color(time, 0, 1);




                        if (power > 0)
                        {
                            new Particle(c + new Vector2(-cameramove, 0), Vector2.Zero, 4, 10, 10, color, color,
                             0, 20, new Vector2(1, .02f), new Vector2(1, 0), angle);

                            new Particle(c + new Vector2(-cameramove, 0), Vector2.Zero, 4, 10, 10, color, color,
                            0, 20, new Vector2(.3f, .02f), new Vector2(1, 0), angle + MathHelper.PiOver2);
                        }


                    }

                    // With power, the dash carves terrain in an 80 by 90 box ahead of the owner.
                    // The box's top edge varies between -90 and -86 because rand.Next excludes
                    // -85.
                    if (power > 0 && !ownedbyenemy)
                    DestroyTerrainBox(player.position + new Vector2(player.xspeed * direction, 0)
                        , new Rectangle(-40, rand.Next(-90, -85), 80, 90));

                    else if (power > 0 && ownedbyenemy)
                        DestroyTerrainBox(arikan.position + new Vector2(arikan.speed.X, 55) 
                            , new Rectangle(-40, rand.Next(-90, -85), 80, 90));

                    frame++;

                    if (!ownedbyenemy)
                    {
                        // Dash invincibility is 20 frames, or 8 at power 0, and only ever raises
                        // the current value.
                        int iframes = 20;
                        if (power == 0)
                            iframes = 8;

                        if (player.invincibilityframes < iframes)
                            player.invincibilityframes = iframes;
                    }
                }
                else
                {
                    // hixantpercent fades linearly from 1 to 0 over the 40 ticks, e.g. .5 at tick
                    // 20.
                    if (!Enemy.hixantExists)
                    if (power >= 2 && !ownedbyenemy)
                        hixantpercent = 1 - dashslicetime / 40f;

                    // Horizontal motion stops on the first slice tick.
                    if (dashslicetime == 0)
                    {
                        if (!ownedbyenemy)
                            player.xspeed = 0;
                        else
                            arikan.speed.X = 0;
                    }

                    // Power 3 or more fires homing orbs once on the first slice tick: 5 for the
                    // player and 3 for arikan, 1.2 radians apart. Their base angle, ToRadians(90 -
                    // 90 * direction), is 0 for direction 1 and Pi for -1.
                    if (power >= 3 && dashslicetime == 0)
                    {
                        int div = 2;
                        if (ownedbyenemy)
                            div = 1;

                        for (int i = -div; i <= div; i++)
                        {
                            if (ownedbyenemy)
                            {
                                var orb = new ExchikkeHomingShot(0, arikan.position,
                                AngleToVector(MathHelper.ToRadians(90 - 90 * direction) + i * 1.2f), arikan,
                                true);
                                orb.shottypes = originalshottypes;
                            }
                            else
                            {
                                // Player orbs are marked player-controlled, get reflectdamage 20
                                // and start with timer 101.
                                var orb = new ExchikkeHomingShot(0, player.positioncenter(),
                                AngleToVector(MathHelper.ToRadians(90 - 90 * direction) + i * 1.2f), null, true);
                                orb.shottypes = originalshottypes;
                                orb.isPlayerControlled = true;
                                orb.reflectdamage = 20;
                                orb.timer = 100 + 1;
                            }
                        }
                    }

                    bool slice = false;

                    // Every 7 ticks, up to maxslicenum times, a new shotid is taken and slice is
                    // set, so each slice tests hits under its own id (ticks 0, 7 and 14 at power
                    // 1).
                    if (dashslicetime % 7 == 0 && dashslicetime < maxslicenum * 7)
                    {
                        shotid = NewShotID();
                        slice = true;
                    }

                    // Drawing and hit tests stop once dashslicetime reaches maxslicenum * 7 (14,
                    // 21 or 35); the shot then waits out the remaining ticks to 40.
                    if (dashslicetime < maxslicenum * 7)

                        for (int i = 0; i < dashslicepositions.Count; i++)
                        {
                            // Saved points are re-based with camera - cameramove and passed
                            // through Loop before use.
                            Vector2 p = Loop(dashslicepositions[i] + new Vector2(camera - cameramove, 0));

                            // Each point draws for 10 ticks, starting 2 ticks after the point
                            // before it; point 2 draws while dashslicetime is 4 to 13.
                            float amount = dashslicetime - i * 2;//amount of bits to use


                            if (amount >= 0 && amount < 10)
                            {
                                color = new Color(amount / 10, 0, 1);

                                if (power == 0)
                                    color = Color.Lerp(color, new Color(.5f, .5f, .5f), .6f);

                                for (int j = 0; j < 2; j++)
                                {
                                    // Two arcs per tick, the second half a tick behind. Progress
                                    // of 0 to 1 maps to angles from 0 down to -3Pi/2, a
                                    // three-quarter sweep.
                                    float localamount = amount - j / 2f;

                                    localamount /= 10;

                                    localamount = -(localamount) * MathHelper.PiOver2 * 3;

                                    Vector2 Sub = AngleToVector(localamount) * new Vector2(.5f, 1);//vector extending from position

                                    // Each saved point's cut is turned a further 90 degrees,
                                    // starting at 45. Sub is then narrowed to .8 in X and, for
                                    // direction below zero, mirrored along with its angle.
                                    float cutangle = MathHelper.ToRadians(45 + i * 90);

                                    Sub = RotateVectorAroundPoint(Sub, Vector2.Zero,
                                        cutangle);

                                    Sub.X *= .8f;

                                    localamount += cutangle;

                                    if (direction < 0)
                                    {
                                        Sub.X = -Sub.X;

                                        localamount = MathHelper.Pi - localamount;
                                    }



                                    // Scale is 1 for the first arc and 2/3 for the second, times a
                                    // sine pulse from .5 at amount 0 to 1 at amount 5. Power 3
                                    // doubles size and reach. Lifetime is 30 at power 0, 60
                                    // normally and 80 at power 3 or more.
                                    float scale = 1 - j / 3f;

                                    scale *= (float)Math.Sin(Math.PI * amount / (10)) * .5f + .5f;
                                    int maxtime = 60;
                                    if (power >= 3)
                                    {
                                        Sub *= 2;
                                        scale *= 2;
                                    }

                                    if (power == 0)
                                        maxtime = 30;

                                    if (power >= 3)
                                        maxtime = 80;


                                    // Arc points sit at radius 40 for j = 0 and 25 for j = 1. As
                                    // in the downstab, each cut is a colored layer at rect (640,
                                    // 256), or 384 with power 2, plus a layer at (640, 320).
                                    Particle particle = new Particle(Loop(p + Sub * (40 - j * 15)), Vector2.Zero, 2, 1, .5f,
                                        Color.Lerp(Color.White, color, (float)rand.NextDouble()), color, 0, maxtime,
                                        Vector2.One * scale, new Vector2(0, 1) * scale, localamount, 4);

                                    particle.draw = true;
                                    particle.rect.X = 640;
                                    particle.rect.Y = 256;

                                    if (power >= 2)
                                        particle.rect.Y += 128;

                                    particle = new Particle(Loop(p + Sub * (40 - j * 15)), Vector2.Zero, 2, 1, .5f,
                                        Color.Lerp(Color.White, color, (float)rand.NextDouble()), color, 0, maxtime,
                                        Vector2.One * scale, new Vector2(0, 1) * scale, localamount, 4);

                                    particle.draw = true;
                                    particle.rect.X = 640;
                                    particle.rect.Y = 320;
                                }
                            }

                            // On a slice tick each saved point is hit-tested with radius 40,
                            // unless nomoveduringdash is set. Player damage is split as
                            // Math.Ceiling(damage / maxslicenum), so 10 over 3 slices gives 4
                            // each. The arikan side counts any return of 2 or more.
                            if (slice && !nomoveduringdash)
                            {
                                collisioninfo.Add("slice:1");//counts
                                collisioninfo.Add("shadow:1");//counts

                                bool playerhit;

                                if (!ownedbyenemy)
                                {
                                    playerhit = CollisionRadiusEnemy(p, 40,
                                        (int)Math.Ceiling((float)damage / maxslicenum), shotid,
                                        originalshottypes, false, .5f,
                                        AngleToVector(RandAngle())) == DamageRet.HitFull;
                                }
                                else
                                {
                                    playerhit = CollisionRadiusPlayer(p, 40, 10, arikan) >= 2;
                                }

                                if (playerhit)
                                {
                                    // A connecting slice freezes the action for 3 frames and
                                    // throws a white streak in a random direction.
                                    FreezeForFrames(3);

                                    float angle = RandUnit();

                                    Particle pa = new Particle(p, AngleToVector(angle) * 30, 4, 10, 10, Color.White,
                                        Color.White, 0, 10, new Vector2(1, .02f), new Vector2(1, 0), angle);

                                }
                            }
                        }

                    if (!ownedbyenemy)
                    {
                        // The player's frame is held at 2 for the first 10 ticks, and animation 3
                        // is slowed to .7 speed.
                        if (dashslicetime < 10)
                            player.frame = 2;

                        if (player.animation == 3) //dash
                            player.animspeed = .7f;
                    }

                    dashslicetime++;

                    // At tick 40 the shot ends. An arikan that stood still during the dash first
                    // turns toward Main.player, unless it is level with it, and then gets its
                    // animation set.
                    if (dashslicetime >= 40)
                    {
                        if (!Enemy.hixantExists)
                        if (power >= 2 && !ownedbyenemy)
                            hixantpercent = 0;

                        if (ownedbyenemy && nomoveduringdash)
                        {
                            if (Main.player.position.X != arikan.position.X)
                                arikan.direction = Math.Sign(Main.player.position.X - arikan.position.X);
                            arikan.SetAnimation(14); // the row ArikanS plays for its downward strike
                        }

                        delete = true;
                    }


                    frame++;
                }


            }
        }
    }
}
