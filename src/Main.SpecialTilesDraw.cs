/*
 * Draws every special terrain object in specialobjects for one frame, in a fixed series of
 * sprite-batch passes that each open and close their own batch. Type 0 blocks come first: a Noise
 * shadow pass, a fill pass that also refreshes each block's draw flag and collects lock-released
 * blocks, then a border and corner pass. After that come the collapsing lock outlines, ropes (type
 * 1), vines drawn as textured triangles through effect3d, and type 4 platforms, whose plain rungs
 * become a second triangle list. Editor link lines and spikes are drawn last. Texture regions,
 * tints and blend modes are chosen from bg.fgtype, bg.fgtypecolor and bg.backgroundType, and every
 * Shadow section that switches the device blend function to ReverseSubtract sets it back to Add
 * afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Collections.Generic;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Begins and ends its own SpriteBatch passes, so it has to be called while spriteBatch is
        /// not inside a Begin; XNA throws if Begin is called twice without End. Every draw adds
        /// camera to world X and leaves Y unchanged, with the rest of the view transform carried by
        /// cameramatrix.
        /// </summary>
        public void DrawSpecialTiles()
        {
            // This returns before anything is drawn, including decorations and the final
            // DrawSpikes call.
            if (CutsceneMaster is Orzinav)
                return;
            // When DecorationsOnTop() is false, decorations are drawn here, before any block, so
            // the blocks cover them.
            if (!DecorationsOnTop())
            {
                DrawDecorations();
            }
            // Builds the culling rectangle in the same space as specialobjects[i].rect. Its X is
            // -camera because drawing adds camera to world X, and its size is the screen divided
            // by zoom. For example, a 1280x720 screen at camerazoom 2 gives a 640x360 rectangle.
            Rectangle screenRect = new Rectangle(-camera, cameray, (int)(screenwidth / camerazoom), (int)(screenheight / camerazoom));
            // Collects indices of blocks whose lock enemy has gone or is no longer a metal target.
            // The list is filled during the fill pass and read by the outline pass further down.
            // It is passed to DrawPortals while still empty.
            List<int> unlockedblocks = new List<int>();
            DrawPortals(unlockedblocks, false);
            // Only Shadow backgrounds reset the device blend function here, before any batch of
            // this method begins.
            if (bg.backgroundType == BackgroundType.Shadow) device.RenderState.BlendFunction = BlendFunction.Add;
            // Noise foreground only: lays a flat alpha-blended base under each block before the
            // additive fill pass. Purple at half alpha marks crystals and 30% black marks the
            // rest. It reads the draw flag as it stood before the fill pass of this call updates
            // it.
            if (bg.fgtype == ForegroundType.Noise)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = 0; i < specialobjects.Count(); i++)
                {
                    // groundtexnum >= 0 gates every block draw in this method. When it is
                    // negative, no block is painted, but the fill pass still refreshes draw.
                    if (specialobjects[i].type == 0 && specialobjects[i].draw && bg.groundtexnum >= 0)
                    {
                        // This pass tests the block's own hardmodeonly flag. The editor override
                        // used by the later passes is not applied here.
                        if (!specialobjects[i].hardmodeonly || hardmode)
                        {
                            Rectangle rect = specialobjects[i].rect;
                            // Only X is shifted by camera. The rectangle's Y stays in world space,
                            // as it does throughout the method.
                            rect.X += camera;
                            if (specialobjects[i].crystalid > 0)
                                spriteBatch.Draw(whitepixel, rect, new Color(0.5f, 0f, 0.5f, 0.5f));
                            else
                                spriteBatch.Draw(whitepixel, rect, new Color(0f, 0f, 0f, 0.3f));
                        }
                    }
                }
                // The Noise base pass ends here, so the fill pass can begin with a different blend
                // mode.
                spriteBatch.End();
            }
            // The fill pass alpha-blends on Shadow backgrounds and draws additively on all others.
            if (bg.backgroundType == BackgroundType.Shadow)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }
            // Fill pass: for each type 0 block it records lock release, refreshes draw against
            // screenRect, and tiles the block interior up to its growth fraction.
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                // Inside the database view this whole body is skipped, so draw is not refreshed
                // and nothing is added to unlockedblocks.
                if (specialobjects[i].type == 0 && !inDatabase)
                {
                    if (specialobjects[i].lockenemy != null)
                    {
                        // A block joins unlockedblocks while its lock enemy is deleted, queued for
                        // immediate deletion, or no longer a metal target. Each index is visited
                        // once per call, so it appears at most once in the list.
                        if (specialobjects[i].lockenemy.delete || specialobjects[i].lockenemy.deleteimmediately || !specialobjects[i].lockenemy.isMetalTarget)
                        {
                            unlockedblocks.Add(i);
                        }
                    }
                    // This is the only place in the method where draw is computed for blocks. The
                    // border pass and the next call's Noise base pass rely on it.
                    specialobjects[i].draw = specialobjects[i].rect.Intersects(screenRect);
                    if (specialobjects[i].draw && bg.groundtexnum >= 0)
                    {
                        bool hardmodeonly = specialobjects[i].hardmodeonly;
                        // In edit mode, hard-mode-only status comes from the lock queue's current
                        // portal instead of the block. It is false when there is no queue or no
                        // current portal.
                        if (editmode)
                        {
                            hardmodeonly = specialobjects[i].lockenemyqueue != null && specialobjects[i].lockenemyqueue.currentportal != null &&
                                specialobjects[i].lockenemyqueue.currentportal.hardmodeonly;
                        }
                        if (!hardmodeonly || hardmode)
                        {
                            // coloffset advances with totalframes / 3 and wraps below 2048. For
                            // example, totalframes 7000 gives 2333 % 2048 = 285.
                            int coloffset = (int)(totalframes / 3 % 2048);
                            // noisex and noisey give a time-varying source offset in 0..63 that
                            // jitters the texture sample. With coloffset 285, noisex = 8550 % 64 =
                            // 38 and noisey = 14250 % 64 = 42.
                            int noisex = coloffset * 30 % 64;
                            int noisey = coloffset * 50 % 64;
                            Rectangle rect = specialobjects[i].GetRect();
                            rect.X += camera;
                            // The fill grows from the top-left corner in proportion to animation2.
                            // For a 128x64 block at X 0 with animation2 0.5, regionright is 64 and
                            // regionbottom is 32, so only the top-left quarter is tiled.
                            float regionright = MathHelper.Lerp(rect.Left, rect.Right, specialobjects[i].animation2);
                            float regionbottom = MathHelper.Lerp(rect.Top, rect.Bottom, specialobjects[i].animation2);
                            // Plain Circuit blocks ignore animation2 and always fill completely.
                            if (bg.fgtype == ForegroundType.Circuit && specialobjects[i].crystalid == 0)
                            {
                                regionright = rect.Right;
                                regionbottom = rect.Bottom;
                            }
                            // Noise crystals outside Shadow get a stained-glass fill and a glow
                            // frame. Wrap addressing on sampler 0 lets the oversized source
                            // rectangles repeat the texture instead of clamping.
                            if (bg.fgtype == ForegroundType.Noise && specialobjects[i].crystalid > 0 && bg.backgroundType != BackgroundType.Shadow)
                            {
                                device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                                device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                                // The source rectangle is 8 times wider and 4 times taller than
                                // the destination, so the glass pattern is minified. The fill is
                                // green when the block has a lock queue or lock enemy, and purple
                                // otherwise.
                                if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                    spriteBatch.Draw(stainedglass, rect, new Rectangle(noisex * 46, noisey * 32, rect.Width * 8, rect.Height * 4), new Color(0, 255, 0, 200));
                                else
                                    spriteBatch.Draw(stainedglass, rect, new Rectangle(noisex * 46, noisey * 32, rect.Width * 8, rect.Height * 4), new Color(200, 100, 255, 255));
                                Color glowcolor = new Color(0, 128, 255, 255);
                                int glowwidth = 16;
                                // Inflate grows both sides, so glowrect is 4 pixels larger on
                                // every edge. A 64x64 rect at (0,0) becomes 72x72 at (-4,-4).
                                Rectangle glowrect = rect;
                                glowrect.Inflate(4, 4);
                                // Each of the four helpers receives glowrect and glowwidth 16.
                                // Every strip is drawn with the same blue glowcolor.
                                spriteBatch.Draw(stainedglass, RectLeft(glowrect, glowwidth), new Rectangle(noisex, noisey, glowwidth * 4, rect.Height * 4), glowcolor);
                                spriteBatch.Draw(stainedglass, RectRight(glowrect, glowwidth), new Rectangle(noisex, noisey, glowwidth * 4, rect.Height * 4), glowcolor);
                                spriteBatch.Draw(stainedglass, RectTop(glowrect, glowwidth), new Rectangle(noisex, noisey, rect.Width * 4, glowwidth * 4), glowcolor);
                                spriteBatch.Draw(stainedglass, RectBottom(glowrect, glowwidth), new Rectangle(noisex, noisey, rect.Width * 4, glowwidth * 4), glowcolor);
                            }
                            // Tile size for the fill loops. Plain Noise blocks without a lock use
                            // 32-pixel tiles; all other blocks use 64.
                            int res = 64;
                            if (bg.fgtype == ForegroundType.Noise && specialobjects[i].crystalid == 0 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                            {
                                res = 32;
                            }
                            // Tiles from the rect's top-left corner up to the growth edges. The
                            // last column and row are narrowed, not stretched, because the source
                            // rectangle uses the same w and h. For example, with Left 0,
                            // regionright 100 and res 64, the tiles are 64 and 36 wide.
                            for (int x = rect.Left; x < regionright; x += res)
                            {
                                for (int y = rect.Top; y < regionbottom; y += res)
                                {
                                    // The clamp keeps w and h in 0..res, so a fractional edge
                                    // never produces a negative size.
                                    int w = (int)MathHelper.Clamp(regionright - x, 0f, res);
                                    int h = (int)MathHelper.Clamp(regionbottom - y, 0f, res);
                                    // Shadow fills stack up to three layers per tile. Noise
                                    // texture comes first (green when locked), then a purple or
                                    // grey wash, then a noisebig overlay for locked blocks whose
                                    // red and blue channels come from brickheight.
                                    if (bg.backgroundType == BackgroundType.Shadow)
                                    {
                                        if (bg.fgtype == ForegroundType.Noise)
                                        {
                                            if ((specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null) && specialobjects[i].crystalid == 0)
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(0, 255, 0, 200));
                                            else
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(255, 255, 255, 200));
                                        }
                                        if (specialobjects[i].crystalid > 0)
                                            spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(180, 80, 200, 150));
                                        else
                                            spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(90, 90, 90, 150));
                                        if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                            spriteBatch.Draw(noisebig, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color((byte)brickheight, 160, (byte)brickheight, 100));
                                    }
                                    else if (specialobjects[i].crystalid <= 0)
                                    {
                                        // Circuit fills fade in with animation1 as alpha: green
                                        // for locked blocks, white for the rest.
                                        if (bg.fgtype == ForegroundType.Circuit)
                                        {
                                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(0f, 1f, 0f, specialobjects[i].animation1));
                                            else
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(1f, 1f, 1f, specialobjects[i].animation1));
                                        }
                                        else if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                        {
                                            spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(0, 255, 0, 200));
                                        }
                                        else if (bg.fgtype == ForegroundType.Noise && bg.fgtypecolor == 1)
                                        {
                                            // Noise with fgtypecolor 1 gives each tile a hue from
                                            // its position and time. With x 64, y 128, camera 0
                                            // and totalframes 300, hue is 192/640 + 1 = 1.3.
                                            float hue = (x + y - camera) / 640f + totalframes / 300f;
                                            if (gamemode != GameMode.Mission)
                                            {
                                                // Outside Mission mode, the hue uses the camera
                                                // scroll fraction and the tile's X within the block,
                                                // not its screen X.
                                                float scroll = (float)camera / screenwidth;
                                                hue = (scroll * 4f + y + (x - rect.Left)) / 640f + totalframes / 300f;
                                            }
                                            // The + 4096 keeps the modulo operand positive for
                                            // world X down to about -4096. For example, noisex 38
                                            // and world X -100 give 4034 % 64 = 2.
                                            spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle((noisex + x - camera + 4096) % 64, 32 + (noisey + y) % 64, w, h), HSV(hue, 1f, 1f, 1f));
                                        }
                                        else
                                        {
                                            spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new Rectangle(noisex, 32 + noisey, w, h), new Color(255, 255, 255, 200));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Ends the fill pass, so the border pass can choose its own blend mode.
            spriteBatch.End();
            // The border pass is additive only for Noise foregrounds and alpha-blended for
            // everything else. Its selection is keyed on fgtype, whereas the fill pass was keyed
            // on backgroundType.
            if (bg.fgtype == ForegroundType.Noise)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
            }
            // Border pass: each visible type 0 block gets a hard-mode placeholder, or its tile
            // layer, outline strips and corner pieces.
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                // Uses the draw flag set in the fill pass of this same call.
                if (specialobjects[i].type == 0 && specialobjects[i].draw && bg.groundtexnum >= 0 && !inDatabase)
                {
                    bool hardmodeonly = specialobjects[i].hardmodeonly;
                    if (editmode)
                    {
                        hardmodeonly = specialobjects[i].lockenemyqueue != null && specialobjects[i].lockenemyqueue.currentportal != null &&
                            specialobjects[i].lockenemyqueue.currentportal.hardmodeonly;
                    }
                    // Outside hard mode, a hard-mode-only block is drawn only as two nested
                    // outlines: 1 pixel white and 2 pixel grey. Their alpha is 64, or 200 in edit
                    // mode.
                    if (hardmodeonly && !hardmode)
                    {
                        byte brightness = 64;
                        if (editmode)
                            brightness = 200;
                        // DrawBorder takes the block centre and a size reduced by 2, and by 4 for
                        // the grey one, so the two outlines nest.
                        DrawBorder(spriteBatch, whitepixel, new Color(255, 255, 255, brightness), 1, specialobjects[i].rect.Center.X + camera,
                                specialobjects[i].rect.Center.Y, specialobjects[i].rect.Width - 2, specialobjects[i].rect.Height - 2);
                        DrawBorder(spriteBatch, whitepixel, new Color(128, 128, 128, brightness), 2, specialobjects[i].rect.Center.X + camera,
                                specialobjects[i].rect.Center.Y, specialobjects[i].rect.Width - 4, specialobjects[i].rect.Height - 4);
                        // The editor also draws a gradient halo along the inner side of each edge
                        // and a label.
                        if (editmode)
                        {
                            Rectangle rect = specialobjects[i].rect;
                            rect.X += camera;
                            int thickness = 7;
                            Color c = new Color(128, 128, 128, 255);
                            //halo
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.X, rect.Y, rect.Width, thickness), c);
                            // Rotating the strip by pi about its top-left origin placed at the
                            // bottom-right corner makes it run leftward and upward, covering the
                            // inner bottom edge. The pi/2 and 3pi/2 draws cover the right and left
                            // edges the same way.
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Right, rect.Bottom, rect.Width, thickness), null, c, (float)Math.PI, Vector2.Zero, SpriteEffects.None, 0);
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Right, rect.Top, rect.Height, thickness), null, c, (float)Math.PI / 2, Vector2.Zero, SpriteEffects.None, 0);
                            spriteBatch.Draw(gradienttrans, new Rectangle(rect.Left, rect.Bottom, rect.Height, thickness), null, c, (float)Math.PI * 3 / 2, Vector2.Zero, SpriteEffects.None, 0);

                            // Draws "HARD" when it fits the block width at size 32; otherwise only
                            // "H" is drawn.
                            if (Font.GetStringWidth("HARD", 32) > rect.Width)
                                font.DrawStringOneFrame("H", new Vector2(rect.X, rect.Y), Color.Lerp(c, Color.White, 0.5f), 32, 20);
                            else
                                font.DrawStringOneFrame("HARD", new Vector2(rect.X, rect.Y), Color.Lerp(c, Color.White, 0.5f), 32, 20);
                        }
                    }
                    else
                    {

                        // Normal drawing for blocks that are not hidden by hard mode.
                        Rectangle rect = specialobjects[i].GetRect();
                        rect.X += camera;
                        // colorblend starts white. The branches below move it toward palette tints
                        // by |terrainfadepercent|, so a negative fade tints just as strongly as a
                        // positive one.
                        Color colorblend = new Color(1f, 1f, 1f, 1f);
                        // Brick tints. fgtypecolor 1 and 3 tint only unlocked blocks, while 2 also
                        // darkens locked ones.
                        if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0)
                        {
                            if (bg.fgtypecolor == 1 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                            {
                                colorblend = Color.Lerp(colorblend, new Color(1f, 1f, 0.6f, 1f), Math.Abs(terrainfadepercent));
                            }
                            else if (bg.fgtypecolor == 2)
                            {
                                colorblend = Color.Lerp(colorblend, new Color(0.3f, 0.3f, 0.3f, 1f), Math.Abs(terrainfadepercent));
                            }
                            else if (bg.fgtypecolor == 3 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                            {
                                colorblend = Color.Lerp(colorblend, new Color(173, 144, 75, 255), Math.Abs(terrainfadepercent));
                            }
                        }
                        // Normal foreground with fgtypecolor 2 tints unlocked, non-crystal blocks
                        // pale blue.
                        if (bg.fgtype == ForegroundType.Normal && specialobjects[i].crystalid == 0 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null && bg.fgtypecolor == 2)
                        {
                            colorblend = Color.Lerp(colorblend, new Color(0.8f, 0.9f, 1f, 1f), Math.Abs(terrainfadepercent));
                        }
                        // Crystals keep their tint but take animation1 as alpha, so they fade in
                        // as animation1 rises.
                        if (specialobjects[i].crystalid > 0)
                            colorblend.A = (byte)(specialobjects[i].animation1 * 255);
                        else if (bg.fgtype == ForegroundType.Circuit)
                        {
                            // Circuit blocks replace colorblend entirely. Green is full, red and
                            // blue follow animation1, and alpha is animation1 * 3, so animation1
                            // 0.5 gives (0.5, 1, 0.5) with alpha 1.5 before packing.
                            colorblend = new Color(specialobjects[i].animation1 * 1f, 1f, specialobjects[i].animation1 * 1f, specialobjects[i].animation1 * 3);
                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                            {
                                // Halving the red and blue bytes of a locked Circuit block shifts
                                // it toward green; 128 becomes 64.
                                colorblend.R /= 2; colorblend.B /= 2;
                            }
                        }

                        // perc is the growth fraction for the tile layer. It is animation2 by
                        // default, animation1 for Brick blocks, and 1 for Circuit blocks, which
                        // are always full.
                        float perc = specialobjects[i].animation2;
                        if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0)
                        {
                            perc = specialobjects[i].animation1;
                        }
                        if (bg.fgtype == ForegroundType.Circuit && specialobjects[i].crystalid == 0)
                        {
                            perc = 1f;
                        }
                        float regionright = MathHelper.Lerp(rect.Left, rect.Right, perc);
                        float regionbottom = MathHelper.Lerp(rect.Top, rect.Bottom, perc);

                        // Cave foregrounds stop the tiles 2 pixels short on the right and bottom.
                        if (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                        {
                            regionright -= 2;
                            regionbottom -= 2;
                        }
                        // Noise and Shadow blocks get a 1-pixel white outline on all four sides.
                        if (bg.fgtype == ForegroundType.Noise || bg.backgroundType == BackgroundType.Shadow)
                        {
                            spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Top, rect.Width, 1), Color.White);
                            spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Bottom - 1, rect.Width, 1), Color.White);
                            spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Top, 1, rect.Height), Color.White);
                            spriteBatch.Draw(whitepixel, new Rectangle(rect.Right - 1, rect.Top, 1, rect.Height), Color.White);
                        }

                        // border is the inset used by the strip draws and stays 0. radius is the
                        // corner offset: corners sit at rect.Left - radius, so the starting -8
                        // places them 8 pixels inside. Later branches move it further, for example
                        // to -13 for crystals.
                        int border = 0, radius = -8;
                        // On Shadow backgrounds, the whole tile and strip stage is skipped; only
                        // the corner stage below runs.
                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            // texoffsetx and texoffsety select the source of the edge strip in
                            // specialtiles. Locked blocks move 64 to the right and Brick blocks
                            // move 256 down.
                            int texoffsetx = 0, texoffsety = 0;
                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                texoffsetx = 64;
                            if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0)
                                texoffsety += 256;
                            // Crystal and Cave blocks switch to a strip at X 256, shifted by 64
                            // when locked or by 192 for unlocked cave blocks. For those cave
                            // blocks, fgtypecolor 1 or 2 replaces any earlier colorblend tint.
                            if (specialobjects[i].crystalid > 0 || bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                            {
                                texoffsetx = 256;
                                if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                    texoffsetx += 64;
                                else if (specialobjects[i].crystalid == 0)
                                {
                                    texoffsetx += 192;
                                    if (bg.fgtypecolor == 1)
                                    {
                                        colorblend = new Color(.8f, .7f, .6f);
                                    }
                                    if (bg.fgtypecolor == 2)
                                    {
                                        colorblend = new Color(1f, .8f, .6f);
                                    }
                                }
                            }
                            // Circuit with fgtypecolor 2 lays a cyan gradient over unlocked,
                            // non-crystal blocks, scaled by the fade.
                            if (bg.fgtype == ForegroundType.Circuit && bg.fgtypecolor == 2 && specialobjects[i].crystalid == 0 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                            {
                                spriteBatch.Draw(gradienttrans, rect, new Color(0, 1f, 1f, Math.Abs(terrainfadepercent)));
                            }
                            // Circuit with fgtypecolor 4 or 5 darkens unlocked, non-crystal blocks
                            // with a black gradient. Only fgtypecolor 4 adds the red wash
                            // underneath.
                            if (bg.fgtype == ForegroundType.Circuit)
                            {
                                if (bg.fgtypecolor == 4 || bg.fgtypecolor == 5)
                                {
                                    if (specialobjects[i].crystalid == 0)
                                    {
                                        if (specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                        {
                                            if (bg.fgtypecolor == 4)
                                                spriteBatch.Draw(whitepixel, rect, new Color(1f, 0f, 0f, Math.Abs(terrainfadepercent)));
                                            spriteBatch.Draw(gradienttrans, rect, new Color(0, 0f, 0f, Math.Abs(terrainfadepercent)));
                                        }
                                    }
                                }
                            }
                            // Normal foreground with fgtypecolor 1 uses a different strip region
                            // for unlocked, non-crystal blocks. These offsets also feed the Normal
                            // tile draws below.
                            if (bg.fgtype == ForegroundType.Normal && specialobjects[i].crystalid == 0 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null && bg.fgtypecolor == 1)
                            {
                                texoffsetx = 192;
                                texoffsety = 128;
                            }
                            // Noise blocks were already filled in the fill pass, so the tile layer
                            // here runs only for other foregrounds.
                            if (bg.fgtype != ForegroundType.Noise)
                            {
                                if (specialobjects[i].crystalid == 0)
                                {
                                    // A Cave block with fgtypecolor 2 that has no lock gets a red
                                    // gradient scaled by the fade.
                                    if (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                                    {
                                        if (bg.fgtypecolor == 2 && specialobjects[i].lockenemy == null && specialobjects[i].lockenemyqueue == null)
                                            spriteBatch.Draw(gradienttrans, rect, null, new Color(1f, 0, 0, Math.Abs(terrainfadepercent) * 1f));
                                    }
                                }
                                if (specialobjects[i].crystalid == 0)
                                {
                                    // Normal with fgtypecolor 1 shades non-crystal blocks with
                                    // black, then with a green gradient if locked or a red one if
                                    // not. Both are weighted by the fade and animation1.
                                    if (bg.fgtype == ForegroundType.Normal && bg.fgtypecolor == 1)
                                    {
                                        spriteBatch.Draw(whitepixel, rect, null, new Color(0, 0f, 0f, Math.Abs(terrainfadepercent) * 0.8f * specialobjects[i].animation1));
                                        if (specialobjects[i].lockenemy != null || specialobjects[i].lockenemyqueue != null)
                                            spriteBatch.Draw(gradienttrans, rect, null, new Color(0, 0.5f, 0f, Math.Abs(terrainfadepercent) * 0.8f * specialobjects[i].animation1));
                                        else
                                            spriteBatch.Draw(gradienttrans, rect, null, new Color(1f, 0f, 0f, Math.Abs(terrainfadepercent) * 0.8f * specialobjects[i].animation1));
                                    }
                                }

                                // hurtstate maps hit points onto 0..3 with a ceiling and a cap at
                                // 3. Full hit points give 3, half give ceil(1.5) = 2, one tenth
                                // gives 1, and zero gives 0.
                                int hurtstate = (int)Math.Ceiling(3f * specialobjects[i].hitpoints / specialobjects[i].MaxHP());
                                if (hurtstate > 3)
                                    hurtstate = 3;

                                // The same time offset as in the fill pass drives the crystal
                                // shimmer scroll.
                                int coloffset = (int)(totalframes / 3 % 2048);
                                // Circuit blocks with crystalid 0 use 128-pixel tiles; all others
                                // use 64.
                                int res = 64;
                                if (bg.fgtype == ForegroundType.Circuit && specialobjects[i].crystalid == 0)
                                {
                                    res = 128;
                                }

                                // Same tiling as the fill pass, but bounded by the perc-based
                                // region computed above.
                                for (int x = rect.Left; x < regionright; x += res)
                                {
                                    for (int y = rect.Top; y < regionbottom; y += res)
                                    {
                                        int w = (int)MathHelper.Clamp(regionright - x, 0f, res);
                                        int h = (int)MathHelper.Clamp(regionbottom - y, 0f, res);
                                        if (specialobjects[i].crystalid > 0 || bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                                        {
                                            // Cave block bodies: dark grey for fgtypecolor 1,
                                            // translucent red for 2, and colorblend otherwise. The
                                            // locked versions always use colorblend.
                                            if (specialobjects[i].crystalid == 0)
                                            {
                                                if (bg.fgtypecolor == 1 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(384 + 64, 128 + 32, w, h), new Color(0.2f, 0.2f, 0.2f, 0.9f));
                                                else if (bg.fgtypecolor == 2 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(384 + 64, 128 + 32, w, h), new Color(1f, 0f, 0f, 0.4f));
                                                else
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(384 + 64, 128 + 32, w, h), colorblend);
                                            }
                                            else
                                            {
                                                // The crystal frame comes from hurtstate. The X step
                                                // is (hurtstate % 2) * 64 and the Y step is
                                                // (hurtstate / 2) * 64, so 3 reads at (320, 96) and
                                                // 0 reads at (256, 32).
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(256 + (hurtstate % 2) * 64, 32 + (hurtstate / 2) * 64, w, h), colorblend);
                                                // Two shimmer layers scroll with coloffset and
                                                // cross-fade. Their alphas are (sin * 0.5 + 0.5) *
                                                // 0.5 and its mirror, which always add up to 0.5.
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(384, 32 + coloffset % 64, w, h), new Color(1f, 1f, 1f, (((float)Math.Sin(coloffset / 30f)) * 0.5f + 0.5f) * 0.5f));
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(384 + 64, 32 + coloffset % 64, w, h), new Color(1f, 1f, 1f, (((float)Math.Sin(coloffset / 30f)) * -0.5f + 0.5f) * 0.5f));
                                            }
                                            if (specialobjects[i].crystalid == 0)
                                            {
                                                // Cave blocks get a shadow copy offset by 2 pixels,
                                                // green if locked. A top layer follows: white for
                                                // fgtypecolor 0 or locked, brown for 1, red for 2,
                                                // and none for other values.
                                                if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x + 2, y + 2, w, h), new
                                                        Rectangle(128, 128, w, h), new Color(0f, 0.4f, 0f, 0.7f));
                                                else
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x + 2, y + 2, w, h), new
                                                        Rectangle(128, 128, w, h), new Color(0f, 0f, 0f, 0.5f));
                                                if (bg.fgtypecolor == 0 || specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(128, 128, w, h), new Color(1f, 1f, 1f, 1f));
                                                else if (bg.fgtypecolor == 1)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(128, 128, w, h), new Color(0.6f, 0.5f, 0.4f, 0.5f));
                                                else if (bg.fgtypecolor == 2)
                                                    spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                        Rectangle(128, 128, w, h), new Color(1f, 0f, 0f, 0.7f));
                                            }
                                        }
                                        else if (bg.fgtype == ForegroundType.Circuit)
                                        {
                                            // Wraps the block's world position into
                                            // 0..playwidth-1. Adding ten play widths keeps the
                                            // modulo positive for X down to -10 * playwidth; for
                                            // example, playwidth 1280 and X -100 give 1180.
                                            int sourcex = (specialobjects[i].rect.X + playwidth * 10) % playwidth;
                                            int sourcey = (specialobjects[i].rect.Y + playheight * 10) % playheight;

                                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                            {
                                                // Locked Circuit tiles are drawn green. Alpha is
                                                // animation1 * 3, while the red and blue terms are
                                                // multiplied by 0.
                                                Color pillcolor = new Color(specialobjects[i].animation1 * 0f, 1f, specialobjects[i].animation1 * 0f, specialobjects[i].animation1 * 3f);
                                                // With fgtypecolor 3 or 4, locked tiles get a
                                                // translucent black underlay, and their colour moves
                                                // halfway toward black at full fade.
                                                if (bg.fgtypecolor == 3 || bg.fgtypecolor == 4)
                                                {
                                                    // The source origin is 256 plus (sourcex * 2 +
                                                    // sourcey + 1024) % 128 on each axis. It is fixed
                                                    // per block, because it uses rect and not the tile's
                                                    // x and y, so each block shows a stable slice of the
                                                    // circuit pattern.
                                                    spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                        Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), new Color(0f, 0f, 0f, Math.Abs(terrainfadepercent) / 2f));
                                                    pillcolor = Color.Lerp(pillcolor, new Color(0f, 0f, 0f, 1f), Math.Abs(terrainfadepercent) / 2f);
                                                }

                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), pillcolor);
                                            }
                                            else
                                            {
                                                // Unlocked Circuit tiles start from colorblend. Only
                                                // the branch matching the single fgtypecolor value
                                                // adds an underlay and adjusts linecolor.
                                                Color linecolor = colorblend;
                                                if (bg.fgtypecolor == 3)
                                                {
                                                    spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                        Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), new Color(0f, 1f, 0f, Math.Abs(terrainfadepercent) / 2f * specialobjects[i].animation1));
                                                    linecolor = Color.Lerp(linecolor, new Color(0f, 0f, 0f, 1f * specialobjects[i].animation1), Math.Abs(terrainfadepercent));
                                                }
                                                if (bg.fgtypecolor == 4)
                                                {
                                                    linecolor = Color.Lerp(linecolor, new Color(0.4f, 0.2f, 0.2f, 1f * specialobjects[i].animation1), Math.Abs(terrainfadepercent) * specialobjects[i].animation1);
                                                }
                                                if (bg.fgtypecolor == 5)
                                                {
                                                    spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                        Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), new Color(1f, 0f, 0f, Math.Abs(terrainfadepercent) / 2f));
                                                    linecolor = Color.Lerp(linecolor, new Color(0f, 0f, 0f, 1f * specialobjects[i].animation1), Math.Abs(terrainfadepercent));
                                                }
                                                if (bg.fgtypecolor == 2)
                                                {
                                                    linecolor = Color.Lerp(linecolor, new Color(0.6f, 0.6f, 1f, 1f), Math.Abs(terrainfadepercent) * specialobjects[i].animation1);
                                                }
                                                if (bg.fgtypecolor == 1)
                                                {
                                                    spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                        Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), new Color(1f, 0.2f, 0f, Math.Abs(terrainfadepercent) * 0.75f));
                                                    linecolor = Color.Lerp(linecolor, new Color(1f, 1f, 0.25f, 0.5f * specialobjects[i].animation1), Math.Abs(terrainfadepercent));
                                                }
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(256 + (sourcex * 2 + sourcey + 128 * 8) % 128, 256 + (sourcey * 2 + sourcex + 128 * 8) % 128, w, h), linecolor);
                                            }
                                        }
                                        else if (bg.fgtype == ForegroundType.Brick)
                                        {
                                            // Brick tiles sample row 288 at texoffsetx. Locked
                                            // bricks use a fixed grey, while unlocked ones blend
                                            // toward yellow for fgtypecolor 1 or green for 3.
                                            if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                            {
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(texoffsetx, 256 + 32, w, h), new Color(0.8f, 0.8f, 0.8f, 0.85f));
                                            }
                                            else
                                            {
                                                Color bricklight = new Color(0.8f, 0.8f, 0.8f, 0.85f);
                                                if (bg.fgtypecolor == 1)
                                                {
                                                    bricklight = Color.Lerp(bricklight, new Color(1f, 1f, 0.8f, 0.85f), Math.Abs(terrainfadepercent));
                                                }
                                                if (bg.fgtypecolor == 3)
                                                {
                                                    bricklight = Color.Lerp(bricklight, new Color(0.8f, 1f, 0.8f, 0.75f), Math.Abs(terrainfadepercent));
                                                }
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(texoffsetx, 256 + 32, w, h), bricklight);
                                            }
                                        }
                                        else
                                        {
                                            // Every remaining foreground type is handled here,
                                            // with Normal's colour variants tested by name.
                                            Color normallight = Color.White;
                                            // Normal with fgtypecolor 1 samples a fixed X of 64.
                                            // Unlocked blocks blend toward orange with the fade.
                                            if (bg.fgtype == ForegroundType.Normal && bg.fgtypecolor == 1)
                                            {
                                                if (specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                                    normallight = Color.Lerp(normallight, new Color(1f, 0.6f, 0.2f, 0.85f), Math.Abs(terrainfadepercent));
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(64, 128 + 32, w, h), normallight);
                                            }
                                            else
                                            {
                                                // Normal with fgtypecolor 2 puts a blue wash under
                                                // unlocked tiles. fgtypecolor 0 puts a black wash
                                                // under every tile, stronger when unlocked, and for
                                                // unlocked tiles also dims the tile itself up to
                                                // half toward black.
                                                if (bg.fgtype == ForegroundType.Normal && bg.fgtypecolor == 2 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                                {
                                                    spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                        Rectangle(texoffsetx, 128 + 32, w, h), new Color(0f, 0f, 1f, Math.Abs(terrainfadepercent) * 0.5f));
                                                }
                                                if (bg.fgtype == ForegroundType.Normal && bg.fgtypecolor == 0)
                                                {
                                                    if (specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                                    {
                                                        spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                                Rectangle(texoffsetx, 128 + 32, w, h), new Color(0f, 0f, 0f, Math.Abs(terrainfadepercent) * 0.8f));
                                                        normallight = Color.Lerp(normallight, new Color(0f, 0f, 0f, 0.85f), Math.Abs(terrainfadepercent) / 2f);
                                                    }
                                                    else
                                                        spriteBatch.Draw(whitepixel, new Rectangle(x, y, w, h), new
                                                            Rectangle(texoffsetx, 128 + 32, w, h), new Color(0f, 0f, 0f, Math.Abs(terrainfadepercent) * 0.2f));
                                                }
                                                spriteBatch.Draw(specialtiles, new Rectangle(x, y, w, h), new
                                                    Rectangle(texoffsetx, 128 + 32, w, h), normallight);
                                            }
                                        }
                                    }
                                }
                            }
                            // Non-crystal, non-cave blocks re-read their rectangle here. On
                            // foregrounds other than Noise, Brick and Circuit, a block with the
                            // save flag gets an overlay whose alpha is animation2.
                            if (specialobjects[i].crystalid == 0 && bg.fgtype != ForegroundType.Cave && bg.fgtype != ForegroundType.CaveDark)
                            {
                                rect = specialobjects[i].GetRect();
                                rect.X += camera;

                                if (specialobjects[i].save && bg.fgtype != ForegroundType.Noise && bg.fgtype != ForegroundType.Brick && bg.fgtype != ForegroundType.Circuit)
                                {
                                    spriteBatch.Draw(specialtiles, rect, new
                                        Rectangle(128, 0, 128, 128), new Color(1f, 1f, 1f, specialobjects[i].animation2));
                                }
                            }
                            else if (specialobjects[i].animation1 == 1f && specialobjects[i].crystalid > 0)
                            {
                                for (int shinecopy = 0; shinecopy < 2; shinecopy++)
                                {
                                    float percent = (1f - specialobjects[i].animation4) + shinecopy;
                                    if (percent >= 0f && percent < 1f)
                                    {
                                        spriteBatch.Draw(specialtiles, rect, new
                                            Rectangle((int)(256 + 128 * percent), 160 + 1, 64, 64), Color.White);
                                    }
                                }
                            }
                            // For Circuit blocks with crystalid 0, colorblend is recoloured by
                            // fgtypecolor, weighted by animation1, before it becomes the outline
                            // colour onlycore.
                            if (specialobjects[i].crystalid == 0 && bg.fgtype == ForegroundType.Circuit)
                            {
                                if (bg.fgtypecolor == 2 && specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                {
                                    colorblend = Color.Lerp(colorblend, new Color(0.7f, 0.9f, 1f, 1f), specialobjects[i].animation1);
                                }
                                if (bg.fgtypecolor == 3 || bg.fgtypecolor == 4)
                                {
                                    if (specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                    {
                                        colorblend = Color.Lerp(colorblend, new Color(0.7f, 0.7f, 0.7f, 0.4f), specialobjects[i].animation1);
                                    }
                                }
                                if (bg.fgtypecolor == 3 || bg.fgtypecolor == 4)
                                {
                                    if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                    {
                                        colorblend = Color.Lerp(colorblend, new Color(0f, 0.7f, 0f, 0.7f), specialobjects[i].animation1 * 0.7f);
                                    }
                                }

                                if (bg.fgtypecolor == 5)
                                {
                                    if (specialobjects[i].lockenemyqueue == null && specialobjects[i].lockenemy == null)
                                    {
                                        colorblend = Color.Lerp(colorblend, new Color(0.4f, 0.4f, 0.4f, 0.6f), specialobjects[i].animation1);
                                    }
                                }
                            }

                            // A white flash over the whole block, with animation3 as its alpha.
                            spriteBatch.Draw(whitepixel, rect, null, new Color(1f, 1f, 1f, specialobjects[i].animation3));

                            // edge and regionright trim the top and bottom strips by 10 pixels at
                            // each end for Brick and by 1 elsewhere. Only the strip loop in the
                            // else branch uses them.
                            int edge = rect.Left;
                            if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0)
                            {
                                edge += 10;
                                regionright -= 10;
                            }
                            else
                            {
                                edge++;
                                regionright--;
                            }
                            Color onlycore = colorblend;
                            // Noise blocks and Circuit blocks with crystalid 0 get a frame
                            // assembled from 16-pixel side pieces and 32-pixel corners. All others
                            // get rotated strips from texoffsetx/texoffsety.
                            if ((bg.fgtype == ForegroundType.Circuit && specialobjects[i].crystalid == 0) || bg.fgtype == ForegroundType.Noise)
                            {
                                // In Noise the frame colour comes from the block kind: purple for
                                // crystals, green for locked, white otherwise.
                                if (bg.fgtype == ForegroundType.Noise)
                                {
                                    if (specialobjects[i].crystalid > 0)
                                        onlycore = new Color(0.4f, 0.2f, 1f, 0.7f);
                                    else if (specialobjects[i].lockenemy != null || specialobjects[i].lockenemyqueue != null)
                                        onlycore = new Color(0.3f, 1f, 0.3f, 0.8f);
                                    else
                                        onlycore = new Color(1f, 1f, 1f, 0.8f);
                                }
                                // This loop runs once, for outlinepass = 0 only, so the
                                // outlinepass == 1 branches never run.
                                for (int outlinepass = 0; outlinepass < 1; outlinepass++)
                                {
                                    if (outlinepass == 1 && specialobjects[i].animation1 == 1f)
                                        continue;
                                    // spikefactor is (1 - animation1)^3 * 60. At animation1 0.5 it
                                    // is 7.5, so the frame swells by 7 pixels horizontally and 3
                                    // vertically; at animation1 1 it is 0.
                                    float spikefactor = 1f - specialobjects[i].animation1;
                                    spikefactor *= spikefactor * spikefactor * 60f;
                                    Rectangle expand = rect;
                                    if (outlinepass == 0)
                                        expand.Inflate((int)spikefactor, (int)spikefactor / 2);
                                    else
                                        expand.Inflate(0, (int)spikefactor / 3);

                                    // Vertical sides are tiled every 32 pixels with 16-pixel-wide
                                    // pieces, and the last piece is cut to the remaining height.
                                    for (int j = expand.Top; j < expand.Bottom; j += 32)
                                    {
                                        int hh = (int)MathHelper.Clamp(expand.Bottom - j, 0f, 32f);
                                        spriteBatch.Draw(specialtiles, new Vector2(expand.Left + border, j),
                                            new Rectangle(128, 320, 16, hh), onlycore, 0f, new Vector2(0, 0f),
                                            1f, SpriteEffects.None, 0);
                                        spriteBatch.Draw(specialtiles, new Vector2(expand.Right - 16 - border, j),
                                            new Rectangle(192, 320, 16, hh), onlycore, 0f, new Vector2(0, 0f),
                                            1f, SpriteEffects.None, 0);
                                    }
                                    // The top and bottom edges are tiled every 32 pixels from two
                                    // different source rows, and the last piece is cut to the
                                    // remaining width.
                                    for (int j = expand.Left; j < expand.Right; j += 32)
                                    {
                                        int ww = (int)MathHelper.Clamp(expand.Right - j, 0f, 32f);
                                        spriteBatch.Draw(specialtiles, new Vector2(j, expand.Top + border),
                                            new Rectangle(128 + 26, 256 + 32, ww, 16), onlycore, 0f, new Vector2(0, 0f),
                                            1f, SpriteEffects.None, 0);
                                        spriteBatch.Draw(specialtiles, new Vector2(j, expand.Bottom - border - 16),
                                            new Rectangle(128 + 17, 256 + 96, ww, 16), onlycore, 0f, new Vector2(0, 0f),
                                            1f, SpriteEffects.None, 0);
                                    }
                                    // Corner sizes are capped at half the block and at 32 pixels;
                                    // Noise uses a fixed height of 16. For example, a 40x20 block
                                    // gets borderw 20 and borderh 10.
                                    int borderw = Math.Min(rect.Width / 2, 32);
                                    int borderh = Math.Min(rect.Height / 2, 32);
                                    if (bg.fgtype == ForegroundType.Noise)
                                    {
                                        borderh = 16;
                                    }
                                    //bottom right
                                    spriteBatch.Draw(specialtiles, new Vector2(expand.Right - 32, expand.Bottom - borderh),
                                              new Rectangle(128 + 48, 256 + 112 - borderh, 32, borderh), onlycore, 0f, new Vector2(0, 0f),
                                              1f, SpriteEffects.None, 0);

                                    spriteBatch.Draw(specialtiles, new Vector2(expand.Left, expand.Top), new Rectangle(128, 256 + 32, 16, borderh), onlycore, 0f, new Vector2(0, 0f),
                                        1f, SpriteEffects.None, 0);//top left
                                    spriteBatch.Draw(specialtiles, new Vector2(expand.Left + 16, expand.Top), new Rectangle(128 + 16 + 2, 256 + 32, 16 - 4, borderh), onlycore, 0f, new Vector2(0, 0f),
                                        1f, SpriteEffects.None, 0);//top left
                                    spriteBatch.Draw(specialtiles, new Vector2(expand.Left, expand.Bottom - borderh), new Rectangle(128, 256 + 112 - borderh, borderw, borderh), onlycore,
                                        0f, new Vector2(0, 0f), 1f, SpriteEffects.None, 0);//bottom left

                                    // The top-right piece always uses an 11-pixel width, read
                                    // leftward from source X 208.
                                    borderw = 11;
                                    spriteBatch.Draw(specialtiles, new Vector2(expand.Right - borderw, expand.Top), new Rectangle(208 - borderw, 256 + 32, borderw, borderh), onlycore,
                                        0f, new Vector2(0, 0f), 1f, SpriteEffects.None, 0);//top right
                                }
                            }
                            else
                            {
                                // The left and right strips run only to regionbottom, so they grow
                                // with perc. The right strip is mirrored.
                                for (int j = rect.Top; j < regionbottom; j += 32)
                                {
                                    int hh = (int)MathHelper.Clamp(regionbottom - j, 0f, 32f);
                                    spriteBatch.Draw(specialtiles, new Vector2(rect.Left + border, j), new Rectangle(texoffsetx, texoffsety, 32, hh), onlycore, 0f, new Vector2(0, 0f),
                                        1f, SpriteEffects.None, 0);//left
                                    spriteBatch.Draw(specialtiles, new Vector2(rect.Right - 32 - border, j), new Rectangle(texoffsetx, texoffsety, 32, hh), onlycore,
                                        0f, new Vector2(0, 0f), 1f, SpriteEffects.FlipHorizontally, 0);//right
                                }
                                // Top and bottom strips are the same 32-wide source rotated 90
                                // degrees. At that angle the sprite extends down and to the left
                                // of its position, so drawing at j + ww covers j..j+ww. The bottom
                                // strip is also flipped on both axes.
                                for (int j = edge; j < regionright; j += 32)
                                {
                                    int ww = (int)MathHelper.Clamp(regionright - j, 0f, 32f);
                                    spriteBatch.Draw(specialtiles, new Vector2(j + ww, rect.Top + border), new Rectangle(texoffsetx, texoffsety, 32, ww), onlycore,
                                        MathHelper.ToRadians(90f), new Vector2(0, 0f), 1f, SpriteEffects.None, 0);//top
                                    spriteBatch.Draw(specialtiles, new Vector2(j + ww, rect.Bottom - 32 - border), new Rectangle(texoffsetx, texoffsety, 32, ww), onlycore, MathHelper.ToRadians(90f),
                                        new Vector2(0, 0f), 1f, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);//bottom
                                }
                            }
                            // Brick blocks get 1-pixel white lines along their top and bottom.
                            if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0)
                            {
                                spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Top, rect.Width, 1), Color.White);
                                spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Bottom - 1, rect.Width, 1), Color.White);
                            }
                        }
                        // Corner stage. It runs on every background, Shadow included. In the Draw
                        // calls below, scale is passed as the origin argument and opacities as the
                        // scale argument, so corners pivot on (15,15), the middle of the 30x30
                        // source, and stretch per axis by opacities.
                        Vector2 scale = Vector2.One * 15;
                        Vector2[] opacities;
                        int highlightnum;
                        float cornernuance;
                        // Crystal and Cave corners are one unscaled piece with no spin.
                        if (specialobjects[i].crystalid > 0 || bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                        {
                            highlightnum = 1;
                            cornernuance = 0f;
                            opacities = new Vector2[] { Vector2.One };
                        }
                        else if (specialobjects[i].animation1 > .5f)
                        {
                            // Above animation1 0.5, corners spin one full turn as animation1 goes
                            // from 0.5 to 1. At 0.75, cornernuance is (1 - 1.5) * -2pi = pi.
                            cornernuance = ((1f - specialobjects[i].animation1 * 2f)) * MathHelper.Pi * -2;
                            highlightnum = 1;
                            opacities = new Vector2[] { Vector2.One };
                        }
                        else
                        {
                            // At animation1 0.5 or below, two pieces are drawn per corner. They
                            // are stretched on opposite axes and settle to normal size by
                            // animation1 0.25. At animation1 0.125 they are (0.5, 3) and (3, 0.5).
                            cornernuance = 0f;
                            highlightnum = 2;
                            opacities = new Vector2[2];
                            float highlightperc = MathHelper.Clamp(specialobjects[i].animation1 * 4f, 0f, 1f);

                            opacities[0] = Vector2.Lerp(new Vector2(0f, 5f), new Vector2(1f, 1f), highlightperc);
                            opacities[1] = Vector2.Lerp(new Vector2(5f, 0f), new Vector2(1f, 1f), highlightperc);
                        }
                        // Noise blocks without a Shadow background get no corner pieces.
                        if (bg.fgtype != ForegroundType.Noise || bg.backgroundType == BackgroundType.Shadow)
                        {
                            float cornerrotation = 0f; // rotation offset
                            // The default corner source is the 30x30 cell at (33,1).
                            Rectangle cornerrect = new Rectangle(32 + 1, 0 + 1, 30, 30);
                            if ((specialobjects[i].crystalid > 0 || bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark) &&
                                bg.backgroundType != BackgroundType.Shadow && bg.fgtype != ForegroundType.Noise)
                            {
                                cornerrect.X = 256 + 32;
                                cornerrect.Y = 0;
                                // Corner pieces on the crystal and cave sheet are rotated 90
                                // degrees per corner. The main corner draw multiplies
                                // cornerrotation by 0, so that rotation only affects the lock-on
                                // draw slots that use cornerrotation * 0 as well.
                                cornerrotation = (float)(Math.PI / 2);
                                // Crystal and Cave corners sit 13 pixels inside the block.
                                radius -= 5;

                                if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                {
                                    cornerrect.X += 64;
                                }
                                else if (specialobjects[i].crystalid == 0)
                                {
                                    cornerrect.X += 192;
                                }
                            }
                            else
                            {
                                // All other corners start 9 pixels inside. Locked ones shift 64 to
                                // the right, and unlocked Normal blocks with fgtypecolor 1 use a
                                // cell 192 right and 128 down.
                                radius--;
                                if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                {
                                    cornerrect.X += 64;
                                }
                                else if (bg.fgtype == ForegroundType.Normal && bg.fgtypecolor == 1)
                                {
                                    cornerrect.X += 192;
                                    cornerrect.Y += 128;
                                }
                            }
                            // Unlocked Circuit blocks with crystalid 0 get no corner pieces at
                            // all.
                            if (!(specialobjects[i].crystalid == 0 && bg.fgtype == ForegroundType.Circuit && specialobjects[i].lockenemy == null && specialobjects[i].lockenemyqueue == null))
                            {
                                Color linecolor = Color.White;
                                if (bg.fgtype == ForegroundType.Brick && specialobjects[i].crystalid == 0 && specialobjects[i].lockenemy == null && specialobjects[i].lockenemyqueue == null)
                                {
                                    linecolor = colorblend;
                                }
                                if (bg.fgtype == ForegroundType.Circuit)
                                {
                                    if (bg.fgtypecolor == 3 || bg.fgtypecolor == 4)
                                    {
                                        if (specialobjects[i].crystalid == 0)
                                        {
                                            linecolor = colorblend;
                                        }
                                    }
                                }

                                Texture2D texture;
                                // Shadow and Noise draw corners with whitepixel and shrink both
                                // pieces to 0.48 scale. They are dark green when locked and grey
                                // otherwise.
                                if (bg.backgroundType == BackgroundType.Shadow || bg.fgtype == ForegroundType.Noise)
                                {
                                    texture = whitepixel;
                                    for (int j = 0; j < highlightnum; j++)
                                        opacities[j] *= 0.48f;
                                    if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                        linecolor = new Color(0, 128, 0);
                                    else
                                        linecolor = Color.Gray;
                                }
                                else if ((bg.fgtype == ForegroundType.Brick || bg.fgtype == ForegroundType.Circuit) && specialobjects[i].crystalid == 0)
                                {
                                    // Locked Brick or Circuit blocks under 40 pixels in either
                                    // dimension use the base corner cell, moved on the Circuit
                                    // sheet, without the radius changes the larger blocks get.
                                    if ((specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null) && (rect.Width < 40 || rect.Height < 40))
                                    {
                                        texture = specialtiles;
                                        linecolor = colorblend;
                                        if (bg.fgtype == ForegroundType.Circuit)
                                        {
                                            cornerrect.X += 64;
                                            cornerrect.Y += 256;
                                        }
                                    }
                                    else
                                    {
                                        // Larger Brick and Circuit corners come from 256 rows
                                        // lower. Locked ones pivot on (13,13) and sit one more
                                        // pixel in. Unlocked ones draw a single unspun piece 3
                                        // pixels further out and widen rect by 1, which shifts the
                                        // right and bottom corners.
                                        radius--;
                                        texture = specialtiles;
                                        cornerrect.Y += 256;
                                        if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                        {
                                            scale = Vector2.One * 13;
                                            radius--;
                                            if (bg.fgtype == ForegroundType.Circuit)
                                                cornerrect.X += 32;
                                        }
                                        else
                                        {
                                            highlightnum = 1;
                                            radius += 3;
                                            cornernuance = 0f;
                                            rect.Width++;
                                            rect.Height++;
                                        }
                                    }
                                }
                                else
                                {
                                    texture = specialtiles;
                                    // Cave, CaveDark and Normal corners take colorblend. Other
                                    // foregrounds keep white and copy only its alpha.
                                    if (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark || bg.fgtype == ForegroundType.Normal)
                                        linecolor = colorblend;
                                    else
                                        linecolor.A = colorblend.A;
                                }
                                // Draws the four corners per highlight piece. cornerrotation is
                                // non-zero only on the crystal/cave path, where it turns each
                                // corner a further quarter turn.
                                for (int j = 0; j < highlightnum; j++)
                                {
                                    spriteBatch.Draw(texture, new Vector2(rect.Left - radius, rect.Top - radius), cornerrect,
                                        linecolor, cornernuance + cornerrotation * 0, scale, opacities[j],
                                        SpriteEffects.None, 0);
                                    spriteBatch.Draw(texture, new Vector2(rect.Right + radius, rect.Top - radius), cornerrect,
                                        linecolor, cornernuance + cornerrotation * 1, scale, opacities[j],
                                        SpriteEffects.None, 0);
                                    spriteBatch.Draw(texture, new Vector2(rect.Right + radius, rect.Bottom + radius), cornerrect,
                                        linecolor, cornernuance + cornerrotation * 2, scale, opacities[j],
                                        SpriteEffects.None, 0);
                                    spriteBatch.Draw(texture, new Vector2(rect.Left - radius, rect.Bottom + radius), cornerrect,
                                        linecolor, cornernuance + cornerrotation * 3, scale, opacities[j],
                                        SpriteEffects.None, 0);
                                    // Locked crystal, cave or Shadow blocks get a second set of
                                    // corner pieces. Before drawing, opacities[0] grows 1.5 times
                                    // on Shadow; otherwise radius grows by 5, moving the pieces
                                    // outward, and opacities[0] shrinks to 0.8.
                                    if (specialobjects[i].crystalid > 0 || bg.backgroundType == BackgroundType.Shadow || bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                                    {
                                        if (specialobjects[i].lockenemyqueue != null || specialobjects[i].lockenemy != null)
                                        {
                                            if (bg.backgroundType == BackgroundType.Shadow)
                                                opacities[0] *= 1.5f;
                                            else
                                            {
                                                radius += 5;
                                                opacities[0] *= 0.8f;
                                            }
                                            spriteBatch.Draw(specialtiles, new Vector2(rect.Left - radius, rect.Top - radius), new Rectangle(256 + 128 + 1, 1, 30, 30), linecolor, cornernuance + cornerrotation * 0, new Vector2(15, 15), opacities[j],
                                                SpriteEffects.None, 0);
                                            spriteBatch.Draw(specialtiles, new Vector2(rect.Right + radius, rect.Top - radius), new Rectangle(256 + 128 + 1, 1, 30, 30), linecolor, cornernuance + cornerrotation * 0, new Vector2(15, 15), opacities[j],
                                                SpriteEffects.None, 0);
                                            spriteBatch.Draw(specialtiles, new Vector2(rect.Right + radius, rect.Bottom + radius), new Rectangle(256 + 128 + 1, 1, 30, 30), linecolor, cornernuance + cornerrotation * 0, new Vector2(15, 15), opacities[j],
                                                SpriteEffects.None, 0);
                                            spriteBatch.Draw(specialtiles, new Vector2(rect.Left - radius, rect.Bottom + radius), new Rectangle(256 + 128 + 1, 1, 30, 30), linecolor, cornernuance + cornerrotation * 0, new Vector2(15, 15), opacities[j],
                                                SpriteEffects.None, 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // While a block is being linked in the editor, a line runs from its centre to editpos.
            // It is yellow for a type 5 block with a positive platformtype and green otherwise.
            if (metalblocklocking != null)
            {
                Vector2 blockcenter = new Vector2();
                blockcenter.X = metalblocklocking.rect.Center.X + camera;
                blockcenter.Y = metalblocklocking.rect.Center.Y;
                if (metalblocklocking.type == 5 && metalblocklocking.platformtype > 0)
                    DrawLine(spriteBatch, blockcenter, editpos, new Color(1f, 1f, 0f, 0.4f), new Color(1f, 1f, 1f, 0.6f));
                else
                    DrawLine(spriteBatch, blockcenter, editpos, new Color(0f, 1f, 0f, 0.4f), new Color(1f, 1f, 1f, 0.6f));
            }
            // Closes the border-pass batch, which also carried the link line above.
            spriteBatch.End();
            // Lock-release outlines are drawn additively. On Shadow backgrounds the device blend
            // function is switched to ReverseSubtract until the batch ends.
            if (unlockedblocks.Count() > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;

                for (int j = 0; j < unlockedblocks.Count(); j++)
                {
                    int i = unlockedblocks[j];
                    // Blocks whose pos1 is (0,0) have no anchor point and get no outline.
                    if (specialobjects[i].pos1.X != 0 || specialobjects[i].pos1.Y != 0)
                    {
                        // Three outlines per block, each 0.1 further along in animation1, so the
                        // inner ones collapse first.
                        for (int outlineindex = 0; outlineindex < 3; outlineindex++)
                        {
                            float ptransition = specialobjects[i].animation1 + outlineindex * 0.1f;
                            // collapsepercent is clamp(2 - 2 * progress, 0, 1). At animation1 0.6
                            // the outlines sit at 0.8, 0.6 and 0.4. From progress 1 onward an
                            // outline is the 1x1 point at pos1.
                            float collapsepercent = 2 - ptransition * 2;
                            collapsepercent = MathHelper.Clamp(collapsepercent, 0f, 1f);
                            float lineopacity = specialobjects[i].animation1 * 2;
                            lineopacity = MathHelper.Clamp(lineopacity, 0f, 1f);
                            Rectangle outlinerect = new Rectangle(specialobjects[i].pos1.X + camera, specialobjects[i].pos1.Y, 1, 1);
                            Rectangle targetrect = specialobjects[i].rect; targetrect.X += camera;
                            // Each edge is moved from the 1x1 point at pos1 toward the block
                            // rectangle by collapsepercent, truncating to whole pixels.
                            outlinerect.X += (int)((targetrect.X - outlinerect.X) * collapsepercent);
                            outlinerect.Y += (int)((targetrect.Y - outlinerect.Y) * collapsepercent);
                            outlinerect.Width += (int)((targetrect.Width - outlinerect.Width) * collapsepercent);
                            outlinerect.Height += (int)((targetrect.Height - outlinerect.Height) * collapsepercent);
                            Color linecolor = new Color(0f, 1f, 0f, lineopacity);
                            // Outline colour is green. It becomes red for a type 5 block without a
                            // lock enemy, and yellow for a type 5 block with a positive
                            // platformtype, which takes precedence. On Shadow the first colour is
                            // transparent black.
                            if (specialobjects[i].type == 5 && specialobjects[i].lockenemy == null)
                                linecolor = new Color(Color.Red, lineopacity);
                            if (specialobjects[i].type == 5 && specialobjects[i].platformtype > 0)
                            {
                                linecolor = new Color(Color.Yellow, lineopacity);
                            }
                            Color linecolor2 = new Color(Color.White, lineopacity);
                            if (bg.backgroundType == BackgroundType.Shadow)
                            {
                                linecolor = Color.TransparentBlack;
                            }
                            DrawLine(spriteBatch, new Vector2(outlinerect.X, outlinerect.Y), new Vector2(outlinerect.Right, outlinerect.Y), linecolor, linecolor2);
                            DrawLine(spriteBatch, new Vector2(outlinerect.Right, outlinerect.Y), new Vector2(outlinerect.Right, outlinerect.Bottom), linecolor, linecolor2);
                            DrawLine(spriteBatch, new Vector2(outlinerect.Right, outlinerect.Bottom), new Vector2(outlinerect.X, outlinerect.Bottom), linecolor, linecolor2);
                            DrawLine(spriteBatch, new Vector2(outlinerect.X, outlinerect.Bottom), new Vector2(outlinerect.X, outlinerect.Y), linecolor, linecolor2);
                        }
                    }
                }
                spriteBatch.End();
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.Add;
            }

            // Outside Mission mode every platform is drawn twice, the second copy one playwidth to
            // the right, so rung vertex counts are doubled.
            int rungmul = 1;
            if (gamemode != GameMode.Mission)
                rungmul = 2;
            int rung_count = 0;
            int vine_count = 0;
            // This loop counts rungs and vines for the later passes and draws ropes directly.
            for (int i = 0; i < specialobjects.Count(); i++)
            {
                // Counts plain rungs (type 4, no conveyor, platformtype 0) to size the rung vertex
                // array. The count ignores draw and animation3, so slots of rungs skipped later
                // keep default vertices.
                if (specialobjects[i].type == 4 && specialobjects[i].conveyordirection == 0 && specialobjects[i].platformtype == 0)
                    rung_count += rungmul;
                // vine_count only decides whether the vine pass runs.
                if (specialobjects[i].type == 4 && specialobjects[i].platformtype == 2)
                    vine_count += rungmul;
                if (specialobjects[i].type == 1 && specialobjects[i].draw)
                {
                    Vector2 pos1 = new Vector2();
                    Vector2 pos2 = new Vector2();
                    pos1.X = specialobjects[i].pos1.X + camera;
                    pos1.Y = specialobjects[i].pos1.Y;
                    pos2.X = specialobjects[i].pos2.X + camera;
                    pos2.Y = specialobjects[i].pos2.Y;
                    // Orders the rope ends left to right, which the on-screen test below relies
                    // on.
                    if (pos1.X > pos2.X)
                    {
                        Vector2 swappos = pos1;
                        pos1 = pos2;
                        pos2 = swappos;
                    }
                    // The rope is a 1x1 pixel stretched to (width, distance). The stretched axis
                    // is the sprite's vertical one, hence the 90-degree subtraction from angle.
                    float distance = (float)Math.Sqrt(DistanceSq(pos1, pos2));
                    float angle = AngleTo(pos1, pos2);
                    // Each rope opens and closes its own batch.
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    int ropewidth = 6;
                    int corewidth = 2;
                    Color ropecolor, corecolor;
                    // Ropes are black on Shadow backgrounds. A rope linked to a Leethee is a wider
                    // white one with a black core, and one linked to a Perbeg is red; otherwise
                    // they are orange.
                    if (bg.backgroundType == BackgroundType.Shadow)
                    {
                        ropecolor = Color.Black;
                        corecolor = Color.Black;
                    }
                    else if (specialobjects[i].link != null && specialobjects[i].link is Leethee)
                    {
                        ropecolor = Color.White;
                        corecolor = Color.Black;
                        ropewidth = 12;
                        corewidth = 6;
                    }
                    else
                    {
                        ropecolor = new Color(1f, .5f, 0f);
                        corecolor = Color.White;
                        if (specialobjects[i].link != null && specialobjects[i].link is Perbeg)
                        {
                            ropecolor = Color.Red;
                        }
                    }
                    // Draws the rope at offsets of -1, 0 and +1 play widths outside Mission mode,
                    // and only at 0 in Mission. A copy is drawn only if its left end is left of
                    // the screen's right edge and its right end is right of 0.
                    for (int j = -1; j <= 1; j++)
                    {
                        if (j == 0 || gamemode != GameMode.Mission)
                        {
                            if (pos1.X + playwidth * j < (screenwidth / camerazoom) && pos2.X + playwidth * j > 0)
                            {

                                Vector2 offset = new Vector2(playwidth * j, 0f);
                                // The outer rope alpha pulses as sin(animation2 / 4) * 0.5 + 0.5,
                                // which ranges from 0 to 1.
                                spriteBatch.Draw(whitepixel, pos1 + offset, new Rectangle(0, 0, 1, 1),
                                new Color(ropecolor, (float)Math.Sin(specialobjects[i].animation2 / 4) * 0.5f + 0.5f), angle - MathHelper.ToRadians(90),
                                new Vector2(0.5f, 0), new Vector2(ropewidth, distance),
                                SpriteEffects.None, 0);
                                spriteBatch.Draw(whitepixel, pos1 + offset, new Rectangle(0, 0, 1, 1),
                                   corecolor, angle - MathHelper.ToRadians(90),
                                   new Vector2(0.5f, 0), new Vector2(corewidth, distance),
                                   SpriteEffects.None, 0);
                            }
                        }
                    }

                    spriteBatch.End();
                }
            }
            if (vine_count > 0)
            {
                bool burntvines = false;
                // Vines are drawn burnt only in hard mode or the hard mode menu with the VineDead
                // option set.
                if (hardmode || InHardModeMenu())
                {
                    if (hardoptions.Contains("VineDead"))
                        burntvines = true;
                }
                // hixantPercent is set for the vine pass and reset to 0 before the rung pass.
                effect3d.Parameters["hixantPercent"].SetValue(hixantpercent - silhouettepercent);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Culling is off, so vine triangles show whichever way they wind.
                device.RenderState.CullMode = CullMode.None;
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
                effect3d.Parameters["xTexture"].SetValue(specialtiles);
                effect3d.Begin();
                // vinesource is the 64x22 texel strip repeated along each vine. vinepixelsize
                // converts texel coordinates to 0..1 texture coordinates.
                Rectangle vinesource = new Rectangle(9, 256 + 112, 64, 22);
                Vector2 vinepixelsize = new Vector2(1f / specialtiles.Width, 1f / specialtiles.Height);
                // The ribbon extends 0.25 of the perpendicular offset on one side of the path and
                // 0.35 on the other.
                float scaledup = 0.25f;
                float scaleddown = -0.35f;
                int targetlength = 30;
                // Vine segment target length depends on graphics mode: brickheight in Simple mode,
                // 90 in Shiny mode and 30 otherwise.
                if (GetGraphicMode() == GraphicMode.Simple)
                    targetlength = brickheight;
                if (GetGraphicMode() == GraphicMode.Shiny)
                    targetlength = 90;
                for (int l = 0; l < specialobjects.Count(); l++)
                {
                    if (specialobjects[l].type == 4 && specialobjects[l].draw && specialobjects[l].platformtype == 2)
                    {
                        int vinetiles;
                        // Segment length depends on burn state. A retreating burn, with
                        // vineburntime between -(length / 2) - brickheight and 0, uses 25-pixel
                        // segments. A positive burntime uses targetlength capped at 50; otherwise
                        // targetlength is used as is. For a 300-wide vine with brickheight 32, the
                        // first case covers vineburntime -181 to -1.
                        if (specialobjects[l].vineburntime < 0 && specialobjects[l].vineburntime > -(specialobjects[l].pos2.X - specialobjects[l].pos1.X) / 2 - brickheight)
                        {
                            int thinres = 25;
                            vinetiles = (specialobjects[l].pos2.X - specialobjects[l].pos1.X) / thinres;
                        }
                        else if (specialobjects[l].vineburntime > 0)
                        {
                            int tryres = targetlength;
                            if (tryres > 50)
                                tryres = 50;
                            vinetiles = (specialobjects[l].pos2.X - specialobjects[l].pos1.X) / tryres;
                        }
                        else
                            vinetiles = (specialobjects[l].pos2.X - specialobjects[l].pos1.X) / targetlength;
                        // At least three segments are kept. The first segment's angle reads
                        // points[2], which needs two or more segments.
                        if (vinetiles < 3)
                            vinetiles = 3;
                        float resolution = (float)(specialobjects[l].pos2.X - specialobjects[l].pos1.X) / vinetiles;
                        // Adds segments until each is no wider than vinesource. A 200-wide vine
                        // with targetlength 90 goes from 2 to 3 segments (66.7) to 4 (50).
                        while (resolution > vinesource.Width)
                        {
                            vinetiles++;
                            resolution = (float)(specialobjects[l].pos2.X - specialobjects[l].pos1.X) / vinetiles;
                        }
                        // Six vertices per segment form two triangles.
                        VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[vinetiles * 6];

                        Vector2[] points = new Vector2[vinetiles + 1];
                        for (int j = 0; j < vinetiles + 1; j++)
                        {
                            // Sample points are spaced evenly along X, and their height comes from
                            // the platform's unburnt curve.
                            int x = specialobjects[l].pos1.X + (int)(resolution * j);
                            int y = (int)specialobjects[l].GetPlatformHeightWithoutBurn(x);
                            points[j] = new Vector2(x, y);
                        }

                        for (int j = 0; j < vinetiles; j++)
                        {
                            float angle1, angle2;
                            // End joints use their own segment's angle, while interior joints
                            // average the two neighbouring segment angles, so adjacent quads share
                            // an edge direction.
                            if (j == 0)
                            {
                                angle1 = AngleTo(points[j], points[j + 1]);
                                angle2 = (AngleTo(points[j], points[j + 1]) + AngleTo(points[j + 1], points[j + 2])) / 2;
                            }
                            else if (j == vinetiles - 1)
                            {
                                angle2 = AngleTo(points[j], points[j + 1]);
                                angle1 = (AngleTo(points[j - 1], points[j]) + AngleTo(points[j], points[j + 1])) / 2;
                            }
                            else
                            {
                                angle1 = (AngleTo(points[j - 1], points[j]) + AngleTo(points[j], points[j + 1])) / 2;
                                angle2 = (AngleTo(points[j], points[j + 1]) + AngleTo(points[j + 1], points[j + 2])) / 2;
                            }
                            float colormul1 = 1f;
                            float colormul2 = 1f;
                            // The first and last joints are drawn at half width, tapering the vine
                            // ends.
                            if (j == 0)
                                colormul1 = 0.5f;
                            if (j == vinetiles - 1)
                                colormul2 = 0.5f;
                            float diff;
                            // diff is the burnt radius around vineburncenter. With vineburntime 0
                            // it is -1.5 * resolution, which leaves the whole vine at full width.
                            if (specialobjects[l].vineburntime > 0)
                            {
                                diff = specialobjects[l].vineburntime;
                            }
                            else
                                diff = -specialobjects[l].vineburntime - (int)(resolution * 1.5f);
                            // The width factor is clamp((|X - centre| - diff) / resolution - 0.5,
                            // 0, 1). With centre 100, diff 40 and resolution 20, X 150 gives 0 and
                            // X 180 gives 1.
                            colormul1 *= MathHelper.Clamp((Math.Abs(points[j].X - specialobjects[l].vineburncenter) - diff) / resolution - 0.5f, 0f, 1f);
                            colormul2 *= MathHelper.Clamp((Math.Abs(points[j + 1].X - specialobjects[l].vineburncenter) - diff) / resolution - 0.5f, 0f, 1f);
                            // In Mission mode the vine width also scales with terrainfadepercent.
                            if (gamemode == GameMode.Mission)
                            {
                                colormul1 *= terrainfadepercent;
                                colormul2 *= terrainfadepercent;
                            }
                            // The offset is perpendicular to the joint angle, at up to 22 * 1.2 =
                            // 26.4 pixels for a full-width joint.
                            Vector2 startoffset = AngleToVector(angle1 - MathHelper.ToRadians(90)) * vinesource.Height * colormul1 * 1.2f;
                            Vector2 endoffset = AngleToVector(angle2 - MathHelper.ToRadians(90)) * vinesource.Height * colormul2 * 1.2f;
                            // Vertex positions use pixel coordinates with camera added to X and
                            // cameray subtracted from Y. Particle3D.NormalizeX and NormalizeY
                            // convert them before they go to effect3d.
                            Vector3 point1 = new Vector3(Particle3D.NormalizeX(points[j].X + camera + startoffset.X * scaledup), Particle3D.NormalizeY(points[j].Y + startoffset.Y * scaledup - cameray), 0);
                            Vector3 point2 = new Vector3(Particle3D.NormalizeX(points[j + 1].X + camera + endoffset.X * scaledup), Particle3D.NormalizeY(points[j + 1].Y + endoffset.Y * scaledup - cameray), 0);
                            Vector3 point3 = new Vector3(Particle3D.NormalizeX(points[j].X + camera + startoffset.X * scaleddown), Particle3D.NormalizeY(points[j].Y + startoffset.Y * scaleddown - cameray), 0);
                            Vector3 point4 = new Vector3(Particle3D.NormalizeX(points[j + 1].X + camera + endoffset.X * scaleddown), Particle3D.NormalizeY(points[j + 1].Y + endoffset.Y * scaleddown - cameray), 0);
                            int swaypos;
                            // During a retreating burn, the texture on each side of vineburncenter
                            // scrolls by vineburntime in that side's direction. Otherwise U is
                            // just the distance along the vine modulo the strip width. For
                            // example, j 3, resolution 50, width 64 and vinesource.X 9 give 150 %
                            // 64 + 9 = 31.
                            if (specialobjects[l].vineburntime < 0)
                            {
                                swaypos = Math.Sign((points[j].X + points[j + 1].X) / 2 - specialobjects[l].vineburncenter);
                                swaypos = (int)((j * resolution - specialobjects[l].vineburntime * -swaypos) % vinesource.Width);
                                // The modulo can be negative, so the width is added until the
                                // value lies in 0..width-1.
                                while (swaypos < 0)
                                    swaypos += vinesource.Width;
                                swaypos += vinesource.X;
                            }
                            else
                                swaypos = vinesource.X + (int)((j * resolution) % vinesource.Width);
                            Color vinelightness = Color.White;
                            if (burntvines)
                                vinelightness = new Color(255, 128, 64);
                            // The triangles are (p1, p2, p3) and (p2, p3, p4). U runs from swaypos
                            // to swaypos + resolution and V spans the strip's top to bottom.
                            vertices[j * 6 + 0] = new VertexPositionColorTexture(point1, vinelightness, vinepixelsize * new Vector2(swaypos, vinesource.Top));
                            vertices[j * 6 + 1] = new VertexPositionColorTexture(point2, vinelightness, vinepixelsize * new Vector2(swaypos + resolution, vinesource.Top));
                            vertices[j * 6 + 2] = new VertexPositionColorTexture(point3, vinelightness, vinepixelsize * new Vector2(swaypos, vinesource.Bottom));

                            vertices[j * 6 + 3] = new VertexPositionColorTexture(point2, vinelightness, vinepixelsize * new Vector2(swaypos + resolution, vinesource.Top));
                            vertices[j * 6 + 4] = new VertexPositionColorTexture(point3, vinelightness, vinepixelsize * new Vector2(swaypos, vinesource.Bottom));
                            vertices[j * 6 + 5] = new VertexPositionColorTexture(point4, vinelightness, vinepixelsize * new Vector2(swaypos + resolution, vinesource.Bottom));
                        }
                        // Each vine is sent as its own draw call with vinetiles * 2 triangles.
                        foreach (EffectPass pass in effect3d.CurrentTechnique.Passes)
                        {
                            pass.Begin();
                            device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length / 3);
                            pass.End();
                        }
                    }
                }
                // effect3d ends before the surrounding batch. No sprites were drawn in that batch.
                effect3d.End();
                spriteBatch.End();
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.Add;
            }
            // The platform batch draws conveyors, leaves and rung ends, while plain rungs collect
            // into verticies.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);

            // rung_count is decremented per rung written, so verticies fills from the end
            // backward.
            VertexPositionColorTexture[] verticies = new VertexPositionColorTexture[rung_count * 6];

            for (int i = 0; i < specialobjects.Count(); i++)
            {
                if (specialobjects[i].type == 4 && specialobjects[i].draw)
                {
                    // A negative animation3 hides the platform entirely and leaves its rung slots
                    // unwritten.
                    if (specialobjects[i].animation3 < 0f)
                        continue;
                    // rungmul copies, with copy j shifted by j * playwidth.
                    for (int j = 0; j < rungmul; j++)
                    {
                        Vector2 pos1 = new Vector2();
                        Vector2 pos2 = new Vector2();
                        pos1.X = specialobjects[i].GetPlatformPos1().X + camera;
                        pos1.Y = specialobjects[i].GetPlatformPos1().Y;
                        pos2.X = specialobjects[i].GetPlatformPos2().X + camera;
                        pos2.Y = specialobjects[i].GetPlatformPos2().Y;
                        // With vertical looping, both ends move by playheight until at least one
                        // lies within the visible vertical range.
                        if (loopvertically)
                        {
                            while (pos1.Y < cameray && pos2.Y < cameray)
                            {
                                pos1.Y += playheight;
                                pos2.Y += playheight;
                            }
                            while (pos1.Y > cameray + screenheight / camerazoom && pos2.Y > cameray + screenheight / camerazoom)
                            {
                                pos1.Y -= playheight;
                                pos2.Y -= playheight;
                            }
                        }
                        // A positive animation4 shakes the platform. The offset has length
                        // animation4 * 6 pixels and points at angle animation4 * 30pi.
                        if (specialobjects[i].animation4 > 0f)
                        {
                            Vector2 offset = AngleToVector(specialobjects[i].animation4 * MathHelper.Pi * 30) * specialobjects[i].animation4 * 6;
                            pos1 += offset;
                            pos2 += offset;
                        }
                        // Outside Mission mode, both ends are pulled back while either lies beyond
                        // playwidth, so the copy at +playwidth covers the wrap.
                        if (gamemode != GameMode.Mission)
                        {
                            while (pos1.X > playwidth || pos2.X > playwidth)
                            {
                                pos1.X -= playwidth;
                                pos2.X -= playwidth;
                            }
                        }
                        pos1.X += j * playwidth;
                        pos2.X += j * playwidth;
                        // A plain rung is two triangles: low p1, low p2, raised p1; and raised p1,
                        // low p2, raised p2. animation3 is passed to PlatformVertex3D as the
                        // raised height.
                        if (specialobjects[i].conveyordirection == 0 && specialobjects[i].platformtype == 0)
                        {
                            rung_count--;
                            verticies[rung_count * 6 + 0] = PlatformVertex3D(pos1, 0f, 0);
                            verticies[rung_count * 6 + 1] = PlatformVertex3D(pos2, 0f, 1);

                            verticies[rung_count * 6 + 2] = PlatformVertex3D(pos1, specialobjects[i].animation3, 0);
                            verticies[rung_count * 6 + 3] = PlatformVertex3D(pos1, specialobjects[i].animation3, 0);

                            verticies[rung_count * 6 + 4] = PlatformVertex3D(pos2, 0f, 1);
                            verticies[rung_count * 6 + 5] = PlatformVertex3D(pos2, specialobjects[i].animation3, 1);
                        }
                        float distance = (float)Math.Sqrt(DistanceSq(pos1, pos2));
                        float angle = AngleTo(pos1, pos2);
                        // For a Nebwaht link, both ends contract toward the midpoint by 1 -
                        // animation3. At animation3 0.25, each end moves 75% of the way in.
                        if (specialobjects[i].link != null && specialobjects[i].link is Nebwaht)
                        {
                            Vector2 middle = ((pos1 + pos2) / 2);

                            pos1 += (middle - pos1) * (1f - specialobjects[i].animation3);
                            pos2 += (middle - pos2) * (1f - specialobjects[i].animation3);
                            distance = (float)Math.Sqrt(DistanceSq(pos1, pos2));
                            angle = AngleTo(pos1, pos2);
                            if (specialobjects[i].link != null && specialobjects[i].link is Nebwaht)
                            {
                                spriteBatch.Draw(whitepixel, pos1, new Rectangle(0, 0, 1, 1),
                                    Color.White, angle - MathHelper.ToRadians(90),
                                    new Vector2(0.5f, 0), new Vector2(2, distance),
                                    SpriteEffects.None, 0);
                                // The end arms tilt from -67.5 degrees at animation3 0 to -45
                                // degrees at 1, the second arm mirrored.
                                angle = (1f - specialobjects[i].animation3 / 2) * -(float)Math.PI / 2;
                                // distance = sin(1.5pi * a) + 2a, and the arms are distance * 40
                                // pixels long. That is 0 at a = 0, about 1.67 at a = 1/3, and 1 at
                                // a = 1, so the arms overshoot before settling.
                                distance = (float)Math.Sin(specialobjects[i].animation3 * Math.PI * 1.5) + specialobjects[i].animation3 * 2;
                                spriteBatch.Draw(gradienttrans, pos1, new Rectangle(0, 0, 1, 512), Color.White,
                                    angle, new Vector2(0.5f, 15), new Vector2(2, distance * 40 / 512),
                                    SpriteEffects.None, 0);
                                spriteBatch.Draw(gradienttrans, pos2, new Rectangle(0, 0, 1, 512), Color.White,
                                    -angle, new Vector2(0.5f, 15), new Vector2(2, distance * 40 / 512),
                                    SpriteEffects.None, 0);
                                // Edits the rung slot written for this object just above, so it
                                // needs conveyordirection 0 and platformtype 0. The raised
                                // vertices are pulled to one peak 0.025 units up at the middle,
                                // and all six vertices then shrink toward that peak by 1 -
                                // animation3.
                                verticies[rung_count * 6 + 2].Position.X = (verticies[rung_count * 6 + 0].Position.X + verticies[rung_count * 6 + 1].Position.X) / 2;
                                verticies[rung_count * 6 + 2].Position.Y -= 0.025f;
                                verticies[rung_count * 6 + 3].Position = verticies[rung_count * 6 + 2].Position;
                                verticies[rung_count * 6 + 5].Position = verticies[rung_count * 6 + 2].Position;
                                Vector3 dest = verticies[rung_count * 6 + 2].Position;
                                for (int k = 0; k < 6; k++)
                                {
                                    verticies[rung_count * 6 + k].Position += (dest - verticies[rung_count * 6 + k].Position) * (1f - specialobjects[i].animation3);
                                }
                                Color bottomcolor; Color topcolor;
                                // A docile Nebwaht turns its rung red; otherwise it is green. In
                                // both cases the top fades to zero alpha.
                                if (!((Nebwaht)specialobjects[i].link).docile)
                                {
                                    bottomcolor = new Color(128, 255, 128);
                                    topcolor = new Color(0, 255, 0, 0);
                                }
                                else
                                {
                                    bottomcolor = new Color(255, 128, 128);
                                    topcolor = new Color(255, 0, 0, 0);
                                }
                                verticies[rung_count * 6 + 0].Color = bottomcolor;
                                verticies[rung_count * 6 + 1].Color = bottomcolor;
                                verticies[rung_count * 6 + 2].Color = topcolor;
                                verticies[rung_count * 6 + 3].Color = topcolor;
                                verticies[rung_count * 6 + 4].Color = bottomcolor;
                                verticies[rung_count * 6 + 5].Color = topcolor;
                            }
                        }
                        else if (specialobjects[i].platformtype == 1 || specialobjects[i].platformtype == 3)
                        {
                            // Type 3 platforms, or the hard mode menu with VineDead set, use the
                            // pink-orange colour range instead of green.
                            bool bubblegum = specialobjects[i].platformtype == 3;
                            if (InHardModeMenu() && hardoptions.Contains("VineDead"))
                                bubblegum = true;
                            bool red = true;
                            Random rand = null;
                            Vector2 last = Vector2.Zero;
                            for (int leaflayer = 0; leaflayer < 2; leaflayer++)
                            {
                                // Each layer seeds Random from the platform id, so the leaves look
                                // the same every frame. The back layer (leaflayer == 0) is drawn
                                // only for platformtype 3.
                                rand = new Random(specialobjects[i].id + leaflayer * 20);
                                // For platforms other than type 3, this jumps straight to the
                                // front layer while keeping the layer 0 seed, so those leaves
                                // follow the id seed.
                                if (leaflayer == 0 && specialobjects[i].platformtype != 3)
                                    leaflayer++;
                                // offset carries the camera, wrap and shake adjustments of pos1
                                // onto leaf positions, which are computed in world coordinates.
                                Vector2 offset = pos1 - new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y);
                                last = Vector2.Zero;
                                bool hasprevious = false;
                                float startx, endx;
                                startx = specialobjects[i].GetPlatformPos1().X;
                                endx = specialobjects[i].GetPlatformPos2().X;
                                float curx = startx;
                                // spikelength is 30 minus 10 times the slope, then multiplied by
                                // 2.2 for type 3 and by 0.35 for every type. A flat type 1
                                // platform spaces leaves 10.5 pixels apart and a flat type 3 one
                                // 23.1.
                                float spikelength = 30 - Math.Abs(specialobjects[i].GetPlatformPos1().Y - specialobjects[i].GetPlatformPos2().Y)
                                    / (endx - startx) * 10f;

                                if (specialobjects[i].platformtype == 3)
                                    spikelength *= 2.2f;
                                spikelength *= 0.35f;
                                int leafindex = 0;
                                // The first iteration stays at startx. Each later step advances by
                                // spikelength, and a leaf is drawn midway between consecutive
                                // sample points.
                                while (curx < specialobjects[i].GetPlatformPos2().X - spikelength * .6f)
                                {
                                    if (curx != startx || hasprevious)
                                        curx += spikelength;
                                    if (curx > specialobjects[i].GetPlatformPos2().X)
                                        break;
                                    float leafx = curx;
                                    // A positive nextpos1.X mirrors the walk so leaves are laid
                                    // from the right end.
                                    if (specialobjects[i].nextpos1.X > 0)
                                    {
                                        leafx -= (int)startx; leafx = (int)endx - leafx;
                                    }
                                    Vector2 leafpos = new Vector2(leafx, specialobjects[i].GetPlatformHeight(leafx));
                                    if (hasprevious)
                                    {
                                        float opacity = 1f;
                                        Vector2 up = Vector2.Zero;
                                        // During a retreating burn, leaves fade over 30 pixels
                                        // inward from the flare edges at centre plus and minus
                                        // vineburntime. up pushes faded leaves along the chord,
                                        // reversed right of the centre.
                                        if (specialobjects[i].vineburntime < 0)
                                        {
                                            int tflare = specialobjects[i].vineburncenter + specialobjects[i].vineburntime;
                                            int bflare = specialobjects[i].vineburncenter - specialobjects[i].vineburntime;
                                            if (leafx < specialobjects[i].vineburncenter && leafx > tflare)
                                            {
                                                opacity = 1f - (leafx - tflare) / 30f;
                                            }
                                            if (leafx > specialobjects[i].vineburncenter && leafx < bflare)
                                            {
                                                opacity = 1f - (bflare - leafx) / 30f;
                                            }
                                            opacity = MathHelper.Clamp(opacity, 0f, 1f);
                                            up = (last - leafpos) * (1f - opacity) * 1f;
                                            if (leafpos.X > specialobjects[i].vineburncenter)
                                                up *= -1f;
                                        }

                                        int suffocation = 0;
                                        // Leaves with an even leafindex get no random positional
                                        // jitter.
                                        if (leafindex % 2 == 0)
                                            suffocation = 1;
                                        // The leaf colour, angle and sprite all come from rand,
                                        // seeded per platform each frame. Leaves therefore stay
                                        // the same from frame to frame, but the order of rand
                                        // calls decides which values each leaf gets.
                                        byte blur = (byte)rand.Next(50, 200);
                                        Color clr;
                                        // Green leaves use blur 50..199 plus 0..54 for red and
                                        // blue, which stays at most 253.
                                        if (!bubblegum)
                                            clr = new Color(
                                                (byte)(blur + rand.Next(0, 55)),
                                                (byte)255,
                                                (byte)(blur + rand.Next(0, 55)), 200);
                                        else
                                            clr = new Color(200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                                        // Back-layer leaves are darkened halfway to black.
                                        if (leaflayer == 0)
                                            clr = Color.Lerp(clr, Color.Black, 0.5f);
                                        if (specialobjects[i].platformtype == 2)
                                        {
                                            clr.R = 255;
                                        }
                                        if (bg.backgroundType == BackgroundType.Shadow)
                                            clr = Color.Black;
                                        if (gamemode == GameMode.Mission)
                                        {
                                            opacity *= terrainfadepercent;
                                        }
                                        // The leaf angle follows the chord with a small random
                                        // tilt, a random half-turn, and, for the type 3 front
                                        // layer, an extra pi/4 or 3pi/4.
                                        float cangle = AngleTo(last, leafpos);
                                        if (red)
                                            cangle += (((float)rand.NextDouble() * 0.4f) - 0.2f) / 2;
                                        else
                                            cangle += (float)rand.NextDouble() * 0.4f - 0.2f;
                                        float oldangle = cangle;
                                        cangle += rand.Next(0, 2) * (float)Math.PI;
                                        if (specialobjects[i].platformtype == 3 && leaflayer == 1)
                                        {
                                            cangle += (float)Math.PI * (rand.Next(0, 2) * 2 + 1) / 4;
                                        }
                                        // Outside Shiny graphics mode, front leaves sway with
                                        // totalframes.
                                        if (GetGraphicMode() != GraphicMode.Shiny && leaflayer == 1)
                                            cangle += (float)Math.Sin(rand.NextDouble() * 3.1415 * 2 + totalframes / (float)40) * 0.2f;
                                        if (leaflayer == 0)
                                        {
                                            // Back-layer leaves are stretched to 1.5 times their
                                            // width and 0.75 times their height, scaled by
                                            // opacity.
                                            spriteBatch.Draw(specialtiles, (last + leafpos) / 2 + offset, new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                            clr
                                            , cangle, new Vector2(16, 8),
                                            new Vector2(opacity * 1.5f, opacity * 3f / 4), SpriteEffects.None, 0f);
                                        }
                                        else if (red)
                                        {
                                            // Front leaves jitter by up to 2 pixels.
                                            Vector2 ovaloffset = (suffocation == 0 ? new Vector2(rand.Next(-4, 5), rand.Next(-4, 5)) : Vector2.Zero) / 2;
                                            spriteBatch.Draw(specialtiles, (last + leafpos) / 2 + offset + ovaloffset + up, new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                               clr
                                                , cangle, new Vector2(16, 8),
                                                opacity * .9f * new Vector2(1f, 0.8f), SpriteEffects.None, 0f);
                                        }
                                        else
                                        {
                                            Vector2 ovaloffset = (suffocation == 0 ? new Vector2(rand.Next(-4, 5), rand.Next(-4, 5)) : Vector2.Zero);
                                            int side = 8;
                                            if (specialobjects[i].nextpos1.X > 0)
                                                side = -8;
                                            if (specialobjects[i].platformtype == 1 && leafindex % 2 == 0)
                                            {
                                                spriteBatch.Draw(specialtiles, (last + leafpos) / 2 + offset + up + ovaloffset + AngleToVector(oldangle +
                                                    MathHelper.ToRadians(90)) * side, new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                                   Color.Lerp(clr, new Color(0, 0, 0, clr.A), 0.3f), cangle + (float)Math.PI, new Vector2(16, 8),
                                                    opacity * 0.7f, SpriteEffects.None, 0f);
                                            }
                                            spriteBatch.Draw(specialtiles, (last + leafpos) / 2 + offset + ovaloffset + up, new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                               clr, cangle, new Vector2(16, 8),
                                                opacity * .9f, SpriteEffects.None, 0f);
                                        }
                                    }
                                    last = leafpos;
                                    hasprevious = true;
                                    leafindex++;
                                }
                            }
                            // Reseeding with the platform id gives the four end tufts a fixed
                            // look. They alternate between the two ends, rise 3 pixels with
                            // animation3, and sway around straight up.
                            rand = new Random(specialobjects[i].id);
                            for (int k = 0; k < 4; k++)
                            {
                                if (k % 2 == 0)
                                    last = pos1;
                                else
                                    last = pos2;
                                byte blur = (byte)rand.Next(50, 150);
                                Color clr;
                                if (!bubblegum)
                                    clr = new Color(
                                        (byte)(blur + rand.Next(0, 55)),
                                        (byte)255,
                                        (byte)(blur + rand.Next(0, 55)), 200);
                                else
                                    clr = new Color(200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                                if (bg.backgroundType == BackgroundType.Shadow)
                                    clr = Color.Black;
                                spriteBatch.Draw(specialtiles, last + new Vector2(0, -3) * specialobjects[i].animation3
                                , new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                clr
                                , (float)Math.Sin(rand.NextDouble() * 3.1415 * 2 + totalframes / (float)60) * 0.4f - (float)Math.PI / 2,
                                new Vector2(24, 8), specialobjects[i].animation3 * .9f, SpriteEffects.None, 0f);
                            }
                        }
                        else if (specialobjects[i].platformtype == 2)
                        {
                            bool burntvines = false;
                            if (hardmode || InHardModeMenu())
                            {
                                if (hardoptions.Contains("VineDead"))
                                    burntvines = true;
                            }
                            // Type 2 vines use one Random for both layers. leafx restarts each
                            // layer, but leafindex carries on.
                            Random rand = new Random(specialobjects[i].id);
                            Vector2 offset = pos1 - new Vector2(specialobjects[i].pos1.X, specialobjects[i].pos1.Y);
                            Vector2 last = Vector2.Zero;
                            float curx = specialobjects[i].GetPlatformPos1().X;
                            float destx = specialobjects[i].GetPlatformPos2().X;
                            float spikelength = 30 - Math.Abs(specialobjects[i].GetPlatformPos1().Y - specialobjects[i].GetPlatformPos2().Y)
                                / (destx - curx) * 10f;
                            int leafindex = 0;
                            for (int leaflayer = 0; leaflayer < 2; leaflayer++)
                            {
                                float leafx = curx;
                                bool hasprevious = false;
                                while (leafx < specialobjects[i].GetPlatformPos2().X - spikelength * .6f)
                                {
                                    // The step is spikelength times a random factor from 0.25 to
                                    // 2.75; with spikelength 30, gaps run from 7.5 to 82.5 pixels.
                                    if (leafx != curx || hasprevious)
                                        leafx += spikelength * (1.5f + ((float)rand.NextDouble() - 0.5f) * 5 * .5f);
                                    if (leafx > specialobjects[i].GetPlatformPos2().X)
                                        break;
                                    Vector2 dest = new Vector2(leafx, specialobjects[i].GetPlatformHeight(leafx));
                                    if (hasprevious)
                                    {
                                        float opacity = 1f;
                                        if (specialobjects[i].vineburntime < 0)
                                        {
                                            int tflare = specialobjects[i].vineburncenter + specialobjects[i].vineburntime;
                                            int bflare = specialobjects[i].vineburncenter - specialobjects[i].vineburntime;
                                            if (leafx < specialobjects[i].vineburncenter && leafx > tflare)
                                            {
                                                opacity = 1f - (leafx - tflare) / 30f;
                                            }
                                            if (leafx > specialobjects[i].vineburncenter && leafx < bflare)
                                            {
                                                opacity = 1f - (bflare - leafx) / 30f;
                                            }
                                            opacity = MathHelper.Clamp(opacity, 0f, 1f);
                                        }
                                        byte blur = (byte)rand.Next(50, 200);
                                        Color clr;
                                        // Burnt vines use the orange range. Otherwise layer 0 is
                                        // green and layer 1 white, and Shadow turns either black.
                                        if (burntvines)
                                            clr = new Color((byte)200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                                        else if (leaflayer == 0)
                                            clr = new Color((byte)(blur + rand.Next(0, 55)), (byte)255, (byte)(blur + rand.Next(0, 55)), 255);
                                        else
                                            clr = Color.White;
                                        if (bg.backgroundType == BackgroundType.Shadow)
                                            clr = Color.Black;
                                        // Layer 0, or any burnt leaf, draws a leaf sprite at 0.35
                                        // to 0.84 of its opacity. The other layer draws a 32x32
                                        // sprite from column 216 at 0.30 to 0.69.
                                        if (leaflayer == 0 || burntvines)
                                        {
                                            opacity *= rand.Next(35, 85) / 100f;
                                            spriteBatch.Draw(specialtiles, (last + dest) / 2 + offset, new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14), clr,
                                                (float)Math.Sin(rand.NextDouble() * 3.1415 * 2 + totalframes / (float)60) * 0.4f - (float)Math.PI / 2, new Vector2(28, 8),
                                                opacity, SpriteEffects.None, 0f);
                                        }
                                        else
                                        {
                                            opacity *= rand.Next(30, 70) / 100f;
                                            spriteBatch.Draw(specialtiles, (last + dest) / 2 + offset, new Rectangle(216, 256 + 32 + rand.Next(0, 2) * 32, 32, 32), clr,
                                                (float)Math.Sin(rand.NextDouble() * 3.1415 * 2 + totalframes / (float)60) * 0.9f, new Vector2(16, 16),
                                                opacity, SpriteEffects.None, 0f);
                                        }
                                    }
                                    last = dest;
                                    hasprevious = true;
                                    leafindex++;
                                }
                            }
                            // Six end tufts alternate between pos1 and pos2 using the continuing
                            // random sequence.
                            for (int k = 0; k < 6; k++)
                            {
                                Vector2 dest;
                                if (k % 2 == 0)
                                    dest = pos1;
                                else
                                    dest = pos2;
                                byte blur = (byte)rand.Next(50, 150);
                                Color clr;
                                if (burntvines)
                                    clr = new Color((byte)200, (byte)rand.Next(20, 200), (byte)rand.Next(0, 20), 200);
                                else
                                    clr = new Color(
                                        (byte)(blur + rand.Next(0, 55)),
                                        (byte)255,
                                        (byte)(blur + rand.Next(0, 55)), 200);
                                if (bg.backgroundType == BackgroundType.Shadow)
                                    clr = Color.Black;
                                spriteBatch.Draw(specialtiles, dest + new Vector2(0, -3) * specialobjects[i].animation3
                                , new Rectangle(rand.Next(0, 4) * 32, 256 + 96 + 1, 32, 14),
                                clr
                                , (float)Math.Sin(rand.NextDouble() * 3.1415 * 2 + totalframes / (float)60) * 0.4f - (float)Math.PI / 2,
                                new Vector2(24, 8), specialobjects[i].animation3 * .9f, SpriteEffects.None, 0f);
                            }
                        }
                        else if (specialobjects[i].conveyordirection == 0)
                        {
                            // A plain platform is a line whose alpha is min(1, 3 * animation3).
                            // animation4 reddens and thickens it: at 0.5 the width is 4.
                            Color linecolor = new Color(1f, 1f, 1f, Math.Min(1f, specialobjects[i].animation3 * 3));
                            float newscale = 2.5f;
                            if (specialobjects[i].animation4 > 0f)
                            {
                                linecolor = Color.Lerp(linecolor, Color.Red, specialobjects[i].animation4);
                                newscale += specialobjects[i].animation4 * 3f;
                            }
                            spriteBatch.Draw(whitepixel, pos1, new Rectangle(0, 0, 1, 1),
                                linecolor, angle - MathHelper.ToRadians(90),
                                new Vector2(0.5f, 0), new Vector2(newscale, distance),
                                SpriteEffects.None, 0);

                            // The end arms tilt from straight up at animation3 0 to level at 1,
                            // and their length follows the same overshoot curve as the Nebwaht
                            // arms.
                            angle = (1f - specialobjects[i].animation3) * -(float)Math.PI / 2;
                            distance = (float)Math.Sin(specialobjects[i].animation3 * Math.PI * 1.5) + specialobjects[i].animation3 * 2;
                            spriteBatch.Draw(gradienttrans, pos1, new Rectangle(0, 0, 1, 512), linecolor,
                                angle, new Vector2(0.5f, 15), new Vector2(newscale, distance * 40 / 512),
                                SpriteEffects.None, 0);
                            spriteBatch.Draw(gradienttrans, pos2, new Rectangle(0, 0, 1, 512), linecolor,
                                -angle, new Vector2(0.5f, 15), new Vector2(newscale, distance * 40 / 512),
                                SpriteEffects.None, 0);
                        }
                        else
                        {
                            Color linecolor = Color.White;
                            bool fast = false;
                            int distperconveyor = 64;
                            // Conveyor speed is |direction * speed|. Above 5 it counts as fast,
                            // except on Shadow, and uses 32-pixel chunks with a red pulse. Above 4
                            // the belt wobbles with radius (speed - 4) / 2, so speed 6 wobbles by
                            // 1 pixel.
                            float conveyorspeed = Math.Abs(specialobjects[i].conveyordirection * specialobjects[i].conveyorspeed);
                            if (bg.backgroundType == BackgroundType.Shadow)
                            {
                                linecolor = Color.Black;
                            }
                            else if (conveyorspeed > 5f)
                            {
                                fast = true;
                                distperconveyor = 32;
                            }
                            Vector2 radial = Vector2.Zero;
                            if (conveyorspeed > 4f)
                                radial = AngleToVector(specialobjects[i].conveyoranim) * (conveyorspeed - 4) / 2;
                            Vector2 newpos = pos1 + radial;
                            int length = (int)distance;
                            // frame scrolls the belt texture by conveyoranim modulo the chunk
                            // length, reversed when the direction is negative.
                            int frame = (int)specialobjects[i].conveyoranim % distperconveyor;

                            if (specialobjects[i].conveyordirection < 0)
                                frame = distperconveyor - frame;
                            Color pointcolor = linecolor;
                            // Draws the belt in chunks along angle, the last one shortened. A
                            // 150-pixel belt with 64-pixel chunks draws 64, 64 and 22.
                            while (length > 0)
                            {
                                if (fast)
                                {
                                    pointcolor = Color.Lerp(linecolor, Color.Red, (float)Math.Sin(specialobjects[i].conveyoranim / 10 +
                                        (length) * Math.Sign(specialobjects[i].conveyordirection) / 64f) * 1f + 0.5f);
                                }
                                spriteBatch.Draw(specialtiles, newpos, new Rectangle(frame + 18, 243, Math.Min(length, distperconveyor), 10),
                                    new Color(pointcolor, Math.Min(1f, specialobjects[i].animation3 * 3)), angle, new Vector2(0, -4), new Vector2(1f, specialobjects[i].animation3),
                                    SpriteEffects.None, 0);

                                spriteBatch.Draw(specialtiles, newpos, new Rectangle(distperconveyor - frame + 18, 225, Math.Min(length, distperconveyor), 12),
                                    new Color(pointcolor, Math.Min(1f, specialobjects[i].animation3 * 3)), angle, new Vector2(0, 0), new Vector2(1f, specialobjects[i].animation3),
                                    SpriteEffects.None, 0);
                                if (bg.backgroundType == BackgroundType.Shadow)
                                    spriteBatch.Draw(specialtiles, newpos, new Rectangle(distperconveyor - frame + 18, 225, Math.Min(length, distperconveyor), 1),
                                        new Color(Color.White, Math.Min(1f, specialobjects[i].animation3 * 3)), angle, new Vector2(0, 0), new Vector2(1f, specialobjects[i].animation3 * 2),
                                        SpriteEffects.None, 0);
                                newpos += AngleToVector(angle) * distperconveyor;
                                length -= distperconveyor;
                            }
                            // The end wheels turn by conveyoranim * direction * 0.1 and are
                            // mirrored when the direction is positive.
                            int motor = Math.Sign(specialobjects[i].conveyordirection);
                            float feather = specialobjects[i].conveyoranim * specialobjects[i].conveyordirection * 0.1f;
                            spriteBatch.Draw(specialtiles, pos1 + radial + new Vector2(0, 7 * specialobjects[i].animation3),
                                new Rectangle(1, 225, 16, 17),
                                linecolor,
                                feather,
                                new Vector2(8 - motor, 9),
                                new Vector2(specialobjects[i].animation3),
                                motor > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                            spriteBatch.Draw(specialtiles, pos2 + radial + new Vector2(0, 7 * specialobjects[i].animation3),
                                new Rectangle(1, 225, 16, 17),
                                linecolor,
                                feather,
                                new Vector2(8 - motor, 9),
                                new Vector2(specialobjects[i].animation3),
                                motor > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                            // rungopacity cycles 0..30 with conveyoranim, reversed for negative
                            // direction, and slides an arrow along each end. Its alpha is min(2
                            // sin(pi r / 30), 1) times min(|speed|, 1); r 2 gives about 0.42 at
                            // speed 1 or more.
                            float rungopacity = (specialobjects[i].conveyoranim * 0.5f) % 30;
                            if (specialobjects[i].conveyordirection < 0)
                                rungopacity = 30 - rungopacity;
                            float rungop = Math.Min((float)Math.Sin(Math.PI * rungopacity / 30) * 2, 1);
                            rungop *= Math.Min(Math.Abs(specialobjects[i].conveyorspeed), 1f);
                            spriteBatch.Draw(specialtiles, pos1 + radial + new Vector2(0, 7), new Rectangle(0, 243, 16, 12), Color.White,
                                angle, new Vector2(-8 - rungopacity, 6), new Vector2(1f, rungop),
                                specialobjects[i].conveyordirection < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);

                            spriteBatch.Draw(specialtiles, pos2 + radial + new Vector2(0, 7), new Rectangle(0, 243, 16, 12), Color.White,
                                angle, new Vector2(24 + (30 - rungopacity), 6), new Vector2(1f, rungop),
                                specialobjects[i].conveyordirection < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                        }
                    }
                }
            }
            spriteBatch.End();
            // The rung pass runs only when at least one plain rung was counted. The texture
            // depends on the foreground: noisebig, stained glass, brick or transition.
            if (verticies.Length > 0)
            {
                effect3d.Parameters["hixantPercent"].SetValue(0);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                device.RenderState.CullMode = CullMode.None;
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                effect3d.CurrentTechnique = effect3d.Techniques["TexturedNoShading"];
                if (bg.fgtype == ForegroundType.Noise)
                    effect3d.Parameters["xTexture"].SetValue(noisebig);
                else if (bg.fgtype == ForegroundType.Cave || bg.fgtype == ForegroundType.CaveDark)
                    effect3d.Parameters["xTexture"].SetValue(stainedglass);
                else if (bg.fgtype == ForegroundType.Brick)
                    effect3d.Parameters["xTexture"].SetValue(brickplatform);
                else
                    effect3d.Parameters["xTexture"].SetValue(transition);
                effect3d.Begin();
                foreach (EffectPass pass in effect3d.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // All rungs go out in one draw call with two triangles per rung.
                    device.DrawUserPrimitives(PrimitiveType.TriangleList, verticies, 0, verticies.Length / 3);
                    pass.End();
                }
                effect3d.End();
                spriteBatch.End();
                if (bg.backgroundType == BackgroundType.Shadow)
                    device.RenderState.BlendFunction = BlendFunction.Add;
            }
            // In edit mode, a line runs from each type 0 or type 5 block with a lock queue to the
            // queue's position. The block currently being linked is skipped, since its line was
            // drawn earlier.
            if (editmode)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                for (int i = 0; i < specialobjects.Count(); i++)
                {
                    if (specialobjects[i].type == 0 || specialobjects[i].type == 5)
                    {
                        if (specialobjects[i].lockenemyqueue != null && specialobjects[i] != metalblocklocking)
                        {

                            Vector2 blockcenter = new Vector2();
                            blockcenter.X = specialobjects[i].rect.Center.X + camera;
                            blockcenter.Y = specialobjects[i].rect.Center.Y;
                            DrawLine(spriteBatch, blockcenter, specialobjects[i].lockenemyqueue.position + new Vector2(camera, 0), new Color(0f, 1f, 0f, 0.4f), new Color(1f, 1f, 1f, 0.6f));

                        }
                    }
                }
                spriteBatch.End();
            }
            // Spikes are drawn last, above every special object.
            DrawSpikes(Color.Gray, true, false);
        }
    }
}
