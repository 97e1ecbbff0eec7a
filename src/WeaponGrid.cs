/*
 * Keeps shot and kill counters for single weapons and for weapon combinations, and runs the
 * pause-menu statistics screen that shows them, including its input, text and sprite drawing.
 * Every counter method normalises a weapon list the same way: negative slots become the sentinel
 * 100, the list is sorted, and the number of real ids picks the one-, two- or three-dimensional
 * table, so the order of weapons in a combination never matters. IncreaseUses and IncreaseKills
 * add to the counters and, on a counter's first increment, rebuild the coverage totals; SetUses
 * and SetKills write values without rebuilding. Init allocates the sprite-slot arrays, so it must
 * run before Update and Draw. Each frame Update reads input, moves the cursor, rewrites the text
 * layers through the Draw* methods and picks the weapon graphics that Draw fades in and out.
 */
using System;
using System.Linq;
namespace kitty
{
    public class WeaponGrid
    {
        /// <summary>
        /// Shot counts for single weapons, indexed directly by weapon id; only ids below 30 are
        /// stored or read.
        /// </summary>
        int[] uses1 = new int[30];
        /// <summary>
        /// Shot counts for two-weapon combinations, indexed by the sorted pair, so [3,1] and [1,3]
        /// both land in [1,3]; both ids must be below 10.
        /// </summary>
        int[,] uses2 = new int[10, 10];
        /// <summary>
        /// Shot counts for three-weapon combinations, indexed by the triple sorted in ascending
        /// order.
        /// </summary>
        int[,,] uses3 = new int[10, 10, 10];

        /// <summary>
        /// Kill counterparts of the uses tables, filled by IncreaseKills and SetKills with the same
        /// normalisation.
        /// </summary>
        int[] kills1 = new int[30];
        int[,] kills2 = new int[10, 10];
        int[,,] kills3 = new int[10, 10, 10];

