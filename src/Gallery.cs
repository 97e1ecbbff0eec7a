/*
 * Runs a picture gallery screen that shows either a fixed table of built-in art loaded through a
 * ContentManager or the image files found in a screenshot folder, laid out as pages of thumbnail
 * cells. Init fills the pictures list and builds the first page of Picture cells. Each frame,
 * Update reads input to move the cursor, turn pages, open an enlarged view with flipping and zoom,
 * or open a window showing a picture's unlock requirement. Draw then renders the grid, the
 * scrollbar, the enlarged pictures and the instruction text from the state Update left behind. All
 * state is static and is also read and written by a background thread that loads screenshot
 * textures near the cursor, and lock state for built-in pictures comes from achievements.
 */
namespace kitty {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using System.IO;
	using ICSharpCode.SharpZipLib.Zip;
	using Microsoft.Xna.Framework.Storage;

	internal static class Gallery {
		/// <summary>
		/// Created by Init with the gallery content folder as its root; Unload releases everything
		/// loaded through it.
		/// </summary>
		public static ContentManager Content;
		/// <summary>
		/// One texture per picture index. In screenshot mode every slot starts as the shared white
		/// pixel and is replaced when LoadScreenshot reads the file.
		/// </summary>
		public static List<Texture2D> pictures;
		/// <summary>
		/// Filenames of built-in pictures that have been opened; a picture whose filename is absent
		/// here gets the flashing "new" marker.
		/// </summary>
		public static List<string> viewedpictures = new List<string>();
		/// <summary>
		/// Cursor column (0 to numperrow - 1), row and page; the picture index is menux + menuy *
		/// numperrow + menuz * numperpage, e.g. column 2, row 1, page 3 gives 2 + 4 + 36 = 42.
		/// </summary>
		static int menux;
		static int menuy;
		static int menuz;
		/// <summary>
		/// Thumbnail bounding box before the highlight enlargement in Picture.Draw.
		/// </summary>
		static int maxwidth = 140;
		static int maxheight = 120;
		/// <summary>
		/// Four cells per row and twelve per page, so each page has three rows.
		/// </summary>
		static int numperrow = 4;
		static int numperpage = 12;
		static int spacingx = 154;
		static int spacingy = 154;
		static int starty = 110;
		/// <summary>
		/// Fit box for the enlarged view, leaving a 20-pixel margin on each side; read from Main's
		/// screen size when the class is first initialised.
		/// </summary>
		static int maxwidthbig = Main.screenwidth - 40;
		static int maxheightbig = Main.screenheight - 40;
		static int numpictures;
		/// <summary>
		/// Cells of the current page; pictureobjfade keeps the previous page's cells so they can
		/// fade out after a page turn.
		/// </summary>
		static Picture[] pictureobj;
		static Picture[] pictureobjfade;
		static int frame;
		static int menuzlast;
		/// <summary>
		/// Sign of the last page change (+1 forward, -1 back, 0 none); Picture.Draw uses it to
		/// slide cells vertically.
		/// </summary>
		static int pageturndirection;
		/// <summary>
		/// Index 1 is the picture shown in the enlarged view and index 0 is the one fading out
		/// after a flip; currentpicrect and currentpicwidths use the same two slots.
		/// </summary>
		static int[] currentpic;
		static bool viewingpic;
		/// <summary>
		/// Index 0 is the outgoing picture's opacity, index 1 the incoming one's and index 2 the
		/// dark overlay behind the enlarged view.
		/// </summary>
		static float[] picalpha;
		static int[] currentpicwidths;
		static float descalpha;
		static float instructionalpha;
		static bool descactive;
		static bool zoomedin;
		/// <summary>
		/// The current pan offset eases toward zoomviewscrolltarget a quarter of the remaining
		/// distance each frame.
		/// </summary>
		static Vector2 zoomviewscroll = Vector2.Zero;
		static Vector2 zoomviewscrolltarget = zoomviewscroll;
		/// <summary>
		/// 0 draws the enlarged picture fitted to the screen and 1 draws it at its own pixel size.
		/// </summary>
		static float zoompercent;
		/// <summary>
		/// -1, 0 or 1; sets which way the enlarged pictures slide while they cross-fade.
		/// </summary>
		static int scrolldirection;
		static float scrollpercent;
		/// <summary>
		/// X, Y, width and height of the two enlarged pictures, recomputed every Update.
		/// </summary>
		static Vector4[] currentpicrect;
		static Texture2D lockedtex1;
		static Texture2D lockedtex2;
		/// <summary>
		/// Set by UpdateTextWidth; true only when the picture is larger than the fit box, so
		/// zooming would show more detail.
		/// </summary>
		static bool zoomable;
		static string unlocktext;
		static string unlocktext2;
		static string unlocktext3;
		static bool unlockscreen;
		static float unlockalpha;
		static Color bgcolor1 = Color.White;
		static Color bgcolor2 = new Color((byte)150, (byte)200, (byte)255, (byte)255);
		static public bool isScreenshotMode;
		/// <summary>
		/// File paths from the screenshot folder and, per picture slot, whether that slot has been
		/// processed by LoadScreenshot.
		/// </summary>
		static public string[] screenshotnames;
		static public bool[] screenshotloaded;
		static System.Threading.Thread thread;

		/// <summary>
		/// Must run before Update or Draw, since it creates the lists and the first page of cells
		/// they index.
		/// </summary>
		public static void Init(IServiceProvider thing, bool isScreenshots, Font font) {
			isScreenshotMode = isScreenshots;
			Content = new ContentManager(thing);
			Content.RootDirectory = "Content\\gallery";
			numpictures = 0;
			pictures = new List<Texture2D>();

			if (!isScreenshotMode)
			{
				numpictures = 0;
				// Each info entry's first field is the content asset name, so pictures[i] matches
				// info[i].
				while (numpictures < info.Length)
				{
					pictures.Add(Content.Load<Texture2D>(Info(numpictures, "filename")));
					numpictures++;
				}
			}
			else
			{
				// Every file in the folder gets a slot, with a placeholder texture until the
				// loader thread reads it.
				screenshotnames = Directory.GetFiles(Main.screenshotpath);
				for (int i = 0; i < screenshotnames.Length; i++)
				{
					pictures.Add(Main.whitepixel);
				}
				numpictures = screenshotnames.Length;
				screenshotloaded = new bool[numpictures];
			}
			#region Initialize Variables
			menux = 0;
			menuy = 0;
			menuz = 0;
            menuzlast = 0;
            frame = 0;
			currentpic = new int[2];
			currentpicrect = new Vector4[2];
			currentpicwidths = new int[2];
			picalpha = new float[3];
			viewingpic = false;
			descalpha = 0;
			instructionalpha = 0;
			descactive = true;
			zoomedin = false;
			zoomviewscroll = Vector2.Zero;
			zoomviewscrolltarget = zoomviewscroll;
			zoompercent = 0;
			unlockscreen = false;
			unlockalpha = 0;
			lockedtex1 = Content.Load<Texture2D>("gallerylock");
			lockedtex2 = Content.Load<Texture2D>("gallerylock2");
			scrollpercent = 0;
			// An empty array here means CreatePictureList moves nothing into pictureobjfade, so no
			// old page fades out on entry.
			pictureobj = new Picture[0];
			CreatePictureList();
			#endregion
			if (isScreenshotMode)
			{
				// The folder path is wrapped and queued as persistent text in font layer 2, which
				// Draw renders each frame and the Back handler erases.
				List<string> lines = Font.SplitStringEven(@"Screenshot folder path: " + Main.screenshotpath, Main.screenwidth - 180, 26);
				for (int i = 0; i < lines.Count(); i++)
				{
					font.DrawString(2, 0, lines[i],
						new Vector2(Main.screenwidth / 2 - 65 - 310, 520 + (i * 24)), Color.White, 26, 26, AppearEffect.StretchVertical, 0.2f, FontEffect.None);
				}
				//load in screenshots
				thread = new System.Threading.Thread(LoadScreenshotThread);
				thread.IsBackground = true;
				thread.Start();
			}
		}
		/// <summary>
		/// Rebuilds the current page's twelve cells from menuz and moves the old cells into the
		/// fade-out array. Slots past the last picture get locked, empty placeholders that
		/// Picture.Draw skips.
		/// </summary>
		static void CreatePictureList() {
			pictureobjfade = pictureobj;
			Picture[] pagecells = new Picture[numperpage];
			for (int i = 0; i < numperpage; i++) {
				// For example, cell 5 on page 2 maps to picture 5 + 2 * 12 = 29.
				int pictureindex = i + menuz * numperpage;
				if (i + menuz * numperpage < pictures.Count()) {
					pagecells[i] = new Picture(pictures[pictureindex], pictureindex, i % numperrow, i / numperrow);
				}
				else {
					pagecells[i] = new Picture(i, i % numperrow, i / numperrow);
				}
			}
			pictureobj = pagecells;
			// Computed before menuzlast is updated; the first call after Init yields 0.
			pageturndirection = Math.Sign(menuz - menuzlast);
			menuzlast = menuz;
		}

