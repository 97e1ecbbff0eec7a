/*
 * Keeps the world's collectible items in one static list, moves and draws them each frame, and
 * hands the one the player collects its effect. Pickup.Init appends each new pickup to
 * itempickups, and the Items constructor creates that list, so it has to run before any pickup is
 * made. Items.Update runs each pickup's Update and drops those that return true. PickUpItems
 * gathers the candidates in range of Main.player and collects the one horizontally nearest. A
 * pickup fades in from fadepercent 1 to 0, falls and settles only at 0, and after delete fades
 * back past 1 until Update reports it finished. WeaponPickup, HealthPickup, AmmoPickup and
 * MiscPickup override PickUp, Update, Draw and Collide to give their effect to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace kitty
{
    /// <summary>
    /// Owns the shared pickup list and the power-up tables, and nests every pickup class that lives
    /// in that list.
    /// </summary>
    public class Items
    {
        /// <summary>
        /// Shared by every pickup. Pickup.Update walks it for spacing, so each pickup sees all the
        /// others. Constructing a new Items replaces it with an empty list, which drops every
        /// existing pickup.
        /// </summary>
        public static List<Pickup> itempickups;

        /// <summary>
        /// Both lists start empty. Any pickup created before this has run would find itempickups
        /// null in Init.
        /// </summary>
        public Items()
        {
            itempickups = new List<Pickup>();
            weaponstopickup = new List<Pickup>();

        }

        /// <summary>
        /// Walks the list from the end so that RemoveAt(i) only shifts entries that have already
        /// been visited.
        /// </summary>
        public void Update()
        {

            Pickup item;

            for (int i = itempickups.Count - 1; i >= 0; i--)
            {
                item = itempickups[i];
                // Update returns true once a deleted pickup has faded past fully transparent, or
                // when an astral cutscene ends. The entry is removed here and not drawn again.
                if (item.Update())
                    itempickups.RemoveAt(i);

            }
            

        }
        /// <summary>
        /// Scratch list of candidates for one PickUpItems call. It is emptied once the nearest
        /// candidate has been chosen.
        /// </summary>
        List<Pickup> weaponstopickup;

        /// <summary>
        /// Collects at most one pickup per call. slot is passed on to PickUp as the preferred
        /// weapon slot. isNotAutoPickup marks a manual pickup, autoequip switches to a newly filled
        /// slot, and ignoreweapons leaves weapons out. The result is true only when the chosen
        /// pickup set delete, meaning it was actually consumed.
        /// </summary>
        public bool PickUpItems(int slot, bool isNotAutoPickup, bool autoequip, bool ignoreweapons)
        {
            Pickup item;
            WeaponPickup weapon;
            AmmoPickup ammo;
            for (int i = itempickups.Count - 1; i >= 0; i--)
            {
                item = itempickups[i];
                // The exact type is compared, so a class derived from WeaponPickup or AmmoPickup
                // would go to the last branch and be checked as a plain pickup.
                if (item.GetType() == typeof(WeaponPickup))
                {
                    weapon = (WeaponPickup)itempickups[i];

                    bool usedAlready = false;
                    // usedAlready is true when one of the three slots already holds this weapon
                    // type, so collecting it would only add ammo. Type 22 is always treated as not
                    // held.
                    if (Main.player.weapon[0] == weapon.type || Main.player.weapon[1] == weapon.type || Main.player.weapon[2] == weapon.type)
                        usedAlready = true;
                    if (weapon.type == 22)
                        usedAlready = false;


                    // A weapon qualifies only when fully faded in, in range and not yet picked up.
                    // A weapon the player dropped is skipped unless it stacks with a held weapon
                    // or the pickup is manual, so a swap does not grab the old weapon straight
                    // back.
                    if (weapon.fadepercent == 0 && weapon.InRange(Main.player.position) && (!weapon.playerdropped || usedAlready || isNotAutoPickup) && !weapon.pickedup && !ignoreweapons)
                        weaponstopickup.Add(weapon);
                }
                else if (item.GetType() == typeof(AmmoPickup))
                {
                    ammo = (AmmoPickup)itempickups[i];
                    // Ammo is offered only when the current slot holds a weapon (index 0 or more)
                    // and that slot is below Main.maxammo, because AmmoPickup only fills the
                    // current slot.
                    if (ammo.fadepercent == 0 && ammo.InRange(Main.player.position) && Main.player.ammo[Main.player.currentweapon] < Main.maxammo && Main.player.weapon[Main.player.currentweapon] >= 0 && !ammo.pickedup)
                        weaponstopickup.Add(ammo);
                }
                else
                    if (item.fadepercent == 0 && item.delete == false && item.InRange(Main.player.position) && !item.pickedup)
                    weaponstopickup.Add(item);
            }

            if (weaponstopickup.Count() > 0)
            {
                Pickup newitem = weaponstopickup[0];
                // Starting dis at 100 and using a strict < means the nearest horizontal distance
                // wins and ties keep the earlier entry. Example: candidates at |dx| 30 and 10 give
                // the one at 10. The list was filled from the back of itempickups, so ties favour
                // the pickup added later.
                float dis = 100;
                float change;

                foreach (Pickup candidate in weaponstopickup)
                {
                    change = Math.Abs(Main.player.position.X - candidate.position.X);
                    if (change < dis)
                    {
                        dis = change;
                        newitem = candidate;
                    }
                }

                // Emptied before the effect runs, so the next call starts from an empty list
                // whatever PickUp does.
                weaponstopickup.Clear();
                newitem.PickUp(slot, isNotAutoPickup, autoequip);

                // A weapon can be refused, for example when a cheat is active, when the astral
                // enemies are present, or on an auto-pickup onto a different weapon. In that case
                // delete and pickedup stay false, the item stays collectable, and false is
                // returned.
                if (newitem.delete)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Every pickup receives both textures. Only the Exchikkalibur drawing in WeaponPickup uses
        /// shotgraphic.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
        {
            foreach (Pickup item in itempickups)
                item.Draw(spriteBatch, itemgraphic, shotgraphic);
        }


        /// <summary>
        /// Maps one id space to three tables: 0 to 9 index weaponcolorsmain, 10 to 99 index
        /// auracolorsEX from 0, and 100 and up index powerupbarcolors from 0. Example: 103 gives
        /// powerupbarcolors[3], which is Color.Red.
        /// </summary>
        public static Color GetItemColor(int item)
        {
            if (item <= 9)
                return Main.weaponcolorsmain[item];
            if (item < 100)
                return Main.auracolorsEX[item - 10];
            return powerupbarcolors[item - 100];
        }

        /// <summary>
        /// Matches the ten Powerups entries and the ten entries in each table below.
        /// </summary>
        public static int numpowerups = 10;

        /// <summary>
        /// Power-up ids, in the order of powerupnames; they index Player.powerups.
        /// </summary>
        public enum Powerups { PowerKick, SuperSpeed, Shield, HellfireCircle, ShadowMetal, SpaceJump, Buzzsaw, FreezeTalisman, FlameTalisman, OmegaWeapon }

        /// <summary>
        /// Weapon ids named by the code: 2 is the rocket, 16 the thunder, 17 the fighting moves
        /// (hadoken and shoryuken), 18 the Astral Blade, 19 the Underworld Fire, 25 the pentacle
        /// (free under the LightDark cheat), and 26 to 28 the holy weapons.
        /// </summary>
        public enum Weapons { BioMissile = 2, Thunderholt = 16, Boku = 17, Sword = 18, Kamaitachi = 19, Light_Dark = 25, Druid = 26, Mlo = 27, Pyryn = 28 }

        /// <summary>
        /// Bounds of the special weapon ids, from the first evil weapon (19) to the last holy one
        /// (28).
        /// </summary>
        public enum Ids { DEMONIC = 19, COSMIC = 28 }
        /// <summary>
        /// Indexed by the Powerups id. MiscPickup.PickUp shows the entry as the floating text.
        /// </summary>
        public static string[] powerupnames = new string[] { "Power Kick", "Super Speed", "Shield", "Hellfire Circle", "Shadow Metal", "Space Jump", "Buzzsaw", "Freeze Talisman", "Flame Talisman", "Omega Weapon" };
        /// <summary>
        /// Full duration of each power-up, in the units of Player.powerups. MiscPickup adds a
        /// percentage of this value and caps the counter at it. OmegaWeapon gets 1200 * 4 = 4800.
        /// </summary>
        public static int[] poweruptimes = new int[] { 1200, 900, 1600, 1000, 1200, 1800, 1400, 1800, 1200, 1200 * 4 };
        /// <summary>
        /// powerupcolors1 and powerupcolors2 become a MiscPickup's color1 and color2, used for its
        /// squares and its pickup text.
        /// </summary>
        public static Color[] powerupcolors1 = new Color[] { Color.Orange, Color.Aqua, Color.Green, Color.Red, Color.Gray, Color.Magenta, Color.Silver, Color.White, Color.White, Color.Red };
        public static Color[] powerupcolors2 = new Color[] { Color.Red, Color.Blue, Color.White, Color.Black, Color.Yellow, Color.Purple, Color.Yellow, Color.Aqua, Color.Orange, Color.Magenta };

        /// <summary>
        /// Read by GetItemColor for ids 100 and up, indexed by id minus 100.
        /// </summary>
        public static Color[] powerupbarcolors = new Color[]{ Color.Orange,
                                            new Color(50, 150, 255),
                                            Color.LightGreen,
                                            Color.Red,
                                            Color.Gray,
                                            Color.Magenta,
                                            Color.Yellow,
                                            Color.White,
                                            new Color(255, 100, 100),
                                            new Color(255, 0, 128)};

        /// <summary>
        /// Base for everything in itempickups. It keeps the fade-in, settle, expire and fade-out
        /// cycle and the shared draw helpers. Subclasses apply their effect in PickUp and draw
        /// themselves in Draw.
        /// </summary>
        public class Pickup
        {
            /// <summary>
            /// Cells in the item texture, each 256 by 256. They are drawn with origin (128, 128),
            /// so they are centred on the pickup.
            /// </summary>
            public static Rectangle soulrect = new Rectangle(896 * 2, 896 * 2, 256, 256);
            public static Rectangle metalrect = new Rectangle(512 * 2, 896 * 2, 256, 256);

            /// <summary>
            /// poweruprect is the filled square and poweruprectthin its outline. DrawPowerup and
            /// DrawMetalItem layer them.
            /// </summary>
            public static Rectangle poweruprect = new Rectangle(0, 896 * 2, 256, 256);
            public static Rectangle poweruprectthin = new Rectangle(128 * 2, 896 * 2, 256, 256);


            /// <summary>
            /// position is the point the pickup rests on: terrain is probed 2 px below it and the
            /// sprites are lifted by groundoffset * size. speed.Y gains 0.08 per settled frame up
            /// to 4, and speed.X loses 2% per frame.
            /// </summary>
            public Vector2 position, speed;
            /// <summary>
            /// Source cell of the icon. It is Rectangle.Empty for the weapon types whose emblem
            /// Draw builds from other cells.
            /// </summary>
            public Rectangle graphic;
            /// <summary>
            /// flash halves alpha during half of each 10-frame cycle once the timer reaches 180.
            /// delete starts the fade-out that ends with Update returning true.
            /// </summary>
            public bool flash, delete;
            /// <summary>
            /// fadepercent is 1 when invisible and 0 when settled. Pickup checks and physics only
            /// run at exactly 0. pulse rises 0.01 per frame, and its fractional part drives the
            /// expanding ring over 100 frames.
            /// </summary>
            public float rotation, pulse, fadepercent;
            /// <summary>
            /// Settled frames left before the pickup deletes itself. Init sets 900.
            /// </summary>
            public int timer;

            /// <summary>
            /// Scale for drawing and for spacing: two pickups are pushed apart while closer than
            /// (size + other.size) * 16 pixels.
            /// </summary>
            public float size;

            /// <summary>
            /// Set by the base PickUp. The draw helpers then shrink the sprite as it fades out
            /// instead of enlarging it.
            /// </summary>
            public bool pickedup;

            /// <summary>
            /// Terrain stops the fall only when position.Y is at or below this value, unless the
            /// play area loops vertically.
            /// </summary>
            public float thresholdy;
            public Color color1, color2;

            /// <summary>
            /// Captured once in Init. A pickup that spawns inside lava is not held at the lava
            /// surface.
            /// </summary>
            bool outsidelava;
            /// <summary>
            /// Horizontal squash and flip for metal items. DrawMetalItem computes it before its
            /// DrawGraphic calls, which read it.
            /// </summary>
            float xscale;

            /// <summary>
            /// The drawn sprite is lifted by groundoffset * size / 4 (or / 6 in DrawGraphic) so it
            /// sits above position.
            /// </summary>
            public static int groundoffset = 90;
            public static float soulsize = 0.8f;

            /// <summary>
            /// Half-extents of the InRange box: 32 * 1.25 = 40 px across and 80 px up or down.
            /// </summary>
            public static Vector2 range = new Vector2(32 * 1.25f, 32 * 1.25f * 2);

            /// <summary>
            /// Does not register the pickup. Subclass constructors call their own Init, and when
            /// that Init returns early the object never enters itempickups, so it is never updated
            /// or drawn.
            /// </summary>
            public Pickup()
            {

            }

            public Pickup(Vector2 newposition)
            {
                Init(newposition);
            }

            /// <summary>
            /// Resets the motion and lifetime state and appends the pickup to itempickups.
            /// Subclasses call it before setting their own fields.
            /// </summary>
            public void Init(Vector2 newposition)
            {
                position = newposition;

                // Spawned in lava: outsidelava is false, so the lava-surface floor in Update does
                // not apply to this pickup.
                if (Main.IsUnderWater(position) && Main.waterIsLava)
                    outsidelava = false;
                else
                    outsidelava = true;

                // Starts with a small upward push (negative Y), which gravity in Update turns into
                // a fall.
                speed = new Vector2(0, -1);
                // 60 * 15 = 900 settled frames before expiry, not counting frames spent fading.
                timer = 60 * 15;
                flash = false;
                delete = false;
                rotation = 0;
                pulse = 0;
                // Starts invisible. Falling by 0.07 per frame, fadepercent is still 0.02 after 14
                // frames and drops below 0 on the 15th, which is the first frame the physics runs.
                fadepercent = 1;
                itempickups.Add(this);
            }


            /// <summary>
            /// Shared part of collecting: it marks the item picked up and bursts particles around
            /// the player. It never sets delete; each override decides that.
            /// </summary>
            public virtual void PickUp(int preferredslot, bool isNotAutoPickup, bool autoequip)
            {
                pickedup = true;

                if (isNotAutoPickup)
                    Main.player.norapidfire = true;

                // Both colours are moved 30% toward white so the particles stay visible on dark
                // item colours.
                Color lightcolor1 = Color.Lerp(color1, Color.White, 0.3f);
                Color lightcolor2 = Color.Lerp(color2, Color.White, 0.3f);

                // 18 directions, i * 360 / 18 = i * 20 degrees in integer math, so the burst is
                // evenly spaced.
                for (int i = 0; i < 18; i++)
                {
                    // Each ring particle starts at a random distance, up to Main.RandUnit() times
                    // 120, from the player's centre. Its velocity is the negated offset over 15,
                    // pointing back toward the centre.
                    Vector2 speed = Main.AngleToVector(MathHelper.ToRadians(i * 360 / 18))*Main.RandUnit()*120;
                    new Main.Particle(Main.player.positioncenter() + speed, -speed/15, 2, 1, 1, lightcolor2, Color.Black, 0, 15);

                    // Lifetime of 30 frames plus Main.RandUnit() times 15.
                    int time = (int)(30 + Main.RandUnit()*15);

                    // Items whose color1 is black (weapons of id 10 and up) use lightcolor2 for
                    // both particle colours. The rising speed i / 3 grows with i, from 0 to about
                    // 5.7.
                    if (color1 == Color.Black)
                        new Main.Particle(Main.player.position + new Vector2(Main.RandUnit()*20, -5), new Vector2(0, -i / 3f), 2, 1, 1, lightcolor2, lightcolor2, 0, time, new Vector2(1, 1), new Vector2(0, 1), -MathHelper.Pi);
                    else
                        new Main.Particle(Main.player.position + new Vector2(Main.RandUnit() * 20, -5), new Vector2(0, -i / 3f), 2, 1, 1, lightcolor2, lightcolor1, 0, time, new Vector2(1, 1), new Vector2(0, 1), -MathHelper.Pi);
                }
            }

            /// <summary>
            /// Advances one frame and returns true only when a deleted pickup has faded out
            /// completely. Movement runs only while fadepercent is 0.
            /// </summary>
            public virtual bool Update()
            {
                bool returnfull = false;

                // Fade-out: from 0, fadepercent passes 1 on the 15th frame (0.07 * 15 = 1.05). The
                // result is true from then on. fadepercent stays above 0, so the physics below is
                // skipped.
                if (delete)
                {
                    position = Main.AddCameraMovement(position);
                    fadepercent += 0.07f;
                    if (fadepercent > 1)
                        returnfull = true;
                }


                else
                    if (fadepercent > 0)
                    {
                        // Fade-in keeps the item in place, apart from Main.AddCameraMovement, with
                        // no gravity.
                        fadepercent -= 0.07f;
                        position = Main.AddCameraMovement(position);
                    }

                // Settled frame: spacing, terrain escape, gravity, bounds and the expiry timer.
                if (fadepercent <= 0)
                {
                    // checkcollisions flips each settled frame, so this pass over all pickups runs
                    // on every other one.
                    if (checkcollisions)
                    {
                        int mindistance;
                        foreach (Pickup item in itempickups)
                        {
                            // Example: sizes 1 and 1.5 give (2.5) * 16 = 40 px as the closest
                            // allowed distance.
                            mindistance = (int)((size + item.size) * 16);

                            // Overlapping items move only along X. The step is the X part of the
                            // direction vector scaled by (1 - distance / mindistance). Example: 20
                            // px apart with mindistance 40 gives a factor of 0.5, and a pair that
                            // barely overlaps barely moves.
                            if (item != this && Main.DistanceSq(item.position, position) < mindistance * mindistance)
                            {
                                position.X += (Main.AngleToVector(Main.AngleTo(item.position, position)) * (1 - (float)Math.Sqrt(Main.DistanceSq(item.position, position)) / mindistance)).X;
                            }
                        }

                        
                        // With vertical looping, Y is wrapped back into 0..playheight.
                        if (Main.loopvertically && position.Y < 0)
                            position.Y += Main.playheight;
                        if (Main.loopvertically && position.Y > Main.playheight)
                            position.Y -= Main.playheight;
                        

                        // The head point is 20 * size above position. Four probes 8 * size around
                        // it detect an item buried in terrain.
                        Vector2 positionhead = position + new Vector2(0, -20 * size);

                        // Spiral search for free space. Each try turns by findsafespot * 80,
                        // passed to Main.AngleToVector, and reaches 3 px further. The probe is
                        // shifted by -Main.camera and passed through Main.Loop. A
                        // TerrainCheckSpecific result under 2 counts as free.
                        if (Main.TerrainCheckCamera(positionhead + new Vector2(0, 8  * size)) || Main.TerrainCheckCamera(positionhead + new Vector2(8 * size, 0)) || Main.TerrainCheckCamera(positionhead + new Vector2(0, -8 * size)) || Main.TerrainCheckCamera(positionhead + new Vector2(-8 * size, 0)))
                        {
                            int findsafespot = 0;
                            bool foundsafespot = false;
                            Vector2 direction;
                            // At most 200 tries. If none is free, the item stays where it is this
                            // pass.
                            while (!foundsafespot && findsafespot < 200)
                            {
                                direction = Main.AngleToVector(findsafespot*80);
                                if (Main.TerrainCheckSpecific(Main.Loop(positionhead + (direction * findsafespot * 3) - new Vector2(Main.camera, 0))) < 2)
                                {
                                    // The item moves only half a pixel toward the free spot, so it
                                    // works its way out over several passes. A head that is
                                    // already free (try 0) ends the search without moving.
                                    if (findsafespot > 0)
                                        position += direction * 0.5f;

                                    foundsafespot = true;
                                }
                                findsafespot++;
                            }
                        }
                    }

                    // Flipping here means the next settled frame skips the pass above.
                    checkcollisions = !checkcollisions;

                    // Cuts the fade-in overshoot to exactly 0, which PickUpItems and the flash
                    // logic compare against.
                    fadepercent = 0;
                    // Gravity of 0.08 per frame, capped at a fall speed of 4.
                    speed.Y += 0.08f;

                    if (speed.Y > 4)
                        speed.Y = 4;

                    // In missions the item is kept at least 20 px inside the visible width,
                    // measured from Main.camera.
                    if (Main.gamemode == Main.GameMode.Mission)
                    {
                        if (position.X - Main.camera < 20)
                            position.X = 20 + Main.camera;
                        if (position.X - Main.camera > Main.playwidth - 20)
                            position.X = Main.playwidth - 20 + Main.camera;
                    }

                    // Horizontal drag: 2% of speed.X is lost each settled frame.
                    speed.X *= 0.98f;

                    // Without vertical looping, the bottom threshold acts as a floor and counts as
                    // a landing.
                    if (position.Y > Main.playheight - Main.screenbottomthreshold && Main.loopvertically == false)
                    {
                        position.Y = Main.playheight - Main.screenbottomthreshold;
                        Collide();
                    }

                    // The lava surface acts as a floor only for items that spawned outside lava,
                    // while the water is not flipped and the area does not loop.
                    if (position.Y > Main.waterlevel && Main.waterIsLava && outsidelava && !Main.IsWaterFlippedVertically() && !Main.loopvertically)
                    {
                        position.Y = Main.waterlevel;
                        Collide();
                    }



                    // Probes just below the feet and one body height (size * 16) above. A hit
                    // stops the fall only once the item has reached thresholdy, or anywhere when
                    // looping.
                    if (Main.TerrainCheckCamera(position + new Vector2(0, 2)) || Main.TerrainCheckCamera(position + new Vector2(0, -size * 16)))
                    {
                        if (position.Y >= thresholdy || Main.loopvertically)
                        {
                            speed.Y = 0;
                            Collide();
                        }
                    }
                    else if (Main.TerrainCheckCamera(position))
                    {
                        // Reached when neither probe hits but position itself is inside terrain.
                        // The item is lifted 1 px per frame until it is clear.
                        position.Y -= 1;
                        Collide();
                    }

                    // Keeps the item 3 + size * 16 px below the top threshold when the area does
                    // not loop.
                    if (position.Y < Main.screentopthreshold+2 + size * 16 && Main.loopvertically == false)
                        position.Y = Main.screentopthreshold+3 + size * 16;


                    // Speed is applied after every clamp above, so a clamp never undoes this
                    // frame's movement.
                    position = Main.AddCameraMovement(position + speed);

                    // Flashing starts when exactly 180 settled frames remain. WeaponPickup holds
                    // its timer at 181 while the player stands in range, which postpones this.
                    if (timer == 180)
                        flash = true;

                    // The timer is checked before it is decremented. From 900, delete comes on the
                    // frame it reads -1, and the fade-out starts the next frame.
                    if (timer < 0)
                        delete = true;

                    timer--;
                }

                // Run on every call, including fades. Rotation turns four times faster at
                // fadepercent 1 (0.12 per frame) than when settled (0.03).
                pulse += 0.01f;
                rotation += 0.03f * (1 + fadepercent*3);

                return returnfull;
            }
            

            /// <summary>
            /// Called on each settled frame the item rests on a floor, on lava or on terrain, not
            /// only on the first impact. The base does nothing. WeaponPickup overrides it.
            /// </summary>
            public virtual void Collide()
            {

            }

            /// <summary>
            /// Starts false, so the spacing and terrain-escape pass first runs on the second
            /// settled frame.
            /// </summary>
            bool checkcollisions;

            /// <summary>
            /// Axis-aligned box test with the half-extents in range. It does not account for the
            /// horizontal wrap-around that drawing shows.
            /// </summary>
            public bool InRange(Vector2 vector)
            {
                return Math.Abs(vector.X - position.X) < range.X && Math.Abs(vector.Y - position.Y) < range.Y;


            }


            /// <summary>
            /// A pickup class that does not override this is never drawn.
            /// </summary>
            public virtual void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
            {

            }


            /// <summary>
            /// Draws two counter-rotating soul sprites tinted color1 and color2, then the icon and
            /// an expanding faint copy of it. xoffset is 0 for the normal call. A non-zero value
            /// draws the wrapped copy.
            /// </summary>
            public void DrawItem(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset)
            {
                // Alpha tops out at 235 and scales with visibility. Example: fadepercent 0.5 gives
                // (byte)117.5 = 117.
                byte alpha = (byte)(235 * (1 - fadepercent));
                float fade = 0, shrink = 1;

                // While flashing, alpha is halved for 5 of every 10 timer frames.
                if (flash && timer % 10 < 5)
                    alpha = (byte)(alpha / 2);

                // Scaled again by 1 - |Main.hixantpercent|, so a value of plus or minus 1 hides
                // the item completely.
                alpha = (byte)(alpha * (1-Math.Abs(Main.hixantpercent)));


                // After pickup the sprite shrinks from 2 at fadepercent 0 to 0 at fadepercent 1,
                // for example 1 at fadepercent 0.5. Otherwise fade enlarges it while it fades in
                // or out.
                if (pickedup == true)
                {
                    shrink = (1 - fadepercent) * 2;
                }
                else
                    fade = fadepercent;


                // Outside missions the play area wraps horizontally. When the sprite's reach,
                // shrink * (0.75 + fade * 2) * size * 64, crosses an edge, another copy is drawn
                // one play width away. The copy is drawn with a non-zero xoffset, so it does not
                // recurse again.
                if (xoffset == 0 && Main.gamemode != Main.GameMode.Mission)
                {
                    if (position.X-(shrink * (0.75f + fade * 2) * size * 64) < 0)
                        DrawItem(spriteBatch, itemgraphic, Main.playwidth);
                    if (position.X+(shrink * (0.75f + fade * 2) * size * 64) > Main.playwidth)
                        DrawItem(spriteBatch, itemgraphic, -Main.playwidth);
                }
                

                // Both souls use soulrect, bob sin(rotation) * 4 px, and rotate in opposite
                // directions at -0.7 and 1.2 times rotation. Their scales breathe in opposite
                // phase through plus and minus sin(rotation * 0.8) / 3.
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), soulrect, new Color(color1, alpha), rotation * -0.7f, new Vector2(128, 128), shrink * (2 + (float)Math.Sin(rotation * 0.8f) / 3 + fade * 3) * soulsize * size / 4, SpriteEffects.FlipHorizontally, 0);
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation)*4- groundoffset * size / 4), soulrect, new Color(color2, alpha), rotation * 1.2f, new Vector2(128, 128), shrink * (2 - (float)Math.Sin(rotation * 0.8f) / 3 + fade * 3) * soulsize * size / 4, SpriteEffects.None, 0);


                // Pulse copy: as pulse % 1 goes from 0 to 1, it grows by up to 1.5 while its alpha
                // falls from alpha / 2 to 0.
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation)*4- groundoffset * size / 4), graphic, new Color(255, 255, 255, (byte)(alpha / 2f * (1 - pulse % 1))), 0, new Vector2(128, 128), shrink * (0.75f + pulse % 1 * 1.5f + fade * 2) * size / 4, SpriteEffects.None, 0);
                // The icon itself, unrotated, at full alpha.
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(255, 255, 255, alpha), 0, new Vector2(128, 128), shrink * (0.75f + fade * 2) * size/4, SpriteEffects.None, 0);
            }


            /// <summary>
            /// Layered drawing for weapons of id 10 and up: a metal backing, an outline frame, and
            /// shadow, colour and white copies of the icon. The flags add the harvester, pentacle
            /// or supernova layers. position is moved for the harvester wobble and restored at the
            /// end.
            /// </summary>
            public void DrawMetalItem(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset, bool supernova, bool harvester, bool pentacle)
            {
                float fade = 0, shrink = 1;


                if (pickedup == true)
                {
                    shrink = (1 - fadepercent) * 2;
                }
                else
                    fade = fadepercent;

                if (xoffset == 0 && Main.gamemode != Main.GameMode.Mission)
                {
                    if (position.X - shrink * (0.75f + fade * 2) * size * 64 < 0)
                        DrawMetalItem(spriteBatch, itemgraphic, Main.playwidth, supernova, harvester, pentacle);
                    if (position.X +shrink * (0.75f + fade * 2) * size * 64 > Main.playwidth)
                        DrawMetalItem(spriteBatch, itemgraphic, -Main.playwidth, supernova, harvester, pentacle);
                }

                // Saved because the harvester wobble below moves position for drawing only.
                Vector2 oldposition = position;

                if (harvester)
                {
                    // Circles the draw point with a 1.5 px radius at angle rotation * 40, a fast
                    // shake.
                    position = position + Main.AngleToVector(rotation * 40) * 1.5f;
                }


                // Metal items use the full 255 alpha, not the 235 of DrawItem.
                byte alpha = (byte)(255 * (1 - fadepercent));

                if (flash && timer % 10 < 5)
                    alpha = (byte)(alpha / 2);

                // Sets the spin squash that DrawGraphic reads. sin(rotation) is pulled 8% toward
                // its sign, so the item looks wide for longer. Example: 0.5 becomes 0.5 + 0.08 *
                // (1 - 0.5) = 0.54. At exactly 0 the sign is 0 and the width stays 0.
                xscale = (float)Math.Sin(rotation);

                int xscalesign = Math.Sign(xscale);
                xscale = MathHelper.Lerp(xscale, xscalesign, 0.08f);

                // The harvester's backing pulses between red and white: green and blue follow 0.5
                // + 0.5 * sin(rotation * 5).
                DrawGraphic(spriteBatch, itemgraphic, xoffset, metalrect, fade, shrink, alpha, Vector2.Zero, harvester ? new Color(1f, 0.5f + (float)Math.Sin(rotation * 5) * 0.5f, 0.5f + (float)Math.Sin(rotation * 5) * 0.5f) : Color.White, 0);

                // Outline frame with a black shadow offset up-left, left out for the pentacle and
                // supernova looks.
                if (!pentacle && !supernova)
                {
                    DrawGraphic(spriteBatch, itemgraphic, xoffset, poweruprectthin, fade, shrink, alpha, Vector2.One * -size / 1.5f, Color.Black, 0);
                    DrawGraphic(spriteBatch, itemgraphic, xoffset, poweruprectthin, fade, shrink, alpha, Vector2.Zero, color2, 0);
                }

                float angle = 0;

                // Expanding purple echoes. Their start, (rotation % 1) / 4, lies in [0, 0.25), so
                // i takes four values, or five when the start is exactly 0. Each echo is larger
                // (fade + i / 4) and fainter (alpha * (1 - i)).
                if (harvester)
                {
                    float ammount = rotation % 1 / 4;

                    for (float i = ammount; i <= 1 ; i += 0.25f)
                    {
                        DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade + i/4, shrink, (byte)(alpha * (1 - i)), Vector2.Zero, new Color(0.5f, 0, 1), 0);
                    }
                }
                if (pentacle)
                {
                    // Overwrites the stored color2, so the final coloured layer and later frames
                    // use this dark yellow.
                    color2 = new Color(190, 190, 0);

                    Rectangle pentaclerect = graphic;
                    // The pentacle art sits 512 px below the weapon's own cell.
                    pentaclerect.Y += 256*2;

                    // Two echoes half a cycle apart, the second rotated by pi. Each phase lies in
                    // [0, 1), so the inner loop usually draws once, growing and fading as the
                    // phase rises.
                    for (int j = 0; j < 2; j++)
                    {
                        float ammount = (rotation / 2 + (float)j/2) % 1 / 1;

                        for (float i = ammount; i <= 1; i += 1)
                        {
                            angle = 3.1415927f * j;
                            DrawGraphic(spriteBatch, itemgraphic, xoffset, pentaclerect, fade + i / 2, shrink, (byte)(alpha * (1 - i)*0.7f), Vector2.Zero, Color.White, angle);
                        }
                    }
                    // Reset so the final icon layers are drawn upright.
                    angle = 0;
                }

                if (supernova)
                {
                    // The phase lies in [0, 0.5) and i steps by 0.5, giving two echo pairs, or
                    // three when the phase is exactly 0. Each pair is a color2 copy offset
                    // down-right and a white copy.
                    float ammount = (rotation * 2) % 1 / 2;

                    for (float i = ammount; i <= 1; i += 0.5f)
                    {
                        DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade + i / 2, shrink, (byte)(alpha * (1 - i)), Vector2.One* size / 1.5f, color2, angle);
                        DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade + i / 2, shrink, (byte)(alpha * (1 - i)) , Vector2.Zero, Color.White, angle);
                    }
                }

                

                // The final icon: a black shadow up-left, a color2 copy down-right at size / 1.5
                // px, and white on top.
                DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade, shrink, alpha, Vector2.One* -size / 1.5f, Color.Black, angle);
                DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade, shrink, alpha, Vector2.One * size / 1.5f, color2, angle);
                DrawGraphic(spriteBatch, itemgraphic, xoffset, graphic, fade, shrink, alpha, Vector2.Zero, Color.White, angle);

                // Restores the position moved by the harvester wobble, so drawing never changes
                // where the pickup rests.
                position = oldposition;
            }

            /// <summary>
            /// Draws one layer for DrawMetalItem, using the xscale field it just computed: a
            /// negative sign flips the sprite and |xscale| squashes its width and its offset.
            /// Example: size 3, no fade and shrink 1 give a scale of 0.75 * 3 / 6 = 0.375, so a 256
            /// px cell appears 96 px wide.
            /// </summary>
            void DrawGraphic(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset, Rectangle graphic, float expandscale, float contractscale, byte alpha, Vector2 offset, Color color, float angle)
            {
                SpriteEffects effects = SpriteEffects.None;
                if (xscale < 0)
                    effects = SpriteEffects.FlipHorizontally;


                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, -groundoffset * size / 6) + offset * new Vector2(Math.Abs(xscale), 1), graphic, new Color(color, alpha), angle, new Vector2(128, 128), new Vector2(Math.Abs(xscale), 1) * contractscale * (0.75f + expandscale * 2) * size / 6, effects, 0);
            }

            /// <summary>
            /// Power-up look: three pairs of spinning squares, each a filled square in a colour
            /// plus a white outline, then the icon and its pulse copy. The wrap test uses 1 + fade
            /// * 2 because the icon here is drawn larger than in DrawItem.
            /// </summary>
            public void DrawPowerup(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset)
            {
                byte alpha = (byte)(235 * (1 - fadepercent));

                if (flash && timer % 10 < 5)
                    alpha = (byte)(alpha / 2);


                float fade = 0, shrink = 1;


                if (pickedup == true)
                {
                    shrink = (1 - fadepercent) * 2;
                }
                else
                    fade = fadepercent;


                if (xoffset == 0 && Main.gamemode != Main.GameMode.Mission)
                {
                    if (position.X - shrink * (1 + fade * 2) * size * 64 < 0)
                        DrawPowerup(spriteBatch, itemgraphic, Main.playwidth);
                    if (position.X +  shrink * (1 + fade * 2) * size * 64 > Main.playwidth)
                        DrawPowerup(spriteBatch, itemgraphic, -Main.playwidth);
                }

                // Example: size 1 with no fade or shrink gives 2 * 0.8 * 1 / 4 = 0.4.
                float scale = shrink * (2 + fade * 3) * soulsize * size / 4;


                // The pairs grow (0.7, 0.85, 1 times scale), spin at 1.1, 0.9 and 0.7 times
                // rotation, and are 120 degrees apart in squash phase. Their tints go from color1
                // through a 50% blend to color2.
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 0.7f, alpha, color1, poweruprect, 0, 1.1f);
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 0.7f, alpha, Color.White, poweruprectthin, 0, 1.1f);
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 0.85f, alpha, Color.Lerp(color1, color2, 0.5f), poweruprect, 120, 0.9f);
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 0.85f, alpha, Color.White, poweruprectthin, 120, 0.9f);
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 1f, alpha, color2, poweruprect, 240, 0.7f);
                DrawSquare(spriteBatch, itemgraphic, xoffset, scale * 1f, alpha, Color.White, poweruprectthin, 240, 0.7f);


                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(255, 255, 255, (byte)(alpha / 2f * (1 - pulse % 1))), 0, new Vector2(128, 128), shrink * (1 + pulse % 1 * 1.5f + fade * 1.5f) * size / 4, SpriteEffects.None, 0);
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(255, 255, 255, alpha), 0, new Vector2(128, 128), shrink * (1 + fade * 2) * size / 4, SpriteEffects.None, 0);

            }

            /// <summary>
            /// The width is |sin(rotation / 2 + phaseoffset degrees)|, so each square flattens to a
            /// line and widens again like a turning card. phaseoffset staggers the squares.
            /// </summary>
            public void DrawSquare(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset, float scale, byte alpha, Color color, Rectangle rect, int phaseoffset, float rotationmult)
            {
                spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), rect, new Color(color, alpha), rotation*-rotationmult, new Vector2(128, 128), new Vector2((float)Math.Abs(Math.Sin(rotation / 2 + MathHelper.ToRadians(phaseoffset))), 1) * scale, SpriteEffects.FlipHorizontally, 0);
            }

            /// <summary>
            /// Adds floating text horizontally at the pickup and 80 px above the player, rising 0.5
            /// per frame for 100 frames. Both colours are moved halfway to white before use.
            /// </summary>
            public void PickUpEffect(string name, Color c1, Color c2)
            {
                Scoring.ScoreNumber pickup = new Scoring.ScoreNumber();
                pickup.str = name;
                pickup.rainbow = false;
                pickup.position = position;
                pickup.position.Y = Main.player.position.Y - 80;
                pickup.size = 19;
                pickup.risespeed = 0.5f;
                pickup.maxtime = 100;
                pickup.c1 = c1;
                pickup.c2 = c2;

                pickup.c1 = Color.Lerp(pickup.c1, Color.White, 0.5f);
                pickup.c2 = Color.Lerp(pickup.c2, Color.White, 0.5f);

                Scoring.scorenumbers.Add(pickup);
                
            }
        }



        /// <summary>
        /// Weapon on the ground. type is the weapon id compared with Main.player.weapon, type2 is
        /// the value written into weaponmod, and ammo is the amount carried.
        /// </summary>
        public class WeaponPickup : Pickup
        {

            public int type, type2, ammo;

            /// <summary>
            /// True for weapons the player put down when swapping. PickUpItems skips them on
            /// auto-pickup unless they stack with a held weapon.
            /// </summary>
            public bool playerdropped;

            /// <summary>
            /// The astral fields drive the Beam-type cutscene in Update and the type 18 drawing in
            /// DrawAstral. Collide sets astralstuck, and astralspeedadd is extra fall speed that
            /// Collide clears.
            /// </summary>
            public float astralrotation;
            public bool astralstuck;
            Vector2 astralspeedadd;
            public bool astralsound;
            public int astralcutscenestep;
            public int astralcutscenedirection;
            public float astralconfigurepercent;
            public int astralframe;

            /// <summary>
            /// Both constructors go through Init, which can return without registering the pickup.
            /// </summary>
            public WeaponPickup(Vector2 newposition, int newtype, int newammo, bool playerdrop = false)
            {
                Init(newposition, newtype, newammo, playerdrop, 0);
            }
            public WeaponPickup(Vector2 newposition, int newtype, int newammo, bool playerdrop, int subtype)
            {
                Init(newposition, newtype, newammo, playerdrop, subtype);
            }

            /// <summary>
            /// Registers the weapon, clamps its ammo, then picks a size, icon cell and colours from
            /// the type. The assignments are ordered so that later special cases override earlier
            /// ones.
            /// </summary>
            public void Init(Vector2 newposition, int newtype, int newammo, bool playerdrop, int subtype)
            {
                // With Cheat.Jump active the weapon is never added to itempickups, so it is never
                // updated, drawn or collected.
                if (Cheats.Active(Cheat.Jump))
                    return;

                Init(newposition);
                type = newtype;

                type2 = subtype;
                ammo = newammo;

                // On a hard mission outside boss levels, with "Ammo" in hardoptions, ammo is
                // halved by integer division, for example 31 to 15. Type 15 and MetalHarvester
                // keep their full amount.
                switch (newtype)
                {
                    case 15:
                        break;
                    case (byte)Main.WType.MetalHarvester:
                        break;
                    default:
                        if (Main.gamemode == Main.GameMode.Mission && Main.hardmode && Main.hardoptions.Contains("Ammo") && !Main.bosslevel)
                            ammo = ammo / 2;
                        break;
                }

                // Capped after the halving, so the carried amount never exceeds Main.maxammo.
                if (ammo > Main.maxammo)
                    ammo = Main.maxammo;



                playerdropped = playerdrop;

                // Size grows with the share of maxammo carried, in the range 0.75 to 1.5. Example:
                // a quarter of maxammo gives 0.375 + 0.5 = 0.875, and a half gives 0.75 + 0.5 =
                // 1.25.
                size = MathHelper.Clamp((float)ammo / Main.maxammo * 1.5f, 0.25f, 1) + 0.5f;



                // Overrides in order, so the last match wins: SizzleShot and above gets 2, type
                // 15, MetalHarvester and MetalPentacle get 3, and Beam gets 0.4 whatever its id.
                if (newtype >= (byte)Main.WType.SizzleShot)
                    size = 2;
                switch (newtype)
                {
                    case 15:
                    case (byte)Main.WType.MetalHarvester:
                    case (byte)Main.WType.MetalPentacle:
                        size = 3;
                        break;
                }

                if (newtype == (byte)Main.WType.Beam)
                    size = 0.4f;





                // Exchikkalibur has no icon cell. Its emblem is drawn from shot graphics in Draw.
                if (type == (byte)Main.WType.Exchikkalibur)
                {
                    color1 = Color.White;
                    color2 = Color.White;
                    graphic = Rectangle.Empty;
                }
                else if (type < 10)
                {
                    // Cells are laid out 8 per row. Example: type 9 gives x 256, y 256. Colours
                    // are read one entry past the type in both aura tables.
                    graphic = new Rectangle(type % 8 * 256, type / 8 * 256, 256, 256);
                    color2 = Main.auracolors[type + 1];
                    color1 = Main.auracolors2[type + 1];
                }
                else
                {
                    // Ids of 23 and up are moved back four cells. Example: type 25 uses cell 21,
                    // at x 5 * 256, y 2 * 256.
                    int phase = type;
                    if (type >= 23)
                        phase -= 4;

                    graphic = new Rectangle(phase % 8 * 256, phase / 8 * 256, 256, 256);

                    // These three types have no icon and are drawn as procedural emblems at size
                    // 3, with a fixed color2 each.
                    if (type == (byte)Main.WType.Swarm || type == (byte)Main.WType.Triple || type == (byte)Main.WType.Tri20)
                    {
                        graphic = Rectangle.Empty;
                        size = 3;

                        if (type == (byte)Main.WType.Swarm)
                            color2 = new Color(255, 0, 255);
                        if (type == (byte)Main.WType.Triple)
                            color2 = new Color(255, 128, 0);
                        if (type == (byte)Main.WType.Tri20)
                            color2 = new Color(255, 0, 0);
                    }
                    else if (type == (byte)Main.WType.Shockmaster || type == (byte)Main.WType.Driller || type == (byte)Main.WType.Grasshopper)
                    {
                        graphic = Rectangle.Empty;
                        size = 3;

                        if (type == (byte)Main.WType.Shockmaster)
                            color2 = new Color(204, 77, 255);
                        if (type == (byte)Main.WType.Driller)
                            color2 = new Color(128, 255, 77);
                        if (type == (byte)Main.WType.Grasshopper)
                            color2 = new Color(77, 77, 255);
                    }
                    else
                        color2 = Color.Lerp(Main.auracolorsEX[type - 10], Color.Black, 0.35f);

                    // Black color1 for every id from 10 up. The base PickUp then uses lightened
                    // color2 alone for the rising particles.
                    color1 = Color.Black;




                }

                // Clears the astral state so the spin and cutscene start over for this pickup.
                astralrotation = 0;
                astralstuck = false;
                astralspeedadd = Vector2.Zero;
                astralsound = false;
                astralcutscenestep = 0;

            }


            /// <summary>
            /// Returns false while any enemy in Main.enemies is a Main.ArikanD or Main.ArikanS.
            /// While they are present, the Beam cannot be collected normally and Update runs its
            /// cutscene instead.
            /// </summary>
            private bool CanPickUpAstral()
            {
                for (int i = 0; i < Main.enemies.Count(); i++)
                {
                    if (Main.enemies[i] is Main.ArikanD || Main.enemies[i] is Main.ArikanS)
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Chooses a slot and then stacks, swaps or places the weapon. Only when delete ends up
            /// true are the text, particles, sound and bookkeeping run.
            /// </summary>
            public override void PickUp(int preferredslot, bool IsNotAutoPickup, bool autoequip)
            {
                // With Cheat.KungFu active, nothing happens and pickedup stays false, so the
                // weapon stays on the ground.
                if (Cheats.Active(Cheat.KungFu))
                    return;


                // A Beam is refused while the blocking enemies exist. Its Update runs the cutscene
                // that gives it to the player.
                if (type == (byte)Main.WType.Beam)
                {
                    if (!CanPickUpAstral())
                        return;

                }

                // Already collected on an earlier call.
                if (delete)
                    return;

                bool foundslot = true;

                bool isexchikka = false;

                if (type == (byte)Main.WType.Exchikkalibur)
                    isexchikka = true;

                int newtype = -1;

                int i;
                // Runs from slot 2 down to 0 and each match overwrites newtype, so the lowest
                // matching slot wins. Example: weapons [5, 5, -1] and type 5 give slot 0.
                // Exchikkalibur must also match its mod.
                for (i = 2; i >= 0; i--)
                {
                    if (Main.player.weapon[i] == type)
                    {
                        if (isexchikka == false || Main.player.weaponmod[i] == type2)
                        {
                            newtype = i;
                        }
                    }
                }


                // No slot holds this type. A preferred slot under 3 is used as is: if it is empty,
                // foundslot becomes false and the weapon is placed. Otherwise the stack or swap
                // path follows.
                if (newtype == -1)
                {
                    if (preferredslot < 3)
                    {
                        newtype = preferredslot;

                        if (Main.player.weapon[newtype] < 0)
                            foundslot = false;



                    }
                    else
                    {
                        // With no preferred slot, slots are tested in the order current+2,
                        // current+1, current (mod 3). The last qualifying one wins. Example:
                        // current 1 checks 0, then 2, then 1, so an empty or used-up current slot
                        // is taken first. If none qualifies, the current slot goes to the stack or
                        // swap path.
                        newtype = Main.player.currentweapon;

                        for (int j = 2 + Main.player.currentweapon; j >= Main.player.currentweapon; j--)
                        {
                            if (Main.player.weapon[j % 3] == -1 || Main.GetRemainingShots(j % 3) == 0)
                            {
                                newtype = j % 3;
                                foundslot = false;
                            }
                        }
                    }
                }

                // foundslot still true means the chosen slot is occupied, so the weapon either
                // stacks or replaces.
                if (foundslot == true)
                {
                    // A held Beam is never replaced while the blocking enemies exist.
                    if (Main.player.weapon[newtype] == (byte)Main.WType.Beam)
                    {
                        if (!CanPickUpAstral())
                            return;
                    }

                    // Same weapon, and the same mod for Exchikkalibur: the ammo is merged and
                    // capped.
                    if (Main.player.weapon[newtype] == type && (isexchikka == false || Main.player.weaponmod[newtype] == type2))
                    {
                        Main.player.ammo[newtype] += ammo;

                        // The mod is replaced except when a SizzleShot slot holds SizzleRedhotMin.
                        // For types below SizzleShot it is also replaced only if the held mod is
                        // Normal.
                        if ((type != (byte)Main.WType.SizzleShot || Main.player.weaponmod[newtype] != (byte)Main.WMod.SizzleRedhotMin) && (type >= (byte)Main.WType.SizzleShot || Main.player.weaponmod[newtype] == (byte)Main.WMod.Normal))
                            Main.player.weaponmod[newtype] = type2;

                        if (Main.player.ammo[newtype] > Main.maxammo)
                            Main.player.ammo[newtype] = Main.maxammo;

                        delete = true;
                    }
                    else
                    {
                        // A different weapon is swapped only on a manual pickup. An auto-pickup
                        // leaves delete false and nothing changes.
                        if (IsNotAutoPickup)
                        {

                            // The held weapon is dropped 10 px higher as a player-dropped pickup.
                            // Its ammo is set again afterwards so the drop keeps the player's full
                            // count, not the amount after the halving and cap in Init.
                            WeaponPickup dropped = new WeaponPickup(position + new Vector2(0, -10), Main.player.weapon[newtype], Main.player.ammo[newtype], true, Main.player.weaponmod[newtype]);
                            dropped.ammo = Main.player.ammo[newtype];

                            Main.player.SetPlayerWeapon(newtype, type, type2);

                            Main.player.ammo[newtype] = ammo;
                            delete = true;
                        }

                    }

                }
                else
                {
                    // Empty or used-up slot: the weapon goes in directly. autoequip also switches
                    // to it.
                    Main.player.SetPlayerWeapon(newtype, type, type2);

                    Main.player.ammo[newtype] = ammo;

                    if (autoequip)
                        Main.player.currentweapon = newtype;

                    delete = true;


                }

                // Ids of 10 and up share the WeaponGrid.used entry 10. Example: type 17 marks
                // entry 10.
                int phase = type;
                if (phase >= 10)
                    phase = 10;

                if (delete)
                {
                    // A Beam shows no pickup text.
                    if (type != (byte)Main.WType.Beam)
                    {
                        Color c1 = color1;
                        Color c2 = color2;

                        // These types show text with one colour changed to white, per the checks
                        // below.
                        if (type == (byte)Main.WType.Shadow || type == (byte)Main.WType.Lightride)
                            c1 = Color.White;
                        if (type == (byte)Main.WType.Hellfire)
                            c2 = Color.White;

                        string name;

                        // && binds tighter than ||, so the emblem ids Swarm to Exchikkalibur and
                        // Shockmaster to Grasshopper get empty text. Other ids below 10 read
                        // WeaponNames one past the type. The rest read WeaponNamesEX at type - 9.
                        if (type >= (byte)Main.WType.Swarm && type <= (byte)Main.WType.Exchikkalibur || type >= (byte)Main.WType.Shockmaster && type <= (byte)Main.WType.Grasshopper)
                            name = "";
                        else if (type < 10)
                            name = Main.WeaponNames[type + 1];
                        else
                        {
                            c1 = Color.White;
                            name = Main.WeaponNamesEX[type - 9];
                        }

                        // This weapon and mod pairing shows its own word in pink.
                        if (type == (byte)Main.WType.Megaklobberin100000000 && type2 == (byte)Main.WMod.MagnetRed)
                        {
                            name = "fabulous";
                            c2 = new Color(255, 100, 255);
                        }
                            


                        PickUpEffect(name, c1, c2);
                    }

                    // Exchikkalibur also creates its weapon object for the player, with type2 cast
                    // to its variant.
                    if (type == (byte)Main.WType.Exchikkalibur)
                    {
                        new Main.ExchikkaliburWeapon(Main.player, (Main.ExchikkaliburWeapon.WType)type2);
                    }


                    if (IsNotAutoPickup)
                        Main.player.norapidfire = true;


                    // The ammo and weapon displays are shown for 120 frames only when the current
                    // slot changed.
                    if (newtype == Main.player.currentweapon)
                    {
                        Main.player.ammodisplaytime = 120;
                        Main.player.weapondisplaytime = 120;
                    }

                    // Marks the pickup as picked up and plays the shared particles, after the slot
                    // has been settled.
                    base.PickUp(preferredslot, IsNotAutoPickup, autoequip);
                    Sound.Play("jump2", 0.6f, 0);

                    if (!WeaponGrid.used[phase])
                    {

                        WeaponGrid.used[phase] = true;
                    }

                    // Ammo totals are recomputed once the slot contents have changed.
                    Main.player.RecalculateCombinedShotAmmo();
                }
            }

            /// <summary>
            /// Keeps the pickup alive while the player stands near it, runs the special looks, and
            /// while blocking enemies exist runs the Beam cutscene instead of normal expiry.
            /// </summary>
            public override bool Update()
            {
                // While the player is in range and has control, the timer is held at 181. It
                // counts down again only after the player leaves, so expiry and flashing wait.
                if (InRange(Main.player.position) && timer < 180+1 && Main.player.control)
                {
                    timer = 180 + 1;
                    flash = false;
                }

                // Exchikkalibur variants from 5 up cycle from red to yellow. In missions the timer
                // never drops below 1090, so it does not expire.
                if (type == (byte)Main.WType.Exchikkalibur)
                {
                    if (type2 >= 5)
                        color2 = new Color(1f, (float)Math.Sin(rotation) * 0.5f + 0.5f, 0);
                    if (timer < 1090 && Main.gamemode == Main.GameMode.Mission) timer = 1100;
                }

                // Type 18 takes rainbow colours from pulse and never expires or flashes. Each
                // timer reset also spawns a particle while it is stuck and the cutscene is before
                // step 2.
                if (type == 18)
                {
                    color1 = Main.HSV(pulse * 4, 0.6f, 1, 1);
                    color2 = Main.HSV(pulse * 4 + 0.5f, 0.6f, 1, 1);
                    if (timer < 1090)
                    {
                        if (astralstuck && astralcutscenestep < 2)
                            new Main.Particle(position, new Vector2(Main.RandUnit() / 2, 0), 5, 40, 40, Main.HSV(Main.RandUnit(), 0.4f, 1, 1), Color.Black, 0, 40, new Vector2(0, 1), new Vector2(0.01f, 1), 0, 3);


                        timer = 1100;
                    }

                    flash = false;

                    // While falling, an extra downward speed builds by 0.1 per frame and is added
                    // straight to position. Collide clears it.
                    if (speed.Y > 0)
                        astralspeedadd.Y += 0.1f;

                    // Spins 0.4 per frame until it is stuck and within 0.4 of upright
                    // (MathHelper.WrapAngle folds the angle to minus pi..pi). It then snaps to 0
                    // and plays "shing" once.
                    if (astralstuck == false || Math.Abs(MathHelper.WrapAngle(astralrotation)) >= 0.4f)
                        astralrotation -= 0.4f;
                    else
                    {
                        astralrotation = 0;
                        if (astralsound == false)
                            Sound.Play("shing", 1, 1);

                        astralsound = true;

                    }

                    position = position + astralspeedadd;
                }

                // Blocked Beam: base movement still runs but its result is ignored. The pickup
                // leaves the list only when the cutscene returns true.
                if ((type == (byte)Main.WType.Beam) && !CanPickUpAstral())
                {
                    base.Update();

                    // The cutscene starts once the blade has landed, the player is within 90 px
                    // (squared, 8100), control is free and no other cutscene runs. Control is
                    // taken, and the direction records which side the player stands on.
                    if (astralstuck && Main.DistanceSq(Main.player.position, position) < 90 * 90 && astralcutscenestep == 0 && Main.player.control && !Cutscene.inCutscene)
                    {
                        Main.player.control = false;
                        Main.player.running = false;
                        astralcutscenestep = 1;
                        astralcutscenedirection = 1;

                        if (Main.player.position.X > position.X)
                            astralcutscenedirection = -1;
                    }

                    // Main.Boki players get the swing scene. Any other player is cast to
                    // Main.Savant in the else branch.
                    if (Main.player is Main.Boki)
                    {

                        // The blade is added to the camera focus every frame once the scene has
                        // begun.
                        if (astralcutscenestep >= 1)
                            Main.camerafocuspoints.Add(position);
                        
                        // Step 1 walks the player to 40 px from the blade by targeting a screen
                        // edge. Within 4 px it snaps, faces the blade and, once animation 0 passes
                        // frame 18, moves to step 2 with animation 51.
                        if (astralcutscenestep == 1)
                        {
                            float posx = position.X - astralcutscenedirection * 40;

                            if (Math.Abs(Main.player.position.X - posx) < 4)
                            {
                                Main.player.position.X = posx;
                                Main.player.direction = astralcutscenedirection;
                                Main.player.target = Main.player.positioncenter();

                                if (Main.player.animation == 0)
                                    if (Main.player.frame > 18)
                                    {
                                        astralcutscenestep = 2;
                                        Main.player.SetPlayerAnim((byte)51);
                                        
                                    }
                            }
                            else
                                if (Main.player.position.X < posx)
                                Main.player.target = new Vector2(Main.playwidth, Main.player.position.Y);
                            else
                                Main.player.target = new Vector2(0, Main.player.position.Y);
                        }

                        // From step 2 the count rises by 2 per frame up to 30, then by 1. Step 60
                        // therefore occurs exactly once, 14 + 30 frames later.
                        if (astralcutscenestep >= 2)
                        {
                            astralcutscenestep++;

                            if (astralcutscenestep < 30)
                                astralcutscenestep++;
                        }
                        // At step 60 a burst marks the grab and the weapon enters a slot and
                        // becomes current.
                        if (astralcutscenestep == 60)
                        {
                            Main.BigExplosion(position + new Vector2(0, 1000), 120, 0.1f, 0.2f, Color.White);
                            new Main.Particle(position, Vector2.Zero, 5, 40, 40, Color.White, Color.Black, 0, 120, new Vector2(0, 1), new Vector2(0.03f, 1), 0);
                            new Main.Particle(position, Vector2.Zero, 5, 40, 40, Color.White, Color.Black, 0, 40, new Vector2(0, 1), new Vector2(0.15f, 1), 0);

                            for (int i = 0; i < 60; i++)
                            {
                                float speed = Main.RandUnit();
                                new Main.Particle(position, new Vector2(speed, 0), 6, i / 8f+4, i / 8f+4, Main.HSV(Main.RandUnit(), 0.5f, 1, 1), Color.Black, speed / 2, (int)(Main.RandUnit() * 40 + 80), new Vector2(0.03f, 0), new Vector2(0.03f, 1), 0);
                            }

                            Main.player.SetPlayerAnim((byte)52);

                            int foundslot = -1;
                            // Checks current, current+1 and current+2 (mod 3) and takes the first
                            // empty slot. If all are full, the current slot is overwritten.
                            for (int j = 0; j < 3; j++)
                            {
                                if (foundslot == -1)
                                    if (Main.player.weapon[(j + Main.player.currentweapon) % 3] == -1)
                                        foundslot = (j + Main.player.currentweapon) % 3;
                            }

                            if (foundslot == -1)
                                foundslot = Main.player.currentweapon;

                            Main.player.SetPlayerWeapon(foundslot, type, type2);
                            Main.player.currentweapon = foundslot;

                            Main.player.ammo[Main.player.currentweapon] = ammo;
                        }

                        // Every 17 steps from 68, the volume is 1 - step / 140. Example: 68 gives
                        // about 0.51 and 136 about 0.03. From 153 the volume is negative and
                        // nothing plays, so there are five rounds.
                        if (astralcutscenestep >= 60 && astralcutscenestep % 17 == 0)
                        {
                            float volume = 1 - astralcutscenestep / 140f;
                            if (volume > 0)
                            {
                                Sound.Play("shing", volume, 1);
                                Sound.Play("shing", volume, 0.5f);
                                Sound.Play("jump2", 0.8f*volume, 0);
                                Sound.Play("jump2", 0.8f * volume, 1);
                            }
                        }

                        // Three sword swipes, numbered 0, 1 and 2, are fired at steps 150, 175 and
                        // 200.
                        int shottoselect = -1;

                        if (astralcutscenestep == 150)
                            shottoselect = 0;
                        if (astralcutscenestep == 175)
                            shottoselect = 1;
                        if (astralcutscenestep == 200)
                            shottoselect = 2;


                        if (shottoselect >= 0)
                        {
                            int selectedslot = 0;
                            // Relies on the blade given at step 60 still being held in a slot.
                            while (Main.player.weapon[selectedslot] != type)
                                selectedslot++;

                            Main.player.swordswipenum = shottoselect;
                            Main.player.combotimer = 120;
                            Main.CreateBokiShot(true, new int[] {type}, selectedslot, 0);
                        }

                        // Ends at step 230: control is returned and true removes the pickup at
                        // once, with no fade-out.
                        if (astralcutscenestep == 230)
                        {
                            Main.player.control = true;
                            return true;
                        }
                    }
                    else
                    {
                        if (astralcutscenestep >= 3)
                            astralcutscenestep++;

                        // Moves the player 1/10 of the way per frame toward 30 px above the blade.
                        // Example: 100 px off gives a 10 px move.
                        if (astralcutscenestep > 0)
                            Main.player.position.Y += (position.Y - 30 - Main.player.position.Y)/10;

                        // Step 1 walks to 60 px from the blade. Animation 2 or 24 becomes 10
                        // except on the last mission. Animation 11, or the last mission, moves to
                        // step 2 and starts the normal or hard first cutscene.
                        if (astralcutscenestep == 1)
                        {
                            float posx = position.X - astralcutscenedirection*60;

                            if (Math.Abs(Main.player.position.X - posx) < 4)
                            {
                                Main.player.position.X = posx;
                                Main.player.direction = astralcutscenedirection;
                                Main.player.target = Main.player.positioncenter();

                                if (Main.player.animation == 2 || Main.player.animation == 24)
                                    if (Main.mission != Main.lastmission)
                                        Main.player.SetPlayerAnim((byte)10);
                                if (Main.player.animation == 11 || Main.mission == Main.lastmission)
                                {
                                    astralcutscenestep = 2;

                                    if (Main.player.animation == 11)
                                        Main.player.SetPlayerAnim((byte)14);

                                    if (Main.mission != Main.lastmission)
                                    {
                                        if (Main.hardmode)
                                            Cutscene.StartCutscene("SavantAstral1Hard");
                                        else
                                            Cutscene.StartCutscene("SavantAstral1");
                                    }

                                }
                            }
                            else
                                if (Main.player.position.X < posx)
                                Main.player.target = new Vector2(Main.playwidth, Main.player.positioncenter().Y);
                            else
                                Main.player.target = new Vector2(0, Main.player.positioncenter().Y);
                        }
                        else
                            Main.player.target = Main.player.positioncenter();

                        // Step 2 runs once the cutscene is over. astralconfigurepercent rises 0.02
                        // per frame: effects on its first frame, the weapon at 1 (50 frames),
                        // drill shots from 0.8, and the end at 2.5 (125 frames).
                        if (astralcutscenestep == 2 && !Cutscene.inCutscene)
                        {
                            // Still 0 only on the first frame of step 2.
                            if (astralconfigurepercent == 0)
                            {
                                Main.ScreenFlash(0.5f, 10);
                                Main.BigExplosion(position + new Vector2(0, 1000), 120, 0.10f, 0.2f, Color.White);
                                Sound.Play("shing", 1, 1);
                                Sound.Play("glass", 1, 0);
                            }
                            // Comparing with the previous value makes the hand-over run exactly
                            // once, on the frame the value crosses 1.
                            float oldpercent = astralconfigurepercent;
                            astralconfigurepercent += 0.02f;
                            if (astralconfigurepercent >= 1 && oldpercent < 1)
                            {

                                // Same slot choice as the Boki scene: first empty slot from the
                                // current one, else the current slot.
                                int foundslot = -1;
                                for (int j = 0; j < 3; j++)
                                {
                                    if (foundslot == -1)
                                        if (Main.player.weapon[(j + Main.player.currentweapon) % 3] == -1)
                                            foundslot = (j + Main.player.currentweapon) % 3;

                                }

                                if (foundslot == -1)
                                    foundslot = Main.player.currentweapon;

                                Main.player.SetPlayerWeapon(foundslot, type, type2);
                                Main.player.currentweapon = foundslot;

                                Main.player.ammo[Main.player.currentweapon] = ammo;
                                Main.ScreenFlash(0.5f, 10);
                                Sound.Play("shine", 1, 1);
                                Sound.Play("shine", 1, 0);
                                astralframe = 0;
                                Main.player.shotnum = 0;

                            }

                            if (astralconfigurepercent >= 0.8f)
                            {
                                astralframe++;

                                // A drill is fired every sixth astralframe while astralframe / 6
                                // is under 10. astralframe restarts at 0 at the hand-over.
                                if (astralframe % 6 == 0 && astralframe/6 < 10)
                                {
                                    // Direction 1 gives an angle of 0 degrees and direction -1
                                    // gives 180, so shots go the way the player faces.
                                    Main.player.shootangle = 90 - 90 * Main.player.direction;
                                    new Main.AstralDrill(MathHelper.ToRadians(Main.player.shootangle), Main.player);
                                    Main.player.shotdelay = 10;
                                }

                                ((Main.Savant)Main.player).shooting = true;
                            }

                            // At 2.5 the second cutscene starts (normal or hard, not on the last
                            // mission), and true removes the pickup.
                            if (astralconfigurepercent >= 2.5f)
                            {

                                if (Main.mission != Main.lastmission)
                                {
                                    if (Main.hardmode)
                                        Cutscene.StartCutscene("SavantAstral2Hard");
                                    else
                                        Cutscene.StartCutscene("SavantAstral2");
                                }
                                return true;
                            }

                        }


                    }

                    // While the enemies remain and the scene is unfinished, the pickup stays in
                    // the list.
                    return false;
                }
                return base.Update();
            }

            /// <summary>
            /// Runs on each resting frame. It stops the extra astral fall and marks the blade
            /// stuck, which allows the upright snap and the cutscene trigger.
            /// </summary>
            public override void Collide()
            {
                astralspeedadd.Y = 0;
                astralstuck = true;
            }

            /// <summary>
            /// Chooses the look by type: procedural emblems for the Swarm and Shockmaster ranges
            /// and Exchikkalibur, DrawAstral for 18, DrawItem below 10 and DrawMetalItem for the
            /// rest.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
            {
                // Uses the whole id range Swarm to Tri20. The emblem colour is fixed per type
                // here, not taken from Init.
                if (type >= (byte)Main.WType.Swarm && type <= (byte)Main.WType.Tri20)
                {
                    Color emblemcolor;
                    if (type == (byte)Main.WType.Tri20)
                        emblemcolor = Color.Red;
                    else
                    if (type == (byte)Main.WType.Triple)
                        emblemcolor = Color.Orange;
                    else
                        emblemcolor = new Color(1, 0, 1);

                    Color midcolor = emblemcolor;

                    // Rewrites color1 and color2 on every draw, flickering up to 10% toward black
                    // and gray, so the colour set in Init does not persist.
                    color1 = Color.Lerp(emblemcolor, Color.Black, ((float)Math.Cos(rotation * 5) * 0.5f + 0.5f) * 0.1f);
                    color2 = Color.Lerp(emblemcolor, Color.Gray, ((float)Math.Cos(rotation * 2.5f) * 0.5f + 0.5f) * 0.1f);

                    DrawItem(spriteBatch, itemgraphic, 0);


                    float fade = 0, shrink = 1;


                    if (pickedup == true)
                    {
                        shrink = (1 - fadepercent) * 2;
                    }
                    else
                        fade = fadepercent;

                    // Seeded from the integer part of rotation * 8. When settled that advances by
                    // 0.24 per frame, so the scattered fragments jump to a new layout every four
                    // or five frames instead of moving smoothly.
                    Random randomcolors = new Random((int)(rotation * 8) * 1385);
                    for (int i = 0; i < 8; i++)
                    {
                        // Darkening compounds: each fragment starts from the previous fragment's
                        // colour.
                        emblemcolor = Color.Lerp(emblemcolor, Color.Black, (float)randomcolors.NextDouble());

                        byte alpha = (byte)(235 * (1 - fadepercent));

                        if (flash && timer % 10 < 5)
                            alpha = (byte)(alpha / 2);

                        float angle = (float)randomcolors.NextDouble() * 3.1415927f * 2;



                        // Random 256 px cuts from the item texture. The last four are reduced to
                        // 64 px and drawn black, scattered up to 30 * size px from the centre.
                        Rectangle graphic = new Rectangle(randomcolors.Next(0, 256*7), randomcolors.Next(0, 256*7), 256, 256);

                        if (i >= 4)
                        {
                            graphic.Width = graphic.Width / 4;
                            graphic.Height = graphic.Height / 4;
                        }

                        // j = -1 and 1 are the wrapped copies one play width away, drawn only
                        // outside missions.
                        for (int j = -1; j <= 1; j++)
                        {
                            if (j == 0 || Main.gamemode != Main.GameMode.Mission)
                            {
                                if (i < 4)
                                    spriteBatch.Draw(itemgraphic, position + new Vector2(j*Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(emblemcolor, alpha), angle, new Vector2(128, 128), shrink * (0.75f + fade * 2) * size / 4, SpriteEffects.None, 0);
                                else
                                    spriteBatch.Draw(itemgraphic, position + new Vector2(j * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4) + Main.AngleToVector(angle * 5) * (float)Math.Sin(angle * 100) * 30 * size, graphic, new Color(Color.Black, alpha), angle, new Vector2(128, 128), shrink * (0.75f + fade * 2) * size / 4, SpriteEffects.None, 0);
                            }
                        }
                    }


                    // Six pieces 60 degrees apart, turning with -rotation. Each is drawn twice,
                    // and the k = 0 copy grows and fades over each cycle of rotation / 3.
                    Rectangle graphicsmall = new Rectangle(5 * 256, 7 * 256, 256, 256);

                    for (int j = -1; j <= 1; j++)
                    {
                        float angle = -rotation;
                        for (int i = 0; i < 6; i++)
                        {
                            if (j == 0 || Main.gamemode != Main.GameMode.Mission)
                                for (int k = 0; k < 2; k++)
                                {

                                    float percentscale = 1;
                                    float percentalpha = 1 - fadepercent;

                                    if (flash && timer % 10 < 5)
                                        percentalpha = percentalpha / 3;

                                    if (k == 0)
                                    {
                                        float modpercent = rotation / 3;
                                        percentscale += modpercent % 1;
                                        percentalpha *= 1 - (modpercent % 1);
                                    }

                                    // The origin sits 240 px above the cell centre, so each
                                    // flattened piece orbits the pickup instead of spinning in
                                    // place.
                                    spriteBatch.Draw(itemgraphic, position + new Vector2(j * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphicsmall, new Color(midcolor, percentalpha), angle + 0.5f, new Vector2(graphicsmall.Width / 2, graphicsmall.Height / 2 - 240), shrink * (0.75f + fade * 2) * size / 3 * new Vector2(1, 0.2f) * percentscale, SpriteEffects.None, 0);
                                }
                            angle += MathHelper.Pi/3;
                        }
                    }
                }
                else if (type >= (byte)Main.WType.Shockmaster && type <= (byte)Main.WType.Grasshopper)
                {
                    // Uses the colour fixed in Init as the emblem colour. color1 flickers up to
                    // 10% toward white.
                    Color emblemcolor;



                    emblemcolor = color2;

                    color1 = Color.Lerp(emblemcolor, Color.White, ((float)Math.Cos(rotation * 5) * 0.5f + 0.5f) * 0.1f);

                    DrawItem(spriteBatch, itemgraphic, 0);


                    float fade = 0, shrink = 1;


                    if (pickedup == true)
                    {
                        shrink = (1 - fadepercent) * 2;
                    }
                    else
                        fade = fadepercent;

                    Random randomcolors = new Random((int)(rotation * 8) * 1385);

                        // All the pieces of this emblem use this one cell.
                        Rectangle graphic = new Rectangle(6 * 256, 7 * 256, 256, 256);

                        for (int j = -1; j <= 1; j++)
                        {

                            // Reseeded with 139 for each copy, so the five streak speeds (2 to 3)
                            // are the same every frame and in every wrapped copy.
                            randomcolors = new Random(139);
                            for (int i = 0; i < 5; i++)
                            {
                                // Streak i is at i * 36 degrees, wobbling by sin / 9. sec is the
                                // streak's phase in 0..1. Visibility 5 - 5 * sec stays 1 until
                                // 0.8, then falls to 0. Example: sec 0.9 gives 0.5.
                                float angle2 = i * MathHelper.Pi / 5;
                                float speed = 2 + (float)randomcolors.NextDouble();
                                angle2 += (float)Math.Sin(rotation*speed/4)/9;

                                float sec = (rotation * speed / 4) % 1;

                                float read = 5 - sec * 5;
                                read = MathHelper.Clamp(read, 0, 1);
                                spriteBatch.Draw(Main.particlegraphics, position + new Vector2(j * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), new Rectangle(256*3+1, 1, 62, 62), new Color(1f, 1, 1, read*(1 - fadepercent)), angle2 + 0.5f, new Vector2(62/2, 62/2), shrink * (0.75f + fade * 0) * size / 3 * new Vector2(sec*12, 0.2f*(1-fadepercent)) * 1, SpriteEffects.None, 0);
                            }

                            float angle = -rotation;
                            // Seven pieces spaced 12 * pi / 7 / 6 = 2 * pi / 7 apart. Each k draws
                            // a half-size layer and a full-size layer blended toward white by the
                            // local xscale (0.5 for k = 1, 0 for k = 0).
                            for (int i = 0; i < 7; i++)
                            {
                                if (j == 0 || Main.gamemode != Main.GameMode.Mission)
                                for (int k = 0; k < 2; k++)
                                {
                                    float percentscale = 1;
                                    float percentalpha = 1 - fadepercent;

                                    if (flash && timer % 10 < 5)
                                        percentalpha = percentalpha / 2;

                                    Color c1 = emblemcolor;
                                    float xscale = 0.5f;
                                    if (k == 0)
                                    {
                                        float modpercent = rotation / 3;
                                        percentscale += modpercent % 1;
                                        percentalpha *= 1 - (modpercent % 1);
                                        xscale = 0;
                                    }
                                    spriteBatch.Draw(itemgraphic, position + new Vector2(j * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(c1, percentalpha), angle + 0.5f, new Vector2(graphic.Width / 2, graphic.Height / 2 - 240), shrink * (0.75f + fade * 2) * size / 3 * new Vector2(1, 0.2f) * percentscale * 0.5f, SpriteEffects.None, 0);

                                    c1 = Color.Lerp(c1, Color.White, xscale);
                                    spriteBatch.Draw(itemgraphic, position + new Vector2(j * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(c1, percentalpha), angle + 0.5f, new Vector2(graphic.Width / 2, graphic.Height / 2 - 240), shrink * (0.75f + fade * 2) * size / 3 * new Vector2(1, 0.2f) * percentscale, SpriteEffects.None, 0);
                                }
                                angle += MathHelper.Pi * 12 / 7 / 6;
                            }
                        }
                }
                else if (type == (byte)Main.WType.Exchikkalibur)
                {
                    DrawItem(spriteBatch, itemgraphic, 0);

                    for (int h = -1; h <= 1; h++)
                    {
                        if (h == 0 || Main.gamemode != Main.GameMode.Mission)
                        {
                            float fade = 0;
                            float shrink = 1;
                            if (pickedup == true)
                            {
                                shrink = (1 - fadepercent) * 2;
                            }
                            else
                                fade = fadepercent;
                            byte alpha = (byte)(235 * (1 - fadepercent));


                            // The variant picks a 128 px cell in the shot texture through the
                            // table. Example: type2 6 gives 6 % 5 = 1, so cell 9, at x 129 and y
                            // 833.
                            int shotphase = (new int[] { 7, 9, 6, 8, 4 })[type2 % 5];

                            Rectangle graphic = new Rectangle(shotphase % 4 * 128 + 1, shotphase / 4 * 128 + 577, 126, 126);

                            // Variants below 5: two pulse copies turned opposite ways by pulse %
                            // 1, growing and fading, under the solid sprite.
                            if (type2 < 5)
                            {
                                for (int i = -1; i <= 1; i += 2)
                                    spriteBatch.Draw(shotgraphic, position + new Vector2(h * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color((byte)255, (byte)255, (byte)255, (byte)(alpha / 2f * (1 - pulse % 1))), i * (pulse%1), new Vector2(63, 63), shrink * (0.75f + pulse % 1 * 1 + fade * 2) * size / 2, SpriteEffects.None, 0);
                                spriteBatch.Draw(shotgraphic, position + new Vector2(h * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color((byte)255, (byte)255, (byte)255, alpha), 0, new Vector2(63, 63), shrink * (0.75f + fade * 2) * size / 2, SpriteEffects.None, 0);
                            }
                            else
                            {

                                // Variants 5 and up: a trail of copies in steps of 0.2, spiralling
                                // outward, each further one larger and fainter. Green and blue
                                // ramp from (1 - angle) * 3, so the colour runs from white at the
                                // centre through yellow to red at the tail.
                                for (float angle = (1f - timer/20f % 0.2f); angle >= 0; angle -= 0.2f)
                                    spriteBatch.Draw(shotgraphic, position + new Vector2(h * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4) + Main.AngleToVector(rotation + angle * 5) * angle * 10 * size, graphic, new Color(1f, MathHelper.Clamp((1 - angle) * 3 - 1, 0, 1), MathHelper.Clamp((1 - angle) * 3 - 2, 0, 1), (1-angle) * alpha / 255f), 0, new Vector2(63, 63), (1+angle) * shrink * (0.75f + fade * 2) * size / 2, SpriteEffects.None, 0);
                                // A red core topped by a white layer whose opacity follows
                                // sin(rotation * 4).
                                spriteBatch.Draw(shotgraphic, position + new Vector2(h * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color((byte)255, (byte)50, (byte)50, alpha), 0, new Vector2(63, 63), shrink * (0.75f + fade * 2) * size / 2, SpriteEffects.None, 0);
                                spriteBatch.Draw(shotgraphic, position + new Vector2(h * Main.playwidth, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), graphic, new Color(1f, 1f, 1f, (alpha / 255f) * ((float)Math.Sin(rotation*4) * 0.5f + 0.5f)), 0, new Vector2(63, 63), shrink * (0.75f + fade * 2) * size / 2, SpriteEffects.None, 0);

                            }



                        }
                    }
                }

                else if (type == 18)
                    DrawAstral(spriteBatch, itemgraphic, 0);
                else if (type < 10)
                    DrawItem(spriteBatch, itemgraphic, 0);
                else
                    DrawMetalItem(spriteBatch, itemgraphic, 0, type == (byte)Main.WType.Superbombinette, type == (byte)Main.WType.MetalHarvester, type == (byte)Main.WType.MetalPentacle);

            }





            /// <summary>
            /// While astralconfigurepercent is between 0 and 1, draws particles flying from the
            /// blade toward the player. Before that, and until step 180, it draws the blade and its
            /// aura. From 1 on it draws nothing.
            /// </summary>
            private void DrawAstral(SpriteBatch spriteBatch, Texture2D itemgraphic, int xoffset)
            {
                if (astralconfigurepercent > 0)
                {
                    if (astralconfigurepercent < 1)
                    {
                        Rectangle graphic2 = new Rectangle(256 * 2 + 128 + 1, 256 + 1, 62, 62);
                        Rectangle graphic3 = new Rectangle(256 * 2 + 128 + 1, 256 + 64 + 1, 62, 62);
                        // Five trail layers, j from 1 down to 0. Each lags by j * 0.1 in progress
                        // and has opacity 0.8 * (1 - j), so the j = 1 layer is invisible.
                        for (float j = 1; j >= 0; j -= 0.25f)
                        {

                            // Reseeded with 0 for each layer, so every layer and every frame gives
                            // the 30 particles the same start, end and wobble, making a steady
                            // motion trail.
                            Random r = new Random(0);
                            for (int i = 0; i < 30; i++)
                            {
                                // Example: progress 0.5 on the layer with j 0.25 gives 0.475.
                                float percent = MathHelper.Clamp(astralconfigurepercent * 1 - j * 0.1f, 0, 1);

                                // Starts spread 64 px up the blade with 5 px jitter, and ends
                                // within 40 px of a point 150 px in front of the player.
                                Vector2 position1  = position + new Vector2(0, -1 * 64 * i / 30f) + Main.AngleToVector((float)r.NextDouble() * 3.1415927f * 2) * 5 * (float)r.NextDouble();
                                Vector2 position2 = Main.player.positioncenter() + new Vector2(astralcutscenedirection * 150, 0) + Main.AngleToVector((float)r.NextDouble() * 3.1415927f * 2) * 40 * (float)r.NextDouble();

                                // The sideways swing is scaled by sin(percent * pi), so it is zero
                                // at both ends and largest halfway.
                                Vector2 wobble = Main.AngleToVector((float)r.NextDouble() * 3.1415927f * 2 + percent * 3 * astralcutscenedirection) * 150 * (float)r.NextDouble() * (float)Math.Sin(percent * Math.PI);

                                float rotation2 = (float)r.NextDouble() * 4 + percent * ((float)r.NextDouble() - 0.5f) * 12;
                                spriteBatch.Draw(Main.particlegraphics, Vector2.Lerp(position1, position2, percent) + wobble, graphic2, new Color(0.5f, 1 - i / 60f, 0.5f + i / 60f, 0.8f * (1f - j)), rotation2, Vector2.One * 31, 0.5f, SpriteEffects.None, 0);
                                spriteBatch.Draw(Main.particlegraphics, Vector2.Lerp(position1, position2, percent) + wobble, graphic3, new Color(1, 1, 1, 0.5f * (1f - j)), rotation2, Vector2.One * 31, 0.5f, SpriteEffects.None, 0);
                            }
                        }
                    }

                }
                else if (astralcutscenestep < 60 * 3)
                {

                    // Fading after a pickup only shrinks the blade here. It does not enlarge it.
                    byte alpha = (byte)(235 * (1 - fadepercent));

                    if (flash && timer % 10 < 5)
                        alpha = (byte)(alpha / 2);


                    float fade = 0, shrink = 1;


                    if (pickedup == true)
                    {
                        shrink = (1 - fadepercent) * 2;
                    }


                    // After step 60 the blade fades over 120 steps. Example: step 120 gives fade
                    // 0.5 and half the alpha.
                    if (astralcutscenestep > 60)
                    {
                        fade = (astralcutscenestep - 60) / (60f * 2);
                        alpha = (byte)(alpha * (1 - fade));
                    }


                    // Same wrapped-copy rule as DrawItem.
                    if (xoffset == 0 && Main.gamemode != Main.GameMode.Mission)
                    {
                        if (position.X - shrink * (0.75f + fade * 2) * size * 64 < 0)
                            DrawAstral(spriteBatch, itemgraphic, Main.playwidth);
                        if (position.X + shrink * (0.75f + fade * 2) * size * 64 > Main.playwidth)
                            DrawAstral(spriteBatch, itemgraphic, -Main.playwidth);
                    }


                    // Scaled by size without the / 4 used in DrawItem.
                    spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), soulrect, new Color(color1, alpha), rotation * -0.7f, new Vector2(128, 128), shrink * (2 + (float)Math.Sin(rotation * 0.8f) / 3 + fade * 3) * soulsize * size, SpriteEffects.FlipHorizontally, 0);
                    spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, (float)Math.Sin(rotation) * 4 - groundoffset * size / 4), soulrect, new Color(color2, alpha), rotation * 1.2f, new Vector2(128, 128), shrink * (2 - (float)Math.Sin(rotation * 0.8f) / 3 + fade * 3) * soulsize * size, SpriteEffects.None, 0);

                    // The blade itself is shown only until step 60, when it is handed over. It is
                    // rotated by astralrotation plus 180 degrees and scaled 0.5 * (1 + fade),
                    // independent of size.
                    if (astralcutscenestep < 60)
                    {
                        spriteBatch.Draw(itemgraphic, position + new Vector2(xoffset, -groundoffset * size / 4), new Rectangle(3 * 256, 6 * 256, 256, 256), new Color(Color.White, alpha), astralrotation + MathHelper.ToRadians(180), new Vector2(128, 128), shrink * (1f + fade) * 0.5f, SpriteEffects.None, 0);
                    }
                }
            }
        }



        /// <summary>
        /// Restores hitpoints. Under Cheat.OneHP the constructor skips Init, so the pickup never
        /// appears.
        /// </summary>
        public class HealthPickup : Pickup
        {
            public int health;

            public HealthPickup(Vector2 newposition, int newhealth)
            {
                if (!Cheats.Active(Cheat.OneHP))
                    Init(newposition, newhealth);
            }

            public void Init(Vector2 newposition, int newhealth)
            {
                Init(newposition);

                color1 = new Color((byte)255, (byte)200, (byte)255);
                health = newhealth;
                // Size ranges from 0.7 to 1.7. Example: 8 hp gives 0.8 + 0.2 = 1.0, and 30 hp
                // gives 1.5 + 0.2 = 1.7.
                size = MathHelper.Clamp((float)newhealth / 10, 0.5f, 1.5f) + 0.2f;
                graphic = new Rectangle(5 * 256, 7 * 256, 256, 256);
            }

            /// <summary>
            /// Always consumed, even at full health.
            /// </summary>
            public override void PickUp(int preferredslot, bool IsNotAutoPickup, bool autoequip)
            {
                base.PickUp(preferredslot, IsNotAutoPickup, autoequip);
                Sound.Play("jump2", 0.6f, 0.5f);

                if (IsNotAutoPickup)
                    Main.player.norapidfire = true;
                delete = true;

                // The refill sound plays only when the player was below maximum.
                if (Main.player.hitpoints < Main.player.GetMaxHP())
                    Main.weaponbar.RefillSound();

                Main.player.hitpoints += health;

                // Capped at GetMaxHP, while the text still shows the full amount. Example: 7 of 10
                // hp plus 5 shows "+5 hp" and leaves 10.
                if (Main.player.hitpoints > Main.player.GetMaxHP())
                    Main.player.hitpoints = Main.player.GetMaxHP();

                PickUpEffect("+" + health + " hp", Color.Pink, Color.White);
            }


            /// <summary>
            /// Hue position advancing 0.01 per frame, so color2 cycles through the rainbow through
            /// Main.HSV.
            /// </summary>
            float color2position;
            public override bool Update()
            {
                color2position += 0.01f;
                color2 = Main.HSV(color2position, 0.5f, 1, 1);
                return base.Update();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
            {
                DrawItem(spriteBatch, itemgraphic, 0);
            }

        }


        /// <summary>
        /// Refills the current weapon slot only.
        /// </summary>
        public class AmmoPickup : Pickup
        {
            public int ammo;

            public AmmoPickup(Vector2 newposition, int newammo)
            {
                Init(newposition, newammo);
            }

            public void Init(Vector2 newposition, int newammo)
            {
                // With Cheat.Jump active the pickup is never registered, like weapons.
                if (Cheats.Active(Cheat.Jump))
                    return;


                Init(newposition);
                ammo = newammo;

                // Size ranges from 0.5 to 1.25 and reaches its maximum at half of maxammo.
                // Example: a quarter of maxammo gives 0.5 * 0.75 + 0.5 = 0.875.
                size = MathHelper.Clamp((float)ammo / Main.maxammo * 2, 0, 1) * 0.75f + 0.5f;
                graphic = new Rectangle(6 * 256, 7 * 256, 256, 256);
            }

            /// <summary>
            /// PickUpItems offers this only when the current slot has a weapon and is below
            /// maxammo. The added ammo is capped there.
            /// </summary>
            public override void PickUp(int preferredslot, bool IsNotAutoPickup, bool autoequip)
            {
                base.PickUp(preferredslot, IsNotAutoPickup, autoequip);
                Sound.Play("jump2", 0.6f, 0.2f);

                if (IsNotAutoPickup)
                    Main.player.norapidfire = true;
                delete = true;


                Main.player.ammo[Main.player.currentweapon] += ammo;

                if (Main.player.ammo[Main.player.currentweapon] > Main.maxammo)
                    Main.player.ammo[Main.player.currentweapon] = Main.maxammo;

                Main.player.RecalculateCombinedShotAmmo();
                PickUpEffect("+ammo", Color.Black, Color.White);
            }

            public override bool Update()
            {
                // Takes the player's colours with the two swapped, refreshed every frame.
                color1 = Main.player.color2;
                color2 = Main.player.color1;
                return base.Update();
            }

            public override void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
            {
                DrawItem(spriteBatch, itemgraphic, 0);
            }
        }

        /// <summary>
        /// Power-up on the ground. type is a Powerups id and percentage is the share of its full
        /// time it grants.
        /// </summary>
        public class MiscPickup : Pickup
        {
            public int type;
            public int percentage;

            public MiscPickup(Vector2 newposition, int type, int percentage)
            {
                Init(newposition, type, percentage);
            }

            public void Init(Vector2 newposition, int newtype, int newpercentage)
            {
                // OmegaWeapon is never spawned in missions.
                if (newtype == (byte)Items.Powerups.OmegaWeapon && Main.gamemode == Main.GameMode.Mission)
                    return;

                Init(newposition);

                type = newtype;
                percentage = newpercentage;

                size = 1;

                if (newtype == (byte)Items.Powerups.HellfireCircle || newtype == (byte)Items.Powerups.OmegaWeapon)
                    size = 2;

                // Power-up cells start at row 5, 8 per row. Example: OmegaWeapon (9) uses column 1
                // of row 6.
                graphic = new Rectangle(type % 8 * 256, (type / 8 + 5) * 256, 256, 256);

                color1 = Items.powerupcolors1[type];
                color2 = Items.powerupcolors2[type];
            }


            /// <summary>
            /// Adds timed power-up to the player. Shield and HellfireCircle are kept exclusive.
            /// </summary>
            public override void PickUp(int preferredslot, bool IsNotAutoPickup, bool autoequip)
            {
                base.PickUp(preferredslot, IsNotAutoPickup, autoequip);
                Sound.Play("jump2", 0.6f, -0.3f);

                if (IsNotAutoPickup)
                    Main.player.norapidfire = true;

                delete = true;

                Color c1 = color1;
                Color c2 = color2;

                // The text is chosen before the Shield-to-HellfireCircle switch below, so it still
                // names the Shield.
                PickUpEffect(Items.powerupnames[type], c1, c2);
                // Collecting a Shield while HellfireCircle is active extends HellfireCircle
                // instead.
                if (type == (byte)Items.Powerups.Shield && Main.player.powerups[(byte)Items.Powerups.HellfireCircle] > 0)
                    type = (byte)Items.Powerups.HellfireCircle;

                // Adds percentage of the full time, capped at it. Example: a Shield at 50% adds
                // 800; from 1200 that would reach 2000, so it is capped at 1600.
                Main.player.powerups[type] += (int)(Items.poweruptimes[type] * (percentage / 100f));

                if (Main.player.powerups[type] > Items.poweruptimes[type])
                    Main.player.powerups[type] = Items.poweruptimes[type];

                // Gaining HellfireCircle clears any Shield time.
                if (type == (byte)Items.Powerups.HellfireCircle)
                    Main.player.powerups[(byte)Items.Powerups.Shield] = 0;
            }

            public override bool Update()
            {
                return base.Update();
            }

            /// <summary>
            /// Drawn as the spinning-square power-up look.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D shotgraphic)
            {
                DrawPowerup(spriteBatch, itemgraphic, 0);
            }

        }

    }
}
