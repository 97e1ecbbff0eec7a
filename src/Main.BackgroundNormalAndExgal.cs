/*
 * Animates and draws the layered game background: a shader-driven back layer, a tiled pattern
 * layer, and foreground lines, shapes and particles, plus an alternative spinning-icosahedron
 * background. UpdateBackgroundsNormal runs once per frame and advances shared state on `bg`:
 * scroll offsets, the pattern timer and the fglines, fgshapes and fgparticles lists. The three
 * Draw methods then read that state in order: DrawBackgroundBackNormal, then DrawBackgroundNormal,
 * then DrawBackgroundFrontNormal. The Exgal variant reuses the same update and adds a 60-vertex
 * mesh that is rebuilt every frame. While the mission or endless start screen is showing, the
 * effects are slowed, muted or hidden.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Advances every background animation by one frame. `firstframe` skips the intro slowdown
        /// for this call only. New lines, shapes and particles are spawned according to the codes
        /// in bg.fgeffect, and each list is then updated and pruned.
        /// </summary>
        void UpdateBackgroundsNormal(bool firstframe)
        {
            // Frame counter behind every `bgframe % n` spawn rate below and behind the Exgal
            // rotation angles.
            bgframe++;

            float speedmultiplier = 1;
            if (GetGraphicMode() == GraphicMode.Simple)
                speedmultiplier = 0.5f;
            if (GetGraphicMode() == GraphicMode.Ugly)
                speedmultiplier = 0.15f;
            // The intro speed of 0.3 replaces the mode multiplier rather than scaling it, so
            // Simple and Ugly modes also run at 0.3 while the intro is showing.
            if (!firstframe)
                if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
                    if (!missionStartScreen.IsDone())
                        speedmultiplier = 0.3f;

            // Shadow backgrounds scroll at half the chosen rate, for example 0.5 in Simple mode
            // becomes 0.25.
            if (bg.backgroundType == BackgroundType.Shadow)
                speedmultiplier /= 2;
                
            // Each offset moves by effect speed × 0.003 × multiplier per frame. For example,
            // bgeffectx1 = 2 in Simple mode gives 2 × 0.003 × 0.5 = 0.003 per frame.
            bg.bgoffsetx += bg.bgeffectx1 * 0.003f * speedmultiplier;
            bg.bgoffsety += bg.bgeffecty1 * 0.003f * speedmultiplier;
            bg.bgoffsetx2 += bg.bgeffectx2 * 0.003f * speedmultiplier;
            bg.bgoffsety2 += bg.bgeffecty2 * 0.003f * speedmultiplier;
            // For shader effects 0–3, horizontal camera motion also shifts the texture, so the
            // back layer has a parallax feel.
            if (bg.bgeffect == 0 || bg.bgeffect == 1 || bg.bgeffect == 2 || bg.bgeffect == 3)
            {
                bg.bgoffsetx += cameramove * 0.0009f;
                bg.bgoffsetx2 += cameramove * 0.0009f;
            }
            // Offsets are wrapped only when they go negative, by adding 2048. Positive growth is
            // left unbounded.
            if (bg.bgoffsetx < 0)
                bg.bgoffsetx += 2048;
            if (bg.bgoffsety < 0)
                bg.bgoffsety += 2048;
            if (bg.bgoffsetx2 < 0)
                bg.bgoffsetx2 += 2048;
            if (bg.bgoffsety2 < 0)
                bg.bgoffsety2 += 2048;
            // Every second frame, one line is spawned per enabled edge code. Code 0 enters from
            // the left moving right, 1 from the top moving down, 2 from the right moving left and
            // 3 from the bottom moving up. Speed is linespeed × 5–15 and alpha is 100–199.
            if (bgframe % 2 == 0)
            {
                if (bg.fgeffect.Contains(0))
                    bg.fglines.Add(new BGLine(new Vector2(0, rand.Next(0, screenheight)), new Vector2(bg.linespeed, 0) * ((float)rand.NextDouble() * 10 + 5), new Color(bg.particlecolor, (byte)rand.Next(100, 200)), true));
                if (bg.fgeffect.Contains(1))
                    bg.fglines.Add(new BGLine(new Vector2(rand.Next(0, screenwidth), 0), new Vector2(0, bg.linespeed) * ((float)rand.NextDouble() * 10 + 5), new Color(bg.particlecolor, (byte)rand.Next(100, 200)), true));
                if (bg.fgeffect.Contains(2))
                    bg.fglines.Add(new BGLine(new Vector2(screenwidth, rand.Next(0, screenheight)), new Vector2(-bg.linespeed, 0) * ((float)rand.NextDouble() * 10 + 5), new Color(bg.particlecolor, (byte)rand.Next(100, 200)), true));
                if (bg.fgeffect.Contains(3))
                    bg.fglines.Add(new BGLine(new Vector2(rand.Next(0, screenwidth), screenheight), new Vector2(0, -bg.linespeed) * ((float)rand.NextDouble() * 10 + 5), new Color(bg.particlecolor, (byte)rand.Next(100, 200)), true));
            }
            // Code 4 fires a particle from screen centre in a random direction every third frame,
            // at speed 5–9.
            if (bg.fgeffect.Contains(4) && bgframe % 3 == 0)
            {
                float angle = RandAngle();
                bg.fgparticles.Add(new MenuParticle(new Vector2(screenwidth / 2, screenheight / 2), AngleToVector(angle) * rand.Next(5, 10), 5, 1, 1, Color.TransparentBlack, bg.particlecolor, 0, 60, new Vector2(1, 0.3f), new Vector2(2, 0), angle, 1));
            }
            if (bg.fgeffect.Contains(5))
            {
                // Code 5 picks x up to 40 px beyond either screen side. Its horizontal velocity is
                // the distance from centre / 40, so particles fan outward, for example x = 0 on an
                // 800-wide screen gives −10.
                float bgparticle1x = rand.Next(-40, screenwidth + 40);
                int bgparticle1y = 1;
                // Alternates each frame between spawning 30 px above centre moving up and 30 px
                // below centre moving down.
                if (bgframe % 2 == 0)
                    bgparticle1y = -1;

                bg.fgparticles.Add(new MenuParticle(new Vector2(bgparticle1x, screenheight / 2 - bgparticle1y * 30), new Vector2((bgparticle1x - screenwidth / 2) / 40, 2.5f * bgparticle1y), 5, 1, 1, Color.TransparentBlack, Color.Lerp(bg.particlecolor, Color.White, 0.25f), 0, 140, new Vector2(1f, 0.1f), new Vector2(3, 0.1f), 0, 1));
            }
            if (bg.fgeffect.Contains(7))
            {
                for (int i = 0; i < 2; i++)
                {
                    Vector2 v = new Vector2(rand.Next(-50, screenwidth + 50), rand.Next(-50, screenheight + 50));
                    // Code 7 spawns two particles per frame whose velocity points away from screen
                    // centre, at 1/50 of their distance from it.
                    bg.fgparticles.Add(new MenuParticle(v, (v - new Vector2(screenwidth / 2, screenheight / 2)) / 50, 5, 0, 0.5f, bg.particlecolor, Color.TransparentBlack, 0, 60, Vector2.One, Vector2.One, 0, 0.5f));
                }
            }
            if (bg.fgeffect.Contains(8))
            {
                // Code 8 spawns stationary particles with a random scale from 0 up to 0.8.
                float scale = (float)rand.NextDouble() * 0.8f;
                Vector2 v = new Vector2(rand.Next(-50, screenwidth + 50), rand.Next(-50, screenheight + 50));
                bg.fgparticles.Add(new MenuParticle(v, Vector2.Zero, 5, scale, scale, bg.particlecolor, bg.particlecolor, 0, 120, new Vector2(0, 0.7f), new Vector2(0.7f, 0), 0, scale));
            }
            if (bg.fgeffect.Contains(9))
            {
                // Code 9 uses a scale of 0.2–0.8 and a random upward drift of up to 2 px per
                // frame.
                float scale = (float)rand.NextDouble() * 0.6f + 0.2f;
                Vector2 scaledelta = new Vector2((float)rand.NextDouble() * scale, (float)rand.NextDouble() * scale);
                Vector2 v = new Vector2(rand.Next(-50, screenwidth + 50), rand.Next(-50, screenheight + 50));
                bg.fgparticles.Add(new MenuParticle(v, new Vector2(0, -(float)rand.NextDouble() * 2), 5, scale, scale, bg.particlecolor, Color.Black, 0, 120, scaledelta, scaledelta, 0, scale));
            }
            // The frequency > 0 check keeps the modulo below from dividing by zero when code 10 is
            // configured with no rate.
            if (bg.fgeffect.Contains(10) && bg.bg10data.frequency > 0)
            {
                if (bgframe % bg.bg10data.frequency == 0)
                {
                    Vector2 v = new Vector2(rand.Next(0, screenwidth), rand.Next(-50, screenheight + 50));
                    // Sizes are base ± spread, where rand.Next's upper bound is exclusive.
                    // Lifetime falls between half of `time` and `time`.
                    bg.fgshapes.Add(new BGShape(v, bg.bg10data.speed, Color.Lerp(bg.particlecolor, Color.White, (float)rand.NextDouble()), RandAngle(), bg.bg10data.angleadd, bg.bg10data.sizes1 + rand.Next(-(int)bg.bg10data.sizes2, (int)bg.bg10data.sizes2), bg.bg10data.sizef1 + rand.Next(-(int)bg.bg10data.sizef2, (int)bg.bg10data.sizef2), rand.Next((int)bg.bg10data.time / 2, (int)bg.bg10data.time), (int)bg.bg10data.shape));
                }
            }
            if (bg.fgeffect.Contains(11))
            {
                for (int i = 0; i < bg.bg11data.Length - 1; i++)
                {
                    // Code 11 emitters follow the camera at half speed and wrap within the screen,
                    // so they keep a fixed on-screen density.
                    bg.bg11data[i].position.X += cameramove / 2;
                    if (bg.bg11data[i].position.X < 0)
                        bg.bg11data[i].position.X += screenwidth;
                    if (bg.bg11data[i].position.X >= screenwidth)
                        bg.bg11data[i].position.X -= screenwidth;
                    bg.bg11data[i].position.Y += cameramovey / 2;
                    if (bg.bg11data[i].position.Y < 0)
                        bg.bg11data[i].position.Y += screenheight;
                    if (bg.bg11data[i].position.Y >= screenheight)
                        bg.bg11data[i].position.Y -= screenheight;
                    // Each emitter spawns on its own period, and its shapes live for 80–100% of
                    // its `time`.
                    if (bgframe % bg.bg11data[i].frequency == 0)
                    {
                        bg.fgshapes.Add(new BGShape(bg.bg11data[i].position, bg.bg11data[i].speed, Color.Lerp(bg.particlecolor, Color.White, (float)rand.NextDouble()/2), bg.bg11data[i].angle, bg.bg11data[i].angleadd, bg.bg11data[i].sizes1 + rand.Next(-(int)bg.bg11data[i].sizes2, (int)bg.bg11data[i].sizes2), bg.bg11data[i].sizef1 + rand.Next(-(int)bg.bg11data[i].sizef2, (int)bg.bg11data[i].sizef2), rand.Next((int)(bg.bg11data[i].time * 0.8), (int)bg.bg11data[i].time), (int)bg.bg11data[i].shape));
                    }
                }
            }
            if (bg.fgeffect.Contains(12))
            {
                for (int i = 0; i < bg.bg12data.Length - 1; i++)
                {
                    bg.bg12data[i].position.X += cameramove / 2;
                    bg.bg12data[i].position.Y += cameramovey / 2;
                    // Unlike code 11, code 12 emitters also drift by their own speed before
                    // wrapping.
                    bg.bg12data[i].position += bg.bg12data[i].speed;
                    if (bg.bg12data[i].position.X < 0)
                        bg.bg12data[i].position.X += screenwidth;
                    if (bg.bg12data[i].position.X >= screenwidth)
                        bg.bg12data[i].position.X -= screenwidth;
                    if (bg.bg12data[i].position.Y < 0)
                        bg.bg12data[i].position.Y += screenheight;
                    if (bg.bg12data[i].position.Y >= screenheight)
                        bg.bg12data[i].position.Y -= screenheight;
                    if (bgframe % bg.bg12data[i].frequency == 0)
                    {
                        // The velocity is the emitter's facing × `time` plus the emitter's drift,
                        // so particles inherit its motion. Here sizes2 serves as the particle
                        // lifetime.
                        bg.fgparticles.Add(new MenuParticle(new Vector2(bg.bg12data[i].position.X, bg.bg12data[i].position.Y), AngleToVector(bg.bg12data[i].angle) * bg.bg12data[i].time + bg.bg12data[i].speed, 5, bg.bg12data[i].sizes1, bg.bg12data[i].sizes1, (Color.Black), new Color(Color.Lerp(bg.particlecolor, Color.White, 0.25f), 0.5f), 0, (int)bg.bg12data[i].sizes2, new Vector2(1, 1), new Vector2(bg.bg12data[i].sizef1, bg.bg12data[i].sizef2), bg.bg12data[i].angle, 0.5f, true));
                        // The facing only advances when a particle is emitted, so successive
                        // particles step round in angleadd increments.
                        bg.bg12data[i].angle += bg.bg12data[i].angleadd;
                    }
                }
            }
            if (bg.fgeffect.Contains(13))
            {
                float scale = (float)rand.NextDouble() * 0.4f;
                Vector2 v = new Vector2(rand.Next(-50, screenwidth + 50), rand.Next(-50, screenheight + 50));
                // Code 13 particles drift slowly left at a speed equal to their scale, with a
                // fixed 45° rotation argument.
                bg.fgparticles.Add(new MenuParticle(v, new Vector2(-scale, 0), 5, 0, scale + 0.2f, bg.particlecolor, bg.particlecolor, RandUnit(), 120, Vector2.One, Vector2.Zero, MathHelper.Pi / 4, scale * 3, true));
            }

            // Iterating backwards lets RemoveAt drop expired items without skipping the element
            // that shifts into the freed index.
            for (int i = bg.fglines.Count() - 1; i >= 0; --i)
                if (bg.fglines[i].Update() == false)
                    bg.fglines.RemoveAt(i);
            for (int i = bg.fgshapes.Count() - 1; i >= 0; --i)
                if (bg.fgshapes[i].Update() == false)
                    bg.fgshapes.RemoveAt(i);
            for (int i = bg.fgparticles.Count - 1; i >= 0; --i)
            {
                MenuParticle mp = bg.fgparticles[i];
                mp.Update();
                if (mp.loop)
                    mp.position.X = (mp.position.X + screenwidth) % screenwidth;
                if (mp.delete)
                    bg.fgparticles.RemoveAt(i);
            }
            // The timer cycles 0–319. DrawBackgroundNormal and shader effect 5 both read it as one
            // 320-step loop.
            bg.bgpatternscrolltimer++;
            if (bg.bgpatternscrolltimer >= 320)
                bg.bgpatternscrolltimer = 0;
            
        }
        /// <summary>
        /// Draws the full-screen back layer. When bg.bgeffect ≥ 0 it is drawn through that shader,
        /// and the terrain tint depends on the fade and the intro state.
        /// </summary>
        void DrawBackgroundBackNormal()
        {
            float dynamicTerrainWidthMultiplier = 1;
            if (bg.bgeffect >= 0)
            {
                bgfx[bg.bgeffect].Parameters["xspeed"].SetValue(bg.bgoffsetx);
                // When the back texture is the gradient, the camera's vertical position is fed to
                // the shader instead of moving the tiles, which stay at y = 0 in the TileImage
                // call.
                bgfx[bg.bgeffect].Parameters["yspeed"].SetValue(bg.bgoffsety + (bg.backgroundtex1 == Main.gradient ? cameray / 2f / screenwidth : 0));

                if (bg.bgeffect == 1 || bg.bgeffect == 2 || bg.bgeffect == 3 || bg.bgeffect == 4)
                    bgfx[bg.bgeffect].Parameters["color2"].SetValue(bg.bgcolor1.ToVector3());
                if (bg.bgeffect == 4)
                {
                    bgfx[bg.bgeffect].Parameters["xspeed2"].SetValue(bg.bgoffsetx2);
                    bgfx[bg.bgeffect].Parameters["yspeed2"].SetValue(bg.bgoffsety2);
                    // Effect 4 scrolls its second layer through xspeed2/yspeed2, so the multiplier
                    // zeroes that offset out of the tile placement below.
                    dynamicTerrainWidthMultiplier = 0;
                }
                if (bg.bgeffect == 5)
                {
                    // Passes the pattern timer as 0 to about 0.997 (319/320).
                    bgfx[bg.bgeffect].Parameters["anim"].SetValue(bg.bgpatternscrolltimer / 320.0f);
                }

            }
            Color terraincolor = bg.bgcolor2;
            if (terrainfadepercent != 1)
            {
                // The terrain tint is blended toward white by 1 − |fade|. For example, fade 0.25
                // gives 75% white. The sign of the fade is ignored.
                terraincolor = Color.Lerp(terraincolor, Color.White, 1 - System.Math.Abs(terrainfadepercent));
            }
            terraincolor.A = 255;
            if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
            {
                // During the start screen the terrain is tinted by mode: cyan for endless, magenta
                // for hard missions, blue otherwise.
                if (!missionStartScreen.IsDone())
                {
                    if (gamemode == GameMode.Endless)
                    {
                        terraincolor = new Color(0, 255, 255);
                    }
                    else
                    {
                        if (hardmode)
                        {
                            terraincolor = new Color(255, 0, 255);
                        }
                        else
                        {
                            terraincolor = new Color(0, 0, 255);
                        }
                    }
                }
            }
            // Without a shader effect the back layer is drawn black, except during the intro where
            // the tints above apply.
            if (bg.bgeffect < 0 && (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone()))
                terraincolor = Color.Black;
                
            // Immediate sort mode submits each sprite as it is drawn, so the shader pass begun
            // below applies to the tiles.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);

            device.Clear(ClearOptions.Target, Color.TransparentBlack, 1, 0);

            // Binds the second background texture to sampler slot 1 before the pass begins.
            device.Textures[1] = bg.backgroundtex2;

            // During the intro, effect 3's shader is skipped. The matching End block uses the same
            // condition, so Begin and End always pair.
            if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone() || bg.bgeffect != 3)
            {
                if (bg.bgeffect >= 0)
                {
                    bgfx[bg.bgeffect].Begin();
                    bgfx[bg.bgeffect].CurrentTechnique.Passes[0].Begin();
                }
            }

            float tempcamera = camera2;

            // Curved backgrounds other than Sky do not scroll horizontally with the camera.
            if (GetBGCurve(bg.BGCurve()) != 0 && bg.backgroundType != BackgroundType.Sky)
                tempcamera = 0;

            // Tiles are screenwidth-square and start one screen to the left. For example, width
            // 800, camera 1000 and no offset give x = 200 − 800 = −600. Vertically they are
            // centred by (screenheight − screenwidth)/2 and move at half the camera's speed.
            TileImage(bg.backgroundtex1, new Vector2((tempcamera + bg.bgoffsetx2 * screenwidth *  dynamicTerrainWidthMultiplier) % screenwidth - screenwidth, (bg.backgroundtex1 == gradient ? 0 : (-bg.bgoffsety2 * screenwidth * dynamicTerrainWidthMultiplier - cameray / 2f) % screenwidth + (screenheight - screenwidth) / 2)), new Vector2(screenwidth, screenwidth), null, terraincolor, 2, 3, false, 1f);

            if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone() || bg.bgeffect != 3)
            {
                if (bg.bgeffect >= 0)
                {
                    bgfx[bg.bgeffect].CurrentTechnique.Passes[0].End();
                    bgfx[bg.bgeffect].End();
                }
            }

            spriteBatch.End();
        }
        /// <summary>
        /// Draws the one or two 80-px pattern layers, then the foreground lines and shapes. The
        /// particles are drawn later by DrawBackgroundFrontNormal.
        /// </summary>
        void DrawBackgroundNormal()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

            Color partcolor1;
            // The pattern is drawn black for effects 1 and 3, for no effect, and during the start
            // screen. Otherwise it uses bgcolor1.
            if (bg.bgeffect == 1 || bg.bgeffect == 3 || bg.bgeffect < 0)
            {
                partcolor1 = Color.Black;
            }
            else
            {
                if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
                {
                    if (!missionStartScreen.IsDone())
                    {
                        partcolor1 = Color.Black;
                    }
                    else
                    {
                        partcolor1 = bg.bgcolor1;
                    }
                }
                else
                {
                    partcolor1 = bg.bgcolor1;
                }
            }

            if (bg.bgpattern2 >= 0)
                partcolor1.A = 220;
            int xoffset;
            int yoffset;
            // Scroll codes pick a direction. 1, 2 and 8 move x with the timer, and 4, 5 and 6 move
            // x against it. In the next switch, 2, 3 and 4 move y with the timer, and 6, 7 and 8
            // move y against it.
            switch (bg.bgpatternscroll)
            {
                case 1:
                    xoffset = bg.bgpatternscrolltimer;
                    break;
                case 2:
                    xoffset = bg.bgpatternscrolltimer;
                    break;
                case 4:
                    xoffset = 320 - bg.bgpatternscrolltimer;
                    break;
                case 5:
                    xoffset = 320 - bg.bgpatternscrolltimer;
                    break;
                case 6:
                    xoffset = 320 - bg.bgpatternscrolltimer;
                    break;
                case 8:
                    xoffset = bg.bgpatternscrolltimer;
                    break;
                default:
                    xoffset = 0;
                    break;
            }
            switch (bg.bgpatternscroll)
            {
                case 2:
                    yoffset = bg.bgpatternscrolltimer;
                    break;
                case 3:
                    yoffset = bg.bgpatternscrolltimer;
                    break;
                case 4:
                    yoffset = bg.bgpatternscrolltimer;
                    break;
                case 5:
                    yoffset = 0;
                    break;

            case 6:
                yoffset = 320 - bg.bgpatternscrolltimer;
                break;
            case 7:
                yoffset = 320 - bg.bgpatternscrolltimer;
                break;
            case 8:
                yoffset = 320 - bg.bgpatternscrolltimer;
                break;
            default:
                yoffset = 0;
                    break;
            }
            // When both patterns are identical, the first layer is shifted so the two copies do
            // not line up exactly.
            if (bg.bgpattern2 == bg.bgpattern1)
            {
                xoffset += brickheight;
                yoffset += 200;
            }
            // Brings the offsets into one 80-px tile period. For example, timer 250 under code 4
            // gives x = (70/2) % 80 = 35. The y offset moves at half the x rate.
            xoffset = (xoffset / 2) % 80;
            yoffset = (yoffset / 4) % 80;

            float tempcamera = camera2;
            // For curved, non-planet backgrounds the camera is doubled and wrapped to half a
            // screen, so the pattern scrolls faster but stays bounded.
            if (GetBGCurve(bg.BGCurve()) != 0 && bg.BGCurve() != BackgroundCurveType.Planet)
                tempcamera = (camera2 * 2 + playwidth) % (screenwidth / 2);
            
            // The pattern index addresses a 10-column atlas of 80-px cells. Pattern 23 reads from
            // (240, 160). Only this first layer gets the scroll offsets.
            TileImage(background2, new Vector2(tempcamera - screenwidth - xoffset, -(cameray % 160) / 2f - yoffset), Vector2.One * 80, new Rectangle(80 * (bg.bgpattern1 % 10), 80 * (bg.bgpattern1 / 10), 80, 80), partcolor1, 21, 10, false, Math.Abs(terrainfadepercent));
            if (bg.bgpattern2 >= 0)
            {
                TileImage(background2, new Vector2(tempcamera - screenwidth, -(cameray % 160) / 2f), Vector2.One * 80, new Rectangle(80 * (bg.bgpattern2 % 10), 80 * (bg.bgpattern2 / 10), 80, 80), partcolor1, 21, 10, false, Math.Abs(terrainfadepercent));
            }

            // Lines and shapes are hidden in Ugly mode, during the intro, and when no effect is
            // set.
            if (GetGraphicMode() != GraphicMode.Ugly)
            {
                if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone())
                {
                    if (bg.bgeffect >= 0)
                    {
                        for (int i = 0; i < bg.fglines.Count(); i++)
                            bg.fglines[i].Draw(spriteBatch, hexagon);
                        for (int i = 0; i < bg.fgshapes.Count(); i++)
                            bg.fgshapes[i].Draw(spriteBatch, hexagon);
                    }

                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the foreground particles on top with additive blending, under the same intro,
        /// effect and graphics-mode conditions as the lines.
        /// </summary>
        void DrawBackgroundFrontNormal()
        {
            if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone())
            {
                if (bg.bgeffect >= 0 && GetGraphicMode() != GraphicMode.Ugly)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    foreach (MenuParticle m in bg.fgparticles)
                    {
                        // Simple mode halves particle opacity, since A / 512 is at most about 0.5.
                        // Source cells are 64 px wide, inset by 1 to 62 px, and drawn around their
                        // centre.
                        if (GetGraphicMode() == GraphicMode.Simple)
                            spriteBatch.Draw(particlegraphics, m.position, new Rectangle(m.graphic * 64 + 1, 1, 62, 62), new Color(m.color, m.color.A / 512.0f), m.angle, new Vector2(32, 32), m.scale, SpriteEffects.None, 0);
                        else
                            spriteBatch.Draw(particlegraphics, m.position, new Rectangle(m.graphic * 64 + 1, 1, 62, 62), m.color, m.angle, new Vector2(32, 32), m.scale, SpriteEffects.None, 0);
                    }
                    spriteBatch.End();
                }
            }
        }
        
        /// <summary>
        /// Runs the normal update, then rebuilds the 60 vertices of a rotating, coloured
        /// icosahedron in exgalBG. Nothing beyond the normal update happens when exgalBG is null.
        /// </summary>
        void UpdateBackgroundsExgal(bool firstframe)
        {
            UpdateBackgroundsNormal(firstframe);
            if (exgalBG == null)
                return;
            // X² + Z² = 1, so the twelve vertices below lie on the unit sphere.
            float X = 0.5257311f, Z = 0.8506508f;
            // A fixed seed makes the twenty face colours come out the same every frame. This local
            // also hides the shared `rand` within this method.
            Random rand = new System.Random(0);
            // The vertex and face tables are built once and kept in shared fields.
            if (vdata == null)
            {
                vdata = new float[12, 3] { 
                { -X, 0, Z }, { X, 0, Z }, { -X, 0, -Z }, { X, 0, -Z }, 
                { 0, Z, X }, { 0, Z, -X }, { 0, -Z, X }, { 0, -Z, -X }, 
                { Z, X, 0 }, { -Z, X, 0 }, { Z, -X, 0 }, { -Z, -X, 0 } 
                };
                tindices = new int[20, 3] { 
                    { 0,4,1 }, { 0,9,4 }, { 9,5,4 }, { 4,5,8 }, { 4,8,1 },    
                    { 8,10,1 }, { 8,3,10 }, { 5,3,8 }, { 5,2,3 }, { 2,7,3 },    
                    { 7,10,3 }, { 7,6,10 }, { 7,11,6 }, { 11,0,6 }, { 0,1,6 }, 
                    { 6,1,10 }, { 9,0,11 }, { 9,11,2 }, { 9,2,5 }, { 7,2,11 } 
                };
            }
            for (int i = 0; i < 20; i++)
            {
                // Each face gets one fully saturated random hue shared by its three corners.
                Color col = HSV((float)rand.NextDouble(), 1, 1, 1);
                for (int j = 0; j < 3; j++)
                {
                    Vector3 V = new Vector3(vdata[tindices[i, j], 0], vdata[tindices[i, j], 1], vdata[tindices[i, j], 2]);
                    Vector2 temp = new Vector2(V.Z, V.Y);
                    // Three successive planar rotations at different frame rates tumble the shape.
                    // The last one also turns with cameraunlimited.
                    temp = RotateVectorAroundPoint(temp, Vector2.Zero, (bgframe) / 190.0f);
                    V.Z = temp.X;
                    V.Y = temp.Y;
                    temp = new Vector2(V.X, V.Y);
                    temp = RotateVectorAroundPoint(temp, Vector2.Zero, (bgframe) / 224.0f);
                    V.X = temp.X;
                    V.Y = temp.Y;
                    temp = new Vector2(V.Z, V.X);
                    temp = RotateVectorAroundPoint(temp, Vector2.Zero, (bgframe) / -324.0f + cameraunlimited / 400.0f);
                    V.Z = temp.X;
                    V.X = temp.Y;
                    //camera modification
                    if (bg.BGCurve() != BackgroundCurveType.Double || GetGraphicMode() == GraphicMode.Ugly)
                    {
                        temp = new Vector2(V.Z, V.Y);
                        temp = RotateVectorAroundPoint(temp, Vector2.Zero, cameray / -200.0f);
                        V.Z = temp.X;
                        V.Y = temp.Y;
                    }
                    //end of camera modification
                    exgalBG.SetVertex(i * 3 + j, V * new Vector3(600, 600, 1) + new Vector3(400, 300 + cameray, 0), col, (AngleToVector(j * MathHelper.ToRadians(120)) * 150 + new Vector2(0, i * 40 % 1024)));
                }
            }
        }
        void DrawBackgroundBackExgal()
        {
            device.Clear(ClearOptions.Target, Color.Black, 1, 0);
        }
        void DrawBackgroundBackAngel()
        {
            device.Clear(ClearOptions.Target, Color.Black, 1, 0);
        }
        /// <summary>
        /// Sets the time and colour parameters for the Exgal shader, draws the mesh, then draws
        /// lines and shapes under the same conditions as DrawBackgroundNormal. bgcolor2 feeds the
        /// bgcolor1 parameter and bgcolor1 feeds bgcolor2.
        /// </summary>
        void DrawBackgroundExgal()
        {
            // The offset grows by 1 every 900 frames.
            exgalEffect.Parameters["offset"].SetValue(bgframe / 900.0f);
            exgalEffect.Parameters["bgcolor1"].SetValue(bg.bgcolor2.ToVector3());
            exgalEffect.Parameters["bgcolor2"].SetValue(bg.bgcolor1.ToVector3());
            if (exgalBG != null)
            {
                exgalBG.texture = bg.backgroundtex1;
                exgalBG.blendmode = SpriteBlendMode.AlphaBlend;
                exgalBG.Draw(Main.exgalEffect, cameramatrix, spriteBatch, Vector2.Zero);
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
            
            if (GetGraphicMode() != GraphicMode.Ugly)
            {
                if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone())
                {
                    if (bg.bgeffect >= 0)
                    {
                        for (int i = 0; i < bg.fglines.Count(); i++)
                            bg.fglines[i].Draw(spriteBatch, hexagon);
                        for (int i = 0; i < bg.fgshapes.Count(); i++)
                            bg.fgshapes[i].Draw(spriteBatch, hexagon);
                    }

                }
            }
            spriteBatch.End();
        }
    }
}
