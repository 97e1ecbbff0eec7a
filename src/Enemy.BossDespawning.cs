/*
 * BossDespawning runs a boss's death sequence one step per call. Each call reads bossdespawntimer,
 * fires the effects tied to that exact value or range, and increments the timer at the end. Flags
 * and colors set at the top pick the variant: mission with version above 0, a quick collapse, or
 * the default. Around timer 20–25 every other hostile enemy is killed with scoring suspended and
 * enemy shots are deleted. From 30 the boss stops drawing, and from 150 spawning is cleared.
 * Update moves by speed and decays knockback; Move shifts the body together with the extra points
 * two subclasses track.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Net.Sockets;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
namespace kitty
{
    public partial class Main : Microsoft.Xna.Framework.Game
    {

        public partial class Enemy
        {

            public void BossDespawning()
            {
                // Outside Mission mode, and when version is not 3, this resets to 5 * 60 = 300 on
                // every call, so it stays at 300 while the sequence runs.
                if (gamemode != GameMode.Mission && version != 3) { levelendexplosiontimer = 5 * 60; }
                // temp and temp2 are the two colors blended across rings and puffs, temp3 and
                // temp4 are the start and end alpha of the ring particles, and temp5 is halved
                // into the ring scale.
                Color temp = Color.Red;
                Color temp2 = Color.Yellow;
                float temp3 = 1f;
                float temp4 = 0f;
                float temp5 = 1f;
                // ArikanS and ArikanD with version above 0 get fainter rings (alpha 0.6) and
                // narrower ones (temp5 0.5, so a scale of 0.25 instead of 0.5).
                if (this is ArikanS || this is ArikanD)
                {
                    if (version > 0)
                    {
                        temp3 = 0.6f;
                        temp4 = 0f;
                        temp5 = 0.5f;
                    }
                }
                // bossdies enables the colored variant, two ring passes instead of one, and a
                // second puff burst at timer 20.
                bool bossdies = version > 0 && gamemode == GameMode.Mission;
                // quickbossdies starts from inDatabase and is recomputed on every call, so it can
                // also be turned on by the checks below.
                bool quickbossdies = inDatabase;
                bool fakebossdie = false;
                if (player.enemycontrolling != null)
                {
                    // While the player controls a GigaDengrahx or FortressVirs, any other boss
                    // takes the quick path.
                    if (player.enemycontrolling is GigaDengrahx || player.enemycontrolling is FortressVirs)
                    {
                        if (!(this is GigaDengrahx) && !(this is FortressVirs))
                        {
                            quickbossdies = true;
                        }
                    }
                }
                // fakebossdie keeps this Inkoyo death from killing the remaining enemies in the
                // 20–25 window.
                if (this is Inkoyo && smallerdeatheffect)
                {
                    quickbossdies = true;
                    fakebossdie = true;
                }
                if (gamemode == GameMode.Mission) { player.overlappingspikes = true; }
                if (bossdies)
                {
                    // Colors depend on the timer: green to red before 20, green to blue at exactly
                    // 20 (used by the second puff burst), and red to yellow afterwards; Maszylg
                    // keeps green and red throughout.
                    if (bossdespawntimer < 20)
                    {
                        temp = Color.Green;
                        temp2 = Color.Red;
                    }
                    else if (bossdespawntimer == 20)
                    {
                        temp = Color.Green;
                        temp2 = Color.Blue;
                    }
                    else
                    {
                        temp2 = Color.Yellow;
                        temp = Color.Red;
                    }
                    if (this is Maszylg) { temp = Color.Green; temp2 = Color.Red; }
                }
                // On each call where this is set, the timer is forced to 40 before the increment,
                // so the 40-keyed effects fire in that call and the 0–30 steps and the 20–25 kill
                // window are passed over.
                if (quickbossdies)
                {
                    Sound.Play("bossexplode", 0.5f, 0f);
                    Sound.Play("bossexplode", 0.5f, 1f);
                    BigExplosion(position, 30, 0.5f, 0.5f, temp);
                    ShakeScreen(90, 10);
                    ScreenFlash(0.5f, 30);
                    spawning = false;
                    bossdespawntimer = 40;
                    // Uses the same wide CollisionRadiusEnemy call as the kill window below, here
                    // only for inDatabase.
                    if (inDatabase)
                    { CollisionRadiusEnemy(position, 10000, 65535, -1, new int[] { }, true, 1.5f); }
                }
                // type 5 is the particle kind shared by the rings and the puff spokes; colorbias
                // goes into the constructor, as 2 when bossdies and 0 otherwise.
                int type = 5;
                Particle part;
                float colorbias = 0;
                if (bossdies) { colorbias = 2; }
                // Non-mission branch (version other than 3); its colors replace the ones chosen
                // above.
                if (gamemode != GameMode.Mission && version != 3)
                {
                    // At timer 30 only temp becomes blue and temp2 keeps its earlier value; on
                    // every other call temp2 is red and temp is blue.
                    if (bossdespawntimer == 30) { temp = Color.Blue; }
                    else { temp2 = Color.Red; temp = Color.Blue; }
                    if (bossdespawntimer == 0)
                    {
                        ShakeScreen(440, 10);
                        Sound.Play("bossexplode", 0.7f, 0f);
                        Sound.Play("bossexplode", 0.7f, 1f);
                        Sound.Play("explode2", 1f, 0f);
                        Sound.Play("explode2", 1f, -1f);
                        Sound.Play("nuke4", 1f, 0f);
                        // i runs 1 to 4; each i adds three sprites from the 64-pixel grid cell at
                        // column 15, row 6, plus one from row 7, each inset by 1 pixel to a
                        // 62-pixel square.
                        for (int i = 1; i < 5; i++)
                        {
                            for (int n = 0; n < 3; n++)
                            {
                                // The fifth argument grows as 6, 12, 18, 24 and the lifetime-like
                                // argument is random from 30 to 69, because the upper bound of
                                // rand.Next is exclusive.
                                part = new Particle(position, Vector2.Zero, -1, 0f, i * 6, Color.White, new Color(255, 0, 0, 0), RandUnit() * 10, rand.Next(30, 70), new Vector2(1 + RandUnit() * 0.01f, 1), new Vector2(1, 1 + RandUnit() * 0.01f), RandAngle());
                                part.rect = new Rectangle(15 * 64 + 1, 6 * 64 + 1, 62, 62);
                            }
                            // Its lifetime-like argument shrinks with i: 45, 40, 35, 30.
                            part = new Particle(position, Vector2.Zero, -1, 0f, i * 3, Color.White, new Color(0, 0, 255, 0), RandUnit() * 5, 50 - i * 5, new Vector2(1 + RandUnit() * 0.01f, 1), new Vector2(1, 1 + RandUnit() * 0.01f), RandAngle());
                            part.rect = new Rectangle(15 * 64 + 1, 7 * 64 + 1, 62, 62);
                            part.draw = true;
                        }
                    }
                    if (bossdespawntimer == 15)
                    {
                        // Seven blue particles: i * 4 gives 4 to 28 and 120 - i * 5 gives 115 down
                        // to 85.
                        for (int i = 1; i < 8; i++)
                        {
                            part = new Particle(position, Vector2.Zero, -1, 0f, i * 4, Color.White, new Color(0f, 0f, 1f, 0f), RandUnit() * 5, 120 - i * 5, new Vector2(1 + RandUnit() * 0.01f, 1), new Vector2(1, 1 + RandUnit() * 0.01f), RandAngle());
                            part.rect = new Rectangle(15 * 64 + 1, 7 * 64 + 1, 62, 62);
                            part.smoothcolor = true;
                            part.draw = true;
                        }
                    }
                    if (bossdespawntimer == 40 || bossdespawntimer == 30)
                    {
                        for (int n = 0; n < 3; n++)
                        {
                            // Fires at both 40 and 30, three particles each, with values 30, 50
                            // and 70.
                            part = new Particle(position, Vector2.Zero, 3, 0f, 60, Color.White, new Color(1f, 0f, 0f, 0f), RandUnit() * 5, 30 + n * 20, Vector2.One, Vector2.One, RandAngle());
                            part.smoothcolor = true;
                            part.draw = true;
                        }
                    }
                    if (bossdespawntimer == 10)
                    {
                        // The inner loop runs once, so one particle per i from 2 to 8: i * 8 gives
                        // 16 to 64 and 500 - i * 20 gives 460 down to 340.
                        for (int i = 2; i < 9; i++)
                        {
                            for (int n = 0; n < 1; n++)
                            {
                                part = new Particle(position, Vector2.Zero, -1, 0f, i * 8, Color.DimGray, new Color(255, 50, 50, 0), RandUnit() * 10, 500 - i * 20, new Vector2(1 + RandUnit() * 0.01f, 1), new Vector2(1, 1 + RandUnit() * 0.01f), RandAngle());
                                part.rect = new Rectangle(15 * 64 + 1, 6 * 64 + 1, 62, 62);
                            }
                        }
                    }
                    if (bossdespawntimer == 40)
                    {
                        for (int i = 1; i < 24; i+=2)
                        {
                            // i takes the odd values 1 to 23, so twelve particles. The weight 1 -
                            // i/23 puts i=1 near temp2 (22/23) and i=23 exactly on temp. The color
                            // is then moved 40% toward white.
                            Color color = Color.Lerp(temp, temp2, 1f - (float)i / 23f);
                            color = Color.Lerp(color, Color.White, 0.4f);
                            // i/3 runs from about 0.33 to 7.67, and the lerp truncates to 354 at
                            // i=1 and 240 at i=23.
                            part = new Particle(position, Vector2.Zero, 1, 0f, (float)i / 3f, new Color(color, 0.05f), Color.Black, RandUnit(), (int)MathHelper.Lerp(360f,240f, (float)i / 23f));
                            part.rect = new Rectangle(212, 256, 256, 256);
                            // Inflate(-4, -4) shrinks the 256 square to 248 pixels, starting at
                            // (216, 260).
                            part.rect.Inflate(-4, -4);
                            part.draw = true;
                        }
                    }
                    if (bossdespawntimer == 30)
                    {
                        // At 30 the fourth argument is 0.5 * 30/60 = 0.25, and the extra true flag
                        // is passed only on this call.
                        BigExplosion(position, 500, 1f, 0.5f * (float)((float)bossdespawntimer / 60), Color.White, true);
                    }
                    if (bossdespawntimer <= 30)
                    {
                        // Runs on every call at or below 30, so at 30 two explosions fire. The
                        // third argument rises from (1 - 0.5) * 0.3 = 0.15 at timer 30 to 0.3 at
                        // timer 0, while the fourth falls from 0.25 to 0.
                        BigExplosion(position, 500, (1 - ((float)bossdespawntimer / 60)) * 0.3f, 0.5f * (float)((float)bossdespawntimer / 60), Color.White);
                    }
                }
                else
                {
                    if (bossdespawntimer == 0)
                    {
                        ShakeScreen(440, 10);
                        Sound.Play("bossexplode", 0.7f, 0f);
                        Sound.Play("bossexplode", 0.7f, 1f);
                        Sound.Play("explode2", 1f, 0f);
                        Sound.Play("explode2", 1f, -1f);
                        Sound.Play("nuke4", 1f, 0f);
                        // i = 1 and 2 give two particles: color weight (i-1)/2 is 0 (pure temp)
                        // and 0.5, sizes 8 and 16, values 20 and 30.
                        for (int i = 1; i < 3; i++)
                        {
                            part = new Particle(position, Vector2.Zero, 1, 0f, i * 8, new Color(Color.Lerp(temp, temp2, (i - 1) / 2f), 1), Color.Black, RandUnit(), 10 + i * 10);
                            part.rect = new Rectangle(212, 256, 256, 256);
                            part.rect.Inflate(-4, -4);
                            part.draw = true;
                        }

                        // One pass, or two when bossdies or for ArikanS and ArikanD; the second
                        // pass is rotated by π/4. Each pass adds one particle scaled along the
                        // vertical axis and one along the horizontal axis.
                        for (int p = 0; p < (bossdies || this is ArikanS || this is ArikanD ? 2 : 1); p++)
                        {
                            part = new Particle(position, Vector2.Zero, type, 40, 40, new Color(temp2, temp3), new Color(0f, 0f, 0f, temp4), colorbias, 150, new Vector2(0, 1), new Vector2(temp5 / 2, 1), p * (float)Math.PI / 4);
                            part.draw = true;
                            part.smoothcolor = true;
                            // The colorbias field is set again after construction, to 1 and 1.1
                            // here, so the two particles differ.
                            part.colorbias = 1f;
                            part = new Particle(position, Vector2.Zero, type, 40, 40, new Color(temp2, temp3), new Color(0f, 0f, 0f, temp4), colorbias, 160, new Vector2(1, 0), new Vector2(1, temp5 / 2), p * (float)Math.PI / 4);
                            part.draw = true;
                            part.smoothcolor = true;
                            part.colorbias = 1.1f;
                        }
                    }
                    if (bossdespawntimer == 15)
                    {
                        // Same pattern as the timer-0 rings, but larger (120), going from temp to
                        // white.
                        for (int p = 0; p < (bossdies || this is ArikanS || this is ArikanD ? 2 : 1); p++)
                        {
                            part = new Particle(position, Vector2.Zero, type, 120f, 120f, new Color(temp, temp3), new Color(1f, 1f, 1f, temp4), colorbias, 150, new Vector2(0, 1), new Vector2(temp5 / 2, 1), p * (float)Math.PI / 4);
                            part.draw = true;
                            part.smoothcolor = true;
                            part.colorbias = 1.2f;
                            // Advancing the angle by rotationspeed * 15 starts the ring as if it
                            // had already rotated for the 15 steps since timer 0.
                            part.angle += part.rotationspeed * bossdespawntimer;
                            part = new Particle(position, Vector2.Zero, type, 120f, 120f, new Color(temp, temp3), new Color(1f, 1f, 1f, temp4), colorbias, 160, new Vector2(1, 0), new Vector2(1, temp5 / 2), p * (float)Math.PI / 4);
                            part.draw = true;
                            part.smoothcolor = true;
                            part.colorbias = 1.3f;
                            part.angle += part.rotationspeed * bossdespawntimer;
                        }
                    }
                    if (bossdespawntimer <= 30 && !quickbossdies)
                    {
                        // Each call from 30 down adds an explosion; the fourth argument is 0.8 *
                        // t/60, e.g. 0.4 at 30.
                        BigExplosion(position, 500, 1f, 0.8f * (float)((float)bossdespawntimer / 60), temp);
                    }
                    if (bossdespawntimer == 30)
                    {
                        // A full-screen white particle that fades to temp at alpha 0;
                        // FullScreenParticle and an immediate Update are applied in the same call
                        // that creates it.
                        part = new Particle(position, Vector2.Zero, 5, 180f, 180f, Color.White, new Color(temp, 0f), 0f, 150, new Vector2(1, 1), new Vector2(1, 1), 0f);
                        part.draw = true;
                        part.smoothcolor = true;
                        part.FullScreenParticle();
                        part.Update();
                    }
                }
                // The window 20–25 covers six calls, so enemies that appear between them are
                // caught too.
                if (bossdespawntimer >= 20 && bossdespawntimer <= 25)
                {
                    if (!fakebossdie)
                    {
                        Scoring.ScoreOff();
                        // killsthisround is saved and restored, and scoring is turned off, so
                        // these forced kills change neither the score nor the kill count.
                        int preserved = killsthisround;
                        CollisionRadiusEnemy(position, 10000, 65535, -1, new int[] { }, true, 1.5f);
                        foreach (Enemy enemy in enemies)
                        {
                            if (!enemy.dead && !enemy.isFriendly)
                            {
                                // Disabled Virs and Dengrahx are skipped, as are dead, friendly
                                // enemies and the boss itself.
                                if (!(enemy is Virs) || !(enemy as Virs).disabled)
                                {
                                    if (!(enemy is Dengrahx) || !(enemy as Dengrahx).disabled)
                                    {
                                        if (enemy != this)
                                        {
                                            enemy.hitpoints = 0;
                                            enemy.Death();
                                        }
                                    }
                                }
                            }
                        }
                        Scoring.ScoreOn();
                        killsthisround = preserved;
                    }
                    ClearPandemoniumShots();
                    foreach (EnemyShot shot in enemyshots)
                    {
                        // Player-controlled shots are the only enemy shots left in place.
                        if (!shot.isPlayerControlled)
                        {
                            shot.delete = true;
                        }
                    }
                }
                // The main puff burst fires at 40, and again at 20 when bossdies, using the
                // green-to-blue colors chosen at 20.
                if (bossdespawntimer == 40 || (bossdespawntimer == 20 && bossdies))
                {
                    float puffamount = 1;
                    // puffamount 2 halves alpha and lifetimes and doubles the spoke step below
                    // from 36° to 72°, which gives 5 spokes instead of 10.
                    if (quickbossdies)
                    {
                        puffamount = 2;
                    }
                    float multihp = 1;
                    // Outside Mission mode with version below 3, lifetimes stretch by 1.6: 360
                    // becomes 576.
                    if (gamemode != GameMode.Mission && version < 3)
                    {
                        multihp *= 1.6f;
                    }
                    for (int i = 1; i < 24; i++)
                    {
                        float randangle = RandAngle();
                        // Even i values (2 to 22) add a soft puff; with bossdies a brighter sprite
                        // from the 64-pixel atlas cell at (640, 192) is layered on it.
                        if (i % 2 == 0)
                        {
                            Color color = Color.Lerp(temp, temp2, 1f - (float)i / 23f);
                            color = Color.Lerp(color, Color.White, 0.2f);
                            part = new Particle(position, Vector2.Zero, 1, 0f, (float)i / 4f, new Color(color, 0.05f / puffamount), Color.Black, RandUnit(), (int)MathHelper.Lerp(360f * multihp / puffamount, 240f * multihp / puffamount, (float)i / 23f));
                            part.rect = new Rectangle(212, 256, 256, 256);
                            part.rect.Inflate(-4, -4);
                            part.draw = true;

                            if (bossdies)
                            {
                                color = Color.Lerp(temp, temp2, 1f - (float)i / 23f);
                                color = Color.Lerp(color, Color.White, 0.2f);
                                part = new Particle(position, Vector2.Zero, 1, 0f, (float)i / 1f, new Color(color, 1f / puffamount), new Color(color, 0.3f), RandUnit(), (int)MathHelper.Lerp(360f * multihp / puffamount, 240f * multihp / puffamount, (float)i / 23f), Vector2.One, new Vector2(0, 1), RandAngle());
                                part.rect = new Rectangle(640, 192, 64, 64);
                                part.rect.Inflate(-2, -2);
                                part.draw = true;
                            }



                        }

                        if (i % 4 == 1)
                        {
                            if (bossdies)
                            {
                                if (bossdespawntimer == 80 && !quickbossdies && !(this is ArikanS) && !(this is ArikanD))
                                {
                                    part = new Particle(position, Vector2.Zero, 1, 0f, i, HSV(RandUnit(), 1f, 0.7f, 1f - (float)i / 23f), Color.Black, RandUnit(), 360, 7);
                                    part.draw = true;
                                }
                            }
                        }
                        for (int e = 0; e < 360; e += (int)(36f * puffamount))
                        {
                            // randspread falls in [-0.125, 0.125), so the speed is (i ± 0.125) *
                            // 0.2, e.g. about 4.6 at i=23.
                            float randspread = (float)(rand.NextDouble() - 0.5);
                            randspread /= 4;
                            Vector2 move = AngleToVector(MathHelper.ToRadians(e) + randangle) * ((float)(i) + randspread) * 0.2f;
                            move.Y *= 0.8f;
                            // The factor (sin(4a) + 3) / 4 ranges from 0.5 to 1, where a is the
                            // AngleTo result, so speed varies in four lobes around the circle.
                            move *= ((float)Math.Sin(AngleTo(Vector2.Zero, move) * 4) + 3) / 4;
                            part = new Particle(position, move * puffamount,  type, bossdies ? 0.6f : 0.4f, 0, Color.White, Color.Lerp(temp, temp2, 1f - (float)i/23f), (float)rand.Next(-10, 10), (int)((float)rand.Next(240, 360) * multihp / puffamount));
                            // Acceleration points against move and is scaled down by 360–499 and
                            // by multihp, so each spoke slows gradually.
                            part.acceleration = -move/(float)rand.Next(360,500)/multihp;
                            part.draw = true;
                            // Half of the time, with bossdies, a mirrored particle flies the
                            // opposite way with the color weight reversed.
                            if (rand.Next(0,2) == 0)
                            {
                                if (bossdies)
                                {
                                    part = new Particle(position, move *  puffamount * -1, type, 0.8f, 0.8f, Color.White, Color.Lerp(temp, temp2, (float)i / 23f), 0, (int)((float)rand.Next(240, 360) * multihp / puffamount), new Vector2(1, 0.5f), new Vector2(1, 0), MathHelper.ToRadians(e) + randangle);
                                    part.acceleration = -move / (float)rand.Next(360, 500) / multihp;
                                    part.draw = true;
                                }
                            }
                        }
                    }
                }


				// The boss is hidden from 30 on; the increment below means each call handles
				// exactly one step.
				if (bossdespawntimer >= 30) { donotdraw = true; }
				if (bossdespawntimer >= 150) { spawning = false; }
                bossdespawntimer++;
            }

            /// <summary>
            /// Knockback is multiplied by (1 - decay) squared on each call, e.g. a decay of 0.1
            /// gives 0.81. UpdateBase runs after the position and knockback changes.
            /// </summary>
            public virtual void Update()
            {
                position += speed;

                knockback *= (1f-knockbackdecay) * (1f - knockbackdecay);
                UpdateBase();
            }

            /// <summary>
            /// Empty hook that subclasses may override.
            /// </summary>
            public virtual void OnCameraChange(int move)
            { }

            /// <summary>
            /// Empty hooks, one for player shots and one for enemy shots, both given the blocking
            /// SpecialTile.
            /// </summary>
            public virtual void OnShotBlocked(PlayerShot shot, SpecialTile barrier)
            {
            }
            public virtual void OnShotBlocked(EnemyShot shot, SpecialTile barrier)
            {
            }
            public void Move(Vector2 move)
            {
                position += move;
                // Gehligrukai's targetpos and oldpos, and Vopila's two leg entries, shift by the
                // same move so they keep their offset from the body.
                if (this is Gehligrukai)
                {
                    (this as Gehligrukai).targetpos += move;
                    (this as Gehligrukai).oldpos += move;
                }
                if (this is Vopila)
                {
                    (this as Vopila).leg[0] += move;
                    (this as Vopila).leg[1] += move;
                }
            }
        }
    }
}
