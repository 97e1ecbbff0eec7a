/*
 * Draws a spell circle, a flickering figure above it and a shader-driven cloud column for an enemy
 * with two variants chosen by isAekros, and reduces incoming damage after numdied rises above
 * zero. The spell value picks the colours: 0, 1, or anything else for the third choice. Each layer
 * is its own Begin/End batch so the blend function can change between layers. The cloud pass feeds
 * the fx shader its animation time, sprite offset and two cloud textures bound to device slots 1
 * and 2.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace kitty
{
    public partial class Main
    {
        public partial class Ulsev : Enemy
        {
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                fx.Parameters["hixantpercent"].SetValue(hixantpercent - silhouettepercent);
                // Eases from 0 to 1 over the first 60 frames via sin(t * pi / 2) and is then
                // scaled by spawnframe / 20. For example frame 30 at full spawn gives about 0.71,
                // and Aekros multiplies the result by 1.3.
                float sizemult = (float)Math.Sin(Math.Min(frame / 60f, 1f) * PI / 2) * (spawnframe / 20f);
                if (isAekros) sizemult *= 1.3f;

                Color spellcolor;
                if (isAekros)
                {
                    if (spell == 0)
                        spellcolor = new Color(1f, 0f, 1f);
                    else if (spell == 1)
                        spellcolor = new Color(0f, 1f, 0f);
                    else
                        spellcolor = new Color(0f, 0f, 1f);
                }
                else
                {
                    if (spell == 0)
                        spellcolor = new Color(1f, 0f, 0.5f);
                    else if (spell == 1)
                        spellcolor = new Color(1f, 0.2f, 0f);
                    else
                        spellcolor = new Color(1f, 0f, 0f);
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                Color spellcolor1 = spellcolor;
                Color spellcolor2 = Color.White;

                // Above 0.8, sin(frame) in radians swings about every 6.3 frames. It blends the
                // first circle layer toward black and the second toward the spell colour.
                if (spellcircleflashpercent > 0.8f)
                {
                    float spellcircleflash = ((float)Math.Sin(frame * 1f) * 0.5f + 0.5f);
                    spellcolor1 = Color.Lerp(spellcolor1, Color.Black, spellcircleflash);
                    spellcolor2 = Color.Lerp(spellcolor2, spellcolor, spellcircleflash);
                }
                DrawBasic(spriteBatch, tex, position.RoundVector(), new Rectangle(1025, 1537, 510, 510), spellcircleangle, new Vector2(sizemult * 0.6f), spellcolor1);
                DrawBasic(spriteBatch, tex, position.RoundVector(), new Rectangle(1537, 1537, 510, 510), spellcircleangle, new Vector2(sizemult * 0.6f), spellcolor2);
                spriteBatch.End();
                for (int i = 0; i < 3; i++)
                {
                    // Chooses one of four 100-pixel columns, advancing every 3 frames. Each pass i
                    // is one frame ahead of the last.
                    int adjust = (frame + spawnframe + i) / 3 % 4;

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                    device.RenderState.BlendFunction = BlendFunction.Max;
                    // Only the first pass draws the grey backing copy under Max blending.
                    if (i == 0)
                    {
                        DrawBasic(spriteBatch, tex, position.RoundVector() + new Vector2(0, -150), new Rectangle(209 + adjust * 100, 1816, 100, 100), 0f, new Vector2(spawnframe / 20f, 1), new Color(0.7f, 0.7f, 0.7f));
                    }
                    spriteBatch.End();
                    device.RenderState.BlendFunction = BlendFunction.Add;
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                    // The three passes shrink to 1, 0.7 and 0.4 of full size and alternate
                    // horizontal flipping. Each pass draws two sprite rows tinted 15% and 50%
                    // toward white.
                    DrawBasic(spriteBatch, tex, position.RoundVector() + new Vector2(0, -150), new Rectangle(209 + adjust * 100, 1816, 100, 100), 0f, new Vector2(spawnframe / 20f, 1) * (1f - i * 0.3f), Color.Lerp(spellcolor, Color.White, 0.15f), (i % 2 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally));
                    DrawBasic(spriteBatch, tex, position.RoundVector() + new Vector2(0, -150), new Rectangle(209 + adjust * 100, 1916, 100, 100), 0f, new Vector2(spawnframe / 20f, 1) * (1f - i * 0.3f), Color.Lerp(spellcolor, Color.White, 0.5f), (i % 2 == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally));
                    spriteBatch.End();
                }
                // Cycles through 16 cells laid out 5 per row, 175x256 each, starting at y 1024.
                // For example cell 7 gives (350, 1280) and cell 15 gives (0, 1792).
                int size = ((frame / 3) % 16);
                int f0 = (size % 5) * 175;
                int f1 = (size / 5) * 256 + 1024;
                if (isAekros)
                {
                    device.Textures[1] = clouds;
                    device.Textures[2] = clouds2;
                }
                else
                {
                    device.Textures[1] = cloudstwirl;
                    device.Textures[2] = cloudstwirl;
                }

                // Repeats every 1400 frames.
                fx.Parameters["animation"].SetValue((frame % 1400) / 1400f);
                // The cell position is passed as a fraction of 2048, with x multiplied by 4 before
                // dividing.
                fx.Parameters["offset"].SetValue(new Vector2(4 * f0 / 2048f, f1 / 2048f));
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);
                fx.Begin();
                fx.CurrentTechnique.Passes[0].Begin();
                // This second colour set carries GetColorChangeAlpha() as alpha for the additive
                // cloud sprite.
                if (isAekros)
                {
                    if (spell == 0)
                        spellcolor = new Color(1f, 1f, 0f, GetColorChangeAlpha());
                    else if (spell == 1)
                        spellcolor = new Color(0f, 0f, 1f, GetColorChangeAlpha());
                    else
                        spellcolor = new Color(0f, 1f, 0f, GetColorChangeAlpha());
                }
                else
                {
                    if (spell == 0)
                        spellcolor = new Color(1f, 0.5f, 0f, GetColorChangeAlpha());
                    else if (spell == 1)
                        spellcolor = new Color(1f, 0f, 0.5f, GetColorChangeAlpha());
                    else
                        spellcolor = new Color(1f, 0f, 0f, GetColorChangeAlpha());
                }
                DrawBasic(spriteBatch, tex, position.RoundVector(), new Rectangle(f0, f1, 175, 256), 0f, new Vector2(spawnframe / 20f, 1), spellcolor);
                fx.CurrentTechnique.Passes[0].End();
                fx.End();
                spriteBatch.End();
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Damage is cut to 70% for Aekros or 90% otherwise, truncated toward zero. For
                // example 10 becomes 7 or 9, and 1 becomes 0 in both cases.
                if (numdied > 0)
                {
                    if (isAekros) damage = (int)(damage * 0.7f);
                    else damage = (int)(damage * 0.9f);
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
        }
    }
}
