/*
 * Draws this enemy from two sprite-sheet pages. Draw picks cells by enemytype, dead state,
 * intangibility, version and pending drop, and layers a wobbling core, drop icons and blinking
 * overlays. Every part goes through DrawPart, which maps a cell index to a texture rectangle and
 * applies size, spawn-in squash and tint. Draw first copies its position argument into the field
 * DrawPart reads. The upgrade overrides keep version 0 for some of these enemies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace kitty
{
	public partial class Main : Game
	{
		public partial class Tasbeht : Enemy
		{
			/// <summary>
			/// Indexed by blinktimer, which must stay between 0 and 7. The values rise and fall:
			/// cells 0, 2, 4, 6, 8 and back.
			/// </summary>
			private static int[] blinkframes = new int[8]
			{
				0,
				2,
				4,
				6,
				8,
				6,
				4,
				2
			};

			private void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float scale, Font font)
			{
				// Turns hue shifting off for good on a type 0 enemy that shows option 1 with a
				// certain health drop.
				if (enemytype == 0 && GetOptionNum() == 1 && healthchance == 100)
				{
					huechange = false;
				}
				this.position = position;
				Vector2 bodyoffset = Vector2.Zero;
				// A dead enemy jitters along offsetangle with a shrinking offset. At spawnframe 30
				// it is 10 * (1 - 30/60) = 5 units, later scaled by partscale.
				if (dead && spawnframe < brickheight)
				{
					bodyoffset = AngleToVector(offsetangle) * (1f - (float)spawnframe / 60f) * 10f;
				}
				bodyoffset += hitplayerdirection * hitplayerpercent * 60f;
				Vector2 squash = Vector2.One;
				if (!dead && gamemode == GameMode.Mission && !editmode)
				{
					// During a mission spawn-in, squash goes from (0, 3) at spawnframe 0 to (1, 1)
					// at 20. Here it only affects the item icons, since DrawPart computes its own.
					squash.X *= (float)spawnframe / 20f;
					squash.Y *= 3f - (float)spawnframe / 20f * 2f;
				}
				int flashcell = 0;
				if (intangibletimer > 0)
				{
					// An intangible enemy shows only cell 0 plus cell 9 at 0.8 scale, rotated by
					// an angle that grows with intangibletimer.
					DrawPart(spriteBatch, texture, 24, 0, bodyoffset, 0f, scale);
					float angle = intangibletimer / 8 * -(float)Math.PI / 4f;
					DrawPart(spriteBatch, texture, 24, 9, bodyoffset, angle, scale * 0.8f);
				}
				else
				{
					// flashcell selects the alternate colour cell, offsetting the graphic index by one
					// while the flash window is active.
					if (enemytype == 2)
					{
						flashcell = 1;
					}
					else if (enemytype == 1)
					{
						if (editmode && noaura)
						{
							flashcell = 0;
						}
						else if (colorchangeframe % 120 < brickheight)
						{
							flashcell = 1;
						}
					}
					else if (colorchangeframe % brickheight < 30)
					{
						flashcell = 1;
					}
					if (enemytype == 2)
					{
						DrawPart(spriteBatch, texture, 24, 5, bodyoffset, 0f, scale);
					}
					else if (enemytype == 1)
					{
						// Type 1 uses half of each blink value plus one, so it cycles cells 1 to
						// 5. The alive type 0 branch adds flashcell to pick the odd-numbered
						// variant.
						DrawPart(spriteBatch, texture, 24, blinkframes[(int)blinktimer] / 2 + 1, bodyoffset, 0f, scale);
					}
					else if (!dead)
					{
						DrawPart(spriteBatch, texture, 23, (int)blinkframes[(int)blinktimer] + flashcell, bodyoffset, 0f, scale);
					}
					else
					{
						// A dead enemy draws the two 128-px-wide halves of its cell 64 units left
						// and right of the centre.
						DrawPart(spriteBatch, texture, 23, 4 + flashcell, bodyoffset + new Vector2(-64f, 0f), 0f, 0, 128, scale, smallrect: false);
						DrawPart(spriteBatch, texture, 23, 6 + flashcell, bodyoffset + new Vector2(64f, 0f), 0f, 128, 128, scale, smallrect: false);
					}
					if (enemytype == 2)
					{
						if (GetOptionNum() < 8)
						{
							// Options below 8 draw an arrow at 45-degree steps. Option 2 points at
							// angle 0 and option 6 at π. Level flips mirror the angle, and every
							// other 30 frames the arrow's offset flips and shrinks to 0.3 of its
							// length.
							float radians = (float)(GetOptionNum() - 2) * (float)Math.PI * 2f / 8f;
							if (IsLevelFlippedHorizontally())
							{
								radians = (float)Math.PI - radians;
							}
							if (IsLevelFlippedVertically())
							{
								radians = (float)Math.PI * 2f - radians;
							}
							Vector2 arrowoffset = AngleToVector(radians) * 6f;
							if (colorchangeframe / 30 % 2 == 0)
							{
								arrowoffset *= -0.3f;
							}
							DrawPart(spriteBatch, texture, 24, 0, bodyoffset + arrowoffset, radians + (float)Math.PI / 2f, 0, 256, scale * 1.3f, smallrect: true);
						}
						else
						{
							// Options 8 and above pick a small-grid cell directly: option 8 gives
							// cell 1.
							DrawPart(spriteBatch, texture, 24, GetOptionNum() - 7, bodyoffset, 0f, 0, 256, scale * 1.3f, smallrect: true);
						}
					}
					else if (enemytype != 1)
					{
						// The core wobbles on a 3-unit circle, one full turn every 20 * 2π frames.
						// It holds still in edit mode.
						Vector2 wobble = AngleToVector((float)(int)frame / 20f) * 3f;
						if (editmode)
						{
							wobble = Vector2.Zero;
						}
						if (version == 0)
						{
							// This drop shows as three copies of the weapon icon, each spinning at
							// its own rate, over cells 11 and 13.
							if (willdropweapon && weapondrop == 104 && size == 1f)
							{
								DrawPart(spriteBatch, texture, 23, 11, wobble + bodyoffset, 0f, scale);
								DrawPart(spriteBatch, texture, 23, 13, (-wobble) / 2f + bodyoffset, 0f, scale);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, GetPowerupRect(104), (float)(int)frame / 50f, new Vector2(0.3f) * squash, Color.TransparentBlack);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, GetPowerupRect(104), (float)(int)frame / 40f, new Vector2(0.3f + (float)Math.Sin((int)frame / 40f) * 0.05f) * squash, Color.White);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, GetPowerupRect(104), (float)(int)frame / 30f, new Vector2(0.2f) * squash, Color.White);
							}
							else if (healthchance == 100 && healthdrop > 0)
							{
								bool redflash = flashcell > 0;
								float iconscale = 0.8f;
								if (GetOptionNum() == 1)
								{
									iconscale = 1.5f;
								}
								// A guaranteed health drop reverses the usual pairing, using 11
								// and 13 minus flashcell instead of 10 and 12 plus it. It tints
								// the icon red while flashing, and option 1 draws it at 1.5 times
								// size.
								DrawPart(spriteBatch, texture, 23, 11 - flashcell, wobble + bodyoffset, 0f, scale);
								DrawPart(spriteBatch, texture, 23, 13 - flashcell, (-wobble) / 2f + bodyoffset, 0f, scale);
								bodyoffset.Y += 5f;
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * iconscale * scale * 0.4f, GetPowerupRect(-2), 0f, new Vector2(0.32f) * squash * iconscale, Color.TransparentBlack);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * iconscale * scale * 0.4f, GetPowerupRect(-2), 0f, new Vector2(0.24f) * squash * iconscale, Color.TransparentBlack);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * iconscale * scale * 0.4f, GetPowerupRect(-2), 0f, new Vector2(0.28f) * squash * iconscale, redflash ? new Color(1f, 0f, 0f, 0f) : new Color(1f, 1f, 1f, 0f));
							}
							else
							{
								DrawPart(spriteBatch, texture, 23, 10 + flashcell, wobble + bodyoffset, 0f, scale);
								DrawPart(spriteBatch, texture, 23, 12 + flashcell, (-wobble) / 2f + bodyoffset, 0f, scale);
							}
						}
						else
						{
							// Upgraded versions spin cell 13 in 120-degree steps every 15
							// colorchangeframe ticks beneath the fixed cell 12.
							DrawPart(spriteBatch, texture, 24, 13, bodyoffset, (float)(colorchangeframe / 15) * ((float)Math.PI * 2f) / 3f, scale);
							DrawPart(spriteBatch, texture, 24, 12, bodyoffset, 0f, scale);
						}
					}
					else if (flashcell == 0)
					{
						if (noaura)
						{
							DrawPart(spriteBatch, texture, 24, 10, bodyoffset, 0f, scale);
						}
						else
						{
							// -5 means no drop. Health takes priority over ammo, then the pending
							// weapon.
							int dropitem = -5;
							if (healthchance > 0)
							{
								dropitem = -2;
							}
							else if (ammochance > 0)
							{
								dropitem = -1;
							}
							else if (willdropweapon)
							{
								dropitem = weapondrop;
							}
							if (dropitem == -5)
							{
								if (version == 0)
								{
									DrawPart(spriteBatch, texture, 24, 8, bodyoffset, 0f, scale);
								}
								else
								{
									DrawPart(spriteBatch, texture, 24, 13, bodyoffset, (float)(colorchangeframe / 15) * ((float)Math.PI * 2f) / 3f, scale);
									DrawPart(spriteBatch, texture, 24, 12, bodyoffset, 0f, scale);
								}
							}
							else
							{
								Rectangle powerupRect = GetPowerupRect(dropitem, light: true);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, powerupRect, 0f, new Vector2(0.2f * size * scale) * squash, Color.Black);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, powerupRect, 0f, new Vector2(0.2f * size * scale) * squash, Color.White);
								DrawBasic(spriteBatch, itemgraphic, position + bodyoffset * size * scale * 0.4f, powerupRect, 0f, new Vector2(0.2f * size * scale) * squash, Color.White);
							}
						}
					}
					else if (version == 0)
					{
						DrawPart(spriteBatch, texture, 24, 8, bodyoffset, 0f, scale);
					}
					else
					{
						DrawPart(spriteBatch, texture, 24, 13, bodyoffset, (float)(colorchangeframe / 15) * ((float)Math.PI * 2f) / 3f, scale);
						DrawPart(spriteBatch, texture, 24, 12, bodyoffset, 0f, scale);
					}
					if (enemytype == 3)
					{
						font.DrawStringCenterOneFrameShadow(debugdamage.ToString(), position + new Vector2(-2f, -14f) + bodyoffset * size * scale * 0.4f, Color.White, Color.Black, 28, 32, 3, 3);
					}
					// The overlay alternates between cells 6 and 7 every 5 frames.
					int togglecell = 0;
					if (colorchangeframe % 10 < 5)
					{
						togglecell = 1;
					}
					DrawPart(spriteBatch, texture, 24, 6 + togglecell, bodyoffset, 0f, scale);
					if (!dead)
					{
						DrawPart(spriteBatch, texture, 23, 14, bodyoffset, 0f, scale);
					}
					else
					{
						DrawPart(spriteBatch, texture, 23, 15, bodyoffset, randomangle, scale);
					}
				}
			}

			private void DrawPart(SpriteBatch spriteBatch, Texture2D[] texture, int page, int graphic, Vector2 offset, float angle, float scale)
			{
				DrawPart(spriteBatch, texture, page, graphic, offset, angle, 0, 256, scale, smallrect: false);
			}

			private void DrawPart(SpriteBatch spriteBatch, Texture2D[] texture, int page, int graphic, Vector2 offset, float angle, int left, int width, float scale, bool smallrect)
			{
				// Type 2 outside edit mode is drawn 10% of the way toward the screen centre and 3%
				// smaller. The centre drops the cameray offset when questionmark is set.
				Vector2 drawpos = position;
				if (enemytype == 2 && !editmode)
				{
					Vector2 screencentre = new Vector2(screenwidth / 2 / camerazoom, screenheight / 2 / camerazoom + cameray);
					if (questionmark)
					{
						screencentre.Y -= cameray;
					}
					drawpos = Vector2.Lerp(screencentre, drawpos, 0.9f);
					scale *= 0.97f;
				}
				// Part scale follows collision radius: a radius of 40 at scale 1 draws at 0.5.
				float partscale = (float)collisionradius[0] / 80f * scale;
				Color defaultColor = GetDefaultColor();
				if (enemytype == 2)
				{
					if (editmode && !editpaused)
					{
						defaultColor = new Color(1f, 1f, 1f, 0.3f);
					}
					else
					{
						defaultColor = new Color(0f, 0f, 0f, 0.7f);
					}
				}
				// Type 3 always turns hue shifting on with a cyan tint. Any other hue-shifting
				// enemy gets a pale yellow tint, after the type 2 tints are set.
				if (enemytype == 3)
				{
					huechange = true;
					defaultColor = new Color(0f, 1f, 1f, GetColorChangeAlpha());
				}
				else if (huechange)
				{
					defaultColor = new Color(1f, 1f, 0.5f, GetColorChangeAlpha());
				}
				int gridwidth = 4;
				if (smallrect)
				{
					gridwidth = 2;
				}
				// With the full grid, graphic 6 is column 2, row 1: rectangle (512 + left, 256,
				// width, 256). With the small grid, graphic 3 is 128 px at (896, 640).
				int cellx = graphic % gridwidth;
				int celly = graphic / gridwidth;
				Vector2 squash = Vector2.One;
				if (isDayelo)
				{
					squash.Y += (float)spawnframe / 15f;
					squash.X -= (float)spawnframe / 20f;
				}
				if (!dead && gamemode == GameMode.Mission && !editmode)
				{
					squash.X *= (float)spawnframe / 20f;
					squash.Y *= 3f - (float)spawnframe / 20f * 2f;
					// During a mission spawn-in the tint also fades in from transparent white,
					// reaching the full colour at spawnframe 20.
					defaultColor = Color.Lerp(defaultColor, Color.TransparentWhite, 1f - (float)spawnframe / 20f);
				}
				Rectangle cellrect = ((!smallrect) ? new Rectangle(cellx * 256 + left, celly * 256, width, 256) : new Rectangle(768 + cellx * 128, 512 + celly * 128, 128, 128));
				DrawBasic(spriteBatch, texture[page], drawpos + offset * partscale, cellrect, angle, new Vector2(partscale) * squash, defaultColor);
			}

			public override string[] GetUpgradeStrings()
			{
				return base.GetUpgradeStrings();
			}

			public override int GetUpgradeVersionHard(int version, int upgradenum)
			{
				// Saves the incoming version in oldversion for SetUpgradeNum. With the "NoTasb"
				// hard option a version 0 enemy is never upgraded.
				oldversion = version;
				if (hardoptions.Contains("NoTasb") && version == 0)
				{
					version = 0;
				}
				else
				{
					version = base.GetUpgradeVersionHard(version, upgradenum);
				}
				return version;
			}

			public override void SetUpgradeNum(int num)
			{
				// Forces version 0 when the enemy started at version 0 and carries a guaranteed
				// health drop or weapon drop 104 or -3, before base processing.
				if (oldversion == 0 && (healthchance == 100 || (willdropweapon && (weapondrop == 104 || weapondrop == -3))))
				{
					version = 0;
				}
				base.SetUpgradeNum(num);
			}
		}
	}
}
