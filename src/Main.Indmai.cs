/*
 * Renders an Indmai enemy in three settings: normal play, the level editor, and an additive aura
 * pass. Every sprite comes from sheet texture[31]. Type 1 adds rotating arm sprites around the
 * body. The body frame is picked from animframe and enemytype, and an eye overlay is tinted and
 * made visible by shadowmetal. Type 0 instead gets a 12-sided red outline, drawn still in the
 * editor and as growing rings by DrawSpecial.
 */
using System;
namespace kitty
{
	public partial class Main
	{
		public partial class Indmai : Enemy
		{
			public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Font font)
			{
				// Arms are spread evenly round the circle and spin with animframe. With 4 arms,
				// rotdir 1 and animframe 16, arm 0 sits at 0 + 90 - 90 = 0 degrees and arm 1 at
				// 90.
				if (enemytype == 1)
					for (int i = 0; i < numlightningarms; i++)
						DrawBasic(spriteBatch, texture[31], RoundVector(position), new Microsoft.Xna.Framework.Rectangle(896, 384, 64, 64), Microsoft.Xna.Framework.MathHelper.ToRadians(i * 360f / (float)(numlightningarms) + rotdir * animframe * 90f / 16 - 90f), Microsoft.Xna.Framework.Vector2.One, GetDefaultColor());
				// The frame column cycles through 16 cells of 64 pixels, and the row is 7 +
				// enemytype, so each type has its own strip.
				DrawBasic(spriteBatch, texture[31], RoundVector(position), new Microsoft.Xna.Framework.Rectangle((int)(animframe % 16) * 64, 64 * (7 + enemytype), 64, 64), 0, Microsoft.Xna.Framework.Vector2.One, GetDefaultColor());
				// The eye is shifted 4 pixels along lookingdir and squashed to 20% height for the
				// second half of each blinktimer unit. Its blue channel pulses with frame, and its
				// alpha is 1 with shadowmetal and 0 otherwise.
				DrawBasic(spriteBatch, texture[31], RoundVector(position + lookingdir * 4), new Microsoft.Xna.Framework.Rectangle(832, 384, 64, 64), 0, new Microsoft.Xna.Framework.Vector2(1f, blinktimer % 1f < 0.5f ? 1f : 0.2f), new Microsoft.Xna.Framework.Graphics.Color(1f, 0, 0.5f + (float)Math.Sin(frame / 15f) * 0.5f, shadowmetal ? 1 : 0));
			}

