/*
 * Draws one icon of the mission selection screen in two passes over a shared SpriteBatch.
 * DrawLayer1 paints a backing tile: a flat fill with a gradient texture laid over it, coloured by
 * the mission's state. DrawLayer2 draws the icon image with a one-pixel shadow, or with an
 * animated ring halo for world markers, and then draws the tinted face. Both read the icon's
 * shared state: position, focuspercent (0 unfocused to 1 focused, which blends every colour),
 * openpercent, the size from GetWidth2 and GetHeight2, and the save data. As openpercent rises, a
 * world marker's tile shrinks away while its image grows toward targetwidth and targetheight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ICSharpCode;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Windows.Forms;
namespace kitty
{
	public partial class Main : Game
    {

        public partial class MissionIcon
        {
            /// <summary>
            /// Skips directories and fully opened world markers, and draws nothing unless
            /// missionnum is non-negative. Otherwise it picks a fill colour (lightcolor) and a
            /// gradient tint (backcolor) from the first matching state in the chain below. Each is
            /// blended from its unfocused to its focused shade by focuspercent, and alpha is
            /// applied to both.
            /// </summary>
            public void DrawLayer1(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Font font, byte alpha)
            {
                // At openpercent 1 the scaled size below would be zero, so returning here avoids
                // two empty draws.
                if (isworldmarker && openpercent == 1)
                {
                    return;
                }
                if (isdirectory)
                {
                    return;
                }


                int width = GetWidth2();
                int height = GetHeight2();

                // A world marker's tile shrinks as it opens: at openpercent 0.25 a width of 100
                // becomes (int)(100 * 0.75) = 75.
                if (isworldmarker)
                {
                    height = (int)(height * (1 - openpercent));
                    width = (int)(width * (1 - openpercent));
                }
                if (missionnum >= 0)
                {

                    Color backcolor; Color lightcolor;
                    if (!empty && !locked)
                    {
                        // The conditions are tested in priority order. A mission with a non-empty
                        // error string ignores every completion state, and pack-building mode
                        // overrides all colours taken from the save data.
                        if (error != "")
                        {
                            backcolor = new Color(Color.Lerp(Color.Black, Color.DimGray, focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(Color.Black, Color.DimGray, focuspercent), alpha);
                        }
                        else if ((Main.creatingpack) && (Main.missionmenutransitionpercent == 0) && (Main.levelpackstrings != null) && (Main.levelpackstrings.Contains(Main.files[missionnum - 1].Remove(Main.files[missionnum - 1].Length - 4).Substring(8))))
                        {
                            // Reached when the entry Main.files[missionnum - 1], with its last
                            // four characters removed and then its first eight skipped, is listed
                            // in Main.levelpackstrings. For example, a 20-character entry yields
                            // characters 8 through 15.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(255, 255, 255), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(110, 180, 110), new Color(220, 255, 220), focuspercent), alpha);
                        }
                        else if (Main.creatingpack)
                        {
                            // In pack-building mode, missions not in the current pack are drawn in
                            // dark gray.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(128, 128, 128), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(30, 30, 30), new Color(50, 50, 50), focuspercent), alpha);
                        }
                        else if (data.IsPerfect() && data.IsBeatenOnHard())
                        {
                            // Perfect and beaten on hard takes precedence over every later check,
                            // including the one for missionnum past Main.levels.Length.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(255, 255, 255), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(180, 180, 110), new Color(220, 220, 50), focuspercent), alpha);

                        }
                        else if (missionnum > Main.levels.Length)
                        {
                            // Only missions numbered above Main.levels.Length reach this green
                            // tile, and only when none of the states above apply.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(180, 200, 180), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(70, 110, 70), new Color(120, 220, 120), focuspercent), alpha);

                        }
                        else if (data.IsBeatenOnHard() && !NoHardMode(missionnum, currentCharacter))
                        {
                            // Beaten on hard counts only when NoHardMode is false for this mission
                            // and currentCharacter; otherwise the mission falls through to the
                            // IsBeaten checks.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(128, 128, 128), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(120, 120, 120), new Color(255, 255, 255), focuspercent), alpha);

                        }
                        else if (data.IsBeaten(false))
                        {
                            // IsBeaten(false) is tested before IsBeaten(true), so a mission
                            // satisfying both gets this colour.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(240, 150, 255), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(new Color(120, 100, 150), new Color(120, 130, 220), focuspercent), alpha);

                        }
                        else if (data.IsBeaten(true))
                        {
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(120, 75, 128), focuspercent), alpha);
                            // Here the fill fades from a dark tone toward black as focus rises,
                            // the reverse of the other states.
                            lightcolor = new Color(Color.Lerp(new Color(30, 25, 40), new Color(0, 0, 0), focuspercent), alpha);

                        }
                        else
                        {
                            // The fallback fill is black at every focus level because both Lerp
                            // ends are black; only the gradient turns red on focus.
                            backcolor = new Color(Color.Lerp(Color.Black, new Color(160, 20, 20), focuspercent), alpha);
                            lightcolor = new Color(Color.Lerp(Color.Black, Color.Black, focuspercent), alpha);

                        }
                    }
                    else if (empty)
                    {
                        // Empty and locked slots share the same focused colours and differ only in
                        // the unfocused fill.
                        backcolor = new Color(Color.Lerp(Color.Black, new Color(20, 20, 80), focuspercent), alpha);
                        lightcolor = new Color(Color.Lerp(new Color(10, 15, 25), new Color(50, 70, 150), focuspercent), alpha);
                    }
                    else
                    {
                        backcolor = new Color(Color.Lerp(Color.Black, new Color(20, 20, 80), focuspercent), alpha);
                        lightcolor = new Color(Color.Lerp(new Color(20, 30, 50), new Color(50, 70, 150), focuspercent), alpha);
                    }
                    // The plain fill is drawn first and the gradient texture second over the same
                    // rectangle, so backcolor's gradient lies on top of lightcolor. Halving uses
                    // integer division, so an odd width of 75 starts 37 pixels left of position.
                    spriteBatch.Draw(whitepixel, new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2, width, height), lightcolor);
                    spriteBatch.Draw(gradienttrans, new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2, width, height), backcolor);
                }





            }

            /// <summary>
            /// Draws the icon image for this slot. With drawtrans false, it first draws an outline
            /// (four one-pixel shadow copies, or a ring halo for world markers) and takes the face
            /// tint from the status colour chain. With drawtrans true, it skips the outline and
            /// uses a simpler tint. Directories, locked slots and a negative missionnum draw
            /// nothing.
            /// </summary>
            public void DrawLayer2(SpriteBatch spriteBatch, Texture2D whitepixel, Texture2D gradienttrans, Texture2D gradientmirror, Font font, byte alpha, bool drawtrans)
            {
                if (isdirectory)
                {
                    return;
                }
                int width = GetWidth2();
                int height = GetHeight2();
                // World markers grow toward targetwidth and targetheight and reach them once
                // openpercent hits 0.25. At openpercent 0.1, bigchange is 0.4, so a width of 100
                // with a target of 200 becomes 140.
                if (isworldmarker)
                {
                    float bigchange = Math.Min(openpercent * 4, 1);
                    width = (int)MathHelper.Lerp(width, targetwidth, bigchange);
                    height = (int)MathHelper.Lerp(height, targetheight, bigchange);
                }


                // Empty slots that are not world markers are faded: alpha is scaled by 0.3 when
                // unfocused, up to 0.8 when focused, so alpha 200 becomes 60 at focuspercent 0.
                if (empty && !isworldmarker)
                {
                    float percent = MathHelper.Lerp(0.3f, 0.8f, focuspercent);
                    alpha = (byte)(((float)alpha) * percent);
                }




                if (missionnum >= 0 && !locked)
                {

                    // When a render target is attached, the image is refreshed from it on every
                    // call, so the icon shows its latest rendered contents.
                    if (rendertarget != null)
                    {
                        this.image = rendertarget.GetTexture();
                    }

                    // The Flip cheat mirrors every image draw below vertically, including the
                    // shadow and halo copies.
                    SpriteEffects spriteeffects = SpriteEffects.None;
                    if (Cheats.Active(Cheat.Flip))
                    {
                        spriteeffects = SpriteEffects.FlipVertically;
                    }

                    // The default shadow is black at a quarter of alpha; integer division means
                    // alpha 255 gives 63.
                    Color colorblack = new Color(0, 0, 0, alpha / 4);
                    int yadd = 0;
                    // World markers get a stronger near-black outline at half alpha and are
                    // shifted down two pixels, unless worldmarkerhardmode cancels the shift back
                    // to zero.
                    if (isworldmarker || isdirectory)
                    {
                        colorblack = new Color(1, 1, 1, alpha / 2);
                        yadd = 2;

                        if (worldmarkerhardmode)
                        {
                            yadd += -2;
                        }
                    }

                    Color lightcolor;
                    // The normal pass mirrors DrawLayer1's state chain to pick the face tint, then
                    // draws the outline before the face.
                    if (!drawtrans)
                    {
                        if (!empty)
                        {
                            if (error != "")
                            {
                                lightcolor = new Color(Color.Lerp(new Color(50, 50, 50), Color.DimGray, focuspercent), alpha);
                            }
                            else if ((Main.creatingpack) && (Main.missionmenutransitionpercent == 0) && (Main.levelpackstrings != null) && (Main.levelpackstrings.Contains(Main.files[missionnum - 1].Remove(Main.files[missionnum - 1].Length - 4).Substring(8))))
                            {
                                lightcolor = new Color(Color.White, alpha);
                            }
                            else if (Main.creatingpack)
                            {
                                lightcolor = new Color(Color.Lerp(new Color(50, 50, 50), Color.DimGray, focuspercent), alpha);
                            }
                            else if (data.IsPerfect() && data.IsBeatenOnHard())
                            {
                                lightcolor = new Color(Color.Lerp(new Color(200, 200, 170), new Color(255, 255, 255), focuspercent), alpha);


                            }
                            else if (missionnum > Main.levels.Length)
                            {
                                lightcolor = new Color(Color.Lerp(new Color(170, 200, 170), new Color(200, 255, 200), focuspercent), alpha);
                            }
                            else if (data.IsBeatenOnHard() && !NoHardMode(missionnum, currentCharacter))
                            {
                                lightcolor = new Color(Color.Lerp(Color.Gray, new Color(255, 255, 255), focuspercent), alpha);
                            }
                            else if (data.IsBeaten(false))
                            {
                                lightcolor = new Color(Color.Lerp(Color.Gray, new Color(160, 160, 255), focuspercent), alpha);
                            }
                            else if (data.IsBeaten(true))
                            {
                                lightcolor = new Color(Color.Lerp(Color.Gray, new Color(80, 80, 128), focuspercent), alpha);
                            }
                            else
                            {
                                lightcolor = new Color(Color.Lerp(new Color(140, 90, 90), new Color(255, 160, 160), focuspercent), alpha);
                            }
                        }
                        else
                        {
                            // Empty slots start from white here; the dimming further down reduces
                            // it.
                            lightcolor = new Color(255, 255, 255, alpha);
                        }
                        // World markers build a list of halo colours, where entry n-1 colours ring
                        // n. The list holds 1 entry for arenas and levels, 4 when focused, 5 for
                        // the next world, 9 for a beaten world and 10 for a world.
                        if (isworldmarker || isdirectory)
                        {
                            bool f = focused;
                            List<Color> a = new List<Color>();

                            // A focused marker uses a fixed four-ring outline whatever its state:
                            // black at ring 1, nothing at ring 2, faint black at ring 3 and white
                            // at ring 4.
                            if (focused)
                            {
                                a.Add(Color.Black);
                                a.Add(Color.TransparentBlack);
                                a.Add(new Color(0, 0, 0, 100));
                                a.Add(Color.White);
                            }
                            else if (worldmarkerstate == 3) //world
                            {
                                // k pulses with frame between 0.2 and 1.0 and sets the third
                                // ring's alpha directly.
                                float k = ((float)Math.Sin((double)(frame / 30.0f))) * 0.4f + 0.6f;
                                a.Add(new Color(30, 30, 0));
                                a.Add(Color.White);
                                a.Add(new Color(1f, 1f, 1f, (float)k));
                                // This branch runs only when focused is false, so f is false and k
                                // is always quadrupled here. The outer glow alphas therefore pulse
                                // between 0.8 and 4 times their listed factors; for example, the
                                // 0.05 ring peaks at 0.2.
                                if (!f)
                                {
                                    k *= 4;
                                }

                                a.Add(new Color(1f, 1f, 1f, (float)(0.1f)));
                                a.Add(new Color(1f, 1f, 0.8f, (float)(0.05f * k)));
                                a.Add(new Color(1f, 1f, 0.6f, (float)(0.04f * k)));
                                a.Add(new Color(1f, 1f, 0.4f, (float)(0.03f * k)));
                                a.Add(new Color(1f, 1f, 0.2f, (float)(0.02f * k)));
                                a.Add(new Color(1f, 1f, 0.1f, (float)(0.01f * k)));
                                a.Add(new Color(1f, 1f, 0.1f, (float)(0.01f * k)));
                            }
                            else if (worldmarkerstate == 2) //beaten world
                            {
                                // The beaten-world pulse is narrower, from 0.3 to 0.9, and its
                                // outer rings fade toward blue instead of yellow.
                                float k = ((float)Math.Sin((double)(frame / 30.0f))) * 0.3f + 0.6f;
                                a.Add(new Color(50, 50, 50));
                                a.Add(Color.White);
                                a.Add(new Color(1f, 1f, 1f, (float)k));
                                if (!f)
                                {
                                    k *= 4;
                                }
                                a.Add(new Color(1f, 1f, 1f, (float)(0.1f * k)));
                                a.Add(new Color(0.8f, 0.8f, 1f, (float)(0.1f * k)));
                                a.Add(new Color(0.6f, 0.6f, 1f, (float)(0.1f * k)));
                                a.Add(new Color(0.4f, 0.4f, 1f, (float)(0.05f * k)));
                                a.Add(new Color(0.2f, 0.2f, 1f, (float)(0.02f * k)));
                                a.Add(new Color(0.1f, 0.1f, 1f, (float)(0.01f * k)));

                            }
                            else if (worldmarkerstate == 1) //this is next world
                            {
                                // The next world gets a static five-ring outline that ends in a
                                // faint magenta ring.
                                a.Add(Color.Black);
                                a.Add(Color.White);
                                a.Add(new Color(255, 255, 255, 100));
                                a.Add(new Color(255, 255, 255, 30));
                                a.Add(new Color(255, 100, 255, 30));
                            }
                            else if (worldmarkerstate == 0) //next arena
                            {
                                // Arenas and plain levels get a single ring whose alpha follows
                                // the icon's alpha.
                                a.Add(new Color(200, 200, 200, alpha));
                            }
                            else //level
                            {
                                a.Add(new Color(120, 120, 120, alpha));
                            }
                            int colorcount = a.Count();
                            // openpercent reveals the rings, which are drawn from the outermost
                            // visible one inward. With 10 colours at openpercent 0.5, (int)(9 *
                            // 0.5) + 1 = 5 rings are drawn, colorcom 5 down to 1. At openpercent
                            // 0, only ring 1 is drawn.
                            for (int colorcom = ((int)(((float)(colorcount - 1)) * this.openpercent)) + 1; colorcom > 0; colorcom--)
                            {
                                // Unfocused rings beyond the second are drawn as four copies
                                // offset along rotating directions rather than as a full diamond,
                                // and fully transparent entries are skipped.
                                if (!f && colorcom > 2)
                                {
                                    if (a[colorcom - 1].A != 0)
                                    {
                                        int offsetx = 0;
                                        int offsety = 0;
                                        Vector2 vec = Vector2.Zero;

                                        // The four unit directions are right, left, down and up,
                                        // one copy each.
                                        for (int i = 0; i < 4; i++)
                                        {

                                            if (i == 0)
                                            {
                                                vec = new Vector2(1, 0);
                                            }
                                            if (i == 1)
                                            {
                                                vec = new Vector2(-1, 0);
                                            }
                                            if (i == 2)
                                            {
                                                vec = new Vector2(0, 1);
                                            }
                                            if (i == 3)
                                            {
                                                vec = new Vector2(0, -1);
                                            }
                                            // From ring 4 outward the directions spin with frame,
                                            // faster for outer rings because the divisor 70 - 5 *
                                            // colorcom shrinks. With at most 10 rings, the divisor
                                            // stays at 20 or more. World rings are also pushed 1.5
                                            // times farther out.
                                            if (colorcom > 3)
                                            {
                                                vec = RotateVectorAroundPoint(vec, Vector2.Zero, frame / ((float)(70 - colorcom * 5)));
                                                if (worldmarkerstate == 3)
                                                {
                                                    vec *= 1.5f;
                                                }
                                            }

                                            // After CircleToSquare, the direction is scaled by the
                                            // ring number and rounded to whole pixels; for
                                            // example, an X of 1 on ring 6 gives offsetx 6.
                                            vec = CircleToSquare(vec);
                                            offsetx = (int)Math.Round((float)(vec.X * colorcom));
                                            offsety = (int)Math.Round((float)(vec.Y * colorcom));

                                            spriteBatch.Draw(this.image, new Rectangle((int)position.X - width / 2 + offsetx, (int)position.Y - height / 2 + offsety + yadd, width, height), null, a[colorcom - 1], 0, Vector2.Zero, spriteeffects, 0);
                                        }
                                    }

                                }
                                else
                                {
                                    // The other rings draw a diamond: every integer offset whose
                                    // absolute x and y sum to colorcom, which is 4 * colorcom
                                    // copies (8 for ring 2). The search square of side 2 *
                                    // colorcount + 1 always covers it, because colorcom never
                                    // exceeds colorcount.
                                    for (int xval = -colorcount; xval <= colorcount; xval++)
                                    {
                                        for (int yval = -colorcount; yval <= colorcount; yval++)
                                        {
                                            if (Math.Abs(xval) + Math.Abs(yval) == colorcom)
                                            {
                                                spriteBatch.Draw(this.image, new Rectangle((int)position.X - width / 2 + xval, (int)position.Y - height / 2 + yval + yadd, width, height), null, a[colorcom - 1], 0, Vector2.Zero, spriteeffects, 0);
                                            }
                                        }
                                    }
                                }


                            }
                        }
                        else
                        {
                            // Non-marker icons get a one-pixel outline: four copies of the image
                            // in colorblack, shifted up, down, left and right, with the centre and
                            // diagonals skipped.
                            for (int xval = -1; xval <= 1; xval++)
                            {
                                for (int yval = -1; yval <= 1; yval++)
                                {
                                    if (xval == 0 || yval == 0)
                                    {
                                        if (xval != 0 || yval != 0)
                                        {
                                            spriteBatch.Draw(this.image, new Rectangle((int)position.X - width / 2 + xval, (int)position.Y - height / 2 + yval, width, height), null, colorblack, 0, Vector2.Zero, spriteeffects, 0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (error != "")
                    {
                        // The trans pass draws no outline and uses a flatter tint: gray for
                        // errors, dim gray to white for filled slots, and light blue for empty
                        // ones.
                        lightcolor = new Color(Color.Lerp(new Color(50, 50, 50), Color.DimGray, focuspercent), alpha);
                    }
                    else if (!empty)
                    {
                        lightcolor = new Color(Color.Lerp(Color.DimGray, Color.White, focuspercent), alpha);

                    }
                    else
                    {
                        lightcolor = new Color(150, 150, 255, alpha);
                    }

                    // Empty non-marker slots lose up to 120 from each channel when unfocused, so
                    // white falls to 135 at focuspercent 0. The lowest starting channel here is
                    // 150, so the byte subtraction never drops below 30.
                    if (empty && !isworldmarker)
                    {
                        lightcolor.R -= (byte)(120 * (1 - focuspercent));
                        lightcolor.G -= (byte)(120 * (1 - focuspercent));
                        lightcolor.B -= (byte)(120 * (1 - focuspercent));
                    }

                    // World markers discard the tint chosen above and use c in the normal pass and
                    // x in the trans pass. Apart from the world state, whose c comes from
                    // Main.HSV, each blend runs between opaque colours, so these faces do not take
                    // alpha.
                    if (isworldmarker)
                    {
                        Color c;
                        Color x;
                        if (worldmarkerstate == 3) //world
                        {
                            c = Color.Lerp(Main.HSV(frame / 300.0f, 0.1f, 1, 1), Color.White, focuspercent);
                            x = Color.Lerp(new Color(180, 180, 30), new Color(255, 255, 255), focuspercent);
                        }
                        else if (worldmarkerstate == 2) //beaten world
                        {
                            c = Color.White;
                            x = Color.Lerp(new Color((byte)(170), (byte)(170), (byte)(170)), Color.White, focuspercent);
                        }
                        else if (worldmarkerstate == 1) //this is next world
                        {
                            c = Color.Lerp(Color.White, Color.White, focuspercent);
                            x = Color.Lerp(new Color(160, 50, 200), Color.White, focuspercent);
                        }
                        else if (worldmarkerstate == 0) //next arena
                        {
                            c = Color.Lerp(new Color(0, 0, 0), Color.White, focuspercent);
                            x = Color.Lerp(Color.DimGray, Color.White, focuspercent);
                        }
                        else //level
                        {
                            c = Color.Lerp(new Color(0, 0, 0), Color.White, focuspercent);
                            x = Color.Lerp(new Color(30, 30, 100), Color.White, focuspercent);
                        }

                        if (drawtrans)
                        {
                            lightcolor = x;
                        }
                        else
                        {
                            lightcolor = c;
                        }

                    }





                    // The face is drawn last, centred on position and shifted by yadd like the
                    // world marker outline, so it is drawn after the shadow or halo copies.
                    spriteBatch.Draw(this.image, new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2 + yadd, width, height), null, lightcolor, 0, Vector2.Zero, spriteeffects, 0);
                }

            }
        }






	}
}
