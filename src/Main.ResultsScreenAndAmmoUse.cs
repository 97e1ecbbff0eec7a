/*
 * Builds and runs the end-of-round results screen and spends weapon ammo and power-shot time for
 * players. DisplayResults resets play state, queues the title, stat lines, version text and
 * active-modifier list as font strings, and sets the shared results fields. UpdateResults is then
 * called once per frame: it waits for the unlock recalculation flag, settles the answer row, grows
 * resultspercent, handles left/right and select, and returns the chosen 1-based answer or 0.
 * ResultsDrawLoop draws the growing window, the modifier panel and the queued strings from that
 * shared state. The UseAmmo overloads and UpgradeShot are separate static helpers that turn a
 * firing request into ammo or power-up time removed from a Player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.Threading;

using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        public void DisplayResults(string name, string[] strings, string[] answers, Color bgcolor, FontEffect effect, bool[] perfects, bool recalculatenextmission = false, int mission = 0)
        {
            // A replay swaps in its own input; the saved live input and cheat state are put back
            // here so the results menu is driven by the real player.
            if (input.isReplay && inputbackup != null)
            {
                input = inputbackup;
                inputbackup = null;
                Cheats.enabled = cheatsbackup;
            }

            Sound.DeleteAll();
            Sound.Play("pause", 1f);
            resultsactive = true;
            gamespeed = 1;
            slowmotion = 0;
            numcheats = 0;
            // Lists each active cheat except five excluded ones, one row per cheat, 20 pixels
            // apart below the "Modifiers:" header at -87, so the first row sits at -67. numcheats
            // is kept for ResultsDrawLoop, which sizes the side panel from it.
            for (int i = 0; i < Enum.GetValues(typeof(Cheat)).Length; i++)
            {
                if (Cheats.Active((Cheat)i) && i != (int)Cheat.Replay && i != (int)Cheat.DL && i != (int)Cheat.Hell && i != (int)Cheat.TC && i != (int)Cheat.Nightmare)
                {
                    numcheats++;
                    string cheatname = Cheats.GetName((Cheat)i);
                    // Cheats that do not allow saving get a leading "!" and are drawn white;
                    // cheats that allow saving are drawn dark gray.
                    if (!Cheats.AllowSave((Cheat)i))
                    {
                        cheatname = "!" + cheatname;
                    }
                    int size = 24;
                    // Shrinks the font one size at a time from 24 until the name fits the
                    // 128-pixel panel.
                    while (Font.GetStringWidth(cheatname, size) > 128)
                    {
                        size--;
                    }
                    font.DrawStringCenter(2, 0, cheatname, new Vector2(screenwidth / 2 + 160 + 100, screenheight / 2 + numcheats * 20 - 87), Cheats.AllowSave((Cheat)i) ? Color.DarkGray : Color.White, size, 24, AppearEffect.StretchVertical, 1, FontEffect.None);
                }
            }
            if (numcheats > 0)
            {
                font.DrawStringCenter(2, 0, "Modifiers:", new Vector2(screenwidth / 2 + 160 + 100, screenheight / 2 - 87), new Color(255, 255, 0), 24, 24, AppearEffect.StretchVertical, 1, FontEffect.None);
            }

            // Resets the shared results state that UpdateResults and ResultsDrawLoop read: no
            // selection yet, the menu index at 0 and the last-drawn index at -1 so the first
            // update always draws the highlight, and the window growth at 0.
            resultsselected = false;
            resultscolor = bgcolor;
            resultsmenux = 0;
            resultsmenuxlast = -1;
            resultsstrings = answers;
            resultsperfects = perfects;
            resultspercent = 0;

            string s;
            // Rows are placed at centre + increment * pitch - 15, with increment rising by one per
            // row. -strings.Length / 2 is integer division, so five rows start at -2.25 and the
            // first lands 82.5 pixels above centre with pitch 30. Six or more rows use the tighter
            // pitch of 23, starting 0.35 lower.
            float increment = -strings.Length / 2 - 0.25f;
            float pitch = 30;
            if (strings.Length >= 6)
            {
                pitch = 23;
                increment += 0.35f;
            }

            font.UseAltFont(1);
            Color namecolor;
            FontEffect nameeffect = FontEffect.None;
            // Hard-mode missions draw the title red with a flame effect; every other case uses
            // plain yellow.
            if (gamemode == GameMode.Mission && hardmode)
            {
                namecolor = new Color(255, 70, 70);
                nameeffect = FontEffect.Flame;
            }
            else
            {
                namecolor = new Color(255, 255, 70);
            }

            // The title is left out only for the "exgal" mission level.
            if (gamemode != GameMode.Mission || !IsLevel(mission, "exgal"))
            {
                font.DrawStringCenter(2, 0, name, new Vector2(screenwidth / 2, screenheight / 2 - 120), namecolor, 30, 30, AppearEffect.Matrix, 2, nameeffect);
            }

            font.UseAltFont(0);

            if (disableui)
            {
                font.DrawStringRight(2, 0, versionstring, new Vector2(screenwidth - 2, 11), new Color(128, 128, 128, 100), 18, 18, AppearEffect.Point, 0.5f, FontEffect.None);
            }
            else
            {
                font.DrawStringRight(2, 0, versionstring, new Vector2(screenwidth - 2, 11), Color.Gray, 18, 18, AppearEffect.Point, 0.5f, FontEffect.None);
            }

            for (int i = 0; i < strings.Length; i++)
            {
                // sep becomes the index of the first '|', or s.Length when there is none. This
                // decides the row kind: a leading '|' (or an empty string) is a header, no '|' is
                // a single centred line, and anything else is a "label|value" pair.
                s = strings[i];
                int sep = 0;
                while (sep < s.Length && s[sep] != '|')
                {
                    sep++;
                }
                if (sep == 0)
                {
                    // Header rows add 0.2 before drawing and take 0.4 back after, so with the
                    // loop's +1 they advance only 0.8 of a row.
                    increment += 0.2f;
                    List<Color> colors = new List<Color>();
                    colors.Add(new Color(255, 255, 100));
                    colors.Add(new Color(255, 255, 255));
                    font.EnableColorSwitch(colors);
                    font.DrawStringCenter(2, 0, s, new Vector2(screenwidth / 2, screenheight / 2 + increment * pitch - 15), new Color(255, 255, 255), 24, 24, AppearEffect.StretchVertical, 1f, FontEffect.None);
                    increment -= 0.4f;
                }
                else if (sep == s.Length && marathonmode && marathondied && i > 0)
                {
                    font.DrawStringCenter(2, 0, s, new Vector2(screenwidth / 2, screenheight / 2 + increment * pitch - 15), new Color(230, 230, 230), 30, 30, AppearEffect.StretchHorizontal, 0.5f, FontEffect.None);
                }
                else if (sep == s.Length)
                {
                    font.DrawStringCenter(2, 0, s, new Vector2(screenwidth / 2, screenheight / 2 + increment * pitch - 15), new Color(255, 150, 150), 30, 30, AppearEffect.StretchHorizontal, 2, effect);
                }
                else
                {
                    int offset = 0;
                    bool lock_ = false;
                    // A trailing '!' (on strings longer than one character) marks a locked value.
                    // It is stripped before measuring and adds brickheight of room for the lock
                    // glyphs.
                    if (s.Length > 1 && s[s.Length - 1] == '!')
                    {
                        lock_ = true;
                        s = s.Remove(s.Length - 1);
                    }
                    int labelsize = 30;
                    int labelwidth = 0;
                    int extrawidth = 0;
                    bool downsizing = true;
                    // Shrinks only the label font, from 30, until label plus value fits 300
                    // pixels; the value always stays at size 30.
                    while (downsizing)
                    {
                        labelwidth = Font.GetStringWidth(s.Remove(sep) + " ", labelsize);
                        extrawidth = Font.GetStringWidth(s.Remove(0, sep + 1), 30);
                        if (lock_)
                        {
                            extrawidth += brickheight;
                        }
                        if (labelwidth + extrawidth > 300)
                        {
                            labelsize--;
                        }
                        else
                        {
                            downsizing = false;
                        }
                    }
                    // Centres the pair on the split point. With a label 120 wide and a value 80
                    // wide the offset is 20, so the right-aligned label ends at centre+20, the
                    // value starts there, and together they span centre-100 to centre+100.
                    offset = (labelwidth - extrawidth) / 2;

                    if (lock_)
                    {
                        // The two glyph draws are placed just past the end of the value text,
                        // using its width at size 30.
                        int valuewidth = Font.GetStringWidth(s.Remove(0, sep + 1), 30);
                        font.UseAltFont(1);
                        font.DrawString(2, 0, "" + (char)26, new Vector2(screenwidth / 2 + offset + valuewidth + 21, screenheight / 2 + increment * pitch - 20), Color.White, 15, 20, AppearEffect.StretchVertical, 0f, FontEffect.Highlight);
                        font.UseAltFont(1);
                        font.DrawString(2, 0, "" + (char)26, new Vector2(screenwidth / 2 + offset + valuewidth + 10, screenheight / 2 + increment * pitch - 18), Color.White, 25, 25, AppearEffect.StretchVertical, 0f, FontEffect.None);
                        font.UseAltFont(0);
                    }

                    font.DrawStringRight(2, 0, s.Remove(sep) + " ", new Vector2(screenwidth / 2 + offset, screenheight / 2 + increment * pitch - 15), Color.White, labelsize, labelsize, AppearEffect.StretchVertical, 1.0f, FontEffect.None);
                    // perfects is indexed one behind strings, so perfects[k] belongs to strings[k
                    // + 1]. A true entry draws the value in gold.
                    font.DrawString(2, 0, s.Remove(0, sep + 1), new Vector2(screenwidth / 2 + offset, screenheight / 2 + increment * pitch - 15), perfects[i - 1] ? new Color(255, 255, 150) : new Color(255, 170, 220), 30, 30, AppearEffect.StretchVertical, 1.0f, perfects[i - 1] ? FontEffect.Gold : FontEffect.None);
                }
                increment++;
            }

            // resultsyoffset is where the answer row goes. UpdateResults and DrawAnswer multiply
            // it by 30, not by pitch, so long lists pull it back by 0.85 to make up for the
            // smaller row spacing.
            if (strings.Length >= 6)
            {
                increment -= 0.85f;
            }
            increment += 0.5f;
            resultsyoffset = increment;
            // With no recalculation requested, the flag is set as already done and the mission to
            // check is set to 0. The next UpdateResults call then draws the answer row straight
            // away.
            if (!recalculatenextmission)
            {
                recalculatedunlockedlevels = true;
                resultsmissiontocheckfor = 0;
            }
            else
            {
                // "Saving..." goes on layer 1 in the answer row's place. UpdateResults erases it
                // once the background recalculation sets recalculatedunlockedlevels.
                font.DrawStringCenter(2, 1, "Saving...", new Vector2(screenwidth / 2, screenheight / 2 + resultsyoffset * 30 - 15), Color.Gray, 30, 30, AppearEffect.StretchHorizontal, 0.5f, FontEffect.None);
                recalculatedunlockedlevels = false;
                resultsmissiontocheckfor = mission;
                RecalculateUnlockedLevelsThread();
            }
        }

        /// <summary>
        /// Lays the answers out in one centred row: each answer takes the width of " answer " at
        /// size 30, and xs holds the running left edges. With widths 100 and 60 the total is 160,
        /// so answer 0 starts at centre-80 and answer 1 at centre+20. Only the leading space is
        /// drawn.
        /// </summary>
        public void DrawAnswer(int i, int layer, Color color, FontEffect middleeffect, Vector2 offset, AppearEffect effect)
        {
            int[] xs = new int[resultsstrings.Length];

            int curry = 0;
            for (int j = 0; j < resultsstrings.Length; j++)
            {
                xs[j] = curry;
                curry += Font.GetStringWidth(" " + resultsstrings[j] + " ", 30);
            }

            font.DrawString(2, layer, " " + resultsstrings[i], new Vector2(screenwidth / 2 + xs[i] - curry / 2, screenheight / 2 + resultsyoffset * 30 - 15) + offset, color, 30, 30, effect, 0.5f, middleeffect);
        }

        /// <summary>
        /// Clears the done flag before starting the thread so UpdateResults cannot see a stale
        /// true. UpdateUnlockedLevels then runs on a background thread while the results screen
        /// keeps updating.
        /// </summary>
        public void RecalculateUnlockedLevelsThread()
        {
            recalculatedunlockedlevels = false;
            System.Threading.Thread thread = new System.Threading.Thread(UpdateUnlockedLevels);
            thread.Start();
        }

        /// <summary>
        /// Returns 0 while no choice is made, and resultsmenux + 1 on the frame select is pressed.
        /// </summary>
        public int UpdateResults()
        {
            Cutscene.UpdateCutscenes(input, font);
            font.UpdateStrings(3);
            // resultsmissiontocheckfor works as a small state machine. A value above 0 means the
            // answers still need settling for that mission, 0 means the answer row needs drawing,
            // and -1 means the menu is live. Each step runs only after the recalculation flag is
            // true.
            if (recalculatedunlockedlevels)
            {
                if (resultsmissiontocheckfor > 0)
                {
                    font.EraseStrings(2, 1, AppearEffect.StretchHorizontal, 0.0f);
                    // When the level cannot be skipped, the first answer is dropped and the menu
                    // index moves: index 1 becomes 0 and any other index goes up by one.
                    bool canskip = CanSkipLevel(resultsmissiontocheckfor, currentCharacter);
                    if (!canskip)
                    {
                        string[] newstrings = new string[resultsstrings.Length - 1];
                        for (int i = 0; i < newstrings.Length; i++)
                        {
                            newstrings[i] = resultsstrings[i + 1];
                        }
                        resultsstrings = newstrings;
                        if (resultsmenux == 1)
                        {
                            resultsmenux = 0;
                        }
                        else
                        {
                            resultsmenux += 1;
                        }
                    }
                    // Answers written as "a|b" are resolved here: the part before '|' is kept when
                    // skipping is allowed, and the part after it otherwise.
                    for (int i = 0; i < resultsstrings.Length; i++)
                    {
                        if (resultsstrings[i].IndexOf('|') >= 0)
                        {
                            if (!canskip)
                            {
                                resultsstrings[i] = resultsstrings[i].Substring(resultsstrings[i].IndexOf('|') + 1);
                            }
                            else
                            {
                                resultsstrings[i] = resultsstrings[i].Substring(0, resultsstrings[i].IndexOf('|'));
                            }
                        }
                    }
                    resultsmissiontocheckfor = 0;
                }
                else if (resultsmissiontocheckfor == 0)
                {
                    // Draws the whole row in dim gray on layer 1 as the unselected look. Setting
                    // -1 unlocks navigation.
                    for (int i = 0; i < resultsstrings.Length; i++)
                    {
                        DrawAnswer(i, 1, new Color(140, 140, 160), FontEffect.None, Vector2.Zero, AppearEffect.StretchVertical);
                    }
                    resultsmissiontocheckfor = -1;
                }
            }
            // Grows by 0.05 per call up to 2. The window is fully open at 1, after 20 calls, and
            // input is accepted only at 2, after 40 calls.
            resultspercent += 0.05f;
            if (resultspercent > 2)
            {
                resultspercent = 2;
            }

            if (resultspercent >= 2 && !resultsselected && resultsmissiontocheckfor < 0)
            {
                // Both the current input and a saved backup input can move the cursor, so
                // direction presses from either source count.
                if (input.Left() == input.push
                || (inputbackup != null && inputbackup.Left() == input.push))
                {
                    if (resultsmenux > 0)
                    {
                        Sound.Play("menumove", 1);
                        resultsmenux--;
                    }
                }
                if (input.Right() == input.push
                || (inputbackup != null && inputbackup.Right() == input.push))
                {
                    if (resultsmenux < resultsstrings.Length - 1)
                    {
                        Sound.Play("menumove", 1);
                        resultsmenux++;
                    }
                }
                // The clamp also pulls the index back into range after the answer list shrank
                // above.
                resultsmenux = (int)MathHelper.Clamp(resultsmenux, 0, resultsstrings.Length - 1);
                // The highlight is redrawn only when the index changes. It uses the scroll
                // direction of the move, or a vertical stretch on the first draw, when the last
                // index is still -1.
                if (resultsmenux != resultsmenuxlast)
                {
                    AppearEffect effect;
                    if (resultsmenuxlast == -1)
                    {
                        effect = AppearEffect.StretchVertical;
                    }
                    else
                    {
                        if (resultsmenux > resultsmenuxlast)
                        {
                            effect = AppearEffect.ScrollLeft;
                        }
                        else
                        {
                            effect = AppearEffect.ScrollRight;
                        }
                    }
                    resultsmenuxlast = resultsmenux;

                    // Layer 2 holds only the highlighted answer. It is erased first, then drawn
                    // twice: a black copy offset by (2, 2) as a shadow, then the white flame text
                    // on top.
                    font.EraseStrings(2, 2, effect, 0.5f);
                    DrawAnswer(resultsmenux, 2, new Color(0, 0, 0), FontEffect.Flame, Vector2.One * 2, effect);
                    DrawAnswer(resultsmenux, 2, new Color(255, 255, 255), FontEffect.Flame, Vector2.Zero, effect);
                }
            }

            // Ground shake keeps decaying on the results screen, and the rate is reset once it
            // reaches zero.
            groundshake -= groundshakeadd;
            if (groundshake < 0)
            {
                groundshake = 0;
                groundshakeadd = 0;
            }

            // resultsselected makes the selection happen only once. Later calls return 0 even if
            // select is held or pressed again.
            if (resultspercent >= 2 && input.Select() == input.push && !resultsselected)
            {
                Sound.Play("menuselect", 1);
                Sound.Play("unpause", 1);
                resultsselected = true;
                return resultsmenux + 1;
            }

            return 0;
        }


        public void ResultsDrawLoop(GameTime gameTime)
        {
            int xradius = 160;
            int yradius = 100;
            // The modifier panel is 30 pixels plus 20 per listed cheat tall, matching the row
            // spacing used in DisplayResults. Its centre x of screenwidth / 2 + xradius + 100
            // matches the text column there, since xradius is 160.
            int top = screenheight / 2 - yradius;
            int bottom = top + numcheats * 20 + 30;
            // Both rectangles grow from their top-left corner as resultspercent goes from 0 to 1.
            float sizej = MathHelper.Clamp(resultspercent, 0, 1);
            Rectangle windowrect = new Rectangle(
                                     screenwidth / 2 - xradius,
                                     screenheight / 2 - yradius,
                                     (int)(xradius * 2 * sizej),
                                     (int)(yradius * 2 * sizej)
                                     );
            Rectangle cheatrect =
                    new Rectangle(
                        screenwidth / 2 + xradius + 100 - 70,
                        top,
                        140,
                        (int)((bottom - top) * sizej));
            int px = 1;
            // Odd sizes are rounded up to the next even number.
            if (windowrect.Width % 2 == 1)
            {
                windowrect.Width += 1;
            }
            if (windowrect.Height % 2 == 1)
            {
                windowrect.Height += 1;
            }
            if (cheatrect.Height % 2 == 1)
            {
                cheatrect.Height += 1;
            }

            // First pass: rainbow borders for the window and, when any cheats are listed, for the
            // modifier panel.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, textscroll, px, MathHelper.Clamp(resultspercent, 0, 1), 2, windowrect.Center.X, windowrect.Center.Y, windowrect.Width, windowrect.Height);
            if (numcheats > 0)
            {
                DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, textscroll, px, MathHelper.Clamp(resultspercent, 0, 1), 2, screenwidth / 2 + xradius + 100, (bottom + top) / 2, 140, bottom - top);
            }
            spriteBatch.End();

            // Second pass: the window shader samples the transition and cloud textures from slots
            // 1 and 2. The slots are cleared afterwards so the next pass starts from its own
            // texture.
            device.Textures[1] = transition;
            device.Textures[2] = clouds;
            windowEffect.Parameters["texturescroll"].SetValue(textscroll);
            windowEffect.Parameters["ystretch"].SetValue((float)xradius / (float)yradius);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            windowEffect.Begin();
            windowEffect.CurrentTechnique.Passes[0].Begin();
            if (numcheats > 0)
            {
                // The panel samples one column of the gradient, with the source height scaled by
                // how far the panel has grown, so the gradient reveals along with the rectangle.
                spriteBatch.Draw(gradient, cheatrect, new Rectangle(1000, 0, 1, (int)(1000f * ((float)cheatrect.Height / (bottom - top)))), new Color(0, 0, 0, MathHelper.Clamp(resultspercent, 0, 1)));
            }
            spriteBatch.Draw(gradient, windowrect, new Rectangle(1000, 0, 1, windowrect.Height * 5), new Color(resultscolor, MathHelper.Clamp(resultspercent, 0, 1)));
            windowEffect.CurrentTechnique.Passes[0].End();
            windowEffect.End();
            spriteBatch.End();
            device.Textures[1] = null;
            device.Textures[2] = null;

            // Third pass: font layer 2 (the title, rows and highlighted answer) is drawn through
            // the text shader with textbg in slot 1. The last pass draws layer 2's sublayer 1 (the
            // dim answer row or "Saving...") without any shader.
            device.Textures[1] = textbg;
            textEffect.Parameters["texturescroll"].SetValue(textscroll);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            font.DrawAllStrings(2);
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            font.DrawAllStrings(2, 1);
            spriteBatch.End();
        }

        /// <summary>
        /// Draws ammo once per shot, five times on a reflector's first shot. The reflector's banked
        /// whole shots add up to four more per call. Banked 6.5 gives add = 6, capped to 4, leaving
        /// 2.5, so a first shot draws 9 times. Each draw goes through the full cost rules below.
        /// </summary>
        static private void UseAmmo(Player player, int slot, int num, PlayerReflector reflector)
        {
            int shotsdrawn = 1;
            if (reflector != null && reflector.firstshot)
            {
                shotsdrawn = 5;
            }

            if (reflector != null && player.reflectorammoadd > 0)
            {
                int add = (int)player.reflectorammoadd;
                if (add > 4)
                {
                    add = 4;
                }

                player.reflectorammoadd -= add;

                shotsdrawn += add;
            }

            for (int i = 0; i < shotsdrawn; i++)
            {
                UseAmmo(player, slot, num);
            }
        }

        /// <summary>
        /// Spends ammo with no super-shot multiplier and returns the amount taken.
        /// </summary>
        static private int UseAmmo(Player player, int slot, int num)
        {
            return UseAmmo(player, slot, num, false, true);
        }

        /// <summary>
        /// Works out the ammo cost of one shot from the weapon id and player state, subtracts it
        /// when subtractammo is set, and returns the cost. With subtractammo false it only returns
        /// the amount. The KungFu and InfAmmo cheats, and weapon 25 under LightDark, cost nothing.
        /// </summary>
        static private int UseAmmo(Player player, int slot, int num, bool isSuperShot, bool subtractammo)
        {
            if (Cheats.Active(Cheat.KungFu) || Cheats.Active(Cheat.InfAmmo))
            {
                return 0;
            }
            if (player.weapon[slot] == 25 && Cheats.Active(Cheat.LightDark))
            {
                return 0;
            }
            // Weapon 15 always costs the whole ammo bar.
            if (player.weapon[slot] == 15)
            {
                num = maxammo;
            }
            // Super shots of weapon 4 cost 1.5 times as much for every player, and weapon 7 costs
            // 1.5 times for Boki and 1.8 times for Savant. The cast truncates, so 5 becomes 7 or
            // 9.
            if (player.weapon[slot] == 4)
            {
                if (isSuperShot)
                {
                    num = (int)(num * 1.5f);
                }
            }
            if (player.weapon[slot] == 7)
            {
                if (isSuperShot && player is Boki)
                {
                    num = (int)(num * 1.5f);
                }
            }
            if (player.weapon[slot] == 7)
            {
                if (isSuperShot && player is Savant)
                {
                    num = (int)(num * 1.8f);
                }
            }

            if (subtractammo)
            {
                // Active superpower cuts the cost to a third, and weapon-random time to a half,
                // except that weapon 15 is halved under superpower. The remainder is paid with
                // matching odds so the average cost stays exact: 7 becomes 2, plus 1 with
                // probability 1/3.
                if (player.superpowerpercent > 0f)
                {
                    if (player.weapon[slot] == 15)
                    {
                        num /= 2;
                    }
                    else
                    {
                        int remainder = num % 3;
                        num /= 3;
                        if (rand.Next(0, 3) < remainder)
                        {
                            num += 1;
                        }
                    }
                }
                else if (player.weaponrandomtime > 0)
                {
                    int remainder = num % 2;
                    num /= 2;
                    if (rand.Next(0, 2) < remainder)
                    {
                        num += 1;
                    }
                }
            }
            // Weapons 19 to 21 and 26 to 28 then override the cost with fixed values, so the
            // reductions above do not apply to them. Boki uses them for free on "exgal": 19 to 21
            // outside hard mode and 26 to 28 in hard mode.
            if (player.weapon[slot] >= 19 && player.weapon[slot] <= 21)
            {
                if (IsLevel(mission, "exgal") && !hardmode && player is Boki)
                {
                    return 0;
                }
                if (player.weapon[slot] == 19)
                {
                    num = 3;
                }
                else if (player.weapon[slot] == 20)
                {
                    num = maxammo / 22;
                }
                else
                {
                    num = maxammo / 12;
                }
            }
            if (player.weapon[slot] >= 26 && player.weapon[slot] <= 28)
            {
                if (IsLevel(mission, "exgal") && hardmode && player is Boki)
                {
                    return 0;
                }
                if (player.weapon[slot] == 26)
                {
                    num = maxammo / 27;
                }
                else if (player.weapon[slot] == 27)
                {
                    num = maxammo / 70;
                }
                else
                {
                    num = maxammo / 16;
                }
            }
            if (subtractammo)
            {
                player.ammo[slot] -= num;
                // An emptied slot loses its weapon and its ammo is clamped to 0. If it was the
                // current weapon and auto-switch is on, the loop checks the other two slots from
                // the farthest down to the next. The last match wins, so the next slot in cyclic
                // order is preferred.
                if (player.ammo[slot] <= 0)
                {
                    player.SetPlayerWeapon(slot, -1, 0);
                    player.ammo[slot] = 0;
                    if (player.currentweapon == slot && input.AutoSwitch())
                    {
                        int tempcur = player.currentweapon;
                        for (int i = tempcur + 3 - 1; i > tempcur; i--)
                        {
                            if (player.weapon[(i % 3)] >= 0)
                            {
                                player.currentweapon = (i % 3);
                            }
                        }
                    }
                }
                // The combined ammo total is refreshed after every subtraction, whether or not the
                // slot emptied.
                player.RecalculateCombinedShotAmmo();
            }

            return num;
        }

        /// <summary>
        /// Fires a power shot only when pressedonly is set, the type is 1, or the player is Savant,
        /// and returns true when it fired. Otherwise it returns false and nothing is spent.
        /// </summary>
        static public bool UpgradeShot(Player player, int slot, int type, bool pressedonly)
        {
            bool usedup = false;
            if (pressedonly || type == 1 || player is Savant)
            {
                int id, i;
                PowerBlaster power1, power2;
                if (type == 5)
                {
                    // Type 5 creates four blasters under one new shot id, with only the first
                    // flagged true. Type 4 creates two, the second copying the first's id.
                    id = NewShotID();
                    for (i = 0; i < 4; i++)
                    {
                        PowerBlaster p = new PowerBlaster(type, i == 0);
                        p.shotid = id;
                    }
                }
                else if (type == 4)
                {
                    power1 = new PowerBlaster(type, true);
                    power2 = new PowerBlaster(type, false);
                    power2.shotid = power1.shotid;
                }
                else
                {
                    new PowerBlaster(type, true);
                }
                // The delay defaults to 25 and the cost to 1. Type 1 is 15 at half cost, type 5 is
                // 30, type 6 is 70 at 1.5, type 2 uses brickheight at 1.5, type 7 is 50 at half
                // cost, and types 9 and 0 are 20.
                player.shotdelay = 25;
                float cost = 1f;
                if (type == 1)
                {
                    player.shotdelay = 15;
                    cost = 0.5f;
                }
                if (type == 5)
                {
                    player.shotdelay = 30;
                }
                if (type == 6)
                {
                    player.shotdelay = 70;
                    cost = 1.5f;
                }
                if (type == 2)
                {
                    player.shotdelay = brickheight;
                    cost = 1.5f;
                }
                if (type == 7)
                {
                    player.shotdelay = 50;
                    cost = 0.5f;
                }
                if (type == 9 || type == 0)
                {
                    player.shotdelay = 20;
                }
                usedup = true;
                // Power-up 9's remaining time drops by delay times cost over 900 of its full
                // duration. Type 1 uses 15 × 0.5 = 7.5 nine-hundredths. The result is truncated to
                // an int and floored at 0.
                player.powerups[9] -= (int)(Items.poweruptimes[9] * player.shotdelay * cost / 900f);
                if (player.powerups[9] < 0)
                {
                    player.powerups[9] = 0;
                }
            }

            return usedup;
        }
    }
}