			public override void DrawInEditor(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Vector2 position, float size, Microsoft.Xna.Framework.Graphics.Effect effect)
			{
				// Resetting animframe freezes the body frame and the base arm angle at their first
				// pose for the editor preview.
				animframe = 0;
				if (enemytype == 1)
					for (int i = 0; i < numlightningarms; i++)
					{
						float speed;
						// Under water or in rain the preview arms turn at 10/15 instead of 1/4.
						if ((Main.IsUnderWater(position)) || Main.IsWeather(WeatherEffect.Rain))
							speed = (10f / 15f);
						else
							speed = (1f / 4f);
						float angle = Microsoft.Xna.Framework.MathHelper.ToRadians(i * 360f / (float)(numlightningarms) + rotdir * animframe * 90f / 16 - 90f);

						// In edit mode the arms turn with totalframes. At speed 1/4, rotdir 1 and
						// totalframes 64, this adds 64 * 0.25 * 90 / 16 = 90 degrees.
						if (Main.editmode)
							angle += Microsoft.Xna.Framework.MathHelper.ToRadians(rotdir * (int)(totalframes % 432000) * speed * 90f / 16);

						if (Main.editmode)
							for (float opacity = 1; opacity >= 1; opacity -= 0.2f)
								DrawBasic(spriteBatch, whitepixel, RoundVector(position), new Microsoft.Xna.Framework.Rectangle(0, 0, 1, 1), angle + -rotdir * (1f - opacity) / 7, new Microsoft.Xna.Framework.Vector2(radius * (1f - (1f - opacity) / 2f) * size, 1), shadowmetal ? Microsoft.Xna.Framework.Graphics.Color.White : new Microsoft.Xna.Framework.Graphics.Color(1f * opacity, 0.5f * opacity, 0f, 0.2f), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, new Microsoft.Xna.Framework.Vector2(0, 0.5f));

						DrawBasic(spriteBatch, texture[31], RoundVector(position), new Microsoft.Xna.Framework.Rectangle(896, 384, 64, 64), angle, Microsoft.Xna.Framework.Vector2.One * size, GetDefaultColor());
					}
				DrawBasic(spriteBatch, texture[31], RoundVector(position), new Microsoft.Xna.Framework.Rectangle((int)(animframe % 16) * 64, 64 * (7 + enemytype), 64, 64), 0, Microsoft.Xna.Framework.Vector2.One * size, GetDefaultColor());
				DrawBasic(spriteBatch, texture[31], RoundVector(position), new Microsoft.Xna.Framework.Rectangle(832, 384, 64, 64), 0, Microsoft.Xna.Framework.Vector2.One * size, new Microsoft.Xna.Framework.Graphics.Color(1f, 0, 0.5f, (shadowmetal ? 0.7f : 0)));

				if (enemytype == 0)
				{
					// Seeding with vertex -1 makes the first segment end at vertex 0. Each side is
					// the 2x2 white pixel stretched by sidelength / 2, turned along the side and
					// centred on its midpoint, all scaled by size from position.
					Microsoft.Xna.Framework.Vector2 lastvertex = GetPoint(-1, 12);
					Microsoft.Xna.Framework.Vector2 thisvertex;
					float sidelength = Distance(lastvertex, GetPoint(0, 12));
					for (int i = 0; i < 12; i++)
					{
						thisvertex = GetPoint(i, 12);
						DrawBasic(spriteBatch, whitepixel, size * ((thisvertex + lastvertex) / 2) + position, new Microsoft.Xna.Framework.Rectangle(0, 0, 2, 2), AngleTo(lastvertex, thisvertex), new Microsoft.Xna.Framework.Vector2(size * (sidelength / 2), 0.5f), new Microsoft.Xna.Framework.Graphics.Color(1f, 0, 0, (shadowmetal ? 0.5f : 0)));
						lastvertex = thisvertex;
					}
				}
			}

			public override void DrawSpecial(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Graphics.Texture2D[] texture, Microsoft.Xna.Framework.Graphics.Texture2D shottexture, Microsoft.Xna.Framework.Matrix cameramatrix, bool isInBackground)
			{
				// No aura is drawn in mission edit mode, for type 1, or while donothing is set.
				if ((gamemode == GameMode.Mission && editmode) || enemytype == 1 || donothing)
					return;

				// This opens its own additive batch with the camera matrix, so the caller's batch
				// must already be ended, since XNA throws on a nested Begin. The End below closes
				// it.
				spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteBlendMode.Additive, Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, Microsoft.Xna.Framework.Graphics.SaveStateMode.None, cameramatrix);
				Microsoft.Xna.Framework.Vector2 lastvertex = GetPoint(-1, 12);
				Microsoft.Xna.Framework.Vector2 thisvertex;
				float sidelength = Distance(lastvertex, GetPoint(0, 12));
				// Rings start between 0.6 and 0.75 and wrap every 45 frames (frame / 300 modulo
				// 0.15). With a start of 0.7, two rings draw: size 0.7 at opacity 0 and size 0.85
				// at opacity 1, while 1.0 fails size < 1.
				for (float size = (float)(0.6f + frame / 300f % 0.15f); size < 1; size += (float)(0.15f))
				{
					float opacity = 1 - (float)Math.Abs(size - 0.85f) * 6.6666665f;
					for (int i = 0; i < 12; i++)
					{
						thisvertex = GetPoint(i, 12);
						DrawBasic(spriteBatch, whitepixel, (thisvertex + lastvertex) / 2 * size + this.position, new Microsoft.Xna.Framework.Rectangle(0, 0, 2, 2), AngleTo(lastvertex, thisvertex), new Microsoft.Xna.Framework.Vector2(sidelength / 2 * size, 0.5f), new Microsoft.Xna.Framework.Graphics.Color(1f, 0, 0, opacity));
						lastvertex = thisvertex;
					}
				}
				spriteBatch.End();
			}
		}
	}
}
