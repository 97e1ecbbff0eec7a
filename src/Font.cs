/*
 * Lays out, animates and draws bitmap-font text with SpriteBatch through two paths. DrawString
 * turns a string into Letter objects kept in one of four lists (0 main, 1 pause, 2 top, any other
 * value dialogue). UpdateStrings then advances a list once per frame through delay, appear effect,
 * ongoing effect and erase, DrawAllStrings draws it, and EraseStrings schedules its removal. The
 * DrawStringOneFrame family instead draws glyphs straight away and keeps nothing. Font choice and
 * colour markers are static one-shot state: UseAltFont and EnableColorSwitch are called just
 * before the draw they affect, and draws clear it again (one-frame draws clear only the colour
 * switch).
 */
namespace kitty {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.IO;

    public class Font {
        /// <summary>
        /// Retained letters for list type 0. DrawString, UpdateStrings, DrawAllStrings,
        /// EraseStrings and SwitchEffect all pick a list with the same code: 0 main, 1 pause, 2
        /// top, any other value dialogue.
        /// </summary>
        public List<Letter> lettermain = new List<Letter>();
        public List<Letter> letterpause = new List<Letter>();
        public List<Letter> lettertop = new List<Letter>();
        public List<Letter> letterdialogue = new List<Letter>();
        /// <summary>
        /// Shared by every Font instance. EnableColorSwitch turns it on, and both DrawString and
        /// DrawStringOneFrame turn it off when they finish, so it has to be enabled again before
        /// each string that uses '|' colour markers.
        /// </summary>
        private static bool colorswitch = false;
        /// <summary>
        /// Not cleared by the draws; each EnableColorSwitch overload overwrites it.
        /// </summary>
        private static bool highlightswitch = false;
        /// <summary>
        /// Static font style used by the next draw and by every width measurement. 0 uses widths
        /// and graphic[0], 1 uses widthsAlt and graphic[1], 2 tilts each glyph, 3 goes through
        /// AngelFontConvert and draws from graphic[2], and 4 and 5 read Main.bargraphics in the
        /// one-frame path. DrawString resets it to 0, while the one-frame draws leave it set.
        /// </summary>
        private static int fontnum = 0;
        /// <summary>
        /// Pixel width of each glyph inside its 64-pixel atlas cell, indexed by character code,
        /// with 128 entries. Widths are scaled by (fontsizex - 2) / 64, so at fontsizex 34 a glyph
        /// of width 28 takes 28 * 0.5 = 14 pixels.
        /// </summary>
        public static int[] widths = new int[]{64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 50, 50, 50, 50, 57, 37, 20, 46, 46, 46, 46, 46, 28, 20, 26, 40, 26, 57, 43, 14, 25, 25, 35, 29, 16, 28, 13, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 16, 16, 32, 28, 32, 26, 39, 29, 29, 26, 29, 25, 28, 28, 30, 27, 24, 28, 27, 41, 32, 28, 28, 28, 28, 26, 27, 27, 28, 42, 32, 28, 27, 24, 26, 25, 21, 30, 19, 36, 28, 24, 27, 28, 32, 32, 27, 18, 24, 27, 15, 42, 27, 32, 27, 27, 24, 23, 27, 28, 27, 41, 30, 28, 26, 34, 0, 34, 33, 30};
        /// <summary>
        /// Same role for the alternative fonts; this table is longer than widths. Entries above 64
        /// make RecalculateRect take a slice wider than one cell.
        /// </summary>
        public static int[] widthsAlt = new int[]{64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 50, 50, 50, 50, 50, 0, 150, 0, 0, 150, 0, 0, 28, 16, 30, 36, 44, 56, 44, 16, 25, 25, 36, 33, 16, 35, 15, 23, 45, 45, 45, 45, 45, 45, 45, 45, 45, 45, 15, 15, 31, 39, 25, 45, 45, 44, 44, 44, 44, 44, 44, 44, 44, 17, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 52, 44, 44, 44, 20, 25, 20, 24, 25, 16, 44, 44, 44, 44, 44, 44, 44, 44, 17, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 44, 52, 44, 44, 44, 20, 0, 20, 34, 30, 64, 64, 64, 64, 64, 64, 64, 64, 48, 64, 64, 64, 64, 64, 64, 64};

        private SpriteBatch spriteBatch;

        /// <summary>
        /// When false, DrawStringOneFrame uses characters past the end of widths as table indexes
        /// instead of replacing them with '?', which is how the extra widthsAlt entries are
        /// reached.
        /// </summary>
        public bool boundcheck = true;

        /// <summary>
        /// Atlas textures: 0 main font, 1 alternative font, 2 runes. fontnum 0 to 2 index this
        /// array directly, and fontnum 3 maps to index 2.
        /// </summary>
        private Texture2D[] graphic;
        /// <summary>
        /// The order of the textures here fixes the font-number-to-texture mapping that every draw
        /// relies on.
        /// </summary>
        public Font(SpriteBatch spritebatch, Texture2D fontgraphic, Texture2D fontgraphicalt, Texture2D fontgraphicrunes) {
            UpdateFont(spritebatch, fontgraphic, fontgraphicalt);

            graphic = new Texture2D[]{fontgraphic, fontgraphicalt, fontgraphicrunes};
        }
        /// <summary>
        /// Swaps the sprite batch that every later draw call writes into.
        /// </summary>
        public void UpdateFont(SpriteBatch spritebatch, Texture2D fontgraphic, Texture2D fontgraphicalt) {
            spriteBatch = spritebatch;
        }


        /// <summary>
        /// Square-glyph overload: the single fontsize is used for both axes.
        /// </summary>
        public List<Letter> DrawString(int list, int id, string str, Vector2 position, Color color, int fontsize, AppearEffect effect, float letterdelay, FontEffect permanenteffect) {

            return DrawString(list, id, str, position, color, fontsize, fontsize, effect, letterdelay, permanenteffect);
        }

        /// <summary>
        /// Measures before drawing, so the width is taken while the colour-switch and font state
        /// are still set and '|' markers count as zero. The start moves left by half the width
        /// using integer division, so a 101-pixel string shifts 50 pixels.
        /// </summary>
        public List<Letter> DrawStringCenter(int list, int id, string str, Vector2 position, Color color, int fontsizex, int fontsizey, AppearEffect effect = AppearEffect.None, float letterdelay = 0, FontEffect permanenteffect = FontEffect.None) {

            int width = GetStringWidth(str, fontsizex);

            position.X -= width / 2;

            return DrawString(list, id, str, position, color, fontsizex, fontsizey, effect, letterdelay, permanenteffect);
        }
        /// <summary>
        /// Shifts the start left by the full measured width so the string ends at position.X.
        /// </summary>
        public List<Letter> DrawStringRight(int list, int id, string str, Vector2 position, Color color, int fontsizex, int fontsizey, AppearEffect effect, float letterdelay, FontEffect permanenteffect) {
            
            int width = GetStringWidth(str, fontsizex);

            position.X -= width;

            return DrawString(list, id, str, position, color, fontsizex, fontsizey, effect, letterdelay, permanenteffect);
        }

