/*
 * Runs a floating electric boss that alternates between a timed move phase and one of four timed
 * attacks. Its inverted form also has a dive attack that tracks the player. Update steps a state
 * machine kept in movetype, attacking, attacknum, timer and the drill flags. It adds minions and
 * bolts to the shared enemies list and sets the shared nextversion before building each minion;
 * the constructor reads the same value for the boss. While a Hixant exists, the boss only calls
 * UpdateBase and skips its health bar, first-time setup and flash tint. The Hixant part draws a
 * trailing overclock sprite and handles hits only in database mode.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace kitty
{
    public partial class Main : Game
    {
        /// <summary>
        /// Boss with two forms: version 0, and version 4 for the inverted one. Hitpoints, minion
        /// spawns, bolt counts, drops and contact damage all branch on version &gt; 0.
        /// </summary>
        public class Krijyl : Enemy
        {
            Texture2D tex;
            /// <summary>
            /// Frame index into a 4x4 sheet of 256-pixel cells. It is advanced by spinspeed and
            /// kept in [0, 16), so Draw's % 4 and / 4 pick the column and row.
            /// </summary>
            float spinanimation = 0;
            /// <summary>
            /// -1 means a new move is chosen on the next step; the picker only ever sets 0.
            /// </summary>
            int movetype;
            int timer;
            /// <summary>
            /// Starts true, so the first steps run an attack before any move. For version 0 that is
            /// attacknum 2. For the inverted form Update also sets isdrilling, so the dive runs
            /// first.
            /// </summary>
            bool attacking = true;
            int attacknum = 2;

            Color flashcolor;
            /// <summary>
            /// Climbs by 1/6 per frame and wraps at 1. Draw tints only while it is below 0.5, so an
            /// active flash is on for 3 frames and off for 3.
            /// </summary>
            float flashtimer;
            bool flash;

            /// <summary>
            /// Update eases this toward spinspeedtarget, but the dive code overwrites it directly
            /// to spin up and down.
            /// </summary>
            float spinspeed = 0.3333333f;
            float spinspeedtarget = 0.3333333f;

            /// <summary>
            /// Multiplier on each step's approach to movetarget. It is reset to 0 when a new target
            /// is picked and ramps back to 1.
            /// </summary>
            float movespeed;
            /// <summary>
            /// X is kept with camera subtracted, and the movement code adds camera back.
            /// Vector2.Zero means there is no target and stops movement.
            /// </summary>
            Vector2 movetarget;

            /// <summary>
            /// candrill allows a dive in the current move phase. isdrilling marks a dive in
            /// progress and stays true after it ends until the next move is picked. drillcollided
            /// splits the dive into its descent and recovery halves.
            /// </summary>
            bool candrill;
            bool isdrilling;
            bool drillcollided;

            /// <summary>
            /// Counts how many quarter-health drops have been paid out, plus one. The damage check
            /// compares hitpoints against hitpointmax minus itemdropnum quarters.
            /// </summary>
            int itemdropnum = 1;

            SoundEffectInstance sound;

            public Krijyl(int type, int subtype, Vector2 spawnposition, bool layer) : base()
            {
                // Any positive upgrade version is forced to 4. Init then gives 600 + 4 * 80 = 920
                // hitpoints instead of 600.
                version = GetUpgradeVersion(nextversion);
                if (version > 0) version = 4;
                if (version == 0)
                    tex = Content.Load<Texture2D>("bosses/krijyl");
                else
                    tex = Content.Load<Texture2D>("bosses/krijylinvert");
                enemytype = type;
                position = spawnposition;
                spinanimation = 0;
                Init();
                processoffscreen = true;
                candrill = false;
                isdrilling = false;
                diesfrombottom = false;
                diesfromtop = false;

                // layer puts the boss at the front of the shared enemies list instead of the end.
                if (layer)
                    enemies.Insert(0, this);
                else enemies.Add(this);
            }
            bool initialized;
            public override void Init()
            {
                hitpoints = 600 + version * 80;
                collisionradius[0] = 50;
                score = 500;

                // Moves the spawn position through FindSpawnPoint before base.Init runs. The
                // constructor's position is only a starting guess.
                position = FindSpawnPoint(position, true);

                base.Init();
            }
            public override void InitBoss()
            {
                // The health bar is only made in mission mode and only when no Hixant is present.
                if (!HixantExists() && gamemode == GameMode.Mission)
                {
                    if (version == 0)
                        CreateHealthBar("Krijyl");
                    else
                        CreateHealthBar("Invert Krijyl");
                }

                base.InitBoss();
            }
            public override void Spawning()
            {
                // Spawn-in lasts 20 frames. Draw uses spawnframe / 20 to stretch the sprite from
                // thin and tall to normal size.
                spawnframe++;
                if (spawnframe >= 20)
                    spawning = false;
            }
            public override void Death()
            {
                // The achievement counts only when Cheats.AllowSave passes and deathdelay is
                // positive. The buzz loop is stopped first so it does not outlive the boss.
                if (Cheats.AllowSave() && deathdelay > 0)
                    achievements.Add("krijyl", 1);
                if (sound != null)
                    sound.Stop();
                base.Death();
            }
            public override void DeSpawning()
            {
                BossDespawning();
            }
            bool angry;
            int numspawns;

            /// <summary>
            /// While positive, the move and attack logic and movement toward movetarget are paused.
            /// Knockback still moves the boss.
            /// </summary>
            int stuntimer;
            public override void Update()
            {
                // First-time setup waits until no Hixant exists. That ordering also ensures sound
                // is set before the volume and pan code further down reads it.
                if (!initialized && !HixantExists())
                {
                    initialized = true;
                    sound = Sound.Play("buzz", 0, 0, false, Vector2.Zero, true);
                    // The inverted form opens with a dive toward a point 80 pixels below itself.
                    // attacking is already true from the field, so the dive branch takes over on
                    // the next step.
                    if (version > 0)
                    {
                        candrill = true;
                        isdrilling = true;
                        timer = 0;
                        movetarget = position + new Vector2(0, 80);
                        movetarget.X -= camera;
                    }
                }

                // Closes a tenth of the gap each frame. For example, from 3 toward 0.333 it drops
                // to about 2.73 on the next frame.
                spinspeed += (spinspeedtarget - spinspeed) / 10;
                spinanimation += spinspeed;
                if (spinanimation >= 16)
                    spinanimation -= 16;

                // Quarter-health drop. With 600 max hitpoints the thresholds are 450, 300, 150 and
                // 0. It fires only on a frame the boss was hit while not attacking, so a threshold
                // crossed during an attack waits for the next such hit.
                if (hitpoints < hitpointmax - itemdropnum * hitpointmax / 4f
                    && !attacking && hitthisframe)
                {
                    // Near-zero knockback cannot be normalized into a direction, so it becomes
                    // straight up before being scaled to length 10.
                    if (Distance(Vector2.Zero, knockback) < 0.1f)
                        knockback = new Vector2(0, -1);
                    knockback.Normalize();
                    knockback *= 10;

                    Sound.Play("explode2", 1);
                    ShakeScreen(30, 20);
                    for (int i = 0; i < 90; i++)
                    {
                        float r = (float)rand.NextDouble();
                        ParticleSp ps = new ParticleSp(ParticleSpType.Fire);
                        ps.position = position;
                        ps.speed = AngleToVector(RandAngle()) * (float)rand.NextDouble() * 4 * (2 - r);
                        ps.scale = Vector2.One * ((float)rand.NextDouble() * 5 + 1);
                        ps.angle = RandAngle();
                        ps.deletetime = (int)(rand.Next(10, 50) * r + 1);
                        ps.scaleadd = ps.scale / (-rand.Next(15, 50)) * r;
                    }
                    Sound.Play("gravity", 1, 1);

                    // Drops weapon 11 with half of maxammo. The last argument is 6 for the
                    // inverted form and 2 otherwise.
                    new Items.WeaponPickup(FindSpawnPoint(position, false), 11, maxammo / 2, false, version > 0 ? 6 : 2);
                    itemdropnum++;
                    timer = 0;

                    // Pauses the state machine for brickheight frames and restarts the phase
                    // timer.
                    stuntimer = brickheight;
                }

                if (HixantExists())
                    UpdateBase();
                else
                {
                    // Number of logic steps run this frame. It is 1 while diving. It is 2 when
                    // angry and moving. When angry and attacking it is 2 only for the inverted
                    // form, and then only on every third frame. Each extra step advances timers
                    // and movement again.
                    int numframes = 1;
                    if (isdrilling)
                        numframes = 1;
                    else if (angry)
                    {
                        if (!attacking)
                            numframes = 2;
                        else if (version > 0)
                        {
                            if (frame % 3 == 0)
                                numframes = 2;
                        }
                    }

                    if (stuntimer > 0)
                        stuntimer--;

                    for (int n = 0; n < numframes; n++)
                    {
                        // Move phase. It only runs when no attack is active and the boss is not
                        // stunned.
                        if (!attacking && stuntimer == 0)
                        {
                            if (movetype == -1)
                            {
                                // rand.Next(0, 1) returns 0, so movetype becomes 0 and the move
                                // branch below runs.
                                movetype = rand.Next(0, 1);
                                timer = 0;

                                if (version > 0)
                                {
                                    // The inverted form adds a 10-hitpoint Indmai each move phase
                                    // while fewer than 5 Indmai are in the list. Each one carries
                                    // weapon 7 with a sixth of maxammo.
                                    int indmaicount = 0;
                                    for (int j = 0; j < enemies.Count; j++)
                                        if (enemies[j] is Indmai)
                                            indmaicount++;
                                    if (indmaicount < 5)
                                    {
                                        // nextversion is shared state. It is set before each
                                        // minion is constructed, the same way this class's
                                        // constructor reads it through GetUpgradeVersion.
                                        nextversion = 0;
                                        Indmai im = new Indmai(1, 0, position, true);
                                        im.SetOptionNum(rand.Next(0, 2) * 4);
                                        im.willdropweapon = true;
                                        im.weapondrop = 7;
                                        im.ammodrop = maxammo / 6;
                                        im.healthchance = 0;
                                        im.genericammodrop = 0;
                                        im.hitpoints = 10;
                                        im.hitpointmax = 10;
                                    }
                                }

                                drillcollided = false;
                                // A 50% chance to allow a dive, for the inverted form only. The
                                // chance is refused when the previous phase was a dive, because
                                // isdrilling is still true here, so two dives never run back to
                                // back.
                                if (version > 0 && rand.Next(0, 2) == 0 && !isdrilling)
                                    candrill = true;
                                else
                                    candrill = false;
                                isdrilling = false;
                            }
                            if (movetype == 0)
                            {
                                // First move phase at or below half health. It fires 16 bolts from
                                // a ring of radius 800 inward to a point 64 pixels above the boss
                                // and sets angry, which doubles move speed and turns on
                                // afterimages.
                                if (timer == 0 && hitpoints <= hitpointmax / 2 && !angry)
                                {
                                    Sound.Play("lightning", 0.7f, 1);
                                    Sound.Play("lightning", 0.7f, 0);
                                    Sound.Play("lightning", 0.7f, -1);

                                    Sound.Play("zap", 0.3f, -1);
                                    Sound.Play("zap", 0.3f, -0.9f);
                                    Sound.Play("zap", 0.3f, -0.8f);

                                    for (int j = 0; j < 16; j++)
                                        new KrijylBolt(position + new Vector2(0, -64) + AngleToVector((float)j / 16 * (float)Math.PI * 2) * 800,
                                            position + new Vector2(0, -64), 20, true, false, false, this);
                                    BigExplosion(position + new Vector2(0, -64), 30, 0.2f, 0.4f, Color.Red);
                                    ShakeScreen(30, 20);
                                    angry = true;
                                    // Holding the current position as the target keeps the boss
                                    // still for this phase.
                                    movetarget = position;
                                    movetarget.X -= camera;
                                    // The next attack is chosen by incrementing attacknum, so 0
                                    // here makes the first angry attack the bolt ring (1).
                                    attacknum = 0;
                                    candrill = false;
                                }
                                else if (timer == 0)
                                {
                                    bool goodpos = false;
                                    // Tries up to 1000 random targets. If all fail, the last
                                    // candidate tried is used anyway.
                                    for (int j = 0; j < 1000 && !goodpos; j++)
                                    {
                                        goodpos = true;
                                        if (inDatabase)
                                            movetarget.X = rand.Next(10, playwidth - 10) + camera;
                                        else
                                        {
                                            // Outside database mode the target X is drawn from the
                                            // half of the zoom-scaled screen width opposite the
                                            // half the boss is on.
                                            if (position.X < screenwidth / 2)
                                                movetarget.X = rand.Next((int)(screenwidth / camerazoom) / 2 + 10, (int)(screenwidth / camerazoom));
                                            else
                                                movetarget.X = rand.Next(0, (int)(screenwidth / camerazoom) / 2 - 10);
                                        }
                                        movetarget.X -= camera;
                                        movetarget.Y = rand.Next(100, (int)(screenheight / camerazoom) - 200) + cameray;
                                        if (inDatabase)
                                            movetarget.Y = rand.Next(50, playheight - 50);

                                        // Rejects a target if terrain lies anywhere in the 41x41
                                        // square around it.
                                        for (int k = -20; k <= 20; k++)
                                            for (int k2 = -20; k2 <= 20; k2++)
                                                if (TerrainCheck(movetarget + new Vector2(k, k2)))
                                                    goodpos = false;

                                        if (goodpos)
                                        {
                                            List<Vector2> checkpositions = new List<Vector2>();
                                            checkpositions.Add(player.positioncenter());

                                            Vector2 worldtarget = movetarget;
                                            worldtarget.X += camera;
                                            Vector2 vec = worldtarget - position;
                                            float dist = Distance(Vector2.Zero, vec);
                                            vec = AngleToVector(AngleTo(Vector2.Zero, vec));

                                            // Walks the straight line to the target in 15-pixel
                                            // steps and rejects it if any step comes within 100
                                            // pixels of the player's center. DistanceSq is
                                            // compared against 100 * 100 to avoid a square root.
                                            for (int d = 0; d < dist; d += 15)
                                                for (int k = 0; k < checkpositions.Count; k++)
                                                    if (DistanceSq(position + vec * d, checkpositions[k]) < 100 * 100)
                                                        goodpos = false;
                                        }
                                    }

                                    // Restarts the 0-to-1 speed ramp so each new move eases in.
                                    movespeed = 0;
                                }

                                // A dive starts when the boss is within 60 pixels of the player
                                // horizontally and more than 30 pixels above. It targets the
                                // player's X and center Y and takes over this step as an attack.
                                if (candrill && Math.Abs(position.X - player.positioncenter().X) < 60 && position.Y < player.position.Y - 30)
                                {
                                    attacking = true;
                                    isdrilling = true;
                                    timer = 0;
                                    movetarget.X = player.position.X - camera;
                                    movetarget.Y = player.positioncenter().Y;
                                }

                                // A move phase lasts 110 steps, then hands off to the next attack
                                // in the cycle 0, 1, 2, 3. Starting from attacknum 2, version 0
                                // attacks in the order 2, 3, 0, 1, 2 and so on.
                                if (timer >= 110)
                                {
                                    timer = 0;
                                    attacking = true;
                                    if (attacknum == -1)
                                        attacknum = 1;
                                    else
                                    {
                                        attacknum++;
                                        if (attacknum > 3)
                                            attacknum = 0;
                                    }

                                    movetype = -1;
                                }
                            }

                            timer++;
                        }
                        else if (attacking)
                        {
                            if (isdrilling)
                            {
                                float lowvol, highvol;
                                // The low layer ramps in over the first 80 steps of the wind-up,
                                // capped at 1. After impact the high layer fades out over 120
                                // steps. For example, at 60 steps after impact highvol is 0.5.
                                if (!drillcollided)
                                {
                                    lowvol = (float)timer / 80;
                                    if (lowvol > 1)
                                        lowvol = 1;
                                    highvol = 1;
                                }
                                else
                                {
                                    lowvol = 1;
                                    highvol = 1 - (float)timer / 120;
                                }
                                // Every third step plays three laser1 copies at different
                                // settings, using the two volumes computed above.
                                if (timer % 3 == 0)
                                {
                                    Sound.Play("laser1", highvol, lowvol, true, position);
                                    Sound.Play("laser1", highvol * 0.7f, lowvol - 1, true, position);
                                    Sound.Play("laser1", highvol, lowvol / 2 - 1, true, position);
                                }
                                if (!drillcollided)
                                {
                                    flash = true;
                                    flashcolor = Color.White;
                                    // Wind-up: over 80 steps spin rises from 0.3 to 3 while the
                                    // boss drifts up at speed.Y -1 and flashes white.
                                    if (timer < 80)
                                    {
                                        spinspeed = MathHelper.Lerp(0.3f, 3, (float)timer / 80);

                                        speed.Y = -1;
                                        drillcollided = false;
                                    }
                                    else
                                    {
                                        if (timer == 80)
                                            Sound.Play("lightning", 1, 1, true, position);

                                        spinspeed = 3;
                                        flash = false;
                                        // Vertical motion comes from speed.Y here. Only X follows
                                        // movetarget while diving.
                                        speed.Y = 15;

                                        // Ground checks start once the boss is within 150 pixels
                                        // of the target height. They test a 41x15 box centered 90
                                        // pixels below the boss and restart timer for the
                                        // recovery.
                                        if (position.Y > movetarget.Y - 150)
                                        {
                                            for (int k2 = -20; k2 <= 20; k2++)
                                                for (int k = -7; k <= 7; k++)
                                                    if (TerrainCheckCamera(position + new Vector2(k2, k + 90)))
                                                    {
                                                        drillcollided = true;
                                                        timer = 0;
                                                    }
                                        }

                                        if (drillcollided)
                                        {
                                            BigExplosion(position, 20, 0.5f, 0.3f, Color.Aqua);
                                            ShakeScreen(30, 15);

                                            Sound.Play("lightning", 1, -1, true, position);
                                            Sound.Play("lightning", 1, 0.2f, true, position);

                                            // On impact, 11 rows of bolts go to each side, 22 in
                                            // all. Their third argument is random 120 to 199,
                                            // scaled up to about 1.83 times toward the outer rows
                                            // and then by 0.4. For example, row 0 gets 48 to 79.
                                            for (int j = -5; j <= 5; j++)
                                                for (int k = -1; k <= 1; k += 2)
                                                    new KrijylBolt(position + new Vector2(0, j * 20),
                                                        position + new Vector2(k * 1000, j * 70 + rand.Next(-30, 30)) * 0.4f,
                                                        (int)(rand.Next(120, 200) * MathHelper.Lerp(1, 2, Math.Abs((float)j / 6)) * 0.4f), true, true, false, this);
                                        }
                                    }
                                }
                                else
                                {
                                    // Recovery: over 120 steps spin slows from 3 back to 0.3 and
                                    // vertical speed is zeroed. After that the next step is a new
                                    // move pick.
                                    if (timer < 120)
                                    {
                                        spinspeed = MathHelper.Lerp(3, 0.3f, (float)timer / 120);

                                        speed.Y = 0;
                                    }
                                    else
                                    {
                                        spinspeed = 0.3f;
                                        attacking = false;
                                        movetype = -1;
                                    }
                                }
                            }
                            else
                            {
                                if (attacknum == 0)
                                {
                                    if (timer == 0)
                                    {
                                        flash = true;
                                        flashcolor = Color.Yellow;
                                    }
                                    // Minion burst. Each step from timer 40 until brickheight adds
                                    // a Disaro, thrown outward mostly sideways with an upward bias
                                    // (x * 7, y * 2 - 2).
                                    if (timer >= 40 && timer < brickheight)
                                    {
                                        Vector2 vec = AngleToVector(RandAngle());
                                        vec.X *= 7;
                                        vec.Y *= 2;
                                        vec.Y -= 2;

                                        bool dospawn = false;
                                        // The inverted form adds at most one special type-1 Disaro
                                        // at timer 50, and only while fewer than 2 living ones
                                        // exist. That minion drops weapon 2 with half of maxammo.
                                        if (version > 0)
                                            if (timer == 50)
                                            {
                                                int disarocount = 0;
                                                foreach (Enemy e in enemies)
                                                    if (e is Disaro && e.enemytype == 1 && e.hitpoints > 0)
                                                        disarocount++;
                                                if (disarocount < 2)
                                                    dospawn = true;
                                            }

                                        Disaro ds;
                                        if (!dospawn)
                                        {
                                            nextversion = 0;
                                            // Regular minions alternate version between bursts by
                                            // the parity of numspawns. The inverted boss raises
                                            // each by one. A version-1 minion from the normal boss
                                            // drops weapon 9.
                                            if (numspawns % 2 == 1)
                                                nextversion = 1;
                                            if (version > 0)
                                                nextversion++;

                                            ds = new Disaro(0, 0, position, true);
                                            if (ds.version == 1 && version == 0)
                                                ds.weapondrop = 9;
                                        }
                                        else
                                        {
                                            nextversion = 0;
                                            dospawn = true;

                                            ds = new Disaro(1, 0, position, true);
                                            ds.weapondrop = 2;
                                        }
                                        ds.spawnframe = 18;
                                        ds.knockback = vec;
                                        ds.healthchance = 0;
                                        ds.ammochance = 0;
                                        ds.hitpoints = 15;
                                        ds.hitpointmax = 15;
                                        ds.willdropweapon = false;
                                        ds.processoffscreen = true;

                                        if (timer % 5 == 0)
                                        {
                                            Sound.Play("shot1", 0.8f, 0.5f);
                                            Sound.Play("laser1", 0.8f, 1);
                                        }

                                        // Counts living hostile, non-friendly enemies against a
                                        // cap of 15, or 10 in database mode.
                                        int max = 15;
                                        if (inDatabase)
                                            max = 10;
                                        int count = 0;
                                        foreach (Enemy e in enemies)
                                        {
                                            if (e.isEnemy && !e.isFriendly && e.hitpoints > 0)
                                                count++;
                                        }
                                        // Every third step, while under the cap, the minion
                                        // carries an ammo drop: a fifth of maxammo, a seventh for
                                        // the inverted form, or a half for the special minion.
                                        // Database mode turns the drop off.
                                        if ((timer % 3 == 0 && count < max) || dospawn)
                                        {
                                            ds.willdropweapon = true;
                                            if (version > 0)
                                                ds.ammodrop = maxammo / 7;
                                            else
                                                ds.ammodrop = maxammo / 5;
                                            if (dospawn)
                                                ds.ammodrop = maxammo / 2;
                                            if (inDatabase)
                                                ds.willdropweapon = false;
                                        }
                                        else
                                        {
                                            // The other minions get 1 hitpoint and deathcollision.
                                            ds.hitpoints = 1;
                                            ds.deathcollision = true;
                                        }
                                    }
                                    if (timer == 70)
                                        flash = false;

                                    // The burst attack ends at 90 steps and advances numspawns,
                                    // which flips the next burst's minion version.
                                    if (timer >= 90)
                                    {
                                        attacking = false;
                                        numspawns++;
                                    }
                                }
                                else if (attacknum == 1)
                                {
                                    // Bolt ring attack. It opens with one bolt from 800 pixels
                                    // above down to the charge point 64 pixels above the boss,
                                    // then flashes red at step 15.
                                    if (timer == 0)
                                    {
                                        new KrijylBolt(position + new Vector2(0, -800), position + new Vector2(0, -64), 15,
                                            true, false, true, this);
                                        Sound.Play("laser1", 1, 0, true, position);
                                        Sound.Play("laser1", 1, -1, true, position);
                                    }
                                    if (timer == 15)
                                    {
                                        flash = true;
                                        flashcolor = Color.Red;
                                    }
                                    // At step 70 it fires 10 bolts 36 degrees apart, starting
                                    // straight up. When angry it fires a second ring at step 85,
                                    // turned 18 degrees so it fills the gaps of the first.
                                    if (timer == 70 || (timer == 85 && angry))
                                    {
                                        float offset = 0;
                                        if (timer == 85 || timer == 115)
                                            offset = 18;

                                        flash = false;
                                        for (float j = 0; j < 360; j += 36)
                                            new KrijylBolt(position + new Vector2(0, -64),
                                                position + new Vector2(0, -64) + AngleToVector(MathHelper.ToRadians(j - 90 + offset)) * 600,
                                                90, true, true, false, this);
                                        // The inverted form adds 10 more bolts on the in-between
                                        // angles with a longer third argument of 120.
                                        if (version > 0)
                                            for (float j = 0; j < 360; j += 36)
                                                new KrijylBolt(position + new Vector2(0, -64),
                                                position + new Vector2(0, -64) + AngleToVector(MathHelper.ToRadians(j + 18 - 90 + offset)) * 600,
                                                120, true, true, false, this);
                                        Sound.Play("lightning", 0.8f, 0, true, position);
                                    }
                                    if (timer == 150)
                                        attacking = false;
                                }
                                else if (attacknum == 2)
                                {
                                    if (timer == 0)
                                    {
                                        flash = true;
                                        flashcolor = Color.Green;
                                    }
                                    // Fires five DesouckShots at steps 40, 50, 60, 70 and 80 in
                                    // random directions. Only the first passes 1 as its third
                                    // argument.
                                    if (timer >= 40 && timer <= 80 && timer % 10 == 0)
                                    {
                                        Vector2 pos = this.position;
                                        float angle = 0;

                                        // If the boss center is inside terrain, the shot origin
                                        // steps right in 3-pixel increments, up to 36 pixels, to
                                        // the first free point.
                                        if (TerrainCheckCamera(pos))
                                        {
                                            Vector2 step = AngleToVector(angle) * 3;
                                            for (int k = 1; k < 13; k++)
                                                if (!TerrainCheckCamera(pos + step * k))
                                                {
                                                    pos += step * k;
                                                    break;
                                                }
                                            angle += 1;
                                        }

                                        Sound.Play("zap", 0.6f, 0, true, pos);
                                        new DesouckShot(pos, RandAngle(), timer == 40 ? 1 : 0, 1, 0, this);
                                    }
                                    if (timer == 90)
                                    {
                                        flash = false;
                                        attacking = false;
                                    }
                                }
                                else if (attacknum == 3)
                                {
                                    if (timer == 1)
                                    {
                                        Sound.Play("laser1", 1, 0, true, position);
                                        Sound.Play("laser1", 1, -1, true, position);

                                        // At step 1, five bolts fan upward from the charge point
                                        // at -90 degrees plus i/2 radians (about ±29 and ±57
                                        // degrees). Lengths are 1100, 900 and 700 from the center
                                        // out.
                                        for (int i = -2; i <= 2; i++)
                                            new KrijylBolt(position + new Vector2(0, -64), position + new Vector2(0, -64) + AngleToVector(i / 2f - MathHelper.PiOver2)
                                                * (1100 - Math.Abs(i) * 200), 10, true, false, true, this);

                                        // Adds 17 warnings 90 pixels apart centered on the boss's
                                        // X. The second argument grows by 5 per slot away from the
                                        // center, starting at 30.
                                        for (int i = -8; i <= 8; i++)
                                            new KrijylBoltWarning((int)this.position.X + i * 90, Math.Abs(i) * 5 + 30, 40, this);

                                        if (version > 0)
                                        {
                                            // The inverted form adds 18 warnings at the midpoints
                                            // between those slots, with brickheight-based timing
                                            // arguments.
                                            for (int i = 0; i <= 8; i++)
                                            {
                                                new KrijylBoltWarning((int)(position.X + (i + 0.5f) * 90),
                                                Math.Abs(i) * 5 + brickheight, brickheight, this);
                                                new KrijylBoltWarning((int)(position.X - (i + 0.5f) * 90),
                                                    Math.Abs(i) * 5 + brickheight, brickheight, this);
                                            }
                                        }
                                    }
                                    if (timer == 140)
                                        attacking = false;
                                }
                            }

                            timer++;
                        }

                        // Each step covers 1/30 of the remaining distance, scaled by movespeed,
                        // which gives an easing approach. For example, 300 pixels away at full
                        // speed moves 10 pixels.
                        if (movetarget != Vector2.Zero && stuntimer == 0)
                        {
                            if (isdrilling)
                                this.position.X += ((movetarget + new Vector2(camera, 0) - position) / 30).X * movespeed;
                            else
                                position += ((movetarget + new Vector2(camera, 0) - position) / 30) * movespeed;
                        }
                        // movespeed reaches 1 after 60 steps.
                        movespeed += 1.0f / 60;
                        if (movespeed > 1)
                            movespeed = 1;
                    }

                    flashtimer += 1.0f / 6;
                    if (flashtimer >= 1)
                        flashtimer -= 1;

                    // A vertical lightning strand every 10 frames, at a random X offset within 50
                    // pixels.
                    if (frame % 10 == 0)
                        LightningEffect(RandUnit() * 50, 1, 1.5f);
                    if (frame % 4 == 0)
                    {
                        ParticleSp ps = new ParticleSp(ParticleSpType.Lightning);
                        ps.position = position;
                        ps.position2 = position;
                        ps.speed = AngleToVector(RandAngle()) * 3;
                        ps.deletetime = 20;
                        ps.laserwidth = 5;
                        ps.layer = 0;
                        ps.wrap = false;
                        ps.colortarget = new Color(0, (byte)rand.Next(0, 255), 255);
                    }

                    // The normal form emits a pulsing glow 64 pixels above its center. The
                    // inverted form emits two particles at its bobbing eye.
                    if (version == 0)
                    {
                        float animation = (float)Math.Sin(frame / 9f) * 0.5f + 0.5f;
                        new Particle(position + new Vector2((float)cameramove, -64), Vector2.Zero, 2, 2, 0,
                            new Color(animation * 0.7f + 0.3f, 1, 0.3f), Color.Black, 2, 20, 3);
                    }
                    else
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            float animation = (float)Math.Sin(frame / 5f) * 0.5f + 0.5f;
                            new Particle(EyePos(), Vector2.Zero, 2, 3, 0, new Color(1, animation * 0.7f + 0.3f, 0.3f),
                                Color.Black, 2, 15, new Vector2(1, 0.5f), new Vector2(1, 0),
                                RandAngle(), 3);
                        }
                    }

                    sound.Pan = Sound.GetPan(position);
                    // Volume is full out to 150 pixels from the nearest player and falls linearly
                    // to 0 at 450. The result is then scaled by 0.4 and the master volume. For
                    // example, at 300 pixels it is 0.5 * 0.4.
                    sound.Volume = MathHelper.Clamp(1 - (Distance(position,
                        GetNearestPlayer(position)) / 300 - 0.5f), 0, 1) * 0.4f * Sound.soundvolume;

                    // Contact with the player is tagged electric, with 10 as the third argument.
                    // The inverted form also tags slash and passes 20.
                    collisioninfo.Add("electric:1");
                    if (version == 0)
                        CollisionRadiusPlayer(position, 30, 10, this);
                    else
                    {
                        collisioninfo.Add("slash:1");
                        CollisionRadiusPlayer(position, 30, 20, this);
                    }

                    // Knockback shifts movetarget too, so the boss is not pulled straight back to
                    // where it was hit from.
                    position += knockback;
                    if (movetarget != Vector2.Zero)
                        movetarget += knockback;
                    knockbackdecay = 0.2f;
                    base.Update();
                }
            }
            /// <summary>
            /// One lightning strand from 80 pixels above to 80 pixels below the boss at xoffset.
            /// Both ends share one random drift plus their own jitter, and it lives 1 to 19 frames.
            /// </summary>
            void LightningEffect(float xoffset, float xspeed, float width)
            {
                ParticleSp ps = new ParticleSp(ParticleSpType.Lightning);
                ps.position = position + new Vector2(xoffset, -80);
                ps.position2 = position + new Vector2(xoffset, 80);
                Vector2 speed = new Vector2(RandUnit() * xspeed, RandUnit() * 1);
                ps.speed = speed + AngleToVector(RandAngle()) * RandUnit() * 2;
                ps.speed2 = speed + AngleToVector(RandAngle()) * RandUnit() * 2;
                ps.deletetime = rand.Next(1, 20);
                ps.customlasercolor = true;
                ps.colortarget = new Color(0, (byte)rand.Next(0, 255), 255);

                ps.laserwidth = width;
                ps.layer = 0;
            }
            public override void Delete()
            {
                base.Delete();
            }
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // Passes 0 to 3 are afterimages, drawn only while angry and not dead. Pass 4 is
                // the main sprite, drawn last so it sits on top.
                for (int j = 0; j < 5; j++)
                {
                    if (j >= 4 || (angry && !dead))
                    {
                        int frameX = (int)spinanimation % 4;
                        int frameY = (int)spinanimation / 4;

                        Color color = GetDefaultColor();
                        Vector2 offset;
                        if (j == 4)
                        {
                            offset = Vector2.Zero;
                            // The flash tint blends 70% toward flashcolor during the first half of
                            // each flashtimer cycle.
                            if (flash && flashtimer < 0.5f && !HixantExists())
                                color = Color.Lerp(color, new Color(flashcolor, 0), 0.7f);
                        }
                        else
                        {
                            // Each afterimage circles at a base angle of 90 * j degrees, rotating
                            // with frame / 3. Its radius swings between -6 and 6 pixels at a speed
                            // that differs per pass.
                            offset = AngleToVector(MathHelper.ToRadians(360 * j / 4) + frame / 3f);
                            offset *= (float)Math.Sin(MathHelper.ToRadians(360 * j / 4) + frame / (8f - j)) * 6f;

                            // Afterimages are yellowish with an oscillating blue channel and zero
                            // alpha. The inverted form copies blue into green.
                            color = new Color(1,
                                1, (float)Math.Sin(MathHelper.ToRadians(360 * j / 4) + frame / 3f) * 0.5f + 0.5f, 0);
                            if (version > 0)
                                color.G = color.B;
                        }
                        if (version > 0)
                        {
                            // The inverted form draws the eye sprite from texture[3] at EyePos
                            // before its body, with the same offset, color and spawn scale.
                            DrawBasic(spriteBatch, texture[3], EyePos() + offset,
                                new Rectangle(494, 686, 64, 64), 0, new Vector2(spawnframe / 20.0f, 8.0f - spawnframe / 20.0f * 7),
                                color);
                        }
                        // Spawn scale runs from (0, 8) to (1, 1) over 20 frames. For example,
                        // spawnframe 10 gives (0.5, 4.5).
                        DrawBasic(spriteBatch, tex, position + offset, new Rectangle(frameX * 256, frameY * 256, 256, 256),
                            0, new Vector2(spawnframe / 20.0f, 8.0f - spawnframe / 20.0f * 7), color);
                    }
                }
            }
            /// <summary>
            /// The eye sits 95 pixels above center and bobs 5 pixels on a sine of frame / 20.
            /// </summary>
            Vector2 EyePos()
            {
                return position + new Vector2(0, -95 + (float)Math.Sin(frame / 20f) * 5);
            }
        }
        public partial class KrijylBoltWarning : EnemyShot
        {
            int timer;
            int delay;
            int warningtime;
        }
        public partial class Hixant : Enemy
        {
            public override void Draw(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Font font)
            {
                // The Hixant sheet is 8 columns of 128-pixel cells.
                int frameX = (int)animation % 8;
                int frameY = (int)animation / 8;
                if (isOverclock)
                {
                    // In overclock, only the pass with drawOnTop set draws.
                    if (!drawOnTop)
                        return;

                    // percent stays at 1 until fusepercent / 1.15 passes 0.8, then drops to 0 at
                    // 1.0. spreadscale = 2 - percent pushes the offset out as the sprite shrinks.
                    float percent = fusepercent / 1.15f;
                    percent = 1 - MathHelper.Clamp(percent * 5 - 4, 0, 1);
                    float spreadscale = 2 - percent;
                    // Trail length grows with the magnitude of hixantpercent: 5 copies plus up to
                    // 30 more.
                    float numoffsets = 5 + Math.Abs(hixantpercent) * 30;
                    if (!inDatabase)
                    {
                        // Older copies use the offset from 3 frames earlier per step and fade out,
                        // so the oldest copy is fully transparent. The trail is skipped in
                        // database mode.
                        for (int i = (int)numoffsets; i >= 1; i--)
                            DrawBasic(spriteBatch, texture[44], RoundVector(position + GetOverclockPos(frame - i * 3) * spreadscale + new Vector2(0, -10)),
                                new Rectangle(frameX * 128, frameY * 128, 128, 128), 0, Vector2.One * percent, new Color(1, 1, 0, 1 - i / (numoffsets - 1)));
                    }
                    DrawBasic(spriteBatch, texture[44], RoundVector(position + GetOverclockPos(frame) * spreadscale + new Vector2(0, -10)),
                        new Rectangle(frameX * 128, frameY * 128, 128, 128), 0, Vector2.One * percent, Color.White);
                }
                else
                    DrawBasic(spriteBatch, texture[22], RoundVector(position + GetOverclockPos(frame)),
                        new Rectangle(frameX * 128, frameY * 128, 128, 128), 0, Vector2.One, Color.White);
            }
            /// <summary>
            /// The editor preview draws the first cell of the sheet at the given size.
            /// </summary>
            public override void DrawInEditor(SpriteBatch spriteBatch, Texture2D[] texture, Texture2D shottexture, Vector2 position, float size, Effect effect)
            {
                DrawBasic(spriteBatch, texture[22], position, new Rectangle(0, 0, 128, 128), 0, Vector2.One * size, Color.White);
            }
            public override DamageRet Damage(Vector2 hitposition, int damage, int shotid, int[] shottype,
                bool piercedefense, float hitintensity, bool hitdistort, float hitknockback, Vector2 knockbackdir, int hitboxid)
            {
                // Outside database mode every hit misses and changes nothing.
                if (!inDatabase)
                    return DamageRet.Miss;

                // Even a hit of 65530 or more still reports Miss. It only flags the Hixant dead
                // and deleted, sets spawning, and moves its position target to (600, -100).
                if (damage >= 65530)
                {
                    dead = true;
                    hitpoints = 0;
                    delete = true;
                    spawning = true;
                    positiontarget.Y = -100;
                    positiontarget.X = 600;
                }

                return DamageRet.Miss;
            }
        }
    }
}
