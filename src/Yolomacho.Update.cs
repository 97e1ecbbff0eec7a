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
                float beamintensity = 0f;
                // While hittimer counts down, reflected particles and shots are deleted and
                // forgotten with no sound. Once it reaches 0, any that remain play the reflect
                // sounds once and the lists are cleared, so each reflection is heard only once.
                if (hittimer > 0)
                {
                    foreach (Particle component in reflectparticles)
                    {
                        component.delete = true;
                    }
                    foreach (EnemyShot component2 in reflectshots)
                    {
                        component2.delete = true;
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
                if (stoptime > 0)
                {
                    stoptime--;
                }
                float diffx = 0f;
                if (platformtime > 0)
                {
                    platformtime--;
                }
                if (action == Action.Opening && !hixantExists)
                {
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
                    int num = actiontimer / 35;
                    if (num == 4)
                    {
                        num = 24;
                    }
                    if (num == 5)
                    {
                        num = 4;
                    }
                    if (animation != num)
                    {
                        // Animation 24 turns the boss once and stage 5 turns it back. The net
                        // facing after the intro is therefore unchanged.
                        if (num == 24)
                        {
                            direction = -direction;
                        }
                        if (num == 4)
                        {
                            direction = -direction;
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
                        animation = num;
                        animframe = 0f;
                    }
                }
                else if (action == Action.Run && platformtime > 0)
                {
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
                                speed.X += (float)(direction - speed.X) / 10f;
                            }
                        }
                        else
                        {
                            speed.X += (float)(direction * 3 - speed.X) / 20f;
                        }
                    }
                    else
                    {
                        speed.X *= 0.95f;
                    }
                }
                if (action != Action.Run)
                {
                    speed.X *= 0.95f;
                }
                if (action == Action.Stand)
                {
                    runtimer = 0;
                    actiontimer++;
                    // Animation 23 is the turn-around, so no attack starts mid-turn. The wait is
                    // 100 frames, or 70 in later versions.
                    if (animation != 23 && (actiontimer > 100 || (actiontimer > 70 && version > 0)))
                    {
                        action = Action.Shoot;
                        actiontimer = 0;
                        animation = 5;
                        animframe = 0f;
                        // If the player is behind, the boss plays the turn animation starting at
                        // frame 1 and flips back after num4 frames through temporaryturn.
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
                    if (animation == 4)
                    {
                        animation = 5;
                        animframe = 0f;
                    }
                    actiontimer++;
                    int num2;
                    int num3;
                    // num2 is the actiontimer frame for the first projectile burst and num3 is the
                    // frame for the main shot. With version 0, num2 is -1, which actiontimer never
                    // equals, so that burst only fires in later versions.
                    if (version == 0)
                    {
                        num2 = -1;
                        num3 = 70;
                    }
                    else
                    {
                        num2 = 30;
                        num3 = 100;
                    }
                    int num4 = 110;
                    if (version != 0)
                    {
                        num4 = 170;
                    }
                    if (animation == 6 && actiontimer == num2)
                    {
                        animation = 30;
                        animframe = 0f;
                        Vector2 vector = position + new Vector2(170 * direction, 0f);
                        if (direction < 0)
                        {
                            new Hadoken(vector, new Vector2(-5f, 0f), 4, true, this);
                        }
                        else
                        {
                            for (int k = -3; k <= 3; k++)
                            {
                                ExchikkeIcicle exchikkeIcicle = new ExchikkeIcicle(vector, Main.AngleToVector((float)k * 0.2f), 1f / 30f, this);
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
                            new Particle(vector, Vector2.Zero, 3, 0f, 5f, distortionColor, Color.Black, 0f, 30, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), 0f, 7);
                            new Particle(vector, Vector2.Zero, 3, 0f, 5f, distortionColor, Color.Black, 0f, brickheight, new Vector2(0.3f, 1f), new Vector2(0.3f, 1f), 0f, 7);
                            for (int i = 0; i < 20; i++)
                            {
                                new Particle(vector, Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 5f, 2, 5f, 3f, Color.White, new Color(0f, (float)Main.rand.NextDouble(), 1f, 0f), Main.RandUnit() * 3f, Main.rand.Next(10, 30));
                            }
                            BigExplosion(vector, 10, 0.1f, 0.4f, Color.Blue);
                            Sound.Play("shot2", 1f, 1f, true, position);
                            Sound.Play("shing", 1f, 1f, true, position);
                            Sound.Play("ninja", 1f, 1f, true, position);
                            Sound.Play("bossexplode", 1f, 1f, true, position);
                            InvertExplosion(0.5f, 30);
                            Main.ShakeScreen(10, 10f);
                        }
                    }
                    if (animation == 6 && actiontimer == num3)
                    {
                        animation = 7;
                        animframe = 0f;
                        // (direction+1)/2 maps direction -1 to 0 and +1 to 1 for the shot's first
                        // argument.
                        YolomachoShot yolomachoShot = new YolomachoShot((direction + 1) / 2, position + new Vector2(120 * direction, 0f), new Vector2(10 * direction, 0f), 4f, 0.8f, 1f, 0.1f, this);
                        if (version > 0)
                        {
                            yolomachoShot.fx = fx;
                            yolomachoShot.super = true;
                        }
                    }
                    if (temporaryturn && actiontimer > num4)
                    {
                        temporaryturn = false;
                        direction = -direction;
                    }
                    if (animation != 7 && animation != 23 && actiontimer > num4)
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
                        action = Action.Run;
                        actiontimer = 0;
                        animation = 11;
                        animframe = 0f;
                    }
                    bool flag = true;
                    bool flag2 = false;
                    // flag enables the forward beam (l == 0) and flag2 the upward diagonal beam (l
                    // == 1). For a Savant player the two are swapped.
                    if (player is Savant)
                    {
                        flag = !flag;
                        flag2 = !flag2;
                    }
                    float num7 = 180f;
                    if (version > 0)
                    {
                        num7 = 90f;
                    }
                    // Intensity ramps up over num7 frames and fades over the last 60. Example with
                    // num7 = 180: at 90 it is 0.5, at 370 it is 30/60 = 0.5. It is capped at 1,
                    // then scaled by 0.5 to 1 through beampercent.
                    beamintensity = Math.Min((float)actiontimer / num7, (400f - (float)actiontimer) / 60f);
                    if (beamintensity > 1f)
                    {
                        beamintensity = 1f;
                    }
                    beamintensity *= MathHelper.Lerp(0.5f, 1f, beampercent);
                    if (version > 0)
                    {
                        int num9 = 210;
                        float num10 = 30f;
                        // Later versions swap beams at timer 210. amount goes from -1 to 1 across
                        // 180..240, so intensity dips to 0 at 210 and then the other beam grows
                        // back.
                        float amount = ((float)actiontimer - (float)num9) / num10;
                        amount = MathHelper.Clamp(amount, -1f, 1f);
                        if (amount < 0f)
                        {
                            beamintensity *= 0f - amount;
                        }
                        else
                        {
                            flag = !flag;
                            flag2 = !flag2;
                            beamintensity *= amount;
                        }
                    }
                    speed.X = (float)direction * -0.5f * beamintensity;
                    if (beamintensity > 0f)
                    {
                        // flag3 marks the version-0 leftward-facing beam. It alone damages and
                        // uses red colours, while the other version-0 beam only pushes and fires
                        // YolomoShots.
                        bool flag3 = direction < 0 && version == 0;
                        if (actiontimer % 7 == 1)
                        {
                            Sound.Play("drill", 0.2f + beamintensity * 0.45f, -1f + beamintensity * (flag3 ? 1.5f : 1.8f), true, position);
                        }
                        if ((flag3 || version > 0) && actiontimer % 5 == 1)
                        {
                            Sound.Play("explode", beamintensity * 1f, -1f + beamintensity * (1.7f + Main.RandUnit() * 0.1f), true, position);
                        }
                        if (version > 0 && actiontimer % 7 == 1)
                        {
                            Sound.Play("drill", 0.2f + beamintensity * 0.45f, -1f + beamintensity * 1f, true, position);
                        }
                        for (int l = 0; l < 2; l++)
                        {
                            if ((l != 0 || flag) && (l != 1 || flag2))
                            {
                                float num11 = 1f;
                                Vector2 vector2;
                                Vector2 vector3;
                                if (l == 0)
                                {
                                    vector2 = position + new Vector2(10 * direction, 0f);
                                    vector3 = position + new Vector2((300f + 700f * beamintensity) * (float)direction, 0f);
                                }
                                else
                                {
                                    vector2 = position + new Vector2(-20 * direction, -70f);
                                    Vector2 value = new Vector2(direction, -0.3f);
                                    value.Normalize();
                                    vector3 = vector2 + value * (300f + 700f * beamintensity);
                                }
                                if (frame % 1 == 0)
                                {
                                    Vector2 position2 = vector2 + Main.AngleToVector(Main.AngleTo(vector2, vector3)) * 15f;
                                    Color col;
                                    if (version > 0)
                                    {
                                        col = Color.Lerp(new Color(1f, (float)Main.rand.NextDouble(), 0f, 0.8f), new Color(0f, (float)Main.rand.NextDouble(), 1f, 0.8f), (float)(Math.Sin(frame / 8f) * 0.5 + 0.5));
                                    }
                                    else if (flag3)
                                    {
                                        col = new Color(1f, (float)Main.rand.NextDouble(), 0f, 0.5f);
                                    }
                                    else
                                    {
                                        col = new Color(0f, (float)Main.rand.NextDouble(), 1f, 0.5f);
                                    }
                                    new Particle(position2, Vector2.Zero, 0, 0f, 8f * beamintensity, col, Color.TransparentBlack, Main.RandUnit() * 10f, 7);
                                }
                                Vector2 vector4 = vector3 - vector2;
                                vector4.Normalize();
                                Vector2 value2 = RotateVectorAroundPoint(vector4, Vector2.Zero, (float)Math.PI / 2f);
                                // num12 is the player's fraction along the beam in x. Half-width
                                // peaks at 90*intensity once num12 is at least 1/7 from either
                                // end. Example: at 0.5 it is 90, at 0.05 it is 0.35*90, about
                                // 31.5.
                                float num12 = (player.position.X - vector2.X) / (vector3.X - vector2.X);
                                float num13 = (float)Math.Min((0.5 - Math.Abs(0.5f - num12)) * 7.0, 1.0) * 90f * beamintensity * num11;
                                if (num12 > 0f && num12 < 1f && player.alive && Math.Abs(player.positioncenter().Y - MathHelper.Lerp(vector2.Y, vector3.Y, num12)) < num13)
                                {
                                    player.position.X += (float)direction * 2f * beamintensity * num11;
                                    if ((flag3 || version > 0) && !player.Powerup(8) && DamagePlayer(player.positioncenter(), 0.2f * beamintensity, -1, 0, true, this))
                                    {
                                        player.lavapercent = Math.Max(player.lavapercent, 1.5f);
                                    }
                                }
                                for (int m = 0; m < 4; m++)
                                {
                                    num12 = (float)Main.rand.NextDouble();
                                    num13 = (float)Math.Min((0.5 - Math.Abs(0.5f - num12)) * 7.0, 1.0) * 90f * beamintensity * num11;
                                    if (version > 0)
                                    {
                                        float amount2 = (float)Main.rand.NextDouble();
                                        Particle obj = new Particle(Vector2.Lerp(vector2, vector3, num12) + value2 * Main.RandUnit() * num13, Vector2.Zero, 6, 0f, 4f * beamintensity * num11, new Color(1f, 1f, 0f, beamintensity * num11 * 0.5f), new Color(1f, amount2, amount2, 0f), Main.RandUnit() * 10f, 30);
                                        obj.acceleration = new Vector2((float)direction * 0.2f, 0f);
                                    }
                                    if (flag3)
                                    {
                                        Particle obj2 = new Particle(Vector2.Lerp(vector2, vector3, num12) + value2 * Main.RandUnit() * num13, Vector2.Zero, 0, 0f, 4f * beamintensity * num11, new Color(1f, 1f, 0f, beamintensity * num11), new Color(beamintensity * num11, 0f, 0f, 0f), Main.RandUnit() * 10f, 30);
                                        obj2.acceleration = new Vector2((float)direction * 0.2f, 0f);
                                    }
                                    if (!flag3 && m < 3 && beamintensity > 0.2f)
                                    {
                                        new YolomoShot((int)(10f * beamintensity), Vector2.Lerp(vector2, vector3, num12) + value2 * Main.RandUnit() * num13, vector4 * 10f, this, (version > 0) ? 0.6f : 0.3f, true);
                                    }
                                }
                                ParticleSp particleSp = new ParticleSp(ParticleSpType.Laser);
                                particleSp.position = vector2;
                                particleSp.position2 = vector3;
                                particleSp.deletetime = 10;
                                particleSp.laserwidth *= 60f * beamintensity * num11;
                                particleSp.graphics.Y += 64;
                                particleSp.graphics.Width--;
                                particleSp.deletespeed = 0.1f;
                                particleSp.minlaserwidth = 0.7f;
                                particleSp.customlasercolor = true;
                                if (version > 0)
                                {
                                    particleSp.colortarget = new Color(beamintensity * num11 * 0.8f, beamintensity * num11 * 0.8f, beamintensity * num11 * 0.4f);
                                }
                                else if (flag3)
                                {
                                    particleSp.colortarget = new Color(beamintensity * num11, 0f, 0f);
                                }
                                else
                                {
                                    particleSp.colortarget = new Color(0f, beamintensity * num11 / 4f, beamintensity * num11);
                                }
                                particleSp.noflash = true;
                                particleSp.particlepercent = 0f;
                                particleSp.endparticle = false;
                            }
                        }
                    }
                }
                else if (action == Action.Run)
                {
                    // Uppercut trigger box, 250 by 150, placed above the boss's feet and shifted
                    // 75 toward the facing side.
                    Rectangle rectangle = new Rectangle(-125, -200, 250, 150);
                    rectangle.X += (int)position.X;
                    rectangle.Y += (int)position.Y;
                    rectangle.X += direction * 75;
                    if (actiontimer < 0)
                    {
                        actiontimer++;
                    }
                    // Only triggers while grounded, running faster than 2.5, in the running
                    // animation, and with actiontimer not negative (a cooldown counted up toward
                    // 0).
                    if (platformtime > 0 && player.alive && Math.Abs(speed.X) > 2.5f && rectangle.Contains((int)player.position.X, (int)player.positioncenter().Y) && actiontimer >= 0 && animation == 12 && !inDatabase)
                    {
                        animation = 13;
                        animframe = 0f;
                        action = Action.Uppercut;
                        actiontimer = 0;
                    }
                    if (animation == 17 && platformtime > 0 && speed.Y > 0f)
                    {
                        animation = 12;
                        animframe = 0f;
                        Sound.Play("yolomowalkdouble", 0.5f, -0.12f, true, position);
                        Sound.Play("yolomowalkdouble", 0.5f, -0.62f, true, position);
                        DustBig(position + new Vector2(direction * -20, 100f), 15, direction);
                    }
                    if (animation == 12 && platformtime == 0)
                    {
                        animation = 17;
                        animframe = 0f;
                    }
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
                    if (speed.X * (float)direction < 0f)
                    {
                        diffx = 0f;
                    }
                    if (animation == 22)
                    {
                        action = Action.NewFist;
                        actiontimer = 0;
                    }
                }
                else if (action == Action.Uppercut)
                {
                    // flag4 selects the fire uppercut (facing right). Later versions always use
                    // both fire and water.
                    bool flag4 = direction > 0 || version > 0;
                    if (actiontimer == 0)
                    {
                        speed.X = 0f;
                        for (int n = 0; n < 15; n++)
                        {
                            float num14 = (float)Main.rand.NextDouble() * 16f;
                            new Particle(position + new Vector2(90 * direction, 20f), Vector2.Zero, 4, num14, num14, new Color((byte)20, byte.MaxValue, (byte)Main.rand.Next(20, 255), byte.MaxValue), Color.Black, (float)Main.rand.NextDouble() - 0.5f, Main.rand.Next(15, 25), new Vector2(1f, 0f), new Vector2(1f, 0.02f), MathHelper.ToRadians(Main.rand.Next(0, 360)));
                        }
                        Sound.Play("laser5", 0.7f, 0.3f, true, position);
                    }
                    actiontimer++;
                    int num15 = 30;
                    if (version > 0)
                    {
                        num15 = 30;
                    }
                    if (actiontimer >= num15)
                    {
                        if (animation == 13)
                        {
                            Main.ShakeScreen(10, 10f);
                            if (flag4 || version > 0)
                            {
                                Sound.Play("flame", 1f, 0f, true, position);
                            }
                            if (!flag4 || version > 0)
                            {
                                Sound.Play("ninja", 1f, 1f, true, position);
                            }
                            animation = 14;
                            animframe = 0f;
                        }
                        float num16 = 1f;
                        if (animation == 14)
                        {
                            // The fist point moves from low to high across animation 14, following
                            // the fraction of its frames played.
                            num16 = animframe / animdata[animation, 1];
                        }
                        Vector2 vector5 = position + Vector2.Lerp(new Vector2(90 * direction, -40f), new Vector2(96 * direction, -120f), num16);
                        // num17 runs from 0 to 1 over the 30 frames after the windup. It shrinks
                        // the hit radius and the rising speed, and ends the hit window at 1.
                        float num17 = ((float)actiontimer - (float)num15) / 30f;
                        if (num17 < 1f)
                        {
                            int num18 = Main.CollisionRadiusPlayer(vector5, (int)(60f * (1f - num17 * 0.5f)), flag4 ? 15 : 10, false, 2, this);
                            if (num18 == 2 && (!flag4 || version > 0))
                            {
                                UppercutHit(player, false);
                            }
                            if (num18 == 2 && (flag4 || version > 0))
                            {
                                UppercutHit(player, true);
                            }
                            if (num18 == 2)
                            {
                                if (version > 0)
                                {
                                    Main.BigExplosion(vector5, 15, 0.2f, 0.6f, Color.White);
                                }
                                else if (flag4)
                                {
                                    Main.BigExplosion(vector5, 10, 0.1f, 0.6f, Color.Red);
                                }
                                else
                                {
                                    Main.BigExplosion(vector5, 10, 0.1f, 0.6f, Color.Aqua);
                                }
                            }
                            speed.X = (float)direction * 6f * (float)Math.Cos((double)num17 * Math.PI / 2.0);
                            speed.Y = -15f * (1f - num17);
                            for (int num19 = 0; num19 < ((version > 0) ? 2 : 1); num19++)
                            {
                                ParticleSp particleSp = ((!flag4 || num19 != 0) ? new ParticleSp(ParticleSpType.Water) : new ParticleSp(ParticleSpType.Fire));
                                particleSp.position = vector5;
                                particleSp.angle = (float)frame / 10f;
                                particleSp.speed = speed * -1f + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f;
                                particleSp.scale = Vector2.One * 5f * (1f - num17);
                                particleSp.deletetime = 20;
                                particleSp.scaleadd = -particleSp.scale / (float)particleSp.deletetime;
                                Color col2 = ((!flag4 || num19 != 0) ? new Color(0f, (float)Main.rand.NextDouble(), 1f) : new Color(1f, (float)Main.rand.NextDouble(), 0f));
                                new Particle(vector5, speed * -1f + Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f, 0, 5f * (1f - num17), 0f, col2, Color.Black, direction * 10, 10);
                            }
                        }
                        else if (animation == 15)
                        {
                            animation = 16;
                            animframe = 0f;
                        }
                        if (animation == 17)
                        {
                            action = Action.Run;
                            actiontimer = 0;
                        }
                    }
                }
                else if (action == Action.NewFist)
                {
                    actiontimer++;
                    if (actiontimer == 50)
                    {
                        animation = 24;
                        animframe = 0f;
                        for (int num20 = 0; num20 < 5; num20++)
                        {
                            new Particle(position + new Vector2(100 * -direction, -40f), Vector2.Zero, 4, 15f, 15f, Color.White, Color.TransparentWhite, (float)(num20 - 2) / 2f, Main.rand.Next(2, 40), new Vector2(0.03f, 0.1f), new Vector2(0f, 1f), Main.AngleTo(Vector2.Zero, new Vector2(direction, 0.6f)));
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
                        animation = 23;
                        animframe = 0f;
                    }
                }
                int num21 = animation;
                float num22 = animframe;
                float num23;
                // The animation is frozen while in running animation 12 with a negative
                // actiontimer. Later versions play animations up to 9, plus 30 and 12, at double
                // speed.
                if (animation != 12 || actiontimer >= 0)
                {
                    num23 = 1f;
                    if (version > 0 && (animation <= 9 || animation == 30 || animation == 12))
                    {
                        num23 = 2f;
                    }
                    animframe += animdata[animation, 2] * num23;
                }
                // Column 1 of animdata is the frame count and column 3 is the next animation.
                // Finishing turn animation 23 flips the facing.
                if (animframe >= animdata[animation, 1])
                {
                    if (animation == 23)
                    {
                        direction = -direction;
                    }
                    animation = (int)animdata[animation, 3];
                    animframe = 0f;
                }
                // Footstep sound and dust play only when the whole frame index changes, on frames
                // 0 and 2 of the run.
                if ((int)num22 != (int)animframe || animation != num21)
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
                    speed.Y += 0.4f;
                }
                else if (frame > 20)
                {
                    speed.Y += 0.2f;
                }
                Rectangle located = new Rectangle(-50, -50, 100, 157);
                knockback = Vector2.Zero;
                StandardCollision(located, 4);
                base.Update();
                // Zone 2 is the head. Zones 1 and 0 grow and shift with beam intensity, and zones
                // 0 and 1 are the ones that hurt the player on contact below.
                collisionradius[2] = 30;
                collisionoffset[2] = GetHeadPos();
                collisionradius[1] = (int)(50f + 10f * beamintensity);
                collisionoffset[1] = new Vector2(0f, 0f);
                collisionradius[0] = 50;
                collisionoffset[0] = new Vector2(-20f * beamintensity * (float)direction, 50f + 10f * beamintensity);
                for (int num24 = 0; num24 < 2; num24++)
                {
                    ParticleSp particleSp2;
                    if (num24 == 0)
                    {
                        particleSp2 = new ParticleSp(ParticleSpType.Fire);
                        if (version > 0)
                        {
                            particleSp2.graphics.Y += 192;
                        }
                    }
                    else
                    {
                        particleSp2 = new ParticleSp(ParticleSpType.Water);
                        if (version > 0)
                        {
                            particleSp2.graphics.Y += 76;
                        }
                    }
                    particleSp2.position = GetSmokestackPos(num24) + position;
                    particleSp2.scale = Vector2.One;
                    particleSp2.deletetime = Main.rand.Next(10, 20);
                    particleSp2.scaleadd = -particleSp2.scale / particleSp2.deletetime;
                    particleSp2.speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit();
                    particleSp2.angle = Main.RandAngle();
                    particleSp2.acceleration = new Vector2(0f, -0.3f);
                    particleSp2.layer = 0;
                }
                ParticleSp particleSp3;
                if (version > 0)
                {
                    particleSp3 = new ParticleSp(ParticleSpType.Fire);
                    if (version > 0)
                    {
                        particleSp3.graphics.Y += 232;
                    }
                    particleSp3.position = GetHeadPos() + position;
                    particleSp3.scale = Vector2.One * 2f;
                    particleSp3.deletetime = Main.rand.Next(10, 20);
                    particleSp3.scaleadd.Y = -particleSp3.scale.Y / (float)particleSp3.deletetime;
                    particleSp3.scaleadd.X = particleSp3.scale.X / (float)particleSp3.deletetime;
                    particleSp3.speed = Main.AngleToVector(Main.RandAngle()) * Main.RandUnit() * 3f;
                    particleSp3.acceleration = new Vector2((float)direction * -0.25f, -0.4f);
                    if (animation >= 18 && animation <= 21 || animation == 3)
                    {
                        particleSp3.acceleration.X = 0f;
                    }
                    if (animation >= 22 && animation <= 24 || animation == 0)
                    {
                        particleSp3.acceleration.X *= -1f;
                    }
                    if (animation == 1 || animation == 2)
                    {
                        particleSp3.acceleration.X *= 0.2f;
                    }
                    // The head flame is offset along its drift before the drift is scaled up by
                    // 1.5.
                    particleSp3.position += particleSp3.acceleration * 20f;
                    particleSp3.acceleration *= 1.5f;
                    if (animation == 12)
                    {
                        particleSp3.position += new Vector2(direction * -5, -15f);
                    }
                    particleSp3.angle = Main.AngleTo(Vector2.Zero, particleSp3.acceleration) + (float)Main.rand.Next(0, 2) * (float)Math.PI + Main.RandUnit() * 0.1f;
                    particleSp3.layer = 0;
                    if (action != Action.Run && action != Action.Uppercut)
                    {
                        // The head flame only hurts the player outside Run and Uppercut.
                        CollisionRadiusPlayer(particleSp3.position + particleSp3.acceleration * 60f, 30, 5f, this);
                        CollisionRadiusPlayer(position + GetHeadPos(), 30, 5f, this);
                    }
                }
                if (diffx > 0f)
                {
                    Color color = Color.White;
                    Color color2 = Color.Yellow;
                    if (frame % 12 == 0 || (frame % 6 == 0 && diffx < 0.5f))
                    {
                        Sound.Play("laser5", 1f - diffx * 0.7f, 1f - diffx * 2f, true, position);
                        if (version > 0)
                        {
                            Sound.Play("laser5", 1f - diffx * 0.7f, 1f - diffx * 1f, true, position);
                        }
                    }
                    for (int num25 = 0; num25 < 3; num25++)
                    {
                        Vector2 vector6 = Main.AngleToVector(Main.RandUnit()) * 100f;
                        if (direction < 0)
                        {
                            vector6.X = 0f - vector6.X;
                        }
                        float angle = Main.AngleTo(Vector2.Zero, vector6);
                        float num26 = 2f - diffx;
                        vector6.Y *= 3f - diffx * 2f;
                        vector6 += new Vector2(0f, 20f);
                        new Particle(position + vector6, Vector2.Zero, 5, num26, num26, Color.White, color, 0f, (version > 0) ? 40 : 20, new Vector2(0.1f, 1f), new Vector2(0.1f, 0f), angle);
                        new Particle(position + vector6, new Vector2(-direction, 0f) * (6f - diffx * 4f) * (version > 0 ? 2 : 1), 5, 0.6f * num26, 0.6f * num26, Color.White, color2, 0f, (version > 0) ? 30 : 20, new Vector2(0.1f, 1f), new Vector2(1f, 0f), 0f);
                    }
                }
                for (int num27 = 0; num27 <= 1; num27++)
                {
                    CollisionRadiusPlayer(position + collisionoffset[num27], collisionradius[num27], 10f, this);
                    // A charge hit skips to the uppercut only when diffx > 0 and version > 0 and
                    // the forward-shifted probe returns 2. Every other case continues to the next
                    // zone. Zone order 0 then 1 means both zones can trigger in the same frame.
                    if (!(diffx > 0f) || CollisionRadiusPlayer(position + collisionoffset[num27] + new Vector2(direction * 30 * diffx, 0f), collisionradius[num27] - 5, 15f, false, version > 0, 2, this) != 2 || version <= 0)
                    {
                        continue;
                    }
                    Vector2 position3 = position;
                    action = Action.Uppercut;
                    actiontimer = 30;
                    animation = 13;
                    animframe = 0f;
                    Sound.Play("explode2", 1f, 1f);
                    Sound.Play("explode2", 1f, 0.4f);
                    for (int num28 = 0; num28 < 30; num28++)
                    {
                        platformtime = 0;
                        position = position3 + new Vector2(0f, (float)(30 - num28) * 50f / 30f);
                        // Re-enters Update recursively 30 times in one frame, while action is
                        // Uppercut with actiontimer 30 and platformtime forced to 0. This plays
                        // out the uppercut rise instantly. Each pass lowers the start point from
                        // 50 down to about 1.7 pixels below position3. Another charge hit inside
                        // these nested calls would recurse again, so the guard conditions on the
                        // collision check matter.
                        Update();
                    }
                    action = Action.Uppercut;
                    animation = 15;
                    actiontimer = 35;
                    platformtime = 0;
                    // Restores the original position, nudged 5 up, after the recursive passes.
                    // Animation 15 and actiontimer 35 resume the uppercut past its hit window,
                    // where num17 is (35-30)/30, about 0.17, and below 1.
                    position = position3 + new Vector2(0f, -5f);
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
