/*
 * Builds one page of the mission menu and then fills in its level icons. InitMissionMenuPage first
 * sets abortLevelLoad and waits for levelLoadFinished, so that any earlier LoadLevelThread has
 * stopped before icons is rebuilt. It then draws the titles, statistics and page heading, and
 * packs a world number plus four border bits for every grid cell into worldconnections. It fills
 * icons with the bottom buttons followed by one lightweight placeholder per grid cell. Finally it
 * runs LoadLevelThread, usually on a new thread, which finds the grid cells by counting back from
 * the end of icons and swaps placeholders whose name is still empty for fully loaded icons.
 * SwitchDirectory, InitWorldMarker and the counting helpers share the static level lists (files,
 * levels, the per-character arrays) and IsLevelHidden's rules.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Rebuilds the current page from missionmenupage, files and the level lists; call it again
        /// after any page, directory or character change.
        /// </summary>
        public void InitMissionMenuPage()
        {
            // Ceiling division of the entry count by the cells per page; e.g. 25 entries on a 4x3
            // grid gives (24 / 12) + 1 = 3 pages.
            missionmenunumpages = ((files.Count() - 1) / (missionmenuperrow * missionmenupercolumn)) + 1;
            // When the entries fill exactly the built-in pages, one more page is added so that
            // page index missionmenunumbuiltinpages, the first custom-level page, exists.
            if (missionmenunumpages == missionmenunumbuiltinpages)
            {
                missionmenunumpages++;
            }
            if (missionmenunumpages == 0)
            {
                missionmenunumpages++;
            }
            // Signals a running LoadLevelThread to leave its loop, then yields until it reports
            // levelLoadFinished; icons is replaced below, so the old thread must stop writing into
            // it first.
            abortLevelLoad = true;
            while (levelLoadFinished == false) System.Threading.Thread.Sleep(0);
            // Cleared only after the wait, so the load started at the end of this method is not
            // aborted at once.
            abortLevelLoad = false;
            marathonmodedialogueoptions = false;
            // Keeps the page index within 0 to missionmenunumpages.
            missionmenupage = (int)MathHelper.Clamp(missionmenupage, 0, missionmenunumpages);
            String directoryName = "";
            bool kitty = false;
            // Strings drawn with id 21 (the page heading further down) are cleared on every call;
            // id 20 strings are only cleared when the section changes.
            font.EraseStrings(0, 21, AppearEffect.StretchVertical, 0.2f);
            // The shown page number starts again at 1 in each section; e.g. with 1 index page and
            // 5 built-in pages, missionmenupage 1 shows page 1 and missionmenupage 6 shows page 2
            // of the custom section.
            int page = missionmenupage + 1;

            if (missionmenupage + 1 > missionmenunumbuiltinpages) //also display directory names above the level list
            {
                page = page - missionmenunumbuiltinpages;
                if (levelsubdirectory != "")
                {
                    // levelsubdirectory ends with a separator, which Remove drops; e.g.
                    // "packs\mine\" becomes "/packs/mine - ".
                    directoryName = "/" + levelsubdirectory.Remove(levelsubdirectory.Length - 1).Replace('\\', '/') + " - ";
                    // With only one custom page there is no page number to show, so the trailing "
                    // - " is cut off and kitty makes the heading show the directory name alone.
                    if (missionmenunumpages - missionmenunumbuiltinpages == 1)
                    {
                        directoryName = directoryName.Substring(0, directoryName.Length - 3);
                        kitty = true;
                    }
                }
            }
            else if (missionmenupage + 1 > missionmenunumindexpages)
            {
                page = page - missionmenunumindexpages;
            }

            // The title block is redrawn on the first display (missionmenulastpage is -1) or when
            // the page crosses between built-in and custom pages in either direction; other page
            // turns leave it as it is.
            if (missionmenupage >= missionmenunumbuiltinpages && missionmenulastpage < missionmenunumbuiltinpages || missionmenupage < missionmenunumbuiltinpages && missionmenulastpage >= missionmenunumbuiltinpages || missionmenulastpage == -1) //if we're swapping between index pages and level pages, display the title text again
            {
                font.EraseStrings(0, 20, AppearEffect.StretchVertical, 0.2f);
                font.UseAltFont(1);
                font.DrawStringCenter(0, 20, missionmenupage >= missionmenunumbuiltinpages ? "Custom Levels" : "Mission Mode", new Vector2(screenwidth / 2, 45), Color.White, brickheight, brickheight, AppearEffect.StretchVertical, 0.2f, FontEffect.Flame);

                if (missionmenupage >= missionmenunumbuiltinpages) //display level path or data
                {
                    // The path is wrapped into lines no wider than screenwidth - 50 at size 26,
                    // and each line is drawn 24 pixels below the last, starting at y 530.
                    List<String> levelpathtemps = Font.SplitStringEven("Level folder path: " + levelpath, screenwidth - 50, 26);

                    for (int i = 0; i < levelpathtemps.Count(); i++)
                    {
                        font.DrawStringCenter(0, 20, levelpathtemps[i], new Vector2(screenwidth / 2, 530 + (i * 24)), Color.White, 26, 26, AppearEffect.StretchVertical, 0.2f, FontEffect.Outline);
                    }
                }
                else
                {
                    int bothtotalbeaten = GetNumLevelsBeaten(currentCharacter);
                    int bothtotalbeatenhard = GetNumLevelsBeatenHard(currentCharacter);
                    int bothtotallevels = GetNumLevels();
                    int bothtotallevelshard = GetNumLevelsHard(currentCharacter);
                    String bothbeatentext;
                    String bothbeatenharddetailtext;

                    // Once every level has been beaten on normal, the headline switches to
                    // hard-mode progress and the normal-only count moves into the detail line;
                    // otherwise the hard detail only appears after at least one hard clear.
                    if (bothtotalbeaten == bothtotallevels)
                    {
                        bothbeatentext = "Hard Mode: " + bothtotalbeatenhard + " / " + bothtotallevelshard;
                        bothbeatenharddetailtext = "(normal mode: " + GetNumLevelsBeatenNormalOnly(currentCharacter) + " / " + bothtotallevels + ")";
                    }
                    else
                    {
                        bothbeatentext = "Levels Beaten: " + bothtotalbeaten + " / " + bothtotallevels;
                        if (bothtotalbeatenhard > 0)
                        {
                            bothbeatenharddetailtext = "(hard mode: " + bothtotalbeatenhard + " / " + bothtotallevelshard + ")";
                        }
                        else
                        {
                            bothbeatenharddetailtext = "";
                        }
                    }
                    font.DrawString(0, 20, bothbeatentext, new Vector2(100 - 0, 525), Color.White, 30, 30, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawString(0, 20, bothbeatenharddetailtext, new Vector2(150, 543), new Color(200, 200, 255), 20, 20, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawString(0, 20, "Levels Perfected: " + levelsperfected + " / " + GetNumLevels(), new Vector2(100 - 0, 565), Color.White, 30, 30, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawString(0, 20, "(as either character)", new Vector2(150, 583), new Color(200, 200, 255), 20, 20, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    
                    String scoredisplay;
                    String timedisplay;
                    String characterdisplay;
                    // Character 1 reads the levelstotal*savant totals and every other value reads
                    // the levelstotal*boki totals, matching how the GetNumLevelsBeaten family
                    // picks its arrays.
                    if (currentCharacter == 1)
                    {
                        scoredisplay = levelstotalscoresavant.ToString();
                        timedisplay = levelstotaltimesavant.NumericTime();
                        characterdisplay = "(Savant only, both difficulties)";
                    }
                    else
                    {
                        scoredisplay = levelstotalscoreboki.ToString();
                        timedisplay = levelstotaltimeboki.NumericTime();
                        characterdisplay = "(Boki only, both difficulties)";
                    }
                    font.DrawStringRight(0, 20, "Combined Score: " +font.Format(scoredisplay), new Vector2(700, 525), Color.White, 30, 30, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawStringRight(0, 20, characterdisplay, new Vector2(690, 543), new Color(200, 200, 255), 20, 20, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawStringRight(0, 20, "Combined Time: " + timedisplay, new Vector2(700, 565), Color.White, 30, 30, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                    font.DrawStringRight(0, 20, characterdisplay, new Vector2(690, 583), new Color(200, 200, 255), 20, 20, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
                }
            }

            // Index pages get a fixed label, a single custom page gets the bare directory name,
            // and every other page gets the optional directory prefix plus its page number.
            if (missionmenupage < missionmenunumindexpages)
            {
                font.DrawStringCenter(0, 21, "Index Page", new Vector2(screenwidth / 2, 85), Color.White, 45, 45, AppearEffect.StretchVertical, 0.2f, FontEffect.Boss);
            }
            else if (kitty)
            {
                font.DrawStringCenter(0, 21, directoryName, new Vector2(screenwidth / 2, 85), Color.White, 45, 45, AppearEffect.StretchVertical, 0.2f, FontEffect.Boss);
            }
            else
            {
                font.DrawStringCenter(0, 21, directoryName + "Page " + page, new Vector2(screenwidth / 2, 85), Color.White, 45, 45, AppearEffect.StretchVertical, 0.2f, FontEffect.Boss);
            }
            

            // Looks one entry past the end of this page and one entry before its start; the +1
            // matches the world-number encoding used for worldconnections below. E.g. on page 1 of
            // a 12-cell grid the cells cover entries 13 to 24, so right reads entry 25 and left
            // reads entry 12.
            int rightnextworldnum = (GetWorldNum((missionmenupage + 1) * missionmenupercolumn * missionmenuperrow + 1, false) + 1);
            int leftnextworldnum = (GetWorldNum(missionmenupage * missionmenupercolumn * missionmenuperrow, false) + 1);
            // At the first page and at the first custom page there is no previous page to connect
            // to, so -1 forces a left border there.
            if (missionmenupage == 0 || missionmenupage == missionmenunumbuiltinpages)
            {
                leftnextworldnum = -1;
            }
            // Likewise, the last built-in page and the last page get -1 so their final cell shows
            // a right border.
            if (missionmenupage == missionmenunumbuiltinpages - 1 || missionmenupage == missionmenunumpages - 1)
            {
                rightnextworldnum = -1;
            }


            worldconnections = new byte[missionmenupercolumn * missionmenuperrow]; // worldconnections[myplace] gives binary combo of world number increase (first four bits representing number), plus connections (left, top, right, bottom)
            // The first pass stores only world number + 1 in each cell (no flags), so every cell's
            // low bits are ready before any neighbour comparison.
            for (int i = 0; i < worldconnections.Length; i++)
            {
                int j = i + (missionmenupage * missionmenupercolumn * missionmenuperrow) + 1;
                worldconnections[i] = GetConnectionsByte(GetWorldNum(j, false) + 1, false, false, false, false);
            }
            for (int i = 0; i < worldconnections.Length; i++) // establishes the remaining four bits to indicate connections between worlds
            {
                // Cells are laid out row by row: x is the column and y is the row.
                int x = i % (missionmenuperrow);
                int y = i / (missionmenuperrow);

                bool left = false;
                bool top = false;
                bool right = false;
                bool bottom = false;

                // Cells before i (left, above) already have flag bits OR'd in, so & 15 keeps only
                // their world bits; cell i itself has not been changed yet, so it compares as a
                // plain world number. E.g. world 3 next to world 4 sets a border.
                if (x != 0)// goes through all regular connections
                {
                    left = (worldconnections[i - 1] & 15) != worldconnections[i];
                }
                if (y != 0)
                {
                    top = (worldconnections[i - missionmenuperrow] & 15) != worldconnections[i];
                }
                if (x != missionmenuperrow - 1)
                {
                    right = (worldconnections[i + 1] & 15) != worldconnections[i];
                }
                if (y != missionmenupercolumn - 1)
                {
                    bottom = (worldconnections[i + missionmenuperrow] & 15) != worldconnections[i];
                }

                // Reading order runs along rows, so only the top-left cell continues from the
                // previous page; lower rows of the left column always get a left border.
                if (x == 0)
                {
                    left = (leftnextworldnum != worldconnections[i] || y > 0);
                }
                // In the same way, only the bottom-right cell can join the next page, and the rest
                // of the right column always gets a right border.
                if (x == missionmenuperrow - 1)
                {
                    right = (rightnextworldnum != worldconnections[i] || y < missionmenupercolumn - 1);
                }
                // The bottom row always gets a bottom border because nothing on the grid lies
                // below it.
                if (y == missionmenupercolumn - 1)
                {
                    bottom = true;
                }
                // The flag bits are OR'd into the world bits, so the low four bits stay readable
                // for the cells that follow.
                worldconnections[i] = (byte)(worldconnections[i] | GetConnectionsByte(0, left, top, right, bottom));
            }

            // Stored for the section-change test near the top of the next call.
            missionmenulastpage = missionmenupage;

            // The list is rebuilt while the lock on icons is held. The bottom buttons are added
            // before the grid cells, so the grid forms the last missionmenuperrow *
            // missionmenupercolumn entries, which is what LoadLevelThread relies on.
            lock (icons)
            {
                icons = new List<MissionIcon>();

                if (missionmenupage >= missionmenunumbuiltinpages) //if it's a custom level page, add the custom level options at the bottom
                {
                    // The negative first argument identifies each action button. The third
                    // argument, where level cells pass their row, puts the first three buttons on
                    // the row just below the grid and the next three on the row after that.
                    icons.Add(new MissionIcon(-3, 2, missionmenupercolumn, spriteBatch, whitepixel, "Delete", "", false, false, new LevelSaveData(), "", currentCharacter));
                    icons.Add(new MissionIcon(-2, 2, missionmenupercolumn, spriteBatch, whitepixel, "Create New Level", "", false, false, new LevelSaveData(), "", currentCharacter));
                    icons.Add(new MissionIcon(-1, 2, missionmenupercolumn, spriteBatch, whitepixel, "Copy", "", false, false, new LevelSaveData(), "", currentCharacter));
                    icons.Add(new MissionIcon(-6, 2, missionmenupercolumn + 1, spriteBatch, whitepixel, "Create Level Pack", "", false, false, new LevelSaveData(), "", currentCharacter));
                    icons.Add(new MissionIcon(-7, 2, missionmenupercolumn + 1, spriteBatch, whitepixel, "Load Level Pack", "", false, false, new LevelSaveData(), "", currentCharacter));
                    icons.Add(new MissionIcon(-13, 2, missionmenupercolumn + 1, spriteBatch, whitepixel, "Open Folder", "", false, false, new LevelSaveData(), "", currentCharacter));
                    // In full screen the last three buttons added (Open Folder, Load Level Pack,
                    // Create Level Pack) are marked with the full-screen error.
                    if (graphics.IsFullScreen)
                    {
                        icons[icons.Count - 1].SetFullScreenError();
                    }
                    if (graphics.IsFullScreen)
                    {
                        icons[icons.Count - 2].SetFullScreenError();
                    }
                    if (graphics.IsFullScreen)
                    {
                        icons[icons.Count - 3].SetFullScreenError();
                    }
                    numbottombuttons = 6;
                }
                else
                {
                    // Built-in pages past the index pages get a button back to the index page;
                    // index pages get Marathon Mode instead, which carries the marathon save data
                    // for both characters through other.
                    if (missionmenupage >= missionmenunumindexpages)
                    {
                        icons.Add(new MissionIcon(-12, 2, missionmenupercolumn, spriteBatch, whitepixel, (font.L() + " Index Page "), "", false, false, new LevelSaveData(), "", currentCharacter));
                    }
                    else
                    {
                        LevelSaveData extralevel = FindLevelData("", "/Marathon", false, currentCharacter);
                        LevelSaveData extraleveloppos = FindLevelData("", "/Marathon", false, 1 - currentCharacter);
                        extralevel.other = extraleveloppos;
                        icons.Add(new MissionIcon(-5, 2, missionmenupercolumn, spriteBatch, whitepixel, "Marathon Mode", "", false, false, extralevel, "", currentCharacter));
                    }
                    icons.Add(new MissionIcon(-4, 2, missionmenupercolumn, spriteBatch, whitepixel, "Custom Levels", "", false, false, new LevelSaveData(), "", currentCharacter));
                    numbottombuttons = 2;
                }

                // j is the cell on this page; i is the matching absolute position in files.
                for (int j = 0; j < (missionmenuperrow * missionmenupercolumn); j++) //for each level
                {
                    String filevar = "";
                    int i = j + (missionmenupage * missionmenuperrow * missionmenupercolumn);
                    if (i < files.Count())
                    {
                        // On custom pages an entry starting with '>' is a subdirectory, and a bare
                        // ">" is the entry that goes back up.
                        if (missionmenupage >= missionmenunumbuiltinpages)
                        {
                            filevar = files[i];
                            if (filevar[0] == '>')
                            {
                                String filevarname = filevar.Substring(1);
                                if (filevar == ">")
                                {
                                    filevarname = "Back";
                                }
                                else
                                {
                                    // Finds the last backslash before the trailing one. E.g.
                                    // "packs\mine\" has one at 5, so it becomes 6, Remove(0, 6)
                                    // leaves "mine\", and Replace yields "mine"; a single-level
                                    // "mine\" keeps index 0 and simply loses its backslash.
                                    int backslashindex = 0;
                                    for (int k = 0; k < filevarname.Length - 1; k++)
                                    {
                                        if (filevarname[k] == '\\')
                                        {
                                            backslashindex = k;
                                        }
                                    }
                                    if (backslashindex < filevarname.Length - 1 && backslashindex != 0)
                                    {
                                        backslashindex = backslashindex + 1;
                                    }
                                    filevarname = filevarname.Remove(0, backslashindex).Replace("\\", "");
                                }
                                MissionIcon subdirectory = new MissionIcon(0, j % missionmenuperrow, j / missionmenuperrow, spriteBatch, whitepixel, filevarname, "", true, false, new LevelSaveData(), "", currentCharacter);
                                if (filevar == ">")
                                {
                                    subdirectory.tag = "";
                                }
                                else
                                {
                                    // tag shows how many levels are directly in that folder
                                    // (GetNumLevelsInDirectory stops at 500, shown as "500+"), and
                                    // nameH shows how many immediate subfolders it has, also shown
                                    // as "500+" from 500 on.
                                    subdirectory.tag = GetNumLevelsInDirectory(levelpath + filevar.Substring(1), false).ToString();
                                    if (subdirectory.tag == "500")
                                    {
                                        subdirectory.tag = "500+";
                                    }
                                    int subdircount = 0;
                                    if (Directory.Exists(levelpath + filevar.Substring(1)))
                                    {
                                        subdircount = Directory.GetDirectories(levelpath + filevar.Substring(1)).Count();
                                    }
                                    if (subdircount >= 500)
                                    {
                                        subdirectory.nameH = "500+";
                                    }
                                    else
                                    {
                                        subdirectory.nameH = subdircount.ToString();
                                    }
                                }
                                // isdirectory also keeps LoadLevelThread's first pass from
                                // overwriting this icon.
                                subdirectory.isdirectory = true;
                                subdirectory.directory = filevar.Substring(1);
                                icons.Add(subdirectory);
                                continue;
                            }
                            else if (filevar.Substring(8) == "%/empty")
                            {
                                MissionIcon empty = new MissionIcon(0, j % missionmenuperrow, j / missionmenuperrow, spriteBatch, whitepixel, "", "", true, false, new LevelSaveData(), "", currentCharacter);
                                icons.Add(empty);
                                continue;
                            }
                            // Keeps the text from the last backslash on, then drops the last four
                            // characters; e.g. "abc\Level1.txt" becomes "\Level1".
                            int lastbackslash = filevar.Length - 1;
                            while (lastbackslash >= 0 && filevar[lastbackslash] != '\\')
                            {
                                lastbackslash--;
                            }
                            filevar = filevar.Substring(lastbackslash);
                            filevar = filevar.Substring(0, filevar.Length - 4);
                        }
                        // An entry with '/' as its second character is a world marker. Past the
                        // index pages it is built here straight away; on index pages a blank
                        // placeholder is added, and LoadLevelThread replaces it with
                        // InitWorldMarker later.
                        if (i < files.Count() && files[i].Length > 2 && files[i][1] == '/' && files[i] != ("\\/empty")) //world marker
                        {
                            if (missionmenupage >= missionmenunumindexpages)
                            {
                                icons.Add(InitWorldMarker(i, j));
                            }
                            else
                            {
                                MissionIcon empty = new MissionIcon(0, j % missionmenuperrow, j / missionmenuperrow, spriteBatch, whitepixel, "", "", true, false, new LevelSaveData(), "", currentCharacter);
                                icons.Add(empty);
                                continue;
                            }
                        }
                        else if (files[i].Length > 0 && files[i][0] == '>')
                        {

                        }
                        else
                        {
                            // ReadTextFile reads through the shared textfilepath field, so the
                            // field is pointed at this level's file and then restored. Locked
                            // built-in levels keep an empty name.
                            if (i < levels.Length && IsLocked(i + 1, currentCharacter) == false)
                            {
                                String tempfilepath = textfilepath;
                                textfilepath = Content.RootDirectory + "\\levels" + files[i] + ".txt";
                                filevar = ReadTextFile("NA", "");
                                textfilepath = tempfilepath;
                            }
                            // The placeholder's name stays "", which is the condition
                            // LoadLevelThread checks before replacing it; tempname carries the
                            // display name across that replacement.
                            MissionIcon entry = new MissionIcon(0, j % missionmenuperrow, j / missionmenuperrow, spriteBatch, whitepixel, "", "", true, false, new LevelSaveData(), "", currentCharacter); //make basic, lightweight filler button first
                            entry.tempname = filevar;
                            icons.Add(entry);
                        }
                    }
                    else
                    {
                        MissionIcon empty = new MissionIcon(0, j % missionmenuperrow, j / missionmenuperrow, spriteBatch, whitepixel, "", "", true, false, new LevelSaveData(), "", currentCharacter);
                        icons.Add(empty);
                    }

                } //end of for(level) loop

                // No level data is loaded for replay, ending or training, or while editing in
                // mission mode.
                if (nextmode != GameMode.Replay && nextmode != GameMode.Ending && nextmode != GameMode.Training)
                {
                    if (nextmode != GameMode.Mission || editmode == false)
                    {
                        if (nextmode == GameMode.EnemyInfo || nextmode == GameMode.Replay)//load levels on the same thread
                        {
                            LoadLevelThread();
                        }
                        else //load data for as many levels as can be displayed on this page
                        {
                            // On the first page of a section the load goes through
                            // LoadLevelThreadWithSleep, which waits 200 ms before starting.
                            if (page == 1)
                            {
                                levelLoadThread = new System.Threading.Thread(new System.Threading.ThreadStart(LoadLevelThreadWithSleep));
                            }
                            else
                            {
                                levelLoadThread = new System.Threading.Thread(new System.Threading.ThreadStart(LoadLevelThread));
                            }
                            // Set before Start so that a later InitMissionMenuPage waits for this
                            // thread even if the thread has not yet begun running.
                            levelLoadFinished = false;
                            levelLoadThread.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty name means go up one folder. At the root level it leaves the custom section for
        /// page 0 with the cursor on the bottom buttons, which is refused with an error sound while
        /// creatingpack is set.
        /// </summary>
        public bool SwitchDirectory(String name) //returns true if the directory exists, it worked, it's OK to switch to the directory
        {
            bool backup = false;
            if (name == "")
            {
                if (levelsubdirectory == "")
                {
                    if (creatingpack)
                    {
                        Sound.Play("error", 1);
                        return false;
                    }
                    Sound.Play("menumove", 1);
                    missionmenupage = 0;
                    missionmenucursorbottom = 1;
                    missionmenucursory = missionmenupercolumn;
                    return true;
                }
                // Finds the last backslash before the trailing one; e.g. "packs\mine\" gives the
                // parent "packs\". A single-level path has none, so name stays "" and the root
                // levelpath is used.
                int lastbackslashindex = 0;
                for (int i = 0; i < levelsubdirectory.Length - 1; i++)
                {
                    if (levelsubdirectory[i] == '\\')
                    {
                        lastbackslashindex = i;
                    }
                }
                if (lastbackslashindex > 0)
                {
                    name = levelsubdirectory.Remove(lastbackslashindex) + "\\";
                }
                backup = true;
            }
            // The target is checked relative to levelpath; if it is missing, nothing changes and
            // false is returned.
            if (Directory.Exists(levelpath + name))
            {
                Sound.Play("menumove", 1);
                levelsubdirectory = name;
                // Reloads the entry list for the new folder and jumps to the first custom page.
                InitLevelList(false);
                missionmenupage = missionmenunumbuiltinpages;
                missionmenulastpage = missionmenunumpages;
                // The cursor goes to slot 1 when stepping down into a subfolder, and to slot 0
                // when going up or back to the root.
                int slot = 0;
                if (levelsubdirectory != "" && backup == false)
                {
                    slot = 1;
                }
                missionmenucursorx = slot % missionmenuperrow;
                missionmenucursory = slot / missionmenuperrow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts .png files that have a .txt file of the same name beside them; a missing
        /// directory counts as 0.
        /// </summary>
        public int GetNumLevelsInDirectory(String directory, bool alldirectories) //returns number of levels in that directory, also in its subdirectories if alldirectories is set. 500 or more levels counts as 500.
        {
            if (Directory.Exists(directory) == false)
            {
                return 0;
            }
            String[] filelevels = Directory.GetFiles(directory, "*.png", alldirectories == false ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
            List<String> fileslist = filelevels.ToList();
            int numlevels = 0;
            for (int i = fileslist.Count() - 1; i >= 0; i--)
            {
                // Swaps the extension by dropping the last three characters; e.g. "a.png" is
                // checked as "a.txt".
                if (File.Exists(fileslist[i].Remove(fileslist[i].Length - 3) + "txt") == false)
                {
                    fileslist.RemoveAt(i);
                }
                else
                {
                    numlevels++;
                    // Counting stops as soon as 500 is reached, so large trees are not fully
                    // scanned.
                    if (numlevels >= 500)
                    {
                        return 500;
                    }
                }
            }
            return numlevels;
        }

        /// <summary>
        /// levelnum is the marker's 0-based index in files and i is its grid cell. The world's
        /// levels are walked to build a progress summary, and the icon is retried until its texture
        /// loads.
        /// </summary>
        public MissionIcon InitWorldMarker(int levelnum, int i) //creates the world marker icon and gathers the progress data of the levels in its world
        {
            // levelnum + 1 is the marker's own 1-based number, so levelnum + 2 is the first level
            // after it.
            int firstInWorld = levelnum + 2;
            // Index-page entries repeat markers found later in the list. This counts which
            // occurrence (k) of this text the entry is within the index pages, finds the k-th
            // identical entry after the index pages, and takes the level after that one; e.g. a
            // match at position 20 gives firstInWorld 22.
            if (missionmenupage < missionmenunumindexpages) //if on the index page we're shifting levelnum's to get the correct 'firstInWorld' by excluding world indicators preceding the current level entered from the index page, but including any further into the list.
            {
                int count = 0;
                for (int j = 0; j < missionmenunumindexpages * missionmenupercolumn * missionmenuperrow; j++)
                {
                    if (files[j] == files[levelnum])
                    {
                        if (j <= levelnum)
                        {
                            count++;
                        }
                    }
                }
                for (int j = (missionmenunumindexpages - 1 + 1) * missionmenupercolumn * missionmenuperrow; j < files.Count(); j++)
                {
                    if (files[j] == files[levelnum])
                    {
                        count--;
                        if (count == 0)
                        {
                            firstInWorld = j + 2;
                        }
                    }
                }
            }
            // Sets the shared customlevel flag from the section the current page is in.
            if (missionmenupage < missionmenunumbuiltinpages)
            {
                customlevel = false;
            }
            else
            {
                customlevel = true;
            }

            MissionIcon marker = null;
            int finallevelnum = firstInWorld;

            int totalnumlevels = 0;
            int numlevelsbeaten = 0;
            int numlevelsbeatenhard = 0;
            int numlevelsperfect = 0;
            bool extrahascompletedanylevel = false;
            bool extrahascompletedanylevelhard = false;
            // finallevelnum is 1-based. The walk stops at the end of levels, at an empty entry, or
            // at an entry starting with '/', which is the next world declaration.
            while (finallevelnum <= levels.Length && levels[finallevelnum - 1] != "" && levels[finallevelnum - 1][0] != '/') // for each level in this world, up to the next world declaration
            {
                // The world counts as reached once any of its levels is unlocked for the current
                // character.
                if (extrahascompletedanylevel == false)
                {
                    if (IsLocked(finallevelnum, currentCharacter) == false)
                    {
                        extrahascompletedanylevel = true;
                    }
                }

                // Set once any level in the world has hard mode available for the current
                // character.
                if (extrahascompletedanylevelhard == false)
                {
                    if (NoHardMode(finallevelnum, currentCharacter) == false)
                    {
                        extrahascompletedanylevelhard = true;
                    }
                }

                // Hidden levels are left out of every count; locked hidden levels count as hidden
                // here.
                if (IsLevelHidden(finallevelnum - 1, false) == false)
                {
                    totalnumlevels++;
                    // A leading '*' is removed before the path is built. The other character's
                    // file is taken from the opposite array (levelsboki when the current character
                    // is 1), and its data is attached through other.
                    textfilepath = levels[finallevelnum - 1];
                    if (textfilepath.Length > 0 && textfilepath[0] == '*')
                    {
                        textfilepath = textfilepath.Remove(0, 1);
                    }
                    textfilepath = Content.RootDirectory + "\\levels\\" + textfilepath + ".txt";
                    LevelSaveData leveldata = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, currentCharacter);

                    if (currentCharacter == 1)
                    {
                        textfilepath = levelsboki[finallevelnum - 1];
                    }
                    else
                    {
                        textfilepath = levelssavant[finallevelnum - 1];
                    }
                    if (textfilepath.Length > 0 && textfilepath[0] == '*')
                    {
                        textfilepath = textfilepath.Remove(0, 1);
                    }
                    textfilepath = Content.RootDirectory + "\\levels\\" + textfilepath + ".txt";
                    LevelSaveData otherleveldata = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, 1 - currentCharacter);

                    leveldata.other = otherleveldata;

                    // A level counts as beaten on either difficulty; hard and perfect clears are
                    // counted separately.
                    numlevelsbeaten = numlevelsbeaten + (leveldata.IsBeatenOnHard(false) || leveldata.IsBeaten(false) ? 1 : 0);
                    numlevelsbeatenhard = numlevelsbeatenhard + (leveldata.IsBeatenOnHard(false) ? 1 : 0);
                    numlevelsperfect = numlevelsperfect + (leveldata.IsPerfect(-1, true, true, true) ? 1 : 0);
                }
                finallevelnum++;
            }

            // When no level in the world offers hard mode, the hard count is zeroed unless every
            // level is perfect.
            if (extrahascompletedanylevelhard == false)
            {
                if (numlevelsperfect < totalnumlevels)
                {
                    numlevelsbeatenhard = 0;
                }
            }

            while (marker == null) // retries until the world image has been loaded
            {
                try
                {
                    // The marker texture is named "world-" plus the entry text after its first two
                    // characters, and the same text is used as the icon's name.
                    marker = new MissionIcon(0, i % missionmenuperrow, i / missionmenuperrow, spriteBatch, Content.Load<Texture2D>("world-" + files[levelnum].Substring(2)), files[levelnum].Substring(2), "", true, false, new LevelSaveData(), "", currentCharacter);
                    marker.isworldmarker = true;
                    marker.tempname = levelname;
                    // tag holds the level-number string for the first level of the world.
                    marker.tag = GetLevelNumString(firstInWorld - 1, false);
                    marker.SetWorldMarkerState(totalnumlevels, numlevelsbeaten, numlevelsbeatenhard, numlevelsperfect, extrahascompletedanylevel);
                    // The label is picked in priority order: Locked, then Perfect!!, then
                    // hard-mode progress once every level in the game is beaten and this world has
                    // hard mode, and otherwise normal progress.
                    if (extrahascompletedanylevel == false)
                    {
                        // A locked world tagged "Extra" outside the index pages also shows the key
                        // bound to "Select" in the error colours.
                        if (marker.tag == "Extra" && missionmenupage >= missionmenunumindexpages)
                        {
                            marker.error = input.GetKeyName("Select", true);
                            marker.errorbordercolor = Color.TransparentBlack;
                            marker.errorcolor1 = new Color(20, 20, 20);
                            marker.errorcolor2 = new Color(150, 50, 50);
                        }
                        marker.tempname = "Locked";
                    }
                    else if (marker.worldmarkerstate == 3)
                    {
                        marker.tempname = "Perfect!!";
                    }
                    else if (GetNumLevelsBeaten(currentCharacter) == GetNumLevels() && extrahascompletedanylevelhard != false)
                    {
                        marker.worldmarkerhardmode = true;
                        if (numlevelsbeatenhard == totalnumlevels)
                        {
                            marker.tempname = "clear!";
                        }
                        else
                        {
                            // E.g. 3 of 8 levels cleared on hard shows "3 / 8"; a full set shows
                            // "clear!".
                            marker.tempname = numlevelsbeatenhard + " / " + totalnumlevels;
                        }
                    }
                    else
                    {
                        // In the normal-progress case the hard-mode look is still used when every
                        // level in the world is beaten on hard.
                        if (numlevelsbeatenhard == totalnumlevels)
                        {
                            marker.worldmarkerhardmode = true;
                        }
                        if (numlevelsbeaten == totalnumlevels)
                        {
                            marker.tempname = "clear!";
                        }
                        else
                        {
                            marker.tempname = numlevelsbeaten + " / " + totalnumlevels;
                        }
                    }

                    marker.SetImage(spriteBatch);
                }
                catch (ArgumentException) //two threads may try to load the world icon picture at the same time; try again
                {
                    marker = null;
                }
                catch (ContentLoadException) //same thing
				{
                    marker = null;
                }
            }
            return marker;
        }

        /// <summary>
        /// bg fills the low bits and the four flags take bits 16, 32, 64 and 128; e.g. bg 3 with
        /// left and bottom set gives 3 | 16 | 128 = 147.
        /// </summary>
        public static byte GetConnectionsByte(int bg, bool left, bool top, bool right, bool bottom)
        {
            return (byte)(bg | (left ? 16 : 0) | (top ? 32 : 0) | (right ? 64 : 0) | (bottom ? 128 : 0));
        }

        /// <summary>
        /// mission is a 0-based index. Past the built-in levels, empty entries, directory entries
        /// and "%/empty" fillers are hidden. A level in hiddenlevels is always hidden when
        /// countunlockedlevels is set; otherwise it is hidden only while still locked.
        /// </summary>
        public static Boolean IsLevelHidden(int mission, bool countunlockedlevels)
        {
            if (mission >= levels.Length && mission < files.Count())
            {
                if (files[mission].Length == 0 || files[mission][0] == '>')
                {
                    return true;
                }
                else if (files[mission].Substring(8) == "%/empty")
                {
                    return true;
                }
            }
            if (hiddenlevels.Contains(mission))
            {
                if (countunlockedlevels)
                {
                    return true;
                }
                else
                {
                    // IsLocked takes a 1-based level number, hence mission + 1.
                    return IsLocked(mission + 1, currentCharacter);
                }
            }
            return false;
        }

        /// <summary>
        /// Counts built-in levels, skipping world markers (second character '/') and every level in
        /// hiddenlevels, whether unlocked or not.
        /// </summary>
        public static int GetNumLevels()
        {
            int numlevels = 0;
            for (int i = 0; i < levelsboki.Length; i++)
            {
                if (files[i][1] != '/')
                {
                    if (IsLevelHidden(i, true) == false)
                    {
                        numlevels++;
                    }
                }
            }
            return numlevels;
        }

        /// <summary>
        /// Same as GetNumLevels, but only levels where hard mode is available for that character
        /// are counted.
        /// </summary>
        public static int GetNumLevelsHard(int character)
        {
            int numlevels = 0;
            for (int i = 0; i < levelsboki.Length; i++)
            {
                if (files[i][1] != '/')
                {
                    if (IsLevelHidden(i, true) == false && NoHardMode(i, character) == false)
                    {
                        numlevels++;
                    }
                }
            }
            return numlevels;
        }

        /// <summary>
        /// Character 1 reads the levels*s arrays and any other value reads the levels*b arrays; a
        /// level counts if it is beaten on either difficulty.
        /// </summary>
        public static int GetNumLevelsBeaten(int character)
        {
            int numlevelsbeaten = 0;
            for (int i = 0; i < levelsboki.Length; i++)
            {
                if ((character != 1 && (levelsbeatenb[i] || levelsbeatenhardb[i])) || (character == 1 && (levelsbeatens[i] || levelsbeatenhards[i])))
                {
                    if (IsLevelHidden(i, true) == false)
                    {
                        numlevelsbeaten++;
                    }
                }
            }
            return numlevelsbeaten;
        }

        /// <summary>
        /// Counts only levels with the normal-mode flag set, for the detail line shown once
        /// everything is beaten.
        /// </summary>
        public static int GetNumLevelsBeatenNormalOnly(int character)
        {
            int numlevelsbeaten = 0;
            for (int i = 0; i < levelsboki.Length; i++)
            {
                if ((character != 1 && levelsbeatenb[i]) || (character == 1 && levelsbeatens[i]))
                {
                    if (IsLevelHidden(i, true) == false)
                    {
                        numlevelsbeaten++;
                    }
                }
            }
            return numlevelsbeaten;
        }

        /// <summary>
        /// Counts hard clears, leaving out hidden levels and levels without hard mode, so the
        /// result lines up with GetNumLevelsHard.
        /// </summary>
        public static int GetNumLevelsBeatenHard(int character)
        {
            int numlevelsbeatenhard = 0;
            for (int i = 0; i < levelsboki.Length; i++)
            {
                if ((character != 1 && levelsbeatenhardb[i]) || (character == 1 && levelsbeatenhards[i]))
                {
                    if (IsLevelHidden(i, true) == false && NoHardMode(i, character) == false)
                    {
                        numlevelsbeatenhard++;
                    }
                }
            }
            return numlevelsbeatenhard;
        }

        public void LoadLevelThreadWithSleep()
        {
            // Waits 200 ms before loading the first page of a section.
            System.Threading.Thread.Sleep(200);
            LoadLevelThread();
        }

        /// <summary>
        /// The level file read last was made by a newer build: its "VE" version field, 0 when
        /// absent, is above version. A non-numeric value is not treated as a newer version.
        /// </summary>
        static bool IsFromNewerVersion()
        {
            int levelversion;
            // Reads from whichever file textfilepath currently names, so it must be called right
            // after that level's file has been set up. E.g. "VE" 12 with version 11 returns true.
            return int.TryParse(ReadTextFile("VE", "0"), out levelversion) && levelversion > version;
        }

        /// <summary>
        /// Runs on the load thread or the caller's thread. It writes into the grid part of icons
        /// and stops early when abortLevelLoad is set. levelLoadFinished is set only after the loop
        /// ends, including after an abort.
        /// </summary>
        public void LoadLevelThread() // loads the level data for the icons on the current page
        {
            levelLoadFinished = false;
            try
            {
                levelloadfail = -1;
                int levelstart = missionmenupage * missionmenuperrow * missionmenupercolumn + 1;
                int count = 0;
                // The grid cells are the last entries of icons; e.g. 2 bottom buttons and 12 cells
                // gives a start index of 14 - 12 = 2.
                int initialiconcountindex = icons.Count() - missionmenuperrow * missionmenupercolumn;
                for (int i = 0; i < missionmenuperrow * missionmenupercolumn; i++)
                {
                    int k = i + (missionmenupage * missionmenuperrow * missionmenupercolumn);
                    // The first pass turns cells past the end of files and hidden cells into
                    // emptylevel icons, except directory icons.
                    if (k >= files.Count() || IsLevelHidden(k, false))
                    {
                        if (icons[i + initialiconcountindex].isdirectory == false)
                        {
                            lock (spriteBatch)
                                icons[i + initialiconcountindex] = new MissionIcon(0, i % missionmenuperrow, i / missionmenuperrow, spriteBatch,  emptylevel, "", "", true, false, new LevelSaveData(), "", currentCharacter);
                            icons[i + initialiconcountindex].frame = 1;
                        }
                    }
                }

                int j = levelstart;
                // j is a 1-based level number running to the last cell of this page; count is its
                // cell on the grid.
                while (j <= (missionmenupage + 1) * (missionmenuperrow * missionmenupercolumn) && abortLevelLoad == false)
                {
                    // Publishes the level being loaded through the shared mission field.
                    mission = j;
                    
                    if (j < levels.Length && files[j - 1].Length > 2 && files[j - 1][1] == '/' && files[j - 1] != ("\\/empty")) //world marker
                    {
                        // World markers are only built here on index pages; other pages built
                        // theirs in InitMissionMenuPage.
                        if (missionmenupage < missionmenunumindexpages)
                        {
                            lock (spriteBatch)
                                icons[count + initialiconcountindex] = InitWorldMarker(j - 1, count);
                        }
                    }
                    else
                    {
                        // A locked level gets an icon carrying its number but no loaded data. A
                        // hidden level (j - 1 is its 0-based index) keeps the emptylevel icon from
                        // the first pass.
                        if (IsLocked(j, currentCharacter)) // mission is locked (so not shown)
                        {
                            bool previousempty = false;
                            if (IsLevelHidden(j - 1, false))
                            {
                                previousempty = true;
                            }
                            if (previousempty == false)
                            {
                                lock (icons[count + initialiconcountindex])
                                {
                                    lock (spriteBatch)
                                    {
                                        // Only an icon whose name is still empty is replaced. The
                                        // lock on the icon and on spriteBatch keeps drawing from
                                        // seeing a half-swapped cell.
                                        if (icons[count + initialiconcountindex].name == "")
                                        {
                                            icons[count + initialiconcountindex] = new MissionIcon(j, count % missionmenuperrow, count / missionmenuperrow, spriteBatch, whitepixel, "", "", true, false, new LevelSaveData(), "", currentCharacter);
                                        }
                                    }
                                }
                            }
                        }
                        else if (IsLevelHidden(j - 1, false) == false && j - 1 < files.Count()) // make a normal mission icon for this level
                        {
                            String missionmessage;
                            // SetMissionImage returns a message when the image could not be set
                            // up; for built-in levels that are not world entries it is retried
                            // until the message comes back empty.
                            missionmessage = SetMissionImage();


                            while (j < levels.Length - 1 && j > 0 && levels[j - 1][0] != '/' && missionmessage != "")
                            {
                                missionmessage = SetMissionImage();
                            }
                            // levelloadfail is reset to -1 at the start and overrides the message
                            // when it names this level.
                            if (levelloadfail == j)
                            {
                                missionmessage = "Level loading failure. Malformed .txt file?";
                            }
                            String levelname;
                            // NA, NA2, VE, BO and TAG all come from the file SetMissionImage left
                            // in textfilepath.
                            levelname = ReadTextFile("NA", "");
                            String levelname2;
                            levelname2 = ReadTextFile("NA2", "");

                            if (IsFromNewerVersion())
                            {
                                missionmessage = "Level was created in a newer version. Please update!";
                            }
                            bool bossmusic = ReadTextFile("BO", "") != "";

                            LevelSaveData leveldata = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, currentCharacter);

                            // For built-in levels textfilepath is switched to the other
                            // character's file (the opposite array, with any leading '*' removed);
                            // for custom levels the same file is read for the other character.
                            if (j <= levels.Length) // find the data for the other character's level
                            {
                                String sideleveltextfilepath;
                                if (currentCharacter == 1)
                                {
                                    sideleveltextfilepath = levelsboki[j - 1];
                                }
                                else
                                {
                                    sideleveltextfilepath = levelssavant[j - 1];
                                }
                                if (sideleveltextfilepath.Length > 0 && sideleveltextfilepath[0] == '*')
                                {
                                    sideleveltextfilepath = sideleveltextfilepath.Substring(1);
                                }
                                textfilepath = Content.RootDirectory + "\\levels\\" + sideleveltextfilepath + ".txt";
                            }
                            LevelSaveData otherleveldata = FindLevelData(textfilepath, GetLevelID(textfilepath, true), false, 1 - currentCharacter);

                            leveldata.other = otherleveldata;

                            lock (icons[count + initialiconcountindex])
                            {
                                lock (spriteBatch)
                                {
                                    if (icons[count + initialiconcountindex].name == "")
                                    {
                                        // The placeholder's tempname is kept over the swap. The
                                        // icon is flagged as empty when terraincollision is the
                                        // emptylevel texture.
                                        String temp = icons[count + initialiconcountindex].tempname;
                                        icons[count + initialiconcountindex] = new MissionIcon(j, count % missionmenuperrow, count / missionmenuperrow, spriteBatch, (Texture2D)terraincollision, levelname, levelname2, (Texture2D)terraincollision == (Texture2D)emptylevel, bossmusic, leveldata, missionmessage, currentCharacter);
                                        icons[count + initialiconcountindex].tempname = temp;
                                        // The TAG value is stored in lower case.
                                        icons[count + initialiconcountindex].tag = ReadTextFile("TAG", "").ToLower();
                                    }
                                }
                            }
                        }
                    }
                    j++;
                    count++;
                }

                // The page's icons are fully built; InitMissionMenuPage's wait loop and any later
                // page load depend on this flag.
                levelLoadFinished = true;
            }
            catch (ArgumentOutOfRangeException) //the page changed while the levels were still loading; load again
            {
                // The reload starts again from the first cell of the current page.
                LoadLevelThread();
            }


        }
    } //end of first class
} //end of namespace
