/*
 * Runs the title menu frame by frame. MainMenuLoop moves the background animation, the queued
 * message boxes and the fade timers. MainMenuInputLoop turns input into cursor moves, menu
 * switches and mode changes, while DrawMenuText and DrawMissionPreview render the result. The
 * shared menunum picks the active menu (0 top level, 1 endless setup, 2 mission menu, 3 the list
 * built from strings2functions). InitMenuNum swaps in that menu's menuoptions, redraws every row
 * through UpdateString and resets the cursor, and MenuOptionYPos places rows and highlight alike.
 * Plain rows live under font string ids 2 and up and the highlighted row under id 1; a mode is
 * left by setting nextmode and calling MainMenuExit, or by opening character select and reacting
 * once characterSelectExit is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Xna.Framework.Storage;
using Form = System.Windows.Forms.Form;
using Cursors = System.Windows.Forms.Cursors;
using System.Runtime.CompilerServices;


namespace kitty
{
	public partial class Main
	{
                /// <summary>
                /// Switches to menu num. It erases the marker glyphs (id 139), the highlight (id 1)
                /// and every row of the current menu (ids 2+row), then picks the new option list
                /// and draws all of its rows. Last it resets the cursor and the run setup. Menu 2
                /// and any unknown number get a single blank row, so the cursor wrap in
                /// MainMenuInputLoop always has at least one row to divide by.
                /// </summary>
                public void InitMenuNum(int num, bool playmusic) {
                        font.EraseStrings(0, 139, AppearEffect.StretchHorizontal);
                        font.EraseStrings(0, 1, AppearEffect.StretchHorizontal);
                        // On the first call menuoptions can still be null; the
                        // NullReferenceException from reading it is swallowed because there is
                        // nothing to erase yet.
                        try
                        {
                                if (menuoptions.Length > 0) {
                                        for (int l = 0; l < menuoptions.Count(); l++) {
                                                font.EraseStrings(0, 2 + l, AppearEffect.StretchHorizontal);
                                        }
                                }
                        }
                        catch (NullReferenceException) { }
                        // Menus 0 and 1 use the strings0 and strings1 arrays themselves, so the
                        // labels UpdateString writes into menuoptions stay in those arrays between
                        // visits.
                        if (num == 0) {
                                menuoptions = strings0;
                        } else if (num == 1) {
                                menuoptions = strings1;
                        } else if (num == 3) {
                                // Menu 3 builds a fresh array in which row l shows
                                // strings2[strings2functions[l]]. strings2functions both orders
                                // the rows and gives the function code that MainMenuInputLoop
                                // dispatches on. For example, {1, 0, 6} would show strings2[1]
                                // first, and selecting it would run function 1, the gallery.
                                menuoptions = new string[strings2functions.Length];
                                for (int l = 0; l < menuoptions.Length; l++) {
                                        menuoptions[l] = (strings2[strings2functions[l]]);
                                }
                        } else {
                                menuoptions = new string[] { "" };
                        }
                        // The mission menu keeps the single blank row set above; its own content
                        // comes from InitMissionMenu.
                        if (num == 2) {
                                InitMissionMenu();
                        }
                        // menunum must be set before the redraw loop, because UpdateString and
                        // MenuOptionYPos both branch on it.
                        menunum = num;
                        for (int l = 0; l < menuoptions.Count(); l++) {
                                UpdateString(l, true);
                        }
                        // In menu 3 a marker glyph goes to the right of each row whose feature has
                        // something new: enemy info (code 0), cheats (3), gallery (1) or AskBoki
                        // unlocks (7). The x position is 400 plus half the row's width plus 45
                        // pixels; it is drawn under id 139, which InitMenuNum erases on the next
                        // switch.
                        if (num == 3) {
                                for (int l = 0; l < menuoptions.Count(); l++) {
                                        int opt = strings2functions[l];
                                        if ((newinenemyinfo && opt == 0) || (newincheats && opt == 3) || (newingallery && opt == 1) || AskBoki.newunlocks && opt == 7) {
                                                // Half the label's width, measured at size 50, the
                                                // size at which rows are drawn.
                                                int width = Font.GetStringWidth(menuoptions[l], 50) / 2;
                                                font.UseAltFont(1);
                                                string newglyph = '\x1D'.ToString();
                                                if (titlefadepercent < 0.0f) newglyph = "   " + newglyph + "   ";
                                                font.DrawStringCenter(0, 139, newglyph, new Vector2(400 + width + 45, MenuOptionYPos(l) + 2) + GetMenuOffset(), Color.Yellow, 30, 30, AppearEffect.StretchHorizontal, 25, FontEffect.Boss);
                                                font.UseAltFont(0);
                                        }
                                }
                        }
                        // Setting cursor to 0 and lastcursor to -1 makes cursor differ from
                        // lastcursor, so MainMenuInputLoop redraws the highlight on its next pass.
                        // startwave, mission and customlevel go back to their defaults on every
                        // switch, so leaving the endless setup throws away the chosen start wave.
                        cursor = 0;
                        lastcursor = -1;
                        startwave = 1;
                        mission = 1;
                        customlevel = false;
                        if (playmusic) {
                                // The last arguments pass whether some song is already playing
                                // (currentsong is not -1).
                                int music = 4;
                                
                                Sound.MusicPlay(0, music, 30, Sound.currentsong != -1, 120);
                        }
                }
                /// <summary>
                /// Same as the three-argument overload, with the vertical stretch effect.
                /// </summary>
                public bool UpdateString(int index, bool alwaysdraw) {
                        return UpdateString(index, alwaysdraw, AppearEffect.StretchVertical);
                }
                /// <summary>
                /// Rewrites the row's changing label, then redraws the row if forced to or if its
                /// text changed. It returns whether the text changed. Callers use that result to
                /// play the move sound and to set lastcursor to -1, so the highlight copy of the
                /// row is redrawn as well.
                /// </summary>
                public bool UpdateString(int index, bool alwaysdraw, AppearEffect effect) {
                        // easy and diff are the menu 0 rows of the endless and mission entries;
                        // IsMenuReversed swaps them between rows 1 and 2.
                        int easy = IsMenuReversed() ? 1 : 2;
                        int diff = IsMenuReversed() ? 2 : 1;
                        string prevstr = menuoptions[index];
                        // The endless row reads "Debug Mode" while debugmode is on; the Drop
                        // toggle in MainMenuInputLoop flips it and calls back here.
                        if (menunum == 0 && index == easy) {
                                if (debugmode) {
                                        menuoptions[index] = "Debug Mode";
                                } else { 
                                menuoptions[index] = "Endless Mode";
                        }
                        }
                        if (menunum == 0 && index == diff) {
                                menuoptions[index] = "Mission Mode";
                        }
                        // Row 1 of menu 1 is the start-wave row. Its best-wave record comes from
                        // the normal or the randomized set, following Enemy.Randomized.
                        if (menunum == 1) {
                                if (index == 1) {
                                        long maxwave;
                                        if (!Enemy.Randomized) {
                                                maxwave = Scoring.highestwavenormal;
                                        } else {
                                                maxwave = Scoring.highestwaverandom;
                                        }
                                        // A best wave below 6 leaves only wave 1 to choose (by the
                                        // stepping rule, 1 + 5k up to the record), and the label
                                        // then gets a space on each side.
                                        if (maxwave < 6) {
                                                menuoptions[index] = " Wave: " + startwave + " ";
                                        } else {
                                                menuoptions[index] = "Wave: " + startwave;
                                        }
                                }
                                // Row 2, or the row second from the end, names the enemy set:
                                // randomizedname when Enemy.Randomized is set, otherwise "Normal".
                                if (index == 2 || (index == menuoptions.Length - 2)) {
                                        if (Enemy.Randomized) {
                                                menuoptions[index] = randomizedname;
                                        } else {
                                                menuoptions[index] = "Normal";
                                        }
                                }
                        }
                        // When nothing changed and no redraw is forced, the font strings are left
                        // untouched, so calling this every frame costs only the label rewrite.
                        if (alwaysdraw || prevstr != menuoptions[index]) {
                                Color menuoptionscolor = new Color(100, 150, 200);
                                long maxwave;
                                if (!Enemy.Randomized) {
                                        maxwave = Scoring.highestwavenormal;
                                } else {
                                        maxwave = Scoring.highestwaverandom;
                                }
                                // The start-wave row is drawn in dim red while the record is below
                                // 5.
                                if (menunum == 1 && index == 1 && maxwave < 5) {
                                        menuoptionscolor = new Color(150, 50, 50);
                                }

                                // The old string under id 2+index goes first, so the new text
                                // replaces it and does not stack on it.
                                font.EraseStrings(0, 2 + index, effect);
                                string invisspace = "";
                                // During the first 5 menu frames the text is padded with 21 spaces
                                // on each side, and the letter spacing becomes 60 divided by the
                                // padded length. A 12-character label becomes 54 characters,
                                // giving a spacing of about 1.11 instead of the usual 0.5.
                                if (menuframe < 5) {
                                        invisspace = "                     ";
                                }
                                // With baremenu set, rows are not drawn, though menuoptions still
                                // gets the current labels.
                                if (!baremenu) {
                                        font.DrawStringCenter(0, 2 + index, invisspace + menuoptions[index] + invisspace, new Vector2(screenwidth / 2, MenuOptionYPos(index)) + GetMenuOffset(), menuoptionscolor, 50, 45, effect, menuframe < 5 ? 60.0f / ((invisspace + menuoptions[index] + invisspace).Length) : 0.5f, FontEffect.None);
                                        if (menunum == 1 && index == 1) {
                                                font.DrawStringCenter(0, 2 + index, invisspace + GetFullTerrainName(startwave) + invisspace, new Vector2(screenwidth / 2, MenuOptionYPos(index) + 26) + GetMenuOffset(), menuoptionscolor, 30, 30, effect, menuframe < 5 ? 60.0f / ((invisspace + menuoptions[index] + invisspace).Length) : 0.5f, FontEffect.None);
                                        }
                                }
                        }
                        // The comparison is against the text from before this call, so a forced
                        // redraw does not make the result true.
                        return prevstr != menuoptions[index];
                }

                /// <summary>
                /// Gives the y position of a row: 310 plus option times 35 by default. Menu 0 uses
                /// 300 with a 32 spacing, so row 2 is at 364. Menu 1 row 2 is at 310 + 30 + 10 + 70
                /// = 420.
                /// </summary>
                public int MenuOptionYPos(int option) {
                        int y = 310;
                        int spacing = 35;
                        // Seven-entry and eight-entry versions of menu 3 pack the rows tighter;
                        // with eight entries the list starts 24 pixels higher with a 31-pixel
                        // spacing.
                        if (menunum == 0 || (menunum == 3 && strings2functions.Length == 7)) {
                                y -= 10;
                                spacing = 32;
                        }
                        if (menunum == 3 && strings2functions.Length == 8) {
                                y -= 24;
                                spacing = 31;
                        }
                        // Menu 1 moves down 30 pixels and opens a 20-pixel gap between rows 0–1
                        // and the later rows, below the terrain-name line drawn under row 1.
                        if (menunum == 1) {
                                y += 30;
                                if (option <= 1) {
                                        y -= 10;
                                } else {
                                        y += 10;
                                }
                        }
                        return y + option * spacing;
                }
                /// <summary>
                /// -2 and -1 are the special None and Random! choices; any other i reads
                /// WeaponNames[i + 1], so i = 0 gives the second entry.
                /// </summary>
                public string WeaponSelectName(int i) {
                        if (i == -2) return  "None";
                        if (i == -1) return  "Random!";
                        return  WeaponNames[i + 1];
                }

                /// <summary>
                /// Advances the menu's non-input state once per frame, in order: the wait for
                /// backspace, the input restore, the message box, the speed set by graphic mode,
                /// the fades, the scrolling and spawning of background effects, the particle and
                /// line lists, and finally the font, weapon bar and caption updates.
                /// </summary>
                public void MainMenuLoop(GameTime gameTime) {
                        // While NoStartUntilBackspace is set, the menu freezes: input is still
                        // polled, and pressing Back clears the flag, but nothing else moves until
                        // then.
                        if (NoStartUntilBackspace) {
                                input.Init(this, Input.InputType.Normal, rand);
                                if (input.keystate.IsKeyDown(Keys.Back)) NoStartUntilBackspace = false;
                                return;
                        } else {
                                // A saved input object in inputbackup replaces the current one
                                // exactly once, since inputbackup is then set to null. If the
                                // current input was a replay, the cheat state held in cheatsbackup
                                // is put back first.
                                if (inputbackup != null) {
                                        if (input.isReplay) Cheats.enabled = cheatsbackup;
                                        input = inputbackup;
                                        inputbackup = null;
                                }
                        }
                        // Only the first queued message is handled. menumessagetime counts the
                        // frames it has been shown, and -1 means it was confirmed and is fading
                        // out.
                        if (menumessages.Count() > 0) {
                                if (gamemode == GameMode.MainMenu || gamemode == GameMode.AskBoki) {
                                        if (menumessagetime >= 0) {
                                                // A message stays closed while a transition is
                                                // fading (transitionalpha is not 0) and during the
                                                // menu's first 30 frames.
                                                if ((transitionalpha == 0.0f) && menuframe > 30) {
                                                        if (menumessagetime == 0) Sound.Play("pause", 1);
                                                        // Opens the box by a seventh of the remaining gap
                                                        // each frame: 0, then 0.143, then 0.265, and so on
                                                        // toward 1.
                                                        menumessagepercent += (1 - menumessagepercent) / 7.0f;
                                                        menumessagetime++;
                                                        if (menumessages.First().isYesNo) {
                                                                // Yes/no boxes: Left picks yes (0) and Right picks
                                                                // no (1). The move sound plays only when the choice
                                                                // actually changes.
                                                                if (input.Left() == input.push && menumessages.First().yesnocursor != 0)
                                                                {
                                                                        Sound.Play("menumove", 1);
                                                                        menumessages.First().yesnocursor = 0;
                                                                }
                                                                if (input.Right() == input.push && menumessages.First().yesnocursor != 1)
                                                                {
                                                                        Sound.Play("menumove", 1);
                                                                        menumessages.First().yesnocursor = 1;
                                                                }
                                                                // Select is ignored until the box has been shown for
                                                                // more than brickheight frames.
                                                                if (input.Select() == input.push && menumessagetime > brickheight)
                                                                {
                                                                        if (menumessages.First().yesnocursor == 0)
                                                                        {
                                                                                // The chosen callback gets a handle wrapped around
                                                                                // the game window's handle.
                                                                                menumessages.First().onYes.Invoke(new SaveLoad.WindowHandle(Window.Handle));
                                                                        }
                                                                        else
                                                                        {
                                                                                menumessages.First().onNo.Invoke(new SaveLoad.WindowHandle(Window.Handle));
                                                                        }
                                                                        Sound.Play("menuselect", 1);
                                                                        // Setting the timer to -1 hands the message to the
                                                                        // fade-out branch on later frames.
                                                                        menumessagetime = -1;
                                                                }
                                                        } else {
                                                                if (input.Select() == input.push && menumessagetime > brickheight) {
                                                                        Sound.Play("menuselect", 1);
                                                                        menumessagetime = -1;
                                                                }
                                                        }
                                                }
                                        } else {
                                                // Closes by a third of the remaining amount each
                                                // frame and snaps to 0 below 0.01. The message is
                                                // then removed, the timer is reset for the next one
                                                // and saveload.Save runs, unless an update download
                                                // is in progress; in that case the check repeats
                                                // every frame until the download ends.
                                                menumessagepercent += (0 - menumessagepercent) / 3.0f;
                                                if (menumessagepercent < 0.01f) {
                                                        menumessagepercent = 0;
                                                        if (!Downloads.downloadingUpdate) {
                                                                menumessagetime = 0;
                                                                menumessages.RemoveAt(0);
                                                                saveload.Save(input);
                                                        }
                                                }
                                        }
                                }
                        }
                        // Background speed by graphic mode: 0.75 for Shiny, 0.65 for Simple, 0.5
                        // for mode value 0. Any other mode keeps the previous speed.
                        if (GetGraphicMode() == GraphicMode.Shiny) {
                                mainmenuspeed = 0.75f;
                        }
                        if (GetGraphicMode() == GraphicMode.Simple) {
                                mainmenuspeed = 0.65f;
                        }
                        if ((int)GetGraphicMode() == 0) { 
                                mainmenuspeed = 0.5f;
                        }
                        // After frame 5, menupercent loses a 23rd of itself each frame; it then
                        // scales the particle alpha, limits the menu-line spawns and drives the
                        // menuframe2 rate below.
                        if (menuframe > 5) {
                                menupercent += (0 - menupercent) / 23.0f;
                        }
                        // After frame 25, or at once with the SecretMenu cheat, the title fade
                        // rises 0.05 per frame while the darken target is above 0.5 and otherwise
                        // falls by 1/15 per frame, then is clamped to -1..5.
                        if (menuframe > 25 || Cheats.Active(Cheat.SecretMenu)) {
                                if (menudarkentarget > 0.5f) {
                                        titlefadepercent += 0.05f;
                                } else {
                                        titlefadepercent -= 0.06666667f;
                                }
                        }
                        titlefadepercent = MathHelper.Clamp(titlefadepercent, -1, 5);
                        logoframe += 0.33333334f;
                        // The logo fades in by a tenth of the gap per frame once menupercent has
                        // dropped below 0.5, outside the mission menu, and fades out otherwise.
                        if (menunum != 2 && menupercent < 0.5f) {
                                logoalpha += (1 - logoalpha) / 10;
                        } else {
                                logoalpha += (0 - logoalpha) / 10;
                        }

                        // The message box above read input before this poll, so it acts on the
                        // state polled on the previous call.
                        input.Init(this, Input.InputType.Normal, rand);
                        // The two cloud layers move at twice and once the menu speed and wrap at
                        // 2048 and 8192; at speed 0.75 the first layer moves 1.5 units per frame.
                        cloudscroll += mainmenuspeed * 2;
                        cloudscroll2 += mainmenuspeed;
                        while (cloudscroll >= 2048) {
                                cloudscroll -= 2048;
                        }
                        while (cloudscroll2 >= 8192) {
                                cloudscroll2 -= 8192;
                        }
                        // hexagonanim loops from 0 to 1 once every 120/speed frames, which is 160
                        // frames at speed 0.75.
                        hexagonanim += mainmenuspeed / 120.0f;
                        if (hexagonanim >= 1) hexagonanim -= 1;
                        noiserandom = rand.Next(-256, 0);
                        menuframe++;
				// Spawn intervals come from the speed and are truncated to whole frames. At 0.75,
				// 2/0.75 = 2.67 means every 2 frames; at 0.65 it is every 3; at 0.5 every 4. Menu
				// lines use 4/speed and spawn only while menupercent is below 0.5.
				if (menuframe % (int)(2.0f / mainmenuspeed) == 0) {
                                lines.Add(new HexagonLine(mainmenuspeed / rand.Next(4, 20), new Color((byte)rand.Next(100, 255), (byte)rand.Next(100, 255), 255, 255)));
                        }
				if (menuframe % (int)(4.0f / mainmenuspeed) == 0 && menupercent < 0.5f) {
					lines2.Add(new MenuLine(mainmenuspeed / rand.Next(4, 20), new Color((byte)rand.Next(100, 255), (byte)rand.Next(100, 255), 255, (byte)rand.Next(128, 255))));
                        }
                        // faceflash falls 0.125 per frame. Once it is below -4 there is a 1-in-200
                        // chance each frame that it restarts at 1 to 3, and below -40 it always
                        // restarts. From 3, reaching -40 takes 344 frames.
                        faceflash -= 0.125f;
				if ((faceflash < -4 && rand.Next(0, 200) == 0) || faceflash < -40) {
                                faceflash = rand.Next(1, 4);
                        }
                        // menudarken moves 0.05 per frame toward menudarkentarget and is then
                        // clamped to 0..1.
                        if (menudarken < menudarkentarget) {
                                menudarken += 0.05f;
                        }
                        if (menudarken > menudarkentarget) {
                                menudarken -= 0.05f;
                        }
                        menudarken = MathHelper.Clamp(menudarken, 0, 1);
				// Every 3/speed frames (4 at speed 0.75), two particles start just past the right
				// edge. Their heights follow sine waves of different rates with swings of 120 and
				// 60 pixels. Their speeds scale with menu speed and their lifetimes divide by it,
				// so they always travel 6 × 180 = 1080 and 4 × 240 = 960 pixels. Alpha grows as
				// menupercent falls.
				if (menuframe % (int)(3.0f / mainmenuspeed) == 0) {
                                Vector2 part2vel = new Vector2(0.2f, 1);
                                particlesmenu.Add(new MenuParticle(new Vector2(screenwidth + 10, screenheight / 2 + (float)Math.Sin(mainmenuspeed * menuframe / 20) * 120 + 100), new Vector2(-6, 0) * mainmenuspeed, 5, 1, 1, new Color(rand.Next(100, 255) / 255.0f, rand.Next(100, 255) / 255.0f, 1, (1 - menupercent) * 0.4f), Color.TransparentBlack, 0.0f, (int)(180 / mainmenuspeed), part2vel, part2vel, 0.0f, 0.0f));
                                part2vel = new Vector2(0.15f, 1);
                                particlesmenu.Add(new MenuParticle(new Vector2(screenwidth + 10, screenheight / 2 + (float)Math.Sin(mainmenuspeed * menuframe / 13) * 60 - 150), new Vector2(-4, 0) * mainmenuspeed, 5, 1, 1, new Color(rand.Next(100, 255) / 255.0f, rand.Next(100, 255) / 255.0f, 1, (1 - menupercent) * 0.35f), Color.TransparentBlack, 0.0f, (int)(240 / mainmenuspeed), part2vel, part2vel, 0.0f, 0.0f));
                        }

                        // Lists are walked backwards so that RemoveAt does not skip the element
                        // that moves into the freed slot; a line whose Update returns false is
                        // dropped.
                        for (int i = lines.Count() - 1; i >= 0; i--) {
                                if (!lines[i].Update()) {
                                        lines.RemoveAt(i);
                                }
                        }

                        for (int i = lines2.Count() - 1; i >= 0; i--) {
                                if (!lines2[i].Update()) {
                                        lines2.RemoveAt(i);
                                }
                        }
                        // menuframe2 advances by up to 4 per frame while menupercent is high, and
                        // by 1 once it has decayed.
                        menuframe2 += 1 + menupercent * 3;
                        MenuParticle p;
                        for (int i = particlesmenu.Count - 1; i >= 0; i--) {
                                p = particlesmenu[i];
                                p.Update();
                                if (p.delete) particlesmenu.RemoveAt(i);
                        }
                        // The menu text's appear and erase effects, the weapon bar and the video
                        // captions advance once per frame here.
                        font.UpdateStrings(0);
                        weaponbar.Update(input);

                        VideoCaption.UpdateAll();
		}
                /// <summary>
                /// Handles the menu's input for one frame: screenshot, character select, the
                /// mission-menu slide, then the actions of the current menu. Last it wraps the
                /// cursor and redraws the highlighted row under id 1 whenever the cursor moved or a
                /// redraw was forced through lastcursor = -1.
                /// </summary>
                public void MainMenuInputLoop() {
                        int easy = IsMenuReversed() ? 1 : 2;
                        int diff = IsMenuReversed() ? 2 : 1;
                        if (input.Screenshot() == input.push) {
                                takescreenshot = true;
                                Sound.Play("camera", 1);
                        }
                        UpdateCharacterSelect();
                        if (menunum == 2) {
                                // Slides the mission menu in by whichever is smaller, 1/15 per
                                // frame or a seventh of the remaining gap, and snaps to 1 above
                                // 0.99. It slides out at a steady 1/15 per frame, so closing takes
                                // 15 frames.
                                missionmenupercent += Math.Min(1 / 15.0f, (1f - missionmenupercent) / 7.0f);
                                if (missionmenupercent > 0.99f) {
                                        missionmenupercent = 1;
                                }
                        } else {
                                missionmenupercent -= 1 / 15.0f;
                                if (missionmenupercent < 0) {
                                        missionmenupercent = 0;
                                }
                        }
                        bool dontControlMenu = false;
                        // While the mission menu is visible at all and character select is closed,
                        // the mission menu takes the input. dontControlMenu then keeps Back from
                        // jumping the cursor in menu 0 on the same frame.
                        if (missionmenupercent != 0 && !characterSelectActive) {
                                dontControlMenu = true;
                                if (menunum != 2) input.DisableInputForFrames(2); // Escape back-triggering
                                UpdateMissionMenu();
                                input.DisableInputForFrames(0);
                        }
                        // Character select has all the input while it is open.
                        if (characterSelectActive) return;
                        // Menu actions wait while any message is queued, and the mission menu
                        // handles its own input.
                        if ((menumessages.Count() == 0) && (menunum != 2)) {
                                if ((characterSelectActive || !characterSelectExit)) {
                                        // Up and Down move only while character select is fully
                                        // closed. The cursor may step out of range here and is
                                        // wrapped after the per-menu handling.
                                        if (characterSelectPercent == 0)
                                        {
                                                if (input.Down() == input.push) {
                                                        cursor++;
                                                        Sound.Play("menumove", 1);
                                                }
                                                if (input.Up() == input.push) {
                                                        cursor--;
                                                        Sound.Play("menumove", 1);
                                                }
                                        }
                                }
                                if (menunum == 0) {
                                        if (!characterSelectActive || characterSelectExit)
                                        {
                                                if (characterSelectPercent == 0)
                                                {
                                                        // Back jumps to the last row of menu 0 if the cursor
                                                        // is not already there, then blocks input for 5
                                                        // frames.
                                                        if (input.Back() == input.push && !dontControlMenu && cursor != strings0.Length - 1)
                                                        {
                                                                Sound.Play("menumove", 1);
                                                                cursor = strings0.Length - 1;
                                                                input.DisableInputForFrames(5);
                                                        }
                                                        // On the endless row, Drop toggles debug mode and
                                                        // relabels the row with a scroll in the matching
                                                        // direction. lastcursor = -1 makes the highlight
                                                        // show the new label.
                                                        if (cursor == easy)
                                                        {
                                                                if ((input.Drop() == input.push) && (!debugmode))
                                                                {
                                                                        Sound.Play("menumove", 1);
                                                                        debugmode = true;
                                                                        menueffect = AppearEffect.ScrollRightSmall;
                                                                        UpdateString(easy, false, menueffect);
                                                                        lastcursor = -1;
                                                                }
                                                                else if ((input.Drop() == input.push) && (debugmode))
                                                                {
                                                                        Sound.Play("menumove", 1);
                                                                        debugmode = false;
                                                                        menueffect = AppearEffect.ScrollLeftSmall;
                                                                        UpdateString(easy, false, menueffect);
                                                                        lastcursor = -1;
                                                                }
                                                        }
                                                }
                                        }
                                        // The checks below fire once character select has closed
                                        // with characterSelectExit set, and the cursor row shows
                                        // which mode it was opened for. On the mission row with
                                        // currentCharacter 1 and savanttutorialplayed unset, the
                                        // cursor goes to row 0; because characterSelectExit is
                                        // still set, the row-0 check below starts training on the
                                        // same frame.
                                        if (!characterSelectActive && characterSelectExit && cursor == diff)
                                        {
                                                if (currentCharacter == 1 && !Scoring.savanttutorialplayed)
                                                {
                                                        cursor = 0;
                                                }
                                                else
                                                {
                                                        // Otherwise the flag is cleared, input is blocked
                                                        // for 2 frames and the mission menu opens.
                                                        characterSelectExit = false;
                                                        input.DisableInputForFrames(2);
                                                        InitMenuNum(2, true);
                                                }
                                        }
                                        // Row 0 leads to training: it sets characterSelectPercent
                                        // and nextmode and erases strings 0–2 of group 2, without
                                        // calling MainMenuExit here.
                                        if (!characterSelectActive && characterSelectExit && cursor == 0)
                                        {
                                                characterSelectPercent = 0.5f;
                                                nextmode = GameMode.Training;
                                                
                                                font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
                                                font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
                                                font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);                                        

                                                characterSelectExit = false;
                                        }
                                        // On the endless row with debug mode on, leaving character
                                        // select goes straight to debug mode through MainMenuExit.
                                        if (!characterSelectActive && characterSelectExit && cursor == easy && debugmode)
                                        {
                                                characterSelectPercent = 0.5f;
                                                nextmode = GameMode.Debug;                                          
                                                characterSelectExit = false;
                                                MainMenuExit();
                                        }
                                        // Select acts only with character select closed, and first
                                        // caps saveconfirmationtimer at brickheight. The easy and
                                        // diff rows are tested before the fixed rows 3–6, so with
                                        // rows 1 and 2 taken by them the chain covers each row
                                        // from 0 to 6.
                                        if (input.Select() == input.push && characterSelectPercent == 0)
                                        {
						if (saveconfirmationtimer > brickheight) saveconfirmationtimer = brickheight;
                                                if (cursor == 0)
                                                {
                                                        editmode = false;
                                                        Sound.Play("menuselect", 1);
                                                        InitCharacterSelect();
                                                }
                                                else if (cursor == easy)
                                                {
                                                        // A normal endless pick resets Enemy.Randomized
                                                        // before opening menu 1, so the setup always starts
                                                        // on the normal set.
                                                        if (!debugmode) {
                                                                Sound.Play("menuselect", 1);
                                                                Enemy.Randomized = false;
                                                                InitMenuNum(1, true);
                                                        } else {
                                                                Sound.Play("menuselect", 1);
                                                                InitCharacterSelect();
                                                        }
                                                }
                                                else if (cursor == diff)
                                                {
                                                        Sound.Play("menuselect", 1);
                                                        InitCharacterSelect();
                                                }
                                                else if (cursor == 3) {
                                                        Sound.Play("menuselect", 1);
                                                        // Opens the pause screen over the menu: the pause
                                                        // flag, a 30-frame timer, zero progress and reset
                                                        // scroll arrows, then the pause sound.
                                                        pause.InitInMenu();
                                                        paused = true;
                                                        pausetimer = 30;
                                                        pausepercent = 0;
                                                        pause.Init(Content, font, input, 0, 0);
                                                        scrollarrowl = 0;
                                                        scrollarrowr = 0;
                                                        Sound.Play("pause", 1);
                                                }
                                                else if (cursor == 4)
                                                {
                                                        Sound.Play("menuselect", 1);
                                                        InitMenuNum(3, true);
                                                } 
                                                else if (cursor == 5)
                                                {
                                                        Sound.Play("menuselect", 1);
                                                        Downloads.CheckForProgramUpdates();
                                                }
                                                else if (cursor == 6)
                                                {
                                                        ExitGame();
                                                }
                                        }
                                } else if (menunum == 1) {
						// When character select closes from menu 1, endless mode starts through
						// MainMenuExit with the start wave and enemy set chosen here.
						if (!characterSelectActive && characterSelectExit) {
                                                characterSelectPercent = 0.5f;
                                                nextmode = GameMode.Endless;                                        
                                                characterSelectExit = false;
                                                MainMenuExit();
                                        }
                                        // Row 0 opens character select. The last row, or Back,
                                        // returns to menu 0 with the cursor on the endless row;
                                        // the cursor is set after InitMenuNum, since that call
                                        // resets it to 0.
                                        if (input.Select() == input.push && characterSelectPercent == 0) {
                                                if (cursor == 0) {
                                                        Sound.Play("menuselect", 1);
                                                        InitCharacterSelect();
                                                } else if (cursor == strings1.Length - 1) {
                                                        Sound.Play("menuselect", 1);
                                                        InitMenuNum(0, true);
                                                        cursor = easy;

                                                }
                                        } else if (input.Back() == input.push && characterSelectPercent == 0) {
                                                Sound.Play("menuselect", 1);
                                                InitMenuNum(0, true);
                                                cursor = easy;
                                        } else {
                                                // Secret key sequence: when exactly one more key is
                                                // down than on the last frame, the first pressed key
                                                // is compared with secret[secretnum], and a mismatch
                                                // starts over from 0. Completing the sequence raises
                                                // both best-wave records to at least 51, which
                                                // allows start waves up to 51. It also plays five
                                                // squeaks with third arguments -1, -0.5, 0, 0.5 and
                                                // 1.
                                                if (input.keystate.GetPressedKeys().Length - input.prevkeystate.GetPressedKeys().Length == 1)
                                                {
                                                        if (input.keystate.GetPressedKeys()[0] == secret[secretnum])
                                                        {
                                                                secretnum++;
                                                        } else {
                                                                secretnum = 0;
                                                        }
                                                        if (secretnum == secret.Length)
                                                        {
                                                                Scoring.highestwavenormal = Math.Max(51, Scoring.highestwavenormal);
                                                                Scoring.highestwaverandom = Math.Max(51, Scoring.highestwaverandom);
                                                                for (int za = 0; za < 5; za++)
                                                                {
                                                                        Sound.Play("squeak", 1, -1f + za / 2f);
                                                                }
                                                                secretnum = 0;
                                                        }
                                                }
                                                // cantEditDifficulty marks a frame in which the
                                                // enemy-set row changed. The start-wave block below
                                                // then runs without stepping startwave, only
                                                // rechecking it against the new set's record.
                                                bool cantEditDifficulty = false;
                                                // The enemy-set block runs only when the cursor is
                                                // on row 2 and that row is also second from the end,
                                                // that is, when strings1 has exactly four entries.
                                                if (cursor == 2 && cursor == strings1.Length - 2) {

                                                        long maxwave;
                                                        if (!Enemy.Randomized) {
                                                                maxwave = Scoring.highestwavenormal;
                                                        } else {
                                                                maxwave = Scoring.highestwaverandom;
                                                        }
                                                        // maxstartwave is the largest 1 + 5k that does not
                                                        // exceed the record. For a record of 23, the loop
                                                        // runs through 1, 6, 11, 16, 21 and stops at 26, and
                                                        // subtracting 5 gives 21.
                                                        int maxstartwave = 1;
                                                        while (maxstartwave <= maxwave) {
                                                                maxstartwave += 5;
                                                        }
                                                        maxstartwave -= 5;
                                                        // Left picks the normal set and Right the randomized
                                                        // set. UpdateString relabels the row, and only an
                                                        // actual change plays the sound and forces a
                                                        // highlight redraw.
                                                        if (input.Left() == input.push && Enemy.Randomized) {
                                                                Enemy.Randomized = false;
                                                                menueffect = AppearEffect.ScrollLeftSmall;
                                                        }
                                                        if (input.Right() == input.push && !Enemy.Randomized) {
                                                                Enemy.Randomized = true;
                                                                menueffect = AppearEffect.ScrollRightSmall;
                                                        }

                                                        if (UpdateString(cursor, false, menueffect)) {
                                                                cantEditDifficulty = true;
                                                                lastcursor = -1;
                                                                Sound.Play("menumove", 1);
                                                        }

                                                }

                                                if (cursor == 1 || cantEditDifficulty) {
                                                        long maxwave;
                                                        if (!Enemy.Randomized) {
                                                                maxwave = Scoring.highestwavenormal;
                                                        } else {
                                                                maxwave = Scoring.highestwaverandom;
                                                        }

                                                        int maxstartwave = 1;
                                                        while (maxstartwave <= maxwave) {
                                                                maxstartwave += 5;
                                                        }
                                                        maxstartwave -= 5;
                                                        // A press steps startwave by 5 either way, while a
                                                        // held repeat steps only away from the limits.
                                                        // Holding therefore stops at the ends, but a new
                                                        // press wraps around: with a max of 21, Right from
                                                        // 21 gives 26, which becomes 1.
                                                        if (input.Left() == input.push || (input.LeftRepeat() && startwave > 1)) {
                                                                if (!cantEditDifficulty) {
                                                                        startwave -= 5;
                                                                        menueffect = AppearEffect.ScrollLeftSmall;
                                                                }
                                                        }
                                                        if (input.Right() == input.push || (input.RightRepeat() && startwave < maxstartwave)) {
                                                                if (!cantEditDifficulty)
                                                                {
                                                                        startwave += 5;
                                                                        menueffect = AppearEffect.ScrollRightSmall;
                                                                }
                                                        }
                                                        // Both wraps also catch a start wave left over from
                                                        // the other enemy set: after switching to a set with
                                                        // a lower record, a startwave above the new max is
                                                        // reset to 1.
                                                        if (startwave < 1) {
                                                                startwave = maxstartwave;
                                                        }
                                                        if (startwave > maxstartwave) {
                                                                startwave = 1;
                                                        }
                                                        startwave = (int)MathHelper.Clamp(startwave, 1, maxstartwave);
                                                        if (UpdateString(1, false, menueffect)) {
                                                                lastcursor = -1;
                                                                Sound.Play("menumove", 1);
                                                        }
                                                }
                                        }
                                } else if (menunum == 3) {
                                        // Menu 3 acts on the selected row's function code: 1
                                        // gallery, 7 AskBoki, 0 enemy info, 2 sound test, 3 cheat
                                        // menu, 4 replays, 5 screenshots. Gallery, AskBoki,
                                        // replays and screenshots fade the music and call
                                        // MainMenuExit; enemy info and sound test only set
                                        // nextmode.
                                        if (input.Select() == input.push) {
                                                if (strings2functions[cursor] == 1) {
                                                        Sound.Play("menuselect", 1);
                                                        nextmode = GameMode.Gallery;
                                                        FadeMusicType(2, 180);
                                                        MainMenuExit();
                                                }
                                                if (strings2functions[cursor] == 7) {
                                                        Sound.Play("menuselect", 1);
                                                        nextmode = GameMode.AskBoki;
                                                        FadeMusicType(2, 180);
                                                        MainMenuExit();
                                                }
                                                if (strings2functions[cursor] == 0) {
                                                        editmode = false;
                                                        Sound.Play("menuselect", 1);
                                                        FadeMusicType(1, 180);
                                                        nextmode = GameMode.EnemyInfo;
                                                        marathonmode = false;
                                                        font.EraseStrings(2, 0, AppearEffect.StretchHorizontal);
                                                        font.EraseStrings(2, 1, AppearEffect.StretchHorizontal);
                                                        font.EraseStrings(2, 2, AppearEffect.StretchHorizontal);
                                                }
                                                if (strings2functions[cursor] == 2) {
                                                        nextmode = GameMode.SoundTest;
                                                }
                                                if (strings2functions[cursor] == 3) {
                                                        paused = true;
                                                        scrollarrowl = 0;
                                                        scrollarrowr = 0;
                                                        pausepercent = 0;
                                                        pausetimer = 1;
                                                        pause.InitCheatMenu(font, input, 0, 0);
                                                        Sound.Play("menuselect", 1);
                                                        Sound.Play("pause", 1);
                                                }
                                                if (strings2functions[cursor] == 4) {
                                                        // Replays open only if the replays folder under
                                                        // datapath holds files. Any exception, such as a
                                                        // missing folder, counts as no replays and plays the
                                                        // error sound.
                                                        bool anyReplays = true;
                                                        try {
                                                                if (Directory.GetFiles(datapath + "\\replays\\").Length == 0) anyReplays = false;
                                                        } catch (Exception) {
                                                                anyReplays = false;
                                                        }
                                                        if (anyReplays) {
                                                                Sound.Play("menuselect", 1);
                                                                nextmode = GameMode.ReplayMenu;
                                                                FadeMusicType(2, 180);
                                                                MainMenuExit();
                                                        } else {
                                                                Sound.Play("error", 1);
                                                        }
                                                }
                                                if (strings2functions[cursor] == 5) {
                                                        bool anyScreenshots = true;
                                                        try {
                                                                // If screenshotpath does not exist, it is pointed at
                                                                // the screenshots folder under datapath and that
                                                                // folder is created, so the change lasts. A newly
                                                                // created, empty folder counts as no screenshots.
                                                                if (!Directory.Exists(screenshotpath)) {
                                                                        screenshotpath = datapath + "screenshots\\";
                                                                        Directory.CreateDirectory(screenshotpath);
                                                                }
                                                                if (Directory.GetFiles(screenshotpath).Length == 0) anyScreenshots = false;
                                                        } catch (Exception) {
                                                                anyScreenshots = false;
                                                        }
                                                        if (anyScreenshots) {
                                                                Sound.Play("menuselect", 1);
                                                                nextmode = GameMode.Screenshots;
                                                                FadeMusicType(2, 180);
                                                                MainMenuExit();
                                                        } else {
                                                                Sound.Play("error", 1);
                                                        }
                                                }
                                        }
                                        // The condition groups as (Select on function 6) or Back,
                                        // so Back leaves menu 3 from any row. Return goes to menu
                                        // 0 with the cursor on row 4, the row that opens menu 3.
                                        if (input.Select() == input.push && (strings2functions[cursor] == 6) || input.Back() == input.push) {
                                                Sound.Play("menuselect", 1);
                                                InitMenuNum(0, true);
                                                cursor = 4;
                                        }
                                }
                                // Adding the count before the modulo keeps a cursor of -1 from Up
                                // in range: with 7 rows, -1 becomes 6 and 7 becomes 0.
                                cursor = (cursor + menuoptions.Count()) % menuoptions.Count();
                                // The highlight is redrawn only when the cursor moved, on frame 1,
                                // or after a handler set lastcursor to -1. It is drawn under id 1
                                // with the flame effect at the row's position.
                                if ((cursor != lastcursor) || menuframe == 1) {
                                        font.EraseStrings(0, 1, menueffect, 0.5f);
                                        Color menuoptionscolor = Color.White;
                                        string prefix = "";
                                        string suffix = "";
                                        // The start-wave row is framed by font.L and font.R
                                        // glyphs. On the enemy-set row only the glyph for the
                                        // direction that can still change is shown, and three
                                        // spaces stand in for the other.
                                        if (cursor == 1 && menunum == 1) {
                                                prefix = font.L() + " ";
                                                suffix = " " + font.R();
                                        }
                                        if (cursor == 2 && cursor == menuoptions.Length - 2 && menunum == 1) {
                                                if (Enemy.Randomized) {
                                                        prefix = font.L() + " ";
                                                        suffix = "   ";
                                                } else {
                                                        prefix = "   ";
                                                        suffix = " " + font.R();
                                                }
                                        }
                                        long maxstartwave;
                                        if (!Enemy.Randomized) {
                                                maxstartwave = Scoring.highestwavenormal;
                                        } else {
                                                maxstartwave = Scoring.highestwaverandom;
                                        }
                                        // The start-wave row turns red and loses its glyphs while
                                        // the record is below minimumwaveforoptions[0] (cursor - 1
                                        // is 0 here).
                                        if (menunum == 1 && cursor == 1 && maxstartwave < minimumwaveforoptions[cursor - 1]) {
                                                prefix = "";
                                                suffix = "";
                                                menuoptionscolor = new Color(255, 50, 50);
                                        }

                                        if (!baremenu) {
                                                float letterSpacing = 0.5f;
                                                // The same first-five-frame padding and spacing as
                                                // in UpdateString, so the highlight widens together
                                                // with the rows.
                                                if (menuframe < 5) {
                                                        prefix = "                     ";
                                                        suffix = "                     ";
                                                        letterSpacing = 60.0f / ((prefix + menuoptions[cursor] + suffix).Length);
                                                }
                                                string optiontext = menuoptions[cursor];
                                                // Leading spaces of the label, such as the padding
                                                // around " Wave: ", are moved in front of the
                                                // prefix, so the glyph stays next to the text.
                                                while (optiontext.Length > 0 && optiontext[0] == ' ') {
                                                        optiontext = optiontext.Remove(0, 1);
                                                        prefix = " " + prefix;
                                                }
                                                font.DrawStringCenter(0, 1, prefix + optiontext + suffix, new Vector2(screenwidth / 2, MenuOptionYPos(cursor)) + GetMenuOffset(), menuoptionscolor, 50, 45, menueffect, letterSpacing, FontEffect.Flame);
                                                if (menunum == 1 && cursor == 1) {
                                                        font.DrawStringCenter(0, 1, GetFullTerrainName(startwave), new Vector2(screenwidth / 2, MenuOptionYPos(cursor) + 26) + GetMenuOffset(), menuoptionscolor, 30, 30, menueffect, 0, FontEffect.None);
                                                }
                                        }
                                        // menueffect goes back to vertical stretch, so later
                                        // redraws use it unless a handler picks a scroll again.
                                        lastcursor = cursor;
                                        menueffect = AppearEffect.StretchVertical;
                                }
                        }
                }
                /// <summary>
                /// Draws group 0's menu text in two batches. DrawAllStrings(0, 1) is drawn plainly,
                /// then DrawAllStrings(0, 0) goes through textEffect with textbg bound to texture
                /// slot 1 and scrolled by textscroll. With the SecretMenu cheat, both sets are
                /// drawn again through secretmenufx at alpha 0.25 × (1 − 1.2 × missionmenupercent),
                /// which reaches 0 once the mission menu is about 83% open.
                /// </summary>
                public void DrawMenuText() {
			textEffect.Parameters["texturescroll"].SetValue(textscroll);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
			font.DrawAllStrings(0, 1);
                        spriteBatch.End();
                        // textbg is bound only for the shaded pass; slot 1 is cleared at the end
                        // so later draws do not sample it.
                        device.Textures[1] = textbg;
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        textEffect.Begin();
                        textEffect.CurrentTechnique.Passes[0].Begin();
			font.DrawAllStrings(0, 0);
                        textEffect.CurrentTechnique.Passes[0].End();
                        textEffect.End();
                        spriteBatch.End();
                        if (Cheats.Active(Cheat.SecretMenu)) {
                                float secretalpha = (1.0f - missionmenupercent * 1.2f);
                                if (secretalpha > 0) {
                                        {
                                                secretmenufx.Parameters["anim"].SetValue(menuframe / 60f);
                                                // The secret overlay samples binary and transition
                                                // from slots 1 and 2; both slots are cleared after
                                                // its batch.
                                                device.Textures[1] = binary;
                                                device.Textures[2] = transition;
                                                secretmenufx.Parameters["scroll"].SetValue(new Vector2(0, 0.015625f));
                                                secretmenufx.Parameters["resolution"].SetValue(2);
                                                secretmenufx.Parameters["binarymult"].SetValue(-1);
                                                secretmenufx.Parameters["binaryadd"].SetValue(1);
                                                secretmenufx.Parameters["scale"].SetValue(Vector2.One);
                                                secretmenufx.Parameters["texturesize"].SetValue(Vector2.One);
                                                secretmenufx.Parameters["alpha"].SetValue((0.25f * secretalpha));
                                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                                                secretmenufx.Begin();
                                                secretmenufx.CurrentTechnique.Passes[0].Begin();
                                                font.DrawAllStrings(0, 1);
                                                font.DrawAllStrings(0, 0);
                                                secretmenufx.CurrentTechnique.Passes[0].End();
                                                secretmenufx.End();
                                                spriteBatch.End();
                                                device.Textures[1] = null;
                                                device.Textures[2] = null;
                                        }
                                }
                        }
                        device.Textures[1] = null;
                }
                /// <summary>
                /// The mission preview image is rebuilt through SetMissionImage.
                /// </summary>
                public void RedrawMissionPreview() {
                        SetMissionImage();
                }
                /// <summary>
                /// In the mission menu with a valid level, terraincollision is drawn centred on the
                /// screen and scaled to the screen's width, additively, in grey 100. A texture half
                /// the screen's width is drawn at scale 2.
                /// </summary>
                public void DrawMissionPreview() {
                        if (menunum == 2 && validlevel) {
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                                spriteBatch.Draw(terraincollision, new Vector2(screenwidth / 2, screenheight / 2), new Rectangle(0, 0, terraincollision.Width, terraincollision.Height), new Color(100, 100, 100), 0f, new Vector2(terraincollision.Width / 2, terraincollision.Height / 2), screenwidth / (float)terraincollision.Width, SpriteEffects.None, 0);
                                spriteBatch.End();
                        }
                }
        }
}
