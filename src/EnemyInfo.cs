/*
 * Keeps static kill, death and viewed records for enemies and builds the database screen's entry
 * arrays from them. AddEnemyKill and AddEnemyDeath turn an enemy into a (type, subtype) key, then
 * add a count to enemykills or enemykilledby, which GetEnemyKills and GetEnemyDeaths read back.
 * Init resets the screen and calls PopulateList, which builds dataenemies from the kill list and
 * enemydatabase, and builds datamisc from the encyclopedia rows laid out in columns by
 * SortEncyclopedia. The percentage arrays are sized only after PopulateList, because their length
 * comes from those two arrays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
namespace kitty
{
	internal partial class EnemyInfo
	{
		static int frame = 0;
		static int enemytospawn = 0;
		static Vector2 playerpos;
		static int timesincespawn = 120;
		static EnemyInfoMenu currentmenu;
		static int cursor = 0;
		static float camera = 0f;
		static float cameray = 0f;
		public static EnemyInfoEntry[] dataenemies;
		public static EnemyInfoEntry[] datamisc;
		public static EnemyInfoEntry[] datacurrent;
		/// <summary>
		/// Init sizes this and percentagetargets to the longer of dataenemies and datamisc.
		/// </summary>
		static int[] percentages;
		static int[] percentagetargets;
		static float pictureopacity = 1f;
		static Texture2D picture;
		static int picturetype = 0;
		static bool exiting = false;
		static float playheightsmooth;
		static bool hiddentext;
		static InputDatabase inputdatabase = new InputDatabase(0);
		static bool rightAligned = false;
		static float matteheight;
		static float matteheighttarget;
		static float detailspagefloat = 0f;
		static float detailspagemovefactor
		{
			get { return 1f; }
		}
		/// <summary>
		/// Scans the decimal digits from the lowest up, so 120 contains 2 and 0. Zero or a negative
		/// number has no digits here, so it always gives false.
		/// </summary>
		public static bool DigitContains(int number, int digit)
		{
			while(number > 0)
			{
				if(number % 10 == digit)
					return true;
				number /= 10;
			}
			return false;
		}
		public static void AddEnemyKill(int type, int subtype, int numkills, int enemyversion)
		{
			// Nothing is recorded for type -1, when saving is not allowed, or while the database
			// screen itself is running.
			if(type == -1 || !Cheats.AllowSave())
				return;
			if(Main.inDatabase)
				return;
			// Type 0 subtypes fold into 0..2, so subtype 4 counts as 1.
			if(type == 0 && subtype >= 3)
				subtype = subtype % 3;
			if(type == 1 && subtype == -4) //Tides of Time defeated
			{
				type = 0;
				subtype = 1;
				if (enemyversion > 0)
				{
					enemyversion = 0;
				}
			}
			// Each (type, subtype, version) triple is stored once, and negative versions are not
			// stored.
			if (enemyversion >= 0)
			{
				bool a = false;
				for (int i = 0; i < enemyversions.Count(); i ++)
				{
					if (enemyversions[i].X == type && enemyversions[i].Y == subtype && enemyversions[i].Z == enemyversion)
					{
						a = true;
					}
				}
				if (!a)
				{
					enemyversions.Add(new Vector3(type, subtype, enemyversion));
				}
			}
			// A matching redirect row i replaces subtype with -i, and any later row is then
			// compared against that new subtype.
			for (int i = 0; i < enemydatabaseredirects.GetLength(0); i ++)
			{	
				if (type == enemydatabaseredirects[i,0] && subtype == enemydatabaseredirects[i,1] && DigitContains(enemydatabaseredirects[i,2], enemyversion))
				{
					subtype = -i;
				}
			}
			// List elements are Vector3 structs, so a count is updated by writing back a new
			// vector. For example (2, 1, 5) plus 3 kills becomes (2, 1, 8).
			for(int i = 0; i < enemykills.Count(); i++)
			{
				if(enemykills[i].X == type && enemykills[i].Y == subtype)
				{
					enemykills[i] = new Vector3(type, subtype, enemykills[i].Z + numkills);
					return;
				}
			}
			enemykills.Add(new Vector3(type, subtype, numkills));
		}
		public static int GetEnemyKills(int type, int subtype)
		{
			for(int i = 0; i < enemykills.Count(); i++)
			{
				if(enemykills[i].X == type && enemykills[i].Y == subtype)
				{
					return (int)enemykills[i].Z;
				}
			}
			return 0;
		}
		public static void AddEnemyDeath(int type, int subtype, int numkilledby, int enemyversion, string enemyname)
		{
			if(type == -1)
				return;
			if(Main.inDatabase)
				return;
			// Unlike AddEnemyKill, type 0 subtypes above 3 are dropped here, not folded.
			if(type == 0 && subtype > 3)
				return;
			if(type == 1 && subtype == -4) //Tides of Time defeated
			{
				type = 0;
				subtype = 1;
				enemyversion = 0;
			}
			for (int i = 0; i < enemydatabaseredirects.GetLength(0); i ++)
			{	
				if (type == enemydatabaseredirects[i,0] && subtype == enemydatabaseredirects[i,1] && DigitContains(enemydatabaseredirects[i,2], enemyversion))
				{
					subtype = -i;
				}
			}
			// The killer is stored on the player before the save check, so it is set even when
			// saving is not allowed.
			Main.player.killedby = enemyname;
			Main.player.killedbytype = type;
			Main.player.killedbysubtype = subtype;
			Main.player.kiledbyversion = enemyversion;
			if(!Cheats.AllowSave())
				return;
			for(int i = 0; i < enemykilledby.Count(); i++)
			{
				if(enemykilledby[i].X == type && enemykilledby[i].Y == subtype)
				{
					enemykilledby[i] = new Vector3(type, subtype, enemykilledby[i].Z + numkilledby);
					return;
				}
			}
			enemykilledby.Add(new Vector3(type, subtype, numkilledby));
		}
		public static int GetEnemyDeaths(int type, int subtype)
		{
			for(int i = 0; i < enemykilledby.Count(); i++)
			{
				if(enemykilledby[i].X == type && enemykilledby[i].Y == subtype)
				{
					return (int)enemykilledby[i].Z;
				}
			}
			return 0;
		}
		/// <summary>
		/// Adds the pair only when it is not already listed, so repeated views leave a single
		/// record.
		/// </summary>
		public static void SetEnemyViewed(int type, int subtype)
		{
			if(type == -1)
				return;
			if(type == 1 && subtype == -4) //Tides of Time defeated
			{
				type = 0;
				subtype = 1;
			}
			for(int i = 0; i < enemyviewed.Count(); i++)
			{
				if(enemyviewed[i].X == type && enemyviewed[i].Y == subtype)
				{
					return;
				}
			}
			enemyviewed.Add(new Vector2(type, subtype));
		}
		public static bool IsEnemyViewed(int type, int subtype)
		{
			for(int i = 0; i < enemyviewed.Count(); i++)
			{
				if(enemyviewed[i].X == type && enemyviewed[i].Y == subtype)
				{
					return true;
				}
			}
			return false;
		}
		public static bool IsEncyclopediaViewed(string name)
		{
			for(int i = 0; i < encyclopediaviewed.Count(); i ++)
			{
				if(encyclopediaviewed[i] == name)
				{
					return true;
				}
			}
			return false;
		}
		public static void Init(Font font, Input input, ContentManager content)
		{
			cursor = 0;
			Main.camera = 0;
			Main.cameray = 0;
			Main.camerazoom = 1f;
			Main.hardmode = false;
			frame = 0;
			timesincespawn = 120;
			inputdatabase = new InputDatabase(0);
			rightAligned = false;
			currentmenu = EnemyInfoMenu.Type;
			// This first player exists only while Update and ResizeLevel run, and the player
			// created below replaces it.
			Main.player = new Main.Boki();
			Main.player.SpawnPlayer(10f, false, input);
			PopulateList();
			// Depends on PopulateList having just filled both arrays.
			percentages = new int[Math.Max(dataenemies.Length, datamisc.Length)];
			percentagetargets = new int[Math.Max(dataenemies.Length, datamisc.Length)];
			exiting = false;
			matteheight = Main.screenheight;
			matteheighttarget = Main.screenheight;
			Update(font, input, content);
			ResizeLevel(300);
			Main.ChangeBackground("0");
			playheightsmooth = Main.playheight;
			Main.player = new Main.Boki();
			Main.player.SpawnPlayer(3f, true, input);
			Main.player.spawnanimationtime = 1f;
		}
		public static void PopulateList()
		{
			List<EnemyInfoEntry> entries = new List<EnemyInfoEntry>(enemydatabase.GetLength(0));
			for(int i = 0; i < enemykills.Count(); i++)
			{
				// The name column uses subtype mod 3, clamped at 0, so negative redirect subtypes
				// read column 0.
				EnemyInfoEntry entryold = new EnemyInfoEntry(true, (int)enemykills[i].X, (int)enemykills[i].Y, (int)enemykills[i].Y, Main.EnemyNames[(int)enemykills[i].X], Main.EnemyNames2[(int)enemykills[i].X, Math.Max((int)enemykills[i].Y % 3, 0)], GetEnemyKills((int)enemykills[i].X, (int)enemykills[i].Y), GetEnemyDeaths((int)enemykills[i].X, (int)enemykills[i].Y));
				// A kill record becomes an entry only when it has versions, its subtype is at
				// least -1, and no earlier entry shares its first description line.
				if (entryold.versions != null && entryold.versions.Count() > 0 && enemykills[i].Y >= -1)
				{
					bool a = false;
					foreach (EnemyInfoEntry entryold2 in entries)
					{
						if (entryold2.description[0] == entryold.description[0])
						{
							a = true;
						}
					}
					if (!a)
					{
						entries.Add(entryold);
					}
				}
				// For base subtypes whose names match a row j of enemydatabaseredirectstrings, an
				// extra entry is built under subtype -j, with the counts stored under that key.
				for (int j = 0; j < enemydatabaseredirectstrings.GetLength(0); j++)
				{
					if (enemykills[i].Y >= 0 && entryold.versions != null && enemydatabaseredirectstrings[j,0] == Main.EnemyNames[(int)enemykills[i].X] && enemydatabaseredirectstrings[j,1] == Main.EnemyNames2[(int)enemykills[i].X, (int)enemykills[i].Y % 3])
					{
						entryold = new EnemyInfoEntry(false, (int)enemykills[i].X, -j, (int)enemykills[i].Y, Main.EnemyNames[(int)enemykills[i].X], enemydatabaseredirectstrings[j,2], GetEnemyKills((int)enemykills[i].X, -j), GetEnemyDeaths((int)enemykills[i].X, -j));
						if (entryold.versions != null && entryold.versions.Count() > 0)
						{
							bool a = false;
							foreach (EnemyInfoEntry entryold2 in entries)
							{
								if (entryold2.description == entryold.description)
								{
									a = true;
								}
							}
							if (!a)
							{
								entries.Add(entryold);
							}
						}
					}
				}
			}
			// Every sortorder from 0 to the table length minus one gets a placeholder entry if no
			// kill record produced one.
			for(int i = 0; i < enemydatabase.GetLength(0); i ++)
			{
				if (entries.Count(p => p.sortorder == i) == 0)
					entries.Add(new EnemyInfoEntry(i));
			}
			// Entries whose sortorder is larger than the current entry count are dropped.
			int numtocut = entries.Count();
			for (int i = entries.Count() - 1; i >= 0; i --)
			{
				if (entries[i].sortorder > numtocut)
				{
					entries.RemoveAt(i);
				}
			}
			dataenemies = entries.ToArray();
			dataenemies = dataenemies.OrderBy(p => p.sortorder).ToArray();
			entries = new List<EnemyInfoEntry>();
			List<string[]> names2 = GetEncyclopedia();
			for(int i = 0; i < names2.Count(); i ++)
			{
				// The first three fields of each encyclopedia row feed the constructor, and the
				// rest become the text lines.
				string[] namef = new string[names2[i].Length - 3];
				for (int j = 0; j < (names2[i].Length - 3); j ++)
				{
					namef[j] = names2[i][j + 3];
				}
				EnemyInfoEntry entryold = new EnemyInfoEntry(names2[i][0], names2[i][1], namef, names2[i][2]);
				// The value the constructor put in serialnumber becomes the category, and
				// serialnumber is then cleared.
				entryold.category = entryold.serialnumber;
				entryold.serialnumber = "";
				entries.Add(entryold);
			}
			datamisc = SortEncyclopedia(entries).ToArray();
		}
		/// <summary>
		/// Pads the list with skip entries so that each category fills whole columns of
		/// numpercolumn slots. Row 0 of a column holds a header or a blank.
		/// </summary>
		static List<EnemyInfoEntry> SortEncyclopedia(List<EnemyInfoEntry> names2)
		{
			string currentcategory = "";
			int lastcategory = 0;
			for (int i = 0; i < names2.Count(); i ++)
			{
				// At the start of a category a header is inserted, and i steps past it to the real
				// item.
				if (names2[i].category != currentcategory)
				{
					EnemyInfoEntry entryold = new EnemyInfoEntry(0);
					entryold.skip = true;
					entryold.category = names2[i].category;
					entryold.name = "- " + names2[i].category + " -";
					entryold.serialnumber = "";
					entryold.isSeen = true;
					names2.Insert(i, entryold);
					i ++;
					lastcategory = 0;
				}
				else
				{
					lastcategory ++;
					// After numpercolumn - 1 items, a blank goes first in the next column. Setting
					// -1 makes the item that follows count as 0, so with numpercolumn 5 each
					// column holds a header or blank plus up to 4 entries.
					if (lastcategory == numpercolumn - 1)
					{
						EnemyInfoEntry entryold = new EnemyInfoEntry(0);
						entryold.skip = true;
						entryold.name = "";
						entryold.serialnumber = "";
						entryold.category = currentcategory;
						entryold.isSeen = true;
						names2.Insert(i, entryold);
						lastcategory = -1;
					}
				}
				currentcategory = names2[i].category;
			}
			currentcategory = "";
			for (int i = 0; i < names2.Count(); i ++)
			{
				if (names2[i].category != currentcategory)
				{
					// A category that does not start on a multiple of numpercolumn gets a blank
					// inserted before it, which pushes it toward the next column boundary.
					if (i % numpercolumn != 0)
					{
						EnemyInfoEntry entryold = new EnemyInfoEntry(0);
						entryold.skip = true;
						entryold.name = "";
						entryold.serialnumber = "";
						entryold.isSeen = true;
						names2.Insert(i, entryold);
					}
				}
				currentcategory = names2[i].category;
			}
			// Pads the end so that the total is a whole number of columns.
			while (names2.Count() % numpercolumn != 0) 
			{
				EnemyInfoEntry entryold = new EnemyInfoEntry(0);
				entryold.skip = true;
				entryold.name = "";
				entryold.serialnumber = "";
				entryold.isSeen = true;
				names2.Add(entryold);
			}
			// Adjacent columns of the same category are balanced by counting the non-skip entries
			// in slots 1 and up.
			for (int i = 0; i < names2.Count() - numpercolumn; i += numpercolumn)
			{
				if (names2[i].category == names2[i + numpercolumn].category)
				{
					bool repeat = true;
					while (repeat)
					{
						repeat = false;
						int current1 = 0;
						int current2 = 0;
						for (int j = 1; j < numpercolumn; j ++)
						{
							if (!names2[i + j].skip)
								current1 ++;
						}
						for (int j = 1; j < numpercolumn; j ++)
						{
							if (!names2[i + j + numpercolumn].skip)
								current2 ++;
						}
						// While the first column has at least two more entries than the second,
						// its last entry (at i + current1) moves to slot 1 of the next column. The
						// entry shifted past that column's end is removed, and the vacated slot is
						// blanked. For example, counts of 4 and 1 become 3 and 2, and the loop
						// stops.
						if (current2 + 1 < current1)
						{
							int teh1 = i + current1;
							int teh2 = i + numpercolumn + 1;
							names2.Insert(teh2, names2[teh1]);
							names2.RemoveAt(i + numpercolumn * 2);
							EnemyInfoEntry entryold = new EnemyInfoEntry(0);
							entryold.skip = true;
							entryold.name = "";
							entryold.serialnumber = "";
							entryold.isSeen = true;
							names2[teh1] = entryold;
							repeat = true;
						}
					}
				}
			}
			return names2;
		}
	}
}
