/*
 * Renders one frame of the mission select menu as back-to-front layers, each inside its own
 * SpriteBatch Begin/End pair using globaloffsetmatrix. A character portrait slides and fades in
 * with missionmenupercent, then is redrawn additively through secretmenufx. A red, blue or purple
 * screen tint follows selectmodedisplay, and pack-creation mode adds a numbered list of the chosen
 * levels. The canvas band opens from y 304, takes a background color blended across page changes,
 * and holds outlined cells decoded from the worldconnections bytes. Icons are then drawn in
 * several passes, each with its own effect and texture slots, followed by an optional window, the
 * font's text passes, animated scroll arrows and, when packmenudisplay is positive, the two-page
 * pack export menu; several batches span nested blocks, so each Begin must stay paired with an End
 * on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Security.Cryptography;


namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Begins its own batches, so it must be entered with none open; on return sampler 0 is
        /// left in wrap mode, texture slot 1 holds textbg, and icons flagged regenImage have
        /// rebuilt their images.
        /// </summary>
        public void DrawMissionMenu(SpriteBatch spriteBatch, Texture2D whitepixel)
        {
            // Portraits are drawn only when both character textures exist, though only the one
            // chosen by currentCharacter (0 or 1) is used; any other value draws neither.
            if (charselect1 != null && charselect2 != null)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // Character 0 slides in from the left: x = 100 - (1 - missionmenupercent) * 100
                // goes from 0 at percent 0 to 100 at percent 1, and alpha equals the percent. The
                // source is a 350x512 strip starting at x 400, scaled by 1.1 about its center.
                if (currentCharacter == 0)
                {
                    spriteBatch.Draw(charselect1, new Vector2(100 - (1f - missionmenupercent) * 100f, 340), new Rectangle(400, 0, 350, 512), new Color(1f, 1f, 1f, missionmenupercent), 0, new Vector2(350 / 2f, 256), 1.1f, SpriteEffects.None, 0f);
                }
                // Character 1 enters from the right instead, x going from 800 down to 700, and
                // reaches only 0.9 alpha.
                if (currentCharacter == 1)
                {
                    spriteBatch.Draw(charselect2, new Vector2(700 + (1f - missionmenupercent) * 100f, 340), new Rectangle(400, 0, 350, 512), new Color(1f, 1f, 1f, missionmenupercent * 0.9f), 0, new Vector2(350 / 2f, 256), 1.1f, SpriteEffects.None, 0f);
                }
                spriteBatch.End();

                Cheats.Active(Cheat.SecretMenu);
                // The overlay pass is stronger while the SecretMenu cheat is active, alpha 0.8
                // against 0.3.
                if (Cheats.Active(Cheat.SecretMenu))
                {
                    secretmenufx.Parameters["alpha"].SetValue(0.8f);
                }
                else
                {
                    secretmenufx.Parameters["alpha"].SetValue(0.3f);
                }
                // anim rises by 1 every 60 menu frames; the other parameters are constants set
                // again every frame.
                secretmenufx.Parameters["anim"].SetValue(menuframe / 60f);
                secretmenufx.Parameters["resolution"].SetValue(2);
                secretmenufx.Parameters["scroll"].SetValue(Vector2.Zero);
                secretmenufx.Parameters["scale"].SetValue(new Vector2(1f, 2f));
                secretmenufx.Parameters["texturesize"].SetValue(new Vector2(1f, 0.5f));
                secretmenufx.Parameters["binarymult"].SetValue(-1);
                secretmenufx.Parameters["binaryadd"].SetValue(1);
                // The effect pass reads device texture slots 1 and 2, so binary and transition are
                // bound before it begins; they are not cleared here, and slot 1 is reassigned
                // later.
                device.Textures[1] = binary;
                device.Textures[2] = transition;

                // Repeats the same portrait draw with additive blending through the effect's first
                // pass, adding the effect output over the plainly drawn portrait; position, source
                // and origin must match the first pass for the two to line up.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                secretmenufx.Begin();
                secretmenufx.CurrentTechnique.Passes[0].Begin();
                if (currentCharacter == 0)
                {
                    spriteBatch.Draw(charselect1, new Vector2(100 - (1f - missionmenupercent) * 100f, 340), new Rectangle(400, 0, 350, 512), new Color(1f, 1f, 1f, missionmenupercent), 0, new Vector2(350 / 2f, 256), 1.1f, SpriteEffects.None, 0f);
                }
                if (currentCharacter == 1)
                {
                    spriteBatch.Draw(charselect2, new Vector2(700 + (1f - missionmenupercent) * 100f, 340), new Rectangle(400, 0, 350, 512), new Color(1f, 1f, 1f, missionmenupercent*0.9f), 0, new Vector2(350 / 2f, 256), 1.1f, SpriteEffects.None, 0f);
                }
                secretmenufx.CurrentTechnique.Passes[0].End();
                secretmenufx.End();
                spriteBatch.End();
            }

            // The canvas band opens outward from y 304 as missionmenupercent goes from 0 to 1, top
            // moving to 109 and bottom to 500. At 0.5 the top is (int)206.5 = 206 and the bottom
            // is 402.
            int canvastop = (int)MathHelper.Lerp(304, 109, missionmenupercent);
            int canvasbottom = (int)MathHelper.Lerp(304, 500, missionmenupercent);

            // selectmodedisplay is signed: zero skips the tint, its magnitude scales the overlay
            // alpha, and its sign picks the color below.
            if (selectmodedisplay != 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

                // In pack-creation mode a purple wash covers the screen, a darker one covers
                // everything below the canvas, and the selected level names are listed in that
                // lower area.
                if (creatingpack && levelpackstrings != null)
                {
                    spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0.75f, 0, 0.75f, (selectmodedisplay) * 0.4f));

                    spriteBatch.Draw(whitepixel, new Rectangle(0, canvasbottom, screenwidth, screenheight), new Color(0.25f, 0, 0.25f, (selectmodedisplay) * 0.7f));

                    // The list is a grid of up to 4 rows by 4 columns; an empty pack uses one
                    // column so the three help lines are centered.
                    bool packempty = levelpackstrings.Count() == 0;
                    int packskip = 0;

                    int cols = 4;
                    int rows = 4;
                    if (packempty)
                    {
                        cols = 1;
                    }
                    int width = screenwidth / cols;

                    // With more than 16 entries the oldest are skipped so the newest show, and the
                    // skip is rounded up to a multiple of 4 so every shown row starts on a column
                    // boundary. Example: 19 entries give skip 3, rounded to 4, showing entries 5
                    // to 19 in four rows.
                    bool flow = levelpackstrings.Count() > cols * rows;
                    if (flow)
                    {
                        packskip = levelpackstrings.Count() - (cols * rows);

                        while (packskip % 4 != 0)
                        {
                            packskip++;
                        }
                    }

                    List<string> packlabels = new List<string>();
                    if (packempty)
                    {
                        packlabels.Add("Select any number of levels above, and then click");
                        packlabels.Add("the \"Create Level Pack\" button to save them all");
                        packlabels.Add("into one file to give to your friends!");
                    }
                    else
                    {
                        for (int entryindex = packskip; entryindex < levelpackstrings.Count(); entryindex++)
                        {
                            // The display name is read from levelpackstringnames at the same index
                            // as levelpackstrings, so the two lists are expected to line up.
                            string packlabel = levelpackstringnames[entryindex];
                            // Each backslash found drops everything up to and including it and
                            // restarts the scan from the start, leaving only the text after the
                            // last backslash: "a\b\c" becomes "c".
                            for (int i = 0; i < packlabel.Length; i++)
                            {
                                if (packlabel[i] == '\\')
                                {
                                    packlabel = packlabel.Remove(0, i + 1);
                                    i = -1;
                                }
                            }
                            // The number is the entry's 1-based position in the whole pack, not in
                            // the visible part, so skipping entries leaves the numbering
                            // unchanged.
                            packlabel = (entryindex + 1) + ". " + packlabel;

                            string ending = "";
                            // Characters are trimmed one at a time from the end until the label
                            // plus "..." fits in the column width less 20 at size 24; a label that
                            // fits at once gets no ellipsis.
                            while (Font.GetStringWidth(packlabel + ending, 24) > width - 20)
                            {
                                packlabel = packlabel.Remove(packlabel.Length - 1);
                                ending = "...";
                            }
                            packlabel += ending;

                            packlabels.Add(packlabel);
                        }
                    }

                    // k counts alongside i and fills the grid row by row, so the label at index 5
                    // in a 4-column grid lands in column 1 of row 1.
                    int k = 0;
                    for (int i = 0; i < packlabels.Count(); i++)
                    {
                        int col = k % cols;
                        int row = k / cols;

                        Color packcolor = Color.White;

                        // Columns are centered on screenwidth / 2 and spaced width - 4 apart; with
                        // 4 columns the offsets are -1.5, -0.5, 0.5 and 1.5 steps, and with one
                        // column the label sits at the center.
                        float xpos = screenwidth / 2 + ((float)col - ((float)(cols - 1) / 2f)) * ((float)width - 4);

                        string text = packlabels[i];
                        // Each label is drawn twice with only the last two arguments changed, 4,4
                        // then 2,2, on rows 20 pixels apart starting just below canvasbottom.
                        font.DrawStringCenterOneFrameShadow(text, new Vector2(xpos, canvasbottom + 2 + row * 20), packcolor, new Color(0, 0, 0, 0.7f), 24, 24, 4, 4);
                        font.DrawStringCenterOneFrameShadow(text, new Vector2(xpos, canvasbottom + 2 + row * 20), packcolor, new Color(0, 0, 0, 0.7f), 24, 24, 2, 2);

                        k++;
                    }
                }
                else
                {
                    // Negative values tint red and positive values blue, with alpha
                    // |selectmodedisplay| * 0.4.
                    if (selectmodedisplay < 0)
                    {
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 0, 0, (-selectmodedisplay) * 0.4f));
                    }
                    else
                    {
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 1, (selectmodedisplay) * 0.4f));
                    }
                }

                spriteBatch.End();
            }

            // Pages numbered missionmenunumbuiltinpages and up are custom pages, and
            // backgroundswitched says whether the custom look applies. Moving into custom pages it
            // turns on at the transition's halfway point, it stays on between custom pages, and
            // moving back it holds until halfway; between built-in pages it stays false.
            bool backgroundswitched = false;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            if (missionmenupage >= missionmenunumbuiltinpages && missionmenulastpage < missionmenunumbuiltinpages)
            {
                backgroundswitched = missionmenutransitionpercent > 0.5f;
            }
            else if (missionmenupage >= missionmenunumbuiltinpages)
            {
                backgroundswitched = true;
            }
            else if (missionmenupage < missionmenunumbuiltinpages && missionmenulastpage >= missionmenunumbuiltinpages)
            {
                backgroundswitched = missionmenutransitionpercent < 0.5f;
            }
            Color bgcolor;
            // During a transition the background blends from the last page's color to the new one;
            // at 1 or above the new color is used as is.
            if (missionmenutransitionpercent < 1)
            {
                bgcolor = Color.Lerp(GetPageBgColor(missionmenulastpage), GetPageBgColor(missionmenupage), missionmenutransitionpercent);
            }
            else
            {
                bgcolor = GetPageBgColor(missionmenupage);
            }
            // Fills the band, then draws 2-pixel half-white rules just above canvastop and
            // starting at canvasbottom.
            spriteBatch.Draw(whitepixel, new Rectangle(0, canvastop, screenwidth, canvasbottom - canvastop), bgcolor);

            spriteBatch.Draw(whitepixel, new Rectangle(0, canvastop - 2, screenwidth, 2), new Color(1f, 1f, 1f, 0.5f));
            spriteBatch.Draw(whitepixel, new Rectangle(0, canvasbottom, screenwidth, 2), new Color(1f, 1f, 1f, 0.5f));
            spriteBatch.End();

            // endofrow[row] is set when any occupied cell in the row below has its top-edge bit
            // (32); every cell of a flagged row is later shortened by 6 pixels. The last row is
            // never flagged because it has no row below.
            bool[] endofrow = new bool[missionmenuperrow];
            for (int i = 0; i < worldconnections.Length; i++)
            {
                int row = i / missionmenuperrow;
                if (row < missionmenupercolumn - 1)
                {
                    byte connectbyte = worldconnections[i + missionmenuperrow];
                    if ((connectbyte & 32) > 0 && (connectbyte & 15) > 0)
                    {
                        endofrow[row] = true;
                    }
                }
            }

            // customblend is 0 on built-in pages, 1 on custom ones, and moves linearly between
            // them during a transition; it tightens row spacing by up to 4 pixels and drives the
            // row 0 and row 2 height changes below.
            float lastpagecustom = missionmenulastpage < missionmenunumbuiltinpages ? 0 : 1;
            float pagecustom = missionmenupage < missionmenunumbuiltinpages ? 0 : 1;

            float customblend = MathHelper.Lerp(lastpagecustom, pagecustom, missionmenutransitionpercent);

            int vspacinghere = missionmenuspacingy - (int)(customblend * 4);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            for (int i = 0; i < worldconnections.Length; i++)
            {
                // Each worldconnections byte holds a color index plus one in its low 4 bits, with
                // zero meaning no cell, and four edge flags in bits 16, 32, 64 and 128.
                if ((worldconnections[i] & 15) != 0)
                {
                    int col = i % missionmenuperrow;
                    int row = i / missionmenuperrow;

                    Vector2 pos;
                    // (missionmenuperrow - 1) / 2 is integer division, so with an odd count the
                    // middle column sits at screenwidth / 2. With 4 per row the offset is 1, the
                    // columns lie at -1, 0, 1 and 2 steps, and the grid sits half a column right
                    // of center.
                    pos.X = (col - (missionmenuperrow - 1) / 2) * missionmenuspacingx + screenwidth / 2;
                    pos.Y = missionmenutop + row * vspacinghere;
                    // Cell centers sit 11 pixels below missionmenutop + row * vspacinghere.
                    pos.Y += 11;

                    // The cell rectangle is one column wide and one row tall, centered on pos.
                    Rectangle rect = new Rectangle((int)pos.X - missionmenuspacingx / 2, (int)pos.Y - vspacinghere / 2, missionmenuspacingx, vspacinghere);
                    // On built-in pages row 0 loses 2 pixels at its top, and the trim shrinks to 0
                    // as customblend reaches 1; truncation makes it 1 pixel at a blend of 0.5. Row
                    // 2 instead loses up to 5 pixels at its bottom as the blend rises.
                    if (row == 0)
                    {
                        rect.Y += (int)(2f - customblend * 2f);
                        rect.Height -= (int)(2f - customblend * 2f);
                    }
                    if (row == 2)
                    {
                        rect.Height -= (int)(customblend * 5f);
                    }
                    byte connectbyte = worldconnections[i];

                    // colorind runs from 0 to 14, and only its remainder modulo 3 affects the fill
                    // color.
                    int colorind = (connectbyte & 15) - 1;
                    bool pr = (connectbyte & 16) > 0;
                    bool pt = (connectbyte & 32) > 0;
                    bool pl = (connectbyte & 64) > 0;
                    bool pb = (connectbyte & 128) > 0;
                    if (endofrow[row])
                    {
                        rect.Height -= 6;
                    }

                    // rect2 is a second rectangle one cell beyond the grid edge. The last column
                    // gets one on its right unless bit 64 is set, and the first column one on its
                    // left unless bit 16 is set; with a single column the left one wins. Otherwise
                    // it stays Empty with width 0.
                    Rectangle rect2 = Rectangle.Empty;
                    if (col == missionmenuperrow - 1 && !pl)
                    {
                        rect2 = rect;
                        rect2.X += rect.Width;
                    }
                    if (col == 0 && !pr)
                    {
                        rect2 = rect;
                        rect2.X -= rect.Width;
                    }

                    Color color;

                    // Before the switch, leaving from the last built-in page fills every cell red;
                    // otherwise colors cycle blue, green, magenta by colorind. After the switch
                    // they cycle white, blue, green.
                    if (!backgroundswitched)
                    {
                        if (missionmenulastpage == missionmenunumbuiltinpages - 1)
                        {
                            color = Color.Red;
                        }
                        else
                        {
                            if (colorind % 3 == 0)
                            {
                                color = new Color(0, 128, 255);
                            }
                            else if (colorind % 3 == 1)
                            {
                                color = new Color(0, 200, 100);
                            }
                            else
                            {
                                color = new Color(255, 50, 255);
                            }
                        }
                    }
                    else
                    {
                        if (colorind % 3 == 0)
                        {
                            color = new Color(255, 255, 255);
                        }
                        else if (colorind % 3 == 1)
                        {
                            color = new Color(0, 128, 255);
                        }
                        else
                        {
                            color = new Color(0, 255, 0);
                        }
                    }
                    // Fills are at most 0.1 alpha and fade to nothing as
                    // missionmenutransitionpercent reaches 1; the extension rectangle gets the
                    // same fill.
                    spriteBatch.Draw(whitepixel, rect, new Color(color, (1f - missionmenutransitionpercent) * 0.1f));
                    if (rect2.Width != 0)
                    {
                        spriteBatch.Draw(whitepixel, rect2, new Color(color, (1f - missionmenutransitionpercent) * 0.1f));
                    }

                    // Outlines are white and fade with the same transition value.
                    color = new Color(1f, 1f, 1f, 1f - missionmenutransitionpercent);

                    // Widens rect and heightens both rectangles by one pixel before the edge
                    // strips are cut from them; an Empty rect2 keeps width 0, so the check below
                    // still treats it as absent.
                    rect.Width += 1;
                    rect.Height += 1;
                    rect2.Height += 1;

                    int thickness = 1;
                    // Runs once, or twice when rect2 exists. Bit 16 draws the RectLeft strip, 32
                    // the top, 64 the RectRight strip and 128 the bottom. After the first pass
                    // rect becomes rect2 and the flags are rewritten for it: bottom always, top
                    // unless in row 0, no sides.
                    for (int outlinepass = 0; outlinepass < (rect2.Width > 0 ? 2 : 1); outlinepass++)
                    {
                        if (pr)
                        {
                            spriteBatch.Draw(whitepixel, RectLeft(rect, thickness), color);
                        }
                        if (pt)
                        {
                            spriteBatch.Draw(whitepixel, RectTop(rect, thickness), color);
                        }
                        if (pl)
                        {
                            spriteBatch.Draw(whitepixel, RectRight(rect, thickness), color);
                        }
                        if (pb)
                        {
                            spriteBatch.Draw(whitepixel, RectBottom(rect, thickness), color);
                        }
                        rect = rect2;
                        if (row != 0)
                        {
                            pt = true;
                        }

                        pb = true;

                        pr = false;
                        pl = false;
                    }
                }
            }

            spriteBatch.End();

            // Icons flagged regenImage rebuild their image here, while no batch begun by this
            // method is open.
            foreach (MissionIcon icon in icons)
            {
                if (icon.regenImage)
                {
                    icon.SetImage(spriteBatch);
                }
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            // Sampler 0 switches to wrap addressing for the icon passes and is not restored before
            // returning.
            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            {
                // Here row walks positions within a grid row (0 to missionmenuperrow - 1) and col
                // walks grid rows. The first numbottombuttons icons are the bottom buttons, so a
                // grid icon sits at col * missionmenuperrow + row + numbottombuttons, and indexes
                // past the list end are skipped. The brightness byte is 255 - menudarken * 255:
                // 255 at 0, 127 at 0.5, 0 at 1.
                for (int row = 0; row < missionmenuperrow; row++)
                {
                    for (int col = 0; col < missionmenupercolumn; col++)
                    {
                        if (col * missionmenuperrow + row + numbottombuttons < icons.Count())
                        {
                            icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer1(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255));
                        }
                    }
                }
                // In every pass the bottom buttons are drawn after the grid, so they land on top
                // of it.
                for (int col = 0; col < numbottombuttons; col++)
                {
                    icons[col].DrawLayer1(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255));
                }
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

                // The second layer of every icon goes through thresholdEffect.
                thresholdEffect.Begin();
                thresholdEffect.CurrentTechnique.Passes[0].Begin();
                {
                    // If drawing throws an AccessViolationException, the catch still ends the
                    // pass, the effect and the batch, so the next Begin does not find a batch
                    // already open.
                    try
                    {
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count())
                                {
                                    // A focused world marker is drawn once with focused cleared
                                    // and then again normally; the flag is restored between the
                                    // calls, so the icon's state is unchanged afterward.
                                    if (icons[col * missionmenuperrow + row + numbottombuttons].isworldmarker && icons[col * missionmenuperrow + row + numbottombuttons].focused)
                                    {
                                        icons[col * missionmenuperrow + row + numbottombuttons].focused = false;
                                        icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), false);
                                        icons[col * missionmenuperrow + row + numbottombuttons].focused = true;
                                    }
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), false);
                                }
                            }
                        }
                        for (int col = 0; col < numbottombuttons; col++)
                        {
                            icons[col].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), false);
                        }
                        thresholdEffect.CurrentTechnique.Passes[0].End();
                        thresholdEffect.End();
                        spriteBatch.End();
                    }
                    catch (AccessViolationException ex)
                    {
                        thresholdEffect.CurrentTechnique.Passes[0].End();
                        thresholdEffect.End();
                        spriteBatch.End();
                    }
                }

                // The rainbow texture goes into slot 1 for this pass. anim runs from 1 down toward
                // 0 over each 110 frames: 0.5 at menuframe 55, back to 1 at 110.
                device.Textures[1] = rainbow;
                thresholdEffectRainbow.Parameters["anim"].SetValue(1f - (menuframe % 110) / 110f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                thresholdEffectRainbow.Begin();
                thresholdEffectRainbow.CurrentTechnique.Passes[0].Begin();
                {
                    try
                    {
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                // Only focused world markers get this pass, layered over their
                                // normal second layer.
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count() && icons[col * missionmenuperrow + row + numbottombuttons].isworldmarker && icons[col * missionmenuperrow + row + numbottombuttons].focused)
                                {
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), false);
                                }
                            }
                        }
                        thresholdEffectRainbow.CurrentTechnique.Passes[0].End();
                        thresholdEffectRainbow.End();
                        spriteBatch.End();
                    }
                    catch (AccessViolationException ex)
                    {
                        thresholdEffectRainbow.CurrentTechnique.Passes[0].End();
                        thresholdEffectRainbow.End();
                        spriteBatch.End();
                    }
                }

                // Clears slot 1 so the rainbow texture does not carry into the later passes.
                device.Textures[1] = null;

                {
                    try
                    {
                        // The gradient pass repeats layer 2 for every icon with the last argument
                        // true; unlike the two passes above, its Begin sits inside the try.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        thresholdEffectGradient.Begin();
                        thresholdEffectGradient.CurrentTechnique.Passes[0].Begin();
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count())
                                {
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), true);
                                }
                            }
                        }
                        for (int col = 0; col < numbottombuttons; col++)
                        {
                            icons[col].DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(255 - menudarken * 255), true);
                        }
                        thresholdEffectGradient.CurrentTechnique.Passes[0].End();
                        thresholdEffectGradient.End();
                        spriteBatch.End();
                    }
                    catch (AccessViolationException ex)
                    {
                        thresholdEffectGradient.CurrentTechnique.Passes[0].End();
                        thresholdEffectGradient.End();
                        spriteBatch.End();
                    }
                }
                {
                    try
                    {
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                // Directory icons are drawn before the next Begin, while no batch
                                // from this method is open.
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count() && icons[col * missionmenuperrow + row + numbottombuttons].isdirectory)
                                {
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawDirectory(spriteBatch, whitepixel, gradienttrans, gradientmirror, happyfunmedal, font, (byte)(255 - menudarken * 255));
                                }
                            }
                        }
                        // On the normal path this batch stays open past the try: layer 3 and the
                        // error messages go into it, and the window block below ends it on both of
                        // its branches.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count())
                                {
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawLayer3(spriteBatch, whitepixel, gradienttrans, gradientmirror, happyfunmedal, font, (byte)(255 - menudarken * 255));
                                }
                            }
                        }
                        for (int col = 0; col < numbottombuttons; col++)
                        {
                            icons[col].DrawLayer3(spriteBatch, whitepixel, gradienttrans, gradientmirror, happyfunmedal, font, (byte)(255 - menudarken * 255));
                        }

                        // Error messages come last in the batch, so they sit above every icon's
                        // third layer.
                        for (int row = 0; row < missionmenuperrow; row++)
                        {
                            for (int col = 0; col < missionmenupercolumn; col++)
                            {
                                if (col * missionmenuperrow + row + numbottombuttons < icons.Count())
                                {
                                    icons[col * missionmenuperrow + row + numbottombuttons].DrawErrorMessage(spriteBatch, font, whitepixel, gradienttrans);
                                }
                            }
                        }
                        for (int col = 0; col < numbottombuttons; col++)
                        {
                            icons[col].DrawErrorMessage(spriteBatch, font, whitepixel, gradienttrans);
                        }
                    }
                    catch (AccessViolationException ex)
                    {
                        spriteBatch.End();
                    }

                    {
                        // The level window is 340x240 and raised 30 pixels; a confirmation takes
                        // priority with a centered 300x150 window. Either draws a black 128-alpha
                        // shadow offset by 10 pixels, a rainbow border animated by icons[0].frame
                        // over 180 frames, and a black fill, then ends the batch.
                        if (missionmenulevelselected || confirmationwindow)
                        {
                            int width = 340;
                            int height = 240;
                            int windowyoffset = -30;
                            if (confirmationwindow)
                            {
                                width = 300;
                                height = 150;
                                windowyoffset = 0;
                            }
                            spriteBatch.Draw(whitepixel, new Rectangle(screenwidth / 2 - width / 2 + 10, screenheight / 2 - height / 2 + windowyoffset + 10, width, height), null, new Color(0, 0, 0, 128), 0, Vector2.Zero, SpriteEffects.None, 0);

                            // Reads icons[0], so the icon list must not be empty when a window is
                            // shown.
                            DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, (icons[0].frame % 180) / 180f, 1, 1, 2, screenwidth / 2, screenheight / 2 + windowyoffset, width, height);

                            spriteBatch.Draw(whitepixel, new Rectangle(screenwidth / 2 - width / 2, screenheight / 2 - height / 2 + windowyoffset, width, height), null, new Color(0, 0, 0, 255), 0, Vector2.Zero, SpriteEffects.None, 0);

                            spriteBatch.End();

                            // The window face is the gradient texture tinted cyan through
                            // windowEffect, with transition and clouds in slots 1 and 2. ystretch
                            // is the aspect ratio: 340/240 ≈ 1.42, or 300/150 = 2. Both slots are
                            // cleared afterward.
                            device.Textures[1] = transition;
                            device.Textures[2] = clouds;
                            windowEffect.Parameters["texturescroll"].SetValue(textscroll);
                            windowEffect.Parameters["ystretch"].SetValue((float)width / (float)height);
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            windowEffect.Begin();
                            windowEffect.CurrentTechnique.Passes[0].Begin();
                            spriteBatch.Draw(gradient, new Rectangle(screenwidth / 2 - width / 2, screenheight / 2 - height / 2 + windowyoffset, width, height), null, new Color(0, 255, 255, 200), 0, Vector2.Zero, SpriteEffects.None, 0);
                            windowEffect.CurrentTechnique.Passes[0].End();
                            windowEffect.End();
                            spriteBatch.End();
                            device.Textures[1] = null;
                            device.Textures[2] = null;
                        }
                        else
                        {
                            // With no window showing, the batch left open by the icon layers is
                            // simply ended.
                            spriteBatch.End();
                        }
                    }

                    // textbg is bound to slot 1 for textEffect and stays bound after this method
                    // returns.
                    device.Textures[1] = textbg;

                    textEffect.Parameters["texturescroll"].SetValue(textscroll);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    // DrawAllStrings with second argument 1, 2 and 3 runs under plain alpha
                    // blending first; argument 0 then runs through textEffect, which gets the same
                    // texturescroll as the window.
                    font.DrawAllStrings(2, 1);
                    font.DrawAllStrings(2, 2);
                    font.DrawAllStrings(2, 3);
                    spriteBatch.End();

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    textEffect.Begin();
                    textEffect.CurrentTechnique.Passes[0].Begin();
                    font.DrawAllStrings(2, 0);
                    textEffect.CurrentTechnique.Passes[0].End();
                    textEffect.End();
                    spriteBatch.End();

                    {
                        // Both scroll arrows sit at y 270, the right one at x 730 and the left one
                        // at x 70 turned by pi. They bob in opposite directions by up to 3 pixels
                        // with sin(scrollarrowpos * 2), and their alphas come from scrollarrowr
                        // and scrollarrowl.
                        float y = 270f;
                        
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        // Frames are 32x86 cells along y 400 of pauseborder, with the origin at
                        // each frame's vertical middle.
                        spriteBatch.Draw(pauseborder, new Vector2(730 + (int)Math.Round(Math.Sin((double)(scrollarrowpos * 2f)) * 3.0), y), new Rectangle((int)(scrollarrowframe) * 32, 400, 32, 86), new Color(Color.White, scrollarrowr), 0, new Vector2(0, 43), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(pauseborder, new Vector2(70 - (int)Math.Round(Math.Sin((double)(scrollarrowpos * 2f)) * 3.0), y), new Rectangle((int)(scrollarrowframe) * 32, 400, 32, 86), new Color(Color.White, scrollarrowl), MathHelper.Pi, new Vector2(0, 43), 1f, SpriteEffects.None, 0f);
                        // The next frame, wrapping after 8, is laid over the current one at alpha
                        // times the fractional part of scrollarrowframe, so frames cross-fade: at
                        // 2.25, frame 2 shows fully and frame 3 at 0.25.
                        spriteBatch.Draw(pauseborder, new Vector2(730 + (int)Math.Round(Math.Sin((double)(scrollarrowpos * 2f)) * 3.0), y), new Rectangle((int)((scrollarrowframe + 1) % 8) * 32, 400, 32, 86), new Color(Color.White, scrollarrowr * (scrollarrowframe % 1)), 0, new Vector2(0, 43), 1f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(pauseborder, new Vector2(70 - (int)Math.Round(Math.Sin((double)(scrollarrowpos * 2f)) * 3.0), y), new Rectangle((int)((scrollarrowframe + 1) % 8) * 32, 400, 32, 86), new Color(Color.White, scrollarrowl * (scrollarrowframe % 1)), MathHelper.Pi, new Vector2(0, 43), 1f, SpriteEffects.None, 0f);

                        // packmenudisplay acts as a page position: near 1 shows the rename-option
                        // page, near 2 the tag page, and values between fade one out and the other
                        // in. The screen dims to 0.8 alpha once it reaches 1.
                        if (packmenudisplay > 0)
                        {
                            float dimalpha = Math.Min(packmenudisplay, 1);
                            spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0f, dimalpha * 0.8f));

                            // packpercent is row 0's highlight, 1 minus packoptiondisplay clamped
                            // to 0..1, and row 1 gets its complement at the end of each pass:
                            // packoptiondisplay 0.25 gives 0.75 and 0.25.
                            float packpercent = 1 - MathHelper.Clamp(packoptiondisplay, 0, 1);
                            // page2percent peaks at 1 when packmenudisplay is 1 and falls to 0 at
                            // 0 and at 2; at 1.5 it is 0.5.
                            if (1 - Math.Abs(packmenudisplay - 1) > 0f)
                            {
                                float page2percent = (1 - Math.Abs(packmenudisplay - 1));
                                for (int row = 0; row < 2; row++)
                                {
                                    // A new icon is built every frame, so its state comes from the
                                    // constructor and these Update calls alone: 30 + menuframe %
                                    // 110 of them, between 30 and 139, with focus given to the row
                                    // matching missionmenucursorbottom.
                                    MissionIcon icon = new MissionIcon(-8, 2, row, spriteBatch, whitepixel, "", "", false, false, new LevelSaveData(), "", currentCharacter);

                                    int lotsofupdates = 30 + menuframe % 110;
                                    for (int updateloop = 0; updateloop < lotsofupdates; updateloop++)
                                    {
                                        icon.Update(row == missionmenucursorbottom);
                                    }

                                    // focuspercent is then overwritten with packpercent *
                                    // packmenudisplay, replacing whatever the updates left.
                                    icon.focuspercent = packpercent * packmenudisplay;
                                    icon.DrawLayer1(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(page2percent * 255.0));
                                    icon.DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(page2percent * 255.0), true);
                                    icon.DrawLayer3(spriteBatch, whitepixel, gradienttrans, gradientmirror, happyfunmedal, font, (byte)(page2percent * 255.0));

                                    string text;
                                    string optiondescription;

                                    if (row == 0)
                                    {
                                        text = "auto-rename files";
                                        optiondescription = "Anyone who downloads your pack will see the levels in the exact order you selected them. (Recommended!)";
                                    }
                                    else
                                    {
                                        text = "keep filenames";
                                        optiondescription = "None of the level filenames will be altered, so they will appear in alphabetical order unless you manually changed them.";
                                    }

                                    // Text brightness goes from 0.5 gray when unhighlighted to
                                    // white when highlighted, with page2percent as alpha.
                                    Color textcolor = new Color(packpercent * 0.5f + 0.5f, packpercent * 0.5f + 0.5f, packpercent * 0.5f + 0.5f, page2percent);

                                    font.UseAltFont(1);
                                    font.DrawStringCenterOneFrameShadow(text, icon.position + new Vector2(0, -60), textcolor, new Color(0, 0, 0, 0.5f * page2percent), 32, 32, 4, 4);
                                    font.UseAltFont(0);
                                    // Descriptions are wrapped to width 300 at size 24 and drawn
                                    // 20 pixels apart, starting 30 above the icon.
                                    var descriptionlines = Font.SplitString(optiondescription, 300, 24);
                                    for (int j = 0; j < descriptionlines.Count(); j++)
                                    {
                                        font.DrawStringCenterOneFrameShadow(descriptionlines[j], icon.position + new Vector2(0, -30 + j * 20), textcolor, new Color(0, 0, 0, 0.9f * page2percent), 24, 24, 2, 2);
                                    }

                                    packpercent = 1 - packpercent;
                                }
                            }

                            // The tag page shows while packmenudisplay is within 1 of 2, with its
                            // alpha clamped to 0..1.
                            if (1 - Math.Abs(packmenudisplay - 2) > 0)
                            {
                                int shift = -30;
                                int hiddenrowshift = 0;
                                // When local copies cannot be tagged, row 1 (the checkbox) is
                                // skipped and the tag box moves up 20 pixels. The ok button takes
                                // the checkbox's place, its y becoming 390 - 100 - 20 = 270
                                // instead of 330, and it takes the highlight for option 1.
                                if (!allowtotaglocals)
                                {
                                    shift -= 20;
                                    hiddenrowshift = -20;
                                }

                                float tagpagepercent = MathHelper.Clamp(1 - Math.Abs(packmenudisplay - 2), 0, 1);
                                for (int row = 0; row < 3; row++)
                                {
                                    if (!(row == 1 && !allowtotaglocals))
                                    {
                                        if (row == 2 && !allowtotaglocals)
                                        {
                                            packpercent = (1 - Math.Abs(packoptiondisplay - 1)) * tagpagepercent;
                                        }
                                        else
                                        {
                                            packpercent = (1 - Math.Abs(packoptiondisplay - row)) * tagpagepercent;
                                        }
                                        packpercent = MathHelper.Clamp(packpercent, 0, 1);

                                        // Rows use icon ids -9, -11 and -10 and are given fixed
                                        // positions and sizes after updating; each position moves
                                        // up and left by 2 pixels per unit of focuspercent.
                                        MissionIcon icon = new MissionIcon(new int[] { -9, -11, -10 }[row], 2, 0, spriteBatch, whitepixel, "", "", false, false, new LevelSaveData(), "", currentCharacter);

                                        int lotsofupdates = 30 + menuframe % 110;
                                        for (int updateloop = 0; updateloop < lotsofupdates; updateloop++)
                                        {
                                            icon.Update(missionmenucursorx == row);
                                        }
                                        icon.focuspercent = packpercent * packmenudisplay;

                                        if (row == 0)
                                        {
                                            icon.position = new Vector2(screenwidth / 2, 200 + hiddenrowshift) + new Vector2(-2, -2) * icon.focuspercent;
                                            icon.width = 180;
                                            icon.height = 70;
                                        }
                                        if (row == 1)
                                        {
                                            icon.position = new Vector2(screenwidth / 2 - 165, 300 + shift + hiddenrowshift) + new Vector2(-2, -2) * icon.focuspercent;
                                            icon.width = 40;
                                            icon.height = 40;
                                        }
                                        if (row == 2)
                                        {
                                            icon.position = new Vector2(screenwidth / 2, 390 + shift * 2 + hiddenrowshift) + new Vector2(-2, -2) * icon.focuspercent;
                                            icon.width = 100;
                                            icon.height = 40;
                                        }

                                        icon.DrawLayer1(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(tagpagepercent * 255.0));
                                        icon.DrawLayer2(spriteBatch, whitepixel, gradienttrans, gradientmirror, font, (byte)(tagpagepercent * 255.0), true);
                                        icon.DrawLayer3(spriteBatch, whitepixel, gradienttrans, gradientmirror, happyfunmedal, font, (byte)(tagpagepercent * 255.0));

                                        // With taglocals set, the checkbox shows two 2x2 pixels
                                        // stretched into bars and turned ±45 degrees. Layer 0 is
                                        // black and 20x3, and layer 1 on top is 19x2 and goes from
                                        // gray to white with the highlight, so the cross has a
                                        // dark edge. When unset, the box is dimmed by a 0.7 black
                                        // fill.
                                        if (row == 1)
                                        {
                                            if (taglocals)
                                            {
                                                for (int checklayer = 0; checklayer <= 1; checklayer++)
                                                {
                                                    for (int checkside = -1; checkside <= 1; checkside += 2)
                                                    {
                                                        spriteBatch.Draw(whitepixel, icon.position, new Rectangle(0, 0, 2, 2), new Color((0.5f + packpercent / 2) * checklayer, (0.5f + packpercent / 2) * checklayer, (0.5f + packpercent / 2) * checklayer, tagpagepercent), checkside * MathHelper.Pi / 4, Vector2.One, new Vector2(20 - checklayer, 3 - checklayer), SpriteEffects.None, 1f);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                spriteBatch.Draw(whitepixel, new Rectangle((int)icon.position.X - icon.width / 2, (int)icon.position.Y - icon.height / 2, icon.width, icon.height), new Color(0, 0, 0, tagpagepercent * 0.7f));
                                            }
                                        }

                                        Color keycolor = new Color(packpercent * 0.5f + 0.5f, packpercent * 0.5f + 0.5f, packpercent * 0.5f + 0.5f, tagpagepercent);

                                        font.UseAltFont(1);

                                        // The tag shows as 8 character slots in 4 columns and 2
                                        // rows, slot k * 4 + tagcol, 30 pixels apart across and 35
                                        // down. While typing, the blue channel is halved and a "_"
                                        // cursor flashes at slot tag.Length; an empty tag outside
                                        // typing shows "-" in every slot.
                                        if (row == 0)
                                        {
                                            Color tagcolor = keycolor;
                                            if (input.enteringstring)
                                            {
                                                tagcolor.B /= 2;
                                            }
                                            for (int tagcol = 0; tagcol < 4; tagcol++)
                                            {
                                                for (int k = 0; k < 2; k++)
                                                {
                                                    string text = " ";
                                                    if (!input.enteringstring && tag.Length == 0)
                                                    {
                                                        text = "-";
                                                    }

                                                    if (k * 4 + tagcol < tag.Length)
                                                    {
                                                        text = tag[k * 4 + tagcol].ToString();
                                                    }
                                                    if (k * 4 + tagcol == tag.Length && input.enteringstring)
                                                    {
                                                        text = input.cursorflash <= 0.5f ? "_" : " ";
                                                    }
                                                    font.DrawStringCenterOneFrameShadow(text, icon.position + new Vector2(((float)tagcol - 1.5f) * 30, -37 + k * 35), tagcolor, new Color(0, 0, 0, 0.5f * tagpagepercent), 38, 38, 4, 4);

                                                    // With all 8 slots filled there is no free slot, so
                                                    // the flashing cursor is drawn over the last
                                                    // character.
                                                    if (tag.Length == 8 && tagcol == 3 && k == 1 && input.enteringstring)
                                                    {
                                                        font.DrawStringCenterOneFrameShadow(input.cursorflash <= 0.5f ? "_" : " ", icon.position + new Vector2(((float)tagcol - 1.5f) * 30, -37 + k * 35), tagcolor, new Color(0, 0, 0, 0.5f * tagpagepercent), 38, 38, 4, 4);
                                                    }
                                                }
                                            }
                                        }
                                        if (row == 2)
                                        {
                                            // The ok label uses alt font 1 at size 40; the prompts
                                            // below switch back to font 0.
                                            font.DrawStringCenterOneFrameShadow("ok", icon.position + new Vector2(0, -21), keycolor, new Color(0f, 0f, 0f, 1f * tagpagepercent), 40, 40, 1, 1);
                                        }

                                        font.UseAltFont(0);

                                        if (row == 0)
                                        {
                                            font.DrawStringCenterOneFrameShadow("Enter tag:", icon.position + new Vector2(-40, -70), keycolor, new Color(0, 0, 0, 0.5f * tagpagepercent), 32, 32, 4, 4);
                                        }

                                        if (row == 1)
                                        {
                                            font.DrawStringOneFrameShadow("Apply tag to local copies too?", icon.position + new Vector2(30, -17), keycolor, new Color(0, 0, 0, 0.5f * tagpagepercent), 30, 30, 4, 4);
                                        }
                                    }
                                }

                                // The note sits in a 400x128 box centered across the screen and
                                // moved up with the hidden row. Its text is wrapped to 260 at size
                                // 24 and starts 140 pixels in, with the "meowcat" image near the
                                // box's top-left corner.
                                Rectangle noteborder = new Rectangle(screenwidth / 2 - 200, 370 + hiddenrowshift, 400, 128);
                                spriteBatch.Draw(whitepixel, noteborder, new Color(0, 0.1f, 0, 0.5f * tagpagepercent));
                                DrawBorder(spriteBatch, whitepixel, new Color(1f, 1f, 1f, 0.8f * tagpagepercent), 1, noteborder.Center.X, noteborder.Center.Y, noteborder.Width, noteborder.Height);

                                var notelines = Font.SplitString("The tag appears on the level select screen for anyone who downloads the file. It's highly recommended to tag level packs to keep the folder neat!", 260, 24);
                                for (int j = 0; j < notelines.Count(); j++)
                                {
                                    font.DrawStringOneFrameShadow(notelines[j], new Vector2(noteborder.X + 140, noteborder.Top + j * 20), new Color(1f, 1f, 1f, tagpagepercent), new Color(0f, 0f, 0f, 0.9f * tagpagepercent), 24, 24, 2, 2);
                                }
                                spriteBatch.Draw(Content.Load<Texture2D>("meowcat"), new Vector2(noteborder.Left + 4, noteborder.Top - 4), new Color(1f, 1f, 1f, tagpagepercent));
                            }
                        }
                        // Ends the batch begun for the scroll arrows, which also holds every pack
                        // menu draw.
                        spriteBatch.End();
                    }
                }
            }
        }
    }
}
