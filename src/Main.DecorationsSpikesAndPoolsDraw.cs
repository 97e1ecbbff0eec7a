/*
 * Draws the level's hazards and ornaments each frame from the static tile lists: spikes,
 * start-screen platform lines and grey tiles, animated acid or lava pools, decoration sprites and
 * platform girders. It also builds the vertices for platform strips with scrolling texture
 * coordinates, and has small helpers for thick lines and a per-foreground number. Every drawing
 * method opens and closes its own SpriteBatch with cameramatrix. The horizontal camera offset is
 * added to positions by hand, and outside Mission mode they are wrapped by playwidth.
 * DrawSpecialTilesLayer2 calls DrawSpikes, then ends its own batch before it may call
 * DrawDecorations, because a SpriteBatch cannot be begun twice without End. Shared state drives
 * the looks: totalframes animates colours and textures, hixantpercent fades them, and bg picks the
 * palette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Sprite sheet from which spikes and decorations cut their fixed source rectangles;
        /// DrawGirders also passes it to each tile's DrawGirder.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D specialtiles;
        /// <summary>
        /// Transform given to every SpriteBatch.Begin in this file; horizontal camera shifts are
        /// still added to positions separately.
        /// </summary>
        private Microsoft.Xna.Framework.Matrix cameramatrix;
        /// <summary>
        /// PlatformVertex3D blends toward white by 1 - |value| whenever this isn't exactly 1.
        /// Start-screen lines also shrink toward their end point by |value|: at 0.25 the start sits
        /// a quarter of the way from lineend to linestart.
        /// </summary>
        public static float terrainfadepercent;
        /// <summary>
        /// Vertical offset added to the Y of every acid pool rectangle before culling and drawing.
        /// </summary>
        private static int lavaheight;
        /// <summary>
        /// Pools drawn by DrawSpecialTilesLayer2, each coloured by lavacolor or, when that is 0, by
        /// bg.acidcolor.
        /// </summary>
        public static System.Collections.Generic.List<kitty.Main.SpecialTile> specialobjectsacid;
        /// <summary>
        /// Decoration tiles drawn by DrawDecorations; only entries with type of 100 or more are
        /// drawn.
        /// </summary>
        public static System.Collections.Generic.List<kitty.Main.SpecialTile> specialobjectsdecorations;
        /// <summary>
        /// Builds one vertex of a platform strip: a screen position through Particle3D's
        /// normalizers, a colour from the background settings, and a texture coordinate that
        /// scrolls with totalframes. offset moves the vertex vertically by 15 zoomed units per unit
        /// and sets its alpha to 0 when positive. side picks between the two circuit colours.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture PlatformVertex3D(Microsoft.Xna.Framework.Vector2 pos, float offset, int side)
        {
            pos *= kitty.Main.camerazoom;
            // The zoomed X is kept before normalizing, because the texture U coordinate below is
            // built from it and not from the normalized value.
            float zoomedx = pos.X;
            pos.X = kitty.Main.Particle3D.NormalizeX(pos.X);
            // Y is zoomed, moved by offset and unscrolled by cameray, all at zoom scale. With zoom
            // 1, offset 1, cameray 100 and pos.Y 300, the value passed in is 300 + 15 - 100 = 215.
            pos.Y = kitty.Main.Particle3D.NormalizeY(pos.Y + offset * 15f * kitty.Main.camerazoom - (float)kitty.Main.cameray * kitty.Main.camerazoom);
            Microsoft.Xna.Framework.Graphics.Color color;
            // Shadow backgrounds and Brick foregrounds use plain white. Any other foreground takes
            // circuitcolor for side 0 and circuitcolor2 for any other side.
            if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
            {
                color = Microsoft.Xna.Framework.Graphics.Color.White;
            }
            else
            {
                if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Brick)
                {
                    color = Microsoft.Xna.Framework.Graphics.Color.White;
                }
                else
                {
                    if (side == 0)
                    {
                        color = kitty.Main.bg.circuitcolor;
                    }
                    else
                    {
                        color = kitty.Main.bg.circuitcolor2;
                    }
                }
            }
            // The blend amount is 1 - |fade|, so a fade of 0.25 moves the colour 75% of the way to
            // white, and a fade of -1 leaves it unchanged, just as 1 does.
            if (kitty.Main.terrainfadepercent != 1f)
            {
                color = Microsoft.Xna.Framework.Graphics.Color.Lerp(color, Microsoft.Xna.Framework.Graphics.Color.White, 1f - System.Math.Abs(kitty.Main.terrainfadepercent));
            }
            // Only vertices with a positive offset become fully transparent; vertices at offset 0
            // or below keep the colour's alpha.
            if (offset > 0f)
            {
                color.A = 0;
            }
            // Camera-relative X in unzoomed units, used only for the U texture coordinate; the
            // checked cast throws if camera doesn't fit.
            float x = ((float)((double)zoomedx - (double)checked((float)kitty.Main.camera)) / kitty.Main.camerazoom);
            if (kitty.Main.gamemode != kitty.Main.GameMode.Mission)
            {
                // Outside Mission mode the camera offset is subtracted after unzooming. At zoom 2
                // with zoomedx 400 and camera 50, this gives 400/2 - 50 = 150, while the Mission
                // formula gives (400 - 50)/2 = 175.
                x = ((float)((double)zoomedx / (double)kitty.Main.camerazoom - (double)checked((float)kitty.Main.camera)));
            }
            // Brick repeats its texture every 24 units of x. V scrolls once per 60 frames: at
            // totalframes 90, 90 % 60 = 30 adds 0.5.
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Brick)
            {
                return new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture(new Microsoft.Xna.Framework.Vector3(pos, 0f), color, new Microsoft.Xna.Framework.Vector2(x / 24f, offset * 1f + (float)(kitty.Main.totalframes % 60uL) / 60f));
            }
            // Cave textures repeat every 512 units, and V scrolls the other way, completing one
            // cycle per 200 frames.
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Cave || kitty.Main.bg.fgtype == kitty.Main.ForegroundType.CaveDark)
            {
                return new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture(new Microsoft.Xna.Framework.Vector3(pos, 0f), color, new Microsoft.Xna.Framework.Vector2(x / 512f, offset * 0.2f - (float)(kitty.Main.totalframes % 200uL) / 200f));
            }
            // Noise uses a 220-frame cycle and a much smaller offset factor, so the strip's two
            // edges sample nearly the same V.
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Noise)
            {
                return new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture(new Microsoft.Xna.Framework.Vector3(pos, 0f), color, new Microsoft.Xna.Framework.Vector2(x / 512f, offset * 0.02f - (float)(kitty.Main.totalframes % 220uL) / 220f));
            }
            // Every other foreground scrolls horizontally instead: U gains 1/60 per frame, and V
            // depends only on offset.
            return new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture(new Microsoft.Xna.Framework.Vector3(pos, 0f), color, new Microsoft.Xna.Framework.Vector2(x / 512f + (float)(kitty.Main.totalframes % 60uL) / 60f, offset * 1.5f));
        }
        /// <summary>
        /// Draws the second special-tile layer in a fixed order: spikes first in their own batch,
        /// then start-screen platform lines and tiles plus all visible pools in one batch, then
        /// decorations in a further batch when DecorationsOnTop allows. Nothing is drawn while
        /// CutsceneMaster is an Orzinav.
        /// </summary>
        public void DrawSpecialTilesLayer2(bool inStartScreen)
        {
            if (kitty.Main.CutsceneMaster is kitty.Main.Orzinav)
            {
                return;
            }
            this.DrawSpikes(Microsoft.Xna.Framework.Graphics.Color.White, false, inStartScreen);
            // Visible area in world units, used to cull pools. X stays 0 because the camera offset
            // is added to each pool rectangle instead. With screenwidth 800 and zoom 2 it is 400
            // units wide.
            Microsoft.Xna.Framework.Rectangle viewrect = new Microsoft.Xna.Framework.Rectangle(0, kitty.Main.cameray, (int)((float)kitty.Main.screenwidth / kitty.Main.camerazoom), (int)((float)kitty.Main.screenheight / kitty.Main.camerazoom));
            if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
            {
                // Shadow backgrounds draw this layer additively, so the translucent black pools
                // add nothing there; other backgrounds alpha-blend.
                this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, this.cameramatrix);
            }
            else
            {
                this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.AlphaBlend, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, this.cameramatrix);
            }
            // Integer overflow in this block throws OverflowException instead of wrapping.
            checked
            {
                Microsoft.Xna.Framework.Rectangle tilerect;
                for (int i = 0; i < System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjects); i++)
                {
                    // Only type 4 platforms with conveyordirection 0 and platformtype 0 are drawn
                    // as lines, and only on the start screen. DrawGirders handles exactly the
                    // other type 4 platforms.
                    if (inStartScreen && kitty.Main.specialobjects[i].type == 4 && kitty.Main.specialobjects[i].conveyordirection == 0 && kitty.Main.specialobjects[i].platformtype == 0)
                    {
                        // Copies at -1 and +1 playwidth cover the wrap-around seam outside Mission
                        // mode; Mission draws only the j = 0 copy.
                        for (int j = -1; j <= 1; j++)
                        {
                            if (j == 0 || kitty.Main.gamemode != kitty.Main.GameMode.Mission)
                            {
                                for (int k = 12; k >= 0; k -= 4)
                                {
                                    Microsoft.Xna.Framework.Graphics.Color linecolor;
                                    if (kitty.Main.hardmode)
                                    {
                                        linecolor = new Microsoft.Xna.Framework.Graphics.Color(1f - (float)k / 24f, 1f - (float)k / 12f, 1f - (float)k / 12f, 1f);
                                    }
                                    else
                                    {
                                        linecolor = new Microsoft.Xna.Framework.Graphics.Color(1f - (float)k / 12f, 1f - (float)k / 24f, 1f - (float)k / 12f, 1f);
                                    }
                                    Microsoft.Xna.Framework.Vector2 linestart;
                                    // Both ends are shifted by the camera plus the wrap copy's
                                    // offset; k moves them down.
                                    linestart = new Microsoft.Xna.Framework.Vector2((float)(kitty.Main.specialobjects[i].pos1.X + checked(kitty.Main.camera + j * kitty.Main.playwidth)), (float)(kitty.Main.specialobjects[i].pos1.Y + k));
                                    Microsoft.Xna.Framework.Vector2 lineend;
                                    lineend = new Microsoft.Xna.Framework.Vector2((float)(kitty.Main.specialobjects[i].pos2.X + checked(kitty.Main.camera + j * kitty.Main.playwidth)), (float)(kitty.Main.specialobjects[i].pos2.Y + k));
                                    // Vector2.Lerp(lineend, linestart, t) keeps the end fixed and
                                    // draws only the fraction t of the line, so the line grows
                                    // from its end as |terrainfadepercent| rises toward 1.
                                    linestart = Microsoft.Xna.Framework.Vector2.Lerp(lineend, linestart, System.Math.Abs(kitty.Main.terrainfadepercent));
                                    kitty.Main.DrawLine(this.spriteBatch, linestart, lineend, linecolor, linecolor);
                                }
                            }
                        }
                    }
                    // Type 0 tiles draw as grey boxes on the start screen; tiles marked
                    // hardmodeonly appear only in hard mode.
                    if (inStartScreen && kitty.Main.specialobjects[i].type == 0 && (!kitty.Main.specialobjects[i].hardmodeonly || kitty.Main.hardmode))
                    {
                        tilerect = kitty.Main.specialobjects[i].rect;
                        // Shrinks each side by 4, so a 32 by 32 tile becomes a 24 by 24 box that
                        // starts 4 units in.
                        tilerect.Inflate(-4, -4);
                        tilerect.Offset(kitty.Main.camera, 0);
                        this.spriteBatch.Draw(kitty.Main.whitepixel, tilerect, Microsoft.Xna.Framework.Graphics.Color.Gray);
                    }
                }
                // Draws each pool whose rectangle, shifted by the camera and lavaheight, meets the
                // view rectangle.
                for (int l = 0; l < System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjectsacid); l++)
                {
                    tilerect = new Microsoft.Xna.Framework.Rectangle(kitty.Main.specialobjectsacid[l].rect.X + kitty.Main.camera, kitty.Main.specialobjectsacid[l].rect.Y + kitty.Main.lavaheight, kitty.Main.specialobjectsacid[l].rect.Width, kitty.Main.specialobjectsacid[l].rect.Height);
                    // Outside Mission mode a pool pushed left of 0 by the camera is moved right by
                    // screenwidth.
                    if (kitty.Main.gamemode != kitty.Main.GameMode.Mission && tilerect.X < 0)
                    {
                        tilerect.X += kitty.Main.screenwidth;
                    }
                    int toptrim = 0;
                    tilerect.Y += toptrim;
                    tilerect.Height -= toptrim;
                    // Pools outside the view are skipped entirely, colour work included.
                    if (viewrect.Intersects(tilerect))
                    {
                        // Colour priority: Shadow backgrounds give translucent black, then the
                        // start screen gives translucent yellow, then a positive per-pool
                        // lavacolor, and last bg.acidcolor.
                        Microsoft.Xna.Framework.Graphics.Color poolcolor;
                        if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
                        {
                            poolcolor = new Microsoft.Xna.Framework.Graphics.Color(0f, 0f, 0f, 0.5f);
                        }
                        else
                        {
                            if (inStartScreen)
                            {
                                poolcolor = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 0f, 0.7f);
                            }
                            else
                            {
                                if (kitty.Main.specialobjectsacid[l].lavacolor > 0)
                                {
                                    if (kitty.Main.specialobjectsacid[l].lavacolor == 1)
                                    {
                                        // lavacolor 1 swings between two colours once every 400
                                        // frames. The lerp amount sin(...) * 0.5 + 0.5 stays in 0
                                        // to 1, and rect.X shifts the phase so neighbouring pools
                                        // differ. At X 100 and frame 0, the sine is 1, which gives
                                        // the second colour.
                                        poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(50, 150, 255), new Microsoft.Xna.Framework.Graphics.Color(50, 200, 150), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 400uL)))) / 400.0 * 3.1415926535897931 * 2.0) * 0.5 + 0.5));
                                    }
                                    else
                                    {
                                        if (kitty.Main.specialobjectsacid[l].lavacolor == 2)
                                        {
                                            // lavacolor 2 feeds HSV a first argument that grows by
                                            // 1/400 per frame, plus twice the pool's X over 400,
                                            // with fixed 0.5, 1 and 0.7 for the rest.
                                            poolcolor = HSV((float)(kitty.Main.specialobjectsacid[l].rect.X * 2 + checked((int)(kitty.Main.totalframes % 400uL))) / 400f, 0.5f, 1f, 0.7f);
                                        }
                                        else
                                        {
                                            if (kitty.Main.specialobjectsacid[l].lavacolor == 3)
                                            {
                                                // lavacolor 3 multiplies by 40 instead of 2, giving
                                                // 20 swings per 400 frames, one every 20 frames,
                                                // with the phase changing steeply along X.
                                                poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(163, 53, 201), new Microsoft.Xna.Framework.Graphics.Color(100, 100, 100), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 400uL)))) / 400.0 * 3.1415926535897931 * 40.0) * 0.5 + 0.5));
                                            }
                                            else
                                            {
                                                if (kitty.Main.specialobjectsacid[l].lavacolor == 4)
                                                {
                                                    // lavacolor 4 uses the same 20-frame swing as 3,
                                                    // between two greens.
                                                    poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(128, 255, 128), new Microsoft.Xna.Framework.Graphics.Color(200, 255, 128), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 400uL)))) / 400.0 * 3.1415926535897931 * 40.0) * 0.5 + 0.5));
                                                }
                                                else
                                                {
                                                    if (kitty.Main.specialobjectsacid[l].lavacolor == 5)
                                                    {
                                                        // lavacolor 5 to 7 and above use a 300-frame window
                                                        // with factor 50, so 25 swings per 300 frames, one
                                                        // every 12 frames, from white toward a tint.
                                                        poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), new Microsoft.Xna.Framework.Graphics.Color(150, 200, 250), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 300uL)))) / 300.0 * 3.1415926535897931 * 50.0) * 0.5 + 0.5));
                                                    }
                                                    else
                                                    {
                                                        if (kitty.Main.specialobjectsacid[l].lavacolor == 6)
                                                        {
                                                            poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 100), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 300uL)))) / 300.0 * 3.1415926535897931 * 50.0) * 0.5 + 0.5));
                                                        }
                                                        else
                                                        {
                                                            if (kitty.Main.specialobjectsacid[l].lavacolor == 7)
                                                            {
                                                                poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), new Microsoft.Xna.Framework.Graphics.Color(255, 100, 100), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 300uL)))) / 300.0 * 3.1415926535897931 * 50.0) * 0.5 + 0.5));
                                                            }
                                                            else
                                                            {
                                                                // Reached for every lavacolor above 7, which swings
                                                                // toward blue.
                                                                poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255), new Microsoft.Xna.Framework.Graphics.Color(100, 100, 255), (float)(System.Math.Sin((double)((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 300uL)))) / 300.0 * 3.1415926535897931 * 50.0) * 0.5 + 0.5));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a per-pool colour, bg.acidcolor 3 gives flat white
                                    // at 0.7 alpha, and other values start from an HSV colour that
                                    // moves with X and time.
                                    if (kitty.Main.bg.acidcolor == 3)
                                    {
                                        poolcolor = new Microsoft.Xna.Framework.Graphics.Color(1f, 1f, 1f, 0.7f);
                                    }
                                    else
                                    {
                                        poolcolor = HSV((float)(kitty.Main.specialobjectsacid[l].rect.X + checked((int)(kitty.Main.totalframes % 400uL))) / 400f, 0.5f, 1f, 0.7f);
                                        // acidcolor 0, 1 or 2 pins red, green or blue respectively
                                        // to 255 on top of the HSV colour; any other value leaves
                                        // it unchanged.
                                        if (kitty.Main.bg.acidcolor == 0)
                                        {
                                            poolcolor.R = 255;
                                        }
                                        if (kitty.Main.bg.acidcolor == 1)
                                        {
                                            poolcolor.G = 255;
                                        }
                                        if (kitty.Main.bg.acidcolor == 2)
                                        {
                                            poolcolor.B = 255;
                                        }
                                    }
                                }
                            }
                        }
                        // hixantpercent 0 leaves the pool colour unchanged and 1 turns it into
                        // transparent black.
                        poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(poolcolor, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, kitty.Main.hixantpercent);
                        // The blue tint from animation1 is applied before the red tint from
                        // animation2, so red wins where both are full.
                        if (kitty.Main.specialobjectsacid[l].animation1 > 0f)
                        {
                            poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(poolcolor, Microsoft.Xna.Framework.Graphics.Color.Blue, kitty.Main.specialobjectsacid[l].animation1);
                        }
                        if (kitty.Main.specialobjectsacid[l].animation2 > 0f)
                        {
                            poolcolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(poolcolor, Microsoft.Xna.Framework.Graphics.Color.Red, kitty.Main.specialobjectsacid[l].animation2);
                        }
                        // The white pixel texture is stretched over the pool rectangle and tinted
                        // with the final colour.
                        this.spriteBatch.Draw(kitty.Main.whitepixel, tilerect, default(System.Nullable<Microsoft.Xna.Framework.Rectangle>), poolcolor, 0f, new Microsoft.Xna.Framework.Vector2(0.5f, 0f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    }
                }
                // The batch must end here because DrawDecorations begins its own.
                this.spriteBatch.End();
                if (this.DecorationsOnTop())
                {
                    this.DrawDecorations();
                }
            }
        }
        /// <summary>
        /// True for every decoration type except Bones, which decides whether
        /// DrawSpecialTilesLayer2 draws decorations.
        /// </summary>
        public bool DecorationsOnTop()
        {
            return kitty.Main.bg.decorationtype != kitty.Main.DecorationType.Bones;
        }
        /// <summary>
        /// Draws every visible decoration additively. The colours are set once per call from the
        /// background and hixantpercent, then each tile gets its own origin, rotation, source
        /// rectangle, flip and scale from its type, platformtype and animation values. A negative
        /// hixantpercent wraps the drawing in BeginHixantEffect and EndHixantEffect inside the
        /// batch.
        /// </summary>
        public void DrawDecorations()
        {
            // An empty list skips Begin and End entirely.
            if (System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjectsdecorations) > 0)
            {
                this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, this.cameramatrix);
                if (kitty.Main.hixantpercent < 0f)
                {
                    BeginHixantEffect(false);
                }
                // basecolor tints the front of most types, backcolor101 the back layer of type
                // 101, and frontcolor104 and backcolor104 the two layers of type 104.
                Microsoft.Xna.Framework.Graphics.Color basecolor = Microsoft.Xna.Framework.Graphics.Color.White;
                Microsoft.Xna.Framework.Graphics.Color backcolor101 = new Microsoft.Xna.Framework.Graphics.Color(1f, 0.6f, 0.2f);
                Microsoft.Xna.Framework.Graphics.Color frontcolor104 = new Microsoft.Xna.Framework.Graphics.Color(255, 128, 64);
                Microsoft.Xna.Framework.Graphics.Color backcolor104 = new Microsoft.Xna.Framework.Graphics.Color(200, 64, 64);
                // Under additive blending a black sprite adds nothing, so Shadow backgrounds make
                // the decorations contribute no light.
                if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
                {
                    basecolor = Microsoft.Xna.Framework.Graphics.Color.Black;
                    backcolor101 = Microsoft.Xna.Framework.Graphics.Color.Black;
                    frontcolor104 = Microsoft.Xna.Framework.Graphics.Color.Black;
                    backcolor104 = Microsoft.Xna.Framework.Graphics.Color.Black;
                }
                checked
                {
                    // A positive hixantpercent fades in two stages. At 0.5 the first lerp reaches
                    // black and the second has amount 0. At 1 the second lerp reaches transparent
                    // black.
                    if (kitty.Main.hixantpercent > 0f)
                    {
                        basecolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(basecolor, Microsoft.Xna.Framework.Graphics.Color.Black, kitty.Main.hixantpercent * 2f);
                        basecolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(basecolor, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, kitty.Main.hixantpercent * 2f - 1f);
                        backcolor101 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor101, Microsoft.Xna.Framework.Graphics.Color.Black, kitty.Main.hixantpercent * 2f);
                        backcolor101 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor101, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, kitty.Main.hixantpercent * 2f - 1f);
                        frontcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(frontcolor104, Microsoft.Xna.Framework.Graphics.Color.Black, kitty.Main.hixantpercent * 2f);
                        frontcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(frontcolor104, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, kitty.Main.hixantpercent * 2f - 1f);
                        backcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor104, Microsoft.Xna.Framework.Graphics.Color.Black, kitty.Main.hixantpercent * 2f);
                        backcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor104, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, kitty.Main.hixantpercent * 2f - 1f);
                    }
                    // A negative value fades straight to transparent black at double rate, so -0.5
                    // already gives an amount of 1.
                    if (kitty.Main.hixantpercent < 0f)
                    {
                        float amount = -kitty.Main.hixantpercent;
                        basecolor = Microsoft.Xna.Framework.Graphics.Color.Lerp(basecolor, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, amount * 2f);
                        backcolor101 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor101, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, amount * 2f);
                        frontcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(frontcolor104, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, amount * 2f);
                        backcolor104 = Microsoft.Xna.Framework.Graphics.Color.Lerp(backcolor104, Microsoft.Xna.Framework.Graphics.Color.TransparentBlack, amount * 2f);
                    }
                    int stride = 1;
                    for (int i = 0; i < System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjectsdecorations); i += stride)
                    {
                        // Only decoration types of 100 or more with draw set and a non-negative
                        // animation3 are drawn; animation3 also drives the scale and origin below.
                        if (kitty.Main.specialobjectsdecorations[i].type >= 100 && kitty.Main.specialobjectsdecorations[i].draw && kitty.Main.specialobjectsdecorations[i].animation3 >= 0f)
                        {
                            Microsoft.Xna.Framework.Vector2 position;
                            position = new Microsoft.Xna.Framework.Vector2((float)kitty.Main.specialobjectsdecorations[i].pos1.X, (float)kitty.Main.specialobjectsdecorations[i].pos1.Y);
                            // A broken decoration is drawn at breakpos instead of its tile
                            // position.
                            if (kitty.Main.specialobjectsdecorations[i].broken)
                            {
                                position = kitty.Main.specialobjectsdecorations[i].breakpos;
                            }
                            Microsoft.Xna.Framework.Vector2 origin;
                            float rotation;
                            Microsoft.Xna.Framework.Rectangle sourcerect;
                            Microsoft.Xna.Framework.Graphics.SpriteEffects effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                            Microsoft.Xna.Framework.Vector2 scale = Microsoft.Xna.Framework.Vector2.One;
                            // Type 102 raises its pivot by up to 20 as animation3 falls from 1 to
                            // 0, lifts the sprite 7 units, and picks the sprite column with
                            // platformtype * 12.
                            if (kitty.Main.specialobjectsdecorations[i].type == 102)
                            {
                                origin = new Microsoft.Xna.Framework.Vector2(6f, 22f + (1f - kitty.Main.specialobjectsdecorations[i].animation3) * 20f);
                                position.Y -= 7f;
                                rotation = kitty.Main.specialobjectsdecorations[i].animation1;
                                sourcerect = new Microsoft.Xna.Framework.Rectangle(138 + kitty.Main.specialobjectsdecorations[i].platformtype * 12, 369, 10, 23);
                                // Even pos1.X flips the sprite horizontally, so alternating tiles
                                // mirror each other.
                                if (kitty.Main.specialobjectsdecorations[i].pos1.X % 2 == 0)
                                {
                                    effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                }
                                // The extra tilt is (1 - animation3) times pos1.X % 2 * 2 - 1.
                                // That gives +1 for X 5 and -1 for X 4, while C#'s remainder gives
                                // -3 for X -3.
                                rotation += (1f - kitty.Main.specialobjectsdecorations[i].animation3) * (float)(kitty.Main.specialobjectsdecorations[i].pos1.X % 2 * 2 - 1) * 1f;
                            }
                            else
                            {
                                // Type 101 turns by a quarter turn (pi / 2) and picks its column
                                // with platformtype * 24; Flowers backgrounds shorten it to 0.8
                                // height.
                                if (kitty.Main.specialobjectsdecorations[i].type == 101)
                                {
                                    if (kitty.Main.bg.decorationtype == kitty.Main.DecorationType.Flowers)
                                    {
                                        scale.Y *= 0.8f;
                                    }
                                    origin = new Microsoft.Xna.Framework.Vector2(12f, 20f + (1f - kitty.Main.specialobjectsdecorations[i].animation3) * 20f);
                                    rotation = kitty.Main.specialobjectsdecorations[i].animation1 - 1.5707964f;
                                    sourcerect = new Microsoft.Xna.Framework.Rectangle(138 + kitty.Main.specialobjectsdecorations[i].platformtype * 24, 393, 22, 23);
                                    if (kitty.Main.specialobjectsdecorations[i].pos1.X % 2 == 0)
                                    {
                                        effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                    }
                                    rotation += (1f - kitty.Main.specialobjectsdecorations[i].animation3) * (float)(kitty.Main.specialobjectsdecorations[i].pos1.X % 2 * 2 - 1) * 1f;
                                }
                                else
                                {
                                    if (kitty.Main.specialobjectsdecorations[i].type == 104)
                                    {
                                        // Height varies by tile: 0.5 + (X / 2 % 5) / 6, between
                                        // 0.5 and about 1.17. At X 14, 7 % 5 = 2 gives 0.5 +
                                        // 0.333, about 0.83.
                                        scale.Y *= 0.5f + (float)(kitty.Main.specialobjectsdecorations[i].pos1.X / 2 % 5) / 6f;
                                        origin = new Microsoft.Xna.Framework.Vector2(12f, 20f + (1f - kitty.Main.specialobjectsdecorations[i].animation3) * 20f);
                                        rotation = kitty.Main.specialobjectsdecorations[i].animation1 - 1.5707964f;
                                        // platformtype % 3 chooses among three 11-wide columns, so
                                        // values 3 and up reuse the first three sprites.
                                        sourcerect = new Microsoft.Xna.Framework.Rectangle(138 + kitty.Main.specialobjectsdecorations[i].platformtype % 3 * 24, 393, 11, 23);
                                        if (kitty.Main.specialobjectsdecorations[i].pos1.X % 2 == 0)
                                        {
                                            effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                        }
                                        rotation += (1f - kitty.Main.specialobjectsdecorations[i].animation3) * (float)(kitty.Main.specialobjectsdecorations[i].pos1.X % 2 * 2 - 1) * 1f;
                                    }
                                    else
                                    {
                                        // Type 103 has two layouts. A platformtype of 6 or more
                                        // pulls the sprite 6 units back along
                                        // AngleToVector(animation1), uses a fixed origin Y of 16
                                        // and adds animation2 to the rotation. Lower values index
                                        // a three-column grid of half-height sprites.
                                        if (kitty.Main.specialobjectsdecorations[i].type == 103)
                                        {
                                            origin = new Microsoft.Xna.Framework.Vector2(12f, 20f + (1f - kitty.Main.specialobjectsdecorations[i].animation3) * 10f);
                                            rotation = kitty.Main.specialobjectsdecorations[i].animation1 - 1.5707964f;
                                            if (kitty.Main.specialobjectsdecorations[i].platformtype >= 6)
                                            {
                                                if (kitty.Main.specialobjectsdecorations[i].platformtype == 6)
                                                {
                                                    position += AngleToVector(kitty.Main.specialobjectsdecorations[i].animation1) * -6f;
                                                }
                                                else
                                                {
                                                    position += AngleToVector(kitty.Main.specialobjectsdecorations[i].animation1) * -6f;
                                                }
                                                // Columns start at 210 and advance 24 per
                                                // platformtype above 6.
                                                sourcerect = new Microsoft.Xna.Framework.Rectangle(210 + (kitty.Main.specialobjectsdecorations[i].platformtype - 6) * 24, 417, 22, 23);
                                                if (kitty.Main.specialobjectsdecorations[i].platformtype == 6)
                                                {
                                                    origin.Y = 16f;
                                                }
                                                else
                                                {
                                                    origin.Y = 16f;
                                                }
                                                origin.X -= 1f;
                                                rotation += kitty.Main.specialobjectsdecorations[i].animation2;
                                            }
                                            else
                                            {
                                                int platformtype = kitty.Main.specialobjectsdecorations[i].platformtype;
                                                // Values 0 to 5 form a three-column grid:
                                                // platformtype 4 gives column 1 and row 1, so the
                                                // source starts at (162, 429).
                                                sourcerect = new Microsoft.Xna.Framework.Rectangle(138 + platformtype % 3 * 24, 417 + platformtype / 3 * 12, 22, 11);
                                                // Halving and then subtracting 1 maps the origin Y
                                                // of 20 at full animation3 to 9, matching the
                                                // 11-tall sprite.
                                                origin.Y /= 2f;
                                                origin.Y -= 1f;
                                            }
                                            if (kitty.Main.specialobjectsdecorations[i].pos1.X % 2 == 0)
                                            {
                                                effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                                            }
                                        }
                                        else
                                        {
                                            // Any other decoration type of 100 or more gets an
                                            // empty source rectangle, no rotation and a zero
                                            // origin.
                                            origin = Microsoft.Xna.Framework.Vector2.Zero;
                                            rotation = 0f;
                                            sourcerect = Microsoft.Xna.Framework.Rectangle.Empty;
                                        }
                                    }
                                }
                            }
                            // X scales by animation3 squared and Y by 5 - 4 * animation3, so 1
                            // gives (1, 1) and 0.5 gives (0.25, 3): a shrinking tile gets thin and
                            // tall.
                            scale *= new Microsoft.Xna.Framework.Vector2(kitty.Main.specialobjectsdecorations[i].animation3 * kitty.Main.specialobjectsdecorations[i].animation3, 5f - kitty.Main.specialobjectsdecorations[i].animation3 * 4f);
                            // An animation4 of 1 scales the sprite to nothing.
                            scale *= 1f - kitty.Main.specialobjectsdecorations[i].animation4;
                            position.X += (float)kitty.Main.camera;
                            // Outside Mission mode X is wrapped into 0 up to playwidth, so with
                            // playwidth 800, -50 becomes 750; Mission mode leaves it unwrapped.
                            if (kitty.Main.gamemode != kitty.Main.GameMode.Mission)
                            {
                                while (position.X < 0f)
                                {
                                    position.X += (float)kitty.Main.playwidth;
                                }
                                position.X %= (float)kitty.Main.playwidth;
                            }
                            // Type 101 first gets a back layer turned by an extra half turn (pi)
                            // and 0.8 as tall, in backcolor101.
                            if (kitty.Main.specialobjectsdecorations[i].type == 101 && !kitty.Main.specialobjectsdecorations[i].broken)
                            {
                                this.spriteBatch.Draw(this.specialtiles, position, new System.Nullable<Microsoft.Xna.Framework.Rectangle>(sourcerect), kitty.Main.specialobjectsdecorations[i].broken ? new Microsoft.Xna.Framework.Graphics.Color(backcolor101, kitty.Main.specialobjectsdecorations[i].animation3) : backcolor101, rotation + 3.14159274f, origin, scale * new Microsoft.Xna.Framework.Vector2(1f, 0.8f), effects, 0f);
                            }
                            // Type 104 with platformtype below 3 gets a back layer in
                            // backcolor104; higher values draw only the front layer.
                            if (kitty.Main.specialobjectsdecorations[i].type == 104 && !kitty.Main.specialobjectsdecorations[i].broken && kitty.Main.specialobjectsdecorations[i].platformtype < 3)
                            {
                                this.spriteBatch.Draw(this.specialtiles, position, new System.Nullable<Microsoft.Xna.Framework.Rectangle>(sourcerect), kitty.Main.specialobjectsdecorations[i].broken ? new Microsoft.Xna.Framework.Graphics.Color(backcolor101, kitty.Main.specialobjectsdecorations[i].animation3) : backcolor104, rotation + 3.14159274f, origin, scale * new Microsoft.Xna.Framework.Vector2(1f, 0.8f), effects, 0f);
                            }
                            // Type 104 takes frontcolor104 for its front layer, and every other type
                            // takes the base colour. A broken decoration's alpha follows
                            // animation3.
                            if (kitty.Main.specialobjectsdecorations[i].type == 104)
                            {
                                this.spriteBatch.Draw(this.specialtiles, position, new System.Nullable<Microsoft.Xna.Framework.Rectangle>(sourcerect), kitty.Main.specialobjectsdecorations[i].broken ? new Microsoft.Xna.Framework.Graphics.Color(frontcolor104, kitty.Main.specialobjectsdecorations[i].animation3) : frontcolor104, rotation, origin, scale, effects, 0f);
                            }
                            else
                            {
                                this.spriteBatch.Draw(this.specialtiles, position, new System.Nullable<Microsoft.Xna.Framework.Rectangle>(sourcerect), kitty.Main.specialobjectsdecorations[i].broken ? new Microsoft.Xna.Framework.Graphics.Color(basecolor, kitty.Main.specialobjectsdecorations[i].animation3) : basecolor, rotation, origin, scale, effects, 0f);
                            }
                        }
                    }
                    // The effect ends before the batch closes, pairing the Begin call above under
                    // the same condition.
                    if (kitty.Main.hixantpercent < 0f)
                    {
                        EndHixantEffect();
                    }
                    this.spriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Draws girders for every drawn, unlinked type 4 platform that isn't a start-screen line
        /// platform. An end point shared by several platforms is drawn only once. Nothing is drawn
        /// during the Orzinav cutscene or on Shadow backgrounds.
        /// </summary>
        public void DrawGirders()
        {
            if (kitty.Main.CutsceneMaster is kitty.Main.Orzinav)
            {
                return;
            }
            if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
            {
                return;
            }
            // The batch begins only when the first qualifying platform is found, and ends only if
            // it was begun.
            bool batchbegun = false;
            // End points already drawn this call. The check is a linear scan for each end, so cost
            // grows with platforms times drawn ends.
            List<Microsoft.Xna.Framework.Point> drawnends = new List<Microsoft.Xna.Framework.Point>();
            checked
            {
                for (int i = 0; i < System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjects); i++)
                {
                    if (kitty.Main.specialobjects[i].type == 4 && (kitty.Main.specialobjects[i].conveyordirection != 0 || kitty.Main.specialobjects[i].platformtype != 0) && kitty.Main.specialobjects[i].draw && kitty.Main.specialobjects[i].link == null)
                    {
                        if (!batchbegun)
                        {
                            this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, this.cameramatrix);
                            batchbegun = true;
                        }
                        bool alreadydrawn = false;
                        for (int j = 0; j < System.Linq.Enumerable.Count<Microsoft.Xna.Framework.Point>(drawnends); j++)
                        {
                            // If two platforms share the end (100, 200), the first draws its
                            // girder there with girderlength1 and the second skips it.
                            if (drawnends[j] == kitty.Main.specialobjects[i].GetPlatformPos1())
                            {
                                alreadydrawn = true;
                            }
                        }
                        if (!alreadydrawn)
                        {
                            drawnends.Add(kitty.Main.specialobjects[i].GetPlatformPos1());
                            kitty.Main.specialobjects[i].DrawGirder(this.spriteBatch, kitty.Main.specialobjects[i].GetPlatformPos1(), this.specialtiles, kitty.Main.specialobjects[i].girderlength1);
                        }
                        // The flag is reset so the second end is checked on its own; each end uses
                        // its own girder length.
                        alreadydrawn = false;
                        for (int k = 0; k < System.Linq.Enumerable.Count<Microsoft.Xna.Framework.Point>(drawnends); k++)
                        {
                            if (drawnends[k] == kitty.Main.specialobjects[i].GetPlatformPos2())
                            {
                                alreadydrawn = true;
                            }
                        }
                        if (!alreadydrawn)
                        {
                            drawnends.Add(kitty.Main.specialobjects[i].GetPlatformPos2());
                            kitty.Main.specialobjects[i].DrawGirder(this.spriteBatch, kitty.Main.specialobjects[i].GetPlatformPos2(), this.specialtiles, kitty.Main.specialobjects[i].girderlength2);
                        }
                    }
                }
                if (batchbegun)
                {
                    this.spriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Draws every drawn type 2 spike in one additive batch, in the given colour darkened 30%
        /// toward black on Shadow backgrounds. useanim2 takes rotation from animation2 and hides
        /// broken spikes. Otherwise rotation comes from animation1 and broken spikes are drawn at
        /// breakpos with a higher pivot.
        /// </summary>
        public void DrawSpikes(Microsoft.Xna.Framework.Graphics.Color color, bool useanim2, bool inStartScreen)
        {
            if (kitty.Main.CutsceneMaster is kitty.Main.Orzinav)
            {
                return;
            }
            if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
            {
                color = Microsoft.Xna.Framework.Graphics.Color.Lerp(color, Microsoft.Xna.Framework.Graphics.Color.Black, 0.3f);
            }
            this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, this.cameramatrix);
            checked
            {
                for (int i = 0; i < System.Linq.Enumerable.Count<kitty.Main.SpecialTile>(kitty.Main.specialobjects); i++)
                {
                    if (kitty.Main.specialobjects[i].type == 2 && kitty.Main.specialobjects[i].draw && (!kitty.Main.specialobjects[i].broken || !useanim2))
                    {
                        Microsoft.Xna.Framework.Vector2 position;
                        position = new Microsoft.Xna.Framework.Vector2((float)kitty.Main.specialobjects[i].pos1.X, (float)kitty.Main.specialobjects[i].pos1.Y);
                        Microsoft.Xna.Framework.Vector2 origin;
                        // The pivot sits 57 units down the 60-tall sprite. A broken spike pivots
                        // at 35 instead.
                        origin = new Microsoft.Xna.Framework.Vector2(10f, 57f);
                        if (kitty.Main.specialobjects[i].broken)
                        {
                            position = kitty.Main.specialobjects[i].breakpos;
                            origin.Y = 35f;
                        }
                        position.X += (float)kitty.Main.camera;
                        float rotation;
                        if (useanim2)
                        {
                            rotation = kitty.Main.specialobjects[i].animation2;
                        }
                        else
                        {
                            rotation = kitty.Main.specialobjects[i].animation1;
                        }
                        // animation3 is truncated to a frame index, and each frame steps 22 to the
                        // left: frame 0 starts at 235 and frame 2 at 191.
                        int spikeframe = (int)kitty.Main.specialobjects[i].animation3;
                        Microsoft.Xna.Framework.Rectangle sourcerect;
                        sourcerect = new Microsoft.Xna.Framework.Rectangle(235 - 22 * spikeframe, 196, 21, 60);
                        // The start screen and Shadow backgrounds always use the sprite at column
                        // 147, whatever the frame.
                        if (inStartScreen)
                        {
                            sourcerect.X = 147;
                        }
                        if (kitty.Main.bg.backgroundType == kitty.Main.BackgroundType.Shadow)
                        {
                            sourcerect.X = 147;
                        }
                        this.spriteBatch.Draw(this.specialtiles, position, new System.Nullable<Microsoft.Xna.Framework.Rectangle>(sourcerect), color, rotation, origin, 1f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    }
                }
                this.spriteBatch.End();
            }
        }
        /// <summary>
        /// Draws a line as two stretched white-pixel strips turned by AngleTo(pos1, pos2): an outer
        /// strip in c1, then a thinner core in c2 on top. The length is the square root of
        /// DistanceSq, so a result of 25 gives 5.
        /// </summary>
        public static void DrawLine(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 pos1, Microsoft.Xna.Framework.Vector2 pos2, Microsoft.Xna.Framework.Graphics.Color c1, Microsoft.Xna.Framework.Graphics.Color c2)
        {
            float rotation = kitty.Main.AngleTo(pos1, pos2);
            float linelength = (float)System.Math.Sqrt((double)kitty.Main.DistanceSq(pos1, pos2));
            float outerthickness = 3f;
            float corethickness = 1f;
            // Outside edit mode the strips are 7 and 3 thick instead of 3 and 1.
            if (!kitty.Main.editmode)
            {
                outerthickness = 7f;
                corethickness = 3f;
            }
            // Origin (0, 0.5) pins pos1 to the strip's left edge, halfway up the source texel, so
            // the strip turns about pos1 and spreads its thickness to both sides of the line.
            spriteBatch.Draw(kitty.Main.whitepixel, pos1, null, c1, rotation, new Microsoft.Xna.Framework.Vector2(0f, 0.5f), new Microsoft.Xna.Framework.Vector2(linelength, outerthickness), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            spriteBatch.Draw(kitty.Main.whitepixel, pos1, null, c2, rotation, new Microsoft.Xna.Framework.Vector2(0f, 0.5f), new Microsoft.Xna.Framework.Vector2(linelength, corethickness), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Returns a number per foreground type: 4 for Brick and Circle, 5 for Circuit, 2 for
        /// Noise, Cave and CaveDark, and 1 for any other type.
        /// </summary>
        public static int GetMaxFGColor()
        {
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Brick)
            {
                return 4;
            }
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Circle)
            {
                return 4;
            }
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Circuit)
            {
                return 5;
            }
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Noise)
            {
                return 2;
            }
            if (kitty.Main.bg.fgtype == kitty.Main.ForegroundType.Cave || kitty.Main.bg.fgtype == kitty.Main.ForegroundType.CaveDark)
            {
                return 2;
            }
            return 1;
        }
    }
}
