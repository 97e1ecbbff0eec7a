/*
 * Draws the Savant's weapon window and turns one combined-weapon firing into the shots it
 * releases. CombinedShotSavantDelay is built from the player's weapon lists and turns them into a
 * flag array indexed by weapon id. Its Init creates a SavantWindow at the player and takes that
 * window's position. The flags then pick one of three outcomes: SavantInstantLightning bolts,
 * Drill shots, or a spread of TornadoS or CombinedShotSavant shots. Init then marks itself deleted
 * and increments Main.player.shotnum, which later firings read to rotate their patterns.
 * SavantWindow.Draw animates the window from its percent and frame fields and draws wrapped copies
 * across the play field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class SavantWindow : PlayerShot
        {
            /// <summary>
            /// Maps a weapon id to the icon drawn inside the window; ids that match no branch leave
            /// overridegraphic as it was. Draw only draws the icon when overridegraphic is 0 or
            /// above, and it reads weaponcolors2EX at overridegraphic - 10, so any value this
            /// stores needs to be 10 or more.
            /// </summary>
            public void SetGraphicOverride(int playerweapon)
            {
                // The ranges 19–21 and 26–28 share one icon id each, 19 and 26, and that id holds
                // whatever the window type is. Draw gives these two ids their own red or yellow
                // rotating five-part emblem.
                if (playerweapon >= 19 && playerweapon <= 21)
                {
                    overridegraphic = 19;
                }
                else if (playerweapon >= 26 && playerweapon <= 28)
                {
                    overridegraphic = 26;
                }
                else if (type == -1)
                {
                    // The rest of the mapping only runs for a window created with type -1, the
                    // type CombinedShotSavantDelay.Init passes when the current weapon id is 10 or
                    // more.
                    if (playerweapon == 24)
                    {
                        overridegraphic = 24;
                    }
                    else if (playerweapon == 23)
                    {
                        // Id 23 takes the player's current weapon id as it stands, not the
                        // argument. Draw also checks for 23 and passes true as the second
                        // GetPowerupRect argument for it.
                        overridegraphic = player.weapon[player.currentweapon];
                    }
                    else if (playerweapon >= 23)
                    {
                        // Any other id of 23 or more that the branches above did not catch, such
                        // as 25 or 29, is drawn with the icon four ids below the player's current
                        // weapon.
                        overridegraphic = player.weapon[player.currentweapon] - 4;
                    }
                    else if (playerweapon >= 19 && playerweapon <= 21)
                    {
                        overridegraphic = 19;
                    }
                    else if (playerweapon >= 10 && playerweapon < 19)
                    {
                        // Ids 10 to 18 show their own icon unchanged.
                        overridegraphic = playerweapon;
                    }
                }
            }

            /// <summary>
            /// Draws the window in one immediate-mode sprite batch wrapped in hixantEffect's first
            /// pass. The steps run in order: pick a tint and sheet cell, size the box from percent,
            /// draw type-specific extras, then draw up to three wrapped copies of the box, icon and
            /// borders. Position2 is the wrapped position and is the anchor for everything except
            /// the "Lock-On" caption.
            /// </summary>
            public override void Draw(SpriteBatch spriteBatch, Texture2D shotgraphics, Matrix cameraMatrix, Effect effect3d)
            {
                // Nothing is drawn on frame 0, or while arikan is set. The non-short-circuit |
                // evaluates both tests, but either one alone skips drawing.
                if(frame == 0 | (!(this.arikan == null)))
                {
                    return;
                }
                else
                {
                    int positionradiusx = 0;
                    // Main.Loop brings the position into the wrapped play area, so the copies
                    // drawn at ±playwidth below line up with it.
                    Vector2 position2 = Main.Loop(new Vector2(this.position.X, this.position.Y));
                    Color col = Color.White;
                    int brbcoords = 0;
                    // The tint comes from the override icon when there is one. Otherwise it comes
                    // from the window type, which also selects the sheet cell. With no override
                    // and a type outside 0–10, the tint stays white and cell 0 is used.
                    if(this.overridegraphic >= 0)
                    {
                        // For an override of 12, for example, this reads weaponcolors2EX[2]. Red
                        // and yellow then replace the table colour for ids 19 and 26.
                        col = Main.weaponcolors2EX[this.overridegraphic - 10];
                        if(this.overridegraphic == 19)
                        {
                            col = Color.Red;
                        }
                        if(this.overridegraphic == 26)
                        {
                            col = Color.Yellow;
                        }
                    }
                    else if(this.type >= 0 & this.type <= 10)
                    {
                        // Sheet cells are numbered from 1 for types 0–10, leaving cell 0 for
                        // windows with no type colour.
                        brbcoords = this.type + 1;
                        if(this.type == 0)
                        {
                            col = new Color((byte)200, (byte)200, (byte)255);
                        }
                        else if(this.type == 5)
                        {
                            col = new Color((byte)255, (byte)255, (byte)255);
                        }
                        else if(this.type == 7)
                        {
                            col = new Color((byte)255, (byte)255, (byte)255);
                        }
                        else if(this.type == 10)
                        {
                            col = new Color((byte)255, (byte)255, (byte)255);
                        }
                        else
                        {
                            col = Main.weaponcolors2[this.type + 1];
                        }
                    }
                    // Steps through five animation rows, moving on every 4 frames: frame 13 gives
                    // 13 / 4 = 3, and 3 % 5 = 3.
                    int grrspeed = this.frame / 4 % 5;
                    // Each cell is brickheight wide and 50 high. Eight cells sit side by side, and
                    // each has a strip of five rows, 250 px in total. Type 9 gives cell 10, which
                    // is column 10 % 8 = 2 in band 10 / 8 = 1. At animation row 3 its source y is
                    // 250 + 150 = 400.
                    Rectangle snrect = new Rectangle((brbcoords % 8 * Main.brickheight), ((brbcoords / 8) * 50 * 5 + grrspeed * 50), Main.brickheight, 50);
                    // The shader parameters are set before Begin. In Immediate sort mode each Draw
                    // below is sent with the effect's pass already active, so every piece of the
                    // window is shaded alike.
                    Main.hixantEffect.Parameters["additive"].SetValue(false);
                    Main.hixantEffect.Parameters["hixantpercent"].SetValue(Main.hixantpercent - Main.silhouettepercent);
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, cameraMatrix);
                    Main.hixantEffect.Begin();
                    Main.hixantEffect.CurrentTechnique.Passes[0].Begin();
                    int w;
                    int h;
                    int addh = 0;
                    // w and h are half the box width and height, because every border and sprite
                    // below is drawn at w*2 by h*2.
                    if(!deleting)
                    {
                        // While opening, the width follows 3p - 2p², which passes 30 and settles
                        // at 30: p = 0.75 gives 33, p = 1 gives 30. The height starts at 100 when
                        // p = 0 and falls to 25, so the box goes from tall and thin to 60 by 50.
                        w = (int)((Single)30 * (this.percent * (1f - this.percent) * 2f + this.percent));
                        h = (int)((Single)25 * ( - this.percent * 3f + 4f));
                    }
                    else
                    {
                        // While deleting, both halves scale with percent. Addh pushes the box down
                        // by 40·(1 - percent): at 0.5 that is w 15, h 12 and addh 20.
                        w = (int)((Single)30 * this.percent);
                        h = (int)((Single)25 * this.percent);
                        addh = (int)((Single)40 * ((Single)1f - this.percent));
                    }
                    // Type 7 draws a dotted line from the player's centre to the window. Dots
                    // start at an offset that repeats every 26 frames and sit 0.2 apart along the
                    // line, so about five dots crawl toward the window.
                    if(type == 7)
                    {
                        for(Single timer = ((Single)frame / (Single)130) % 0.2f; (Single)timer < (Single)1f; timer += 0.2f)
                        {
                            spriteBatch.Draw(Main.whitepixel, Main.TruncVector(Vector2.Lerp(this.player.positioncenter(), position2, (Single)timer)), null, Color.White, 0f, new Vector2((Single)0.5f, (Single)0.5f), (Single)(this.percent * 3f), SpriteEffects.None, 0f);
                        }
                    }
                    // For type 1 with some lock-on strength, chevrons are drawn along lockdir and
                    // a "Lock-On" caption above the box. When lockdir is 5 px long or less, only
                    // the caption is drawn.
                    if(this.type == 1 && this.lockpercent > (Single)0)
                    {
                        Single dist = Main.Distance(Vector2.Zero, this.lockdir);
                        if(dist > (Single)5)
                        {
                            Vector2 dirx = this.lockdir;
                            dirx.Normalize();
                            Single angle = Main.AngleTo(Vector2.Zero, this.lockdir);
                            // Chevrons sit 50 px apart and scroll outward by 3 px a frame,
                            // wrapping every 50 px. All of them share the angle of lockdir.
                            for(Single c = (Single)((Single)frame * 3f % 50f); c < (Single)dist; c += 50f)
                            {
                                // Opacity falls to 0 as a chevron comes within 12 px of the end of
                                // lockdir, because (12 / 30) - 0.4 = 0. Chevrons beyond that point
                                // are skipped, and nearer to the window opacity is capped at 1.
                                Single opacity = Math.Min((dist - c) / 30f - 0.4f, (Single)1);
                                if(opacity > (Single)0)
                                {
                                    Vector2 position3 = Main.TruncVector((position2 + dirx * c));
                                    spriteBatch.Draw(Main.whitepixel, position3, null, Color.White, angle, new Vector2((Single)0.5f, (Single)0.5f), new Vector2(this.lockpercent * 10f, this.lockpercent * 5f) * this.percent * opacity, SpriteEffects.None, 0f);
                                    // A smaller dim-grey rectangle over the white one leaves only
                                    // a white outline.
                                    spriteBatch.Draw(Main.whitepixel, position3, null, Color.DimGray, angle, new Vector2((Single)0.5f, (Single)0.5f), new Vector2(this.lockpercent * 8f, this.lockpercent * 3f) * this.percent * opacity, SpriteEffects.None, 0f);
                                }
                            }
                        }
                        // Each letter is drawn five times. Passes 0–3 are black copies pushed 1 px
                        // out at 45°, 135°, 225° and 315°, and pass 4 is the white letter centred
                        // on them, giving an outlined caption.
                        String text = "Lock-On";
                        for(int e = 0; e < 5; e++)
                        {
                            for(int d = 0; d < text.Length; d++)
                            {
                                // The seven letters are centred on the window: (7 - 1) / 2 = 3, so
                                // letter d sits (d - 3)·9 px across, scaled by lockpercent.
                                Single xoff = (Single)((d - (text.Length - 1) / 2) * 9) * this.lockpercent;
                                Vector2 dofs = Main.AngleToVector((Single)(((Single)e + 0.5f) * 3.14159274f / 2f)) * 1f;
                                if(e == 4)
                                {
                                    dofs = Vector2.Zero;
                                }
                                // The font sheet has 16 glyphs per row in 64 px cells, read 1 px
                                // in. The character code % 16 picks the column and the code / 16
                                // picks the row. The caption sits 10 px above the top edge of the
                                // box, and its height grows with lockpercent.
                                spriteBatch.Draw(Main.fontgraphicalt, this.position + new Vector2(xoff, (Single)(-10 + addh - h)) + dofs, new Rectangle?(new Rectangle((text[d] % '\x0010') * 64 + 1, (text[d] / '\x0010') * 64 + 1, 64, 64)), e == 4 ? Color.White : Color.Black, 0f, new Vector2((Single)32, (Single)32), new Vector2(this.percent * 0.2f, this.percent * this.lockpercent * 0.25f), SpriteEffects.None, 0f);
                            }
                        }
                    }
                    // The window is drawn again one play width to the left and right so it shows
                    // across the horizontal wrap. Mission mode draws only the centre copy.
                    for(int k = -1; k <= 1; k++)
                    {
                        if(k != 0 && Main.gamemode == GameMode.Mission)
                        {
                            continue;
                        }
                        else
                        {
                            // A copy is skipped when its box lies wholly left of x = 0 or right of
                            // the visible width, which is the screen width divided by the camera
                            // zoom.
                            if(position2.X + (Single)(k * Main.playwidth) + (Single)w <= (Single)0 | position2.X + (Single)(k * Main.playwidth) - (Single)w >= (Single)Main.screenwidth / Main.camerazoom)
                            {
                                continue;
                            }
                            else
                            {
                                // Expanding bars come out of two opposite corners. Their phase
                                // repeats every 28 frames and they start 0.4 apart, so two or
                                // three are drawn at once. Each grows as timer rises, fades as 1 -
                                // timer, and is tallest when timer is 0.5.
                                for(Single timer = (Single)((Single)frame / (Single)70 % 0.4f); (Single)timer < (Single)1; timer += 0.4f)
                                {
                                    // This bar starts at the top-left corner with origin (0,0), so
                                    // it grows right and down.
                                    spriteBatch.Draw(Main.whitepixel, Main.TruncVector(position2 + new Vector2((Single)((Single)(k * Main.playwidth) - (Single)w), (Single)((Single)addh - (Single)h))), null, new Color(col, (Single)1f - (Single)timer), 0f, new Vector2((Single)0f, (Single)0f), new Vector2((Single)w * timer, (Single)h * timer * (1f - timer) * 2f) * 2f, SpriteEffects.None, 0f);
                                    // Origin (1,1) anchors this bar by its far corner at the
                                    // bottom-right, so it grows left and up, mirroring the first.
                                    spriteBatch.Draw(Main.whitepixel, Main.TruncVector(position2 + new Vector2((Single)((Single)(k * Main.playwidth) + (Single)w), (Single)((Single)addh + (Single)h))), null, new Color(col, (Single)1f - (Single)timer), 0f, new Vector2((Single)1f, (Single)1f), new Vector2((Single)w * timer, (Single)h * timer * (1f - timer) * 2f) * 2f, SpriteEffects.None, 0f);
                                }
                                // The window cell is drawn centred, and its scale makes the drawn
                                // size exactly 2w by 2h whatever the cell size.
                                spriteBatch.Draw(Main.savantwindow, Main.TruncVector(position2 + new Vector2((Single)(k * Main.playwidth), (Single)addh)), new Rectangle?(snrect), Color.White, 0f, new Vector2((Single)(snrect.Width / 2), (Single)(snrect.Height / 2)), new Vector2((Single)w / (Single)snrect.Width, (Single)h / (Single)snrect.Height) * 2f, SpriteEffects.None, 0f);
                                if(Main.hixantpercent > (Single)0)
                                {
                                    // Under hixant a white box of the same size and placement is
                                    // laid on top, with hixantpercent as its alpha.
                                    spriteBatch.Draw(Main.whitepixel, Main.TruncVector(position2 + new Vector2((Single)(k * Main.playwidth), (Single)addh)), new Rectangle?(snrect), new Color((Single)1, (Single)1, (Single)1, Main.hixantpercent), 0f, new Vector2((Single)(snrect.Width / 2), (Single)(snrect.Height / 2)), new Vector2((Single)w / (Single)snrect.Width, (Single)h / (Single)snrect.Height) * 2f, SpriteEffects.None, 0f);
                                }
                                // The icon layer is drawn in two passes: first fading ghost copies
                                // tinted with col, then a solid layer tinted with ieatpie2. Both
                                // passes use the same rectangle, angle and scale values.
                                if(this.overridegraphic >= 0)
                                {
                                    Boolean idontknow = this.overridegraphic == 23;
                                    Rectangle rectangle = Main.GetPowerupRect(this.overridegraphic, idontknow);
                                    Rectangle swagrect = Main.GetPowerupRect(this.overridegraphic, idontknow);
                                    Single swagangle = 0f;
                                    Vector2 swagradius = Vector2.Zero;
                                    Color ieatpie2 = Color.White;
                                    Single swagscalex = w / (Single)snrect.Width;
                                    Single swagscaley = h / (Single)snrect.Height;
                                    // Ids 19 and 26 swap the powerup icon for a fixed 256×256
                                    // atlas cell. That cell spins with the frame, drops by
                                    // 2·percent, and is shrunk: 0.5 is added to the height scale
                                    // before both scales are divided by 1.5.
                                    if(this.overridegraphic == 19)
                                    {
                                        rectangle = new Rectangle(1280, 1792, 256, 256);
                                        swagrect = rectangle;
                                        swagangle = -frame / 30f;
                                        swagradius = new Vector2((Single)0f, (Single)2f * percent);
                                        col = Color.Red;
                                        ieatpie2 = Color.Red;
                                        swagscaley += 0.5f;
                                        swagscalex -= percent / 12f;
                                        swagscalex /= 1.5f;
                                        swagscaley /= 1.5f;
                                    }
                                    if(this.overridegraphic == 26)
                                    {
                                        rectangle = new Rectangle(1280, 1792, 256, 256);
                                        swagrect = rectangle;
                                        swagangle = -frame / 30f;
                                        swagradius = new Vector2((Single)0f, (Single)2f * percent);
                                        col = Color.Yellow;
                                        ieatpie2 = Color.Yellow;
                                        swagscaley += 0.5f;
                                        swagscalex -= percent / 12f;
                                        swagscalex /= 1.5f;
                                        swagscaley /= 1.5f;
                                    }
                                    // For ids 19 and 26 the cell is drawn five times, each copy
                                    // turned a further 2π/5 (72°), giving a five-part emblem.
                                    // Other icons are drawn once.
                                    for(int suh = 0; suh < 5; suh++)
                                    {
                                        if(suh > 0 & this.overridegraphic != 19 & this.overridegraphic != 26)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if(this.overridegraphic == 19 || this.overridegraphic == 26)
                                            {
                                                swagangle += 3.1415927f / 2.5f;
                                            }
                                            // Ghosts repeat every 49 frames and start 0.7 apart,
                                            // so one or two are drawn. Each is drawn twice, pushed
                                            // timer·5 px left and right, and fades as 1 - timer.
                                            for(Single timer = (Single)((Single)frame / (Single)70 % 0.7f); (Single)timer < (Single)1; timer += 0.7f)
                                            {
                                                for(int brbz = -1; brbz <= 1; brbz += 2)
                                                {
                                                    // The origin is 15 px above the cell centre, so the
                                                    // sprite turns around a point below its middle. The
                                                    // final 256 / width factor keeps the icon the same
                                                    // size whatever the source cell width.
                                                    spriteBatch.Draw(Main.itemgraphic, Main.TruncVector(position2 + new Vector2((Single)(k * Main.playwidth + brbz * (Single)timer * 5f), (Single)addh) + swagradius), new Rectangle?(swagrect), new Color(col, (Single)1f - (Single)timer), swagangle, new Vector2((Single)(rectangle.Width / 2), (Single)(rectangle.Height / 2 - 15)), new Vector2(swagscalex, swagscaley) * 0.4f * 256f / (Single)rectangle.Width, SpriteEffects.None, 0f);
                                                }
                                            }
                                        }
                                    }
                                    // The solid layer for 19 uses another atlas cell and drops the
                                    // 1.5 shrink. Its angle is negated, so it turns against the
                                    // ghosts: after five 72° steps the ghost angle is its start
                                    // plus 2π, and negating that matches minus the start.
                                    if(overridegraphic == 19)
                                    {
                                        rectangle = new Rectangle(512, 1792, 256, 256);
                                        swagscalex *= 1.5f;
                                        swagscaley *= 1.5f;
                                        swagangle = -swagangle;
                                    }
                                    if(overridegraphic == 26)
                                    {
                                        rectangle = new Rectangle(512, 1792, 256, 256);
                                        swagscalex *= 1.5f;
                                        swagscaley *= 1.5f;
                                        swagangle = -swagangle;
                                    }
                                    // Like the ghost loop, this draws five rotated copies for 19
                                    // and 26 and one for other icons. The copies are solid-tinted,
                                    // with no offset or fade.
                                    for(int cb = 0; cb < 5; cb++)
                                    {
                                        if(cb > 0 & this.overridegraphic != 19 & this.overridegraphic != 26)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if(this.overridegraphic == 19 || this.overridegraphic == 26)
                                            {
                                                swagangle += 3.1415927f / 2.5f;
                                            }
                                            spriteBatch.Draw(Main.itemgraphic, Main.TruncVector(position2 + new Vector2((Single)(k * Main.playwidth), (Single)addh) + swagradius), new Rectangle?(rectangle), ieatpie2, swagangle, new Vector2((Single)(rectangle.Width / 2), (Single)(rectangle.Height / 2 - 15)), new Vector2(swagscalex, swagscaley) * 0.4f * 256f / (Single)rectangle.Width, SpriteEffects.None, 0f);
                                        }
                                    }
                                }
                                // A 1 px white frame marks the box edge at its full 2w by 2h size.
                                Main.DrawBorder(spriteBatch, Main.whitepixel, Color.White, 1, (Int32)position2.X + k * Main.playwidth, (Int32)position2.Y + addh, w * 2, h * 2);
                                positionradiusx = frame % 40;
                                // Two pulsing frames, 20 frames apart, grow by up to 20 px and
                                // fade out over 40 frames. At frame 50 the first has r = 10,
                                // giving +5 px at alpha 0.75, and the second has r = 30, giving
                                // +15 px at alpha 0.25.
                                Main.DrawBorder(spriteBatch, Main.whitepixel, new Color((Single)1, (Single)1, (Single)1, (Single)1f - (Single)positionradiusx / (Single)40f), 2, (Int32)position2.X + k * Main.playwidth, (Int32)position2.Y + addh, w * 2 + positionradiusx / 2, h * 2 + positionradiusx / 2);
                                positionradiusx = (frame + 20) % 40;
                                Main.DrawBorder(spriteBatch, Main.whitepixel, new Color((Single)1, (Single)1, (Single)1, (Single)1f - (Single)positionradiusx / (Single)40f), 2, (Int32)position2.X + k * Main.playwidth, (Int32)position2.Y + addh, w * 2 + positionradiusx / 2, h * 2 + positionradiusx / 2);
                                if(!deleting)
                                {
                                    // Opening rings start at 120 - 4·frame and are spaced 30
                                    // apart, and only those under 50 are drawn, so they shrink
                                    // onto the box. At frame 10 the values are 80, 50 and 20, and
                                    // only 20 is drawn. From frame 30 on, none is drawn.
                                    positionradiusx = 120 - frame * 4;
                                    while(positionradiusx > 0)
                                    {
                                        if(positionradiusx < 50)
                                        {
                                            Main.DrawBorder(spriteBatch, Main.whitepixel, new Color((Single)1, (Single)1, (Single)1, this.percent), 2, (Int32)position2.X + k * Main.playwidth, (Int32)position2.Y + addh, w * 2 + positionradiusx, h * 2 + positionradiusx);
                                        }
                                        positionradiusx -= 30;
                                    }
                                }
                            }
                        }
                    }
                    // The pass, the effect and the batch are closed in the reverse order they were
                    // opened.
                    Main.hixantEffect.CurrentTechnique.Passes[0].End();
                    Main.hixantEffect.End();
                    spriteBatch.End();
                }
            }

            /// <summary>
            /// Left empty, so hits passed to the window do nothing.
            /// </summary>
            public override void Collision(Boolean isenemy)
            {
            }
        }

        /// <summary>
        /// A one-shot spawner: it does all its work in Init and deletes itself at the end, so its
        /// Update and Collision do nothing of their own.
        /// </summary>
        public class CombinedShotSavantDelay : PlayerShot
        {
            public Boolean noincreaseuses;
            public Boolean noplayeranim;
            /// <summary>
            /// Flags indexed by weapon id, sized Main.numweapons. Only ids 0–9 from the full weapon
            /// list are set to true, and every pattern choice in Init tests these flags.
            /// </summary>
            public Boolean[] typesb;
            /// <summary>
            /// Passed unchanged to each CombinedShotSavant this creates.
            /// </summary>
            private int[] weapons2;
            private int[] fullweapons2;
            /// <summary>
            /// The working fire angle in degrees. Init changes it for each direction it fires in.
            /// </summary>
            private Single shootangle;
            public int overrideplayeranim;
            /// <summary>
            /// Holds -1, or 10 when weapons 5 and 6 are combined, in which case the window gets
            /// type 10.
            /// </summary>
            private int windowtypeoverride;


            /// <summary>
            /// The arrays are kept by reference, not copied. The flags are filled before
            /// GetCooldownSavant, because that call takes them.
            /// </summary>
            public CombinedShotSavantDelay(int[] weapons, int[] fullweapons)
            {
                this.weapons2 = weapons;
                this.fullweapons2 = fullweapons;
                this.overrideplayeranim = -1;
                this.windowtypeoverride = -1;
                this.typesb = new Boolean[Main.numweapons];
                for(int setting = 0; setting < fullweapons.Length; setting++)
                {
                    // Ids outside 0–9 are ignored, which keeps the typesb index in range as long
                    // as numweapons is above 9. Duplicate ids just set the same flag again.
                    if(fullweapons[setting] >= 0 && fullweapons[setting] < 10)
                    {
                        this.typesb[fullweapons[setting]] = true;
                    }
                }
                this.GetCooldownSavant(this.typesb, true);
                // The type-10 window only applies when 5 and 6 are both in the combination and the
                // weapon currently selected is one of the two.
                if(this.typesb[5] & this.typesb[6])
                {
                    if(Main.player.weapon[Main.player.currentweapon] == 5 || Main.player.weapon[Main.player.currentweapon] == 6)
                    {
                        this.windowtypeoverride = 10;
                    }
                }
            }

            /// <summary>
            /// Fires once when the shot starts. It spawns the window and then the shots, increments
            /// shotnum and deletes itself. If the player is dead or not a Savant, nothing spawns,
            /// but the delete and the shotnum increment still happen.
            /// </summary>
            public override void Init()
            {
                this.shootangle = (Single)Main.player.shootangle;
                if(Main.player.alive && Main.player is Savant)
                {
                    // Current weapon ids of 10 or more give window type -1, which sends
                    // SetGraphicOverride into its icon mapping. This replaces any type-10
                    // override.
                    Int32 ybotspeedy = this.windowtypeoverride >= 0 ? this.windowtypeoverride : Main.player.weapon[Main.player.currentweapon];
                    if(Main.player.weapon[Main.player.currentweapon] >= 10)
                    {
                        ybotspeedy = -1;
                    }
                    this.currentwindow = new SavantWindow(Main.player as Savant, ybotspeedy);
                    base.currentwindow.Init();
                    // Shots start from the window's position, brought into the wrapped area with
                    // Main.Loop unless the window is removed when off screen.
                    if(!base.currentwindow.deletewhenoffscreen)
                    {
                        this.position = Main.Loop(currentwindow.position);
                    }
                    else
                    {
                        this.position = currentwindow.position;
                    }
                    // The field is then replaced by that window's own window field, and that value
                    // is what each CombinedShotSavant below receives.
                    base.currentwindow = base.currentwindow.window;
                    // Weapons 5 and 1 without 6 fire SavantInstantLightning bolts. The bolt
                    // pattern is chosen in priority order by weapon 7, then 3, then 9, then 0.
                    if(this.typesb[5] & this.typesb[1] & !this.typesb[6])
                    {
                        base.Init();
                        int wor2 = -1;
                        // wor2 ends as the highest flagged id other than 1 and 5, or -1 if there
                        // is none, and each bolt receives it as its first argument.
                        for(int edge82 = 0; edge82 < this.typesb.Length; edge82++)
                        {
                            if(this.typesb[edge82] && edge82 != 1 && edge82 != 5)
                            {
                                wor2 = edge82;
                            }
                        }
                        // Damage is three times the GetDamageSavant value. It is fixed at 20 with
                        // weapon 2 and at 15 with weapon 9, and 9 wins because it is checked
                        // later.
                        this.damage = (int)((Single)GetDamageSavant(this.originalshottypes, this.typesb) * 3f);
                        if(this.typesb[2])
                        {
                            this.damage = 20;
                        }
                        if(this.typesb[9])
                        {
                            this.damage = 15;
                        }
                        if(this.typesb[7])
                        {
                            // One random rotation is shared by four bolts 90° apart, so the cross
                            // is turned at random on each firing. This branch plays no lightning
                            // sound.
                            float setting2 = Main.RandAngle();
                            for(int edge83 = 0; edge83 < 4; edge83++)
                            {
                                new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + (Single)(edge83 * 90)) + setting2, 1f, 100, 300f, true, this.shotid, 0, 0);
                            }
                        }
                        else if(this.typesb[3])
                        {
                            Sound.Play("lightning", 0.5f, 1f);
                            // Three bolts fan out at 0° and ±70° from the fire angle.
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle), 1f, 100, 450f, true, this.shotid, 0, 0);
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + 70f), 1f, 100, 450f, true, this.shotid, 0, 0);
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle - 70f), 1f, 100, 450f, true, this.shotid, 0, 0);
                        }
                        else if(this.typesb[9])
                        {
                            Sound.Play("lightning", 1f, 0.9f);
                            if(this.typesb[5] & this.typesb[1])
                            {
                                Sound.Play("shine", 1f, 1f);
                            }
                            // A single bolt with screenwidth as its distance-like argument and 0.2
                            // in place of the 1 used elsewhere. The shine sound plays on top,
                            // since 5 and 1 are always set in this branch.
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle), 0.2f, 100, screenwidth, true, this.shotid, 0, 0);
                        }
                        else if(this.typesb[0])
                        {
                            Sound.Play("lightning", 0.5f, 1f);
                            // A 500 bolt in the centre, flanked by two 200 bolts at ±40°.
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle), 1f, 100, 500f, true, this.shotid, 0, 0);
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle - 40f), 1f, 100, 200f, true, this.shotid, 0, 0);
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + 40f), 1f, 100, 200f, true, this.shotid, 0, 0);
                        }
                        else
                        {
                            Sound.Play("lightning", 0.5f, 1f);
                            new SavantInstantLightning(wor2, originalshottypes, damage, this.position, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle), 1f, 100, 300f, true, this.shotid, 0, 0);
                        }
                    }
                    else
                    {
                        // Weapons 5 and 6 together fire Drill shots instead of windows or
                        // tornadoes.
                        if(this.typesb[5] & this.typesb[6])
                        {
                            base.Init();
                            this.angle = Microsoft.Xna.Framework.MathHelper.ToRadians((Single)Main.player.shootangle);
                            if(this.typesb[7])
                            {
                                // With weapon 7, three drills are made with last arguments 2, 1
                                // and 0, all sharing this shot's id.
                                for(int setting3 = 2; setting3 >= 0; setting3--)
                                {
                                    (new Drill(this.position, -1, this.originalshottypes, this.originalshottypes, setting3)).shotid = this.shotid;
                                }
                            }
                            else if(this.typesb[1])
                            {
                                // With weapon 1, four drills sit either side of the fire line.
                                // Indexes 0 and 1 sit 30 px out and 2 and 3 sit 60 px out,
                                // alternating sides. The sides swap when shotnum is even, and the
                                // last argument runs 0, 5, 10, 15.
                                for(int setting4 = 0; setting4 < 4; setting4++)
                                {
                                    Single posradiusy = 30f;
                                    if(setting4 >= 2)
                                    {
                                        posradiusy = 60f;
                                    }
                                    if(Main.player.shotnum % 2 == 0)
                                    {
                                        posradiusy = -posradiusy;
                                    }
                                    // Setting4 % 2 * 2 - 1 is -1 for even indexes and +1 for odd,
                                    // which puts each pair on opposite sides of the fire line.
                                    Vector2 setting5 = this.position + Main.AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + 90f)) * posradiusy * (Single)(setting4 % 2 * 2 - 1);
                                    new Drill(setting5, -1, this.originalshottypes, this.originalshottypes, setting4 * 5);
                                }
                            }
                            else if(this.typesb[3])
                            {
                                (new Drill(this.position, -1, this.originalshottypes, this.originalshottypes, -1)).shotid = this.shotid;
                                (new Drill(this.position, -1, this.originalshottypes, this.originalshottypes, 1)).shotid = this.shotid;
                                (new Drill(this.position, -1, this.originalshottypes, this.originalshottypes, 0)).shotid = this.shotid;
                            }
                            else
                            {
                                new Drill(this.position, -1, this.originalshottypes, this.originalshottypes, 0);
                            }
                        }
                        else
                        {
                            // The general case fires amount directions, with setting11 shots in
                            // each direction. Setting6 aims the directions at enemies, and boolean
                            // lets shotnum rotate the pattern.
                            base.Init();
                            int amount = 1;
                            Boolean setting6 = false;
                            Boolean boolean = true;
                            // Weapon 7 gives several directions. Three is the base, weapon 2 makes
                            // it 4 without aiming or rotation, and weapon 3 makes it 4. Weapon 5
                            // adds one and turns off aiming, 2 with 4 makes it 7, and 6 sets 2
                            // aimed directions. So 7 with 3 and 5 gives 5 unaimed directions.
                            if(this.typesb[7])
                            {
                                setting6 = true;
                                amount = 3;
                                if(this.typesb[2])
                                {
                                    amount = 4;
                                    setting6 = false;
                                    boolean = false;
                                }
                                if(this.typesb[3])
                                {
                                    amount = 4;
                                }
                                if(this.typesb[5])
                                {
                                    setting6 = false;
                                    amount++;
                                }
                                if(this.typesb[2] & this.typesb[4])
                                {
                                    amount = 7;
                                }
                                if(this.typesb[6])
                                {
                                    amount = 2;
                                    setting6 = true;
                                    boolean = true;
                                }
                            }
                            // The fire angle changes from one firing to the next. With 5, 7 and 1
                            // it is random from 0 to 359. With 7 and 5 it turns by 8° per shot.
                            // With 7 it otherwise steps by 180/amount per shot, or with 9 and 1 by
                            // -5° per shot. With 5 alone it sways.
                            if(this.typesb[5] & this.typesb[7] & this.typesb[1])
                            {
                                this.shootangle = (Single)Main.rand.Next(0, 360);
                            }
                            else if(this.typesb[7] & this.typesb[5])
                            {
                                this.shootangle += (Single)(8 * Main.player.shotnum);
                            }
                            else if(!this.typesb[9] | !this.typesb[5])
                            {
                                if(this.typesb[7])
                                {
                                    if(this.typesb[9] & this.typesb[1])
                                    {
                                        this.shootangle -= (Single)(Main.player.shotnum * 5);
                                        setting6 = false;
                                    }
                                    else if(boolean)
                                    {
                                        this.shootangle += 180f / (Single)amount * (Single)Main.player.shotnum;
                                    }
                                }
                                else if(this.typesb[5])
                                {
                                    // The sway repeats every five shots. Shotnum 0 to 4 give (2·n
                                    // + 2) % 5 - 2 = 0, 2, -1, 1, -2, which is 0°, 70°, -35°, 35°
                                    // and -70°.
                                    this.shootangle += (Single)(((Main.player.shotnum * 2 + 2) % 5 - 2) * 35);
                                }
                            }
                            // Weapons 7 and 0 without 6 always fire unaimed, even after the rules
                            // above turned aiming on.
                            if(this.typesb[7] & this.typesb[0] & !this.typesb[6])
                            {
                                setting6 = false;
                            }
                            // In aimed mode the directions start evenly spread from the fire
                            // angle, and AimRemoteAtEnemy returns the set of directions used
                            // instead.
                            Vector2[] setting7 = new Microsoft.Xna.Framework.Vector2[amount];
                            if(setting6)
                            {
                                for(int setting8 = 0; setting8 < amount; setting8++)
                                {
                                    setting7[setting8] = Main.AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians((Single)(this.shootangle + (Single)setting8 * (360f / (Single)amount))));
                                }
                                // With 4, 7 and 9 only half the directions are aimed. Every other
                                // entry goes back to its even-spread direction, starting at index
                                // 0 or 1 by the parity of shotnum.
                                if(this.typesb[4] & this.typesb[7] & this.typesb[9])
                                {
                                    Vector2[] setting9 = new Microsoft.Xna.Framework.Vector2[setting7.Length];
                                    setting7.CopyTo(setting9, 0);
                                    setting7 = Main.PlayerShot.AimRemoteAtEnemy(this.position, setting7, 500f, amount, true);
                                    for(int setting10 = Main.player.shotnum % 2; setting10 < setting7.Length; setting10 += 2)
                                    {
                                        setting7[setting10] = setting9[setting10];
                                    }
                                }
                                else
                                {
                                    setting7 = Main.PlayerShot.AimRemoteAtEnemy(this.position, setting7, 500f, amount, true);
                                }
                            }
                            // Weapon 1 fires four shots along each direction, except when 5 and 9
                            // are both present.
                            int setting11 = 1;
                            if(this.typesb[1])
                            {
                                if(!this.typesb[5] || !this.typesb[9])
                                {
                                    setting11 = 4;
                                }
                            }
                            // One new shot id is made per shot index and shared by every
                            // direction, so shot index 2 carries the same id in every direction.
                            int[] setting12 = new Int32[setting11];
                            for(int setting13 = 0; setting13 < setting12.Length; setting13++)
                            {
                                setting12[setting13] = Main.NewShotID();
                            }
                            for(int setting14 = 0; setting14 < amount; setting14++)
                            {
                                if(setting6)
                                {
                                    // In aimed mode the fire angle becomes this direction's angle
                                    // in degrees. Otherwise it keeps the value stepped on at the
                                    // end of the loop.
                                    this.shootangle = Microsoft.Xna.Framework.MathHelper.ToDegrees(Main.AngleTo(Vector2.Zero, setting7[setting14]));
                                }
                                Single setting15 = 0f;
                                // With 1, 7 and 9, shot index i is turned by -4·shotnum·i degrees,
                                // which fans the four shots out more on each firing.
                                if(this.typesb[1] & this.typesb[7] & this.typesb[9])
                                {
                                    setting15 -= (Single)(Main.player.shotnum * 4);
                                }
                                for(int setting16 = 0; setting16 < setting11; setting16++)
                                {
                                    Vector2 setting17 = this.position;
                                    // Weapon 6 fires TornadoS shots in place of
                                    // CombinedShotSavant. With 1 and without 7 they sit 40 px
                                    // either side, and indexes 0 and 2 share one side.
                                    if(this.typesb[6])
                                    {
                                        if(this.typesb[1] && !this.typesb[7])
                                        {
                                            setting17 = setting17 + Main.AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + 90f)) * 40f * (Single)(setting16 % 2 * 2 - 1);
                                        }
                                        // Weapon 3 makes two tornadoes per shot, one turned 90°
                                        // and one turned 270° before Init.
                                        for(int setting19 = 0; setting19 < (this.typesb[3] ? 2 : 1); setting19++)
                                        {
                                            // Main.player.shotdelay is saved here and put back
                                            // after the tornado is set up, so whatever TornadoS
                                            // writes to it during construction or Init does not
                                            // change the player's delay.
                                            Int32 setting20 = Main.player.shotdelay;
                                            TornadoS setting21 = new TornadoS();
                                            setting21.angle = Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle);
                                            if(this.typesb[3])
                                            {
                                                setting21.angle += Microsoft.Xna.Framework.MathHelper.ToRadians((Single)(180 * setting19 + 90));
                                            }
                                            // createWindow is cleared before Init, which is the
                                            // call that reads it.
                                            setting21.createWindow = false;
                                            setting21.Init();
                                            setting21.damage = (Int32)GetDamageSavant(this.originalshottypes, this.typesb);
                                            setting21.position = setting17;
                                            if(this.typesb[3])
                                            {
                                                // Angler starts as the negative of the side turn
                                                // added above. The angle field therefore returns to
                                                // the fire angle, and angler, plus the same turn
                                                // again, is what speed is rotated by.
                                                Single angler = Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle) - setting21.angle;
                                                setting21.angle += angler;
                                                angler += Microsoft.Xna.Framework.MathHelper.ToRadians((Single)(180 * setting19 + 90));
                                                setting21.speed = Main.RotateVectorAroundPoint(setting21.speed, Vector2.Zero, angler);
                                            }
                                            setting21.typesb = this.typesb;
                                            setting21.originalshottypes = this.originalshottypes;
                                            // Later shots in a group are given larger quickdelay
                                            // values, seven per index: 0, 7, 14, 21.
                                            setting21.quickdelay = setting16 * 7;
                                            setting21.nolaser = true;
                                            setting21.shotid = setting12[setting16];
                                            Main.player.shotdelay = setting20;
                                        }
                                    }
                                    else
                                    {
                                        // Setting22 multiplies the 10 px side offset below. It is
                                        // 1 normally, 3 with weapon 9, and -10 with 9 and 7. With
                                        // 1 and 9, for example, shots alternate 30 px either side
                                        // of the fire line.
                                        Single setting22 = (Single)1;
                                        if(this.typesb[9])
                                        {
                                            setting22 = (Single)3;
                                        }
                                        if(this.typesb[9] & this.typesb[7])
                                        {
                                            setting22 = -10f;
                                        }
                                        // The side offset applies with weapon 1 when 7 is absent
                                        // or 5 or 9 is present, but never when 5 and 9 are both
                                        // present.
                                        if(this.typesb[1])
                                        {
                                            if(!this.typesb[7] || this.typesb[5] || this.typesb[9])
                                            {
                                                if(!this.typesb[5] || !this.typesb[9])
                                                {
                                                    setting17 = setting17 + Main.AngleToVector(Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + 90f)) * 10f * (Single)(setting16 % 2 * 2 - 1) * setting22;
                                                }
                                            }
                                        }
                                        // Each entry is an extra angle in degrees, and one shot is
                                        // fired per entry. With 1 and 7 but not 5, even indexes
                                        // fire backward at 180°. Weapon 3 replaces the list with a
                                        // split pair, ±10° with weapon 1 or ±20° without.
                                        Int32[] setting23 = new Int32[]
                                        {
                                            0
                                        };
                                        if(this.typesb[1] & this.typesb[7] && setting16 % 2 == 0 && !this.typesb[5])
                                        {
                                            setting23[0] = 180;
                                        }
                                        if(this.typesb[3])
                                        {
                                            if(this.typesb[1])
                                            {
                                                setting23 = new Int32[]
                                                {
                                                    -10,
                                                    10
                                                };
                                            }
                                            else
                                            {
                                                setting23 = new Int32[]
                                                {
                                                    -20,
                                                    20
                                                };
                                            }
                                        }
                                        // In aimed mode one entry of the list is added to every
                                        // shot as a common turn.
                                        Int32 setting24 = 0;
                                        if(setting6)
                                        {
                                            setting24 = setting23[Main.rand.Next(0, setting23.Length - 1)];
                                        }
                                        for(int setting25 = 0; setting25 < setting23.Length; setting25++)
                                        {
                                            // The angle adds up the fire angle, the per-index fan,
                                            // the split entry and the common turn, then goes to
                                            // radians. The argument after the angle grows by four
                                            // per shot index.
                                            CombinedShotSavant setting26 = new CombinedShotSavant(this.weapons2, this.fullweapons2, setting17, Microsoft.Xna.Framework.MathHelper.ToRadians(this.shootangle + setting15 * (Single)setting16 + (Single)setting23[setting25] + (Single)setting24), true, setting16 * 4, true);
                                            // Only the first shot of a split plays its sound.
                                            if(setting25 > 0)
                                            {
                                                setting26.nosound = true;
                                            }
                                            // Boomerangdir gets the sign of the split: -1, +1, or
                                            // 0 for a straight shot. The 180° backward shot leaves
                                            // it unset.
                                            if(setting23[setting25] != 180)
                                            {
                                                setting26.boomerangdir = Math.Sign(setting23[setting25]);
                                            }
                                            setting26.currentwindow = this.currentwindow;
                                            setting26.shotid = setting12[setting16];
                                        }
                                    }
                                }
                                // In unaimed mode directions are spaced evenly by stepping the
                                // angle: amount 4 fires at 0°, 90°, 180° and 270° from the
                                // starting angle.
                                if(!setting6)
                                {
                                    this.shootangle += 360f / (Single)amount;
                                }
                            }
                        }
                        // The demonblast sound plays for 3, 7 and 8 together in the drill and
                        // general branches, not in the lightning branch.
                        if(this.typesb[3] & this.typesb[7] & this.typesb[8])
                        {
                            Sound.Play("demonblast", 0.9f + Main.RandUnit() * 0.1f, 1f);
                        }
                    }
                }
                // Deleting right after spawning makes this object last one Init. The shotnum
                // increment gives the next firing a new phase for every shotnum-based pattern
                // above.
                base.delete = true;
                Main.player.shotnum++;
            }

            public override void Update()
            {
                base.Update();
            }

            public override void Collision(Boolean isenemy)
            {
            }
        }

        public partial class CombinedShotSavant : PlayerShot
        {
            private int numtypes;
            private int[] types;
            private Single speedmagnitude;
            private int reaimtimer;
            private int bustertimer;
            private int frame;
            private Boolean overridecolor;
            private Color trailcolor;
            public int quickdelay;
            public int sparkletimer;
            public int inwallframes;
            public int boomerangdir;
            public Single boomerangangle;
            private ParticleSp trailparticle;
            public Boolean collided;
            /// <summary>
            /// Shot state for each CombinedShotSavant spawned above. Of these,
            /// CombinedShotSavantDelay.Init sets boomerangdir, and it also assigns the inherited
            /// currentwindow, shotid and nosound.
            /// </summary>
            private List<Particle> auraparticles;
        }
    }
}
