/*
 * Fires one enemy attack pattern chosen by an integer id, scaled by a power value and aimed along
 * an angle from a given position. Most ids spawn their projectiles, particles and sounds at once
 * inside one switch. Other ids only compute a count of follow-up shots in newnumshots, and a few
 * also set the enemy's weapon-drop fields. Every call, whatever the id, then appends one entry to
 * eight parallel lists (offset, angle, power, sound flag, id, a fresh shot id, a zero delay and
 * the count), so the lists are allocated together and grow in step. Many spreads share one fan
 * layout: an odd count has a centre shot, and each ring adds a mirrored pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {
        public partial class Enemy
        {
            /// <summary>
            /// id selects the pattern and power scales counts, speeds and sizes. important usually
            /// narrows a spread or raises a count. Some patterns hand shotid to the projectiles
            /// they spawn, but the recorded entry gets its own NewShotID value instead.
            /// </summary>
            public void ShootShotID(
    int id, float power, Vector2 position, float angle, bool sound = true, bool important = false, int shotid = 0
    )
            {
                // Allocates all eight parallel lists on first use, and again for id 24, which
                // drops every earlier entry so only the entry added at the end of this call
                // remains.
                if (randomshotposition == null || id == 24)
                {
                    numrandomshots = new List<int>();
                    randomshotdelay = new List<int>();
                    randomshotposition = new List<Vector2>();
                    randomshotangle = new List<float>();
                    randomshotpower = new List<float>();
                    randomshotid = new List<int>();
                    randomshotshotid = new List<int>();
                    randomshotsound = new List<bool>();
                }
                // Stays 0 for patterns that spawn everything now; the cases that set it store it
                // as the count of the entry appended after the switch.
                int newnumshots = 0;
                switch (id)
                {
                    case 0:
                        {
                            if (sound)
                            {
                                Sound.Play("shot2", 1f, -0.5f, true, position);
                                Sound.Play("shot2", 1f, 0.5f, true, position);
                            }
                            // Fan of power+1 homing shots. With an even count the pairs sit at
                            // ±(i+0.5) steps; with an odd count i = 0 is the lone centre shot.
                            // Power 1 (2 shots) gives a pair at ±0.6 rad; power 2 (3 shots) gives
                            // the centre plus ±0.8 rad.
                            int numshots = (int)power + 1;
                            // Speed of the innermost ring, capped at 4 from power 6. It is
                            // multiplied by 0.8 after each ring, so outer shots are slower: power
                            // 2 gives 2, then 1.6.
                            float distance = (float)Math.Min(power / 2f + 1f, 4f);
                            for (int i = 0; i < Math.Ceiling(numshots / 2d); i++)
                            {
                                if (numshots % 2 == 0)
                                {
                                    // passthroughwalls follows the important flag for every shot
                                    // of this fan.
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle + (i + 0.5f) * 1.2f / (numshots / 2f)) * distance, this)
                                    {
                                        passthroughwalls = important
                                    };
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle - (i + 0.5f) * 1.2f / (numshots / 2f)) * distance, this)
                                    {
                                        passthroughwalls = important
                                    };
                                }
                                else
                                {
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle + i * 1.2f / (numshots / 2f)) * distance, this)
                                    {
                                        passthroughwalls = important
                                    };
                                    // Skips the mirror at i = 0 so the centre shot is not spawned
                                    // twice; the other fans use the same guard.
                                    if (i != 0)
                                    {
                                        new ExchikkeHomingShot(0, position, AngleToVector(angle - i * 1.2f / (numshots / 2f)) * distance, this)
                                        {
                                            passthroughwalls = important
                                        };
                                    }
                                }
                                distance *= 0.8f;
                            }
                        }
                        break;
                    case 1:
                        {
                            int numshots = (int)power + 1;
                            if (sound)
                            {
                                // One pulse and blast pair per shot, each pair 5 frames after the
                                // one before.
                                for (int i = 0; i < numshots; i++)
                                {
                                    Sound.PlayDelayed("pulse", 0.5f, 0f, true, position, false, true, i * 5);
                                    Sound.PlayDelayed("demonblast", 1f, 1f, true, position, false, true, i * 5);
                                }
                            }
                            for (int i = 0; i < Math.Ceiling(numshots / 2d); i++)
                            {
                                if (numshots % 2 == 0)
                                {
                                    // Same fan as id 0 but 2.7 rad wide, with unit-length velocity
                                    // and no ring slowdown; every shot carries the caller's
                                    // shotid.
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle + (i + 0.5f) * 2.7f / (numshots / 2f)), this, true) { shotid = shotid };
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle - (i + 0.5f) * 2.7f / (numshots / 2f)), this, true) { shotid = shotid };
                                }
                                else
                                {
                                    new ExchikkeHomingShot(0, position, AngleToVector(angle + i * 2.7f / (numshots / 2f)), this, true) { shotid = shotid };
                                    if (i != 0)
                                    {
                                        new ExchikkeHomingShot(0, position, AngleToVector(angle - i * 2.7f / (numshots / 2f)), this, true) { shotid = shotid };
                                    }
                                }
                            }
                        }
                        break;
                    // Deferred count: power 1 gives 17 follow-up shots, power 0 gives 10.
                    case 2: newnumshots = (int)(7f * power) + 10; break;
                    case 3:
                        // The count comes from the enemy's brickheight field; ids 4, 8 and 24 do
                        // the same.
                        newnumshots = brickheight;
                        break;
                    case 4:
                        newnumshots = brickheight;
                        break;
                    case 5:
                        {
                            int numshots = 1;
                            // Tornado firing interval shrinks with power and is floored at 15:
                            // power 2 gives 30, and power 5 or more gives 15.
                            int shotdelay = (int)(40f - power * 5f);
                            if (shotdelay < 15)
                            {
                                shotdelay = 15;
                            }
                            // numshots is 1, so this runs once at speed 7.
                            for (int i = 0; i < numshots; i++)
                            {
                                new ExchikkeTornado(1, position, AngleToVector(angle) * (7 - i * 2), this, false) { shotfreq = shotdelay };
                            }
                        }
                        break;
                    case 6:
                        // A faster tornado, at speed 4 + 2·power, with the last constructor flag
                        // set.
                        new ExchikkeTornado(1, position, AngleToVector(angle) * (4f + power * 2f), this, true);
                        break;
                    case 7:
                        {
                            if (sound)
                            {
                                Sound.Play("shot2", 1f, -1f, true, position);
                            }
                            int numboulders = (int)power + 1;
                            for (int i = 0; i < numboulders; i++)
                            {
                                // Each boulder gets a random speed from 2 to 5 along the aim, a
                                // half-unit nudge in a random direction, and a fixed -3 on Y,
                                // which is upward in screen coordinates.
                                float speed = (float)(rand.NextDouble()) * 3f + 2f;
                                new ExchikkeBoulder(position, AngleToVector(angle) * speed + AngleToVector(RandAngle()) / 2f + new Vector2(0f, -3f), this)
                                {
                                    shotid = shotid
                                };
                            }
                        }
                        break;
                    case 8:
                        newnumshots = brickheight;
                        break;
                    case 9:
                        {
                            if (sound)
                            {
                                Sound.Play("shot3", 1f, 0f, true, position);
                                Sound.Play("lasernew1", 1f, 0f, true, position);
                            }
                            // One aimed carrot at speed 4 plus power clamped to 0..4, then extras
                            // turned by RandUnit() with random speeds.
                            new WaihntCarrot(0, position, AngleToVector(angle) * (4f + MathHelper.Clamp(power, 0f, 4f)), this) { shotid = shotid };
                            // The float bound makes the extra count the ceiling of power, so power
                            // 1.5 adds 2 carrots and power 0 adds none.
                            for (int i = 0; i < power; i++)
                            {
                                new WaihntCarrot(0, position, AngleToVector(angle + RandUnit()) * (3f * (float)(rand.NextDouble()) + MathHelper.Clamp(power, 0f, 4f)), this) { shotid = shotid };
                            }
                        }
                        break;
                    case 10:
                        {
                            // Only the aimed missile receives the sound flag; the power-based
                            // extras are always silent.
                            new WaihntMissile(position, AngleToVector(angle) * 4f, this, sound) { shotid = shotid };
                            for (int i = 0; i < power; i++)
                            {
                                new WaihntMissile(position, AngleToVector(angle + RandUnit()) * (2f + 2f * (float)(rand.NextDouble())), this, false) { shotid = shotid };
                            }
                        }
                        break;
                    case 11:
                        {
                            if (sound)
                            {
                                Sound.Play("shot3", 0.8f, 0.5f, true, position);
                            }
                            new WaihntBounce(0, position, AngleToVector(angle) * 4f, this) { shotid = shotid };
                            // important doubles the number of extras and narrows their random turn
                            // to 0.3 of RandUnit().
                            for (int i = 0; i < power * (important ? 2 : 1); i++)
                            {
                                new WaihntBounce(0, position, AngleToVector(angle + RandUnit() * (important ? 0.3f : 1f)) * (3f * (float)(rand.NextDouble())), this) { shotid = shotid };
                            }
                        }
                        break;
                    case 12:
                        {
                            if (sound)
                            {
                                Sound.Play("shing", 0.8f, 1f, true, position);
                            }

                            // Per-shot turn of 0.3 to 0.6 rad with a random sign, so the volley
                            // sweeps to one side of the aim; important halves it.
                            float number = (float)(rand.NextDouble() + 1d) * 0.3f;
                            if (rand.Next(0, 2) == 0)
                                number = -number;
                            if (important)
                                number = number / 2;

                            // power+1 carrots, rounded up, each turned one step further and
                            // launched 5 frames after the one before.
                            for (int i = 0; i < power + 1f; i++)
                            {
                                var ncar = new WaihntCarrot(1, position, AngleToVector(angle + i * number) * 7f, this) { delay = i * 5 };
                                ncar.shotid = shotid;
                            }
                        }
                        break;
                    // Deferred count of 4 + power, truncated.
                    case 13: newnumshots = (int)(4f + power); break;
                    case 14:
                        {
                            // For example, power 1 gives halfcount 2, and the loop below fires 2*halfcount+1
                            // shots.
                            int halfcount = (int)(power * 1.5f + 1f);
                            float stepdeg = 0f;
                            // Guards the division below against halfcount 0, which happens for power
                            // under 0.67.
                            if (halfcount > 0)
                            {
                                // Integer division: halfcount 2 gives 22 degrees and halfcount 4
                                // gives 11.
                                stepdeg = 45 / halfcount;
                            }
                            // Larger volleys widen the spacing: halfcount 2 adds 0, halfcount 4 adds 20.
                            stepdeg += (halfcount - 2) * 10;
                            if (important)
                            {
                                // Important volleys keep the same count but pack it three times
                                // tighter; 22 degrees becomes about 7.3.
                                stepdeg /= 3;
                            }
                            // Symmetric fan from -halfcount to +halfcount including the centre, so the count
                            // is always odd.
                            for (int i = -halfcount; i <= halfcount; i++)
                            {
                                // Speed uses integer division: shots at |i| 0 or 1 move at 4, and
                                // shots at |i| 2 or 3 move at 3. For halfcount 2 the fan is at
                                // -44, -22, 0, 22 and 44 degrees.
                                new GomotraShot(1, position, AngleToVector(angle + MathHelper.ToRadians(i * stepdeg)) * (4 - Math.Abs(i) / 2), this)
                                {
                                    shotid = shotid
                                };
                            }
                            if (sound)
                            {
                                for (int i = 0; i < halfcount; i++)
                                {
                                    // Sound pairs are staggered 3 frames apart, one pair per halfcount.
                                    Sound.PlayDelayed("shot3", 0.7f, 0f, true, position, false, false, i * 3);
                                    Sound.PlayDelayed("shot3", 0.7f, 1f, true, position, false, false, i * 3);
                                }
                            }
                        }
                        break;
                    case 15:
                        Sound.Play("shot2", 0.8f, 1f, true, position);
                        new DayeloShot(0, position, AngleToVector(angle) * (3f + power), false, this) { shotid = shotid };
                        // One aimed shot at speed 3 + power, then ceiling(2·power) extras at
                        // random angles with speeds around 2 + power. important narrows their
                        // angles to 0.2 of RandAngle().
                        for (int i = 0; i < power * 2f; i++)
                        {
                            new DayeloShot(0, position, AngleToVector(angle + RandAngle() * (important ? 0.2f : 1f)) * (2f + RandUnit() + power), false, this) { shotid = shotid };
                        }
                        break;
                    // Hadoken level is power truncated and capped at 4, plus 1, so it runs from 1
                    // to 5.
                    case 16: new Hadoken(position, AngleToVector(angle) * 7f, (int)Math.Min(power, 4) + 1, sound, this); break;
                    case 17:
                        {
                            if (sound)
                            {
                                Sound.Play("swosh", 0.85f, 1f, true, position);
                            }
                            // Power 1 gives 4 snowballs in two pairs, at ±0.425 and ±1.275 rad.
                            // Each one gets a random sideways nudge and -3 on Y on top of speed 5.
                            int numshots = (int)power * 2 + 2;
                            for (int i = 0; i < Math.Ceiling(numshots / 2d); i++)
                            {
                                if (numshots % 2 == 0)
                                {
                                    new Snowball(0, position, AngleToVector(angle + (i + 0.5f) * 1.7f / (numshots / 2f)) * 5f + new Vector2(RandUnit() * 2f, -3f), this);
                                    new Snowball(0, position, AngleToVector(angle - (i + 0.5f) * 1.7f / (numshots / 2f)) * 5f + new Vector2(RandUnit() * 2f, -3f), this);
                                }
                                else
                                {
                                    new Snowball(0, position, AngleToVector(angle + i * 1.7f / (numshots / 2f)) * 5f + new Vector2(RandUnit() * 2f, -3f), this);
                                    if (i != 0)
                                    {
                                        new Snowball(0, position, AngleToVector(angle - i * 1.7f / (numshots / 2f)) * 5f + new Vector2(RandUnit() * 2f, -3f), this);
                                    }
                                }
                            }
                        }
                        break;
                    case 18:
                        {
                            // Ring size: power 1 gives 6 slots 60 degrees apart, rotated by the
                            // aim angle.
                            int ringcount = (int)(3f + power * 3f);
                            if (sound)
                            {
                                Sound.Play("shot2", 1f, -1f, true, position);
                                Sound.Play("shot2", 1f, 0f, true, position);
                            }
                            for (int i = 0; i < ringcount; i++)
                            {
                                new PirhibytShot(2, position, i * MathHelper.ToRadians(360f / ringcount) + angle, this) { shotid = shotid };
                                // A second shot sits midway between neighbouring slots at half
                                // speed, so each ring has 2·ringcount shots. Here the angle goes
                                // in directly rather than as a vector.
                                var extra = new PirhibytShot(2, position, (i + 0.5f) * MathHelper.ToRadians(360f / ringcount) + angle, this);
                                extra.speed = extra.speed / 2;
                                extra.shotid = shotid;
                            }
                        }
                        break;
                    case 19:
                        {
                            // Below power 2 this is 2, and the gears are thrown at ±1 rad from the
                            // aim. From power 2 they are spread evenly around the full circle; 3
                            // gears sit 120 degrees apart.
                            int numgears = (int)(2f + power / 2f);
                            if (numgears == 2)
                            {
                                // Every gear gets -5 on Y and a scale of 0.6 + 0.2·power, capped
                                // at 1.
                                new YinimroHomingGear(1f, position, AngleToVector(angle + 1f) + new Vector2(0f, -5f), Math.Min(0.6f + power * 0.2f, 1f), this);
                                new YinimroHomingGear(1f, position, AngleToVector(angle - 1f) + new Vector2(0f, -5f), Math.Min(0.6f + power * 0.2f, 1f), this);
                            }
                            else
                            {
                                for (int i = 0; i < numgears; i++)
                                {
                                    new YinimroHomingGear(1f, position, AngleToVector(angle + MathHelper.ToRadians(360f * i / numgears)) + new Vector2(0f, -5f), Math.Min(0.6f + power * 0.2f, 1f), this);
                                }
                            }
                            new Particle(position, Vector2.Zero, 0, 0f, 10f, GetDistortionColor((float)(Math.PI / 2), 1f), Color.Black, 0f, 30, 7);
                            if (sound)
                            {
                                for (int i = 0; i < numgears; i++)
                                {
                                    // Gear sounds play 7 frames apart, each 0.03 quieter than the
                                    // last.
                                    Sound.PlayDelayed("gear", 0.7f - i * 0.03f, 0.5f, true, position, false, true, i * 7);
                                }
                            }
                        }
                        break;
                    case 20:
                        {
                            // Folds power+1 into gears and lines: each 2 above 2 becomes a line,
                            // leaving 1 or 2 gears. Power 3 gives 4, so 1 line and 2 gears; power
                            // 4 gives 5, so 2 lines and 1 gear.
                            int numgears = (int)power + 1;
                            int numlines = 0;
                            while (numgears > 2)
                            {
                                numlines++;
                                numgears -= 2;
                            }
                            for (int i = numgears - 1; i >= 0; i--)
                            {
                                // Gears are created from the back. With 2 gears, the i = 1 gear
                                // moves at half speed with size 1.5 + numlines, and the i = 0 gear
                                // moves at full speed with size 1 + numlines.
                                new YinimroGear(0, position, AngleToVector(angle) * (1f - i / 2f), 1 + numlines + i / 2f, this);
                            }
                            new Particle(position, Vector2.Zero, 0, 0f, 10f, GetDistortionColor((float)(-Math.PI / 2), 1f), Color.Black, 0f, 30, 7);
                            if (sound)
                            {
                                // The extra stereo pair plays only once power has produced at
                                // least one line.
                                if (numlines > 0)
                                {
                                    Sound.Play("gear", 0.7f, -1f, true, position, false, true);
                                    Sound.Play("gear", 0.7f, 1f, true, position, false, true);
                                }
                                for (int i = 0; i < numgears; i++)
                                {
                                    // One gear sound per gear, 10 frames apart and each 0.1
                                    // quieter.
                                    Sound.PlayDelayed("gear", 0.7f - i * 0.1f, 0f, true, position, false, true, i * 10);
                                }
                            }
                        }
                        break;
                    case 21:
                        {
                            if (sound)
                            {
                                Sound.Play("shot0", 0.6f, 1f, true, position);
                                Sound.Play("shot2", 0.6f, 1f, true, position);
                            }
                            // Always odd, so there is a centre shot. Power 1 gives 5: the centre
                            // at speed 4, a pair at ±0.48 rad at 3.2, and a pair at ±0.96 rad at
                            // 2.56.
                            int numshots = (int)power * 2 + 3;
                            float speed = 4f;
                            float spread = 1.2f;
                            if (important)
                            {
                                // Important narrows the fan from 1.2 to 0.5 before it is divided
                                // among the rings.
                                spread = 0.5f;
                            }
                            for (int i = 0; i < Math.Ceiling(numshots / 2d); i++)
                            {
                                if (numshots % 2 == 0)
                                {
                                    new UwkShot(position, AngleToVector(angle + (i + 0.5f) * spread / (numshots / 2f)) * speed, 0, false, this);
                                    new UwkShot(position, AngleToVector(angle - (i + 0.5f) * spread / (numshots / 2f)) * speed, 0, false, this);
                                }
                                else
                                {
                                    new UwkShot(position, AngleToVector(angle + i * spread / (numshots / 2f)) * speed, 0, false, this);
                                    if (i != 0)
                                    {
                                        new UwkShot(position, AngleToVector(angle - i * spread / (numshots / 2f)) * speed, 0, false, this);
                                    }
                                }
                                speed *= 0.8f;
                            }
                        }
                        break;
                    case 22:
                        {
                            if (sound)
                            {
                                Sound.Play("bomb", 0.3f, 1f, true, position);
                            }
                            // Adding 0.6 before truncating means power 0.4 already gives lobtype
                            // 1, and power 1.4 gives 2.
                            int lobtype = (int)(power + 0.6f);
                            // First lob at speed 4 along the aim with -2 on Y. The optional second
                            // lob is slower (3) but thrown higher (-4).
                            new InensiShot(position, AngleToVector(angle) * 4f + new Vector2(0f, -2f), this, 1f, lobtype);
                            // The second, higher lob is skipped when lobtype is 0 or 2.
                            if (lobtype == 1 || lobtype >= 3)
                            {
                                new InensiShot(position, AngleToVector(angle) * 3f + new Vector2(0f, -4f), this, 1f, lobtype);
                            }
                        }
                        break;
                    case 23:
                        {
                            // Bomb scale is 0.4 + 0.2·power, capped at 0.8 from power 2.
                            float scale = Math.Min(0.4f + power * 0.2f, 0.8f);
                            // Placed 50 units ahead along the aim with zero velocity.
                            // chainexplosions is power truncated, and chainoffset is 80 units
                            // along the aim.
                            var bomb = new InensiShot(position + AngleToVector(angle) * 50f, Vector2.Zero, this, scale, 2)
                            {
                                explode = true,
                                sound = sound,
                                chainoffset = AngleToVector(angle) * 80f,
                                chainexplosions = (int)power,
                            };
                        }
                        break;
                    case 24:
                        newnumshots = brickheight;
                        break;
                    case 25:
                        // Deferred count of 3 + twice the power, truncated: power 1 gives 5.
                        newnumshots = 3 + (int)(power * 2);
                        break;
                    case 26:
                        newnumshots = (int)(3f + power * 2f);
                        break;
                    case 27:
                        // Charge shot at speed 4 + 1.5·power; from power 2 a second one follows at
                        // half that speed.
                        new ThremnatChargeShot(position, AngleToVector(angle) * (4f + power * 1.5f), 1, this);
                        if (power >= 2f)
                        {
                            new ThremnatChargeShot(position, AngleToVector(angle) * (4f + power * 1.5f) / 2f, 1, this);
                        }
                        if (sound)
                        {
                            Sound.Play("shot2", 1f, 0.3f, true, position);
                            Sound.Play("shot2", 1f, -1f, true, position);
                            Sound.Play("shot3", 1f, 0.2f, true, position);
                            Sound.Play("shot3", 1f, -1f, true, position);
                        }
                        break;
                    case 28:
                        {
                            // One full shot per 0.72 of half the power, then a final shot sized by
                            // the remainder. For example, power 3 gives shotbudget 1.5, which yields two
                            // loop shots (shotbudget 1.5 and 0.78) and a last one at 0.06.
                            float shotbudget = power / 2;
                            while (shotbudget >= 0.72f)
                            {
                                var ds = new DesouckShot(position, angle, 1f, 0, 0, this);
                                ds.speed *= 0.5f + shotbudget * 0.8f;
                                // Lifetime is cut to 0.5 + 0.2·power of the default, capped at 1:
                                // power 1 keeps 70% and power 3 keeps all of it.
                                ds.remainingtime = (int)(ds.remainingtime * Math.Min(0.5f + power * 0.2f, 1f));
                                shotbudget -= 0.72f;
                            }
                            // This last shot always fires, even when the loop fired none, and
                            // takes its speed from the leftover budget.
                            var ds2 = new DesouckShot(position, angle, 1f, 0, 0, this);
                            ds2.speed *= 0.5f + shotbudget * 0.8f;
                            ds2.remainingtime = (int)(ds2.remainingtime * Math.Min(0.5f + power * 0.2f, 1f));
                            if (sound)
                            {
                                Sound.Play("shot4", 1f, 0f, true, position);
                                Sound.Play("laser1", 0.4f, 0f, true, position);
                            }
                        }
                        break;
                    case 29:
                    case 30:
                        // Ids 29 and 30 share one count: 1 for power up to 1, then 1 + 2·(power −
                        // 1), so power 2 gives 3.
                        newnumshots = (int)(1f + Math.Max(power - 1f, 0f) * 2f);
                        break;
                    case 31:
                        // Warhead thrown with -2 on Y. Its size value is 0.3 + 0.3·power with
                        // power clamped to 0..3, giving 0.3 to 1.2.
                        new NuclearWarhead(position, AngleToVector(angle) * 5f + new Vector2(0f, -2f), new Vector2(0f, 0.1f), 0.3f + MathHelper.Clamp(power, 0f, 3f) * 0.3f, sound, this);
                        break;
                    case 32:
                        // Laser speed is 3 + 2·power.
                        new ReallyBigLaser(position, AngleToVector(angle) * (3f + power * 2f), this, sound);
                        break;
                    case 33:
                        {
                            int numshots = (int)(1f + power / 2f);
                            int maxshots = 3;
                            Color colour;
                            // virsshotnum counts normal volleys. After three, the next call fires
                            // the bigger volley with its hue shifted by -0.2 and resets the count,
                            // so starting from 0 every fourth call is big.
                            if (virsshotnum >= maxshots)
                            {
                                // Big volley count is 3 + power: power 2 gives 5.
                                numshots = (int)(3f + power);
                                colour = HSV(GetRandomHue() - 0.2f);
                                if (sound)
                                {
                                    Sound.Play("shot3", 1f, 1f, true, position);
                                    Sound.Play("lasernew2", 1f, RandUnit() * 0.1f, true, position);
                                }
                                virsshotnum = 0;
                            }
                            else
                            {
                                // Normal volleys are forced odd so they always have a centre shot:
                                // power 2 gives 2, raised to 3.
                                if (numshots % 2 == 0)
                                {
                                    numshots += 1;
                                }
                                colour = HSV(GetRandomHue());
                                if (sound)
                                {
                                    Sound.Play("lasernew2", 1f, RandUnit() * 0.1f + 0.25f, true, position);
                                }
                                virsshotnum += 1;
                            }
                            for (int i = 0; i < Math.Ceiling(numshots / 2d); i++)
                            {
                                // Fan width is 1.2 rad, or 0.6 when important, shared among the
                                // rings at speed 10.
                                float spread = 1.2f;
                                if (important)
                                {
                                    spread = 0.6f;
                                }
                                if (numshots % 2 == 0)
                                {
                                    new VirsShot(position, AngleToVector(angle + (i + 0.5f) * spread / (numshots / 2f)) * 10f, colour, 15, 4, this);
                                    new VirsShot(position, AngleToVector(angle - (i + 0.5f) * spread / (numshots / 2f)) * 10f, colour, 15, 4, this);
                                }
                                else
                                {
                                    new VirsShot(position, AngleToVector(angle + i * spread / (numshots / 2f)) * 10f, colour, 15, 4, this);
                                    if (i != 0)
                                    {
                                        new VirsShot(position, AngleToVector(angle - i * spread / (numshots / 2f)) * 10f, colour, 15, 4, this);
                                    }
                                }
                            }
                        }
                        break;
                    case 34:
                        {
                            // `rawsize` keeps the unclamped size. `speedscale` is clamped to 1 for speed and
                            // time, so from power 2.5 the shot keeps growing but no longer speeds
                            // up. Damage is capped at 20.
                            float speedscale = 0.5f + power * 0.2f;
                            float rawsize = speedscale;
                            if (speedscale > 1f)
                            {
                                speedscale = 1f;
                            }
                            int shotpolarity = 0;
                            // Polarity stays 0 here, whereas id 51 picks -1 or 1.
                            var ss = new VirsSuperShot(position, AngleToVector(angle) * 2f * speedscale, this, shotpolarity);
                            ss.size = rawsize;
                            ss.timemult = speedscale;
                            // Damage follows size up to the cap: power 1 gives size 0.7 and damage
                            // 14.
                            ss.playerdamage = (int)(20f * Math.Min(rawsize, 1f));
                            if (sound)
                            {
                                Sound.Play("harshlaser", 1f, -1f, true, position);
                                Sound.Play("harshlaser", 1f, 0f, true, position);
                                Sound.Play("harshlaser", 1f, 1f, true, position);
                            }
                        }
                        break;
                    case 35:
                        {
                            if (sound)
                            {
                                // These sounds get no position, and their volume grows with power
                                // as 0.3 + power/3.
                                Sound.Play("explode2", 0.3f + power / 3, -0.5f);
                                Sound.Play("konthetlaser", 0.3f + power / 3, -0.5f);
                            }
                            // ceiling(2·power) broken lasers. Each starts 0 to 99 units ahead
                            // along the aim and is turned by RandUnit() times 90 degrees. Its
                            // speed is 2 to 10, scaled by 0.2 + 0.3·power.
                            for (int i = 0; i < power * 2; i++)
                            {
                                new KumaloLaserStraightBroken(position + AngleToVector(angle) * rand.Next(0, 100),
                                    AngleToVector(angle + RandUnit() * MathHelper.ToRadians(90)) * ((float)(rand.NextDouble()) * 8 + 2) * (0.2f + power * 0.3f),
                                    this);
                            }
                            // The main aimed laser, at speed 2 + 2·power.
                            new KumaloLaserStraightBroken(position, AngleToVector(angle) * (2 + power * 2), this);
                        }
                        break;
                    case 36: newnumshots = 4 + (int)(power * 2); break;
                    case 37:
                        {
                            // power+1 missiles, one fewer from power 2 or for AncientKrijyl, and
                            // never below 1. Power 1 gives 2, power 2 gives 2 and power 3 gives 3.
                            int numshots = (int)(1f + power);
                            if (power >= 2 || this is AncientKrijyl)
                            {
                                numshots -= 1;
                            }
                            if (numshots < 1)
                            {
                                numshots = 1;
                            }
                            if (sound)
                            {
                                Sound.Play("explode2", 0.8f, 0.5f, true, position);
                            }
                            for (int i = 0; i < numshots; i++)
                            {
                                // The random turn scales with numshots − 1, so a single missile
                                // flies straight along the aim. Speed is 1 plus a random part up
                                // to 4 + 2·numshots.
                                var hm = new ZerynexMissile(position, AngleToVector(angle + RandUnit() * (numshots - 1) * 0.5f) * (1f + (float)(rand.NextDouble()) * (4 + numshots * 2)), null, new Rectangle(640, 960, 128, 64), this);
                                hm.isPlayerControlled = IsControlled();
                                if (power >= 2 || this is AncientKrijyl)
                                {
                                    // The same power-or-AncientKrijyl condition that removed a
                                    // missile makes every missile fire-type.
                                    hm.type = ZerynexMissile.Type.Fire;
                                }
                            }
                            for (int i = 0; i < 20; i++)
                            {
                                // Twenty blue-to-cyan particles, pushed back against the aim with
                                // random scatter.
                                new Particle(position, AngleToVector(angle) * -1f + AngleToVector(RandAngle()) * RandUnit() * 4f, 0, 1f, 0f, Color.White, new Color(0f, (float)(rand.NextDouble()), 1f), RandUnit() * 10f, rand.Next(10, 30));
                            }
                            for (int i = 0; i < 7; i++)
                            {
                                // Seven stationary particles whose size steps by integer division:
                                // 1, 1, 2, 2, 3, 3, 4.
                                new Particle(position, Vector2.Zero, 3, 0f, i / 2 + 1, Color.White, new Color(0f, (float)(rand.NextDouble()), 1f, 0f), RandUnit() * 10f, rand.Next(10, 15));
                            }
                        }
                        break;
                    case 38:
                        // Ids 38, 39, 40, 52, 53 and 54 each set a fixed weapondrop and clear
                        // weapondrop2. Only when version is 3 do they also set ammodrop to maxammo
                        // and turn on willdropweapon.
                        weapondrop = 19;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        // Plus 50 deferred shots.
                        newnumshots = 50;
                        break;
                    case 39:
                        weapondrop = 20;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        var claw = new AccursedClaw(this, position, angle);
                        // Moves the claw 100 units along the claw's own angle, read after
                        // construction.
                        claw.position += AngleToVector(claw.angle) * 100f;
                        break;
                    case 40:
                        weapondrop = 21;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        var e = new ProfaneEdict(this, position, angle);
                        // Stores where the edict was fired from, relative to the enemy.
                        e.enemyoffset = position - this.position;
                        newnumshots = 75;
                        break;
                    case 41:
                        // Level is power truncated and capped at 3. The variant is Randomseed +
                        // type + enemytype modulo 3, so it is 0, 1 or 2 when that sum is not
                        // negative, and it stays the same while those fields do.
                        new NabbelShot(position, AngleToVector(angle) * 3f, (int)Math.Min(power, 3), (Randomseed + type + enemytype) % 3, this, sound);
                        break;
                    case 42:
                        {
                            // Schedules helper enemies rather than projectiles. subtype is 0 to 4
                            // when weapondropsub is not negative.
                            int subtype = weapondropsub % 5;
                            // Helper budget: power 0 gives 1, power 1 gives 2, power 2 gives 3,
                            // and power 3 or more gives 4. A budget of 3 or 4 switches to the biss
                            // variant and drops by one, so the budget tops out at 3.
                            int enemiestospawn = (int)MathHelper.Clamp(power + 1f, 1f, 4f);
                            bool spawnbiss = enemiestospawn >= 3;
                            if (spawnbiss)
                                enemiestospawn--;
                            List<ExchikkaliburWeaponEnemy> exchisubs = new List<ExchikkaliburWeaponEnemy>();
                            // Gathers only the helpers whose master is this enemy; numready then
                            // counts the ones with no attack scheduled.
                            for (int i = 0; i < enemies.Count(); i++)
                            {
                                if (enemies[i] is ExchikkaliburWeaponEnemy && (enemies[i] as ExchikkaliburWeaponEnemy).master == this)
                                {
                                    exchisubs.Add(enemies[i] as ExchikkaliburWeaponEnemy);
                                }
                            }
                            int numready = 0;
                            for (int i = 0; i < exchisubs.Count(); i++)
                            {
                                if (exchisubs[i].framesbeforeattack == 0)
                                    numready++;
                            }

                            if (exchisubs.Count() > 1)
                            {
                                // Shuffles the helper list with 2·count random swaps, so the
                                // helper that fires first varies.
                                for (int i = 0; i < exchisubs.Count() * 2; i++)
                                {
                                    var im1 = rand.Next(0, exchisubs.Count());
                                    var im2 = rand.Next(0, exchisubs.Count());
                                    var imtemp = exchisubs[im1];
                                    exchisubs[im1] = exchisubs[im2];
                                    exchisubs[im2] = imtemp;
                                }
                            }
                            bool justspawned = false;
                            // Spawns one more helper only while fewer are idle than the budget and
                            // the total is below both twice the budget and 5. With a non-negative
                            // weapondropsub, subtype / 5 is 0, so the first argument is 1 for biss
                            // and 0 otherwise.
                            if (numready < enemiestospawn && exchisubs.Count() < enemiestospawn * 2 && exchisubs.Count() < 5)
                            {
                                var exchisub = new ExchikkaliburWeaponEnemy(subtype / 5 + (spawnbiss ? 1 : 0), subtype % 5, position, false, this)
                                {
                                    hitpointmax = 100,
                                    hitpoints = 100,
                                    willdropweapon = false,
                                    healthchance = 0,
                                    ammochance = 0
                                };
                                // The new helper goes at the end of the local list, so below it is
                                // the last index and qualifies by position alone.
                                exchisubs.Add(exchisub);
                                justspawned = true;
                            }
                            // When the only helper is the one just spawned, it attacks after 41
                            // frames if it is idle.
                            if (exchisubs.Count() == 1 && justspawned != false)
                            {
                                if (exchisubs[0].framesbeforeattack == 0 && exchisubs[0].attacktimer == 0
                                    && exchisubs[0].attackdelay == 0)
                                {
                                    exchisubs[0].framesbeforeattack = 41;
                                    exchisubs[0].angle = angle;
                                    exchisubs[0].masteroffset = position - this.position;
                                }
                            }
                            else
                            {
                                // Otherwise each idle helper that is last in the list, or whose
                                // frame is above 30, is scheduled. This includes helpers already
                                // due later than their new delay. delay is i·timesfired + 1, so
                                // three eligible helpers get delays of 1, 2 and 5.
                                int timesfired = 0;
                                for (int i = 0; i < exchisubs.Count(); i++)
                                {
                                    int delay = i * timesfired + 1;
                                    if (exchisubs[i].framesbeforeattack == 0 || exchisubs[i].framesbeforeattack > delay)
                                    {
                                        if (exchisubs[i].attacktimer == 0 && exchisubs[i].attackdelay == 0)
                                        {
                                            if ((i == exchisubs.Count() - 1)
                                                || exchisubs[i].frame > 30)
                                            {
                                                exchisubs[i].framesbeforeattack = delay;
                                                exchisubs[i].angle = angle;
                                                exchisubs[i].masteroffset = position - this.position;
                                                timesfired++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case 43:
                    case 44:
                        {
                            // Id 44 gives variant 1 and id 43 variant 0; the fourth argument is
                            // 1.5·power + 2, capped at 4.
                            var y1shot = new YolomachoShot(id == 44 ? 1 : 0, position, AngleToVector(angle) * 4f,
                                Math.Min(power * 1.5f + 2f, 4f), 0.8f, 1f, 0.1f, this);
                            y1shot.sound = sound;
                            y1shot.willdropweapon = false;
                            y1shot.healthchance = 0;
                            y1shot.ammochance = 0;
                            // Hit points are scaled to 0.2 + 0.2·power of the default, capped at
                            // 0.6, so power 1 gives 40%. hitpointmax is matched so the shot starts
                            // at full health, and it drops nothing.
                            y1shot.hitpoints = (int)(y1shot.hitpoints * Math.Min(0.2f + power * 0.2f, 0.6f));
                            y1shot.hitpointmax = y1shot.hitpoints;
                            if(power >= 2f)
                            {
                                // From power 2 the shot loads the yolomachofx effect and is marked
                                // super.
                                y1shot.fx = Content.Load<Effect>("yolomachofx");
                                y1shot.super = true;
                            }
                        }
                        break;
                    case 45:
                        {
                            if (sound)
                            {
                                Sound.Play("shot2", 1f, -1f, true, position);
                                Sound.Play("crash", 1f, -1f, true, position);
                            }
                            int numdebris = (int)power + 1;
                            for (int i = 0; i < 20; i++)
                            {
                                float unusedroll = RandUnit();
                                var s = new ParticleSp(ParticleSpType.Fire);
                                s.position = position;
                                // Twenty fire particles spaced 18 degrees apart around the circle.
                                // Each speed is scaled by 2·RandUnit(), and each particle faces
                                // its own velocity.
                                s.speed = AngleToVector(i * (float)Math.PI * 2 / 20) * 2 * RandUnit();
                                s.scale = Vector2.One;
                                s.deletetime = rand.Next(10, 20);
                                // scaleadd is scale.Y divided by deletetime, so deletetime steps
                                // add one full scale height.
                                s.scaleadd = new Vector2(0, s.scale.Y / s.deletetime);
                                s.angle = AngleTo(Vector2.Zero, s.speed);
                            }
                            for (int i = 0; i < numdebris; i++)
                            {
                                float speed = (float)(rand.NextDouble()) * 3f + 2f;
                                // power+1 debris pieces thrown like id 7's boulders, each with 10
                                // hit points; the enemy is not passed to them.
                                var md = new MaszylgDebris(position, AngleToVector(angle) * speed + AngleToVector(RandAngle()) / 2f + new Vector2(0f, -3f));
                                md.hitpoints = 10;
                                md.hitpointmax = 10;
                            }
                        }
                        break;
                    case 46:
                        {
                            int length = (int)(4f + power * 4f);
                            int maxlength = 13;
                            for (int i = -2; i <= 2; i++)
                            {
                                // Side whips lose 8 (|i| 1) or 17 (|i| 2) through integer
                                // division; whips under 4 are dropped and all are capped at 13.
                                // Power 1 (length 8) gives only the centre, power 2 (12) adds ±1
                                // whips of 4, and power 5 (24) gives 13, 13 and 7.
                                int trueLength = length - (maxlength * Math.Abs(i) * 2 / 3);
                                if (trueLength >= 4)
                                {
                                    if (trueLength > maxlength)
                                    {
                                        trueLength = maxlength;
                                    }
                                    int wd = weapondropsub;
                                    if (this is Desibon)
                                    {
                                        // Desibon passes 5 instead of its weapondropsub.
                                        wd = 5;
                                    }
                                    // Whips are 0.5 rad apart and placed relative to the enemy;
                                    // only the centre whip receives the sound flag.
                                    new Whip(this, position - this.position, angle + i * 0.5f, wd, trueLength, i == 0 ? sound : false);
                                }
                            }
                            // Set no matter how many whips were spawned.
                            newnumshots = 70;
                        }
                        break;
                    case 47:
                        {
                            if (sound)
                            {
                                Sound.Play("flame", 1f, 1f, true, position);
                                Sound.Play("explode", 1f, 0f, true, position);
                                Sound.Play("flame", 1f, -1f, true, position);
                            }
                            int numnapalms = (int)power + 1;
                            for (int i = 0; i < numnapalms; i++)
                            {
                                float speed = (float)(rand.NextDouble()) * 3f + 2f;
                                if (important)
                                    speed += 1f;
                                // The integer argument is 300 + 100·power, clamped to 300..600.
                                // important adds 1 to each napalm's random speed of 2 to 5.
                                new FluffNapalm(position, AngleToVector(angle) * speed + AngleToVector(RandAngle()) / 2f + new Vector2(0f, -3f), (int)MathHelper.Clamp(300 + power * 100, 300, 600), this) { shotid = shotid };
                            }
                        }
                        break;
                    case 48:
                        {
                            // Size grows 0.3 per unit of power. Above power of about 2.33 it is
                            // capped at 1, and the cannonball gets the flame flag and an extra
                            // sound.
                            float size = 0.3f + power * 0.3f;
                            bool flame = false;
                            if (size > 1)
                            {
                                size = 1f;
                                flame = true;
                            }
                            if (sound)
                            {
                                Sound.Play("crash", 1f, 0f);
                                Sound.Play("explode2", 1f, -1f);
                                if (flame)
                                    Sound.Play("flame", 1f, 1f);
                            }
                            new Cannonball(position, AngleToVector(angle) * 5f, size, true, this, flame);
                        }
                        break;
                    case 49:
                        {
                            // Cloud radius is 50 + 50·power, capped at 250 from power 4. Duration
                            // is 220 + 30·power, capped at 400 from power 6.
                            float aradius = 50f + power * 50f;
                            if (aradius > 250f)
                                aradius = 250f;
                            int duration = (int)(220f + power * 30f);
                            if (duration > 400)
                                duration = 400;

                            new KumaloGasCloud(position, AngleToVector(angle) * 1.5f, duration, aradius, this);

                            // ceiling(10 + 5·power) particles sized from the radius, coloured
                            // between a random red-based tint and green.
                            for (int i = 0; i < 10f + power * 5f; i++)
                                new Particle(position, AngleToVector(RandAngle()) * RandUnit() * 4f, 4, aradius * 2f / 200f, aradius * 3f / 200f, Color.White,
    Color.Lerp(new Color(1f, (float)rand.NextDouble(), (float)rand.NextDouble(), 0f), new Color((byte)0, (byte)255, (byte)0, (byte)0), (float)rand.NextDouble()), RandUnit() * 10f, rand.Next(20, 40));

                            if (sound)
                            {
                                Sound.Play("decompression", 1f, 1f, true, position);
                                Sound.Play("explode2", 1f, 0.5f);
                            }
                        }
                        break;
                    case 50:
                        newnumshots = 42;
                        break;
                    case 51:
                        {
                            float speedscale = 0.5f + power * 0.2f;
                            float rawsize = speedscale;
                            if (speedscale > 1f)
                            {
                                speedscale = 1f;
                            }
                            // Picks polarity -1 or 1 from the random hue, and JumboExchikke is
                            // forced to -1; otherwise the shot matches id 34.
                            int shotpolarity = (int)(GetRandomHue() * 40f) % 2;
                            if (shotpolarity == 0)
                                shotpolarity = -1;
                            if (this is JumboExchikke)
                                shotpolarity = -1;
                            var ss = new VirsSuperShot(position, AngleToVector(angle) * 2f * speedscale, this, shotpolarity);
                            ss.size = rawsize;
                            ss.timemult = speedscale;
                            ss.playerdamage = (int)(20f * Math.Min(rawsize, 1f));
                            if (sound)
                            {
                                Sound.Play("harshlaser", 1f, -1f, true, position);
                                Sound.Play("harshlaser", 1f, 0f, true, position);
                                Sound.Play("harshlaser", 1f, 1f, true, position);
                            }
                        }
                        break;
                    case 52:
                        weapondrop = 26;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        new Holy1(this, position, angle);
                        break;
                    case 53:
                        weapondrop = 27;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        newnumshots = 12;
                        break;
                    case 54:
                        weapondrop = 28;
                        weapondrop2 = -1;
                        if (version == 3)
                        {
                            ammodrop = maxammo;
                            willdropweapon = true;
                        }
                        new Holy3(this, position, angle);
                        break;
                    case 55:
                        {
                            if (sound)
                            {
                                Sound.Play("shot3", 1f, 0f, true, position);
                                Sound.Play("lasernew1", 1f, 0f, true, position);
                            }
                            new WaihntCarrot(2, position, AngleToVector(angle) * (4f + MathHelper.Clamp(power, 0f, 4f)), this) { shotid = shotid };
                            // Same as id 9 but with carrot variant 2 and one fewer extra: power 2
                            // adds 1.
                            for (int i = 0; i < power - 1; i++)
                            {
                                new WaihntCarrot(2, position, AngleToVector(angle + RandUnit()) * (3f * (float)(rand.NextDouble()) + MathHelper.Clamp(power, 0f, 4f)), this) { shotid = shotid };
                            }
                        }
                        break;
                }
                // Every call records an entry, including calls that spawned everything above.
                // Position is stored as an offset from the enemy, and the entry gets a fresh
                // NewShotID rather than the shotid argument.
                randomshotposition.Add(position - this.position);
                randomshotangle.Add(angle);
                randomshotpower.Add(power);
                randomshotsound.Add(sound);
                randomshotid.Add(id);
                randomshotshotid.Add(NewShotID());
                randomshotdelay.Add(0);
                // Added last; each list gets exactly one item per call, so all eight keep the same
                // length.
                numrandomshots.Add(newnumshots);
            }
        }
    }
}