        /// <summary>
        /// Builds Letter objects into one retained list and returns only the letters made by this
        /// call. Callers can pass that result to FlipAll, DelayAll or AnimateArrows, and because
        /// Letter is a class, changes made through it show up when the list is drawn. Nothing is
        /// drawn here: UpdateStrings animates the letters and DrawAllStrings draws them. Spaces
        /// make no letter but still advance x.
        /// </summary>
        public List<Letter> DrawString(int listtype, int id, string str, Vector2 position, Color color, int fontsizex, int fontsizey, AppearEffect effect, float letterdelay, FontEffect permanenteffect) {
            // Font 3 letters are laid out from the converted, reversed string, so all indexes
            // below refer to that string.
            if (fontnum == 3) {
                str = AngelFontConvert(str);
            }

            List<Letter> list;
            List<Letter> drawlist = new List<Letter>();

            if (listtype == 0) {
                list = lettermain;
            } else if (listtype == 1) {
                list = letterpause;
            } else if (listtype == 2) {
                list = lettertop;
            } else {
                list = letterdialogue;
            }

            // x is the left edge of the current character. Each letter's position is the glyph
            // centre, which matches the rect-centred origin that DrawAllStrings draws with.
            float x = position.X;
            Letter newletter;

            bool sub = false;
            bool sup = false;
            // Counts only created letters, not spaces, tags or markers. It drives the wave phase,
            // the erase stagger and the font 2 tilt.
            int letternum = 0;
            int colorswitchnum = 0; //what letter we are on when color switching
            for (int i = 0; i < str.Length; i++) {
                // Each '|' takes the next colour from colorswitchlist, always starting at index 0
                // for each call, and colours every following letter until the next marker. More
                // markers than colours makes the list indexer throw.
                if (colorswitch && str[i] == '|') {
                    color = colorswitchlist[colorswitchnum];
                    colorswitchnum++;
                } else if (SkipSpecialChars(str, i) != i) {
                    if (str.Substring(i, 5) == "[sub]") {
                        sub = true;
                    }
                    if (str.Substring(i, 5) == "[sup]") {
                        sup = true;
                    }
                    i = SkipSpecialChars(str, i) - 1;
                } else if (str[i] != ' ') {
                    newletter = new Letter();
                    newletter.id = id;
                    newletter.fontnum = fontnum;
                    // Glyph centre: the left edge plus half the scaled width of this character.
                    newletter.position = new Vector2(x + GetStringWidth(str[i], fontsizex) * 0.5f, position.Y);
                    // Glyph cells are 64 pixels, so fontsize 32 gives basescale 0.5.
                    newletter.basescale.X = ((float)fontsizex) / 64f;
                    newletter.basescale.Y = ((float)fontsizey) / 64f;
                    newletter.effecttime = 0;
                    newletter.speed = Vector2.Zero;
                    newletter.color = color;
                    newletter.position2 = Vector2.Zero;
                    newletter.appearscale = Vector2.Zero;
                    // Measured in frames that UpdateStrings counts down. It uses the string index
                    // i, so spaces and tags add to the stagger: with letterdelay 2 the character
                    // at index 5 waits 10 frames.
                    newletter.delay = (int)(letterdelay * i);
                    newletter.letternum = letternum;
                    letternum++;
                    newletter.erasedelay = 0;
                    // A negative erase effect marks a letter with no erase scheduled. EraseStrings
                    // only schedules such letters, unless it is called with effect 0.
                    newletter.eraseeffect = (AppearEffect)(-1);
                    newletter.character = str[i];
                    // Codes past the width table become '?'. charactersave keeps this final value
                    // so the Matrix scramble can restore it.
                    if ((int)newletter.character >= widths.Length) {
                        newletter.character = '?';
                    }
                    newletter.charactersave = newletter.character;

                    // Needs fontnum and character set first, because both choose the atlas slice.
                    newletter.RecalculateRect();
                    newletter.erasing = false;
                    newletter.appeareffect = effect;
                    newletter.flip = SpriteEffects.None;

                    // Character code 24 is drawn half again larger.
                    if (newletter.character == 24) {
                        newletter.basescale *= 1.5f;
                    }

                    // Subscript and superscript move by a quarter of the font height and shrink to
                    // 75% width and 60% height. The flag is cleared here, so only one letter is
                    // affected.
                    if (sub) {
                        sub = false;
                        newletter.position.Y += fontsizey / 4f;
                        newletter.basescale *= new Vector2(0.75f, 0.6f);
                    }
                    if (sup) {
                        sup = false;
                        newletter.position.Y -= fontsizey / 4f;
                        newletter.basescale *= new Vector2(0.75f, 0.6f);
                    }



                    //appear effect = how the letter begins (start -> 10)
                    if (effect == AppearEffect.StretchVertical) {
                        // Appear effects set a per-frame offset (speed) and scale delta
                        // (appearscale) that DrawAllStrings multiplies by the remaining
                        // effecttime; UpdateStrings counts that down to 0, where the letter rests.
                        // For StretchVertical at effecttime 10 the scale is basescale.X -
                        // basescale.X / 10 * 10 = 0 wide and basescale.Y + basescale.Y = twice as
                        // tall. The vertical offset is a random value within ±8 * basescale.Y per
                        // remaining frame.
                        newletter.effecttime = 10;
                        newletter.speed.Y = (float)(rand.NextDouble() - 0.5) * newletter.basescale.Y * 16;
                        newletter.appearscale.X = -newletter.basescale.X / 10;
                        newletter.appearscale.Y = newletter.basescale.Y / 10;
                    } else if (effect == AppearEffect.StretchHorizontal) {
                        newletter.effecttime = 10;
                        newletter.speed.X = (float)(rand.NextDouble() - 0.5) * newletter.basescale.X * 16;
                        newletter.appearscale.Y = -newletter.basescale.Y / 10;
                        newletter.appearscale.X = newletter.basescale.X / 5;
                    } else if (effect == AppearEffect.Point) {
                        newletter.effecttime = 10;
                        newletter.appearscale.X = -newletter.basescale.X / 10;
                        newletter.appearscale.Y = -newletter.basescale.Y / 10;
                    } else if (effect == AppearEffect.SlotReel) {
                        newletter.effecttime = 10;
                        newletter.speed.X = 0;
                        // Starts above its slot at -3 * basescale.Y per remaining frame with zero
                        // height, then drops and grows into place.
                        newletter.speed.Y = newletter.basescale.Y * -3;
                        newletter.appearscale.X = 0;
                        newletter.appearscale.Y = -newletter.basescale.Y / 10;
                    } else if (effect == AppearEffect.ScrollLeft) {
                        newletter.effecttime = 10;
                        // The offset is always negative, between 8 and 24 times basescale.X per
                        // remaining frame. The letter therefore starts to the left of its slot,
                        // three times as wide and with zero height, and moves right into place.
                        newletter.speed.X = (float)(rand.NextDouble() + 0.5) * newletter.basescale.X * -16;
                        newletter.appearscale.Y = -newletter.basescale.Y / 10;
                        newletter.appearscale.X = newletter.basescale.X / 5;
                    } else if (effect == AppearEffect.ScrollRight) {
                        newletter.effecttime = 10;
                        // Mirror of ScrollLeft: starts to the right of the slot and moves left.
                        newletter.speed.X = (float)(rand.NextDouble() + 0.5) * newletter.basescale.X * 16;
                        newletter.appearscale.Y = -newletter.basescale.Y / 10;
                        newletter.appearscale.X = newletter.basescale.X / 5;
                    } else if (effect == AppearEffect.ScrollLeftSmall) {
                        newletter.effecttime = 10;
                        // Fixed offset of 8 * basescale.X per remaining frame with full height.
                        // Width starts at 0 and grows to basescale.X.
                        newletter.speed.X = (float)(newletter.basescale.X * -8);
                        newletter.appearscale.Y = 0;
                        newletter.appearscale.X = -newletter.basescale.X / 10;
                    } else if (effect == AppearEffect.ScrollRightSmall) {
                        newletter.effecttime = 10;
                        newletter.speed.X = (float)(newletter.basescale.X * 8);
                        newletter.appearscale.Y = 0;
                        newletter.appearscale.X = -newletter.basescale.X / 10;
                    } else if (effect == AppearEffect.Matrix) {
                        // No motion or scaling; ApplyEffect shows random characters while
                        // effecttime is nonzero.
                        newletter.effecttime = 10;
                    } else if (effect == AppearEffect.TurboEdition) {
                        newletter.effecttime = 20;
                        newletter.appearscale = newletter.basescale * 1.0f;
                        newletter.appearscale.X = -newletter.basescale.X / 20;
                    } else if (effect == AppearEffect.WhiteFade) {
                        // Starts at 1.5 times basescale (20 * 1/40 extra) and fades from white in
                        // DrawAllStrings.
                        newletter.effecttime = 20;
                        newletter.appearscale = newletter.basescale / 40;
                    }

                    // colorswitchnum counts the markers already passed, so text after the 1st,
                    // 3rd, 5th marker gets SmallHighlight. In "a|b|c" only b is highlighted.
                    if (highlightswitch && colorswitchnum % 2 == 1) { //for highlight switch only
                        newletter.middleeffect = FontEffect.SmallHighlight;
                    } else {
                        newletter.middleeffect = permanenteffect;
                    }
                    newletter.middleeffecttime = 0;

                    if (newletter.fontnum == 2) {
                        // letternum has already been incremented, so the first letter uses 1: (0.3
                        // - 0.5) * 1.5 = -0.3 radians. The second gets (0.6 - 0.5) * 1.5 = 0.15
                        // and the third (0.9 - 0.5) * 1.5 = 0.6.
                        newletter.angle = ((letternum * 0.3f) % 1 - 0.5f) * 1.5f;
                    } else {
                        newletter.angle = 0;
                    }
                    newletter.randnumber = (float)rand.NextDouble();

                    // Fills position2 and scale now, so the letter can be drawn before the first
                    // UpdateStrings.
                    ApplyEffect(newletter);
                    list.Add(newletter);
                    drawlist.Add(newletter);
                }

                // With colour switching on, the marker is cut out of str and i steps back. The
                // next pass then reads the character that followed it, and the marker adds neither
                // width nor delay index.
                if (colorswitch && str[i] == '|') { //remove the symbol
                    str = str.Remove(i, 1);
                    i--;
                } else if (!sub) {
                    x += GetStringWidth(str[i], fontsizex);
                }
            }

            // One-shot state ends here. The next DrawString uses font 0 and ignores markers unless
            // UseAltFont and EnableColorSwitch are called again first.
            colorswitch = false;
            fontnum = 0;

            return drawlist;
        }

