/*
 * Handles level-editor and menu housekeeping for the partial Main class. Breaking and placing
 * decorations edit the shared SpecialTile lists: PlaceDecorationTiles scatters seeded random
 * decorations onto terrain surfaces, and ClearDecorations removes them or breaks them through
 * BreakSpike. LavaPlaceLogic turns editor input into lava strips and saves undo snapshots when a
 * stroke ends. MainMenuInit resets game, camera and menu state, refreshes level totals through
 * UpdateUnlockedLevels, and picks the starting submenu. It then runs one menu loop and input pass
 * before respawning the display player. DrawMiscMenuText, EraseMiscMenuText and MainMenuExit
 * create and remove the menu's text layers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace kitty
{
    public partial class Main
    {
        /// <summary>
        /// Marks a tile as broken and gives it a break position, a random spin value and a launch
        /// velocity. For type 2 the position is pos1 plus pos2 scaled by 22, so pos1 (100,50) with
        /// pos2 (3,1) gives (166,72). For every other type, pos1 is used as is.
        /// </summary>
        public static void BreakSpike(SpecialTile t)
        {
            Vector2 pos;
            if (t.type == 2)
            {
                pos.X = t.pos1.X + t.pos2.X * 22;
                pos.Y = t.pos1.Y + t.pos2.Y * 22;
            }
            else
            {
                pos.X = t.pos1.X;
                pos.Y = t.pos1.Y;
            }
            // pos2 is read above before it is overwritten here, so the position must be computed
            // first.
            t.broken = true;
            t.breakpos = pos;
            // From here on pos2.X holds a random value in -10..10 and no longer an offset.
            t.pos2.X = rand.Next(-10, 11);
            // A random unit direction, then shifted by -2 on Y, so the tile gets an extra push in
            // the negative Y direction.
            t.breakspeed = Main.AngleToVector(Main.RandAngle());
            t.breakspeed.Y -= 2;

            if (t.type == 2)
            {
                // Sounds and the particle are placed at pos shifted by the camera. This is the
                // reverse of the minus-camera shift LavaPlaceLogic applies to editor positions.
                Main.Particle particle = new Main.Particle(pos + new Vector2((float)Main.camera, 0f), Vector2.Zero, 2, 3f, 0f, Color.White, Color.White, (float)Main.rand.Next(-10, 11), Main.rand.Next(8, 15));
                Sound.Play("shortlaser2", 0.7f, 1f, true, pos + new Vector2((float)camera, 0));
                Sound.Play("yolomowalk", 0.5f, 1f, true, pos + new Vector2((float)camera, 0));
            }
            else
            {
                // Point coordinates are integers, so this truncates. For example, 10 becomes 3 and
                // -10 becomes -3, which gives non-spike tiles a smaller value.
                t.pos2.X /= 3;
            }
        }
        /// <summary>
        /// Runs once per frame in the lava editing tool. While select or left click is pressed or
        /// held, it lays lava in three grid columns around the cursor. While back or a long right
        /// click is held, it shrinks and deletes lava near the cursor. Each continuous stroke
        /// produces one undo entry.
        /// </summary>
        private void LavaPlaceLogic()
        {
            // push is true only on the first frame of a press, and hold on later frames. Either
            // source, the select button or the left mouse button, counts.
            bool push = input.Select() == input.push || input.LeftClick(this) == input.push;
            bool hold = input.Select() == input.hold || input.LeftClick(this) == input.hold;
            // placingspikes keeps placement going while the button is held after the first push,
            // so dragging paints continuously.
            if (push || placingspikes)
            {
                // Snaps the cursor to the lava grid and then moves one cell left. The loop below
                // then covers the cell to the left, the cursor's cell and the cell to the right.
                // With lavawidth 16 and X 37: 37-5=32, then 32-16=16, giving columns at 16, 32 and
                // 48.
                Vector2 realeditpos = editpos2 + new Vector2(-camera, 0);
                realeditpos.X -= realeditpos.X % lavawidth;
                realeditpos.Y -= realeditpos.Y % lavaheight;
                realeditpos.X -= lavawidth;

                for (int i = 0; i < 3; i++)
                {
                    // A column is only placed where there is no terrain.
                    if (TerrainCheck(realeditpos) == false)
                    {
                        // The undo snapshot is taken only at the first successful placement of a
                        // stroke, so the whole drag is undone as one step.
                        if (placingspikes == false)
                        {
                            continuousplacelist = CloneSpecialTiles(specialobjects);
                        }
                        // The rectangle is centred on the grid point horizontally and starts half
                        // a cell above it. It is lavafallspeed cells tall.
                        SpecialTile newobj = new SpecialTile(3, new Point(0, 0), new Point(0, 0), new Microsoft.Xna.Framework.Rectangle((int)realeditpos.X - lavawidth / 2, (int)realeditpos.Y - lavaheight / 2, lavawidth, lavaheight * lavafallspeed));
                        newobj.animation1 = 1;
                        Main.specialobjectsacid.Add(newobj);
                        placingspikes = true;
                    }
                    realeditpos.X += lavawidth;
                }
            }
            // Once neither press nor hold is active, the placement stroke is closed: its snapshot
            // goes to the undo list and is cleared so a new stroke starts fresh.
            if (hold == false && push == false)
            {
                if (placingspikes)
                {
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, continuousplacelist);
                    continuousplacelist = null;
                }
                placingspikes = false;
                // hold is reused here to mean the removal input. The check below that resets
                // removingspikes therefore depends on this new value and not on the placement
                // hold.
                hold = input.Back() == input.hold || input.RightClickLong(this);
                if (hold || removingspikes)
                {
                    // If a placement snapshot is still pending, it is reused rather than replaced.
                    if (removingspikes == false && continuousplacelist == null)
                    {
                        continuousplacelist = CloneSpecialTiles(specialobjects);
                    }
                    // Iterates backwards so RemoveAt does not skip the next element.
                    for (int i = Main.specialobjects.Count() - 1; i >= 0; i--)
                    {
                        // Only type 3 objects whose rectangle lies within 20 pixels of the cursor,
                        // after removing the camera shift, are affected.
                        if (Main.specialobjects[i].type == 3 && CollisionAABB(Main.specialobjects[i].rect, new Vector2(editpos.X - Main.camera, editpos.Y), 20))
                        {
                            specialobjects[i].animation2 = 1;
                            // Each frame the strip loses one cell from its top: the height drops
                            // and Y moves down by the same amount, so the bottom edge stays put.
                            specialobjects[i].rect.Height -= lavaheight;
                            specialobjects[i].rect.Y += lavaheight;

                            // A strip shorter than two cells is deleted. For example, with
                            // lavaheight 8, a height of 8 after shrinking is below 16 and is
                            // removed.
                            if (specialobjects[i].rect.Height < lavaheight * 2)
                            {
                                specialobjects.RemoveAt(i);
                            }
                        }
                    }
                    removingspikes = true;
                }
            }
            if (hold == false)
            {
                // Commits the removal stroke as a single undo step once the removal input is
                // released.
                if (removingspikes)
                {
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, continuousplacelist);
                    continuousplacelist = null;
                }
                removingspikes = false;
            }
        }
        /// <summary>
        /// Decorations are the entries with type 100 or more, matching the type-plus-100 values
        /// PlaceDecorationTiles assigns. With skipanimation they are removed at once. Otherwise
        /// they stay in the list, and BreakSpike marks them broken and gives them a break position
        /// and velocity.
        /// </summary>
        public static void ClearDecorations(bool skipanimation)
        {
            // Backwards iteration keeps indices valid when RemoveAt shrinks the list.
            for (int i = Main.specialobjectsdecorations.Count() - 1; i >= 0; i--)
            {
                if (Main.specialobjectsdecorations[i].type >= 100)
                {
                    if (skipanimation)
                        Main.specialobjectsdecorations.RemoveAt(i);
                    else
                        BreakSpike(Main.specialobjectsdecorations[i]);
                }
            }
        }
        /// <summary>
        /// Scatters decorations of one type onto terrain surfaces. When full is set, the count
        /// covers the whole play area and each item gets 50 attempts. Otherwise a tenth of the
        /// count is placed at column xpos with fewer attempts. Random is seeded with xpos, so the
        /// same xpos and terrain give the same layout; full placement uses the default xpos of 0.
        /// </summary>
        public static void PlaceDecorationTiles(bool skipanimation, DecorationType type, bool full, int xpos = 0)
        {
            // Existing decorations are cleared only on a full placement of the type the background
            // already uses. Other calls add to what is there.
            if (type == bg.decorationtype && full == true)
            {
                ClearDecorations(skipanimation);
            }
            // The clear above still runs for type 0 before this early return.
            if (type == 0)
                return;
            int numspecials = 0;
            if (type == DecorationType.Flowers)
            {
                numspecials = 30;
            }
            if (type == DecorationType.Grass)
            {
                numspecials = 100;
            }
            if (type == DecorationType.DeadGrass)
            {
                numspecials = 70;
            }
            if (type == DecorationType.Bones)
            {
                numspecials = 30;
            }
            // The base count is scaled by the play area measured in screens. For example, Grass at
            // 100 with a play width of two screens and a height of one screen gives 200. A partial
            // placement uses one tenth instead, so Grass gives 10 and Flowers 3.
            if (full == true)
            {
                numspecials = (int)((float)numspecials * ((float)Main.playwidth / (float)screenwidth) * ((float)Main.playheight / (float)screenheight));
            }
            else
                numspecials = numspecials / 10;
            Random specialrand = new Random(xpos);
            for (int i = 0; i < numspecials; i++)
            {
                // photowidth is both the minimum spacing between decorations of the same type and,
                // for grass, the horizontal grid step.
                int photowidth;
                if (type == DecorationType.Grass)
                {
                    photowidth = 9;
                }
                else if (type == DecorationType.Flowers)
                {
                    photowidth = 1;
                }
                else if (type == DecorationType.DeadGrass)
                {
                    photowidth = 2;
                }
                else if (type == DecorationType.Bones)
                {
                    photowidth = 2;
                }
                else
                {
                    photowidth = 20;
                }

                // Attempt budget per decoration: 50 for full placement, 5 for a partial one, and a
                // single attempt for flowers and bones in a partial one.
                int numtries = 50;
                if (full == false)
                {
                    numtries = 5;
                    if (type == DecorationType.Flowers || type == DecorationType.Bones)
                    {
                        numtries = 1;
                    }
                }

            // Retry point: each failed attempt lowers numtries and jumps back here with a new
            // random position, while the loop variable i stays the same.
            StartPlacing:;
                Vector2 newpos = new Vector2(specialrand.Next(0, playwidth), specialrand.Next(0, playheight));
                if (full == false)
                {
                    // A partial placement keeps the column fixed and only randomises Y.
                    newpos.X = xpos;
                }
                if (type == DecorationType.Grass)
                {
                    // Grass snaps X down to a multiple of 9. For example, 40 becomes 36, and a
                    // partial placement then adds 9 to give 45.
                    newpos.X -= newpos.X % photowidth;
                    if (full == false)
                    {
                        newpos.X += photowidth;
                    }
                }
                Vector2 dir = new Vector2(0, 1);
                // Searches downwards in 6-pixel steps, up to 60 pixels, for the first point inside
                // terrain.
                for (int j = 0; j < 10; j++)
                {
                    if (TerrainCheck(newpos))
                    {
                        break;
                    }
                    newpos += dir * 6;
                }
                if (TerrainCheck(newpos) == false)
                {
                    numtries--;
                    //need to have terrain below
                    goto Skip;
                }
                // Then moves back up in 2-pixel steps, up to 20 pixels, until it leaves terrain.
                // This locates the surface to within 2 pixels.
                for (int j = 0; j < 10; j++)
                {
                    if (TerrainCheck(newpos) == false)
                    {
                        break;
                    }
                    newpos -= dir * 2;
                }
                if (TerrainCheck(newpos))
                {
                    numtries--;
                    //need to have air above
                    goto Skip;
                }
                // After the upward loop, newpos is in air. Stepping back down 2 pixels puts the
                // anchor at the last terrain point found, on the surface.
                newpos += dir * 2;
                Point pos = new Point((int)newpos.X, (int)newpos.Y);
                bool proximity = false;
                // Rejects a spot within photowidth on both axes of an intact decoration of the
                // same type. Broken ones from a clearing animation do not block new ones.
                for (int i2 = 0; i2 < specialobjectsdecorations.Count(); i2++)
                {
                    if (specialobjectsdecorations[i2].type == (int)type + 100 && Math.Abs(specialobjectsdecorations[i2].pos1.X - pos.X) < photowidth &&
                        Math.Abs(specialobjectsdecorations[i2].pos1.Y - pos.Y) < photowidth && specialobjectsdecorations[i2].broken == false)
                    {
                        proximity = true;
                        break;
                    }
                }
                // From the twelfth dead grass on, four times in five (Next(0,5) is nonzero 4 of 5
                // times), the spot is only accepted if another intact dead grass lies within 10
                // pixels on both axes. This inverts the flag: proximity starts true and is cleared
                // only when a neighbour is found.
                if (proximity == false && type == DecorationType.DeadGrass && specialrand.Next(0, 5) != 0 && i > 10)
                {
                    proximity = true;
                    int proximityamt2 = 10;
                    for (int i2 = 0; i2 < specialobjectsdecorations.Count(); i2++)
                    {
                        if (specialobjectsdecorations[i2].type == (int)type + 100 && Math.Abs(specialobjectsdecorations[i2].pos1.X - pos.X) < proximityamt2 &&
                            Math.Abs(specialobjectsdecorations[i2].pos1.Y - pos.Y) < proximityamt2 && specialobjectsdecorations[i2].broken == false)
                        {
                            proximity = false;
                            break;
                        }
                    }
                }
                if (proximity)
                {
                    numtries--;
                    //dead grass mostly grows next to other dead grass
                    goto Skip;
                }
                else
                {
                    // pos2 is set 5 pixels above the anchor, against the down direction.
                    Main.SpecialTile newobj = new Main.SpecialTile((int)type + 100, pos, new Point((int)((float)pos.X - dir.X * 5f), (int)((float)pos.Y - dir.Y * 5f)), Microsoft.Xna.Framework.Rectangle.Empty);
                    // With skipanimation the value is 1. Otherwise it is -i, a different negative
                    // value for each decoration in this call.
                    if (skipanimation) { newobj.animation3 = 1; } else { newobj.animation3 = -i; }
                    if (type == DecorationType.Flowers)
                    {
                        // Rectangles here are relative to the anchor, so their bottom centre sits
                        // on it. They are moved to world space once all type branches have run.
                        newobj.rect = new Microsoft.Xna.Framework.Rectangle(-6, -24, 12, 24);
                        newobj.platformtype = (short)specialrand.Next(0, 8);
                        newobj.animation1 = ((float)specialrand.NextDouble() * 2f - 1f) * 0.7f;
                    }
                    if (type == DecorationType.Grass)
                    {
                        newobj.rect = new Microsoft.Xna.Framework.Rectangle(-12, -24, 24, 24);
                        newobj.platformtype = (short)specialrand.Next(0, 3);
                        // Grass, dead grass and bones take their angle from GetWallAngle at the
                        // anchor shifted by the camera. Flowers instead get a random value in
                        // -0.7..0.7.
                        newobj.animation1 = GetWallAngle(newpos + new Vector2(camera, 0), 5);
                    }
                    if (type == DecorationType.DeadGrass)
                    {
                        newobj.rect = new Microsoft.Xna.Framework.Rectangle(-12, -24, 24, 24);
                        newobj.platformtype = (short)specialrand.Next(0, 9);
                        newobj.animation1 = GetWallAngle(newpos + new Vector2(camera, 0), 5);
                    }
                    if (type == DecorationType.Bones)
                    {
                        newobj.rect = new Microsoft.Xna.Framework.Rectangle(-12, -24, 24, 24);
                        newobj.platformtype = (short)specialrand.Next(0, 7);
                        newobj.animation1 = GetWallAngle(newpos + new Vector2(camera, 0), 5) + ((float)specialrand.NextDouble() * 2f - 1f) * 0.2f;
                        // Variant 6 becomes 7 half the time. Variant 6 then gets a random extra
                        // value up to 2π in animation2, while 7 gets one below 1.
                        if (newobj.platformtype == 6)
                        {
                            if (specialrand.Next(0, 2) == 0)
                            {
                                newobj.platformtype++;
                            }
                            if (newobj.platformtype == 6)
                            {
                                newobj.animation2 += (float)specialrand.NextDouble() * MathHelper.TwoPi;
                            }
                            else
                            {
                                newobj.animation2 += (float)specialrand.NextDouble();
                            }
                        }
                    }
                    newobj.rect.X += newobj.pos1.X;
                    newobj.rect.Y += newobj.pos1.Y;
                    // Decorations are flagged not to be saved.
                    newobj.save = false;
                    // Success ends the retry loop so the outer loop moves on to the next
                    // decoration.
                    numtries = 0;
                    specialobjectsdecorations.Add(newobj);
                }
            Skip:;
                // Retries remain, so the same decoration is tried again at a new random spot.
                if (numtries > 0)
                {
                    goto StartPlacing;
                }
            }

            // Flowers always bring grass with them: the call repeats with Grass and the same
            // arguments. Because the seed is xpos, the grass positions follow the same sequence
            // whether or not flowers were placed.
            if (type == DecorationType.Flowers)
            {
                PlaceDecorationTiles(skipanimation, DecorationType.Grass, full, xpos);
            }
        }
        /// <summary>
        /// Whether the old menu layout is active depends only on the OldMenu cheat.
        /// </summary>
        public bool IsMenuReversed()
        {
            return Cheats.Active(Cheat.OldMenu);
        }
        /// <summary>
        /// Brings the game back to the main menu. It stops sounds, resets camera, HUD and menu
        /// state, and recomputes level totals and some achievements. It flags new gallery,
        /// enemy-info and cheat items, chooses the starting menu page from how the menu was
        /// reached, and then runs one menu frame. The flags decide which submenu opens and whether
        /// music restarts.
        /// </summary>
        public void MainMenuInit(GameTime gameTime, bool nomusicchange, bool playmusic, bool exitedextrassubmenu)
        {
            Sound.DeleteAll();
            LoadTitleImage();
            font.EraseStrings(-1, -1, AppearEffect.None, 0f);
            Sound.soundvolumemult = 1f;
            Main.AstralDrill.meteor = null;
            Main.Checkpoint.Clear();
            Cheats.disallowsave = false;
            Main.Gehligrukai.trumpets = new List<Main.Gehligrukai.Trumpet>();
            Main.Gehligrukai.playtrumpets = false;
            Main.Gehligrukai.trumpetvolume = 1f;
            disableui = false;
            menumessagetime = 0;
            menumessagepercent = 0f;
            debugmode = false;
            cameray = 0;
            cameramovey = 0;
            menunum = 0;
            cursor = 0;
            camerazoom = 1f;
            zoomtarget = 1f;
            menuframe = 0;
            logoframe = 0f;
            logoalpha = 0f;
            titlefadepercent = -1f;
            pausepercent = 0f;
            // mission and currentCharacter are saved here and restored further down, because the
            // achievement checks below need the level list for character 0.
            int mission_temp = mission;
            characterSelectPercent = 0f;
            levelstotaltimeboki = new Timer();
            levelstotalscoreboki = 0L;
            levelstotaltimesavant = new Timer();
            levelstotalscoresavant = 0L;
            numlevelsbeaten = 0;
            numlevelsbeatenhard = 0;
            levelsperfected = 0;
            customlevel = false;
            // Rebuilds the per-level beaten flags and the score and time totals that the
            // achievement checks below read.
            UpdateUnlockedLevels();
            {
                achievements.InitValues();
            }
            weaponbar.displaytypeoverride = -1;
            lastterrainhash = 0;
            cacheterraingraphicscolors = null;
            int mission_temp2 = currentCharacter;
            currentCharacter = 0;
            levels = CreateLevelList(currentCharacter);
            // Grants an achievement once the exgal level is beaten on hard. Cheat unlocks are then
            // refreshed with the new achievement and the title image is flagged for reload.
            if (IsBeatenHard("exgal") && Achievements.HasAchievement("aekros") == false)
            {
                achievements.Add("aekros", 1);
                Cheats.CheckForUnlocks(true);
                reloadtitleimage = true;
            }
            if (Achievements.HasAchievement("extrahard", true) == false && ExtraHardUnlocked() && IsBeatenHard("DevilsMachine") == false)
            {
                achievements.Add("extrahard", 1, true);
                ExtraHardUnlockString(true);
            }
            // Removes the extrahard achievement again if its unlock condition no longer holds, so
            // it follows the current state.
            if (Achievements.HasAchievement("extrahard", true) && ExtraHardUnlocked() == false)
            {
                achievements.SetTo("extrahard", 0);
            }
            currentCharacter = mission_temp2;
            mission = mission_temp;
            // alllevels is set to the larger beaten count of the two characters, not their sum.
            achievements.SetTo("alllevels", Math.Max(GetNumLevelsBeaten(0), GetNumLevelsBeaten(1)));
            newingallery = false;
            for (int i = 0; i < Gallery.info.Count(); i++)
            {
                // A gallery entry counts as new when its unlocking achievement is held but its
                // filename is not among the viewed pictures.
                if (Achievements.HasAchievement(Gallery.Info(i, "unlock")) && Gallery.viewedpictures.Contains(Gallery.Info(i, "filename")) == false)
                {
                    newingallery = true;
                }
            }
            newinenemyinfo = false;
            strings1 = new string[] { "Start Game", "Wave:", "Pandemonium: ", "Back" };
            EnemyInfo.PopulateList();
            newinenemyinfo = false;
            foreach (var item in EnemyInfo.dataenemies)
            {
                // Only entries already seen but still marked new raise the flag. Entries marked
                // skip are ignored for the misc list.
                if (item.isSeen && item.isnew)
                {
                    newinenemyinfo = true;
                }
            }
            foreach (var item in EnemyInfo.datamisc)
            {
                if (item.isSeen && item.isnew && !item.skip)
                {
                    newinenemyinfo = true;
                }
            }
            newincheats = Cheats.CheckForUnlocks(true);
            AskBoki.Init(input, base.Content);
            AskBoki.Unload();
            // Chooses the starting page. Returning from the extras submenu saves and opens page 3.
            // A training session that ended in the end cutscene, or a first savant tutorial, opens
            // page 2. Other training returns to page 0 with the title shown at once.
            // missionmenupage -1 opens page 0, and edit mode and everything else open page 2.
            if (exitedextrassubmenu)
            {
                saveload.Save(input);
                menudarken = 1;
                menudarkentarget = 1;
                titlefadepercent = -1f;
                InitMenuNum(3, true);
                DrawMiscMenuText(1f, "              ");
            }
            else if (Training.active && Training.gameEndCutscene)
            {
                InitMenuNum(2, true);
            }
            else if (Training.active && Training.gameEndCutscene == false)
            {
                if (Main.player is Savant && Scoring.savanttutorialplayed == false)
                {
                    Scoring.savanttutorialplayed = true;
                    InitMenuNum(2, true);
                }
                else
                {
                    menudarken = 1;
                    menudarkentarget = 1;
                    InitMenuNum(0, true);
                    titlefadepercent = -1f;
                    DrawMiscMenuText(1f, "              ");
                    cursor = 0;
                }
            }
            else if (missionmenupage == -1)
            {
                levelsubdirectory = "";
                InitMenuNum(0, playmusic);
                DrawMiscMenuText(1f, "              ");
            }
            else if (editmode)
            {
                InitMenuNum(2, true);
            }
            else
            {
                // Music restarts only if the last song has faded and the last game was not the
                // exgal mission.
                InitMenuNum(2, Sound.lastsongfaded && (lastmodeplayed != GameMode.Mission || !IsLevel(mission, "exgal")));
            }
            if (Sound.audioEngine != null)
            {
                Sound.musicpitch = 0;
            }
            // Training is cleared only after the branch above has read it.
            Training.active = false;
            particlesmenu = new List<MenuParticle>();
            lines = new List<HexagonLine>();
            lines2 = new List<MenuLine>();
            faceflash = 0f;
            cloudscroll = rand.Next(0, 8192);
            cloudscroll2 = rand.Next(0, 8192);
            menupercent = 1f;
            // One loop and input pass runs with menupercent at 1, so the menu is laid out before
            // it is first drawn. The values are then set again because the loop can change them.
            MainMenuLoop(gameTime);
            MainMenuInputLoop();
            menupercent = 1f;
            titlefadepercent = 0f;
            menuframe = 0;
            // Respawns the player with no weapon and fixed colours as the menu's display
            // character.
            player.SpawnPlayer(-1f, false, input);
            player.weapon[0] = -1;
            player.comboweaponname = "Combo Name";
            player.color1target = new Microsoft.Xna.Framework.Graphics.Color(100, 100, 255);
            player.color2target = new Microsoft.Xna.Framework.Graphics.Color(100, 255, 255);
            input.ClampMouse(false, this);
            // Holds updates for five frames until drawing catches up.
            freezeuntildraw = 5;
        }
        /// <summary>
        /// Picks the title texture from the SecretMenu cheat. currenttitlebackground caches which
        /// one is loaded, so Content.Load runs only when the choice changes. reloadtitleimage is
        /// cleared in every case.
        /// </summary>
        public void LoadTitleImage()
        {
            reloadtitleimage = false;
            if (Cheats.Active(Cheat.SecretMenu))
            {
                if (currenttitlebackground != 1)
                {
                    titlebackground = base.Content.Load<Texture2D>("jirachikitty");
                }
                currenttitlebackground = 1;
            }
            else
            {
                if (currenttitlebackground != 0)
                {
                    titlebackground = base.Content.Load<Texture2D>("bokiface");
                }
                currenttitlebackground = 0;
            }
        }
        /// <summary>
        /// Writes the menu's extra text: the version, the build and the credit lines, with the
        /// credits right-aligned when SecretMenu is active. Everything except the coloured title is
        /// gathered in lettersadded so it can be delayed as a group. speed scales each string's
        /// appear speed. The padding parameter is not used here.
        /// </summary>
        public void DrawMiscMenuText(float speed, string padding)
        {
            List<Font.Letter> lettersadded = new List<Font.Letter>();
            string text;
            if (baremenu == false)
            {
                text = versionstring;
                // Each line is drawn twice: first in black, 2 pixels down and right, then in its
                // colour on top, which gives a drop shadow.
                lettersadded.AddRange(font.DrawString(0, 0, text, new Vector2(22f, 22f),
                    new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 255),
                    24, 24, AppearEffect.StretchVertical, 2f * speed, FontEffect.None));
                lettersadded.AddRange(font.DrawString(0, 0, text, new Vector2(20f, 20f),
                    new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255),
                    24, 24, AppearEffect.StretchVertical, 2f * speed, FontEffect.None));
                text = "(build " + version + ")";
                lettersadded.AddRange(font.DrawString(0, 0, text, new Vector2(22f, 38f),
                    new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 255),
                    18, 18, AppearEffect.StretchVertical, 2f * speed, FontEffect.None));
                lettersadded.AddRange(font.DrawString(0, 0, text, new Vector2(20f, 36f),
                    new Microsoft.Xna.Framework.Graphics.Color(180, 180, 180, 255),
                    18, 18, AppearEffect.StretchVertical, 2f * speed, FontEffect.None));
            }
            font.UseAltFont(1);
            text = "                        Turbo Edition                        ";
            List<Microsoft.Xna.Framework.Graphics.Color> colors = new List<Microsoft.Xna.Framework.Graphics.Color>();
            // One colour per character, moving the hue along the string. For character 0: 14/13 +
            // 0.8 ≈ 1.88. The 13 is the length of the unpadded title.
            for (int i = 0; i < text.Length; i++)
            {
                colors.Add(HSV((float)(i + 14) / (float)"Turbo Edition".Length + 0.8f, 0.5f, 1f, 1f));
            }
            font.EnableColorSwitch(colors);
            // The title position blends between (400,300) and a corner point according to
            // titlesize. The corner point's Y depends on baremenu, and the glyph size scales with
            // titlesize too.
            font.DrawStringCenter(0, 0, Font.AllColorSwitch(text), Vector2.Lerp(new Vector2(400, 300), new Vector2(460, baremenu ? 370 : 230), titlesize) + GetTitleOffset(),
                Microsoft.Xna.Framework.Graphics.Color.White, (int)(37f * titlesize), (int)(32f * titlesize), AppearEffect.TurboEdition, 3f * speed, FontEffect.Smoke);
            if (baremenu == false)
            {
                if (Cheats.Active(Cheat.SecretMenu))
                {
                    font.UseAltFont(1);
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "Title art by", new Vector2(790f, 14f),
                        new Microsoft.Xna.Framework.Graphics.Color(128, 128, 255, (byte)150),
                        29, 25, AppearEffect.Point, 1f * speed, FontEffect.None));
                    font.UseAltFont(1);
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "Sample Artist", new Vector2(790f, 32f),
                        new Microsoft.Xna.Framework.Graphics.Color(128, 128, 255, (byte)150),
                        29, 25, AppearEffect.Point, 1f * speed, FontEffect.None));
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "(c) Example Studio 2014", new Vector2(780f, screenheight - 50),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 200, 255, 255),
                        32, 32, AppearEffect.Point, 3f * speed, FontEffect.None));
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "     _", new Vector2(765f, screenheight - 17),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255),
                        445, 32, AppearEffect.Point, 10f * speed, FontEffect.None));
                    // A single white colour is set for the color switch before the line that
                    // contains a '|' marker is drawn.
                    List<Microsoft.Xna.Framework.Graphics.Color> colorchanges = new List<Microsoft.Xna.Framework.Graphics.Color>();
                    colorchanges.Add(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255));
                    font.EnableColorSwitch(colorchanges);
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "Updates/previews: |http://studio.example", new Vector2(780f, screenheight - 20),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 200, 255, 255),
                        32, 32, AppearEffect.Point, 2f * speed, FontEffect.None));
                }
                else
                {
                    lettersadded.AddRange(font.DrawString(0, 0, "(c) Example Studio 2014", new Vector2(20f, screenheight - 50),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 200, 255, 255),
                        32, 32, AppearEffect.Point, 3f * speed, FontEffect.None));
                    lettersadded.AddRange(font.DrawStringRight(0, 0, "a     _", new Vector2(455f, screenheight - 17),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 255),
                        445, 32, AppearEffect.Point, 10f * speed, FontEffect.None));
                    List<Microsoft.Xna.Framework.Graphics.Color> colorchanges = new List<Microsoft.Xna.Framework.Graphics.Color>();
                    colorchanges.Add(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255));
                    font.EnableColorSwitch(colorchanges);
                    lettersadded.AddRange(font.DrawString(0, 0, "Updates/previews: |http://studio.example", new Vector2(20f, screenheight - 20),
                        new Microsoft.Xna.Framework.Graphics.Color(255, 200, 255, 255),
                        32, 32, AppearEffect.Point, 2f * speed, FontEffect.None));
                }
                // While the title is still fading in (titlefadepercent below zero), the collected
                // letters are held back by 80 so they appear after it.
                if (titlefadepercent < 0f)
                {
                    font.DelayAll(lettersadded, 80);
                }
            }
        }
        /// <summary>
        /// Rebuilds the per-level beaten flags for both characters and the totals for beaten,
        /// hard-beaten and perfected levels, score and time. It walks both characters' level lists
        /// by the same index, so levels1 needs a non-empty entry at every index where levels0 names
        /// a level.
        /// </summary>
        public void UpdateUnlockedLevels()
        {
            string[] levels0 = CreateLevelList(0);
            string[] levels1 = CreateLevelList(1);
            levelsbeatenb = new List<bool>();
            levelsbeatens = new List<bool>();
            levelsbeatencheatsb = new List<bool>();
            levelsbeatencheatss = new List<bool>();
            levelsbeatenhardb = new List<bool>();
            levelsbeatenhards = new List<bool>();
            levelsperfected = 0;
            numlevelsbeaten = 0;
            numlevelsbeatenhard = 0;
            levelstotalscoreboki = 0L;
            levelstotalscoresavant = 0L;
            levelstotaltimeboki = new Timer();
            levelstotaltimesavant = new Timer();
            // Empty entries add nothing to the lists, so the bool lists line up with non-empty
            // entries of levels0, not with its raw indices. Entries starting with '/' and hidden
            // levels add false to all six lists.
            for (int i = 0; i < levels0.Length; i++)
            {
                if (levels0[i].Length == 0)
                {
                }
                else if (levels0[i][0] == '/')
                {
                    levelsbeatenb.Add(false);
                    levelsbeatens.Add(false);
                    levelsbeatencheatsb.Add(false);
                    levelsbeatencheatss.Add(false);
                    levelsbeatenhardb.Add(false);
                    levelsbeatenhards.Add(false);
                }
                else
                {
                    if (IsLevelHidden(i, true))
                    {
                        levelsbeatenb.Add(false);
                        levelsbeatens.Add(false);
                        levelsbeatencheatsb.Add(false);
                        levelsbeatencheatss.Add(false);
                        levelsbeatenhardb.Add(false);
                        levelsbeatenhards.Add(false);
                        continue;
                    }
                    string path;
                    // A leading '*' is stripped to get the file name under the levels folder.
                    if (levels0[i][0] == '*')
                    {
                        path = base.Content.RootDirectory + "\\levels\\" + levels0[i].Remove(0, 1) + ".txt";
                    }
                    else
                    {
                        path = base.Content.RootDirectory + "\\levels\\" + levels0[i] + ".txt";
                    }
                    LevelSaveData tempdata = FindLevelData(path, GetLevelID(path, true), true, 0);
                    if (levels1[i][0] == '*')
                    {
                        path = base.Content.RootDirectory + "\\levels\\" + levels1[i].Remove(0, 1) + ".txt";
                    }
                    else
                    {
                        path = base.Content.RootDirectory + "\\levels\\" + levels1[i] + ".txt";
                    }
                    LevelSaveData tempdata2 = FindLevelData(path, GetLevelID(path, true), true, 1);
                    // Links each character's save data to the other's.
                    tempdata.other = tempdata2;
                    levelsbeatenb.Add(tempdata.IsBeaten(false));
                    levelsbeatens.Add(tempdata2.IsBeaten(false));
                    // The cheats lists treat a level as beaten if it was beaten with cheats
                    // allowed or beaten on hard.
                    levelsbeatencheatsb.Add(tempdata.IsBeaten(true) || tempdata.IsBeatenOnHard(false));
                    levelsbeatencheatss.Add(tempdata2.IsBeaten(true) || tempdata2.IsBeatenOnHard(false));
                    levelsbeatenhardb.Add(tempdata.IsBeatenOnHard(false));
                    levelsbeatenhards.Add(tempdata2.IsBeatenOnHard(false));
                    // A level counts once if either character has beaten it on either difficulty.
                    // Hard counts follow the same either-character rule.
                    if (tempdata.IsBeaten(false) || tempdata2.IsBeaten(false) || tempdata.IsBeatenOnHard(false) || tempdata2.IsBeatenOnHard(false))
                    {
                        numlevelsbeaten++;
                    }
                    if (tempdata.IsBeatenOnHard(false) || tempdata2.IsBeatenOnHard(false))
                    {
                        numlevelsbeatenhard++;
                    }
                    //total score
                    levels = levels0;
                    if (tempdata.IsBeaten(false) && NoNormalMode(i, 0) == false)
                    {
                        levelstotalscoreboki += (long)tempdata.score;
                    }
                    // Time is totalled only for clears with a recorded time above zero. Score is
                    // added even without one.
                    if (tempdata.IsBeaten(false) && NoNormalMode(i, 0) == false && tempdata.time.Get(0) > 0)
                    {
                        levelstotaltimeboki.Add(tempdata.time);
                    }
                    if (tempdata.IsBeatenOnHard(false) && NoHardMode(i, 0) == false)
                    {
                        levelstotalscoreboki += (long)tempdata.scoreH;
                    }
                    if (tempdata.IsBeatenOnHard(false) && NoHardMode(i, 0) == false && tempdata.timeH.Get(0) > 0)
                    {
                        levelstotaltimeboki.Add(tempdata.timeH);
                    }
                    levels = levels1;
                    if (tempdata2.IsBeaten(false) && NoNormalMode(i, 1) == false)
                    {
                        levelstotalscoresavant += (long)tempdata2.score;
                    }
                    if (tempdata2.IsBeaten(false) && NoNormalMode(i, 1) == false && tempdata2.time.Get(0) > 0)
                    {
                        levelstotaltimesavant.Add(tempdata2.time);
                    }
                    if (tempdata2.IsBeatenOnHard(false) && NoHardMode(i, 1) == false)
                    {
                        levelstotalscoresavant += (long)tempdata2.scoreH;
                    }
                    if (tempdata2.IsBeatenOnHard(false) && NoHardMode(i, 1) == false && tempdata2.timeH.Get(0) > 0)
                    {
                        levelstotaltimesavant.Add(tempdata2.timeH);
                    }
                    if (tempdata.IsPerfect(-1, true, true, true) || tempdata2.IsPerfect(-1, true, true, true))
                    {
                        levelsperfected++;
                    }
                }
            }
            // Restores levels for the current character and flags that unlocked levels were
            // recalculated.
            levels = CreateLevelList(currentCharacter);
            recalculatedunlockedlevels = true;
        }
        /// <summary>
        /// Erases, at the given speed, the string groups 0, 1 and 2 under index 0.
        /// </summary>
        public void EraseMiscMenuText(float speed)
        {
            font.EraseStrings(0, 0, AppearEffect.StretchVertical, 1f * speed);
            font.EraseStrings(1, 0, AppearEffect.StretchVertical, 1f * speed);
            font.EraseStrings(2, 0, AppearEffect.StretchVertical, 1f * speed);
        }
        /// <summary>
        /// Clears menu particles and lines on leaving the menu. When the next mode is the main menu
        /// again, it also erases the menu strings: indices 0 and 1 at once, each option's string at
        /// 2 plus its position, and 20 and 21 slowly.
        /// </summary>
        public void MainMenuExit()
        {
            particlesmenu = new List<MenuParticle>();
            lines = new List<HexagonLine>();
            lines2 = new List<MenuLine>();
            if (nextmode == GameMode.MainMenu)
            {
                font.EraseStrings(0, 0, AppearEffect.None, 0f);
                font.EraseStrings(0, 1, AppearEffect.None, 0f);
                for (int i = 0; i < menuoptions.Count(); i++)
                {
                    font.EraseStrings(0, 2 + i, AppearEffect.StretchHorizontal, 0.5f);
                }
                font.EraseStrings(0, 20, AppearEffect.StretchVertical, 0.1f);
                font.EraseStrings(0, 21, AppearEffect.StretchVertical, 0.1f);
            }
            // The marathon-continued flag is cleared every time the menu exits.
            marathoncontinued = false;
        }
    }
}
