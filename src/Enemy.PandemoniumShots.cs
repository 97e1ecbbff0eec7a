/*
 * Fires enemy shots for a "Pandemonium" attack and looks up display data for random shots by table
 * row. The short PandemoniumShot overload fills in a non-important flag and a fresh id from
 * Main.NewShotID, then calls the full overload. The full overload adjusts power and position,
 * picks the real shot id through GetRandShotId, plays screen and sound effects for random-super or
 * version-3 enemies, and hands off to ShootShotID. GetRandShotInfo is separate: it only reads a
 * fixed table.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Enemy
        {
            /// <summary>
            /// Reads one cell of the table: num picks the row and the RandShotInfoType value, cast
            /// to int, picks one of the five columns. The table is built fresh on every call. Any
            /// num at or past the row count throws IndexOutOfRangeException.
            /// </summary>
            public string GetRandShotInfo(int num, RandShotInfoType r)
            {
                string[,] shots = new string[,]
                {
                    { "Homing Beam", "0-1", "", "S", "R" },
                    { "Dark Matter", "0-1", "4-1", "", "E" },
                    { "Flamethrower", "108", "", "S", "C" },
                    { "Aqua Jet", "4", "", "S", "C" },
                    { "Aqua Jet", "4", "", "S", "C" },
                    { "Twister", "6", "", "S", "E" },
                    { "Distortion Matrix", "6", "9", "S", "C" },
                    { "Magma Stone", "2", "8", "", "R" },
                    { "Ice Storm", "107", "4", "", "R" },
                    { "Nefarious Vegetable", "7-1", "", "", "R" },
                    { "Party Popper", "7", "", "", "E" },
                    { "Bouncy Ball-o-Fun", "8", "", "SP", "R" },
                    { "Shurikarrot", "2", "8", "", "R" },
                    { "Sparkshooter", "1", "", "S", "C" },
                    { "Phasing Shot", "4", "", "S", "R" },
                    { "Ocu-Ring", "1", "3", "SP", "C" },
                    { "Dragonsoul", "17", "", "", "R" },
                    { "Compressed H2O Sphere", "8", "107", "SP", "R" },
                    { "Wicked Serpent", "4-1", "", "S", "E" },
                    { "Killer Sprocket", "10-1", "3", "", "R" },
                    { "Ballistic Gear", "10-0", "", "", "R" },
                    { "Decoy Beam", "7", "", "S", "R" },
                    { "Bomb Toss", "2", "100", "", "R" },
                    { "Nova Link", "2-1", "5", "S", "C" },
                    { "Supernova", "15", "", "", "C" },
                    { "Snaking Shot", "4", "1", "", "R" },
                    { "Super Buster", "1", "", "S", "R" },
                    { "Giga Buster", "5", "", "", "R" },
                    { "Diffusion Sphere", "5", "8-1", "", "E" },
                    { "Cavitation Beam", "2", "1", "", "C" },
                    { "Smart Laser", "9", "0", "", "R" },
                    { "Nuclear Annihilator", "7", "2", "", "R" },
                    { "Astro Laser", "9", "", "", "R" },
                    { "Chroma Spark", "1", "3", "S", "R" },
                    { "Light of Ra", "0", "5", "", "E" },
                    { "Diffractor", "9", "", "", "R" },
                    { "Power Leak", "100", "", "", "C" },
                    { "Blaze Missile", "0", "", "", "R" },
                    { "{Underworld Fire", "19", "", "", "R" },
                    { "{Accursed Claw", "20", "", "", "C" },
                    { "{Profane Edict", "21", "", "", "R" },
                    { "Dispersal Halo", "3", "", "SP", "R" },
                    { "Regal Armaments", "22", "", "", "R" },
                    { "Flaming Fist of Fire", "108", "17-0", "SP", "E" },
                    { "Stone Cold Justice", "107", "17-1", "SP", "E" },
                    { "Scrap Metal", "12", "", "S", "R" },
                    { "Power Whip", "11", "", "S", "C" },
                    { "Napalm Wool", "108", "", "", "R" },
                    { "Comet Blaster", "2", "", "", "R" },
                    { "Poison Flame", "108", "", "S", "R" },
                    { "Chemical Reaction", "2-2", "", "", "R" },
                    { "Divine Spirit", "0", "5", "", "R" },
                    { "}Tree of Sephirot", "26", "", "", "R" },
                    { "}Divine Wind", "27", "", "", "C" },
                    { "}Grand Aegis", "28", "", "", "C" },
                    { "Remote Detonator", "7", "", "", "R" },
                };
                // A negative num gives "Unique" for column 0 and an empty string for the other
                // four columns, so callers can show a label without a real row.
                if (num < 0)
                {
                    return new string[] { "Unique", "", "", "", "" }[(int)r];
                }
                return shots[num, (int)r];
            }
            public void PandemoniumShot(int id, float power, Vector2 position, float angle, bool sound)
            {
                PandemoniumShot(id, power, position, angle, sound, false, Main.NewShotID());
            }
            /// <summary>
            /// Every path ends in ShootShotID with the id from GetRandShotId, not the id passed in.
            /// </summary>
            public void PandemoniumShot(int id, float power, Vector2 position, float angle, bool sound, bool important, int shotid)
            {
                // Version 3 enemies and bosses always force important to true, whatever the caller
                // passed.
                if (version == 3 || isBoss)
                {
                    important = true;
                }
                if (israndomsuper && weapondrop == 109)
                {
                    willdropweapon = true;
                }
                // Negative power is clamped to zero first, so GetPowerMod and GetRandShotId never
                // see a value below zero.
                if (power < 0f)
                {
                    power = 0f;
                }
                power = GetPowerMod(power);
                // The position is wrapped with Main.Loop before the terrain check, so the check
                // runs on the wrapped point.
                position = Main.Loop(position);
                // This uses the modified power, so the chosen shot can depend on GetPowerMod's
                // result.
                int randShotId = GetRandShotId(id, power);
                // If the spawn point passes the terrain check, it is pushed forward along the
                // firing angle in 3-unit steps, up to 12 steps (36 units). It stops at the first
                // point that fails the check. For example, if steps 1 to 3 still pass and step 4
                // fails, the shot moves 12 units. If every step passes, the position stays where
                // it was.
                if (Main.TerrainCheckCamera(position))
                {
                    Vector2 step = Main.AngleToVector(angle) * 3f;
                    for (int i = 1; i < 13; i++)
                    {
                        if (!Main.TerrainCheckCamera(position + step * i))
                        {
                            position += step * i;
                            break;
                        }
                    }
                }
                if (israndomsuper)
                {
                    if (sound)
                    {
                        // The ring loop starts at 1 and stops below rings, so rings = 3 gives two
                        // rings of 30 particles each.
                        int rings = 3;
                        Main.ShakeScreen(20, 5f);
                        Main.FreezeForFrames(3);
                        for (int ring = 1; ring < rings; ring++)
                        {
                            for (int j = 0; j < 30; j++)
                            {
                                // Speeds shrink by 1/ring: ring 1 moves at 9 and 7, ring 2 at 4.5
                                // and 3.5.
                                float scale = 1f / ring;
                                // j/15 makes the hue run twice the j/30 angle step, so the color
                                // cycle repeats around the circle.
                                Color c = Main.HSV(j / 15f, 0.7f, 1f, 1f);
                                Vector2 direction = Main.AngleToVector(MathHelper.TwoPi * j / 30f);
                                Main.ParticleSp m = new Main.ParticleSp(Main.ParticleSpType.Wind);
                                m.position = position;
                                m.position2 = position;
                                m.speed = direction * 9f * scale;
                                m.speed2 = direction * 7f * scale;
                                m.customlasercolor = true;
                                // The target color is the inverse of c on each channel, computed
                                // as 1 minus the channel fraction.
                                m.colortarget = new Color(1f - c.R / 255f, 1f - c.G / 255f, 1 - c.B / 255f);
                                m.wrap = false;
                                m.deletetime = Main.rand.Next(20, 25);
                                m.laserwidth *= 5f;
                                // 1f forces float division, so an integer such as 12 gives a
                                // per-frame delete step of 1/12.
                                m.deletespeed = 1f / Main.rand.Next(12, 15);
                            }
                        }
                        Sound.Play("konthetlaser", 1f, 1f, true, position);
                        Sound.Play("shine", 1f, 0.5f, true, position);
                    }
                }
                if (version == 3)
                {
                    if (sound)
                    {
                        // Effect strength follows power, truncated to int: power 2.6 freezes for 5
                        // frames and sets the explosion value to 13.
                        Main.FreezeForFrames((int)(power * 2));
                        Main.InvertExplosion(0.5f, (int)(power * 5f));
                        Main.ShakeScreen(10, 5f);
                        Sound.Play("konthetlaser", 1f, 0f, true, position);
                    }
                }
                ShootShotID(randShotId, power, position, angle, sound, important, shotid);
            }
            /// <summary>
            /// Supplies a fresh id from Main.NewShotID for callers that have no shot id of their
            /// own.
            /// </summary>
            public void ShootShotID(int id, float power, Vector2 position, float angle, bool sound, bool important)
            {
                ShootShotID(id, power, position, angle, sound, important, Main.NewShotID());
            }
        }
    }
}
