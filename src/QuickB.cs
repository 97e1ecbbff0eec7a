using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Boki's Quick weapon (1): small weak pellets with a short cooldown, fired again while the
		/// button is held. Each pellet scatters a little off the aim and flies at a random speed
		/// just under the base shot speed.
		/// </summary>
		public class QuickB : PlayerShot
		{
			public override void SetShotDelay()
			{
				SetCooldown(4);
			}

			public override void Init()
			{
				originalshottypes = new int[] { 1 };
				base.Init();
				damage = 4;
				knockback = 0.5f;
				angle += rand.Next(-5, 6) / 50f;
				knockbackdirection = AngleToVector(angle);
				graphic = new Rectangle(64, 0, 32, 32);
				graphic2 = new Rectangle(64, 32, 32, 32);
				scale2 = Vector2.One * 0.5f;
				bluractive = true;
				speed = AngleToVector(angle) * (10 + rand.Next(-40, 0) / 10f);
				SetSpeedRelativeToPlayer(player);
				if (rand.Next(0, 3) == 0)
				{
					color = new Color(255, 180, 255);
				}
				else if (rand.Next(0, 2) == 0)
				{
					color = new Color(180, 255, 180);
				}
				else
				{
					color = new Color(255, 255, 180);
				}
				QuickShotEffect();
			}
		}
	}
}
