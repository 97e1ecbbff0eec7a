/*
 * Turns 1-based mission numbers into level data and labels: values up to levels.Length name
 * built-in levels, and larger ones index custom entries in files. The per-world level counts in
 * musicnums map a mission to its world, which GetLevelNumString and GetWorldNum both work out with
 * the same subtraction walk. Around that, the code tests whether a level has been beaten, either
 * per character through the b or s progress lists or across both characters. It also decides
 * whether marathon mode is unlocked and whether a level may be skipped, copies a level into the
 * custom level folder, and draws the option row of the level start and marathon menus.
 * textfilepath is shared with ReadTextFile, so CopyLevel and CanSkipLevel point it at a file
 * before reading from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Built-in level names, where mission m is levels[m - 1]; IsLevel counts a name starting
        /// with '/' as a world marker unless it is "/empty".
        /// </summary>
        public static string[] levels;
        // One (song, variation, level count) triple per world of levelsbase; PopulateLevelList
        // fills in the counts.
        public static int[] musicnums = { 1, 1, 0, 1, 2, 0, 2, 1, 0, 4, 3, 0, 1, 3, 0, 2, 2, 0, 1, 4, 0, 5, 1, 0, 5, 2, 0, 5, 3, 0 };
        public static int firstbonusworld = 8; // the Extra world in levelsbase

        public int missionmenucursorx, missionmenucursory;
        public static int missionmenupage = -1; //Page 0 is the level select, each other page is one with the next 10 missions. Page equal to missionmenunumbuiltinpages is custom levels, page missionmenunumbuiltinpages+1 is extralevels.
        public static int missionmenunumbuiltinpages = 5; //There are missionmenunumbuiltinpages+1 pages that are not the level select.
        // The level start choices, one label per cursor position: 2 is Back for levels that can't
        // be copied, and Copy (built-in) or Edit (custom) for those that can, with Back at 3.
        public string[] missionmenuoptions = { "Normal", "Hard", "Back" };
        public string[] missionmenuoptionscopyable = { "Normal", "Hard", "Copy", "Back" };
        public string[] missionmenuoptionscustom = { "Normal", "Hard", "Edit", "Back" };
        public string[] missionmenuoptionsmarathon = { "Start marathon!", "Start marathon!*", "Load a marathon", "Currently not available", "Main menu" }; //The asterisk signifies Hard Mode.
        public string[] missionmenuoptionsmarathon2 = { "Yes", "No", "Cancel" };

        /// <summary>
        /// When this is 4, DrawLevelStartMenu labels every slot "OK", ahead of the marathon and
        /// level-start cases.
        /// </summary>
        private int levelinfopage = 0;
        /// <summary>
        /// Level file entries in mission order; indexes past levels.Length are custom levels, whose
        /// entries carry an eight-character prefix before the name, which CopyLevel, CanSkipLevel
        /// and GetWorldNum cut off or compare; entries beginning with '&gt;' are directories, and
        /// empty entries can come before the first custom level.
        /// </summary>
        public static List<string> files;


        /// <summary>
        /// Current 1-based mission; above levels.Length it addresses files, and -1 is also labelled
        /// as a custom level.
        /// </summary>
        public static int mission;
        public static bool marathonmode;
        public static string levelpath;
        bool isnewlevel;
        /// <summary>
        /// Beaten flags indexed by mission - 1: the b lists are read when currentCharacter is not 1
        /// and the s lists when it is; cheat, normal and hard clears are kept apart, and here only
        /// IsBeaten and IsBeatenEitherCharacter read the cheat lists.
        /// </summary>
        public static List<bool> levelsbeatenb;
        public static List<bool> levelsbeatens;
        public static List<bool> levelsbeatencheatsb;
        public static List<bool> levelsbeatencheatss;
        public static List<bool> levelsbeatenhardb;
        public static List<bool> levelsbeatenhards;

        int cursor;
        int lastcursor;

        /// <summary>
        /// Copies the selected level into a new custom level and returns true on success, leaving
        /// textfilepath on the new .txt. A built-in level is read from the content folder and saved
        /// under levelpath with a name from CreateFileName, after which the menu jumps to the
        /// custom-level page; a custom level is copied beside itself under a "Copy" name. Any
        /// exception, from file access or from string indexing on the name, makes the method return
        /// false.
        /// </summary>
        public bool CopyLevel()
        {
            isnewlevel = false;
            bool createdlevel = false;
            try
            {
                // Both branches need mission to address an existing entry of files.
                if ((mission - 1 < files.Count) && (mission > 0))
                {
                    if (mission <= levels.Length)
                    {
                        //First copy the comments .txt file.
                        string shortname = files[mission - 1];
                        // The image is loaded as a texture and later re-saved as PNG rather than
                        // copied as a file.
                        Texture2D texture = Texture2D.FromFile(device, this.Content.RootDirectory + "\\levels" + shortname + ".png");
                        string sourcename = Content.RootDirectory + "\\levels" + shortname;
                        textfilepath = sourcename + ".txt";
                        // textfilepath was pointed at the source .txt just above, so ReadTextFile
                        // reads from the level being copied; the current UtcNow ticks also go into
                        // the name.
                        string availablename = levelpath + CreateFileName(DateTime.UtcNow.Ticks, ReadTextFile("NA", ""));
                        string availablename2 = availablename;
                        int addcopy = 1;
                        // Appends 2, 3, ... until neither a .txt nor a .png of that name exists:
                        // if "X" is taken but "X2" is free, the copy becomes "X2".
                        while (System.IO.File.Exists(availablename2 + ".txt") || System.IO.File.Exists(availablename2 + ".png"))
                        {
                            addcopy++;
                            availablename2 = availablename + addcopy;
                        }
                        System.IO.File.Copy(sourcename + ".txt", availablename2 + ".txt");
                        // The new .txt is passed to SaveLoad.AddLevelProtection with false, then
                        // the PNG is written from the loaded texture.
                        SaveLoad.AddLevelProtection(availablename2 + ".txt", false);
                        texture.Save(availablename2 + ".png", ImageFileFormat.Png);
                        // Points textfilepath at the copy and moves the menu to the custom-level
                        // page, with the cursor at its top-left and mission on the first custom
                        // slot.
                        textfilepath = availablename2 + ".txt";
                        missionmenucursorx = 0;
                        missionmenucursory = 0;
                        missionmenupage = missionmenunumbuiltinpages;
                        mission = levels.Length + 1; //A bit messy.

                        createdlevel = true;
                    }
                    else
                    {
                        //First copy the comments .txt file.
                        string shortname = files[mission - 1];
                        // Drops the eight-character prefix and the last four characters, the
                        // extension with its dot.
                        shortname = shortname.Remove(shortname.Length - 4).Substring(8);
                        //Remove insignificant trailing digits, to avoid creating LevelCopy1Copy1, LevelCopy2Copy2, LevelCopy3Copy3...
                        string trailingdigit = shortname;
                        // Strips every trailing digit, so "LevelCopy2" becomes "LevelCopy".
                        while (Char.IsDigit(trailingdigit[trailingdigit.Length - 1]))
                        {
                            trailingdigit = trailingdigit.Remove(trailingdigit.Length - 1);
                        }
                        string basename = shortname;
                        // If what remains ends with "Copy", that ending is dropped too, so
                        // "LevelCopy2" gives the base "Level" and numbering restarts from
                        // "LevelCopy".
                        if (trailingdigit.Substring(trailingdigit.Length - 4, 4) == "Copy")
                        {
                            basename = trailingdigit.Remove(trailingdigit.Length - 4);
                        }
                        // Same numbering as for built-ins: "LevelCopy", then "LevelCopy2",
                        // "LevelCopy3" and so on.
                        string availablename = basename + "Copy";
                        string availablename2 = availablename;
                        int addcopy = 1;
                        while (System.IO.File.Exists(availablename2 + ".txt") || System.IO.File.Exists(availablename2 + ".png"))
                        {
                            addcopy++;
                            availablename2 = availablename + addcopy;
                        }
                        // These paths have no folder part, so File.Copy resolves them against the
                        // process working directory.
                        System.IO.File.Copy(shortname + ".txt", availablename2 + ".txt");
                        System.IO.File.Copy(shortname + ".png", availablename2 + ".png");
                        textfilepath = availablename2 + ".txt";

                        createdlevel = true;
                    }
                }
            }
            catch (Exception)
            {
                createdlevel = false;
            }

            return createdlevel;
        }

        /// <summary>
        /// Returns true when every regular mission has been cleared by the current character: in
        /// normal mode a normal or hard clear counts, in hard mode only a hard clear, and cheat
        /// clears never count. World markers and levels hidden by IsLevelHidden are skipped.
        /// </summary>
        public static bool MarathonModeUnlocked(bool hardmode)
        {
            List<bool> levelsbeaten;
            List<bool> levelsbeatenhard;
            // Character 1 uses the s lists, any other value the b lists.
            if (currentCharacter != 1)
            {
                levelsbeaten = levelsbeatenb;
                levelsbeatenhard = levelsbeatenhardb;
            }
            else
            {
                levelsbeaten = levelsbeatens;
                levelsbeatenhard = levelsbeatenhards;
            }

            // Walks missions from 1 until the first label starting with 'E', which
            // GetLevelNumString gives to the first level of the bonus world ("Extra"), so Extra
            // missions are left out.
            for (int i = 1; GetLevelNumString(i, false)[0] != 'E'; i++)
            {
                if (levels[i - 1][0] != '/' && !IsLevelHidden(i - 1, true))
                {
                    if (!hardmode && !levelsbeatenhard[i - 1] && !levelsbeaten[i - 1])
                    {
                        return false; //You need to beat all non-extra missions.
                    }
                    else if (hardmode && !levelsbeatenhard[i - 1])
                    {
                        return false; //You need to beat all non-extra missions.
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Draws the marathon menu: page 0 is the main list of five options, any other page the
        /// Yes/No/Cancel question about level intros. marathonmodedialogueoptions is set before
        /// drawing because DrawLevelStartMenu reads it to choose the label array.
        /// </summary>
        public void DrawMarathonModeOptions(int page)
        {
            // Text from the previous page is erased with the Matrix effect before the new row
            // appears.
            font.EraseStrings(2, 1, AppearEffect.Matrix, 1);
            font.EraseStrings(2, 2, AppearEffect.Matrix, 1);
            lastcursor = -1;
            if (page == 0)
            {
                // Coming back from the question page, the cursor goes to the plain or starred
                // start option to match hardmode.
                if (marathonmodedialogueoptions)
                {
                    if (hardmode)
                    {
                        cursor = 1;
                    }
                    else
                    {
                        cursor = 0;
                    }
                }
                marathonmodedialogueoptions = false;
                // Both pages draw their row at a vertical offset of -30.
                int drawycenter = -70;
                drawycenter += 40;
                for (int depth = 0; depth < missionmenuoptionsmarathon.Length; depth++)
                {
                    Color color = new Color(140, 140, 160);
                    // While marathonmode is set, hard start is tinted dark red if
                    // MarathonModeUnlocked(true) is false, and Load if MarathonDataExists is
                    // false.
                    if (depth == 1 && marathonmode && !MarathonModeUnlocked(true))
                    {
                        color = new Color(140, 0, 0);
                    }
                    if (depth == 2 && marathonmode && !MarathonDataExists())
                    {
                        color = new Color(140, 0, 0);
                    }
                    DrawLevelStartMenu(depth, 2, color, new Vector2(0, drawycenter), FontEffect.None, AppearEffect.Matrix);
                }
            }
            else
            {
                // The question page opens with the cursor on index 1, "No".
                cursor = 1;
                marathonmodedialogueoptions = true;
                int drawycenter = -70;
                drawycenter += 40;
                // Starts at -1 so the yellow "Level intros: " header is drawn before the three
                // answers.
                for (int depth = -1; depth < missionmenuoptionsmarathon2.Length; depth++)
                {
                    Color color = new Color(140, 140, 160);
                    DrawLevelStartMenu(depth, 2, color, new Vector2(0, drawycenter), FontEffect.None, AppearEffect.Matrix);
                }
            }
        }

        /// <summary>
        /// True while either of the two cheats is active.
        /// </summary>
        public static bool MarathonModeUnavailable()
        {
            return Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.Yinimro);
        }

        /// <summary>
        /// Picks the label for slot i and draws it centred at x = screenwidth / 2 + (i + halfshift)
        /// * spacing + position.X and y = screenheight / 2 + 100 + position.Y. The label source is
        /// tested in order: levelinfopage being 4, then marathonmode with
        /// marathonmodedialogueoptions, then AllowCopy(mission) together with whether mission is
        /// built-in.
        /// </summary>
        public void DrawLevelStartMenu(int i, int textid, Color color, Vector2 position, FontEffect effect = FontEffect.None, AppearEffect appearEffect = AppearEffect.Matrix)
        {
            int spacing = 80;
            string label;
            float halfshift = -1;
            if (levelinfopage == 4)
            {
                label = "OK";
                halfshift = 0;
                position.Y += 20;
            }
            else if (marathonmode)
            {
                if (!marathonmodedialogueoptions)
                {
                    label = missionmenuoptionsmarathon[i];
                    halfshift = (float)-1.5;
                }
                else
                {
                    if (i == -1)
                    {
                        label = "Level intros: ";
                        halfshift = (float)0.2;
                        color = new Color(255, 255, 128);
                    }
                    else
                    {
                        // Answers use brickheight as spacing with halfshift 0.75.
                        label = missionmenuoptionsmarathon2[i];
                        halfshift = (float)0.75;
                        spacing = brickheight;
                    }
                }
            }
            else
            {
                if (!AllowCopy(mission))
                {
                    label = missionmenuoptions[i];
                    spacing = 90;
                }
                else //Different level options between contest and custom levels.
                {
                    if (mission <= levels.Length)
                    {
                        label = missionmenuoptionscopyable[i];
                    }
                    else
                    {
                        label = missionmenuoptionscustom[i];
                    }
                    halfshift = (float)-1.5;
                }
            }

            // Worked offsets from the centre: three options at spacing 90 and halfshift -1 sit at
            // -90, 0 and 90; four at spacing 80 and halfshift -1.5 at -120, -40, 40 and 120; the
            // five marathon options add 200; the intros header (i = -1, halfshift 0.2, spacing 80)
            // sits at -64.
            font.DrawStringCenter(2, textid, label, new Vector2((screenwidth / 2) + ((i + halfshift) * spacing) + position.X, (screenheight / 2) + 100 + position.Y), color, 32, 32, appearEffect, 0.5f, effect);
        }

        /// <summary>
        /// True when mission matches name: "directory" matches a files entry starting with '&gt;',
        /// "worldmarker" matches a built-in entry starting with '/' other than "/empty", and any
        /// other name must equal levels[mission - 1] exactly, which is only checked for built-in
        /// missions.
        /// </summary>
        public static bool IsLevel(int mission, string name)
        {
            if ((name == "directory") && (mission >= 0) && (mission <= files.Count()) && (files[mission - 1].Length > 0) && (files[mission - 1][0] == '>'))
                return true;

            if ((mission > 0) && (mission <= levels.Length))
            {
                if ((name == "worldmarker") && (levels[mission - 1].Length > 0) && (levels[mission - 1][0] == '/') && (levels[mission - 1] != "/empty"))
                    return true;

                if (levels[mission - 1] == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first built-in mission with this name and reports whether the current
        /// character has beaten it in any way, cheat clears included; a name not found by
        /// levels.Length gives false.
        /// </summary>
        public static bool IsBeaten(string name)
        {
            int i = 0;
            // Starts at 0, which IsLevel rejects for ordinary names, so a match is a 1-based
            // mission and i - 1 indexes the lists.
            while (!IsLevel(i, name))
            {
                i++;
                if (i > levels.Length)
                    return false;
            }
            if (currentCharacter != 1)
            {
                return levelsbeatencheatsb[i - 1] || levelsbeatenb[i - 1] || levelsbeatenhardb[i - 1];
            }
            else if (currentCharacter == 1)
            {
                return levelsbeatencheatss[i - 1] || levelsbeatens[i - 1] || levelsbeatenhards[i - 1];
            }
            return false;
        }

        /// <summary>
        /// Same search as IsBeaten, but only a hard-mode clear by the current character counts.
        /// </summary>
        public static bool IsBeatenHard(string name)
        {
            int i = 0;
            while (!IsLevel(i, name))
            {
                i++;
                if (i > levels.Length)
                    return false;
            }
            if (currentCharacter != 1)
            {
                return levelsbeatenhardb[i - 1];
            }
            else if (currentCharacter == 1)
            {
                return levelsbeatenhards[i - 1];
            }
            return false;
        }

        /// <summary>
        /// Same search; true if either character has any clear, cheat clears included.
        /// </summary>
        public static bool IsBeatenEitherCharacter(string name)
        {
            int i = 0;
            while (!IsLevel(i, name))
            {
                i++;
                if (i > levels.Length)
                    return false;
            }
            return levelsbeatencheatsb[i - 1] || levelsbeatenb[i - 1] || levelsbeatenhardb[i - 1] || levelsbeatencheatss[i - 1] || levelsbeatens[i - 1] || levelsbeatenhards[i - 1];
        }

        /// <summary>
        /// Same search; true if either character has a hard-mode clear.
        /// </summary>
        public static bool IsBeatenHardEitherCharacter(string name)
        {
            int i = 0;
            while (!IsLevel(i, name))
            {
                i++;
                if (i > levels.Length)
                    return false;
            }
            return levelsbeatenhardb[i - 1] || levelsbeatenhards[i - 1];
        }

        /// <summary>
        /// Decides whether the player may move on from mission without beating it. For a custom
        /// level this depends only on the next file sharing a non-empty TAG. For a built-in level
        /// the next mission must be unlocked for the given character and none of the blocking
        /// conditions below may hold. The currentCharacter parameter shadows the static field of
        /// the same name.
        /// </summary>
        public bool CanSkipLevel(int mission, int currentCharacter)
        {
            if (mission > levels.Length)
            {
                // The last files entry has no next level.
                if (mission == files.Count())
                    return false;

                bool difficulty = false;
                // textfilepath is borrowed to read both TAG values and restored afterwards, so the
                // caller's level path is unchanged.
                string temp = textfilepath;
                // Drops the eight-character prefix and the last three characters and appends
                // "txt", so a prefix plus "Name" plus a dot and three-letter extension becomes
                // "Name.txt".
                textfilepath = files[mission - 1].Substring(8, files[mission - 1].Length - 3 - 8) + "txt";
                string tag = ReadTextFile("TAG", "");
                string nextfile = files[mission];
                // Entries of three characters or fewer, such as empty ones, are not read, so
                // skipping stays off.
                if (nextfile.Length > 3)
                {
                    textfilepath = nextfile.Substring(8, nextfile.Length - 3 - 8) + "txt";
                    string nexttag = ReadTextFile("TAG", "");
                    if ((tag == nexttag) && (tag != ""))
                    {
                        if ((textfilepath.Length <= 0) || textfilepath[0] != '%') //Hack - levels that are always easy mode, like tutorial levels.
                            difficulty = true;
                    }
                }
                textfilepath = temp;
                return difficulty;
            }

            // Starts from whether GetNextMission's result is unlocked for this character, then
            // clears it in the cases below.
            bool canskip = !IsLocked(GetNextMission(mission), currentCharacter);
            // Blocked when mission is at or past the last built-in level or is negative, when hard
            // mode is on and the next mission is hard-locked, or when the current level is one of
            // six named levels.
            if ((mission >= levels.Length) || (mission <= -1) || (hardmode && IsHardLocked(GetNextMission(mission), currentCharacter)) || (mission > 0 && mission < levels.Length && (levels[mission - 1] == "*arikan" || levels[mission - 1] == "*superrobots" || levels[mission - 1] == "exgal" || levels[mission - 1] == "Combine2" || levels[mission - 1] == "superpopper" || levels[mission - 1] == "WhenSavantGetsBored")))
            {
                canskip = false;
            }
            // Also blocked when NoCheatsAllowed holds for the next mission in the current mode.
            if (NoCheatsAllowed(GetNextMission(mission), hardmode))
            {
                canskip = false;
            }

            return canskip;
        }

        /// <summary>
        /// Builds the on-screen label for a mission: "Final Mission" for "*superrobots", "Custom
        /// Level" past the built-ins or for -1, and otherwise a world header, "Mission w-n" or an
        /// Extra label found by walking the per-world counts in musicnums.
        /// </summary>
        public static string GetLevelNumString(int mission, bool hardmode)
        {
            if ((mission > 0) && (mission <= levels.Length))
            {
                if (IsLevel(mission, "*superrobots"))
                {
                    return "Final Mission";
                }
                else if ((mission > levels.Length) || (mission <= 0))
                    return "";
            }

            if ((mission > levels.Length) || (mission == -1))
            {
                return "Custom Level";
            }

            const int firstlevelofworld = 1;
            int world = 0;
            int displayworld = 0;
            int missioncount = mission;
            // Subtracts whole worlds' counts until the remaining position fits in the current
            // world, counting only worlds with a non-zero count towards the displayed number; both
            // counters are then stepped back by one. Example: with counts 5 and 6 first, mission 8
            // subtracts 5 to leave 3, stops at world 1 and ends on world 0, displayworld 0, giving
            // "Mission 1-2".
            while (musicnums[world * 3 + 2] < missioncount)
            {
                missioncount -= musicnums[world * 3 + 2];
                if (musicnums[world * 3 + 2] > 0)
                    displayworld++;
                world++;
            }
            world--;
            displayworld--;
            // Worlds from firstbonusworld on are the bonus worlds; after the subtraction, 0 is the
            // Extra world and 1 the next one.
            if (world >= firstbonusworld)
            {
                world -= firstbonusworld;
                if (world == 1) //This is overkill, but it makes it easier to change up the events for the custom level package.
                    return "Super Secret Level";
                // Position 1 in a world is its header, so Extra missions are numbered from
                // position 2: position 4 shows "Extra Mission 3".
                if (missioncount == firstlevelofworld)
                    return "Extra";
                if (levels[mission - 1] == "exgal")
                    if (hardmode)
                        return "Final Challenge";
                    else
                        return "Extra Mission X";
                return "Extra Mission " + (missioncount - firstlevelofworld);
            }
            // Header position: with the counts above, mission 6 leaves 1 and shows "World 1"
            // unless the next real world is the bonus world.
            if (missioncount == firstlevelofworld)
            {
                int nextmission = mission;
                // Moves past the rest of this world and past missions GetWorldNum reports as -1;
                // if the world reached has raw index firstbonusworld, this header reads "Final".
                while ((GetWorldNum(nextmission, false) == displayworld) || (GetWorldNum(nextmission, false) < 0)) //If there are empty levels,it needs to look further to find the next real world.
                {
                    nextmission++;
                }
                if (GetWorldNum(nextmission, true) == firstbonusworld)
                    return "Final";
                return "World " + (displayworld + 1);
            }
            // Regular missions show displayworld + 1, a dash, and the position minus 1.
            if (missioncount >= 0)
                return "Mission " + (displayworld + 1) + "-" + (missioncount - firstlevelofworld);
            return "";
        }

        /// <summary>
        /// Returns the world a mission belongs to, or -1 for hidden levels. Built-in missions use
        /// the same count walk as GetLevelNumString, returning the displayed world or, when
        /// includeworldsnotinthisedition is true, the raw index that also counts worlds with zero
        /// levels. Custom levels are grouped into worlds by their eight-character file prefix.
        /// </summary>
        public static int GetWorldNum(int mission, bool includeworldsnotinthisedition)
        {
            if (IsLevelHidden(mission - 1, true))
                return -1;
            if (mission > levels.Length)
            {
                if (mission - 1 >= files.Count())
                    return -1;

                // Skips the empty entries right after the built-ins, then converts to a 1-based
                // mission.
                int firstcustommission = levels.Length;
                while ((firstcustommission < files.Count()) && (files[firstcustommission] == ""))
                {
                    firstcustommission++;
                }

                firstcustommission++;
                int custommissionnum = -1;
                int actualworld = -1;
                int numworlds = 0;

                string prefix = "";
                // A group starts whenever the prefix differs from the previous one: an all-space
                // prefix resets the number to -1 and other prefixes add one, while directory
                // entries get a marker longer than eight characters, so no real prefix equals it
                // and it is neither numbered nor counted. Groups starting at or before mission set
                // the result; prefixes A, A, B give worlds 0, 0, 1.
                for (int m = firstcustommission; m <= files.Count; m++)
                {
                    string thisprefix = "";
                    if (files[m - 1][0] == '>')
                    {
                        thisprefix = "  ><'>    ><'>   ";
                    }
                    else
                    {
                        thisprefix = files[m - 1].Substring(0, 8);
                    }
                    if (thisprefix != prefix)
                    {
                        if (thisprefix == "        ")
                        {
                            custommissionnum = -1;
                        }
                        else if (thisprefix != "  ><'>    ><'>   ")
                        {
                            custommissionnum++;
                        }
                        if (m <= mission)
                            actualworld = custommissionnum;
                        if (thisprefix != "  ><'>    ><'>   ")
                            numworlds++;
                        prefix = thisprefix;
                    }
                }

                // With only one group there is no world split, so -1 is returned.
                if (numworlds == 1)
                    return -1;
                else
                    return actualworld;
            }

            // Example for the flag: with counts 5, 0, 6 and 7, mission 13 stops the walk at index
            // 3; after stepping back it returns 1 as the displayed world, since the empty world is
            // not counted, or 2 as the raw index.
            int world = 0;
            int displayworld = 0;
            int missioncount = mission;
            while (musicnums[world * 3 + 2] < missioncount)
            {
                missioncount -= musicnums[world * 3 + 2];
                if (musicnums[world * 3 + 2] > 0)
                    displayworld++;
                world++;
            }
            world--;
            displayworld--;
            if (!includeworldsnotinthisedition)
                return displayworld;
            return world;
        }

        /// <summary>
        /// Label for the current mission in the current difficulty.
        /// </summary>
        public string GetCurrentLevelNumString()
        {
            return GetLevelNumString(mission, hardmode);
        }
    }
}
