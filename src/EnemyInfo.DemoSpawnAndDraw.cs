/*
 * Runs single-enemy demonstrations, renders the two-list info screen, and prepares and searches a
 * five-column description table, all through static state shared across this partial class.
 * SpawnEnemy spawns one enemy with its drop fields zeroed, adjusts it by concrete type, and calls
 * ResizeLevel, which replaces the terrain map with an empty one of the chosen height. Draw builds
 * each frame in a fixed order of additive, immediate-mode sprite batches: sky or black bar,
 * rainbow borders, titles, both entry lists, queued font layers, an optional picture, then the
 * text overlays. Draw reads cursor, camera, cameray, frame and the per-index percentages array,
 * which SpawnEnemy does not touch. AddBreaksInEnemyDescriptions pads the description table with
 * blank rows, which shifts row indices, and GetEnemyDescription then looks up a row by name and
 * subname.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    partial class EnemyInfo
    {
        /// <summary>
        /// Counts enemies that are neither flagged dead nor at zero or fewer hitpoints; true when
        /// none remain, which includes an empty enemy list.
        /// </summary>
        static bool AllEnemiesDead()
        {
            return Main.enemies.Count(p => !p.dead && p.hitpoints > 0) == 0;
        }

        /// <summary>
        /// Spawns one enemy for display, then applies adjustments by concrete type. Each check is
        /// an independent if, so an enemy matching several types gets all of their changes, in
        /// source order. Position offsets come after the spawn, so they move the enemy from
        /// wherever SpawnAuto placed it.
        /// </summary>
        static void SpawnEnemy(int type, int subtype, int version, Vector2 position)
        {
            // timesincespawn is set to 60 at the end of this method, so a value under 30 here
            // means at least that much of the counter has passed; only then does the wide
            // CollisionRadiusEnemy call run, centred at (-100, 0) with 10000 for both extents and
            // an empty int array.
            if (timesincespawn < 30)
            {
                Main.CollisionRadiusEnemy(new Vector2(-100, 0), 10000, 10000, -1, new int[] { });
            }

            // Folds subtype into 0 to 2 for non-negative input, e.g. 4 becomes 1; a negative
            // subtype keeps its sign under the C# remainder operator.
            subtype = subtype % 3;

            // Assigned to the static field before SpawnAuto, so the value is already in place when
            // the spawn call runs.
            Main.Enemy.nextversion = version;
            Main.Enemy newenemy = Main.Enemy.SpawnAuto(type, subtype, 0, position, true);
            // The drop-related fields and option number are reset before the per-type branches,
            // and the Tasbeht branch may override the option number afterwards.
            newenemy.willdropweapon = false;
            newenemy.healthchance = 0;
            newenemy.ammochance = 0;
            newenemy.SetOptionNum(0);

            // DayeloTeleport is raised 100 px, its pentagon centre is raised a further 150 px, and
            // its teleport radius shrinks by 50.
            if (newenemy is Main.DayeloTeleport)
            {
                newenemy.position.Y -= 100;
                (newenemy as Main.DayeloTeleport).pentagoncenter.Y -= 150;
                (newenemy as Main.DayeloTeleport).teleportradius -= 50;
            }

            // Subtype 1 of Pokkaf takes 1 damage at its own position straight after spawning;
            // other subtypes are left untouched.
            if (newenemy is Main.Pokkaf && subtype == 1)
            {
                newenemy.Damage(newenemy.position, 1, -1, new int[0]);
            }

            // An odd version carries a flag in its low bit: e.g. version 5 becomes 2 by integer
            // division, and option 1 is set. Boss status is cleared and the first health-bar slot
            // is nulled, so no boss bar is shown for it.
            if (newenemy is Main.Tasbeht && version % 2 == 1)
            {
                newenemy.version = version / 2;
                newenemy.SetOptionNum(1);
                newenemy.isBoss = false;
                Main.Enemy.healthbardisplay[0] = null;
            }

            // Arena heights used below are 400, 500 or 600; ResizeLevel returns early when the
            // height is unchanged, so repeated spawns of the same size keep the current terrain.
            if (newenemy is Main.Maszylg)
            {
                ResizeLevel(500);
            }

            if (newenemy is Main.Zerynex)
            {
                ResizeLevel(400);
                newenemy.position.Y += 80;
                newenemy.position.X += 50;
            }

            if (newenemy is Main.ArikanS)
            {
                // Math.Sign gives -1, 0 or 1 here, so the enemy faces the player, with 0 when both
                // share an X coordinate.
                newenemy.direction = Math.Sign(Main.player.position.X - newenemy.position.X);
                ResizeLevel(400);
                newenemy.position.Y += 150;
            }

            if (newenemy is Main.ArikanD)
            {
                newenemy.direction = Math.Sign(Main.player.position.X - newenemy.position.X);
                ResizeLevel(400);
            }

            if (newenemy is Main.Krijyl || newenemy is Main.MagnaExchikke)
            {
                ResizeLevel(400);
                newenemy.position.Y += 100;
            }

            if (newenemy is Main.BurstKrijyl)
            {
                ResizeLevel(600);
                newenemy.position.Y += 150;
            }

            if (newenemy is Main.Vaerzet)
            {
                ResizeLevel(400);
                newenemy.position.Y += 150;
            }

            if (newenemy is Main.Exgal)
            {
                ResizeLevel(600);
                // Sets an absolute Y of 300 rather than an offset, unlike the other branches.
                newenemy.position.Y = 300;
            }

            if (newenemy is Main.Ulsev)
            {
                ResizeLevel(400);
            }

            if (newenemy is Main.Inkoyo)
            {
                ResizeLevel(500);
            }

            if (newenemy is Main.Desibon)
            {
                ResizeLevel(400);
            }

            if (newenemy is Main.Eadrarm)
            {
                ResizeLevel(600);
            }

            if (newenemy is Main.Terebryll)
            {
                newenemy.position.Y -= 20;
                newenemy.position.X += 100;
                ResizeLevel(500);
            }

            if (newenemy is Main.JumboExchikke || newenemy is Main.Ghemzaw || newenemy is Main.AncientKrijyl)
            {
                ResizeLevel(400);
                newenemy.position.Y += 50;
            }

            // Restarts the spawn counter that the check at the top of this method compares against
            // 30.
            timesincespawn = 60;
        }

        /// <summary>
        /// Replaces the terrain with an empty map of width playwidth and the given height.
        /// playheight is assigned first because the new array size and the DestroyTerrainBox
        /// rectangle both read it. The water level is then moved to the new height. If the height
        /// already matches, nothing changes and the existing terrain survives.
        /// </summary>
        static void ResizeLevel(int height)
        {
            if (height == Main.playheight)
            {
                return;
            }

            Main.playheight = height;
            byte[,] newterrainmap = new byte[Main.playwidth, Main.playheight];
            for (int x = 0; x < Main.playwidth; x++)
            {
                for (int y = 0; y < Main.playheight; y++)
                {
                    newterrainmap[x,y] = 0;
                }
            }
            // Swaps in the new array only after it is fully filled, so the old map stays in place
            // until then.
            Main.terrainmap = newterrainmap;
            Main.DestroyTerrainBox(Vector2.Zero, new Rectangle(0, 0, Main.playwidth, Main.playheight));
            Main.waterlevel = Main.playheight;
        }

        /// <summary>
        /// Composes the whole screen from separate Begin/End sprite-batch passes. Every pass uses
        /// additive blending and immediate sorting, so later passes layer over earlier ones. Each
        /// effect Begin and pass Begin is matched by an End before its batch ends.
        /// </summary>
        public static void Draw(GraphicsDevice device, SpriteBatch spriteBatch, Font font, Effect textEffect, Texture2D textbg, Effect auroraEffect, Texture2D clouds, Texture2D clouds2, Texture2D transition, Input input)
        {
            // Frame rectangle for the border: x 19 to 781 and y 30 to playheightsmooth minus 30,
            // then grown 30 px on every side. For example, playheightsmooth 400 gives x -11 to 811
            // and y 0 to 400.
            int xmin = 19;
            int xmax = 781;
            int ymin = 30;
            int ymax = (int)(Math.Round(playheightsmooth) - 30);

            int border = 30;
            xmin -= border;
            ymin -= border;
            xmax += border;
            ymax += border;

            // Sampler slots 1 and 2 get the transition and cloud textures for the aurora pass;
            // slot 1 is switched to textbg before the text passes.
            device.Textures[1] = transition;

            device.Textures[2] = clouds;

            // The aurora scrolls at half the text scroll rate, with unit texture scale.
            auroraEffect.Parameters["texturescroll"].SetValue(Main.textscroll / 2);
            auroraEffect.Parameters["texturescale"].SetValue(new Vector2(1, 1));

            // When the enemy at the cursor is named "Exgal" and the enemy list is open, a plain
            // black bar from ymax to the screen bottom replaces the clouds and all rainbow
            // borders.
            if (dataenemies[cursor].GetName() == "Exgal" && currentmenu == EnemyInfoMenu.EnemyList)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                spriteBatch.Draw(Main.whitepixel, new Rectangle(0, ymax, Main.screenwidth, Main.screenheight - ymax), Color.Black);
                spriteBatch.End();
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

                auroraEffect.Begin();
                auroraEffect.CurrentTechnique.Passes[0].Begin();

                Color skycolor = new Color(1f, 1f, 1f, 1f);
                float rotatecloud = cameray;
                // Blends cameray toward a transition-driven value, weighted by 1 - |cameray|. At
                // cameray 0 with percentages[0] equal to transitiontime this gives (1 - 0.5) *
                // -1.5 = -0.75. At cameray of 1 or -1 it stays at cameray.
                rotatecloud = MathHelper.Lerp(cameray, ((float)percentages[0] / (float)transitiontime - 0.5f) * -1.5f, 1f - Math.Abs(cameray));

                // Negative values tint from white toward dark red, reaching it at -1; positive
                // values tint toward green, reaching it at 1.
                if (rotatecloud < 0)
                {
                    skycolor = Color.Lerp(new Color(0.5f, 0f, 0f, 0.5f), skycolor, rotatecloud + 1);
                }
                else
                {
                    skycolor = Color.Lerp(skycolor, new Color(0f, 0.5f, 0f, 0.5f), rotatecloud);
                }

                // The cloud source rectangle scrolls 100 px per camera unit horizontally and
                // starts at playheightsmooth + (cameray + 1) * 400 vertically. Its size matches
                // the destination, so the clouds are not scaled.
                Rectangle cloudsource = new Rectangle((int)(camera * 100), (int)Math.Round(playheightsmooth + (cameray + 1) * 400), Main.screenwidth, Main.screenheight - ymax);
                spriteBatch.Draw(clouds2, new Rectangle(0, ymax, Main.screenwidth, Main.screenheight - ymax), cloudsource, skycolor);

                auroraEffect.CurrentTechnique.Passes[0].End();
                auroraEffect.End();
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                // The rainbow border around the frame rectangle, with its colour phase advancing
                // by frame / 120.
                Main.DrawBorderRainbow(spriteBatch, Main.whitepixel, Main.gradienttrans, Main.gradientmirror, frame / 120f, 1f, 1f, 3, (xmin + xmax) / 2, (ymin + ymax) / 2, xmax - xmin, ymax - ymin);

                if (currentmenu == EnemyInfoMenu.MiscList || currentmenu == EnemyInfoMenu.EnemyList)
                {
                    // Walks the first entry of each column after the first (i / numpercolumn is
                    // the column index). A vertical divider is drawn when that entry's category
                    // differs from the previous column's first entry. For example, with
                    // numpercolumn 9, i = 18 is column 2, drawn at x = 260 * (2 - camera). Both
                    // menus use the datamisc categories here.
                    for (int i = numpercolumn; i < datamisc.Length; i += numpercolumn)
                    {
                        if (datamisc[i].category != datamisc[i - numpercolumn].category)
                        {
                            Main.DrawBorderRainbow(spriteBatch, Main.whitepixel, Main.gradienttrans, Main.gradientmirror, frame / 120f + i * 0.3f, 1f, 1f, 2, (int)(260 * (i / numpercolumn - camera)), ymax + (Main.screenheight - ymax) / 2 + 5 + (int)((1f - cameray) * 300), -2, Main.screenheight - ymax);
                        }
                    }
                }

                spriteBatch.End();
            }

            device.Textures[1] = textbg;
            textEffect.Parameters["texturescroll"].SetValue(Main.textscroll);

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

            // Draws the two section titles, 0 and 1, driven by percentages[0] and percentages[1].
            // At cameray 0 they sit at y 385 and 515. Alpha is full while a title is within 100 px
            // of y 450, fades to zero at 150 px, and the title is skipped once it is fully
            // transparent.
            for (int i = 0; i < 2; i++)
            {
                // Title size grows from 50 to 55 as its percentage goes from 0 to transitiontime.
                float percentagescale = 50 + 5 * percentages[i] / (float)transitiontime;
                int h = 120;
                Vector2 titlepos = new Vector2(400, 450 + (i - 0.5f) * 130 - cameray * 400);
                Color titlecolor = Color.Lerp(Color.Gray, Color.White, (float)percentages[i] / transitiontime);
                titlecolor.A = (byte)(255 * MathHelper.Clamp((1f - Math.Abs(titlepos.Y - 450) / 150) * 3, 0, 1));

                if (titlecolor.A > 0)
                {
                    string[] titletext;
                    Color barcolor;
                    if (i == 0)
                    {
                        titletext = new String[] { "Bestiary", "All the various Constructs", "you face in the simulation." };
                        barcolor = Color.Blue;
                    }
                    else
                    {
                        titletext = new String[] { "Encyclopedia", "Information on characters,", "concepts, and locations." };
                        barcolor = Color.Red;
                    }

                    // Half-height of the highlight bar: 0 to 60 px over the transition, e.g. 30 at
                    // halfway. A zero or negative percentage gives no bar.
                    int titlebar = (int)(h * percentages[i] / (float)transitiontime / 2f);
                    if (titlebar > 0)
                    {
                        barcolor.A = 50;
                        spriteBatch.Draw(Main.whitepixel, new Rectangle(0, (int)titlepos.Y - titlebar, 800, titlebar * 2), barcolor);

                        spriteBatch.Draw(Main.whitepixel, new Rectangle(0, (int)titlepos.Y - titlebar - 2, 800, 2), Color.White);
                        spriteBatch.Draw(Main.whitepixel, new Rectangle(0, (int)titlepos.Y + titlebar, 800, 2), Color.White);
                    }

                    Color datacolor = titlecolor;

                    // A title blinks when any entry in its list is both seen and new; in the
                    // second list, entries marked skip do not count.
                    bool datain = false;
                    if (i == 0)
                    {
                        foreach (var e in dataenemies)
                        {
                            if (e.isSeen && e.isnew)
                            {
                                datain = true;
                            }
                        }
                    }
                    else
                    {
                        foreach (var e in datamisc)
                        {
                            if (e.isSeen && e.isnew && !e.skip)
                            {
                                datain = true;
                            }
                        }
                    }

                    // Red alternates between 100 and 255 every 20 frames. The colour is then
                    // lifted toward white by half the progress and darkened toward black by half
                    // the remaining progress.
                    if (datain)
                    {
                        datacolor = new Color((byte)100, (byte)100, (byte)255);

                        if (frame % 40 < 20)
                        {
                            datacolor.R = 255;
                        }

                        datacolor = Color.Lerp(datacolor, Color.White, (float)percentages[i] / transitiontime / 2);
                        datacolor = Color.Lerp(datacolor, Color.Black, (1 - (float)percentages[i] / transitiontime) / 2);
                    }

                    // The main title moves up by 60 px and uses alt font 1. The font is reset to 0
                    // straight after so that later strings use the default.
                    titlepos.Y -= h / 2;
                    font.UseAltFont(1);
                    font.DrawStringCenterOneFrame(titletext[0], titlepos, datacolor, (int)percentagescale, (int)percentagescale);
                    font.UseAltFont(0);

                    // Shadow colour keeps the title's alpha with black RGB. Subtitles use 65% of
                    // the title size, e.g. 50 becomes 32.5 and is truncated to 32 when drawn. Each
                    // shadow is drawn first, offset by 2 px, under its coloured line.
                    datacolor = titlecolor;
                    datacolor.R = 0;
                    datacolor.G = 0;
                    datacolor.B = 0;

                    percentagescale *= 0.65f;

                    titlepos.Y += 6;
                    font.DrawStringCenterOneFrame(titletext[1], titlepos + new Vector2(2, percentagescale * 1.15f + 2), datacolor, (int)percentagescale, (int)percentagescale);
                    font.DrawStringCenterOneFrame(titletext[2], titlepos + new Vector2(2, percentagescale * 1.95f + 2), datacolor, (int)percentagescale, (int)percentagescale);

                    font.DrawStringCenterOneFrame(titletext[1], titlepos + new Vector2(0, percentagescale * 1.15f), titlecolor, (int)percentagescale, (int)percentagescale);
                    font.DrawStringCenterOneFrame(titletext[2], titlepos + new Vector2(0, percentagescale * 1.95f), titlecolor, (int)percentagescale, (int)percentagescale);
                }
            }
            spriteBatch.End();

            // Draws the enemy list, then the misc list 800 px lower. Both lists share one cursor
            // and index the same percentages array by entry position.
            for (int list = 0; list < 2; list++)
            {
                EnemyInfoEntry[] data;

                if (list == 0)
                {
                    data = dataenemies;
                }
                else
                {
                    data = datamisc;
                }

                // The text effect is skipped for a list whose cursor entry is named "Exgal". A
                // cursor past the end of the list leaves the effect on.
                bool usetext = true;
                if (cursor < data.Length)
                {
                    if (data[cursor].GetName() == "Exgal")
                    {
                        usetext = false;
                    }
                }

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                if (usetext)
                {
                    textEffect.Begin();
                    textEffect.CurrentTechnique.Passes[0].Begin();
                }

                for (int i = 0; i < data.Length; i++)
                {
                    // 0 percentage gives 0.5. The value reaches 0 at -transitiontime / 2 and 1 at
                    // transitiontime / 2 or above.
                    float opacitydiminish = (float)percentages[i] / transitiontime + 0.5f;
                    opacitydiminish = MathHelper.Clamp(opacitydiminish, 0, 1);

                    Color datacolor = Color.White;

                    // Colour precedence: skipped entries are yellow; unseen entries are pale red
                    // fading to black; seen and new entries blink like the titles; all others are
                    // white fading to black.
                    if (data[i].skip)
                    {
                        datacolor = new Color(255, 255, 0);
                    }
                    else
                    {
                        if (!data[i].isSeen)
                        {
                            datacolor = new Color((byte)255, (byte)100, (byte)100);
                            datacolor = Color.Lerp(datacolor, Color.Black, 1 - opacitydiminish);
                        }
                        else
                        {
                            if (data[i].isnew)
                            {
                                datacolor = new Color((byte)100, (byte)100, (byte)255);

                                if (frame % 40 < 20)
                                {
                                    datacolor.R = 255;
                                }

                                datacolor = Color.Lerp(datacolor, Color.White, opacitydiminish / 2);
                                datacolor = Color.Lerp(datacolor, Color.Black, (1 - opacitydiminish) / 3);
                            }
                            else
                            {
                                datacolor = Color.Lerp(datacolor, Color.Black, 1 - opacitydiminish);
                            }
                        }
                    }

                    // Column i / numpercolumn, row i % numpercolumn. For example, with
                    // numpercolumn 9, i = 10, camera 0 and cameray -1, the position is x 312 and y
                    // 367, plus 800 for the second list.
                    Vector2 dataposition = new Vector2(52 + 260 * (i / numpercolumn - camera), 320 + (i % numpercolumn) * 47 - (cameray + 1) * 400);
                    dataposition.Y += list * 800;

                    // Width runs from 22 to 26 over the transition. A negative percentage also
                    // shrinks the height, e.g. at -transitiontime the width is 18 and the height
                    // is halved to 9.
                    float textwidth = 22 + percentages[i] * 4 / transitiontime;
                    float textheight = textwidth;
                    if (percentages[i] < 0)
                    {
                        textheight *= 1f - (float)(-percentages[i]) / (transitiontime * 2f);
                    }

                    // Height scales from 0 at playheightsmooth - 10 up to full at
                    // playheightsmooth, so entries above that line vanish over a 10 px ramp.
                    textheight *= MathHelper.Clamp((dataposition.Y - (playheightsmooth - 10)) / 10f, 0, 1);

                    // Drawing is skipped for zero height and for entries more than 50 px below the
                    // screen.
                    if (textheight > 0 && dataposition.Y < Main.screenheight + 50)
                    {
                        // The special "Exgal" layout applies only to the enemy list; in the misc
                        // list these entries fall through to normal drawing. After drawing,
                        // continue skips the normal name, arrow and serial.
                        if (data[i].GetName() == "Exgal" || data[cursor].GetName() == "Exgal")
                        {
                            if (list == 0)
                            {
                                float shake = 0f;
                                textheight = 22;
                                textwidth = 22;

                                if (data[cursor].GetName() == "Exgal" && data[i].GetName() != "Exgal")
                                {
                                    // Seeding with i + 3 gives each entry the same jitter every
                                    // frame: an offset of -20 to 19 px on each axis and a shake
                                    // between -0.1 and 0.1.
                                    Random r = new Random(i + 3);
                                    dataposition.X += r.Next(-20, 20);
                                    dataposition.Y += r.Next(-20, 20);
                                    shake = ((float)(r.NextDouble()) - 0.5f) / 5f;

                                    datacolor = Color.Gray;
                                }
                                else if (data[cursor].GetName() == "Exgal")
                                {
                                    datacolor = Color.Red;
                                }

                                textheight += 15;
                                dataposition.Y -= 8;

                                font.UseAltFont(2);
                                // Upper-case name in alt font 2, with a black copy 5 px higher and
                                // 10 px taller behind it.
                                font.DrawStringOneFrame(data[i].GetName().ToUpper(), dataposition + new Vector2(0, -5), Color.Black, (int)textwidth + 10, (int)textheight + 10, shake);
                                font.DrawStringOneFrame(data[i].GetName().ToUpper(), dataposition, datacolor, (int)textwidth + 10, (int)textheight, shake);
                                font.UseAltFont(0);

                                
                                continue;
                            }
                        }

                        // Entries slide left by up to 10 px as their percentage rises and are then
                        // snapped to whole pixels.
                        float opacityscaling = (float)percentages[i] / transitiontime;
                        dataposition.X -= percentages[i] * 10 / transitiontime;
                        dataposition = Main.RoundVector(dataposition);

                        int extraspace = 0;

                        // Bosses and the entry named "Ulsev" get a marker drawn from character
                        // code 24 in alt font 1. The arrow is then shifted 19 px further left to
                        // make room for it.
                        if (data[i].isBoss || data[i].GetName() == "Ulsev")
                        {
                            font.UseAltFont(1);
                            font.DrawStringOneFrame(((char)24).ToString(), dataposition + new Vector2(-textwidth * 1.2f, -textheight * 0.6f), datacolor, (int)(textwidth * 1.5f), (int)(textheight * 1.5f));
                            font.UseAltFont(0);
                            extraspace = 1;
                        }

                        // Entries with an empty serial number get a larger name, 1.3 times as wide
                        // and 1.4 times as tall, raised by 0.4 of its height.
                        if (data[i].serialnumber == "")
                        {
                            dataposition.Y -= textheight * 0.4f;
                            textwidth *= 1.3f;
                            textheight *= 1.4f;
                        }

                        // Each arrow is drawn twice, black then white 2 px to the left, and bobs 3
                        // px on a sine of frame / 8. Its width scales with opacityscaling, so it
                        // has no width at 0 percentage.
                        for (int color = 0; color < 2; color++)
                        {
                            if (list == 0)
                            {
                                font.DrawStringOneFrame(">", dataposition + new Vector2(-textwidth * 1f + (float)Math.Sin(frame / 8f) * 3 - extraspace * 19 - color * 2, -textheight * 0.3f), color == 1 ? Color.White : Color.Black, (int)(textwidth * 1.3f * opacityscaling), (int)(textheight * 1.3f));
                            }
                            else
                            {
                                font.DrawStringOneFrame(">", dataposition + new Vector2(-textwidth * 0.75f + (float)Math.Sin(frame / 8f) * 3 - color * 2, 0), color == 1 ? Color.White : Color.Black, (int)(textwidth * 1f * opacityscaling), (int)(textheight * 1f));
                            }
                        }

                        // The name is drawn over a black shadow at (2, 2), and the serial number
                        // is drawn above it at 0.9 scale.
                        font.DrawStringOneFrame(data[i].GetName(), dataposition + new Vector2(2, 2), new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 255), (int)textwidth, (int)textheight);
                        font.DrawStringOneFrame(data[i].GetName(), dataposition, datacolor, (int)textwidth, (int)textheight);
                        font.DrawStringOneFrame(data[i].serialnumber, dataposition + new Vector2(0, -textheight * 0.6f), datacolor, (int)(textwidth * 0.9f), (int)(textheight * 0.9f));
                    }
                }

                if (usetext)
                {
                    textEffect.CurrentTechnique.Passes[0].End();
                    textEffect.End();
                }
                spriteBatch.End();
            }

            // Calls font.DrawAllStrings(2, 0) under the text effect, placed after both lists and
            // before the picture so its output layers between them.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            font.DrawAllStrings(2, 0);
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();

            // A 1024x512 picture is cropped to 350 px wide, and an 800x600 one is treated as full
            // screen.
            if (picture != null)
            {
                int picturescaling = picture.Width;
                if (picture.Width == 1024 && picture.Height == 512)
                {
                    picturescaling = 350;
                }
                if (picture.Width == 800 && picture.Height == 600)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                    // The full-screen picture appears once opacity reaches 0.5. The black overlay
                    // alpha follows -cos(2 pi o) * 0.5 + 0.5: 0.5 at o = 0.25 and 1 at o = 0.5, so
                    // the swap happens under full black. At exactly 0 or 1 the overlay is skipped.
                    if (pictureopacity >= 0.5)
                    {
                        spriteBatch.Draw(picture, new Rectangle(0, 0, 800, 600), Color.White);
                    }
                    if (pictureopacity != 0 && pictureopacity != 1)
                    {
                        spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, 800, 600), new Color(0, 0, 0, (float)Math.Cos(pictureopacity * MathHelper.Pi * 2) * -0.5f + 0.5f));
                    }
                    spriteBatch.End();
                }
                else
                {
                    // A height of 600 inverts the bob direction. A picture narrower than 370 px is
                    // centred in a 370 px area with integer halving, e.g. 300 wide gives 35.
                    // rightAligned overrides this and places the picture against x 800.
                    float sign = 1;
                    if (picture.Height == 600)
                    {
                        sign = -1;
                    }

                    float leftedge = 0;
                    if (picturescaling < 370)
                    {
                        leftedge = (370 - picturescaling) / 2;
                    }
                    if (rightAligned)
                    {
                        leftedge = 800 - picturescaling;
                    }

                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
                    Main.enemyEffect.Begin();
                    Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
                    // Origin is the picture centre, bottom-aligned at y 600 with a 0 to 10 px bob.
                    // Scale is (opacity, 3 - 2 * opacity): opacity 0.5 gives (0.5, 2) and 1 gives
                    // (1, 1), so the picture narrows into place as it fades in.
                    spriteBatch.Draw(picture, new Vector2(picturescaling / 2 + leftedge, 600 - picture.Height / 2 + ((float)Math.Sin(frame / 30f) + 1) * 5 * sign), new Rectangle(0, 0, picturescaling, picture.Height), new Color(1f, 1f, 1f, pictureopacity), 0f, new Vector2(picturescaling / 2, picture.Height / 2), new Vector2(pictureopacity, 3 - pictureopacity * 2), SpriteEffects.None, 0f);
                    Main.enemyEffect.CurrentTechnique.Passes[0].End();
                    Main.enemyEffect.End();
                    spriteBatch.End();
                }
            }

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);

            // hiddentext hides these string layers, the details matte and the hint below.
            if (!hiddentext)
            {
                font.DrawAllStrings(2, 1);
                font.DrawAllStrings(2, 2);
            }

            if (currentmenu == EnemyInfoMenu.Details && !hiddentext)
            {
                // The matte is full width, except for the negative-type entry named "Ploctite",
                // whose width goes from 450 to 750 as detailspagefloat goes from 0 to 1.
                int mattewidth = 800;
                if (datacurrent[cursor].type < 0)
                {
                    if (datacurrent[cursor].name == "Ploctite")
                    {
                        mattewidth = (int)MathHelper.Lerp(450, 750, MathHelper.Clamp(detailspagefloat, 0, 1));
                    }
                }
                int mattey = (int)Math.Ceiling(matteheight);
                spriteBatch.Draw(Main.whitepixel, new Rectangle(0, mattey - 40, mattewidth, 600 - mattey), new Color(0f, 0f, 0f, 0.5f));
                // 800/screenwidth cancels screenwidth, so the hint sits at (798, 582) in 800x600
                // coordinates at any resolution. It shows the key bound to "Super Shot".
                font.DrawStringRightOneFrameShadow(input.GetKeyName("Super Shot", true) + ": Disable text", new Vector2(Main.screenwidth * (800.0f / Main.screenwidth) - 2, Main.screenheight * (600.0f / Main.screenheight) - 18), Color.DarkGray, Color.Black, 18, 18, 2, 2);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            // menuscroll is zeroed before each group of layer-1 strings. Layers 0 and 1 draw under
            // the text effect, and layers 2 and 3 draw in the final plain pass.
            PauseMenu.menuscroll = Vector2.Zero;
            if (!hiddentext)
            {
                font.DrawAllStrings(1, 0);
                font.DrawAllStrings(1, 1);
            }
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None);
            PauseMenu.menuscroll = Vector2.Zero;
            if (!hiddentext)
            {
                font.DrawAllStrings(1, 2);
                font.DrawAllStrings(1, 3);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Pads the description table so every "Header" row starts at a multiple of 9, then appends
        /// one blank row. For example, a header arriving when 13 rows are collected gets 5 blank
        /// rows first, so it lands at index 18. A header at index 0 needs no padding. Rows keep
        /// five columns, and the table is rebuilt from the list at the end.
        /// </summary>
        public static void AddBreaksInEnemyDescriptions()
        {
            List<string[]> rows = new List<string[]>();
            for (int i = 0; i < enemydescriptions.GetLength(0); i++)
            {
                string[] row = new string[5];
                for (int j = 0; j < 5; j++)
                {
                    row[j] = enemydescriptions[i, j];
                }

                if (row[0] == "Header")
                {
                    while (rows.Count() % 9 != 0)
                    {
                        rows.Add(new string[] { "", "", "", "", "" });
                    }
                }

                rows.Add(row);
            }
            rows.Add(new string[] { "", "", "", "", "" });

            enemydescriptions = new string[rows.Count(), 5];
            for (int i = 0; i < enemydescriptions.GetLength(0); i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    enemydescriptions[i, j] = rows[i][j];
                }
            }
        }

        /// <summary>
        /// Scans every row, so the last row matching both name and subname wins. With no match, row
        /// 0 is used. The result is column 2 + type, so types 0 to 2 fit the five columns.
        /// </summary>
        public static string GetEnemyDescription(string name, string subname, int type)
        {
            int index_out = 0;
            for (int i = 0; i < enemydescriptions.GetLength(0); i++)
            {
                if (enemydescriptions[i,0] == name && enemydescriptions[i,1] == subname)
                {
                    index_out = i;
                }
            }

            return enemydescriptions[index_out, 2 + type];
        }
    }
}