        /// <summary>
        /// The flip is passed to every draw of these letters in DrawAllStrings.
        /// </summary>
        public void FlipAll(List<Letter> list, SpriteEffects flip) { //flip an entire list of letters
            for (int i = 0; i < list.Count; i++) {
                list[i].flip = flip;
            }
        }
        /// <summary>
        /// Adds frames to each letter's appear delay. While delay is above 0 a letter is not drawn
        /// and its appear countdown does not start.
        /// </summary>
        public void DelayAll(List<Letter> list, int delay) { //delay an entire list of letters
            for (int i = 0; i < list.Count; i++) {
                list[i].delay += delay;
            }
        }


        /// <summary>
        /// Measures through GetOneFrameWidth, so a font 3 string is centred on its converted text.
        /// </summary>
        public void DrawStringCenterOneFrameShadow(string str, Vector2 position, Color color, Color color2, int fontsizex, int fontsizey, int shadowx, int shadowy) { //one frame draw string (not stored in a class)
            DrawStringOneFrameShadow(str, position - new Vector2(GetOneFrameWidth(str, fontsizex) / 2, 0), color, color2, fontsizex, fontsizey, shadowx, shadowy);
        }

        public void DrawStringCenterOneFrame(string str, Vector2 position, Color color, int fontsizex, int fontsizey) { //one frame draw string (not stored in a class)
            position.X -= GetOneFrameWidth(str, fontsizex) / 2;

            DrawStringOneFrame(str, position, color, fontsizex, fontsizey);
        }


        /// <summary>
        /// Right-aligned version: the text ends at position.X after the same font 3 aware
        /// measurement.
        /// </summary>
        public void DrawStringRightOneFrameShadow(string str, Vector2 position, Color color, Color color2, int fontsizex, int fontsizey, int shadowx, int shadowy) { //one frame draw string (not stored in a class)
            DrawStringOneFrameShadow(str, position - new Vector2(GetOneFrameWidth(str, fontsizex), 0), color, color2, fontsizex, fontsizey, shadowx, shadowy);
        }
        public void DrawStringRightOneFrame(string str, Vector2 position, Color color, int fontsizex, int fontsizey) { //one frame draw string (not stored in a class)
            position.X -= GetOneFrameWidth(str, fontsizex);

            DrawStringOneFrame(str, position, color, fontsizex, fontsizey);
        }

        // Font 3 converts the string before drawing, so the width has to be measured on the
        // converted text for centred and right-aligned text to line up.
        int GetOneFrameWidth(string str, int fontsizex) {
            if (fontnum == 3) {
                return GetStringWidth(AngelFontConvert(str), fontsizex);
            }
            return GetStringWidth(str, fontsizex);
        }

        /// <summary>
        /// Draws the shadow, offset by (shadowx, shadowy), first and the main text over it. With
        /// colour switching on, the shadow still needs one colour per marker, so it gets a list of
        /// the same length filled with color2. The shadow draw clears colorswitch, so the saved
        /// list is enabled again for the main pass; this also clears highlightswitch.
        /// </summary>
        public void DrawStringOneFrameShadow(string str, Vector2 position, Color color, Color color2, int fontsizex, int fontsizey, int shadowx, int shadowy) { //one frame draw string (not stored in a class)
            if (colorswitch) { //special case
                List<Color> listsave = colorswitchlist;
                colorswitchlist = new List<Color>();

                for (int i = 0; i < listsave.Count; i++) { //fill the list with the right number of times
                    colorswitchlist.Add(color2);
                }
                DrawStringOneFrame(str, position + new Vector2(shadowx, shadowy), color2, fontsizex, fontsizey);
                EnableColorSwitch(listsave);
                DrawStringOneFrame(str, position, color, fontsizex, fontsizey);
            } else {
                DrawStringOneFrame(str, position + new Vector2(shadowx, shadowy), color2, fontsizex, fontsizey);
                DrawStringOneFrame(str, position, color, fontsizex, fontsizey);
            }
        }
        public void DrawStringOneFrame(string str, Vector2 position, Color color, int fontsizex, int fontsizey) { //one frame draw string (not stored in a class)
            DrawStringOneFrame(str, position, color, fontsizex, fontsizey, 0);
        }

