/*
 * Draws every type-5 special object as a portal in three sprite-batch passes over
 * `specialobjects`, and appends the indices of broken ones to the caller's list. The first pass
 * decides visibility against the camera view and stores it in each object's `draw` flag; the
 * second and third passes read that flag, so the pass order matters. Pass one draws an extruded
 * outline, pass two draws scrolling `portalgfx` through `portalEffect`, and pass three draws the
 * outline, orbiting sprites, dials, dots and a rolling counter. With `onlyhighlightedones` set,
 * only portals containing the edit cursor are drawn, and they are shown as if hard mode were on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using kitty;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// The `unlockedblocks` list is only appended to and never cleared here, so the caller owns
        /// resetting it between calls.
        /// </summary>
        public void DrawPortals(List<int> unlockedblocks, bool onlyhighlightedones)
        {
            // Each loop sets `hmo` to match `onlyhighlightedones`. When it is true, the
            // hard-mode-only dimming and hiding rules are bypassed for the highlighted portal.
            bool hmo = false;
            // `parts` holds a reusable point buffer. It is reallocated whenever the needed size (7
            // for the extruded outline, 5 for a closed rectangle) differs from its current length.
            Vector2[] parts = null;

            // This is the visible area in level coordinates. Portal rects are stored in level
            // space and shifted by `+camera` for drawing, so the view starts at `-camera`.
            // Dividing the screen size by the zoom widens the view when zoomed out: at zoom 0.5, a
            // 1280-wide screen covers 2560 units.
            Rectangle levelbounds = new Rectangle(-camera, cameray, (int)(screenwidth / camerazoom), (int)(screenheight / camerazoom));

            // Shadow backgrounds draw the outline in black with alpha blending, because additive
            // black would be invisible. Other backgrounds glow additively.
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }

            for (int i = 0; i < specialobjects.Count(); i++)
            {
                if (specialobjects[i].type == 5 && !inDatabase)
                {
                    // The edit cursor is in screen space, so subtracting `camera` puts it in the
                    // same level space as `rect` before the containment test.
                    if (!onlyhighlightedones || specialobjects[i].rect.Contains(new Point((int)editpos.X - camera, (int)editpos.Y)))
                    {
                        if (onlyhighlightedones) hmo = true;
                        else hmo = false;

                        // Broken portals are reported even when they are off screen. This happens
                        // only in this first pass, so each portal is added at most once per call.
                        if (specialobjects[i].broken) unlockedblocks.Add(i);

                        // The later passes skip any portal whose `draw` is false, so this pass
                        // must run first for the flag to be current this frame.
                        specialobjects[i].draw = specialobjects[i].rect.Intersects(levelbounds);

                        if (specialobjects[i].draw && bg.groundtexnum >= 0)
                        {
                            // In edit mode, hard-mode-only portals are hidden unless the hard-mode
                            // menu is open or this is a highlighted draw.
                            if (!editmode || !specialobjects[i].hardmodeonly || InHardModeMenu() || hmo)
                            {
                                // A portal counts as enemy-locked when either of the lock
                                // references is set. This switches its palette to green and
                                // changes several visuals below.
                                bool enemy_locked = specialobjects[i].lockenemy != null || specialobjects[i].lockenemyqueue != null;

                                // Converts the level-space rect to screen x by adding `camera`. Y
                                // is left untouched.
                                Rectangle rect = new Rectangle(specialobjects[i].rect.X + camera, specialobjects[i].rect.Y, specialobjects[i].rect.Width, specialobjects[i].rect.Height);

                                float blockdetailamount = specialobjects[i].animation1 * 2f;
                                if (blockdetailamount > 1) blockdetailamount = 1f;
                                // Palette priority is: red by default, green when enemy-locked,
                                // yellow for platform portals, and black for every portal on a
                                // shadow background.
                                Color portalbloomcolor = enemy_locked ? new Color(0, 210, 0) : new Color(255, 0, 0);
                                if (specialobjects[i].platformtype > 0) portalbloomcolor = new Color(255, 255, 0);
                                if (bg.backgroundType == BackgroundType.Shadow) portalbloomcolor = Color.Black;
                                portalbloomcolor.A = (byte)(blockdetailamount * 128);
                                // Hard-only portals seen outside hard mode are dimmed to a
                                // quarter: an alpha of 128 becomes 32.
                                if (specialobjects[i].hardmodeonly && !hardmode && !hmo) portalbloomcolor.A /= 4;
                                if (parts == null || parts.Length != 7) parts = new Vector2[7];
                                // The extrusion depth stays 0 until `animation1` passes 0.5 and
                                // reaches 12 at 1.0. For example, 0.75 gives 12 × 0.5 = 6 pixels.
                                float difcolorsize = 12 * MathHelper.Clamp(specialobjects[i].animation1 * 2f - 1, 0, 1);
                                // These seven points trace the right and bottom edges, pushed
                                // diagonally down-right by `difcolorsize`, joined back to the real
                                // corners. Skipping segment 3→4 leaves the bottom-right corner
                                // open, so the result reads as a drop extrusion rather than a
                                // closed loop.
                                parts[0] = new Vector2(rect.Right, rect.Top);
                                parts[1] = new Vector2(rect.Right, rect.Top) + Vector2.One * difcolorsize;
                                parts[2] = new Vector2(rect.Right, rect.Bottom) + Vector2.One * difcolorsize;
                                parts[3] = new Vector2(rect.Right, rect.Bottom);
                                parts[4] = new Vector2(rect.Right, rect.Bottom) + Vector2.One * difcolorsize;
                                parts[5] = new Vector2(rect.Left, rect.Bottom) + Vector2.One * difcolorsize;
                                parts[6] = new Vector2(rect.Left, rect.Bottom);
                                DrawPortalPart(parts, 3, portalbloomcolor);

                                // On shadow backgrounds, the closed rectangle outline is drawn
                                // here in the alpha-blended pass, because pass three uses
                                // reverse-subtract blending there and draws no outline.
                                if (bg.backgroundType == BackgroundType.Shadow)
                                {
                                    parts = new Vector2[5];
                                    parts[0] = new Vector2(rect.Left, rect.Top);
                                    parts[1] = new Vector2(rect.Right, rect.Top);
                                    parts[2] = new Vector2(rect.Right, rect.Bottom);
                                    parts[3] = new Vector2(rect.Left, rect.Bottom);
                                    parts[4] = parts[0];
                                    // The `ignorepoint` is 5, which the segment loop (0..3) never
                                    // reaches, so all four edges are drawn. The fifth point
                                    // repeats the first to close the loop.
                                    DrawPortalPart(parts, 5, portalbloomcolor);
                                }
                            }
                        }
                    }
                }
            }

            spriteBatch.End();
            // The shader parameter must be set before the effect begins. Raising
            // `silhouettepercent` lowers the value passed, with 0.6 of it subtracted.
            portalEffect.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent * 0.6f);
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                // Immediate sort mode sends each sprite as it is drawn, so the custom effect begun
                // below applies to these draws. The blend modes are the opposite of pass one's.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
            }
            portalEffect.Begin();
            portalEffect.CurrentTechnique.Passes[0].Begin();
            // Wrap addressing lets the scrolling source rectangles below run past the texture
            // edges and tile, instead of clamping.
            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                // This repeats pass one's filters but relies on its `draw` flag for view culling.
                if (specialobjects[i].type == 5 && !inDatabase && specialobjects[i].draw && bg.groundtexnum >= 0)
                {
                    if (!onlyhighlightedones || specialobjects[i].rect.Contains(new Point((int)editpos.X - camera, (int)editpos.Y)))
                    {
                        if (onlyhighlightedones) hmo = true;
                        else hmo = false;

                        if (!editmode || InHardModeMenu() || !specialobjects[i].hardmodeonly || hmo)
                        {
                            bool enemy_locked = specialobjects[i].lockenemy != null || specialobjects[i].lockenemyqueue != null;

                            Rectangle rect = new Rectangle(specialobjects[i].rect.X + camera, specialobjects[i].rect.Y, specialobjects[i].rect.Width, specialobjects[i].rect.Height);

                            // `bloomrect` is a source rectangle in `portalgfx`, not a screen rect.
                            // Moving it scrolls the texture inside the portal.
                            Rectangle bloomrect = rect;
                            // The source x follows `cameraunlimited` at 1.5×, which gives a
                            // parallax drift. `animation2` then moves the source diagonally by 512
                            // texels per unit, and the y is offset by the zoom-scaled `cameray`.
                            bloomrect.X = (int)(specialobjects[i].rect.X + cameraunlimited * 1.5f);
                            bloomrect.Y += (int)(specialobjects[i].animation2 * 512);
                            bloomrect.X -= (int)(specialobjects[i].animation2 * 512);
                            bloomrect.Y -= (int)((1/camerazoom) * cameray);
                            // Doubling the source size squeezes twice the texture area into the
                            // portal, so the pattern shows at half scale.
                            bloomrect.Width *= 2;
                            bloomrect.Height *= 2;
                            // The colour channels act as inputs to the effect. G is 255 unless the
                            // portal is enemy-locked, and platform portals use red instead.
                            Color bloomcolor = Color.Black;
                            if (!enemy_locked) bloomcolor.G = 255;
                            if (specialobjects[i].platformtype > 0) bloomcolor = Color.Red;
                            // The portal being locked by the metal block pulses G on a 15-frame
                            // sine: 0.5 ± 0.3 of 255 gives values from 51 to 204.
                            if (metalblocklocking == specialobjects[i]) bloomcolor.G = (byte)(((float)Math.Sin(6.283185307179586 * ((totalframes) % 15) / 15) * 0.3f + 0.5f) * 255);
                            // B reaches 255 once `animation1` is 0.5; for example, 0.25 gives 128.
                            // Alpha follows `animation3` directly, clamped to 0..255.
                            bloomcolor.B = (byte)(MathHelper.Clamp(specialobjects[i].animation1 * 512f, 0, 255));
                            bloomcolor.A = (byte)(MathHelper.Clamp(specialobjects[i].animation3 * 255f, 0, 255));
                            spriteBatch.Draw(portalgfx, rect, bloomrect, bloomcolor);
                            // The second layer scrolls twice as far. Its x is mirrored around 1600
                            // and its y is shifted by 256, then it is drawn flipped at half alpha,
                            // so the two layers move against each other.
                            bloomrect.Y += (int)(specialobjects[i].animation2 * 512);
                            bloomrect.X -= (int)(specialobjects[i].animation2 * 512);
                            bloomrect.X = 100 * 16 - bloomrect.X;
                            bloomrect.Y += 256;
                            bloomcolor.A /= 2;
                            spriteBatch.Draw(portalgfx, rect, bloomrect, bloomcolor, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
                        }
                    }
                }
            }
            // The effect pass must end before the batch so the immediate draws are finished under
            // the shader.
            portalEffect.CurrentTechnique.Passes[0].End();
            portalEffect.End();
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                // Reverse subtract makes these "additive" sprites subtract from the scene, so pass
                // three darkens shadow backgrounds instead of brightening them. It is reset to Add
                // after the batch ends.
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
            }
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                if (specialobjects[i].type == 5 && !inDatabase && specialobjects[i].draw && bg.groundtexnum >= 0)
                {
                    if (!onlyhighlightedones || specialobjects[i].rect.Contains(new Point((int)editpos.X - camera, (int)editpos.Y)))
                    {
                        if (onlyhighlightedones) hmo = true;
                        else hmo = false;
                        bool enemy_locked = specialobjects[i].lockenemy != null || specialobjects[i].lockenemyqueue != null;

                        Rectangle rect = new Rectangle(specialobjects[i].rect.X + camera, specialobjects[i].rect.Y, specialobjects[i].rect.Width, specialobjects[i].rect.Height);

                        // The flash shows only while `animation4` is below 1.9, and never on
                        // enemy-locked portals.
                        if (specialobjects[i].animation4 < 1 + 0.9f && !enemy_locked)
                        {
                            if (!specialobjects[i].hardmodeonly || hardmode || hmo)
                            {
                                if (!editmode)
                                {
                                    // Opacity peaks at 1 when `animation4` is 1 and falls to 0.1
                                    // at 1.9. The flicker check then blanks alternate slices of
                                    // `animation2 * 80`, which makes the flash strobe.
                                    float opacity = 1 - Math.Abs(1 - specialobjects[i].animation4);
                                    if ((specialobjects[i].animation2 * 80) % 1f < 0.5f) opacity = 0;
                                    Color waveColor;
                                    if (bg.backgroundType == BackgroundType.Shadow)
                                    {
                                        waveColor = Color.Gray;
                                    }
                                    else if (specialobjects[i].platformtype > 0) waveColor = Color.Yellow;
                                    else waveColor = Color.Red;
                                    // The whole portal area is tinted at a quarter of that
                                    // opacity.
                                    spriteBatch.Draw(whitepixel, rect, new Color(waveColor, opacity / 4));
                                }
                            }
                        }

                        // In the editor, hard-mode-only portals get a four-strip gradient border
                        // and a HARD label, unless the hard-mode menu is open.
                        if (editmode && specialobjects[i].hardmodeonly && !InHardModeMenu())
                        {
                            int hardborderdepth = 7;
                            Color hardbordercolor = new Color((byte)127, (byte)0, (byte)0, (byte)255);
                            // Only `lockenemyqueue` turns the border green; `lockenemy` alone
                            // keeps it red. Platform portals override both with yellow.
                            if (specialobjects[i].lockenemyqueue != null) hardbordercolor = new Color((byte)0, (byte)127, (byte)0, (byte)255);
                            if (specialobjects[i].platformtype > 0) hardbordercolor = new Color((byte)127, (byte)127, (byte)0, (byte)255);
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.X, rect.Y, rect.Width, hardborderdepth), hardbordercolor);
                            // Each strip is rotated by π, π/2 and 3π/2 from a different corner, so
                            // its 7-pixel depth lies inside the rectangle along the bottom, right
                            // and left edges.
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Right, rect.Bottom, rect.Width, hardborderdepth), null, hardbordercolor, (float)Math.PI, Vector2.Zero, SpriteEffects.None, 0);
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Right, rect.Top, rect.Height, hardborderdepth), null, hardbordercolor, (float)Math.PI / 2, Vector2.Zero, SpriteEffects.None, 0);
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Left, rect.Bottom, rect.Height, hardborderdepth), null, hardbordercolor, (float)Math.PI * 3 / 2, Vector2.Zero, SpriteEffects.None, 0);
                            // Doubling the channels brightens the label colour: 127 becomes 254,
                            // which still fits in a byte.
                            hardbordercolor.R *= 2;
                            hardbordercolor.G *= 2;
                            hardbordercolor.B *= 2;
                            font.DrawStringOneFrame("HARD", new Vector2(rect.X, rect.Y), Color.Lerp(hardbordercolor, Color.White, 0.4f), 32, 20);
                        }

                        float blockdetailamount = specialobjects[i].animation1 * 2f;
                        if (blockdetailamount > 1) blockdetailamount = 1f;
                        Color portalbloomcolor = enemy_locked ? new Color(0, 210, 0) : new Color(255, 0, 0);
                        if (specialobjects[i].platformtype > 0) portalbloomcolor = new Color(255, 255, 0);
                        if (bg.backgroundType == BackgroundType.Shadow) portalbloomcolor = Color.Black;
                        portalbloomcolor.A = (byte)(blockdetailamount * 128);
                        // Unlike pass one, the quarter dimming here does not apply in edit mode.
                        if (!editmode && specialobjects[i].hardmodeonly && !hardmode && !hmo) portalbloomcolor.A /= 4;

                        // Non-shadow backgrounds get their closed outline here; shadow ones
                        // already got it in pass one.
                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            if (parts == null || parts.Length != 5) parts = new Vector2[5];
                            parts[0] = new Vector2(rect.Left, rect.Top);
                            parts[1] = new Vector2(rect.Right, rect.Top);
                            parts[2] = new Vector2(rect.Right, rect.Bottom);
                            parts[3] = new Vector2(rect.Left, rect.Bottom);
                            parts[4] = parts[0];
                            DrawPortalPart(parts, 5, portalbloomcolor);
                        }

                        // `animation3` sets how many orbiting sprites are drawn. A negative value
                        // skips every decoration below.
                        float blockcount = specialobjects[i].animation3;
                        if (blockcount >= 0)
                        {
                            if (bg.backgroundType != BackgroundType.Shadow)
                            {
                                // These lighter tints replace the outline colour for the
                                // decorations. Shadow backgrounds use complementary hues because
                                // reverse-subtract blending inverts them.
                                if (specialobjects[i].platformtype > 0) portalbloomcolor = new Color(255, 255, 128);
                                else if (enemy_locked) portalbloomcolor = new Color(128, 255, 128);
                                else portalbloomcolor = new Color(255, 128, 128);
                            }
                            else if (specialobjects[i].platformtype > 0) portalbloomcolor = new Color(128, 128, 255);
                            else if (enemy_locked) portalbloomcolor = new Color(255, 128, 255);
                            else portalbloomcolor = new Color(128, 255, 255);

                            // A newly constructed colour has an alpha of 255, so hard-only portals
                            // outside hard mode drop to 100 here.
                            if (specialobjects[i].hardmodeonly && !hardmode && !hmo) portalbloomcolor.A = (byte)100;

                            // The orbit radii are half the portal size minus 32, clamped to
                            // 0..200. For example, a 128×96 portal orbits on a 32×16 ellipse, and
                            // a portal under 64 wide has a 0 x-radius.
                            Vector2 version = new Vector2((float)(rect.Width / 2 - 32), (float)(rect.Height / 2 - 32));
                            version.X = MathHelper.Clamp(version.X, 0, 200);
                            version.Y = MathHelper.Clamp(version.Y, 0, 200);
                            // Sprites are spaced evenly around the orbit. A count of 3 gives 120°
                            // apart, and the minimum of 2 avoids dividing by a count below 2.
                            float itemangularsize = MathHelper.TwoPi / Math.Max(blockcount, 2);
                            float alphapulse;
                            for (int j = 0; j < blockcount; j++)
                            {
                                Vector2 itempos = new Vector2((float)rect.Center.X, (float)rect.Center.Y);
                                // A fractional count fades in the last sprite. For example, with
                                // 2.4 the loop draws sprites 0, 1 and 2, and sprite 2 gets an
                                // opacity of 0.4.
                                float opacity = MathHelper.Clamp(blockcount - j, 0, 1) * blockdetailamount;
                                // The `rect.Y` term offsets the orbit phase, so portals at
                                // different heights do not turn in step.
                                itempos += AngleToVector(j * itemangularsize + MathHelper.TwoPi * 2 * specialobjects[i].animation2 + specialobjects[i].rect.Y) * version;
                                for (int k = 0; k < 2; k++)
                                {
                                    // `alphapulse` is passed as the draw scale, not as alpha. It
                                    // gives 0.3 ± 0.07 of the 256-pixel cell, so the size breathes
                                    // with `animation2`.
                                    alphapulse = 0.3f + (float)Math.Sin((k + (specialobjects[i].animation2 * 16)) * Math.PI) * 0.07f;
                                    // The two copies spin in opposite directions, one of them
                                    // flipped, and each sprite index `j` adds its own fixed
                                    // rotation.
                                    spriteBatch.Draw(itemgraphic, itempos, new Rectangle(7 * 256, 7 * 256, 256, 256), new Color(portalbloomcolor, ((float)portalbloomcolor.A / 255f * opacity) * 0.9f), specialobjects[i].animation2 * 20 * ((k * 2) - 1) + j, Vector2.One * 128, alphapulse, k == 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                                }
                            }

                            // The count shown is `animation4`, capped at 99. Its whole part picks
                            // the digit and its fraction drives the roll. For example, 3.25 gives
                            // `smallitems` = 2 after the decrement and `smallitemalpha` = 0.25.
                            float items = specialobjects[i].animation4;
                            if (items > 99) items = 99;
                            int smallitems = (int)items;
                            float smallitemalpha = items - smallitems;
                            smallitems--;
                            Rectangle smallfont;
                            Rectangle smallfont2;
                            float smallfontxoffset;
                            int smalllettersxoffset;

                            if (specialobjects[i].platformtype > 0)
                            {
                                if (hardmode || !specialobjects[i].hardmodeonly || hmo)
                                {
                                    // Platform portals draw a two-hand dial, each hand as a blue
                                    // bar with a thinner white bar on top. The long hand turns
                                    // with `rolldown`; the short hand makes one turn per 10 of
                                    // `items`, so 2.5 points a quarter turn.
                                    Vector2 gearpos = new Vector2((float)rect.Center.X, (float)rect.Center.Y);
                                    float rolldown = specialobjects[i].rolldown;
                                    float dotrolldown = items / 10f;
                                    for (int k = 0; k < 2; k++)
                                    {
                                        Color gradientcolor;
                                        if (k == 0) gradientcolor = Color.Blue;
                                        else gradientcolor = Color.White;
                                        // The origin's y of 50 (and 40 for the short hand) sits
                                        // beyond the 20- or 10-pixel bar, so the bar is drawn that
                                        // far out from the centre and swings around it.
                                        spriteBatch.Draw(whitepixel, gearpos, new Rectangle(0, 0, 4 - k * 2, 20), new Color(gradientcolor, portalbloomcolor.A / 255f * specialobjects[i].animation1 * 0.9f), rolldown * (float)Math.PI * 2, new Vector2((float)(2 - k), 50), 1, SpriteEffects.None, 0);
                                        spriteBatch.Draw(whitepixel, gearpos, new Rectangle(0, 0, 4 - k * 2, 10), new Color(gradientcolor, portalbloomcolor.A / 255f * specialobjects[i].animation1 * 0.9f), dotrolldown * (float)Math.PI * 2, new Vector2((float)(2 - k), 40), 1, SpriteEffects.None, 0);
                                    }
                                }
                            }

                            //dot pulsing
                            if (specialobjects[i].platformtype == 0)
                            {
                                if (hardmode || !specialobjects[i].hardmodeonly || hmo)
                                {
                                    float rotation;
                                    float radius;
                                    int rotationoffset = 0;
                                    int wavecount = 4;
                                    int wavedegrees = 90;
                                    // Enemy-locked portals use 3 dots at 120°, taken from a sprite
                                    // cell 320 pixels further right; other portals use 4 dots at
                                    // 90°.
                                    if (enemy_locked)
                                    {
                                        rotationoffset = 320;
                                        wavecount = 3;
                                        wavedegrees = 120;
                                    }
                                    Vector2 wavecenter = new Vector2((float)rect.Center.X, (float)rect.Center.Y);
                                    // The dot ring's centre wobbles by one unit with `animation2`,
                                    // with the phase offset by the portal's y.
                                    wavecenter += AngleToVector(specialobjects[i].animation2 * 8 + specialobjects[i].rect.Y) * 1f;
                                    for (int j = 0; j < wavecount; j++)
                                    {
                                        // The dots rotate with the global `frame` at 1/28 radian
                                        // per frame. Their radius toggles between 15 and 20
                                        // depending on `frame` modulo `brickheight`.
                                        rotation = ((float)frame / 28 + MathHelper.ToRadians(j * wavedegrees));
                                        if (frame % brickheight >= 30) radius = 15f;
                                        else radius = 20f;
                                        spriteBatch.Draw(particlegraphics, wavecenter + AngleToVector(rotation) * radius, new Rectangle(213 + rotationoffset, 193, 62, 62), new Color(1f, 1f, 1f, portalbloomcolor.A / 255f * specialobjects[i].animation1 * (enemy_locked ? 0.8f : 0.7f)), rotation, new Vector2(31, 31), Vector2.One, SpriteEffects.None, 0);
                                    }
                                }
                            }

                            // Two counter-rotating ring sprites are drawn, at 0.4 instead of 0.9
                            // strength for hard-only portals outside hard mode. The counter is
                            // drawn once inside each iteration.
                            for (int j = 0; j < 2; j++)
                            {
                                Vector2 rotationcenter = new Vector2((float)rect.Center.X, (float)rect.Center.Y);
                                alphapulse = 0.2f + (float)Math.Sin((j + (specialobjects[i].animation2 * 16)) * Math.PI) * 0.01f;
                                if (specialobjects[i].hardmodeonly && !hardmode && !hmo) spriteBatch.Draw(itemgraphic, rotationcenter, new Rectangle(2 * 256, 7 * 256, 256, 256), new Color(portalbloomcolor, ((float)portalbloomcolor.A / 255f * specialobjects[i].animation1 * 0.4f)), specialobjects[i].animation2 * 20 * ((j * 2) - 1), Vector2.One * 128, alphapulse, j == 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                                else spriteBatch.Draw(itemgraphic, rotationcenter, new Rectangle(2 * 256, 7 * 256, 256, 256), new Color(portalbloomcolor, ((float)portalbloomcolor.A / 255f * specialobjects[i].animation1 * 0.9f)), specialobjects[i].animation2 * 20 * ((j * 2) - 1), Vector2.One * 128, alphapulse, j == 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                                // Offsetting by `j * π` puts the two copies of the counter one
                                // unit apart on opposite sides of the wobble.
                                rotationcenter += AngleToVector(j * MathHelper.Pi + specialobjects[i].animation2 * 8 + specialobjects[i].rect.Y) * 1f;

                                if (!specialobjects[i].hardmodeonly || hardmode || hmo)
                                {
                                    Color textcolor = portalbloomcolor;
                                    // Platform portals on normal backgrounds show the count in a
                                    // blue tint.
                                    if (specialobjects[i].platformtype > 0 && (bg.backgroundType != BackgroundType.Shadow)) textcolor = new Color(128, 128, 255);

                                    for (int k = 0; k < 2; k++)
                                    {
                                        // k = 0 is the outgoing value and needs `smallitems` ≥ 0,
                                        // meaning a count of at least 1. k = 1 is the incoming
                                        // value, one higher.
                                        if (k != 0 || smallitems >= 0)
                                        {
                                            if (k != 1 || smallitems + 1 >= 0)
                                            {
                                                // The values roll vertically. With a fraction of
                                                // 0.25, the old value is at alpha 0.75, raised 4
                                                // pixels, and the new value is at alpha 0.25, 12
                                                // pixels below, so the new value slides up as the
                                                // fraction grows.
                                                float smallfontalpha = 1.0f - smallitemalpha;
                                                float smallfontyoffset = -smallitemalpha;
                                                int smallitems2 = smallitems;
                                                if (k == 1)
                                                {
                                                    smallfontalpha = smallitemalpha;
                                                    smallfontyoffset = 1.0f - smallitemalpha;
                                                    smallitems2++;
                                                }

                                                if (specialobjects[i].platformtype == 0 && !enemy_locked)
                                                {
                                                    // Plain portals print the count with the alternate
                                                    // font and show the value plus one. From 10 upward
                                                    // they use a smaller size and a different vertical
                                                    // offset to fit two digits; the font is switched
                                                    // back right after.
                                                    font.UseAltFont(1);
                                                    if (smallitems2 >= 9)
                                                    {
                                                        font.DrawStringCenterOneFrame((smallitems2 + 1).ToString(), rotationcenter + new Vector2(0, smallfontyoffset * 16f - 18f), new Color(textcolor, specialobjects[i].animation1 * 0.9f * smallfontalpha), 29, 38);
                                                    }
                                                    else
                                                    {
                                                        font.DrawStringCenterOneFrame((smallitems2 + 1).ToString(), rotationcenter + new Vector2(0, smallfontyoffset * 16f - 25f), new Color(textcolor, specialobjects[i].animation1 * 0.9f * smallfontalpha), 40, 50);
                                                    }
                                                    font.UseAltFont(0);
                                                }
                                                else
                                                {
                                                    // The other portals take glyphs from `specialtiles`:
                                                    // 30-pixel cells in a 5-column grid on a 32-pixel
                                                    // pitch from y = 448, so index n sits at column n %
                                                    // 5, row n / 5.
                                                    if (smallitems2 >= 2 * 5)
                                                    {
                                                        // For 10 and above, the first glyph is the fixed
                                                        // cell at column 4, row 1. The second glyph is
                                                        // indexed by the value minus 10, and its spacing is
                                                        // tuned for remainders 0, 4 and 9.
                                                        smallfont = new Rectangle(1 * 128 + 1, 448 + 32 + 1, 30, 30);
                                                        smallitems2 -= 2 * 5;
                                                        smallfont2 = new Rectangle((smallitems2 % 5) * 32 + 1, 448 + (smallitems2 / 5) * 32 + 1, 30, 30);
                                                        if (smallitems2 == 0)
                                                        {
                                                            smallfontxoffset = 8f;
                                                            smalllettersxoffset = 2;
                                                        }
                                                        else if (smallitems2 == 4)
                                                        {
                                                            smallfontxoffset = 9.5f;
                                                            smalllettersxoffset = 0;
                                                        }
                                                        else if (smallitems2 == 9)
                                                        {
                                                            smallfontxoffset = 8f;
                                                            smalllettersxoffset = 0;
                                                        }
                                                        else
                                                        {
                                                            smallfontxoffset = 10f;
                                                            smalllettersxoffset = 0;
                                                        }
                                                        // Both glyphs are squeezed to 0.7 width and placed
                                                        // either side of the centre, with an extra nudge for
                                                        // remainder 0.
                                                        spriteBatch.Draw(specialtiles, rotationcenter + new Vector2(-smallfontxoffset + smalllettersxoffset, smallfontyoffset * 16), smallfont, new Color(textcolor, specialobjects[i].animation1 * 0.9f * smallfontalpha), 0, Vector2.One * 15, new Vector2(0.7f, 1f), SpriteEffects.None, 0);
                                                        spriteBatch.Draw(specialtiles, rotationcenter + new Vector2(smallfontxoffset + smalllettersxoffset, smallfontyoffset * 16), smallfont2, new Color(textcolor, specialobjects[i].animation1 * 0.9f * smallfontalpha), 0, Vector2.One * 15, new Vector2(0.7f, 1f), SpriteEffects.None, 0);
                                                    }
                                                    else
                                                    {
                                                        smallfont = new Rectangle((smallitems2 % 5) * 32 + 1, 448 + (smallitems2 / 5) * 32 + 1, 30, 30);
                                                        if (smallitems2 == 0)
                                                        {
                                                            // A zero count on a locked portal shows the cell at
                                                            // column 5, row 1 in place of the zero glyph.
                                                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                                            {
                                                                smallfont = new Rectangle(5 * 32 + 1, 448 + 32 + 1, 30, 30);
                                                            }
                                                        }
                                                        spriteBatch.Draw(specialtiles, rotationcenter + new Vector2(0, smallfontyoffset) * 16, smallfont, new Color(textcolor, specialobjects[i].animation1 * 0.9f * smallfontalpha), 0, Vector2.One * 15, 1f, SpriteEffects.None, 0);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            spriteBatch.End();
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                device.RenderState.BlendFunction = BlendFunction.Add;
            }
        }

        /// <summary>
        /// Draws a polyline through `points` as 3-pixel segments of colour `c`, each overlaid with
        /// a 1-pixel white core at the same alpha. The segment that starts at index `ignorepoint`
        /// is skipped; an index of `points.Length - 1` or more skips none.
        /// </summary>
        public void DrawPortalPart(Vector2[] points, int ignorepoint, Color c)
        {
            // The outer loop runs exactly once.
            for (int j = 0; j <= 0; j++)
            {
                // Only consecutive pairs are joined, since `i` stops before the last point, so the
                // modulo never wraps. A closed shape must repeat its first point at the end.
                for (int i = 0; i < points.Length - 1; i++)
                {
                    if (i != ignorepoint)
                    {
                        Vector2 start = points[i];
                        Vector2 end = points[(i + 1) % points.Length];
                        float angle = AngleTo(start, end); float dist = (float)Math.Sqrt(DistanceSq(start, end)); float thickness = 3f;

                        // The 1×1 pixel is scaled to the segment's length and thickness and
                        // rotated to its angle. The origin's y of 0.5 centres the thickness on the
                        // line.
                        spriteBatch.Draw(whitepixel, start, null, c, angle, new Vector2(0, 0.5f), new Vector2(dist, thickness), SpriteEffects.None, 0);
                        spriteBatch.Draw(whitepixel, start, null, new Color((byte)255, (byte)255, (byte)255, c.A), angle, new Vector2(0, 0.5f), new Vector2(dist, 1f), SpriteEffects.None, 0);
                    }
                }
            }
        }
    }
}
