/*
 * Draws a frog-shaped enemy from one sprite sheet and supplies its editor preview and its option
 * and upgrade tables. DrawEntireFrog works out leg lengths, body drop, shake and arm swing, then
 * draws each limb, body and face layer through DrawFrogPart. DrawFrogPart either draws a piece
 * directly or, while melting or materializing, cuts it into narrow vertical strips that sag toward
 * the ground beneath them. DrawInEditor reuses DrawEntireFrog for preview and ghost poses by
 * temporarily overwriting fields such as winduppercent, spawnframe, meltpercent and position. It
 * also closes and reopens the effect and sprite batch around its unshaded passes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Windows;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Greljant : Enemy
        {
            enum FrogAI { Wait, Charge, Delay, Jump, Spit, Fall }
            /// <summary>
            /// Layers are drawn back to front, so call order sets depth: back arm, back leg, back
            /// foot, mouth (skipped for version 2), body frame, front leg, front foot, eyes
            /// (version 2 and up), front arm. Passing anim as false holds the eye frame at 0.
            /// </summary>
            public void DrawEntireFrog(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Color c, bool anim)
            {
                // Each version reads a 192-pixel-tall band of the sheet, and version 3 reuses band
                // 0. For example, version 2 shifts every source rectangle down by 384.
                int frogspritestart = version;
                if (frogspritestart == 3)
                    frogspritestart = 0;
                frogspritestart *= 192;
                int backleglength = TotalLegLengthBack();
                int frontleglength = TotalLegLengthFront();
                // Leg stretch swings with legaddtimer, and its negative half is halved. With
                // legadd 6 it ranges from -3 to +6.
                int legaddcalc = (int)Math.Round(Math.Cos(legaddtimer * 0.3f) * (double)legadd);
                if (legaddcalc < 0)
                    legaddcalc /= 2;
                frontleglength += legaddcalc;
                backleglength += legaddcalc;
                // Arm rotation grows linearly with windup, reaching 11 radians at winduppercent 1.
                float armangle = winduppercent * 11;
                // Body and shoulders drop by bodyoffset while both legs shorten by the same
                // amount. The feet sit at shoulderpos + length - 4, so they stay put.
                int bodyoffset = (int)(BodyOffset() * size);
                // The shake vector points along an angle driven by shocktimer and has length 2 *
                // shakepercent. Legs get half of it and feet none, so the feet stay planted while
                // the body trembles.
                Vector2 shockoffset = Main.AngleToVector(shocktimer / 2 * 2f) * shakepercent * 2;
                float shoulderpos = 26 + 1 + bodyoffset;
                backleglength -= bodyoffset;
                frontleglength -= bodyoffset;
                // This scale pattern recurs throughout. At spawnframe 0 a part is 0 wide and 8
                // tall, and at spawnframe 20 it is 1 by 1. Facing right flips the sprite, and the
                // origin x becomes 11 for right or 37 for left.
                DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(11 * direction, 16 + bodyoffset) + shockoffset) * size, new Rectangle(1093 - 160, 483 + 6 + frogspritestart, 48, 53), armangle * direction, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(24 - 13 * direction, 9));
                // The leg's source height is halfway between its length and 40, capped at 40, and
                // the y scale stretches it back to the full length. For length 60: the lerp gives
                // 50, capped to 40, so y scale is 1.5. For length 20: the cap is 30, so y scale is
                // 20/30.
                int backleglengthcap = (int)MathHelper.Lerp(backleglength, 40, 0.5f);
                if (backleglengthcap > 40)
                    backleglengthcap = 40;
                DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(legxback * direction - 4 * direction, shoulderpos) + shockoffset / 2) * size, new Rectangle(1070 - 160, 482 + 6 + frogspritestart, 20, backleglengthcap), 0f, new Vector2(spawnframe / 20f, 1f) * new Vector2(1, (float)backleglength / backleglengthcap) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(10, 0));
                // The foot is placed at the end of the leg with no shake, keeping it fixed on the
                // ground.
                DrawFrogPart(spriteBatch, texture[42], position + new Vector2(legxback * direction + 8 * direction, shoulderpos + backleglength - 4) * size, new Rectangle(1045 - 160, 537 + 6 + frogspritestart, 46, 16), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(23, 8));
                if (version != 2)
                {
                    // The mouth cycles through 10 columns 40 pixels wide, advancing one column
                    // every 3 frames. When facing left the origin moves 56 pixels.
                    int openmouth = (frame / 3) % 10;
                    DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(direction * -4, bodyoffset) + shockoffset) * size, new Rectangle(544 + openmouth * 40 - 160, 474 + 6 + frogspritestart, 40, 96), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(48 - (direction < 0 ? 56 : 0), 48));
                }
                // animdata holds a base cell and a step direction for each animation. The cell
                // indexes a grid 10 wide of 96-pixel squares, so cell 23 reads x 288, row 2.
                int animrect = (int)(animdata[animation, 0] + animframe * Math.Sign(animdata[animation, 1]));
                DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(direction * -4, bodyoffset) + shockoffset) * size, new Rectangle((animrect % 10) * 96, 378 + 6 + 96 * (animrect / 10) + frogspritestart, 96, 96), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(48, 48));
                int frontleglengthcap = (int)MathHelper.Lerp(frontleglength, 40, 0.5f);
                if (frontleglengthcap > 40)
                    frontleglengthcap = 40;
                DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(legxfront * direction - 4 * direction, shoulderpos) + shockoffset / 2) * size, new Rectangle(970 - 160, 482 + 6 + frogspritestart, 20, frontleglengthcap), 0f, new Vector2(spawnframe / 20f, 1f) * new Vector2(1, (float)frontleglength / frontleglengthcap) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(10, 0));
                DrawFrogPart(spriteBatch, texture[42], position + new Vector2(legxfront * direction + 8 * direction, shoulderpos + frontleglength - 4) * size, new Rectangle(945 - 160, 537 + 6 + frogspritestart, 46, 16), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(23, 8));
                if (version >= 2)
                {
                    // The four eye cells ignore frogspritestart, so all versions from 2 up share
                    // one eye row.
                    int eyeshutframe = (frame / 3) % 4;
                    if (!anim)
                        eyeshutframe = 0;
                    DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(direction * -4, bodyoffset) + shockoffset) * size, new Rectangle(544 + eyeshutframe * 96 - 160, 858 + 6, 96, 96), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(48, 48));
                }
                DrawFrogPart(spriteBatch, texture[42], position + (new Vector2(-8 * direction, 14 + bodyoffset) + shockoffset) * size, new Rectangle(993 - 160, 483 + 6 + frogspritestart, 48, 53), armangle * direction, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * size, c, direction > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, new Vector2(24 - 13 * direction, 9));
            }
            /// <summary>
            /// Takes the direct path when neither melting nor materializing is active. Otherwise
            /// one strip is drawn per column group in each active pass, and each strip is shifted,
            /// narrowed and squashed according to how melted it is.
            /// </summary>
            public void DrawFrogPart(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D texture, Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Rectangle sourcerect, float rotation, Microsoft.Xna.Framework.Vector2 scale, Microsoft.Xna.Framework.Graphics.Color color, Microsoft.Xna.Framework.Graphics.SpriteEffects flip, Vector2 origin)
            {
                position = TruncVector(position);
                if (meltpercent == 0 && materializedelay == 0)
                {
                    DrawBasic(spriteBatch, texture, position, sourcerect, rotation, scale, color, flip, origin);
                    return;
                }
                // Strips are 2 source pixels wide, or 1 when the source is narrower than 4. The
                // loop runs at most once.
                int meltmod = 2;
                while (sourcerect.Width / meltmod < 2 && meltmod > 1)
                {
                    meltmod--;
                }
                // A fixed seed gives the same per-strip jitter and colours on every call, so
                // strips don't flicker between frames. Every rand call below advances this shared
                // sequence, so adding or removing one changes the values of all later strips.
                Random rand = new Random(0);
                // Pass 0 is the melt, and pass 1 runs only while materializedelay is above 0.
                for (int meltpass = 0; meltpass < 2; meltpass++)
                {
                    if (meltpass == 1 && materializedelay <= 0)
                        continue;
                    {
                        for (int stripx = 0; stripx < sourcerect.Width; stripx += meltmod)
                        {
                            float meltamount;
                            // In pass 1 a strip starts 1.0 to 1.8 melted. In the melt pass,
                            // meltpercent 0.5 on a version other than 0 gives 0.9 minus up to
                            // 0.79. Version 0 has smaller jitter: 0.6 minus up to 0.2.
                            if (meltpass == 1)
                                meltamount = 1.8f - (rand.Next(0, 100) / 100f) * 0.8f;
                            else if (version == 0)
                                meltamount = meltpercent * 1.2f - (rand.Next(0, 100) / 100f) * 0.2f;
                            else
                                meltamount = meltpercent * 1.8f - (rand.Next(0, 100) / 100f) * 0.8f;
                            float matdelay;
                            if (meltpass == 1)
                            {
                                // A bump sweeps across the strips as materializedelay falls. For
                                // example, at materializedelay 0.5 the strip halfway across gets
                                // matdelay 0.5, so its meltamount drops by sin(pi/2) = 1.
                                matdelay = materializedelay * 2 - 1;
                                matdelay = matdelay + (float)stripx / (float)sourcerect.Width;
                                if (matdelay > 0 && matdelay < 1)
                                {
                                    meltamount -= (float)Math.Sin(matdelay * Math.PI);
                                }
                            }
                            if (meltamount < 0)
                                meltamount = 0;
                            if (version == 1 && !Randomized)
                            {
                                float colorval = (float)rand.NextDouble() * 0.5f + 0.5f;
                                // Versions 1 and 2 recolour each strip unless Randomized is set.
                                // Alpha is 1 - meltamount - meltpercent, so strips fade as they
                                // melt.
                                color = new Color(colorval, colorval + 0.05f, colorval + 0.1f, 1 - meltamount - meltpercent);
                            }
                            if (version == 2 && !Randomized)
                            {
                                color = new Color(1, (float)rand.NextDouble(), 0, 1 - meltamount - meltpercent);
                            }
                            // The pull toward the ground eases from 0 to 1 as meltamount goes from
                            // 0 to 0.5, and stays at 1 after that.
                            float realskewpercent = (float)(Math.Sin(MathHelper.Clamp(meltamount * 2, 0, 1) * Math.PI / 2));
                            float heightscale = 1 - meltamount;
                            if (meltpass == 1)
                                heightscale *= 2;
                            int sourceyoffset = 0;
                            // This value runs from 0 (no melt) to 1 (full melt). At full melt it
                            // widens the strip's x scale to 1.5, makes the source slice 5 *
                            // meltmod wide, and shifts that slice 2 * meltmod to the left.
                            float ypositionskew = 1 - (float)(Math.Cos(MathHelper.Clamp(meltamount * 1 - 0f, 0, 1) * Math.PI / 2));
                            // This is the screen y of the strip's bottom edge. It is recomputed
                            // after heightscale changes.
                            float yyposition = position.Y + (sourcerect.Height - origin.Y) * scale.Y * heightscale;
                            int sourcexoffset;
                            // Moving the origin by the strip offset lands each strip on its own
                            // column. Flipped sprites mirror the offset.
                            if (flip == SpriteEffects.None)
                                sourcexoffset = -stripx;
                            else
                                sourcexoffset = stripx - sourcerect.Width + 2;
                            Vector2 newscale = scale * new Vector2(1 + ypositionskew / 2, heightscale);
                            Vector2 neworigin = origin + new Vector2(sourcexoffset, -sourceyoffset);
                            int sourcewidth = (int)(meltmod * (1 + ypositionskew * 4));
                            int slicexshift = (int)(meltmod * -(ypositionskew * 2));
                            // The strip's horizontal offset from position is used to look up the
                            // ground height under that strip.
                            Vector2 positionofsourcerectcenter = position + (new Vector2(sourcewidth, sourcerect.Height / 2) - neworigin) * newscale;
                            float destinationpoint = GetGroundHeight(positionofsourcerectcenter.X - position.X);
                            // If no ground is found, the strip targets 75 below the enemy's own
                            // position and shrinks by meltamount again. Strips that go below zero
                            // are skipped. Where ground is found, versions above 0 other than 3
                            // never shrink below 0.08.
                            if (float.IsNaN(destinationpoint))
                            {
                                destinationpoint = this.position.Y + 75;
                                heightscale -= meltamount;
                            }
                            else if (heightscale < 0.08f && version > 0 && version != 3)
                                heightscale = 0.08f;
                            if (heightscale < 0)
                                continue;
                            newscale = scale * new Vector2(1 + ypositionskew / 2, heightscale);
                            yyposition = position.Y + (sourcerect.Height - origin.Y) * scale.Y * heightscale;
                            // The strip moves down by (ground - bottom edge) * realskewpercent, so
                            // a fully pulled strip rests its bottom on the ground. Rotation eases
                            // to 0 as meltpercent reaches 1.
                            DrawBasic(spriteBatch, texture, position + new Vector2(0, (destinationpoint - yyposition) * realskewpercent), new Rectangle(sourcerect.X + stripx + slicexshift, sourcerect.Y + sourceyoffset, sourcewidth, sourcerect.Height - sourceyoffset), MathHelper.Lerp(rotation, 0f, meltpercent), newscale, color, flip, neworigin);
                        }
                    }
                }
            }
            /// <summary>
            /// When this frog is the enemy nearest the cursor, it is drawn wound up. Then
            /// InitializeFrogPos computes its in-game pose from a camera-shifted position, and two
            /// half-transparent ghosts are drawn unshaded: one at the midpoint with half windup and
            /// one at the resting spot. Position is restored afterwards, but spawnframe,
            /// meltpercent, onground and groundheights keep their new values.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                spawnframe = 20;
                meltpercent = 0;
                int closestenemyfound = GetClosestEnemyToCursor();
                if (closestenemyfound >= 0 && enemyqueue[closestenemyfound].enemy == this)
                {
                    winduppercent = 1;
                    DrawEntireFrog(spriteBatch, texture, shottexture, position, size, GetDefaultColor(), false);
                    winduppercent = 0;
                    Vector2 olddrawpos = this.position;
                    this.position.X += camera;
                    onground = false;
                    groundheights = null;
                    InitializeFrogPos();
                    meltpercent = 0;
                    // The shader pass, effect and batch are ended in that order, and later begun
                    // again in reverse order, so the ghosts and arrow draw without the effect.
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    winduppercent = 0.5f;
                    DrawEntireFrog(spriteBatch, texture, shottexture, Vector2.Lerp(position, this.position + new Vector2(0, -cameray), 0.5f), size, new Color(1, 1, 1, 0.5f), false);
                    winduppercent = 0;
                    DrawEntireFrog(spriteBatch, texture, shottexture, this.position + new Vector2(0, -cameray), size, new Color(1, 1, 1, 0.5f), false);
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    this.position = olddrawpos;
                }
                else
                {
                    winduppercent = 0;
                    DrawEntireFrog(spriteBatch, texture, shottexture, position, size, GetDefaultColor(), false);
                }
                // A movement chevron is drawn ahead of the frog: two 2x20 lines at ±45 degrees.
                // First come four black copies offset 2 pixels in the cardinal directions as an
                // outline, then a yellow copy on top. With count 1 there is one chevron, at 63 *
                // size along the facing.
                if (movespeed > 0 && editmode)
                {
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    int count = 1;
                    float arrowangle = AngleTo(Vector2.Zero, new Vector2(direction, 0)) - 0.01f;
                    for (int i = 3; i < 3 + count; i++)
                    {
                        for (int outlinepass = 0; outlinepass <= 4; outlinepass++)
                        {
                            Color arrowcolor;
                            if (outlinepass < 4)
                                arrowcolor = Color.Black;
                            else
                                arrowcolor = new Color(1f, 1f, 0f);
                            Vector2 outlineoffset = AngleToVector(outlinepass * (float)Math.PI * 2 / 4) * 2;
                            if (outlinepass == 4)
                                outlineoffset = Vector2.Zero;
                            spriteBatch.Draw(whitepixel, position + AngleToVector(arrowangle) * i * 21 * size + outlineoffset, new Rectangle(0, 0, 2, 20), arrowcolor, arrowangle + 0.7853981639f, new Vector2(2, 0), Vector2.One, SpriteEffects.None, 0);
                            spriteBatch.Draw(whitepixel, position + AngleToVector(arrowangle) * i * 21 * size + outlineoffset, new Rectangle(0, 0, 2, 20), arrowcolor, arrowangle - 0.7853981639f, new Vector2(2, 20), Vector2.One, SpriteEffects.None, 0);
                        }
                    }
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                }
            }
            public override string[] GetOptionStrings()
            {
                // Even indices face left and odd indices face right. Index / 2 selects stationary
                // (0) or moving (1).
                return new string[] { "Facing left, stationary", "Facing right, stationary", "Facing left, move forward", "Facing right, move forward" };
            }
            /// <summary>
            /// Database entries override facing: 1, or -1 for version 1. The level-flip negation
            /// comes last, so it flips database facing as well. For example, num 3 gives direction
            /// 1 and movespeed 1, and direction becomes -1 on a flipped level. Indices of 4 and
            /// above leave movespeed unchanged.
            /// </summary>
            public override void SetOptionNum(int num)
            {
                base.SetOptionNum(num);
                if (num % 2 == 0)
                    direction = -1;
                else
                    direction = 1;
                if (inDatabase)
                    direction = 1;
                if (inDatabase && version == 1)
                    direction = -1;
                if ((int)(num / 2.0f) == 0)
                    movespeed = 0;
                if ((int)(num / 2.0f) == 1)
                    movespeed = 1;
                if (IsLevelFlippedHorizontally())
                    direction = -direction;
            }
            /// <summary>
            /// Only version 0 offers upgrades. The name order matches GetUpgradeVersionHard, where
            /// upgrade 0 gives version 2 and upgrade 1 gives version 1, so upgradenum must be 0 or
            /// 1.
            /// </summary>
            public override string[] GetUpgradeStrings()
            {
                if (version == 0)
                {
                    return new string[] { "Gamma (Fire)", "Beta (Acid)" };
                }
                return base.GetUpgradeStrings();
            }
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                if (version == 0)
                {
                    return new int[] { 2, 1 }[upgradenum];
                }
                return base.GetUpgradeVersionHard(version, upgradenum);
            }
            public override string[] GetAttackNames()
            {
                return new string[] { "0Acidic Bomb", "1Incendiary Bomb", "Shadow Slip" };
            }
        }
    }
}
