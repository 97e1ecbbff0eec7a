/*
 * Draws the in-game panel of three weapon ammo bars, a health bar and, when needed, an air or fuel
 * bar, and animates it from frame to frame. Update runs once per frame. It eases the slot ring
 * toward the current weapon and follows hit point changes through lasthp, barhitpoints, hpshake
 * and hpwobble. It also plays the refill sound and rolls the random split and flicker timers. Draw
 * reads that state and hands off to DrawNormal for display types 0 to 3 or to DrawBasic for the
 * rest; both use the digit drawing, colour lookups and combine test further down. StartLevel and
 * SwitchedBar resync the hit point copies when the shown value must jump.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class WeaponBar
    {

        /// <summary>
        /// Overall size multiplier. Layout offsets are multiplied by scale * scaleresolution before
        /// they reach the screen.
        /// </summary>
        public float scale = 1f;
        public int percentage;
        private Texture2D graphic;
        private Texture2D graphic2;
        public Vector2 position;
        /// <summary>
        /// Second scale factor. DrawNormal sets it to 0.5 and DrawBasic to 0.525 at the start of
        /// each call, so GetType6Position and both DrawNumberBasic overloads use whichever draw set
        /// it last.
        /// </summary>
        public float scaleresolution;
        /// <summary>
        /// Number of display types. Draw sends 0 to 3 to DrawNormal and any higher value to
        /// DrawBasic, where 4 and 5 get their own layouts.
        /// </summary>
        public static int numdisplaytypes = 6;
        public int displaytype;
        /// <summary>
        /// When 0 or above, replaces displaytype inside DrawNormal only, and -1 leaves displaytype
        /// in charge. Draw still picks the method from displaytype alone.
        /// </summary>
        public int displaytypeoverride = -1;
        /// <summary>
        /// Fractional ring position of the three slots, kept in [0, 3) by Update. A whole value
        /// means one slot faces straight to the front.
        /// </summary>
        private float rotation;
        /// <summary>
        /// rotation rounded to the nearest slot. DrawNormal uses it to order the slots from back to
        /// front.
        /// </summary>
        private int rotationround;
        /// <summary>
        /// Grows by 0.025 per Update and wraps at 1, one cycle every 40 frames. It drives the pulse
        /// of the combine marker.
        /// </summary>
        private float flashtimer;
        /// <summary>
        /// Static, so every WeaponBar and the static colour functions share one value. It gains 1/3
        /// per Update and wraps at 64, and any Init resets it for all instances at once.
        /// </summary>
        private static float animtimer;
        /// <summary>
        /// Hit points seen at the previous Update. A difference from GetHitpoints starts the loss
        /// or gain animation.
        /// </summary>
        private int lasthp;
        /// <summary>
        /// The lagging, displayed hit point value. After a loss it sits above the real value and
        /// drains one point per frame once the shake ends. After a gain it marks where the refill
        /// started.
        /// </summary>
        private float barhitpoints;
        /// <summary>
        /// Shake strength. It is set to 1 on damage and falls by 1/30 per frame, and DrawNormal
        /// moves the health bar sideways by up to 5 pixels times this value.
        /// </summary>
        private float hpshake;
        /// <summary>
        /// Refill progress: 1 when hit points change, falling to 0. During a gain, the shown number
        /// and fill are lerped from barhitpoints toward the real value by it.
        /// </summary>
        private float hpwobble;
        private float shaketimer;
        /// <summary>
        /// True when the input control scheme is 0. It decides how strongly DrawBasic tints the
        /// non-current slots under powerup 9.
        /// </summary>
        private bool control;
        /// <summary>
        /// Row where a flickering digit is cut in two. splitx1 and splitx2 are the sideways nudges
        /// of its top and bottom halves, and Update rerolls all three after splittimer runs out.
        /// </summary>
        private int splity;
        private int splitx1;
        private int splitx2;
        private int splittimer;
        /// <summary>
        /// Flips between 0 and 1 during switch windows. Flickering digits draw this glyph in place
        /// of the real one.
        /// </summary>
        private int onedisplay;
        /// <summary>
        /// Frames until Update schedules the next switch window.
        /// </summary>
        private int swaptimer;
        /// <summary>
        /// While this counts down, flickering digits show only on frames where it mod 4 is below 2.
        /// Once it is negative they show every frame. DrawBasic also seeds its dark-mode glitch
        /// from it.
        /// </summary>
        private int flickertimer;
        /// <summary>
        /// Frames left in the current window during which onedisplay flips.
        /// </summary>
        private int switchtimer;
        /// <summary>
        /// Tick counter of the refill sound. -1 means idle, and RefillSound sets it to 0 to start.
        /// </summary>
        private int soundtimer;
        /// <summary>
        /// Volume of the refill sound. A hit or the OneHP cheat sets it to 0, which cuts the sound
        /// off in Update.
        /// </summary>
        private float soundvolume;
        /// <summary>
        /// Source of the per-frame random choices for splits, flicker, switch windows and shake
        /// phase.
        /// </summary>
        private Random2 rand;

        /// <summary>
        /// Keeps the bar sheet and health sheet. Init then reads Main.player, so the player must
        /// exist before a WeaponBar is built.
        /// </summary>
        public WeaponBar(Texture2D bargraphics, Texture2D hpgraphics, Random2 newrand)
        {
            rand = newrand;
            graphic = bargraphics;
            graphic2 = hpgraphics;
            Init();
        }
        /// <summary>
        /// Resets layout and animation state. The hit point copies start from Main.player.hitpoints
        /// directly, not from a controlled enemy, and displaytype returns to 0.
        /// </summary>
        public void Init()
        {
            position = new Vector2(0, 0);
            scale = 1f;
            scaleresolution = 0.5f;
            flashtimer = 0;
            animtimer = 0;
            lasthp = Main.player.hitpoints;
            barhitpoints = Main.player.hitpoints;
            hpshake = 0;
            hpwobble = 0;
            splity = 0;
            splitx1 = 0;
            splitx2 = 0;
            splittimer = 0;
            onedisplay = 0;
            swaptimer = 0;
            flickertimer = 0;
            switchtimer = 0;
            displaytype = 0;
            control = false;
        }
        /// <summary>
        /// Sets both hit point copies to the current value, so a new level opens with no shake,
        /// drain or refill.
        /// </summary>
        public void StartLevel()
        {
            lasthp = GetHitpoints();
            barhitpoints = lasthp;
        }
        /// <summary>
        /// Hit points of whatever the player drives: the enemy in enemycontrolling when set,
        /// otherwise the player.
        /// </summary>
        int GetHitpoints()
        {
            if (Main.player.enemycontrolling == null)
                return Main.player.hitpoints;
            return Main.player.enemycontrolling.hitpoints;
        }
        /// <summary>
        /// Maximum that matches GetHitpoints. Every bar fraction in this class divides by it.
        /// </summary>
        int GetMaxHitpoints()
        {
            if (Main.player.enemycontrolling == null)
                return Main.player.GetMaxHP();
            return Main.player.enemycontrolling.hitpointmax;
        }
        /// <summary>
        /// Advances one frame of the animation state that Draw, DrawNormal and DrawBasic read.
        /// </summary>
        public void Update(Input input)
        {
            // Of the three targets currentweapon, currentweapon + 3 and currentweapon - 3,
            // rotation eases a fifth of the way toward the nearest, so the ring turns the short
            // way round. Example: rotation 2.8, currentweapon 0 gives a distance of 0.2 to 3
            // against 2.8 to 0, so rotation becomes 2.84 and later wraps toward 0.
            int maxw = 3;
            if (Math.Abs((Main.player.currentweapon + maxw) - rotation) < Math.Abs(Main.player.currentweapon - rotation))
            {
                rotation += ((Main.player.currentweapon + maxw) - rotation) / 5f;
            }
            else if (Math.Abs((Main.player.currentweapon - maxw) - rotation) <
                     Math.Abs(Main.player.currentweapon - rotation))
            {
                rotation += ((Main.player.currentweapon - maxw) - rotation) / 5f;
            }
            else
            {
                rotation += (Main.player.currentweapon - rotation) / 5f;
            }

            if (input.controlscheme == 0)
                control = true;
            else
                control = false;
            // With three evil weapons in Mission mode, hpshake is reset to 0.3 every frame. After
            // the 1/30 decay below it stays near 0.27, so the bar keeps shaking and the drain step
            // never runs.
            if (Main.player.GetNumEvilWeapons() == 3 && Main.gamemode == Main.GameMode.Mission)
                hpshake = 0.3f;
            // Wrap into [0, 3) after easing. Then snap to the whole value when within 0.05, so the
            // easing ends exactly on a slot and rotationround matches it.
            while (rotation >= maxw)
                rotation -= maxw;
            while (rotation < 0)
                rotation += maxw;
            rotationround = (int) Math.Round(rotation);
            if (Math.Abs(rotation - rotationround) < 0.05)
                rotation = rotationround;
            flashtimer += 0.025f;
            flashtimer %= 1;
            // At 1/3 per frame, a full cycle takes 192 frames. The animtimer % 4 < 2 tests
            // elsewhere are therefore true for 6 frames out of every 12.
            animtimer += 0.33333334f;
            animtimer %= 64;
            // Decay the shake. Only after it drops below 0 does the trail start to drain, one
            // point per frame, and only while the refill wobble is below 0.3.
            hpshake -= 0.033333335f;
            // Clamp first, so a lowered maximum can't leave the trail past the end of the bar.
            if (barhitpoints > GetMaxHitpoints())
                barhitpoints = GetMaxHitpoints();
            if (hpshake < 0)
            {
                hpshake = 0;
                if (GetHitpoints() < barhitpoints && hpwobble < 0.3f)
                    barhitpoints--;
            }
            // On a gain, the trail starts from the old value and the wobble restarts. lasthp takes
            // the new value, so this runs once per change. Example: 40 to 70 leaves barhitpoints
            // 40, lasthp 70 and hpwobble 1.
            if (GetHitpoints() > lasthp)
            {
                barhitpoints = lasthp;
                lasthp = GetHitpoints();
                hpwobble = 1;
            }
            // On a loss, the trail holds the old value for the later drain, both effects restart
            // and any refill sound stops.
            if (GetHitpoints() < lasthp)
            {
                barhitpoints = lasthp;
                lasthp = GetHitpoints();
                hpshake = 1;
                hpwobble = 1;
                soundvolume = 0f;
            }
            // The OneHP cheat pins both copies to 1 and cancels every effect. It runs after the
            // two branches above, so it wins over them.
            if (Cheats.Active(Cheat.OneHP))
            {
                soundvolume = 0f;
                barhitpoints = 1;
                lasthp = 1;
                hpshake = 0;
                hpwobble = 0;
            }

            // Refill progress as a fraction of the maximum, positive only while refilling. Scaled
            // by 1 - hpwobble, it grows from 0 to the full gap, and percent * 3 goes to both
            // refill sounds.
            float percent = (GetHitpoints() - barhitpoints) / GetMaxHitpoints();
            // During a gain, the wobble falls by 1/gap per frame, capped at 0.05: a 40 point gap
            // takes 40 frames and a 10 point gap 20. Otherwise it falls 0.025 a frame (40 frames),
            // or 1/90 for Boki (90 frames).
            if (hpwobble > 0)
            {
                if (GetHitpoints() > barhitpoints)
                {
                    percent *= 1 - hpwobble;
                    hpwobble -= Math.Min(1f / (GetHitpoints() - barhitpoints), 0.05f);
                }
                else if (Main.player.enemycontrolling != null)
                    hpwobble -= 0.025f;
                else if (Main.player is Main.Boki)
                    hpwobble -= 1f / 90;
                else
                    hpwobble -= 0.025f;
            }
            // Every third tick plays both refill sounds at soundvolume. Volume holds while the
            // wobble runs, then drops 0.1 per play, fading out over about 30 frames. When the
            // volume is gone or soundtimer is idle, the counter is parked at -1.
            if (soundtimer >= 0 && soundvolume > 0)
            {
                if (soundtimer % 3 == 0)
                {
                    Sound.Play("healthrefill", 0.3f * soundvolume, percent * 3);
                    Sound.Play("beep", soundvolume, percent * 3);
                    if (hpwobble == 0 || soundvolume < 1)
                        soundvolume -= 0.1f;
                }
                soundtimer++;
            }
            else
                soundtimer = -1;
            // The decrements above can overshoot below 0, so clamp here.
            if (hpwobble < 0)
                hpwobble = 0;
            // A random phase for the health bar's shake in DrawNormal.
            shaketimer = rand.Next(0, 10000);
            // After splittimer runs out, a rand roll may pick a new cut row and shift just one of
            // the two halves, with the other set to 0. The cut then holds for 2 frames.
            if (splittimer <= 0 && rand.Next(0, 3) == 0)
            {
                splity = rand.Next(0, 64);
                if (rand.Next(0, 2) == 0)
                {
                    splitx1 = rand.Next(-1, 2);
                    splitx2 = 0;
                }
                else
                {
                    splitx2 = rand.Next(-1, 2);
                    splitx1 = 0;
                }
                splittimer = 2;
            }
            // Each time swaptimer runs out, it is rescheduled and a new switchtimer window opens.
            if (swaptimer <= 0)
            {
                swaptimer = rand.Next(5, 30);
                switchtimer = rand.Next(4, 10);
            }
            // Now and then restarts the flicker countdown read by the digit drawing.
            if (rand.Next(0, 60) == 0)
                flickertimer = rand.Next(8, 18);
            // Within a window, onedisplay flips on frames where switchtimer mod 4 is 0 or 1.
            // Example: switchtimer counting 5 down to 0 flips at 5, 4, 1 and 0.
            if (switchtimer % 4 < 2 && switchtimer >= 0)
                onedisplay = 1 - onedisplay;
            // All four timers count down every frame and keep going negative while idle. The
            // checks above only test <= 0 or >= 0, so this is harmless.
            splittimer--;
            swaptimer--;
            flickertimer--;
            switchtimer--;
        }
        /// <summary>
        /// Starts the refill sound loop in Update at full volume. A later loss or the OneHP cheat
        /// stops it.
        /// </summary>
        public void RefillSound()
        {
            soundtimer = 0;
            soundvolume = 1f;
        }
        /// <summary>
        /// Setting lasthp to 0 makes the next Update see a gain from 0 with hpwobble 1, so the new
        /// bar fills up silently. Example: at 50 hit points, barhitpoints is set to 50 here, then
        /// to 0 in Update, with lasthp 50.
        /// </summary>
        public void SwitchedBar()
        {
            soundvolume = 0f;
            soundtimer = -1;
            lasthp = 0;
            barhitpoints = GetHitpoints();
        }
        /// <summary>
        /// Layouts 0 to 3 go to DrawNormal and all others to DrawBasic. displaytypeoverride plays
        /// no part in this choice.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Font font, Input input, bool inweaponmenu)
        {
            if (displaytype < 4)
            {
                DrawNormal(spriteBatch, font, input, inweaponmenu);
            }
            else
            {
                DrawBasic(spriteBatch, font, input, inweaponmenu);
            }
        }
        /// <summary>
        /// Layouts 0 to 3 (displaytypeoverride, when set, stands in for displaytype). The three
        /// weapon slots sit on a ring turned by rotation, the current one at the front, each with
        /// its ammo and name. Layouts 0 and 2 add the health bar with its number, the air or fuel
        /// left, the combo name and the switch keys; 2 puts the health bar above the slots. 1
        /// shows only the slots, and 3 lines them up in a row.
        /// </summary>
        public void DrawNormal(SpriteBatch spriteBatch, Font font, Input input, bool inweaponmenu)
        {
            int type = displaytypeoverride >= 0 ? displaytypeoverride : displaytype;
            bool full = type == 0 || type == 2;
            // Set the shared scaleresolution before any helper below reads it.
            scaleresolution = 0.5f;
            float s = scale * scaleresolution;
            int[] storeweapons = new int[] { };
            // As in DrawBasic, the random-weapon effect shows its weapons only while drawing.
            if (Main.player.weaponrandomtime > 0)
            {
                // Clone keeps the real loadout so it can be put back at the end. The restore tests
                // the same weaponrandomtime, so swap and restore stay paired.
                storeweapons = (int[])Main.player.weapon.Clone();
                Main.player.weapon = Main.player.weaponrandom;
            }
            // -90 degrees turns each vertical strip of the sheet so that its length runs to the
            // right. Source height becomes on-screen length.
            float barangle = MathHelper.ToRadians(-90);
            float barper = 1;
            // Fades slots and the key row to 20% while an enemy is controlled or ArikanD runs the
            // cutscene, and the Jump cheat hides them. The health bar itself ignores barper.
            if (Main.player.enemycontrolling != null || Main.CutsceneMaster is Main.ArikanD)
                barper = .2f;
            if (Cheats.Active(Cheat.Jump))
                barper = 0;
            Vector2 slots = position + new Vector2(60, type == 2 ? 140 : 50) * s;
            // The back slots are drawn first so the front one covers them.
            for (int k = 0; k < 3; k++)
            {
                // With rotationround r, the order is r + 1, r + 2, then r, so the front slot is
                // drawn last.
                int i = (rotationround + 1 + k) % 3;
                // The angle of each slot from the front. Its cosine is depth (1 at the front, -0.5
                // at the back) and its sine is the sideways place. Example: rotation 0, slot 1 has
                // angle 2π/3, so it sits 104 right and 60 down at 0.625 scale, all times s.
                float angle = (i - rotation) * MathHelper.TwoPi / 3;
                float depth = (float)Math.Cos(angle);
                Vector2 pos = slots + new Vector2(0, (1 - depth) * 40) * s + new Vector2((float)Math.Sin(angle) * 120, 0) * s;
                // Type 3 drops the ring. Slots sit 300 units apart, at full scale and full alpha.
                if (type == 3)
                    pos = slots + new Vector2(i * 300, 0) * s;
                float slotscale = type == 3 ? s : s * (0.75f + 0.25f * depth);
                float alpha = barper * (type == 3 || i == Main.player.currentweapon ? 1 : 0.6f);
                int weapon = Main.player.weapon[i];
                // Length of the ammo fill out of 256 sheet rows, using integer division. Full ammo
                // uses the whole strip.
                int ammo = 256 * Main.player.ammo[i] / Main.maxammo;
                // Background strip first, then the colour fill and the weapon's overlay. Both are
                // cut to the same ammo rows so their lengths match.
                spriteBatch.Draw(graphic, pos, new Rectangle(384, 256, 32, 256), new Color(1, 1, 1, alpha), barangle, Vector2.Zero, slotscale, SpriteEffects.None, 0);
                Color color = new Color(GetBarColor(weapon), alpha);
                Color color2 = new Color(GetBarColor2(weapon), alpha);
                spriteBatch.Draw(graphic, pos, new Rectangle(384, 0, 32, ammo), color, barangle, Vector2.Zero, slotscale, SpriteEffects.None, 0);
                spriteBatch.Draw(graphic, pos, new Rectangle(GetBarX(weapon), GetBarY(weapon) - 256, 32, ammo), color2, barangle, Vector2.Zero, slotscale, SpriteEffects.None, 0);
                if (weapon >= 0)
                {
                    font.UseAltFont(4);
                    font.DrawStringCenterOneFrameShadow(Main.GetWeaponNameOnBar(weapon, Main.player.weaponmod[i]), pos + new Vector2(128, -32) * slotscale, new Color(1f, 1f, 1f, alpha), new Color(0f, 0f, 0f, alpha), (int)(33 * slotscale), (int)(30 * slotscale), 1, 1);
                    font.UseAltFont(0);
                }
                // The combine marker appears only in full layouts. It pulses twice per 40-frame
                // flashtimer cycle, and its origin of -320 places it past the end of the bar.
                if (DoesWeaponCombine(i) && full)
                {
                    spriteBatch.Draw(graphic, pos, new Rectangle(288, 225, 32, 32), new Color(1, 1, 1, alpha * (0.5f + 0.5f * (float)Math.Sin(flashtimer * Math.PI * 4))), barangle, new Vector2(0, -320), slotscale, SpriteEffects.None, 0);
                }
                // Ammo as a percentage, rounded up so that any ammo left shows at least 1.
                DrawNumberBasic(pos + new Vector2(288, -16) * slotscale, (int)Math.Ceiling(Main.player.ammo[i] * 100.0 / Main.maxammo), spriteBatch, false, alpha);
            }
            if (full)
            {
                int hitpoints = GetHitpoints();
                // While refilling, the bar and number rise with the wobble, as in DrawBasic.
                if (hitpoints > barhitpoints)
                    hitpoints = (int)MathHelper.Lerp(hitpoints, barhitpoints, hpwobble);
                if (!Main.player.alive)
                    hitpoints = 0;
                // Type 2 puts the health row above the slots at y 50, other types below them at
                // 330. The shake is added in pixels after scaling: sine of the random shaketimer
                // times hpshake times 5.
                Vector2 hpos = position + new Vector2(60, type == 2 ? 50 : 330) * s + new Vector2((float)Math.Sin(shaketimer) * hpshake * 5, 0);
                // Fill and trail lengths out of 512 sheet pixels, both capped at full. Example:
                // max 100, hp 60, barhitpoints 80 give barhp 307 and trail 409, so a pale strip
                // 102 wide marks the loss.
                int barhp = (int)(512 * Math.Min((float)hitpoints / GetMaxHitpoints(), 1));
                int trail = (int)(512 * Math.Min(barhitpoints / GetMaxHitpoints(), 1));
                spriteBatch.Draw(graphic2, hpos, new Rectangle(0, 64, 512, 64), Color.White, 0, Vector2.Zero, s, SpriteEffects.None, 0);
                if (trail > barhp)
                    spriteBatch.Draw(graphic2, hpos + new Vector2(barhp, 0) * s, new Rectangle(barhp, 0, trail - barhp, 64), new Color(255, 255, 255, 128), 0, Vector2.Zero, s, SpriteEffects.None, 0);
                Color barcolor = Main.player is Main.Savant ? new Color(255, 100, 255) : new Color(255, 10, 10);
                // Powerup 4 or the Invincible cheat flashes the fill cyan, 6 frames on and 6 off
                // on animtimer.
                if ((Main.player.Powerup(4) || Cheats.Active(Cheat.Invincible)) && animtimer % 4 < 2)
                    barcolor = new Color(10, 255, 255);
                spriteBatch.Draw(graphic2, hpos, new Rectangle(0, 0, barhp, 64), barcolor, 0, Vector2.Zero, s, SpriteEffects.None, 0);
                // The int overload adds position and multiplies by s itself, so the offset is
                // divided back by s. Only the y offset is passed, so the number doesn't shake. A
                // value of exactly 1 flickers.
                DrawNumberBasic(0, (int)((hpos.Y - position.Y) / s), hitpoints, spriteBatch, hitpoints == 1);

                // -1 means no air row. Air shows only while no enemy is controlled, and a
                // controlled Dengrahx or GigaDengrahx shows its fuel on the same row.
                float airpercent = -1;
                if (Main.player.airdisplaytime > 0 && Main.player.enemycontrolling == null)
                    airpercent = Main.player.airpercent;
                if (Main.player.enemycontrolling is Main.Dengrahx)
                    airpercent = (Main.player.enemycontrolling as Main.Dengrahx).fuel;
                if (Main.player.enemycontrolling is Main.GigaDengrahx)
                    airpercent = (Main.player.enemycontrolling as Main.GigaDengrahx).fuel;
                if (airpercent >= 0)
                {
                    // Below a quarter, the row flashes red on the same 6-frame beat as the
                    // invincibility flash.
                    Color aircolor = animtimer % 4 < 2 && airpercent < .25f ? Color.Red : Color.Aqua;
                    spriteBatch.Draw(graphic2, hpos + new Vector2(0, 70) * s, new Rectangle(0, 128, (int)(512 * airpercent), 32), aircolor, 0, Vector2.Zero, s, SpriteEffects.None, 0);
                }
                if (!string.IsNullOrEmpty(Main.player.comboweaponname))
                    font.DrawStringOneFrameShadow(Main.player.comboweaponname, hpos + new Vector2(0, 110) * s, Color.White, Color.Black, (int)(40 * s), (int)(40 * s), 1, 1);
                // The key names for switching weapons are hidden in the weapon menu and fade with
                // barper.
                if (!inweaponmenu)
                {
                    font.DrawStringOneFrameShadow(input.GetKeyName("Switch L") + " / " + input.GetKeyName("Switch R"), slots + new Vector2(-40, 200) * s, new Color(1f, 1f, 1f, barper), new Color(0f, 0f, 0f, barper), (int)(30 * s), (int)(30 * s), 1, 1);
                }
            }
            // Put the real loadout back once drawing is done.
            if (Main.player.weaponrandomtime > 0)
            {
                Main.player.weapon = storeweapons;
            }
        }
        /// <summary>
        /// Layouts 4 and 5: slots are stacked in a column (4) or spread across the screen by
        /// GetType6Position (5). Each slot has a frame, name, ammo percent and a dim overlay when
        /// not current. Then come the health bar with its label and number, and an air or fuel row
        /// when needed. Three evil weapons in Mission mode turn the health into a glitch effect;
        /// three holy ones show it full and pale yellow.
        /// </summary>
        public void DrawBasic(SpriteBatch spriteBatch, Font font, Input input, bool inweaponmenu)
        {
            Vector2 barorigin = position;
            // While pausing in layout 4, outside submenu 1, the panel slides toward a y between
            // -20 and 10 by pausepercent2. Example: Y 100 with pausepercent2 0.5 moves to 55.
            if (Main.pausepercent2 > 0 && PauseMenu.submenu != 1 && displaytype == 4)
            {
                barorigin += (new Vector2(barorigin.X, MathHelper.Clamp(barorigin.Y, -20f, 10f)) - barorigin) * Main.pausepercent2;
            }
            // Set the shared scaleresolution for this layout before any helper reads it.
            scaleresolution = .525f;
            int[] storeweapons = new int[]{};
            if (Main.player.weaponrandomtime > 0)
            {
                storeweapons = (int[])Main.player.weapon.Clone();
                Main.player.weapon = Main.player.weaponrandom;
            }
            // dark swaps the health number for random digits and glitch strips. stainedglass fills
            // the bar and shows a symbol in place of the number.
            bool dark = Main.player.GetNumEvilWeapons() == 3 && Main.gamemode == Main.GameMode.Mission;
            bool stainedglass = Main.player.GetNumHolyWeapons() == 3 && Main.gamemode == Main.GameMode.Mission;
            int hitpoints = GetHitpoints();
            // As in DrawNormal, a refill lifts the shown value with the wobble. stainedglass then
            // overrides it with the maximum.
            if (GetHitpoints() > barhitpoints)
                hitpoints = (int)MathHelper.Lerp(hitpoints, barhitpoints, hpwobble);
            if (stainedglass)
            {
                hitpoints = GetMaxHitpoints();
            }
            Vector2 pos;
            float barangle = MathHelper.ToRadians(-90 * 1f);
            int trailhp;
            // Savant draws its bar sprites 302 pixels further left on the sheet, at x 82.
            int barshiftx = 0;
            if (Main.player is Main.Savant)
            {
                barshiftx = -302;
            }
            // Layout 4 sets cmb, stacking slots 48 units apart below the health bar. Any other
            // non-5 value sets disp, spacing them 380 apart in a row. Example for 4: slots at y
            // 96, 144 and 192 before scaling, with health at 50.
            int disp = 0;
            int cmb = 0;
            if (displaytype == 4)
            {
                cmb = 1;
            }
            else
            {
                disp = 1;
            }
            float barper = 1;
            if (Main.player.enemycontrolling != null || Main.CutsceneMaster is Main.ArikanD)
            {
                barper = .2f;
            }
            if (Cheats.Active(Cheat.Jump))
                barper = 0;
            for (int i = 0; i < 3; i++)
            {


                if (displaytype != 5)
                {
                    pos = barorigin + (new Vector2(60 + (i * 380 + 380) * disp, 50 + (i * 48 + 46) * cmb)) * scale * scaleresolution;
                    // The current slot is nudged 20 units right here, or 21 down in layout 5.
                    if (Main.player.currentweapon == i)
                        pos.X += 20 * scale * scaleresolution;
                }
                else
                {
                    pos = GetType6Position(i);
                    if (Main.player.currentweapon == i)
                        pos.Y += 21 * scale * scaleresolution;
                }
                spriteBatch.Draw(graphic, pos, new Rectangle(384 + barshiftx, 256, 32, 256), new Color(1, 1, 1, barper), barangle,
                                 new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                Color color = new Color(GetBarColor(Main.player.weapon[i % 3]), (byte) 200);
                Color color2 = new Color(GetBarColor2(Main.player.weapon[i % 3]), (byte) 200);
                // Powerup 9 tints gun slots (ids below 10) with cycling hues, each slot a third of
                // the wheel apart and the second colour 0.1 ahead of the first. The current slot
                // takes the full tint; others take half with control scheme 0 and none otherwise.
                if (Main.player.Powerup(9) && Main.player.weapon[i % 3] < 10)
                {
                    float per = 1f;
                    if (control)
                        per = (i % 3 == Main.player.currentweapon ? 1f : .5f);
                    else
                        per = (i % 3 == Main.player.currentweapon ? 1 : 0);
                    color = Color.Lerp(color, Main.HSV(animtimer / 8 + i / 3f - .1f, 1, 1, color.A / 255f), 1f * per);
                    color2 = Color.Lerp(color2, Main.HSV(animtimer / 8 + i / 3f, 1, 1, color.A / 255f), 1f * per);
                }
                // Alpha is then forced to barper for both colours, replacing the 200 and any tint
                // alpha.
                color.A = (byte)(255 * barper);
                color2.A = (byte)(255 * barper);
                Color overlaycolor = new Color(1f, 1f, 1f, barper);
                if (Main.player.rainbowtimer > 0)
                {
                    overlaycolor = Main.HSV(Main.player.invincanim, .7f, 1f, barper);
                }
                int ammo = 256 * Main.player.ammo[i % 3] / Main.maxammo;
                spriteBatch.Draw(graphic, pos, new Rectangle(384 + barshiftx, 0, 32, ammo), color, barangle,
                            new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                spriteBatch.Draw(graphic, pos, new Rectangle(GetBarX(Main.player.weapon[i % 3]), GetBarY(Main.player.weapon[i % 3]) - 256, 32, ammo), color2, barangle,
                                 new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                // A sliver 2 rows long, stretched to twice its thickness, marks the end of the
                // fill at ammo units along the bar.
                spriteBatch.Draw(graphic, pos + new Vector2(ammo, 0) * scale * scaleresolution, new Rectangle(384 + barshiftx, 256, 32, 2), new Color(1, 1, 1, barper),
                                 barangle, new Vector2(0, 0), new Vector2(1f, 2f) * scale * scaleresolution, SpriteEffects.None
                                 , 0);
                // The combine marker is drawn only in layout 4, in the overlay colour, past the
                // end of the bar.
                if (DoesWeaponCombine(i % 3))
                {
                    float alpha = .5f + (float)Math.Sin(flashtimer * Math.PI * 2 * 2);
                    if (displaytype == 4)
                    {
                        spriteBatch.Draw(graphic, pos, new Rectangle(288, 225, 32, 32), overlaycolor, barangle,
                                 new Vector2(0, -320), scale * scaleresolution, SpriteEffects.None, 0);
                    }
                }
                int slotweapon = Main.player.weapon[i % 3];
                int frameweapon = slotweapon;
                int framestyle = 0;
                // framestyle picks the frame overlay: 0 for ids 0 to 9, 22 and 26 to 28; 1 for other ids
                // from 10 up; 2 for 19 to 21; -1, meaning none, for empty slots.
                if (frameweapon >= 10 && (frameweapon < 26 || frameweapon > 28) && frameweapon != 22)
                {
                    framestyle = 1;
                }
                if (frameweapon < 0)
                {
                    framestyle = -1;
                }
                if (frameweapon >= 19 && frameweapon <= 21)
                {
                    framestyle = 2;
                }

                Color framecolor = new Color(1, 1, 1, barper);
                if (framestyle >= 0)
                {
                    // Frame sprites sit 64 pixels apart on the sheet from x 202, chosen by
                    // framestyle.
                    spriteBatch.Draw(graphic, pos + new Vector2(0, 0) * scale * scaleresolution, new Rectangle(202 + framestyle * 64, 521, 48, 272), framecolor,
                                 barangle, new Vector2(8, 8), scale * scaleresolution, SpriteEffects.None, 0);
                }
                // While rainbowtimer runs, a full-length overlay is drawn in the cycling overlay
                // colour.
                if (Main.player.rainbowtimer > 0)
                {
                    spriteBatch.Draw(graphic, pos, new Rectangle(480, 512, 32, 256), overlaycolor, barangle,
                                 new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                }
                int currweapon = Main.player.weapon[i % 3];
                // Weapon 22 spells its mode, weaponmod mod 5 cast to WType, in lower case. Letters
                // are drawn one per call, 28 units apart, centred 128 units along the bar.
                // Example: three letters get offsets -1, 0 and 1.
                if (currweapon == 22)
                {
                    font.UseAltFont(1);
                    var weaponname = ((Main.ExchikkaliburWeapon.WType) (Main.player.weaponmod[i % 3] % 5)).ToString().ToLower();
                    float opacity = barper;
                    for (int k = 0; k < weaponname.Length; k++)
                    {
                        float offset = k - (weaponname.Length  - 1) / 2f;
                        font.DrawStringCenterOneFrame("" + weaponname[k], pos + new Vector2(64f + offset * 14, -17) * scale * scaleresolution * 2, new Color(1f, 1f, 1f, opacity), (int)(40 * scale * scaleresolution), (int)(40 * scale * scaleresolution));
                    }
                    font.UseAltFont(0);
                }
                else if (currweapon == 26 || currweapon == 27 || currweapon == 28)
                {
                    // Ids 26 to 28 show a fixed word in two passes, k = 0 then k = 1, the second 3
                    // units up and left of the first. The word is moved back by half its length
                    // minus one, times 40; for TREE that is 60 units.
                    font.UseAltFont(3);
                    string elementname = "";
                    if (currweapon == 26)
                        elementname = "TREE";
                    if (currweapon == 27)
                        elementname = "WIND";
                    if (currweapon == 28)
                        elementname = "AEGIS";
                    float letteroffset = (elementname.Length - 1) / 2f;
                    for (int k = 0; k < 2; k++)
                        font.DrawStringOneFrame(elementname, pos + new Vector2(296 - k * 3 - letteroffset * 40 - 180, -32 - k * 3) * scale * scaleresolution, new Color(k, k, k, 1), (int)(40 * scale * scaleresolution), (int)(40 * scale * scaleresolution), 0);
                    font.UseAltFont(0);
                }
                else if (slotweapon < 19 || slotweapon > 21)
                {
                    // Other weapons spell their bar name letter by letter, 24 units apart. Ids 19
                    // to 21 and empty slots get no name.
                    if (!(slotweapon >= 26 && slotweapon <= 28) && slotweapon >= 0)
                    {
                        string text = Main.GetWeaponNameOnBar(slotweapon, Main.player.weaponmod[i % 3]);
                        float opacity = barper;
                        font.UseAltFont(4);
                        for (int k = 0; k < text.Length; k++)
                        {
                            float offset = (float)k - (float)(text.Length - 1) / 2f;
                            font.DrawStringCenterOneFrameShadow("" + text[k], pos + new Vector2(64f + offset * 12, -15) * scale * scaleresolution * 2, new Color(1f, 1f, 1f, opacity), new Color(0f, 0f, 0f, opacity), (int)(33 * scale * scaleresolution), (int)(30 * scale * scaleresolution), 1, 1);
                        }
                        font.UseAltFont(0);
                    }
                }



                // Slots other than the current one get a 40% black cover over the whole strip.
                if (i != Main.player.currentweapon)
                {
                    spriteBatch.Draw(graphic, pos, new Rectangle(384, 0, 32, 256), new Color(0f, 0f, 0f, 0.4f * barper), barangle, new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                }
                // End cap, moved past the 256-row strip by its -256 origin.
                spriteBatch.Draw(graphic, pos, new Rectangle(300, 0, 32, 64), new Color(1, 1, 1, barper), barangle,
                                 new Vector2(0, -256), scale * scaleresolution, SpriteEffects.None, 0);


                DrawNumberBasic(pos + new Vector2(288, -16) * scale * scaleresolution, (int)Math.Ceiling(Main.player.ammo[i] * 100.0 / Main.maxammo), spriteBatch,
                                false, barper);
            }
            // Layout 5 places health at index 3 of GetType6Position, one step beyond the three
            // slots.
            if (displaytype != 5)
            {
                pos = barorigin + new Vector2(60, 50) * scale * scaleresolution;
            }
            else
            {
                pos = GetType6Position(3);
            }
            // Unlike the slots, the health cap and background ignore barper and stay fully drawn.
            spriteBatch.Draw(graphic, pos, new Rectangle(300, 0, 32, 64), Color.White, barangle,
                             new Vector2(0, -256), scale * scaleresolution, SpriteEffects.None, 0);
            spriteBatch.Draw(graphic, pos, new Rectangle(384, 256, 32, 256), Color.White, barangle,
                             new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
            // Fill length out of 256 rows, capped at full. A dead player shows an empty bar.
            var barhp = (int)(256 * Math.Min((float)hitpoints / GetMaxHitpoints(), 1));

            if (!Main.player.alive)
                barhp = 0;
            Color barcolor = new Color(255, 10, 10, 200);
            int hpcolumn = 0;
            int hprow = 0;
            if (Main.player is Main.Savant)
            {
                barcolor = new Color(255, 100, 255, 200);
            }
            // Controlled Virs and Dengrahx bars use another sprite row. hpcolumn also switches the
            // label to "Armor", and barshiftx is cleared so the Savant offset doesn't apply.
            if (Main.player.enemycontrolling is Main.Virs || Main.player.enemycontrolling is Main.FortressVirs)
            {
                barshiftx = 0;
                hpcolumn = 1;
                hprow = 1;
                if (Main.player.enemycontrolling.version == 0)
                {
                    barcolor = new Color(255, 230, 164);
                }
                else
                    barcolor = new Color(128, 128, 255);
            }
            else if (Main.player.enemycontrolling is Main.Dengrahx || Main.player.enemycontrolling is Main.GigaDengrahx)
            {
                barshiftx = 0;
                hpcolumn = -3;
                hprow = 1;
                barcolor = new Color(255, 255, 255);
            }
            if (Main.player.Powerup(4) || Cheats.Active(Cheat.Invincible))
            {
                if (animtimer % 4 < 2)
                {
                    barcolor = new Color(10, 255, 255, 200);
                }
            }
            if (stainedglass)
            {
                barcolor = new Color(255, 255, 128);
            }
            // hpcolumn and hprow pick the sprite cell of the fill; Savant's shift applies only
            // when no Virs or Dengrahx is controlled.
            spriteBatch.Draw(graphic, pos, new Rectangle(384 + hpcolumn * 32 + barshiftx, hprow * 256, 32, barhp), barcolor,
                         barangle, new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);

            // Pale trail from the end of the fill to the lagging value. Example: max 100, hp 60,
            // barhitpoints 80 give a fill of 153, a trail of 204 and a strip of 51 rows.
            if (barhitpoints != GetHitpoints())
            {
                trailhp = (int)(256f * barhitpoints / GetMaxHitpoints());
                spriteBatch.Draw(graphic, pos + new Vector2(barhp, 0) * scale * scaleresolution, new Rectangle(384 + hpcolumn * 32 + barshiftx, barhp + hprow * 256, 32, trailhp - barhp),
                                 new Color(255, 255, 255, 128), barangle, new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
            }
            // In dark mode the label is left out.
            if (!dark)
            {
                string what = "Vitality";
                float labelopacity = 1;
                if (hpcolumn != 0) what = "Armor";
                font.UseAltFont(4);
                for (int i = 0; i < what.Length; i++)
                {
                    float letteroffset = i - (float)(what.Length - 1) / 2f;
                    font.DrawStringCenterOneFrameShadow("" + what[i], pos + new Vector2(64f + letteroffset * 10, -15) * scale * scaleresolution * 2, new Color(1f, 1f, 1f, labelopacity), new Color(0f, 0f, 0f, labelopacity), (int)(33 * scale * scaleresolution), (int)(30 * scale * scaleresolution), 1, 1);
                }
                font.UseAltFont(0);
            }
            if (dark)
            {
                // Seeding with flickertimer / 3 keeps the same random picks for 3 frames, so the
                // fake number (10 upward) and glitch strips hold briefly before they jump.
                var newrand = new System.Random(flickertimer / 3);
                hitpoints = newrand.Next(10, 100);
                int glitchwidth = newrand.Next(0, 32);
                // Runs once, drawing one random 32 by 256 cut of the sheet over the bar.
                for (int m = 0; m < 1; m++)
                {
                    spriteBatch.Draw(graphic, pos, new Rectangle(newrand.Next(0, 1024), newrand.Next(0, 1024), 32, 256), Color.White, barangle,
                        new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                }
                spriteBatch.Draw(graphic, pos, new Rectangle(992, 768, glitchwidth, 256),
                    Color.White, barangle,
                    new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                // Blending can only change between batches, so the batch is ended. The stained
                // glass strips go through an additive batch with reverse subtract, then a new
                // AlphaBlend Deferred batch with Add begins. The caller must have begun the batch,
                // and it carries on in that state.
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.GraphicsDevice.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
                // 512 * 24 plus a random offset picks a strip of the stained glass texture, cut to
                // the length of the fill.
                spriteBatch.Draw(Main.stainedglass, pos, 
                    new Rectangle(512 * 24 + newrand.Next(0, 800), 0, 32, barhp), 
                    Color.White, barangle,
                    new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                spriteBatch.Draw(Main.stainedglass, pos, 
                    new Rectangle(512 * 24 + newrand.Next(0, 800), 0, 32, barhp), 
                    new Color(0f, 1f, 0f), barangle,
                    new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                spriteBatch.End();
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            // Runs after the dark branch, so a dead player shows 0 even there.
            if (!Main.player.alive)
                hitpoints = 0;
            if (stainedglass)
            {
                // Cell 11 of the same 3-wide glyph grid as the digits, at column 128 and row 960,
                // drawn at 0.75 of digit size.
                int symbolcell = 11;
                spriteBatch.Draw(graphic, pos + new Vector2(288, -16) * scale * scaleresolution, new Rectangle(symbolcell % 3 * 64, 768 + symbolcell / 3 * 64, 64, 64), new Color(1f, 1f, 1f, 1f), 0, new Vector2(32, 32), scale * scaleresolution * .75f * new Vector2(1, 1), SpriteEffects.None, 0);
            }
            else if (dark)
            {
                DrawNumberBasic(pos + new Vector2(288, -16) * scale * scaleresolution, hitpoints, spriteBatch, true, 1);
            }
            else
            {
                
                // A controlled FortressVirs or GigaDengrahx with a version above 0 shows twice its
                // hit points. A value of 1 stays 1 and flickers.
                if ((Main.player.enemycontrolling is Main.FortressVirs || Main.player.enemycontrolling is Main.GigaDengrahx) && Main.player.enemycontrolling.version > 0)
                {
                    if (hitpoints > 1)
                    {
                        hitpoints *= 2;
                    }
                }
                DrawNumberBasic(pos + new Vector2(288, -16) * scale * scaleresolution, hitpoints, spriteBatch, hitpoints == 1, 1);
            }


            // Same choice of air or fuel as DrawNormal. fuel also picks the sprites, colour and
            // label.
            var airpercent = 0f;
            bool draw = false;
            bool fuel = false;
            
            if (Main.player.airdisplaytime > 0 && Main.player.enemycontrolling == null)
            {
                draw = true;
                airpercent = Main.player.airpercent;
            }
            if (Main.player.enemycontrolling is Main.Dengrahx)
            {
                draw = true;
                var dengrahx = Main.player.enemycontrolling as Main.Dengrahx;
                airpercent = dengrahx.fuel;
                fuel = true;
            }
            if (Main.player.enemycontrolling is Main.GigaDengrahx)
            {
                draw = true;
                var dengrahxl = Main.player.enemycontrolling as Main.GigaDengrahx;
                airpercent = dengrahxl.fuel;
                fuel = true;
            }
            if (draw)
            {
                // The row sits 34 units below the health bar in layout 5 and 186 below it
                // otherwise.
                if (displaytype == 5)
                {
                    pos += new Vector2(0, 34) * scale * scaleresolution;
                }
                else
                {
                    pos += new Vector2(0, 186) * scale * scaleresolution;
                }
                spriteBatch.Draw(graphic, pos, new Rectangle(300, 0, 32, 64), Color.White, barangle,
                                 new Vector2(0, -256), scale * scaleresolution, SpriteEffects.None, 0);
                spriteBatch.Draw(graphic, pos, new Rectangle(fuel ? 178 : (512 - 32), 256, 32, 256), Color.White, barangle,
                                 new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                // The fill spans at most 252 rows and starts 2 units in from the frame.
                int airwidth = (int)(252 * airpercent);
                Color color = Color.Aqua;
                if (fuel)
                {
                    color = Color.White;
                }
                if (animtimer % 4 < 2 && airpercent < .25f)
                {
                    color = Color.Red;
                }
                pos.X += 2 * scale * scaleresolution;
                spriteBatch.Draw(graphic, pos, new Rectangle(fuel ? 146 : 512 - 64, 256, 32, airwidth), color, barangle,
                                 new Vector2(0, 0), scale * scaleresolution, SpriteEffects.None, 0);
                // The number is the percentage truncated to a whole value.
                DrawNumberBasic(pos + new Vector2(288, -16) * scale * scaleresolution, (int)(airpercent * 100), spriteBatch, hitpoints == 1, 1);

                {


                    string what = "Air";
                    float labelopacity = 1;
                    if (fuel)
                        what = "Fuel";
                    font.UseAltFont(4);
                    for (int i = 0; i < what.Length; i++)
                    {
                        float letteroffset = i - (float)(what.Length - 1) / 2f;
                        font.DrawStringCenterOneFrameShadow("" + what[i], pos + new Vector2(64f + letteroffset * 10, -15) * scale * scaleresolution * 2, new Color(1f, 1f, 1f, labelopacity), new Color(0f, 0f, 0f, labelopacity), (int)(33 * scale * scaleresolution), (int)(30 * scale * scaleresolution), 1, 1);
                    }
                    font.UseAltFont(0);
                }
            }
            // Put the real loadout back once drawing is done.
            if (Main.player.weaponrandomtime > 0)
            {
                Main.player.weapon = storeweapons;
            }
        }
        /// <summary>
        /// Maps a slot index to its layout 5 screen position. i - 1.5 centres indexes 0 to 3 on
        /// zero, and the spacing is position.X - 350, mirrored so slot 0 lands rightmost. Example:
        /// position.X 650 puts slot 0 at 290 units right of the screen centre and index 3 (health)
        /// 610 left. Y is position.Y + 50 units, and Main.RoundVector rounds the result.
        /// </summary>
        public Vector2 GetType6Position(float i)
        {
            i -= 3 / 2f;
            return Main.RoundVector(new Vector2(Main.screenwidth / 2 + (((i * -1) * (position.X - 350) - 160)) * scale * scaleresolution, position.Y + 50 * 1f * scale * scaleresolution));
        }
        /// <summary>
        /// Draws number centred on pos from a grid of 64-pixel cells, three per row, starting at y
        /// 768. Digit d sits at column d mod 3 and row d / 3, so 7 is at (64, 896). Up to four
        /// digits are shown and higher places are dropped; four digits are squeezed to 0.7 width.
        /// </summary>
        public void DrawNumberBasic(Vector2 pos, int number, SpriteBatch spriteBatch, bool flicker, float opacity)
        {
            float widthscale = 1f;
            int digitcount = 1;
            if (number >= 10)
            {
                digitcount++;
            }
            if (number >= 100)
            {
                digitcount++;
            }
            if (number >= 1000)
            {
                digitcount++;
                widthscale = 0.7f;
            }
            float digitx = 0f;
            digitx = ((float)digitcount - 1f) / 2f;
            // Digits are drawn from least significant to most, starting at the right. digitx begins
            // at (count-1)/2, so the number is centred on pos.
            while (digitcount > 0)
            {
                int lowdigit = number % 10;
                if (!flicker)
                {
                    spriteBatch.Draw(graphic,
                                     new Vector2(digitx * 20 * widthscale * scale * scaleresolution + pos.X, pos.Y),
                                     new Rectangle(lowdigit % 3 * 64, 768 + lowdigit / 3 * 64, 64, 64), new Color(1f, 1f, 1f, opacity), 0,
                                     new Vector2(32, 32),
                                     scale * scaleresolution * 0.5f * new Vector2(widthscale, 1), SpriteEffects.None, 0);
                }
                else
                if (flickertimer % 4 < 2 || flickertimer < 0)
                {
                    // number has lost its lower digits by now, so this matches a leading 1 as well
                    // as a value of 1. Example: for 15 the second pass sees number 1.
                    int digit = lowdigit;
                    if (number == 1)
                    {
                        digit = onedisplay;
                    }
                    // The top splity rows are drawn shifted by splitx1, the rest by splitx2. The
                    // second origin is raised by splity so the two halves meet at the cut.
                    spriteBatch.Draw(graphic,
                                     new Vector2(digitx * 20 * scale * scaleresolution + pos.X + splitx1, pos.Y),
                                     new Rectangle(digit % 3 * 64, 768 + digit / 3 * 64, 64, splity),
                                     new Color(1f, 1f, 1f, opacity), 0, new Vector2(32, 32), scale * scaleresolution * 0.5f,
                                     SpriteEffects.None, 0);
                    spriteBatch.Draw(graphic,
                                     new Vector2(digitx * 20 * scale * scaleresolution + pos.X + splitx2, pos.Y),
                                     new Rectangle(digit % 3 * 64, 768 + digit / 3 * 64 + splity, 64,
                                                   64 - splity), new Color(1f, 1f, 1f, opacity), 0, new Vector2(32, 32 - splity),
                                     scale * scaleresolution * 0.5f, SpriteEffects.None, 0);
                }

                number /= 10;
                digitx -= 1f;
                digitcount--;
            }
        }
        /// <summary>
        /// Hit point digits for DrawNormal, placed 346 + posx and 34 + posy layout units from
        /// position and scaled with it. Uses the glyph grid from y 512, up to three digits. In
        /// flicker mode every digit shows onedisplay, split as in the other overload but with
        /// splitx2 subtracted.
        /// </summary>
        public void DrawNumberBasic(int posx, int posy, int number, SpriteBatch spriteBatch, bool flicker)
        {
            int digitcount = 1;
            if (number >= 10)
            {
                digitcount++;
            }
            if (number >= 100)
            {
                digitcount++;
            }
            float digitx = 0f;
            digitx = ((float)digitcount - 1f) / 2f;
            while (digitcount > 0)
            {
                int lowdigit = number % 10;
                if (!flicker)
                {
                    spriteBatch.Draw(graphic,
                                     position + new Vector2(346 * 1f + digitx * 20 + posx, (34 + posy * 1))
                                     * scale * scaleresolution,
                                     new Rectangle(lowdigit % 3 * 64, 512 + lowdigit / 3 * 64, 64, 64), new Color(1f, 1f, 1f), 0,
                                     new Vector2(32, 32),
                                     scale * scaleresolution * 0.5f, SpriteEffects.None, 0);
                }
                else
                if (flickertimer % 4 < 2 || flickertimer < 0)
                {
                    spriteBatch.Draw(graphic,
                                     position + new Vector2(346 * 1 + digitx * 20 + splitx1 + posx, (34 + posy * 1))
                                     * scale * scaleresolution,
                                     new Rectangle(onedisplay % 3 * 64, 512 + onedisplay / 3 * 64, 64, splity),
                                     new Color(1, 1, 1), 0, new Vector2(32, 32), scale * scaleresolution * 0.5f,
                                     SpriteEffects.None, 0);
                    spriteBatch.Draw(graphic,
                                     position +
                                     new Vector2(346 * 1 + digitx * 20 - splitx2 + posx, (34 + posy * 1)) *
                                     scale * scaleresolution,
                                     new Rectangle(onedisplay % 3 * 64, 512 + onedisplay / 3 * 64 + splity, 64,
                                                   64 - splity), new Color(1, 1, 1), 0, new Vector2(32, 32 - splity),
                                     scale * scaleresolution * 0.5f, SpriteEffects.None, 0);
                }

                number /= 10;
                digitx -= 1f;
                digitcount--;
            }
        }

        /// <summary>
        /// Fill colours indexed by weapon id + 1, so entry 0 (gray) serves an empty slot (-1).
        /// GetBarColor shifts ids above 21 down by 3, so the 27 entries cover ids -1 to 28.
        /// </summary>
        public static Color[] ammobarcolors =
        {
            Color.Gray,
            new Color(200, 190, 170),
            new Color(90, 90, 140),
            Color.Red,
            new Color(200, 0, 200),
            Color.Blue,
            new Color(220, 200, 50),
            new Color(0, 255, 0),
            Color.Orange,
            new Color(120, 200, 255),
            new Color(255, 128, 200),
            new Color(210, 210, 210),
            new Color(80, 170, 80),
            new Color(128, 128, 255),
            new Color(255, 180, 220),
            new Color(100, 185, 230),
            Color.White,
            new Color(230, 230, 180),
            new Color(200, 200, 50),
            Color.White,
            Color.White,
            Color.Red,
            new Color(128, 78, 27),
            Color.White,
            Color.White,
            Color.White,
            Color.White,
        };
        /// <summary>
        /// Overlay colours, indexed the same way as ammobarcolors by GetBarColor2.
        /// </summary>
        public static Color[] ammobarcolors2 =
        {
            Color.Gray,
            new Color(210, 190, 170),
            new Color(140, 140, 90),
            Color.Orange,
            new Color(100, 0, 230),
            new Color(190, 190, 255),
            new Color(150, 150, 150),
            new Color(255, 255, 0),
            Color.Gray,
            new Color(120, 120, 255),
            new Color(200, 200, 200),
            new Color(0, 0, 80),
            new Color(207, 150, 77),
            new Color(255, 120, 255),
            new Color(200, 200, 200),
            new Color(230, 185, 230),
            Color.White,
            new Color(50, 50, 100),
            new Color(200, 200, 200),
            Color.White,
            Color.White,
            Color.Black,
            new Color(255, 255, 255),
            Color.Yellow,
            Color.White,
            Color.White,
            Color.White,
        };


        /// <summary>
        /// Source x of the overlay strip: 320 for weapon 18 and 352 for all others.
        /// </summary>
        static int GetBarX(int weaponnum)
        {
            if (weaponnum == 18)
                return 320;
            return 352;
        }
        /// <summary>
        /// Callers subtract 256, so ids below 10 and 26 to 28 use overlay row 0, and all others use
        /// row 256.
        /// </summary>
        static int GetBarY(int weaponnum)
        {
            if (weaponnum < 10 || weaponnum == 26 || weaponnum == 27 || weaponnum == 28)
                return 256;
            return 512;
        }
        /// <summary>
        /// Ids of 100 and up take their item colour, and 19 to 21 are black. 15 cycles red and
        /// green on the shared animtimer, every 12 and 24 frames. Others go through the table; for
        /// example, 22 is shifted to 19 and reads entry 20.
        /// </summary>
        public static Color GetBarColor(int weaponnum)
        {
            if (weaponnum >= 100)
            {
                return Items.GetItemColor(weaponnum);
            }
            if (weaponnum == 19 || weaponnum == 20 || weaponnum == 21)
            {
                return Color.Black;
            }
            if (weaponnum == 15)
            {
                return new Color((float)Math.Sin(animtimer * Math.PI / 2) * 0.5f + 0.5f,
                                 (float)Math.Sin(animtimer * Math.PI / 4) * 0.5f + 0.5f, 1f);
            }
            if (weaponnum > 21)
                weaponnum -= 3;
            return ammobarcolors[weaponnum + 1];
        }
        /// <summary>
        /// Fixed colours for ids 19 to 21 and 26 to 28. 15 uses cosine, so it runs a quarter phase
        /// off GetBarColor. Others go through ammobarcolors2 with the same shift.
        /// </summary>
        public static Color GetBarColor2(int weaponnum)
        {
            if (weaponnum >= 100)
            {
                return Items.GetItemColor(weaponnum);
            }
            if (weaponnum == 19)
            {
                return new Color(1f, 0, 1f);
            }
            if (weaponnum == 20)
            {
                return new Color(1f, 0.4f, 0);
            }
            if (weaponnum == 21)
            {
                return Color.Red;
            }
            if (weaponnum == 26)
            {
                return Color.Magenta;
            }
            if (weaponnum == 27)
            {
                return new Color(0, 255, 0);
            }
            if (weaponnum == 28)
            {
                return Color.Blue;
            }
            if (weaponnum == 15)
            {
                return new Color((float)Math.Cos(animtimer * Math.PI / 2) * 0.5f + 0.5f,
                                 (float)Math.Cos(animtimer * Math.PI / 4) * 0.5f + 0.5f, 1f);
            }
            if (weaponnum > 21)
                weaponnum -= 3;
            return ammobarcolors2[weaponnum + 1];
        }
        /// <summary>
        /// Empty slots and any controlled enemy never combine. Weapon 22 combines with another 22,
        /// and three holy weapons make every filled slot combine. Otherwise a gun (id 0 to 9)
        /// combines when at least two guns are held. Example: weapons {3, 7, 15} give true for
        /// slots 0 and 1 and false for slot 2.
        /// </summary>
        public static bool DoesWeaponCombine(int slot)
        {
            if (Main.player.weapon[slot] < 0)
                return false;
            if (Main.player.enemycontrolling != null)
                return false;
            if (Main.player.weapon[slot] == 22)
                if (Main.player.weapon[(slot + 1) % 3] == 22 || Main.player.weapon[(slot + 2) % 3] == 22)
                    return true;
			if (Main.player.GetNumHolyWeapons() == 3)
				return true;
            int gunamount = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Main.player.weapon[i] >= 0 && Main.player.weapon[i] < 10)
                    gunamount++;
            }
            if (gunamount >= 2 && Main.player.weapon[slot] >= 0 && Main.player.weapon[slot] < 10)
                return true;
            return false;
        }
        /// <summary>
        /// Maps ids 0 to 9 to fixed names. Every other id, an empty slot included, falls to the
        /// default.
        /// </summary>
        public static string OmegaName(int weapon)
        {
            switch (weapon)
            {
                default:
                    return "Power Blaster";
                case 0:
                    return "Mega Blaster Force";
                case 1:
                    return "Destroyer Salvo";
                case 2:
                    return "Omega Cannon";
                case 3:
                    return "Burst Impact";
                case 4:
                    return "Ultimate Tsunami";
                case 5:
                    return "Lightning of Judgment";
                case 6:
                    return "Eternity Twister";
                case 7:
                    return "Infinity Seeker";
                case 8:
                    return "Obliterator Rebound";
                case 9:
                    return "Planck Shredder";
            }
        }
    }
}
