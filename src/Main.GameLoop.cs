/*
 * Advances the game by one frame. It first chooses how input is read and updates cutscenes. It
 * then eases the terrain and midground fades, runs the player (several times or not at all under a
 * timeshift) and handles weapon-combo rerolls, emptied weapons and dropping. After that it scrolls
 * and generates terrain, and updates shots, particles, enemies and items. It finishes with the
 * boss name bars, water bubbles, rain, colour inversion, background swaps, water waves, boss
 * warnings and the pause menu. Every step reads and writes shared fields of Main along with the
 * player, input, font and bg objects. The order matters: input is initialised before anything
 * reads it, and the player is updated before shots and enemies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;

namespace kitty
{
    public partial class Main : Game
    {
        //the game's main logic is here, so it must be very big
        void GameLoop(GameTime gameTime)
        {
            // Input mode is re-chosen every frame. Debug mode reads live input without recording,
            // a replay reads recorded input back, and every other case records input as it is
            // read.
            if (gamemode == GameMode.Debug)
                input.Init(this, Input.InputType.Normal, rand);
            else
            if (input.isReplay)
                input.Init(this, Input.InputType.ReadFromReplay, rand);
            else
                input.Init(this, Input.InputType.SaveToReplay, rand);

            // Focus points are cleared at the start of every frame, so only points registered
            // during this frame's updates steer the camera.
            camerafocuspoints.Clear();

            // Fresh hitbox lists are created only while hitbox display is on; otherwise the
            // previous lists are left as they are.
            if (displayhitboxes)
            {
                hitboxes = new List<Vector4>();
                hitboxesrect = new List<Rectangle>();
            }

            // This is combined with the check after the cutscene update. regularpause ends up true
            // only when the player had no control before UpdateCutscenes and has control after it,
            // so player.Update is skipped on the frame a cutscene hands control back.
            bool regularpause = !player.control;

            Cutscene.UpdateCutscenes(input, font);

            if (!player.control)
                regularpause = false;
            
            // Shadow clone trails survive only during enemy cutscenes; at all other times they are
            // emptied every frame.
            if (!inEnemyCutscene)
            {
                if (player.shadowclones != null)
                    player.shadowclones.Clear();
                if (player.shadowcloneopacity != null)
                    player.shadowcloneopacity.Clear();
                if (player.shadowcloneframe != null)
                    player.shadowcloneframe.Clear();
            }

            // The value wraps within [0, 1) and completes one cycle every 200 frames.
            screeneffectscroll += .005f;
            if (screeneffectscroll >= 1)
                screeneffectscroll -= 1;

            // The fade eases toward 1 by 1/20 of the remaining distance, clamped to [.001, .02].
            // At 0 the raw step .05 clamps to .02; at .9 the step is .005; at .99 the raw .0005
            // clamps to .001. Edit mode applies the step twice per frame.
            if (terrainfadepercent < 1)
            {
                float adjustment = (1 - terrainfadepercent) / 20;
                adjustment = MathHelper.Clamp(adjustment, .001f, .02f); //based on above AND how slow the game is (lower the number, the slower
                terrainfadepercent += adjustment;
                if (editmode)
                    terrainfadepercent += adjustment; //note: this must be the same as below
                if (terrainfadepercent > 1)
                    terrainfadepercent = 1;
            }
            // This uses the same easing as the terrain fade above, so the midground and terrain
            // fade at matching rates.
            if (midgroundgraphicpercent < 1)
            {
                float adjustment = (1 - midgroundgraphicpercent) / 20;
                adjustment = MathHelper.Clamp(adjustment, .001f, .02f); //based on above AND how slow the game is (lower the number, the slower
                midgroundgraphicpercent += adjustment;
                if (editmode)
                    midgroundgraphicpercent += adjustment; //note: this must be the same as below
                if (midgroundgraphicpercent > 1)
                    midgroundgraphicpercent = 1;
            }
            // A negative fade clears randomizationfinished. The block below then rerolls the theme
            // while the fade is non-negative and that flag is still false, outside missions
            // (except in the database) and outside training.
            if (terrainfadepercent < 0)
                randomizationfinished = false;
            if (terrainfadepercent >= 0 && (gamemode != GameMode.Mission || inDatabase) && !training && !randomizationfinished)
            {
                // The terrain type queued in nextTerrainType becomes current only here, at the
                // same moment the theme is rerolled.
                terrainType = nextTerrainType;

                if (!inDatabase)
                    AdvanceWeather();

                RandomizeTheme(bg, BackgroundType.Normal);
                
                // In the database, half the time the background curve is rerolled uniformly over
                // the names of BackgroundCurveType, which treats the enum values as running
                // 0..n-1.
                if (inDatabase)
                    if (rand.Next(0, 2) == 0)
                        bg.bgcurve = (BackgroundCurveType)rand.Next(0, Enum.GetNames(typeof(BackgroundCurveType)).Length);
            }

            // The big transition advances every frame, whether or not a cutscene is running.
            UpdateBigTransition();

            // Player logic runs outside enemy cutscenes, or during one whose master is a Maszylg;
            // edit mode skips it entirely.
            if (!inEnemyCutscene || CutsceneMaster is Maszylg)
            {
            if (!editmode)
            {
                // These display timers count down every frame without a floor, so they can go
                // negative.
                player.combotimer--;
                player.weapondisplaytime--;
                player.ammodisplaytime--;
                
                // This is a one-time spawn adjustment for a Savant: it is lifted 20 pixels with
                // vertical speed zeroed, and the flag stops it from repeating.
                if (player is Savant && !(player as Savant).spawnpositionadjusted && player.enemycontrolling == null && player.alive)
                {
                    player.position.Y -= 20;
                    player.yspeed = 0;
                    (player as Savant).spawnpositionadjusted = true;
                }
                // Once the spawn animation drops below 1, a Savant teleports in with a sound, a
                // particle and a SavantKick. The kick box is 100 by 160, centred horizontally on
                // position.X and vertically on the centre Y. Clearing spawnsound makes this fire
                // once.
                if (player is Savant && player.spawnanimationtime < 1 && player.spawnsound && player.enemycontrolling == null && player.alive)
                {
                    Sound.Play("teleport", .5f);
                    new Particle(player.positioncenter(), Vector2.Zero, 3, 0, 6, GetDistortionColor(-MathHelper.Pi / 2, .5f), Color.Black, 4, 80, Vector2.One, Vector2.One, 0, 7);
                    int kickhalfwidth = 50;
                    int kickhalfheight = 80;
                    new SavantKick(new Rectangle((int)player.position.X - kickhalfwidth, (int)player.positioncenter().Y - kickhalfheight, kickhalfwidth * 2, kickhalfheight * 2), false, 20, false);
                    player.spawnsound = false;
                }
                // Boki plays only the teleport sound, and at a later point in the countdown (.7
                // instead of 1).
                if (player is Boki && player.spawnanimationtime < .7f && player.spawnsound && player.enemycontrolling == null && player.alive)
                {
                    Sound.Play("teleport", .5f);
                    player.spawnsound = false;
                }
                // The spawn countdown runs at .04 per frame, but only once there is no mission
                // start screen or it has finished.
                if (missionStartScreen == null || missionStartScreen.IsDone())
                    player.spawnanimationtime -= .04f;
                // The main player update starts once the countdown reaches .02. Later in this
                // block spawnanimationtime is forced to 0, so the update keeps running on every
                // following frame.
                if (!player.alive)
                    player.PlayDeathAnimation();
                else if (player.spawnanimationtime <= .02f)
                {
                    bool speedchange = false;

                    player.TryAddCape(false);

                    // When the timeshift slows the player (speed below 1), terrain collision runs
                    // once here, outside the loop. At speed 1 or more it runs inside every pass of
                    // the loop instead. speedchange ends up holding the value from the last call
                    // made.
                    if (Main.GetSpeedInTimeshift(player.positioncenter(), false, out speedchange) < 1)
                    {
                        //player terrain collision
                        player.PlayerTerrainCollision();

                        if (player.ridingtime > 0)
                            player.ongroundlastframe = true;
                    }

                    // The loop count is how many times the player updates this frame. It can be 0,
                    // in which case the player is frozen and the key restore further down takes
                    // over.
                    for (int i = 0; i < Main.GetLoopsInTimeshift(player.positioncenter(), false); i++)
                    {
                        // Before each pass after the first, the previous-key arrays are made equal
                        // to the current ones. Comparisons between the two then see no change
                        // during the extra passes.
                        if (i > 0)
                        {
                            for (int inp = 0; inp < 11; inp++)
                            {
                                input.prevkeyspressed[inp] = input.keyspressed[inp];
                            }
                            for (int j = 0; j < input.shotkeyspressed.Length; j++)
                            {
                                input.prevshotkeyspressed[j] = input.shotkeyspressed[j];
                            }
                        }

                        if (Main.GetSpeedInTimeshift(player.positioncenter(), false, out speedchange) >= 1)
                        {
                            //player terrain collision
                            player.PlayerTerrainCollision();
                        }

                        //player algorithm
                        if (!regularpause)
                            player.Update();

                        // While riding, ongroundlastframe is forced true after each update.
                        if (player.ridingtime > 0)
                            player.ongroundlastframe = true;

                        if (player.flamefg != null && player.flamefg.texture == Main.whitepixel)
                        {
                            player.flamefg.texture = this.enemytexture[40];
                            player.flamebg.texture = this.enemytexture[40];
                        }
                    }

                    // Moving upward ends riding at once; otherwise ridingtime counts down by one
                    // per frame.
                    if (player.yspeed < 0)
                        player.ridingtime = 0;
                    else if (player.ridingtime > 0)
                        player.ridingtime--;
                    
                    // A timeshift speed change rerolls the displayed combo, unless a reroll from
                    // the last few frames is still running (weaponrandomtime 3 or more). This is
                    // rejection sampling: each slot with ammo draws 0-9 and empty slots get -1. A
                    // draw is retried if two armed slots match, or if a Boki rolls 0, 2 and 6
                    // together. For example, rolls of 4, 4, 7 are retried, while -1, -1, 5 is
                    // accepted.
                    if (speedchange)
                    {
                        if (player.weaponrandomtime < 3)
                        {
                            bool invalid = true;
                            while (invalid)
                            {
                                invalid = false;

                                player.weaponrandomtime = 6; //this is a weird formula. what we want is to freeze frame after 5, and stay that way for 3 shifts. this is a wonky way to accomplish that
                                //randomize combo tip, unless we're already randomizing the combo tip since the previous duration (so it doesn't change halfway through)
                                for (int i = 0; i < 3; i++)
                                {
                                    if (player.ammo[i] > 0)
                                        player.weaponrandom[i] = rand.Next(0, 10);
                                    else
                                        player.weaponrandom[i] = -1;
                                    //possible combos:
                                    //fire - single (0)
                                    //fire - tri (1)
                                    //fire - penta (2)
                                    //thunder - single (3)
                                    //thunder - tri (4)
                                    //thunder - penta (5)
                                    //isaac - single (6)
                                    //isaac - tri (7)
                                    //isaac - armor (8)
                                    //isaac - hexa (9)
                                }
                                if (player is Boki && player.weaponrandom.Contains(0) && player.weaponrandom.Contains(2) && player.weaponrandom.Contains(6))
                                    invalid = true; //boki can't show three shots of harpoon, throwingknife, or fire combos at a time
                                if (player.weaponrandom[0] == player.weaponrandom[1] && player.weaponrandom[0] != -1)
                                    invalid = true; //all random combinations must be different
                                if (player.weaponrandom[0] == player.weaponrandom[2] && player.weaponrandom[0] != -1)
                                    invalid = true;
                                if (player.weaponrandom[1] == player.weaponrandom[2] && player.weaponrandom[1] != -1)
                                    invalid = true;
                            }
                            // The name is built from the rolled values, then the combined ammo is
                            // recomputed and three random hues are chosen at saturation .7.
                            player.comboweaponname = GetComboName(player.weaponrandom, player is Savant); //this is ONLY for text
                            player.RecalculateCombinedShotAmmo();
                            player.color1 = HSV((float)rand.NextDouble(), .7f, 1, 1);
                            player.color2 = HSV((float)rand.NextDouble(), .7f, 1, 1);
                            player.color3 = HSV((float)rand.NextDouble(), .7f, 1, 1);
                        }
                        // Any speed change resets timesincemanashift, whether or not a reroll
                        // happened.
                        player.timesincemanashift = 0;
                    }
                    else if (player.weaponrandomtime > 0)
                    {
                        // On the first frame without a speed change, the rolled combo is dropped
                        // and the name reverts to the weapons actually held.
                        player.weaponrandomtime = 0;
                        player.comboweaponname = GetComboName(player.weapon, player is Savant);
                        player.RecalculateCombinedShotAmmo();
                    }

                    // With zero passes the player did not update. The current keys are overwritten
                    // with the previous frame's, so comparisons see no change while the player is
                    // frozen.
                    if (Main.GetLoopsInTimeshift(player.positioncenter(), false) == 0)
                    {
                        for (int inp = 0; inp < 11; inp++)
                        {
                            input.keyspressed[inp] = input.prevkeyspressed[inp];
                        }
                        for (int j = 0; j < input.shotkeyspressed.Length; j++)
                        {
                            input.shotkeyspressed[j] = input.prevshotkeyspressed[j];
                        }
                    }

                    player.spawnanimationtime = 0;
                }

                // Holding any evil weapon zeroes the superpower. Holding all three in a mission
                // refills HP to the maximum on every frame.
                if (player.GetNumEvilWeapons() > 0)
                {
                    if (player.GetNumEvilWeapons() == 3 && gamemode == GameMode.Mission)
                        player.hitpoints = player.GetMaxHP();
                    if (player.superpowerpercent > 0)
                        player.superpowerpercent = 0;
                }

                // Holy weapons follow the same rules as evil weapons.
                if (player.GetNumHolyWeapons() > 0)
                {
                    if (player.GetNumHolyWeapons() == 3 && gamemode == GameMode.Mission)
                        player.hitpoints = player.GetMaxHP();
                    if (player.superpowerpercent > 0)
                        player.superpowerpercent = 0;
                }

                // Superpower is cancelled while the player controls a FortressVirs or a
                // GigaDengrahx.
                if (player.superpowerpercent > 0 && player.enemycontrolling != null)
                {
                    if (player.enemycontrolling is FortressVirs || player.enemycontrolling is GigaDengrahx)
                        player.superpowerpercent = 0;
                }

                // This countdown works together with the threshold of 3 used in the reroll above:
                // a reroll sets the value to 6, and further rerolls are refused until it falls
                // below 3.
                if (player.weaponrandomtime > 0)
                    player.weaponrandomtime--;

                if (!editmode)
                {
                    player.PlayerGraphicsHandling();
                    // The player colour always follows the weapon and mod in the current slot.
                    player.SetPlayerColor(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);

                    if (player.rainbowtimer > 0)
                        player.rainbowtimer--;

                    //uncharge empty weapons, uncontrol to save on ammoless errors
                    for (int i = 0; i < 3; i++)
                    {
                        // A slot with no shots left but still armed is unarmed and its ammo
                        // zeroed. If no other slot is armed, the auto-switch loop leaves
                        // currentweapon on the emptied slot.
                        if (GetRemainingShots(i) <= 0 && player.weapon[i] >= 0)
                        {
                            player.SetPlayerWeapon(i, -1, 0);
                            player.ammo[i] = 0;

                            //automatically switch to non-empty weapon
                            if (input.AutoSwitch())
                            {
                                int fromslot = player.currentweapon;
                                // This scans (fromslot+2)%3 and then (fromslot+1)%3, and the last match
                                // wins. The next slot up is preferred. For example, with fromslot=0 and
                                // slots 1 and 2 both armed, slot 1 is picked.
                                for (int j = fromslot + 2; j > fromslot; j--)
                                {
                                    if (player.weapon[j % 3] >= 0)
                                        player.currentweapon = j % 3;
                                }
                            }
                        }
                    }
                    //debug: all weapons uncharged
                    if (player.animation == 45 && player.GetNumEvilWeapons() == 0 && player.weapon[player.currentweapon] == -1)
                        player.SetPlayerColor(15, player.weaponmod[player.currentweapon]);

                    int armedcount = 0;

                    for (int i = 0; i < 3; i++)
                    {
                        if (player.weapon[i] >= 0)
                            armedcount++;
                    }

                    //when the drop button is pressed, drop the current weapon
                    if (player.input != null)
                        if (player.input.Drop() == input.push && player.control && player.alive && player.enemycontrolling == null && !Cheats.Active(Cheat.KungFu))
                        {
                            int droptype = player.weapon[player.currentweapon]; //weapon type
                            if (gamemode == GameMode.Mission && (droptype == 19 || droptype == 20 || droptype == 21 || droptype == 26 || droptype == 27 || droptype == 28))
                            {
                            }
                            else if (droptype == 18 && (IsLevel(mission, "*arikan") || IsLevel(mission, "*arikan-s")))
                            {
                            }
                            else
                            {
                                // With the Drop pickup type, a pickup is tried first. PickUpItems
                                // runs only in that case, because && stops early, and the current
                                // weapon is dropped only if it returns false.
                                if (player.input.pickuptype == Input.PickupType.Drop && item.PickUpItems(3, true, input.AutoSwitch(), false))
                                    { }
                                else
                                {
                                    if (player.weapon[player.currentweapon] >= 0)
                                    {
                                        // The dropped pickup appears 10 pixels above the player
                                        // and carries the slot's type, ammo and mod; the slot is
                                        // then emptied.
                                        Items.WeaponPickup newitem = new Items.WeaponPickup(player.position + new Vector2(0, -10), player.weapon[player.currentweapon], player.ammo[player.currentweapon], true, player.weaponmod[player.currentweapon]);
                                        newitem.ammo = player.ammo[player.currentweapon];
                                        player.SetPlayerWeapon(player.currentweapon, -1, 0);
                                        player.ammo[player.currentweapon] = 0;
                                    }
                                }
                            }
                        }

                    // Because the scroll advances by 1 or 2 per frame, each pass over a multiple
                    // of 20 lands on residue 0 or 1 (leaving aside the wrap at playwidth). That
                    // snaps positionsquare back to the true position; between snaps it only moves
                    // with the camera.
                    if (backgroundscroll % 20 == 0 || backgroundscroll % 20 == 1)
                    {
                        player.positionsquare = player.position;
                    }
                    else
                    {
                        player.positionsquare = AddCameraMovement(player.positionsquare);
                    }
                }
            }
            }

            // A negative ground texture number means there is no terrain, so nothing is animated.
            // Otherwise the per-texture speed comes from the faster table in Shiny mode and the
            // slow table in other modes.
            if (bg.groundtexnum >= 0) //only animate if there is terrain there
            {
                if (GetGraphicMode() == GraphicMode.Shiny)
                    circuitanim += (byte)(groundanimspeeds[bg.groundtexnum]);
                else
                    circuitanim += (byte)(groundanimspeedsslow[bg.groundtexnum]);
            }
            // This second animation value wraps at 256 and advances .01 per frame, so a full cycle
            // takes 25600 frames.
            circuitanim2 += .01f;
            if (circuitanim2 >= 256)
                circuitanim2 -= 256;

            // The scroll step alternates 1 on even frames and 2 on odd frames, 1.5 columns per
            // frame on average. The same value drives terrain generation so new columns keep pace
            // with the scroll.
            int scrollingtile = 1 + (int)(totalframes % 2);
            backgroundscroll += scrollingtile;

            // Every fifth frame outside missions, decorations are placed at column (2*playwidth -
            // backgroundscroll + 5) % playwidth. The extra playwidth keeps the left side
            // non-negative, because C# % keeps the sign of the dividend. With a playwidth of 64
            // and a scroll of 10, the column is 123 % 64 = 59.
            if (totalframes % 5 == 0)
            {
                if (gamemode != GameMode.Mission)
                    PlaceDecorationTiles(false, bg.decorationtype, false, (playwidth - backgroundscroll + playwidth + 5) % playwidth);
            }

            if (generateterrain)
            {
                // In Endless mode generation waits for the start screen, and in every mode it
                // waits until more than 5 frames have passed.
                if (gamemode != GameMode.Endless || missionStartScreen.IsDone())
                {
                    if (totalframes > 5) //delay after starting a level
                    {
                        // The generator produces as many columns as were just scrolled. The
                        // matching columns, 1 or 2 past the scroll edge, are then queued for
                        // terrain map updates.
                        terraingen.Generate(GetScannerPos(), scrollingtile, rand);

                        if (scrollingtile > 1)
                        {
                            terrainmapupdatescolumns.Add((playwidth - backgroundscroll + playwidth + 1) % playwidth);
                            terrainmapupdatescolumns.Add((playwidth - backgroundscroll + playwidth + 2) % playwidth);
                        }
                        else
                            terrainmapupdatescolumns.Add((playwidth - backgroundscroll + playwidth + 1) % playwidth);

                        // Generation switches itself off once it is producing blank terrain and
                        // the blank timer has run out.
                        if (terraingen.generateblank && terraingen.generateblanktime <= 0)
                            generateterrain = false;
                    }
                }
            }

            // Theme updates pause during a big transition and while a mission or Endless start
            // screen is still showing.
            if (!bigtransitionactive)
                if (!((gamemode == GameMode.Mission || gamemode == GameMode.Endless) && !missionStartScreen.IsDone()))
                {
                    UpdateTheme();
                }
                
            // The scroll wraps into the range 1..playwidth; a value exactly equal to playwidth is
            // kept.
            if (backgroundscroll > playwidth)
                backgroundscroll -= playwidth;

            // Normal update order is shots, particles, enemies, then items; items are skipped
            // during a big transition.
            if (!inEnemyCutscene)
            {
                UpdatePlayerShots(false);
                UpdateParticles(true, false);
                UpdateEnemies();
                if (!bigtransitionactive)
                    item.Update();
            }
            else if (CutsceneMaster is Maszylg)
            {
                // During a Maszylg cutscene only shots and particles move. They update with
                // cameramove zeroed, and it is restored right after, while enemies and items stay
                // frozen.
                int prevcameramove = cameramove;
                cameramove = 0;
                
                UpdatePlayerShots(false);
                UpdateParticles(true, false);

                cameramove = prevcameramove;
            }

            if (gamemode == GameMode.Debug)
            {
                DebugKeys();
            }

            // Special tiles use the same gating as the theme update.
            if (!bigtransitionactive)
                if (!((gamemode == GameMode.Mission || gamemode == GameMode.Endless) && !missionStartScreen.IsDone()))
                    UpdateSpecialTiles();

            UpdateTerrainGraphics(false, false);

            font.UpdateStrings(0);
            font.UpdateStrings(3); //misc

            if (!loopvertically)
            {
                //faster camera catch-up
                int targety = cameray;
                // The camera square moves toward cameray by at most 5 pixels per frame; at 100
                // with a target of 112 it moves to 105.
                cameraysquare += (int)MathHelper.Clamp((float)(targety - cameraysquare), -5, 5);
            }
            else
            {
                // With vertical looping the camera drifts instead of tracking. Ground textures
                // whose index mod 8 is below 4 drift one way; the others drift the opposite way
                // and wrap by playheight at 0.
                if ((bg.groundtexnum % 8) < 4)
                {
                    cameraysquare++;
                }
                else
                {
                    cameraysquare--;
                    if (cameraysquare <= 0)
                        cameraysquare += playheight;
                }
            }

            // Partial damage decays linearly, from 1 to 0 in 120 frames, and is floored at 0.
            player.partialdamagepercent -= 1 / 120f;
            if (player.partialdamagepercent < 0)
                player.partialdamagepercent = 0;

            //loop the middleground
            bg.distortpos += bg.distortspeed;
            // Only negative distortion offsets are wrapped here, by one screen size on each axis.
            if (bg.distortpos.X < 0)
                bg.distortpos.X += screenwidth;
            if (bg.distortpos.Y < 0)
                bg.distortpos.Y += screenheight;
            

            if (!editmode)
                DrawShotBlurs(false);

            // Both frame counters advance after shot blurs are drawn, so every step above saw the
            // same totalframes parity and modulo results.
            frame++;
            totalframes++;

            weaponbar.Update(input);

            UpdateTerrainFade();

            UpdateBackgrounds(false);
            
            bool reloadhealthbar = false;
            // The two boss bar slots are reloaded together whenever either slot's enemy differs
            // from the one recorded last frame.
            for (int i = 0; i < 2; i++)
                if (Enemy.healthbardisplay[i] != Enemy.healthbardisplayold[i])
                    reloadhealthbar = true;
            for (int i = 0; i < 2; i++)
            {
                // A dead or missing enemy whose slot still has a record is set to null here. The
                // mismatch that causes is caught on the next frame's check, so the name is erased
                // one frame later.
                if (Enemy.healthbardisplay[i] == null || Enemy.healthbardisplay[i].dead)
                {
                    if (Enemy.healthbardisplayold[i] != null)
                    {
                        Enemy.healthbardisplay[i] = null; //now we can return to the correct display
                    }
                }

                if (reloadhealthbar)
                {
                    // The old name under id 2000+i is erased before any new name is drawn under
                    // the same id.
                    font.EraseStrings(0, 2000 + i, AppearEffect.SlotReel, .5f);
                    if (Enemy.healthbardisplay[i] != null)
                    {
                        //reload boss name
                        Color color1 = new Color(255, 255, 200);
                        Color color2 = new Color(200, 200, 255);
                        Enemy.healthbarname[i] = Enemy.healthbardisplay[i].name;
                        FontEffect effect = FontEffect.Boss;
                        //enable color switch
                        List<Color> colors = new List<Color>();
                        for (int j = 0; j < Enemy.healthbarname[i].Length; j++)
                        {
                            colors.Add(Color.Lerp(color1, color2, (float)j / Enemy.healthbarname[i].Length));
                        }
                        font.EnableColorSwitch(colors);
                        // In hard mode an Arikan name is first drawn in the Flame style. The
                        // colours then switch to all white and the effect to Highlight for the
                        // draw below.
                        if (Enemy.healthbardisplay[i] is ArikanS || Enemy.healthbardisplay[i] is ArikanD)
                        {
                            if (hardmode)
                            {
                                font.DrawStringCenter(0, 2000 + i, Font.AllColorSwitch(Enemy.healthbarname[i]), new Vector2(screenwidth / 2, screenheight - (20)), Color.White, 32, 24, AppearEffect.StretchVertical, 2, FontEffect.Flame);
                                //clear the color switch
                                colors.Clear();
                                for (int j = 0; j < Enemy.healthbarname[i].Length; j++)
                                {
                                    colors.Add(Color.White);
                                }
                                font.EnableColorSwitch(colors);
                                effect = FontEffect.Highlight;
                            }
                        }
                        int width = 32;
                        int height = 24;
                        // Slot 0 sits 20 pixels above the bottom of the screen and slot 1 sits 43
                        // pixels above it.
                        int ypos = 20 + i * 23;
                        bool flowing = true;
                        Color namecolor = Color.White;
                        // These bosses get 30 by 30 letters and a mirrored gradient: Math.Abs(1 -
                        // 2j/length) is 1 at both ends and 0 in the middle. For a 10-letter name,
                        // j=0 gives the full end colour, j=5 gives white and j=9 gives .8.
                        if (Enemy.healthbardisplay[i] is GigaDengrahx || Enemy.healthbardisplay[i] is FortressVirs || Enemy.healthbardisplay[i] is GigaDengrahxCrystal || Enemy.healthbardisplay[i] is FortressVirsCrystal)
                        {
                            width = 30;
                            height = 30;
                            colors.Clear();
                            Color fromcolor;
                            Color tocolor;
                            if (Enemy.healthbardisplay[i] is FortressVirs || Enemy.healthbardisplay[i] is FortressVirsCrystal)
                            {
                                fromcolor = Color.White;
                                tocolor = Color.Red;
                            }
                            else
                            {
                                fromcolor = Color.White;
                                tocolor = Color.Gray;
                            }
                            for (int j = 0; j < Enemy.healthbarname[i].Length; j++)
                            {
                                colors.Add(Color.Lerp(fromcolor, tocolor, Math.Abs(1 - (2 * (float)j / Enemy.healthbarname[i].Length))));
                            }
                            font.UseAltFont(1);

                        }
                        // Exgal and Aekros use plain, non-flowing names with larger outlined
                        // letters, their own alternate fonts and red or yellow text. An empty
                        // string is drawn under the id first.
                        if (Enemy.healthbardisplay[i] is Exgal)
                        {
                            width = 42;
                            height = 42;
                            ypos = 17;
                            effect = FontEffect.Outline;
                            flowing = false;
                            font.DrawStringCenter(0, 2000 + i, "", Vector2.Zero, Color.Black, 0, 0);
                            font.UseAltFont(2);
                            namecolor = Color.Red;
                        }
                        if (Enemy.healthbardisplay[i] is Aekros)
                        {
                            width = 40;
                            height = 40;
                            ypos = 17;
                            effect = FontEffect.Outline;
                            flowing = false;
                            font.DrawStringCenter(0, 2000 + i, "", Vector2.Zero, Color.Black, 0, 0);
                            font.UseAltFont(3);
                            namecolor = Color.Yellow;
                        }
                        // A slot with no previous enemy draws the name with 2 as the argument
                        // after the appear effect; replacing an existing name uses .5.
                        if (Enemy.healthbardisplayold[i] == null)
                            font.DrawStringCenter(0, 2000 + i, (flowing ? Font.AllColorSwitch(Enemy.healthbarname[i]) : Enemy.healthbarname[i]), new Vector2(screenwidth / 2, screenheight - (ypos)), namecolor, width, height, AppearEffect.StretchVertical, 2, effect);
                        else
                            font.DrawStringCenter(0, 2000 + i, (flowing ? Font.AllColorSwitch(Enemy.healthbarname[i]) : Enemy.healthbarname[i]), new Vector2(screenwidth / 2, screenheight - (ypos)), namecolor, width, height, AppearEffect.StretchVertical, .5f, effect);
                    }
                    // The record is updated only on a reload, which is what makes the next frame's
                    // mismatch check work.
                    Enemy.healthbardisplayold[i] = Enemy.healthbardisplay[i];
                }

                if (Enemy.healthbardisplay[i] != null)
                {
                    //then, set to the correct health bar
                    float desiredpercent = (float)Enemy.healthbardisplay[i].GetHP() / Enemy.healthbardisplay[i].GetMaxHP();
                    // The bar eases a quarter of the gap per frame: from .8 toward .4 it shows .7,
                    // then .625. On a reload below full health it snaps straight to the real
                    // value.
                    if (reloadhealthbar && desiredpercent < 1)
                        healthbarpercent[i] = desiredpercent;
                    else
                        healthbarpercent[i] += (desiredpercent - healthbarpercent[i]) / 4.0f;
                }
            }

            // Bubbles spawn with even odds per frame, at a random point on screen offset by
            // cameray. They appear only below the water surface, outside terrain, and after any
            // start screen is done.
            if (!waterIsLava)
                if (rand.Next(0, 2) == 0)
                    if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone())
                    {
                        //find a bubble under the water surface that isn't "out of bounds" (there's terrain there)
                        Vector2 pos = new Vector2(rand.Next(0, screenwidth), rand.Next(0, screenheight) + cameray);
                        if (IsUnderWater(pos))
                            if (!TerrainCheckCamera(pos))
                                new ParticleBubble(pos, 3, new Color(255, 255, 255, 100), brickheight);
                    }

            if (IsWeather(WeatherEffect.Rain) && !bigtransitionactive)
            {
                if (gamemode != GameMode.Endless && gamemode != GameMode.Mission || missionStartScreen.IsDone())
                {
                    //place raindrop above a randomly selected place just above the screen (preferrably at the top)
                    for (int i = 0; i < 3; i++)
                    {
                        // Each frame makes three attempts to place a raindrop, picking points
                        // across the screen area scaled by camerazoom.
                        Vector2 pos = new Vector2(rand.Next(0, (int)(screenwidth / camerazoom)), rand.Next(0, (int)(screenheight / camerazoom)) + cameray);
                        if (!TerrainCheckCamera(pos))
                        {
                            //drop until it hits terrain or goes too far (which means no terrain above the screen)
                            int stepsleft = 5;
                            // The drop falls in 10-pixel steps, at most 5 of them, about 50
                            // pixels. stepsleft above 0 afterwards means terrain was hit.
                            while (stepsleft > 0 && !TerrainCheckCamera(pos))
                            {
                                pos.Y += 10;
                                stepsleft--;
                            }
                            // Terrain is only counted as hit within the first four steps (40
                            // pixels); a hit on the fifth step leaves stepsleft at 0 and no drop
                            // is placed.
                            if (stepsleft > 0)
                            {
                                //raise until it doesnt hit terrain
                                stepsleft = 3;

                                // The raise undoes overshoot into terrain, 4 pixels per step. A
                                // drop is placed only if the point is clear after at most two
                                // raises; clearing on the third raise leaves stepsleft at 0.
                                while (stepsleft > 0 && TerrainCheckCamera(pos))
                                {
                                    pos.Y -= 4;
                                    stepsleft--;
                                }

                                if (stepsleft > 0)
                                    if (!IsUnderWater(pos))
                                    {
                                        //place raindrop
                                        Vector2 speed = new Vector2(RandUnit() * 2, (float)-rand.NextDouble() * 2 - 1);
                                        int life = 30;
                                        Particle particle = new Particle(pos, speed, 5, .08f, 0, Color.White, Color.Black, 0, life, Vector2.One, Vector2.One, 0);
                                        particle.acceleration.Y = .1f;
                                        // Shiny mode always draws the particle and Ugly mode never
                                        // does; any other mode keeps the constructor's setting.
                                        if (GetGraphicMode() == GraphicMode.Shiny)
                                            particle.draw = true;
                                        if (GetGraphicMode() == GraphicMode.Ugly)
                                            particle.draw = false;
                                    }
                            }
                        }
                    }

                    // Drops land on the player's head with a 1-in-15 chance per frame, only when
                    // the player is alive, unsquished, not in edit mode or the database, and not
                    // controlling an enemy.
                    if (player.alive && player.squishpercent == 0 && rand.Next(0, 15) == 0 && !editmode && !inDatabase && player.enemycontrolling == null)
                    {
                        //place drop randomly above player's head
                        int playertop = -75;
                        // Crouching lowers the head point from 75 to 55 pixels above the position;
                        // the horizontal offset is -20 to 19.
                        if (player.crouched == 1)
                            playertop = -55;
                        Vector2 pos = player.position + new Vector2(rand.Next(-20, 20), playertop);
                        Vector2 speed = new Vector2(RandUnit() * 2, (float)-rand.NextDouble() * 2 - 1);
                        int life = rand.Next(30, brickheight);
                        if (!IsUnderWater(pos))
                        {
                            Particle particle = new Particle(pos, speed, 5, .08f, 0, Color.White, Color.Black, 0, life, Vector2.One, Vector2.One, 0);
                            particle.acceleration.Y = .1f;
                            if (GetGraphicMode() == GraphicMode.Shiny)
                                particle.draw = true;
                            if (GetGraphicMode() == GraphicMode.Ugly)
                                particle.draw = false;
                        }
                    }
                }
            }

            // invertpercent moves by invertadd every frame. Only the low end is clamped: once it
            // drops below 0 it is set to 0 and the movement stops.
            if (invertadd != 0)
            {
                invertpercent += invertadd;

                if (invertpercent < 0)
                {
                    invertpercent = 0;
                    invertadd = 0; //reset to 0 so it doesn't do it again
                }
            }

            // This runs after the inversion step, so the cheat overrides it and holds inversion at
            // 1.
            if (Cheats.Active(Cheat.RainbowVision))
            {
                invertpercent = 1;
            }

            // A pending background change loads a level file under content/levels by briefly
            // pointing textfilepath at it. ReadTextFile must run first because SetMidground and
            // InitBackground use the bg values it loads. The path is then restored and the request
            // cleared so it runs once.
            if (backgroundtochangeto != "")
            {
                string oldtextfilepath = textfilepath;
                textfilepath = Content.RootDirectory + "\\levels\\" + backgroundtochangeto + ".txt";
                ReadTextFile(true);
                SetMidground(Main.bg.midgroundtype, Main.bg.midgroundseed);
                InitBackground(this.Content, false);
                textfilepath = oldtextfilepath;
                backgroundtochangeto = "";
            }
            
            // The two wave offsets scroll in opposite directions at 2 and 1.3 pixels per frame,
            // each wrapped within screenwidth.
            waterwave1 += 2;
            if (waterwave1 >= screenwidth)
                waterwave1 -= screenwidth;
            waterwave2 -= 1.30f;
            if (waterwave2 < 0)
                waterwave2 += screenwidth;

            // The warning's Update returns true when it has finished, and the object is then
            // released; the boss spawner below works the same way.
            if (bosswarning != null)
            if (bosswarning.Update(font))
            {
                bosswarning = null;
            }

            if (bossspawner != null)
            if (bossspawner.Update(font))
            {
                bossspawner = null;
            }
                
            // The weapon switch menu opens only when the player can switch and weaponswitchmenu is
            // 1.
            bool pausestart = input.Pause() == input.push;
            bool weaponswitch = (input.SwitchL() == input.push || input.SwitchR() == input.push);
            if (!player.CanSwitch())
                weaponswitch = false;
            if (input.weaponswitchmenu != 1)
                weaponswitch = false;

            // Outside missions and Endless the pause menu is always available. Inside them it
            // needs no edit mode and no database, plus a finished start screen or a replay.
            // Replays still never open it, and pausetimer must have run out.
            if ((gamemode != GameMode.Mission && gamemode != GameMode.Endless || (!editmode && !inDatabase && (missionStartScreen.IsDone() || input.isReplay))))
            {
                if (!input.isReplay)
                    if (pausestart || weaponswitch)
                        if (pausetimer <= 0)
                        {
                            if (player.alive)
                            {
                                pause.InitInGame();
                                paused = true;
                                pausetimer = 30;
                                pausepercent = 0;
                                pause.Init(Content, font, input, 0, 0);
                                scrollarrowl = 0;
                                scrollarrowr = 0;
                                // The weapon switch opens the pause menu with menux -1, the
                                // current slot selected, and an extra 1f argument to the pause
                                // sound.
                                if (weaponswitch)
                                {
                                    pause.menux = -1;
                                    pause.menuy = player.currentweapon;
                                    Sound.Play("pause", 1.0f, 1f);
                                }
                                else
                                {
                                    Sound.Play("pause", 1.0f);
                                }
                                    
                            }
                        }
            }

            if (giftracking)
            {
                // The GIF camera eases screenoffset toward the gap between the fixed point (400,
                // 390) and the player's on-screen position, by 1/damping per axis each frame.
                Vector2 weaponpos = new Vector2(player.position.X, player.position.Y - cameray); //weapon pos
                Vector2 displaycenter = new Vector2(400, 390); //center of display
                Vector2 offset = displaycenter - weaponpos; //pixel offset (relative to the active weapon on the ground)
                float xdamping = 5;
                float ydamping = 5;
                // In fixed frame windows the vertical damping rises to 300, nearly freezing
                // vertical tracking. In a later window the horizontal damping rises to 30.
                if (totalframes >= 415 && totalframes <= 415 + 60) //text 2 appears
                    ydamping = 300;
                if (totalframes >= 445 + 360 && totalframes <= 445 + 400) //text 3 appears
                    ydamping = 300;
                if (totalframes >= 445 + 360 && totalframes <= 445 + 400) //text 3 appears
                    ydamping = 300;
                if (totalframes >= 475 + 360 && totalframes <= 475 + 360 + 70) //raise back up for end of text
                    xdamping = 30;
                //interpolate to that position from the center of the screen
                screenoffset += (offset - screenoffset) / new Vector2(xdamping, ydamping);
                //cloud scrolling
                cloudscroll += mainmenuspeed * 2;
                cloudscroll2 += mainmenuspeed;
                // The two cloud layers wrap at 2048 and 8192, and the first scrolls at twice the
                // menu speed.
                while (cloudscroll >= 2048)
                    cloudscroll -= 2048;
                while (cloudscroll2 >= 8192)
                    cloudscroll2 -= 8192;
            }
        }
    }
}
