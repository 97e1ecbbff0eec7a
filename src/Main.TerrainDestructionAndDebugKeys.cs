/*
 * Carves or fills cells of the shared terrainmap grid, and also holds a frame's debug-key handling
 * and a set of small static helpers. DestroyTerrainCircle and DestroyTerrainBox turn a world
 * position into a map column by subtracting camera, wrapping it horizontally unless the game is in
 * Mission mode. They set cells to 0 or 1, pass crystal cells to DamageCrystal, and queue every
 * cell they touch, plus a two-cell margin, into the per-screen terrainmapupdates lists for
 * redrawing. DebugKeys compares input.keystate with input.prevkeystate, so most actions fire once
 * per press. The rest covers screenshot naming, camera-offset wrapping, music fades, colours and
 * vector maths, all reading the same static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Diagnostics.Eventing;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Returns how many cells between screentopthreshold and playheight - screenbottomthreshold
        /// were switched to the placed value. The edge radius varies with angle between
        /// explosionsize - variation and explosionsize. For example, with size 20 and variation 6,
        /// cells within 12 of the centre always change, cells 22 or more away are skipped, and
        /// cells in between use a radius of 14 to 20. When numlayers is 0 the noise loop never
        /// runs, so the shape is a plain circle of radius explosionsize.
        /// </summary>
        public static int DestroyTerrainCircle(Vector2 center, int explosionsize, float variation, int numlayers, bool create)
        {
            // Each noise layer gets a random phase (whole degrees in radians) and an angular
            // frequency from 5 to 14. They are drawn once, so the whole edge uses one shape.
            List<float> inputs = new List<float>();
            List<int> mults = new List<int>();
            int returnV = 0;
            byte placenum = create ? (byte)1 : (byte)0;
            for (int whichlayer = 0; whichlayer < numlayers; whichlayer++)
            {
                inputs.Add(MathHelper.ToRadians(rand.Next(0, 360)));
                mults.Add(rand.Next(5, 15));
            }
            // The square covers offsets from -explosionsize-1 to explosionsize, one cell beyond
            // the largest radius on the negative side.
            for (int i = -explosionsize - 1; i < explosionsize + 1; i++)
            {
                for (int j = -explosionsize - 1; j < explosionsize + 1; j++)
                {
                    int x;
                    if (gamemode == GameMode.Mission)
                    {
                        x = (int)center.X + j - camera;
                    }
                    else
                    {
                        // Adding playwidth * 2 keeps the dividend positive before the modulo,
                        // provided the offset is not below -2 * playwidth. In Mission mode there
                        // is no wrap, and out-of-range columns are rejected further down.
                        x = ((int)center.X + j - camera + playwidth * 2) % playwidth;
                    }
                    int y = (int)center.Y + i;

                    // The angle is 0 straight up (negative i) and grows toward positive j, so the
                    // noise pattern is measured around the centre from the top.
                    float a = (float)Math.Atan2(j, -i);
                    float explostyle2 = 0;

                    float exploshape = j * j + i * i;
                    // Cells outside (size + 2)^2 can never pass the later (radius + 2)^2 test, and
                    // cells inside (size - variation - 2)^2 are always cleared, so the noise is
                    // worked out only for the ring in between.
                    if (exploshape >= (explosionsize + 2) * (explosionsize + 2))
                    {
                        explostyle2 = explosionsize;
                    }
                    else if (exploshape <= (explosionsize - variation - 2) * (explosionsize - variation - 2))
                    {
                        explostyle2 = explosionsize - variation;
                    }
                    else
                    {
                        for (int whichlayer = 0; whichlayer < numlayers; whichlayer++)
                        {
                            // Each layer's triangle wave is remapped from -1..1 to 0..1 and
                            // weighted by variation / numlayers, so the sum stays within
                            // 0..variation.
                            explostyle2 += (TriangleWaveSin((a + inputs[whichlayer]) * mults[whichlayer]) * 0.5f + 0.5f) * variation / numlayers;
                        }
                        explostyle2 = explosionsize - explostyle2;
                    }
                    // Without vertical looping, rows outside the play area are skipped. With
                    // looping, y is wrapped into 0..playheight-1 first.
                    if ((y >= 0 && y < playheight) || loopvertically)
                    {
                        if (loopvertically)
                        {
                            while (y < 0)
                            {
                                y += playheight;
                            }
                            y = y % playheight;
                        }
                        // Cells up to two beyond the noisy radius are queued for a graphics update
                        // even if they do not change, so their edges redraw. Cells equal to 2 are
                        // never touched or queued.
                        if ((exploshape < (explostyle2 + 2) * (explostyle2 + 2) && x >= 0 && x < playwidth && terrainmap[x, y] != 2)) //2==BOUNDARIES
                        {
                            terrainmapupdates[x / screenwidth].Add(new Vector2(x, y));
                            // A cell that already holds the placed value is neither counted nor
                            // rewritten.
                            if ((j * j + i * i) < explostyle2 * explostyle2
                                && terrainmap[x, y] != placenum)
                            {
                                // Only values 0 and 1 are overwritten. Values 32 and above go to
                                // DamageCrystal, once for each such cell inside the radius, and
                                // values 3 to 31 stay unchanged.
                                if (terrainmap[x, y] <= 1)
                                {
                                    // Changes in the top and bottom threshold bands still happen
                                    // but are left out of the returned count.
                                    if (y > screentopthreshold && y < playheight - screenbottomthreshold)
                                    {
                                        returnV++;
                                    }
                                    terrainmap[x, y] = placenum;
                                }
                                else if (terrainmap[x, y] >= 32)
                                {
                                    DamageCrystal(terrainmap[x, y]);
                                }
                            }
                        }
                    }
                }
            }
            return returnV;
        }

        /// <summary>
        /// Returns a whole number of degrees from 0 to 359, converted to radians.
        /// </summary>
        public static float RandAngle()
        {
            return MathHelper.ToRadians(rand.Next(0, 360));
        }

        /// <summary>
        /// Uniform in [-1, 1), since NextDouble never returns 1.
        /// </summary>
        public static float RandUnit()
        {
            return (float)rand.NextDouble() * 2 - 1;
        }

        /// <summary>
        /// Returns the int 0 or 1, not a bool.
        /// </summary>
        public static int RandBool()
        {
            return rand.Next(0, 2);
        }

        public static int DestroyTerrainBox(Vector2 center, int left, int top, int right, int bottom)
        {
            return DestroyTerrainBox(center, left, top, right, bottom, false);
        }

        /// <summary>
        /// Right and Bottom go on to the inclusive bounds below, so the Rectangle's Right column
        /// and Bottom row are included too.
        /// </summary>
        public static int DestroyTerrainBox(Vector2 center, Microsoft.Xna.Framework.Rectangle rect)
        {
            return DestroyTerrainBox(center, rect.Left, rect.Top, rect.Right, rect.Bottom, false);
        }

        public static int DestroyTerrainBox(Vector2 center, Microsoft.Xna.Framework.Rectangle rect, bool create)
        {
            return DestroyTerrainBox(center, rect.Left, rect.Top, rect.Right, rect.Bottom, create);
        }

        /// <summary>
        /// Bounds are inclusive: cells with left &lt;= j &lt;= right and top &lt;= i &lt;= bottom
        /// change, and a two-cell border around them is only queued for redraw. For example, center
        /// (100, 50), camera 0 and bounds 0, 0, 3, 1 change columns 100 to 103 on rows 50 and 51 (8
        /// cells) and queue columns 98 to 105 on rows 48 to 53. Unlike the circle, every cell that
        /// actually changes is counted, whatever its row.
        /// </summary>
        public static int DestroyTerrainBox(Vector2 center, int left, int top, int right, int bottom, bool create)
        {
            int returnV = 0;
            byte placenum = create ? (byte)1 : (byte)0;
            // The loop runs from two before top and left to two past bottom and right, giving the
            // redraw margin.
            for (int i = top - 2; i < bottom + 3; i++)
            {
                for (int j = left - 2; j < right + 3; j++)
                {
                    int x;
                    if (gamemode != GameMode.Mission)
                    {
                        x = ((int)center.X + j - camera + playwidth * 2) % playwidth;
                    }
                    else
                    {
                        x = (int)center.X + j - camera;
                    }
                    int y = (int)center.Y + i;

                    // The row is wrapped before the range test, so with vertical looping every row
                    // passes and the box can cross the top and bottom edges.
                    if (loopvertically)
                    {
                        while (y < 0)
                        {
                            y += playheight;
                        }
                        y = y % playheight;
                    }

                    if ((y >= 0 && y < playheight) && (x >= 0 && x < playwidth && terrainmap[x, y] != 2)) //2==BOUNDARIES
                    {
                        terrainmapupdates[x / screenwidth].Add(new Vector2(x, y));
                        //DESTROY TERRAIN
                        if (j >= left && j < right + 1 && i >= top && i < bottom + 1)
                        {
                            // Only values 0 and 1 are overwritten. Crystal values (32 and above)
                            // are damaged, not removed.
                            if (terrainmap[x, y] <= 1)
                            {
                                if (terrainmap[x, y] != placenum)
                                {
                                    returnV++;
                                }
                                terrainmap[x, y] = placenum;
                            }
                            else if (terrainmap[x, y] >= 32)
                            {
                                DamageCrystal(terrainmap[x, y]);
                            }
                        }
                    }
                }
            }
            return returnV;
        }

        /// <summary>
        /// Called once per update. Checks pairing keystate with prevkeystate act on the press edge.
        /// F4, F8, F9 and R only check keystate, so they repeat on every call while held.
        /// </summary>
        void DebugKeys()
        {
            if (input.keystate.IsKeyDown(Keys.T) && !input.prevkeystate.IsKeyDown(Keys.T))
            {
                SetTerrainGeneratorMode(!generateterrain);
            }

            // Rolls a fresh loadout: slot 0 from 0 to 9, slot 1 from 0 to 9 but different from
            // slot 0, and slot 2 from -1 to 9 but different from both. The retry loops end because
            // there are always spare values.
            if (input.keystate.IsKeyDown(Keys.Y) && !input.prevkeystate.IsKeyDown(Keys.Y))
            {
                player.weapon[0] = rand.Next(0, 10);

                player.weapon[1] = player.weapon[0];
                player.weapon[2] = player.weapon[0];

                while (player.weapon[1] == player.weapon[0])
                {
                    player.weapon[1] = rand.Next(0, 10);
                }
                while (player.weapon[2] == player.weapon[0] || player.weapon[2] == player.weapon[1])
                {
                    player.weapon[2] = rand.Next(-1, 10);
                }

                for (int i = 0; i < 3; i++)
                {
                    player.ammo[i] = maxammo;
                }

                for (int i = 0; i < 3; i++)
                {
                    // Each slot is reapplied with its existing modifier, and the colour follows
                    // the weapon in the active slot.
                    player.SetPlayerWeapon(i, player.weapon[i], player.weaponmod[i]);
                }
                player.SetPlayerColor(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);
                player.ammodisplaytime = 120;
                player.weapondisplaytime = 120;
            }
            // Same as Y, but keeps slot 0 and rerolls only slots 1 and 2.
            if (input.keystate.IsKeyDown(Keys.U) && !input.prevkeystate.IsKeyDown(Keys.U))
            {
                player.weapon[1] = player.weapon[0];
                player.weapon[2] = player.weapon[0];

                while (player.weapon[1] == player.weapon[0])
                {
                    player.weapon[1] = rand.Next(0, 10);
                }
                while (player.weapon[2] == player.weapon[0] || player.weapon[2] == player.weapon[1])
                {
                    player.weapon[2] = rand.Next(-1, 10);
                }

                for (int i = 0; i < 3; i++)
                {
                    player.ammo[i] = maxammo;
                }

                for (int i = 0; i < 3; i++)
                {
                    player.SetPlayerWeapon(i, player.weapon[i], player.weaponmod[i]);
                }
                player.SetPlayerColor(player.weapon[player.currentweapon], player.weaponmod[player.currentweapon]);
                player.ammodisplaytime = 120;
                player.weapondisplaytime = 120;
            }
            if (input.keystate.IsKeyDown(Keys.P) && !input.prevkeystate.IsKeyDown(Keys.P))
            {
                // The refill sound plays only when hit points were below the maximum.
                if (player.hitpoints < player.GetMaxHP())
                {
                    weaponbar.RefillSound();
                }

                player.hitpoints = player.GetMaxHP();
                player.airpercent = 1;

                player.ammo[0] = maxammo;
                player.ammo[1] = maxammo;
                player.ammo[2] = maxammo;

                player.ammodisplaytime = 120;
                player.weapondisplaytime = 120;

                player.astralpower[0] = 1;
                player.astralpower[1] = 1;
                player.astralpower[2] = 1;
                player.astralpower[3] = 1;
                player.astralpower[4] = 1;

                ClearWeaponDecay();
            }

            // Replaces the first weather entry with the previous enum value, running for 2 turns.
            // An empty list starts from value 0. With 5 values, value 0 becomes (0 + 5 - 1) % 5 =
            // 4. The cast relies on the enum values being numbered from 0 with no gaps.
            if (input.keystate.IsKeyDown(Keys.OemOpenBrackets) && !input.prevkeystate.IsKeyDown(Keys.OemOpenBrackets))
            {
                int weathertypesnum = Enum.GetValues(typeof(WeatherEffect)).Length;
                int currentweathernum = 0;
                if (weather.Count() > 0)
                {
                    currentweathernum = (int)weather[0].w;
                    weather.RemoveAt(0);
                }
                weather.Insert(0, new WeatherInstance((WeatherEffect)((currentweathernum + weathertypesnum - 1) % weathertypesnum), 2));

                AdvanceWeather();
            }
            if (input.keystate.IsKeyDown(Keys.OemCloseBrackets) && !input.prevkeystate.IsKeyDown(Keys.OemCloseBrackets))
            {
                int weathertypesnum = Enum.GetValues(typeof(WeatherEffect)).Length;
                int currentweathernum = 0;
                if (weather.Count() > 0)
                {
                    currentweathernum = (int)weather[0].w;
                    weather.RemoveAt(0);
                }
                // Adds one to the current value and wraps at the enum count.
                weather.Insert(0, new WeatherInstance((WeatherEffect)((currentweathernum + 1) % weathertypesnum), 2));

                AdvanceWeather();
            }
            if (input.keystate.IsKeyDown(Keys.OemPlus) && !input.prevkeystate.IsKeyDown(Keys.OemPlus))
            {
                // Acts only when exactly one weather entry exists.
                if (weather.Count() == 1)
                {
                    weather.Add(weather[0]);
                    weather[weather.Count() - 1].turns = 20;
                }
            }

            if (input.keystate.IsKeyDown(Keys.PageUp) && !input.prevkeystate.IsKeyDown(Keys.PageUp))
            {
                gamespeed++;
            }
            if (input.keystate.IsKeyDown(Keys.PageDown) && !input.prevkeystate.IsKeyDown(Keys.PageDown))
            {
                // PageUp raises gamespeed without a limit, and PageDown always returns it to 1.
                gamespeed = 1;
            }

            // F1 and F2 step the spawn selection backward and forward, wrapping across the
            // enemytypes entries.
            if (input.keystate.IsKeyDown(Keys.F1) && !input.prevkeystate.IsKeyDown(Keys.F1))
            {
                enemyspawnnum--;
                if (enemyspawnnum < 0)
                {
                    enemyspawnnum += enemytypes.Count();
                }
            }
            if (input.keystate.IsKeyDown(Keys.F2) && !input.prevkeystate.IsKeyDown(Keys.F2))
            {
                enemyspawnnum++;
                if (enemyspawnnum >= enemytypes.Count())
                {
                    enemyspawnnum -= enemytypes.Count();
                }
            }
            // The label is rebuilt on every call, whatever keys are down. The subtype name is
            // added in parentheses only when it is not empty.
            enemyspawnname = EnemyNames[enemytypes[enemyspawnnum]];
            if (EnemyNames2[enemytypes[enemyspawnnum], enemysubtypes[enemyspawnnum]] != "")
            {
                enemyspawnname += " (" + EnemyNames2[enemytypes[enemyspawnnum], enemysubtypes[enemyspawnnum]] + ")";
            }

            if ((input.keystate.IsKeyDown(Keys.F3) && !input.prevkeystate.IsKeyDown(Keys.F3)) ||
                input.keystate.IsKeyDown(Keys.F4))
            {
                int whichenemy = enemytypes[enemyspawnnum];
                float deltalevel = 0;
                int tempEnemyVersion = Enemy.nextversion;
                // Versions above 3 are spawned as version 3, plus 0.5 deltalevel for each step
                // removed. For example, nextversion 5 gives version 3 with deltalevel 1.0. The
                // saved value is then restored so the setting survives the spawn.
                while (Enemy.nextversion > 3)
                {
                    Enemy.nextversion -= 1;
                    deltalevel += 0.5f;
                }
                Enemy.SpawnAuto(whichenemy, enemysubtypes[enemyspawnnum], 0).deltalevel = deltalevel;
                Enemy.nextversion = tempEnemyVersion;
            }

            if ((input.keystate.IsKeyDown(Keys.F5) && !input.prevkeystate.IsKeyDown(Keys.F5)))
            {
                // Random.Next excludes its upper bound, so this picks an index from 0 to Length -
                // 2, and the version from 0 to 2.
                enemyspawnnum = rand.Next(0, enemytypes.Length - 1);
                enemytospawn = enemytypes[enemyspawnnum];
                enemysubtospawn = enemysubtypes[enemyspawnnum];

                Enemy.nextversion = rand.Next(0, 3);

                Enemy.SpawnAuto(enemytospawn, enemysubtospawn, enemythreat[enemytospawn, enemysubtospawn]);
            }

            if (input.keystate.IsKeyDown(Keys.F6) && !input.prevkeystate.IsKeyDown(Keys.F6))
            {
                displayhitboxes = !displayhitboxes;
            }
            if (input.keystate.IsKeyDown(Keys.F7) && !input.prevkeystate.IsKeyDown(Keys.F7))
            {
                // Cycles the forced spawn version through 0 to 5.
                Enemy.nextversion++;
                Enemy.nextversion %= 6;
            }

            // While held, moves the water target by 6 per call, clamped to 0..playheight.
            if (input.keystate.IsKeyDown(Keys.F8))
            {
                waterleveltarget += 6;
                if (waterleveltarget > playheight)
                {
                    waterleveltarget = playheight;
                }
            }
            if (input.keystate.IsKeyDown(Keys.F9))
            {
                waterleveltarget -= 6;
                if (waterleveltarget < 0)
                {
                    waterleveltarget = 0;
                }
            }

            if (input.keystate.IsKeyDown(Keys.F11) && !input.prevkeystate.IsKeyDown(Keys.F11))
            {
                Enemy.SpawnAuto(25, 3, 0, player.positioncenter(), true);
            }
            if (input.keystate.IsKeyDown(Keys.F12) && !input.prevkeystate.IsKeyDown(Keys.F12))
            {
                // The modulo is numterraintypes - 1, so the cycle runs over terrain types 0 to
                // numterraintypes - 2.
                nextTerrainType = (TerrainType)(((int)nextTerrainType + 1) % (numterraintypes - 1));
                nextgroundtexnum = GetGroundType(rand.Next(0, 10), nextTerrainType);
                StartBigTransition();
            }

            if (input.keystate.IsKeyDown(Keys.OemBackslash) && !input.prevkeystate.IsKeyDown(Keys.OemBackslash))
            {
                PrintEnemyAppearances();
            }

            // Restarts the terrain fade only once the previous one has finished (percent 1 or
            // more), by making the percent negative. For example, 1 becomes -1.
            if (input.keystate.IsKeyDown(Keys.R) && terrainfadepercent >= 1)
            {
                terrainfadepercent = -Math.Abs(terrainfadepercent);
                nextgroundtexnum = GetGroundType(rand.Next(0, 10), nextTerrainType);
            }

            if (input.keystate.IsKeyDown(Keys.I) && !input.prevkeystate.IsKeyDown(Keys.I))
            {
                terraingen.Generate(0, playwidth, rand);
                UpdateTerrainGraphics(true, false);
            }
            if (input.keystate.IsKeyDown(Keys.O) && !input.prevkeystate.IsKeyDown(Keys.O))
            {
                // Uses the default fill of 0 over a screenwidth-wide, full-height box placed
                // relative to camera.
                DestroyTerrainBox(Vector2.Zero, 0, 0, screenwidth, playheight);
            }

            if (input.keystate.IsKeyDown(Keys.Delete) && !input.prevkeystate.IsKeyDown(Keys.Delete))
            {
                // Swaps slowmotion between two values that add up to 3, so 0 and 3 alternate, as
                // do 1 and 2.
                slowmotion = 3 - slowmotion;
            }
            if (input.keystate.IsKeyDown(Keys.W) && !input.prevkeystate.IsKeyDown(Keys.W))
            {
                int whichSpawn = rand.Next(0, deltaspawns.GetLength(0));
                bossspawner = new BossSpawner(deltaspawns[whichSpawn, 0], deltaspawns[whichSpawn, 1], 3, 0, 0);
            }
            if (input.keystate.IsKeyDown(Keys.E) && !input.prevkeystate.IsKeyDown(Keys.E))
            {
                // The boss version follows the forced enemy version, clamped into 0..3.
                bossspawner = new BossSpawner(GetBossType(terrainType), 
                    (int)MathHelper.Clamp(Enemy.nextversion, 0, 3), 0, 0, 0);
            }

            if (input.keystate.IsKeyDown(Keys.End) && !input.prevkeystate.IsKeyDown(Keys.End))
            {
                // Invincibility frames are zeroed first so the 50-point hit lands. It comes from a
                // point player.direction * 100 to the side of the player.
                player.invincibilityframes = 0;
                DamagePlayer(player.position + new Vector2(player.direction * 100, 0), 50, 0, 0, true, null);
            }

            if (input.keystate.IsKeyDown(Keys.Add) && !input.prevkeystate.IsKeyDown(Keys.Add))
            {
                Sound.Play("error", 1, 1);
                player.weaponmod[player.currentweapon]++;
            }
            // The decrement stops at 0, so the modifier never goes negative through this key.
            if (input.keystate.IsKeyDown(Keys.Subtract) && !input.prevkeystate.IsKeyDown(Keys.Subtract)
                && player.weaponmod[player.currentweapon] > 0)
            {
                Sound.Play("error", 1, 1);
                player.weaponmod[player.currentweapon]--;
            }

            // Numpad digit i, and Decimal as well as digit 0, act on the current slot. With Alt
            // held, the slot gets weapon 22 with modifier i. With Ctrl held and i below
            // Items.numpowerups, a powerup pickup is dropped at the player and the weapon is left
            // alone. Otherwise pressing the same digit again steps i to i+10 to i+20 and back to
            // i. For example, digit 3 on weapon 3 gives 13, on 13 gives 23 if 13 is below
            // WeaponNamesEX.Length - 1, and on 23 gives 3.
            for (int i = 0; i < 10; i++) //NUMPAD WEAPON CHANGE
            {
                if ((input.keystate.IsKeyDown(numpads[i]) && !input.prevkeystate.IsKeyDown(numpads[i])) ||
                    (i == 0 && input.keystate.IsKeyDown(Keys.Decimal) && !input.prevkeystate.IsKeyDown(Keys.Decimal)))
                {
                    Sound.Play("error", 1, 1);
                    if (input.keystate.IsKeyDown(Keys.LeftAlt) || input.keystate.IsKeyDown(Keys.RightAlt))
                    {
                        player.weapon[player.currentweapon] = 22;
                        player.ammo[player.currentweapon] = maxammo;
                        player.weaponmod[player.currentweapon] = i;
                    }
                    else
                    {
                        if ((input.keystate.IsKeyDown(Keys.LeftControl) || input.keystate.IsKeyDown(Keys.RightControl)))
                        {
                            if (i < Items.numpowerups)
                            {
                                new Items.MiscPickup(player.positioncenter(), i, 100);
                                continue;
                            }
                        }

                        int newweaponnum = i;
                        if (player.weapon[player.currentweapon] == i + 10 &&
                            i + 10 < WeaponNamesEX.Length - 1)
                        {
                            newweaponnum += 20;
                        }
                        else if (player.weapon[player.currentweapon] == i &&
                            i < WeaponNamesEX.Length - 1)
                        {
                            newweaponnum += 10;
                        }

                        player.SetPlayerWeapon(player.currentweapon, newweaponnum, 0);
                        player.ammo[player.currentweapon] = maxammo;

                        player.SetPlayerColor(newweaponnum, player.weaponmod[player.currentweapon]);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the list: when it exists it is set to null and nothing is built. Otherwise one
        /// entry is made for each name and each of 3 subtypes (index i gives num i / 3 and subnum i
        /// % 3). Base versions appear at minwave, versions 2 and 3 (when GetEnemyVersions reports
        /// them) at minwave + 40 and + 80. Entries with zero or negative threat are left out.
        /// </summary>
        void PrintEnemyAppearances()
        {
            if (enemyappearances != null)
            {
                enemyappearances = null;
                return;
            }
            enemyappearances = new List<string>();

            List<EnemySpawnInfo> EnemyIndex = new List<EnemySpawnInfo>();
            for (int i = 0; i < EnemyNames.Length * 3; i++)
            {
                EnemySpawnInfo newSpawn = new EnemySpawnInfo();
                newSpawn.num = i / 3;
                newSpawn.subnum = i % 3;
                newSpawn.wave = minwave[newSpawn.num, newSpawn.subnum];
                newSpawn.name = EnemyNames[newSpawn.num] + " " + EnemyNames2[newSpawn.num, newSpawn.subnum];

                if (enemythreat[newSpawn.num, newSpawn.subnum] > 0)
                {
                    EnemyIndex.Add(newSpawn);
                }
                if (Enemy.GetEnemyVersions(newSpawn.num, newSpawn.subnum)[1])
                {
                    newSpawn = new EnemySpawnInfo();
                    newSpawn.num = i / 3;
                    newSpawn.subnum = i % 3;
                    newSpawn.wave = minwave[newSpawn.num, newSpawn.subnum] + 40;
                    newSpawn.name = EnemyNames[newSpawn.num] + " " + EnemyNames2[newSpawn.num, newSpawn.subnum] + " 2";

                    if (enemythreat[newSpawn.num, newSpawn.subnum] > 0)
                    {
                        EnemyIndex.Add(newSpawn);
                    }
                }
                if (Enemy.GetEnemyVersions(newSpawn.num, newSpawn.subnum)[2])
                {
                    newSpawn = new EnemySpawnInfo();
                    newSpawn.num = i / 3;
                    newSpawn.subnum = i % 3;
                    newSpawn.wave = minwave[newSpawn.num, newSpawn.subnum] + 80;
                    newSpawn.name = EnemyNames[newSpawn.num] + " " + EnemyNames2[newSpawn.num, newSpawn.subnum] + " 3";

                    if (enemythreat[newSpawn.num, newSpawn.subnum] > 0)
                    {
                        EnemyIndex.Add(newSpawn);
                    }
                }
            }
            // Sorting uses EnemySpawnInfo's own comparison. A wave header is added each time the
            // wave differs from the entry before, so the headers group correctly only when entries
            // of the same wave end up next to each other.
            EnemyIndex.Sort();
            int prevWave = -1;
            for (int i = 0; i < EnemyIndex.Count(); i++)
            {
                if (EnemyIndex[i].wave != prevWave)
                {
                    enemyappearances.Add(" - Wave " + EnemyIndex[i].wave + " - ");
                    prevWave = EnemyIndex[i].wave;
                }

                string newText = EnemyIndex[i].name;
                enemyappearances.Add(newText);
            }

            // Resets these two Enemy flags each time the list is built.
            Enemy.hixantExists = false;
            Enemy.hixantSucking = false;
        }

        /// <summary>
        /// Any exception is discarded, so a failed save leaves no file and no message.
        /// </summary>
        private void Screenshot()
        {
            // A missing folder switches the path to the screenshots folder under datapath and
            // creates it.
            if (!System.IO.Directory.Exists(screenshotpath))
            {
                screenshotpath = datapath + "screenshots\\";
                System.IO.Directory.CreateDirectory(screenshotpath);
            }
            string path = screenshotpath;
            try
            {
                // Finds the next file number by probing every 20th number until one is free,
                // stepping back 20 and then counting up by one. For example, with files 0000 to
                // 0044 present, probes 0, 20 and 40 exist and 60 does not, so counting restarts at
                // 40 and stops at 45. Gaps below the last probe that exists are not reused.
                int filenum = 0;
                int numinc = 20;
                while (System.IO.File.Exists(path + "kitty" + NumberToString(filenum, 4) + ".png"))
                {
                    filenum += numinc;
                }
                filenum -= numinc;
                if (filenum < 0)
                {
                    filenum = 0;
                }
                while (System.IO.File.Exists(path + "kitty" + NumberToString(filenum, 4) + ".png"))
                {
                    filenum += 1;
                }

                string finalpath = path + "kitty" + NumberToString(filenum, 4) + ".png";
                // Unless the display is 800 wide with no side border and the game is not exiting,
                // the frame is saved from finaltarget's texture after unbinding the render target.
                // Otherwise the back buffer is resolved into a new texture, saved, and the screen
                // is then painted black.
                if (screenwidthd != 800 || sideborder > 0 || exitinggame)
                {
                    device.SetRenderTarget(0, (RenderTarget2D)null);
                    finaltarget.GetTexture().Save(finalpath, ImageFileFormat.Png);
                }
                else
                {
                    ResolveTexture2D screen = new ResolveTexture2D(device, screenwidth, screenheight, 1, SurfaceFormat.Bgr32);
                    
                    device.ResolveBackBuffer(screen);
                    screen.Save(finalpath, ImageFileFormat.Png);

                    spriteBatch.Begin();
                    spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(0, 0, screenwidth, screenheight), Microsoft.Xna.Framework.Graphics.Color.Black);
                    spriteBatch.End();
                }
            }
            catch
            {

            }
        }
        
        /// <summary>
        /// Adds cameramove and, outside Mission mode, wraps the result into 0..playwidth-1. For
        /// example, with playwidth 3200, 3190 + 20 becomes 10. In Mission mode the value is not
        /// limited.
        /// </summary>
        public static int AddCameraMovement(int x)
        {
            x += cameramove;
            if (gamemode != GameMode.Mission)
            {
                while (x < 0)
                {
                    x += playwidth;
                }
                while (x >= playwidth)
                {
                    x -= playwidth;
                }
            }
            return x;
        }

        public static float AddCameraMovement(float x)
        {
            x += cameramove;
            if (gamemode != GameMode.Mission)
            {
                while (x < 0)
                {
                    x += playwidth;
                }
                while (x >= playwidth)
                {
                    x -= playwidth;
                }
            }
            return x;
        }

        public static Vector2 AddCameraMovement(Vector2 vect)
        {
            vect.X += cameramove;
            if (gamemode != GameMode.Mission)
            {
                while (vect.X < 0)
                {
                    vect.X += playwidth;
                }
                while (vect.X >= playwidth)
                {
                    vect.X -= playwidth;
                }
            }

            // Keeps Y inside a window playheight tall around cameray, from cameray - (playheight -
            // screenheight) / 2 to cameray + screenheight plus the same half offset. That way
            // every row has one copy near the view. For example, playheight 1200 and screenheight
            // 600 give a window from cameray - 300 to cameray + 900.
            if (loopvertically)
            {
                int screenoffset = playheight - screenheight;
                while (vect.Y < (cameray) - (screenoffset / 2))
                {
                    vect.Y += playheight;
                }
                while (vect.Y > (cameray) + screenheight + (screenoffset / 2))
                {
                    vect.Y -= playheight;
                }
            }

            return vect;
        }

        /// <summary>
        /// Magnitudes add up, with the total capped at 20. The per-frame rate becomes magnitude /
        /// frames or the existing rate, whichever is larger, once a rate is set. For example,
        /// frames 10 and magnitude 5 give a rate of 0.5.
        /// </summary>
        public static void ShakeScreen(int frames, float magnitude)
        {
            groundshake += magnitude;
            if (groundshakeadd == 0)
            {
                groundshakeadd = magnitude / frames;
            }
            else
            {
                groundshakeadd = Math.Max(groundshakeadd, magnitude / frames);
            }
            if (groundshake > 20)
            {
                groundshake = 20;
            }
        }

        public static bool IsCleanScreenshot()
        {
            return paused || takescreenshot || gamespeed == 0;
        }

        /// <summary>
        /// Tracks are numbered from 1 outside these methods and from 0 inside. GetMusicType adds 1,
        /// and FadeMusicType and SetMusicType subtract it.
        /// </summary>
        public static int GetMusicType()
        {
            return musictrack + 1;
        }

        /// <summary>
        /// Does nothing while sound is locked outside the sound test. Every track starts fading out
        /// at 1/time per step, then the chosen track is switched to fade in at the same rate with
        /// the given volume. For example, time 60 gives steps of 1/60.
        /// </summary>
        public static void FadeMusicType(int newtrack, int time, float volume = 1)
        {
            if (SoundTest.soundlocked && !SoundTest.active)
            {
                return;
            }
            newtrack--;
            for (int i = 0; i < musicfade.Length; i++)
            {
                musicfadeadd[i] = -1f / time;
                musicfade[i] = true;
            }
            musicfadeadd[newtrack] = 1f / time;
            musicfade[newtrack] = true;
            musicvolume[newtrack] = volume;
            musictrack = newtrack;
        }

        /// <summary>
        /// Same as FadeMusicType but with steps of 1, so the switch takes a single step.
        /// </summary>
        public static void SetMusicType(int newtrack, float volume)
        {
            if (SoundTest.soundlocked && !SoundTest.active)
            {
                return;
            }
            newtrack--;
            for (int i = 0; i < musicfade.Length; i++)
            {
                musicfadeadd[i] = -1;
                musicfade[i] = true;
            }
            musicfadeadd[newtrack] = 1;
            musicfade[newtrack] = true;
            musicvolume[newtrack] = volume;
            musictrack = newtrack;
        }

        /// <summary>
        /// Hue is a fraction of a full turn, so 0..1 covers 360 degrees before the offset. Each
        /// channel is a sine shifted by a further 120 degrees, raised by 0.5 and clamped to 0..1,
        /// then mixed toward 1 by (1 - saturation), scaled by value, boosted by 1.2 and capped at
        /// 1. For example, saturation 0 and value 0.5 give a grey of 0.6 on every channel.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Color HSV(float hue, float saturation = 1, float value = 1, float alpha = 1)
        {
            hue = MathHelper.ToRadians(hue * 360 + 39); //39 IS THE MAGIC OFFSET -- I HAVE RUN THE NUMBERS MULTIPLE TIMES
            saturation = MathHelper.Clamp(saturation, 0, 1);
            value = MathHelper.Clamp(value, 0, 1);

            float[] rgb = new float[3];

            for (int i = 0; i < 3; i++)
            {
                rgb[i] = (MathHelper.Clamp((float)(Math.Sin(hue - (i * MathHelper.ToRadians(120)) + 70) + 0.5f), 0, 1) * saturation + (1 - saturation)) * value;
                rgb[i] = Math.Min(rgb[i] * 1.2f, 1);
            }

            return new Microsoft.Xna.Framework.Graphics.Color(rgb[0], rgb[1], rgb[2], alpha);
        }

        /// <summary>
        /// Adds leading zeros up to places characters, so 7 with 4 places gives "0007". Longer
        /// numbers are returned unchanged.
        /// </summary>
        string NumberToString(int number, int places)
        {
            string returnV = number + "";
            while (returnV.Length < places)
            {
                returnV = "0" + returnV;
            }
            return returnV;
        }

        /// <summary>
        /// Redraws channels from 0 to 254 until their sum lies in min..max. The range must contain
        /// some sum from 0 to 762 or the loop never ends. When min is 0 or less and max is 0 or
        /// more, the initial sum of 0 already qualifies, so the loop is skipped and the colour is
        /// black.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Color RandomColor(int min, int max, byte alpha)
        {
            byte[] ech = new byte[3];
            int sum = 0;
            while (sum < min || sum > max)
            {
                sum = 0;
                for (int i = 0; i < 3; i++)
                {
                    ech[i] = (byte)rand.Next(0, 255);
                    sum += ech[i];
                }
            }
            return new Microsoft.Xna.Framework.Graphics.Color(ech[0], ech[1], ech[2], alpha);
        }

        /// <summary>
        /// Each component is drawn uniformly from its own range. HSV then clamps saturation and
        /// value into 0..1.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.Color RandomColorHSV(float huemin, float huemax, float satmin, float satmax, float valmin, float valmax, float alpha)
        {
            return HSV((float)rand.NextDouble() * (huemax - huemin) + huemin,
                (float)rand.NextDouble() * (satmax - satmin) + satmin,
                (float)rand.NextDouble() * (valmax - valmin) + valmin,
                alpha);
        }

        public static Vector2 AngleToVector(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// The int overload takes degrees and the float overload radians, so an int argument is
        /// treated as degrees.
        /// </summary>
        public static Vector2 AngleToVector(int angle2)
        {
            float angle = MathHelper.ToRadians(angle2);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static Vector2 TruncVector(Vector2 input)
        {
            // Casting to int truncates toward zero, so -1.5 becomes -1.
            return new Vector2((int)input.X, (int)input.Y);
        }

        public static Vector2 RoundVector(Vector2 input)
        {
            // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Vector2((float)Math.Round(input.X), (float)Math.Round(input.Y));
        }

        /// <summary>
        /// Projects P onto the infinite line through A and B. t is not clamped, so the result can
        /// lie beyond either end. A and B must differ, otherwise t is 0/0 and the result is NaN.
        /// </summary>
        public static Vector2 GetClosestPoint(Vector2 A, Vector2 B, Vector2 P)
        {
            Vector2 AP = P - A;       //Vector from A to P   
            Vector2 AB = B - A;       //Vector from A to B 
            float ab2 = AB.X * AB.X + AB.Y * AB.Y;
            float ap_ab = AP.X * AB.X + AP.Y * AB.Y;
            float t = ap_ab / ab2;
            Vector2 Closest = A + AB * t;
            return Closest;
        }

        public static int GetScannerPos()
        {
            return playwidth - backgroundscroll - 2;
        }
    }
}