        /// <summary>
        /// Number of singles, pairs, triples and solo groups with at least one shot, rebuilt from
        /// scratch by RecalculateWeaponsUsed; DrawPercentage shows it against weaponstotal.
        /// </summary>
        public int totalweaponsused = 0;
        /// <summary>
        /// Kill counterpart of totalweaponsused, rebuilt by RecalculateWeaponsKill.
        /// </summary>
        public int totalweaponskill = 0;
        /// <summary>
        /// Raised once for each IncreaseUses call that passes the save gate with a non-null list,
        /// even when no slot holds a real weapon.
        /// </summary>
        public UInt64 totalshots = 0;
        public UInt64 totalkills = 0;
        public UInt64 totalkillsthissession = 0;
        public UInt64 deltakills = 0;
        /// <summary>
        /// Records one shot with the given weapon list; nothing is counted while Main.inDatabase is
        /// set or Cheats.AllowSave() is false.
        /// </summary>
        public void IncreaseUses(int[] weapon)
        {
            if (Main.inDatabase || !Cheats.AllowSave())
                return;
            if (weapon != null)
            {
                // count holds how many slots carry a real, non-negative id; negatives become 100
                // so Array.Sort pushes them to the end. Example: [4,-1,2] becomes [2,4,100] with
                // count 2, which selects uses2[2,4].
                int count = 0;
                int[] nnums = new int[weapon.Length];
                for (int i = 0; i < weapon.Length; i++)
                {
                    if (weapon[i] >= 0)
                    {
                        nnums[i] = weapon[i];
                        count++;
                    }
                    else
                        nnums[i] = 100;
                }
                Array.Sort(nnums);
                // The bound check keeps a single id of 30 or more out of uses1; such a shot still
                // raises totalshots.
                if (count == 1 && nnums[0] < uses1.Length)
                {
                    // Post-increment returns the old value, so the coverage totals are rebuilt
                    // only when this entry goes from 0 to 1; later shots just add to the counter.
                    if (uses1[nnums[0]]++ == 0)
                        RecalculateWeaponsUsed();
                }
                // Every id in a pair or triple must be below 10, the size of each dimension of
                // uses2 and uses3.
                if (count == 2)
                {
                    if (uses2[nnums[0], nnums[1]]++ == 0)
                        RecalculateWeaponsUsed();
                }
                if (count == 3)
                {
                    if (uses3[nnums[0], nnums[1], nnums[2]]++ == 0)
                        RecalculateWeaponsUsed();
                }
                totalshots++;
            }
        }
        /// <summary>
        /// Chooses whether DrawText shows kill counts (true) or shot counts (false); Update flips
        /// it when Select is pushed.
        /// </summary>
        public bool viewkills = true;
        /// <summary>
        /// Records one kill, adds any achievement it unlocks and reports to Training; the player
        /// argument is tested for its character type and powerups.
        /// </summary>
        public void IncreaseKills(int[] weapon, Main.Player player)
        {
            if (weapon != null)
            {
                // A list of exactly one slot holding -7 grants this achievement, checked before
                // normalisation turns the -7 into 100.
                if (weapon.Length == 1 && weapon[0] == -7)
                {
                    if (Cheats.AllowSave()) Main.achievements.Add("powerblaster", 1);
                }
                int count = 0;
                int[] nnums = new int[weapon.Length];
                for (int i = 0; i < weapon.Length; i++)
                {
                    if (weapon[i] >= 0)
                    {
                        nnums[i] = weapon[i];
                        count++;
                    }
                    else
                        nnums[i] = 100;
                }
                Array.Sort(nnums);
                // Training is told about the kill before the save gate below, so it hears of kills
                // even when counting is off; a single weapon or an empty list counts as a kill
                // without a super shot.
                if (Main.training)
                {
                    if (count <= 1)
                        Training.OnKilledEnemyWithoutSuperShot();
                    else
                        Training.OnKilledEnemyWithSuperShot();
                }

                // Below this point nothing is counted or awarded while the database flag is set or
                // saving is disallowed.
                if (Main.inDatabase || !Cheats.AllowSave())
                    return;
                if (count == 1 && nnums[0] < kills1.Length)
                {
                    int id = nnums[0];
                    // On the first kill with a single weapon the totals are rebuilt, and if its id
                    // is 0 to 9 the basicweapons achievement is added as well.
                    if (kills1[id]++ == 0)
                    {
                        RecalculateWeaponsKill();
                        if (id >= 0 && id < 10)
                            Main.achievements.Add("basicweapons", 1);
                    }
                    // Unlike the first-kill branch, this achievement call runs on every
                    // single-weapon kill with the Bunny id.
                    if (nnums[0] == (int)Projectile.Type.Bunny)
                        Main.achievements.Add("bunny", 1);
                }
                // An IndexOutOfRangeException from a pair or triple with an id of 10 or more is
                // swallowed, so that kill goes uncounted while the achievement checks below still
                // run.
                try
                {
                    if (count == 2)
                    {
                        if (kills2[nnums[0], nnums[1]]++ == 0)
                            RecalculateWeaponsKill();
                    }
                    if (count == 3)
                    {
                        if (kills3[nnums[0], nnums[1], nnums[2]]++ == 0)
                            RecalculateWeaponsKill();
                    }
                }
                catch (IndexOutOfRangeException) { }

                // These combination checks look at the normalised list, so slot order does not
                // matter; each is skipped once the achievement is held, and most also require a
                // specific character type.
                if (!Achievements.HasAchievement("sword") &&
                    nnums.Contains((int)Projectile.Type.WaveShot) &&
                    nnums.Contains((int)Projectile.Type.Beam) && player is Main.Boki)
                    Main.achievements.Add("sword", 1);
                if (!Achievements.HasAchievement("drill") &&
                    nnums.Contains((int)Projectile.Type.WaveShot) &&
                    nnums.Contains((int)Projectile.Type.FireShot) && player is Main.Savant)
                    Main.achievements.Add("drill", 1);
                // This one needs only the Whip1 id somewhere in the list plus the FlameTalisman
                // powerup, whatever other weapons are combined with it.
                if (!Achievements.HasAchievement("firewhip") &&
                    nnums.Contains((int)Projectile.Type.Whip1) &&
                    player.Powerup((int)Items.Powerups.FlameTalisman))
                    Main.achievements.Add("firewhip", 1);
                if (!Achievements.HasAchievement("diabolicportal") &&
                    nnums.Contains((int)Projectile.Type.Gear) &&
                    nnums.Contains((int)Projectile.Type.WaveShot) &&
                    nnums.Contains((int)Projectile.Type.Whip2) && player is Main.Boki)
                    Main.achievements.Add("diabolicportal", 1);

            }
        }
        /// <summary>
        /// Overwrites one counter with value using the same normalisation as IncreaseUses; it
        /// neither raises totalshots nor rebuilds totalweaponsused, so RecalculateWeaponsUsed has
        /// to be called afterwards for the coverage total to match.
        /// </summary>
        public void SetUses(int[] weapon, int value)
        {
            if (weapon != null)
            {
                int count = 0;
                int[] nnums = new int[weapon.Length];
                for (int i = 0; i < weapon.Length; i++)
                {
                    if (weapon[i] >= 0)
                    {
                        nnums[i] = weapon[i];
                        count++;
                    }
                    else
                        nnums[i] = 100;
                }
                Array.Sort(nnums);
                if (count == 1 && nnums[0] < uses1.Length)
                {
                    uses1[nnums[0]] = value;
                }
                if (count == 2)
                {
                    uses2[nnums[0], nnums[1]] = value;
                }
                if (count == 3)
                {
                    uses3[nnums[0], nnums[1], nnums[2]] = value;
                }
            }
        }
        /// <summary>
        /// Kill counterpart of SetUses; RecalculateWeaponsKill must follow a batch of writes to
        /// refresh totalweaponskill.
        /// </summary>
        public void SetKills(int[] weapon, int value)
        {
            if (weapon != null)
            {
                int count = 0;
                int[] nnums = new int[weapon.Length];
                for (int i = 0; i < weapon.Length; i++)
                {
                    if (weapon[i] >= 0)
                    {
                        nnums[i] = weapon[i];
                        count++;
                    }
                    else
                        nnums[i] = 100;
                }
                Array.Sort(nnums);
                if (count == 1 && nnums[0] < kills1.Length)
                {
                    kills1[nnums[0]] = value;
                }
                if (count == 2)
                {
                    kills2[nnums[0], nnums[1]] = value;
                }
                if (count == 3)
                {
                    kills3[nnums[0], nnums[1], nnums[2]] = value;
                }
            }
        }
        /// <summary>
        /// Reads one shot counter for a list of up to three ids in any order, with -1 for empty
        /// slots; the list must not be null because its Length is read straight away. Repeated real
        /// ids are folded together before the lookup.
        /// </summary>
        public int GetUses(int[] weapon)
        {
            int count = 0;
            int[] nnums = new int[weapon.Length];
            for (int i = 0; i < weapon.Length; i++)
            {
                if (weapon[i] >= 0)
                {
                    nnums[i] = weapon[i];
                    count++;
                }
                else
                    nnums[i] = 100;
            }
            Array.Sort(nnums);
            // Second pass over the sorted list: a value equal to its predecessor is replaced by
            // 100 and removed from count. Example: [2,2,5] becomes [2,100,5] with count 2, and the
            // next sort gives [2,5,100], so a repeated id reads the pair table. last starts at -1
            // because no entry can be negative at this point.
            int last = -1;
            for (int i = 0; i < nnums.Length; i++)
            {
                if (nnums[i] == last)
                {
                    nnums[i] = 100;
                    count--;
                }
                else
                {
                    last = nnums[i];
                }
            }
            // Re-sorting moves the new 100s behind the remaining real ids, so the first count
            // entries are the table indices.
            Array.Sort(nnums);
            // A list whose smallest entry is 30 or more, as with an all-negative list that became
            // all 100s, reads as zero; an empty list falls through to the final return 0.
            if (nnums.Length > 0 && nnums[0] >= uses1.Length)
                return 0;
            if (count == 1)
                return uses1[nnums[0]];
            if (count == 2)
                return uses2[nnums[0], nnums[1]];
            if (count == 3)
                return uses3[nnums[0], nnums[1], nnums[2]];
            // More than three real ids have no table and read as zero.
            return 0;
        }

