/*
 * Runs the Yolomacho boss as a per-frame state machine keyed on action, with actiontimer as the
 * counter of the current action and animation/animframe stepped through the animdata table. Each
 * call first settles reflect bookkeeping and countdowns, then runs the branch for the current
 * action (intro, Stand, Shoot, Airblast, Run, Uppercut, NewFist), then advances the animation,
 * applies gravity, collision and base.Update. It then places the collision zones, spawns
 * smokestack, head and charge effects, and checks contact damage. beamintensity from Airblast and
 * diffx from Run are locals that carry into the later steps of the same call, and version selects
 * the harder variants. A charge contact in later versions can call Update recursively thirty times
 * within one call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class Yolomacho : Enemy
        {
            /// <summary>
            /// Runs once per frame. Sets the boss state from action and actiontimer, then advances
            /// the animation, applies gravity and collision, and spawns flame and smoke effects.
            /// Mostly the higher-numbered branches depend on state written earlier in the same
            /// frame, so keep the steps in this order.
            /// </summary>
            public override void Update()
            {
                // Reset to 0 on every call and only raised inside the Airblast branch. The
                // collision zones placed after base.Update read it, so outside Airblast zone 1 has
                // radius 50 and zone 0 sits at offset (0, 50).
                float beamintensity = 0f;
                // While hittimer counts down, reflected particles and shots are deleted and
                // forgotten with no sound. Once it reaches 0, any that remain play the reflect
                // sounds once and the lists are cleared, so each reflection is heard only once.
                if (hittimer > 0)
                {
                    foreach (Particle reflectparticle in reflectparticles)
                    {
                        reflectparticle.delete = true;
                    }
                    foreach (EnemyShot reflectshot in reflectshots)
                    {
                        reflectshot.delete = true;
                    }
                    reflectparticles.Clear();
                    reflectshots.Clear();
                    hittimer--;
                }
                else if (reflectparticles.Count() > 0 || reflectshots.Count() > 0)
                {
                    Sound.Play("reflect", 0.9f, 0.5f, true, position);
                    Sound.Play("shine", 0.8f, 1f, true, position);
                    reflectparticles.Clear();
                    reflectshots.Clear();
                }
                // Counts down to 0 and stops there. This method never makes it negative.
                if (stoptime > 0)
                {
                    stoptime--;
                }
                // Reset every call and only raised in the Run branch. The charge sparks and the
                // charge-contact uppercut near the end both need diffx > 0, so they only happen on
                // calls where action was Run when the branch chain ran.
                float diffx = 0f;
                // platformtime is read as a grounded flag (> 0) by the Opening and Run branches.
                // It is decremented before any of them read it, so a value of 1 left from the last
                // call reads as 0 here and counts as airborne.
                if (platformtime > 0)
                {
                    platformtime--;
                }
                // While hixantExists is true, no branch of this chain matches Opening, so the
                // intro timer and stages stay where they are. Only the 5% horizontal slowdown
                // below still applies.
                if (action == Action.Opening && !hixantExists)
                {
                    // Adds the boss position to camerafocuspoints eight times on every intro call.
                    for (int k = 0; k < 8; k++)
                    {
                        camerafocuspoints.Add(position);
                    }
                    if (platformtime > 0)
                    {
                        actiontimer++;
                    }
                    // Intro stages advance every 35 frames, and the timer only moves while
                    // grounded (platformtime > 0). Stage 4 maps to animation 24 and stage 5 maps
                    // to animation 4. At 5*35 = 175 frames the intro ends: the boss enters Stand
                    // and becomes vulnerable.
                    int introstage = actiontimer / 35;
                    if (introstage == 4)
                    {
                        introstage = 24;
                    }
                    if (introstage == 5)
                    {
                        introstage = 4;
                    }
                    // This acts as the edge detector: the block ends by setting animation to
                    // introstage, so it runs again only when the two differ. Example: actiontimer
                    // 35 gives stage 1, and animation 0 differs from 1, so the flash, the shake
                    // and the two explode2 sounds fire. Stages 1, 2 and 3 each take the else path.
                    if (animation != introstage)
                    {
                        // Animation 24 turns the boss once and stage 5 turns it back. The net
                        // facing after the intro is therefore unchanged.
                        if (introstage == 24)
                        {
                            direction = -direction;
                        }
                        if (introstage == 4)
                        {
                            direction = -direction;
                            // Switching to Stand ends the intro branch, because action is no
                            // longer Opening. Stand's timer starts from 0, and invincible is
                            // cleared on this call only.
                            action = Action.Stand;
                            actiontimer = 0;
                            ScreenFlash(1f, 25);
                            Sound.Play("explode2", 0.5f, -1f);
                            Sound.Play("shing", 1f, -1f);
                            invincible = false;
                        }
                        else
                        {
                            Sound.Play("explode2", 1f, 0f);
                            Sound.Play("explode2", 1f, -1f);
                            ScreenFlash(1f, 15);
                            Main.ShakeScreen(30, 10f);
                        }
                        animation = introstage;
                        animframe = 0f;
                    }
                }
                else if (action == Action.Run && platformtime > 0)
                {
                    // With actiontimer at 0 the boss accelerates. Any other value, such as the
                    // increment when animation 19 lands or a negative cooldown, makes it coast at
                    // 95% per call. runtimer only counts grounded, accelerating calls.
                    if (actiontimer == 0)
                    {
                        runtimer++;
                        if (version > 0)
                        {
                            if (runtimer > 55)
                            {
                                // Later versions ease toward direction*10 after 55 run frames and
                                // toward direction before then. Version 0 eases toward
                                // direction*3. Each divisor sets the fraction of the gap closed
                                // per frame.
                                speed.X += (float)(direction * 10 - speed.X) / 30f;
                            }
                            else
                            {
                                // Example: starting at 0 with direction 1, speed.X goes 0.1, then
                                // 0.19, approaching 1. Below the 2.5 the uppercut trigger needs, a
                                // later-version run cannot uppercut until after its 55th counted
                                // frame. Easing toward 10 by 1/30 then passes 2.5 about 6 calls
                                // later.
                                speed.X += (float)(direction - speed.X) / 10f;
                            }
                        }
                        else
                        {
                            // Example: speed.X goes 0, 0.15, 0.2925, and the gap to 3 shrinks by
                            // 5% per call. It falls below 0.5 after about 35 calls, so the speed
                            // passes 2.5 and the uppercut trigger becomes possible. At the limit
                            // of 3, diffx reaches clamp(2, 0, 1.5)/1.5 = 1.
                            speed.X += (float)(direction * 3 - speed.X) / 20f;
                        }
                    }
                    else
                    {
                        speed.X *= 0.95f;
                    }
                }
                // Every action except Run loses 5% of its horizontal speed per call. Airblast and
                // the uppercut hit window then overwrite speed.X outright later in the same call.
                if (action != Action.Run)
                {
                    speed.X *= 0.95f;
                }
                if (action == Action.Stand)
                {
                    // Resetting runtimer makes every new Run phase start its slow lead-in again
                    // from zero.
                    runtimer = 0;
                    actiontimer++;
                    // Animation 23 is the turn-around, so no attack starts mid-turn. The wait is
                    // 100 frames, or 70 in later versions.
                    if (animation != 23 && (actiontimer > 100 || (actiontimer > 70 && version > 0)))
                    {
                        action = Action.Shoot;
                        actiontimer = 0;
                        // Shoot's burst and main-shot steps wait for animation 6. No line of this
                        // method assigns 6, so those steps depend on the animdata chain reaching
                        // it from 5.
                        animation = 5;
                        animframe = 0f;
                        // If the player is behind, the boss plays the turn animation starting at
                        // frame 1 and flips back after shootlength frames through temporaryturn.
                        if (Math.Sign(player.position.X - position.X) * direction < 0)
                        {
                            temporaryturn = true;
                            animation = 23;
                            animframe = 1f;
                        }
                    }
                }
                else if (action == Action.Shoot)
                {
                    // Animation 4 is replaced by 5, the same animation Stand sets when it starts
                    // Shoot.
                    if (animation == 4)
                    {
                        animation = 5;
                        animframe = 0f;
                    }
                    actiontimer++;
                    int burstframe;
                    int shotframe;
                    // burstframe is the actiontimer frame for the first projectile burst and shotframe is the
                    // frame for the main shot. With version 0, burstframe is -1, which actiontimer never
                    // equals, so that burst only fires in later versions.
                    if (version == 0)
                    {
                        burstframe = -1;
                        shotframe = 70;
                    }
                    else
                    {
                        burstframe = 30;
                        shotframe = 100;
                    }
                    // shootlength is both the point where temporaryturn is undone and the earliest
                    // point for the move to Airblast. It is 110 or 170, above shotframe (70 or
                    // 100), so the main shot's frame always comes first.
                    int shootlength = 110;
                    if (version != 0)
                    {
                        shootlength = 170;
                    }
                    // The burst sets animation 30. The main shot needs animation 6 again on
                    // shotframe, so in later versions it fires only if the animdata chain has come
                    // back to 6 by actiontimer 100.
                    if (animation == 6 && actiontimer == burstframe)
                    {
                        animation = 30;
                        animframe = 0f;
                        // The muzzle is 170 pixels ahead of the boss at body height.
                        Vector2 muzzlepos = position + new Vector2(170 * direction, 0f);
                        // The burst depends on facing. Facing left fires a single Hadoken at speed
                        // 5 leftward. Facing right fires the seven icicles with all the particles,
                        // sounds, the inverted flash and the screen shake.
                        if (direction < 0)
                        {
                            new Hadoken(muzzlepos, new Vector2(-5f, 0f), 4, true, this);
                        }
                        else
                        {
                            for (int k = -3; k <= 3; k++)
                            {
                                // Angles k * 0.2 give seven icicles from -0.6 to 0.6 radians, 0.2
                                // apart and centred on angle 0.
                                ExchikkeIcicle exchikkeIcicle = new ExchikkeIcicle(muzzlepos, Main.AngleToVector((float)k * 0.2f), 1f / 30f, this);
                                // For k from -3 to 3, |k|%4 is at most 1 for k = -1, 0 and 1, so
                                // those three start with speedpercent 0 and the outer four with 1.
                                // Odd |k| also gets speedmult 0.7.
                                if (Math.Abs(k) % 4 <= 1)
                                {
                                    exchikkeIcicle.speedpercent = 0f;
                                }
                                else
                                {
                                    exchikkeIcicle.speedpercent = 1f;
                                }
                                if (Math.Abs(k) % 2 == 1)
                                {
                                    exchikkeIcicle.speedmult = 0.7f;
                                }
                            }
                            Color distortionColor = GetDistortionColor(0f, 1f);
                            new Particle(muzzlepos, Vector2.Zero, 3, 0f, 5f, distortionColor, Color.Black, 0f, 30, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), 0f, 7);
                            new Particle(muzzlepos, Vector2.Zero, 3, 0f, 5f, distortionColor, Color.Black, 0f, brickheight, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), 0f, 7);
                            for (int i = 0; i < 20; i++)
                            {
                                new Particle(muzzlepos, Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 5f, 2, 5f, 3f, Color.White, new Color(0f, (float)Main.rand.NextDouble(), 1f, 0f), Main.RandUnit() * 3f, Main.rand.Next(10, 30));
                            }
                            BigExplosion(muzzlepos, 10, 0.1f, 0.4f, Color.Blue);
                            Sound.Play("shot2", 1f, 1f, true, position);
                            Sound.Play("shing", 1f, 1f, true, position);
                            Sound.Play("ninja", 1f, 1f, true, position);
                            Sound.Play("bossexplode", 1f, 1f, true, position);
                            InvertExplosion(0.5f, 30);
                            Main.ShakeScreen(10, 10f);
                        }
                    }
                    // The main shot starts 120 pixels ahead with velocity 10 * direction along X.
                    // Setting animation 7 keeps the Airblast switch below waiting until the
                    // animdata chain leaves 7.
                    if (animation == 6 && actiontimer == shotframe)
                    {
                        animation = 7;
                        animframe = 0f;
                        // (direction+1)/2 maps direction -1 to 0 and +1 to 1 for the shot's first
                        // argument.
                        YolomachoShot yolomachoShot = new YolomachoShot((direction + 1) / 2, position + new Vector2(120 * direction, 0f), new Vector2(10 * direction, 0f), 4f, 0.8f, 1f, 0.1f, this);
                        if (version > 0)
                        {
                            // Later versions give the shot this boss's fx Effect and mark it
                            // super.
                            yolomachoShot.fx = fx;
                            yolomachoShot.super = true;
                        }
                    }
                    // The turn animation set in Stand flips direction when it completes at the
                    // animdata step, so the boss shoots facing the player. This undoes that flip
                    // once actiontimer passes shootlength and restores the facing it had in Stand.
                    // It runs before the Airblast check, so both can happen in the same call.
                    if (temporaryturn && actiontimer > shootlength)
                    {
                        temporaryturn = false;
                        direction = -direction;
                    }
                    // Waits while animation is 7 or 23, so the move to Airblast can come later
                    // than shootlength. Animation 9 is what the Airblast branch waits to see
                    // replaced by 10.
                    if (animation != 7 && animation != 23 && actiontimer > shootlength)
                    {
                        action = Action.Airblast;
                        actiontimer = 0;
                        animation = 9;
                        animframe = 0f;
                        fandamage = 0;
                    }
                }
                else if (action == Action.Airblast)
                {
                    // The beam timer only runs once animation 10 is reached. The beam then lasts
                    // 400 timer frames before the boss switches to Run.
                    if (animation == 10)
                    {
                        actiontimer++;
                    }
                    if (actiontimer > 400)
                    {
                        // Run starts with actiontimer 0, so acceleration begins at once. Animation
                        // 11 is not one that the Run branch reacts to; its checks look for 12, 17,
                        // 19 and 22.
                        action = Action.Run;
                        actiontimer = 0;
                        animation = 11;
                        animframe = 0f;
                    }
                    bool forwardbeam = true;
                    bool diagonalbeam = false;
                    // forwardbeam enables the forward beam (l == 0) and diagonalbeam the upward diagonal beam (l
                    // == 1). For a Savant player the two are swapped.
                    if (player is Savant)
                    {
                        forwardbeam = !forwardbeam;
                        diagonalbeam = !diagonalbeam;
                    }
                    // beamramp is the number of timer frames to reach full intensity. Later
                    // versions halve it, reaching full strength by 90.
                    float beamramp = 180f;
                    if (version > 0)
                    {
                        beamramp = 90f;
                    }
                    // Intensity ramps up over beamramp frames and fades over the last 60. Example with
                    // beamramp = 180: at 90 it is 0.5, at 370 it is 30/60 = 0.5. It is capped at 1,
                    // then scaled by 0.5 to 1 through beampercent.
                    beamintensity = Math.Min((float)actiontimer / beamramp, (400f - (float)actiontimer) / 60f);
                    // Between beamramp and 340 both terms are at least 1, so the cap holds
                    // intensity at 1. Example: beamramp 90 and actiontimer 200 give min(2.22,
                    // 3.33), then 1. On the call where the timer passed 400, it was reset to 0
                    // above, so the formula gives 0 and no beam is drawn on that call.
                    if (beamintensity > 1f)
                    {
                        beamintensity = 1f;
                    }
                    // Example: beampercent 0.4 gives a factor of 0.7, so full intensity becomes
                    // 0.7. beampercent is eased toward 1 at the end of every call.
                    beamintensity *= MathHelper.Lerp(0.5f, 1f, beampercent);
                    if (version > 0)
                    {
                        int swapframe = 210;
                        float swaplength = 30f;
                        // Later versions swap beams at timer 210. swapblend goes from -1 to 1 across
                        // 180..240, so intensity dips to 0 at 210 and then the other beam grows
                        // back.
                        float swapblend = ((float)actiontimer - (float)swapframe) / swaplength;
                        swapblend = MathHelper.Clamp(swapblend, -1f, 1f);
                        // Example: actiontimer 195 gives swapblend -0.5, so the original beams run
                        // at half strength. At 225 it gives +0.5, and the swapped beams run at
                        // half strength. At exactly 210 the value 0 takes the swap path with zero
                        // intensity, and the beams stay swapped for the rest of the Airblast.
                        if (swapblend < 0f)
                        {
                            beamintensity *= 0f - swapblend;
                        }
                        else
                        {
                            forwardbeam = !forwardbeam;
                            diagonalbeam = !diagonalbeam;
                            beamintensity *= swapblend;
                        }
                    }
                    // Overwrites speed.X on every Airblast call, so the earlier 5% slowdown has no
                    // lasting effect. Example: facing right at full intensity, the boss drifts
                    // back at 0.5 per call.
                    speed.X = (float)direction * -0.5f * beamintensity;
                    if (beamintensity > 0f)
                    {
                        // redbeam marks the version-0 leftward-facing beam. It alone damages and
                        // uses red colours, while the other version-0 beam only pushes and fires
                        // YolomoShots.
                        bool redbeam = direction < 0 && version == 0;
                        // actiontimer % 7 == 1 fires on timer values 1, 8, 15 and so on. The
                        // explode sound uses % 5 and fires on 1, 6, 11.
                        if (actiontimer % 7 == 1)
                        {
                            Sound.Play("drill", 0.2f + beamintensity * 0.45f, -1f + beamintensity * (redbeam ? 1.5f : 1.8f), true, position);
                        }
                        if ((redbeam || version > 0) && actiontimer % 5 == 1)
                        {
                            Sound.Play("explode", beamintensity * 1f, -1f + beamintensity * (1.7f + Main.RandUnit() * 0.1f), true, position);
                        }
                        if (version > 0 && actiontimer % 7 == 1)
                        {
                            Sound.Play("drill", 0.2f + beamintensity * 0.45f, -1f + beamintensity * 1f, true, position);
                        }
                        // l = 0 is the forward beam and l = 1 the upward diagonal beam. Each is
                        // skipped when its flag is false. Without a Savant player and in version
                        // 0, only the forward beam runs.
                        for (int l = 0; l < 2; l++)
                        {
                            if ((l != 0 || forwardbeam) && (l != 1 || diagonalbeam))
                            {
                                float beamscale = 1f;
                                Vector2 beamstart;
                                Vector2 beamend;
                                if (l == 0)
                                {
                                    // The forward beam reaches 300 + 700 * intensity ahead.
                                    // Example: intensity 0.5 gives 650 pixels.
                                    beamstart = position + new Vector2(10 * direction, 0f);
                                    beamend = position + new Vector2((300f + 700f * beamintensity) * (float)direction, 0f);
                                }
                                else
                                {
                                    // The diagonal beam starts 20 behind and 70 above the position
                                    // and rises about 16.7 degrees (the direction is (±1, -0.3)
                                    // normalised). Its X extent is at least 300 * 0.958, about
                                    // 287, so the X-based fraction below never divides by zero.
                                    beamstart = position + new Vector2(-20 * direction, -70f);
                                    Vector2 diagonaldir = new Vector2(direction, -0.3f);
                                    diagonaldir.Normalize();
                                    beamend = beamstart + diagonaldir * (300f + 700f * beamintensity);
                                }
                                if (frame % 1 == 0)
                                {
                                    // The flare sits 15 pixels along the beam from its start
                                    // point.
                                    Vector2 flarepos = beamstart + Main.AngleToVector(Main.AngleTo(beamstart, beamend)) * 15f;
                                    Color flarecolor;
                                    if (version > 0)
                                    {
                                        flarecolor = Color.Lerp(new Color(1f, (float)Main.rand.NextDouble(), 0f, 0.8f), new Color(0f, (float)Main.rand.NextDouble(), 1f, 0.8f), (float)(Math.Sin(frame / 8f) * 0.5 + 0.5));
                                    }
                                    else if (redbeam)
                                    {
                                        flarecolor = new Color(1f, (float)Main.rand.NextDouble(), 0f, 0.5f);
                                    }
                                    else
                                    {
                                        flarecolor = new Color(0f, (float)Main.rand.NextDouble(), 1f, 0.5f);
                                    }
                                    new Particle(flarepos, Vector2.Zero, 0, 0f, 8f * beamintensity, flarecolor, Color.TransparentBlack, Main.RandUnit() * 10f, 7);
                                }
                                Vector2 beamdir = beamend - beamstart;
                                beamdir.Normalize();
                                // beamnormal is beamdir turned a quarter turn. The sparks and
                                // shots below are scattered along it, across the beam's width.
                                Vector2 beamnormal = RotateVectorAroundPoint(beamdir, Vector2.Zero, (float)Math.PI / 2f);
                                // beamfraction is the player's fraction along the beam in x. Half-width
                                // peaks at 90*intensity once beamfraction is at least 1/7 from either
                                // end. Example: at 0.5 it is 90, at 0.05 it is 0.35*90, about
                                // 31.5.
                                float beamfraction = (player.position.X - beamstart.X) / (beamend.X - beamstart.X);
                                float beamhalfwidth = (float)Math.Min((0.5 - Math.Abs(0.5f - beamfraction)) * 7.0, 1.0) * 90f * beamintensity * beamscale;
                                // The fraction only comes from X, and the test compares the
                                // player's centre Y with the beam line's Y at that fraction.
                                // Example: forward beam at intensity 1 and fraction 0.5, the
                                // player must be within 90 pixels vertically of the beam's Y, and
                                // fraction must be strictly between 0 and 1.
                                if (beamfraction > 0f && beamfraction < 1f && player.alive && Math.Abs(player.positioncenter().Y - MathHelper.Lerp(beamstart.Y, beamend.Y, beamfraction)) < beamhalfwidth)
                                {
                                    // Pushes the player along the facing direction by 2 *
                                    // intensity pixels on every call they are inside the beam,
                                    // whether or not damage follows.
                                    player.position.X += (float)direction * 2f * beamintensity * beamscale;
                                    // Damage only comes from the red beam or from later versions,
                                    // and is skipped while player.Powerup(8) is true. When
                                    // DamagePlayer returns true, lavapercent is raised to at least
                                    // 1.5 and never lowered here.
                                    if ((redbeam || version > 0) && !player.Powerup(8) && DamagePlayer(player.positioncenter(), 0.2f * beamintensity, -1, 0, true, this))
                                    {
                                        player.lavapercent = Math.Max(player.lavapercent, 1.5f);
                                    }
                                }
                                for (int m = 0; m < 4; m++)
                                {
                                    // This reuses beamfraction and beamhalfwidth. The player test
                                    // above has already used them, so overwriting them with random
                                    // samples only affects the effects.
                                    beamfraction = (float)Main.rand.NextDouble();
                                    beamhalfwidth = (float)Math.Min((0.5 - Math.Abs(0.5f - beamfraction)) * 7.0, 1.0) * 90f * beamintensity * beamscale;
                                    if (version > 0)
                                    {
                                        float sparktint = (float)Main.rand.NextDouble();
                                        Particle spark = new Particle(Vector2.Lerp(beamstart, beamend, beamfraction) + beamnormal * Main.RandUnit() * beamhalfwidth, Vector2.Zero, 6, 0f, 4f * beamintensity * beamscale, new Color(1f, 1f, 0f, beamintensity * beamscale * 0.5f), new Color(1f, sparktint, sparktint, 0f), Main.RandUnit() * 10f, 30);
                                        spark.acceleration = new Vector2((float)direction * 0.2f, 0f);
                                    }
                                    if (redbeam)
                                    {
                                        Particle redspark = new Particle(Vector2.Lerp(beamstart, beamend, beamfraction) + beamnormal * Main.RandUnit() * beamhalfwidth, Vector2.Zero, 0, 0f, 4f * beamintensity * beamscale, new Color(1f, 1f, 0f, beamintensity * beamscale), new Color(beamintensity * beamscale, 0f, 0f, 0f), Main.RandUnit() * 10f, 30);
                                        redspark.acceleration = new Vector2((float)direction * 0.2f, 0f);
                                    }
                                    // Only non-red beams spawn YolomoShots, up to three per beam
                                    // per call, and only above intensity 0.2. In later versions
                                    // redbeam is always false, so both beams spawn them. Example:
                                    // intensity 0.5 passes (int)5 as the first argument.
                                    if (!redbeam && m < 3 && beamintensity > 0.2f)
                                    {
                                        new YolomoShot((int)(10f * beamintensity), Vector2.Lerp(beamstart, beamend, beamfraction) + beamnormal * Main.RandUnit() * beamhalfwidth, beamdir * 10f, this, (version > 0) ? 0.6f : 0.3f, true);
                                    }
                                }
                                // A laser particle spans the beam from start to end for 10 frames.
                                // Its width is multiplied by 60 * intensity, and its colour is
                                // chosen by version, then by redbeam.
                                ParticleSp beamlaser = new ParticleSp(ParticleSpType.Laser);
                                beamlaser.position = beamstart;
                                beamlaser.position2 = beamend;
                                beamlaser.deletetime = 10;
                                beamlaser.laserwidth *= 60f * beamintensity * beamscale;
                                beamlaser.graphics.Y += 64;
                                beamlaser.graphics.Width--;
                                beamlaser.deletespeed = 0.1f;
                                beamlaser.minlaserwidth = 0.7f;
                                beamlaser.customlasercolor = true;
                                if (version > 0)
                                {
                                    beamlaser.colortarget = new Color(beamintensity * beamscale * 0.8f, beamintensity * beamscale * 0.8f, beamintensity * beamscale * 0.4f);
                                }
                                else if (redbeam)
                                {
                                    beamlaser.colortarget = new Color(beamintensity * beamscale, 0f, 0f);
                                }
                                else
                                {
                                    beamlaser.colortarget = new Color(0f, beamintensity * beamscale / 4f, beamintensity * beamscale);
                                }
                                beamlaser.noflash = true;
                                beamlaser.particlepercent = 0f;
                                beamlaser.endparticle = false;
                            }
                        }
                    }
                }
                else if (action == Action.Run)
                {
                    // Uppercut trigger box, 250 by 150, placed above the boss's feet and shifted
                    // 75 toward the facing side.
                    Rectangle uppercutbox = new Rectangle(-125, -200, 250, 150);
                    // The box is moved into world space. Example: facing right, it covers X from
                    // position.X - 50 to position.X + 200 and Y from position.Y - 200 to
                    // position.Y - 50.
                    uppercutbox.X += (int)position.X;
                    uppercutbox.Y += (int)position.Y;
                    uppercutbox.X += direction * 75;
                    // A negative actiontimer is counted up by one per call until it reaches 0.
                    if (actiontimer < 0)
                    {
                        actiontimer++;
                    }
                    // Only triggers while grounded, running faster than 2.5, in the running
                    // animation, and with actiontimer not negative (a cooldown counted up toward
                    // 0).
                    if (platformtime > 0 && player.alive && Math.Abs(speed.X) > 2.5f && uppercutbox.Contains((int)player.position.X, (int)player.positioncenter().Y) && actiontimer >= 0 && animation == 12 && !inDatabase)
                    {
                        animation = 13;
                        animframe = 0f;
                        action = Action.Uppercut;
                        actiontimer = 0;
                    }
                    // Lands from airborne animation 17 back into running animation 12 when
                    // grounded and falling. speed.Y here is still last call's value plus nothing,
                    // because gravity is added later in the method.
                    if (animation == 17 && platformtime > 0 && speed.Y > 0f)
                    {
                        animation = 12;
                        animframe = 0f;
                        Sound.Play("yolomowalkdouble", 0.5f, -0.12f, true, position);
                        Sound.Play("yolomowalkdouble", 0.5f, -0.62f, true, position);
                        DustBig(position + new Vector2(direction * -20, 100f), 15, direction);
                    }
                    // Leaving the ground mid-run switches to airborne animation 17. That also
                    // stops the uppercut trigger above, which needs animation 12.
                    if (animation == 12 && platformtime == 0)
                    {
                        animation = 17;
                        animframe = 0f;
                    }
                    // Landing from animation 19 moves to 20 and makes actiontimer nonzero. That
                    // stops the run acceleration, so the boss coasts at 95% per call.
                    if (animation == 19 && platformtime > 0 && speed.Y > 0f)
                    {
                        animation = 20;
                        animframe = 0f;
                        actiontimer++;
                    }
                    if (animation == 12 || animation == 17)
                    {
                        // diffx is the charge-effect strength from 0 to 1. Example: |speed.X| =
                        // 1.75 gives 0.75/1.5 = 0.5. It is forced to 0 when moving against the
                        // facing direction.
                        diffx = MathHelper.Clamp(Math.Abs(speed.X) - 1f, 0f, 1.5f) / 1.5f;
                    }
                    // Example: speed.X -2 while facing right gives a negative product, so the
                    // charge effects and charge contact stay off while sliding backwards.
                    if (speed.X * (float)direction < 0f)
                    {
                        diffx = 0f;
                    }
                    // Reaching animation 22 through the animdata chain hands over to NewFist,
                    // which starts counting from 0.
                    if (animation == 22)
                    {
                        action = Action.NewFist;
                        actiontimer = 0;
                    }
                }
                else if (action == Action.Uppercut)
                {
                    // fireuppercut selects the fire uppercut (facing right). Later versions always use
                    // both fire and water.
                    bool fireuppercut = direction > 0 || version > 0;
                    // The entry step only runs when the uppercut starts from the Run trigger with
                    // actiontimer 0. The charge-contact path enters with actiontimer 30 and skips
                    // the stop and the 15 sparks.
                    if (actiontimer == 0)
                    {
                        speed.X = 0f;
                        for (int n = 0; n < 15; n++)
                        {
                            float sparksize = (float)Main.rand.NextDouble() * 16f;
                            new Particle(position + new Vector2(90 * direction, 20f), Vector2.Zero, 4, sparksize, sparksize, new Color((byte)20, byte.MaxValue, (byte)Main.rand.Next(20, 255), byte.MaxValue), Color.Black, (float)Main.rand.NextDouble() - 0.5f, Main.rand.Next(15, 25), new Vector2(1f, 0f), new Vector2(1f, 0.02f), MathHelper.ToRadians(Main.rand.Next(0, 360)));
                        }
                        Sound.Play("laser5", 0.7f, 0.3f, true, position);
                    }
                    actiontimer++;
                    // actiontimer is incremented before the test. Entering at 0, the hit phase
                    // therefore starts on the 30th call, when actiontimer reaches 30 and
                    // hitprogress is 0.
                    int windupframes = 30;
                    if (version > 0)
                    {
                        windupframes = 30;
                    }
                    if (actiontimer >= windupframes)
                    {
                        // Moves 13 to 14 on the first call past the windup, with the shake and
                        // sounds. In later versions both sounds play, because fireuppercut is
                        // always true there and the second test also allows version > 0.
                        if (animation == 13)
                        {
                            Main.ShakeScreen(10, 10f);
                            if (fireuppercut || version > 0)
                            {
                                Sound.Play("flame", 1f, 0f, true, position);
                            }
                            if (!fireuppercut || version > 0)
                            {
                                Sound.Play("ninja", 1f, 1f, true, position);
                            }
                            animation = 14;
                            animframe = 0f;
                        }
                        float fistprogress = 1f;
                        if (animation == 14)
                        {
                            // The fist point moves from low to high across animation 14, following
                            // the fraction of its frames played.
                            fistprogress = animframe / animdata[animation, 1];
                        }
                        // Relative to position, the fist point goes from (90 * direction, -40) to
                        // (96 * direction, -120). Outside animation 14, fistprogress stays 1, so
                        // it sits at the high end.
                        Vector2 fistpos = position + Vector2.Lerp(new Vector2(90 * direction, -40f), new Vector2(96 * direction, -120f), fistprogress);
                        // hitprogress runs from 0 to 1 over the 30 frames after the windup. It shrinks
                        // the hit radius and the rising speed, and ends the hit window at 1.
                        float hitprogress = ((float)actiontimer - (float)windupframes) / 30f;
                        if (hitprogress < 1f)
                        {
                            // Example: actiontimer 45 gives hitprogress 0.5 and a radius of
                            // (int)(60 * 0.75) = 45. The same call sets speed.Y to -7.5 and
                            // speed.X to 6 * cos(π/4), about 4.24 toward the facing side.
                            int hitresult = Main.CollisionRadiusPlayer(fistpos, (int)(60f * (1f - hitprogress * 0.5f)), fireuppercut ? 15 : 10, false, 2, this);
                            // When the result is 2, version 0 calls UppercutHit once with the fire
                            // flag matching fireuppercut. Later versions call it twice, once with
                            // false and once with true.
                            if (hitresult == 2 && (!fireuppercut || version > 0))
                            {
                                UppercutHit(player, false);
                            }
                            if (hitresult == 2 && (fireuppercut || version > 0))
                            {
                                UppercutHit(player, true);
                            }
                            if (hitresult == 2)
                            {
                                if (version > 0)
                                {
                                    Main.BigExplosion(fistpos, 15, 0.2f, 0.6f, Color.White);
                                }
                                else if (fireuppercut)
                                {
                                    Main.BigExplosion(fistpos, 10, 0.1f, 0.6f, Color.Red);
                                }
                                else
                                {
                                    Main.BigExplosion(fistpos, 10, 0.1f, 0.6f, Color.Aqua);
                                }
                            }
                            // Both speeds are overwritten on every call of the hit window. Gravity
                            // is added later in the same call, so the rise is -15 * (1 -
                            // hitprogress) + 0.4 in net terms.
                            speed.X = (float)direction * 6f * (float)Math.Cos((double)hitprogress * Math.PI / 2.0);
                            speed.Y = -15f * (1f - hitprogress);
                            // Version 0 emits one particle, fire when fireuppercut is true and
                            // water otherwise. Later versions emit two, with index 0 fire
                            // (fireuppercut is always true there) and index 1 water.
                            for (int flameindex = 0; flameindex < ((version > 0) ? 2 : 1); flameindex++)
                            {
                                ParticleSp fistflame = ((!fireuppercut || flameindex != 0) ? new ParticleSp(ParticleSpType.Water) : new ParticleSp(ParticleSpType.Fire));
                                fistflame.position = fistpos;
                                fistflame.angle = (float)frame / 10f;
                                fistflame.speed = speed * -1f + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f;
                                fistflame.scale = Vector2.One * 5f * (1f - hitprogress);
                                fistflame.deletetime = 20;
                                // scaleadd is the scale divided by the 20-frame lifetime, so each
                                // flame shrinks evenly to zero as it expires.
                                fistflame.scaleadd = -fistflame.scale / (float)fistflame.deletetime;
                                Color fistcolor = ((!fireuppercut || flameindex != 0) ? new Color(0f, (float)Main.rand.NextDouble(), 1f) : new Color(1f, (float)Main.rand.NextDouble(), 0f));
                                new Particle(fistpos, speed * -1f + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f, 0, 5f * (1f - hitprogress), 0f, fistcolor, Color.Black, direction * 10, 10);
                            }
                        }
                        else if (animation == 15)
                        {
                            // After the hit window, animation 15 is moved on to 16. Reaching 17
                            // then ends the uppercut.
                            animation = 16;
                            animframe = 0f;
                        }
                        if (animation == 17)
                        {
                            // Run restarts with actiontimer 0, so acceleration resumes at once.
                            // Animation 17 is also Run's airborne animation, which lands into 12.
                            action = Action.Run;
                            actiontimer = 0;
                        }
                    }
                }
                else if (action == Action.NewFist)
                {
                    actiontimer++;
                    // The effects sit 100 pixels behind the boss and 40 up. The five streaks get
                    // values (streak - 2)/2, that is -1, -0.5, 0, 0.5, 1.
                    if (actiontimer == 50)
                    {
                        animation = 24;
                        animframe = 0f;
                        for (int streak = 0; streak < 5; streak++)
                        {
                            new Particle(position + new Vector2(100 * -direction, -40f), Vector2.Zero, 4, 15f, 15f, Color.White, Color.TransparentWhite, (float)(streak - 2) / 2f, Main.rand.Next(2, 40), new Vector2(0.03f, 0.1f), new Vector2(0f, 1f), Main.AngleTo(Vector2.Zero, new Vector2(direction, 0.6f)));
                        }
                        BigExplosion(position + new Vector2(100 * -direction, -40f), 20, 0.7f, 0.2f, Color.White);
                        Sound.Play("shing", 0.8f, 1f, true, position);
                    }
                    // Returns to Stand after brickheight frames. The shing effect at frame 50 only
                    // plays if brickheight is greater than 50.
                    if (actiontimer >= brickheight)
                    {
                        action = Action.Stand;
                        actiontimer = 0;
                        // Animation 23 flips direction when it completes at the animdata step.
                        // Until then, Stand's attack check stays blocked even if its timer is past
                        // the wait.
                        animation = 23;
                        animframe = 0f;
                    }
                }
                // Saved so the footstep check below can tell when the whole-number frame or the
                // animation has changed during this call.
                int prevanimation = animation;
                float prevanimframe = animframe;
                float animstep;
                // The animation is frozen while in running animation 12 with a negative
                // actiontimer. Later versions play animations up to 9, plus 30 and 12, at double
                // speed.
                if (animation != 12 || actiontimer >= 0)
                {
                    animstep = 1f;
                    if (version > 0 && (animation <= 9 || animation == 30 || animation == 12))
                    {
                        animstep = 2f;
                    }
                    // Column 2 of animdata is the per-call frame step. Example: a step of 0.25
                    // moves to the next whole frame every 4 calls, and doubled to 0.5 every 2
                    // calls.
                    animframe += animdata[animation, 2] * animstep;
                }
                // Column 1 of animdata is the frame count and column 3 is the next animation.
                // Finishing turn animation 23 flips the facing.
                if (animframe >= animdata[animation, 1])
                {
                    // The flip happens whenever animation 23 completes, whatever the action.
                    // temporaryturn, the NewFist return to Stand and the Shoot turn all rely on
                    // it.
                    if (animation == 23)
                    {
                        direction = -direction;
                    }
                    // At most one transition happens per call. Any overshoot past the frame count
                    // is dropped because animframe restarts at 0.
                    animation = (int)animdata[animation, 3];
                    animframe = 0f;
                }
                // Footstep sound and dust play only when the whole frame index changes, on frames
                // 0 and 2 of the run.
                if ((int)prevanimframe != (int)animframe || animation != prevanimation)
                {
                    if (animation == 12 && ((int)animframe == 0 || (int)animframe == 2))
                    {
                        Sound.Play("yolomowalk", 0.4f, -0.1f, true, position);
                        Main.DustSmall(position + new Vector2(direction * -20, 100f), 4);
                    }
                }
                // No gravity for the first 20 frames, half gravity until frame 40, then full
                // gravity.
                if (frame > 40 || HixantExists())
                {
                    // With HixantExists() true, full gravity applies from the first frame. During
                    // the uppercut hit window this 0.4 is added on top of the speed.Y just
                    // assigned.
                    speed.Y += 0.4f;
                }
                else if (frame > 20)
                {
                    speed.Y += 0.2f;
                }
                // The body box is 100 wide and 157 tall, from (-50, -50) relative to position.
                // knockback is cleared on every call before StandardCollision and base.Update, so
                // none carries over into them.
                Rectangle bodybox = new Rectangle(-50, -50, 100, 157);
                knockback = Vector2.Zero;
                StandardCollision(bodybox, 4);
                base.Update();
                // Zone 2 is the head. Zones 1 and 0 grow and shift with beam intensity, and zones
                // 0 and 1 are the ones that hurt the player on contact below.
                collisionradius[2] = 30;
                collisionoffset[2] = GetHeadPos();
                collisionradius[1] = (int)(50f + 10f * beamintensity);
                collisionoffset[1] = new Vector2(0f, 0f);
                collisionradius[0] = 50;
                collisionoffset[0] = new Vector2(-20f * beamintensity * (float)direction, 50f + 10f * beamintensity);
                // One fire particle (stack 0) and one water particle (stack 1) are spawned on
                // every call. Each shrinks to zero over its 10 to 19 frame life and rises with
                // -0.3 vertical acceleration. Later versions shift their source rectangles.
                for (int stackindex = 0; stackindex < 2; stackindex++)
                {
                    ParticleSp smoke;
                    if (stackindex == 0)
                    {
                        smoke = new ParticleSp(ParticleSpType.Fire);
                        if (version > 0)
                        {
                            smoke.graphics.Y += 192;
                        }
                    }
                    else
                    {
                        smoke = new ParticleSp(ParticleSpType.Water);
                        if (version > 0)
                        {
                            smoke.graphics.Y += 76;
                        }
                    }
                    smoke.position = GetSmokestackPos(stackindex) + position;
                    smoke.scale = Vector2.One;
                    smoke.deletetime = Main.rand.Next(10, 20);
                    smoke.scaleadd = -smoke.scale / smoke.deletetime;
                    smoke.speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                    smoke.angle = Main.RandAngle();
                    smoke.acceleration = new Vector2(0f, -0.3f);
                    smoke.layer = 0;
                }
                // The head flame and its contact checks only exist in later versions.
                ParticleSp headflame;
                if (version > 0)
                {
                    headflame = new ParticleSp(ParticleSpType.Fire);
                    if (version > 0)
                    {
                        headflame.graphics.Y += 232;
                    }
                    headflame.position = GetHeadPos() + position;
                    headflame.scale = Vector2.One * 2f;
                    headflame.deletetime = Main.rand.Next(10, 20);
                    headflame.scaleadd.Y = -headflame.scale.Y / (float)headflame.deletetime;
                    headflame.scaleadd.X = headflame.scale.X / (float)headflame.deletetime;
                    headflame.speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f;
                    headflame.acceleration = new Vector2((float)direction * -0.25f, -0.4f);
                    // The sideways drift defaults to -0.25 * direction. Example facing right:
                    // animations 18 to 21 and 3 give 0, animations 22 to 24 and 0 give +0.25, and
                    // animations 1 and 2 give -0.05.
                    if (animation >= 18 && animation <= 21 || animation == 3)
                    {
                        headflame.acceleration.X = 0f;
                    }
                    if (animation >= 22 && animation <= 24 || animation == 0)
                    {
                        headflame.acceleration.X *= -1f;
                    }
                    if (animation == 1 || animation == 2)
                    {
                        headflame.acceleration.X *= 0.2f;
                    }
                    // The head flame is offset along its drift before the drift is scaled up by
                    // 1.5.
                    headflame.position += headflame.acceleration * 20f;
                    // Example: acceleration (-0.25, -0.4) first moves the flame by (-5, -8), then
                    // becomes (-0.375, -0.6).
                    headflame.acceleration *= 1.5f;
                    if (animation == 12)
                    {
                        headflame.position += new Vector2(direction * -5, -15f);
                    }
                    // The angle follows the drift, flipped by 0 or π at random, with a small
                    // jitter.
                    headflame.angle = Main.AngleTo(Vector2.Zero, headflame.acceleration) + (float)Main.rand.Next(0, 2) * (float)Math.PI + Main.RandUnit() * 0.1f;
                    headflame.layer = 0;
                    if (action != Action.Run && action != Action.Uppercut)
                    {
                        // The head flame only hurts the player outside Run and Uppercut.
                        CollisionRadiusPlayer(headflame.position + headflame.acceleration * 60f, 30, 5f, this);
                        CollisionRadiusPlayer(position + GetHeadPos(), 30, 5f, this);
                    }
                }
                if (diffx > 0f)
                {
                    Color color = Color.White;
                    Color color2 = Color.Yellow;
                    // The sound plays every 12 calls, or every 6 while diffx is below 0.5. Its two
                    // other arguments fall as diffx rises.
                    if (frame % 12 == 0 || (frame % 6 == 0 && diffx < 0.5f))
                    {
                        Sound.Play("laser5", 1f - diffx * 0.7f, 1f - diffx * 2f, true, position);
                        if (version > 0)
                        {
                            Sound.Play("laser5", 1f - diffx * 0.7f, 1f - diffx * 1f, true, position);
                        }
                    }
                    for (int chargespark = 0; chargespark < 3; chargespark++)
                    {
                        // AngleToVector is given RandUnit() as the angle. The offset is mirrored
                        // for left facing, then stretched vertically by 3 - 2 * diffx (three times
                        // at diffx 0, unchanged at 1) and moved 20 down.
                        Vector2 chargeoffset = Main.AngleToVector(Main.RandUnit()) * 100f;
                        if (direction < 0)
                        {
                            chargeoffset.X = 0f - chargeoffset.X;
                        }
                        float angle = Main.AngleTo(Vector2.Zero, chargeoffset);
                        float chargesize = 2f - diffx;
                        chargeoffset.Y *= 3f - diffx * 2f;
                        chargeoffset += new Vector2(0f, 20f);
                        new Particle(position + chargeoffset, Vector2.Zero, 5, chargesize, chargesize, Color.White, color, 0f, (version > 0) ? 40 : 20, new Vector2(0.1f, 1f), new Vector2(0.1f, 0f), angle);
                        // The second particle streams backward at 6 - 4 * diffx, doubled in later
                        // versions. Example: diffx 0.5 gives 4, or 8 in later versions.
                        new Particle(position + chargeoffset, new Vector2(-direction, 0f) * (6f - diffx * 4f) * (version > 0 ? 2 : 1), 5, 0.6f * chargesize, 0.6f * chargesize, Color.White, color2, 0f, (version > 0) ? 30 : 20, new Vector2(0.1f, 1f), new Vector2(1f, 0f), 0f);
                    }
                }
                for (int zone = 0; zone <= 1; zone++)
                {
                    // Each zone first gets the plain contact check. The charge probe below is an
                    // extra check on the same zone.
                    CollisionRadiusPlayer(position + collisionoffset[zone], collisionradius[zone], 10f, this);
                    // A charge hit skips to the uppercut only when diffx > 0 and version > 0 and
                    // the forward-shifted probe returns 2. Every other case continues to the next
                    // zone. Zone order 0 then 1 means both zones can trigger in the same frame.
                    if (!(diffx > 0f) || CollisionRadiusPlayer(position + collisionoffset[zone] + new Vector2(direction * 30 * diffx, 0f), collisionradius[zone] - 5, 15f, false, version > 0, 2, this) != 2 || version <= 0)
                    {
                        continue;
                    }
                    // Saved because the passes below keep moving position, and the final placement
                    // is relative to this start point.
                    Vector2 uppercutstart = position;
                    action = Action.Uppercut;
                    actiontimer = 30;
                    animation = 13;
                    animframe = 0f;
                    Sound.Play("explode2", 1f, 1f);
                    Sound.Play("explode2", 1f, 0.4f);
                    for (int pass = 0; pass < 30; pass++)
                    {
                        // platformtime is forced to 0 before every pass, and the nested call's
                        // decrement leaves it at 0, so the grounded Run and Opening logic never
                        // runs inside. Each nested call runs the whole method: actiontimer climbs
                        // from 31 to 60 across the passes, and stoptime, hittimer and the
                        // beampercent easing each take 30 extra steps.
                        platformtime = 0;
                        position = uppercutstart + new Vector2(0f, (float)(30 - pass) * 50f / 30f);
                        // Re-enters Update recursively 30 times in one frame, while action is
                        // Uppercut with actiontimer 30 and platformtime forced to 0. This plays
                        // out the uppercut rise instantly. Each pass lowers the start point from
                        // 50 down to about 1.7 pixels below uppercutstart. Another charge hit inside
                        // these nested calls would recurse again, so the guard conditions on the
                        // collision check matter.
                        Update();
                    }
                    // Whatever the nested calls left in action, animation and actiontimer is
                    // overwritten here.
                    action = Action.Uppercut;
                    animation = 15;
                    actiontimer = 35;
                    platformtime = 0;
                    // Restores the original position, nudged 5 up, after the recursive passes.
                    // Animation 15 and actiontimer 35 resume the uppercut past its hit window,
                    // where hitprogress is (35-30)/30, about 0.17, and below 1.
                    position = uppercutstart + new Vector2(0f, -5f);
                    // Both fire and water hits are applied here after the passes, whatever the
                    // nested calls did. The explosion is centred on the player, not the fist.
                    UppercutHit(player, false);
                    UppercutHit(player, true);
                    BigExplosion(player.positioncenter(), 15, 0.2f, 0.6f, Color.White);
                }
                // beampercent eases toward 1 by 3% of the remaining gap each frame.
                beampercent += (1f - beampercent) * 0.03f;
            }
        }
    }
}