        /// <summary>
        /// Draws glyphs straight into spriteBatch and keeps no letters, so it must run between the
        /// batch's Begin and End and be repeated every frame. destrect walks along the string, and
        /// each glyph's drawn width moves it on. [sub] and [sup] tags are not interpreted here and
        /// are drawn as ordinary characters.
        /// </summary>
        public void DrawStringOneFrame(string str, Vector2 position, Color color, int fontsizex, int fontsizey, float angle) {
            if (fontnum == 3) {
                str = AngelFontConvert(str);
            }


            Rectangle destrect = new Rectangle((int)position.X, (int)position.Y, (int)fontsizex, (int)fontsizey);
            int colorswitchnum = 0; //what letter we are on when color switching

            for (int i = 0; i < str.Length; i++) {
                // A run of markers consumes one colour each, and the last one wins. Removing the
                // marker keeps i on the next real character, which is why i < str.Length is
                // checked again below.
                while (colorswitch && i < str.Length && str[i] == '|') { //remove the symbol
                    str = str.Remove(i, 1);
                    color = colorswitchlist[colorswitchnum];
                    colorswitchnum++;
                }



                if (i < str.Length) {
                    char c = str[i];
                    // With bound checking off, out-of-range codes go straight into the table
                    // lookups below.
                    if (c >= widths.Length && boundcheck) {
                        c = '?';
                    }

                    if (fontnum == 0) {
                        // Font 0 draws a slice widths[c] wide, centred in the 64-pixel cell at
                        // column c % 16 and row c / 16. Code 65 sits in column 1, row 4, so a
                        // 28-wide glyph would start at x = 64 + 32 - 14 = 82, y = 256.
                        destrect.Width = (int)(widths[c] * ((fontsizex - 2) / 64f));

                        spriteBatch.Draw(graphic[fontnum], destrect, new Rectangle((c % 16) * 64 + 32 - widths[c] / 2, (c / 16) * 64, widths[c], 64), color, angle, Vector2.Zero, SpriteEffects.None, 0);
                    } else {
                        // Default advance for the alternative fonts; some branches below override
                        // it.
                        destrect.Width = (int)(widthsAlt[c] * ((fontsizex - 2) / 64f));
                        if (fontnum == 3) {
                            // Font 3 draws a full 64-pixel cell from 512 pixels down the rune
                            // texture. It then advances by the fixed font 3 width of 54 *
                            // fontsizex / 64.
                            destrect.Width = fontsizex;
                            spriteBatch.Draw(graphic[2], destrect, new Rectangle((c % 16) * 64, (c / 16) * 64 + 512, 64, 64), color, angle, Vector2.Zero, SpriteEffects.None, 0);
                            destrect.Width = GetStringWidth(c, fontsizex);
                        } else if (fontnum == 2) {
                            // Per-character extra tilt based on string position. i = 0 gives ((9 *
                            // 0.3) % 1 - 0.5) * 0.5 = (0.7 - 0.5) * 0.5 = 0.1 radians, added to
                            // angle.
                            float newangle = ((i + 9) * 0.3f % 1 - 0.5f) * 0.5f;

                            // Rotating about the cell centre (32, 32) places that centre at the
                            // target position. The target is therefore moved right and down by
                            // half its size to keep the glyph in its slot.
                            Vector2 origin = new Vector2(32, 32);

                            destrect.Width = fontsizex;

                            Rectangle drawrectangle = destrect;
                            drawrectangle.X += destrect.Width / 2;
                            drawrectangle.Y += destrect.Height / 2;

                            spriteBatch.Draw(graphic[fontnum], drawrectangle, new Rectangle((c % 16) * 64, (c / 16) * 64, 64, 64), color, angle + newangle, origin, SpriteEffects.None, 0);
                            destrect.Width = GetStringWidth(c, fontsizex);
                        } else if (fontnum == 4 || fontnum == 5) {
                            // Letters map into Main.bargraphics, a 13-column grid of 32-pixel
                            // cells starting at (608, 510). 'A'–'Z' are 0–25, codes from 'a' up
                            // start at 26, and font 5 adds 52. In font 4, 'c' is 28: column 2, row
                            // 2, source (672, 574). In font 5 it is 80: column 2, row 6, source
                            // (672, 702). Spaces draw nothing but advance by the widthsAlt width
                            // set above.
                            if (c != ' ') {
                                destrect.Width = fontsizex;
                                int charnum;
                                if (c >= 'a') {
                                    charnum = c - 'a' + 26;
                                } else {
                                    charnum = c - 'A';
                                }
                                if (fontnum == 5) {
                                    charnum += 52;
                                }


                                spriteBatch.Draw(Main.bargraphics, destrect, new Rectangle(608 + (charnum % 13) * 32, 510 + (charnum / 13) * 32, 32, 32), color, angle, Vector2.Zero, SpriteEffects.None, 0);
                            }

                        } else {
                            // Other alternative fonts draw the same kind of centred slice as font
                            // 0, using widthsAlt.
                            spriteBatch.Draw(graphic[fontnum], destrect, new Rectangle((c % 16) * 64 + 32 - widthsAlt[c] / 2, (c / 16) * 64, widthsAlt[c], 64), color, angle, Vector2.Zero, SpriteEffects.None, 0);
                        }
                    }




                    // Rotated text advances along its baseline: at angle π/2 the next glyph goes
                    // straight below. Each step is truncated to whole pixels.
                    if (angle == 0) {
                        destrect.X += destrect.Width;
                    } else {
                        destrect.X += (int)(Math.Cos(angle) * destrect.Width);
                        destrect.Y += (int)(Math.Sin(angle) * destrect.Width);
                    }
                }
            }
            // Only colorswitch is cleared. fontnum stays set, so one UseAltFont covers several
            // one-frame draws and their GetOneFrameWidth measurements.
            colorswitch = false;
        }

        //font utility functions

        public static int SkipSpecialChars(string str, int pos) {
            if (pos + 5 > str.Length) {
                return pos;
            }
            if (str[pos] == '[' && str[pos + 1] == 's' && str[pos + 2] == 'u' && str[pos + 3] == 'b' && str[pos + 4] == ']') {
                return pos + 5;
            }
            if (str[pos] == '[' && str[pos + 1] == 's' && str[pos + 2] == 'u' && str[pos + 3] == 'p' && str[pos + 4] == ']') {
                return pos + 5;
            }
            return pos;
        }

        /// <summary>
        /// Sums scaled glyph widths for the current static fontnum, so call it after UseAltFont and
        /// before the DrawString that resets the font. '|' counts as zero only while colour
        /// switching is on. Fonts 0 and 1 skip [sub] and [sup] tags and measure out-of-range
        /// characters with the entry at index 63 ('?'). Other fonts measure character by character
        /// with no tag skipping. Each term is truncated to int separately, so the sum can be a
        /// little less than the scaled total.
        /// </summary>
        public static int GetStringWidth(string str, int fontsizex) {
            if (fontnum == 0) {
                int totalwidth = 0;
                for (int i = 0; i < str.Length; i++) {
                    i = SkipSpecialChars(str, i);
                    if (!colorswitch || str[i] != '|') {
                        if (str[i] >= widths.Length) {
                            totalwidth += (int)(widths[63] * ((fontsizex - 2) / 64f));
                        } else {
                            totalwidth += (int)(widths[(int)str[i]] * ((fontsizex - 2) / 64f));
                        }
                    }
                }
                return totalwidth;
            }
            if (fontnum == 1) {
                int totalwidth = 0;
                for (int i = 0; i < str.Length; i++) {
                    i = SkipSpecialChars(str, i);
                    if (!colorswitch || str[i] != '|') {
                        if (str[i] >= widths.Length) {
                            totalwidth += (int)(widthsAlt[63] * ((fontsizex - 2) / 64f));
                        } else {
                            totalwidth += (int)(widthsAlt[(int)str[i]] * ((fontsizex - 2) / 64f));
                        }
                    }
                }
                return totalwidth;
            }
            if (fontnum == 2) {
                int totalwidth = 0;
                for (int i = 0; i < str.Length; i++) {
                    if (!colorswitch || str[i] != '|') {
                        totalwidth += GetStringWidth(str[i], fontsizex);
                    }
                }
                return totalwidth;
            }

            int totalwidth2 = 0;
            for (int i = 0; i < str.Length; i++) {
                if (!colorswitch || str[i] != '|') {
                    totalwidth2 += GetStringWidth(str[i], fontsizex);
                }
            }
            return totalwidth2;
        }

        /// <summary>
        /// Fonts 0 and 1 scale by (fontsizex - 2) / 64. Font 2's width swings smoothly with the
        /// code between 32 and 52 before scaling (42 ± 10). All other fonts use a fixed 54 *
        /// fontsizex / 64 without the -2, which is 54 at fontsizex 64.
        /// </summary>
        public static int GetStringWidth(char str, int fontsizex) {
            int c = str;
            if (c > widths.Length) {
                c = '?';
            }
            if (fontnum == 0) {

                return (int)(widths[c] * ((fontsizex - 2) / 64f));
            }
            if (fontnum == 1) {

                return (int)(widthsAlt[c] * ((fontsizex - 2) / 64f));
            }
            if (fontnum == 2) {

                return (int)((42 + Math.Sin(c / 4f) * 10) * ((fontsizex - 2) / 64f));
            }
            return (int)(54f * ((fontsizex) / 64f));
        }

        /// <summary>
        /// Prepares font 3 text. It appends a sentinel space so i + 1 stays in range and drops a
        /// space that follows a period. Each single space between two non-spaces becomes '_' when
        /// the letter before it (or before a punctuation mark) is uppercase, and (char)127
        /// otherwise. Finally it reverses the string without the sentinel. "Hi there" becomes
        /// "ereht" + (char)127 + "iH", and "A b" becomes "b_A".
        /// </summary>
        private string AngelFontConvert(string str) {
            str += " "; //we need one extra space at the end

            //remove spaces after a period
            for (int i = 1; i < str.Length - 2; i++) {
                if (str[i] == ' ' && str[i - 1] == '.') {
                    str = str.Remove(i, 1);
                }
            }

            //kerning on words and uppercase letters
            for (int i = 1; i < str.Length - 2; i++) { //must be at least an extra space at the end
                if (str[i] == ' ' && str[i - 1] != ' ' && str[i + 1] != ' ') { //valid spaces
                    if (!char.IsLetter(str[i - 1]) && i >= 2 && char.IsLetter(str[i - 2])) { //it's a punctuation mark
                        if (char.IsUpper(str[i - 2])) { //uppercase letter two characters before
                            str = str.Substring(0, i) + '_' + str.Substring(i + 1);
                        } else {
                            str = str.Substring(0, i) + (char)127 + str.Substring(i + 1); //kerning char
                        }
                    } else if (char.IsUpper(str[i - 1])) { //uppercase letter
                        str = str.Substring(0, i) + '_' + str.Substring(i + 1);
                    } else {
                        str = str.Substring(0, i) + (char)127 + str.Substring(i + 1); //kerning char
                    }
                }
            }

            //unreverse
            string reversestring = "";
            for (int i = str.Length - 2; i >= 0; i--) { //must leave out the space we added at the end
                reversestring += str[i];
            }

            return reversestring;
        }