        /// <summary>
        /// Same lookup as GetUses, against the kill tables.
        /// </summary>
        public int GetKills(int[] weapon)
        {
            int count = 0;
            int[] nnums = new int[weapon.Length];
            for (int i = 0; i < weapon.Length; i++)
            {
                if (weapon[i] >= 0)
                {
                    nnums[i] = weapon[i];
                    count++;
                }
                else
                    nnums[i] = 100;
            }
            Array.Sort(nnums);
            int last = -1;
            for (int i = 0; i < nnums.Length; i++)
            {
                if (nnums[i] == last)
                {
                    nnums[i] = 100;
                    count--;
                }
                else
                {
                    last = nnums[i];
                }
            }
            Array.Sort(nnums);
            if (nnums.Length > 0 && nnums[0] >= kills1.Length)
                return 0;
            if (count == 1)
                return kills1[nnums[0]];
            if (count == 2)
                return kills2[nnums[0], nnums[1]];
            if (count == 3)
                return kills3[nnums[0], nnums[1], nnums[2]];
            return 0;
        }

        /// <summary>
        /// Rebuilds totalweaponsused from the tables by counting each single id below
        /// Main.numweapons, each unordered pair, each unordered triple and each solo group that has
        /// at least one shot.
        /// </summary>
        public void RecalculateWeaponsUsed()
        {
            totalweaponsused = 0;
            for (int i = 0; i < Main.numweapons; i++)
                if (GetUses(new[] { i }) > 0)
                    totalweaponsused++;
            // The m loop starts at -1 so one pass covers both sizes: m == -1 with i < k queries
            // the pair, and i < k < m queries the triple; every other ordering is skipped, so each
            // combination is visited once. With Main.numweapons at 4 this visits 6 pairs and 4
            // triples.
            for (int i = 0; i < Main.numweapons; i++)
                for (int k = 0; k < Main.numweapons; k++)
                    for (int m = -1; m < Main.numweapons; m++)
                        if ((i < k && k < m) || (m == -1 && i < k))
                            if (GetUses(new[] { i, k, m }) > 0)
                                totalweaponsused++;
            // A solo group counts once as soon as any of its ids has a shot; the break keeps a
            // second member from counting the group again.
            for (int j = 0; j < 10; j++)
            {
                int[] xs = GetSoloWeaponIDs(j);
                for (int l = 0; l < xs.Length; l++)
                    if (GetUses(new[] { xs[l] }) > 0)
                    {
                        totalweaponsused++;
                        break;
                    }
            }
        }

        /// <summary>
        /// Kill version of RecalculateWeaponsUsed with the same enumeration, so totalweaponskill is
        /// measured against the same weaponstotal.
        /// </summary>
        public void RecalculateWeaponsKill()
        {
            totalweaponskill = 0;
            for (int i = 0; i < Main.numweapons; i++)
                if (GetKills(new[] { i }) > 0)
                    totalweaponskill++;
            for (int i = 0; i < Main.numweapons; i++)
                for (int k = 0; k < Main.numweapons; k++)
                    for (int m = -1; m < Main.numweapons; m++)
                        if ((i < k && k < m) || (m == -1 && i < k))
                            if (GetKills(new[] { i, k, m }) > 0)
                                totalweaponskill++;
            for (int j = 0; j < 10; j++)
            {
                int[] xs = GetSoloWeaponIDs(j);
                for (int l = 0; l < xs.Length; l++)
                    if (GetKills(new[] { xs[l] }) > 0)
                    {
                        totalweaponskill++;
                        break;
                    }
            }
        }

        /// <summary>
        /// Cleared by Update when Back or Pause is pushed; Update then returns 3 instead of 0.
        /// </summary>
        public bool active = false;
        /// <summary>
        /// Selects which table the screen shows: -2 is the single and solo view, -1 the two-weapon
        /// grid, and 0 or more the three-weapon grid whose third weapon is this id.
        /// </summary>
        int mainweapon = -2;
        int cursorx = 0;
        /// <summary>
        /// -1 is the header row, where left and right change mainweapon; on rows 0 and up left and
        /// right move cursorx instead.
        /// </summary>
        int cursory = -1;
        /// <summary>
        /// Smoothed cursor positions, eased toward cursorx and cursory by a fifth of the gap each
        /// Update and read only for drawing.
        /// </summary>
        float cursorxf = 0f;
        float cursoryf = -1f;
        public static bool[] used = new bool[11];
        int cursoranim = 0;

        /// <summary>
        /// Size of the full set that totalweaponsused is compared against; set by Init.
        /// </summary>
        int weaponstotal = 0;

        /// <summary>
        /// Opacity for each graphic slot, kept between -1 and 1; values below zero act as a wait
        /// before a new graphic starts to fade in.
        /// </summary>
        float[] weaponalpha;

        /// <summary>
        /// Five sprite slots laid out left to right with slot 2 in the centre, -1 meaning empty.
        /// weapongraphic is what Draw shows and weapongraphictarget what Update asks for; the alpha
        /// fade swaps one into the other.
        /// </summary>
        int[] weapongraphic;
        int[] weapongraphictarget;

        bool isSavant = false;

        /// <summary>
        /// Resets the cursor to the single view's header, computes weaponstotal, draws the text
        /// layers once and allocates the slot arrays that Update and Draw index.
        /// </summary>
        public void Init(Font font, bool isSavant)
        {
            mainweapon = -2;
            cursorx = 0;
            cursory = -1;
            cursorxf = 0f;
            cursoryf = -1f;
            weaponstotal = 0;
            this.isSavant = isSavant;

            // weaponstotal is singles plus unordered pairs plus unordered triples plus 10 solo
            // groups, the same sets RecalculateWeaponsUsed counts. With Main.numweapons at 4 that
            // is 4 + 6 + 4 + 10 = 24.
            for (int i = 0; i < Main.numweapons; i++)
                weaponstotal++;
            for (int i = 0; i < Main.numweapons; i++)
                for (int k = 0; k < Main.numweapons; k++)
                    for (int m = -1; m < Main.numweapons; m++)
                        if ((i < k && k < m) || (m == -1 && i < k))
                            weaponstotal++;
            weaponstotal += 10;

            // DrawTextStaticSingles matches the mainweapon of -2 set above; DrawPercentage draws
            // whatever totalweaponsused holds at this moment.
            DrawTextStaticSingles(font);
            DrawText(font);
            DrawPercentage(font);

            weaponalpha = new float[5];
            weapongraphic = new int[] { -1, -1, -1, -1, -1 };
            weapongraphictarget = new int[] { -1, -1, -1, -1, -1 };
        }

