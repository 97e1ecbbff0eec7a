/*
 * Draws the pause menu's weapon information panels: three weapon slots and a fourth panel for the
 * combined shot. Each panel gets a background, an ammo strip, an animated texture layer and title
 * or description text. DrawWeaponInfo first counts slots 0 to 2 by id range (19 to 21, 26 to 28,
 * 18, negative, 0 to 9). For some mixes it also finds a rotation that changes the screen position
 * of each slot. Panel-wide effects are drawn next when all three slots share a range, then lines
 * joining the combining weapons. The per-panel loop fills comboColors, comboNames and regalCount
 * from slots 0 to 2, and the fourth panel, drawn last, reads them to build its caption. Animation
 * timing comes from pause.menuanim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Expects no SpriteBatch batch to be open, because it begins and ends its own; each batch
        /// it begins is ended before the next Begin, as XNA's SpriteBatch rejects a second Begin
        /// without End.
        /// </summary>
        public void DrawWeaponInfo()
        {
            // Nothing is drawn while the pause fade is not above zero, the menu is hidden, a
            // screenshot is being taken or submenu 1 is open.
            if (!(pausepercent > 0) || menuinvisible || takescreenshot || PauseMenu.submenu == 1)
            {
                return;
            }
            // These counters look only at slots 0 to 2; the fourth entry of player.weapon belongs
            // to the combo panel and is handled in the drawing loop.
            int chaosCount = 0;
            bool aligned = false;
            // chaosCount reaches 3 only when every slot holds an id from 19 to 21, which switches
            // the whole display to the jittering random-texture style below.
            for (int i = 0; i < 3; i++)
            {
                if (player.weapon[i] >= 19 && player.weapon[i] <= 21)
                {
                    chaosCount++;
                }
            }
            // judgmentCount equal to 3 (all slots 26 to 28) turns on the beam effect, additive
            // text and the two-word caption of the combo panel when its id is negative.
            int judgmentCount = 0;
            for (int j = 0; j < 3; j++)
            {
                if (player.weapon[j] >= 26 && player.weapon[j] <= 28)
                {
                    judgmentCount++;
                }
            }
            // When any slot holds id 18, empty slots 0 to 2 are drawn dimmed with a dark
            // hue-cycling texture instead of the plain empty style.
            bool hasSpecialWeapon = false;
            for (int k = 0; k < 3; k++)
            {
                if (player.weapon[k] == 18)
                {
                    hasSpecialWeapon = true;
                }
            }
            // emptyCount decides, in the rotation search, whether the empty slots or the standard
            // slots are the ones grouped together.
            int emptyCount = 0;
            int l;
            for (l = 0; l < 3; l++)
            {
                if (player.weapon[l] < 0)
                {
                    emptyCount++;
                }
            }
            // Ids 0 to 9 count as standard; everything else, negative ids included, lands in
            // otherCount, so otherCount is never below emptyCount.
            int standardCount = 0;
            int otherCount = 0;
            for (l = 0; l < 3; l++)
            {
                if (player.weapon[l] >= 0 && player.weapon[l] < 10)
                {
                    standardCount++;
                }
                else
                {
                    otherCount++;
                }
            }
            // regalCount is incremented later, once per slot holding id 22, while slots 0 to 2 are
            // drawn; the fourth panel reads it and it is complete by then only because that panel
            // is drawn last.
            int regalCount = 0;
            // Slot i is drawn at screen position (i + rotation) % 3, and position p shows slot (p
            // + 3 - rotation) % 3.
            int rotation = 0;
            // The search runs only for one non-standard id among two standard ones, or for one or
            // two empty slots; otherwise rotation stays 0 and slots keep their order.
            if (otherCount == 1 && standardCount == 2 || emptyCount == 1 || emptyCount == 2)
            {
                // Each pass reads the slots starting at (3 - rotation) mod 3 and checks that
                // marker slots form one unbroken run reaching the end of that order; a non-marker
                // after a marker clears aligned. Markers are standard ids when nothing is empty,
                // otherwise empty slots. Ids {5, 12, 3}: rotation 0 reads 5,12,3 and fails;
                // rotation 1 reads 3,5,12 and fails; rotation 2 reads 12,3,5 and passes, so slot 1
                // is drawn first.
                do
                {
                    aligned = true;
                    bool started = false;
                    for (int m = 3 - rotation; m < 3 - rotation + 3; m++)
                    {
                        if (emptyCount == 0)
                        {
                            if (player.weapon[m % 3] < 10 && player.weapon[m % 3] >= 0)
                            {
                                started = true;
                            }
                            else if (started)
                            {
                                aligned = false;
                            }
                            continue;
                        }
                        if (player.weapon[m % 3] < 0)
                        {
                            started = true;
                        }
                        else if (started)
                        {
                            aligned = false;
                        }
                    }
                    // If no rotation passes, the loop stops with rotation 3, which maps every slot
                    // back to its own position.
                    if (!aligned)
                    {
                        rotation++;
                    }
                }
                while (!aligned && rotation < 3);
            }
            // Slots 0 to 2 that combine append two colors (their title color, then white) and
            // their name here while being drawn, in slot order; the combo panel turns them into
            // its caption.
            List<Color> comboColors = new List<Color>();
            List<string> comboNames = new List<string>();
            bool anyCombine = false;
            // anyCombine is true if any of slots 0 to 2 combines; it enables the connecting lines
            // and the combo panel's pulse and stripes.
            for (l = 0; l < 3; l++)
            {
                WeaponInfoRect(l);
                if (WeaponBar.DoesWeaponCombine(l))
                {
                    anyCombine = true;
                }
            }
            if (judgmentCount == 3)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                // pausepercent2 is forced to 1 to get the combo panel's rectangle at full fade,
                // then restored before taking the current one; the beam is centered on the first
                // and the ring grows from the second.
                float savedPercent = pausepercent2;
                pausepercent2 = 1f;
                Rectangle fullRect = WeaponInfoRect(3);
                pausepercent2 = savedPercent;
                Rectangle comboRect = WeaponInfoRect(3);
                // The first wave is ((menuanim / 70) mod 1) / 3, so it lies in [0, 1/3) and steps
                // by 1/3, giving three waves per frame that drift outward and wrap every 70 ticks.
                // At menuanim 35 they are about 0.17, 0.5 and 0.83.
                for (float wave = pause.menuanim / 70f % 1f / 3f; wave < 1f; wave += 1f / 3f)
                {
                    // Each wave draws a full-height vertical beam up to 400 px wide, faded in and
                    // out by sin(wave * pi), and the combo rectangle grown by up to 50 px per side
                    // fading linearly; blue falls with wave, shifting white toward yellow.
                    float beamWidth = wave * 400f;
                    spriteBatch.Draw(whitepixel, new Rectangle(fullRect.Center.X - (int)beamWidth / 2, 0, (int)beamWidth, 600), new Color(1f, 1f, 1f - wave, (float)Math.Sin((double)(wave * (float)Math.PI)) * 0.3f * pausepercent2));
                    Rectangle ring = comboRect;
                    ring.Inflate((int)(wave * 50f), (int)(wave * 50f));
                    spriteBatch.Draw(whitepixel, ring, new Color(1f, 1f, 1f - wave, (1f - wave) * 0.6f * pausepercent2));
                }
                spriteBatch.End();
            }
            if (anyCombine)
            {
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                Rectangle comboRect = WeaponInfoRect(3);
                // The vertical lines run 20 px outside the combo panel's sides; the inner x
                // values, 40 px inside those sides, are where horizontal segments start.
                int leftOuter = comboRect.Left - 20;
                int rightOuter = comboRect.Right + 20;
                int leftInner = comboRect.Left + 40;
                int rightInner = comboRect.Right - 40;
                // Colors and icons are collected as combining slots are met in screen order, so
                // after each combining panel one more parallel line continues down toward the
                // combo panel.
                List<Color> lineColors = new List<Color>();
                List<Rectangle> lineIcons = new List<Rectangle>();
                for (l = 0; l < 4; l++)
                {
                    // Positions 0 to 2 are mapped back to the slot shown there; position 3 is
                    // always the combo panel's own entry.
                    int slot = l;
                    if (slot < 3)
                    {
                        slot = (slot + 3 - rotation) % 3;
                    }
                    bool combines = WeaponBar.DoesWeaponCombine(slot);
                    Color color = WeaponBar.GetBarColor(player.weapon[slot]);
                    Color barColor = WeaponBar.GetBarColor2(player.weapon[slot]);
                    // Each line color swings between its weapon's two bar colors, one full cycle
                    // every 4π ticks of menuanim.
                    color = Color.Lerp(color, barColor, (float)Math.Sin((double)(pause.menuanim / 2f)) * 0.5f + 0.5f);
                    if (combines)
                    {
                        lineColors.Add(color);
                        lineIcons.Add(GetPowerupRect(player.weapon[slot], true));
                    }
                    // Until the first combining slot is met there is nothing to connect, so panels
                    // above it get no lines.
                    if (lineColors.Count() <= 0)
                    {
                        continue;
                    }
                    // At the combo panel each collected line turns inward as a horizontal segment
                    // from outer to inner x at the panel's vertical center, on both sides; the
                    // last argument n / 3 gives each line its own value.
                    if (slot == 3)
                    {
                        int y = WeaponInfoRect(l).Center.Y;
                        for (int n = 0; n < lineColors.Count(); n++)
                        {
                            DrawLineWeaponInfo(new Vector2(leftOuter, y), new Vector2(leftInner, y), lineColors[n], lineIcons[n], (float)n / 3f);
                            DrawLineWeaponInfo(new Vector2(rightOuter, y), new Vector2(rightInner, y), lineColors[n], lineIcons[n], (float)n / 3f);
                        }
                        continue;
                    }
                    // Between positions, every collected line runs down the outer x from this
                    // panel's center to the next one's; a slot that combines also gets a
                    // horizontal stub from inside its panel to the outer line, in its own color,
                    // the newest entry.
                    int top = WeaponInfoRect(l).Center.Y;
                    int bottom = WeaponInfoRect(l + 1).Center.Y;
                    for (int n = 0; n < lineColors.Count(); n++)
                    {
                        DrawLineWeaponInfo(new Vector2(leftOuter, top), new Vector2(leftOuter, bottom), lineColors[n], lineIcons[n], (float)n / 3f);
                        DrawLineWeaponInfo(new Vector2(rightOuter, top), new Vector2(rightOuter, bottom), lineColors[n], lineIcons[n], (float)n / 3f);
                    }
                    if (combines)
                    {
                        int last = lineColors.Count() - 1;
                        DrawLineWeaponInfo(new Vector2(leftInner, top), new Vector2(leftOuter, top), lineColors[last], lineIcons[last], (float)last / 3f);
                        DrawLineWeaponInfo(new Vector2(rightInner, top), new Vector2(rightOuter, top), lineColors[last], lineIcons[last], (float)last / 3f);
                    }
                }
                spriteBatch.End();
            }
            if (chaosCount == 3)
            {
                // The seed is the integer menuanim / 3 * 50, so the random pattern holds for three
                // ticks and then jumps, giving stuttering noise rather than a new pattern every
                // frame.
                Random random = new Random(pause.menuanim / 3 * 50);
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                circuitEffect2.Begin();
                circuitEffect2.CurrentTechnique.Passes[0].Begin();
                // Five random bands of ground texture run from x 0 to the combo panel's right
                // edge, 20 px shorter per layer; height, vertical position, left cut, texture
                // offset and alpha all come from the seeded generator.
                for (int layer = 0; layer < 5; layer++)
                {
                    Color layerColor = WeaponBar.GetBarColor2(player.weapon[random.Next(0, 3)]);
                    layerColor = Color.Lerp(layerColor, Color.Black, 0.6f);
                    int texture = random.Next(0, maxgroundtex);
                    Rectangle area = new Rectangle(0, 0, WeaponInfoRect(3).Right - layer * 20, screenheight);
                    area.Y = random.Next(-150, 500);
                    area.Height = random.Next(100, 300);
                    // A positive shift cuts the band from the left while its right edge stays
                    // fixed; zero or a negative value leaves it whole.
                    int shift = random.Next(-100, area.Width);
                    if (shift > 0)
                    {
                        area.X += shift;
                        area.Width -= shift;
                    }
                    // The source starts at the band's own coordinates plus up to 1023 px in each
                    // axis, so every band samples a different part of the texture.
                    Rectangle source = area;
                    source.X += random.Next(0, 1024);
                    source.Y += random.Next(0, 1024);
                    spriteBatch.Draw(groundtexture[texture], area, source, new Color(layerColor, (byte)random.Next(0, 256)));
                }
                circuitEffect2.CurrentTechnique.Passes[0].End();
                circuitEffect2.End();
                spriteBatch.End();
            }
            for (int index = 0; index < 4; index++)
            {
                // The combo panel (index 3) is never rotated; slots 0 to 2 take their rotated
                // position.
                Rectangle rect = ((index != 3) ? WeaponInfoRect((index + rotation) % 3) : WeaponInfoRect(index));
                if (chaosCount == 3)
                {
                    // Adding index * 80 to the seed gives each panel its own jitter of up to 2 px,
                    // which also changes only every three ticks.
                    Random shake = new Random(pause.menuanim / 3 * 50 + index * 80);
                    rect.X += shake.Next(-2, 3);
                    rect.Y += shake.Next(-2, 3);
                }
                // The panel whose index equals pause.menuy is shifted 20 px right.
                if (index == pause.menuy)
                {
                    rect.X += 20;
                }
                string keyText = "";
                int weapon = player.weapon[index];
                // Width of the ammo strip on the panel's right; ids 19 to 21 and 26 to 28, empty
                // slots and the combo panel get none, and their text is then centered without the
                // offset.
                int ammoWidth = 16;
                if (weapon >= 19 && weapon <= 21 || (weapon >= 26 && weapon <= 28) || weapon < 0 || index == 3)
                {
                    ammoWidth = 0;
                }
                bool dimmed = hasSpecialWeapon && weapon < 0 && index < 3;
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                Color black = Color.Black;
                // The background tints toward the bar color, pulsing between 0 and 10%, for the
                // cursor row while menux is -1 or for the current weapon when menux is above -1;
                // id 18 and dimmed slots stay black.
                if ((pause.menux == -1 && index == pause.menuy) || (pause.menux > -1 && index == player.currentweapon))
                {
                    if (player.weapon[index] != 18 && !dimmed)
                    {
                        black = Color.Lerp(black, WeaponBar.GetBarColor(player.weapon[index]), (float)Math.Sin((double)(pause.menuanim / 4f)) * 0.05f + 0.05f);
                    }
                }
                // In the all-19-to-21 style the background is fully transparent so the random
                // bands show through.
                if (chaosCount == 3)
                {
                    black.A = 0;
                }
                spriteBatch.Draw(whitepixel, rect, new Rectangle(0, 0, 1, 1), black);
                if (ammoWidth > 0)
                {
                    Rectangle ammoRect = RectRight(rect, ammoWidth);
                    spriteBatch.Draw(whitepixel, ammoRect, new Color(0f, 0f, 0f, 0.5f));
                    spriteBatch.Draw(whitepixel, new Rectangle(ammoRect.X - 2, ammoRect.Y, 2, ammoRect.Height), new Color(1f, 1f, 1f, 1f));
                    // Fill height is the strip height times ammo over maxammo, growing up from the
                    // panel's bottom: a 60 px strip at half ammo fills 30 px, then the fill is
                    // inset 1 px on every side.
                    int ammoHeight = (int)((float)ammoRect.Height * (float)player.ammo[index] / maxammo);
                    ammoRect.Y = rect.Bottom - ammoHeight;
                    ammoRect.Height = ammoHeight;
                    ammoRect.Inflate(-1, -1);
                    Color ammoColor = WeaponBar.GetBarColor(player.weapon[index]);
                    Color ammoColor2 = WeaponBar.GetBarColor2(player.weapon[index]);
                    ammoColor = Color.Lerp(ammoColor, ammoColor2, (float)Math.Sin((double)(pause.menuanim / 8f)) * 0.5f + 0.5f);
                    spriteBatch.Draw(whitepixel, ammoRect, ammoColor);
                }
                // Only the cursor row counts as selected, and only while menux is -1.
                bool selected = false;
                if (pause.menux == -1)
                {
                    selected = index == pause.menuy;
                }
                if (selected)
                {
                    Color borderColor = WeaponBar.GetBarColor(player.weapon[index]);
                    Color borderColor2 = WeaponBar.GetBarColor2(player.weapon[index]);
                    borderColor = Color.Lerp(borderColor, Color.Black, 0.5f);
                    borderColor2 = Color.Lerp(borderColor2, Color.White, 0.5f);
                    borderColor = Color.Lerp(borderColor, borderColor2, (float)Math.Sin((double)(pause.menuanim / 4f)) * 0.5f + 0.5f);
                    // Borders of thickness 5, 3 and 2 are drawn in that order, so the later,
                    // thinner ones lie over the first.
                    DrawBorder(spriteBatch, whitepixel, borderColor, 5, rect.Center.X, rect.Center.Y, rect.Width, rect.Height);
                    DrawBorder(spriteBatch, whitepixel, Color.Black, 3, rect.Center.X, rect.Center.Y, rect.Width, rect.Height);
                    DrawBorder(spriteBatch, whitepixel, Color.White, 2, rect.Center.X, rect.Center.Y, rect.Width, rect.Height);
                    if (chaosCount < 3)
                    {
                        // The Shoot key name goes above the selected panel except in the
                        // all-19-to-21 style.
                        keyText = input.GetKeyName("Shoot", true);
                    }
                }
                else if (chaosCount != 3)
                {
                    DrawBorder(spriteBatch, whitepixel, Color.White, 2, rect.Center.X, rect.Center.Y, rect.Width, rect.Height);
                    // While something combines, a second border around the combo panel expands up
                    // to 10 px and fades out, repeating every 32 ticks.
                    if (index == 3 && anyCombine)
                    {
                        Rectangle pulseRect = rect;
                        float pulse = pause.menuanim / 32f % 1f;
                        pulseRect.Inflate((int)(pulse * 10f), (int)(pulse * 10f));
                        DrawBorder(spriteBatch, whitepixel, new Color(1f, 1f, 1f, 1f - pulse), 2, pulseRect.Center.X, pulseRect.Center.Y, pulseRect.Width, pulseRect.Height);
                    }
                }
                spriteBatch.End();
                // The texture layer is drawn additively inside circuitEffect2's first pass; pass,
                // effect and batch are all ended before the text batch begins.
                spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                circuitEffect2.Begin();
                circuitEffect2.CurrentTechnique.Passes[0].Begin();
                // Alpha is menuanim * 2 truncated to a byte, so it ramps from 0 to 254 and wraps
                // every 128 ticks.
                byte alpha = (byte)(pause.menuanim * 2);
                // Branches are tried in order, so dimmed empty slots and every panel in the
                // all-19-to-21 or all-26-to-28 style fall to the last, generic branch. Plain empty
                // slots draw nothing here, except the combo panel when something combines.
                if (weapon < 0 && chaosCount != 3 && judgmentCount != 3 && !dimmed)
                {
                    if (index == 3 && anyCombine)
                    {
                        // One vertical stripe per combining weapon, since comboColors holds two
                        // entries per name; edges split the width evenly, so width 300 with two
                        // weapons gives edges 0, 150 and 300.
                        int stripes = comboColors.Count() / 2;
                        List<int> edges = new List<int>();
                        for (l = 0; l <= stripes; l++)
                        {
                            edges.Add((int)((float)rect.Width * (float)l / (float)stripes));
                        }
                        for (l = 0; l < stripes; l++)
                        {
                            Rectangle stripe = rect;
                            stripe.X = edges[l];
                            stripe.Width = edges[l + 1] - edges[l];
                            // Even indices hold each weapon's title color, kept at 20% strength
                            // here.
                            Color stripeColor = comboColors[l * 2];
                            stripeColor = Color.Lerp(stripeColor, Color.Black, 0.8f);
                            // The source keeps the stripe's panel-local x while the destination is
                            // moved onto the panel; the second draw samples 200 px further right
                            // and is flipped vertically.
                            Rectangle source = stripe;
                            stripe.X += rect.X;
                            spriteBatch.Draw(groundtexture[0], stripe, source, new Color(stripeColor, alpha), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                            source.X += 200;
                            spriteBatch.Draw(groundtexture[0], stripe, source, new Color(stripeColor, alpha), 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
                        }
                    }
                }
                else if (weapon == 22)
                {
                    Color regalColor = WeaponBar.GetBarColor(player.weapon[index]);
                    regalColor = Color.Lerp(regalColor, Color.Black, 0.8f);
                    // In the all-19-to-21 style the color is darkened again, leaving 4% of it.
                    if (chaosCount == 3)
                    {
                        regalColor = Color.Lerp(regalColor, Color.Black, 0.8f);
                    }
                    Rectangle source = rect;
                    spriteBatch.Draw(groundtexture[8], rect, source, new Color(regalColor, alpha), 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
                }
                else if (weapon < 10 && chaosCount != 3 && judgmentCount != 3 && !dimmed)
                {
                    // Standard weapons blend two layers of texture 0, one per bar color at 60%
                    // strength, the second sampled 200 px to the right.
                    Color groundColor = WeaponBar.GetBarColor(player.weapon[index]);
                    groundColor = Color.Lerp(groundColor, Color.Black, 0.4f);
                    Rectangle source = rect;
                    spriteBatch.Draw(groundtexture[0], rect, source, new Color(groundColor, alpha), 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
                    groundColor = WeaponBar.GetBarColor2(player.weapon[index]);
                    groundColor = Color.Lerp(groundColor, Color.Black, 0.4f);
                    source.X += 200;
                    spriteBatch.Draw(groundtexture[0], rect, source, new Color(groundColor, alpha), 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
                }
                else
                {
                    // Texture 5 by default; id 18 and dimmed slots use texture 3 with a hue taken
                    // from menuanim / 600 (value 0.3 when dimmed); ids 19 to 21 or their style
                    // pick two seeded random textures; ids 26 to 28 or their style use texture 6,
                    // overriding the random pick when both apply.
                    int texture = 5;
                    int texture2 = 5;
                    Color groundColor = WeaponBar.GetBarColor(player.weapon[index]);
                    if (weapon == 18 || dimmed)
                    {
                        texture = 3;
                        texture2 = 3;
                        groundColor = ((!dimmed) ? HSV(pause.menuanim / 600f, 0.8f, 1f, 1f) : HSV(pause.menuanim / 600f, 1f, 0.3f, 1f));
                    }
                    else
                    {
                        if (weapon >= 19 && weapon <= 21 || chaosCount == 3)
                        {
                            // Empty panels can reach this point only as the combo panel: white in
                            // the 19-to-21 style here, yellow in the 26-to-28 style below.
                            if (weapon < 0)
                            {
                                groundColor = Color.White;
                            }
                            else
                            {
                                groundColor = WeaponBar.GetBarColor2(player.weapon[index]);
                            }
                            // Seeded like the shake but keyed by weapon, so a weapon keeps its
                            // random textures for three ticks.
                            Random random = new Random(pause.menuanim / 3 * 50 + weapon * 80);
                            texture = random.Next(0, maxgroundtex);
                            texture2 = random.Next(0, maxgroundtex);
                        }
                        if ((weapon >= 26 && weapon <= 28) || judgmentCount == 3)
                        {
                            if (weapon < 0)
                            {
                                groundColor = Color.Yellow;
                            }
                            else
                            {
                                groundColor = WeaponBar.GetBarColor2(player.weapon[index]);
                            }
                            texture = 6;
                            texture2 = 6;
                        }
                        groundColor = Color.Lerp(groundColor, Color.Black, 0.6f);
                    }
                    Rectangle source = rect;
                    source.Y = -15;
                    spriteBatch.Draw(groundtexture[texture], rect, source, new Color(groundColor, alpha));
                    // For id 18 and dimmed slots the second layer is darkened a further 30% with
                    // channels rotated (red takes blue, blue takes green, green takes old red),
                    // and the third layer rotates them once more; they sample 200 and 400 px
                    // further right.
                    if (weapon == 18 || dimmed)
                    {
                        groundColor = Color.Lerp(groundColor, Color.Black, 0.3f);
                        byte r = groundColor.R;
                        groundColor.R = groundColor.B;
                        groundColor.B = groundColor.G;
                        groundColor.G = r;
                        source.X += 200;
                        spriteBatch.Draw(groundtexture[texture2], rect, source, new Color(groundColor, alpha));
                        r = groundColor.R;
                        groundColor.R = groundColor.B;
                        groundColor.B = groundColor.G;
                        groundColor.G = r;
                    }
                    else
                    {
                        // Other panels get one more layer in the second bar color at 20% strength,
                        // sampled 200 px to the right.
                        groundColor = WeaponBar.GetBarColor2(player.weapon[index]);
                        groundColor = Color.Lerp(groundColor, Color.Black, 0.8f);
                    }
                    source.X += 200;
                    spriteBatch.Draw(groundtexture[texture2], rect, source, new Color(groundColor, alpha));
                }
                circuitEffect2.CurrentTechnique.Passes[0].End();
                circuitEffect2.End();
                spriteBatch.End();
                // Text for ids 26 to 28, or for every panel in that style, is drawn additively so
                // the glow layers add up.
                if ((weapon < 26 || weapon > 28) && judgmentCount != 3)
                {
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                }
                else
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);
                }
                // Defaults kept when no branch below replaces them.
                string title = "---";
                string description = "No weapon.";
                Color textColor = Color.Gray;
                int iconWidth = 0;
                if (weapon >= 26 && weapon <= 28 || judgmentCount == 3)
                {
                    font.UseAltFont(3);
                    string[] words;
                    if (weapon < 0)
                    {
                        words = new string[2] { "SUPREME", "JUDGMENT" };
                    }
                    else
                    {
                        char[] separator = new char[1] { ' ' };
                        words = GetWeaponName(weapon).Split(separator);
                        // Names longer than two words are folded: a three-word name yields lines
                        // "A B", "C" and an empty third line.
                        if (words.Length > 2)
                        {
                            words[0] = words[0] + " " + words[1];
                            words[1] = words[2];
                            words[2] = "";
                        }
                    }
                    // Layers 0 and 1 draw each line twice, at sides -1 and +1; layer 2 draws it
                    // once without offset. phase = (menuanim / 60 + layer / 2) mod 1, so layers 0
                    // and 2 share a phase and layer 1 is half a cycle apart. Layer 0 echoes move
                    // vertically and layer 1 horizontally, up to 10 px; at menuanim 30 layer 0
                    // sits at ±5 px and layer 1 at 0.
                    for (int layer = 0; layer < 3; layer++)
                    {
                        for (int line = 0; line < words.Length; line++)
                        {
                            for (int side = -1; side <= 1; side++)
                            {
                                if (layer == 2 && side != 0)
                                {
                                    continue;
                                }
                                if (layer != 2 && side == 0)
                                {
                                    continue;
                                }
                                float phase = (pause.menuanim / 60f + (float)layer / 2f) % 1f;
                                Vector2 offset;
                                if (layer == 1)
                                {
                                    offset = new Vector2((float)side * 10f * phase, 0f);
                                }
                                else
                                {
                                    offset = new Vector2(0f, (float)side * 10f * phase);
                                }
                                if (layer == 2)
                                {
                                    offset = Vector2.Zero;
                                }
                                textColor = WeaponBar.GetBarColor2(weapon);
                                if (index == 3)
                                {
                                    textColor = Color.Yellow;
                                }
                                // Echoes fade from white toward the panel color and from alpha 128
                                // to 0 as phase grows, half that on the combo panel; the center
                                // layer is white with a copy drawn over it 1 px off in yellow
                                // (combo panel) or 2 px off in the second bar color.
                                if (layer != 2)
                                {
                                    textColor = Color.Lerp(textColor, Color.White, 1f - phase);
                                }
                                else
                                {
                                    textColor = Color.White;
                                }
                                if (layer != 2)
                                {
                                    textColor.A = (byte)(128f * (1f - phase));
                                    if (index == 3)
                                    {
                                        textColor.A /= 2;
                                    }
                                }
                                if (index == 3)
                                {
                                    font.DrawStringCenterOneFrame(words[line], new Vector2(rect.Center.X, rect.Y + line * 24) + offset, textColor, 27, 27);
                                    if (layer == 2)
                                    {
                                        font.DrawStringCenterOneFrame(words[line], new Vector2(rect.Center.X, rect.Y + line * 24) + Vector2.One * 1f, Color.Yellow, 27, 27);
                                    }
                                }
                                else
                                {
                                    font.DrawStringCenterOneFrame(words[line], new Vector2(rect.Center.X, rect.Y + 5 + line * 30) + offset, textColor, 35, 38);
                                    if (layer == 2)
                                    {
                                        font.DrawStringCenterOneFrame(words[line], new Vector2(rect.Center.X, rect.Y + 5 + line * 30) + Vector2.One * 2f, WeaponBar.GetBarColor2(weapon), 35, 38);
                                    }
                                }
                            }
                        }
                    }
                    font.UseAltFont(0);
                }
                else if (weapon >= 19 && weapon <= 21)
                {
                    font.UseAltFont(2);
                    string[] words = GetWeaponName(weapon).Split(new char[1] { ' ' });
                    // Per-weapon seed changing every three ticks; the three layers offset each
                    // word along a random angle scaled by 2.5, 1.5 and 0.5, with colors darkened
                    // 80%, 50% and not at all, so the name shivers.
                    Random random = new Random(pause.menuanim / 3 * 50 + weapon * 80);
                    for (int layer = 0; layer < 3; layer++)
                    {
                        for (int line = 0; line < words.Length; line++)
                        {
                            Vector2 offset = AngleToVector((float)random.NextDouble() * (float)Math.PI * 2f);
                            if (layer == 0)
                            {
                                offset *= 2.5f;
                            }
                            if (layer == 1)
                            {
                                offset *= 1.5f;
                            }
                            if (layer == 2)
                            {
                                offset *= 0.5f;
                            }
                            textColor = WeaponBar.GetBarColor2(weapon);
                            if (layer == 1)
                            {
                                textColor = Color.Lerp(textColor, Color.Black, 0.5f);
                            }
                            if (layer == 0)
                            {
                                textColor = Color.Lerp(textColor, Color.Black, 0.8f);
                            }
                            font.DrawStringCenterOneFrame(words[line], new Vector2(rect.Center.X - 7, rect.Y + 5 + line * 30) + offset, textColor, 38, 42);
                        }
                    }
                    font.UseAltFont(0);
                }
                else if (index == 3)
                {
                    // No caption when there is no combo name and fewer than two regal slots; the
                    // explanatory text is also hidden in the all-19-to-21 style.
                    if (player.comboweaponname == "" && regalCount < 2)
                    {
                        if (chaosCount < 3)
                        {
                            font.UseAltFont(1);
                            font.DrawStringCenterOneFrameShadow("no combination shot", new Vector2(rect.Center.X + iconWidth / 2, rect.Top + 6), Color.Gray, Color.Black, 20, 20, 2, 2);
                            font.DrawStringCenterOneFrameShadow("from these components", new Vector2(rect.Center.X + iconWidth / 2, rect.Top + 21), Color.Gray, Color.Black, 20, 20, 2, 2);
                            font.UseAltFont(0);
                        }
                    }
                    else
                    {
                        // The Super Shot key is labeled above the combo panel.
                        keyText = input.GetKeyName("Super Shot", true);
                        font.UseAltFont(1);
                        // Builds "|a| + |b" from the combining names, lowercased;
                        // EnableColorSwitch gets comboColors, which holds two colors per name in
                        // the same order.
                        string parts = "";
                        for (int n = 0; n < comboNames.Count; n++)
                        {
                            parts = parts + "|" + comboNames[n];
                            if (n < comboNames.Count - 1)
                            {
                                parts += "| + ";
                            }
                        }
                        parts = parts.ToLower();
                        font.EnableColorSwitch(comboColors);
                        // The size starts at 22 and drops one step at a time until the text fits
                        // the panel width less 2 px.
                        int partsSize = 22;
                        while (Font.GetStringWidth(parts, partsSize) > rect.Width - 2)
                        {
                            partsSize--;
                        }
                        font.DrawStringCenterOneFrame(parts, new Vector2(rect.Center.X + iconWidth / 2, rect.Top + 1), Color.White, partsSize, 22);
                        string comboName = player.comboweaponname;
                        // Two or more regal slots replace the combo name.
                        if (regalCount >= 2)
                        {
                            comboName = "Royal Legion";
                        }
                        List<Color> nameColors = new List<Color>();
                        if (regalCount > 1)
                        {
                            // One color per character, hues spread along the name and scrolling
                            // with time.
                            for (int n = 0; n < comboName.Length; n++)
                            {
                                nameColors.Add(HSV((float)n / (float)comboName.Length - pause.menuanim / 600f, 0.4f, 1f, 1f));
                            }
                        }
                        else
                        {
                            // Otherwise the name blends the title colors, the even entries of
                            // comboColors.
                            for (int n = 0; n < comboColors.Count(); n += 2)
                            {
                                nameColors.Add(comboColors[n]);
                            }
                            // The sweep period is name length times 5 clamped to 30..60 ticks, and
                            // only every third period animates; in the other two sweep stays 1.
                            // Length 10 gives 50: at menuanim 310 sweep is 6.2, cycle 6 is a
                            // multiple of 3, so sweep becomes 0.2; at menuanim 125 cycle 2 holds
                            // it at 1.
                            float sweep = pause.menuanim / MathHelper.Clamp((float)comboName.Length * 5f, 30f, 60f);
                            int cycle = (int)sweep;
                            if (cycle % 3 > 0)
                            {
                                sweep = 1f;
                            }
                            else
                            {
                                sweep -= cycle;
                            }
                            // The character at index sweep * length is brightened; at sweep 1 that
                            // index equals the length, so none is.
                            int highlight = (int)(sweep * (float)comboName.Length);
                            // 1 - sweep is eased by -0.5·cos(πx) + 0.5, which maps 0 to 0 and 1 to
                            // 1 smoothly (0.8 gives about 0.90), then scaled by the number of
                            // names.
                            sweep = 1f - sweep;
                            sweep = (float)(Math.Cos((double)(sweep * (float)Math.PI)) * -0.5 + 0.5);
                            sweep *= (float)comboNames.Count();
                            // comboColors is cleared and refilled with one color per character,
                            // then used as nameColors; the combo panel is drawn last, so no later
                            // panel reads the old pair list.
                            comboColors.Clear();
                            for (int n = 0; n < comboName.Length; n++)
                            {
                                // The position given to LerpLoop rises along the name toward the
                                // name count less one and is shifted by twice the eased sweep.
                                textColor = LerpLoop(nameColors, (float)n / (float)comboName.Length * ((float)comboNames.Count() - 1f) + sweep * 2f, 2f);
                                if (highlight == n)
                                {
                                    textColor = Color.Lerp(textColor, Color.White, 0.5f);
                                }
                                comboColors.Add(textColor);
                            }
                            nameColors = comboColors;
                        }
                        font.EnableColorSwitch(nameColors);
                        int nameSize = 30;
                        // Shrinks from 30 until the name fits the panel width less 2 px.
                        while (Font.GetStringWidth(comboName, nameSize) > rect.Width - 2)
                        {
                            nameSize--;
                        }
                        font.DrawStringCenterOneFrame(Font.AllColorSwitch(comboName), new Vector2(rect.Center.X + iconWidth / 2, rect.Top + 17), Color.White, nameSize, 30);
                        font.UseAltFont(0);
                    }
                }
                else if (weapon < 0)
                {
                    font.UseAltFont(1);
                    font.DrawStringCenterOneFrameShadow("empty", new Vector2(rect.Center.X + iconWidth / 2, rect.Top + 24), Color.DimGray, Color.Black, 32, 32, 2, 2);
                    font.UseAltFont(0);
                }
                else
                {
                    string subtitle = "";
                    switch (weapon)
                    {
                        case 22:
                            // Counts regal slots for the combo panel, which reads regalCount after
                            // slots 0 to 2 are drawn.
                            regalCount++;
                            {
                                // weaponmod modulo 5 picks one of five kinds, used for the enum
                                // name, the icon frame and the description.
                                title = ((ExchikkaliburWeapon.WType)(player.weaponmod[index % 3] % 5)).ToString().ToLower();
                                textColor = Color.White;
                                iconWidth = rect.Height;
                                // Frames lie in a 4-column grid of 128 px cells starting at y 577,
                                // cut 1 px in on each side; frame 7 is column 3, row 1, giving x
                                // 385 and y 705.
                                int frame = new int[5] { 7, 9, 6, 8, 4 }[player.weaponmod[index % 3] % 5];
                                Rectangle frameRect = new Rectangle(frame % 4 * 128 + 1, frame / 4 * 128 + 577, 126, 126);
                                // The black copy sits 2 px right and 2 px below the white one as a
                                // shadow.
                                spriteBatch.Draw(shotgraphics, new Rectangle(rect.X + 2, rect.Y, rect.Height, rect.Height), frameRect, Color.Black);
                                spriteBatch.Draw(shotgraphics, new Rectangle(rect.X, rect.Y - 2, rect.Height, rect.Height), frameRect, Color.White);
                                if (WeaponBar.DoesWeaponCombine(index))
                                {
                                    comboColors.Add(textColor);
                                    comboColors.Add(Color.White);
                                    comboNames.Add(title);
                                }
                                description = Help.GetExchikkaliburDesc(player.weaponmod[index % 3] % 5);
                                title = "- Regal " + title + " -";
                                break;
                            }
                        case -1:
                            break;
                        default:
                            {
                                if (weapon < 0)
                                {
                                    break;
                                }
                                iconWidth = rect.Height;
                                spriteBatch.Draw(itemgraphic, new Rectangle(rect.X, rect.Y, rect.Height, rect.Height), GetPowerupRect(weapon, true), Color.White);
                                title = GetWeaponName(weapon);
                                // Ids 10 and above get a solo-weapon subtitle.
                                if (weapon >= 10)
                                {
                                    subtitle = "(solo weapon)";
                                }
                                textColor = WeaponBar.GetBarColor(weapon);
                                if (weapon == 0)
                                {
                                    textColor = Color.White;
                                }
                                if (weapon == 5)
                                {
                                    textColor = Color.Yellow;
                                }
                                // The else pairs only with the id 7 test, so every color other
                                // than orange, the white and yellow set just above included, moves
                                // 20% toward white.
                                if (weapon == 7)
                                {
                                    textColor = Color.Orange;
                                }
                                else
                                {
                                    textColor = Color.Lerp(textColor, Color.White, 0.2f);
                                }
                                // Only combining slots feed the combo caption, in slot order.
                                if (WeaponBar.DoesWeaponCombine(index))
                                {
                                    comboColors.Add(textColor);
                                    comboColors.Add(Color.White);
                                    comboNames.Add(title);
                                }
                                title = "- " + title + " -";
                                // The description is looked up by weapon id in the menu help
                                // table.
                                description = Help.GetWeaponMenu(input, true)[weapon];
                                break;
                            }
                    }
                    font.UseAltFont(1);
                    // Titles shrink from 24 until they fit beside the icon with 5 px spare.
                    int titleSize = 24;
                    while (Font.GetStringWidth(title, titleSize) > rect.Width - iconWidth - 5)
                    {
                        titleSize--;
                    }
                    // Text is centered in the space right of the icon (center moved by half the
                    // icon width) and pulled left by the ammo strip width.
                    font.DrawStringCenterOneFrameShadow(title, new Vector2(rect.Center.X + iconWidth / 2 - ammoWidth, rect.Top), textColor, Color.Black, titleSize, 24, 2, 2);
                    font.DrawStringCenterOneFrameShadow(subtitle, new Vector2(rect.Center.X + iconWidth / 2 - ammoWidth, rect.Top + 15), textColor, Color.Black, 19, 19, 2, 2);
                    font.UseAltFont(0);
                    // The description is split to the width left by icon and ammo strip;
                    // lineOffset centers the lines on y + 35, so three lines sit at +20, +35 and
                    // +50. A subtitle moves them half a line down, and with a subtitle and three
                    // lines spacing tightens to 14 px plus 2.
                    List<string> lines = Font.SplitStringEven(description, rect.Width - iconWidth - ammoWidth, 20);
                    float lineOffset = (float)(lines.Count() - 1) / -2f;
                    if (subtitle != "")
                    {
                        lineOffset += 0.5f;
                    }
                    for (l = 0; l < lines.Count(); l++)
                    {
                        int extra = 0;
                        int lineHeight = 15;
                        if (subtitle != "" && lines.Count() == 3)
                        {
                            lineHeight = 14;
                            extra = 2;
                        }
                        font.DrawStringCenterOneFrameShadow(lines[l], new Vector2(rect.Center.X + iconWidth / 2 - ammoWidth, (float)rect.Y + 35f + ((float)l + lineOffset) * (float)lineHeight + (float)extra), Color.White, Color.Black, 20, 20, 2, 2);
                    }
                }
                // The additive text batch is swapped for an alpha-blended one so the key label and
                // veil blend normally.
                if ((weapon >= 26 && weapon <= 28) || judgmentCount == 3)
                {
                    spriteBatch.End();
                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                }
                // Key labels sit 23 px above the panel's top-left; ids 26 to 28 never show one,
                // and ids 19 to 21 show it uppercase in alternate font 2.
                if (keyText != "" && (weapon < 26 || weapon > 28))
                {
                    if (weapon >= 19 && weapon <= 21)
                    {
                        font.UseAltFont(2);
                        keyText = keyText.ToUpper();
                    }
                    font.DrawStringOneFrameShadow(keyText, new Vector2(rect.Left, (float)rect.Y - 23f), Color.White, Color.Black, 23, 23, 2, 2);
                    font.UseAltFont(0);
                }
                // In cursor mode every panel but the selected and combo panels gets a 70% black
                // veil, grown 2 px to cover the border.
                if (pause.menux == -1 && index != pause.menuy && index != 3)
                {
                    rect.Inflate(2, 2);
                    spriteBatch.Draw(whitepixel, rect, new Rectangle(0, 0, 1, 1), new Color(0f, 0f, 0f, 0.7f));
                }
                spriteBatch.End();
            }
        }
    }
}
