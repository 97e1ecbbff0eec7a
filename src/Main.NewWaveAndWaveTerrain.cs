/*
 * Sets up each new wave and maps wave numbers to terrain. NewWave first works out enemy count,
 * threat cap, music and save records from the wave number of the wave just finished. It then
 * increments wavenum and uses the new number for healing, drop and ammo modifiers, water level,
 * the on-screen label and any boss spawner. Because of that order, a check written as wavenum + 1
 * before the increment and one written as wavenum after it test the same wave. GetTerrainType,
 * GetGroundType and the name helpers derive everything from wavenum / 5, so each 5-wave block
 * shares a ground style and each pair of blocks shares a terrain.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// nfirstwave selects the setup path: true resizes the level and rebuilds terrain graphics
        /// here, while false counts the finished wave towards stats and achievements. Every branch
        /// writes its results into shared fields on Main, which the spawning and drawing code reads
        /// afterwards.
        /// </summary>
        public void NewWave(bool nfirstwave)
        {
            firstwave = nfirstwave;

            // Grows with the square root of the wave number. For example, wavenum 10 gives
            // sqrt(45) ≈ 6.7, truncated to 6, and wavenum 0 gives 4, which is raised to the floor
            // of 5.
            enemiesuntilnextwave = (int)(0 + Math.Sqrt(wavenum * 2.5f + 20));
            if (enemiesuntilnextwave < 5)
                enemiesuntilnextwave = 5;
            terrainfadepercent = -1;

            // This is the 5-wave block index. It is taken before wavenum is incremented and is
            // reused below for song and water alternation.
            int wavenumperterrain = wavenum / 5;

            numsaviors = 0;

            nextTerrainType = GetTerrainType(wavenum);
            nextgroundtexnum = GetGroundType(wavenum, nextTerrainType);

            if (player.control == false)
                player.control = true;
            if (!firstwave)
            {
                wavetimer = 0;

                if (Cheats.AllowSave())
                {
                    if (Enemy.Randomized)
                        Scoring.totalwavesrandom++;
                    else
                        Scoring.totalwavesnormal++;

                    if (wavenum >= 50)
                        achievements.Add("endless50", 1);
                    if (wavenum >= 100)
                        achievements.Add("endless100", 1);
                }

                if (wavenum % 5 == 4 && !firedshot && Cheats.AllowSave() && player is Boki)
                    achievements.Add("kick", 1);
            }
            else
            {
                // wavenum is bumped only for the duration of these calls so that ResizeLevel and
                // UpdateTerrainGraphics see the upcoming wave's number, then restored so the
                // common code below still runs on the pre-increment value.
                wavenum++;
                terrainType = nextTerrainType;
                ResizeLevel(terrainType, wavenum, false);
                AdvanceWeather();
                waterlevel = playheight;
                UpdateTerrainGraphics(true, false);
                wavenum--;

                wavetimer = 90;
            }
            // Base threat grows by 0.4 per wave and is scaled down for a play area smaller than
            // the screen. Each Lerp halves the shortfall, so at wavenum 10 with half the screen
            // height the result is 7 × 0.75 = 5.25, which is then raised to the floor of 7.
            maxthreat = (3 + 0.4f * wavenum);
            maxthreat *= MathHelper.Lerp(playheight / (float)screenheight, 1, 0.5f);
            maxthreat *= MathHelper.Lerp(playwidth / (float)(screenwidth), 1, 0.5f);
            if (terrainType == TerrainType.Volcano)
                maxthreat *= 0.8f;
            if (maxthreat < 7)
                maxthreat = 7;

            if (terrainType == TerrainType.Cave)
                enemiesuntilnextwave = (int)(enemiesuntilnextwave * 0.75f);
            if (terrainType == TerrainType.Sky)
                enemiesuntilnextwave = (int)(enemiesuntilnextwave * 0.85f);
            if (terrainType == TerrainType.Space)
                enemiesuntilnextwave = (int)(enemiesuntilnextwave * 0.6f);
            if (terrainType == TerrainType.Desert)
                enemiesuntilnextwave = (int)(enemiesuntilnextwave * 0.8f);
            if (terrainType == TerrainType.Factory)
                enemiesuntilnextwave = (int)(enemiesuntilnextwave * 1.5f);


            enemyspawndelay = 90;
            // Tested before the increment, so this fires when starting waves 11, 21, 31 and so on.
            // That is where GetTerrainType moves to the next terrain.
            if (wavenum % 10 == 0 && !firstwave)
            {
                StartBigTransition();
                enemyspawndelay = 30;
            }

            // wavenum has not been incremented yet, so this asks whether the wave now starting is
            // a boss wave.
            bool lastwaspartofboss = IsBossWave(wavenum + 1);


            // Each terrain picks a music group and song. Most of them choose a different song for
            // a boss wave, and Normal terrain otherwise alternates between two songs by 5-wave
            // block.
            int musictype = 1;
            int songnum = 1;

            if (terrainType == TerrainType.Normal)
            {
                musictype = 1;
                if (lastwaspartofboss)
                    songnum = 2;
                else if (wavenumperterrain % 2 == 0)
                    songnum = 4;
                else
                    songnum = 3;
            }

            if ((int)terrainType == (int)TerrainType.Factory)
            {
                musictype = 2;
                songnum = 2;
            }

            if ((int)terrainType == (int)TerrainType.Volcano)
            {
                musictype = 4;

                if (lastwaspartofboss)
                    songnum = 1;
                else
                    songnum = 2;
            }

            if ((int)terrainType == (int)TerrainType.Cave ||
                (int)terrainType == (int)TerrainType.Forest)
            {
                musictype = 4;

                if (lastwaspartofboss)
                    songnum = 1;
                else
                    songnum = 3;
            }

            if ((int)terrainType == (int)TerrainType.Sky)
            {
                musictype = 5;

                if (lastwaspartofboss)
                    songnum = 3;
                else
                    songnum = 1;
            }

            if ((int)terrainType == (int)TerrainType.Space)
            {
                musictype = 5;

                if (lastwaspartofboss)
                    songnum = 3;
                else
                    songnum = 2;
            }

            if ((int)terrainType == (int)TerrainType.Desert)
            {
                musictype = 1;

                if (lastwaspartofboss)
                    songnum = 2;
                else
                    songnum = 1;
            }

            // A hostile Desibon that is not under player control suppresses the music change here.
            // Further down, it also replaces the terrain boss spawn with a bare BossWarning.
            bool desibonexists = false;
            foreach (var enemy in enemies)
            {
                if (enemy is Desibon)
                {
                    if (!enemy.IsControlled() && !enemy.isFriendly)
                        desibonexists = true;
                }
            }

            if (!desibonexists)
                Sound.MusicPlay(musictype, songnum, firstwave ? 70 : GetBigTransitionTime() + 50, false, 120);

            Scoring.stopcombodrain = false;

            // Records are stored as wavenum + 1, the wave being entered. They advance only when
            // saving is allowed, but a zero record is raised to 1 regardless.
            if (wavenum + 1 > Scoring.highestwavenormal && !Enemy.Randomized)
                if (Cheats.AllowSave())
                    Scoring.highestwavenormal = wavenum + 1;
            if (Scoring.highestwavenormal == 0 && !Enemy.Randomized)
                Scoring.highestwavenormal = 1;

            if (wavenum + 1 > Scoring.highestwaverandom && Enemy.Randomized)
                if (Cheats.AllowSave())
                    Scoring.highestwaverandom = wavenum + 1;
            if (Scoring.highestwaverandom == 0 && Enemy.Randomized)
                Scoring.highestwaverandom = 1;

            wavenum++;
            numbertospawn = 0;
            enemytospawn = 0;
            enemysubtospawn = 0;
            spawned = false;

            threatmod = 1f;
            maxtypesspawned = 2 + wavenum / 50;

            dropchancemod = 1f;

            // Roughly one wave in ten, excluding the start wave and boss waves, is concentrated.
            // It gets double threat, a single enemy type, half as many enemies with a floor of 10,
            // and half the drop chance. For example, 14 enemies become 7 and are then raised to
            // 10.
            if (rand.Next(0,10) == 0 && wavenum != startwave && !IsBossWave(wavenum))
            {
                threatmod *= 2f;
                maxtypesspawned = 1;
                enemiesuntilnextwave = enemiesuntilnextwave / 2;
                if (enemiesuntilnextwave < 10)
                    enemiesuntilnextwave = 10;
                dropchancemod *= 0.5f;
            }

            // Later checks override earlier ones. The wave after a boss heals brickheight, and a
            // full boss wave that is not a midboss heals 70.
            int heal = 25;
            if (IsMidbossWave(wavenum))
                heal = 40;
            if (IsBossWave(wavenum - 1))
                heal = brickheight;
            if (IsBossWave(wavenum) && !IsMidbossWave(wavenum))
                heal = 70;

            // The popup is skipped on the first wave of each 10-wave terrain cycle (11, 21, …) and
            // whenever a Satan shot is active.
            if (wavenum % 10 != 1)
            {
                bool hasSatan = false;

                foreach (var playershot in playershots)
                {
                    if (playershot is Satan)
                        hasSatan = true;
                }

                if (!hasSatan)
                {
                    var strings = new string[]
                    {"+" + heal + "hp", "wave clear!"};

                    for (int j = 0; j < 2; j++)
                    {
                        // The "wave clear!" line (j = 1) is always shown. The heal line (j = 0)
                        // appears only when healing will actually be applied below, and it sits 16
                        // pixels below the other line.
                        if (j != 0 || (player.alive && !Cheats.Active(Cheat.OneHP)))
                        {
                            var s = new Scoring.ScoreNumber();
                            s.str = strings[j];
                            s.position = player.position;
                            s.position.Y = player.position.Y - 80 - j*16;
                            s.size = 19;
                            s.risespeed = 0.5f;
                            s.maxtime = 120;
                            if (j == 0)
                            {
                                s.rainbow = false;
                                s.c1 = Color.White;
                                s.c2 = Color.Pink;
                            }
                            else
                            {
                                s.rainbow = true;
                            }

                            // Blends both colours halfway to white. The rainbow entry runs this on
                            // whatever c1/c2 it already holds.
                            s.c1 = Color.Lerp(s.c1, Color.White, 0.5f);
                            s.c2 = Color.Lerp(s.c2, Color.White, 0.5f);

                            Scoring.scorenumbers.Add(s);
                        }
                    }
                }
            }
            if (player.alive && !Cheats.Active(Cheat.OneHP))
            {
                // A player at 1 hitpoint heals one point less. The total is then clamped to
                // GetMaxHP.
                if (player.hitpoints == 1)
                    heal--;
                if (player.hitpoints < player.GetMaxHP())
                    weaponbar.RefillSound();
                player.hitpoints += heal;
                if (player.hitpoints > player.GetMaxHP())
                    player.hitpoints = player.GetMaxHP();
            }

            if (Enemy.Randomized)
                dropchancemod *= 1.3f;

            if (wavenum < 6)
                dropchancemod *= 2;
            else if (wavenum < 11)
                dropchancemod *= 1.5f;

            // Extra ammo starts at +0.5 and fades linearly to zero by wave 10. For example, wave 5
            // gives 1.25, and wave 10 or later gives 1.
            ammomod = MathHelper.Clamp(MathHelper.Lerp(0.5f, 0, wavenum / 10f), 0, 1) + 1;

            if (!Cheats.Active(Cheat.Water))
            {
                // Forest floods only on odd 5-wave blocks that are not boss waves, with the target
                // set 200 below playheight. Otherwise the water is set back to playheight.
                if (terrainType == TerrainType.Forest)
                {
                    if (wavenumperterrain % 2 == 0 || lastwaspartofboss)
                    {
                        waterwavesremaining = 0;
                        waterleveltarget = playheight;
                    }
                    else
                    {
                        waterwavesremaining = 1;
                        waterleveltarget = playheight - 200;
                    }
                }
                else if (terrainType != TerrainType.Ocean)
                {
                    // An active flood counts down one wave at a time and sets the target back to
                    // playheight when it expires. With no flood, a wave past 20 has a 1-in-7
                    // chance to start one, and only terrains not excluded below can flood.
                    if (waterwavesremaining > 0)
                    {
                        waterwavesremaining--;
                        if (waterwavesremaining == 0)
                        {
                            waterleveltarget = playheight;
                        }
                    }
                    else if (wavenum > 20 && rand.Next(0, 7) == 0)
                    {
                        if (terrainType != TerrainType.Cave &&
                            terrainType != TerrainType.Factory &&
                            terrainType != TerrainType.Sky &&
                            terrainType != TerrainType.Volcano &&
                            terrainType != TerrainType.Space &&
                            terrainType != TerrainType.Desert)
                        {
                            // Next's upper bound is exclusive, so a flood lasts 2 or 3 waves with
                            // a target between 180 and 499.
                            waterwavesremaining = rand.Next(2, 4);
                            waterleveltarget = rand.Next(180, 500);
                        }
                    }
                }
            }

            Enemy.hixantExists = false;

            // Sized from maxtypesspawned, which the concentrated-wave roll may have cut to 1.
            // Every slot starts at -1.
            typesspawned = new int[maxtypesspawned];
            for (int i = 0; i < maxtypesspawned; i++)
                typesspawned[i] = -1;

            // Each wave moves every reject chance 20% of the way toward zero. For example, 0.5
            // becomes 0.4.
            for (int i = 0; i < rejectchance.Length; i++)
                rejectchance[i] = MathHelper.Lerp(rejectchance[i], 0, 0.2f);

            // Clears the previous slot-reel strings, then draws the same label twice at one
            // position, once with the highlight effect and once with the outline effect.
            font.EraseStrings(0, 0, AppearEffect.SlotReel, 0);
            font.DrawStringCenter(0, 0,
                          "Wave " + wavenum,
                          new Vector2(screenwidth/2, screenheight - 12), Color.White, 25, 25, AppearEffect.SlotReel,
                          0, FontEffect.Highlight);
            font.DrawStringCenter(0, 0,
                          "Wave " + wavenum,
                          new Vector2(screenwidth / 2, screenheight - 12), Color.White, 25, 25, AppearEffect.SlotReel,
                          0, FontEffect.Outline);

            if (IsBossWave(wavenum))
            {
                if (IsMidbossWave(wavenum))
                {
                    int iterations1 = 0;
                    int iterations1max = 10000;

                    int modtSpawn = 0;

                    // Picks a random row of deltaspawns. It rerolls while the pick is in
                    // previousbosses (within the iteration budget), while the row's minimum wave
                    // in column 2 exceeds wavenum, or while DoNotSpawn rejects the row's type
                    // pair.
                    modtSpawn = rand.Next(0, deltaspawns.GetLength(0));
                    while (previousbosses.Contains(modtSpawn) &&
                           iterations1 < iterations1max ||
                           deltaspawns[modtSpawn, 2] > wavenum ||
                           DoNotSpawn(deltaspawns[modtSpawn, 0],deltaspawns[modtSpawn, 1]))
                    {
                        modtSpawn = rand.Next(0, deltaspawns.GetLength(0));
                        iterations1++;
                        // Every 10000 rerolls, the oldest quarter of previousbosses (at least one
                        // entry) is dropped, and the budget restarts so that more rows become
                        // eligible.
                        if (iterations1 == iterations1max)
                        {
                            int remLength = previousbosses.Count() / 4;

                            if (remLength < 1 && previousbosses.Count() > 0)
                                remLength = 1;

                            for (int i = 0; i < remLength; i++)
                                previousbosses.RemoveAt(0);
                            iterations1 = 0;
                        }
                    }

                    // The number of waves since this boss first became eligible. It is never
                    // negative because the loop rejects rows whose minimum wave exceeds wavenum.
                    int trueposition = wavenum - deltaspawns[modtSpawn, 2];

                    previousbosses.Add(modtSpawn);
                    // Once the history covers as many entries as the table has rows, its oldest
                    // quarter is dropped so that repeats become possible again.
                    if (previousbosses.Count() >= deltaspawns.GetLength(0))
                    {
                        int remLength = previousbosses.Count()/4;
                        for (int i = 0; i < remLength; i++)
                            previousbosses.RemoveAt(0);
                    }

                    // Scales 5 per wave past eligibility from 200, capped at 400 (reached at 40
                    // waves). The last argument is that distance capped at 100 and divided by 100,
                    // giving a value from 0 to 1.
                    int evilAdd = trueposition*5 + 200;
                    if (evilAdd > 400)
                        evilAdd = 400;
                    bossspawner = new BossSpawner(deltaspawns[modtSpawn, 0], deltaspawns[modtSpawn, 1], 3,
                                                  evilAdd, Math.Min(trueposition, 100)/(float) 100);
                    enemyspawndelay = 300;
                    threatmod /= 2;
                }
                else
                {
                    if (!desibonexists)
                    {
                        // GetEndlessLoopPoint returns 81, so this counts completed terrain cycles.
                        // For example, wave 90 gives 1 and a bonus of 300.
                        int loops = wavenum / GetEndlessLoopPoint();
                        bossspawner = new BossSpawner(GetBossType(terrainType), loops, 0, loops * 300, 0);
                    }
                    else
                    {
                        bosswarning = new BossWarning("", new string[0], "", true);
                    }
                    enemyspawndelay = 300;
                    threatmod /= 3;
                }
            }

            // Each non-first Factory wave shortens the crusher delay by 1800, down to a floor of
            // 200. Any other terrain, or the first wave, sets it to -1.
            if (terrainType == TerrainType.Factory && !firstwave)
            {
                crusherdelay -= 1800;
                if (crusherdelay < 200)
                {
                    crusherdelay = 200;
                return;
                }
            } else
            {
                crusherdelay = -1;
            }

            
        }

        /// <summary>
        /// Each terrain covers two 5-wave blocks, and the eight-entry cycle repeats every 80 waves.
        /// For example, wavenum 23 gives block 4, then 4 / 2 = 2, which is Forest.
        /// </summary>
        public static TerrainType GetTerrainType(int wavenum)
        {
           

            int wavenumperterrain = wavenum / 5;

            TerrainType[] order = new TerrainType[8];
            order[0] = TerrainType.Normal;

            order[1] = TerrainType.Factory;
            order[2] = TerrainType.Forest;
            order[3] = TerrainType.Sky;
            order[4] = TerrainType.Cave;
            order[5] = TerrainType.Desert;
            order[6] = TerrainType.Volcano;
            order[7] = TerrainType.Space;

            return order[(wavenumperterrain / 2) % order.Length];
        }

        /// <summary>
        /// Steps from 11 in 5s until the terrain is Normal again. Waves 11 to 76 map to the other
        /// terrains, and 81 gives block 16, then 8 % 8 = 0, so the method returns 81.
        /// </summary>
        public static int GetEndlessLoopPoint()
        {
            int iterator = 11;

            while (GetTerrainType(iterator) != TerrainType.Normal)
                iterator = iterator + 5;

            return iterator;
        }

        /// <summary>
        /// The texture index depends on terrain and on whether the 5-wave block is even. Several
        /// terrains use the same index for both halves.
        /// </summary>
        public int GetGroundType(int wavenum, TerrainType terrain)
        {
            int wavenumperterrain = wavenum / 5;

            bool isEven = wavenumperterrain % 2 == 0;

            int tex = 0;
            switch (terrain)
            {
                case TerrainType.Normal:
                    tex = isEven ? 0 : 1;
                    break;
                case TerrainType.Factory:
                    tex = isEven ? 5 : 5;
                    break;
                case TerrainType.Forest:
                    tex = isEven ? 1 : 1;
                    break;
                case TerrainType.Sky:
                    tex = isEven ? 6 : 6;
                    break;
                case TerrainType.Cave:
                    tex = isEven ? 2 : 1;
                    break;
                case TerrainType.Volcano:
                    tex = isEven ? 2 : 4;
                    break;
                case TerrainType.Space:
                    tex = isEven ? 3 : 7;
                    break;
                case TerrainType.Desert:
                    tex = isEven ? 6 : 6;
                    break;
                case TerrainType.Ocean:
                    tex = isEven ? 0 : 2;
                    break;
            }

            if (Enemy.Randomized)
                tex = (int)((((long)wavenumperterrain * Enemy.Randomseed) + Enemy.Randomseed) % maxgroundtex);

            return tex;
        }

        public string GetTerrainName(TerrainType t)
        {
            string terrainTypeString = t.ToString();
            // Checks the numeric value 0 separately from the named cases, so whichever enum member
            // has value 0 is shown as "Cyberspace".
            if ((int)t == 0)
                terrainTypeString = "Cyberspace";
            if (t == TerrainType.Space)
                terrainTypeString = "Nebula";
            if (t == TerrainType.Random)
                terrainTypeString = "Completely Random";
            return terrainTypeString;
        }

        /// <summary>
        /// Appends how many 5-wave steps, counted back from wavenum, fall in terrains with the same
        /// display name. For example, 28 is Forest, stepping to 23 (Forest) and 18, 13, 8, 3 (not
        /// Forest), which gives "Forest 2". Any wavenum of 5 or less is always 1.
        /// </summary>
        public string GetFullTerrainName(int wavenum)
        {
            string tname = GetTerrainName(GetTerrainType(wavenum));
            int count = 1;
            while (true)
            {
                if (wavenum <= 5)
                    break;
                wavenum -= 5;
                if (GetTerrainName(GetTerrainType(wavenum)) == tname)
                    count++;
            }

            return tname + " " + count;
        }
    }
}
