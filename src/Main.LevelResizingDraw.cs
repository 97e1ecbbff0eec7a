/*
 * Draws the level editor's resize and water-level screen as a chain of immediate-mode sprite
 * batches. The terrain tiles are first rendered, scaled down, into an off-screen target. That
 * target is then drawn back to the screen through two threshold shader passes and framed by
 * backdrop panels. On top come the resize outline and corner crosshair, the water or lava fill,
 * the mouse buttons and the help text. Level geometry uses one zoom that fits 2048 level units
 * into a square the height of the screen less a border. The first step ends the caller's open
 * batch, so the method must be called while that batch is begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Only reads the editor flags levelresizing, levelresizegrab, waterlevelsetting,
        /// input.mouseactive and levelresizingexit to pick which overlays and which help lines
        /// appear.
        /// </summary>
        public void LevelResizingDraw()
        {
            // Pixel margin left around the square level view on the top, left and bottom.
            float border = 10;

            int levelrendersize = screenheight - (int)(border * 2);
            // With screenheight 720, levelrendersize is 700 and zoom is 700 / 2048 ≈ 0.342, so a
            // 1280-wide tile footprint draws (int)(1280 × 0.342) = 437 pixels wide.
            float zoom = levelrendersize / 2048f;

            Vector2 baseofs = new Vector2(border, border);
            // Top-left of the first terrain tile, shifted by levelmove in zoomed units; its size
            // is one screen-sized tile footprint scaled by zoom, which the loop below also uses as
            // the step.
            Rectangle levelrect = new Rectangle((int)(baseofs.X + (levelmove.X * zoom)), (int) (baseofs.Y + (levelmove.Y * zoom)), (int)(screenwidth * zoom), (int)(screenheight * zoom));

            // 		draw the terrain
            // Set the render target to the level editor one, clear, and draw terrain to it
            spriteBatch.End();
            // Terrain goes to pixeltrailtarget first so the trail passes below can sample it as a
            // texture.
            device.SetRenderTarget(0, pixeltrailtarget);
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            // Anything not covered by a tile stays black in the target before the threshold passes
            // read it.
            device.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);
            Rectangle r = levelrect;
            // Outer loop walks columns; r.X is never reset, so each column starts where the
            // previous one ended, beginning at levelrect.X.
            for (int i = 0; i < numterraingraphics; i++)
            {
                // The inner loop advanced r.Y, so it is put back to the top row for each new
                // column.
                r.Y = (int)(baseofs.Y + (levelmove.Y * zoom));
                for (int j = 0; j < numterraingraphicsy; j++)
                {
                    spriteBatch.Draw(terraingraphics[i, j], r, Color.White);
                    // Step and tile height come from the same truncated value, so adjacent tiles
                    // meet with no gap or overlap.
                    r.Y += (int)(screenheight * zoom);
                }
                r.X += (int)(screenwidth * zoom);
            }
            spriteBatch.End();
            // Switches output away from pixeltrailtarget before its texture is sampled below.
            SetDefaultTarget(device);
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // render a boring backdrop in the area outside the level
            Color bgtop = new Color(0, 0, 40), bgbot = new Color(50, 50, 100);
            // Solid base colour first, then the gradient texture tinted bgtop over it for the
            // backdrop fade.
            spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), bgbot);
            spriteBatch.Draw(gradienttrans, new Rectangle(0, 0, screenwidth, screenheight), bgtop);
            spriteBatch.End();

            //      Generate Pixel Trail
            int[] trailx = new int[] { -1, 0, 1, 0, 0 };
            // Paired with trailx, index i gives an offset of one pixel left, up, right and down
            // for 0 to 3, and none for 4.
            int[] traily = new int[] { 0, -1, 0, 1, 0 };
            // Pass 0 uses thresholdEffect with all five offsets; pass 1 uses
            // thresholdEffectGradient with only the unshifted copy.
            for (int r2 = 0; r2 < 2; r2++)
            {
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
                if (r2 == 0)
                {
                    thresholdEffect.Begin();
                    thresholdEffect.CurrentTechnique.Passes[0].Begin();
                }
                else
                {
                    thresholdEffectGradient.Begin();
                    thresholdEffectGradient.CurrentTechnique.Passes[0].Begin();
                }

                // The second pass starts at index 4, so it draws just the unshifted copy.
                for (int i = (r2 == 0 ? 0 : 4); i < 5; i++)
                {
                    // The four shifted copies are white; the unshifted copy is tinted and drawn
                    // last, so in immediate mode it lands on top of them.
                    Color col = (i == 4) ? new Color(170, 170, 200) : Color.White;
                    // The gradient pass overrides the colour chosen above.
                    if (r2 == 1)
                        col = new Color(100, 50, 128);

                    // The whole terrain target is stretched over the screen, displaced by the
                    // one-pixel offset for this index.
                    spriteBatch.Draw(pixeltrailtarget.GetTexture(), new Rectangle((trailx[i]), traily[i], screenwidth, screenheight), col);
                }

                if (r2 == 0)
                {
                    thresholdEffect.CurrentTechnique.Passes[0].End();
                    thresholdEffect.End();
                }
                else
                {
                    thresholdEffectGradient.CurrentTechnique.Passes[0].End();
                    thresholdEffectGradient.End();
                }
                spriteBatch.End();
            }

            // Unbinds the sampled render-target texture so it is no longer bound to the device
            // when pixeltrailtarget is set as the target again.
            device.Textures[0] = null;

            //       Draw the level data and everything
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
            // draw the level background
            spriteBatch.Draw(whitepixel, new Rectangle((int)((playwidth * zoom) + baseofs.X + (levelmove.X * zoom) + 1), 0, levelrect.Width, screenheight), bgbot);
            // These two draws cover the part of the tile grid right of playwidth, starting one
            // pixel past its zoomed edge, with the backdrop colours.
            spriteBatch.Draw(gradienttrans, new Rectangle((int)((playwidth * zoom) + baseofs.X + (levelmove.X * zoom) + 1), 0, levelrect.Width, screenheight), bgtop);

            // draw level border outline
            DrawBorder(spriteBatch, whitepixel, Color.White, 2, (int)(baseofs.X + (levelrendersize / 2)), (int)(baseofs.Y + (levelrendersize / 2)), levelrendersize-2, levelrendersize-2);
            
            // draw backdrops
            Color stcol = new Color(50, 50, 100);
            Color stcol2 = new Color(100, 100, 160);

            // The left strip is one border wide. The right strip starts at screenheight − border;
            // at 1280×720 that is x 710 with width 570, so it covers the text column. Together
            // with the top and bottom strips they frame the square level view, which DrawBorder
            // outlines using its centre point.
            spriteBatch.Draw(whitepixel, new Rectangle((0), 0, (int)(baseofs.X), screenheight), stcol2);
            spriteBatch.Draw(whitepixel, new Rectangle((0), 0, screenwidth, (int)(baseofs.Y)), stcol);
            spriteBatch.Draw(whitepixel, new Rectangle(screenwidth - (int)baseofs.X - (screenwidth - screenheight), 0, (int)baseofs.X + (screenwidth - screenheight), screenheight), stcol2);
            spriteBatch.Draw(gradienttrans, new Rectangle(0, 0, (int)(baseofs.X), screenheight), stcol);
            spriteBatch.Draw(gradienttrans, new Rectangle(screenwidth - (int)baseofs.X - (screenwidth - screenheight), 0, (int)baseofs.X + (screenwidth - screenheight), screenheight), stcol);
            spriteBatch.Draw(whitepixel, new Rectangle(0, screenheight - (int)baseofs.Y, screenwidth, (int)baseofs.Y), stcol2);
            spriteBatch.End();

            //		animated rotating lines
            if (levelresizing)
            {
                // generate a gradient map onto a vector with colour
                gradientEffect.Parameters["animation"].SetValue((frame * 255) / Main.brickheight);
                // The effect's animation value advances with frame, divided by brickheight.
                gradientEffect.Parameters["coloradd"].SetValue(new Vector3(0.0f, 1.0f, 0));
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None, globaloffsetmatrix);
                gradientEffect.Begin();
                gradientEffect.CurrentTechnique.Passes[0].Begin();


                // Corners run clockwise from top-left: top-left, top-right, bottom-right,
                // bottom-left. They are scaled by zoom but, unlike the terrain, not shifted by
                // levelmove.
                Vector2[] corners = new Vector2[4];
                bool[] highlighted = new bool[4];
                corners[0] = new Vector2((leveltopleft.X) * zoom, (leveltopleft.Y) * zoom);
                corners[1] = new Vector2((levelbottomright.X) * zoom, (leveltopleft.Y) * zoom);
                corners[2] = new Vector2((levelbottomright.X) * zoom, (levelbottomright.Y) * zoom);
                corners[3] = new Vector2((leveltopleft.X) * zoom, (levelbottomright.Y) * zoom);
                // While grabbing, the two edges that meet at the selected corner are highlighted.
                // For example, cursorx > 0 and cursory < 0 light the top (0) and right (1) edges,
                // which is the top-right corner.
                if (levelresizegrab)
                {
                    highlighted[0] = levelresizecursory < 0;
                    highlighted[1] = levelresizecursorx > 0;
                    highlighted[2] = levelresizecursory > 0;
                    highlighted[3] = levelresizecursorx < 0;
                }
                // Edge i joins corner i to corner i+1; the modulo wraps 3 back to 0 and closes the
                // rectangle.
                for (int i = 0; i < 4; i++)
                {
                    float angle = AngleTo(corners[i], corners[(i + 1) % 4]);
                    float distance = (float)Math.Sqrt(DistanceSq(corners[i], corners[(i + 1) % 4]));
                    Color c;
                    // A highlighted edge's red channel swings between 145 and 255, three cycles
                    // every 60 frames; other edges are plain blue.
                    if (highlighted[i])
                        c = new Color((byte)(200 + Math.Sin((frame * (Math.PI * 2)) * 3 / 60) * 55), 128, 255);
                    else
                        c = Color.Blue; // blue
                    // A 4-pixel-thick transparent-black band along the edge; origin (0, 0.5)
                    // centres its thickness on the edge line.
                    spriteBatch.Draw(whitepixel, corners[i] + baseofs, null, Color.TransparentBlack, angle, new Vector2(0, 0.5f), new Vector2(distance, 4), SpriteEffects.None, 0.0f);
                    // The gradient is turned −90 degrees so its length axis runs along the edge, 2
                    // pixels wide, and centred on the corner by origin (0.5, 0).
                    spriteBatch.Draw(gradient, corners[i] + baseofs, null, c, angle + MathHelper.ToRadians(-90), new Vector2(0.5f, 0), new Vector2(2, distance / 1024), SpriteEffects.None, 0.0f);
                }

                gradientEffect.CurrentTechnique.Passes[0].End();
                gradientEffect.End();
                spriteBatch.End();

                // A fresh batch with no effect and no globaloffsetmatrix is used for the
                // crosshair.
                spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

                // draw crosshair thingos
                int hite2 = 0, _vert = 0;
				Vector2 midc;
                // The cursor signs choose the selected corner: negative x picks the left edge,
                // otherwise the right; negative y picks the top, otherwise the bottom.
                if (levelresizecursorx < 0)
                {
                    midc.X = leveltopleft.X;
                    // hite2 adds 180 degrees to the horizontal arm when the left edge is chosen.
                    hite2 = 1;
                }
                else
                    midc.X = levelbottomright.X;

                if (levelresizecursory < 0)
                    midc.Y = leveltopleft.Y;
                else
                {
                    midc.Y = levelbottomright.Y;
                    // _vert adds 180 degrees to the vertical arm when the bottom edge is chosen.
                    _vert = 1;
                }

                int hite = 0;
                Color color;
                // When idle, the arms pulse red (channel 45 to 255, 8 cycles per 60 frames). When
                // grabbing, they are 50 units longer and pulse blue-white at 12 cycles per 60
                // frames.
                if (!levelresizegrab)
                {
                    byte aa = (byte)(150 + Math.Sin((frame * (Math.PI * 2)) * 8 / 60) * 105);
                    color = new Color(aa, 0, 0);
                }
                else
                {
                    hite = 50;
                    byte aa = (byte)(150 + Math.Sin((frame * (Math.PI * 2)) * 12 / 60) * 105);
                    color = new Color(aa, aa, 255);
                }

                // Rounded to whole pixels so the thin arms do not shimmer between pixel columns.
                Vector2 cursoritempos = (midc * zoom) + baseofs;
                cursoritempos.X = (float)Math.Round(cursoritempos.X);
                cursoritempos.Y = (float)Math.Round(cursoritempos.Y);
                // At rotation 0 an arm extends down from the corner. The 180 flip for a bottom
                // corner sends it up; rotation 90 points it left and 270 right. Each arm therefore
                // points into the level from the chosen corner.
                spriteBatch.Draw(whitepixel, cursoritempos, null, Color.White, MathHelper.ToRadians(_vert * 180), new Vector2(0.5f, 0.75f / 64), new Vector2(19, 262 + hite) * zoom, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(whitepixel, cursoritempos, null, Color.White, MathHelper.ToRadians(90 + (hite2 * 180)), new Vector2(0.5f, 0.75f / 64), new Vector2(19, 262 + hite) * zoom, SpriteEffects.None, 0.0f);

                // The coloured arms are narrower and shorter (15×256 against 19×262), so the white
                // arms drawn first show as an outline.
                spriteBatch.Draw(whitepixel, cursoritempos, null, color, MathHelper.ToRadians(_vert * 180), new Vector2(0.5f, 7.5f * zoom / 1024), new Vector2(15, 256 + hite) * zoom, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(whitepixel, cursoritempos, null, color, MathHelper.ToRadians(90 + (hite2 * 180)), new Vector2(0.5f, 7.5f * zoom / 1024), new Vector2(15, 256 + hite) * zoom, SpriteEffects.None, 0.0f);
            }

            // Water mode draws the level's right and bottom edges from the origin, not from
            // leveltopleft.
            if (waterlevelsetting)
			{
				spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
						
				spriteBatch.Draw(whitepixel, baseofs + (new Vector2(levelbottomright.X, 0) * zoom), null, Color.White, 0.0f, Vector2.Zero, new Vector2(2, levelbottomright.Y * zoom), SpriteEffects.None, 0.0f);
				spriteBatch.Draw(whitepixel, baseofs + (new Vector2(0, levelbottomright.Y) * zoom), null, Color.White, 0.0f, Vector2.Zero, new Vector2(levelbottomright.X * zoom + 2, 2), SpriteEffects.None, 0.0f);

				// The fill runs from waterlevel down to the bottom edge; when waterlevel equals
				// levelbottomright.Y its height is zero and nothing shows.
				if (waterIsLava) {
					spriteBatch.Draw ( whitepixel, baseofs + (new Vector2 (0, waterlevel)* zoom), null, new Color ( 255, 50, 50, 200 ), 0.0f, Vector2.Zero, new Vector2 ( levelbottomright.X*zoom, (levelbottomright.Y - waterlevel)*zoom ), SpriteEffects.None, 0.0f );
				} else {
					spriteBatch.Draw ( whitepixel, baseofs + (new Vector2 (0, waterlevel)* zoom), null, new Color ( 100, 150, 255, 130 ), 0.0f, Vector2.Zero, new Vector2 ( levelbottomright.X*zoom, (levelbottomright.Y - waterlevel)*zoom ), SpriteEffects.None, 0.0f );
				}
				
				// A one-pixel white line marks the water surface.
				spriteBatch.Draw(whitepixel, baseofs + (new Vector2(0, (waterlevel)) * zoom), null, Color.White, 0.0f, Vector2.Zero, new Vector2(levelbottomright.X * zoom, 1), SpriteEffects.None, 0.0f);
			}


			// Draw text
			string[] txt = { font.U().ToString() + font.D().ToString() + font.L().ToString() + font.R().ToString() + ": select corner",
				   input.GetKeyName("Select", false) + ": grab",
				   input.GetKeyName("Back", false) + ": cancel resize",
				   input.GetKeyName("Grab", false) + ": confirm resize",
				   "  (cannot be undone!)", "","","","" };
            if (levelresizegrab)
            {
                txt[0] = font.U().ToString() + font.D().ToString() + font.L().ToString() + font.R().ToString() + ": move corner";
                txt[1] = input.GetKeyName("Select", false) + ": finish";
                txt[2] = input.GetKeyName("Back", false) + ": finish";
                txt[3] = ""; txt[4] = "";
            }
            // Runs after the grab block, so water-mode text replaces it when both flags are set.
            if (waterlevelsetting) {
                txt[0] = font.U().ToString() + font.D().ToString() + ": move water";
                txt[1] = input.GetKeyName("Select", false) + ": Confirm";
                txt[2] = input.GetKeyName("Back", false) + ": Cancel";
                txt[3] = input.GetKeyName("Grab", false) + ": Toggle";
                txt[4] = "";
                txt[5] = "Set water level to";
                txt[6] = "the bottom to";
                txt[7] = "disable it.";
            }

			if (input.mouseactive)
			{
				Rectangle here;
				here = levelresizeconfirm;
				// Inflate(1, 1) grows the rectangle by one pixel on every side, so the white draw
				// shows as a one-pixel frame around the fill drawn later.
				here.Inflate(1, 1);
				spriteBatch.Draw(whitepixel, here, Color.White);
				here = levelresizeback;
				here.Inflate(1, 1);
				spriteBatch.Draw(whitepixel, here, Color.White);
				spriteBatch.Draw(whitepixel, levelresizeconfirm, new Color(100, 255, 100));
				spriteBatch.Draw(whitepixel, levelresizeback, new Color(255, 100, 255));
				
				// The water/lava toggle button exists only in water mode.
				if ( waterlevelsetting ) {
					here = levelresizelava;
					here.Inflate(1, 1);
					spriteBatch.Draw(whitepixel, here, Color.White);
				
					if (waterIsLava) {
						spriteBatch.Draw(whitepixel, levelresizelava, new Color(255, 50, 50));
					} else {
						spriteBatch.Draw(whitepixel, levelresizelava, new Color(100, 100, 255, 180));
					}
				}
				
				Color here2;
				// A hovered button keeps a full-strength gradient; otherwise the gradient is a
				// half-strength grey.
				if (levelresizeconfirm.Contains(input.MouseX(), input.MouseY()))
					here2 = Color.White;
				else
					here2 = new Color(128, 128, 128, 128);
				spriteBatch.Draw(gradienttrans, levelresizeconfirm, here2);
				
				if (levelresizeback.Contains(input.MouseX(), input.MouseY()))
					here2 = Color.White;
				else
					here2 = new Color(128, 128, 128, 128);
				spriteBatch.Draw(gradienttrans, levelresizeback, here2);
				
				
				if (waterIsLava)
					here2 = new Color(255, 255, 50, 240);
				else
					here2 = new Color(50, 255, 255, 190);

				if (waterlevelsetting)
					spriteBatch.Draw(gradienttrans, levelresizelava, here2);

				// Hovered buttons get an extra half-transparent white wash on top.
				if (levelresizeconfirm.Contains(input.MouseX(), input.MouseY()))
					spriteBatch.Draw(whitepixel, levelresizeconfirm, new Color(255, 255, 255, 128));
				
				if (levelresizeback.Contains(input.MouseX(), input.MouseY()))
					spriteBatch.Draw(whitepixel, levelresizeback, new Color(255, 255, 255, 128));

				if (levelresizelava.Contains(input.MouseX(), input.MouseY()) && waterlevelsetting)
					spriteBatch.Draw(whitepixel, levelresizelava, new Color(255, 255, 255, 128));
			
				
				// Subtracting 18, half the 36-pixel text size, centres the label vertically in the
				// button.
				font.DrawStringCenterOneFrame("Confirm", new Vector2(levelresizeconfirm.X + levelresizeconfirm.Width / 2,
					(levelresizeconfirm.Y + levelresizeconfirm.Height / 2) - 18), Color.White, 36, 36);
				font.DrawStringCenterOneFrame("Cancel", new Vector2(levelresizeback.X + levelresizeback.Width / 2,
					(levelresizeback.Y + levelresizeback.Height / 2) - 18), Color.White, 36, 36);
					
				if (waterlevelsetting) {
					if (waterIsLava)
						font.DrawStringCenterOneFrameShadow("Lava", new Vector2(levelresizelava.X + levelresizelava.Width / 2,
							(levelresizelava.Y + levelresizelava.Height / 2) - 16), Color.White, Color.Black, 33, 33, 1, 1);
					else
						font.DrawStringCenterOneFrameShadow("Water", new Vector2(levelresizelava.X + levelresizelava.Width / 2,
							(levelresizelava.Y + levelresizelava.Height / 2) - 16), Color.White, Color.Black, 33, 33, 1, 1);
				}

			}
            // 2048 × zoom equals levelrendersize, so x sits 20 pixels past the view's right edge
            // (720 at a 720-high screen), inside the right strip.
            if (levelresizing)
                font.DrawStringOneFrameShadow("Resize Level", new Vector2((2048 * zoom) + 20, 40), Color.White, Color.Black, 33, 33, 1, 1);
            else if (!input.mouseactive)
            {
                // Without the mouse button, the current water or lava mode is shown as a label
                // instead.
                if (waterIsLava)
                    font.DrawStringCenterOneFrameShadow("Lava", new Vector2((screenwidth - 120), 40), Color.White, Color.Black, 33, 33, 1, 1);
                else
                    font.DrawStringCenterOneFrameShadow("Water", new Vector2((screenwidth - 120), 40), Color.White, Color.Black, 33, 33, 1, 1);
            }

            // Keyboard help appears only without the mouse, in rows 25 pixels apart from y 80; the
            // ninth row lands at y 280.
            if (!input.mouseactive)
            {
                for (int i = 0; i < txt.Length; i++)
                {
                    font.DrawStringOneFrameShadow(txt[i], new Vector2((2048 * zoom) + 20, 80 + (25 * i)), Color.White, Color.Black, 24, 24, 1, 1);
                }
            }

            // While levelresizingexit is positive, a centred wait message is drawn over the
            // screen.
            if (levelresizingexit > 0)
                font.DrawStringCenterOneFrame("Please wait, generating terrain...", new Vector2(screenwidth / 2, (screenheight / 2) - 20), Color.White, 40, 40);
        }
    }
}
