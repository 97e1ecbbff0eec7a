/*
 * Draws the overlays of one menu tile, and a separate style for directory tiles. DrawLayer3 draws
 * in this order: borders and glows, badges or button faces, mode medals, the sliding locked cover,
 * then the number and name text. It only calls Draw, so the caller must already have a SpriteBatch
 * open. DrawDirectory opens and closes its own batches: an additive glow ring, an alpha-blended
 * centre, then additive text. So it must be called with no batch open. Both are driven by per-icon
 * animation fields (focuspercent, openpercent, missionmenupercent, frame) and by menu-wide flags
 * such as creatingpack.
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
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class MissionIcon
        {
            public void DrawLayer3(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Texture2D happyfunmedal, Font font, byte alpha)
            {
                // A position of exactly Vector2.Zero is treated as an icon that has not been
                // placed yet, so nothing is drawn for it.
                if (position == Vector2.Zero) { return; }
                int w = GetWidth2();
                int h = GetHeight2();
                // The border shade darkens as focus rises: 200 when unfocused, 100 at focuspercent
                // 0.5, and 0 when fully focused.
                byte shade = (byte)(200 - 200f * focuspercent);
                if (empty)
                {
                    // Empty slots lose up to half of that shade as they open, so at shade 200 and
                    // openpercent 1 the shade becomes 100.
                    shade = (byte)(shade - (shade / 2) * openpercent);
                }

                if (isworldmarker || isdirectory)
                {
                    // World markers and directories fade their border while opening. The factor (1
                    // - openpercent) * 4 is clamped to 0..1, so it stays 1 up to openpercent 0.75
                    // and reaches 0 at 1. At 0.875 it is 0.5, so alpha 255 becomes 127.
                    alpha = (byte)(alpha * MathHelper.Clamp((1 - openpercent) * 4, 0, 1));
                }

                Color bordercolor = new Color(shade,shade,shade, alpha);

                // This is true when the icon's level appears in levelpackstrings while a pack is
                // being built and the menu transition has settled. The compared name comes from
                // files[missionnum - 1] with its last four characters removed and then its first
                // eight dropped.
                bool createcroppedlevel = (creatingpack && missionnum >= 0 && !empty && missionmenutransitionpercent == 0 && levelpackstrings != null && levelpackstrings.Contains(files[missionnum - 1].Remove(files[missionnum - 1].Length - 4).Substring(8)));

                if (extramission || createcroppedlevel)
                {
                    // The number of glow rings grows with openpercent. At openpercent 1 the loop
                    // runs i = 1..21, giving 21 rings; at 0.5 it stops before 11, giving 10.
                    // Focused icons push each ring 10 pixels further out.
                    for (int i = 1; i < 22f * openpercent; i++)
                    {
                        int thickness = i;
                        if (focused)
                        {
                            thickness += 10;
                        }

                        // mod falls from about 0.955 on the innermost ring to about 0.045 on the
                        // outermost. Its square is the alpha, so the outer rings fade quickly.
                        // mod2 is kept at or above 0.
                        float mod = 1f - ((float)i / 22f);
                        float mod2 = TriangleWaveSin(mod * 3.14159f);
                        mod2 = Math.Max(0, 1 - mod2 * 1.3f);

                        Color glowcolor;
                        // The colour shows why the glow is drawn. Levels included in the pack
                        // being built keep green at full, hidden levels keep blue at full, and
                        // other extra missions keep red at full. The float Color constructor
                        // clamps the negative values of mod * 1.5 - 0.5 to 0.
                        if (createcroppedlevel)
                        {
                            glowcolor = new Color(mod * 1.5f - 0.5f, 1, mod2, mod * mod);
                        }
                        else if (IsLevelHidden(missionnum - 1, true))
                        {
                            glowcolor = new Color(mod2, mod * 1.5f - 0.5f, 1, mod * mod);
                        }
                        else
                        {
                            glowcolor = new Color(1, mod * 1.5f - 0.5f, mod2, mod * mod);
                        }
                        DrawBorder(spriteBatch, whitepixel, glowcolor, 1, (int)position.X, (int)position.Y, (int)w + thickness, (int)h + thickness);
                    }
                }

                if (data.IsBeatenOnHard(false) && !NoHardMode(missionnum, currentCharacter) && !creatingpack)
                {
                    // Levels beaten on hard get an animated rainbow border, except during pack
                    // creation or when the level has no hard mode. The phase (frame % 110) / 110
                    // cycles through 0..1 every 110 frames.
                    DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, ((frame % 110) / 110f), 1, 1, 1, (int)position.X, (int)position.Y, (int)w - 2, (int)h - 2);
                }

                if (data.IsPerfect(-1, true, true, true) && !focused && !creatingpack)
                {
                    // When data.IsPerfect(-1, ...) holds and the icon is unfocused, six inset
                    // borders are drawn. They shrink from 4 to 14 pixels smaller than the icon,
                    // and their alpha falls from 0.5 to about 0.083, forming an inner gold glow.
                    for (int i = 0; i < 6; i++)
                    {
                        DrawBorder(spriteBatch, whitepixel, new Color(1, 1, 0.5f, (1 - (i / 6f)) * 0.5f), 1, (int)position.X, (int)position.Y, (int)w - (2 + i) * 2, (int)h - (2 + i) * 2);
                    }
                }

                if (isworldmarker || isdirectory)
                {
                    // Focused markers and directories get two rainbow borders, shifted 2 pixels
                    // down, instead of the focus rings used by ordinary icons.
                    if (focused)
                    {
                        int YPOS = (int)position.Y + 2;
                        DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, ((frame % 110) / 110f), 1, 1, 2, (int)position.X, (int)YPOS, (int)w, (int)h);
                        DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, ((frame % 110) / 110f), 0, 1, 1, (int)position.X, (int)YPOS, (int)w, (int)h);
                    }
                }
                // Ordinary icons always get a base border. Markers and directories get it only
                // until they are fully open.
                if ((!isworldmarker && !isdirectory) || openpercent < 1)
                {
                    if (focused && !isworldmarker && !isdirectory)
                    {
                        // A focused ordinary icon gets a rainbow border, plus a half-transparent
                        // black ring 2 pixels out and a white ring 10 pixels out. Unfocused icons
                        // get a single border in the focus-darkened shade.
                        DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, ((frame % 110) / 110f), 1, 1, 4, (int)position.X, (int)position.Y, (int)w, (int)h);
                    }
                    else
                    {
                        DrawBorder(spriteBatch, whitepixel, bordercolor, 1, (int)position.X, (int)position.Y, (int)w, (int)h);
                    }
                    if (focused && !isworldmarker && !isdirectory)
                    {
                        DrawBorder(spriteBatch, whitepixel, new Color(0, 0, 0, 128), 1, (int)position.X, (int)position.Y, (int)w + 2, (int)h + 2);
                        DrawBorder(spriteBatch, whitepixel, Color.White, 1, (int)position.X, (int)position.Y, (int)w + 10, (int)h + 10);
                    }
                }

                // The shade is reused for the text and now brightens with focus instead: 190
                // unfocused, up to 255 when fully focused, which still fits in a byte.
                shade = (byte)(190 + 65f * focuspercent);
                bordercolor = new Color(shade, shade, shade, alpha);

                if (locked == false)
                {
                    // Level icons (missionnum >= 0) show required or boss badges. Negative numbers
                    // are menu buttons, which draw their own face and label.
                    if (missionnum >= 0)
                    {
                        if (isRequired)
                        {
                            // The origin of (32, 32) centres the 64-pixel cell on the icon's
                            // position. The horizontal scale of openpercent makes the badge widen
                            // as the icon opens.
                            spriteBatch.Draw(happyfunmedal, position, new Rectangle?(new Rectangle(192 + 0, 64, 64, 64)), new Color(1f, 1f, 1f, focuspercent * 0.3f + 0.7f), 0f, new Vector2(1f, 1f) * 32f, new Vector2(openpercent, 1), SpriteEffects.None, 0f);
                        }

                        if (isBoss)
                        {
                            // The boss badge stays fully opaque until the level is beaten. After
                            // that its alpha runs from 0.8 to 1 with focus.
                            spriteBatch.Draw(happyfunmedal, position, new Rectangle?(new Rectangle(192 + 0, 0, 64, 64)), new Color(1f, 1f, 1f, (data.IsBeaten(true) ? focuspercent * 0.2f + 0.8f : 1f)), 0f, new Vector2(1f, 1f) * 32f, new Vector2(openpercent, 1), SpriteEffects.None, 0f);
                        }
                    }
                    else
                    {
                        if (!focused)
                        {
                            // An unfocused button gets a one-pixel halo: the same image drawn two
                            // pixels larger underneath it.
                            spriteBatch.Draw(image, new Rectangle((int)position.X - w / 2 - 1, (int)position.Y - h / 2 - 1, w + 2, h + 2), new Color(1, 1, 1, alpha / 255f));
                        }
                        spriteBatch.Draw(image, new Rectangle((int)position.X - w / 2, (int)position.Y - h / 2, w, h), new Color(Color.Lerp(bottomcolor2unfocused, bottomcolor2focused, focuspercent), alpha));
                        spriteBatch.Draw(gradienttrans, new Rectangle((int)position.X - w / 2, (int)position.Y - h / 2, w, h), new Color(Color.Lerp(bottomcolor1unfocused, bottomcolor1focused, focuspercent), alpha));

                        // One button flashes, chosen by the sign of selectmode or by pack
                        // creation. A white fill is overlaid with flashcolor whose alpha follows
                        // sin(frame / 2), between 0 and 1, repeating about every 12.6 frames.
                        if ((selectmode < 0 && missionnum == -3) || (selectmode > 0 && missionnum == -1) || (creatingpack && missionnum == -6))
                        {
                            spriteBatch.Draw(whitepixel, new Rectangle((int)position.X - w / 2, (int)position.Y - h / 2, w, h), Color.White);
                            spriteBatch.Draw(whitepixel, new Rectangle((int)position.X - w / 2, (int)position.Y - h / 2, w, h), new Color(flashcolor, (float)Math.Sin((double)((float)frame / 2f)) * 0.5f + 0.5f));
                        }

                        // Label size by button id: 32 by default, 24 for -6 and -13, and 28 for -7
                        // because the second test overrides the first.
                        int sizeincreasehack = 32;
                        if (missionnum == -6 || missionnum == -7 || missionnum == -13)
                        {
                            sizeincreasehack = 24;
                        }
                        if (missionnum == -7)
                        {
                            sizeincreasehack = 28;
                        }

                        string drawstring = name;
                        // Button -6 changes its label once the pack being built holds at least one
                        // level.
                        if (missionnum == -6 && creatingpack && levelpackstrings != null && levelpackstrings.Count() > 0)
                        {
                            drawstring = "Create Level Pack";
                        }

                        // Each label is drawn twice: a black shadow 2 pixels to the right, then
                        // the coloured text. Moving it up by half the size centres it vertically.
                        font.DrawStringCenterOneFrame(drawstring, position + new Vector2(2, -sizeincreasehack / 2)
                            , new Color(0, 0, 0, (byte)(alpha * 0.8f)), sizeincreasehack, sizeincreasehack);
                        font.DrawStringCenterOneFrame(drawstring, position + new Vector2(0, -sizeincreasehack / 2)
                            , new Color(Color.Lerp(namecolorunfocused, namecolorfocused, focuspercent), alpha), sizeincreasehack, sizeincreasehack);


                        // During pack creation, every button except -6 and -8 through -11 is
                        // dimmed by a black overlay of alpha selectmodedisplay * 0.8.
                        if (creatingpack && missionnum != -6 && missionnum != -8 && missionnum != -9 && missionnum != -10 && missionnum != -11)
                        {
                            spriteBatch.Draw(image, new Rectangle((int)position.X - w / 2, (int)position.Y - h / 2, w, h), new Color(0, 0, 0, selectmodedisplay * 0.8f));
                        }
                    }


                    // Medals appear on unlocked, non-empty real levels outside pack creation, and
                    // on the marathon button (-5) only when marathon mode is unlocked and
                    // available.
                    if ((missionnum > 0 && locked == false && empty == false && !creatingpack) || (missionnum == -5 && MarathonModeUnlocked(false) && !MarathonModeUnavailable()))
                    {
                        int xx;
                        int yy;

                        if (missionnum != -5)
                        {
                            DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, false, new Color(255, 255, 150), 0, 0, -1);
                            // Each i maps to a quarter cell: (xx, yy) = (0,0), (1,0), (0,1),
                            // (1,1). The origin (1 - xx, 1 - yy) * 32 anchors every quarter on the
                            // icon's top-left corner, so the earned pieces meet there. This first
                            // pass draws black shadows at scale 0.5, shifted 2 pixels: +2 for
                            // column or row 0, -2 for 1.
                            for (int i = 0; i < 4; i++)
                            {
                                xx = i % 2;
                                yy = i / 2;
                                float offsetx = (xx - 0.5f) * -4;
                                float offsety = (yy - 0.5f) * -4;

                                if (data.IsPerfect(i, true, true, true))
                                {
                                    spriteBatch.Draw(happyfunmedal, position + new Vector2((-w / 2) + offsetx, (-h / 2) + offsety), new Rectangle?(new Rectangle(xx * 32, yy * 32, 32, 32)), Color.Black, 0f, new Vector2(1 - xx, 1 - yy) * 32f, 0.5f * openpercent, SpriteEffects.None, 0f);
                                }
                            }
                            // The white pass draws the same earned quarters at the smaller scale
                            // 0.35 over the shadows, so a dark outline stays visible around them.
                            for (int i = 0; i < 4; i++)
                            {
                                xx = i % 2;
                                yy = i / 2;

                                if (data.IsPerfect(i, true, true, true))
                                {
                                    spriteBatch.Draw(happyfunmedal, position + new Vector2(-w / 2, -h / 2), new Rectangle?(new Rectangle(xx * 32, yy * 32, 32, 32)), Color.White, 0f, new Vector2(1 - xx, 1 - yy) * 32f, 0.35f * openpercent, SpriteEffects.None, 0f);
                                }
                            }
                        }


                        // A level with only one mode shows one medal for that mode. Otherwise it
                        // shows normal (blue) and hard (red) medals. The marathon button always
                        // shows the normal medal, and shows the hard one only when
                        // MarathonModeUnlocked(true) holds.
                        if (missionnum != -5)
                        {
                            if (NoHardMode(missionnum, currentCharacter))
                            {
                                DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeaten(false), new Color(150, 200, 255), 1, 0, 0);
                            }
                            else if (NoNormalMode(missionnum, currentCharacter))
                            {
                                DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeatenOnHard(false), new Color(150, 200, 255), 1, 0, 0);
                            }
                            else
                            {
                                DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeaten(false), new Color(150, 200, 255), 1, 0, 0);
                                DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeatenOnHard(false), new Color(255, 150, 150), 0, 1, 1);
                            }
                        }
                        else
                        {
                            DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeaten(false), new Color(150, 200, 255), 0, 0, 0);
                            if (MarathonModeUnlocked(true))
                            {
                                DrawBeatenIcon(spriteBatch, happyfunmedal, openpercent, data.IsBeatenOnHard(false), new Color(255, 150, 150), 1, 0, 1);
                            }
                        }

                        // The shine frame cycles through three 64-pixel cells. k = shinepercent %
                        // 3 + 1 gives 1..3, and (k % 2, k / 2) selects (1,0), (0,1), then (1,1),
                        // never (0,0).
                        if ((int)shinepercent >= 1)
                        {
                            if (data.IsPerfect(-1, true, true, true))
                            {
                                xx = (((int)shinepercent % 3) + 1) % 2;
                                yy = (((int)shinepercent % 3) + 1) / 2;
                                spriteBatch.Draw(happyfunmedal, position + new Vector2((-w / 2), (-h / 2)), new Rectangle?(new Rectangle(xx * 64, yy * 64, 64, 64)), Color.White, 0f, Vector2.One * 32, 0.35f * openpercent, SpriteEffects.None, 0f);
                            }
                        }
                    }
                }

                // While opening, the locked cover is drawn as two strips of stagelocked that slide
                // apart. At openpercent 0.5 the first strip starts 32 pixels further right and is
                // 32 pixels wide. The second, taken 128 rows lower, shifts 32 pixels left. World
                // markers also fade the cover from 255 to 0 alpha.
                if (openpercent < 1f)
                {
                    Color lockedColor = Color.White;
                    if (isworldmarker)
                    {
                        lockedColor.A = (byte)(255 - openpercent * 255f);
                    }

                    Rectangle rectz = new Rectangle(64 - w / 2 + (int)(openpercent * 64f), 64 - h / 2, 64 - (int)((64f) * openpercent), h);
                    spriteBatch.Draw(stagelocked, position + new Vector2(-w / 2, -h / 2), new Rectangle?(rectz), lockedColor);
                    rectz = new Rectangle(64 - w / 2 - (int)(openpercent * 64f), 64 - h / 2 + 128, w, h);
                    spriteBatch.Draw(stagelocked, position + new Vector2(-w / 2, -h / 2), new Rectangle?(rectz), lockedColor);
                }
                if (missionnum >= 0)
                {
                    Color drawcolor = Color.White;
                    // Number labels go on ordinary levels inside the levels array that are neither
                    // boss nor required, and on any icon with a non-empty tag.
                    if ((missionnum > 0 && missionnum <= levels.Length && !isBoss && !isRequired) || tag != "")
                    {
                        float textsize = 1f;

                        string numtext = "";
                        string numtext2 = "";

                        if (isworldmarker)
                        {
                            if (worldmarkerstate < 0)
                            {
                                // A marker whose worldmarkerstate is negative starts blue-grey and
                                // turns white with focus. Its tag width is scaled by openpercent,
                                // so the text stretches open.
                                bordercolor = Color.Lerp(new Color(80, 80, 200), Color.White, focuspercent);
                            }
                            else
                            {
                                bordercolor = Color.White;
                            }

                            font.UseAltFont(1);

                            textsize = 1.1f;
                            font.DrawStringCenterOneFrameShadow(tag, position + new Vector2(0, -47), bordercolor, Color.Black, (int)(20 * openpercent * textsize), (int)(20 * textsize), 2, 2);

                            font.UseAltFont(0);
                        }
                        else
                        {
                            // Levels beyond the levels array show their tag as two 4-character
                            // lines. "ABCDEFGHIJ" becomes "ABCD" and "EFGH", and "AB" becomes "AB
                            // " and four spaces. Because of the padding, numtext2 is never empty
                            // here, which matters for the check on it below.
                            if (missionnum > levels.Length)
                            {
                                int linelength = 4;
                                numtext = tag;
                                numtext2 = "";
                                if (numtext.Length > linelength)
                                {
                                    numtext = tag.Substring(0, linelength);
                                    numtext2 = tag.Substring(linelength);
                                    if (numtext2.Length > linelength)
                                    {
                                        numtext2 = numtext2.Substring(0, linelength);
                                    }
                                }
                                while (numtext.Length < 4)
                                {
                                    numtext += " ";
                                }
                                while (numtext2.Length < 4)
                                {
                                    numtext2 += " ";
                                }
                            }
                            else
                            {
                                if (empty == false)
                                {
                                    // A level that was beaten but has been updated since gets an
                                    // "updated!" stamp, unless data.other is already beaten in
                                    // that mode. "hard mode" is added when only the hard clear is
                                    // outdated. The goto then skips the number text, so the empty
                                    // strings are drawn.
                                    if ((data.WasBeatenButNowUpdated() && (data.other == null || !data.other.IsBeaten(false))) || (data.WasBeatenButNowUpdatedHardModeOnly() && (data.other == null || !data.other.IsBeatenOnHard(false))))
                                    {
                                        bool onlyhardmode = data.WasBeatenButNowUpdatedHardModeOnly();
                                        font.UseAltFont(1);

                                        string updatedtext = "updated!";
                                        string hardmodetext = "hard mode";

                                        Vector2 From = position + new Vector2(-width, height) / 2;
                                        Vector2 To = position - new Vector2(-width, height) / 2;
                                        Distance(From, To);

                                        int txt1size = 20 + 3;
                                        int txt2size = 20;

                                        float angle1 = -0.15f;
                                        float angle2 = -0.17f;
                                        // Each line starts 10 pixels up, rotated to its angle. A
                                        // hard-only stamp pulls "updated!" closer (0.3) and pushes
                                        // "hard mode" further (1.8) to separate them. Each line is
                                        // then moved back along its angle by half its width, times
                                        // openpercent, to centre it.
                                        Vector2 posoffset1 = RotateVectorAroundPoint(new Vector2(0, -10 * textsize), Vector2.Zero, angle1);
                                        Vector2 posoffset2 = RotateVectorAroundPoint(new Vector2(0, -10 * textsize), Vector2.Zero, angle2);

                                        if (onlyhardmode)
                                        {
                                            posoffset1 *= 0.3f;
                                            posoffset2 *= 1.8f;
                                        }
                                        posoffset1 -= AngleToVector(angle1) * Font.GetStringWidth(updatedtext, txt1size) / 2 * openpercent;
                                        posoffset2 -= AngleToVector(angle2) * Font.GetStringWidth(hardmodetext, txt2size) / 2 * openpercent;

                                        // i = 1 draws a black copy offset by (2, 2) first, then i
                                        // = 0 draws the white text over it.
                                        for (int i = 1; i >= 0; i--)
                                        {
                                            if (onlyhardmode)
                                            {
                                                font.DrawStringOneFrame(hardmodetext
                                                    , position + posoffset2 + (Vector2.One * 2 * i), i == 0 ? Color.White : Color.Black
                                                , (int)((txt2size) * textsize), (int)(txt2size * openpercent * textsize), angle2);
                                            }

                                            font.DrawStringOneFrame(updatedtext
                                                , position + posoffset1 + (Vector2.One * 2 * i), i == 0 ? Color.White : Color.Black
                                                , (int)((txt1size) * textsize), (int)(txt1size * openpercent * textsize), angle1);
                                        }

                                        font.UseAltFont(0);
                                        goto dontaddnewmarker;
                                    }
                                }

                                if (empty == false)
                                {
                                    numtext = GetLevelNumString(missionnum, false);
                                    // Known prefixes are removed from the label. Removing 14
                                    // characters after "Extra Mission" also drops the character
                                    // that follows it, so "Extra Mission 3" becomes "EX-3". Labels
                                    // starting with "Super Secret" become a double-size "?".
                                    if (numtext.IndexOf("Mission ") == 0)
                                    {
                                        numtext = numtext.Remove(0, 8);
                                    }
                                    if (numtext.IndexOf("Extra Mission") == 0)
                                    {
                                        numtext = "EX-" + numtext.Remove(0, 14);
                                    }

                                    if (numtext.IndexOf("Super Secret") == 0)
                                    {
                                        numtext = "?";
                                        textsize *= 2f;
                                    }

                                    // The number of a level not yet beaten in either mode is drawn
                                    // in yellow.
                                    if (!data.IsBeaten(false) && !data.IsBeatenOnHard(false))
                                    drawcolor = Color.Yellow;
                                }
                            }
                        }

                    dontaddnewmarker:;

                        Vector2 dpos = position;
                        // Narrow icons nudge the number 5 pixels right. Two-line labels on wider
                        // icons are raised 7 pixels, so both lines stay centred.
                        if (targetwidth < 50)
                        {
                            dpos.X += 5;
                        }
                        if (numtext2 != "" && targetwidth > 35)
                        {
                            dpos.Y -= 7;
                        }

                        if (creatingpack && !createcroppedlevel)
                        {
                            // During pack creation, levels not in the pack have their number
                            // darkened up to 65% toward black, and focusing brings it back.
                            drawcolor = Color.Lerp(drawcolor, Color.Black, (1 - focuspercent) * 0.65f);
                        }

                        font.UseAltFont(1);
                        font.DrawStringCenterOneFrame(numtext, dpos + new Vector2(0f, -10 * textsize), drawcolor, (int)(20 * openpercent * textsize), (int)(20 * textsize) );
                        // The second line sits 15 * textsize pixels below the first, and both
                        // widths follow openpercent.
                        font.DrawStringCenterOneFrame(numtext2, dpos + new Vector2(0f, -10 * textsize + 15 * textsize), drawcolor, (int)(20 * openpercent * textsize), (int)(20 * textsize) );

                        font.UseAltFont(0);
                    }

                    if (creatingpack)
                    {
                        if (createcroppedlevel)
                        {
                            bordercolor = Color.White;
                        }
                        else
                        {
                            bordercolor = Color.Gray;
                        }
                    }
                    else if (!data.IsBeaten(false) && !data.IsBeatenOnHard(false) && !isworldmarker)
                    {
                        // Only the blue channel is lowered, so an unbeaten level's name looks
                        // yellow. At focuspercent 0 the colour is (190, 190, 0); at 1 it is (255,
                        // 255, 128).
                        bordercolor.B = (byte)(focuspercent * 128f);
                    }

                    // This special level replaces its name with a fixed "IT WILL / RISE" label.
                    // The label is red for positive mission numbers, otherwise gray, and slides in
                    // as the menu transition ends. The early return skips the normal name text.
                    if (IsLevel(missionnum, "exgal") || (missionnum < levels.Length && tempname == "it will rise"))
                    {
                        if (locked == false)
                        {
                            font.UseAltFont(2);
                            float mod = 1f - missionmenutransitionpercent;

                            Color fixedcolor = Color.Gray;
                            if (missionnum > 0)
                            {
                                fixedcolor = Color.Red;
                            }

                            font.DrawStringOneFrame("IT WILL", position + new Vector2(-50 * mod, 17), fixedcolor, (int)(25 * mod), 30);
                            font.DrawStringOneFrame("RISE", position + new Vector2(-30 * mod, 27), fixedcolor, (int)(25 * mod), 30);

                            font.UseAltFont(0);
                            return;
                        }
                    }


                    List<string> splitname;
                    float textalpha;

                    // World markers show tempname on one line in the alternate font and move
                    // position.Y down by 7, and by 9 more when the "hard mode" line is drawn.
                    if (isworldmarker)
                    {
                        splitname = new List<string>();
                        splitname.Add(tempname);
                        font.UseAltFont(1);
                        textalpha = openpercent;
                        position.Y += 7;
                        if (worldmarkerhardmode)
                        {
                            font.DrawStringCenterOneFrameShadow("hard mode", position + new Vector2(0, 17), bordercolor, Color.Black, (int)(17 * textalpha), 19, 1, 1);
                            position.Y += 9;
                        }
                    }
                    else if ((tempname == "" || missionmenutransitionpercent > 0) && name != "" || isdirectory)
                    {
                        splitname = Font.SplitString(name, 120, 22);
                        textalpha = openpercent;
                    }
                    else
                    {
                        // Otherwise the text cross-fades: tempname (in gray) fades out over the
                        // first half of opening, and name fades in over the second. At openpercent
                        // 0.25 or 0.75, textalpha is 0.5.
                        if (openpercent < 0.5f || name == "")
                        {
                            splitname = Font.SplitString(tempname, 120, 22);
                            textalpha = 1f - openpercent * 2;
                            bordercolor = Color.Gray;
                        }
                        else
                        {
                            splitname = Font.SplitString(name, 120, 22);
                            textalpha = (openpercent - 0.5f) * 2;
                        }
                        if (missionnum <= levels.Length)
                        {
                            // For levels inside the array, textalpha instead follows the menu
                            // transition, and it is 0 for the special level that drew its own
                            // label.
                            textalpha = 1f - missionmenutransitionpercent;
                            if (tempname == "it will rise")
                            {
                                textalpha = 0f;
                            }
                        }
                    }

                    // At most two lines are kept, and "..." is appended to the second when more
                    // were cut.
                    if (splitname.Count() > 2)
                    {
                        while (splitname.Count() > 2)
                        {
                            splitname.RemoveAt(2);
                        }
                        splitname[1] += "...";
                    }

                    if (isdirectory)
                    {
                        // Directory names are grey, from 200 to 255 with focus. The root directory
                        // during pack creation loses 100, so it can reach 100 unfocused without
                        // going below zero. Alpha is forced to 255, which also makes the shadows
                        // fully opaque.
                        bordercolor.R = (byte)(200f + 55f * focuspercent);
                        if (creatingpack && directory == "" && levelsubdirectory == "")
                        {
                            bordercolor.R -= 100;

                        }
                        bordercolor.G = bordercolor.R;
                        bordercolor.B = bordercolor.R;
                        bordercolor.A = 255;
                        alpha = 255;
                    }
                    // Lines are 17 pixels apart, starting 20 pixels below the position. Each has a
                    // black shadow 2 pixels right and down at 80% of alpha, and a width scaled by
                    // textalpha.
                    for (int i = 0; i < splitname.Count; i++)
                    {
                        font.DrawStringCenterOneFrame(splitname[i], position
                            + new Vector2(2f, 20 + i * 17 + 2), new Color(0, 0, 0, (byte)(alpha * 0.8f)), (int)(22f * textalpha), 22);
                        font.DrawStringCenterOneFrame(splitname[i], position
                            + new Vector2(0f, 20 + i * 17), bordercolor, (int)(22f * textalpha), 22);
                    }

                    font.UseAltFont(0);
                }
            }

            public void DrawDirectory(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Texture2D happyfunmedal, Font font, byte alpha)
            {
                // It opens its own additive batch, so it must not be called while another Begin is
                // still open, since XNA rejects a second Begin.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

                // Eight copies of the 128-pixel cell are placed around the centre, skipping (0,0).
                // Each offset is the unit step (xx, yy) rotated by frame / 20 radians, so the halo
                // spins. The step is scaled by 2 for edge neighbours and 1 for diagonals, and
                // grows by up to 1.5 times with focus: 2 to 3 pixels for edges and about 1.41 to
                // 2.12 for diagonals.
                for (int xx = -1; xx <= 1; xx++)
                {
                    for (int yy = -1; yy <= 1; yy++)
                    {
                        if (xx != 0 || yy != 0)
                        {
                            int val = Math.Abs(xx) + Math.Abs(yy);
                            float mod = 2;
                            if (val == 2)
                            {
                                mod = 1;
                            }
                            mod *= MathHelper.Lerp(1f, 1.5f, focuspercent);

                            // The halo's alpha rises from 0.05 to 0.5 with focus, times
                            // missionmenupercent. Its blue falls as alpha rises. The root
                            // directory is tinted red (gmod 0.4), and is dimmed in red and green
                            // as well (0.3) during pack creation.
                            float mod2 = MathHelper.Lerp(0.05f, 0.5f, focuspercent);
                            float rmod = 1;
                            float gmod = 1;
                            if (directory == "" && creatingpack && levelsubdirectory == "")
                            {
                                rmod = 0.3f;
                                gmod = 0.3f;
                            }
                            else if (directory == "")
                            {
                                gmod = 0.4f;
                            }
                            mod2 *= missionmenupercent;
                            spriteBatch.Draw(stagelocked, (position + (RotateVectorAroundPoint(new Vector2(xx, yy), Vector2.Zero, ((float)frame / 20))) * mod), new Rectangle?(new Rectangle(128, 0, 128, 128)), new Color(rmod, gmod, (1f - mod2) * gmod, mod2), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 0f);
                        }
                    }
                }

                spriteBatch.End();
                // The centre cell is drawn alpha-blended at half scale (64 pixels), with origin
                // (64, 64) so it is centred on the position. It uses the same tint rules with its
                // own factors (0.2 and 0.7).
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                float rmod2 = 1;
                float gmod2 = 1;
                if (directory == "" && creatingpack && levelsubdirectory == "")
                {
                    rmod2 = 0.2f;
                    gmod2 = 0.2f;
                }
                else if (directory == "")
                {
                    gmod2 = 0.7f;
                }
                spriteBatch.Draw(stagelocked, position, new Rectangle?(new Rectangle(128, 0, 128, 128)), new Color(rmod2, gmod2, gmod2, missionmenupercent), 0f, new Vector2(64f, 64f), 0.5f, SpriteEffects.None, 0f);
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

                // The root directory shows the single character returned by font.L() at size 32
                // instead of a name.
                if (directory == "")
                {
                    font.UseAltFont(1);
                    font.DrawStringCenterOneFrame("" + font.L(), position + new Vector2(0, -14), new Color(rmod2, gmod2, gmod2, missionmenupercent), 32, 32);
                    font.UseAltFont(0);
                }
                else
                {
                    font.UseAltFont(1);

                    // The tag line narrows from 20 to 17 when the tag has four or more characters.
                    // When nameH is "0", only the tag is shown and it is lowered from -15 to -6 to
                    // stay centred. Otherwise nameH is drawn as a second line at +1, with the same
                    // width rule.
                    int linelength = 20;
                    if (tag.Length >= 4)
                    {
                        linelength = 17;
                    }
                    int up = -15;
                    if (nameH == "0")
                    {
                        up = -6;
                    }

                    font.DisableBoundChecking();
                    font.DrawStringCenterOneFrame("" + (char)137 + tag, position + new Vector2(-5, up), new Color(rmod2, gmod2, gmod2, missionmenupercent), linelength, 20);

                    if (nameH != "0")
                    {
                        linelength = 20;
                        if (nameH.Length >= 4)
                        {
                            linelength = 17;
                        }
                        font.DisableBoundChecking();
                        font.DrawStringCenterOneFrame("" + (char)138 + nameH, position + new Vector2(-5, 1), new Color(rmod2, gmod2, gmod2, missionmenupercent), linelength, 20);
                    }
                    font.UseAltFont(0);
                }

                spriteBatch.End();
            }
        }
    }
}
