using System;
using Microsoft.Xna.Framework;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Player
		{
			/// <summary>
			/// Highest step or slope, in pixels, that the player walks up without stopping, and the
			/// farthest drop that is followed down while on the ground.
			/// </summary>
			const int terrainstepheight = 10;

			/// <summary>
			/// Probes keep this many pixels off the box corners, as MoveTo does, so that standing
			/// does not count as touching a wall.
			/// </summary>
			const int terraindeadzone = 3;

			/// <summary>
			/// Moves the player by one frame of speed, xspeed along the facing and yspeed downward,
			/// both scaled by slowpercent, and stops it at solid terrain. The move goes in steps of at
			/// most one pixel, so a fast player cannot pass through thin walls. A wall stops xspeed and
			/// sets touchingwall, a ceiling stops upward speed and sets touchingceiling, and ground
			/// below the feet sets onground. Steps up to terrainstepheight pixels are climbed, and
			/// slopes are followed down while on the ground (not by Savant, who flies). A possessed
			/// enemy carries the body itself, and ignorecollision moves through terrain.
			/// </summary>
			public void PlayerTerrainCollision()
			{
				if (enemycontrolling != null)
				{
					return;
				}

				float cap = YSpeedCap();
				if (yspeed > cap)
				{
					yspeed = cap;
				}

				Vector2 move = new Vector2(xspeed * direction, yspeed) * slowpercent;
				touchingwall = false;
				touchingceiling = false;

				if (ignorecollision)
				{
					position = Loop(position + move);
					return;
				}

				bool wasonground = onground;

				// Horizontal move, climbing steps on the way.
				int xdir = Math.Sign(move.X);
				float xleft = Math.Abs(move.X);
				while (xleft > 0)
				{
					float step = Math.Min(xleft, 1);
					xleft -= step;
					Vector2 next = position + new Vector2(step * xdir, 0);
					if (WallAt(next, xdir))
					{
						touchingwall = true;
						xspeed = 0;
						break;
					}
					int climb = 0;
					while (FeetAt(next) && climb < terrainstepheight)
					{
						next.Y--;
						climb++;
					}
					if (FeetAt(next) || (climb > 0 && HeadAt(next)))
					{
						touchingwall = true;
						xspeed = 0;
						break;
					}
					position = next;
				}

				// Vertical move.
				if (move.Y > 0)
				{
					float yleft = move.Y;
					while (yleft > 0)
					{
						if (GroundBelow(position))
						{
							break;
						}
						float step = Math.Min(yleft, 1);
						yleft -= step;
						position.Y += step;
					}
				}
				else if (move.Y < 0)
				{
					float yleft = -move.Y;
					while (yleft > 0)
					{
						float step = Math.Min(yleft, 1);
						if (HeadAt(position - new Vector2(0, step)))
						{
							touchingceiling = true;
							yspeed = 0;
							break;
						}
						yleft -= step;
						position.Y -= step;
					}
				}

				if (yspeed >= 0)
				{
					bool ground = GroundBelow(position);
					if (!ground && wasonground && !(this is Savant))
					{
						// Follows a slope or small drop down instead of leaving the ground.
						int drop = 0;
						Vector2 below = position;
						while (!ground && drop < terrainstepheight)
						{
							below.Y++;
							drop++;
							ground = GroundBelow(below);
						}
						if (ground)
						{
							position = below;
						}
					}
					if (ground)
					{
						onground = true;
						yspeed = 0;
					}
					else if (onPlatformTime == 0 && ridingtime == 0)
					{
						onground = false;
					}
				}
				else
				{
					onground = false;
				}

				position = Loop(position);
			}

			/// <summary>
			/// Top of the body box relative to the feet; crouching lowers it.
			/// </summary>
			int BodyTop()
			{
				if (crouched != 0)
				{
					return wallhitbox.Top + crouchhitboxshorten;
				}
				return wallhitbox.Top;
			}

			/// <summary>
			/// True when terrain touches the leading side of the body at pos, above the climbable
			/// bottom part.
			/// </summary>
			bool WallAt(Vector2 pos, int xdir)
			{
				int x = xdir > 0 ? wallhitbox.Right : wallhitbox.Left;
				for (int i = BodyTop() + terraindeadzone; i < wallhitbox.Bottom - terraindeadzone - terrainstepheight; i++)
				{
					if (TerrainCheckCamera(pos + new Vector2(x, i)))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// True when terrain fills the row of the feet at pos.
			/// </summary>
			bool FeetAt(Vector2 pos)
			{
				for (int k = floorhitbox.Left + terraindeadzone; k <= floorhitbox.Right - terraindeadzone; k++)
				{
					if (TerrainCheckCamera(pos + new Vector2(k, floorhitbox.Bottom)))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// True when terrain fills the top row of the body at pos.
			/// </summary>
			bool HeadAt(Vector2 pos)
			{
				int top = BodyTop();
				for (int k = floorhitbox.Left + terraindeadzone; k <= floorhitbox.Right - terraindeadzone; k++)
				{
					if (TerrainCheckCamera(pos + new Vector2(k, top)))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// True when terrain lies directly under the feet at pos.
			/// </summary>
			bool GroundBelow(Vector2 pos)
			{
				return FeetAt(pos + new Vector2(0, 1));
			}
		}
	}
}
