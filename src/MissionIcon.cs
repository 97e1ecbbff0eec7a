/*
 * Builds and animates one icon on the mission menu: a level tile, a directory, a world marker, or
 * one of the special entries with a negative mission number. The constructor picks a target size
 * that fits the level image inside the menu cell without changing its proportions, then a colour
 * scheme per special number, then the locked or error state, and finally calls SetImage. SetImage
 * makes the texture that is drawn, shrinking the source onto a render target when it is too big,
 * and asks for a rebuild through regenImage when that target's contents are lost. Update runs once
 * per tick; it eases the focus level, places the icon on screen, and grows width and height from a
 * closed size towards the target size, and the drawing code reads those values.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class MissionIcon
        {
            /// <summary>
            /// Positive values are levels; the negative values pick the special entries that the
            /// constructor and Update handle case by case.
            /// </summary>
            public int missionnum;
            int x;
            int y;
            public int width;
            public int height;
            /// <summary>
            /// The size the icon opens to. The constructor sets it, and SetImage and Update
            /// override it for world markers, directories and several negative mission numbers.
            /// </summary>
            int targetwidth;
            int targetheight;

            /// <summary>
            /// The source texture as passed in; image is either this same texture or the smaller
            /// copy held in rendertarget.
            /// </summary>
            public Texture2D imageLarge;
            public Texture2D image;
            public RenderTarget2D rendertarget;
            public string name;
            public string nameH;
            /// <summary>
            /// Runs from 0 to 1 and moves a fifth of the remaining distance on each Update, so it
            /// rises and falls smoothly instead of switching.
            /// </summary>
            public float focuspercent;
            public bool focused;
            public string directory = "";

            /// <summary>
            /// Order matters here: the aspect fit is done first, the per-number blocks then
            /// override size and colours, and the lock check can return before SetImage runs.
            /// </summary>
            public MissionIcon(int Missionnum, int X, int Y, SpriteBatch spriteBatch, Texture2D Image, string Name, string NameH, bool Empty, bool Boss, Main.LevelSaveData Data, string Error, int character)
            {
                missionnum = Missionnum;

                name = Name;
                nameH = NameH;
                focuspercent = 0f;

                frame = 0;
                empty = Empty;
                data = Data;

                error = Error;

                x = X;
                y = Y;

                imageLarge = Image;

                // The Main lookups for extra, hidden and required receive missionnum - 1, while
                // IsLocked further down receives missionnum unchanged.
                extramission = Main.IsExtra(missionnum - 1) || Main.IsLevelHidden(missionnum - 1, true);
                isBoss = Boss;
                isRequired = Main.IsRequired(missionnum - 1);

                if (empty)
                {
                    targetwidth = Main.missionmenuwidth;
                    targetheight = Main.missionmenuheight;
                }
                // Compares how far the image overshoots the cell in each direction and fits the
                // larger side. With a 100x80 cell and a 400x204 image, 4 > 2.55, so width becomes
                // 100 and height becomes (int)(204 * 0.25) = 51, which is bumped to 52.
                if ((float)Image.Width / (float)Main.missionmenuwidth > (float)Image.Height / (float)Main.missionmenuheight)
                {
                    // The truncating cast can produce an odd height; it is then raised by one so
                    // the target stays even.
                    targetheight = (int)(Image.Height * ((float)Main.missionmenuwidth / (float)Image.Width));
                    if (targetheight % 2 == 1)
                        targetheight++;
                    targetwidth = Main.missionmenuwidth;
                }
                else
                {
                    targetwidth = (int)(Image.Width * ((float)Main.missionmenuheight / (float)Image.Height));
                    if (targetwidth % 2 == 1)
                        targetwidth++;
                    targetheight = Main.missionmenuheight;
                }

                locked = false;

                // Wide special entries are twice the cell width and half its height. Their colours
                // depend on the results of MarathonModeUnlocked(false) and
                // MarathonModeUnavailable, checked in that order.
                if (missionnum == -5) 
                {
                    targetwidth = Main.missionmenuwidth * 2;
                    targetheight = (int)(Main.missionmenuheight * 0.5f);
                    // In this case the name is replaced with "?" as well as getting the red
                    // colours.
                    if (!Main.MarathonModeUnlocked(false))
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 10, 10);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(88, 48, 48);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(25, 25, 25);
                        bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                        namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 100, 100);
                        namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 150, 150);

                        name = "?";
                    }
                    else if (Main.MarathonModeUnavailable())
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(50, 0, 0);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(128, 0, 0);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0);
                        bottomcolor2focused = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0);

                        namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 0, 0);
                        namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0);
                    }
                    else
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 128);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 128);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(70, 70, 30);
                        bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                        namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 230);
                        namecolorfocused = Microsoft.Xna.Framework.Graphics.Color.White;
                    }
                }
                if (missionnum == -4)
                {
                    targetwidth = Main.missionmenuwidth * 2;
                    targetheight = (int)(Main.missionmenuheight * 0.5f);

                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 200, 128);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(80, 255, 80);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 70, 30);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                    namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(170, 255, 220);
                    namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(230, 255, 230);
                }
                if (missionnum == -2)
                {
                    targetwidth = (int)(Main.missionmenuwidth * 2);
                    targetheight = (int)(Main.missionmenuheight * 0.5f);

                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 200, 128);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(80, 255, 80);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 70, 30);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                    namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(170, 255, 220);
                    namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(230, 255, 230);
                }
                // Entries -1 and -3 share a narrow 0.7-width shape and differ only in colours,
                // including the flash colour.
                if (missionnum == -1 || missionnum == -3)
                {
                    targetwidth = (int)(Main.missionmenuwidth * 0.7f);
                    targetheight = (int)(Main.missionmenuheight * 0.5f);

                    if (missionnum == -3)
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(50, 0, 0);
                        bottomcolor2focused = new Microsoft.Xna.Framework.Graphics.Color(255, 128, 0);

                        namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 170, 170);
                        namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 50);

                        flashcolor = new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0);
                    }
                    else
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 128, 200);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(80, 80, 255);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 30, 70);
                        bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                        namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(170, 220, 255);
                        namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(230, 230, 255);

                        flashcolor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 255);
                    }
                }
                if (missionnum == -9)
                {
                    // While text is being entered, only the focused colours are set, so the
                    // unfocused ones stay at the Color struct default.
                    if (Main.input.enteringstring)
                    {
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 200);
                        bottomcolor2focused = new Microsoft.Xna.Framework.Graphics.Color(150, 150, 150);
                    }
                    else
                    {
                        bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(70, 70, 20);
                        bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 050);

                        bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 30, 10);
                        bottomcolor2focused = new Microsoft.Xna.Framework.Graphics.Color(150, 150, 150);
                    }
                }
                if (missionnum == -10)
                {
                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 200, 128);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(80, 255, 80);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 70, 30);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;
                }
                if (missionnum == -11)
                {
                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 128, 200);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(80, 80, 255);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 30, 70);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;
                }
                if (missionnum == -8)
                {
                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(70, 20, 70);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(150, 50, 200); ;

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 10, 30);
                    bottomcolor2focused = new Microsoft.Xna.Framework.Graphics.Color(150, 150, 150);
                }
                // These three share a magenta scheme. Entry -7 passes this block and then the next
                // one, so the yellow colours it gets there replace these.
                if (missionnum == -7 || missionnum == -6 || missionnum == -13)
                {
                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(200, 128, 200);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(255, 80, 255);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(70, 30, 70);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                    namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 200, 255);
                    namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 230, 255);

                    flashcolor = new Microsoft.Xna.Framework.Graphics.Color(255, 128, 255);
                }
                if (missionnum == -7)
                {
                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 128);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 80);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(70, 70, 30);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                    namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 200);
                    namecolorfocused = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 230);

                    flashcolor = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 128);
                }
                if (missionnum == -12)
                {
                    targetwidth = Main.missionmenuwidth * 2;
                    targetheight = (int)(Main.missionmenuheight * 0.5f);

                    bottomcolor1unfocused = new Microsoft.Xna.Framework.Graphics.Color(128, 180, 200);
                    bottomcolor1focused = new Microsoft.Xna.Framework.Graphics.Color(128, 180, 200);

                    bottomcolor2unfocused = new Microsoft.Xna.Framework.Graphics.Color(30, 30, 70);
                    bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.White;

                    namecolorunfocused = new Microsoft.Xna.Framework.Graphics.Color(200, 200, 255);
                    namecolorfocused = Microsoft.Xna.Framework.Graphics.Color.White;
                }

                // A locked icon gets the "Locked" text and dark colours. The return skips
                // SetImage, so image and rendertarget stay null for it.
                if (Main.IsLocked(missionnum, character) || locked) 
                {
                    locked = true;
                    error = "Locked";
                    errorbordercolor = Microsoft.Xna.Framework.Graphics.Color.TransparentBlack;
                    errorcolor1 = new Microsoft.Xna.Framework.Graphics.Color(20, 20, 20);
                    errorcolor2 = new Microsoft.Xna.Framework.Graphics.Color(50, 50, 150);
                    return;
                }
                else if (error != "") 
                {
                    errorbordercolor = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                    errorcolor1 = new Microsoft.Xna.Framework.Graphics.Color(20, 20, 20);
                    errorcolor2 = new Microsoft.Xna.Framework.Graphics.Color(200, 50, 50);
                    // Only non-empty error text reaches this point, and it gets the prefix shown,
                    // for example "Missing file" becomes "Error: Missing file".
                    error = "Error: " + error;
                }



                // Runs only for icons that are not locked, after targetwidth and targetheight hold
                // their final constructor values.
                SetImage(spriteBatch);
            }

            /// <summary>
            /// Colour pairs for the focused and unfocused states, set per special number in the
            /// constructor or by SetFullScreenError.
            /// </summary>
            Microsoft.Xna.Framework.Graphics.Color bottomcolor1unfocused;
            Microsoft.Xna.Framework.Graphics.Color bottomcolor1focused;
            Microsoft.Xna.Framework.Graphics.Color bottomcolor2unfocused;
            Microsoft.Xna.Framework.Graphics.Color bottomcolor2focused;
            

            Microsoft.Xna.Framework.Graphics.Color namecolorunfocused;
            Microsoft.Xna.Framework.Graphics.Color namecolorfocused;

            Microsoft.Xna.Framework.Graphics.Color flashcolor;


            public string tag;
            public bool isworldmarker;
            public bool worldmarkerhardmode;
            /// <summary>
            /// Set by SetWorldMarkerState: -1 when nothing is unlocked, otherwise 0 to 3.
            /// </summary>
            public int worldmarkerstate;

            bool empty;
            bool locked;
            public string error;
            public Microsoft.Xna.Framework.Graphics.Color errorbordercolor;
            public Microsoft.Xna.Framework.Graphics.Color errorcolor1;
            public Microsoft.Xna.Framework.Graphics.Color errorcolor2;

            public Microsoft.Xna.Framework.Vector2 position;

            public bool isdirectory;

            public int frame;
            float shinepercent;

            bool isBoss;
            bool isRequired;
            /// <summary>
            /// Goes from 0 (closed) to 1 (fully open); Update uses it to lerp width and height, and
            /// for world markers also to shift the icon down.
            /// </summary>
            float openpercent;

            bool extramission;

            public string tempname;

            Main.LevelSaveData data;

            /// <summary>
            /// Set by the ContentLost handler and cleared at the start of SetImage, so the owner
            /// can call SetImage again to redraw a lost render target.
            /// </summary>
            public bool regenImage;

            /// <summary>
            /// The states nest: all beaten or all hard gives 1, all hard gives 2, and all hard plus
            /// all perfect gives 3. For example, 5 levels with 5 beaten, 5 hard and 4 perfect give
            /// 2. With 0 levels every count matches, so the result is 3. No unlocked level
            /// overrides the result with -1.
            /// </summary>
            public void SetWorldMarkerState(int numlevels, int numbeaten, int numhard, int numperfect, bool anyunlocked)
            {
                worldmarkerstate = 0;
                // Because of the "or", a world whose levels are all hard still counts as beaten
                // even when numbeaten is lower.
                if (numbeaten == numlevels || numhard == numlevels)
                {
                    worldmarkerstate = 1;
                    if (numhard == numlevels)
                    {
                        worldmarkerstate = 2;
                        if (numperfect == numlevels)
                        {
                            worldmarkerstate = 3;
                        }
                    }
                }
                if (!anyunlocked)
                {
                    worldmarkerstate = -1;
                }
            }

            /// <summary>
            /// Only error text and colours change here; locked is not touched and SetImage is not
            /// called again.
            /// </summary>
            public void SetFullScreenError()
            {
                error = "Windowed mode only";

                bottomcolor1focused = Microsoft.Xna.Framework.Graphics.Color.DimGray;
                bottomcolor2focused = Microsoft.Xna.Framework.Graphics.Color.DimGray;

                bottomcolor1unfocused = Microsoft.Xna.Framework.Graphics.Color.Black;
                bottomcolor2unfocused = Microsoft.Xna.Framework.Graphics.Color.Black;

                namecolorunfocused = Microsoft.Xna.Framework.Graphics.Color.Red;
                namecolorfocused = Microsoft.Xna.Framework.Graphics.Color.Red;

                errorbordercolor = Microsoft.Xna.Framework.Graphics.Color.Yellow;
                errorcolor1 = new Microsoft.Xna.Framework.Graphics.Color(20, 20, 20);
                errorcolor2 = new Microsoft.Xna.Framework.Graphics.Color(200, 50, 50);
            }

            /// <summary>
            /// Can be called again after construction, for example when regenImage is set; the
            /// source texture stays in imageLarge, so it can be redrawn.
            /// </summary>
            public void SetImage(SpriteBatch spriteBatch)
            {
                // World markers use a fixed 100x70 size, always draw the source texture directly,
                // and drop any earlier render target.
                if (isworldmarker)
                {
                    targetwidth = 100;
                    targetheight = 70;
                    rendertarget = null;
                }
                regenImage = false;
                // A texture that already fits inside the target is used as it is; only larger ones
                // are drawn down into a new render target.
                if (imageLarge.Width <= targetwidth && imageLarge.Height <= targetheight || isworldmarker)
                {
                    image = imageLarge;
                }
                else
                {
                    // Locks the shared device while the render target is swapped, so other code
                    // that locks the same object cannot draw in between.
                    lock (device)
                    {
                        // PreserveContents keeps the scaled picture after the default target is
                        // set back; the ContentLost subscription below covers the case where it is
                        // lost anyway.
                        rendertarget = new RenderTarget2D(device, targetwidth, targetheight, 1, Microsoft.Xna.Framework.Graphics.SurfaceFormat.Color, Microsoft.Xna.Framework.Graphics.RenderTargetUsage.PreserveContents);

                        device.SetRenderTarget(0, rendertarget);

                        spriteBatch.Begin();
                        // Stretches the source to the whole target. This keeps proportions only
                        // because the constructor worked out the target size from the image's
                        // aspect ratio.
                        spriteBatch.Draw(imageLarge, new Microsoft.Xna.Framework.Rectangle(0, 0, targetwidth, targetheight), Microsoft.Xna.Framework.Graphics.Color.White);
                        spriteBatch.End();
                        // Sets the device back to the default target before anything else draws;
                        // without it, later drawing would go into this icon's texture.
                        SetDefaultTarget(device);
                        rendertarget.ContentLost += new EventHandler(rendertarget_ContentLost);
                    }
                }
            }
            /// <summary>
            /// Only marks the icon; the texture is rebuilt when some caller sees regenImage and
            /// calls SetImage.
            /// </summary>
            void rendertarget_ContentLost(object sender, EventArgs e)
            {
                regenImage = true;
            }

            /// <summary>
            /// Works out position from the column x and row y given to the constructor, then fixed
            /// offsets for special numbers, the focus offset and pixel rounding. Width and height
            /// come last, from openpercent.
            /// </summary>
            public void Update(bool Focused)
            {
                // Focus is ignored unless menunum is 2 and no transition is running, so icons lose
                // focus during a page change.
                if (menunum != 2 || missionmenutransitionpercent != 0)
                    Focused = false;
                focused = Focused;
                // Starting at 0 with focus held, the values go 0.2, 0.36, 0.488 and so on, getting
                // closer to 1 without reaching it.
                if (focused)
                    focuspercent = focuspercent + (1 - focuspercent) / 5f;
                else
                    focuspercent = focuspercent + (0 - focuspercent) / 5f;

                // An empty icon whose missionnum is 0 or less, and which is neither a world marker
                // nor a directory, keeps frame at 0 and so never opens. Once frame has started, it
                // keeps counting.
                if (!empty || missionnum > 0 || frame > 0 || isworldmarker || isdirectory)
                {
                    frame++;
                }
                // Each tick has a 1 in brickheight chance to start a shine. Dropping by 1/3 per
                // tick from 7, shinepercent takes 25 ticks to fall below -1 again, so that is the
                // shortest gap between shines.
                if (shinepercent < -1 && rand.Next(0, brickheight) == 0)
                {
                    shinepercent = 7;
                }
                shinepercent -= 1 / 3f;

                if (isdirectory)
                {
                    targetwidth = 80;
                    targetheight = 64;
                }

                // Columns are placed missionmenuspacingx apart around the middle of the screen.
                // With 5 per row, x = 2 lands exactly on screenwidth / 2.
                position.X = (x - (missionmenuperrow - 1) / 2) * missionmenuspacingx + screenwidth / 2;

                // Each value is 0 for a built-in page and 1 for any other page, for the page being
                // left and the page being shown.
                float pagenum1 = missionmenulastpage < missionmenunumbuiltinpages ? 0 : 1;
                float pagenum2 = missionmenupage < missionmenunumbuiltinpages ? 0 : 1;
                // Rows sit 4 pixels closer on pages that are not built in, blended during the
                // transition. Going from a built-in page to another one, halfway through, the
                // spacing is missionmenuspacingy - 2.
                float mmspacingy = missionmenuspacingy - Microsoft.Xna.Framework.MathHelper.Lerp(pagenum1, pagenum2, missionmenutransitionpercent) * 4;
                // Negative entries ignore the page blend: -1, -2 and -3 always use the
                // 4-pixel-tighter spacing, and the rest use the full spacing.
                if (missionnum == -3 || missionnum == -2 || missionnum == -1)
                {
                    mmspacingy = missionmenuspacingy - 4;
                }
                else if (missionnum < 0)
                {
                    mmspacingy = missionmenuspacingy;
                }
                position.Y = missionmenutop + y * mmspacingy;

                // Entry -8 is centred on the screen with a fixed 350x120 size, and its rows are
                // 180 apart around the middle: y = 0 sits 90 above centre and y = 1 sits 90 below.
                if (missionnum == -8)
                {
                    position.X = screenwidth / 2;
                    position.Y = screenheight / 2 + (y - 0.5f) * 180;
                    targetwidth = 350;
                    targetheight = 120;
                }
                else if (missionnum == -6)
                {
                    position.X -= 230;
                    position.Y = 564;
                }
                else if (missionnum == -7)
                {
                    position.X -= 0;
                    position.Y = 564;
                }
                else if (missionnum == -13)
                {
                    position.X += 230;
                    position.Y = 564;
                }
                else if (missionnum == -4)
                {
                    position.X += 160;
                    position.Y -= 10;
                }
                else if (missionnum == -5 || missionnum == -12)
                {
                    position.X -= 160;
                    position.Y -= 10;
                }
                else if (missionnum < 0)
                {
                    // Sets the remaining negative entries apart by 250 pixels each: -1 moves right
                    // 250, -2 stays in place, and -3 moves left 250.
                    position.X += (missionnum + 2) * 250;
                    position.Y -= 25;
                }

                // openpercent still holds the value from the previous Update here, because it is
                // worked out again further down.
                if (isworldmarker)
                {
                    position.Y += 5 * openpercent;
                }

                // Moves the icon by highlightmove, scaled by focuspercent, so a focused icon
                // slides out smoothly and slides back when it loses focus.
                position += highlightmove * focuspercent;


                // Rounds to whole pixels after all offsets are added. The 85-pixel shift below for
                // -6, -7 and -13 comes after rounding and is already a whole number.
                position.X = (float)Math.Round(position.X);
                position.Y = (float)Math.Round(position.Y);
                // Sets these sizes again on every tick, so they replace whatever the constructor
                // or SetImage left in targetwidth and targetheight.
                if (missionnum == -6 || missionnum == -7 || missionnum == -13)
                {
                    targetheight = 20;
                    targetwidth = 180;
                    position.Y -= 85;
                    if (missionnum == -7)
                    {
                        targetheight = 25;
                    }
                }

                // The icon closes as a page transition runs and is fully closed once
                // transitionpercent reaches 2/3. For example, transition 0.4 gives 0.4.
                openpercent = 1 - missionmenutransitionpercent * 1.5f;
                // Caps the opening by time, so a new icon opens over its first 20 frames. At frame
                // 10 the cap is 0.5, and with the 0.4 above the result stays 0.4.
                openpercent = Math.Min(openpercent, frame / 20f);
                if (locked)
                {
                    openpercent = 0;
                }
                // Negative entries are always fully open, even when locked or during a transition,
                // because this check comes after the locked check.
                if (missionnum < 0)
                {
                    openpercent = 1;
                }
                openpercent = Microsoft.Xna.Framework.MathHelper.Clamp(openpercent, 0, 1);

                // Grows from a closed width of 76 towards the target width. With openpercent 0.5
                // and a target of 100 this gives 88; odd results are raised to the next even
                // number.
                width = (int)Microsoft.Xna.Framework.MathHelper.Lerp(76, targetwidth, openpercent);
                if (width % 2 == 1)
                {
                    width++;
                }
                // Height starts from missionmenuheight, so a closed icon is as tall as a menu
                // cell, and it is kept even in the same way as width.
                height = (int)Microsoft.Xna.Framework.MathHelper.Lerp(missionmenuheight, targetheight, openpercent);
                if (height % 2 == 1)
                {
                    height++;
                }
            }
            public int GetWidth2()
            {
                return width * 1;
            }
            /// <summary>
            /// Scales the current height by missionmenupercent and truncates, so the value passed
            /// on is never larger than height while that factor is at most 1.
            /// </summary>
            public int GetHeight2()
            {
                return (int)(height * missionmenupercent);
            }
        }
    }
}
