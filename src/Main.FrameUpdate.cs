/*
 * Runs one game tick: the window-flash and start-screen gates come first, then per-mode simulation
 * and menu updates, then mode transitions with their loading-screen fade, and finally sound,
 * achievements, update-check messages and the window title. Gameplay may step several times per
 * tick, set by game speed, the turbo cheat, slow motion and the frame-skip limit. A mode change is
 * requested by setting nextmode. The change itself happens only after transitionalpha fades past
 * 1; at that moment the old mode is torn down and the new one is set up. Any exception is written
 * to an error log and shown in a message box, and then the game exits.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Nearly all work is inside the try and under the freezeuntildraw == 0 gate. Early returns
        /// for exiting, the start screen, updategame and a failed replay lookup skip base.Update
        /// for that tick.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // While flashwindow is set, the taskbar flash repeats once every 120 menu frames
            // instead of every frame.
            if (flashwindow && menuframe % 120 == 0) //windows only, sorry linux/mac users! :(
            {
                // The window handle is turned into a WinForms Form so the flash helper can act on
                // the game window.
                Downloads.FlashWindowEx(System.Windows.Forms.Control.FromHandle(this.Window.Handle) as System.Windows.Forms.Form);
            }
            // Once the window is active again, the flash request is dropped, so it stops at the
            // next 120-frame check.
            if (isactive)
            {
                flashwindow = false;
            }

            // otherframe alternates on each call, giving other code a simple every-second-tick
            // flag.
            if (otherframe)
                otherframe = false;
            else
                otherframe = true;

            // The per-tick count of input reads starts again from zero here, before anything in
            // this tick reads input.
            input.accessesthisframe = 0;

            try
            {
                // Update runs before Draw, so the drawing flag is cleared while game state is
                // being changed.
                isDrawing = false;

                // Once exiting has begun, only the exit sequence runs, and the rest of the tick is
                // skipped.
                if (exitinggame)
                {
                    UpdateGameExiting(gameTime);
                    return;
                }

                // Until the start screen reports it is done, input is polled for it alone and
                // gameplay does not run. The second check lets gameplay start in the same tick the
                // start screen finishes.
                if (!Startscreen.done)
                {
                    input.Init(this, Input.InputType.Normal, rand);
                    Startscreen.Update(input);
                    if (!Startscreen.done)
                        return;
                }

                // A nonzero updategame blocks the tick unless NoStartUntilBackspace is set.
                if(updategame != 0 && !NoStartUntilBackspace)
                    return;

                // This counter only counts down here, one step per tick, until it reaches zero.
                if(delaytofixresolutionoptionbug > 0)
                    delaytofixresolutionoptionbug--;

                // Everything below, up to the catch, runs only when freezeuntildraw is zero.
                if (freezeuntildraw == 0)
                {
                    // Music variations update once per tick here with false. Extra gameplay steps
                    // inside the speed loop call it again with true.
                    UpdateMusicVariations(gameTime, false);

                    // textscroll grows by 0.4/96, about 0.0042 per tick, so it rises by 1 in 240
                    // ticks.
                    textscroll += 0.4f/96.0f;
                    font.UpdateStrings(1);
                    font.UpdateStrings(2);

                    // During replay playback, input holds the recorded stream and inputbackup
                    // holds the live controller. The live input is polled so the replay console
                    // can respond while the recording plays.
                    if(input.isReplay && inputbackup != null)
                    {
                        inputbackup.Init(this, Input.InputType.Normal, rand);

                        // The replay console only takes input while the game is not paused.
                        if(!paused)
                            ReplayConsole.Update(inputbackup, rand);
                    }
                    else
                    {
                        // When no replay is playing, the console is closed. The live input is held
                        // off for 5 frames so a leftover button press is not read at once.
                        ReplayConsole.Close();
                        if(inputbackup != null)
                            inputbackup.inputdisabledframes = 5;
                    }

                    // paused2 records whether the game was paused when this tick started. The mode
                    // dispatch below tests it instead of paused, so a tick in which PauseLoop
                    // closes the menu does not also run gameplay.
                    bool paused2 = false;

                    if (pausetimer > 0)
                        pausetimer--;

                    if (paused)
                    {
                        if(gamemode != GameMode.MainMenu)
                        {
                            // Outside the main menu, the FPS counter keeps updating while paused.
                            // The main menu branch updates it by itself.
                            UpdateFPS(gameTime);
                        }
                        // The pause menu is driven only by live play; during a replay, the replay
                        // console handles pausing instead.
                        if(!input.isReplay)
                            PauseLoop();
                        paused2 = true;
                    }

                    // While the pause overlay is still visible, its menu animation keeps
                    // advancing, even during the fade-out.
                    if (pausepercent > 0)
                        pause.menuanim++;

                    // Rebuilds the title screen from the start: it reloads the image, darkens the
                    // menu, hides the logo, erases the title strings, rebuilds the main menu and
                    // puts the cursor on Paint. titlefadepercent is set to 0 before the menu is
                    // rebuilt and to -1 afterward.
                    if(reloadtitleimage)
                    {
                        LoadTitleImage();
                        menudarken = 1;
                        menudarkentarget = 1;
                        titlefadepercent = 0;
                        logoalpha = 0;
                        font.EraseStrings(0, -1, AppearEffect.StretchVertical, 1);
                        InitMenuNum((int)MenuType.Main, true);
                        DrawMiscMenuText(1, "");
                        titlefadepercent = -1;
                        cursor = (int)MainMenuCursor.Paint;
                    }

                    if (gamemode == GameMode.MainMenu)
                    {
                        // The main menu updates FPS itself because the pause path above skips it
                        // in this mode.
                        UpdateFPS(gameTime);

                        // Menu logic and menu input wait until begingamedelay counts down to zero,
                        // one tick at a time.
                        if (begingamedelay > 0)
                        {
                            begingamedelay--;
                        }
                        else
                        {
                            MainMenuLoop(gameTime);

                            // Menu input is read only when the game is not paused and no replay is
                            // waiting to load. The pause overlay fades at 0.1 per tick, so it goes
                            // from 1 to 0 in 10 ticks.
                            if (!paused && replaytoload == null)
                            {
                                if (pausepercent > 0)
                                    pausepercent = MathHelper.Clamp(pausepercent - 0.1f, 0, 1);

                                MainMenuInputLoop();
                            }
                        }

                        // The locked sound test keeps updating here even while paused2 holds back
                        // the other branches.
                        if (SoundTest.soundlocked)
                            SoundTest.Update(input, font); //need to update soundtest when paused
                    }
                    else if (!paused2)
                    {
                        if (gamemode == GameMode.Endless || gamemode == GameMode.Mission || gamemode == GameMode.Debug)
                        {
                            // The results screen runs when results are active and the game is not
                            // paused at this moment. UpdateResults returns a choice index, and it
                            // is compared with resultsstrings.Length - 2, Length - 1 and Length to
                            // pick next level, retry or quit.
                            if (resultsactive && !paused)
                            {
                                UpdateFPS(gameTime);
                                // Results read plain input each tick, since gameplay input
                                // handling is not running while results show.
                                input.Init(this, Input.InputType.Normal, rand);
                                if (pausepercent > 0)
                                    pausepercent = MathHelper.Clamp(pausepercent - 0.1f, 0, 1);
                                if (pausepercent2 > 0)
                                    pausepercent2 = MathHelper.Clamp(pausepercent2 - 0.1f, 0, 1);
                                int update = UpdateResults();
                                if (gamemode == GameMode.Endless)
                                {
                                    // The next-to-last choice in Endless restarts from the start
                                    // of the current group of five waves. It needs more than one
                                    // result string to be offered. The loop steps wavenum down
                                    // until wavenum % 5 == 1; for example, wave 13 becomes 11 and
                                    // wave 5 becomes 1.
                                    if (update == resultsstrings.Length - 1 && resultsstrings.Length > 1)
                                    {
                                        // The first erase fades out the menu layer with a vertical
                                        // stretch. The next three erases then clear layers 0 to 2
                                        // at once before Refresh rebuilds the level.
                                        font.EraseStrings(0, -1, AppearEffect.StretchVertical, 1.0f);
                                        while(wavenum % 5 != 1)
                                            wavenum--;
                                        startwave = wavenum;
                                        font.EraseStrings(0, -1, AppearEffect.None, 0);
                                        font.EraseStrings(1, -1, AppearEffect.None, 0);
                                        font.EraseStrings(2, -1, AppearEffect.None, 0);
                                        Refresh();
                                    }
                                    // The last choice leaves Endless. lastmission is kept for the
                                    // menu, and progress is saved before the change to the main
                                    // menu.
                                    if (update == resultsstrings.Length)
                                    {
                                        font.EraseStrings(0, -1, AppearEffect.StretchVertical, 1.0f);
                                        nextmode = GameMode.MainMenu;
                                        lastmission = mission;
                                        saveload.Save(input);
                                    }
                                }
                                if (gamemode == GameMode.Mission)
                                {
                                    // In a marathon, the next-to-last choice sets marathondied and
                                    // refreshes. The transition code then restores the run's
                                    // weapons and score instead of starting over. The last choice
                                    // goes back to the main menu.
                                    if(marathonmode)
                                    {
                                        if (update == resultsstrings.Length - 1)
                                        {
                                            font.EraseStrings(0, -1, AppearEffect.None, 0);
                                            font.EraseStrings(1, -1, AppearEffect.None, 0);
                                            font.EraseStrings(2, -1, AppearEffect.None, 0);
                                            marathondied = true;
                                            Refresh();
                                        }
                                        if (update == resultsstrings.Length)
                                        {
                                            font.EraseStrings(0, -1, AppearEffect.None, 0);
                                            font.EraseStrings(1, -1, AppearEffect.None, 0);
                                            font.EraseStrings(2, -1, AppearEffect.None, 0);
                                            nextmode = GameMode.MainMenu;
                                        }
                                    }
                                    else
                                    {
                                        // Outside a marathon, Length - 2 moves on to the next
                                        // mission. Only when update is above zero are the beat and
                                        // death counters reset and the checkpoint cleared, so the
                                        // new level starts fresh.
                                        if (update == resultsstrings.Length - 2 || (update == resultsstrings.Length - 1 && marathonmode))
                                        {
                                            if(update > 0)
                                            {
                                                numtimesbeaten = 0;
                                                numtimesdied = 0;
                                                Checkpoint.Clear();
                                                Refresh();
                                                // GetNextMission picks the following mission, and
                                                // SetMissionImage is called after mission changes so
                                                // the level picture matches the new index.
                                                mission = GetNextMission(mission);
                                                SetMissionImage();
                                            }
                                        }
                                        else if (update == resultsstrings.Length - 1 && update > 0)
                                        {
                                            font.EraseStrings(0, -1, AppearEffect.None, 0);
                                            font.EraseStrings(1, -1, AppearEffect.None, 0);
                                            font.EraseStrings(2, -1, AppearEffect.None, 0);
                                            Refresh();
                                        }
                                        else if (update == resultsstrings.Length)
                                        {
                                            // Leaving after beating one of the two final levels
                                            // goes to the matching ending. This needs at least one
                                            // win, a save-allowing cheat state, and for the first
                                            // level the player must be a Boki. Otherwise the game
                                            // goes to the main menu.
                                            if (IsLevel(mission, "*arikan") && numtimesbeaten >= 1 && Cheats.AllowSave() && player is Boki)
                                            {
                                                nextmode = GameMode.Ending;
                                                Training.endingtype = Training.EndingType.Arikan;
                                            }
                                            else if (IsLevel(mission, "*superrobots") && numtimesbeaten >= 1 && Cheats.AllowSave())
                                            {
                                                nextmode = GameMode.Ending;
                                                Training.endingtype = Training.EndingType.Robots;
                                            }
                                            else
                                            {
                                                lastmission = mission; //to remind you of the level you were just on
                                                nextmode = GameMode.MainMenu;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (!paused)
                            {
                                // Simulation is held while a pause transition is in progress, even
                                // if paused is already false.
                                if (pausetransition == false)
                                {
                                    playtime.Tick();
                                    // The session timer does not tick while recording a video, but
                                    // total play time and last-level time still do.
                                    if(ReplayMenu.replayMode != ReplayMenu.ReplayMode.RecordVideo)
                                        timethissession.Tick();
                                    lastleveltime.Tick();

                                    // slowmotimer counts ticks and is kept at zero whenever slow
                                    // motion is off. With slowmotion = 3, gameplay steps run only
                                    // on ticks where slowmotimer % 3 == 0, so one tick in three.
                                    slowmotimer++;
                                    if (slowmotion == 0)
                                        slowmotimer = 0;
                                    // The frame-skip limit is maxframeskip × gamespeed. If
                                    // framesskipped is above it, gameplay does not step this tick.
                                    // For example, maxframeskip 2 and gamespeed 1 allow up to 2
                                    // skipped frames.
                                    int loopTimes = maxframeskip * gamespeed;
                                    // lastmode is set to nextmode at the end of every transition
                                    // tick, so gamemode differs from it only while a transition is
                                    // in progress. During those ticks the limit is 0, and the
                                    // simulation steps only when no frames were skipped.
                                    if (gamemode != lastmode)
                                        loopTimes = 0; //to prevent huge skips after a loading screen
                                    if (framesskipped <= loopTimes)
                                    {
                                        if (slowmotion == 0 || slowmotimer % slowmotion == 0)
                                        {
                                            // Screen effects update once per allowed tick, outside
                                            // the inner step loop, so they don't speed up with
                                            // gamespeed or turbo.
                                            UpdateScreeneffects();

                                            // The number of simulation steps per tick equals
                                            // gamespeed, doubled by turbo. For example, gamespeed
                                            // 2 with turbo gives 4 steps. The step count falls to
                                            // 1 while a live mission start screen is showing.
                                            int loopTime = gamespeed;
                                            if (Cheats.Active(Cheat.Turbo))
                                                loopTime *= 2;
                                            if (missionStartScreen != null && !missionStartScreen.IsDone() && !input.isReplay)
                                                loopTime = 1; //turbo shouldn't go past the title screen
                                            for (int i = 0; i < loopTime; i++)
                                            {
                                                // Once results become active during a step, the
                                                // remaining steps of this tick do nothing.
                                                if (!resultsactive) //when you die, UpdateResults requires the UpdateVanillaTitleFont function
                                                {
                                                    UpdateFPS(gameTime);

                                                    // During freeze frames, only particles move and the
                                                    // freeze counter counts down. The one named cutscene
                                                    // also keeps its text and script running during the
                                                    // freeze.
                                                    if (freezeframes > 0)
                                                    {
                                                        UpdateParticles(true, true);
                                                        if (Cutscene.currentScene == "SavantPenguinError")
                                                        {
                                                            font.UpdateStrings(3);
                                                            Cutscene.UpdateCutscenes(input, font);
                                                        }
                                                        freezeframes--;
                                                    }
                                                    else
                                                    {
                                                        // Captions update on every step, so they speed up
                                                        // with gamespeed and turbo.
                                                        VideoCaption.UpdateAll();
                                                        // Step 0 has already had its music update at the top
                                                        // of the tick, so only the extra steps call it
                                                        // again, with true.
                                                        if(i != 0)
                                                            UpdateMusicVariations(gameTime, true);

                                                        // During an enemy cutscene, the cutscene controller
                                                        // runs before the normal game loop. The Endless and
                                                        // Mission per-mode updates are skipped.
                                                        if (inEnemyCutscene)
                                                        {
                                                            CutsceneMaster.Update();
                                                            GameLoop(gameTime);
                                                        }
                                                        else
                                                        {
                                                            // The mode updates run before the results check.
                                                            // They may turn on results, and then the game loop
                                                            // is skipped for this step.
                                                            if (gamemode == GameMode.Endless)
                                                                EndlessUpdate();
                                                            if (gamemode == GameMode.Mission)
                                                                MissionUpdate();

                                                            if (!resultsactive)
                                                            {
                                                                if (gamemode == GameMode.Debug)
                                                                {
                                                                    // Debug mode updates the score display with wave 0
                                                                    // on every step.
                                                                    Scoring.Update(font, 0, false);
                                                                    if (waterleveltarget != waterlevel && !waterIsLava)
                                                                    {
                                                                        // Non-lava water moves one thirtieth of the way to
                                                                        // its target, capped at 2 units per step, and snaps
                                                                        // to the target when less than 1 away. For example,
                                                                        // level 0 toward 100 moves by 2; level 85 toward 100
                                                                        // moves by 0.5; level 99.5 snaps to 100.
                                                                        float add = (waterleveltarget - waterlevel) / 30.0f;
                                                                        if (Math.Abs(waterleveltarget - waterlevel) < 1)
                                                                            add = (waterleveltarget - waterlevel);
                                                                        else if (Math.Abs(add) > 2)
                                                                            add = Math.Sign(add) * 2;
                                                                        waterlevel += add;
                                                                    }
                                                                }
                                                                // Only Endless and Debug loop the camera. Mission
                                                                // levels keep their normal camera.
                                                                if (gamemode == GameMode.Endless || gamemode == GameMode.Debug)
                                                                    LoopCamera();
                                                                GameLoop(gameTime);
                                                            }
                                                        }
                                                        if (gamemode == GameMode.Mission && !editmode)
                                                        {
                                                            // The mission start screen updates on every unfrozen
                                                            // step outside edit mode. While it is still showing,
                                                            // the midground graphic stays fully hidden.
                                                            missionStartScreen.Update(font, levelname, GetCurrentLevelNumString(), player.input, player);
                                                            if (!missionStartScreen.IsDone())
                                                                midgroundgraphicpercent = 0;
                                                        }

                                                        // In Endless, the start screen title is
                                                        // "Pandemonium" when enemies are randomized and
                                                        // "Endless Mode" otherwise, with the current wave
                                                        // shown as its subtitle.
                                                        if (gamemode == GameMode.Endless)
                                                            missionStartScreen.Update(font, Enemy.Randomized ? "Pandemonium" : "Endless Mode", "wave " + wavenum, player.input, player);

                                                        // The third argument to Training.Update is true only
                                                        // in the step where Select was just pushed.
                                                        if (training)
                                                            Training.Update(font, input, input.Select() == input.push);

                                                        if (inDatabase)
                                                            EnemyInfo.Update(font, input, Content);

                                                        // The pause overlay and the second overlay each fade
                                                        // at 0.1 per step, so at higher speeds they fade
                                                        // faster in real time.
                                                        if (pausepercent > 0)
                                                            pausepercent = MathHelper.Clamp(pausepercent - 0.1f, 0, 1);
                                                        if (pausepercent2 > 0)
                                                            pausepercent2 = MathHelper.Clamp(pausepercent2 - 0.1f, 0, 1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Screenshots are checked only in live play and only in the listed
                            // modes.
                            if (!input.isReplay)
                            {
                                if (gamemode == GameMode.Mission || gamemode == GameMode.Endless || gamemode == GameMode.Debug || gamemode == GameMode.MissionTest || gamemode == GameMode.Training || gamemode == GameMode.SoundTest)
                                {
                                    if (!takescreenshot)
                                    {
                                        // The screenshot button is sampled both before and after
                                        // its state update, so a press is caught whichever side of
                                        // the update it lands on.
                                        bool screenshottest = (input.Screenshot() == input.push);
                                        input.UpdateScreenshotButton();
                                        screenshottest |= (input.Screenshot() == input.push);
                                        if (screenshottest)
                                        {
                                            takescreenshot = true;
                                            Sound.Play("camera", 1);
                                            input.UpdateScreenshotButton(); //do it twice when taking a screenshot so the screenshot sound doesn't get put in the replay
                                        }
                                    }
                                }
                            }

                            // The black bars fade out when the player has control outside an enemy
                            // cutscene. They also fade out during level-end explosions, edit mode,
                            // an Orzinav cutscene, a running start screen or results; otherwise
                            // they fade in.
                            if (player.control && !inEnemyCutscene || (levelendexplosiontimer > 0 || editmode || (CutsceneMaster is Orzinav) || (missionStartScreen != null && !missionStartScreen.IsDone() || resultsactive)))
                                letterboxpercent -= 0.05f; //fade the black bars out
                            else
                                letterboxpercent += 0.05f; //fade the black bars in

                            // letterboxpercent moves 0.05 per tick and is held between 0 and 1, so
                            // a full fade takes 20 ticks.
                            if (letterboxpercent < 0)
                                letterboxpercent = 0;
                            else if (letterboxpercent > 1)
                                letterboxpercent = 1;
                        }
                        else if (gamemode == GameMode.Gallery)
                        {
                            // Gallery, AskBoki and ReplayMenu each update FPS, keep the menu
                            // backdrop animated with MainMenuLoop, and then run their own screen.
                            UpdateFPS(gameTime);
                            MainMenuLoop(gameTime);
                            Gallery.Update(input, font);
                        }
                        else if (gamemode == GameMode.AskBoki)
                        {
                            UpdateFPS(gameTime);
                            MainMenuLoop(gameTime);
                            AskBoki.Update(input, font, Content);
                        }
                        else if (gamemode == GameMode.ReplayMenu)
                        {
                            UpdateFPS(gameTime);
                            MainMenuLoop(gameTime);
                            ReplayMenu.Update(input, font);
                        }
                        else if (gamemode == GameMode.SoundTest)
                        {
                            // The sound test does not update FPS here, unlike the other menu
                            // screens.
                            MainMenuLoop(gameTime);
                            SoundTest.Update(input, font);
                        }
                        else if (gamemode == GameMode.Startup)
                        {
                            // Startup sets the default mode as its target. A first run, with no
                            // missions or Endless games played and no tutorial achievement, goes
                            // straight to Training instead. That path sets up the menu and music
                            // and starts the loading image load at once, with the transition
                            // forced fully opaque.
                            nextmode = defaultgamemode;
                            if(Scoring.missionsplayed == 0 && Scoring.endlessplayed == 0 && !Achievements.HasAchievement("tutorial"))
                            {
                                MainMenuInit(gameTime, false, false, false);
                                Sound.MusicPlay(0, 2, 5, false, 1);
                                gamemode = GameMode.Training;
                                nextmode = GameMode.Training;
                                loadingscreentype = -1;
                                transitionalpha = 1;
                                transitionalpha2 = 1;
                                refreshing = true;
                                SetLoadingImage("loading", "");
                                SetLoadingImageThread();
                            }
                            else
                                transitionalpha = 1;
                        }
                    }

                    // A transition runs while the target mode differs from the current one or a
                    // refresh is requested. Each tick, transitionalpha rises until it passes 1,
                    // and only then is the mode switched.
                    if (nextmode != gamemode || refreshing)
                    {
                        // Any target other than the main menu waits, yielding the thread, until
                        // the start screen has finished loading all assets.
                        if(nextmode != GameMode.MainMenu)
                            while(!Startscreen.finishedloadingeverything)
                                System.Threading.Thread.Sleep(0);

                        // These targets show a loading screen; the main menu does too when a
                        // replay is waiting, because it then goes on to the replay menu.
                        if (nextmode == GameMode.Mission || nextmode == GameMode.MissionTest || nextmode == GameMode.Training || nextmode == GameMode.EnemyInfo || nextmode == GameMode.Endless || nextmode == GameMode.Debug || nextmode == GameMode.Replay || nextmode == GameMode.Ending || nextmode == GameMode.ReplayMenu || (nextmode == GameMode.MainMenu && replaytoload != null))
                            loadingscreen = true;
                        else
                            loadingscreen = false;

                        // Setting endtransitiondelay to -1 on each transition tick holds off the
                        // fade-out branch until the transition is over.
                        endtransitiondelay = -1;
                        if (loadingscreen)
                        {
                            // Until the loading image is ready, the fade is held at 0, so the
                            // transition doesn't finish before the image exists.
                            if(!doneloadingloadingimage)
                                transitionalpha = 0;
                            // transitionalpha2 only rises when an enemy loading picture has been
                            // chosen, which means loadingscreentype is 0 or higher.
                            if(loadingscreentype >= 0)
                                transitionalpha2 += 0.4f/12.0f;

                            // -2 means no loading picture has been picked yet for this transition.
                            // After a pick, the value is -1 for the plain image or an
                            // enemy-database row index.
                            if(loadingscreentype == -2)
                            {
                                // A fresh seed is drawn, and the choice below comes from it, so
                                // the same seed gives the same enemy.
                                loadingseed = new System.Random().Next(0, 65535);

                                if(nextmode == GameMode.Endless || nextmode == GameMode.Mission || nextmode == GameMode.MissionTest || nextmode == GameMode.Debug || nextmode == GameMode.Replay || nextmode == GameMode.ReplayMenu || (nextmode == GameMode.MainMenu && replaytoload != null))
                                {
                                    Random seededrand = new Random(loadingseed);
                                    // The pick is redrawn while CanAppearOnLoadingScreen rejects
                                    // it, up to 200 times. If all 200 fail, the plain loading
                                    // image is used instead.
                                    loadingscreentype = seededrand.Next(0, EnemyInfo.enemydatabase.GetLength(0)); //don't keep track of the LoadingScreenEnemy, since a new one is used when the game is actually loaded.

                                    int loops = 200;
                                    while(!CanAppearOnLoadingScreen(loadingscreentype) && loops > 0) //keep looping until you get one
                                    {
                                        loadingscreentype = seededrand.Next(0, EnemyInfo.enemydatabase.GetLength(0));
                                        loops--;
                                    }
                                    if(loops == 0) //just in case
                                        loadingscreentype = -1;
                                }
                                else
                                    loadingscreentype = -1; //the game will load anyway

                                if(loadingscreentype == -1)
                                    SetLoadingImage("loading", "");
                                else
                                {
                                    try
                                    {
                                        //use queue to make it so the same image isn't used twice in a row

                                        for(int i = 0; i < loadingscreentypeslast.Length - 1; i++)
                                            loadingscreentypeslast[i] = loadingscreentypeslast[i + 1];
                                        loadingscreentypeslast[loadingscreentypeslast.Length - 1] = loadingscreentype;

                                        // The picture name joins database columns 1 and 2, removes
                                        // spaces and hyphens, and lowercases the result. For
                                        // example, "Big Cat" and "-2" become "database\bigcat2".
                                        // The loop runs from the end of the string so removals
                                        // don't move characters it has yet to check.
                                        String databasename = "database\\" + EnemyInfo.enemydatabase[loadingscreentype, 1] + EnemyInfo.enemydatabase[loadingscreentype, 2];
                                        for(int i = databasename.Length - 1; i >= 0; i--)
                                        {
                                            if(databasename[i] == ' ' || databasename[i] == '-')
                                                databasename = databasename.Remove(i, 1);
                                        }
                                        databasename = databasename.ToLower(); //wow, this really hurts to make
                                        SetLoadingImage("loading2", databasename);

                                    }
                                    catch (Exception)
                                    {
                                        //if there's an error don't show an image
                                        loadingscreentype = -1;
                                        // Any error while building the enemy picture name falls
                                        // back to the plain loading image.
                                        SetLoadingImage("loading", "");
                                    }
                                }

                                // The loading image is loaded on a background thread, so this
                                // thread keeps ticking the fade. Being a background thread, it
                                // does not keep the process alive at exit.
                                Thread t2 = new Thread(new ThreadStart(SetLoadingImageThread));
                                t2.IsBackground = true;
                                t2.Start();
                            }
                        }

                        // The fade rises by 0.4/12, about 0.033 per tick, so going from 0 to past
                        // 1 takes about 30 ticks.
                        transitionalpha += 0.4f / 12.0f;

                        // Everything in this block runs once per transition: it tears down the old
                        // mode and sets up the new one.
                        if (transitionalpha > 1)
                        {
                            transitionalpha = 1;
                            Cutscene.ClearDialogueFull();
                            font.EraseStrings(-1, -1, AppearEffect.None, 0);

                            // Leaving Startup keeps totalframes; every other transition resets it
                            // to 0.
                            if (gamemode != GameMode.Startup)
                                totalframes = 0; //may undo turbo running start

                            Enemy.hixantExists = false;
                            Enemy.hixantSucking = false;

	                        // next is the menu function the cursor should return to on the main
	                        // menu. Each source mode below overrides it.
	                        int next = 1;

                            refreshing = false;
                            pausetransition = false;
                            // revertmenu and returntoscene are passed to MainMenuInit, and
                            // returntoscene also decides whether next is matched through
                            // strings2functions or used directly as the cursor.
                            bool revertmenu = false;

                            if (gamemode == GameMode.Gallery)
                            {
                                Gallery.Unload();
                                saveload.Save(input);
                                revertmenu = true;
                            }

                            if (gamemode == GameMode.AskBoki)
                            {
                                AskBoki.Unload();
                                saveload.Save(input);
                                revertmenu = true;
                            }

                            if (gamemode == GameMode.ReplayMenu)
                            {
                                ReplayMenu.Unload();
                                revertmenu = true;
                            }

                            if(gamemode == GameMode.SoundTest)
                            {
                                SoundTest.Exit();
                                font.EraseStrings(0, -1, AppearEffect.None, 0);
                            }

                            // The two mission-menu entries swap when the menu is reversed. Mission
                            // returns to the normal entry and Endless or Debug to the reverse one,
                            // as IsMenuReversed decides.
                            int reversemissionmenu = IsMenuReversed() ? (int)MainMenuCursor.SetMissionMenuNormal : (int)MainMenuCursor.SetMissionMenuReverse;
                            int normalmissionmenu = IsMenuReversed() ? (int)MainMenuCursor.SetMissionMenuReverse : (int)MainMenuCursor.SetMissionMenuNormal;
                            if (gamemode == GameMode.Mission)
                            {
                                revertmenu = true;
                                next = normalmissionmenu;
                            }
                            if (gamemode == GameMode.Endless || gamemode == GameMode.Debug)
                                next = reversemissionmenu;

                            if(inDatabase)
                                next = 0;

                            if (gamemode == GameMode.Startup)
                                transitionalpha = 0;

                            // Leaving a level with mission -1, outside the database, means it was
                            // a level being edited. The target is changed back to Mission in edit
                            // mode instead of the main menu.
                            if (nextmode == GameMode.MainMenu && gamemode == GameMode.Mission && mission == -1 && !inDatabase)
                            {
                                nextmode = GameMode.Mission;
                                editmode = true;
                            }

                            // A test run saves the editor's level, applies the chosen difficulty,
                            // leaves edit mode and clears lastterrainhash. It then loads the level
                            // as mission -1.
                            if(nextmode == GameMode.MissionTest) //seizure warning
                            {
                                SaveEdits(true);
                                hardmode = nextdifficulty;
                                editmode = false;
                                lastterrainhash = -1;
                                mission = -1;
                                SetMissionImage();
                                nextmode = GameMode.Mission;
                            }

                            // returntoscene is worked out before training and inDatabase are
                            // cleared just below. That order is needed, since both flags are read
                            // here.
                            bool returntoscene = inDatabase || gamemode == GameMode.Gallery || gamemode == GameMode.ReplayMenu || gamemode == GameMode.SoundTest || gamemode == GameMode.AskBoki;

                            if (gamemode == GameMode.Gallery)
                            {
                                if (Gallery.isScreenshotMode)
                                    next = (int)MainMenuCursor.Screenshots;
                                else
                                    next = (int)MainMenuCursor.Gallery;
                            }

                            if (gamemode == GameMode.ReplayMenu)
                                next = (int)MainMenuCursor.WatchReplay;
                            if (gamemode == GameMode.SoundTest)
                                next = (int)MainMenuCursor.SoundTest;
                            if(gamemode == GameMode.AskBoki)
                                next = (int)MainMenuCursor.AskBoki;
                            // After the ending cutscene, the menu cursor returns to DeleteFiles.
                            if(Training.active && Training.gameEndCutscene)
                                next = (int)MainMenuCursor.DeleteFiles;

                            training = false;
                            inDatabase = false;
                            bool aigenerated = false;

                            // Training, the ending and the enemy database are all turned into
                            // Mission loads with extra flags. Training and the ending use mission
                            // 0, and the database uses mission -1.
                            if (nextmode == GameMode.Training)
                            {
                                MainMenuExit();
                                mission = 0;
                                SetMissionImage();
                                nextmode = GameMode.Mission;
                                training = true;
                                Training.gameEndCutscene = false;
                                hardmode = false;
                            }

                            if (nextmode == GameMode.Ending)
                            {
                                // hardmode is read first and written back at the end of this
                                // block, so the ending keeps the difficulty that was set when the
                                // block began. The ending also sets aigenerated, which is later
                                // passed to Training.Init.
                                bool hm = hardmode;
                                mission = 0;
                                SetMissionImage();
                                nextmode = GameMode.Mission;
                                training = true;
                                aigenerated = true;
                                Training.gameEndCutscene = true;
                                hardmode = hm;
                            }

                            if (nextmode == GameMode.EnemyInfo)
                            {
                                inDatabase = true;
                                InitMissionMenu();
                                // MainMenuExit runs after InitMissionMenu; the existing note says
                                // this order shows the mission menu sides.
                                MainMenuExit(); //needed to show the mission menu sides
                                mission = -1;
                                SetMissionImage();
                                nextmode = GameMode.Mission;
                            }

                            if (nextmode == GameMode.SoundTest)
                            {
                                SoundTest.Init();
                            }

                            if (nextmode == GameMode.Replay)
                            {
                                // The replay's file name picks the kind of load. "/endless" starts
                                // Endless from the recorded starting wave. "/trainingt" loads the
                                // tutorial. Any other name starting with '/' is a custom level
                                // found by name. All other names are matched by level ID among the
                                // files that follow the built-in levels.
                                if(replaytoload.filename == "/endless")
                                {
                                    nextmode = GameMode.Endless;
                                    lastmodeplayed = GameMode.Endless;
                                    startwave = input.replayinitializationdata.startingwave;
                                }
                                else
                                {
                                    currentCharacter = replaytoload.character;
                                    InitMissionMenu();
                                    MainMenuExit();
                                    InitLevelList(true);
                                    font.EraseStrings(-1, -1, AppearEffect.None, 0);
                                    if(replaytoload.filename == "/trainingt")
                                    {
                                        mission = 0;
                                        training = true;
                                    }
                                    else if(replaytoload.filename[0] == '/') //replay from custom level
                                    {
                                        mission = 1;
                                        levels = CreateLevelList(replaytoload.character);
                                        // Walks the custom level list until a name matches the
                                        // replay's file name, with or without the level's first
                                        // character; if the replay's level is no longer in the
                                        // list, the game goes back to the replay menu.
                                        while(mission <= levels.Length && replaytoload.filename != '/' + levels[mission - 1] && replaytoload.filename != '/' + levels[mission - 1].Substring(1))
                                            mission++;
                                        // With no match, the load stops, the replay menu is set up
                                        // as the target, and the rest of the tick is skipped,
                                        // base.Update included.
                                        if(mission > levels.Length)
                                        {
                                            nextmode = GameMode.ReplayMenu;
                                            ReplayMenu.Init(font, input);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        int n = -1;
                                        // Only entries after the built-in levels are searched.
                                        // Each entry needs at least 8 characters and must not
                                        // start with '>'. The text after the first 8 characters
                                        // has its last 3 characters swapped for "txt" to form a
                                        // level path. The last 16 characters of that path's level
                                        // ID are compared with the last 16 of the replay name.
                                        for(int i = levels.Length; i < files.Count(); i++)
                                        {
                                            if(files[i].Length >= 8 && files[i][0] != '>') //greater than 8 to avoid array out of bounds
                                            {
                                                string s = files[i].Substring(8);
                                                s = "\\" + s.Remove(s.Length - 3) + "txt";
                                                s = GetLevelID(s, false);
                                                s = s.Substring(s.Length - 16);
                                                if(s == replaytoload.filename.Substring(replaytoload.filename.Length - 16))
                                                {
                                                    n = i;
                                                    break;
                                                }
                                            }
                                        }
                                        if(n != -1)
                                        {
                                            // On a match, textfilepath is the entry's path with
                                            // its last 4 characters replaced by ".txt". mission is
                                            // the file index plus 1.
                                            string t = files[n].Substring(8);
                                            t = t.Remove(t.Length - 4) + ".txt";
                                            textfilepath = t;
                                            mission = n + 1;
                                        }
                                        else
                                        {
                                            nextmode = GameMode.ReplayMenu;
                                            ReplayMenu.Init(font, input);
                                            return;
                                        }
                                        customlevel = true;
                                    }
                                    SetMissionImage();
                                    nextmode = GameMode.Mission;
                                    // lastmodeplayed is set to Blank for replays of missions; an
                                    // Endless replay sets it to Endless above.
                                    lastmodeplayed = GameMode.Blank;
                                }
                            }

                            // Coming back to the menu from Startup, Endless or Mission picks a new
                            // random name.
                            if (nextmode == GameMode.MainMenu)
                            {
                                if(gamemode == GameMode.Startup || gamemode == GameMode.Endless || gamemode == GameMode.Mission)
                                {
                                    RandomizeRandomName();
                                }
                            }

                            // Beating exgal on hard mode at least once gives the aekros
                            // achievement and checks for unlocks. It then resets the title screen
                            // state and moves the cursor to Single, with next set to the normal
                            // mission menu. Both menu-entry values are worked out again after the
                            // unlock check.
                            if (gamemode == GameMode.Mission && IsLevel(mission, "exgal") && hardmode && numtimesbeaten > 0)
                            {
                                achievements.Add("aekros", 1);
                                Cheats.CheckForUnlocks(true);

                                reversemissionmenu = IsMenuReversed() ? (int)MainMenuCursor.SetMissionMenuNormal : (int)MainMenuCursor.SetMissionMenuReverse;
                                normalmissionmenu = IsMenuReversed() ? (int)MainMenuCursor.SetMissionMenuReverse : (int)MainMenuCursor.SetMissionMenuNormal;

                                missionmenupage = -1;
                                mission = 0;
                                levelinfopage = -1;
                                menudarkentarget = 1;
                                missionmenupercent = 0;
                                LoadTitleImage();
                                menudarken = 1;
                                menudarkentarget = 1;
                                titlefadepercent = 0;
                                logoalpha = 0;
                                font.EraseStrings(0, -1, AppearEffect.StretchVertical, 1);
                                InitMenuNum((int)MenuType.Main, true);
                                cursor = (int)MainMenuCursor.Single;
                                next = (int)MainMenuCursor.SetMissionMenuNormal;
                                DrawMiscMenuText(1, "");
                                titlefadepercent = -1;
                            }

                            // From here on, gamemode is the new mode, and the camera is fully
                            // reset before the mode's setup runs.
                            gamemode = nextmode;

                            Cutscene.Init(); //to reset cutscene position if a screen stopped it in the middle
                            camera = 0;
                            cameramove = 0;
                            camera2 = 0;
                            cameraunlimited = 0;
                            cameramovey = 0;
                            camerazoom = 1;
                            cameraysquare = 0;

                            if(gamemode == GameMode.MainMenu)
                            {
                                // When a replay is waiting, the menu is not rebuilt here, so the
                                // cursor search uses strings2functions as it already stands.
                                bokihouse = null;

                                if (replaytoload != null)
                                {
                                    returntoscene = true;
                                    revertmenu = true;
                                }

                                if (replaytoload == null)
                                {
                                    MainMenuInit(gameTime, revertmenu, true, returntoscene);
                                }

                                Training.Exit();

                                // strings2functions maps menu rows to functions. The cursor is
                                // moved to the first row whose function equals next, so it finds
                                // the right row whether the menu is reversed or not.
                                if (returntoscene)
                                {
                                    cursor = 0;
                                    while (strings2functions[cursor] != next) //handle reverse/normal movement
                                        cursor++;
                                }
                                else
                                    cursor = next;

                                // A waiting replay only passes through the main menu: the menu is
                                // exited at once and the target becomes the replay menu, which
                                // sets off another transition.
                                if (replaytoload != null)
                                {
                                    Sound.MusicPlay(0, 2, brickheight, true, brickheight);
                                    MainMenuExit();
                                    nextmode = GameMode.ReplayMenu;
                                    font.EraseStrings(0, -1, AppearEffect.None, 0);
                                }

                                if (input.Drop() != input.hold)
                                {
                                }
                            }
                            else if (gamemode == GameMode.Endless)
                            {
                                // Endless setup starts replay recording in live play. For a
                                // replay, the live input is kept in inputbackup and a new Input
                                // plays the recording. rand is passed by reference so that call
                                // can replace the generator.
                                Cutscene.lastintro = "";
                                backgroundscroll = 0;
                                disablecamera = false;
                                player.position.Y = -1000;
                                backgroundscroll = 0;
                                frame = 0;
                                if (replaytoload == null)
                                {
                                    input.BeginRecordingReplay(ref rand, gamemode);
                                    Gehligrukai.SetTransformChance(Achievements.HasAchievement("fallen"));
                                }
                                else
                                {
                                    inputbackup = input;
                                    input = new Input();
                                    input.StartReplay(replaytoload.replayname, ref rand, Content);
                                }
                                
                                // The Randomized flag and the upcoming terrain type are saved
                                // before the clearing and setup calls, and put back afterward.
                                bool randomized = Enemy.Randomized;
                                Enemy.Randomseed = rand.Next(0, 65536);
                                bosses = new List<Enemy>();
                                ClearLists(Content);
                                player.position.Y = -1000;
                                player.position.X = 400;
                                player.positionsquare.Y = -1000;
                                terraingen.Init();
                                // The terrain map is sized to the screen, and the play area is set
                                // to match.
                                terrainmap = new byte[screenwidth, screenheight];
                                playwidth = screenwidth;
                                playheight = screenheight;
                                Scoring.Init();
                                Enemy.Randomized = randomized;
                                EndlessInit(gameTime);
                                editmode = false;
                                TerrainType tt = nextTerrainType; //terraintype might already get changed by terraingen
                                GameInit(gameTime, true, true, true);
                                // With the KungFu cheat, the Endless start screen is ended at
                                // once.
                                if (Cheats.Active(Cheat.KungFu))
                                    missionStartScreen.End();
                                lastmodeplayed = GameMode.Endless;

                                if (randomized) //Setting effect value for miniboss easter egg
                                {
                                    Enemy.Randomized = true;
                                    enemyEffect = Content.Load<Effect>("enemyfx-random");
                                    // The hue for randomized enemies lies between 1/6 and 5/6 of
                                    // the colour wheel. For example, a NextDouble of 0.5 gives 0.5
                                    // × 2/3 + 1/6 = 0.5.
                                    float hue = (float)rand.NextDouble() * (2.0f / 3) + 1.0f / 6;
                                    enemyEffect.Parameters["randomchange"].SetValue(HSV(hue, 1, 1).ToVector3());
                                }
                                terrainType = tt;
                                ApplyTheme();
                                PlaceDecorationTiles(false, bg.decorationtype, true);

                                // The Endless play count goes up after decoration tiles are
                                // placed; the existing note says this order must follow
                                // weapon-cube placement.
                                Scoring.endlessplayed++; //put this after procedural weapon cubes are placed

                                if (replaytoload == null)
                                {
                                    int numweapons = 0;
                                    long highestwave;
                                    if(!Enemy.Randomized)
                                        highestwave = Scoring.highestwavenormal;
                                    else
                                        highestwave = Scoring.highestwaverandom;
                                    // Counts how many wave thresholds, starting at index 1, the
                                    // best wave reaches, giving 0 to 3 starting weapons. Each pass
                                    // checks the next threshold, and a threshold that fails is
                                    // checked again. For example, with thresholds 10, 20 and 30
                                    // and a best wave of 25, the result is 2.
                                    for(int i = 0; i < 3; i++) //get the number of weapons to give the player
                                    {
                                        if(highestwave >= minimumwaveforoptions[numweapons + 1])
                                            numweapons++;
                                    }
                                    // The weapon count and starting wave are stored in the replay
                                    // header so playback can rebuild the same start.
                                    input.replayinitializationdata.numstartingweapons = numweapons;
                                    input.replayinitializationdata.startingwave = wavenum;
                                }

                                GameLoop(gameTime);
                            }
                            else if (gamemode == GameMode.Mission)
                            {
                                // On this level, one death is reset to zero when the laser penguin
                                // hasn't been seen yet.
                                if(IsLevel(mission, "UnleashthePenguin") && numtimesdied == 1 && !Penguin.sawlaserpenguin) //ice level must be one try with no penguin
                                    numtimesdied = 0;

                                disablecamera = false;
                                Enemy.Randomized = false;
                                player.position.Y = -1000;
                                player.position.X = 400;
                                player.positionsquare.Y = -1000;
                                playwidth = screenwidth;
                                playheight = screenheight;
                                backgroundscroll = 0;
                                frame = 0;

                                if (marathoncontinued)
                                    LoadMarathonData(true);

                                String loadcutscene = "";
                                // Replay recording or playback starts only when the load starts a
                                // mission run afresh: outside edit mode, not continuing a saved
                                // marathon, and for a marathon only on its first mission.
                                if (!editmode && (!marathonmode || mission == GetNextMission(0)) && !marathoncontinued)
                                {
                                    if (replaytoload == null)
                                    {
                                        input.BeginRecordingReplay(ref rand, gamemode);
                                        // The level checksum stored in the replay comes from the
                                        // level file's last write time.
                                        input.replayinitializationdata.levelchecksum = CreateFileName(File.GetLastWriteTimeUtc(textfilepath).Ticks, "");
                                    }
                                    else
                                    {
                                        inputbackup = input;
                                        input = new Input();
                                        input.StartReplay(replaytoload.replayname, ref rand, Content);
                                        // A replay of a restarted mission sets lastmission to the
                                        // current mission; otherwise it is set to -1. The start
                                        // cutscene and last intro are taken from the recording.
                                        if (input.replayinitializationdata.restarted)
                                            lastmission = mission;
                                        else
                                            lastmission = -1;
                                        loadcutscene = input.replayinitializationdata.startcutscene;
                                        Cutscene.lastintro = input.replayinitializationdata.lastintro;
                                    }
                                }

                                List<Enemy> virsDenglahx = new List<Enemy>();

                                // Between marathon missions, each Virs or Dengrahx still in its
                                // entering animation is stepped forward, at most 3000 updates.
                                // This stops when the animation ends, the enemy is controlled, or
                                // it starts following someone.
                                if (marathonmode && mission != GetNextMission(0) && !marathondied && !marathoncontinued)
                                {
                                    for (int i = 0; i < enemies.Count(); i++)
                                    {
                                        if (enemies[i] is Virs)
                                        {
                                            int tries = 0;
                                            while ((enemies[i] as Virs).enteringanimation >= 0 && !enemies[i].IsControlled() && (enemies[i] as Virs).following == null && tries < 3000)
                                            {
                                                enemies[i].Update();
                                                tries++;
                                            }
                                        }
                                        if (enemies[i] is Dengrahx)
                                        {
                                            int tries = 0;
                                            while ((enemies[i] as Dengrahx).enteringanimation >= 0 && !enemies[i].IsControlled() && (enemies[i] as Dengrahx).following == null && tries < 3000)
                                            {
                                                enemies[i].Update();
                                                tries++;
                                            }
                                        }
                                    }
                                }

                                // Friendly Virs and Dengrahx are carried to the next marathon
                                // level up to a shared limit of 3, or 2 with the Virs cheat; every
                                // other friendly enemy is carried. For example, with four friendly
                                // Virs, numvirs goes 2, 1, 0, -1, so only the first three are
                                // kept.
                                int numvirs = 3;
                                if (Cheats.Active(Cheat.Virs))
                                    numvirs--;

                                if (marathonmode && mission != GetNextMission(0) && !marathoncontinued)
                                {
                                    for (int i = 0; i < enemies.Count(); i++)
                                    {
                                        if (enemies[i].isFriendly)
                                        {
                                            if (enemies[i] is Virs || enemies[i] is Dengrahx)
                                            {
                                                numvirs--;
                                                if (numvirs >= 0)
                                                    virsDenglahx.Add(enemies[i]);
                                            }
                                            else
                                                virsDenglahx.Add(enemies[i]);
                                        }
                                    }
                                }

                                // The boss and enemy lists are cleared here, after the carried
                                // allies have been saved to virsDenglahx.
                                bosses = new List<Enemy>();
                                ClearLists(Content);

                                Enemy controlling = null;

                                bool set = false;

                                // After a marathon death, the player's weapon, mod, ammo and
                                // astral arrays are held by reference. They are adjusted for the
                                // death and put back on the player after the mission is set up
                                // again. The score is restored from marathonscore.
                                if (marathonmode && marathondied)
                                {
                                    int[] weapon = player.weapon;
                                    int[] weaponmod = player.weaponmod;
                                    int[] ammo = player.ammo;
                                    int[] astrallevels = player.astrallevels;
                                    int currentweapon = player.currentweapon;

                                    WeaponsAfterDeathInMarathon(ref weapon, ref ammo);

                                    marathondied = false;
                                    set = MissionInit(gameTime);
                                    endlesstimer.stop = false;
                                    GameInit(gameTime, false, false, false);
                                    Scoring.Init();
                                    Scoring.score = marathonscore;
                                    Scoring.Update(font, wavenum, true); //song and dance to fix point counter
                                    player.weapon = weapon;
                                    player.weaponmod = weaponmod;
                                    player.ammo = ammo;
                                    player.currentweapon = currentweapon;
                                    player.astrallevels = astrallevels;
                                }
                                else if (marathonmode && marathoncontinued)
                                {
                                    // A resumed marathon loads its saved data earlier in this
                                    // block and starts at full hit points.
                                    marathondied = false;
                                    set = MissionInit(gameTime);
                                    endlesstimer.stop = false;
                                    GameInit(gameTime, false, false, false);
                                    Scoring.Init();
                                    Scoring.score = marathonscore;
                                    Scoring.Update(font, wavenum, true); //song and dance to fix point counter
                                    player.hitpoints = player.GetMaxHP();
                                }
                                else if (marathonmode && mission != GetNextMission(0))
                                {
                                    // Moving to the next marathon mission stores the score,
                                    // clamped to 0 or more, and the carried hit points. Carried HP
                                    // is current HP plus 15, capped at 100; for example, 90 HP
                                    // gives 100.
                                    marathonscore = Scoring.score;
                                    if (marathonscore < 0)
                                        marathonscore = 0;
                                    marathonhp = player.hitpoints + 15;
                                    if (marathonhp > 100)
                                        marathonhp = 100;

                                    if(!marathoncontinued)
                                    {
                                        // The saved marathon data counts one more death than the
                                        // in-memory total, which is unchanged after the save.
                                        marathondeaths++;
                                        SaveMarathonData();
                                        marathondeaths--;
                                    }

                                    bool bossrepeat = false;
                                    bool bossrepeat2 = false;
                                    // bosslevel is read before the next mission is set up, and
                                    // bossrepeat2 reads it again after setup.
                                    if (bosslevel) //in case boss is at the end of the level, and you die but have killed it
                                        bossrepeat = true;

                                    controlling = player.enemycontrolling;
                                    // The loadout arrays are cloned so that mission and game setup
                                    // cannot change the copies that are put back afterward.
                                    int[] weapon = (int[])player.weapon.Clone();
                                    int[] weaponmod = (int[])player.weaponmod.Clone();
                                    int[] ammo = (int[])player.ammo.Clone();

                                    bool notalive = !player.alive;

                                    if (!marathonmode) //limit ammo if it isn't a marathon
                                    {
                                        for (int i = 0; i < 3; i++)
                                        {
                                            if (ammo[i] > maxammo / 3 && weapon[i] != 22)
                                                ammo[i] = maxammo / 3;
                                        }
                                    }

                                    int[] powerups = (int[])player.powerups.Clone();
                                    int currentweapon = player.currentweapon;
                                    int hitpointsbackup = player.hitpoints;

                                    int[] astrallevels = (int[])player.astrallevels.Clone();
                                    float[] astralpower = (float[])player.astralpower.Clone();

                                    List<int[]> weapondecay2 = weapondecay;

                                    // The controlled enemy is detached before setup and is
                                    // re-added after the game loop, further down.
                                    player.enemycontrolling = null; //prevent curly brace crash
                                    set = MissionInit(gameTime);
                                    GameInit(gameTime, false, false, false);
                                    MissionStartCutscenes("");

                                    // If the player died, the weapons are adjusted for death and
                                    // hit points come back to the maximum. Otherwise powerups,
                                    // astral levels and power, and weapon decay are all carried
                                    // over as well.
                                    if (notalive)
                                    {
                                        WeaponsAfterDeathInMarathon(ref weapon, ref ammo);
                                        player.weapon = weapon;
                                        player.weaponmod = weaponmod;
                                        player.ammo = ammo;
                                        player.currentweapon = currentweapon;
                                        hitpointsbackup = player.GetMaxHP();
                                    }
                                    else
                                    {
                                        player.weapon = weapon;
                                        player.weaponmod = weaponmod;
                                        player.currentweapon = currentweapon;
                                        player.ammo = ammo;
                                        player.powerups = powerups;
                                        player.astrallevels = astrallevels;
                                        player.astralpower = astralpower;
                                        weapondecay = weapondecay2;
                                    }

                                    //refresh boss on death and bosses replay
                                    bossrepeat2 = bosslevel;

                                    // The final hit-point bonus in a marathon is +25 when the new
                                    // level is a boss level and +10 otherwise, capped at GetMaxHP.
                                    // For example, 40 HP going into a normal level becomes 50.
                                    if (marathonmode)
                                    {
                                        if(bossrepeat)
                                            player.hitpoints = hitpointsbackup + 50;
                                        if (bossrepeat2)
                                            player.hitpoints = hitpointsbackup + 25;
                                        else
                                            player.hitpoints = hitpointsbackup + 10;
                                    }
                                    if (player.hitpoints > player.GetMaxHP())
                                        player.hitpoints = player.GetMaxHP();

                                    // This gives the player the extra front block, as the existing
                                    // note says.
                                    player.SetPlayerWeapon(-1, 0, 0); //extra block on front

                                    if (marathonmode && mission != GetNextMission(0))
                                    {
                                        // Each carried ally is set to follow the player, placed at
                                        // a spawn point near the player's centre, reloaded and
                                        // added back to the enemy list.
                                        for (int i = 0; i < virsDenglahx.Count(); i++)
                                        {
                                            if(virsDenglahx[i] is Virs)
                                                (virsDenglahx[i] as Virs).following = player;
                                            if(virsDenglahx[i] is Dengrahx)
                                                (virsDenglahx[i] as Dengrahx).following = player;
                                            virsDenglahx[i].position = player.positioncenter();
                                            virsDenglahx[i].position = virsDenglahx[i].FindSpawnPoint(virsDenglahx[i].position);
                                            virsDenglahx[i].couldnotspawn = false;
                                            virsDenglahx[i].Reload();
                                            enemies.Add(virsDenglahx[i]);
                                        }

                                        bool quit = false;

                                        // From the most significant nonzero digit downward, each
                                        // shown digit is set one below the real one, wrapping 0 to
                                        // 9. This makes the point counter roll up at the start.
                                        // For example, digits 3 and 0 are shown as 2 and 9.
                                        for (int i = Scoring.digits.Length - 1; i >= 0; i--) //to open the point counter automatically, to give you an idea of your score
                                        {
                                            if (Scoring.digits[i] != 0 || quit)
                                            {
                                                quit = true;
                                                int add = (Scoring.digits[i] + 9) % 10;
                                                Scoring.displaydigits[i] = (byte)add;
                                            }
                                        }
                                    }

                                    if(!marathonmode)
                                    {
                                        Scoring.Init();
                                        Scoring.Update(font, 0, true);
                                        endlesstimer = new Timer();
                                    }
                                    else
                                        endlesstimer.stop = false;
                                }
                                else
                                {
                                    // For a normal load, the timer is kept aside and a fresh one
                                    // is used. CutsceneMaster is cleared before MissionInit and
                                    // saved across GameInit. If it is still set, the enemy
                                    // cutscene mode is turned on.
                                    Timer timerbackup = endlesstimer;
                                    CutsceneMaster = null;
                                    endlesstimer = new Timer();
                                    set = MissionInit(gameTime);
                                    Scoring.Init();
                                    Enemy backup = CutsceneMaster;
                                    GameInit(gameTime, false, false, false);
                                    PlaceDecorationTiles(false, bg.decorationtype, true);

                                    CutsceneMaster = backup;
                                    if (CutsceneMaster != null)
                                        inEnemyCutscene = true;

                                    // When a checkpoint is set, it is loaded, the saved timer is
                                    // put back and resumed, and the start screen is skipped.
                                    if (Checkpoint.name != null && Checkpoint.name != "")
                                    {
                                        Checkpoint.Load();
                                        endlesstimer = timerbackup;
                                        endlesstimer.stop = false;
                                        missionStartScreen.End();
                                    }

                                    MissionStartCutscenes(loadcutscene);
                                    Scoring.Update(font, 0, true);
                                    marathonscore = 0;
                                    marathonhp = player.hitpoints;
                                }

                                if (replaytoload == null)
                                {
                                    // Live play names the replay after the level ID and level
                                    // name.
                                    input.SetReplayNames(GetLevelID(textfilepath, false), levelname);
                                    lastmodeplayed = GameMode.Mission;
                                }

                                // The enemy database resets the mission menu page and sets an
                                // identity camera matrix.
                                if (inDatabase)
                                {
                                    EnemyInfo.Init(font, input, Content);
                                    missionmenupage = -1;
                                    cameramatrix = Matrix.CreateTranslation(0, 0, 0);
                                }

                                // set reports whether MissionInit succeeded. On success, training
                                // and the database skip the start screen, edit mode plays its own
                                // music, and a live run adds to the missions-played count.
                                if (set)
                                {
                                    if (training || inDatabase)
                                        missionStartScreen.End();
                                    else if(editmode)
                                        Sound.MusicPlay(0, 3, 120, true, 120);
                                    else if(replaytoload == null)
                                        Scoring.missionsplayed++;
                                }
                                else // mission does not get loaded properly (utter catastrophe)
                                {
                                    // If the mission failed to load, both gamemode and nextmode
                                    // become the main menu and the failed mission index is stored
                                    // in levelloadfail.
                                    nextmode = GameMode.MainMenu;
                                    gamemode = GameMode.MainMenu;
                                    levelloadfail = mission;
                                    MainMenuInit(gameTime, revertmenu, true, false);
                                }

                                if (training)
                                {
                                    Training.Init(Content, device, aigenerated);
                                    missionmenupage = -1;
                                }

                                marathoncontinued = false;

                                // One game loop runs before the spawn position is set, except in
                                // edit mode. The spawn is moved right by cameramove.
                                if(!editmode)
                                    GameLoop(gameTime);

                                player.SetSpawnPosition(player.position + new Vector2(cameramove, 0));

                                // A marathon's controlled enemy is attached again only if the
                                // player isn't already controlling one. The spawn point is reset
                                // to the player's current position.
                                if (controlling != null && marathonmode && player.enemycontrolling == null)
                                {
                                    enemies.Add(controlling);
                                    player.enemycontrolling = controlling;
                                    player.SetSpawnPosition(player.position);
                                    controlling.position = controlling.FindSpawnPoint(controlling.position);
                                    controlling.couldnotspawn = false;
                                    controlling.Reload();
                                }
                            }
                            else if (gamemode == GameMode.Debug)
                            {
                                // Debug setup picks random main music, resets the ammo and drop
                                // modifiers, and turns off any replay. It sizes the level from the
                                // current terrain type and turns on all four astral levels. Enemy
                                // randomization is kept, the same way as in Endless.
                                disablecamera = false;

                                bool randomized = Enemy.Randomized;
                                hardmode = false;
                                bosses = new List<Enemy>();
                                int musicchoice = rand.Next(0, Sound.musicchoicesmain.Length);
                                Sound.MusicPlay(Sound.musicchoicesmain[musicchoice], Sound.musicchoicesvars[musicchoice], 70, false, 1);
                                ammomod = 1;
                                dropchancemod = 1;
                                terrainfadepercent = 0;
                                replaytoload = null;
                                input.isReplay = false;
                                ClearLists(Content);
                                Scoring.Init();
                                editmode = false;
                                endlesstimer = new Timer();
                                ResizeLevel(terrainType, 1, false);
                                bg.groundtexnum = GetGroundType(0, TerrainType.Normal);
                                GameInit(gameTime, true, true, true);
                                // maxthreat is set to 30 after GameInit.
                                maxthreat = 30;
                                UpdateTerrainGraphics(true, false); //add flowers/grass/etc
                                player.astrallevels = new int[] {0, 1, 2, 3};

                                Enemy.Randomseed = rand.Next(0, 65536);
                                if (randomized)
                                {
                                    Enemy.Randomized = true;
                                    enemyEffect = Content.Load<Effect>("enemyfx-random");
                                    float hue = (float)rand.NextDouble() * (2.0f / 3) + 1.0f / 6;
                                    enemyEffect.Parameters["randomchange"].SetValue(HSV(hue, 1, 1).ToVector3());
                                }
                                GameLoop(gameTime);
                            }
                            else if (gamemode == GameMode.Gallery)
                            {
                                cameray = 0;
                                camerazoom = 1;
                                Gallery.Init(Services, false, font);
                            }
                            else if (gamemode == GameMode.AskBoki)
                            {
                                cameray = 0;
                                camerazoom = 1;
                                AskBoki.Init(input, Content);
                            }
                            else if (gamemode == GameMode.ReplayMenu)
                            {
                                cameray = 0;
                                camerazoom = 1;
                                InitLevelList(true);
                                numcustomlevels = GetNumLevelsInDirectory(levelpath, true);
                                ReplayMenu.Init(font, input);
                            }
                            else if (gamemode == GameMode.Screenshots)
                            {
                                gamemode = GameMode.Gallery;
                                nextmode = GameMode.Gallery;
                                cameray = 0;
                                camerazoom = 1;
                                Gallery.Init(Services, true, font);
                            }
                        }

                        // The loopTimes check reads lastmode on the next tick. It is set to the
                        // target on every transition tick, not only the tick that switches modes.
                        lastmode = nextmode;
                    }
                    else if(endtransitiondelay >= 3)
                    {
                        transitionalpha2 = 0;
                        transitionalpha -= 0.3f / 12.0f;

                        if (transitionalpha <= 0)
                        {
                            // When the fade-out ends, the loading enemy is cleared and -2 is set,
                            // so the next transition picks a new picture.
                            loadingenemy = null;
                            loadingscreentype = -2;
                        }
                    }

                    // The fade is held between 0 and 1 on every tick, whichever branch ran.
                    transitionalpha = MathHelper.Clamp(transitionalpha, 0, 1);
                    Sound.Update();

                    // The trumpet sound flag is cleared while paused or on the results screen.
                    if(paused || resultsactive)
                        Gehligrukai.playtrumpets = false;

                    // Achievements only update in live play.
                    if(!input.isReplay)
                        achievements.Update(font, saveload, input);

                    Sound.UpdateMusic(gameTime);

                    // This runs once when an update check finishes. A menuframe below 10 marks the
                    // check that runs at startup. That check stays silent on a connection error,
                    // when already up to date, or when the update was dismissed; a later check
                    // reports all three.
                    if(Downloads.checkingForUpdate && Downloads.updatedataread)
                    {
                        SoundTest.enemies = new List<SoundTest.SoundTestEnemy>(); //reset the enemies, in case "enemies11" or "enemies16" were first emptied from a bad update check and then replaced with an update list when another was found.

                        bool updatefail = false;
                        if(menuframe < 10) //if this was run on startup and it failed, then don't let the user know.
                            updatefail = true;

                        Downloads.checkingForUpdate = false;
                        // An empty update URL means the check failed.
                        if(Downloads.updateURL == "")
                        {
                            if(!updatefail)
                                menumessages.Add(new MenuMessage("Error", "Cannot connect to the update server.", "enemies28", new Rectangle(448, 64, 64, 64), Color.Gray, new Color(0.5f, 0, 0), 0));
                        }
                        else
                        {
                            // A build number at or below the current version means no update is
                            // needed.
                            if(Downloads.updateBuild <= version)
                            {
                                if(!updatefail)
                                    menumessages.Add(new MenuMessage("Fully updated!", "You're already on the latest release.", "enemies4", new Rectangle(288, 490, 96, 86), Color.DimGray, new Color(0, 0, 0.3f), 0));
                            }
                            else if(updatefail && Downloads.dismissedupdates.Contains(Downloads.updateBuild)) //don't show when the user has checked an update already, this is one of his subsequent checks, and he told the update to be hidden.
                            {
                            }
                            else
                            {
                                // The update offer has yes and no buttons. Yes starts the download
                                // from the given URL, and No dismisses that build.
                                MenuMessage m = new MenuMessage("New update available!", Downloads.updateName, "enemies45", new Rectangle(896, 128, 128, 128), Color.DimGray, new Color(0.3f, 0.3f, 0), 0);
                                m.UpdateYesNo("Yes", "No", Downloads.updateURL, Downloads.DownloadUpdate, Downloads.DismissUpdate);
                                menumessages.Add(m);
                            }
                        }
                    }

                    // The enemy parade animates only after the download has made some progress.
                    if(Downloads.downloadingUpdate && Downloads.percentdownloaded > 0)
                        SoundTest.UpdateEnemyParade();

                    // The title shows game FPS, and draw FPS as fps / 60 × drawfpssave. For
                    // example, 60 game FPS with drawfpssave 1 shows 60 draw FPS.
                    Window.Title = "Copy Kitty (" + Math.Round(fps, 2) + " FPS game, " + Math.Round(fps/60.0f*drawfpssave, 2) + " FPS draw)";
                    // The save confirmation counts down one per tick. While it is above
                    // brickheight, a press of Up, Down or Select sets it to brickheight.
                    if (saveconfirmationtimer > 0)
                        saveconfirmationtimer--;
                    if(saveconfirmationtimer > brickheight)
                    {
                        if(input.Up() == input.push || input.Down() == input.push || input.Select() == input.push) //skip ahead by a second so the player can press all buttons faster
                            saveconfirmationtimer = brickheight;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the tick ends up here. The error log is overwritten with the
                // message, the game mode, each enemy's type, number, version and position, and the
                // stack trace.
                if (!Directory.Exists(datapath))
                    Directory.CreateDirectory(datapath);

                FileStream fs = new FileStream(datapath + "errorlog.txt", FileMode.Create);
                StreamWriter log = new StreamWriter(fs);

                log.WriteLine(e.Message);
                log.WriteLine();
                log.WriteLine("Game Mode: " + gamemode);
                log.WriteLine();
                if (enemies != null && enemies.Count() > 0)
                {
                    log.WriteLine("Enemies:");
                    foreach (Enemy enemy in enemies)
                    {
                        string name = enemy.GetType().ToString();

                        // The type name has its first 11 characters removed before the enemy type,
                        // "v" with the version, and the rounded position are added.
                        log.WriteLine(name.Substring(11) + enemy.enemytype + "v" + enemy.version + " @ " + (int)enemy.position.X + ", " + (int)enemy.position.Y);
                    }
                }
                log.WriteLine();
                log.WriteLine(e.StackTrace);

                log.Close();
                fs.Close();

                // The message box names the log path. After it, exitinggame is set so the next
                // tick only runs the exit sequence.
                System.Windows.Forms.MessageBox.Show(new SaveLoad.WindowHandle(Window.Handle), e.Message + "\n\nDetails:\n" + datapath + "errorlog.txt", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

                exitinggame = true;
                Exit();
            }

            // base.Update runs at the end of every tick that isn't cut short by an early return.
            base.Update(gameTime);
        }
    }
}
