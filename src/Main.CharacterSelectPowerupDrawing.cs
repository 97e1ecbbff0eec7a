/*
 * Draws the character select overlay and the player's shield, air meter and powerup effects for
 * the game class. DrawCharacterSelect uses currentcharacterlerp and characterSelectPercent to
 * slide and fade a dim layer, a vertical slash and two character portraits. The portraits are
 * drawn in up to three sprite batch passes, the last one through the secretmenufx shader, and font
 * strings are drawn afterwards whether or not the screen is shown. The shield and powerup methods
 * call spriteBatch.Draw without Begin, so the caller must already have a batch open.
 * DrawPlayerPowerups stacks bars below the player through DrawBarUnderPlayer, raising a running
 * offset per bar, and uses DrawSquare for three spinning squares per active powerup, taken from
 * lagged trail positions.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Linq.Expressions;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;

namespace kitty
{
    public partial class Main : Game
    {
        public void DrawCharacterSelect()
        {
            if (drawCharacterSelect)
            {
                // Shifts the whole layout horizontally: a lerp of 0 gives +70, 0.5 gives 0 and 1
                // gives -70.
                float displace = (currentcharacterlerp * 2 - 1) * -70;

                float alpha = characterSelectPercent;
                // a1 is 1 at lerp 0 and falls to 0 at lerp 0.5; a2 mirrors it, rising from 0 at
                // 0.5 to 1 at 1. Negative values are clamped below, so at lerp 0.25 a1 is 0.5 and
                // a2 is 0.
                float a1   = 1 - currentcharacterlerp * 2;
                float a2 =     currentcharacterlerp * 2 - 1;

                float confirmAlpha1 = 1.0f;
                float confirmAlpha2 = 1.0f;

                if (characterSelectConfirmed)
                {
                    // Once confirmed, the first half of characterSelectPercent drives alpha and
                    // the second half drives the confirm alpha. At percent 0.75, alpha becomes
                    // 1.5, the confirm alpha for currentCharacter becomes 0.5, and alpha is then
                    // capped at 1.
                    alpha *= 2;
                    if (currentCharacter == 0)
                        confirmAlpha1 = MathHelper.Clamp(alpha - 1, 0f, 1f);
                    else
                        confirmAlpha2 = MathHelper.Clamp(alpha - 1, 0f, 1f);

                    if (alpha > 1)
                        alpha = 1;
                }

                if (a1 < 0)
                    a1 = 0;
                if (a2 < 0)
                    a2 = 0;

                a1 *= alpha;
                a2 *= alpha;


                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, 800, 600), new Color(0.0f, 0.0f, 0.0f, alpha * 0.65f));

                // The slash centre runs from 270 at lerp 0 (400 - 200 + 70) to 530 at lerp 1, and
                // sits at 400 at lerp 0.5.
                int slashMidpoint =
                    (int)(400 + (currentcharacterlerp - 0.5f) * 400
                    + displace);
                int slashThickness = 170;
                // The half width is scaled by alpha, so the slash opens from zero width to 340 px
                // as the screen fades in.
                int x1 = slashMidpoint - (int)(slashThickness * alpha);
                int x2 = slashMidpoint + (int)(slashThickness * alpha);

                Color slashColor = new Color(a2 * 0.15f, 0, 0.15f, 0.7f);
                if (characterSelectConfirmed)
                {
                    // Above a percent of 0.5 the slash moves toward white, reaching full white at
                    // a percent of 1.
                    slashColor = Color.Lerp(slashColor, Color.White, (characterSelectPercent * 2.0f - 1.0f));
                }
                spriteBatch.Draw(whitepixel, new Rectangle(x1, 0, x2 - x1, screenheight), slashColor);
                // Two thin half-transparent white edges sit just outside each side of the slash.
                spriteBatch.Draw(whitepixel, new Rectangle(x1 - 2, 0, 2, screenheight), new Color(1.0f, 1.0f, 1.0f, 0.5f));
                spriteBatch.Draw(whitepixel, new Rectangle(x2    , 0, 2, screenheight), new Color(1.0f, 1.0f, 1.0f, 0.5f));

                spriteBatch.End();

                // Pass 0 is an additive base of both portraits and pass 1 is an opaque pass that
                // runs only after confirmation. Pass 2 draws through the shader with a -2 px
                // offset.
                for (int pass = 0; pass < 3; pass++)
                {
                    if (pass == 1 && !characterSelectConfirmed) continue;

                    if (pass == 2)
                    {
                        if (characterSelectConfirmed)
                            secretmenufx.Parameters["alpha"].SetValue(0.8f);
                        else
                            secretmenufx.Parameters["alpha"].SetValue(0.3f);
                        // The shader animation advances by one unit every 60 menu frames.
                        secretmenufx.Parameters["anim"].SetValue(menuframe / 60.0f);
                        secretmenufx.Parameters["resolution"].SetValue(1);
                        secretmenufx.Parameters["scroll"].SetValue(Vector2.Zero);
                        secretmenufx.Parameters["scale"].SetValue(new Vector2(1, 2));
                        secretmenufx.Parameters["texturesize"].SetValue(new Vector2(1, 0.5f));
                        secretmenufx.Parameters["binarymult"].SetValue(-1);
                        secretmenufx.Parameters["binaryadd"].SetValue(1);
                        // Texture slot 0 is set by spriteBatch to the sprite being drawn, so the
                        // shader's extra textures go in slots 1 and 2.
                        device.Textures[1] = binary;
                        device.Textures[2] = transition;

                        spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        secretmenufx.Begin();
                        secretmenufx.CurrentTechnique.Passes[0].Begin();
                    }
                    else if (pass == 0)
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    else
                    {
                        spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                        // This changes alpha for the rest of the loop, so pass 2 uses the reduced
                        // value. With the smaller confirm alpha at 0.5 the factor is 0, and at 1
                        // it is 1.
                        alpha *= Math.Min(confirmAlpha2, confirmAlpha1) * 2.0f - 1.0f;
                    }

                    Vector2 shadowOffset = Vector2.Zero;
                    if (pass == 2)
                        shadowOffset = Vector2.One * -2;

                    // red tints charselect1 and is scaled by confirmAlpha2; blue tints charselect2
                    // and is scaled by confirmAlpha1.
                    float red = (0.5f + a1 * 1.5f) * alpha * confirmAlpha2;
                    float blue = (0.5f + a2 * 1.5f) * alpha * confirmAlpha1;

                    // Pass 0 draws both portraits and later passes draw only the selected one. The
                    // source x is 0 when this character is confirmed or on pass 1, and 400
                    // otherwise.
                    if (pass == 0 || currentCharacter == 0)
                        spriteBatch.Draw(charselect1, new Vector2(200 + displace, 290 - a1 * 15) + shadowOffset, new Rectangle?(new Rectangle((characterSelectConfirmed && currentCharacter == 0 || pass == 1) ? 0 : 0 + 400, 0, 350, 512)),
                            new Color(1, 1, red, red),
                            0, new Vector2(175, 256), 1, SpriteEffects.None, 0);

                    // The second portrait sits 45 px further left than the mirrored position, and
                    // its origin x is 130 rather than 175.
                    if (pass == 0 || currentCharacter == 1)
                        spriteBatch.Draw(charselect2, new Vector2(600 + displace - 45, 290 - a2 * 15) + shadowOffset, new Rectangle?(new Rectangle((characterSelectConfirmed && currentCharacter == 1 || pass == 1) ? 0 : 0 + 400, 0, 350, 512)),
                            new Color(blue, MathHelper.Lerp(blue, 1, 0.5f), 1, blue), 0, new Vector2(130, 256), 1, SpriteEffects.None, 0);

                    // The shader pass and effect are ended before the batch, in the reverse order
                    // they were begun.
                    if (pass == 2)
                    {
                        secretmenufx.CurrentTechnique.Passes[0].End();
                        secretmenufx.End();
                        spriteBatch.End();
                    }
                    else
                        spriteBatch.End();
                }

                if (dialogue != null)
                {
                    // Dialogue boxes are drawn without globaloffsetmatrix, unlike the layers
                    // above.
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                    foreach (DialogueBox d in dialogue)
                        d.Draw(spriteBatch, dialoguebox);
                    spriteBatch.End();
                }
            }

            // Runs whether or not drawCharacterSelect is set.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
            font.DrawAllStrings(3);
            spriteBatch.End();
        }

        /*print the shield, in color (not distorted)*/
        private void DrawPlayerShieldColor()
        {
            if (player.enemycontrolling == null)
            {/*shield's not "on" if enemy's controlling the player*/
                // The scale is shield1 / 28, so a shield of 28 draws the 62 px sprite at its
                // native size.
                if (player.shield1 > 1.0f)
                {
                    spriteBatch.Draw(particlegraphics, player.positioncenter(),
                        new Rectangle?(new Rectangle(833, 1, 62, 62)),
                        new Color((byte)255, (byte)255, (byte)255, (byte)150), 0.0f, new Vector2(31, 31), player.shield1 / 28.0f, SpriteEffects.None, 0.0f);
                }
                if (player.shield2 > 1.0f)
                {
                    spriteBatch.Draw(particlegraphics, player.positioncenter(),
                        new Rectangle?(new Rectangle(833, 1, 62, 62)),
                        player.shieldcolor2, 0.0f, new Vector2(31, 31), player.shield2 / 28.0f, SpriteEffects.None, 0.0f);
                }
            }
        }

        /*print the distorted shield.*/
        private void DrawPlayerShieldDistort()
        {
            if (player.enemycontrolling == null)
            {/*shield's not "on" if enemy's controlling the player*/
                if (player.shield1 > 1.0f)
                {
                    // Rotation makes one full turn every 300 frames; at frame 75 it is a quarter
                    // turn. The scale divisor here is 30, not 28 as in the color version.
                    spriteBatch.Draw(particlegraphics, player.positioncenter(),
                        new Rectangle?(new Rectangle(193, 1, 62, 62)),
                        new Color((byte)0, (byte)255, (byte)0, (byte)150), ((int)(totalframes % 300ul) * 1) / 300.0f * (float)Math.PI * 2.0f, new Vector2(31, 31), player.shield1 / 30.0f, SpriteEffects.None, 0.0f);
                }
                if (player.shield2 > 1.0f)
                {
                    spriteBatch.Draw(particlegraphics, player.positioncenter(),
                        new Rectangle?(new Rectangle(193, 1, 62, 62)),
                        new Color((byte)0, (byte)255, (byte)0, (byte)150), ((int)(totalframes % 300ul) * 1) / 300.0f * (float)Math.PI * 2.0f, new Vector2(31, 31), player.shield2 / 30.0f, SpriteEffects.None, 0.0f);
                }
            }
        }
        /// <summary>
        /// layer is passed to DrawSquare, where it inverts which flip each square uses. Rotation
        /// turns once every 50 frames, and since 6000 is a multiple of 50 the wrap is seamless
        /// while keeping the float small.
        /// </summary>
        private void DrawPlayerPowerups(bool layer)
        {
            /*uses invincibility animation because I'm lazy*/
            float rotation = ((totalframes % 6000ul) / 50.0f) * (float)Math.PI * 2.0f;

            /*draw the bubbles*/
            if (player.shield1 > 1.0f)
                spriteBatch.Draw(enemytexture[0], player.positioncenter(),
                        new Rectangle?(new Rectangle(1792, 360 + 1 * 256 + 2, 256, 256)),
                        /*special mode where you can see the player in front*/
                        (bg.backgroundType == BackgroundType.Shadow) ? Color.Black : player.shieldcolor,
                        rotation, new Vector2(128, 128), player.shield1 / 123.0f, SpriteEffects.None, 0.0f);

            if (player.shield2 > 1.0f)
            {
                // The shadow background check comes after the screenshot check, so black wins over
                // red.
                Color c = player.shieldcolor;

                if (IsCleanScreenshot())
                    c = Color.Red;
                
                if (bg.backgroundType == BackgroundType.Shadow)
                    c = Color.Black;

                spriteBatch.Draw(enemytexture[0], player.positioncenter(),
                        new Rectangle?(new Rectangle(1792, 360 + 1 * 256 + 2, 256, 256)),
                        c,
                        rotation, new Vector2(128, 128), player.shield2 / 123.0f, SpriteEffects.None, 0.0f);
                // The second layer rotates in fifths of a turn, stepped by invincanim: at 0.1,
                // (int)(4) % 5 gives 4, so the angle is 4 * 2pi / 5.
                spriteBatch.Draw(enemytexture[0], player.positioncenter(),
                        new Rectangle?(new Rectangle(1792, 360 + 2, 256, 256)),
                        c,
                        ((int)(player.invincanim * 40) % 5) * (float)Math.PI * 2.0f / 5.0f, new Vector2(128, 128), 1.1f * player.shield2 / 123.0f, SpriteEffects.None, 0.0f);
            }

            // The Ninja cheat skips everything below this point, but the shield bubbles above are
            // still drawn.
            if (Cheats.Active(Cheat.Ninja))
                return;

            // Bars start 50 px below the player's centre. The air meter adds 8 px to the offset
            // and each powerup timer adds 6 px.
            int offset = 50;
            
            /*draw the air meter*/
            if (player.airdisplaytime > 0)
            {
                Color c = new Color((byte)0, (byte)100, (byte)200);
                // Below 25% air the bar flashes red for 4 of every 8 frames.
                if (player.airpercent < 0.25f && totalframes % 8 < 4)
                    c = new Color((byte)255, (byte)0, (byte)0);

                /*draw this in line with the rest of the powerups*/
                DrawBarUnderPlayer(offset, c, 9, player.airpercent);
                spriteBatch.Draw(bargraphics, new Vector2((int)player.position.X, (int)player.positioncenter().Y + offset),
                    new Rectangle?(new Rectangle(294, 69, 44, 10)),
                    Color.White, 0.0f, new Vector2(22, 5), 1.0f, SpriteEffects.None, 0.0f);
                offset += 8;
            }

            
            // Powerup 9 gets the stronger aura. Otherwise the Buster cheat with weapon -1 gets a
            // dimmer one. The modulo keeps the frame count inside int range for the cast.
            if (player.Powerup(9))
            {
                Enemy.DrawSuperAura(spriteBatch, itemgraphic, player.positioncenter(), 0.75f, 0.40f, 0.70f,
                    (int)(totalframes % Int32.MaxValue));
            }
            else if (Cheats.Active(Cheat.Buster) && player.weapon[player.currentweapon] == -1)
            {
                Enemy.DrawSuperAura(spriteBatch, itemgraphic, player.positioncenter(), 0.55f, 0.30f, 0.55f,
                    (int)(totalframes % Int32.MaxValue));
            }

            for (int i = 0; i < Items.numpowerups; i++)
            {
                if (player.Powerup(i))
                {
                    // Under the Invincible cheat the squares and bar for powerup 4 are skipped.
                    if (i == 4 && Cheats.Active(Cheat.Invincible)) continue;

                    float scalex = 1.0f;
                    byte alpha = 255;
                    // With under 120 frames left the squares flash. When the value mod 10 is 6 to
                    // 9, alpha drops to 31 (255 / 8 in integer math).
                    if (player.powerups[i] < 120)
                        if (player.powerups[i] % 10 > 5)/*flash when running out*/
                            alpha /= 8;
                    // Each powerup's phase is offset by 40 degrees, and its three squares are
                    // spaced 120 degrees apart.
                    float sinrotation = (float)Math.Sin(rotation / 10 + MathHelper.ToRadians(i * 40));

                    // The last argument is the trail lag, so the squares draw 1, 2 and 3 trail
                    // steps behind the player.
                    DrawSquare(i, alpha, layer, sinrotation, Items.powerupcolors2[i], rotation / 3, scalex, 1);

                    sinrotation = (float)Math.Sin(rotation / 10 + MathHelper.ToRadians(i * 40 + 120));

                    DrawSquare(i, alpha, layer, sinrotation,
                        Color.Lerp(Items.powerupcolors1[i], Items.powerupcolors2[i], 0.5f),
                        rotation / 4, scalex * 0.9f, 2);

                    sinrotation = (float)Math.Sin(rotation / 10 + MathHelper.ToRadians(i * 40 + 120 * 2));

                    DrawSquare(i, alpha, layer, sinrotation, Items.powerupcolors1[i], rotation / 5, scalex * 0.8f, 3);

                    /*timer for depleting powerups*/
                    if (player.powerups[i] > 0)
                    {
                        Color c = Items.powerupbarcolors[i];
                        // Powerup 9's bar cycles its hue with invincanim instead of using a fixed
                        // color.
                        if (i == 0x9)
                            c = HSV(player.invincanim, 0.7f, 1.0f, 1.0f);
                        // The fill is the fraction of time left: at half of poweruptimes[i] the
                        // bar is half full.
                        DrawBarUnderPlayer(offset, c, 7, player.powerups[i] / (float)Items.poweruptimes[i]);
                        offset += 6;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a white 52 px frame, a black 50 px interior that is 2 px shorter, and a colored
        /// fill anchored at the left edge (-25). A percent of 0.5 fills 25 px.
        /// </summary>
        void DrawBarUnderPlayer(int yoffset, Color color, int height, float percent)
        {
            if (bg.backgroundType == BackgroundType.Shadow)
                color = Color.Gray;

            spriteBatch.Draw(whitepixel, player.positioncenter() + new Vector2(0, yoffset),
                new Rectangle?(new Rectangle(0, 0, 1, 1)),
                Color.White, 0.0f, new Vector2(0.5f, 0.5f), new Vector2(52, height), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(whitepixel, player.positioncenter() + new Vector2(0, yoffset),
                new Rectangle?(new Rectangle(0, 0, 1, 1)),
                Color.Black, 0.0f, new Vector2(0.5f, 0.5f), new Vector2(50, height - 2), SpriteEffects.None, 0.0f);
            spriteBatch.Draw(whitepixel, player.positioncenter() + new Vector2(-25, yoffset),
                new Rectangle?(new Rectangle(0, 0, 1, 1)),
                color, 0.0f, new Vector2(0, 0.5f), new Vector2(percent * 50, height - 2), SpriteEffects.None, 0.0f);
        }

        void DrawSquare(int i, byte alpha, bool layer, float sinrotation, Color color, float rotation, float scale, int positionlag)
        {
            if (bg.backgroundType == BackgroundType.Shadow)
                color = Color.Black;

            // Alpha follows |sin|, so a square fades as it turns edge-on.
            alpha = (byte)(alpha * System.Math.Abs(sinrotation));

            // The trail is a ring buffer. Adding Length before the modulo keeps the index
            // non-negative: index 1, lag 3 and length 10 give 8.
            int index = (player.trailpositionindex - positionlag + player.trailpositions.Length) % player.trailpositions.Length;
            // Y adds the player's centre-to-position difference to the trail point. X scales by
            // |sin| to fake a spin about the vertical axis. The flip depends on the sign of sin
            // XOR layer, so the two layer calls flip oppositely for the same phase.
            spriteBatch.Draw(itemgraphic,
                new Vector2(
                    Loop((int)player.trailpositions[index].X + camera),
                    (int)player.trailpositions[index].Y + (player.positioncenter().Y - player.position.Y)),
                new Rectangle?(new Rectangle(512, 1792, 256, 256)),
                new Color(color, alpha), -rotation, new Vector2(128, 128),
                new Vector2(System.Math.Abs(sinrotation), 1.0f) * 0.5f * scale,
                ((sinrotation < 0) ^ layer) ? SpriteEffects.None : SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally,
                0);

            // The second sprite is a white highlight with the same alpha, except on the shadow
            // background, where it stays black.
            if (bg.backgroundType != BackgroundType.Shadow)
                color = new Color(Color.White, alpha);

            spriteBatch.Draw(itemgraphic,
                new Vector2(
                    Loop((int)player.trailpositions[index].X + camera),
                    (int)player.trailpositions[index].Y + (player.positioncenter().Y - player.position.Y)),
                new Rectangle?(new Rectangle(768, 1792, 256, 256)),
                color, -rotation, new Vector2(128, 128),
                new Vector2(System.Math.Abs(sinrotation), 1.0f) * 0.5f * scale,
                ((sinrotation < 0) ^ layer) ? SpriteEffects.None : SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally,
                0);
        }
    }
}
