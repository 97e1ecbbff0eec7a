/*
 * Runs the card shown before play. Each frame, Update reads input to move a wrapping cursor over
 * the level's weapons followed by the bonus weapons, to switch a bonus weapon's variant, to hand
 * the picked weapon to the player, or to undo the last pick. The card ends after numoptions picks
 * or on the Start entry. Draw renders the wheel from the eased cursorlerp, the picks floating over
 * Main.player, and a row of the level's enemies. End erases the title and sets the flag IsDone
 * reports; after that, Update only fades the wheel and the picks out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    /// <summary>
    /// The card shown before a mission or an Endless run: the level title, the enemies waiting in
    /// it, and a wheel of weapons to start with. Entries of the wheel are weapon ids, with -1 for
    /// starting as is, -4 for a random weapon, and in the level editor -2 (add), -3 (done) and -6
    /// (other difficulty). Bonus weapons follow the level's weapons; Up/Down picks their variant.
    /// Play waits until IsDone.
    /// </summary>
    public class MissionStartScreen
    {
        /// <summary>
        /// Index into the combined list, level entries first; Update wraps it into 0 ..
        /// NumEntries()-1 whenever entries exist.
        /// </summary>
        public int cursor = 0;
        /// <summary>
        /// The wheel position drawn, easing toward cursor; it may run outside the list, and is
        /// wrapped when drawn.
        /// </summary>
        public float cursorlerp = 0;
        /// <summary>
        /// Vertical nudge of the selected entry after its variant changes, from -1 to 1.
        /// </summary>
        public float selectionbudge = 0;
        /// <summary>
        /// Alpha of the picks drawn over the player: it rises 0.05 per frame once something is
        /// picked and falls at the same rate after End.
        /// </summary>
        public float selectedweaponsalpha = 0;
        /// <summary>
        /// How far the wheel has opened, 0 to 1.
        /// </summary>
        public float weaponanimation = 0;
        /// <summary>
        /// Kept by reference, not copied; it may hold the negative special entries as well as
        /// weapon ids.
        /// </summary>
        public int[] weaponlist;
        /// <summary>
        /// Bonus weapon types, each once, with the variants unlocked for each in the list beside it.
        /// </summary>
        public int[] bonusweaponlist;
        /// <summary>
        /// Parallel to bonusweaponlist. The constructor adds a variant along with each new type, so
        /// every list here has at least one entry.
        /// </summary>
        public List<int>[] bonusweaponlistsubunlocks;
        /// <summary>
        /// Draw leaves out the enemy row while this is null.
        /// </summary>
        public Texture2D[] enemytexture;
        public Texture2D shottexture;

        /// <summary>
        /// Id under which both title lines are drawn, so End can erase them together.
        /// </summary>
        const int titleid = 300;
        /// <summary>
        /// Horizontal pixels between neighbouring entries on the wheel.
        /// </summary>
        const int spacing = 150;

        bool done = false;
        bool titleshown = false;
        Font font;
        Random2 rand;
        int numoptions;
        List<Main.Enemy> enemies;
        bool isolated;
        /// <summary>
        /// Index into each bonus weapon's unlocked-variant list, the variant currently shown.
        /// </summary>
        int[] bonussub;
        /// <summary>
        /// chosen, chosenmod and chosenslot are parallel lists, one entry per pick; undo pops the
        /// last of each together.
        /// </summary>
        List<int> chosen = new List<int>();
        List<int> chosenmod = new List<int>();
        List<int> chosenslot = new List<int>();
        string hint = "";
        /// <summary>
        /// Counts Update calls and drives the bobbing of the picks in Draw.
        /// </summary>
        int frame = 0;

        public MissionStartScreen(Font font, Random2 rand, int[] weaponlist, string[] bonusweapons, int numoptions, List<Main.Enemy> enemies, bool isolated)
        {
            this.font = font;
            this.rand = rand;
            this.weaponlist = weaponlist;
            this.numoptions = numoptions;
            this.enemies = enemies;
            this.isolated = isolated;

            // "type" or "type-variant"; a type without a variant has variant 0.
            List<int> types = new List<int>();
            List<List<int>> subs = new List<List<int>>();
            // Example: {"12", "12-1", "13-2", "12-1"} gives bonusweaponlist {12, 13} and variants
            // {[0, 1], [2]}; the repeated "12-1" adds nothing. Types keep the order in which they
            // first appear.
            foreach (string s in bonusweapons)
            {
                // A '-' always splits, so a type cannot carry a sign, and any parts after the
                // second are ignored; int.Parse throws on text that is not a number.
                string[] parts = s.Split('-');
                int type = int.Parse(parts[0]);
                int sub = parts.Length > 1 ? int.Parse(parts[1]) : 0;
                int index = types.IndexOf(type);
                if (index < 0)
                {
                    types.Add(type);
                    subs.Add(new List<int>());
                    index = types.Count - 1;
                }
                if (!subs[index].Contains(sub))
                    subs[index].Add(sub);
            }
            bonusweaponlist = types.ToArray();
            bonusweaponlistsubunlocks = subs.ToArray();
            // Filled with zeros, so each bonus weapon starts at the first variant listed for it.
            bonussub = new int[bonusweaponlist.Length];
        }

        public bool IsDone()
        {
            return done;
        }

        public void End()
        {
            // Makes End safe to call more than once; the title is erased only on the first call.
            if (done)
                return;
            done = true;
            font.EraseStrings(0, titleid, AppearEffect.StretchVertical, 0.5f);
        }

        int NumEntries()
        {
            return weaponlist.Length + bonusweaponlist.Length;
        }

        /// <summary>
        /// Example: with three level entries, i = 4 maps to bonusweaponlist[1].
        /// </summary>
        int EntryWeapon(int i)
        {
            if (i < weaponlist.Length)
                return weaponlist[i];
            return bonusweaponlist[i - weaponlist.Length];
        }

        /// <summary>
        /// Level entries always use variant 0; a bonus entry uses the variant its bonussub index
        /// selects.
        /// </summary>
        int EntryMod(int i)
        {
            if (i < weaponlist.Length)
                return 0;
            int b = i - weaponlist.Length;
            return bonusweaponlistsubunlocks[b][bonussub[b]];
        }

        static string EntryName(int weapon, int mod)
        {
            if (weapon == -1)
                return "Start";
            if (weapon == -4)
                return "Random";
            if (weapon == -2)
                return "Add weapon";
            if (weapon == -3)
                return "Done";
            if (weapon == -6)
                return "Other difficulty";
            // Any other value, including negatives not named above, is passed on to
            // Main.GetWeaponName.
            return Main.GetWeaponName(weapon, mod);
        }

        public void Update(Font font, string title, string subtitle, Input input, Main.Player player)
        {
            frame++;
            // The budge shrinks by 0.08 per frame and snaps to 0 once within 0.08, so a budge of 1
            // settles on the twelfth Update (1 - 12 * 0.08 = 0.04). This happens even after End.
            selectionbudge -= Math.Sign(selectionbudge) * 0.08f;
            if (Math.Abs(selectionbudge) < 0.08f)
                selectionbudge = 0;

            if (done)
            {
                // After End the wheel closes in 10 frames and the picks fade in 20; input is no
                // longer read.
                weaponanimation = Math.Max(weaponanimation - 0.1f, 0);
                selectedweaponsalpha = Math.Max(selectedweaponsalpha - 0.05f, 0);
                return;
            }

            if (!titleshown)
            {
                // Drawn once into the font under titleid rather than every frame; Draw shows the
                // hint and the enemy row only from this point.
                titleshown = true;
                font.DrawStringCenter(0, titleid, title, new Vector2(Main.screenwidth / 2, 90), Color.White, 48, 48, AppearEffect.StretchVertical, 0.5f, FontEffect.Outline);
                font.DrawStringCenter(0, titleid, subtitle, new Vector2(Main.screenwidth / 2, 140), new Color(200, 200, 255), 28, 28, AppearEffect.ScrollRight, 0.5f, FontEffect.None);
            }

            // The wheel is fully open after 20 Updates.
            weaponanimation = Math.Min(weaponanimation + 0.05f, 1);
            if (chosen.Count > 0)
                selectedweaponsalpha = Math.Min(selectedweaponsalpha + 0.05f, 1);

            int n = NumEntries();
            // With no entries there is no wheel, and Select simply ends the card.
            if (n == 0)
            {
                hint = input.GetKeyName("Select") + ": Start";
                if (input.Select() == input.push)
                {
                    Sound.Play("menuselect", 1);
                    End();
                }
                return;
            }

            if (input.LeftRepeat())
            {
                cursor--;
                Sound.Play("menumove", 1);
            }
            if (input.RightRepeat())
            {
                cursor++;
                Sound.Play("menumove", 1);
            }
            // The eased position shifts by n along with the cursor, so a wrap keeps gliding the
            // same way. Example: n = 5, cursor 4, cursorlerp 4; Right makes the cursor 0 and
            // cursorlerp -1, which then eases from -1 to 0, and Draw wraps rel so -1 sits where 4
            // did.
            if (cursor < 0)
            {
                cursor += n;
                cursorlerp += n;
            }
            if (cursor >= n)
            {
                cursor -= n;
                cursorlerp -= n;
            }
            // Closes a fifth of the remaining distance each frame.
            cursorlerp += (cursor - cursorlerp) / 5.0f;

            // Up/Down steps through the variants unlocked for a bonus weapon.
            int dir = 0;
            // If Up and Down are both pushed in one frame, Down wins because it is checked later.
            if (input.Up() == input.push)
                dir = 1;
            if (input.Down() == input.push)
                dir = -1;
            if (dir != 0 && cursor >= weaponlist.Length)
            {
                int b = cursor - weaponlist.Length;
                int count = bonusweaponlistsubunlocks[b].Count;
                if (count > 1)
                {
                    // Adding count keeps the result from going negative: with 3 variants, index 0
                    // and Down give (0 - 1 + 3) % 3 = 2.
                    bonussub[b] = (bonussub[b] + dir + count) % count;
                    // The budge takes the opposite sign of dir, so Up draws the entry 20 pixels
                    // higher (pos.Y += -1 * 20) and Down 20 pixels lower.
                    selectionbudge = -dir;
                    Sound.Play("menumove", 1);
                }
            }

            // Read after the wrap, so the index is in range.
            int weapon = EntryWeapon(cursor);
            if (input.Select() == input.push)
            {
                // Start ends the card at once, even with fewer than numoptions picks.
                if (weapon == -1)
                {
                    Sound.Play("menuselect", 1);
                    End();
                }
                else
                {
                    int mod = EntryMod(cursor);
                    if (weapon == -4)
                    {
                        // A random base weapon not taken yet.
                        List<int> left = new List<int>();
                        // Only the ten base weapons 0-9 take part, and the variant is forced to 0.
                        for (int i = 0; i < 10; i++)
                            if (!chosen.Contains(i))
                                left.Add(i);
                        weapon = left[rand.Next(0, left.Count)];
                        mod = 0;
                    }
                    // Editor entries and other negatives only sound an error here, as does a
                    // weapon already picked; a repeat counts whatever its variant.
                    if (weapon < 0 || chosen.Contains(weapon))
                    {
                        Sound.Play("error", 1);
                    }
                    else
                    {
                        Sound.Play("menuselect", 1);
                        Give(player, weapon, mod);
                        // With numoptions 2 the second pick ends the card; with numoptions 0 or
                        // less the first pick does.
                        if (chosen.Count >= numoptions)
                            End();
                    }
                }
            }
            else if (input.Back() == input.push && chosen.Count > 0)
            {
                Sound.Play("menuselect", 1);
                // Undo empties the slot of the last pick (weapon -1, variant 0) and leaves
                // currentweapon unchanged.
                int last = chosen.Count - 1;
                player.SetPlayerWeapon(chosenslot[last], -1, 0);
                chosen.RemoveAt(last);
                chosenmod.RemoveAt(last);
                chosenslot.RemoveAt(last);
            }

            hint = input.GetKeyName("Select") + ": Choose";
            // Example: numoptions 3 with one pick shows " (2 left)".
            if (numoptions > 1)
                hint += " (" + (numoptions - chosen.Count) + " left)";
            if (chosen.Count > 0)
                hint += "    " + input.GetKeyName("Back") + ": Undo";
            // The variant hint appears under the same condition that lets Up/Down change anything:
            // a bonus entry with more than one variant.
            if (cursor >= weaponlist.Length && bonusweaponlistsubunlocks[cursor - weaponlist.Length].Count > 1)
                hint += "    " + font.U() + "/" + font.D() + ": Variant";
        }

        /// <summary>
        /// The weapon goes into the first empty slot, or over the one in hand when all are full,
        /// with full ammo.
        /// </summary>
        void Give(Main.Player player, int weapon, int mod)
        {
            int slot = -1;
            // Slots 0-2 are searched in order; a negative weapon marks an empty slot.
            for (int i = 0; i < 3; i++)
            {
                if (player.weapon[i] < 0)
                {
                    slot = i;
                    break;
                }
            }
            if (slot < 0)
                slot = player.currentweapon;
            player.SetPlayerWeapon(slot, weapon, mod);
            player.ammo[slot] = Main.maxammo;
            // Only the first pick becomes the weapon in hand; later picks leave it.
            if (chosen.Count == 0)
                player.currentweapon = slot;
            chosen.Add(weapon);
            chosenmod.Add(mod);
            chosenslot.Add(slot);
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D itemgraphic, Texture2D happyfunmedal, Font font, Matrix cameramatrix, Vector2 offset)
        {
            int n = NumEntries();
            Vector2 center = new Vector2(Main.screenwidth / 2, Main.screenheight / 2) + offset;

            if (weaponanimation > 0 && n > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                for (int i = 0; i < n; i++)
                {
                    // Position on the wheel relative to the middle, wrapped into -n/2 .. n/2.
                    float rel = i - cursorlerp;
                    // Wraps rel into -n/2 .. n/2 so entries at the far end appear beside the
                    // cursor. Example: n = 6, cursorlerp 0.2, i = 5 gives rel 4.8, which becomes
                    // -1.2, just left of centre.
                    while (rel < -n / 2f)
                        rel += n;
                    while (rel >= n / 2f)
                        rel -= n;
                    // Only entries within 2.5 slots of the centre are drawn.
                    if (Math.Abs(rel) > 2.5f)
                        continue;
                    // At the centre the scale is 0.5, and from one slot out it is 0.3. Alpha falls
                    // linearly to 0 at 2.5 slots, e.g. rel 1.25 gives 0.5; both are scaled by
                    // weaponanimation.
                    float near = 1 - MathHelper.Clamp(Math.Abs(rel), 0, 1);
                    float scale = (0.3f + 0.2f * near) * weaponanimation;
                    float alpha = (1 - Math.Abs(rel) / 2.5f) * weaponanimation;
                    Vector2 pos = center + new Vector2(rel * spacing, 0);
                    if (i == cursor)
                        pos.Y += selectionbudge * 20;
                    int weapon = EntryWeapon(i);
                    Rectangle source = Main.GetPowerupRect(weapon, true);
                    // An entry whose rectangle is Rectangle.Empty gets no icon, but its name is
                    // still shown when selected.
                    if (source != Rectangle.Empty)
                        spriteBatch.Draw(itemgraphic, pos, source, new Color(1f, 1f, 1f, alpha), 0, new Vector2(source.Width / 2, source.Height / 2), scale, SpriteEffects.None, 0);
                    // Bonus weapons carry the medal they were earned with.
                    if (i >= weaponlist.Length)
                        spriteBatch.Draw(happyfunmedal, pos + new Vector2(40, -40) * scale * 2, new Rectangle(128, 0, 64, 64), new Color(1f, 1f, 1f, alpha), 0, Vector2.One * 32, scale, SpriteEffects.None, 0);
                    if (i == cursor)
                    {
                        int mod = EntryMod(i);
                        font.DrawStringCenterOneFrameShadow(EntryName(weapon, mod), pos + new Vector2(0, 75), new Color(1f, 1f, 1f, alpha), new Color(0f, 0f, 0f, alpha), 28, 28, 2, 2);
                        if (i >= weaponlist.Length)
                            font.DrawStringCenterOneFrameShadow(Main.GetWeaponSubtitle(weapon, mod), pos + new Vector2(0, 100), new Color(1f, 1f, 0.6f, alpha), new Color(0f, 0f, 0f, alpha), 20, 20, 2, 2);
                    }
                }
                // The hint is shown only while the card is open and the title has been drawn.
                if (!done && titleshown)
                    font.DrawStringCenterOneFrameShadow(hint, new Vector2(Main.screenwidth / 2, Main.screenheight - 40), Color.White, Color.Black, 22, 22, 2, 2);
                spriteBatch.End();
            }

            // The weapons already taken float over the player.
            if (selectedweaponsalpha > 0 && chosen.Count > 0)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameramatrix);
                // Centred over Main.player rather than the player passed to Update. Example: three
                // picks sit at -40, 0 and +40 pixels. Each bobs 3 pixels on a sine of period about
                // 94 frames, with picks 20 frames out of phase.
                Vector2 above = Main.player.positioncenter() + new Vector2(-(chosen.Count - 1) * 20, -70);
                for (int i = 0; i < chosen.Count; i++)
                {
                    Rectangle source = Main.GetPowerupRect(chosen[i], true);
                    if (source != Rectangle.Empty)
                        spriteBatch.Draw(itemgraphic, above + new Vector2(i * 40, (float)Math.Sin((frame + i * 20) / 15f) * 3), source, new Color(1f, 1f, 1f, selectedweaponsalpha), 0, new Vector2(source.Width / 2, source.Height / 2), 0.15f, SpriteEffects.None, 0);
                }
                spriteBatch.End();
            }

            // The enemies waiting in the level, along the bottom. A null entry is one that
            // arrives through a portal, shown as "?"; without isolated some enemies are not
            // listed, shown as "+?".
            if (!done && titleshown && enemies.Count > 0 && enemytexture != null)
            {
                // At most ten enemies, 60 pixels apart and centred. Example: four enemies sit at
                // -90, -30, 30 and 90 from the centre.
                int shown = Math.Min(enemies.Count, 10);
                float x = center.X - (shown - 1) * 30;
                float y = Main.screenheight - 100 + offset.Y;
                for (int i = 0; i < shown; i++)
                {
                    if (enemies[i] != null)
                        enemies[i].DrawInEditorBase(spriteBatch, enemytexture, shottexture, new Vector2(x + i * 60, y), Main.enemyEffectH, Main.invincEffectEnemy, 0.5f);
                }
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                for (int i = 0; i < shown; i++)
                {
                    // A null entry gets "?" in its own place in the row; the non-null ones were
                    // drawn by the loop above.
                    if (enemies[i] == null)
                        font.DrawStringCenterOneFrameShadow("?", new Vector2(x + i * 60, y - 14), Color.White, Color.Black, 28, 28, 2, 2);
                }
                // "+?" goes one place past the last enemy shown when the level is not isolated or
                // when more than ten enemies wait.
                if (!isolated || enemies.Count > shown)
                    font.DrawStringCenterOneFrameShadow("+?", new Vector2(x + shown * 60, y - 14), Color.White, Color.Black, 28, 28, 2, 2);
                spriteBatch.End();
            }
        }
    }
}
