/*
 * Runs a boss enemy's behaviour on each update. A rage meter pulls the camera toward the boss. A
 * timed teleport cycle gives it invincibility in the middle. A ball is summoned periodically. A
 * small state machine keyed by the animation field plays fist smashes, missile volleys and a
 * spore-spawning sequence. Update reads and advances shared fields such as animframe,
 * teleportpercent, the timers and attacktype, then ends by resetting a finished animation,
 * applying contact damage, moving the chains and calling base.Update. GetChainPos anchors the
 * chains to a per-frame hand position, Delete tears them down, and Damage scales incoming damage
 * before passing it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace kitty
{
public partial class Main : Microsoft.Xna.Framework.Game
{
public partial class Zerynex : Enemy
    {
        public override void Update()
        {
            // While the rage animation is in its first eight frames, angrypercent eases toward 2
            // by a fifteenth of the remaining gap per update; starting from 1, the first step
            // gives about 1.067.
            if (angryanimaton && animframe < 8)
            {
                angrypercent += (2 - angrypercent) / 15;
            }
            else if (angry)
            {
                // After the rage animation, angrypercent eases back toward 1 by a ninetieth of the
                // gap, so the camera pull fades slowly.
                angrypercent += (1 - angrypercent) / 90;
            }
            // t maps angrypercent above 1 onto 0..1 at double rate: 1.25 gives 0.5, and 1.5 or
            // more gives 1. Below 1, t is negative and no point is added.
            float t = Math.Min((angrypercent - 1) * 2, 1);
            if (t > 0.01f)
            {
                for (int i = 0; i < 1; i++)
                {
                    // The focus point sits t of the way from the player's center to the boss, so
                    // at t = 1 it lies on the boss itself.
                    camerafocuspoints.Add(Vector2.Lerp(player.positioncenter(), position, t));
                }
            }
            // Version 2 emits ambient sprite particles every third update, but only while no
            // teleport is in progress.
            if (frame % 3 == 0 && version == 2 && teleportpercent == 0)
            {
                Rectangle rect = new Rectangle(468, 256, 128, 128);
                if (angry)
                {
                    // When angry, the particles take their sprite from the region one 128-pixel
                    // row lower.
                    rect.Y += 128;
                }
                // Each particle starts on a random point of a 128-pixel ring around the boss,
                // shifted 30 pixels down, and drifts with a random vertical speed around -1.
                Particle part = new Particle(position + AngleToVector(RandAngle()) * 128 + new Vector2(0, 30), new Vector2(0, -1 + RandUnit()), -1, 0, (float)rand.NextDouble(), HSV(RandUnit() / 10, (float)rand.NextDouble() * 0.5f + 0.5f, 1, 1), Color.TransparentWhite, RandUnit() * 3f, brickheight, 5);
                part.rect = rect;
                part.rect.Inflate(-2, -2);
                // Updates divisible by 21 are also multiples of 3. On those, a larger stationary
                // particle is made at the boss center, and part now refers to it.
                if (frame % 21 == 0)
                {
                    part = new Particle(position, Vector2.Zero, 0, 0, 3, HSV(RandUnit() / 10, (float)rand.NextDouble() * 0.5f + 0.5f, 1, 1), Color.TransparentWhite, RandUnit() * 4, brickheight, 5);
                    part.rect = rect;
                    part.rect.Inflate(-2, -2);
                }
            }
            // r and r2 are the two fist hitboxes moved into world space. flip swaps which stored
            // rectangle each one takes, so r follows the facing direction.
            Rectangle r = smashrectL;
            if (flip < 0)
            {
                r = smashrectR;
            }
            r.X += (int)position.X;
            r.Y += (int)position.Y;
            Rectangle r2 = smashrectR;
            if (flip < 0)
            {
                r2 = smashrectL;
            }
            r2.X += (int)position.X;
            r2.Y += (int)position.Y;
            // At 1/400 per update, a teleport falls due after 400 updates. The rage trigger below
            // sets the timer to 0.5, so the first enraged teleport comes after 200.
            teleporttimer += 1 / 400f;

            // Teleports run only from the idle animation. They are held off in the database view
            // and while the player controls a GigaDengrahx or FortressVirs.
            if (teleporttimer >= 1 && animation == 0 && !Main.inDatabase && !(player.enemycontrolling is GigaDengrahx || player.enemycontrolling is FortressVirs))
            {
                // Idle advances a quarter frame per update. On updates divisible by 4, a
                // one-in-four roll steps it back one frame, wrapping by the animation length from
                // animtable, so the idle loop jitters.
                animframe += 0.25f;
                if (rand.Next(0, 4) == 0 && frame % 4 == 0)
                {
                    animframe += -1;
                    if (animframe < 0)
                    {
                        animframe += animtable[animation, 1];
                    }
                }
                // teleporting false means the fade-out phase. The sound is played only on the
                // first step, while teleportpercent is still exactly 0.
                if (!teleporting)
                {
                    if (teleportpercent == 0)
                    {
                        if (version == 2)
                        {
                            Sound.Play("sparkle", 1, 0.1f);
                        }
                        else
                        {
                            Sound.Play("drill", 1, -1);
                        }
                    }
                    teleporting = false;
                    // Invincibility covers the second half of the fade-out and the first half of
                    // the fade-in.
                    if (teleportpercent >= 0.5f)
                    {
                        invincible = true;
                    }
                    // The fade-out takes 80 updates. The boss then moves via GetRandomPosition and
                    // fades back in over another 80.
                    teleportpercent += 1 / 80f;
                    if (teleportpercent >= 1)
                    {
                        Sound.Play("drill", 0.7f, -1);
                        Sound.Play("risepulse", 1, -1);
                        Sound.Play("risepulse", 1, -1);
                        teleporting = true;
                        GetRandomPosition();
                    }
                }
                else
                {
                    teleportpercent += -1 / 80f;
                    if (teleportpercent <= 0.5f)
                    {
                        invincible = false;
                    }
                    // Zeroing teleporttimer ends the cycle, so the idle branch below takes over on
                    // the next update.
                    if (teleportpercent <= 0)
                    {
                        teleporting = false;
                        teleporttimer = 0;
                        teleportpercent = 0;
                    }
                }
                // Four copies of three spinning points, rotated by quarter turns, trace the
                // teleport effect. The three points are 120 degrees apart, and the angle advances
                // 3 degrees per update.
                for (int i = 0; i < 4; i++)
                {
                    for (int x = 0; x < 3; x++)
                    {
                        float angle = MathHelper.ToRadians(x * 120 + frame * 3);
                        // ypos = sin(p·1.5π) peaks at 1 when p = 1/3, crosses 0 at p = 2/3 and
                        // reaches -1 at p = 1. Meanwhile the horizontal spread 150·p and alpha 1 -
                        // p follow teleportpercent directly.
                        float ypos = (float)Math.Sin(teleportpercent * MathHelper.Pi * 1.5f);
                        float alpha = 1 - teleportpercent;
                        Vector2 locpos = new Vector2((float)Math.Sin(angle) * 150 * teleportpercent, ypos * 156);
                        if (version == 0)
                        {
                            new Particle(position + RotateVectorAroundPoint(locpos, Vector2.Zero, i * MathHelper.Pi / 2) + new Vector2(0, 75 * teleportpercent), Vector2.Zero, 5, 0.5f * alpha, 0, Color.Red, Color.Purple, 0, 20, Vector2.One, Vector2.One, 0, 3);
                        }
                        else
                        {
                            new Particle(position + RotateVectorAroundPoint(locpos, Vector2.Zero, i * MathHelper.Pi / 2) + new Vector2(0, 75 * teleportpercent), AngleToVector(RandAngle()) * RandUnit() * 3, 2, 3 * alpha, 0, Color.White, HSV(RandUnit() / 10, 1, 1, 1), 0, 40, Vector2.One, Vector2.One, 0, 3);
                        }

                    }
                }
            }
            else
            {
                if (animation == 0)
                {
                    // Whenever idle runs outside the teleport branch, invincibility is cleared, so
                    // a teleport cut off by the conditions above cannot leave it set.
                    invincible = false;
                    animframe += 0.25f;
                    if (rand.Next(0, 4) == 0 && frame % 4 == 0)
                    {
                        animframe += -1;
                        if (animframe < 0)
                        {
                            animframe += animtable[animation, 1];
                        }
                    }
                    // A ball falls due every 300 updates, but it waits while a Hixant exists.
                    balltimer += 1f / 300;
                    if (balltimer >= 1 && !HixantExists())
                    {
                        // While the player controls those enemies, no ball appears, yet the timer
                        // and side below still reset.
                        if (!(player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx))
                        {
                            // ballside multiplies the whole offset, so successive balls appear at
                            // mirrored hand positions, and the vertical offset flips as well.
                            Vector2 ballpos = position + new Vector2(79 * flip, -34) * ballside;
                            new ZerynexBall(ballpos, Vector2.Zero, this);
                            ShakeScreen(20, 5);
                            FreezeForFrames(5);
                            // Four rings of three layered particles are made per ball. Layer j ==
                            // 1 is black, and each layer is 10% smaller than the one before.
                            for (int i = 0; i < 4; i++)
                            {
                                for (int j = 0; j < 3; j++)
                                {
                                    Color col = Color.Red;
                                    if (version > 0)
                                    {
                                        col = Color.Pink;
                                    }
                                    if (j == 1)
                                    {
                                        col = Color.Black;
                                    }
                                    Particle part = new Particle(ballpos, Vector2.Zero, 11, 0, 13 * (1 - j * 0.1f), new Color(col, 1f), new Color(col, 0f), 3, 10 + i * 10, Vector2.One, Vector2.One, i, 5);
                                    part.isHitEffect = true;
                                    part.draw = true;
                                }
                            }
                            Sound.Play("harshlaser", 1, -1, true, position);
                            Sound.Play("harshlaser", 1, 0, true, position);
                            Sound.Play("konthetlaser", 1, 1, true, position);
                            Sound.Play("crash", 1, -1, true, position);
                        }
                        ballside = -ballside;
                        balltimer = 0;
                    }

                    // attacktimer gains 0.01 per update, plus 0.005 in version 2, plus up to 0.01
                    // more as health drops. At full health, version 0 waits 100 updates; at half
                    // health it waits about 67.
                    attacktimer += 1f / 100;
                    if (version == 2)
                    {
                        attacktimer += 1f / 200;
                    }
                    attacktimer += 1f / 100 * (1 - (float)hitpoints / hitpointmax);
                    // Rage starts on the first idle update below half health. Because angry then
                    // stays set, this block runs once.
                    if (hitpoints < hitpointmax / 2 && !angry)
                    {
                        if (version == 0)
                        {
                            Sound.LoadAndPlay("zerynexroar", 1, 0, true, position, false);
                            Sound.LoadAndPlay("zerynexroar", 1, -1, true, position, false);
                        }
                        else
                        {
                            Sound.LoadAndPlay("zerynexroar", 1, 1, true, position, false);
                            Sound.LoadAndPlay("zerynexroar", 1, -1, true, position, false);
                            Sound.Play("squeak", 1, -1, true, position);
                            Sound.Play("sparkle", 1, -1, true, position);
                            Sound.Play("sparkle", 1, 0, true, position);
                        }
                        // Rage setup: a teleport falls due in 200 updates, the attack timer
                        // restarts, and animation 4 plays with angryanimaton for the burst effect.
                        // attacktype 3 makes the next pick a missile volley.
                        teleporttimer = 0.5f;
                        attacktimer = 0;
                        animation = 4;
                        animframe = 0;
                        angry = true;
                        angryanimaton = true;
                        attacktype = 3;
                        ShakeScreen(120, 20);
                    }
                    else
                    {
                        // attacktype cycles through four slots. In version 2, slot 0 is a fist
                        // smash on the player's side; slot 2 is the spore sequence; the rest are
                        // missile volleys. For example, 3, 4, 5, 6 give volley, smash (volley
                        // below version 2), volley, spores.
                        if (attacktimer >= 1 && !HixantExists())
                        {
                            attacktimer = 0;
                            if (version == 2 && (attacktype % 4) == 0)
                            {
                                if (player.position.X > position.X)
                                {
                                    animation = 1;
                                }
                                else
                                {
                                    animation = 2;
                                }
                            }
                            else if ((attacktype % 4) != 2 || enemies.Count() > 30)
                            {
                                animation = 3;
                            }
                            else
                            {
                                animation = 4;
                            }
                            attacktype += 1;
                            animframe = 0;
                        }
                        else
                        {
                            // Between attacks, if a hittable, living player touches either fist
                            // hitbox, the matching smash starts at once.
                            if (player.invincibilityframes == 0 && player.alive)
                            {
                                Rectangle playerrect = player.GetDamageHitbox();
                                if (playerrect.Intersects(r))
                                {
                                    animation = 1;
                                    animframe = 0;
                                }
                                else if (playerrect.Intersects(r2))
                                {
                                    animation = 2;
                                    animframe = 0;
                                }
                            }
                        }
                    }
                    // Clearing smashsound here lets the next attack animation fire its one-time
                    // effects.
                    smashsound = false;
                }
                else if (animation == 1 || animation == 2)
                {
                    // f holds the fist collision result. A return of 2 triggers the reaction
                    // below.
                    int f = 0;
                    animframe += 0.25f;
                    // The hit is checked on every update while the frame index is 3, which lasts
                    // four updates at a quarter frame each.
                    if (animation == 1 && (int)animframe == 3)
                    {
                        f = CollisionAABBPlayer(r, 15, false, true, 2, 0, this);
                        FistHit(new Vector2(smashrectL.Center.X, smashrectL.Bottom));
                    }
                    if (animation == 2 && (int)animframe == 3)
                    {
                        f = CollisionAABBPlayer(r2, 15, false, true, 2, 0, this);
                        FistHit(new Vector2(smashrectR.Center.X, smashrectR.Bottom));
                    }
                    if (f == 2)
                    {
                        // Sets player.direction to the sign of the boss's X offset from the
                        // player.
                        player.direction = Math.Sign(position.X - player.position.X);
                        BigExplosion(player.position, 10, 0.3f, 0.5f, Color.Gray);
                        FreezeForFrames(3);
                    }
                    // smashsound limits the sound, and the version 2 shockwave, to the first
                    // update of frame 3.
                    if (!smashsound && (int)animframe == 3)
                    {
                        Vector2 spos;
                        int x = 0;
                        // x sets the shockwave's travel direction: +1 for animation 1 and -1 for
                        // animation 2.
                        if (animation == 1)
                        {
                            spos = new Vector2(r.Center.X, r.Bottom - 40);
                            x = 1;
                        }
                        else
                        {
                            spos = new Vector2(r2.Center.X, r2.Bottom - 40);
                            x = -1;
                        }
                        if (version == 2)
                        {
                            new ZerynexShockwave(spos, new Vector2(x, 0), 120, this);
                        }
                        Sound.Play("explode2", 1, 0);
                        smashsound = true;
                    }
                }
                else if (animation == 3)
                {
                    // Frames 4, 6, 8 and 10 are slower wind-ups: 1/8 per update when angry (8
                    // updates each) and 1/14 otherwise (14 updates). They also rearm smashsound.
                    if ((int)animframe == 4 || (int)animframe == 6 || (int)animframe == 8 || (int)animframe == 10)
                    {
                        if (angry)
                            animframe += 0.125f;
                        else
                            animframe += 1 / 14f;
                        smashsound = false;
                    }
                    else
                    {
                        // All other frames advance a quarter per update, dropping to a sixth once
                        // the frame reaches 12.
                        if (animframe < 12)
                        {
                            animframe += 0.25f;
                        }
                        else
                        {
                            animframe += 1 / 6f;
                        }
                    }
                    // Each odd frame from 5 to 11 fires once, from four fixed launch points that
                    // sweep from one side, over the top, to the other.
                    if (((int)animframe == 5 || (int)animframe == 7 || (int)animframe == 9 || (int)animframe == 11) && !smashsound)
                    {
                        int times = 1;
                        // Against a Savant player, frames 7 and 11 fire twice.
                        if (player is Savant)
                        {
                            if ((int)animframe == 7 || (int)animframe == 11)
                            {
                                times = 2;
                            }
                        }
                        for (int x = 0; x < times; x++)
                        {
                            Vector2 spos;
                            if ((int)animframe == 5)
                            {
                                spos = new Vector2(162, -21);
                            }
                            else if ((int)animframe == 7)
                            {
                                spos = new Vector2(103, -123);
                            }
                            else if ((int)animframe == 9)
                            {
                                spos = new Vector2(-97, -125);
                            }
                            else
                            {
                                spos = new Vector2(-153, -25);
                            }
                            // flip mirrors the launch points. vel2 is the unit direction from the
                            // boss center to the launch point, so shots leave outward.
                            spos.X *= flip;
                            Vector2 vel2 = spos;
                            vel2.Normalize();
                            // Only the first pass plays sounds, so doubled shots do not stack
                            // audio.
                            if (x == 0)
                            {
                                Sound.Play("explode2", 0.8f, 0.5f, true, spos + position);
                            }
                            if (version == 0)
                            {
                                new ZerynexMissile(spos + position, vel2 * 8 + AngleToVector(RandAngle()) * RandUnit() * 2, tex[3], new Rectangle(4, 1558, 114, 56), this);
                            }
                            else
                            {
                                // Versions above 0 fire a 30-particle ring, one particle every 12
                                // degrees, plus a WaihntMissile at speed 4 along vel2 with random
                                // spread.
                                for (int i = 0; i < 30; i++)
                                {
                                    new Particle(spos + position, AngleToVector(MathHelper.TwoPi * i / 30) * (8 + RandUnit()), 2, 3, 1, Color.White, new Color(1, 0, (float)rand.NextDouble()), RandUnit() * 10, rand.Next(10, 20));
                                }
                                new WaihntMissile(spos + position, vel2 * 4 + AngleToVector(RandAngle()) * RandUnit() * 3, this, true);
                                if (x == 0)
                                {
                                    Sound.Play("squeak", 0.8f, -0.5f, true, spos + position);
                                }
                            }
                            // When angry, a slower second missile is added: on every volley frame
                            // in version 0, but only on frames 5 and 11 otherwise.
                            if (angry)
                            {
                                if (x == 0)
                                {
                                    Sound.Play("explode2", 0.8f, -0.5f, true, spos + position);
                                }
                                if (version == 0)
                                {
                                    new ZerynexMissile(spos + position, vel2 * 4 + AngleToVector(RandAngle()) * RandUnit() * 2, tex[3], new Rectangle(4, 1558, 114, 56), this);
                                }
                                else if ((int)animframe == 5 || (int)animframe == 11)
                                {
                                    new WaihntMissile(spos + position, vel2 * 2 + AngleToVector(RandAngle()) * RandUnit() * 3, this, true);
                                }
                            }
                        }
                        // smashsound stays set until the next wind-up frame clears it, so each
                        // firing frame fires once.
                        smashsound = true;
                    }
                }
                else if (animation == 4)
                {
                    // oldframe lets the branches below act once per whole-frame change instead of
                    // on every update.
                    int oldframe = (int)animframe;
                    if (angryanimaton)
                    {
                        animframe += 0.25f;
                        if ((int)animframe != oldframe)
                        {
                            // The rage burst fires on frames 3, 7 and 11.
                            int[] ids = new int[] { 3, 7, 11 };
                            for (int i = 0; i < ids.Length; i++)
                            {
                                if ((int)animframe == ids[i])
                                {
                                    if (version > 0)
                                    {
                                        new Particle(position, Vector2.Zero, 6, 0, 20, Color.White, new Color(255, 128, 128, 0), 5, 30, 3);
                                    }
                                    else
                                    {
                                        new Particle(position, Vector2.Zero, 6, 0, 20, Color.Red, new Color((byte)255, (byte)0, (byte)255, (byte)0), 5, 30, 3);
                                    }
                                    // row runs from -1 to just under 1 in steps of 0.05, giving
                                    // about 40 particles across 240 pixels below the boss.
                                    // cos(row)·80 lowers the middle by 80 and the ends by about
                                    // 43.
                                    for (float row = -1; row < 1f; row += 0.05f)
                                    {
                                        Particle part;
                                        if (version == 0)
                                        {
                                            part = new Particle(position + new Vector2(row * 120, 110), new Vector2(row * 3, 0), 6, 0, 2, Color.Red, new Color((byte)255, (byte)0, (byte)255, (byte)0), 0, rand.Next(50, brickheight));
                                        }
                                        else
                                        {
                                            part = new Particle(position + new Vector2(row * 120, 110), new Vector2(row * 3, 0), 2, 0, 4, new Color(255, 128, 128), new Color(255, 128, 255, 0), 0, rand.Next(50, brickheight));
                                        }
                                        part.position.Y += (float)Math.Cos(row) * 80;
                                        // Upward acceleration grows with |row|, so the outer
                                        // particles rise faster.
                                        part.acceleration = new Vector2(0, -0.2f + RandUnit() * 0.05f);
                                        part.acceleration.Y -= Math.Abs(row) * 0.1f;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the spore sequence, the frame advances a third per update, so each
                        // frame lasts three updates.
                        animframe += 1 / 3f;
                        // Frames 4 to 14 map to spawnpositions indices 0 to 10, which matches its
                        // 11 entries.
                        if ((int)animframe >= 4 && (int)animframe <= 14)
                        {
                            if ((int)animframe != oldframe)
                            {
                                // The launch offsets are built on first use and reused after that.
                                if (spawnpositions == null)
                                {
                                    spawnpositions = new List<Vector2>();
                                    spawnpositions.Add(new Vector2(-184, -82));
                                    spawnpositions.Add(new Vector2(-152, -126));
                                    spawnpositions.Add(new Vector2(-100, -169));
                                    spawnpositions.Add(new Vector2(-36, -197));
                                    spawnpositions.Add(new Vector2(9, -193));
                                    spawnpositions.Add(new Vector2(27, -185));
                                    spawnpositions.Add(new Vector2(39, -185));
                                    spawnpositions.Add(new Vector2(61, -185));
                                    spawnpositions.Add(new Vector2(95, -177));
                                    spawnpositions.Add(new Vector2(137, -161));
                                    spawnpositions.Add(new Vector2(175, -124));
                                }
                                // Frames 7, 9, 11 and 13 spawn only below half health. A healthy
                                // boss therefore launches 7 spores per sequence and an injured one
                                // 11.
                                if (((int)animframe != 7 && (int)animframe != 9 && (int)animframe != 11 && (int)animframe != 13) || hitpoints < hitpointmax / 2)
                                {
                                    bool on = false;
                                    // In versions above 0, frames 6 and 12 pass 1 as the first
                                    // constructor argument.
                                    if (((int)animframe == 6 || (int)animframe == 12) && version > 0)
                                    {
                                        on = true;
                                    }
                                    Gertar g = new Gertar(on ? 1 : 0, 0, position, false);
                                    if (version > 0)
                                    {
                                        g.flowery = true;
                                    }
                                    // Speed is the offset's direction scaled to 4, with X doubled,
                                    // plus a random push. For example, offset (-184,-82) with flip
                                    // 1 gives about (-7.3,-1.6) before the push.
                                    g.speed = spawnpositions[(int)animframe - 4] * new Vector2(flip, 1);
                                    g.speed.Normalize();
                                    g.speed *= 4;
                                    g.speed.X *= 2;
                                    g.speed += AngleToVector(RandAngle()) * 2;
                                    g.position = position + spawnpositions[(int)animframe - 4] * new Vector2(flip, 1);
                                    Sound.Play("shot2", 1, 1, true, g.position);
                                    g.notplantedyet = true;
                                    g.spore = true;
                                    if (version == 0)
                                    {
                                        g.sporeface = 1;
                                    }
                                    else
                                    {
                                        g.sporeface = 2;
                                    }
                                    g.spawnframe = 19;
                                    g.popuptimer = rand.Next(30, 120);
                                    g.processoffscreen = true;
                                    g.nokillincrement = true;
                                    // Every fourth counted spawn, starting from 0, and every on
                                    // spawn drops a weapon with a third of maxammo instead of
                                    // health or ammo. Other spawns, and all spawns in the database
                                    // view, drop nothing.
                                    if ((numgertars % 4 == 0 || on) && !inDatabase)
                                    {
                                        g.willdropweapon = true;
                                        g.ammodrop = maxammo / 3;
                                        g.healthchance = 0;
                                        g.ammochance = 0;
                                    }
                                    else
                                    {
                                        g.donotspawnitems = true;
                                    }
                                    // on spawns are not counted, so they leave the every-fourth
                                    // pattern unchanged.
                                    if (!on)
                                    {
                                        numgertars += 1;
                                    }
                                    g.hitpoints /= 2;
                                    g.hitpointmax /= 2;
                                }
                            }
                        }
                    }


                }
            }
            // When the frame reaches the animation length in animtable, any animation returns to
            // idle and the rage-animation flag ends.
            if (animframe >= animtable[animation, 1])
            {
                animframe = 0;
                animation = 0;
                angryanimaton = false;
            }
            // Outside teleports, a strip between the two fists damages the player on contact. It
            // runs from r's right edge to r2's left edge, starts 30 below r's top and is 50
            // shorter than r.
            if (teleportpercent == 0)
            {
                CollisionAABBPlayer(new Rectangle(r.Right, r.Top + 30, r2.Left - r.Right, r.Height - 50), 10, this);
            }
            // Every chain is re-anchored to the current hand position on each update.
            for (int i = 0; i < chains.Length; i++)
            {
                chains[i].position = GetChainPos();
            }
            if (version > 0)
            {
                for (int i = 0; i < chains.Length; i++)
                {
                    // Versions above 0 push each segment speed by a small rotating vector,
                    // phase-shifted a third of a turn per chain, which makes the chains sway.
                    Vector2 target = AngleToVector(MathHelper.TwoPi * i / 3 + frame / 20f) * 0.02f;
                    for (int j = 0; j < chains[i].speeds.Length; j++)
                    {
                        chains[i].speeds[j] += target;
                    }
                    // Chain i sparkles when the update count modulo 27 equals 7i, at a random
                    // position that excludes the last two.
                    if (frame % 27 == i * 7)
                    {
                        new Particle(chains[i].positions[rand.Next(0, chains[i].positions.Length - 2)], Vector2.Zero, 2, 1, 1, Color.White, Color.TransparentWhite, 5, 20);
                    }
                    // Chains thin as the boss teleports, reaching zero width at teleportpercent 1.
                    chains[i].width = 1 - teleportpercent;
                    for (int j = 0; j < chains[i].widths.Length; j++)
                    {
                        // Per-segment width travels as a wave along the chain. A sine of 1 gives
                        // 1.3, clamped to 1; a sine of -1 gives -0.2, clamped to 0.2.
                        chains[i].widths[j] = MathHelper.Clamp(Math.Abs((float)Math.Sin(frame / (20 + i * 5f) - j / 1f) * 0.5f + 0.5f) * 1.5f - 0.2f, 0.2f, 1);
                    }
                }
            }
            base.Update();
        }
        Vector2 GetChainPos()
        {
            // The handpos row is the animation's start row from animtable plus the whole frame
            // minus one. Any row outside handpos falls back to the boss center.
            int i = (int)animtable[animation, 0] + (int)animframe - 1;
            if (i < 0 || i >= handpos.GetLength(0))
            {
                return position;
            }
            // Versions above 0 mirror the hand's X offset.
            Vector2 pos = position + new Vector2(handpos[i, 0] * (version > 0 ? -1 : 1), handpos[i, 1]);
            if (version > 0 && teleportpercent > 0)
            {
                // During a teleport, t = 1 - sin((p+1)π/2) is 0 at p = 0, about 0.29 at p = 0.5
                // and 1 at p = 1, pulling the chains toward 105 below the center.
                float t = 1 - (float)Math.Sin((teleportpercent + 1) * MathHelper.Pi / 2);
                pos = Vector2.Lerp(pos, position + new Vector2(0, 105), t);
            }
            return pos;
        }
        /// <summary>
        /// Called on every update of smash frame 3, so the shake is requested once per update for
        /// those four updates.
        /// </summary>
        void FistHit(Vector2 pos)
        {
            ShakeScreen(20, 10);
        }
        /// <summary>
        /// Each chain, and any particle attached to it, is marked for deletion before the base
        /// teardown runs.
        /// </summary>
        public override void Delete()
        {
            for (int i = 0; i < chains.Length; i++)
            {
                if (chains[i].particle != null) chains[i].particle.delete = true;
                chains[i].delete = true;
            }
            base.Delete();
        }
        /// <summary>
        /// Shots whose first type is 12 deal 25% less, and a Savant player deals 15% less. Both
        /// cuts truncate, so 100 becomes 75 and then 63.
        /// </summary>
        public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
        {
            if (shottype.Length > 0 && shottype[0] == 12)
            {
                damage = (int)(damage * 0.75f);
            }
            if (player is Savant)
            {
                damage = (int)(damage * 0.85f);
            }
            return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
        }
        /// <summary>
        /// The override has an empty body and does not call the base Draw.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
        {
        }
    }
}
}
