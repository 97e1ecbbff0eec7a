/*
 * Animates a line that creeps down the screen along the edges of a hexagon grid, turning left or
 * right at random. Update advances percent by speed and, at each full edge, keeps the finished
 * edge as old and flips type between vertical and slanted edges. Draw paints the current and old
 * edges with source windows offset by percent, and Update's result tells the caller whether the
 * line is still on screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	public partial class Main
	{
		public class HexagonLine
		{
			float x;
			float xoffset;
			float y;
			float oldx;
			float oldxoffset;
			float oldy;
			float speed;
			bool type;
			float percent;
			Color color;
			/// <summary>
			/// Edge length in pixels; rows are 1.5 edges (75 px) apart and columns about √3 edges
			/// (86.6 px) wide, matching the 1.5 and 1.732 factors in Draw.
			/// </summary>
			static float hexagonsize = 50;
			static Vector2 origin = new Vector2(1.5f, 0);
			static Vector2 offset = new Vector2(0, 0);

			public HexagonLine(float newspeed, Color newcolor)
			{
				speed = newspeed;
				color = newcolor;
				x = rand.Next(-2, 12);
				y = 0;
				oldx = 0;
				oldy = -5;
				oldxoffset = 0;
				type = false;
				percent = 0;
			}

			public bool Update()
			{
				percent += speed;
				if (percent >= 1)
				{
					oldx = x;
					oldy = y;
					oldxoffset = xoffset;
					percent -= 1;
					type = !type;
					// Each slanted edge starts a new row, with odd rows offset by half a column; a
					// coin flip picks the side by snapping x to a whole or a half column.
					if (type)
					{
						y += 1;
						xoffset = (y % 2) * 0.5f;
						if (rand.Next(0, 2) == 0)
						{
							// x - x % 1 drops the fraction toward zero, e.g. 3.5 gives 3 and -1.5
							// gives -1.
							x -= x % 1;
							if (y % 2 == 1) //flatside up
								x -= 1;
						}
						else
						{
							x = x - x % 1 + 0.5f;
							if (y % 2 == 0) //point up
								x += 1;
						}
					}
					else
					{
						x -= x % 1;
					}
				}
				// True until the row is two below the screen bottom; e.g. screenheight 600 keeps
				// the line while y < 10.
				return ((y - 2) * hexagonsize * 1.5f < screenheight);
			}

			public void Draw(SpriteBatch spriteBatch, Texture2D texture, bool secretbg)
			{
				Vector2 magicmult = Vector2.One;
				Vector2 magicoffset = Vector2.Zero;
				float magicrotation = 0;
				// Mirrors both edges through the point (800, 600) and turns them 180°, so the line
				// climbs from the bottom instead.
				if (secretbg) //bottom
				{
					magicoffset = new Vector2(800, 600);
					magicmult = new Vector2(-1, -1);
					magicrotation = (float)System.Math.PI;
				}

				if (!type)
				{
					spriteBatch.Draw(texture, (new Vector2((x + xoffset) * hexagonsize * 1.732f, y * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, 256 - (int)(percent * 128), 3, 128),
							color, magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
				}
				else
				{
					float ang = MathHelper.ToRadians(120);
					// Whole-column x draws the slant at -120°; half-column x starts half a column
					// left and slants at +120°.
					if (x % 1 < 0.25f)
					{
						spriteBatch.Draw(texture, (new Vector2((x + xoffset) * hexagonsize * 1.732f, y * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, (int)(percent * 128), 3, 128),
							color, -ang + magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
					}
					else
					{
						spriteBatch.Draw(texture, (new Vector2((x + xoffset - 0.5f) * hexagonsize * 1.732f, y * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, (int)(percent * 128), 3, 128),
							color, ang + magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
					}
				}
				if (type)
				{
					spriteBatch.Draw(texture, (new Vector2((oldx + oldxoffset) * hexagonsize * 1.732f, oldy * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, 128 - (int)(percent * 128), 3, 128),
						color, magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
				}
				else
				{
					float ang2 = MathHelper.ToRadians(120);
					if (oldx % 1 < 0.25f)
					{
						spriteBatch.Draw(texture, (new Vector2((oldx + oldxoffset) * hexagonsize * 1.732f, oldy * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, (int)(128 + percent * 128), 3, 128),
							color, -ang2 + magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
					}
					else
					{
						spriteBatch.Draw(texture, (new Vector2((oldx + oldxoffset - 0.5f) * hexagonsize * 1.732f, oldy * hexagonsize * 1.5f) + offset) * magicmult + magicoffset, new Rectangle(0, (int)(128 + percent * 128), 3, 128),
							color, ang2 + magicrotation, origin, new Vector2(1, hexagonsize / 128), SpriteEffects.None, 0);
					}
				}
			}
		}
	}
}
