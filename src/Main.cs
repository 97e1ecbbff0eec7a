    /*
     * Builds the string lists behind the mission menu's level grid. PopulateLevelList runs over
     * the static levelsbase table and fills levelsboki, levelssavant, hiddenlevels and the
     * per-world counts in musicnums. It also puts index pages of world headers in front and pads
     * each world so it starts on a row. InitMissionMenu builds levels, and InitLevelList then
     * merges those built-in names with custom level files found under levelpath into files, padded
     * to whole pages and rows, before the cursor is restored. OutputTextFile walks levelsboki and
     * writes a report of the enemy kinds in each level. Several methods briefly take over shared
     * fields such as textfilepath, customlevel and enemyqueue.
     */
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.IO.Compression;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

namespace kitty
{
	public partial class Main : Game
	{
        /// <summary>
        /// Writes leveldata.txt under datapath. For each level in levelsboki order it gives the
        /// enemy counts per kind, split into kinds first met in that level ("New") and kinds met in
        /// an earlier level ("Old"). customlevel, textfilepath and enemyqueue stay set to the last
        /// level loaded.
        /// </summary>
        public void OutputTextFile()
        {
            LevelOrderTest.levelorders = levelsboki;
            FileStream outstream = new FileStream(datapath + "\\leveldata.txt", FileMode.Create);
            StreamWriter writer = new StreamWriter(outstream);
            List<Vector3> seen = new List<Vector3>();
            for (int i = 0; i < LevelOrderTest.levelorders.Length; i++)
            {
                // Entries starting with '/' are world headers, not levels, so they get no section.
                if (LevelOrderTest.levelorders[i][0] != '/')
                {
                    List<Vector4> counts = new List<Vector4>();
                    customlevel = true;
                    textfilepath = Content.RootDirectory + "\\levels\\" + LevelOrderTest.levelorders[i] + ".txt";
                    enemyqueue = new List<EnemyQueue>();
                    // textfilepath and a fresh enemyqueue must be set before this call; the tally
                    // below reads enemyqueue as ReadTextFile leaves it.
                    ReadTextFile(false);
                    writer.WriteLine(i + " " + LevelOrderTest.levelorders[i]);
                    writer.Write("New: ");
                    // Groups enemies by (type, subtype, version) into Vector4s whose W is the
                    // count. For example, three enemies of type 2, subtype 1, version 0 become one
                    // entry (2,1,0,3).
                    for (int j = 0; j < enemyqueue.Count(); j++)
                    {
                        bool found = false;
                        for (int k = 0; k < counts.Count(); k++)
                        {
                            if (counts[k].X == enemyqueue[j].type && counts[k].Y == enemyqueue[j].subtype && counts[k].Z == enemyqueue[j].version)
                            {
                                // Vector4 is a struct, so the list element is copied, changed and
                                // stored back; assigning counts[k].W directly would not compile.
                                Vector4 value = counts[k];
                                value.W += 1f;
                                counts[k] = value;
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            Vector4 item = new Vector4(enemyqueue[j].type, enemyqueue[j].subtype, enemyqueue[j].version, 1f);
                            counts.Add(item);
                        }
                    }
                    string oldtext = "";
                    for (int l = 0; l < counts.Count(); l++)
                    {
                        string entry = "";
                        bool known = false;
                        // seen lives across all levels, so a kind counts as known only if a level
                        // earlier in the loop had it.
                        for (int m = 0; m < seen.Count(); m++)
                        {
                            if (seen[m].X == counts[l].X && seen[m].Y == counts[l].Y && seen[m].Z == counts[l].Z)
                            {
                                known = true;
                            }
                        }
                        if (!known)
                        {
                            seen.Add(new Vector3(counts[l].X, counts[l].Y, counts[l].Z));
                        }
                        entry += EnemyNames[(int)counts[l].X];
                        // Subtype is folded with % 3, so for example subtypes 1 and 4 print the
                        // same name.
                        entry += EnemyNames2[(int)counts[l].X, (int)counts[l].Y % 3];
                        // Version picks a suffix from four names; it is clamped to 0..3, so any
                        // version above 3 prints as "Delta".
                        entry += new string[]
                        {
                            "Alpha",
                            "Beta",
                            "Gamma",
                            "Delta"
                        }[(int) MathHelper.Clamp(counts[l].Z, 0f, 3f)];
                        entry = entry + " x" + (int)counts[l].W;
                        entry += "  ";
                        // New kinds go straight onto the "New:" line, while known ones are
                        // buffered and written on the "Old:" line after it.
                        if (!known)
                        {
                            writer.Write(entry);
                        }
                        else
                        {
                            oldtext += entry;
                        }
                    }
                    writer.WriteLine();
                    writer.WriteLine("Old: " + oldtext);
                    writer.WriteLine();
                }
            }
            writer.Close();
            outstream.Close();
        }

        /// <summary>
        /// Turns levelsbase into the menu's level tables and sets levelsbase to null at the end. It
        /// needs a filled levelsbase each time it runs.
        /// </summary>
        public static void PopulateLevelList()
        {
            // Entries marked with '@' or '\n' are dropped from the list; a '#' prefix is only
            // stripped.
            char skipchar = '@';
            char prefixchar = '#';
            char newlinechar = '\n';
            for (int i = levelsbase.Length - 1; i >= 0; i--)
            {
                if (levelsbase[i][0] == prefixchar)
                {
                    levelsbase[i] = levelsbase[i].Remove(0, 1);
                }
            }
            string bonusworldentry = "";
            int world = 0;
            // Numbers the worlds. An entry whose first or second character is '/' opens a new
            // world, except the first entry, which stays in world 0. Every entry is then prefixed
            // with a three-digit world tag (world 7 gives "007"), so from here on index 3 holds
            // the entry's first own character.
            for (int j = 0; j < levelsbase.Length; j++)
            {
                bool isbonusstart = false;
                if (((levelsbase[j].Length > 1 && levelsbase[j][1] == '/') || (levelsbase[j].Length > 0 && levelsbase[j][0] == '/')) && j != 0)
                {
                    world++;
                    if (world == firstbonusworld)
                    {
                        isbonusstart = true;
                    }
                }
                // This tally is discarded; the slots are zeroed and recounted once the layout
                // below is final.
                musicnums[world * 3 + 2]++;
                string worldtag = world.ToString();
                while (worldtag.Length < 3)
                {
                    worldtag = "0" + worldtag;
                }
                levelsbase[j] = worldtag + levelsbase[j];
                if (isbonusstart)
                {
                    // Remembers the tagged entry that opens world firstbonusworld, so that header
                    // is aligned to a multiple of 15 instead of 5.
                    bonusworldentry = levelsbase[j];
                }
            }
            List<string> entries = levelsbase.ToList<string>();
            int wrapdefault = 5;
            // Runs backwards so RemoveAt does not shift entries that are still unchecked.
            for (int k = entries.Count() - 1; k >= 0; k--)
            {
                if (entries[k][3] == skipchar || entries[k][3] == newlinechar)
                {
                    entries.RemoveAt(k);
                }
            }
            string lastworld = "000";
            // Aligns each header to a row start. While a header sits at an index not divisible by
            // wrap, a filler is inserted before it, and the next pass meets the same header one
            // slot later. For example, a header at 12 with wrap 5 gets fillers at 12, 13 and 14
            // and moves to 15.
            for (int l = 0; l < entries.Count(); l++)
            {
                int wrap = wrapdefault;
                if (entries[l] == bonusworldentry)
                {
                    wrap = 15;
                }
                if (entries[l][3] == '/' && l % wrap != 0)
                {
                    entries.Insert(l, lastworld + "%/empty");
                }
                else if (entries[l].Substring(0, 3) != lastworld)
                {
                    // lastworld only changes on entries that cause no insert, so fillers carry the
                    // tag of the world before the header.
                    lastworld = entries[l].Substring(0, 3);
                }
            }
            int indexcount = 0;
            // Copies every header to the front, retagged "999", which builds the index pages in
            // world order. The extra m++ skips the original, which the insert pushed one place on.
            for (int m = 0; m < entries.Count(); m++)
            {
                if (entries[m][3] == '/')
                {
                    entries.Insert(indexcount, entries[m]);
                    entries[indexcount] = "999" + entries[indexcount].Substring(3);
                    indexcount++;
                    m++;
                }
            }
            // Pads the index entries to whole pages. For example, 8 headers with 15 slots per page
            // get 7 "999" fillers, so missionmenunumindexpages becomes 1.
            while (indexcount % (missionmenupercolumn * missionmenuperrow) != 0)
            {
                entries.Insert(indexcount, "999%/empty");
                indexcount++;
            }
            Main.missionmenunumindexpages = indexcount / (missionmenupercolumn * missionmenuperrow);
            // Shifts musicnums up by one group of three, so slot 0 belongs to the index pages and
            // world w moves to slot w+1. The loop that follows zeroes offset 2 of every group.
            int[] newmusicnums = new int[Main.musicnums.Length + 3];
            for (int n = 0; n < Main.musicnums.Length; n++)
            {
                newmusicnums[n + 3] = Main.musicnums[n];
            }
            Main.musicnums = newmusicnums;
            Main.levelsbase = entries.ToArray();
            for (int idx = 2; idx < Main.musicnums.Length; idx += 3)
            {
                Main.musicnums[idx] = 0;
            }
            world = 0;
            lastworld = "xxx";
            // Recounts entries per slot after padding: tag 999 maps to slot 0 and tag n to slot
            // n+1. The tag is then stripped. "xxx" matches no tag, so the first entry always sets
            // world.
            for (int idx = 0; idx < Main.levelsbase.Count(); idx++)
            {
                string entryworld = Main.levelsbase[idx].Substring(0, 3);
                if (entryworld != lastworld)
                {
                    world = int.Parse(entryworld);
                    lastworld = entryworld;
                    if (world == 999)
                    {
                        world = 0;
                    }
                    else
                    {
                        world++;
                    }
                }
                Main.musicnums[world * 3 + 2]++;
                Main.levelsbase[idx] = Main.levelsbase[idx].Substring(3);
            }
            // Keeps a copy of the recounted musicnums, which is assigned back at the end.
            newmusicnums = (int[])Main.musicnums.Clone();
            int levelcount = 0;
            for (int idx = 0; idx < Main.levelsbase.Length; idx++)
            {
                if (Main.levelsbase[idx][0] != skipchar && Main.levelsbase[idx][0] != newlinechar)
                {
                    levelcount++;
                }
            }
            // Both arrays are indexed alike. Text before '|' goes to levelsboki and text after it
            // to levelssavant, and an entry without '|' fills both; "cave|cave2" gives "cave" and
            // "cave2".
            Main.levelsboki = new string[levelcount];
            Main.levelssavant = new string[levelcount];
            Main.hiddenlevels = new List<int>();
            int levelindex = 0;
            for (int idx = 0; idx < Main.levelsbase.Length; idx = idx + 1)
            {
                if (idx < Main.levelsbase.Length)
                {
                    // A leading '%' records the slot index as hidden and is removed. Every
                    // "%/empty" filler ends up in hiddenlevels this way, as "/empty".
                    if (Main.levelsbase[idx][0] == '%')
                    {
                        Main.hiddenlevels.Add(levelindex);
                        levelsbase[idx] = levelsbase[idx].Remove(0, 1);
                    }
                    int separator = Main.levelsbase[idx].IndexOf('|');
                    if (separator < 0)
                    {
                        Main.levelsboki[levelindex] = Main.levelsbase[idx];
                        Main.levelssavant[levelindex] = Main.levelsbase[idx];
                    }
                    else
                    {
                        Main.levelsboki[levelindex] = Main.levelsbase[idx].Substring(0, separator);
                        Main.levelssavant[levelindex] = Main.levelsbase[idx].Substring(separator + 1, Main.levelsbase[idx].Length - separator - 1);
                    }
                    levelindex++;
                }
            }
            Main.musicnums = newmusicnums;
            Main.levelsbase = null;
        }

        /// <summary>
        /// Clears checkpoints, then opens the menu through InitMissionMenu(0). If the training
        /// ending cutscene is pending, it first points mission and textfilepath at the ending level
        /// chosen by Training.endingtype.
        /// </summary>
        public void InitMissionMenu()
        {
            Main.Checkpoint.Clear();
            if (Training.active && Training.gameEndCutscene)
            {
                string text = Main.levelsboki[0];
                if (Training.endingtype == Training.EndingType.Arikan)
                {
                    text = "*arikan";
                }
                else
                {
                    text = "*superrobots";
                }
                Main.mission = 1;
                // mission is 1-based: it counts up until levelsboki[mission-1] equals the ending's
                // name, so that name must be in levelsboki.
                while (Main.levelsboki[Main.mission - 1] != text)
                {
                    Main.mission++;
                }
                Main.textfilepath = this.Content.RootDirectory + "\\levels\\" + text + ".txt";
                Main.missionmenupage = 0;
                this.InitMissionMenu(0);
            }
            else
            {
                this.InitMissionMenu(0);
            }
        }

        /// <summary>
        /// Rebuilds the grid and resets menu state. levels must be created first, because
        /// InitLevelList inserts its names at the front of files.
        /// </summary>
        public void InitMissionMenu(int page)
        {
            levels = CreateLevelList(currentCharacter);
            abortLevelLoad = false;
            levelLoadFinished = true; 
            levelinfopage = -1;
            EraseMiscMenuText(0.2f);
            font.EraseStrings(0,-1,AppearEffect.StretchHorizontal,0.5f);
            missionmenutransitionpercent = 1;
            missionmenulastpage = -1;
            menudarkentarget = 0;
            // The two textures are loaded on first use and then kept.
            if (charselect1 == null||charselect2==null)
            {
                charselect1 = Content.Load<Texture2D>("charselect1");
                charselect2 = Content.Load<Texture2D>("charselect2");
            }
            InitLevelList(false);
            // Rounds the built-in page count up; 23 levels with 15 slots per page give 2.
            // InitLevelList pads files to the same boundary, so custom entries start on the page
            // after these.
            missionmenunumbuiltinpages = (int)Math.Ceiling((double)
                levels.Length
                /
                (missionmenuperrow * missionmenupercolumn));
            numcustomlevels = GetNumLevelsInDirectory(levelpath, true);
            cursor = 0;
            taglocals = false;
            // InitLevelList sets customlevel while it reads tags, so it is reset here.
            customlevel = false;
            if (marathonmode)
            {
                missionmenucursorx = 0;
                // Marathon mode puts the cursor on row missionmenupercolumn, one past the last
                // grid row, on page 0.
                missionmenucursory = 0 + missionmenupercolumn;
                missionmenucursorbottom = 0;
                missionmenupage = 0;
            }
            else if (missionmenupage != -1)
            {
                // With a known page, tries to put the cursor back on the last used entry. It
                // matches by mission number for built-in levels, otherwise by comparing
                // textfilepath with files.
                int selected = -1;
                if (mission <= levels.Length&&mission>=0)
                {
                    // mission 0 passes the range check but gives -1, so nothing is selected.
                    selected = mission - 1;
                }
                else if (!isnewlevel && textfilepath.Length > 0)
                {
                    string filename = textfilepath.Remove(0, textfilepath.LastIndexOf('\\') + 1);
                    // A name starting with '>' is a directory entry, which files stores with a
                    // trailing backslash.
                    if (filename[0] == '>')
                    {
                        for (int i = 0; i < files.Count(); i++)
                        {
                            if (files[i] == filename + "\\")
                            {
                                selected = i;
                            }
                        }
                    }
                    else
                    {
                        // Custom levels are matched through their .png path, for example
                        // "x\\a.txt" becomes "x\\a.png". Substring(8) skips the 8-character tag
                        // that every custom entry in files carries.
                        string imagepath = textfilepath.Remove(textfilepath.Length - 3) + "png";
                        for (int j = 0; j < files.Count(); j++)
                        {
                            if (files[j].Length > 8 && files[j].Substring(8) == imagepath)
                            {
                                selected = j;
                            }
                        }
                    }
                }
                if (selected >= 0)
                {
                    // Splits a flat index into page, row and column. For example, index 17 with 5
                    // per row and 3 rows gives page 1, row 0, column 2.
                    int perpage = missionmenuperrow * missionmenupercolumn;
                    missionmenucursory = (selected % perpage) / missionmenuperrow;
                    missionmenucursorx = (selected % perpage) % missionmenuperrow;
                    missionmenupage = (selected / perpage);
                }
            }
            else
            {
                // Page -1 means a fresh entry. A player with nothing beaten starts at column 1 of
                // page missionmenunumindexpages, and anyone else starts at the top left of page 0.
                levelsubdirectory = "";
                if (GetNumLevelsBeaten(currentCharacter) == 0)
                {
                    missionmenucursory = 0;
                    missionmenucursorx = 1;
                    missionmenupage = missionmenunumindexpages;
                }
                else
                {
                    missionmenucursorx = 0;
                    missionmenucursory = 0;
                    missionmenucursorbottom = 0;
                    missionmenupage = 0;
                }
                selectmode = 0;
            }
            creatingpack = false;
            packmenu = 0;
            packmenudisplay = 0;
            packoptiondisplay = 0;
            scrollarrowl = 0;
            scrollarrowr = 0;
            scrollarrowltarget = 0;
            scrollarrowrtarget = 0;
            scrollarrowframe = 0;
            scrollarrowpos = 0;
            confirmationwindow = false;
            // icons is emptied before InitMissionMenuPage runs.
            icons = new List<MissionIcon>();
            InitMissionMenuPage();
            missionmenulevelselected = false;
            // Leftover temporary level files in datapath are deleted whenever the menu is rebuilt.
            if (File.Exists(datapath + "temporary.png"))
            {
                File.Delete(datapath + "temporary.png");
            }
            if (File.Exists(datapath + "temporary.txt"))
            {
                File.Delete(datapath + "temporary.txt");
            }
            missionmenulastpage = missionmenupage;
        }

        /// <summary>
        /// Fills files with one string per grid slot. Built-in names come first as "\\name", padded
        /// to whole pages. After them come "&gt;", the subdirectories, and then the custom levels
        /// sorted by tag, with fillers so tag groups start on new rows. alldirectories searches
        /// levelpath recursively instead of only levelsubdirectory.
        /// </summary>
        public void InitLevelList(bool alldirectories)
        {
            string[] pngfiles;
            try
            {
                customlevel = true;
                if (alldirectories)
                {
                    pngfiles = Directory.GetFiles(levelpath, "*.png", SearchOption.AllDirectories);
                }
                else
                {
                    pngfiles = Directory.GetFiles(levelpath + levelsubdirectory, "*.png", SearchOption.TopDirectoryOnly);
                }
                files = pngfiles.ToList<string>();
                List<string> untagged = new List<string>();
                string savedpath = textfilepath;
                // Runs backwards so removals skip nothing. It keeps only pngs that have a matching
                // txt for which IsLevelLocked returns false.
                for (int index = files.Count() - 1; index >= 0; index--)
                {
                    if (!File.Exists(files[index].Remove(files[index].Length - 3) + "txt"))
                    {
                        files.RemoveAt(index);
                    }
                    else
                    {
                        if (SaveLoad.IsLevelLocked(files[index].Remove(files[index].Length - 3) + "txt", true))
                        {
                            files.RemoveAt(index);
                        }
                    }
                }
                // textfilepath is borrowed to aim ReadTextFile at each level's txt and is restored
                // after the loop. Each tag is lowercased, cut or padded to exactly 8 characters
                // and prefixed to the path, so sorting groups levels by tag.
                for (int index = 0; index < files.Count(); index++)
                {
                    textfilepath = files[index].Substring(0, files[index].Length - 3) + "txt";
                    string tag = ReadTextFile("TAG", "        ").ToLower();
                    // This tag gets an all-space prefix but stays in files; it does not join the
                    // untagged list that is appended at the end.
                    if (tag == "tom  bex")
                    {
                        tag = "        ";
                        files[index] = tag + files[index];
                    }
                    else
                    {
                        if (tag.Length > 8)
                        {
                            tag = tag.Substring(0, 8);
                        }
                        while (tag.Length < 8)
                        {
                            tag += " ";
                        }
                        if (tag == "        ")
                        {
                            untagged.Add(files[index]);
                            files.RemoveAt(index);
                            // Steps back after the removal so the file that moved into this index
                            // is still read.
                            index--;
                        }
                        else
                        {
                            files[index] = tag + files[index];
                        }
                    }
                }
                textfilepath = savedpath;
                files.Sort();
                untagged.Sort();
                // Untagged levels go after all tagged ones, with a blank 8-character prefix so
                // Substring(8) still yields the path.
                for (int index = 0; index < untagged.Count(); index++)
                {
                    files.Add("        " + untagged[index]);
                }
                // Subdirectory names are made relative to levelpath and inserted at the front in
                // listed order, each ending in a backslash; a bare ">" then goes first.
                List<string> dirs = Directory.GetDirectories(levelpath + levelsubdirectory).ToList();
                for (int index = 0; index < dirs.Count(); index++)
                {
                    dirs[index] = dirs[index].Remove(0, levelpath.Length);
                }
                for (int index = dirs.Count() - 1; index >= 0; index--)
                {
                    files.Insert(0, ">" + dirs[index] + "\\");
                }
                files.Insert(0, ">");
                // The added "" makes dirs.Count include the ">" entry when lastrow is computed.
                dirs.Add("");
                string prevprefix = "";
                bool started = false;
                int prefixes = 0;
                // Counts the first tag group: the non-directory entries that share the first such
                // entry's 8-character prefix.
                for (int j = 0; j < files.Count(); j++)
                {
                    if (files[j][0] != '>')
                    {
                        string newprefix = files[j].Substring(0, 8);
                        if (started)
                        {
                            if (newprefix != prevprefix)
                            {
                                break;
                            }
                            else
                            {
                                prefixes++;
                            }
                        }
                        else
                        {
                            prefixes++;
                            started = true;
                            prevprefix = newprefix;
                        }
                    }
                }
                // Decides whether the first group may continue on the directories' last row. Under
                // 6 files, padding happens only if lastrow > 5 - prefixes, that is, the group does
                // not fit in what is left of the row; 4 directory slots and 3 files give 4 > 2, so
                // the files start a new row. With 6 or more files the value equals lastrow, so the
                // group always follows directly.
                int emptiespercentvalue = 0;
                int lastrow = dirs.Count() % missionmenuperrow;
                if (prefixes >= 6)
                {
                    emptiespercentvalue = lastrow;
                }
                else
                {
                    emptiespercentvalue = 5 - prefixes;
                }
                string prevprefix2 = "";
                for (int i = 0; i < files.Count(); i++)
                {
                    string newprefix;
                    if (files[i][0] == '>')
                    {
                        // All directory entries share this marker, so they form one group. It is
                        // not 8 characters long, so a filler after directories gets a blank tag.
                        newprefix = "  ><'>    ><'>   ";
                    }
                    else
                    {
                        newprefix = files[i].Substring(0, 8);
                    }
                    int wrapat5perpractical = 5;
                    if (newprefix != prevprefix2 && i % wrapat5perpractical != 0) //prefix differs from what was used on previous tile, and this is not the start of a row
                    {
                        if (prevprefix2 != "  ><'>    ><'>   " || lastrow > emptiespercentvalue) //previous tile is not a directory, or the directories leave enough of the last row filled
                        {
                            if (prevprefix2.Length == 8)
                            {
                                files.Insert(i, prevprefix2 + "%/empty");
                            }
                            else
                            {
                                files.Insert(i, "        " + "%/empty");
                            }
                            // continue skips updating prevprefix2, so after i++ the same entry is
                            // checked again. Fillers keep going in until that entry reaches an
                            // index divisible by 5.
                            continue;
                        }
                    }
                    prevprefix2 = newprefix;
                }
            }
            catch (DirectoryNotFoundException)
            {
                // When the level folder is missing there are no custom entries, and levelpath is
                // created for the next call.
                files = new List<string>();
                Directory.CreateDirectory(levelpath);
            }
            // Built-in names take indices 0 to levels.Length-1, as "\\" plus the name without a
            // leading '*', so a built-in slot's index is its mission number minus one.
            int k = 0;
            while (k < levels.Length)
            {
                if (levels[k].Length>0&&levels[k][0]=='*')
                {
                    files.Insert(k, "\\" + levels[k].Remove(0,1));
                }
                else
                {
                    files.Insert(k, "\\" + levels[k]);
                }
                k++;
            }
            // Inserts blank strings right after the built-ins until they fill whole pages; 23
            // levels with 15 per page add 7.
            while (k % (missionmenuperrow * missionmenupercolumn) != 0)
            {
                files.Insert(levels.Length, "");
                k++;
            }
        }
    }
}
