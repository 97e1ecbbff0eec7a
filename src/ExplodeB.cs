using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Boki's Explode weapon (2), the rocket: a slow missile that speeds up in flight and blows
		/// up on the first enemy or terrain it meets, hurting everything in the blast and breaking
		/// terrain. Modifier 1 (Nuclear) makes a bigger, brighter blast and modifier 2 (Chemical) a
		/// green one.
		/// </summary>
		public class ExplodeB : PlayerShot
		{
			private bool exploded;

			public override void SetShotDelay()
			{
				SetCooldown(25);
			}

			public override void Init()
			{
				originalshottypes = new int[] { 2 };
				base.Init();
				damage = 17;
				knockback = 2.5f;
				knockbackdirection = AngleToVector(angle);
				graphic = new Rectangle(96, 0, 32, 32);
				graphic2 = new Rectangle(96, 32, 32, 32);
				scale2 = Vector2.One * 0.5f;
				bluractive = true;
				speed = AngleToVector(angle) * 8;
				SetSpeedRelativeToPlayer(player);
				ExplodeShotEffect();
			}

			public override void Update()
			{
				AddSparklesBoki(position, new int[] { 2 }, new int[] { shottypemod }, 1, 1, false, player.direction, new bool[10], Color.White);
				// The rocket speeds up by 3% a frame, up to 16.
				if (speed.Length() < 16)
				{
					speed *= 1.03f;
				}
				base.Update();
			}

			public override void Collision(bool isenemy)
			{
				if (exploded)
				{
					return;
				}
				exploded = true;
				delete = true;

				int size = 70;
				Color color1 = Color.Red;
				Color color2 = Color.Yellow;
				Color color3 = Color.White;
				if (shottypemod == 1)
				{
					size = 110;
					color1 = Color.Yellow;
					color2 = Color.White;
				}
				else if (shottypemod == 2)
				{
					color1 = Color.Green;
					color2 = new Color(180, 255, 60);
				}
				// Steps back out of the wall so the blast is centred in the open.
				position -= speed / 2;
				RocketExplode(ExplosionSize(position, size), 25, color1, color2, color3, true, true);
				SunExplosion(position, size);
				DestroyTerrainCircle(position, ExplosionSize(position, size / 2), 5, 3);
				// The blast uses its own id, so an enemy hit directly is hit by the blast too.
				CollisionRadiusEnemy(position, ExplosionSize(position, size), damage, shotid + 1, originalshottypes, false, knockback, knockbackdirection);
			}
		}
	}
}
