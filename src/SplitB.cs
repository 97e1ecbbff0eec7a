using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Boki's Split weapon (3): a shot that bursts into a ring of eight purple splinters
		/// (SplitSmallB) when it hits an enemy or terrain, or after 40 frames of flight.
		/// </summary>
		public class SplitB : PlayerShot
		{
			private int frame;
			private bool split;

			public override void SetShotDelay()
			{
				SetCooldown(15);
			}

			public override void Init()
			{
				originalshottypes = new int[] { 3 };
				base.Init();
				damage = 8;
				graphic = new Rectangle(128, 0, 32, 32);
				graphic2 = new Rectangle(128, 32, 32, 32);
				scale2 = Vector2.One * 0.5f;
				bluractive = true;
				speed = AngleToVector(angle) * 10;
				SetSpeedRelativeToPlayer(player);
				SplitShotEffect();
			}

			public override void Update()
			{
				AddSparklesBoki(position, new int[] { 3 }, new int[] { shottypemod }, 1, 1, false, player.direction, new bool[10], Color.Purple);
				angle += 0.3f * player.direction;
				base.Update();
				frame++;
				if (!delete && frame >= 40)
				{
					Collision(false);
				}
			}

			public override void Collision(bool isenemy)
			{
				if (split)
				{
					return;
				}
				split = true;
				delete = true;
				Split(8);
			}

			/// <summary>
			/// Spreads num splinters evenly around the shot from a random start angle, each bent a
			/// little toward the nearest enemy. They start 3.5 frames back along this shot's path,
			/// out of the surface it hit.
			/// </summary>
			private void Split(int num)
			{
				Scoring.IncreaseExplosions(1);
				PlaySplitSplitSound(1);
				float phase = MathHelper.ToRadians(rand.Next(0, 360));
				for (int j = 0; j < num; j++)
				{
					SplitSmallB smallShot = new SplitSmallB();
					smallShot.shottypemod = shottypemod;
					smallShot.Init();
					smallShot.position = position - speed * 3.5f;
					smallShot.UnderwaterCheck(false);
					smallShot.angle = MathHelper.ToRadians(j * 360 / num) + phase;
					smallShot.angle += HomingAngle(smallShot.position, smallShot.angle, MathHelper.ToRadians(180 / num), 150f, shotid);
					float splitSpeed = rand.Next(80, 120) / 10f;
					smallShot.speed = AngleToVector(smallShot.angle) * splitSpeed;
					smallShot.shotid = shotid;
					smallShot.originalshottypes = originalshottypes;
				}
				new Particle(position, Vector2.Zero, 3, 0f, 8f, new Color(75, 0, 150), Color.Black, rand.Next(-20, 21) / 10f, brickheight);
			}
		}
	}
}
