/*
 * Creates and removes the level's special tiles: metal ground, barriers, spikes, lava, platforms
 * and portals. Lava goes in specialobjectsacid and every other type in specialobjects.
 * CreateSpecialTile mirrors a tile's coordinates for flipped levels and then hands it to the
 * matching Create method by type. Metal ground and portals also write cells into terrainmap and
 * queue those cells in terrainmapupdates, bucketed by screen-width column. The lava helpers shift,
 * split or merge vertical lava columns, and BarrierCheck tests whether a moving point crossed a
 * barrier segment between two frames.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO.Compression;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Works only on columns taller than two lava heights. It picks a random side and checks
        /// that side first, then the opposite side. On the first side where TerrainCheck returns
        /// false, it either shifts the whole column or splits part of it off. If both sides fail
        /// the check, nothing changes.
        /// </summary>
        static void AttemptSplitLava(int j, int distance, int maxloops, bool moveall)
        {
            if (specialobjectsacid[j].rect.Height > lavaheight * 2)
            {
                // dir is -1 or +1, because Next(0, 2) gives 0 or 1.
                int dir = rand.Next(0, 2) * 2 - 1;
                // The test point sits three and a half lava heights above the bottom, but never
                // above the vertical center. For example, with lavaheight 10, bottom 200 and
                // center 150, splity is 200 - 5 - 30 = 165, so no clamp is needed.
                int splity = specialobjectsacid[j].rect.Bottom - lavaheight / 2 - lavaheight * 3;
                if (splity < specialobjectsacid[j].rect.Center.Y)
                    splity = specialobjectsacid[j].rect.Center.Y;
                if (!TerrainCheck(new Vector2(specialobjectsacid[j].rect.Center.X + dir * lavawidth * distance, splity)))
                {
                    // moveall slides the whole column by distance lava widths. Otherwise SplitLava
                    // peels layers off the top into a new column that ends at this column's
                    // bottom.
                    if (moveall)
                        specialobjectsacid[j].rect.X += lavawidth * dir * distance;
                    else
                        SplitLava(j, dir * distance, specialobjectsacid[j].rect.Bottom, maxloops);
                } else if (!TerrainCheck(new Vector2(specialobjectsacid[j].rect.Center.X - dir * lavawidth * distance, splity)))
                {
                    if (moveall)
                        specialobjectsacid[j].rect.X -= lavawidth * dir * distance;
                    else
                        SplitLava(j, -dir * distance, specialobjectsacid[j].rect.Bottom, maxloops);
                }
            }
        }

        /// <summary>
        /// Merges column j with each later type-3 column at the same X whose vertical gap is at
        /// most half a lava height. Column j grows upward by the other column's height, and the
        /// other column is removed. Returns true if at least one merge happened.
        /// </summary>
        static bool FuseLava(int j, int startindex)
        {
            bool fused = false;
            for (int i = startindex; i < specialobjectsacid.Count(); i++) //fuse with other lava
            {
                // The gap test doubles the center distance to avoid halving. With both heights 20
                // and lavaheight 10, centers 25 apart give 50 <= 50, so the columns merge.
                if (i != j && specialobjectsacid[i].type == 3)
                    if (specialobjectsacid[j].rect.X == specialobjectsacid[i].rect.X)
                        if ((Math.Abs(specialobjectsacid[j].rect.Center.Y - specialobjectsacid[i].rect.Center.Y) * 2) <= specialobjectsacid[j].rect.Height + specialobjectsacid[i].rect.Height + lavaheight)
                        {
                            int offsetpos = 0;
                            int addlengthnew = specialobjectsacid[i].rect.Height;
                            // A coloured column (lavacolor > 0) grows by at most 150 per merge.
                            if (specialobjectsacid[j].lavacolor > 0 && addlengthnew > 150)
                                addlengthnew = 150;
                            specialobjectsacid[j].rect.Y -= addlengthnew;
                            specialobjectsacid[j].rect.Height += addlengthnew;
                            // Steps down the grown column in strides of three lava heights.
                            // offsetpos becomes half the depth of the last probe where
                            // TerrainCheck returns true, and stays 0 if no probe hits.
                            for (int i2 = 0; i2 < specialobjectsacid[j].rect.Height - lavaheight * 3; i2 += lavaheight * 3)
                                if (TerrainCheck(new Vector2(specialobjectsacid[j].rect.Center.X, specialobjectsacid[j].rect.Y + i2)))
                                    offsetpos = i2 / 2;
                            // The colour is picked at random from either column. It is applied
                            // only to the spill-off column created below; column j keeps its own
                            // colour.
                            int newcolor = 0;
                            if (rand.Next(0, 2) == 0)
                                newcolor = specialobjectsacid[i].lavacolor;
                            else
                                newcolor = specialobjectsacid[j].lavacolor;
                            // The merged column keeps the larger of each pair of animation values.
                            if (specialobjectsacid[i].animation1 > specialobjectsacid[j].animation1)
                            {
                                specialobjectsacid[j].animation1 = specialobjectsacid[i].animation1;
                            }
                            if (specialobjectsacid[i].animation2 > specialobjectsacid[j].animation2)
                            {
                                specialobjectsacid[j].animation2 = specialobjectsacid[i].animation2;
                            }
                            if (specialobjectsacid[i].animation3 > specialobjectsacid[j].animation3)
                            {
                                specialobjectsacid[j].animation3 = specialobjectsacid[i].animation3;
                            }
                            specialobjectsacid.RemoveAt(i);
                            // A terrain hit trims offsetpos from the top of column j. The same
                            // height is recreated as a new column one lava width to a random side,
                            // aligned with j's new bottom.
                            if (offsetpos > 0)
                            {
                                specialobjectsacid[j].rect.Y += offsetpos;
                                specialobjectsacid[j].rect.Height -= offsetpos;
                                SpecialTile newt = CreateLava(new Point(0, 0), new Point(0, 0), new Rectangle(specialobjectsacid[j].rect.X + lavawidth * (rand.Next(0, 2) * 2 - 1), specialobjectsacid[j].rect.Y + specialobjectsacid[j].rect.Height - offsetpos, lavawidth, offsetpos));
                                newt.lavacolor = newcolor;
                            }
                            fused = true;
                        }
            }
            return fused;
        }

        /// <summary>
        /// barrier and shot are not used; this overload forwards only the positions.
        /// </summary>
        static bool BarrierCheck(SpecialTile barrier, PlayerShot shot, Vector2 position, Vector2 positionlastframe, Vector2 pos1, Vector2 pos2, bool particles)
        {
            return BarrierCheck(position, positionlastframe, pos1, pos2, particles);
        }

        static bool BarrierCheck(Vector2 position, Vector2 positionlastframe, Vector2 pos1, Vector2 pos2, bool particles)
        {
            // Moves with a DistanceSq above 40000 in one frame are never counted as crossings.
            if (DistanceSq(position, positionlastframe) > 40000)
                return false;
            Vector2 displacement = position - positionlastframe;
            // A crossing means the old and new positions have different signs against the barrier
            // line. The new position must also lie between the two barrier ends.
            if (Math.Sign(SideOfLine(pos1, pos2, position)) != Math.Sign(SideOfLine(pos1, pos2, positionlastframe)) && WithinBarrierBounds(pos1, pos2, position))
            {
                // Spawns three sparks at the previous position plus the camera offset. Their
                // speeds are 0.5, 0.35 and 0.2 of the frame displacement, each with a random unit
                // kick.
                if (particles)
                    for (int i = 0; i < 3; i++)
                        new Particle(positionlastframe + new Vector2(camera, 0), displacement * (.5f - i * .15f) + AngleToVector(RandAngle()), 5, .5f, 0, Color.White, Color.Orange, RandUnit() * 10, 15 - i * 2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is the 2D cross product of p2-p1 and p3-p1, so its sign tells which side of the
        /// line p3 is on. For p1 (0,0), p2 (10,0) and p3 (5,3) it gives 30. The int cast turns
        /// results between -1 and 1 into 0.
        /// </summary>
        public static int SideOfLine(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            return (int)((p2.X - p1.X) * (p3.Y - p1.Y) - (p2.Y - p1.Y) * (p3.X - p1.X));
        }

        /// <summary>
        /// Draws two parallel lines perpendicular to the segment, one through each end. A point is
        /// inside the span when it lies on different sides of these lines. A sign of 0 differs from
        /// any nonzero sign, so a point on an end line counts as inside.
        /// </summary>
        public static bool WithinBarrierBounds(Vector2 pos1, Vector2 pos2, Vector2 point)
        {
            float ang = AngleTo(pos1, pos2) + MathHelper.ToRadians(90);
            Vector2 v1 = pos1 + AngleToVector(ang) * 10;
            Vector2 v2 = pos2 + AngleToVector(ang) * 10;
            return !(Math.Sign(SideOfLine(pos1, v1, point)) == Math.Sign(SideOfLine(pos2, v2, point)));
        }

        /// <summary>
        /// SpecialTile is a reference type, as the field writes through list indexers show. The
        /// flips below therefore modify the passed tile itself.
        /// </summary>
        public static SpecialTile CreateSpecialTile(SpecialTile tile)
        {
            if (IsLevelFlippedVertically())
            {
                // Points are mirrored per pixel, while rects are mirrored by their extent. With
                // playheight 600, a rect at Y 100 and height 50 moves to Y 450, so it covers
                // 450..500.
                tile.pos1.Y = playheight - tile.pos1.Y - 1;
                tile.pos2.Y = playheight - tile.pos2.Y - 1;
                tile.rect.Y = playheight - tile.rect.Y - tile.rect.Height;
            }
            if (IsLevelFlippedHorizontally())
            {
                tile.pos1.X = playwidth - tile.pos1.X - 1;
                tile.pos2.X = playwidth - tile.pos2.X - 1;
                tile.rect.X = playwidth - tile.rect.X - tile.rect.Width;
            }

            SpecialTile st;
            // Types 100 and above are built directly with the constructor. Any type not matched by
            // the checks below, including 6 to 99, becomes a portal.
            if (tile.type >= 100)
                st = new SpecialTile(tile.type, tile.pos1, tile.pos2, tile.rect);
            else if (tile.type == 0)
                st = CreateMetalGround(tile.rect, true, tile.lockenemyqueue, false);
            else if (tile.type == 1)
                st = CreateBarrier(tile.pos1, tile.pos2);
            else if (tile.type == 2)
                st = CreateSpike(tile.pos1);
            else if (tile.type == 3)
                st = CreateLava(tile.pos1, tile.pos2, tile.rect);
            else if (tile.type == 4)
                st = CreatePlatform(tile.pos1, tile.pos2);
            else // type 5
                st = CreatePortal(tile.rect, tile.lockenemyqueue);
            // These fields are copied after creation because the type-specific Create methods do
            // not take them as parameters.
            st.crystalid = tile.crystalid;
            st.conveyordirection = tile.conveyordirection;
            st.platformtype = tile.platformtype;
            st.hardmodeonly = tile.hardmodeonly;
            return st;
        }

        /// <summary>
        /// Removes one lava height from the top of column j per loop, until it is no taller than
        /// two lava heights or maxloops is reached. Everything removed becomes a new column offset
        /// side lava widths, whose bottom sits at splity. For example, with lavaheight 10, height
        /// 50 and maxloops 5, the loop runs three times (50, 40, 30, 20), so the new column is 30
        /// tall. If the loop does not run, a column of height 0 is still added.
        /// </summary>
        static void SplitLava(int j, int side, int splity, int maxloops)
        {
            int loops = 0;
            while (specialobjectsacid[j].rect.Height > lavaheight * 2 && loops < maxloops) //before splits
            {
                specialobjectsacid[j].rect.Height -= lavaheight;
                specialobjectsacid[j].rect.Y += lavaheight;
                loops++;
            }
            SpecialTile st = new SpecialTile(3, new Point(side, 0), new Point(0, 0), new Rectangle(specialobjectsacid[j].rect.X + side * lavawidth, splity - lavaheight * loops, lavawidth, loops * lavaheight));
            st.animation1 = specialobjectsacid[j].animation1;
            st.animation2 = specialobjectsacid[j].animation2;
            st.animation3 = specialobjectsacid[j].animation3;
            st.lavacolor = specialobjectsacid[j].lavacolor;
            specialobjectsacid.Add(st);
        }

        /// <summary>
        /// Metal ground goes through RemoveMetalGround so its terrain cells are cleared too. That
        /// method leaves tiles with save unset in place.
        /// </summary>
        public static void RemoveSpecialTile(int id)
        {
            if (specialobjects[id].type == 0)
                RemoveMetalGround(id);
            else
                specialobjects.RemoveAt(id);
        }

        public static SpecialTile CreateMetalGround(Rectangle rect, bool updateterrainmap)
        {
            return CreateMetalGround(rect, updateterrainmap, null, false);
        }

        /// <summary>
        /// Only crystal blocks are mirrored here, and only their rect. Non-crystal rects reaching
        /// this method from CreateSpecialTile have already been mirrored there.
        /// </summary>
        public static SpecialTile CreateMetalGround(Rectangle rect, bool updateterrainmap, EnemyQueue lockenemyqueue, bool isCrystal)
        {
            if (isCrystal)
            {
                if (IsLevelFlippedVertically())
                {
                    rect.Y = playheight - rect.Y - rect.Height;
                }
                if (IsLevelFlippedHorizontally())
                {
                    rect.X = playwidth - rect.X - rect.Width;
                }
            }
            SpecialTile st = new SpecialTile(0, new Point(0, 0), new Point(0, 0), rect, true, lockenemyqueue);
            specialobjects.Add(st);
            if (isCrystal)
            {
                st.MakeMetalBlockCrystal();
            }
            if (updateterrainmap)
            {
                UpdateMetalGroundTerrainMap(st, true, false);
                // In the editor, adding ground resets every platform's girder lengths to 0 and
                // lays the decoration tiles out again.
                if (editmode)
                {
                    for (int k = 0; k < specialobjects.Count(); k++)
                    {
                        if (specialobjects[k].type == 4)
                        {
                            specialobjects[k].girderlength1 = 0;
                            specialobjects[k].girderlength2 = 0;
                        }
                    }
                    PlaceDecorationTiles(true, bg.decorationtype, true, 0);
                }
            }
            // Returns the last entry of specialobjects, which is st unless a call in between
            // appended more tiles.
            return specialobjects[specialobjects.Count() - 1];
        }

        /// <summary>
        /// Writes 2 for plain metal, the crystal id when it is above 0, and 0 when delete is true.
        /// X wraps, so with playwidth 1000, i = -5 maps to 1995 % 1000 = 995. Rows outside the map
        /// are skipped.
        /// </summary>
        public static void UpdateMetalGroundTerrainMap(SpecialTile t, bool autocrystal, bool delete)
        {
            byte newvalue = 2;
            {
                if (t.crystalid > 0)
                {
                    if (autocrystal)
                        t.MakeMetalBlockCrystal();
                    newvalue = t.crystalid;
                }
            }
            if (delete)
                newvalue = 0;
            bool update = false;
            for (int j = t.rect.Top; j < t.rect.Bottom; j++)
                for (int i = t.rect.Left; i < t.rect.Right; i++)
                    if (j < playheight && j >= 0)
                        if (terrainmap[(i + playwidth * 2) % playwidth, j] != newvalue)
                        {
                            update = true;
                            terrainmap[(i + playwidth * 2) % playwidth, j] = newvalue;
                        }
            // Redraws are queued only if some cell actually changed, and not during a big
            // transition. They cover the rect plus a two-pixel margin, with X clipped to the map
            // instead of wrapped.
            if (!bigtransitionactive)
                if (update)
                {
                    for (int j = t.rect.Top - 2; j < t.rect.Bottom + 2; j++)
                        for (int i = t.rect.Left - 2; i < t.rect.Right + 2; i++)
                            if (i >= 0 && i < playwidth)
                                if (j >= 0 && j < playheight)
                                {
                                    terrainmapupdates[i / screenwidth].Add(new Vector2(i, j));
                                }
                }
        }

        public static void RemoveMetalGround(int id)
        {
            // Tiles with save unset cannot be removed here. The girder reset and the terrain clear
            // are skipped for them as well.
            if (!specialobjects[id].save)
                return;
            if (editmode)
                for (int k = 0; k < specialobjects.Count(); k++)
                {
                    if (specialobjects[k].type == 4)
                    {
                        specialobjects[k].girderlength1 = 0;
                        specialobjects[k].girderlength2 = 0;
                    }
                }
            ClearTerrainUnderMetalGround(id, 0);
            specialobjects.RemoveAt(id);
        }

        public static SpecialTile CreatePortal(Rectangle rect, EnemyQueue lockenemyqueue)
        {
            return CreatePortal(rect, lockenemyqueue, true);
        }

        /// <summary>
        /// Outside the editor, clearterrain empties the cells under the portal. In the editor the
        /// terrain is left alone and the enemy queues' portal status is refreshed instead.
        /// </summary>
        public static SpecialTile CreatePortal(Rectangle rect, EnemyQueue lockenemyqueue, bool clearterrain)
        {
            SpecialTile st = new SpecialTile(5, new Point(0, 0), new Point(0, 0), rect, true, lockenemyqueue);
            specialobjects.Add(st);
            if (!editmode)
            {
                if (clearterrain)
                    ClearTerrainUnderMetalGround(specialobjects.Count() - 1, 0);
            }
            else
            {
                SetEnemyQueuePortalStatus();
            }
            return specialobjects[specialobjects.Count() - 1];
        }

        public static void RemovePortal(int id)
        {
            if (!specialobjects[id].save)
                return;
            specialobjects.RemoveAt(id);
        }

        /// <summary>
        /// Visits the tile's rect widened by 2 on each side, 2 above and 6 below. Only cells inside
        /// the rect get newvalue, while margin cells are just queued for redraw. Outside Mission
        /// mode X wraps, so with playwidth 1000, i = -3 gives 9997 % 1000 = 997.
        /// </summary>
        public static void ClearTerrainUnderMetalGround(int id, byte newvalue = 0)
        {
            int tmpx;
            bool update;
            for (int j = specialobjects[id].rect.Top - 2; j < specialobjects[id].rect.Bottom + 6; j++)
                for (int i = specialobjects[id].rect.Left - 2; i < specialobjects[id].rect.Right + 2; i++)
                {
                    tmpx = i;
                    if (gamemode != GameMode.Mission)
                        tmpx = (i + playwidth * 10) % playwidth;
                    update = true;
                    if (tmpx >= 0 && tmpx < playwidth)
                        if (j >= 0 && j < playheight)
                            if (i >= specialobjects[id].rect.Left && j >= specialobjects[id].rect.Top)
                                if (i < specialobjects[id].rect.Right && j < specialobjects[id].rect.Bottom)
                                    if (gamemode != GameMode.Mission)
                                    {
                                        int tmpxy = (i + playwidth * 10) % playwidth, tmpyy = (j + playheight * 10) % playheight;
                                        // Writing a solid value over a cell that is already solid
                                        // needs no redraw, so that cell is not queued.
                                        if (terrainmap[tmpxy, tmpyy] >= 1 && newvalue >= 1)
                                            update = false;
                                        terrainmap[tmpxy, tmpyy] = newvalue;
                                    }
                                    else
                                        terrainmap[i, j] = newvalue;
                    if (update)
                    {
                        terrainmapupdates[tmpx / screenwidth].Add(new Vector2(tmpx, j));
                    }
                }
        }

        public static SpecialTile CreateBarrier(Vector2 pos1v, Vector2 pos2v)
        {
            // Casting to int truncates each coordinate toward zero.
            Point pos1 = new Point((int)pos1v.X, (int)pos1v.Y);
            Point pos2 = new Point((int)pos2v.X, (int)pos2v.Y);
            return CreateBarrier(pos1, pos2);
        }

        public static SpecialTile CreateBarrier(Point pos1, Point pos2)
        {
            SpecialTile st = new SpecialTile(1, pos1, pos2, Rectangle.Empty);
            specialobjects.Add(st);
            return st;
        }

        public static SpecialTile CreateSpike(Point pos1)
        {
            SpecialTile st = new SpecialTile(2, pos1, new Point(0, 0), Rectangle.Empty);
            specialobjects.Add(st);
            // The spike gets two random angles for its two animation values, with animation2
            // tilted partly against animation1.
            st.animation1 = RandUnit() * .2f;
            st.animation2 = -st.animation1 + RandUnit() * .1f;
            float wallAngle = GetWallAngle(new Vector2(pos1.X + camera, pos1.Y), 4);
            Vector2 wallNorm = AngleToVector(wallAngle);
            // Picks the dominant axis of the wall normal and points pos2 one unit against it. A
            // tie goes to the vertical axis. For example, a normal of (0.3, -0.9) gives pos2 = (0,
            // 1).
            if (Math.Abs(wallNorm.X) <= Math.Abs(wallNorm.Y))
            {
                if (wallNorm.Y < 0)
                    st.pos2 = new Point(0, 1);
                else
                    st.pos2 = new Point(0, -1);
            }
            else
            {
                if (wallNorm.X < 0)
                    st.pos2 = new Point(1, 0);
                else
                    st.pos2 = new Point(-1, 0);
            }
            // Turns both random angles toward the chosen direction: its angle plus a quarter turn.
            st.animation1 += AngleTo(Vector2.Zero, new Vector2(st.pos2.X, st.pos2.Y)) + MathHelper.Pi / 2;
            st.animation2 += AngleTo(Vector2.Zero, new Vector2(st.pos2.X, st.pos2.Y)) + MathHelper.Pi / 2;
            return st;
        }

        public static SpecialTile CreateSpike(Vector2 pos1v)
        {
            Point pos1 = new Point((int)pos1v.X, (int)pos1v.Y);
            return CreateSpike(pos1);
        }

        public static SpecialTile CreateLava(Point pos1, Point pos2, Rectangle rect)
        {
            // Lava is stored in specialobjectsacid, which FuseLava and SplitLava read by index.
            SpecialTile st = new SpecialTile(3, pos1, pos2, rect);
            specialobjectsacid.Add(st);
            return st;
        }

        public static SpecialTile CreatePlatform(Vector2 pos1v, Vector2 pos2v)
        {
            // Platforms spanning less than 32 horizontally are refused, and null is returned. The
            // Point overload has no such check.
            if (Math.Abs(pos1v.X - pos2v.X) < 32)
                return null;
            Point pos1 = new Point((int)pos1v.X, (int)pos1v.Y);
            Point pos2 = new Point((int)pos2v.X, (int)pos2v.Y);
            return CreatePlatform(pos1, pos2);
        }

        public static SpecialTile CreatePlatform(Point pos1, Point pos2)
        {
            Point tpos;
            // Swaps the ends so pos1 is always the left one.
            if (pos1.X > pos2.X)
            {
                tpos = pos1;
                pos1 = pos2;
                pos2 = tpos;
            }
            SpecialTile st;

            if (gamemode != GameMode.Mission)
            {
                // Outside Mission mode, both ends are shifted right by ten play widths and then
                // stepped back one width at a time until pos1 is no longer past playwidth. For
                // example, with playwidth 1000, X values -50 and 100 end at 950 and 1100, so the
                // platform crosses the wrap edge.
                pos1.X += playwidth * 10;
                pos2.X += playwidth * 10;
                while (pos1.X > playwidth && pos2.X > playwidth)
                {
                    pos1.X -= playwidth;
                    pos2.X -= playwidth;
                }

                st = new SpecialTile(4, pos1, pos2, Rectangle.Empty);
                specialobjects.Add(st);

            }
            else
            {
                st = new SpecialTile(4, pos1, pos2, Rectangle.Empty);
                specialobjects.Add(st);
            }
            return st;
        }
    }
}
