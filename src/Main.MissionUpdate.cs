/*
 * Runs one frame of mission logic for both play and the level editor. Each frame it first moves
 * the camera, either through MissionCamera or by mouse panning, and snaps the editor cursor to the
 * grid. In play mode it counts the remaining targets or bosses, runs the level-end explosion and
 * timers, picks an end cutscene, records results and opens the results screen, or handles the
 * player's death. In edit mode it sends input to the right-click menu, level resizing, water
 * setting or the main editor, whose paged pause menus are driven by editpage and editmenu. All
 * state lives in fields of Main, so the order of steps within a frame matters.
 */
namespace kitty
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using ICSharpCode.SharpZipLib.Zip;
    using static SoundTest;
    using Microsoft.Xna.Framework.Audio;

    public partial class Main
    {
        /// <summary>
        /// Called once per tick. Several counters rise by one per call, and the cursor clock adds
        /// 1/60 per call. On a mission clear, on a marathon finish or on a failure screen the
        /// method returns as soon as DisplayResults has been set up, so nothing later in the frame
        /// runs after it.
        /// </summary>
        public void MissionUpdate()
        {
            // Cursor animation clock, advanced by one sixtieth per call, so it counts seconds when
            // the game runs at sixty calls per second.
            editcursoranim += 1f / 60;
            // Wrapping at 10000 keeps the float small, so its fractional precision stays usable in
            // long sessions; for example 10000.02 becomes about 0.02.
            editcursoranim %= 10000;

            // The editor keeps editbottomborder pixels at the bottom of the screen for its own UI.
            // Outside edit mode the border is zero, so the camera may use the full play height.
            int bottomborder = editbottomborder;
            if (!editmode) bottomborder = 0;
            // With pad or keyboard input the camera follows the player through MissionCamera. With
            // the mouse active the camera only moves while the right button is held, below.
            if (!input.mouseactive) MissionCamera(bottomborder);
            else
            {
                // On the first frame the mouse becomes active, the system cursor is moved to the
                // editor cursor's screen position (world Y minus cameray), so the cursor does not
                // jump. After that, editpos follows the mouse and is turned back into world Y by
                // adding cameray.
                if (input.mouseactive && !input.mouseactivelastframe) Mouse.SetPosition((int)editpos.X, (int)editpos.Y - cameray);
                else
                {
                    editpos.X = input.MouseX();
                    editpos.Y = input.MouseY() + cameray;
                }
                // Zeroed each frame so that cameramove and cameramovey report movement only on
                // frames where the pan below actually runs.
                cameramove = 0;
                cameramovey = 0;
                // A long right click pans the view toward the mouse, at a speed that grows with
                // the mouse's distance from the screen centre. The pan is blocked while the editor
                // is paused.
                if (input.RightClickLong(this) && !editpaused)
                {
                    int c1 = camera;
                    int c2 = cameray;
                    // Vector from the mouse to the screen centre. Y is scaled by the aspect ratio
                    // so that vertical panning is as quick as horizontal panning for the same
                    // relative offset. At 800x600, a mouse 100 px above the centre gives Y = 100 *
                    // 800 / 600 ≈ 133.
                    Vector2 outwards = new Vector2(screenwidth / 2 - input.MouseX(), screenheight / 2 - input.MouseY());
                    outwards.Y *= (float)screenwidth / screenheight;
                    // Dividing by 30 gives the pixels moved this frame. With the mouse at x = 100
                    // on an 800-wide screen, outwards.X is 300, so camera rises by 10 and the view
                    // moves left.
                    camera += (int)(outwards.X / 30);
                    // cameray grows downward. Subtracting means that a mouse above the centre,
                    // which gives a positive Y, scrolls the view up.
                    cameray -= (int)(outwards.Y / 30);
                    // camera is a non-positive horizontal offset: 0 shows the left edge and
                    // -(playwidth - screenwidth) shows the right edge. cameray runs from 0 to
                    // playheight - screenheight plus the bottom border, so in edit mode the lowest
                    // rows can be scrolled above the UI band.
                    camera = (int)MathHelper.Clamp(camera, -(playwidth - screenwidth), 0);
                    cameray = (int)MathHelper.Clamp(cameray, 0, playheight - screenheight + bottomborder);
                    // Measured after clamping, so the recorded move is zero when the view is
                    // pinned at a level edge. cameramovey is negated to follow the sign convention
                    // of camera.
                    cameramove = camera - c1;
                    cameramovey = (cameray - c2) * -1;

                    // The scrolling background offset moves by the pan times GetBGScrollSpeed and
                    // is then wrapped into one screen width. Adding screenwidth before the modulo
                    // makes small negative values wrap: -30 on an 800-wide screen becomes 770.
                    camera2 += cameramove * GetBGScrollSpeed();
                    camera2 = (camera2 + screenwidth) % screenwidth;

                    // Running total of horizontal pan, kept with no clamp or wrap.
                    cameraunlimited += cameramove;
                    // Rebuilt after cameray changes, so drawing this frame uses the new vertical
                    // offset.
                    cameramatrix = Matrix.CreateTranslation(0, -cameray, 0);
                }
            }

            if (editmode)
            {
                // editpos2 is the snapped position used for placing things, while editpos keeps
                // the raw cursor position used for movement.
                editpos2 = editpos;
                // Grid cell size in pixels for the selected grid. A size of 1 means no snapping.
                int size = gridsizepixels[gridsize];
                // With no grid, placing enemy type 53, or dragging a grabbed Perbeg, still snaps
                // to an 8-pixel grid. This only applies while the editor is not paused.
                if (size == 1 && edittype == EditType.Enemies && !editpaused)
                {
                    if (!editgrabbing && enemytypes[editmenuoptions[0]] == 53)
                        size = 8;
                    if (editgrabbing && enemyqueue[editgrab].enemy is Perbeg)
                        size = 8;
                }
                // X is snapped relative to the camera offset and Y relative to the line
                // screenheight - screenbottomthreshold, so the grid stays fixed to the level and
                // not to the screen. With size 16, camera -40 and cursor X 105: 145 / 16 rounds to
                // 9, 9 * 16 = 144, and 144 - 40 = 104.
                if (size > 1)
                {
                    editpos2.X -= camera;
                    editpos2.X = (float)Math.Round(editpos2.X / size) * size;
                    editpos2.X += camera;

                    editpos2.Y -= screenheight - screenbottomthreshold;
                    editpos2.Y = (float)Math.Round(editpos2.Y / size) * size;
                    editpos2.Y += screenheight - screenbottomthreshold;
                }
                // The snapped point is kept on the visible width and inside the play height.
                // Rounding can otherwise push it one cell past an edge.
                editpos2.X = MathHelper.Clamp(editpos2.X, 0, screenwidth - 1);
                editpos2.Y = MathHelper.Clamp(editpos2.Y, 0, playheight - 1);

                placehelpmessagetime++;

                // customleveltime counts frames spent editing while incrementcustomleveltime is
                // set. The save handler later requires more than 18000 of these for the
                // custom-level achievement.
                if (incrementcustomleveltime) customleveltime++;
            }

            if (!editmode)
            {
                // Frames since the level started; it counts only in play mode.
                levelstarttimer++;
                // Remaining targets are live, undeleted enemies marked isTarget and isEnemy that
                // count toward the enemy counter, plus queued entries with target 1 that have not
                // spawned yet. This count drives the "targets left" banner and the normal
                // level-end sequence.
                int currenttargets = enemies.Count(p => p.isTarget && !p.delete && p.isEnemy && !p.noaddtoenemycounter) + enemyqueue.Count(p => p.target == 1);
                // Training reports two targets until Training.cleared is set and zero after that,
                // so the ordinary level-end path below runs once the tutorial is finished.
                if (training)
                {
                    currenttargets = 2;
                    if (Training.cleared) currenttargets = 0;
                }
                // Living bosses, with Hixant counted even when its isBoss flag is off. Boss levels
                // end when this reaches zero, not when the target count does.
                int bosses = enemies.Count(p => (p.isBoss || p is Hixant) && !p.dead);
                // These three missions, played as Boki, share a shorter end delay and drain their
                // lava during the end explosion.
                bool holyvalerianlevel = false;
                holyvalerianlevel |= IsLevel(mission, "UnleashthePenguin") && player is Boki;
                holyvalerianlevel |= IsLevel(mission, "EtherealRealm") && player is Boki;
                holyvalerianlevel |= IsLevel(mission, "EmperorsChamber") && player is Boki;

                // ht is the levelendtimer value after which the end cutscenes or results fire, and
                // at is the threshold for the victory animation on the three special levels. By
                // default ht is brickheight.
                bool changelevelendcutsceneendtime = false;
                int ht = brickheight;
                int at = 30;

                // Boss levels wait 7 * 60 = 420 frames and the special levels wait 180. Hard
                // UnleashthePenguin adds 80 to both thresholds, giving 260 and 110, and also turns
                // off the per-frame clearing blast further down.
                if (bosslevel)
                {
                    ht = 7 * 60;
                }
                else if (holyvalerianlevel)
                {
                    ht = 3 * 60;
                    if (IsLevel(mission, "UnleashthePenguin") && hardmode)
                    {
                        ht += 80;
                        at += 80;
                        changelevelendcutsceneendtime = true;
                    }
                }

                // levelendexplosiontimer is nonzero only while the non-boss ending is running.
                // During it, certain level and character combinations shrink their lava.
                if (levelendexplosiontimer > 0)
                {
                    bool deleteterrainlava = false;
                    // DefeattheTasbehts on hard as Boki drains lava only when neither the Yinimro
                    // nor the Yolomo cheat is active, and, in marathon mode, only when
                    // marathonmodedialogueoptions is set.
                    if (IsLevel(mission, "DefeattheTasbehts") && hardmode && (!marathonmode || marathonmodedialogueoptions)
                        && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Boki)
                    {
                        deleteterrainlava = true;
                    }

                    // PrisonEscape as Savant, when PrisonEscapeCutscene returns true, also adds
                    // five copies of a point 200 px above the player to camerafocuspoints and sets
                    // the player's target to the player's own centre.
                    if (IsLevel(mission, "PrisonEscape") && player is Savant && PrisonEscapeCutscene())
                    {
                        deleteterrainlava = true;
                        for (int i = 0; i < 5; i++) Main.camerafocuspoints.Add(player.positioncenter() + new Vector2(0, -200));
                        player.target = player.positioncenter();
                    }

                    if (!bosslevel)
                    {
                        if (holyvalerianlevel) deleteterrainlava = true;
                    }
                    // On each frame of the explosion, every type-3 tile in the acid list that is
                    // at least lavaheight tall loses lavaheight from its height. The lava
                    // therefore shrinks in steps until less than one step remains.
                    if (deleteterrainlava)
                    {
                        foreach (SpecialTile s in specialobjectsacid)
                        {
                            if (s.type == 3 && s.rect.Height >= lavaheight)
                                s.rect.Height -= lavaheight;
                        }
                    }
                }

                if (bosslevel)
                {
                    // levelendtimer counts frames since the last boss died.
                    if (bosses == 0)
                    {
                        levelendtimer++;

                        // Past 240 frames, a blast around lasttarget with radius
                        // levelendexplosiontimer * 28 sweeps up enemies. Scoring is switched off
                        // and killsthisround is put back afterwards, so these forced kills give no
                        // score or kills.
                        if (levelendtimer > 240 && bosslevel && lasttarget != null)
                        {
                            Scoring.ScoreOff();
                            int oldkills = killsthisround;
                            CollisionRadiusEnemy(lasttarget.position, levelendexplosiontimer * 28, 65535, -1, new int[] { }, true, 1.5f);
                            Scoring.ScoreOn();
                            killsthisround = oldkills;
                        }
                        // Past 270 frames the player's victory animation starts. It does not start
                        // in marathon mode, during a cutscene, or while the current scene is
                        // "ExchikkaliburSavant".
                        if (levelendtimer > 270 && !marathonmode && !Cutscene.inCutscene && Cutscene.currentScene != "ExchikkaliburSavant")
                            player.VictoryLoop();
                    }
                    else
                    {
                        // While bosses live, levelendtimer is forced back to zero when it is below
                        // brickheight, and the clock ticks only after the start screen has
                        // finished. Frames spent dead add to deadtimer, which opens the failure
                        // path once it passes 180.
                        if (player.alive)
                        {
                            if (levelendtimer < brickheight)
                            {
                                levelendtimer = 0;
                                if (missionStartScreen == null || missionStartScreen.IsDone())
                                    endlesstimer.Tick();
                            }
                        }
                        else deadtimer++;
                    }
                }
                // The three special levels start the victory animation once levelendtimer passes
                // at, which is 30 or 110 on hard UnleashthePenguin. It does not start in marathon
                // mode or during a cutscene.
                if (holyvalerianlevel && levelendtimer > at && !marathonmode && !Cutscene.inCutscene)
                {
                    player.VictoryLoop();
                }

                // Music and stage scripts run on each play frame, before the counts below are
                // compared.
                HandleDynamicMusic();
                HandleStageScripting();


                // Runs only when the target count differs from last frame, so the banner is
                // redrawn and the portal status refreshed once per change and not on every frame.
                // It is skipped in boss levels, in the database and during the start screen.
                if (!bosslevel && lastenemies != currenttargets && !inDatabase && missionStartScreen.IsDone())
                {
                    if (currenttargets == 0)
                    {
                        // When the count reaches zero, finalenemies records the non-friendly
                        // enemies still alive plus every queued entry. Two achievements are
                        // checked at that moment: PenguinPopper with no shot fired, and
                        // DilapidatedSkyscraper as Boki with no metal blocks unlocked. Both
                        // require Cheats.AllowSave.
                        finalenemies = enemies.Count(p => !p.isFriendly && p.isEnemy && !p.noaddtoenemycounter) + enemyqueue.Count();
                        if (IsLevel(mission, "PenguinPopper") && !firedshot && Cheats.AllowSave())
                        {
                            achievements.Add("popper", 1);
                        }
                        if (IsLevel(mission, "DilapidatedSkyscraper") && !unlockedanymetalblocks && Cheats.AllowSave() && player is Boki)
                        {
                            achievements.Add("skyscraper", 1);
                        }
                    }

                    if (!training && !bosslevel)
                    {
                        // The old banner in font slot (0, 1) is erased before the new count is
                        // drawn. At exactly one target a second, shaking copy of the same text is
                        // drawn over the outlined one.
                        font.EraseStrings(0, 1, AppearEffect.SlotReel, 0);
                        if (currenttargets > 0)
                        {
                            font.DrawStringCenter(0, 1, currenttargets + " target" + Font.PluralString(currenttargets) + " left!",
                                new Vector2(screenwidth / 2, screenheight - 18), Color.White, 24, 24, AppearEffect.SlotReel, 0, FontEffect.Outline);
                            if (currenttargets == 1)
                            {
                                font.DrawStringCenter(0, 1, currenttargets + " target" + Font.PluralString(currenttargets) + " left!",
                                    new Vector2(screenwidth / 2, screenheight - 18), Color.White, 24, 24, AppearEffect.SlotReel, 0, FontEffect.Shake);
                            }
                        }
                    }

                    // Stored so that the next frame reacts only to a further change.
                    lastenemies = currenttargets;
                    // Portal status is recomputed after each change in the target count.
                    SetEnemyQueuePortalStatus();
                }

                // Once no targets remain outside boss levels and the database,
                // levelendexplosiontimer counts the frames of the ending.
                if (currenttargets <= 0 && !bosslevel && !inDatabase)
                {
                    // In training, all enemy shots are marked for deletion on each ending frame.
                    if (training) for (int i = 0; i < enemyshots.Count(); i++) enemyshots[i].delete = true;
                    levelendexplosiontimer++;
                    // The big explosion is triggered once, on the second frame of the ending.
                    if (levelendexplosiontimer == 2)
                    {
                        LevelEndExplosion();
                        bigexplosionintensity = 1;
                    }

                    // From the third frame on, each frame a radius-10000 blast around the player
                    // destroys what is left, after "onehit:1" is added to collisioninfo. Scoring
                    // is off and the kill count is restored, as in the boss path. Hard
                    // UnleashthePenguin skips this blast.
                    if (levelendexplosiontimer > 2)
                    {
                        if (freezeframes > 0) bigexplosionintensity = 1;
                        if (!changelevelendcutsceneendtime)
                        {
                            Scoring.ScoreOff();
                            int oldkills = killsthisround;
                            collisioninfo.Add("onehit:1");
                            CollisionRadiusEnemy(player.positioncenter(), 10000, 65535, -1, new int[] { }, true, 1.5f);
                            Scoring.ScoreOn();
                            killsthisround = oldkills;
                        }
                        // levelendtimer starts counting only after 90 explosion frames. With ht
                        // equal to brickheight, the results therefore appear about 90 +
                        // brickheight frames after the last target falls.
                        if (levelendexplosiontimer > 90) levelendtimer++;
                    }
                }
                else
                {
                    // Any frame with targets left, and every frame of a boss level, resets the
                    // explosion timer, so a target that reappears cancels a running ending.
                    levelendexplosiontimer = 0;
                }

                // In normal levels the clock ticks while targets remain, the start screen has
                // finished and the player is alive. Dead frames add to deadtimer instead.
                if (!bosslevel && currenttargets > 0)
                {
                    if (missionStartScreen == null || missionStartScreen.IsDone())
                    {
                        if (player.alive) endlesstimer.Tick();
                        else deadtimer++;
                    }
                }

                // Once levelendtimer passes ht and no cutscene is playing, the first matching
                // branch runs. Several mission, character and difficulty combinations start a
                // one-off end cutscene, as long as the "EndLevelCutsceneOver" trigger is unset and
                // neither the Yinimro nor the Yolomo cheat is active. Failing those, training,
                // marathon mode or the normal results follow. For InShiningArmor the Boki test
                // comes before the Savant test.
                if (levelendtimer > ht && !Cutscene.inCutscene)
                {
                    if (IsLevel(mission, "Combine2") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver")
                        && !marathonmode && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Savant)
                    {
                        Cutscene.StartCutscene("DoubleMagnaExchikke");
                    }
                    else if (IsLevel(mission, "Combine") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver")
                        && !marathonmode && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Savant && !hardmode)
                    {
                        Cutscene.StartCutscene("SavantCombine");
                    }
                    else if (IsLevel(mission, "PrisonEscape") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver")
                        && !marathonmode && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Savant && PrisonEscapeCutscene())
                    {
                        Cutscene.StartCutscene("SavantPrisonEscape");
                    }
                    else if (IsLevel(mission, "InShiningArmor") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver") && !hardmode
                        && (!marathonmode || marathonmodedialogueoptions) && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Boki)
                    {
                        Cutscene.StartCutscene("Exchikkalibur");
                    }
                    else if (IsLevel(mission, "InShiningArmor") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver") && !hardmode
                        && (!marathonmode || marathonmodedialogueoptions) && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Savant
                        && player.alive)
                    {
                        Cutscene.StartCutscene("ExchikkaliburSavant");
                    }
                    else if (IsLevel(mission, "EmperorsChamber") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver") && !hardmode
                        && (!marathonmode || marathonmodedialogueoptions) && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Boki)
                    {
                        Cutscene.StartCutscene("EmperorsChamber");
                    }
                    else if (IsLevel(mission, "*ReallyBigRobots") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver")
                        && !hardmode && !marathonmode && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player.alive && player is Boki)
                    {
                        // ReallyBigRobots picks its variant. "ReallyBigRobotsStupid" plays when no
                        // Virs has been ridden and the player never controlled an enemy; otherwise
                        // "ReallyBigRobots" plays.
                        if (enemies.Count(p => p is Virs && !(p as Virs).hasnotbeenridden) == 0 && player.lastenemycontrolling == null)
                        {
                            Cutscene.StartCutscene("ReallyBigRobotsStupid");
                        }
                        else
                        {
                            Cutscene.StartCutscene("ReallyBigRobots");
                        }
                    }
                    else if (IsLevel(mission, "DefeattheTasbehts") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver") && hardmode
                        && (!marathonmode || marathonmodedialogueoptions) && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Boki)
                    {
                        Cutscene.StartCutscene("TasbehtsHard");
                    }
                    else if (IsLevel(mission, "PenguinVault") && !Cutscene.OnTriggerNoDelete("EndLevelCutsceneOver") && hardmode && !marathonmode
                        && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player is Boki)
                    {
                        Cutscene.StartCutscene("PenguinVaultHard");
                    }
                    else if (training)
                    {
                        // Training hands off to its own dialogue instead of showing results.
                        Training.begindialogue = true;
                    }
                    else if (marathonmode)
                    {
                        // On the last marathon mission the run's records are stored and the
                        // marathon summary is shown. This is skipped while refreshing is set.
                        if (mission == GetLastMarathonMission() && !refreshing)
                        {
                            // Marathon records are kept as a LevelSaveData under the ID
                            // "/Marathon" for each character. Their kills and killsH fields are
                            // used as a stamp of the game version that wrote them, not as kill
                            // counts.
                            LevelSaveData marathonData = FindLevelData("", "/Marathon", true, currentCharacter);
                            bool[] isPerfect = new bool[4];
                            if (Cheats.AllowSave())
                            {
                                if (!hardmode)
                                {
                                    // If the stamp differs from the current version, the stored
                                    // time, damage and score are reset to a new Timer and -1
                                    // before updating. Each Update call returns a flag that is
                                    // shown as a "!" beside its value. The continue count is
                                    // stored in the damage slot.
                                    if (marathonData.kills != version)
                                    {
                                        marathonData.time = new Timer();
                                        marathonData.damage = -1;
                                        marathonData.score = -1;
                                    }
                                    isPerfect[0] = marathonData.UpdateTime(endlesstimer);
                                    isPerfect[1] = marathonData.UpdateScore(Scoring.score);
                                    isPerfect[2] = marathonData.UpdateDamage(marathondeaths);
                                    // The stamp is still the old one at this point, so this test
                                    // matches the one above. A record that was just reset
                                    // therefore shows no "!" marks. The stamp is updated only
                                    // afterwards.
                                    if (marathonData.kills != version)
                                    {
                                        isPerfect = new bool[4] { false, false, false, false };
                                    }
                                    marathonData.kills = version;
                                }
                                else
                                {
                                    // The same stamp-and-reset sequence as above, using the
                                    // hard-mode fields.
                                    if (marathonData.killsH != version)
                                    {
                                        marathonData.timeH = new Timer();
                                        marathonData.damageH = -1;
                                        marathonData.scoreH = -1;
                                    }
                                    isPerfect[0] = marathonData.UpdateTimeH(endlesstimer);
                                    isPerfect[1] = marathonData.UpdateScoreH(Scoring.score);
                                    isPerfect[2] = marathonData.UpdateDamageH(marathondeaths);
                                    if (marathonData.killsH != version)
                                    {
                                        isPerfect = new bool[4] { false, false, false, false };
                                    }
                                    marathonData.killsH = version;
                                }
                            }

                            // The save runs even when cheats block the record updates.
                            saveload.Save(input);

                            string[] options;
                            // When viewing a replay, only "Back to Menu" is offered.
                            if (replaytoload != null) options = new string[] { "Back to Menu" };
                            else options = new string[] { "Retry", "Back to Menu" };
                            // A trailing "!" is added to each value whose isPerfect flag is set.
                            // The five-element array of false values is passed as the perfect
                            // flags for display.
                            DisplayResults("Marathon Mode", new string[] { "All Missions Complete!", "",
                            "Clear Time: " + "|" + endlesstimer.NumericTime() + (isPerfect[0]?"!":""),
                            "Final Score: " + "|" + font.Format(Scoring.score.ToString()) + (isPerfect[1]?"!":""),
                            "Continues: " + "|" + marathondeaths + (isPerfect[2]?"!":"")},
                            options, new Color(0, 0, 255), FontEffect.Bubble, new bool[5] { false, false, false, false, false });
                            resultsmenux = 1;
                            // The marathon achievement is granted only when saving is allowed.
                            if (Cheats.AllowSave()) achievements.Add("marathon", 1);

                            // The in-progress marathon file, written by SaveMarathonData after
                            // deaths, is removed once the run is complete.
                            if (File.Exists(MarathonSaveDataPath()))
                            {
                                File.Delete(MarathonSaveDataPath());
                            }
                            // Returns so that nothing else runs on the frame the results appear.
                            return;
                        }
                        else
                        {
                            // On any other marathon mission, combo drain is stopped and, unless a
                            // refresh is already under way, the checkpoint is cleared, the level
                            // refreshed, mission advanced with GetNextMission and its image set.
                            Scoring.stopcombodrain = true;
                            if (!refreshing)
                            {
                                Main.Checkpoint.Clear();
                                Refresh();
                                mission = GetNextMission(mission);
                                SetMissionImage();
                            }
                        }
                    }
                    else
                    {

                        // A replay is saved only for live runs that are not training, did not
                        // start from a loaded checkpoint and are not editor tests, which use
                        // mission -1.
                        if (!input.isReplay && !training && !Checkpoint.loaded && mission != -1)
                        {
                            input.SaveReplay(rand, DateTime.Today, endlesstimer, true);
                        }
                        // The record for this level file and the current character.
                        LevelSaveData leveldata = FindLevelData(textfilepath, GetLevelID(textfilepath, true), true, currentCharacter);

                        bool[] isPerfect = new bool[4];

                        // beaten is read before any update, so a first clear can be told apart
                        // from a repeat clear.
                        bool beaten;
                        if (hardmode) beaten = leveldata.IsBeatenOnHard(false);
                        else beaten = leveldata.IsBeaten(false);

                        // Records are left untouched while a replay is being viewed.
                        if (replaytoload == null)
                        {
                            // With saving allowed, each stat is compared with the record for the
                            // current difficulty. The kill maximum is set to totalenemies before
                            // the kill count is updated.
                            if (Cheats.AllowSave())
                            {
                                if (!hardmode)
                                {
                                    isPerfect[0] = leveldata.UpdateTime(endlesstimer);
                                    isPerfect[1] = leveldata.UpdateScore(Scoring.score);
                                    leveldata.SetKillMax(totalenemies);
                                    isPerfect[2] = leveldata.UpdateKills(killsthisround);
                                    isPerfect[3] = leveldata.UpdateDamage(damagethisround);
                                }
                                else
                                {
                                    isPerfect[0] = leveldata.UpdateTimeH(endlesstimer);
                                    isPerfect[1] = leveldata.UpdateScoreH(Scoring.score);
                                    leveldata.SetKillMaxH(totalenemies);
                                    isPerfect[2] = leveldata.UpdateKillsH(killsthisround);
                                    isPerfect[3] = leveldata.UpdateDamageH(damagethisround);
                                }
                            }
                            else if (!beaten)
                            {
                                // With cheats on and the level not yet beaten, only a Timer built
                                // from {-1, 0, 0, 0, 0, 0} is passed to the time record, in place
                                // of the real stats.
                                if (!hardmode) leveldata.UpdateTime(new Timer(new int[] { -1, 0, 0, 0, 0, 0 }));
                                else leveldata.UpdateTimeH(new Timer(new int[] { -1, 0, 0, 0, 0, 0 }));
                            }
                            // A first clear, or an editor test, shows no "!" marks even when the
                            // Update calls returned true.
                            if (!beaten || mission == -1) isPerfect = new bool[4] { false, false, false, false };
                        }


                        saveload.Save(input);
                        // Replays offer only the menu. Editor tests offer Retry or Back to Editor.
                        // A named checkpoint swaps Retry for Continue.
                        string[] options;
                        if (replaytoload != null) options = new string[] { "Back to Menu" };
                        else if (mission == -1) options = new string[] { "Retry", "Back to Editor" };
                        else if (Checkpoint.name != "") options = new string[] { "Next", "Continue", "Menu|Back to Menu" };
                        else options = new string[] { "Next", "Retry", "Menu|Back to Menu" };
                        // Counts real clears only, not replay viewings.
                        if (replaytoload == null) numtimesbeaten++;

                        // The exgal mission ends with "Mission Complete?" on normal and "Mission
                        // Accomplished!" on hard. Every other mission uses "Mission Complete!".
                        bool isExgal = false;
                        if (IsLevel(mission, "exgal")) isExgal = true;
                        string ending = "Mission Complete";
                        if (isExgal) ending += "?";
                        else ending += "!";
                        if (isExgal && hardmode) ending = "Mission Accomplished!";
                        // GetPerfectArray gets the difficulty as two flags (normal, hard). The
                        // argument options.Length > 2 is true only for the three-option menus.
                        DisplayResults(levelname, new string[] { ending,
                        "Clear Time: " + "|" + endlesstimer.NumericTime() + (isPerfect[0]?"!":""),
                        "Final Score: " + "|" + font.Format(Scoring.score.ToString()) + (isPerfect[1]?"!":""),
                        "Enemies Killed: " + "|" + killsthisround + " / " + totalenemies + (isPerfect[2]?"!":""),
                        "Damage Taken: " + "|" + damagethisround + (isPerfect[3]?"!":"")},
                        options, new Color(0, 0, 255), FontEffect.Bubble, leveldata.GetPerfectArray(endlesstimer, Scoring.score, killsthisround, damagethisround, !hardmode, hardmode), options.Length > 2, mission);
                        // resultsmenux is 1 for two-option menus and 0 for three-option ones.
                        if (options.Length == 2) resultsmenux = 1;
                        else resultsmenux = 0;
                        return;
                    }
                }

                // Failure path: more than 180 frames after death, with no level ending under way
                // and the player still in control.
                if (deadtimer > 180 && levelendtimer == 0 && player.control)
                {
                    // Outside marathon mode, an enemy whose KilledPlayerCutscene returns true
                    // stops the failure handling. Because |= does not short-circuit,
                    // KilledPlayerCutscene is still called on each enemy after one returns true.
                    bool cutscene = false;
                    if (!marathonmode)
                    {
                        foreach (Enemy e in enemies)
                        {
                            cutscene |= e.KilledPlayerCutscene();
                        }
                    }
                    if (!cutscene)
                    {
                        if (!input.isReplay)
                        {
                            // A replay of a failed attempt is saved, with false as the last flag
                            // where a clear passes true.
                            input.SaveReplay(rand, DateTime.Today, endlesstimer, false);
                        }
                        if (marathonmode)
                        {
                            // With marathonfulldeath set, the run is marked as died and refreshed.
                            // Otherwise the player respawns in place with the weapons kept.
                            if (marathonfulldeath)
                            {
                                marathondied = true;
                                Refresh();
                            }
                            else
                            {
                                // The weapon, mod, ammo, astral and current-weapon values are
                                // taken before SpawnPlayer and written back after it, so they
                                // replace whatever SpawnPlayer sets. WeaponsAfterDeathInMarathon
                                // first changes the weapon and ammo arrays by ref.
                                int[] weapons = player.weapon;
                                int[] weaponmods = player.weaponmod;
                                int[] ammos = player.ammo;
                                int[] astralLevels = player.astrallevels;
                                int currentweapon = player.currentweapon;
                                WeaponsAfterDeathInMarathon(ref weapons, ref ammos);
                                player.SpawnPlayer(2, false, input);

                                player.weapon = weapons;
                                player.weaponmod = weaponmods;
                                player.ammo = ammos;
                                player.currentweapon = currentweapon;
                                player.astrallevels = astralLevels;

                                // Clearing deadtimer keeps this path from firing again on the next
                                // frame.
                                deadtimer = 0;
                                // spawnpoints[0] is the normal spawn and [1] the hard one. The
                                // editor stores them with the camera offset removed, so camera is
                                // added back here.
                                if (!hardmode)
                                {
                                    player.position = spawnpoints[0];
                                }
                                else
                                {
                                    player.position = spawnpoints[1];
                                }
                                player.position.X += camera;
                            }
                            // Marathon progress is saved after either outcome.
                            SaveMarathonData();
                        }
                        else
                        {
                            // Failure options match the clear options, with "Skip" in place of
                            // "Next".
                            string[] options;
                            if (replaytoload != null) options = new string[] { "Back to Menu" };
                            else if (mission == -1) options = new string[] { "Retry", "Back to Editor" };
                            else if (Checkpoint.name != "") options = new string[] { "Skip", "Continue", "Menu|Back to Menu" };
                            else options = new string[] { "Skip", "Retry", "Menu|Back to Menu" };
                            if (replaytoload == null) numtimesdied++;
                            // The failed mission is recorded in lastmission before the screen
                            // opens.
                            lastmission = mission;
                            DisplayResults(levelname, new string[] { "Mission Failed!",
                            "Score:" + "|" + font.Format(Scoring.score.ToString()),
                            "Time:" + "|" + endlesstimer.NumericTime(),
                            "Damage Taken:" + "|" + damagethisround,
                            "Enemies Killed:" + "|" + killsthisround + " / " + totalenemies}, options,
                                new Color(255, 0, 0), FontEffect.Shake, new bool[4] { false, false, false, false }, options.Length > 2, mission);
                            // resultsmenux is set to 1 only for three-option menus and is
                            // otherwise left as it was.
                            if (options.Length > 2) resultsmenux = 1;
                            return;
                        }
                    }
                }

                // Scoring updates only after the mission start screen has finished.
                if (missionStartScreen.IsDone()) Scoring.Update(font);
            }
            else if (rightclickmenuactive)
            {
                // Editor sub-states are checked in order: right-click menu, level resizing,
                // water-level setting, then the main editor. Queued enemies keep animating while
                // the menu is open.
                foreach (EnemyQueue eq in enemyqueue) eq.enemy.frame++;
                UpdateEditMenu("RightClick");
                // A short right click closes the menu. A click inside it acts on the entry under
                // editmenu: 0 pauses the editor, 1 undoes and anything else redoes. A click
                // outside closes it.
                if (input.RightClickShort(this))
                {
                    rightclickmenuactive = false;
                }
                else if (input.Select() == input.push)
                {
                    if (rightclickmenu.Contains(input.MouseX(), input.MouseY()))
                    {
                        if (editmenu == 0)
                        {
                            // Pausing from the menu resets the page, menu row, saved flag and save
                            // message, and drops any unfinished terrain polygon.
                            editpaused = true;
                            Sound.Play("pause");
                            savemessagetime = 0;
                            editpage = 0;
                            editmenu = 0;
                            saved = false;
                            editterrainpolygon.Clear();
                            rightclickmenuactive = false;
                        }
                        else if (editmenu == 1) Undo(false);
                        else Redo(false);
                    }
                    else rightclickmenuactive = false;
                }

                // The menu also closes when the cursor moves more than 20 px outside its
                // rectangle.
                Rectangle r = rightclickmenu;
                r.Inflate(20, 20);
                if (!r.Contains(input.MouseX(), input.MouseY())) rightclickmenuactive = false;

                UpdateCursorTrails();

                // Held at 5 in each editor sub-state, here and in the three branches below.
                player.spawnanimationtime = 5;
            }
            else if (levelresizing)
            {
                player.spawnanimationtime = 5;
                LevelResizingInput();
                UpdateCursorTrails();
            }
            else if (waterlevelsetting)
            {
                player.spawnanimationtime = 5;
                WaterLevelSettingInput();
                UpdateCursorTrails();
            }
            else
            {
                // Main editor. Queued enemies animate here as well.
                foreach (EnemyQueue eq in enemyqueue) eq.enemy.frame++;

                // The base cursor speed is 3 px per frame. Unless spikes are being placed, after
                // 30 frames of movement it rises by one per 10 frames, up to +7: movetime 60 gives
                // 6, and 100 or more gives 10.
                int speed = 3;
                // While the enemy picker is open, it takes all input.
                if (enemyselectmenuopen) EnemySelectMenuLogic();
                else
                {
                    // Melee works as a hold for the hard-mode view: a press turns the view on, and
                    // any frame the button is not held turns it off. It is ignored while paused,
                    // grabbing or drawing a polygon.
                    if (!editpaused && (input.Melee() == input.push && !edithardview || input.Melee() != input.hold && edithardview)
                        && !editgrabbing && editterrainpolygon.Count() == 0)
                    {
                        Sound.Play("pause", 1, 1);
                        if (!edithardview)
                        {
                            edithardview = true;
                            InitializeHardModeMenu();
                        }
                        else
                        {
                            edithardview = false;
                            ExitHardModeMenu();
                        }
                    }
                    else if (!editpaused)
                    {
                        // Type-3 tiles live in specialobjectsacid. Here they are merged back into
                        // specialobjects so that the placement logic sees them, and at the end of
                        // this branch they are split out again.
                        for (int i = 0; i < specialobjectsacid.Count(); i++)
                            specialobjects.Add(specialobjectsacid[i]);
                        specialobjectsacid.Clear();

                        if (!placingspikes) speed += (int)MathHelper.Clamp((movetime - 30) / 10f, 0, 7);
                        Vector2 previousPosition = editpos;

                        // The pad's left stick moves the cursor first. Its Y axis is negated
                        // because stick-up is positive while screen Y grows downward. The d-pad
                        // and keys are read only when the stick moved nothing.
                        if (input.lastcontroller == 1)
                        {
                            editpos.X += input.padstate.ThumbSticks.Left.X * speed;
                            editpos.Y += input.padstate.ThumbSticks.Left.Y * -speed;
                        }
                        if (editpos == previousPosition)
                        {
                            if (input.Right() == input.hold) editpos.X += speed;
                            if (input.Left() == input.hold) editpos.X -= speed;
                            if (input.Down() == input.hold) editpos.Y += speed;
                            if (input.Up() == input.hold) editpos.Y -= speed;
                        }
                        // The cursor may go one grid cell past the right and bottom edges, but
                        // never below the top of the editor's bottom UI band in the current view.
                        editpos.X = MathHelper.Clamp(editpos.X, 0, screenwidth - 1 + gridsizepixels[gridsize]);
                        editpos.Y = MathHelper.Clamp(editpos.Y, 0, playheight - 1 + gridsizepixels[gridsize]);
                        if (editpos.Y > (screenheight - editbottomborder) + cameray)
                        {
                            editpos.Y = screenheight - editbottomborder + cameray;
                        }
                        // movetime counts consecutive frames of movement and drops to zero when
                        // the cursor stays still.
                        if (editpos != previousPosition) movetime++;
                        else movetime = 0;

                        // The info panel fades toward full opacity by a fifth of the gap each
                        // frame: 0, 0.2, 0.36, and so on.
                        infoalphatarget = 1;
                        infoalpha += (infoalphatarget - infoalpha) / 5f;

                        if (edittype == EditType.Enemies && !edithardview)
                        {
                            if (!editgrabbing)
                            {
                                // Placing needs a fresh Select or a short left click, and works
                                // only while fewer than 140 entries are queued. Some combinations
                                // of enemy type, subtype and options 3 and 4 are refused with a
                                // message.
                                if (input.Select() == input.push || input.LeftClickShort(this))
                                {
                                    if (enemyqueue.Count < 140)
                                    {
                                        if (lockedenemies) LockedEnemiesError();
                                        else if (enemytypes[editmenuoptions[0]] == 25 && enemysubtypes[editmenuoptions[0]] == 1 && editmenuoptions[3] == 1)
                                            ErrorMessage("An infinitely-regenerating enemy can't be set as a target!");
                                        else if (enemytypes[editmenuoptions[0]] == 25 && enemysubtypes[editmenuoptions[0]] == 2 && editmenuoptions[3] == 1)
                                            ErrorMessage("A background enemy can't be set as a target!");
                                        else if (enemytypes[editmenuoptions[0]] == 25 && enemysubtypes[editmenuoptions[0]] == 2 && editmenuoptions[3] == 2)
                                            ErrorMessage("A background enemy can't be set as invincible!");
                                        else if (enemytypes[editmenuoptions[0]] == 29 && editmenuoptions[4] == 4 && editmenuoptions[3] == 1)
                                            ErrorMessage("That enemy's already dead, it can't be set as a target!");
                                        else if (enemytypes[editmenuoptions[0]] == 41 && (editmenuoptions[4] == 2 || editmenuoptions[4] == 3) && editmenuoptions[3] == 1)
                                            ErrorMessage("That enemy's already dead, it can't be set as a target!");
                                        else
                                        {
                                            // The new entry stores the snapped cursor in level
                                            // coordinates (X minus camera), a weapon from the
                                            // preview enemy's list at option 1, and
                                            // editmenuoptions[2] * 10 + 10, so option 4 gives 50.
                                            // The queue is copied first so that the undo entry
                                            // holds the old list.
                                            int wType = currentlyselected.GetWeaponAt(editmenuoptions[1]);
                                            movetime = 0;
                                            List<EnemyQueue> oldenemyqueue = new List<EnemyQueue>(enemyqueue);
                                            enemyqueue.Add(new EnemyQueue(enemytypes[editmenuoptions[0]], enemysubtypes[editmenuoptions[0]],
                                                new Vector2(editpos2.X - camera, editpos2.Y), wType, editmenuoptions[2] * 10 + 10, 0, editmenuoptions[3], editmenuoptions[4], editmenuoptions[5], enemyselectversion));
                                            CreateEffect(enemyqueue[enemyqueue.Count() - 1].position);
                                            Waihnt.AccountForBunnyStacks();
                                            UpdateUndoList(0, oldenemyqueue);
                                            SetEnemyQueuePortalStatus();
                                            modified = true;
                                        }
                                    }
                                }
                                // Back or a short right click deletes the queued enemy closest to
                                // the cursor. When there is none and the mouse is active, it opens
                                // the right-click menu instead.
                                if (input.BackSpecific() == input.push || input.RightClickShort(this))
                                {
                                    movetime = 0;
                                    int current = GetClosestEnemyToCursor();
                                    if (lockedenemies) LockedEnemiesError();
                                    else if (current >= 0)
                                    {
                                        List<EnemyQueue> oldenemyqueue = new List<EnemyQueue>(enemyqueue);
                                        // The spawned preview is flagged deleteimmediately before
                                        // its queue entry is removed. The undo entry receives the
                                        // old queue and the current special tiles.
                                        enemyqueue[current].enemy.deleteimmediately = true;
                                        DeleteEffect(enemyqueue[current].position);
                                        enemyqueue.RemoveAt(current);
                                        Waihnt.AccountForBunnyStacks();
                                        UpdateUndoList(2, oldenemyqueue, new List<Vector3>(), new List<Vector2>(), false, specialobjects);
                                        modified = true;
                                        SetEnemyQueuePortalStatus();
                                    }
                                    else if (input.mouseactive) RightClickMenu();
                                }
                                // Grab starts on a Grab press while the mouse is inactive, or on a
                                // long left click.
                                if (!input.mouseactive && input.Grab() == input.push || input.LeftClickLong(this))
                                {
                                    int current = GetClosestEnemyToCursor();
                                    if (current >= 0)
                                    {
                                        // The queue and special tiles are copied before the grab,
                                        // so that releasing it can record a single undo step for
                                        // the whole move.
                                        enemyqueuebeforegrab = new List<EnemyQueue>();
                                        specialobjectsbeforegrab = CloneSpecialTiles(specialobjects);
                                        for (int i = 0; i < enemyqueue.Count(); i++) enemyqueuebeforegrab.Add(enemyqueue[i]);
                                        // The cursor, and the mouse when active, jumps onto the
                                        // grabbed enemy: level X plus camera.
                                        editpos.X = enemyqueue[current].position.X + camera;
                                        editpos.Y = enemyqueue[current].position.Y;
                                        if (input.mouseactive) Mouse.SetPosition((int)editpos.X, (int)editpos.Y - cameray);
                                        // The entry is replaced by a new EnemyQueue built from it,
                                        // and its old enemy is removed from enemies. Special tiles
                                        // locked to the old entry are pointed at the replacement
                                        // so the lock is kept.
                                        EnemyQueue oldEnemyQueue = enemyqueue[current];
                                        enemies.Remove(enemyqueue[current].enemy);
                                        enemyqueue[current] = new EnemyQueue(enemyqueue[current]);
                                        Waihnt.AccountForBunnyStacks();
                                        foreach (SpecialTile s in specialobjects) if (s.lockenemyqueue == oldEnemyQueue) s.lockenemyqueue = enemyqueue[current];
                                        editgrab = current;
                                        editgrabbing = true;
                                        modified = true;
                                    }
                                }
                                // Counts the frames the cursor rests over a Perbeg while not
                                // grabbing, and resets when it is not.
                                int current2 = GetClosestEnemyToCursor();
                                if (current2 >= 0 && enemyqueue[current2].enemy is Perbeg && !editgrabbing)
                                {
                                    Perbeg.editorscrolltimer++;
                                }
                                else Perbeg.editorscrolltimer = 0;
                            }
                            else
                            {
                                // While grabbing, the entry follows the snapped cursor in level
                                // coordinates, and its preview enemy is moved to match.
                                enemyqueue[editgrab].position.X = editpos2.X - camera;
                                enemyqueue[editgrab].position.Y = editpos2.Y;
                                enemyqueue[editgrab].enemy.position = enemyqueue[editgrab].position;
                                // Released on a Grab, Select or Back press, or when LeftClick
                                // reports 0 with the mouse active. The undo entry uses the
                                // snapshots taken at grab time.
                                if (input.Grab() == input.push || input.Select() == input.push || input.Back() == input.push || input.LeftClick(this) == 0 && input.mouseactive)
                                {
                                    editgrabbing = false;
                                    Waihnt.AccountForBunnyStacks();
                                    UpdateUndoList(2, enemyqueuebeforegrab, new List<Vector3>(), new List<Vector2>(), false, specialobjectsbeforegrab);
                                    SetEnemyQueuePortalStatus();
                                }
                            }
                        }
                        else if (edittype == EditType.Terrain && !edithardview)
                        {
                            // left is a fresh press and leftDown is a held button, each from
                            // either Select or the left mouse button.
                            bool left = input.Select() == input.push || input.LeftClick(this) == input.push;
                            bool leftDown = input.Select() == input.hold || input.LeftClick(this) == input.hold;

                            // Spawn placement: Grab sets the hard spawn [1] and a press sets the
                            // normal spawn [0]. Both are stored 45 px below the snapped cursor in
                            // level coordinates. While IsOneSpawn holds, or held before a
                            // normal-spawn move, the hard spawn is copied from the normal one.
                            if (placeplayerspawn)
                            {
                                if (input.Grab() == input.push)
                                {
                                    editpos2.X -= camera;
                                    CreateEffect(editpos2);
                                    spawnpoints[1] = editpos2 + new Vector2(0, 45);
                                    editpos2.X += camera;

                                    if (IsOneSpawn()) spawnpoints[1] = spawnpoints[0];
                                }
                                if (left)
                                {
                                    bool wasOneSpawn = IsOneSpawn();
                                    editpos2.X -= camera;
                                    CreateEffect(editpos2);
                                    spawnpoints[0] = editpos2 + new Vector2(0, 45);
                                    editpos2.X += camera;

                                    if (IsOneSpawn() || wasOneSpawn) spawnpoints[1] = spawnpoints[0];
                                }
                            }
                            else if (left != false || (groundmode == 2 && leftDown != false))
                            {
                                if (left)
                                {
                                    // A tick sound and four diagonal particles play on fresh
                                    // presses only, not on held frames.
                                    Sound.Play("tick", 1, 1);
                                    for (int i = 0; i < 4; i++) new Particle(editpos2, AngleToVector(MathHelper.ToRadians(45 + 90 * i)) * 3, 2, 2, 0, Color.White, Color.White, 0, 15, Vector2.One, Vector2.One, MathHelper.ToRadians(45));
                                }
                                if (groundmode == 0 || groundmode == 2)
                                {
                                    // A press that closes the polygon fills it when it has at
                                    // least two points.
                                    if (editterrainpolygon.Count > 0 && WillClosePolygon())
                                    {
                                        if (editterrainpolygon.Count > 1 && left)
                                        {
                                            // Bounding box of the polygon's vertices.
                                            float boundarym_x = editterrainpolygon[0].X, boundarym_y = editterrainpolygon[0].Y;
                                            float boundarym_x2 = editterrainpolygon[0].X, boundarym_y2 = editterrainpolygon[0].Y;
                                            for (int i = 1; i < editterrainpolygon.Count; i++)
                                            {
                                                if (editterrainpolygon[i].X < boundarym_x) boundarym_x = editterrainpolygon[i].X;
                                                if (editterrainpolygon[i].Y < boundarym_y) boundarym_y = editterrainpolygon[i].Y;
                                                if (editterrainpolygon[i].X > boundarym_x2) boundarym_x2 = editterrainpolygon[i].X;
                                                if (editterrainpolygon[i].Y > boundarym_y2) boundarym_y2 = editterrainpolygon[i].Y;
                                            }
                                            List<Vector2> tilemodified = new List<Vector2>();
                                            List<Vector3> undotiles = new List<Vector3>();
                                            // Scans the box widened by 2 px on the left and top, 2
                                            // px on the right and 31 px below. Each column inside
                                            // playwidth is queued in terrainmapupdates for its
                                            // screen-wide chunk (x 850 on an 800-wide screen goes
                                            // to chunk 1) and listed in tilemodified. Only pixels
                                            // inside the polygon are saved, with their old values,
                                            // for undo.
                                            for (int j = (int)boundarym_y - 2; j < (int)boundarym_y2 + 32; j++)
                                            {
                                                for (int i = (int)boundarym_x - 2; i < (int)boundarym_x2 + 3; i++)
                                                {
                                                    if (i < playwidth)
                                                    {
                                                        terrainmapupdates[i / screenwidth].Add(new Vector2(i, j));
                                                        tilemodified.Add(new Vector2(i, j));
                                                        if (PointInTerrainPolygon(new Vector2(i, j)))
                                                            undotiles.Add(new Vector3(i, j, terrainmap[i, j]));
                                                    }
                                                }
                                            }
                                            // The undo entry is recorded before the map changes,
                                            // so it holds the previous pixel values.
                                            UpdateUndoList(1, undotiles, tilemodified, createland, specialobjects);
                                            // Only pixels holding 0 or 1 are rewritten: to 1 when
                                            // adding land, to 0 when removing it. Other values are
                                            // left as they were.
                                            foreach (Vector3 v in undotiles)
                                                if (terrainmap[(int)v.X, (int)v.Y] <= 1)
                                                    terrainmap[(int)v.X, (int)v.Y] = createland ? (byte)1 : (byte)0;
                                            editterrainpolygon.Clear();
                                            modified = true;
                                            // Decoration tiles are placed again once the terrain
                                            // has changed.
                                            PlaceDecorationTiles(true, bg.decorationtype, true, 0);
                                        }
                                    }
                                    else if ((editterrainpolygon.Count() == 0 || DistanceSq(editterrainpolygon[editterrainpolygon.Count() - 1], editpos2 + new Vector2(-camera, 0)) > 100) && editterrainpolygon.Count() < 200)
                                    {
                                        // A vertex is added only when it is more than 10 px from
                                        // the previous one (squared distance 100) and fewer than
                                        // 200 exist. If the last three are nearly collinear,
                                        // meaning their angles from the third-last differ by under
                                        // 0.02 rad, the middle one is dropped, which thins
                                        // straight held strokes.
                                        editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                                        int count = editterrainpolygon.Count();
                                        if (count >= 3 && Math.Abs(AngleTo(editterrainpolygon[count - 3], editterrainpolygon[count - 2]) - AngleTo(editterrainpolygon[count - 3], editterrainpolygon[count - 1])) < 0.02f)
                                            editterrainpolygon.RemoveAt(count - 2);
                                    }
                                }
                                else if (groundmode == 1)
                                {
                                    // The first click stores one corner.
                                    if (editterrainpolygon.Count == 0)
                                    {
                                        editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                                    }
                                    else if (DistanceSq(editpos2 + new Vector2(-camera, 0), editterrainpolygon[0]) > 100)
                                    {
                                        // A second click more than 10 px from the first corner
                                        // completes the rectangle. The corners are ordered into
                                        // min and max, and then the same scan as for polygons
                                        // runs, using the rectangle itself as the inside test.
                                        editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                                        float boundarym_x = editterrainpolygon[0].X, boundarym_y = editterrainpolygon[0].Y;
                                        float boundarym_x2 = editterrainpolygon[1].X, boundarym_y2 = editterrainpolygon[1].Y;
                                        if (boundarym_x > boundarym_x2) { float temp = boundarym_x; boundarym_x = boundarym_x2; boundarym_x2 = temp; }
                                        if (boundarym_y > boundarym_y2) { float temp = boundarym_y; boundarym_y = boundarym_y2; boundarym_y2 = temp; }

                                        List<Vector2> tilemodified = new List<Vector2>();
                                        List<Vector3> undotiles = new List<Vector3>();
                                        for (int j = (int)boundarym_y - 2; j < (int)boundarym_y2 + 32; j++)
                                        {
                                            for (int i = (int)boundarym_x - 2; i < (int)boundarym_x2 + 3; i++)
                                            {
                                                if (i < playwidth)
                                                {
                                                    terrainmapupdates[i / screenwidth].Add(new Vector2(i, j));
                                                    tilemodified.Add(new Vector2(i, j));
                                                    if (i >= boundarym_x && j >= boundarym_y && i <= boundarym_x2 && j <= boundarym_y2)
                                                        undotiles.Add(new Vector3(i, j, terrainmap[i, j]));
                                                }
                                            }
                                        }
                                        UpdateUndoList(1, undotiles, tilemodified, createland, specialobjects);
                                        foreach (Vector3 v in undotiles)
                                            if (terrainmap[(int)v.X, (int)v.Y] <= 1)
                                                terrainmap[(int)v.X, (int)v.Y] = createland ? (byte)1 : (byte)0;
                                        editterrainpolygon.Clear();
                                        modified = true;

                                    }
                                }
                            }
                            // Back or a short right click removes the last vertex. With no
                            // vertices, a short right click opens the right-click menu.
                            if ((input.BackSpecific() == input.push || input.RightClickShort(this)) && editterrainpolygon.Count > 0)
                            {
                                editterrainpolygon.RemoveAt(editterrainpolygon.Count() - 1);
                            }
                            else if (input.RightClickShort(this))
                            {
                                RightClickMenu();
                            }
                            if (input.Grab() == input.push)
                            {
                                // Grab switches between adding and removing land.
                                createland = !createland;
                            }
                        }
                        else if (edittype == EditType.Features && !edithardview)
                        {
                            // Dispatch by feature. Shadow tiles reuse the metal block placement
                            // with SpecialTile.portal.
                            if (featuretype == (int)Feature.MetalBlock)
                                MetalBlockPlaceLogic(SpecialTile.metalblock);
                            else if (featuretype == (int)Feature.Spike)
                                SpikePlaceLogic();
                            else if (featuretype == (int)Feature.Barrier)
                                BarrierPlaceLogic();
                            else if (featuretype == (int)Feature.Lava)
                                LavaPlaceLogic();
                            else if (featuretype == (int)Feature.Platform)
                                PlatformPlaceLogic();
                            else if (featuretype == (int)Feature.ShadowTiles)
                                MetalBlockPlaceLogic(SpecialTile.portal);
                        }

                        // Undo and redo are disabled in the hard-mode view.
                        if (input.Undo() == input.push && !edithardview) Undo(false);
                        if (input.Redo() == input.push && !edithardview) Redo(false);

                        UpdateEditMenu("");

                        // Walks backwards so that RemoveAt does not skip the element after each
                        // removed one.
                        for (int i = specialobjects.Count() - 1; i >= 0; i--)
                        {
                            if (specialobjects[i].type == 3)
                            {
                                specialobjectsacid.Add(specialobjects[i]);
                                specialobjects.RemoveAt(i);
                            }
                        }
                    }
                    else
                    {
                        // Paused: the editor menus.
                        input.ClampMouse(false, this);
                        Perbeg.editorscrolltimer = 0;

                        // Any page other than the main one clears saved.
                        if (editpage != 0) saved = false;

                        if (editpage == 0)
                        {
                            if (input.LeftClick(this) == input.push)
                            {
                                // A left click outside the box x 200..600, y 150..450 unpauses,
                                // except on the Info and Weather tabs. Input is then disabled for
                                // two frames so the same click is not handled again by the editor.
                                if (Math.Abs(input.MouseX() - 400) > 200 || Math.Abs(input.MouseY() - 300) > 150)
                                {
                                    if (editpaused && edittype != EditType.Info && edittype != EditType.Weather)
                                    {
                                        input.DisableInputForFrames(2);
                                        editpaused = false;
                                        placeplayerspawn = false;
                                        Sound.Play("unpause");
                                    }
                                }
                            }

                            // Each tab's rows are updated through UpdateEditMenu with the tab's
                            // name.
                            if (edittype == EditType.Enemies) UpdateEditMenu("Enemies");
                            else if (edittype == EditType.Terrain) UpdateEditMenu("Terrain");
                            else if (edittype == EditType.Features) UpdateEditMenu("Features");
                            else if (edittype == EditType.Info) UpdateEditMenu("Info");
                            else if (edittype == EditType.Weather) UpdateEditMenu("Weather");

                            // Up and down move the row and clear the save message, and so does
                            // mouse movement of more than 2 px. Otherwise the message counts down.
                            if (input.DownRepeat())
                            {
                                Sound.Play("menumove");
                                editmenu++;
                                savemessagetime = 0;
                            }
                            if (input.UpRepeat())
                            {
                                Sound.Play("menumove");
                                editmenu--;
                                savemessagetime = 0;
                            }
                            if (input.mouseactive && Main.DistanceSq(Vector2.Zero, input.mousemove) > 4)
                            {
                                savemessagetime = 0;
                            }
                            if (savemessagetime > 0) savemessagetime--;

                            // Rows wrap over editoptionslength[tab] + 5 entries. Row 0 picks the
                            // tab, rows 1..n are tab options, n+1 is grid size, n+2 save, n+3 test
                            // and n+4 exit. With n = 6 there are 11 rows, and -1 wraps to 10.
                            editmenu = (editmenu + editoptionslength[(int)edittype] + 5) % (editoptionslength[(int)edittype] + 5);
                            // On row 0, left and right cycle the five tabs. Adding 4 before the
                            // modulo steps backward without going negative.
                            if (input.Right() == input.push && editmenu == 0) edittype = (EditType)(((int)edittype + 1) % 5);
                            if (input.Left() == input.push && editmenu == 0) edittype = (EditType)(((int)edittype + 4) % 5);

                            if (edittype == EditType.Enemies)
                            {
                                bool right = false;
                                // Rows 1 to 3 repeat while held, and the others need a fresh
                                // press. Right is forced off on row 1, whose type is chosen
                                // through the picker.
                                if (editmenu == 1 || editmenu == 2 || editmenu == 3) right = input.RightRepeat();
                                else right = input.Right() == input.push;
                                if (editmenu == 1) right = false;
                                if (right && editmenu < editoptionslength[(int)edittype] + 1 && editmenu != 0)
                                {
                                    // Arrows change option editmenu - 1. Option 2 stays fixed
                                    // while option 1 is -1, and option 1 is capped at 2. Values
                                    // are wrapped later, at the end of this page.
                                    if (editmenu != 1 && !(editmenu == 3 && editmenuoptions[1] == -1)) editmenuoptions[editmenu - 1]++;
                                    if (editmenu == 1 && editmenuoptions[1] > 2) editmenuoptions[1] = 2;
                                    if (editmenu == 1) editmenuoptions[4] = 0;
                                    if (editmenu == 1) editmenuoptions[5] = 0;
                                }

                                bool left = false;
                                if (editmenu == 1 || editmenu == 2 || editmenu == 3) left = input.LeftRepeat();
                                else left = input.Left() == input.push;
                                if (left && editmenu < editoptionslength[(int)edittype] + 1 && editmenu != 0)
                                {
                                    if (editmenu != 1 && !(editmenu == 3 && editmenuoptions[1] == -1)) editmenuoptions[editmenu - 1]--;
                                    if (editmenu == 1 && editmenuoptions[1] > 2) editmenuoptions[1] = 2;
                                }
                            }
                            else if (edittype == EditType.Terrain)
                            {
                                // groundmode wraps over 0..2, and row 2 toggles between adding and
                                // removing land.
                                if (input.Left() == input.push && editmenu == 1) groundmode--;
                                if (input.Right() == input.push && editmenu == 1) groundmode++;
                                if ((input.Left() == input.push || input.Right() == input.push) && editmenu == 2) createland = !createland;
                                groundmode = (groundmode + 3) % 3;
                            }
                            else if (edittype == EditType.Features)
                            {
                                if (input.Select() == input.push)
                                {
                                    // Select sets featuretype from the row: rows 1..6 map to
                                    // Feature values 0..5. Rows 1, 5 and 6 open the subtype pages
                                    // 3, 99 and 12. The other rows rely on the generic unpause
                                    // further down.
                                    featuresubtype = 0;
                                    if (editmenu >= 1 && editmenu <= 6) featuretype = (int)((Feature)editmenu - 1);
                                    if (editmenu == 1)
                                    {
                                        editpage = 3;
                                        editmenu = 0;
                                        editnoinput = true;
                                    }
                                    if (editmenu == 5)
                                    {
                                        editpage = 99;
                                        editmenu = 0;
                                        editnoinput = true;
                                    }
                                    if (editmenu == 6)
                                    {
                                        editpage = 12;
                                        editmenu = 0;
                                        editnoinput = true;
                                    }
                                }
                            }
                            else if (edittype == EditType.Info)
                            {
                                if (input.Select() == input.push)
                                {
                                    // Rows 1 and 2 start text entry for the name and author, row 4
                                    // opens the goals page (100) and row 5 opens the weapon menu.
                                    // editmenulast keeps the row to return to.
                                    if (editmenu == 1) input.EnterString(levelname);
                                    if (editmenu == 2) input.EnterString(levelauthor);
                                    if (editmenu == 4)
                                    {
                                        editnoinput = true;
                                        editmenulast = editmenu;
                                        editpage = 100;
                                        editmenu = 0;
                                    }
                                    if (editmenu == 5)
                                    {
                                        editnoinput = true;
                                        editmenulast = editmenu;
                                        InitWeaponMenu();
                                    }
                                }
                                if (input.Grab() == input.push && editmenu == 1)
                                {
                                    // Grab on the name row generates a random name.
                                    levelname = LevelNameGenerator.Get(font);
                                }
                                if (input.enteringstring)
                                {
                                    string s = input.GetEnteredString();
                                    // While typing, characters are removed from the end until the
                                    // text fits 280 px at size 30, and the trimmed text is written
                                    // back into input.str so typing continues from it. Row 1 sets
                                    // the name and any other row sets the author. A change plays a
                                    // click at a random pitch.
                                    while (Font.GetStringWidth(s, 30) > 280)
                                    {
                                        s = s.Remove(s.Length - 1);
                                        input.str = s;
                                    }
                                    string previous;
                                    if (editmenu == 1) { previous = levelname; levelname = s; }
                                    else { previous = levelauthor; levelauthor = s; }
                                    if (previous != s)
                                        Sound.Play("click", 1, RandUnit() * 0.2f);
                                }
                                else if (levelname == "")
                                {
                                    // An empty name is replaced with a generated one once typing
                                    // stops.
                                    levelname = LevelNameGenerator.Get(font);
                                }
                                if (editmenu == 3)
                                {
                                    // Music can change only when no entry of musicfade is true.
                                    if (musicfade.Count(p => p) == 0)
                                    {
                                        int oldmusic = musictype;
                                        int addmusic = 0;
                                        if (input.LeftRepeat())
                                            addmusic = -1;
                                        if (input.RightRepeat())
                                            addmusic = 1;
                                        if (addmusic != 0)
                                        {
                                            // Steps one track left or right, wrapping with +
                                            // Length, and keeps stepping past entries that
                                            // IsSpoilers reports.
                                            musictype = (musictype + addmusic + Sound.musicchoicesmain.Length) % Sound.musicchoicesmain.Length;
                                            while (SoundTest.SoundTestEntry.IsSpoilers(Sound.musicchoicesmain[musictype], Sound.musicchoicesvars[musictype]))
                                            {
                                                musictype = (musictype + addmusic + Sound.musicchoicesmain.Length) % Sound.musicchoicesmain.Length;
                                            }

                                            if (musictype != oldmusic)
                                            {
                                                // A negative old index is raised to 0 so it can
                                                // index the array. When the main track matches the
                                                // old one, MusicPlay gets true as its fourth
                                                // argument, and false otherwise.
                                                if (oldmusic < 0) oldmusic = 0;
                                                nextmusic = Sound.musicchoicesmain[musictype];
                                                nextmusicvariation = Sound.musicchoicesvars[musictype];
                                                if (nextmusic == Sound.musicchoicesmain[oldmusic])
                                                    Sound.MusicPlay(nextmusic, nextmusicvariation, 2, true, 20);
                                                else Sound.MusicPlay(nextmusic, nextmusicvariation, 2, false, 20);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (edittype == EditType.Weather)
                            {
                                if (editmenu == 3)
                                {
                                    // Row 3 toggles floor and ceiling and then rebuilds the border
                                    // blocks and terrain graphics.
                                    if (input.Right() == input.push || input.Left() == input.push)
                                    {
                                        ToggleFloorCeiling(false);
                                        SetBorderBlocks(true);
                                        UpdateTerrainGraphics(true, false);
                                    }
                                }
                                // The current weather index is where weather[0].w sits in
                                // weathersinmission. With no weather active it starts at 0.
                                int curWeatherIndex = 0;
                                if (weather.Count() > 0)
                                {
                                    WeatherEffect weatherToFind = weather[0].w;
                                    while (weathersinmission[curWeatherIndex] != weatherToFind) curWeatherIndex++;
                                }
                                // Row 4 cycles through weathersinmission and keeps exactly one
                                // weather. Left adds Length - 1 so it steps back without going
                                // negative.
                                if (input.Right() == input.push && editmenu == 4)
                                {
                                    curWeatherIndex = (curWeatherIndex + 1) % weathersinmission.Length;
                                    SetWeather(new List<WeatherEffect> { weathersinmission[curWeatherIndex] });
                                }
                                if (input.Left() == input.push && editmenu == 4)
                                {
                                    curWeatherIndex = (curWeatherIndex + weathersinmission.Length - 1) % weathersinmission.Length;
                                    SetWeather(new List<WeatherEffect> { weathersinmission[curWeatherIndex] });
                                }

                                // Row 5 cycles camerafocustype over three values. Adding 2 modulo
                                // 3 steps backward.
                                if (input.Left() == input.push && editmenu == 5) camerafocustype = (CameraFocusType)(((int)camerafocustype + 2) % 3);
                                if (input.Right() == input.push && editmenu == 5) camerafocustype = (CameraFocusType)(((int)camerafocustype + 1) % 3);
                            }

                            // Grid size row, wrapped over the gridsizepixels entries.
                            if (input.Left() == input.push && editmenu == editoptionslength[(int)edittype] + 1) gridsize--;
                            if (input.Right() == input.push && editmenu == editoptionslength[(int)edittype] + 1) gridsize++;
                            gridsize = (gridsize + gridsizepixels.Length) % gridsizepixels.Length;

                            // A Select press sets editnoinput so that pages entered on this frame
                            // ignore the same press. It also ends spawn placement and clears the
                            // save message.
                            if (input.Select() == input.push)
                            {
                                placeplayerspawn = false;
                                savemessagetime = 0;
                                editnoinput = true;
                                if (editmenu == editoptionslength[(int)edittype] + 2)
                                {
                                    // The custom-level achievement needs a successful save, more
                                    // than 18000 counted editing frames, and more than five
                                    // enemies.
                                    SaveEdits();
                                    if (saved && incrementcustomleveltime && customleveltime > 18000 && enemies.Count() > 5)
                                        achievements.Add("customlevel", 1);
                                }
                                else if (editmenu == editoptionslength[(int)edittype] + 3)
                                {
                                    // Testing needs at least one queued target, or any type-23
                                    // entry. Without one, a message shows for 240 frames.
                                    // Otherwise page 4 asks for character and difficulty.
                                    if (enemyqueue.Count(p => p.target == 1) == 0 && enemyqueue.Count(p => p.type == 23) == 0)
                                    {
                                        savemessage = "At least one enemy needs to be a target.";
                                        savemessagetime = 240;
                                    }
                                    else
                                    {
                                        editpage = 4;
                                        editmenu = 0;
                                    }
                                }
                                else if (editmenu == 1 && edittype == EditType.Weather)
                                {
                                    // Weather row 1 opens the visuals page (1) for the normal
                                    // background, with the cursor on its last row and every row
                                    // refreshed.
                                    settinghardbg = false;
                                    editpage = 1;
                                    editmenu = visualoptions.Length - 1;
                                    EditMenuInit("Visuals");
                                    for (int i = 0; i < visualoptions.Length; i++)
                                        UpdateVisualMenu(editpage, i);
                                }
                                else if (editmenu == 3 && edittype == EditType.Terrain)
                                {
                                    // Terrain row 3 starts level resizing, and Weather row 2
                                    // starts water-level setting.
                                    LevelResizingInit();
                                }
                                else if (editmenu == 2 && edittype == EditType.Weather)
                                {
                                    WaterSettingInit();
                                }
                                else if (editmenu == 5 && edittype == EditType.Terrain)
                                {
                                    // Terrain row 5 opens the hard-mode page (14).
                                    InitializeHardModeMenu();
                                    editpage = 14;
                                    editmenu = 0;
                                    editnoinput = true;
                                }
                                else if (editmenu == editoptionslength[(int)edittype] + 4)
                                {
                                    // Exit leaves at once when the level is saved or unmodified.
                                    // Otherwise it opens the confirm page (2) with row 1 selected.
                                    if (saved || !modified) EndEditMode();
                                    else { editpage = 2; editmenu = 1; }
                                }
                                else if (edittype == EditType.Enemies && editmenu == 1)
                                {
                                    // Enemy row 1 opens the picker at the current type. The picker
                                    // and editmenuoptions[0] use different orders, converted here;
                                    // a negative result keeps the picker's previous position.
                                    int enemySelectSorted = EnemySelectMenuGetUnsortedFromSorted(editmenuoptions[0]);
                                    if (enemySelectSorted >= 0)
                                        enemyselectmenu = enemySelectSorted;
                                    enemyselectmenu2 = 0;
                                    enemyselectmenuopen = true;
                                    enemyselectversionmenuopen = false;
                                    Sound.Play("menuselect");
                                }
                                else if (edittype != EditType.Info && edittype != EditType.Weather)
                                {
                                    // Other rows on the Enemies, Terrain and Features tabs
                                    // unpause, unless this press just opened a Features subtype
                                    // page (3, 99 or 12), which sets editnoinput.
                                    if ((editpage != 3 && editpage != 99 && editpage != 12) || editnoinput == false)
                                    {
                                        editpaused = false;
                                        Sound.Play("unpause");
                                    }
                                }

                                // Terrain row 4 enables spawn placement after the generic unpause
                                // above.
                                if (editmenu == 4 && edittype == EditType.Terrain)
                                    placeplayerspawn = true;

                            }
                            if (editmenu < editoptionslength[(int)edittype] + 1 && editmenu > 0)
                            {
                                // Option ranges by row: enemy types, the drop list length + 2, 10,
                                // 3, option strings and upgrade strings.
                                int add = 1;
                                if (editmenu == 1) add = enemytypes.Length;
                                if (editmenu == 2) add = currentlyselected.weapondroplist.Length + 2;
                                if (editmenu == 3) add = 10;
                                if (editmenu == 4) add = 3;
                                if (editmenu == 5) add = currentlyselected.GetOptionStrings().Length;
                                if (editmenu == 6) add = currentlyselected.GetUpgradeStrings().Length;
                                
                                // Row 2 wraps into -1..add - 1. With add = 5, a value of 5 gives
                                // (5 + 7) % 6 - 1 = -1, and -2 gives 4. The other rows wrap into
                                // 0..add - 1.
                                if (editmenu == 2) editmenuoptions[editmenu - 1] = (editmenuoptions[editmenu - 1] + add + 2) % (add + 1) - 1;
                                else editmenuoptions[editmenu - 1] = (editmenuoptions[editmenu - 1] + add) % (add);
                            }
                        }
                        else if (editpage == 1)
                        {
                            // Visuals page.
                            UpdateEditMenu("Visuals");
                            if (input.DownRepeat()) { editmenu++; Sound.Play("menumove"); }
                            if (input.UpRepeat()) { editmenu--; Sound.Play("menumove"); }
                            editmenu = (editmenu + visualoptions.Length) % visualoptions.Length;
                            int add = 0;
                            // Any arrow press marks the level modified, even on rows that ignore
                            // it.
                            if (input.Right() == input.push) { add++; modified = true; }
                            if (input.Left() == input.push) { add--; modified = true; }

                            // When editing the hard background, the last row toggles customhardbg.
                            // Turning it on shows the stored hardbg, or a hard default from
                            // normalbg. Turning it off stores the current bg into hardbg and shows
                            // the default. The background, decorations and midground are then
                            // rebuilt.
                            if (settinghardbg && editmenu == visualoptions.Length - 1 && add != 0)
                            {
                                customhardbg = !customhardbg;
                                if (customhardbg)
                                {
                                    bg = hardbg;
                                    if (bg == null) bg = normalbg.HardModeDefault();
                                }
                                else
                                {
                                    hardbg = bg;
                                    bg = normalbg.HardModeDefault();
                                }
                                silhouettepercent = 0;
                                InitBackground(base.Content, false);
                                PlaceDecorationTiles(false, bg.decorationtype, true, 0);
                                SetMidground(bg.midgroundtype, bg.midgroundseed);
                                for (int i = 0; i < visualoptions.Length; i++)
                                    UpdateVisualMenu(editpage, i);
                            }
                            // Without a custom hard background, every other row is frozen by
                            // zeroing add.
                            if (settinghardbg && customhardbg == false)
                            {
                                add = 0;
                            }

                            if (editmenu == 0)
                            {
                                // Steps the ground texture, wrapping, and repeats while the
                                // texture it lands on is locked.
                                do
                                {
                                    bg.groundtexnum += add;
                                    bg.groundtexnum = (bg.groundtexnum + groundtexture.Count()) % groundtexture.Count();
                                } while (!groundtexunlock[bg.groundtexnum]);
                            }
                            if (editmenu == 3)
                            {
                                // Cycles the foreground type, skipping CaveDark. On a change the
                                // colour is reset and the terrain graphics reloaded.
                                int fgTypeCount = Enum.GetValues(typeof(ForegroundType)).Length;
                                do
                                {
                                    bg.fgtype = (ForegroundType)((int)(bg.fgtype + fgTypeCount + add) % fgTypeCount);
                                } while (bg.fgtype == ForegroundType.CaveDark);
                                if (add != 0)
                                {
                                    bg.fgtypecolor = 0;
                                    LoadTerrainGraphics();
                                    for (int i = 0; i < visualoptions.Length; i++)
                                        UpdateVisualMenu(editpage, i);
                                }
                            }
                            // Wraps over the count that GetMaxFGColor returns.
                            if (editmenu == 4) bg.fgtypecolor = (bg.fgtypecolor + GetMaxFGColor() + add) % GetMaxFGColor();
                            if (editmenu == 5)
                            {
                                // bgcurve and fgtype are saved before InitBackground and put back
                                // after it, so changing the background type keeps them.
                                BackgroundCurveType c = bg.bgcurve;
                                ForegroundType f = bg.fgtype;
                                int backgroundtypecount = Enum.GetValues(typeof(BackgroundType)).Length;
                                bg.backgroundType = (BackgroundType)((int)(bg.backgroundType + backgroundtypecount + add) % backgroundtypecount);
                                if (add != 0)
                                {
                                    silhouettepercent = 0;
                                    InitBackground(base.Content, false);
                                    bg.bgcurve = c;
                                    bg.fgtype = f;
                                    LoadTerrainGraphics();
                                    for (int i = 0; i < visualoptions.Length; i++)
                                        UpdateVisualMenu(editpage, i);
                                }
                            }

                            if (editmenu == 6)
                            {
                                int count = Enum.GetValues(typeof(BackgroundCurveType)).Length;
                                bg.bgcurve = (BackgroundCurveType)(((int)bg.bgcurve + count + add) % count);
                            }

                            // Pattern 1 wraps over 0..max - 1 and pattern 2 over -1..max - 1: with
                            // maxbgpattern 4, a value of 4 wraps to -1. The scroll wraps over
                            // 0..8.
                            if (editmenu == 7) { bg.bgpattern1 += add; bg.bgpattern1 = (bg.bgpattern1 + maxbgpattern) % maxbgpattern; }
                            if (editmenu == 8) { bg.bgpattern2 += add; bg.bgpattern2 = (bg.bgpattern2 + maxbgpattern + 2) % (maxbgpattern + 1) - 1; }
                            if (editmenu == 9) { bg.bgpatternscroll += add; bg.bgpatternscroll = (bg.bgpatternscroll + 9) % 9; }

                            if (editmenu == 12) { bg.bgeffect += add; bg.bgeffect = (bg.bgeffect + numbgfx) % numbgfx; }
                            // The edit indexes pass through effecttextureorder to pick the
                            // texture. Texture 2 wraps over one fewer entry than its list holds.
                            if (editmenu == 13) { bg.editbgtexture1 += add; bg.editbgtexture1 = (bg.editbgtexture1 + effecttextures1.Count()) % effecttextures1.Count(); bg.backgroundtex1 = effecttextures1[effecttextureorder[bg.editbgtexture1]]; }
                            if (editmenu == 14) { bg.editbgtexture2 += add; bg.editbgtexture2 = (bg.editbgtexture2 + effecttextures2.Count() - 1) % (effecttextures2.Count() - 1); bg.backgroundtex2 = effecttextures2[effecttextureorder[bg.editbgtexture2]]; }

                            if (editmenu == 18 && add != 0)
                            {
                                // Midground types cycle in midgroundorder's order: the current
                                // type's position is found (the last match wins), stepped,
                                // wrapped, and the graphic rebuilt.
                                int n = midgroundorder.Length;
                                int i = 0;
                                for (int j = 0; j < midgroundorder.Length; j++)
                                    if ((int)bg.midgroundtype == midgroundorder[j]) i = j;
                                i = (i + n + add) % n;
                                bg.midgroundtype = (MidgroundType)midgroundorder[i];
                                SetMidground(bg.midgroundtype, bg.midgroundseed);
                                midgroundgraphicpercent = 0;
                                for (int i2 = 0; i2 < visualoptions.Length; i2++)
                                    UpdateVisualMenu(editpage, i2);
                            }
                            if (editmenu == 22)
                            {
                                int n = Enum.GetValues(typeof(DecorationType)).Length;
                                // A change of decoration type places the decoration tiles again.
                                bg.decorationtype = (DecorationType)(((int)bg.decorationtype + n + add) % n);
                                if (add != 0)
                                {
                                    PlaceDecorationTiles(false, bg.decorationtype, true, 0);
                                }
                            }

                            // Water, lava and acid colours wrap over 3, 2 and 4 choices.
                            if (editmenu == 23) { bg.watercolor += add; bg.watercolor = (bg.watercolor + 3) % 3; }
                            if (editmenu == 24) { bg.lavacolor += add; bg.lavacolor = (bg.lavacolor + 2) % 2; }
                            if (editmenu == 25) { bg.acidcolor += add; bg.acidcolor = (bg.acidcolor + 4) % 4; }

                            if (editmenu == 26)
                            {
                                int n = Enum.GetValues(typeof(LightingType)).Length;
                                bg.lightingtype = (LightingType)(((int)bg.lightingtype + add + n) % n);
                            }

                            UpdateVisualMenu(editpage, editmenu);
                            // Select on a colour row (1, 2, 10, 11, 16, 19 or 20) opens colour
                            // pages 5 to 11 and saves the row in editmenulast for the return trip.
                            if (input.Select() == input.push)
                            {
                                editnoinput = true;
                                editmenulast = editmenu;
                                if (editmenu == 1) { editpage = 5; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 2) { editpage = 6; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 10) { editpage = 7; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 11) { editpage = 8; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 15)
                                {
                                    // Row 15 rerolls the offsets into 0..1 and the effect speeds
                                    // into -0.5..0.5 for X and -1..1 for Y.
                                    bg.bgoffsetx = (float)rand.NextDouble();
                                    bg.bgoffsety = (float)rand.NextDouble();
                                    bg.bgeffectx1 = (float)(rand.NextDouble() - 0.5) * 1;
                                    bg.bgeffecty1 = (float)(rand.NextDouble() - 0.5) * 2;
                                    bg.bgoffsetx2 = (float)rand.NextDouble();
                                    bg.bgoffsety2 = (float)rand.NextDouble();
                                    bg.bgeffectx2 = (float)(rand.NextDouble() - 0.5) * 1;
                                    bg.bgeffecty2 = (float)(rand.NextDouble() - 0.5) * 2;
                                }
                                else if (editmenu == 16) { editpage = 9; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 17)
                                {
                                    Sound.Play("menuselect");
                                    RandomizeParticles();
                                    // Row 17 randomises the particles and runs 8 * 15 = 120
                                    // background updates.
                                    for (int i = 0; i < 8 * 15; i++) UpdateBackgrounds(false);
                                }
                                else if (editmenu == 19) { editpage = 10; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 20) { editpage = 11; editmenu = 0; input.DisableInputForFrames(2); }
                                else if (editmenu == 21)
                                {
                                    Sound.Play("menuselect");
                                    // Row 21 reseeds the midground with a seed from 0 to 65534.
                                    SetMidground(bg.midgroundtype, rand.Next(0, 65535));
                                    midgroundgraphicpercent = 0;
                                }
                                else if (editmenu == visualoptions2.Length - 1 && !settinghardbg) { editpage = 13; editmenu = numterraintypes; }
                            }
                            // Back returns to the hard-mode page's last row when editing the hard
                            // background, and otherwise to main row 1. Right click is disabled so
                            // the same click is not acted on by the pause toggle below.
                            if (input.Back() == input.push || input.RightClick(this) == input.push)
                            {
                                input.DisableRightClick(this);
                                if (settinghardbg)
                                {
                                    editpage = 14;
                                    editmenu = hardoptionstrings.GetLength(0) - 1;
                                }
                                else
                                {
                                    editpage = 0;
                                    editmenu = 1;
                                }
                                editnoinput = true;
                            }
                        }
                        else if (editpage == 2)
                        {
                            UpdateEditMenu("Exit");
                            // The confirm page reads input only when it was not entered on this
                            // frame. Row 0 leaves edit mode; row 1 or Back returns to the Save
                            // row.
                            if (!editnoinput)
                            {
                                if (input.Down() == input.push)
                                {
                                    if (editmenu == 0) Sound.Play("menumove");
                                    editmenu = 1;
                                }
                                if (input.Up() == input.push)
                                {
                                    if (editmenu == 1) Sound.Play("menumove");
                                    editmenu = 0;
                                }
                                if (input.Select() == input.push)
                                {
                                    if (editmenu == 0) EndEditMode();
                                    else
                                    {
                                        editpage = 0;
                                        editmenu = editoptionslength[(int)edittype] + 2;
                                    }
                                }
                                if (input.Back() == input.push)
                                {
                                    editpage = 0;
                                    editmenu = editoptionslength[(int)edittype] + 2;
                                }
                            }
                            // Cleared so the page takes input from the next frame on.
                            editnoinput = false;
                        }
                        else if (editpage == 3)
                        {
                            UpdateEditMenu("MetalBlock");
                            if (!editnoinput)
                            {
                                if (input.Down() == input.push)
                                {
                                    if (editmenu == 0) Sound.Play("menumove");
                                    editmenu = 1;
                                }
                                if (input.Up() == input.push)
                                {
                                    if (editmenu == 1) Sound.Play("menumove");
                                    editmenu = 0;
                                }
                                // Select picks metal block subtype 0 or 1, returns to row 1 and
                                // unpauses. Back goes back without changing the subtype.
                                if (input.Select() == input.push)
                                {
                                    if (editmenu == 0)
                                    {
                                        featuresubtype = 0;
                                        editpage = 0;
                                        editmenu = 1;
                                        editpaused = false;
                                        Sound.Play("unpause");
                                    }
                                    else
                                    {
                                        featuresubtype = 1;
                                        editpage = 0;
                                        editmenu = 1;
                                        editpaused = false;
                                        Sound.Play("unpause");
                                    }
                                }
                                if (input.Back() == input.push || input.RightClickShort(this))
                                {
                                    editpage = 0;
                                    editmenu = 1;
                                    Sound.Play("menuselect");
                                }
                            }
                            editnoinput = false;
                        }
                        else if (editpage == 4)
                        {
                            UpdateEditMenu("TestSelect");
                            if (!editnoinput)
                            {
                                // Rows 0 to 3 test with character 0 or 1, on normal or hard
                                // (nextdifficulty). Row 4 and Back return to the Test row.
                                int maxOption = 4;
                                if (input.Down() == input.push && editmenu < maxOption)
                                {
                                    Sound.Play("menumove");
                                    editmenu++;
                                }
                                if (input.Up() == input.push && editmenu > 0)
                                {
                                    Sound.Play("menumove");
                                    editmenu--;
                                }
                                if (input.Select() == input.push)
                                {
                                    if (editmenu == 0)
                                    {
                                        currentCharacter = 0;
                                        nextdifficulty = false;
                                        TestLevel();
                                    }
                                    else if (editmenu == 1)
                                    {
                                        currentCharacter = 1;
                                        nextdifficulty = false;
                                        TestLevel();
                                    }
                                    else if (editmenu == 2)
                                    {
                                        currentCharacter = 0;
                                        nextdifficulty = true;
                                        TestLevel();
                                    }
                                    else if (editmenu == 3)
                                    {
                                        currentCharacter = 1;
                                        nextdifficulty = true;
                                        TestLevel();
                                    }
                                    else
                                    {
                                        editpage = 0;
                                        editmenu = editoptionslength[(int)edittype] + 3;
                                    }
                                }
                                if (input.Back() == input.push || input.RightClickShort(this))
                                {
                                    editpage = 0;
                                    editmenu = editoptionslength[(int)edittype] + 3;
                                    Sound.Play("menuselect");
                                }
                            }
                            editnoinput = false;
                        }
                        else if (editpage == 99)
                        {
                            UpdateEditMenu("PlatformType");
                            if (!editnoinput)
                            {
                                if (input.Down() == input.push && editmenu < 2)
                                {
                                    Sound.Play("menumove");
                                    editmenu++;
                                }
                                if (input.Up() == input.push && editmenu > 0)
                                {
                                    Sound.Play("menumove");
                                    editmenu--;
                                }
                                // Platform subtype 0 to 2 is taken from the row, and the page
                                // returns to row 5.
                                if (input.Select() == input.push)
                                {
                                    featuresubtype = editmenu;
                                    editpage = 0;
                                    editmenu = 5;
                                    editpaused = false;
                                    Sound.Play("unpause");
                                }
                                if (input.Back() == input.push || input.RightClickShort(this))
                                {
                                    editpage = 0;
                                    editmenu = 1;
                                    Sound.Play("menuselect");
                                }
                            }
                            editnoinput = false;
                        }
                        else if (editpage == 100)
                        {
                            // Goals: target score 0..25000 in steps of 50, target time 0..300 in
                            // steps of 5, target damage 0..100 in steps of 5. Arrows work even on
                            // the first frame; only closing waits for editnoinput. Closing returns
                            // to Info row 4.
                            UpdateEditMenu("Goals");
                            if (input.Down() == input.push && editmenu < 2) editmenu++;
                            if (input.Up() == input.push && editmenu > 0) editmenu--;
                            if (editmenu == 0)
                            {
                                if (input.LeftRepeat()) targetscore -= 50;
                                if (input.RightRepeat()) targetscore += 50;
                                targetscore = (int)MathHelper.Clamp(targetscore, 0, 25000);
                            }
                            if (editmenu == 1)
                            {
                                if (input.LeftRepeat()) targettime -= 5;
                                if (input.RightRepeat()) targettime += 5;
                                targettime = (int)MathHelper.Clamp(targettime, 0, 300);
                            }
                            if (editmenu == 2)
                            {
                                if (input.LeftRepeat()) targetdamage -= 5;
                                if (input.RightRepeat()) targetdamage += 5;
                                targetdamage = (int)MathHelper.Clamp(targetdamage, 0, 100);
                            }
                            if ((input.Select() == input.push || input.Back() == input.push || input.EditMenu() == input.push || input.RightClickShort(this)) && !editnoinput)
                            {
                                editnoinput = true;
                                editpage = 0;
                                editmenu = 4;
                            }
                        }
                        else if (editpage == 12)
                        {
                            UpdateEditMenu("PortalBlock");
                            if (!editnoinput)
                            {
                                if (input.Down() == input.push && editmenu < 3)
                                {
                                    Sound.Play("menumove");
                                    editmenu++;
                                }
                                if (input.Up() == input.push && editmenu > 0)
                                {
                                    Sound.Play("menumove");
                                    editmenu--;
                                }
                                // Select sets portal subtype 0 to 3 and returns to row 1, while
                                // Back returns to row 6.
                                if (input.Select() == input.push)
                                {
                                    featuresubtype = editmenu;
                                    editpage = 0;
                                    editmenu = 1;
                                    editpaused = false;
                                    Sound.Play("unpause");
                                }
                                if (input.Back() == input.push || input.RightClickShort(this))
                                {
                                    editpage = 0;
                                    editmenu = 6;
                                    Sound.Play("menuselect");
                                }
                            }
                            editnoinput = false;
                        }
                        else if (editpage == 13)
                        {
                            UpdateEditMenu("Randomize");
                            if (!editnoinput)
                            {
                                // Rows 0..numterraintypes - 1 are TerrainType values, and the last
                                // row returns to the visuals page.
                                int change = 0;
                                if (input.Down() == input.push) change = 1;
                                if (input.Up() == input.push) change = -1;
                                if (change != 0)
                                {
                                    Sound.Play("menumove");
                                    editmenu += change;
                                    editmenu = (editmenu + numterraintypes + 1) % (numterraintypes + 1);
                                }
                                if (input.Select() == input.push)
                                {
                                    if (editmenu == numterraintypes)
                                    {
                                        editpage = 1;
                                        editmenu = visualoptions2.Length - 1;
                                        Sound.Play("menuselect");
                                        for (int i = 0; i < visualoptions.Length; i++)
                                            UpdateVisualMenu(editpage, i);
                                    }
                                    else
                                    {
                                        silhouettepercent = 0;
                                        Sound.Play("menuselect");
                                        // The weather list is saved and put back after a
                                        // non-random theme.
                                        List<WeatherInstance> weathersave = weather;
                                        terrainType = (TerrainType)editmenu;
                                        if (terrainType == TerrainType.Random)
                                        {
                                            // The Random theme picks a background: 50% Normal, 25%
                                            // Sky, 15% Demon, 10% Shadow. A CaveDark foreground
                                            // becomes Cave with Dark lighting. There is a 50%
                                            // chance of a random foreground colour and a 25%
                                            // chance of a non-None decoration.
                                            int r0 = rand.Next(0, 100);
                                            if (r0 < 50) bg.backgroundType = BackgroundType.Normal;
                                            else if (r0 < 75) bg.backgroundType = BackgroundType.Sky;
                                            else if (r0 < 90) bg.backgroundType = BackgroundType.Demon;
                                            else bg.backgroundType = BackgroundType.Shadow;
                                            RandomizeTheme(bg, bg.backgroundType);
                                            bg.fgtype = (ForegroundType)rand.Next(0, Enum.GetValues(typeof(ForegroundType)).Length);
                                            if (bg.fgtype == ForegroundType.CaveDark)
                                            {
                                                bg.fgtype = ForegroundType.Cave;
                                                bg.lightingtype = LightingType.Dark;
                                            }
                                            if (rand.Next(0, 2) == 0)
                                                bg.fgtypecolor = rand.Next(0, GetMaxFGColor());
                                            if (rand.Next(0, 4) == 0)
                                                bg.decorationtype = (DecorationType)rand.Next(1, Enum.GetValues(typeof(DecorationType)).Length);
                                            else bg.decorationtype = DecorationType.None;

                                            // Rolls under 25 force a Double curve, and an
                                            // independent one-in-four roll picks any curve.
                                            if (r0 < 25) bg.bgcurve = BackgroundCurveType.Double;
                                            if (rand.Next(0, 4) == 0)
                                                bg.bgcurve = (BackgroundCurveType)rand.Next(0, Enum.GetNames(typeof(BackgroundCurveType)).Length);

                                            // Midground roll: 10% HexagonTwoColor, 10% Pillar, 5%
                                            // BrickOneColor, 5% BrickTwoColor and 70% None, each
                                            // with a random seed.
                                            int r = rand.Next(0, 100);
                                            if (r < 5)
                                                SetMidground(MidgroundType.HexagonTwoColor, rand.Next(0, 65535));
                                            else if (r < 10)
                                                SetMidground(MidgroundType.HexagonTwoColor, rand.Next(0, 65535));
                                            else if (r < 20)
                                                SetMidground(MidgroundType.Pillar, rand.Next(0, 65535));
                                            else if (r < 25)
                                                SetMidground(MidgroundType.BrickOneColor, rand.Next(0, 65535));
                                            else if (r < 30)
                                                SetMidground(MidgroundType.BrickTwoColor, rand.Next(0, 65535));
                                            else SetMidground(MidgroundType.None, rand.Next(0, 65535));

                                            // Lava colour 1 has a one-in-four chance. Water colour
                                            // 1 has a 50% chance, and a later one-in-eight roll
                                            // sets colour 2.
                                            if (rand.Next(0, 4) == 0) bg.lavacolor = 1;
                                            if (rand.Next(0, 2) == 0) bg.watercolor = 1;
                                            if (rand.Next(0, 8) == 0) bg.watercolor = 2;
                                            nextgroundtexnum = GetGroundType(rand.Next(0, 10), nextTerrainType);
                                        }
                                        else
                                        {
                                            RandomizeTheme(bg, BackgroundType.Normal);
                                            bg.groundtexnum = GetGroundType(rand.Next(0, 10), terrainType);
                                            weather = weathersave;
                                        }
                                        // Afterwards terrainType is reset to Normal, the terrain
                                        // fade restarts and any custom hard background is dropped.
                                        terrainType = TerrainType.Normal;
                                        terrainfadepercent = 0;
                                        SetBackgroundTex();
                                        PlaceDecorationTiles(false, bg.decorationtype, true, 0);
                                        customhardbg = false;
                                        hardbg = null;
                                        for (int i = 0; i < visualoptions.Length; i++)
                                            UpdateVisualMenu(editpage, i);
                                    }
                                }
                                if (input.Back() == input.push)
                                {
                                    editpage = 1;
                                    editmenu = visualoptions2.Length - 1;
                                    Sound.Play("menuselect");
                                }
                            }
                            editnoinput = false;
                        }
                        else if (editpage == 14)
                        {
                            UpdateEditMenu("HardModeG");
                            if (!editnoinput)
                            {
                                // Hard-mode options wrap over the rows of hardoptionstrings. Back
                                // returns to row 5 on the Terrain tab and to row 6 otherwise.
                                if (input.DownRepeat()) { editmenu++; Sound.Play("menumove"); }
                                if (input.UpRepeat()) { editmenu--; Sound.Play("menumove"); }
                                editmenu = (editmenu + hardoptionstrings.GetLength(0)) % hardoptionstrings.GetLength(0);
                                UpdateHardModeMenu(input);
                                if (input.Back() == input.push || input.RightClickShort(this))
                                {
                                    editpage = 0;
                                    if (edittype == EditType.Terrain) editmenu = 5;
                                    else editmenu = 6;
                                    ExitHardModeMenu();
                                    Sound.Play("menuselect");
                                    editnoinput = true;
                                }
                            }
                        }
                        else if (editpage == 101)
                        {
                            UpdateEditMenu("Weapons");
                            UpdateWeaponMenu();
                        }
                        else if (editpage == 102)
                        {
                            UpdateEditMenu("AltF4");
                            if (!editnoinput)
                            {
                                if (input.Down() == input.push)
                                {
                                    if (editmenu == 0) Sound.Play("menumove");
                                    editmenu = 1;
                                }
                                if (input.Up() == input.push)
                                {
                                    if (editmenu == 1) Sound.Play("menumove");
                                    editmenu = 0;
                                }
                                if (input.Select() == input.push)
                                {
                                    if (editmenu == 0)
                                    {
                                        // Quit confirmation: editmode is false only during the
                                        // ExitGame call and is set back right after it.
                                        editmode = false;
                                        ExitGame();
                                        editmode = true;
                                    }
                                    else
                                    {
                                        editpaused = false;
                                        editnoinput = true;
                                    }
                                }
                                if (input.Back() == input.push)
                                {
                                    editpaused = false;
                                    editnoinput = true;
                                }
                            }
                        }
                        else if (editpage > 4)
                        {
                            UpdateEditMenu("Colors");
                            Color c;
                            // Colour pages 5 to 11 edit one background colour each. bgcolor1 is
                            // multiplied by 4 for editing and divided by 4 when stored, so a
                            // stored 32 shows as 128, or "R: 8".
                            if (editpage == 5) c = bg.circuitcolor;
                            else if (editpage == 6) c = bg.circuitcolor2;
                            else if (editpage == 7) c = bg.bgcolor2;
                            else if (editpage == 8) { c = bg.bgcolor1; c.R *= 4; c.G *= 4; c.B *= 4; }
                            else if (editpage == 9) c = bg.particlecolor;
                            else if (editpage == 10) c = bg.mgcolor1;
                            else if (editpage == 11) c = bg.mgcolor2;
                            else c = Color.White;

                            if (input.Down() == input.push) { editmenu++; Sound.Play("menumove"); }
                            if (input.Up() == input.push) { editmenu--; Sound.Play("menumove"); }
                            editmenu = (editmenu + 3) % 3;

                            int add = 0;
                            if (input.Right() == input.push) add++;
                            if (input.Left() == input.push) add--;
                            // The byte cast makes -16 into 240, so stepping down wraps modulo 256,
                            // and 240 + 16 wraps to 0. Each channel is then rounded down to a
                            // multiple of 16, so a loaded 100 becomes 96.
                            if (editmenu == 0) c.R += (byte)(add * 16);
                            if (editmenu == 1) c.G += (byte)(add * 16);
                            if (editmenu == 2) c.B += (byte)(add * 16);

                            while (c.R % 16 != 0) c.R--;
                            while (c.G % 16 != 0) c.G--;
                            while (c.B % 16 != 0) c.B--;

                            // Displayed as a level from 0 to 15.
                            visualoptions2[0] = "R: " + c.R / 16;
                            visualoptions2[1] = "G: " + c.G / 16;
                            visualoptions2[2] = "B: " + c.B / 16;

                            if (editpage == 5) bg.circuitcolor = c;
                            else if (editpage == 6) bg.circuitcolor2 = c;
                            else if (editpage == 7) bg.bgcolor2 = c;
                            else if (editpage == 8) { c.R /= 4; c.G /= 4; c.B /= 4; bg.bgcolor1 = c; }
                            else if (editpage == 9) bg.particlecolor = c;
                            else if (editpage == 10) bg.mgcolor1 = c;
                            else if (editpage == 11) bg.mgcolor2 = c;

                            // Select, Back or right click returns to the visuals page at the
                            // remembered row.
                            if (editnoinput == false)
                            {
                                if (input.Select() == input.push || input.Back() == input.push || input.RightClick(this) == input.push)
                                {
                                    input.DisableRightClick(this);
                                    editpage = 1;
                                    editmenu = editmenulast;
                                    for (int i = 0; i < visualoptions.Length; i++)
                                        UpdateVisualMenu(editpage, i);
                                }
                            }
                            editnoinput = false;
                        }
                    }
                }

                UpdateCursorTrails();

                // Pause toggles on an EditMenu or Drop press, or on Back or right click while
                // paused. Unpausing from a menu happens only on main page 0, outside Info and
                // Weather, and when editnoinput is clear. Nothing toggles while the picker is
                // open, during a grab or in the hard-mode view.
                if (input.EditMenu() == input.push || input.Drop() == input.push || ((input.Back() == input.push || input.RightClick(this) == input.push) && editpaused))
                    if (!editpaused || (editpaused && edittype != EditType.Info && edittype != EditType.Weather && editpage == 0 && editnoinput == false))
                        if (!enemyselectmenuopen && !editgrabbing && !edithardview)
                        {
                            input.DisableRightClick(this);
                            Sound.MusicPlay(0, 3, 0, true, 120);
                            editpaused = !editpaused;
                            if (editpaused) Sound.Play("pause");
                            else Sound.Play("unpause");
                            savemessagetime = 0;
                            editpage = 0;
                            editmenu = 0;
                            saved = false;
                            placeplayerspawn = false;
                            // Toggling drops any unfinished polygon and the metal-block lock, and
                            // resets the page, row and saved flag.
                            editterrainpolygon.Clear();
                            metalblocklocking = null;
                        }
                // editnoinput never lasts past the end of the frame in which it was set.
                editnoinput = false;

                // In the editor the player object sits at the raw cursor.
                player.position = editpos;
                player.spawnanimationtime = 5;
                // The preview enemy is rebuilt each frame. While the picker is open it uses the
                // picker's highlight and version; otherwise it uses the chosen type, version,
                // upgrade option 5 and shadowmetal when option 3 is 2.
                if (enemyselectmenuopen)
                {
                    Enemy.nextversion = enemyselectmenu2;
                    int enemySelectSorted = EnemySelectMenuGetSortedFromUnsorted(enemyselectmenu);
                    if (enemySelectSorted >= 0)
                        currentlyselected = Enemy.SpawnAuto(enemytypes[enemySelectSorted], enemysubtypes[enemySelectSorted], 0, Vector2.Zero, true);
                }
                else
                {
                    Enemy.nextversion = enemyselectversion;
                    Enemy.nextupgrade = editmenuoptions[5];
                    currentlyselected = Enemy.SpawnAuto(enemytypes[editmenuoptions[0]], enemysubtypes[editmenuoptions[0]], 0, Vector2.Zero, true);
                    currentlyselected.shadowmetal = editmenuoptions[3] == 2;
                }

                if (!enemyselectmenuopen)
                {
                    // Option 4 is applied only outside the picker.
                    currentlyselected.SetOptionNum(editmenuoptions[4]);
                }
                // The flags donothing and deleteimmediately are set on the preview. The editor
                // reads it for its weapon list and option strings.
                currentlyselected.donothing = true;
                currentlyselected.deleteimmediately = true;

                UpdateKonthetProtectings();
            }
            // The error message timer counts down in both play and edit mode.
            if (errormessagetime > 0) errormessagetime--;
        }
    }
}
