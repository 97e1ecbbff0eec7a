/*
 * Editor support for the partial Main class: it records undo snapshots of enemy and terrain edits,
 * keeps and draws the glowing edit cursor with its fading trail, places the right-click menu,
 * starts a level test, and runs and draws the enemy picker. The picker's logic and draw methods
 * share enemyselectmenu (a row of EnemyInfo.enemydescriptions), enemyselectmenu2 (a version index
 * 0–2), enemyselectversionmenuopen and the scrolling enemyselectmenucamera. Rows are matched to
 * entries of enemytypes/enemysubtypes by comparing names, and rows without a match are shown but
 * can't be chosen. UpdateCursorTrails keeps editposlastframe, which the next frame's trail
 * interpolation starts from.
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
        /// <summary>
        /// Shorthand for the full overload with no previous enemy queue, so a type 0 or 2 record
        /// stores a null oldqueue.
        /// </summary>
        public void UpdateUndoList(int type, List<Vector3> landtochange, List<Vector2> landtoupdate, bool createland, List<SpecialTile> tilesold)
        {
            UpdateUndoList(type, null, landtochange, landtoupdate, createland, tilesold);
        }
        /// <summary>
        /// Pushes one undo record. Type 0 stores the enemy queue, type 1 stores terrain and special
        /// tiles, and type 2 stores both. Any new edit sets the redo count to zero, so an undone
        /// step can't be redone after fresh changes. numberofundos always indexes the newest
        /// record.
        /// </summary>
        public void UpdateUndoList(int type, List<EnemyQueue> oldqueue, List<Vector3> landtochange, List<Vector2> landtoupdate, bool createland, List<SpecialTile> tilesold)
        {
            numberofredos = 0;

            // When the stack is full, every record moves down one slot. This drops the oldest
            // record and frees index maxundos for the new one. Because the loop reads
            // undodata[maxundos], the array needs at least maxundos + 1 slots.
            if (numberofundos == maxundos)
            {
                for (int u = 0; u < maxundos; u++)
                {
                    undodata[u] = undodata[u + 1];
                }
                undodata[numberofundos] = new UndoData();

                // The current queue is copied into a new list, so later adds or removals don't
                // change this snapshot. EnemyQueue is a class, though, so the entries themselves
                // are still shared.
                if (type == 0 || type == 2) { undodata[numberofundos].oldqueue = oldqueue; undodata[numberofundos].enemyqueue = new List<EnemyQueue>(enemyqueue); }
                if (type == 1 || type == 2)
                {
                    // The land lists are kept as passed in. The special tiles, both before and
                    // after the edit, go through CloneSpecialTiles, so later changes to
                    // specialobjects don't reach this record.
                    undodata[numberofundos].landtochange = landtochange;
                    undodata[numberofundos].landtoupdate = landtoupdate;
                    undodata[numberofundos].createland = createland;
                    undodata[numberofundos].specialtilesold = CloneSpecialTiles(tilesold);
                    undodata[numberofundos].specialtiles = CloneSpecialTiles(specialobjects);
                }
                undodata[numberofundos].type = type;
            }
            else
            {
                // The count goes up before the write. Starting from a count of 0, the first record
                // therefore lands in slot 1.
                numberofundos++;
                undodata[numberofundos] = new UndoData();

                if (type == 0 || type == 2) { undodata[numberofundos].oldqueue = oldqueue; undodata[numberofundos].enemyqueue = new List<EnemyQueue>(enemyqueue); }
                if (type == 1 || type == 2)
                {
                    undodata[numberofundos].landtochange = landtochange;
                    undodata[numberofundos].landtoupdate = landtoupdate;
                    undodata[numberofundos].createland = createland;
                    undodata[numberofundos].specialtilesold = CloneSpecialTiles(tilesold);
                    undodata[numberofundos].specialtiles = CloneSpecialTiles(specialobjects);
                }
                undodata[numberofundos].type = type;
            }
        }
        /// <summary>
        /// Builds the cursor trail as a list with the newest point first. Each frame, the stored
        /// points are first shifted by the camera's movement. New points are then spaced along the
        /// path from last frame's cursor position to the current one.
        /// </summary>
        public void UpdateCursorTrails()
        {
            for (int p = 0; p < oldcursorpositions.Count(); p++)
            {
                oldcursorpositions[p] = AddCameraMovement(oldcursorpositions[p]);
            }

            if (oldcursorpositions.Count() > 0)
            {
                    // editposlastframe is kept without the camera offset, so the distance is
                    // measured in level space. Any distance under 10 is raised to 10, so even a
                    // still cursor runs about ten interpolation steps.
                    float cursormovedistance = (float)Math.Sqrt(DistanceSq(editposlastframe, editpos + new Vector2(-camera, 0)));
                    if (cursormovedistance < 10) { cursormovedistance = 10; }

                    // The loop runs about once per pixel moved. Each step adds 1/15 to
                    // mousetrailpercent, and a point is inserted each time that passes 1. For
                    // example, a 150 px move gives about 150 steps and about 10 new points. A
                    // still cursor adds 10/15 per frame, so it drops a point only every second
                    // frame or so. The leftover fraction carries over to the next frame.
                    for (float percent = 0; percent < 1; percent += (1f / cursormovedistance))
                    {
                        mousetrailpercent += (1f / 15);
                        if (mousetrailpercent >= 1f)
                        {
                            // The last position is shifted back by the camera before the lerp, so
                            // that both ends are in screen space like editpos.
                            oldcursorpositions.Insert(0, Vector2.Lerp(editposlastframe + new Vector2(camera, 0), editpos, percent));
                            mousetrailpercent--;
                        }
                    }
                
            }
            else
            {
                // An empty trail is seeded with the current position, so the interpolation branch
                // always has a start point.
                oldcursorpositions.Insert(0, editpos);
            }

                // Points past cursortraillength are trimmed from the end, which always removes the
                // oldest points.
                while (oldcursorpositions.Count() > cursortraillength)
                {
                    oldcursorpositions.RemoveAt(cursortraillength);
                }

            
            // This must run each frame, because the next call measures and interpolates from this
            // value.
            editposlastframe = editpos + new Vector2(-camera, 0);
        }
        /// <summary>
        /// Chooses the cursor tint. The hard view wins first. Otherwise the edit type decides, and
        /// within terrain or features, the active tool decides. A paused editor or an open
        /// right-click menu overrides everything with white.
        /// </summary>
        public Color CursorColor()
        {
            Color cursorcolor;
            if (edithardview)
            {
                // This is the only branch that sets a partly transparent alpha. The trail scales
                // its fade by that alpha.
                cursorcolor = new Color(255, 0, 0, 140);
            }
            else if (edittype == EditType.Enemies)
            {
                if (editgrabbing)
                {
                    cursorcolor = new Color(255, 200, 255);
                }
                else
                {
                    cursorcolor = new Color(255, 140, 255);
                }
            }
            else if (edittype == EditType.Terrain)
            {
                if (placeplayerspawn)
                {
                    cursorcolor = new Color(255, 255, 128);
                }
                else if (createland)
                {
                    cursorcolor = new Color(100, 130, 255);
                }
                else
                {
                    cursorcolor = new Color(255, 120, 100);
                }
            }
            else
            {
                if (featuretype == 0)
                {
                    if (featuresubtype == 1)
                    {
                        cursorcolor = new Color(255, 128, 255);
                    }
                    else
                    {
                        cursorcolor = new Color(128, 128, 128);
                    }
                }
                else if (featuretype == 1)
                {
                    cursorcolor = new Color(128, 255, 255);
                }
                else if (featuretype == 2)
                {
                    cursorcolor = new Color(255, 200, 100);
                }
                else if (featuretype == 3)
                {
                    cursorcolor = new Color(128, 255, 128);
                }
                else
                {
                    cursorcolor = new Color(255, 255, 255);
                }
            }
            if (editpaused || rightclickmenuactive)
            {
                cursorcolor = Color.White;
            }
            return cursorcolor;
        }
        /// <summary>
        /// Draws every trail point except the last one in the list, from oldest to newest, so newer
        /// sprites overlap older ones. The cursor shader scrolls the clouds texture, bound to slot
        /// 1, by editcursoranim.
        /// </summary>
        public void DrawCursorTrails()
        {
            Color cursorcolor = CursorColor();
            float angle = 0;
            // While the camera is dragged with a long right click, the sprite turns toward the
            // camera's movement direction, offset by a fixed -69 degrees. Otherwise the angle
            // stays 0.
            if (input.RightClickLong(this) && !editpaused)
            {
                if (cameramove != 0 || cameramovey != 0)
                {
                    angle = Main.AngleTo(Vector2.Zero, new Vector2(cameramove, cameramovey));
                    angle += MathHelper.ToRadians(-69);
                }
            }

            device.Textures[1] = clouds;
            cursorEffect.Parameters["texturescroll"].SetValue(editcursoranim);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
            cursorEffect.Begin();
            cursorEffect.CurrentTechnique.Passes[0].Begin();
            for (int p = oldcursorpositions.Count() - 2; p >= 0; p--)
            {
                // Alpha falls off linearly with age. For example, with cursortraillength 20, point
                // 5 gets (1 - 0.25) * 0.8 = 0.6 of the tint's alpha. A tint alpha of 140 lowers
                // that further, to about 0.33.
                float percent = (float)p / (float)cursortraillength;
                // Trail points are stored without the vertical camera offset, so cameray is
                // subtracted only when drawing.
                spriteBatch.Draw(particlegraphics, oldcursorpositions[p] + new Vector2(0, -(float)cameray), new Rectangle(405, 193, 62, 62),
                    new Color(cursorcolor, (1-percent) * 0.8f * cursorcolor.A/255), angle, new Vector2(22, 20), 0.78f, SpriteEffects.None, 0);
            }
            cursorEffect.CurrentTechnique.Passes[0].End();
            cursorEffect.End();
            spriteBatch.End();
        }
        /// <summary>
        /// Draws the cursor itself with the same tint, rotation and shader setup as the trail. It
        /// uses two sprite regions stacked at the same origin and at scale 0.8, slightly larger
        /// than the trail's 0.78.
        /// </summary>
        public void DrawCursor()
        {
            Color cursorcolor = CursorColor();
            float angle = 0;
            if (input.RightClickLong(this) && !editpaused)
            {
                if (cameramove != 0 || cameramovey != 0)
                {
                    angle = Main.AngleTo(Vector2.Zero, new Vector2(cameramove, cameramovey));
                    angle += MathHelper.ToRadians(-69);
                }
            }

            device.Textures[1] = clouds;
            cursorEffect.Parameters["texturescroll"].SetValue(editcursoranim);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
            cursorEffect.Begin();
            cursorEffect.CurrentTechnique.Passes[0].Begin();


            spriteBatch.Draw(particlegraphics, editpos + new Vector2(0, -(float)cameray), new Rectangle(405, 193, 62, 62), cursorcolor, angle, new Vector2(22, 20), 0.8f, SpriteEffects.None, 0);
            spriteBatch.Draw(particlegraphics, editpos + new Vector2(0, -(float)cameray), new Rectangle(469, 193, 62, 62), cursorcolor, angle, new Vector2(22, 20), 0.8f, SpriteEffects.None, 0);

            cursorEffect.CurrentTechnique.Passes[0].End();
            cursorEffect.End();
            spriteBatch.End();
        }
        /// <summary>
        /// Opens the right-click menu as an 80×120 box at the cursor's screen position. It is then
        /// nudged one pixel at a time until it sits inside a 32 px margin. Because the top and left
        /// checks run after the bottom and right ones, they win when the screen is too small for
        /// both.
        /// </summary>
        public void RightClickMenu()
        {
            rightclickmenuactive = true;
            rightclickmenu = new Rectangle((int)editpos.X, (int)editpos.Y - cameray, 80, 120);
            while (rightclickmenu.Bottom > screenheight - 32)
            {
                rightclickmenu.Y--;
            }
            while (rightclickmenu.Top < 32)
            {
                rightclickmenu.Y++;
            }
            while (rightclickmenu.Right > screenwidth - 32)
            {
                rightclickmenu.X--;
            }
            while (rightclickmenu.Left < 32)
            {
                rightclickmenu.X++;
            }
            // Sets editmenu back to 0 each time the menu opens.
            editmenu = 0;
        }
        /// <summary>
        /// Clears the strings in font slots 0–2 with a vertical stretch effect and asks for the
        /// MissionTest mode. The switch itself happens wherever nextmode is applied.
        /// </summary>
        private void TestLevel()
        {
            font.EraseStrings(0, -1, AppearEffect.StretchVertical);
            font.EraseStrings(1, -1, AppearEffect.StretchVertical);
            font.EraseStrings(2, -1, AppearEffect.StretchVertical);
            nextmode = GameMode.MissionTest;
        }

        private void LockedEnemiesError()
        {
            ErrorMessage("This is a boss level and enemies are locked! `You can still move them around, though.");
        }
        /// <summary>
        /// Runs one frame of the enemy picker. The picker is a grid of 9 rows per column over
        /// EnemyInfo.enemydescriptions, with an optional submenu of three versions. Keyboard moves
        /// are applied first and mouse hovering after, so the mouse wins when active. A mouse click
        /// is turned into Select, so both inputs share the confirm path.
        /// </summary>
        private void EnemySelectMenuLogic()
        {
            int unsortedmaxselection = EnemyInfo.enemydescriptions.GetLength(0) - 2;
            // This is the largest column index the camera may scroll to. For example, with 47
            // description rows: (45 / 9) - 2 = 3.
            int sortedmaxselection = unsortedmaxselection / 9 - 2;

            if (!enemyselectversionmenuopen)
            {
                int oldselection = enemyselectmenu;
                if (input.DownRepeat())
                {
                    enemyselectmenu++;
                }
                if (input.UpRepeat())
                {
                    enemyselectmenu--;
                }
                if (input.RightRepeat())
                {
                    enemyselectmenu += 9;
                }
                if (input.LeftRepeat())
                {
                    enemyselectmenu -= 9;
                }

                // The lookup clamps its index, so an index out of range maps to the first or last
                // row. The explicit range check further down is what rejects such moves.
                int sortedindex = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                if (sortedindex < 0 && enemyselectmenu - oldselection != 0)
                {

                    // For a single-row step, the search keeps going in the same direction until it
                    // reaches a selectable row or the list bound.
                    if (Math.Abs(enemyselectmenu - oldselection) == 1)
                    {
                        while (sortedindex < 0 && enemyselectmenu > 0 && enemyselectmenu < EnemyInfo.enemydescriptions.GetLength(0))
                        {
                            enemyselectmenu += Math.Sign(enemyselectmenu - oldselection);
                            sortedindex = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                        }
                    }
                    else
                    {
                        // For a column jump, the search first walks up toward the top of the
                        // column (a multiple of 9) looking for a selectable row. Failing that, it
                        // walks forward.
                        while (enemyselectmenu % 9 != 0 && sortedindex < 0)
                        {
                            enemyselectmenu--;
                            sortedindex = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                        }
                        while (sortedindex < 0 && enemyselectmenu < EnemyInfo.enemydescriptions.GetLength(0))
                        {
                            enemyselectmenu++;
                            sortedindex = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                        }
                    }

                }
                // Any search that ends unselectable or outside the list restores the previous row.
                // The move sound only plays for a real change.
                if (sortedindex < 0 || enemyselectmenu >= EnemyInfo.enemydescriptions.GetLength(0) || enemyselectmenu < 0)
                {
                    enemyselectmenu = oldselection;
                }
                else if (enemyselectmenu != oldselection)
                {
                    Sound.Play("menumove", 1);
                }
            }
            else
            {
                int oldselection = enemyselectmenu2;
                // Versions wrap modulo 3 to skip unavailable slots, and the range check afterwards
                // undoes a wrap. For example, pressing up at 0 with version 2 available gives -1,
                // which is then reverted to 0. The submenu only opens when version 1 or 2 exists,
                // so these loops always find a true entry.
                if (input.Down() == input.push)
                {
                    enemyselectmenu2++;
                    while (!currentenemyversions[enemyselectmenu2 % 3])
                    {
                        enemyselectmenu2++;
                    }
                }
                if (input.Up() == input.push)
                {
                    enemyselectmenu2--;
                    while (!currentenemyversions[(enemyselectmenu2 + 3) % 3])
                    {
                        enemyselectmenu2--;
                    }
                }
                if (enemyselectmenu2 < 0)
                {
                    enemyselectmenu2 = oldselection;
                }
                if (enemyselectmenu2 > 2)
                {
                    enemyselectmenu2 = oldselection;
                }
                if (oldselection != enemyselectmenu2)
                {
                    Sound.Play("menumove", 1);
                }
            }

            if (input.mouseactive)
            {
                if (!enemyselectversionmenuopen)
                {
                    int oldselection = enemyselectmenu;
                    // Turns the mouse position into a grid cell, with 280 px per column (shifted
                    // by the camera) and 31 px per row from y=130. For example, with the camera at
                    // 0 and the mouse at (300, 192): column round(0.67) = 1, row 2, so index 11.
                    int mousecol = (int)Math.Round((input.MouseX() / 280d) - 0.4f + enemyselectmenucamera);
                    int mouserow = (int)Math.Round((input.MouseY() - 130d) / 31d);
                    enemyselectmenu = mousecol * 9 + mouserow;

                    // Rows 0–8 are checked separately, because a row overflow would otherwise land
                    // in the next column's index.
                    if (enemyselectmenu < 0 || enemyselectmenu >= EnemyInfo.enemydescriptions.GetLength(0) ||
                        mouserow < 0 || mouserow >= 9 ||
                        EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu) < 0)
                    {
                        enemyselectmenu = oldselection;
                    }
                    if (oldselection != enemyselectmenu)
                    {
                        Sound.Play("menumove", 1);
                    }

                    // Edge scrolling works as follows. Once the mouse is more than 20% of the
                    // width from the center, the excess beyond 0.2 (capped at 0.3) scrolls the
                    // camera by an eighth of it per frame. At the far right edge, dx = -0.5, which
                    // becomes -0.3, so the camera moves +0.0375 columns per frame.
                    float dx = (screenwidth / 2 - input.MouseX()) / (float)screenwidth;
                    if (Math.Abs(dx) > 0.2f)
                    {
                        dx = MathHelper.Clamp(dx, -0.5f, 0.5f);
                        dx -= Math.Sign(dx) * 0.2f;
                        enemyselectmenucamera -= dx / 8;
                    }
                }
                else
                {
                    // Maps the mouse to versions 0–2 using 20 px bands around the middle of the
                    // screen. Values above and below are clamped to the outer bands. An
                    // unavailable version is never hovered.
                    int mouseselect = 1 + (int)MathHelper.Clamp(((float)Math.Round((input.MouseY() - screenheight / 2 + 10) / 20f)), -1, 1);
                    if (currentenemyversions[mouseselect] && enemyselectmenu2 != mouseselect)
                    {
                        Sound.Play("menumove", 1);
                        enemyselectmenu2 = mouseselect;
                    }
                }
                if (input.LeftClick(this) == input.push)
                {
                    // Turns the click into a Select press, which the branch below handles in the
                    // same way as a key.
                    input.OverrideKey("Select");
                }
            }
            else
            {
                // Without a mouse, the camera aims to show one column to the left of the
                // selection. It closes a fifth of the remaining gap each frame.
                int cameratarget = enemyselectmenu / 9 - 1;
                cameratarget = (int)MathHelper.Clamp(cameratarget, 0, sortedmaxselection);
                enemyselectmenucamera += (cameratarget - enemyselectmenucamera) / 5f;
            }



            enemyselectmenucamera = MathHelper.Clamp(enemyselectmenucamera, 0, sortedmaxselection);

            // Confirming disables input for two frames, and editnoinput is set, so the same press
            // doesn't also act in the editor.
            if (input.Select() == input.push)
            {
                input.DisableInputForFrames(2);
                Sound.Play("menuselect", 1);

                // In the version submenu, the highlighted version is committed together with the
                // enemy under the grid selection, and both menus close.
                if (enemyselectversionmenuopen)
                {
                    int sorted = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                    if (sorted >= 0)
                    {
                        enemyselectversionmenuopen = false;
                        enemyselectmenuopen = false;
                        enemyselectversion = enemyselectmenu2;
                        editmenuoptions[0] = sorted;
                        editmenuoptions[1] = -1;
                        editmenuoptions[4] = 0;
                        editmenuoptions[5] = 0;
                    }
                }
                else
                {
                    int sorted = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                    if (sorted >= 0)
                    {
                        bool[] versions;
                        versions = Main.Enemy.GetEnemyVersions(enemytypes[sorted], enemysubtypes[sorted]);
                        // The submenu opens only when version 1 or 2 exists, starting on version
                        // 0. Otherwise the enemy is committed straight away as version 0.
                        if (versions[1] || versions[2])
                        {
                            enemyselectmenu2 = 0;
                            enemyselectversionmenuopen = true;
                            currentenemyversions = versions;
                        }
                        else
                        {
                            enemyselectversion = 0;
                            enemyselectmenuopen = false;
                            editmenuoptions[0] = sorted;
                            editmenuoptions[1] = -1;
                            editmenuoptions[4] = 0;
                            editmenuoptions[5] = 0;
                        }
                    }


                }
                
                editnoinput = true;
            }
            else if (input.Back() == input.push || input.RightClickShort(this))
            {
                Sound.Play("menuselect", 1);
                if (enemyselectversionmenuopen)
                {
                    enemyselectversionmenuopen = false;
                    enemyselectmenu2 = 0;
                }
                else
                {
                    enemyselectmenuopen = false;
                }
                editnoinput = true;
            }


        }
        /// <summary>
        /// Finds the entry in enemytypes/enemysubtypes whose first and second names equal the two
        /// name columns of a description row. Returns -1 when no entry matches. Out-of-range rows
        /// are clamped first, so -3 checks row 0.
        /// </summary>
        private int EnemySelectMenuGetSortedFromUnsorted(int index)
        {
            index = (int)MathHelper.Clamp(index, 0, EnemyInfo.enemydescriptions.GetLength(0) - 1);
            for (int i = 0; i < enemytypes.Length; i++)
            {
                if (EnemyInfo.enemydescriptions[index, 0] == EnemyNames[enemytypes[i]] && EnemyInfo.enemydescriptions[index, 1] == EnemyNames2[enemytypes[i], enemysubtypes[i]])
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Reverse lookup: finds the first description row whose names match a given enemy entry.
        /// The index is wrapped by the row count first, so a value of -1 is read as the last row.
        /// Returns 0 when nothing matches.
        /// </summary>
        private int EnemySelectMenuGetUnsortedFromSorted(int index)
        {
            index += EnemyInfo.enemydescriptions.GetLength(0);
            index %= EnemyInfo.enemydescriptions.GetLength(0);
            for (int i = 0; i < EnemyInfo.enemydescriptions.GetLength(0); i++)
            {
                if (EnemyInfo.enemydescriptions[i, 0] == EnemyNames[enemytypes[index]] && EnemyInfo.enemydescriptions[i, 1] == EnemyNames2[enemytypes[index], enemysubtypes[index]])
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// Draws the picker in several sprite batches. These cover the window frame, the shader
        /// background, a preview of the current enemy, the grid of names, the lower description
        /// band, the optional version box, a property checklist and the description text. It only
        /// reads picker state and doesn't change it.
        /// </summary>
        private void EnemySelectMenuDraw()
        {
            int width = 400;
            int height = 240;
            int verticaloffset = -50;
            int startannouncerysize = 50;
            int startannouncery = 440 + verticaloffset + startannouncerysize;



            #region //Properties
            List<Enemy.EnemyProperty> currentproperties = currentlyselected.GetPropertyList();

            int propcol = 3;
            // Properties are laid out three per group. Integer division makes proppos a whole
            // number. For example, 7 properties give 3 rows and proppos = -1, so the box starts at
            // y = 415 + 30 = 445.
            int proprows = (int)Math.Ceiling((float)currentproperties.Count() / (float)propcol);
            int propheight = 30;
            int propwidth = 250;
            float proppos = (proprows - 1) / -2;
            Rectangle propbox = new Rectangle(screenwidth / 2 - (propwidth * propcol) / 2, (int)(415f - proppos * propheight), propwidth * propcol, propheight * proprows);

            
            #endregion

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
            DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, textscroll % 1, 1, 1, 2, screenwidth / 2, screenheight / 2 + verticaloffset + startannouncerysize, width * 2, height * 2);
            // startannouncerysize and verticaloffset cancel out here, so the 800×480 window sits
            // centered on the screen.
            spriteBatch.Draw(whitepixel, new Rectangle(screenwidth / 2 - width, screenheight / 2 - height + verticaloffset + startannouncerysize, width * 2, height * 2), new Color(0, 0, 0, 255));


            int boxTop = screenheight / 2 - height + verticaloffset + startannouncerysize + height * 2;
            spriteBatch.End();

            // The window shader reads transition from slot 1 and clouds from slot 2. Both slots
            // are cleared afterwards so later draws don't sample them.
            device.Textures[1] = transition;
            device.Textures[2] = clouds;
            windowEffect.Parameters["texturescroll"].SetValue(textscroll);
            windowEffect.Parameters["ystretch"].SetValue((float)width / (float)height);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
            windowEffect.Begin();
            windowEffect.CurrentTechnique.Passes[0].Begin();
            // The background is dimmed to 0.4 alpha while the version submenu is open, which makes
            // the submenu stand out.
            spriteBatch.Draw(gradient, new Rectangle(screenwidth / 2 - width, screenheight / 2 - height + verticaloffset + startannouncerysize, width * 2, height * 2), new Color(1, 0, 0, enemyselectversionmenuopen ? 0.4f : 0.8f));
            windowEffect.CurrentTechnique.Passes[0].End();
            windowEffect.End();
            spriteBatch.End();
            device.Textures[1] = null;
            device.Textures[2] = null;


            // The preview always uses option 0 and is drawn twice: first at (-1000, -1000), then
            // near the top center of the window.
            currentlyselected.SetOptionNum(0);
            currentlyselected.DrawInEditorBase(spriteBatch, enemytexture, shotgraphics, new Vector2(-1000), enemyEffectH, invincEffectEnemy);
            currentlyselected.DrawInEditorBase(spriteBatch, enemytexture, shotgraphics, new Vector2(screenwidth / 2, screenheight / 2 - height + 80 + verticaloffset), enemyEffectH, invincEffectEnemy);


            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);

            int unsortedselection;
            int xpos = 0;
            // ypos starts at -1, so the first row becomes 0. After row 8, the next row starts a
            // new column. This gives the same 9-row grid that the logic's ±9 steps and mouse
            // mapping assume.
            int ypos = -1;
            for (int i = 0; i < EnemyInfo.enemydescriptions.GetLength(0); i++)
            {
                if (ypos == 8)
                {
                    ypos = 0;
                    xpos++;
                }
                else
                {
                    ypos++;
                }

                unsortedselection = EnemySelectMenuGetSortedFromUnsorted(i);
                string text;
                Color textcolor;
                // A row with no matching enemy shows its second column in yellow. The picker logic
                // never lets it be selected.
                if (unsortedselection < 0)
                {
                    text = EnemyInfo.enemydescriptions[i, 1];
                    textcolor = Color.Yellow;
                }
                else
                {
                    text = EnemyNames[enemytypes[unsortedselection]];
                    if (EnemyNames2[enemytypes[unsortedselection], enemysubtypes[unsortedselection]] != "")
                    {
                        text += " (" + EnemyNames2[enemytypes[unsortedselection], enemysubtypes[unsortedselection]] + ")";
                    }
                    textcolor = Color.Gray;
                    if (i == enemyselectmenu && !enemyselectversionmenuopen)
                    {
                        // The selected name blinks between white and silver every 10 frames.
                        // Selection is only shown while the version submenu is closed.
                        if (frame % 20 < 10)
                        {
                            textcolor = Color.White;
                        }
                        else
                        {
                            textcolor = Color.Silver;
                        }
                        text = "- " + text;
                    }
                }

                font.DrawStringOneFrame(text, new Vector2((xpos - enemyselectmenucamera) * 280 + 20, ypos * 31 + 170 + verticaloffset), textcolor, 22, 22);

            }

            DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, textscroll % 1, 1, 1, 2, screenwidth / 2, startannouncery -16 + 100, screenwidth, 232);
            // The translucent band runs from 32 px above startannouncery (440) down to the window
            // bottom (boxTop). That is screen center plus 240.
            spriteBatch.Draw(whitepixel, new Rectangle(0, startannouncery - 32, screenwidth, boxTop - (startannouncery - 32)), new Color(0, 0, 0, 180));
            if (enemyselectversionmenuopen)
            {
                width = 100;
                height = 50;
                DrawBorder(spriteBatch, whitepixel, Color.White, 2, screenwidth / 2, screenheight / 2 +verticaloffset + 40, width * 2, height * 2);
                spriteBatch.Draw(gradient, new Rectangle(screenwidth / 2 - width, screenheight / 2 - height + verticaloffset + 40, width * 2, height * 2), new Color(50, 0, 0, 255));
                // Lists all three versions. Unavailable versions keep a gray tint with alpha 100
                // and halved green and blue, and the highlighted one blinks with dashes on both
                // sides.
                for (int v = 0; v < 3; v++)
                {
                    string text = "Type-" + Font.Greek(v);
                    Color textcolor = Color.Gray;
                    if (v == enemyselectmenu2)
                    {
                        if (frame % 20 < 10)
                        {
                            textcolor = Color.White;
                        }
                        else
                        {
                            textcolor = Color.Silver;
                        }
                        text = "- " + text + " -";
                    }
                    else if (!currentenemyversions[v])
                    {
                        textcolor.A = 100;
                        textcolor.G /= 2;
                        textcolor.B /= 2;
                    }
                    font.DrawStringCenterOneFrame(text, new Vector2(screenwidth / 2, screenheight / 2 + (v - 1) * 31 + verticaloffset - 16 + 40), textcolor, 22, 22); ;
                }
            }

            for (int p = 0; p < currentproperties.Count(); p++)
            {
                // p / propcol picks the horizontal slot and p % propcol the vertical slot. Each
                // group of three properties therefore stacks downward, and the next group starts
                // one propwidth to the right.
                int ax = p / propcol;
                int ay = p % propcol;
                ax = propbox.X + ax * propwidth;
                ay = propbox.Y + ay * propheight;
                Rectangle propdest = new Rectangle(ax, ay, propwidth, propheight);

                bool propvalue = currentproperties[p].value;
                propdest.Inflate(-2, -2);
                // The checkbox is two squares of the row's height: a white or dim gray frame, then
                // a black inset 2 px smaller on each side.
                spriteBatch.Draw(whitepixel, new Rectangle(propdest.X, propdest.Y, propdest.Height, propdest.Height), propvalue ? Color.White : Color.DimGray);
                propdest.Inflate(-2, -2);
                spriteBatch.Draw(whitepixel, new Rectangle(propdest.X, propdest.Y, propdest.Height, propdest.Height), Color.Black);

                if (propvalue)
                {

                    // A checked box gets an X made of two 45° strokes in each direction. A black
                    // stroke is drawn first, then a slightly smaller white one on top, giving the
                    // mark an outline.
                    for (int u = 0; u <= 1; u++)
                    {
                        for (int v = -1; v <= 1; v += 2)
                        {
                            spriteBatch.Draw(whitepixel, new Vector2(propdest.X + propdest.Height / 2, propdest.Center.Y), new Rectangle(0, 0, 2, 2),
                                u == 0 ? Color.Black : Color.White, v * (float)Math.PI / 4, Vector2.One, new Vector2(20 - u, 3 - u), SpriteEffects.None, 1);
                        }
                    }
                }
                font.DrawStringOneFrame(currentproperties[p].name, new Vector2(propdest.X + propdest.Height + 6, propdest.Y), propvalue?Color.White:Color.DimGray, 22, 22);
            }


            // The description shows version 0 unless the submenu is open, in which case it follows
            // the highlighted version.
            int currentselectionenemyversion = 0;
            if (enemyselectversionmenuopen)
            {
                currentselectionenemyversion = enemyselectmenu2;
            }
            unsortedselection = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
            if (unsortedselection >= 0)
            {
                string description = EnemyInfo.GetEnemyDescription(EnemyNames[enemytypes[unsortedselection]], EnemyNames2[enemytypes[unsortedselection], enemysubtypes[unsortedselection]], currentselectionenemyversion);
                font.DrawStringCenterOneFrameShadow(description, new Vector2(screenwidth / 2, startannouncery - 29), Color.LightYellow, Color.Black, 23, 23, 3, 3);
            }

            spriteBatch.End();
        }
        /// <summary>
        /// For every queue entry of type 27 subtype 1, the closest other queue entry found by
        /// GetClosestEnemyQueue becomes its protection target. The link is stored on the queue
        /// entry. When the entry has a spawned enemy, the link is also passed to that enemy cast as
        /// Konthet. With no candidate, both links are cleared to null.
        /// </summary>
        private void UpdateKonthetProtectings()
        {
            for (int q = 0; q < enemyqueue.Count(); q++)
            {
                if (enemyqueue[q].type == 27 && enemyqueue[q].subtype == 1)
                {
                    int nextqueue = GetClosestEnemyQueue(enemyqueue[q], true);
                    if (nextqueue >= 0)
                    {
                        if (enemyqueue[q].enemy != null)
                        {
                            (enemyqueue[q].enemy as Konthet).SetEnemyToProtect(enemyqueue[nextqueue].enemy);
                        }
                        enemyqueue[q].konthetprotecting = enemyqueue[nextqueue];
                    }
                    else
                    {
                        if (enemyqueue[q].enemy != null)
                        {
                            (enemyqueue[q].enemy as Konthet).SetEnemyToProtect(null);
                        }
                        enemyqueue[q].konthetprotecting = null;
                    }
                }
            }
        }
    }
}
