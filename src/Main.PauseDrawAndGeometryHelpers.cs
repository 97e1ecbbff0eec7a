/*
 * Renders the pause screen into an off-screen render target and supplies static helpers for the
 * rest of Main. PauseDrawLoop draws the menu, any open overlay, text in two passes, a border
 * strip, and animated page arrows with labels into pausetarget. It then switches rendering back to
 * maintarget. Most other helpers either compute values with no side effects (wrapping,
 * sprite-sheet rectangles, terrain angles, line and shape math, colors) or store their arguments
 * in static fields of Main. The query methods at the end choose graphics mode, contrast and level
 * flipping from the current game mode, edit page, replay and cheat state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws the whole pause screen into pausetarget using several separate spriteBatch
        /// Begin/End passes, then restores maintarget at the end.
        /// </summary>
        public void PauseDrawLoop()
        {
            // The batch is Deferred, so sprites are only submitted at End. Setting the render
            // target after Begin therefore still sends this batch to pausetarget.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

            device.SetRenderTarget(0, pausetarget);
            // Clears only the color buffer (ClearOptions.Target) to transparent black; depth and
            // stencil are left untouched.
            device.Clear(ClearOptions.Target, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, 1, 0);

            // The last argument is true only when neither weapon grid and no achievements overlay
            // is open.
            pause.Draw(spriteBatch, device, graphics, groundtexture[0], circuitEffect2, !weapongridboki.active && !weapongridsavant.active && !achievements.active);
            if (weapongridboki.active) { weapongridboki.Draw(spriteBatch, graphics, whitepixel, itemgraphic, font); }
            if (weapongridsavant.active) { weapongridsavant.Draw(spriteBatch, graphics, whitepixel, itemgraphic, font); }
            if (help.active) { help.Draw(spriteBatch, itemgraphic, pauseborder); }

            spriteBatch.End();

            // The first text pass goes through textEffect, with textbg bound to texture slot 1 and
            // the current scroll offset set. The pass at 41 then draws DrawAllStrings(1, 1) with
            // no effect.
            device.Textures[1] = textbg;
            textEffect.Parameters["texturescroll"].SetValue(textscroll);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            font.DrawAllStrings(1, 0);
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();

            // draw pause text
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            font.DrawAllStrings(1, 1);
            spriteBatch.End();

            // Skipped while achievements are shown. The 150-pixel-high additive strip follows the
            // menu's vertical scroll: its top is maxyscroll + menuscroll.Y + 150.
            if (!achievements.active)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                spriteBatch.Draw(pauseborder, new Rectangle(0, PauseMenu.maxyscroll + (int)PauseMenu.menuscroll.Y + 300 - 150, 400, 150), new Rectangle(512, 362, 400, 150), Color.White);
                spriteBatch.End();
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

            // Two passes over the same drawing. Pass 0 is a black shadow offset by (-2, 2), and
            // pass 1 draws the real colors on top of it.
            for (int i = 0; i < 2; i++)
            {
                Color col = Color.White;
                if (i == 0) col = Color.Black;
                Vector2 shadowshift = Vector2.Zero;
                if (i == 0) shadowshift = new Vector2(-2, 2);
                // Each arrow bobs ±3 pixels with sin(scrollarrowpos * 2). The right arrow sits at
                // x 350, and the left one at x 50 is rotated by π around its left-middle origin.
                spriteBatch.Draw(pauseborder, new Vector2((350 + (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3)), 130) + shadowshift, new Rectangle((int)scrollarrowframe * 32, 400, 32, 86), new Color(col, scrollarrowr), 0, new Vector2(0, 86 / 2), 1, SpriteEffects.None, 0);
                // Crossfades into the next of 8 animation frames using the fractional part of
                // scrollarrowframe. At 2.25, frame 2 is drawn at full alpha and frame 3 at 0.25,
                // both times scrollarrowr.
                spriteBatch.Draw(pauseborder, new Vector2((350 + (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3)), 130) + shadowshift, new Rectangle(((int)(scrollarrowframe + 1) % 8) * 32, 400, 32, 86), new Color(col, scrollarrowr * (scrollarrowframe % 1)), 0, new Vector2(0, 86 / 2), 1, SpriteEffects.None, 0);
                // The shadow X offset is mirrored for the rotated left arrow and restored at 64.
                shadowshift.X *= -1;
                spriteBatch.Draw(pauseborder, new Vector2((50 - (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3)), 130) + shadowshift, new Rectangle(((int)(scrollarrowframe + 1) % 8) * 32, 400, 32, 86), new Color(col, scrollarrowl * (scrollarrowframe % 1)), (float)Math.PI, new Vector2(0, 86 / 2), 1, SpriteEffects.None, 0);
                spriteBatch.Draw(pauseborder, new Vector2((50 - (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3)), 130) + shadowshift, new Rectangle((int)scrollarrowframe * 32, 400, 32, 86), new Color(col, scrollarrowl), (float)Math.PI, new Vector2(0, 86 / 2), 1, SpriteEffects.None, 0);
                shadowshift.X *= -1;

                font.UseAltFont(1);
                // Maps the arrow frame to a 0..1 pulse with one cycle every 8 frames; frame 0
                // gives sin(3π/2) = -1, which becomes 0. The pulse drives the green channel of the
                // labels between 0.5 and 1.
                float animeatpercent = (float)Math.Sin((scrollarrowframe + 6) * (float)Math.PI * 2.0 / 8.0) * 0.5f + 0.5f;
                // Each of the three pages gets a label pair. Page 2 has no right label and page 0
                // has no left label; their text stays empty.
                for (int labelpage = 0; labelpage < 3; labelpage++)
                {
                    // menuscroll.X / -250 is the current page position, so each label is brightest
                    // on its own page and fades with distance from it. For example, menuscroll.X =
                    // -250 gives page 1, where labelpage = 1 gets 1.0 and labelpage = 0 or 2 gets
                    // -0.1, which hides them. Halfway between two pages, both labels show at 0.45.
                    float labelalpha = 1 - (Math.Abs(labelpage - (PauseMenu.menuscroll.X / -250))) * 1.1f;
                    if (labelalpha > 0)
                    {
                        string labeltext = "";
                        if (labelpage == 0) labeltext = "options";
                        else if (labelpage == 1) labeltext = "controls";

                        col = new Color(1, (animeatpercent * 0.5f + 0.5f), 0.5f);
                        if (i == 0) col = Color.Black;
                        // The right label is rotated -90° so it reads upward. It starts half its
                        // width below y 130 so that it is centered on the arrow.
                        int labelwidth = Font.GetStringWidth(labeltext, 26);
                        font.DrawStringOneFrame(labeltext, new Vector2((330 + (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3.0)), (130 + labelwidth / 2)) + shadowshift, new Color(col, labelalpha * scrollarrowr), 26, 28, (float)Math.PI / -2);
                        shadowshift.X *= -1;

                        labeltext = "";
                        if (labelpage == 1) labeltext = "menu";
                        else if (labelpage == 2) labeltext = "options";
                        labelwidth = Font.GetStringWidth(labeltext, 26);
                        // The left label is rotated +90° and reads downward, starting half its
                        // width above y 130.
                        font.DrawStringOneFrame(labeltext, new Vector2((70 - (int)Math.Round(Math.Sin(scrollarrowpos * 2) * 3.0)), (130 - labelwidth / 2)) + shadowshift, new Color(col, labelalpha * scrollarrowl), 26, 28, (float)Math.PI / 2);
                        shadowshift.X *= -1;
                    }
                }
            }
            // Restores the default font, since each shadow and color pass switched to font 1.
            font.UseAltFont(0);
            spriteBatch.End();
            device.SetRenderTarget(0, maintarget);
        }
        /// <summary>
        /// Marks the current mission and game mode as the next ones, raises refreshing, and clears
        /// cutscene state.
        /// </summary>
        public static void Refresh()
        {
            lastmission = mission;
            nextmode = gamemode;
            refreshing = true;
            Cutscene.currentScene = "";
            Cutscene.inCutscene = false;
        }
        /// <summary>
        /// Entries are "key:value" strings. The method returns the largest integer value among
        /// entries whose key equals info, or 0 if there is none or all values are ≤ 0. For example,
        /// ["hit:3", "hit:7", "wall:9"] with "hit" gives 7. Each entry must contain a colon
        /// followed by an integer, otherwise Substring or int.Parse throws.
        /// </summary>
        public static int CheckCollisionInfo(string info)
        {
            int largestvalue = 0;
            for (int i = 0; i < collisioninfo.Count(); i++)
            {
                if (collisioninfo[i].Substring(0, collisioninfo[i].IndexOf(':')) == info)
                {
                    int entryvalue = int.Parse(collisioninfo[i].Substring(collisioninfo[i].IndexOf(':') + 1));
                    if (entryvalue > largestvalue) largestvalue = entryvalue;
                }
            }
            return largestvalue;
        }
        /// <summary>
        /// Outside Mission mode, wraps x into [0, playwidth) for values from -playwidth upward.
        /// With playwidth 1000, -30 gives 970 and 1030 gives 30.
        /// </summary>
        public static int Loop(int value)
        {
            if (gamemode == GameMode.Mission) return value;
            return (value + playwidth) % playwidth;
        }
        public static float Loop(float value)
        {
            if (gamemode == GameMode.Mission) return value;
            // Adds playwidth repeatedly, so any negative value wraps. With playwidth 1000, -2500
            // becomes 500.
            while (value < 0) { value += playwidth; }
            return value % playwidth;
        }
        /// <summary>
        /// X follows the float Loop, so it is unchanged in Mission mode. Y wraps only when
        /// loopvertically is set, whatever the game mode.
        /// </summary>
        public static Vector2 Loop(Vector2 value)
        {
            value.X = Loop(value.X);
            if (loopvertically)
            {
                // Y is moved by whole playheights into a window of height playheight centered on
                // the camera view. With playheight 900, screenheight 600 and cameray 100, the
                // window is [-50, 850], so -200 becomes 700.
                int extray = playheight - screenheight;
                while (value.Y < cameray - extray / 2) { value.Y += playheight; }
                while (value.Y > cameray + screenheight + extray / 2) { value.Y -= playheight; }
            }
            return value;
        }
        /// <summary>
        /// Cells are 256 pixels wide, 8 per row. Negative indices come from row y 1792, counting
        /// left from x 2048: -1 gives x 1536 and -2 gives x 1280. Indices 0–9 map directly, so 9
        /// gives (256, 256).
        /// </summary>
        public static Rectangle GetPowerupRect(int index, bool light = true)
        {
            Rectangle rect;
            if (index < 0)
            {
                rect = new Rectangle((index - 1) * 256 + 2048, 1792, 256, 256);
            }
            else if (index < 10)
            {
                rect = new Rectangle(index % 8 * 256, (index / 8) * 256, 256, 256);
            }
            else if (index < 100)
            {
                // Indices 19–22 and 26–28 have no cell. Indices 23 and up shift down by 4, so 24
                // uses cell 20 at (1024, 512). With light set, that becomes y 1024. The light
                // offset applies only to 10–99.
                if (index >= 19 && index <= 22 || index >= 26 && index <= 28) { return Rectangle.Empty; }
                if (index >= 23) index -= 4;
                rect = new Rectangle(index % 8 * 256, (index / 8) * 256, 256, 256);
                if (light) rect.Y += 512;
            }
            else
            {
                // Indices of 100 and above start at row 5, so 103 gives (768, 1280).
                index -= 100;
                rect = new Rectangle(index % 8 * 256, (index / 8 + 5) * 256, 256, 256);
            }
            return rect;
        }
        public static void BigExplosion(Vector2 center, int frames, float size, float intensity, Color color)
        {
            // Same as the full overload with outwards and lessenedintensityoffscreen both false.
            BigExplosion(center, frames, size, intensity, color, false, false);
        }
        /// <summary>
        /// Stores a single explosion in static fields, replacing any explosion in progress.
        /// </summary>
        public static void BigExplosion(Vector2 center, int frames, float size, float intensity, Color color, bool outwards, bool lessenedintensityoffscreen = false)
        {
            // Intensity is scaled by Sound.GetVolumeMult for the center. If that brings it to zero
            // or below, nothing is stored.
            intensity *= Sound.GetVolumeMult(center);
            if (intensity <= 0) return;
            if (kitty.Main.Particle.iceColor || kitty.Main.Particle.fireColor) { color = Particle.GetElementColor(color, 0); }
            // Converts to zoomed screen space: the position is multiplied by camerazoom and then
            // cameray * camerazoom is subtracted from Y.
            center *= camerazoom;
            bigexplosioncenter = center;
            bigexplosioncenter.Y -= cameray * camerazoom;
            bigexplosionpercent = 1;
            // The percent starts at 1 with a step of 1/frames; 20 frames gives 0.05.
            bigexplosionadd = 1.0f / frames;
            bigexplosioncolor = color;
            bigexplosionsize = size;
            bigexplosionintensity = intensity;
            bigexplosionoutwards = outwards;
        }
        /// <summary>
        /// Does nothing under RainbowVision. Otherwise it sets invertpercent and a negative step
        /// that brings it back to 0 after frames additions; 0.5 over 20 gives -0.025. GetContrast
        /// blends toward 1 by invertpercent.
        /// </summary>
        public static void InvertExplosion(float percent = 0.5f, int frames = 20)
        {
            if (Cheats.Active(Cheat.RainbowVision)) return;
            invertpercent = percent;
            invertadd = -percent / frames;
        }
        public static void ScreenFlash(float intensity = 1, int time = 30)
        {
            // Overwrites any flash in progress rather than keeping the stronger one, unlike
            // FreezeForFrames.
            screenflash = intensity;
            screenflashtime = time;
        }
        /// <summary>
        /// Draws four solid bars of thickness borderwidth around a width × height box centered on
        /// (x, y). A negative size draws nothing.
        /// </summary>
        public static void DrawBorder(SpriteBatch spriteBatch, Texture2D whitepixel, Color color, int borderwidth, int x, int y, int width, int height)
        {
            if (width < 0 || height < 0) { return; }
            // Odd sizes are rounded down to even so that width / 2 and height / 2 split evenly.
            if (width % 2 == 1) width--;
            if (height % 2 == 1) height--;
            // Each bar is extended by borderwidth at one end, in a pinwheel pattern. The left bar
            // covers the bottom-left corner, the right bar the top-right, the top bar the top-left
            // and the bottom bar the bottom-right. Every corner is filled exactly once.
            Rectangle rect = new Rectangle(x - width / 2 - borderwidth, y - height / 2, borderwidth, height + borderwidth);
            spriteBatch.Draw(whitepixel, rect, rect, color, 0, Vector2.Zero, SpriteEffects.None, 0);
            rect = new Rectangle(x + width / 2, y - height / 2 - borderwidth, borderwidth, height + borderwidth);
            spriteBatch.Draw(whitepixel, rect, rect, color, 0, Vector2.Zero, SpriteEffects.None, 0);
            rect = new Rectangle(x - width / 2 - borderwidth, y - height / 2 - borderwidth, width + borderwidth, borderwidth);
            spriteBatch.Draw(whitepixel, rect, rect, color, 0, Vector2.Zero, SpriteEffects.None, 0);
            rect = new Rectangle(x - width / 2, y + height / 2, width + borderwidth, borderwidth);
            spriteBatch.Draw(whitepixel, rect, rect, color, 0, Vector2.Zero, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Takes 8 hues an eighth of the wheel apart, all shifted by rainbowpercent. Each side then
        /// gets three overlaid draws: whitepixel, gradienttrans and gradientmirror, each tinted
        /// with a different hue.
        /// </summary>
        public static void DrawBorderRainbow(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, float rainbowpercent, float saturation, float alpha, int borderwidth, int x, int y, int width, int height)
        {
            Color[] colors = new Color[8];
            for (int i = 0; i < 8; i++)
            {
                colors[i] = Main.HSV(i / 8.0f - rainbowpercent, saturation, 1, alpha);
            }
            DrawBorderPartRainbow(spriteBatch, whitepixel, colors[0], colors[2], colors[2], colors[4], borderwidth, x, y, width, height);
            DrawBorderPartRainbow(spriteBatch, gradienttrans, colors[6], colors[0], colors[4], colors[6], borderwidth, x, y, width, height);
            DrawBorderPartRainbow(spriteBatch, gradientmirror, colors[7], colors[1], colors[3], colors[5], borderwidth, x, y, width, height);
        }
        /// <summary>
        /// Sets the colors per side: color1 top, color2 right, color3 bottom, color4 left. There is
        /// no even rounding or size check here, unlike DrawBorder.
        /// </summary>
        public static void DrawBorderPartRainbow(SpriteBatch spriteBatch, Texture2D texture, Color color1, Color color2, Color color3, Color color4, int borderwidth, int x, int y, int width, int height)
        {
            spriteBatch.Draw(texture, new Rectangle(x - width / 2 - borderwidth, y - height / 2, borderwidth, height + borderwidth), null, color4, 0, Vector2.Zero, SpriteEffects.None, 0);
            spriteBatch.Draw(texture, new Rectangle(x + width / 2, y - height / 2 - borderwidth, borderwidth, height + borderwidth), null, color2, 0, Vector2.Zero, SpriteEffects.None, 0);
            // The top and bottom bars are built as upright rectangles rotated -90° about their
            // top-left corner. Their width therefore runs upward and their length runs right, so
            // the texture is laid along them the same way as along the side bars.
            spriteBatch.Draw(texture, new Rectangle(x - width / 2 - borderwidth, y - height / 2, borderwidth, width + borderwidth), null, color1, MathHelper.ToRadians(-90), Vector2.Zero, SpriteEffects.None, 0);
            spriteBatch.Draw(texture, new Rectangle(x - width / 2, y + height / 2 + borderwidth, borderwidth, width + borderwidth), null, color3, MathHelper.ToRadians(-90), Vector2.Zero, SpriteEffects.None, 0);
        }
        public static void FreezeUntilDraw(int frames)
        {
            freezeuntildraw = frames;
        }
        /// <summary>
        /// Counts calls and, once every 60 (fpsframe counts 59 down to 0), turns the real time
        /// since the last sample into frames per second.
        /// </summary>
        public void UpdateFPS(GameTime gameTime)
        {
            framesskipped++;
            if (fpsframe > 0)
            {
                fpsframe--;
            }
            else
            {
                fpsframe = 59;
                TimeSpan costtime = gameTime.TotalRealTime - lastcheckedtime;
                // A zero interval gives fps 0 instead of dividing by zero.
                if ((costtime.Milliseconds + costtime.Seconds) == 0)
                {
                    fps = 0;
                }
                else
                {
                    // 60 calls divided by the elapsed seconds: 1000 ms gives 60, and 2000 ms gives
                    // 30.
                    fps = 1 / ((float)(costtime.Milliseconds + costtime.Seconds * 1000) / (float)1000) * 60;
                }
                // Saves the draw count from the finished interval into drawfpssave and starts a
                // new one.
                drawfpssave = drawfps;
                drawfps = 0;
                lastcheckedtime = gameTime.TotalRealTime;
            }
        }
        public static float GetWallAngle(Vector2 position, int radius)
        {
            // Same test with the inair and inwall results discarded.
            return GetWallAngle(position, radius, out bool inair, out bool inwall);
        }
        /// <summary>
        /// Samples every integer offset in a (2r+1)² square. Offsets where TerrainCheckCamera is
        /// true are counted as empty and summed; others are counted as full. The result is the
        /// angle of that sum. With radius 1 and only the row below returning false, the sum is (0,
        /// -3), giving -π/2.
        /// </summary>
        public static float GetWallAngle(Vector2 position, int radius, out bool inair, out bool inwall)
        {
            int empty = 0;
            int full = 0;
            Vector2 direction = new Vector2(0, 0);
            for (int cellx = -radius; cellx < radius + 1; cellx++)
            {
                for (int celly = -radius; celly < radius + 1; celly++)
                {
                    if (TerrainCheckCamera(position + new Vector2(cellx, celly))) { empty++; direction += new Vector2(cellx, celly); }
                    else { full++; }
                }
            }
            // inair is set when no sample returned true, and inwall when every sample did.
            if (empty == 0) { inair = true; } else { inair = false; }
            if (full == 0) { inwall = true; } else { inwall = false; }
            // A zero sum, from no true samples or a symmetric pattern, returns π/2.
            if (direction.X == 0 && direction.Y == 0) { return (float)Math.PI / 2; }
            float angle = (float)Math.Atan2(direction.Y, direction.X);
            return angle;
        }
        /// <summary>
        /// Like GetWallAngle, but only offsets with squared length strictly below r² are sampled.
        /// With r 2, (2, 0) and (2, 2) are left out while (1, 1) is kept.
        /// </summary>
        public static float GetWallAngleCircular(Vector2 position, int radius, out bool inair, out bool inwall)
        {
            int empty = 0;
            int full = 0;
            Vector2 direction = new Vector2(0, 0);
            for (int cellx = -radius; cellx < radius + 1; cellx++)
            {
                for (int celly = -radius; celly < radius + 1; celly++)
                {
                    if (DistanceSq(Vector2.Zero, new Vector2(cellx, celly)) < radius * radius)
                    {
                        if (TerrainCheckCamera(position + new Vector2(cellx, celly))) { empty++; direction += new Vector2(cellx, celly); }
                        else { full++; }
                    }
                }
            }
            if (empty == 0) { inair = true; } else { inair = false; }
            if (full == 0) { inwall = true; } else { inwall = false; }
            if (direction.X == 0 && direction.Y == 0) { return (float)Math.PI / 2; }
            float angle = (float)Math.Atan2(direction.Y, direction.X);
            return angle;
        }
        /// <summary>
        /// Evaluates the infinite line through both points at x3, extrapolating beyond the segment.
        /// For (0,0), (10,5) and x3 4, the slope is 0.5, the offset from point2 is -6, and y is 5 -
        /// 3 = 2. A vertical line returns defaultvalue.
        /// </summary>
        public static float YOnLineFromX(Vector2 point1, Vector2 point2, float x3, float defaultvalue = 0)
        {
            float yslope = point2.Y - point1.Y;
            float xslope = point2.X - point1.X;
            if (xslope == 0) return defaultvalue;
            float slope = yslope / xslope;
            float xtarget = x3 - point2.X;
            float ytarget = xtarget * slope;
            float y3 = point2.Y + ytarget;
            return y3;
        }
        /// <summary>
        /// Adds angle to the direction from point to vector, then rebuilds a vector of the same
        /// length from that new direction, offset from point.
        /// </summary>
        public static Vector2 RotateVectorAroundPoint(Vector2 vector, Vector2 point, float angle)
        {
            float vectorangle = AngleTo(point, vector) + angle;
            float distance = (float)Math.Sqrt(DistanceSq(point, vector));
            Vector2 sizedvector = AngleToVector(vectorangle) * distance;
            Vector2 rotatedvector = sizedvector + point;
            return rotatedvector;
        }
        public static float TriangleWaveSin(float num)
        {
            // Uses the identity sin(x) = cos(x - 90°) applied to the triangle wave.
            return TriangleWaveCos(num - MathHelper.ToRadians(90));
        }
        /// <summary>
        /// Piecewise-linear cosine: 0° gives 1, 90° gives 0, 180° gives -1, 270° gives 0, and it
        /// returns to 1 at 360°. For example, 45° gives 0.5. Negative angles are wrapped first.
        /// </summary>
        public static float TriangleWaveCos(float num)
        {
            num = MathHelper.ToDegrees(num);
            while (num < 0)
                num += 360;
            num = num % 360;
            if (num < 180)
                return (num - 90) / -90;
            else
                return (num - 90 - 180) / 90;
        }
        /// <summary>
        /// Folds the direction into the first octant (0°–45°) by recording Y, X and diagonal
        /// mirrors. It stretches the length by 1/cos(angle) to reach the square's edge, then undoes
        /// the mirrors. A length-1 point at 45° becomes length √2, the corner of the unit square.
        /// </summary>
        public static Vector2 CircleToSquare(Vector2 circle)
        {
            float angle = AngleTo(Vector2.Zero, circle);
            float distance = Distance(Vector2.Zero, circle);
            bool flipx = false;
            bool flipy = false;
            bool flippedangle = false;
            if (angle < 0) { flipy = true; angle = -angle; }
            if (angle > MathHelper.ToRadians(90)) { flipx = true; angle = MathHelper.ToRadians(180) - angle; }
            if (angle > MathHelper.ToRadians(45)) { flippedangle = true; angle = MathHelper.ToRadians(90) - angle; }
            Vector2 distancevector = AngleToVector(angle) * (1 / (float)Math.Cos(angle)) * distance;
            if (flippedangle) { float swapx = distancevector.X; distancevector.X = distancevector.Y; distancevector.Y = swapx; }
            if (flipx) distancevector.X = -distancevector.X;
            if (flipy) distancevector.Y = -distancevector.Y;
            return distancevector;
        }

        /// <summary>
        /// Segments that share an endpoint return false straight away.
        /// </summary>
        public static bool LineSegmentIntersection(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            if (point1 == point3 || point1 == point4 || point2 == point3 || point2 == point4) return false;

            // ua and ub are the intersection positions along each segment, scaled by denom. Both
            // must fall in [0, 1] after division for the segments to cross.
            float ua = ((point4.X - point3.X) * (point1.Y - point3.Y) - (point4.Y - point3.Y) * (point1.X - point3.X));
            float ub = ((point2.X - point1.X) * (point1.Y - point3.Y) - (point2.Y - point1.Y) * (point1.X - point3.X));
            float denom = ((point4.Y - point3.Y) * (point2.X - point1.X) - (point4.X - point3.X) * (point2.Y - point1.Y));
            bool intersects = false;
            // A near-zero denom means the segments are parallel. If both numerators are also near
            // zero they are collinear, and that test alone makes them count as intersecting.
            if (Math.Abs(denom) <= 0.00001f)
            {
                if (Math.Abs(ua) <= 0.00001f && Math.Abs(ub) <= 0.00001f)
                {
                    intersects = true;
                }
            }
            else
            {
                ua = ua / denom;
                ub = ub / denom;
                if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
                {
                    intersects = true;
                }
            }
            return intersects;
        }

        public static void FreezeForFrames(int frames)
        {
            // Only ever lengthens a freeze. With 10 frames pending, a request for 5 changes
            // nothing. A longer request also clears freezeframelayerpriority.
            if (freezeframes < frames) { freezeframes = frames; freezeframelayerpriority = false; }
        }
        /// <summary>
        /// Runs its own Begin/End, so it must not be called while spriteBatch is already begun. It
        /// sets the explode3d parameters, binds textures to slots 1–3, and draws the 254 × 254 cell
        /// at (769, 769) of particlegraphics centered on position.
        /// </summary>
        public static void DrawFireSphere(SpriteBatch spriteBatch, Matrix cameramatrix, SpriteBlendMode blendmode, Texture2D graphic, Vector2 position, float scale, float anim, float xoffset, float alpha, float fade, float angle, int palette, float rainbowpercent, Color color)
        {
            explode3d.Parameters["anim"].SetValue(anim);
            explode3d.Parameters["xoffset"].SetValue(xoffset);
            explode3d.Parameters["rainbow"].SetValue(rainbowpercent);
            explode3d.Parameters["fade"].SetValue(fade);
            explode3d.Parameters["alpha"].SetValue(alpha);
            explode3d.Parameters["palette"].SetValue(palette);
            // The shader receives the difference between hixantpercent and silhouettepercent.
            explode3d.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent);
            device.Textures[1] = graphic;
            device.Textures[2] = spherecolors;
            device.Textures[3] = rainbow;
            spriteBatch.Begin(blendmode, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            explode3d.Begin();
            explode3d.CurrentTechnique.Passes[0].Begin();
            Enemy.DrawBasicStatic(spriteBatch, particlegraphics, position, new Rectangle(769, 769, 254, 254), angle, Vector2.One * scale, color, SpriteEffects.None, new Vector2(254, 254) / 2);
            explode3d.CurrentTechnique.Passes[0].End();
            explode3d.End();
            spriteBatch.End();
            // Unbinds slots 1 and 2 afterward; slot 3 keeps the rainbow texture.
            device.Textures[1] = null;
            device.Textures[2] = null;
        }
        /// <summary>
        /// These four helpers return a strip of the given thickness along one inner edge. For rect
        /// (10, 20, 100, 50) and width 5, the bottom strip is (10, 65, 100, 5).
        /// </summary>
        public static Rectangle RectBottom(Rectangle rect, int width)
        {
            return new Rectangle(rect.X, rect.Bottom - width, rect.Width, width);
        }
        public static Rectangle RectTop(Rectangle rect, int width)
        {
            return new Rectangle(rect.X, rect.Top, rect.Width, width);
        }
        public static Rectangle RectLeft(Rectangle rect, int width)
        {
            return new Rectangle(rect.X, rect.Top, width, rect.Height);
        }
        public static Rectangle RectRight(Rectangle rect, int width)
        {
            return new Rectangle(rect.Right - width, rect.Top, width, rect.Height);
        }
        /// <summary>
        /// Splits the circle into 8 eighths of π/4 each, with the angle wrapped into [0, 8). The
        /// color runs green→cyan→blue, then to magenta over two eighths, then red→yellow, then back
        /// to green over two eighths. For example, π/2 gives colorpercent 2, which is pure blue
        /// scaled by brightness.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Color GetDistortionColor(float angle, float brightness = 1)
        {
            Microsoft.Xna.Framework.Graphics.Color color;
            float colorpercent = 8 * angle / (2 * (float)Math.PI);
            while (colorpercent < 0)
                colorpercent += 8;
            colorpercent = colorpercent % 8;
            if (colorpercent < 1)
                color = new Color(0, brightness, (colorpercent % 1) * brightness);
            else if (colorpercent < 2)
                color = new Color(0, (1 - (colorpercent % 1)) * brightness, brightness);
            else if (colorpercent < 4)
                color = new Color((colorpercent / 2 - 1) * brightness, 0, brightness);
            else if (colorpercent < 5)
                color = new Color(brightness, 0, (1 - (colorpercent % 1)) * brightness);
            else if (colorpercent < 6)
                color = new Color(brightness, (colorpercent % 1) * brightness, 0);
            else
                color = new Color((1 - (colorpercent / 2 - 3)) * brightness, brightness, 0);
            return color;
        }
        public static GraphicMode GetGraphicMode()
        {
            // On edit pages 1 and 5–98, except page 12, the Mission editor always uses Shiny.
            if (gamemode == Main.GameMode.Mission && editmode) { if (editpage == 1 || editpage >= 5) { if (editpage < 99 && editpage != 12) return GraphicMode.Shiny; } }
            // Replays running faster than normal speed drop to Ugly.
            if (gamespeed > 1 && input.isReplay) return GraphicMode.Ugly;
            return graphicmode;
        }
        /// <summary>
        /// Uses the same editor page rule as GetGraphicMode. A Shadow background in Mission,
        /// Endless or Debug also forces full contrast.
        /// </summary>
        public static float GetContrast()
        {
            if (gamemode == Main.GameMode.Mission && editmode) { if (editpage == 1 || editpage >= 5) { if (editpage < 99 && editpage != 12) return 1; } }
            if ((gamemode == Main.GameMode.Mission || gamemode == Main.GameMode.Endless || gamemode == Main.GameMode.Debug) && bg.backgroundType == BackgroundType.Shadow) return 1;
            float contrast;
            if (contrastmode == ContrastMode.High) contrast = 1;
            else if (contrastmode == Main.ContrastMode.Medium) contrast = 0.85f;
            else contrast = 0.6f;

            if (Cheats.Active(Cheat.RainbowVision)) return contrast;
            // Blends the chosen contrast toward 1 by invertpercent: Low (0.6) with 0.5 gives 0.8.
            // RainbowVision skips this blend.
            return MathHelper.Lerp(contrast, 1, invertpercent);
        }
        public static bool IsLevelFlippedVertically()
        {
            bool isflipped = Cheats.Active(Cheat.Flip);
            // The Flip cheat and the FlipY hard option combine by XOR, so enabling both cancels
            // the flip. The hard option counts only in Mission hard mode, outside the editor and
            // training.
            if (gamemode == GameMode.Mission && hardmode && !editmode && !training) { isflipped ^= hardoptions.Contains("FlipY"); }
            return isflipped;
        }
        public static bool IsWaterFlippedVertically()
        {
            // Water flipping always follows the level's vertical flip.
            return IsLevelFlippedVertically();
        }
        public static bool IsLevelFlippedHorizontally()
        {
            // Horizontal flipping has no cheat; it comes only from the FlipX hard option under the
            // same Mission hard-mode conditions.
            return gamemode == GameMode.Mission && hardmode && !editmode && !training && hardoptions.Contains("FlipX");
        }
    }
}
