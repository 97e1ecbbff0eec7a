/*
 * Drives the on-screen replay playback bar, with six buttons for pause, slow, play, fast,
 * screenshot and exit. Update reads input each frame, moves the cursor, changes the chosen slow or
 * fast rate, and on select writes Main.gamespeed and Main.slowmotion. Draw renders the bar from
 * the same static state and reads those Main fields back to show which speed is active. The bar
 * fades out after a run of idle frames and reappears on navigation or select input. Init must run
 * before Draw because it loads the icon texture.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;

namespace kitty {
	public static class ReplayConsole {
		public static void Init(ContentManager content) {
			console = content.Load<Texture2D>("replayconsole");
			alpha = 0f;
			fadetime = 0;
			// Cursor 2 is the play button. The slow and fast rates start at index 1, which is
			// "1/3" and "3x".
			cursor = 2;
			verticaloffset = 0f;
			slowmonum = 1;
			fastmonum = 1;

			frame = 0;

			desynched = false;
		}
		private static string[] slowmonames = new string[] { "1/4", "1/3", "1/2" };
		private static string[] fastmonames = new string[] { "2x", "3x", "4x", "5x" };
		/// <summary>
		/// Builds the label shown above the selected button. The slow and fast labels embed the
		/// current rate from their name tables plus two control characters the font renders, and
		/// any index outside 0-5 gives "NULL".
		/// </summary>
		private static string GetName(int num) {
			if (num == 0) {
				return "pause";
			}
			else if (num == 1) {
				return "slow " + slowmonames[slowmonum] + " (" + '\u0016' + "/" + '\u0017' + ")";
			}
			else if (num == 2) {
				return "play";
			}
			else if (num == 3) {
				return "fast " + fastmonames[fastmonum] +  " (" + '\u0016' + "/" + '\u0017' + ")";
			}
			else if (num == 4) {
				return "screenshot";
			}
			else if (num == 5) {
				return "exit";
			}
			return "NULL";
		}
		public static void Update(Input input, Random2 rand) {
			bool PAUSED = Main.gamespeed == 0;
			bool SLOWED = Main.gamespeed == 1 && Main.slowmotion > 0;
			bool FAST = Main.gamespeed > 1 && Main.slowmotion == 0;


			// Left adds numbuttons-1 instead of subtracting, so the modulo below wraps without
			// going negative: from 0, Left gives 5 % 6 = 5, and from 5, Right gives 6 % 6 = 0. The
			// modulo only runs when the cursor changed.
			int starterpos = cursor;
			if (input.Left() == input.push) {
				cursor += numbuttons - 1;
			}
			if (input.Right() == input.push) {
				cursor += 1;
			}

			if (starterpos != cursor) {
				fadetime = 0;
				cursor %= numbuttons;
				Sound.Play("shortlaser1", 1, 0);
			}

			bool changedmo = false;
			// Pressing pause during play jumps the cursor to the pause button and sets changedmo.
			// That forces the select block below to apply it even while the bar is faded out.
			if (input.Pause() == input.push && !PAUSED) {
				Sound.Play("beep2", 0.6f, 0.95f);
				if (PAUSED) {
					cursor = 2;
					changedmo = true;
				}
				else {
					cursor = 0;
					changedmo = true;
				}

				fadetime = 0;
			}
			// Resetting fadetime every frame keeps the bar fully visible while paused, or once a
			// playback desync has been seen.
			if (PAUSED || desynched) {
				fadetime = 0;
			}
			// desynched latches on the first frame the random generator reports a desync, and only
			// Init clears it.
			if (rand.desynced && !desynched) {
				desynched = true;
				fadetime = 0;
			}

			int updown = 0;
			if (input.Up() == input.push) {
				updown = 1;
			}
			if (input.Down() == input.push) {
				updown = -1;
			}

			// Up raises and Down lowers the rate index, clamped to the name tables (0-2 slow, 0-3
			// fast). A change kicks verticaloffset to -updown for the label bump, and if that mode
			// is the one playing, changedmo re-applies it at once.
			if (updown != 0) {
				fadetime = 0;
				if (cursor == 1) {
					int startslow = slowmonum;
					if (slowmonum > 0 && updown < 0)
						slowmonum += updown;
					if (slowmonum < slowmonames.Length - 1 && updown > 0)
						slowmonum += updown;
					if (slowmonum != startslow) {
						verticaloffset = -updown;
						if (SLOWED) {
							changedmo = true;
						}
					}
				}
				if (cursor == 3) {
					int startfast = fastmonum;
					if (fastmonum > 0 && updown < 0)
						fastmonum += updown;
					if (fastmonum < fastmonames.Length - 1 && updown > 0)
						fastmonum += updown;
					if (fastmonum != startfast) {
						verticaloffset = -updown;
						if (FAST) {
							changedmo = true;
						}
					}
				}
				// verticaloffset is exactly ±1 only on the frame a rate changed. The beep's pitch
				// is then 0.90 on Up and 1.00 on Down.
				if (Math.Abs(verticaloffset) == 1) {
					Sound.Play("beep2", 0.6f, 0.95f + 0.05f * verticaloffset);
				}
			}

			if (input.Select() == input.push || changedmo) {
				fadetime = 0;
				// A plain select is ignored until the bar is more than 20% visible, so the first
				// press only wakes it. Forced changes skip this check.
				if (alpha > 0.2f || changedmo) {
					int prevgamespeed = Main.gamespeed;
					int prevslowmo = Main.slowmotion;
					// The speed buttons first reset to normal play, then set their own field.
					// slowmonum 0, 1 and 2 give slowmotion 4, 3 and 2, and fastmonum 0-3 gives
					// gamespeed 2-5, matching the labels.
					if (cursor <= 3) {
						Main.gamespeed = 1;
						Main.slowmotion = 0;
					}
					if (cursor == 0) {
						Main.gamespeed = 0;
					}
					if (cursor == 1) {
						Main.slowmotion = 4 - slowmonum;
					}
					if (cursor == 3) {
						Main.gamespeed = 2 + fastmonum;
					}
					if (cursor == 4) {
						Sound.Play("camera", 1);
						Main.takescreenshot = true;
					}

					// Exit goes through the pause transition with Main.nextmode set to the main
					// menu, instead of switching at once.
					if (cursor == 5) {
						Sound.Play("unpause", 1);
						Main.paused = true;
						Main.pausetimer = 30;
						Main.pausepercent = 0f;
						Main.nextmode = Main.GameMode.MainMenu;
					}

					// Forced changes already beeped above, so only a manual select that changed
					// the speed beeps here.
					if (prevgamespeed != Main.gamespeed || prevslowmo != Main.slowmotion) {
						if (!changedmo) {
							Sound.Play("beep2", 0.6f, 0.95f);
						}
					}
				}
			}

			// The label bump decays by 1/12 per frame and snaps to zero once it is under one step,
			// so a kick of ±1 settles in 12 frames.
			int vertscroll = 12;
			verticaloffset -= Math.Sign(verticaloffset) * (1f / vertscroll);
			if (Math.Abs(verticaloffset) < 1f / vertscroll) {
				verticaloffset = 0;
			}





			fadetime++;
			// Target opacity stays 1 for the first 180 idle frames, then falls linearly to 0 at
			// frame 300. alpha climbs toward it by 0.1 per frame but drops to it immediately.
			float target = 1 - MathHelper.Clamp((fadetime - 180) / 120f, 0, 1);
			if (alpha < target)
				alpha += 0.1f;
			if (alpha > target)
				alpha = target;

			frame++;
		}

		/// <summary>
		/// Maps each button index to its icon column in the console texture strip.
		/// </summary>
		private static int[] iconorders = new int[] { 3, 2, 0, 1, 5, 4 };
		private static int numbuttons = 6;

		public static void Draw(Font font, SpriteBatch spriteBatch) {
			if (alpha == 0)
				return;
			// Returning while a screenshot is pending keeps the bar out of the captured image.
			if (Main.takescreenshot)
				return;

			bool PAUSED = Main.gamespeed == 0;
			bool SLOWED = Main.gamespeed == 1 && Main.slowmotion > 0;
			bool NOTSLOW = Main.gamespeed == 1 && Main.slowmotion == 0;
			bool FAST = Main.gamespeed > 1 && Main.slowmotion == 0;


			Vector2 position = new Vector2(400, 50);
			float offset = 7;

			// The panel is centred on position and measures 384 by 70 pixels, one 64-pixel cell
			// per button.
			int x = 32 * numbuttons;
			int y = 35;

			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			spriteBatch.Draw(Main.whitepixel, new Rectangle((int)position.X - x, (int)position.Y - y, x * 2, y * 2), new Color(0, 0, 0, 0.50f * alpha));
			font.UseAltFont(1);

			Color maincolor = new Color(1f, 1f, 1f);
			if (frame % 10 < 5)
				maincolor = new Color(1f, 1f, 1f);
			else
				maincolor = new Color(1f, 1f, 0f);

			string cursorstring = GetName(cursor);
			// The label's x is the panel's left edge plus half a cell plus 64 per button, which
			// centres it over the selected icon. verticaloffset scaled by 7 pixels gives the bump.
			font.DrawStringCenterOneFrame(cursorstring, position + new Vector2(32 - x + 64 * cursor, -y + 48 + offset * verticaloffset), new Color(maincolor, 0.7f * alpha), 20, 20);

			if (desynched) {
				font.UseAltFont(1);
				if ((frame % 20) < 10) {
					font.DrawStringCenterOneFrameShadow("playback error detected", new Vector2(position.X, position.Y + y), new Color(1, 0, 0, alpha), new Color(0, 0, 0, alpha), 24, 24, 2, 2);
				}
				else {
					font.DrawStringCenterOneFrameShadow("playback error detected", new Vector2(position.X, position.Y + y), new Color(1, 0.5f, 0.5f, alpha), new Color(0, 0, 0, alpha), 24, 24, 2, 2);
				}
			}

			font.UseAltFont(0);

			spriteBatch.End();
			// The border and icons are drawn in a second, additive batch.
			spriteBatch.Begin(SpriteBlendMode.Additive);

			Main.DrawBorder(spriteBatch, Main.whitepixel, new Color(1, 1, 1, 0.50f * alpha), 1, (int)position.X, (int)position.Y, x * 2, y * 2);
			for (int i = 0; i < numbuttons; i++) {
				int shiftx = 0;
				int shifty = 0;

				// Buttons 1-3 wiggle horizontally by up to 3 pixels.
				if (i <= 3 && i > 0) {
					shiftx += (int)Math.Round(Main.TriangleWaveSin(frame / 5f) * 3);
				}

				if (i == cursor) {
					if (frame % 10 < 5)
						maincolor = new Color(1f, 1f, 1f);
					else
						maincolor = new Color(1f, 1f, 0f);
					shifty -= 5;
					shifty += (int)Math.Round(verticaloffset * offset);
				}
				else {
					maincolor = new Color(0.5f, 0.5f, 0.5f);
				}


				Rectangle rect = new Rectangle((int)position.X - x + 64 * i, (int)position.Y - y + shifty - 5, 64, 64);

				// Speed buttons whose mode isn't the one playing shrink by 15 pixels per side, to
				// 34 by 34, and stop wiggling. Screenshot and exit always draw at full size.
				if ((i == 0 && !PAUSED) || (i == 1 && !SLOWED) || (i == 2 && !NOTSLOW) || (i == 3 && !FAST)) {
					shiftx = 0;
					rect.Inflate(-15, -15);
				}

				rect.X += shiftx;

				spriteBatch.Draw(console, rect, new Rectangle(iconorders[i] * 64, 0, 64, 64), new Color(maincolor, 0.7f * alpha));
			}

			spriteBatch.End();
		}
		/// <summary>
		/// Drops the texture reference and hides the bar. Init must run again before the next draw.
		/// </summary>
		public static void Close() {
			alpha = 0;
			if (console != null) {
				console = null;
			}
		}










		private static float alpha;
		private static int cursor;

		private static Texture2D console;

		private static int fadetime;
		private static int frame;

		private static int slowmonum;
		private static int fastmonum;
		private static float verticaloffset;

		private static bool desynched;
	}
}
