/*
 * Runs an enemy's per-frame upkeep and its freeze and burn status effects. UpdateBase ages timers
 * and transient state: knockback decay, the throne countdown and aura, the delta aura rings,
 * freeze sparks, weapon-drop and speed particles, the damage flash, the recent-hit list, lava and
 * water contact, screen clamping and the scoring timer. Freeze and Burn only set stoptime,
 * burntime and burntype; UpdateBase reads stoptime for sparks and burntime for lava re-ignition,
 * and ApplyBurn counts burntime down and deals damage. The three colour methods pick effect
 * palettes from GetRandomHue when Randomized is set. UpdateBase increments frame partway through,
 * so checks above that step see the previous frame's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ICSharpCode.SharpZipLib.Zip;

namespace kitty
{
    public partial class Main
    {
        /// <summary>
        /// Every enemy that exists.
        /// </summary>
        public partial class Enemy
        {
            public void UpdateBase()
            {
                // Greljant skips this call, so for that type donewithrandomshots keeps whatever
                // value it already had.
                if (this is Greljant == false)
                {
                    donewithrandomshots = UpdateRandomShots();
                }

                // Knockback is shortened only while its length exceeds 20, by 0.5 per frame with
                // its direction kept; a length of 25 becomes 24.5, and anything at or below 20 is
                // left as it is here.
                if (Main.DistanceSq(Vector2.Zero, knockback) > 20 * 20)
                {
                    float knockbackamt = Main.Distance(Vector2.Zero, knockback);
                    knockbackamt -= 0.5f;
                    // The length is above 20 at this point, so normalizing never divides by zero
                    // before the vector is rescaled to the reduced length.
                    knockback.Normalize();
                    knockback *= knockbackamt;
                }

                if (Main.OnScreen(position, 50))
                {
                    // Counts only the frames on which OnScreen with a margin of 50 holds for the
                    // enemy's position.
                    endlessbossalivetime++;
                }

                if (thronetime > 0)
                {
                    // When the countdown reaches exactly zero, a sound plays and damagecolor is
                    // set to 255, which the fade further down lowers by 20 a frame, ending in 13
                    // frames.
                    thronetime--;
                    if (thronetime == 0)
                    {
                        Sound.Play("shutdown2", 0.8f, 1, true, position);

                        damagecolor = 255;
                    }
                }

                // The test runs after the decrement, so no throne aura particle is made on the
                // frame thronetime reaches zero.
                if (thronetime > 0 && noaura == false && isEnemy == true)
                {
                    if (deltaparticlesfollow == null)
                    {
                        deltaparticlesfollow = new List<Particle>();
                    }
                    // Every 6th frame adds one aura particle; a Gehligrukai whose throne flag is
                    // set gets a start size of 0 and uniform scale instead of the stretched shape.
                    if (frame % 6 == 0)
                    {
                        bool throneseglion = this is Gehligrukai && (this as Gehligrukai).throne;
                        Particle particle;

                        if (throneseglion)
                        {
                            particle = new Particle(position, Vector2.Zero, -1, 0, 1f * aurasize, new Color(0, 1f, 0), Color.TransparentWhite, 0, 30, Vector2.One, Vector2.One,
                                Main.RandAngle(), 3);
                        }
                        else
                        {
                            particle = new Particle(position, Vector2.Zero, -1, 1f * aurasize, 1.4f * aurasize, new Color(0, 1f, 0), Color.TransparentWhite, 0, 30, new Vector2(0.5f, 1), Vector2.One,
                                Main.RandAngle(), 3);
                        }
                        particle.rect = new Rectangle(961, 385, 62, 62);
                        particle.colorbias = 0.5f;
                        particle.draw = true;
                        deltaparticlesfollow.Add(particle);
                    }
                    // Walks backward so RemoveAt does not skip the next entry; surviving particles
                    // are pinned to the enemy each frame so they follow it.
                    for (int i = deltaparticlesfollow.Count() - 1; i >= 0; i--)
                    {
                        if (deltaparticlesfollow[i].delete)
                        {
                            deltaparticlesfollow.RemoveAt(i);
                        }
                        else
                        {
                            deltaparticlesfollow[i].position = position;
                        }
                    }
                }

                

                // Because && binds tighter than ||, this reads as (version 3 or deltaaura, with
                // aura allowed and isEnemy set) or either Arikan case; the Arikan cases bypass the
                // noaura and isEnemy checks.
                if ((version == 3 || deltaaura) &&
                    noaura == false && isEnemy == true ||
                    (this is ArikanS && version == 2 && (this as ArikanS).phase == 1 && hitpoints > 1) ||
                    (this is ArikanD && version == 2 && (this as ArikanD).phase == 1 && hitpoints > 1))
                {
                    // The hue argument falls by 1/360 each frame and repeats every 360 frames;
                    // shadowmetal enemies override it with white.
                    Color deltaparticlecolor = Main.HSV(1.5f - ((Main.totalframes % 360) / 360f), 1, 1 , 1);

                    if (shadowmetal == true)
                    {
                        deltaparticlecolor = Color.White;
                    }

                    // The two ring particles are made once and then reused every frame instead of
                    // being spawned again.
                    if (DeltaParticle == null)
                    {
                        DeltaParticle = new Particle[2];
                        for (int i = 0; i < 2; i++)
                        {
                            DeltaParticle[i] = new Particle(position + targetoffset, Vector2.Zero, 6,
                                0, 0, Color.Black, Color.Black,
                                0, brickheight, 3);
                        }
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        // f is each ring's phase in [0,1), with the two rings half a cycle apart;
                        // spin grows by 0.02 a frame, so f advances 0.01 and a full cycle takes
                        // 100 frames. With spin 0.5, ring 1 gets (0.25 + 0.5) % 1 = 0.75.
                        float f = ((deltaparticlespin / 2) + (i / 2.0f)) % 1;
                        // Alpha is 0 at f = 0, peaks at 0.75 at f = 0.5 and returns to 0 as f
                        // nears 1, so the wrap from the largest to the smallest size happens while
                        // the ring is invisible.
                        DeltaParticle[i].color = new Color(deltaparticlecolor, (float)(Math.Cos((f + 0.5f) * Math.PI * 2) * 0.5f + 0.5f) * 0.75f);
                        DeltaParticle[i].position = position + targetoffset;
                        // Scale grows linearly from 0.3 to 2.3 times aurasize across one cycle.
                        DeltaParticle[i].scale = Vector2.One * aurasize * (0.3f + (f * 2));
                        if (this is Virs || this is Dengrahx)
                        {
                            DeltaParticle[i].scale /= 1.3f;
                        }
                        // Clearing delete and rewinding currentframe each frame keeps the reused
                        // particles from finishing their lifetime.
                        DeltaParticle[i].delete = false;
                        DeltaParticle[i].currentframe = 0;
                        // i * 2 - 1 is -1 for ring 0 and 1 for ring 1, so the two rings turn in
                        // opposite directions at three times the spin value.
                        DeltaParticle[i].angle = deltaparticlespin * (i * 2 - 1) * 3;
                    }

                    deltaparticlespin += 0.02f;

                    // Virs and Dengrahx get no burst particles; they also get smaller rings and
                    // sparkles kept between 0.6 and 1.0 of the radius.
                    if (frame % 8 == 0 && !(this is Virs || this is Dengrahx))
                    {
                        new Particle(position + targetoffset, Vector2.Zero, 12, 4f * aurasize, 2f * aurasize, new Color(deltaparticlecolor, 0.5f), Color.TransparentBlack, 0, 50, new Vector2(1, 0), new Vector2(0, 1),
                            Main.RandAngle(), 5);
                    }

                    if (frame % 2 == 0)
                    {
                        float rng;

                        if (this is Virs || this is Dengrahx)
                        {
                            rng = (float)rand.NextDouble() * 0.4f + 0.6f;
                        }
                        else
                        {
                            rng = Main.RandUnit();
                        }

                        // The sparkle sits in a random direction at rng times aurasize times 30
                        // from the aura centre and drifts upward.
                        Particle lastrectparticle = new Particle(position + targetoffset + Main.AngleToVector(Main.RandAngle()) * rng * aurasize * 30 + targetoffset, new Vector2(0, -1.0f), 0, 0.3f, 0.3f, deltaparticlecolor, deltaparticlecolor, 0, 40, new Vector2(1, 1), new Vector2(0, 1), 0, 5);
                        // Picks one of two adjacent 64-pixel tiles, at x 0 or x 64.
                        lastrectparticle.rect = new Rectangle((Main.rand.Next(0, 2) * 64), 256, 64, 64);
                    }
                }
                // While frozen, each frame puts a spark at a random point inside one randomly
                // chosen collision circle.
                if (stoptime > 0)
                {
                    int rndcollidi = Main.rand.Next(0, collisionradius.Count());
                    bool decided = false;
                    Vector2 rndcollido = Vector2.Zero;
                    // Keeps drawing points in the square until one lies within distance 1 of the
                    // origin, then scales it by the chosen circle's radius.
                    while (decided == false)
                    {
                        rndcollido = new Vector2(RandUnit(), RandUnit());
                        if (DistanceSq(Vector2.Zero, rndcollido) <= 1) decided = true;
                    }
                    new Particle(position + collisionoffset[rndcollidi] + ((rndcollido) * collisionradius[rndcollidi]),
                        Vector2.Zero, 2, 2f, 0, new Color((float)Main.rand.NextDouble(), 1, 1), Color.White, RandUnit() * 10, 15);
                }

                // Everything below this line sees the incremented frame value.
                frame++;

                if (IsControlled())
                {
                    if (frame % 6 == 0)
                    {
                        // The five rolls are shared by both particles, so they start with the same
                        // velocity and their sizes stay in a 4 to 1 ratio (rng[2]/2 against
                        // rng[2]/8).
                        int[] rng = {Main.rand.Next(-15, 16),Main.rand.Next(-60, -10),Main.rand.Next(8, 20),Main.rand.Next(45, brickheight),Main.rand.Next(45, brickheight)};
                        new Particle(Main.player.position + new Vector2(0, -32),
                        new Vector2(rng[0] / 10.0f,rng[1] / 10.0f),
                        2, rng[2] / 2.0f, 0, Color.Black,
                            new Color((byte)rng[3],(byte)rng[4],(byte)0), (float)Main.rand.Next(-50, 50) / 10.0f, 30, 1);
                        new Particle(Main.player.position + new Vector2(0, -32),
                            new Vector2(rng[0] / 10.0f,rng[1] / 10.0f),
                            4, rng[2] / 8.0f, 0, Main.HSV(frame / 70.0f, 1, 1, 0.5f),
                            Main.HSV(frame / 70.0f, 1, 0.5f, 1), 0, 30, 2);
                    }
                }
                else
                {
                    if (frame % 6 == 0)
                    {
                        // Weapon-drop aura particles appear only when a drop is pending and the
                        // enemy is visible, hostile, allowed an aura and not in the Shadow
                        // background.
                        if (willdropweapon && weapondrop >= 0 && invisible == false && isFriendly == false && noaura == false && Main.bg.backgroundType != Main.BackgroundType.Shadow)
                        {
                            // p lies halfway between aurasize and 1; an aurasize of 3 gives p = 2.
                            float p = MathHelper.Lerp(aurasize, 1, 0.5f);
                            // Horizontal drift is -0.6 to 0.6 and vertical drift is 1.0 to 3.9
                            // times auradirection, both scaled by p.
                            Vector2 ppos = new Vector2(Main.rand.Next(-6, 7) / 10.0f, auradirection * Main.rand.Next(10, 40) / 10.0f) * p;
                            // With a single drop, weapondrop picks the palette: below 10 uses
                            // auracolors at weapondrop + 1, 10 to 99 uses the EX tables at
                            // weapondrop - 10 (12 gives index 2), and 100 or more uses the item
                            // powerup colours at weapondrop - 100. A second drop uses a cycling
                            // hue instead.
                            if (weapondrop2 == -1)
                            {
                                if (weapondrop < 10)
                                {
                                    new Particle(position + targetoffset,
                                        ppos, 4, p, 0,
                                        Color.Lerp(Main.auracolors[weapondrop + 1], Main.auracolors2[weapondrop + 1], Main.rand.Next(0, 10) / 100.0f),
                                        Main.auracolors2[weapondrop + 1], 0, 30, 2);
                                    new Particle(position + targetoffset,
                                        ppos, 2, p * 2, 0,
                                        new Color(Color.Lerp(Main.auracolors[weapondrop + 1],
                                            Main.auracolors2[weapondrop + 1], Main.rand.Next(0, 10) / 100.0f), (byte)120),
                                        new Color(Main.auracolors2[weapondrop + 1], (byte)0), 0, 30, 3);
                                }
                                else if (weapondrop < 100)
                                {
                                    new Particle(position + targetoffset,
                                        ppos, 4, p, 0,
                                        Color.Lerp(Main.auracolorsEX[weapondrop - 10],
                                            Main.auracolors2EX[weapondrop - 10], Main.rand.Next(0, 10) / 100.0f),
                                        Main.auracolors2EX[weapondrop - 10], 0, 30, 2);
                                    new Particle(position + targetoffset,
                                        ppos, 2, p * 2, 0,
                                        new Color(Color.Lerp(Main.auracolorsEX[weapondrop - 10],
                                            Main.auracolors2EX[weapondrop - 10], Main.rand.Next(0, 10) / 100.0f),
                                            (byte)120),
                                        new Color(Main.auracolors2EX[weapondrop - 10], (byte)0), 0, 30, 3);
                                }
                                else
                                {
                                    // The loop bound is rolled again on every check; the first
                                    // pass always runs, and the second runs only if that roll is
                                    // 2, giving one or two particles.
                                    for (int i = 0; i < Main.rand.Next(1, 3); i++)
                                    {
                                        new Particle(position + targetoffset,
                                        ppos, 5, p / 4, p / 4,
                                        new Color(Color.Lerp(Items.powerupcolors2[weapondrop - 100],
                                            Items.powerupcolors1[weapondrop - 100], Main.rand.Next(0, 10) / 100.0f),
                                            (byte)190),
                                        new Color(Items.powerupcolors1[weapondrop - 100], (byte)0), 0, 30,
                                        new Vector2(1, 1), new Vector2(0, 1), 0, 3);
                                    }
                                }
                            }
                            else
                            {
                                new Particle(position + targetoffset,
                                    ppos, 4, p, 0,
                                    Main.HSV(frame / 150.0f, 0.5f, 1, 1),
                                    Main.HSV(frame / 150.0f, 0.5f, 1, 1), 0, 30, 2);
                                new Particle(position + targetoffset,
                                    ppos, 2, p, 0,
                                    Main.HSV(frame / 150.0f, 1, 1, 0.5f),
                                    Main.HSV(frame / 150.0f, 1, 1, 0), 0, 30, 3);
                            }
                        }
                    }
                }
                // Every 3rd frame, an enemy whose basespeed is not 1 shows a crossed pair of
                // particles, tinted blue when basespeed is 0 and red otherwise.
                if (frame % 3 == 0)
                {
                    if (basespeed != 1)
                    {
                        Color c, c2;

                        if (basespeed == 0)
                        {
                            c2 = new Color((byte)128, (byte)128, (byte)255);
                            c = new Color((byte)255,(byte)255,(byte)255);
                        }
                        else
                        {
                            c2 = new Color((byte)255, (byte)128, (byte)128);
                            c = new Color((byte)255, (byte)255, (byte)255);
                        }

                        float dir = Main.RandAngle();
                        new Particle(position + targetoffset, Vector2.Zero, 12,
                            0, 2f * aurasize, c, c2, 2, 10,
                            new Vector2(1, 0.5f), new Vector2(1, 0), dir, 5);
                        // The second particle is turned 90 degrees from the first, forming the
                        // cross.
                        new Particle(position + targetoffset, Vector2.Zero, 12,
                            0, 2f * aurasize, new Color((byte)255, (byte)255, (byte)255), c, 2, 10,
                            new Vector2(1, 0.5f), new Vector2(1, 0), dir + (float)(Math.PI / 2.0), 5);
                    }
                }

                // Any remaining flash also clears moltenpercent, so code that sets the molten glow
                // zeroes damagecolor at the same time. A flash of 255 steps down 235, 215, and so
                // on to 15, then 0.
                if (damagecolor >= 20) { damagecolor -= 20; moltenpercent = 0; }
                else if (damagecolor > 0) { damagecolor = 0; moltenpercent = 0; }
                // From 1, the molten glow lasts 120 frames.
                if (moltenpercent > 0) moltenpercent -= 1.0f / 120.0f;

                hitthisframe = false;

                // Despawn is called, but the rest of this update still runs for this frame.
                if (hitpoints <= 0)
                {
                    Despawn();
                }

                movedonconveyorinstandardcollision = false;

                // After 500 frames, a real Dayelo has a 1 in 200 chance each frame of being
                // removed and put through Death.
                if (frame > 500 && isDayelo && !isDayeloFake && rand.Next(0, 200) == 0)
                {
                    Despawn();
                    hitpoints = 0;
                    Death();
                }

                // hitby and hittime are parallel lists indexed together; an entry expires once it
                // is older than 45 frames or its hitby value is negative. Walking backward keeps
                // RemoveAt from skipping entries.
                for (int i = hitby.Count() - 1; i >= 0; i--)
                {
                    hittime[i]++;
                    if (hittime[i] > 45 || hitby[i] < 0)
                    {
                        hittime.RemoveAt(i);
                        hitby.RemoveAt(i);
                    }
                }

                if (IsUnderWater(position))
                {
                    if (waterIsLava == true &&
                        lavaimmune == false &&
                        invincible == false &&
                        dead == false && spawning == false)
                    {
                        // Lava burns apply only below version 3 or in Mission mode.
                        if (this.version < 3 || Main.gamemode == GameMode.Mission)
                        {
                            // burntime % 50 is 0 when not burning and at each 50-frame step of a
                            // burn, so contact starts a burn and re-applies it while ApplyBurn
                            // counts down from 200.
                            if (burntime % 50 == 0 && shadowmetal == false)
                            {
                                Burn(200, new int[] { -1 });
                                Damage(position + new Vector2(0, 50), 5, -1, new int[] { -1 }, false, 1, false, 1, new Vector2(0, -1), 0);
                                // Setting moltenpercent to 1 together with damagecolor 0 keeps the
                                // fade step from clearing the glow on the next frame.
                                moltenpercent = 1;
                                damagecolor = 0;
                            }
                        }
                    }
                    // underwater records the previous state, so a splash happens only on the frame
                    // the enemy enters (false) or leaves (true) the water, and only if splashsize
                    // is positive.
                    if (underwater == false)
                    {
                        underwater = true;
                        if (splashsize > 0)
                        {
                            WaterSplash(position.X, aurasize * splashsize, false);
                        }
                    }
                }
                else
                {
                    if (underwater == true)
                    {
                        underwater = false;
                        if (splashsize > 0)
                        {
                            WaterSplash(position.X, aurasize * splashsize, true);
                        }
                    }
                }

                if ((this is Kazaader) == false && (this is Eadrarm) == false)
                {
                    // Kazaader and Eadrarm are not kept on screen.
                    KeepOnScreen();
                }

                if (scoringexploittime > 0)
                {
                    // When this timer runs out, score is quartered once.
                    scoringexploittime--;
                    if (scoringexploittime == 0)
                    {
                        score /= 4;
                    }
                }
            }

            /// <summary>
            /// Sets stoptime to time, halved for bosses. Immune enemies return early and leave
            /// stoptime unchanged. Any previous stoptime is replaced, even by a shorter one. A
            /// critical marker and sound appear only if the enemy was not already frozen. The
            /// freeze sounds play only if the remaining time is under half the new time: with time
            /// 100, a stoptime of 40 plays them and 60 does not.
            /// </summary>
            public void Freeze(int time)
            {
                if (shadowmetal == true ||
                    invincible == true ||
                    freezeimmune == true)
                {
                    return;
                }
                if (isBoss)
                    time /= 2;
                if (stoptime == 0 && criticalmessagewhenfrozen)
                {
                    Sound.Play("shutdown2", 0.5f, 1, true, position);
                    new ParticleGuard(position, 1, ParticleGuard.PType.Critical);
                }
                if (stoptime < time / 2)
                {
                    Sound.Play("shortlaser1", 1, 1);
                    Sound.Play("tick", 1, 0);
                    Sound.Play("shortlaser2", 1, 1);
                    Sound.Play("yolomowalk", 1, 1);
                    Sound.Play("shing", 1, 1);
                }
                stoptime = time;
            }
            /// <summary>
            /// Sets burntime and replaces burntype, after immune enemies return early. A
            /// burn-resistant enemy has its time halved unless it is a boss outside Mission mode,
            /// and every boss is halved again. From 200, a resistant boss gets 100 outside Mission
            /// mode and 50 in it. Sounds play only if the current burn has less than half the new
            /// time left.
            /// </summary>
            public void Burn(int time, int[] shottypes)
            {
                if (shadowmetal == true ||
                    invincible == true ||
                    burnimmune == true)
                {
                    return;
                }
                if(burnresistant == true)
                {
                    if (isBoss == false || Main.gamemode == GameMode.Mission)
                    {
                        time /= 2;
                    }
                }
                if (isBoss == true)
                    time /= 2;
                if (burntime < time / 2)
                {
                    Sound.Play("flame", 0.8f, 1);
                    Sound.Play("explode", 0.8f, 1);
                    Sound.Play("explode", 0.8f, 0.5f);
                }
                burntime = time;
                burntype = shottypes;
            }
            /// <summary>
            /// Each call makes a flame particle pair at a random point inside one collision circle
            /// and lowers burntime by one. Every 30th value of burntime, or every 15th for a Gertar
            /// whose enemytype is 1, it deals 3 damage at that point using burntype and logs the
            /// hit in collisioninfo. Counting from 200, damage lands at 180, 150 and so on down to
            /// 0. A flame sound plays every 15 frames, with volume set by how close the player is.
            /// </summary>
            public virtual void ApplyBurn()
            {

                int rndcollidi = Main.rand.Next(0, collisionradius.Count());
                bool decided = false;
                Vector2 rndcollido = Vector2.Zero;
                while (decided == false)
                {
                    rndcollido = new Vector2(RandUnit(), RandUnit());
                    if (DistanceSq(Vector2.Zero, rndcollido) <= 1) decided = true;
                }
                new Particle(position + collisionoffset[rndcollidi] + (rndcollido * collisionradius[rndcollidi]),
                    new Vector2(0, -3.0f), 5, 0.5f, 0.5f,
                    new Color((byte)255, (byte)255, (byte)0), Color.Red, 0, 20, new Vector2(0.3f, 1), new Vector2(0, 1), 0);
           
                new Particle(position + collisionoffset[rndcollidi] + (rndcollido * collisionradius[rndcollidi]),
                    new Vector2(0, -3.0f), 5, 0.5f, 0f,
                    Color.White, Color.White, 0, 10, new Vector2(0.3f, 1), new Vector2(0, 1), 0);
                int timedamagemodulo = 30;
                if (this is Gertar)
                {
                    if (enemytype == 1)
                    {
                        timedamagemodulo = 15;
                    }
                }
                burntime--;
                if (burntime % timedamagemodulo == 0)
                {
                    Main.collisioninfo.Add("burndamage:1");
                    Damage(position + collisionoffset[rndcollidi]
                        + (rndcollido * collisionradius[rndcollidi]),
                        3, -1, burntype, true, 0.5f, false, 0, Vector2.Zero, -1);
                    moltenpercent = 0.5f;
                    damagecolor = 0;
                }
                if (burntime % 15 == 0)
                {
                    Sound.Play("flame", Sound.GetVolumeMultPlayerProximity(position, 200, 400) * 0.5f, 0.8f + (RandUnit() * 0.2f));
                }
            }
            /// <summary>
            /// When Randomized is set, returns one of the first five FireColor values, using the
            /// random hue times 2000 modulo 5, truncated to an int; otherwise it returns Orange.
            /// </summary>
            public virtual ParticleSp.FireColor FireColor()
            {
                if (Randomized)
                {
                    return (ParticleSp.FireColor)((int)((GetRandomHue() * 2000) % 5));
                }
                return ParticleSp.FireColor.Orange;
            }
            /// <summary>
            /// When Randomized is set, returns one of the first three WaterColor values, using hue
            /// times 2000 modulo 3, truncated to an int; otherwise it returns Blue.
            /// </summary>
            public virtual ParticleSp.WaterColor WaterColor()
            {
                if (Randomized)
                {
                    return (ParticleSp.WaterColor)((int)((GetRandomHue() * 2000) % 3));
                }
                return ParticleSp.WaterColor.Blue;
            }
            /// <summary>
            /// Returns true only when Randomized is set and the random hue times 46370, taken as a
            /// float, is an exact multiple of 3.
            /// </summary>
            public virtual bool UseCustomFireColor()
            {
                if (Randomized)
                {
                    if (((GetRandomHue() * 46370) % 3) == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
