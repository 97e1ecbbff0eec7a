/*
 * Runs the level editor's per-frame handling for placing, removing and adjusting special tiles:
 * rectangular metal blocks and portals, two-point barriers, platforms and spikes. The methods
 * share the input state, the cursor positions editpos and editpos2, the horizontal offset camera
 * and the specialobjects list. Block, portal, barrier and platform placement keep the first
 * click's point in editterrainpolygon until a second click completes the shape. Each change
 * snapshots specialobjects with CloneSpecialTiles before it happens and passes that to
 * UpdateUndoList. Spike strokes keep one snapshot in continuousplacelist across frames, and a
 * short right click that did nothing else opens RightClickMenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Main : Game
    {
        /// <summary>
        /// Handles both metal blocks and portals, chosen by featuretype. While metalblocklocking
        /// holds a selected tile, the frame is spent editing it: choosing an enemy as its key, or
        /// turning a dial that sets its number. Otherwise the frame handles drawing new rectangles,
        /// removal and selection. Because metalblocklocking is a field, the mode carries over
        /// between frames.
        /// </summary>
        void MetalBlockPlaceLogic(int featuretype)
        {
            // A held Select does not count; only the frame of the press triggers an action.
            bool activate = input.Select() == input.push;
            // Set to false by any branch that uses the back or right-click input. The short right
            // click at the end then opens the menu only when nothing else consumed it.
            bool nonretarget = true;
            if (metalblocklocking != null)
            {
                // The snapshot is taken before the key or dial changes in this frame. Every exit
                // path below records it, so one undo restores the tile as it was before the edit.
                var undoobjects = CloneSpecialTiles(specialobjects);
                bool cancel = false;

                // A type 5 tile whose platformtype is above zero enters dial mode. Circular mouse
                // motion around the tile's center steps platformtype up or down.
                if (metalblocklocking.type == 5 && (int)(metalblocklocking.platformtype) > 0)
                {
                    Vector2 pos1 = new Vector2(input.MouseX(), input.MouseY());
                    Vector2 pos2 = new Vector2(input.MouseX(), input.MouseY()) - input.mousemove;
                    // The tile rect is in level coordinates, and the cursor is in screen
                    // coordinates. camera is added to X and cameray is subtracted from Y so both
                    // points use the same coordinates.
                    Vector2 center = new Vector2(metalblocklocking.rect.Center.X + camera, metalblocklocking.rect.Center.Y - cameray);
                    // The angle is measured as the cursor's angle now minus its angle one
                    // mousemove ago. WrapAngle keeps the difference within ±π, so crossing the
                    // angle seam does not add an almost full turn.
                    float change = MathHelper.WrapAngle(AngleTo(center, pos1) - AngleTo(center, pos2));
                    // rolldown is the fractional progress toward the next number. One radian of
                    // turning equals one step.
                    metalblocklocking.rolldown += change;
                    // Going below 0 borrows a whole step. For example, platformtype 3 with
                    // rolldown -0.2 becomes platformtype 2 with rolldown 0.8. At platformtype 1,
                    // rolldown is pinned to 0 instead.
                    if (metalblocklocking.rolldown < 0)
                    {
                        if ((int)(metalblocklocking.platformtype) > 1)
                        {
                            metalblocklocking.rolldown += 1f;
                            metalblocklocking.platformtype -= 1;
                        }
                        else
                            metalblocklocking.rolldown = 0f;
                    }
                    // This mirrors the case above with an upper bound of 10. For example, 4 with
                    // 1.3 becomes 5 with 0.3, and at 10 rolldown is held at 1. Only one step is
                    // taken per frame, however far the mouse moved.
                    if (metalblocklocking.rolldown > 1f)
                    {
                        if ((int)(metalblocklocking.platformtype) < 10)
                        {
                            metalblocklocking.rolldown -= 1f;
                            metalblocklocking.platformtype += 1;
                        }
                        else
                            metalblocklocking.rolldown = 1f;
                    }

                    // The dial ends when LeftClick returns 0 or the mouse becomes inactive. It
                    // uses the shared exit at the bottom, which also clears lockenemyqueue and
                    // records the undo entry.
                    if (input.LeftClick(this) == 0 || !input.mouseactive)
                        cancel = true;
                }
                else
                {
                    // While waiting for a key, a metal block pulses animation3 between 0.2 and 0.8
                    // over a 15-frame cycle. At totalframes % 15 of 0 the value is 0.5.
                    if (metalblocklocking.type == SpecialTile.metalblock)
                        metalblocklocking.animation3 = 0.5f + 0.3f * (float)Math.Sin(Math.PI * 2d * (totalframes % 15) / 15d);
                    // The key is picked either with the Select press or, with an active mouse,
                    // when LeftClick returns 0.
                    if (activate || (input.LeftClick(this) == 0 && input.mouseactive))
                    {
                        // A negative result means there is no enemy to pick.
                        int possiblelock = GetClosestEnemyToCursor();
                        if (possiblelock >= 0)
                        {
                            // These two Dayelo variants are refused as keys. The refusal cancels
                            // the whole selection, not just this pick.
                            if (enemyqueue[possiblelock].enemy.GetType() == typeof(DayeloSplit) && enemyqueue[possiblelock].subtype == 1)
                            {
                                ErrorMessage("A 1-arm Dayelo can't be a key!");
                                cancel = true;
                            }
                            else if (enemyqueue[possiblelock].enemy.GetType() == typeof(DayeloTransform))
                            {
                                ErrorMessage("A 7-arm Dayelo can't be a key!");
                                cancel = true;
                            }
                            else
                            {
                                // The tile's animations are reset and the enemy's queue entry is
                                // stored as the key. The selection is then dropped, portal status
                                // is recomputed for the queue, and the undo snapshot from the
                                // start of this frame is recorded.
                                metalblocklocking.animation3 = 0f;
                                metalblocklocking.animation1 = 0f;
                                metalblocklocking.lockenemyqueue = enemyqueue[possiblelock];
                                metalblocklocking = null;
                                SetEnemyQueuePortalStatus();
                                UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);
                            }
                        }
                        else if (input.mouseactive)
                        {
                            // With a mouse, clicking where there is no enemy abandons the
                            // selection. A controller Select with no enemy found does nothing and
                            // keeps waiting.
                            cancel = true;
                        }
                    }
                }
                // Back or a cancel removes any key, clears the pulse and the selection, and
                // records the undo entry.
                if (input.Back() == input.push || cancel)
                {
                    metalblocklocking.lockenemyqueue = null;
                    metalblocklocking.animation3 = 0f;
                    metalblocklocking = null;
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);
                }
            }
            else
            {
                // Despite its name, this flag holds a left-click press. It becomes the placement
                // trigger unless the click lands on an existing tile.
                bool rightclicked = false;
                if (input.LeftClick(this) == input.push)
                    rightclicked = true;
                if (input.mouseactive)
                {
                    // Selection by clicking only works when no first corner is pending. The scan
                    // runs from the end to index 0, so if tiles overlap, the lowest-index saved
                    // tile of this feature type under the cursor is selected. Clearing the flag
                    // stops a new rectangle from starting at the same time.
                    if (rightclicked && editterrainpolygon.Count == 0)
                    {
                        for (int i = specialobjects.Count() - 1; i >= 0; i--)
                        {
                            if (specialobjects[i].type == featuretype && specialobjects[i].save && specialobjects[i].rect.Contains((int)editpos.X - camera, (int)editpos.Y))
                            {
                                metalblocklocking = specialobjects[i];
                                // A numbered portal starts its dial halfway through a step. A
                                // small turn in either direction then does not change the number
                                // at once.
                                if (specialobjects[i].type == SpecialTile.portal && (int)(specialobjects[i].platformtype) > 0)
                                    specialobjects[i].rolldown = 0.5f;
                                rightclicked = false;
                            }
                        }
                    }
                }

                // Each loop moves the cursor one unit at a time until it lies inside the play
                // area's side, top and bottom margins.
                if (activate || rightclicked)
                {
                    while (editpos2.X - camera < Main.screensidesthreshold) editpos2.X += 1;
                    while (editpos2.X - camera > Main.playwidth - Main.screensidesthreshold) editpos2.X -= 1;
                    while (editpos2.Y < Main.screentopthreshold + 1) editpos2.Y += 1;
                    while (editpos2.Y > Main.playheight - Main.screenbottomthreshold) editpos2.Y -= 1;

                    // Four particles fly out diagonally, at 45, 135, 225 and 315 degrees, as click
                    // feedback.
                    for (int i = 0; i < 4; i += 1)
                        new Particle(editpos2, AngleToVector(MathHelper.ToRadians(45 + 90 * (float)i)) * 3f,
                            2, 2f, 0f, Color.White, Color.White, 0f, 15, Vector2.One, Vector2.One, MathHelper.ToRadians(45f));

                    // The minimum side length is SpecialTile.minmetalsize for blocks and 64 for
                    // portals. Both the width and the height must reach it.
                    int minsize;
                    if (featuretype == SpecialTile.metalblock)
                        minsize = SpecialTile.minmetalsize;
                    else
                        minsize = 2 * 32;

                    // The first click stores a corner in level coordinates by subtracting camera.
                    // A second click that is too small shows an error and keeps the first corner
                    // for another try.
                    if (editterrainpolygon.Count == 0)
                        editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                    else if (Math.Abs(editpos2.X - camera - editterrainpolygon[0].X) < minsize || Math.Abs(editpos2.Y - editterrainpolygon[0].Y) < minsize)
                        ErrorMessage(featuretype == SpecialTile.metalblock?"Block too small!":"Portal too small!");
                    else
                    {
                        // The corners are put in order so that x ≤ x2 and y ≤ y2, whichever
                        // direction the user dragged.
                        int x = (int)editterrainpolygon[0].X;
                        int y = (int)editterrainpolygon[0].Y;
                        int x2 = (int)editpos2.X - camera;
                        int y2 = (int)editpos2.Y;
                        int tempswap;
                        if (x > x2)
                        {
                            tempswap = x;
                            x = x2;
                            x2 = tempswap;
                        }
                        if (y > y2)
                        {
                            tempswap = y;
                            y = y2;
                            y2 = tempswap;
                        }

                        // This searches for insets m1 from the left, m2 from the right, m3 from
                        // the top and m4 from the bottom, each from 0 to 19, so that the rectangle
                        // stops touching any existing metal block or portal. m4 varies fastest, so
                        // the bottom edge is trimmed first. For example, a rectangle whose bottom
                        // edge overlaps a block by 5 units succeeds at m4 = 5 with the other
                        // insets at 0. The size check above came before this trimming, so the
                        // trimmed result can end up below minsize.
                        int maxmoves = 20;
                        bool success = false;
                        for (int m1 = 0; m1 < maxmoves; m1 += 1)
                        {
                            for (int m2 = 0; m2 < maxmoves; m2 += 1)
                            {
                                for (int m3 = 0; m3 < maxmoves; m3 += 1)
                                {
                                    for (int m4 = 0; m4 < maxmoves; m4 += 1)
                                    {
                                        success = true;
                                        for (int q = specialobjects.Count() - 1; q >= 0; q -= 1)
                                        {
                                            if (specialobjects[q].type == SpecialTile.metalblock || specialobjects[q].type == SpecialTile.portal)
                                                if (specialobjects[q].rect.Intersects(new Rectangle(x + m1, y + m3, x2 - x - m1 - m2, y2 - y - m4 - m3)))
                                                    success = false;
                                        }
                                        if (success)
                                        {
                                            x += m1;
                                            y += m3;
                                            x2 -= m2;
                                            y2 -= m4;
                                            // The goto leaves all four loops at the first fit. If
                                            // no combination fits, the loops end with success
                                            // false and the code reaches the label as well.
                                            goto newpossibleresize;
                                        }
                                    }
                                }
                            }
                        }

                    // Each side is then grown by up to 9 units to close a small gap to a neighbor.
                    // The edge stops one step before the first overlap, and a side with no
                    // neighbor in reach stays where it is. For example, a block 4 units to the
                    // right first overlaps at i = 5, so x2 grows by 4 and the edges meet.
                    newpossibleresize:

                        int maxextend = 10;

                        bool failed = false;
                        for (int i = 1; i < maxextend; i += 1)
                        {
                            for (int q = specialobjects.Count() - 1; q >= 0; q -= 1)
                            {
                                if (!failed)
                                {
                                    if (specialobjects[q].type == SpecialTile.metalblock || specialobjects[q].type == SpecialTile.portal)
                                    {
                                        if (specialobjects[q].rect.Intersects(new Rectangle(x, y, x2 - x + i, y2 - y)))
                                        {
                                            failed = true;
                                            x2 += i - 1;
                                        }
                                    }
                                }
                            }
                        }
                        // This repeats the same reach for the bottom edge. failed is reset so that
                        // each side is checked on its own.
                        failed = false;
                        for (int i = 1; i < maxextend; i += 1)
                        {
                            for (int q = specialobjects.Count() - 1; q >= 0; q -= 1)
                            {
                                if (!failed)
                                {
                                    if (specialobjects[q].type == SpecialTile.metalblock || specialobjects[q].type == SpecialTile.portal)
                                    {
                                        if (specialobjects[q].rect.Intersects(new Rectangle(x, y, x2 - x, y2 - y + i)))
                                        {
                                            failed = true;
                                            y2 += i - 1;
                                        }
                                    }
                                }
                            }
                        }
                        // For the left edge, the rectangle is widened leftward, so x moves down by
                        // the gap size.
                        failed = false;
                        for (int i = 1; i < maxextend; i += 1)
                        {
                            for (int q = specialobjects.Count() - 1; q >= 0; q -= 1)
                            {
                                if (!failed)
                                {
                                    if (specialobjects[q].type == SpecialTile.metalblock || specialobjects[q].type == SpecialTile.portal)
                                    {
                                        if (specialobjects[q].rect.Intersects(new Rectangle(x - i, y, x2 - x + i, y2 - y)))
                                        {
                                            failed = true;
                                            x -= i - 1;
                                        }
                                    }
                                }
                            }
                        }
                        // For the top edge, y moves up by the gap size in the same way.
                        failed = false;
                        for (int i = 1; i < maxextend; i += 1)
                        {
                            for (int q = specialobjects.Count() - 1; q >= 0; q -= 1)
                            {
                                if (!failed)
                                {
                                    if (specialobjects[q].type == SpecialTile.metalblock || specialobjects[q].type == SpecialTile.portal)
                                    {
                                        if (specialobjects[q].rect.Intersects(new Rectangle(x, y - i, x2 - x, y2 - y + i)))
                                        {
                                            failed = true;
                                            y -= i - 1;
                                        }
                                    }
                                }
                            }
                        }

                        // These extension passes also run when no trimmed fit was found, but their
                        // result is thrown away here.
                        if (!success)
                            ErrorMessage("Cannot overlap another metal block or portal!");
                        else
                        {
                            // For metal blocks, every point in the rectangle plus a margin of 2 on
                            // each side is queued for a terrain redraw in the terrainmapupdates
                            // bucket for u / screenwidth. Only points inside the exact rectangle
                            // save their old terrainmap value for undo. Columns at or past
                            // playwidth are skipped.
                            List<Vector2> tiles = new List<Vector2>();
                            List<Vector3> oldterrain = new List<Vector3>();
                            if (featuretype == SpecialTile.metalblock)
                            {
                                for (int u = x - 2; u < x2 + 2 + 1; u += 1)
                                {
                                    for (int v = y - 2; v < y2 + 2 + 1; v += 1)
                                    {
                                        if (u < playwidth)
                                        {
                                            terrainmapupdates[u / Main.screenwidth].Add(new Vector2(u, v));
                                            tiles.Add(new Vector2(u, v));

                                            if (u >= x && v >= y && u < x2 && v < y2)
                                                oldterrain.Add(new Vector3(u, v, terrainmap[u, v]));
                                        }
                                    }
                                }
                            }

                            // A fresh snapshot is taken here because the one from the selection
                            // branch does not exist on this path.
                            var undotiles = CloneSpecialTiles(specialobjects);
                            // CreateMetalGround or CreatePortal
                            if (featuretype == SpecialTile.metalblock)
                            {
                                SpecialTile metalblock = CreateMetalGround(new Rectangle(x, y, x2 - x, y2 - y), true);
                                // featuresubtype 1 makes the block with crystalid 5.
                                if (featuresubtype == 1)
                                    metalblock.crystalid = 5;
                            }
                            else
                            {
                                SpecialTile portal = CreatePortal(new Rectangle(x, y, x2 - x, y2 - y), null);
                                // For portals, featuresubtype works as two flags. Odd values make
                                // a numbered portal starting at 1, and values 2 and 3 make it
                                // hardmodeonly. For example, 3 gives a numbered portal that is
                                // hardmodeonly.
                                if (featuresubtype % 2 == 1)
                                    portal.platformtype = 1;
                                if (featuresubtype / 2 == 1)
                                    portal.hardmodeonly = true;
                            }

                            // The terrain values and touched tiles go into the same undo entry as
                            // the object snapshot, so one undo removes the tile and restores the
                            // ground.
                            UpdateUndoList(1, oldterrain, tiles, createland, undotiles);
                            UpdateTerrainGraphics();

                            editterrainpolygon.Clear();
                            modified = true;
                        }
                    }
                }

                // Back or a short right click first drops a pending first corner. If no corner is
                // pending, it deletes every tile of this feature type under the cursor, with no
                // check on save. The backward loop keeps the indices still to be visited valid
                // after a removal, and each removal records its own undo entry.
                if (input.BackSpecific() == input.push || input.RightClickShort(this))
                {
                    if (editterrainpolygon.Count() > 0)
                    {
                        editterrainpolygon.Clear();
                        nonretarget = false;
                    }
                    else
                    {
                        for (int i = specialobjects.Count() - 1; i >= 0; i--)
                        {
                            if (specialobjects[i].type == featuretype && specialobjects[i].rect.Contains((int)editpos.X - camera, (int)editpos.Y))
                            {
                                nonretarget = false;
                                var undoobjects = CloneSpecialTiles(specialobjects);
                                if (featuretype == SpecialTile.metalblock)
                                {
                                    RemoveMetalGround(i);
                                }
                                else
                                {
                                    RemovePortal(i);
                                }
                                UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);
                                UpdateTerrainGraphics();
                                modified = true;
                            }
                        }
                    }
                }

                // Grab also drops a pending corner first. Otherwise it acts on the tile under the
                // cursor, as long as that tile's save flag is set.
                if (input.Grab() == input.push)
                {
                    if (editterrainpolygon.Count() > 0)
                    {
                        editterrainpolygon.Clear();
                        nonretarget = false;
                    }
                    else
                    {
                        for (int i = specialobjects.Count() - 1; i >= 0; i--)
                        {
                            if (specialobjects[i].type == featuretype && specialobjects[i].save && specialobjects[i].rect.Contains((int)editpos.X - camera, (int)editpos.Y))
                            {
                                if (featuretype == SpecialTile.portal)
                                {
                                    // == and != have the same precedence and group from the left.
                                    // The test therefore passes only when an even featuresubtype
                                    // meets an unnumbered portal, or an odd one meets a numbered
                                    // portal.
                                    if (featuresubtype % 2 != 1 == (specialobjects[i].platformtype == 0))
                                    {
                                        // With a numbered tool on a numbered portal, the number
                                        // steps through 1 to 10 and wraps from 10 back to 1. The
                                        // beep's pitch runs from 0 at 1 up to 1 at 10. This change
                                        // records no undo entry.
                                        if (featuresubtype % 2 == 1)
                                        {
                                            specialobjects[i].platformtype += 1;
                                            if ((int)(specialobjects[i].platformtype) > 10)
                                                specialobjects[i].platformtype = 1;
                                            Sound.Play("beep", 1f, MathHelper.Lerp(0f, 1f, ((int)(specialobjects[i].platformtype) - 1) / 9f));
                                            Sound.Play("beep", 1f, MathHelper.Lerp(0f, 1f, ((int)(specialobjects[i].platformtype) - 1) / 9f));
                                        }
                                        else
                                            metalblocklocking = specialobjects[i];
                                    }
                                }
                                else
                                    metalblocklocking = specialobjects[i];
                            }
                        }
                        // The selection entered dial or key mode only if this frame set
                        // metalblocklocking. When it did, its old key is removed and portal status
                        // is recomputed, so the user can pick a new key.
                        if (metalblocklocking != null)
                        {
                            metalblocklocking.lockenemyqueue = null;
                            SetEnemyQueuePortalStatus();
                        }
                    }
                }
            }

            // An unused short right click also drops any selection before opening the menu.
            if (nonretarget && input.RightClickShort(this))
            {
                metalblocklocking = null;
                RightClickMenu();
            }
        }
        /// <summary>
        /// A barrier is a segment between two clicks. The second click must be at least 32 units
        /// from the first, checked by comparing squared distances to 1024.
        /// </summary>
        void BarrierPlaceLogic()
        {
            bool activate = input.Select() == input.push || input.LeftClick(this) == input.push;
            if (activate)
            {
                for (int i = 0; i < 4; i += 1)
                    new Particle(editpos2, AngleToVector(MathHelper.ToRadians(45 + 90 * (float)i)) * 3f,
                        2, 2f, 0f, Color.White, Color.White, 0f, 15, Vector2.One, Vector2.One, MathHelper.ToRadians(45f));

                // Both endpoints are stored in level coordinates by subtracting camera. A point
                // that is too close is rejected and the first point is kept.
                if (editterrainpolygon.Count == 0)
                    editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                else if (DistanceSq(editterrainpolygon[0], editpos2 + new Vector2(-camera, 0)) < 32 * 32)
                    ErrorMessage("Barrier too small!");
                else
                {
                    var undotiles = CloneSpecialTiles(specialobjects);
                    CreateBarrier(editterrainpolygon[0], editpos2 + new Vector2(-camera, 0));
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undotiles);
                    UpdateTerrainGraphics();

                    editterrainpolygon.Clear();
                    modified = true;
                }
            }

            bool nonretarget = true;
            // Back or a short right click first drops a pending endpoint. Otherwise it removes the
            // one energy barrier with the smallest absolute SideOfLine value at the cursor, among
            // barriers for which WithinBarrierBounds holds. Values of 4000 or more never match.
            if (input.BackSpecific() == input.push || input.RightClickShort(this))
            {
                if (editterrainpolygon.Count() > 0)
                {
                    editterrainpolygon.Clear();
                    nonretarget = false;
                }
                else
                {
                    int toremove = -1;
                    float smallestdist = 4000f;
                    for (int i = specialobjects.Count() - 1; i >= 0; i -= 1)
                    {
                        var s = specialobjects[i];
                        if (s.type == SpecialTile.energybarrier)
                        {
                            Vector2 pos1 = new Vector2(s.pos1.X, s.pos1.Y);
                            Vector2 pos2 = new Vector2(s.pos2.X, s.pos2.Y);
                            float sol = Math.Abs(SideOfLine(pos1, pos2, editpos - new Vector2(camera, 0)));
                            if (sol < smallestdist && WithinBarrierBounds(pos1, pos2, editpos - new Vector2(camera, 0)))
                            {
                                smallestdist = sol;
                                toremove = i;
                            }
                        }
                    }
                    if (toremove >= 0)
                    {
                        nonretarget = false;
                        var undotiles = CloneSpecialTiles(specialobjects);
                        RemoveSpecialTile(toremove);
                        UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undotiles);
                        UpdateTerrainGraphics();
                        modified = true;
                    }
                }
            }

            // The menu opens only when neither a pending point nor a barrier took the right click.
            if (nonretarget && input.RightClickShort(this))
            {
                RightClickMenu();
            }
        }

        /// <summary>
        /// A platform is a segment between two clicks, with optional conveyor or vine variants.
        /// Grab edits a platform's variant in place, and Back or a right click breaks it.
        /// </summary>
        void PlatformPlaceLogic()
        {
            bool activate = input.Select() == input.push || input.LeftClick(this) == input.push;

            // While the first endpoint is pending, the cursor's Y is clamped so the slope stays
            // within 1.5. For example, 100 units of horizontal span allows Y to be up to 150 units
            // above or below the first point. The clamp changes editpos2 itself.
            if (editterrainpolygon.Count > 0)
            {
                float length = Math.Abs(editpos2.X - camera - editterrainpolygon[0].X);
                editpos2.Y = MathHelper.Clamp(editpos2.Y, editterrainpolygon[0].Y - length * 1.5f, editterrainpolygon[0].Y + length * 1.5f);
            }

            if (activate)
            {
                for (int i = 0; i < 4; i += 1)
                    new Particle(editpos2, AngleToVector(MathHelper.ToRadians(45 + 90 * (float)i)) * 3f,
                        2, 2f, 0f, Color.White, Color.White, 0f, 15, Vector2.One, Vector2.One, MathHelper.ToRadians(45f));

                // Only the horizontal span is checked. It must be at least 32 units.
                if (editterrainpolygon.Count == 0)
                    editterrainpolygon.Add(editpos2 + new Vector2(-camera, 0));
                else if (Math.Abs(editterrainpolygon[0].X - (editpos2.X - camera)) < 32)
                    ErrorMessage("Platform too small!");
                else
                {
                    var undotiles = CloneSpecialTiles(specialobjects);
                    SpecialTile sp = CreatePlatform(editterrainpolygon[0], editpos2 + new Vector2(-camera, 0));
                    // featuresubtype 1 makes a conveyor with speed 1 and direction 1.
                    if (featuresubtype == 1)
                    {
                        sp.conveyorspeed = 1f;
                        sp.conveyordirection = 1;
                    }
                    // featuresubtype 2 makes a vine platform of type 1. Its burn center is the
                    // midpoint of the ends, and its burn time is minus half the width. For
                    // example, ends at X 100 and 300 give a center of 200 and a time of -100.
                    if (featuresubtype == 2)
                    {
                        sp.platformtype = 1;
                        sp.vineburncenter = (sp.pos1.X + sp.pos2.X) / 2;
                        sp.vineburntime = ((sp.pos2.X - sp.pos1.X) / 2) * (-1);
                    }
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undotiles);
                    UpdateTerrainGraphics();

                    editterrainpolygon.Clear();
                    modified = true;
                }
            }

            bool nonretarget = true;
            // The platform chosen is the nearest one by squared distance from the cursor to its
            // surface at the cursor's X, from GetPlatformHeight. It must be under 4000 and pass
            // WithinBarrierBounds. Platforms with a positive vineburntime are skipped, and that
            // includes ones already broken below.
            if (input.BackSpecific() == input.push || input.RightClickShort(this) || input.Grab() == input.push)
            {
                if (editterrainpolygon.Count() > 0)
                {
                    editterrainpolygon.Clear();
                    nonretarget = false;
                }
                else
                {
                    int toremove = -1;
                    float smallestdist = 4000f;
                    for (int i = specialobjects.Count() - 1; i >= 0; i -= 1)
                    {
                        var s = specialobjects[i];
                        if (s.type == SpecialTile.platform && s.vineburntime <= 0)
                        {
                            Vector2 pos1 = new Vector2(s.pos1.X, s.pos1.Y);
                            Vector2 pos2 = new Vector2(s.pos2.X, s.pos2.Y);
                            float onx = editpos.X - camera;
                            float ony = s.GetPlatformHeight(onx);
                            float d = DistanceSq(editpos - new Vector2(camera, 0), new Vector2(onx, ony));
                            if (d < smallestdist && WithinBarrierBounds(pos1, pos2, editpos - new Vector2(camera, 0)))
                            {
                                smallestdist = d;
                                toremove = i;
                            }
                        }
                    }
                    if (toremove >= 0)
                    {
                        nonretarget = false;
                        // With Grab, the platform is edited instead of removed. A conveyor
                        // (platformtype 0 with a nonzero direction) cycles its direction through
                        // 1, -1, 3, -3 and back to 1, and a value not in that list restarts at 1.
                        // For example, -3 at index 3 moves to (3 + 1) % 4 = 0, which is 1. Speed
                        // is reset to 1.
                        if (input.Grab() == input.push)
                        {
                            if (featuresubtype == 1 && specialobjects[toremove].platformtype == 0 && specialobjects[toremove].conveyordirection != 0)
                            {
                                int[] positions = { 1, -1, 3, -3 };
                                int p = 0;
                                while (p < positions.Length && positions[p] != specialobjects[toremove].conveyordirection) p += 1;
                                if (p == positions.Length)
                                    p = 0;
                                else
                                    p = (p + 1) % positions.Length;
                                var undoobjects = CloneSpecialTiles(specialobjects);
                                UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);
                                specialobjects[toremove].conveyordirection = positions[p];
                                specialobjects[toremove].conveyorspeed = 1;
                            }
                            // A vine platform cycles its type 1 → 2 → 3 → 1, and the help message
                            // describing the new type is shown. placehelpmessagetime is set to
                            // -180.
                            if (featuresubtype == 2 && (specialobjects[toremove].platformtype == 1 || specialobjects[toremove].platformtype == 2 || specialobjects[toremove].platformtype == 3))
                            {
                                var undoobjects = CloneSpecialTiles(specialobjects);
                                UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);
                                byte newtype = (byte)(specialobjects[toremove].platformtype + 1);
                                if (newtype == 4)
                                    newtype = 1;
                                specialobjects[toremove].platformtype = newtype;
                                if (newtype == 1)
                                    placehelpmessage = "Standard: Can be broken by kicks or fire";
                                if (newtype == 2)
                                    placehelpmessage = "Thick: Can be broken only by fire";
                                if (newtype == 3)
                                    placehelpmessage = "Brittle: Can be broken by kicks or fire, and never regenerates";
                                placehelpmessagetime = -180;
                            }
                        }
                        else
                        {
                            // Instead of vanishing, the platform is taken out and the same object
                            // is appended again, marked broken. Vine types start burning from the
                            // cursor's X with vineburntime 1, which also keeps them from being
                            // picked again. Other platforms get animation4 set to 1. The undo
                            // snapshot from before the removal restores the unbroken platform.
                            var undoobjects = CloneSpecialTiles(specialobjects);
                            SpecialTile temp = specialobjects[toremove];
                            RemoveSpecialTile(toremove);
                            UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, undoobjects);

                            specialobjects.Add(temp);
                            if (temp.platformtype == 1 || temp.platformtype == 2 || temp.platformtype == 3)
                            {
                                temp.vineburntime = 1;
                                temp.vineburncenter = (int)editpos.X - camera;
                                temp.broken = true;
                            }
                            else
                            {
                                temp.broken = true;
                                temp.animation4 = 1f;
                            }
                            UpdateTerrainGraphics();
                            modified = true;
                        }
                    }
                }
            }

            if (nonretarget && input.RightClickShort(this))
            {
                RightClickMenu();
            }
        }
        /// <summary>
        /// Spikes are painted and erased continuously while a button is held. placingspikes and
        /// removingspikes carry a stroke across frames. continuousplacelist holds the single
        /// snapshot from the stroke's start, which is recorded when the button is released.
        /// </summary>
        void SpikePlaceLogic()
        {
            bool activate = input.Select() == input.push || input.LeftClick(this) == input.push;
            bool hold = input.Select() == input.hold || input.LeftClick(this) == input.hold;

            // The search reaches out to 50 units from the cursor, and new spikes must be at least
            // 15 units from any existing spike.
            int max_hexagon_distance = 50;
            int spike_placement_distance = 15;

            if (activate || placingspikes)
            {
                Vector2 pos = editpos2 + new Vector2(-camera, 0);
                // A spike is placed only when TerrainCheck fails at the cursor. The search then
                // steps through 8 directions at 45° apart, moving one unit further out after each
                // full round, and stops at the first point that passes. The first round has radius
                // 0, so it checks the cursor point itself.
                if (!TerrainCheck(pos))
                {
                    Vector2 pos2 = pos;
                    int placedistance = 0;
                    int octrad = 0;
                    while (!TerrainCheck(pos) && placedistance < max_hexagon_distance)
                    {
                        pos = pos2 + AngleToVector(MathHelper.ToRadians(octrad * 45)) * placedistance;
                        octrad += 1;
                        if (octrad >= 8)
                        {
                            octrad = 0;
                            placedistance += 1;
                        }
                    }
                    // If nothing passes within range, the frame places nothing. Otherwise a spike
                    // closer than 15 units to an existing one, compared as squared distance 225,
                    // is also skipped, so holding still does not stack spikes.
                    if (placedistance < max_hexagon_distance)
                    {
                        int q = 0;
                        bool collided = false;
                        while (q < specialobjects.Count() && !collided)
                        {
                            if (specialobjects[q].type == SpecialTile.spike)
                            {
                                if (DistanceSq(pos, new Vector2(specialobjects[q].pos1.X, specialobjects[q].pos1.Y)) < spike_placement_distance * spike_placement_distance)
                                    collided = true;
                            }
                            q += 1;
                        }
                        if (!collided)
                        {
                            // Only the first spike of a stroke takes the snapshot, so the whole
                            // stroke becomes one undo step.
                            if (!placingspikes && continuousplacelist == null)
                                continuousplacelist = CloneSpecialTiles(specialobjects);
                            CreateSpike(pos);
                            CreateEffect(pos);
                            placingspikes = true;
                        }
                    }
                }
            }

            // Releasing ends a placing stroke and records its undo entry. Only then does the erase
            // logic run.
            if (!hold && !activate)
            {
                if (placingspikes)
                {
                    UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, continuousplacelist);
                    continuousplacelist = null;
                }
                placingspikes = false;
                // hold is reused here to mean holding Back or a long right click.
                hold = input.Back() == input.hold || input.RightClickLong(this);
                bool nonretarget = true;
                // Each frame breaks at most one unbroken spike: the one nearest to editpos2 within
                // 50 units. Once a removal stroke has begun, the first frame after release still
                // erases once before the stroke is committed below.
                if (hold || removingspikes)
                {
                    float maxdist = 50f * 50;
                    int foundspike = -1;
                    for (int i = 0; i < specialobjects.Count(); i += 1)
                    {
                        var s = specialobjects[i];
                        if ((s.type == SpecialTile.spike) && !s.broken)
                        {
                            Vector2 pos = new Vector2(s.pos1.X, s.pos1.Y);
                            if (DistanceSq(pos, new Vector2(editpos2.X - camera, editpos2.Y)) < maxdist)
                            {
                                maxdist = DistanceSq(pos, new Vector2(editpos2.X - camera, editpos2.Y));
                                foundspike = i;
                            }
                        }
                    }
                    if (foundspike >= 0)
                    {
                        if (!removingspikes && continuousplacelist == null)
                            continuousplacelist = CloneSpecialTiles(specialobjects);
                        BreakSpike(specialobjects[foundspike]);
                        removingspikes = true;
                    }
                    // An erase frame uses the right click, so it does not also open the menu.
                    nonretarget = false;
                }
                // Releasing the erase input records the stroke's snapshot as one undo entry.
                if (!hold)
                {
                    if (removingspikes && continuousplacelist != null)
                    {
                        UpdateUndoList(1, new List<Vector3>(), new List<Vector2>(), createland, continuousplacelist);
                        continuousplacelist = null;
                    }
                    removingspikes = false;
                }
                // The menu can only open when neither placing nor erasing is in progress.
                if (nonretarget && input.RightClickShort(this))
                {
                    RightClickMenu();
                }
            }
        }

        /// <summary>
        /// Breaks every unbroken spike strictly inside the radius around point. For example, with
        /// radius 40 a spike at distance 39 breaks and one at exactly 40 does not. It is static and
        /// works on the shared specialobjects list, iterating from the end.
        /// </summary>
        static public void BreakSpikesInRadius(Point point, float radius)
        {
            for (int i = specialobjects.Count() - 1; i >= 0; i -= 1)
            {
                var s = specialobjects[i];
                if (s.type == SpecialTile.spike && !s.broken)
                {
                    Vector2 pos = new Vector2(s.pos1.X, s.pos1.Y);
                    if (DistanceSq(pos, new Vector2(point.X, point.Y)) < radius * radius)
                        BreakSpike(s);
                }
            }
        }
    }
}