        /// <summary>
        /// Maps a solo group index 0 to 9 to the projectile ids whose counts are summed for that
        /// group; groups 4 and 9 cover several ids, and any other index yields an empty array.
        /// </summary>
        public int[] GetSoloWeaponIDs(int index)
        {
            // Indices 0 to 2 map to three consecutive enum values starting at ClusterMissleBull.
            if (index <= 2)
                return new[] { (int)Projectile.Type.ClusterMissleBull + index };
            if (index == 3)
                return new[] { (int)Projectile.Type.Mirror };
            if (index == 4) //Summon
                return new[] { (int)Projectile.Type.Bunny, (int)Projectile.Type.Gris, (int)Projectile.Type.Fish, (int)Projectile.Type.Gamma };
            if (index == 5)
                return new[] { (int)Projectile.Type.Typhoon };
            if (index == 6)
                return new[] { (int)Projectile.Type.Supernova };
            if (index == 7)
                return new[] { (int)Projectile.Type.Harvest };
            if (index == 8)
                return new[] { (int)Projectile.Type.Astral };
            if (index == 9)
                return new[] { (int)Projectile.Type.Forbidden, (int)Projectile.Type.LostVestige, (int)Projectile.Type.LostVestigeA };
            return new int[] { };
        }

        /// <summary>
        /// Short labels for the solo column, shrunk in DrawTextStaticSingles to fit 72 pixels; an
        /// unknown index gives an empty string.
        /// </summary>
        public string GetSoloWeaponNames(int index)
        {
            if (index == 0) return "B. Beam";
            if (index == 1) return "Gear";
            if (index == 2) return "Whip";
            if (index == 3) return "Mirror";
            if (index == 4) return "Summon";
            if (index == 5) return "Typhoon";
            if (index == 6) return "Supernova";
            if (index == 7) return "Harvester";
            if (index == 8) return "Astral";
            if (index == 9) return "Forbidden";
            return "";
        }

        /// <summary>
        /// Longer names for the description line; only indices 0, 4 and 9 differ from the short
        /// labels, and index 0 depends on the character flag passed to Init.
        /// </summary>
        public string GetSoloWeaponNamesLong(int index)
        {
            if (index == 0) return isSavant ? "Bit Beam" : "Boki Beam";
            if (index == 4) return "Waihnt, Exchikke, Disaro, Gertar";
            if (index == 9) return "#VESTIGE OF THE LOST";
            return GetSoloWeaponNames(index);
        }

        /// <summary>
        /// Gives sprite-sheet cell numbers for a solo group's graphics; the number of entries
        /// decides the slot layout in Update. Groups 0 and 9 show nothing and group 7 uses one
        /// fixed cell.
        /// </summary>
        public int[] GetSoloWeaponSymbols(int index)
        {
            if (index == 0 || index == 9)
                return new int[] { };
            if (index == 7)
                return new[] { 35 };
            // GetSoloWeaponIDs builds a fresh array on every call, so changing it in place affects
            // no other caller. Each id moves up by 15 to its cell, except Gamma, which uses cell
            // 36.
            var numbers = GetSoloWeaponIDs(index);
            for (int i = 0; i < numbers.Length; i++)
            {
                if (numbers[i] == (int)Projectile.Type.Gamma)
                    numbers[i] = 36;
                else
                    numbers[i] += 15;
            }
            return numbers;
        }

