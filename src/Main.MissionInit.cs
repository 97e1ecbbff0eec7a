/*
 * Decides which enemies may appear on the loading screen, finds where a ray leaves a rectangle,
 * locates the save folder, and sets up the game state for a mission in play or in the editor.
 * MissionInit drives the mission setup. It resets per-mission state, loads the level text file,
 * chooses music, background and player, and builds the mission start screen. It then spawns the
 * queued enemies that are ready, links Konthets to the enemies they guard, and places the camera.
 * Finally it either sets up the editor or starts music and counts the enemies, and in the editor
 * it rebuilds terrain and enemies from the undo buffer. SetTerrainGeneratorMode and MissionInit
 * share terrainmapupdatescolumns, and MissionInit replaces that list with a new empty one on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        #region Methods

        // Determines if a given enemy can show up on the loading screen or not.
        public static bool CanAppearOnLoadingScreen(int enemytype)
        {
            // The value -1 passes at once, before any database lookup.
            if (enemytype == -1) return true;

            // If the given enemy is not loadable via the loading screen, then return false.
            if (enemytype >= EnemyInfo.enemydatabase.GetLength(0)) return false;
            // The string in column 0 must have an 'l' or 'L' at index 5, so it must be at least
            // six characters long.
            if (EnemyInfo.enemydatabase[enemytype, 0][5].ToString().ToLower() != "l") return false;

            // If the enemy appeared on the previous loading screen, then it can't appear.
            if (loadingscreentypeslast.Contains(enemytype)) return false;

            // Look for a redirect entry that matches the enemy's name and version.
            int redirect = -1;
            // The loop never breaks, so when several redirect rows match the name (column 0) and
            // version (column 2), the last one wins.
            for (int i = 0; i < EnemyInfo.enemydatabaseredirectstrings.GetLength(0); i++)
            {
                if (EnemyInfo.enemydatabaseredirectstrings[i, 0] == EnemyInfo.enemydatabase[enemytype, 1] &&
                    EnemyInfo.enemydatabaseredirectstrings[i, 2] == EnemyInfo.enemydatabase[enemytype, 2])
                {
                    redirect = i;
                }
            }

            // Both start at -1. If the name tables have no match, the kill check below compares
            // kill records against -1.
            int enemynum = -1;
            int enemyversion = -1;
            if (redirect >= 0)
            {
                enemynum = EnemyInfo.enemydatabaseredirects[redirect, 0];
                enemyversion = EnemyInfo.enemydatabaseredirects[redirect, 1];
                // Column 3 of the matched redirect row must hold integer text, or int.Parse
                // throws.
                int digits = int.Parse(EnemyInfo.enemydatabaseredirectstrings[redirect, 3]);
                for (int i = 0; i < EnemyInfo.enemykills.Count(); i++)
                {
                    // A kill record matches when X is the redirected enemy number and the absolute
                    // value of Y equals the redirect row index. A Y of -3 or 3 both match row 3.
                    if (EnemyInfo.enemykills[i].X == enemynum && Math.Abs(EnemyInfo.enemykills[i].Y) == redirect)
                    {
                        for (int j = 0; j < EnemyInfo.enemyversions.Count(); j++)
                        {
                            // A matching version entry must also have its Z accepted by
                            // EnemyInfo.DigitContains against the parsed digits value.
                            if (EnemyInfo.enemyversions[j].X == enemynum &&
                                EnemyInfo.enemyversions[j].Y == enemyversion &&
                                EnemyInfo.DigitContains(digits, (int)EnemyInfo.enemyversions[j].Z))
                            {
                                return true;
                            }
                        }
                    }
                }
                // A redirected enemy never falls through to the name-table search: with no
                // qualifying kill and version pair it is rejected here.
                return false;
            }

            // Find the enemy's name and version in the name tables.
            for (int i = 0; i < EnemyNames.Length * 3; i++)
            {
                // The flat index i walks every name paired with each of its three versions: i / 3
                // picks the name and i % 3 picks the version. For example, i = 7 checks name 2,
                // version 1, and the first match stops the search.
                if (EnemyNames[i / 3] == EnemyInfo.enemydatabase[enemytype, 1] &&
                    EnemyNames2[i / 3, i % 3] == EnemyInfo.enemydatabase[enemytype, 2])
                {
                    enemynum = i / 3;
                    enemyversion = i % 3;
                    break;
                }
            }

            // The enemy can appear if it has been killed.
            for (int i = 0; i < EnemyInfo.enemykills.Count(); i++)
            {
                if (EnemyInfo.enemykills[i].X == enemynum)
                {
                    // A kill record with Y equal to -1 matches every version of that enemy.
                    if (EnemyInfo.enemykills[i].Y == enemyversion || EnemyInfo.enemykills[i].Y == -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Acts only when the mode actually changes. It then queues the five columns around the
        /// scanner for terrain-map refresh, wrapping past the right edge: with the scanner at
        /// playwidth - 1 and i = 2, the queued column is 1.
        /// </summary>
        public static void SetTerrainGeneratorMode(bool on)
        {
            if (on != generateterrain)
            {
                generateterrain = on;
                for (int i = -2; i <= 2; i++)
                {
                    terrainmapupdatescolumns.Add((GetScannerPos() + i) % playwidth);
                }
            }
        }
        /// <summary>
        /// Clips against the whole play area, from (0, 0) to (playwidth, playheight), not against
        /// the camera's visible window.
        /// </summary>
        public static Vector2 GetScreenBorderPoint(
            Vector2 p, Vector2 t, float threshold)
        {
            return GetPointWhereLineIntersectsRectangle(
                new Rectangle(0, 0, playwidth, playheight),
                p, t, threshold);
        }
        /// <summary>
        /// The ray starts at p and points toward t. Atan2 angles to the four corners split the
        /// circle into top, right, bottom and left sectors. With screen Y growing downward and p
        /// inside r, the top sector runs from the top-left corner angle (between -180° and -90°) to
        /// the top-right one (between -90° and 0°), and so on clockwise.
        /// </summary>
        public static Vector2 GetPointWhereLineIntersectsRectangle(
            Rectangle r, Vector2 p, Vector2 t, float threshold)
        {
            float rayangle = AngleTo(p, t);
            float posx = p.X, posy = p.Y;
            int l = r.Left, ri = r.Right, top = r.Top, bot = r.Bottom;
            // The top sector lies between the angles to the top-left and top-right corners. The X
            // offset uses tan(rayangle + 90°), which is -cot(rayangle), so a ray pointing straight up (rayangle = -90°)
            // gives tan(0) = 0 and keeps X equal to posx.
            if (rayangle >= Math.Atan2(top - posy, l - posx) &&
                rayangle <= Math.Atan2(top - posy, ri - posx)) // top
            {
                return new Vector2(posx - (top - posy) *
                    (float)Math.Tan(rayangle + MathHelper.ToRadians(90)), top);
            }
            else if (rayangle >= Math.Atan2(top - posy, ri - posx) &&
                rayangle <= Math.Atan2(bot - posy, ri - posx)) // right
            {
                // In the right sector the hit is on x = ri, and Y moves by the horizontal distance
                // times the slope tan(rayangle).
                return new Vector2(ri, posy + (ri - posx) * (float)Math.Tan(rayangle));
            }
            else if (rayangle >= Math.Atan2(bot - posy, ri - posx) &&
                rayangle <= Math.Atan2(bot - posy, l - posx)) // bottom
            {
                // In the bottom sector, tan(rayangle - 90°) is -cot(rayangle), so a ray pointing
                // straight down (90°) keeps X equal to posx. For example, from (400, 300) with bot
                // = 600 the hit is (400, 600).
                return new Vector2(posx - (bot - posy) *
                    (float)Math.Tan(rayangle - MathHelper.ToRadians(90)), bot);
            }
            else if (rayangle > Math.Atan2(bot - posy, l - posx) ||
                rayangle < Math.Atan2(top - posy, l - posx)) // left
            {
                // tan(rayangle + 180°) equals tan(rayangle), so this uses the same slope form as
                // the right sector but with a negative horizontal distance. A ray at 180° from
                // (400, 300) hits (l, 300).
                return new Vector2(l, posy + (l - posx) *
                    (float)Math.Tan(rayangle + MathHelper.ToRadians(180)));
            }
            else
            {
                // For any p strictly inside r the four sectors cover every angle. This branch can
                // be reached only when p is on or outside the border, where the corner angles no
                // longer line up; the start point is then returned unchanged.
                return p;
            }
        }

        /// <summary>
        /// Starts from the executable's folder and strips its last two folder names, or three for
        /// the deeper layout, then adds a fixed subfolder. The path must contain at least that many
        /// separators, or datapath[i] runs out of range.
        /// </summary>
        public void SetDataPath()
        {
            datapath = System.Windows.Forms.Application.StartupPath;

            // Paths containing either marker are treated as the deeper layout and lose three
            // folder names instead of two.
            bool clickonce = datapath.Contains("Apps\\2.0\\") ||
                datapath.Contains("WindowsGame1\\bin\\x86");
            int i = datapath.Length - 1;
            int removenum = 2;
            if (clickonce) removenum = 3;
            // Each pass steps back to the next separator and then one character past it. For
            // example, with "C:\A\B\C" two passes leave i on 'A', and Remove(i + 2) keeps "C:\A\".
            for (int c = 0; c < removenum; c++)
            {
                while (datapath[i] != '\\' && datapath[i] != '/')
                {
                    i--;
                }
                i--;
            }

            datapath = datapath.Remove(i + 2);
            if (clickonce)
            {
                datapath += "CopyKitty\\";
            }
            else
            {
                datapath += "Saves\\";
            }
            levelpath = datapath + "levels\\";
            // Directory.CreateDirectory does nothing when the folder already exists, so this runs
            // safely on every start.
            System.IO.Directory.CreateDirectory(levelpath);
            System.IO.Directory.CreateDirectory(datapath + "replays\\");
        }

        /// <summary>
        /// Returns false only when the level text file fails to load, and by then much of the
        /// per-mission state has already been reset. Any other path returns true.
        /// </summary>
        public bool MissionInit(GameTime gameTime)
        {
            // The timer and the meteor are reset only when the mission differs from lastmission;
            // retrying the same mission keeps them. lastmission is read here but never set in this
            // method.
            if (lastmission != mission)
            {
                lastleveltime = new Timer();
            }

            if (lastmission != mission)
            {
                AstralDrill.meteor = null;
            }

            Sound.DeleteAll();

            // These checks run in order. If both NoHardMode and NoNormalMode hold, hardmode ends
            // up true, and the editor forces it back to false after both.
            if (NoHardMode(mission, currentCharacter))
            {
                hardmode = false;
            }
            if (NoNormalMode(mission, currentCharacter))
            {
                hardmode = true;
            }
            if (editmode)
            {
                hardmode = false;
            }

            if (mission != -1)
            {
                RedrawMissionPreview();
            }

            bosslevel = ReadTextFile("BO", "0") == "1";
            bool loadcustomtiles = false;
            isnewlevel = !validlevel;

            // A campaign mission or a new level gets a fresh undo buffer with maxundos + 1 slots.
            // levelpathprevious drops the last three characters of textfilepath.
            if (mission > -1 || isnewlevel)
            {
                if (!isnewlevel)
                {
                    levelpathprevious = textfilepath.Remove(textfilepath.Length - 3);
                }
                else
                {
                    levelpathprevious = "";
                }

                undodata = new UndoData[maxundos + 1];

                if (editmode)
                {
                    modified = false;
                    numberofundos = 0;
                    numberofredos = 0;
                }
            }
            // Not in a campaign. Preserve the objects because the player will likely be doing
            // normalmode/hardmode/edit/test cycles
            else if (editmode)
            {
                // Outside a campaign, the editor keeps the old undo buffer, and this flag makes
                // the end of the method rebuild land and enemies from it.
                loadcustomtiles = true;
            }

            terrainType = TerrainType.Normal;
            RandomizeTheme(bg, BackgroundType.Normal);

            terrainfadepercent = 0;
            resultsactive = false;
            ammomod = 1f;
            generateterrain = false;
            noarrows = false;

            ReadTextFileHardModeStuff();

            if (validlevel)
            {
                // The collision map is rebuilt from the texture only for a valid level; otherwise
                // the previous terrainmap stays.
                terrainmap = TextureTo2DArray(terraincollision);
            }
            availableweaponsotherdifficulty = null;
            if (editmode)
            {
                availableweapons = new int[] { };
            }
            else
            {
                availableweapons = new int[] { -1 };
            }
            ClearSpecialTiles();

            enemyqueue = new List<EnemyQueue>();
            camerafocuspoints = new List<Vector2>();
            camerazoom = 1f;
            zoomspeed = 0f;
            zoomtarget = 1f;
            camera = 0;

            if (Cheats.Active(Cheat.Water) || editmode)
            {
                waterlevel = 0;
            }
            else
            {
                waterlevel = playheight;
            }
            if (editmode)
            {
                waterlevel = playheight;
            }
            if (IsWaterFlippedVertically())
            {
                // Flipping mirrors the level: with playheight = 600, a waterlevel of 600 becomes
                // -1 and 0 becomes 599.
                waterlevel = playheight - waterlevel - 1;
            }
            waterIsLava = false;

            SetWeather(new List<WeatherEffect>());

            // Missions beyond levels.Length and the editor use track 2, variation 1, and hard mode
            // in the first bonus world uses track 5, variation 4.
            if (mission > levels.Length || editmode)
            {
                nextmusic = 2;
                nextmusicvariation = 1;
            }
            else if (hardmode && GetWorldNum(mission, true) == firstbonusworld)
            {
                nextmusic = 5;
                nextmusicvariation = 4;
            }
            else
            {
                // musicnums holds rows of three values: track, variation and a mission count.
                // Counts are subtracted until the remainder drops to zero or below. With counts 5
                // and 4, mission 5 stays on row 0, mission 7 lands on row 1, and mission 0 or
                // below uses row 0.
                int missionsleft = mission, musicrow = 0;
                while (missionsleft > 0)
                {
                    missionsleft -= musicnums[musicrow * 3 + 2];
                    if (missionsleft > 0)
                    {
                        musicrow++;
                    }
                }
                nextmusic = musicnums[musicrow * 3];
                nextmusicvariation = musicnums[musicrow * 3 + 1];
            }
            // musictype becomes the index of the last entry matching both track and variation. It
            // is left unchanged if none matches.
            for (int i = 0; i < Sound.musicchoicesmain.Length; i++)
            {
                if (Sound.musicchoicesmain[i] == nextmusic &&
                    Sound.musicchoicesvars[i] == nextmusicvariation)
                {
                    musictype = i;
                }
            }

            screenbottomthreshold = 32;
            screentopthreshold = 32;
            bg.midgroundtype = MidgroundType.None;
            spawnpoints = new List<Vector2>();
            edithardview = false;
            if (!ReadTextFile(false))
            {
                return false;
            }

            // The "Gehli" option is consumed so it does not persist. It sets upgrade option 1 on
            // queue entries of type 5 subtype 2 and type 57 subtype 0.
            if (hardoptions.Contains("Gehli"))
            {
                hardoptions.Remove("Gehli");
                foreach (EnemyQueue e in enemyqueue)
                {
                    if (e.type == 5 && e.subtype == 2)
                    {
                        e.upgradeoption = 1;
                    }
                    if (e.type == 57 && e.subtype == 0)
                    {
                        e.upgradeoption = 1;
                    }
                }
            }

            // Guarantees exactly the two indices used below: with no spawn points the player's
            // position is used, and a single point is duplicated. Index 0 is the normal-mode spawn
            // and index 1 the hard-mode spawn.
            while (spawnpoints.Count() == 0)
            {
                spawnpoints.Add(player.position);
            }
            while (spawnpoints.Count() < 2)
            {
                spawnpoints.Add(spawnpoints[0]);
            }
            // The hard-mode background comes from hardbg when the level set one, or else from
            // bg.HardModeDefault(). The NoFloor option toggles the floor only in play and only
            // while screenbottomthreshold is positive.
            if (hardmode || IsLevel(mission, "superpopper"))
            {
                if (!editmode && hardoptions.Contains("NoFloor") && screenbottomthreshold > 0)
                {
                    ToggleFloorCeiling(true);
                }
                if (hardbg == null)
                {
                    bg = bg.HardModeDefault();
                    customhardbg = false;
                }
                else
                {
                    bg = hardbg;
                    customhardbg = true;
                }
            }
            else
            {
                bg = normalbg;
                if (editmode)
                {
                    customhardbg = hardbg != null;
                }
            }
            // Outside the editor, both stored backgrounds are dropped once one has been chosen for
            // play, and the chosen character is made anew at the difficulty's spawn point.
            if (!editmode)
            {
                normalbg = null;
                hardbg = null;

                // Character 1 is Savant; any other value gives Boki.
                player = currentCharacter == 1 ? (Player)new Savant() : new Boki();
                if (!hardmode)
                {
                    player.position = spawnpoints[0];
                }
                else
                {
                    player.position = spawnpoints[1];
                }
                player.SpawnPlayer(4, false, input);
            }

            // The NoWaterN and NoWaterH options drain the water for the difficulty being played,
            // but never in the editor. The vertical flip is applied again afterward.
            if ((!editmode && !hardmode && hardoptions.Contains("NoWaterN")) ||
                (!editmode && hardmode && hardoptions.Contains("NoWaterH")))
            {
                waterlevel = playheight;
                if (IsWaterFlippedVertically())
                {
                    waterlevel = playheight - waterlevel - 1;
                }
            }

            // The background is initialized before the midground and decorations, which are built
            // from the bg chosen above.
            InitBackground(Content, false);

            SetMidground(bg.midgroundtype, bg.midgroundseed);
            PlaceDecorationTiles(false, bg.decorationtype, true, 0);

            levelstarttimer = 0;
            levelendtimer = 0;
            levelendexplosiontimer = 0;
            lastenemies = 0;
            deadtimer = 0;
            firedshot = false;
            placehelpmessagetime = 1000;
            placehelpmessage = "";
            enemyqueuebeforegrab = null;
            specialobjectsbeforegrab = null;

            bosses.Clear();
            enemies.Clear();
            enemiesbottomlayer.Clear();

            if (!editmode)
            {
                SetEnemyQueuePortalStatus();
            }
            UpdateKonthetProtectings();

            // Entries in a deleting portal never count. On a boss level the total counts only
            // queued Hixant entries, and play mode recounts it near the end.
            int queuedenemies = enemyqueue.Count(p => !p.inDeletingPortal);
            if (!bosslevel)
            {
                totalenemies = queuedenemies;
            }
            else
            {
                totalenemies = enemyqueue.Count(p => p.enemy is Hixant);
            }

            Enemy.healthbardisplay = new Enemy[2];
            Enemy.healthbardisplayold = new Enemy[2];

            // Collect the enemies shown on the mission start screen.
            var startscreenenemies = new List<Enemy>();
            // Any queued MechGhost, Hirecopter or Hedron clears this flag. Those entries are never
            // shown on the start screen.
            bool missionstartuisolated = true;
            for (int i = 0; i < enemyqueue.Count(); i++)
            {
                if (enemyqueue[i].type == (int)Types.MechGhost ||
                    enemyqueue[i].type == (int)Types.Hirecopter ||
                    enemyqueue[i].type == (int)Types.Hedron)
                {
                    missionstartuisolated = false;
                }
                else if (!enemyqueue[i].inDeletingPortal &&
                    enemyqueue[i].target == 1 &&
                    enemyqueue[i].type != (int)Types.HangGlidingKitty &&
                    enemyqueue[i].type != (int)Types.Pterro)
                {
                    Enemy.nextversion = enemyqueue[i].version;
                    // Entries in a portal and DemoCrystal entries add a null placeholder instead
                    // of a spawned enemy.
                    if (enemyqueue[i].inPortal || enemyqueue[i].type == (int)Types.DemoCrystal)
                    {
                        startscreenenemies.Add(null);
                    }
                    else
                    {
                        // On PenguinPopper, every remaining shown entry is skipped; on
                        // Unstoppable, only Ony entries are.
                        if (IsLevel(mission, "PenguinPopper"))
                        {
                            continue;
                        }

                        if (enemyqueue[i].type == (int)Types.Ony && IsLevel(mission, "Unstoppable"))
                        {
                            continue;
                        }
                        Enemy.nextupgrade = enemyqueue[i].upgradeoption;
                        Enemy enemy;
                        if (enemyqueue[i].type == (int)Types.Catvert &&
                            enemyqueue[i].subtype == (int)CatvertTypes.Droop)
                        {
                            // A Droop Catvert is spawned with subtype 0 for display.
                            enemy = Enemy.SpawnAuto(enemyqueue[i].type, 0, 0);
                        }
                        else
                        {
                            enemy = Enemy.SpawnAuto(enemyqueue[i].type, enemyqueue[i].subtype, 0);
                        }

                        if (enemy is Penguin)
                        {
                            // Penguin option numbers are applied only when they fall below
                            // the number of its options.
                            if (enemyqueue[i].miscoption < enemy.GetOptionStrings().Length)
                            {
                                enemy.SetOptionNum(enemyqueue[i].miscoption);
                            }
                        }
                        else
                        {
                            enemy.SetOptionNum(enemyqueue[i].miscoption);
                        }

                        enemy.direction = -1;
                        startscreenenemies.Add(enemy);
                    }
                }
            }
            // The enemy lists are emptied again after the start-screen spawns, so none of those
            // preview enemies stays in play.
            enemies.Clear();
            enemiesbottomlayer.Clear();
            if (editmode)
            {
                SetEnemyQueuePortalStatus();
            }
            if (!editmode)
            {
                // If the level gave no separate hard-mode weapon list, hard mode plays with a copy
                // of the normal list.
                if (availableweaponsotherdifficulty == null)
                {
                    availableweaponsotherdifficulty = new int[availableweapons.Length];
                    Array.Copy(availableweapons, availableweaponsotherdifficulty, availableweapons.Length);
                }

                if (hardmode)
                {
                    availableweapons = availableweaponsotherdifficulty;
                }
            }

            // With any of these cheats, the start screen shows only weapon -1 and no bonus
            // weapons.
            if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo) || Cheats.Active(Cheat.KungFu))
            {
                missionStartScreen = new MissionStartScreen(font, rand, new int[] { -1 },
                    new string[] { }, 1, startscreenenemies, missionstartuisolated);
            }
            else
            {
                missionStartScreen = new MissionStartScreen(font, rand, availableweapons,
                    GetBonusWeapons(FindLevelData(textfilepath, GetLevelID(textfilepath, true), true, currentCharacter)),
                    1, startscreenenemies, missionstartuisolated);
            }
            // The bonus weapon lists are read from the start screen only after it is built, and
            // stored for replay setup.
            input.replayinitializationdata.bonusweaponlist = missionStartScreen.bonusweaponlist;
            input.replayinitializationdata.bonusweaponlistsub = missionStartScreen.bonusweaponlistsubunlocks;
            missionStartScreen.enemytexture = enemytexture;
            missionStartScreen.shottexture = shotgraphics;
            // On this level the start screen is closed at once and the UI is turned off.
            if (IsLevel(mission, "WhenSavantGetsBored"))
            {
                missionStartScreen.End();
                disableui = true;
            }

            // Terrain map updates
            terrainmapupdates = new List<Vector2>[(int)Math.Ceiling((float)playwidth / screenwidth)];
            // One update list is kept per screen-width slice of the level: playwidth = 1700 with
            // screenwidth = 800 gives ceil(2.125) = 3 lists.
            for (int i = 0; i < terrainmapupdates.Length; i++)
            {
                terrainmapupdates[i] = new List<Vector2>();
            }
            // The list is recreated, discarding any columns SetTerrainGeneratorMode queued
            // earlier.
            terrainmapupdatescolumns = new List<int>();

            // Create a list of enemies that will be removed from the enemy queue after Konthets
            // have been instantiated.
            var konthetenemylistremoval = new List<EnemyQueue>();

            // Copy the enemies from the enemy queue to another list before the updating occurs
            // where any enemies that will be instantiated will be removed.
            var templist = new List<EnemyQueue>(enemyqueue.Count());
            for (int i = 0; i < enemyqueue.Count(); i++)
            {
                templist.Add(enemyqueue[i]);
            }

            if (!editmode)
            {
                SetEnemyQueuePortalStatus();
                // Iterating backward keeps RemoveAt from skipping entries. An Update() that
                // returns true removes the entry, and Konthets whose enemytype is 1 are kept aside
                // for linking.
                for (int i = enemyqueue.Count() - 1; i >= 0; i--)
                {
                    if (enemyqueue[i].Update())
                    {
                        if (enemyqueue[i].enemy is Konthet && enemyqueue[i].enemy.enemytype == 1)
                        {
                            konthetenemylistremoval.Add(enemyqueue[i]);
                        }
                        enemyqueue.RemoveAt(i);
                    }
                }
            }

            // Link the Konthets to the enemies they protect.
            foreach (EnemyQueue k in konthetenemylistremoval)
            {
                // A Konthet is enabled only if the enemy it protects is in the enemies list and is
                // neither dead nor marked for deletion; otherwise it is disabled.
                if (k.konthetprotecting != null && k.konthetprotecting.enemy != null)
                {
                    ((Konthet)k.enemy).disabled = false;
                    if (enemies.Contains(k.konthetprotecting.enemy) &&
                        !k.konthetprotecting.enemy.dead &&
                        !k.konthetprotecting.enemy.delete)
                    {
                        ((Konthet)k.enemy).SetEnemyToProtect(k.konthetprotecting.enemy);
                    }
                    else
                    {
                        ((Konthet)k.enemy).disabled = true;
                    }
                }
                else if (k.enemy != null)
                {
                    ((Konthet)k.enemy).disabled = true;
                }
            }

            player.invincibilityframes = 0;
            // The camera centers on the player and is then clamped to the range from -playwidth +
            // screenwidth up to 0. With playwidth 2000, screenwidth 800 and player X 1800, it
            // moves -1400, clamps to -1200, and cameramove becomes -1200.
            float diff = player.position.X - screenwidth / 2;
            cameramove = -(int)diff; // Camera starts on player
            if (!inDatabase)
            {
                int oldcamera = camera;
                camera += cameramove;
                if (camera > 0)
                {
                    camera = 0;
                }
                if (camera < -playwidth + screenwidth)
                {
                    camera = -playwidth + screenwidth;
                }
                cameramove = camera - oldcamera;
                cameraunlimited += cameramove;
                // The second camera scrolls the background by cameramove times the scroll speed
                // and wraps by screenwidth.
                camera2 += cameramove * GetBGScrollSpeed();
                camera2 = (camera2 + screenwidth) % screenwidth;
                player.SetSpawnPosition(player.position);
            }

            if (editmode)
            {
                // In the editor, any non-empty "BO" value marks a boss level.
                bosslevel = ReadTextFile("BO", "") != "";
                editpos = player.position;
                editposlastframe = player.position;
                editpaused = true;
                currenteditmenu = "";
                editmenu = 0;
                edittype = EditType.Terrain;
                editpage = 0;
                // Index 5 is read for the upgrade option, so editoptionslength[1] must be at least
                // 6. The selected preview enemy is spawned inert and is flagged for immediate
                // deletion.
                editmenuoptions = new int[editoptionslength[1]];
                editmenuoptions[1] = -1;
                editmenuoptions[2] = 4;
                editgrabbing = false;
                movetime = 0;
                SetBackgroundTex();
                visualoptions2 = new string[visualoptions.Length];
                infoalpha = 1;
                infoalphatarget = 1;
                Enemy.nextversion = 0;
                Enemy.nextupgrade = editmenuoptions[5];
                currentlyselected = Enemy.SpawnAuto(
                    enemytypes[editmenuoptions[0]],
                    enemysubtypes[editmenuoptions[0]], 0);
                currentlyselected.donothing = true;
                currentlyselected.deleteimmediately = true;
                editcursoranim = 0;
                createland = true;
                groundmode = 0;
                gridsize = 0;
                oldcursorpositions = new List<Vector2>();
                missionStartScreen.End();
                enemyselectversion = 0;
                enemyselectmenucamera = 0;
                enemyselectmenuopen = false;
                enemyselectversionmenuopen = false;
                // A queue with more than one entry marks the level as modified.
                if (enemyqueue.Count() > 1)
                {
                    modified = true;
                }
            }
            else
            {
                editpaused = false;
                if (training && Training.gameEndCutscene)
                {
                    Sound.MusicFade(500);
                }
                else if (training && !Training.gameEndCutscene)
                {
                    // The training track starts only when it is not already playing.
                    if (Sound.currentsong != 0 || musictrack != 1)
                    {
                        Sound.MusicPlay(0, 2, 120, false, 120);
                    }
                }
                else if (!inDatabase)
                {
                    if (IsLevel(mission, "GuardedRuins"))
                    {
                        Sound.MusicPlay(4, 3, 120, false, 120, 0.5f);
                    }
                    else if (IsLevel(mission, "Bioweapon") && hardmode && mission != lastmission)
                    {
                        Sound.MusicPlay(0, 1, 120, false, 120, 0);
                    }
                    else if (GetWorldNum(mission, true) == 1 && hardmode)
                    {
                        Sound.MusicPlay(5, 3, 120, false, 120);
                    }
                    else if (nextmusic < 0)
                    {
                        // With no track chosen, music fades only when moving to a different
                        // mission that is not superpopper and has no preloaded sound.
                        if (mission != lastmission && (!IsLevel(mission, "superpopper") &&
                            !Sound.preloaded))
                        {
                            Sound.MusicFade(120);
                        }
                    }
                    else
                    {
                        // In hard mode, track 3 variation 1 is raised to variation 2.
                        if (nextmusic == 3 && nextmusicvariation == 1 && hardmode)
                        {
                            nextmusicvariation++;
                        }
                        Sound.MusicPlay(nextmusic, nextmusicvariation, 120, false, 120);
                    }
                }
                // Any spawned boss makes this a boss level, and the first one found fills health
                // bar slot 0. Bosses are never counted as targets.
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i].isBoss)
                    {
                        if (!bosslevel)
                        {
                            bosslevel = true;
                            Enemy.healthbardisplay[0] = enemies[i];
                        }
                        enemies[i].isTarget = false;
                    }
                }
                // Outside boss levels, or when the last boss is a Maszylg or Exchikkalibur, the
                // total is recounted. It is the queued count minus spawned enemies that are dead,
                // shadow metal or excluded from the counter, minus still-queued invincible
                // entries. Otherwise one is added, counting the boss.
                if (!bosslevel || (bosses.Count() > 0 &&
                    (bosses[bosses.Count() - 1] is Maszylg ||
                    bosses[bosses.Count() - 1] is Exchikkalibur)))
                {
                    totalenemies = queuedenemies;
                    totalenemies = totalenemies - enemies.Count(p => p.noaddtoenemycounter ||
                        p.dead || p.shadowmetal);
                    totalenemies = totalenemies -
                        enemyqueue.Count(p => p.invincible);
                }
                else if (bosslevel)
                {
                    totalenemies++;
                }
            }
            levelresizing = false;
            waterlevelsetting = false;
            levelwidth = playwidth;
            levelheight = playheight;
            rightclickmenuactive = false;
            metalblocklocking = null;
            featuretype = 0; // Terrain
            errormessagetime = 0;
            savemessagetime = 0;
            cameracenterx = 0;
            cameracentery = 0;
            // The hard-mode theme is applied after the background choice so that it is applied to
            // the chosen background.
            if (hardmode)
            {
                ApplyHardModeTheme();
            }

            if (IsLevel(mission, "exgal"))
            {
                bokihouse = Content.Load<Texture2D>("bokihouse");
            }

            // In play, the water cheat sets the extreme opposite to NoWater (0, or playheight - 1
            // when flipped) and overrides those options.
            if (!editmode && !inDatabase && Cheats.Active(Cheat.Water))
            {
                if (IsWaterFlippedVertically())
                {
                    waterlevel = playheight - 1;
                }
                else
                {
                    waterlevel = 0;
                }
                waterIsLava = false;
            }

            if (!hardmode && !editmode && hardoptions.Contains("NoWaterN"))
            {
                waterIsLava = false;
            }

            // Acid objects are first merged into specialobjects so the undo replay sees them.
            // Lava-type objects are then moved back out.
            if (loadcustomtiles && undodata.Count() > 0)
            {
                // Set acids to special objects
                for (int i = 0; i < specialobjectsacid.Count(); i++)
                {
                    specialobjects.Add(specialobjectsacid[i]);
                }
                specialobjectsacid.Clear();

                // Land
                int templand = undodata.Count() - 1;
                // Land is restored from the newest slot that is non-null and has a type other than
                // 0.
                while (templand >= 0 && (undodata[templand] == null || undodata[templand].type == 0))
                {
                    templand--;
                }
                if (templand >= 0)
                {
                    undodata[templand].UpdateLand(true);
                }

                // Enemies
                int tempenemy = undodata.Count() - 1;
                // Enemies are restored from the newest slot that is non-null and has a type other
                // than 1.
                while (tempenemy >= 0 && (undodata[tempenemy] == null || undodata[tempenemy].type == 1))
                {
                    tempenemy--;
                }
                if (tempenemy >= 0)
                {
                    undodata[tempenemy].UpdateEnemies(true);
                }

                // Special objects
                for (int i = specialobjects.Count() - 1; i >= 0; i--)
                {
                    if (specialobjects[i].type == (int)SpecialTile.Type.Lava)
                    {
                        specialobjectsacid.Add(specialobjects[i]);
                        specialobjects.RemoveAt(i);
                    }
                }
            }
            else if (editmode)
            {
                // Update the previous level data to the undo stack.
                numberofundos--;
                // The undo counter is lowered first, and then the loaded enemy queue (as a copy)
                // and the special objects are recorded as an undo entry of type 2.
                UpdateUndoList(2, new List<EnemyQueue>(enemyqueue), new List<Vector3>(), new List<Vector2>(), false, specialobjects);
            }

            return true;
        }
        /// <summary>
        /// Finds, for each background slot, the position in effecttextureorder whose texture is the
        /// current background texture (compared by reference). The search has no bound, so each
        /// texture must be present in the order.
        /// </summary>
        public void SetBackgroundTex()
        {
            bg.editbgtexture1 = 0;
            while (effecttextures1[effecttextureorder[bg.editbgtexture1]] != bg.backgroundtex1)
            {
                bg.editbgtexture1++;
            }

            bg.editbgtexture2 = 0;
            while (effecttextures2[effecttextureorder[bg.editbgtexture2]] != bg.backgroundtex2)
            {
                bg.editbgtexture2++;
            }
        }

        #endregion
    }
}
