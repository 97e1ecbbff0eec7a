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
		/// Weapon ids of the weapons that the item code names. 0-9 are the basic weapons, 10 and up
		/// the metal ones (SizzleShot is the first), 18 is the astral Beam.
		/// </summary>
		public enum WType : byte
		{
			SizzleShot = 10,
			Megaklobberin100000000 = 11,
			Swarm = 12,
			Triple = 13,
			Tri20 = 14,
			Lightride = 16,
			Beam = 18,
			Hellfire = 19,
			Shadow = 20,
			Exchikkalibur = 22,
			MetalHarvester = 23,
			Superbombinette = 24,
			MetalPentacle = 25,
			Shockmaster = 26,
			Driller = 27,
			Grasshopper = 28
		}

		/// <summary>
		/// Weapon modifiers (weaponmod / item subtype) that the item code names.
		/// </summary>
		public enum WMod : byte
		{
			Normal = 0,
			MagnetRed = 1,
			SizzleRedhotMin = 2
		}

		// Drop id that hard-mode variants swap with 104 (Shadow Metal) and 107: the Shadow weapon.
		const int brickwidth = (int)WType.Shadow;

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