		/// <summary>
		/// Returns true when slot i had not been processed and now has been, false when i is out of
		/// range or already loaded; the loader thread relies on this to stop after one load per
		/// pass.
		/// </summary>
		static bool LoadScreenshot(int i)
		{
			if (i < 0 || i >= numpictures) return false;
			if (!screenshotloaded[i])
			{
				lock (pictures[i])
				{
					try
					{
						// Slots map to the file list in reverse order: with 10 files, slot 0 reads
						// screenshotnames[9].
						pictures[i] = Texture2D.FromFile(Main.device, screenshotnames[numpictures - i - 1]);
					}
					catch (Exception)
					{
						// A file that fails to load is still marked as processed, so it is not
						// retried and its slot keeps the placeholder.
						screenshotloaded[i] = true;
						return true;
					}
					screenshotloaded[i] = true;
					// Position of the picture within its page; the cell is only updated if it
					// still shows picture i.
					int j = i % numperpage;
					//This is so we don't end up overriding stuff from other pages. I could've just cleared the list but whatever.
					lock (pictureobj[j]) if (pictureobj[j].picturenum == i)
					{
						pictureobj[j].texture = pictures[i];
						pictureobj[j].empty = false;
					}
				}
				return true;
			}
			return false;
		}

		static void LoadScreenshotThread()
		{
			thread.Priority = System.Threading.ThreadPriority.Lowest;
			while (true)
			{
				// This restarts every pass from the cursor's picture. Each pass loads at most one
				// screenshot, because LoadScreenshot returns true only when it handled an unloaded
				// slot (loaded, or found unreadable).
				int start = menuz * numperpage + menuy * numperrow + menux;
				// The probe order around start is start, start+1, start-1, start+2, start-2 and so
				// on, until a slot is loaded or the probe reaches the end of the page after the
				// current one; negative and out-of-range probes just return false.
				int direction = 1;
				while (!LoadScreenshot(start) && start < (menuz + 2) * numperpage)
				{
					start += direction;
					direction = -direction - Math.Sign(direction); //1 -2 3 -4 5 -6 7
				}
			}
		}

