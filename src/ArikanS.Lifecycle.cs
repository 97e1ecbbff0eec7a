/*
 * Builds and tears down the Arikan boss. The constructor sets stats, textures, music and where the
 * boss sits in the enemies list, using the upgrade version and database state; Init adds the
 * health bar, and Spawning ends the intro after 20 frames. Death takes the base path in database
 * mode, with the Yinimro or Yolomo cheat, without weapon 18 in the first three slots, or once
 * normaldeath is set, unless the player controls a Virs or Dengrahx. Otherwise it keeps the boss
 * at 1 hit point, rebuilds the arena as a flat metal floor and knocks player and boss apart.
 * DeSpawning then plays that finale frame by frame, counted by deadframes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class ArikanS : Enemy
        {
            //0: standing
            //1: slinking
            //2: slide
            //3: chest pose
            //4: opening
            //5-6: cape stand
            //7: cape move
            //8: luna
            //9: luna cape
            //10: unsheathe
            //11: spin
            //12: cape left
            //13: cape right
            //14: charge buildup
            //15: charge
            //16: charge stop
            //17: stop
            //18: after image
            //19: resheath
            //20: axis heh - dash 1
            //21: cape heh - dash 2
            //22: dash again - dash 3
            //23: Arikan, I'm here!
            public int phase = -1;
            /// <summary>
            /// Four numbers per row. In several rows the first value plus the second gives the next
            /// row's first value (0+20=20, 20+5=25, 25+12=37, 37+2=39), so the first two hold a
            /// starting frame and a frame count.
            /// </summary>
            float[,] animations =
            {
                {0,20,0.5f,0},//stand
                {20,5,0.5f,2},//slink
                {25,12,0.5f,2},//long
                {116,24,0,0},//chest pose
                {37,2,0.5f,5},//open
                {39,3,0.5f,5},//cape gust
                {42,7,0.5f,7},//move
                {48,3,0.5f,7},//move 2
                {140,20,0.5f,0},//luna
                {159,18,0.5f,7},//luna cape
                {51,40,0.5f,0},//unsheath
                {91,22,0.5f,0},//spin
                {113,3,0.5f,12},//cape
                {116,24,0.5f,0},//chest pose
                {91,14,0.5f,14},//charge buildup
                {104,3,0.5f,15},//charge
                {107,6,0.5f,0},//stop
                {177,5,1 / 3f,18},//after
                {181,1,0.5f,18},//after
                {182,4,0.25f,18},//chaos
                {182,7,0.25f,0},//chaos cape
                {189,3,0.5f,21},//resheath
                {192,3,0.5f,23},//dash
                {195,3,0.5f,23},//dash
                {198,3,0.25f,0},//dash
            };

            /// <summary>
            /// The layer flag decides whether the boss goes at the front or the back of the shared
            /// enemies list.
            /// </summary>
            public ArikanS(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                direction = -1;
                // The background effect is stored before it is changed, so the value in use before
                // the fight stays available.
                bgeffectbackup = bg.bgeffect;
                // During normal play the background effect is switched off. In the database or
                // editor, gem slots 1 and 3 are marked instead.
                if (!inDatabase && !editmode)
                {
                    bg.bgeffect = -1;
                }
                else
                {
                    gems[3] = true;
                    gems[1] = true;
                }
                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);
                tex = new Texture2D[4];
                tex[0] = Enemy.Content.Load<Texture2D>("bosses/arikan1");
                tex[1] = Enemy.Content.Load<Texture2D>("bosses/arikan2");
                tex[2] = Enemy.Content.Load<Texture2D>("bosses/arikan3");
                tex[3] = Enemy.Content.Load<Texture2D>("bosses/arikan4");
                processoffscreen = true;
                platformCollisionPoint = new Vector2[1] { new Vector2(0, 55) };
                semiinvincible = true;
                freezeimmune = true;
                burnimmune = true;
                // Any positive upgrade version is raised to 4, so only two strengths exist: 1000
                // hit points at version 0 and 1000 + 4 * 500 = 3000 otherwise.
                version = GetUpgradeVersion(Enemy.nextversion);
                if (version > 0)
                {
                    version = 4;
                }
                hitpoints = 1000 + version * 500;
                aurasize = 2.5f;
                // All five astral power entries are filled for the player, so every astral slot
                // starts full for this fight.
                for (int i = 0; i < 5; i++)
                {
                    player.astralpower[i] = 1;
                }
                if (version > 0)
                {
                    player.astrallevels = new int[] { 0, 1, 1, 2 };
                }
                // In the database the boss starts standing in phase 1. The loop marks the first
                // unset gem slot. Slots 1 and 3 were set above, so this lands on slot 0.
                if (inDatabase)
                {
                    action = Action.stand;
                    phase = 1;
                    int gemtofind = 0;
                    while (gems[gemtofind])
                    {
                        gemtofind++;
                    }
                    gems[gemtofind] = true;
                }
                else
                {
                    action = Action.open;
                }
                // actiontimer starts at -1, the same value whichever action was chosen above.
                actiontimer = -1;
                // A mission's endless timer is halted for the fight, except in the editor.
                if (gamemode == GameMode.Mission && !editmode)
                {
                    endlesstimer.stop = true;
                }
                Init();
                // Outside the database, song 7 is played straight away if it is already current.
                // Otherwise it is only preloaded, and on custom levels nothing is started.
                if (!inDatabase)
                {
                    if (Sound.currentsong == 7)
                    {
                        Sound.MusicPlay(7, 1, 1, false, 30);
                    }
                    else if (!customlevel)
                    {
                        Sound.MusicPreLoad(7, 1, 300, 300, 1f);
                    }
                }
                SetAnimation(12);
                // Inserting at index 0 puts the boss ahead of every enemy already in the list; Add
                // puts it after them.
                if (layer)
                {
                    enemies.Insert(0, this);
                }
                else
                {
                    enemies.Add(this);
                }
            }

            /// <summary>
            /// Version 0 gets the plain "Arikan" bar. Any upgraded version gets the "Master Arikan"
            /// bar, built with extra arguments.
            /// </summary>
            public override void Init()
            {
                base.Init();
                if (version == 0)
                {
                    CreateHealthBar("Arikan");
                }
                else
                {
                    CreateHealthBar("Master Arikan", false, 0);
                }
            }

            /// <summary>
            /// Counts spawn frames and clears spawning on the 20th call, which ends the intro.
            /// </summary>
            public override void Spawning()
            {
                spawnframe++;
                if (spawnframe >= (int)(20))
                {
                    spawning = false;
                }
            }

            /// <summary>
            /// Decides between an ordinary death and the scripted finale that DeSpawning plays out.
            /// </summary>
            public override void Death()
            {
                bool swit = false;
                int j;
                // swit ends up true if any of the first three weapon slots holds weapon 18.
                for (j = 0; j < 3; j++)
                {
                    if (player.weapon[j] == 18)
                    {
                        swit = true;
                    }
                }
                // An ordinary death also requires that the player is not controlling a Virs or
                // Dengrahx. With either of those, the finale runs even in database mode or under
                // the listed cheats. normaldeath is set here so DeSpawning takes the short path.
                if (inDatabase || Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo) || !swit || normaldeath)
                {
                    if (player.enemycontrolling == null || !(player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx))
                    {
                        normaldeath = true;
                        base.Death();
                        return;
                    }
                }
                // InfAmmo and Flip are passed to AllowSave below; that result chooses the
                // "dishonorable" line. DeSpawning repeats the same check before the closing
                // praise.
                List<Cheat> dishonor = new List<Cheat>();
                dishonor.Add(Cheat.InfAmmo);
                dishonor.Add(Cheat.Flip);
                // With the Yolomo or Yinimro cheat on, no dialogue is shown. Controlling a Virs or
                // Dengrahx takes precedence over the cheat line.
                if (!Cheats.Active(Cheat.Yolomo) && !Cheats.Active(Cheat.Yinimro))
                {
                    if (player.enemycontrolling != null && (player.enemycontrolling is Virs || player.enemycontrolling is Dengrahx))
                    {
                        Cutscene.NonStoppingDialogue(new DialogueBox("Even in the face of this...", font, new Vector2(400, 150), 400, "Arikan", 1, 0) { fontEffect = FontEffect.Shake });
                    }
                    else if (!Cheats.AllowSave(dishonor, false))
                    {
                        Cutscene.NonStoppingDialogue(new DialogueBox("You... you dishonorable scum!", font, new Vector2(400, 150), 400, "Arikan", 1, 0) { fontEffect = FontEffect.Shake });
                    }
                }
                // One hit point keeps the boss alive through the finale instead of removing it.
                hitpoints = 1;
                killsthisround++;
                // The kill is credited to weapon 19 on the grid that matches the player's
                // character.
                if (player is Boki)
                {
                    weapongridboki.IncreaseKills(new int[] { 19 }, player);
                }
                else
                {
                    weapongridsavant.IncreaseKills(new int[] { 19 }, player);
                }
                // A dead player is respawned where they fell, with the spawn animation skipped,
                // weapon 18 in the current slot and a cape.
                if (!player.alive)
                {
                    Vector2 tempPos = player.position;
                    player.SpawnPlayer(0, false, player.input);
                    player.position = tempPos;
                    player.spawnanimationtime = 0;
                    player.weapon[player.currentweapon] = 18;
                    player.TryAddCape(false);
                }
                // The player is healed to full, and both health bar slots are cleared so no bar
                // shows during the finale.
                player.hitpoints = player.GetMaxHP();
                Enemy.healthbardisplay[0] = null;
                Enemy.healthbardisplay[1] = null;
                Sound.MusicFade(240);
                bg.bgeffect = -1;
                bg.groundtexnum = -1;
                phase = 1;
                knockback = Vector2.Zero;
                stunpercent = 1;
                invincible = true;
                player.control = false;
                // The player is placed 200 pixels above the bottom of the play area; the new floor
                // below is built from this height.
                player.position.Y = playheight - 200;
                // A controlled Virs or Dengrahx is moved 200 pixels above the player. Any other
                // controlled enemy is released.
                if (player.enemycontrolling != null)
                {
                    if (player.enemycontrolling is Virs)
                    {
                        player.enemycontrolling.position = player.position + new Vector2(0, -200);
                    }
                    else if (player.enemycontrolling is Dengrahx)
                    {
                        player.enemycontrolling.position = player.position + new Vector2(0, -200);
                    }
                    else
                    {
                        player.enemycontrolling = null;
                    }
                }
                for (int i = 0; i < 5; i++)
                {
                    player.astralpower[i] = 1;
                }
                // A fresh terrain map replaces the level. Metal ground then fills the full width
                // from the player's height down to the bottom of the play area.
                terrainmap = new byte[playwidth, playheight];
                CreateMetalGround(new Rectangle(0, (int)player.position.Y, playwidth, playheight - (int)player.position.Y), true);
                ClearLists(Enemy.Content);
                // The cape is added back to particles after ClearLists, and the special tile lists
                // are replaced with empty ones.
                if (player.cape != null)
                {
                    particles.Add(player.cape);
                }
                specialobjects = new List<SpecialTile>();
                specialobjectsacid = new List<SpecialTile>();
                specialobjectsdecorations = new List<SpecialTile>();
                // After the lists are reset, only the boss and any controlled enemy are put back
                // into the enemies list.
                enemies.Add(this);
                if (player.enemycontrolling != null)
                {
                    enemies.Add(player.enemycontrolling);
                }
                hixantpercent = 1;
                hixantcenter = new Vector2(-1000, -1000);
                // The boss faces the player: if it is to the player's right (dif.X > 0), direction
                // becomes -1. At equal X the old direction is kept.
                Vector2 dif = position - player.position;
                if (dif.X != 0)
                {
                    direction = -System.Math.Sign(dif.X);
                }
                position.Y = player.position.Y - 80;
                player.direction = -direction;
                int xdif = (int)(player.position.X - position.X);
                xdif = (int)(MathHelper.Clamp(xdif, -350, 250));
                // xdif is overwritten with a fixed 200 pixels toward the boss's facing. With
                // direction -1, the player stands 200 left of screen centre and the boss 200 right
                // of it.
                xdif = 200 * direction;
                player.position.X = screenwidth / 2 + xdif;
                player.direction = -direction;
                // player.direction is -direction, so xspeed always comes out as -3 times direction
                // squared. With direction -1 that is -3, pushing the player left, away from the
                // boss.
                player.xspeed = direction * player.direction * 3;
                player.xmomentum = 0.5f;
                player.xmomentumdamage = false;
                // Both are thrown upward and apart. The boss gets speed.X = 3 when facing left,
                // with a stronger upward speed of -5.
                player.yspeed = -(float)(3);
                player.forcefulljump = true;
                position.X = screenwidth / 2 - xdif;
                speed.X = direction * -3;
                speed.Y = -5;
                // A 5-frame freeze, a screen flash and a locked camera mark the start of the
                // finale.
                FreezeForFrames(5);
                ScreenFlash(1, 30);
                disablecamera = true;
                // The cape is reset and every cape segment is given a horizontal speed of 4 in the
                // player's facing, so it trails behind the player.
                if (player.cape != null)
                {
                    player.cape.ResetPosition();
                    for (int i = 0; i < player.cape.speeds.Length; i++)
                    {
                        player.cape.speeds[i] = new Vector2(player.direction * 4, 0);
                    }
                }
            }

            /// <summary>
            /// Five gem flags, filled by the constructor as described there.
            /// </summary>
            bool[] gems = new bool[5];
            AstralBlade.SwordTypeOverride[] overrides = new AstralBlade.SwordTypeOverride[]
            {
                AstralBlade.SwordTypeOverride.Beam,
                AstralBlade.SwordTypeOverride.Up,
                AstralBlade.SwordTypeOverride.Combo,
                AstralBlade.SwordTypeOverride.Down,
                AstralBlade.SwordTypeOverride.Dash,
            };

            /// <summary>
            /// Plays out the boss's removal. It runs every frame while spawning stays true and uses
            /// deadframes as the clock.
            /// </summary>
            public override void DeSpawning()
            {
                // An ordinary death, a database fight or a dead player skips the finale and uses
                // the standard boss removal. player.xspeed is zeroed every frame otherwise.
                if (normaldeath)
                {
                    BossDespawning();
                    return;
                }
                player.xspeed = 0;
                if (inDatabase || !player.alive)
                {
                    BossDespawning();
                    return;
                }
                // After the finale, the screen fades to black. A particle fades in from
                // transparent at frame 350, and a solid black one at 560 ends the sequence by
                // clearing spawning.
                if (shouldbedead)
                {
                    deadframes++;
                    if (deadframes == 350)
                    {
                        Particle p = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, Color.TransparentBlack, Color.Black, 0, 210, 4);
                        p.draw = true;
                    }
                    if (deadframes == 560)
                    {
                        Particle p = new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, Color.Black, Color.Black, 0, 210, 4);
                        p.draw = true;
                        spawning = false;
                    }
                    return;
                }
                // levelendtimer is held at 400 on every frame, so it cannot count down while the
                // finale plays.
                levelendtimer = 400;
                frame++;
                // Without a controlled Dengrahx, the full sword finale plays. A Dengrahx gets the
                // short squish ending further down.
                if (player.enemycontrolling == null || !(player.enemycontrolling is Dengrahx))
                {
                    // On the first frame, five ninja sounds are played with the last argument
                    // stepping from 1 to -1, and phase is set to 0.
                    if (deadframes == 0)
                    {
                        Sound.Play("ninja", 1.0f, 1.0f);
                        Sound.Play("ninja", 1.0f, 0.5f);
                        Sound.Play("ninja", 1.0f, 0);
                        Sound.Play("ninja", 1.0f, -0.5f);
                        Sound.Play("ninja", 1.0f, -1.0f);
                        phase = 0;
                    }
                    // Shing sounds play on frames 0, 10 and 20, only when no enemy is controlled.
                    if (deadframes % 10 == 0 && deadframes < 30 && player.enemycontrolling == null)
                    {
                        Sound.Play("shing", 1.0f, -1.0f);
                        Sound.Play("shing", 1.0f, 0);
                    }
                    if (deadframes > 120)
                    {
                        // Frame 121 plays the explosion once. Upgraded versions add extra blasts
                        // and a 600-frame shake.
                        if (deadframes == 121)
                        {
                            Cutscene.ClearDialogue();
                            Sound.Play("bossexplode", 1.0f, -1.0f);
                            Sound.Play("bossexplode", 1.0f, -0.5f);
                            Sound.Play("flame", 1.0f, -1.0f);
                            if (version > 0)
                            {
                                Sound.Play("explode", 1.0f, -1.0f);
                                Sound.Play("explode2", 1.0f, 0);
                                Sound.Play("explode2", 1.0f, -1.0f);
                                Sound.Play("explode3", 1.0f, 0);
                                Sound.Play("explode3", 1.0f, -1.0f);
                                ShakeScreen(600, 20);
                            }
                            if (version > 0)
                            {
                                // version and bossdespawntimer are saved before InvertExplosion
                                // and DeltaExplosion and restored after, so those two calls leave
                                // both values as they were.
                                int ver = version;
                                int dsap = bossdespawntimer;
                                InvertExplosion(1, 300);
                                DeltaExplosion(1);
                                version = ver;
                                bossdespawntimer = dsap;
                            }
                            disableui = true;
                        }
                        // BossDespawning runs every frame after 120. Once spawning reads false,
                        // the boss is hidden and marked shouldbedead, and spawning is set back to
                        // true. This keeps DeSpawning running for the fade above, and the block
                        // runs only once.
                        BossDespawning();
                        if (!spawning)
                        {
                            shouldbedead = true;
                            spawning = true;
                            donotdraw = true;
                            // Achievements are granted only outside custom levels and when saving
                            // is allowed: "arikan" for version 0, "arikanhard" for upgraded
                            // versions.
                            if (!customlevel)
                            {
                                if (version == 0 && Cheats.AllowSave())
                                {
                                    achievements.Add("arikan", 1);
                                }
                                if (version > 0 && Cheats.AllowSave())
                                {
                                    achievements.Add("arikanhard", 1);
                                }
                            }
                        }
                    }
                    // Until frame 180 the player is held in animation 35 at frame 0 with no dodge
                    // roll. Animation 53 starts at 180.
                    if (deadframes < 180)
                    {
                        player.SetPlayerAnim(35);
                        player.frame = 0;
                        player.dodgerolltime = 0;
                    }
                    if (deadframes == 180)
                    {
                        player.SetPlayerAnim(53);
                    }
                    // The closing praise at frame 30 passes the same InfAmmo and Flip check as
                    // Death's "dishonorable" line. It also requires hard mode and no controlled
                    // enemy. The text runs at triple speed.
                    if (deadframes == 30)
                    {
                        Cutscene.ClearDialogue();
                        if (Cheats.AllowSave(new List<Cheat>() { Cheat.InfAmmo, Cheat.Flip }, false) && hardmode && player.enemycontrolling == null)
                        {
                            DialogueBox db = new DialogueBox("h-ha... well done, Master...", font, new Vector2(400, 180), 400, "Arikan", 1, 0);
                            db.textspeed *= 3;
                            Cutscene.NonStoppingDialogue(db);
                        }
                    }
                    if (player.enemycontrolling != null)
                    {
                        hixantpercent = 0;
                    }
                    else if (deadframes < 30)
                    {
                        hixantpercent = 1 - deadframes / 30f;
                        // Each 10-frame window (growframe 0, 1, 2) draws its arc at 45, 135 or 225
                        // degrees.
                        int growframe = deadframes / 10;
                        for (float expand = 0; expand < 1f; expand += 1 / 10f)
                        {
                            float frame = deadframes % 10 + expand;
                            frame *= 3;
                            // Each frame is split into ten sub-steps scaled by 3. Only values
                            // below 10 are drawn, so particles appear only when deadframes % 10 is
                            // 0 to 3. At 2 every sub-step (6 to 8.7) passes; at 4 none do.
                            if (frame >= 0 && frame < 10)
                            {
                                // The colour moves from blue toward cyan as frame rises.
                                Color c = new Color(0, frame / 10, 1);
                                for (int i = 0; i < 3; i++)
                                {
                                    // Each of the three trails lags the one before by half a step.
                                    // The angle sweeps through 1.5 pi over a frame range of 10.
                                    float lol = (frame - i / 2f) / 10;
                                    lol = -lol * (float)Math.PI * 1.5f;
                                    Vector2 position2 = AngleToVector(lol);
                                    // The point is squashed into an ellipse, rotated by the window
                                    // angle, then narrowed again. It is mirrored, with the angle
                                    // reflected, when the boss faces left.
                                    position2 *= new Vector2(.5f, 1);
                                    float ang = MathHelper.ToRadians(45 + growframe * 90);
                                    position2 = RotateVectorAroundPoint(position2, Vector2.Zero, ang);
                                    position2.X *= .4f;
                                    lol += ang;
                                    if (direction < 0)
                                    {
                                        position2.X = -position2.X;
                                        lol = (float)Math.PI - lol;
                                    }
                                    // Inner trails are smaller, and size peaks mid-sweep. For
                                    // example, at frame 5 with i = 0, the size is 1 * (1 * 0.5 +
                                    // 0.5) * 5 = 5.
                                    float shapescale = 1 - i / 3f;
                                    shapescale *= (float)(Math.Sin(Math.PI * frame / 10) * .5f + .5f);
                                    shapescale *= 5;
                                    int time = 20;
                                    // Each trail gets two particles at radius 340 - 10i. They
                                    // differ only in source rectangle: Y 256 for the first, Y 320
                                    // for the second.
                                    Particle p = new Particle(Loop(position + position2 * (340 - i * 10)), Vector2.Zero, 2, 1f, .5f, Color.Lerp(Color.White, c, (float)rand.NextDouble()), c, 0, time, new Vector2(.4f, 1) * shapescale, new Vector2(0, 1) * shapescale, lol, 4);
                                    p.draw = true;
                                    p.rect.X = 640;
                                    p.rect.Y = 256;
                                    p = new Particle(Loop(position + position2 * (340 - i * 10)), Vector2.Zero, 2, 1f, .5f, Color.Lerp(Color.White, c, (float)rand.NextDouble()), c, 0, time, new Vector2(.4f, 1) * shapescale, new Vector2(0, 1) * shapescale, lol, 4);
                                    p.draw = true;
                                    p.rect.X = 640;
                                    p.rect.Y = 320;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With a controlled Dengrahx, the dialogue is cleared and a squish plays on
                    // the first frame. The sequence ends after frame 200 by clearing spawning.
                    if (deadframes == 0)
                    {
                        Cutscene.ClearDialogue();
                        Sound.Play("squish", 1.0f, -1.0f);
                        hixantpercent = 0;
                    }
                    if (deadframes > 200)
                    {
                        spawning = false;
                    }
                }
                // From frame 30 hixantpercent stays at 0 on both paths.
                if (deadframes == 30)
                {
                    hixantpercent = 0;
                }
                // The player aims at their own centre and faces the boss every frame, and a
                // controlled enemy copies that facing.
                player.target = player.positioncenter();
                if (deadframes < 180)
                {
                    player.direction = -direction;
                }
                else
                {
                    player.direction = -direction;
                }
                if (player.enemycontrolling != null)
                {
                    player.enemycontrolling.direction = player.direction;
                }
                // deadframes advances at the end, so each check above sees the frame count before
                // this update.
                deadframes++;
            }
        }
    }
}
