/*
 * Turns level-data rows into queued enemy entries, mirroring their coordinates when the level is
 * flipped. In edit mode each entry also holds a frozen preview enemy. When Update is called on an
 * entry, the live enemy is spawned and any special tiles locked to the entry are handed over to
 * it. UndoData restores the enemy queue, terrain cells and saved special tiles for undo and redo.
 * Checkpoint snapshots the player's stats and weapons and reapplies them on Load. PlayerShot is
 * the base projectile: its constructor registers it, Init places and aims it, and Update moves it,
 * handles collisions and water, and flags it for deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.BZip2;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class EnemyQueue
        {
            //FormatType 0 = old, 1 = new
            public EnemyQueue(string[] data, int formattype)
            {
                // Format 0 rows have no misc, version or upgrade fields and always spawn a frozen
                // enemy, placed at Vector2.Zero rather than at the queue position. The format 1
                // branch spawns one only in edit mode.
                if (formattype == 0)
                {
                    string[] data2 = data;
                    type = Convert.ToInt32(data2[1]);
                    subtype = Convert.ToInt32(data2[2]);
                    position.X = Convert.ToInt32(data2[3]);
                    position.Y = Convert.ToInt32(data2[4]);
                    // Mirroring keeps coordinates inside 0..size-1: with playheight 100, Y 10
                    // becomes 89 and Y 0 becomes 99. The horizontal flip works the same way with
                    // playwidth.
                    if (IsLevelFlippedVertically())
                    {
                        position.Y = playheight - position.Y - 1;
                    }
                    if (IsLevelFlippedHorizontally())
                    {
                        position.X = playwidth - position.X - 1;
                    }
                    weapon = Convert.ToInt32(data2[5]);
                    ammopercent = Convert.ToInt32(data2[6]);
                    // An ammo percentage of zero overrides whatever weapon the row named, using
                    // the same -3 value that invincible entries get.
                    if (ammopercent == 0)
                    {
                        weapon = -3;
                    }
                    // minimumx is derived from the unflipped-then-flipped X: with X 500 and
                    // enemyprocessradius 200 it is 300.
                    minimumx = (int)position.X - enemyprocessradius;
                    target = Convert.ToInt32(data2[7]);
                    // These static values are set just before every SpawnAuto call in this class,
                    // so the spawn sees this entry's version and upgrade and not those left by the
                    // previous spawn.
                    Enemy.nextversion = 0;
                    Enemy.nextupgrade = 0;
                    enemy = Enemy.SpawnAuto(type, subtype, 0, Vector2.Zero, true);
                    // The preview enemy is frozen (donothing) and has spawning cleared.
                    enemy.donothing = true;
                    enemy.spawning = false;
                }
                else
                {
                    type = Convert.ToInt32(data[1]);
                    subtype = Convert.ToInt32(data[2]);
                    position.X = Convert.ToInt32(data[3]);
                    position.Y = Convert.ToInt32(data[4]);
                    if (IsLevelFlippedVertically())
                    {
                        position.Y = playheight - position.Y - 1;
                    }
                    if (IsLevelFlippedHorizontally())
                    {
                        position.X = playwidth - position.X - 1;
                    }
                    weapon = Convert.ToInt32(data[5]);
                    ammopercent = Convert.ToInt32(data[6]);
                    // Rows tagged EN, EN2 or EN3 that name weapon 11 are rewritten to weapon
                    // brickwidth with full ammo. The ammo-zero check below still runs after this.
                    if (data[0] == "EN3" || data[0] == "EN2" || data[0] == "EN")
                    {
                        if (weapon == 11)
                        {
                            weapon = brickwidth;
                            ammopercent = 100;
                        }
                    }
                    if (ammopercent == 0)
                    {
                        weapon = -3;
                    }
                    minimumx = (int)position.X - enemyprocessradius;
                    target = Convert.ToInt32(data[7]);
                    invincible = false;
                    // A target value of 2 encodes an invincible enemy. It becomes target 0 with
                    // invincible set and weapon forced to -3.
                    if (target == 2)
                    {
                        invincible = true;
                        target = 0;
                        weapon = -3;
                    }
                    miscoption = Convert.ToInt32(data[8]);
                    version = 0;
                    // Outside edit mode no preview enemy is spawned and the enemyID/nextID lines
                    // at the end are not reached, so the entry keeps only its parsed fields.
                    if (!editmode)
                    {
                        return;
                    }
                    Enemy.nextversion = 0;
                    Enemy.nextupgrade = 0;
                    enemy = Enemy.SpawnAuto(type, subtype, 0);
                    enemy.donothing = true;
                    enemy.spawning = false;
                    enemy.SetOptionNum(miscoption);
                    enemy.position = position;
                }
                enemyID = nextID;
                nextID++;
            }
            /// <summary>
            /// Row layout used here: [0] tag, [1] type, [2] subtype, [3] X, [4] Y, [5] weapon, [6]
            /// ammo percent, [7] target, [8] misc option, [9] version, and for EN5 rows [10]
            /// upgrade. A row with fewer fields makes the indexing throw.
            /// </summary>
            public EnemyQueue(string[] data)
            {
                type = Convert.ToInt32(data[1]);
                subtype = Convert.ToInt32(data[2]);
                position.X = Convert.ToInt32(data[3]);
                position.Y = Convert.ToInt32(data[4]);
                if (IsLevelFlippedVertically())
                {
                    position.Y = playheight - position.Y - 1;
                }
                if (IsLevelFlippedHorizontally())
                {
                    position.X = playwidth - position.X - 1;
                }
                weapon = Convert.ToInt32(data[5]);
                ammopercent = Convert.ToInt32(data[6]);
                if (data[0] == "EN3" || data[0] == "EN2" || data[0] == "EN")
                {
                    if (weapon == 11)
                    {
                        weapon = brickwidth;
                        ammopercent = 100;
                    }
                }
                if (ammopercent == 0)
                {
                    weapon = -3;
                }
                minimumx = (int)position.X - enemyprocessradius;
                target = Convert.ToInt32(data[7]);
                // With the hard-mode "Invinc" option, an entry marked invincible (target 2) is
                // turned into an ordinary target (1) before the invincibility check below, so it
                // never becomes invincible.
                if (hardmode)
                {
                    if (hardoptions.Contains("Invinc"))
                    {
                        if (target == 2)
                        {
                            target = 1;
                        }
                    }
                }
                if (target == 2)
                {
                    invincible = true;
                    target = 0;
                    weapon = -3;
                }
                else
                {
                    invincible = false;
                }
                miscoption = Convert.ToInt32(data[8]);
                version = Convert.ToInt32(data[9]);
                // Rows older than EN5 have no upgrade field, so type 0 enemies reuse miscoption as
                // their upgrade number and other types get 0.
                if (data[0] != "EN5" && type == 0)
                {
                    upgradeoption = miscoption;
                }
                else if (data[0] == "EN5")
                {
                    upgradeoption = Convert.ToInt32(data[10]);
                }
                else
                {
                    upgradeoption = 0;
                }
                if (!editmode)
                {
                    return;
                }
                // This remap of type 1/subtype 0/version 2 to type 0/subtype 1/version 0 happens
                // only past the edit-mode return. Outside edit mode the entry keeps the values
                // read from the row.
                if (type == 1 && subtype == 0 && version == 2)
                {
                    type = 0;
                    subtype = 1;
                    version = 0;
                }
                Enemy.nextversion = version;
                Enemy.nextupgrade = upgradeoption;
                enemy = Enemy.SpawnAuto(type, subtype, 0);
                enemy.donothing = true;
                enemy.spawning = false;
                enemy.shadowmetal = invincible;
                enemy.SetOptionNum(miscoption);
                enemy.SetWeapon(weapon, ammopercent);
                enemy.SetUpgradeNum(upgradeoption);
                enemy.position = position;
                enemyID = nextID;
                nextID++;
            }
            /// <summary>
            /// Takes already-parsed values. minimumx is taken as given, not derived from the
            /// position, but the position is still flipped here, so callers must pass unflipped
            /// coordinates.
            /// </summary>
            public EnemyQueue(int Type, int Subtype, Vector2 Position, int Weapon, int Ammopercent, int MinimumX, int Target, int MiscOption, int UpgradeOption, int Version)
            {
                type = Type;
                subtype = Subtype;
                position = Position;
                if (IsLevelFlippedVertically())
                {
                    position.Y = playheight - position.Y - 1;
                }
                if (IsLevelFlippedHorizontally())
                {
                    position.X = playwidth - position.X - 1;
                }
                weapon = Weapon;
                ammopercent = Ammopercent;
                minimumx = MinimumX;
                if (hardmode)
                {
                    if (hardoptions.Contains("Invinc"))
                    {
                        if (Target == 2)
                        {
                            Target = 1;
                        }
                    }
                }
                if (Target == 2)
                {
                    invincible = true;
                    target = 0;
                    weapon = -3;
                }
                else
                {
                    invincible = false;
                    target = Target;
                }
                miscoption = MiscOption;
                upgradeoption = UpgradeOption;
                version = Version;
                if (!editmode)
                {
                    return;
                }
                Enemy.nextversion = version;
                Enemy.nextupgrade = UpgradeOption;
                enemy = Enemy.SpawnAuto(type, subtype, 0);
                enemy.donothing = true;
                enemy.spawning = false;
                enemy.shadowmetal = invincible;
                enemy.SetOptionNum(miscoption);
                enemy.SetWeapon(weapon, ammopercent);
                enemy.SetUpgradeNum(upgradeoption);
                enemy.position = position;
                enemyID = nextID;
                nextID++;
            }

            // An empty entry, filled in by the caller (e.g. a summoned enemy set as overrideenemy).
            public EnemyQueue()
            {
                enemyID = nextID;
                nextID++;
            }

            //Used for creating a copy of an enemyqueue that can be modified separately. (Used for undoing queue changes)
            public EnemyQueue(EnemyQueue other)
            {
                type = other.type;
                subtype = other.subtype;
                position = other.position;
                // The source position was already flipped on load, so the copy keeps it as is.
                weapon = other.weapon;
                ammopercent = other.ammopercent;
                minimumx = other.minimumx;
                target = other.target;
                miscoption = other.miscoption;
                upgradeoption = other.upgradeoption;
                version = other.version;
                invincible = other.invincible;
                Enemy.nextversion = other.version;
                Enemy.nextupgrade = other.upgradeoption;
                enemy = Enemy.SpawnAuto(type, subtype, 0);
                enemy.donothing = true;
                enemy.spawning = false;
                enemy.shadowmetal = invincible;
                enemy.SetOptionNum(miscoption);
                enemy.SetUpgradeNum(upgradeoption);
                enemy.SetWeapon(weapon, ammopercent);
                enemy.position = position;
                enemyID = other.enemyID;
            }
            /// <summary>
            /// Replaces the preview enemy with a fresh one built from the entry's current fields.
            /// The old one is only flagged deleteimmediately, and enemy must already be non-null
            /// here.
            /// </summary>
            public void RespawnEnemy()
            {
                enemy.deleteimmediately = true;
                Enemy.nextversion = version;
                Enemy.nextupgrade = upgradeoption;
                enemy = Enemy.SpawnAuto(type, subtype, 0);
                enemy.donothing = true;
                enemy.spawning = false;
                enemy.shadowmetal = invincible;
                enemy.SetWeapon(weapon, ammopercent);
                enemy.SetOptionNum(miscoption);
                enemy.SetWeapon(weapon, ammopercent);
                enemy.SetUpgradeNum(upgradeoption);
                enemy.position = position;
            }
            /// <summary>
            /// In the hard-mode menu with the "Invinc" option, invincible entries are reported as
            /// targets, which matches how the constructors convert them when hard mode is on.
            /// </summary>
            public bool IsTarget()
            {
                if (InHardModeMenu())
                {
                    if (hardoptions.Contains("Invinc"))
                    {
                        if (invincible)
                        {
                            return true;
                        }
                    }
                }
                return target == 1;
            }
            /// <summary>
            /// Mirror of IsTarget: under the same hard-mode menu condition, an invincible entry
            /// reports false.
            /// </summary>
            public bool IsInvincible()
            {
                if (InHardModeMenu())
                {
                    if (hardoptions.Contains("Invinc"))
                    {
                        if (invincible)
                        {
                            return false;
                        }
                    }
                }
                return invincible;
            }
            /// <summary>
            /// Returns true when the entry is finished with (spawned, handed to overrideenemy, or
            /// removed by a deleting portal) and false while it is still waiting in a portal.
            /// </summary>
            public bool Update()
            {
                if (inDeletingPortal)
                {
                    // Iterating backwards keeps indices valid if ClearTerrainUnderMetalGround
                    // changes specialobjects. Type 5 tiles locked to this entry are broken, and
                    // type 0 tiles become hard-mode-only with the terrain under them cleared.
                    for (int e = specialobjects.Count() - 1; e >= 0; e--)
                    {
                        if (specialobjects[e].type == 5)
                        {
                            if (specialobjects[e].lockenemyqueue == this)
                            {
                                specialobjects[e].broken = true;
                            }
                        }
                        if (specialobjects[e].type == 0)
                        {
                            if (specialobjects[e].lockenemyqueue == this)
                            {
                                specialobjects[e].hardmodeonly = true;
                                ClearTerrainUnderMetalGround(e, 0);
                            }
                        }
                    }
                    // The entry will never spawn, so it is removed from the total enemy count.
                    totalenemies--;
                    return true;
                }
                if (inPortal)
                {
                    return false;
                }
                // An overrideenemy already exists in the world, so it is only unfrozen and no new
                // enemy is spawned.
                if (overrideenemy != null)
                {
                    overrideenemy.donothing = false;
                    return true;
                }
                // The frozen preview (present only when one was created) is discarded before the
                // live enemy replaces it.
                if (enemy != null)
                {
                    enemy.deleteimmediately = true;
                }
                Enemy.nextversion = version;
                Enemy.nextupgrade = upgradeoption;
                // The stored X is relative to the camera. Adding camera here converts it to world
                // space, and the change to position is permanent for this entry.
                position.X += camera;
                // totalframes is zeroed only for the SpawnAuto call, so the spawn sees frame 0,
                // and is then restored so the global frame count is not lost.
                ulong totalframesBak = totalframes;
                totalframes = 0;
                enemy = Enemy.SpawnAuto(type, subtype, 0, position, true);
                totalframes = totalframesBak;
                if (!(enemy is Hixant))
                {
                    enemy.isTarget = (target == 1);
                }
                enemy.shadowmetal = invincible;
                // Weapon 15 always spawns with full ammo, and this overwrites the stored
                // ammopercent.
                if (weapon == 15)
                {
                    ammopercent = 100;
                }
                // The offset between where the queue wants the enemy and where it actually spawned
                // is applied to both position and pentagoncenter, so the whole shape moves
                // together.
                if (enemy is DayeloTeleport)
                {
                    Vector2 move = position - enemy.position;
                    enemy.position += move;
                    (enemy as DayeloTeleport).pentagoncenter += move;
                }
                enemy.SetOptionNum(miscoption);
                enemy.SetWeapon(weapon, ammopercent);
                enemy.SetUpgradeNum(upgradeoption);
                enemy.weapondropsub = 0;
                // The loop is bounded by the shorter of the two lists. If the weapon appears more
                // than once, the last match sets weapondropsub.
                for (int b = 0; b < Math.Min(enemy.weapondroplist.Length, enemy.weapondropsublist.Length); b++)
                {
                    if (weapon == enemy.weapondroplist[b])
                    {
                        enemy.weapondropsub = enemy.weapondropsublist[b];
                    }
                }
                enemy.weapondrop2 = -1;
                // Tiles locked to this queue entry are relinked to the live enemy, and the queue
                // reference is cleared. A hard-mode-only tile marks the enemy as a metal target
                // only when hard mode is on.
                foreach (SpecialTile specialTile in specialobjects)
                {
                    if (specialTile.lockenemyqueue == this)
                    {
                        specialTile.lockenemyqueue = null;
                        specialTile.lockenemy = enemy;
                        if (!specialTile.hardmodeonly || hardmode)
                        {
                            enemy.isMetalTarget = true;
                        }
                    }
                }
                // An enemy flagged noaddtoenemycounter that arrives through a portal is taken back
                // out of totalenemies.
                if (wasInPortal && enemy.noaddtoenemycounter)
                {
                    totalenemies--;
                }
                return true;
            }
        }

        /// <summary>
        /// Holds one undoable step. The reversed flag picks the direction: false restores the old
        /// state, true reapplies the new one.
        /// </summary>
        public class UndoData
        {
            public int type;
            public List<EnemyQueue> oldqueue;   //For enemy queue changes
            public List<EnemyQueue> enemyqueue;
            public List<Vector2> landtoupdate;  //For terrainmap changes
            public List<Vector3> landtochange;
            public List<SpecialTile> specialtilesold;
            public List<SpecialTile> specialtiles;
            /// <summary>
            /// Used only when redoing: terrain cells in landtochange become 1 if true and 0 if
            /// false. Undo writes each cell's stored Z value instead.
            /// </summary>
            public bool createland;

            public void UpdateEnemies(bool reversed)
            {
                if (!reversed)
                {
                    // A new list is built so that later edits to Main.enemyqueue do not change the
                    // stored snapshot. The EnemyQueue objects themselves are shared, not cloned.
                    Main.enemyqueue = new List<EnemyQueue>(oldqueue);
                }
                else
                {
                    Main.enemyqueue = new List<EnemyQueue>(enemyqueue);
                }
            }

            public void UpdateLand(bool reversed)
            {
                foreach (Vector2 data in landtoupdate)
                {
                    // Each changed cell is queued in the update bucket for its screen-width
                    // column. With X 1500 and screenwidth 640, the cell goes to bucket 2.
                    terrainmapupdates[(int)data.X / screenwidth].Add(data);
                }
                if (!reversed)
                {
                    UpdateMetalBlocks(specialtilesold);

                    foreach (Vector3 terrain in landtochange)
                    {
                        // Cells holding a value above 1 are never overwritten in either direction.
                        // Only the 0/1 values are restored.
                        if (terrainmap[(int)terrain.X, (int)terrain.Y] > 1)
                        {
                            continue;
                        }
                        terrainmap[(int)terrain.X, (int)terrain.Y] = (byte)terrain.Z;
                    }
                }
                else
                {
                    UpdateMetalBlocks(specialtiles);

                    foreach (Vector3 terrain in landtochange)
                    {
                        if (terrainmap[(int)terrain.X, (int)terrain.Y] > 1)
                        {
                            continue;
                        }
                        terrainmap[(int)terrain.X, (int)terrain.Y] = createland ? (byte)1 : (byte)0;
                    }
                }
                
                // Decoration is rebuilt after the terrain edits so it matches the restored land.
                PlaceDecorationTiles(true, bg.decorationtype, true, 0);
            }

            /// <summary>
            /// Makes the saved tiles in specialobjects match list. Existing saved tiles are kept
            /// only when they are type 0 with an exact match in list, and then any saved tile in
            /// list that is not already present is created.
            /// </summary>
            private void UpdateMetalBlocks(List<SpecialTile> list)
            {
                bool replace = false;
                // This pass runs backwards because RemoveSpecialTile(e) shifts later indices.
                // Unsaved tiles are never touched.
                for (int e = specialobjects.Count() - 1; e >= 0; e--)
                {
                    if (specialobjects[e].save)
                    {
                        replace = false;
                        if (specialobjects[e].type == 0)
                        {
                            for (int j = 0; j < list.Count(); j++)
                            {
                                // enemyTypeDifferent ends true only when both locks are null or
                                // both point to the same EnemyQueue. Only then does a same-type
                                // tile at the same rect X/Y count as a match.
                                bool enemyTypeDifferent = true;
                                if (list[j].lockenemyqueue == null != (specialobjects[e].lockenemyqueue == null))
                                {
                                    enemyTypeDifferent = false;
                                }
                                if (list[j].lockenemyqueue != null && specialobjects[e].lockenemyqueue != null)
                                {
                                    if (list[j].lockenemyqueue != specialobjects[e].lockenemyqueue)
                                    {
                                        enemyTypeDifferent = false;
                                    }
                                }
                                if (list[j].type == specialobjects[e].type && list[j].rect.X == specialobjects[e].rect.X && list[j].rect.Y == specialobjects[e].rect.Y)
                                {
                                    if (enemyTypeDifferent)
                                    {
                                        replace = true;
                                    }
                                }
                            }
                        }
                        // A saved tile of any type other than 0 never matches, so it is always
                        // removed here and then recreated from list in the next pass.
                        if (!replace)
                        {
                            RemoveSpecialTile(e);
                        }
                    }
                }
                foreach (SpecialTile special in list)
                {
                    if (special.save)
                    {
                        replace = false;
                        if (special.type == 0)
                        {
                            for (int j = 0; j < specialobjects.Count(); j++)
                            {
                                bool enemyTypeDifferent = true;
                                if (specialobjects[j].lockenemyqueue == null != (special.lockenemyqueue == null))
                                {
                                    enemyTypeDifferent = false;
                                }
                                if (specialobjects[j].lockenemyqueue != null && special.lockenemyqueue != null)
                                {
                                    if (specialobjects[j].lockenemyqueue != special.lockenemyqueue)
                                    {
                                        enemyTypeDifferent = false;
                                    }
                                }
                                if (specialobjects[j].type == special.type && specialobjects[j].rect.X == special.rect.X && specialobjects[j].rect.Y == special.rect.Y)
                                {
                                    if (enemyTypeDifferent)
                                    {
                                        replace = true;
                                    }
                                }
                            }
                        }
                        if (!replace)
                        {
                            CreateSpecialTile(special);
                        }
                    }
                }
                // After the sync, animation1 is reset to 1 on every tile except type 2.
                foreach (SpecialTile special in specialobjects)
                {
                    if (special.type != 2)
                    {
                        special.animation1 = 1f;
                    }
                }
            }
        }

        /// <summary>
        /// Holds a single checkpoint in static fields. Load assumes Create has run, because the
        /// weapons and ammo arrays are only allocated there.
        /// </summary>
        public static class Checkpoint
        {
            /// <summary>
            /// Saved by Create, but Load sets Scoring.score to 0 instead of restoring it.
            /// </summary>
            private static int score;
            public static string name;
            private static int hp;
            private static int damagetaken;
            private static int enemieskilled;
            private static int[] weapons;
            private static int[] ammo;
            public static bool loaded;

            public static void Create(string Name)
            {
                score = Scoring.score;
                name = Name;
                hp = player.hitpoints;
                damagetaken = damagethisround;
                enemieskilled = killsthisround;
                weapons = new int[3];
                ammo = new int[3];
                // Only the first three weapon slots and their ammo are stored.
                for (int a = 0; a < 3; a++)
                {
                    weapons[a] = player.weapon[a];
                    ammo[a] = player.ammo[a];
                }
            }
            public static void Load()
            {
                Scoring.score = 0;
                // The restored HP gets a 25-point bonus, capped at the maximum: with hp 90 and a
                // maximum of 100, 115 is cut to 100.
                player.hitpoints = hp + 25;
                if (player.hitpoints > player.GetMaxHP())
                {
                    player.hitpoints = player.GetMaxHP();
                }
                damagethisround = damagetaken;
                killsthisround = enemieskilled;
                for (int a = 0; a < 3; a++)
                {
                    player.weapon[a] = weapons[a];
                    player.ammo[a] = ammo[a];
                }
                loaded = true;
            }
            /// <summary>
            /// Only the name and loaded flag are reset. The stored stats stay until the next Create
            /// overwrites them.
            /// </summary>
            public static void Clear()
            {
                name = "";
                loaded = false;
            }
        }

        public partial class PlayerShot
        {
            public int shottype;
            public int shottypemod;
            public int shotnum;
            public bool delete;
            public Vector2 position;
            public Vector2 position2;
            public Vector2 positionabsolute;
            /// <summary>
            /// The position from the previous call, paired with positionabsolute to give the
            /// segment that barriers are tested against.
            /// </summary>
            public Vector2 positionabsolutelastframe;
            public Vector2 speed;
            public float relativespeed = 0f;
            public float angle;
            public int time;
            public Rectangle graphic;
            public Rectangle graphic2;
            public bool bluractive = false;
            public Color color;
            public Vector2 scale;
            public Vector2 scale2;
            public bool noupdate = false;
            public bool timeslowimmune;
            public int radius = 5;
            public int damage = 1;
            public float knockback = 1f;
            public Vector2 knockbackdirection = Vector2.Zero;
            /// <summary>
            /// Frames left to live. Update decrements it and deletes the shot once it reaches 0.
            /// </summary>
            public int timer = 300;
            public float hitintensity = 1f;
            public bool hitdistort = true;
            public bool deletewhenoffscreen = true;
            public bool detonate;
            public int framesuntildetonation;
            public int reflecttime;
            public int shotid;
            public bool nosound;
            public bool piercedefense;
            public bool nolaser;
            public bool stuck;
            public int firingrate;
            public bool isRemote;
            public bool piercebarriers;
            public bool underwater;
            public bool lightningbased;
            public bool plasmabased;
            public bool bounceonwater = false;
            public bool overridedraw = false;
            public bool ownedbyenemy = false;
            /// <summary>
            /// A snapshot of the player's whole weapon loadout taken at creation, so later loadout
            /// changes do not alter how this shot homes or sounds.
            /// </summary>
            public int[] originalshottypes = new int[0];
            /// <summary>
            /// Overwritten for Boki by the constructor and set to -1 by Init.
            /// </summary>
            public int framesuntilshot = 7;
            public SavantWindow currentwindow;
            public int tornadodelay = 70;
            public bool createWindow = true;
            public float distancetravelled = 0f;

            private static SoundEffectInstance zap;
            /// <summary>
            /// The shot adds itself to playershots in every case. While exiting the game it skips
            /// reading the player's weapon state.
            /// </summary>
            public PlayerShot()
            {
                if (player is Boki)
                {
                    framesuntilshot = Boki.numwindupframes * 2;
                }
                if (!exitinggame)
                {
                    shottype = player.weapon[player.currentweapon];
                    shottypemod = player.weaponmod[player.currentweapon];
                    shotid = NewShotID();
                    shotnum = player.shotnum;
                    // Because this is a virtual call from the base constructor, a subclass
                    // override runs before that subclass's own constructor body has executed.
                    SetShotDelay();
                    bluractive = false;
                    angle = MathHelper.ToRadians((float)player.shootangle);
                    originalshottypes = new int[player.weapon.Length];
                    player.weapon.CopyTo(originalshottypes, 0);
                }
                playershots.Add(this);
            }
            public virtual void SetShotDelay()
            {
            }
            /// <summary>
            /// Init expects the constructor to have already filled shottype, shotid and
            /// originalshottypes, since positioning, homing and sounds read them.
            /// </summary>
            public virtual void Init()
            {
                player.shootFrame = Boki.numwindupframes * 2;
                if (player is Savant && !(this is SavantWindow || this is ExchikkaliburWeapon || this is ExchikkaliburArrow || this is GomotraRoll ||
                    (this is AstralDrill && (this as AstralDrill).arikan != null)))
                {
                    if (createWindow)
                    {
                        // The current weapon is mapped to a window number: 18 becomes 10, any
                        // other value of 10 or more becomes -1, and the cutscene spell circle
                        // always uses 2.
                        int winWeapNum = player.weapon[player.currentweapon];
                        if (winWeapNum == 18)
                        {
                            winWeapNum = 10;
                        }
                        else if (winWeapNum >= 10)
                        {
                            winWeapNum = -1;
                        }
                        if (this is SavantCutsceneSpellCircle)
                        {
                            winWeapNum = 2;
                        }
                        currentwindow = new SavantWindow(player as Savant, winWeapNum);
                        currentwindow.Init();
                        if (this is PlayerReflector)
                        {
                            currentwindow.window.reflecttime = 10;
                        }
                        if (this is ProfaneEdict)
                        {
                            (this as ProfaneEdict).parentshot = currentwindow.window;
                        }

                        // Windows not deleted offscreen may sit outside the play area, so their
                        // position is wrapped with Loop before the shot starts there.
                        if (!currentwindow.deletewhenoffscreen)
                        {
                            position = Loop(currentwindow.position);
                        }
                        else
                        {
                            position = currentwindow.position;
                        }

                        if (this is SavantCutsceneSpellCircle)
                        {
                            currentwindow.window.overridegraphic = 19;
                        }
                        // From here on, currentwindow refers to the window's own window object,
                        // not the SavantWindow that was created.
                        currentwindow = currentwindow.window;
                    }
                }
                else
                {
                    position = player.position;
                    position += player.handpos;
                }
                framesuntilshot = -1;
                positionabsolutelastframe = positionabsolute;
                positionabsolute = position - new Vector2(camera, 0f);
                // These shot types keep the angle they already have, and every other type is
                // re-aimed from the player's shoot angle.
                if (!((this is AstralDrill) || (this is CombinedShotSavant) || (this is Drill) || (this is TornadoS)))
                {
                    angle = MathHelper.ToRadians((float)player.shootangle);
                }
                if (!(player is Savant))
                {
                    // Non-Savant shots home only while the player is on the ground. A combined
                    // shot (type -1) is excluded if its loadout has 3, 8 or 5, or has 4 while
                    // underwater.
                    if (shottype == -1)
                    {
                        if (player.onground && !originalshottypes.Contains(3) && !originalshottypes.Contains(8) && !originalshottypes.Contains(5) && !(originalshottypes.Contains(4) && IsUnderWater(position)))
                        {
                            angle += HomingAngle(position, angle, 0.3f, 150f, shotid);
                        }
                    }
                    else
                    {
                        // A single shot is excluded for types 3, 2, 8 and 5, and for type 4
                        // underwater. Type 2 blocks homing here but not for combined shots.
                        if (player.onground && shottype != 3 && shottype != 2 && shottype != 8 && shottype != 5)
                        {
                            if (!(shottype == 4 && IsUnderWater(position)))
                            {
                                angle += HomingAngle(position, angle, 0.3f, 150f, shotid);
                            }
                        }
                    }
                }
                else
                {
                    if (currentwindow != null)
                    {
                        // Type 4 windows pass a larger limit of 0.4 but halve the correction.
                        // Every other Savant case passes 0.1.
                        if (currentwindow.type == 4)
                        {
                            angle += HomingAngle(position, angle, 0.4f, 150f, shotid) / 2f;
                        }
                        else
                        {
                            angle += HomingAngle(position, angle, 0.1f, 150f, shotid);
                        }
                    }
                    else
                    {
                        angle += HomingAngle(position, angle, 0.1f, 150f, shotid);
                    }
                }
                time = 0;
                delete = false;
                scale = Vector2.One;
                scale2 = Vector2.One;
                color = Color.White;
                if (!(this is CombinedShotSpawnerBokiDelay))
                {
                    // A Boki loadout holding 7, 8 and 2 together plays one "shing" in place of the
                    // per-weapon sounds. A Savant loadout containing 6 plays no launch sound here.
                    if (player is Boki && originalshottypes.Contains(7) && originalshottypes.Contains(8) && originalshottypes.Contains(2))
                    {
                        Sound.Play("shing", 0.6f, 0.9f);
                    }
                    else if (originalshottypes.Length > 0)
                    {
                        if (!(player is Savant && originalshottypes.Contains(6)))
                        {
                            if (player is Boki)
                            {
                                PlaySoundsBoki(originalshottypes, 1f);
                            }
                            else
                            {
                                PlaySoundsSavant(originalshottypes, 1f);
                            }
                        }
                    }
                    // Called without splash, so a shot created underwater takes on that state
                    // quietly instead of splashing on its first frame.
                    UnderwaterCheck(false);
                }
            }

            public void SetSpeedRelativeToPlayer(Player player)
            {
                // relativespeed always ends up as 1 here.
                float multamt = 1;
                relativespeed = multamt;
            }

            public virtual void Update()
            {
                timer--;
                position += speed;
                if (damage > 0)
                {
                    // Shots with zero or negative damage never test for enemy hits. A hit routes
                    // to CollisionEnemy, which by default deletes the shot.
                    if (CollisionRadiusEnemy(position, radius, damage, shotid, originalshottypes, piercedefense, knockback, knockbackdirection, hitintensity, hitdistort) != 0)
                    {
                        CollisionEnemy();
                    }
                }
                UnderwaterCheck(true);
                // The water check runs before deletion, so a shot crossing the surface on its last
                // frame still splashes.
                if (timer <= 0 || (!OnScreen(position) && deletewhenoffscreen))
                {
                    delete = true;
                    return;
                }
            }

            /// <summary>
            /// Acts only on crossings: entering water splashes once and sets underwater, and
            /// leaving splashes once and clears it.
            /// </summary>
            public void UnderwaterCheck(bool splash)
            {
                if (IsUnderWater(position))
                {
                    if (!underwater)
                    {
                        if (splash)
                        {
                            WaterSplash(position.X, 0.5f, false);
                        }
                        // Bouncing shots reflect off water that is not lava. The speed is damped
                        // by 2% and forced upward by at least 0.3: a Y speed of 0.2 becomes -0.196
                        // and then -0.3.
                        if (bounceonwater)
                        {
                            if (!waterIsLava)
                            {
                                speed.Y = -speed.Y;
                                speed *= 0.98f;
                                if (speed.Y > -0.3f)
                                {
                                    speed.Y = -0.3f;
                                }
                                if (position.Y > waterlevel)
                                {
                                    position.Y = waterlevel;
                                    position2 = position;
                                }
                                // Returning here leaves underwater false, so a shot that is still
                                // below the surface bounces again on the next check.
                                return;
                            }
                        }
                        underwater = true;
                    }
                }
                else
                {
                    if (underwater)
                    {
                        if (splash)
                        {
                            WaterSplash(position.X, 0.5f, true);
                        }
                        underwater = false;
                    }
                }
            }

            public void HandleBarriers()
            {
                // The absolute positions are updated before the early return, so the segment stays
                // correct even for shots that ignore barriers.
                positionabsolutelastframe = positionabsolute;
                positionabsolute = position - new Vector2(camera, 0);
                if (isRemote || piercebarriers || noupdate)
                {
                    return;
                }
                for (int e = 0; e < specialobjects.Count(); e++)
                {
                    // Type 1 special objects act as barriers. The shot is flagged for deletion if
                    // its movement segment this frame crosses the barrier line pos1 to pos2.
                    if (specialobjects[e].type == 1)
                    {
                        if (BarrierCheck(specialobjects[e], this,
                            positionabsolute,
                            positionabsolutelastframe,
                            new Vector2(specialobjects[e].pos1.X, specialobjects[e].pos1.Y),
                            new Vector2(specialobjects[e].pos2.X, specialobjects[e].pos2.Y),
                            true))
                        {
                            delete = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Flags the shot for deletion and emits two slow particles and three faster ones at
            /// the impact point.
            /// </summary>
            public virtual void Collision(bool isenemy)
            {
                relativespeed = 0;
                delete = true;
                for (int a = 0; a < 2; a++)
                {
                    new Particle(position, new Vector2(Convert.ToSingle(rand.Next(-10, 11)) / 8f, Convert.ToSingle(rand.Next(-10, 11)) / 8f), 2, 0.5f, 4f, Color.White, Color.Black, rand.Next(-10, 10), rand.Next(5, 15));
                }
                for (int a = 0; a < 3; a++)
                {
                    new Particle(position, new Vector2(Convert.ToSingle(rand.Next(-20, 21)) / 8f, Convert.ToSingle(rand.Next(-20, 21)) / 8f), 2, 1f, 0f, Color.White, Color.Black, rand.Next(-10, 10), rand.Next(15, 25));
                }
            }
            public virtual void CollisionEnemy()
            {
                Collision(true);
            }
            public virtual void Delete()
            {
            }
            public virtual void NotCollision()
            {
            }

            public bool OnScreen(Vector2 position)
            {
                // The visible area runs from X 0 to screenwidth/camerazoom, and in Y from 150
                // above cameray to 50 below the zoomed screen height.
                if (position.X < 0)
                {
                    return false;
                }
                if (position.Y < -150 + cameray)
                {
                    return false;
                }
                if (position.X > screenwidth / camerazoom)
                {
                    return false;
                }
                if (position.Y > screenheight / camerazoom + 50 + cameray)
                {
                    return false;
                }
                return true;
            }

            public void Bounce(float speedmult, bool deletable)
            {
                // Terrain is sampled in a square whose half-size grows with speed: speed 4 gives
                // ceil(4/2+3) = 5, an 11×11 grid. Summing the offsets of the solid cells gives a
                // vector pointing toward the terrain.
                Vector2 toaverage = new Vector2();
                float speedtotal = (float)Math.Sqrt(speed.X * speed.X + speed.Y * speed.Y);
                int usradius = (int)Math.Ceiling(speedtotal / 2 + 3);
                for (int b = -usradius; b < usradius + 1; b++)
                {
                    for (int d = -usradius; d < usradius + 1; d++)
                    {
                        if (TerrainCheckCamera(position + new Vector2(b, d)))
                        {
                            toaverage += new Vector2(b, d);
                        }
                    }
                }
                speedtotal *= speedmult;
                if (deletable)
                {
                    // Deletable shots vanish when the damped speed drops below 1 or when no
                    // terrain was found around them to bounce from.
                    if (Math.Abs(speedtotal) < 1 || (toaverage.X == 0 && toaverage.Y == 0))
                    {
                        delete = true;
                        return;
                    }
                }
                float newangle = AngleTo(Vector2.Zero, toaverage);
                angle = AngleTo(Vector2.Zero, speed);
                // This simplifies to 2·newangle − angle + π, which reflects the travel direction
                // across the surface line perpendicular to the terrain direction. A slight homing
                // correction is then applied.
                angle = (float)(0.5f * (-2f * angle + 4f * newangle + Math.PI) + (Math.PI / 2));
                angle += HomingAngle(position, angle, 1f, 450f, 250f, 0f, shotid);
                speed = new Vector2((float)Math.Cos(angle) * speedtotal, (float)Math.Sin(angle) * speedtotal);
                // Stepping once along the new heading moves the shot away from the terrain it just
                // hit. position2 is moved by the same amount.
                position += speed;
                position2 += speed;
            }

            /// <summary>
            /// Shorthand overload that passes -1 and 0 for the two extra parameters of the full
            /// HomingAngle.
            /// </summary>
            public static float HomingAngle(Vector2 position, float angle, float anglemax, float distanceratio, int shotid)
            {
                return HomingAngle(position, angle, anglemax, distanceratio, -1f, 0f, shotid);
            }
        }
    }
}
