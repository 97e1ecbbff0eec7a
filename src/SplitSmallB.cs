using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// A splinter of a Split shot: a small purple flame that flies where its creator sends it,
		/// slows down, and goes out after 30 frames or on the first enemy or terrain it touches.
		/// The creator sets position, angle and speed, and may set damage, shotid and the
		/// original shot types; it takes nothing from the player's hand or aim, and flies at once.
		/// </summary>
		public class SplitSmallB : PlayerShot
		{
			/// <summary>
			/// The flame drawn at the splinter; shots that carry lightning move it to the gold row.
			/// </summary>
			public ParticleSp fire;

			public SplitSmallB()
			{
				framesuntilshot = -1;
				originalshottypes = new int[] { 3 };
				fire = new ParticleSp(ParticleSpType.Fire);
				fire.SetFireColor(ParticleSp.FireColor.Purple);
				fire.position = position;
				Init();
			}

			public override void Init()
			{
				damage = 4;
				radius = 6;
				timer = 30;
				graphic = Rectangle.Empty;
				graphic2 = Rectangle.Empty;
				scale = Vector2.One;
				scale2 = Vector2.One;
				color = Color.White;
				fire.scale = Vector2.One * 0.5f;
			}

			public override void Update()
			{
				speed *= 0.95f;
				base.Update();
				fire.position = position;
				fire.angle = AngleTo(Vector2.Zero, speed);
				fire.scale = Vector2.One * 0.5f * Math.Max(timer / 30f, 0.3f);
			}

			public override void Delete()
			{
				fire.fade = true;
			}
		}
	}
}
