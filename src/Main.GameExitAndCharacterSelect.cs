/*
 * Finishes several modes of the main game class: committing a level resize in the editor,
 * confirming or cancelling the water level, the animated shutdown sequence, and the character
 * select screen. LevelResizingEnd snaps the resize offsets to the grid and redraws the old terrain
 * into a texture of the new size. It shifts enemies, spawn points and saved special tiles by the
 * same offset, then resets the undo history. When not editing a mission, ExitGame sets exitinggame
 * and zeroes exitgamepercent; UpdateGameExiting then advances the fade each frame, picks a
 * shutdown cutscene at frame 90, and saves and exits once that cutscene is over, while
 * DrawGameExiting draws the matching fade. InitCharacterSelect resets the state that
 * UpdateCharacterSelect and ExitCharacterSelect then drive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;


namespace kitty
{
    //Main Class, extends Game, includes all methods and data structures unique to the main screen

    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Snaps levelmove and leveltopleft to the grid, derives the new level size from
        /// leveltopleft to levelbottomright, and moves every stored position by the difference
        /// between the two snapped vectors, so objects keep their place on the redrawn terrain.
        /// </summary>
        public void LevelResizingEnd()
        {
            // Records whether the water covered the whole old play height, so that near the end it
            // can be made to cover the whole new height as well.
            bool water = false;
            if (waterlevel >= playheight)
            {
                water = true;
            }
            levelmove = TruncVector(levelmove);
            // leveltop holds whether X was negative and levelright whether Y was negative. The
            // magnitude is rounded down and the sign restored afterwards, so both axes round
            // toward zero rather than toward negative infinity.
            bool leveltop = (levelmove.X < 0), levelright = (levelmove.Y < 0);
            levelmove.X = Math.Abs(levelmove.X);
            levelmove.Y = Math.Abs(levelmove.Y);
            // With gridsizepixels[gridsize] = 16 and X = -37: Abs gives 37, this loop steps down
            // to 32, and the sign is restored to -32. The loop always stops, at 0 at the latest,
            // because 0 is a multiple of any grid size.
            while ((int)levelmove.X % gridsizepixels[gridsize] != 0)
            {
                levelmove.X -= 1;
            }
            while ((int)levelmove.Y % gridsizepixels[gridsize] != 0)
            {
                levelmove.Y -= 1;
            }
            if (leveltop)
            {
                levelmove.X *= -1;
            }
            if (levelright)
            {
                levelmove.Y *= -1;
            }

            // Applies the same toward-zero grid snapping to leveltopleft, reusing the two sign
            // flags.
            leveltopleft = TruncVector(leveltopleft);
            leveltop = (leveltopleft.X < 0); levelright = (leveltopleft.Y < 0);
            leveltopleft.X = Math.Abs(leveltopleft.X);
            leveltopleft.Y = Math.Abs(leveltopleft.Y);
            while ((int)leveltopleft.X % gridsizepixels[gridsize] != 0)
            {
                leveltopleft.X -= 1;
            }
            while ((int)leveltopleft.Y % gridsizepixels[gridsize] != 0)
            {
                leveltopleft.Y -= 1;
            }
            if (leveltop)
            {
                leveltopleft.X *= -1;
            }
            if (levelright)
            {
                leveltopleft.Y *= -1;
            }

            levelresizing = false;

            // The size is measured from the snapped top-left corner and rounded down to a multiple
            // of 4, so a width of 1027 becomes 1024.
            levelwidth = (int)(levelbottomright.X - leveltopleft.X);
            levelheight = (int)(levelbottomright.Y - leveltopleft.Y);
            while (levelwidth % 4 != 0)
            {
                levelwidth--;
            }
            while (levelheight % 4 != 0)
            {
                levelheight--;
            }

            // offset is how far existing content moves in the new level's coordinates. With
            // levelmove (0,0) and leveltopleft (-64,32), the offset is (64,-32): everything moves
            // 64 pixels right and 32 pixels up.
            Vector2 offset = levelmove - leveltopleft;

            foreach (EnemyQueue e in enemyqueue)
            {
                e.position += offset;

                // Queued enemies are clamped into the new area: X between 0 and levelwidth, and Y
                // between screentopthreshold and levelheight minus screentopthreshold.
                if (e.position.X < 0)
                {
                    e.position.X = 0;
                }
                if (e.position.Y < screentopthreshold)
                {
                    e.position.Y = screentopthreshold;
                }
                if (e.position.X > levelwidth)
                {
                    e.position.X = levelwidth;
                }
                if (e.position.Y > levelheight - screentopthreshold)
                {
                    e.position.Y = levelheight - screentopthreshold;
                }
            }

            // Spawn points are shifted by the same offset but, unlike enemies, are not clamped.
            for (int i = 0; i < spawnpoints.Count(); i++)
            {
                spawnpoints[i] += offset;
            }
            // Called only after levelwidth and levelheight hold the new size, reusing the current
            // midground type and seed.
            SetMidground(bg.midgroundtype, bg.midgroundseed);
            // The old terrain tiles are redrawn into a render target sized to the new level,
            // starting at the offset. Any part that falls outside the new bounds is clipped by the
            // target.
            RenderTarget2D newlevelshape = new RenderTarget2D(device, levelwidth, levelheight, 1, SurfaceFormat.Color);
            Rectangle currblock = new Rectangle(0, 0, screenwidth, screenheight);
            currblock.X += (int)offset.X;
            currblock.Y += (int)offset.Y;
            // XNA requires a depth buffer at least as large as the render target, so a temporary
            // one of the level size is swapped in here and the saved one is put back after
            // drawing.
            DepthStencilBuffer savedbuffer = device.DepthStencilBuffer;
            DepthStencilBuffer tempbuffer = new DepthStencilBuffer(device, levelwidth, levelheight, DepthFormat.Depth16);
            device.DepthStencilBuffer = tempbuffer;
            device.SetRenderTarget(0, newlevelshape);
            // Immediate sort mode sends each Draw at once, so the thresholdEffect pass begun
            // inside this batch applies to every tile drawn.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            thresholdEffect.Begin();
            thresholdEffect.CurrentTechnique.Passes[0].Begin();
            // terraingraphics is a grid of screen-sized tiles. Column i is drawn at offset.X plus
            // i times screenwidth, and row ii at offset.Y plus ii times screenheight; Y is reset
            // at the start of each column.
            for (int i = 0; i < numterraingraphics; i++)
            {
                currblock.Y = (int)offset.Y;
                for (int ii = 0; ii < numterraingraphicsy; ii++)
                {
                    spriteBatch.Draw(terraingraphics[i, ii], currblock, Color.White);
                    currblock.Y += screenheight;
                }
                currblock.X += screenwidth;
            }
            thresholdEffect.CurrentTechnique.Passes[0].End();
            thresholdEffect.End();
            spriteBatch.End();

            // The render target must be unset before GetTexture can read it, and the original
            // depth buffer has to be back in place before the temporary one is disposed.
            SetDefaultTarget(device);
            device.DepthStencilBuffer = savedbuffer;
            tempbuffer.Dispose();

            // The new texture becomes the collision shape, and texture slot 0 is cleared so it is
            // no longer bound. The play size must be updated before terrainmap is rebuilt and the
            // terrain graphics and border blocks are refreshed.
            terraincollision = newlevelshape.GetTexture();
            device.Textures[0] = null;
            playwidth = levelwidth;
            playheight = levelheight;
            terrainmap = TextureTo2DArray(terraincollision);
            UpdateTerrainGraphics(true);
            ClearPixelTrails();
            SetBorderBlocks(true);

            // Walks backwards so RemoveAt does not shift the indices still to be visited. Each
            // saved tile is taken out, moved by the offset, clamped, and passed to
            // CreateSpecialTile, unless it is dropped as below.
            for (int i = specialobjects.Count() - 1; i >= 0; i--)
            {
                if (specialobjects[i].save)
                {
                    SpecialTile temp = specialobjects[i];
                    specialobjects.RemoveAt(i);

                    temp.pos1.X += (int)offset.X;
                    temp.pos1.Y += (int)offset.Y;
                    temp.pos2.X += (int)offset.X;
                    temp.pos2.Y += (int)offset.Y;
                    temp.rect.X += (int)offset.X;
                    temp.rect.Y += (int)offset.Y;

                    temp.ClampToBounds();

                    bool disablemetal = false;

                    // A type 0 tile whose clamped rectangle is narrower or shorter than
                    // SpecialTile.minmetalsize is dropped instead of being recreated.
                    if (temp.type == 0)
                    {
                        if (temp.rect.Width < SpecialTile.minmetalsize || temp.rect.Height < SpecialTile.minmetalsize)
                        {
                            disablemetal = true;
                        }
                    }
                    if (!disablemetal)
                    {
                        CreateSpecialTile(temp);
                    }

                }
            }

            // The water moves by the same vertical amount as the terrain and is clamped to the new
            // play height. If it filled the old level, it fills the new one completely.
            waterlevel += (int)(levelmove.Y - leveltopleft.Y);
            waterlevel = MathHelper.Clamp(waterlevel, 0, playheight);
            if (water)
            {
                waterlevel = playheight;
            }

            // Redo history is cleared, and the undo count is set to -1 just before UpdateUndoList
            // records the resized level's enemies and special objects.
            numberofredos = 0;
            numberofundos = 0;
            numberofundos--;
            UpdateUndoList(2, new List<EnemyQueue>(enemyqueue), new List<Vector3>(), new List<Vector2>(), false, specialobjects);
        }

        /// <summary>
        /// Keeps whatever water level is currently set and leaves water setting mode, wiping the
        /// pixel trails drawn during it.
        /// </summary>
        public void WaterLevelSettingConfirm()
        {
            waterlevelsetting = false;
            ClearPixelTrails();
        }

        /// <summary>
        /// Puts waterlevel back to the value held in levelresizecursory before leaving water
        /// setting mode.
        /// </summary>
        public void WaterLevelSettingCancel()
        {
            waterlevel = levelresizecursory;
            waterlevelsetting = false;
            ClearPixelTrails();
        }

        /// <summary>
        /// Clears pixeltrailtarget to transparent black, then switches back to the default target
        /// so later drawing goes to the screen.
        /// </summary>
        public void ClearPixelTrails()
        {
            device.SetRenderTarget(0, pixeltrailtarget);
            spriteBatch.Begin();
            device.Clear(ClearOptions.Target, Color.TransparentBlack, 1, 0);
            spriteBatch.End();
            SetDefaultTarget(device);
        }

        /// <summary>
        /// Places the mouse cursor on the minimap over the level corner being dragged. The signs of
        /// levelresizecursorx and levelresizecursory choose the top-left or bottom-right edge on
        /// each axis.
        /// </summary>
        private void SetMousePos()
        {
            if (!input.mouseactive)
            {
                return;
            }
            // The minimap is screenheight minus 20 pixels wide and scales 2048 level pixels onto
            // that. With screenheight 600, zoom is 580/2048, about 0.283, so a corner at X 1024
            // puts the cursor at about 290 + 10 = 300.
            int editmapwidth = screenheight - 20;
            float zoom = editmapwidth / 2048f;
            float mmapx, mmapy;
            if (levelresizecursorx < 0)
            {
                mmapx = leveltopleft.X;
            }
            else
            {
                mmapx = levelbottomright.X;
            }

            if (levelresizecursory < 0)
            {
                mmapy = leveltopleft.Y;
            }
            else
            {
                mmapy = levelbottomright.Y;
            }

            mmapx *= zoom;
            mmapy *= zoom;
            mmapx += 10;
            mmapy += 10;
            Mouse.SetPosition((int)mmapx, (int)mmapy);
        }

        /// <summary>
        /// Hooks the WinForms closing event of the game window, so clicking the window's close
        /// button can run the shutdown sequence instead of quitting at once.
        /// </summary>
        private void SetUpForm()
        {
            Form f = Form.FromHandle(Window.Handle) as Form;
            if (f != null)
            {
                f.FormClosing += new FormClosingEventHandler(f_FormClosing);
            }
        }

        /// <summary>
        /// A close request in windowed mode, after the start screen, while not already exiting, is
        /// cancelled and handed to ExitGame. A second close during the shutdown, or any close in
        /// full screen, calls Exit directly. In mission edit mode ExitGame only opens the pause
        /// page, so the close is still cancelled.
        /// </summary>
        private void f_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!exitinggame && Startscreen.done && !graphics.IsFullScreen)
            {
                ExitGame();
                isactive = true;
                e.Cancel = true;
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// In mission edit mode this only switches to the paused edit page 102 with menu 1, and
        /// does nothing further if that page is already open. Otherwise it stops sounds and
        /// dialogue and arms the shutdown: exitinggame true and exitgamepercent 0, which
        /// UpdateGameExiting then advances.
        /// </summary>
        private void ExitGame()
        {
            if (editmode && gamemode == GameMode.Mission)
            {
                if (editpage != 102 || !editpaused)
                {
                    Sound.Play("menuselect");
                    Sound.Play("error");
                    Sound.Play("error", 0.0f);
                    Sound.Play("error", -1.0f);
                    font.EraseStrings(0);
                    font.EraseStrings(1);
                    font.EraseStrings(2);
                    font.EraseStrings(3);
                    editpaused = true;
                    editpage = 102;
                    editmenu = 1;
                    if (editterrainpolygon != null)
                    {
                        editterrainpolygon.Clear();
                    }
                }
                return;
            }

            // While a replay is playing, the live input and cheat state saved before it are
            // restored, so the save made at exit uses them.
            if (input.isReplay)
            {
                input = inputbackup;
                Cheats.enabled = cheatsbackup;
            }
            Cutscene.ClearDialogue();
            SoundTest.soundlocked = false;
            Sound.MusicFade(10);
            Sound.DeleteAll();
            Sound.Play("shutdown", 0.5f);
            Sound.Play("shutdown2", 0.5f);
            font.EraseStrings(0);
            font.EraseStrings(1);
            font.EraseStrings(2);
            font.EraseStrings(3);
            exitinggame = true;
            exitgamepercent = 0f;
        }

        /// <summary>
        /// Runs once per frame while exiting. Before frame 90 it drives the fade; at frame 90 it
        /// picks one shutdown cutscene; after frame 100 it waits for that cutscene to end, then
        /// saves and exits.
        /// </summary>
        private void UpdateGameExiting(GameTime gameTime)
        {
            Sound.audioEngine.SetGlobalVariable("Water", 0.0f);

            Sound.Update();
            Sound.UpdateMusic(gameTime);
            UpdateMusicVariations(gameTime, false);
            // Input is reinitialised every frame as normal input, so a replay cannot keep feeding
            // recorded input into the shutdown cutscene.
            input.Init(this, Input.InputType.Normal, rand);
            Cutscene.UpdateCutscenes(input, font);

            // Before frame 100, a SavantKick is created once whenever the savant fade target is
            // positive. Its rectangle works out to (350, 320, 100, 160): width 50, height 80,
            // centred on (400, 400).
            if (exitgameframe < 100)
            {
                if (Cutscene.savantfadetarget > 0.0f)
                {
                    Cutscene.savantfade = 1;
                    if (exitingsavantblip == null)
                    {
                        int width = (int)50;
                        int height = (int)(width * 1.6f);
                        playershots = new List<PlayerShot>();
                        exitingsavantblip = new SavantKick(new Rectangle(400 - width, 400 - height, width * 2, height * 2), false, 0);
                    }
                }
            }
            else
            {
                // After frame 100, a kick marked for deletion is dropped. While the fade target is
                // below 1, outside ShutdownPirate, a new kick is created, or, once an existing one
                // has a texture, the savant fade is zeroed.
                if (Cutscene.savantfadetarget == 1)
                {
                    if (exitingsavantblip != null && exitingsavantblip.delete)
                    {
                        exitingsavantblip = null;
                    }
                }
                if (Cutscene.savantfadetarget < 1 && Cutscene.currentScene != "ShutdownPirate")
                {
                    Cutscene.savantfade = 1;
                    if (exitingsavantblip == null)
                    {
                        int width = (int)50;
                        int height = (int)(width * 1.6f);
                        playershots = new List<PlayerShot>();
                        exitingsavantblip = new SavantKick(new Rectangle(400 - width, 400 - height, width * 2, height * 2), false, 0);
                    }
                    else if ((exitingsavantblip as SavantKick).texture != null)
                    {
                        Cutscene.savantfadetarget = 0;
                        Cutscene.savantfade = 0;
                    }
                }
            }

            font.UpdateStrings(0);
            font.UpdateStrings(1);
            font.UpdateStrings(2);
            font.UpdateStrings(3);
            // exitgamepercent eases toward 1.1 rather than 1, so it actually reaches 1 in a finite
            // number of frames. Starting from 0, it passes 0.8 after about 19 frames and would
            // reach 1 after about 35.
            exitgamepercent += (1.1f - exitgamepercent) / 15.0f;
            exitgamecenteralpha += (0.0f - exitgamecenteralpha) / 20.0f;
            if (exitgamecenteralpha < 0)
            {
                exitgamecenteralpha = 0.0f;
            }
            // This snap only happens if the centre flash alpha has already decayed to exactly 0.
            // It then restarts the flash at 1 and jumps the fade to 1.
            if (exitgamepercent > 0.8f && exitgamecenteralpha == 0.0f)
            {
                exitgamecenteralpha = 1.0f;
                exitgamepercent = 1.0f;
            }

            // Once the fade is complete, exitgameframe counts up one per frame, reaching the
            // cutscene choice at 90.
            if (exitgamepercent >= 1)
            {
                exitgameframe++;
                exitgamepercent = 1.0f;
            }

            if (exitingsavantblip != null)
            {
                exitingsavantblip.Update();
            }

            // Runs only on frame 90. Fixed cutscenes are tried in priority order: update
            // available, boss death, rage quit, fast, plug, then a 1 in 32768 lucky roll. Each
            // later check needs picked to still be false.
            if (exitgameframe == 90)
            {
                camera = 0;
                bool picked = false;

                // numplayed counts the non-empty entries in lastexits, which holds the most
                // recently shown shutdown scenes.
                int numplayed = 0;
                for (int i = 0; i < lastexits.Count(); i++)
                {
                    if (lastexits[i] != null && lastexits[i] != "")
                    {
                        numplayed++;
                    }
                }

                if (Downloads.newUpdateDownloaded && !picked)
                {
                    Cutscene.StartCutscene("ShutdownUpdateAvailable");
                    picked = true;
                }

                // When the mission conditions hold, the else branch below is skipped, so rage quit
                // is not offered even if the "BO" text read here comes back empty.
                if (lastmission > 0 && lastmission <= levels.Length && numtimesdied > 2 && numtimesbeaten == 0 && lastmodeplayed == GameMode.Mission && !picked)
                {
                    mission = lastmission;
                    SetMissionImage();

                    if (ReadTextFile("BO", "") != "")
                    {
                        Cutscene.StartCutscene("ShutdownBossDeath");
                        picked = true;
                    }
                }
                else if (resultsactive && !player.alive && !picked)
                {
                    Cutscene.StartCutscene("ShutdownRageQuit");
                    picked = true;
                }
                if (!picked && totalframes == ulong.MaxValue)
                {
                    Cutscene.StartCutscene("ShutdownFast");
                    picked = true;
                }
                if (version > 1068 && playtime.AllRemaining(3) >= 4 && !watchedplugmessage && Scoring.timesplayed > 2 && numplayed > 2 && !picked)
                {
                    Cutscene.StartCutscene("ShutdownPlug");
                    picked = true;
                }
                if (!picked && rand.Next(0, 32768) == 0)
                {
                    Cutscene.StartCutscene("ShutdownLucky");
                    picked = true;
                }

                // Repeats until a cutscene is running. Each round builds a weighted pool and draws
                // from it, and draws already in lastexits are rejected and retried.
                if (!picked)
                {
                    Cutscene.inCutscene = false;
                    while (!Cutscene.inCutscene)
                    {
                        List<string> cutscenepool = new List<string>();
                        // Each of the 13 generic scenes is added with chance 1 in 3 per pass.
                        // Passes repeat until the pool holds at least 2, and a scene added in more
                        // than one pass becomes proportionally more likely.
                        while (cutscenepool.Count() < 2)
                        {
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown1");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown2");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown3");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown4");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown5");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown6");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown7");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown8");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown9");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown10");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown11");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown12");
                            }
                            if (rand.Next(0, 3) == 0)
                            {
                                cutscenepool.Add("Shutdown13");
                            }
                        }

                        if (lastmodeplayed == GameMode.Endless)
                        {
                            cutscenepool.Add("ShutdownWrapAround");
                        }
                        // Suggests the other character when one has more than four times the
                        // other's total kills, and the less-used one has under 1000 kills in total
                        // and under 200 this session.
                        if (weapongridboki.totalkills > weapongridsavant.totalkills * 4 && weapongridsavant.totalkills < 1000 && weapongridsavant.totalkillsthissession < 200)
                        {
                            cutscenepool.Add("ShutdownPlaySavantMore");
                        }
                        if (weapongridsavant.totalkills > weapongridboki.totalkills * 4 && weapongridboki.totalkills < 1000 && weapongridboki.totalkillsthissession < 200)
                        {
                            cutscenepool.Add("ShutdownPlayBokiMore");
                        }
                        // Compares missions played, doubled and then times 4, with the total
                        // waves. With 100 waves and 10 missions, 100 > 80 and 20 < 300, so
                        // ShutdownPlayMissions joins the pool.
                        if (Scoring.totalwavesnormal + Scoring.totalwavesrandom > Scoring.missionsplayed * 2 * 4 && Scoring.missionsplayed * 2 < 300)
                        {
                            cutscenepool.Add("ShutdownPlayMissions");
                        }
                        if (Scoring.missionsplayed * 2 > (Scoring.totalwavesnormal + Scoring.totalwavesrandom) * 4 && Scoring.totalwavesnormal + Scoring.totalwavesrandom < 300)
                        {
                            cutscenepool.Add("ShutdownPlayEndless");
                        }
                        replaytoload = null;
                        if (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo))
                        {
                            cutscenepool.Add("ShutdownEnemy");
                        }
                        else if (!Cheats.AllowSave())
                        {
                            cutscenepool.Add("ShutdownCheatCodes");
                        }

                        if (numcustomlevels < 2)
                        {
                            cutscenepool.Add("ShutdownCustomLevels");
                        }
                        if (Scoring.totalexplosionsthissession > 500)
                        {
                            cutscenepool.Add("ShutdownExplosions");
                        }
                        // Past 1000 explosions this session, ShutdownExplosions is added a second
                        // time, doubling its weight.
                        if (Scoring.totalexplosionsthissession > 1000)
                        {
                            cutscenepool.Add("ShutdownExplosions");
                        }

                        string pick = (cutscenepool[rand.Next(0, cutscenepool.Count())]);
                        // An accepted pick is appended to lastexits after every older entry shifts
                        // one slot toward the front, dropping the oldest. This keeps recent scenes
                        // out of later draws.
                        if (!lastexits.Contains(pick))
                        {
                            Cutscene.ClearDialogueFull();
                            for (int i = 0; i < lastexits.Count() - 1; i++)
                            {
                                lastexits[i] = lastexits[i + 1];
                            }
                            lastexits[lastexits.Count() - 1] = pick;
                            Cutscene.StartCutscene(pick);
                        }
                    }
                }
            }

            // After the chosen cutscene ends, dialoguedelay counts down once per frame. If it is 0
            // when the cutscene ends, the savant fades after 61 frames, and the save and Exit
            // happen after 171.
            if (exitgameframe > 100)
            {
                if (!Cutscene.inCutscene)
                {
                    Cutscene.dialoguedelay--;

                    if (Cutscene.dialoguedelay < -60)
                    {
                        if (Cutscene.savantanim == 32)
                        {
                            Cutscene.savantfadetarget = 0;
                        }
                    }
                    if (Cutscene.dialoguedelay < -170)
                    {
                        // The one-time messages are marked as watched only when the shutdown
                        // completes, so they are saved by the Save call below.
                        if (Cutscene.currentScene == "ShutdownPirate")
                        {
                            watchedpiracymessage = true;
                        }
                        if (Cutscene.currentScene == "ShutdownPlug")
                        {
                            watchedplugmessage = true;
                        }
                    
                        saveload.Save(input);
                        Exit();
                    }
                }
            }
        }

        /// <summary>
        /// From frame 90 on, the screen is black with the cutscene on top. Before that, a white
        /// overlay with alpha exitgamepercent is closed in by black bars.
        /// </summary>
        private void DrawGameExiting(SpriteBatch spriteBatch)
        {
            if (exitgameframe >= 90)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), Color.Black);
                spriteBatch.End();
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                // Side bars use the larger of two widths: halffadex follows sin(p·π), covering the
                // width at p = 0.5 and shrinking back to 0 at p = 1, while fadex grows linearly to
                // half the width at p = 1. Top and bottom bars start at p = 0.5 and reach half the
                // height at p = 1.
                float halffadealpha = (float)Math.Sin(MathHelper.Clamp(exitgamepercent, 0, 1) * MathHelper.Pi * 1.0f);
                int halffadex = (int)(screenwidth * 0.5f * halffadealpha);
                float halffadealpha2 = (float)Math.Sin(MathHelper.Clamp(exitgamepercent * 2 - 1, 0, 1) * MathHelper.Pi * 0.5f);
                int halffadey = (int)(screenheight * 0.5f * halffadealpha2);
                int fadex = (int)(screenwidth * 0.5f * exitgamepercent);

                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1.0f, 1.0f, 1.0f, (float)exitgamepercent));
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, halffadex, screenheight), Color.Black);
                spriteBatch.Draw(whitepixel, new Rectangle(screenwidth - halffadex, 0, halffadex, screenheight), Color.Black);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, fadex, screenheight), Color.Black);
                spriteBatch.Draw(whitepixel, new Rectangle(screenwidth - fadex, 0, fadex, screenheight), Color.Black);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, halffadey), Color.Black);
                spriteBatch.Draw(whitepixel, new Rectangle(0, screenheight - halffadey, screenwidth, halffadey), Color.Black);

                // Draws the centre flash as repeated copies of a 62 by 62 particle centred on the
                // screen. Each copy is stretched wider as j rises, and its height scales with
                // exitgamecenteralpha, so the flash flattens as that alpha decays.
                for (float j = 2; j > 0; j -= 0.2f)
                {
                    spriteBatch.Draw(particlegraphics, new Vector2(screenwidth / 2, screenheight / 2), new Rectangle(1 + 256 * 3, 1, 62, 62), new Color(1f, 1f, 1f, exitgamecenteralpha * 2), 0, new Vector2(62 / 2, 62 / 2), new Vector2(1 + j * 2, (1 - j) * exitgamecenteralpha) * 4f, SpriteEffects.None, 0);
                }

                spriteBatch.End();
            }

            if (exitgameframe >= 90)
            {
                Cutscene.DrawCutscenes(spriteBatch, device, dialoguebox, savantgraphics, savantgraphics2, savantshirt, savantEffect, exitgameframe, globaloffsetmatrix);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                font.DrawAllStrings(3);

                if (Cutscene.currentScene == "ShutdownPirate" || Cutscene.savantanim == 31 || Cutscene.savantanim == 32)
                {
                    if (!Cutscene.inCutscene)
                    {
                        // The black cover's alpha is 1 minus (dialoguedelay + 40) / 100, clamped.
                        // It is clear at dialoguedelay 60 or above and fully black at -40 or
                        // below.
                        spriteBatch.Draw(whitepixel, new Rectangle(0, 0, 800, 600), new Color(0, 0, 0, 1.0f - MathHelper.Clamp((-(Cutscene.dialoguedelay + 40)) / (-(100f)), 0, 1)));
                    }
                }

                spriteBatch.End();

                if (exitingsavantblip != null)
                {
                    exitingsavantblip.Draw(spriteBatch, shotgraphics, Matrix.Identity, effect3d);
                }
            }
        }

        /// <summary>
        /// Resets character select to Boki with the selection screen fully hidden, and replaces the
        /// dialogue list so boxes from earlier screens are not updated here.
        /// </summary>
        public void InitCharacterSelect()
        {
            characterSelectActive = true;
            drawCharacterSelect = true;
            characterSelectExit = false;
            currentCharacter = 0;
            currentcharacterlerp = currentCharacter;
            characterselectframe = 0;
            characterSelectConfirmed = false;
            characterSelectPercent = 0;

            dialogue = new List<DialogueBox>();

            charselect1 = Content.Load<Texture2D>("charselect1");
            charselect2 = Content.Load<Texture2D>("charselect2");
        }

        /// <summary>
        /// Each call does one of three things. Once confirmed, the screen slides out. While active,
        /// it reads input and slides in. After Back, it slides out. The slide amount
        /// characterSelectPercent runs from 0 to 1.
        /// </summary>
        public void UpdateCharacterSelect()
        {
            if (drawCharacterSelect)
            {
                if (characterSelectConfirmed)
                {
                    // After confirmation the percent falls 0.025 per frame. Crossing 0.5 sets
                    // characterSelectExit once, and the percent is held at 0.5 until gamemode
                    // equals nextmode before it finishes falling to 0.
                    float oldselectpercent = characterSelectPercent;
                    characterSelectPercent -= 0.025f;
                    if (oldselectpercent > 0.5f && characterSelectPercent <= 0.5f)
                    {
                        characterSelectExit = true;
                    }

                    if (gamemode != nextmode)
                    {
                        characterSelectPercent = 0.5f;
                    }

                    if (characterSelectPercent < 0f)
                    {
                        characterSelectPercent = 0f;
                        drawCharacterSelect = false;
                    }
                }
                else if (characterSelectActive)
                {
                    // Right always selects character 1 and Left character 0, so pressing the same
                    // direction again causes no change and no redraw.
                    int oldchar = currentCharacter;
                    if (input.Right() == input.push)
                    {
                        currentCharacter = 1;
                    }
                    if (input.Left() == input.push)
                    {
                        currentCharacter = 0;
                    }
                    // Select and Back are ignored on the first frame, which starts at
                    // characterselectframe 0. On any frame without Select, the percent rises by
                    // about 1/7 and is clamped at 1, so sliding in takes 7 frames.
                    if (characterselectframe > 0 && input.Select() == input.push)
                    {
                        ExitCharacterSelect();
                        Sound.Play("menuselect");
                        Sound.Play("shine", 1f, 1f);
                        characterSelectConfirmed = true;
                    }
                    else
                    {
                        characterSelectPercent += (0.14285715f);
                        if (characterSelectPercent > 1f)
                        {
                            characterSelectPercent = 1f;
                        }
                    }

                    if (characterselectframe > 0 && input.Back() == input.push)
                    {
                        ExitCharacterSelect();
                        input.DisableInputForFrames(2);
                        Sound.Play("menuselect");
                    }
                    // The name and description are rebuilt on the first frame and whenever the
                    // selection changes. Old strings and boxes are erased first.
                    if (currentCharacter != oldchar || characterselectframe == 0)
                    {
                        if (characterselectframe != 0)
                        {
                            Sound.Play("menumove");
                        }

                        // The first frame stretches the text in vertically. Afterwards, choosing
                        // Savant scrolls it left and choosing Boki scrolls it right.
                        AppearEffect appeareffect = AppearEffect.StretchVertical;
                        if (characterselectframe != 0)
                        {
                            if (currentCharacter == 1)
                                appeareffect = AppearEffect.ScrollLeft;
                            if (currentCharacter == 0)
                                appeareffect = AppearEffect.ScrollRight;
                        }
                        font.EraseStrings(3, -1, appeareffect);
                        foreach (DialogueBox d in dialogue)
                        {
                            d.Delete();
                        }
                        string desc;
                        string name;
                        if (currentCharacter == 0)
                        {
                            desc = "Specializes in mass destruction and ease of use. Recommended for beginners, pyromaniacs, and cat enthusiasts."; name = "Boki";
                        }
                        else
                        {
                            desc = "Specializes in multitasking and precision hits. Recommended for experts and computer science majors."; name = "Savant";
                        }

                        {
                            // Character 0 is centred at x 270 and character 1 at x 530, 130 pixels
                            // either side of 400.
                            float currPos = 400 + 130 * (currentCharacter * 2 - 1);
                            font.UseAltFont(1);
                            font.DrawStringCenter(3, 0, name, new Vector2(currPos, 50), Color.White, 64, 64, appeareffect, 0, FontEffect.Flame);
                            DialogueBox d = new DialogueBox(desc, font, new Vector2(currPos, 450), 450, name, 1);
                            d.showname = false;
                            d.textspeed = 0;
                            dialogue.Add(d);
                        }
                    }
                }
                else
                {
                    // Reached after Back without confirming: the screen slides out at about 1/7
                    // per frame, but only once gamemode has caught up with nextmode.
                    if (gamemode == nextmode)
                    {
                        if (!characterSelectConfirmed)
                        {
                            characterSelectPercent -= (0.14285715f);
                        }
                        if (characterSelectPercent < 0f)
                        {
                            characterSelectPercent = 0f;
                        }
                    }
                }

                // currentcharacterlerp moves toward currentCharacter by about 1/7 per frame and
                // snaps when within one step, so a switch takes about 7 frames.
                int currentCharacterDir = Math.Sign(currentCharacter - currentcharacterlerp);

                float speed = 0.14285715f;
                if (Math.Abs(currentCharacter - currentcharacterlerp) < speed)
                {
                    currentcharacterlerp = currentCharacter;
                }
                else
                {
                    currentcharacterlerp += (float)currentCharacterDir * speed;
                }

                // Drawing stops whenever the slide reaches exactly 0. The first frame is not
                // affected, because the active branch has already raised it above 0.
                if (characterSelectPercent==0)
                {
                    drawCharacterSelect = false;
                }
                characterselectframe++;
                if (dialogue != null)
                {
                    // Walks backwards so boxes whose Update returns true can be removed without
                    // skipping the next one.
                    for (int i = dialogue.Count() - 1; i >= 0; i--)
                    {
                        if (dialogue[i].Update(font))
                        {
                            dialogue.RemoveAt(i);
                        }
                    }
                }
            }

            // Font layer 3 is updated even after drawing stops, so the erase animations started by
            // ExitCharacterSelect can finish.
            font.UpdateStrings(3);
        }

        /// <summary>
        /// Stops input handling on the select screen and starts the erase animations. The boxes are
        /// only marked with Delete here and leave the list once their Update reports true. Callers
        /// decide whether characterSelectConfirmed is set.
        /// </summary>
        public void ExitCharacterSelect()
        {
            characterSelectActive = false;
            font.EraseStrings(3, -1, AppearEffect.StretchHorizontal);
            foreach (DialogueBox d in dialogue)
            {
                d.Delete();
            }
        }
    }
}
