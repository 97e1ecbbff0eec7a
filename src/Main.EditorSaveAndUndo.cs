/*
 * Saves the level being edited as a comma-separated text file plus a PNG of the terrain, and
 * provides editor helpers for undo and redo, portal bookkeeping, cursor picking, polygon tests and
 * click or delete effects. SaveEdits checks the targets in enemyqueue and builds a file name with
 * CreateFileName. It then writes one tagged line per setting, background, enemy and special
 * object, renders the terrain tiles into an image, and deletes the files of the previous save.
 * Undo and Redo step through undodata using numberofundos and numberofredos, then call
 * SetEnemyQueuePortalStatus. That method recomputes which queued enemies sit inside type-5 portals
 * and, in edit mode, refreshes hard-mode-only metal blocks. Most methods share editor fields such
 * as enemyqueue, specialobjects and camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;


namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Returns true only when both the text file and the PNG were written. With temporary set,
        /// a successful save writes the datapath "temporary." pair and leaves savemessage, saved,
        /// levelpathprevious and the old files unchanged. With skipchecks set, the three target
        /// checks are skipped; any enemy of type 23 in enemyqueue also bypasses every check.
        /// </summary>
        public bool SaveEdits(bool temporary = false, bool skipchecks = false)
        {
            var numportalmembers = enemyqueue.Count(p => p.target == 1 && p.inPortal);
            // A portal counts here only when no entry locks it and its platformtype is 0.
            var numportalmembersvalid = enemyqueue.Count(p => p.target == 1 && p.inPortal && p.currentportal != null && p.currentportal.lockenemyqueue == null && p.currentportal.platformtype == 0);
            // Counts targets that such a portal would not hold: outside any portal, or in one that
            // is locked or has a nonzero platformtype.
            var numnonportalmemberstargets = enemyqueue.Count(p => p.target == 1 && (!p.inPortal || p.currentportal == null || p.currentportal.lockenemyqueue != null || p.currentportal.platformtype != 0));
            var numnonportalmembers = enemyqueue.Count(p => p.inPortal && p.currentportal != null && p.currentportal.lockenemyqueue == null && p.currentportal.platformtype == 0);
            // When this is zero, every target sits in a portal flagged hardmodeonly, which
            // SetEnemyQueuePortalStatus marks as a deleting portal outside hard mode.
            var numnonportalnonhardmembers = enemyqueue.Count(p => p.target == 1 && (!p.inPortal || p.currentportal == null || !p.currentportal.hardmodeonly));
            bool worked = false;
            // Each failed check sets the message with savemessagetime 240, clears saved and
            // returns before anything is written.
            if (enemyqueue.Count(p => p.target == 1) == 0)
                if (enemyqueue.Count(p => p.type == 23) == 0 && !skipchecks)
                {
                    savemessage = "Save failed: at least one enemy needs to be a target.";
                    savemessagetime = 240;
                    saved = false;
                    return false;
                }
            // Fails when no target remains outside the portals counted above while at least one
            // target is inside one.
            if (numnonportalmemberstargets == 0 && numportalmembersvalid > 0)
                if (enemyqueue.Count(p => p.type == 23) == 0 && !skipchecks)
                {
                    savemessage = "Save failed: all targets are inside red portals.";
                    savemessagetime = 240;
                    saved = false;
                    return false;
                }
            if (numnonportalnonhardmembers == 0)
                if (enemyqueue.Count(p => p.type == 23) == 0 && !skipchecks)
                {
                    savemessage = "Save failed: all targets are inside hard-mode-only portals.";
                    savemessagetime = 240;
                    saved = false;
                    return false;
                }

            // The success message is set before writing; the IOException handler below replaces it
            // if writing fails.
            if (!temporary)
            {
                savemessage = "Save successful!";
                savemessagetime = 240;
            }

            // The ticks only matter when the level name has no letters or digits, because
            // CreateFileName then falls back to them.
            long ticks = DateTime.UtcNow.Ticks;
            string filename;
            if (!temporary)
            {
                saved = true;

                filename = levelpath + levelsubdirectory + CreateFileName(ticks, levelname);
                string thispath = filename;

                // Appends 2, 3 and so on until neither a .txt nor a .png exists at that path, so
                // another level's files are not overwritten. The loop is skipped when the
                // unnumbered name is this level's own previous save, since levelpathprevious keeps
                // the trailing dot. Example: if MyLevel.txt belongs to another level, MyLevel2 is
                // tried next, then MyLevel3.
                int copynum = 1;
                while ((File.Exists(thispath + ".txt") || File.Exists(thispath + ".png")) && levelpathprevious != filename + ".")
                {
                    copynum++;
                    thispath = filename + copynum;
                }
                // The trailing dot lets "txt" and "png" be appended directly.
                filename = thispath + ".";
            }
            else
            {
                filename = datapath + "temporary" + ".";
            }

            try
            {
                // write the new level
                FileStream fileStream = new FileStream(filename + "txt", FileMode.Create); // uses the file name created earlier
                StreamWriter streamWriter = new StreamWriter(fileStream);
                // Each line starts with a short tag followed by comma-separated values; the
                // version written is one less than the version field.
                streamWriter.WriteLine("NA," + levelname);
                streamWriter.WriteLine("CR," + levelauthor);
                streamWriter.WriteLine("TSC," + targetscore);
                streamWriter.WriteLine("TTI," + targettime);
                streamWriter.WriteLine("TDA," + targetdamage);
                streamWriter.WriteLine("VE," + (version - 1));
                // A fresh 16-character ID is drawn on every save, each character 0-9 or A-Z, and
                // customlevelid keeps the new value. Example: randdigit 7 gives '7', randdigit 12
                // gives 'C'.
                customlevelid = "";
                for (int i = 0; i < 16; i++)
                {
                    int randdigit = rand.Next(0, 36);
                    if (randdigit < 10)
                        customlevelid += randdigit;
                    else
                        customlevelid += (char)('A' + randdigit - 10);
                }
                streamWriter.WriteLine("ID," + customlevelid);
                // The first pass writes bg. A second pass runs only when hardbg exists; it is
                // preceded by an HA,1 line and repeats the same tags for the hard background.
                for (int i = 0; i < 2; i++)
                {
                    Background savedbg;
                    if (i == 0)
                        savedbg = bg;
                    else if (hardbg != null)
                    {
                        streamWriter.WriteLine("HA,1");
                        savedbg = hardbg;
                    }
                    else
                        break;
                    // Each color is written as three R,G,B numbers, the form DataToColor reads
                    // back from three consecutive fields.
                    streamWriter.Write("FG," + savedbg.groundtexnum + ",");
                    streamWriter.Write(savedbg.circuitcolor.R + "," + savedbg.circuitcolor.G + "," + savedbg.circuitcolor.B + ",");
                    streamWriter.Write(savedbg.circuitcolor2.R + "," + savedbg.circuitcolor2.G + "," + savedbg.circuitcolor2.B + ",");
                    streamWriter.WriteLine();
                    streamWriter.Write("BG," + savedbg.bgpattern1 + ",");
                    streamWriter.Write(savedbg.bgcolor1.R + "," + savedbg.bgcolor1.G + "," + savedbg.bgcolor1.B + ",");
                    streamWriter.Write(savedbg.bgcolor2.R + "," + savedbg.bgcolor2.G + "," + savedbg.bgcolor2.B + ",");
                    streamWriter.Write(savedbg.particlecolor.R + "," + savedbg.particlecolor.G + "," + savedbg.particlecolor.B + ",");
                    streamWriter.Write(savedbg.bgpattern2 + "," + savedbg.bgpatternscroll + ",");
                    streamWriter.WriteLine();
                    streamWriter.Write("MG," + (int)savedbg.midgroundtype + "," + savedbg.midgroundseed + ",");
                    streamWriter.Write(savedbg.mgcolor1.R + "," + savedbg.mgcolor1.G + "," + savedbg.mgcolor1.B + ",");
                    streamWriter.Write(savedbg.mgcolor2.R + "," + savedbg.mgcolor2.G + "," + savedbg.mgcolor2.B + ",");
                    streamWriter.WriteLine();
                    streamWriter.WriteLine("DEC," + (int)savedbg.decorationtype);
                    streamWriter.WriteLine("BGT," + (int)savedbg.backgroundType);
                    streamWriter.WriteLine("BGC," + (int)savedbg.BGCurve());
                    streamWriter.WriteLine("FGT2," + (int)savedbg.fgtype + "," + savedbg.fgtypecolor);
                    // Offsets, effect positions and distortion vectors are multiplied by
                    // editmultiply and truncated to int, so fractions below 1/editmultiply are
                    // lost. The last field is the rotation flag as 1 or 0.
                    streamWriter.Write("BGE," + savedbg.editbgtexture1 + "," + savedbg.editbgtexture2 + "," + savedbg.distorttexnum + "," +
                           savedbg.bgeffect + "," + (int)(savedbg.bgoffsetx * editmultiply) + "," + (int)(savedbg.bgoffsety * editmultiply) + "," + (int)(savedbg.bgeffectx1 * editmultiply) + "," + (int)(savedbg.bgeffecty1 * editmultiply) + "," +
                           (int)(savedbg.bgoffsetx2 * editmultiply) + "," + (int)(savedbg.bgoffsety2 * editmultiply) + "," + (int)(savedbg.bgeffectx2 * editmultiply) + "," + (int)(savedbg.bgeffecty2 * editmultiply) + "," +
                           (int)(savedbg.distortspeed.X * editmultiply) + "," + (int)(savedbg.distortspeed.Y * editmultiply) + "," + (int)(savedbg.distortproportion.X * editmultiply) + "," + (int)(savedbg.distortproportion.Y * editmultiply) + ","
                           + (savedbg.rotatedistorttexture ? 1 : 0));
                    streamWriter.WriteLine();
                    streamWriter.Write("AC," + savedbg.acidcolor);
                    streamWriter.WriteLine();
                    streamWriter.Write("LWC," + savedbg.watercolor + "," + savedbg.lavacolor);
                    streamWriter.WriteLine();
                    streamWriter.Write("LT," + (int)savedbg.lightingtype);
                    streamWriter.WriteLine();
                    // Every effect value is followed by a comma, so the line ends with one.
                    streamWriter.Write("PA,");
                    for (int j = 0; j < savedbg.fgeffect.Count(); j++)
                        streamWriter.Write(savedbg.fgeffect[j] + ",");
                    streamWriter.WriteLine();
                    // SH10 is written once with index 0, while SH11 and SH12 write one entry per
                    // array element with its index.
                    WriteShapeData("SH10", 0, streamWriter, savedbg.bg10data);
                    for (int j = 0; j < savedbg.bg11data.Length; j++)
                        WriteShapeData("SH11", j, streamWriter, savedbg.bg11data[j]);
                    for (int j = 0; j < savedbg.bg12data.Length; j++)
                        WriteShapeData("SH12", j, streamWriter, savedbg.bg12data[j]);
                                           
                }
                // Draws a random 0-9999, zero-pads it to four digits and redraws until the third
                // digit is odd. Example: 42 becomes "0042", whose third digit 4 is even, so it is
                // redrawn; 1357 has 5 there and is kept.
                string changehash = rand.Next(0, 10000).ToString();
                while (changehash.Length < 4)
                    changehash = "0" + changehash;
                while (changehash[2] == '0' || changehash[2] == '2' || changehash[2] == '4' || changehash[2] == '6' || changehash[2] == '8')
                {
                    changehash = rand.Next(0, 10000).ToString();
                    while (changehash.Length < 4)
                        changehash = "0" + changehash;
                }
                streamWriter.WriteLine("AR," + changehash);
                // Writes one SP line per spawn point, with coordinates truncated to int.
                for (int i = 0; i < spawnpoints.Count(); i++)
                    streamWriter.WriteLine("SP," + (int)spawnpoints[i].X + "," + (int)spawnpoints[i].Y);
                streamWriter.WriteLine("WA," + waterlevel.ToString());
                // A negative musictype is written as -1,1; otherwise the index selects entries
                // from Sound's two music tables.
                if (musictype >= 0)
                    streamWriter.WriteLine("MU," + Sound.musicchoicesmain[musictype] + "," + Sound.musicchoicesvars[musictype]);
                else
                    streamWriter.WriteLine("MU,-1,1"); // no music
                streamWriter.Write("WE,");
                for (int i = 0; i < availableweapons.Length; i++)
                    streamWriter.Write(availableweapons[i] + ",");
                streamWriter.WriteLine();
                // The hard-mode weapon list is written only when it exists and "Weapons" is among
                // the hard options.
                if (availableweaponsotherdifficulty != null && hardoptions.Contains("Weapons"))
                {
                    streamWriter.Write("WEH,");
                    for (int i = 0; i < availableweaponsotherdifficulty.Length; i++)
                        streamWriter.Write(availableweaponsotherdifficulty[i] + ",");
                    streamWriter.WriteLine();
                }
                // Always writes exactly three weather slots: up to three weather ids, then -1 for
                // each unused slot. Example: one weather entry gives WC,id,-1,-1,.
                streamWriter.Write("WC,");
                int w = 0;
                for (; w < weather.Count() && w < 3; ++w)
                    streamWriter.Write((int)weather[w].w + ",");
                for (; w < 3; ++w)
                    streamWriter.Write("-1,");
    
                streamWriter.WriteLine();
                int hardweathernum = -1;
                // Counts from -1 up to the hard weather value, so hardweathernum ends equal to that value;
                // this only stops if the value is -1 or greater.
                for (; hardweathernum != (int)weathersinmissionhard[(int)hardweather]; ++hardweathernum) ;
                streamWriter.WriteLine("WCH," + hardweathernum);
                streamWriter.WriteLine("CF," + (int)camerafocustype);
                // These flags are written only when set, so a missing line stands for off. FL and
                // CE are written when the bottom or top threshold is zero or less.
                if (lockedenemies)
                    streamWriter.WriteLine("LO,1");
                if (bosslevel)
                    streamWriter.WriteLine("BO,1");
                if (waterIsLava)
                    streamWriter.WriteLine("LA,1");
                if (screenbottomthreshold <= 0)
                    streamWriter.WriteLine("FL,1");
                if (screentopthreshold <= 0)
                    streamWriter.WriteLine("CE,1");
                // The option count comes first, so a reader knows how many fields follow.
                streamWriter.Write("HO," + hardoptions.Count());
                for (int i = 0; i < hardoptions.Count(); i++)
                    streamWriter.Write("," + hardoptions[i]);
                streamWriter.WriteLine();
                for (int i = 0; i < enemyqueue.Count(); i++)
                {
                    // Invincible entries are saved with target 2; only the written value changes,
                    // and the entry keeps its own target.
                    int targetcopy = enemyqueue[i].target;
                    if (enemyqueue[i].invincible)
                        targetcopy = 2;
                    // EN5 fields: type, subtype, truncated X and Y, weapon, ammo percent, target,
                    // misc option, version and upgrade option.
                    streamWriter.WriteLine("EN5," + enemyqueue[i].type + "," + enemyqueue[i].subtype + "," + (int)enemyqueue[i].position.X + "," +
                                           (int)enemyqueue[i].position.Y + "," + enemyqueue[i].weapon + "," + enemyqueue[i].ammopercent + "," +
                                           (targetcopy) + "," + enemyqueue[i].miscoption + "," + enemyqueue[i].version + "," + enemyqueue[i].upgradeoption);
                }
                for (int i = 0; i < specialobjects.Count(); i++)
                {
                    if (specialobjects[i].save)
                    {
                        // The locking enemy is stored as its index in enemyqueue, or -1 when there
                        // is none. The index is found by a linear Equals scan that relies on the
                        // locked entry being in enemyqueue.
                        int enemyqueueindex = -1;
                        if (specialobjects[i].lockenemyqueue != null)
                        {
                            enemyqueueindex = 0;
                            while (!enemyqueue[enemyqueueindex].Equals(specialobjects[i].lockenemyqueue))
                                ++enemyqueueindex;
                        }
                        // The two extra fields default to 0,0. A metal block with a positive
                        // crystalid gets 1,0, and a platform gets its conveyor direction and
                        // platform type.
                        string addinfo = "0,0";
                        if (specialobjects[i].type == SpecialTile.metalblock && specialobjects[i].crystalid > 0)
                            addinfo = "1,0";
                        if (specialobjects[i].type == SpecialTile.platform)
                            addinfo = "0," + specialobjects[i].platformtype;
                        if (specialobjects[i].type == SpecialTile.platform)
                            addinfo = specialobjects[i].conveyordirection + "," + specialobjects[i].platformtype;
                        // The last field is the hard-mode-only flag as 1 or 0.
                        streamWriter.WriteLine("ME4," + specialobjects[i].type + "," + specialobjects[i].pos1.X + "," + specialobjects[i].pos1.Y + "," + specialobjects[i].pos2.X + "," +
                                            specialobjects[i].pos2.Y + "," + specialobjects[i].rect.X + "," + specialobjects[i].rect.Y + "," + specialobjects[i].rect.Width + "," + specialobjects[i].rect.Height + "," + enemyqueueindex + ","
                                            + addinfo + "," + (specialobjects[i].hardmodeonly ? "1" : "0"));

                    }
                }
                // Acid objects use ME2 with the same geometry fields and a fixed 0,-1 tail instead
                // of a lock index and extra data.
                for (int i = 0; i < specialobjectsacid.Count(); i++)
                {
                    if (specialobjectsacid[i].save)
                        streamWriter.WriteLine("ME2," + specialobjectsacid[i].type + "," + specialobjectsacid[i].pos1.X + "," + specialobjectsacid[i].pos1.Y + "," + specialobjectsacid[i].pos2.X + "," +
                                        specialobjectsacid[i].pos2.Y + "," + specialobjectsacid[i].rect.X + "," + specialobjectsacid[i].rect.Y + "," + specialobjectsacid[i].rect.Width + "," + specialobjectsacid[i].rect.Height + ",0,-1");
                }

                // Closing the writer flushes its buffered text into the file before the image
                // step.
                streamWriter.Close();
                fileStream.Close();

                // Renders the whole terrain into an offscreen target the size of the play area. A
                // depth buffer of the same size is swapped in for the draw, and the previous one
                // is restored afterwards.
                RenderTarget2D texturecopy = new RenderTarget2D(device, playwidth, playheight, 1, SurfaceFormat.Color);
                Rectangle tilerect = new Rectangle(0, 0, screenwidth, screenheight);
                DepthStencilBuffer oldbuffer = device.DepthStencilBuffer;
                DepthStencilBuffer tempbuffer = new DepthStencilBuffer(device, playwidth, playheight, DepthFormat.Depth16);
                device.DepthStencilBuffer = tempbuffer;
                device.SetRenderTarget(0, texturecopy);
                // The tiles are drawn in immediate mode between the Begin and End of
                // thresholdEffect's first pass.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                thresholdEffect.Begin();
                thresholdEffect.CurrentTechnique.Passes[0].Begin();
                device.Clear(ClearOptions.Target, Color.Black, 1f, 0);
                // Tiles are drawn column by column as screen-sized rectangles: Y resets for each
                // column and X advances after it. Example: with 800x600 tiles, tile [2,1] lands at
                // (1600, 600).
                for (int x = 0; x < numterraingraphics; x++)
                {
                    tilerect.Y = 0;
                    for (int y = 0; y < numterraingraphicsy; y++)
                    {
                        spriteBatch.Draw(terraingraphics[x, y], tilerect, Color.White);
                        tilerect.Y += screenheight;
                    }
                    tilerect.X += screenwidth;
                }
                thresholdEffect.CurrentTechnique.Passes[0].End();
                thresholdEffect.End();
                spriteBatch.End();
                // Switching back to the default target and restoring the old depth buffer come
                // before the rendered texture is read.
                SetDefaultTarget(device);
                device.DepthStencilBuffer = oldbuffer;
                Texture2D texturecopytexture = texturecopy.GetTexture();
                // The PNG shares the text file's base name.
                texturecopytexture.Save(filename + "png", ImageFileFormat.Png);
                device.Textures[0] = null; // 'fix' the buffer again
                // The temporary depth buffer and render target are created on every save and
                // disposed here.
                tempbuffer.Dispose();
                texturecopy.Dispose();
                worked = true;
            }
            catch (IOException e)
            {
                // Only IOException is caught here, replacing the success message; worked stays
                // false, so the previous files are kept.
                savemessage = "Save failed: file in use by another program.";
                savemessagetime = 240;
                saved = false;
            }
            // After a real save, the previous save's files are deleted when they used a different
            // name, so a rename replaces the old pair. Errors while deleting are ignored.
            if (worked && !temporary)
            {
                textfilepath = filename + "txt";
                try
                {
                    if (levelpathprevious + "txt" != textfilepath)
                    {
                        File.Delete(levelpathprevious + "png");
                        File.Delete(levelpathprevious + "txt");
                    }
                }
                catch { }
                // levelpathprevious keeps the trailing dot, matching the comparison in the
                // numbering loop.
                levelpathprevious = filename;
                isnewlevel = false;
            }
            return worked;
        }

        /// <summary>
        /// Returns the level name with every character that is not a letter or digit removed. Only
        /// when nothing remains does it fall back to num written in base 36 with lowercase digits,
        /// prefixed by 7. Example: "My Level!" gives "MyLevel"; an empty name with num 71 gives 71
        /// % 36 = 35, which becomes 'z', then 1, so "71z".
        /// </summary>
        public static string CreateFileName(long num, string levelname)
        {
            // Walking from the end means each Remove shifts only characters already checked.
            for (int i = levelname.Length - 1; i >= 0; i--)
                if (!char.IsLetter(levelname[i]) && !char.IsDigit(levelname[i]))
                    levelname = levelname.Remove(i, 1);
            if (levelname.Length > 0)
                return levelname;
            string base36 = "";
            while (num > 0)
            {
                long convert = num % 36;
                if (convert < 10)
                    base36 = convert + base36;
                else
                    base36 = (char)(convert - 10 + 97) + base36;
                num /= 36;
            }
            // Adding the int 7 to a string concatenates the character 7 in front; a num of zero or
            // less yields just "7".
            base36 = 7 + base36;
            return base36;
        }

        /// <summary>
        /// Reads three consecutive fields starting at startingindex as red, green and blue.
        /// Convert.ToByte throws if a field is not a number from 0 to 255.
        /// </summary>
        public Color DataToColor(string[] data, int startingindex)
        {
            return new Color(Convert.ToByte(data[startingindex]), Convert.ToByte(data[startingindex + 1]), Convert.ToByte(data[startingindex + 2]));
        }

        /// <summary>
        /// Recomputes portal membership for every queued enemy from the current type-5 special
        /// objects, using each portal's hitpoints as its count of enclosed entries. Undo and Redo
        /// call it after entries change.
        /// </summary>
        public static void SetEnemyQueuePortalStatus()
        {
            // portal status
            for (int i = 0; i < specialobjects.Count(); i++)
                if (specialobjects[i].type == 5)
                    specialobjects[i].hitpoints = 0;
            // The old inPortal value is kept in wasInPortal before the per-entry flags are
            // cleared.
            foreach (var e in enemyqueue)
            {
                if (e.inPortal)
                    e.wasInPortal = true;
                e.inPortal = false;
                e.inDeletingPortal = false;
                e.currentportal = null;
                e.iskey = false;
                // Entries of type -1 or 23 never join a portal or become keys.
                if (e.type != -1 && e.type != 23)
                {
                    for (int i = 0; i < specialobjects.Count(); i++)
                    {
                        // Containment uses the truncated position. If portals overlap, each one's
                        // count grows, and the last match becomes currentportal.
                        if (specialobjects[i].type == 5 && !specialobjects[i].deleted && specialobjects[i].rect.Contains(new Point((int)e.position.X, (int)e.position.Y)))
                        {
                            specialobjects[i].hitpoints++;
                            e.inPortal = true;
                            e.currentportal = specialobjects[i];
                            // Outside hard mode, an entry in a hard-mode-only portal is marked as
                            // being in a deleting portal.
                            if (specialobjects[i].hardmodeonly && !hardmode)
                                e.inDeletingPortal = true;
                        }
                        // An entry becomes a key when any special object is locked by it, compared
                        // by reference.
                        if ((object)specialobjects[i].lockenemyqueue == (object)e)
                            e.iskey = true;
                    }
                }
            }
            // Runs as a separate pass because it needs every entry's inDeletingPortal. An entry
            // whose portal is locked by an entry in a deleting portal counts as outside.
            foreach (var e in enemyqueue)
                if (e.currentportal != null && e.currentportal.lockenemyqueue != null && e.currentportal.lockenemyqueue.inDeletingPortal)
                    e.inPortal = false;
            // Adds live targets among enemies, excluding deleted ones and those flagged
            // noaddtoenemycounter, to the queued targets not in a portal.
            int outsideportalcount = enemies.Count(p => p.isTarget && !p.delete && p.isEnemy && !p.noaddtoenemycounter) + // enemies
                      enemyqueue.Count(p => p.target == 1 && !p.inPortal); // enemyqueue
            targetsoutsideportals = outsideportalcount;
            foreach (var e in enemies)
                if (e is Perbeg)
                    (e as Perbeg).connectiondead = true;

            // Metal blocks are refreshed last because in edit mode their hard-only state comes
            // from the currentportal values just set.
            if (editmode)
                UpdateHardModeOnlyMetalBlocks();
        }

        /// <summary>
        /// For each metal block, decides whether it is hard-mode-only: outside edit mode from its
        /// own flag, in edit mode from whether its locking entry sits in a hard-mode-only portal.
        /// Only blocks found hard-only are passed on, with the last argument true when the hard
        /// mode menu is not active.
        /// </summary>
        public static void UpdateHardModeOnlyMetalBlocks()
        {
            for (int j = 0; j < specialobjects.Count(); j++)
                if (specialobjects[j].type == SpecialTile.metalblock)
                {
                    bool hardOnly = specialobjects[j].hardmodeonly;
                    if (editmode)
                        hardOnly = specialobjects[j].lockenemyqueue != null &&
                                   specialobjects[j].lockenemyqueue.currentportal != null &&
                                   specialobjects[j].lockenemyqueue.currentportal.hardmodeonly;
                    if (hardOnly)
                        UpdateMetalGroundTerrainMap(specialobjects[j], false, hardOnly && !InHardModeMenu());
                }
        }

        /// <summary>
        /// Returns the index of the nearest queued enemy within 50 units of the cursor (2500 is 50
        /// squared), or -1 when none is that close or editing is paused or off. The strict
        /// comparison keeps the lower index on ties. Example: an entry 30 units away (900) is
        /// picked; one exactly 50 away (2500) is not.
        /// </summary>
        public static int GetClosestEnemyToCursor()
        {
            if (editpaused || !editmode)
                return -1;
            float dist = 2500;
            int enemynum = -1;
            for (int i = 0; i < enemyqueue.Count(); i++)
            {
                // Subtracting camera from the cursor X puts it in the same space as enemy
                // positions.
                if (DistanceSq(enemyqueue[i].position, new Vector2(editpos2.X - camera, editpos2.Y)) < dist)
                {
                    dist = DistanceSq(enemyqueue[i].position, new Vector2(editpos2.X - camera, editpos2.Y));
                    enemynum = i;
                }
            }
            return enemynum;
        }

        /// <summary>
        /// Returns the index of the queued enemy nearest to e, skipping e itself by reference and
        /// with no distance limit. Returns -1 when there is no other entry.
        /// </summary>
        public static int GetClosestEnemyQueue(EnemyQueue e, bool includefirst)
        {
            includefirst = true;
            // A dist of -1 means nothing has been found yet, so the first entry that passes the
            // checks below is taken whatever its distance.
            float dist = -1;
            int enemynum = -1;
            for (int i = 0; i < enemyqueue.Count(); i++)
            {
                if (DistanceSq(enemyqueue[i].position, e.position) < dist || dist < 0)
                {
                    if ((object)enemyqueue[i] != (object)e)
                    {
                        if (i > 0 || includefirst)
                        {
                            dist = DistanceSq(enemyqueue[i].position, e.position);
                            enemynum = i;
                        }
                    }
                }
            }
            return enemynum;
        }

        /// <summary>
        /// Plays a click and sends 10 white-to-black particles outward at 36-degree steps with
        /// speed 5. Adding camera turns the screen position into a world position; Vector2 is a
        /// struct, so the caller's value is unchanged.
        /// </summary>
        public void CreateEffect(Vector2 position)
        {
            Sound.Play("click", 1f, 1f);
            position.X += camera;
            for (int i = 0; i < 10; ++i)
                new Particle(position, AngleToVector(i * (float)Math.PI * 2f / 10f) * 5f, 2, 3f, 0f, Color.White, Color.Black, rand.Next(-15, 16), rand.Next(8, 15));
        }

        public void DeleteEffect(Vector2 position)
        {
            position.X += camera;
            // area scales the effect. With 20, spark speed before the divide by 10 is at most
            // 70*20/95, about 14.7, spark size is 5*20/95, about 1.05, and the sound volume is
            // clamp(20/50)*0.75 = 0.3.
            int area = 20;
            int partnum = 25;
            for (int i = 0; i < partnum; ++i)
            {
                Vector2 speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 70 * (area / 95f);
                new Particle(position, speed / 10f, 2, 5f * (area / 95f), 0f, Color.White, Color.Red, rand.Next(-10, 10), rand.Next(5, 30));
            }
            for (int i = 0; i < 15; i++)
            {
                float scale = (float)rand.NextDouble() * 5f;
                // Each fire particle starts up to 10 units from the point and moves at 1 to 4
                // units in a random direction. Its lifetime is 1 to 49, and its negative scaleadd
                // is its scale divided by 10 to 29.
                ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                float randspawndist = rand.Next(0, 10);
                float randangle = MathHelper.ToRadians(rand.Next(0, 360));
                particle.position = position;
                particle.position.X += (float)Math.Cos(randangle) * randspawndist;
                particle.position.Y += (float)Math.Sin(randangle) * randspawndist;
                randspawndist = (float)rand.NextDouble() * 3 + 1;
                randangle = MathHelper.ToRadians(rand.Next(0, 360));
                particle.speed.X = (float)Math.Cos(randangle) * randspawndist;
                particle.speed.Y = (float)Math.Sin(randangle) * randspawndist;
                particle.scale = new Vector2(scale, scale);
                particle.angle = randangle;
                particle.deletetime = rand.Next(1, 50);
                particle.scaleadd = new Vector2(-scale / rand.Next(10, 30));

            }
            ShakeScreen(10, 10);
            Sound.Play("explode", MathHelper.Clamp((area / 50f), 0, 1) * .75f, RandUnit() * .3f - .4f, true, position);
            BigExplosion(position, 30, .4f, .3f, Color.Red);
        }

        /// <summary>
        /// True when the cursor, converted to world space, is within 15 units of the polygon's
        /// first vertex (compared squared, 225). Needs at least one vertex.
        /// </summary>
        public bool WillClosePolygon()
        {
            return DistanceSq(editpos2 + new Vector2(-camera, 0), editterrainpolygon[0]) < 15 * 15;
        }

        /// <summary>
        /// Even-odd ray cast. Each edge from vertex j (the previous vertex, wrapping from the last)
        /// to vertex i that crosses the point's Y toggles inside when the crossing lies left of the
        /// point. The half-open Y test counts a shared vertex once and skips horizontal edges, so
        /// the division never has a zero denominator. Example: for square
        /// (0,0),(10,0),(10,10),(0,10) and point (5,5), only the left edge crosses, at X 0 &lt; 5,
        /// so inside. An empty polygon returns false.
        /// </summary>
        public bool PointInTerrainPolygon(Vector2 point)
        {
            int i, j = editterrainpolygon.Count - 1;
            bool inside = false;
            for (i = 0; i < editterrainpolygon.Count; i++)
            {
                if (editterrainpolygon[i].Y < point.Y && editterrainpolygon[j].Y >= point.Y || editterrainpolygon[j].Y < point.Y && editterrainpolygon[i].Y >= point.Y)
                    if (editterrainpolygon[i].X <= point.X || editterrainpolygon[j].X <= point.X)
                        if (editterrainpolygon[i].X + (point.Y - editterrainpolygon[i].Y) / (editterrainpolygon[j].Y - editterrainpolygon[i].Y) * (editterrainpolygon[j].X - editterrainpolygon[i].X) < point.X)
                            inside = !inside;
                j = i;
            }
            return inside;
        }

        /// <summary>
        /// Reverts the change stored at undodata[numberofundos] and moves it to the redo side; does
        /// nothing while editgrabbing is set or when no undo remains. Type 0 holds enemies, type 1
        /// land, type 2 both. Example: with 3 undos and 0 redos, entry 3 is reverted, leaving 2
        /// undos and 1 redo.
        /// </summary>
        public void Undo(bool isLevelLoading)
        {
            if (editgrabbing)
                return;
            if (numberofundos > 0)
            {
                if (undodata[(int)numberofundos].type == 0 || undodata[(int)numberofundos].type == 2)
                    undodata[(int)numberofundos].UpdateEnemies(false);
                if (undodata[(int)numberofundos].type == 1 || undodata[(int)numberofundos].type == 2)
                    undodata[(int)numberofundos].UpdateLand(false);

                // With isLevelLoading set, the terrain refresh, particle sweep and sound are
                // skipped.
                if (!isLevelLoading)
                    UpdateTerrainGraphics(false, false);

                numberofundos--;
                numberofredos++;

                if (!isLevelLoading)
                {
                    // A screen-tall particle starts at the right edge and sweeps left; Redo
                    // mirrors it from the left edge.
                    int direction = -1;
                    Color c = GetDistortionColor(AngleTo(Vector2.Zero, new Vector2(direction, 0)), 1);
                    new Particle(new Vector2(screenwidth / 2 - direction * screenwidth / 2, screenheight / 2 + cameray), new Vector2(direction * 80, 0), 0, 30f, 30f, c, c, 0f, 20, new Vector2(.15f, 1), new Vector2(.15f, 1), 0, 7);
                    Sound.Play("shot2", 1f, 0);
                }

                // Bunny stacks and portal membership are recomputed so they match the restored
                // entries.
                Waihnt.AccountForBunnyStacks();
                SetEnemyQueuePortalStatus();
            }
        }

        /// <summary>
        /// Increments numberofundos before applying, the mirror of Undo's apply-then-decrement, so
        /// both use the same index for a change. After the example in Undo, a redo reapplies entry
        /// 3 forwards.
        /// </summary>
        public void Redo(bool isLevelLoading)
        {
            if (editgrabbing)
                return;
            if (numberofredos > 0)
            {
                numberofundos++;
                if (undodata[(int)numberofundos].type == 0 || undodata[(int)numberofundos].type == 2)
                    undodata[(int)numberofundos].UpdateEnemies(true);
                if (undodata[(int)numberofundos].type == 1 || undodata[(int)numberofundos].type == 2)
                    undodata[(int)numberofundos].UpdateLand(true);

                if (!isLevelLoading)
                    UpdateTerrainGraphics(false, false);

                numberofredos--;

                if (!isLevelLoading)
                {
                    int direction = 1;
                    Color c = GetDistortionColor(AngleTo(Vector2.Zero, new Vector2(direction, 0)), 1);
                    new Particle(new Vector2(screenwidth / 2 - direction * screenwidth / 2, screenheight / 2 + cameray), new Vector2(direction * 80, 0), 0, 30f, 30f, c, c, 0f, 20, new Vector2(.15f, 1), new Vector2(.15f, 1), 0, 7);
                    Sound.Play("shot2", 1f, .5f);
                }
                Waihnt.AccountForBunnyStacks();
                SetEnemyQueuePortalStatus();
            }
        }

        /// <summary>
        /// Overload that records a change from the old enemy queue alone, passing null for both
        /// lists and the current specialobjects.
        /// </summary>
        public void UpdateUndoList(int type, List<EnemyQueue> oldqueue)
        {
            UpdateUndoList(type, oldqueue, (List<Vector3>)null, (List<Vector2>)null, true, specialobjects);
        }
    }
}
