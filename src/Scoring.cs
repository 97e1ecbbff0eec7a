/*
 * Keeps the run's score, combo and multiplier, plus lifetime counters and endless high scores per
 * mode and character. AddScore adds points scaled by the current multiplier, spawns floating score
 * numbers, extends the combo timer and records which weapon ids scored. Update drains the combo
 * timer, breaks the combo when it reaches zero, recomputes the multiplier and rolls the on-screen
 * score digits one step at a time. Draw renders the floating numbers, the combo gauge, the combo
 * count and the multiplier readout. Init must run before the others because it allocates the lists
 * and digit buffers they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    // static for performance
    //      (would otherwise have to pass around references constantly in many functions)
    public static class Scoring
    {

        // ==================================== SCORE ==============================
        public static int score = 0;

        /// <summary>
        /// Advances by 1/3 per Update, so the score digits are refreshed about every third Update.
        /// </summary>
        private static float scoredisplaytimer = 0;
        /// <summary>
        /// Set once per run by Update when an endless score reaches the stored high score; it turns
        /// the score digits yellow and is cleared by Init.
        /// </summary>
        public static bool beathighscore = false;

        /// <summary>
        /// Gates all of AddScore; toggled by ScoreOff and ScoreOn.
        /// </summary>
        private static bool scoreactive;
        /// <summary>
        /// Number of decimal digits in the last refreshed score, never less than 1.
        /// </summary>
        private static int totaldigits;
        /// <summary>
        /// Count of positive scoring calls since the combo last broke; Update zeroes it when
        /// combotimer reaches 0.
        /// </summary>
        private static int combo;


        // ================================= SAVED STATS ============================

        // damage dealt / taken
        public static long playerdamage = 0;
        public static long enemydamage = 0;
        public static long deaths = 0;

        /// <summary>
        /// Raised only outside training and debug mode and when Cheats.AllowSave is true.
        /// </summary>
        public static long maxcombo = 0;
        /// <summary>
        /// Raised by RecalculateMultiplier on every Update, with no mode or cheat check.
        /// </summary>
        public static float maxmultiplier = 1;

        public static int shotsblocked = 0;
        public static int shotsperfectblocked = 0;

        public static ulong totalexplosions = 0;
        public static ulong totalexplosionsthissession = 0;


        public static long highestwavenormal = 0;
        public static long totalwavesnormal = 0;

        public static long endlesshighscorenormalboki = 0;
        public static long endlesshighscorenormalsavant = 0;


        public static long highestwaverandom = 0;
        public static long totalwavesrandom = 0;

        public static long endlesshighscorerandomboki = 0;
        public static long endlesshighscorerandomsavant = 0;


        /// <summary>
        /// Outside code sets this to pause combo drain; Update clears it after each check, so it
        /// pauses only a single Update unless set again.
        /// </summary>
        public static bool stopcombodrain = false;


        public static long timesplayed = 0;
        public static long endlessplayed = 0;
        public static long missionsplayed = 0;


        public static int mostenemieshitbyhat = 0;

        public static int penguinskicked = 0;

        public static Timer virstime = new Timer();
        public static Timer dengrahxtime = new Timer();
        public static Timer inensitime = new Timer();
        public static Timer vopilatime = new Timer();

        public static bool savanttutorialplayed = false;

        /// <summary>
        /// Mode 1 spawns two floating numbers (raw points and the multiplier) and shows the
        /// multiplier split into its two parts; any other value spawns one number with the
        /// multiplied points.
        /// </summary>
        public static byte scoringmode = 0; // 0: Tap Zone   1: Number Overlay

        // ===============================================================================


		// helper functions
        public static void Init()
        {
            // Resets per-run state only; the lifetime counters and high scores are left alone.
            score = 0;
            scoredisplaytimer = 0;
            combo = 0;
            combodrainspeed = 0;
            combotimer = 0;
            comboweapons = new List<int>();
            multiplier = 1;
            scoreactive = true;

            stopcombodrain = false;

            // A long has at most 19 decimal digits, so 64 slots leave room for any score.
            digits = new byte[64];
            displaydigits = new byte[64];
            // Starting the shown digit at 9 makes it differ from the real 0, so the first refresh
            // rolls it to 0 and draws it.
            displaydigits[0] = 9;
            totaldigits = 0;
            beathighscore = false;

            scorenumbers = new List<ScoreNumber>();

            rainbowtimer = 0;
        }

		/// <summary>
		/// Adds newscore times the multiplier, truncated: 100 points at x2.5 adds 250. Nonpositive
		/// points still run the achievement checks, raise the drain speed and record weapons, but
		/// spawn no number and do not extend the combo.
		/// </summary>
		public static void AddScore( int newscore, Vector2 position, int[] weapons, Achievements achievements,
                                        float freezetimepercent,
                                        float scoredisplaytimemult, float comboadd )
		{

            // With scoring off, nothing is changed at all, including combo, drain speed and
            // recorded weapons.
            if (scoreactive)
            {
                score += (int)(newscore * multiplier);

                if (Main.gamemode == Main.GameMode.Endless && score >= 50000 && Cheats.AllowSave())    (achievements).Add("score50000", 1);
                if (Main.gamemode == Main.GameMode.Endless && score >= 100000 && Cheats.AllowSave())   (achievements).Add("score100000", 1);
                if (Main.gamemode == Main.GameMode.Endless && score >= 200000 && Cheats.AllowSave())   (achievements).Add("score200000", 1);
                if (Main.gamemode == Main.GameMode.Endless && score >= 300000 && Cheats.AllowSave())   (achievements).Add("score300000", 1);

                if (newscore > 0)
                {
                    if (scoringmode == 1)
                    {
                        // making oldschool scoring style a little nicer lol
                        for (int i = 0; i < 2; i++)
                        {
                            ScoreNumber sn = new ScoreNumber();
                            sn.rainbow = true;
                            if (i == 0)
                            {
                                sn.str = newscore.ToString();
                                sn.position = position + new Vector2(0, -10);
                                sn.size = 28;
                            }
                            else
                            {
                                // Shows the multiplier with one decimal, prefixed by a special
                                // character.
                                sn.str = "" + '\u0088' + (multipliervariety + multipliercombo).ToString("0.0");
                                sn.position = position + new Vector2(-2, 8);
                                sn.size = 20;
                            }
                            // Starts negative, and Draw only shows numbers with timer above 0, so
                            // each number stays hidden for its first few Updates.
                            sn.timer = -3;
                            // The rise speed and lifetime scale inversely, so the total rise stays
                            // 100 pixels: a multiplier of 2 rises 0.5 per Update over 200 Updates.
                            sn.risespeed = 1.0f / scoredisplaytimemult;
                            sn.maxtime = (int)(100 * scoredisplaytimemult);
                            scorenumbers.Add(sn);
                        }
                    }
                    else
                    {
                        ScoreNumber sn = new ScoreNumber();
                        sn.rainbow = true;
                        sn.str = ((int)(newscore * multiplier)).ToString();
                        sn.position = position;
                        // Grows from 24 at x1 to 45 at x8 and above; x4.5 gives 24 + 21 * 0.5 =
                        // 34.5, truncated to 34.
                        sn.size = (int)MathHelper.Lerp(24, 45, MathHelper.Clamp((multiplier - 1) / 7, 0, 1));
                        sn.timer = -3;
                        sn.risespeed = 1.0f / scoredisplaytimemult;
                        sn.maxtime = (int)(100 * scoredisplaytimemult);
                        scorenumbers.Add(sn);
                    }
                    

                    // Caps how far comboadd can push the timer: 11, or 10 on endless boss waves.
                    float maxtime = 11;
                    if (Main.gamemode == Main.GameMode.Endless)
                    {
                        if (Main.IsBossWave(Main.wavenum))          maxtime = 10;
                    }

                    // A timer already above the cap keeps its value as the cap, so a hit never
                    // lowers it: at 12 with cap 11 the result stays at 12.
                    if (combotimer > maxtime)    maxtime = combotimer;
                    
                    combotimer += comboadd;
                    if (combotimer > maxtime)       combotimer = maxtime;
                    // Any positive hit leaves at least 1, which keeps the combo from breaking on
                    // the next Update.
                    if (combotimer < 1)             combotimer = 1;

                    combo++;
                    if (combo > maxcombo && !Training.active && Main.gamemode != Main.GameMode.Debug && Cheats.AllowSave())     maxcombo = combo;
                }
                // Uses equality, so these checks only match while the combo is exactly 50 or 100.
                if (combo == 50 && Main.gamemode == Main.GameMode.Endless && Cheats.AllowSave()) (achievements).Add("combo50", 1);
                if (combo == 100 && Main.gamemode == Main.GameMode.Endless && Cheats.AllowSave())(achievements).Add("combo100", 1);

                // Each call makes the timer drain 1/4800 per Update faster until the combo breaks
                // and the speed resets to 1/300.
                combodrainspeed += 1f / (60 * 80);

                // Keeps the larger of the two delays; Update counts it down by 1/60 per Update, so
                // 1 delays drain for 60 Updates.
                if (draindelay < freezetimepercent)      draindelay = freezetimepercent;

                for (int i = 0; i < weapons.Length; i++)
                {
                    // Ids -1 and 10 are never recorded; the rest accumulate until the combo
                    // breaks.
                    if (!comboweapons.Contains(weapons[i]) && weapons[i] != -1 && weapons[i] != 10)      comboweapons.Add(weapons[i]);
                }

                // The achievement needs every id from 0 to 9 in the current combo.
                bool eachcontained = true;
                for (int i = 0; i < 10; i++)
                {
                    if (!comboweapons.Contains(i))  eachcontained = false;
                }
                if (eachcontained && Cheats.AllowSave())   (achievements).Add("comboweapons", 1);
            }
		}

		/// <summary>
		/// Must run once per frame: it drains the combo, recomputes the multiplier, steps the score
		/// display and ages the floating numbers.
		/// </summary>
		public static void Update( Font font, int wavenum = 0, bool updateall = false )
		{
            // Drain only runs once the terrain fade is nearly complete and none of the pausing
            // flags are set.
            if (Main.terrainfadepercent >= 0.99f && !Main.Enemy.hixantSucking && !stopcombodrain && !Main.endlesstimer.stop)
            {
                if (draindelay > 0)
                {
                    // Evaluates to 1/60 per Update.
                    draindelay -= 5f/5 * 1f/60;
                }
                else
                {
                    // At or below 1 the timer drains a fixed 1/240 per Update, so the last unit
                    // always takes 240 Updates however fast the drain above 1 has grown.
                    if (combotimer <= 1)    combotimer -= 1f / 4 * 1f / 60;
                    else
                    {
                        combotimer -= combodrainspeed;
                        // Fast drain stops at 1, handing over to the fixed slow drain.
                        if (combotimer < 1)  combotimer = 1;
                    }
                }
            }
            stopcombodrain = false;

            if (combotimer <= 0)
            {
                combotimer = 0;
                // Weapons are cleared only when a combo was running, and the drain speed resets to
                // its starting 1/300.
                if (combo > 0)    comboweapons = new List<int>();
                combo = 0;
                combodrainspeed = 1f / 300;
            }

            RecalculateMultiplier();

            scoredisplaytimer += 1f / 3;
            if (scoredisplaytimer >= 1)
            {
                scoredisplaytimer = 0;
                long lscore = score;
                totaldigits = 0;
                // Splits the score into digits, least significant first: 1234 gives 4, 3, 2, 1 and
                // totaldigits 4.
                for (int i = 0; lscore > 0; i++)
                {
                    digits[i] = (byte)(lscore % 10);
                    lscore /= 10;
                    totaldigits++;
                }
                if (totaldigits == 0)
                    totaldigits = 1;
                if (Main.gamemode == Main.GameMode.Endless && score >= GetHighScore(Main.Enemy.Randomized, Main.currentCharacter) && !beathighscore && Cheats.AllowSave())
                {
                    beathighscore = true;
                    updateall = true;
                }

                float sep = 0;
                // Walks from the most significant digit. Once one digit differs, updateall stays
                // true so every lower digit is redrawn too, and each differing digit advances only
                // one step per refresh: changing 3 to 7 takes four refreshes, giving the reel
                // effect.
                for (int i = totaldigits - 1; i >= 0; i--)
                {
                    if (digits[i] != displaydigits[i] || updateall)
                    {
                        updateall = true;
                        displaydigits[i] = (byte)((displaydigits[i] + 1) % 10);
                        // Each digit owns font slot i + 2, so erasing and redrawing it leaves the
                        // other digits untouched.
                        font.EraseStrings(0, i + 2, AppearEffect.SlotReel, 0);
                        // sep grows after each index divisible by 3, adding an 8 pixel gap between
                        // groups of three: 1234 is drawn as 1, gap, 234.
                        Vector2 pos = new Vector2(35 + (totaldigits - 1 - i) * 15 + (sep) * 8, Main.screenheight - 28);
                        font.DrawString( 0, i + 2, displaydigits[i].ToString(), pos, (beathighscore && !Main.firstplay) ? new Color((byte)255, (byte)255, (byte)50) : Color.White, 36, 30, AppearEffect.SlotReel, 0, FontEffect.Smoke);
                    }
                    if (i % 3 == 0) sep++;
                }
            }
            rainbowtimer += 0.04f;
            // Keeps the value in [0, 1) for the hue cycle of the full gauge in Draw.
            if (rainbowtimer >= 1)  rainbowtimer -= 1;


            // Walks backwards so RemoveAt does not skip the next entry.
            for (int i = scorenumbers.Count() - 1; i >= 0; i--)
            {
                // The struct is read out, changed and written back because the list indexer
                // returns a copy.
                ScoreNumber sn = scorenumbers[i];
                sn.timer++;
                sn.position.Y -= sn.risespeed;
                // Adds the camera movement so numbers keep their place as the view scrolls.
                sn.position.X += Main.cameramove;
                scorenumbers[i] = sn;
                if (scorenumbers[i].timer >= scorenumbers[i].maxtime)   scorenumbers.RemoveAt(i);
            }
		}

        /// <summary>
        /// One floating score label; timer counts Updates and the label is removed when it reaches
        /// maxtime.
        /// </summary>
        public struct ScoreNumber
        {
            /// <summary>
            /// Number of Updates used for both the fade-in and the fade-out in Draw.
            /// </summary>
            public static int expandtime = 10;
            public string str;
            public int size;
            public int timer;
            public float risespeed;
            public Vector2 position;

            public bool rainbow;
            /// <summary>
            /// Alternated every 10 ticks only when rainbow is false; AddScore always sets rainbow.
            /// </summary>
            public Color c1;
            public Color c2;
            public int maxtime;

        }
        /// <summary>
        /// pandemonium selects the random-mode record; character 1 maps to the savant slot and any
        /// other value to boki.
        /// </summary>
        public static long GetHighScore(bool pandemonium, int character)
        {
            if (pandemonium)
            {
                if (character == 1)     return endlesshighscorerandomsavant;
                else                    return endlesshighscorerandomboki;
            }
            else
            {
                if (character == 1)     return endlesshighscorenormalsavant;
                else                    return endlesshighscorenormalboki;
            }
        }
        /// <summary>
        /// Only raises the stored record; an equal or lower score is ignored.
        /// </summary>
        public static void SaveHighScore(bool pandemonium, int character, long score)
        {
            if (score > GetHighScore(pandemonium, character))
            {
                if (pandemonium)
                {
                    if (character == 1)     endlesshighscorerandomsavant = score;
                    else                    endlesshighscorerandomboki = score;
                }
                else
                {
                    if (character == 1)     endlesshighscorenormalsavant = score;
                    else                    endlesshighscorenormalboki = score;
                }
            }
        }
        /// <summary>
        /// Takes half a unit off the combo timer and caps it at 10, so a hit ends the rainbow state
        /// above 10; a timer under 0.5 goes to zero or below and Update then breaks the combo.
        /// </summary>
        public static void PlayerHit()
        {
            combotimer -= 1f / 2;
            if (combotimer > 10) combotimer = 10;
        }

        public static void RecalculateMultiplier()
        {
            // The combo part runs from 1 at timer 0 to 5 at timer 10 or more; each distinct weapon
            // adds 0.5. Timer 5 with three weapons gives 3 + 1.5 = 4.5.
            multipliercombo = MathHelper.Lerp(1, 5, MathHelper.Clamp(combotimer, 0, 10) / 10);
            multipliervariety = MathHelper.Clamp(comboweapons.Count(), 0, 100) / 2f;
            multiplier = multipliercombo + multipliervariety;
            if (multiplier > maxmultiplier) maxmultiplier = multiplier;
        }

        public static void IncreaseExplosions(ulong num)
        {
            totalexplosions += num;
            totalexplosionsthissession += num;
        }


        /// <summary>
        /// The b colors are used when the player is Boki and the s colors otherwise; each gauge
        /// segment blends from its inactive to its active color.
        /// </summary>
        static Color combocolorinactive1b = new Color((byte)30, (byte)30, 10);
        static Color combocolorinactive2b = new Color((byte)10, (byte)30, (byte)30);
        static Color combocoloractive1b = new Color((byte)255, (byte)255, (byte)50);
        static Color combocoloractive2b = new Color((byte)50, (byte)255, (byte)255);

        static Color combocolorinactive1s = new Color((byte)30, (byte)10, (byte)30);
        static Color combocolorinactive2s = new Color((byte)30, (byte)30, (byte)30);
        static Color combocoloractive1s = new Color((byte)255, (byte)100, (byte)255);
        static Color combocoloractive2s = new Color((byte)255, (byte)255, (byte)255);

        public static void Draw(SpriteBatch spriteBatch, Font font, Texture2D whitepixel, Texture2D texture, Matrix cameramatrix, Matrix globaloffsetmatrix, bool inweaponswitch)
        {
            // Slides the HUD up to 200 pixels left as the pause percentage rises.
            int cameracenter = (int)(Main.pausepercent2 * -200);
            Vector2 offsetpos = new Vector2(cameracenter, 0);

            // ========== SCORE ANIM
            if (!Cheats.Active( Cheat.Kaleidoscope ))
            {
                float alpha;
                // Floating numbers use the camera matrix so they stay at world positions; the
                // combo HUD below uses the global offset matrix.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                foreach (ScoreNumber sn in scorenumbers)
                {
                    if (sn.timer > 0)
                    {
                        alpha = 1;
                        // Fades in over the first 10 ticks and out over the last 10: with maxtime
                        // 100, timer 95 gives (95 - 90) / 10 = 0.5 of the fade-out, so alpha 0.5.
                        if (sn.timer <= ScoreNumber.expandtime)  alpha = MathHelper.Lerp(0, 1, sn.timer / (float)ScoreNumber.expandtime);
                        if (sn.timer >= sn.maxtime - ScoreNumber.expandtime)     alpha = MathHelper.Lerp(1, 0, (sn.timer - (sn.maxtime - ScoreNumber.expandtime)) / (float)ScoreNumber.expandtime);

                        // Numbers of size 32 or more are drawn slightly dimmer.
                        if (sn.size >= 32)  alpha *= 0.9f;

                        Color c;
                        if (sn.rainbow) c = Main.HSV((float)sn.timer / 30, 0.4f, 1, 1);
                        else if (sn.timer % 20 < 10)  c = sn.c1;
                        else                    c = sn.c2;

                        if (Main.bg.backgroundType == Main.BackgroundType.Shadow)
                        {
                            c = Color.Lerp(Main.bg.circuitcolor, Main.bg.circuitcolor2, (float)Math.Sin(sn.timer / 3f) * 0.5f + 0.5f);
                        }

                        // The alternate font and disabled bounds checking apply only to this draw
                        // and are restored right after.
                        font.UseAltFont(1);
                        font.DisableBoundChecking();
                        font.DrawStringCenterOneFrame(sn.str, sn.position,
                            c,
                            (int)(sn.size * alpha), sn.size);
                        font.EnableBoundChecking();
                        font.UseAltFont(0);
                    }
                }
                spriteBatch.End();
            }

            // ========== COMBO

            float xadd = Main.player.position.X - 80;
            // Fades the HUD when the player is near its left edge: x 80 or less gives 0.4, x 112
            // or more gives full 1.
            float multa = MathHelper.Clamp(xadd / 32, 0.4f, 1);
            Color co;
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            const int MIN_COMBO = 0;
            // Draws 11 segments from the bottom up: the top one is always white, all others turn
            // rainbow when the timer exceeds 10.
            for (int i = MIN_COMBO; i <= 10; i++)
            {
                if (i == 10 + MIN_COMBO)
                {
                    co = Color.White;
                    co.A = (byte)(multa * 255);
                }
                else if (combotimer > 10)
                {
                    co = Main.HSV( (float)(i - MIN_COMBO) / 10f - rainbowtimer, 0.5f, 1, 1);
                    co.A = (byte)(multa * 255);
                }
                else
                {
                    Color c1, c2;
                    if (Main.player is Main.Boki)
                    {
                        c1 = Color.Lerp(combocoloractive1b, combocoloractive2b, (float)(i - MIN_COMBO) / 10);
                        c2 = Color.Lerp(combocolorinactive1b, combocolorinactive2b, (float)(i - MIN_COMBO) / 10);
                    }
                    else
                    {
                        c1 = Color.Lerp(combocoloractive1s, combocoloractive2s, (float)(i - MIN_COMBO) / 10);
                        c2 = Color.Lerp(combocolorinactive1s, combocolorinactive2s, (float)(i - MIN_COMBO) / 10);
                    }
                    // A segment fills by how far the timer exceeds its index: at 3.4, segments 0
                    // to 2 are fully active, segment 3 is 40% active and the rest are inactive.
                    co = Color.Lerp(c2, c1, MathHelper.Clamp((combotimer - (i - MIN_COMBO)) * 1, 0, 1));
                    co.A = (byte)(multa * 255);
                }
                // Segments sit 13 pixels apart and are cut from a strip at y 140, 25 pixels per
                // step, drawn rotated a quarter turn at half scale.
                spriteBatch.Draw(texture, new Vector2(32, Main.screenheight - 64 - 0.5f - (i - MIN_COMBO) * 13) + offsetpos, new Rectangle((i - MIN_COMBO) * 25, 140, 26, 116), co, -MathHelper.PiOver2, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0);
            }

            if (combo > 0)
            {
                // Zero until draindelay passes 36 and 1 at 60; it sets the alpha and the ±20 pixel
                // offset of two ghost copies of the combo count.
                float jitter = MathHelper.Clamp(MathHelper.Lerp(-1.5f, 1, (float)draindelay / 60), 0, 1);
                co = Color.White;
                // Below 1 the combo count blinks as the timer runs out.
                if (combotimer < 1)     co.A = (byte)((Math.Cos(combotimer * 100) * -0.5 + 0.5) * 255 * multa);
                else                    co.A = (byte)(multa * 255);
                DrawNumber(spriteBatch, texture, new Vector2(59, Main.screenheight - 64 - 160) + offsetpos, combo.ToString(), co, 1, 0);
                if (jitter > 0)
                {
                    co.A = (byte)(jitter * 255 * multa);
                    DrawNumber(spriteBatch, texture, new Vector2(59, Main.screenheight - 64 - 160 + (jitter * 1) * 20) + offsetpos, combo.ToString(), co, 1, 0);
                    DrawNumber(spriteBatch, texture, new Vector2(59, Main.screenheight - 64 - 160 - (jitter * 1) * 20) + offsetpos, combo.ToString(), co, 1, 0);
                }

                // The multiplier readout fades out as the timer falls from 1 to 0.
                co.A = (byte)(MathHelper.Clamp(combotimer * 255, 0, 255) * multa);
                string closeTo10 = "";
                string closeToMultCombo = "";
                // When a value reaches two digits before the decimal point, padding is added and
                // the labels and bar are shifted or widened 12 pixels to fit it.
                if (multipliervariety >= 10)     closeTo10 = " ";
                else if (multipliervariety + multipliercombo >= 10) { closeTo10 = " "; closeToMultCombo = " "; }
                if (scoringmode == 1)
                {
                    co = new Color((byte)130, (byte)130, (byte)130, co.A);
                    DrawNumber(spriteBatch, texture, new Vector2(46, Main.screenheight - 74 - 50 - 4) + offsetpos, closeTo10 + " " + (multipliercombo).ToString("0.0"), co, 2f / 3, 1);
                    DrawNumber(spriteBatch, texture, new Vector2(46, Main.screenheight - 74 - 0 - 25 - 4) + offsetpos, closeToMultCombo+"+" + (multipliervariety).ToString("0.0"), co, 2f / 3, 1);
                    
                    spriteBatch.Draw(texture, new Rectangle(110 + closeTo10.Length * 12 + cameracenter, Main.screenheight - 84 - 50 - 4, 64, 21), new Rectangle(64, 50, 64, 21), new Color(co, co.A / 700f));
                    spriteBatch.Draw(texture, new Rectangle(110 + closeTo10.Length * 12 + cameracenter, Main.screenheight - 84 - 0 - 25 - 4, 64, 21), new Rectangle(0, 50, 64, 21), new Color(co, co.A / 700f));
                    spriteBatch.Draw(texture, new Rectangle(110 + closeTo10.Length * 12 + cameracenter, Main.screenheight - 84, 64, 21), new Rectangle(128, 50, 64, 21), new Color(Color.White, co.A / 700f));
                    Rectangle barpos = new Rectangle(46 + cameracenter, Main.screenheight - 90, 64, 4);
                    if (closeTo10 != "") barpos.Width += 12;
                    spriteBatch.Draw(whitepixel, barpos, new Color(Color.Black, co.A));
                    barpos.Inflate(-1, -1);
                    spriteBatch.Draw(whitepixel, barpos, new Color(Color.White, co.A));
                }
                else
                {
                    spriteBatch.Draw(texture, new Rectangle(50 + cameracenter, Main.screenheight - 105, 64, 21), new Rectangle(192, 50, 64, 21), new Color(0.9f, 0.9f, 0.9f, co.A / 200f));
                }
                DrawNumber(spriteBatch, texture, new Vector2(46, Main.screenheight - 74) + offsetpos, "x" + (multipliervariety + multipliercombo).ToString("0.0"), new Color(Color.White, co.A), 2f / 3, 1);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Draws a string from a row of 38 by 45 glyph cells at the top of the texture: digits 0 to
        /// 9, then '.' or ',' at 10, 'x' at 11 and '+' at 12. Every character, including skipped
        /// spaces, advances 21 * size; alignment 0 centres the string on position.
        /// </summary>
        private static void DrawNumber(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, string str, Color color, float size, int alignment)
        {
            // Centring moves left by half the full width, 21 * (length - 1) + 38 scaled by size.
            if (alignment == 0) position.X -= (21 * (str.Length - 1) + 38) * 0.5f * size;
            for (int i = 0; i < str.Length; i++, position.X += 21 * size)
            {
                char c = str[i];
                if (c == ' ') continue;
                int digit;
                if (c == '.' || c == ',') digit = 10;
                else if (c == 'x') digit = 11;
                else if (c == '+') digit = 12;
                else digit = (int)c - '0';
                // The origin of half the cell height centres glyphs vertically on position.Y.
                spriteBatch.Draw(texture, new Vector2((int)position.X, (int)position.Y), new Rectangle(digit * 38, 0, 38, 45), color, 0, new Vector2(0, 45 / 2), size, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// 0 means no combo; values up to 10 fill the gauge and values above 10 show it as a
        /// rainbow.
        /// </summary>
        public static float combotimer;
        private static float combodrainspeed;

        private static List<int> comboweapons;

        private static float multiplier;
private static float multipliercombo;
private static float multipliervariety;

        /// <summary>
        /// Counted down before any combo drain happens; AddScore only ever raises it.
        /// </summary>
        public static float draindelay;

        public static void ScoreOff() { scoreactive = false; } // score
        public static void ScoreOn() { scoreactive = true; } // score
        public static bool IsScoreOn() { return scoreactive; } // score

        /// <summary>
        /// digits holds the real score digits and displaydigits the ones currently shown, which
        /// catch up one step per refresh.
        /// </summary>
        public static byte[] digits;
        public static byte[] displaydigits;
        public static List<ScoreNumber> scorenumbers;

        private static float rainbowtimer;
    }
}
