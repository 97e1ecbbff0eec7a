/*
 * Runs one frame of a staged scene and advances it through the Step values. On every call it
 * silences Orzinav attacks and plays a heartbeat whose interval keeps shrinking. It then draws an
 * animated background into the render target `target`, which the portal quads later use as their
 * texture. A switch on `step` drives per-step motion, sound cues and particles from the shared
 * `frame`, `totalframe` and `percent` counters, and moves to the next step through NextStep once
 * `percent` reaches its limit. The destroy step is handled after the switch, and the last section
 * copies `position`, `portalradius` and `spellcircleangle` onto every portal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class Satan
        {
            /// <summary>
            /// Called once per frame. The Orzinav lockout and noinvinceffect are set before the
            /// bigtransitionactive check, so they still hold during a transition. Everything after
            /// that check is skipped, including the `time` and `frame` counters, so the scene
            /// pauses.
            /// </summary>
            public override void Update()
            {

                player.noinvinceffect = true;

                foreach (Enemy e in enemies)
                {
                    if (e is Orzinav) (e as Orzinav).noattack = true;
                }

                if (bigtransitionactive) return;

                Sound.soundvolumemult = 1;
                // The heartbeat below is played at volume multiplier 1, and anything played later
                // in this call uses 0.8. soundtotalvolume is multiplied by 0.9 on every call.
                Sound.soundtotalvolume *= 0.9f;

                // When the timer reaches 0, the heart sound plays twice and the next interval is
                // cut by 10%. For example, a maxhearttimer of 100 gives gaps of 100, 90 and 81
                // frames. Once the interval falls below 30 it is clamped back to 30, and every
                // beat from then on lowers the volume by 0.05. A volume of 1 therefore fades out
                // after about 20 beats at the floor. When heartvolume is 0 or less, only the
                // decrement branch runs.
                if (hearttimer == 0 && heartvolume > 0)
                {
                    Sound.Play("heart", heartvolume);
                    Sound.Play("heart", heartvolume);
                    hearttimer = (int)maxhearttimer;
                    maxhearttimer *= 0.9f;
                    if (maxhearttimer < 30)
                    {
                        maxhearttimer = 30;
                        heartvolume -= 0.05f;
                    }
                }
                else hearttimer--;

                Sound.soundvolumemult = 0.8f;

                time++;
                // A new SpriteBatch is created on each call and disposed once the background is
                // drawn.
                SpriteBatch sb = new SpriteBatch(device);
                // Everything drawn until SetDefaultTarget goes into `target`, and the portal
                // section at the end gives this texture to every portal particle.
                device.SetRenderTarget(0, target);
                #region draw background to target
                // Outside the death step, `gradient` is drawn twice through windowEffect with
                // additive blending, with `transition` and `cloudstwirl` bound in texture slots 1
                // and 2. The first pass is red with scroll totalframe/500 and ystretch at the
                // screen's aspect ratio. The second pass is magenta, scrolls faster at
                // totalframe/400 and uses double the stretch. On an 800x600 screen the stretch
                // values are 1.33 and 2.67.
                if (step != Step.death)
                {
                    device.DepthStencilBuffer = buffer;
                    device.Clear(ClearOptions.Target, new Color(80, 0, 10), 1.0f, 0);
                    device.Textures[1] = transition;
                    device.Textures[2] = cloudstwirl;
                    windowEffect.Parameters["texturescroll"].SetValue((float)totalframe / 500f);
                    windowEffect.Parameters["ystretch"].SetValue((float)screenwidth / (float)screenheight);
                    sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    device.RenderState.BlendFunction = BlendFunction.Add;
                    windowEffect.Begin();
                    windowEffect.CurrentTechnique.Passes[0].Begin();
                    sb.Draw(gradient, new Rectangle(0, 0, screenwidth, screenheight), new Color(255, 0, 0, 255));
                    windowEffect.CurrentTechnique.Passes[0].End();
                    windowEffect.End();
                    sb.End();

                    windowEffect.Parameters["texturescroll"].SetValue((float)totalframe / 400f);
                    windowEffect.Parameters["ystretch"].SetValue((float)screenwidth * 2 / (float)screenheight);
                    sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    device.RenderState.BlendFunction = BlendFunction.Add;
                    windowEffect.Begin();
                    windowEffect.CurrentTechnique.Passes[0].Begin();
                    sb.Draw(gradient, new Rectangle(0, 0, screenwidth, screenheight), new Color(255, 0, 255, 255));
                    windowEffect.CurrentTechnique.Passes[0].End();
                    windowEffect.End();
                    sb.End();
                }
                else
                {
                    // In the death step, on frames 1, 11, 21 and so on, ceil(count/4) random
                    // indices are picked. For example, 10 enemies give 3 picks. A pick only kills
                    // the enemy if it is alive and not the Exgal, and the kill spawns no items.
                    // Repeated picks, dead enemies and the Exgal waste a pick, so fewer enemies
                    // may die.
                    if (frame % 10 == 1)
                        for (int i = 0; i < Math.Ceiling((float)enemies.Count() / 4); i++)
                        {
                            int r = rand.Next(0, enemies.Count());
                            if (!(enemies[r] is Exgal) && !enemies[r].dead)
                            {
                                enemies[r].donotspawnitems = true;
                                enemies[r].hitpoints = 0;
                                enemies[r].Death();
                            }
                        }
                    device.DepthStencilBuffer = buffer;
                    device.Clear(ClearOptions.Target, new Color(70, 0, 0), 1.0f, 0);
                    // The generator is seeded with a constant on every call, so every column gets
                    // the same start height, colour and speed each frame. Only `frame` moves the
                    // streaks, which makes them scroll steadily instead of flickering.
                    Random generator = new Random(2);
                    sb.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    // There is one 2-pixel column per 2 pixels of width. Half of the columns are
                    // red of random brightness. A quarter are red-magenta and a quarter are
                    // red-orange, decided by the second coin toss.
                    for (int i = 0; i < screenwidth; i += 2)
                    {
                        int y = generator.Next(0, screenheight);
                        Color c;
                        if (generator.Next(0, 2) == 0)
                            c = new Color((float)generator.NextDouble(), 0, 0, 0.9f);
                        else if (generator.Next(0, 2) == 0)
                            c = new Color(1, 0, (float)generator.NextDouble() / 2, 0.9f);
                        else
                            c = new Color(1, (float)generator.NextDouble() * 0.7f, 0, 0.9f);

                        // The speed is between 10 and 50 pixels per frame.
                        float speed = (float)generator.NextDouble() * 40 + 10;
                        // The offset -((y + frame*speed) % screenheight) lies in (-screenheight,
                        // 0], and a second copy is drawn one screen height lower, so the column
                        // always covers the screen while scrolling up. For example, with height
                        // 600, y 100, speed 20 and frame 30, the modulo gives 100, so the copies
                        // start at -100 and 500. The 1x2048 source strip is stretched to 2 by
                        // screenheight.
                        for (int j = 0; j < 2; j++)
                            sb.Draw(gradient, new Rectangle(i, -(int)((y + frame * speed) % screenheight) + j * screenheight, 2, screenheight), new Rectangle(0, 0, 1, 2048), c);
                    }
                    sb.End();
                }
                sb.Dispose();

                // Unbinds the shader textures so they do not stay bound in slots 1 and 2 for later
                // draws.
                device.Textures[1] = null;
                device.Textures[2] = null;
                device.RenderState.BlendFunction = BlendFunction.Add;
                SetDefaultTarget(device);
                #endregion

                // The camera focus blends from the player's centre toward the Exgal. The blend is
                // 0 before the portal steps, 0 to 0.5 while the portal expands, 0.5 to 1 while it
                // is full, and exactly 1 in the death step.
                float focuspercent = 0;
                if (step == Step.death) focuspercent = 1;
                else if (step == Step.portalexpanding) focuspercent = percent / 2;
                else if (step == Step.portalfull) focuspercent = percent / 2 + 0.5f;

                Exgal exgal = null;
                // If several Exgal enemies exist, the last one in the list is used.
                for (int i = 0; i < enemies.Count(); i++) if (enemies[i] is Exgal) exgal = enemies[i] as Exgal;
                if (exgal != null)
                {
                    Vector2 center = Vector2.Lerp(player.positioncenter(), exgal.position, focuspercent);
                    // The blended point is added 100 times on every call.
                    for (int i = 0; i < 100; i++) camerafocuspoints.Add(center);
                }

                // Until the end step, the player is held in animation 45, and the 120-frame
                // invincibility, no-input and reset timers are renewed on every call, so they
                // never run out. Vertical speed is zeroed, and outside the death step the player
                // is pushed down by 0.1 each frame.
                if (step != Step.end)
                {
                    player.SetPlayerAnim(45);
                    player.resetanimtimer = 120;
                    player.invincibilityframes = 120;
                    player.noinputframes = 120;
                    SetCooldown(30);
                    player.yspeed = 0;
                    if (step != Step.death) player.position.Y += 0.1f;
                }

                // `frame` is incremented before the switch, so a step whose counter was set to 0
                // sees 1 on its first pass below.
                frame++;
                totalframe++;
                #region update particle effect
                switch (step)
                {
                    // Lasts 3 frames, following the player's centre.
                    case Step.appear:
                        {
                            position = player.positioncenter();
                            percent = (float)frame / 3;
                            if (percent >= 1) NextStep();
                        }
                        break;
                    // Lasts 120 frames. The spin per frame falls from 0.3 to 0.05 as percent
                    // rises, for example 0.175 at percent 0.5.
                    case Step.spellcirclegrowing:
                        {
                            position = player.positioncenter();
                            percent = (float)frame / 120;
                            if (percent > 1) percent = 1;
                            spellcircleangle += 0.3f - percent * 0.25f;
                            if (percent >= 1) NextStep();
                        }
                        break;
                    // Lasts 240 frames. The radius eases in along a cosine, (1 -
                    // (cos(pi*p)+1)/2)*300, which gives 0, 150 and 300 at p = 0, 0.5 and 1. Portal
                    // particle emission is switched off on every frame of this step.
                    case Step.spellcircleexpanding:
                        {
                            if (frame == 0) Sound.Play("beastrumble", 1, 0);
                            else if (frame % 75 == 0) Sound.Play("beastrumble", 1, RandUnit() / 3);
                            position = player.positioncenter();
                            percent = (float)frame / 240;
                            if (percent > 1) percent = 1;
                            for (int i = 0; i < portal.Count(); i++) portal[i].emitparticles = false;
                            portalradius = ((float)(1 - (Math.Cos(percent * MathHelper.Pi) + 1) / 2)) * 300;
                            spellcircleangle += 0.05f;
                            if (percent >= 1) NextStep();
                        }
                        break;
                    // `x` holds the previous frame's percent. In portalfull it is raised by 1, so
                    // the pull toward the centre and the spin are stronger there than at any point
                    // of the expanding step.
                    case Step.portalexpanding:
                    case Step.portalfull:
                        {
                            if (frame % 80 == 0) Sound.Play("beastrumble", 1, RandUnit());
                            float x = percent;
                            if (step == Step.portalfull)
                            {
                                // portalfull lasts 240 frames. It moves the position toward the
                                // world-space screen centre a second time, scaled by percent/70,
                                // and adds a full-screen black overlay whose alpha follows
                                // percent.
                                percent = (float)frame / 240;
                                if (percent > 1) percent = 1;
                                position += percent * (new Vector2(screenwidth / 2, screenheight / 2 + cameray) - position) / 70;
                                x++;
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, percent), new Color(0, 0, 0, percent), 0, 2, 4).FullScreenParticle();
                            }
                            else
                            {
                                // portalexpanding lasts 500 frames, and the radius eases from 300
                                // along a quarter cosine. At p = 1 the radius is 0.5*1500+300 =
                                // 1050.
                                percent = (float)frame / 500;
                                portalradius = ((float)(1 - (Math.Cos(percent * MathHelper.PiOver2) + 1) / 2)) * 1500 + 300;
                            }
                            // Scripted strikes at fixed frames: low-pitched lightning and slash
                            // sounds, plus a black and a red full-screen flash.
                            if (
                                step == Step.portalexpanding && (frame == 90 || frame == 160 || frame == 180 || frame == 300 || frame == 333 || frame == 453)
                                || step == Step.portalfull && frame == 70
                                ) 
                            {
                                Sound.Play("lightning", 1, -1);
                                Sound.Play("demonslash", 1, -1);
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 255), Color.TransparentBlack, 0, 10, 4).FullScreenParticle();
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 255), Color.TransparentBlack, 0, 10, 4).FullScreenParticle();
                            }
                            // The position moves x/70 of the remaining distance toward the centre
                            // each frame. For example, x = 0.5 closes 1/140 of the gap per frame.
                            // The spin per frame is 0.05 + 0.03x.
                            position += x * (new Vector2(screenwidth / 2, screenheight / 2 + cameray) - position) / 70;
                            spellcircleangle += 0.05f + x * 0.03f;
                            if (percent >= 1) 
                            {
                                // Leaving portalfull clears every slot of the shared enemy
                                // health-bar display.
                                if (step == Step.portalfull)
                                    for (int i = 0; i < Enemy.healthbardisplay.Length; i++) Enemy.healthbardisplay[i] = null;
                                NextStep();
                            }
                        }
                        break;
                    // Runs on every death frame. Outside Mission mode it clears the weather and
                    // the boss warning, deletes Hixant enemies, resets the Hixant flags and caps
                    // both spawn timers at 2.
                    case Step.death:
                        {
                            if (specialobjectsdecorations.Count() > 0) specialobjectsdecorations.Clear();
                            if (gamemode != GameMode.Mission)
                            {
                                weather = new List<WeatherInstance>();
                                bosswarning = null;
                                for (int i = 0; i < enemies.Count(); i++) if (enemies[i] is Hixant) enemies[i].delete = true;
                                hixantpercent = 0;
                                Enemy.hixantExists = false;
                                Enemy.hixantSucking = false;
                                if (wavetimer > 2) wavetimer = 2;
                                if (enemyspawndelay > 2) enemyspawndelay = 2;
                            }
                            // Outside Mission mode there is a one-in-three chance per frame to
                            // take 1 hit point. The player is never taken below 1.
                            if (gamemode != GameMode.Mission && player.hitpoints > 1 && rand.Next(0, 3) == 0)
                            {
                                player.hitpoints--;
                                Sound.Play("explode3", 0.5f, 1);
                            }
                            if (gamemode == GameMode.Mission) disableui = true;
                            cameracenterx = 0;
                            cameracentery = 0;
                            new ParticleCircleExplosion(new Vector2(rand.Next(0, screenwidth), rand.Next(0, screenheight) + cameray), 1, rand.Next(5, 10), (1 + RandUnit()) * 0.8f, Color.Black, new Color(1, (float)rand.NextDouble() / 2, (float)rand.NextDouble() / 2));
                            // The position, the Exgal and the player are pinned to the centre.
                            // Mission mode uses the play-area size plus `camera`, and the other
                            // modes use the screen size plus `cameray`.
                            position = new Vector2(screenwidth / 2, screenheight / 2 + cameray);
                            if (exgal != null)
                                exgal.position = position;
                            if (gamemode == GameMode.Mission)
                                player.position = new Vector2((playwidth / 2) + camera, playheight / 2);
                            else
                                player.position = new Vector2(screenwidth / 2, screenheight / 2 + cameray);
                            player.xspeed = 0;
                            player.yspeed = 0;
                            player.stunframes = 0;

                            // There is one tentacle per 80 pixels of screen width, for example 10
                            // on an 800-pixel screen, and each tentacle has 30 vertices.
                            int segmentwidth = 80;
                            float playeryrange = 110;
                            float playerxrange = 80;
                            float fraction = 30;

                            // On the first death frame the tentacles are built. Right after each
                            // Particle3D is constructed, the last entry of `particle3d` is
                            // removed.
                            if (frame == 1)
                            {
                                ScreenFlash(1, brickheight);
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(1, 0, 0, 0.4f), Color.TransparentBlack, 0, 120, 0).FullScreenParticle();
                                tentacles = new List<Particle3D>();
                                for (int i = 0; i < screenwidth; i += segmentwidth)
                                {
                                    tentacles.Add(new Particle3D(particlegraphics, PrimitiveType.TriangleStrip, SpriteBlendMode.AlphaBlend, (int)fraction, new Color(0, 0, 0), false));
                                    particle3d.RemoveAt(particle3d.Count() - 1);
                                }

                                Sound.Play("whispers", 1, 0);
                                Sound.Play("whispers", 1, -0.5f);

                                Sound.Play("lightning", 1, -1);
                                Sound.Play("lightning", 1, 0);
                                Sound.Play("lightning", 1, 1);
                            }

                            // A flame sound plays every 80 frames starting at frame 1, and the
                            // rumble plays with it only before frame 460.
                            if (frame % 80 == 1)
                            {
                                Sound.Play("flame", 1, RandUnit() / 2 - 0.5f);
                                if (frame < 460)
                                    Sound.Play("beastrumble", 1, RandUnit() / 2 - 0.5f);
                            }

                            if (frame == 30) Sound.Play("lavos", 1, 0);
                            if (frame == 70) Sound.Play("lavos", 1, -0.3f);
                            if (frame == 170) Sound.Play("lavos", 1, 0.3f);
                            if (frame == 220) Sound.Play("lavos", 1, -0.8f);
                            if (frame == 350) Sound.Play("lavos", 1, 0);
                            if (frame == 370) Sound.Play("lavos", 1, 0.2f);
                            if (frame == 420) Sound.Play("lavos", 1, -0.5f);
                            if (frame == 450) Sound.Play("lavos", 1, -0.7f);

                            // The Exgal is killed once, on the first death frame.
                            if (frame == 1 && exgal != null)
                            {
                                exgal.hitpoints = 0;
                                exgal.Death();
                            }

                            spellcircleangle += 0.11f;

                            player.SetPlayerAnim(-1);
                            silhouettepercent = -1;
                            if (frame % 5 == 0) ShakeScreen(8, 10);
                            new Particle(new Vector2(rand.Next(0, screenwidth), rand.Next(0, screenheight + brickheight) + cameray), new Vector2(0, -10), 5, 0.5f, 1, Color.Red, Color.Red, 0, 10, new Vector2(0.3f, 1), new Vector2(0f, 1), 0, 0);
                            // The death step lasts 600 frames. The comparison is strict, so
                            // NextStep runs at frame 601, and the tentacle update below still runs
                            // on that call.
                            percent = (float)frame / 600;
                            if (percent > 1)
                                NextStep();
                            // The generator is reseeded with a constant on every call, so each
                            // tentacle's random shape values stay the same across frames.
                            // Animation comes only from totalframe and percent.
                            Random r2 = new Random(1);
                            for (int i = 0; i < tentacles.Count(); i++)
                            {
                                // Tentacles take their random values in the order i*3 modulo the
                                // count. With 10 tentacles the order is 0, 3, 6, 9, 2, 5, 8, 1, 4,
                                // 7.
                                int index = (i * 3) % tentacles.Count();
                                float random1 = ((float)r2.NextDouble() + 1) / 2;
                                random1 *= 1 - Math.Abs(screenwidth / 2 - index * segmentwidth) / (screenwidth / 2);
                                float random2 = (float)r2.NextDouble() / 2 + 0.2f;
                                float random3 = (float)r2.NextDouble() * MathHelper.Pi * 2;
                                int direction = r2.Next(0, 2) * 2 - 1;
                                Particle3D p = tentacles[index];
                                for (int j = 0; j < fraction; j++)
                                {
                                    // Alternating -1 and +1 zigzags the triangle strip across its
                                    // width. The width narrows with 1 - (j/30)^2, for example 0.75
                                    // at j = 15, and a sine wobble scales it between 0.4 and 1.0.
                                    int percent2 = j % 2 * 2 - 1;
                                    float x = percent2;
                                    x *= 1 - (j / fraction) * (j / fraction);
                                    x *= (float)(Math.Sin(random3 + j / 4f - totalframe / 20f) * 0.3 + 0.7f);
                                    // The sway grows toward the tip (j/fraction) and as the step
                                    // progresses (percent), so the tentacles start rigid.
                                    float playerx = (float)Math.Sin(random3 + j / 4f - totalframe * random2 / 5) * playerxrange * (j / fraction) * percent;
                                    float playery = (float)Math.Cos(random3 + j / 4f - totalframe * direction * random2 / 7) * playeryrange * (j / fraction) * percent;
                                    // The base height screenheight*(2.5 - 1.5*percent) starts 2.5
                                    // screen heights down, below the view, and rises to 1 screen
                                    // height at percent 1. Each vertex sits 30*random1 higher than
                                    // the one before it.
                                    p.SetVertex(j, new Vector3((index) * segmentwidth + x * 80 + playerx, ((-j + 1) * random1) * 30 + screenheight * (2.5f - percent * 1.5f) + playery + cameray, 0),
                                        Color.White, new Vector2(1, 1));
                                }
                            }
                        }
                        break;
                }
                // destroy is handled outside the switch. It jumps straight to the end step with
                // frame 0, without NextStep, so the end block below runs in this same call.
                if (step == Step.destroy)
                {
                    // In Mission mode the player is healed to full.
                    if (gamemode == GameMode.Mission) player.hitpoints = player.GetMaxHP();
                    Sound.soundvolumemult = 1;
                    Sound.Play("lightning", 1, -1);
                    Sound.Play("flame", 1, -1);
                    Sound.Play("demondeath", 1, 0);
                    Sound.Play("demondeath", 1, -1);
                    player.stunframes = 0;
                    player.invincibilityframes = 0;
                    player.stunpar = 0;
                    player.stuntype = -1;
                    foreach (Particle3D p in tentacles) p.delete = true;
                    for (int i = 0; i < 90; i++)
                    {
                        Color c = new Color(255, 0, 0, (byte)rand.Next(50, 155));
                        new Particle(new Vector2(rand.Next(0, screenwidth), cameray + screenheight), new Vector2(0, RandUnit() * -3), 12, 3 + (float)rand.NextDouble() * 3, 3 + (float)rand.NextDouble() * 3, c, Color.TransparentBlack, 0, rand.Next(180, 440), new Vector2(1, 1), new Vector2(1, 1), 0, 5);
                    }
                    for (int i = 0; i < 30; i++)
                    {
                        Color c = new Color(255, 0, (byte)rand.Next(0, 255), (byte)rand.Next(200, 255));
                        float angle = RandAngle();
                        new Particle(player.positioncenter(), AngleToVector(angle) * ((float)rand.NextDouble() * 2 + 1.5f), 12, 2 + (float)rand.NextDouble() * 2, 3, c, new Color(0, 0, 0, 1), 0, rand.Next(300, 440), new Vector2(1, 1), new Vector2(1, 0), angle, 4);
                    }
                    ScreenFlash(1f, 30);
                    new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(1, 0, 0, 0.5f), Color.TransparentBlack, 0, 120, 4).FullScreenParticle();
                    silhouettepercent = 0;
                    hixantpercent = 0;
                    step = Step.end;
                    frame = 0;
                    // Every living enemy is killed.
                    foreach (Enemy e in enemies)
                        if (!e.dead)
                        {
                            e.hitpoints = 0;
                            e.Death();
                        }
                    player.SetPlayerAnim(0);
                    if (gamemode != GameMode.Mission)
                    {
                        player.invincibilityframes = 400;
                        player.noinvinceffect = true;
                    }
                    // The background is reset to a flat grey sky with noise textures, and all
                    // foreground particle, shape and line lists are emptied.
                    bg.backgroundType = BackgroundType.Sky;
                    bg.bgcurve = BackgroundCurveType.Flat;
                    bg.circuitcolor = Color.Black;
                    bg.circuitcolor2 = Color.Black;
                    bg.bgcolor1 = new Color(128, 128, 128);
                    bg.bgcolor2 = new Color(128, 128, 128);
                    bg.bgeffect = 0;
                    bg.backgroundtex1 = noisebig;
                    bg.backgroundtex2 = noisebig;
                    bg.fgeffect = new List<int>();
                    bg.fgparticles.Clear();
                    bg.fgshapes.Clear();
                    bg.fglines.Clear();
                    bg.bg10data = new ShapeData();
                    bg.bg11data = new ShapeData[0];
                    bg.bg12data = new ShapeData[0];
                    if (gamemode != GameMode.Mission)
                    {
                        bg.fgtype = ForegroundType.Noise;
                        bg.fgtypecolor = 0;
                    }
                    // A cutscene starts only in Mission mode outside marathon mode.
                    if (gamemode == GameMode.Mission && !marathonmode)
                    {
                        Cutscene.StartCutscene("Exgal");
                    }
                }
                // The flag is set true on every call, which overrides the false set in the death
                // step. Only the end step turns it off again.
                Enemy.hixantExists = true;
                if (step == Step.end)
                {
                    // This runs in the call that performed destroy, because frame was set to 0
                    // after the increment. In Endless mode every enemy in a 100000 radius is hit
                    // for 65530, the player gets 450 invincibility frames and the next wave is set
                    // 2 enemies away. All portals and their particles are marked for deletion, and
                    // weapon slots 0 to 2 are cleared.
                    if (frame == 0)
                    {
                        if (gamemode == GameMode.Endless)
                        {
                            CollisionRadiusEnemy(position, 100000, 65530, NewShotID(), new int[] { }, true, 0, Vector2.Zero);
                            player.invincibilityframes = 450;
                            enemiesuntilnextwave = 2;
                        }
                        foreach (DimensionalPortal p in portal)
                        {
                            p.delete = true;
                            p.particle.delete = true;
                        }
                        for (int i = 0; i < 3; i++)
                            player.SetPlayerWeapon(i, -1, -1);

                    }
                    Enemy.hixantExists = false;
                    // The end step lasts 400 frames, after which this object is marked for
                    // deletion.
                    percent = (float)frame / 400;
                    if (percent >= 1)
                    {
                        delete = true;
                    }
                    // The player is drawn below enemies in every step except the end step.
                    player.drawbelowenemies = false;
                }
                else player.drawbelowenemies = true;
                #endregion

                #region portal
                // Each portal shows this frame's render target and follows the shared position,
                // radius and counter-rotated spell-circle angle, offset by -90 degrees.
                // SetVertices is called after these values are set so the quad uses them.
                for (int i = 0; i < portal.Count(); i++)
                {
                    portal[i].particle.texture = target.GetTexture();
                    portal[i].position = position;
                    portal[i].scale = new Vector2(portalradius);
                    portal[i].rotation = -spellcircleangle - MathHelper.ToRadians(90);
                    portal[i].SetVertices();
                }
                #endregion

                #region enemy manipulation
                // Before the end step, GehligrukaiShield enemies are killed. Other non-Exgal
                // enemies within 250 of the player's centre are pushed along AngleTo from the
                // player's centre by 100/max(d-50, 1). For example, d = 150 gives 1 per frame, d =
                // 60 gives 10, and 100 is the most possible, reached at d of 51 or less.
                if (step != Step.end)
                {
                    for (int i = 0; i < enemies.Count(); i++)
                        if (enemies[i] is GehligrukaiShield && !enemies[i].dead)
                        {
                            enemies[i].hitpoints = 0;
                            enemies[i].Death();
                        }
                    for (int i = 0; i < enemies.Count(); i++)
                        if (!(enemies[i] is Exgal))
                            if (DistanceSq(enemies[i].position, player.positioncenter()) < 250 * 250)
                                enemies[i].position += AngleToVector(AngleTo(player.positioncenter(), enemies[i].position)) * (100 / Math.Max(Distance(player.positioncenter(), enemies[i].position) - 50, 1));
                }
                // Each portal's scroll is reset to follow cameray on every call, and its scroll
                // frame is set to 0.
                foreach (DimensionalPortal p in portal)
                {
                    p.scrollframe = 0;
                    p.scroll = new Vector2(0, cameray);
                }
                #endregion
            }
        }
    }
}
