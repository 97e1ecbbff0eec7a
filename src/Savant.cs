/*
 * Savant is a Player subclass that overrides the per-frame update with its own movement. That
 * covers facing-relative steering, an energy-limited dodge roll, and a melee kick that can also
 * hit at SavantWindow shots, plus stun reactions and an idle animation cycle. Aiming goes through
 * CalculateShootAngle: SetUpPlayerShot uses it to preview a shot, while a saving call stores the
 * angle in lastshotdirection. OnShot later restores that stored angle, and live SavantWindows can
 * rewrite it. The dodge energy in dodgespeed links these parts: dodges and kicks spend it, idle
 * frames refill it, and its value scales dodge speed, length, sounds and particles. ShirtGraphic
 * and VictoryLoop map weapon, powerup and cheat state to visuals.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Savant : Player{

            /// <summary>
            /// Dodge energy from 0 to 1: a dodge needs 0.5, costs 0.1, and sets its speed and length.
            /// </summary>
            public float dodgespeed = 1;
            /// <summary>
            /// Speed enforced while the current dodge lasts.
            /// </summary>
            public Vector2 dodgedir;
            /// <summary>
            /// Frames left before another kick is allowed. A kick sets it to 15, and the end of
            /// Update counts it down every frame, even when the base update returns false.
            /// </summary>
            public int savantkickdelay;
            /// <summary>
            /// Shot angle saved by the last aimed press; OnShot fires along it.
            /// </summary>
            public int lastshotdirection;
            /// <summary>
            /// Set while shots are fired, cleared 15 frames after the last one; SavantWindows stay
            /// open while it is set.
            /// </summary>
            public bool shooting;
            /// <summary>
            /// Set once the spawn has lifted Savant off the ground; cleared at every spawn.
            /// </summary>
            public bool spawnpositionadjusted;

            /// <summary>
            /// Runs the base spawn first, then clears the Savant-only state. lastshotdirection
            /// takes whatever shootangle the base spawn left, so the first OnShot fires in that
            /// direction.
            /// </summary>
            public override void SpawnPlayer(float delay, bool createspawn, Input input)
            {
                base.SpawnPlayer(delay, createspawn, input);
                dodgespeed = 1;
                dodgedir = Vector2.Zero;
                savantkickdelay = 0;
                lastshotdirection = shootangle;
                shooting = false;
                spawnpositionadjusted = false;
            }

            /// <summary>
            /// Runs the base update, then one of three paths: squish or no-input frames, stun
            /// handling, or normal input with dodging and kicking. All three meet at skipstunned
            /// for speed limits, shot timing, shot handling and idle animation. The animation
            /// facing and kick cooldown after the block run even when the base update returns
            /// false. Always returns true.
            /// </summary>
            public override bool Update()
            {
                rolling = false;
                // Decays 0.05 per frame, so a full value of 1 fades out in 20 frames.
                weaponchangepercent -= 0.05f;
                if (weaponchangepercent < 0)
                    weaponchangepercent = 0;

                if (base.Update())
                {
                    int xdirection = 0;
                    Vector2 moveDir = Vector2.Zero;

                    // While squished, Savant is pinned on the ground with no speed or momentum.
                    // Each frame renews a 5-frame type 0 stun and keeps at least 30 invincibility
                    // frames. squishpercent drops by 1/30 per frame, so a full squish lasts 30
                    // frames. The goto skips input and stun handling but still runs the shared
                    // tail.
                    if (squishpercent > 0)
                    {
                        if (invincibilityframes < 30)
                            invincibilityframes = 30;
                        rolling = false;
                        yspeed = 0;

                        stunframes = 5;
                        stuntype = 0;
                        stunpar = 0;

                        onground = true;
                        xspeed = 0;
                        xmomentum = 0;

                        SetPlayerAnim(21, true);
                        squishpercent -= 1 / 30f;
                        if (squishpercent < 0)
                            squishpercent = 0;
                        goto skipstunned;
                    }

                    // Input is ignored while these frames count down. The shot timer is reset each
                    // frame so the frames spent here do not count toward rapid fire.
                    if (noinputframes > 0)
                    {
                        noinputframes--;
                        ResetLastPlayerShotTime();
                        goto skipstunned;
                    }

                    // The stun path also skips the invincibility countdown below, so invincibility
                    // frames are frozen while stunned.
                    if (stunframes > 0)
                        goto stunned;

                    if (invincibilityframes > 0)
                    {
                        invincibilityframes--;
                        // Fires once, on the frame invincibility runs out.
                        if (invincibilityframes == 0)
                            noinvinceffect = true;
                    }

                    if (dodgerolltime > 0.1f)
                        rolling = true;

                    int computerxdir = 0;
                    int computerydir = 0;
                    // Without player control, Savant steers toward target. A 20-pixel dead zone
                    // per axis stops jitter around it. X is measured from position but Y from the
                    // body center.
                    if (!control && Math.Abs(position.X - target.X) > 20)
                        computerxdir = Math.Sign(target.X - position.X);
                    if (!control && Math.Abs(positioncenter().Y - target.Y) > 20)
                        computerydir = Math.Sign(target.Y - positioncenter().Y);

                    int newdirection = direction;
                    // moveDir.X is a magnitude only; its sign is carried by direction. Right is
                    // checked after left, so holding both faces right.
                    if ((control && (input.Left() == input.push || input.Left() == input.hold) && !victory) || computerxdir < 0)
                    {
                        moveDir.X = 1;
                        newdirection = -1;
                        xdirection = -1;
                    }

                    if ((control && (input.Right() == input.push || input.Right() == input.hold) && !victory) || computerxdir > 0)
                    {
                        moveDir.X = 1;
                        newdirection = 1;
                        xdirection = 1;
                    }

                    if ((control && (input.Up() == input.push || input.Up() == input.hold)) || computerydir < 0)
                    {
                        moveDir.Y = -1;
                    }

                    if ((control && (input.Down() == input.push || input.Down() == input.hold)) || computerydir > 0)
                    {
                        moveDir.Y = 1;
                    }

                    // Turning is blocked during an active dodge. xspeed is speed along the facing
                    // (it is applied as xspeed * direction below), so turning negates it to keep
                    // the world-space motion unchanged.
                    if (direction != newdirection && dodgerolltime < 0.1f)
                    {
                        xspeed = -xspeed;
                        direction = newdirection;
                    }

                    // Diagonal input (1, 1) becomes about (0.707, 0.707), so diagonal movement is
                    // no faster than straight movement.
                    if (moveDir.X != 0 && moveDir.Y != 0)
                        moveDir.Normalize();

                    if (victory)
                        moveDir = Vector2.Zero;

                    // vMoveDir is the dodge direction, in the same facing-relative frame. Its X is
                    // negated only when the held direction opposes the facing, which can only
                    // remain true mid-dodge or in victory, when turning did not happen. Example:
                    // facing right mid-roll with left held gives X = -1, so a new dodge goes left
                    // in world space.
                    Vector2 vMoveDir = moveDir;
                    if (input.Left() == input.push || input.Left() == input.hold)
                    {
                        if (direction > 0)
                            vMoveDir.X = -Math.Abs(vMoveDir.X);
                    }
                    if (input.Right() == input.push || input.Right() == input.hold)
                    {
                        if (direction < 0)
                            vMoveDir.X = -Math.Abs(vMoveDir.X);
                    }
                    // No steering while a roll is active; the dodge velocity is enforced further
                    // down instead.
                    if (rolling)
                    {
                        moveDir = Vector2.Zero;
                    }

                    // The roll clock drops 0.1 per frame. The frame it reaches zero plays the
                    // end-of-dodge sound, scaled by the remaining energy.
                    if (dodgerolltime > 0)
                    {
                        dodgerolltime -= 1 / 10f;
                        if (dodgerolltime <= 0)
                        {
                            dodgerolltime = 0;
                            Sound.Play("lasernew1", dodgespeed, dodgespeed * 0.5f + 0.2f, true, positioncenter());
                        }
                    }
                    // A melee press that succeeds in picking up an item is consumed here. The kick
                    // is an else-if, so it does not fire on that frame.
                    if (control && input.Melee() == input.push && input.pickuptype == Input.PickupType.Kick && Main.item.PickUpItems(3, true, input.AutoSwitch(), false))
                    {

                    }
                    else if (control && input.Melee() == input.push && dodgerolltime == 0 && !victory && savantkickdelay == 0)
                    {
                        const int kicksize = 64;

                        // Only held up or down tilts the kick; down is checked last and wins if
                        // both are held.
                        int ydir = 0;
                        if (input.Up() == input.hold)
                            ydir = -1;
                        if (input.Down() == input.hold)
                            ydir = 1;
                        bool savantaudio = false;
                        // Pass 0 builds the melee kick box beside Savant. Pass 1 places a second
                        // kick at a live SavantWindow. Each pass is dropped if a recent kick is
                        // already close by.
                        for (int i = 0; i < 2; i++)
                        {
                            Rectangle kiktimate;
                            if (i == 0)
                            {
                                // The aim point is 70 pixels ahead in the facing and 70 pixels up
                                // or down if tilted. For example, facing right with no tilt puts
                                // it 70 pixels straight ahead.
                                Vector2 kikpos = new Vector2(position.X + direction * 70, positioncenter().Y + ydir * 70);
                                float dist = Distance(Main.player.positioncenter(), kikpos);

                                Vector2 dir = kikpos - positioncenter();
                                dir.Normalize();
                                kikpos = positioncenter();
                                // Walks from the body center toward the aim point in 2-pixel
                                // steps. It stops at the first step that crosses a type 1 special
                                // object barrier, so a kick cannot reach through a barrier. The
                                // camera offset is removed before testing the barrier. Without a
                                // hit, the walk ends at or up to 2 pixels past the aim point.
                                for (int h = 0; h < dist; h += 2)
                                {
                                    Vector2 lastkikpos = kikpos;
                                    kikpos += dir * 2;
                                    for (int k = 0; k < specialobjects.Count(); k++)
                                    {
                                        if (specialobjects[k].type == 1 && BarrierCheck(lastkikpos + new Vector2(-camera, 0), kikpos + new Vector2(-camera, 0), new Vector2(specialobjects[k].pos1.X, specialobjects[k].pos1.Y), new Vector2(specialobjects[k].pos2.X, specialobjects[k].pos2.Y), false))
                                            goto gg;
                                    }
                                }

                                gg:

                                kiktimate = new Rectangle((int)(kikpos.X - kicksize), (int)(kikpos.Y - kicksize), kicksize * 2, kicksize * 2);

                            }
                            else
                            {
                                kiktimate = Rectangle.Empty;
                                // Every live SavantWindow with an owner overwrites the box, so the
                                // last one in the list is the one that gets kicked.
                                for (int k = 0; k < playershots.Count(); k++)
                                {
                                    if (playershots[k] is SavantWindow && !((SavantWindow)playershots[k]).deleting && ((SavantWindow)playershots[k]).player != null)
                                    {
                                        kiktimate = new Rectangle((int)(playershots[k].position.X - kicksize), (int)(playershots[k].position.Y - kicksize), kicksize * 2, kicksize * 2);
                                    }
                                }
                                // No usable window means no second kick.
                                if (kiktimate == Rectangle.Empty)
                                    continue;
                            }
                            // Leads the box in the direction of travel: xspeed 2 while facing
                            // right shifts it 12 pixels right.
                            kiktimate.X += (int)(xspeed * direction * 6);

                            Vector2 center = new Vector2(kiktimate.Center.X, kiktimate.Center.Y);

                            bool otherkicknearby = false;
                            // A SavantKick younger than 30 frames whose center is within 60 pixels
                            // blocks this kick. Squared distance against 3600 avoids a square
                            // root. This stops repeated presses from stacking kicks on one spot.
                            for (int k = 0; k < playershots.Count(); k++)
                            {
                                if (playershots[k] is SavantKick)
                                {
                                    SavantKick kik = playershots[k] as SavantKick;
                                    Vector2 kikcenter = new Vector2(kik.rect.Center.X, kik.rect.Center.Y) + kik.position;

                                    if (kik.frame < 30 && DistanceSq(center, kikcenter) < 60 * 60)
                                        otherkicknearby = true;
                                }
                            }

                            if (!otherkicknearby)
                            {
                                savantkickdelay = 15;

                                // The attack animation is only set when none of the kick or
                                // shooting animations (3, 5, 17 to 20) is already playing, so an
                                // ongoing one is not restarted.
                                if (animation != 3 && animation != 5 && animation != 17 && animation != 18 && animation != 19 && animation != 20)
                                {
                                    if (ydir < 0)
                                        SetPlayerAnim(17);
                                    else if (ydir > 0)
                                        SetPlayerAnim(18);
                                    else
                                        SetPlayerAnim(3);
                                }

                                // Each kick costs 0.08 energy, but the floor of 0.55 sits above
                                // the 0.5 a dodge needs, so kicks alone never block dodging.
                                dodgespeed -= 1f / 12.5f;
                                if (dodgespeed < 0.55f)
                                    dodgespeed = 0.55f;

                                // Only the first kick made by this press gets savantaudio false;
                                // any later one gets true.
                                SavantKick kick = new SavantKick(kiktimate, true, -30, savantaudio);
                                kick.isMelee = i == 0;
                                savantaudio = true;
                            }
                        }
                    }

                    if (control)
                    {
                        if (input.Jump() == input.push || input.Dodge() == input.push)
                        {
                            //jumping
                            if (dodgespeed >= 0.5f && !victory)
                            {
                                // The dodge button (not jump) discards the held direction, so it
                                // makes a stationary dodge.
                                if (input.Dodge() == input.push)
                                    vMoveDir = Vector2.Zero;

                                if (Powerup(5))
                                    dodgespeed = 1;
                                // A dodge starts when none is running, or to redirect a dodge that
                                // has stalled (both speeds zero) when a direction with squared
                                // length over 0.25 is held.
                                if (dodgerolltime == 0 || (xspeed == 0 && yspeed == 0 && DistanceSq(Vector2.Zero, vMoveDir) > 0.25f))
                                {
                                    // Roll time equals current energy, and speed is direction x 42
                                    // x energy. At full energy, holding right gives xspeed 42 for
                                    // roughly 10 frames of 0.1 decay. With no direction, the roll
                                    // time is multiplied by 8, so a stationary dodge from full
                                    // energy lasts about 80 frames.
                                    dodgerolltime = dodgespeed;
                                    xspeed = vMoveDir.X * 14 * dodgespeed * 3;
                                    yspeed = vMoveDir.Y * 14 * dodgespeed * 3;
                                    dodgedir = new Vector2(xspeed, yspeed);
                                    if (DistanceSq(Vector2.Zero, vMoveDir) < 0.25f)
                                        dodgerolltime *= 8;
                                    rolling = true;

                                    Color color;
                                    // Trail color priority: the outfit cheat color, then green
                                    // when the current weapon slot is empty (negative), then the
                                    // weapon bar color.
                                    if (Cheats.Active(Cheat.SavantOutfit))
                                        color = Input.SavantTrailColorColors[(int)input.savanttrailcolor];
                                    else if (weapon[currentweapon] < 0)
                                        color = new Color(0f, 1f, 0f);
                                    else
                                        color = WeaponBar.GetBarColor(weapon[currentweapon]);

                                    // Two rings of 8 particles at 45-degree steps. Ring 2 gets
                                    // time 20 and ring 3 time 30, so with speed 100 x energy the
                                    // outer ring starts at 5 pixels per frame at full energy and
                                    // the other at about 3.3. The rainbow modes replace the color
                                    // with a hue taken from the particle index.
                                    for (int circles = 2; circles <= 3; circles++)
                                        for (int particles = 0; particles < 8; particles++)
                                        {
                                            if ((Cheats.Active(Cheat.SavantOutfit) && input.savanttrailcolor == Input.SavantTrailColor.Rainbow) || Cheats.Active(Cheat.Rainbow))
                                                color = HSV(particles / 8f + 0.25f, 1, 1, 1);
                                            float speed = 100 * dodgespeed;
                                            float time = 10 * circles;
                                            Particle particle = new Particle(positioncenter(), AngleToVector((particles * MathHelper.Pi / 4)) * speed / time, 5,
                                                2, 2, Color.White, Color.Lerp(Color.White, color, (float)rand.NextDouble()), 0, (int)time, new Vector2(0, 0.08f), new Vector2(speed * 0.019f, 0), (particles + 2) * MathHelper.Pi / 4);
                                        }
                                    new Particle(positioncenter(), Vector2.Zero, 3, 2, 6, Color.White, new Color(0f, 1f, 0f, 0f), 0, 10);
                                    new Particle(positioncenter(), Vector2.Zero, 1, 4, 3, new Color(0, 1, 0, 0.2f), new Color(0, 0, 0, 0), 0, 15, 7);
                                    Sound.Play("teleport", dodgespeed, dodgespeed * 0.5f + 0.5f, true, positioncenter());
                                    if (Powerup(6))
                                        Sound.Play("drillstart", dodgespeed * 0.8f, dodgespeed * 0.3f + 0.7f, true, positioncenter());
                                    // Charged after the effects, so their size and sound reflect
                                    // the energy before this dodge. From full energy, repeated
                                    // dodges get shorter and slower until energy falls under 0.5.
                                    dodgespeed -= 0.1f;
                                }
                            }
                        }
                    }

                    // While the roll clock is at least 0.1, the stored dodge velocity overrides
                    // all other movement, and momentum is cleared. In the last stretch below 0.25,
                    // Savant is held still, which gives a brief stop at the end of each dodge.
                    if (dodgerolltime >= 0.1f)
                    {
                        xmomentum = 0;
                        if (dodgerolltime < 0.25f)
                        {
                            xspeed = 0;
                            yspeed = 0;
                        }
                        else
                        {
                            xspeed = dodgedir.X;
                            yspeed = dodgedir.Y;
                        }
                        // The laser trail runs from the body center to one frame of travel ahead,
                        // with X converted to world space. For example, dodgedir (42, 0) facing
                        // left ends 42 pixels to the left.
                        Vector2 lasertarget = positioncenter() + new Vector2(xspeed * direction,yspeed);

                        ParticleSp p = new ParticleSp(ParticleSpType.Laser);
                        p.position = positioncenter();
                        p.position2 = lasertarget;
                        p.deletetime = 10;
                        p.laserwidth /= 2;
                        p.customlasercolor = true;
                        if (Cheats.Active(Cheat.Rainbow))
                            p.colortarget = Color.Black;
                        else if (Cheats.Active(Cheat.SavantOutfit))
                            p.colortarget = Input.SavantTrailColorColors[(int)input.savanttrailcolor];
                        else if (weapon[currentweapon] < 0)
                            p.colortarget = new Color(0f, 1f, 0f);
                        else
                            p.colortarget = WeaponBar.GetBarColor(weapon[currentweapon]);

                        // Powerup 6 turns the dodge into a drilling roll: a wider, yellow,
                        // jittering laser with a wind effect, terrain cutting, roll effects and a
                        // spinning two-layer sprite.
                        if (Powerup(6))
                        {
                            p.speed = AngleToVector(RandAngle()) * RandUnit() * 3;
                            p.speed2 = AngleToVector(RandAngle()) * RandUnit() * 3;
                            p.colortarget = new Color(1f, 1f, 0f);
                            p.deletetime = 20;
                            p.laserwidth *= 2;

                            ParticleSp wind = new ParticleSp(ParticleSpType.Wind);
                            wind.position = p.position;
                            wind.position2 = p.position2;
                            wind.deletetime = 20;
                            wind.laserwidth *= 2;
                            wind.colortarget = new Color(0, 0.5f, 1);

                            // Every third frame it cuts a terrain circle 30 pixels forward and 9
                            // pixels up from the center. Debris particles and a sound appear only
                            // when something was destroyed.
                            if (Main.totalframes % 3 == 0)
                            {
                                Sound.Play("laser1", 1, 0.75f, true, position);
                                int result = DestroyTerrainCircle(positioncenter() + new Vector2(player.direction, -0.3f) * 30, 50, 5, 1);
                                if (result > 0)
                                {
                                    for (int k = 0; k < 10; k++)
                                    {
                                        float angle = RandAngle();
                                        Particle cparticle = new Particle(position + AngleToVector(angle + MathHelper.PiOver2) * (float)rand.Next(20, 30), AngleToVector(angle) * (float)(rand.NextDouble() + 1) * 3, 0, 1.7f, 0, Main.bg.circuitcolor, Color.White, 0, rand.Next(20, 30), new Vector2(1, 0.15f), new Vector2(1, 0.15f), angle);
                                    }
                                    Sound.Play("shot2", 0.4f, 1, true, position);
                                }
                            }

                            if (moveDir != Vector2.Zero || Main.totalframes % 5 == 0)
                            {
                                new GomotraRoll(new Vector2(xspeed * Main.player.direction, yspeed), 10);
                            }

                            // The spin angle follows the shrinking roll clock and is mirrored when
                            // facing right. The two sprites rotate opposite ways.
                            float ang = dodgerolltime * 2;
                            if (direction > 0)
                                ang = -ang;

                            Color w;
                            // With both powerups 7 and 8, the color alternates between cyan and
                            // red every 4 frames.
                            if (Powerup(7) && (!Powerup(8) || Main.totalframes % 8 < 4))
                                w = new Color(50, 255, 255);
                            else if (Powerup(8))
                                w = new Color(255, 50, 50);
                            else
                                w = new Color(230, 160, 50);

                            var p2 = new Particle(positioncenter(), Vector2.Zero, 7,
                                2.3f, 0, w,
                                Color.Black, direction / 2, 10, Vector2.One, Vector2.One,
                                ang, 3);
                            if (direction > 0)
                                p2.flip = SpriteEffects.FlipHorizontally;

                            p2 = new Particle(positioncenter(), Vector2.Zero, 7,
                                1.7f, 0, new Color(40, 30, 20),
                                Color.Black, -direction / 2, 10, Vector2.One, Vector2.One,
                                -ang);
                            if (direction < 0)
                                p2.flip = SpriteEffects.FlipHorizontally;
                        }
                    }
                    else
                    {
                        // Outside a dodge, energy refills 0.0025 per frame, so going from 0.5 to
                        // full takes 200 frames. A ring of particles marks the frame it becomes
                        // full again.
                        if (dodgespeed < 1)
                        {
                            dodgespeed += 0.0025f;
                            if (dodgespeed >= 1)
                            {
                                dodgespeed = 1;
                                Color color;
                                if (Cheats.Active(Cheat.SavantOutfit))
                                    color = Input.SavantTrailColorColors[(int)input.savanttrailcolor];
                                else if (weapon[currentweapon] < 0)
                                    color = new Color(0f, 1f, 0f);
                                else
                                    color = WeaponBar.GetBarColor(weapon[currentweapon]);
                                for (int particles = 0; particles < 8; particles++)
                                {
                                    if ((Cheats.Active(Cheat.SavantOutfit) && input.savanttrailcolor == Input.SavantTrailColor.Rainbow) || Cheats.Active(Cheat.Rainbow))
                                        color = HSV(particles / 8f + 0.25f, 1, 1, 1);
                                    float speed = 100 * dodgespeed;
                                    float time = 30;
                                    Vector2 vel = AngleToVector((particles * MathHelper.Pi / 4)) * speed / time;
                                    Particle p = new Particle(positioncenter() + vel * time / 2, vel / 2, 5,
                                        2, 2, Color.White, Color.Lerp(color, Color.White, (float)rand.NextDouble()), 0, (int)time, new Vector2(0, 0.05f), new Vector2(speed * 0.019f, 0), (particles + 2) * MathHelper.Pi / 4);
                                }
                            }
                        }
                        // The walk target is 5 pixels per frame. Vertical input adds 1, so up aims
                        // at -4 and down at 6.
                        moveDir *= new Vector2(5, 5);
                        if (moveDir.Y != 0)
                            moveDir.Y += 1;
                        // In Mission mode, gravity is applied to the target only while a
                        // BurstKrijyl exists.
                        if (gravity != 0 && gamemode == GameMode.Mission)
                        {
                            bool burstskrijlpresent = false;
                            for (int i = 0; i < enemies.Count(); i++)
                            {
                                if (enemies[i] is BurstKrijyl)
                                {
                                    burstskrijlpresent = true;
                                    break;
                                }
                            }
                            if (burstskrijlpresent)
                                moveDir.Y += (float)gravity;
                        }

                        // Speed eases toward the target by a seventh of the gap each frame, damped
                        // by momentum. From rest with no momentum, aiming at 5 gives 0.714 next
                        // frame. Momentum of 1 blocks steering entirely, and it decays by 2% per
                        // frame.
                        xspeed += (moveDir.X - xspeed) / 7 * (1 - xmomentum);
                        yspeed += (moveDir.Y - yspeed) / 7 * (1 - xmomentum);
                        xmomentum *= 0.98f;
                    }

                    goto skipstunned;
                // Stun clears momentum, any dodge and the shot-press timers, so no held shot
                // survives it.
                stunned:
                    xmomentum = 0;
                    dodgerolltime = 0;

                    for (int i = 0; i < lastshotpress.Length; i++)
                        lastshotpress[i] = 0;

                    // stunpar counts stun frames. Any stun ends after 120 of them, and type 2
                    // after 30.
                    stunpar++;
                    if (stunpar > 120)
                        stunframes = 0;
                    if (stunpar > 30 && stuntype == 2)
                        stunframes = 0;

                    // Type -1 freezes Savant and counts down an extra time, so together with the
                    // shared countdown below its timer runs twice per frame.
                    if (stuntype == -1)
                    {
                        xspeed = 0;
                        yspeed = 0;
                        stunframes--;
                    }
                    else if (stuntype == 0 || stuntype == 1)
                    {
                        xspeed *= 0.95f;
                        yspeed *= 0.95f;

                        SetPlayerAnim(21, true);
                    }
                    else if (stuntype == 2)
                    {
                        // Type 2 is a backward knockback arc. In the air, yspeed moves from -8
                        // toward 6 over 60 frames, and xspeed is clamped to -10 to -2 and then
                        // scaled to -15 to -3. At stunpar 25: yspeed is about -2.2 and xspeed
                        // -13.5. On the ground it slides back, slowing as stunframes runs down.
                        if (!onground)
                        {
                            yspeed = MathHelper.Lerp(-8, 6, stunpar / 60f);
                            xspeed = -10 + stunpar / 25f;

                            if (xspeed > -2)
                                xspeed = -2;
                            if (xspeed < -10)
                                xspeed = -10;
                            xspeed *= 1.5f;

                        }
                        else
                            xspeed = -1.5f * (stunframes / 30f);

                        SetPlayerAnim(21, true);
                    }
                    else if (stuntype == 3)
                    {
                        // Type 3 pushes forward and up, fading with the remaining stun: (3.5, -2)
                        // at 30 frames left.
                        xspeed = 3.5f * (stunframes / 30f);
                        yspeed = -2 * (stunframes / 30f);

                        SetPlayerAnim(22, true);
                    }

                    if (stunframes > 0)
                    {
                        // A type 2 stun only counts down once landed, so the airborne arc is never
                        // cut short by the timer.
                        if (onground || stuntype != 2)
                            stunframes--;
                    }
                    skipstunned:
                    if (onground && yspeed > 4)
                        yspeed = 4;

                    if (yspeed < 0)
                        onground = false;

                    // shotdelay keeps falling below zero after it expires. Superpower makes it
                    // count down twice per frame while above 2. shooting stays set until shotdelay
                    // passes -15.
                    if (shotdelay > 0)
                    {
                        shotdelay--;
                        if (superpowerpercent > 0 && shotdelay > 2)
                            shotdelay--;
                    }
                    else
                    {
                        shotdelay--;
                        if (shotdelay < -15)
                        {
                            shooting = false;
                        }
                    }

                    if (invincibilityframes <= 0)
                    {
                        // Only runs out once normal invincibility is over.
                        if (invincframesadd > 0)
                            invincframesadd--;
                    }

                    if (!loopvertically)
                        position.Y = MathHelper.Clamp(position.Y, -20, playheight + 100);

                    // Negative shot delays are passed as 1, so HandleShots always gets at least 1.
                    HandleShots(xdirection, xspeed, Math.Max(shotdelay + 1, 1));

                    // Animations 2 and 23 to 29 are the walk and idle family. Moving (forward
                    // xspeed over 1, or vertical speed over 1 while airborne) shows the walk and
                    // resets the idle clock.
                    if(animation==2 || animation >=23 && animation <= 29)
                    {
                        int standstillframes=1337;

                        bool moving = xspeed > 1 || ((Math.Abs(yspeed) > 1) && !onground);

                        if (moving)
                        {
                            if (animation == 24 || animation == 25)
                                SetPlayerAnim(25);
                            else
                                SetPlayerAnim(2);
                            standstilltime = 0;
                        }
                        else
                        {
                            standstilltime++;
                            // After standstillframes still frames, an idle cycle starts. Animation
                            // 26 plays at +20, animation 28 with a scratch sound at +100, +130 and
                            // +160, and animation 29 at +210. At +270 the clock resets so the
                            // cycle can repeat.
                            if (standstilltime == standstillframes)
                            {
                                if (animation == 24 || animation == 25)
                                    SetPlayerAnim(25);
                            }
                            if (standstilltime == standstillframes + 20)
                            {
                                SetPlayerAnim(26);
                            }
                            if (standstilltime == standstillframes + 100 ||
                                standstilltime == standstillframes + 130 ||
                                standstilltime == standstillframes + 160)
                            {
                                SetPlayerAnim(28);
                                Sound.LoadAndPlay("scratch", 0.4f);
                            }
                            if (standstilltime == standstillframes + 210)
                            {
                                SetPlayerAnim(29);
                            }
                            if (standstilltime == standstillframes + 270)
                            {
                                standstilltime = 0;
                            }
                        }

                        // Before the idle cycle, animation 2 on the ground becomes 23, and
                        // airborne idle animations settle on 25.
                        if (standstilltime < standstillframes)
                        {
                            if (onground && animation == 2)
                                SetPlayerAnim(23);

                            if (!onground && (animation == 24 || animation == 25 || animation == 26))
                                SetPlayerAnim(25);
                        }
                    }
                    else
                        standstilltime = 0;
                }

                bool walkanim = animation == 2 || (animation >= 23 && animation <= 29);
                bool shootanim = animation == 3 || animation == 4 || animation == 5 || (animation >= 17 && animation <= 20) || animation == 30;

                // In a walk animation, a facing change plays turn animation 30 instead of flipping
                // the sprite at once. Shooting animations keep their drawn facing except on their
                // first frame, and animation 5 keeps it even then.
                if (walkanim)
                {
                    if (direction != graphicdirection)
                        SetPlayerAnim(30);
                }
                else if (!shootanim || (frame == 0 && animation != 5))
                    graphicdirection = direction;

                if (savantkickdelay > 0)
                    savantkickdelay--;

                return true;
            }

            /// <summary>
            /// Builds shootangle from held input and returns a shot graphic index from 0 to 8.
            /// Left, right or the facing gives -90 or 90. Up with a direction halves it, and down
            /// with a direction scales it by 3/2; without a direction they give 0 or 180. Airborne
            /// adds 4 to the index. The final -90 shift makes right 0, up -90, down 90 and left
            /// -180. Example: right and up held on the ground gives 45 - 90 = -45 and returns 1.
            /// </summary>
            public int CalculateShootAngle(int directionpressed, bool save)
            {
                int ang = 0;

                if (input.Left() == input.hold || input.Left() == input.push)
                    shootangle = -90;
                else if (input.Right() == input.hold || input.Right() == input.push)
                    shootangle = 90;
                else
                    shootangle = direction * 90;

                if (input.Up() == input.hold)
                {
                    if (directionpressed != 0)
                    {
                        shootangle /= 2;
                        ang = 1;
                    }
                    else
                    {
                        ang = 2;
                        shootangle = 0;
                    }
                }
                else if (input.Down() == input.hold)
                {
                    if (directionpressed != 0)
                    {
                        ang = 3;
                        shootangle *= 3;
                        shootangle /= 2;
                    }
                    else
                    {
                        ang = 4;
                        shootangle = 180;
                    }
                }

                if (!onground)
                    ang += 4;

                shootangle -= 90;

                // Each SavantWindow may rewrite the angle in turn, so the value is chained through
                // every window in list order.
                for(int i = 0; i < playershots.Count(); i++)
                    if (playershots[i] is SavantWindow)
                        shootangle = ((SavantWindow)playershots[i]).SetShootAngle(shootangle, save);

                // Only a saving call stores the aim for OnShot, re-enables rapid fire and plays
                // the confirmation sounds.
                if (save)
                {
                    lastshotdirection = shootangle;
                    norapidfire = false;

                    Sound.Play("beep", 1, 1);
                    Sound.Play("error", 1, 1);
                }

                return ang;
            }

            public override int SetUpPlayerShot(int directionpressed, int slot)
            {
                // During random-weapon time, the real weapon array is kept in a clone and
                // weaponrandom is swapped in for this shot, then restored at the end.
                int[] saveweapon = new int[0];
                if (weaponrandomtime > 0)
                {
                    saveweapon = weapon.Clone() as int[];
                    weapon = weaponrandom;
                }


                // The previewed angle is undone if no shot is created.
                int saveshootangle = shootangle;

                int shotgfx = CalculateShootAngle(directionpressed, false);

                // Slots 0 to 2 fire one weapon, with the other entries left -1, and that slot
                // becomes current. Higher slots pass the whole weapon array.
                int[] wps = new int[3] { -1, -1, -1 };
                if (slot < 3)
                {
                    wps[0] = weapon[slot];
                    currentweapon = slot;
                }
                else
                    wps = weapon;

                // Under control scheme 1, slot 4 reads press timer 3 and every other slot reads
                // timer 4. Otherwise each slot reads its own timer.
                if (input.controlscheme == 1)
                {
                    if (slot == 4)
                    {
                        if (!CreateSavantShot(lastshotpress[3] > 0, wps, 4, shotgfx))
                        {
                            // A failed special shot (slot 4 in scheme 1, slot 3 otherwise) gives
                            // an error sound only when it was held, then clears press timer 3 so
                            // it does not retry.
                            shotgfx = -1;

                            if (lastshotpress[3] > 0)
                                Sound.Play("error", 1, 0);

                            lastshotpress[3] = 0;
                        }
                    }
                    else
                    {
                        if (!CreateSavantShot(lastshotpress[4] > 0, wps, slot, shotgfx))
                            shotgfx = -1;
                    }
                }
                else
                {
                    if (!CreateSavantShot(lastshotpress[slot] > 0, wps, slot, shotgfx))
                    {
                        shotgfx = -1;

                        if (slot == 3)
                        {
                            if (lastshotpress[3] > 0)
                                Sound.Play("error", 1, 0);

                            lastshotpress[3] = 0;
                        }
                    }
                }

                if (shotgfx < 0)
                    shootangle = saveshootangle;

                if (weaponrandomtime > 0)
                {
                    weapon = saveweapon;
                }

                // Returns the shot graphic index, or -1 when no shot was created.
                return shotgfx;
            }

            public override void OnShot(bool pressedonly)
            {
                // Restores the aim saved by the last saving CalculateShootAngle call. Windows that
                // are not being deleted may then adjust it, and pressedonly decides whether they
                // keep the change.
                shootangle = lastshotdirection;
                for (int i = 0; i < playershots.Count(); i++)
                {
                    if (playershots[i] is SavantWindow && !playershots[i].delete)
                        shootangle = ((SavantWindow)playershots[i]).SetShootAngle(shootangle, pressedonly);
                }

                shooting = true;
            }

            public int ShirtGraphic()
            {
                // Weapon index plus one, so an empty slot (-1) maps to 0. During random-weapon
                // time, the last non-negative random slot wins.
                int shirtgraphic = player.weapon[player.currentweapon] + 1;
                if (player.weaponrandomtime > 0)
                {
                    for(int i = 0; i < 3; i++)
                    {
                        if (player.weaponrandom[i] >= 0)
                        {
                            shirtgraphic = player.weaponrandom[i] + 1;
                        }
                    }
                }

                // Raw weapon values are remapped to shared shirt sprites, for example weapon 21
                // gives 22, which maps to 20. Values 12 and 25 branch on the current weapon's mod:
                // value 12 with mod 4 gives 29, mod 0 stays 12, and other positive mods give 23.
                if (Powerup(9) || (shirtgraphic == 0 && Cheats.Active(Cheat.Buster)))
                    shirtgraphic = 37;
                else if (shirtgraphic >= 20 && shirtgraphic <= 22)
                    shirtgraphic = 20;
                else if (shirtgraphic >= 27 && shirtgraphic <= 29)
                    shirtgraphic = 42;
                else if (shirtgraphic == 26)
                    shirtgraphic = 43;
                else if (shirtgraphic == 23)
                    shirtgraphic = 21;
                else if (shirtgraphic == 24)
                    shirtgraphic = 22;
                else if (shirtgraphic == 25 && player.weaponmod[player.currentweapon] == 0)
                    shirtgraphic = 39;
                else if (shirtgraphic == 25 && player.weaponmod[player.currentweapon] != 0)
                    shirtgraphic = 40;
                else if (shirtgraphic == 12 && player.weaponmod[player.currentweapon] == 7)
                    shirtgraphic = 44;
                else if (shirtgraphic == 12 && player.weaponmod[player.currentweapon] == 5)
                    shirtgraphic = 38;
                else if (shirtgraphic == 12 && player.weaponmod[player.currentweapon] == 4)
                    shirtgraphic = 29;
                else if (shirtgraphic == 12 && player.weaponmod[player.currentweapon] == 3)
                    shirtgraphic = 28;
                else if (shirtgraphic == 12 && player.weaponmod[player.currentweapon] > 0)
                    shirtgraphic = 23;

                // Powerups 7 and 8 override the weapon shirt.
                if (player.Powerup(7))
                    if (player.Powerup(8))
                        shirtgraphic = 59;
                    else
                        shirtgraphic = 61;
                else if (player.Powerup(8))
                {
                    shirtgraphic = 30;
                }

                // Powerup 4 or the Invincible cheat overrides everything outside the main menu.
                // Otherwise the outfit cheat picks from its table, with the clothes type wrapped
                // by the table length.
                if ((player.Powerup(4) || Cheats.Active(Cheat.Invincible)) && gamemode != GameMode.MainMenu)
                    shirtgraphic = 58;
                else if(Cheats.Active(Cheat.SavantOutfit))
                    shirtgraphic = Input.savantshirtgraphics[input.savantclothestype % Input.savantshirtgraphics.Length];

                return shirtgraphic;
            }

            /// <summary>
            /// Setting victory blocks movement, turning, kicks and dodges in Update. The victory
            /// animation 6 starts only when no animation from 6 to 9 is playing and no dodge is
            /// active.
            /// </summary>
            public override void VictoryLoop()
            {
                victory = true;
                if (animation < 6 || animation > 9)
                {
                    if (dodgerolltime == 0)
                        SetPlayerAnim(6);
                }
            }
        }
    }
}
