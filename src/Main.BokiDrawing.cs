/*
 * Draws the player sprite for one of three layers, chosen by the `layer` argument: layer 0 draws
 * motion trails and afterimages, layer 1 draws back gems, outlines, the main sprite, shadow clones
 * and the spawn-in strips, and layer 2 draws the outlined sprite, front gems and the rolling
 * overlay. Shader parameters are set first, and then one effect is chosen and kept open in a
 * single sprite batch. Whenever the sprite-sheet page or the effect has to change, the batch is
 * ended and restarted. `player.lastpage` and texture slot 1 are kept on the same page throughout.
 * Several early returns skip drawing entirely for hidden, exiting or controlled states.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;



namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Every path that reaches the main `spriteBatch.Begin` must end with exactly one open pass
        /// on `effectToUse`. The closing End calls near the bottom rely on this, so any inner
        /// restart must end the pass, the effect and the batch, then begin them again in reverse
        /// order.
        /// </summary>
        void DrawBoki(int layer)
        {
            // With this cheat on, the player is not drawn on any layer, and neither are the rings
            // or gems.
            if (Cheats.Active(Cheat.Ninja))
                return;

            if (exitinggame)
                return;

            // In these modes, layer 2 stays hidden until the mission start screen reports done,
            // while layers 0 and 1 still draw.
            if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
            {
                if (!missionStartScreen.IsDone() && layer == 2)
                    return;
            }

            // A player who is controlling an enemy, or who has a negative animation index, draws
            // nothing on any layer.
            if (player.enemycontrolling != null || player.animation < 0)
                return;

            // Holding a weapon numbered 19 to 21 turns off the layer-1 invincibility outline. The
            // same range is treated as `broken` when the main sprite is chosen, and it also stops
            // `opacity` from being forced to 1.
            bool drawGems = true;

            if (player.weapon[player.currentweapon] >= 19 && player.weapon[player.currentweapon] <= 21)
                drawGems = false;

            // The rings are drawn here before anything else in this call, so every sprite this
            // call draws on layer 1 lands on top of them.
            if (layer == 1)
                player.DrawAekrosRings(spriteBatch, cameramatrix, 0);

            if (layer == 2)
            {
                // During the level-end timer or animation 52, layer 2 draws only the rings and
                // returns. For that reason, the front gems are drawn on layer 1 instead while
                // `levelendtimer` is positive.
                if (levelendtimer > 0 || player.animation == 52)
                {
                    player.DrawAekrosRings(spriteBatch, cameramatrix, 1);
                    return;
                }
            }

            // Texture slot 1 must hold the `bokigraphics2` sheet that matches the page being drawn
            // from `bokigraphics`. `lastpage` records which page is bound, so the trail loop can
            // tell when it must rebind.
            player.lastpage = player.trailpages[player.trailpositionindex];
            device.Textures[1] = (Texture)bokigraphics2[player.lastpage];

            // These parameters are set on `playerEffect` on every call, even when the rainbow,
            // invincibility or outline effect ends up being used instead.
            playerEffect.Parameters["playercolor1"].SetValue(player.color1.ToVector3());
            playerEffect.Parameters["playercolor2"].SetValue(player.color2.ToVector3());
            playerEffect.Parameters["playercolor3"].SetValue(player.color3.ToVector3());
            playerEffect.Parameters["animation"].SetValue(player.invincanim);

            // Lava glow: for example, `lavapercent` 0.5 gives min(0.4, 1) = 0.4, and the lerp
            // weight is max(-0.5, 0) = 0, so the value stays 0.4 and becomes 0.6 after the ×1.5.
            // Above 1, the value moves toward a sine pulse that follows `invincanim`.
            float fire = Math.Min(player.lavapercent * .8f, 1);

            fire = MathHelper.Lerp(fire, (float)Math.Sin(player.invincanim * MathHelper.Pi * 10) * .5f + .5f, Math.Max(player.lavapercent - 1, 0)) * 1.5f;
            // The slow factor lerp(-3, 1, slowpercent) is negative when `slowpercent` is below
            // 0.75, and at 0.75 it is 0. In those cases the glow ends at or below zero, and the
            // check below clamps it to 0.
            fire *= MathHelper.Lerp(-3, 1, player.slowpercent);

            // The shadow background suppresses the glow completely.
            if (bg.backgroundType == BackgroundType.Shadow || fire < 0)
                fire = 0;

            playerEffect.Parameters["fire"].SetValue(fire);

            // Acid uses the same formula as lava and reuses `fire`. From here on, `fire` holds the
            // acid value, and that is the value the rainbow branch passes as its "fire" parameter.
            fire = Math.Min(player.acidpercent * .8f, 1);

            fire = MathHelper.Lerp(fire, (float)Math.Sin(player.invincanim * MathHelper.Pi * 10) * .5f + .5f, Math.Max(player.acidpercent - 1, 0)) * 1.5f;
            fire *= MathHelper.Lerp(-3, 1, player.slowpercent);

            if (bg.backgroundType == BackgroundType.Shadow || fire < 0)
                fire = 0;

            playerEffect.Parameters["nuclear"].SetValue(fire);
            
            // Until the mission start screen is done, this parameter is pinned at 1. Otherwise it
            // is `hixantpercent - 2 * silhouettepercent`, which can go below zero.
            if (gamemode == GameMode.Mission || gamemode == GameMode.Endless)
            {
                if (!missionStartScreen.IsDone())
                    playerEffect.Parameters["hixantpercent"].SetValue(1);
                else
                    playerEffect.Parameters["hixantpercent"].SetValue((hixantpercent - silhouettepercent * 2));
            }
            else
                playerEffect.Parameters["hixantpercent"].SetValue((hixantpercent - silhouettepercent * 2));
            SpriteEffects efx;

            // With powerup 6 active during a dodge roll, the tilt is replaced by (1 −
            // cos(t·π/2))·2π. At t = 1 this is a full turn, and at t = 0.5 it is about 0.29·2π ≈
            // 1.84 rad. The sign is then flipped when the player faces direction 1.
            float dodgerollangle = player.angledraw;

            if (player.dodgerolltime > 0 && player.Powerup(6))
                dodgerollangle = (1 - (float)Math.Cos(player.dodgerolltime * MathHelper.Pi / 2)) * MathHelper.TwoPi;
            if (player.direction > 0)
                dodgerollangle *= -1;

            // Squish lowers the sprite by 40·squish pixels and shrinks its height by the same
            // fraction. For example, squish 0.25 gives a 10 px offset and a vertical scale of
            // 0.75. A dead player ignores squish.
            Vector2 drawoffset = new Vector2(0, 40) * player.squishpercent;
            Vector2 drawscale = new Vector2(1, 1 - player.squishpercent);

            if (!player.alive)
            {
                drawoffset = Vector2.Zero;
                drawscale = Vector2.One;
            }
            float opacit;
            // On layer 1, a living player first gets the back gems (`false` flag), followed by an
            // optional invincibility or flung outline.
            if (player.alive && layer == 1)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                player.DrawGems(spriteBatch, player.positioncenter(), particlegraphics, false, player.astralpercent, player.astralpower, player.astralanimation);
                spriteBatch.End();

                if (drawGems && player.spawnanimationtime <= 0 && !(CutsceneMaster is Orzinav))
                {
                    // Invincibility frames fade the outline: 15 frames gives 0.5. That value is
                    // then divided by 2 or by 1.5, depending on whether the fractional part of
                    // `invincanim`·9 is below 0.5, which makes the outline flicker between 0.25
                    // and about 0.33.
                    opacit = MathHelper.Clamp((float)player.invincibilityframes / 30f, 0, 1);

                    if ((player.invincanim * 9) % 1 < .5f)
                        opacit /= 2;
                    else
                        opacit /= 1.5f;

                    if (player.noinvinceffect)
                        opacit = 0;
                    // A rolling player gets a 0.25 outline even when no invincibility remains.
                    if (opacit == 0 && player.rolling)
                        opacit = .25f;
                    // `&&` binds tighter than `||`, so a flung player gets the outline even in a
                    // clean screenshot and even at zero opacity.
                    if (opacit > 0 && !IsCleanScreenshot() || player.IsFlung())
                    {
                        efx = SpriteEffects.None;
                        if (player.direction == 1)
                            efx = SpriteEffects.FlipHorizontally;

                        // The value is moved 20% toward 1, so 0.25 becomes 0.4.
                        opacit = MathHelper.Lerp(opacit, 1, .2f);

                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                            // The outline copies use `enemyEffect` with a white colour whose alpha
                            // is 0, so their look depends entirely on that effect.
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                            // Four copies are placed at quarter-turn angles that rotate with
                            // `invincanim`, at radius opacit·4. For example, opacit 0.4 gives 1.6
                            // px.
                            for (int ii = 0; ii < 2; ++ii)
                            {
                                if (ii == 0 && !player.IsFlung())
                                    continue;
                                if (ii == 1 && opacit != 0)
                                {
                                    for (int j = 0; j < 4; ++j)
                                    {
                                        int offsetx = 0, offsety = 0;
                                        Vector2 offset;
                                        if (ii == 0)
                                            offset = AngleToVector(((float)j * MathHelper.TwoPi / (float)4) + player.invincanim * MathHelper.TwoPi) * 8;
                                        else
                                            offset = AngleToVector(((float)j * MathHelper.TwoPi / (float)4) + player.invincanim * MathHelper.TwoPi) * opacit * 4;

                                        // The Y position + 35 − 72 places the sprite 37 px above
                                        // `position.Y`. The origin X of 48 − 8·direction gives 40
                                        // when facing 1 and 56 when facing −1. This placement
                                        // recurs in every main-sprite draw below.
                                        spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + 0 + offsetx * player.direction), (int)Math.Round(player.position.Y) + 35 - 72 + offsety) + drawoffset + offset, player.graphic, new Color(1f, 1f, 1f, 0f), dodgerollangle, new Vector2(48 - 8 * player.direction, 70), drawscale, efx, 0);
                                    }
                                }
                            }
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                            spriteBatch.End();
                    }
                }
            }
            // `evilcount` decides below whether the evil aura is drawn and how large it is.
            int evilcount = player.GetNumEvilWeapons();
            player.GetNumHolyWeapons();

            // The effect is chosen by priority: the outline on layer 2, then the rainbow while
            // `superpowerpercent` is positive, then `invincEffect` with powerup 4, and otherwise
            // `playerEffect`. Whichever one is chosen stays open until the closing End calls.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

            Effect effectToUse;

            if (layer == 2)
            {
                effectToUse = playerEffectOutline;

                // The outline effect does not get the mission-start override that `playerEffect`
                // receives.
                playerEffectOutline.Parameters["hixantpercent"].SetValue((hixantpercent - silhouettepercent * 2));
                playerEffectOutline.Begin();
                playerEffectOutline.CurrentTechnique.Passes[0].Begin();
            }
            else if (player.superpowerpercent > 0)
            {
                effectToUse = playerEffectRainbow;

                playerEffectRainbow.Parameters["rainbowpercent"].SetValue(player.superpowerpercent);

                playerEffectRainbow.Parameters["playercolor1"].SetValue(player.color1.ToVector3());
                playerEffectRainbow.Parameters["playercolor2"].SetValue(player.color2.ToVector3());
                playerEffectRainbow.Parameters["playercolor3"].SetValue(player.color3.ToVector3());
                playerEffectRainbow.Parameters["animation"].SetValue(player.invincanim);

                playerEffectRainbow.Parameters["fire"].SetValue(fire);

                if (gamemode == GameMode.Mission && !missionStartScreen.IsDone())
                    playerEffectRainbow.Parameters["hixantpercent"].SetValue(1);
                else
                    playerEffectRainbow.Parameters["hixantpercent"].SetValue((hixantpercent - silhouettepercent * 3));
                // Slot 2 holds the rainbow texture only while this branch is active. It is set
                // back to null after the batch closes.
                device.Textures[2] = (Texture)rainbow;

                playerEffectRainbow.Begin();
                playerEffectRainbow.CurrentTechnique.Passes[0].Begin();
            }
            else if (player.Powerup(4))
            {
                effectToUse = invincEffect;
                
                invincEffect.Begin();
                invincEffect.CurrentTechnique.Passes[0].Begin();
            }
            else
            {
                effectToUse = playerEffect;

                playerEffect.Begin();
                playerEffect.CurrentTechnique.Passes[0].Begin();
            }

            // While the spawn animation is running, only the layer-1 strip effect further down is
            // drawn.
            if (player.spawnanimationtime <= 0)
            {
                //trails
                if (layer == 0)
                {
                    // Trails are skipped while the cutscene named "Exgal" is playing.
                    if (!(Cutscene.inCutscene && Cutscene.currentScene == "Exgal"))
                    {
                        // Only every `trailskip`-th trail entry is drawn: every 5th by default,
                        // every 3rd with powerup 1 or wind, and every 2nd during a type-2 conveyor
                        // stun. A type-2 conveyor stun overrides the other two cases.
                        int trailskip = 5;


                        if (player.Powerup(1) || IsWeather(WeatherEffect.Wind))
                            trailskip = 3;

                        if (player.stuntype == 2 && player.isconveyorstun && player.stunframes > 0)
                            trailskip = 2;

                        // Trail strength drops with lower graphic modes, from 0.8 to 0.3 or 0.15.
                        opacit = .8f;
                        if (GetGraphicMode() == GraphicMode.Simple)
                            opacit = .3f;
                        if (GetGraphicMode() == 0)
                            opacit = .15f;

                        // The loop walks the ring buffer from `trailpositionindex`, wrapping with
                        // modulo. For example, with Length 30, index 10 and skip 5, the values of
                        // i are 10 to 35, which give slots 10, 15, 20, 25, 0 and 5.
                        for (int i = player.trailpositionindex; i < player.trailpositions.Length + player.trailpositionindex - 1; i += trailskip)
                        {
                            int iMod;
                            int offsetX;

                            iMod = i % player.trailpositions.Length;

                            // Trails appear only while `hixantpercent` is at or below zero.
                            if (player.trailactive[iMod] > 0 && hixantpercent <= 0)
                            {
                                offsetX = 0;
                                // Opacity rises with distance from the start index, from 50 toward
                                // 210. For example, a step of 15 in a 30-slot buffer gives 0.5·160
                                // + 50 = 130, and ×0.8×1 gives 104 after truncation to a byte.
                                byte trailOpacity = (byte)(((float)(i - player.trailpositionindex) / (float)player.trailpositions.Length) * 160 + 50);

                                trailOpacity = (byte)(trailOpacity * opacit * player.trailactive[iMod]);

                                efx = SpriteEffects.None;

                                if (player.traildirections[iMod] == 1)
                                {
                                    efx = SpriteEffects.FlipHorizontally;
                                    offsetX = 0;
                                }

                                // With Deferred sorting, sprites are only rendered at End, so
                                // rebinding slot 1 in the middle of a batch would apply the new
                                // sheet to sprites already queued. The batch and effect are
                                // therefore flushed before the page is swapped.
                                if (player.trailpages[iMod] != player.lastpage)
                                {
                                    effectToUse.CurrentTechnique.Passes[0].End();
                                    effectToUse.End();
                                    spriteBatch.End();

                                    player.lastpage = player.trailpages[iMod];
                                    device.Textures[1] = (Texture)bokigraphics2[player.lastpage];
                                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

                                    effectToUse.Begin();
                                    effectToUse.CurrentTechnique.Passes[0].Begin();
                                }

                                if (player.alive)
                                {
                                    // Each trail keeps its own stored angle, but the dodge-roll
                                    // spin is added live and mirrored per trail direction.
                                    float angle = player.trailangles[iMod];
                                    if (player.dodgerolltime > 0 && player.Powerup(6))
                                        angle += (1 - (float)Math.Cos(player.dodgerolltime * MathHelper.Pi / 2)) * MathHelper.TwoPi;
                                    if (player.traildirections[iMod] > 0)
                                        angle *= -1;

                                    // Trail X is stored without the camera offset. The camera is
                                    // added and the result is passed through `Loop` before
                                    // drawing, and the tint is a fixed cyan with the computed
                                    // alpha.
                                    spriteBatch.Draw(bokigraphics[player.trailpages[iMod]], new Vector2(Loop((int)player.trailpositions[iMod].X + camera + offsetX), (int)player.trailpositions[iMod].Y + 35 - 72) + drawoffset, player.trailposes[iMod], new Color((byte)20, (byte)255, (byte)255, trailOpacity), angle, new Vector2(48 - 8 * player.traildirections[iMod], 70), drawscale, efx, 0);
                                }
                            }
                        }
                    }
                }
                efx = SpriteEffects.None;

                if (player.direction == 1)
                    efx = SpriteEffects.FlipHorizontally;

                // For example, 10 invincibility frames give 0.6. This value goes into the green
                // channel of the main sprite's colour, and it is forced to 1 in clean screenshots
                // or whenever `drawGems` is true.
                float opacity = MathHelper.Clamp(1f - (player.invincibilityframes / 25f), 0, 1);

                if (IsCleanScreenshot() || drawGems)
                    opacity = 1;

                // Slot 1 is rebound to the current page, because the trail loop may have left it
                // on an older page.
                player.lastpage = player.page;
                device.Textures[1] = (Texture)bokigraphics2[player.lastpage];
                graphics.ApplyChanges();

                Rectangle graphic = player.graphic;
                int deathanimationoffsety = 0;

                // Death trims `deathanimationpercent`·128 px from the top of the source rectangle
                // and moves the sprite down by the same amount, so the bottom stays in place. For
                // example, 0.5 gives 64 px.
                if (!player.alive)
                {
                    deathanimationoffsety = (int)(player.deathanimationpercent * 128);
                    graphic.Y += deathanimationoffsety;
                    graphic.Height -= deathanimationoffsety;
                }

                if (player.superpowerpercent > 0 && layer == 0 && player.alive)
                {

                    // k starts at a phase in [0, 0.25) that follows `invincanim` and steps by
                    // 0.25, so four afterimages are drawn. Each one reaches about round(k·14)
                    // slots back into the trail. Adding 3·Length keeps the modulo non-negative:
                    // with index 0, k = 0.5 and Length 30, (0 − 7 + 90 − 1) % 30 = 22.
                    for (float k = player.invincanim * 4 % 1f / 4f; k < 1f; k += 0.25f)
                    {
                        int i = (player.trailpositionindex - (int)(Math.Round(k * 14f)) +
                                 player.trailpositions.Length * 3 - 1) % player.trailpositions.Length;

                        // Later afterimages stretch in height by up to 1.7, pulse in width by
                        // ±0.7, and fade as (1 − k)·superpower·0.75.
                        spriteBatch.Draw(bokigraphics[player.page],
                                         new Vector2((int)Math.Round(Loop(player.trailpositions[i].X + camera)),
                                                    (int)Math.Round(player.trailpositions[i].Y) + 35 - 72 + deathanimationoffsety) + drawoffset,
                                         graphic, new Color(1f, 0f, player.slowpercent, (1f - k) * player.superpowerpercent * .75f),
                                         dodgerollangle,
                                         new Vector2(48 - 8 * player.traildirections[i], 70),
                                         new Vector2(1f + (float)Math.Sin(k * MathHelper.Pi * 2f) * .7f, 1f + k * .7f) * drawscale,
                                         efx, 0);
                    }
                }
                // The evil aura comes from three evil weapons or from powerups 7 and 8 together.
                // It draws on layers 0 and 1, using the same four-phase trail sampling as the
                // rainbow afterimages.
                if (evilcount == 3 || (player.Powerup(7) && player.Powerup(8)))
                {
                    if (layer < 2)
                    {
                        for (float k = player.invincanim * 4 % 1f / 4f; k < 1f; k += 0.25f)
                        {
                            Vector2 extrascale = Vector2.One;
                            // The aura breathes over a 130-frame cycle, with X varying by ±0.5 and
                            // Y by ±1/3. Without all three evil weapons, it is shrunk by (0.5,
                            // 1/3), so a zero sine gives a scale of (0.5, 0.667).
                            extrascale.X = 1 + (float)Math.Sin((k + (float)(totalframes % 130) / 130f) * MathHelper.Pi * 2f) / 2f;
                            extrascale.Y = 1 + (float)Math.Sin((k + (float)(totalframes % 130) / 130f) * MathHelper.Pi * 2f) / 3f;

                            if (evilcount < 3)
                                extrascale -= new Vector2(.5f, 1f / 3f);
                            int i = (player.trailpositionindex - (int)(Math.Round(k * 14f)) +
                                     player.trailpositions.Length * 3 - 1) % player.trailpositions.Length;

                            spriteBatch.Draw(bokigraphics[player.page],
                                             new Vector2((int)Math.Round(Loop(player.trailpositions[i].X + camera)),
                                                        (int)Math.Round(player.trailpositions[i].Y) + 35 - 72 + deathanimationoffsety) + drawoffset,
                                             graphic, new Color(0f, 1f, 1f, (1f - k) * .75f),
                                             dodgerollangle,
                                             new Vector2(48 - 8 * player.traildirections[i], 70),
                                             drawscale * extrascale,
                                             efx, 0);
                        }
                    }
                }
                // The main body is drawn on layers 1 and 2. Layer 2 always takes the normal path
                // so that the outline effect draws the full sprite.
                if (layer == 1 || layer == 2)
                {
                    // These two weapon ranges, together with the powerup 7 and 8 pair, switch
                    // layer 1 to the dimmed variants below.
                    bool broken = player.weapon[player.currentweapon] >= 19 && player.weapon[player.currentweapon] <= 21;
                    bool useless = player.weapon[player.currentweapon] >= 26 && player.weapon[player.currentweapon] <= 28;

                    if ((!broken && !useless && !(player.Powerup(7) && player.Powerup(8))) || layer == 2)
                    {
                        // `ad` shifts the sprite for animations 61 and 62 by the full amount. For
                        // the animation index equal to `brickheight`, it shifts by whole frame/9:
                        // frame 4.6 gives 0.444, which is about 11 px forward and 9 px down.
                        float ad = 0;
                        if (player.animation == 61 || player.animation == 62)
                            ad = 1;

                        if (player.animation == brickheight)
                            ad = (int)player.frame / 9f;

                        float offset = ad * 25;
                        
                        if (Cutscene.currentScene != "Exgal")
                            deathanimationoffsety += (int)(ad * 21);

                        // A flung player on layer 1, unless the stun is type 2, gets three green
                        // `enemyEffect` copies at thirds of a turn, 2 px out. The chosen effect is
                        // then reopened so that the main sprite uses it.
                        if (player.IsFlung() && layer == 1 && player.stuntype != 2)
                        {
                            effectToUse.CurrentTechnique.Passes[0].End();
                            effectToUse.End();
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                            for (int k = 0; k < 3; ++k)
                            {
                                Vector2 offsetpos = AngleToVector((k * MathHelper.TwoPi / (float)3) + player.invincanim * MathHelper.TwoPi) * 2;

                                spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + 0 + offset * player.direction), (int)Math.Round(player.position.Y) + 35 - 72 + deathanimationoffsety) + drawoffset + offsetpos, graphic, new Color(.2f, 1f, .2f, 0f), dodgerollangle, new Vector2(48 - 8 * player.direction, 70), drawscale, efx, 0);
                            }
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            effectToUse.Begin();
                            effectToUse.CurrentTechnique.Passes[0].Begin();
                        }

                        // The colour channels carry data for the effect rather than a plain tint:
                        // red 1, green as the invincibility opacity, blue as `slowpercent`
                        // squared, and alpha 1.
                        spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + 0 + offset * player.direction), (int)Math.Round(player.position.Y) + 35 - 72 + deathanimationoffsety) + drawoffset, graphic, new Color(1f, opacity, player.slowpercent * player.slowpercent, 1f), dodgerollangle, new Vector2(48 - 8 * player.direction, 70), drawscale, efx, 0);
                    }
                    else
                    {
                        // The `useless` variant uses red 0.7 and no `ad` shift.
                        if (useless)
                        {
                            spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + 0), (int)Math.Round(player.position.Y) + 35 - 72 + deathanimationoffsety) + drawoffset, graphic, new Color(0.7f, opacity, player.slowpercent, 1f), dodgerollangle, new Vector2(48 - 8 * player.direction, 70), drawscale, efx, 0);
                        }
                        else
                        {
                            // `mr` is the number of weapon slots 0 to 2 holding 19 to 21, minus
                            // one. One such weapon gives red 1.0, and three give red 0.2. Alpha is
                            // 0.5.
                            int mr = -1;
                            for (int k = 0; k < 3; ++k)
                            {
                                if (player.weapon[k] >= 19 && player.weapon[k] <= 21)
                                    mr++;
                            }
                            spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + 0), (int)Math.Round(player.position.Y) + 35 - 72 + deathanimationoffsety) + drawoffset, graphic, new Color(1f - mr * 0.4f, opacity, player.slowpercent, 0.5f), dodgerollangle, new Vector2(48 - 8 * player.direction, 70), drawscale, efx, 0);
                        }
                    }
                }
                // Shadow clones reuse `efx` from the current facing direction, and they draw with
                // the effect chosen above.
                if (player.alive && layer == 1)
                {
                    for (int i = 0; i < player.shadowclones.Count(); ++i)
                    {
                        // A clone with a negative frame copies the player's current pose and can
                        // share the open batch.
                        if (player.shadowcloneframe[i] < 0)
                            spriteBatch.Draw(bokigraphics[player.page], player.shadowclones[i] + new Vector2((int)Math.Round((double)(player.position.X + 0)), (int)Math.Round((double)player.position.Y) + 35 - 72), player.graphic, new Color(100, 255, 255, player.shadowcloneopacity[i]), 0, new Vector2(48 - 8 * player.direction, 70), 1f, efx, 0);
                        else
                        {
                            // The batch is flushed before and after each posed clone, because it
                            // rebinds slot 1 to the clone's page.
                            effectToUse.CurrentTechnique.Passes[0].End();
                            effectToUse.End();
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            effectToUse.Begin();
                            effectToUse.CurrentTechnique.Passes[0].Begin();
                            
                            // A clone's own frame is the animation start plus length × fractional
                            // frame. Each page holds 80 cells in a 10×8 grid of 96×128 cells. For
                            // example, cell number 173 is page 2, cell 13, which is column 3, row
                            // 1, at (288, 128).
                            int ng = (int)(Player.bokianimation[(int)player.shadowcloneframe[i], Player.start]);
                            float frame = player.shadowcloneframe[i] - (int)player.shadowcloneframe[i];
                            if (frame >= 1)
                                frame = 0.99f;

                            ng += (int)(Player.bokianimation[(int)player.shadowcloneframe[i], Player.length] * frame);

                            int page = ng / 80;
                            ng %= 80;

                            Rectangle graphic2 = new Rectangle((ng % 10) * 96, (ng / 10) * 128, 96, 128);
                            device.Textures[1] = (Texture)bokigraphics2[page];

                            spriteBatch.Draw(bokigraphics[page], player.shadowclones[i] + new Vector2((int)Math.Round((double)(player.position.X + 0)), (int)Math.Round((double)player.position.Y) + 35 - 72), graphic2, new Color(100, 255, 255, player.shadowcloneopacity[i]), 0, new Vector2(48 - 8 * player.direction, 70), 1f, efx, 0);

                            effectToUse.CurrentTechnique.Passes[0].End();
                            effectToUse.End();
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            effectToUse.Begin();
                            effectToUse.CurrentTechnique.Passes[0].Begin();
                        }
                    }
                }
            }
            else
            {
                // While spawning, layer 1 draws the sprite as 32 vertical strips that gather into
                // the full figure as `spawnanimationtime` falls.
                if (layer == 1)
                {
                    if (player.page != player.lastpage)
                    {
                        player.lastpage = player.page;
                        device.Textures[1] = (Texture)bokigraphics2[player.lastpage];
                        graphics.ApplyChanges();
                    }

                    float opacity = MathHelper.Clamp(1f - (player.invincibilityframes / 25f), 0, 1);
                    // Animations 83 to 88 are always drawn fully opaque here.
                    if (IsCleanScreenshot() || (player.animation >= 83 && player.animation <= 88))
                        opacity = 1;

                    efx = SpriteEffects.None;

                    if (player.direction > 0)
                        efx = SpriteEffects.FlipHorizontally;

                    // The fixed seed makes every frame produce the same random sequence, so the
                    // strip pattern holds steady instead of flickering.
                    Random random = new Random(140);

                    const int cutsize = 32;
                    // Integer division: a 96 px wide frame gives 3 px strips.
                    int deltax = player.graphic.Width / cutsize;

                    Vector2 offsetOrigin = new Vector2(-8, 128);
                    if (player.direction < 0)
                        offsetOrigin = new Vector2(8, 128);

                    for (int i = 0; i < cutsize; ++i)
                    {
                        // Strips spread from the centre and are squeezed to half spacing at spawn
                        // time 1. For example, i = 0 and deltax 3 give −48, then −24. Facing
                        // direction 1 mirrors the offset and shifts it by one strip width.
                        float randOffsetx = (i - cutsize / 2) * deltax;
                        randOffsetx *= MathHelper.Lerp(1, .5f, player.spawnanimationtime);

                        float randOffsety, anglePercent;
                        Vector2 scale;


                        if (player.direction > 0)
                        {
                            randOffsetx *= -1;
                            randOffsetx -= deltax;
                        }

                        randOffsety = random.Next(-0, 0);

                        // This weight stays at 0 until spawn time passes about 0.29 and reaches 1
                        // at spawn time 1.
                        anglePercent = MathHelper.Clamp(player.spawnanimationtime * 1.4f - .4f, 0, 1);

                        // Strip width appears at random as spawn time falls. Height stretches
                        // between 3× and 9× while the weight is 1 and settles to 1× as it reaches
                        // 0.
                        scale = new Vector2(MathHelper.Clamp(1 - player.spawnanimationtime * 2 + (float)random.NextDouble(), 0, 1), MathHelper.Lerp((float)random.NextDouble() * 6 + 3, 1, 1 - anglePercent));
                        Rectangle clip = new Rectangle(i * deltax + player.graphic.X, player.graphic.Y, deltax, player.graphic.Height);

                        // The origin sits at the bottom of the strip and is offset 8 px toward the
                        // facing side. Y + 21 aligns that bottom with the body sprite.
                        spriteBatch.Draw(bokigraphics[player.page], new Vector2((int)Math.Round(player.position.X + randOffsetx), (int)Math.Round(player.position.Y) + 21 + randOffsety), clip, new Color(1f, opacity, player.slowpercent, 1f), 0, offsetOrigin, scale, efx, 0);
                    }
                }
            }

            // This closes whichever effect and batch is open at this point, matching the Begin
            // calls above and any restarts.
            effectToUse.CurrentTechnique.Passes[0].End();
            effectToUse.End();
            spriteBatch.End();

            if (player.superpowerpercent > 0)
            {
                device.Textures[2] = null;
            }
            // Animation 52 draws a held item from `itemgraphic`. Progress is sped up ×4, capped at
            // 1 and eased by sin(π/2·x). For example, 0.5 eases to 0.707, which gives offset X ≈
            // 4·direction, rotation ≈ 123°·direction and scale ≈ 0.43.
            if (player.animation == 52 && layer == 1)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                float bao = ((int)player.frame) / Player.bokianimation[player.animation, Player.length];

                bao *= 4;
                if (bao > 1)
                    bao = 1;

                bao = (float)Math.Sin(bao * MathHelper.Pi / 2);

                Vector2 offsetbao = new Vector2(40 - bao * 51, -45 + bao * 2);
                offsetbao.X *= player.direction;

                spriteBatch.Draw(itemgraphic, player.position + offsetbao, new Rectangle(768, 1536, 256, 256),
                                 Color.White,
                                 MathHelper.ToRadians((180 - 80 * bao) * player.direction),
                                 new Vector2(128, 210),
                                 .5f - bao / 10, SpriteEffects.None, 0);

                spriteBatch.End();
            }
            if (player.alive)
            {
                // Front gems normally belong to layer 2. During level end they move to layer 1,
                // because layer 2 returns early then.
                if (layer == 2 || (layer == 1 && levelendtimer > 0))
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    player.DrawGems(spriteBatch, player.positioncenter(), particlegraphics, true, player.astralpercent, player.astralpower, player.astralanimation);
                    spriteBatch.End();
                }
            }
            // The overlay for animation 22 while rolling is skipped on the shadow background. It
            // draws four black copies offset 1 px at quarter turns to form an outline, then a
            // white copy on top.
            if (layer == 2 && player.animation == 22 && player.alive && player.rolling)
            {
                if (bg.backgroundType != BackgroundType.Shadow)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    BeginHixantEffect(true);

                    float angle = player.angledraw * -player.direction;

                    for (int i = 0; i < 5; ++i)
                    {
                        Color color = Color.Black;
                        Vector2 offset = AngleToVector(i * MathHelper.TwoPi / 4) * 1;

                        if (i == 4)
                        {
                            offset = Vector2.Zero;
                            color = Color.White;
                        }
                        // Each pass draws the same sprite twice, half a turn apart, 20 px out
                        // along angle + π/2. The flip alternates every two frames.
                        spriteBatch.Draw(enemytexture[42], player.positioncenter() + AngleToVector(angle + MathHelper.PiOver2) * 20 + offset, new Rectangle(896, 960, 64, 64), color, angle, new Vector2(32), 1, player.frame % 4 < 2 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                        spriteBatch.Draw(enemytexture[42], player.positioncenter() + AngleToVector(angle + MathHelper.PiOver2) * 20 + offset, new Rectangle(896, 960, 64, 64), color, angle + MathHelper.Pi, new Vector2(32), 1, player.frame % 4 < 2 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                    }

                    EndHixantEffect();
                    spriteBatch.End();
                }
            }
            // Layer 1 draws the front rings only during animation 45. Layer 2 always ends with
            // them.
            if (layer == 1 && player.animation == 45)
            {
                player.DrawAekrosRings(spriteBatch, cameramatrix, 1);
            }
            if (layer == 2)
            {
                player.DrawAekrosRings(spriteBatch, cameramatrix, 1);
            }
        }
    }
}
