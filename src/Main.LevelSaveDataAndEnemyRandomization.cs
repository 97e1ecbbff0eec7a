/*
 * Draws a mission icon's medal and error overlays, keeps one level's best normal and hard results
 * for judging cleared and perfect goals, and derives repeatable random traits for enemies. A
 * LevelSaveData works out its missionnum from its id and can add itself to Main.levelsaves.
 * IsBeaten and IsBeatenOnHard hand off to each other when a mission lacks one mode, and the icon
 * and IsPerfect read these checks and the linked save in other. The enemy methods seed
 * System.Random from the shared Main.Enemy.Randomseed and the enemy's type, typesub and enemytype,
 * so the same seed and type triple always give the same hue, shots and properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class MissionIcon
        {
            /// <summary>
            /// Draws the medal state for one icon slot. xoffset and yoffset are slot counts of 25
            /// pixels, so (2, 1) places the icon 50 pixels right and 25 pixels down from the icon's
            /// top-left corner. The medals are drawn at 0.6 × 0.85 × openpercent, and the
            /// placeholder layers at plain fractions of openpercent.
            /// </summary>
            private void DrawBeatenIcon(SpriteBatch spriteBatch, Texture2D happyfunmedal, float openpercent, bool beaten, Color color, int xoffset, int yoffset, int hardmode)
            {
                xoffset *= 25;
                yoffset *= 25;
                float medalscale = 0.85f;
                bool otherbeaten = false;
                // Matches "/savant" anywhere in the id, unlike the end-of-id test in
                // LevelSaveData.
                bool issavant = this.data.id.IndexOf("/savant") >= 0;
                // otherbeaten means the linked save for the other mode has been beaten. On hard, this
                // does not count when that mission has no hard mode.
                if (hardmode == 0 && this.data.other != null && this.data.other.IsBeaten(false))
                {
                    otherbeaten = true;
                }
                if (hardmode == 1 && this.data.other != null && this.data.other.IsBeatenOnHard(false) && !Main.NoHardMode(this.missionnum, 1 - Main.currentCharacter))
                {
                    otherbeaten = true;
                }
                // The 2-pixel drop applies only below the first row, because yoffset is already
                // scaled: a row of 1 becomes 25 and then 27.
                if ((beaten || otherbeaten) && yoffset > 0)
                {
                    yoffset += 2;
                }
                // The sprite at (128,0) and the one at (128,64) swap roles between savant and
                // other ids. For a savant id the first marks the linked save's clear and the
                // second marks this save's own clear; for any other id it is the reverse.
                if ((issavant && otherbeaten) || (!issavant && beaten))
                {
                    spriteBatch.Draw(happyfunmedal, this.position + new Vector2((float)(-this.width / 2 + xoffset), (float)(-this.height / 2 + yoffset)), new Rectangle?(new Rectangle(128, 0, 64, 64)), color, 0f, Vector2.One * 32f, 0.6f * openpercent * medalscale, SpriteEffects.None, 0f);
                }
                if ((!issavant && otherbeaten) || (issavant && beaten))
                {
                    spriteBatch.Draw(happyfunmedal, this.position + new Vector2((float)(-this.width / 2 + xoffset), (float)(-this.height / 2 + yoffset)), new Rectangle?(new Rectangle(128, 64, 64, 64)), color, 0f, Vector2.One * 32f, 0.6f * openpercent * medalscale, SpriteEffects.None, 0f);
                }
                // A save that isn't beaten gets a stacked placeholder from the (0,0) cell. A black
                // backing at 0.35 is added only when the linked save is beaten, then the tinted
                // cell at 0.3 and a black cell at 0.2 are drawn on top.
                if (!beaten)
                {
                    if (otherbeaten)
                    {
                        spriteBatch.Draw(happyfunmedal, this.position + new Vector2((float)(-this.width / 2 + xoffset), (float)(-this.height / 2 + yoffset)), new Rectangle?(new Rectangle(0, 0, 64, 64)), Color.Black, 0f, Vector2.One * 32f, 0.35f * openpercent, SpriteEffects.None, 0f);
                    }
                    spriteBatch.Draw(happyfunmedal, this.position + new Vector2((float)(-this.width / 2 + xoffset), (float)(-this.height / 2 + yoffset)), new Rectangle?(new Rectangle(0, 0, 64, 64)), color, 0f, Vector2.One * 32f, 0.3f * openpercent, SpriteEffects.None, 0f);
                    spriteBatch.Draw(happyfunmedal, this.position + new Vector2((float)(-this.width / 2 + xoffset), (float)(-this.height / 2 + yoffset)), new Rectangle?(new Rectangle(0, 0, 64, 64)), Color.Black, 0f, Vector2.One * 32f, 0.2f * openpercent, SpriteEffects.None, 0f);
                }
            }

            public void Delete()
            {
            }

            /// <summary>
            /// Draws nothing unless error holds text. Every layer takes its alpha from
            /// focuspercent, so the box fades with the icon's focus.
            /// </summary>
            public void DrawErrorMessage(SpriteBatch spriteBatch, Font font, Texture2D whitepixel, Texture2D gradienttrans)
            {
                if (this.error != "")
                {
                    int fontsize = 28;
                    // The box is the text width plus 15 pixels wide and the font size plus 5 tall,
                    // which at size 28 gives 33 pixels.
                    int boxwidth = Font.GetStringWidth(this.error, fontsize) + 15;
                    int boxheight = (int)(0 + (float)fontsize + 5f);
                    Vector2 boxcenter;
                    // The clamp keeps the whole box plus a font-size margin on screen. With
                    // boxwidth 215 and screenwidth 1280, boxwidth / 2 is 107 by integer division,
                    // so X stays between 135 and 1145.
                    boxcenter.X = (int)MathHelper.Clamp(this.position.X, (float)(boxwidth / 2 + fontsize), (float)(Main.screenwidth - boxwidth / 2 - fontsize));
                    boxcenter.Y = (int)(0 + position.Y);
                    if (this.isworldmarker)
                    {
                        boxcenter.Y = boxcenter.Y - 7f;
                    }
                    Rectangle destinationRectangle = new Rectangle((int)(0 + (float)(int)boxcenter.X) - boxwidth / 2, (int)(0 + (float)(int)boxcenter.Y) - boxheight / 2, boxwidth, boxheight);
                    // Each Inflate(-1, -1) shrinks the rectangle by one pixel per side. The result
                    // is a 1-pixel white rim, then a 1-pixel errorbordercolor ring, then the
                    // errorcolor1 fill with the gradient tinted by errorcolor2 laid over it.
                    spriteBatch.Draw(whitepixel, destinationRectangle, new Color(Color.White, this.focuspercent));
                    destinationRectangle.Inflate(-1, -1);
                    spriteBatch.Draw(whitepixel, destinationRectangle, new Color(this.errorbordercolor, this.focuspercent));
                    destinationRectangle.Inflate(-1, -1);
                    spriteBatch.Draw(whitepixel, destinationRectangle, new Color(this.errorcolor1, this.focuspercent));
                    spriteBatch.Draw(gradienttrans, destinationRectangle, new Color(this.errorcolor2, this.focuspercent));
                    // The text anchor is raised by half the font size, 14 pixels at size 28, so
                    // the text sits around the box center.
                    font.DrawStringCenterOneFrame(this.error, boxcenter + new Vector2(0f, (float)(-(float)fontsize) / 2f), new Color(Color.White, this.focuspercent), fontsize, fontsize);
                }
            }

            private static Vector2 highlightmove = new Vector2(-2f, -2f);
        }

        /// <summary>
        /// Best results for one level id. Normal-mode values use plain names and hard-mode values
        /// end in H. The time, score and damage targets are shared by both modes, while the kill
        /// threshold has a separate killmax and killmaxH.
        /// </summary>
        public class LevelSaveData
        {
            /// <summary>
            /// Unlike the other constructor, this one never registers the save. damage and damageH
            /// start at -1, which the damage updaters treat as no result yet, and missionnum stays
            /// -1.
            /// </summary>
            public LevelSaveData()
            {
                this.id = "";
                this.score = 0;
                this.scoreH = 0;
                this.targetscore = 0;
                this.targetdamage = 0;
                this.time = new Timer();
                this.timeH = new Timer();
                this.targettime = new Timer();
                this.killmax = 0;
                this.killmaxH = 0;
                this.kills = 0;
                this.killsH = 0;
                this.damage = -1;
                this.damageH = -1;
                this.missionnum = -1;
            }

            public LevelSaveData(string ID, int Score, int ScoreH, int TargetScore, Timer Time, Timer TimeH, Timer TargetTime, int Killmax, int KillmaxH, int Kills, int KillsH, int Damage, int DamageH, bool save)
            {
                this.id = ID;
                this.score = Score;
                this.scoreH = ScoreH;
                this.targetscore = TargetScore;
                this.time = Time;
                this.timeH = TimeH;
                this.targettime = TargetTime;
                this.kills = Kills;
                this.killsH = KillsH;
                this.killmax = Killmax;
                this.killmaxH = KillmaxH;
                this.damage = Damage;
                this.damageH = DamageH;
                this.targetdamage = 0;
                this.missionnum = -1;
                // Finds the mission index by prefix: "/" plus the boki or savant level name must
                // start the id. Every index is tested and the last match wins. If no index
                // matches, missionnum stays -1. The loop runs to Main.levels.Count, so levelsboki
                // and levelssavant are indexed over that range.
                int levelindex = 0;
                int levelcount = Main.levels.Count<string>();
                while (levelindex < levelcount)
                {
                    if (ID.IndexOf("/" + Main.levelsboki[levelindex]) == 0 || ID.IndexOf("/" + Main.levelssavant[levelindex]) == 0)
                    {
                        this.missionnum = levelindex;
                    }
                    levelindex++;
                }
                // Only when save is true does the record go into Main.levelsaves under its id.
                if (save)
                {
                    Main.levelsaves.Add(this.id, this);
                }
            }

            public bool IsBeatenOnHard(bool includecheats = false)
            {
                int charnum = 0;
                // "/savant" is 7 characters, so this tests whether the id ends with it. In that
                // case charnum 1 is passed to the mode checks, and otherwise 0.
                if (this.id.IndexOf("/savant") == this.id.Length - 7)
                {
                    charnum = 1;
                }
                // When the mission has no hard mode for this character, a normal clear counts as a
                // hard clear.
                if (Main.NoHardMode(this.missionnum + 1, charnum))
                {
                    return this.IsBeaten(includecheats);
                }
                // With includecheats, any nonzero total counts as beaten, including a negative
                // one. Without it, only a positive remaining time counts, so a total of -2 is
                // beaten only when cheats are included.
                if (includecheats)
                {
                    return this.timeH.AllRemaining(0) != 0L;
                }
                return this.timeH.AllRemaining(0) > 0L;
            }

            public bool IsBeaten(bool includecheats)
            {
                int charnum = 0;
                if (this.id.IndexOf("/savant") == this.id.Length - 7)
                {
                    charnum = 1;
                }
                // Mirrors IsBeatenOnHard: when there is no normal mode, a hard clear stands in for
                // the normal one.
                if (Main.NoNormalMode(this.missionnum + 1, charnum))
                {
                    return this.IsBeatenOnHard(includecheats);
                }
                if (includecheats)
                {
                    return this.time.AllRemaining(0) != 0L;
                }
                return this.time.AllRemaining(0) > 0L;
            }

            public bool WasBeatenButNowUpdated()
            {
                return this.time.Get(0) == -2;
            }

            public bool WasBeatenButNowUpdatedHardModeOnly()
            {
                return this.timeH.Get(0) == -2;
            }

            /// <summary>
            /// A goal index from 0 to 3 asks about one goal, in the order time, score, kills,
            /// damage from GetPerfectArray. The "/Marathon" id is never perfect. At least one
            /// stored time must be positive first, and with includeOther the linked save's times
            /// count too.
            /// </summary>
            public bool IsPerfect(int i = -1, bool normal = true, bool hard = true, bool includeOther = false)
            {
                hard = false;
                if (this.id == "/Marathon")
                {
                    return false;
                }
                if (!includeOther && this.time.AllRemaining(0) <= 0L && this.timeH.AllRemaining(0) <= 0L)
                {
                    return false;
                }
                if (includeOther && (this.other == null || this.other.time.AllRemaining(0) <= 0L) && (this.other == null || this.other.timeH.AllRemaining(0) <= 0L) && this.time.AllRemaining(0) <= 0L && this.timeH.AllRemaining(0) <= 0L)
                {
                    return false;
                }
                // i = -1 means fully perfect: all four goals met and the level also beaten on
                // hard.
                if (i == -1)
                {
                    return this.IsPerfect(0, normal, hard, includeOther) && this.IsPerfect(1, normal, hard, includeOther) && this.IsPerfect(2, normal, hard, includeOther) && this.IsPerfect(3, normal, hard, includeOther) && this.IsBeatenOnHard(false);
                }
                bool[] goals = this.GetPerfectArray(normal, hard);
                // With includeOther, a goal met in the linked save counts as met here.
                if (this.other != null && includeOther)
                {
                    return goals[i] || this.other.GetPerfectArray(normal, hard)[i];
                }
                return goals[i];
            }

            /// <summary>
            /// Judges a given result rather than the stored one. A goal counts only if its mode is
            /// beaten, except that a zero targettime or zero targetscore marks that goal as met
            /// outright. Kills are compared against killmax for normal and killmaxH for hard.
            /// </summary>
            public bool[] GetPerfectArray(Timer time, int score, int kills, int damage, bool normal, bool hard)
            {
                hard = false;
                if (normal && hard)
                {
                    bool[] normalgoals = this.GetPerfectArray(time, score, kills, damage, true, false);
                    bool[] hardgoals = this.GetPerfectArray(time, score, kills, damage, false, true);
                    for (int i = 0; i < normalgoals.Length; i++)
                    {
                        if (hardgoals[i])
                        {
                            normalgoals[i] = true;
                        }
                    }
                    return normalgoals;
                }
                bool hardbeaten = hard && this.IsBeatenOnHard(false);
                bool normalbeaten = normal && this.IsBeaten(false);
                // The indices are 0 time, 1 score, 2 kills and 3 damage. Time must beat
                // targettime, score must reach targetscore, kills must reach the threshold, and
                // damage must be at or below targetdamage.
                return new bool[]
                {
                    (time.LessThan(this.targettime, true) && normalbeaten) || (time.LessThan(this.targettime, true) && hardbeaten) || this.targettime.AllRemaining(0) == 0L,
                    (score >= this.targetscore && normalbeaten) || (score >= this.targetscore && hardbeaten) || this.targetscore == 0,
                    (kills >= this.killmax && normalbeaten) || (kills >= this.killmaxH && hardbeaten),
                    (damage <= this.targetdamage && normalbeaten) || (damage <= this.targetdamage && hardbeaten)
                };
            }

            /// <summary>
            /// The same goals judged from the stored fields. Here normal only asks whether normal
            /// results are checked; the normal time guard below stands in for the beaten test.
            /// </summary>
            public bool[] GetPerfectArray(bool normal, bool hard)
            {
                if (normal && hard)
                {
                    // Asking for both modes merges the two arrays element by element, so a goal
                    // met in either mode counts.
                    bool[] normalgoals = this.GetPerfectArray(true, false);
                    bool[] hardgoals = this.GetPerfectArray(false, true);
                    for (int i = 0; i < normalgoals.Length; i++)
                    {
                        if (hardgoals[i])
                        {
                            normalgoals[i] = true;
                        }
                    }
                    return normalgoals;
                }
                bool hardbeaten = hard && this.IsBeatenOnHard(false);
                // Example: with normal set and a stored normal time of 0, all four goals come back
                // false, even when a target is 0.
                if ((normal && this.time.AllRemaining(0) <= 0L) || (hardbeaten && this.timeH.AllRemaining(0) <= 0L))
                {
                    return new bool[4];
                }
                return new bool[]
                {
                    (this.time.LessThan(this.targettime, true) && normal) || (this.timeH.LessThan(this.targettime, true) && hardbeaten) || this.targettime.AllRemaining(0) == 0L,
                    (this.score >= this.targetscore && normal) || (this.scoreH >= this.targetscore && hardbeaten) || this.targetscore == 0,
                    (this.kills >= this.killmax && normal) || (this.killsH >= this.killmaxH && hardbeaten),
                    (this.damage <= this.targetdamage && normal) || (this.damageH <= this.targetdamage && hardbeaten)
                };
            }

            /// <summary>
            /// Higher score is better. Returns true only when the stored value changed, and the
            /// UpdateX methods below follow the same rule.
            /// </summary>
            public bool UpdateScore(int newscore)
            {
                if (newscore > this.score)
                {
                    this.score = newscore;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Lower time is better. A zero new time is rejected, and a stored time at or below
            /// zero counts as empty, so any nonzero new time replaces it.
            /// </summary>
            public bool UpdateTime(Timer newtime)
            {
                if (newtime.AllRemaining(0) == 0L)
                {
                    return false;
                }
                if (newtime.AllRemaining(0) < this.time.AllRemaining(0) || this.time.AllRemaining(0) <= 0L)
                {
                    this.time = newtime;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Higher kill count is better. Equal values leave the stored count as it is.
            /// </summary>
            public bool UpdateKills(int newkills)
            {
                if (newkills > this.kills)
                {
                    this.kills = newkills;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Lower damage is better, and -1 means nothing stored. Starting from -1, a new 5 is
            /// stored, a later 7 is refused and a later 3 replaces it.
            /// </summary>
            public bool UpdateDamage(int newdamage)
            {
                if (newdamage < this.damage || this.damage == -1)
                {
                    this.damage = newdamage;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Overwrites the normal kill threshold with no comparison and always returns true.
            /// </summary>
            public bool SetKillMax(int newkills)
            {
                this.killmax = newkills;
                return true;
            }

            /// <summary>
            /// Hard-mode counterpart of UpdateScore.
            /// </summary>
            public bool UpdateScoreH(int newscore)
            {
                if (newscore > this.scoreH)
                {
                    this.scoreH = newscore;
                    return true;
                }
                return false;
            }

            public bool UpdateTimeH(Timer newtime)
            {
                // As in UpdateTime, a zero time is never stored.
                if (newtime.AllRemaining(0) != 0L && (newtime.AllRemaining(0) < this.timeH.AllRemaining(0) || this.timeH.AllRemaining(0) <= 0L))
                {
                    this.timeH = newtime;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Hard-mode counterpart of UpdateKills.
            /// </summary>
            public bool UpdateKillsH(int newkills)
            {
                if (newkills > this.killsH)
                {
                    this.killsH = newkills;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Hard-mode counterpart of UpdateDamage, again with -1 as empty.
            /// </summary>
            public bool UpdateDamageH(int newdamage)
            {
                if (newdamage < this.damageH || this.damageH == -1)
                {
                    this.damageH = newdamage;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Overwrites the hard kill threshold with no comparison and always returns true.
            /// </summary>
            public bool SetKillMaxH(int newkills)
            {
                this.killmaxH = newkills;
                return true;
            }

            /// <summary>
            /// Key in Main.levelsaves and the source for both the savant test and the mission
            /// lookup.
            /// </summary>
            public string id;

            public int score;

            /// <summary>
            /// Zero makes the score goal count as met.
            /// </summary>
            public int targetscore;

            public Timer time;

            /// <summary>
            /// A zero total makes the time goal count as met.
            /// </summary>
            public Timer targettime;

            public int killmax;

            public int kills;

            public int damage;

            /// <summary>
            /// Both constructors set this to 0.
            /// </summary>
            public int targetdamage;

            public int scoreH;

            public Timer timeH;

            public int killmaxH;

            public int killsH;

            public int damageH;

            /// <summary>
            /// -1 when no level name prefixes the id.
            /// </summary>
            public int missionnum;

            /// <summary>
            /// The linked save, which may be null. The icon and IsPerfect with includeOther read
            /// it.
            /// </summary>
            public Main.LevelSaveData other;
        }

        public partial class Enemy
        {
            /// <summary>
            /// Computed once, then cached. A negative randomhue means not yet computed. The first
            /// Random's opening draw is thrown away and its second, scaled to 0–2000, is mixed into
            /// the seed of a second Random. Its draw in [0, 1) becomes the hue, which is the same
            /// for every enemy sharing the seed and type triple.
            /// </summary>
            public float GetRandomHue()
            {
                if (this.randomhue < 0f)
                {
                    Random seedrandom = new Random(Main.Enemy.Randomseed + this.typesub * 225 + this.type * 439 + this.enemytype * 703);
                    seedrandom.NextDouble();
                    Random huerandom = new Random(this.type * 139 + this.enemytype * 603 + this.typesub * 105 + (int)(seedrandom.NextDouble() * 2000.0) + Main.Enemy.Randomseed);
                    this.randomhue = (float)huerandom.NextDouble();
                }
                return this.randomhue;
            }

            /// <summary>
            /// Same as the three-argument overload with alwaysrandomize false.
            /// </summary>
            public int GetRandShotId(int id, float power)
            {
                return this.GetRandShotId(id, power, false);
            }

            public int GetRandShotId(int id, float power, bool alwaysrandomize)
            {
                // A preset boss shot list is used when the game isn't randomized or the enemy is
                // an Inkoyo, the slot exists in the list and randomizing isn't forced.
                if (this.bossshotids != null && (!Main.Enemy.Randomized || this is Main.Inkoyo) && id < this.bossshotids.Count<int>() && !alwaysrandomize)
                {
                    return this.bossshotids[id];
                }
                // Power is adjusted here, so the thresholds below see the modified value.
                power = this.GetPowerMod(power);
                // seedrandom and shotrandom depend on id, while slotrandom does not. Only one of
                // the two slot checks below can run for a single pick, and it uses slotrandom's
                // first draw, so every call on this enemy reserves the same slot from 0 to 2.
                Random seedrandom = new Random(Main.Enemy.Randomseed + this.typesub * 225 + this.type * 439 + this.enemytype * 703 + id * 70);
                Random slotrandom = new Random(Main.Enemy.Randomseed + this.typesub * 625 + this.type * 339 + this.enemytype * 603);
                seedrandom.NextDouble();
                Random shotrandom = new Random(this.type * 139 + this.enemytype * 603 + this.typesub * 105 + (int)(seedrandom.NextDouble() * 2000.0) + Main.Enemy.Randomseed + id * 20);
                // Next(0, 56) yields 0–55. A refused pick retries with id + 139. That makes new
                // seeds, and since the new id is at least 139 it can never equal the reserved
                // slot, so after any retry shots 38–40 and 52–54 are always refused.
                int pickedshot = shotrandom.Next(0, 56);
                if (pickedshot == 3)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                // Shot 3 is always refused. Shots 24, 43, 44, 34, 51, 9 and 55 are refused on a
                // coin flip from shotrandom, and 42 likewise but only below version 3.
                if (pickedshot == 24 && shotrandom.Next(0, 2) != 0)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if (pickedshot == 42 && shotrandom.Next(0, 2) != 0 && this.version < 3)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if ((pickedshot == 43 || pickedshot == 44) && shotrandom.Next(0, 2) != 0)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if ((pickedshot == 34 || pickedshot == 51) && shotrandom.Next(0, 2) != 0)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if ((pickedshot == 9 || pickedshot == 55) && shotrandom.Next(0, 2) != 0)
                {
                    return this.GetRandShotId(id + 139, power);
                }
                // Shots 38 to 40 are allowed only in the one slot chosen by slotrandom. They also
                // need a modified power of at least 2, unless the version is exactly 3, and are
                // barred when noforbiddenattacks is set.
                if ((pickedshot == 38 || pickedshot == 39 || pickedshot == 40) && (slotrandom.Next(0, 3) != id || (power < 2f && this.version != 3) || this.noforbiddenattacks))
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if ((pickedshot == 52 || pickedshot == 53 || pickedshot == 54) && (slotrandom.Next(0, 3) != id || (power < 2f && this.version != 3) || this.noforbiddenattacks))
                {
                    return this.GetRandShotId(id + 139, power);
                }
                // Shots whose eventflags contain 'S' are refused for random supers, and those
                // containing 'P' are refused outside randomized mode.
                if (this.israndomsuper && this.GetRandShotInfo(pickedshot, Main.Enemy.RandShotInfoType.eventflags).Contains('S'))
                {
                    return this.GetRandShotId(id + 139, power);
                }
                if (!Main.Enemy.Randomized && this.GetRandShotInfo(pickedshot, Main.Enemy.RandShotInfoType.eventflags).Contains('P'))
                {
                    return this.GetRandShotId(id + 139, power);
                }
                // A JumboExchikke that keeps shot 34 gets 51 instead.
                if (this is Main.JumboExchikke && pickedshot == 34)
                {
                    return 51;
                }
                return pickedshot;
            }

            /// <summary>
            /// True only in randomized mode, below version 3, and from wave 41 on or in Debug mode.
            /// The type and subtype must match the first super entry, or the second entry past wave
            /// 70. Example: at wave 50 a match on randomsuperid2 alone gives false.
            /// </summary>
            public static bool IsSuperPower(int type, int subtype, int version)
            {
                return Main.Enemy.Randomized && version < 3 && (Main.wavenum >= 41 || Main.gamemode == Main.GameMode.Debug) && ((Main.enemytypes[Main.Enemy.randomsuperid] == type && Main.enemysubtypes[Main.Enemy.randomsuperid] == subtype) || (Main.enemytypes[Main.Enemy.randomsuperid2] == type && Main.enemysubtypes[Main.Enemy.randomsuperid2] == subtype && Main.wavenum > 70));
            }

            /// <summary>
            /// Also requires a non-empty replacedshots and a non-boss enemy.
            /// </summary>
            public bool IsSuperPower(int type, int subtype)
            {
                return this.replacedshots.Length != 0 && !this.isBoss && Main.Enemy.IsSuperPower(type, subtype, this.version);
            }

            /// <summary>
            /// Version 3 and above gets an empty list. The list is otherwise seeded from the type
            /// triple, so repeat calls give the same rolls. The speed rolls are two independent
            /// 1-in-50 draws and also set basespeed, so calling this changes the enemy. The class
            /// rules append afterwards, so a value such as 102 can appear twice.
            /// </summary>
            public List<int> GetRandomProperties()
            {
                if (this.version >= 3)
                {
                    return new List<int>();
                }
                List<int> properties = new List<int>();
                Random proprandom = new Random(Main.Enemy.Randomseed + this.typesub * 125 + this.type * 539 + this.enemytype * 203);
                if (this.israndomsuper)
                {
                    properties.Add(109);
                }
                else if (proprandom.Next(0, 50) == 0 && !this.isBoss)
                {
                    this.basespeed = 2;
                    properties.Add(101);
                }
                else if (proprandom.Next(0, 50) == 0 && !this.isBoss)
                {
                    this.basespeed = 0;
                    properties.Add(102);
                }
                if (this is Main.Gomotra || this is Main.Kazaader)
                {
                    properties.Add(106);
                }
                if (this is Main.Leethee && this.enemytype == 2)
                {
                    properties.Add(14);
                }
                if (this is Main.Gehligrukai && this.enemytype != 2)
                {
                    properties.Add(102);
                }
                if (this is Main.Gehligrukai && this.enemytype == 2)
                {
                    properties.Add(103);
                }
                if (this is Main.Inensi && this.enemytype == 1)
                {
                    properties.Add(105);
                }
                if (this is Main.Waihnt && this.enemytype == 0 && this.version > 0)
                {
                    properties.Add(105);
                }
                if (this is Main.Fwaffen)
                {
                    properties.Add(24);
                }
                return properties;
            }

            /// <summary>
            /// Random supers double and add 2, so 1 becomes 4. Then basespeed above 1 halves the
            /// value, so the same super with basespeed 2 ends at 2. A plain enemy at power 1 stays
            /// below the 2 that shots 38–40 and 52–54 need outside version 3.
            /// </summary>
            public float GetPowerMod(float m)
            {
                if (this.israndomsuper)
                {
                    m *= 2f;
                    m += 2f;
                }
                if (this.basespeed > 1)
                {
                    m /= 2f;
                }
                return m;
            }









            private byte virsshotnum;

            /// <summary>
            /// Makes GetPowerMod double the power, refuses 'S'-flagged shots and gives property 109
            /// instead of the speed rolls.
            /// </summary>
            public bool israndomsuper;


            /// <summary>
            /// Mixed with type and enemytype into every seed above, so changing it changes the hue,
            /// shots and properties.
            /// </summary>
            public int typesub;

            public int enemytype;

            public float deltalevel;

            public int threat;

            public int score;

            public bool isBullet;

            public bool nokillincrement;

            public bool isFriendly;

            public bool takeFriendlyKnockback;

            public bool isFriendlyDamage;

            public bool noaddtoenemycounter;

            public bool isBoss;

            public int hitpointmax;

            public string name;

            public static Main.Enemy[] healthbardisplay;

            public static Main.Enemy[] healthbardisplayold;

            public static string[] healthbarname;

            public int healthbarrow;

            public int direction;

            public int weapondropsub;

            public int weapondropsub2;

            public int dropchance;

            public bool willdropweapon;

            public bool movedonconveyorinstandardcollision;

            public int spawnxpos;

            public float targetsizeoverride;

            public bool invincible;

            public bool donotspawnitems;

            public bool nodeatheffect;

            public bool deathcollision;

            public bool noithirandh;

            public bool invisible;

            public bool noaura;

            public int defense;

            public int endlessbossalivetime;

            public bool immunetokick;

            public bool immunetostomp;

            public bool spikeimmune;

            public bool acidimmune;

            public bool lavaimmune;

            public bool lavapillarimmune;

            public bool breakspikes;

            public bool criticalmessagewhenfrozen;

            public bool hit;

            public int hitdamage;

            public int fullhitdamage;

            public bool isDayelo;

            public bool isDayeloFake;

            public int dayeloVersion;

            public bool huechange;

            public bool ignorerandomcolor;

            public Vector2 position;

            public bool delete;

            public bool deleteimmediately;

            public bool hitthisframe;

            public Vector2 speed;

            public byte damagecolor;

            public int spawntimer;

            public int frame;

            public bool overrideautoloop;

            public bool isTarget;

            public bool isMetalTarget;

            public bool donothing;

            public bool processoffscreen;

            public bool smallerdeatheffect;

            public int deathdelay;

            public bool dead;

            public bool underwater;

            public static ContentManager Content;

            public float moltenpercent;

            public int stoptime;

            public int burntime;

            public bool burnresistant;

            public int[] burntype;

            public bool freezeimmune;

            public bool burnimmune;

            public bool drawOnTop;

            public bool drawOnBottom;

            public bool donotdraw;

            public bool drawoffscreen;

            public bool deltaaura;

            public bool ignoreHoming;

            public bool shadowmetal;

            public bool shadowmetaldrawoverride;

            public bool shadowmetalguardinsteadofimmune;

            private Main.Particle[] DeltaParticle;

            private float deltaparticlesize;

            private float deltaparticlespin;

            private List<Main.Particle> deltaparticlesfollow;

            public bool breakplatforms;

            /// <summary>
            /// When set, shots 38–40 and 52–54 are always refused in GetRandShotId.
            /// </summary>
            public bool noforbiddenattacks;

            public bool donewithrandomshots;

            public bool vulnerabletoenemyshots;

            public int enemyshotinvincibilitytime;

            public bool isBeingOverclocked;

            public bool interactWithPerbegs;

            public Rectangle perbegHitbox;

            public int thronetime;

            public int minionshotid;

            public bool bossinitialized;

            public int bossdespawntimer;

            public bool alwaysflashred;

            private int optionnum;

            private int upgradenum;

            public bool couldnotspawn;
        }
    }
}