		public static void Exit() {
		}
		/// <summary>
		/// Disposes the two lock textures and everything loaded through Content; Init must run
		/// again before the gallery is used.
		/// </summary>
		public static void Unload() {
			pictures = new List<Texture2D>();
			pictureobj = new Picture[0];
			lockedtex1.Dispose();
			lockedtex2.Dispose();
			Content.Unload();
		}
		public static void Update(Input input, Font font) {
			// Opacities ease by a fraction of the remaining distance each frame, e.g. opening from
			// 0 gives 0.333, then 0.556, then 0.704.
			if (!unlockscreen) unlockalpha -= unlockalpha / 3;
			if (unlockscreen) {
				unlockalpha += (1 - unlockalpha) / 3;
				// While the unlock window is up, only Select or Back is handled, and either one
				// closes it.
				if (input.Select() == input.push || input.Back() == input.push) unlockscreen = false;
			}
			else if (!viewingpic) {
				// Leaving the gallery erases the path text, switches to the main menu and stops
				// the loader thread.
				if (input.Back() == input.push) {
					font.EraseStrings(2, 0, AppearEffect.StretchVertical, 1);
					Main.nextmode = Main.GameMode.MainMenu;
					if (thread != null)
					{
						thread.Abort();
						thread = null;
					}
					Exit();
				}
				// The previous position is needed to detect a move for the sound and to restore
				// the column after a blocked move.
				int lastx = menux, lasty = menuy, lastz = menuz;
				if (input.RightRepeat()) menux++;
				if (input.LeftRepeat()) menux--;
				if (input.DownRepeat()) menuy++;
				if (input.UpRepeat()) menuy--;

				int picnum = menux + menuy * numperrow + menuz * numperpage;
				bool nextpage = false;
				// If the move lands past the last picture, the cursor steps back in reading order
				// until it is on a real picture; with 14 pictures, moving right from column 1 of
				// row 0 on page 1 gives index 14 and steps back to column 1.
				while (picnum >= numpictures)
				{
					nextpage = true;
					menux--;
					if (menux < 0) {
						menux = numperrow - 1;
						menuy--;
					}
					picnum = menux + menuy * numperrow + menuz * numperpage;
					if (isScreenshotMode) LoadScreenshot(picnum);
				}
				// When stepping back ends on the row the cursor started from, the old column is
				// restored, so a blocked move leaves the cursor where it was.
				if (nextpage && menuy == lasty) menux = lastx;
				// Moving below the last row turns to the next page and moving above the first row
				// turns back, except at the ends, where the clamps below keep the cursor on the
				// page.
				if (menuy >= numperpage / numperrow && !LastPage()) {
					menuz++;
					CreatePictureList();
					menuy = 0;
				}
				if (menuy < 0 && !FirstPage()) {
					menuz--;
					CreatePictureList();
					menuy = numperpage / numperrow - 1;
				}
				menux = (int)MathHelper.Clamp(menux, 0, numperrow - 1);
				menuy = (int)MathHelper.Clamp(menuy, 0, numperpage / numperrow - 1);
				if (menux != lastx || menuy != lasty || menuz != lastz) Sound.Play("menumove", 1f);

				// In built-in mode Grab opens the requirement window for any cell, locked or not;
				// the "None" case is shown without quotes.
				if (input.Grab() == input.push && !isScreenshotMode) {
					int cellindex = menux + menuy * numperrow;
					unlockscreen = true;
					if (pictureobj[cellindex].unlockname == "None") unlocktext = @"Unlock Challenge: " + pictureobj[cellindex].unlockname;
					else unlocktext = @"Unlock Challenge: """ + pictureobj[cellindex].unlockname + @"""";
					unlocktext2 = pictureobj[cellindex].unlockstring;
					unlocktext3 = pictureobj[cellindex].unlockprogress;
				}
				else if (input.Select() == input.push) {
					// Select on a locked cell shows its requirement instead of opening it.
					int cellindex = menux + menuy * numperrow;
					if (pictureobj[cellindex].locked) {
						unlockscreen = true;
						if (pictureobj[cellindex].unlockname == "None") unlocktext = @"Unlock Challenge: " + pictureobj[cellindex].unlockname;
						else unlocktext = @"Unlock Challenge: """ + pictureobj[cellindex].unlockname + @"""";
						unlocktext2 = pictureobj[cellindex].unlockstring;
						unlocktext3 = pictureobj[cellindex].unlockprogress;
					}
					else {
						// cellindex is a page-relative index, but it is compared with the total picture
						// count here.
						if (cellindex < numpictures)
						{
							if (isScreenshotMode) LoadScreenshot(cellindex + numperpage * menuz);
							Sound.Play("menuselect", 1f);
							// The enlarged view uses the absolute picture index, while the cell
							// arrays use the page-relative one.
							currentpic[1] = cellindex + menuz * numperpage;
							viewingpic = true;
							scrolldirection = 0;
							descactive = true;
							pictureobj[cellindex].SetViewed();
							UpdateTextWidth();
						}
					}
				}
				// On the grid the instructions fade in and all enlarged-view opacities fade out.
				instructionalpha += (1 - instructionalpha) / 5;
				for (int i = 0; i < 3; i++) {
					picalpha[i] -= picalpha[i] / 5;
				}
			}
			else {
				// The overlay and incoming picture fade in and the outgoing picture fades out by a
				// fifth of the remaining distance each frame.
				picalpha[2] += (1 - picalpha[2]) / 5;
				picalpha[0] -= picalpha[0] / 5;
				picalpha[1] += (1 - picalpha[1]) / 5;
				// Screenshots never enter the zoomed branch, so flipping, the info toggle and
				// closing stay available in that mode.
				if (!zoomedin || isScreenshotMode) {
					if (descactive) {
						descalpha += (1 - descalpha) / 5;
						instructionalpha += (1 - instructionalpha) / 5;
					}
					else {
						descalpha -= descalpha / 5;
						instructionalpha -= instructionalpha / 5;
					}
					if (input.Right() == input.push) NextPic(1);
					if (input.Left() == input.push) NextPic(-1);

					// Zooming is offered only when the picture is larger than the fit box.
					if (input.Select() == input.push && zoomable && !isScreenshotMode) {
						zoomviewscrolltarget = Vector2.Zero;
						zoomedin = true;
					}
					else if (input.Grab() == input.push) {
						descactive = !descactive;
					}
					else if (input.Back() == input.push || (isScreenshotMode && input.Select() == input.push)) {
						Sound.Play("menuselect", 1f);
						viewingpic = false;
						scrolldirection = 0;
					}
					// Pinning zoompercent to 1 makes screenshots draw at their own pixel size.
					if (isScreenshotMode) zoompercent = 1;
					else
					{
						zoompercent -= zoompercent / 4;
					}
				}
				else {
					descalpha -= descalpha / 5;
					instructionalpha -= instructionalpha / 5;
					// Zoom eases in by a quarter of the remaining distance and snaps to exactly 1
					// once within 0.02.
					zoompercent += (1 - zoompercent) / 4;
					if (Math.Abs(zoompercent - 1) < 0.02f) zoompercent = 1;
					float zoomscrollspeed = 4;
					// Holding a direction pans the picture the opposite way by 4 pixels a frame,
					// so pressing right reveals more of its right side.
					if (input.Right() == input.hold) zoomviewscrolltarget.X -= zoomscrollspeed;
					if (input.Left() == input.hold) zoomviewscrolltarget.X += zoomscrollspeed;
					if (input.Down() == input.hold) zoomviewscrolltarget.Y -= zoomscrollspeed;
					if (input.Up() == input.hold) zoomviewscrolltarget.Y += zoomscrollspeed;
					// Half the amount by which the picture overflows the screen, divided as
					// integers; the pan is clamped to that plus 50 pixels of margin, e.g. a
					// 1000-pixel-wide picture on an 800-pixel screen gives xrange 100 and a target
					// between -150 and 150.
					float xrange = (pictures[currentpic[1]].Width - Main.screenwidth) / 2;
					float yrange = (pictures[currentpic[1]].Height - Main.screenheight) / 2;
					// A picture more than 100 pixels narrower than the screen cannot be panned on
					// that axis.
					if (xrange < -50) zoomviewscrolltarget.X = 0;
					else zoomviewscrolltarget.X = (float)Math.Round(MathHelper.Clamp(zoomviewscrolltarget.X, -xrange - 50, xrange + 50));
					if (yrange < -50) zoomviewscrolltarget.Y = 0;
					else zoomviewscrolltarget.Y = (float)Math.Round(MathHelper.Clamp(zoomviewscrolltarget.Y, -yrange - 50, yrange + 50));
					// Leaving zoom recentres the pan, and zoompercent eases back to 0 in the
					// unzoomed branch.
					if (input.Select() == input.push || input.Back() == input.push) {
						zoomviewscrolltarget = Vector2.Zero;
						zoomedin = false;
					}
				}
				zoomviewscroll += (zoomviewscrolltarget - zoomviewscroll) / 4;
			}
			// Current-page cells track the cursor and fade in; old-page cells get an impossible
			// position so none is focused, and they fade out.
			for (int i = 0; i < numperpage; i++) {
				pictureobj[i].Update(menux, menuy, true);
			}
			for (int i = 0; i < pictureobjfade.Length; i++) {
				pictureobjfade[i].Update(-1, -1, false);
			}
			// The scrollbar target is the page's fraction of the last page index, and
			// scrollpercent moves toward it by a twelfth of one page step each frame. With 40
			// pictures, maxpage is 3, each page is 1/3 and the step is 1/36, so a page turn takes
			// 12 frames.
			int maxpage = (int)Math.Ceiling(((float)numpictures / numperpage)) - 1;
			float percent = maxpage > 0 ? (float)menuz / maxpage : 0;
			float scrollamount = (1f / 12f) / maxpage;
			if ((float)Math.Abs(scrollpercent - percent) < scrollamount) scrollpercent = percent;
			else if (scrollpercent < percent) scrollpercent += scrollamount;
			else scrollpercent -= scrollamount;
			#region Set rectangle values for the picture
			// Both the current and the outgoing picture get a rectangle, so the flip cross-fade
			// can draw both.
			for (int i = 0; i < 2; i++) {
				int picwidth = pictures[currentpic[i]].Width;
				int picheight = pictures[currentpic[i]].Height;
				// The box grows from the fit box at zoom 0 to the picture's own size at zoom 1.
				int width = (int)MathHelper.Lerp(maxwidthbig, picwidth, zoompercent);
				int height = (int)MathHelper.Lerp(maxheightbig, picheight, zoompercent);
				// Fits the picture's aspect ratio inside the box and rounds the derived side up to
				// an even number. At zoom 0 on an 800x600 screen, a 1600x900 picture in the
				// 760x560 box gives height (int)427.5 = 427, raised to 428, and width 760.
				if ((float)picwidth / (float)width > (float)picheight / (float)height) {
					picheight = (int)(picheight * ((float)width / (float)picwidth));
					if (picheight % 2 == 1) picheight++;
					picwidth = width;
				}
				else {
					picwidth = (int)(picwidth * ((float)height / (float)picheight));
					if (picwidth % 2 == 1) picwidth++;
					picheight = height;
				}
				// A picture smaller than the fitted size keeps its own size, so it is never scaled
				// up.
				if (pictures[currentpic[i]].Width < picwidth || pictures[currentpic[i]].Height < picheight) {
					picwidth = pictures[currentpic[i]].Width;
					picheight = pictures[currentpic[i]].Height;
				}
				// Centred on the screen, then shifted by the eased pan offset.
				currentpicrect[i] = new Vector4(Main.screenwidth / 2 - picwidth / 2, Main.screenheight / 2 - picheight / 2, picwidth, picheight);
				currentpicrect[i].X += (int)zoomviewscroll.X;
				currentpicrect[i].Y += (int)zoomviewscroll.Y;
			}
			#endregion
			frame++;
		}
		/// <summary>
		/// Moves the enlarged view to the nearest unlocked picture in the given direction and does
		/// nothing if none exists before either end. Locked pictures are skipped by building a
		/// temporary Picture, whose constructor works out lock state from achievements.
		/// </summary>
		public static void NextPic(int direction) {
			scrolldirection = direction;
			int nextpic = menux + menuy * numperrow + menuz * numperpage;
			nextpic += direction;
			while (nextpic >= 0 && nextpic < numpictures && new Picture(pictures[0], nextpic, 0, 0).locked) nextpic += direction;
			// The current picture becomes the fully visible outgoing one and the new picture
			// starts invisible, and Update eases both.
			if (nextpic >= 0 && nextpic < numpictures) {
				picalpha[0] = 1;
				currentpic[0] = currentpic[1];
				picalpha[1] = 0;
				currentpicwidths[0] = currentpicwidths[1];
				currentpic[1] = nextpic;
				currentpic[1] = (currentpic[1] + numpictures) % numpictures;
				// The grid cursor and page follow the new picture, e.g. picture 25 gives page 2,
				// column 1, row 0; the page cells are rebuilt only when the page changes.
				menux = currentpic[1] % numperpage % numperrow;
				menuy = currentpic[1] % numperpage / numperrow;
				int lastpage = menuz;
				menuz = currentpic[1] / numperpage;
				if (menuz != lastpage) CreatePictureList();
				pictureobj[menux + menuy * numperrow].SetViewed();
				UpdateTextWidth();
				Sound.Play("menumove", 1f);
			}
		}
		/// <summary>
		/// Works out the fitted width of the current picture at zoom 0 for wrapping its
		/// description, and whether zooming is allowed.
		/// </summary>
		static void UpdateTextWidth() {
			int width = pictures[currentpic[1]].Width;
			int height = pictures[currentpic[1]].Height;
			if ((float)width / (float)maxwidthbig > (float)height / (float)maxheightbig) {
				height = (int)(height * ((float)maxwidthbig / (float)width));
				if (height % 2 == 1) height++;
				width = maxwidthbig;
			}
			else {
				width = (int)(width * ((float)maxheightbig / (float)height));
				if (width % 2 == 1) width++;
				height = maxheightbig;
			}
			// If the picture is smaller than its fitted size, its own width is used and zooming is
			// turned off.
			if (pictures[currentpic[1]].Width < width || pictures[currentpic[1]].Height < height) {
				width = pictures[currentpic[1]].Width;
				zoomable = false;
			}
			else zoomable = true;
			currentpicwidths[1] = width;
		}

		public static bool FirstPage() {
			return menuz == 0;
		}
		public static bool LastPage() {
			// The last page index is ceiling(count / 12) - 1, e.g. 3 for 40 pictures.
			return menuz == Math.Ceiling((((float)numpictures / numperpage))) - 1;
		}

		/// <summary>
		/// Draws in layers: the persistent top text, the grid panel, old then new page cells, the
		/// scrollbar, the dark overlay, the enlarged pictures with their text, the unlock window
		/// and the instruction text.
		/// </summary>
		public static void Draw(GameTime gameTime, SpriteBatch spriteBatch, Input input, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Texture2D scrollbar, Font font, Effect circuitEffect2, Effect textEffect, Texture2D textbg, Texture2D circuitgraphic, Texture2D imgnew) {
			#region Draw Top Text
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			textEffect.Begin();
			textEffect.CurrentTechnique.Passes[0].Begin();
			// Layer 2 holds the text queued by Init, such as the screenshot folder path.
			font.DrawAllStrings(2);
			textEffect.CurrentTechnique.Passes[0].End();
			textEffect.End();
			spriteBatch.End();
			#endregion
			#region Draw Background
			int top = 30;
			int bottom = 500;
			int scrollbarheight = 32;
			int scrollbarwidth = 700;
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			// A translucent dark panel behind the grid that also spans the scrollbar column.
			spriteBatch.Draw(whitepixel, new Rectangle(0, top, scrollbarwidth + scrollbarheight, bottom - top), new Color((byte)0, (byte)0, (byte)40, (byte)150));
			spriteBatch.Draw(whitepixel, new Rectangle(0, top, scrollbarwidth, 2), new Color(1f, 1f, 1f, 0.7f));
			spriteBatch.Draw(whitepixel, new Rectangle(0, bottom - 2, scrollbarwidth, 2), new Color(1f, 1f, 1f, 0.7f));
			#endregion
			#region Draw Pictures
			// Old-page cells go first, so the incoming page is drawn over them.
			for (int i = 0; i < pictureobjfade.Length; i++) {
				pictureobjfade[i].Draw(spriteBatch, whitepixel, gradienttrans, gradientmirror, imgnew, font);
			}
			int y, x, cellindex;
			// Draws the twelve cells, then the focused cell a second time, so its enlarged
			// highlight sits on top of its neighbours.
			for (int k = 0; k < numperpage + 1; k++) {
				cellindex = k;
				x = k % numperrow;
				y = k / numperrow;
				if (k == numperpage) {
					x = menux;
					y = menuy;
					cellindex = x + y * numperrow;
				}
				pictureobj[cellindex].Draw(spriteBatch, whitepixel, gradienttrans, gradientmirror, imgnew, font);
			}
			#endregion
			#region Draw Scrollbar
			// The two end caps come from 32x32 tiles in the first column of the scrollbar sheet.
			spriteBatch.Draw(scrollbar, new Rectangle(scrollbarwidth, top, scrollbarheight, scrollbarheight), new Rectangle(0, 0, 32, 32), Color.White);
			spriteBatch.Draw(scrollbar, new Rectangle(scrollbarwidth, bottom - scrollbarheight, scrollbarheight, scrollbarheight), new Rectangle(0, 32, 32, 32), Color.White);
			top += scrollbarheight;
			bottom -= scrollbarheight;
			// The track uses sheet column 1 and the thumb uses column 2.
			ScrollBarDraw(spriteBatch, scrollbar, scrollbarwidth, top, bottom, scrollbarheight, 1);
			// Thumb length is 366 pixels divided by the page count with a floor of 40, e.g. 91 for
			// 4 pages and 40 for 12 pages.
			int scrollthing = 366 / (int)Math.Ceiling((float)numpictures / numperpage);
			if (scrollthing < 40) scrollthing = 40;
			// The thumb travels down the track in proportion to the eased scrollpercent.
			top += (int)((bottom - top - scrollthing) * scrollpercent);
			ScrollBarDraw(spriteBatch, scrollbar, scrollbarwidth, top, top + scrollthing, scrollbarheight, 2);
			#endregion
			if (!isScreenshotMode) spriteBatch.Draw(whitepixel, new Rectangle(0, 0, Main.screenwidth, Main.screenheight), new Color(0f, 0f, 0f, picalpha[2] * 0.65f));
			for (int i = 0; i < 2; i++) {
				if (picalpha[i] > 0.01f) {
					int xoffset;
					// The incoming picture starts up to 50 pixels toward the flip direction and
					// slides to rest as it fades in, while the outgoing one slides up to 50 pixels
					// the other way as it fades.
					if (i == 1) xoffset = (int)(scrolldirection * (1 - picalpha[i]) * 50);
					else xoffset = (int)(scrolldirection * (1 - picalpha[i]) * -50);
					Rectangle rect;
					rect.X = (int)currentpicrect[i].X + xoffset;
					rect.Y = (int)currentpicrect[i].Y;
					rect.Width = (int)currentpicrect[i].Z;
					rect.Height = (int)currentpicrect[i].W;
					// The border helpers receive the rectangle's centre rather than its corner.
					int rectx = rect.X + rect.Width / 2;
					int recty = rect.Y + rect.Height / 2;
					#region Draw Border and Background
					// The rainbow border phase cycles every 300 frames.
					Main.DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, frame % 300 / 300f, 0.5f, picalpha[i], 3, rectx, recty, rect.Width, rect.Height);
					Main.DrawBorder(spriteBatch, whitepixel, new Color(0f, 0f, 0f, picalpha[i] / 3), 1, rectx, recty, rect.Width, rect.Height);
					Main.DrawBorder(spriteBatch, whitepixel, new Color(0f, 0f, 0f, picalpha[i] / 3), 1, rectx, recty, rect.Width + 4, rect.Height + 4);
					if (!isScreenshotMode) spriteBatch.Draw(whitepixel, rect, null, new Color(bgcolor2, picalpha[i]));
					spriteBatch.Draw(gradienttrans, rect, null, new Color(bgcolor1, picalpha[i]));
					#endregion
					#region Draw Picture and Info
					spriteBatch.Draw(pictures[currentpic[i]], rect, null, new Color(Color.White, picalpha[i]));
					if (descalpha > 0.05f && !isScreenshotMode) {
						// Titles wrap at 1000 pixels, and each line gets a black copy 2 pixels
						// down and right as a shadow; one specific title line is never drawn here.
						var titlelines = Font.SplitStringEven(Info(currentpic[i], "name"), 1000, 32);
						for (int k = 0; k < titlelines.Count(); k++) {
							if (titlelines[k] != "EXGAL") {
								font.DrawStringOneFrame(titlelines[k], new Vector2(rect.X + xoffset + 6, rect.Y + 2 + k * 28), new Color(Color.Black, picalpha[i] * descalpha * 0.7f), 32, 32);
								font.DrawStringOneFrame(titlelines[k], new Vector2(rect.X + xoffset + 4, rect.Y + 0 + k * 28), new Color(Color.White, picalpha[i] * descalpha), 32, 32);
							}
						}
						int randomthing = currentpicwidths[i] - 4; //Unknown why this must be decreased, but works whatever
						while (Main.screenwidth / 2 - rect.Width / 2 + randomthing > 630) randomthing -= 2;
						// The description wraps to the picture's fitted width, narrowed in 2-pixel
						// steps until the text area, measured from the centred picture's left
						// edge, ends by 630 pixels.
						var desclines = Font.SplitStringEven(Info(currentpic[i], "description"), randomthing, 26);
						float alpha = 0.4f;
						if (Info(currentpic[i], "name") == "Version 1.8") alpha = 0.8f; //Special code for this one picture; darken on black background
						// The dark strip behind the description is 23 pixels per line plus 5,
						// anchored to the picture's bottom edge.
						int rectheight = desclines.Count * 23 + 5;
						spriteBatch.Draw(whitepixel, new Rectangle(rect.X, rect.Y + rect.Height - rectheight, rect.Width, rectheight), null, new Color(Color.Black, picalpha[i] * descalpha * alpha));
						if (!isScreenshotMode) {
							var yvalue = -5;
							// Lines are placed from the last one upward, so the final line sits
							// just above the bottom edge.
							for (int k = desclines.Count - 1; k >= 0; k--) {
								yvalue -= 23;
								font.DrawStringOneFrame(desclines[k], new Vector2(rect.X + xoffset + 4, rect.Y + rect.Height + yvalue + 2), new Color(Color.Black, picalpha[i] * descalpha * 0.7f), 26, 26);
								font.DrawStringOneFrame(desclines[k], new Vector2(rect.X + xoffset + 2, rect.Y + rect.Height + yvalue + 0), new Color(Color.White, picalpha[i] * descalpha), 26, 26);
							}
							// The first wrapped line is overwritten with the artist credit, drawn
							// right-aligned at the picture's top-right corner; one title moves it
							// 32 pixels lower.
							int toeg = 0;
							if (Info(currentpic[i], "name") == "Dapper Bug Man") toeg = 32;
							desclines[0] = @"by " + Info(currentpic[i], "artist");
							font.DrawStringRightOneFrame(desclines[0], new Vector2(rect.Right + 2 + xoffset, rect.Y + toeg + 2), new Color(Color.Black, picalpha[i] * descalpha * 0.7f), 23, 23);
							font.DrawStringRightOneFrame(desclines[0], new Vector2(rect.Right + xoffset, rect.Y + toeg + 0), new Color(Color.White, picalpha[i] * descalpha), 23, 23);
						}
					}
					#endregion
				}
			}
			spriteBatch.End();

			DrawUnlockWindow(unlockalpha, unlocktext, unlocktext2, unlocktext3, spriteBatch, font, circuitEffect2, textEffect, circuitgraphic, textbg, frame, 0);

			#region Draw Bottom Text
			List<string> instructions = new List<string>();
			if (!viewingpic) {
				if (!isScreenshotMode) instructions.Add(input.GetKeyName("Grab", false) + @": Requirement");
				instructions.Add(input.GetKeyName("Back", false) + @": Exit");
				instructions.Add(input.GetKeyName("Select2", false) + @": View");
			}
			else {
				if (!isScreenshotMode)
				{
					instructions.Add(font.L() + @"/" + font.R() + @": Flip");
					instructions.Add(input.GetKeyName("Grab", false) + @": Hide Info");
					instructions.Add(input.GetKeyName("Back", false) + @": Back");
					if (zoomable) instructions.Add(input.GetKeyName("Select2", false) + @": Zoom In");
				}
			}
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
			textEffect.Begin();
			textEffect.CurrentTechnique.Passes[0].Begin();
			spriteBatch.GraphicsDevice.Textures[1] = textbg;
			for (int i = 0; i < instructions.Count; i++) {
				font.DrawStringOneFrame(instructions[i], new Vector2(Main.screenwidth - 140, Main.screenheight - 50 - i * 20), new Color(1, 1, 1, instructionalpha), 25, 25);
			}
			textEffect.CurrentTechnique.Passes[0].End();
			textEffect.End();
			spriteBatch.End();
			#endregion
		}

		public static void DrawUnlockWindow(float unlockalpha, string unlocktext, string unlocktext2, string unlocktext3, SpriteBatch spriteBatch, Font font, Effect circuitEffect2, Effect textEffect, Texture2D circuitgraphic, Texture2D textbg, int frame, int colorscheme) {
			// Below this opacity nothing is drawn. The box height comes from the line counts and
			// grows from the screen centre as unlockalpha rises, e.g. one title line and three
			// body lines give (1 + 0.8) * 30 + 3 * 28 = 138 pixels at full size.
			if (unlockalpha > 0.015f) {
				#region Variables
				int fontsize = 34;
				int fontsize2 = 30;
				int fontsize3 = 30;
				int numlines2 = 28;
				int width = 600;
				List<string> lines1 = Font.SplitStringEven(unlocktext, width, fontsize); //get number of lines for first part
				List<string> lines2 = Font.SplitStringEven(unlocktext2, width, fontsize3); //get number of lines for second part
				if (unlocktext3 != "") lines2.Add(unlocktext3);
				// The optional progress text is added as an extra body line.
				int height = (int)((lines1.Count() + 0.8f) * fontsize2 + lines2.Count() * numlines2); //total height from all lines
				Rectangle rect = new Rectangle(Main.screenwidth / 2 - (width / 2), Main.screenheight / 2 - (int)(unlockalpha * height / 2) - 2, width, (int)(unlockalpha * height));
				Rectangle rectborder = rect;
				rectborder.Inflate(1, 1);
				#endregion
				#region Draw Bounding Box
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				// A white rectangle one pixel larger is drawn first, so the black fill leaves a
				// one-pixel white frame.
				spriteBatch.Draw(Main.whitepixel, rectborder, rect, Color.White);
				spriteBatch.Draw(Main.whitepixel, rect, rect, Color.Black);
				spriteBatch.End();
				#endregion
				#region Draw Circuit Overlay
				// Two circuit-texture layers are drawn additively over the box through the circuit
				// effect; colour scheme 0 is red and magenta, and any other value is grey and
				// blue.
				spriteBatch.Begin(SpriteBlendMode.Additive);
				circuitEffect2.Begin();
				circuitEffect2.CurrentTechnique.Passes[0].Begin();
				Color color1;
				Color color2;
				if (colorscheme == 0)
				{
					color1 = new Color((byte)255, (byte)64, (byte)64);
					color2 = new Color((byte)255, (byte)64, (byte)255);
				}
				else
				{
					color1 = new Color((byte)128, (byte)128, (byte)128);
					color2 = new Color((byte)0, (byte)64, (byte)128);
				}
				Rectangle circuitsource = rect;
				// Each layer's alpha byte cycles with frame, the first twice as fast, and the
				// second samples the texture 200,150 pixels further on so the two patterns do not
				// line up.
				spriteBatch.Draw(circuitgraphic, rect, circuitsource, new Color(color1, (byte)(frame * 2 % 256)));
				circuitsource.Offset(200, 150);
				spriteBatch.Draw(circuitgraphic, rect, circuitsource, new Color(color2, (byte)(frame % 256)));
				spriteBatch.End();
				circuitEffect2.CurrentTechnique.Passes[0].End();
				circuitEffect2.End();
				#endregion
				#region Draw Text
				spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
				textEffect.Begin();
				textEffect.CurrentTechnique.Passes[0].Begin();
				spriteBatch.GraphicsDevice.Textures[1] = textbg;
				// Title lines get a 2-pixel black shadow, and CenterVector pulls each line toward
				// the screen centre as the window closes, matching the shrinking box.
				for (int i = 0; i < lines1.Count(); i++)
				{
					font.DrawStringCenterOneFrame(lines1[i], CenterVector(new Vector2(Main.screenwidth / 2 + 2, Main.screenheight / 2 - height / 2 + i * fontsize2 + 2), unlockalpha), new Color(0f, 0f, 0f, unlockalpha), fontsize, fontsize);
					font.DrawStringCenterOneFrame(lines1[i], CenterVector(new Vector2(Main.screenwidth / 2, Main.screenheight / 2 - height / 2 + i * fontsize2), unlockalpha), new Color(1f, 1f, 1f, unlockalpha), fontsize, fontsize);
				}
				for (int i = 0; i < lines2.Count(); i++)
				{
					// Two specific challenge names switch the body text to alternate fonts, and
					// the font is reset after every line.
					if (lines1[0].IndexOf("Demon Lord") > 0) font.UseAltFont(2);
					if (lines1[0].IndexOf("Seraph Wings") > 0) font.UseAltFont(3);
					if (lines2[i] != null)
					{
						font.DrawStringCenterOneFrame(lines2[i], CenterVector(
							new Vector2(Main.screenwidth / 2 + 2, Main.screenheight / 2 - height / 2 + i * numlines2 + (lines1.Count() + 0.8f) * numlines2 + 2), unlockalpha),
							new Color(0f, 0f, 0f, unlockalpha), fontsize3, fontsize3);
						font.DrawStringCenterOneFrame(lines2[i], CenterVector(
							new Vector2(Main.screenwidth / 2, Main.screenheight / 2 - height / 2 + i * numlines2 + (lines1.Count() + 0.8f) * numlines2), unlockalpha),
							new Color(1f, 1f, 1f, unlockalpha), fontsize3, fontsize3);
					}
					font.UseAltFont(0);
				}
				textEffect.CurrentTechnique.Passes[0].End();
				textEffect.End();
				spriteBatch.End();
				#endregion
			}
		}

		static void ScrollBarDraw(SpriteBatch spriteBatch, Texture2D scrollbar, int left, int top, int bottom, int width, int graphicoffset) {
			// Stretches a one-pixel row of the chosen sheet column over the whole length, then
			// caps both ends with 32-pixel tiles.
			spriteBatch.Draw(scrollbar, new Rectangle(left, top, width, bottom - top), new Rectangle(graphicoffset * 32, 32, width, 1), Color.White);
			spriteBatch.Draw(scrollbar, new Rectangle(left, top, width, width), new Rectangle(graphicoffset * 32, 0, 32, 32), Color.White);
			spriteBatch.Draw(scrollbar, new Rectangle(left, bottom - width, width, width), new Rectangle(graphicoffset * 32, 32, 32, 32), Color.White);
		}
		static Vector2 CenterVector(Vector2 vector, float percent) {
			// Blends the y coordinate from the screen centre at percent 0 to the given y at
			// percent 1, leaving x alone, e.g. centre 300, y 200 and percent 0.5 give 250.
			vector.Y = MathHelper.Lerp(Main.screenheight / 2, vector.Y, percent);
			return vector;
		}
		public static string Info(int picnum, string type) {
			// Maps the field name to its position among the pipe-separated fields: filename, name,
			// description, artist, unlock. An unknown name falls back to the filename field.
			int typeint = 0;
			if (type == "filename") typeint = 0;
			if (type == "name") typeint = 1;
			if (type == "description") typeint = 2;
			if (type == "artist") typeint = 3;
			if (type == "unlock") typeint = 4;

			// Indexes past the table, such as screenshot slots, return an empty string.
			if (picnum >= info.Length) return "";
			// The extra '|' ends the last field, so the search for sepafter always stops inside
			// the string.
			string infoline = info[picnum] + "|";
			int sepbefore = -1;
			// sepbefore ends on the '|' just before the wanted field. It starts at -1, so field 0 begins
			// at index 0.
			for (int i = 0; i < typeint; i++) {
				sepbefore++;
				while (infoline[sepbefore] != '|') {
					sepbefore++;
				}
			}
			// Scans to the pipe that closes the wanted field, e.g. "a|b|c|d|e|" with the artist
			// field gives sepbefore 5, sepafter 7 and the result "d".
			int sepafter = sepbefore + 1;
			while (infoline[sepafter] != '|') {
				sepafter++;
			}
			// This strips everything up to and including sepbefore, then keeps the sepafter - sepbefore - 1 characters of
			// the field.
			return infoline.Remove(0, sepbefore + 1).Remove(sepafter - sepbefore - 1);
		}
		/// <summary>
		/// One entry per built-in picture, each holding the five pipe-separated fields read by
		/// Info. An empty unlock field means the picture is available from the start; otherwise the
		/// field is matched against achievement short names.
		/// </summary>
		public static string[] info = new string[] {
			#region Default
			"surprisedboki|Surprised Boki!|Isn't she adorable?|Melbevex|",
			"cookieboki|Yum!|I got this cookie for beating this person's level quickly!|Qorbit|tutorial",
			"nolvar|Nolvar|I understand getting fan-art of the games, but I got fan-art of myself?|Pellowin|squeaky",
			"hello|Hello!|Super early version of Boki's model. Looks so bad compared to the current one, huh?|Nolvar|tutorial",
			"what|what|Horribly failed test render of the first attempt at giving Boki hair.|Nolvar|kick",
			"leetheepink|Leethee|Texture swapping is fun!|Nolvar|hud",
			"dayeloconcept|Dayelo concept art|First concept art for the Dayelo. The design hasn't changed much since then.|Melbevex|basicweapons",
			"fallen|Fallen|The Fallen Gehligrukai, feared by all. Unlike most other enemies, the Fallen was designed by Nolvar instead of Melbevex, although Melbevex designed the other Gehligrukai.|Nolvar|fallen",
			"loooooove|Love!|Love is awesome!|Melbevex|score50000",
			"pastel|Om nom nom|nom nom|Melbevex|exploder",
			"kitera|Unnamed` Gold Cat|Sometimes we plan ahead and draw art for a character who will be important later.|Melbevex|bunny",
			"wowpumpkins|Pumpkins|A random drawing for art class.|Melbevex|squish",
			"Krijyl1|Krijyl concept|Tesla coils and jellyfish are both awesome, so why not have both?|Melbevex|krijyl",
			"maszylg|Maszylg fail|I hit the wrong button in Blender and this happened.|Nolvar|penguin",
			"bokifirst|Boki Lamira|This was the very first picture of Boki. Her design and abilities were made to fit the game, not the other way around.|Melbevex|sword",
			"rave|Rave Thremnat?|While messing around with the node editor to try to make the helmet transparent (harder than it sounds), somehow I ended up with this.|Nolvar|combo50",
			"Fyskir|Fyskir|These deploy Constructs into battle. A possible enemy design for later games, but doesn't really fit this one.|Melbevex|marathon",
			"LifeisSweet|Life Is Sweet|Suggested things to eat while playing this game.|Melbevex|combo100",
			"LogicalExtreme|Logical Extreme|This is life with a random terrain generator.|Melbevex|comboweapons",
			"yolomacho|Yolomacho` concept|The original concept art for Yolomacho. This boss was introduced at the same time that the Flame and Freeze talismans were.|Melbevex|yolomacho",
			"sparkfin|Plasma|Even non-artists can make fan art!|Sparkfin|popper",
			"seedthing|Gertar concept|Melbevex made this in a few seconds when asked to make a design for Zerynex's minions.|Melbevex|kills",
			"AsmodeusBattle|Battle Against Asmodeus|Maybe in a future game...|Melbevex|weaponsused",
			"fruitbot|Fruit Bot|When asked to draw a fruit basket for art class many years ago, Melbevex was more creative.|Melbevex|revenge",
			"stuffles|Stuffles|Enemy designs which may or may not make it into the final game. Melbevex makes tons of these.|Melbevex|reflectcrab",
			"apophis|Apophis, Eater of` the Stars|Among Boki's species, the Kitera, this being is basically considered to be the devil. Maybe you'll fight it one day!|Melbevex|dragon",
			"arikan|One on One|The final climactic battle!|Melbevex|arikan",
			#endregion
			#region Fan Art
			"kitty0524|Candy Virs|I was trying to make the pixel shader for the hard mode version of the boss. Didn't quite get it yet though...|Nolvar|bokiclear",
			"drummel1|All I can do` is copy!|Fan art by Drummel, who does lots of really weird drawings!` drummel.example/ |Drummel Ostrander|kickvirs",
			"drummel2|Dapper Bug Man|Fan art by Drummel, who apparently eats kittens!` drummel.example/ |Drummel Ostrander|tutorial",
			"tavrin|Prism Blade|Fan art by Tavrin, who apparently reblogs lots of cat pictures! tavrin.example/ |Tavrin|comboweapons",
			"lumerra|Boki Beam|Fan art by Lumerra, who is very huggable and fun!|Lumerra|firewhip",
			"brenik00|Summon Dragon|Fan art by Brenik, who does lots of neat video game art!`brenik00.example/ (those are zeroes)|Brenik00|dragon",
			"exgal|EXGAL|Fan art by Quillby!`quillby.example/ `(warning: some NSFW pictures)|Quillby|exgal",
			"orlena|Diabolical!|Fan art by Orlena, a very creative and skilled writer and artist! orlena.example/ |Orlena|diabolicportal",
			"ashgrove|Yolomo|Fan art by \"Ashgrove\", who appears to have a deleted account now :( |Ashgrove|captainyolomo",
			#endregion
			#region Misc
			"vaerzet-promo|Version 1.7|Promo art for version 1.7, which improved all the Mission worlds, including adding the forest.|Nolvar|endless50",
			"eadrarm-promo|Version 1.8|Promo art for version 1.8, which added all the Endless bosses.|Nolvar|endless100",
			#endregion
		};
		/// <summary>
		/// One cell of the thumbnail grid, holding which picture it shows, where it sits on the
		/// page, and its highlight and fade animation.
		/// </summary>
		class Picture {
			public Texture2D texture;
			public int picturenum;

			public float highlightpercent;
			public int movedirection;
			public float fadepercent;
			public int xindex;
			public int yindex;

			public bool focused;
			public bool empty;
			public bool locked;

			public bool isnew;
			int newtimer;

			public string name;
			public string unlockname;
			public string unlockstring;
			public string unlockprogress;


			/// <summary>
			/// Placeholder for a slot past the last picture: marked empty and locked, and Draw
			/// skips empty cells.
			/// </summary>
			public Picture(int Picturenum, int XIndex, int YIndex) {
				picturenum = Picturenum;
				xindex = XIndex;
				yindex = YIndex;
				fadepercent = 0;
				movedirection = 0;
				focused = false;
				highlightpercent = 0;
				name = Info(picturenum, "name");
				empty = true;
				locked = true;
				isnew = false;
			}
			/// <summary>
			/// Builds a real cell; in screenshot mode it starts empty until LoadScreenshot sets its
			/// texture.
			/// </summary>
			public Picture(Texture2D Texture, int Picturenum, int XIndex, int YIndex) {
				picturenum = Picturenum;
				xindex = XIndex;
				yindex = YIndex;
				fadepercent = 0;
				movedirection = 0;
				focused = false;
				highlightpercent = 0;
				if (isScreenshotMode) {
					name = "";
					empty = !screenshotloaded[Picturenum];
					if (!empty) texture = pictures[Picturenum];
				} else {
					texture = Texture;
					name = Info(picturenum, "name");
					empty = false;
				}
				locked = false;
				if (isScreenshotMode)
				{
					isnew = false;
					return;
				}
				// Built-in pictures are new until SetViewed records their filename.
				isnew = !viewedpictures.Contains(Info(picturenum, "filename"));
				string unlock = Info(picturenum, "unlock");
				// The cell is locked while the achievement named in its unlock field is not
				// earned; the texts for the requirement window come from that achievement, with
				// progress shown as "(n / max)" only when max is above 1.
				for (int i = 0; i < Achievements.shortnames.Length; i++) {
					if (Achievements.shortnames[i] == unlock) {
						if (!Achievements.HasAchievement(unlock)) locked = true;
						unlockname = Achievements.names[i];
						unlockstring = Achievements.descriptions[i];
						if (Achievements.maxnums[i] == 1) unlockprogress = "";
						else unlockprogress = "(" + Achievements.nums[i] + " / " + Achievements.maxnums[i] + ")";
					}
				}
				// An empty unlock field gives fixed texts for the requirement window and leaves
				// the cell unlocked.
				if (unlock == "") {
					unlockname = "None";
					unlockstring = "Available by default.";
					unlockprogress = "";
				}
			}
			/// <summary>
			/// Adds the filename at most once, never in screenshot mode, and clears the new marker.
			/// </summary>
			public void SetViewed() {
				if (!viewedpictures.Contains(Info(picturenum, "filename")) && !isScreenshotMode) viewedpictures.Add(Info(picturenum, "filename"));
				isnew = false;
			}
			public void Update(int menux, int menuy, bool fadein) {
				// Drives the two-colour flash of the new marker, which switches every 15 frames.
				newtimer++;
				focused = menux == xindex && menuy == yindex;
				if (focused) {
					// Highlight moves 1/8 per frame (8 frames to full) and fade moves 1/14 per
					// frame (14 frames), both clamped to 0..1.
					highlightpercent += 0.125f;
					if (highlightpercent > 1) highlightpercent = 1;
				} else {
					highlightpercent -= 0.125f;
					if (highlightpercent < 0) highlightpercent = 0;
				}
				if (fadein) {
					fadepercent += 1 / 14f;
					movedirection = 1;
				} else {
					fadepercent -= 1 / 14f;
					movedirection = -1;
				}
				fadepercent = MathHelper.Clamp(fadepercent, 0, 1);
			}
			public void Draw(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Texture2D imgnew, Font font) {
				// Nothing is drawn for an empty or fully faded cell, or one without a texture yet.
				if (empty || fadepercent == 0 || texture == null) return;
				int width = texture.Width;
				int height = texture.Height;
				#region Determine Size And Position
				Color highlightcolor = Color.Lerp(new Color((byte)180, (byte)180, (byte)180, (byte)255), Color.White, highlightpercent);
				// Fits the picture into 140x120, rounding the derived side up to even; e.g.
				// 1600x900 gives height (int)78.75 = 78, already even, and width 140.
				if ((float)width / (float)maxwidth > (float)height / (float)maxheight) {
					height = (int)(height * ((float)maxwidth / (float)width));
					if (height % 2 == 1) height++;
					width = maxwidth;
				} else {
					width = (int)(width * ((float)maxheight / (float)height));
					if (width % 2 == 1) width++;
					height = maxheight;
				}
				// Columns are centred 1.5 spacings either side of the screen centre, shifted 50
				// pixels left, e.g. column 0 on an 800-pixel screen is at -231 + 400 - 50 = 119.
				int xpos = (int)((xindex - 1.5f) * spacingx + Main.screenwidth / 2) - 50;
				int ypos = starty + yindex * spacingy;
				// Incoming cells rise into place from up to 300 pixels away and outgoing cells
				// move off the other way, in the direction set by the page turn.
				ypos += (int)(pageturndirection * movedirection * (1 - fadepercent) * 300);
				if (!isScreenshotMode) {
					// Full highlight enlarges a cell 1.5 times, or about 1.67 times in screenshot
					// mode.
					width = (int)Math.Round(width * (highlightpercent / 2 + 1));
					height = (int)Math.Round(height * (highlightpercent / 2 + 1));
				} else {
					width = (int)Math.Round(width * (highlightpercent / 1.5f + 1));
					height = (int)Math.Round(height * (highlightpercent / 1.5f + 1));
				}
				// Cells alternate in a checkerboard: during the first half of the fade, one kind
				// stretches wide and flat and the other tall and thin. At fade 0.25, HalfFade is
				// 0.5, so an even cell is 1.5 times as wide and half as tall.
				if ((xindex + yindex) % 2 == 0) {
					width = ((int)(width * (2 - HalfFade())));
					height = (int)(height * HalfFade());
				} else {
					width = (int)(width * HalfFade());
					height = ((int)(height * (2 - HalfFade())));
				}
				#endregion
				#region Draw Border and Box
				Color bordercolor;
				int borderscale;
				if (focused) {
					// The focused border's alpha pulses on a sine wave about 31 frames long.
					bordercolor = new Color(1f, 1f, 1f, 0.75f + (float)Math.Sin((frame / 5f)) * 0.25f);
					borderscale = 4;
					Main.DrawBorderRainbow(spriteBatch, whitepixel, gradienttrans, gradientmirror, frame % 180 / 180.0f, 1f, bordercolor.A, borderscale, xpos, ypos, width, height);
					Main.DrawBorder(spriteBatch, whitepixel, new Color(0f, 0f, 0f, 0.5f), 1, xpos, ypos, width, height);
					Main.DrawBorder(spriteBatch, whitepixel, new Color(0f, 0f, 0f, 0.6f), 1, xpos, ypos, width + 6, height + 6);
					Main.DrawBorder(spriteBatch, whitepixel, new Color(1f, 1f, 1f, 0.8f), 1, xpos, ypos, width + 10, height + 10);
				} else {
					bordercolor = new Color((byte)255, (byte)255, (byte)255, (byte)50);
					// Unopened, unlocked cells get a border that switches between two colours
					// every 15 frames.
					if (isnew && !locked) bordercolor = new Color((byte)255, (byte)30, (byte)(30 + (newtimer / 15 % 2) * 225), (byte)150);
					borderscale = 2;
					Main.DrawBorder(spriteBatch, whitepixel, bordercolor, borderscale, xpos, ypos, width, height);
				}
				// The cell rectangle is centred on xpos, ypos.
				Rectangle recty = new Rectangle(xpos - width / 2, ypos - height / 2, width, height);
				spriteBatch.Draw(whitepixel, recty, null, bgcolor2);
				spriteBatch.Draw(gradienttrans, recty, null, bgcolor1);
				// Darkens the cell by the amount the highlight colour falls short of white: 75 of
				// 255 when unfocused, 0 when fully focused.
				spriteBatch.Draw(whitepixel, recty, null, new Color((byte)0, (byte)0, (byte)0, (byte)(255 - highlightcolor.R)));
				#endregion
				#region Draw Picture and Info
				if (!locked) {
					#region Draw Picture and Scanline
					Rectangle crop = new Rectangle(0, 0, texture.Width, texture.Height);
					if (isScreenshotMode) //zoom into screenshots in endless mode cuz why not
					{
						int x = crop.Width, y = crop.Height;
						// The crop trims 15% from each side, shrinking to 5% at full highlight, so
						// a focused screenshot appears to zoom in.
						float percent = 0.15f - highlightpercent * 0.1f;
						crop.X = (int)(x * percent);
						crop.Width = (int)(x * (1 - percent * 2));
						crop.Y = (int)(y * percent);
						crop.Height = (int)(y * (1 - percent * 2));
					}
					spriteBatch.Draw(texture, recty, crop, highlightcolor);
					// Texels per displayed pixel; the half-opacity second copy is shifted down by
					// half a displayed pixel to soften the image.
					float cropoffset = (float)texture.Height / height;
					crop.Offset(0, (int)(cropoffset * 0.5f));
					spriteBatch.Draw(texture, recty, crop, new Color(highlightcolor, 0.5f));
					// A white wash fades out as the cell fades in.
					spriteBatch.Draw(whitepixel, recty, null, new Color(1f, 1f, 1f, 1f - fadepercent));
					#endregion
					#region New Image
					if (isnew) {
						// The "new" badge sits at the cell's top-left corner and flashes in step
						// with the border.
						spriteBatch.Draw(imgnew, new Rectangle(recty.X, recty.Y, 60, 30), null, new Color((byte)255, (byte)30, (byte)(30 + (newtimer / 15 % 2) * 225)), 0, new Vector2(5, 8), SpriteEffects.None, 0);
					}
					#endregion
					#region Drawing Title
					// The title wraps at 200 pixels and stacks upward from near the cell's bottom
					// edge, 23 pixels per line; it shows only in the second half of the fade.
					var titlelines = Font.SplitStringEven(name, 200, 27);
					int toeg = 0;
					for (int i = titlelines.Count() - 1; i >= 0; i--) {
						if (name == "EXGAL") font.UseAltFont(2);
						font.DrawStringCenterOneFrame(titlelines[i], new Vector2(xpos + 1, ypos + height / 2 - 24 - toeg * 23 + 1), new Color(Color.Black, HalfFade2()), 27, 27);
						font.DrawStringCenterOneFrame(titlelines[i], new Vector2(xpos, ypos + height / 2 - 24 - toeg * 23), new Color(highlightcolor, HalfFade2()), 27, 27);
						font.UseAltFont(0);
						toeg++;
					}
					#endregion
				} else {
					// Locked cells show the picture under a lock overlay, with the lock icon
					// centred and scaled by the cell's shorter side, e.g. a 140-pixel side gives
					// 0.5 * 140 / 98 ≈ 0.71.
					spriteBatch.Draw(texture, recty, null, highlightcolor);
					spriteBatch.Draw(lockedtex1, recty, null, highlightcolor);
					float scale = (Math.Min(recty.Width, recty.Height) / 98f);
					spriteBatch.Draw(lockedtex2, new Vector2(recty.Center.X, recty.Center.Y), null, highlightcolor, 0, Vector2.One * 128, 0.5f * scale, SpriteEffects.None, 0);
					spriteBatch.Draw(whitepixel, recty, null, new Color(1f, 1f, 1f, 1f - fadepercent));
				}
				#endregion
			}
			/// <summary>
			/// Goes from 0 to 1 over the first half of the fade; HalfFade2 below covers the second
			/// half, e.g. fade 0.75 gives 1 and 0.5.
			/// </summary>
			float HalfFade() {
				return MathHelper.Clamp(fadepercent * 2, 0, 1);
			}
			float HalfFade2() {
				return MathHelper.Clamp((fadepercent * 2) - 1, 0, 1);
			}
		}
	}
}
