/*
 * Draws the player sprite for one render layer per call, and also provides jump feedback and a
 * lookup of the player's position that accounts for screen wrap. DrawSavant works out one
 * sprite-sheet cell, a vertical bob, squash and stretch, and shader parameters. It then issues
 * several SpriteBatch passes, each of which draws through DrawSavantSingle. Layer 0 adds trail
 * ghosts, superpower echoes and shadow clones. Layer 1 adds back gems, flash copies, the body and
 * its overlays, and layer 2 adds the outline and front gems. During the call DrawSavant binds
 * device texture slots 1 and 2 and clears them at the end, and it temporarily overwrites
 * player.slowpercent, which DrawSavantSingle reads, restoring it after each use.
 */
using ICSharpCode.SharpZipLib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Draws the part of the player that belongs to render layer 0, 1 or 2; the caller invokes
        /// it once per layer, and each layer's passes are chosen by the layer checks below.
        /// </summary>
        private void DrawSavant(int layer)
        {
            if (Cheats.Active(Cheat.Ninja))
                return;

            // The rotation is negated when facing direction is positive, so the tilt mirrors along
            // with the horizontal flip.
            float a = player.angledraw;
            if (player.direction > 0)
                a *= -1;

            Effect effect;
            // The recoloring path applies with either cheat; Rainbow adds invincanim/2 to the hue
            // so it cycles over time.
            if (Cheats.Active(Cheat.SavantOutfit) || Cheats.Active(Cheat.Rainbow))
            {
                float num = 0;
                if (Cheats.Active(Cheat.Rainbow))
                    num = player.invincanim / 2;

                effect = savantEffectCustom;
                // Inversion requires the SavantOutfit cheat, no ShadowMetal powerup and no
                // Invincible cheat, and it shifts the hue by half a turn as well.
                if (input.savantclothesinvert && !player.Powerup((int)Items.Powerups.ShadowMetal) &&
                    !Cheats.Active(Cheat.Invincible) && Cheats.Active(Cheat.SavantOutfit))
                {
                    effect.Parameters["invertpercent"].SetValue(2.1f);
                    effect.Parameters["hue"].SetValue(input.savantclothescolor + 0.5f + num);
                }
                else
                {
                    effect.Parameters["invertpercent"].SetValue(-0.1f);
                    effect.Parameters["hue"].SetValue(input.savantclothescolor + num);
                }
            }
            else
            {
                effect = savantEffect;
            }

            // Layer 2 is dropped during the level-end timer; its front gems are drawn on layer 1
            // instead (see the final gem block).
            if (layer == 2 && levelendtimer > 0)
                return;

            // higlow is twice the dodge-roll time, clamped to 0..1; for example, 0.25 gives 0.5,
            // which also sets the stretch scale below to (0.5, 1.5).
            var higlow = MathHelper.Clamp(player.dodgerolltime * 2, 0f, 1f);
            // The effect gets hixantpercent fixed at 1 until the mission start screen finishes;
            // otherwise it gets the larger of the global value and higlow, minus twice
            // silhouettepercent.
            if (gamemode == GameMode.Mission && !missionStartScreen.IsDone())
                effect.Parameters["hixantpercent"].SetValue(1);
            else
                effect.Parameters["hixantpercent"].SetValue(Math.Max(hixantpercent, higlow) - silhouettepercent * 2f );

            // Nothing more is drawn while the player controls an enemy, has a negative animation,
            // is spawning with its sound pending or is dead, and layer 2 is also skipped during a
            // mission start screen.
            if (player.enemycontrolling != null)
                return;
            if (player.animation < 0)
                return;
            if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
            {
                if (!missionStartScreen.IsDone() && layer == 2)
                    return;
            }
            
            if (player.spawnanimationtime > 0 && player.spawnsound)
                return;
            if (!player.alive)
                return;

            // Back gems (flag false) go down first on layer 1 so that the body drawn later covers
            // them.
            if (player.alive && layer == 1)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                player.DrawGems(spriteBatch, player.positioncenter(), particlegraphics, false, player.astralpercent, player.astralpower, player.astralanimation, 1);
                spriteBatch.End();
            }

            // Column 0 of the animation table holds the animation's first sheet frame, and frame
            // counts from 1; a start of 40 at frame 3 gives cell 42.
            int animationframe = (int)Player.savantanimation[player.animation, 0] + (int)(player.frame) - 1;
            float shirtgroup = (player as Savant).ShirtGraphic();
            bool colorful = false;
            // Shirt value 20 picks a shirt from 0.0 to 19.9 in tenths, seeded by the integer
            // frame, so the shirt stays the same within a frame and changes with it; colorful also
            // enables the reverse-subtract overlay on layer 1.
            if (shirtgroup == 20)
            {
                var rand = new Random((int)player.frame);
                shirtgroup = (float)rand.Next(0, 200)/10;
                colorful = true;
            }

            // The sheet has 10 columns of 100x128 cells. Each 1024-pixel page holds 8 rows, which
            // is 80 cells. Cell 93 gives X 300 and Y 1152, which the loop turns into page 1, Y
            // 128.
            Rectangle savantrect = new Rectangle(animationframe % 10 * 100, animationframe / 10 * 128, 100, 128);
            int page = 0;
            while (savantrect.Y >= 1024)
            {
                page++;
                savantrect.Y -= 1024;
            }

            // The idle bob is ±3 pixels with a period of 60π, about 188 frames; the animation
            // checks below fade it in or out or cancel it.
            float yadd = (float)Math.Sin(totalframes / 30f) * 3;
            if (player.animation == 25) //idle to moving
                yadd *= 1f - player.frame / Player.savantanimation[player.animation, 1];

            if (player.animation == 30) //skid
                yadd = 0;
            if ((player.animation >= 3 && player.animation <= 5) || (player.animation >= 17 && player.animation <= 20)) //kicks and shots
                yadd = 0;
            if (player.animation == 23) //moving to idle
                yadd *= player.frame / Player.savantanimation[player.animation, 1];

            // Squish flattens the bob along with the body, and full squish removes it.
            yadd *= 1 - player.squishpercent;

            // The truncated center is shifted 5 pixels against graphicdirection and raised 10
            // pixels plus the bob.
            var playerposition = TruncVector(player.positioncenter()) + new Vector2(player.graphicdirection * -5, yadd - 10);
            Vector2 scale = new Vector2(1 - higlow, 1 + higlow);
            if (player.alive)
            {
                // Squish shortens the sprite and moves it down by up to 50 pixels, so it sinks
                // toward the ground instead of shrinking about its middle.
                scale.Y *= 1 - player.squishpercent;
                playerposition.Y += 50 * player.squishpercent;
            }
            // The position snaps to whole pixels after all shifts are applied.
            playerposition.X = (int)playerposition.X;
            playerposition.Y = (int)playerposition.Y;

            // Alpha fades with invincibility frames: 15 frames give 0.4 and 25 or more give 0,
            // while anything under 5 frames, or a clean screenshot, gives full opacity.
            float alpha = MathHelper.Clamp(1 - player.invincibilityframes / 25f, 0f, 1f); ;
            if (IsCleanScreenshot() || player.invincibilityframes < 5)
                alpha = 1;

            effect.Parameters["animation"].SetValue(player.invincanim);
            
            // Below lava 1 the fire value is 0.8·lava, capped at 1; from 1 to 2 it blends toward a
            // sine pulse of invincanim; the result is then scaled by 1.5. Lava 0.5 gives 0.6.
            var fire = Math.Min(player.lavapercent * 0.8f, 1);
            fire = MathHelper.Lerp(fire, 
                (float)Math.Sin(player.invincanim * Math.PI * 10) * 0.5f + 0.5f,
                Math.Max(player.lavapercent - 1, 0)) * 1.5f;
            // The factor −3 + 4·slowpercent is negative below 0.75, and the check after it then
            // zeroes fire; at slowpercent 1 fire is unchanged.
            fire *= MathHelper.Lerp(-3f, 1, player.slowpercent);

            if (bg.backgroundType == BackgroundType.Shadow || fire < 0)
                fire = 0;
            effect.Parameters["fire"].SetValue(fire);

            // Nuclear follows the same shaping as fire, driven by acidpercent.
            var nuclear = Math.Min(player.acidpercent * 0.8f, 1);
            nuclear = MathHelper.Lerp(nuclear,
                (float)Math.Sin(player.invincanim * Math.PI * 10) * 0.5f + 0.5f,
                Math.Max(player.acidpercent - 1, 0)) * 1.5f;

            nuclear *= MathHelper.Lerp(-3f, 1, player.slowpercent);
            if (bg.backgroundType == BackgroundType.Shadow || nuclear < 0)
                nuclear = 0;
            effect.Parameters["nuclear"].SetValue(nuclear);

            // Slots 1 and 2 hold whitepixel and the shirt sheet for the trail passes; slot 1 is
            // rebound at the texnum reset and both are cleared at the end.
            device.Textures[1] = whitepixel;
            device.Textures[2] = savantshirt;

            float xx = 0;
            float yy = 0;

            // Shirts 16, 22 and 254 scroll their texture through xx and yy as invincanim advances;
            // other shirts stay at zero.
            if (shirtgroup == 16)
                yy = player.invincanim / 8;

            if (shirtgroup == 22)
                yy = player.invincanim / 4;

            if (shirtgroup == 254)
            {
                xx = player.invincanim * 342;
                yy = player.invincanim * 496;
            }
            // yy is raised in steps of 10 until player.position.Y + yy·screenheight is no longer
            // negative.
            while (player.position.Y + yy * screenheight < 0)
                yy += 10 * screenheight;

            if (layer == 0)
            {
                // This walks the trail ring buffer from the slot after trailpositionindex, taking
                // every fifth entry and wrapping with the modulo below; it stops before returning
                // to trailpositionindex.
                for (int i = player.trailpositionindex + 1; i < player.trailpositions.Length + player.trailpositionindex; i += 5)
                {
                    var j = (i % player.trailpositions.Length);
                    if (player.trailactive[j] > 0)
                    {
                        if (hixantpercent <= 0)
                        {
                            // Ghost alpha rises from 50 toward 210 as i moves away from
                            // trailpositionindex, then scales by trailactive; with a length of 100
                            // and i − index = 51 it gives 131, and trailactive 0.5 halves that to
                            // 65.
                            byte alpha2 = (byte)(((i - player.trailpositionindex) / (float)player.trailpositions.Length) * 160 + 50);
                            alpha2 = (byte)(alpha2 * (player.trailactive[j]));
                            SpriteEffects flip2 = 0;
                            if (player.traildirections[j] == 1)
                                flip2 = SpriteEffects.FlipHorizontally;

                            if (player.alive)
                            {
                                var playerposition2 = new Vector2(Loop((int)player.trailpositions[j].X + camera), (int)player.trailpositions[j].Y) +
                                    new Vector2(player.traildirections[j] * -5, yadd - 50);
                                // This offset lines the shirt texture up with the screen: from the
                                // position it removes the cell's sheet origin, with X mirrored by
                                // direction, and the camera scaled by 256/screenwidth. It then
                                // divides by the sheet width and adds the constants and the
                                // scroll. The same formula recurs for clones and the body.
                                effect.Parameters["offset"].SetValue((playerposition2 -
                                    new Vector2(savantrect.X * -player.traildirections[j] + (camera * 256f / screenwidth), savantrect.Y)) /
                                    savantgraphics[0].Width + new Vector2(10 + player.traildirections[j] * .205f + xx, 10 + yy));
                                effect.Parameters["directionmult"].SetValue(player.traildirections[j] == 1 ? -1 : 1);
                                // Pass 0 draws the shirt cell. Pass 1 draws texture cell (6,7)
                                // faded by weaponchangepercent, and it is skipped when that value
                                // is 0 or the outfit cheat is on.
                                for (int k = 0; k < 2; k++)
                                {
                                    float weaponpercent = 1;
                                    if (k == 0)
                                    {
                                        effect.Parameters["alltexturepercent"].SetValue(1);
                                        effect.Parameters["texnum"].SetValue(new Vector2(shirtgroup % 8, (int)shirtgroup / 8));
                                    }
                                    else
                                    {
                                        weaponpercent = player.weaponchangepercent;
                                        if (Cheats.Active(Cheat.SavantOutfit))
                                            weaponpercent = 0;

                                        effect.Parameters["alltexturepercent"].SetValue(1);
                                        effect.Parameters["texnum"].SetValue(new Vector2(6, 7));
                                    }

                                    if (weaponpercent > 0)
                                    {
                                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                        effect.Begin();
                                        effect.CurrentTechnique.Passes[0].Begin();
                                        DrawSavantSingle(spriteBatch, playerposition2, page, savantrect, 1, weaponpercent * alpha2 / 255, 1, flip2, scale, a);
                                        effect.CurrentTechnique.Passes[0].End();
                                        effect.End();
                                        spriteBatch.End();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // From here on, slot 1 holds the page's companion sheet for every remaining pass.
            device.Textures[1] = savantgraphics2[page];
            effect.Parameters["directionmult"].SetValue(player.graphicdirection > 0 ? -1 : 1);

            // Superpower echoes are additive, stretched copies drawn behind the body, with the
            // texture scrolling down by 128·invincanim.
            if (player.superpowerpercent > 0 && layer == 0)
            {
                effect.Parameters["alltexturepercent"].SetValue(0.5f);
                effect.Parameters["offset"].SetValue(new Vector2(playerposition.X - (savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth)),
                    savantrect.Y + player.invincanim * 128) /
                    savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f, 10));

                effect.Parameters["texnum"].SetValue(new Vector2(7, 7));

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();

                // j starts at 0.4·invincanim + 0.6 and drops by 0.4 while positive. invincanim 0
                // gives copies at 0.6 and 0.2, and 1 gives 1.0, 0.6 and 0.2. A larger j lies
                // farther back along the facing and velocity, is bigger, and has alpha
                // superpowerpercent·(1 − j).
                for (var j = player.invincanim * 0.4f + 0.6f; j > 0; j-= 0.4f)
                {
                    DrawSavantSingle(spriteBatch, playerposition + new Vector2(player.direction * j * -10, 0) +
                        new Vector2(player.xspeed * player.direction, player.yspeed) * j * -10, page, savantrect,
                        1, player.superpowerpercent * (1 - j),
                        alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, new Vector2(1 + j, 1 + j * 0.7f) * scale, a);
                }

                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();
            }

            // Shadow clones use texture cell (4,0), or keep the chosen shirt under the outfit
            // cheat, at 30% texture mix.
            if (player.alive && player.shadowclones.Count() > 0 && layer == 0)
            {
                if (!Cheats.Active(Cheat.SavantOutfit))
                effect.Parameters["texnum"].SetValue(new Vector2(4, 0));
                else
                effect.Parameters["texnum"].SetValue(new Vector2(shirtgroup % 8, (int)shirtgroup / 8));

                effect.Parameters["alltexturepercent"].SetValue(0.3f);

                for (int i = 0; i < player.shadowclones.Count(); i++)
                {
                    // Clone entries are offsets from player.position rather than from the center,
                    // and they get no bob or squish shift.
                    var playerposition2 = player.shadowclones[i] +
                            player.position +
                         new Vector2(player.graphicdirection * -5, - 10);
                    effect.Parameters["offset"].SetValue((playerposition2 - new Vector2(savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth), savantrect.Y)) /
                        savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f + xx, 10 + yy));
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    // Each clone's opacity byte is scaled to 0..1 and used as shirt alpha.
                    DrawSavantSingle(spriteBatch, playerposition2, page, savantrect, 1, player.shadowcloneopacity[i] / 255f, alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                }
            }

            if (layer == 2)
            {
                // The outline effect receives the same hixantpercent value computed for the main
                // effect, so the two stay in agreement.
                playerEffectOutline.Parameters["hixantpercent"].SetValue(Math.Max(hixantpercent, higlow) - silhouettepercent * 2f);

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                playerEffectOutline.Begin();
                playerEffectOutline.CurrentTechnique.Passes[0].Begin();
                DrawSavantSingle(spriteBatch, playerposition, page, savantrect, 1, 1, alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                playerEffectOutline.CurrentTechnique.Passes[0].End();
                playerEffectOutline.End();
                spriteBatch.End();
            }

            if (layer == 1)
            {
                // The flash strength is invincibilityframes/30, clamped; 15 frames give 0.5. It
                // halves whenever the fractional part of 9·invincanim is below 0.5, so it blinks 9
                // times per unit of invincanim.
                var b = MathHelper.Clamp(player.invincibilityframes / 30f, 0f, 1f);
                if (player.invincanim * 9 % 1 < 0.5f)
                    b /= 2;

                // && binds tighter than ||, so being flung alone always enters this block.
                if (b > 0 && !player.noinvinceffect && !IsCleanScreenshot() || player.IsFlung())
                {
                    // The strength is pulled 20% toward 1, so 0.25 becomes 0.4 and 0 becomes 0.2.
                    b = MathHelper.Lerp(b, 1, 0.2f);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    enemyEffect.Begin();
                    enemyEffect.CurrentTechnique.Passes[0].Begin();
                    // DrawSavantSingle writes slowpercent into the tint's blue channel, so each
                    // pass sets its own value; the original is restored once the copies are done.
                    var oldslowpercent = player.slowpercent;

                    for (int j = 0; j < 2; j++)
                    {
                        if (j == 0 && !player.IsFlung())
                            continue;
                        if (j == 1 && b == 0)
                            continue;

                        for (int i = 0; i < 3; i++)
                        {
                            Vector2 offset;
                            if (j == 0)
                            {
                                player.slowpercent = 0;
                                // Flung copies are three sprites 120° apart that rotate one full
                                // turn per unit of invincanim, at radius 8·(xmomentum − 0.5);
                                // below 0.5 the radius goes negative and swaps them to the
                                // opposite side.
                                offset = AngleToVector(i * MathHelper.Pi * 2 / 3 + player.invincanim * MathHelper.Pi * 2) * 8 * (player.xmomentum - 0.5f);

                                DrawSavantSingle(spriteBatch, playerposition + offset, page, savantrect,
                                    0, 0,
                                    1, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                            }
                            else
                            { 
                                player.slowpercent = 1;
                                    // Flash copies sit b·4 pixels out, so b 0.4 gives 1.6 pixels.
                                    offset = AngleToVector(i * MathHelper.Pi * 2 / 3 + player.invincanim * MathHelper.Pi * 2) * b * 4;
                                    DrawSavantSingle(spriteBatch, playerposition + offset, page, savantrect,
                                        1f, 0f,
                                        1, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                            }
                        }
                    }

                    player.slowpercent = oldslowpercent;

                    enemyEffect.CurrentTechnique.Passes[0].End();
                    enemyEffect.End();
                    spriteBatch.End();
                }

                // This is the main body pass: texture mix 0, the chosen shirt cell, and the body
                // alpha from invincibility.
                effect.Parameters["offset"].SetValue((playerposition -
                    new Vector2(savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth), savantrect.Y)) / 
                    savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f + xx, 10 + yy));
                effect.Parameters["alltexturepercent"].SetValue(0);
                effect.Parameters["texnum"].SetValue(new Vector2(shirtgroup % 8, (int)shirtgroup / 8));

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
                DrawSavantSingle(spriteBatch, playerposition, page, savantrect, 1, 1, alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                spriteBatch.End();

                // The weapon-change overlay draws only the shirt channel, with a body value of 0
                // and a shirt value of 1.5·weaponchangepercent. Its texture scrolls with
                // invincanim. The outfit cheat skips it.
                if (player.weaponchangepercent > 0 && !Cheats.Active(Cheat.SavantOutfit))
                {
                    effect.Parameters["offset"].SetValue((playerposition -
                    new Vector2(savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth) + player.invincanim * 342, savantrect.Y + player.invincanim * 495)) / 
                    savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f, 10 + yy));
                    effect.Parameters["texnum"].SetValue(new Vector2(6, 7));

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    DrawSavantSingle(spriteBatch, playerposition, page, savantrect, 0, player.weaponchangepercent * 1.5f, alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                }
                if (colorful)
                {
                    effect.Parameters["offset"].SetValue((playerposition -
                    new Vector2(savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth), savantrect.Y + player.invincanim * 64)) / 
                    savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f, 10));
                    effect.Parameters["texnum"].SetValue(new Vector2(0, 2));

                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    // The blend function is switched to ReverseSubtract for the colorful pass; the
                    // matching line after it puts Add back so later batches are unaffected.
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    DrawSavantSingle(spriteBatch, playerposition, page, savantrect, 0, 1, 1, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                    device.RenderState.BlendFunction = BlendFunction.Add;
                }
                // The superpower overlay is added over the body at superpowerpercent strength,
                // using the same scrolling cell (7,7) as the echoes.
                if (player.superpowerpercent > 0)
                {
                    effect.Parameters["offset"].SetValue((playerposition -
                    new Vector2(savantrect.X * -player.graphicdirection + (camera * 256f / screenwidth), savantrect.Y + player.invincanim * 64)) / 
                    savantgraphics[0].Width + new Vector2(10 + player.graphicdirection * .205f, 10));
                    effect.Parameters["texnum"].SetValue(new Vector2(7, 7));

                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    effect.Begin();
                    effect.CurrentTechnique.Passes[0].Begin();
                    DrawSavantSingle(spriteBatch, playerposition, page, savantrect, 0, player.superpowerpercent, alpha, player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0, scale, a);
                    effect.CurrentTechnique.Passes[0].End();
                    effect.End();
                    spriteBatch.End();
                }

                // Training draws a faint reflection near the left side, unless the robots ending
                // cutscene is playing.
                if (Training.active && Training.transitionpercent == 0 && player.position.X < 700)
                {
                    if (!(Training.gameEndCutscene && Training.endingtype == Training.EndingType.Robots))
                    {
                        // The reflection line is Y = 480; only sprites above it reflect. At Y 420,
                        // ydiff is 60, so the copy sits at 500.
                        var animationheight = 480;
                        var ydiff = animationheight - playerposition.Y;
                        if (playerposition.Y < animationheight)
                        {
                            var oldSlow = player.slowpercent;
                            player.slowpercent = 0;
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            // The reflections are drawn without beginning any effect: flipped
                            // vertically at half height, then a second copy 5 pixels left at 1.4
                            // times size. Both fade out as spawnanimationtime grows.
                            DrawSavantSingle(spriteBatch, new Vector2(playerposition.X, (float)Math.Round(animationheight + ydiff / 3)), page, savantrect,
                                0, 0.15f * (1 - player.spawnanimationtime), 0, (player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0) | SpriteEffects.FlipVertically,
                                scale * new Vector2(1, 0.5f), a);
                            DrawSavantSingle(spriteBatch, new Vector2(playerposition.X - 5, (float)Math.Round(animationheight + ydiff / 3)), page, savantrect,
                                0, 0.15f * (1 - player.spawnanimationtime), 0, (player.graphicdirection > 0 ? SpriteEffects.FlipHorizontally : 0) | SpriteEffects.FlipVertically,
                                scale * new Vector2(1, 0.5f) * 1.4f, a);
                            spriteBatch.End();
                            player.slowpercent = oldSlow;
                        }
                    }
                }
            }

            if (player.alive)
            {
                // Front gems (flag true) normally go on layer 2, but on layer 1 while the
                // level-end timer runs, because layer 2 returns early then.
                if (layer == 2 || (layer == 1 && levelendtimer > 0))
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    player.DrawGems(spriteBatch, player.positioncenter(), particlegraphics, true, player.astralpercent, player.astralpower, player.astralanimation, 1);
                    spriteBatch.End();
                }
            }

            // Both extra slots are emptied, so no player sheet stays bound after the call.
            device.Textures[1] = null;
            device.Textures[2] = null;
        }

        /// <summary>
        /// Draws one player cell from the page's sheet, using the tint as a carrier for four
        /// values: body alpha in red, secondarypercent in green, player.slowpercent in blue and
        /// shirt alpha in alpha. The active effect receives these per sprite. The origin is (48,64)
        /// within the 100x128 cell.
        /// </summary>
        public static void DrawSavantSingle(SpriteBatch spriteBatch, Vector2 pos, int page, Rectangle savantrect, float bodyalpha, float shirtalpha, float secondarypercent, 
            SpriteEffects flip, Vector2 scale)
        {
            spriteBatch.Draw(savantgraphics[page], pos, new Nullable<Rectangle>(savantrect),
                new Color(bodyalpha, secondarypercent, player.slowpercent, shirtalpha), 0, new Vector2(48, 64), scale, flip, 0);
        }

        /// <summary>
        /// Same as the overload above, but rotated by angle; DrawSavant uses this one with the
        /// direction-mirrored tilt.
        /// </summary>
        public static void DrawSavantSingle(SpriteBatch spriteBatch, Vector2 pos, int page, Rectangle savantrect, float bodyalpha, float shirtalpha, float secondarypercent,
            SpriteEffects flip, Vector2 scale, float angle)
        {
            spriteBatch.Draw(savantgraphics[page], pos, new Nullable<Rectangle>(savantrect),
                new Color(bodyalpha, secondarypercent, player.slowpercent, shirtalpha), angle, new Vector2(48, 64), scale, flip, 0);
        }

        public static void JumpFromGroundEffect(Main.Player player, byte terraintype)
        {
            // Dust appears unless it is a training session without player control, and never under
            // the Ninja cheat; sounds play in every case.
            if (!Main.training || player.control)
            {
                if (!Cheats.Active(Cheat.Ninja))
                    DustSmall(player.position, 8);
            }

            // ShadowMetal swaps the step sounds for the same sound played twice with third
            // arguments −0.5 and 0.
            if (player.Powerup((int)Items.Powerups.ShadowMetal))
            {
                Sound.Play("yolomowalk", 0.3f, -0.5f, true, player.positioncenter());
                Sound.Play("yolomowalk", 0.3f, 0f, true, player.positioncenter());
            }
            else
            {
                Sound.Play("step2", 0.9f, 1f, true, player.positioncenter());
                Sound.Play("stepdouble", 0.9f, 1f, true, player.positioncenter());
            }
        }

        /// <summary>
        /// Returns the single static player whatever the position passed in.
        /// </summary>
        public static Player GetNearestPlayerObject(Vector2 position)
        {
            return player;
        }

        /// <summary>
        /// Returns the player's center, or the copy of it shifted by ±playwidth if that is closer,
        /// so distances work across the wrapped playfield outside missions.
        /// </summary>
        public static Vector2 GetNearestPlayer(Vector2 position)
        {
            List<Vector2> positions = new List<Vector2>();

            positions.Add(player.positioncenter());

            if (gamemode != GameMode.Mission)
            {
                // The count is captured before the loop, so only the original position gets
                // shifted copies, and the list ends with three entries.
                var count = positions.Count();

                for (int i = 0; i < count; i++)
                {
                    // With playwidth 1000, a player at X 950 and a query at X 20, the copy at −50
                    // is 70 away against 930, so it wins.
                    positions.Add(positions[i] + new Vector2(playwidth, 0));
                    positions.Add(positions[i] - new Vector2(playwidth, 0));
                }
            }

            var bestposition = positions[0];
            for (int i = 1; i < positions.Count(); i++)
            {
                // The strict comparison keeps the earlier entry on ties, so the unshifted center
                // is preferred.
                if (DistanceSq(position, positions[i]) < DistanceSq(position, bestposition))
                    bestposition = positions[i];
            }

            return bestposition;
        }
    }
}
