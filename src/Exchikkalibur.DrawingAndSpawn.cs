/*
 * Renders the Exchikkalibur enemy and spawns its weapon enemies. DrawSpecial works inside one
 * camera-space sprite batch under enemyEffect and draws the smoke puffs, then up to three body
 * layers chosen by spawntimer, transform and shatter state, then the body's shatter breakup and
 * the orbiting shields. Whenever it needs another blend mode it ends the batch and effect pass and
 * reopens them, and every early return closes them first. SuperEffect plays the transform's sounds
 * and particles as transformtimer crosses 0 and 0.5, and it advances the shared frame counter.
 * Spawn adds puffs to the smokepos and smokespeed lists that DrawSpecial draws, and builds a
 * weapon enemy whose strength depends on how many weapons have been spawned so far.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main
    {
        public partial class Exchikkalibur : Enemy
        {
            /// <summary>
            /// Compares the previous and current transformtimer so that each burst fires on one
            /// call. The charge burst fires when lasttransformtimer is exactly 0, and the explosion
            /// burst fires when the timer moves from below 0.5 to 0.5 or more. After 0.5 it keeps
            /// adding particles on every tenth frame and an explosion on every second frame.
            /// </summary>
            private void SuperEffect(Vector2 position, float transformtimer, float lasttransformtimer)
            {
                if (lasttransformtimer == 0f)
                {
                    Sound.Play("charge", 1, -1);
                    // Twenty-one offsets from -10 to 10, each with two particles a quarter turn
                    // apart (i2 * pi / 2), give 42 charge particles.
                    for (int i = -10; i <= 10; i++)
                    {
                        for (int i2 = 0; i2 < 2; i2++)
                        {
                            // x runs from 2.5 - 10/15 ≈ 1.83 to 2.5 + 10/15 ≈ 3.17 and also sets
                            // each particle's start angle through ToRadians(x * 90).
                            float x = i / 15f + 2.5f;
                            // Version 0 fades from transparent white to white. Every other
                            // version, negative ones included, goes from black to red with
                            // different numeric arguments.
                            if (version == 0)
                            {
                                new Particle(position, Vector2.Zero, 2, rand.Next(30, 80), rand.Next(15, 30), Color.TransparentWhite, Color.White, x, 90, new Vector2(0.5f, 0), new Vector2(1, 0.2f * (float)rand.NextDouble()), i2 * (float)Math.PI / 2f - MathHelper.ToRadians(x * 90f), 3);
                            }
                            else
                            {
                                new Particle(position, Vector2.Zero, 10, rand.Next(30, 80), rand.Next(15, 30), Color.Black, Color.Red, x, 90, new Vector2(0.5f, 0), new Vector2(1, 0.2f * (float)rand.NextDouble()), i2 * (float)Math.PI / 2f - MathHelper.ToRadians(x * 90f), 5);
                            }
                        }
                    }
                }
                if (transformtimer >= 0.5f && lasttransformtimer < 0.5f)
                {
                    // Runs only on the call where transformtimer first reaches 0.5, so the stacked
                    // sounds all play in that one frame.
                    Sound.Play("explode2", 1, -1);
                    Sound.Play("sun", 1, version > 0 ? -1 : 1);
                    Sound.Play("sun", 1, 0);
                    Sound.Play("lightning", 1, -1);
                    Sound.Play("pulse", 1, -1);
                    Sound.Play("shing", 1, -1);
                    Sound.Play("shine", 1, -1);
                    // Moves frame up to the next multiple of 10 (43 becomes 50) so the
                    // every-tenth-frame burst below starts in this same call rather than up to
                    // nine frames later. A frame already on a multiple of 10 is left as it is, and
                    // the change is seen by all other code that reads frame.
                    while (frame % 10 != 0)
                    {
                        frame++;
                    }
                }
                // i steps by 2 from -10 to 10, so 11 offsets times 2 quarter-turn angles give 22
                // particles per burst. Version 0 or below uses white to yellow, and above 0 uses
                // red to transparent black.
                if (transformtimer >= 0.5f && frame % 10 == 0)
                {
                    for (int i = -10; i <= 10; i += 2)
                    {
                        for (int i2 = 0; i2 < 2; i2++)
                        {
                            if (version <= 0)
                            {
                                new Particle(position, Vector2.Zero, 10, rand.Next(40, 70), rand.Next(30, 80), Color.White, new Color(1f, 1f, 0f, 0f), (float)i / 15f, 50, new Vector2(1f, 0.05f), new Vector2(1, 0), (float)i2 * (float)Math.PI / 2f, 3);
                            }
                            else
                            {
                                new Particle(position, Vector2.Zero, 10, rand.Next(40, 70), rand.Next(30, 80), Color.Red, Color.TransparentBlack, (float)i / 15f, 50, new Vector2(1f, 0.05f), new Vector2(1f, 0.05f), (float)i2 * (float)Math.PI / 2f, 5);
                            }
                        }
                    }
                }
                // On even frames one explosion lands in a random direction from position, scaled
                // by RandUnit() and a radius of 30 for version 0 or below, 50 otherwise. The
                // return only skips the other version's call.
                if (transformtimer >= 0.5f && frame % 2 == 0)
                {
                    if (version <= 0)
                    {
                        BigExplosion(position + AngleToVector(RandAngle()) * RandUnit() * 30f, 30, 1f, 0.14f, Color.Yellow);
                        return;
                    }
                    BigExplosion(position + AngleToVector(RandAngle()) * RandUnit() * 50f, 30, 0.5f, 0.24f, Color.Red);
                }
            }

            /// <summary>
            /// Picks a random color from one of three argument sets for RandomColorHSV by element.
            /// Elements 0 and 1 have their own set, and any other value, negatives included, uses
            /// the third. alpha is passed straight through.
            /// </summary>
            private Color ElementColor(float alpha)
            {
                if (element == 0)
                {
                    return RandomColorHSV(0f, 0.2f, 0.4f, 1f, 1f, 1f, alpha);
                }
                if (element == 1)
                {
                    return RandomColorHSV(0.5f, 0.7f, 0f, 1f, 1f, 1f, alpha);
                }
                return RandomColorHSV(0.2f, 0.4f, 0f, 1f, 1f, 1f, alpha);
            }

            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// Before any draw, the batch opened here and enemyEffect's first pass must be open.
            /// Each mode switch below ends the pass, the effect and the batch in that order and
            /// then begins them again in reverse. Each return ends all three, since a SpriteBatch
            /// cannot be begun again while it is still open.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                //drawing code
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                enemyEffect.Begin();
                enemyEffect.CurrentTechnique.Passes[0].Begin();
                // Walks the smoke list from the last entry back to the first, so puffs added
                // earlier by Spawn end up on top. W is the rotation in degrees, and the scale is
                // 0.2 * (1 - Z). The Z of -1 that Spawn gives a new puff yields 0.4, and Z
                // reaching 1 shrinks a puff to nothing.
                for (int smokei = smokepos.Count() - 1; smokei >= 0; smokei--)
                {
                    DrawBasic(spriteBatch, texture[7], smokepos[smokei], smokegraphic, MathHelper.ToRadians(smokespeed[smokei].W), new Vector2(0.2f) * (1f - smokespeed[smokei].Z), Color.White);
                }
                // Layer 0 is the body; layers 1 and 2 only show while spawning. The returns inside
                // end the whole method, not just the current layer, so the shatter and shield
                // drawing further down runs only for layers that got that far.
                for (int i = 0; i < 3; i++)
                {
                    Vector2 drawpos = RoundVector(position) + offset;
                    // Grows from (0, 8) at spawnframe 0 to (1, 1) at spawnframe 20, so a thin,
                    // tall sprite widens to normal size.
                    Vector2 drawscale = new Vector2((float)spawnframe / 20f, 8f - (float)spawnframe / 20 * 7f);
                    // Maps graphic X and Y, each rounded and taken as -3..3, onto a 7-wide grid of
                    // 49 cells. For example, graphic (0, 0) gives 3 + 3 * 7 = 24.
                    int cell = (int)(Math.Round((double)graphic.X) + 3.0 + (Math.Round((double)graphic.Y) + 3.0) * 7.0);
                    Color color = GetDefaultColor();
                    // First spawn phase, spawntimer 0 to 120: the body and two side pieces use
                    // fixed cells 103, 106 and 107. The side layers are hidden before 20 and fade
                    // and squash into shape between 20 and 40.
                    if (spawntimer <= 120)
                    {
                        if (i > 0)
                        {
                            if (spawntimer < 20)
                            {
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                return;
                            }
                            if (spawntimer <= 40)
                            {
                                // Ease-out with t = (spawntimer - 20) / 20: width is 1 - (1 -
                                // t)^3, height is 5 - 4 * width, and alpha equals width. At
                                // spawntimer 30, t is 0.5, giving width 0.875, height 1.5 and
                                // alpha 0.875.
                                drawscale = new Vector2((float)(1.0 - Math.Pow((double)(1f - (float)(spawntimer - 20) / 20f), 3.0)), 1f);
                                drawscale.Y = 5f - drawscale.X * 4f;
                                color = new Color(1f, 1f, 1f, drawscale.X);
                            }
                        }
                        if (i == 0)
                        {
                            cell = 103;
                        }
                        if (i == 1)
                        {
                            cell = 106;
                        }
                        if (i == 2)
                        {
                            cell = 107;
                        }
                        // Sets the side layers' distance from the body. It is 100 at spawntimer 0,
                        // about 123 at 60 ((1 - 0.5^6) * 250 * 0.5) and about 142 at 100, then
                        // falls to 0 at 120, so the pieces drift outward before closing in
                        // quickly.
                        float spreadx = (float)((1f - Math.Pow((double)(spawntimer / 120f), 6f)) * (double)(200f + 100 * spawntimer / 120f) * 0.5);
                        // Layer 1 moves left and layer 2 moves right by that distance.
                        if (i == 1)
                        {
                            drawpos.X -= spreadx;
                        }
                        if (i == 2)
                        {
                            drawpos.X += spreadx;
                        }
                    }
                    else if (spawntimer < 240)
                    {
                        // Second phase, spawntimer above 120 and below 240: layer 2 is gone, and
                        // its turn ends the method. Layer 1's cell moves from 102 to 98 while
                        // amount * 8 - 3 runs from 0 to 1, that is from spawntimer 165 to 180. The
                        // int cast truncates the lerp, so 100.4 gives 100.
                        if (i == 2)
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                            spriteBatch.End();
                            return;
                        }
                        float amount = (float)(spawntimer - 120) / 120f;
                        if (i == 1)
                        {
                            cell = (int)MathHelper.Lerp(102f, 98f, MathHelper.Clamp(amount * 8f - 3f, 0f, 1f));
                        }
                    }
                    else if (transforming && transformtimer < 0.5f)
                    {
                        // Transforming, first half (transformtimer below 0.5) with spawning done:
                        // only the body is drawn. In Shield form its cell moves from 98 to 102 as
                        // transformtimer goes from 0.2 to 0.3.
                        if (i >= 1)
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                            spriteBatch.End();
                            return;
                        }
                        if (form == Forms.Shield)
                        {
                            cell = (int)MathHelper.Lerp(98f, 102f, MathHelper.Clamp(transformtimer * 10f - 2f, 0f, 1f));
                        }
                    }
                    else if (i > 0)
                    {
                        // Otherwise, once spawning is done and no first-half transform is running,
                        // only layer 0 is drawn, and layer 1's turn ends the method.
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                        return;
                    }
                    // The Super form, and the Shield form in the second half of a transform, use
                    // the second 49-cell block. Graphic (0, 0) thus becomes 24 + 49 = 73, which
                    // the split below turns into page 2, cell 1.
                    if (form == Forms.Super || (form == Forms.Shield && transforming && transformtimer >= 0.5f))
                    {
                        cell += 49;
                    }
                    // Shattering replaces any cell chosen above, including the 49 offset: 104 by
                    // default, 105 when shatterdirection is positive.
                    if (shattering)
                    {
                        cell = 104;
                    }
                    if (shattering && shatterdirection > 0)
                    {
                        cell = 105;
                    }
                    int sheetpage = 0;
                    // Splits the combined cell number into a texture page (sheetpage) and a cell within
                    // the page. Each tex[] page holds 36 cells of 170px, six per row. Any number
                    // of 36 or more must be reduced here before the rectangle is built.
                    while (cell >= 36)
                    {
                        sheetpage++;
                        cell -= 36;
                    }
                    // During the second spawn phase layer 0 draws the 512x512 window from tex[4]
                    // in place of a body cell. It is placed at position rather than drawpos, so
                    // offset and rounding do not apply. Its scale grows from 1.2 to 1.45 over the
                    // phase, it sits 30 * scale above position, and it is drawn once under
                    // enemyEffect and then again through windowEffect.
                    if (i == 0 && spawntimer >= 120 && spawntimer < 240)
                    {
                        float windowprogress = (float)(spawntimer - 120) / 120f;
                        float windowscale = 1.2f + windowprogress / 4f;
                        Vector2 windowoffset = new Vector2(0f, -30f * windowscale);
                        DrawBasic(spriteBatch, tex[4], position + windowoffset, new Rectangle(0, 0, 512, 512), 0f, Vector2.One * windowscale, Color.White);
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                        // Texture slots 1 and 2 are filled for windowEffect before its pass
                        // begins. texturescroll follows frame, so the pattern scrolls by 1 every
                        // 100 frames.
                        device.Textures[1] = transition;
                        device.Textures[2] = cloudstwirl;
                        windowEffect.Parameters["texturescroll"].SetValue(frame / 100f);
                        windowEffect.Parameters["ystretch"].SetValue(4);
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        // For version above 0 the additive batch's blend function becomes
                        // Subtract. The extra draw's tint (1, p, p) runs from red at the start of
                        // the phase to white at its end.
                        if (version > 0)
                        {
                            device.RenderState.BlendFunction = BlendFunction.Subtract;
                        }
                        windowEffect.Begin();
                        windowEffect.CurrentTechnique.Passes[0].Begin();
                        DrawBasic(spriteBatch, tex[4], position + windowoffset, new Rectangle(0, 0, 512, 512), 0f, Vector2.One * windowscale, Color.White);
                        if (version > 0)
                        {
                            DrawBasic(spriteBatch, tex[4], position + windowoffset, new Rectangle(0, 0, 512, 512), 0f, Vector2.One * windowscale, new Color(1f, windowprogress, windowprogress));
                        }
                        windowEffect.CurrentTechnique.Passes[0].End();
                        windowEffect.End();
                        spriteBatch.End();
                        // Blending goes back to Add before the alpha-blend batch and enemyEffect
                        // are reopened, so later draws start from the state the method began with.
                        device.RenderState.BlendFunction = BlendFunction.Add;
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        // Sheet index sheetpage counts whole 36-cell pages and cell is the cell within
                        // that page, laid out 6 across in 170px cells. Example: 107 gives page 2,
                        // cell 35, which is column 5, row 5.
                        DrawBasic(spriteBatch, tex[sheetpage], drawpos, new Rectangle(cell % 6 * 170, cell / 6 * 170, 170, 170), 0f, drawscale, color);
                        // For version above 0, the same cell gets two more passes: a Subtract pass
                        // tinted (1, 0, 0, 0), then an additive pass tinted grey by damagecolor
                        // with zero alpha (damagecolor 0 adds nothing). Layers 1 and 2 qualify
                        // whenever they reach here. Layer 0 qualifies only past spawntimer 120,
                        // and it takes the window branch until 240.
                        if (version > 0 && !shattering)
                        {
                            if (spawntimer > 120f || i != 0)
                            {
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                                device.RenderState.BlendFunction = BlendFunction.Subtract;
                                DrawBasic(spriteBatch, tex[sheetpage], drawpos, new Rectangle(cell % 6 * 170, cell / 6 * 170, 170, 170), 0f, drawscale, new Color(1f, 0f, 0f, 0f));
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                device.RenderState.BlendFunction = BlendFunction.Add;
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                                DrawBasic(spriteBatch, tex[sheetpage], drawpos, new Rectangle(cell % 6 * 170, cell / 6 * 170, 170, 170), 0f, drawscale, new Color(damagecolor, damagecolor, damagecolor, (byte)0));
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                // The batch is reopened as Additive, not AlphaBlend, so the
                                // shatter and shield draws that follow blend additively unless
                                // they switch the mode again.
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                            }
                        }
                    }
                    // Breaks the defeated body into 150 pieces taken from cell 69, or from 63 when
                    // shatterdirection is negative. Both cells fall on page 1 (69 - 36 = 33, 63 -
                    // 36 = 27), and pieces are drawn until shatterpercent reaches 1.
                    if (shattering && shatterpercent < 1f)
                    {
                        int shattercell = 69;
                        if (shatterdirection < 0)
                        {
                            shattercell = 63;
                        }
                        int shatterpage = 0;
                        while (shattercell >= 36)
                        {
                            shatterpage++;
                            shattercell -= 36;
                        }
                        // Pass 0 draws the pieces in white. Pass 1, run only when version is not
                        // 0, repeats the same pieces tinted (1, 0, 0, 0) in an additive batch with
                        // Subtract blending.
                        for (int j = 0; j < 2; j++)
                        {
                            if (j == 1 && version == 0)
                            {
                                break;
                            }
                            if (j == 1)
                            {
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                                device.RenderState.BlendFunction = BlendFunction.Subtract;
                            }
                            // A fixed seed gives the same random sequence every frame and in both
                            // passes. Each piece therefore keeps its rectangle, direction and
                            // spin, and only shatterpercent moves it.
                            Random random = new Random(4995);
                            for (int k = 0; k < 150; k++)
                            {
                                Vector2 piecepos = position;
                                piecepos.Y = defeatedypos;
                                float pieceprogress = shatterpercent * ((float)random.NextDouble() + 1f);
                                Rectangle cellrect = new Rectangle(shattercell % 6 * 170, shattercell / 6 * 170, 170, 170);
                                // Each piece's source rectangle starts at a random point within
                                // the cell's first 165 pixels. Its width and height are capped at
                                // 50 and then cut at the cell's edge, and either can be 0, which
                                // gives an empty piece. X and Y are then shifted from
                                // cell-relative to sheet coordinates.
                                Rectangle piecerect = new Rectangle(random.Next(0, cellrect.Width - 5), random.Next(0, cellrect.Height - 5), 0, 0);
                                piecerect.Width = random.Next(0, cellrect.Width - piecerect.X);
                                if (piecerect.Width > 50)
                                {
                                    piecerect.Width = 50;
                                }
                                piecerect.Height = random.Next(0, cellrect.Width - piecerect.X);
                                if (piecerect.Height > 50)
                                {
                                    piecerect.Height = 50;
                                }
                                if (piecerect.X + piecerect.Width > cellrect.Width)
                                {
                                    piecerect.Width = cellrect.Width - piecerect.X;
                                }
                                if (piecerect.Y + piecerect.Height > cellrect.Height)
                                {
                                    piecerect.Height = cellrect.Height - piecerect.Y;
                                }
                                piecerect.X += cellrect.X;
                                piecerect.Y += cellrect.Y;
                                // A piece shrinks as pieceprogress grows and is skipped once pieceprogress reaches
                                // 1. With a random factor of 1..2, the last pieces vanish by
                                // shatterpercent 1 and the first by 0.5.
                                float piecescale = 1f - pieceprogress * pieceprogress;
                                // A piece flies up to 200 px in its own direction and is pushed up
                                // to 200 px against shatterdirection, both scaled by
                                // shatterpercent. It also moves vertically by its place in the
                                // cell: a piece at the top edge ((0 - 85) / 170 = -0.5) rises 250
                                // px at shatterpercent 1, and one at the bottom sinks.
                                piecepos += AngleToVector((float)random.NextDouble() * (float)Math.PI * 2f) * shatterpercent * (float)random.NextDouble() * 200f;
                                piecepos.X += (float)shatterdirection * shatterpercent * -200f * (float)random.NextDouble();
                                piecepos.Y += shatterpercent * 500f * (float)(piecerect.Y - cellrect.Y - cellrect.Height / 2) / (float)cellrect.Height;
                                // Spin stays within plus or minus shatterpercent radians.
                                float piecerotation = ((float)random.NextDouble() * 2f - 1f) * shatterpercent * 1f;
                                // All of a piece's random values are drawn before this check, so
                                // skipping a vanished piece does not shift the sequence for later
                                // pieces.
                                if (piecescale > 0f)
                                {
                                    // The origin is the cell centre measured from the piece's
                                    // top-left corner. Every piece is therefore placed, scaled and
                                    // rotated about the centre of the whole cell, and at
                                    // shatterpercent 0 the pieces line up into the complete image.
                                    DrawBasic(spriteBatch, tex[shatterpage], piecepos, piecerect, piecerotation, Vector2.One * piecescale, (j == 1) ? new Color(1f, 0f, 0f, 0f) : Color.White, SpriteEffects.None, new Vector2((float)(cellrect.X - piecerect.X + cellrect.Width / 2), (float)(cellrect.Y - piecerect.Y + cellrect.Height / 2)));
                                }
                            }
                            // After the Subtract pass, blending returns to Add and the batch
                            // reopens as AlphaBlend.
                            if (j == 1)
                            {
                                enemyEffect.CurrentTechnique.Passes[0].End();
                                enemyEffect.End();
                                spriteBatch.End();
                                device.RenderState.BlendFunction = BlendFunction.Add;
                                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                enemyEffect.Begin();
                                enemyEffect.CurrentTechnique.Passes[0].Begin();
                            }
                        }
                    }
                    // shieldangle, shieldblocktime and shieldbreaking are indexed with the same l
                    // as shieldpos, so each must hold at least as many entries as shieldpos.
                    if (shieldpos != null)
                    {
                        for (int l = 0; l < shieldpos.Count(); l++)
                        {
                            // Maps the shield angle onto one of 16 rotation frames. WrapAngle
                            // gives -pi..pi, which becomes 0..1 and then 0..16. framefraction is the
                            // leftover fraction, used as a small extra rotation. Example: angle 0
                            // gives 0.5*16 = 8, so frame 8.
                            float shieldframepos = MathHelper.WrapAngle(shieldangle[l]) / 6.28318548f + 0.5f;
                            // Adding 1 before the modulo keeps the value positive. The rounding
                            // and % 16 below then fold 15.6 onto frame 0 rather than 16.
                            shieldframepos = (shieldframepos + 1f) * 16f % 16f;
                            int shieldframe = (int)Math.Round((double)shieldframepos) % 16;
                            float framefraction = shieldframepos - (float)shieldframe;
                            Vector2 shieldscale = Vector2.One;
                            if (transforming && form == Forms.Shield)
                            {
                                // While transforming into Shield form the shields unfold in turn:
                                // shield l widens from 0 to 1 as transformtimer * 8 - 2l runs from
                                // 0 to 1. Shield 0 unfolds over 0 to 0.125 and shield 1 over 0.25
                                // to 0.375, each starting 4 times taller than normal.
                                shieldscale.X = MathHelper.Clamp(transformtimer * 8f - (float)l * 2, 0f, 1f);
                                shieldscale.Y = 4f - shieldscale.X * 3f;
                            }
                            Color color2 = Color.White;
                            Vector2 shielddrawpos = position + shieldpos[l] * 40f;
                            bool superflash = false;
                            // A blocking shield jitters 3 px in a direction seeded by frame / 3,
                            // which changes once every three frames. It flashes in the first half
                            // of each 6-tick cycle of shieldblocktime: red and faint in Super
                            // form, otherwise nearly transparent (alpha 10).
                            if (shieldblocktime[l] > 0)
                            {
                                shielddrawpos += AngleToVector((float)new Random(frame / 3 * 1000).NextDouble() * 3.14159274f * 2f) * 3f;
                                if (shieldblocktime[l] % 6 < 3)
                                {
                                    if (form == Forms.Super)
                                    {
                                        superflash = true;
                                        color2 = new Color(1f, 0f, 0f, 0.1f);
                                    }
                                    else
                                    {
                                        color2.A = (byte)10;
                                    }
                                }
                            }
                            else
                            {
                                // When not blocking, alpha follows the unfold width, so a fully
                                // unfolded shield is opaque (255).
                                color2.A = (byte)(shieldscale.X * 255f);
                            }
                            if (framefraction > 0.5f)
                            {
                                framefraction = 16f - framefraction;
                            }
                            SpriteEffects effects = SpriteEffects.None;
                            // Odd-numbered shields are mirrored: the frame becomes (23 - frame) %
                            // 16 and the sprite is flipped, so frame 8 becomes 15 and frame 0
                            // becomes 7.
                            if (l % 2 == 1)
                            {
                                shieldframe = (16 + 7 - shieldframe) % 16;
                                effects = SpriteEffects.FlipHorizontally;
                            }
                            // An intact shield draws a glow set and then the shield itself. The 16
                            // frames sit six across starting at row 3 of tex[3], so frame 8 is
                            // column 2, row 4, at (340, 680).
                            if (shieldbreaking[l] == 0f)
                            {
                                if (version == 0)
                                {
                                    // Version 0 draws two zero-alpha copies half a phase apart
                                    // that cycle every 40 frames. Scale 1 + e/2 - e² peaks at
                                    // 1.0625 at e = 0.25 and shrinks toward 0.5 as e nears 1.
                                    for (float echophase = frame / 40f % 1f / 2f; echophase < 1f; echophase += 0.5f)
                                    {
                                        DrawBasic(spriteBatch, tex[3], shielddrawpos, new Rectangle(shieldframe % 6 * 170, (shieldframe / 6 + 3) * 170, 170, 170), framefraction * 0.1f, (1f + echophase / 2f - echophase * echophase) * shieldscale, new Color(1f, 1f, 1f, 0f), effects);
                                    }
                                }
                                else
                                {
                                    // Other versions draw copies spaced 1/9 apart that rise up to
                                    // 50 px, sway up to 20 px sideways and narrow as they go.
                                    // Their zero-alpha tint moves from (0.3, 0.3, 0) toward (0.3,
                                    // 0, 0).
                                    for (float risephase = frame / 40f % 1f / 9f; risephase < 1f; risephase += 1f / 9f)
                                    {
                                        DrawBasic(spriteBatch, tex[3], shielddrawpos + new Vector2((float)Math.Sin((double)(risephase * 20f)) * 20f, risephase * -50f), new Rectangle(shieldframe % 6 * 170, (shieldframe / 6 + 3) * 170, 170, 170), framefraction * 0.1f, new Vector2(1f - risephase, 1f) * shieldscale, new Color(0.3f, (1f - risephase) * 0.3f, 0f, 0f), effects);
                                    }
                                }
                                // A flashing Super shield in version above 0 is drawn in an
                                // alpha-blend batch, and the additive batch is reopened
                                // afterwards.
                                if (superflash && version > 0)
                                {
                                    enemyEffect.CurrentTechnique.Passes[0].End();
                                    enemyEffect.End();
                                    spriteBatch.End();
                                    device.RenderState.BlendFunction = BlendFunction.Add;
                                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                    enemyEffect.Begin();
                                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                                }
                                // For version above 0, a shield that is not flashing is drawn at
                                // half alpha; otherwise color2 from the block and unfold rules is
                                // used.
                                DrawBasic(spriteBatch, tex[3], shielddrawpos, new Rectangle(shieldframe % 6 * 170, (shieldframe / 6 + 3) * 170, 170, 170), framefraction * 0.1f, shieldscale, (version > 0 && !superflash) ? new Color(1f, 1f, 1f, 0.5f) : color2, effects);
                                if (superflash && version > 0)
                                {
                                    enemyEffect.CurrentTechnique.Passes[0].End();
                                    enemyEffect.End();
                                    spriteBatch.End();
                                    device.RenderState.BlendFunction = BlendFunction.Add;
                                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                    enemyEffect.Begin();
                                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                                }
                            }
                            else if (shieldbreaking[l] < 1f)
                            {
                                // A breaking shield (shieldbreaking between 0 and 1) bursts into
                                // 150 fragments. They are built like the body's shatter pieces
                                // from the same fixed seed. At 1 or more nothing is drawn for that
                                // shield.
                                Random random2 = new Random(4995);
                                for (int m = 0; m < 150; m++)
                                {
                                    Vector2 fragmentpos = shielddrawpos;
                                    Rectangle shieldcellrect = new Rectangle(shieldframe % 6 * 170, (shieldframe / 6 + 3) * 170, 170, 170);
                                    Rectangle fragmentrect = new Rectangle(random2.Next(0, shieldcellrect.Width - 5), random2.Next(0, shieldcellrect.Height - 5), 0, 0);
                                    fragmentrect.Width = random2.Next(0, shieldcellrect.Width - fragmentrect.X);
                                    if (fragmentrect.Width > 50)
                                    {
                                        fragmentrect.Width = 50;
                                    }
                                    fragmentrect.Height = random2.Next(0, shieldcellrect.Width - fragmentrect.X);
                                    if (fragmentrect.Height > 50)
                                    {
                                        fragmentrect.Height = 50;
                                    }
                                    if (fragmentrect.X + fragmentrect.Width > shieldcellrect.Width)
                                    {
                                        fragmentrect.Width = shieldcellrect.Width - fragmentrect.X;
                                    }
                                    if (fragmentrect.Y + fragmentrect.Height > shieldcellrect.Height)
                                    {
                                        fragmentrect.Height = shieldcellrect.Height - fragmentrect.Y;
                                    }
                                    fragmentrect.X += shieldcellrect.X;
                                    fragmentrect.Y += shieldcellrect.Y;
                                    // Each fragment starts late by a random amount: its progress
                                    // is shieldbreaking times 1.2 to 2.2, minus 0.1, held at 0.
                                    float fragmentprogress = shieldbreaking[l] * ((float)random2.NextDouble() * 1f + 1.2f) - 0.1f;
                                    if (fragmentprogress < 0f)
                                    {
                                        fragmentprogress = 0f;
                                    }
                                    // Scale follows 1 + sin(1.5π p), and any value above 1 is
                                    // pulled 80% back toward 1. It peaks at 1.2 near p = 1/3,
                                    // returns to 1 at p = 2/3, reaches 0 at p = 1 and is forced to
                                    // 0 beyond that. At p = 0.5, sin(0.75π) ≈ 0.707, and the lerp
                                    // gives about 1.14.
                                    float fragmentscale = 1f + (float)Math.Sin((double)(fragmentprogress * 3.14159274f * 1.5f));
                                    if (fragmentscale > 1f)
                                    {
                                        fragmentscale = MathHelper.Lerp(fragmentscale, 1f, 0.8f);
                                    }
                                    if (fragmentprogress > 1f)
                                    {
                                        fragmentscale = 0f;
                                    }
                                    // Fragments fly out up to 150 px at full progress. In version
                                    // 0 each fragment's alpha flickers with a sine of its
                                    // progress, offset by its index.
                                    fragmentpos += AngleToVector((float)random2.NextDouble() * 3.14159274f * 2f) * fragmentprogress * 150f;
                                    DrawBasic(spriteBatch, tex[3], fragmentpos, fragmentrect, ((float)random2.NextDouble() * 2f - 1f) * shieldbreaking[l], Vector2.One * fragmentscale, (version > 0) ? Color.TransparentWhite : new Color(1f, 1f, 1f, (float)Math.Sin((double)(fragmentprogress * 80f + (float)m)) * 0.5f + 0.5f), effects, new Vector2((float)(shieldcellrect.X - fragmentrect.X + shieldcellrect.Width / 2), (float)(shieldcellrect.Y - fragmentrect.Y + shieldcellrect.Height / 2)));
                                }
                            }
                        }
                    }
                }
                // Closes the batch left open by the last layer drawn.
                enemyEffect.CurrentTechnique.Passes[0].End();
                enemyEffect.End();
                spriteBatch.End();
            }

            /// <summary>
            /// This override draws nothing; the enemy's visuals come from DrawSpecial.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
            }

            /// <summary>
            /// Offset of 50 units above position, relative to position rather than absolute.
            /// </summary>
            public Vector2 topcenterpos()
            {
                return new Vector2(0, -50);
            }

            /// <summary>
            /// Gives an offset relative to position: the top center plus a point on a flattened
            /// ellipse. The angle is 90 - graphic.X * 30 degrees, the radius is (graphic.Y + 3) *
            /// 5.2 and the vertical part is squashed to 0.3. graphic.Y of -3 gives radius 0 and 3
            /// gives 31.2. While transforming, the plain top center is used.
            /// </summary>
            public Vector2 topposition()
            {
                if (transforming)
                    return topcenterpos();
                return topcenterpos() + AngleToVector(MathHelper.ToRadians(90 - graphic.X * 30)) * new Vector2(1f, 0.3f) * (graphic.Y + 3) * 5.2f;
            }

            /// <summary>
            /// spawnindex is taken before lastspawned is incremented, so spawntypes is used in
            /// order 0 to 4 and then repeats. After the increment, lastspawned counts this spawn, 1
            /// for the first.
            /// </summary>
            public void Spawn(bool gold)
            {
                ExchikkaliburWeaponEnemy item;
                int spawnindex = lastspawned % 5;
                lastspawned++;
                //SPAWN-----------------------------
                Sound.Play("teleport", 1, 1, true, position);
                Sound.Play("shine", 1, 1, true, position);
                Sound.Play("shing", 1, 1, true, position);
                // Adds seven smoke puffs around the top position, each with three pairs of
                // particles, 42 particles in all. Random.Next excludes its upper bound, so a new
                // puff's speed has X of -1 or 0 and Y of -3 to -1, with Z of -1 and a rotation of
                // 0 to 359 degrees.
                for (int i = 0; i < 7; i++)
                {
                    smokepos.Add(topposition() + position + AngleToVector(MathHelper.ToRadians(rand.Next(0, 360))) * 8f);
                    smokespeed.Add(new Vector4(rand.Next(-1, 1), rand.Next(-3, 0), -1f, rand.Next(0, 360)));
                    for (int j = 0; j < 3; j++)
                    {
                        Color spinedColor;
                        // Version above 0 is always red. In version 0 or below, gold gives yellow
                        // and otherwise red.
                        if (version > 0)
                        {
                            spinedColor = Color.Red;
                        }
                        else if (gold)
                        {
                            spinedColor = Color.Yellow;
                        }
                        else
                        {
                            spinedColor = Color.Red;
                        }

                        int spintype = 3;
                        int slowingtype = 0;
                        if (version > 0)
                        {
                            spintype = 5;
                            slowingtype = 8;
                        }
                        // Both particles start at the puff just added, the last smokepos entry.
                        new Particle(smokepos[smokepos.Count() - 1], new Vector2(RandUnit(), RandUnit() - 1) * 3, slowingtype, 3f, 0f, Color.White, spinedColor, RandUnit() * 3, rand.Next(20, 40), spintype);
                        new Particle(smokepos[smokepos.Count() - 1], new Vector2(RandUnit(), RandUnit() - 1) * 3, slowingtype, 0f, 5f, Color.White, new Color(spinedColor, 0), RandUnit() * 3, rand.Next(10, 30), spintype);
                    }
                }
                // Read before the new weapon exists. The Count check keeps shieldbreaking[0] from
                // being read on an empty list.
                bool shieldbreakstarted = shieldbreaking.Count() > 0 && shieldbreaking[0] > 0;
                // The first argument packs gold into bit 0 and version above 0 into bit 1, giving
                // 0 to 3. The weapon starts at 0.8 times the top offset from position.
                item = new ExchikkaliburWeaponEnemy((gold ? 1 : 0) + ((version > 0) ? 2 : 0), spawntypes[spawnindex], position + topposition() * 0.8f, false, this);
                item.nokillincrement = true;
                if (form == Forms.Super)
                {
                    item.smallerdeatheffect = true;
                }
                // The first weapon gets a third of its hit points by integer division (90 gives
                // 30). The second to fifth get hitpoints / 1.5 truncated, with max set to match
                // (90 gives 60). From the sixth on, weapons keep the values the constructor set.
                if (lastspawned == 1)
                {
                    item.hitpoints /= 3;
                    item.hitpointmax /= 3;
                }
                else if (lastspawned < 6)
                {
                    item.hitpoints = (int)((float)item.hitpoints / 1.5f);
                    item.hitpointmax = item.hitpoints;
                }
                // Only non-gold weapons among the first five, spawned before the shields start
                // breaking, get targetsizeoverride 2.
                if (!shieldbreakstarted && !gold && lastspawned < 6)
                {
                    item.targetsizeoverride = 2;
                }
                // Weapons spawned while inDatabase neither drop a weapon nor are invincible.
                if (inDatabase)
                {
                    item.willdropweapon = false;
                    item.invincible = false;
                }
                // From the sixth spawn on, weapons drop no weapon. Non-gold ones get healthchance
                // 100, with healthdrop 10 in version 0 and 5 otherwise.
                if (lastspawned >= 6)
                {
                    item.willdropweapon = false;
                    if (!gold)
                    {
                        item.healthchance = 100;
                        if (version == 0)
                        {
                            item.healthdrop = 10;
                        }
                        else
                        {
                            item.healthdrop = 5;
                        }
                    }
                }
                // weapons keeps every weapon spawned here.
                weapons.Add(item);
            }
        }
    }
}
