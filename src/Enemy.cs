/*
 * Runs each enemy's queued shot volleys one frame at a time, and picks which shot patterns a boss
 * uses in each of its slots. Volley state lives in parallel lists that share one slot index.
 * UpdateRandomShots lowers each active slot's delay, and when it runs out it spends one shot,
 * spawns projectiles for that slot's pattern id and sets the next delay. The SetUpEndlessBossShot
 * overloads fill bossshotids by rerolling with a temporarily replaced typesub, and
 * IsRandomShotThisOne tests a slot by name. The SpawnAuto overloads forward to fuller overloads
 * with default arguments.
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
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main
    {
        public partial class Enemy
        {
            /// <summary>
            /// Shots left per volley slot. The other randomshot lists are read at the same index i
            /// for every i below this list's Count, so each must be at least as long as this one.
            /// </summary>
            public List<int> numrandomshots;
            /// <summary>
            /// Frames until the slot's next shot. It is decremented before the check, so a stored
            /// delay of 0 or 1 fires on the very next call.
            /// </summary>
            public List<int> randomshotdelay;
            /// <summary>
            /// Spawn offset, added to the enemy's position at the moment each shot fires.
            /// </summary>
            public List<Vector2> randomshotposition;
            /// <summary>
            /// Base firing angle in radians. Pattern 25 overwrites it after every shot to steer
            /// toward the player.
            /// </summary>
            public List<float> randomshotangle;
            /// <summary>
            /// Power scales speeds, spreads, shot caps and delays, differently for each pattern.
            /// </summary>
            public List<float> randomshotpower;
            /// <summary>
            /// Pattern id that chooses the branch below. An id with no branch spawns nothing, but
            /// it still uses up shots at a delay of 0.
            /// </summary>
            public List<int> randomshotid;
            /// <summary>
            /// Copied onto the shotid of every projectile this slot spawns.
            /// </summary>
            public List<int> randomshotshotid;
            public List<bool> randomshotsound;

            /// <summary>
            /// Shot id chosen for each boss slot. A value of -1 means no shot was picked for that
            /// slot.
            /// </summary>
            public List<int> bossshotids;

            /// <summary>
            /// Returns true only when every slot already had zero shots left on entry, or when no
            /// volleys exist. A slot that fires its last shot during this call still makes the call
            /// return false.
            /// </summary>
            public bool UpdateRandomShots()
            {
                if (numrandomshots == null) { return true; }
                bool ret = true;
                for (int i = 0; i < numrandomshots.Count(); i++)
                {
                    if (numrandomshots[i] > 0)
                    {
                        ret = false;
                        randomshotdelay[i]--;
                        if (randomshotdelay[i] <= 0)
                        {
                            int id = randomshotid[i];
                            // With the default delay of 0, the next call decrements to -1 and
                            // fires again. A delay of 2 (pattern 2) fires on every second call.
                            int delay = 0;
                            // The count is decremented before the pattern code runs, so the
                            // branches see the shots remaining after this one. The final shot sees
                            // 0.
                            numrandomshots[i]--;
                            if (id == 2)
                            {
                                // The sound plays only on shots that leave an even count, which is
                                // every other shot.
                                if (numrandomshots[i] % 2 == 0 && randomshotsound[i]) { Sound.Play("shot2", 0.7f, -0.3f, true, randomshotposition[i] + position); }
                                float speed = (float)rand.NextDouble() * 2 + 1f;
                                speed += randomshotpower[i];
                                new ExchikkeShot(0, randomshotposition[i] + position, AngleToVector(randomshotangle[i]) * speed + AngleToVector(RandAngle()) / 2f, this).shotid = randomshotshotid[i];
                                delay = 2;
                            }
                            if (id == 3 || id == 4)
                            {
                                // Caps the remaining shots once at 20 + 20·power, at most 40. For
                                // example, power 0.5 gives 30, so a volley queued with 50 shots
                                // drops to 30.
                                int timer = (int)(20 + randomshotpower[i] * 20);
                                if (timer > 40) { timer = 40; }
                                if (numrandomshots[i] > timer) { numrandomshots[i] = timer; }
                                float angle = randomshotangle[i];
                                int maxtimer = 40;
                                // Power is clamped to 2–4.5 and halved, then 1 and a random 0–0.5
                                // are added, so the speed falls between 2 and 3.75 before the
                                // pattern-4 adjustments.
                                float speed = (float)rand.NextDouble() * 0.5f + MathHelper.Clamp(randomshotpower[i], 2f, 4.5f) / 2f + 1f;
                                if (id == 4) { speed *= 0.7f; }
                                if (id == 3)
                                {
                                    // Shots alternate sides of the base angle. The offset shrinks
                                    // as the count falls: for pattern 3, a count of 30 gives 1.0
                                    // rad and a count of 0 gives 0.5 rad.
                                    if (numrandomshots[i] % 2 == 0)
                                    {
                                        angle += numrandomshots[i] / 60.0f + 0.5f;
                                    }
                                    else { angle -= numrandomshots[i] / 60.0f + 0.5f; }
                                }
                                else
                                {
                                    // Pattern 4 ends up 1.4 times faster than pattern 3 (0.7 ×
                                    // 2.0). Its offset divides by 30, so a count of 30 gives 1.5
                                    // rad.
                                    speed *= 2.0f;
                                    if (numrandomshots[i] % 2 == 0)
                                    {
                                        angle += numrandomshots[i] / 30.0f + 0.5f;
                                    }
                                    else { angle -= numrandomshots[i] / 30.0f + 0.5f; }
                                }
                                if (numrandomshots[i] % 5 == 0 && randomshotsound[i]) { Sound.Play("shot2", 0.7f, 0.3f, true, position); }
                                ExchikkeShot s = new ExchikkeShot(1, randomshotposition[i] + position, new Vector2((float)(Math.Cos(angle) * speed), (float)(Math.Sin(angle) * speed)), this);
                                s.shotid = randomshotshotid[i];
                                s.timer = maxtimer;
                                // At power 2 or more, a second shot goes along the unmodified base
                                // angle with small jitter, and its speed is multiplied again. For
                                // example, power 3 multiplies it by 2.0.
                                if (randomshotpower[i] >= 2f)
                                {
                                    angle = randomshotangle[i];
                                    speed *= 1.5f + (randomshotpower[i] - 2f) * 0.5f;
                                    s = new ExchikkeShot(1, randomshotposition[i] + position, new Vector2((float)(Math.Cos(angle + (RandUnit() * 0.2f)) * speed), (float)(Math.Sin(angle + (RandUnit() * 0.2f)) * speed)), this);
                                    s.shotid = randomshotshotid[i];
                                    s.timer = maxtimer;
                                }
                            }
                            if (id == 8)
                            {
                                // Icicles fire only when count % interval equals interval − 1. The
                                // interval is 9 − power, floored at 3: power 2 gives an interval
                                // of 7, so icicles fire at counts 6, 13, 20 and so on.
                                int interval = (int)(9 - randomshotpower[i]);
                                if (interval < 3) { interval = 3; }
                                if (numrandomshots[i] % interval == interval - 1)
                                {
                                    // The spread widens as the count drops. A count of 54 gives
                                    // 0.12 rad and a count of 0 gives 1.2 rad, mirrored on both
                                    // sides of the base angle.
                                    float angle2 = ((1f - (numrandomshots[i] / 60f)) * 1.2f);
                                    if (randomshotsound[i])
                                    {
                                        Sound.Play("shot2", 1.0f, 1.0f, true, position);
                                        Sound.Play("shing", 1.0f, 1.0f, true, position);
                                    }
                                    double pos = rand.NextDouble();
                                    ExchikkeIcicle icy = new ExchikkeIcicle(randomshotposition[i] + position, AngleToVector(randomshotangle[i] + angle2), 0.025f, this);
                                    icy.shotid = randomshotshotid[i];
                                    // When angle2 is exactly 0 (a count of 60), only the first
                                    // icicle is spawned, because both sides would coincide.
                                    if (angle2 != 0) { icy = new ExchikkeIcicle(randomshotposition[i] + position, AngleToVector(randomshotangle[i] - angle2), 0.025f, this); }
                                    icy.shotid = randomshotshotid[i];
                                    // Ends the volley early. For example, with power 1 the
                                    // threshold is 50, so the first pair fired below a count of 50
                                    // zeroes the count and stops the slot.
                                    if (numrandomshots[i] < 55f - randomshotpower[i] * 5.0f) { numrandomshots[i] = 0; }
                                }
                            }
                            if (id == 13)
                            {
                                if (randomshotsound[i]) { Sound.Play("shot0", 0.9f, 0f, true, position); }
                                float angle = randomshotangle[i];
                                // Random.Next excludes its upper bound, so the jitter is a whole
                                // number of degrees from −13 to +13.
                                angle += MathHelper.ToRadians((float)rand.Next(-13, 14));
                                LeetheeShot l = new LeetheeShot(0, randomshotposition[i] + position, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * (3.5f + randomshotpower[i]), this);
                                l.shotid = randomshotshotid[i];
                                // Power 1 gives a delay of 5 frames. Power 2 or more reaches the
                                // floor of 3.
                                delay = (int)Math.Max(7 - randomshotpower[i] * 2, 3);
                            }
                            if (id == 24)
                            {
                                for (int i2 = 0; i2 < 2; i2++)
                                {
                                    // Spawns two novas per shot. Their second argument, 300 −
                                    // count, grows as the volley goes on.
                                    new DisaroNova(position, 300 - numrandomshots[i], this, 0.5f + randomshotpower[i] * 0.2f);
                                }
                            }
                            if (id == 25)
                            {
                                new PirhibytShot(0, position + randomshotposition[i], randomshotangle[i] + 0.04f * RandUnit() * randomshotpower[i], this).shotid = randomshotshotid[i];
                                if (randomshotsound[i])
                                {
                                    Sound.Play("shot2", 1f, 0f, true, position);
                                    Sound.Play("shot2", 1f, 1f, true, position);
                                }
                                // Power 1 gives 16 frames between missiles. Power 3.75 or more
                                // reaches the floor of 5.
                                delay = (int)Math.Max(20 - randomshotpower[i] * 4, 5);
                                float ang = randomshotangle[i];
                                float ang2 = AngleTo(position + randomshotposition[i], player.positioncenter());
                                // Homes in by a fixed step toward the player. WrapAngle keeps the
                                // difference within ±π so the turn takes the shorter way, and Sign
                                // gives no turn when the shot is already aligned. The step is
                                // 0.1·(1 − 0.1·power): power 5 gives 0.05 rad.
                                ang += System.Math.Sign(MathHelper.WrapAngle(ang2 - ang)) * 0.1f * (1.0f - randomshotpower[i] * 0.1f);
                                randomshotangle[i] = ang;
                            }
                            if (id == 26)
                            {
                                ThremnatShot t = new ThremnatShot(position + randomshotposition[i], AngleToVector(randomshotangle[i]) * 4f + AngleToVector(RandAngle()) * randomshotpower[i] * 0.25f, 0, this);
                                t.shotid = randomshotshotid[i];
                                if (randomshotsound[i]) { Sound.Play("shot2", 1f, 0.5f, true, position); Sound.Play("shot3", 1f, 0.5f, true, position); }
                                // Delay ranges from 25 frames at power 0 down to the floor of 10
                                // from power 3.75 upward.
                                delay = (int)Math.Max(25 - randomshotpower[i] * 4, 10);
                            }
                            if (id == 29)
                            {
                                // Speed runs from 0.4 at power 0 to 1.0 at power 1 or more.
                                float speed = Math.Min(randomshotpower[i], 1f) * 0.6f + 0.4f;
                                CavitationBeam lr;
                                // Only the last beam of the volley (count 0) is aimed straight.
                                // Earlier beams mix half the aimed direction with half a random
                                // one.
                                if (numrandomshots[i] == 0)
                                {
                                    lr = new CavitationBeam(position + randomshotposition[i], AngleToVector(randomshotangle[i]) * speed, this, 1f, false);
                                    lr.shotid = randomshotshotid[i];
                                }
                                else
                                {
                                    lr = new CavitationBeam(position + randomshotposition[i], AngleToVector(randomshotangle[i]) * speed * 0.5f + AngleToVector(RandAngle()) * speed * 0.5f, this, 1f, false);
                                    lr.shotid = randomshotshotid[i];
                                }
                                // Random.Next(4, 7) yields 4, 5 or 6 frames.
                                delay = rand.Next(4, 7);
                            }
                            if (id == 30)
                            {
                                // Speed runs from 4 at power 0 to 8 at power 1 or more.
                                float speed = Math.Min(randomshotpower[i], 1f) * 4f + 4f;
                                RightAngleLaser lr;
                                if (numrandomshots[i] == 0)
                                {
                                    // The sound flag becomes a numeric argument: 1 for the final
                                    // laser, 0.5 for the earlier ones, and 0 when sound is off.
                                    lr = new RightAngleLaser(position + randomshotposition[i], AngleToVector(randomshotangle[i]) * speed, randomshotsound[i] ? 1 : 0, this);
                                    lr.shotid = randomshotshotid[i];
                                }
                                else
                                {
                                    lr = new RightAngleLaser(position + randomshotposition[i], AngleToVector(randomshotangle[i]) * speed * 0.5f + AngleToVector(RandAngle()) * speed * 0.35f, randomshotsound[i] ? 0.5f : 0, this);
                                    lr.shotid = randomshotshotid[i];
                                }
                                delay = rand.Next(4, 7);
                            }
                            if (id == 36)
                            {
                                // The direction is jittered by RandUnit radians. The speed is
                                // random, from 0 up to 2·(2 + 0.7·power).
                                KumaloExplodingShot kes = new KumaloExplodingShot(position + randomshotposition[i], AngleToVector(randomshotangle[i] + RandUnit()) * (float)rand.NextDouble() * 2 * (2f + randomshotpower[i] * 0.7f), this);
                                kes.shotid = randomshotshotid[i];
                                // Power 0 gives a delay of 4 frames. Power 2 or more gives 2.
                                delay = (int)MathHelper.Clamp(4 - randomshotpower[i], 2, 4);
                            }
                            if (id == 38) { UnderworldFire uf = new UnderworldFire(this, position + randomshotposition[i], randomshotangle[i]); uf.shotid = randomshotshotid[i]; delay = 3; }
                            if (id == 50)
                            {
                                // qr is the spacing between bubbles. Power 1 gives 20 frames, and
                                // power 2.6 or more gives the floor of 4.
                                int qr = (int)MathHelper.Clamp(30 - randomshotpower[i] * 10, 4, 30);

                                // When the count is 41, it is rewound to the nearest value at or
                                // below it that leaves remainder 1 mod qr, so the first bubble
                                // fires at once. For example, qr 20 turns 41 into 21.
                                if (numrandomshots[i] == 41)
                                {
                                    while (numrandomshots[i] % qr != 1) { numrandomshots[i]--; }
                                }
                                if (numrandomshots[i] % qr == 1)
                                {
                                    float speed = MathHelper.Clamp(0.5f + randomshotpower[i] / 4f, 0.5f, 1f);
                                    // A constant −2 on the y axis is added to every bubble's
                                    // velocity.
                                    AcidBubble ab = new AcidBubble(position + randomshotposition[i], (AngleToVector(randomshotangle[i]) * 5.0f + AngleToVector(RandAngle()) * 2.0f) * speed + new Vector2(0f, -2f), randomshotsound[i], AcidBubble.BubbleType.Normal, this);
                                    ab.shotid = randomshotshotid[i];
                                }
                                // Pattern 50 checks every frame and spawns only on counts that
                                // leave remainder 1 mod qr.
                                delay = 1;
                            }
                            if (id == 53)
                            {
                                Holy2 h = new Holy2(this, position + randomshotposition[i], randomshotangle[i]);
                                h.ret.shotid = randomshotshotid[i];
                                delay = 5;
                            }
                            // The delay is set only while shots remain. A finished slot keeps its
                            // old delay and is skipped from then on.
                            if (numrandomshots[i] > 0) { randomshotdelay[i] = delay; }
                        }
                    }
                }
                return ret;
            }

            /// <summary>
            /// Rerolls slot id until it finds a shot whose first or second drop is in weapondrops.
            /// In Randomized mode the drop filter is skipped unless limitevenifpandemonium is set.
            /// Returns whether a shot id was stored.
            /// </summary>
            public bool SetUpEndlessBossShot(List<int> weapondrops, int id, bool allowduplicates, bool limitevenifpandemonium)
            {
                if (bossshotids == null) { bossshotids = new List<int>(); }
                // Pads the list with −1 so that index id exists.
                while (bossshotids.Count() <= id) { bossshotids.Add(-1); }
                // typesub is swapped for a random value and raised by 139 on each try, then
                // restored after the loop. GetRandShotId is called with the same arguments on
                // every try.
                int oldtypesub = typesub;
                typesub = rand.Next(0, 65536);
                int ret = -1;
                // Limits the search to 20000 tries. If every try is rejected, ret stays −1 and
                // that value is stored.
                int seccuret = 20000;
                while (ret == -1 && seccuret > 0)
                {
                    seccuret--;
                    typesub += 139;
                    ret = GetRandShotId(id, 0.0f, true);
                    string curdrop = GetRandShotInfo(ret, RandShotInfoType.drop1);
                    string drop2 = GetRandShotInfo(ret, RandShotInfoType.drop2);
                    // Each drop string is cut at its first '-' and parsed as an integer, so "12-3"
                    // becomes 12. An empty string becomes −1.
                    if (curdrop.Length > 0)
                    {
                        if (curdrop.IndexOf('-') >= 0)
                        {
                            curdrop = curdrop.Substring(0, curdrop.IndexOf('-'));
                        }
                    }
                    else { curdrop = "-1"; }
                    if (drop2.Length > 0)
                    {
                        if (drop2.IndexOf('-') >= 0)
                        {
                            drop2 = drop2.Substring(0, drop2.IndexOf('-'));
                        }
                    }
                    else { drop2 = "-1"; }
                    // A rejection sets ret to −1, which keeps the loop going.
                    if (!weapondrops.Contains(int.Parse(curdrop)) && !weapondrops.Contains(int.Parse(drop2)) && (!Randomized || limitevenifpandemonium)) { ret = -1; continue; }
                    if (!allowduplicates)
                    {
                        for (int i = 0; i < bossshotids.Count(); i++)
                        {
                            // Duplicates are checked only against lower slots. Filling slots in
                            // ascending order therefore keeps every slot distinct.
                            if (i < id && bossshotids[i] == ret) { ret = -1; }
                        }
                    }
                }
                // The result is stored even when it is −1.
                bossshotids[id] = ret;
                typesub = oldtypesub;
                return ret >= 0;
            }

            /// <summary>
            /// Picks a random weapon by name for slot id, rerolling on duplicates with any other
            /// slot unless allowed. It gives up after 20000 tries and leaves -1 in the slot.
            /// </summary>
            public void SetUpEndlessBossShot(List<string> weaponnames, int id, bool allowduplicates)
            {
                if (bossshotids == null) { bossshotids = new List<int>(); }
                while (bossshotids.Count() <= id) { bossshotids.Add(-1); }
                // In Randomized mode the list is only padded, and the slot keeps whatever value it
                // already had.
                if (Randomized) { return; }
                int oldtypesub = typesub;
                typesub = rand.Next(0, 65536);
                int ret = -1;
                int seccuret = 20000;
                while (ret == -1 && seccuret > 0)
                {
                    seccuret--;
                    typesub += 139;
                    // weaponnames must be non-empty, because a random entry is drawn from it.
                    string type = weaponnames[rand.Next(0, weaponnames.Count())];
                    ret = 0;
                    // Scans ids upward from 0 until GetRandShotInfo reports the chosen name. The
                    // name must be one that some id returns, or this loop does not end.
                    while (GetRandShotInfo(ret, RandShotInfoType.name) != type) { ret++; }
                    if (!allowduplicates)
                    {
                        for (int i = 0; i < bossshotids.Count(); i++)
                        {
                            // Unlike the other overload, this one compares against every slot
                            // except id, including higher slots.
                            if (i != id && bossshotids[i] == ret) { ret = -1; }
                        }
                    }
                }
                bossshotids[id] = ret;
                typesub = oldtypesub;
            }

            /// <summary>
            /// Marks slot id as having no chosen shot. In Randomized mode the list is only padded,
            /// and the slot is left as it was.
            /// </summary>
            public void SetUpEndlessBossShotUnique(int id)
            {
                if (bossshotids == null) { bossshotids = new List<int>(); }
                while (bossshotids.Count() <= id) { bossshotids.Add(-1); }
                if (Randomized) { return; }
                bossshotids[id] = -1;
            }

            public bool IsRandomShotThisOne(int id, string name)
            {
                if (bossshotids == null) { return false; }
                // id == Count passes here; outside Randomized mode the last line returns false.
                if (id > bossshotids.Count()) { return false; }
                // In Randomized mode the stored slot is ignored, and the id is resolved through
                // GetRandShotId instead.
                if (Randomized)
                {
                    return (GetRandShotInfo(GetRandShotId(id, 0f), RandShotInfoType.name) == name);
                }
                // The bounds check here also covers id equal to Count, which the earlier check
                // lets through.
                return (id < bossshotids.Count() && GetRandShotInfo(bossshotids[id], RandShotInfoType.name) == name);
            }

            public static Enemy SpawnAuto(int type, int subtype, int newthreat)
            {
                // Defaults to a zero position with usepos false, so the given position is not
                // used.
                return SpawnAuto(type, subtype, newthreat, Vector2.Zero, false);
            }

            public static Enemy SpawnAuto(int type, int subtype, int newthreat, Vector2 position, bool usepos)
            {
                // Forwards with the final flag set to false.
                return SpawnAuto(type, subtype, newthreat, position, usepos, false);
            }
        }
    }
}
