/*
 * Draws the Aekros fight's screen overlays and sets up its second form. DrawCutscene draws one or
 * two SUPERCHARGE meter bars, the clash sprites and a striped gradient fade, and DrawCutsceneTop
 * lays a white flash over everything. Both read state kept elsewhere (chargemeter,
 * chargemeterlast, chargeflash, the bar widths, clashing, whitefade, fadeout) and change only the
 * weapon bar's display override. Every draw pass opens and closes its own SpriteBatch, and each
 * shader pass is begun after Begin and ended before End. SpawnThroughPortal sends enemies in
 * through holy portals, and SecondFormActivate breaks the ground, moves the player and starts the
 * Swoop action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace kitty
{
    public partial class Main
    {
        public partial class Aekros : Enemy
        {
            public override void DrawCutscene(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
            {
                // A dead boss draws nothing, not even the fadeout pass below.
                if (coreaction == CoreAction.Dead)
                {
                    return;
                }

                // Before the second form the meters are drawn in any action; after it, only in the
                // Normal action.
                if(coreaction == CoreAction.Normal || !secondform)
                {
                    var groundshake = GetGroundShake();

                    int num = 1;
                    // A second bar (j == 1) is added only when there is no first health bar
                    // display and the player's aekrossuper is at the laser3 step.
                    if(healthbardisplay[0] == null && player.aekrossuper != null && player.aekrossuper.step == GodLaser.Step.laser3)
                    {
                        num = 2;
                    }

                    for(var j = 0; j < num; j++)
                    {

                        // The base bar is 544 by 44, centred across the screen and 20 px from the
                        // top; on a 1280 px wide screen its X is 368.
                        var rect = new Rectangle(screenwidth / 2 - 272, 20, 544, 44);

                        // Only the first bar before the second form is moved aside for the weapon
                        // bar, whose position is reduced to a coarse grid; 34 becomes round(3.4) =
                        // 3.
                        if(j == 0 && !secondform)
                        {
                            // The override is cleared every frame so it stays set only while the
                            // checks below still hold.
                            weaponbar.displaytypeoverride = -1;

                            var x = (int)System.Math.Round(weaponbar.position.X / 10f);
                            var y = (int)System.Math.Round(weaponbar.position.Y / 10f);
                            //adjust this rectangle based on the weapon bar 
                            if (weaponbar.displaytype == 2 || weaponbar.displaytype == 3)
                            {
                                if (y == 2)
                                {
                                    rect.Y -= 2;
                                    rect.Height -= 4;
                                }
                                // Display types 2 and 3 near the top are forced to behave like
                                // type 0, so the next block handles them in the same frame.
                                if (y < 2)
                                {
                                    weaponbar.displaytypeoverride = 0;
                                }
                            }
                            if (weaponbar.displaytype == 0 || weaponbar.displaytypeoverride == 0)
                            {
                                // The override from the block above can lead straight into this
                                // branch, where a negative y raises it to 1.
                                if (y < 0)
                                {
                                    weaponbar.displaytypeoverride = 1;
                                }
                                else if (y == 0)
                                {
                                    rect.Y -= 2;
                                    rect.Height -= 2;
                                }
                            }

                            if (weaponbar.displaytype < 4)
                            {
                                if (y < 3)
                                {
                                    // Near the top, and with x above 2, the left edge moves right
                                    // by x*10 - 10 and the width shrinks to match; x = 5 gives a
                                    // shift of 40 and a width of 504.
                                    if (x > 2)
                                    {
                                        var shift = x * 10 - 10;
                                        rect.X += shift;
                                        rect.Width -= shift;
                                    }
                                }
                            }

                            // Type 4 moves the bar 50 px, then another x*10 + 50, but takes only
                            // the second amount off the width; x = 3 moves it 130 px and narrows
                            // it by 80.
                            if (weaponbar.displaytype == 4)
                            {
                                rect.X += 50;

                                var shift = x * 10 + 50;
                                rect.X += shift;
                                rect.Width -= shift;
                            }

                            if (weaponbar.displaytype == 5)
                            {
                                // Type 5 drops the bar by 30 plus 10 for each grid step of y.
                                rect.Y += 30 + y * 10;
                            }
                        }

                        if (j == 1)
                        {
                            // The second bar sits 20 px above the bottom of the screen.
                            rect.Y = screenheight - 20 - 44;
                        }

                        var charge = superchargebarwidthtop;
                        if(j == 1)
                        {
                            charge = superchargebarwidthbottom;
                        }
                        // The inner if has no braces of its own, so only the top bar pulses;
                        // chargemeterchunkdisplay 0.3 gives ceil(1.5) = 2, an inflate of 2 px on
                        // each side.
                        if(j == 0)
                        if (chargemeterchunkdisplay > 0)
                        {
                            int area = (int)System.Math.Ceiling(chargemeterchunkdisplay * 5);
                            rect.Inflate(area, area);
                        }

                        // A zero width hides the whole bar, its text included.
                        if (charge == 0)
                        {
                            continue;
                        }

                        // Shrinks the bar about its centre; X 368, width 544 and charge 0.5 give X
                        // 504 and width 272, still centred on 640. The bar also rises with the
                        // ground shake.
                        rect.X += (int)((rect.Center.X - rect.X) * (1 - charge));
                        rect.Width = (int)(rect.Width * charge);
                        rect.Y -= groundshake;

                        var charge2 = chargemeter;
                        var charge2last = chargemeterlast;

                        Color lineColor = Color.Yellow;

                        if (j == 1)
                        {
                            // The bottom bar fills over 180 frames of the super; frame 90 gives
                            // 0.5. Setting the last value equal to it leaves no change segment.
                            charge2 = MathHelper.Clamp(player.aekrossuper.frame / 180f, 0, 1);
                            charge2last = charge2;
                        }

                        if(charge2 == 1)
                        {
                            charge2last = charge2;
                        }

                        // While the top meter is rising during a chunk pulse, the yellow line is
                        // blended toward blue.
                        if (j == 0 && chargemeterchunkdisplay > 0 && chargemeter > chargemeterlast)
                        {
                            //display blue and flash
                            lineColor = Color.Lerp(lineColor, Color.Blue, chargemeterchunkdisplay * 2 - 0.5f);
                        }

                        bool redcrossout = false;

                        if (chargeflash > 0)
                        {
                            // The flash switches colour every 4 units of chargeflash*40;
                            // chargeflash 0.15 gives 6, and 6 % 8 = 6, so red with the red
                            // cross-out. The result is blended from yellow by chargeflash*5.
                            int intensity = (int)(chargeflash * 40);
                            if ((intensity % 8) < 4)
                            {
                                lineColor = Color.Black;
                            }
                            else
                            {
                                lineColor = Color.Red;
                                redcrossout = true;
                            }

                            lineColor = Color.Lerp(Color.Yellow, lineColor, chargeflash * 5);
                        }

                        // A full meter grows 6 px each side and shakes 3 px along shakeangle, the
                        // two bars going opposite ways and twice as far while clashing, and its
                        // line colour cycles hue with the frame.
                        if (charge2 == 1)
                        {
                            rect.Inflate(6, 6);
                            Vector2 offset = AngleToVector(shakeangle) * -3;
                            if (j == 0)
                            {
                                offset *= -1;
                            }
                            if (clashing)
                            {
                                offset *= 2;
                            }
                            rect.X += (int)System.Math.Round(offset.X);
                            rect.Y += (int)System.Math.Round(offset.Y);

                            lineColor = Main.HSV(frame / 15f + (j / 2f), 1, 1, 1);
                        }

                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

                        if(charge2 == 1)
                        {
                            // Rainbow rings start at frame/60 mod 0.4 and step 0.4, so two or
                            // three rings grow up to 120 px larger, each moving outward as the
                            // frame count rises.
                            for (float q = frame / 60f % 0.4f; q < 1; q += 0.4f)
                            {
                                Main.DrawBorder(spriteBatch, Main.whitepixel, Main.HSV(q * 2 + (j / 2f), 1, 1, (2 - q * 2)), 3, rect.Center.X, rect.Center.Y, rect.Width + (int)(q * 120) + 2, rect.Height + (int)(q * 120) + 2);
                            }
                        }
                        else
                        {
                            // A meter that is not full gets two rings, 0.5 apart, that grow up to
                            // 40 px and blend from white toward a transparent line colour.
                            for (float q = frame / 60f % 0.5f; q < 1; q += 0.5f)
                            {
                                Main.DrawBorder(spriteBatch, Main.whitepixel, Color.Lerp(Color.White, new Color(lineColor, 0), q), 2, rect.Center.X, rect.Center.Y, rect.Width + (int)(q * 40) + 2, rect.Height + (int)(q * 40) + 2);
                            }
                        }

                        if (chargeflash > 0)
                        {
                            // During a flash an outer margin of chargeflash*16 px, at most 4, is
                            // filled; chargeflash 0.1 gives 1 px.
                            int extend = (int)MathHelper.Clamp(chargeflash * 16, 0, 4);
                            var new1 = rect;
                            new1.Inflate(extend, extend);
                            spriteBatch.Draw(whitepixel, new1, lineColor);
                        }
                        // The frame is a line-coloured rectangle, a white rectangle 2 px inside
                        // it, and then an interior 2 px further in, filled with cloudstwirl in
                        // dark grey or in red while crossed out.
                        spriteBatch.Draw(whitepixel, rect, lineColor);
                        rect.Inflate(-2, -2);
                        spriteBatch.Draw(whitepixel, rect, Color.White);

                        rect.Inflate(-2, -2);

                        if (redcrossout)
                        {
                            spriteBatch.Draw(cloudstwirl, rect, new Color(255, 30, 30, 255));
                        }
                        else
                        {
                            spriteBatch.Draw(cloudstwirl, rect, new Color(30, 30, 30, 255));
                        }
                        spriteBatch.End();

                        //draw status area
                        {
                            // The steady part fills up to the smaller of the current and last
                            // values, and the change segment spans from there to the larger. With
                            // width 536, current 0.6 and last 0.5, rect1 is 268 wide and rect2
                            // starts at 268 and is 53 wide.
                            var portionsetting = (int)(rect.Width * Math.Min(charge2, charge2last));
                            var portionsetting2 = (int)(rect.Width * Math.Max(charge2, charge2last));
                            var rect1 = new Rectangle(rect.X, rect.Y, portionsetting, rect.Height);
                            var rect2 = new Rectangle(rect.X + portionsetting, rect.Y, portionsetting2 - portionsetting, rect.Height);
                            rect1.Inflate(-2, -2);
                            rect2.Inflate(-2, -2);

                            fxspell.Parameters["anim"].SetValue(frame / 40f);
                            spriteBatch.Begin(SpriteBlendMode.Additive);
                            fxspell.Begin();
                            fxspell.CurrentTechnique.Passes[0].Begin();
                            // Wrap addressing is needed because the source rectangles scroll with
                            // the frame and span twice the width and twelve times the height.
                            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
                            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
                            spriteBatch.Draw(clouds2, rect, new Rectangle(rect.X + frame * -5, 0, rect.Width * 2, rect.Height * 12), new Color(128, 128, 128, 50));
                            spriteBatch.Draw(clouds, rect1, new Rectangle(rect1.X + frame * -20, 0, rect1.Width * 2, rect1.Height * 12), Color.Lerp(lineColor, Color.TransparentBlack, 0.3f));
                            Color color;
                            // The change segment is red when the meter is dropping and blue when
                            // it is rising.
                            if(charge2 < charge2last)
                            {
                                color = Color.Red;
                            }
                            else
                            {
                                color = Color.Blue;
                            }
                            spriteBatch.Draw(clouds, rect2, new Rectangle(rect2.X + frame * -20, 0, rect2.Width * 2, rect2.Height * 12), color);

                            spriteBatch.Draw(clouds, rect2, new Rectangle(rect2.X + frame * -20, 0, rect2.Width * 2, rect2.Height * 12), color);
                            if (charge2 != 1)
                            {
                                // The end marker starts 2 px right of the change segment's edge
                                // and is pulled left until it ends inside the bar's right edge.
                                var endsave = Main.RectRight(rect2, 4);
                                endsave.X += 2;
                                while (endsave.Right >= rect.Right - 1)
                                {
                                    endsave.X--;
                                }

                                spriteBatch.Draw(clouds, endsave, new Rectangle(0, 0, 32, 512), new Color(255, 255, 255, 128));
                            }

                            fxspell.CurrentTechnique.Passes[0].End();
                            fxspell.End();
                            spriteBatch.End();
                        }



                        //super text
                        if (charge2 == 1)
                        {
                            // A full meter's text takes the hue half a turn away from its bar.
                            lineColor = Main.HSV(frame / 15f + 0.5f + (j/2f), 1, 1, 1);
                        }
                        // The text colour is halved so the additive pass does not wash out.
                        lineColor.R /= 2;
                        lineColor.G /= 2;
                        lineColor.B /= 2;
                        // Two passes draw the text: first an alpha-blended grey shadow, then an
                        // additive copy in the line colour through fxspell.
                        for (int q = 0; q < 2; q++)
                        {
                            spriteBatch.Begin(q == 0 ? SpriteBlendMode.AlphaBlend : SpriteBlendMode.Additive);
                            if (q == 1)
                            {
                                fxspell.Begin();
                                fxspell.CurrentTechnique.Passes[0].Begin();
                            }
                            // Text height is 34 normally and 48 for the top bar or 42 for the
                            // bottom bar when full; its width scales with charge so the word
                            // squeezes along with the bar.
                            int size = 34;
                            if(charge2 == 1)
                            {
                                if(j == 0)
                                {
                                    size = 48;
                                }
                                if (j == 1)
                                {
                                    size = 42;
                                }
                            }
                            if (j == 1)
                            {
                                font.UseAltFont(3);
                                font.DrawStringCenterOneFrame("  SUPERCHARGE", new Vector2(rect.Center.X, rect.Center.Y - size / 2), q == 0 ? new Color(150, 150, 150, 200) : lineColor, (int)(size * charge), size);
                            }
                            else
                            {
                                font.UseAltFont(1);
                                font.DrawStringCenterOneFrame("SUPERCHARGE", new Vector2(rect.Center.X, rect.Center.Y - size / 2), q == 0 ? new Color(150, 150, 150, 200) : lineColor, (int)(size * charge), size);
                            }

                            if (q == 1)
                            {
                                fxspell.CurrentTechnique.Passes[0].End();
                                fxspell.End();
                            }
                            spriteBatch.End();
                        }

                    }

                    if (clashing)
                    {
                        spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                        enemyEffect.Begin();
                        enemyEffect.CurrentTechnique.Passes[0].Begin();
                        // Draws three clash sprites at x 310, 400 and 490, with the outer two 10
                        // px higher, each flipping between two frames every 9, 5 or 7 frames.
                        for (int j = 0; j < 3; j++)
                        {
                            int frame2 = (frame / new int[] { 9, 5, 7 }[j]) % 2;

                            // Four copies shifted 2 px in the four main directions and tinted by
                            // whitefade form an outline; the centre copy fades out as whitefade
                            // rises.
                            for (int q = 0; q < 4; q++)
                            {
                                Vector2 offset = AngleToVector(q * MathHelper.Pi * 2 / 4) * 2;
                                spriteBatch.Draw(tex, new Vector2(400 + (j - 1) * 90, 500 - Math.Abs(j - 1) * 10 - groundshake) + offset, new Rectangle(625, frame2 * 64 + 1880, 128, 64), new Color(1, whitefade, whitefade, 0), 0, new Vector2(64, 32), 1, SpriteEffects.None, 0);
                            }
                            
                            spriteBatch.Draw(tex, new Vector2(400 + (j - 1) * 90, 500 - Math.Abs(j - 1) * 10 - groundshake), new Rectangle(625, frame2 * 64 + 1880, 128, 64), new Color(1, 1, 1, 1-whitefade), 0, new Vector2(64, 32), 1, SpriteEffects.None, 0);
                        }
                        enemyEffect.CurrentTechnique.Passes[0].End();
                        enemyEffect.End();
                        spriteBatch.End();
                    }

                    // The font is reset so that later text does not inherit the alternate font.
                    font.UseAltFont(0);
                }


                // The fade is built from additive 3 px columns of the gradient, flipped vertically
                // in the Normal action. The fixed seed gives every column the same random offset
                // each frame, so the stripes only slide as fadeout changes; at fadeout 0.25 the
                // base source row is 512. A full-screen copy at alpha fadeout is drawn over them.
                if (fadeout > 0)
                {
                    var flip = coreaction == CoreAction.Normal;
                    spriteBatch.Begin(SpriteBlendMode.Additive);
                    Random r = new Random(0);
                    int w = 3;
                    for (int x = 0; x < screenwidth; x += w)
                    {
                        spriteBatch.Draw(gradient, new Rectangle(x, 0, w, screenheight), new Rectangle(0, (int)(1024 * (1-(fadeout * 2)) + r.Next(0, 1024)), w, screenheight), Color.White, 0, Vector2.Zero, flip ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);
                    }
                    spriteBatch.Draw(gradient, new Rectangle(0, 0, screenwidth, screenheight), new Rectangle(0, (int)(1024 * (1 - (fadeout * 2))), screenwidth, screenheight), new Color(1, 1, 1, fadeout), 0, Vector2.Zero, flip ? SpriteEffects.FlipVertically : SpriteEffects.None, 0);
                    spriteBatch.End();
                }
            }

            public void DrawCutsceneTop(SpriteBatch spriteBatch, GraphicsDevice device, Texture2D[] texture, RenderTarget2D maintarget, RenderTarget2D temptarget)
            {
                // Adds white over the whole screen in proportion to whitefade.
                if (whitefade > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive);
                    spriteBatch.Draw(whitepixel, new Rectangle(0, 0, screenwidth, screenheight), new Color(1, 1, 1, whitefade));
                    spriteBatch.End();
                }
            }

            /// <summary>
            /// Prepares an enemy to come in through a holy portal and counts these spawns to space
            /// out health drops. After more than 6 spawns since the last drop, with the player at
            /// 25 hit points or below, an enemy that will not drop a weapon and fewer than 3 holy
            /// weapons held, the enemy drops 10 health at 100 chance and the counter resets. The
            /// portal carries the enemy in enemytospawn and has autoclosetime set to brickheight.
            /// </summary>
            void SpawnThroughPortal(Main.Enemy enemy, Vector2 pos)
            {
                // While the player holds fewer than 3 holy weapons, these spawns do not add to the
                // kill count.
                if (Main.player.GetNumHolyWeapons() < 3)
                {
                    enemy.nokillincrement = true;
                }
                enemy.processoffscreen = true;
                enemy.donothing = true;
                numsincehealthdrop++;
                if (Main.player.hitpoints <= 25 && numsincehealthdrop > 6 && !enemy.willdropweapon && Main.player.GetNumHolyWeapons() < 3)
                {
                    numsincehealthdrop = 0;
                    enemy.healthdrop = 10;
                    enemy.healthchance = 100;
                }
                Sound.Play("sun", 0.5f);
                var portal = new Main.DimensionalPortal(pos, 0, 0.03f, new Vector2(100, 100), Main.portalgfx, Color.White, backLayer: false, type: DimensionalPortal.PortalType.Holy);
                portal.emitparticles = false;
                portal.enemytospawn = enemy;
                portal.autoclosetime = brickheight;
            }

            /// <summary>
            /// Which side the player stands on picks the ground to break. A player left of the boss
            /// loses the box at (304, 811, 300, 100) and is placed at x 430 + camera facing right;
            /// otherwise the box at (934, 860, 300, 350) goes and the player is placed at 1040 +
            /// camera facing left.
            /// </summary>
            public void SecondFormActivate()
            {
                //crack ground
                if (Main.player.position.X < position.X)
                {
                    var r = new Rectangle(304, 811, 300, 100);
                    // Metal ground objects (type 0) lying wholly inside the box are removed before
                    // the terrain is cut.
                    for (int j = 0; j < specialobjects.Count(); j++)
                    {
                        if (specialobjects[j].type == 0 && r.Contains(specialobjects[j].rect))
                        {
                            RemoveMetalGround(j);
                        }
                    }
                    // The terrain box is cut relative to the camera's x offset.
                    Main.DestroyTerrainBox(new Vector2(camera, 0), r);
                    Main.player.position = new Vector2(430 + camera, 600);
                    Main.player.direction = 1;
                }
                else
                {
                    var r = new Rectangle(934, 860, 300, 350);
                    for (int j = 0; j < specialobjects.Count(); j++)
                    {
                        if (specialobjects[j].type == 0 && r.Contains(specialobjects[j].rect))
                        {
                            RemoveMetalGround(j);
                        }
                    }
                    Main.DestroyTerrainBox(new Vector2(camera, 0), r);
                    Main.player.position = new Vector2(1040 + camera, 650);
                    Main.player.direction = -1;
                }
                crackpercent = 0;
                Main.player.ignorecollision = false;
                secondform = true;

                position += headpos;

                Main.player.control = false;

                // Starts the Swoop action from rest, with its timer at zero.
                coreaction = CoreAction.Swoop;
                speed = Vector2.Zero;
                coretimer = 0;

                Main.CutsceneMaster = this;

                Main.noarrows = true;

                // The meter and frame counter restart, so frame-driven animations in the draw code
                // begin again from zero.
                chargemeter = 0;
                maxchargemeter = 0;
                frame = 0;

                position.Y = 0;

                // The boss starts at the top, 700 px ahead of where the player faces; a player at
                // 430 + camera facing right puts it at 1130 + camera.
                position.X = Main.player.position.X + 700 * Main.player.direction;

                speed = Vector2.Zero;

                Main.player.xspeed = 0;
                Main.player.yspeed = 0;
                Main.player.ignorecollision = false;

                RemoveFromBottom();
            }
        }
    }
}
