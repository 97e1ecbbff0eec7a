/*
 * Renders one main-menu frame into maintarget as a stack of sprite batches, each drawn over the
 * one before. The first layer is a backdrop picked by cheat flags (secret, old or default style).
 * On top of it come tint and rainbow overlays, particles, spinning circles and hexagon lines, then
 * title artwork, the menu box with its cursor, text, the animated side bars, and finally the title
 * drawn through the lightning effect. All of it is driven by shared animation state (menupercent,
 * menuframe, menuframe2, cloudscroll, titlefadepercent, faceflash) that is only read here. Several
 * batches change device state (texture slots, sampler wrap, BlendFunction) and set effect
 * parameters that persist, so each pass sets what it needs and restores BlendFunction to Add
 * afterwards.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

using Color = Microsoft.Xna.Framework.Graphics.Color;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Viewport = Microsoft.Xna.Framework.Graphics.Viewport;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

#pragma warning disable 0162

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public void MainMenuBackgroundDrawLoop(Microsoft.Xna.Framework.GameTime gameTime)
        {
            //
            // BACKGROUND DRAWING
            //
            oldbuffer = device.DepthStencilBuffer;
            // The previous depth buffer is kept in oldbuffer before dbuffer is bound for the menu
            // passes.
            device.DepthStencilBuffer = dbuffer;
            // The pause overlay is drawn before maintarget is bound, so it goes to whichever
            // render target was current on entry.
            if (pausepercent > 0 && !menuinvisible) PauseDrawLoop();
            // Within this method menuinvisible has already been read by the pause check above, so
            // clearing it here only affects later reads.
            if (takescreenshot)
            {
                menuinvisible = false;
            }
            device.SetRenderTarget(0, maintarget);

            // The x scroll runs backwards through a 1024 period and the y scroll forwards; for
            // example cloudscroll 1500 gives x = 1024 - 476 = 548.
            menuLightningEffect.Parameters["scroll"].SetValue(new Vector2(1024 - (cloudscroll % 1024), (cloudscroll2) % 1024));

            // menu backdrop
            bool oldMenu = true;
            // The two cheat flags are independent; secret takes precedence for the backdrop, but
            // oldMenu still selects the old branches further down even when secret is active.
            oldMenu = Cheats.Active(Cheat.OldMenu);
            bool secretMenu = Cheats.Active(Cheat.SecretMenu);
            if (secretMenu)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // The secret style starts from a plain black screen, and its own layers are drawn
                // later in the title section.
                spriteBatch.Draw(whitepixel, Vector2.Zero, new Rectangle(0, 0, screenwidth, screenheight), Color.Black);
                spriteBatch.End();
            }
            else if (oldMenu)
            {
                // Slot 1 gives menuLightningEffect a second cloud texture to sample alongside the
                // one passed to Draw.
                device.Textures[1] = clouds2;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);

                menuLightningEffect.Begin();
                menuLightningEffect.CurrentTechnique.Passes[0].Begin();

                // The colour carries scroll fractions in R and G for the effect rather than acting
                // as a tint; cloudscroll 1536 gives R = 512/1024 = 0.5 and G = 0.75.
                spriteBatch.Draw(clouds, Vector2.Zero, new Rectangle(0, 0, screenwidth, screenheight), new Color(cloudscroll % 1024 / 1024f, cloudscroll / 2048f % 1f, 0f, 0f));

                menuLightningEffect.CurrentTechnique.Passes[0].End();
                menuLightningEffect.End();
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // The grid is drawn at full opacity over the clouds.
                spriteBatch.Draw(grid, new Rectangle(0, 0, screenwidth, screenheight), new Color(255, 255, 255, 255));
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0f, 0f, 0.05f)); // lighten the image
                spriteBatch.End();
            }
            else
            {
                device.Textures[1] = clouds2;
                // anim is the fractional part of cloudscroll/512, so it cycles from 0 to 1 every
                // 512 units; cloudscroll 768 gives 0.5.
                TankEffect.Parameters["anim"].SetValue(cloudscroll / 512 % 1);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                TankEffect.Parameters["alpha"].SetValue(1);

                TankEffect.Begin();
                TankEffect.CurrentTechnique.Passes[0].Begin();

                // Offsetting the source rectangle's y by cloudscroll scrolls the cloud texture
                // vertically while the destination stays fullscreen.
                spriteBatch.Draw(cloudspixel, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, (int)cloudscroll, screenwidth, screenheight), new Color(255, 255, 255, 255));

                TankEffect.CurrentTechnique.Passes[0].End();
                TankEffect.End();
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                // Additive blend adds about 50/255 (roughly 0.2) to the blue channel of the whole
                // frame.
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 50, 255)); // lighten the image
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // In Additive mode the source is scaled by its alpha, so ReverseSubtract removes
                // about 40/255 (roughly 0.16) from every channel; with the blue lift above, the
                // net result is red and green darkened and blue raised slightly.
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(255, 255, 255, 40));
                spriteBatch.End();
                // Restoring Add keeps the following additive batches adding instead of
                // subtracting.
                device.RenderState.BlendFunction = BlendFunction.Add;
            }
            if (oldMenu)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // Alpha is menupercent*300 clamped to 255, so the screen blackens quickly:
                // menupercent 0.5 gives 150, and from about 0.85 it is fully opaque.
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, (byte)MathHelper.Clamp(menupercent * 300, 0, 255)));
                spriteBatch.End();
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                // rainbow
                spriteBatch.Draw(rainbow, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, (menuframe * 10), screenwidth, screenheight / 2), new Color(1f, 1f, 1f, MathHelper.Clamp(menupercent * 255, 0, 255) / 255f * 1));

                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

                // This alpha stays zero until menupercent reaches about 0.5 and is full near 1;
                // menupercent 0.75 gives 129/255, about 0.5. The rainbow therefore fades in first
                // and is then darkened away in the second half of the transition.
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, (menuframe * 10), screenwidth, screenheight / 2), new Color(1f, 1f, 1f, MathHelper.Clamp(menupercent * 512 - 255, 0, 255) / 255f));

                spriteBatch.End();
                // Put back to Add for the shared additive batch that follows.
                device.RenderState.BlendFunction = BlendFunction.Add;
            }

            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            // Particles are skipped in Ugly graphic mode and in the secret menu.
            if (GetGraphicMode() != Main.GraphicMode.Ugly && !secretMenu)
            {
                // Non-layer particles are drawn in this first pass so that layer particles, drawn
                // in the second pass, land on top in Deferred order.
                foreach (MenuParticle p in particlesmenu)
                {
                    // Each particle graphic occupies a 64-pixel cell; the 1-pixel inset and
                    // 62-pixel size keep neighbouring cells from bleeding in.
                    if (!p.layer) spriteBatch.Draw(particlegraphics, p.position, new Rectangle(p.graphic * 64 + 1, 1, 62, 62), p.color, p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
                }
                foreach (MenuParticle p in particlesmenu)
                {
                    if (p.layer) spriteBatch.Draw(particlegraphics, p.position, new Rectangle(p.graphic * 64 + 1, 1, 62, 62), p.color, p.angle, new Vector2(32, 32), p.scale, SpriteEffects.None, 0);
                }
            }

            if (!secretMenu)
            {
                if (oldMenu)
                {
                    // offset starts at floor(t/60) parity, with t = menuframe2*mainmenuspeed, so
                    // each ring keeps its spin direction as it moves outward and the ring indices
                    // shift.
                    int offset = (int)((menuframe2 * mainmenuspeed) / 60f) % 2;
                    // Rings sit every 60 units starting at t%60, so about seven are visible, all
                    // drifting outward as t grows; t = 70 puts rings at 10, 70, 130 and so on up
                    // to 370.
                    for (float i = (menuframe2 * mainmenuspeed) % 60f; i < 400; i += 60f)
                    {
                        // mod alternates between -1 and +1 from ring to ring, so neighbouring
                        // rings spin in opposite directions.
                        float mod = ((offset % 2) * 2) - 1;
                        // Scale grows linearly from 0 to 2 as i goes to 400 while alpha drops from
                        // 100 to 0, and the whole ring set fades as menupercent rises.
                        spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(200, 100, 200, (byte)((1 - (float)(i / 400f)) * 100f * (1f - menupercent))), ((float)(mainmenuspeed * menuframe) / 140f) * mod, new Vector2(512, 512), 2 * (float)(i / 400f), SpriteEffects.None, 0f);
                        offset += 1;
                    }
                    // The four fixed circles each spin at their own rate, grow by menupercent and
                    // lose alpha linearly, vanishing when menupercent is 1.
                    spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(100, 100, 255, (byte)(50f - (menupercent * 50f))), (mainmenuspeed * (float)menuframe2) / -60, new Vector2(512, 512), 1.2f + menupercent, SpriteEffects.None, 0f);
                    spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(100, 100, 255, (byte)(70f - (menupercent * 70f))), (mainmenuspeed * (float)menuframe2) / 100f, new Vector2(512, 512), 0.7f + (float)Math.Sin(menuframe2 / 100f) * 0.05f + menupercent, SpriteEffects.None, 0f);
                    spriteBatch.Draw(circle, new Vector2((screenwidth / 2) - 50, (screenheight / 2) - 50), null, new Color(180, 180, 255, (byte)(70f - (menupercent * 70f))), (mainmenuspeed * (float)menuframe2) / 70, new Vector2(512, 512), 1f + menupercent, SpriteEffects.None, 0f);
                    // Small sine offsets of up to 4 and 2 pixels, plus a 5% scale pulse, make this
                    // circle wobble.
                    spriteBatch.Draw(circle, new Vector2((screenwidth / 2) + (float)Math.Sin(menuframe2 / 30f) * 4, (screenheight / 2) + (float)Math.Sin(menuframe2 / 62f) * 2), null, new Color(255, 255, 255, (byte)(70f - (menupercent * 70f))), (mainmenuspeed * (float)menuframe2) / 100, new Vector2(512, 512), 0.7f + (float)Math.Sin(menuframe2 / 100f) * 0.05f + menupercent, SpriteEffects.None, 0f);
                }
                else
                {
                    // Same ring scheme as the old style, but with 40-unit spacing, so about ten
                    // rings are visible.
                    int offset = (int)((menuframe2 * mainmenuspeed) / 40f) % 2;
                    for (float i = (menuframe2 * mainmenuspeed) % 40f; i < 400; i += 40f)
                    {
                        float mod = ((offset % 2) * 2) - 1;
                        // Scale is quadratic in i/400, so rings start small and speed up outward;
                        // at i = 200 the scale is 0.5, against 1.0 in the old style.
                        spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(200, 200, 200, (byte)((1 - (float)(i / 400f)) * 200f * (1f - menupercent))), ((float)(mainmenuspeed * menuframe) / 140f) * mod, new Vector2(512, 512), 2 * (float)(i / 400f) * (float)(i / 400f), SpriteEffects.None, 0f);
                        offset += 1;
                    }
                    spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(100, 100, 255, (byte)(50f - (menupercent * 50f))), (mainmenuspeed * (float)menuframe2) / -60, new Vector2(512, 512), 1.2f + menupercent, SpriteEffects.None, 0f);
                    spriteBatch.Draw(circle, new Vector2(screenwidth / 2, screenheight / 2), null, new Color(100, 100, 255, (byte)(70f - (menupercent * 70f))), (mainmenuspeed * (float)menuframe2) / 100f, new Vector2(512, 512), 0.7f + (float)Math.Sin(menuframe2 / 100f) * 0.05f + menupercent, SpriteEffects.None, 0f);
                    spriteBatch.Draw(circle, new Vector2((screenwidth / 2) - 50, (screenheight / 2) - 50), null, new Color(180, 180, 255, (byte)(70f - (menupercent * 70f))), (mainmenuspeed * (float)menuframe2) / 70, new Vector2(512, 512), 1f + menupercent, SpriteEffects.None, 0f);
                    // The front circle starts brighter here, with alpha 150 instead of 70.
                    spriteBatch.Draw(circle, new Vector2((screenwidth / 2) + (float)Math.Sin(menuframe2 / 30f) * 4, (screenheight / 2) + (float)Math.Sin(menuframe2 / 62f) * 2), null, new Color(255, 255, 255, (byte)(150f - (menupercent * 150f))), (mainmenuspeed * (float)menuframe2) / 100, new Vector2(512, 512), 0.7f + (float)Math.Sin(menuframe2 / 100f) * 0.05f + menupercent, SpriteEffects.None, 0f);
                }
            }
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);


            // The hexagon and menu lines are drawn only in Shiny mode or in the secret menu, and
            // each line is told which style applies.
            if (GetGraphicMode() == Main.GraphicMode.Shiny || secretMenu) // special title screen lines
            {
                foreach (HexagonLine line in lines)
                {
                    line.Draw(spriteBatch, hexagon, secretMenu);
                }
                foreach (MenuLine line in lines2)
                {
                    line.Draw(spriteBatch, hexagon, secretMenu);
                }
            }
            spriteBatch.End();

            //
            // TITLE SCREEN FLOATING TEXT AND LIGHTNING
            //
            if (secretMenu)
            {
                // titleSat falls from 1 to 0 over the transition; noise is
                // sin(pi*menupercent)*0.5, which peaks at 0.5 halfway and is 0 at both ends.
                float titleSat = 1f - menupercent;
                float noise = (float)Math.Sin(menupercent * 3.1415927f) * 0.5f;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // A 20x1024 strip of noisebig is stretched over the whole screen as a flickering
                // grey veil.
                spriteBatch.Draw(noisebig, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, 20, 1024), new Color(noise, noise, noise, 0.5f));
                spriteBatch.End();

                // backg is 1 - titlefadepercent/4, forced to 1 outside the main menu, clamped,
                // then eased with 1 - cos(x*pi/2); titlefadepercent 2 gives 0.5, then about 0.29.
                float backg = 1 - (titlefadepercent / 4f);
                if (gamemode != GameMode.MainMenu) backg = 1;
                backg = MathHelper.Clamp(backg, 0, 1);
                backg = 1 - (float)Math.Cos(backg * 3.1415927f / 2);
                // scale runs from 1 to 15 with backg, and faceflash adds up to 1/30 more; backg
                // 0.29 gives about 1 + 14*0.29, roughly 5.1.
                float scale = MathHelper.Lerp(1f, 15f, backg + (MathHelper.Clamp(faceflash / 2f, 0, 1) / 30f));
                secretmenufx.Parameters["alpha"].SetValue(1);
                secretmenufx.Parameters["anim"].SetValue(menuframe / 60f);
                secretmenufx.Parameters["resolution"].SetValue(1);
                float xoffset = 0;
                // Whenever faceflash's fractional part is above 0.8, the scroll jumps 0.1 sideways
                // for a brief glitch.
                if (faceflash >= 0 && faceflash % 1 > 0.8) xoffset = 0.1f;
                // Each parameter set here persists on secretmenufx, so every following pass sets
                // again the ones it needs before Begin.
                secretmenufx.Parameters["scroll"].SetValue(new Vector2((float)menuframe / 8000 + xoffset, (float)menuframe / 500));
                secretmenufx.Parameters["scale"].SetValue(new Vector2(1f / 1000f, 1f));
                secretmenufx.Parameters["texturesize"].SetValue(Vector2.One);
                secretmenufx.Parameters["binarymult"].SetValue(-1);
                secretmenufx.Parameters["binaryadd"].SetValue(1);

                // Slots 1 and 2 supply the binary and transition textures that secretmenufx
                // samples next to the sprite texture.
                device.Textures[1] = binary;
                device.Textures[2] = transition;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                secretmenufx.Begin();
                secretmenufx.CurrentTechnique.Passes[0].Begin();
                // The stained glass is tinted dark blue and multiplied by titleSat, so it goes to
                // black as menupercent approaches 1.
                spriteBatch.Draw(stainedglass, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(0.2f * titleSat, 0.2f * titleSat, 0.3f * titleSat, 1f));
                secretmenufx.CurrentTechnique.Passes[0].End();
                secretmenufx.End();
                spriteBatch.End();

                // Parameters for the angle-grid pass: faster diagonal scroll, larger scale, and a
                // texture size of 1/16.
                secretmenufx.Parameters["scroll"].SetValue(new Vector2((float)menuframe / 500, (float)menuframe / 500));
                secretmenufx.Parameters["scale"].SetValue(Vector2.One / 100f * 1024 / 2f);
                secretmenufx.Parameters["texturesize"].SetValue(new Vector2(1f / 16));
                secretmenufx.Parameters["resolution"].SetValue(1);

                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                secretmenufx.Begin();
                secretmenufx.CurrentTechnique.Passes[0].Begin();
                // Added on top with alpha titleSat, the grid fades out along with the stained
                // glass.
                spriteBatch.Draw(anglegrid, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(0.05f, 0.05f, 0.3f, titleSat));
                secretmenufx.CurrentTechnique.Passes[0].End();
                secretmenufx.End();
                spriteBatch.End();

                secretmenufx.Parameters["scale"].SetValue(Vector2.One * 1f);
                secretmenufx.Parameters["scroll"].SetValue(Vector2.Zero);
                // resolution 1/scale ties the title art's resolution to the zoom computed above;
                // at scale 1 it is 1.
                secretmenufx.Parameters["resolution"].SetValue(1f / scale);
                secretmenufx.Parameters["texturesize"].SetValue(Vector2.One);

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                secretmenufx.Begin();
                secretmenufx.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(titlebackground, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, 1 - backg));
                secretmenufx.CurrentTechnique.Passes[0].End();
                secretmenufx.End();
                spriteBatch.End();

                // A second title pass with four times the resolution value is drawn at 80% of the
                // first one's alpha.
                secretmenufx.Parameters["resolution"].SetValue(4 / scale);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                secretmenufx.Begin();
                secretmenufx.CurrentTechnique.Passes[0].Begin();
                spriteBatch.Draw(titlebackground, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, 0.8f * (1 - backg)));
                secretmenufx.CurrentTechnique.Passes[0].End();
                secretmenufx.End();
                spriteBatch.End();

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // This unfiltered copy is divided by scale cubed, so it only shows near scale 1;
                // at scale 5 its alpha drops by a factor of 125.
                spriteBatch.Draw(titlebackground, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, 0.15f * (1 - backg) / scale / scale / scale));
                spriteBatch.End();
            }
            else if (oldMenu)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // Two copies orbit 5 pixels from the anchor on opposite sides (i*180 degrees plus
                // menuframe) to make a blurred caustic halo.
                for (int i = 0; i < 2; i++)
                {
                    // Alpha is 0.5*(1 - 2*menupercent), reaching zero at menupercent 0.5, so the
                    // halo disappears in the first half of the transition.
                    Color caustictintold = new Color(0, 0, 0.3f, 0.5f * (1 - (menupercent * 2)));
                    // When faceflash's fractional part is above 0.5 the halo switches to a
                    // brighter tint for a flash.
                    if ((faceflash >= 0) && (faceflash % 1 > 0.5f)) caustictintold = new Color(0.3f, 0.3f, 0.6f, 0.60f * (1 - (menupercent * 2)));
                    Vector2 boffset = AngleToVector(MathHelper.ToRadians(i * 180 + menuframe)) * 5;
                    // The left 512x1024 half of titlebackground is anchored by its left-middle
                    // point at the screen's left edge and scaled to 0.8.
                    spriteBatch.Draw(titlebackground, new Vector2(0, screenheight / 2) + boffset, new Rectangle(0, 0, 512, 1024), caustictintold, 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                }
                // A black silhouette of the same art sits over the halo and fades with 1 -
                // menupercent.
                spriteBatch.Draw(titlebackground, new Vector2(0, screenheight / 2), new Rectangle(0, 0, 512, 1024), new Color(0, 0, 0, 1 - menupercent), 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                spriteBatch.End();
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                for (int i = 0; i < 2; i++)
                {
                    // The orbit radius shrinks with 1 - menupercent, so the halo settles onto the
                    // art as the menu transitions.
                    Vector2 boffset = AngleToVector(MathHelper.ToRadians(i * 180 + menuframe)) * 5 * (1 - menupercent);
                    spriteBatch.Draw(titlebackground, new Vector2(0, screenheight / 2) + boffset, new Rectangle(0, 0, 512, 1024), new Color(0.2f, 0.2f, 0f, (0.5f) * (1 - (menupercent * 2))), 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                    // The right half of the texture is placed near the right edge, 20 pixels
                    // lower, with a magenta halo instead of yellow.
                    spriteBatch.Draw(titlebackground, new Vector2(screenwidth - 384, screenheight / 2 + 20) + boffset, new Rectangle(512, 0, 512, 1024), new Color(0.2f, 0f, 0.2f, (0.5f) * (1 - (menupercent * 2))), 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                }
                spriteBatch.Draw(titlebackground, new Vector2(0, screenheight / 2), new Rectangle(0, 0, 512, 1024), new Color(0f, 0f, 0f, (0.6f) * (1 - (menupercent * 2))), 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                spriteBatch.Draw(titlebackground, new Vector2(screenwidth - 384, screenheight / 2 + 20), new Rectangle(512, 0, 512, 1024), new Color(0f, 0f, 0f, (0.6f) * (1 - (menupercent * 2))), 0, new Vector2(0, 512), 0.8f, SpriteEffects.None, 0f);
                spriteBatch.End();
            }
            //
            // TITLE SCREEN OVERLAY AND BORDERS
            //
            if (GetContrast() < 1 && !secretMenu)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // The overlay alpha is simply 1 - contrast; a contrast of 0.7 gives 0.3 of black.
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(0, 0, 0, (1 - GetContrast()) * 0.5f * 2));
                spriteBatch.End();
            }

            //
            // MENU DEFINITIION AND DRAWING
            //
            if (gamemode == GameMode.MainMenu && menunum != 2 && !baremenu)
            {
                int boxsize = 450; if (secretMenu) boxsize = 400;
                // Width eases in between menuframe 25 and 50 along a quarter sine; frame 37.5
                // gives sin(pi/4) of about 0.707, so 450 becomes about 318, and before frame 25
                // the box has no width.
                float ratio = MathHelper.Clamp((menuframe - 25) / 25f, 0, 1);
                ratio = (float)Math.Sin((float)ratio * 3.1415927f / 2);
                boxsize = (int)Math.Round(boxsize * ratio);
                Vector2 yoffset = GetMenuOffset();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // The box is centred on x = 400, spans y 270 to 520, and moves with GetMenuOffset.
                spriteBatch.Draw(whitepixel, new Rectangle(400 - boxsize / 2 + (int)yoffset.X, 270 + (int)yoffset.Y, boxsize, 250), new Color(0, 0, 0, 0.15f * (1 - menupercent)));
                spriteBatch.End();

                // windowEffect samples the transition and cloudstwirl textures from slots 1 and 2.
                device.Textures[1] = transition;
                device.Textures[2] = cloudstwirl;
                windowEffect.Parameters["texturescroll"].SetValue(menuframe / 300f);
                windowEffect.Parameters["ystretch"].SetValue(2);
                if (!secretMenu)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    windowEffect.Begin();
                    windowEffect.CurrentTechnique.Passes[0].Begin();
                    // A 1x1024 column of the gradient is stretched across the box; the secret
                    // style skips this pass.
                    spriteBatch.Draw(gradient, new Rectangle(400 - boxsize / 2 + (int)yoffset.X, 270 + (int)yoffset.Y, boxsize, 250), new Rectangle(0, 0, 1, 1024), new Color(0, 1, 1, 0.5f * (1 - menupercent)));
                    windowEffect.CurrentTechnique.Passes[0].End();
                    windowEffect.End();
                    spriteBatch.End();
                }

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                int yPosition = MenuOptionYPos(cursor);
                int cursorSize = 30;
                // Option 1 of menu 1 gets a taller cursor (55 instead of 30), moved down 10
                // pixels.
                if (menunum == 1 && cursor == 1) { yPosition += 10; cursorSize += 25; }
                int boxth = 1; if (secretMenu) boxth = 2;
                // DrawBorder is given the centre point here: 120 + 275 = 395 is the middle of the
                // 270 to 520 box, and 400 is its horizontal centre.
                DrawBorder(spriteBatch, whitepixel, new Color(1, 1, 1, 0.4f * (1 - menupercent)), boxth, 400 + (int)yoffset.X, 120 + 275 + (int)yoffset.Y, boxsize, 250);
                DrawBorder(spriteBatch, whitepixel, new Color(1, 1, 1, 0.4f * (1 - menupercent)), boxth, 400 + (int)yoffset.X, yPosition + (int)yoffset.Y, boxsize, cursorSize);
                // The cursor fill is turned from centre into top-left by subtracting half of
                // cursorSize and half of boxsize.
                spriteBatch.Draw(whitepixel, new Rectangle(400 - boxsize / 2 + (int)yoffset.X, yPosition - cursorSize / 2 + (int)yoffset.Y, boxsize, cursorSize), new Color(1, 1, 0.39215687f, 0.1176471f * (1 - menupercent)));
                spriteBatch.End();
            }
            //
            // DRAW TEXT
            //
            if (gamemode == GameMode.MainMenu && drawCharacterSelect)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                // Text queued in font is flushed into this batch only while the character select
                // is to be drawn.
                font.DrawAllStrings(1);
                spriteBatch.End();
            }
            //
            // OUTER BAR ANIMATION
            //
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
            {
                // Outer screen sides animation
                Color barfade = new Color((float)(1f - (Math.Cos(menupercent * 3.1415927f * 2) * 0.5f) - 0.5f) * 1.5f, 0, 0, 1);
                barfade.G = barfade.R;
                barfade.B = barfade.R;
                // In the default style the bars are black instead, fading in with alpha
                // min(4*menupercent, 1) and fully opaque from 0.25.
                if (!oldMenu) barfade = new Color(0, 0, 0, (float)Math.Min(menupercent * 4, 1f));
                // The bars tile every 256 pixels down the screen from noiserandom; the left copy
                // is flipped vertically and the right one horizontally.
                for (int noiserandom2 = noiserandom; noiserandom2 < screenheight; noiserandom2 += 256)
                {
                    spriteBatch.Draw(whoosh, new Vector2(screenwidth - 512, noiserandom2), null, barfade, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
                    spriteBatch.Draw(whoosh, new Vector2(0, noiserandom2), null, barfade, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 0);
                }

                //
                // DRAW MENU TITLE
                //
                if (gamemode == GameMode.MainMenu)
                {
                    // titlefade stays 0 until titlefadepercent passes 1 and is full at 2; the old
                    // style keeps it at 0.
                    float titlefade = MathHelper.Clamp((titlefadepercent / 1f) - 1f, 0, 1);
                    if (oldMenu) titlefade = 0;
                    Vector2 yoffset = GetTitleOffset();
                    // The source width grows with titlefadepercent, revealing the title from left
                    // to right: 0.5 shows 512 of 1024 columns. The title hangs brickheight above
                    // centre in bare-menu mode, otherwise 200, scaled by titlesize.
                    spriteBatch.Draw(imgtitle, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu?brickheight:200) * titlesize) + yoffset, new Rectangle(0, 600, (int)(1024 * (Math.Min(titlefadepercent, 1))), 300), new Color(0, 0, 0, (1f - (titlefade * 0.2f))), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                    // The second layer slides up to 5*titlesize pixels down-right as titlefade
                    // rises, while its alpha falls to 0.2.
                    spriteBatch.Draw(imgtitle, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + (new Vector2(5f, 5f) * titlesize * titlefade) + yoffset, new Rectangle(0, 300, (int)(1024 * (Math.Min(titlefadepercent, 1))), 300), new Color(0, 0, 0, (1f - (titlefade * 0.8f))), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                }
            }
            spriteBatch.End();
#region LIGHTNING
            if (gamemode == GameMode.MainMenu)
            {
                // maxx gives the shader the same titlefadepercent that drives the left-to-right
                // reveal above.
                menuLightningEffectTitle.Parameters["maxx"].SetValue(titlefadepercent);
                // LIGHTNING AND TITLE TEXT
                device.Textures[1] = clouds2;
                device.Textures[2] = imgtitle;
                // The lightning stays at full strength until titlefadepercent 3, fades to zero at
                // 4, and is skipped after that.
                float lightningFade = MathHelper.Clamp(4 - titlefadepercent, 0, 1);
                if (lightningFade > 0)
                {
                    menuLightningEffectTitle.Parameters["alpha"].SetValue(lightningFade);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                    menuLightningEffectTitle.Begin();
                    menuLightningEffectTitle.CurrentTechnique.Passes[0].Begin();
                    // Seven copies are spread around the title by AngleToVector(i*1.8); the radius
                    // is 100*(1 - titlefadepercent/3) squared, so at 1.5 it is 25 pixels, and it
                    // is zero from 3 on.
                    for (int i = 0; i < 7; i++)
                    {
                        float l = MathHelper.Clamp(1f - (titlefadepercent / 3f), 0, 1);
                        l *= l;
                        Vector2 lightningOffset = AngleToVector(i * 1.8f) * 100 * MathHelper.Clamp(l, 0, 1);
                        // Halving Y squashes the spread into an ellipse twice as wide as it is
                        // tall.
                        lightningOffset.Y = lightningOffset.Y / 2f;
                        // Each copy's colour offsets cloudscroll by i*200 and i*330, so the copies
                        // animate out of phase with one another.
                        spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + (lightningOffset * titlesize) + GetTitleOffset(), new Rectangle(0, 300, 1024, 300), new Color(((cloudscroll + (i * 200)) % 512) / 512f, ((cloudscroll + (i * 330)) / 1024f) % 1f, 1f, 0f), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                    }
                    menuLightningEffectTitle.CurrentTechnique.Passes[0].End();
                    menuLightningEffectTitle.End();
                    spriteBatch.End();
                }
                // alpha persists on the effect, so it is reset to 1 before the title pass;
                // otherwise the lightning fade would carry over.
                menuLightningEffectTitle.Parameters["alpha"].SetValue(1);

                // title text
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, globaloffsetmatrix);
                menuLightningEffectTitle.Begin();
                menuLightningEffectTitle.CurrentTechnique.Passes[0].Begin();
                Vector2 yOffset = GetTitleOffset();
                if (oldMenu)
                {
                    // Both styles draw rows 300 to 600 with B=1 and A=0, then rows 0 to 300 with
                    // B=0 and A=1; those channels and the R/G scroll fractions are passed to the
                    // effect through the colour.
                    spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + yOffset, new Rectangle(0, 300, 1024, 300), new Color((cloudscroll % 512) / 512f, cloudscroll / 1024f % 1f, 1, 0), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                    spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + yOffset, new Rectangle(0, 0, 1024, 300), new Color((cloudscroll % 512) / 512f, cloudscroll / 1024f % 1f, 0, 1), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + yOffset, new Rectangle(0, 300, 1024, 300), new Color(((cloudscroll % 512) / 512f), cloudscroll / 1024f % 1f, 1, 0), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                    spriteBatch.Draw(clouds, new Vector2(screenwidth / 2, screenheight / 2 - (baremenu ? brickheight : 200) * titlesize) + yOffset, new Rectangle(0, 0, 1024, 300), new Color(((cloudscroll % 512) / 512f), cloudscroll / 1024f % 1f, 0, 1), 0, new Vector2(512, 0), 0.5f * titlesize, SpriteEffects.None, 0f);
                }

                menuLightningEffectTitle.CurrentTechnique.Passes[0].End();
                menuLightningEffectTitle.End();
                spriteBatch.End();
            }
        }
#endregion
    }
}
