/*
 * Part of the game's Main class, covering three jobs: a table lookup of per-enemy values used in
 * Mission mode, the dispatch that turns a Savant fire request into projectiles, and setup and
 * drawing of the background. CreateSavantShot reads the weapon type array and slot, creates the
 * matching shot object, charges ammo through UseAmmo, records uses in weapongridsavant and updates
 * shared fields on the static player plus the static firedshot flag. On the background side,
 * RandomizeTheme fills the bg fields and InitBackground builds the per-type resources from them.
 * DrawBackground renders into bgtarget and ends on maintarget, while DrawBackgroundBack and
 * BgEffectsLayer draw behind the play field. All three draw methods do nothing while
 * bigtransitionactive is set.
 */
#region Using Statements
using System;

using System.Collections.Generic;


using System.Linq;
using System.Windows.Forms;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace kitty
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Looks up a per-enemy value keyed by enemy type and subtype. Outside Mission mode, and
        /// for any pair not in the table, it returns 99. Otherwise it returns the third column of
        /// the first matching row, which is 2, 1 or -1 here. For example, Enkidu subtype 1 gives 1,
        /// while Enkidu subtype 0 gives 2.
        /// </summary>
        public static int HardModeAllowDelta(int enemytype, int enemysubtype)
        {
            if (gamemode != GameMode.Mission)
            {
                return 99;
            }

            // Each row is {enemy type as int, subtype, value}. The table is rebuilt on every call
            // and searched in order, so a second row for a pair already listed would never be
            // reached.
            int[,] deltas = {

            {(int)EnemyType.FairyZako, 0, 2},
            {(int)EnemyType.RoyalKnightZako, 0, 2},
            {(int)EnemyType.RoyalKnightZako, 1, 2},
            {(int)EnemyType.RoyalKnightZako, 2, 2},
            {(int)EnemyType.FairyAdv, 0, 2},
            {(int)EnemyType.FairyAdv, 1, 2},
            {(int)EnemyType.Enkidu, 0, 2},
            {(int)EnemyType.Enkidu, 1, 1},
            {(int)EnemyType.HeavenZako, 0, 2},
            {(int)EnemyType.HeavenZako, 1, 2},
            {(int)EnemyType.HeavenBird, 0, 2},
            {(int)EnemyType.HeavenFish, 0, 2},
            {(int)EnemyType.HeavenFish, 1, 2},
            {(int)EnemyType.HeavenFish, 2, 2},
            {(int)EnemyType.HeavenAdv2, 0, -1},
            {(int)EnemyType.HeavenAdv, 0, 2},
            {(int)EnemyType.HeavenAdv, 1, -1},
            {(int)EnemyType.Nocturne, 0, 1},
            {(int)EnemyType.TemperedAngel, 0, 1},
            {(int)EnemyType.DevilFlower, 0, 2},
            {(int)EnemyType.HighOrc, 0, 2},
            {(int)EnemyType.HighOrc, 1, -1},
            {(int)EnemyType.Elf, 1, 1},
            {(int)EnemyType.SaberMan, 0, 1},
            {(int)EnemyType.RallalogueCarala, 0, 1}
            };

            for (int i = 0; i < deltas.GetLength(0); i++)
            {
                if (deltas[i,0] == enemytype && deltas[i,1] == enemysubtype)
                {
                    return deltas[i, 2];
                }
            }
            return 99;

        }

        /// <summary>
        /// Fires the Savant's weapon for a slot and reports whether the shot counts as fired. Slots
        /// 0 to 2 fire the single weapon type[0]. A slot of 3 or more is the combined path. That
        /// path either rotates among several slots holding weapon 22, or fires one combined shot
        /// built from the distinct types 0 to 9. Player fields such as shotnum, shotdelay,
        /// lockedframes, norapidfire and the display timers are changed along the way.
        /// </summary>
        public static bool CreateSavantShot(bool pressedonly, int[] type, int slot, int previousanimation)
        {
            player.OnShot(pressedonly);
            bool fired = false;

            // combishot counts the distinct entries of type that lie in 0 to 9. Duplicates are
            // removed first, so {3, 3, 7} counts 2. Only the combined path reads it, and it needs
            // a count above 1 to fire.
            int combishot = 0;
            int[] distinct = RemoveDuplicates(type);
            for (int i = 0; i < distinct.Length; i++)
            {
                if (distinct[i] >= 0 && distinct[i] < 10)
                {
                    combishot += 1;
                }
            }
            player.noairdifference = false;
            // When two or more of the first three slots hold weapon 22, a combined request becomes
            // a single weapon-22 shot from one of those slots.
            if (slot >= 3)
            {
                int savantnum = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (player.weapon[i] == 22) savantnum += 1;
                }
                if (savantnum > 1)
                {
                    player.shotnum += 1;
                    // The chosen slot advances once every 12 increments of shotnum. shotnum 25
                    // gives 25 / 12 = 2, so slot 2; shotnum 36 gives 3 % 3 = 0, so slot 0. If the
                    // chosen slot does not hold 22, nothing fires and false is returned.
                    int j = (player.shotnum / 12) % 3;
                    if (player.weapon[j] == 22)
                    {
                        // The recursive call passes a slot below 3, so it takes the single-weapon
                        // path and cannot recurse again.
                        fired = CreateSavantShot(pressedonly, new int[] { player.weapon[j] }, j, previousanimation);
                    }
                    return fired;
                }
               
            }
            if (slot < 3)
            {
                // An expired combo timer restarts the sword swipe count.
                if (player.combotimer <= 0)
                {
                    player.swordswipenum = 0;
                }
                // Every type other than -1 needs remaining shots in this slot. With none left,
                // control falls through and the method returns false. Type -1 skips this check.
                if (type[0] != -1 && GetRemainingShots(slot) <= 0)
                {

                }
                else
                {
                    // A shot may go out on a fresh press, or on a held button while norapidfire is
                    // clear.
                    bool pshotpossible = pressedonly || !player.norapidfire;
                    // On a fresh press of any weapon except 22 and 18, the press first opens a
                    // SavantWindow if no live one exists. A live window is one that is not
                    // deleting and has a player. Opening the window consumes the press:
                    // pshotpossible becomes false, so no branch below that tests it will fire.
                    // Later presses, while the window is live, fire normally.
                    if (pressedonly && type[0] != 22 && type[0] != 18)
                    {
                        bool savantdeleting = false;
                        for (int i = 0; i < playershots.Count(); i++)
                        {
                            if (playershots[i] is SavantWindow && !((SavantWindow)playershots[i]).deleting && ((SavantWindow)playershots[i]).player != null)
                            {
                                savantdeleting = true;
                            }
                        }
                        if (!savantdeleting)
                        {
                            int savanttype = SavantWindow.GetType(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);
                            SavantWindow savantwindow = new SavantWindow((Savant)player, savanttype);
                            savantwindow.Init();
                            savantwindow.SetGraphicOverride(player.weapon[player.currentweapon]);
                            player.shotdelay = 5;
                            player.lockedframes = 5;

                            pshotpossible = false;
                        }
                        
                    }
                    

                    // Weapon 22 increments shotnum itself when it fires, inside its own branch.
                    if (type[0] != 22)
                    {
                        player.shotnum += 1;
                    }
                    

                    // Whenever a shot is possible, lastshottype ends up holding a new one-element
                    // array with type[0].
                    if (pshotpossible)
                    {
                        if (new int[] { type[0] } != player.lastshottype)
                        {
                            player.lastshottype = new int[] { type[0] };
                            
                        }
                    }


                    // With powerup 9 active, every type up to 9, including -1, goes through
                    // UpgradeShot instead of the branches below. Its result alone decides fired,
                    // and pshotpossible is not consulted.
                    if (player.Powerup(9) && type[0] <= 9)
                    {
                        fired = UpgradeShot(player, slot, type[0], true);
                    }
                    else if (type[0] == -1 && pshotpossible == true)
                    {
                        // Type -1 costs no ammo, records its grid use under index 10 and locks the
                        // player for 30 frames.
                        new SavantBeam();
                        fired = true;
                        player.lockedframes = 30;
                        weapongridsavant.IncreaseUses(new int[] { 10 });
                    }
                        else if (type[0] == 0 && pshotpossible == true)
                        {
                            new ForceS();
                            // The ammo tables are indexed by type + 1, so type 0 reads
                            // ammousagesavant[1]. For types 0 to 9, the grid use is recorded under
                            // the type itself.
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 0 });
                            fired = true;
                        }

                        else if (type[0] == 1 && pshotpossible == true)
                        {
                            new QuickS(4);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 1 });
                            fired = true;
                        }

                        else if (type[0] == 2 && pshotpossible == true)
                        {
                            new ExplodeS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 2 });
                            fired = true;
                        }

                        
                        else if (type[0] == 3 && pshotpossible == true)
                        {
                            new SplitS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 3 });
                            fired = true;
                        }

                        else if (type[0] == 4 && pshotpossible == true)
                        {
                            new WaveS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 4 });
                            fired = true;
                        }

                        else if (type[0] == 5 && pshotpossible == true)
                        {
                            new LightS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 5 });
                            fired = true;
                        }

                        else if (type[0] == 6 && pshotpossible == true)
                        {
                            new TornadoS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 6 });
                            fired = true;
                        }

                        else if (type[0] == 7 && pshotpossible == true)
                        {
                            new RemoteS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 7 });
                            fired = true;
                        }

                        else if (type[0] == 8 && pshotpossible == true)
                        {
                            new BounceS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 8 });
                            fired = true;
                        }

                        else if (type[0] == 9 && pshotpossible == true)
                        {
                            new PlasmaS();
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            weapongridsavant.IncreaseUses(new int[] { 9 });
                            fired = true;
                        }

                        else if (type[0] == 10 && pshotpossible == true)
                        {
                            // Type 10 passes the slot's weapon mod to the shot. Mod 2 costs twice
                            // the table ammo, and its shot delay is doubled after firing.
                            new PlayerEnemyShot(typeof(YinimroGear), player.weaponmod[slot]);
                            fired = true;
                            if (player.weaponmod[slot] == 2)
                            {
                                UseAmmo(player, slot, ammousagesavant[type[0] + 1] * 2);
                            }
                            else
                            {
                                UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            }
                        }

                        else if (type[0] == 11 && pshotpossible == true)
                        {
                            new Whip(player.weaponmod[slot]);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 12 && pshotpossible == true)
                        {
                            new EnemySpawnShot(0);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 13 && pshotpossible == true)
                        {
                            new EnemySpawnShot(1);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 14 && pshotpossible == true)
                        {
                            PlayerReflector refl = new PlayerReflector();
                            // Unlike the other branches, the reflector object is also handed to
                            // UseAmmo.
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1], refl);
                            fired = true;
                            player.rapidfiretime = 10;
                        }

                        else if (type[0] == 15 && pshotpossible == true)
                        {
                            // Type 15 calls Init on its shot explicitly and flashes the screen
                            // when it fires.
                            PlayerEnemyShot enemyshot = new PlayerEnemyShot(typeof(DisaroNova), 121);
                            enemyshot.Init();

                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            ScreenFlash(0.5f, 80);
                            fired = true;
                        }

                        else if (type[0] == 16 && pshotpossible == true)
                        {
                            new EnemySpawnShot(2);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            fired = true;
                        }

                else if (type[0] == 17 && pshotpossible == true)
                {
                    new Shoryuken(player.weaponmod[slot]);
                    UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                    fired = true;
                }

                        else if (type[0] == 18 && pshotpossible == true)
                        {
                            // The drill's angle is player.shootangle converted from degrees to
                            // radians.
                            new AstralDrill(MathHelper.ToRadians((float)player.shootangle), player);
                            UseAmmo(player, slot, ammousagesavant[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 19 && pshotpossible == true)
                        {
                            new UnderworldFire();
                            // Types 19 to 28 read their cost from ammousageboki instead of
                            // ammousagesavant, still at index type + 1.
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 20 && pshotpossible == true)
                        {
                            new AccursedClaw();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 21 && pshotpossible == true)
                        {
                            new ProfaneEdict();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 22 && pshotpossible == true)
                        {
                            // weaponmod is cast to the weapon's WType. This branch increments
                            // shotnum, which the earlier increment skipped for type 22.
                            new ExchikkaliburWeapon(player, (ExchikkaliburWeapon.WType) player.weaponmod[slot]);
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                            player.rapidfiretime = 10;
                            player.shotnum += 1;
                        }

                        else if (type[0] == 23 && pshotpossible == true)
                        {
                            new Scythe();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 24 && pshotpossible == true)
                        {

                            new NatureBomb(player.weaponmod[slot]);
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 25 && pshotpossible == true)
                        {
                            new Pentacle();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                        }

                        else if (type[0] == 26 && pshotpossible == true)
                        {

                            new Holy1();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                            player.rapidfiretime = 10;
                        }

                        else if (type[0] == 27 && pshotpossible == true)
                        {
                            new Holy2();
                            UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                            fired = true;
                            player.rapidfiretime = 10;
                        }
                        else if (type[0] == 28)
                        {
                            // Type 28 tests pshotpossible inside the branch rather than in its
                            // condition. With no shot possible it still matches here and does
                            // nothing.
                            if (pshotpossible == true)
                            {
                                new Holy3(player);
                                UseAmmo(player, slot, ammousageboki[type[0] + 1]);
                                fired = true;
                                player.rapidfiretime = 10;
                            }
                        }
                    
                    
                    // This bookkeeping runs after every single-weapon shot that fired, including
                    // shots from the UpgradeShot path.
                    if (fired)
                    {
                        player.ammodisplaycomboshot = false;
                        player.ResetLastPlayerShotTime();
                        if (type[0] >= 10)
                        {
                            // Types 10 and up record their grid use only here, under type + 1; for
                            // example, type 15 is recorded under 16.
                            weapongridsavant.IncreaseUses(new int[] { type[0] + 1 });
                            if (type[0] != 18)
                            {
                                // shotdelayEXBoki is indexed from 10, so type 15 reads entry 5.
                                // Type 18 keeps whatever delay it already had, and type 22 always
                                // ends with a delay of 0.
                                player.shotdelay = shotdelayEXBoki[type[0] - 10];
                            }
                            if (type[0] == 22)
                            {
                                player.shotdelay = 0;
                            }
                            if (type[0] == 10 && player.weaponmod[slot] == 2)
                            {
                                player.shotdelay *= 2;
                            }
                        }
                        firedshot = true;

                        player.ammodisplaytime = 120;
                        player.norapidfire = false;
                        // A fired shot locks the player for 30 frames, replacing any lockedframes
                        // value set earlier in this call.
                        player.lockedframes = 30;
                    }
                }
            }
            else
            {

                // On the combined path, a held button while norapidfire is set does nothing.
                if (!pressedonly && player.norapidfire)
                {

                }
                else
                {
                    // A combined shot needs two or more distinct types from 0 to 9; otherwise
                    // fired stays false.
                    if (combishot > 1)
                    {
                        player.ResetLastPlayerShotTime();
                        player.rapidfiretime = 10;
                        player.norapidfire = false;
                        // The cost is computed once and then charged in full to each qualifying
                        // slot below.
                        int ammotouse = GetAmmoForCombinedShotSavant();
                        //combined shots also use the ammo necessary for that weapon

                        int pweapon = 0;
                        // pweapon counts the slots 0 to 2 whose equipped weapon is in 0 to 9.
                        // Unlike combishot, it reads player.weapon rather than type and keeps
                        // duplicates.
                        for (int i = 0; i < 3; i++)
                        {
                            if (player.weapon[i] >= 0 && player.weapon[i] < 10)
                            {
                                pweapon += 1;
                            }
                        }

                        bool animoverride = false;
                        // The combined shot is built only when more than one such slot exists and
                        // slot 3 is empty (-1). Otherwise nothing is spent and no shot is created,
                        // yet fired is still set true below.
                        if (pweapon > 1 && player.weapon[3] == -1)
                        {
                            // testcombi copies the four slots, then sets slot 3 and any weapon 10
                            // or above to -1, leaving only the 0 to 9 weapons. For example, {2,
                            // 14, 7, -1} becomes {2, -1, 7, -1}.
                            int[] testcombi = new int[4];
                            player.weapon.CopyTo(testcombi, 0);
                            testcombi[3] = -1;
                            for (int i = 0; i < 4; i++)
                            {
                                if (testcombi[i] >= 10)
                                {
                                    testcombi[i] = -1;
                                }
                            }
                            RemoveDuplicates(testcombi);
                            // A SavantWindow is opened if none is live, unless both 5 and 6 are
                            // equipped and the current weapon is one of them. In that case no
                            // window is created here.
                            if (!testcombi.Contains(5) || !testcombi.Contains(6) || (player.weapon[player.currentweapon] != 5 && player.weapon[player.currentweapon] != 6))
                            {
                                bool savantpwindowexists = false;
                                for (int i = 0; i < playershots.Count(); i++)
                                {
                                    if (playershots[i] is SavantWindow && !((SavantWindow)playershots[i]).deleting && ((SavantWindow)playershots[i]).player != null)
                                    {
                                        savantpwindowexists = true;
                                    }
                                }
                                if (!savantpwindowexists)
                                {
                                    int savanttype = SavantWindow.GetType(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);
                                    SavantWindow savantwindow = new SavantWindow((Savant)player, savanttype);

                                    savantwindow.Init();
                                    savantwindow.SetGraphicOverride(player.weapon[player.currentweapon]);
                                }
                            }

                            // The same array is passed for both arguments. The object's flags
                            // decide whether grid uses are recorded and whether the player
                            // animation is kept.
                            CombinedShotSavantDelay combinedshotsavantdelay = new CombinedShotSavantDelay(testcombi, testcombi);
                            if (!combinedshotsavantdelay.noincreaseuses)
                            {
                                weapongridsavant.IncreaseUses(testcombi);
                            }


                            // Each slot holding a 0 to 9 weapon pays the full combined cost.
                            for (int i = 0; i < 3; i++)
                            {
                                if (player.weapon[i] >= 0 && player.weapon[i] < 10)
                                {
                                    UseAmmo(player, i, ammotouse, true, true);
                                }
                            }
                            player.norapidfire = false;


                            player.ammodisplaycomboshot = true;
                            player.ammodisplaytime = 120;
                            // A running weapon display is ended while the combo ammo display is
                            // started for 120 frames.
                            if (player.weapondisplaytime > 0) player.weapondisplaytime = 0;

                            // When the combined shot suppresses the player animation, animoverride
                            // makes the method return false even though ammo was spent. A
                            // non-negative overrideplayeranim is applied directly.
                            if (combinedshotsavantdelay.noplayeranim)
                            {

                                animoverride = true;
                                if (combinedshotsavantdelay.overrideplayeranim >= 0)
                                {
                                    player.SetPlayerAnim(combinedshotsavantdelay.overrideplayeranim, true);
                                }
                            }

                            firedshot = true;

                        }
                        fired = true;
                        if (animoverride)
                        {
                            fired = false;
                        }
                    }
                }
            }
            
            
            return fired;
        }

        /// <summary>
        /// Sets bg to the given type and rerolls its theme through RandomizeThemeNormal. All four
        /// scroll offsets are zeroed after that call, so any offsets the randomizer leaves are
        /// discarded. It also clears hardbg, resets suncenter and sets randomizationfinished.
        /// </summary>
        private void RandomizeTheme(Background bg, BackgroundType type)
        {
            randomizationfinished = true;

            bg.backgroundType = type;
            hardbg = null;
            RandomizeThemeNormal(bg);

            bg.bgoffsetx = 0;
            bg.bgoffsetx2 = 0;
            bg.bgoffsety = 0;
            bg.bgoffsety2 = 0;

            if (bg.backgroundType == BackgroundType.Demon)
            {
                // Demon backgrounds get a dark first color, with each channel in [0, 0.25), and a
                // second color with channels anywhere in [0, 1).
                bg.bgcolor1 = new Color((float)rand.NextDouble()/4, (float)rand.NextDouble()/4, (float)rand.NextDouble()/4);
                bg.bgcolor2 = new Color((float)rand.NextDouble(), (float)rand.NextDouble(), (float)rand.NextDouble());
            }

            suncenter = Vector2.Zero;
        }

        

        /// <summary>
        /// Builds the per-type resources for the static bg: the exgal effect and its Particle3D for
        /// Demon, or a Particle3D and the angel texture for Angel. Both background objects are
        /// cleared first, so only the one matching the current type remains. With setshape and
        /// Normal terrain it also picks bgcurve; otherwise bgcurve is left as it was.
        /// </summary>
        public static void InitBackground(ContentManager Content, bool setshape)
        {
            exgalBG = null;
            angelBG = null;
            
            if (bg.backgroundType == BackgroundType.Demon)
            {
                exgalEffect = Content.Load<Effect>("exgal");
                // Right after creation the particle object is taken out of the particle3d
                // collection, and it is kept in exgalBG.
                exgalBG = new Particle3D(bg.backgroundtex1, PrimitiveType.TriangleList, SpriteBlendMode.Additive, 60, Color.White, true);
                particle3d.Remove(exgalBG);
            }
            if (bg.backgroundType == BackgroundType.Angel)
            {
                angelBG = new Particle3D(bg.backgroundtex1, PrimitiveType.TriangleFan, SpriteBlendMode.Additive, 4, Color.White, true);
                particle3d.Remove(angelBG);
                // The angel texture is loaded once and kept across calls while the type stays
                // Angel. Any other type drops the reference.
                if (angeltex == null)
                {
                    angeltex = Content.Load<Texture2D>("angels");
                }
            }
            else if (angeltex != null)
            {
                angeltex = null;
            }

            if (terrainType == TerrainType.Normal)
            {
                if (setshape)
                {
                    if (bg.backgroundType == BackgroundType.Sky)
                    {
                        // This check sits inside the Normal (Cyberspace) check, so terrainType can never be
                        // Space here, and Sky always gets Flat.
                        if (terrainType == TerrainType.Space)
                        {
                            bg.bgcurve = BackgroundCurveType.Planet;
                        }
                        else
                        {
                            bg.bgcurve = BackgroundCurveType.Flat;
                        }
                    }
                    else if (bg.backgroundType == BackgroundType.Shadow || bg.backgroundType == BackgroundType.Demon)
                    {
                        // Shadow and Demon are flat, and every remaining type, Normal and Angel
                        // included, is curved.
                        bg.bgcurve = BackgroundCurveType.Flat;
                    }
                    else
                    {
                        bg.bgcurve = BackgroundCurveType.Curve;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the layer behind the play field to the current target and is skipped during a big
        /// transition. Normal uses its own back drawing unless it is Double-curved at a nonzero
        /// graphic mode. In that case DrawBackground renders the back into bgtarget, and this layer
        /// is only black. Demon uses its own drawing, and every other type is a black fill over the
        /// screen.
        /// </summary>
        void DrawBackgroundBack()
        {
            if (bigtransitionactive)
            {
                return;
            }
            if (bg.backgroundType == BackgroundType.Normal && 
                !(bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != 0))
            {
                DrawBackgroundBackNormal();
            }
            else if (bg.backgroundType == BackgroundType.Demon)
            {
                DrawBackgroundBackExgal();
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), Color.Black);
                spriteBatch.End();
            }
            
            

            // The effects layer is added only for Normal backgrounds that are neither Double at a
            // nonzero graphic mode nor Planet-curved.
            if (bg.backgroundType == BackgroundType.Normal)
            {
                if (!(bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != 0) &&
                    bg.BGCurve() != BackgroundCurveType.Planet)
                {
                    BgEffectsLayer();
                }
            }
        }

        /// <summary>
        /// Draws vertical gradient strips that follow GetScannerPos across the play width. It is
        /// skipped during a big transition and for Demon. It is called from DrawBackgroundBack for
        /// Normal, and from DrawBackground for Double-curved Sky or Shadow at graphic mode 0.
        /// </summary>
        void BgEffectsLayer()
        {
            if (bigtransitionactive)
            {
                return;
            }
            if (bg.backgroundType == BackgroundType.Demon)
            {
                return;
            }
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            float transparency = 0.5f;
            // Double at a nonzero mode, Sky, Shadow and Planet restart the batch with additive
            // blending at 0.2 strength, instead of alpha blending at 0.5. Restarting the batch is
            // what changes the blend mode.
            if ((bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != 0) ||
                (bg.backgroundType == BackgroundType.Sky || bg.backgroundType == BackgroundType.Shadow || bg.backgroundType == BackgroundType.Demon ||
                bg.BGCurve() == BackgroundCurveType.Planet))
            {
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                
                transparency = 0.2f;
            }
            // Strips are drawn only with terrain generation on, and only when there is no mission
            // start screen or it has finished.
            if (generateterrain)
            {
                if (missionStartScreen == null || missionStartScreen.IsDone())
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // lerpx wraps the scanner position into the play width and places three
                        // copies one play width apart. With playwidth 1000 and scanner plus camera
                        // 250, the wrap gives (1253 % 1000) - 1000 = -747. The copies then sit at
                        // -747, 253 and 1253 before zoom.
                        float lerpx = (GetScannerPos() + camera + playwidth + 3) % playwidth - playwidth + i * playwidth;

                        lerpx *= camerazoom;

                        float height = 1f;
                        SpriteEffects effect = SpriteEffects.None;

                        Vector2 multiply = new Vector2(1, 0);
                        
                        // In Double mode at a nonzero graphic mode, strip height comes from the
                        // distance to screen centre, so strips right of centre get negative
                        // heights. In every other case height stays 1 and only the first two
                        // copies are drawn.
                        if (bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != 0)
                        {
                            height = (screenwidth / 2 - lerpx) / 800f;
                        }
                        else if (i == 2)
                        {
                            continue;
                        }

                        
                        // A negative height is drawn flipped from the other end. With screenwidth
                        // 1280 and lerpx 1040, height is (640 - 1040) / 800 = -0.5. It is drawn
                        // flipped at 0.5 with origin y 256.
                        if (height < 0)
                        {
                            effect = SpriteEffects.FlipVertically;
                            height = -height;
                            multiply.Y = 256;
                        }
                        // Each strip is a band at the midpoint of the two circuit colors, then a
                        // white core at 0.7 of the strength and a fifth of the height.
                        spriteBatch.Draw(gradienttrans, new Vector2((float)lerpx, 0), null, new Color(Color.Lerp(bg.circuitcolor, bg.circuitcolor2, 0.5f), transparency), -MathHelper.Pi / 2, multiply,
                            new Vector2(600, height), effect, (float)0);

                        spriteBatch.Draw(gradienttrans, new Vector2((float)lerpx, 0), null, new Color(Color.White, (transparency * 0.7f)), -MathHelper.Pi / 2, multiply,
                            new Vector2(600, height * 0.2f), effect, (float)0);


                        // Below height 0.2, two white bands grow as the strip thins near centre.
                        // Height 0.05 gives height2 = 1 - 0.25 = 0.75, drawn at 0.15 both upward
                        // and flipped downward. Outside Double mode height is 1, so this never
                        // runs.
                        if (height < 0.2f)
                        {
                            float height2 = 1 - (Math.Abs(height) / 0.2f);
                            spriteBatch.Draw(gradienttrans, new Vector2((float)lerpx, 0), null, new Color(Color.White, (transparency) * 0.9f), -MathHelper.Pi / 2, new Vector2(1, 0),
                            new Vector2(600, height2 * 0.2f), SpriteEffects.None, (float)0);

                            spriteBatch.Draw(gradienttrans, new Vector2((float)lerpx, 0), null, new Color(Color.White, (transparency) * 0.9f), -MathHelper.Pi / 2, new Vector2(1, 256),
                            new Vector2(600, height2 * 0.2f), SpriteEffects.FlipVertically, (float)0);
                        }
                    }
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Renders the main background into bgtarget and always ends by setting maintarget. During
        /// a big transition it returns at once and leaves the render target unchanged.
        /// </summary>
        void DrawBackground()
        {
            if (bigtransitionactive)
            {
                return;
            }
            device.SetRenderTarget(0, bgtarget);
            // Angel clears bgtarget to its second color; every other type clears it to transparent
            // black.
            if (bg.backgroundType == BackgroundType.Angel)
            {
                device.Clear(ClearOptions.Target, bg.bgcolor2, 1, 0);
            }
            else
            {
                device.Clear(ClearOptions.Target, Color.TransparentBlack, 1, 0);
            }
            if (bg.backgroundType == BackgroundType.Normal)
            {
                if (bg.BGCurve() == BackgroundCurveType.Double && GetGraphicMode() != 0)
                {
                    // cameray is saved and restored around the draw calls, so the scroll change
                    // affects only them. Double at a nonzero mode draws both the back and front
                    // layers with no vertical scroll.
                    int temp = cameray;
                    cameray = 0;
                    DrawBackgroundBackNormal();
                    DrawBackgroundNormal();
                    cameray = temp;
                }
                else
                {
                    int temp = cameray;
                    // Otherwise vertical scroll is reduced by half the curve amount. If GetBGCurve
                    // returned 0.5, cameray 200 becomes (int)(200 * 0.75) = 150, and the cast
                    // truncates.
                    cameray = (int)(cameray * (1 - (Math.Abs(GetBGCurve(bg.BGCurve())) / 2)));
                    DrawBackgroundNormal();
                    cameray = temp;
                }
            }
            else if (bg.backgroundType == BackgroundType.Demon)
            {
                DrawBackgroundExgal();
            }
            else if (bg.backgroundType == BackgroundType.Angel)
            {
                DrawBackgroundAngel();
            }
            else if(bg.backgroundType == BackgroundType.Sky || bg.backgroundType == BackgroundType.Shadow)
            {

                int temp = cameray;

                // Sky and Shadow draw only the Normal back layer. Vertical scroll is dropped for
                // Double curves or vertical looping, and otherwise reduced as for Normal.
                if(bg.BGCurve() == BackgroundCurveType.Double || loopvertically)
                {
                    cameray = 0;
                }
                else
                {
                    cameray = (int)(cameray * (1 - (Math.Abs(GetBGCurve(bg.BGCurve())) / 2)));
                }

                DrawBackgroundBackNormal();

                cameray = temp;
            }
            
            if(bg.backgroundType == BackgroundType.Sky)
            {
                if (GetGraphicMode() != 0)
                {
                    if (gamemode != GameMode.Mission && gamemode != GameMode.Endless || missionStartScreen.IsDone())
                    {
                        // On Sky, foreground lines and shapes are drawn only at a nonzero graphic
                        // mode and with bgeffect at least 0. The game must also be outside Mission
                        // and Endless, or their start screen must be done.
                        if (bg.bgeffect >= 0)
                        {
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                            foreach (BGLine line in bg.fglines)
                            {
                                line.Draw(spriteBatch, hexagon);
                            }
                            foreach (BGShape shape in bg.fgshapes)
                            {
                                shape.Draw(spriteBatch, hexagon);
                            }
                            spriteBatch.End();
                        }
                    }
                }
                if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
                {
                    // While the Mission or Endless start screen runs, background2 is tiled in
                    // black over the Sky. Its vertical offset repeats every 160 units of cameray,
                    // at half speed.
                    if (!missionStartScreen.IsDone())
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

                        TileImage(background2, new Vector2(camera2 - screenwidth, -(cameray % 160) / 2f), new Rectangle(0, 0, 80, 80), Color.Black, 21, 9);
                        spriteBatch.End();
                    }
                }
            }
           
            if (bg.BGCurve() == BackgroundCurveType.Double)
            {
                // Double-curved Sky and Shadow at graphic mode 0 get the effects layer inside
                // bgtarget, because DrawBackgroundBack adds it only for Normal.
                if ((bg.backgroundType == BackgroundType.Sky || bg.backgroundType == BackgroundType.Shadow) && GetGraphicMode() == 0)
                {
                    BgEffectsLayer();
                }
            }

            // The device is switched back to maintarget for the drawing that follows.
            device.SetRenderTarget(0, maintarget);
        }
    }
}
