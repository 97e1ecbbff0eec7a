using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Boki's Wave weapon (4): a water wave that washes through terrain instead of stopping at
		/// it, running faster while it is inside terrain. Its animation and movement are in the
		/// Update beside this part.
		/// </summary>
		public partial class WaveB : PlayerShot
		{
			private int graphictimer;
			private bool colliding;

			public override void SetShotDelay()
			{
				SetCooldown(10);
			}

			public override void Init()
			{
				originalshottypes = new int[] { 4 };
				base.Init();
				damage = 6;
				radius = 12;
				graphic = new Rectangle(3 * 64, 0, 32, 32);
				graphic2 = graphic;
				graphictimer = rand.Next(0, 100);
				speed = AngleToVector(angle) * 10;
				SetSpeedRelativeToPlayer(player);
				WaveShotEffect();
			}
		}
	}
}