        /// <summary>
        /// Advances one list by one frame, so call it once per frame for each list in use. It walks
        /// backwards so that RemoveAt does not skip the following letter.
        /// </summary>
        public void UpdateStrings(int letterlist) {
            List<Letter> list;
            if (letterlist == 0) {
                list = lettermain;
            } else if (letterlist == 1) {
                list = letterpause;
            } else if (letterlist == 2) {
                list = lettertop;
            } else {
                list = letterdialogue;
            }
            for (int i = list.Count - 1; i >= 0; i--) {
                // ApplyEffect rebuilds position2 and scale from the resting values every frame, so
                // nothing accumulates.
                list[i].middleeffecttime++;
                ApplyEffect(list[i]);

                // On the pause list a letter squashed by GetLetterPositionScale factor s is also
                // shifted in Y by (1 - s) * scale.Y * 6. Inside the band, s is 1 and nothing
                // moves.
                if (letterlist == 1) {
                    list[i].position2.Y += (1 - GetLetterPositionScale(list[i], 1)) * list[i].scale.Y / 2f * 12; //make letters rise up off screen instead of straight off
                }

                // delay keeps falling below zero; DrawAllStrings only needs it to be at most 0.
                // The states are checked in order: appearing (delay over, effecttime counting down
                // to 0), erasing (effecttime counting up to erasingtargettime, then removed), or
                // waiting on erasedelay, which turns erasing on when it reaches 0. The erase wait
                // does not tick during the appear countdown, but it does tick while delay is still
                // positive.
                list[i].delay--;
                if (!list[i].erasing && list[i].delay <= 0 && list[i].effecttime > 0) {
                    list[i].effecttime--;
                } else if (list[i].erasing) {
                    list[i].effecttime++;
                    if (list[i].effecttime >= list[i].erasingtargettime) { //only for erase effect
                        // Effect 0 has target 0, so the letter goes on its first erasing frame.
                        // The other erase effects take 10 frames.
                        list.RemoveAt(i);
                    }
                } else if (list[i].erasedelay > 0) {
                    list[i].erasedelay--;
                    if (list[i].erasedelay == 0) {
                        list[i].erasing = true;
                    }
                }
            }
        }

        public void ApplyEffect(Letter letter) { //letter position 2 is mainly used for permanent effects
            // Starts from the resting position and base scale on every call, and the effects below
            // add on top.
            letter.position2 = letter.position;
            letter.scale = letter.basescale;

            if (letter.middleeffect == FontEffect.Wave ||
                letter.middleeffect == FontEffect.Bubble ||
                letter.middleeffect == FontEffect.BubbleLarge) {
                // Wave, Bubble and BubbleLarge bob by up to 5 * basescale.Y. letternum / 3 offsets
                // the phase so the bob ripples along the string, with a period of about 157 frames
                // (2π * 25).
                letter.position2.Y += (float)Math.Sin(letter.middleeffecttime / 25f + letter.letternum / 3f) * letter.basescale.Y * 5f;
            }

            if (letter.middleeffect == FontEffect.Bubble || letter.middleeffect == FontEffect.BubbleLarge) {
                // A pulsing scale that settles down. At middleeffecttime 0 on letter 0, Bubble
                // gives 0.3 * (1 + 0.2) = 0.36, so 1.36x. After 60 frames the multiplier is fixed
                // at 0.2 and the pulse stays between about 0.99x and 1.13x. BubbleLarge is 1.5
                // times stronger, settles over 80 frames and keeps a 0.15 multiplier.
                float newscale = (float)Math.Sin(letter.middleeffecttime / 4f - letter.letternum) * 0.35f + 0.3f;
                if (letter.middleeffect == FontEffect.BubbleLarge) {
                    newscale *= 1.5f;
                    newscale *= (1 - MathHelper.Clamp(letter.middleeffecttime / 80f, 0, 1)) + 0.15f;
                } else {
                    newscale *= (1 - MathHelper.Clamp(letter.middleeffecttime / 60f, 0, 1)) + 0.2f;
                }
                newscale++;
                letter.scale.X *= newscale;
                letter.scale.Y *= newscale;
            }

            if (letter.middleeffect == FontEffect.BubbleSmall) {
                // A lasting slight pulse between 0.99x and 1.07x that never settles.
                float newscale = (float)Math.Sin(letter.middleeffecttime / 4f - letter.letternum) * 0.4f + 0.3f;
                newscale *= 0.1f;
                newscale++;
                letter.scale.X *= newscale;
                letter.scale.Y *= newscale;
            }

            if (letter.middleeffect == FontEffect.Shake) {
                // Jitter built from sines of time and resting position, so neighbouring letters
                // move differently but each repeats the same way. The offset is up to 3 *
                // basescale.Y along a direction of up to ±180 * basescale.Y degrees.
                float distance = (float)Math.Sin(letter.middleeffecttime * 1.364f + letter.position.X * 2 + letter.position.Y) * letter.basescale.Y * 3;
                float angle2 = (float)Math.Sin(letter.middleeffecttime * 1.764f + letter.position.X + letter.position.Y * 2) * letter.basescale.Y * 180;
                angle2 = MathHelper.ToRadians(angle2);
                letter.position2.X += (float)Math.Cos(angle2) * distance;
                letter.position2.Y += (float)Math.Sin(angle2) * distance;
            }

            // Letters flagged by AnimateArrows bounce outward following |sin(t / 10)|: the L()
            // glyph moves left and the R() glyph right by up to 30 * scale.X. Other characters are
            // unaffected.
            if (letter.arrowanimating) {
                float animval = (float)Math.Abs(Math.Sin(letter.middleeffecttime / 10f));
                if (letter.character == L()) {
                    letter.position2.X -= animval * letter.scale.X * 30;
                }
                if (letter.character == R()) {
                    letter.position2.X += animval * letter.scale.X * 30;
                }
            }

            // While effecttime is nonzero (during the appear countdown, or an erase that uses
            // Matrix), the glyph becomes a random code from 32 to 127 every other frame. Once
            // effecttime is 0, the saved character and its rect are restored.
            if (letter.appeareffect == AppearEffect.Matrix) {
                if (letter.effecttime == 0) {
                    if (letter.character != letter.charactersave) {
                        letter.character = letter.charactersave;
                        letter.RecalculateRect();
                    }
                } else {
                    if (letter.middleeffecttime % 2 == 0) {
                        letter.character = (char)rand.Next(32, 128);
                        letter.RecalculateRect();
                    }
                }
            }
        }

        //Symbols:
        public char L() { return (char)(0x14); }

        /// <summary>
        /// L, R, U and D return codes 0x14 to 0x17. ApplyEffect compares letters against L() and
        /// R() for the arrow animation.
        /// </summary>
        public char R() { return (char)(0x15); }

        public char U() { return (char)(0x16); }

        public char D() { return (char)(0x17); }

        /// <summary>
        /// Codes start at 27, so Greek(0) is code 27. Codes past the width table are drawn as '?'.
        /// </summary>
        public static char Greek(int letter) {
            return (char)(27 + letter);
        }



        /// <summary>
        /// One retained glyph. position is the resting centre. Each frame ApplyEffect writes
        /// position2 and scale from it, and DrawAllStrings draws at position2 plus speed times a
        /// factor from effecttime, with scale + appearscale * effecttime. So speed and appearscale
        /// are per-frame distances from rest during the appear or erase countdown.
        /// </summary>
        public class Letter {
            /// <summary>
            /// Copied from the static fontnum when the letter is made, so the letter keeps its font
            /// after the static value is reset.
            /// </summary>
            public int fontnum;

