using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Game
	{
		/// <summary>
		/// One colour per weapon, hues spread evenly round the wheel and shifted by hueoffset.
		/// </summary>
		static Color[] WeaponColorTable(int count, float hueoffset, float saturation)
		{
			Color[] colors = new Color[count];
			for (int i = 0; i < count; i++)
				colors[i] = HSV((float)i / count + hueoffset, saturation, 1f, 1f);
			return colors;
		}

		/// <summary>
		/// Names of the weapon combinations, each behind a three-character key of its weapon
		/// numbers in ascending order (a space for a pair). Pairs come before the triples that
		/// start with them, which is the order the combo-name lookup walks.
		/// </summary>
		static string[] BuildComboNames()
		{
			List<string> names = new List<string>();
			for (int a = 0; a < numweapons; a++)
			{
				for (int b = a + 1; b < numweapons; b++)
				{
					names.Add(a.ToString() + b.ToString() + " " + WeaponNames[a + 1] + " " + WeaponNames[b + 1]);
					for (int c = b + 1; c < numweapons; c++)
						names.Add(a.ToString() + b.ToString() + c.ToString() + WeaponNames[a + 1] + " " + WeaponNames[b + 1] + " " + WeaponNames[c + 1]);
				}
			}
			return names.ToArray();
		}
	}
}
