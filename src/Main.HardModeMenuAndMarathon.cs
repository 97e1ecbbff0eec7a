/*
 * Lets the player preview and change hard-mode settings on the current level, and saves and loads
 * marathon progress per character. InitializeHardModeMenu applies the stored options, backgrounds
 * and weather, UpdateHardModeMenu changes them one input at a time, and ExitHardModeMenu undoes
 * every change so the level returns to normal mode. The water and conveyor changes are reversible
 * toggles rather than assignments, so each apply must be paired with exactly one undo. Marathon
 * data goes to one binary file per character. It holds a version header, the mission, timer,
 * score, deaths and cheat flags, and the loaders reject a file whose version differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Written to and read from the marathon file only together with the cheat flags, so a load
        /// with cheats disabled leaves it unchanged.
        /// </summary>
        public static bool marathonmodedialogueoptions = false;

        /// <summary>
        /// Zero selects the boki marathon file and any other value selects the savant file.
        /// </summary>
        public static int currentCharacter = 0;

        /// <summary>
        /// Flipped, not assigned, by the WaterLava option in ApplyHardModeTheme, UpdateHardModeMenu
        /// and ExitHardModeMenu.
        /// </summary>
        public static bool waterIsLava = false;
        

        /// <summary>
        /// Shared with GetBonusWeapons, which reads the replay's initial weapon lists from it when
        /// a replay is playing.
        /// </summary>
        static Input input = new Input();

        /// <summary>
        /// Temporarily set to zero while enemies are respawned for the preview, then restored, so
        /// the respawn sees a level start.
        /// </summary>
        public static ulong totalframes = 0;

        Texture2D score;
        

        public static float silhouettepercent = 0.0f;

        /// <summary>
        /// Reset to 0 whenever weather changes, and set to -1 only while a LowGravity weather
        /// instance is active.
        /// </summary>
        public static int gravity;

        // marathon current score and amount of deaths
        public static int marathonscore = 0;
        public static int marathondeaths = 0;

        /// <summary>
        /// Stays false while the menu is open, except for the short spans in which enemies are
        /// respawned with hard-mode rules.
        /// </summary>
        public static bool hardmode = false;

        public static bool settinghardmodeweapons = false;

        /// <summary>
        /// Index into weathersinmissionhard, where 0 means no extra weather. Being a byte limits
        /// the list to 256 entries.
        /// </summary>
        public static byte hardweather = 0;

        public static string datapath = null;
        public static List<EnemyQueue> enemyqueue = new List<EnemyQueue>();

        /// <summary>
        /// Row of hardoptionstrings under the cursor: 0 is the weather row and the last row opens
        /// the visual options.
        /// </summary>
        int editmenu = 0;
        int editmenulast = 0;
        /// <summary>
        /// Page 1 is the visual options page that the A/B row opens.
        /// </summary>
        static int editpage = 0; //101 is the weapon menu.

        public static bool settinghardbg = false;

        /// <summary>
        /// Half of this, 500, is the ammo a weapon loses on each marathon death.
        /// </summary>
        public static int maxammo = 1000;

        /// <summary>
        /// Six integer fields, saved and restored one by one through Get(i) in the marathon file.
        /// </summary>
        public static Timer endlesstimer = new Timer(new int[] { 0, 1, 0, 0, 4, 0 });
        /// <summary>
        /// Choices cycled by left and right on the weather row. Index 0 must stay None, because
        /// both the loop and the colouring treat 0 as no weather.
        /// </summary>
        public WeatherEffect[] weathersinmissionhard = { WeatherEffect.None, WeatherEffect.Blizzard, WeatherEffect.Rain, WeatherEffect.Wind, WeatherEffect.Storm, WeatherEffect.Shinyweather, WeatherEffect.HarderStill, WeatherEffect.Melee, WeatherEffect.SlidingBlocks, WeatherEffect.Warmwind, WeatherEffect.HarderMove, WeatherEffect.BlurryVision, WeatherEffect.Upsidedown, WeatherEffect.HarderLowGravity, WeatherEffect.GhostBusters, WeatherEffect.EnemyProjectileEnforcer, WeatherEffect.SuperSlow, WeatherEffect.SloCom, WeatherEffect.DestructiveBunnies, WeatherEffect.BeMyValentine };

        /// <summary>
        /// The hard-mode code adds entries with 2 turns and removes every entry with more than 1
        /// turn, so level weather with 1 turn survives the clean-up.
        /// </summary>
        public static List<WeatherInstance> weather = new List<WeatherInstance>();
        public static List<SpecialTile> specialobjects = new List<SpecialTile>();

        /// <summary>
        /// Item i is coloured from row i of hardoptionstrings, with item 0 showing the weather.
        /// </summary>
        public static List<EditMenuItem> editmenuitems = new List<EditMenuItem>();
        string[] visualoptions = { "Background", "Midground", "WaterStyle" };
        /// <summary>
        /// Column 0 is the key stored in hardoptions and column 1 is the label. The last two rows,
        /// Weapons and A/B, also open submenus, and the code finds them by their positions from the
        /// end.
        /// </summary>
        string[,] hardoptionstrings = { { "Conveyor", "Flippy platforms are flipped" }, { "Gehli", "Jungleroos are Gehlies" }, { "Element", "There are no kons bullets" }, { "NoTasb", "You can only swim up" }, { "NoKons", "You can't use the kons" }, { "VineDead", "Sprouts kill directly" }, { "WaterLava", "Water is hot" }, { "Weapons", "Customize weapons!" }, { "A/B", "Visual options..." } };
        /// <summary>
        /// Holds the keys of the enabled rows of hardoptionstrings. A key is added or removed on
        /// each toggle, so it appears at most once.
        /// </summary>
        public static List<string> hardoptions = new List<string>();

        
        public static Background bg = new Background();
        /// <summary>
        /// Keeps the level's own background while the menu shows the hard-mode one, so that
        /// ExitHardModeMenu can restore it.
        /// </summary>
        public static Background normalbg;
        /// <summary>
        /// Stays null unless a custom hard background was saved, in which case the menu reuses it
        /// instead of building the default.
        /// </summary>
        public static Background hardbg;
        public static bool customhardbg = false; //if true, background gets saved over.
        
        /// <summary>
        /// Returns weapon ids as "type" or "type-sub" strings. During a replay the list is rebuilt
        /// from the recorded type and subtype arrays, and otherwise weapons are granted only for a
        /// level that is perfect and beaten on hard outside marathon mode.
        /// </summary>
        public static string[] GetBonusWeapons(LevelSaveData data)
        {
            if (input.isReplay)
            {
                List<string> weaponsoutput = new List<string>();
                // Each subtype j of recorded type i becomes one entry, so type 2 with subtypes
                // {0,1} yields "2-0" and "2-1".
                for (int i = 0; i < input.replayinitializationdata.bonusweaponlist.Count(); i++)
                {
                    for (int j = 0; j < input.replayinitializationdata.bonusweaponlistsub[i].Count(); j++)
                    {
                        weaponsoutput.Add(input.replayinitializationdata.bonusweaponlist[i].ToString() + "-" + input.replayinitializationdata.bonusweaponlistsub[i][j].ToString());
                    }
                }
                return weaponsoutput.ToArray();
            }

            List<string> weapons = new List<string>();
            bool hardmodedone = false;
            
            // if level is done on hard and perfect, activate hard mode
            if (data.IsPerfect(-1, true, true, true) && data.IsBeatenOnHard(false)) hardmodedone = true;
            
            // unless on marathon mode
            if (mission == -1) hardmodedone = false;

            // give bonus weapons
            if (hardmodedone)
            {
                // bullettype
                if (player is Boki)
                {
                    weapons.Add("0-0");
                    weapons.Add("0-1");
                    weapons.Add("1");
                    weapons.Add("2-0");
                    weapons.Add("2-1");
                    weapons.Add("2-2");
                    weapons.Add("3");
                    weapons.Add("4-0");
                    weapons.Add("4-1");
                    weapons.Add("5");
                    weapons.Add("6");
                    weapons.Add("7-0");
                    weapons.Add("7-1");
                    weapons.Add("8-0");
                    weapons.Add("8-1");
                    weapons.Add("9-0");
                    weapons.Add("9-1");
                    weapons.Add("9-2");
                }
                else
                {
                    weapons.Add("0");
                    weapons.Add("1");
                    weapons.Add("2");
                    weapons.Add("3");
                    weapons.Add("4");
                    weapons.Add("5");
                    weapons.Add("6");
                    weapons.Add("7");
                    weapons.Add("8");
                    weapons.Add("9");
                }
                weapons.Add("10-0");
                // Some later entries are added only if a named level or achievement is complete.
                if (IsBeatenHard("DandelionGrove")) weapons.Add("11-5");
                weapons.Add("10-1");
                weapons.Add("10-2");
                weapons.Add("11-0");
                weapons.Add("11-1");
                weapons.Add("11-3");
                weapons.Add("11-4");
                if (IsBeaten("ElectricDeath")) weapons.Add("11-2");
                if (IsBeatenHard("ElectricDeath")) weapons.Add("11-6");
                if (IsBeatenHard("FreakishExperiment")) weapons.Add("11-5");
                weapons.Add("12");
                weapons.Add("13");
                weapons.Add("16");
                weapons.Add("24");
                weapons.Add("14");
                weapons.Add("15");
                weapons.Add("17-0");
                weapons.Add("17-1");
                weapons.Add("23");
                // The block for the exgal achievement adds weapons 19 to 21, except on the exgal
                // level when not in hard mode.
                if (Achievements.HasAchievement("exgal") && (!IsLevel(mission, "exgal") || hardmode))
                {
                    weapons.Add("19");
                    weapons.Add("20");
                    weapons.Add("21");
                }
                if (Achievements.HasAchievement("aekros") && (!IsLevel(mission, "exgal") || !hardmode))
                {
                    weapons.Add("26");
                    weapons.Add("27");
                    weapons.Add("28");
                }
            }
            return weapons.ToArray();
        }

        public static bool PrisonEscapeCutscene()
        {
            // Decided only for a living Savant outside hard mode with neither the Yolomo nor the
            // Yinimro cheat on. It counts type-0 special tiles right of x=800 that have a locked
            // enemy.
            if (player is Savant && !hardmode && player.alive && !Cheats.Active(Cheat.Yolomo) && !Cheats.Active(Cheat.Yinimro))
            {
                int numenemies = 0;
                for (int i = 0; i < specialobjects.Count(); i++)
                {
                    if (specialobjects[i].type == 0 && specialobjects[i].rect.X >800 && specialobjects[i].lockenemy != null)
                    {
                        numenemies++;
                    }
                }
                // Three or more such tiles, not two, are needed to trigger the cutscene.
                if (numenemies > 2) return true;
            }
            return false;
        }

        public void InitializeHardModeMenu()
        {
            silhouettepercent = 0;


            // The level background is stashed first, because bg is replaced by the saved hard
            // background or by a hard-mode default derived from it.
            normalbg = bg;
            bg = hardbg;
            if (bg == null) bg = normalbg.HardModeDefault();

            // flip certain conveyor belts in advance
            if (hardoptions.Contains("Conveyor"))
            {
                // flip
                foreach (SpecialTile st in specialobjects)
                {
                    if (st.type == 4 && st.platformtype == 0)
                    {
                        // Tripling the flipped conveyor directions here is undone by dividing by 3
                        // in ExitHardModeMenu and in the Conveyor toggle.
                        st.conveyordirection *= 3;
                    }
                }
            }

            // recalibrate these
            InitBackground(Content, false);
            // Applies the WaterLava toggle and the selected weather, which ExitHardModeMenu
            // reverses.
            ApplyHardModeTheme();
            SetMidground(bg.midgroundtype, bg.midgroundseed);
            PlaceDecorationTiles(false, bg.decorationtype, true);
            
            // hardmode is raised only around the respawn so that enemies come back in their
            // hard-mode form, then lowered again so the rest of the game keeps running in normal
            // mode.
            hardmode = true;
            ulong oldframes = totalframes;
            totalframes = 0;
            foreach (EnemyQueue eq in enemyqueue)
            {
                eq.RespawnEnemy();
            }
            Waihnt.AccountForBunnyStacks();
            totalframes = oldframes;
            hardmode = false;
            // Called after hardmode is false again, so it sees the normal-mode flag.
            UpdateHardModeOnlyMetalBlocks();
        }

        /// <summary>
        /// Handles one frame of menu input. Left or right changes the row under the cursor, and
        /// Select on the last two rows opens the visual or weapon submenus.
        /// </summary>
        public void UpdateHardModeMenu(Input input)
        {
            // Green (c2, c2h) marks a row whose option is on and red (c1, c1h) one that is off.
            // NoTasb shows the reverse, and for weather green means some weather is chosen.
            Color c1h = new Color(128, 64, 64); // inactive but toggled on color
            Color c1 = new Color(255, 128, 128); // active but toggled on color
            Color c2h = new Color(0, 128, 0); // inactive but toggled off color
            Color c2 = new Color(128, 255, 128); // active but toggled off color

            int dir = 0;
            if (input.Left() == input.push) dir = -1;
            if (input.Right() == input.push) dir = 1;

            // weather
            if (dir != 0 && editmenu == 0)
            {
                // clear extra weather
                gravity = 0;
                // Removes the previously chosen hard-mode weather, which has 2 turns, before
                // another is chosen.
                for (int i = weather.Count() - 1; i >= 0; i--)
                {
                    if (weather[i].turns > 1) weather.RemoveAt(i);
                }

                // don't pick something that interferes with low gravity already input there!
                do
                {
                    if (dir > 0)
                    {
                        // Wraps in both directions. With 20 entries, stepping left from 0 gives
                        // (0+20-1)%20 = 19.
                        hardweather = (byte)((hardweather + 1) % weathersinmissionhard.Length);
                    }
                    if (dir < 0)
                    {
                        hardweather = (byte)((hardweather + weathersinmissionhard.Length - 1) % weathersinmissionhard.Length);
                    }

                } while (IsWeather(weathersinmissionhard[hardweather]) && hardweather != 0);

                if (hardweather != 0)
                {
                    weather.Add(new WeatherInstance(weathersinmissionhard[hardweather], 2));
                }

                if (IsWeather(WeatherEffect.LowGravity)) gravity = -1;


                editmenuitems[0].activecolor = hardweather == 0 ? c1 : c2;
                editmenuitems[0].inactivecolor = hardweather == 0 ? c1h : c2h;
                editmenuitems[0].refresh = true;
            }
            
            bool weaponcustomizationactivate = false;

            // hard mode options
            if (dir != 0 && editmenu >= 1 && editmenu <= hardoptionstrings.GetLength(0) - 1)
            {
                string option = hardoptionstrings[editmenu, 0];
                bool before = hardoptions.Contains(option);
                
                if (before)
                {
                    hardoptions.Remove(option);
                }
                else
                {
                    hardoptions.Add(option);
                }

                // Flipping waterIsLava here keeps it in step with the flips in ApplyHardModeTheme
                // and ExitHardModeMenu.
                if (option == "WaterLava") waterIsLava = !waterIsLava;

                // flip or unflip certain conveyor belts
                if (option == "Conveyor")
                {
                    if (before) // was flipped, now is unflipped
                    {
                        foreach (SpecialTile st in specialobjects)
                        {
                            if (st.type == 4 && st.platformtype == 0)
                            {
                                st.conveyordirection /= 3;
                            }
                        }
                    }
                    else // was unflipped, now is flipped
                    {
                        foreach (SpecialTile st in specialobjects)
                        {
                            if (st.type == 4 && st.platformtype == 0)
                            {
                                st.conveyordirection *= 3;
                            }
                        }
                    }
                }

                // With the mouse, turning Weapons on also opens the weapon menu below, as if
                // Select were pressed.
                if (option == "Weapons" && !before && input.mouseactive)
                {
                    weaponcustomizationactivate = true;
                }

                // NoTasb swaps its colours, so it reads green while the option is off.
                bool scrollbackward = hardoptionstrings[editmenu, 0] == "NoTasb";
                if (scrollbackward)
                {
                    editmenuitems[editmenu].activecolor = before ? c2 : c1;
                    editmenuitems[editmenu].inactivecolor = before ? c2h : c1h;
                }
                else
                {
                    editmenuitems[editmenu].activecolor = before ? c1 : c2;
                    editmenuitems[editmenu].inactivecolor = before ? c1h : c2h;
                }
            }

            // directly respawn the jumpers
            if (dir != 0 && (hardoptionstrings[editmenu, 0] == "Gehli" || hardoptionstrings[editmenu, 0] == "Element" || hardoptionstrings[editmenu, 0] == "NoTasb" || hardoptionstrings[editmenu, 0] == "NoKons" || hardoptionstrings[editmenu, 0] == "VineDead"))
            {
                hardmode = true;

                ulong oldframes = totalframes;
                totalframes = 0;
                foreach (EnemyQueue eq in enemyqueue)
                {
                    eq.RespawnEnemy();
                }
                totalframes = oldframes;
                hardmode = false;

                Waihnt.AccountForBunnyStacks();
            }

            // run once
            if (editmenuitems[0].inactivecolor == Color.TransparentBlack)
            {
                editmenuitems[0].activecolor = hardweather == 0 ? c1 : c2;
                editmenuitems[0].inactivecolor = hardweather == 0 ? c1h : c2h;
                editmenuitems[0].refresh = true;
                for (int i = 1; i < hardoptionstrings.GetLength(0); i++)
                {
                    bool isoption = hardoptions.Contains(hardoptionstrings[i, 0]);

                    if (i == hardoptionstrings.GetLength(0) - 1) isoption = customhardbg;
                    bool scrollbackward = hardoptionstrings[i, 0] == "NoTasb";
                    if (!scrollbackward)
                    {
                        editmenuitems[i].activecolor = isoption ? c2 : c1;
                        editmenuitems[i].inactivecolor = isoption ? c2h : c1h;
                    }
                    else
                    {
                        editmenuitems[i].activecolor = isoption ? c1 : c2;
                        editmenuitems[i].inactivecolor = isoption ? c1h : c2h;
                    }
                    editmenuitems[i].refresh = true;
                }
            }
            
            // select A/B set
            if (input.Select() == input.push && editmenu == hardoptionstrings.GetLength(0) - 1)
            {
                // Opens the visual page with the cursor on row 0 if a custom background exists,
                // otherwise on the last visual row, WaterStyle.
                editpage = 1;
                if (customhardbg)
                {
                    editmenu = 0;
                }
                else
                {
                    editmenu = visualoptions.Length - 1;
                }
                settinghardbg = true;
                EditMenuInit("Visuals");
                for (int i = 0; i < visualoptions.Length; i++)
                {
                    UpdateVisualMenu(editpage, i);
                }
            }

            // select weapon set
            if ((input.Select() == input.push && editmenu == hardoptionstrings.GetLength(0) - 2) || weaponcustomizationactivate)
            {
                if (!hardoptions.Contains(hardoptionstrings[editmenu, 0]))
                {
                    hardoptions.Add(hardoptionstrings[editmenu, 0]);
                }

                InitWeaponMenu();

                // Swapping the two weapon arrays and flipping settinghardmodeweapons lets the same
                // weapon menu edit one difficulty's list. Opening it again swaps the arrays back.
                int[] swap = availableweapons;
                availableweapons = availableweaponsotherdifficulty;
                availableweaponsotherdifficulty = swap;
                settinghardmodeweapons = !settinghardmodeweapons;

                // -1 matches no menu index.
                editmenulast = -1;
            }
        }

        // modify us back to normal mode
        public void ExitHardModeMenu()
        {
            // clear extra weather
            silhouettepercent = 0;
            // Drops only the 2-turn entries, keeping the level's own weather, and then takes
            // gravity from what is left.
            for (int i = weather.Count() - 1; i >= 0; i--)
            {
                if (weather[i].turns > 1) weather.RemoveAt(i);
            }
            gravity = 0;
            if (IsWeather(WeatherEffect.LowGravity)) gravity = -1;
            silhouettepercent = 0;

            // A custom background is kept for the next time the menu opens. Otherwise hardbg is
            // cleared so a fresh default is built.
            if (customhardbg) hardbg = bg; // save hardmode bg if custom
            else hardbg = null; // don't save hardmode bg if default
            bg = normalbg;

            // The second flip of waterIsLava, which undoes the flip in ApplyHardModeTheme.
            if (hardoptions.Contains("WaterLava")) waterIsLava = !waterIsLava;

            // flip certain conveyor belts back
            if (hardoptions.Contains("Conveyor"))
            {
                // flip
                foreach (SpecialTile st in specialobjects)
                {
                    if (st.type == 4 && st.platformtype == 0)
                    {
                        st.conveyordirection /= 3;
                    }
                }
            }

            // Respawns enemies with the hardmode flag as it is now, which the menu leaves false,
            // so they return to their normal-mode form.
            foreach (EnemyQueue eq in enemyqueue)
            {
                eq.RespawnEnemy();
            }
            Waihnt.AccountForBunnyStacks();
            InitBackground(Content, false);
            PlaceDecorationTiles(false, bg.decorationtype, true);
            SetMidground(bg.midgroundtype, bg.midgroundseed);
            UpdateHardModeOnlyMetalBlocks();
        }

        /// <summary>
        /// Must run once for each ExitHardModeMenu, because the WaterLava toggle here is only
        /// undone by the toggle there.
        /// </summary>
        public void ApplyHardModeTheme()
        {
            if (hardoptions.Contains("WaterLava")) waterIsLava = !waterIsLava;

            // set weather
            if (hardweather != 0)
            {
                // Added with 2 turns so the clean-up loops can tell it from the level's own
                // weather.
                weather.Add(new WeatherInstance(weathersinmissionhard[hardweather], 2));
                gravity = 0;
                if (IsWeather(WeatherEffect.LowGravity)) gravity = -1;
            }
        }

        public static void HardModeColor(ref Color c, int shift)
        {
            // Shifts the hue of the colour passed in by the given amount, in place.
            c = c.changeHue(shift);
        }

        /// <summary>
        /// Scans every enemy and reports whether any is set to drop the given weapon id.
        /// </summary>
        public static bool IsWeaponOnField(int weapon)
        {
            bool itis = false;
            for (int i = 0; i < enemies.Count(); i++)
            {
                if (enemies[i].willdropweapon && enemies[i].weapondrop == weapon) itis = true;
            }
            return itis;
        }

        public static string MarathonSaveDataPath()
        {
            // Any character value other than 0 uses the savant file.
            if (currentCharacter == 0) return (datapath + "\\boki.kittymarathon");
            return (datapath + "\\savant.kittymarathon");
        }

        public static void SaveMarathonData()
        {
            // Nothing is written until the mission is past GetNextMission(0), or when the file
            // already records this mission, which also avoids rewriting it.
            if (mission <= GetNextMission(0)) return;
            if (mission == LoadMarathonMissionNum()) return;

            // FileMode.Create truncates an existing file, so every save replaces the old data.
            FileStream stream = new FileStream(MarathonSaveDataPath(), FileMode.Create);
            BinaryWriter writer = new BinaryWriter(stream);

            // Field order is the file format: version, character, hard flag, mission, six timer
            // values, score, deaths, dialogue flag, and one flag per cheat. The loaders read the
            // same order.
            writer.Write(version);
            writer.Write(currentCharacter);
            writer.Write(hardmode);
            writer.Write(mission);
            for (int i = 0; i < 6; i++)
            {
                writer.Write(endlesstimer.Get(i));
            }
            writer.Write(marathonscore);
            writer.Write(marathondeaths);
            writer.Write(marathonmodedialogueoptions);
            for (int i = 0; i < Cheats.enabled.Length; i++)
            {
                writer.Write(Cheats.enabled[i]);
            }

            writer.Close();
            stream.Close();
        }

        public static void LoadMarathonData(bool enablecheats)
        {
            // Returns at once if the file is missing or its version header differs, so an old file
            // leaves every field unchanged.
            if (!MarathonDataExists()) return;

            FileStream stream = new FileStream(MarathonSaveDataPath(), FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);

            try
            {
                int savedversion = reader.ReadInt32();

                currentCharacter = reader.ReadInt32();
                hardmode = reader.ReadBoolean();
                // Each field is assigned as soon as it is read. A truncated file therefore stops
                // at the exception and keeps the values loaded before it.
                mission = reader.ReadInt32();

                endlesstimer = new Timer(new int[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });

                marathonscore = reader.ReadInt32();
				// The running score is seeded from the saved marathon score.
				Scoring.score = marathonscore;
                marathondeaths = reader.ReadInt32();

                // Without enablecheats, reading stops after the deaths count, and the dialogue
                // flag and cheats stay as they are.
                if (enablecheats)
                {
                    marathonmodedialogueoptions = reader.ReadBoolean();
                    for (int i = 0; i < Cheats.enabled.Length; i++)
                    {
                        Cheats.enabled[i] = reader.ReadBoolean();
                    }
                }

                reader.Close();
                stream.Close();
            }
            catch
            {
                reader.Close();
                stream.Close();
            }
        }



        /// <summary>
        /// Reads only the header, skipping the version, character and hard flag, to return the
        /// saved mission. It returns 0 if there is no valid file.
        /// </summary>
        public static int LoadMarathonMissionNum()
        {
            if (!MarathonDataExists()) return 0;

            FileStream stream = new FileStream(MarathonSaveDataPath(), FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);

            try
            {
                int savedversion = reader.ReadInt32();
                int character = reader.ReadInt32();
                bool isHard = reader.ReadBoolean();
                int savedmission = reader.ReadInt32();
                reader.Close();
                stream.Close();
                return savedmission;
            }
            catch
            {
                reader.Close();
                stream.Close();
                return 0;
            }
        }

        /// <summary>
        /// True only if the file exists and starts with an Int32 equal to version. A file too short
        /// to hold one throws and returns false.
        /// </summary>
        public static bool MarathonDataExists()
        {
            if (!File.Exists(MarathonSaveDataPath())) return false;

            FileStream stream = new FileStream(MarathonSaveDataPath(), FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);

            try
            {
                int savedversion = reader.ReadInt32();
                if (savedversion != version)
                {
                    reader.Close();
                    stream.Close();
                    return false;
                }

                reader.Close();
                stream.Close();
                return true;
            }
            catch
            {
                reader.Close();
                stream.Close();
                return false;
            }
        }

        /// <summary>
        /// Runs on a marathon death for the first three weapon slots, so both arrays need at least
        /// three entries. Each slot loses maxammo/2 ammo and is emptied, set to -1 with 0 ammo,
        /// once that reaches zero.
        /// </summary>
        public static void WeaponsAfterDeathInMarathon(ref int[] weapons, ref int[] ammo)
        {
            // destroy mechs and discs
            bool ArikanOut = false, ExchikkaliburOut = false;
            for (int i = 0; i < enemies.Count(); i++)
            {
                // Any ArikanD or ArikanS enemy, or any Exchikkalibur, exempts the matching weapon
                // from the loss.
                if (enemies[i] is ArikanD || enemies[i] is ArikanS) ArikanOut = true;
                if (enemies[i] is Exchikkalibur) ExchikkaliburOut = true;
            }
            for (int i = 0; i < 3; i++)
            {
                if (weapons[i] == 18 && ArikanOut) continue; // mechs
                if (weapons[i] == 22 && ExchikkaliburOut) continue; // discs
                // With maxammo 1000, 700 ammo drops to 200, while 400 drops to -100, which is then
                // clamped to 0 and empties the slot.
                ammo[i] -= Main.maxammo / 2;
                if (ammo[i] <= 0)
                {
                    ammo[i] = 0;
                    weapons[i] = -1;
                }
            }
        }

    }
}
