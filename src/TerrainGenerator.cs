/*
 * Fills columns of the shared Main.terrainmap from nine randomly wandering height curves. Generate
 * visits columns from right to left and advances each curve once per column. Each curve follows a
 * randomly picked shape (line, triangle, sine or wall) until that shape's pixel budget runs out.
 * AdjustHeight turns curve heights into map rows, and LandChunk writes runs of value 0 or 1 under
 * mode-specific rules. Platforms are then stamped in, and a per-column pass rewrites short runs.
 * Init resets all curve state, including the static tables that every instance shares.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace kitty
{
    class TerrainGenerator
    {
        /// <summary>
        /// Offsets around Main.player.positionsquare: columns -90..+90, rows -140..+28. In normal
        /// play LandChunk leaves these cells untouched.
        /// </summary>
        private Rectangle playersafetyzone = new Rectangle(-90, -140, 180, 168);

        /// <summary>
        /// Curve heights in screen units; AdjustHeight scales them to play rows. Curves 0-4 bound
        /// the layered bands, and 5/6 and 7/8 are paired bands kept at least minimumemptyheight
        /// apart.
        /// </summary>
        public float[] height = new float[] { 100, 200, 300, 400, 500, 200, 300, 200, 300 };
        /// <summary>
        /// Per-column change applied to height while the current segment lasts.
        /// </summary>
        public float[] heightadd = new float[9];
        public float[] heightaddbottom = new float[9];
        /// <summary>
        /// Segment budget in screen pixels. It is a float because it drops by 1/scale per column,
        /// and a new shape is picked once it reaches zero or less.
        /// </summary>
        public float[] remainingpixels = new float[9];
        /// <summary>
        /// Starting budget of the segment, kept so the sine mode can compute its phase.
        /// </summary>
        public int[] totalpixels = new int[9];
        public int[] currentmode = new int[9];
        public int[] lastmode = new int[9];
        private int[] layerdraw = new int[1];

        /// <summary>
        /// Per-curve bounds; every curve is clamped to them once per column.
        /// </summary>
        private float[] minheight = new float[9] { -100, 100, 200, 200, 450, 0, 0, 200, 200 };
        private float[] maxheight = new float[9] { 250, 400, 500, 520, 580, 300, 300, 550, 600 };
        /// <summary>
        /// Visibility switches for the two optional bands, each flipped when its layerlength
        /// countdown hits zero.
        /// </summary>
        private bool[] layertoggle = new bool[2];
        private int[] layerlength = new int[2];

        private int minimumemptyheight = 100;

        /// <summary>
        /// Cumulative thresholds compared with the roll. A roll of 70 passes 65 but not 90, so it
        /// gives mode 1; a roll of 95 gives mode 3.
        /// </summary>
        public static int[] percentages = new int[4] { 65, 90, 90, 100 }; // Line, Triangle, Sine, Wall
        /// <summary>
        /// Scales the maximum segment length per mode. For example, 150 * 0.6 gives an upper bound
        /// of 90 for triangle and sine.
        /// </summary>
        public static float[] lengthmod = new float[4] { 1, 0.6f, 0.6f, 1 };

        /// <summary>
        /// Largest single jump, up or down, made when a wall segment starts.
        /// </summary>
        public static int wallheight = 200;

        /// <summary>
        /// Columns still to blank; Generate subtracts the width it blanked.
        /// </summary>
        public int generateblanktime;
        public bool generateblank = false;

        /// <summary>
        /// Restores the starting state before a new run. percentages, lengthmod and wallheight are
        /// static, so this also resets them for any other instance.
        /// </summary>
        public void Init()
        {
            height = new float[9] { 100, 200, 300, 400, 500, 200, 300, 200, 300 };
            heightadd = new float[9];
            heightaddbottom = new float[9];
            remainingpixels = new float[9];
            totalpixels = new int[9];
            currentmode = new int[9];
            lastmode = new int[9];
            layertoggle = new bool[2];
            layerlength = new int[2];
            percentages = new int[4] { 65, 90, 90, 100 };
            lengthmod = new float[4] { 1, 0.6f, 0.6f, 1 };
            wallheight = 200;
        }

        /// <summary>
        /// Generates width columns starting at x, wrapping modulo Main.playwidth. Columns run from
        /// i = width-1 down to 0, so curve state advances from right to left.
        /// </summary>
        public void Generate(int x, int width, Random2 rand)
        {           

            // In blank mode only whole-column fills happen. Nothing here clears generateblank, so
            // once the time runs out Generate returns without writing.
            if (generateblank)
            {
                if (generateblanktime > 0)
                {
                    GenerateBlank(x, width, rand);
                    generateblanktime -= width;
                }
                return;
            }

            // Shifts a negative start by one wrap so the modulo below yields valid columns.
            if (x < 0)
                x += Main.playwidth;

            for (int i = width - 1; i >= 0; --i)
            {
                int j, randmade;
                float scale;
                for (j = 0; j < 9; ++j)
                {
                    // A column that picks a new shape does not move the curve, except for the wall
                    // jump.
                    if (remainingpixels[j] <= 0)
                    {
                        randmade = rand.Next(0, 100) + 1;

                        currentmode[j] = 0;

                        // Walks the thresholds until the roll no longer exceeds one; that index
                        // becomes the mode.
                        while (randmade > percentages[currentmode[j]])
                            currentmode[j]++;

                        if (currentmode[j] == 0) // Straight Line
                        {
                            // Length is a random number from 30 up to the clamped bound, doubled,
                            // so straight and triangle segments last longer than sine and wall.
                            remainingpixels[j] = (rand.Next(30, (int)MathHelper.Clamp(150 * lengthmod[0], 30, 1000))) * 2;
                            totalpixels[j] = (int)remainingpixels[j];

                            heightadd[j] = 0;
                        }

                        else if (currentmode[j] == 1) // Triangle
                        {
                            remainingpixels[j] = (rand.Next(30, (int)MathHelper.Clamp(150 * lengthmod[1], 30, 1000))) * 2;
                            totalpixels[j] = (int)remainingpixels[j];

                            // Random slope up to ±2 plus a pull toward mid-height. With playheight
                            // 600 and height 100, (300 - 100) / 1000 adds 0.2 per column.
                            heightadd[j] = (rand.Next(-20, 20) / 10f) + (Main.playheight / 2 - height[j]) / 1000;

                        }

                        else if (currentmode[j] == 2) // Sine
                        {
                            remainingpixels[j] = (rand.Next(30, (int)MathHelper.Clamp(150 * lengthmod[2], 30, 1000)));
                            totalpixels[j] = (int)remainingpixels[j];

                            heightadd[j] = (rand.Next(-20, 20) / 10f) + (Main.playheight / 2 - height[j]) / 1000;
                        }

                        else if (currentmode[j] == 3) // Wall
                        {
                            remainingpixels[j] = (rand.Next(30, (int)MathHelper.Clamp(150 * lengthmod[3], 30, 1000)));
                            totalpixels[j] = (int)remainingpixels[j];

                            heightadd[j] = 0;

                            // Walls jump immediately and then stay flat. The clamp below bounds
                            // the result.
                            height[j] += rand.Next(-wallheight, wallheight + 1);
                        }
                    }

                    else
                    {
                        // A ratio of play to screen height. With 1200/600, scale is 2, the budget
                        // drops 0.5 per column, and a segment covers twice as many columns.
                        scale = (float)Main.playheight / Main.screenheight;

                        // 1 - cos(2π·r/t) runs from 0 through 2 and back to 0 over the segment, so
                        // the curve eases in and out. On average it moves heightadd per column,
                        // like the triangle mode.
                        if (currentmode[j] == 2)
                            height[j] += heightadd[j] * ((float)Math.Cos(remainingpixels[j] / totalpixels[j] * Math.PI * 2) * -1 + 1);
                        else
                            height[j] += heightadd[j];

                        remainingpixels[j] -= (1 / scale);
                    }

                    height[j] = MathHelper.Clamp(height[j], minheight[j], maxheight[j]);
                }

                // Both band countdowns tick once per column. On expiry the band flips, with a new
                // length of 200-1200 columns, quartered while off. Band 1 is cut further by three
                // when there is no bottom threshold.
                --layerlength[0];
                --layerlength[1];
                if (layerlength[0] <= 0)
                {
                    layertoggle[0] = !layertoggle[0];

                    layerlength[0] = rand.Next(200, 1200);

                    if (!layertoggle[0])
                        layerlength[0] /= 4;
                }
                if (layerlength[1] <= 0)
                {
                    layertoggle[1] = !layertoggle[1];

                    layerlength[1] = rand.Next(200, 1200);

                    if (!layertoggle[1])
                        layerlength[1] /= 4;
                    if (Main.screenbottomthreshold <= 0)
                        layerlength[1] /= 3;
                }

                // Resets the whole column to 0 before the bands are drawn over it.
                LandChunk((x + i) % Main.playwidth, 0, Main.playheight, 0);
                LandChunk((x + i) % Main.playwidth, AdjustHeight(0) - 140, AdjustHeight(0), 0);

                // Band between curves 0 and 1, forced on when Main.screenbottomthreshold is not
                // positive.
                if (layertoggle[0] || Main.screenbottomthreshold <= 0)
                    LandChunk((x + i) % Main.playwidth, AdjustHeight(0), AdjustHeight(1), 1);
                if (layertoggle[1] || Main.screenbottomthreshold <= 0 || Main.playheight > Main.screenheight)
                    LandChunk((x + i) % Main.playwidth, AdjustHeight(2), AdjustHeight(3), 1);

                // Floor from curve 4 down to the last row.
                if (Main.screenbottomthreshold > 0 || layertoggle[1])
                    LandChunk((x + i) % Main.playwidth, AdjustHeight(4), Main.playheight, 1);

                // About one column in 300 re-stacks curves 0 and 1 just above curve 2. With
                // height[2] = 300, height[1] lands 80-170 higher and height[0] another 20-80
                // higher. Because this runs after drawing, it takes effect from the next column.
                if (rand.Next(0, 300) == 0)
                {
                    height[1] = height[2] - rand.Next(80, 170);
                    height[0] = height[1] - rand.Next(20, 80);
                }

                if (rand.Next(0, 300) == 0)
                {
                    height[3] = height[4] - rand.Next(80, 170);
                    height[2] = height[3] - rand.Next(20, 80);
                }

                // Keeps the pair at least 100 units apart before drawing the band between them.
                if (height[6] < height[5] + minimumemptyheight)
                    height[6] = height[5] + minimumemptyheight;
                LandChunk((x + i) % Main.playwidth, AdjustHeight(5), AdjustHeight(6), 0);

                if (height[8] < height[7] + minimumemptyheight)
                    height[8] = height[7] + minimumemptyheight;
                LandChunk((x + i) % Main.playwidth, AdjustHeight(7), AdjustHeight(8), 0);


                // These rows are passed raw, not through AdjustHeight.
                if (Main.terrainType == Main.TerrainType.Factory)
                    LandChunk((x + i) % Main.playwidth, 250, 400, 0);


                Vector2 point1, point2;

                // Stamps each platform's sloped line into this column as a value-0 run from 140
                // rows above the line to 10 below.
                for (j = 0; j < Main.specialobjects.Count(); ++j)
                {
                    if (Main.specialobjects[j].type == (int)Main.SpecialType.Platform)
                    {
                        point1 = new Vector2(Main.specialobjects[j].GetPlatformPos1().X, Main.specialobjects[j].GetPlatformPos1().Y);
                        point2 = new Vector2(Main.specialobjects[j].GetPlatformPos2().X, Main.specialobjects[j].GetPlatformPos2().Y);

                        // Orders the endpoints so point1 is the left one, as the range test below
                        // needs.
                        if (point2.X <= point1.X)
                        {
                            Vector2 temp;
                            temp = point1;
                            point1 = point2;
                            point2 = temp;
                        }

                        if (Main.specialobjects[j].platformtype == (int)Main.UnstoodState.Land)
                        {
                            point1.Y += 30;
                            point2.Y += 30;
                        }

                        // Shifts the platform by whole wraps until it can cover column x+i. With
                        // playwidth 1000 and column 50, endpoints -980..-900 become 20..100 and
                        // match.
                        while (point1.X < x + i && point2.X < x + i)
                        {
                            point1.X += Main.playwidth;
                            point2.X += Main.playwidth;
                        }

                        while (point1.X > x + i + Main.playwidth || point2.X > x + i + Main.playwidth)
                        {
                            point1.X -= Main.playwidth;
                            point2.X -= Main.playwidth;
                        }

                        if (x + i >= point1.X && x + i <= point2.X)
                        {
                            int y = (int)Main.YOnLineFromX(point1, point2, x + i);
                            // Offsets the camera shift that LandChunk adds back when looping
                            // outside a big transition.
                            if (Main.loopvertically)
                            {
                                y -= Main.cameraysquare;
                            }
                            while (y < 0)
                                y += Main.playheight;

                            y = y % Main.playheight;
                            LandChunk((x + i) % Main.playwidth, y - 140, y + 10, 0);
                        }
                    }
                }

                // anti-"islands"

                int numsolid = 0;
                int numempty = 0;

                // Scans the column from top to bottom. An empty run of 21-57 cells ended by a
                // TerrainCheckLoop hit is set to 0, along with that cell. A run of hits shorter
                // than 10 is set to 0 when it ends. Because numsolid is 0 after any miss, every
                // miss cell is written 0 as well.
                for (int y = 0; y < Main.playheight; y++)
                {
                    if (Main.TerrainCheckLoop(new Vector2(x + i, y)))
                    {
                        numsolid++;

                        if (numempty < (120 / 2) - 2 && numempty > (40 / 2))
                        {
                            for (int n = 0; n <= numempty; n++)
                            {
                                Main.terrainmap[(x + i + Main.playwidth) % Main.playwidth, y - n] = 0;
                            }
                        }

                        numempty = 0;
                    }
                    else
                    {
                        numempty++;
                        if (numsolid < 20 / 2)
                        {
                            for (int n = 0; n <= numsolid; n++)
                            {
                                Main.terrainmap[(x + i + Main.playwidth) % Main.playwidth, y - n] = 0;
                            }
                        }

                        numsolid = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fills every column in range with 0 from top to bottom. In blank mode LandChunk only
        /// overwrites cells that are 0 or 1.
        /// </summary>
        public void GenerateBlank(int x, int width, Random2 rand)
        {
            if (x < 0)
                x += Main.playwidth;

            for (int i = width - 1; i >= 0; --i)
                LandChunk((x + i) % Main.playwidth, 0, Main.playheight, 0);
        }

        /// <summary>
        /// Maps a curve's screen-unit height to a play row. With height 300 and a 1200/600 ratio it
        /// gives 600. In Desert that result is pulled 55% toward playheight -
        /// screenbottomthreshold: with a threshold of 200 the target is 1000, giving 820.
        /// </summary>
        private int AdjustHeight(int index)
        {
            float adjust = 0;

            int result = (int)(height[index] * Main.playheight / Main.screenheight + adjust);

            if (Main.terrainType == Main.TerrainType.Desert)
            {
                if (result < 0)
                    result = 0;

                result = (int)MathHelper.Lerp(result, Main.playheight - Main.screenbottomthreshold, 0.55f);
            }
            if (Main.terrainType == Main.TerrainType.Volcano)
            {
                result = (int)MathHelper.Lerp(result, Main.playheight - Main.screenbottomthreshold, 0.35f);
            }

            // Adding ten play heights before the modulo wraps negative rows down to
            // -10·playheight. Otherwise only the bottom is capped.
            if (Main.loopvertically)
                return (result + Main.playheight * 10) % Main.playheight;
            else
                return Math.Min(result, Main.playheight - 1);
        }

        /// <summary>
        /// Writes value into column x for rows y1 up to, but not including, y2. Which cells it may
        /// change depends on the mode: blank, big transition, Mission, or normal play.
        /// </summary>
        private void LandChunk(int x, int y1, int y2, byte value)
        {
            if (generateblank)
            {
                for (int y = y1; y < y2; ++y)
                {
                    if (Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] <= 1)
                        Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] = value;
                }
                return;
            }

            // Desert bands of value 1 reach 100 rows deeper, and value-0 runs start 50 rows lower.
            if (Main.terrainType == Main.TerrainType.Desert && value == 1)
                y2 += 100;

            if (Main.terrainType == Main.TerrainType.Desert && value == 0)
                y1 += 50;

            if (!generateblank)
            {
                y1 = (int)Main.LockYToGeneratableArea(y1);
                y2 = (int)Main.LockYToGeneratableArea(y2);
            }

            // Returns when clamping leaves an empty or inverted range.
            if (y2 <= y1)
                return;

            if (Main.loopvertically && !Main.bigtransitionactive)
            {
                
                y1 += Main.cameraysquare;
                y2 += Main.cameraysquare;
            }

            if (y2 > y1 - 10)
            {
                for (int j = y1; j < y2; ++j)
                {
                    // Without vertical looping, rows outside 1..playheight-1 are skipped. With
                    // looping, every row wraps into range.
                    if (j > 0 && j < Main.playheight || Main.loopvertically)
                    {
                        int y = (j + Main.playheight * 10) % Main.playheight;

                        // During big transitions only cells holding 0 or 1 are overwritten.
                        // Mission mode overwrites unconditionally.
                        if (Main.bigtransitionactive)
                        {
                            if (Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] <= 1)
                                Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] = value;
                        }
                        else if (Main.gamemode == Main.GameMode.Mission)
                            Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] = value;
                        else
                        {
                            // Normal play skips cells flagged in terrainnochanges and cells inside
                            // the safety zone. The zone is tested with camera-shifted, wrapped
                            // columns: with the player at X 500 that is columns 410-590.
                            if (Main.terrainnochanges[y * Main.playwidth + x] == 0)
                            {
                                if ((x + Main.camera) % Main.playwidth < (playersafetyzone.Left + Main.player.positionsquare.X + Main.playwidth) % Main.playwidth ||
                                    (x + Main.camera) % Main.playwidth > (playersafetyzone.Right + Main.player.positionsquare.X + Main.playwidth) % Main.playwidth ||
                                    y < playersafetyzone.Top + Main.player.positionsquare.Y || y > playersafetyzone.Bottom + Main.player.positionsquare.Y)
                                {
                                    if (Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] <= 1)
                                        Main.terrainmap[(x + Main.playwidth) % Main.playwidth, y] = value;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
