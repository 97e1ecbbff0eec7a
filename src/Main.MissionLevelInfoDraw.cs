/*
 * Draws the level-info panel of the mission menu into font layer 2 and handles leaving that menu
 * and deciding whether a level may be copied. DrawLevelInfo compares the requested page and
 * difficulty with the fields levelinfopage and levelinfodifficulty, then erases and redraws only
 * what changed. Page-specific branches fill three parallel string arrays and three flag arrays. A
 * shared loop at the end then draws them as a Normal/Hard record table. ExitMissionMenu stops a
 * running level load before it resets the menu state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Pages 0 to 4 show level records, level details, marathon records, current marathon
        /// progress and world totals. Strings in group 0 of layer 2 are erased only on a page turn,
        /// while group 1, which holds the level title, is erased whenever the difficulty changes.
        /// </summary>
        public void DrawLevelInfo(int page = 0, int difficulty = 0)
        {
            // The arrays start empty, so the record table at the end is skipped unless a branch
            // fills perfectRecords. Page 1, page 3, and page 0 without a page turn leave it empty.
            string[] flushRecords = new string[0];
            string[] perfectRecords = new string[0];
            string[] hardRecords = new string[0];
            // The flags stay false unless page 0 sets them, so pages 2 and 4 draw every record in
            // the plain colours.
            bool[] perfectPerfect = new bool[4];
            bool[] perfectHard = new bool[4];
            bool[] perfectFlush = new bool[4];
            int textOffset = 0;
            // Resetting the remembered difficulty to -1 on a page turn forces difficultyChanged to
            // true below, so the title is redrawn on the new page.
            if (levelinfopage != page) levelinfodifficulty = -1;

            String levelTitle = ReadTextFile("NA", "New Level");
            String levelTitleHard = ReadTextFile("NA2", levelTitle);
            // With no separate hard-mode title, hard mode falls back to difficulty 0, so switching
            // difficulty alone leaves nothing to redraw.
            if (levelTitle == levelTitleHard && difficulty == 1) difficulty = 0;
            bool difficultyChanged = (levelinfodifficulty != difficulty || levelinfodifficulty == -1);
            bool pageTurned = !(levelinfopage == page);
            bool exGalMode = IsLevel(mission, "exgal");
            // A difficulty switch on the same page with no separate hard title ends here, before
            // either remembered field is updated.
            if (difficultyChanged && !pageTurned && levelTitle == levelTitleHard) return;
            if (difficulty == 1) levelTitle = levelTitleHard;
            levelinfopage = page;
            levelinfodifficulty = difficulty;

            // A page turn plays the Matrix effect over 1.5, while a difficulty switch on the same
            // page swaps the title instantly with Point over 0. Ex-gal mode always uses Matrix
            // over 1.
            AppearEffect a = AppearEffect.Matrix;
            float attime = 1.5f;
            if (difficultyChanged && !pageTurned)
            {
                a = AppearEffect.Point;
                attime = 0;
            }
            if (exGalMode)
            {
                a = AppearEffect.Matrix;
                attime = 1f;
            }

            if (pageTurned) font.EraseStrings(2, 0, a, attime);
            if (difficultyChanged) font.EraseStrings(2, 1, a, attime);

            if (page == 0)
            {
                textOffset = -50;
                // In ex-gal mode the mission number goes into group 1 with the title, so it is
                // erased and redrawn on a difficulty change in upper or lower case.
                if (pageTurned || (exGalMode && difficultyChanged))
                {
                    // Missions within the levels array get a number string, and anything past it
                    // is labelled as a custom level.
                    if (mission <= levels.Length)
                    {
                        string missionstring = GetLevelNumString(mission, difficulty == 1);

                        if (exGalMode)
                        {
                            if (difficulty == 1) { missionstring = missionstring.ToUpper(); font.UseAltFont(3); }
                            else { missionstring = missionstring.ToLower(); font.UseAltFont(2); }
                        }

                        font.DrawStringCenter(2, exGalMode ? 1 : 0, missionstring, new Vector2(screenwidth / 2,
                        screenheight / 2 - 80 + textOffset), Color.White, 27, 27, a, attime, FontEffect.None);
                    }
                    else font.DrawStringCenter(2, 0, "Custom Level", new Vector2(screenwidth / 2,
                        screenheight / 2 - 80 + textOffset), Color.White, 22, 22, a, attime, FontEffect.None);
                }
                if (difficultyChanged)
                {
                    string textToDisplay = levelTitle;
                    if (exGalMode)
                    {
                        if (difficulty == 1) { textToDisplay = textToDisplay.ToUpper(); font.UseAltFont(3); }
                        else { textToDisplay = textToDisplay.ToLower(); font.UseAltFont(2); }
                    }
                    // The title starts at size 38 and shrinks one step at a time until its width
                    // is at most 320.
                    int size = 38;
                    while (Font.GetStringWidth(textToDisplay, size) > 320) size--;
                    font.DrawStringCenter(2, 1, textToDisplay, new Vector2(screenwidth / 2,
                        screenheight / 2 - 80 + 30 + textOffset), Color.White, size, 38, a, attime, FontEffect.None);
                }
                if (pageTurned)
                {
                    LevelSaveData data = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, currentCharacter);
                    // Normal records are shown only for a beaten level that has a normal mode. A
                    // zero time shows "---". The kill percentage clamps kills to killmax, so 12 of
                    // 10 shows 100% and 7 of 20 shows 35%.
                    if (data.IsBeaten(false) && !NoNormalMode(mission, currentCharacter))
                        flushRecords = new string[] { data.time.AllRemaining(0) == 0 ? "---" : data.time.NumericTime(), font.Format(data.score.ToString()),
                        data.killmax > 0 ? (Math.Min(data.kills, data.killmax) * 100 / data.killmax).ToString() + "%" : "---", data.damage.ToString()};
                    else flushRecords = new string[] { "---", "---", "---", "---" };

                    // This mirrors the normal row using the hard-mode (H) fields, so the hard
                    // column stays "---" when hard mode was not beaten or is unavailable.
                    if (data.IsBeatenOnHard(false) && !NoHardMode(mission, currentCharacter))
                        hardRecords = new string[] { data.timeH.AllRemaining(0) == 0 ? "---" : data.timeH.NumericTime(), font.Format(data.scoreH.ToString()),
                        data.killmaxH > 0 ? (Math.Min(data.killsH, data.killmaxH) * 100 / data.killmaxH).ToString() + "%": "---", data.damageH.ToString()};
                    else hardRecords = new string[] { "---", "---", "---", "---" };

                    perfectRecords = new string[] { "Best Time", "Best Score", "Most Enemies", "Least Damage" };

                    // Per-difficulty perfect flags are set only for a beaten difficulty.
                    // perfectFlush comes from the extra-argument IsPerfect call and selects the
                    // highlighted label in the table loop.
                    for (int i = 0; i < 4; i++)
                    {
                        if (data.IsBeaten(false)) perfectPerfect[i] = data.IsPerfect(i, true, false);
                        else perfectPerfect[i] = false;
                        if (data.IsBeatenOnHard(false)) perfectHard[i] = data.IsPerfect(i, false, true);
                        else perfectHard[i] = false;
                        perfectFlush[i] = data.IsPerfect(i, true, true, true);
                    }
                }
            }
            else if (page == 1)
            {
                textOffset = -50;
                if (difficultyChanged)
                {
                    string textToDisplay = levelTitle;
                    if (exGalMode)
                    {
                        if (difficulty == 1) { textToDisplay = textToDisplay.ToUpper(); font.UseAltFont(3); }
                        else { textToDisplay = textToDisplay.ToLower(); font.UseAltFont(2); }
                    }
                    int size = 38;
                    while (Font.GetStringWidth(textToDisplay, size) > 320) size--;
                    // Page 1 places the title two pixels lower than page 0 does.
                    font.DrawStringCenter(2, 1, textToDisplay, new Vector2(screenwidth / 2,
                        screenheight / 2 - 78 + textOffset), Color.White, size, 38, a, attime, FontEffect.None);
                }
                if (pageTurned)
                {
                    LevelSaveData data = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, currentCharacter);
                    string creator = ReadTextFile("CR", "");
                    string version = "";

                    // The level's area in screens is the width ratio times the height ratio,
                    // rounded to the nearest half. A 1600x960 terrain on an 800x480 screen gives
                    // 2*2=4, and 1200x480 gives 1.5.
                    float size = (float)Math.Round((float)terraincollision.Width / (float)screenwidth * ((float)terraincollision.Height / (float)screenheight) * 2) / 2;
                    // The last three characters of the formatted target time are dropped before
                    // display.
                    string timetTarget = data.targettime.NumericTime(); timetTarget = timetTarget.Substring(0, timetTarget.Length - 3);
                    // Each row's '|' markers pair with the colours passed to EnableColorSwitch
                    // just before that row is drawn. The Size row has two markers and two colours.
                    string[] infoRecords = new string[]
                    {
                        "Created by |" + creator,
                        "Size: |" + size + "| screen" + Font.PluralString(size),
                        version,
                        "Target Time: |" + timetTarget,
                        "Target Score: |" + font.Format(data.targetscore.ToString()),
                        "Target Damage: |" + font.Format(data.targetdamage.ToString())}
                    ;
                    // An empty creator replaces the first row with text that has no marker, so no
                    // switch colour applies to it.
                    if (creator == "") infoRecords[0] = "Creator unknown";
                    for (int i = 0; i < 6; i++)
                    {
                        List<Color> colorswitch = new List<Color>();
                        // For levels inside the levels array, a few specific creator names each
                        // get their own first-row colour, an empty name gets grey and any other
                        // name gets pink. Every other row uses pink then grey.
                        if (i == 0 && mission <= levels.Length)
                        {
                            if (creator == "Main Author") colorswitch.Add(new Color((byte)180, (byte)255, (byte)180));
                            else if (creator == "Stone Fox") colorswitch.Add(new Color((byte)160, (byte)220, (byte)255));
                            else if (creator == "Pixel Smith") colorswitch.Add(new Color((byte)255, (byte)255, (byte)180));
                            else if (creator == "Bright Otter") colorswitch.Add(new Color((byte)180, (byte)180, (byte)255));
                            else if (creator == "") colorswitch.Add(new Color((byte)230, (byte)230, (byte)230));
                            else colorswitch.Add(new Color((byte)255, (byte)170, (byte)220));
                        }
                        else
                        {
                            colorswitch.Add(new Color((byte)255, (byte)170, (byte)220));
                            colorswitch.Add(new Color((byte)230, (byte)230, (byte)230));
                        }
                        font.EnableColorSwitch(colorswitch);
                        // Rows are 21 pixels apart, starting 40 above the offset centre line.
                        font.DrawStringCenter(2, 0, infoRecords[i], new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 21 * i - 40),
                            new Color((byte)230, (byte)230, (byte)230), 24, 24, a, 1.5f, FontEffect.None);
                    }
                }
            }
            else if (page == 2)
            {
                textOffset = -50;
                font.DrawStringCenter(2, 0, "Marathon Mode", new Vector2(screenwidth / 2, screenheight / 2 - 75 + textOffset), Color.White, 38, 38, a, 1.5f, FontEffect.None);

                // Marathon records are stored under a fixed level ID with an empty path, separate
                // from per-level saves.
                LevelSaveData mdata = FindLevelData("", "/Marathon", false, currentCharacter);
                targetscore = 0;
                targettime = 0;
                // The kills and killsH fields are compared with version here rather than counted
                // as kills. A mismatch together with a recorded time marks that difficulty's
                // marathon records as old, and the description then moves up 10 pixels.
                bool oldversion = (mdata.kills != version && mdata.time.AllRemaining(0) > 0 || mdata.killsH != version && mdata.timeH.AllRemaining(0) > 0);
                // The description is split into lines at width 345 for size 24, and each line is
                // drawn 19 pixels below the previous one.
                List<string> lines = Font.SplitString("Play every stage in a row! You keep all weapons, " +
                    "but health only recovers a little bit between each stage.", 345, 24);
                for (int i = 0; i < lines.Count(); i++)
                {
                    List<Color> colorswitch = new List<Color>();
                    colorswitch.Add(new Color((byte)255, (byte)50, (byte)50));
                    font.EnableColorSwitch(colorswitch);
                    font.DrawStringCenter(2, 0, lines[i], new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 19 * i - 36 - (oldversion ? 10 : 0)),
                        new Color((byte)230, (byte)230, (byte)230), 24, 24, a, 0.5f, FontEffect.None);
                }
                // Marathon rows have three entries (time, score, damage), matching the three
                // labels set below. A zero time shows dashes.
                if (mdata.time.AllRemaining(0) > 0) flushRecords = new string[] { mdata.time.NumericTime(), font.Format(mdata.score.ToString()), mdata.damage.ToString() };
                else flushRecords = new string[] { "---", "---", "---" };

                if (mdata.timeH.AllRemaining(0) > 0) hardRecords = new string[] { mdata.timeH.NumericTime(), font.Format(mdata.scoreH.ToString()), mdata.damageH.ToString() };
                else hardRecords = new string[] { "---", "---", "---" };

                if (oldversion)
                {
                    String oldVersionText;
                    // The note names one difficulty only when the other one is current and has a
                    // time. Otherwise it uses the general wording.
                    if (mdata.kills != version && mdata.killsH == version && mdata.timeH.AllRemaining(0) > 0) oldVersionText = "(* Normal mode records from old version)";
                    else if (mdata.killsH != version && mdata.kills == version && mdata.time.AllRemaining(0) > 0) oldVersionText = "(* Hard mode records from old version)";
                    else oldVersionText = "(* Records are from an old version)";
                    // The note sits just below the last description line, using the same 10-pixel
                    // lift.
                    font.DrawStringCenter(2, 0, oldVersionText, new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 19 * lines.Count() - 36 - (oldversion ? 10 : 0) + 1),
                        new Color((byte)255, (byte)255, (byte)80), 21, 21, a, 0.5f, FontEffect.Outline);
                }

                perfectRecords = new string[] { "Best Time", "Best Score", "Continues" };

                // Marathon pages place the record table lower than the level pages do: -5 plus 16
                // gives 11 instead of -34.
                textOffset = -5;
            }
            else if (page == 3)
            {
                // The current marathon stage's level file depends on the character:
                // currentCharacter 1 uses levelsboki, anything else uses levelssavant. A leading
                // '*' is stripped before the path is built.
                LoadMarathonData(false);
                string file;
                if (currentCharacter == 1) file = levelsboki[mission - 1];
                else file = levelssavant[mission - 1];
                if (file.Length > 0 && file[0] == '*') file = file.Substring(1);
                textfilepath = Content.RootDirectory + "\\levels\\" + file + ".txt";
                textOffset = -50;
                font.DrawStringCenter(2, 0, "Marathon Mode", new Vector2(screenwidth / 2, screenheight / 2 - 75 + textOffset), Color.White, 38, 38, a, 1.5f, FontEffect.None);

                String name = "Mission: |" + ReadTextFile("NA", "Unknown");
                // The mission name starts at size 30 and shrinks until its width is at most 300.
                int nameSize = 30;
                while (Font.GetStringWidth(name, nameSize) > 300) nameSize--;
                List<Color> colorswitch = new List<Color>();
                colorswitch.Add(new Color((byte)255, (byte)170, (byte)220));
                font.EnableColorSwitch(colorswitch);
                font.DrawStringCenter(2, 0, name, new Vector2(screenwidth / 2, screenheight / 2 + textOffset - 30),
                    Color.White, nameSize, 30, a, 1f, FontEffect.None);

                int actualMission = mission;
                // Missions are renumbered by skipping levelsboki entries that begin with '/'. For
                // mission 5 with one such entry among the first five, the display shows 4. The
                // last marathon mission is reduced the same way.
                for (int m = actualMission - 1; m >= 0; m--) if (levelsboki[m][0] == '/') actualMission--;
                int maxMissionMar = GetLastMarathonMission();
                for (int m = maxMissionMar - 1; m >= 0; m--) if (levelsboki[m][0] == '/') maxMissionMar--;
                font.DrawStringCenter(2, 0, "(Mission " + actualMission + " / " + maxMissionMar + ")",
                    new Vector2(screenwidth / 2, screenheight / 2 + textOffset - 10), Color.White, 20, 20, a, 1f, FontEffect.None);

                String[] names = new string[] { "Difficulty", "Score", "Time", "Continues" };
                // The current run's values are drawn to the right of their right-aligned labels,
                // 20 pixels apart. perfectRecords stays empty, so the record table is skipped.
                String[] values = new string[] { hardmode ? "Hard" : "Normal", font.Format(marathonscore.ToString()), endlesstimer.NumericTimeInt(), marathondeaths.ToString() };
                for (int i = 0; i < names.Length; i++)
                {
                    font.DrawStringRight(2, 0, names[i] + ":", new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 20 * i + 20),
                        new Color((byte)230, (byte)230, (byte)230), 24, 24, a, 1.5f, FontEffect.None);
                    font.DrawString(2, 0, " " + values[i], new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 20 * i + 20),
                        new Color((byte)255, (byte)170, (byte)220), 24, 24, a, 1.5f, FontEffect.None);
                }
            }
            else if (page == 4)
            {
                // The world where firstbonusworld matches gets its own heading, and other worlds
                // are numbered from 1.
                if (GetWorldNum(mission, true) == firstbonusworld)
                    font.DrawStringCenter(2, 0, "Extra World Totals", new Vector2(screenwidth / 2, screenheight / 2 - 125 + textOffset), Color.White, 38, 38, a, 1.5f, FontEffect.None);
                else
                    font.DrawStringCenter(2, 0, "World " + (GetWorldNum(mission, false) + 1) + " Totals", new Vector2(screenwidth / 2, screenheight / 2 - 125 + textOffset), Color.White, 38, 38, a, 1.5f, FontEffect.None);

                // The scan starts at the entry after mission and continues until the end of
                // levels, an empty entry, or the next entry beginning with '/'.
                int scannedLevel = mission + 1;
                int levelCount = 0;
                int levelBeats = 0;
                int levelBeatsHard = 0;
                int levelPerfects = 0;
                int totalScore = 0;
                int totalScoreHard = 0;
                Timer recordTotalTime = new Timer();
                Timer recordTotalTimeHard = new Timer();
                for (; scannedLevel <= levels.Length && levels[scannedLevel - 1] != "" && levels[scannedLevel - 1][0] != '/'; scannedLevel++)
                {
                    // Hidden levels are left out of every count and total, including the "x / y"
                    // denominators.
                    if (!IsLevelHidden(scannedLevel - 1, true))
                    {
                        levelCount++;

                        // The shared textfilepath field is overwritten for each scanned level, so
                        // it is left on the last visible level that was scanned.
                        textfilepath = levels[scannedLevel - 1];
                        if (textfilepath.Length > 0 && textfilepath[0] == '*') textfilepath = textfilepath.Remove(0, 1);
                        textfilepath = Content.RootDirectory + "\\levels\\" + textfilepath + ".txt";
                        LevelSaveData dat = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, currentCharacter);
                        if (dat.IsBeaten(false)) totalScore += dat.score;
                        if (dat.IsBeatenOnHard(false)) totalScoreHard += dat.scoreH;

                        levelBeats += dat.IsBeaten(false) ? 1 : 0;
                        levelBeatsHard += dat.IsBeatenOnHard(false) ? 1 : 0;
                        levelPerfects += dat.IsPerfect(-1, true, true, true) ? 1 : 0;
                        Timer dtime = dat.time;
                        // Only non-zero record times are added, so unbeaten levels do not affect
                        // the total time.
                        if (dtime.AllRemaining(0) > 0) recordTotalTime.Add(dtime);
                        dtime = dat.timeH;
                        if (dtime.AllRemaining(0) > 0) recordTotalTimeHard.Add(dtime);
                    }
                }

                flushRecords = new string[] { levelBeats + " / " + levelCount, font.Format(totalScore.ToString()), recordTotalTime.NumericTime() };
                hardRecords = new string[] { levelBeatsHard + " / " + levelCount, font.Format(totalScoreHard.ToString()), recordTotalTimeHard.NumericTime() };
                perfectRecords = new string[] { "Levels Beaten", "Total Score", "Total Time" };

                Color c2;
                // When every visible level is perfected, the count turns pale yellow and gets the
                // rainbow highlight. With zero visible levels, 0 equals 0 and this case applies.
                if (levelPerfects == levelCount) c2 = new Color((byte)255, (byte)255, (byte)150);
                else c2 = new Color((byte)255, (byte)170, (byte)220);

                font.EnableColorSwitch(new List<Color>() { c2 });
                // The perfected line is placed at a fixed 380 - 65 = 315 pixels instead of
                // relative to the screen centre.
                textOffset -= 65;
                font.DrawStringCenter(2, 0, "Levels Perfected: |" + levelPerfects + " / " + levelCount, new Vector2(screenwidth / 2,
                    380 + textOffset), Color.White, 24, 24, a, 1, levelPerfects == levelCount ? FontEffect.Highlight_Rainbow : FontEffect.None);
            }
            // For pages 0 and 1, -50 + 16 gives -34. The Normal column is right-aligned 90 pixels
            // left of centre and the Hard column starts 90 pixels right of it.
            textOffset += 16;

            for (int i = 0; i < perfectRecords.Length; i++)
            {
                // The column headers are drawn once, above the first row.
                if (i == 0)
                {
                    font.DrawStringRight(2, 0, "-Normal-", new Vector2(screenwidth/2 - 80, screenheight / 2 + textOffset + 20 * i - 30),
                    new Color((byte)150, (byte)200, (byte)255), 20, 20, a, 1.5f, FontEffect.None);
                    font.DrawString(2, 0, "-Hard-", new Vector2(screenwidth / 2 + 85, screenheight / 2 + textOffset + 20 * i - 30),
                    new Color((byte)255, (byte)150, (byte)150), 20, 20, a, 1.5f, FontEffect.None);
                }
                if (perfectFlush[i])
                {
                    // catfish holds when the row's perfectFlush flag is set but neither
                    // per-difficulty perfect flag is. A second character code, chosen by
                    // currentCharacter, is then added after the row's code 128 + i.
                    bool catfish = perfectFlush[i] && !perfectHard[i] && !perfectPerfect[i];
                    List<char> perfect = new List<char>(); perfect.Add((char)(128 + i));
                    if (catfish)
                    {
                        if (Main.currentCharacter == 0) perfect.Add((char)134);
                        else perfect.Add((char)133);
                    }
                    // Each code is drawn as a placeholder "a" in alt font 1, and the returned
                    // letter's character and charactersave are then overwritten with the code. bob
                    // (codes up to 132) selects a 9-pixel nudge and white, and other codes get 7
                    // pixels and yellow. Codes are 16 pixels apart.
                    for (int j = perfect.Count() - 1; j >= 0; j--)
                    {
                        bool bob = (perfect[j] <= 132);
                        font.UseAltFont(1);
                        List<Font.Letter> letter = font.DrawStringCenter(2, 0, "a", new Vector2(
                            screenwidth / 2 - 86 + (16 * j) + (bob ? 9 : 7), screenheight / 2 + 20 * i + textOffset - 10),
                        bob ? new Color((byte)255, (byte)255, (byte)255, (byte)200) : new Color((byte)255, (byte)255, (byte)150, (byte)200), 24, 24, a, 1.5f, FontEffect.Highlight);
                        letter[0].character = perfect[j];
                        letter[0].charactersave = perfect[j];
                    }
                    // When catfish holds, labels in rows 2 and up shift 16 pixels right.
                    font.DrawStringCenter(2, 0, perfectRecords[i], new Vector2(screenwidth / 2 + (catfish && i >= 2 ? 16 : 0),
                        screenheight / 2 + 20 * i + textOffset - 10),
                        new Color((byte)255, (byte)255, (byte)150), 24, 24, a, 1.5f, FontEffect.Highlight);
                }
                else
                {
                    font.DrawStringCenter(2, 0, perfectRecords[i], new Vector2(screenwidth / 2, screenheight / 2 + textOffset + 20 * i - 10),
                        new Color((byte)230, (byte)230, (byte)230), 24, 24, a, 1.5f, FontEffect.None);
                }
                // The Normal value turns pale yellow when that row is perfect on normal, and is
                // pink otherwise. The Hard value below follows the same rule with perfectHard.
                if (perfectPerfect[i]) font.DrawStringRight(2, 0, flushRecords[i], new Vector2(screenwidth / 2 - 90, screenheight / 2 + textOffset + 20 * i - 10),
                    new Color((byte)255, (byte)255, (byte)150), 24, 24, a, 1.5f, FontEffect.None);
                else font.DrawStringRight(2, 0, flushRecords[i], new Vector2(screenwidth / 2 - 90, screenheight / 2 + textOffset + 20 * i - 10),
                    new Color((byte)255, (byte)170, (byte)220), 24, 24, a, 1.5f, FontEffect.None);
                if (perfectHard[i]) font.DrawString(2, 0, hardRecords[i], new Vector2(screenwidth / 2 + 90, screenheight / 2 + textOffset + 20 * i - 10),
                    new Color((byte)255, (byte)255, (byte)150), 24, 24, a, 1.5f, FontEffect.None);
                else font.DrawString(2, 0, hardRecords[i], new Vector2(screenwidth / 2 + 90, screenheight / 2 + textOffset + 20 * i - 10),
                    new Color((byte)255, (byte)170, (byte)220), 24, 24, a, 1.5f, FontEffect.None);
            }
        }




        /// <summary>
        /// Leaves the mission menu and returns to main menu 0 after any background level load has
        /// stopped.
        /// </summary>
        public void ExitMissionMenu()
        {
            // The abort request comes first, and the busy wait on levelLoadFinished (yielding with
            // Sleep(0)) keeps the menu from resetting while a load is still running.
            abortLevelLoad = true;
            while (!levelLoadFinished) Thread.Sleep(0);
            InitMenuNum(0, true);
            // The cursor starts on entry 2 or entry 1, depending on whether the menu is reversed.
            cursor = IsMenuReversed() ? 2 : 1;
            // String groups 20 and 21 of layer 0 are stretched away quickly.
            font.EraseStrings(0, 20, AppearEffect.StretchVertical, 0.1f);
            font.EraseStrings(0, 21, AppearEffect.StretchVertical, 0.1f);
            menudarkentarget = 1;
            DrawMiscMenuText(0.5f, "");
            // Setting -1 marks that no mission-menu page is showing.
            missionmenupage = -1;
        }


        /// <summary>
        /// Returns false for a fixed list of special levels checked by name, and true for any
        /// mission at or past the end of levels. Otherwise it returns false only when both
        /// difficulties (0 and 1) are hard-locked.
        /// </summary>
        public bool AllowCopy(int mission)
        {
            if (IsLevel(mission, "exgal") || IsLevel(mission, "*superrobots") || IsLevel(mission, "superpopper") || IsLevel(mission, "WhenSavantGetsBored") || IsLevel(mission, "Combine2") || IsLevel(mission, "worldmarker") || IsLevel(mission, "directory")) return false;
            if (mission >= levels.Length) return true;
            if (IsHardLocked(mission, 0) && IsHardLocked(mission, 1)) return false;
            return true;
        }
    }
}
