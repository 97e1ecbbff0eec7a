/*
 * Gives the Exchikke enemy its colors, wall bounces, in-game and editor drawing, damage filtering
 * and hard-mode upgrade choices. Draw and DrawSpecial share IsPhasedOut, which reads
 * exalteddashtimer, so an exalted Exchikke fades during its dash and is then drawn only as glows
 * by DrawSpecial. GetUpgradeStrings lists choices whose index is the num later passed to
 * SetUpgradeNum. SetUpgradeNum stores a target kind and version in differenthard, hardtype,
 * hardsubtype and hardversion, and in hard mode rebuilds the enemy as that target through
 * InitExchikke while keeping its weapon drop.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main
    {
        public partial class Exchikke : Enemy
        {
            // Versions of an Exchikke, named by the Greek letters the game shows (delta is
            // Font.Greek(3)).
            public enum typebotversion { alpha, beta, gamma, delta }
            // Exchikke kinds (enemytype) with their own upgrade paths: Shadow and Exalted, which
            // SpawnAuto makes from type 0 subtypes 1 and 2.
            enum typeid { skitty = 4, exkitty = 5 }
            // The weapons Shadow and Exalted Exchikkes drop.
            enum weapontype { skitty = (int)WType.Shadow, exkitty = (int)WType.Lightride }
            // Elements of the elemental Exchikkes, in the order of their subtypes: fire, water,
            // wind.
            enum elementtype { magma, ice, wind }

            /// <summary>
            /// Only a non-randomized beta swaps its fire particles to purple; every other case
            /// keeps the base color.
            /// </summary>
            public override ParticleSp.FireColor FireColor()
            {
                if (version == (int)typebotversion.beta && !Randomized)
                {
                    return ParticleSp.FireColor.Purple;
                }
                return base.FireColor();
            }
            public override ParticleSp.WaterColor WaterColor()
            {
                if (version == (int)typebotversion.beta && !Randomized)
                {
                    return ParticleSp.WaterColor.Orange;
                }
                return base.WaterColor();
            }
            /// <summary>
            /// Checks are ordered, and the first match wins: Randomized, shadow, exalted, enemytype
            /// 0, then element with version. Only those last two pick which fixed bounds go to
            /// RandomColorHSV.
            /// </summary>
            public Color ElementColor(float alpha)
            {
                if (Randomized)
                {
                    // This path ignores alpha and always returns full alpha; saturation is 0.4
                    // plus NextDouble times 0.4, so it lies in [0.4, 0.8).
                    return HSV(GetRandomHue() + RandUnit() * 0.1f, (float)rand.NextDouble() * 0.4f + 0.4f, 1, 1);
                }
                if (shadow)
                {
                    return new Color(1f, 0f, 0f, alpha);
                }
                if (exalted)
                {
                    return new Color(1f, 1f, 0f, alpha);
                }
                if (enemytype == 0)
                {
                    return new Color(1f, 1f, 1f, alpha);
                }
                // Element 0 is magma in elementtype.
                if (element == 0)
                {
                    if (version == (int)typebotversion.gamma)
                    {
                        return RandomColorHSV(0f, 0.2f, 0.4f, 1f, 1f, 1f, alpha);
                    }
                    else if (version == (int)typebotversion.beta)
                    {
                        return RandomColorHSV(0.8f, 1f, 0.4f, 1f, 1f, 1f, alpha);
                    }
                    return RandomColorHSV(0f, 0.2f, 0f, 1f, 1f, 1f, alpha);
                }
                else if (element == 1)
                {
                    if (version == (int)typebotversion.gamma)
                    {
                        return RandomColorHSV(0.5f, 0.7f, 0f, 1f, 1f, 1f, alpha);
                    }
                    if (version == (int)typebotversion.beta)
                    {
                        return RandomColorHSV(0f, 0.3f, 0f, 1f, 1f, 1f, alpha);
                    }
                    return RandomColorHSV(0.5f, 0.7f, 0f, 1f, 1f, 1f, alpha);
                }
                // Any element other than 0 or 1 lands here, wind included.
                if (version == (int)typebotversion.gamma)
                {
                    return RandomColorHSV(0.2f, 0.4f, 0f, 1f, 1f, 1f, alpha);
                }
                else if (version == (int)typebotversion.beta)
                {
                    return RandomColorHSV(0.4f, 0.8f, 0.5f, 1f, 1f, 1f, alpha);
                }
                return RandomColorHSV(0.8f, 1f, 0.4f, 1f, 1f, 1f, alpha);
            }
            public override void HitBottom()
            {
                // The vertical speed is forced negative, not just negated, so a second hit in the
                // same state cannot send it back into the floor; this is set before base.HitBottom
                // runs.
                speedraw.Y = -Math.Abs(speedraw.Y);
                base.HitBottom();
            }
            public override void HitSide(int side)
            {
                // The sign of side picks the direction: side 1 gives X = -|X| and side -1 gives
                // +|X|; side 0 zeroes X.
                speedraw.X = Math.Abs(speedraw.X) * -side;
                base.HitSide(side);
            }
            public override void HitTop()
            {
                speedraw.Y = Math.Abs(speedraw.Y);
                base.HitTop();
            }
            /// <summary>
            /// Returns true when the exalted body must not be drawn. opacity peaks at 1 when
            /// exalteddashtimer is 0.5 and drops to 0 at 0 and 1. For example, 0.9 gives 0.2, so
            /// the body flashes.
            /// </summary>
            bool IsPhasedOut()
            {
                if (!exalted)
                {
                    return false;
                }
                float opacity = 1f - Math.Abs(0.5f - exalteddashtimer) * 2f;
                // From above 0.25 the body is hidden on every frame.
                if (opacity > 0.25f)
                {
                    // no flashing when more than 25% transparent
                    return true;
                }
                // Between 0.01 and 0.25 the body is hidden on two of every four frames, which
                // makes it flash; a timer outside [0,1] gives a negative value and returns false.
                if (opacity > 0.01f && frame % 4 < 2)
                {
                    // flashing when more than 1% transparent
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Order matters. An exalted Exchikke on a Shadow background is drawn only in
            /// DrawSpecial. While phased out, nothing is drawn. While death particles exist, they
            /// replace the body.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                if (bg.backgroundType == BackgroundType.Shadow && exalted)
                {
                    return;
                }
                if (IsPhasedOut())
                {
                    return;
                }
                if (deathparticles.Count() > 0)
                {
                    int particlesheet = 0;
                    int particlecolumn = 24;
                    // Each graphictype owns two 64-pixel rows on sheet 0, so the particle row is 1
                    // + 2 * graphictype; enemytype 3 uses sheet 27 instead, with the row depending
                    // on whether version is above 0.
                    int particlerow = 1 + graphictype * 2;
                    if (enemytype == 3)
                    {
                        particlesheet = 27;
                        particlecolumn = 1;
                        particlerow = 3;
                        if (version > 0)
                        {
                            particlerow = 7;
                        }
                    }
                    for (int i = 0; i < deathparticles.Count(); i++)
                    {
                        float particlescale = 1f;
                        // The color is the default at full alpha. huechange replaces it with
                        // color. grayscaled is applied last, so it wins over both.
                        Color defaultColor = GetDefaultColor();
                        defaultColor.A = 255;
                        if (huechange)
                        {
                            defaultColor = color;
                        }
                        if (grayscaled)
                        {
                            defaultColor = new Color(1f, 0.9f, 0.9f, 1);
                        }
                        // The source column is 24 plus the particle's graphic index, so each
                        // particle picks its own 64-pixel cell.
                        DrawBasic(spriteBatch, texture[particlesheet], deathparticles[i].position, new Rectangle(64 * (particlecolumn + deathparticles[i].graphic), particlerow * 64, 64, 64), deathparticles[i].angle, Vector2.One * particlescale, defaultColor);
                    }
                    return;
                }
                
                // A deleted Exchikke still draws its body when isDayelo is set.
                if (!delete || isDayelo)
                {
                    // graphic X and Y are rounded and shifted by 3 into a 7-wide grid, then turned
                    // into a pixel offset. For example, graphic (0,0) gives 3*64 + 3*448 = 1536,
                    // the cell DrawInEditor uses, and (1,1) gives 2048.
                    int framecell = (int)((Math.Round((double)graphic.X) + 3.0) * 64.0 + (Math.Round((double)graphic.Y) + 3.0) * 64.0 * 7.0);
                    if (graphictype < 5)
                    {
                        // The enemytype 2 alpha flash replaces the normal sprite on four of every
                        // eight frames. Its tint swaps between yellow and red every eight frames,
                        // and underwater it keeps alpha 200 instead of 0.
                        if (enemytype == 2 && version == (int)typebotversion.alpha && frame % 8 >= 4)
                        {
                            Color color = (frame % 16 < 8) ? Color.Yellow : Color.Red;
                            // The randomized tint alternates between the random hue minus 0.17 and
                            // plus 0.16, matching the yellow/red swap.
                            if (Randomized)
                                color = HSV(GetRandomHue() + ((frame % 16 < 8) ? 0.33f : 0) - 0.17f, 1, 1, 1);
                            if (underwater)
                                color.A = 200;
                            else
                                color.A = 0;
                            // The sheet is 1600 pixels wide, so framecell wraps there and moves
                            // down one 64-pixel row: 2048 becomes x 447 on the next row. The scale
                            // goes from (0, 8) at spawnframe 0 through (0.5, 4.5) at 10 to (1, 1)
                            // at 20, so the sprite grows out of a tall thin line.
                            DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), color);
                            return;
                        }
                        if (shadow)
                        {
                            // The two-pass shadow look is used only when shadowmetal is off or
                            // overridden. Otherwise the code falls through to the exalted,
                            // huechange or default drawing.
                            if (shadowmetaldrawoverride || !shadowmetal)
                            {
                                Color passcolor = Color.Red;
                                if (grayscaled)
                                {
                                    passcolor = new Color(1, 0.9f, 0.9f, GetColorChangeAlpha());
                                }
                                else if (element == (int)elementtype.ice)
                                {
                                    // totalframes % 180 gives 0..179, which maps to hue 1 - (2n -
                                    // 40)/360. So n = 20 gives hue 1, n = 0 gives about 1.11, and
                                    // the cycle repeats every 180 frames.
                                    passcolor = HSV(1 - ((((int)(totalframes % (240 - 60))) * 2 - 40) / 360f), 1, 1, 1);
                                }
                                else if (Randomized)
                                    passcolor = HSV(GetRandomHue(), 1, 1, 1);
                                passcolor.A = 0;
                                // The first pass is an outline drawn 1.2 times larger in the tint;
                                // the second pass draws the normal-sized body over it.
                                DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * 1.2f, passcolor);
                                passcolor = Color.Black;
                                if (shadowmetal)
                                {
                                    // sin(frame/4)*0.5 + 0.5 stays in [0,1], so the body pulses
                                    // between black and pale yellow, then is pulled 10% toward a
                                    // hue that advances with frame/60.
                                    passcolor = Color.Lerp(Color.Black, new Color(1, 1, 0.5f), (float)Math.Sin(frame / 4f) * 0.5f + 0.5f);
                                    passcolor = Color.Lerp(passcolor, HSV(frame / 60f, 1, 1, 1), 0.1f);
                                }
                                passcolor.A = 0;
                                DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), passcolor);
                                return;
                            }
                        }
                        // When shadow is also set and its block drew, it has already returned, so
                        // this block runs only for exalted without that shadow drawing.
                        if (exalted)
                        {
                            if (shadowmetaldrawoverride || !shadowmetal)
                            {

                                // Works like the shadow block, but with a yellow outline and a
                                // white body.
                                Color passcolor = Color.Yellow;
                                if (grayscaled)
                                {
                                    passcolor = new Color(1, 0.9f, 0.9f, GetColorChangeAlpha());
                                }
                                else if (element == (int)elementtype.ice)
                                {
                                    passcolor = HSV(1 - ((((int)(totalframes % (240 - 60))) * 2 - 40) / 360f), 1, 1, 1);
                                }
                                else if (Randomized)
                                    passcolor = HSV(GetRandomHue(), 1, 1, 1);
                                passcolor.A = 0;
                                DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f) * 1.2f, passcolor);
                                passcolor = Color.White;
                                if (shadowmetal)
                                {
                                    passcolor = Color.Lerp(Color.Black, new Color(1, 1, 0.5f), (float)Math.Sin(frame / 4f) * 0.5f + 0.5f);
                                    passcolor = Color.Lerp(passcolor, HSV(frame / 60f, 1, 1, 1), 0.1f);
                                }
                                passcolor.A = 0;
                                DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), passcolor);
                                return;
                            }
                        }
                        if (huechange)
                        {
                            Color huecolor = this.color;
                            if (grayscaled)
                            {
                                huecolor = new Color(1, 0.9f, 0.9f, GetColorChangeAlpha());
                            }
                            // The hue color keeps its RGB but takes its alpha from
                            // GetColorChangeAlpha.
                            DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), new Color(huecolor, GetColorChangeAlpha()));
                            return;
                        }
                        DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), GetDefaultColor());
                        return;
                    }
                    // Graphic types 5 and up use sheet 27, which wraps at 1024 pixels (16 cells)
                    // and gives each version four rows; shadow, exalted and hue tints are not
                    // applied here.
                    DrawBasic(spriteBatch, texture[27], RoundVector(position + offset), new Rectangle(-1 + framecell % 1024, (framecell / 1024 + version * 4) * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), GetDefaultColor());
                }
            }
            /// <summary>
            /// position here is the parameter, not the enemy's own field, and it is not rounded.
            /// 1536 is framecell for graphic (0,0), so the editor always shows the neutral pose.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                int framecell = 1536;
                if (graphictype < 5)
                {
                    // On entry, effect must have pass 0 begun and spriteBatch must be open,
                    // because both are ended here. They are reopened before returning, in reverse
                    // order. Anything already queued in the batch is flushed by this End.
                    if (shadow || exalted)
                    {
                        // note; sorry but i had to copy this block of code because spritebatch begin only uses shaders in APPEND mode
                        effect.CurrentTechnique.Passes[0].End();
                        effect.End();
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        //note: this bit isnt same as above, but haha thats where the shader magic is :^)
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();

                        Color passcolor = Color.Red;
                        if (exalted)
                        {
                            passcolor = Color.Yellow;
                        }
                        if (Randomized)
                        {
                            passcolor = HSV(GetRandomHue(), 1, 1, 1);
                        }
                        
                        passcolor.A = 0;
                        // The editor outline is 1.1 times larger; here Randomized overrides both
                        // red and yellow, and grayscaled and ice tints are not used.
                        DrawBasic(spriteBatch, texture[0], position + offset, new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0, new Vector2(1.1f) * size, passcolor);
                        passcolor = exalted ? Color.White : Color.Black;
                        if (shadowmetal)
                        {
                            passcolor = Color.Lerp(Color.Black, new Color(1, 1, 0.5f), (float)Math.Sin(frame / 4f) * 0.5f + 0.5f);
                            passcolor = Color.Lerp(passcolor, HSV(frame / 60f, 1, 1, 1), 0.1f);

                        }
                        passcolor.A = 0;
                        DrawBasic(spriteBatch, texture[0], position + offset, new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0, Vector2.One * size, passcolor);

                        //note: this is terrible but work with me
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                        effect.Begin();
                        effect.CurrentTechnique.Passes[0].Begin();
                        // The restored batch uses AlphaBlend, Deferred and no saved state, so the
                        // caller's later draws run with these settings.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        return;
                    }
                    if (huechange)
                    {
                        DrawBasic(spriteBatch, texture[0], position + offset, new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0, Vector2.One * size, new Color(color, GetColorChangeAlpha()));
                        return;
                    }
                    DrawBasic(spriteBatch, texture[0], position + offset, new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0, Vector2.One * size, GetDefaultColor());
                    return;
                }
                DrawBasic(spriteBatch, texture[27], position + offset, new Rectangle(-1 + framecell % 1024, (framecell / 1024 + version * 4) * 64, 64, 64), 0, Vector2.One * size, GetDefaultColor());
            }
            /// <summary>
            /// Gives the point at angle index/totalnum * 2π on a circle of radius exploderadius.
            /// Index 3 of 12 is a quarter turn, and index -1 gives the same point as 11.
            /// </summary>
            Vector2 GetPoint(int index, int totalnum)
            {
                return AngleToVector((float)index / (float)totalnum * (float)Math.PI * 2) * (float)exploderadius;
            }
            /// <summary>
            /// Every branch opens and ends its own batch, so spriteBatch must not be open on entry.
            /// </summary>
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                if (bg.backgroundType == BackgroundType.Shadow && exalted)
                {
                    if (IsPhasedOut())
                    {
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        // collisionoffset is read with each index of collisionradius, so it needs
                        // at least as many entries.
                        for (int i = 0; i < collisionradius.Count(); i++)
                        {
                            // Each glow trails behind the movement by twice the speed and is
                            // scaled by 3 * radius / 25, so a radius of 25 draws at three times
                            // size.
                            DrawBasic(spriteBatch, particlegraphics, position + collisionoffset[i] - speed * 2, new Rectangle(257, 1, 62, 62), 0, Vector2.One * 3f * collisionradius[i] / 25f, new Color(1, 1, 1, spawnframe / 20f));
                        }
                        spriteBatch.End();
                    }
                    else
                    {
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        DrawBasic(spriteBatch, particlegraphics, position, new Rectangle(257, 1, 62, 62), 0, Vector2.One * 3f, new Color(1, 1, 1, spawnframe / 20f));
                        spriteBatch.End();
                        int framecell = (int)((Math.Round((double)graphic.X) + 3.0) * 64.0 + (Math.Round((double)graphic.Y) + 3.0) * 64.0 * 7.0);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        // Outside the dash, the exalted body is drawn in black over an additive
                        // glow, sized by the same spawnframe stretch as Draw.
                        DrawBasic(spriteBatch, texture[0], RoundVector(position + offset), new Rectangle(-1 + framecell % 1600, graphictype * 128 + framecell / 1600 * 64, 64, 64), 0f, new Vector2(spawnframe / 20f, 8f - spawnframe / 20f * 7f), Color.Black);
                        spriteBatch.End();
                    }
                }
                // Reads as (Mission and editmode) or a zero radius or donothing; any of these
                // skips the ring.
                if (gamemode == GameMode.Mission && editmode || exploderadius == 0 || donothing)
                {
                    return;
                }
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Starting from point -1, which is point 11, lets the first segment close the
                // 12-sided ring. totaldist is one side, about 0.518 times the radius.
                Vector2 current = GetPoint(-1, 12);
                float totaldist = Distance(current, GetPoint(0, 12));
                Vector2 other;
                // The ring start moves with frame, stays in [0, 0.45) and steps by 0.45, so two or
                // three rings show at once. For example, frame 30 gives rings at 0.3 and 0.75, and
                // frame 0 gives rings at 0, 0.45 and 0.9.
                for (float i = (frame / 100f) % 0.45f; i < 1; i += 0.45f)
                {
                    float progress = MathHelper.Clamp(i * 2, 0, 1);
                    // The result is 0.8 + 0.2 * clamp(2i), so rings grow from 80% to full radius
                    // by i = 0.5.
                    progress = MathHelper.Lerp(progress, 1, 0.8f);
                    // The drawn alpha is 1 - |1 - 2i|, which peaks at i = 0.5 and fades toward
                    // both ends. For example, i = 0.3 gives progress 0.92 and alpha 0.6 times the
                    // spawn fade.
                    float opacity = Math.Abs(1 - i * 2);
                    for (int j = 0; j < 12; j++)
                    {
                        other = GetPoint(j, 12);
                        // The 2x2 white pixel is stretched to totaldist/2 * progress horizontally,
                        // which gives the full side length, and 0.5 vertically, a 1-pixel line. It
                        // is rotated to the segment's angle and placed at the segment's midpoint.
                        DrawBasic(spriteBatch, whitepixel, (other + current) / 2f * progress + position, new Rectangle(0, 0, 2, 2), Main.AngleTo(current, other), new Vector2(totaldist / 2f * progress, 0.5f), new Color(1, 1, 1, (1 - opacity) * spawnframe / 20f));
                        current = other;
                    }
                }
                spriteBatch.End();
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype, bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Integer division stacks with the cut below. For example, enemytype 3 hit for 12
                // while touching rock takes 3, then 1.
                if (training && CheckCollisionInfo("rock") > 0)
                {
                    damage /= 4;
                }
                if (enemytype == 3 && training)
                {
                    // Applies only when the Exchikke is more than 1600 pixels right of camera.
                    if (position.X - camera > 1600f)
                    {
                        if (!shottype.Contains((int)ShotType.willa))
                        {
                            damage /= 3;
                            // Incremented on each qualifying hit, before base.Damage decides the
                            // outcome.
                            Training.helplessexchikkeskilled++;
                        }
                    }
                }
                if (exalteddashtimer > 0)
                {
                    // While the dash timer runs, only a shot whose shottype is exactly the single
                    // kitty3 entry reaches base.Damage; everything else misses without effect.
                    if (shottype.Length != 1 || shottype[0] != (int)ShotType.kitty3)
                    {
                        return DamageRet.Miss;
                    }
                }
                return base.Damage(hitposition, damage, shotid, shottype, piercedefense, hitintensity, hitdistort, hitknockback, knockbackdir, hitboxid);
            }
            public override string GetName()
            {
                if (enemytype == 0 && version == (int)typebotversion.delta)
                {
                    return "Exchikke " + Font.Greek(3);
                }
                return base.GetName();
            }
            /// <summary>
            /// Each array index is the num that SetUpgradeNum later receives.
            /// </summary>
            public override string[] GetUpgradeStrings()
            {
                if (enemytype == (int)typeid.skitty)
                {
                    return new string[] { "Delta", "Exalted", "none" };
                }
                if (enemytype == (int)typeid.exkitty)
                {
                    return new string[] { "Delta", "Shadow", "none" };
                }
                // version below alpha means a negative version, such as the -1 that SetUpgradeNum
                // gives when it swaps shadow and exalted kinds.
                if (enemytype == 0 && version < (int)typebotversion.alpha)
                {
                    return new string[] { "Shadow", "Exalted", "Delta" };
                }
                if (enemytype == 1 && version == (int)typebotversion.gamma)
                {
                    if (element == (int)elementtype.magma)
                    {
                        return new string[] { "Gamma (Magma)", "Beta (Fire)" };
                    }
                    else if (element == (int)elementtype.ice)
                    {
                        return new string[] { "Gamma (Ice)", "Beta (Water)" };
                    }
                    else if (element == (int)elementtype.wind)
                    {
                        return new string[] { "Gamma (Plasma)", "Beta (Wind)" };
                    }
                }
                // enemytype 1 gamma with an element outside the three known ones also falls
                // through to base.
                return base.GetUpgradeStrings();
            }
            /// <summary>
            /// For gamma enemytype 1, upgradenum picks gamma at 0 and beta at 1; any other index
            /// throws.
            /// </summary>
            public override int GetUpgradeVersionHard(int version, int upgradenum)
            {
                // version here is the parameter, not the enemy's field.
                if (enemytype == 1 && version == (int)typebotversion.gamma)
                {
                    return new int[] { (int)typebotversion.gamma, (int)typebotversion.beta }[upgradenum];
                }
                return base.GetUpgradeVersionHard(version, upgradenum);
            }
            /// <summary>
            /// Only enemytype 0, 4 and 5 set the target here; for other kinds, differenthard is
            /// left as it was.
            /// </summary>
            public override void SetUpgradeNum(int num)
            {
                if (enemytype == (int)typeid.skitty)
                {
                    if (num == 0)
                    {
                        differenthard = true;
                        hardtype = 0;
                        hardsubtype = 0;
                        // Index 0, Delta, turns a Shadow Exchikke into a type 0 delta.
                        hardversion = (int)typebotversion.delta;
                    }
                    else if (num == 1)
                    {
                        differenthard = true;
                        hardtype = (int)typeid.exkitty;
                        hardsubtype = 0;
                        // Index 1, Exalted, swaps to the exkitty kind with version -1.
                        hardversion = -1;
                    }
                    else
                    {
                        // Index 2, "none", leaves the kind unchanged in hard mode.
                        differenthard = false;
                    }
                }
                if (enemytype == (int)typeid.exkitty)
                {
                    if (num == 0)
                    {
                        differenthard = true;
                        hardtype = 0;
                        hardsubtype = 0;
                        hardversion = (int)typebotversion.delta;
                    }
                    else if (num == 1)
                    {
                        differenthard = true;
                        hardtype = (int)typeid.skitty;
                        hardsubtype = 0;
                        hardversion = -1;
                    }
                    else
                    {
                        differenthard = false;
                    }
                }
                // This mapping does not check version, so it applies to every type 0 Exchikke.
                // Indices 2 and up all give delta.
                if (enemytype == 0)
                {
                    if (num == 0)
                    {
                        differenthard = true;
                        hardtype = (int)typeid.skitty;
                        hardsubtype = 0;
                        hardversion = (int)typebotversion.gamma;
                    }
                    else if (num == 1)
                    {
                        differenthard = true;
                        hardtype = (int)typeid.exkitty;
                        hardsubtype = 0;
                        hardversion = (int)typebotversion.gamma;
                    }
                    else
                    {
                        differenthard = true;
                        hardtype = 0;
                        hardsubtype = 0;
                        hardversion = (int)typebotversion.delta;
                    }
                }
                if (InHardModeMenu() || hardmode)
                {
                    if (differenthard)
                    {
                        // version is set before InitExchikke so the re-init sees the target
                        // version, and again after it so the final version is hardversion whatever
                        // the re-init did.
                        version = hardversion;
                        nextversion = version;
                        // The drop is saved and restored around InitExchikke so the drop chosen
                        // before the re-init stays.
                        int wd = weapondrop;
                        InitExchikke(hardtype, hardsubtype);
                        weapondrop = wd;
                        // The drop then follows the new kind. A Shadow weapon on a now exalted
                        // enemy becomes Lightride, and Lightride on a now shadow enemy becomes the
                        // Shadow weapon.
                        if (weapondrop == (int)weapontype.skitty && exalted)
                        {
                            weapondrop = (int)weapontype.exkitty;
                        }
                        if (weapondrop == (int)weapontype.exkitty && shadow)
                        {
                            weapondrop = (int)weapontype.skitty;
                        }
                        weapondroplist = new int[] { 0, (int)weapontype.skitty, (int)weapontype.exkitty };
                        weapondropsublist = new int[] { 1, 1, 2 };
                        version = hardversion;
                    }
                }
                // base.SetUpgradeNum always runs last, after any re-init.
                base.SetUpgradeNum(num);
            }
            public override int[,] GetComponentTypes()
            {
                if (enemytype == 0)
                {
                    return new int[,] { { 1, 0 }, { 0, 0 } };
                }
                return base.GetComponentTypes();
            }
            public override string[] GetAttackNames()
            {
                // The same two attack names are returned for every kind and version.
                return new string[] { "0Entanma Seeker", "Ex-Tackle" };
            }
        }

    }
}
