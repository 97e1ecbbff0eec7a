/*
 * Runs a menu screen that lists question records read from a data file and lets the player open
 * one into a full-screen set of image pages with speaker dialogue boxes. Init resets the shared
 * static state, sets the key name shown on locked rows, and calls ReadAskDataFromFile, which
 * builds one Ask per record and stacks the records vertically through Ask.totalheight. Each frame
 * the outer Update moves the cursor, handles select, grab and back, eases the camera, and then
 * calls every Ask.Update. The outer Draw draws the cursor row last so an opened panel covers the
 * others. The viewed list, frame counter and the outer selected flag are shared between the screen
 * and its rows, and asks must be created by Init before Update or Draw run.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.Collections.Generic;

namespace kitty
{
    public static class AskBoki
    {
        /// <summary>
        /// One question row: it keeps its wrapped question text, its page data and animation
        /// amounts, lazily loaded page textures and the dialogue boxes shown for the current page.
        /// </summary>
        public class Ask
        {
            /// <summary>
            /// Running y position for the next row built; each constructor takes it as its ypos and
            /// then advances it, so it must be reset to 80 before a list is rebuilt.
            /// </summary>
            public static int totalheight = 0;
            /// <summary>
            /// Key name put into the locked placeholder text; it must be set before any Ask is
            /// built.
            /// </summary>
            public static string inputstring = "";
            private static int spacing = 30;

            /// <summary>
            /// height is the closed row height in pixels and ypos is its list offset before the
            /// camera is applied.
            /// </summary>
            public int height, ypos;
            private List<string> question;
            private string asker;
            public string identifier;
            public string achievement;
            public string level;
            /// <summary>
            /// Caption lines of the record: a line starting with a backslash begins a page, and the
            /// lines after it up to the next such line are that page's dialogue entries.
            /// </summary>
            private string[] data;

            /// <summary>
            /// Eased 0..1 amounts: selectedpercent follows cursor highlight and activepercent
            /// follows how far the row is opened to full screen.
            /// </summary>
            private float selectedpercent, activepercent;
            private int page;
            /// <summary>
            /// Page position eased toward page, used for crossfades, slides and arrow fading.
            /// </summary>
            private float pagefloat;

            public bool isviewed;

            private bool selected;

            private Texture2D[] textures;

            private List<DialogueBox> dialog;

            public Ask(string identifier, string question, string asker, string[] data, string achievement, string level)
            {
                this.identifier = identifier;
                this.asker = asker;
                this.data = data;
                this.achievement = achievement;
                this.level = level;

                // Whether the row is unlocked is checked only here, so rows must be rebuilt to
                // change their text after new unlocks.
                if (CanSelect())
                {
                    this.question = Font.SplitString(question, 500, 24);
                }
                else
                {
                    this.question = new List<string>()
                    {
                        "Not unlocked yet!",
                        "Press |" + inputstring + "| to check.",
                    };
                }

                // One texture slot per page; slots are filled one per frame by Update while the
                // row is open.
                textures = new Texture2D[GetNumPages()];
                page = 0;
                pagefloat = 0f;

                selectedpercent = 0f;
                activepercent = 0f;

                // Twenty pixels per text line plus ten, with a minimum of 60: one line gives 30,
                // raised to 60, and three lines give 70.
                height = this.question.Count * 20 + 10;
                if (height < 60)
                {
                    height = 60;
                }

                // Rows stack with 30 pixels of spacing; from the start value 80, a first row of
                // height 60 sits at 80 and the next row at 170.
                ypos = totalheight;
                totalheight += height + spacing;

                dialog = new List<DialogueBox>();
            }

            /// <summary>
            /// Counts the lines that begin with a backslash, one per page.
            /// </summary>
            public int GetNumPages()
            {
                int pagecount = 0;

                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i][0] == '\\')
                    {
                        pagecount++;
                    }
                }

                return pagecount;
            }

            /// <summary>
            /// Walks the page header lines, counting down page until it hits the wanted one. With
            /// data ["\a", "1/2/3/hi", "\b"], page 0 gives 0, page 1 gives 2 and page 2 gives 3,
            /// the data length.
            /// </summary>
            public int GetPageStart(int page)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (data[i][0] == '\\')
                    {
                        if (page == 0)
                        {
                            return i;
                        }
                        page--;
                    }
                }

                return data.Length;
            }

            /// <summary>
            /// The count includes the page header line itself; in the example above page 0 gives 2
            /// - 0 = 2, which is one header and one caption.
            /// </summary>
            public int GetNumCaptions(int page)
            {
                return GetPageStart(page + 1) - GetPageStart(page);
            }

            /// <summary>
            /// The selected argument means the cursor is on this row, and active means the row is
            /// also opened. Both eased amounts are stepped here, paging input is taken while the
            /// row is open, and the dialogue boxes for the current page are rebuilt when needed.
            /// </summary>
            public void Update(bool selected, bool active, Input input, ContentManager content, Font font)
            {
                bool rebuilddialog = false;
                bool end = false;
                bool mousewheelhapappenen = false;

                this.selected = selected;

                float selectedgoal = selected ? 1 : 0;
                float activegoal = active ? 1 : 0;

                // Fixed steps make the highlight take 9 frames and the open animation 15 frames;
                // each amount snaps to its goal once it is within one step, so it ends exactly on
                // 0 or 1.
                float selectstep = 1f / 9f;
                float activestep = 1f / 15f;

                if (Math.Abs(selectedgoal - selectedpercent) < selectstep)
                {
                    selectedpercent = selectedgoal;
                }
                else
                {
                    selectedpercent += Math.Sign(selectedgoal - selectedpercent) * selectstep;
                }

                if (Math.Abs(activegoal - activepercent) < activestep)
                {
                    activepercent = activegoal;
                }
                else
                {
                    // Opening from fully closed starts back on page 0, so a row reopened later
                    // does not resume mid-way.
                    if (activepercent == 0)
                    {
                        page = 0;
                        pagefloat = 0;
                    }

                    activepercent += Math.Sign(activegoal - activepercent) * activestep;
                }

                if (activepercent > 0.01f)
                {
                    // A row counts as viewed only once the last page is reached while it is open;
                    // the identifier goes into the shared viewed list.
                    if (!viewed.Contains(identifier))
                    {
                        if (page == GetNumPages() - 1)
                        {
                            viewed.Add(identifier);
                            isviewed = true;
                        }
                    }

                    // Finds the first empty texture slot, stopping at the last index, so at most
                    // one page texture is loaded per frame, in page order.
                    int i;
                    for (i = 0; i < textures.Length - 1; i++)
                    {
                        if (textures[i] == null)
                        {
                            break;
                        }
                    }

                    if (textures[i] == null)
                    {
                        // The asset name is "askboki" followed by the whole page header line,
                        // backslash included, so a header line "\p1" loads the asset "askboki\p1".
                        textures[i] = content.Load<Texture2D>("askboki" + data[GetPageStart(i)]);
                    }

                    // Select only acts once the panel is at least half open; on the last page it
                    // clears the screen's selected flag, which closes the row on the next outer
                    // update.
                    if (input.Select() == input.push && activepercent >= 0.5f)
                    {
                        if (page == GetNumPages() - 1)
                        {
                            AskBoki.selected = false;
                        }
                        else
                        {
                            page++;
                            Sound.Play("menumove");

                            rebuilddialog = true;
                        }
                    }

                    if (input.Right() == input.push && page < GetNumPages() - 1 && !mousewheelhapappenen)
                    {
                        page++;
                        Sound.Play("menumove");

                        rebuilddialog = true;
                    }

                    if (input.Left() == input.push && page > 0 && !mousewheelhapappenen)
                    {
                        page--;
                        Sound.Play("menumove");

                        rebuilddialog = true;
                    }
                }

                // An opened row with no boxes yet gets them built, which covers the first frame
                // after opening.
                if (active && dialog.Count == 0)
                {
                    rebuilddialog = true;
                }

                if (rebuilddialog)
                {
                    if (selected && !end)
                    {
                        // Existing boxes are told to delete before the new page's boxes are added;
                        // they leave the list only when their own Update reports true below.
                        for (int i = dialog.Count - 1; i >= 0; i--)
                        {
                            dialog[i].Delete();
                        }

                        List<string> dialognames = new List<string>();

                        int pagestart = GetPageStart(page);

                        // The loop starts at 1 to skip the page header line counted by
                        // GetNumCaptions.
                        for (int i = 1; i < GetNumCaptions(page); i++)
                        {
                            // Each caption is "x/y/width/text". The text goes to the box, and the
                            // first three fields are parsed as integers for its position and
                            // width.
                            string[] datasplit = data[pagestart + i].Split('/');
                            string name = "Boki";

                            // A text starting "Tonzid:" sets that speaker and strips everything up
                            // to the colon and any spaces after it, so "Tonzid:  hi" becomes "hi".
                            // Text without a prefix is spoken by "Boki".
                            if (datasplit[3].IndexOf("Tonzid:") == 0)
                            {
                                name = "Tonzid";
                                while (datasplit[3][0] != ':')
                                {
                                    datasplit[3] = datasplit[3].Substring(1);
                                }
                                datasplit[3] = datasplit[3].Substring(1);
                                while (datasplit[3][0] == ' ')
                                {
                                    datasplit[3] = datasplit[3].Substring(1);
                                }
                            }

                            if (datasplit[3].IndexOf("Arikan:") == 0)
                            {
                                name = "Arikan";
                                while (datasplit[3][0] != ':')
                                {
                                    datasplit[3] = datasplit[3].Substring(1);
                                }
                                datasplit[3] = datasplit[3].Substring(1);
                                while (datasplit[3][0] == ' ')
                                {
                                    datasplit[3] = datasplit[3].Substring(1);
                                }
                            }

                            DialogueBox box = new DialogueBox(
                                datasplit[3],
                                font,
                                new Vector2(int.Parse(datasplit[0]), int.Parse(datasplit[1])),
                                int.Parse(datasplit[2]),
                                name,
                                3,
                                1
                            );

                            // Within one page only the first box of each speaker shows the name.
                            if (dialognames.Contains(name))
                            {
                                box.showname = false;
                            }
                            else
                            {
                                dialognames.Add(name);
                            }

                            box.textspeed *= 0.5f;

                            dialog.Add(box);
                        }
                    }
                }

                // Closing the row deletes its boxes, which then finish and are removed through
                // their own updates.
                if (!active || end)
                {
                    for (int i = dialog.Count - 1; i >= 0; i--)
                    {
                        dialog[i].Delete();
                    }
                }

                // Iterates backwards so RemoveAt does not skip the box after a removed one.
                for (int i = dialog.Count - 1; i >= 0; i--)
                {
                    if (dialog[i].Update(font))
                    {
                        dialog.RemoveAt(i);
                    }
                }

                // Moves one fifth of the remaining distance each frame: going from page 0 to 1
                // gives 0.2, 0.36, 0.488 and so on.
                pagefloat += (page - pagefloat) / 5f;

                // Rebuilds the whole list from the file, finds the new instance with this
                // identifier and copies over its page, easing and loaded textures so the view
                // carries on; the frame counter restarts.
                if (end)
                {
                    AskBoki.asks = new List<Ask>();

                    ReadAskDataFromFile(content);

                    int i = 0;

                    while (AskBoki.asks[i].identifier != identifier)
                    {
                        i++;
                    }

                    AskBoki.asks[i].page = page;
                    AskBoki.asks[i].pagefloat = pagefloat;
                    AskBoki.asks[i].activepercent = activepercent;
                    AskBoki.asks[i].textures = textures;

                    AskBoki.frame = 0;
                }
            }

            /// <summary>
            /// Returns whether the row is unlocked. A named achievement must be held, and a named
            /// level must be beaten in the matching levelsboki entry. Both fields empty means
            /// unlocked.
            /// </summary>
            public bool CanSelect()
            {
                if (achievement != "" && !Achievements.HasAchievement(achievement))
                {
                    return false;
                }

                if (level != "")
                {
                    string levelbase = level;
                    bool hard = false;
                    // A trailing "hard" asks for the hard-mode clear of the base level, so
                    // "m3hard" checks levelsbeatenhardb for the entry "m3".
                    if (levelbase.Substring(levelbase.Length - 4) == "hard")
                    {
                        hard = true;
                        levelbase = levelbase.Substring(0, levelbase.Length - 4);
                    }

                    for (int i = 0; i < Main.levels.Length; i++)
                    {
                        if (hard)
                        {
                            if (Main.levelsboki[i] == levelbase && Main.levelsbeatenhardb[i])
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // Compares the whole level string, which is the same as levelbase here because
                            // the suffix is stripped only on the hard path.
                            if (Main.levelsboki[i] == level && Main.levelsbeatenb[i])
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }

                return true;
            }

            /// <summary>
            /// Draws the row, lerping it from its list slot to the 800x600 screen by activepercent.
            /// The ypos argument is the negated camera value added to the row's own offset.
            /// </summary>
            public void Draw(SpriteBatch spriteBatch, Font font, float ypos)
            {
                int rowheight = height;

                // The selected row slides right by up to 40 pixels as its highlight eases in.
                Rectangle panel = new Rectangle(80 + (int)(40 * selectedpercent), 20 + this.ypos + (int)ypos, 600, rowheight);
                Rectangle fullscreen = new Rectangle(0, 0, 800, 600);

                panel.X = (int)Microsoft.Xna.Framework.MathHelper.Lerp(panel.X, fullscreen.X, activepercent);
                panel.Y = (int)Microsoft.Xna.Framework.MathHelper.Lerp(panel.Y, fullscreen.Y, activepercent);
                panel.Width = (int)Microsoft.Xna.Framework.MathHelper.Lerp(panel.Width, fullscreen.Width, activepercent);
                panel.Height = (int)Microsoft.Xna.Framework.MathHelper.Lerp(panel.Height, fullscreen.Height, activepercent);

                // This is 1 on the first page and falls to 0 as pagefloat reaches 1, so row text
                // and shadows fade once the player leaves page 0.
                float firstpagefade = 1f - pagefloat;
                firstpagefade = Microsoft.Xna.Framework.MathHelper.Clamp(firstpagefade, 0f, 1f);

                float brightness = 0.7f;
                // The row with the identifier "exgal" gets a black backdrop instead of grey.
                if (identifier == "exgal")
                {
                    brightness = 0f;
                }

                spriteBatch.Draw(Main.whitepixel, panel, Color.Lerp(new Color(0, 0, 0, 0), new Color(brightness, brightness, brightness, 0.8f), activepercent));

                if (activepercent > 0.01f)
                {
                    // Horizontal lines every 20 pixels over the opened panel, faded in with
                    // activepercent.
                    for (int i = 0; i < panel.Height; i += 20)
                    {
                        spriteBatch.Draw(Main.whitepixel, new Rectangle(panel.X, panel.Y + i, panel.Width, 2), Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 1f, 0.2f), activepercent));
                    }
                }

                Color rowcolor = Color.Lerp(new Color(0, 0, 0, 0.8f), new Color(0, 0, 0, 0.9f * firstpagefade), activepercent);

                // The frame counter gives a 50-frame cycle, and unviewed closed rows change colour
                // for the first 25 frames of each cycle to blink.
                if (frame % 50 < 25)
                {
                    if (!isviewed && activepercent < 0.1f)
                    {
                        rowcolor.R = 10;
                        rowcolor.G = 10;
                    }
                }

                // Locked rows get a red component on their background.
                if (!CanSelect())
                {
                    rowcolor.R = 40;
                }

                spriteBatch.Draw(Main.whitepixel, new Rectangle(panel.X, panel.Y, panel.Width, rowheight), rowcolor);
                Color bordercolor = Color.White;
                bordercolor = Color.Lerp(bordercolor, Color.DimGray, 1f - selectedpercent);

                if (frame % 50 < 25)
                {
                    if (!isviewed)
                    {
                        bordercolor = new Color(200, 200, 150, 255);
                    }
                }

                if (selected)
                {
                    Main.DrawBorderRainbow(spriteBatch, Main.whitepixel, Main.gradienttrans, Main.gradientmirror, (float)frame / 240, 1, 1, 5, panel.Center.X, panel.Center.Y, panel.Width, panel.Height);
                    Main.DrawBorder(spriteBatch, Main.whitepixel, bordercolor, 2, panel.Center.X, panel.Center.Y, panel.Width, panel.Height);
                }
                else
                {
                    Main.DrawBorder(spriteBatch, Main.whitepixel, bordercolor, 1, panel.Center.X, panel.Center.Y, panel.Width, panel.Height);

                }

                // Centers the text lines around the middle of the row. With 3 lines the offset is
                // -2, so lines sit at -40, -20 and 0 pixels from middle + 8; a single line sits at
                // -12.
                float questionrowoffset = (question.Count - 1) / -2f - 1;

                Color textcolor = Color.Lerp(Color.Gray, Color.White, selectedpercent);
                textcolor = Color.Lerp(textcolor, Color.TransparentWhite, activepercent * (1f - firstpagefade));

                char iconchar = '?';

                // fontgraphic is read as a 16-column grid of 64-pixel cells; '?' (63) maps to the
                // cell at (960, 192). The first draw is a shadow offset by 3 pixels.
                spriteBatch.Draw(Main.fontgraphic, new Vector2(panel.X + 40 + 3, panel.Top + rowheight / 2 + 3), new Rectangle(iconchar % 16 * 64, iconchar / 16 * 64, 64, 64), new Color(0, 0, 0, 0.4f * firstpagefade), selected ? selectedpercent * (float)Math.PI * 0f : 0f, Vector2.One * 32, 1, SpriteEffects.None, 0);
                spriteBatch.Draw(Main.fontgraphic, new Vector2(panel.X + 40, panel.Top + rowheight / 2), new Rectangle(iconchar % 16 * 64, iconchar / 16 * 64, 64, 64), CanSelect() ? textcolor : Color.Red, selected ? selectedpercent * (float)Math.PI * 0f : 0f, Vector2.One * 32, 1, SpriteEffects.None, 0);

                if (!isviewed && activepercent < 0.1f)
                {
                    iconchar = '\u001D';
                    // The source starts one cell left of the glyph's cell and is three cells wide,
                    // centred on (96, 32). Its scale is 0.5 when not selected; when selected it
                    // starts at 1.0 and shrinks back to 0.5 as selectedpercent reaches 1.
                    spriteBatch.Draw(Main.fontgraphicalt, new Vector2(panel.X + 40, panel.Top + rowheight / 2), new Rectangle(iconchar % 16 * 64 - 64, iconchar / 16 * 64, 64 * 3, 64), selected ? Color.Yellow : new Color(200, 200, 50), 0, new Vector2(96, 32), 1f / 2 * (selected ? 2 - selectedpercent : 1), SpriteEffects.None, 0);
                }

                Color accentcolor = textcolor;

                float accentscale = 0.9f;

                // Unlocked text drops its blue and the accent is dimmed to 90%; locked text has
                // its green and blue halved and the accent drops its blue.
                if (CanSelect())
                {
                    textcolor.B = 0;

                    accentcolor.R = (byte)(accentcolor.R * accentscale);
                    accentcolor.G = (byte)(accentcolor.G * accentscale);
                    accentcolor.B = (byte)(accentcolor.B * accentscale);
                }
                else
                {
                    textcolor.G /= 2;
                    textcolor.B /= 2;

                    accentcolor.B = 0;
                }

                for (int i = 0; i < question.Count; i++)
                {
                    font.EnableColorSwitch(new List<Color>() { accentcolor, textcolor });
                    font.DrawStringOneFrameShadow(question[i], new Vector2(panel.X + 80, panel.Top + rowheight / 2 + 8 + 20 * (i + questionrowoffset)), textcolor, new Color(0, 0, 0, 0.8f * firstpagefade), 24, 24* 1, 2, 2);
                }

                if (activepercent > 0.01f)
                {
                    // The "Asked by" lines slide in from 100 pixels to the right as the row opens.
                    Vector2 askedslide = new Vector2(100, 0) * (1f - activepercent);
                    font.DrawStringRightOneFrameShadow("Asked by:", new Vector2(panel.X + 750, panel.Top + rowheight - 50) + askedslide, accentcolor, new Color(0, 0, 0, 0.8f * firstpagefade), 24, 24 * 1, 2, 2);
                    font.DrawStringRightOneFrameShadow(asker, new Vector2(panel.X + 750, panel.Top + rowheight - 30) + askedslide, accentcolor, new Color(0, 0, 0, 0.8f * firstpagefade), 24, 24 * 1, 2, 2);
                }


                // Only the page at floor(pagefloat) and the one after it are drawn, which covers
                // any crossfade. With pagefloat 0.3, page 0 gets alpha 0.7 and page 1 gets 0.3.
                int lowerpage = (int)Math.Floor(pagefloat);

                for (int i = lowerpage; i < lowerpage + 2; i++)
                {
                    if (activepercent > 0.01f)
                    {
                        if (i < textures.Length)
                        {
                            if (textures[i] == null)
                            {
                                continue;
                            }

                            float aspect = (float)textures[i].Height / textures[i].Width;
                            int texturespotY = panel.Top;

                            // Page 0 sits below the row text, and later pages move up to the panel
                            // top as the row opens.
                            if (i == 0)
                            {
                                texturespotY += rowheight;
                            }
                            else
                            {
                                texturespotY += (int)(rowheight * (1f - activepercent));
                            }

                            int textureheight = panel.Bottom - texturespotY;

                            int padding = 20;
                            texturespotY += padding / 2;
                            textureheight -= padding;

                            // Pages ahead of the current one are shifted right by 100 pixels per
                            // page of distance, and earlier pages are shifted left.
                            int slidex = (int)((pagefloat - i) * (-100));
                            // Only the top portion of the image, in proportion to activepercent,
                            // is sampled. Dividing the width by activepercent as well stretches it
                            // while opening; at activepercent 1 the width is height / aspect,
                            // which keeps the image's proportions.
                            int sourceheight = (int)(textures[i].Height * activepercent);
                            int newwidth = (int)(textureheight / aspect / activepercent);

                            int outlinecopies = 4;

                            // Four black copies offset by one pixel at 0, 90, 180 and 270 degrees,
                            // at half the page alpha, form an outline behind the page.
                            for (int u = 0; u < outlinecopies; u++)
                            {
                                Vector2 outlineoffset = Main.AngleToVector((u * (float)Math.PI * 2) / outlinecopies) * 1;

                                spriteBatch.Draw(textures[i], new Rectangle(panel.Center.X - newwidth / 2 + slidex + (int)outlineoffset.X, texturespotY + (int)outlineoffset.Y, newwidth, textureheight), new Rectangle(0, 0, textures[i].Width, sourceheight), new Color(0, 0, 0, (1 - Math.Abs(i - pagefloat)) / 2));
                            }

                            spriteBatch.Draw(textures[i], new Rectangle(panel.Center.X - newwidth / 2 + slidex, texturespotY, newwidth, textureheight), new Rectangle(0, 0, textures[i].Width, sourceheight), new Color(1f, 1f, 1f, 1 - Math.Abs(i - pagefloat)));
                        }
                    }
                }

                {
                    // The arrow animation advances one of eight frames every 8 game frames. A
                    // second layer with the next frame, weighted by the fractional part, blends
                    // the step.
                    float arrowframe = (frame / 8f) % 8;
                    float arrowphase = (frame / 10f);

                    // The left arrow fades in once pagefloat leaves page 0, and the right arrow
                    // fades out on the last page; both are scaled by activepercent, so they are
                    // invisible on closed rows.
                    float leftarrowalpha = Microsoft.Xna.Framework.MathHelper.Clamp(pagefloat, 0f, 1f);
                    float rightarrowalpha = Microsoft.Xna.Framework.MathHelper.Clamp(GetNumPages() - 1 - pagefloat, 0f, 1f);

                    leftarrowalpha *= activepercent;
                    rightarrowalpha *= activepercent;

                    spriteBatch.Draw(Main.pauseborder, new Vector2(750 + (int)Math.Round(Math.Sin(arrowphase) * 3), 300), new Rectangle((int)arrowframe * 32, 400, 32, 86), new Color(Color.White, rightarrowalpha), 0, new Vector2(0, 43), 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(Main.pauseborder, new Vector2(50 - (int)Math.Round(Math.Sin(arrowphase) * 3), 300), new Rectangle((int)arrowframe * 32, 400, 32, 86), new Color(Color.White, leftarrowalpha), (float)Math.PI, new Vector2(0, 43), 1, SpriteEffects.None, 0);

                    spriteBatch.Draw(Main.pauseborder, new Vector2(750 + (int)Math.Round(Math.Sin(arrowphase) * 3), 300), new Rectangle((int)(((arrowframe + 1) % 8)) * 32, 400, 32, 86), new Color(Color.White, rightarrowalpha * (arrowframe % 1)), 0, new Vector2(0, 43), 1, SpriteEffects.None, 0);
                    spriteBatch.Draw(Main.pauseborder, new Vector2(50 - (int)Math.Round(Math.Sin(arrowphase) * 3), 300), new Rectangle((int)(((arrowframe + 1) % 8)) * 32, 400, 32, 86), new Color(Color.White, leftarrowalpha * (arrowframe % 1)), (float)Math.PI, new Vector2(0, 43), 1, SpriteEffects.None, 0);

                    // Dialogue boxes are drawn last, over the page images.
                    for (int i = 0; i < dialog.Count; i++)
                    {
                        dialog[i].Draw(spriteBatch, Main.dialoguebox);
                    }
                }
            }
        }

        /// <summary>
        /// Rows in file order; the cursor indexes this list.
        /// </summary>
        public static List<Ask> asks;

        private static int cursor;

        /// <summary>
        /// True while the cursor row is opened; Ask.Update clears it when Select is pressed on the
        /// last page.
        /// </summary>
        private static bool selected;

        /// <summary>
        /// Vertical scroll in pixels, eased toward the cursor row.
        /// </summary>
        private static float camera;

        /// <summary>
        /// Frame counter driving blinking, the arrow animation and the rainbow border phase.
        /// </summary>
        private static int frame;

        private static bool unlockmessage;
        private static string unlockmessage1, unlockmessage2, unlockmessage3;
        /// <summary>
        /// Eased 0..1 visibility of the unlock window.
        /// </summary>
        private static float unlockmessagepercent;

        /// <summary>
        /// Identifiers whose last page has been reached. Init does not reset it, so it keeps its
        /// contents between visits.
        /// </summary>
        public static List<string> viewed = new List<string>();

        public static bool[] unlocked;

        /// <summary>
        /// True when some unlocked row has not been viewed yet.
        /// </summary>
        public static bool newunlocks;

        public static void Init(Input input, ContentManager content)
        {
            Main.hardmode = false;

            unlockmessage = false;
            unlockmessagepercent = 0;

            cursor = 0;
            camera = 0;

            frame = 0;

            selected = false;

            Ask.totalheight = 80;

            // This must come before ReadAskDataFromFile, because locked rows put this key name
            // into their placeholder text when they are built.
            Ask.inputstring = input.GetKeyName("Select", true);

            asks = new List<Ask>();

            ReadAskDataFromFile(content);

            newunlocks = false;

            unlocked = new bool[asks.Count()];
            for (int i = 0; i < unlocked.Length; i++)
            {
                if (asks[i].CanSelect())
                {
                    asks[i].isviewed = viewed.Contains(asks[i].identifier);
                    if (!asks[i].isviewed)
                    {
                        newunlocks = true;
                    }
                    unlocked[i] = true;
                }
                else
                {
                    // Locked rows are marked viewed so they neither blink nor count toward
                    // newunlocks.
                    asks[i].isviewed = true;
                    unlocked[i] = false;
                }
            }
        }

        public static void Update(Input input, Font font, ContentManager content)
        {
            frame++;

            // While the unlock window is up, cursor movement and opening are blocked. Select
            // dismisses the window only when no menu messages are pending.
            if (unlockmessage)
            {
                if (input.Select() == input.push && Main.menumessages.Count() == 0)
                {
                    Sound.Play("menuselect");
                    unlockmessage = false;
                }

                unlockmessagepercent += (1 - unlockmessagepercent) / 5f;
            }
            else
            {
                unlockmessagepercent += (0 - unlockmessagepercent) / 5f;

                if (input.DownRepeat() && cursor < asks.Count() - 1 && !selected && Main.menumessages.Count() == 0)
                {
                    cursor++;
                    Sound.Play("menumove");
                }

                if (input.UpRepeat() && cursor > 0 && !selected && Main.menumessages.Count() == 0)
                {
                    cursor--;
                    Sound.Play("menumove");
                }

                if (input.Select() == input.push && Main.menumessages.Count() == 0)
                {
                    // Select on a locked row shows its unlock requirements instead of opening it;
                    // on an already open row, paging is left to Ask.Update.
                    if (!selected && !asks[cursor].CanSelect())
                    {
                        SetUnlockMessage(cursor, content.RootDirectory);
                    }
                    else if (!selected)
                    {
                        selected = true;
                    }

                    Sound.Play("menuselect");
                }

                // Grab shows the requirements of the cursor row whether it is locked or not.
                if (input.Grab() == input.push && Main.menumessages.Count() == 0 && !selected)
                {
                    SetUnlockMessage(cursor, content.RootDirectory);
                }
            }

            // Aims to put the cursor row's centre 50 pixels below screen centre, clamped to the
            // list. A row at ypos 80 with height 60 gives 80 + 30 - 300 + 50 = -140, which is
            // clamped to 0.
            float cameratarget = Microsoft.Xna.Framework.MathHelper.Clamp(asks[cursor].ypos + asks[cursor].height / 2 - 600 / 2 + 50, 0, Ask.totalheight - 600 + 50);

            camera += (cameratarget - camera) / 5f;

            // Back unwinds one layer at a time: first the unlock window, then the opened row, and
            // only then does it leave for the main menu.
            if (input.Back() == input.push && Main.menumessages.Count() == 0)
            {
                if (unlockmessage)
                {
                    Sound.Play("menuselect");
                    unlockmessage = false;
                }
                else if (selected)
                {
                    Sound.Play("menuselect");
                    selected = !selected;
                }
                else
                {
                    Main.nextmode = Main.GameMode.MainMenu;
                }
            }

            for (int i = 0; i < asks.Count(); i++)
            {
                // Every row is updated each frame so unselected rows can ease back down and finish
                // their boxes.
                asks[i].Update(cursor == i, cursor == i && selected, input, content, font);
            }

            font.UpdateStrings(3);
        }

        /// <summary>
        /// Fills the three unlock window lines for row num. The checks are not exclusive, so when
        /// both an achievement and a level are set, the level text overwrites the achievement text.
        /// </summary>
        public static void SetUnlockMessage(int num, string rootdirectory)
        {
            unlockmessage = true;

            if (asks[num].achievement == "" && asks[num].level == "")
            {
                unlockmessage1 = "Unlock Challenge: None";
                unlockmessage2 = "Available by default.";
                unlockmessage3 = "";
            }

            if (asks[num].achievement != "")
            {
                int i = 0;

                // Finds the achievement by its short name; a progress line such as "(3 / 10)"
                // appears only when the achievement needs more than one step.
                while (Achievements.shortnames[i] != asks[num].achievement)
                {
                    i++;
                }

                unlockmessage1 = "Unlock Challenge: \"" + Achievements.names[i] + "\"";
                unlockmessage2 = Achievements.descriptions[i];
                if (Achievements.maxnums[i] > 1)
                {
                    unlockmessage3 = "(" + Achievements.nums[i] + " / " + Achievements.maxnums[i] + ")";
                }
                else
                {
                    unlockmessage3 = "";
                }
            }

            if (asks[num].level != "")
            {
                string levelbase = asks[num].level;
                bool hard = false;
                if (levelbase.Substring(levelbase.Length - 4) == "hard")
                {
                    hard = true;
                    levelbase = levelbase.Substring(0, levelbase.Length - 4);
                }

                int i = 0;

                // Looks up the base level in levelsboki; its position i gives the 1-based level
                // number used in the text.
                while (Main.levelsboki[i] != levelbase)
                {
                    i++;
                }

                string levelname = Main.levelsboki[i];

                // A leading '*' on the stored entry is dropped before it is used as a file name.
                if (levelname[0] == '*')
                {
                    levelname = levelname.Remove(0, 1);
                }

                // The display name is read from the level's text file through Main's shared path
                // state, so textfilepath and customlevel are set first.
                Main.textfilepath = rootdirectory + "\\levels\\" + levelname + ".txt";
                Main.customlevel = false;

                levelname = Main.ReadTextFile("NA", "Level Name");

                string levelnumstring = Main.GetLevelNumString(i + 1, false);

                if (hard)
                {
                    unlockmessage1 = "Unlock Mission: \"" + levelname + " - Hard\"";
                    unlockmessage2 = "Beat " + levelnumstring + " on hard mode as Boki!";
                }
                else
                {
                    unlockmessage1 = "Unlock Mission: \"" + levelname + "\"";
                    unlockmessage2 = "Beat " + levelnumstring + " as Boki!";
                }

                unlockmessage3 = "";
            }
            
            
        }

        public static void Unload()
        {
            asks = null;
        }

        /// <summary>
        /// Draws the title, every row except the cursor row, and then the cursor row so its
        /// expanded panel lies on top. The unlock window is drawn outside this sprite batch, and a
        /// last batch draws the queued text layer 3 above everything.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, Font font, Effect textEffect, Texture2D textbg)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            font.UseAltFont(1);

            font.DrawStringCenterOneFrameShadow("Ask Boki!", new Vector2(400, 20), Color.White, Color.Black, 53, 53, 4, 4);

            font.UseAltFont(0);

            for (int i = 0; i < asks.Count(); i++)
            {
                if (i != cursor)
                {
                    asks[i].Draw(spriteBatch, font, -camera);
                }
            }

            asks[cursor].Draw(spriteBatch, font, -camera);

            spriteBatch.End();

            if (unlockmessagepercent > 0.01f)
            {
                Gallery.DrawUnlockWindow(unlockmessagepercent, unlockmessage1, unlockmessage2, unlockmessage3, spriteBatch, font, Main.circuitEffect2, textEffect, Main.groundtexture[0], textbg, frame, 0);
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            font.DrawAllStrings(3);
            spriteBatch.End();
        }

        public static string GetFilename(ContentManager content)
        {
            return content.RootDirectory + "\\askboki\\askdata.dat";
        }

        /// <summary>
        /// Reads the whole file, then splits it into records at lines that begin with '='. A record
        /// is added only when the next '=' line is reached, so the last record must be followed by
        /// one. Each flushed record needs five fixed lines: identifier, question, asker,
        /// achievement and level, with "none" meaning empty. All lines after those five are its
        /// caption data.
        /// </summary>
        public static void ReadAskDataFromFile(ContentManager content)
        {
            // Restarting the stack at 80 makes a reload lay rows out from the top again; rows are
            // appended to asks, which the caller must already have created.
            Ask.totalheight = 80;

            FileStream fileStream = new FileStream(GetFilename(content), FileMode.Open);

            StreamReader sr = new StreamReader(fileStream);

            bool stop = false;

            List<string> data = new List<string>();

            while (!stop)
            {
                string line = sr.ReadLine();

                if (line == null)
                {
                    stop = true;
                }
                else
                {
                    data.Add(line);
                }
            }

            sr.Close();

            fileStream.Close();

            List<string> recordlines = new List<string>();

            stop = false;
            for (int j = 0; j < data.Count(); j++)
            {
                // The '=' line itself is never stored: j is advanced so the line after it is added
                // in the same pass as the first line of the new record.
                if (data[j].Length > 0 && data[j][0] == '=')
                {
                    // Lines gathered before the first '=' line are flushed the same way when there
                    // are at least two of them.
                    if (recordlines.Count() > 1)
                    {
                        string[] captionlines = new string[recordlines.Count() - 5];

                        for (int i = 0; i < captionlines.Length; i++)
                        {
                            captionlines[i] = recordlines[i + 5];
                        }

                        if (recordlines[3] == "none")
                        {
                            recordlines[3] = "";
                        }

                        if (recordlines[4] == "none")
                        {
                            recordlines[4] = "";
                        }

                        asks.Add(new Ask(recordlines[0], recordlines[1], recordlines[2], captionlines, recordlines[3], recordlines[4]));
                    }

                    recordlines = new List<string>();

                    j++;
                }

                if (j < data.Count())
                {
                    recordlines.Add(data[j]);
                }
            }
        }

        public static void ChangeTextBoxCoords(string identifier, int line, int x, int y, int width)
        {

        }
    }
}