        /// <summary>
        /// Runs one frame of the screen: moves the cursor, redraws text that changed, writes
        /// Main.descstring1 and Main.descstring2 and advances the graphic fades. Returns 3 on the
        /// frame the screen closes and 0 otherwise.
        /// </summary>
        public int Update(Input input, Font font)
        {
            Microsoft.Xna.Framework.Vector2 screenpos = new Microsoft.Xna.Framework.Vector2(0f, 0f);
            // Eases the shared menu scroll offset toward zero by a tenth of the remaining distance
            // per frame; Draw adds this offset to its positions.
            PauseMenu.menuscroll += (screenpos - PauseMenu.menuscroll) / 10f;
            // cursoranim cycles through 0 to 39.
            cursoranim++;
            if (cursoranim >= 40)
                cursoranim -= 40;
            int oldselect = mainweapon;

            // On the header row left and right step mainweapon through -2 to Main.numweapons - 1,
            // wrapping both ways across those numweapons + 2 values. Example with Main.numweapons
            // at 4: left from -2 gives -3, plus 6 is 3; right from 3 gives 4, minus 6 is -2.
            if (cursory == -1)
            {
                if (input.LeftRepeat())
                    mainweapon--;
                if (input.RightRepeat())
                    mainweapon++;
                if (mainweapon < -2)
                    mainweapon += Main.numweapons + 2;
                if (mainweapon >= Main.numweapons)
                    mainweapon -= (Main.numweapons + 2);
                if (oldselect != mainweapon)
                {
                    Sound.Play("menumove", 1f);
                    // Entering the single view swaps the row labels to the singles layout, and
                    // leaving it restores the grid labels with column initials; moving between
                    // grid views keeps the labels, but DrawText always redraws the numbers.
                    if (mainweapon == -2)
                        DrawTextStaticSingles(font);
                    else if (oldselect == -2)
                        DrawTextStatic(font);
                    DrawText(font);
                }

            }
            else
            {
                if (input.LeftRepeat())
                {
                    cursorx--;
                    Sound.Play("menumove", 1f);
                }
                if (input.RightRepeat())
                {
                    cursorx++;
                    Sound.Play("menumove", 1f);
                }
            }

            // Select toggles between kills and shots; only the number layer needs redrawing.
            if (input.Select() == input.push)
            {
                Sound.Play("menumove", 1f);
                viewkills = !viewkills;
                DrawText(font);
            }

            if (input.UpRepeat())
            {
                cursory--;
                Sound.Play("menumove", 1f);
            }
            if (input.DownRepeat())
            {
                cursory++;
                Sound.Play("menumove", 1f);
            }
            // cursory wraps over -1 to Main.numweapons - 1, which is numweapons + 1 values, so
            // going up from the header lands on the last row.
            if (cursory < -1)
                cursory += Main.numweapons + 1;
            if (cursory >= Main.numweapons)
                cursory -= (Main.numweapons + 1);
            // In the grid views cursorx is a column index and wraps across Main.numweapons
            // columns.
            if (mainweapon != -2)
            {
                if (cursorx < 0)
                    cursorx += Main.numweapons;
                if (cursorx >= Main.numweapons)
                    cursorx -= Main.numweapons;
            }
            else
            {
                // In the single view cursorx only picks the basic column (0) or the solo column
                // (1) and does not wrap; in the solo column cursory is held below
                // Main.WeaponNamesEX.Length.
                cursorx = (int)Microsoft.Xna.Framework.MathHelper.Clamp(cursorx, 0, 1);
                if (cursorx == 1 && cursory >= Main.WeaponNamesEX.Length)
                    cursory = Main.WeaponNamesEX.Length - 1;
            }

            cursorxf += (cursorx - cursorxf) / 5f;
            // The header row sits 1.35 rows above where row -1 would be, so the eased target there
            // is -2.35; Draw uses cursoryf + 1 to fade the row highlight out near the header.
            if (cursory == -1)
                cursoryf += (-1f - 1.35f - cursoryf) / 5f;
            else
                cursoryf += (cursory - cursoryf) / 5f;


            // Closing erases all strings on layer 1 and clears active; the graphic fade below
            // still runs this frame before the method returns 3.
            if (input.Back() == input.push || input.Pause() == input.push)
            {
                font.EraseStrings(1, -1, AppearEffect.StretchVertical, 0f);
                Sound.Play("menuselect");

                active = false;
            }
            else
            {
                // The targets are rebuilt from scratch every frame, so any slot not set below
                // fades out.
                weapongraphictarget = new int[] { -1, -1, -1, -1, -1 };
                // On the header row the centre slot shows the selected main weapon; for the
                // doubles view that is -1, which leaves it empty.
                if (cursory == -1 && mainweapon >= -1)
                    weapongraphictarget[2] = mainweapon;
                if (cursory >= 0 && mainweapon >= -1)
                {
                    bool commonNamesGive = false;
                    // commonNamesGive is false here, so only Debug mode equips the combination
                    // under the cursor: cursorx goes to slot 0, cursory to slot 1 and mainweapon
                    // to slot 2, with a repeated weapon replaced by -1, and all three slots are
                    // refilled to Main.maxammo.
                    if (input.Drop() == input.push)
                    {
                        if (Main.gamemode == Main.GameMode.Debug || commonNamesGive)
                        {
                            Main.player.SetPlayerWeapon(0, cursorx, 0);
                            if (cursorx != cursory)
                                Main.player.SetPlayerWeapon(1, cursory, 0);
                            else
                                Main.player.SetPlayerWeapon(1, -1, 0);
                            if (mainweapon != cursorx && mainweapon != cursory)
                                Main.player.SetPlayerWeapon(2, mainweapon, 0);
                            else
                                Main.player.SetPlayerWeapon(2, -1, 0);
                            for (int iAmmo = 0; iAmmo < 3; ++iAmmo)
                                Main.player.ammo[iAmmo] = Main.maxammo;
                            DrawText(font);
                            DrawTextStatic(font);
                        }
                    }
                    // In the doubles view mainweapon is -1, so this reads the pair table for
                    // cursorx and cursory.
                    int xw = GetUses(new[] { mainweapon, cursorx, cursory });
                    // A pair shows its two weapons in slots 1 and 3; a triple shows cursorx,
                    // mainweapon and cursory in slots 0, 2 and 4. GetComboName receives cursory
                    // first in both cases.
                    if (mainweapon == -1 && cursorx != cursory)
                    {
                        Main.descstring1 = Main.GetComboName(new int[] { cursory, cursorx }, isSavant);
                        weapongraphictarget[1] = cursory;
                        weapongraphictarget[3] = cursorx;
                    }
                    else if (cursorx != cursory && cursorx != mainweapon && cursory != mainweapon)
                    {
                        Main.descstring1 = Main.GetComboName(new int[] { cursory, cursorx, mainweapon }, isSavant);
                        weapongraphictarget[0] = cursorx;
                        weapongraphictarget[2] = mainweapon;
                        weapongraphictarget[4] = cursory;
                    }
                    else
                    {
                        // On the diagonal, or when the row or column is the main weapon itself, no
                        // combination exists: only the main weapon graphic is kept and xw is set
                        // to -1 so the stats line is blank.
                        weapongraphictarget[2] = mainweapon;
                        Main.descstring1 = "";
                        xw = -1;
                    }

                    if (xw >= 0)
                    {
                        // The kill count is read only for cells with a combination; the list order
                        // is irrelevant because GetKills sorts it.
                        int xk = GetKills(new[] { mainweapon, cursorx, cursory });
                        Main.descstring2 = font.Format(xw.ToString()) + " shot" + Font.PluralString(xw) + " fired, " + font.Format(xk.ToString()) + " kill" + Font.PluralString(xk);
                    }
                    else
                        Main.descstring2 = " ";
                }
                else if (cursory >= 0)
                {
                    // In Debug mode row 0 of the solo column clears the current weapon slot and
                    // empties its ammo; every other cell equips cursory + cursorx * 9, so the
                    // basic column gives the row id and, for example, row 2 of the solo column
                    // gives id 11.
                    if (input.Drop() == input.push && Main.gamemode == Main.GameMode.Debug)
                    {
                        if (cursorx == 1 && cursory == 0)
                        {
                            Main.player.SetPlayerWeapon(Main.player.currentweapon, -1, 0);
                            Main.player.ammo[Main.player.currentweapon] = 0;
                        }
                        else
                        {
                            Main.player.SetPlayerWeapon(Main.player.currentweapon, cursory + cursorx * 9, 0);
                            Main.player.ammo[Main.player.currentweapon] = Main.maxammo;
                        }
                        DrawText(font);
                        DrawTextStaticSingles(font);
                    }


                    if (cursorx == 0)
                    {
                        var xw = GetUses(new[] { cursory });
                        var xk = GetKills(new[] { cursory });
                        // WeaponNames is indexed one past the weapon id, the same offset the label
                        // drawing uses.
                        Main.descstring1 = Main.WeaponNames[cursory + 1];
                        weapongraphictarget[2] = cursory;
                        Main.descstring2 = font.Format(xw.ToString()) + " shot" + Font.PluralString(xw) + " fired, " + font.Format(xk.ToString()) + " kill" + Font.PluralString(xk);
                    }
                    else
                    {
                        // A solo group's shots and kills are sums over all its ids; until it has a
                        // shot its name shows as ???.
                        var weapons = GetSoloWeaponIDs(cursory);
                        int uses = 0, kills = 0;
                        for (int i = 0; i < weapons.Length; i++)
                        {
                            uses += GetUses(new[] { weapons[i] });
                            kills += GetKills(new[] { weapons[i] });
                        }
                        Main.descstring1 = GetSoloWeaponNamesLong(cursory);
                        if (uses == 0)
                            Main.descstring1 = "???";
                        int[] change = GetSoloWeaponSymbols(cursory);
                        // Slot layout by symbol count: one goes to the centre, two to slots 1 and
                        // 3, three to the centre with the others in slots 0 and 4, and four to
                        // slots 0, 1, 3 and 4 around an empty centre, which Draw detects and
                        // spreads out. Nothing is shown before the first shot.
                        if (uses > 0)
                        {
                            if (change.Length == 1 || change.Length == 3)
                                weapongraphictarget[2] = change[0];
                            if (change.Length == 2)
                            {
                                weapongraphictarget[1] = change[0];
                                weapongraphictarget[3] = change[1];
                            }
                            if (change.Length == 3)
                            {
                                weapongraphictarget[0] = change[1];
                                weapongraphictarget[4] = change[2];
                            }
                            if (change.Length == 4)
                            {
                                weapongraphictarget[0] = change[0];
                                weapongraphictarget[1] = change[1];
                                weapongraphictarget[3] = change[2];
                                weapongraphictarget[4] = change[3];
                            }
                        }
                        Main.descstring2 = font.Format(uses.ToString()) + " shot" + Font.PluralString(uses) + " fired, " + font.Format(kills.ToString()) + " kill" + Font.PluralString(kills);


                    }
                }
                else
                {
                    // On the header row the description names the current view and the stats line
                    // prompts the player to move down.
                    if (mainweapon == -1)
                        Main.descstring1 = "Double weapons (Left or right to change)";
                    else if (mainweapon == -2)
                        Main.descstring1 = "Single weapons (Left or right to change)";
                    else
                        Main.descstring1 = "Main weapon: " + Main.WeaponNames[mainweapon + 1] + " (Left or right to change)";
                    Main.descstring2 = "Press down to view details.";
                }


            }

            // A slot fades in while its drawn graphic already matches a real target: +0.2 per
            // frame while alpha is below zero, then +0.1. Otherwise it fades out by 0.2 per frame
            // and takes the new target once alpha reaches zero. Example: a slot at 1 whose target
            // changes drops to zero in about five frames, swaps, then needs about ten frames to
            // reach 1. An empty slot sinks to -1, so a graphic placed there stays below zero for
            // about five frames first.
            for (int i = 0; i < 5; i++)
            {
                if (weapongraphic[i] == weapongraphictarget[i] && weapongraphictarget[i] >= 0)
                {
                    if (weaponalpha[i] < 0f)
                        weaponalpha[i] += 0.2f;
                    else
                        weaponalpha[i] += 0.1f;
                }
                else
                {
                    weaponalpha[i] -= 0.2f;
                    if (weaponalpha[i] <= 0f)
                        weapongraphic[i] = weapongraphictarget[i];
                }
                weaponalpha[i] = Microsoft.Xna.Framework.MathHelper.Clamp(weaponalpha[i], -1f, 1f);
            }

            if (!active)
                return 3;
            else
                return 0;
        }

