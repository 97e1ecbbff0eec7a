/*
 * Resets shared game state between rounds, sets up a new level, and runs the per-frame logic while
 * the game is paused. ClearLists empties the entity, particle, background, weather and effect
 * collections, zeroes many timers and camera values, and stops looping ambient sounds. GameInit
 * builds a level: it can reset the camera, picks two random enemy entries with positive rarity,
 * can regenerate terrain and theme, can create and spawn the player, resets water and HUD state,
 * and applies cheat-driven enemy control. PauseLoop animates the menu arrows, routes input to the
 * pause menu or the active submenu, acts on the screen code they return, and redraws the
 * description text when it changes. All three work through static fields of Main and of other game
 * types rather than through return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        #region ClearLists

        /// <summary>
        /// Most collections are replaced with new instances rather than cleared in place, so any
        /// other reference to an old list keeps its old contents; specialobjects and
        /// specialobjectsacid are the exception and are cleared in place. Content is used only to
        /// reload the enemyfx effect.
        /// </summary>
        public static void ClearLists(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            // The hixant flags are reset here and again further down; the minion shot id counter
            // restarts at zero.
            Enemy.hixantExists = false;
            Enemy.hixantSucking = false;
            Enemy.nextminionshotid = 0;
            Penguin.sawlaserpenguin = false;
            hixantdirection = 1;

            // A multiplier of 1 leaves item drop chances unscaled.
            dropchancemod = 1f;

            playershots = new List<PlayerShot>();
            particles = new List<Particle>();
            particlesunder = new List<Particle>();
            particlesdistort = new List<Particle>();
            particlescolor = new List<Particle>();
            particlesalpha = new List<Particle>();
            particlesalphaunder = new List<Particle>();
            particlesspecial = new List<ParticleSp>();
            particlesparts = new List<ParticlePart>();
            particleshockwave = new List<Particle>();
            particleswater = new List<Particle>();
            particle3d = new List<Particle3D>();

            // The background's foreground particles, shapes and lines are rebuilt empty along with
            // the enemy and shot lists.
            bg.fgparticles = new List<MenuParticle>();
            bg.fgshapes = new List<BGShape>();
            bg.fglines = new List<BGLine>();
            enemies = new List<Enemy>();
            enemiesbottomlayer = new List<Enemy>();
            bosses = new List<Enemy>();
            enemyshots = new List<EnemyShot>();
            item = new Items();
            weather = new List<WeatherInstance>();
            timeshifts = new List<Timeshift>();

            bg.fgeffect = new List<int>();
            bg.bg10data = new ShapeData();
            // bg11data and bg12data become zero-length arrays, not null, so loops over them simply
            // do nothing.
            bg.bg11data = new ShapeData[0];
            bg.bg12data   = new ShapeData[0];
            terraingen.generateblank = false;
            terraingen.generateblanktime = 0;

            // Special tiles are cleared before the special-object lists that sit on them.
            ClearSpecialTiles();
            specialobjects.Clear();
            specialobjectsacid.Clear();

            terrainType = TerrainType.Normal;
            nextTerrainType = TerrainType.Normal;

            disableui = false;

            // The fade is set fully on here, while GameInit sets it back to 0.
            terrainfadepercent = 1f;
            Training.timebeforehint = 0;
            Training.lastdialogue = -1;

            dialogue = null;

            showdialogueboxesinmission = false;

            marathonfulldeath = false;

            clearpixeltrailtarget = true;

            groundshake = 0f;
            groundshakeadd = 0f;
            gravity = 0;

            advancewave = false;
            clearwavenum = false;

            collisioninfo = new List<string>();
            updatingprojectiles = false;
            hardweather = 0;

            // Two health bar slots, both left null until a boss or enemy is assigned.
            Enemy.healthbardisplay = new Enemy[2];
            Enemy.healthbardisplayold = new Enemy[2];
            // Names start as null here, whereas GameInit fills the same slots with empty strings.
            Enemy.healthbarname = new string[2];

            Enemy.hixantExists = false;
            Enemy.hixantSucking = false;

            Enemy.nextversion = 0;

            numenemieswithoutdrop = 0;
            numenemieswithouthealthdrop = 0;

            GehligrukaiShield.shielded = new List<Enemy>();
            GehligrukaiShield.shieldedcalculatetime = 0;

            Gehligrukai.trumpets = new List<Gehligrukai.Trumpet>();
            Gehligrukai.playtrumpets = false;
            Gehligrukai.trumpetvolume = 1f;

            framesskipped = 0;
            camera = 0;
            camera2 = 0f;
            cameraunlimited = 0;
            cameray = 0;
            camerazoom = 1f;
            cameraysquare = 0;
            cameramove = 0;
            cameramovey = 0;
            cameracenterx = 0;
            cameracentery = 0;
            camerafocuspoints = new List<Vector2>();
            camerafocustype = CameraFocusType.Normal;

            Cutscene.ClearTrigger();
            // The enemy shader is reloaded on every call, replacing any variant assigned earlier.
            enemyEffect = Content.Load<Effect>("enemyfx");
            Enemy.Randomized = false;

            currentshotid = 0;
            decayindex = 0;

            VideoCaption.captions = new List<VideoCaption>();
            VideoCaption.font = null;
            VideoCaption.rand = null;
            VideoCaption.nextid = 0;

            metalblockdelay = 0;
            metalblocksremaining = 0;

            thunderdelay = 0;
            crusherdelay = 0;
            tornadodelay = 0;

            weaponbar.displaytypeoverride = -1;
            Sound.soundvolumemult = 1f;

            // The hard-mode option list is rebuilt with exactly two entries, FlipX and Ammo.
            hardoptions = new List<string>();
            hardoptions.Add("FlipX");
            hardoptions.Add("Ammo");

            // The nature bomb texture survives a reset only in marathon mode.
            if (!marathonmode)
            {
                NatureBomb.tex = null;
            }

            Exchikke.meteor = null;

            RemoteLightTripwire.timebetweensound = 0;
            RemoteLightTripwire.soundvolume = 0f;

            SpecialTile.conveyorvolume1 = 0f;
            SpecialTile.conveyorvolume2 = 0f;

            bg.decorationtype = DecorationType.None;

            // The looping rain and wind instances are stopped before their references are dropped,
            // so they do not keep playing with no handle left to stop them.
            if (rainsound != null)
            {
                rainsound.Stop();
                rainsound = null;
            }
            if (windsound != null)
            {
                windsound.Stop();
                windsound = null;
            }

            // Wind volume and pitch drift values restart at zero so a new wind sound starts from
            // silence.
            windsoundvolume = 0f;
            windsoundpitch = 0f;
            windsoundpitchadd = 0f;

            StageCyclone.volume = 0f;
        }

        #endregion

        /// <summary>
        /// Sets up a level. generateterrain rebuilds the terrain map and randomizes the theme,
        /// createspawn creates and spawns a new player object, and resetcamera returns the camera
        /// and zoom to their defaults; the other steps run every time.
        /// </summary>
        void GameInit(GameTime gameTime, bool generateterrain, bool createspawn, bool resetcamera)
        {
            // LoadSomething is called until it returns false, draining all pending sound loads
            // before the level starts.
            while (Sound.LoadSomething()) { }

            // Endless mode carries the queued nextTerrainType into the new level; every other mode
            // resets both values to Normal.
            terrainType = TerrainType.Normal;
            if (gamemode != GameMode.Endless)
            {
                nextTerrainType = TerrainType.Normal;
            }
            else
            {
                terrainType = nextTerrainType;
            }
            camerafocuspoints = new List<Vector2>();
            

            gamespeed = 1;
            if (resetcamera)
            {
                camera = 0;
                camera2 = 0f;
                cameraunlimited = 0;
                cameray = 0;
                camerazoom = 1f;
                lastcamerazoom = 1f;
                cameraysquare = 0;
                cameramove = 0;
                cameramovey = 0;
                // A unit scale gives an identity camera transform.
                cameramatrix = Matrix.CreateScale(new Vector3(1, 1, 1));
            }
            if (createspawn)
            {
                // This moves the current player object; when createspawn is set a new object is
                // created further down, so the position is carried through player.position at that
                // point.
                player.position = new Vector2(0, -1000);
                player.positionsquare = new Vector2(0, -1000);
            }
            // Draws random indices into enemytypes until the type and subtype pair has a rarity
            // above zero; the loop needs at least one such entry to end.
            Enemy.randomsuperid = rand.Next(0, enemytypes.Length);
            while (rarity[enemytypes[Enemy.randomsuperid], enemysubtypes[Enemy.randomsuperid]] <= 0)
            {
                Enemy.randomsuperid = rand.Next(0, enemytypes.Length);
            }
            // The second pick is drawn independently and may land on the same index as the first.
            Enemy.randomsuperid2 = rand.Next(0, enemytypes.Length);
            while (rarity[enemytypes[Enemy.randomsuperid2], enemysubtypes[Enemy.randomsuperid2]] <= 0)
            {
                Enemy.randomsuperid2 = rand.Next(0, enemytypes.Length);
            }

            // A fresh byte array, one entry per cell, all zero.
            terrainnochanges = new byte[playwidth * playheight];
            charselect1 = null;
            charselect2 = null;
            backgroundtochangeto = "";
            randomizationfinished = false;

            inEnemyCutscene = false;
            CutsceneMaster = null;

            bigtransitionactive = false;

            weaponbar.displaytypeoverride = -1;

            collisioninfo = new List<string>();
            updatingprojectiles = false;
            Cutscene.inCutscene = false;
            Cutscene.currentScene = "";
            Cutscene.OnTrigger("");
            font.EraseStrings(3, -1, AppearEffect.None, 1f);

            Particle.iceColor = false;
            Particle.fireColor = false;
            circuitanim = 0;
            circuitanim2 = 0f;
            backgroundscroll = 0;
            bosswarning = null;
            bossspawner = null;

            // The terrain starts fully faded out for the new level.
            terrainfadepercent = 0f;

            backgroundscroll = 0;
            hasVerticalBorders = true;

            // Vertical looping is cleared everywhere except Endless mode, where the previous
            // setting is kept.
            if (gamemode != GameMode.Endless)
            {
                loopvertically = false;
            }

            if (generateterrain)
            {
                // The map is indexed as [x, y]: the loop named y walks playwidth columns and t
                // walks playheight rows, setting each to 0 before generation runs from column 0 to
                // playwidth + 2.
                terrainmap = new byte[playwidth, playheight];
                for (int y = 0; y < playwidth; y++)
                {
                    for (int t = 0; t < playheight; t++)
                    {
                        terrainmap[y, t] = 0;
                    }
                }
                terraingen.Generate(0, playwidth + 2, rand);
            }

            // Terrain graphics and border blocks are rebuilt even when the map itself was kept.
            UpdateTerrainGraphics(true, false);
            SetBorderBlocks(true);
            if (generateterrain)
            {
                RandomizeTheme(bg, BackgroundType.Normal);
            }

            // A noise foreground outside edit mode uses the shadow invincibility shader; any other
            // case loads the default one.
            if (bg.fgtype == ForegroundType.Noise && !editmode)
            {
                invincEffectEnemy = Content.Load<Effect>("enemyfx-invinc-shadow");
            }
            else
            {
                invincEffectEnemy = Content.Load<Effect>("invinceffectenemy");
            }

            if (createspawn)
            {
                // A currentCharacter of 1 gives Savant and any other value gives Boki.
                if (currentCharacter == 1)
                {
                    player = new Savant();
                }
                else
                {
                    player = new Boki();
                }
                player.SpawnPlayer(4, true, input);
            }

            weaponbar.StartLevel();

            frame = 0;
            firedshot = false;
            paused = false;
            pausepercent = 0f;
            bigexplosionpercent = 0f;
            bigexplosionadd = 0f;
            screenflash = 0f;
            displayhitboxes = false;
            slowmotion = 0;
            resultsactive = false;
            invertpercent = 0f;
            invertadd = 0f;

            crusherdelay = -1;

            // Water setup is skipped in Mission mode, leaving waterIsLava and waterlevel as they
            // were. Otherwise the Water cheat puts the level at 0 and the default is playheight;
            // when the water is flipped the value is mirrored, so with playheight 100 a level of 0
            // becomes 100 and 100 becomes 0.
            if (gamemode != GameMode.Mission)
            {
                waterIsLava = false;
                if (Cheats.Active(Cheat.Water))
                {
                    waterlevel = 0;
                }
                else
                {
                    waterlevel = playheight;
                }

                if (IsWaterFlippedVertically())
                {
                    waterlevel = playheight - waterlevel;
                }
            }

            // Each wave phase starts at a random x in [0, screenwidth).
            waterwave1 = rand.Next(0, screenwidth);
            waterwave2 = rand.Next(0, screenwidth);

            killsthisround = 0;
            damagethisround = 0;

            Enemy.healthbardisplay = new Enemy[2];
            Enemy.healthbardisplayold = new Enemy[2];
            // Both name slots start as empty strings so they can be compared and drawn without a
            // null check.
            Enemy.healthbarname = new string[] { "", "" };
            healthbarpercent = new float[2];
            hixantpercent = 0f;
            silhouettepercent = 0f;

            Cheats.disallowsave = false;

            enemyappearances = null;

            Enemy controller = player.enemycontrolling;
            player.enemycontrolling = controller;

            ClearWeaponDecay();

            // With the Buster cheat, enemies created for the player below get version 2 through
            // Enemy.nextversion; otherwise version 0.
            int additionalversion = 0;
            if (Cheats.Active(Cheat.Buster))
            {
                additionalversion = 2;
            }

            Waihnt.AccountForBunnyStacks();

            // Cheat-made enemies are attached only if the player is not already controlling one.
            // Priority is Yinimro plus Yolomo (a Vopila), then Yinimro, then Yolomo, then Virs;
            // the first three also skip the spawn animation, give the player empty four-slot
            // weapon and ammo arrays and set the player's own hitpoints to 0.
            if (player.enemycontrolling == null)
            {
                if (Cheats.Active(Cheat.Yinimro) && Cheats.Active(Cheat.Yolomo))
                {
                    player.spawnanimationtime = 0;
                    Enemy.nextversion = additionalversion;
                    // The Vopila gets 100 hitpoints; the Invincible cheat turns on its shadowmetal
                    // flag.
                    Vopila vopila = new Vopila(0, 0, player.positioncenter(), false);
                    vopila.hitpoints = 100;
                    vopila.hitpointmax = 100;
                    player.enemycontrolling = vopila;
                    player.weapon = new int[4];
                    player.weaponrandom = new int[4];
                    player.ammo = new int[4];
                    player.hitpoints = 0;
                    if (Cheats.Active(Cheat.Invincible))
                    {
                        vopila.shadowmetal = true;
                    }
                }
                else if (Cheats.Active(Cheat.Yinimro))
                {
                    player.spawnanimationtime = 0;
                    Enemy.nextversion = additionalversion;
                    // The Yinimro gets 50 hitpoints, half of the other controlled enemies.
                    Yinimro yinimro = new Yinimro(0, 0, player.positioncenter(), false);
                    yinimro.hitpoints = 50;
                    yinimro.hitpointmax = 50;
                    player.enemycontrolling = yinimro;
                    player.weapon = new int[4];
                    player.weaponrandom = new int[4];
                    player.ammo = new int[4];
                    player.hitpoints = 0;
                    if (Cheats.Active(Cheat.Invincible))
                    {
                        yinimro.shadowmetal = true;
                    }
                }
                else if (Cheats.Active(Cheat.Yolomo))
                {
                    player.spawnanimationtime = 0;

                    Enemy.nextversion = additionalversion;
                    // InfAmmo takes precedence: version 0 and nextversion forced to 2. Buster
                    // alone gives version 1 with nextversion 2 from additionalversion. Neither
                    // gives version 0 and nextversion 0.
                    int version = 0;
                    if (Cheats.Active(Cheat.InfAmmo))
                    {
                        version = 0;
                        Enemy.nextversion = 2;
                    }
                    else if (Cheats.Active(Cheat.Buster))
                    {
                        version = 1;
                    }
                    Yolomo yolomo = new Yolomo(version, 0, player.positioncenter(), false);
                    yolomo.hitpoints = 100;
                    yolomo.hitpointmax = 100;
                    player.enemycontrolling = yolomo;
                    player.weapon = new int[4];
                    player.weaponrandom = new int[4];
                    player.ammo = new int[4];
                    player.hitpoints = 0;
                    if (Cheats.Active(Cheat.Invincible))
                    {
                        yolomo.shadowmetal = true;
                    }
                }
                else if (Cheats.Active(Cheat.Virs))
                {
                    // Boki rides the Virs directly, while Savant gets it as a friendly follower
                    // that can be hit by enemy shots and drops no items; the player's own weapons
                    // and hitpoints are left untouched in both cases.
                    Enemy.nextversion = additionalversion;
                    int version = 0;
                    Virs virs = new Virs(version, 0, player.positioncenter(), false);
                    virs.SetOptionNum(4);
                    virs.invincible = false;
                    virs.hasnotbeenridden = false;
                    virs.animation = 0f;
                    if (player is Boki)
                    {
                        virs.enteringanimation = 1f;
                        player.enemycontrolling = virs;
                    }
                    if (player is Savant)
                    {
                        virs.following = player;
                        virs.isFriendly = true;
                        virs.vulnerabletoenemyshots = true;
                        virs.following = player;
                        virs.donotspawnitems = true;
                        virs.enteringanimation = -1;
                        virs.deltaaura = true;
                    }
                    if (Cheats.Active(Cheat.Invincible))
                    {
                        virs.shadowmetal = true;
                    }
                }
            }

            // The spawn point is recorded from wherever the player ended up after the steps above.
            player.SetSpawnPosition(player.position);

            // Whatever enemy the player now controls will not drop a weapon.
            if (player.enemycontrolling != null)
            {
                player.enemycontrolling.willdropweapon = false;
            }
        }

        /// <summary>
        /// Runs one paused frame. gotoscreen is the code returned by the menus: 1 resumes, -1 saves
        /// and exits, 2 opens a weapon grid, 4 and 7 open the exit and retry confirmations, 5 opens
        /// achievements, 6 opens help, and 3 from a submenu returns to the pause menu.
        /// </summary>
        void PauseLoop()
        {
            // The arrow sprite advances 8/48 of a frame per update, so its eight frames cycle
            // every 48 updates; each arrow eases one seventh of the remaining distance toward its
            // target.
            scrollarrowpos += (1f / 13f);
            scrollarrowframe += (8f / 48f);
            scrollarrowframe %= 8f;
            scrollarrowl += ((scrollarrowltarget - scrollarrowl) / 7f);
            scrollarrowr += ((scrollarrowrtarget - scrollarrowr) / 7f);

            // Outside a replay, input is reinitialized to record into the replay, and its frame
            // counter is stepped back one after Init.
            if (!input.isReplay)
            {
                input.Init(this, Input.InputType.SaveToReplay, rand);
                input.frame--;
            }

            pause.nobottombar = false;
            int gotoscreen = 0;

            // During a replay the pause menu reads inputbackup instead of the replayed input; its
            // second argument is true only when no submenu is open.
            if (!input.isReplay)
            {
                gotoscreen = pause.Update(input, !weapongridboki.active
                    && !weapongridsavant.active && !achievements.active && !help.active && !Cheats.active, Sound.audioEngine);
            }
            else
            {
                gotoscreen = pause.Update(inputbackup, !weapongridboki.active
                    && !weapongridsavant.active && !achievements.active && !help.active && !Cheats.active, Sound.audioEngine);
            }

            // At the top level the left arrow shows when menux is above 0 and the right when it is
            // below 2, so menux 0 shows only the right arrow, 1 shows both and 2 only the left. A
            // negative menux also hides the right arrow.
            if (pause.menux > 0 && PauseMenu.submenu == 0)
            {
                scrollarrowltarget = 1f;
            }
            else
            {
                scrollarrowltarget = 0f;
            }
            if (pause.menux < 2 && PauseMenu.submenu == 0)
            {
                scrollarrowrtarget = 1f;
            }
            else
            {
                scrollarrowrtarget = 0f;
            }
            if (pause.menux < 0)
            {
                scrollarrowrtarget = 0f;
            }

            // Each open submenu hides both arrows and replaces gotoscreen with its own result; a
            // result of 3 rebuilds the pause menu with the cursor on that submenu's entry.
            if (weapongridboki.active)
            {
                scrollarrowltarget = 0f;
                scrollarrowrtarget = 0f;

                gotoscreen = weapongridboki.Update(input, font);
                if (gotoscreen == 3)
                {
                    pause.Init(Content, font, input, 0, pause.GetMenuIndex(1));
                }
            }

            if (weapongridsavant.active)
            {
                scrollarrowltarget = 0f;
                scrollarrowrtarget = 0f;

                gotoscreen = weapongridsavant.Update(input, font);
                if (gotoscreen == 3)
                {
                    // Coming from the main menu, the Savant grid returns the cursor one entry past
                    // the Boki grid entry.
                    if (gamemode == GameMode.MainMenu)
                    {
                        pause.Init(Content, font, input, 0, pause.GetMenuIndex(1) + 1);
                    }
                    else
                    {
                        pause.Init(Content, font, input, 0, pause.GetMenuIndex(1));
                    }
                }
            }

            if (achievements.active)
            {
                scrollarrowltarget = 0f;
                scrollarrowrtarget = 0f;

                gotoscreen = achievements.UpdateMenu(input, font);
                if (gotoscreen == 3)
                {
                    // The scroll offset is saved and restored around Init so the list stays where
                    // it was.
                    Vector2 moveto = PauseMenu.menuscroll;
                    pause.Init(Content, font, input, 0, pause.GetMenuIndex(3));
                    PauseMenu.menuscroll = moveto;
                }

                pause.nobottombar = true;
            }

            if (help.active)
            {
                scrollarrowrtarget = 0f;
                scrollarrowltarget = 0f;

                gotoscreen = help.Update(input, font);
                if (gotoscreen == 3)
                {
                    // When help was opened with exitimmediately set, closing it unpauses the game
                    // directly instead of returning to the pause menu.
                    if (pause.exitimmediately)
                    {
                        Sound.ResumeAll();
                        pause.End(input);
                        paused = false;
                        Sound.Play("unpause");
                    }
                    else
                    {
                        pause.Init(Content, font, input, 0, pause.GetMenuIndex(4));
                    }
                }

                pause.nobottombar = true;
            }

            if (Cheats.active)
            {
                scrollarrowrtarget = 0f;
                scrollarrowltarget = 0f;

                gotoscreen = Cheats.Update(input, font);
                if (gotoscreen == 3)
                {
                    // Closing cheats unpauses, clears the descriptions, saves, reapplies graphic
                    // modifiers and rechecks unlocks; newincheats is cleared before saving and
                    // recomputed afterwards.
                    Sound.ResumeAll();
                    paused = false;
                    descstring1 = "";
                    descstring2 = "";
                    Sound.Play("unpause");

                    bool incheatsb4 = newincheats;
                    newincheats = false;

                    saveload.Save(input);
                    UpdateGraphicModifiers();

                    newincheats = Cheats.CheckForUnlocks(false);

                    // If the new-cheats flag went from set to clear, menu 3 is rebuilt to reflect
                    // that, with the cursor position restored.
                    if (incheatsb4 && !newincheats)
                    {
                        int backupcursor = cursor;
                        InitMenuNum(3, false);
                        cursor = backupcursor;
                    }


                }
            }

            if (gotoscreen == 4)
            {
                pause.ConfirmScreen(0, "Exit?");
            }

            if (gotoscreen == 2)
            {
                // On the main menu the grid follows the cursor row (row 1 gives Boki, any other
                // row Savant); in a game it follows the player's character type.
                font.EraseStrings(1, -1, AppearEffect.StretchVertical, .5f);

                if (gamemode == GameMode.MainMenu)
                {
                    if (pause.menuy == 1)
                    {
                        weapongridboki.active = true;
                        weapongridboki.Init(font, false);
                    }
                    else
                    {
                        weapongridsavant.active = true;
                        weapongridsavant.Init(font, true);
                    }
                }
                else
                {
                    if (player is Boki)
                    {
                        weapongridboki.active = true;
                        weapongridboki.Init(font, false);
                    }
                    else
                    {
                        weapongridsavant.active = true;
                        weapongridsavant.Init(font, true);
                    }
                }
            }

            if (gotoscreen == 5)
            {
                font.EraseStrings(1, -1, AppearEffect.StretchVertical, .5f);

                achievements.Init(font);
            }

            if (gotoscreen == 6)
            {
                font.EraseStrings(1, -1, AppearEffect.StretchVertical, .5f);
                help.Init(font, input);
            }

            if (gotoscreen == 7)
            {
                pause.ConfirmScreen(1, "Retry?");
            }

            // Resume path: sounds resume, the menu closes, settings are saved and a 15-frame pause
            // timer is set.
            if (gotoscreen == 1)
            {
                // In Ugly graphic mode the pixel trail target is cleared and shot blurs are
                // redrawn, so stale trails do not show on resume.
                if (GetGraphicMode() == GraphicMode.Ugly)
                {
                    clearpixeltrailtarget = true;
                    DrawShotBlurs(false);
                }
                Sound.ResumeAll();
                pause.End(input);
                saveload.Save(input);
                paused = false;
                // Resuming from the weapon column (negative menux) plays the unpause sound with
                // explicit volume and pitch arguments.
                if (pause.menux < 0)
                {
                    Sound.Play("unpause", 1f, 1f);
                }
                else
                {
                    Sound.Play("unpause");
                }
                Gehligrukai.trumpets.Clear();
                pausetimer = 15;

                // In the weapon column menuy is used as the weapon index to switch to.
                if (pause.menux < 0)
                {
                    player.SwitchWeapon(pause.menuy);
                }

                // Appends the current control settings to the last replay record as "Pause"
                // followed by unseparated digits: control scheme above 0, autoswitch, pickup type,
                // pickup auto, command dodge, weapon switch menu, current weapon. For example
                // scheme 1, autoswitch off, pickup type 0, pickup auto 2, dodge on, menu 0 and
                // weapon 3 give "Pause1002103".
                if (!input.isReplay && player.input.replaydata != null && player.input.replaydata.Count() > 0)
                {
                    Input.ReplayData dat = player.input.replaydata[player.input.replaydata.Count() - 1];
                    dat.additionaldata += "Pause" + (player.input.controlscheme > 0 ? "1" : "0") + (player.input.autoswitch ? "1" : "0") +
                        ((int)player.input.pickuptype) + ((int)player.input.pickupauto) + (player.input.commanddodge ? "1" : "0") + player.input.weaponswitchmenu + player.currentweapon;
                    // The modified record is stored back at the same index.
                    player.input.replaydata[player.input.replaydata.Count() - 1] = dat;
                }
            }
            else if (gotoscreen == -1)
            {
                // Settings are saved before the game exits.
                saveload.Save(input);
                Exit();
            }

            // The pause overlay fades in by 0.1 per frame, reaching full after 10 frames; the
            // second fade rises in the weapon column and falls elsewhere.
            pausepercent = MathHelper.Clamp(pausepercent + .1f, 0f, 1f);
            if (pause.menux < 0)
            {
                pausepercent2 = MathHelper.Clamp(pausepercent2 + .1f, 0f, 1f);
            }
            else
            {
                pausepercent2 = MathHelper.Clamp(pausepercent2 - .1f, 0f, 1f);
            }
            // The screen effect scroll wraps in [0, 1), completing a cycle every 200 frames.
            screeneffectscroll += .005f;
            if (screeneffectscroll >= 1f)
            {
                screeneffectscroll -= 1f;
            }

            if (descstring1 != descstring1b || descstring2 != descstring2b)
            {
                bool erase = false;
                if (descstring1 != descstring1b || ((descstring2 != descstring2b) && (descstring2 == "" || descstring2b == "")))
                {
                    erase = true;
                }
                if (erase)
                {
                    font.EraseStrings(2, 1, AppearEffect.StretchVertical, 20f / descstring1b.Length);
                }
                if (descstring2 != descstring2b)
                {
                    font.EraseStrings(2, 2, AppearEffect.StretchVertical, 20f / descstring2b.Length);
                }
                // A single description line is centred at y 430; with two lines they sit at 422
                // and 439.
                if (descstring2 == "")
                {
                    if (erase)
                    {
                        font.DrawStringCenter(2, 1, descstring1, new Vector2(screenwidth / 2, 430), Color.White,
                            22, 22, AppearEffect.StretchVertical, 20f / descstring1.Length);
                    }
                }
                else
                {
                    if (erase)
                    {
                        // A leading '#' switches slot 2 to the alternate font and is stripped
                        // before drawing.
                        if (descstring1.Length >= 1 && descstring1[0] == '#')
                        {
                            font.UseAltFont(2);
                            font.DrawStringCenter(2, 1, descstring1.Remove(0, 1), new Vector2(screenwidth / 2, 422), Color.White,
                                22, 22, AppearEffect.StretchVertical, 20f / descstring1.Length);
                        }
                        else
                        {
                            font.DrawStringCenter(2, 1, descstring1, new Vector2(screenwidth / 2, 422), Color.White,
                                22, 22, AppearEffect.StretchVertical, 20f / descstring1.Length);
                        }
                    }
                    if (descstring2 != descstring2b)
                    {
                        font.DrawStringCenter(2, 2, descstring2, new Vector2(screenwidth / 2, 439), Color.White,
                                22, 22, AppearEffect.StretchVertical, 20f / descstring2.Length);
                    }
                }
                // Remembering the drawn text stops the block from running again until a
                // description changes.
                descstring1b = descstring1;
                descstring2b = descstring2;
            }
        }
    }
}
