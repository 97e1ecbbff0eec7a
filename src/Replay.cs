/*
 * Represents one card in a replay-selection list and draws it. The constructor trims the file path
 * down to a display name and seeds the card's scroll animation from its slot. Update is meant to
 * run each frame before Draw: it eases the focus amount and advances the scroll counter that Draw
 * reads. Draw places the card from its order and the ReplayMenu camera, then draws the card body
 * and markers, and finally either the replay's details or an error message. NewerThan and
 * SwapPositions support sorting the list. The class reads the loaded, error, level, date, score
 * and cheat fields but never sets them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace kitty
{
    public class Replay
    {
        /// <summary>
        /// Chooses between the two text layouts in Draw. When false, Draw shows a message picked
        /// from error instead of the score and time.
        /// </summary>
        public bool loaded;
        public Input.LoadReplayError error;
        public string replayname;
        public string filename;
        public string levelname;

        public int year;
        public int month;
        public int day;
        /// <summary>
        /// Drawn as it is, right-aligned; year, month and day are only used for ordering in
        /// NewerThan.
        /// </summary>
        public string date;
        public string username;
        public bool hardmode;
        public bool beaten;
        /// <summary>
        /// Slot index in the list. Draw turns it into the card's vertical position, 110 px per
        /// slot.
        /// </summary>
        public int order;

        public int score;
        public Timer time;
        /// <summary>
        /// Indexed in parallel with the first dimension of Cheats.info; Draw shows the cheat icon
        /// when any flagged entry counts.
        /// </summary>
        public bool[] cheats;
        public DateTime creationdate;
        public bool isAuto;
        public bool isEmpty;
        public int character;
        /// <summary>
        /// Animation counter in 0..127, advanced by Update and wrapped at 128. Draw uses it for the
        /// film-strip offset and the expanding border.
        /// </summary>
        int scroll;

        /// <summary>
        /// Ranges from 0 (unfocused) to 1 (focused) once settled. Starting at -1 makes a new card
        /// ease in from below the unfocused look.
        /// </summary>
        float focuspercent = -1f;

        public Replay(string FileName, DateTime creationDate, int order, bool IsAuto, bool IsEmpty)
        {
            this.replayname = FileName;
            this.creationdate = creationDate;
            this.order = order;
            int firstslash = 0;
            int dot = 0;
            for (int i = 0; i < this.replayname.Length; i++)
            {
                if (this.replayname[i] == '\\' || this.replayname[i] == '/')
                {
                    firstslash = i;
                }
                if (this.replayname[i] == '.')
                {
                    dot = i;
                }
            }
            if (firstslash > 0 && dot > 0)
            {
                // Keeps only the text between the last separator (\ or /) and the last dot. Example:
                // "replays\run.rpl" gives slash 7, dot 11, so Substring(8, 3) is "run". A name
                // with no separator, or one only at index 0, is kept whole.
                this.replayname = this.replayname.Substring(firstslash + 1, dot - firstslash - 1);
            }
            this.isAuto = IsAuto;
            this.isEmpty = IsEmpty;
            // Seeding with order gives each slot the same starting phase every time, in 0..63
            // because the upper bound is exclusive.
            this.scroll = new Random(order).Next(0,128/2);
        }

        /// <summary>
        /// Only the order values change places. The cards move on screen because Draw derives Y
        /// from order.
        /// </summary>
        public void SwapPositions(Replay other)
        {
            int temp = this.order;
            this.order = other.order;
            other.order = temp;
        }

        /// <summary>
        /// Compares year, then month, then day, with the first difference deciding. On the same day
        /// the file creation time breaks the tie. Fully equal replays return false, so the test is
        /// strict.
        /// </summary>
        public bool NewerThan(Replay other)
        {
            if (this.year > other.year)
            {
                return true;
            }
            if (this.year < other.year)
            {
                return false;
            }

            if (this.month > other.month)
            {
                return true;
            }
            if (this.month < other.month)
            {
                return false;
            }

            if (this.day > other.day)
            {
                return true;
            }
            if (this.day < other.day)
            {
                return false;
            }

            int datecompare = this.creationdate.CompareTo(other.creationdate);
            return datecompare > 0;
        }

        public void Update(bool focused)
        {
            float focus = 0f;
            if (focused)
            {
                focus = 1f;
            }
            // Moves focuspercent toward its target in steps of 0.2 and snaps once it is within
            // 0.2. Going from 0 to 1 takes about five updates: 0.2, 0.4, 0.6, 0.8 and then the
            // snap.
            if (Math.Abs(focus - this.focuspercent) < 0.2f)
            {
                this.focuspercent = focus;
            }
            else
            {
                this.focuspercent += Math.Sign(focus - this.focuspercent) / 5f;
            }
            // A focused card scrolls four times as fast, giving 4 steps per update instead of 1.
            if (focused)
            {
                this.scroll += 4;
            }
            else
            {
                this.scroll++;
            }
            
            // The wrap keeps scroll in 0..127, which Draw relies on for the border alpha 1 -
            // scroll/128 to stay in 0..1.
            this.scroll %= 128;
        }

        public void Draw(SpriteBatch spriteBatch, Font font, Effect textEffect, Texture2D textbg, Texture2D happyfunmedal, int x)
        {
            // Half of the card body's width. The body is 340 × 100 px, and a 16 px film strip sits
            // on each side.
            int hw = 170;
            // X moves 40 px inward as focus rises. Y is 80 for the slot at the camera and grows
            // 110 px per slot below it. For order 3 with menucameray 1, Y = 110 × 2 + 80 = 300.
            Vector2 center = new Vector2(130f + 40f * this.focuspercent, (float)Math.Round((double)(110f * (float)(this.order - ReplayMenu.menucameray) + 80f)));
            // Manual replays mirror to the right side of the screen. They are shifted up by the
            // auto-replay count so the first manual card lines up with the first auto card.
            if (!this.isAuto)
            {
                center.X = (float)Main.screenwidth - center.X;
                center.Y -= ReplayMenu.numautoreplays * 110;
            }
            // Cards past the visible band are pinned to Y 410 (bottom) or Y 80 (top) and pushed
            // sideways 5 px per pixel of overshoot. Auto cards go left and manual cards go right.
            // A card 20 px below 410 slides 100 px off toward its edge.
            if (center.Y > 410f)
            {
                if (this.isAuto)
                {
                    center.X -= (center.Y - 410f) * 5f;
                }
                else
                {
                    center.X += (center.Y - 410f) * 5f;
                }
                center.Y = 410f;
            }
            if (center.Y < 80f)
            {
                if (this.isAuto)
                {
                    center.X += (center.Y - 80f) * 5f;
                }
                else
                {
                    center.X -= (center.Y - 80f) * 5f;
                }
                center.Y = 80f;
            }
            if (center.Y < -60f)
            {
                return;
            }
            if (center.Y > 550f)
            {
                return;
            }
            center.X += (float)Math.Round((double)ReplayMenu.menucamerax);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            // Loaded replays whose filename does not start with '/' get a dark green card. Those
            // that do start with '/' get a dark red card when not beaten. Anything else, including
            // unloaded replays, stays black. Because of the && order, filename is only indexed
            // when loaded is true.
            Color cardcolor = Color.Black;
            if (this.loaded && this.filename[0] != '/')
            {
                cardcolor = new Color(0f, 0.2f, 0f);
            }
            else
            {
                if (this.loaded)
                {
                    if (!this.beaten)
                    {
                        cardcolor = new Color(0.3f, 0f, 0f);
                    }
                }
            }
            // The 1×1 white pixel, scaled around its centre, gives a hw*2 × 100 rectangle. Its
            // alpha (0.5 + focus/2) × 0.8 runs from 0.4 unfocused to 0.8 focused.
            spriteBatch.Draw(Main.whitepixel, center, null, new Color(cardcolor, (0.5f + this.focuspercent / 2f) * 0.8f), 0f, Vector2.One/2, new Vector2((float)(hw * 2), 100f), SpriteEffects.None, 0f);
            
            // Tiles at j = 0, 16, …, 96 cover the 100 px height. The last tile is cut to 4 px by
            // Math.Min. The source Y offset (scroll % 64) / 4 cycles through 0..15 to animate the
            // strip.
            for (int j = 0; j < 100; j += 16)
            {
                spriteBatch.Draw(Main.filmtex, center + new Vector2((float)(-hw - 16), (float)(j - 50)), new Rectangle?(new Rectangle(0, (this.scroll % 64) / 4, 16, Math.Min(100 - j, 16))), new Color(1f, 1f, 1f, (0.5f + this.focuspercent / 2f) * 0.8f));
                spriteBatch.Draw(Main.filmtex, center + new Vector2((float)(hw), (float)(j - 50)), new Rectangle?(new Rectangle(0, (this.scroll % 64) / 4, 16, Math.Min(100 - j, 16))), new Color(1f, 1f, 1f, (0.5f + this.focuspercent / 2f) * 0.8f));
            }
            if (this.loaded)
            {
                if (!this.beaten)
                {
                    // Draws a red X at 45° and 135° under a thinner black X. This leaves a red
                    // outline 2 px wide on each side of the black cross on unbeaten replays.
                    for (int k = 0; k < 2; k++)
                    {
                        spriteBatch.Draw(Main.whitepixel, center, null, new Color(Color.Red, (0.2f + this.focuspercent * 0.8f) * 0.8f), MathHelper.ToRadians((float)(90 * k + 45)), Vector2.One/2, new Vector2(104f, 14f), SpriteEffects.None, 0f);
                    }
                    for (int l = 0; l < 2; l++)
                    {
                        spriteBatch.Draw(Main.whitepixel, center, null, new Color(Color.Black, (0.5f + this.focuspercent / 2f) * 0.8f), MathHelper.ToRadians((float)(90 * l + 45)), Vector2.One/2, new Vector2(100f, 10f), SpriteEffects.None, 0f);
                    }
                }
            }
            if (this.loaded && this.cheats != null)
            {
                bool hasCheats = false;
                // Any enabled cheat whose column-1 entry in Cheats.info is not "0" triggers the
                // icon. The loop runs to the end of the array even after a match.
                for (int i = 0; i < this.cheats.Length; i++)
                {
                    if (this.cheats[i] && Cheats.info[i, 1] != "0")
                    {
                        hasCheats = true;
                    }
                }
                if (hasCheats)
                {
                    int cheaticonsize = 55;
                    // A 55 px icon tucked into the card's top-right corner, using the top-left
                    // 256×256 region of the texture.
                    spriteBatch.Draw(Main.imgcheat, new Rectangle((int)center.X + hw - cheaticonsize, (int)center.Y - 50, cheaticonsize, cheaticonsize), new Rectangle?(new Rectangle(0, 0, 256, 256)), new Color(1f, 1f, 1f, (0.5f + this.focuspercent / 2f) * 0.5f));
                }
            }
            // A border that grows by scroll/2 px and fades as scroll rises, so it pulses outward
            // and restarts when scroll wraps. Its alpha is also multiplied by focus, so it only
            // shows on the focused card.
            Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(1f, 1f, 1f, (1f - (float)this.scroll / 128f) * this.focuspercent), 1, (int)center.X, (int)center.Y, hw * 2 + 32 + (int)((float)this.scroll / 2f), 100 + (int)((float)this.scroll / 2f));
            // A fixed border whose thickness rounds focus + 1, giving 1 px unfocused and 2 px
            // focused.
            Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(1f, 1f, 1f, 0.5f + this.focuspercent / 2f), (int)Math.Round((double)(this.focuspercent + 1f)), (int)center.X, (int)center.Y, hw * 2 + 32, 100);
            spriteBatch.End();
            if (this.loaded)
            {
                // Medals sit in a 64 px column at x 128, one row per character. They are drawn at
                // half scale, so each is 32 px on screen.
                Rectangle medalsource = new Rectangle(128, this.character * 64, 64, 64);
                Vector2 position = center + new Vector2(-170f, -45f);
                Main.enemyEffect.Parameters["hixantpercent"].SetValue((1f - this.focuspercent) * -0.4f);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                // This drop shadow, offset 4 px, is drawn in a plain deferred batch before the
                // shader-driven pass below.
                spriteBatch.Draw(happyfunmedal, position + Vector2.One * 4f, new Rectangle?(medalsource), new Color(0, 0, 0, 150), 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                if (this.hardmode)
                {
                    // Width / 4 is 16 px, the horizontal centre of the half-scale medal.
                    font.DrawStringCenterOneFrame("H", position + new Vector2((float)(medalsource.Width / 4), 25f) + Vector2.One * 4f, new Color(0, 0, 0, 150), 24, 16);
                }
                spriteBatch.End();
                Color medaltint = new Color(1f, 1f, 1f, 0.5f);
                // Immediate sort mode is used so the enemyEffect pass begun next applies to the
                // sprites drawn inside it.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                Main.enemyEffect.Begin();
                Main.enemyEffect.CurrentTechnique.Passes[0].Begin();
                // Eight copies ring the medal at 1.5 px offsets every 45°, tinted fully
                // transparent. What they contribute depends on enemyEffect and its hixantpercent
                // setting.
                for (int m = 0; m < 8; m++)
                {
                    spriteBatch.Draw(happyfunmedal, position + Main.AngleToVector(MathHelper.ToRadians((float)(m * 45))) * 1.5f, new Rectangle?(medalsource), new Color(0, 0, 0, 0), 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                }
                spriteBatch.Draw(happyfunmedal, position, new Rectangle?(medalsource), medaltint, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                if (this.hardmode)
                {
                    font.DrawStringCenterOneFrame("H", position + new Vector2((float)(medalsource.Width / 4), 25f), medaltint, 24, 16);
                }
                Main.enemyEffect.CurrentTechnique.Passes[0].End();
                Main.enemyEffect.End();
                spriteBatch.End();
            }
            if (!this.loaded)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                textEffect.Begin();
                textEffect.CurrentTechnique.Passes[0].Begin();
                // Starts from a generic message. Each recognised error value replaces the title
                // and detail; with VersionDifference, the level name is shown as the detail.
                string errortitle = "";
                string errordetail = "replay failed to load";
                if (this.error == Input.LoadReplayError.VersionDifference)
                {
                    errortitle = "replay from different version:";
                    errordetail = this.levelname;
                }
                if (this.error == Input.LoadReplayError.FileCorrupted)
                {
                    errortitle = "";
                    errordetail = "replay file corrupted";
                }
                if (this.error == Input.LoadReplayError.CustomLevelNotFound)
                {
                    errortitle = "Custom level \"" + this.levelname + "\"";
                    errordetail = "has been deleted or updated";
                }
                Color errorcolor = new Color(255, 100, 100);
                Color errorshadow = Color.TransparentBlack;
                int errorfontsize = 22;
                // Shrinks the font one step at a time until the line fits within 350 px. The size
                // is then reset to 22 before the detail line gets its own fit.
                while (Font.GetStringWidth(errortitle, errorfontsize) > 350)
                {
                    errorfontsize--;
                }
                font.DrawStringCenterOneFrameShadow(errortitle, center + new Vector2(0f, -24f), new Color(errorcolor, 0.5f + this.focuspercent / 2f), new Color(errorshadow, 0.5f + this.focuspercent / 2f), errorfontsize, 22, 3, 3);
                errorfontsize = 22;
                while (Font.GetStringWidth(errordetail, errorfontsize) > 350)
                {
                    errorfontsize--;
                }
                font.DrawStringCenterOneFrameShadow(errordetail, center + new Vector2(0f, -7f), new Color(errorcolor, 0.5f + this.focuspercent / 2f), new Color(errorshadow, 0.5f + this.focuspercent / 2f), errorfontsize, 22, 3, 3);
                textEffect.CurrentTechnique.Passes[0].End();
                textEffect.End();
                spriteBatch.End();
                // Returning here skips the score, time, date and user text, which rely on a
                // successful load.
                return;
            }
            center.Y -= 2f;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            Color white = Color.White;
            Color textshadow = Color.TransparentBlack;
            if (this.isAuto)
            {
                // These two level names, on replays whose filename starts with '/', switch to
                // alternate fonts 2 and 3. They are also uppercased in the field itself, which
                // persists across frames. UseAltFont(0) afterwards restores the default font.
                if (this.filename[0] == '/')
                {
                    if (this.levelname.ToLower() == "it will rise")
                    {
                        this.levelname = this.levelname.ToUpper();
                        font.UseAltFont(2);
                    }
                    if (this.levelname.ToLower() == "eternal vessel")
                    {
                        this.levelname = this.levelname.ToUpper();
                        font.UseAltFont(3);
                    }
                }
                // Auto cards show only the level name, fitted to 290 px and placed high on the
                // card.
                int levelfontsize = 28;
                while (Font.GetStringWidth(this.levelname, levelfontsize) > 290)
                {
                    levelfontsize--;
                }
                font.DrawStringCenterOneFrameShadow(this.levelname, center + new Vector2(0f, -38f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), levelfontsize, 28, 3, 3);
                font.UseAltFont(0);
            }
            else
            {
                // Manual cards show the trimmed replay name above the level name, which sits lower
                // at -26.
                font.DrawStringCenterOneFrameShadow(this.replayname, center + new Vector2(0f, -50f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), 28, 28, 3, 3);
                if (this.filename[0] == '/')
                {
                    if (this.levelname.ToLower() == "it will rise")
                    {
                        this.levelname = this.levelname.ToUpper();
                        font.UseAltFont(2);
                    }
                    if (this.levelname.ToLower() == "eternal vessel")
                    {
                        this.levelname = this.levelname.ToUpper();
                        font.UseAltFont(3);
                    }
                }
                
                    int levelfontsize = 28;
                    while (Font.GetStringWidth(this.levelname, levelfontsize) > 290)
                    {
                        levelfontsize--;
                    }
                    font.DrawStringCenterOneFrameShadow(this.levelname, center + new Vector2(0f, -26f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), levelfontsize, 28, 3, 3);
                
                font.UseAltFont(0);
            }
            font.DrawStringOneFrameShadow("Score: " + font.Format(this.score.ToString()), center + new Vector2((float)(-hw + 5), -2f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), 28, 28, 3, 3);
            // Unbeaten replays show dashes, since their time is not shown.
            if (this.beaten)
            {
                font.DrawStringOneFrameShadow("Time: " + this.time.NumericTime(), center + new Vector2((float)(-hw + 5), 22f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), 28, 28, 3, 3);
            }
            else
            {
                font.DrawStringOneFrameShadow("Time: ---", center + new Vector2((float)(-hw + 5), 22f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), 28, 28, 3, 3);
            }
            font.DrawStringRightOneFrameShadow(this.date, center + new Vector2((float)(hw - 5), 22f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), 28, 28, 3, 3);
            // The username must fit within hw (170 px), roughly the right half of the card, so it
            // does not run into the score on the left.
            int userfontsize = 28;
            while (Font.GetStringWidth(this.username, userfontsize) > hw)
            {
                userfontsize--;
            }
            font.DrawStringRightOneFrameShadow(this.username, center + new Vector2((float)(hw - 5), -2f), new Color(white, 0.5f + this.focuspercent / 2f), new Color(textshadow, 0.5f + this.focuspercent / 2f), userfontsize, 28, 3, 3);
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();
        }
    }
}
