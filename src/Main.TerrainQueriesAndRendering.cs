/*
 * Answers where a point lies against the screen and the level, tests pixels against the terrain
 * map, and keeps the terrain page textures in step with that map. TerrainCheckSpecific is the core
 * query: it wraps or clamps coordinates by game mode and vertical looping, reports edge bands as
 * solid (2) or open (0), and otherwise reads terrainmap; the other TerrainCheck variants only
 * adjust the point before calling it. DestroyTerrainCircleBasic changes terrainmap and queues
 * touched pixels in terrainmapupdates, one list per screen-wide column of pages.
 * UpdateTerrainGraphics either rebuilds every page or drains those queues, recoloring pixels
 * through SetTerrainGraphic into terraingraphicscolors and uploading only pages that changed.
 * Debug and HUD drawing, tiled image drawing and conversion of a level image into the 0/1 map
 * complete the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Saves only once Startscreen.done is set, so quitting from the start screen writes
        /// nothing; the save runs before the base exit handling.
        /// </summary>
        protected override void OnExiting(Object sender, EventArgs args)
        {
            if (Startscreen.done)
            {
                this.saveload.Save(input);
            }

            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Works in zoomed world units: the visible box is screenwidth / camerazoom by screenheight
        /// / camerazoom, with y measured from cameray and x taken as is. threshold widens the box
        /// on every side, so with threshold 16 a point at x = -10 still counts as on screen.
        /// </summary>
        public static bool OnScreen(Vector2 position, int threshold = 0)
        {
            if (position.X < -threshold)
                return false;
            if (position.Y - cameray < -threshold && !loopvertically)
                return false;

            if (position.X > screenwidth / camerazoom + threshold)
                return false;
            if (position.Y - cameray > screenheight / camerazoom + threshold && !loopvertically)
                return false;

            // When looping vertically the relative y tests above are skipped and the same bounds
            // are tested here in absolute y.
            if (loopvertically)
            {
                if (position.Y > cameray + screenheight / camerazoom + threshold)
                    return false;

                if (position.Y < cameray - threshold)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Outside Mission the level is centered on the screen, so x may run (playwidth -
        /// screenwidth) / 2 past either screen edge; for playwidth 1600 and screenwidth 800 the
        /// allowed x range is -400 - threshold to 1200 + threshold. In Mission x is taken relative
        /// to camera and both axes must lie within the play area widened by threshold.
        /// </summary>
        public static bool OnLevel(Vector2 position, int threshold)
        {
            if (gamemode != GameMode.Mission)
            {
                if (position.X < -(playwidth - screenwidth) / 2 - threshold)
                    return false;
                if (position.Y < -threshold && !loopvertically)
                    return false;

                if (position.X > screenwidth + (playwidth - screenwidth) / 2 + threshold)
                    return false;
                if (position.Y > playheight && !loopvertically)
                    return false;
            }
            else
            {
                if (position.X - camera < -threshold)
                    return false;
                if (position.Y < -threshold)
                    return false;
                if (position.X - camera > playwidth + threshold)
                    return false;
                if (position.Y > playheight + threshold)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Squared distance avoids a square root when only comparing distances; from (0,0) to (3,4)
        /// it returns 25.
        /// </summary>
        public static float DistanceSq(Vector2 position1, Vector2 position2)
        {
            return (float)(Math.Pow(position2.X - position1.X, 2.0) + Math.Pow(position2.Y - position1.Y, 2.0));
        }
        public static float Sqr(float x)
        {
            return x * x;
        }
        /// <summary>
        /// Same difference terms as DistanceSq, then the square root; (0,0) to (3,4) gives 5.
        /// </summary>
        public static float Distance(Vector2 position1, Vector2 position2)
        {
            return (float)Math.Sqrt(Math.Pow(position2.X - position1.X, 2.0) + Math.Pow(position2.Y - position1.Y, 2.0));
        }
        /// <summary>
        /// Radians from position1 toward position2 via Atan2(dy, dx), in the range -pi to pi; with
        /// y growing downward on screen, (0,0) to (0,1) gives pi/2, pointing down.
        /// </summary>
        public static float AngleTo(Vector2 position1, Vector2 position2)
        {
            return (float)Math.Atan2(position2.Y - position1.Y, position2.X - position1.X);
        }

        /// <summary>
        /// The debug panel is drawn only in Debug mode and never while a screenshot is being taken;
        /// the HUD below is independent of it.
        /// </summary>
        void DrawForeground()
        {
            if (Main.gamemode == GameMode.Debug && !takescreenshot)
            {
                // Translucent black strip behind the debug text, as tall as screentopthreshold.
                spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screentopthreshold), new Color((byte)0, (byte)0, (byte)0, (byte)120));
                Color col = new Color((byte)255, (byte)255, (byte)255);
                Color col2 = new Color((byte)0, (byte)0, (byte)0);
                font.DrawStringOneFrameShadow("Shots: " + playershots.Count, new Vector2(5, 5), col, col2, 20, 15, 2, 2);
                // Counts every particle list together as one total.
                font.DrawStringOneFrameShadow("Particles: " + (particles.Count + particlesdistort.Count + particlescolor.Count + particlesspecial.Count + particlesunder.Count 
                    + particlesalpha.Count + particle3d.Count), new Vector2(5, 15), col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Enemies: " + enemies.Count, new Vector2(155, 5), col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Enemy shots: " + enemyshots.Count, new Vector2(155, 15), col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Damage: " + shotdamage, new Vector2(305, 5), col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Kills: " + killsthisround, new Vector2(305, 15), col, col2, 20, 15, 2, 2);

                string enemyversion;
                // Versions above 3 show the Font.Greek value for 3 plus a number, e.g. nextversion
                // 5 shows "-100" from (5 - 3) * 50; versions up to 3 show the Font.Greek value for
                // that index.
                if (Enemy.nextversion > 3)
                {
                    enemyversion = Font.Greek(3) + "-" + ((Enemy.nextversion - 3) * 50);
                }
                else
                {
                    enemyversion = Font.Greek(Enemy.nextversion).ToString();
                }
                font.DrawStringOneFrameShadow("Enemy: " + enemyspawnname + " " + enemyversion, new Vector2(455, 5),
                    col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Theme: " + nextTerrainType, new Vector2(455, 15),
                    col, col2, 20, 15, 2, 2);
                font.DrawStringOneFrameShadow("Camera Y: " + cameray, new Vector2(680, 15),
                    col, col2, 20, 15, 2, 2);

                font.DrawStringRightOneFrameShadow("Weather:", new Vector2(790, 30), col, col2, 20, 15, 2, 2);
                // Weather entries are listed right-aligned at x 790, one every 13 pixels from y
                // 45; an empty list prints "none" in the first slot.
                if (weather.Count() > 0)
                {
                    for (int i = 0; i < weather.Count(); i++)
                    {
                       font.DrawStringRightOneFrameShadow(weather[i].w.ToString() + " " + weather[i].turns, new Vector2(790, 45 + 13 * i), col, col2, 20, 15, 2, 2);

                    }
                }
                else
                {
                     font.DrawStringRightOneFrameShadow("none", new Vector2(790, 45), col, col2, 20, 15, 2, 2);
                }
            }
            
            // The whole HUD is skipped for the two named cutscenes and whenever disableui is set.
            if (Cutscene.currentScene != "Exgal" && Cutscene.currentScene != "DoubleMagnaExchikke" && !disableui)
            {
                // The weapon bar is hidden while editing a mission and needs player control or an
                // ArikanD cutscene master, and is also skipped in the second form of an Aekros
                // master and during enemy cutscenes; the last argument passes whether pause.menux
                // is negative.
                if (gamemode != GameMode.Mission || !editmode)
                {
                    if (player.control || CutsceneMaster is ArikanD)
                    {
                        if (!(CutsceneMaster is Aekros && (CutsceneMaster as Aekros).secondform))
                        {
                            if (!inEnemyCutscene)
                                weaponbar.Draw(spriteBatch, font, input, pause.menux < 0);
                        }
                    }
                }

                // Endless and Debug share the same HUD.
                if (gamemode == GameMode.Endless || gamemode == GameMode.Debug)
                {
                    EndlessDraw();
                }

                // The mission HUD needs player control or edit mode and is never drawn during
                // training.
                if (gamemode == GameMode.Mission)
                {
                    if (player.control || editmode)
                    {
                        if (!training)
                            MissionDraw();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the source rectangle's size as the tile step, or a 0 by 0 step when there is no
        /// source rectangle, and draws every tile fully with no rotation.
        /// </summary>
        void TileImage(Texture2D texture, Vector2 position, Rectangle? sourcerect, Color color, int width, int height)
        {
            if (sourcerect != null)
            {
                TileImage(texture, position, new Vector2(sourcerect.Value.Width, sourcerect.Value.Height),
                    sourcerect, color, width, height, false, 1f);
            }
            else
            {
                TileImage(texture, position, new Vector2(0, 0), sourcerect, color, width, height, false, 1f);
            }
        }

        /// <summary>
        /// Draws a width by height grid of the texture, stepping size per tile from position.
        /// </summary>
        void TileImage(Texture2D texture, Vector2 position, Vector2 size, Rectangle? sourcerect, Color color, int width, int height, bool rotate = false, float tilepercent = 1f)
        {
            // Seeding from the source rectangle's position gives the same random pattern on every
            // call with that source, so partly tiled areas do not flicker between frames.
            Random rand;
            if (sourcerect != null) 
                 rand = new Random((int)sourcerect.Value.X + (int)sourcerect.Value.Y * 10);
            else
                 rand = new Random(0);
            // Draw size is rounded up so fractional steps leave no gaps between neighboring tiles.
            Vector2 drawsize = new Vector2((float)Math.Ceiling(size.X), (float)Math.Ceiling(size.Y));
            Vector2 drawposition = Vector2.Zero;
            for (int y = 0; y < height; y++)
            {
                drawposition.Y = y * size.Y + position.Y;
                for (int x = 0; x < width; x++)
                {
                    drawposition.X = x * size.X + position.X;
                    float quadtilepercent = 1f;
                    Color quadcolor = color;
                    if (tilepercent < 1f)
                    {
                        // Each tile gets r + 2 * tilepercent - 1, with r random in [0,1), capped
                        // at 1; the color is blended toward white by how far it falls short of 1,
                        // then the tile is drawn whole if the value exceeds 0.25, else skipped.
                        // With tilepercent 0.5 the value is just r, so about three quarters of
                        // tiles show; with 0.25 it is r - 0.5 and only r above 0.75 shows.
                        quadtilepercent = (float)rand.NextDouble() + tilepercent * 2 - 1f;
                        if (quadtilepercent > 1f)
                            quadtilepercent = 1f;
                        quadcolor = Color.Lerp(quadcolor, Color.White, 1f - quadtilepercent);
                        quadtilepercent *= 2;
                        if (quadtilepercent > .5f)
                            quadtilepercent = 1f;
                        else
                            quadtilepercent = 0f;
                    }
                    if (quadtilepercent > 0.00001f)
                    {
                        // The rotated form turns 90 degrees about the rectangle's top-left corner,
                        // so the rectangle starts size.X to the right with width and height
                        // swapped, and the turned image fills the same cell.
                        if (!rotate)
                            spriteBatch.Draw(texture,
                                new Rectangle((int)drawposition.X,
                                              (int)drawposition.Y,
                                              (int)(drawsize.X * quadtilepercent),
                                              (int)(drawsize.Y * quadtilepercent)), sourcerect, quadcolor);
                        else
                            spriteBatch.Draw(texture, new Rectangle((int)drawposition.X + (int)size.X,
                                              (int)drawposition.Y,
                                              (int)(drawsize.Y * quadtilepercent),
                                              (int)(drawsize.X * quadtilepercent)), sourcerect, quadcolor,
                                MathHelper.ToRadians(90), Vector2.Zero, SpriteEffects.None, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Any nonzero value counts as solid, including the 2 reported for edge bands.
        /// </summary>
        public static bool TerrainCheck(Vector2 pixel)
        {
            return TerrainCheckSpecific(pixel) > 0;
        }

        public static bool TerrainCheck(Point pixel)
        {
            return TerrainCheckSpecific(new Vector2(pixel.X, pixel.Y)) > 0;
        }

        /// <summary>
        /// When looping, y is brought into 0 to playheight - 1, e.g. y = -5 with playheight 600
        /// becomes 595. Outside Mission x is wrapped by adding ten widths before the modulo; in
        /// Mission x is passed through and TerrainCheckSpecific clamps it.
        /// </summary>
        public static bool TerrainCheckLoop(Vector2 pixel)
        {
            if (loopvertically)
            {
                while (pixel.Y < 0)
                {
                    pixel.Y += playheight;
                }
                pixel.Y = pixel.Y % playheight;
            }

            if (gamemode != GameMode.Mission)
            {
                return TerrainCheckSpecific(new Vector2((pixel.X + 10 * playwidth) % playwidth, pixel.Y)) > 0;
            }
            else
            {
                return TerrainCheckSpecific(pixel) > 0;
            }
        }

        /// <summary>
        /// Turns a screen x into a level x by subtracting camera and rounding to the nearest pixel
        /// before the lookup truncates it.
        /// </summary>
        public static bool TerrainCheckCamera(Vector2 pixel)
        {
            return TerrainCheck(new Vector2((float)Math.Round(pixel.X - camera), pixel.Y));
        }

        /// <summary>
        /// Returns the stored terrain byte, or a made-up value at the edges: 2 for solid bands and
        /// walls, 0 for open space. The steps must run in order, since each later step relies on x
        /// and y having been brought into range by the earlier ones.
        /// </summary>
        public static byte TerrainCheckSpecific(Vector2 pixel)
        {
            int x = (int)pixel.X;
            int y = (int)pixel.Y;
            if (gamemode != GameMode.Mission)
            {
                // Outside Mission x wraps: negatives gain ten widths until non-negative, then the
                // modulo applies, e.g. playwidth 800 and x = -50 become 7950 and then 750. In
                // Mission x is clamped, so points beyond a side read the edge column.
                while (x < 0)
                {
                    x += playwidth * 10;
                } if (x >= playwidth)
                {
                    x %= playwidth;
                }
            }
            else
            {
                if (x < 0)
                {
                    x = 0;
                }
                if (x >= playwidth)
                {
                    x = playwidth - 1;
                }
            }
            // Looping levels wrap y the same way; otherwise y stays raw and the edge checks below
            // keep it out of the array lookup.
            if (loopvertically)
            {
                while (y < 0)
                {
                    y += playheight;
                }
                y %= playheight;
            }
            // Without a top threshold or looping, the top row and above, and the bottom (the last
            // 32 rows outside Mission, or below the map in Mission), are decided here. Outside
            // Mission these areas are always open (0).
            if (screentopthreshold <= 0 && !loopvertically)
            {
                if (y <= 0 || (gamemode != GameMode.Mission && y >= playheight - 32) || (gamemode == GameMode.Mission && y >= playheight))
                {
                    int howfaroutside = 2;
                    // In Mission below the map, the answer copies whether the row 2 pixels above
                    // the bottom is a wall (2), else 0; that row is in range, so the recursive
                    // call ends in a normal lookup or threshold check.
                    if (y >= playheight && gamemode == GameMode.Mission && screenbottomthreshold <= 0)
                    {
                        byte impossible2 = TerrainCheckSpecific(new Vector2(pixel.X, playheight - howfaroutside));
                        if (impossible2 == 2)
                        {
                            return 2;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (y <= 0 && gamemode == GameMode.Mission && screentopthreshold <= 0)
                    {
                        byte impossible2 = TerrainCheckSpecific(new Vector2(pixel.X, howfaroutside));
                        if (impossible2 == 2)
                        {
                            return 2;
                        }
                        else
                        {
                            return 0;
                        }

                    }
                    else if (gamemode == GameMode.Mission)
                    {
                        // Reached in Mission only below the map with a positive bottom threshold:
                        // the side strips count as wall, the rest as open.
                        if ((x < screensidesthreshold || x > playwidth - screensidesthreshold))
                        {
                            return 2;
                        }
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            // Rows within screenbottomthreshold of the bottom or screentopthreshold of the top are
            // solid with value 2, except on looping levels.
            if (y >= playheight - screenbottomthreshold || y <= screentopthreshold)
            {
                if (!loopvertically)
                {
                    return 2;
                }
            }
            // In Mission, strips screensidesthreshold wide on each side are walls.
            if (gamemode == GameMode.Mission)
            {
                if ((x < screensidesthreshold || x >= playwidth - screensidesthreshold))
                {
                    return 2;
                }
            }

            // By here x and y are within the map on every path.
            return terrainmap[x, y];
        }

        /// <summary>
        /// Clears every page; isemptylevel is passed as donotsetdata, so an empty level gets its
        /// arrays sized without filling or uploading any texture.
        /// </summary>
        public void UpdateTerrainGraphics(bool full = false, bool isemptylevel = false)
        {
            UpdateTerrainGraphics(full, true, isemptylevel);
        }

        /// <summary>
        /// A full call sizes one page per screen-sized tile of the level, e.g. playwidth 2000 and
        /// screenwidth 800 give 3 page columns; a partial call only redraws queued pixels and
        /// columns.
        /// </summary>
        public void UpdateTerrainGraphics(bool full, bool clearall, bool donotsetdata)
        {
            // Nothing is built while staying in the main menu.
            if (gamemode == GameMode.MainMenu && nextmode == GameMode.MainMenu)
            {
                return;
            }

            // For the levels matched here, full rebuilds paint only the border pages and partial
            // updates discard all queued work.
            bool iscrystalcave = false;
            if (IsLevel(mission, "*superrobots") || IsLevel(mission, "superpopper"))
            {
                iscrystalcave = true;
            }
            if (full)
            {
                numterraingraphics = (int)Math.Ceiling((float)playwidth / (float)screenwidth);
                numterraingraphicsy = (int)Math.Ceiling((float)playheight / (float)screenheight);
                // One queue per page column; a pixel's x / screenwidth picks its queue.
                terrainmapupdates = new List<Vector2>[(int)Math.Ceiling((float)playwidth / (float)screenwidth)];
                for (int i = 0; i < numterraingraphics; i++)
                {
                    terrainmapupdates[i] = new List<Vector2>();
                }
                terraingraphicscolors = new Color[numterraingraphics, numterraingraphicsy][];
                terraingraphics = new Texture2D[numterraingraphics, numterraingraphicsy];

                if (!donotsetdata)
                {
                    // In Mission, outside edit mode and with the same textfilepath hash as the
                    // last full build, a copy of the cached colors is used instead of recoloring
                    // each pixel. Copying keeps later pixel edits from changing the cache, and
                    // since terraingraphics was just replaced, each page gets a new texture.
                    if (gamemode == GameMode.Mission && textfilepath.GetHashCode() == lastterrainhash && !editmode)
                    {
                        terraingraphicscolors = CacheTerrainGraphicsColors(cacheterraingraphicscolors);
                        for (int i = 0; i < numterraingraphics; i++)
                        {
                            for (int j = 0; j < numterraingraphicsy; j++)
                            {
                                if (terraingraphics[i, j] == null)
                                    terraingraphics[i, j] = new Texture2D(device, screenwidth, screenheight, 1, TextureUsage.None, SurfaceFormat.Color);
                                terraingraphics[i, j].SetData(terraingraphicscolors[i, j], 0, terraingraphicscolors[i, j].Length, SetDataOptions.Discard);
                            }
                        }
                        return;
                    }
                    // Recorded so a later full rebuild of the same file can take the cache path.
                    lastterrainhash = textfilepath.GetHashCode();
                    for (int i = 0; i < numterraingraphics; i++)
                    {
                        for (int j = 0; j < numterraingraphicsy; j++)
                        {
                            terraingraphicscolors[i, j] = new Color[screenwidth * screenheight];
                            // Pixels are colored by level coordinates x + i * screenwidth and y +
                            // j * screenheight; pixels beyond the level return early and stay at
                            // the array's default zero color.
                            if (clearall)
                            {
                                if (!iscrystalcave || i == 0 || i == numterraingraphics - 1 || j == 0 || j == numterraingraphicsy - 1)
                                {
                                    for (int x = 0; x < screenwidth; x++)
                                    {
                                        for (int y = 0; y < screenheight; y++)
                                        {
                                            SetTerrainGraphic(x + i * screenwidth, y + j * screenheight, i);
                                        }
                                    }
                                }
                            }
                            tempterraingraphics = new Texture2D(device, screenwidth, screenheight, 1, TextureUsage.None, SurfaceFormat.Color);
                            tempterraingraphics.SetData((terraingraphicscolors[i, j]));
                            terraingraphics[i, j] = tempterraingraphics;
                        }
                    }
                    // The snapshot is taken only after all pages are built.
                    cacheterraingraphicscolors = CacheTerrainGraphicsColors(terraingraphicscolors);
                }
                return;
            }
            else
            {
                // For these levels the queues are emptied with no redraw.
                if (iscrystalcave)
                {
                    for (int i = 0; i < numterraingraphics; i++)
                    {
                        terrainmapupdates[i].Clear();
                    }
                    terrainmapupdatescolumns.Clear();
                    return;
                }
                // For each page column: drain its pixel queue, redraw requested columns, then
                // upload only the page rows marked in update.
                for (int k = 0; k < numterraingraphics; k++)
                {
                    bool[] update = new bool[numterraingraphicsy];
                    if (terrainmapupdates[k].Count() != 0)
                    {
                        // Under 100 queued pixels are all redrawn at once; pixels on row 0 or
                        // column 0 are skipped by the strict bounds.
                        if (terrainmapupdates[k].Count < 100)
                        {
                            foreach (Vector2 update2 in terrainmapupdates[k])
                            {
                                if (update2.X > 0 && update2.X < playwidth && update2.Y > 0 && update2.Y < playheight)
                                {
                                    update[(int)update2.Y / screenheight] = true;
                                    SetTerrainGraphic((int)update2.X, (int)update2.Y, k);
                                }
                            }
                            terrainmapupdates[k].Clear();
                            
                        }
                        else
                        {

                            // Larger queues are spread over frames: about a twentieth of the queue
                            // is redrawn per call in timestoupdate random runs, each removed once
                            // drawn. E.g. 3000 queued give 150 as 2 runs of 75; 20000 give 1000,
                            // capped at 600 as 2 runs of 300; 50000 give 2500, and timestoupdate
                            // doubles to 4, giving runs of 625. Edit mode doubles the amount.
                            int timestoupdate = 2;
                            int numupdates = (int)Math.Ceiling((float)terrainmapupdates[k].Count / 20);

                            if (numupdates > 600 && numupdates < 2000)
                            {
                                numupdates = 600;
                            }
                            if (numupdates >= 2000)
                            {
                                while (numupdates / timestoupdate >= 1000)
                                {
                                    timestoupdate *= 2;
                                }
                            }
                            if (editmode)
                            {
                                numupdates *= 2;
                            }

                            for (int i = 0; i < timestoupdate; i++)
                            {
                                int actualnumupdates = numupdates / timestoupdate;
                                // Each run is a contiguous slice at a random start; the upper
                                // bound keeps the slice inside the list.
                                int start = rand.Next(0, terrainmapupdates[k].Count - actualnumupdates);
                                for (int j = 0; j < actualnumupdates; j++)
                                {
                                    SetTerrainGraphic((int)terrainmapupdates[k][j + start].X,
                                                      (int)terrainmapupdates[k][j + start].Y, k);
                                    // Rows past the last page row are not marked.
                                    if ((int)terrainmapupdates[k][j + start].Y / screenheight < update.Length)
                                        update[(int)terrainmapupdates[k][j + start].Y / screenheight] = true;
                                }
                                terrainmapupdates[k].RemoveRange(start, actualnumupdates);
                            }
                        }
                    }
                    int startynum,endynum;
                    // Requested columns are redrawn over a row range: all rows when
                    // terrainfadepercent is 0, a band around cameraysquare widened by
                    // maxcameraymove on looping levels outside a big transition, else the
                    // generatable area plus 5 rows each way, clamped to the map.
                    if (terrainmapupdatescolumns.Count() > 0)
                    {
                        if (terrainfadepercent == 0)
                        {
                            startynum = 0;
                            endynum = (int)playheight - 1;
                        }
                        else if (loopvertically && !bigtransitionactive)
                        {
                            startynum = cameraysquare - maxcameraymove - 1;
                            endynum = cameraysquare + screenheight + maxcameraymove + 1;
                        }
                        else
                        {
                            startynum = (int)LockYToGeneratableArea(0) - 5;
                            endynum = (int)LockYToGeneratableArea(playheight - 1) + 5;
                            if (startynum < 0)
                            {
                                startynum = 0;
                            }
                            if (endynum > playheight)
                            {
                                endynum = playheight;
                            }
                        }
                        foreach (int column in terrainmapupdatescolumns)
                        {
                            // Only columns inside this page column are drawn here; others are
                            // handled by their own page column.
                            if (column >= k * screenwidth && column < k * screenwidth + screenwidth)
                            {

                                for (int ycount = startynum; ycount < endynum; ycount++)
                                {
                                    // Rows in range are drawn, and on looping levels any row is
                                    // drawn after being reduced modulo playheight.
                                    if ((ycount >= 0 && ycount < playheight) || loopvertically)
                                    {
                                        SetTerrainGraphic(column, ycount % playheight, k);
                                        update[(ycount % playheight) / screenheight] = true;
                                    }
                                }
                            }
                        }
                    }
                    // Discard replaces the whole page texture with the page's color array.
                    for (int ym = 0; ym < numterraingraphicsy; ym++)
                    {
                        if (update[ym])
                        {
                            terraingraphics[k, ym].SetData(terraingraphicscolors[k, ym], 0, terraingraphicscolors[k, ym].Length, SetDataOptions.Discard);
                        }
                    }
                }
                // Cleared only after every page column has had its chance to redraw the requested
                // columns.
                terrainmapupdatescolumns.Clear();
            }
        }

        /// <summary>
        /// Deep copy: a new outer array with a fresh copy of every page array, so the result shares
        /// no page data with old. Every page entry must be non-null.
        /// </summary>
        public Color[,][] CacheTerrainGraphicsColors(Color[,][] old)
        {
            Color[,][] back = new Color[old.GetLength(0), old.GetLength(1)][];
            for (int i = 0; i < back.GetLength(0); i++)
            {
                for (int j = 0; j < back.GetLength(1); j++)
                {
                    back[i, j] = new Color[old[i, j].Length];
                    old[i, j].CopyTo(back[i, j], 0);
                }
            }
            return back;
        }

        /// <summary>
        /// Computes one pixel's display color, stores it in page column pagex and page row y /
        /// screenheight, and returns it; points outside the level return Black and store nothing. R
        /// and B mark outlines and depth, G marks raw terrain.
        /// </summary>
        Color SetTerrainGraphic(int x, int y, int pagex)
        {
            if (y < 0 || y >= playheight || x < 0 || x >= playwidth)
            {
                return Color.Black;
            }
            int posy = y % screenheight;
            int page = y / screenheight;
            Color terraincol = new Color((byte)0, (byte)0, (byte)0);

            // Coordinates are wrapped before lookup; adding ten widths and heights keeps the
            // modulo non-negative.
            if (TerrainCheckSpecific(new Vector2((x + 10 * playwidth) % playwidth, (y + 10 * playheight) % playheight)) == 0)
            {
                bool hasground = false;
                int xoffset=0;
                int yoffset = 0;
				
                // Checks the four neighbours in order left, right, up, down; xoffset returns to 0
                // at the third step, and yoffset carries over so the last step is straight down.
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        xoffset = -1;
                    }
                    if (i == 1)
                    {
                        xoffset = 1;
                    }
                    if (i == 2)
                    {
                        xoffset = 0;
                        yoffset = -1;
                    }
                    if (i == 3)
                    {
                        yoffset = 1;
                    }

                    bool found;
                    // Neighbours are wrapped to suit the mode; in Mission they are passed raw so
                    // the clamp and edge rules decide.
                    if (loopvertically)
                        found = TerrainCheckSpecific(new Vector2((x + xoffset + 10 * playwidth) % playwidth, (y + yoffset + 10 * playheight) % playheight)) > 0;
                    else if (gamemode != GameMode.Mission)
                        found = TerrainCheckSpecific(new Vector2((x + xoffset + 10 * playwidth) % playwidth, y + yoffset)) > 0;
                    else
                        found = TerrainCheckSpecific(new Vector2(x + xoffset, y + yoffset)) > 0;


                    if (found)
                    {
                        hasground = true;
                        break;
                    }

                }

                // An empty pixel touching solid terrain gets R and B at 255, an outer outline;
                // other empty pixels stay black.
                if (hasground)
                {
                    terraincol.R = (byte)255;
                    terraincol.B = (byte)255;
                }
            }
            else
            {
                bool hasground = false;
                int xoffset = 0;
                int yoffset = 0;
               
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0)
                    {
                        xoffset = -1;
                    }
                    if (i == 1)
                    {
                        xoffset = 1;
                    }
                    if (i == 2)
                    {
                        xoffset = 0;
                        yoffset = -1;
                    }
                    if (i == 3)
                    {
                        yoffset = 1;
                    }
                    bool found;
                    if (loopvertically)
                        found = TerrainCheckSpecific(new Vector2((x + xoffset + 10 * playwidth) % playwidth, (y + yoffset + 10 * playheight) % playheight)) > 0;
                    else if (gamemode != GameMode.Mission)
                        found = TerrainCheckSpecific(new Vector2((x + xoffset + 10 * playwidth) % playwidth, y + yoffset)) > 0;
                    else
                        found = TerrainCheckSpecific(new Vector2(x + xoffset, y + yoffset)) > 0;

                    // A solid pixel with any empty neighbour also gets R and B at 255, the inner
                    // outline.
                    if (!found)
                    {
                        hasground = true;
                        break;
                    }
                }
                if (hasground)
                {
                    terraincol.R = (byte)255;
                    terraincol.B = (byte)255;
                }
                else
                {
                    int dist = 0;

                    Vector2 measure = Vector2.Zero;

                    // For interior pixels, scans upward through the pixel and the 24 above it for
                    // the first empty one. The pixel itself and the one above are solid here, so a
                    // hit comes at dist 2 or more, e.g. empty 7 pixels up gives B = 70; dist is
                    // reset to 0 so the check below is skipped.
                    for (dist = 0; dist < 25; dist++)
                    {
                        measure.X = x;
                        measure.Y = y - dist;
                        if (!Main.TerrainCheckLoop(measure))
                        {
                            terraincol.R = (byte)128;
                            terraincol.B = (byte)(dist * 10);
                            dist = 0;
                            break;
                        }
                    }
                    // No empty pixel within 25 rows gives B 255.
                    if (dist == 25)
                    {
                        terraincol.R = (byte)128;
                        terraincol.B = (byte)255;
                    }
                }

            }
            // G reads terrainmap directly, so pixels in edge bands that only count as solid
            // through TerrainCheckSpecific get G 0.
            terraincol.G = terrainmap[x, y] > 0 ? (byte)255 : (byte)0;
            // pagex is taken as given rather than derived from x; callers pass the page column
            // that contains x.
            terraingraphicscolors[pagex, page][(x % screenwidth) + posy * screenwidth] = terraincol;
            return terraincol;
        }

        /// <summary>
        /// Has no body, so calling it does nothing.
        /// </summary>
        public void UpdateTerrainFade()
        {
        }

        /// <summary>
        /// Builds a 0/1 map from a level image, where a pixel is solid only when its sampled byte
        /// is above 128 (exactly 128 is empty), and sets playwidth and playheight to the image
        /// size. Each format samples a different byte; horizontal and vertical flips are applied
        /// while writing, so with width 800 a flipped source column 0 lands at column 799.
        /// </summary>
        public byte[,] TextureTo2DArray(Texture2D texture)
        {
            if (texture.Format == SurfaceFormat.Luminance8)
            {
                byte[] array = new byte[texture.Width * texture.Height];
                texture.GetData<byte>(array);
                playwidth = texture.Width;
                playheight = texture.Height;
                int width = texture.Width;
                int height = texture.Height;
                byte[,] twoDInt = new byte[width, height];
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        twoDInt[IsLevelFlippedHorizontally() ? width - 1 - i : i, IsLevelFlippedVertically() ? height - 1 - j : j]
                            = array[i + j * width] > 128 ? (byte)1 : (byte)0;
                    }
                }
                return twoDInt;
            }
            if (texture.Format == SurfaceFormat.LuminanceAlpha16)
            {
                byte[] array = new byte[texture.Width * texture.Height * 2];
                texture.GetData<byte>(array);
                playwidth = texture.Width;
                playheight = texture.Height;
                int width = texture.Width;
                int height = texture.Height;
                byte[,] twoDInt = new byte[width, height];
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        twoDInt[IsLevelFlippedHorizontally() ? width - 1 - i : i, IsLevelFlippedVertically() ? height - 1 - j : j] = array[(i + j * width) * 2] > 128 ? (byte)1 : (byte)0;
                    }
                }
                return twoDInt;
            }
            else
            {
                // Any other format is read as Color and its red channel is sampled.
                Color[] array = new Color[texture.Width * texture.Height];
                texture.GetData<Color>(array);
                playwidth = texture.Width;
                playheight = texture.Height;
                int width = texture.Width;
                int height = texture.Height;
                byte[,] twoDInt = new byte[width, height];
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        twoDInt[IsLevelFlippedHorizontally() ? width - 1 - i : i, IsLevelFlippedVertically() ? height - 1 - j : j] = array[i + j * width].R > 128 ? (byte)1 : (byte)0;
                    }
                }
                return twoDInt;
            }
        }

        /// <summary>
        /// Carves a disc of radius explosionsize at a screen position. The camera offset is taken
        /// away first, and x wraps outside Mission. Pixels within radius + 2 are queued for a
        /// graphics redraw, while only those inside the radius are cleared (1 becomes 0) or have
        /// crystals damaged (32 and up). Unbreakable values from 2 to 31 are never queued.
        /// </summary>
        public static void DestroyTerrainCircleBasic(Vector2 center, int explosionsize)
        {
            int x, y;
            // Both loops run from -explosionsize - 1 up to explosionsize, e.g. size 10 covers -11
            // to 10, a square just large enough for the radius + 2 ring.
            for (int j = -explosionsize - 1; j < explosionsize + 1; j++)
            {
                for (int i = -explosionsize - 1; i < explosionsize + 1; i++)
                {
                    // In Mission x is only shifted by camera; elsewhere it is shifted and wrapped,
                    // with two widths added before the modulo to keep it non-negative.
                    if (gamemode == GameMode.Mission)
                        x = (int)center.X + i - camera;
                    else
                        x = ((int)center.X + i - camera + playwidth * 2) % playwidth;
                    y = (int)center.Y + j;

                    if (y >= 0 && y < playheight && x >= 0 && x < playwidth && (terrainmap[x, y] < 2 || terrainmap[x, y] >= 32)
                        && i * i + j * j < (explosionsize + 2) * (explosionsize + 2))
                    {
                        // The whole ring is queued, including pixels left unchanged, so pixels
                        // bordering the new hole get their outline recomputed by
                        // SetTerrainGraphic.
                        terrainmapupdates[x / screenwidth].Add(new Vector2(x, y));
                        if (i * i + j * j < explosionsize * explosionsize)
                        {
                            if (terrainmap[x, y] == 1)
                                terrainmap[x, y] = 0;
                            else if (terrainmap[x, y] >= 32)
                                DamageCrystal(terrainmap[x, y]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the five-argument overload with its final flag false; variation defaults to
        /// 10 and numlayers to 2.
        /// </summary>
        public static int DestroyTerrainCircle(Vector2 center, int explosionsize, float variation = 10, int numlayers = 2)
        {
            return DestroyTerrainCircle(center, explosionsize, variation, numlayers, false);
        }
    }
}
