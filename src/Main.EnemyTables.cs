using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		// Enemy tables indexed [type, subtype], three subtypes per type. SpawnAuto knows enemy
		// types 0 to 65, one for each of EnemyNames.
		const int numenemytabletypes = 66;

		/// <summary>
		/// Every type/subtype pair of the enemy types, in type order: the list the editor and
		/// the debug spawner step through. types selects the type column, otherwise the subtype.
		/// </summary>
		static int[] BuildEnemyList(bool types)
		{
			int[] list = new int[numenemytabletypes * 3];
			for (int i = 0; i < list.Length; i++)
				list[i] = types ? i / 3 : i % 3;
			return list;
		}

		/// <summary>
		/// kind 1: threat of one enemy, 2: spawn weight (rarity), 3: first wave it may appear in,
		/// 4: largest group spawned at once, 5: base score. Higher subtypes are stronger and come
		/// later.
		/// </summary>
		static int[,] BuildEnemyTable(int kind)
		{
			int[,] table = new int[numenemytabletypes, 3];
			for (int t = 0; t < numenemytabletypes; t++)
			{
				for (int s = 0; s < 3; s++)
				{
					if (kind == 1)
						table[t, s] = 1 + s;
					else if (kind == 3)
						table[t, s] = 1 + s * 10;
					else if (kind == 4)
						table[t, s] = 3 - s;
					else if (kind == 5)
						table[t, s] = 20 * (s + 1);
				}
			}
			if (kind == 2)
			{
				// Endless mode spawns from the same pool of type/subtype pairs that the Dayelo
				// transform draws from; a pair listed twice there is twice as likely here.
				int[,] spawnpool = new int[,]
				{
					{ 1, 0 }, { 16, 0 }, { 16, 1 }, { 16, 2 }, { 1, 2 }, { 2, 0 }, { 2, 1 }, { 3, 0 }, { 3, 1 }, { 3, 2 },
					{ 4, 0 }, { 4, 1 }, { 5, 0 }, { 5, 1 }, { 6, 0 }, { 9, 0 }, { 9, 1 }, { 10, 0 }, { 10, 1 }, { 13, 0 },
					{ 13, 1 }, { 14, 0 }, { 15, 0 }, { 17, 0 }, { 17, 1 }, { 18, 0 }, { 20, 0 }, { 20, 1 }, { 20, 2 }, { 21, 0 },
					{ 22, 0 }, { 27, 0 }
				};
				for (int i = 0; i < spawnpool.GetLength(0); i++)
					table[spawnpool[i, 0], spawnpool[i, 1]]++;
			}
			return table;
		}
	}
}
