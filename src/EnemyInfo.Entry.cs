using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace kitty
{
    /// <summary>
    /// A class that manages information about each type of enemy that you can fight.
    /// </summary>
    partial class EnemyInfo
    {
        /// <summary>
        /// A list of each record this class handles.
        /// </summary>
        public class EnemyInfoEntry
        {
            /// <summary>
            /// The description of the targeted enemy.
            /// </summary>
            public string[] description;
            /// <summary>
            /// The type of the enemy, which maps to the sprite file that represents it.
            /// </summary>
            public int type;
            /// <summary>
            /// The subtype of the enemy.
            /// </summary>
            public int subtype;
            /// <summary>
            /// The "base" or most common subtype of the enemy.
            /// </summary>
            public int baseSubtype;
            /// <summary>
            /// Whether the enemy has not yet been viewed by the player.
            /// </summary>
            public bool isnew;
            /// <summary>
            /// The category that the enemy is in.
            /// </summary>
            public string category;
            /// <summary>
            /// The serial number of the enemy to display in the encyclopedia.
            /// </summary>
            public string serialnumber;
            /// <summary>
            /// The pronoun associated with the enemy itself or its type.
            /// </summary>
            public string pronoun;
            /// <summary>
            /// The position in the enemydatabase array where this enemy's information lives.
            /// </summary>
            public int sortorder;
            /// <summary>
            /// Whether the enemy has been visible in the player's encyclopedia before.
            /// </summary>
            public bool isSeen;
            /// <summary>
            /// A list of versions that this enemy can appear as.
            /// </summary>
            public List<int> versions;
            /// <summary>
            /// The name (its type) of the enemy in the encyclopedia.
            /// </summary>
            public string name;
            /// <summary>
            /// The name it uses that isn't reflected by its type.
            /// </summary>
            public string subname;
            public int kills;
            public int deaths;
            /// <summary>
            /// Whether this enemy is a boss- used by the version text.
            /// </summary>
            public bool isBoss;
            public string picture;
            public bool skip;

            //creates an entry for an enemy.
            public EnemyInfoEntry(bool AutoAddWeakestType, int Type, int Subtype, int BaseSubtype, string Name, string Subname, int Kills, int Deaths)
            {
                isSeen = true;
                type = Type;
                baseSubtype = BaseSubtype;
                subtype = Subtype;
                isnew = !EnemyInfo.IsEnemyViewed(type, subtype);
                name = Name;
                subname = Subname;
                kills = Kills;
                deaths = Deaths;
                if (name == "Exgal" && Kills > 0)
                    Main.achievements.Add("exgal", 1);
                // Stays 10000 when no row matches, which places unmatched enemies after every
                // database row.
                sortorder = 10000;
                for (int e = 0; e < EnemyInfo.enemydatabase.GetLength(0); e++)
                {
                    if (EnemyInfo.enemydatabase[e, 1] == name)
                    {
                        // A subtype of -1 matches the first row with this name whatever its
                        // subname.
                        if (subtype == -1 || EnemyInfo.enemydatabase[e, 2] == subname)
                        {
                            description = new string[] { EnemyInfo.enemydatabase[e, 4], EnemyInfo.enemydatabase[e, 5], EnemyInfo.enemydatabase[e, 6] };
                            // An empty middle column leaves a two-line description; otherwise the
                            // middle line is kept, and pronoun reads that same column.
                            if (description[1] == "")
                                description = new string[] { EnemyInfo.enemydatabase[e, 4], EnemyInfo.enemydatabase[e, 6] };
                            serialnumber = EnemyInfo.enemydatabase[e, 3];
                            pronoun = EnemyInfo.enemydatabase[e, 5];
                            // The first five characters of column 0 are read as one integer of
                            // version digits; Int32.Parse throws if they are not all digits.
                            int c = Int32.Parse(EnemyInfo.enemydatabase[e, 0].Substring(0, 5));
                            CalculateVersions(c, AutoAddWeakestType);
                            sortorder = e;
                            return;
                        }
                    }
                }
                // Reached only when no row matched; versions then stays null and pronoun unset.
                serialnumber = "";
                description = new string[] { "This is the enemy's description.", "", "" };
            }

            public EnemyInfoEntry(string name, string subtitle, string[] description, string picture)
            {
                // Entries made here have type -1, so GetName returns the given name instead of
                // looking up EnemyNames.
                isSeen = EnemyInfo.IsEncyclopediaUnlocked(name);
                isnew = !EnemyInfo.IsEncyclopediaViewed(name);
                this.name = name;
                serialnumber = subtitle;
                this.description = description;
                this.picture = picture;
                type = -1;
            }

            public EnemyInfoEntry(int number)
            {
                isSeen = false;
                // type and subtype are still 0 here, so this checks the viewed flag of type 0,
                // subtype 0.
                isnew = !EnemyInfo.IsEnemyViewed(type, subtype);
                sortorder = number;
                // Throws if number is outside the first dimension of enemydatabase.
                serialnumber = EnemyInfo.enemydatabase[number,3];
                description = new string[] { "", "", "" };
            }

            public void CalculateVersions(int compressedversions, bool autoAddWeakestType)
            {
                //add all enemies that use our number as their base
                versions = new List<int>();
                // Matches on baseSubtype, not subtype, so every subtype sharing a base gets the
                // same version list.
                for (int g = 0; g < enemyversions.Count(); g++)
                {
                    if (EnemyInfo.enemyversions[g].X == type &&
                        EnemyInfo.enemyversions[g].Y == baseSubtype)
                        versions.Add((int)EnemyInfo.enemyversions[g].Z);
                }
                //if there's no weakest type, add it
                if (!versions.Contains(0))
                {
                    if (autoAddWeakestType)
                        versions.Add(0);
                }
                versions.Sort();
                // Walks backwards so RemoveAt does not shift the indices still to be checked.
                for (int e = versions.Count() - 1; e >= 0; e--)
                {
                    int f = compressedversions;
                    // Version v is the digit at 10^(4-v) in the packed number, so v ranges 0 to 4;
                    // for 12021, version 0 reads 1, version 1 reads 2 (boss), version 2 reads 0
                    // (removed).
                    for (int g = 0; g < 4 - versions[e]; g++)
                        f = f / 10;
                    f = f % 10;
                    if (f == 2) //if it's a boss
                        isBoss = true;
                    if (f == 0) //if it doesn't exist, delete it
                        versions.RemoveAt(e);
                }
            }

            public string GetName()
            {
                if (!isSeen)
                    return "???";
                else
                {
                    // skip forces the stored name even for a typed enemy.
                    if (type >= 0 && !skip)
                    {
                        // An out-of-range type shows as "???" just like an unseen entry.
                        if (type >= 0 && type < Main.EnemyNames.Length)
                        {
                            string thename = Main.EnemyNames[type];
                            if (thename == "Arikan")
                                thename = thename + " (" + subname + " user)";
                            else if ((subtype != -1 && subname != "") || (thename == "Hixant"))
                                thename = thename + " - " + subname;
                            return thename;
                        }
                        else
                            return "???";
                    }
                    return name;
                }
            }

            public void IsViewed()
            {
                isnew = false;
                // Persists the flag that the first and third constructors read back through
                // IsEnemyViewed.
                EnemyInfo.SetEnemyViewed(type, subtype);
            }
        }

        enum EnemyInfoMenu
        {
            Type = 0,
            EnemyList = 1,
            MiscList = 2,
            Details = 3,
        }
    }
}
