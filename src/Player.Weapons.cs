using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Player
		{
			/// <summary>
			/// True while power-up num (an Items.Powerups id) has time left.
			/// </summary>
			public bool Powerup(int num)
			{
				return powerups[num] > 0;
			}

			/// <summary>
			/// Puts weapon newweapon with modifier newmod into slot; -1 empties the slot, and an empty
			/// slot keeps no ammo. Callers set the ammo themselves. A slot outside the weapon array
			/// changes nothing. The combo name is rebuilt from the weapons held in every case.
			/// </summary>
			public void SetPlayerWeapon(int slot, int newweapon, int newmod)
			{
				if (slot >= 0 && slot < weapon.Length)
				{
					weapon[slot] = newweapon;
					weaponmod[slot] = newmod;
					if (newweapon < 0)
					{
						ammo[slot] = 0;
					}
				}
				comboweaponname = GetComboName(weapon, this is Savant);
			}
		}
	}
}
