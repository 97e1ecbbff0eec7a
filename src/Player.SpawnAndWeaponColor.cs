/*
 * Positions the player at spawn and picks the player's three target colours. SetSpawnPosition puts
 * the player at a given point. CreatePlayerSpawnPoint searches downward from a start point for a
 * spot where the hitbox bottom touches terrain and its top is clear, then clears terrain around
 * that spot. Both methods also move any enemy the player is controlling, and place Vopila legs
 * separately. SetPlayerColor turns a weapon number and subtype, plus powerups, cheats and
 * animation counters, into color1target, color2target and color3target, and for some weapons it
 * also rewrites shared EX colour and aura entries that later lookups read.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Graphics.Color;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Player
        {
            /// <summary>
            /// Places the player at the given point with no terrain search; a controlled enemy is
            /// then moved relative to the new centre.
            /// </summary>
            public void SetSpawnPosition(Vector2 position)
            {
                this.position = position;
                if (enemycontrolling != null)
                {
                    // Controlled enemies sit 40 units above the player's centre by default.
                    enemycontrolling.position = positioncenter() + new Vector2(0, -40);
                    if (enemycontrolling is Virs || enemycontrolling is Dengrahx)
                    {
                        // Virs and Dengrahx go a further 140 up, 180 above the centre in total.
                        enemycontrolling.position.Y -= 140;
                    }
                    // Vopila's legs are set 30 to each side and 40 below the player's centre,
                    // apart from the body offset above.
                    if (enemycontrolling is Vopila)
                    {
                        (enemycontrolling as Vopila).leg[0] = positioncenter() + new Vector2(-30, 40);
                        (enemycontrolling as Vopila).leg[1] = positioncenter() + new Vector2(30, 40);
                    }
                }
            }

            /// <summary>
            /// Descends one unit per pass from a start point until the hitbox stands on terrain,
            /// applies a fallback height, moves the controlled enemy, and clears terrain around the
            /// result.
            /// </summary>
            public void CreatePlayerSpawnPoint()
            {
                // Counts the columns whose hitbox bottom edge touches terrain, scanned before any
                // top-edge hit; it is reset on each pass.
                int badcollision = 0;

                // Vertical offset added to the start point, growing one unit per pass and capped
                // at 2000 passes.
                int depth = 0;

                bool floorcollision = false;

                bool itisreal = true;

                // The default start is horizontally centred and a quarter of the way down the
                // screen; cameray is added inside the loop.
                Vector2 spawnpointatlevelstart = new Vector2(Main.screenwidth / 2, Main.screenheight / 4);

                if (marathonmode)
                {
                    // In marathon mode the search starts 100 below the player's current position
                    // instead.
                    spawnpointatlevelstart = position + new Vector2(0, 100);
                }

                // Example: if the bottom edge touches ground in 11 columns and the top edge
                // touches it in none, the loop ends at that depth; any top-edge hit rejects the
                // spot and the search goes one unit deeper.
                while (itisreal && depth < 2000)
                {
                    position = new Vector2(spawnpointatlevelstart.X, spawnpointatlevelstart.Y + depth + cameray);

                    badcollision = 0;

                    floorcollision = false;

                    // Columns are scanned left to right; once a top-edge hit is found the
                    // remaining columns are skipped, so badcollision only counts columns before
                    // it.
                    for (int i = floorhitbox.Left; i < floorhitbox.Right; i++)
                    {
                        if (!floorcollision)
                        {
                            // Terrain at the top edge means the hitbox overlaps terrain, and that
                            // alone keeps the search going whatever badcollision is.
                            if (TerrainCheckCamera(position + new Vector2(i, floorhitbox.Top)))
                            {
                                floorcollision = true;
                            }
                            else if (TerrainCheckCamera(position + new Vector2(i, floorhitbox.Bottom)))
                            {
                                badcollision++;
                            }
                        }
                    }

                    depth++;

                    // Stops once position.Y passes screenheight, or on at least 11 bottom-edge
                    // hits with no top-edge hit.
                    if (position.Y > screenheight || (badcollision > 10 && !floorcollision))
                    {
                        itisreal = false;
                    }
                }

                // If the search ended below the visible area, the player is put at mid-screen
                // height at the X already chosen.
                if (position.Y > Main.screenheight + Main.cameray)
                {
                    position.Y = Main.screenheight / 2 + Main.cameray;
                }

                if (enemycontrolling != null)
                {
                    // Here the enemy goes to the player's centre itself, without the offsets
                    // SetSpawnPosition uses.
                    enemycontrolling.position = positioncenter();
                    if (enemycontrolling is Vopila)
                    {
                        Vopila vopila = (enemycontrolling as Vopila);
                        // Both legs collapse onto the body, not the spread SetSpawnPosition gives.
                        vopila.leg[0] = vopila.position;
                        vopila.leg[1] = vopila.position;
                    }
                }
                // positionsquare is set to match the final position.
                positionsquare = position;
                // The first call spans offsets -50 to 50 horizontally and -100 to 0 vertically,
                // around and above the spawn. The second spans 0 to 20 below it, with its extra
                // flag set.
                Main.DestroyTerrainBox(position, -50, -100, 50, 0);
                Main.DestroyTerrainBox(position, -50, 0, 50, 20, true);
            }

            /// <summary>
            /// Sets the three target colours from the weapon number and subtype; several branches
            /// also write weaponcolorsEX and the aura arrays, and those writes last beyond the
            /// call.
            /// </summary>
            public void SetPlayerColor(int weaponnum, int weaponsubtype)
            {
                // The whole body is skipped when the Rainbow cheat is on, the game is outside the
                // main menu, the player is not a Savant, and the current weapon is outside 19–21
                // and 26–28. After the increment below, those two ranges become 20–22 and 27–29,
                // the evil and holy branches, so those weapons keep their colours under Rainbow.
                if (!(Cheats.Active(Cheat.Rainbow) && !(weapon[currentweapon] >= 19 && weapon[currentweapon] <= 21) && !(weapon[currentweapon] >= 26 && weapon[currentweapon] <= 28) && gamemode != GameMode.MainMenu && !(this is Savant)))
                {
                    // The increment frees index 0 for the Omega/Buster colours; for example,
                    // weapon 10 becomes 11 and reads weaponcolorsEX[0].
                    weaponnum++;
                    if (Powerup((int)Items.Powerups.OmegaWeapon))
                    {
                        weaponnum = 0;
                    }
                    // The rings override is applied after the infinite-ammo reset, so 27 wins when
                    // both are active. A Freeze or Flame Talisman still takes priority, because it is
                    // tested next.
                    if (allaekrosrings)
                    {
                        weaponnum = 27;
                    }
                    if (Powerup((int)Items.Powerups.FreezeTalisman) || Powerup((int)Items.Powerups.FlameTalisman))
                    {
                        bool both = Powerup((int)Items.Powerups.FreezeTalisman) && Powerup((int)Items.Powerups.FlameTalisman);
                        bool gem = Powerup((int)Items.Powerups.FlameTalisman);
                        // Each percent is a sine mapped into 0..1; the frequencies 20, 24 and 17
                        // keep the three colours out of step.
                        float percent = (float)Math.Sin(astralanimation * MathHelper.Pi * 20) * 0.5f + 0.5f;

                        if (gem && !both)
                        {
                            // Flame alone: red stays full while green and blue run from 0.5 to 1,
                            // going from pink toward white.
                            color1target = new Color(1f, percent * 0.5f + 0.5f, percent * 0.5f + 0.5f);
                        }
                        else
                        {
                            // Freeze, or both talismans: blue stays full, red runs from 0.5 to 1
                            // and green from 0.7 to 1.
                            color1target = new Color(percent * 0.5f + 0.5f, percent * 0.3f + 0.7f, 1f);
                        }

                        percent = (float)Math.Sin(astralanimation * MathHelper.Pi * 24) * 0.5f + 0.5f;

                        // When both powerups are held, the second and third colours use the Flame
                        // palette, while the first colour uses the Freeze palette. Only the Flame alone
                        // gives the Flame palette on all three.
                        if (gem || both)
                        {
                            // Green is twice blue, so a percent of 0.25 gives (1, 0.5, 0.25).
                            color2target = new Color(1f, percent * 2f, percent);
                        }
                        else
                        {
                            color2target = new Color(percent * 0.5f + 0.5f, 1f, 1f);
                        }

                        percent = (float)Math.Sin(astralanimation * MathHelper.Pi * 17) * 0.5f + 0.5f;

                        if (both || gem)
                        {
                            // Green runs from 0.2 to 1 and blue from 0 to 1.
                            color3target = new Color(1f, percent * 0.8f + 0.2f, percent);
                        }
                        else
                        {
                            // Freeze alone: green and blue are full and red runs from 0.5 to 1.
                            color3target = new Color(percent * 0.5f + 0.5f, 1f, 1f);
                        }
                    }
                    else
                    {
                        // Numbers 0 to 10 index the base arrays directly; larger numbers use the
                        // EX arrays at weaponnum - 11.
                        if (weaponnum <= 10)
                        {
                            color1target = weaponcolors[weaponnum];
                            color2target = weaponcolors2[weaponnum];
                            color3target = weaponcolors3[weaponnum];
                            // Index 0 is reached when OmegaWeapon reset the number or the
                            // parameter was -1; the animation also needs OmegaWeapon or the Buster
                            // cheat, and must be outside the main menu.
                            if (weaponnum == 0 && (Powerup((int)Items.Powerups.OmegaWeapon) || Cheats.Active(Cheat.Buster)) && gamemode != GameMode.MainMenu)
                            {
                                // percent cycles through 0..1 every 40 frames and percent2 through
                                // -1..1 every 13 frames, so the white-blend amounts run from -0.5
                                // to 0.5.
                                float percent = (float)Math.Sin((int)(totalframes % 40) / 40f * MathHelper.Pi * 2) * 0.5f + 0.5f;
                                float percent2 = (float)Math.Sin((int)(totalframes % 13) / 13f * MathHelper.Pi * 2) * 1f;

                                // color2 swings between pink-magenta and pure red on the 40-frame
                                // cycle.
                                color2target = Color.Lerp(new Color(255, 100, 255), new Color(255, 0, 0), percent);

                                color2target = Color.Lerp(color2target, Color.White, percent2 / 2f);
                                color1target = Color.Lerp(color1target, Color.White, percent2 / 2f);
                                color3target = Color.Lerp(new Color(230, 100, 100), Color.White, percent2 / 2f);
                            }
                        }
                        else
                        {
                            // Number 17 has no branch of its own below. On frames where
                            // totalframes % 600 is a multiple of 3 it re-randomises
                            // weaponcolorsEX[6] (17 - 11), which the final else then reads, so the
                            // colour flickers.
                            if (weaponnum == 17)
                            {
                                if ((int)(totalframes % 600) % 3 == 0)
                                {
                                    // A brightness of 0.7 to 1 scales red and green equally, while
                                    // blue is random up to that brightness, which keeps a
                                    // yellow-to-white tint.
                                    float percent = (float)rand.NextDouble() * 0.3f + 0.7f;
                                    weaponcolorsEX[6] = new Color(1 * percent, 1 * percent, (float)rand.NextDouble() * percent);
                                }
                            }
                            if (weaponnum == 16)
                            {
                                // The hue follows frame / 10, and blue is forced to 255 on both
                                // colours after the conversion.
                                color2target = Main.HSV(frame / 10, 0.7f, 1f, 1);
                                color2target.B = 255;
                                color1target = Main.HSV(frame / 10, 0.5f, 0.7f, 1);
                                color1target.B = 255;
                                // color1 and color3 whiten in opposite phase: one uses sin * -0.5
                                // + 0.5 and the other sin * 0.5 + 0.5.
                                color1target = Color.Lerp(color1target, Color.White, (float)Math.Sin(frame * 2) * -0.5f + 0.5f);
                                color3target = Color.Lerp(Color.Gray, Color.White, (float)Math.Sin(frame * 2) * 0.5f + 0.5f);
                            }
                            else if (weaponnum == 18)
                            {
                                // The integer arithmetic gives a 100-frame period in whole-degree
                                // steps; for example, frame 25 gives 9000 / 100 = 90 degrees and a
                                // percent of 1.
                                float percent = (float)Math.Sin(MathHelper.ToRadians((int)(totalframes % 600) * 360 / 100));
                                // rng lies in -0.3..0.3 and adds a shimmer to color2 on each call.
                                float rng = (float)(rand.NextDouble() * 2 - 1) * 0.3f;
                                // Subtype 0 keeps the stored EX colours at index 7 with an orange
                                // flame; other subtypes use white, gray and a cyan-blue flame.
                                if (weaponsubtype == 0)
                                {
                                    color2target = Color.Lerp(new Color(1f, 0.4f + percent * 0.3f, 0f), Color.White, rng);
                                    color1target = weaponcolorsEX[weaponnum - 11];
                                    color3target = weaponcolors3EX[weaponnum - 11];
                                }
                                else
                                {
                                    color2target = Color.Lerp(new Color(0f, 0.7f + percent * 0.3f, 1), Color.White, rng);
                                    color1target = Color.White;
                                    color3target = Color.Gray;
                                }
                            }
                            else if (weaponnum == 11 && weaponsubtype == 1)
                            {
                                // The subtypes of 11, 12 and 25 listed here get fixed colours;
                                // subtypes not listed fall through to the final else and its EX
                                // entries.
                                color1target = new Color(134, 134, 45);
                                color2target = new Color(187, 142, 112);
                                color3target = new Color(80, 80, 80);
                            }
                            else if (weaponnum == 11 && weaponsubtype == 2)
                            {
                                color1target = new Color(50, 50, 50);
                                color2target = Color.White;
                                color3target = Color.White;
                            }
                            else if (weaponnum == 12 && weaponsubtype == 1)
                            {
                                color1target = new Color(0, 128, 255);
                                color2target = new Color(128, 128, 40);
                                color3target = new Color(255, 255, 255);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 7)
                            {
                                color1target = new Color(100, 100, 100);
                                color2target = new Color(50, 50, 255);
                                color3target = new Color(255, 50, 50);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 2)
                            {
                                color1target = new Color(255, 50, 50);
                                color2target = new Color(203, 67, 236);
                                color3target = new Color(227, 227, 227);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 6)
                            {
                                color1target = new Color(255, 190, 50);
                                color3target = new Color(227, 227, 227);
                                // Green oscillates between 0.2 and 1, and dividing by 15 gives one
                                // full turn every 15 frames.
                                color2target = new Color(0.2f, 0.6f + ((float)Math.Sin(((int)(totalframes % 600) * MathHelper.Pi * 2) / 15)) * 0.4f, 1);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 3)
                            {
                                color1target = new Color(50, 180, 235);
                                color2target = new Color(50, 180, 235);
                                color3target = new Color(200, 200, 200);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 4)
                            {
                                color1target = new Color(255, 128, 0);
                                color2target = new Color(255, 128, 0);
                                color3target = new Color(200, 200, 200);
                            }
                            else if (weaponnum == 12 && weaponsubtype == 5)
                            {
                                color1target = new Color(255, 120, 0);
                                color2target = new Color(100, 0, 255);
                                color3target = new Color(255, 50, 255);
                            }
                            else if (weaponnum == 25 && weaponsubtype == 0)
                            {
                                color1target = new Color(196, 255, 168);
                                color2target = new Color(255, 255, 255);
                                color3target = new Color(161, 232, 248);
                            }
                            else if (weaponnum == 25 && weaponsubtype == 1)
                            {
                                color1target = new Color(189, 155, 106);
                                color2target = new Color(59, 173, 128);
                                color3target = new Color(134, 135, 140);
                            }
                            else if (weaponnum == 19)
                            {
                                // An astralcolorpercent above 1 pins color1 to the stored EX[8];
                                // at 0 it is pure hue cycling, and values between give a blend.
                                if (astralcolorpercent > 1)
                                {
                                    color1target = weaponcolorsEX[8];
                                }
                                else
                                {
                                    color1target = Color.Lerp(HSV(astralanimation * 23, 0.4f, 1, 1), weaponcolorsEX[8], astralcolorpercent);
                                }
                                color2target = Color.Lerp(color1target, Color.White, 0.5f);
                                color3target = Color.Lerp(color1target, Color.White, 0.5f);
                                // The aura hue cycles at half the rate of color1's hue, and both
                                // aura arrays get the same value.
                                auracolorsEX[8] = HSV(astralanimation * 23 / 2f, 0.5f, 1, 1);
                                auracolors2EX[8] = auracolorsEX[8];
                            }
                            else if (weaponnum >= 20 && weaponnum <= 22)
                            {
                                color1target = new Color((float)Math.Sin(astralanimation * MathHelper.Pi * 20) * 0.3f + 0.7f, 0f, 0.5f);
                                color2target = new Color((float)Math.Sin(astralanimation * MathHelper.Pi * 27) * -0.3f + 0.7f, 0f, 0f);
                                color3target = new Color((float)Math.Cos(astralanimation * MathHelper.Pi * 29) * 0.3f + 0.7f, 0f, 0f);
                                // weapon[currentweapon] - 10 equals weaponnum - 11 when weaponnum
                                // came from weapon[currentweapon] plus one, which is the same
                                // index the EX arrays use.
                                int num = GetNumEvilWeapons();
                                // With all three evil weapons the aura becomes black and red and
                                // color3 pure red; with fewer, both aura entries are red.
                                if (num == 3)
                                {
                                    auracolorsEX[weapon[currentweapon] - 10] = Color.Black;
                                    auracolors2EX[weapon[currentweapon] - 10] = Color.Red;
                                    color3target = new Color(255, 0, 0);
                                }
                                else if (num >= 2)
                                {
                                    auracolorsEX[weapon[currentweapon] - 10] = Color.Red;
                                    auracolors2EX[weapon[currentweapon] - 10] = Color.Red;
                                }
                                else
                                {
                                    auracolorsEX[weapon[currentweapon] - 10] = Color.Red;
                                    auracolors2EX[weapon[currentweapon] - 10] = Color.Red;
                                }
                            }
                            else if (weaponnum >= 27 && weaponnum <= 29)
                            {
                                Color color;

                                // All three holy weapons, or the rings flag that already forced 27
                                // above, replace the per-weapon colour with a gold.
                                if (GetNumHolyWeapons() == 3 || allaekrosrings)
                                {
                                    color = new Color(0.9f, 0.9f, 0.3f);
                                }
                                else if (weaponnum == 27)
                                {
                                    color = new Color(0.8f, 0.3f, 1f);
                                }
                                else if (weaponnum == 28)
                                {
                                    color = new Color(0.5f, 1f, 0.3f);
                                }
                                else
                                {
                                    color = new Color(0.3f, 0.3f, 1f);
                                }

                                // Each blend amount runs from 0 to 0.6 toward white, with
                                // frequencies 20, 29 and 27.
                                color1target = Color.Lerp(color, Color.White, (float)Math.Sin(astralanimation * MathHelper.Pi * 20) * 0.3f + 0.3f);
                                color2target = Color.Lerp(color, Color.White, (float)Math.Sin(astralanimation * MathHelper.Pi * 29) * 0.3f + 0.3f);
                                color3target = Color.Lerp(color, Color.White, (float)Math.Sin(astralanimation * MathHelper.Pi * 27) * 0.3f + 0.3f);
                            }
                            else if (weaponnum == 23 && weaponsubtype >= 5)
                            {
                                // Subtypes 5 and up of weapon 23 use black and red; lower subtypes
                                // fall through to EX entry 12.
                                color1target = Color.Black;
                                color2target = Color.Red;
                                color3target = Color.Red;
                            }
                            else
                            {
                                // By default the EX arrays are read at weaponnum - 11; for
                                // example, 14 reads index 3.
                                color1target = weaponcolorsEX[weaponnum - 11];
                                color2target = weaponcolors2EX[weaponnum - 11];
                                color3target = weaponcolors3EX[weaponnum - 11];
                            }
                        }
                    }
                }
            }
        }
    }
}