            //utility
            public int id; //id for group/slot

            //position
            public Vector2 position;
            /// <summary>
            /// Position after this frame's ongoing effect, rebuilt by ApplyEffect each frame.
            /// </summary>
            public Vector2 position2;
            public Vector2 speed;
            public Vector2 scale;
            /// <summary>
            /// Resting scale: fontsize / 64 per axis, changed by sub, sup and code 24.
            /// </summary>
            public Vector2 basescale;
            public Vector2 appearscale;
            /// <summary>
            /// Counts down while appearing and up while erasing; 0 means at rest.
            /// </summary>
            public float effecttime;

            //effects
            public AppearEffect appeareffect;
            public FontEffect middleeffect;
            /// <summary>
            /// Frames since creation, incremented by UpdateStrings; it drives every ongoing
            /// effect's animation.
            /// </summary>
            public float middleeffecttime;

            /// <summary>
            /// Source rectangle in the atlas, set by RecalculateRect. SwitchEffect shifts it in
            /// place.
            /// </summary>
            public Rectangle rect;

            //color effect
            public Color color;

            //delayed appears
            public int delay;
            public int letternum;

            /// <summary>
            /// Frames left before erasing starts; 0 means no erase pending.
            /// </summary>
            public int erasedelay;
            public AppearEffect eraseeffect;
            public int erasingtargettime;
            public bool erasing;

            public char character;
            /// <summary>
            /// Character to restore after Matrix scrambling changes character.
            /// </summary>
            public char charactersave;

            public float angle;

            public float randnumber;

            public SpriteEffects flip;

            public bool arrowanimating;

            /// <summary>
            /// Font 3 takes a 56-pixel slice centred in its cell, 512 pixels down: x = column * 64
            /// + 4. Font 1 glyphs whose widthsAlt entry is above 64 get a centred slice of that
            /// width that spills into neighbouring cells; a 150 entry in column 10 gives x = 640 +
            /// 32 - 75 = 597. Everything else uses the whole 64 by 64 cell.
            /// </summary>
            public void RecalculateRect() {
                if (fontnum == 3) {
                    rect = new Rectangle((character % 16) * 64 + 32 - 28, (character / 16) * 64 + 512, 56, 64);
                } else if (fontnum == 1 && Font.widthsAlt[character] > 64) {
                    rect = new Rectangle((character % 16) * 64 + 32 - Font.widthsAlt[character] / 2, (character / 16) * 64, Font.widthsAlt[character], 64);
                } else {
                    rect = new Rectangle((character % 16) * 64, (character / 16) * 64, 64, 64);
                }
            }
        }




        /// <summary>
        /// Colours that '|' markers consume in order. EnableColorSwitch replaces it, and the list
        /// stays in place between draws.
        /// </summary>
        private List<Color> colorswitchlist;



        private Random rand = new System.Random();

