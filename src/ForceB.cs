using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Boki's Force weapon (0): a fast straight bolt, twice the base shot speed, that hits hard
		/// and knocks back. It leaves the Force spark trail in one of three colours.
		/// </summary>
		public class ForceB : PlayerShot
		{
			private Color trailcolor;

			public override void SetShotDelay()
			{
				SetCooldown(10);
			}

			public override void Init()
			{
				originalshottypes = new int[] { 0 };
				base.Init();
				damage = 10;
				knockback = 2;
				knockbackdirection = AngleToVector(angle);
				graphic = new Rectangle(0, rand.Next(0, 3) * 32, 64, 32);
				graphic2 = graphic;
				scale2 = Vector2.One * 0.5f;
				bluractive = true;
				speed = AngleToVector(angle) * 20;
				SetSpeedRelativeToPlayer(player);
				Color[] trailcolors = new Color[] { Color.MediumPurple, Color.LightGreen, Color.LightYellow };
				trailcolor = trailcolors[rand.Next(0, trailcolors.Length)];
				color = trailcolor;
				ForceShotEffect();
			}

			public override void Update()
			{
				AddSparklesBoki(position, new int[] { 0 }, new int[] { shottypemod }, 1, 1, false, player.direction, new bool[10], trailcolor);
				// The move is split in two halves with a terrain check between them, so the bolt
				// cannot pass through thin terrain. As in the shot loop, crystal tiles (32 and up)
				// are left to the loop's own check.
				speed /= 2;
				base.Update();
				if (!delete)
				{
					byte tiletype = TerrainCheckSpecific(position - new Vector2(camera, 0));
					if (tiletype > 0 && tiletype < 32)
					{
						Collision(false);
					}
				}
				if (!delete)
				{
					base.Update();
				}
				speed *= 2;
			}
		}
	}
}
