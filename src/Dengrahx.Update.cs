/*
 * Runs one frame of the Dengrahx enemy, which can also be ridden or controlled by the player. It
 * turns input or a simple AI into walking, turning and fuel-limited booster flight, then resolves
 * terrain collision, ram and stomp damage, missile volleys, a flamethrower and a bite made by
 * extending its neck chain. Fields carry state across frames: timers such as aiboostertime,
 * aimissiledelay, aiflamethrowerdelay, aichompdelay and flamethrowertime count down and gate the
 * attacks, while chainattack, chainretracting and chainattacktime step the neck through wind-up,
 * extension and retraction. The chain segments are placed after the attack logic, and the head
 * frame taken from that state decides when a bite lands. Near the end the player is made to stand
 * on or be pushed by the body's surfaces, and an inactive Dengrahx wakes once it is damaged,
 * disabled or can see a nearby player.
 */
using System;
using System.IO.Compression;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Dengrahx : Enemy
        {
            /// <summary>
            /// Order matters throughout: movement and collision come first, base.Update runs
            /// midway, and the chain, head frame and player-contact steps read the speeds and flags
            /// set earlier in the same call.
            /// </summary>
            public override void Update()
            {
                // While controlled, the player's facing is copied from the body every frame so the
                // two never disagree.
                if (IsControlled()) { player.direction = direction; }
                // diesfromtop is only true while screentopthreshold is positive.
                diesfromtop = (screentopthreshold > 0);
                if (chain != null)
                {
                    chain.Update();
                }
                // On the named level, music starts once the body crosses the x threshold; the next
                // line is the same check mirrored for a horizontally flipped level.
                if (position.X < 820 && !IsLevelFlippedHorizontally() && IsLevel(mission, "Unstoppable")) { Sound.MusicPlay(4, 1, 240, true, 240); }
                if (position.X > -20 && IsLevelFlippedHorizontally() && IsLevel(mission, "Unstoppable")) { Sound.MusicPlay(4, 1, 240, true, 240); }
                if (IsControlled()) { Scoring.dengrahxtime.Tick(); }
                // Damage fraction, 0 at full health and 1 at zero. Doubling it and subtracting 0.5
                // means no burning until a quarter of the health is lost: at 50 of 100 hitpoints
                // fire is 0.5, at full health it clamps to 0, and at zero health it reaches 1.5.
                float fire = 1 - (float)hitpoints / (float)hitpointmax;
                fire = MathHelper.Max(fire * 2 - 0.5f, 0);
                // particlescale keeps the health-based value; the ridable case below overrides
                // both.
                float particlescale = fire;
                // An unridden mount burns at a fixed rate of 0.7 particles per frame at full size,
                // whatever its health.
                if (ridable && hasnotbeenridden)
                {
                    fire = 0.7f;
                    particlescale = 1;
                }
                // The third collision offset sits 120 px ahead on whichever side the body faces.
                collisionoffset[2] = new Vector2(direction * 120, 55);
                // Kept so that the frame's movement can be measured later and applied to a player
                // standing on the body.
                Vector2 oldpos = position;
                splashsize = 0;
                // The water test bobs up and down by 5 px with frame, and lava is never counted as
                // water here.
                underwater = IsUnderWater(position + new Vector2(0, 30 + (float)Math.Sin(frame / 35f) * 5)) && !waterIsLava;
                directionpressed = 0;
                // Bite trigger box, 300 by 190 px, whose centre is placed 250 px ahead. For
                // direction 1 at position (1000, 500) it spans x 1100 to 1400 and y 350 to 540.
                Rectangle charectamount = new Rectangle(-150, -100, 300, 190);
                charectamount.Offset((int)position.X + direction * 250, (int)position.Y - 50);
                // A bite starts on a kick press, a follower's melee press, the AI seeing the
                // player in the box (return value 2), a 1 in 600 chance per frame for a database
                // entry, or playertouchedfront, which the contact code at the end of the previous
                // frame may have set.
                if (ControlledKick() == input.push || (following != null && following.input.Melee() == input.push) || (!ridable && following == null && CollisionAABBPlayer(charectamount, 0, this) == 2) || (inDatabase && rand.Next(0, 600) == 0) || playertouchedfront)
                {
                    // A bite can't start while one runs, during a turn, or while the AI charges
                    // its flame, except when following.
                    if (!chainattack && !turning && (!aichargingflame || following != null))
                    {
                        if (!inactive)
                        {
                            chainattack = true;
                            chainretracting = false;
                            aichargingflame = false;
                            mouthcollided = 0;
                            chainanimationtime = 0;
                            headaim = 0;
                            // The AI gets a wind-up: aichompdelay starts at 1 and the chain code
                            // lowers it by 1/30 per frame, so the neck waits 30 frames before
                            // extending.
                            if (!ridable && following == null) { aichompdelay = 1; }
                            Sound.Play("demonslash");
                        }
                    }
                }
                // An uncontrolled mount re-arms the attack whenever it lapses, so its head stays
                // in the attack cycle.
                if (ridable && !chainattack && !IsControlled())
                {
                    chainattack = true;
                    chainretracting = false;
                    headaim = 0;
                }
                // AI walking aims for a point 200 px behind the player on the body's own side
                // while the player is within the vertical band; outside that band it heads for the
                // player's own x with a small dead zone of 50.
                if (!ridable && !inactive)
                {
                    float dengetxpos = player.position.X;
                    int d = 200;
                    // d is how far the player may be before the AI bothers to move; it is larger
                    // when the player controls another Virs or Dengrahx.
                    if (following != null) { d = 150; }
                    if (player.enemycontrolling != null) { if (player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx) { d = 400; } }
                    if (player.position.Y < position.Y + 100 && player.position.Y > position.Y - 200) { dengetxpos -= direction * 200; }
                    else { d = 50; }
                    // Within 50 px of the target point the AI stops pressing a direction.
                    if (Math.Abs(dengetxpos - position.X) > 50)
                    {
                        // It also moves when the player has slipped behind it, that is, on the
                        // side opposite to direction, measured from 20 px behind the centre.
                        if (Math.Abs(player.position.X - position.X) > d || Math.Sign(player.position.X - (position.X - direction * 20)) == -direction)
                        {
                            if (dengetxpos < position.X) { directionpressed = -1; }
                            if (dengetxpos > position.X) { directionpressed = 1; }
                        }
                    }
                }
                // Walking eases speed.X one sixtieth of the way toward -2 or 2 each frame, but
                // only within 10 frames of being grounded; from rest that is 2/60, about 0.033,
                // per frame. directionpressed is then rewritten relative to facing, so -1 means
                // pushing backwards.
                if (ControlledLeft() == input.hold || directionpressed < 0)
                {
                    if (offgroundtime < 10) { speed.X += (-2 - speed.X) / 60; }
                    directionpressed = -direction;
                }
                else if (ControlledRight() == input.hold || directionpressed > 0)
                {
                    if (offgroundtime < 10) { speed.X += (2 - speed.X) / 60; }
                    directionpressed = direction;
                }
                else
                {
                    // With no input, grounded speed decays by one sixtieth per frame.
                    if (offgroundtime < 10) { speed.X -= speed.X / 60; }
                }

                // turndelay counts consecutive frames of pushing backwards; a turn needs more than
                // 20 of them.
                if (directionpressed < 0) { turndelay++; }
                else { turndelay = 0; }
                // A turn also needs the body grounded, already moving backwards, and no bite,
                // flamethrower or flame charge in progress.
                if (turndelay > 20 && direction > 0 && offgroundtime < 5 && !turning && !chainattack && flamethrowertime < 0 && speed.X < 0 && !aichargingflame)
                {
                    turning = true;
                    nextdirection = -1;
                }
                if (turndelay > 20 && direction < 0 && offgroundtime < 5 && !turning && !chainattack && flamethrowertime < 0 && speed.X > 0 && !aichargingflame)
                {
                    turning = true;
                    nextdirection = 1;
                }
                // turnanimationtime climbs 0.25 per frame until it reaches turnanim.Length, where
                // direction flips; it then counts back down and the turn ends at 2 or less.
                // leganimation is held at 0 throughout.
                if (turning)
                {
                    leganimation = 0;
                    if (nextdirection != direction) { turnanimationtime += 0.25f; }
                    if (turnanimationtime >= turnanim.Length) { direction = nextdirection; }
                    if (nextdirection == direction) { turnanimationtime -= 0.25f; }
                    if (turnanimationtime <= 2 && direction == nextdirection)
                    {
                        turnanimationtime = 0;
                        turning = false;
                    }
                }

                // onground starts the frame false; the landing check further down reads it after
                // the two StandardCollision passes.
                onground = false;
                // Vertical speed before collision, used for the landing volume.
                float yspeedold = speed.Y;
                // The body is two rectangles; the front one is narrowed by 7 px on each side. Both
                // are still relative to position here and are moved into world space further down.
                Rectangle cr = GetCollRect1();
                cr.Inflate(-7, 0);
                StandardCollision(cr, 3);
                Rectangle backr = GetCollRect2();
                StandardCollision(backr, 3);
                // flametimer accumulates fractional particle counts: at fire 0.5 one flame appears
                // every second frame, at 1.5 the frames alternate between one and two.
                flametimer += fire;
                while (flametimer >= 1)
                {
                    flametimer--;
                    ParticleSp flame = new ParticleSp(ParticleSpType.Fire);
                    // Each flame picks one of the two body rectangles at random; position is added
                    // because the rectangles are still relative.
                    if (rand.Next(0, 2) == 0) { flame.position = position + new Vector2(rand.Next(cr.Left, cr.Right), rand.Next(cr.Top, cr.Bottom)); }
                    else { flame.position = position + new Vector2(rand.Next(backr.Left, backr.Right), rand.Next(backr.Top, backr.Bottom)); }
                    flame.speed = new Vector2(0, (-2 + (float)rand.NextDouble()) * particlescale);
                    flame.scale = new Vector2(particlescale);
                    flame.angle = RandAngle();
                    int delete = rand.Next(10, 20);
                    // The scale shrinks by equal steps to zero over the flame's 10 to 19 frame
                    // life.
                    flame.scaleadd = -flame.scale / delete;
                    flame.deletetime = delete;
                }
                // While an unridden mount waits, lightning arcs between two random body points on
                // about half the frames.
                if (rand.Next(0, 2) == 0 && !IsControlled() && ridable && hasnotbeenridden)
                {
                    ParticleSp flame = new ParticleSp(ParticleSpType.Lightning);
                    if (rand.Next(0, 2) == 0) { flame.position = position + new Vector2(rand.Next(cr.Left, cr.Right), rand.Next(cr.Top, cr.Bottom)); }
                    else { flame.position = position + new Vector2(rand.Next(backr.Left, backr.Right), rand.Next(backr.Top, backr.Bottom)); }
                    if (rand.Next(0, 2) == 0) { flame.position2 = position + new Vector2(rand.Next(cr.Left, cr.Right), rand.Next(cr.Top, cr.Bottom)); }
                    else { flame.position2 = position + new Vector2(rand.Next(backr.Left, backr.Right), rand.Next(backr.Top, backr.Bottom)); }
                    flame.colortarget = new Microsoft.Xna.Framework.Graphics.Color((byte)0, (byte)255, (byte)255);
                    int delete = rand.Next(10, 20);
                    flame.laserwidth *= 2.2f;
                    flame.deletetime = delete;
                }

                // Landing after more than 10 airborne frames: volume is (vy - 2) / 8, so vy 6
                // gives 0.5 and vy 10 or more gives 1. The second, deeper crash only plays above
                // 0.5, and the shake scales from (20, 3) to (60, 10) with the volume.
                if (onground && offgroundtime > 10)
                {
                    float crashvolume = (yspeedold - 2) / 8;
                    if (crashvolume > 0)
                    {
                        if (crashvolume > 1) { crashvolume = 1; }
                        Sound.Play("crash", crashvolume, -0.3f, true, position);
                        if (crashvolume - 0.5f > 0) { Sound.Play("crash", crashvolume - 0.5f, -0.7f, true, position); }
                        if (OnScreen(position, 20)) { ShakeScreen((int)MathHelper.Lerp(20, 60, crashvolume), (int)MathHelper.Lerp(3, 10, crashvolume)); }
                    }
                }
                // Both rectangles now move into world coordinates; a ridable body's are grown 5 px
                // on every side.
                cr.X = cr.X + (int)position.X;
                cr.Y = cr.Y + (int)position.Y;
                backr.X += (int)position.X;
                backr.Y += (int)position.Y;
                if (ridable)
                {
                    cr.Inflate(5, 5);
                    backr.Inflate(5, 5);
                }

                // Falling faster than 4 counts as a stomp. The AI hurts the player with the front
                // rectangle minus its top 25 px; a ridden or following body hits enemies with both
                // rectangles and a downward push vector.
                if (speed.Y > 4)
                {
                    if (!ridable && following == null)
                    {
                        cr.Y += 25;
                        cr.Height -= 25;
                        CollisionAABBPlayer(cr, 15, false, true, 2, direction, this);
                    }
                    else
                    {
                        CollisionAABBEnemy(cr, 30, ramshotid, new int[] { -1 }, true, 1, true, 2, new Vector2(0, 1), this, false, typeof(Dengrahx));
                        CollisionAABBEnemy(backr, 30, ramshotid, new int[] { -1 }, true, 1, true, 2, new Vector2(0, 1), this, false, typeof(Dengrahx));
                    }
                }
                else if (Math.Abs(speed.X) > 1)
                {
                    // Moving faster than 1 sideways is a ram. For the AI both rectangles are cut
                    // to their leading half (the right half when facing right), the top 25 px
                    // dropped, and the player only takes damage above speed 1.7.
                    if (!ridable && following == null)
                    {
                        cr.Width /= 2;
                        backr.Width /= 2;
                        if (direction > 0)
                        {
                            cr.X += cr.Width;
                            backr.X += backr.Width;
                        }
                        cr.Y += 25;
                        cr.Height -= 25;
                        if (Math.Abs(speed.X) > 1.7f) { CollisionAABBPlayer(cr, 10, false, true, 2, direction, this); }
                    }
                    else
                    {
                        CollisionAABBEnemy(cr, 25, ramshotid, new int[] { -1 }, true, 1, true, 2, new Vector2(direction, 0), this, false, typeof(Dengrahx));
                        CollisionAABBEnemy(backr, 25, ramshotid, new int[] { -1 }, true, 1, true, 2, new Vector2(direction, 0), this, false, typeof(Dengrahx));
                    }
                }
                // Being in water counts as grounded for offgroundtime, which many timings below
                // depend on.
                if (onground || underwater) { offgroundtime = 0; }
                else { offgroundtime++; }

                float depth = 0;
                if (damagecolor == 0)
                {
                    depth = (position.Y - waterlevel) / 20;
                    if (IsWaterFlippedVertically()) { depth = -depth; }
                    depth -= 0.5f;
                    depth = MathHelper.Clamp(depth, 0, 1);
                }

                // When a follower is more than 200 px above, booster flight is forced for
                // brickheight frames and fuel is topped up to at least 0.4 so the boost can run.
                if (following != null && following.positioncenter().Y < position.Y - 200)
                {
                    aiboostertime = brickheight;
                    if (fuel < 0.4f) { fuel = 0.4f; }
                }
                diesfrombottom = disabled && !IsControlled();
                // Unless the body is meant to die off the bottom, once it sinks 50 px below
                // playheight it is slowed, held no deeper than 120 px below, given full fuel and
                // forced boost, and may turn in the air.
                if (!diesfrombottom && screenbottomthreshold <= 0)
                {
                    if (position.Y > playheight + 50)
                    {
                        if (speed.Y > 0) { speed.Y -= 0.1f; }
                        if (position.Y > playheight + 120) { position.Y = playheight + 120; }
                        aiboostertime = 120;
                        if (fuel < 1) { fuel = 1; }
                        if (ControlledLeft() == input.hold && !turning && direction > 0)
                        {
                            turning = true;
                            nextdirection = -1;
                        }
                        if (ControlledRight() == input.hold && !turning && direction < 0)
                        {
                            turning = true;
                            nextdirection = 1;
                        }
                    }
                }

                // aiboostertime counts down every airborne frame but only every fifth grounded
                // frame, with a floor of -20; boost is on while it is 0 or more.
                if (!onground || frame % 5 == 0) { aiboostertime--; }
                if (aiboostertime < -20) { aiboostertime = -20; }
                bool normflight = true;
                // Fuel drain per frame is fuelingdown / 350. It is 1 when already rising faster
                // than 1 px per frame and falls toward 0.5 when hovering or sinking: speed.Y 0
                // gives 1 - 1/3, about 0.67, and 0.5 or more gives 0.5. Lava beneath halves it
                // again.
                if ((ControlledJump() == input.hold || aiboostertime >= 0) && fuel >= 0 && !turning)
                {
                    float fuelingdown = 1;
                    if (speed.Y > -1) { fuelingdown = Math.Max(1 - (speed.Y + 1) / 3, 0.5f); }
                    if (waterIsLava && IsUnderWater(position + new Vector2(0, 60))) { fuelingdown /= 2; }
                    fuel -= fuelingdown / 350;
                    // Running dry cuts the boost timer to its floor so the AI does not keep
                    // trying.
                    if (fuel <= 0) { aiboostertime = -20; }
                    // Thrust only applies while more than one frame's drain remains; otherwise the
                    // exhaust still shows but normflight stays true and gravity acts.
                    if (fuel > fuelingdown / 350)
                    {
                        normflight = false;
                        if (frame % 6 == 0) { Sound.Play("explode", 0.5f, -0.3f + (float)rand.NextDouble() * 0.4f - 0.2f + directionpressed * 0.3f, true, position); }
                        // Version 0 eases toward vertical speed -2 and horizontal 1 +
                        // max(directionpressed, -0.8) in the facing direction: pushing forward
                        // gives 2, nothing 1, backwards 0.2. Other versions use -3 and double the
                        // horizontal target.
                        if (version == 0)
                        {
                            speed.Y += (-2 - speed.Y) / 60;
                            speed.X += ((1 + Math.Max(directionpressed, -0.8f)) * direction - speed.X) / 20; 
                        }
                        else
                        {
                            speed.Y += (-3 - speed.Y) / 60;
                            speed.X += ((1 + Math.Max(directionpressed, -0.8f)) * 2 * direction - speed.X) / 20; 
                        }
                    }
                    // Two flames per frame: the first alternates between the rear exhaust and a
                    // point under the belly, the second streams backwards from the middle with
                    // speed shaped by directionpressed and speed.Y.
                    ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                    if (frame % 2 == 0)
                    {
                        p.position = position + Offset(Rot(new Vector2(direction * -130, 50)));
                        p.speed = Rot(new Vector2(0, 3) + AngleToVector(RandAngle()) * RandUnit() * 2);
                    }
                    else
                    {
                        p.position = position + Offset(Rot(new Vector2(direction * 50, 80)));
                        p.speed = new Vector2(0, 2) + AngleToVector(RandAngle()) * RandUnit() * 2;
                    }
                    p.scale = Vector2.One * 2;
                    p.deletetime = rand.Next(15, 25);
                    // The first flame flattens faster in x than y, reaching zero width at the end
                    // of its life.
                    p.scaleadd = new Vector2(-1, -0.5f) * p.scale / p.deletetime;
                    p.layer = 0;
                    // Without thrust the exhaust is drawn at half size and life in a bluish tint;
                    // later versions recolor it with random warm tones either way.
                    if (normflight)
                    {
                        p.scale /= 2;
                        p.deletetime /= 2;
                        p.color = new Color((byte)128, (byte)128, (byte)255);
                    }
                    if (version > 0) { p.color = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble()); }
                    p = new ParticleSp(ParticleSpType.Fire);
                    p.position = position + Offset(Rot(new Vector2(direction * -50, 3)));
                    p.speed = Rot(new Vector2(direction * -(3 + directionpressed * 2), speed.Y) + AngleToVector(RandAngle()) * RandUnit() * 1) * 2;
                    p.scale = Vector2.One * (2 + directionpressed / 4f);
                    p.deletetime = rand.Next(15, 20);
                    // Acceleration is half the initial speed spread over the life and the start
                    // speed is then halved, so the flame speeds up from half to full velocity as
                    // it ages; its width grows from 0.
                    p.acceleration = p.speed / p.deletetime / 2;
                    p.speed /= 2;
                    p.scaleadd = new Vector2(1, -1) * p.scale / p.deletetime;
                    p.angle = angle;
                    p.scale.X = 0;
                    if (normflight)
                    {
                        p.scale /= 2;
                        p.deletetime /= 2;
                        p.color = new Color((byte)128, (byte)128, (byte)255);
                    }
                    if (version > 0) { p.color = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble()); }
                }
                else if (offgroundtime < 10 && flamethrowertime <= 0)
                {
                    if (waterIsLava && IsUnderWater(position + new Vector2(0, 60))) { fuel += 0.01f / 0.6f; }
                    else { fuel += 0.003f / 0.6f / 2; }
                }
                if (fuel > 1) { fuel = 1; }

                // Gravity applies only when not thrusting. Underwater the fall is damped and a 0.2
                // lift makes the body rise; an inactive body resting on the ground is held at
                // speed 1.
                if (normflight)
                {
                    if (underwater)
                    {
                        speed.Y *= 0.98f;
                        speed.Y -= 0.2f;
                    }
                    else
                    {
                        if (onground && inactive) { speed.Y = 1; }
                        else { speed.Y += 0.14f; }
                    }
                }

                // The AI missile countdown only runs while active; a stopped endless timer holds
                // it at 300.
                if (!ridable && !inactive) { aimissiledelay--; }
                if (endlesstimer != null && endlesstimer.stop) { aimissiledelay = 300; }
                if (ControlledShotAny() == input.push || aimissiledelay <= 0)
                {
                    // shotdelay must be negative, so after each volley it takes 41 frames before
                    // the next; an unridden mount never fires.
                    if (!turning && shotdelay < 0)
                    {
                        if (!ridable || !hasnotbeenridden)
                        {
                            if (!ridable)
                            {
                                // The AI waits longer the healthier it is: a follower 60 to 180
                                // frames, otherwise 120 to 300, so a non-follower at half health
                                // waits 210.
                                if (following != null) { aimissiledelay = (int)MathHelper.Lerp(60, 180, (float)hitpoints / hitpointmax); }
                                else { aimissiledelay = (int)MathHelper.Lerp(120, 300, (float)hitpoints / hitpointmax); }
                            }
                            else { aimissiledelay = 2; }

                            if (OnScreen(position, 20)) { ShakeScreen(5, 5); }

                            // Shots leave from a point 110 px ahead, with spark and flash
                            // particles and a distortion ring angled 30 degrees toward the facing
                            // side.
                            Vector2 eye = position + Offset(Rot(new Vector2(110 * direction, 10)));
                            Sound.Play("explode2", 0.8f, 0.5f, true, eye);
                            for (int i = 0; i < 20; i++)
                            {
                                new Particle(eye, new Vector2(2 * direction, -2) + AngleToVector(RandAngle()) * RandUnit() * 4, 0, 1, 0,
                                    Color.White, new Color(0, (float)rand.NextDouble(), 1), RandUnit() * 10, rand.Next(10, 30));
                            }
                            for (int i = 0; i < 7; i++)
                            {
                                new Particle(eye, Vector2.Zero, 3, 0, i / 2 + 1,
                                    Color.White, new Color(0, (float)rand.NextDouble(), 1, 0), RandUnit() * 10, rand.Next(10, 15));
                            }
                            float gazeangle = MathHelper.ToRadians(-90 + direction * 30);
                            Color gazecolor = GetDistortionColor(gazeangle, 0.5f);
                            new Particle(eye, Vector2.Zero, 3, 0, 5,
                                    gazecolor, Color.Black, 0, 20, new Vector2(0.2f, 1), new Vector2(0.2f, 1), gazeangle, 7);

                            // i takes -1 and 1, giving two missiles at -65 and -25 degrees, each
                            // jittered by up to 15 degrees; multiplying x by direction mirrors
                            // them for a left-facing body.
                            for (int i = -1; i <= 1; i += 2)
                            {
                                float missileangle = MathHelper.ToRadians(-45 + i * 20 + rand.Next(-15, 16));
                                ZerynexMissile zeryx = new ZerynexMissile(eye, AngleToVector(missileangle) * new Vector2(direction, 1) * 9, texture, new Rectangle(640, 960, 128, 64), this);
                                // Missiles count as the player's when the body is controlled or
                                // following.
                                zeryx.isPlayerControlled = (IsControlled() || following != null);
                                if (version > 0) { zeryx.type = ZerynexMissile.Type.Fire; }
                            }
                            shotdelay = 40;
                        }
                    }
                }
                shotdelay--;
                // walkside is direction scaled down through a turn, reaching 0 when
                // turnanimationtime reaches turnanim.Length. squared eases it as 1 - (1 - |w|)^2
                // with the sign kept, so facing fully gives 1.
                float walkside = direction;
                if (turning) { walkside *= 1 - turnanimationtime / turnanim.Length; }
                float squared = 1 - (1 - Math.Abs(walkside)) * (1 - Math.Abs(walkside));
                if (walkside != 0) { squared *= Math.Sign(walkside); }
                // Smoke alternates between two offsets on odd and even frames; when facing fully
                // both are (-100 * direction, -100), and they separate during a turn.
                Vector2 cachedeye = Vector2.Lerp(new Vector2(direction * -100, -100), new Vector2(direction * -80, -90), 1 - Math.Abs(squared));
                if (frame % 2 == 0) { cachedeye = Vector2.Lerp(new Vector2(direction * -100, -100), new Vector2(direction * 30, -90), 1 - Math.Abs(squared)); }
                if (!ridable || IsControlled())
                {
                    if (!inactive)
                    {
                        cachedeye = position + Offset(Rot(cachedeye));
                        if (version == 0)
                        {
                            // Smoke drifts against the facing and rises through its upward
                            // acceleration; later versions fade it toward a random warm color
                            // instead of transparent black.
                            Particle pp = new Particle(cachedeye, new Vector2(-walkside + RandUnit() / 2, RandUnit()), 8, 0.5f, 1,
                                Color.White, Color.TransparentBlack, RandUnit() * 10, 30, 5);
                            pp.acceleration = new Vector2(0, -0.1f);
                        }
                        else
                        {
                            Particle pp = new Particle(cachedeye, new Vector2(-walkside + RandUnit() / 2, RandUnit()), 8, 0.5f, 1,
                                Color.White, new Color(1, (float)rand.NextDouble(), 0, 0), RandUnit() * 10, 30, 5);
                            pp.acceleration = new Vector2(0, -0.1f);
                        }
                    }
                }

                base.Update();

                // Leg animation slows after 5 airborne frames, down to half speed at 75 frames.
                // The pitch source is taken before the underwater doubling, so water changes only
                // the leg speed.
                float effectamount = 1;
                if (offgroundtime > 5) { effectamount *= (1 - Math.Min((offgroundtime - 5) / 70f, 1) / 2); }

                float pipitch = effectamount * Math.Abs(speed.X) * 0.3f;
                if (underwater) { effectamount *= 2; }
                leganimation += effectamount * direction * speed.X / 5;
                // leganimation wraps into the range 0 to 12.
                if (leganimation < 0) { leganimation += 12; }
                if (leganimation >= 12) { leganimation -= 12; }

                // The loop sound gets louder with speed, a third as loud in water, and full with
                // extra pitch while rising fast. Volume and pitch both close a thirtieth of the
                // gap per frame; the pitch target is clamped to -1..0.3.
                float volume = Math.Abs(speed.X) / 3 + 0.4f;
                if (!waterIsLava && IsUnderWater(position + new Vector2(0, 40))) { volume /= 3; }
                if (speed.Y < -2)
                {
                    pipitch += 0.7f;
                    volume = 1;
                }
                sound.Volume += (Sound.GetVolumeMultPlayerProximity(position, 400, 700) * volume * Sound.soundvolume - sound.Volume) / 30;
                sound.Pitch += (MathHelper.Clamp(pipitch - 0.5f, -1, 0.3f) - sound.Pitch) / 30;
                sound.Pan = Sound.GetPan(position);

                // star is the target body tilt. glow starts at -1 and grows after 3 airborne
                // frames (offgroundtime 12 gives 1), shrinking while falling; speed.Y -2 or less
                // keeps it whole, 4 or more zeroes it. The horizontal part is capped at 1.5 before
                // scaling, and falling adds a nose-down term.
                float star = 0;
                float glow = -1;
                float offset = 0;
                if (offgroundtime > 3)
                {
                    glow += (offgroundtime - 2) / 5f;
                    offset = -direction;
                    glow *= 1 - MathHelper.Clamp((speed.Y + 2) / 6, 0, 1);
                }
                if (glow > 10) { glow = 10; }
                star += Math.Min(Math.Abs((speed.X + offset) * 1.2f), 1.5f) * (Math.Sign(speed.X + offset) * direction) * 0.02f * glow;
                if (offgroundtime > 2)
                {
                    star += (MathHelper.Clamp(speed.Y, 0, 3)) * -0.05f;
                }
                // The tilt is mirrored for a left-facing body; angle later moves 10% of the way to
                // star each frame.
                if (direction < 0) { star = -star; }
                if (flamethrowertime <= 0 && !aichargingflame && !ridable)
                {
                    // The AI flame cooldown falls by 1 / flethick per frame, where flethick runs
                    // from 200 to 900 with health; from 1 to 0 takes 900 frames at full health and
                    // 550 at half.
                    float flethick = MathHelper.Lerp(200, 900, (float)hitpoints / hitpointmax);
                    if (!inactive) { aiflamethrowerdelay -= 1f / flethick; }
                    // A charge only starts grounded, not turning and not biting; it refills fuel
                    // so the flame can last.
                    if (aiflamethrowerdelay < 0 && !turning && onground && !chainattack)
                    {
                        fuel = 1;
                        aichargingflame = true;
                        aichompdelay = 1;
                        aiflamethrowerdelay = 1;
                        flamethrowerlength = 0;
                    }
                }
                if (aichargingflame && aichompdelay > 0)
                {
                    // The charge lowers aichompdelay from 1 to 0 over 90 frames in later versions,
                    // 120 in version 0; the flame particles grow and the crash sound rises in
                    // pitch as it nears 0.
                    if (version > 0) { aichompdelay -= 1f / 90; }
                    else { aichompdelay -= 1f / 120; }
                    ParticleSp flame = new ParticleSp(ParticleSpType.Fire);
                    flame.position = DefaultHeadPos() + AngleToVector(angle + MathHelper.ToRadians(90 - direction * 90)) * 20;
                    flame.speed = AngleToVector(RandAngle()) * RandUnit() * 3;
                    flame.acceleration = new Vector2(0, -0.1f);
                    flame.angle = RandAngle();
                    flame.scale = Vector2.One * ((1 - aichompdelay) * 2 + 1);
                    flame.deletetime = 20;
                    flame.scaleadd = -flame.scale / flame.deletetime / 2;
                    Color c = new Color(1, (float)rand.NextDouble(), 0);
                    new Particle(flame.position, Vector2.Zero, 2, 20 * (1 - aichompdelay), 20 * (1 - aichompdelay), c, Color.White, 0, 10, new Vector2(1, 0.1f), new Vector2(0, 0.1f), RandAngle());
                    if (frame % 2 == 0) { new Particle(flame.position, Vector2.Zero, 3, 10 * aichompdelay, 0, new Color(c, (byte)0), c, 0, 10); }
                    if (frame % 4 == 0) { Sound.Play("crash", 0.6f, 1 - aichompdelay * 2, true, position); }
                }
                // A held fire key or a finished charge keeps setting flamethrowertime to 30, so
                // the flame runs 30 frames past the last trigger. The start sounds only play if it
                // had been off for at least 5 frames.
                if (ControlledShot4() == input.hold || (aichompdelay < 0 && aichargingflame))
                {
                    if (!turning)
                    {
                        if (fuel > 0.01f && flamethrowertime <= -5)
                        {
                            Sound.Play("flame", 0.7f, 1, true, position);
                            Sound.Play("flame", 0.7f, 0, true, position);
                        }
                        flamethrowertime = 30;
                    }
                }
                // Later versions add a hop: on frames that are multiples of 300, a fast grounded
                // AI running toward the facing side and not above the player gets a boost.
                if (onground && aiboostertime <= -20 && version > 0 && !disabled && Math.Abs(speed.X) > 1.5f && Math.Sign(speed.X) == direction && position.Y > player.positioncenter().Y - 90 && frame % 300 == 0)
                {
                    aiboostertime = brickheight;
                }
                if (endlesstimer != null && endlesstimer.stop) { aiflamethrowerdelay = 1; }
                if (flamethrowertime > 0 && !turning)
                {
                    // Flame fuel drain is about 0.0042 per frame for the AI (240 frames from full)
                    // and 0.0033 when ridable (300 frames).
                    if (!ridable) { fuel -= 0.0025f / 0.6f; }
                    else { fuel -= 0.002f / 0.6f; }
                    if (chainattack) { flamethrowerangle += (0 - flamethrowerangle) / 10; }
                    else if (!ridable)
                    {
                        Vector2 pos = GetNearestPlayer(position);
                        // For the AI, a player behind a point 50 px back from the centre only
                        // nudges the angle by 1/140 toward the player's height; otherwise it steps
                        // 1/140 toward the wrapped angle from the head to the player, with pi
                        // added when facing left.
                        if (Math.Sign(position.X + direction * -50 - pos.X) == direction)
                        {
                            if (pos.Y < DefaultHeadPos().Y) { flamethrowerangle -= direction / 140f; }
                            else { flamethrowerangle += direction / 140f; }
                        }
                        else
                        {
                            float ang = AngleTo(DefaultHeadPos(), pos);
                            if (direction < 0) { ang += (float)Math.PI; }
                            ang = MathHelper.WrapAngle(ang);
                            flamethrowerangle += Math.Sign(MathHelper.WrapAngle(ang - flamethrowerangle)) / 140f;
                        }
                    }
                    else
                    {
                        // A controller steers 1/60 per frame; the angle is always clamped to ±0.7
                        // radians.
                        if (ControlledUp() == input.hold) { flamethrowerangle -= direction / 60f; }
                        if (ControlledDown() == input.hold) { flamethrowerangle += direction / 60f; }
                    }
                    flamethrowerangle = MathHelper.Clamp(flamethrowerangle, -0.7f, 0.7f);
                    if (fuel > 0.01f)
                    {
                        if (frame % 20 == 0) { Sound.Play("flame", 0.5f, -0.5f + RandUnit() * 0.5f, true, position); }
                        if (OnScreen(position, 20)) { ShakeScreen(3, 5); }
                        Flamethrower(false);
                    }
                    else
                    {
                        // Out of fuel, the AI ends the flame and its charge; a ridable body fires
                        // one last call with true and empties the tank.
                        if (!ridable)
                        {
                            aichargingflame = false;
                            flamethrowertime = 0;
                        }
                        else
                        {
                            Flamethrower(true);
                            fuel = 0;
                        }
                    }
                }
                else { flamethrowerangle += (0 - flamethrowerangle) / 10; }
                flamethrowertime--;
                // Bite stages: AI wind-up while aichompdelay is positive; extension, where
                // chainattacktime rises; retraction once it passes 2 (0.8 for an uncontrolled
                // mount); then counting down by 1/60 until below zero ends the attack.
                if (chainattack)
                {
                    if (!ridable && aichompdelay > 0)
                    {
                        aichompdelay -= 1f / 60 / 0.5f;
                    }
                    else if (!chainretracting)
                    {
                        if (chainanimationtime == 0) { Sound.Play("demonslash", 1, 1, true, position); }
                        aichompdelay = 0;
                        chainanimationtime += 1f / 60 * (20 / 6);
                        // Once the mouth has caught the player (mouthcollided above 0), extension
                        // stops advancing and the player is dragged instead.
                        if (mouthcollided == 0) { chainattacktime += 1f / 60 * (20 / 6); }
                        else
                        {
                            // Drag target: the chain tip, shifted by the gap between the nearest
                            // player point and player.position, plus 10 px along the last segment;
                            // the player closes a tenth of the distance per frame and is kept
                            // airborne.
                            Vector2 structure = (chain.positions[chain.positions.Length - 1] - (GetNearestPlayer(position) - player.position) + AngleToVector(AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1])) * 10);
                            player.position += (structure - player.position) / 10;
                            player.onground = false;
                        }
                        if (chainattacktime > 0.8f && ridable && !IsControlled()) { chainretracting = true; }
                        if (chainattacktime > 2)
                        {
                            chainretracting = true;
                            // The final segments get small random vertical speeds as the neck
                            // starts retracting.
                            for (int i = 0; i < chain.speeds.Length; i++) { chain.speeds[i] = new Vector2(0, RandUnit() * 1); }
                        }
                    }
                    else if (!ridable || IsControlled())
                    {
                        chainattacktime -= 1f / 60;
                        if (chainattacktime < 0) { chainattack = false; Sound.Play("click", 1, 0, true, position); }
                    }
                }
                angle += (star - angle) * 0.1f;

                // The chain anchor sits on the body; a jump of more than 400 px in one frame is
                // taken as a horizontal wrap, and every segment is shifted by playwidth to follow.
                Vector2 preposition = chain.position;
                chain.position = position + Offset(Rot(new Vector2(walkside * -10, -55)));
                int wrapdirection = 0;
                if (chain.position.X < preposition.X - 400) { wrapdirection = -1; }
                if (chain.position.X > preposition.X + 400) { wrapdirection = 1; }
                if (wrapdirection != 0) { for (int i = 0; i < chain.positions.Length; i++) { chain.positions[i].X += wrapdirection * playwidth; } }
                float animation = 0;
                Vector2 neck = chain.position;
                int stiffsegments = 0;
                if (chainattack && !chainretracting)
                {
                    if (!ridable && aichompdelay == 0)
                    {
                        // During extension headaim moves 1.5 per frame toward the nearest player's
                        // height for the AI after wind-up, or by up and down input otherwise.
                        if (GetNearestPlayer(position).Y < chain.positions[chain.positions.Length - 1].Y) { headaim -= 1.5f; }
                        if (GetNearestPlayer(position).Y > chain.positions[chain.positions.Length - 1].Y) { headaim += 1.5f; }
                    }
                    else
                    {
                        if (ControlledUp() == input.hold) { headaim -= 1.5f; }
                        if (ControlledDown() == input.hold) { headaim += 1.5f; }
                    }
                    Vector2 shake = Vector2.Zero;
                    // animation leads chainattacktime by 0.2. Past 1 (chainattacktime 0.8) a
                    // controlled or AI neck shakes with amplitude falling from 10 px to 0 at
                    // chainattacktime 1.8, measured before animation is capped.
                    animation = chainattacktime + 0.2f;
                    if (animation >= 1) { if (!ridable || IsControlled()) { shake.Y = (float)Math.Sin(frame * 2) * Math.Max(1 - (animation - 1) * 1, 0) * 10; } }
                    if (chainattacktime > 0.1f && chainattacktime < 1.5f)
                    {
                        if (!ridable || IsControlled())
                        {
                            float l = AngleTo(chain.positions[chain.positions.Length - 1], chain.positions[chain.positions.Length - 2]);
                            new Particle(chain.positions[chain.positions.Length - 1] + AngleToVector(RandAngle()) * 40, AngleToVector(l) * 10,
                               5, 1, 2, Color.White, Color.Yellow, 0, 10, new Vector2(1, 0.2f), new Vector2(1, 0f), l, 3);
                        }
                    }
                    animation = Math.Min(animation, 1);
                    // The extended neck reaches 40 px per segment ahead of the anchor.
                    neck = chain.position + Offset(Rot(new Vector2(40 * chain.positions.Length * direction, 0)));
                    Vector2 aimshape = new Vector2(Math.Abs(headaim) * -0.2f * chain.positions.Length * direction, headaim * 5);
                    for (int i = 0; i < chain.positions.Length; i++)
                    {
                        // Segment i starts extending once animation exceeds 1 - i/n, so the tip
                        // leads: with 10 segments the last starts at 0.1 and the first at 1. Each
                        // moves from the anchor toward its share of the aimed neck line.
                        float ss = animation - (1 - (float)i / chain.positions.Length);
                        float amount2 = 1;
                        if (ss > 0)
                        {
                            chain.positions[i] = Vector2.Lerp(chain.position, neck + aimshape * ((float)i / chain.positions.Length), ss) + shake;
                            chain.speeds[i] = new Vector2(direction * 2, 0);
                            // amount2 pulls segments that have not yet extended back to rest, the
                            // tip to the head and others to the anchor; it fades to nothing once
                            // ss passes 0.2.
                            amount2 = Math.Max(1 - ss * 5, 0);
                        }
                        if (i == chain.positions.Length - 1) { chain.positions[i] += (DefaultHeadPos() + new Vector2(i * -direction, 0) + shake - chain.positions[i]) * amount2; }
                        else { chain.positions[i] += (chain.position + new Vector2(i * -direction, 0) + shake - chain.positions[i]) * amount2; }
                    }
                }
                else if (chainattack && chainretracting)
                {
                    for (int i = 0; i < chain.positions.Length; i++)
                    {
                        // Retraction reverses the order: as chainattacktime falls, segment i is
                        // pulled home once it drops below 1 - i/n, so the base returns first and
                        // the tip last. The last two segments go to the head, the rest to the
                        // anchor, at up to double strength.
                        float ss = (1 - (float)i / chain.positions.Length) - chainattacktime;
                        if (ss > 0)
                        {
                            float amount1 = Math.Min(ss * 2, 1);
                            Vector2 disable1;
                            if (i == chain.positions.Length - 1 || i == chain.positions.Length - 2) { disable1 = DefaultHeadPos(); }
                            else { disable1 = chain.position; }
                            chain.positions[i] += (disable1 + new Vector2(0, i) - chain.positions[i]) * amount1;
                        }
                    }
                    // More segments become stiff as retraction proceeds, feeding the vertical
                    // constraint below.
                    stiffsegments = (int)Math.Max((1 - chainattacktime) * chain.positions.Length, 0);
                    // Five samples 40 px below the tip, 20 px apart, each lift it 1 px and stop
                    // its vertical speed when they hit terrain.
                    for (int i = -2; i <= 2; i++)
                    {
                        if (TerrainCheckCamera(chain.positions[chain.positions.Length - 1] + new Vector2(i * 20, 40)))
                        {
                            chain.positions[chain.positions.Length - 1].Y -= 1;
                            chain.speeds[chain.positions.Length - 1].Y = 0;
                        }
                    }
                    // A tip below the body and within 200 px horizontally is drawn 20% of the way
                    // toward a point 200 px ahead, keeping the head off the body's legs.
                    if (chain.positions[chain.positions.Length - 1].Y > position.Y && Math.Abs(chain.positions[chain.positions.Length - 1].X - position.X) < 200)
                    {
                        chain.positions[chain.positions.Length - 1].X += (position.X + direction * 200 - chain.positions[chain.positions.Length - 1].X) * 0.2f;
                    }
                }
                else
                {
                    // At rest every segment collapses to the midpoint of head and anchor with no
                    // speed.
                    for (int i = 0; i < chain.positions.Length; i++)
                    {
                        chain.positions[i] = (DefaultHeadPos() + chain.position) / 2;
                        chain.speeds[i] = Vector2.Zero;
                    }
                }
                // Each segment is kept at least limit px ahead of the previous one in the facing
                // direction; limit is 20, scaled down while chainattacktime is below 1 (0.5 gives
                // 10).
                float limit = 20;
                if (chainattacktime < 1) { limit *= chainattacktime; }
                for (int i = 0; i < chain.positions.Length - 1; i++)
                {
                    if (Math.Sign(chain.positions[i].X + limit * direction - chain.positions[i + 1].X) == direction) { chain.positions[i + 1].X = chain.positions[i].X + limit * direction; }
                }
                for (int i = 0; i < stiffsegments + 4; i++)
                {
                    if (i < chain.positions.Length - 1)
                    {
                        // For the first stiffsegments + 4 links, each next segment's y is clamped
                        // between 10 + 10i px above and 20 px below the previous one and moved
                        // halfway there; downward speed is damped while it is pulled up.
                        float targ_y = MathHelper.Clamp(chain.positions[i + 1].Y, chain.positions[i].Y - (10 + i * 10), chain.positions[i].Y + 20);
                        chain.positions[i + 1].Y += (targ_y - chain.positions[i + 1].Y) / 2;
                        if (chain.speeds[i + 1].Y > 0 && targ_y < chain.positions[i + 1].Y) { chain.speeds[i + 1].Y *= 0.7f; }
                    }
                }
                int oldheadframe = headframe;
                // Idle heads alternate frames 0 and 1 every 30 frames. Biting maps
                // chainanimationtime * 10 mod 5 + 1 through the decrement, giving 1, 2, 3, 3, 4;
                // the later checks override in priority order.
                headframe = frame / 30 % 2;
                if (inactive) { headframe = 0; }
                if (chainattack && !chainretracting) { headframe = (int)(chainanimationtime * 10) % 5 + 1; if (headframe > 3) { headframe--; } }
                if (aichompdelay > 0) { if (aichompdelay < 0.75f) { headframe = 3; } else { headframe = 2; } }
                else if (ridable && !IsControlled()) { headframe = 3; }
                else if (flamethrowertime >= 0) { headframe = 3; }
                else if (flamethrowertime > -5) { headframe = 2; }

                if (version > 0)
                {
                    // Later versions circle embers around the head, or the chain tip while biting;
                    // during a turn the offset from the body is squeezed horizontally by
                    // |walkside|.
                    Vector2 ballpos = chain.positions[chain.positions.Length - 1];
                    if (!chainattack) { ballpos = DefaultHeadPos(); }
                    if (turning) { ballpos -= position; ballpos.X *= Math.Abs(walkside); ballpos += position; }
                    ParticleSp ember = new ParticleSp(ParticleSpType.Fire);
                    ember.position = ballpos + AngleToVector(frame / 4f) * 30 + AngleToVector(frame / 5f) * (float)Math.Sin(frame * 0.174f) * 10;
                    ember.position = RotateVectorAroundPoint(ember.position, ballpos, frame);
                    ember.speed = new Vector2(0, -1);
                    ember.deletetime = rand.Next(10, 40);
                    ember.scale = new Vector2(0, 0);
                    ember.scaleadd = new Vector2(0.5f, 1) / ember.deletetime;
                    ember.acceleration.X = RandUnit() * 0.01f;
                    ember.layer = (frame % 2);
                    ember = new ParticleSp(ParticleSpType.Fire);
                    ember.position = ballpos;
                    ember.deletetime = 30;
                    ember.scale = Vector2.One * 4;
                    ember.scaleadd = new Vector2(-ember.scale.X, 0) / ember.deletetime;
                    ember.color = new Color(1, 1, 1, 0.1f);
                    ember.angle = RandAngle();
                    if (frame % 4 > 0) { ember.layer = 0; }
                    Vector2 firepos = position + new Vector2(rand.Next(-125, 125), 112);
                    // Ground fire under the feet appears with probability |speed.X| - 0.1, so only
                    // when moving faster than 0.1 and on terrain.
                    if (offgroundtime < 5 && TerrainCheckCamera(firepos) && (float)rand.NextDouble() < Math.Abs(speed.X) - 0.1f)
                    {
                        ember = new ParticleSp(ParticleSpType.Fire);
                        ember.position = firepos;
                        ember.deletetime = 10;
                        ember.scale = new Vector2(1, 0);
                        ember.scaleadd = new Vector2(0, 1) / ember.deletetime;
                        ember.color = new Color(1, (float)rand.NextDouble(), (float)rand.NextDouble());
                    }
                }

                if (chainattack && flamethrowertime < 0)
                {
                    // A bite lands on the frame headframe enters 4, and only when the flamethrower
                    // is off.
                    if (headframe == 4 && oldheadframe != 4)
                    {
                        if (version > 0)
                        {
                            Sound.Play("explode2", 1, 0, true, chain.positions[chain.positions.Length - 1]);
                            new ParticleFireExplosion(chain.positions[chain.positions.Length - 1], Vector2.Zero, 10, 5, 5, Color.Red, Color.Yellow, Color.White, false);
                        }

                        Sound.Play("shing", 1, 1, true, chain.positions[chain.positions.Length - 1]);
                        Sound.Play("crash", 0.5f, 1, true, chain.positions[chain.positions.Length - 1]);
                        bool col;
                        if (!ridable && following == null)
                        {
                            int mouth = 4;
                            if (player.enemycontrolling == null)
                            {
                                // The AI counts consecutive bite hits in mouthcollided and clears
                                // invincibility between them so each chomp registers. Damage
                                // applies only on the fourth hit or when the player has 1
                                // hitpoint; hitpoints are stored, raised by one for the
                                // DamagePlayer call and restored after it.
                                if (mouthcollided > 0 && player.hitpoints > 1) { player.invincibilityframes = 0; }
                                col = CollisionRadiusPlayer(chain.positions[chain.positions.Length - 1], 50, 5, false, this) == 2;
                                if (col && (mouthcollided >= mouth || player.hitpoints == 1)) { int ss = player.hitpoints; player.hitpoints++; player.invincibilityframes = 0; DamagePlayer(chain.positions[chain.positions.Length - 1], 1, 2, direction, false, this); player.hitpoints = ss; mouthcollided = 0; }
                                else if (col) { mouthcollided++; }
                                else { mouthcollided = 0; }
                            }
                            else { col = CollisionRadiusPlayer(chain.positions[chain.positions.Length - 1], 50, 20, false, this) == 2; }
                        }
                        else
                        {
                            // Ridden or following, the bite hits enemies within 70 px and only a
                            // full hit counts.
                            collisioninfo.Add("dengrahx:1");
                            col = CollisionRadiusEnemy(chain.positions[chain.positions.Length - 1], 70, 30, NewShotID(), new int[] { -1 }, true) == DamageRet.HitFull;
                        }
                        if (col)
                        {
                            // A hit while controlled refills a third of the tank, capped at 1; the
                            // jump sound plays only if the tank was not already full.
                            if (IsControlled())
                            {
                                if (fuel < 1) { for (int i = 0; i < 2; i++) { Sound.Play("jump2", 1, 0, true, position); } }
                                fuel += 1f / 3f; if (fuel > 1) { fuel = 1; }
                            }
                            if (OnScreen(position, 20)) { ShakeScreen(20, 15); }
                            FreezeForFrames(10);
                            BigExplosion(chain.positions[chain.positions.Length - 1], 20, 0.2f, 0.2f, Color.White);
                            Sound.Play("shing", 1, -10, true, chain.positions[chain.positions.Length - 1]);
                            Sound.Play("explode2", 1, 1, true, chain.positions[chain.positions.Length - 1]);
                            Sound.Play("bite", 1, -0.3f, true, chain.positions[chain.positions.Length - 1]);
                            // Four slash particles line up along the last segment and point across
                            // it with slight random spread.
                            for (int i = 0; i < 4; i++)
                            {
                                float l = AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1]);
                                Vector2 part = AngleToVector(l);
                                l += (float)Math.PI / 2 + RandUnit() * 0.4f;
                                new Particle(chain.positions[chain.positions.Length - 1] + part * (20 + i * 5), Vector2.Zero,
                                    4, 10, 10, Color.White, Color.White, 0, rand.Next(8, 14), new Vector2(1, 0.03f), new Vector2(1, 0f), l);
                            }
                        }
                    }
                    // Terrain is carved at the tip both when the jaw opens (frame 2) and when it
                    // closes (frame 4).
                    if ((headframe == 4 && oldheadframe != 4) || (headframe == 2 && oldheadframe != 2))
                    {
                        DestroyTerrainCircle(chain.positions[chain.positions.Length - 1], 100, 10, 3);
                    }
                }
                // Contact flags are rebuilt each frame; playertouchedfront is read at the start of
                // the next one to trigger a bite.
                playertouchedfront = false;
                standingonfront = false;
                if (!IsControlled())
                {
                    // The uncontrolled body has five standing surfaces as line segments in local
                    // coordinates; the fifth, atop the head, is skipped once the head extends
                    // after wind-up. For a left-facing body the endpoints are swapped and mirrored
                    // about position.X so end stays left of end2.
                    bool touchinghead = ontop;
                    Vector2 velocity = position - oldpos;
                    ontop = false;
                    for (int i = 0; i < 5; i++)
                    {
                        Vector2 end;
                        Vector2 end2;
                        if (i == 0) { end = position + new Vector2(0, -20); end2 = position + new Vector2(160, 25); }
                        else if (i == 1) { end = position + new Vector2(-110, -40); end2 = position + new Vector2(-20, -80); }
                        else if (i == 2) { end = position + new Vector2(-20, -80); end2 = position + new Vector2(30, -80); }
                        else if (i == 3) { end = position + new Vector2(-150, 10); end2 = position + new Vector2(-110, -40); }
                        else { if (chainattack && aichompdelay == 0) { continue; } end = position + new Vector2(30, -80); end2 = position + new Vector2(100, -80); }
                        if (direction < 0)
                        {
                            Vector2 swap = end;
                            end = end2;
                            end2 = swap;
                            end.X = position.X - (end.X - position.X); end2.X = position.X - (end2.X - position.X);
                        }
                        if (player.position.X < end.X) { continue; }
                        if (player.position.X > end2.X) { continue; }
                        float targety = YOnLineFromX(end, end2, player.position.X);
                        // A falling player from 2 px above to 30 px below the line snaps onto it,
                        // is carried by the body's movement this frame, and gets ridingtime 2;
                        // standing on the front slope also counts as touching the front.
                        if (player.position.Y > targety - 2 && player.position.Y < targety + 30)
                        {
                            if (player.yspeed > 0 && player.MoveTo(new Vector2(player.position.X, targety)))
                            {
                                if (i == 0) { standingonfront = true; playertouchedfront = true; }
                                stoptime = 0;
                                player.MoveTo(player.position + velocity);
                                player.onground = true;
                                player.ridingtime = 2;
                                if (!(player is Savant))
                                {
                                    player.yspeed = 4;
                                }
                                ontop = true;
                            }
                        }
                    }
                    // A player who just left the top while the body rose faster than them is
                    // launched with the body's vertical velocity.
                    if (touchinghead && !ontop)
                    {
                        if (velocity.Y < player.yspeed)
                        {
                            player.forcefulljump = true;
                            player.yspeed = velocity.Y;
                        }
                        ontop = false;
                    }

                    bool pushed = false;
                    if (enteringanimation < 0)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            Rectangle r = Rectangle.Empty;
                            int diredit = 0;
                            // Push boxes: front and back lower body, and the head, which is
                            // widened by brickheight unless it is extended.
                            if (i == 0) { r = new Rectangle(0, 45, 160, 40); diredit = 1; }
                            if (i == 1) { r = new Rectangle(-160, 45, 160, 40); diredit = -1; }
                            if (i == 2) { r = new Rectangle(-20, -60, 50, 30); if (!chainattack || aichompdelay != 0) { r.Width += brickheight; } diredit = 1; }
                            if (direction < 0)
                            {
                                // Mirrors a box about the body's x: the front box (0, 45, 160, 40)
                                // has centre x 80, so its x becomes -160 and it covers -160..0.
                                r.X += -r.Center.X - r.Center.X;
                                diredit = -diredit;
                            }
                            r.X += (int)position.X;
                            r.Y += (int)position.Y;
                            if (player.GetDamageHitbox().Intersects(r))
                            {
                                playertouchedfront = true;
                                // The player is pushed 2 px away; if that fails and there is no
                                // ceiling, they are lifted 4 px instead.
                                bool movd = player.MoveTo(player.position + new Vector2(diredit * 2, 0));
                                if (!movd && !player.touchingceiling)
                                {
                                    player.onground = false;
                                    if (player.yspeed > 0) { player.yspeed = 0; }
                                    player.MoveTo(player.position + new Vector2(0, -4));
                                }
                                // An uncontrolled mount gives way by 1 px, at most once per frame.
                                if (ridable && !IsControlled() && !pushed) { position.X += diredit * -1; pushed = true; }
                                // A player not facing the push direction loses horizontal speed
                                // and is treated as touching a wall.
                                if (player.direction != diredit)
                                {
                                    player.xspeed = 0; player.touchingwall = true;
                                }
                            }
                        }
                    }
                }

                HandleEntering();
                if (playerexittimer > 0) { playerexittimer--; }

                destructiontime--;
                // While biting, the second collision offset follows the chain tip.
                if (chainattack) { collisionoffset[1] = chain.positions[chain.positions.Length - 1] - position; }
                if (position.Y > playheight + screenheight) { diesfrombottom = true; }
                // Every 300 frames a Savant follower may pull an off-screen Dengrahx back: a spawn
                // point is sought 150 px from the follower on this body's side, with up to 0.5
                // radians of jitter.
                if (following != null && following is Savant)
                {
                    timesinceteleport++;
                    processoffscreen = true;
                    if (timesinceteleport > 300)
                    {
                        if (!OnScreen(position, 100))
                        {
                            timesinceteleport = 0;
                            float searchangle = AngleTo(position, following.positioncenter()) + RandUnit() * 0.5f;
                            Vector2 search = FindSpawnPoint(following.positioncenter() - AngleToVector(searchangle) * 150);
                            // When the search leaves couldnotspawn false, the body moves there
                            // with a 380 by 260 kick area; otherwise the flag is reset for the
                            // next try.
                            if (!couldnotspawn)
                            {
                                position = search;
                                int xmod = 190;
                                int ymod = 130;
                                new SavantKick(new Rectangle((int)position.X - xmod, (int)position.Y - ymod, xmod * 2, ymod * 2), false, 1, false);
                                Savant s = following as Savant;
                                // The Savant's animation is switched depending on which side the
                                // body appeared, only from the listed animations.
                                if (s.animation == 2 || s.animation >= 23 && s.animation <= 29)
                                {
                                    if (Math.Sign(position.X - s.position.X) != s.direction) { s.SetPlayerAnim(19); }
                                    else { s.SetPlayerAnim(3); }
                                }
                            }
                            else { couldnotspawn = false; }
                        }
                    }
                }
                // Every 10 frames an inactive body samples a point near its front; if it is on
                // screen and within 600 px of the nearest player, the line to that player is
                // checked every 16 px and a clear line wakes it.
                if (inactive && frame % 10 == 0)
                {
                    Vector2 shell = position + new Vector2(40 * direction + RandUnit() * 80, 20 + RandUnit() * 40);
                    float distancenormal = 600;
                    if (OnScreen(shell, 0) && DistanceSq(shell, GetNearestPlayer(position)) < distancenormal * distancenormal)
                    {
                        bool maintain = true;
                        Vector2 portal = GetNearestPlayer(position) - shell;
                        if (portal != Vector2.Zero) { portal.Normalize(); }
                        float d = Distance(shell, GetNearestPlayer(position));
                        for (int i = 0; i < d && maintain != false; i += 16) { if (TerrainCheckCamera(shell + portal * i)) { maintain = false; } }
                        if (maintain) { inactive = false; }
                    }
                }
                // Taking any damage or being disabled also wakes it.
                if (inactive && hitpoints < hitpointmax) { inactive = false; }
                if (inactive && disabled) { inactive = false; }
            }
        }
    }
}