        /// <summary>
        /// Draws the grid views' row labels and column initials on string layer 1, id 0; weapons
        /// the player currently holds are yellow.
        /// </summary>
        public void DrawTextStatic(Font font)
        {
            font.EraseStrings(1, 0, AppearEffect.StretchVertical, 0f);
            {
                Microsoft.Xna.Framework.Graphics.Color col;
                for (int i = 0; i < Main.numweapons; ++i)
                {
                    if (Main.player.weapon.Contains(i))
                        col = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                    else
                        col = Microsoft.Xna.Framework.Graphics.Color.White;

                    var size = 22;
                    var text = Main.WeaponNames[i + 1];
                    // Long names lose one point of font size at a time until they fit in 55
                    // pixels; the column header is only the first character of the name, centred
                    // over its column at x 85 + 32 per column.
                    while (Font.GetStringWidth(text, size) > 55)
                        size--;
                    font.DrawString(1, 0, text, new Microsoft.Xna.Framework.Vector2(10f, 66f + i * 20), col, size, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
                    font.DrawStringCenter(1, 0, Main.WeaponNames[i + 1][0].ToString(), new Microsoft.Xna.Framework.Vector2(85f + i * 32, 41f), col, 22, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
                }
            }
        }
        /// <summary>
        /// Draws the single view's labels: basic weapons at x 10 and solo groups at x 210, one row
        /// every 20 pixels from y 66.
        /// </summary>
        public void DrawTextStaticSingles(Font font)
        {
            font.EraseStrings(1, 0, AppearEffect.StretchVertical, 0f);
            for (int i = 0; i < Main.numweapons; ++i)
            {
                Microsoft.Xna.Framework.Graphics.Color col;
                if (Main.player.weapon.Contains(i))
                    col = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                else
                    col = Microsoft.Xna.Framework.Graphics.Color.White;
                font.DrawString(1, 0, Main.WeaponNames[i + 1], new Microsoft.Xna.Framework.Vector2(10f, 66f + i * 20), col, 22, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
            }
            for (int i = 0; i < 10; ++i)
            {
                var weapons = GetSoloWeaponIDs(i);
                int uses = 0, kills = 0;
                for (int j = 0; j < weapons.Length; j++)
                {
                    uses += GetUses(new[] { weapons[j] });
                    kills += GetKills(new[] { weapons[j] });
                }
                Microsoft.Xna.Framework.Graphics.Color col = Microsoft.Xna.Framework.Graphics.Color.White;
                // Solo groups with no shots and no kills show ??? instead of a name, except group
                // 0, which is always named.
                if (uses > 0 || kills > 0 || i == 0)
                {
                    var size = 22;
                    var text = GetSoloWeaponNames(i);
                    while (Font.GetStringWidth(text, size) > 72)
                        size--;
                    font.DrawString(1, 0, text, new Microsoft.Xna.Framework.Vector2(210f, 66f + i * 20), col, size, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
                }
                else
                    font.DrawString(1, 0, "???", new Microsoft.Xna.Framework.Vector2(210f, 66f + i * 20), col, 22, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
            }
            font.DrawString(1, 0, " - Solo Weapons -", new Microsoft.Xna.Framework.Vector2(210, 43), Microsoft.Xna.Framework.Graphics.Color.White, 22, 22, AppearEffect.StretchVertical, 0, FontEffect.Outline);
        }
        /// <summary>
        /// Shows totalweaponsused as a truncated percentage of weaponstotal and as a fraction.
        /// Example: 10 of 24 gives 41.67, shown as 41%.
        /// </summary>
        public void DrawPercentage(Font font)
        {
            font.DrawStringCenter(1, 4, ((int)Math.Truncate((totalweaponsused * 100f / weaponstotal))).ToString() + "%", new Microsoft.Xna.Framework.Vector2(40f, 38f), Microsoft.Xna.Framework.Graphics.Color.White, 32, 32, AppearEffect.StretchVertical, 0f, FontEffect.Highlight);
            font.DrawStringCenter(1, 4, totalweaponsused + "/" + weaponstotal, new Microsoft.Xna.Framework.Vector2(40f, 16f), Microsoft.Xna.Framework.Graphics.Color.White, 18, 18, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
        }

        /// <summary>
        /// Redraws the numbers on layer 1, id 1, for the current view and viewkills mode; Update
        /// calls it when mainweapon or viewkills changes and after a Debug equip.
        /// </summary>
        public void DrawText(Font font)
        {
            font.EraseStrings(1, 1, AppearEffect.StretchHorizontal, 0f);
            Microsoft.Xna.Framework.Graphics.Color col;
            // In a grid view column i and row j sit at x 85 + 32i and y 66 + 20j. Because lookups
            // sort their ids, cell (i, j) always equals cell (j, i). The diagonal and the main
            // weapon's own row and column have no combination and show a dash.
            if (mainweapon >= -1)
            {
                var cl = new System.Collections.Generic.List<Microsoft.Xna.Framework.Graphics.Color>();
                cl.Add(new Microsoft.Xna.Framework.Graphics.Color(128, 255, 128));
                for (int i = 0; i < Main.numweapons; ++i)
                {
                    for (int j = 0; j < Main.numweapons; ++j)
                    {
                        if (i != j && i != mainweapon && j != mainweapon)
                        {
                            int t;
                            if (viewkills)
                                t = GetKills(new int[] { i, j, mainweapon });
                            else
                                t = GetUses(new int[] { i, j, mainweapon });
                            // Yellow marks the combination the player is holding: for doubles both
                            // weapons held with at least one of the three slots empty, for triples
                            // all three held.
                            if (mainweapon == -1 && Main.player.weapon.Contains(i) && Main.player.weapon.Contains(j) && (Main.player.weapon[0] == -1 || Main.player.weapon[1] == -1 || Main.player.weapon[2] == -1))
                            {
                                col = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 0);
                            }
                            else if (mainweapon != -1 && Main.player.weapon.Contains(i) && Main.player.weapon.Contains(j) && Main.player.weapon.Contains(mainweapon))
                            {
                                col = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 0);
                            }
                            else if (t == 0)
                                col = new Microsoft.Xna.Framework.Graphics.Color(100, 100, 100);
                            else if (t >= 1000)
                                col = new Microsoft.Xna.Framework.Graphics.Color(100, 255, 100);
                            else
                                col = Microsoft.Xna.Framework.Graphics.Color.White;
                            font.EnableColorSwitch(cl);
                            // From 100000 a count prints as Lots at a slightly smaller size; from
                            // 1000 it prints in whole thousands rounded down, so 2599 becomes 2K.
                            // Counts of 1000 and above are tinted green, zero is grey and drawn
                            // without highlight.
                            if (t >= 100000)
                                font.DrawStringCenter(1, 1, "Lots", new Microsoft.Xna.Framework.Vector2(85f + i * 32, 66f + j * 20), col, 20, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
                            else if (t >= 1000)
                                font.DrawStringCenter(1, 1, (t / 1000) + "K", new Microsoft.Xna.Framework.Vector2(85f + i * 32, 66f + j * 20), col, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
                            else
                                font.DrawStringCenter(1, 1, t.ToString(), new Microsoft.Xna.Framework.Vector2(85f + i * 32, 66f + j * 20), col, 22, 22, AppearEffect.StretchHorizontal, 0f, t <= 0 ? FontEffect.None : FontEffect.Highlight);
                        }
                        else
                            font.DrawStringCenter(1, 1, "-", new Microsoft.Xna.Framework.Vector2(85f + i * 32, 66f + j * 20), Microsoft.Xna.Framework.Graphics.Color.Gray, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.None);
                    }
                }
                // The title is yellow only when the player holds the main weapon of a triple view.
                if (mainweapon == -1 || !Main.player.weapon.Contains(mainweapon))
                    col = Microsoft.Xna.Framework.Graphics.Color.White;
                else
                    col = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                if (mainweapon >= 0)
                    font.DrawStringCenter(1, 1, "Triple Weapons: " + Main.WeaponNames[mainweapon + 1], new Microsoft.Xna.Framework.Vector2(200f, 19f), col, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
                else
                    font.DrawStringCenter(1, 1, "Double Weapons", new Microsoft.Xna.Framework.Vector2(200f, 19f), col, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
            }
            else
            {
                // Single view: basic counts beside the names at x 90, and for each solo group the
                // summed count of its ids at x 290.
                int t;
                for (int i = 0; i < Main.numweapons; ++i)
                {
                    if (viewkills)
                        t = GetKills(new int[] { i });
                    else
                        t = GetUses(new int[] { i });
                    font.DrawString(1, 1, font.Format(t.ToString()), new Microsoft.Xna.Framework.Vector2(90f, 66f + i * 20), Microsoft.Xna.Framework.Graphics.Color.White, 22, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
                }
                for (int i = 0; i < 10; ++i)
                {
                    var weapons = GetSoloWeaponIDs(i);
                    int uses = 0, kills = 0;
                    for (int j = 0; j < weapons.Length; j++)
                    {
                        uses += GetUses(new[] { weapons[j] });
                        kills += GetKills(new[] { weapons[j] });
                    }
                    if (viewkills)
                        t = kills;
                    else
                        t = uses;
                    font.DrawString(1, 1, font.Format(t.ToString()), new Microsoft.Xna.Framework.Vector2(290f, 66f + i * 20), Microsoft.Xna.Framework.Graphics.Color.White, 22, 22, AppearEffect.StretchVertical, 0f, FontEffect.Outline);
                }
                font.DrawStringCenter(1, 1, "Basic Weapons", new Microsoft.Xna.Framework.Vector2(200f, 19f), Microsoft.Xna.Framework.Graphics.Color.White, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
            }
            // The mode label is drawn in every view, so the player can see which counter the
            // numbers show.
            font.DrawStringRight(1, 1, viewkills ? "(Kills)" : "(Shots)", new Microsoft.Xna.Framework.Vector2(380f, 19f), Microsoft.Xna.Framework.Graphics.Color.White, 22, 22, AppearEffect.StretchHorizontal, 0f, FontEffect.Outline);
        }

        /// <summary>
        /// Draws the five weapon graphics and the cursor highlights from the state Update leaves
        /// behind; it needs Init to have allocated the slot arrays.
        /// </summary>
        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.GraphicsDeviceManager graphics, Microsoft.Xna.Framework.Graphics.Texture2D whitepixel, Microsoft.Xna.Framework.Graphics.Texture2D items, Font font)
        {
            for (int i = 0; i < 5; i++)
            {
                for (int i2 = 0; i2 < 2; i2++)
                {
                    // While a slot fades in, fade is 1 - alpha, so a second copy drawn larger and
                    // fainter shrinks toward the normal scale of 0.65 and vanishes as alpha
                    // reaches 1. Example: alpha 0.5 gives fade 0.5, scale 0.975 and opacity 0.2
                    // for that copy. While fading out fade is 0 and the copy is invisible.
                    float fade = 0f;
                    if (weapongraphic[i] == weapongraphictarget[i])
                        fade = 1f - weaponalpha[i];

                    // Slots normally sit 64 pixels apart around x 200: 72, 136, 200, 264 and 328.
                    float xx = 200f + (i - 2) * 64;

                    // When the four outer slots are all filled they spread out: i - 2 is pulled
                    // half a step toward zero and scaled by 100, giving x 50, 150 (plus 16), 200,
                    // 250 and 350.
                    bool centre = weapongraphic[0] >= 0 && weapongraphic[1] >= 0 && weapongraphic[3] >= 0 && weapongraphic[4] >= 0;
                    if (centre)
                    {
                        xx = i - 2;
                        xx -= Math.Sign(xx) / 2f;
                        xx = 200f + (xx * 100f);
                        if (i == 1)
                            xx += 16f;
                    }

                    // The sprite sheet holds 256-pixel cells, eight per row, so cell n is at
                    // column n % 8 and row n / 8; cell 35, for example, starts at (768, 1024). The
                    // origin at 128, 128 centres each sprite on its slot.
                    spriteBatch.Draw(items, new Microsoft.Xna.Framework.Vector2(xx, 150f) + PauseMenu.menuscroll,
                        new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(weapongraphic[i] % 8 * 256,
                        weapongraphic[i] / 8 * 256, 256, 256)), new Microsoft.Xna.Framework.Graphics.Color(Microsoft.Xna.Framework.Graphics.Color.White,
                        weaponalpha[i] * 0.8f * fade), 0f, new Microsoft.Xna.Framework.Vector2(128f, 128f), 0.65f * (2f - fade),
                        Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                    spriteBatch.Draw(items, new Microsoft.Xna.Framework.Vector2(xx, 150f) + PauseMenu.menuscroll,
                        new Microsoft.Xna.Framework.Rectangle?(new Microsoft.Xna.Framework.Rectangle(weapongraphic[i] % 8 * 256,
                        weapongraphic[i] / 8 * 256, 256, 256)), new Microsoft.Xna.Framework.Graphics.Color(Microsoft.Xna.Framework.Graphics.Color.White,
                        weaponalpha[i] * 0.8f), 0f, new Microsoft.Xna.Framework.Vector2(128f, 128f), 0.65f,
                        Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
                }
            }

            // fade2 is 0 on the header row, where cursoryf settles near -2.35, and 1 on any grid
            // row, easing between as cursoryf moves. On grid rows it widens the row bar 100 pixels
            // to the left so it also covers the row label.
            float fade2 = Microsoft.Xna.Framework.MathHelper.Clamp(cursoryf + 1f, 0f, 1f);
            int speedup = (int)(100f * fade2);
            int a = Main.numweapons * 32 + speedup;
            int a2 = 85 - speedup + (int)PauseMenu.menuscroll.X;
            // Rows are 20 pixels apart, matching the text rows drawn by the Draw* methods.
            int b = 55 + (int)Math.Round(cursoryf * 20f) + 1 + (int)PauseMenu.menuscroll.Y;
            // In the single view the bar is narrowed by 230 pixels and slides 200 pixels right for
            // the solo column, since cursorxf runs from 0 to 1 there.
            if (mainweapon == -2)
            {
                a -= (int)(230 * fade2);
                a2 += (int)Math.Round(cursorxf * 200f * fade2);
            }
            // A translucent blue fill with a one-pixel white outline on all four sides.
            spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(a2, b, a, 18), new Microsoft.Xna.Framework.Graphics.Color(0, 0, 255, 128));
            spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(a2, b, a, 1), Microsoft.Xna.Framework.Graphics.Color.White);
            spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(a2, b + 18, a, 1), Microsoft.Xna.Framework.Graphics.Color.White);
            spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(a2, b, 1, 18), Microsoft.Xna.Framework.Graphics.Color.White);
            spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(a2 + a, b, 1, 18), Microsoft.Xna.Framework.Graphics.Color.White);

            // Grid views also get a 32-pixel column strip 300 pixels tall, centred on x 85 + 32 ×
            // cursorxf, with a brighter cell where it crosses the row bar; all of it fades with
            // fade2, so it disappears on the header row.
            if (mainweapon >= -1 && fade2 > 0f)
            {
                int xx = 300;
                int b2 = 85 + (int)Math.Round(cursorxf * 32f) - 16 + (int)PauseMenu.menuscroll.X;
                int b3 = 30 + (int)PauseMenu.menuscroll.Y;
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2, b3, 32, xx), new Microsoft.Xna.Framework.Graphics.Color(0, 0, 255, 0.5f * fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2 - 1, b3, 1, xx), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2 + 32, b3, 1, xx), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2, b3, 32, 1), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2, b, 32, 18), new Microsoft.Xna.Framework.Graphics.Color(0f, 0.5f, 1f, fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2, b, 32, 1), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, fade2));
                spriteBatch.Draw(whitepixel, new Microsoft.Xna.Framework.Rectangle(b2, b + 18, 32, 1), new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, fade2));
            }
        }
    }
}