        //fast old school draw string (for use in some places)
        public void DrawAllStrings(int type) {
            // -1 draws letters of every font.
            DrawAllStrings(type, -1);
        }
        /// <summary>
        /// Draws one list in two passes over all of it. The first pass draws the background layers
        /// of every letter (Highlight, SmallHighlight, Outline, Boss, Smoke). The second draws
        /// Flame copies and then the glyph, so every glyph lies above every backdrop. Letters still
        /// delayed are skipped, and a fonttype other than -1 limits drawing to letters of that
        /// font. Must run between spriteBatch Begin and End.
        /// </summary>
        public void DrawAllStrings(int type, int fonttype) {
            List<Letter> list;
            if (type == 0) {
                list = lettermain;
            } else if (type == 1) {
                list = letterpause;
            } else if (type == 2) {
                list = lettertop;
            } else {
                list = letterdialogue;
            }

            float mult;

            // letterpause letters gets scrolled up on the pause menu
            Vector2 scroll = Vector2.Zero;

            // Pause-list letters follow the pause menu's scroll, and top-list letters shift
            // sideways by Main.GetPauseOffset.
            if (type == 1) {
                scroll = PauseMenu.menuscroll;
            }

            if (type == 2) {
                scroll.X = Main.GetPauseOffset();
            }

            foreach (var letter in list) {
                Texture2D newgraphic;
                // Font 3 letters use the rune texture; other fonts index graphic by their number.
                if (letter.fontnum == 3) {
                    newgraphic = graphic[2];
                } else {
                    newgraphic = graphic[letter.fontnum];
                }

                // Factor applied to speed. effecttime 10 gives 9, 2 gives 1, 1 gives 0.5 and 0
                // gives 0, so the last frame of motion is split in half instead of jumping. The
                // main glyph's scale still uses raw effecttime.
                mult = letter.effecttime;
                if (mult < 2) {
                    mult /= 2; //interpolation for 1 frame
                } else {
                    mult--;
                }

                if (letter.delay <= 0) {
                    if (letter.fontnum == fonttype || fonttype == -1) {

                        if (letter.middleeffect == FontEffect.Highlight) {
                            for (int i = 0; i < 3; i++) {
                                // Three expanding, fading copies on a 15-frame cycle, offset by a
                                // third of the cycle. At middleeffecttime 0, distort is 0, 1/3 and
                                // 2/3, giving scales of 1x, 1.5x and 2x (height also times 0.8) at
                                // alphas 1, 2/3 and 1/3.
                                float distort = (letter.middleeffecttime % 15 + i * 15) / 45f;
                                spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll, letter.rect, new Color(letter.color, (byte)(letter.color.A * (1 - distort))), 0,
                                    new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                    (letter.scale + letter.appearscale * mult) * (distort * 1.5f + 1) * new Vector2(1, 0.8f), letter.flip, 0);
                            }
                        }
                        if (letter.middleeffect == FontEffect.SmallHighlight) {
                            for (int g = 0; g < 2; g++) {
                                // Two staggered sets of four copies placed by Main.AngleToVector
                                // at angles a quarter turn apart, at distance 5 * (i / 2 + 0.5). i
                                // runs through [0, 0.5) for the first set and [0.5, 1) for the
                                // second, repeating every 75 frames.
                                float i = ((letter.middleeffecttime / 5f) % 15 + g * 15) / 30f;
                                for (int j = 0; j < 4; j++) {
                                    Vector2 offset = Main.AngleToVector((j + 0.5f + i / 2) * (float)Math.PI * 2 / 4) * 5 * (i / 2 + 0.5f);
                                    float alpha = Main.TriangleWaveSin(i * (float)Math.PI) / 2;
                                    spriteBatch.Draw(newgraphic, letter.position2 + offset + letter.speed * mult + scroll, letter.rect, new Color(letter.color, letter.color.A / 255f * alpha), 0,
                                        new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                        (letter.scale + letter.appearscale * mult), letter.flip, 0);
                                }
                            }
                        }
                        if (letter.middleeffect == FontEffect.Outline) {
                            // A black copy 1.3 times larger behind the glyph, with the letter's
                            // angle and alpha.
                            spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll, letter.rect, new Color(0, 0, 0, letter.color.A), letter.angle,
                                    new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                    (letter.scale + letter.appearscale * mult) * 1.3f * new Vector2(1, GetLetterPositionScale(letter, type)), letter.flip, 0);
                        }
                        if (letter.middleeffect == FontEffect.Boss) {
                            for (float i = 0; i < 1; i += 0.5f) {
                                // Two phases half a 40-frame cycle apart, each drawn to both
                                // sides. The copies slide outward by up to 20 * scale.X, grow up
                                // to twice as wide and flatten to nothing, in the letter's colour
                                // halfway to black.
                                float movefactor = (i + letter.middleeffecttime / 40) % 1;
                                for (int k = -1; k <= 1; k += 2) {
                                    spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll + new Vector2(k * movefactor * letter.scale.X * 20f, 0), letter.rect, Color.Lerp(letter.color, Color.Black, 0.5f), letter.angle,
                                      new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                      (letter.scale + letter.appearscale * mult) * new Vector2(1 + movefactor, 1 - movefactor), letter.flip, 0);
                                }
                            }
                        }

                        if (letter.middleeffect == FontEffect.Smoke) {
                            // A black 1.2x copy, then four copies on a 100-frame cycle spaced 25
                            // frames apart. Each rises up to 45 * scale.Y, sways sideways up to 18
                            // * scale.X, and turns by ±3 * movefactor radians (alternating sign).
                            // It fades out and flattens as movefactor reaches 1.
                            spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll, letter.rect, new Color(0, 0, 0, letter.color.A), 0,
                              new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                              (letter.scale + letter.appearscale * mult) * 1.2f, letter.flip, 0);

                            for (int i = 0; i < 4; i++) {
                                float movefactor = ((letter.middleeffecttime + i * 25) % 100) / 100f;
                                float movefactor2 = letter.scale.X * 18f * movefactor * (float)Math.Sin(letter.letternum * 10 + i * MathHelper.ToRadians(90 + letter.middleeffecttime) + letter.position.X);
                                float newangle = 0;
                                if (i % 2 == 0) {
                                    newangle = movefactor;
                                } else {
                                    newangle = -movefactor;
                                }
                                spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll + new Vector2(movefactor2, -letter.scale.Y * 45 * movefactor), letter.rect, new Color(letter.color, (byte)(letter.color.A * (1 - movefactor) * 0.85f)), newangle * 3,
                                new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                (letter.scale + letter.appearscale * mult + new Vector2(0, letter.basescale.Y * 1.5f * movefactor)) * new Vector2(1, 1 - movefactor), letter.flip, 0);
                            }
                        }
                    }
                }
            }

            //now draw the main letters after
            foreach (var letter in list) {
                Texture2D newgraphic;
                if (letter.fontnum == 3) {
                    newgraphic = graphic[2];
                } else {
                    newgraphic = graphic[letter.fontnum];
                }

                mult = letter.effecttime;
                if (mult < 2) {
                    mult /= 2; //interpolation for 1 frame
                } else {
                    mult--;
                }

                if (letter.delay <= 0) {
                    if (letter.fontnum == fonttype || fonttype == -1) {

                        Color finalcolor = letter.color;
                        if (letter.appeareffect == AppearEffect.WhiteFade) {
                            // Moves the colour toward white by mult / 10. It is fully white when
                            // mult is 10 (effecttime 11) and returns to the letter's own colour
                            // once effecttime reaches 0.
                            finalcolor = Color.Lerp(finalcolor, Color.White, mult / 10);
                        }

                        if (letter.middleeffect == FontEffect.Flame) {
                            for (int i = 0; i < 3; i++) {
                                // Three copies on a 45-frame cycle spaced 15 frames apart. Each
                                // rises up to 25 * scale.Y and narrows to zero width while fading.
                                // They are drawn in this pass, so they sit under the letter's own
                                // glyph but above every backdrop.
                                float movefactor = ((letter.middleeffecttime + i * 15) % 45) / 45f;
                                float movefactor2 = letter.scale.X * 18f * movefactor * (float)Math.Sin(letter.letternum * 10 + i * MathHelper.ToRadians(120) + letter.position.X + letter.middleeffecttime / 60f);
                                spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll + new Vector2(movefactor2, -letter.scale.Y * 25 * movefactor), letter.rect, new Color(finalcolor, (byte)(letter.color.A * (1 - movefactor) * 0.85f)), 0,
                                new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                                (letter.scale + letter.appearscale * mult + new Vector2(0, letter.basescale.Y * 1.5f * movefactor)) * new Vector2(1 - movefactor, GetLetterPositionScale(letter, type)), letter.flip, 0);
                            }
                        }

                        // Uses letter.angle (the font 2 tilt). Height is also multiplied by
                        // GetLetterPositionScale, so pause-list letters squash near the band edge.
                        spriteBatch.Draw(newgraphic, letter.position2 + letter.speed * mult + scroll, letter.rect, finalcolor, letter.angle,
                            new Vector2(letter.rect.Width / 2, letter.rect.Height / 2),
                            (letter.scale + letter.appearscale * letter.effecttime) * new Vector2(1, GetLetterPositionScale(letter, type)), letter.flip, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Vertical factor that squashes pause-list letters near the edges of a band. It applies
        /// only in edit mode, mission mode and type 1, and is 1 otherwise. The band is 300 pixels
        /// tall and centred on the screen, and letters shrink within 20 pixels of its edges. With
        /// screenheight 720 the band is 210 to 510, so a letter at scrolled height 220 gets (220 -
        /// 210) / 20 = 0.5 and one above 210 gets 0.
        /// </summary>
        public float GetLetterPositionScale(Letter letter, float type) {
            if (Main.editmode && Main.gamemode == Main.GameMode.Mission && type == 1) {
                float height = letter.position2.Y + PauseMenu.menuscroll.Y;
                float edge = 150;
                float fromedge = 20;
                float top = Main.screenheight / 2 - edge;
                float bottom = Main.screenheight / 2 + edge;
                if (height < top + fromedge) {
                    return MathHelper.Clamp((height - top) / fromedge, 0, 1);
                }
                if (height > bottom - fromedge) {
                    return MathHelper.Clamp((bottom - height) / fromedge, 0, 1);
                }

                return 1;
            }

            return 1;
        }

        /// <summary>
        /// Schedules the erase of letters whose id matches, or of all letters when id &lt; 0, in
        /// one list or in all four when type is -1. Erasing starts after letternum * delay + 1
        /// frames, so with delay 2 letter 0 waits 1 frame and letter 3 waits 7; UpdateStrings runs
        /// the countdown. A letter already scheduled keeps its first schedule unless effect is 0.
        /// </summary>
        public void EraseStrings(int type, int id = -1, AppearEffect effect = AppearEffect.None, float delay = 0) {
            if (type == -1) {
                for (int i = 0; i < 4; i++) {
                    EraseStrings(i, id, effect, delay);
                }
            }

            List<Letter> list;
            if (type == 0) {
                list = lettermain;
            } else if (type == 1) {
                list = letterpause;
            } else if (type == 2) {
                list = lettertop;
            } else {
                list = letterdialogue;
            }

            foreach (var letter in list) {
                if (letter.id == id || id < 0) {
                    if ((int)letter.eraseeffect < 0 || effect == 0) {
                        letter.erasedelay = (int)(letter.letternum * delay + 1);
                        letter.eraseeffect = effect;
                        EraseEffect(letter);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the erase pose: speed and appearscale are reset and then set per effect, and
        /// effecttime grows from 0 toward erasingtargettime. The letter therefore starts at rest
        /// and moves away, for example SlotReel falls and ScrollLeft moves right. Copying the
        /// effect into appeareffect lets ApplyEffect and the WhiteFade colour check see it.
        /// </summary>
        public void EraseEffect(Letter letter) {
            letter.speed = Vector2.Zero;
            letter.appearscale = Vector2.Zero;

            if (letter.eraseeffect == 0) { //no effect
                letter.effecttime = 0;
                letter.erasingtargettime = 0;
            } else if (letter.eraseeffect == AppearEffect.StretchVertical) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = 0;
                letter.speed.Y = (float)(rand.NextDouble() - 0.5) * letter.basescale.Y * 16;
                letter.appearscale.X = -letter.basescale.X / 10;
                letter.appearscale.Y = letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.StretchHorizontal) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = (float)(rand.NextDouble() - 0.5) * letter.basescale.X * 16;
                letter.speed.Y = 0;
                letter.appearscale.X = letter.basescale.X / 5;
                letter.appearscale.Y = -letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.Point) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = 0;
                letter.speed.Y = 0;
                letter.appearscale.X = -letter.basescale.X / 10;
                letter.appearscale.Y = -letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.SlotReel) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = 0;
                letter.speed.Y = letter.basescale.Y * 3;
                letter.appearscale.X = 0;
                letter.appearscale.Y = -letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.ScrollLeft) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = (float)(rand.NextDouble() + 0.5) * letter.basescale.X * 16;
                letter.speed.Y = 0;
                letter.appearscale.X = letter.basescale.X / 5;
                letter.appearscale.Y = -letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.ScrollRight) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = (float)(rand.NextDouble() + 0.5) * letter.basescale.X * -16;
                letter.speed.Y = 0;
                letter.appearscale.X = letter.basescale.X / 5;
                letter.appearscale.Y = -letter.basescale.Y / 10;
            } else if (letter.eraseeffect == AppearEffect.ScrollLeftSmall) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = (float)(letter.basescale.X * 8);
                letter.speed.Y = 0;
                letter.appearscale.X = -letter.basescale.X / 10;
                letter.appearscale.Y = 0;
            } else if (letter.eraseeffect == AppearEffect.ScrollRightSmall) {
                letter.erasingtargettime = 10;
                letter.effecttime = 0;
                letter.speed.X = (float)(letter.basescale.X * -8);
                letter.speed.Y = 0;
                letter.appearscale.X = -letter.basescale.X / 10;
                letter.appearscale.Y = 0;
            } else if (letter.eraseeffect == AppearEffect.Matrix) {
                // effecttime is left as it is here; ApplyEffect scrambles the glyph while it is
                // nonzero.
                letter.erasingtargettime = 10;
            }

            letter.appeareffect = letter.eraseeffect;
        }



        /// <summary>
        /// Call this before each DrawString or DrawStringOneFrame that uses markers, because both
        /// turn the switch off. The list is stored by reference, not copied.
        /// </summary>
        public void EnableColorSwitch(List<Color> colors) {
            colorswitch = true;
            highlightswitch = false;
            colorswitchlist = colors;
        }

        /// <summary>
        /// With smallhighlight on, text after each odd-numbered marker also gets the SmallHighlight
        /// effect in DrawString.
        /// </summary>
        public void EnableColorSwitch(List<Color> colors, bool smallhighlight) {
            colorswitch = true;
            highlightswitch = smallhighlight;
            colorswitchlist = colors;
        }

        /// <summary>
        /// Word-wraps str into lines of roughly width pixels, measured with the current fontnum.
        /// The appended space makes sure the last word ends at a break point. '|' is skipped for
        /// width, '`' forces a break and is removed, and a break is allowed at a space not followed
        /// by '-' or after a backslash.
        /// </summary>
        public static List<string> SplitString(string str, int width, int fontsizex) {
            str += " "; //add an extra space on the end
            List<string> list = new List<string>();
            int len = 0;
            int padding = 0;

            int colorswitchnum = 0;

            while (str.Length > 0) {
                padding = 0; //reset padding each line
                colorswitchnum = 0;
                int lastspace = 0;

                for (len = 0; padding < width && len < str.Length; len++) {
                    if (str[len] == '|') {
                        continue;
                    }
                    if (str[len] == '`') {
                        padding = width;
                        str = str.Remove(len, 1);

                        lastspace = len;
                        continue;
                    }

                    if (!(str[len] == ' ' && (len < str.Length - 1) && str[len + 1] == '-')) { //ignore leading dash
                        if (str[len] == ' ' || (len > 1 && str[len - 1] == '\\')) {
                            lastspace = len;
                        }
                    }

                    if (str[len] != '|') {
                        padding += GetStringWidth(str[len], fontsizex);
                    }
                }

                // No break point was found, so the line is cut at the last character measured.
                if (lastspace == 0) {
                    lastspace = len;
                }

                // The markers in this line are added again to the front of the remaining text.
                // When lines are drawn one by one, each call consumes colours from index 0, so the
                // next line first steps through the same colours and starts in the colour where
                // this line ended.
                for (int i = 0; i < lastspace; i++) {
                    if (str[i] == '|') {
                        colorswitchnum++;
                    }
                }

                list.Add(str.Substring(0, lastspace));
                str = str.Substring(lastspace, str.Length - lastspace);

                while (str.Length > 0 && str[0] == ' ') { //drop leading spaces of the next line
                    str = str.Substring(1);
                }

                if (str.Length > 0) {
                    for (int i = 0; i < colorswitchnum; i++) {
                        str = "|" + str;
                    }
                }
            }

            return list;
        }

        public static List<string> SplitStringEven(string str, int width, int fontsizex) {
            // Uses 0.7 as the evenpercent blend.
            return SplitStringEven(str, width, fontsizex, 0.7f);
        }

        /// <summary>
        /// Balances line lengths. It narrows width one pixel at a time while SplitString keeps the
        /// same line count, stopping at 32, then steps back to the narrowest width with that count.
        /// It finally wraps at evenpercent of the way from the original width to that one: with
        /// width 400 and a narrowest same-count width of 300, 400 + (300 - 400) * 0.7 = 330.
        /// </summary>
        public static List<string> SplitStringEven(string str, int width, int fontsizex, float evenpercent) {
            int defaultnum = width;
            List<string> defaultlist = SplitString(str, width, fontsizex);

            for (int lastnum = defaultlist.Count, newnum = defaultlist.Count;
                    newnum == lastnum && width > 32;
                    width--, defaultlist = SplitString(str, width, fontsizex), newnum = defaultlist.Count) { //loop while the lists are the same
            }
            width++;
            return SplitString(str, (int)MathHelper.Lerp(defaultnum, width, evenpercent), fontsizex);
        }

        public string Format(string str) { //how to format long numbers with commas
            // Inserts a comma every three characters from the right. "1234567" gets one at index 4
            // ("1234,567") and then at index 1 ("1,234,567").
            for (int i = str.Length - 3; i > 0; i -= 3) {
                str = str.Substring(0, i) + "," + str.Substring(i, str.Length - i);
            }
            return str;
        }

        /// <summary>
        /// Empty suffix only for exactly 1; 0, 2 and 1.5 all get "s".
        /// </summary>
        public static string PluralString(float number) {
            if (number == 1) {
                return "";
            }
            return "s";
        }

        /// <summary>
        /// "y" only for exactly 1, otherwise "ies".
        /// </summary>
        public static string PluralStringY(float number) {
            if (number == 1) {
                return "y";
            }
            return "ies";
        }

        /// <summary>
        /// Inserts a space before every character, working backwards so earlier indexes stay valid:
        /// "ab" becomes " a b".
        /// </summary>
        public static string SpaceString(string str) {
            for (int c = str.Length - 1; c >= 0; c--)
                str = str.Insert(c, " ");
            return str;
        }

        /// <summary>
        /// Puts '|' before every character, so with EnableColorSwitch each character, spaces
        /// included, takes the next colour. "ab" becomes "|a|b" and needs two colours.
        /// </summary>
        public static string AllColorSwitch(string str) {
            for (int c = str.Length - 1; c >= 0; c--)
                str = str.Insert(c, "|");
            return str;
        }

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars reports for the running
        /// platform.
        /// </summary>
        public static string SafeFilename(string s) {
            var invalids = System.IO.Path.GetInvalidFileNameChars();
            foreach (var c in invalids) {
                s = s.Replace(c.ToString(), "");
            }

            return s;
        }

        /// <summary>
        /// Sets the shared static fontnum, so it affects every Font instance and all width
        /// measurement until a DrawString resets it to 0.
        /// </summary>
        public void UseAltFont(int num) {
            fontnum = num;
        }

        /// <summary>
        /// Moves the source rect of matching letters (or of all letters when id &lt; 0) 512 pixels
        /// down the texture. Each call adds another 512, and any RecalculateRect, such as the
        /// Matrix effect's, puts the rect back.
        /// </summary>
        public void SwitchEffect(int type, int id) {
            List<Letter> list;
            if (type == 0) {
                list = lettermain;
            } else if (type == 1) {
                list = letterpause;
            } else if (type == 2) {
                list = lettertop;
            } else {
                list = letterdialogue;
            }
            foreach (var letter in list) {
                if (letter.id == id || id < 0) {
                    letter.rect.Y += 512;
                }
            }
        }

        /// <summary>
        /// Only letters whose character is L() or R() visibly move; ApplyEffect reads the flag
        /// every frame.
        /// </summary>
        public void AnimateArrows(List<Letter> letters) {
            foreach (var letter in letters) {
                letter.arrowanimating = true;
            }
        }

        /// <summary>
        /// Unlike the font and colour state, bound checking belongs to this instance and stays set
        /// until changed.
        /// </summary>
        public void EnableBoundChecking() {
            boundcheck = true;
        }

        public void DisableBoundChecking() {
            boundcheck = false;
        }
    }
}
