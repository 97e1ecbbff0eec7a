using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// The value is the cheat's index into Cheats.enabled, Cheats.unlocked and the rows of
    /// Cheats.info, and the cheat menu lists them in this order. Replays and marathon saves store
    /// the enabled flags by index, so new cheats go at the end.
    /// </summary>
    public enum Cheat
    {
        Yolomo,
        Yinimro,
        Virs,
        Buster,
        Invincible,
        OneHP,
        InfAmmo,
        Jump,
        KungFu,
        DrillKick,
        RunShoot,
        LightDark,
        Reflector,
        Laserbeam,
        Water,
        DoubleEnemy,
        Turbo,
        Flip,
        Ninja,
        Squeak,
        SavantOutfit,
        EpicScarf,
        Rainbow,
        RainbowVision,
        Kaleidoscope,
        Particles,
        Confetti,
        Fruit,
        Pumpkin,
        SecretMenu,
        OldMenu,
        Replay,
        DL,
        Hell,
        TC,
        Nightmare
    }

    /// <summary>
    /// Cheats unlock from challenges, are switched on and off in the cheat menu (Extras), and a
    /// cheat only counts while it is both enabled and unlocked. While a cheat that changes play is
    /// on, AllowSave refuses, so records and challenges are not saved.
    /// </summary>
    public static class Cheats
    {
        public static int numcheats = Enum.GetValues(typeof(Cheat)).Length;

        /// <summary>
        /// One row per Cheat, in enum order. Columns: 0 name (shown, and the key the save file
        /// stores), 1 "1" when the cheat changes play, so it blocks saving and marks replays, 2 "1"
        /// when unlocking switches the cheat on, 3 "1" when its enabled state is kept in the save,
        /// 4 the challenge shortname that unlocks it ("-" never: not offered in the menu), 5 the
        /// description.
        /// </summary>
        public static string[,] info = new string[,] {
            {"Ride Yolomo", "1", "0", "1", "captainyolomo", "Start every round riding a Yolomo."},
            {"Ride Yinimro", "1", "0", "1", "yolomacho", "Start every round riding a Yinimro. Together with Ride Yolomo, you ride a Vopila instead."},
            {"Ride Virs", "1", "0", "1", "kickvirs", "Boki starts every round riding a Virs, and Savant gets one as a friendly escort."},
            {"Buster", "1", "0", "1", "reflectcrab", "The enemies you ride at the start of a round come in their upgraded versions."},
            {"Invincible", "1", "0", "1", "endless100", "Nothing can hurt you."},
            {"One HP", "0", "0", "1", "onedamage", "You have only 1 HP, and no health items appear."},
            {"Infinite Ammo", "1", "0", "1", "weaponsused", "Weapons never run out of ammo and never wear out."},
            {"Mega Jump", "1", "0", "1", "jump", "Every stomp is a mega stomp and weapons never wear out, but no weapons or ammo appear."},
            {"Kung Fu", "1", "0", "1", "kick", "No weapons appear and nothing uses ammo. Fight with your feet!"},
            {"Drill Kick", "1", "0", "1", "drillkick", "Boki's drill kick can be steered in any direction."},
            {"Run and Gun", "1", "0", "1", "combo100", "Keep running while you shoot."},
            {"Light and Dark", "1", "0", "1", "exgal", "Start with the Light/Dark weapon, which never uses ammo."},
            {"Reflector", "1", "0", "1", "squeaky", "Kicks reflect enemy shots."},
            {"Laser Beams", "1", "0", "1", "savantclear", "Your shots become laser beams."},
            {"Flood", "1", "0", "1", "popper", "Every level is flooded with water."},
            {"Fast Enemies", "1", "0", "1", "endless50", "Enemies move twice as fast."},
            {"Turbo", "1", "0", "1", "marathon", "The whole game runs at double speed."},
            {"Flip", "1", "0", "1", "fallen", "Levels are turned upside down."},
            {"Ninja", "0", "0", "1", "ninja", "Boki moves without kicking up dust."},
            {"Squeaky Steps", "0", "0", "1", "squish", "Every step squeaks."},
            {"Savant Outfit", "0", "0", "1", "tutorialsavant", "Savant wears the outfit and colours chosen in the options."},
            {"Epic Scarf", "0", "0", "1", "arikan", "Boki wears a long, flowing scarf."},
            {"Rainbow", "0", "0", "1", "comboweapons", "Boki and Savant shine in rainbow colours."},
            {"Rainbow Vision", "0", "0", "1", "hud", "Everything is drawn in inverted colours."},
            {"Kaleidoscope", "0", "0", "1", "score100000", "A kaleidoscope effect covers the screen."},
            {"Particles", "0", "0", "1", "exploder", "Particles last more than three times longer."},
            {"Confetti", "0", "0", "1", "kills", "Enemies burst into confetti."},
            {"Fruit", "0", "0", "1", "tutorial", "Shots look like fruit."},
            {"Pumpkins", "0", "0", "1", "firewhip", "Pumpkins everywhere, bursting into fireworks."},
            {"Secret Menu", "0", "1", "1", "aekros", "The main menu shows its secret face."},
            {"Old Menu", "0", "0", "1", "alllevels", "The main menu uses its old background."},
            {"Replay", "0", "0", "0", "-", ""},
            {"DL", "0", "0", "0", "-", ""},
            {"Hell", "0", "0", "0", "-", ""},
            {"TC", "0", "0", "0", "-", ""},
            {"Nightmare", "0", "0", "0", "-", ""}
        };

        public static bool[] enabled = new bool[numcheats];
        public static bool[] unlocked = new bool[numcheats];
        /// <summary>
        /// Names of the unlocked cheats that the player has seen in the cheat menu; any other
        /// unlocked cheat is new.
        /// </summary>
        public static List<string> viewedcheats = new List<string>();
        /// <summary>
        /// True while the cheat menu is open.
        /// </summary>
        public static bool active;
        /// <summary>
        /// Set by AllowSave() once a cheat that changes play was seen on; cleared when a round or
        /// the main menu starts. Until then nothing is saved, even if the cheat goes off.
        /// </summary>
        public static bool disallowsave;

        private static Font font;
        private static int[] menuorder = new int[0];
        private static int cursor;
        private static int scroll;
        private static int frame;
        private static bool unlockscreen;
        private static float unlockalpha;
        private static string unlocktext = "";
        private static string unlocktext2 = "";
        private static string unlocktext3 = "";

        private const int rowheight = 26;
        private const int numrows = 12;

        /// <summary>
        /// Start-up: every cheat off and locked, nothing viewed. The save load and CheckForUnlocks
        /// fill these in afterwards.
        /// </summary>
        public static void Init(Font mfont, Input input)
        {
            font = mfont;
            enabled = new bool[numcheats];
            unlocked = new bool[numcheats];
            viewedcheats = new List<string>();
            active = false;
            disallowsave = false;
        }

        /// <summary>
        /// Opens the cheat menu with the cursor on row startcursor, scrolled to row startscroll.
        /// </summary>
        public static void Init(Font mfont, Input input, int startcursor, int startscroll)
        {
            font = mfont;
            font.EraseStrings(1, -1, AppearEffect.StretchVertical, .5f);
            CheckForUnlocks(true);
            List<int> order = new List<int>();
            for (int i = 0; i < numcheats; i++)
            {
                if (info[i, 4] != "-")
                {
                    order.Add(i);
                }
            }
            menuorder = order.ToArray();
            cursor = (int)MathHelper.Clamp(startcursor, 0, menuorder.Length - 1);
            scroll = (int)MathHelper.Clamp(startscroll, 0, Math.Max(0, menuorder.Length - numrows));
            unlockscreen = false;
            unlockalpha = 0;
            frame = 0;
            active = true;
        }

        public static bool Active(Cheat cheat)
        {
            return enabled[(int)cheat] && unlocked[(int)cheat];
        }

        public static string GetName(Cheat cheat)
        {
            return info[(int)cheat, 0];
        }

        /// <summary>
        /// Whether this cheat lets records be saved while it is on, i.e. it does not change play.
        /// </summary>
        public static bool AllowSave(Cheat cheat)
        {
            return info[(int)cheat, 1] == "0";
        }

        /// <summary>
        /// Records and challenges may be saved: no cheat that changes play is on now, nor was one
        /// earlier in this round.
        /// </summary>
        public static bool AllowSave()
        {
            return AllowSave(new List<Cheat>(), true);
        }

        /// <summary>
        /// False when a cheat that changes play is on, not counting the cheats in ignore. Only with
        /// remember does a refusal stick until disallowsave is cleared, and count against later
        /// calls.
        /// </summary>
        public static bool AllowSave(List<Cheat> ignore, bool remember)
        {
            bool allow = true;
            for (int i = 0; i < numcheats; i++)
            {
                if (Active((Cheat)i) && !AllowSave((Cheat)i) && !ignore.Contains((Cheat)i))
                {
                    allow = false;
                }
            }
            if (remember)
            {
                if (!allow)
                {
                    disallowsave = true;
                }
                return !disallowsave;
            }
            return allow;
        }

        /// <summary>
        /// Recomputes which cheats the player's challenges unlock. With enablenew, a cheat that has
        /// just become unlocked and is marked to switch on when unlocked is switched on. Returns
        /// whether an unlocked cheat has not been viewed in the cheat menu yet.
        /// </summary>
        public static bool CheckForUnlocks(bool enablenew)
        {
            bool newcheats = false;
            for (int i = 0; i < numcheats; i++)
            {
                bool wasunlocked = unlocked[i];
                unlocked[i] = info[i, 4] != "-" && Achievements.HasAchievement(info[i, 4]);
                if (enablenew && unlocked[i] && !wasunlocked && info[i, 2] == "1")
                {
                    enabled[i] = true;
                }
                if (unlocked[i] && !viewedcheats.Contains(info[i, 0]))
                {
                    newcheats = true;
                }
            }
            return newcheats;
        }

        /// <summary>
        /// Runs the open cheat menu. Select switches the cheat under the cursor, or shows how to
        /// unlock it; Back closes the menu, marks the unlocked cheats viewed and returns 3.
        /// </summary>
        public static int Update(Input input, Font font)
        {
            frame++;
            if (unlockscreen)
            {
                unlockalpha += (1 - unlockalpha) / 3;
                if (input.Select() == input.push || input.Back() == input.push)
                {
                    unlockscreen = false;
                    Sound.Play("menuselect", 1);
                }
                return 0;
            }
            unlockalpha -= unlockalpha / 3;

            int oldcursor = cursor;
            if (input.DownRepeat())
            {
                cursor++;
            }
            if (input.UpRepeat())
            {
                cursor--;
            }
            cursor = (int)MathHelper.Clamp(cursor, 0, menuorder.Length - 1);
            if (oldcursor != cursor)
            {
                Sound.Play("menumove", 1);
            }
            // Keeps the cursor row inside the visible rows.
            if (cursor < scroll)
            {
                scroll = cursor;
            }
            if (cursor >= scroll + numrows)
            {
                scroll = cursor - numrows + 1;
            }

            if (input.Select() == input.push && menuorder.Length > 0)
            {
                int cheat = menuorder[cursor];
                if (unlocked[cheat])
                {
                    enabled[cheat] = !enabled[cheat];
                    Sound.Play("menuselect", 1);
                }
                else
                {
                    // The same requirement window as a locked gallery picture.
                    string unlock = info[cheat, 4];
                    int i = Array.IndexOf(Achievements.shortnames, unlock);
                    unlocktext = @"Unlock Challenge: """ + Achievements.names[i] + @"""";
                    unlocktext2 = Achievements.descriptions[i];
                    if (Achievements.maxnums[i] == 1) unlocktext3 = "";
                    else unlocktext3 = "(" + Achievements.nums[i] + " / " + Achievements.maxnums[i] + ")";
                    unlockscreen = true;
                    Sound.Play("menuselect", 1);
                }
            }
            else if (input.Back() == input.push)
            {
                for (int i = 0; i < numcheats; i++)
                {
                    if (unlocked[i] && !viewedcheats.Contains(info[i, 0]))
                    {
                        viewedcheats.Add(info[i, 0]);
                    }
                }
                active = false;
                return 3;
            }
            return 0;
        }

        public static void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D pauseborder, Font font, Effect circuitEffect2, Effect textEffect, Texture2D circuitgraphic, Texture2D textbg, Input input)
        {
            int width = 500;
            int left = Main.screenwidth / 2 - width / 2;
            int top = 40;
            int listtop = top + 60;
            int bottom = listtop + numrows * rowheight + 90;

            #region Draw Background
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(Main.whitepixel, new Rectangle(left, top, width, bottom - top), new Color((byte)0, (byte)0, (byte)0, (byte)190));
            spriteBatch.Draw(Main.whitepixel, new Rectangle(left, top, width, 2), new Color(1f, 1f, 1f, 0.7f));
            spriteBatch.Draw(Main.whitepixel, new Rectangle(left, bottom - 2, width, 2), new Color(1f, 1f, 1f, 0.7f));
            if (menuorder.Length > 0)
            {
                // The selected row gets a bar that pulses slowly.
                float pulse = 0.15f + 0.05f * (float)Math.Sin(frame / 10f);
                spriteBatch.Draw(Main.whitepixel, new Rectangle(left + 10, listtop + (cursor - scroll) * rowheight - 2, width - 20, rowheight), new Color(1f, 1f, 0.5f, pulse));
            }
            spriteBatch.End();
            #endregion

            #region Draw Title
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            textEffect.Begin();
            textEffect.CurrentTechnique.Passes[0].Begin();
            spriteBatch.GraphicsDevice.Textures[1] = textbg;
            font.DrawStringCenterOneFrame("Cheats", new Vector2(Main.screenwidth / 2, top + 12), Color.White, 40, 40);
            textEffect.CurrentTechnique.Passes[0].End();
            textEffect.End();
            spriteBatch.End();
            #endregion

            #region Draw List
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            for (int row = 0; row < numrows && scroll + row < menuorder.Length; row++)
            {
                int cheat = menuorder[scroll + row];
                bool selected = scroll + row == cursor;
                Vector2 pos = new Vector2(left + 40, listtop + row * rowheight);
                string name;
                string state;
                Color namecolor;
                Color statecolor;
                if (!unlocked[cheat])
                {
                    name = "???";
                    state = "Locked";
                    namecolor = new Color((byte)110, (byte)110, (byte)110);
                    statecolor = new Color((byte)90, (byte)90, (byte)90);
                }
                else
                {
                    name = info[cheat, 0];
                    // A leading '!' marks a cheat that blocks saving, as in the results list.
                    if (info[cheat, 1] != "0") name = "!" + name;
                    if (enabled[cheat])
                    {
                        state = "ON";
                        namecolor = Color.White;
                        statecolor = new Color((byte)100, (byte)255, (byte)100);
                    }
                    else
                    {
                        state = "OFF";
                        namecolor = new Color((byte)190, (byte)190, (byte)190);
                        statecolor = new Color((byte)140, (byte)140, (byte)140);
                    }
                    if (!viewedcheats.Contains(info[cheat, 0]))
                    {
                        font.UseAltFont(1);
                        font.DrawStringOneFrame('\x1D'.ToString(), pos + new Vector2(-30, 0), Color.Yellow, 24, 24);
                        font.UseAltFont(0);
                    }
                }
                if (selected)
                {
                    namecolor = new Color((byte)255, (byte)255, (byte)100);
                }
                font.DrawStringOneFrameShadow(name, pos, namecolor, Color.Black, 26, 26, 2, 2);
                font.DrawStringRightOneFrameShadow(state, new Vector2(left + width - 30, pos.Y), statecolor, Color.Black, 26, 26, 2, 2);
            }
            // Arrows show when rows are hidden above or below.
            if (scroll > 0)
            {
                font.DrawStringCenterOneFrame(font.U().ToString(), new Vector2(Main.screenwidth / 2, listtop - 22), Color.White, 20, 20);
            }
            if (scroll + numrows < menuorder.Length)
            {
                font.DrawStringCenterOneFrame(font.D().ToString(), new Vector2(Main.screenwidth / 2, listtop + numrows * rowheight), Color.White, 20, 20);
            }

            // Description of the row under the cursor.
            if (menuorder.Length > 0)
            {
                int cheat = menuorder[cursor];
                string description;
                if (!unlocked[cheat])
                {
                    description = "Locked. " + input.GetKeyName("Select", false) + ": Requirement";
                }
                else
                {
                    description = info[cheat, 5];
                    if (info[cheat, 1] != "0")
                    {
                        description += " Records and challenges are not saved while this is on.";
                    }
                }
                List<string> lines = Font.SplitStringEven(description, width - 40, 22);
                for (int i = 0; i < lines.Count; i++)
                {
                    font.DrawStringOneFrameShadow(lines[i], new Vector2(left + 20, listtop + numrows * rowheight + 24 + i * 20), new Color((byte)220, (byte)220, (byte)220), Color.Black, 22, 22, 2, 2);
                }
            }

            font.DrawStringRightOneFrame(input.GetKeyName("Select", false) + ": Switch   " + input.GetKeyName("Back", false) + ": Exit", new Vector2(left + width - 10, bottom + 6), Color.White, 22, 22);
            spriteBatch.End();
            #endregion

            Gallery.DrawUnlockWindow(unlockalpha, unlocktext, unlocktext2, unlocktext3, spriteBatch, font, circuitEffect2, textEffect, circuitgraphic, textbg, frame, 1);
        }
    }
}
