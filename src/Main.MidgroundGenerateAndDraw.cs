/*
 * Builds and draws a parallax midground of hexagon tiles, brick tiles or vertical pillars.
 * SetMidground seeds a local Random from the given seed, so the same type, seed and play size give
 * the same layout. It fills the shared mgdata list and sets mgeffect and mggraphic, and
 * DrawMidground reads that list each frame, so SetMidground must run before a hexagon, brick or
 * pillar midground is drawn. Hexagons and bricks grow as a connected chain from two seed tiles in
 * opposite corners, while pillars are scattered per depth layer and sorted so far layers draw
 * first. Two static-list helpers at the end reset and filter-copy the special tile collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Throws away the old layout and regenerates mgdata for the given type. Every random
        /// choice below comes from gen in a fixed order, so adding, removing or reordering any
        /// gen.Next call changes the layout that every stored seed produces.
        /// </summary>
        void SetMidground(MidgroundType type, int seed)
        {
            // The seed is kept in bg so the same midground can be rebuilt later by calling this
            // method again with bg.midgroundseed.
            bg.midgroundseed = seed;
            Random gen = new Random(bg.midgroundseed);

            bg.midgroundtype = type;
            // DrawMidground multiplies this value into each tile's grow-in time, so resetting it
            // to 1 starts the new layout at full strength.
            midgroundgraphicpercent = 1;

            mgdata = new List<MgData>();

            // A nonzero value makes DrawMidground grey out hexagon tiles, swap their frames at 1
            // and hide all of them from 2 upward, so a new layout must start intact.
            midgrounddestroyednum = 0;
            // Either 0 or 1. It decides which side the first seed tile starts on, and the second
            // seed takes the other side; with 1, tile 0 sits at top right and tile 1 at bottom
            // left.
            int fadedest = gen.Next(0, 2);


            if (bg.midgroundtype == MidgroundType.HexagonOneColor || 
                bg.midgroundtype == MidgroundType.HexagonTwoColor)
            {
                mgeffect = this.Content.Load<Effect>("mg-hexagon");
                mggraphic = this.Content.Load<Texture2D>("mg-hexagons");

                float framefactor = 0.7f;

                // Relative weights for the five tile types, summed into freqcounter (11 here) for
                // the weighted pick after each tile is placed.
                int[] tilefreq = { 3, 2, 2, 3, 1 };
                int freqcounter = 0;
                for (int i = 0; i < tilefreq.Count(); i++)
                    freqcounter += tilefreq[i];

                //place hexagons that each stem from a previous hexagon
                for (int hexnum = 0; hexnum < (50f * (playwidth + playheight)) / (screenwidth + screenheight); hexnum++)
                {
                    // The outer loop runs 50 * (playwidth + playheight) / (screenwidth +
                    // screenheight) times, so a play area the size of the screen gets 50 hexagons
                    // and one twice as large in both directions gets 100.
                    MgData mg = new MgData();


                    // Grid size in cells of 30 by 92 pixels, the same steps DrawMidground uses. It
                    // covers the screen plus 70% of the extra play area, which matches the
                    // parallax rate and the mirror reference used in drawing; e.g. screenwidth 800
                    // and playwidth 1200 give (800 + 280) / 30 = 36 columns.
                    int mwidth = (int)((screenwidth + ((playwidth - screenwidth) * framefactor)) / 30);
                    int mheight = (int)((screenheight + ((playheight - screenheight) * framefactor)) / 92);

                    //start from edge of the screen
                    if (hexnum == 0)
                    {
                        mg.x = (short)(fadedest * mwidth);
                        mg.y = 0;
                        mg.invertcolor = false;
                    }
                    else if (hexnum == 1)
                    {
                        mg.x = (short)((1 - fadedest) * mwidth);
                        mg.y = (short)(mheight);

                        // Every growth step below keeps x + y even or odd, so this bump puts both
                        // seed tiles on the same lattice. With fadedest 0, tile 0 has x + y = 0,
                        // and mwidth 36 with mheight 9 would give 45, so y becomes 10 and the sum
                        // is even.
                        if (mwidth % 2 != mheight % 2)
                            mg.y += 1;

                        // The two seeds get different invert flags only for the two-colour type.
                        // Later tiles copy the flag of the tile they grow from, so each seed
                        // becomes a colour region of its own.
                        if (bg.midgroundtype == MidgroundType.HexagonOneColor)
                            mg.invertcolor = false;
                        else
                            mg.invertcolor = true;
                    }
                    else
                    {

                        bool fail = true;
                        int failcount = 0;

                        // Each attempt picks a parent tile and a neighbouring cell and retries on
                        // rejection, up to 100000 attempts.
                        while (fail && failcount < 100000)
                        {
                            failcount++;


                            // On the first attempt the window holds only the newest tile. Each
                            // failure widens it by one tile further back, so growth prefers the
                            // recent end of the chain and falls back to older tiles when that end
                            // is boxed in.
                            int watch = Math.Max(0, mgdata.Count - failcount);

                            //pick a random existing hexagon with a preference for recently added
                            int selectedhexagon = gen.Next(watch, mgdata.Count);
                            // One time in five the parent is forced to a seed tile (index 0 or 1),
                            // which keeps both corners growing instead of one long chain.
                            if (gen.Next(0, 5) == 0)
                                selectedhexagon = gen.Next(0, 2);

                            //a hexagon may be above or below the existing one
                            int rand = 0;
                            rand = gen.Next(-1, 2);
                            mg.y = (short)(mgdata[selectedhexagon].y + rand);

                            //if there is no elevation we need to installize the magnitude, so that it doesn't fall on the normal hexagon grid
                            rand = 0;
                            // The horizontal step is never zero and is doubled when the row is
                            // unchanged. The only moves are therefore (±1, ±1) and (±2, 0), the
                            // six hexagon neighbours, and x + y keeps its parity.
                            while (rand == 0)
                                rand = gen.Next(-1, 2);
                            if (mg.y == mgdata[selectedhexagon].y)
                                rand *= 2;

                            mg.x = (short)(mgdata[selectedhexagon].x + rand);

                            mg.invertcolor = mgdata[selectedhexagon].invertcolor;


                            //check that the new hexagon isn't outside the bounds before and after the end, and make sure it's not at the same location as any others
                            fail = false;

                            // Bounds are inclusive on both ends, so columns 0..mwidth and rows
                            // 0..mheight are allowed.
                            if (mg.x < 0 || mg.y < 0 ||
                                mg.x > mwidth || mg.y > mheight)
                                fail = true;

                            // Rejects a cell that is already used; the scan covers the whole list
                            // on every attempt.
                            for (int i = 0; i < mgdata.Count; i++)
                                if (mg.x == mgdata[i].x && mg.y == mgdata[i].y)
                                    fail = true;
                        }
                    }

                    //pick a tile type
                    int pick = gen.Next(0, freqcounter);
                    int randcounter = 0;
                    int randcounttype = 0;
                    // Walks the cumulative weights until pick falls within them. With weights
                    // 3,2,2,3,1, pick 5 fails for type 0 (5 > 3), adds 3 to randcounter, then
                    // passes for type 1 (5 <= 5) and gives type 1.
                    for (randcounttype = 0; randcounttype < tilefreq.Count(); randcounttype++)
                    {
                        if (pick <= randcounter + tilefreq[randcounttype])
                            break;

                        randcounter += tilefreq[randcounttype];
                    }

                    mg.type = (short)randcounttype;

                    // About one tile in four starts highlighted. The pass below then thins out
                    // highlights so that adjacent tiles never both keep one.
                    mg.hasHighlight = (gen.Next(0, 4) == 0);
                    mgdata.Add(mg);
                }

                //assign edge highlights to hexagons
                int[] edgex = { -1, 1, 2, 1, -1, -2 };
                int[] edgey = { -1, -1, 0, 1, 1, 0 };
                // Walking backwards means that when two highlighted tiles touch, the one with the
                // higher index is processed first and cleared. The earlier tile then sees an
                // unhighlighted neighbour and keeps its highlight.
                for (int i = mgdata.Count - 1; i >= 0; i--)
                {
                    int neighborcount = 0;

                    bool[] neighborhas = new bool[6];

                    //move clockwise
                    for (int j = 0; j < mgdata.Count; j++)
                    {
                        for (int e = 0; e < edgex.Length; e++)
                        {
                            if (mgdata[i].x + edgex[e] == mgdata[j].x &&
                                mgdata[i].y + edgey[e] == mgdata[j].y)
                            {
                                // mgdata holds value-type entries, so the copy is edited and
                                // written back; editing mgdata[i] directly would not change the
                                // list.
                                if (mgdata[j].hasHighlight && mgdata[i].hasHighlight)
                                {
                                    MgData unhighlighted = mgdata[i];
                                    unhighlighted.hasHighlight = false;
                                    mgdata[i] = unhighlighted;
                                }

                                neighborcount++;

                                neighborhas[e] = true;
                            }
                        }
                    }

                    // Despite its name, this counts the longest run of present neighbours,
                    // starting at each of the six slots and wrapping around the ring. A fully
                    // surrounded tile scores 6.
                    int biggestmissingwedge = 0; 
                    for (int skip = 0; skip < neighborhas.Length; skip++)
                    {
                        int missingwedge = 0; 
                        for (int reset = 0; reset < neighborhas.Length; reset++)
                        {
                            if (neighborhas[(reset + skip) % neighborhas.Length] == true)
                                missingwedge += 1;
                            else break;
                        }
                        if (missingwedge > biggestmissingwedge)
                            biggestmissingwedge = missingwedge;
                    }

                    MgData updated = mgdata[i];
                    updated.neighbors = (short)neighborcount;
                    // An odd longest run switches the tile to type 5. For example, neighbours only
                    // at upper-left, upper-right and right give a run of 3 and type 5, while two
                    // touching neighbours give 2 and leave the type unchanged.
                    if (biggestmissingwedge == 1 ||
                        biggestmissingwedge == 3 ||
                        biggestmissingwedge == 5)
                        updated.type = 5;

                    mgdata[i] = updated;
                }
            }
            else if (bg.midgroundtype == MidgroundType.Pillar)
            {
                
                mgeffect = this.Content.Load<Effect>("mg-pillar");
                mggraphic = this.Content.Load<Texture2D>("mg-pillars");

                // Pillars use at most two texture columns from 0..3. Half the time the second is
                // drawn separately and may still match the first; otherwise both entries are the
                // same.
                int[] pillartypes = { gen.Next(0, 4), 0 };
                if (gen.Next(0, 2) == 0)
                    pillartypes[1] = gen.Next(0, 4);
                else
                    pillartypes[1] = pillartypes[0];

                // Between 15 and 29 pillars per screen width of play area; e.g. 20 with playwidth
                // twice screenwidth gives 40 pillars.
                float pillarfrequency = gen.Next(15, 30);

                for (int pillarnum = 0; pillarnum < (pillarfrequency * playwidth) / screenwidth; pillarnum++)
                {
                    bool fail = true;
                    int i = 0;

                    // Retries until this pillar is placed. The loop always ends, because by the
                    // 101st attempt the required spacing is zero or less and no distance is
                    // smaller than that.
                    while (fail)
                    {
                        MgData mg = new MgData();

                        mg.layer = (short)(gen.Next(0, 8) * 2);
                        mg.type = (short)pillartypes[gen.Next(0, 2)];
                        mg.x = (short)gen.Next(0, playwidth);
                        mg.y = (short)gen.Next(0, 256);
                        mg.hasHighlight = true;
                        mg.invertcolor = false;

                        fail = false;

                        for (int k = 0; k < mgdata.Count; k++)
                        {
                            // Pillars on the same layer need a horizontal gap of at least (100 -
                            // i) times that layer's depth scale. On layer 4 (scale 0.8), the first
                            // attempt needs 80 pixels and the eleventh 72.
                            if (Math.Abs(mg.x - mgdata[k].x) < (100 - i) * (1 - mg.layer * 0.05f) &&
                                mg.layer == mgdata[k].layer)
                                fail = true;
                        }

                        if (fail == false)
                        {
                            mgdata.Add(mg);
                        }

                        // Each failed attempt relaxes the spacing by one step.
                        i++; //runs faster if we try less times
                    }
                }

                //sort layers far-to-near
                for (int i = 0; i < mgdata.Count; i++)
                    for (int j = 0; j < mgdata.Count; j++)
                    {
                        // This full double loop swaps whenever entry j has a lower layer than
                        // entry i, which leaves the list in descending layer order. The highest
                        // layers, with the smallest depth scale, come first and are drawn behind
                        // the nearer ones.
                        if (mgdata[j].layer < mgdata[i].layer)
                        {
                            MgData save = mgdata[i];
                            mgdata[i] = mgdata[j];
                            mgdata[j] = save;
                        }
                    }
                    
            }
            else if (bg.midgroundtype == MidgroundType.BrickOneColor ||
                     bg.midgroundtype == MidgroundType.BrickTwoColor)
            {
                // Bricks reuse the hexagon effect with their own texture, and DrawMidground drives
                // both with the same colour and animation parameters.
                mgeffect = this.Content.Load<Effect>("mg-hexagon");
                mggraphic = this.Content.Load<Texture2D>("mg-bricks");

                float framefactor = 0.7f;

                // Six brick types with weights summing to 20; pick 6 passes type 0's limit of 5
                // and lands in type 1 (6 <= 6).
                int[] tilefreq = { 5, 1, 5, 5, 2, 2 };
                int freqcounter = 0;
                for (int i = 0; i < tilefreq.Count(); i++)
                    freqcounter += tilefreq[i];

                //place hexagons that each stem from a previous hexagon
                for (int bricknum = 0; bricknum < (50f * (playwidth + playheight)) / (screenwidth + screenheight); bricknum++)
                {
                    MgData mg = new MgData();


                    // Columns are half a brick wide, so bricks in the same row are adjacent when
                    // two columns apart and offset by half a brick when one row apart.
                    int mwidth = (int)((screenwidth + ((playwidth - screenwidth) * framefactor)) / (brickwidth/2));
                    int mheight = (int)((screenheight + ((playheight - screenheight) * framefactor)) / brickheight);

                    //start from edge of the screen
                    if (bricknum == 0)
                    {
                        mg.x = (short)(fadedest * mwidth);
                        mg.y = 0;
                        mg.invertcolor = false;
                    }
                    else if (bricknum == 1)
                    {
                        mg.x = (short)((1 - fadedest) * mwidth);
                        mg.y = (short)(mheight);

                        if (mwidth % 2 != mheight % 2)
                            mg.y += 1;

                        if (bg.midgroundtype == MidgroundType.BrickOneColor)
                            mg.invertcolor = false;
                        else
                            mg.invertcolor = true;
                    }
                    else
                    {

                        bool fail = true;
                        int failcount = 0;

                        while (fail && failcount < 100000)
                        {
                            failcount++;


                            // The window behind the newest tile grows with each failure and wraps
                            // through the modulo. With 10 tiles, attempt 1 allows parents 8..9 and
                            // attempt 3 allows 6..9, while attempt 10 shrinks back to the newest
                            // tile only.
                            int watch = Math.Max(1, mgdata.Count - failcount % mgdata.Count);

                            //pick a random existing hexagon with a preference for recently added
                            int selectedhexagon = gen.Next(watch - 1, mgdata.Count);
                            if (gen.Next(0, 5) == 0)
                                selectedhexagon = gen.Next(0, 2);

                            //a brick may be above or below the existing one
                            int rand = gen.Next(-1, 2);
                            // A zero row step is redrawn once, so staying in the same row has a
                            // chance of 1 in 9 instead of 1 in 3.
                            if (rand == 0)
                                rand = gen.Next(-1, 2);
                            mg.y = (short)(mgdata[selectedhexagon].y + rand);

                            //if there is no elevation, double the step so that it doesn't overlap the existing brick
                            rand = 0;
                            while (rand == 0)
                                rand = gen.Next(-1, 2);
                            if (mg.y == mgdata[selectedhexagon].y)
                                rand *= 2;

                            mg.x = (short)(mgdata[selectedhexagon].x + rand);


                            mg.invertcolor = mgdata[selectedhexagon].invertcolor;


                            //check that the new hexagon isn't outside the bounds before and after the end, and make sure it's not at the same location as any others
                            fail = false;

                            if (mg.x < 0 || mg.y < 0 ||
                                mg.x > mwidth || mg.y > mheight)
                                fail = true;

                            for (int i = 0; i < mgdata.Count; i++)
                                if (mg.x == mgdata[i].x && mg.y == mgdata[i].y)
                                    fail = true;
                        }

                    }

                    //pick a tile type
                    int pick = gen.Next(0, freqcounter);
                    int randcounter = 0;
                    int randcounttype = 0;
                    for (randcounttype = 0; randcounttype < tilefreq.Count(); randcounttype++)
                    {
                        if (pick <= randcounter + tilefreq[randcounttype])
                            break;

                        randcounter += tilefreq[randcounttype];
                    }

                    mg.type = (short)randcounttype;

                    mg.hasHighlight = (gen.Next(0, 4) == 0);
                    mgdata.Add(mg);
                }

                //assign edge highlights to bricks
                int[] edgex = { -2, 2 };
                // Only the bricks two columns away in the same row are neighbours, so side-by-side
                // edges are counted and bricks in rows above or below are not.
                int[] edgey = { 0, 0 };
                for (int i = mgdata.Count - 1; i >= 0; i--)
                {
                    int neighborcount = 0;

                    bool[] neighborhas = new bool[edgex.Length];

                    //move left to right. We're testing for visible edge connections between bricks, not overlapping bricks
                    for (int j = 0; j < mgdata.Count; j++)
                    {
                        for (int e = 0; e < edgex.Length; e++)
                        {
                            if (mgdata[i].x + edgex[e] == mgdata[j].x &&
                                mgdata[i].y + edgey[e] == mgdata[j].y)
                            {
                                if (mgdata[j].hasHighlight && mgdata[i].hasHighlight)
                                {
                                    MgData unhighlighted = mgdata[i];
                                    unhighlighted.hasHighlight = false;
                                    mgdata[i] = unhighlighted;
                                }

                                neighborcount++;

                                neighborhas[e] = true;
                            }
                        }
                    }

                    MgData updated = mgdata[i];
                    updated.neighbors = (short)neighborcount;

                    // A brick open on the left but joined on the right has an even chance of
                    // becoming end type 5, and one open on the right has an even chance of
                    // becoming type 4. gen is only consumed when the first two conditions hold.
                    if (neighborhas[0] == false && neighborhas[1] == true && gen.Next(0,2) == 0)
                        updated.type = 5;
                    if (neighborhas[1] == false && neighborhas[0] == true && gen.Next(0, 2) == 0)
                        updated.type = 4;

                    mgdata[i] = updated;
                }

            }
            else//    if no midgroundtype, draw nothing
            {
                // With no matching type, none of DrawMidground's branches run, so the nulls are
                // never used for drawing.
                mgeffect = null;
                mggraphic = null;
            }
        }








        /// <summary>
        /// Draws mgdata as built by SetMidground for the current bg.midgroundtype. A branch draws
        /// nothing while a mission start screen is still running or a big transition is active.
        /// Each branch opens its own sprite batch and closes it before returning.
        /// </summary>
        void DrawMidground()
        {
            float framefactor = 0.7f;

            if (bg.midgroundtype == MidgroundType.HexagonOneColor ||
                bg.midgroundtype == MidgroundType.HexagonTwoColor)
            { 
                // Both conditions must hold for anything to draw, so the midground stays hidden
                // during mission intros and large transitions.
                if ((missionStartScreen == null || missionStartScreen.IsDone()) &&
                    Main.bigtransitionactive == false)
                {
                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        // The transition texture is bound to slot 1 and the colours and animation
                        // time are set before the effect begins, so the pass reads them for every
                        // sprite.
                        device.Textures[1] = transition;

                        mgeffect.Parameters["color1"].SetValue(bg.mgcolor1.ToVector3());
                        mgeffect.Parameters["color2"].SetValue(bg.mgcolor2.ToVector3());
                        mgeffect.Parameters["animation"].SetValue(bgframe / 300f);

                        // Immediate sort mode is needed so each sprite is drawn while the effect's
                        // pass is active; deferred drawing would happen at End, after the pass had
                        // ended.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);

                        mgeffect.Begin();
                        mgeffect.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        // Shadow backgrounds skip the effect and draw translucent black
                        // silhouettes with a plain deferred batch.
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    }

                    Vector3 campos = cameramatrix.Translation;

                    for (int j = 0; j < mgdata.Count; j++)
                    {
                        MgData mg = mgdata[j];

                        // Grid cells become pixels at 30 by 92, the same steps SetMidground used
                        // to size the grid.
                        Vector2 pos = new Vector2(mg.x * 30, mg.y * 92);
                        if (gamemode != GameMode.Mission)
                        {
                            // Outside missions, X is shifted by playwidth + brickheight until it
                            // lies within -30..playwidth + 30, so tiles repeat across the
                            // horizontal edges.
                            while (pos.X < -30)
                                pos.X += playwidth + brickheight;

                            while (pos.X > playwidth + 30)
                                pos.X -= playwidth + brickheight;
                        }
                        if (IsLevelFlippedHorizontally())
                        {
                            // Mirrors against the same 70%-parallax extent used to size the grid,
                            // so a flipped layout still spans the same area.
                            float endXreference = screenwidth + (playwidth - screenwidth) * framefactor;
                            pos.X = endXreference - pos.X;
                        }
                        if (IsLevelFlippedVertically())
                        {
                            float endYreference = screenheight + (playheight - screenheight) * framefactor;
                            pos.Y = endYreference - pos.Y;
                        }

                        // Scrolls horizontally at 0.7 of cameraunlimited; e.g. cameraunlimited 100
                        // shifts every tile by 70 pixels.
                        pos.X += cameraunlimited * framefactor;

                        // Adds 0.3 of cameray on top of the camera matrix, the share of vertical
                        // movement that framefactor leaves over; cameray 100 moves tiles down 30
                        // pixels.
                        pos.Y -= cameray * (framefactor - 1);

                        pos = RoundVector(pos);
                        // In missions, tiles are skipped when they fall outside the zoomed screen.
                        // Y is compared after adding the camera matrix translation, with margins
                        // of 30 pixels horizontally and 100 vertically.
                        if (gamemode == GameMode.Mission &&
                            (pos.X < -30 ||
                            pos.X > screenwidth / camerazoom + 30 ||
                            pos.Y + campos.Y < -100 ||
                            pos.Y + campos.Y > screenheight / camerazoom + 100))
                            continue;

                        float highlight = (mg.hasHighlight) ? 1 : 0;
                        if (mg.hasHighlight == false && Main.GetGraphicMode() == Main.GraphicMode.Shiny)
                            highlight = ((float)Math.Sin((double)((float)j / 20f + bgframe / 20f)) * 2.0f - 1.0f);
                        if (Main.GetGraphicMode() == Main.GraphicMode.Ugly || midgrounddestroyednum > 0)
                            highlight = 0;
                        Color col;

                        if (bg.backgroundType == BackgroundType.Shadow)
                        {
                            col = new Color(0f, 0f, 0f, 0.8f);
                        }
                        else
                        {
                            // The channels carry per-tile data: red is the invert flag and blue
                            // the highlight. Green rises with neighbour count, 0.2 for one
                            // neighbour, 0.4 for three and 0.7 for six, since Lerp does not clamp
                            // beyond 1. Green and alpha are scaled by GetContrast.
                            col = new Color((mg.invertcolor == true) ? 1 : 0, 
                                MathHelper.Lerp(0.2f, 0.6f, (mg.neighbors - 1) / 4.0f) * GetContrast(), 
                                highlight, 
                                0.8f *GetContrast());
                        }
                        
                        // Tiles grow in one after another by list index. If the fade product is
                        // 0.25, time is 0.5 - j / count: the first tile is half grown and tiles
                        // past the middle stay at 0, which is zero width.
                        float time = Math.Abs(terrainfadepercent * this.midgroundgraphicpercent * this.midgroundgraphicpercent) * 2 - (float)j / (float)mgdata.Count;
                        time = MathHelper.Clamp(time, 0, 1);

                        int type = mg.type;
                        // At destruction level 1, type 5 tiles vanish and all others are drawn
                        // with the type 5 frame. From level 2 up nothing is drawn, and any nonzero
                        // level also forces grey below.
                        if (midgrounddestroyednum == 1 && type == 5)
                            type = -1;
                        else if (midgrounddestroyednum == 1 && type != 5)
                            type = 5;
                        if (midgrounddestroyednum >= 2)
                            type = -1;
                        if (midgrounddestroyednum > 0)
                        {
                            col = new Microsoft.Xna.Framework.Graphics.Color(120, 120, 120);
                        }


                        if (type > -1)
                        {
                            // Frames are 64 by 110 in rows of four, starting at the third slot:
                            // type 0 reads (128, 0) and type 5 reads (192, 110). The scale (time,
                            // 4 - 3 * time) grows tiles from a tall sliver to normal size, and
                            // every tenth tile is flipped both ways for variety.
                            spriteBatch.Draw(mggraphic,
                                pos,
                                new Rectangle((type+2) % 4 * 64, (type+2) / 4 * 110, 64, 110),
                                col, 
                                0,
                                new Vector2(32, 55),
                                new Vector2(time, 4-time*3), 
                                j % 10 == 0 ? SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically : SpriteEffects.None, 
                                0);
                        }
                    }

                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        // The batch runs in immediate mode, so its sprites are drawn with the
                        // effect applied before the pass and effect end here.
                        mgeffect.CurrentTechnique.Passes[0].End();
                        mgeffect.End();
                    }

                    spriteBatch.End();

                    // Clears texture slot 0 after the batch ends, so the midground texture does
                    // not stay bound there for later drawing.
                    device.Textures[0] = null;
                }
            }
            else if (bg.midgroundtype == MidgroundType.Pillar)
            {
                if ((missionStartScreen == null || missionStartScreen.IsDone()) &&
                    Main.bigtransitionactive == false)
                {
                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        device.Textures[1] = transition;

                        mgeffect.Parameters["color1"].SetValue(bg.mgcolor1.ToVector3());
                        mgeffect.Parameters["color2"].SetValue(bg.mgcolor2.ToVector3());
                        mgeffect.Parameters["animation"].SetValue(bgframe / 300f);

                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);

                        mgeffect.Begin();
                        mgeffect.CurrentTechnique.Passes[0].Begin();
                    }
                    else
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                    }


                    for (int j = 0; j < mgdata.Count; j++)
                    {
                        MgData mg = mgdata[j];

                        // Depth scale per layer: 1 for layer 0, down to 0.3 for layer 14. It
                        // scales size, parallax and brightness together.
                        float dimfactor = 1 - mg.layer * 0.05f;

                        // Farther layers scroll less; at layer 10 (scale 0.5) a pillar moves 0.35
                        // of cameraunlimited. Pillars always start at Y 0 and extend downward.
                        Vector2 pos = RoundVector(new Vector2(mg.x + cameraunlimited * framefactor * dimfactor, 0));

                        // This runs opposite to the tile branches. A fade product of 1 gives time
                        // 0, so pillars are fully wide with no overlay; a product of 0 gives time
                        // 1, so they shrink to zero width. Later list entries still reach each
                        // state later.
                        float time = ((1 - Math.Abs(terrainfadepercent * this.midgroundgraphicpercent)) * 2) - (float)j / (float)mgdata.Count;
                        time = MathHelper.Clamp(time, 0, 1);

                        if (gamemode != GameMode.Mission)
                        {
                            // Outside missions, X wraps by playwidth + 80 into -40..playwidth +
                            // 40.
                            while (pos.X < -40)
                                pos.X += playwidth + 80;

                            while (pos.X > playwidth + 40)
                                pos.X -= playwidth + 80;
                        }

                        // Unlike the tile branches, off-screen pillars are culled in every game
                        // mode.
                        if (pos.X < -40 ||
                            pos.X > screenwidth / camerazoom + 40)
                            continue;

                        Color col;
                        if (bg.backgroundType == BackgroundType.Shadow)
                        {
                            col = new Color(0f, 0f, 0f, 0.8f);
                        }
                        else
                        {
                            col = new Color((mg.invertcolor == true) ? 1 : 0,
                                dimfactor * dimfactor * GetContrast(),
                                1,
                                0.8f * GetContrast());
                        }

                        // Scrolls the texture vertically instead of moving the sprite: nearer
                        // layers (layer 0, factor 0.2) shift less than far ones (layer 14, factor
                        // 1.18). Negative results are lifted by 256; e.g. cameray 100 on layer 0
                        // gives -20, then 236.
                        int yshift = (int)(-cameray * ((framefactor * (1 - dimfactor) * 2) + 0.2f));
                        while (yshift < 0)
                            yshift += 256;

                        if (Main.GetGraphicMode() == Main.GraphicMode.Ugly && bg.backgroundType != BackgroundType.Shadow)
                            col.B = (byte)0;

                        if (Main.GetGraphicMode() == Main.GraphicMode.Simple && bg.backgroundType != BackgroundType.Shadow)
                            col.B = (byte)128;


                        // The source strip is taller than the screen by 1 / dimfactor, so after
                        // vertical scaling it still covers the zoomed play height. With playheight
                        // 600, zoom 1 and scale 0.5, the strip is 1201 pixels tall and about 600
                        // on screen.
                        spriteBatch.Draw(mggraphic,
                            pos,
                            new Rectangle(mg.type * 64, (mg.y + yshift), 64, (int)(playheight / camerazoom / dimfactor) + 1),
                            col,
                            0,
                            new Vector2(32, 0),
                            new Vector2(dimfactor * (1 - time), dimfactor), SpriteEffects.None, 0);

                        // While fading, a white copy with alpha equal to time is drawn over each
                        // pillar at the same position and width.
                        if (time > 0 && bg.backgroundType != BackgroundType.Shadow)
                            spriteBatch.Draw(whitepixel,
                                pos,
                                new Rectangle(0, (mg.y + yshift), 64, (int)(playheight / camerazoom / dimfactor) + 1),
                                new Color(1, 1, 1, time),
                                0,
                                new Vector2(32, 0),
                                new Vector2(dimfactor * (1 - time), dimfactor), SpriteEffects.None, 0);
                    }

                    if (bg.backgroundType != BackgroundType.Shadow)
                    {
                        mgeffect.CurrentTechnique.Passes[0].End();
                        mgeffect.End();
                    }

                    spriteBatch.End();

                    device.Textures[0] = null;
                }
            }
            else if (bg.midgroundtype == MidgroundType.BrickOneColor ||
                     bg.midgroundtype == MidgroundType.BrickTwoColor)
            {
                // The same gates as the other branches, checked as nested conditions.
                if (missionStartScreen == null || missionStartScreen.IsDone())
                {
                    if (Main.bigtransitionactive == false)
                    {
                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            device.Textures[1] = transition;

                            mgeffect.Parameters["color1"].SetValue(bg.mgcolor1.ToVector3());
                            mgeffect.Parameters["color2"].SetValue(bg.mgcolor2.ToVector3());
                            mgeffect.Parameters["animation"].SetValue(bgframe / 300f);

                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameramatrix);

                            mgeffect.Begin();
                            mgeffect.CurrentTechnique.Passes[0].Begin();
                        }
                        else
                        {
                            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                        }

                        Vector3 campos = cameramatrix.Translation;

                        for (int j = 0; j < mgdata.Count; j++)
                        {
                            MgData mg = mgdata[j];

                            // Cells become pixels at half a brick across and one brick down,
                            // matching the half-brick columns used when the layout was generated.
                            Vector2 pos = new Vector2(mg.x * (brickwidth/2), mg.y * brickheight);
                            if (IsLevelFlippedHorizontally())
                            { 
                                float endXreference = screenwidth + (playwidth - screenwidth) * framefactor;
                                pos.X = endXreference - pos.X;
                            }
                            if (IsLevelFlippedVertically())
                            { 
                                float endYreference = screenheight + (playheight - screenheight) * framefactor;
                                pos.Y = endYreference - pos.Y;
                            }

                            pos.X += cameraunlimited * framefactor;
                            if (gamemode != GameMode.Mission)
                            {
                                // Outside missions, X wraps by playwidth + 120. Wrapping happens
                                // after the parallax shift here, so the range is checked against
                                // the scrolled position.
                                while (pos.X < -60)
                                    pos.X += playwidth + 120;

                                while (pos.X > playwidth + brickheight)
                                    pos.X -= playwidth + 120;
                            }

                            pos.Y -= cameray * (framefactor - 1);

                            // Culling is checked before rounding, with 70-pixel horizontal margins
                            // to allow for the rotated frame.
                            if (gamemode == GameMode.Mission &&
                                (pos.X < -70 ||
                                pos.X > screenwidth / camerazoom + 70 ||
                                pos.Y + campos.Y < -100 ||
                                pos.Y + campos.Y > screenheight / camerazoom + 100))
                                continue;

                            pos = RoundVector(pos);

                            Color col;
                            float highlight = (mg.hasHighlight) ? 1 : 0;
                            if (mg.hasHighlight == false && Main.GetGraphicMode() == Main.GraphicMode.Shiny)
                                highlight = ((float)Math.Sin((double)((float)j / 20f + bgframe / 20f)) * 2.0f - 1.0f);
                            if (Main.GetGraphicMode() == Main.GraphicMode.Ugly || midgrounddestroyednum > 0)
                                highlight = 0;
                            if (bg.backgroundType == BackgroundType.Shadow)
                            {
                                col = new Color(0f, 0f, 0f, 0.8f);
                            }
                            else
                            {
                                // Same channel layout as the hexagon branch, but with a fixed
                                // green of 0.75 and alpha of 0.7, both scaled by contrast.
                                col = new Color((mg.invertcolor == true) ? 1 : 0, 
                                    0.75f* GetContrast(),
                                    highlight, 
                                    0.7f*GetContrast());
                            }
                            // The same staggered grow-in as hexagons, but midgroundgraphicpercent
                            // is not squared here.
                            float time = Math.Abs(terrainfadepercent * this.midgroundgraphicpercent) * 2 - (float)j / (float)mgdata.Count;
                            time = MathHelper.Clamp(time, 0, 1);

                            SpriteEffects flip = SpriteEffects.None;
                            // The frame is drawn a quarter turn rotated, so flipping it vertically
                            // mirrors it horizontally on screen, which matches a horizontally
                            // flipped level.
                            if (IsLevelFlippedHorizontally())
                                flip = SpriteEffects.FlipVertically;

                            int type = mg.type;

                            if (type > -1)
                            {
                                // Brick types 0..5 use the same four-wide frame lookup as
                                // hexagons, read from the brick texture.
                                spriteBatch.Draw(mggraphic,
                                    pos,
                                    new Rectangle((type+2)%4 * 64, (type+2)/4 * 110, 64, 110),
                                    col,
                                    (float)(Math.PI / 2.0f),
                                    new Vector2(32, 55),
                                    new Vector2(time, 4-time*3), flip, 0);

                            }
                        }

                        if (bg.backgroundType != BackgroundType.Shadow)
                        {
                            mgeffect.CurrentTechnique.Passes[0].End();
                            mgeffect.End();
                        }

                        spriteBatch.End();

                        device.Textures[0] = null;
                    }
                }
            }
        }


        /// <summary>
        /// Resets the static special-tile state shared by the game. The acid, main and decoration
        /// lists end up as new empty lists, and the lava timer, shot id, crystal id counter and
        /// damage table are reset.
        /// </summary>
        public static void ClearSpecialTiles()
        {
            unlockedanymetalblocks = false;

            if (specialobjects == null)
                specialobjects = new List<SpecialTile>();

            for (int i = specialobjects.Count() - 1; i >= 0; i--)
                if (specialobjects[i].save == true)
                {
                    specialobjects.RemoveAt(i);
                }
            // New list objects replace the old ones, so any code still holding a reference to an
            // old list keeps its old contents.
            specialobjectsacid = new List<SpecialTile>();
            specialobjects = new List<SpecialTile>();
            specialobjectsdecorations = new List<SpecialTile>();

            lavatimer = 0;
            SpecialTile.shotid = 0;
            // The crystal id counter restarts at 32, not 0, unlike the shot id above it.
            SpecialTile.nextcrystalid = 32;

            // A fresh 256-entry array, zero-filled by the runtime, clears every stored damage
            // value.
            SpecialTile.damages = new byte[256];
        }

        /// <summary>
        /// Returns a new list with a Clone of each tile whose broken flag is false, in the original
        /// order. An empty input gives an empty list, and the input list itself is not modified
        /// here.
        /// </summary>
        public List<SpecialTile> CloneSpecialTiles(List<SpecialTile> list)
        {
            List<SpecialTile> newlist = new List<SpecialTile>();
            for (int i = 0; i < list.Count(); i++)
            { 
                // Broken tiles are left out entirely, so indices in the copy can differ from those
                // in the source list.
                if (list[i].broken == false)
                {
                    newlist.Add(list[i].Clone());
                }
            }
            return newlist;
        }
    }
}
