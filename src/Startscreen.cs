/*
 * Runs the launcher menu shown before the game starts. Init opens a small window, draws the page 0
 * choices and starts a background thread that reads website data. Update is called every frame. It
 * handles menu input and writes option changes straight into Main's static settings. When Enter
 * starts the game, it calls main.InitMain and starts a second thread that loads content. Once the
 * menu content and both download flags are ready, Update applies the chosen display mode and sets
 * done. Draw renders the scrolling tile background, the loading penguins, the font strings and the
 * panic-reset bar beneath them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
	static class Startscreen
	{
		static Main main;
		static GraphicsDeviceManager graphics;
		static Font font;

		/// <summary>
		/// Set to true only after the chosen display mode has been applied and the final depth
		/// buffer created.
		/// </summary>
		public static bool done = false;
		/// <summary>
		/// Cursor row shared by both pages: 0 to 3 on page 0 and 0 to 4 on page 1.
		/// </summary>
		public static int selection = 0;

		/// <summary>
		/// Entry 2 is overwritten with "Graphics: " plus the current mode name each time DrawChoice
		/// runs.
		/// </summary>
		static string[] choices =
		{
			"Start Windowed",
			"Start Full Screen",
			"mode",
			"Advanced Options",
		};

		static string[] graphicsmodes =
		{
			"Ugly (Low)",
			"Simple (Medium)",
			"Shiny (High)"
		};
		static string[] graphicsmodesdesc =
		{
			"Turns off almost all stage animations. Use this if you have trouble seeing.",
			"The default option. Most background animations are lessened or disabled.",
			"Full graphics effects. Be careful if you're sensitive to moving lights.",
		};

		/// <summary>
		/// Rows 0 to 3 get their current value appended in DrawChoice, and row 4 returns to page 0.
		/// </summary>
		static string[] page2 = new string[]
		{
			"Windowed Res: ",
			"Fullscreen: ",
			"Force Vsync: ",
			"Time Step: ",
			"Back",
		};

		static Random rand = new Random();

		static int frame = 0;
		
		/// <summary>
		/// Indices into the background sheet, read as 10 tiles of 80 pixels per row; Init keeps the
		/// two different.
		/// </summary>
		static int bgnum1, bgnum2;
		/// <summary>
		/// Grows by 0.1 per frame while loading, which moves the penguins right and slides the
		/// panic bar down.
		/// </summary>
		static float logopercent = 0;
		static Color bgcolor;

		static bool startedloading = false;
		/// <summary>
		/// Set from the loader thread and polled by Update on the main thread.
		/// </summary>
		public static bool finishedloadingmenu = false;
		public static bool finishedloadingeverything = false;

		/// <summary>
		/// First runs Downloads.ReadWebsiteData, then is reassigned to the content loader when a
		/// start choice is confirmed.
		/// </summary>
		static Thread contentLoadThread;

		/// <summary>
		/// Latches after one reset, so holding R again does nothing.
		/// </summary>
		static bool resetted = false;
		/// <summary>
		/// Counts consecutive frames with R held, and goes back to 0 on any frame without it.
		/// </summary>
		static int restarttime;

		static int currentpage = 0;

		public static void Init(Main _main, GraphicsDeviceManager _graphics, Font _font, string contentrootdirectory)
		{
			main = _main;
			graphics = _graphics;
			font = _font;

			// The whole menu layout is drawn in a 400x270 space, centred on x = 200.
			graphics.PreferredBackBufferWidth = 400;
			graphics.PreferredBackBufferHeight = 270;
			graphics.IsFullScreen = false;
			graphics.ApplyChanges();
			DrawInitialChoices(0);

			bgnum1 = rand.Next(0, Main.maxbgpattern);
			bgnum2 = rand.Next(0, Main.maxbgpattern);
			while (bgnum2 == bgnum1) bgnum2 = rand.Next(0, Main.maxbgpattern);
			bgcolor = Main.RandomColorHSV(0f, 1f, 0.5f, 0.7f, 0.25f, 0.3f, 1f);

			restarttime = 0;

			Downloads.contentRootDirectory = contentrootdirectory;
			
			// Update waits for Downloads.websitedataread and updatedataread before leaving the
			// menu.
			contentLoadThread = new Thread(Downloads.ReadWebsiteData);
			contentLoadThread.IsBackground = true;
			contentLoadThread.Start();

			Downloads.CheckForProgramUpdates();
		}

		static void DrawInitialChoices(int page)
		{
			// Erases slot 0, the selected row's string, and then each row slot i + 1 up to the
			// longer page's length, so rows left over from the other page are cleared.
			font.EraseStrings(0, 0, AppearEffect.Point, 0.5f);
			currentpage = page;
			int count = choices.Length;
			if (page == 1) count = page2.Length;
			for (int i = 0; i < Math.Max(choices.Length, page2.Length); i++)
			{
				font.EraseStrings(0, i + 1, AppearEffect.Point, 0f);
				if (i < count)
					DrawChoice(page, i, false, font, AppearEffect.StretchVertical);
			}
			DrawChoice(page, selection, true, font, AppearEffect.StretchVertical);
		}

		public static void Update(Input input)
		{
			font.UpdateStrings(0);

			frame++;

			// Reached only after the content thread has set finishedloadingmenu, so the settings
			// chosen in the menu are final by then.
			if (finishedloadingmenu && Downloads.websitedataread && Downloads.updatedataread)
			{
				Sound.LoadAll();
				font.lettermain.Clear();
				font.letterpause.Clear();

				if (selection == 0) //windowed
				{
					Main.screenwidthd = Main.resolutionsx[Main.resolution];
					Main.screenheightd = Main.resolutionsy[Main.resolution];
					graphics.PreferredBackBufferWidth = Main.screenwidthd + 2 * Main.sideborder;
					graphics.PreferredBackBufferHeight = Main.screenheightd;
					graphics.IsFullScreen = false;
					// In windowed mode, vsync is on for Auto and On and off otherwise.
					if (Main.vsync == Main.VSyncSetting.Auto || Main.vsync == Main.VSyncSetting.On)
						graphics.SynchronizeWithVerticalRetrace = true;
					else graphics.SynchronizeWithVerticalRetrace = false;
					graphics.ApplyChanges();
				}
				else //fullscreen
				{
					if (Main.usenativeres)
					{
						Main.screenwidthd = 800;
						Main.screenheightd = 600;
						graphics.PreferredBackBufferWidth = Main.screenwidthd;
						graphics.PreferredBackBufferHeight = Main.screenheightd;
					}
					else
					{
						// Fit Monitor keeps a 4:3 playfield at the monitor's full height and
						// borders the sides; at 1920x1080, width = 1440, sideborder = 240, and the
						// back buffer is 1920x1080.
						int screenwidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
						int screenheight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
						float pix2unit2 = 4f / 3f;
						int width = (int)(screenheight * pix2unit2);
						Main.sideborder = (screenwidth - width) / 2;
						Main.screenwidthd = width;
						Main.screenheightd = screenheight;
						graphics.PreferredBackBufferWidth = Main.screenwidthd + 2 * Main.sideborder;
						graphics.PreferredBackBufferHeight = Main.screenheightd;
					}
					graphics.IsFullScreen = true;
					// In full screen, Auto turns vsync off unless the time step is Variable.
					if (Main.vsync == Main.VSyncSetting.Off || (Main.vsync == Main.VSyncSetting.Auto && Main.timestep != Main.TimeStepSetting.Variable))
						graphics.SynchronizeWithVerticalRetrace = false;
					else graphics.SynchronizeWithVerticalRetrace = true;
					graphics.ApplyChanges();
				}

				// Sized to the back buffer, borders included.
				Main.finalbuffer = new DepthStencilBuffer(Main.device, Main.screenwidthd + 2 * Main.sideborder, Main.screenheightd, DepthFormat.Depth16);
				done = true;
				return;
			}
			else if (startedloading)
			{
				// While loading, menu input is ignored and only the animation advances.
				logopercent += 0.1f;
				return;
			}

			int oldselection = selection;

			// A mapped control counts only on the frame it becomes pushed and when its binding
			// name is not "R", the panic key; the arrow keys also count on their press edge.
			if (input.Down() == input.push && input.GetKeyName("Down", false) != "R" || input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down) && !input.prevkeystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down)) selection++;
			if (input.Up() == input.push && input.GetKeyName("Up", false) != "R" || input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up) && !input.prevkeystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Up)) selection--;
			if (currentpage == 0)
				selection = (int)MathHelper.Clamp(selection, 0, 3);
			else
				selection = (int)MathHelper.Clamp(selection, 0, 4);

			AppearEffect new_effect = AppearEffect.StretchVertical;
			AppearEffect old_effect = AppearEffect.Point;

			// by is the option's current value, and from is how many values it cycles through;
			// from defaults to 3 for graphics mode and vsync.
			byte by = 0;
			bool adjust = false;
			byte from = 3;
			if (selection == 2 && currentpage == 0)
			{
				adjust = true;
				by = (byte)Main.graphicmode;
			}
			if (selection == 0 && currentpage == 1)
			{
				adjust = true;
				by = (byte)Main.resolution;
				from = (byte)Main.resolutionsx.Length;
			}
			if (selection == 1 && currentpage == 1)
			{
				adjust = true;
				by = Main.usenativeres?(byte)1:(byte)0;
				from = 2;
			}
			if (selection == 2 && currentpage == 1)
			{
				adjust = true;
				by = (byte)Main.vsync;
			}
			if (selection == 3 && currentpage == 1)
			{
				adjust = true;
				from = 2;
				by = (byte)Main.timestep;
			}

			// For rows that can't be adjusted, adjust is false, by is 0 and the modulo keeps the
			// value at 0, so nothing changes.
			byte resolutiontoset = by;
			if (input.Right() == input.push || input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right) && !input.prevkeystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right))
			{
				if (adjust)
				{
					new_effect = AppearEffect.ScrollRight;
					old_effect = AppearEffect.ScrollRight;
					resolutiontoset++;
				}
			}
			if (input.Left() == input.push || input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left) && !input.prevkeystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left))
			{
				if (adjust)
				{
					new_effect = AppearEffect.ScrollLeft;
					old_effect = AppearEffect.ScrollLeft;
					// Adding from - 1 and then taking the modulo steps back one with wraparound
					// without a negative byte: with from = 3 and by = 0, 0 + 2 = 2.
					resolutiontoset += (byte)(from - 1);
				}
			}

			resolutiontoset %= from;

			if (selection == 2 && currentpage == 0)
				Main.graphicmode = (Main.GraphicMode)resolutiontoset;
			if (selection == 0 && currentpage == 1)
				Main.resolution = resolutiontoset;
			if (selection == 1 && currentpage == 1)
				Main.usenativeres = resolutiontoset > 0;
			if (selection == 2 && currentpage == 1)
				Main.vsync = (Main.VSyncSetting)resolutiontoset;
			if (selection == 3 && currentpage == 1)
				Main.timestep = (Main.TimeStepSetting)resolutiontoset;

			// Slot 0 holds the selected row and slot selection + 1 holds the gray copy of the
			// newly selected row; both are erased before old and new are redrawn.
			if (selection != oldselection || resolutiontoset != by)
			{
				font.EraseStrings(0, 0, new_effect, 0f);
				font.EraseStrings(0, selection + 1, old_effect, 0f);
				DrawChoice(currentpage, oldselection, false, font, old_effect);
				DrawChoice(currentpage, selection, true, font, new_effect);
			}


			if (input.Select() == input.push && input.GetKeyName("Jump", false) != "R" || input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter) && !input.prevkeystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter))
			{
				if (currentpage == 0)
				{
					// Either start choice begins loading; Update later reads selection 0 as
					// windowed and anything else as full screen.
					if (selection == 0 || selection == 1)
					{
						startedloading = true;

						font.EraseStrings(0, -1, AppearEffect.StretchVertical, 1f);
						font.UseAltFont(1);
						font.DrawStringCenter(0, 0, "Loading kitty...", new Vector2(200, 60), Color.White, 40, 40, AppearEffect.Matrix, 0.4f, FontEffect.Flame);

						main.InitMain();
						// InitMain runs first on this thread, then LoadContentThread loads in the
						// background while Update keeps animating.
						contentLoadThread = new Thread(LoadContentThread);
						contentLoadThread.IsBackground = true;
						contentLoadThread.Priority = ThreadPriority.AboveNormal;
						contentLoadThread.Start();
					}
				}

				// Advanced Options opens page 1 at its first row, and Back returns to page 0 with
				// Advanced Options highlighted.
				if (currentpage == 0 && selection == 3)
				{
					selection = 0;
					DrawInitialChoices(1);
				}
				else if (currentpage == 1 && selection == 4)
				{
					selection = 3;
					DrawInitialChoices(0);
				}

				// Keeps the same press from acting again on the freshly drawn page.
				input.DisableInputForFrames(5);
			}

			if (input.keystate.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.R) && !resetted)
			{
				restarttime++;
				// After 180 held frames, options are reset and the current page is redrawn to show
				// the default values.
				if (restarttime == 180)
				{
					Main.ResetOptions();
					DrawInitialChoices(currentpage);
					resetted = true;
				}
			}
			else restarttime = 0;
		}

		/// <summary>
		/// Sets finishedloadingmenu between the two loads, so Update can leave the menu before
		/// players and enemies have finished loading.
		/// </summary>
		static void LoadContentThread()
		{
			main.LoadStuff();
			finishedloadingmenu = true;
			Thread.Sleep(1000);
			main.LoadPlayerAndEnemies(false);
			finishedloadingeverything = true;
		}

		static void DrawChoice(int page, int i, bool selected, Font font, AppearEffect effect)
		{
			string lstring = "";
			string rstring = "";
			// Only adjustable rows get L/R arrow markers, and only while selected.
			if ((page == 0 && i == 2) || (page == 1 && i != 4))
			{
				if (selected == true)
				{
					lstring = font.L() + " ";
					rstring = " " + font.R();
				}
			}
			// Page 0's last row sits 60 pixels lower to make room for the graphics description;
			// page 1 rows shift down 10. Page 0 row 3 lands at 32 + 120 + 60 = 212.
			int extray = 0;
			if (page == 0 && i == 3)
				extray += 60;
			if (currentpage == 1)
				extray += 10;
			choices[2] = "Graphics: " + graphicsmodes[(int)Main.graphicmode];
			string text;
			if (currentpage == 0)
				text = choices[i];
			else
				text = page2[i];
			if (currentpage == 1 && i == 0)
			{
				text += Main.resolutionsx[Main.resolution] + "x" + Main.resolutionsy[Main.resolution];
				if (Main.resolution == Main.defaultresolution)
					text += " default";
			}
			if (currentpage == 1 && i == 1)
			{
				if (Main.usenativeres)
					text += "Native Resolution";
				else text += "Fit Monitor";
			}
			if (currentpage == 1 && i == 2)
				text += Main.vsync;
			if (currentpage == 1 && i == 3)
				text += Main.timestep;
			int xsize = 32;
			if (page == 0 && i == 3)
				xsize = 24;
			int xsize2 = xsize;
			// Narrows the first size argument to fit the longer text that " default" adds.
			if (currentpage == 1 && i == 0 && Main.resolution == Main.defaultresolution)
				xsize2 = 29;
			// The selected row is drawn into slot 0 and the others into slot i + 1, which is the
			// slot layout that Update's erase calls rely on.
			font.DrawStringCenter(0, (selected ? 0 : i + 1), lstring + text + rstring, new Vector2(200, 32 + i * 40 + extray), selected ? Color.White : Color.Gray, xsize2, xsize, effect, 0f, selected ? FontEffect.Outline : FontEffect.None);

			// Slot 12 holds the description; it is cleared whenever row 2 is drawn on either page,
			// but it is refilled only on page 0.
			if (i == 2)
			{
				font.EraseStrings(0, i + 10, effect, 0f);
				if (page == 0)
				{
					List<string> splittext = Font.SplitString(graphicsmodesdesc[(int)Main.graphicmode], 380, 24);
					for (int x = 0; x < splittext.Count(); ++x)
						font.DrawStringCenter(0, i + 10, splittext[x], new Vector2(200, 140 + x * 20), selected ? Color.White : Color.Gray, 24, 24, effect, 0f, FontEffect.None);
				}
			}
		}
		public static void Draw(SpriteBatch spriteBatch, Font font, Texture2D background, Texture2D penguin)
		{
			spriteBatch.Begin();
			spriteBatch.GraphicsDevice.Clear(ClearOptions.Target, bgcolor, 1f, 0);
			Rectangle rec = new Rectangle(bgnum1 % 10 * 80, bgnum1 / 10 * 80, 80, 80);
			// Layer 1 scrolls left one pixel every 3 frames, and layer 2 scrolls up every 4; the
			// tile step is 80, so the offset wraps cleanly.
			for (int i = 0 - frame / 3 % 80; i < 500; i += 80)
			{
				for (int j = 0; j < 300; j += 80)
				{
					spriteBatch.Draw(background, new Rectangle(i, j, 80, 80), rec, new Color((byte)0, (byte)0, (byte)0, (byte)200));
				}
			}
			rec = new Rectangle(bgnum2 % 10 * 80, bgnum2 / 10 * 80, 80, 80);
			for (int i = 0; i < 500; i += 80)
			{
				for (int j = 0 - frame / 4 % 80; j < 300; j += 80)
				{
					spriteBatch.Draw(background, new Rectangle(i, j, 80, 80), rec, new Color((byte)0, (byte)0, (byte)0, (byte)200));
				}
			}

			bool first = true;

			// The seed depends only on values fixed at Init, so every frame replays the same
			// sequence and each penguin keeps its look.
			Random r = new Random(bgnum1 * 139 + bgnum2 * 104 + bgcolor.R * 100 + bgcolor.G * 1402 + bgcolor.B * 1020);
			// The lead penguin starts at -40 and advances with logopercent; one more appears
			// behind it for every 80 pixels it has moved.
			for (int i = (int)(-40 + logopercent * 11); i >= -40; i -= 80)
			{
				// Every iteration makes the same six draws, including the left operand of the &&
				// below, so the values for penguin k never shift as more penguins are added.
				int col = r.Next(1, 3);
				if (r.Next(0, 3) > 0) col = 0;
				if (r.Next(0, 2) > 0 && col == 2) col = 0;
				if (r.Next(0, 50) == 0) col = 3;
				float size = ((float)r.NextDouble() * 1.5f - 0.5f);
				float rot = (float)r.NextDouble() * (float)Math.PI * 2;
				if(first)
				{
					col = 0;
					first = false;
					size = 0f;
				}
				// The lead penguin, and any penguin of type 3, never hops.
				if (size < 0 || col == 3) size = 0f;
				// A sprite at x = 440 or beyond is fully past the 400-wide screen.
				if(i <= 440)
				{
					// The animation frame follows x and is brought into the range 0 to 29: at i =
					// -40, -16 % 30 = -16, which becomes 14.
					int t = (int)(i / 2.5f) % 30;
					for (; t < 0; t += 30) ;
					float size2 = 0.5f;
					if (col == 1)
						size2 = 0.25f;
					if (col == 2)
						size2 = 0.7f;
					int by = 250;
					if (col == 3)
					{
						by = 40;
						t = 29 - t;
					}
					float add = size;
					// Hop height falls as the penguin moves right, and the abs of the sine makes
					// it bounce; add only changes the bounce frequency.
					size -= i / 600.0f;
					if (size < 0) size = 0f;
					else size *= (float)Math.Abs(Math.Sin(i * MathHelper.Lerp(0.06f, 0.03f, add) + rot));
					spriteBatch.Draw(penguin, new Vector2(i, (by - size2 * 40 - size * 100)), new Rectangle(t % 8 * 128, t / 8 * 128, 128, 128), Color.White, 0f, new Vector2(64f, 64f), size2, SpriteEffects.FlipHorizontally, 0f);
				}
			}

			font.DrawAllStrings(0);

			// At logopercent 0 the bar's top sits at y = 233; as loading continues it slides off
			// the bottom of the 270-high window.
			int extray = (int)(logopercent * 40) + 40;
			Color color = Color.Gray;
			// While R is held, the text blinks every 5 frames and fades toward red over the
			// 180-frame countdown.
			if (!resetted && restarttime % 10 >= 5) color = Color.White;
			color = Color.Lerp(color, Color.Red, restarttime / 180f);
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 193 + extray, 400, 50), Color.Black);
			spriteBatch.Draw(Main.whitepixel, new Rectangle(0, 193 + extray, 400, 2), Color.White);
			if (!resetted)
			{
				font.DrawStringOneFrame("!!", new Vector2(10, 198 + extray), color, 30, 30);
				font.DrawStringOneFrame("Panic button: hold \"R\" for three seconds to", new Vector2(35, 195 + extray), color, 20, 20);
				font.DrawStringOneFrame("reset all options and controls to default.", new Vector2(35, 210 + extray), color, 20, 20);
			}
			else font.DrawStringCenterOneFrame("Options reset.", new Vector2(200, 197 + extray), color, 30, 30);

			spriteBatch.End();
		}
	}
}
