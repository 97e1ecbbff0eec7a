/*
 * Runs a boss entrance in two stages. BossSpawner's constructor builds the boss enemy but leaves
 * it idle, works out its display name and attack names, and installs a BossWarning in
 * Main.bosswarning. From then on both classes are updated once per frame, and neither advances
 * until Main.terrainfadepercent reaches 1. BossWarning plays klaxons, draws the warning banner and
 * shows the name and attack list. BossSpawner meanwhile picks a spot clear of terrain, fuses the
 * boss into a Hixant there at frame 60 and spawns escort enemies until frame 180.
 * BossSpawner.Update reports completion once Main.bosswarning is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace kitty {
    #region BossSpawner

    /// <summary>
    /// Drives one boss spawn across frames; the caller keeps calling Update until it returns true.
    /// </summary>
    public class BossSpawner {

        private int enemytype;
        private int enemysubtype;
        private int enemyversion;
        private int timer;
        /// <summary>
        /// Rows of enemy type and subtype, with an optional third column holding a fixed version;
        /// escorts are picked from these rows.
        /// </summary>
        private int[,] possibletypes;
        private int enemyhitpointadd;
        private float deltalevel;
        /// <summary>
        /// Set when the boss version is 3; this switches escort spawning to the slower path where
        /// the first escort is corrupted.
        /// </summary>
        private bool overclock = false;
        /// <summary>
        /// Chooses the inverted Hixant and the "super" warning banner; in Mission mode it simply
        /// follows Main.hardmode.
        /// </summary>
        private bool supereffect = false;
        private Main.Enemy spawnedenemy;
        private Vector2 centerpos;
        /// <summary>
        /// Set from a '{' or '}' prefix on a resolved attack name and handed to the Hixant at frame
        /// 60.
        /// </summary>
        private string backgroundchange = "";

        /// <summary>
        /// Escorts being absorbed into the boss; the Hixant receives this same list object, so
        /// later additions are shared with it.
        /// </summary>
        private List<Main.Enemy> fusingenemies = new List<Main.Enemy>();

        /// <summary>
        /// Spawns the boss immediately but marks it donothing, and stops terrain generation until
        /// Update finishes.
        /// </summary>
        public BossSpawner(int EnemyType, int EnemySubtype, int EnemyVersion, int EnemyHitpointAdd, float DeltaLevel) {
            enemytype = EnemyType;
            enemysubtype = EnemySubtype;
            enemyversion = EnemyVersion;
            Main.generateterrain = false;
            // SpawnAuto reads the static nextversion, so it must be set before the call.
            Main.Enemy.nextversion = enemyversion;
            Main.Enemy enemy = Main.Enemy.SpawnAuto(enemytype, enemysubtype, 0);
            string[] attackname = enemy.GetAttackNames();
            // Attack names beginning with a digit are slot placeholders; they are replaced with
            // shot names from the randomised table or from the boss's own bossshotids.
            if (Main.Enemy.Randomized || enemy.bossshotids != null) {
                for (int a = 0; a < attackname.Length; a++) {
                    // The digit is the slot index passed to GetRandShotId or used to index
                    // bossshotids.
                    if (attackname[a][0] >= '0' && attackname[a][0] <= '9') {
                        int id;
                        if (Main.Enemy.Randomized) {
                            id = enemy.GetRandShotId(int.Parse(attackname[a][0].ToString()), 0);
                        } else {
                            id = enemy.bossshotids[int.Parse(attackname[a][0].ToString())];
                        }
                        attackname[a] = enemy.GetRandShotInfo(id, Main.Enemy.RandShotInfoType.name);
                        if (attackname[a] == "Unique") {
                            attackname[a] = enemy.GetUniqueAttackName();
                        }
                        // The prefix is left on the name, because BossWarning uses the same prefix
                        // to pick an alternate font.
                        if (attackname[a].Length > 0 && attackname[a][0] == '{') {
                            backgroundchange = "bg-fallen";
                        }
                        if (attackname[a].Length > 0 && attackname[a][0] == '}') {
                            backgroundchange = "bg-throne";
                        }
                    }
                }
            } else {
                // Without a shot table, only the digit prefix is dropped, so "2Laser" becomes
                // "Laser".
                for (int a = 0; a < attackname.Length; a++) {
                    if (attackname[a][0] >= '0' && attackname[a][0] <= '9') {
                        attackname[a] = attackname[a].Remove(0, 1);
                    }
                }
            }
            // Version 3 gets the overclock treatment and, outside Mission mode, never gets the
            // super prefixes.
            overclock = (enemy.version == 3);
            string size = "";
            string tithe = "";
            if (Main.gamemode == Main.GameMode.Mission) {
                supereffect = Main.hardmode;
            } else {
                supereffect = (enemy.version != 3);
                if (supereffect) {
                    string[] sizearray = new string[] { "", "Super", "Mega", "Hyper Giga", "Mega Hyper", "Super Ultra Giga", "Super Mega Ultra Hyper Giga" };
                    string[] tithearray = new string[] { "", "", "", "", "Ultra", "Turbo", "Omega Ultra Turbo Deluxe" };
                    // Subtypes past the end of the tables use the last entry. For example, subtype
                    // 4 yields "Mega Hyper " + name + " Ultra", and subtype 9 yields the longest
                    // pair.
                    if (EnemySubtype >= sizearray.Length) {
                        size = sizearray[sizearray.Length - 1];
                        tithe = tithearray[tithearray.Length - 1];
                    } else {
                        size = sizearray[EnemySubtype];
                        tithe = tithearray[EnemySubtype];
                    }
                    if (size != "") {
                        size += " ";
                    }
                    if (tithe != "") {
                        tithe = " " + tithe;
                    }
                }
            }
            // The assembled name, attack list, title and super flag are all fixed here; the
            // warning only renders them.
            Main.bosswarning = new BossWarning(size + enemy.GetName() + tithe, attackname, enemy.GetTitle(), supereffect);
            Main.bosses = new List<Main.Enemy>();
            // Clears health bars left over from earlier bosses before the new one appears.
            for (int a = 0; a < Main.Enemy.healthbardisplay.Length; a++) {
                Main.Enemy.healthbardisplay[a] = null;
            }
            possibletypes = enemy.GetComponentTypes();
            enemyhitpointadd = EnemyHitpointAdd;
            deltalevel = DeltaLevel;
            spawnedenemy = enemy;
            enemy.donothing = true;
        }

        /// <summary>
        /// Returns true only once Main.bosswarning has been set to null, then erases the font slots
        /// and, outside Mission mode, turns terrain generation back on.
        /// </summary>
        public bool Update(Font font) {
            // Nothing advances, including the timer, while the terrain is still fading in.
            if (Main.terrainfadepercent < 1.0f) {
                return false;
            }
            // Escorts being fused stay invincible throughout; from frame 60, when the Hixant
            // exists, they are also hidden and flagged as overclocked.
            foreach (Main.Enemy e in fusingenemies) {
                e.invincible = true;
                if (timer >= 60) {
                    e.isBeingOverclocked = true;
                    e.donotdraw = true;
                }
            }
            // Runs once, before the first increment, to pick the spawn centre.
            if (timer == 0) {
                int counter = 0;
                // The seed is always 0 here, so the sequence of fallback positions is the same on
                // every spawn.
                System.Random rand = new System.Random(timer * 139);
                Vector2 testpos = new Vector2(400, 250 + Main.cameray);
                bool issomethinginside = true;
                while (issomethinginside) {
                    issomethinginside = false;
                    // Tests rings of radius 0 to 40 in steps of 10, at every 10 degrees; a terrain
                    // value of 2 or more counts as blocked.
                    for (int lenscan = 0; lenscan < 50; lenscan += 10) {
                        for (int angscan = 0; angscan < 360; angscan += 10) {
                            if (Main.TerrainCheckSpecific(testpos + Main.AngleToVector(MathHelper.ToRadians(angscan)) * lenscan - new Vector2(Main.camera, 0)) >= 2) {
                                issomethinginside = true;
                            }
                        }
                    }
                    if (issomethinginside) {
                        // Random retries may reach 10 pixels lower with each attempt, capped at
                        // the playable bottom edge.
                        testpos = new Vector2(rand.Next(0, Main.playwidth), rand.Next(0 + Main.screentopthreshold + Main.cameray, Math.Min(250 + counter * 10 + Main.cameray, Main.playheight - Main.screenbottomthreshold + Main.cameray)));
                    }
                    counter++;
                    // After 60 attempts it gives up and uses the default centre (400, 250 below
                    // the camera top) even if that spot is blocked.
                    if (counter >= 60) {
                        testpos = new Vector2(400, 250 + Main.cameray);
                        issomethinginside = false;
                    }
                }
                centerpos = testpos;
                // Stored relative to the horizontal camera; Main.camera is added back wherever a
                // world position is needed.
                centerpos.X -= Main.camera;
            }
            timer++;
            // At frame 60 a terrain hole of radius 60 is cleared, and the boss is created through
            // a Hixant that fuses the already spawned enemy.
            if (timer == 60) {
                Main.DestroyTerrainCircle(centerpos + new Vector2(Main.camera, 0), 60, 10f, 4);
                Main.Hixant hixant = new Main.Hixant(0, 0, centerpos + new Vector2(Main.camera, 0), false);
                hixant.isOverclock = overclock;
                hixant.isInvert = supereffect;
                // Endless volcano overclock bosses lose 30% of their health before the flat bonus
                // is added, e.g. 1000 becomes 700 + enemyhitpointadd.
                if (Main.gamemode == Main.GameMode.Endless && Main.terrainType == Main.TerrainType.Volcano && spawnedenemy.version == 3) {
                    spawnedenemy.hitpoints = (int)(spawnedenemy.hitpoints * 0.7f);
                    spawnedenemy.hitpointmax = (int)(spawnedenemy.hitpointmax * 0.7f);
                }
                spawnedenemy.hitpoints += enemyhitpointadd;
                spawnedenemy.hitpointmax += enemyhitpointadd;
                hixant.enemyoverride = true;
                hixant.enemyoverridetype = -1;
                hixant.fusedenemies = new List<Main.Enemy>();
                hixant.fusedenemies.Add(spawnedenemy);
                hixant.backgroundchange = backgroundchange;
                hixant.CreateEnemy(false);
                // Assigned after CreateEnemy, so the Hixant sees the live list that later
                // corrupted escorts are added to.
                hixant.fusingenemies = fusingenemies;
            }
            if (!overclock && timer == 120) {
                if (Main.gamemode == Main.GameMode.Endless) {
                    Sound.MusicPreLoad(3, 4, 300, 300, 1f);
                }
            }
            // Reseeded every frame from the enemy count and timer, so escort choices are
            // repeatable for the same state.
            System.Random rand2 = new System.Random(Main.enemies.Count() * 139 + timer * 129);
            // Normal escorts appear on frames 7, 14 and so on up to 175, which is 25 spawns, each
            // of a random type row.
            if (!overclock && timer % 7 == 0 && timer < 180) {
                int randptype = rand2.Next(0, possibletypes.GetLength(0));
                if (possibletypes.GetLength(1) >= 3) {
                    Main.Enemy.nextversion = possibletypes[randptype, 2];
                } else {
                    // Without a version column, the version cycles with time; at timer 84 with
                    // enemyversion 3 it is (84/12)%3 = 1. Math.Max guards against enemyversion 0.
                    Main.Enemy.nextversion = (timer / 12) % Math.Max(enemyversion, 1);
                }
                Main.Enemy.SpawnAuto(possibletypes[randptype, 0], possibletypes[randptype, 1], Main.enemythreat[enemytype, enemysubtype % 3]);
            }
            // Overclock escorts appear every 9 frames (9 to 171, 19 spawns) and always use the
            // first type row.
            if (overclock && timer % 9 == 0 && timer < 180) {
                bool iscorrupting = (timer == 9);
                int randptype = 0;
                if (possibletypes.GetLength(1) >= 3) {
                    Main.Enemy.nextversion = possibletypes[randptype, 2];
                } else {
                    // Version comes from the health bonus: 120/50 = 2.4, which is clamped and
                    // truncated to 2; type 1 subtype 0 is held to at most 1.
                    Main.Enemy.nextversion = (int)MathHelper.Clamp((float)enemyhitpointadd / 50, 0, 2);
                    if (enemytype == 1 && enemysubtype == 0 && Main.Enemy.nextversion == 2) {
                        Main.Enemy.nextversion = 1;
                    }
                }
                Main.Enemy newenemy = null;
                int distloop = 0;
                // Retries until the spawn succeeds, scattering each new try by a random offset up
                // to 2 pixels per failed attempt.
                while (newenemy == null || newenemy.couldnotspawn) {
                    Vector2 pos = centerpos + new Vector2(Main.camera, 0);
                    pos += Main.AngleToVector(Main.RandAngle()) * 2 * Main.RandUnit() * distloop;
                    newenemy = Main.Enemy.SpawnAuto(possibletypes[randptype, 0], possibletypes[randptype, 1], Main.enemythreat[enemytype, enemysubtype % 3], pos, iscorrupting);
                    distloop++;
                }
                // Only the first overclock escort (timer 9) is corrupting; its huge health keeps
                // it alive until it is fused into the boss.
                if (iscorrupting) {
                    newenemy.hitpoints = 1000000;
                    newenemy.hitpointmax = 1000000;
                    fusingenemies.Add(newenemy);
                }
            }
            // The spawner finishes only when the warning has been removed.
            if (Main.bosswarning == null) {
                font.EraseStrings(0, 0, AppearEffect.SlotReel, 0f);
                if (Main.gamemode != Main.GameMode.Mission) {
                    Main.generateterrain = true;
                }
                return true;
            }
            return false;
        }

    }

    #endregion BossSpawner

    #region BossWarning

    /// <summary>
    /// Shows the boss warning banner and text, timed in phases of phasetime frames.
    /// </summary>
    public class BossWarning {

        /// <summary>
        /// Static, so every instance shares it; Update resets it to 25 on each call.
        /// </summary>
        static int phasetime = 25;

        string bossname;
        string[] bossattacks;
        string bosstitle;
        int timer;
        bool isSuper;

        /// <summary>
        /// Each occurrence of the third Greek glyph is spelled out as "delta" before the name is
        /// uppercased.
        /// </summary>
        public BossWarning(string BossName, string[] BossAttacks, string BossTitle, bool isSuper) {
            this.isSuper = isSuper;
            bossname = BossName;
            for (int a = 0; a < bossname.Length; a++) {
                if (bossname[a] == Font.Greek(3)) {
                    bossname = bossname.Remove(a, 1);
                    bossname = bossname.Insert(a, "delta");
                }
            }
            bossname = bossname.ToUpper();
            bossattacks = BossAttacks;
            bosstitle = BossTitle;
            timer = 0;
        }
        
        /// <summary>
        /// Klaxons sound first, the text appears at frame 175, and at frame 375 the text is erased
        /// and true is returned.
        /// </summary>
        public bool Update(Font font) {
            if (Main.terrainfadepercent < 1.0f) {
                return false;
            }
            if (isSuper) {
                phasetime = 25;
            } else {
                phasetime = 25;
            }
            // The normal banner sounds at 0, 75 and 150; the super banner sounds at 0, 80 and 160,
            // each time as three detuned overlapping klaxons.
            int klaxontime = phasetime * 3;
            if (isSuper) {
                klaxontime = 80;
            }
            
            if (timer == 0 || timer == klaxontime || timer == klaxontime * 2) {
                if (isSuper) {
                    Sound.Play("klaxon", 0.5f, 0);
                    Sound.Play("klaxon", 0.5f, -0.2f);
                    Sound.Play("klaxon", 0.5f, -0.4f);
                } else {
                    Sound.Play("klaxon", 0.6f, 0);
                }
            }

            timer++;
            if (timer == phasetime * 7) {
                font.EraseStrings(3, 198, AppearEffect.StretchVertical, 2f);
                // Centres the block vertically around 350; with 3 attacks, 350 - (60+75)/2 in
                // integer math gives 283. Super adds 50 to leave room for the title.
                float theight = 350 - ((bossattacks.Count() * 20 + 55 + 20) / 2);
                if (isSuper) {
                    theight += 50;
                }
                if (bossattacks.Count() > 0) {
                    font.UseAltFont(1);
                    font.DrawStringCenter(3, 198, "- attacks -",
                        new Vector2(400, theight + 33),
                        new Color(255, 255, 0), 35, 25, AppearEffect.Matrix, 2f, FontEffect.None);
                    // Each line's position depends only on its index, so the reverse loop affects
                    // draw order, not layout. The '{' and '}' prefixes select alt fonts 2 and 3
                    // and are stripped.
                    for (int a = bossattacks.Count() - 1; a >= 0; a--) {
                        if (bossattacks[a].Length > 0 && bossattacks[a][0] == '{') {
                            font.UseAltFont(2);
                            font.DrawStringCenter(3, 198, bossattacks[a].Remove(0, 1).ToUpper(),
                                new Vector2(400, theight + 55 + a * 20),
                                new Color(255, 255, 255), 35, 25, AppearEffect.Matrix, 2f, FontEffect.None);
                        } else if (bossattacks[a].Length > 0 && bossattacks[a][0] == '}') {
                            font.UseAltFont(3);
                            font.DrawStringCenter(3, 198, bossattacks[a].Remove(0, 1).ToUpper(),
                                new Vector2(400, theight + 55 + a * 20),
                                new Color(255, 255, 255), 35, 25, AppearEffect.Matrix, 2f, FontEffect.None);
                        } else {
                            font.UseAltFont(1);
                            font.DrawStringCenter(3, 198, bossattacks[a].ToLower(),
                                new Vector2(400, theight + 55 + a * 20),
                                new Color(255, 255, 255), 35, 25, AppearEffect.Matrix, 2f, FontEffect.None);
                        }
                    }
                    // The title and name are drawn only inside the attack-count branch, so with no
                    // attacks no text appears.
                    if (isSuper) {
                        string titlerender = bosstitle;
                        if (titlerender == null || titlerender == "") {
                            titlerender = "";
                        }
                        string namerender = bossname + "!!";
                        font.UseAltFont(1);
                        int titlesize = 40;
                        // Shrinks the font one step at a time until the title fits 700 pixels and
                        // the name fits 650.
                        while (Font.GetStringWidth(titlerender, titlesize) > 700) {
                            titlesize--;
                        }
                        int namesize = 85;
                        while (Font.GetStringWidth(namerender, namesize) > 650) {
                            namesize--;
                        }
                        font.DrawStringCenter(3, 198, titlerender,
                            new Vector2(400, theight - 45),
                            Color.White, titlesize, 40, AppearEffect.TurboEdition, 30f / titlerender.Length, FontEffect.Boss);
                        font.UseAltFont(1);
                        // The name is drawn twice at the same spot, first with the Boss effect and
                        // then with the highlight effect over it.
                        font.DrawStringCenter(3, 198, namerender,
                            new Vector2(400, theight - 10),
                            Color.White, namesize, 60, AppearEffect.TurboEdition, 30f / namerender.Length, FontEffect.Boss);
                        font.UseAltFont(1);
                        font.DrawStringCenter(3, 198, namerender,
                            new Vector2(400, theight - 10),
                            Color.White, namesize, 60, AppearEffect.TurboEdition, 30f / namerender.Length, FontEffect.SmallHighlight);
                    } else {
                        font.UseAltFont(1);
                        font.DrawStringCenter(3, 198, bossname + "!!",
                        new Vector2(400, theight),
                        Color.White, 50, 40, AppearEffect.Matrix, 2f, FontEffect.Boss);
                    }
                }
            }
            // Erases the text slot and reports that the warning is finished.
            if (timer == phasetime * 15) {
                font.EraseStrings(3, 198, AppearEffect.StretchVertical, 2f);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads timer and phasetime only, so it shows whatever frame Update last reached.
        /// </summary>
        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
            Vector2 originmid = new Vector2(1024 / 2, 100);
            Vector2 patternshift = new Vector2(0, originmid.Y - 128);
            // With phasetime 25, phase 2 covers frames 50 to 74; frame 60 gives phase 2 and
            // percent 0.4.
            int patternstate = timer / phasetime;
            float patternstatepercent = ((float)timer / (float)phasetime) % 1f;
            float floatopaque;
            // The foreground fades in during phase 0, stays full through phase 6, fades out in
            // phase 7 and is hidden from frame 200 on.
            if (patternstate == 0) {
                floatopaque = patternstatepercent;
            } else if (patternstate == 7) {
                floatopaque = 1 - patternstatepercent;
            } else if (patternstate < 7) {
                floatopaque = 1;
            } else {
                floatopaque = 0;
            }
            float backopaque;
            // The background pulses three times: it rises in odd phases and falls in even ones.
            if (patternstate == 1 || patternstate == 3 || patternstate == 5) {
                backopaque = patternstatepercent;
            } else if (patternstate == 2 || patternstate == 4 || patternstate == 6) {
                backopaque = 1 - patternstatepercent;
            } else {
                backopaque = 0;
            }
            float grayscaleopaque;
            // Ramps from 0 to 1 across phases 1 to 3 and back down across phases 4 to 6; at frame
            // 60 it is 0.4/3 + 1/3, about 0.47.
            if (patternstate == 1) {
                grayscaleopaque = patternstatepercent / 3;
            } else if (patternstate == 2) {
                grayscaleopaque = patternstatepercent / 3 + 0.33333334f;
            } else if (patternstate == 3) {
                grayscaleopaque = patternstatepercent / 3 + 0.66666669f;
            } else if (patternstate == 4) {
                grayscaleopaque = 1 - patternstatepercent / 3;
            } else if (patternstate == 5) {
                grayscaleopaque = 1 - (patternstatepercent / 3 + 0.33333334f);
            } else if (patternstate == 6) {
                grayscaleopaque = 1 - (patternstatepercent / 3 + 0.66666669f);
            } else {
                grayscaleopaque = 0;
            }
            Vector2 position = new Vector2(400, (250 + 40));
            Vector2 boost = Vector2.One * 0.8f;
            // Super banners first draw five additive glow copies of strip 1, each starting 40
            // frames after the previous one.
            if (isSuper) {
                Main.warningfx.Parameters["reversed"].SetValue(patternstate < 4);
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                Main.warningfx.Begin();
                Main.warningfx.CurrentTechnique.Passes[0].Begin();
                for (int a = 0; a < 5; a++) {
                    // Each glow lasts 120 frames, growing from scale 0.8 to 1.6 while its
                    // brightness follows a sine arch.
                    float glowpercent = ((float)timer - (a * 40)) / 120;
                    if (glowpercent <= 1 && glowpercent >= 0) {
                        float glowopaque = (float)Math.Sin(glowpercent * MathHelper.Pi) * 0.8f;
                        spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y) + patternshift,
                            new Rectangle?(new Rectangle(0, 256, 1024, 256)),
                            new Color(Color.Lerp(Color.White, Color.Black, 1 - glowopaque), floatopaque),
                            0, originmid, boost * (1f + glowpercent), SpriteEffects.None, 0f);
                    }
                }
                Main.warningfx.CurrentTechnique.Passes[0].End();
                Main.warningfx.End();
                spriteBatch.End();
            }
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
            // The texture is four 256-pixel strips; strip 3 is drawn twice as an enlarged dark
            // band behind everything else.
            for (int a = 0; a < 2; a++) {
                spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                    new Rectangle?(new Rectangle(0, 256 * 3, 1024, 256)),
                    new Color(0, 0, 0, grayscaleopaque),
                    0, new Vector2(1024/2, 128-16), boost * 2.2f, SpriteEffects.None, 0f);
            }
            Color basecolor;
            if (isSuper) {
                basecolor = Color.Blue;
            } else {
                basecolor = Color.Red;
            }
            spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                    new Rectangle?(new Rectangle(0, 0, 1024, 256)),
                    new Color(basecolor, backopaque / 2),
                    0, new Vector2(1024/2, 128), boost, SpriteEffects.None, 0f);
            // The later layers shift up by originmid.Y - 128 = -28 pixels.
            position += patternshift;
            for (int a = 0; a < 3; a++) {
                spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                    new Rectangle?(new Rectangle(0, 256 * 2, 1024, 256)),
                    new Color(basecolor, grayscaleopaque),
                    0, originmid, boost, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
            if (isSuper) {
                basecolor = new Color(backopaque, 0, 0);
            } else {
                basecolor = new Color(backopaque, 0, 0);
            }
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
            spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                new Rectangle?(new Rectangle(0, 0, 1024, 256)),
                basecolor,
                0, originmid, boost, SpriteEffects.None, 0f);
            spriteBatch.End();
            // The shader's "reversed" flag is true for the first four phases and false afterwards.
            Main.warningfx.Parameters["reversed"].SetValue(patternstate < 4);
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
            Main.warningfx.Begin();
            Main.warningfx.CurrentTechnique.Passes[0].Begin();
            if (isSuper) {
                basecolor = Color.Yellow;
            } else {
                basecolor = new Color(1, backopaque / 2, backopaque / 2);
            }
            spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                new Rectangle?(new Rectangle(0, 256, 1024, 256)),
                new Color(basecolor, floatopaque),
                0, originmid, boost, SpriteEffects.None, 0f);
            spriteBatch.Draw(Main.warning, new Vector2(position.X, position.Y),
                new Rectangle?(new Rectangle(0, 256, 1024, 256)),
                new Color(1f, 1f, 1f, grayscaleopaque),
                0, originmid, boost, SpriteEffects.None, 0f);
            Main.warningfx.CurrentTechnique.Passes[0].End();
            Main.warningfx.End();
            spriteBatch.End();
        }
    }

    #endregion BossWarning
}
