/*
 * Sets up the ArikanD boss when it appears. The constructor saves the background effect and may
 * clear it, lights gem slots in the database or editor, scales hit points by version, resets the
 * player's astral powers, starts music and adds the boss to the enemies list. Init is called by
 * the constructor after version is settled and names the health bar from that version. Spawning
 * counts spawnframe and ends the spawn state after 20 calls. The remaining fields hold animation,
 * movement, attack and death state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class ArikanD : Enemy
        {
            /// <summary>
            /// Three textures, all loaded in the constructor.
            /// </summary>
            Texture2D[] tex;
            int animation;
            float animframe;
            int looptimes;
            /// <summary>
            /// Animation table of 34 rows with seven values each; the constructor passes row 0
            /// (database view) or row 7 (normal fight) to SetAnimation.
            /// </summary>
            float[,] animations = new float[,] { { 29, 12, 1/3f, 0, 1, 0, 0 }, { 41, 6, 1/3f, 2, 1, 0, 0 }, { 47, 3, 1/3f, 2, 1, 0, 0 }, { 49, 6, 1/3f, 0, 1, 0, 0 }, { 55, 6, 1/3f, 5, 1, 0, 0 }, { 61, 3, 1/3f, 5, 1, 0, 0 }, { 63, 6, 1/3f, 0, 1, 0, 0 },
                                                                       { 0, 3, 1/3f, 7, 1, -1, -1 }, { 2, 2, 1/4f, 9, 1, -1, -1 }, { 4, 1, 1/10f, 10, 1, -1, -1 }, { 4, 3, 1/4f, 11, 1, -1, -1 }, { 8, 2, 1/4f, 12, 1, -1, -1 }, { 10, 3, 1/3f, 13, 5, -1, -1 }, { 13, 5, 1/4f, 14, 1, -1, -1 },
                                                                       { 17, 3, 1/3f, 15, 2, 1, 1 }, { 19, 2, 1/2f, 16, 1, 1, 5 }, { 21, 2, 1/2f, 17, 1, 1, 5 }, { 23, 3, 1/3f, 17, 1, 2, 2 }, { 25, 4, 1/4f, 0, 1, 2, 0 }, { 69, 5, 1/6f, 0, 1, 3, 0 }, { 154, 5, 1/4f, 0, 1, 0, 0 },
                                                                       { 74, 3, 1/3f, 22, 1, 0, 0 }, { 77, 3, 1/3f, 22, 1, 0, 0 }, { 79, 4, 1/3f, 24, 1, 0, 0 }, { 83, 3, 1/3f, 24, 1, 0, 0 }, { 85, 6, 1/4f, 0, 1, 0, 0 },
                                                                       { 159, 5, 1/4f, 27, 1, 0, 4 }, { 164, 3, 1/3f, 27, 1, 4, 4 }, { 167, 2, 1/5f, 27, 1, 4, 4 }, { 163, -4, 1/4f, 0, 1, 4, 0 }, { 28, -3, 1/4f, 17, 1, 0, 2 },
                                                                       { 192, 23, 1/3f, 32, 1, 0, 0 }, { 215, 1, 1/3f, 32, 1, 0, 0 },
                                                                       { 216, 1, 1/3f, 33, 1, -1, -1 } };

            
            int waitingtime;

            /// <summary>
            /// One flag per gem slot; all start false until the constructor lights some of them.
            /// </summary>
            bool[] gems = new bool[5];
            /// <summary>
            /// Five drill override values, the same count as the gem slots.
            /// </summary>
            AstralDrill.DrillTypeOverride[] overrides = new AstralDrill.DrillTypeOverride[] { AstralDrill.DrillTypeOverride.U, 
                    AstralDrill.DrillTypeOverride.FU, 
                    AstralDrill.DrillTypeOverride.F, 
                    AstralDrill.DrillTypeOverride.FD,
                    AstralDrill.DrillTypeOverride.D };
            float gemanimation;
            public bool onground;
            public bool onPlatform;
            public bool hasDoubleJump;
            public SavantWindow astral;
            public Font font;
            public float dashtimer;
            public float movetimer;
            public Vector2 movedir = Vector2.Zero;
            public int movedelay;
            int diagonalattacktime;

            public Action action;
            int actiontimer;
            public AstralDrill.DrillTypeOverride nextattack;
            public float stunpercent;

            int numpixelsonground;
            /// <summary>
            /// Stays at -1 until set; the database view starts directly at phase 1.
            /// </summary>
            public int phase = -1;

            int attackanimationnum;
            int randomattacktimer;
            bool semiinvincible;

            int attackdelay = 0;
            int attackchargetime = 0;
            public ArikanD(int type, int subtype, Vector2 spawnposition, bool layer)
            {
                direction = -1;

                // The current background effect is stored in bgeffectbackup before it may be
                // overwritten with -1 below.
                bgeffectbackup = bg.bgeffect;

                if (Main.inDatabase == false && Main.editmode == false)
                    bg.bgeffect = -1;
                else
                {
                    // In the database or the editor, slots 1 to 3 of the five start lit.
                    gems[1] = true;
                    gems[2] = true;
                    gems[3] = true;
                }

                enemytype = type;
                position = FindSpawnPoint(spawnposition, true);

                tex = new Texture2D[3];
                tex[0] = Enemy.Content.Load<Texture2D>("bosses/arikandrill1");
                tex[1] = Enemy.Content.Load<Texture2D>("bosses/arikandrill2");
                tex[2] = Enemy.Content.Load<Texture2D>("bosses/cutins");

                processoffscreen = true;
                lastpositions = new List<Vector2>();
                // A single platform collision point 55 pixels below position.
                platformCollisionPoint = new Vector2[1] { new Vector2(0, 55) };

                semiinvincible = true;
                freezeimmune = true;
                burnimmune = true;

                // Any upgrade version above zero is raised to 4, so hitpoints are either 1200 or
                // 1200 + 4 * 500 = 3200.
                version = GetUpgradeVersion(nextversion);
                if (version > 0)
                    version = 4;
                hitpoints = 1200 + version * 500;

                aurasize = 2.5f;

                // Each of the player's five astral powers is reset to 1 before the fight.
                for (int i = 0; i < 5; i++)
                {
                    player.astralpower[i] = 1;
                }

                if (version > 0)
                {
                    // Against an upgraded boss, the player's astral levels are replaced with a
                    // fixed set of four values.
                    player.astrallevels = new int[4] { 0, 1, 1, 2 };
                }

                if (Main.inDatabase == true)
                {
                    action = Action.stand;
                    phase = 1;

                    // Finds the first unlit slot and lights it. Slots 1 to 3 were lit above and
                    // slot 0 was not, so the search stops at 0 and only slot 4 stays unlit in the
                    // database view.
                    int orb = 0;
                    while (gems[orb] == true)
                        orb++;
                    gems[orb] = true;
                }
                else
                    action = Action.open;
                // actiontimer starts at -1 for both starting actions.
                actiontimer = -1;

                // In mission mode outside the editor, the endless timer is stopped when the boss
                // is created.
                if (gamemode == GameMode.Mission && editmode == false)
                    endlesstimer.stop = true;

                // Init must run after version is settled, because it picks the health bar name
                // from version.
                Init();

                if (inDatabase == false)
                {
                    // If song 7 is already current it is played at once; otherwise it is
                    // preloaded, except in custom levels where no music call is made.
                    if (Sound.currentsong == 7)
                        Sound.MusicPlay(7);
                    else if (customlevel == false)
                        Sound.MusicPreLoad(7, 1, 300);
                }

                if (Main.inDatabase == true)
                    SetAnimation(0);
                else
                    SetAnimation(7);

                AstralDrill.LoadImage(Enemy.Content);

                // When layer is true the boss is inserted at index 0 of the enemies list;
                // otherwise it is appended.
                if (layer == true)
                    enemies.Insert(0, this);
                else
                    enemies.Add(this);
            }

            public override void Init()
            {
                base.Init();

                if (version == 0)
                    CreateHealthBar("Arikan");
                else
                    CreateHealthBar("Master Arikan", false);
            }
            
            public override void Spawning()
            {
                // spawnframe rises by one per call; the call that brings it to 20 clears spawning.
                spawnframe++;

                if (spawnframe >= 20)
                {
                    spawning = false;
                }
            }
            
            /// <summary>
            /// Created empty in the constructor.
            /// </summary>
            List<Vector2> lastpositions;

            int shotnum;

            public float drillpower;
            public float drillmaxdir;
            bool diedonce;
            public bool poweredup;

            int numbuttonspressed;
            int cutinanimation;
            float buttonpresstimer;
            int framessincebuttonpress;
            bool displaydrills = false;
            bool displaydrillsclashing = false;
            int bgeffectbackup;

            bool normaldeath;
            bool skippedAstral;

            /// <summary>
            /// Starts at zero for every new boss.
            /// </summary>
            int deadframes = 0;
            bool shouldbedead;

            bool playedCutscene;
        }
        
    }
}
