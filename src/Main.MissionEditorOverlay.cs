/*
 * Draws the mission editor's overlay each frame, or, outside edit mode, the in-play enemy arrows
 * and timer. In edit mode the order of calls sets the layering: first the grid and the queued
 * enemies with their labels, then the status bar and control hints, then the pause box, popups and
 * messages, then the cursor, and last the outline being drawn. The caller must pass in a sprite
 * batch that has already begun. Many steps end that batch so helpers or effects can draw, then
 * begin it again, and the batch is always left begun on return. The transform matrix in use on
 * return depends on which path ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Called once per frame while the caller's sprite batch is open. It reads editor state
        /// through both instance and static fields, and writes only a few of them: queued enemy
        /// positions, each enemy's shadowmetal flag, the selected enemy's spawning flag, and
        /// hardmode for a moment.
        /// </summary>
        public void MissionDraw()
        {
            // These locals are declared up front and shared across branches; parts in particular
            // is rebuilt several times to hold the pieces of different hint strings.
            int gridX;
            int gridStart;
            int gridY;
            int spawnIndex;
            int closestIndex;
            int weapongraphicrect;
            string name;
            string subName;
            string statusName;
            bool isStackTop;
            int boxWidth;
            int boxHeight;
            int boxOffset;
            int saveBoxWidth;
            int ammo;
            int enemyCount;
            int targetCount;
            List<string> errorLines;
            int lineIndex;
            int menuHintSize;
            int errorWidth;
            List<Vector2> outline;
            int pointIndex;
            Vector2 cursorPos;
            float angle;
            int closeIndex;
            Vector2 nextPoint;
            float closeAngle;
            string actionText;
            string selectPrefix;
            string backPrefix;
            string menuText;
            object[] parts;
            string[] featureNames;
            int saveBoxHeight;
            Vector2 closeNext;
            // Edit mode draws the whole editor overlay. Otherwise only the play-time arrows and
            // timer are drawn, and only under the conditions of the else-if below.
            if (Main.editmode)
            {
                // Level resizing replaces the whole overlay. The resize view is drawn, the batch
                // is ended so the cursor trail and cursor can draw in their own batch, and the
                // batch is reopened with no matrix before the early return.
                if (this.levelresizing)
                {
                    this.LevelResizingDraw();
                    this.spriteBatch.End();
                    if (Main.input.mouseactive)
                    {
                        this.DrawCursorTrails();
                        this.DrawCursor();
                    }
                    this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    return;
                }
                else if (this.waterlevelsetting)
                {
                    // Setting the water level reuses the same resize view and cursor handling, and
                    // also returns early.
                    this.LevelResizingDraw();
                    this.spriteBatch.End();
                    if (Main.input.mouseactive)
                    {
                        this.DrawCursorTrails();
                        this.DrawCursor();
                    }
                    this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    return;
                }
                else
                {
                    // The grid is on when gridsize is above zero, and gridsize picks the spacing
                    // from gridsizepixels. Menu pages 1, 13 and 14 hide it.
                    if (this.gridsize > 0 && Main.editpage != 1 && Main.editpage != 13 && Main.editpage != 14)
                    {
                        // Vertical lines start at Main.camera, which is where world X 0 lands on
                        // screen (positions throughout add camera to X). From there they step
                        // right by the grid spacing, so they stay fixed to the level as the camera
                        // scrolls.
                        for (gridX = Main.camera; gridX < Main.playwidth; gridX = gridX + this.gridsizepixels[this.gridsize])
                        {
                            if (gridX >= 0 || gridX <= Main.screenwidth)
                            {
                                // The one-pixel white texture is stretched to 1 by screenheight,
                                // and alpha 64 makes the line faint.
                                this.spriteBatch.Draw(Main.whitepixel, new Vector2((float)gridX, 0f), null, new Color(255, 255, 255, 64), 0f, Vector2.Zero, new Vector2(1f, (float)Main.screenheight), SpriteEffects.None, 0f);
                            }
                        }
                        // Horizontal lines are anchored on the line screenbottomthreshold above
                        // the bottom edge, stepped up to the first row at or above
                        // screentopthreshold. Example: screenheight 600, bottom threshold 100, top
                        // threshold 50 and spacing 32 give a start of 500, and fifteen
                        // subtractions bring it to 20.
                        gridStart = Main.screenheight - Main.screenbottomthreshold;
                        while (gridStart > Main.screentopthreshold)
                        {
                            gridStart = gridStart - this.gridsizepixels[this.gridsize];
                        }
                        // Subtracting cameray moves the anchored row into screen space. Lines are
                        // then drawn downward one spacing apart while below playheight.
                        gridY = -Main.cameray + gridStart;
                        while (gridY < Main.playheight)
                        {
                            if (gridY >= 0 || gridY <= Main.screenheight)
                            {
                                this.spriteBatch.Draw(Main.whitepixel, new Vector2(0f, (float)gridY), null, new Color(255, 255, 255, 64), 0f, Vector2.Zero, new Vector2((float)Main.screenwidth, 1f), SpriteEffects.None, 0f);
                            }
                            gridY = gridY + this.gridsizepixels[this.gridsize];
                        }
                    }
                    // Every queued enemy object gets its queue position before any drawing. The
                    // loop below reads the position of a different enemy (the one a Konthet
                    // protects), which may come later in the queue, so syncing all of them first
                    // keeps that read current.
                    foreach (Main.EnemyQueue queued in Main.enemyqueue)
                    {
                        queued.enemy.position = queued.position;
                    }
                    foreach (Main.EnemyQueue queued in Main.enemyqueue)
                    {
                        // A subtype-1 Konthet that protects another enemy gets a link drawn toward
                        // it. The start is its screen position (subtracting (-camera, cameray)
                        // adds camera to X and subtracts cameray from Y), and the vector is the
                        // protected enemy's position minus its own.
                        if (queued.enemy is Main.Konthet && queued.subtype == 1 && (queued.enemy as Main.Konthet).protecting != null)
                        {
                            (queued.enemy as Main.Konthet).DrawRadioThing(this.spriteBatch, queued.position - new Vector2((float)(-Main.camera), (float)Main.cameray), (queued.enemy as Main.Konthet).protecting.position - queued.position, 1f, 30, 5, 0);
                        }
                        // A Perbeg's bottom layer is drawn in this early pass, so it sits under
                        // every marker, body and label from the main enemy loop.
                        if (queued.enemy is Main.Perbeg)
                        {
                            (queued.enemy as Main.Perbeg).DrawInEditorBottomLayer(this.spriteBatch, this.enemytexture, this.shotgraphics, new Vector2(queued.position.X + (float)Main.camera, queued.position.Y - (float)Main.cameray), 1f);
                        }
                    }
                    // The batch is ended here, so DrawPlayerSpawn is always called with no batch
                    // open. It is reopened, without a matrix, once all spawns are drawn.
                    this.spriteBatch.End();
                    // With several spawns, index 0 is drawn blue and labelled "Normal", and every
                    // other index red and labelled "Hard" with the extra flag set. With
                    // IsOneSpawn, only index 0 is drawn, in white with no label. Example: two
                    // points and IsOneSpawn false gives a Normal marker and a Hard marker.
                    for (spawnIndex = 0; spawnIndex < (int)this.spawnpoints.Count<Vector2>(); spawnIndex++)
                    {
                        if (!this.IsOneSpawn())
                        {
                            if (spawnIndex != 0)
                            {
                                this.DrawPlayerSpawn(this.spriteBatch, this.spawnpoints[spawnIndex], new Color(1f, 0.3f, 0.3f), "Hard", true);
                            }
                            else
                            {
                                this.DrawPlayerSpawn(this.spriteBatch, this.spawnpoints[spawnIndex], new Color(0.3f, 0.4f, 1f), "Normal", false);
                            }
                        }
                        else if (spawnIndex == 0)
                        {
                            this.DrawPlayerSpawn(this.spriteBatch, this.spawnpoints[spawnIndex], Color.White, "", false);
                        }
                    }
                    this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    // The enemy nearest the cursor is looked up once per frame and used only by
                    // the Perbeg label filter below. A negative result means there is no such
                    // enemy, so it is never used as an index.
                    closestIndex = Main.GetClosestEnemyToCursor();
                    for (int index = 0; index < (int)Main.enemyqueue.Count<Main.EnemyQueue>(); index++)
                    {
                        Main.EnemyQueue item = Main.enemyqueue[index];
                        // Entries of type -1 are skipped, and so are entries whose screen X falls
                        // more than 64 pixels past either side edge. There is no vertical culling.
                        // Example: with screenwidth 800 and camera -1000, X 1850 gives 850 and is
                        // drawn, while X 1900 gives 900 and is culled.
                        if (item.type != -1 && (double)((float)Main.camera + item.position.X) > -64 && (double)((float)Main.camera + item.position.X) < (double)Main.screenwidth + 64)
                        {
                            // While the Perbeg scroll timer runs and the enemy nearest the cursor
                            // is a Perbeg, every other Perbeg hides its marker, aura and labels.
                            // Its body is still drawn at the DrawInEditorBase call below, which
                            // runs regardless.
                            bool showInfo = true;
                            if (Main.Perbeg.editorscrolltimer > 0 && closestIndex >= 0 && Main.enemyqueue[closestIndex].enemy is Main.Perbeg && Main.enemyqueue[closestIndex] != item && item.enemy is Main.Perbeg)
                            {
                                showInfo = false;
                            }
                            if (showInfo)
                            {
                                // A target that is also a key switches between the two marker
                                // styles every 40 frames: the true flag while frame % 80 is 0–39,
                                // and the plain target branch for 40–79. Key entries and entries
                                // with target above zero, but not IsTarget, always get the true
                                // flag.
                                if (item.IsTarget() && item.iskey && item.enemy.frame % 80 < 40)
                                {
                                    Main.DrawTarget(this.spriteBatch, item.enemy, new Vector2((float)Main.camera + item.position.X, item.position.Y - (float)Main.cameray), true);
                                }
                                else if (item.IsTarget())
                                {
                                    Main.DrawTarget(this.spriteBatch, item.enemy, new Vector2((float)Main.camera + item.position.X, item.position.Y - (float)Main.cameray), false);
                                }
                                else if (item.iskey)
                                {
                                    Main.DrawTarget(this.spriteBatch, item.enemy, new Vector2((float)Main.camera + item.position.X, item.position.Y - (float)Main.cameray), true);
                                }
                                else if (item.target > 0)
                                {
                                    Main.DrawTarget(this.spriteBatch, item.enemy, new Vector2((float)Main.camera + item.position.X, item.position.Y - (float)Main.cameray), true);
                                }
                                // Invincible entries get an aura behind their body. The enemy's
                                // shadowmetal flag is copied from IsInvincible here, only on the
                                // showInfo path, so its own drawing can match the queue setting.
                                if (item.IsInvincible())
                                {
                                    item.enemy.DrawAura(this.spriteBatch, Main.itemgraphic, item.position + new Vector2((float)Main.camera, (float)(-Main.cameray)));
                                }
                                item.enemy.shadowmetal = item.IsInvincible();
                            }
                            // DrawInEditorBase takes the two effects and manages its own drawing,
                            // so the batch is closed around it and reopened without a matrix. The
                            // body is drawn whether or not showInfo is set.
                            this.spriteBatch.End();
                            item.enemy.DrawInEditorBase(this.spriteBatch, this.enemytexture, this.shotgraphics, new Vector2((float)Main.camera + item.position.X, item.position.Y - (float)Main.cameray), Main.enemyEffectH, Main.invincEffectEnemy, 1f);
                            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                            if (showInfo)
                            {
                                // The icon ID starts as the entry's weapon. A value of 0 or above
                                // is replaced by the enemy's own weapondrop, and a negative value
                                // stays as it is. Example: weapon -1 stays -1 and still passes the
                                // -2 check; weapon -3 draws no icon.
                                weapongraphicrect = item.weapon;
                                if (weapongraphicrect >= 0)
                                {
                                    weapongraphicrect = item.enemy.weapondrop;
                                }
                                if (weapongraphicrect >= -2)
                                {
                                    // The icon is drawn three times at scale 0.15: two black
                                    // copies one pixel off diagonally each way form an outline,
                                    // then the white copy goes on top.
                                    this.spriteBatch.Draw(Main.itemgraphic, new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y + 1f + (float)item.enemy.editordropoffset - 10f - (float)Main.cameray), new Rectangle?(Main.GetPowerupRect(weapongraphicrect, true)), Color.Black, 0f, new Vector2(0f, (float)(item.enemy.editordropoffset - 10)), 0.15f, SpriteEffects.None, 0f);
                                    this.spriteBatch.Draw(Main.itemgraphic, new Vector2(item.position.X + (float)Main.camera - 1f, item.position.Y - 1f + (float)item.enemy.editordropoffset - 10f - (float)Main.cameray), new Rectangle?(Main.GetPowerupRect(weapongraphicrect, true)), Color.Black, 0f, new Vector2(0f, (float)(item.enemy.editordropoffset - 10)), 0.15f, SpriteEffects.None, 0f);
                                    this.spriteBatch.Draw(Main.itemgraphic, new Vector2(item.position.X + (float)Main.camera, item.position.Y + (float)item.enemy.editordropoffset - 10f - (float)Main.cameray), new Rectangle?(Main.GetPowerupRect(weapongraphicrect, true)), Color.White, 0f, new Vector2(0f, (float)(item.enemy.editordropoffset - 10)), 0.15f, SpriteEffects.None, 0f);
                                }
                                // The base name comes from the entry type. Versions 1 to 3 add a
                                // dash and Font.Greek of the version, and any other version adds
                                // nothing.
                                name = Main.EnemyNames[item.type];
                                if (item.enemy.version == 1)
                                {
                                    name = string.Concat(name, "-", Font.Greek(1));
                                }
                                if (item.enemy.version == 2)
                                {
                                    name = string.Concat(name, "-", Font.Greek(2));
                                }
                                if (item.enemy.version == 3)
                                {
                                    name = string.Concat(name, "-", Font.Greek(3));
                                }
                                // Both extra rows start empty, so a Hixant, or any entry with
                                // subtype 3 or above, shows only the middle name row.
                                subName = "";
                                statusName = "";
                                if (!(item.enemy is Main.Hixant) && item.subtype < 3)
                                {
                                    // The subtype row normally uses the entry's type and subtype.
                                    // Gehligrukai and Yolomo use the enemy object's own type and
                                    // typesub instead.
                                    subName = Main.EnemyNames2[item.type, item.subtype];
                                    if (item.enemy is Main.Gehligrukai || item.enemy is Main.Yolomo)
                                    {
                                        subName = Main.EnemyNames2[item.enemy.type, item.enemy.typesub];
                                    }
                                    // For an Exchikke of type 16 with subtype 0 or 1, while in the
                                    // hard-mode menu with the "Element" option on, the label uses
                                    // the other subtype's name: 1 - subtype turns 0 into 1 and 1
                                    // into 0.
                                    if (item.enemy is Main.Exchikke && item.type == 16 && Main.InHardModeMenu() && Main.hardoptions.Contains("Element") && item.subtype < 2)
                                    {
                                        subName = Main.EnemyNames2[item.type, 1 - item.subtype];
                                    }
                                    // An attached Uwk, an inactive Dengrahx and a Kazaader
                                    // starting in the ground each move the enemy name into the top
                                    // row, replacing the subtype name, and show their state in
                                    // parentheses in the middle row.
                                    if (item.enemy is Main.Uwk && (item.enemy as Main.Uwk).attached)
                                    {
                                        subName = name;
                                        name = "(attached)";
                                    }
                                    if (item.enemy is Main.Dengrahx && (item.enemy as Main.Dengrahx).inactive)
                                    {
                                        subName = name;
                                        name = "(inactive)";
                                    }
                                    if (item.enemy is Main.Kazaader && (item.enemy as Main.Kazaader).StartInGround(false))
                                    {
                                        subName = name;
                                        name = "(in ground)";
                                    }
                                    // An Orzinav uses the third row for its state, Cloaked or
                                    // Active, and keeps its other two rows.
                                    if (item.enemy is Main.Orzinav)
                                    {
                                        if (!(item.enemy as Main.Orzinav).cloaked)
                                        {
                                            statusName = "(Active)";
                                        }
                                        else
                                        {
                                            statusName = "(Cloaked)";
                                        }
                                    }
                                    // In a bunny stack, only the top bunny gets a label. The scan
                                    // looks for any other Waihnt whose stackedOn is this enemy,
                                    // and if it finds one, this is not the top and both rows are
                                    // blanked. The top shows "Waihnt Stack" and GetStackHeight() +
                                    // 1; for example, a height of 2 gives "(3 bunnies!)".
                                    if (item.enemy is Main.Waihnt && (item.enemy as Main.Waihnt).isBunnyStack)
                                    {
                                        isStackTop = true;
                                        for (int other = 0; other < (int)Main.enemyqueue.Count<Main.EnemyQueue>(); other++)
                                        {
                                            if (Main.enemyqueue[other].enemy is Main.Waihnt && (Main.enemyqueue[other].enemy as Main.Waihnt).stackedOn == item.enemy)
                                            {
                                                isStackTop = false;
                                            }
                                        }
                                        if (!isStackTop)
                                        {
                                            subName = "";
                                            name = "";
                                        }
                                        else
                                        {
                                            subName = "Waihnt Stack";
                                            name = string.Concat("(", (item.enemy as Main.Waihnt).GetStackHeight() + 1, " bunnies!)");
                                        }
                                    }
                                }
                                // There are three rows, 11 pixels apart, centred above the enemy
                                // at editornameoffset: subtype name at -11, name at 0, status at
                                // +11. Each row is drawn in black one pixel down and right as a
                                // shadow, then in white, both faded by infoalpha. Empty strings
                                // are still passed.
                                this.font.DrawStringCenterOneFrame(subName, new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y - (float)item.enemy.editornameoffset - 11f + 1f - (float)Main.cameray), new Color(0f, 0f, 0f, this.infoalpha), 18, 18);
                                this.font.DrawStringCenterOneFrame(name, new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y - (float)item.enemy.editornameoffset + 1f - (float)Main.cameray), new Color(0f, 0f, 0f, this.infoalpha), 18, 18);
                                this.font.DrawStringCenterOneFrame(statusName, new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y - (float)item.enemy.editornameoffset + 11f + 1f - (float)Main.cameray), new Color(0f, 0f, 0f, this.infoalpha), 18, 18);
                                this.font.DrawStringCenterOneFrame(subName, new Vector2(item.position.X + (float)Main.camera, item.position.Y - (float)item.enemy.editornameoffset - 11f - (float)Main.cameray), new Color(1f, 1f, 1f, this.infoalpha), 18, 18);
                                this.font.DrawStringCenterOneFrame(name, new Vector2(item.position.X + (float)Main.camera, item.position.Y - (float)item.enemy.editornameoffset - (float)Main.cameray), new Color(1f, 1f, 1f, this.infoalpha), 18, 18);
                                this.font.DrawStringCenterOneFrame(statusName, new Vector2(item.position.X + (float)Main.camera, item.position.Y - (float)item.enemy.editornameoffset + 11f - (float)Main.cameray), new Color(1f, 1f, 1f, this.infoalpha), 18, 18);
                                // The weapon label uses the same -2 check as the icon, so the two
                                // always appear together, and it names the resolved icon ID rather
                                // than the raw weapon.
                                if (item.weapon >= -2)
                                {
                                    // The ammo percent is halved, with integer division, in the
                                    // hard-mode menu with the "Ammo" option on, when the enemy
                                    // drops a weapon of 0 or above and the resolved ID is neither
                                    // 15 nor 23. Example: 75 shows as 37%.
                                    ammo = item.ammopercent;
                                    if (item.enemy.weapondrop >= 0 && weapongraphicrect != 15 && weapongraphicrect != 23 && Main.InHardModeMenu() && Main.hardoptions.Contains("Ammo"))
                                    {
                                        ammo = ammo / 2;
                                    }
                                    // The weapon name and the ammo percent are right-aligned at
                                    // the enemy's X, starting at editordropoffset and 11 pixels
                                    // apart, each with the same one-pixel black shadow as the name
                                    // rows.
                                    this.font.DrawStringRightOneFrame(Main.GetWeaponNameShort(weapongraphicrect), new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y + (float)item.enemy.editordropoffset + 1f - (float)Main.cameray), new Color(0f, 0f, 0f, this.infoalpha), 16, 16);
                                    this.font.DrawStringRightOneFrame(string.Concat(ammo, "%"), new Vector2(item.position.X + (float)Main.camera + 1f, item.position.Y + (float)item.enemy.editordropoffset + 11f + 1f - (float)Main.cameray), new Color(0f, 0f, 0f, this.infoalpha), 16, 16);
                                    this.font.DrawStringRightOneFrame(Main.GetWeaponNameShort(weapongraphicrect), new Vector2(item.position.X + (float)Main.camera, item.position.Y + (float)item.enemy.editordropoffset - (float)Main.cameray), new Color(1f, 1f, 1f, this.infoalpha), 16, 16);
                                    this.font.DrawStringRightOneFrame(string.Concat(ammo, "%"), new Vector2(item.position.X + (float)Main.camera, item.position.Y + (float)item.enemy.editordropoffset + 11f - (float)Main.cameray), new Color(1f, 1f, 1f, this.infoalpha), 16, 16);
                                }
                            }
                        }
                    }
                    // The portal preview is drawn only for feature type 5 (Enemy Portals in
                    // featureNames) and only when not paused. In the hard-mode menu, hardmode is
                    // switched on just for the DrawPortals call so it draws the hard-mode layout.
                    // Afterwards it is set to false, not back to its earlier value.
                    if (Main.editmode && this.edittype == Main.EditType.Features && this.featuretype == 5 && !Main.editpaused)
                    {
                        this.spriteBatch.End();
                        if (Main.InHardModeMenu())
                        {
                            Main.hardmode = true;
                            this.DrawPortals(new List<int>(), true);
                            Main.hardmode = false;
                        }
                        else
                        {
                            this.DrawPortals(new List<int>(), true);
                        }
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    }
                    // The bottom bar scrolls one pixel per frame. Its 1024-wide strip is drawn at
                    // the offset and again 1024 to the left, so together they always cover the
                    // span. Example: totalframes 1500 gives offset 476, with copies covering -548
                    // to 476 and 476 to 1500.
                    int barOffset = (int)(Main.totalframes % (ulong)1024);
                    this.spriteBatch.Draw(this.editbar, new Rectangle(barOffset, Main.screenheight - this.editbottomborder, 1024, this.editbottomborder), new Rectangle?(new Rectangle(0, 0, 1024, this.editbottomborder)), Color.White);
                    this.spriteBatch.Draw(this.editbar, new Rectangle(barOffset - 1024, Main.screenheight - this.editbottomborder, 1024, this.editbottomborder), new Rectangle?(new Rectangle(0, 0, 1024, this.editbottomborder)), Color.White);
                    this.font.DrawStringOneFrameShadow("Edit Mode", new Vector2(5f, 6f), Color.White, Color.Black, 24, 24, 2, 2);
                    // Both counts cover the whole queue, entries of type -1 included. Only the
                    // targets count is filtered, to target == 1.
                    enemyCount = (int)Main.enemyqueue.Count<Main.EnemyQueue>();
                    targetCount = (int)Main.enemyqueue.Count<Main.EnemyQueue>((Main.EnemyQueue p) => p.target == 1);
                    // The mode label in the top right depends on the edit type: Enemies shows the
                    // counts, Terrain shows create or erase and the ground mode, and Features
                    // shows the feature name. Any other edit type shows no label.
                    if (this.edittype != Main.EditType.Enemies)
                    {
                        if (this.edittype != Main.EditType.Terrain)
                        {
                            if (this.edittype == Main.EditType.Features)
                            {
                                // featureNames is indexed by featuretype 0–5. Subtype 1 renames
                                // blocks to Crystal Blocks and platforms to Conveyors, and subtype
                                // 2 renames platforms to Vines.
                                featureNames = new string[] { "Metal Blocks", "Spikes", "Barriers", "Acid", "Platforms", "Enemy Portals" };
                                if (this.featuresubtype == 1)
                                {
                                    featureNames[0] = "Crystal Blocks";
                                }
                                if (this.featuresubtype == 1)
                                {
                                    featureNames[4] = "Conveyors";
                                }
                                if (this.featuresubtype == 2)
                                {
                                    featureNames[4] = "Vines";
                                }
                                this.font.DrawStringRightOneFrame(string.Concat("Mode: ", featureNames[this.featuretype]), new Vector2((float)(Main.screenwidth - 5), 6f), Color.White, 24, 24);
                            }
                        }
                        else if (!this.placeplayerspawn)
                        {
                            // The terrain label combines the createland toggle with
                            // groundmodestrings at index groundmode. While placing the spawn
                            // point, a fixed label is shown instead.
                            this.font.DrawStringRightOneFrame(string.Concat("Mode: ", (this.createland ? "Create" : "Erase"), " ", this.groundmodestrings[this.groundmode]), new Vector2((float)(Main.screenwidth - 5), 6f), Color.White, 24, 24);
                        }
                        else
                        {
                            this.font.DrawStringRightOneFrame("Mode: Placing Spawn Point", new Vector2((float)(Main.screenwidth - 5), 6f), Color.White, 24, 24);
                        }
                    }
                    else
                    {
                        // For the enemy count, the plural endings come from Font.PluralStringY and
                        // Font.PluralString, called with the total count and the targets count.
                        parts = new object[] { enemyCount, " enem", Font.PluralStringY(enemyCount), " (", targetCount, " target", Font.PluralString(targetCount), ")" };
                        this.font.DrawStringRightOneFrame(string.Concat(parts), new Vector2((float)(Main.screenwidth - 5), 6f), Color.White, 24, 24);
                    }
                    // The help message alpha is 1 - clamp(placehelpmessagetime / 60). It is fully
                    // opaque at 0, half at 30, and invisible at 60 or more. The same alpha fades
                    // the backing box, so box and text fade together.
                    float helpAlpha = 1f - MathHelper.Clamp((float)this.placehelpmessagetime / 60f, 0f, 1f);
                    int helpWidth = Font.GetStringWidth(this.placehelpmessage, 24);
                    // The black backing is as wide as the message at size 24. The gradient strip,
                    // rotated by 3π/2 about its top-left corner, turns a 24-by-100 rectangle into
                    // a fade 100 pixels wide and 24 tall that runs to the right of the box.
                    this.spriteBatch.Draw(Main.whitepixel, new Rectangle(0, Main.screenheight - 96 + 6, helpWidth, 24), new Color(0f, 0f, 0f, helpAlpha));
                    this.spriteBatch.Draw(Main.gradienttrans, new Rectangle(helpWidth, Main.screenheight - 96 + 6 + 24, 24, 100), null, new Color(0f, 0f, 0f, helpAlpha), 4.712389f, Vector2.Zero, SpriteEffects.None, 0f);
                    this.font.DrawStringOneFrameShadow(this.placehelpmessage, new Vector2(10f, (float)(Main.screenheight - 96 + 6)), new Color(1f, 1f, 1f, helpAlpha), new Color(0f, 0f, 0f, helpAlpha), 24, 24, 2, 2);
                    // Control hints are shown only when not paused. Key names come from the input
                    // bindings. With the mouse active, Select, Back and Grab are replaced with
                    // click wording, while the Kick key name is kept because the hard-view toggle
                    // always uses it.
                    if (!Main.editpaused)
                    {
                        string selectKey = Main.input.GetKeyName("Select", false);
                        string backKey = Main.input.GetKeyName("BackSpecific", false);
                        string grabKey = Main.input.GetKeyName("Grab", false);
                        string kickKey = Main.input.GetKeyName("Kick", false);
                        if (Main.input.mouseactive)
                        {
                            selectKey = "L-Click";
                            backKey = "R-Click";
                            grabKey = "Click-drag";
                        }
                        string hint = "";
                        // Hard view is read-only, so the usual action hints give way to a notice
                        // and a hint about releasing the kick key. The mouse version adds
                        // right-drag scrolling.
                        if (Main.edithardview)
                        {
                            this.font.DrawStringOneFrame("Viewing hard mode level (cannot edit directly)", new Vector2(5f, (float)(Main.screenheight - 32 + 6 - 20)), Color.White, 24, 24);
                            if (!Main.input.mouseactive)
                            {
                                hint = string.Concat("Release ", kickKey, ": normal mode");
                            }
                            else
                            {
                                hint = string.Concat("R-Click (hold): scroll    Release ", kickKey, ": normal mode");
                            }
                        }
                        else if (this.edittype != Main.EditType.Enemies)
                        {
                            if (this.edittype != Main.EditType.Terrain)
                            {
                                if (this.edittype == Main.EditType.Features)
                                {
                                    // For metal blocks, a non-null metalblocklocking means a lock
                                    // is waiting for a key enemy, so the prompt asks for one
                                    // instead of listing place and delete.
                                    if (this.featuretype == 0)
                                    {
                                        if (Main.metalblocklocking != null)
                                        {
                                            hint = "Select \"key\" enemy...";
                                        }
                                        else
                                        {
                                            parts = new object[] { selectKey, ": Place Metal Block     ", backKey, ": Delete Metal Block    ", grabKey, " (on block): Lock" };
                                            hint = string.Concat(parts);
                                        }
                                    }
                                    else if (this.featuretype == 2)
                                    {
                                        hint = string.Concat(selectKey, ":  Place Barrier     ", backKey, ": Delete Barrier");
                                    }
                                    else if (this.featuretype == 1)
                                    {
                                        hint = string.Concat(selectKey, ":  Place Spikes     ", backKey, ": Delete Spikes");
                                    }
                                    else if (this.featuretype == 3)
                                    {
                                        hint = string.Concat(selectKey, ":  Place Acid     ", backKey, ": Delete Acid");
                                    }
                                    else if (this.featuretype == 4)
                                    {
                                        actionText = "";
                                        if (this.featuresubtype == 1)
                                        {
                                            actionText = "Change direction/speed";
                                        }
                                        if (this.featuresubtype == 2)
                                        {
                                            actionText = "Change vine type";
                                        }
                                        // The fifth piece is filled only for subtypes 1 and 2,
                                        // conveyors and vines, which have a grab action on a
                                        // platform. Other subtypes leave actionText empty, so
                                        // nothing is added.
                                        parts = new object[] { selectKey, ": Place     ", backKey, ": Delete     ", null };
                                        parts[4] = (actionText != "" ? string.Concat(Main.input.GetKeyName("Grab", false), " (on platform): ", actionText) : "");
                                        hint = string.Concat(parts);
                                    }
                                    else if (this.featuretype == 5)
                                    {
                                        // While a portal lock is pending, a nonzero platformtype
                                        // asks for the clock to be set, and zero asks for a key
                                        // enemy. Otherwise an odd featuresubtype gives the
                                        // timed-portal wording; for example, subtype 3 gives 3 % 2
                                        // == 1.
                                        if (Main.metalblocklocking != null)
                                        {
                                            if (Main.metalblocklocking.platformtype != 0)
                                            {
                                                hint = "Spin the clock to set the time";
                                            }
                                            else
                                            {
                                                hint = "Select \"key\" enemy...";
                                            }
                                        }
                                        else if (this.featuresubtype % 2 != 1)
                                        {
                                            parts = new object[] { selectKey, ": Place Portal     ", backKey, ": Delete Portal    ", grabKey, " (on portal): Lock" };
                                            hint = string.Concat(parts);
                                        }
                                        else
                                        {
                                            parts = new object[] { selectKey, ": Place Portal     ", backKey, ": Delete Portal    ", grabKey, " (on timed portal): Set Time" };
                                            hint = string.Concat(parts);
                                        }
                                    }
                                }
                            }
                            else if (!this.placeplayerspawn)
                            {
                                // The terrain hint fills the eight slots of parts one at a time:
                                // the create or erase word, the delete key, and the Grab key that
                                // toggles the mode.
                                parts = new object[] { selectKey, ": ", null, null, null, null, null, null };
                                parts[2] = (this.createland ? "create" : "erase");
                                parts[3] = " land    ";
                                parts[4] = backKey;
                                parts[5] = ": delete point    ";
                                parts[6] = Main.input.GetKeyName("Grab", false);
                                parts[7] = ": toggle mode";
                                hint = string.Concat(parts);
                            }
                            else
                            {
                                // When placing the spawn point, the Grab key is named directly
                                // from its binding even when the mouse is active.
                                hint = string.Concat(selectKey, ": Place player spawn point         ", Main.input.GetKeyName("Grab", false), ": Hard mode spawn point");
                            }
                        }
                        else
                        {
                            // In enemy mode, with the mouse active, the three verbs become
                            // left-click, right-click and click-drag.
                            parts = new object[] { selectKey, ": place enemy   ", backKey, ": erase enemy   ", grabKey, ": move enemy" };
                            hint = string.Concat(parts);
                        }
                        // The hint's font size goes down one step at a time from 24 until the line
                        // measures 790 pixels or less at that size. The second size argument stays
                        // 24 while the size drops.
                        int hintSize = 24;
                        while (Font.GetStringWidth(hint, hintSize) > 790)
                        {
                            hintSize--;
                        }
                        this.font.DrawStringOneFrame(hint, new Vector2(5f, (float)(Main.screenheight - 32 + 6)), Color.White, hintSize, 24);
                        if (!Main.edithardview)
                        {
                            // One color is listed per '|' mark in the menu line, in the order
                            // Undo, Redo, then the rest. Undo and Redo turn dim gray when their
                            // counts are zero, and the last entry is always white.
                            List<Color> colors = new List<Color>();
                            if (this.numberofundos != 0)
                            {
                                colors.Add(Color.White);
                            }
                            else
                            {
                                colors.Add(Color.DimGray);
                            }
                            if (this.numberofredos != 0)
                            {
                                colors.Add(Color.White);
                            }
                            else
                            {
                                colors.Add(Color.DimGray);
                            }
                            colors.Add(Color.White);
                            string menuHint = "";
                            string clickSuffix = "";
                            // With the mouse active, right-click is added as another way to open
                            // the menu, and the right-drag scroll hint is added to the end of the
                            // line.
                            if (Main.input.mouseactive)
                            {
                                menuHint = "R-Click (hold): scroll    ";
                                clickSuffix = " / R-Click";
                            }
                            this.font.EnableColorSwitch(colors);
                            string menuKey = string.Concat(Main.input.GetKeyName("Pause", false), " / ", Main.input.GetKeyName("Drop Weapon", false));
                            // When lastcontroller is 1, the single EditMenu binding replaces the
                            // combined Pause and Drop Weapon key names.
                            if (Main.input.lastcontroller == 1)
                            {
                                menuKey = Main.input.GetKeyName("EditMenu", false);
                            }
                            // The '|' marks split the line into the menu, Undo, Redo and trailing
                            // parts that the color list set just above applies to.
                            parts = new object[] { menuKey, clickSuffix, ": menu    |", Main.input.GetKeyName("Undo", false), ": Undo    |", Main.input.GetKeyName("Redo", false), ": Redo    |", menuHint };
                            menuHint = string.Concat(parts);
                            if (!Main.editpaused)
                            {
                                menuHint = string.Concat(menuHint, kickKey, ": hard mode");
                            }
                            // This uses the same shrink-to-790-pixels rule as the action hint,
                            // applied to the undo, redo and menu line above it.
                            menuHintSize = 24;
                            while (Font.GetStringWidth(menuHint, menuHintSize) > 790)
                            {
                                menuHintSize--;
                            }
                            this.font.DrawStringOneFrame(menuHint, new Vector2(5f, (float)(Main.screenheight - 32 + 6 - 20)), Color.White, menuHintSize, 24);
                        }
                    }
                    else if (Main.editpage != 101)
                    {
                        // While paused on any page but 101, the bottom line gives select and exit
                        // controls. Text entry overrides it with "Enter: confirm", and a
                        // "Keyboard: type" line appears above.
                        if (Main.input.mouseactive)
                        {
                            menuText = "L-Click: Select     R-Click: Exit menu";
                        }
                        else
                        {
                            menuText = string.Concat(Main.input.GetKeyName("Select", false), ": Select      ", Main.input.GetKeyName("Back", false), ": Exit menu");
                        }
                        if (Main.input.enteringstring)
                        {
                            menuText = "Enter: confirm";
                        }
                        this.font.DrawStringOneFrame(menuText, new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                        // The Randomize Name hint appears only on menu row 1 of the Info edit
                        // type, only when no text is being typed, and never on page 100.
                        if (this.editmenu == 1 && this.edittype == Main.EditType.Info && !Main.input.enteringstring && Main.editpage != 100)
                        {
                            this.font.DrawStringOneFrame(string.Concat(Main.input.GetKeyName("Grab", false), ": Randomize Name"), new Vector2(5f, (float)(Main.screenheight - 32 + 4 - 20)), Color.White, 28, 28);
                        }
                        if (Main.input.enteringstring)
                        {
                            this.font.DrawStringOneFrame("Keyboard: type", new Vector2(5f, (float)(Main.screenheight - 32 + 4 - 20)), Color.White, 28, 28);
                        }
                        // The condition groups as (GetGraphicMode is Shiny and graphicmode is not
                        // Shiny) or (GetContrast is 1, the background is not Shadow and
                        // contrastmode is not High). When it holds, a three-line note is shown
                        // above the menu hints.
                        if (Main.GetGraphicMode() == Main.GraphicMode.Shiny && Main.graphicmode != Main.GraphicMode.Shiny || Main.GetContrast() == 1f && (Main.bg.backgroundType != Main.BackgroundType.Shadow && Main.contrastmode != Main.ContrastMode.High))
                        {
                            this.font.DrawStringOneFrame("  *Graphic effects", new Vector2(5f, (float)(Main.screenheight - 32 + 4 - 90)), Color.White, 28, 28);
                            this.font.DrawStringOneFrame("    and background", new Vector2(5f, (float)(Main.screenheight - 32 + 4 - 70)), Color.White, 28, 28);
                            this.font.DrawStringOneFrame("     set to max", new Vector2(5f, (float)(Main.screenheight - 32 + 4 - 50)), Color.White, 28, 28);
                        }
                    }
                    else
                    {
                        // Page 101 is the weapon menu. Its hints start with a click prefix or a
                        // key-name prefix depending on whether the mouse is active.
                        if (Main.input.mouseactive)
                        {
                            selectPrefix = "L-Click: ";
                            backPrefix = "R-Click: ";
                        }
                        else
                        {
                            selectPrefix = string.Concat(Main.input.GetKeyName("Select", false), ": ");
                            backPrefix = string.Concat(Main.input.GetKeyName("Back", false), ": ");
                        }
                        // With the mouse active, hovering the left click area shows scroll left
                        // and the right area shows scroll right. The row-specific hint is shown
                        // only when the mouse is over the centre area or not in use, and anywhere
                        // else nothing is drawn.
                        if (!Main.input.mouseactive || !this.GetWeaponMenuClickArea(-1).Contains(Main.input.MouseX(), Main.input.MouseY()))
                        {
                            if (!Main.input.mouseactive || !this.GetWeaponMenuClickArea(1).Contains(Main.input.MouseX(), Main.input.MouseY()))
                            {
                                if (!Main.input.mouseactive || this.GetWeaponMenuClickArea(0).Contains(Main.input.MouseX(), Main.input.MouseY()))
                                {
                                    // Row hints: row 0 with the "Weapons" option switches
                                    // difficulty. Row 0 without it, or row 1 with it, confirms.
                                    // Row 1 without it adds a weapon. Any other row uses
                                    // availableweapons at that row: 0 or above gives change and
                                    // delete, -1 gives delete only, and below -1 gives nothing.
                                    // Example: Weapons on, row 3 and a value of 5 give the change
                                    // hint.
                                    if (this.editmenu != 0 || !Main.hardoptions.Contains("Weapons"))
                                    {
                                        if (this.editmenu == 0 && !Main.hardoptions.Contains("Weapons") || this.editmenu == 1 && Main.hardoptions.Contains("Weapons"))
                                        {
                                            this.font.DrawStringOneFrame(string.Concat(selectPrefix, "Confirm and go back to menu"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                                        }
                                        else if (this.editmenu == 1 && !Main.hardoptions.Contains("Weapons") || this.editmenu == 1 && Main.hardoptions.Contains("Weapons"))
                                        {
                                            this.font.DrawStringOneFrame(string.Concat(selectPrefix, "Add new weapon"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                                        }
                                        else if (this.availableweapons[this.editmenu] != -1)
                                        {
                                            if (this.availableweapons[this.editmenu] >= 0)
                                            {
                                                Font font = this.font;
                                                parts = new object[] { this.font.U(), "/", this.font.D(), ": Change weapon    ", backPrefix, "Delete weapon" };
                                                font.DrawStringOneFrame(string.Concat(parts), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                                            }
                                        }
                                        else
                                        {
                                            this.font.DrawStringOneFrame(string.Concat(backPrefix, "Delete weapon"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                                        }
                                    }
                                    else
                                    {
                                        this.font.DrawStringOneFrame(string.Concat(selectPrefix, "Switch to other difficulty"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                                    }
                                }
                            }
                            else
                            {
                                this.font.DrawStringOneFrame(string.Concat(selectPrefix, "Scroll Right"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                            }
                        }
                        else
                        {
                            this.font.DrawStringOneFrame(string.Concat(selectPrefix, "Scroll left"), new Vector2(5f, (float)(Main.screenheight - 32 + 4)), Color.White, 28, 28);
                        }
                    }
                    // The crosshair is drawn at editpos2 only while the grid is on, the editor is
                    // not paused, and nothing is being grabbed. X is used as given and Y is
                    // shifted by -cameray. Faint bars 3 pixels thick sit under opaque 1-pixel
                    // lines, each 50 long and centred by the half-pixel origin.
                    if (!Main.editpaused && this.gridsize > 0 && !this.editgrabbing)
                    {
                        this.spriteBatch.Draw(Main.whitepixel, Main.editpos2 + new Vector2(0f, (float)(-Main.cameray - 1)), null, new Color(255, 255, 255, 64), 0f, new Vector2(0.5f, 0f), new Vector2(50f, 3f), SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(Main.whitepixel, Main.editpos2 + new Vector2(-1f, (float)(-Main.cameray)), null, new Color(255, 255, 255, 64), 0f, new Vector2(0f, 0.5f), new Vector2(3f, 50f), SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(Main.whitepixel, Main.editpos2 + new Vector2(0f, (float)(-Main.cameray)), null, Color.White, 0f, new Vector2(0.5f, 0f), new Vector2(50f, 1f), SpriteEffects.None, 0f);
                        this.spriteBatch.Draw(Main.whitepixel, Main.editpos2 + new Vector2(0f, (float)(-Main.cameray)), null, Color.White, 0f, new Vector2(0f, 0.5f), new Vector2(1f, 50f), SpriteEffects.None, 0f);
                    }
                    // The pause box is hidden while Melee() reports the hold state. Sizes are
                    // half-extents, so the default 180 by 125 draws a 360 by 250 box centred on
                    // screen.
                    if (Main.editpaused && Main.input.Melee() != Main.input.hold)
                    {
                        boxWidth = 180;
                        boxHeight = 125;
                        boxOffset = 0;
                        if (Main.editpage == 0)
                        {
                            boxHeight = 138;
                        }
                        else if (Main.editpage == 1)
                        {
                            boxHeight = 155;
                            boxOffset = 0;
                        }
                        else if (Main.editpage == 101)
                        {
                            boxHeight = 100;
                            boxWidth = 250;
                        }
                        else if (Main.editpage == 4)
                        {
                            boxHeight = 90;
                        }
                        else if (Main.editpage == 13)
                        {
                            // The terrain-type page grows with the list, at 13 pixels per type
                            // plus 17. Example: 8 types give a half-height of 121, or 242 pixels
                            // in all. Page 14 sizes itself the same way from the rows of
                            // hardoptionstrings.
                            boxHeight = this.numterraintypes * 13 + 17;
                            boxWidth = 150;
                        }
                        else if (Main.editpage == 14)
                        {
                            boxHeight = (int)this.hardoptionstrings.GetLength(0) * 13 + 17;
                        }
                        else if (Main.editpage != 12)
                        {
                            boxHeight = 50;
                        }
                        else
                        {
                            boxHeight = 70;
                        }
                        // The rainbow border spans the full box, twice each half-extent, centred
                        // on the screen plus boxOffset.
                        Main.DrawBorderRainbow(this.spriteBatch, Main.whitepixel, Main.gradienttrans, Main.gradientmirror, Main.textscroll % 1f, 1f, 1f, 2, Main.screenwidth / 2, Main.screenheight / 2 + boxOffset, boxWidth * 2, boxHeight * 2);
                        // Pages 1 and 13 get no filled window. Instead, four gradient strips
                        // brickheight deep are each placed on one edge and rotated by 0, π, π/2 or
                        // 3π/2 so they lie inside the box along that edge, and the level shows
                        // through the middle.
                        if (Main.editpage == 1 || Main.editpage == 13)
                        {
                            Color shadeColor = new Color(0, 0, 0, 180);
                            int shadeSize = Main.brickheight;
                            this.spriteBatch.Draw(Main.gradienttrans, new Rectangle(Main.screenwidth / 2 - boxWidth, Main.screenheight / 2 - boxHeight + boxOffset, boxWidth * 2, shadeSize), null, shadeColor, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                            this.spriteBatch.Draw(Main.gradienttrans, new Rectangle(Main.screenwidth / 2 + boxWidth, Main.screenheight / 2 + boxHeight + boxOffset, boxWidth * 2, shadeSize), null, shadeColor, 3.141593f, Vector2.Zero, SpriteEffects.None, 0f);
                            this.spriteBatch.Draw(Main.gradienttrans, new Rectangle(Main.screenwidth / 2 + boxWidth, Main.screenheight / 2 - boxHeight + boxOffset, boxHeight * 2, shadeSize), null, shadeColor, 1.570796f, Vector2.Zero, SpriteEffects.None, 0f);
                            this.spriteBatch.Draw(Main.gradienttrans, new Rectangle(Main.screenwidth / 2 - boxWidth, Main.screenheight / 2 + boxHeight + boxOffset, boxHeight * 2, shadeSize), null, shadeColor, 4.712389f, Vector2.Zero, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            // On all other pages an opaque black fill goes first. The window
                            // effect then draws the tinted gradient over it with its own batch and
                            // pass, so it needs the batch ended and reopened around it.
                            this.spriteBatch.Draw(Main.whitepixel, new Rectangle(Main.screenwidth / 2 - boxWidth, Main.screenheight / 2 - boxHeight, boxWidth * 2, boxHeight * 2), null, new Color(0, 0, 0, 255), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                            this.spriteBatch.End();
                            // The transition and cloud textures are bound to slots 1 and 2 for the
                            // window effect. They are unbound after its batch ends so the bindings
                            // do not carry over into later drawing.
                            Main.device.Textures[1] = Main.transition;
                            Main.device.Textures[2] = Main.clouds;
                            Main.windowEffect.Parameters["texturescroll"].SetValue(Main.textscroll);
                            // ystretch is the box's aspect ratio. Example: 180 / 125 gives 1.44
                            // for the default box.
                            Main.windowEffect.Parameters["ystretch"].SetValue((float)boxWidth / (float)boxHeight);
                            // From here on the batch is reopened with globaloffsetmatrix, not the
                            // plain state used earlier in the method.
                            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                            Main.windowEffect.Begin();
                            Main.windowEffect.CurrentTechnique.Passes[0].Begin();
                            this.spriteBatch.Draw(Main.gradient, new Rectangle(Main.screenwidth / 2 - boxWidth, Main.screenheight / 2 - boxHeight, boxWidth * 2, boxHeight * 2), null, new Color(0, 100, 180, 210), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                            Main.windowEffect.CurrentTechnique.Passes[0].End();
                            Main.windowEffect.End();
                            this.spriteBatch.End();
                            Main.device.Textures[1] = null;
                            Main.device.Textures[2] = null;
                            if (Main.editpage == 101)
                            {
                                // On page 101, the mission start screen is drawn between batches,
                                // moved up 70 pixels, before the weapon menu is added further
                                // down.
                                Main.missionStartScreen.Draw(this.spriteBatch, Main.itemgraphic, this.happyfunmedal, this.font, this.cameramatrix, new Vector2(0f, -70f));
                            }
                            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                        }
                        // On page 0 in enemy mode, the selected enemy is previewed 32 pixels
                        // inside the box's top-left corner at scale 0.75, with the weapon at menu
                        // option 1 shown at the top-right corner. spawning is cleared before the
                        // preview is drawn.
                        if (Main.editpage == 0 && this.edittype == Main.EditType.Enemies)
                        {
                            int weaponAt = this.currentlyselected.GetWeaponAt(this.editmenuoptions[1]);
                            this.currentlyselected.spawning = false;
                            if (this.currentlyselected.shadowmetal)
                            {
                                this.currentlyselected.DrawAura(this.spriteBatch, Main.itemgraphic, new Vector2((float)(Main.screenwidth / 2 - boxWidth + 32), (float)(Main.screenheight / 2 - boxHeight + 32)));
                            }
                            this.spriteBatch.End();
                            this.currentlyselected.DrawInEditorBase(this.spriteBatch, this.enemytexture, this.shotgraphics, new Vector2((float)(Main.screenwidth / 2 - boxWidth + 32), (float)(Main.screenheight / 2 - boxHeight + 32)), Main.enemyEffectH, Main.invincEffectEnemy, 0.75f);
                            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                            if (this.editmenuoptions[1] >= 0)
                            {
                                this.spriteBatch.Draw(Main.itemgraphic, new Vector2((float)(Main.screenwidth / 2 + boxWidth), (float)(Main.screenheight / 2 - boxHeight)), new Rectangle?(Main.GetPowerupRect(weaponAt, true)), Color.White, 0f, new Vector2(256f, 0f), 0.2f, SpriteEffects.None, 0f);
                            }
                        }
                    }
                    // The right-click menu gets a white rectangle inflated by one pixel, then the
                    // black menu rectangle over it, which leaves a one-pixel white border.
                    if (this.rightclickmenuactive)
                    {
                        Rectangle menuBorder = this.rightclickmenu;
                        menuBorder.Inflate(1, 1);
                        this.spriteBatch.Draw(Main.whitepixel, menuBorder, Color.White);
                        this.spriteBatch.Draw(Main.whitepixel, this.rightclickmenu, Color.Black);
                    }
                    if (Main.editpage == 101)
                    {
                        this.DrawEditModeWeaponSelectMenu();
                    }
                    // When paused, the cursor trail is drawn only if the mouse is active. It gets
                    // its own batch and is drawn after the menus so it lies over them.
                    if (!Main.editpaused || Main.input.mouseactive)
                    {
                        this.spriteBatch.End();
                        this.DrawCursorTrails();
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                    }
                    // Both DrawAllStrings calls, for 2 and then 1, use the same Melee hold
                    // condition as the pause box.
                    if (!Main.editpaused || Main.input.Melee() != Main.input.hold)
                    {
                        this.font.DrawAllStrings(2);
                    }
                    if (!Main.editpaused || Main.input.Melee() != Main.input.hold)
                    {
                        this.font.DrawAllStrings(1);
                    }
                    // The enemy select menu draws in its own batch after the text, so it covers
                    // everything before it.
                    if (Main.editmode && this.enemyselectmenuopen)
                    {
                        this.spriteBatch.End();
                        this.EnemySelectMenuDraw();
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                    }
                    // The save message box is sized to the text width at size 30, halved, plus 8,
                    // with a half-height of 20. Example: text 200 wide gives a box 216 by 40
                    // inside a 2-pixel white border.
                    if (this.savemessagetime > 0)
                    {
                        saveBoxWidth = Font.GetStringWidth(this.savemessage, 30) / 2 + 8;
                        saveBoxHeight = 20;
                        this.spriteBatch.Draw(Main.whitepixel, new Rectangle(Main.screenwidth / 2 - saveBoxWidth - 2, Main.screenheight / 2 - saveBoxHeight - 2, saveBoxWidth * 2 + 4, saveBoxHeight * 2 + 4), Color.White);
                        this.spriteBatch.Draw(Main.whitepixel, new Rectangle(Main.screenwidth / 2 - saveBoxWidth, Main.screenheight / 2 - saveBoxHeight, saveBoxWidth * 2, saveBoxHeight * 2), Color.Black);
                        this.font.DrawStringCenterOneFrame(this.savemessage, new Vector2((float)(Main.screenwidth / 2), (float)(Main.screenheight / 2 - 15)), Color.White, 30, 30);
                    }
                    if (this.errormessagetime > 0)
                    {
                        this.spriteBatch.End();
                        errorLines = Font.SplitString(this.errormessage, 10000, 1);
                        errorWidth = 0;
                        for (lineIndex = 0; lineIndex < (int)errorLines.Count<string>(); lineIndex++)
                        {
                            errorWidth = Math.Max(errorWidth, Font.GetStringWidth(errorLines[lineIndex], 28) + 8);
                        }
                        int errorHeight = 28 + 24 * ((int)errorLines.Count<string>() - 1);
                        Rectangle errorBox = new Rectangle(Main.screenwidth / 2 - errorWidth / 2, Main.screenheight / 2 - errorHeight / 2, errorWidth, errorHeight);
                        Rectangle errorBorder = errorBox;
                        errorBorder.Inflate(1, 1);
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                        this.spriteBatch.Draw(Main.whitepixel, errorBorder, Color.White);
                        this.spriteBatch.Draw(Main.whitepixel, errorBox, Color.Black);
                        this.spriteBatch.Draw(Main.gradienttrans, errorBox, Color.Red);
                        for (int line = 0; line < (int)errorLines.Count<string>(); line++)
                        {
                            this.font.DrawStringCenterOneFrame(errorLines[line], new Vector2((float)(Main.screenwidth / 2), (float)(Main.screenheight / 2 - errorHeight / 2 + line * 24)), Color.White, 28, 28);
                        }
                        this.spriteBatch.End();
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                    }
                    // The cursor is drawn after the messages so it stays on top of them. When
                    // paused, it appears only with the mouse active.
                    if (!Main.editpaused || Main.input.mouseactive)
                    {
                        this.spriteBatch.End();
                        this.DrawCursor();
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, Main.globaloffsetmatrix);
                    }
                    // The outline of the shape being drawn is shown while editterrainpolygon has
                    // points. Its color and coloradd depend on the mode: blue to create or red to
                    // erase terrain, orange for non-block features, and purple or dim gray for
                    // blocks depending on the subtype.
                    if ((int)this.editterrainpolygon.Count<Vector2>() > 0)
                    {
                        this.spriteBatch.End();
                        Color lineColor = new Color();
                        if (this.edittype != Main.EditType.Features)
                        {
                            lineColor = (this.createland ? Color.Blue : Color.Red);
                            this.gradientEffect.Parameters["coloradd"].SetValue(new Vector3(0f, 1f, 0f));
                        }
                        else if (this.featuretype != 0)
                        {
                            lineColor = new Color(255, 128, 0);
                            this.gradientEffect.Parameters["coloradd"].SetValue(new Vector3(1f, 1f, 1f));
                        }
                        else if (this.featuresubtype != 1)
                        {
                            lineColor = Color.DimGray;
                            this.gradientEffect.Parameters["coloradd"].SetValue(new Vector3(0.5f, 0.5f, 0.5f));
                        }
                        else
                        {
                            lineColor = new Color(200, 100, 255);
                            this.gradientEffect.Parameters["coloradd"].SetValue(new Vector3(0.5f, 0.5f, 0.5f));
                        }
                        // The gradient effect's animation value comes from frame and brickheight.
                        // The outline batch then uses cameramatrix, so only X is shifted by camera
                        // in the draw calls.
                        this.gradientEffect.Parameters["animation"].SetValue(this.frame * 255 / Main.brickheight);
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, this.cameramatrix);
                        this.gradientEffect.Begin();
                        this.gradientEffect.CurrentTechnique.Passes[0].Begin();
                        // A box is previewed unless the mode is terrain with ground mode 0 or 2,
                        // or the feature is barriers or platforms, which use the placed points.
                        // The box has four corners from the first point to the cursor. Example:
                        // first point (100, 200) and cursor (300, 260) give (300, 260), (300,
                        // 200), (100, 200), (100, 260).
                        if ((!(this.groundmode == 0 | this.groundmode == 2) || this.edittype != Main.EditType.Terrain) && 
                            !(this.edittype == Main.EditType.Features && this.featuretype == 2 || this.edittype == Main.EditType.Features && this.featuretype == 4))
                        {
                            cursorPos = Main.editpos2 + new Vector2((float)(-Main.camera), 0f);
                            outline = new List<Vector2>();
                            outline.Add(cursorPos);
                            outline.Add(new Vector2(cursorPos.X, this.editterrainpolygon[0].Y));
                            outline.Add(new Vector2(this.editterrainpolygon[0].X, this.editterrainpolygon[0].Y));
                            outline.Add(new Vector2(this.editterrainpolygon[0].X, cursorPos.Y));
                        }
                        else
                        {
                            outline = this.editterrainpolygon;
                        }
                        // Each point joins the next, and the last joins the cursor's world
                        // position. For a box this closes the rectangle; for a polygon it gives
                        // the live edge to the cursor.
                        for (pointIndex = 0; pointIndex < (int)outline.Count<Vector2>(); pointIndex++)
                        {
                            if (pointIndex >= outline.Count - 1)
                            {
                                nextPoint = Main.editpos2 + new Vector2((float)(-Main.camera), 0f);
                            }
                            else
                            {
                                nextPoint = outline[pointIndex + 1];
                            }
                            angle = Main.AngleTo(outline[pointIndex], nextPoint);
                            float length = (float)Math.Sqrt((double)Main.DistanceSq(outline[pointIndex], nextPoint));
                            // Each segment is drawn twice: a 5-pixel transparent-black line
                            // centred on the edge, then the gradient turned 90 degrees off the
                            // edge, 2 wide and scaled by length / 1024 along it.
                            this.spriteBatch.Draw(Main.whitepixel, outline[pointIndex] + new Vector2((float)Main.camera, 0f), null, Color.TransparentBlack, angle, new Vector2(0f, 0.5f), new Vector2(length, 5f), SpriteEffects.None, 0f);
                            this.spriteBatch.Draw(Main.gradient, outline[pointIndex] + new Vector2((float)Main.camera, 0f), null, lineColor, angle + MathHelper.ToRadians(-90f), new Vector2(0.5f, 0f), new Vector2(2f, length / 1024f), SpriteEffects.None, 0f);
                        }
                        this.gradientEffect.CurrentTechnique.Passes[0].End();
                        this.gradientEffect.End();
                        this.spriteBatch.End();
                        this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, this.cameramatrix);
                        // When WillClosePolygon reports that a click would close the shape, the
                        // segments are drawn again as 2-pixel white lines. For features they stay
                        // at half alpha; otherwise alpha pulses as 0.5 + 0.5 sin(frame / 2),
                        // between 0 and 1.
                        if ((this.groundmode == 0 || this.groundmode == 2) && this.editterrainpolygon.Count > 1 && this.WillClosePolygon())
                        {
                            for (closeIndex = 0; closeIndex < (int)outline.Count<Vector2>(); closeIndex++)
                            {
                                if (closeIndex >= outline.Count - 1)
                                {
                                    closeNext = Main.editpos2 + new Vector2((float)(-Main.camera), 0f);
                                }
                                else
                                {
                                    closeNext = outline[closeIndex + 1];
                                }
                                closeAngle = Main.AngleTo(outline[closeIndex], closeNext);
                                float closeLength = (float)Math.Sqrt((double)Main.DistanceSq(outline[closeIndex], closeNext));
                                if (this.edittype == Main.EditType.Features)
                                {
                                    this.spriteBatch.Draw(Main.whitepixel, outline[closeIndex] + new Vector2((float)Main.camera, 0f), null, new Color(1f, 1f, 1f, 0.5f), closeAngle, new Vector2(0f, 0.5f), new Vector2(closeLength, 2f), SpriteEffects.None, 0f);
                                }
                                else
                                {
                                    this.spriteBatch.Draw(Main.whitepixel, outline[closeIndex] + new Vector2((float)Main.camera, 0f), null, new Color(1f, 1f, 1f, 0.5f + (float)Math.Sin((double)((float)this.frame / 2f)) * 0.5f), closeAngle, new Vector2(0f, 0.5f), new Vector2(closeLength, 2f), SpriteEffects.None, 0f);
                                }
                            }
                        }
                    }
                }
            }
            else if (Main.missionStartScreen.IsDone() && Main.player.control && !Main.inEnemyCutscene)
            {
                // During play, arrows are drawn only after the start screen is done, while the
                // player has control and outside enemy cutscenes. They are shown for live hostile
                // enemies with arrow set, excluding FortressVirs, GigaDengrahx and shadowmetal
                // enemies. Targets and bosses, and metal targets, are passed as flags.
                if (!Main.noarrows)
                {
                    foreach (Main.Enemy enemy in Main.enemies)
                    {
                        if (!enemy.delete && !enemy.isFriendly && enemy.isEnemy && !(enemy is Main.FortressVirs) && !(enemy is Main.GigaDengrahx) && !enemy.shadowmetal && enemy.arrow)
                        {
                            this.DrawArrow(enemy.position, enemy.isTarget || enemy.isBoss, enemy.isMetalTarget);
                        }
                    }
                }
                // The endless timer is drawn right-aligned near the bottom-right corner into the
                // caller's open batch; this branch never ends or reopens it.
                this.font.DrawStringRightOneFrame(Main.endlesstimer.NumericTime(), new Vector2((float)(Main.screenwidth - 5), (float)(Main.screenheight - 20 - 6)), Color.White, 40, 24);
                return;
            }
        }
    }
}
