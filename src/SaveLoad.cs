/*
 * Saves game settings, input bindings, statistics and progress to a versioned binary file, and
 * moves level packs in and out of zip archives. Save writes a fixed-order header and then sections
 * that each begin with a tag byte. Load reads the header, converts older layouts according to the
 * stored version byte, and then reads tagged sections until the stream ends. If parsing fails,
 * Load falls back to the backup copy that Save keeps. Zip export and import each run on their own
 * STA thread, gated by the shared savingFile flag, and report through the static message fields.
 * Helper methods rewrite the TAG, AR and VE lines of level text files and read back the lock
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    /// <summary>
    /// Save and Load work on the instance and keep their retry counter there. The static members
    /// serve the level-pack dialogs and the text rewriting, and share state through static fields
    /// because the worker threads take no arguments.
    /// </summary>
    public class SaveLoad
    {
        /// <summary>
        /// Written as the first byte of every save. Load compares the byte it reads against
        /// thresholds such as 3, 4 or 30 to choose which older layouts and corrections apply, so
        /// raising this value only has an effect together with a matching check in Load.
        /// </summary>
        private byte currentsaveversion = 31;
        /// <summary>
        /// Counts failed Save attempts. It rises by one per failure, Save rethrows once it reaches
        /// 10, and it is reset to 0 when a call returns normally.
        /// </summary>
        private int numrecursions = 0;

        /// <summary>
        /// Busy flag shared by the zip export and import. Each entry point returns at once while it
        /// is true, and each worker thread clears it when it finishes, so a second request made
        /// while one is running is ignored.
        /// </summary>
        public static bool savingFile = false;
        /// <summary>
        /// Owner window for the dialogs and message boxes shown from the worker threads.
        /// </summary>
        public static WindowHandle windowhandle;
        /// <summary>
        /// Level paths without extension, handed from SaveZipFile to its thread. Each one stands
        /// for a .txt file and a .png file.
        /// </summary>
        private static string[] textfilepaths;
        /// <summary>
        /// Text placed in the TAG line of each exported level. An empty string skips the rewrite.
        /// </summary>
        private static string tag;
        /// <summary>
        /// When true, exported entries are renamed to the pack name plus a four-digit level number.
        /// </summary>
        public static bool autorename = false;
        private static Thread savefilethread;
        /// <summary>
        /// message and messagecolor are set together with Main.saveconfirmationtimer when an export
        /// or import ends. submessage is cleared at each start and filled only after a successful
        /// export.
        /// </summary>
        public static Color messagecolor;
        public static string message;
        public static string submessage = "";

        /// <summary>
        /// Writes the whole save to a .part file and then copies it over the real file, so the real
        /// file is replaced only after every field has been written. The existing save is first
        /// copied to the -backup name, which Load uses when the main file cannot be parsed. On any
        /// exception it sleeps 100 ms and calls itself again. Failures one to nine raise
        /// numrecursions to 1..9 and retry; the tenth failed attempt makes it 10 and rethrows.
        /// </summary>
        public void Save(Input input)
        {
            try
            {
                // Both names carry Main.version, so each game version writes its own file, and
                // Load searches downward from Main.version for the newest one present. The paths
                // start with a backslash because they are appended directly to Main.datapath.
                string path = "\\kittysave-" + Main.version + ".sav";
                string backuppath = "\\kittysave-" + Main.version + "-backup.sav";
                // Keeps the previous save as the backup before anything is written. A failure
                // after this point leaves the old main file untouched, since only the .part file
                // is being written.
                if (File.Exists(Main.datapath + path))
                    File.Copy(Main.datapath + path, Main.datapath + backuppath, true);
                // FileMode.Create truncates any .part file left behind by an earlier failed
                // attempt.
                FileStream filestream = new FileStream(Main.datapath + path + ".part", FileMode.Create);
                BinaryWriter savefile = new BinaryWriter(filestream);
                // From here to the WeaponGrid.used flags, the header has no tags. Load reads it by
                // position in exactly this order, so any change of type or order here must be
                // mirrored there.
                savefile.Write(currentsaveversion);
                savefile.Write(input.controlscheme);
                savefile.Write((byte)Main.graphicmode);
                savefile.Write((short)input.pickuptype);
                savefile.Write(input.autoswitch);
                savefile.Write(Sound.musicvolume);
                savefile.Write(Sound.soundvolume);
                savefile.Write(Main.warningsound);
                // Load reads this slot into weapongridboki.viewkills and then overwrites viewkills
                // with true, so the value written here only keeps the layout aligned.
                savefile.Write(false);
                // Keyboard bindings are written as Int16 and controller bindings as Int32. Load
                // reads the controller arrays using the keyboard arrays' lengths, so each matching
                // pair must stay equal in length.
                for (int i = 0; i < input.keyarray.Length; i++)
                    savefile.Write(Convert.ToInt16(input.keyarray[i]));
                for (int i = 0; i < input.shotarray.Length; i++)
                    savefile.Write(Convert.ToInt16(input.shotarray[i]));
                for (int i = 0; i < input.keyarray2.Length; i++)
                    savefile.Write(Convert.ToInt16(input.keyarray2[i]));
                for (int i = 0; i < input.X360keyarray.Length; i++)
                    savefile.Write(Convert.ToInt32(input.X360keyarray[i]));
                for (int i = 0; i < input.X360shotarray.Length; i++)
                    savefile.Write(Convert.ToInt32(input.X360shotarray[i]));
                for (int i = 0; i < input.X360keyarray2.Length; i++)
                    savefile.Write(Convert.ToInt32(input.X360keyarray2[i]));

                // Each grid is stored as 30 single-weapon values followed by one value per weapon
                // pair and one per weapon triple. The condition keeps a<b with c==-1 (pairs) and
                // a<b<c (triples). With numweapons at 4 that gives 6 pairs and 4 triples, so 10
                // values. Load repeats the same loops and condition, so Main.numweapons must be
                // the same when writing and reading.
                for (int i = 0; i < 30; i++)
                    savefile.Write(Main.weapongridboki.GetUses(new int[] { i }));
                for (int a = 0; a < Main.numweapons; a++)
                    for (int b = 0; b < Main.numweapons; b++)
                        for (int c = -1; c < Main.numweapons; c++)
                            if ((a < b && b < c) || (c == -1 && a < b))
                                savefile.Write(Main.weapongridboki.GetUses(new int[] { a, b, c }));
                for (int i = 0; i < 30; i++)
                    savefile.Write(Main.weapongridboki.GetKills(new int[] { i }));
                for (int a = 0; a < Main.numweapons; a++)
                    for (int b = 0; b < Main.numweapons; b++)
                        for (int c = -1; c < Main.numweapons; c++)
                            if ((a < b && b < c) || (c == -1 && a < b))
                                savefile.Write(Main.weapongridboki.GetKills(new int[] { a, b, c }));

                // The second grid follows in the same layout: uses first, then kills.
                for (int i = 0; i < 30; i++)
                    savefile.Write(Main.weapongridsavant.GetUses(new int[] { i }));
                for (int a = 0; a < Main.numweapons; a++)
                    for (int b = 0; b < Main.numweapons; b++)
                        for (int c = -1; c < Main.numweapons; c++)
                            if ((a < b && b < c) || (c == -1 && a < b))
                                savefile.Write(Main.weapongridsavant.GetUses(new int[] { a, b, c }));
                for (int i = 0; i < 30; i++)
                    savefile.Write(Main.weapongridsavant.GetKills(new int[] { i }));
                for (int a = 0; a < Main.numweapons; a++)
                    for (int b = 0; b < Main.numweapons; b++)
                        for (int c = -1; c < Main.numweapons; c++)
                            if ((a < b && b < c) || (c == -1 && a < b))
                                savefile.Write(Main.weapongridsavant.GetKills(new int[] { a, b, c }));

                savefile.Write(Main.weaponbar.displaytype);
                savefile.Write(Main.weaponbar.position.X);
                savefile.Write(Main.weaponbar.position.Y);
                savefile.Write(Main.weaponbar.scale);
                // Totals for each grid. Load skips the two Int32 totals per grid written here and
                // rebuilds them with the Recalculate calls.
                savefile.Write(Main.weapongridboki.totalshots);
                savefile.Write(Main.weapongridboki.totalkills);
                savefile.Write(Main.weapongridboki.totalweaponsused);
                savefile.Write(Main.weapongridboki.totalweaponskill);
                savefile.Write(Main.weapongridsavant.totalshots);
                savefile.Write(Main.weapongridsavant.totalkills);
                savefile.Write(Main.weapongridsavant.totalweaponsused);
                savefile.Write(Main.weapongridsavant.totalweaponskill);
                savefile.Write(Scoring.highestwavenormal);
                savefile.Write(Scoring.totalwavesnormal);
                savefile.Write(Scoring.endlesshighscorenormalboki);
                savefile.Write(Scoring.playerdamage);
                savefile.Write(Scoring.enemydamage);
                savefile.Write(Scoring.deaths);
                // Playtime is written as the parts returned by ToArray. Load reads back exactly
                // six Int32 parts, so the array must hold six for the fields after it to line up.
                // The same applies to the four Scoring timers in tag 14.
                int[] timerparts = Main.playtime.ToArray();
                for (int i = 0; i < timerparts.Length; i++)
                    savefile.Write(timerparts[i]);
                // Eleven flags. They end the positional header, and every byte after them begins a
                // tagged section.
                for (int i = 0; i < 11; i++)
                    savefile.Write(WeaponGrid.used[i]);

                // Tagged sections start here. Each is a tag byte followed by a payload whose shape
                // Load knows from the tag alone. No per-section length is stored, so a tag Load
                // does not recognise would leave its payload to be read as further tags. Tags may
                // repeat; tag 9 appears once per level.
                savefile.Write((byte)0);
                // Load writes values into Achievements.nums by index up to this count and caps
                // each one at Achievements.maxnums.
                savefile.Write((byte)Achievements.nums.Length);
                for (int i = 0; i < Achievements.nums.Length; i++)
                    savefile.Write(Achievements.nums[i]);

                // One tag-9 section per stored level. It holds the name, the normal and hard
                // values, and then two six-part timers read with Get(0) to Get(5).
                foreach (KeyValuePair<string, Main.LevelSaveData> levelsave in Main.levelsaves)
                {
                    savefile.Write((byte)9);
                    savefile.Write(levelsave.Key);
                    savefile.Write(levelsave.Value.score);
                    savefile.Write(levelsave.Value.scoreH);
                    savefile.Write(levelsave.Value.kills);
                    savefile.Write(levelsave.Value.killsH);
                    savefile.Write(levelsave.Value.killmax);
                    savefile.Write(levelsave.Value.killmaxH);
                    savefile.Write(levelsave.Value.damage);
                    savefile.Write(levelsave.Value.damageH);
                    savefile.Write(levelsave.Value.time.Get(0));
                    savefile.Write(levelsave.Value.time.Get(1));
                    savefile.Write(levelsave.Value.time.Get(2));
                    savefile.Write(levelsave.Value.time.Get(3));
                    savefile.Write(levelsave.Value.time.Get(4));
                    savefile.Write(levelsave.Value.time.Get(5));
                    savefile.Write(levelsave.Value.timeH.Get(0));
                    savefile.Write(levelsave.Value.timeH.Get(1));
                    savefile.Write(levelsave.Value.timeH.Get(2));
                    savefile.Write(levelsave.Value.timeH.Get(3));
                    savefile.Write(levelsave.Value.timeH.Get(4));
                    savefile.Write(levelsave.Value.timeH.Get(5));
                }

                // No count is written. Load reads one bool per element of its own groundtexunlock
                // array, so the array length must match between writer and reader.
                savefile.Write((byte)2);
                for (int i = 0; i < Main.groundtexunlock.Length; i++)
                    savefile.Write(Main.groundtexunlock[i]);

                savefile.Write((byte)3);
                // Tags 0, 3, 8 and 30 store their counts as one byte, matching ReadByte in Load.
                // The other counted sections use an Int32 count.
                savefile.Write((byte)Gallery.viewedpictures.Count());
                for (int i = 0; i < Gallery.viewedpictures.Count(); i++)
                    savefile.Write(Gallery.viewedpictures[i]);

                savefile.Write((byte)4);
                savefile.Write(Scoring.timesplayed);
                savefile.Write(Scoring.maxcombo);
                savefile.Write(Scoring.endlessplayed);
                savefile.Write(Scoring.missionsplayed);
                savefile.Write(Main.numcustomlevels);

                // Three lists of vectors whose components are truncated to int. Each list starts
                // with its Int32 count, and Load passes them to AddEnemyKill, SetEnemyViewed and
                // AddEnemyDeath in this order.
                savefile.Write((byte)5);
                savefile.Write(EnemyInfo.enemykills.Count());
                for (int i = 0; i < EnemyInfo.enemykills.Count(); i++)
                {
                    savefile.Write((int)EnemyInfo.enemykills[i].X);
                    savefile.Write((int)EnemyInfo.enemykills[i].Y);
                    savefile.Write((int)EnemyInfo.enemykills[i].Z);
                }
                savefile.Write(EnemyInfo.enemyviewed.Count());
                for (int i = 0; i < EnemyInfo.enemyviewed.Count(); i++)
                {
                    savefile.Write((int)EnemyInfo.enemyviewed[i].X);
                    savefile.Write((int)EnemyInfo.enemyviewed[i].Y);
                }
                savefile.Write(EnemyInfo.enemykilledby.Count());
                for (int i = 0; i < EnemyInfo.enemykilledby.Count(); i++)
                {
                    savefile.Write((int)EnemyInfo.enemykilledby[i].X);
                    savefile.Write((int)EnemyInfo.enemykilledby[i].Y);
                    savefile.Write((int)EnemyInfo.enemykilledby[i].Z);
                }

                savefile.Write((byte)6);
                savefile.Write(Startscreen.selection);

                // Version triples. Load passes the third value as the last argument of
                // AddEnemyKill and passes 0 as its third argument.
                savefile.Write((byte)7);
                savefile.Write(EnemyInfo.enemyversions.Count());
                for (int i = 0; i < EnemyInfo.enemyversions.Count(); i++)
                {
                    savefile.Write((int)EnemyInfo.enemyversions[i].X);
                    savefile.Write((int)EnemyInfo.enemyversions[i].Y);
                    savefile.Write((int)EnemyInfo.enemyversions[i].Z);
                }

                savefile.Write((byte)8);
                savefile.Write((byte)Cheats.viewedcheats.Count());
                for (int i = 0; i < Cheats.viewedcheats.Count(); i++)
                    savefile.Write(Cheats.viewedcheats[i]);

                // The second grid's deltakills comes last, because Load reads it only for files
                // from version 4 on.
                savefile.Write((byte)10);
                savefile.Write(Scoring.maxmultiplier);
                savefile.Write(Scoring.shotsblocked);
                savefile.Write(Scoring.shotsperfectblocked);
                savefile.Write(Scoring.totalexplosions);
                savefile.Write(Main.weapongridboki.deltakills);
                savefile.Write(Main.weapongridsavant.deltakills);

                savefile.Write((byte)11);
                savefile.Write(input.commanddodge);

                // A cheat is written by its column-0 name only if its info column 3 is "1" and it
                // is enabled. The empty string written next ends the list, so a cheat name must
                // not be empty.
                savefile.Write((byte)12);
                for (int i = 0; i < Cheats.info.GetLength(0); i++)
                    if (Cheats.info[i, 3] == "1" && Cheats.enabled[i])
                        savefile.Write(Cheats.info[i, 0]);
                savefile.Write("");
                savefile.Write((byte)13);
                savefile.Write(Main.watchedpiracymessage);

                savefile.Write((byte)14);
                savefile.Write(Scoring.mostenemieshitbyhat);
                savefile.Write(Scoring.penguinskicked);
                // Reuses timerparts for four Scoring timers written one after another. Load
                // rebuilds each timer from six Int32 parts.
                timerparts = Scoring.virstime.ToArray();
                for (int i = 0; i < timerparts.Length; i++)
                    savefile.Write(timerparts[i]);
                timerparts = Scoring.dengrahxtime.ToArray();
                for (int i = 0; i < timerparts.Length; i++)
                    savefile.Write(timerparts[i]);
                timerparts = Scoring.inensitime.ToArray();
                for (int i = 0; i < timerparts.Length; i++)
                    savefile.Write(timerparts[i]);
                timerparts = Scoring.vopilatime.ToArray();
                for (int i = 0; i < timerparts.Length; i++)
                    savefile.Write(timerparts[i]);

                // Resolution, vsync and timestep are stored as Int32 and cast back to their enums
                // in Load.
                savefile.Write((byte)15);
                savefile.Write(Main.resolution);
                savefile.Write((int)Main.vsync);
                savefile.Write((int)Main.timestep);

                // Cape and clothing settings. Load reads the third cape colour and lightness only
                // for files from version 6 on.
                savefile.Write((byte)16);
                savefile.Write(input.bokicapecoloron);
                savefile.Write(input.bokicapecolor1);
                savefile.Write(input.bokicapecolor2);
                savefile.Write(input.bokicapecolor3);
                savefile.Write(input.bokicapelightness1);
                savefile.Write(input.bokicapelightness2);
                savefile.Write(input.bokicapelightness3);
                // Stores the graphic value at the clothes index, not the index itself. Load looks
                // that value up in Input.savantshirtgraphics to recover the index and falls back
                // to 0 if the value is no longer listed.
                savefile.Write(Input.savantshirtgraphics[input.savantclothestype]);
                savefile.Write(input.savantclothescolor);
                savefile.Write((int)input.savanttrailcolor);
                savefile.Write(input.savantclothesinvert);

                // Load skips names it already holds, so loading again adds no duplicates.
                savefile.Write((byte)17);
                savefile.Write(EnemyInfo.encyclopediaviewed.Count());
                for (int i = 0; i < EnemyInfo.encyclopediaviewed.Count(); i++)
                    savefile.Write(EnemyInfo.encyclopediaviewed[i]);

                savefile.Write((byte)18);
                savefile.Write(Scoring.highestwaverandom);
                savefile.Write(Scoring.totalwavesrandom);
                savefile.Write(Scoring.endlesshighscorerandomboki);

                savefile.Write((byte)19);
                savefile.Write(Scoring.endlesshighscorenormalsavant);
                savefile.Write(Scoring.endlesshighscorerandomsavant);

                savefile.Write((byte)20);
                savefile.Write(Main.watchedplugmessage);

                savefile.Write((byte)21);
                savefile.Write((byte)Main.contrastmode);

                savefile.Write((byte)22);
                savefile.Write((byte)input.pickupauto);

                // An Int32 count followed by the viewed strings, which Load appends to
                // AskBoki.viewed.
                savefile.Write((byte)24);
                savefile.Write(AskBoki.viewed.Count());
                for (int i = 0; i < AskBoki.viewed.Count(); i++)
                    savefile.Write(AskBoki.viewed[i]);

                // Null exits are written as empty strings because BinaryWriter.Write(string) does
                // not accept null.
                savefile.Write((byte)25);
                savefile.Write(Main.lastexits.Length);
                for (int i = 0; i < Main.lastexits.Length; i++)
                    if (Main.lastexits[i] == null)
                        savefile.Write("");
                    else
                        savefile.Write(Main.lastexits[i]);

                savefile.Write((byte)26);
                savefile.Write(Scoring.scoringmode);

                savefile.Write((byte)27);
                // The array length and its values. Load replaces the whole array with them.
                savefile.Write(Downloads.viewednotifications.Length);
                for (int i = 0; i < Downloads.viewednotifications.Length; i++)
                    savefile.Write(Downloads.viewednotifications[i]);

                savefile.Write((byte)28);
                savefile.Write(Scoring.savanttutorialplayed);

                // Load assigns these flags by index into its own newachievement array.
                savefile.Write((byte)29);
                savefile.Write(Main.achievements.newachievement.Length);
                for (int i = 0; i < Main.achievements.newachievement.Length; i++)
                    savefile.Write(Main.achievements.newachievement[i]);

                // Only messages that are not yes/no are saved, and the count uses the same filter
                // so it matches the records written. Each record holds the name, message, texture
                // name, rectangle, background, external flag and two RGB colours; alpha is not
                // stored.
                savefile.Write((byte)30);
                savefile.Write((byte)Main.menumessages.Count(mm => !mm.isYesNo));
                for (int i = 0; i < Main.menumessages.Count(); i++)
                    if (!Main.menumessages[i].isYesNo)
                    {
                        savefile.Write(Main.menumessages[i].name);
                        savefile.Write(Main.menumessages[i].message);
                        savefile.Write(Main.menumessages[i].texturename);
                        savefile.Write(Main.menumessages[i].texturerect.X);
                        savefile.Write(Main.menumessages[i].texturerect.Y);
                        savefile.Write(Main.menumessages[i].texturerect.Width);
                        savefile.Write(Main.menumessages[i].texturerect.Height);
                        savefile.Write(Main.menumessages[i].background);
                        savefile.Write(Main.menumessages[i].externalmessage);
                        savefile.Write(Main.menumessages[i].color1.R);
                        savefile.Write(Main.menumessages[i].color1.G);
                        savefile.Write(Main.menumessages[i].color1.B);
                        savefile.Write(Main.menumessages[i].color2.R);
                        savefile.Write(Main.menumessages[i].color2.G);
                        savefile.Write(Main.menumessages[i].color2.B);
                    }

                savefile.Write((byte)31);
                savefile.Write(Main.usenativeres);

                savefile.Write((byte)32);
                savefile.Write(input.weaponswitchmenu);

                savefile.Write((byte)33);
                savefile.Write(Downloads.dismissedupdates.Count());
                for (int i = 0; i < Downloads.dismissedupdates.Count(); i++)
                    savefile.Write(Downloads.dismissedupdates[i]);

                // Closing the writer flushes it before the copy. The copy then replaces the real
                // save, and the .part file is removed.
                savefile.Close();
                filestream.Close();
                File.Copy(Main.datapath + path + ".part", Main.datapath + path, true);
                File.Delete(Main.datapath + path + ".part");
            }
            catch (Exception e)
            {
                // Retry path: waits 100 ms, then runs Save again from the start, including the
                // backup copy.
                numrecursions++;
                Thread.Sleep(100);
                if (numrecursions < 10)
                    Save(input);
                else
                    throw e;
            }
            // Reached only when no exception leaves this call, either on first success or after a
            // nested retry has returned.
            numrecursions = 0;
        }

        /// <summary>
        /// Reads the newest save whose version is not above Main.version and applies it to input
        /// and to the static game state. It reads the positional header, converts older layouts by
        /// saveversion, then loops over tagged sections. The loop has no exit of its own: it ends
        /// when ReadByte passes the end of the file, and the EndOfStreamException handler treats
        /// that as normal completion. Any other exception switches to the backup file and loads
        /// again. Collections are added to rather than cleared.
        /// </summary>
        public void Load(Input input)
        {
            // Walks down from the current version to the first numbered save that exists. With
            // Main.version at 12 and only kittysave-10.sav present, it checks 12 and 11 and stops
            // at 10. If none exist, savenumber reaches 0 and the unnumbered name is used.
            int savenumber = Main.version;
            while (savenumber > 0 && !File.Exists(Main.datapath + "\\kittysave-" + savenumber + ".sav"))
                savenumber--;
            string path;
            if (savenumber == 0)
                path = @"\kittysave.sav";
            else
                path = "\\kittysave-" + savenumber + ".sav";
            // Inserts before the four-character extension, so "\kittysave-10.sav" becomes
            // "\kittysave-10-backup.sav", the same name Save gives the backup for that version.
            string backuppath = path.Insert(path.Length - 4, "-backup");
            // With no save file nothing is read, and all state keeps its current values.
            if (File.Exists(Main.datapath + path))
            {
                FileStream filestream = new FileStream(Main.datapath + path, FileMode.Open);
                BinaryReader savefile = new BinaryReader(filestream);
                try
                {
                    byte saveversion = savefile.ReadByte();
                    input.controlscheme = savefile.ReadInt16();
                    Main.graphicmode = (Main.GraphicMode)savefile.ReadByte();
                    input.pickuptype = (Input.PickupType)savefile.ReadInt16();
                    // Files before version 5 used other PickupType numbers: 0 and 1 become Shoot,
                    // 2 becomes DShoot and 3 becomes Kick. Any other value stays as cast.
                    if (saveversion < 5)
                    {
                        int oldpickuptype = (int)input.pickuptype;
                        if (oldpickuptype <= 1)
                            input.pickuptype = Input.PickupType.Shoot;
                        if (oldpickuptype == 2)
                            input.pickuptype = Input.PickupType.DShoot;
                        if (oldpickuptype == 3)
                            input.pickuptype = Input.PickupType.Kick;
                    }
                    input.autoswitch = savefile.ReadBoolean();
                    Sound.musicvolume = savefile.ReadSingle();
                    Sound.soundvolume = savefile.ReadSingle();
                    // From version 9 this field is a byte. Earlier files hold a bool, which is
                    // mapped to 1 or 0.
                    if (saveversion >= 9)
                        Main.warningsound = savefile.ReadByte();
                    else
                        Main.warningsound = savefile.ReadBoolean() ? (byte)1 : (byte)0;
                    Main.weapongridboki.viewkills = savefile.ReadBoolean();
                    Main.weapongridboki.viewkills = true;
                    // Files before version 3 held one binding fewer in both the primary and
                    // secondary arrays, so one element less is read here and the opened slot is
                    // filled below. The controller arrays are read with the same counts as the
                    // keyboard arrays.
                    int primarycount = input.keyarray.Length, secondarycount = input.keyarray2.Length;
                    if (saveversion < 3)
                    {
                        primarycount--;
                        secondarycount--;
                    }
                    for (int i = 0; i < primarycount; i++)
                        input.keyarray[i] = (Microsoft.Xna.Framework.Input.Keys)savefile.ReadInt16();
                    for (int i = 0; i < input.shotarray.Length; i++)
                        input.shotarray[i] = (Microsoft.Xna.Framework.Input.Keys)savefile.ReadInt16();
                    for (int i = 0; i < secondarycount; i++)
                        input.keyarray2[i] = (Microsoft.Xna.Framework.Input.Keys)savefile.ReadInt16();
                    for (int i = 0; i < primarycount; i++)
                        input.X360keyarray[i] = (Buttons)savefile.ReadInt32();
                    for (int i = 0; i < input.X360shotarray.Length; i++)
                        input.X360shotarray[i] = (Buttons)savefile.ReadInt32();
                    for (int i = 0; i < secondarycount; i++)
                        input.X360keyarray2[i] = (Buttons)savefile.ReadInt32();
                    // Upgrades bindings from files before version 3. Slots 6..8 of the primary
                    // arrays move up to 7..9, and slots 10..12 of the secondary arrays move up to
                    // 11..13, opening slots 6 and 10. Copying from the top down keeps each value
                    // from being overwritten before it moves.
                    if (saveversion < 3)
                    {
                        input.keyarray[9] = input.keyarray[8];
                        input.keyarray[8] = input.keyarray[7];
                        input.keyarray[7] = input.keyarray[6];
                        input.X360keyarray[9] = input.X360keyarray[8];
                        input.X360keyarray[8] = input.X360keyarray[7];
                        input.X360keyarray[7] = input.X360keyarray[6];
                        input.keyarray2[13] = input.keyarray2[12];
                        input.keyarray2[12] = input.keyarray2[11];
                        input.keyarray2[11] = input.keyarray2[10];
                        input.X360keyarray2[13] = input.X360keyarray2[12];
                        input.X360keyarray2[12] = input.X360keyarray2[11];
                        input.X360keyarray2[11] = input.X360keyarray2[10];
                        // Picks the first key value, starting at 32, that the array does not
                        // already use. The value steps by one and wraps by the number of names in
                        // the Keys enum. The same search fills the secondary slot, and, starting
                        // at 256 over Buttons, the two controller slots.
                        Microsoft.Xna.Framework.Input.Keys newkey = (Microsoft.Xna.Framework.Input.Keys)32;
                        while (input.keyarray.Contains(newkey))
                            newkey = (Microsoft.Xna.Framework.Input.Keys)(((int)newkey + 1) % Enum.GetNames(typeof(Microsoft.Xna.Framework.Input.Keys)).Length);
                        input.keyarray[6] = newkey;
                        newkey = (Microsoft.Xna.Framework.Input.Keys)32;
                        while (input.keyarray2.Contains(newkey))
                            newkey = (Microsoft.Xna.Framework.Input.Keys)(((int)newkey + 1) % Enum.GetNames(typeof(Microsoft.Xna.Framework.Input.Keys)).Length);
                        input.keyarray2[10] = newkey;
                        Buttons newbutton = (Buttons)256;
                        while (input.X360keyarray.Contains(newbutton))
                            newbutton = (Buttons)(((int)newbutton + 1) % Enum.GetNames(typeof(Buttons)).Length);
                        input.X360keyarray[6] = newbutton;
                        newbutton = (Buttons)256;
                        while (input.X360keyarray2.Contains(newbutton))
                            newbutton = (Buttons)(((int)newbutton + 1) % Enum.GetNames(typeof(Buttons)).Length);
                        input.X360keyarray2[10] = newbutton;
                    }
                    // Files before version 4 hold only the first grid, with 20 single values
                    // instead of 30. The second grid keeps whatever it held before the call.
                    if (saveversion < 4)
                    {
                        for (int i = 0; i < 20; i++)
                            Main.weapongridboki.SetUses(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < 20; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridboki.SetUses(new int[] { i, j, k }, savefile.ReadInt32());
                        for (int i = 0; i < 20; i++)
                            Main.weapongridboki.SetKills(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < Main.numweapons; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridboki.SetKills(new int[] { i, j, k }, savefile.ReadInt32());
                    }
                    else
                    {
                        for (int i = 0; i < 30; i++)
                            Main.weapongridboki.SetUses(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < Main.numweapons; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridboki.SetUses(new int[] { i, j, k }, savefile.ReadInt32());
                        for (int i = 0; i < 30; i++)
                            Main.weapongridboki.SetKills(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < Main.numweapons; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridboki.SetKills(new int[] { i, j, k }, savefile.ReadInt32());

                        for (int i = 0; i < 30; i++)
                            Main.weapongridsavant.SetUses(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < Main.numweapons; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridsavant.SetUses(new int[] { i, j, k }, savefile.ReadInt32());
                        for (int i = 0; i < 30; i++)
                            Main.weapongridsavant.SetKills(new int[] { i }, savefile.ReadInt32());
                        for (int i = 0; i < Main.numweapons; i++)
                            for (int j = 0; j < Main.numweapons; j++)
                                for (int k = -1; k < Main.numweapons; k++)
                                    if ((i < j && j < k) || (k == -1 && i < j))
                                        Main.weapongridsavant.SetKills(new int[] { i, j, k }, savefile.ReadInt32());
                    }
                    // For files before version 4, single-weapon slot 12 of the first grid is
                    // cleared after loading.
                    if (saveversion < 4)
                    {
                        Main.weapongridboki.SetKills(new int[] { 12 }, 0);
                        Main.weapongridboki.SetUses(new int[] { 12 }, 0);
                    }
                    // The weapons-used and weapons-kill totals are rebuilt from the grid values
                    // just loaded, which is why the matching Int32 fields further on are read and
                    // thrown away.
                    Main.weapongridboki.RecalculateWeaponsUsed();
                    Main.weapongridboki.RecalculateWeaponsKill();
                    Main.weapongridsavant.RecalculateWeaponsUsed();
                    Main.weapongridsavant.RecalculateWeaponsKill();
                    // Display types 1 and 3 are folded down to 0 and 2, so a stored 3 loads as 2.
                    Main.weaponbar.displaytype = savefile.ReadInt32();
                    if (Main.weaponbar.displaytype == 1 || Main.weaponbar.displaytype == 3)
                        Main.weaponbar.displaytype--;
                    Main.weaponbar.position.X = savefile.ReadSingle();
                    Main.weaponbar.position.Y = savefile.ReadSingle();
                    Main.weaponbar.scale = savefile.ReadSingle();
                    // The two discarded Int32 reads per grid skip the stored totalweaponsused and
                    // totalweaponskill. Files before version 4 hold only the first grid's totals.
                    if (saveversion < 4)
                    {
                        Main.weapongridboki.totalshots = savefile.ReadUInt64();
                        Main.weapongridboki.totalkills = savefile.ReadUInt64();
                        savefile.ReadInt32();
                        savefile.ReadInt32();
                    }
                    else
                    {
                        Main.weapongridboki.totalshots = savefile.ReadUInt64();
                        Main.weapongridboki.totalkills = savefile.ReadUInt64();
                        savefile.ReadInt32();
                        savefile.ReadInt32();
                        Main.weapongridsavant.totalshots = savefile.ReadUInt64();
                        Main.weapongridsavant.totalkills = savefile.ReadUInt64();
                        savefile.ReadInt32();
                        savefile.ReadInt32();
                    }
                    Scoring.highestwavenormal = savefile.ReadInt64();
                    // Before version 2, the stored highest normal wave is replaced by 1. It is
                    // still read first so the following fields stay in position.
                    if (saveversion < 2)
                        Scoring.highestwavenormal = 1;
                    Scoring.totalwavesnormal = savefile.ReadInt64();
                    Scoring.endlesshighscorenormalboki = savefile.ReadInt64();
                    Scoring.playerdamage = savefile.ReadInt64();
                    Scoring.enemydamage = savefile.ReadInt64();
                    Scoring.deaths = savefile.ReadInt64();
                    // Six Int32 parts rebuild the playtime Timer.
                    int[] playtimeparts = new int[6];
                    for (int i = 0; i < playtimeparts.Length; i++)
                        playtimeparts[i] = savefile.ReadInt32();
                    Main.playtime = new Timer(playtimeparts);
                    for (int i = 0; i < 11; i++)
                        WeaponGrid.used[i] = savefile.ReadBoolean();

                    // Level-name lists for resets, built once from the version and used by every
                    // tag-9 section below.
                    List<string> resetlevels = GetResetLevels(saveversion);
                    List<string> resetlevelshard = GetResetLevelsHard(saveversion);
                    List<string> resetlevelshardfull = GetResetLevelsHardFull(saveversion);

                    // Each pass reads one tag byte, and the matching branch consumes its payload.
                    // A tag with no branch consumes only its tag byte. The loop is left only
                    // through an exception.
                    while (true)
                    {
                        byte saveentry = savefile.ReadByte();
                        if (saveentry == 0)
                        {
                            // Reads as many values as the file recorded and caps each at
                            // Achievements.maxnums. The index runs over Achievements.nums, so the
                            // stored count must not exceed its length. Entries 28 and 43 are
                            // zeroed for files before versions 1 and 28 respectively.
                            byte len = savefile.ReadByte();
                            for (int i = 0; i < len; i++)
                            {
                                Achievements.nums[i] = savefile.ReadInt32();
                                if (Achievements.nums[i] > Achievements.maxnums[i])
                                    Achievements.nums[i] = Achievements.maxnums[i];
                            }
                            if (saveversion < 1)
                                Achievements.nums[28] = 0;
                            if (saveversion < 28)
                                Achievements.nums[43] = 0;
                        }
                        // Tag 1 holds a level with only normal values and one six-part timer.
                        // Compared with tag 9, the hard score and hard kills are 0, killmax fills
                        // both kill-max positions, the hard timer is empty and the hard damage
                        // position gets -1.
                        if (saveentry == 1)
                        {
                            string name = savefile.ReadString();
                            int score = savefile.ReadInt32();
                            int kills = savefile.ReadInt32();
                            int killmax = savefile.ReadInt32();
                            int damage = savefile.ReadInt32();
                            int[] timeparts = new int[6];
                            for (int i = 0; i < 6; i++)
                                timeparts[i] = savefile.ReadInt32();
                            new Main.LevelSaveData(name, score, 0, 0, new Timer(timeparts), new Timer(), new Timer(), killmax, killmax, kills, 0, damage, -1, true);
                        }
                        // Only true values are applied, so the file never clears an unlock that is
                        // already set.
                        if (saveentry == 2)
                            for (int i = 0; i < Main.groundtexunlock.Length; i++)
                                if (savefile.ReadBoolean() == true)
                                    Main.groundtexunlock[i] = true;
                        if (saveentry == 3)
                        {
                            // Appended to the list without a duplicate check.
                            byte len = savefile.ReadByte();
                            for (int i = 0; i < len; i++)
                                Gallery.viewedpictures.Add(savefile.ReadString());
                        }
                        if (saveentry == 4)
                        {
                            Scoring.timesplayed = savefile.ReadInt64();
                            Scoring.maxcombo = savefile.ReadInt64();
                            Scoring.endlessplayed = savefile.ReadInt64();
                            Scoring.missionsplayed = savefile.ReadInt64();
                            Main.numcustomlevels = savefile.ReadInt32();
                        }
                        // Three counted lists in the order Save writes them. Method arguments are
                        // evaluated left to right, so file order maps to parameter order.
                        if (saveentry == 5)
                        {
                            int entrycount;
                            entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                EnemyInfo.AddEnemyKill(savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32(), -1);
                            entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                EnemyInfo.SetEnemyViewed(savefile.ReadInt32(), savefile.ReadInt32());
                            entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                EnemyInfo.AddEnemyDeath(savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32(), 0, "");
                        }
                        if (saveentry == 6)
                            Startscreen.selection = savefile.ReadInt32();
                        // The third stored value goes to AddEnemyKill's last parameter, with 0 as
                        // its third.
                        if (saveentry == 7)
                        {
                            int entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                EnemyInfo.AddEnemyKill(savefile.ReadInt32(), savefile.ReadInt32(), 0, savefile.ReadInt32());
                        }
                        if (saveentry == 8)
                        {
                            // Appended to the list without a duplicate check.
                            byte len = savefile.ReadByte();
                            for (int i = 0; i < len; i++)
                                Cheats.viewedcheats.Add(savefile.ReadString());
                        }
                        // One level record per tag 9. Before version 8, a level whose name
                        // contains "/MiasmaMonster" has its hard score divided by 4 with integer
                        // division, so 1003 becomes 250.
                        if (saveentry == 9)
                        {
                            string name = savefile.ReadString();
                            int score = savefile.ReadInt32();
                            int scoreH = savefile.ReadInt32();
                            int kills = savefile.ReadInt32();
                            int killsH = savefile.ReadInt32();
                            int killmax = savefile.ReadInt32();
                            int killmaxH = savefile.ReadInt32();
                            int damage = savefile.ReadInt32();
                            int damageH = savefile.ReadInt32();
                            int[] timeparts = new int[6];
                            for (int i = 0; i < 6; i++)
                                timeparts[i] = savefile.ReadInt32();
                            int[] hardtimeparts = new int[6];
                            for (int i = 0; i < 6; i++)
                                hardtimeparts[i] = savefile.ReadInt32();
                            if (saveversion < 8 && name.IndexOf("/MiasmaMonster") >= 0)
                                scoreH /= 4;
                            // The list checks are substring tests for "/" followed by the listed
                            // name, so a level whose name only begins with a listed name also
                            // matches. Duplicates within a list change nothing, since only a flag
                            // is kept.
                            bool exactmatch = false;
                            for (int i = 0; i < resetlevels.Count(); i++)
                                if (name.IndexOf("/" + resetlevels[i]) >= 0)
                                    exactmatch = true;
                            // If the level is not in the normal reset list, it is kept, and its
                            // hard timer is reset when the level is in a hard list and
                            // AllRemaining(0) is not 0. A match in the full hard list sets the
                            // hard timer to all zeros; a match only in the hard list sets it to
                            // the -2 form.
                            if (!exactmatch)
                            {
                                Main.LevelSaveData levelsave = new Main.LevelSaveData(name, score, scoreH, 0, new Timer(timeparts), new Timer(hardtimeparts), new Timer(), killmax, killmaxH, kills, killsH, damage, damageH, true);

                                exactmatch = false;
                                for (int i = 0; i < resetlevelshard.Count(); i++)
                                    if (name.IndexOf("/" + resetlevelshard[i]) >= 0)
                                        exactmatch = true;
                                bool exactmatchfull = false;
                                for (int i = 0; i < resetlevelshardfull.Count(); i++)
                                    if (name.IndexOf("/" + resetlevelshardfull[i]) >= 0)
                                    {
                                        exactmatch = true;
                                        exactmatchfull = true;
                                    }
                                if (exactmatch && levelsave.timeH.AllRemaining(0) != 0)
                                    if (exactmatchfull)
                                        levelsave.timeH = new Timer(new int[6] { 0, 0, 0, 0, 0, 0 });
                                    else
                                        levelsave.timeH = new Timer(new int[6] { -2, 0, 0, 0, 0, 0 });
                            }
                            else
                            {
                                // If the level is in the normal reset list, scores and kills are
                                // kept, the normal timer takes the -2 form and the hard timer
                                // becomes a fresh Timer.
                                Main.LevelSaveData levelsave = new Main.LevelSaveData(name, score, scoreH, 0, new Timer(timeparts), new Timer(hardtimeparts), new Timer(), killmax, killmaxH, kills, killsH, damage, damageH, true);
                                levelsave.time = new Timer(new int[6] { -2, 0, 0, 0, 0, 0 });
                                levelsave.timeH = new Timer();
                            }
                        }
                        // The second grid's deltakills exists only from version 4 on, matching the
                        // single-grid layout of older files.
                        if (saveentry == 10)
                        {
                            Scoring.maxmultiplier = savefile.ReadSingle();
                            Scoring.shotsblocked = savefile.ReadInt32();
                            Scoring.shotsperfectblocked = savefile.ReadInt32();
                            Scoring.totalexplosions = savefile.ReadUInt64();
                            Main.weapongridboki.deltakills = savefile.ReadUInt64();
                            if (saveversion >= 4)
                                Main.weapongridsavant.deltakills = savefile.ReadUInt64();
                        }
                        if (saveentry == 11)
                            input.commanddodge = savefile.ReadBoolean();
                        // Reads names until the empty string Save writes as a terminator. Each
                        // name enables every cheat whose column 0 equals it, and unknown names are
                        // skipped. Cheats absent from the file keep their current enabled state.
                        if (saveentry == 12)
                        {
                            bool end = false;
                            while (!end)
                            {
                                string cheatname = savefile.ReadString();
                                if (cheatname == "")
                                    end = true;
                                else
                                    for (int i = 0; i < Cheats.info.GetLength(0); i++)
                                        if (Cheats.info[i, 0] == cheatname)
                                            Cheats.enabled[i] = true;
                            }
                        }
                        if (saveentry == 13)
                            Main.watchedpiracymessage = savefile.ReadBoolean();
                        // Before version 7 the hat record is zeroed after reading. Four six-part
                        // timers follow, in the order Save writes them.
                        if (saveentry == 14)
                        {
                            Scoring.mostenemieshitbyhat = savefile.ReadInt32();
                            Scoring.penguinskicked = savefile.ReadInt32();
                            if (saveversion < 7)
                                Scoring.mostenemieshitbyhat = 0;
                            int[] timeparts;
                            timeparts = new int[6];
                            for (int i = 0; i < timeparts.Length; i++)
                                timeparts[i] = savefile.ReadInt32();
                            Scoring.virstime = new Timer(timeparts);
                            timeparts = new int[6];
                            for (int i = 0; i < timeparts.Length; i++)
                                timeparts[i] = savefile.ReadInt32();
                            Scoring.dengrahxtime = new Timer(timeparts);
                            timeparts = new int[6];
                            for (int i = 0; i < timeparts.Length; i++)
                                timeparts[i] = savefile.ReadInt32();
                            Scoring.inensitime = new Timer(timeparts);
                            timeparts = new int[6];
                            for (int i = 0; i < timeparts.Length; i++)
                                timeparts[i] = savefile.ReadInt32();
                            Scoring.vopilatime = new Timer(timeparts);
                        }
                        // The three values are cast straight back to their enums without a range
                        // check.
                        if (saveentry == 15)
                        {
                            Main.resolution = savefile.ReadInt32();
                            Main.vsync = (Main.VSyncSetting)savefile.ReadInt32();
                            Main.timestep = (Main.TimeStepSetting)savefile.ReadInt32();
                        }
                        // The third cape colour and lightness exist only from version 6 on. For
                        // older files they keep their current values.
                        if (saveentry == 16)
                        {
                            input.bokicapecoloron = savefile.ReadBoolean();
                            input.bokicapecolor1 = savefile.ReadSingle();
                            input.bokicapecolor2 = savefile.ReadSingle();
                            if (saveversion >= 6)
                                input.bokicapecolor3 = savefile.ReadSingle();
                            input.bokicapelightness1 = savefile.ReadSingle();
                            input.bokicapelightness2 = savefile.ReadSingle();
                            if (saveversion >= 6)
                                input.bokicapelightness3 = savefile.ReadSingle();
                            input.savantclothestype = savefile.ReadInt32();
                            input.savantclothescolor = savefile.ReadSingle();
                            input.savanttrailcolor = (Input.SavantTrailColor)savefile.ReadInt32();
                            input.savantclothesinvert = savefile.ReadBoolean();
                            // Maps the stored graphic value back to its index by linear search.
                            // With savantshirtgraphics {4, 7, 9}, a stored 9 is found at index 2.
                            // A stored 5 is not found, the search ends at 3, and the type becomes
                            // 0.
                            int currentitemindex = input.savantclothestype;
                            int itemtypeindex = 0;
                            while (itemtypeindex < Input.savantshirtgraphics.Length && Input.savantshirtgraphics[itemtypeindex] != currentitemindex)
                                ++itemtypeindex;
                            if (itemtypeindex == Input.savantshirtgraphics.Length)
                                input.savantclothestype = 0;
                            else
                                input.savantclothestype = itemtypeindex;
                        }
                        // Adds encyclopedia names that are not yet present. For files before
                        // version 30, the names Kitera and Ploctite are skipped.
                        if (saveentry == 17)
                        {
                            List<string> versionunlocked = new List<string>();
                            if (saveversion < 30)
                            {
                                versionunlocked.Add("Kitera");
                                versionunlocked.Add("Ploctite");
                            }
                            int entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                            {
                                string entryname = savefile.ReadString();
                                if (!versionunlocked.Contains(entryname) && !EnemyInfo.encyclopediaviewed.Contains(entryname))
                                    EnemyInfo.encyclopediaviewed.Add(entryname);
                            }
                        }
                        if (saveentry == 18)
                        {
                            Scoring.highestwaverandom = savefile.ReadInt64();
                            Scoring.totalwavesrandom = savefile.ReadInt64();
                            Scoring.endlesshighscorerandomboki = savefile.ReadInt64();
                            // Before version 12, both highest waves are capped at 201. The normal
                            // one comes from the header, which has already been read by this
                            // point.
                            if (saveversion < 12)
                            {
                                Scoring.highestwavenormal = Math.Min(Scoring.highestwavenormal, 201L);
                                Scoring.highestwaverandom = Math.Min(Scoring.highestwaverandom, 201L);
                            }
                        }
                        // Before version 20, all six wave and endless records are zeroed. Save
                        // writes tag 18 before tag 19, so these zeros overwrite what tag 18 has
                        // just set; reordering the sections would change the result for such
                        // files.
                        if (saveentry == 19)
                        {
                            Scoring.endlesshighscorenormalsavant = savefile.ReadInt64();
                            Scoring.endlesshighscorerandomsavant = savefile.ReadInt64();
                            if (saveversion < 7)
                                Scoring.endlesshighscorerandomsavant = 0;
                            if (saveversion < 20)
                            {
                                Scoring.highestwavenormal = 0;
                                Scoring.highestwaverandom = 0;
                                Scoring.endlesshighscorenormalboki = 0;
                                Scoring.endlesshighscorenormalsavant = 0;
                                Scoring.endlesshighscorerandomboki = 0;
                                Scoring.endlesshighscorerandomsavant = 0;
                            }
                        }
                        if (saveentry == 20)
                            Main.watchedplugmessage = savefile.ReadBoolean();
                        if (saveentry == 21)
                            Main.contrastmode = (Main.ContrastMode)savefile.ReadByte();
                        if (saveentry == 22)
                            input.pickupauto = (Input.PickupAuto)savefile.ReadByte();
                        // A menu-message record without the external flag, with isYesNo set to
                        // false explicitly. Tag 30 below reads the same fields plus the external
                        // flag.
                        if (saveentry == 23)
                        {
                            byte len = savefile.ReadByte();
                            for (int i = 0; i < len; i++)
                            {
                                Main.MenuMessage storedmessage = new Main.MenuMessage();
                                storedmessage.name = savefile.ReadString();
                                storedmessage.message = savefile.ReadString();
                                storedmessage.texturename = savefile.ReadString();
                                storedmessage.texturerect = new Rectangle(savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32());
                                storedmessage.background = savefile.ReadInt32();
                                storedmessage.color1 = new Color(savefile.ReadByte(), savefile.ReadByte(), savefile.ReadByte());
                                storedmessage.color2 = new Color(savefile.ReadByte(), savefile.ReadByte(), savefile.ReadByte());
                                storedmessage.isYesNo = false;
                                Main.menumessages.Add(storedmessage);
                            }
                        }
                        if (saveentry == 24)
                        {
                            int entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                AskBoki.viewed.Add(savefile.ReadString());
                        }
                        // Exits beyond the length of Main.lastexits are still read, to keep the
                        // stream aligned, but are dropped.
                        if (saveentry == 25)
                        {
                            int entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                            {
                                string exitname = savefile.ReadString();
                                if (i < Main.lastexits.Count())
                                    Main.lastexits[i] = exitname;
                            }
                        }
                        if (saveentry == 26)
                            Scoring.scoringmode = savefile.ReadByte();
                        // Replaces the notification array outright, unlike the list sections,
                        // which append.
                        if (saveentry == 27)
                        {
                            int entrycount = savefile.ReadInt32();
                            int[] notificationids = new int[entrycount];
                            for (int i = 0; i < entrycount; i++)
                                notificationids[i] = savefile.ReadInt32();
                            Downloads.viewednotifications = notificationids;
                        }
                        if (saveentry == 28)
                            Scoring.savanttutorialplayed = savefile.ReadBoolean();
                        // Writes by index, so the stored count must not exceed the length of
                        // newachievement.
                        if (saveentry == 29)
                        {
                            int entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                Main.achievements.newachievement[i] = savefile.ReadBoolean();
                        }
                        // The Rectangle and Color arguments are read left to right, matching X, Y,
                        // Width, Height and R, G, B as Save writes them.
                        if (saveentry == 30)
                        {
                            byte len = savefile.ReadByte();
                            for (int i = 0; i < len; i++)
                            {
                                Main.MenuMessage storedmessage = new Main.MenuMessage();
                                storedmessage.name = savefile.ReadString();
                                storedmessage.message = savefile.ReadString();
                                storedmessage.texturename = savefile.ReadString();
                                storedmessage.texturerect = new Rectangle(savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32(), savefile.ReadInt32());
                                storedmessage.background = savefile.ReadInt32();
                                storedmessage.externalmessage = savefile.ReadBoolean();
                                storedmessage.color1 = new Color(savefile.ReadByte(), savefile.ReadByte(), savefile.ReadByte());
                                storedmessage.color2 = new Color(savefile.ReadByte(), savefile.ReadByte(), savefile.ReadByte());
                                Main.menumessages.Add(storedmessage);
                            }
                        }
                        if (saveentry == 31)
                            Main.usenativeres = savefile.ReadBoolean();
                        if (saveentry == 32)
                            input.weaponswitchmenu = savefile.ReadInt16();
                        if (saveentry == 33)
                        {
                            int entrycount;
                            entrycount = savefile.ReadInt32();
                            for (int i = 0; i < entrycount; i++)
                                Downloads.dismissedupdates.Add(savefile.ReadInt32());
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // Normal end: the tag loop stops when ReadByte runs past the end of the file.
                    savefile.Close();
                    filestream.Close();
                }
                catch (Exception)
                {
                    // Any other failure closes the file. If a backup exists, the main save is
                    // deleted, the backup is renamed into its place, and Load runs again. The move
                    // uses up the backup, so a second failure finds none and stops. Errors in this
                    // fallback are swallowed, and Load returns with whatever had been applied.
                    savefile.Close();
                    filestream.Close();
                    try
                    {
                        if (File.Exists(Main.datapath + backuppath))
                        {
                            File.Delete(Main.datapath + path);
                            File.Move(Main.datapath + backuppath, Main.datapath + path);
                            Load(input);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Starts the level-pack export. It returns at once if another export or import is running;
        /// otherwise it stores the arguments in the static fields and runs SaveZipFileThread on a
        /// new thread. The thread is set to STA because Windows Forms file dialogs need a
        /// single-threaded apartment. The caller gets no result; the outcome appears in message and
        /// messagecolor.
        /// </summary>
        public static void SaveZipFile(string[] Textfilepaths, WindowHandle handle, string Tag, bool autoRename)
        {
            if (savingFile)
                return;
            submessage = "";
            savingFile = true;
            autorename = autoRename;
            textfilepaths = Textfilepaths;
            tag = Tag;
            windowhandle = handle;
            savefilethread = new Thread(SaveZipFileThread);
            savefilethread.SetApartmentState(ApartmentState.STA);
            savefilethread.Priority = ThreadPriority.AboveNormal;
            savefilethread.Start();
        }

        /// <summary>
        /// Asks for a target file, then writes each level's .txt and .png into a zip archive.
        /// Entries are named by file name only, optionally renumbered. Any exception sets the error
        /// status instead. Cancelling the dialog leaves the status unchanged. savingFile is cleared
        /// on every path.
        /// </summary>
        public static void SaveZipFileThread()
        {
            try
            {
                string commonbase = "";
                // Two entries per level, text at even indices and image at odd ones. Later steps
                // rely on this parity to find the text files.
                string[] textfilestosave = new string[textfilepaths.Length * 2];
                for (int i = 0; i < textfilepaths.Length; i++)
                {
                    textfilestosave[i * 2] = textfilepaths[i] + ".txt";
                    textfilestosave[i * 2 + 1] = textfilepaths[i] + ".png";
                    // Takes the first path and removes everything up to each backslash until none
                    // is left, keeping the last segment: "levels\pack\Cave" becomes "Cave".
                    if (i == 0)
                    {
                        commonbase = textfilepaths[i];
                        int j = 0;
                        while (j < commonbase.Length)
                        {
                            if (commonbase[j] == '\\')
                            {
                                commonbase = commonbase.Remove(0, j + 1);
                                j = 0;
                            }
                            else
                                ++j;
                        }
                    }
                }
                SaveFileDialog savedialog = new SaveFileDialog();
                savedialog.DefaultExt = "kittylevels";
                savedialog.AddExtension = true;
                // A length of 2 means exactly one level, and only then does the dialog suggest
                // that level's name.
                if (textfilestosave.Length == 2)
                    savedialog.FileName = commonbase;
                savedialog.Title = "Save Level Pack";
                savedialog.Filter = "Kitty level pack files (*.kittylevels)|*.kittylevels|All files (*.*)|*.*";
                DialogResult saveresult = savedialog.ShowDialog(windowhandle);
                if (saveresult == DialogResult.OK)
                {
                    string[] savenames = new string[textfilestosave.Length];
                    if (autorename)
                    {
                        string packname = Path.GetFileNameWithoutExtension(savedialog.FileName);
                        for (int i = 0; i < textfilestosave.Count(); i += 2)
                        {
                            string levelnumber = ((i / 2) + 1).ToString();
                            while (levelnumber.Length < 4)
                                levelnumber = "0" + levelnumber;
                            savenames[i] = packname + levelnumber + ".txt";
                            savenames[i + 1] = packname + levelnumber + ".png";
                        }
                    }
                    else
                        for (int i = 0; i < textfilestosave.Length; i++)
                            savenames[i] = textfilestosave[i];
                    ZipOutputStream zipfile = new ZipOutputStream(File.Create(savedialog.FileName));
                    zipfile.SetLevel(5);
                    for (int i = 0; i < textfilestosave.Length; i++)
                    {
                        // For text files with a non-empty tag, a copy with the TAG line rewritten
                        // goes to temporary.txt in Main.datapath and is archived instead of the
                        // original. savenames still supplies the entry name. The same temporary
                        // file is reused for each level.
                        if (tag != "" && i % 2 == 0)
                        {
                            ReplaceTag(textfilestosave[i], Main.datapath + "temporary.txt", tag);
                            textfilestosave[i] = Main.datapath + "temporary.txt";
                        }
                        // Copies the source in 4096-byte chunks. The final Read returns 0, and the
                        // zero-length Write before the loop ends does nothing.
                        byte[] buffer = new byte[4096];
                        ZipEntry entry = new ZipEntry(Path.GetFileName(savenames[i]));
                        entry.CompressionMethod = CompressionMethod.Deflated;
                        zipfile.PutNextEntry(entry);
                        using (FileStream sourcefile = File.OpenRead(textfilestosave[i]))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = sourcefile.Read(buffer, 0, buffer.Length);
                                zipfile.Write(buffer, 0, sourceBytes);
                            }
                            while (sourceBytes > 0);
                        }
                    }
                    // Closing the zip stream finishes the archive and its file. 240 is the value
                    // given to Main.saveconfirmationtimer with every status set in this file.
                    zipfile.Close();
                    Main.saveconfirmationtimer = 240;
                    message = "saved!";
                    submessage = "Upload that file, and everyone else can download it - use the \"Load Level Pack\" button to play!";
                    messagecolor = new Color(0f, 0.5f, 0f, 0.5f);
                }
            }
            catch
            {
                Main.saveconfirmationtimer = 240;
                message = "save error";
                messagecolor = new Color(0.5f, 0f, 0f, 0.5f);
            }
            savingFile = false;
        }

        /// <summary>
        /// Starts the level-pack import on an STA thread, under the same busy flag as the export.
        /// </summary>
        public static void LoadZipFile(WindowHandle handle)
        {
            if (savingFile)
                return;
            submessage = "";
            savingFile = true;
            windowhandle = handle;
            savefilethread = new Thread(LoadZipFileThread);
            savefilethread.SetApartmentState(ApartmentState.STA);
            savefilethread.Priority = ThreadPriority.AboveNormal;
            savefilethread.Start();
        }

        /// <summary>
        /// Lets the player pick an archive and extracts every level that has both a .txt and a .png
        /// entry into a folder named after the archive. It then points Main at the first extracted
        /// level. The archive is opened once to list its entries and again for each extracted file.
        /// The user confirms first, with existing files listed. Any exception sets the error
        /// status.
        /// </summary>
        public static void LoadZipFileThread()
        {
            try
            {
                OpenFileDialog opendialog = new OpenFileDialog();
                opendialog.DefaultExt = "zip";
                opendialog.CheckFileExists = true;
                opendialog.AddExtension = true;
                opendialog.Title = "Import Level Pack";
                opendialog.Filter = "Kitty level pack files (*.kittylevels, *.zip)|*.kittylevels;*.zip|All files (*.*)|*.*";
                DialogResult openresult = opendialog.ShowDialog(windowhandle);
                if (openresult == DialogResult.OK)
                {
                    ZipInputStream zipintake = new ZipInputStream(File.OpenRead(opendialog.FileName));
                    List<string> filenames = new List<string>();
                    if (zipintake != null)
                    {
                        ZipEntry zipentry = null;
                        do
                        {
                            zipentry = zipintake.GetNextEntry();
                            if (zipentry != null)
                                filenames.Add(zipentry.Name);
                        }
                        while (zipentry != null);
                        zipintake.Close();
                        // Takes the text between the last path separator and the last dot, so
                        // "C:\dl\MyPack.kittylevels" gives "MyPack".
                        string foldername = opendialog.FileName;
                        int lastdot = 0, namestart = 0;
                        for (int charindex = 0; charindex < foldername.Length; charindex++)
                        {
                            if (foldername[charindex] == '.')
                                lastdot = charindex;
                            if (foldername[charindex] == '/' || foldername[charindex] == '\\')
                                namestart = charindex + 1;
                        }
                        if (lastdot > namestart)
                            foldername = foldername.Substring(namestart, lastdot - namestart);
                        string output = Main.levelpath + @foldername + @"\";
                        if (!Directory.Exists(output))
                            Directory.CreateDirectory(output);
                        List<string> zipentrynames = filenames;
                        List<string> existinglevels = new List<string>();
                        filenames = new List<string>();
                        // Keeps a base name only if its .txt entry has a .png partner and the .txt
                        // target stays inside the output folder, so entries that climb out with
                        // ".." are dropped. "a.txt" with "a.png" is kept as "a"; "b.txt" on its
                        // own is dropped.
                        for (int i = 0; i < zipentrynames.Count(); i++)
                            if (zipentrynames[i].Length > 4 && zipentrynames[i].Substring(zipentrynames[i].Length - 4) == ".txt" && zipentrynames.Contains(zipentrynames[i].Substring(0, zipentrynames[i].Length - 4) + ".png") && StaysInFolder(output, output + zipentrynames[i]))
                                filenames.Add(zipentrynames[i].Substring(0, zipentrynames[i].Length - 4));
                        // A level counts as existing when either of its files is already in the
                        // folder. This list only feeds the prompt.
                        for (int i = 0; i < filenames.Count(); i++)
                            if (File.Exists(output + filenames[i] + ".txt") || File.Exists(output + filenames[i] + ".png"))
                                existinglevels.Add(filenames[i]);
                        if (filenames.Count() == 0)
                        {
                            MessageBox.Show(windowhandle, "No levels found in zip file!", "Import Level Pack", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            savingFile = false;
                            return;
                        }
                        string importQuestion;
                        if (existinglevels.Count() == 0)
                            importQuestion = "Okay to import " + filenames.Count() + " level" + Font.PluralString(filenames.Count()) + "?\n";
                        else
                        {
                            importQuestion = "Okay to import " + filenames.Count() + " level" + Font.PluralString(filenames.Count()) + "?\nThe following files already exist, and will be overwritten:\n";
                            // At most 15 names are listed and the rest are shown as a count, so 20
                            // existing files show 15 names and "+ 5 more".
                            int maxlisted = 15;
                            for (int i = 0; i < existinglevels.Count() && i < maxlisted; i++)
                                importQuestion += "- " + existinglevels[i] + '\n';
                            if (existinglevels.Count() > maxlisted)
                                importQuestion += "+ " + (existinglevels.Count() - maxlisted) + " more";
                        }
                        DialogResult confirmresult = MessageBox.Show(windowhandle, importQuestion, "Import Level Pack", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (confirmresult == DialogResult.Yes)
                        {
                            string[] exts = new string[] { ".txt", ".png" };
                            // For each file, the archive is reopened and scanned from the start to
                            // the wanted entry. Every name here was listed above with both
                            // extensions, so the scan reaches it before the entries run out.
                            foreach (var filename in filenames)
                                for (int j = 0; j < 2; j++)
                                {
                                    zipintake = new ZipInputStream(File.OpenRead(opendialog.FileName));
                                    if (zipintake != null)
                                    {
                                        zipentry = null;
                                        do
                                        {
                                            zipentry = zipintake.GetNextEntry();
                                        }
                                        while (zipentry.Name != filename + exts[j]);

                                        // Copies the entry in 4096-byte chunks, creating or
                                        // overwriting the target file.
                                        byte[] data = new byte[4096];
                                        FileStream outstream = new FileStream(output + filename + exts[j], FileMode.Create);
                                        BinaryWriter outwriter = new BinaryWriter(outstream);
                                        int size = 0;
                                        do
                                        {
                                            size = zipintake.Read(data, 0, data.Length);
                                            outwriter.Write(data, 0, size);
                                        }
                                        while (size > 0);
                                        zipintake.CloseEntry();
                                        outwriter.Close();
                                        outstream.Close();
                                    }
                                    zipintake.Close();
                                }
                            // After sorting, the first level by name becomes Main.textfilepath.
                            // levelsubdirectory holds the output path with Main.levelpath removed,
                            // such as "MyPack\".
                            filenames.Sort();
                            Main.levelsubdirectory = output.Remove(0, Main.levelpath.Length);
                            Main.textfilepath = output + filenames[0] + ".txt";
                            Main.saveconfirmationtimer = 240;
                            message = "finished!";
                            messagecolor = new Color(0f, 0.5f, 0f, 0.5f);
                            Main.creatingpack = true;
                        }
                    }
                }
            }
            catch
            {
                Main.saveconfirmationtimer = 240;
                message = "save error";
                messagecolor = new Color(0.5f, 0f, 0f, 0.5f);
            }
            savingFile = false;
        }

        /// <summary>
        /// Tells whether path resolves to a location inside folder. Both are made absolute, and a
        /// trailing separator is forced onto the folder, so "Packs\A" does not accept
        /// "Packs\AB\x.txt". The comparison ignores case. Any exception during path resolution,
        /// such as from invalid characters, gives false.
        /// </summary>
        private static bool StaysInFolder(string folder, string path)
        {
            try
            {
                string basefull = Path.GetFullPath(folder);
                if (!basefull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    basefull += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(basefull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies a level text file line by line so that it holds at most one TAG line, carrying
        /// the given tag. The first line starting with TAG is replaced and later ones are dropped.
        /// If none has appeared by the third line, the tag is inserted before it, so lines A, B, C,
        /// D become A, B, TAG,x, C, D. A file with fewer than three lines and no TAG line gains no
        /// tag.
        /// </summary>
        public static void ReplaceTag(string textfilepath, string outputpath, string tag)
        {
            // When input and output are the same file, "temp" is inserted before the last four
            // characters of the output name until it names no existing file, so level.txt becomes
            // leveltemp.txt. The result is copied back at the end.
            bool repath = textfilepath == outputpath;
            if (repath)
                while (File.Exists(outputpath))
                    outputpath = outputpath.Insert(outputpath.Length - 4, "temp");
            FileStream outputstream = new FileStream(outputpath, FileMode.Create);
            StreamWriter writer = new StreamWriter(outputstream);
            FileStream inputstream = new FileStream(textfilepath, FileMode.Open);
            StreamReader reader = new StreamReader(inputstream);
            string line;
            int lineindex = 0;
            bool tagwriten = false;
            while ((line = reader.ReadLine()) != null)
            {
                // The line must be longer than 3 characters before the prefix test, so a line that
                // is exactly "TAG" is copied unchanged.
                if (line.Length > 3 && line.Substring(0, 3) == "TAG")
                {
                    if (!tagwriten)
                    {
                        writer.WriteLine("TAG," + tag);
                        tagwriten = true;
                    }
                }
                else if (lineindex == 2 && !tagwriten)
                {
                    writer.WriteLine("TAG," + tag);
                    tagwriten = true;
                    writer.WriteLine(line);
                }
                else
                    writer.WriteLine(line);
                ++lineindex;
            }
            // All streams are closed before the copy-back, so the temporary file is complete when
            // it is copied over the original.
            reader.Close();
            inputstream.Close();
            writer.Close();
            outputstream.Close();
            if (repath)
            {
                File.Copy(outputpath, textfilepath, true);
                File.Delete(outputpath);
            }
        }

        /// <summary>
        /// Rewrites a level file in place so it carries an AR line with a random four-digit code.
        /// The code's third digit records the lock: even when editlocked, odd otherwise.
        /// IsLevelLocked reads that digit back. VE lines below 1114 are raised to 1114, because
        /// IsLevelLocked ignores the code for lower values.
        /// </summary>
        public static void AddLevelProtection(string textfilepath, bool editlocked)
        {
            string outputpath = textfilepath;
            // outputpath starts equal to textfilepath, so the temporary-name path is always taken
            // and the result is copied back over the original.
            bool repath = textfilepath == outputpath;
            if (repath)
                while (File.Exists(outputpath))
                    outputpath = outputpath.Insert(outputpath.Length - 4, "temp");
            FileStream outputstream = new FileStream(outputpath, FileMode.Create);
            StreamWriter writer = new StreamWriter(outputstream);
            FileStream inputstream = new FileStream(textfilepath, FileMode.Open);
            StreamReader reader = new StreamReader(inputstream);
            Random random = new Random();
            // Pads to four digits, so 42 becomes "0042".
            string defaultval = random.Next(0, 10000).ToString();
            while (defaultval.Length < 4)
                defaultval = "0" + defaultval;
            // For a locked level, an odd third digit is replaced by a random even one, so "1234"
            // may become "1264". For an unlocked level, new codes are drawn until the third digit
            // is odd.
            if (editlocked && !(defaultval[2] == '0' || defaultval[2] == '2' || defaultval[2] == '4' || defaultval[2] == '6' || defaultval[2] == '8'))
                defaultval = defaultval.Remove(2, 1).Insert(2, (random.Next(0, 5) * 2).ToString());
            while (!editlocked && (defaultval[2] == '0' || defaultval[2] == '2' || defaultval[2] == '4' || defaultval[2] == '6' || defaultval[2] == '8'))
            {
                defaultval = random.Next(0, 10000).ToString();
                while (defaultval.Length < 4)
                    defaultval = "0" + defaultval;
            }
            string line;
            int lineindex = 0;
            bool tagwriten = false;
            while ((line = reader.ReadLine()) != null)
            {
                // Parses the number after "VE," (from index 3) and raises it to 1114 if it is
                // lower. Higher values stay.
                if (line.Length > 3 && line.Substring(0, 2) == "VE" && int.Parse(line.Substring(3)) < 1114)
                    line = "VE,1114";
                // The first AR line is replaced by the new code, and later AR lines are dropped.
                // If no AR line appears before the first PL line, the code is inserted just before
                // that line. A file with neither line gains no AR line.
                if (line.Length > 3 && line.Substring(0, 2) == "AR")
                {
                    if (!tagwriten)
                    {
                        writer.WriteLine("AR," + defaultval);
                        tagwriten = true;
                    }
                }
                else if (!tagwriten && line.Length > 3 && line.Substring(0, 2) == "PL")
                {
                    writer.WriteLine("AR," + defaultval);
                    tagwriten = true;
                    writer.WriteLine(line);
                }
                else
                    writer.WriteLine(line);
                ++lineindex;
            }
            reader.Close();
            inputstream.Close();
            writer.Close();
            outputstream.Close();
            if (repath)
            {
                File.Copy(outputpath, textfilepath, true);
                File.Delete(outputpath);
            }
        }

        /// <summary>
        /// Reads the AR and VE values of another level by pointing Main.textfilepath at it for the
        /// two Main.ReadTextFile calls and restoring it afterwards. A level counts as locked only
        /// when VE is at least 1114 and the third digit of AR is even. defaultret sets the fallback
        /// AR code when none is present: "0000" gives locked and "1111" unlocked. A missing VE
        /// falls back to 0, so such a file is never locked.
        /// </summary>
        public static bool IsLevelLocked(string levelpath, bool defaultret)
        {
            string filepath = Main.textfilepath;
            Main.textfilepath = levelpath;
            char lockdigit = Main.ReadTextFile("AR", defaultret ? "0000" : "1111")[2];
            int sceneversion = int.Parse(Main.ReadTextFile("VE", "0"));
            Main.textfilepath = filepath;
            if (sceneversion >= 1114)
            {
                if (lockdigit == '0' || lockdigit == '2' || lockdigit == '4' || lockdigit == '6' || lockdigit == '8')
                    return true;
            }
            else
                return false;
            return false;
        }

        /// <summary>
        /// Builds the names of levels whose stored records are reset when loading a save of the
        /// given version. Each threshold adds its names when the version is below it, so older
        /// saves collect the union: version 16 gets MoltenMantle, ElectricDeath, InShiningArmor,
        /// BokisInferno and LayeredDescent. Names can repeat across blocks, which is harmless
        /// because matching needs only one hit.
        /// </summary>
        public static List<string> GetResetLevels(byte saveversion)
        {
            List<string> resetlevels = new List<string>();
            if (saveversion < 11)
            {
                resetlevels.Add("PestControl");
                resetlevels.Add("OldWell");
                resetlevels.Add("DeforestationDanger");
                resetlevels.Add("SparklingVoid");
                resetlevels.Add("WhiteRiftOfSeht");
            }
            if (saveversion < 15)
            {
                resetlevels.Add("Everglade");
                resetlevels.Add("OldWell");
                resetlevels.Add("UnleashthePenguin");
                resetlevels.Add("TrickyDolls");
                resetlevels.Add("PricklyParade");
                resetlevels.Add("CastleMoat");
                resetlevels.Add("AirshipAssault");
                resetlevels.Add("PowerPlant");
                resetlevels.Add("ContainmentBreach");
                resetlevels.Add("Battlefield");
            }
            if (saveversion < 16)
                resetlevels.Add("PowerPlant");
            if (saveversion < 17)
                resetlevels.Add("MoltenMantle");
            if (saveversion < 18)
                resetlevels.Add("ElectricDeath");
            if (saveversion < 19)
                resetlevels.Add("InShiningArmor");
            if (saveversion < 21)
                resetlevels.Add("BokisInferno");
            if (saveversion < 23)
                resetlevels.Add("LayeredDescent");
            return resetlevels;
        }

        /// <summary>
        /// Same scheme for levels whose hard-mode timer is reset to the -2 form during Load. A
        /// version-30 file gets only PricklyParade and RemoteLocation, while a version-9 file gets
        /// every block.
        /// </summary>
        public static List<string> GetResetLevelsHard(byte saveversion)
        {
            List<string> resetlevelshard = new List<string>();
            if (saveversion < 10)
                resetlevelshard.Add("CosmicDecimator");
            if (saveversion < 13)
            {
                resetlevelshard.Add("VolcanicIsland");
                resetlevelshard.Add("GrandArena");
                resetlevelshard.Add("WaterTower");
                resetlevelshard.Add("SkyGarden");
                resetlevelshard.Add("DemonsCastle");
                resetlevelshard.Add("ReactorCore");
            }
            if (saveversion < 21)
            {
                resetlevelshard.Add("DefeattheTasbehts");
                resetlevelshard.Add("ExchikkeAttack");
                resetlevelshard.Add("FunwithLightning");
                resetlevelshard.Add("BravetheElements");
                resetlevelshard.Add("ClimbtotheTop");
                resetlevelshard.Add("GemsandColors");
                resetlevelshard.Add("Battlefield");
                resetlevelshard.Add("DandelionGrove");
                resetlevelshard.Add("Aquamarine");
                resetlevelshard.Add("PestControl");
                resetlevelshard.Add("DeforestationDanger");
                resetlevelshard.Add("Everglade");
                resetlevelshard.Add("OldWell");
                resetlevelshard.Add("TrickyDolls");
                resetlevelshard.Add("PricklyParade");
                resetlevelshard.Add("BunnyJail");
                resetlevelshard.Add("SqueakyQuadrant");
                resetlevelshard.Add("ClockTower");
                resetlevelshard.Add("MinionHell");
                resetlevelshard.Add("ReptirexRuins");
                resetlevelshard.Add("ContainmentBreach");
                resetlevelshard.Add("MysticLake");
                resetlevelshard.Add("WaterTower");
                resetlevelshard.Add("BurningCanyon");
                resetlevelshard.Add("VolcanicIsland");
            }
            if (saveversion < 22)
            {
                resetlevelshard.Add("LayeredDescent");
                resetlevelshard.Add("FloodCavern");
                resetlevelshard.Add("GoldMine");
                resetlevelshard.Add("Unstoppable");
                resetlevelshard.Add("MagmaVents");
                resetlevelshard.Add("MoltenMantle");
                resetlevelshard.Add("CrystalQuarry");
                resetlevelshard.Add("GlisteningCave");
                resetlevelshard.Add("MechanicalAlley");
                resetlevelshard.Add("PowerPlant");
                resetlevelshard.Add("DANGER");
                resetlevelshard.Add("RoboticWarehouse");
                resetlevelshard.Add("ScrapyardAssault");
                resetlevelshard.Add("MegatonKick");
                resetlevelshard.Add("SecurityTunnel");
                resetlevelshard.Add("ReactorCore");
                resetlevelshard.Add("ReallyBigRobots");
                resetlevelshard.Add("MinionHell");
            }
            if (saveversion < 23)
            {
                resetlevelshard.Add("PrisonEscape");
                resetlevelshard.Add("WateryDungeon");
                resetlevelshard.Add("ExecutionChamber");
                resetlevelshard.Add("TheKonsoobOlympics");
                resetlevelshard.Add("TreacherousMaze");
                resetlevelshard.Add("PuzzlingBoundaries");
                resetlevelshard.Add("AmethystVortex");
                resetlevelshard.Add("SparklingVoid");
                resetlevelshard.Add("FracturedSpace");
                resetlevelshard.Add("PerforatedNetwork");
                resetlevelshard.Add("ShadowZone");
                resetlevelshard.Add("WhiteRiftofSeht");
                resetlevelshard.Add("EtherealRealm");
                resetlevelshard.Add("DragonsLair");
                resetlevelshard.Add("SlaytheDragon");
                resetlevelshard.Add("CastleMoat");
                resetlevelshard.Add("EntertheStronghold");
                resetlevelshard.Add("BattlementsBrawl");
                resetlevelshard.Add("EmperorsChamber");
                resetlevelshard.Add("SecurityTunnel");
                resetlevelshard.Add("PenguinVault");
            }
            if (saveversion < 24)
            {
                resetlevelshard.Add("ReactorCore");
                resetlevelshard.Add("CitySkyline");
                resetlevelshard.Add("DilapidatedSkyscraper");
                resetlevelshard.Add("DefendtheMountain");
                resetlevelshard.Add("AngelCrush");
                resetlevelshard.Add("SkiesofSyndomera");
                resetlevelshard.Add("AirshipAssault");
                resetlevelshard.Add("SkyGarden");
                resetlevelshard.Add("SkysEdge");
                resetlevelshard.Add("MeteoriteMadness");
                resetlevelshard.Add("UnleashthePenguin");
                resetlevelshard.Add("SpaceStation");
                resetlevelshard.Add("KiteraPrime");
                resetlevelshard.Add("DefenseGrid");
                resetlevelshard.Add("Labyrinth");
                resetlevelshard.Add("Shootout");
                resetlevelshard.Add("GuardedRuins");
                resetlevelshard.Add("PenguinPopper");
                resetlevelshard.Add("GrandArena");
                resetlevelshard.Add("Warzone");
                resetlevelshard.Add("WeaponsHangar");
            }
            if (saveversion < 25)
                resetlevelshard.Add("CitySkyline");
            if (saveversion < 26)
                resetlevelshard.Add("ExecutionChamber");
            if (saveversion < 29)
                resetlevelshard.Add("PricklyParade");
            if (saveversion < 31)
            {
                resetlevelshard.Add("PricklyParade");
                resetlevelshard.Add("RemoteLocation");
            }
            return resetlevelshard;
        }

        /// <summary>
        /// Levels whose hard-mode timer is cleared to all zeros instead. Files from version 27 on
        /// get an empty list, so no level is affected.
        /// </summary>
        public static List<string> GetResetLevelsHardFull(byte saveversion)
        {
            List<string> resetlevelshardfull = new List<string>();
            if (saveversion < 27)
            {
                resetlevelshardfull.Add("DevilsMachine");
                resetlevelshardfull.Add("OceanofDarkness");
                resetlevelshardfull.Add("DemonsCastle");
                resetlevelshardfull.Add("PathofSorrow");
                resetlevelshardfull.Add("RedMirage");
                resetlevelshardfull.Add("exgal");
                resetlevelshardfull.Add("Combine2");
            }
            return resetlevelshardfull;
        }

        /// <summary>
        /// Wraps a native window handle as IWin32Window, so the dialogs and message boxes opened on
        /// the worker threads can take the game window as their owner.
        /// </summary>
        public class WindowHandle : IWin32Window
        {
            private IntPtr _hwnd;

            public WindowHandle(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }

    }
}
