using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The file a level path is read from. Built-in superrobots has one text file per
        /// character (-b for Boki, -s for Savant) beside its one image, and a leading backslash
        /// is dropped.
        /// </summary>
        public static string LevelTextFilePath(string path)
        {
            string path2 = path;
            if (!customlevel)
            {
                if (path2.IndexOf("superrobots") >= 0)
                {
                    if (currentCharacter == 1)
                    {
                        // This inserts before the last four characters, which is the extension in
                        // "x.txt", giving "x-s.txt". A path shorter than four characters throws.
                        path2 = path2.Insert(path2.Length - 4, "-s");
                    }
                    else
                    {
                        path2 = path2.Insert(path2.Length - 4, "-b");
                    }
                }
            }
            // This guards the index below on an empty path. Only one leading backslash is removed.
            if (path2.Length > 0)
            {
                if (path2[0] == '\\')
                {
                    path2 = path2.Remove(0, 1);
                }
            }
            return path2;
        }

        /// <summary>
        /// Reads the hard options (HO) and hard weather (WCH) before the terrain is built, because
        /// the FlipX and FlipY options decide how the terrain map is mirrored.
        /// </summary>
        public void ReadTextFileHardModeStuff()
        {
            ReadTextFile(false, true);
        }

        /// <summary>
        /// Reads the level file at textfilepath back into the fields that SaveEdits writes it from,
        /// in the same order and scale. onlyBG reads just the first background block, into bg.
        /// onlyhardmodestuff reads just HO and WCH. Otherwise the first background block goes to
        /// normalbg (which is bg), the one after "HA" to hardbg, and enemies, spawn points and
        /// special tiles are created, mirrored when the level is flipped. Returns false if the
        /// file is missing or malformed. A new level that was never saved has nothing to read.
        /// </summary>
        public bool ReadTextFile(bool onlyBG, bool onlyhardmodestuff)
        {
            // A new level keeps MissionInit's state. An onlyBG call still goes on to read the
            // file.
            if (isnewlevel && !onlyBG)
            {
                // The background MissionInit randomized is the new level's normal one.
                normalbg = bg;
                return true;
            }
            string path = LevelTextFilePath(textfilepath);
            // A missing file returns false before any field is changed.
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                string[] lines = File.ReadAllLines(path);
                // Background records before "HA" write into bg. Records after it write into
                // hardbg.
                Background t = bg;
                if (!onlyBG && !onlyhardmodestuff)
                {
                    normalbg = bg;
                }
                for (int l = 0; l < lines.Length; l++)
                {
                    string[] words = lines[l].Split(',');
                    string key = words[0];
                    // Text fields keep everything after the first comma, commas included.
                    string rest = lines[l].IndexOf(',') >= 0 ? lines[l].Substring(lines[l].IndexOf(',') + 1) : "";

                    if (key == "HO")
                    {
                        if (!onlyBG)
                        {
                            hardoptions = new List<string>();
                            // words[1] is the count and the names start at words[2]. A count
                            // larger than the names present throws and fails the read. Each HO
                            // line replaces the list, so only the last one counts.
                            for (int i = 0; i < Convert.ToInt32(words[1]); i++)
                            {
                                hardoptions.Add(words[i + 2]);
                            }
                        }
                        continue;
                    }
                    if (key == "WCH")
                    {
                        // The file holds the weather value; hardweather is its index in the
                        // hard weather list.
                        if (!onlyBG)
                        {
                            int w = Convert.ToInt32(words[1]);
                            // An unknown weather value leaves index 0. If a value appears twice,
                            // the last match wins.
                            hardweather = 0;
                            for (int i = 0; i < weathersinmissionhard.Length; i++)
                            {
                                if ((int)weathersinmissionhard[i] == w)
                                {
                                    hardweather = (byte)i;
                                }
                            }
                        }
                        continue;
                    }
                    // Hard-mode-only reads still scan every line, since HO and WCH may appear
                    // anywhere.
                    if (onlyhardmodestuff)
                    {
                        continue;
                    }

                    // Background blocks
                    if (key == "HA")
                    {
                        // With onlyBG, reading stops at the hard block so it never overwrites bg.
                        if (onlyBG)
                        {
                            break;
                        }
                        // Cloning from normalbg means any field the hard block does not list keeps
                        // its normal-mode value.
                        hardbg = normalbg.Clone();
                        t = hardbg;
                    }
                    else if (key == "FG")
                    {
                        t.groundtexnum = Convert.ToInt32(words[1]);
                        t.circuitcolor = ReadColor(words, 2);
                        t.circuitcolor2 = ReadColor(words, 5);
                    }
                    else if (key == "BG")
                    {
                        t.bgpattern1 = Convert.ToInt32(words[1]);
                        t.bgcolor1 = ReadColor(words, 2);
                        t.bgcolor2 = ReadColor(words, 5);
                        t.particlecolor = ReadColor(words, 8);
                        t.bgpattern2 = Convert.ToInt32(words[11]);
                        t.bgpatternscroll = Convert.ToInt32(words[12]);
                    }
                    else if (key == "MG")
                    {
                        t.midgroundtype = (MidgroundType)Convert.ToInt32(words[1]);
                        t.midgroundseed = Convert.ToInt32(words[2]);
                        t.mgcolor1 = ReadColor(words, 3);
                        t.mgcolor2 = ReadColor(words, 6);
                    }
                    else if (key == "DEC")
                    {
                        t.decorationtype = (DecorationType)Convert.ToInt32(words[1]);
                    }
                    else if (key == "BGT")
                    {
                        t.backgroundType = (BackgroundType)Convert.ToInt32(words[1]);
                    }
                    else if (key == "BGC")
                    {
                        t.bgcurve = (BackgroundCurveType)Convert.ToInt32(words[1]);
                    }
                    else if (key == "FGT2")
                    {
                        t.fgtype = (ForegroundType)Convert.ToInt32(words[1]);
                        t.fgtypecolor = Convert.ToInt32(words[2]);
                    }
                    else if (key == "BGE")
                    {
                        t.editbgtexture1 = Convert.ToInt32(words[1]);
                        t.editbgtexture2 = Convert.ToInt32(words[2]);
                        t.distorttexnum = Convert.ToInt32(words[3]);
                        t.bgeffect = Convert.ToInt32(words[4]);
                        // Offsets are stored as integers multiplied by editmultiply. Dividing by a
                        // float restores the fraction.
                        t.bgoffsetx = Convert.ToInt32(words[5]) / (float)editmultiply;
                        t.bgoffsety = Convert.ToInt32(words[6]) / (float)editmultiply;
                        t.bgeffectx1 = Convert.ToInt32(words[7]) / (float)editmultiply;
                        t.bgeffecty1 = Convert.ToInt32(words[8]) / (float)editmultiply;
                        t.bgoffsetx2 = Convert.ToInt32(words[9]) / (float)editmultiply;
                        t.bgoffsety2 = Convert.ToInt32(words[10]) / (float)editmultiply;
                        t.bgeffectx2 = Convert.ToInt32(words[11]) / (float)editmultiply;
                        t.bgeffecty2 = Convert.ToInt32(words[12]) / (float)editmultiply;
                        t.distortspeed = new Vector2(Convert.ToInt32(words[13]), Convert.ToInt32(words[14])) / editmultiply;
                        t.distortproportion = new Vector2(Convert.ToInt32(words[15]), Convert.ToInt32(words[16])) / editmultiply;
                        // Only a stored 1 turns rotation on. Any other value turns it off.
                        t.rotatedistorttexture = Convert.ToInt32(words[17]) == 1;
                    }
                    else if (key == "AC")
                    {
                        t.acidcolor = Convert.ToInt32(words[1]);
                    }
                    else if (key == "LWC")
                    {
                        t.watercolor = Convert.ToInt32(words[1]);
                        t.lavacolor = Convert.ToInt32(words[2]);
                    }
                    else if (key == "LT")
                    {
                        t.lightingtype = (LightingType)Convert.ToInt32(words[1]);
                    }
                    else if (key == "PA")
                    {
                        // Every value is followed by a comma, so the last field is empty.
                        t.fgeffect = new List<int>();
                        for (int i = 1; i < words.Length; i++)
                        {
                            if (words[i] != "")
                            {
                                t.fgeffect.Add(Convert.ToInt32(words[i]));
                            }
                        }
                    }
                    else if (key == "SH10")
                    {
                        t.bg10data = ReadShapeData(words);
                    }
                    else if (key == "SH11" || key == "SH12")
                    {
                        // Index 0 starts a new array, so a hard block never writes into the
                        // arrays its clone shares with the normal block.
                        int index = Convert.ToInt32(words[1]);
                        ShapeData[] shapes = key == "SH11" ? t.bg11data : t.bg12data;
                        if (index == 0)
                        {
                            shapes = new ShapeData[1];
                        }
                        else
                        {
                            // Indices are expected in ascending order. A lower index after a
                            // higher one shrinks the array and drops the shapes already read
                            // beyond it.
                            Array.Resize(ref shapes, index + 1);
                        }
                        shapes[index] = ReadShapeData(words);
                        if (key == "SH11")
                        {
                            t.bg11data = shapes;
                        }
                        else
                        {
                            t.bg12data = shapes;
                        }
                    }
                    else if (onlyBG)
                    {
                        // With onlyBG, every non-background record is skipped here, so none of the
                        // level records below are reached.
                        continue;
                    }

                    // Level records
                    else if (key == "NA")
                    {
                        // rest is used so a name containing commas survives whole.
                        levelname = rest;
                    }
                    else if (key == "CR")
                    {
                        levelauthor = rest;
                    }
                    else if (key == "TSC")
                    {
                        targetscore = Convert.ToInt32(words[1]);
                    }
                    else if (key == "TTI")
                    {
                        targettime = Convert.ToInt32(words[1]);
                    }
                    else if (key == "TDA")
                    {
                        targetdamage = Convert.ToInt32(words[1]);
                    }
                    else if (key == "ID")
                    {
                        customlevelid = rest;
                    }
                    else if (key == "SP")
                    {
                        Vector2 spawn = new Vector2(Convert.ToInt32(words[1]), Convert.ToInt32(words[2]));
                        if (IsLevelFlippedVertically())
                        {
                            // Mirroring maps row y to playheight - y - 1, so with a playheight of
                            // 100, row 0 becomes 99 and row 99 becomes 0.
                            spawn.Y = playheight - spawn.Y - 1;
                        }
                        if (IsLevelFlippedHorizontally())
                        {
                            spawn.X = playwidth - spawn.X - 1;
                        }
                        spawnpoints.Add(spawn);
                    }
                    else if (key == "WA")
                    {
                        waterlevel = Convert.ToInt32(words[1]);
                        if (IsWaterFlippedVertically())
                        {
                            // Water follows IsWaterFlippedVertically, not the level flip used for
                            // spawn points.
                            waterlevel = playheight - waterlevel - 1;
                        }
                    }
                    else if (key == "MU")
                    {
                        // -1 is no music.
                        nextmusic = Convert.ToInt32(words[1]);
                        nextmusicvariation = Convert.ToInt32(words[2]);
                        // If no choice matches both the music and its variation, musictype stays
                        // -1. If several match, the last one wins.
                        musictype = -1;
                        for (int i = 0; i < Sound.musicchoicesmain.Length; i++)
                        {
                            if (Sound.musicchoicesmain[i] == nextmusic && Sound.musicchoicesvars[i] == nextmusicvariation)
                            {
                                musictype = i;
                            }
                        }
                    }
                    else if (key == "WE" || key == "WEH")
                    {
                        List<int> weapons = new List<int>();
                        // Empty fields are skipped, so a trailing comma adds no weapon.
                        for (int i = 1; i < words.Length; i++)
                        {
                            if (words[i] != "")
                            {
                                weapons.Add(Convert.ToInt32(words[i]));
                            }
                        }
                        if (key == "WE")
                        {
                            availableweapons = weapons.ToArray();
                        }
                        else
                        {
                            availableweaponsotherdifficulty = weapons.ToArray();
                        }
                    }
                    else if (key == "WC")
                    {
                        // Unused slots are -1.
                        List<WeatherEffect> weathers = new List<WeatherEffect>();
                        for (int i = 1; i < words.Length; i++)
                        {
                            // The empty check must come first; Convert.ToInt32 throws on an empty
                            // string, and the && skips the conversion.
                            if (words[i] != "" && Convert.ToInt32(words[i]) != -1)
                            {
                                weathers.Add((WeatherEffect)Convert.ToInt32(words[i]));
                            }
                        }
                        // Each WC line calls SetWeather with its own list.
                        SetWeather(weathers);
                    }
                    else if (key == "CF")
                    {
                        camerafocustype = (CameraFocusType)Convert.ToInt32(words[1]);
                    }
                    else if (key == "LO")
                    {
                        // Flag records only set their values. A level without them leaves the
                        // values as they were before this read.
                        lockedenemies = true;
                    }
                    else if (key == "BO")
                    {
                        bosslevel = true;
                    }
                    else if (key == "LA")
                    {
                        waterIsLava = true;
                    }
                    else if (key == "FL")
                    {
                        screenbottomthreshold = 0;
                    }
                    else if (key == "CE")
                    {
                        screentopthreshold = 0;
                    }
                    else if (key == "EN")
                    {
                        enemyqueue.Add(new EnemyQueue(words, 0));
                    }
                    else if (key == "EN2" || key == "EN3" || key == "EN4" || key == "EN5")
                    {
                        // Records with a version field (the tenth) take the full parse.
                        if (words.Length > 9)
                        {
                            enemyqueue.Add(new EnemyQueue(words));
                        }
                        else
                        {
                            enemyqueue.Add(new EnemyQueue(words, 1));
                        }
                    }
                    else if (key == "ME4" || key == "ME2")
                    {
                        // type, pos1, pos2, rect, then for ME4 the index of the locking enemy in
                        // enemyqueue (-1 for none), two fields of extra info and the hard-only flag.
                        int type = Convert.ToInt32(words[1]);
                        Point pos1 = new Point(Convert.ToInt32(words[2]), Convert.ToInt32(words[3]));
                        Point pos2 = new Point(Convert.ToInt32(words[4]), Convert.ToInt32(words[5]));
                        Rectangle rect = new Rectangle(Convert.ToInt32(words[6]), Convert.ToInt32(words[7]), Convert.ToInt32(words[8]), Convert.ToInt32(words[9]));
                        if (key == "ME2")
                        {
                            // ME2 has no lock, extra info or hard-only field, so it skips the
                            // rest.
                            CreateSpecialTile(new SpecialTile(type, pos1, pos2, rect));
                            continue;
                        }
                        int lockindex = Convert.ToInt32(words[10]);
                        // The lock index points into enemyqueue as it stands at this line, so the
                        // EN records must come before any ME4 that names them; an index past the
                        // end throws, and the whole read returns false.
                        EnemyQueue lockenemyqueue = lockindex >= 0 ? enemyqueue[lockindex] : null;
                        int addinfo1 = Convert.ToInt32(words[11]);
                        int addinfo2 = Convert.ToInt32(words[12]);
                        SpecialTile st;
                        // A metal block with addinfo1 of 1 is built as metal ground instead of a
                        // plain tile.
                        if (type == SpecialTile.metalblock && addinfo1 == 1)
                        {
                            st = CreateMetalGround(rect, true, lockenemyqueue, true);
                        }
                        else
                        {
                            SpecialTile tile = new SpecialTile(type, pos1, pos2, rect, true, lockenemyqueue);
                            if (type == SpecialTile.platform)
                            {
                                tile.conveyordirection = addinfo1;
                                tile.platformtype = (short)addinfo2;
                            }
                            st = CreateSpecialTile(tile);
                        }
                        // ME4 must have fourteen fields. A missing one throws and fails the read.
                        st.hardmodeonly = Convert.ToInt32(words[13]) == 1;
                    }
                }
            }
            catch
            {
                // Any parse error returns false, but fields set by the lines before the failing
                // one keep their new values.
                return false;
            }

            // Playing on hard gets what the hard-mode editor view shows: the flipped conveyors,
            // the hot water and the hard weather.
            if (!onlyBG && !onlyhardmodestuff && hardmode && !editmode)
            {
                if (hardoptions.Contains("Conveyor"))
                {
                    foreach (SpecialTile st in specialobjects)
                    {
                        if (st.type == 4 && st.platformtype == 0)
                        {
                            // Only plain platforms (platformtype 0) speed up. The sign keeps the
                            // direction and 0 stays still, so 1 becomes 3 and -2 becomes -6. This
                            // runs once, after all tiles exist, and never in edit mode, so tiles
                            // in the editor keep the values read from the file.
                            st.conveyordirection *= 3;
                        }
                    }
                }
                ApplyHardModeTheme();
            }
            return true;
        }

        static Color ReadColor(string[] words, int index)
        {
            // Reads three consecutive fields as red, green and blue. Alpha is left at full
            // opacity.
            return new Color((byte)Convert.ToInt32(words[index]), (byte)Convert.ToInt32(words[index + 1]), (byte)Convert.ToInt32(words[index + 2]));
        }
    }
}
