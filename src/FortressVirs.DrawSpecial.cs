/*
 * Renders one enemy from many texture pieces, spread over several SpriteBatch batches per call,
 * and switches shaders and GPU state between those batches. The caller runs it once for a
 * background pass and once for a foreground pass, selected by isInBackground. When
 * spritebatchDrawn is true, or the enemy is in its inside view, every layer is drawn in the
 * background call and the foreground call draws nothing. Each batch uses fx when disintegrating or
 * version > 0, and enemyEffect otherwise. Parameters on fx and lightfx, device texture slots,
 * blend function and sampler modes are changed between batches, and the foreground pass resets the
 * fx parameters and texture slots at its end.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
namespace kitty
{
    public partial class Main
    {
        public partial class FortressVirs : Enemy
        {
            public override void DrawSpecial(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Matrix cameramatrix, bool isInBackground)
            {
                // Computed before the donotdraw check. A disintegrationpercent of zero or below
                // counts as not disintegrating.
                bool isdisintegrating = disintegrationpercent > 0;
                // Returning here leaves every fx parameter as the previous call set it.
                if (donotdraw)
                    return;
                if (isdisintegrating)
                {
                    // During disintegration hixantpercent is pinned to -2 here and stays -2 for
                    // the rest of the call. Every later write of Main.hixantpercent into fx is
                    // guarded by !isdisintegrating.
                    fx.Parameters["disintegrationpercent"].SetValue(disintegrationpercent);
                    fx.Parameters["disintegrationoffset"].SetValue(0);
                    fx.Parameters["disintegrationmult"].SetValue(1);
                    fx.Parameters["disintegrate"].SetValue(1);
                    fx.Parameters["hixantpercent"].SetValue(-2);
                    fx.Parameters["teleportpercent"].SetValue(0);
                    // noisebig stays in slot 3 through the spear draws, because the later
                    // assignment of Main.clouds to slot 3 is skipped while disintegrating. Slot 3
                    // is cleared at the end of the foreground pass.
                    device.Textures[3] = noisebig;
                }
                else
                {
                    // Only these two are reset when not disintegrating. disintegrationoffset,
                    // disintegrationmult and teleportpercent keep their last values unless the
                    // version branch below sets them.
                    fx.Parameters["disintegrate"].SetValue(0);
                    fx.Parameters["disintegrationpercent"].SetValue(0);
                }
                if (version > 0)
                {
                    // version > 0 also sends drawing through fx instead of enemyEffect, so it
                    // needs the same neutral offset, multiplier and teleport values as the
                    // disintegration case.
                    fx.Parameters["super"].SetValue(1);
                    fx.Parameters["teleportpercent"].SetValue(0);
                    fx.Parameters["disintegrationoffset"].SetValue(0);
                    fx.Parameters["disintegrationmult"].SetValue(1);
                }
                else
                {
                    fx.Parameters["super"].SetValue(0);
                }
                // Both shaders animate from the same frame counter, with fx offset by 10; frame
                // 300 gives 10.5 on fx and 0.5 on lightfx. The inside view and the lance lightning
                // pass overwrite these values later in the call.
                fx.Parameters["animation"].SetValue((float)frame / 600 + 10);
                lightfx.Parameters["animation"].SetValue((float)frame / 600);
                // When true, all layers are drawn during the background call. The foreground call
                // returns just below, and the front-layer block further down also runs when
                // isInBackground is true.
                bool spritebatchDrawn = fortresspercent > 0 || attack == Attack.SpawnEnemy || attack == Attack.Dying;
                // A finishing move at exactly 1, or any disintegration, forces this single-call
                // path too.
                if (finishingmovepercent == 1 || isdisintegrating)
                    spritebatchDrawn = true;
                if (!isInBackground && spritebatchDrawn)
                    return;
                // The inside view draws only in the background call and returns either way, so
                // none of the exterior layers below are drawn.
                if (isInside)
                {
                    if (isInBackground)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        // This batch has no camera matrix, so the whitepixel rectangle covers the
                        // whole screen in screen coordinates and blacks out everything behind the
                        // inside view.
                        spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), Color.Black);
                        spriteBatch.End();

                        // From here on the camera matrix applies, and positions are world
                        // coordinates taken from GetInsideRect.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        if (version > 0)
                        {
                            // For version > 0 the backdrop goes through fx with super at 0.5 and
                            // an animation clock taken from core.frame. Both values are
                            // overwritten again at the start of the next call.
                            fx.Parameters["super"].SetValue(0.5f);
                            fx.Parameters["animation"].SetValue((float)core.frame / 1000 + 10);
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        // The 512 by 516 source is offset by half its size (256, 258), so it is
                        // centred on the inside rectangle.
                        spriteBatch.Draw(tex[2], new Vector2(GetInsideRect().Center.X - 256, GetInsideRect().Center.Y - 258), new Rectangle(0, 0, 512, 516), Color.White);
                        if (version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                        }
                        spriteBatch.End();
                        // The batch is ended before this call and a new one is begun after it.
                        // Whatever core draws therefore lands between the backdrop and the glass
                        // layer drawn next.
                        core.DrawSpecial2(spriteBatch, texture, shottexture, cameramatrix, isInBackground);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        // Intact glass: the 132 by 345 region is shifted left by half its width
                        // (66) and up by about half its height plus 5.
                        if(!glassbroken)
                            spriteBatch.Draw(tex[2], new Vector2(GetInsideRect().Center.X - 66,GetInsideRect().Center.Y - 172 - 5), new Rectangle(190, 680, 132, 345), Color.White);
                        else 
                        {
                            Rectangle rectangle = GetInsideRect();
                            Vector2 drawpos = new Vector2(rectangle.Center.X, GetInsideRect().Center.Y);

                            // The fixed seed gives the 300 shards the same rectangles, drift and
                            // spin every frame, so the pieces move smoothly as glassbreakpercent
                            // changes instead of reshuffling. The values depend on the exact order
                            // of the r calls below, so reordering or adding a call changes every
                            // shard.
                            Random r = new Random(139);
                            for (int i = 0; i < 300; i++) 
                            {
                                Rectangle col = new Rectangle(190, 680, 132, 345);
                                // The shard's corner is picked inside the region with a 5-pixel
                                // margin, relative to the region's top-left. Width and height are
                                // capped at 20, then clipped so the shard stays inside the region.
                                Rectangle thisframe = new Rectangle(r.Next(0, col.Width - 5), r.Next(0, col.Height - 5),0,0);
                                thisframe.Width = r.Next(0, col.Width - thisframe.X);
                                if (thisframe.Width > 20)
                                    thisframe.Width = 20;
                                thisframe.Height = r.Next(0, col.Width - thisframe.X);
                                if (thisframe.Height > 20)
                                    thisframe.Height = 20;
                                if (thisframe.X + thisframe.Width > col.Width)
                                    thisframe.Width = col.Width - thisframe.X;
                                if (thisframe.Y + thisframe.Height > col.Height)
                                    thisframe.Height = col.Height - thisframe.Y;
                                // The coordinates are moved into atlas space only after clipping,
                                // by adding the region's own X and Y.
                                thisframe.X += col.X;
                                thisframe.Y += col.Y;
                                // Each shard breaks at its own rate: glassbreakpercent is scaled
                                // by a random factor between 1.2 and 2.2, lowered by 0.1 and
                                // clamped at 0. For glassbreakpercent 0.5 and a NextDouble of 0.5
                                // this gives 0.5 * 1.7 - 0.1 = 0.75. At glassbreakpercent 0 every
                                // shard gets 0.
                                float thisbreakpercent = glassbreakpercent * ((float)r.NextDouble() * 1 + 1.2f) - 0.1f;
                                if (thisbreakpercent < 0)
                                    thisbreakpercent = 0;
                                // Shards drift only to the right, by up to 150 pixels times their
                                // own break amount.
                                Vector2 pos = drawpos + new Vector2((float)r.NextDouble(), 0) * thisbreakpercent * 150;
                                // The origin is the region's centre, measured from the shard's own
                                // source corner, so drawing every shard at drawpos rebuilds the
                                // intact pane when nothing is broken. Rotation grows up to
                                // ±glassbreakpercent radians and horizontal scale shrinks as 1 -
                                // thisbreakpercent. Alpha is the sine of a random angle of up to
                                // 90 * glassbreakpercent radians.
                                DrawBasic(spriteBatch, tex[2], pos, thisframe, (float)(r.NextDouble() * 2 - 1) * glassbreakpercent, new Vector2((1 - thisbreakpercent), 1), new Color(1, 1, 1, (float)(Math.Sin((r.NextDouble() * glassbreakpercent * 90)))), SpriteEffects.None, new Vector2(col.X - thisframe.X + col.Width / 2, col.Y - thisframe.Y + col.Height / 2));
                            }
                        }
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                    }
                    return;
                }
                // color is the tint shared by most exterior pieces. While the enemy is controlled,
                // outside victory and finishing moves, its alpha runs from 0.5 to 1 as
                // GetControlledAlpha goes from 0 to 1. Disintegration or dying forces it back to
                // opaque white.
                Color color = Color.White;
                if (IsControlled() && attack != Attack.Victory && finishingmovepercent <= 0)
                    color = new Color(1, 1, 1, GetControlledAlpha() * 0.5f + 0.5f);
                if (isdisintegrating || attack == Attack.Dying)
                    color = Color.White;
                // The back layers are drawn in the background call. They are also drawn in the
                // foreground call while hixantpercent is above zero.
                if (isInBackground || hixantpercent > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    // Every batch below picks its shader with this same test, and the matching End
                    // calls repeat the test. isdisintegrating and version must therefore not
                    // change between a Begin and its End.
                    if (isdisintegrating || version > 0)
                    {
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    Vector2 offset = new Vector2(120, 175);
                    // rframes peaks at 200 when fortresspercent is 0.75 and falls off linearly on
                    // either side: 0 gives -100, 0.5 gives 100 and 1 gives 100.
                    int rframes = (int)((1 - Math.Abs(fortresspercent - 0.75f) * 2) * 200);
                    // Below 0.75 the back piece slides toward the full offset (120, 175), reached
                    // at exactly 0.75 through the factor fortresspercent * 4 / 3. Its source
                    // height is 455 - rframes, e.g. 555 at 0 and 355 at 0.5. Above 0.75, t =
                    // fortresspercent * 4 - 3 runs from 0 to 1 and lerps the offset from (200,
                    // 175) to (90, 350). In that case the piece is flipped vertically, scaled by
                    // 1.1, and its source start and origin are pushed down by rframes.
                    if (fortresspercent < 0.75f)
                    {
                        // An uncontrolled enemy draws this piece as a 40% black shadow. A
                        // controlled one uses color, or during a finishing move a black whose
                        // alpha falls from 1 to 0.4 as finishingmovepercent reaches 1.
                        Color opacity = (IsControlled()) ? color : new Color(0, 0, 0, 0.4f);
                        if (IsControlled() && finishingmovepercent > 0)
                            opacity = new Color(0, 0, 0, 1 - 0.6f * finishingmovepercent);
                        DrawBasic(spriteBatch, tex[0], position + GetLegPos(0) + new Vector2(-50, -320) + offset * (fortresspercent * 4 / 3) + gunoffset, new Rectangle(100, 570, 924, 455 - rframes), armrotationback, Vector2.One, opacity, SpriteEffects.None, new Vector2(668, 300));
                    }
                    else
                        DrawBasic(spriteBatch, tex[0], position + GetLegPos(0) + new Vector2(-50, -320) + Vector2.Lerp(new Vector2(200, offset.Y), new Vector2(90, offset.Y * 2), fortresspercent * 4 - 3) + gunoffset, new Rectangle(100, 570 + rframes, 924, 455), armrotationback + 0.2f, Vector2.One * 1.1f, new Color(1f, 1f, 1f, 1f), SpriteEffects.FlipVertically, new Vector2(668, 300 + rframes));
                    DrawBasic(spriteBatch, tex[0], position + GetLegPos(1) + new Vector2(0, 185), new Rectangle(682, 0, 329, 292), 0, Vector2.One, color);
                    // With an intact face the head is split across several batches, so the
                    // visioncolor glow can be drawn additively between the head and the piece laid
                    // over it. A broken face gets a single tex[1] piece instead.
                    if (!faceBroken)
                    {
                        if (isdisintegrating || version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                        }
                        else
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                        }
                        spriteBatch.End();

                        // This batch draws nothing. It only brackets the colour computation below
                        // and is ended before the head batch.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        Color visioncolor = Color.Red;
                        // flagnum 1 switches the base colour from red to yellow.
                        if (flagnum == 1)
                            visioncolor = Color.Yellow;
                        float visionpercent = 0;
                        // A charging laser ramps visionpercent up over 180 frames; laserchargetime
                        // 90 gives 0.5.
                        if (charginglaser)
                            visionpercent = (float)Math.Min((float)laserchargetime / 180, 1);
                        // The lerp amount is a sine pulse between 0 and 1 shifted by 2 *
                        // visionpercent - 1. At 0.5 it swings over the whole 0 to 1 range, near 0
                        // it sits mostly below zero, and at 1 it stays at 1 or above.
                        if (visionpercent > 0)
                            visioncolor = Color.Lerp(visioncolor, Color.White, (float)Math.Sin(frame * 0.5f) * 0.5f + 0.5f + visionpercent * 2 - 1);
                        if (Main.hixantpercent > 0)
                            visioncolor = Color.Lerp(visioncolor, Color.White, Main.hixantpercent);
                        // Until the flag is fully deployed, the glow's alpha follows
                        // flagdeploypercent, clamped to 0..1 and scaled to 0..255.
                        if (flagdeploypercent != 1)
                            visioncolor.A = (byte)(MathHelper.Clamp(flagdeploypercent, 0, 1) * 255);
                        // A nonzero fortresspercent overrides everything above. Up to 0.5 the
                        // colour goes from red to white, and above 0.5 from white to transparent.
                        // The glow's spread then uses fortresspercent as visionpercent.
                        if (fortresspercent > 0)
                        {
                            if (fortresspercent > 0.5f)
                                visioncolor = Color.Lerp(Color.White, Color.TransparentWhite, fortresspercent * 2 - 1);
                            else
                                visioncolor = Color.Lerp(Color.Red, Color.White, fortresspercent * 2);
                            visionpercent = fortresspercent;
                        }
                        // The head piece is drawn with disintegrationoffset 0.7. Only the fx
                        // branch sets it back to 0 afterwards.
                        fx.Parameters["disintegrationoffset"].SetValue(0.7f);
                        spriteBatch.End();
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        if (isdisintegrating || version > 0)
                        {
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                        }
                        // Uncontrolled enemies use GetDefaultColor for the head instead of the
                        // shared tint.
                        DrawBasic(spriteBatch, tex[0], position + GetLegPos(0) + new Vector2(0, -350), new Rectangle(0, 0, 336, 497), 0, Vector2.One, (IsControlled()) ? color : GetDefaultColor());
                        if (isdisintegrating || version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                            fx.Parameters["disintegrationoffset"].SetValue(0);
                        }
                        else
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                        }
                        spriteBatch.End();
                        if (!isdisintegrating)
                        {
                            // version > 0 reads the glow from tex[1] instead of tex[0], from a
                            // region 220 pixels higher and 50 taller.
                            int glowVersion = 0;
                            Rectangle glowrect = new Rectangle(0, 739, 100, 137);
                            if(version > 0)
                            {
                                glowVersion = 1;
                                glowrect.Y -= 220;
                                glowrect.Height += 50;
                            }
                            // In this additive batch the copies brighten what lies behind them
                            // instead of covering it.
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            
                            // The start value (frame / 5) % 0.3 cycles through 0..0.3, and
                            // stepping by 0.3 up to 1 gives three or four copies: frame 7 gives
                            // 0.2, 0.5, 0.8, and frame 0 gives 0, 0.3, 0.6, 0.9. Each copy grows
                            // by i * 0.3 * (1 + visionpercent), shifts right by i * 20 *
                            // visionpercent and fades as 1 - i, so the rings appear to expand over
                            // time.
                            for (float i = (frame / 5f) % 0.3f; i <= 1; i += 0.3f)
                                DrawBasic(spriteBatch, tex[glowVersion], position + GetLegPos(0) + new Vector2(-120 + i * 20 * visionpercent, -400), glowrect, 0, Vector2.One * (1 + i * 0.3f * (1 + visionpercent)), new Color(visioncolor, (byte)((1 - i) * visioncolor.A)), SpriteEffects.None, new Vector2(50, 68));
                            spriteBatch.End();
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            // The solid glow on top is faded by 1 - hixantpercent; the additive
                            // copies above are not.
                            visioncolor.A = (byte)(visioncolor.A * (1 - hixantpercent));
                            DrawBasic(spriteBatch, tex[glowVersion], position + GetLegPos(0) + new Vector2(-120, -400), glowrect, 0, Vector2.One, visioncolor, SpriteEffects.None, new Vector2(50, 68));
                            spriteBatch.End();
                        }
                        
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        if (isdisintegrating || version > 0)
                        {
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                        }
                        // Like the glow, the piece overlapping the glow is skipped while
                        // disintegrating.
                        if (!isdisintegrating)
                            DrawBasic(spriteBatch, tex[0], position + GetLegPos(0) + new Vector2(-89, -396), new Rectangle(0, 877, 98, 147), 0, Vector2.One, (IsControlled()) ? color : GetDefaultColor());
                    }
                    else
                    {
                        DrawBasic(spriteBatch, tex[1], position + GetLegPos(0) + new Vector2(-91, -350), new Rectangle(0, 0, 154, 497), 0, Vector2.One, color);
                    }
                    // This piece rises by up to 95 and shifts left by 2 as fortresspercent reaches
                    // 1. It lifts a further 80 pixels per unit of jumpcharge.
                    DrawBasic(spriteBatch, tex[0], position + GetLegPos(0) + new Vector2(-2, -95) * fortresspercent + new Vector2(0, -80 * jumpcharge), new Rectangle(684, 304, 327, 258), 0, Vector2.One, color);
                    if (isdisintegrating || version > 0)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                        spriteBatch.End();
                        // The piece at GetLegPos(-1) is drawn black through fx with its own offset
                        // of 0.5 and hixantpercent -2. Afterwards hixantpercent goes back to
                        // Main.hixantpercent, except while disintegrating, when -2 is kept.
                        fx.Parameters["disintegrationoffset"].SetValue(0.5f);
                        fx.Parameters["hixantpercent"].SetValue(-2);
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                        DrawBasic(spriteBatch, tex[0], position + GetLegPos(-1) + new Vector2(0, 221), new Rectangle(41, 125, 250, 208), 0, Vector2.One, Color.Black);
                        if (isdisintegrating)
                        {
                            fx.Parameters["hixantpercent"].SetValue(-2);
                        }
                        else
                        {
                            fx.Parameters["hixantpercent"].SetValue(Main.hixantpercent);
                        }
                    }
                    else
                    {
                        DrawBasic(spriteBatch, Main.whitepixel, position + GetLegPos(-1) + new Vector2(0, 221), new Rectangle(0, 0, 250, 208), 0, Vector2.One, Color.TransparentBlack);
                    }
                    if (isdisintegrating || version > 0)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                    }
                    else
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                    spriteBatch.End();
                    // While gatepercent is positive, the same GetLegPos(-1) area gets an additive
                    // tubeEffect fill and is then darkened by subtraction.
                    if (gatepercent > 0)
                    {
                        tubeEffect.Parameters["colorswap"].SetValue(new Vector3(1, 0, 1));
                        tubeEffect.Parameters["yoffset"].SetValue(1);
                        tubeEffect.Parameters["scroll"].SetValue(frame / 10f);
                        // Slots 1 and 2 hold Main.transition and Main.clouds for this batch only;
                        // both are set to null afterwards.
                        device.Textures[1] = Main.transition;
                        device.Textures[2] = Main.clouds;
                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        tubeEffect.Begin();
                        tubeEffect.CurrentTechnique.Passes[0].Begin();
                        // Sampler 0 is switched to wrap addressing in both directions before the
                        // cloudstwirl draw.
                        Main.device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                        Main.device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                        // Half scale turns the 500 by 412 source into a 250 by 206 area over the
                        // GetLegPos(-1) rectangle.
                        DrawBasic(spriteBatch, Main.cloudstwirl, position + GetLegPos(-1) + new Vector2(0, 224), new Rectangle(344, 352, 500, 412), 0, Vector2.One / 2, Color.White);
                        tubeEffect.CurrentTechnique.Passes[0].End();
                        tubeEffect.End();
                        spriteBatch.End();
                        device.Textures[1] = null;
                        device.Textures[2] = null;

                        spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        // With the Additive sprite mode and ReverseSubtract, the whitepixel's
                        // colour is subtracted from what is already drawn. gatepercent 0.25
                        // removes 0.75 from each channel, and gatepercent 1 subtracts black, which
                        // removes nothing. The blend function goes back to Add right after the
                        // batch, so later additive batches add again.
                        device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                        DrawBasic(spriteBatch, Main.whitepixel, position + GetLegPos(-1) + new Vector2(0, 221), new Rectangle(0, 0, 250, 208), 0, Vector2.One, new Color(1 - gatepercent, 1 - gatepercent, 1 - gatepercent));
                        spriteBatch.End();
                        device.RenderState.BlendFunction = BlendFunction.Add;
                    }
                }
                // Front layers: drawn in the foreground call, or in the background call when
                // spritebatchDrawn has already made the foreground call return early.
                if (!isInBackground || spritebatchDrawn)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    if (isdisintegrating || version > 0)
                    {
                        fx.Begin();
                        fx.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                    }
                    if (faceBroken)
                    {
                        DrawBasic(spriteBatch, tex[1], position + GetLegPos(0) + new Vector2(15, -350), new Rectangle(165, 0, 336, 497), 0, Vector2.One, color);
                    }
                    // The GetLegPos(-1) fill is drawn here only in the plain case: no gate, not
                    // disintegrating and version 0. Otherwise the fx path restarts its batch with
                    // disintegrationoffset 0.2 for the leg pieces, while the enemyEffect path
                    // carries on in the same batch.
                    if (gatepercent == 0 && !isdisintegrating && version == 0)
                        DrawBasic(spriteBatch, Main.whitepixel, position + GetLegPos(-1) + new Vector2(0, 221), new Rectangle(0, 0, 250, 208), 0, Vector2.One, (IsControlled()) ? new Color(1 - color.A / 255f, 1 - color.A / 255f, 1 - color.A / 255f, 0) : Color.TransparentBlack);
                    else
                    {
                        if (isdisintegrating || version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                            spriteBatch.End();
                            fx.Parameters["disintegrationoffset"].SetValue(0.2f);
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                    }
                    // As gatepercent grows, the lower leg piece is cropped from the top by
                    // legframes = 208 * gatepercent. For gatepercent 0.5 that is 104, so the
                    // source starts at 456 with height 104 and the draw moves up by 52.
                    int legframes = (int)(208 * gatepercent);
                    DrawBasic(spriteBatch, tex[0], position + GetLegPos(-1) + new Vector2(0, 226 - legframes / 2), new Rectangle(344, 352 + legframes, 327, 208 - legframes), 0, Vector2.One, color);
                    DrawBasic(spriteBatch, tex[0], position + GetLegPos(-1) + new Vector2(0, 160), new Rectangle(343, 0, 329, 349), 0, Vector2.One, color);
                    if (isdisintegrating || version > 0)
                    {
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                    }
                    else
                    {
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                    }
                    spriteBatch.End();
                    Color lightcolor;
                    // While spearrotation is below 1 and Main.hixantpercent is 0, the spear layers
                    // fade with |spearrotation|, so -1 is opaque just like 1. Otherwise they use
                    // color.
                    if (spearrotation < 1 && Main.hixantpercent == 0)
                        lightcolor = new Color(1, 1, 1, (float)Math.Abs(spearrotation));
                    else
                        lightcolor = color;
                    // The tex[3] piece at GetLegPos(2) is skipped only at exactly ±1; for any
                    // value in between it is drawn beneath the spear layers.
                    if (Math.Abs(spearrotation) != 1)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        if (isdisintegrating || version > 0)
                        {
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            enemyEffect.Begin();
                            enemyEffect.CurrentTechnique.Passes[0].Begin();
                        }
                        DrawBasic(spriteBatch, tex[3], position + GetLegPos(2) + new Vector2(190, -340), new Rectangle(535, 1, 489, 671), armrotationfront, Vector2.One, color, SpriteEffects.None, new Vector2(320, 250));
                        if (isdisintegrating || version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                        }
                        else
                        {
                            enemyEffect.CurrentTechnique.Passes[0].End();
                            enemyEffect.End();
                        }
                        spriteBatch.End();
                    }
                    // shake adds lancelightningpercent * 10 along a jitter angle for version > 0
                    // outside finishing moves. It also adds 10 * lanceshake along an angle that
                    // advances by 1.8 every two frames, because the ulong sum is halved by integer
                    // division before the float multiply.
                    Vector2 shake = Vector2.Zero;
                    if (version > 0 && lancelightningpercent > 0f && finishingmovepercent == 0)
                        shake = AngleToVector(frame * 123) * lancelightningpercent * 10;
                    shake += AngleToVector(((totalframes + (ulong)freezeframes) / 2) * 1.8f) * 10 * lanceshake;
                    // Slots 1 and 2 get Main.cloudstwirl and tex[3] for the spear batches. All
                    // three slots are cleared once those batches are done.
                    device.Textures[1] = Main.cloudstwirl;
                    device.Textures[2] = tex[3];
                    if (!isdisintegrating)
                        device.Textures[3] = Main.clouds;
                    fx.Parameters["disintegrationoffset"].SetValue(0.1f);
                    if (!isdisintegrating)
                    {
                        // The transparency of color is added to hixantpercent on both shaders; a
                        // color alpha of 191 adds about 0.25.
                        fx.Parameters["hixantpercent"].SetValue(Main.hixantpercent + (1 - color.A/ 255f));
                        lightfx.Parameters["hixantpercent"].SetValue(Main.hixantpercent + (1 - color.A/ 255f));
                    }
                    // teleportpercent is 0 at spearrotation ±1 and rises to 1 at spearrotation 0.
                    fx.Parameters["teleportpercent"].SetValue(1 - (float)Math.Abs(spearrotation));
                    lightfx.Parameters["lightningpercent"].SetValue(0);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    fx.Begin();
                    fx.CurrentTechnique.Passes[0].Begin();
                    // Positive spearrotation draws the spear unflipped and offset by shake. Both
                    // pieces share position and armrotationfront but use different origins.
                    if (spearrotation > 0f)
                    {
                        DrawBasic(spriteBatch, tex[1], position + GetLegPos(2) + new Vector2(190, -340) + shake, new Rectangle(535, 1, 489, 671), armrotationfront, Vector2.One, lightcolor, SpriteEffects.None, new Vector2(320, 250));
                        // The batch is closed between the two pieces, and the parameter changes
                        // are made while no batch is open. During disintegration fx gets a 1.5
                        // multiplier and offset 0; otherwise lightfx receives
                        // lancelightningpercent for the lightning passes below.
                        if (lancelightningpercent > 0 || isdisintegrating || version > 0)
                        {
                            fx.CurrentTechnique.Passes[0].End();
                            fx.End();
                            spriteBatch.End();
                            if (!isdisintegrating)
                            {
                                lightfx.Parameters["lightningpercent"].SetValue(lancelightningpercent);
                            }
                            else
                            {
                                fx.Parameters["disintegrationmult"].SetValue(1.5f);
                                fx.Parameters["disintegrationoffset"].SetValue(0);
                            }
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            fx.Begin();
                            fx.CurrentTechnique.Passes[0].Begin();
                        }
                        DrawBasic(spriteBatch, tex[1], position + GetLegPos(2) + new Vector2(190, -340) + shake, new Rectangle(0, 706, 1024, 318), armrotationfront, Vector2.One, lightcolor, SpriteEffects.None, new Vector2(1255, -95));
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                        spriteBatch.End();
                        if (lancelightningpercent > 0)
                        {
                            // For version > 0 a first lightfx pass subtracts from the scene with
                            // ReverseSubtract. Then lightfx's animation is nudged by 0.2, so the
                            // additive pass that follows is out of step with it. That value is
                            // reset at the start of the next call.
                            if (version > 0)
                            {
                                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                                device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                                lightfx.Begin();
                                lightfx.CurrentTechnique.Passes[0].Begin();
                                DrawBasic(spriteBatch, tex[1], position + GetLegPos(2) + new Vector2(190, -340) + shake, new Rectangle(0, 706, 1024, 318), armrotationfront, Vector2.One, lightcolor, SpriteEffects.None, new Vector2(1255, -95));
                                lightfx.CurrentTechnique.Passes[0].End();
                                lightfx.End();
                                spriteBatch.End();
                                lightfx.Parameters["animation"].SetValue((float)frame / 600 + 0.2f);
                                device.RenderState.BlendFunction = BlendFunction.Add;
                            }
                            // The additive lightfx pass runs for every version whenever
                            // lancelightningpercent is positive.
                            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                            lightfx.Begin();
                            lightfx.CurrentTechnique.Passes[0].Begin();
                            DrawBasic(spriteBatch, tex[1], position + GetLegPos(2) + new Vector2(190, -340) + shake, new Rectangle(0, 706, 1024, 318), armrotationfront, Vector2.One, lightcolor, SpriteEffects.None, new Vector2(1255, -95));
                            lightfx.CurrentTechnique.Passes[0].End();
                            lightfx.End();
                            spriteBatch.End();
                        }
                    }
                    else if (spearrotation < 0f)
                    {
                        // Negative spearrotation uses a different tex[3] region and draws the
                        // tex[1] piece flipped horizontally with its own origin, with no shake and
                        // no lightning passes.
                        DrawBasic(spriteBatch, tex[3], position + GetLegPos(2) + new Vector2(190, -340), new Rectangle(0, 1, 516, 671), armrotationfront, Vector2.One, lightcolor, SpriteEffects.None, new Vector2(195, 250));
                        DrawBasic(spriteBatch, tex[1], position + GetLegPos(2) + new Vector2(190, -340), new Rectangle(0, 706, 1024, 318), armrotationfront, Vector2.One, lightcolor, SpriteEffects.FlipHorizontally, new Vector2(-235, -95));
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                        spriteBatch.End();
                    }
                    else
                    {
                        // At exactly 0 nothing is drawn; the open fx pass and batch are only
                        // closed.
                        fx.CurrentTechnique.Passes[0].End();
                        fx.End();
                        spriteBatch.End();
                    }

                    // After the spear, fx goes back to a multiplier of 1 and offset and teleport
                    // of 0, and slots 1 to 3 are emptied. effect3d then receives the same
                    // hixantpercent-plus-transparency sum that the spear shaders used.
                    fx.Parameters["disintegrationmult"].SetValue(1);
                    fx.Parameters["disintegrationoffset"].SetValue(0);
                    fx.Parameters["teleportpercent"].SetValue(0);
                    device.Textures[1] = null;
                    device.Textures[2] = null;
                    device.Textures[3] = null;
                    effect3d.Parameters["hixantPercent"].SetValue(Main.hixantpercent + (1 - color.A/ 255f));
                    // The particles of the first three flags entries are drawn through effect3d,
                    // so flags must hold at least three elements. They are skipped while
                    // disintegrating.
                    if (!isdisintegrating)
                    {
                        flags[0].particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                        flags[1].particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                        flags[2].particle.Draw(effect3d, cameramatrix, spriteBatch, Vector2.Zero);
                    }
                }
            }
        }
    }
}
