/*
 * Tracks progress toward a fixed set of challenges. The data sits in parallel arrays indexed
 * alike: short key, title, description, target, progress and a newly-earned flag. The first
 * character of a description controls visibility: '#' entries are never shown or counted, '@'
 * entries stay hidden until earned, and '&' is only stripped. Game code reports progress through
 * Add and SetTo by short key, and reaching a target queues the index for a popup banner that
 * Update animates and Draw renders. InitValues should run before Init so earned '@' entries become
 * visible, and Init must run before UpdateMenu because it builds the row order and the offsets
 * that DrawIndividual fills and UpdateMenu scrolls by.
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

namespace kitty
{
    /// <summary>
    /// Progress, keys and descriptions are static and shared by every instance, while menu layout,
    /// the popup queue, the newly-earned flags and the save flag belong to each instance.
    /// </summary>
    public class Achievements
    {
        /// <summary>
        /// Lookup keys for Add, SetTo and HasAchievement; an entry's position here is the index
        /// used by every other parallel array, so all of them must keep the same order and the 51
        /// entries nums is sized for.
        /// </summary>
        public static string[] shortnames = new string[] {"basicweapons", "weaponsused", "kills", "exploder",
            "squish", "fallen", "sword", "hud", "revenge", "bunny", "bounce", "kick", "score50000",
            "combo50", "combo100", "comboweapons", "tutorial", "krijyl", "penguin", "marathon",
            "yolomacho", "alllevels", "popper", "endless50", "endless100", "skyscraper", "squeaky",
            "customlevel", "arikanhard", "arikan", "dragon", "reflectcrab", "firewhip", "kickvirs",
            "exgal", "bokiclear", "savantclear", "tutorialsavant", "captainyolomo", "onedamage", 
            "powerblaster", "drill", "ninja", "aekros", "score100000", "score200000", "score300000",
            "jump", "drillkick", "extrahard", "diabolicportal" };

        /// <summary>
        /// Titles shown on menu rows and on the popup banner, indexed like shortnames.
        /// </summary>
        public static string[] names = new string[] {"Just Think, There's 165 More",
            "T.A.C.", "Enemies Die Quickly In This Game", "Friendly Fire", "Squish Squish",
            "Fallen Angel", "Maverick Hunter", "Change the HUD type", "Revenge", "Bunnies!",
            "Cat With Wings", "Sticky Keys", "Super Fluffy", "Tiger", "Panther", "Rainbow", "Flux",
            "Jellyfish Slayer", "Elite", "Endurance", "Muscle Slayer", "Mission Master",
            "Concrete Shoes", "Endless", "Immortal", "Preservationist", "Counter-Squeak", "Programmer",
            "Ultimate", "Final Warrior", "Destroy the World", "Holy Crab", "Heart of Fire",
            "Kick Fortress Virs in the Face", "Demon Lord", "Clash of the Titans",
            "Robots and Laserbeams", "Bug Testing", "Fan Overboard!", "Whoops", "Destructimation",
            "Spiral Power", "Honorable End", "Seraph Wings", "Continuous", "Neverending",
            "Illimitable", "Master Platformer", "Revolutionary", "dummy", "Wicked Gate"};

        /// <summary>
        /// A leading '#' hides an entry for good and makes non-silent Add calls ignore it, '@'
        /// hides it only until earned, and '&amp;' is removed by InitValues; any other first
        /// character is part of the shown text.
        /// </summary>
        public static string[] descriptions = new string[] {"Destroy an enemy using each of the 10 basic weapons!",
            "Use every weapon of a single character at least once!",
            "Destroy 139 enemies!",
            "Blow up 3 enemies using one Exploder Exchikke!",
            "Squish something squishy!",
            "Find the Fallen Angel in Endless Mode, and defeat it!",
            "Destroy 25 enemies using a beam sword!",
            "Most people won't even touch that menu, but unlockables are a nice motivator. They're shiny!",
            "Destroy an enemy after you have died!",
            "Defeat 10 enemies with the bunny gun!",
            "#Bounce off enemies 10 times in a row with flying kicks!",
            "Clear 4 waves in Endless Mode using only the Kitty Kick!",
            "Get 50,000 points in Endless Mode!",
            "Combo 50 enemies in a row in Endless Mode!",
            "Combo 100 enemies in a row in Endless Mode!",
            "In one combo, use all 10 basic weapons! (They can each be a part of a combo shot, though.)",
            "Complete Boki's tutorial!",
            "Defeat a Krijyl!",
            "Defeat a boss using a penguin!",
            "Complete Marathon Mode!",
            "Defeat Yolomacho!",
            "Beat every mission!",
            "Pop all the penguins using only your feet!",
            "Beat wave 50 in Endless Mode!",
            "Beat wave 100 in Endless Mode!",
            "Defend the skyscraper while leaving it completely intact, with Boki!",
            "Reflect a squeaky missile!",
            "Create a good custom level!",
            "Defeat Arikan on hard mode!",
            "Defeat Arikan!",
            "Summon a dragon!",
            "Block a Cavitation Beam using a kick!",
            "Defeat 5 enemies using a flaming whip!",
            "&Kick Fortress Virs in the face!",
            "EMBRACE YOUR`INNER DARKNESS",
            "&Clear Boki's final mission on hard mode!",
            "&Clear Savant's final mission on hard mode!",
            "&Complete Savant's tutorial!",
            "Kick Captain Yolomo off his airship and into the abyss!",
            "Die from something that only does 1 damage!",
            "&Defeat 20 enemies using Omega Weapons!",
            "&Defeat 25 enemies using a drill!",
            "Defeat a ninja using a shuriken!",
            "&@CONQUER THE LIGHT`BECOME A GOD",
            "Get 100,000 points in Endless Mode!",
            "Get 200,000 points in Endless Mode!",
            "Get 300,000 points in Endless Mode!",
            "Deal the final hit to a boss in Endless Mode by jumping on it!",
            "Defeat 3 enemies with a single one of Boki's drill kicks!",
            "#dummy achievement, controls extra hard level unlocking",
            "Defeat 10 enemies using Diabolic Portal!"};

        /// <summary>
        /// Menu display order by short key; Init maps each key to its index by linear search, so
        /// every key must exist in shortnames, and Init walks this list with order.Length, so it
        /// must hold as many keys as names has entries.
        /// </summary>
        private string[] menuorderstrings = new string[] { "tutorial", "tutorialsavant", "basicweapons", "kills",
        "combo50", "combo100", "squish", "kick", "bunny", "sword", "drill", "firewhip",
        "endless50", "endless100", "yolomacho", "krijyl", "alllevels", "customlevel", "bounce",
        "drillkick", "popper", "comboweapons", "score50000", "score100000", "score200000",
        "score300000", "revenge", "hud", "exploder", "dragon", "diabolicportal", "penguin", "marathon",
        "skyscraper", "captainyolomo", "squeaky", "reflectcrab", "ninja", "weaponsused", "fallen",
        "onedamage", "jump", "powerblaster", "bokiclear", "arikan", "arikanhard", "savantclear",
        "kickvirs", "exgal", "aekros", "extrahard" };

        /// <summary>
        /// Target per entry; progress at or above it means earned. Index 21 starts at 0 and is
        /// replaced by the level count in InitValues, and entries with a target of 1 act as
        /// one-shot flags that never show a progress counter.
        /// </summary>
        public static int[] maxnums = new int[] {10, 185, 139, 1, 1, 1, 25, 1, 1, 10, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 5, 1, 1, 1, 1, 1, 1, 1, 20, 25, 1, 1, 1, 1, 1,
        1, 1, 1, 10};
        /// <summary>
        /// Progress per entry; Add and SetTo clamp it to the target once it is reached.
        /// </summary>
        public static int[] nums = new int[51];
        /// <summary>
        /// Set when an entry is earned; Init lists these first under their own header, and closing
        /// the menu clears them all.
        /// </summary>
        public bool[] newachievement = new bool[51];
        /// <summary>
        /// Entry indices in menu order, built by Init: newly earned, earlier earned, uncompleted,
        /// then hidden.
        /// </summary>
        private int[] order;
        /// <summary>
        /// Set by Add when an entry completes; Update saves on its next call and clears it.
        /// </summary>
        private bool save;
        /// <summary>
        /// yoffsets[k] is the top and yoffsets[k+1] the bottom of menu row k; -1 means not laid out
        /// yet.
        /// </summary>
        private int[] yoffsets;
        /// <summary>
        /// State of the previously laid-out row, compared in DrawIndividual to decide where a group
        /// header goes.
        /// </summary>
        private bool lastoneachieved;
        private bool lastonenew;
        public bool active;
        /// <summary>
        /// Selected menu row, an index into order, kept within the visible rows.
        /// </summary>
        public int cursor;
        /// <summary>
        /// Popup banner height as a fraction from 0 to 1, moved by 0.1 per Update.
        /// </summary>
        private float achievementheightpercent;

        /// <summary>
        /// Remaining display time of the current popup; a negative value means the banner is
        /// closing or idle.
        /// </summary>
        private float achievementwindowtimer = -1f;
        /// <summary>
        /// Earned indices waiting for a popup; only the head is drawn.
        /// </summary>
        private List<int> achievementgotten = new List<int>(0);
        /// <summary>
        /// Frames left until the next CheckForNewAchievements poll.
        /// </summary>
        private int timeuntilnextupdate = 60;

        //Get number of macho levels
        //If beat every mission before new macho levels, give +1 per new level
        public void InitValues()
        {
            // If the mission challenge was complete under the old level count, its progress is
            // lifted to the new count so it stays earned. Example: 30/30 with 32 levels now
            // becomes 32/32. The > 1 test skips the starting target of 0.
            if (nums[21] == maxnums[21] && maxnums[21] > 1)
            {
                nums[21] = Main.GetNumLevels();
            }
            maxnums[21] = Main.GetNumLevels();

            for (int i = 0; i < descriptions.Length; i++)
            {
                if (descriptions[i][0] == '&')
                {
                    descriptions[i] = descriptions[i].Remove(0, 1);
                }
            }

            // Earned '@' entries lose their marker here, which makes Init, NumAchievements and
            // DrawIndividual treat them as ordinary visible rows; unearned ones stay hidden.
            for (int i = 0; i < descriptions.Length; i++)
            {
                if (descriptions[i][0] == '@' && HasAchievement(i))
                {
                    descriptions[i] = descriptions[i].Remove(0, 1);
                }
            }
        }

        /// <summary>
        /// Polled every 60 Update calls. Weapon usage takes the larger count of the two characters,
        /// since the goal is one character's full set, while kills are summed across both.
        /// </summary>
        public void CheckForNewAchievements()
        {
            SetTo("weaponsused", Math.Max(Main.weapongridboki.totalweaponsused,
                Main.weapongridsavant.totalweaponsused));
            SetTo("kills", (int)Main.weapongridboki.totalkills + (int)Main.weapongridsavant.totalkills);
        }

        public void Init(Font font)
        {
            // Translate menu keys to entry indices, so "tutorial" becomes 16.
            int[] menuorderint = new int[menuorderstrings.Length];
            for (int i = 0; i < menuorderint.Length; i++)
            {
                int index = 0;
                while (shortnames[index] != menuorderstrings[i])
                {
                    index++;
                }
                menuorderint[i] = index;
            }

            // Reset the layout state so a reopened menu is laid out from scratch.
            cursor = 0;
            lastoneachieved = false;
            lastonenew = false;
            yoffsets = new int[names.Length + 1];
            for (int i = 0; i < yoffsets.Length; i++)
            {
                yoffsets[i] = -1;
            }
            int currentorderindex = 0;
            order = new int[names.Length];
            // The four passes place every entry in exactly one group, so order ends as a full
            // permutation with hidden entries last.
            for (int i = 0; i < order.Length; i++) //New achievements
            {
                if (nums[menuorderint[i]] >= maxnums[menuorderint[i]] &&
                    newachievement[menuorderint[i]] && descriptions[menuorderint[i]][0] != '#' &&
                    descriptions[menuorderint[i]][0] != '@')
                {
                    order[currentorderindex] = menuorderint[i];
                    currentorderindex++;
                }
            }
            for (int i = 0; i < order.Length; i++) //Old achievements
            {
                if (nums[menuorderint[i]] >= maxnums[menuorderint[i]] &&
                    !newachievement[menuorderint[i]] && descriptions[menuorderint[i]][0] != '#' &&
                    descriptions[menuorderint[i]][0] != '@')
                {
                    order[currentorderindex] = menuorderint[i];
                    currentorderindex++;
                }
            }
            for (int i = 0; i < order.Length; i++) //Uncompleted achievements
            {
                if (nums[menuorderint[i]] < maxnums[menuorderint[i]] && descriptions[menuorderint[i]][0] != '#' &&
                    descriptions[menuorderint[i]][0] != '@')
                {
                    order[currentorderindex] = menuorderint[i];
                    currentorderindex++;
                }
            }
            for (int i = 0; i < order.Length; i++) //Hidden achievements
            {
                if (descriptions[menuorderint[i]][0] == '#' || descriptions[menuorderint[i]][0] == '@')
                {
                    order[currentorderindex] = menuorderint[i];
                    currentorderindex++;
                }
            }

            active = true;
            // Rows are laid out top to bottom in one pass, because each row's offset builds on the
            // previous row and its header depends on the previous row's state. The loop stops at
            // the first hidden entry, so hidden rows never get offsets.
            for (int i = 0; i < names.Length; i++)
            {
                if (descriptions[order[i]][0] == '#' || descriptions[order[i]][0] == '@')
                {
                    break;
                }
                DrawIndividual(i, 0, false, font);
            }
            // Row 0 is drawn again on font layer 1, the selection layer, so the cursor starts
            // highlighted; its offsets are already set, so no header is drawn again.
            DrawIndividual(0, 1, true, font);
        }

        public int UpdateMenu(Input input, Font font)
        {
            Main.descstring1 = "";
            Main.descstring2 = "";

            int oldcursor = cursor;
            if (input.DownRepeat())
            {
                cursor++;
            }
            if (input.UpRepeat())
            {
                cursor--;
            }
            // Jump forward to the first row not yet earned. Scanning backwards leaves the smallest
            // such index. Hidden rows always count as not earned, so when every visible row is
            // earned the jump lands on the first hidden row, and the clamp below pulls it back to
            // the last visible row.
            if (input.Right() == input.push)
            {
                int minimum = order.Length;
                for (int i = order.Length - 1; i >= 0; i--)
                {
                    if (!HasAchievement(order[i]))
                    {
                        minimum = i;
                    }
                }
                if (cursor < minimum)
                {
                    cursor = minimum;
                }
            }
            // Left returns to the top.
            if (input.Left() == input.push && cursor != 0)
            {
                cursor = 0;
            }
            // Only visible rows are selectable, since hidden entries sit after them in order.
            cursor = (int)MathHelper.Clamp(cursor, 0, NumAchievements() - 1);
            // On movement, the selection layer is wiped and only the new row is redrawn
            // highlighted.
            if (oldcursor != cursor)
            {
                Sound.Play("menumove", 1);
                font.EraseStrings(1, 1, AppearEffect.StretchHorizontal, 0.5f);
                DrawIndividual(cursor, 1, true, font);
            }
            // Scroll so the selected row's midpoint sits 140 units below the view top, with the
            // offset kept between 0 and the last visible row's bottom minus 280. Example: a row
            // spanning 400 to 480 gives 440 - 140 = 300, so the target Y is -300.
            PauseMenu.menuscrolltarget.Y = -(MathHelper.Clamp(((yoffsets[cursor] +
                yoffsets[cursor + 1]) / 2) - 140, 0, yoffsets[NumAchievements()] - 280));

            if (input.Select() == input.push || input.Back() == input.push || input.Pause() == input.push)
            {
                active = false;
            }
            if (!active)
            {
                Sound.Play("menuselect", 1);
                font.EraseStrings(1, 0, AppearEffect.StretchVertical, 0.1f);
                font.EraseStrings(1, 1, AppearEffect.StretchVertical, 0.1f);
                // Everything earned so far becomes old, so the next Init lists it under Completed
                // rather than Newly-Completed. The method returns 3 on close and 0 while the menu
                // stays open.
                newachievement = new bool[names.Length];
                return 3;
            }
            return 0;
        }

        public void Add(string shortname, int add)
        {
            Add(shortname, add, false);
        }

        /// <summary>
        /// Increments progress, and the key must exist in shortnames. '#' entries accept only
        /// silent adds. A silent add completes an entry without a popup but still requests a save,
        /// and once an entry is complete further adds change nothing. Example: bunny at 9/10 plus 3
        /// reaches 12, is clamped to 10, queues the popup and sets save.
        /// </summary>
        public void Add(string shortname, int add, bool silent)
        {
            int index = 0;
            while (shortnames[index] != shortname)
            {
                index++;
            }
            if (descriptions[index][0] == '#' && !silent)
            {
                return;
            }
            if (nums[index] < maxnums[index])
            {
                nums[index] += add;
                if (nums[index] >= maxnums[index])
                {
                    nums[index] = maxnums[index];
                    if (!silent)
                    {
                        NewAchievement(index);
                    }
                    save = true;
                }
            }
        }

        /// <summary>
        /// Overwrites progress with a total, the way CheckForNewAchievements feeds polled counts.
        /// It writes only while the entry is incomplete, except that 0 always resets it, even when
        /// completed. Reaching the target clamps the value and queues the popup, unless the game is
        /// on the main menu with totalframes at ulong.MaxValue. Unlike Add, it neither checks '#'
        /// nor sets the save flag.
        /// </summary>
        public void SetTo(string shortname, int number)
        {
            int index = 0;
            while (shortnames[index] != shortname)
            {
                index++;
            }
            if (nums[index] < maxnums[index] || number == 0)
            {
                nums[index] = number;
                if (nums[index] >= maxnums[index])
                {
                    nums[index] = maxnums[index];
                    if (Main.gamemode != Main.GameMode.MainMenu || Main.totalframes != ulong.MaxValue)
                    {
                        NewAchievement(index);
                    }
                }
            }
        }

        public static bool HasAchievement(string shortname)
        {
            return HasAchievement(shortname, false);
        }

        /// <summary>
        /// An unknown key returns false instead of running off the array, and an empty key counts
        /// as earned. '#' entries count only when counthidden is true; '@' does not affect the
        /// result.
        /// </summary>
        public static bool HasAchievement(string shortname, bool counthidden)
        {
            if (shortname == "")
            {
                return true;
            }
            int index = 0;
            while (index < shortnames.Length && shortnames[index] != shortname)
            {
                index++;
            }
            if (index == shortnames.Length || nums[index] < maxnums[index] ||
                (descriptions[index][0] == '#' && !counthidden))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Index-based check used by the menu and TotalAchievements, where '#' entries always count
        /// as not earned.
        /// </summary>
        public bool HasAchievement(int number)
        {
            if (nums[number] < maxnums[number] || descriptions[number][0] == '#')
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts earned entries, excluding '#' ones but including earned '@' ones.
        /// </summary>
        public int TotalAchievements()
        {
            int totalachievements = 0;
            for (int i = 0; i < shortnames.Length; i++)
            {
                if (HasAchievement(i))
                {
                    totalachievements++;
                }
            }
            return totalachievements;
        }

        /// <summary>
        /// Counts visible menu rows, meaning descriptions without a '#' or '@' marker. Because
        /// InitValues strips '@' from earned entries, this number grows as they are earned.
        /// UpdateMenu uses it as the cursor limit and the scroll bound.
        /// </summary>
        public int NumAchievements()
        {
            int totalachievements = 0;
            for (int i = 0; i < shortnames.Length; i++)
            {
                if (descriptions[i][0] != '#' && descriptions[i][0] != '@')
                {
                    totalachievements++;
                }
            }
            return totalachievements;
        }

        private void NewAchievement(int i)
        {
            // Index 5, the fallen entry, also posts a menu message.
            if (i == 5)
            {
                Main.menumessages.Add(new Main.MenuMessage("Extra Missions Unlocked!!",
                    @"You defeated a Fallen Gehligrukai - only a small taste of the demons you will encounter! `` Check the last Mission Mode page to begin your descent into darkness.",
                    "icon-fallen", new Rectangle(0, 0, 100, 100), new Color(160, 0, 0), new Color(80, 50, 80), 4));
            }
            // Each call restarts the banner timer and appends to the queue, so several completions
            // in one frame queue several banners.
            achievementwindowtimer = 1.0f;
            achievementgotten.Add(i);
            newachievement[i] = true;
        }

        public void Update(Font font, SaveLoad saveload, Input input)
        {
            // The save happens on the Update after Add completes an entry, so several completions
            // in one frame share a single save.
            if (save)
            {
                saveload.Save(input);
                save = false;
            }
            timeuntilnextupdate--;
            if (timeuntilnextupdate <= 0)
            {
                timeuntilnextupdate = 60;
                CheckForNewAchievements();
            }

            // While the timer runs, the banner grows to full height in 10 frames and the timer
            // drops 1/480 per frame, so a lone banner lasts 480 frames. With others waiting, the
            // timer is cut to 0.4, about 192 frames. The sound plays only when growth starts from
            // zero height.
            if (achievementwindowtimer >= 0f)
            {
                if (achievementheightpercent == 0f)
                {
                    Sound.Play("extend", 1f);
                }
                achievementheightpercent += 0.1f;
                achievementwindowtimer -= 1f / 480f;
                if (achievementwindowtimer > 0.4f && achievementgotten.Count() > 1)
                {
                    achievementwindowtimer = 0.4f;
                }
            }
            else
            {
                // Once the timer is negative, the banner shrinks over 10 frames. At zero height
                // the head is dropped, and the next queued entry, if any, starts with a fresh
                // timer.
                achievementheightpercent -= 0.1f;
                if (achievementheightpercent <= 0f && achievementgotten.Count() > 0)
                {
                    achievementgotten.RemoveAt(0);
                    if (achievementgotten.Count() > 0)
                    {
                        achievementwindowtimer = 1f;
                    }
                }
            }
            achievementheightpercent = MathHelper.Clamp(achievementheightpercent, 0f, 1f);
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D whitepixel, Font font)
        {
            // Nothing is drawn while idle. The banner is as wide as the head entry's title at size
            // 32 plus 20, centred 32 above the screen bottom, and up to 32 tall. Its fill hue
            // comes from twice the timer, so the colour shifts as the banner ages.
            if (achievementheightpercent > 0 && achievementgotten.Count() > 0)
            {
                font.UseAltFont(1);
                int bannerwidth = Font.GetStringWidth(names[achievementgotten[0]], 32) + 20;
                int height = (int)(32 * achievementheightpercent);
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                spriteBatch.Draw(Main.whitepixel, new Rectangle(Main.screenwidth / 2 - (bannerwidth / 2), Main.screenheight -
                    32 - height / 2, bannerwidth, height), Main.HSV(achievementwindowtimer * 2, 1, 0.3f, 1));
                spriteBatch.Draw(Main.gradienttrans, new Rectangle(Main.screenwidth / 2 - (bannerwidth / 2), Main.screenheight -
                    32 - height / 2, bannerwidth, height), Main.HSV(achievementwindowtimer * 2 - 0.1f, 1, 0.3f, 1));
                // Four 1-pixel lines outline the banner.
                spriteBatch.Draw(whitepixel, new Rectangle(Main.screenwidth / 2 - (bannerwidth / 2), Main.screenheight -
                    32 - height / 2, bannerwidth, 1), Color.White);
                spriteBatch.Draw(whitepixel, new Rectangle(Main.screenwidth / 2 - (bannerwidth / 2), Main.screenheight -
                    32 + height / 2, bannerwidth, 1), Color.White);
                spriteBatch.Draw(whitepixel, new Rectangle(Main.screenwidth / 2 - (bannerwidth / 2), Main.screenheight -
                    32 - height / 2, 1, height), Color.White);
                spriteBatch.Draw(whitepixel, new Rectangle(Main.screenwidth / 2 + (bannerwidth / 2), Main.screenheight -
                    32 - height / 2, 1, height), Color.White);

                // The heading sits 16 above the banner's top edge, and both texts take their sizes
                // from the current height, so they open and close with the banner.
                font.DrawStringCenterOneFrameShadow("Challenge completed!", new Vector2(Main.screenwidth / 2,
                    Main.screenheight - 32 - height / 2 - 16), Color.White, Color.Black, 22, (int)(height * 0.7f), 2, 2);
                font.DrawStringCenterOneFrameShadow(names[achievementgotten[0]], new Vector2(Main.screenwidth / 2,
                    Main.screenheight - 32 - height / 2), Color.White, Color.Black, 32, height, 2, 2);

                // Restore the default font for later drawing.
                font.UseAltFont(0);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws menu row num into font layer fontindex. The first draw of a row computes its
        /// bottom from its top and draws a group header or a thin separator above it; later draws
        /// reuse the stored offsets and skip that step. First draws must go in row order, because
        /// each one needs the previous row's bottom and state.
        /// </summary>
        public void DrawIndividual(int num, int fontindex, bool selected, Font font)
        {
            int yoffset = 5;
            bool achieved = false;
            if (nums[order[num]] >= maxnums[order[num]])
            {
                achieved = true;
            }
            bool justgotten = false;
            if (newachievement[order[num]])
            {
                justgotten = true;
            }
            // Wrapped description lines, each taking 20 units of height.
            List<string> description = Font.SplitStringEven(descriptions[order[num]], 390, 28);
            bool drawoldlist = false;
            // Base row height is 20 per description line plus 40. Example: two lines on row 0 give
            // yoffsets[1] = -1 + 40 + 40 = 79, and the 50-unit header then shifts both ends to 49
            // and 129.
            if (yoffsets[(num + 1)] == -1)
            {
                drawoldlist = true;
                yoffsets[(num + 1)] = yoffsets[num] + (description.Count * 20) + 40;
                AppearEffect lineeffect = AppearEffect.StretchHorizontal;
                // Row 0 always gets a header naming its group: newly earned, earned, or not
                // earned.
                if (num == 0)
                {
                    byte brightness = 200;
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset - 15), new Color(brightness, brightness, brightness), 500, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset - 15), new Color(brightness, brightness, brightness, (byte)128), 800, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset + 25), new Color(brightness, brightness, brightness), 500, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset + 25), new Color(brightness, brightness, brightness, (byte)128), 800, 30, lineeffect);
                    if (justgotten)
                    {
                        font.DrawStringCenter(1, 0, "Newly-Completed Challenges",
                            new Vector2(200, 25 + yoffsets[num] + yoffset + 5), new Color(255, 255, 255), 30, 25, lineeffect, 0f, FontEffect.Outline);
                    }
                    else if (achieved)
                    {
                        font.DrawStringCenter(1, 0, "Completed Challenges",
                            new Vector2(200, 25 + yoffsets[num] + yoffset + 5), new Color(255, 255, 255), 30, 25, lineeffect, 0f, FontEffect.Outline);
                    }
                    else
                    {
                        font.DrawStringCenter(1, 0, "Uncompleted Challenges",
                            new Vector2(200, 25 + yoffsets[num] + yoffset + 5), new Color(255, 255, 255), 30, 25, lineeffect, 0f, FontEffect.Outline);
                    }
                    yoffsets[num] += 50;
                    yoffsets[(num + 1)] += 50;
                }
                else if ((!achieved && lastoneachieved) || (!justgotten && lastonenew))
                {
                    byte brightness = 200;
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset - 15), new Color(brightness, brightness, brightness), 500, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset - 15), new Color(brightness, brightness, brightness, (byte)128), 800, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset + 25), new Color(brightness, brightness, brightness), 500, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 25 + yoffsets[num] + yoffset + 25), new Color(brightness, brightness, brightness, (byte)128), 800, 30, lineeffect);
                    if (!achieved && lastoneachieved)
                    {
                        font.DrawStringCenter(1, 0, "Uncompleted Challenges",
                            new Vector2(200, 25 + yoffsets[num] + yoffset + 5), new Color(255, 255, 255), 30, 25, lineeffect, 0f, FontEffect.Outline);
                    }
                    else
                    {
                        font.DrawStringCenter(1, 0, "Completed Challenges",
                            new Vector2(200, 25 + yoffsets[num] + yoffset + 5), new Color(255, 255, 255), 30, 25, lineeffect, 0f, FontEffect.Outline);
                    }
                    yoffsets[num] += 50;
                    yoffsets[(num + 1)] += 50;
                }
                else
                {
                    // Rows within a group are split by a dimmer separator that takes only 10
                    // units.
                    byte brightness2 = 100;
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 10 + yoffsets[num] + yoffset), new Color(brightness2, brightness2, brightness2), 500, 30, lineeffect);
                    font.DrawStringCenter(1, 0, "-",
                        new Vector2(200, 10 + yoffsets[num] + yoffset), new Color(brightness2, brightness2, brightness2, (byte)128), 800, 30, lineeffect);
                    yoffsets[num] += 10;
                    yoffsets[(num + 1)] += 10;
                }
            }
            FontEffect fonteffect;
            if (selected)
            {
                fonteffect = FontEffect.Highlight;
            }
            else
            {
                fonteffect = FontEffect.Outline;
            }
            Color fontcolor;
            // Earned titles are yellow and others grey, and selection brightens either.
            if (achieved)
            {
                if (selected)
                {
                    fontcolor = new Color(255, 255, 100);
                }
                else
                {
                    fontcolor = new Color(120, 120, 50);
                }
            }
            else if (selected)
            {
                fontcolor = new Color(255, 255, 255);
            }
            else
            {
                fontcolor = new Color(150, 150, 150);
            }
            font.DrawStringCenter(1, fontindex, "- " + names[order[num]] + " -",
                new Vector2(200, 25 + yoffsets[num] + yoffset), fontcolor, 30, 24, AppearEffect.StretchVertical, 0.5f, fonteffect);
            fontcolor = new Color(230, 230, 230);
            if (!selected)
            {
                fontcolor = new Color(140, 140, 140);
            }
            // Unearned text is darkened by 60 per channel, so 230 becomes 170 and 140 becomes 80,
            // and the bytes never wrap.
            if (!achieved)
            {
                fontcolor.R -= 60;
                fontcolor.G -= 60;
                fontcolor.B -= 60;
            }
            fonteffect = FontEffect.Outline;
            for (int i = 0; i < description.Count(); i++)
            {
                // These two entries draw their description in their own alternate fonts.
                if (shortnames[order[num]] == "exgal")
                {
                    font.UseAltFont(2);
                }
                if (shortnames[order[num]] == "aekros")
                {
                    font.UseAltFont(3);
                }
                font.DrawStringCenter(1, fontindex, description[i], new Vector2(200, 45 + yoffsets[num] + (i * 20) + yoffset), fontcolor,
                    26, 22, AppearEffect.StretchVertical, 0.5f, fonteffect);
            }
            // Multi-step entries not yet earned show a progress line, such as (57 / 139) for
            // kills, drawn 20 below the last description line. Only the first layout adds its 20
            // units to the row bottom.
            if (!achieved && maxnums[order[num]] > 1)
            {
                if (drawoldlist)
                {
                    yoffsets[(num + 1)] += 20;
                }
                font.DrawStringCenter(1, fontindex, "(" + nums[order[num]] + " / " +
                    maxnums[order[num]] + ")", new Vector2(200, 25 + yoffsets[num] +
                    description.Count() * 20 + 20 + yoffset), fontcolor, 20, 20, AppearEffect.StretchVertical, 0.5f);
            }
            // Remembered so the next row's first draw can tell whether a group boundary lies
            // between the two rows.
            lastoneachieved = achieved;
            lastonenew = justgotten;
        }
    }
}
