/*
 * Runs one frame of the GigaDengrahx boss, both when the AI drives it and when the player controls
 * it through IsControlled. The code picks a horizontal direction from input or AI, then advances a
 * state machine on `action` (Appear, SlowChomp, SpawnEnemy, Chomp, SuperLaser, Dying, None). That
 * state machine animates the extending mouth and three chains, fires missiles, the flamethrower
 * and the spark laser, and steers camera, zoom and three looping sounds. A FortressVirs found in
 * `enemies` changes many branches and brings on a scripted SuperLaser finale. Fields such as
 * mouthextendpercent, mouthopen, actiontimer and timesincelastflamethrower are written early and
 * read later in the same frame, so the order of the sections matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main : Game
    {
        public partial class GigaDengrahx : Enemy
        {
            public override void Update()
            {
                // While the player controls the boss, the Scoring.dengrahxtime timer advances once
                // per frame.
                if (IsControlled())
                {
                    Scoring.dengrahxtime.Tick();
                }

                // During Appear the X position is pinned 500 units right of the camera's left
                // edge, so the boss travels with the scroll until it lands and switches action.
                if (action == Action.Appear)
                {
                    position.X = 500 + camera;
                }

                // The loop keeps the last FortressVirs in `enemies`, or null when there is none;
                // `fortress` then gates movement speed, collision shape, laser angle and the whole
                // SuperLaser sequence below.
                FortressVirs fortress = null;
                foreach (Enemy enemy in enemies)
                    if (enemy is FortressVirs)
                        fortress = enemy as FortressVirs;
                // The action check makes this fire only once: when the fortress drops to exactly 1
                // hitpoint, the boss switches to SuperLaser with actiontimer at 0. It also stops
                // the endless timer and hides the fortress. Setting timesincelastflamethrower to
                // 200 puts it well past the small thresholds (1 and 6) that the head-frame and
                // mouth code test.
                if (fortress != null && fortress.hitpoints == 1 && action != Action.SuperLaser)
                {
                    endlesstimer.stop = true;
                    action = Action.SuperLaser;
                    actiontimer = 0;
                    timesincelastflamethrower = 200;
                    fortress.attack = FortressVirs.Attack.Dying;
                    fortress.donotdraw = true;
                }

                // Entered when `broken` is set or explodetimer is already negative. Once inside,
                // explodetimer only counts down, one per frame. The ==0 step therefore happens
                // only when the timer passes from 1 to 0, and the -600 step comes exactly 600
                // frames after that zero.
                if (explodetimer < 0 || broken)
                {
                    action = Action.Dying;

                    explodetimer--;
                    if (explodetimer == 0)
                    {
                        // The victory sound plays at a custom level: soundvolume is swapped to 0.8
                        // of the music volume for the LoadAndPlay call, then restored so other
                        // sounds keep their normal volume.
                        if (Sound.musicvolumefade < 0.5f && !IsControlled())
                        {
                            float soundvol = Sound.soundvolume;
                            Sound.soundvolume = Sound.musicvolume * 0.8f;
                            Sound.LoadAndPlay("windengrahx");
                            Sound.soundvolume = soundvol;
                        }
                        ShrapnelExplode();
                        // When the player is driving the boss, its own hitpoints are zeroed at the
                        // moment of the explosion.
                        if (IsControlled())
                            this.hitpoints = 0;
                        // The fortress, when one exists, is switched to its stab attack.
                        if (fortress != null)
                            fortress.attack = FortressVirs.Attack.Anglestab;
                        // Clearing slot 0 of healthbardisplay removes the boss health bar from
                        // view.
                        healthbardisplay[0] = null;
                    }
                    // From the explosion frame onward, every frame calls CollisionRadiusEnemy with
                    // a very large radius and a freshly issued shot ID. Because the ID is new each
                    // time, the hit is not treated as the same shot across frames.
                    if (explodetimer <= 0)
                        CollisionRadiusEnemy(this.position, 100000, 10000, NewShotID(), new int[0]);
                    // 600 frames after the explosion the round is settled. If the player is not
                    // controlling this boss, the kill is recorded, kills and total are both set to
                    // 2, the checkpoint is cleared and looping sounds are stopped before the level
                    // end timer starts. Any exception from stopping sounds is swallowed so the
                    // level can still end.
                    if (explodetimer == -600)
                    {
                        if (player.enemycontrolling != this)
                        {
                            EnemyInfo.AddEnemyKill(44, 0, 1, version);
                            killsthisround = 2;
                            totalenemies = 2;
                            Checkpoint.Clear();
                            if (hardmode)
                            {
                                achievements.Add("bokiclear", 1);
                            }
                            Sound.skipnextdelete = true;
                            try
                            {
                                foreach (Microsoft.Xna.Framework.Audio.SoundEffectInstance sound in sounds)
                                {
                                    sound.Stop();
                                }
                            }
                            catch (Exception)
                            {

                            }
                            levelendtimer = 1000;
                        }
                        else
                        {
                            // When the player was controlling this boss, the round ends through
                            // deadtimer instead, with only 1 of 2 kills counted and no level end
                            // timer.
                            deadtimer = 1000;
                            levelendtimer = 0;
                            killsthisround = 1;
                            totalenemies = 2;
                        }
                    }
                }

                // Every 120 frames, lightning that has fully faded (fadepercent at least 1) is
                // pruned. Walking backwards lets RemoveAt run without skipping the element that
                // shifts into the freed index.
                if (frame % 120 == 0)
                {
                    for (int i = negativelightning.Count() - 1; i >= 0; i--)
                        if (negativelightning[i].fadepercent >= 1)
                            negativelightning.RemoveAt(i);
                    for (int i = positivelightning.Count() - 1; i >= 0; i--)
                        if (positivelightning[i].fadepercent >= 1)
                            positivelightning.RemoveAt(i);
                }
                // Particles flagged `delete` are pruned every frame, again walking backwards so
                // removal does not skip entries.
                for (int i = positiveparticles.Count() - 1; i >= 0; i--)
                    if (positiveparticles[i].delete)
                        positiveparticles.RemoveAt(i);

                // An identity scale, so every `* scale` offset below keeps its literal size.
                Vector2 scale = Vector2.One;

                // The face breaks once hitpoints fall to three quarters of max, using integer math
                // (max 1000 gives a threshold of 750). The break waits while small mouths are
                // attacking and never happens once the boss is already ridable.
                bool newfacebroken = hitpoints <= hitpointmax * 3 / 4 && !IsAttackingWithSmallMouths() && !ridable;
                // With a fortress present the face never breaks, so the fortress fight keeps the
                // boss in its armored form.
                if (fortress != null)
                    newfacebroken = false;

                // Length in frames of the face-break sequence. It also sets intimechamber
                // (facebrokenframes < broketime) and the frame of the forced chomp (broketime +
                // brickheight).
                int broketime = 190;

                // mouthdirection holds the desired horizontal sign: -1 left, 0 stop, 1 right.
                // `moved` means the player has free control, which starts after the controlled
                // intro ends at frame 310 and stops during SuperLaser and Dying.
                int mouthdirection = 0;
                bool moved = IsControlled() && frame > 310 && action != Action.SuperLaser && action != Action.Dying;
                // On the first frame of free control, within frames 311 to 599 while
                // player.control is still false, control is handed back once with a flash and two
                // sounds. Setting player.control stops this from repeating.
                if (moved && frame < 600 && !player.control)
                {
                    ScreenFlash(0.5f, 15);
                    player.control = true;
                    Sound.Play("explode2", 0.5f);
                    Sound.Play("shing");
                }

                if (moved)
                    FortressVirs.HandleBossSpawning(position.X, 1, frame);

                // A controlled boss deals contact damage through the player's damage hitbox with
                // the shared flamehitid. The fortress is made invincible only for that call, then
                // its earlier flag is restored, so the boss cannot hurt its own fortress by
                // touching it.
                if (IsControlled())
                {
                    if (fortress != null)
                    {
                        bool a = fortress.invincible;
                        fortress.invincible = true;
                        CollisionAABBEnemy(player.GetDamageHitbox(), 50, flamehitid, new int[] { -1 }, true, 1f, true, 3f, new Vector2(1, 0));
                        fortress.invincible = a;
                    }
                    else
                    {
                        CollisionAABBEnemy(player.GetDamageHitbox(), 50, flamehitid, new int[] { -1 }, true, 1f, true, 3f, new Vector2(1, 0));
                    }
                }
                // An invincible fortress whose fortresstimer is 0 counts as absent for the rest of
                // this frame, unless the player is controlling a FortressVirs. Only the local
                // variable is cleared; the enemy itself stays in the list.
                if (fortress != null && fortress.invincible && fortress.fortresstimer == 0)
                {
                    if (player.enemycontrolling == null || !(player.enemycontrolling is FortressVirs))
                    {
                        fortress = null;
                    }
                }
                // && binds tighter than ||, so this means (left held and moved) or one of the
                // fortress timer windows (20 to 100 and 250 to 330). In those windows the boss is
                // forced to back off left. A right press checked afterward still overrides.
                if (ControlledLeft() == input.hold && moved || fortress != null && ((fortress.fortresstimer >= 20 && fortress.fortresstimer <= 100) || (fortress.fortresstimer >= 250 && fortress.fortresstimer <= 330)))
                {
                    mouthdirection = -1;
                }
                if (ControlledRight() == input.hold && moved)
                    mouthdirection = 1;

                //AI/Input
                if (!ridable && action != Action.Appear && action != Action.SuperLaser)
                {
                    // Without a fortress, the AI aims at a point 400 to 800 right of the boss,
                    // based on the player's height within a 450-unit band that starts 400 above
                    // the boss. A player exactly 400 above gets progress 0 and an aim of X+400; a
                    // player 50 below gets progress 1 and an aim of X+800.
                    if (fortress == null)
                    {
                        float aipointingat = position.X + 400;
                        float progress = MathHelper.Clamp((player.position.Y - (position.Y - 400)) / (450), 0, 1);
                        aipointingat += progress * 400;

                        // While the mouth is out and aiming straight or lower (aiclawaim 2 or
                        // more), the aim point moves 100 further right. The random
                        // aimovementoffset shifts it by up to 200 times its value.
                        if (mouthextendpercent > 0 && aiclawaim >= 2)
                            aipointingat += 100;
                        aipointingat += aimovementoffset * 200;
                        // The ±50 dead zone stops jitter around the aim point. The boss only
                        // advances right while it sits in the left half of the playfield.
                        if (player.position.X < aipointingat - 50)
                            mouthdirection = -1;
                        if (player.position.X > aipointingat + 50 && position.X - camera < playwidth / 2)
                            mouthdirection = 1;
                        // A player within 200 units right of the boss (or anywhere left of it)
                        // forces a retreat. It also drains ailaserdelay four times faster (1/300
                        // instead of 1/1200 per frame), so the spark laser comes sooner.
                        if (player.position.X < position.X + 200)
                        {
                            mouthdirection = -1;
                            ailaserdelay -= 1 / 300f;
                        }
                        else
                            ailaserdelay -= 1 / 1200f;
                        // Starting from 1, this reaches 0 after 600 frames, which triggers the
                        // re-roll of aimovementoffset below.
                        aimovementdelay -= 1 / 600f;
                    }
                    else if (action != GigaDengrahx.Action.Dying)
                    {
                        // With a fortress, the AI paces around a screen X of 500 +
                        // 1000·|aimovementoffset|, re-rolling twice as often. Its laser countdown
                        // only runs once hitpoints are at half max or below.
                        float aipointingat = 500f + 1000f * Math.Abs(aimovementoffset) + camera;
                        if (position.X < aipointingat - 50)
                            mouthdirection = 1;
                        if (position.X > aipointingat + 50)
                            mouthdirection = -1;
                        aimovementdelay -= 1 / 300f;
                        if (hitpoints <= hitpointmax / 2)
                            ailaserdelay -= 1 / 500f;
                    }
                    // When the movement delay runs out, it resets to 1 and a new random offset is
                    // drawn. Both AI branches share this.
                    if (aimovementdelay <= 0)
                    {
                        aimovementdelay = 1f;
                        aimovementoffset = RandUnit();
                    }
                }
                // A 420-unit margin on each side of the screen. Moving further toward an edge is
                // cancelled and the speed decays by 10% per frame, so the boss coasts to a stop
                // instead of leaving the view.
                if (position.X - camera < 420 && mouthdirection <= 0)
                {
                    mouthdirection = 0;
                    speed.X *= 0.9f;
                }
                if (position.X - camera > playwidth - 420 && mouthdirection >= 0)
                {
                    mouthdirection = 0;
                    speed.X *= 0.9f;
                }
                // The speed eases toward mouthdirection·movespeed by 1/60 of the gap each frame;
                // from rest toward 2 the first step is about 0.033. The engine loop pitch target
                // is |speed|/3 − 1, so -1 at rest and about -0.33 at full speed 2.
                float movespeed = 2f;
                if (fortress != null && !IsControlled())
                    movespeed = 1.2f;
                if (action != Action.Appear)
                    speed.X += (mouthdirection * movespeed - speed.X) / 60;
                soundpitchtargets[0] = Math.Abs(speed.X / 3) - 1;

                // While the teleport effect is less than complete, the boss claims CutsceneMaster.
                if (teleportpercent < 1)
                    CutsceneMaster = this;

                // Face-break phase. It starts when the damage threshold is met with no control, no
                // inside view and no fortress. It keeps running during Dying while
                // facebrokenframes is positive. Each frame it holds every AI delay at 1, retracts
                // all chains and cancels any laser.
                if ((newfacebroken && !IsControlled() && !isInside && fortress == null) || (action == Action.Dying && facebrokenframes > 0))
                {
                    ailaserdelay = 1;
                    aimouthdelay = 1;
                    aimovementdelay = 1f;
                    aiteleportdelay = 1;
                    if (action != Action.Dying)
                    {
                        invincible = true;
                        secondphase = true;
                    }
                    for (int i = 0; i < mouthattackpercent.Length; i++)
                    {
                        mouthattackpercent[i] = 0;
                        chainretracting[i] = true;
                    }
                    lasercharge = 0;
                    laserpercent = 0;

                    // facebrokenframes is tested before it is incremented, so this covers counts 1
                    // to 9. It clears the other enemies with scoring switched off and restores
                    // killsthisround afterward, so the wipe adds no kills. It also deletes every
                    // enemy shot not flagged as player-controlled.
                    if (facebrokenframes < 10 && facebrokenframes > 0)
                    {
                        Scoring.ScoreOff();
                        int k = killsthisround;
                        CollisionRadiusEnemy(position, 10000, int.MaxValue, -1, new int[] { }, true, 1.5f, Vector2.Zero, 0, false);
                        Scoring.ScoreOn();
                        killsthisround = k;
                        foreach (EnemyShot bullet in enemyshots)
                        {
                            if (!bullet.isPlayerControlled)
                                bullet.delete = true;
                        }
                    }
                    facebrokenframes++;
                    // At 190 frames the break lands: lightning and shutdown sounds, both loop
                    // pitches snapped to 1, and a screen shake.
                    if (facebrokenframes == broketime)
                    {
                        Sound.Play("lightning", 1f, 1f);
                        Sound.Play("shutdown2");
                        soundpitches[0] = 1;
                        soundpitches[1] = 1;
                        ShakeScreen(brickheight, 20);
                    }
                    // The alarm repeats every 90 frames while the sequence runs, at counts 1, 91
                    // and 181.
                    if (facebrokenframes < broketime && facebrokenframes % 90 == 1)
                    {
                        Sound.Play("alarm", 1, 0.8f);
                        ShakeScreen(20, 5);
                    }

                    if (action != Action.Dying)
                    {
                        // Holds actiontimer far above every timed threshold used in the action
                        // code until the break finishes.
                        if (facebrokenframes < broketime)
                            actiontimer = 10000;

                        // The first entry with deathdelay at 0 runs the death routine without
                        // counting a kill, then revives the boss at half max hitpoints. With a
                        // positive deathdelay it plays shutdown effects and restarts the frame
                        // count at 0. A negative deathdelay takes neither branch.
                        if (!faceBroken && deathdelay == 0)
                        {
                            nokillincrement = true;
                            Death();
                            dead = false;
                            spawning = false;
                            hitpoints = hitpointmax / 2;
                        }
                        else if (!faceBroken && deathdelay >= 0)
                        {
                            ShakeScreen(20, 10);
                            Sound.Play("shutdown");
                            Sound.Play("death");
                            Sound.Play("alarm", 0, 0);
                            facebrokenframes = 0;
                        }
                    }
                    // From here the boss counts as broken open and ridable. The AI block, missile
                    // rate, chain retraction and platform collision all change on these flags.
                    faceBroken = true;
                    ridable = true;
                }

                // Entering the chamber fades insidepercent up over 60 frames; when it reaches 1,
                // LoadInside runs once and the fade flag clears.
                if (insidefade && player.enemycontrolling != this)
                {
                    insidepercent += 1 / 60f;
                    if (insidepercent >= 1 && !isInside)
                    {
                        insidefade = false;
                        LoadInside();
                    }
                }
                // Inside the chamber, all outside logic is skipped. The fade runs back down while
                // the core lives, UpdateInside runs, and frame is advanced here before the early
                // return.
                if (isInside)
                {
                    if (core != null && !core.dead)
                        insidepercent -= 1 / 60f;
                    if (insidepercent < 0)
                        insidepercent = 0;
                    UpdateInside();
                    frame++;
                    return;
                }
                else if (core != null && core.dead)
                    insidepercent -= 1 / 60f;

                if (faceBroken)
                {
                    player.drawbelowenemies = true;
                    player.overlappingspikes = true;
                }
                // While any chamber fade is visible, the player keeps at least 3 invincibility
                // frames.
                if (insidepercent > 0 && player.invincibilityframes < 3)
                    player.invincibilityframes = 3;
                insidepercent = MathHelper.Clamp(insidepercent, 0, 1);

                // The camera looks ahead 400 units, plus half of how far the boss sits past screen
                // X 500, capped at 200 extra. A boss at screen X 700 gives 400 + 100 = 500.
                float camlook = 400 + MathHelper.Clamp(((position.X - camera) - 500) / 2, 0, 200);
                if (IsControlled())
                {
                    if (moved || (fortress != null && fortress.attack == FortressVirs.Attack.Victory))
                    {
                        // The loop runs 7 times (1 + 7 − 1). Adding the same focus point several
                        // times gives it more weight among camerafocuspoints.
                        for (int i = 0; i < (1 + 7 - 1); i += 1)
                        {
                            camerafocuspoints.Add(position + new Vector2(camlook, 0));
                        }
                        if (fortress == null || fortress.attack != FortressVirs.Attack.Victory)
                        {
                            zoomtarget = 1f - 0.5f;
                            zoomspeed = 0.002f;
                        }
                    }
                    else
                    {
                        // Controlled intro camera. Frames 0 to 160 map to a raw progress of 0.5 to
                        // 1. After frame 160, progress runs from 0 to 1 over 150 frames. The
                        // cosine ease maps 0→0, 0.5→0.5 and 1→1 with soft ends; at frame 50 the
                        // raw 0.75 eases to about 0.854.
                        float cutscene = 0;
                        float progress;
                        if (frame > 160)
                        {
                            cutscene = 1;
                            progress = (frame - 160) / (float)150;
                        }
                        else
                        {
                            progress = Math.Min(((float)frame / 100), 1);
                            progress = progress * 0.5f + 0.5f;
                        }
                        progress = (float)Math.Cos(MathHelper.Clamp(progress, 0, 1) * Math.PI) * -0.5f + 0.5f;

                        // In the first stage the focus rises from the boss toward a point 400
                        // above it. In the second stage it moves from that point to the look-ahead
                        // point, coming back down as progress reaches 1.
                        Vector2 upping = position + new Vector2(0, -400);
                        for (int i = 0; i < (1 + 7 - 1); i += 1)
                        {
                            if (cutscene == 0)
                                camerafocuspoints.Add(Vector2.Lerp(position, upping, progress));
                            else
                                camerafocuspoints.Add(Vector2.Lerp(upping, position + new Vector2(camlook, -400 + progress * 400), progress));
                        }
                        if (cutscene == 0)
                        {
                            // The first stage zooms from 1 to 0.85 at speed 1. The second stage
                            // heads for 0.5 at the same slow speed used during free control.
                            zoomtarget = MathHelper.Lerp(1, 1f - 0.15f, progress);
                            zoomspeed = 1;
                        }
                        else
                        {
                            zoomtarget = 1f - 0.5f;
                            zoomspeed = 0.003f;
                        }
                    }
                }
                else if (fortress == null)
                {
                    if (action == Action.Appear)
                    {
                        // During the AI entrance, zoom is 1 while teleportpercent is 1 and reaches
                        // 0.5 once teleportpercent falls to 0.5. The 30 focus points follow the
                        // player's X and slide in Y from the floor toward the boss as the teleport
                        // completes.
                        zoomtarget = 1 - 0.5f * Math.Min((1 - teleportpercent) * 2, 1);

                        for (int i = 0; i < 30; i++)
                        {
                            camerafocuspoints.Add(
                                new Vector2(player.position.X,
                                MathHelper.Lerp(position.Y, playheight, teleportpercent)));
                        }
                        // The player is kept at least 100 units below the camera top during the
                        // entrance.
                        if (player.position.Y < cameray + 100)
                            player.position.Y = cameray + 100;
                    }
                    else
                    {
                        // The AI zooms out further as the mouth extends or the laser charges, by
                        // up to 0.2. A fully extended mouth (half of 1 is 0.5) gives 0.75 − 0.1 =
                        // 0.65.
                        zoomtarget = 0.75f - Math.Min(Math.Max(mouthextendpercent / 2, lasercharge), 1) * 0.2f;
                    }
                    zoomspeed = 0.002f;
                }

                // k2 counts living hostile enemies other than GigaDengrahx. maxnumber caps spawns:
                // SpawnEnemy starts only while k2 ≤ 5 and spawns only while k2 < 8.
                int maxnumber = 8;
                int k2 = 0;
                for (int i = 0; i < enemies.Count(); i++)
                    if (!(enemies[i] is GigaDengrahx) && !enemies[i].isFriendly && enemies[i].isEnemy && !enemies[i].dead)
                        k2++;
                bool shoulddecreasemouthopen = false;

                // The mouth extension before this frame's changes is saved. Later it tells whether
                // the mouth moved (for the mouth sound) and feeds the flamethrower gate.
                float oldmouthextendpercent = mouthextendpercent;
                float oldspeedy = speed.Y;
                // base.Update runs with vertical speed zeroed and the value is restored afterward.
                // Vertical motion for this boss is applied by the landing code after a teleport.
                speed.Y = 0;
                base.Update();
                speed.Y = oldspeedy;

                // Missiles fire on a controlled shot press during free control, or automatically
                // for an AI boss after frame 300 that is not ridable. Every volley also needs no
                // teleport effect, an expired missiledelay, and the boss not Dying or in
                // SuperLaser.
                if ((ControlledShotAny() == input.push && moved) || (!ridable && frame > 300))
                {
                    if (teleportpercent == 0 && missiledelay <= 0 && action != Action.Dying && action != Action.SuperLaser)
                    {
                        // Launch points step 80 right and 10 down per index. The middle one fires
                        // only when controlled, so the AI launches two missiles. rand.Next(-15,
                        // 16) gives a spread of -15 to 15 degrees around -60.
                        for (int i = 0; i < 3; i++)
                        {
                            if (i != 1 || IsControlled())
                            {
                                Vector2 pos = position + new Vector2(170 + i * 80, 130 + i * 10) * scale;
                                float angle = MathHelper.ToRadians(-60 + rand.Next(-15, 16));
                                if (i == 0)
                                {
                                    Sound.Play("explode2", 1, 0.5f, true, pos);
                                    Sound.Play("explode2", 1, -0.5f, true, pos);
                                }
                                ShakeScreen(5, 5);
                                for (int j = 0; j < 40; j++)
                                    new Particle(pos, AngleToVector(angle) * 4 + AngleToVector(RandAngle()) * RandUnit() * 4, 0, 1, 0, Color.White, new Color(1f, (float)rand.NextDouble(), (float)rand.NextDouble()), RandUnit() * 10, rand.Next(10, 90));
                                for (int j = 0; j < 10; j++)
                                    new Particle(pos, Vector2.Zero, 1, 0, j / 2 + 1, Color.White, new Color(1f, (float)rand.NextDouble(), (float)rand.NextDouble(), 0), RandUnit() * 10, rand.Next(10, 95));

                                float targetangle = angle;
                                Color color = GetDistortionColor(targetangle, 0.5f);
                                new Particle(pos, Vector2.Zero, 3, 0, 5, color, Color.Black, 0, 20, new Vector2(0.2f, 1), new Vector2(0.2f, 1), targetangle, 7);

                                // The missile borrows the chain particle texture. Its type is Fire
                                // for version 0 and Lightning for any other version.
                                ZerynexMissile missile = new ZerynexMissile(pos, AngleToVector(angle) * 11, chains[0].particle.texture, new Rectangle(640, 32 * 4 * 5, 128, 64), this);
                                missile.isPlayerControlled = IsControlled();
                                if (version == 0)
                                    missile.type = ZerynexMissile.Type.Fire;
                                else
                                    missile.type = ZerynexMissile.Type.Lightning;
                            }
                        }
                        // Reload is 90 frames when ridable. Otherwise it runs from 400 down to 200
                        // as GetAIStep rises, and triples with a fortress: a step of 0.5 gives
                        // 300, or 900 with a fortress.
                        if (ridable)
                            missiledelay = 90;
                        else
                        {
                            missiledelay = (int)MathHelper.Lerp(400, 200, GetAIStep());
                            if (fortress != null)
                                missiledelay *= 3;
                        }
                    }
                }
                // The reload only counts down while no teleport effect is showing and the player
                // has control, so missiles stay held during intros and cutscenes.
                if (teleportpercent == 0 && player.control)
                    missiledelay--;

                // The spark sits 530 above and 15 left of the boss origin. Collision circle 1 is
                // placed on it further down.
                Vector2 sparkpos = position + new Vector2(-15, -530) * scale;
                bool activatespark = false;
                // In the controlled intro, the spark is forced on at exactly frame 140.
                bool forcespark = IsControlled() && frame == 140;
                // Precedence makes this (spark inactive and face intact) or forced. While the
                // spark regenerates, particles drift halfway in toward it over their lifetime, any
                // laser is cancelled, and ailaserdelay is held at 0.2 or more.
                if (!sparkactive && !faceBroken || forcespark)
                {
                    if (!forcespark)
                    {
                        Vector2 speed = AngleToVector(RandAngle()) * RandUnit() * sparkregentime * 0.7f;
                        int time = rand.Next(10, 120);
                        new Particle(sparkpos + speed, -speed / (time * 2), 2, 0, 0.25f * 10, Color.White, new Color(1, 0, 0, 0), RandUnit() * 10, time);
                        lasercharge = 0;
                        laserpercent = 0;
                        if (ailaserdelay < 0.2f)
                            ailaserdelay = 0.2f;
                        // Version 0 counts sparkregentime down every frame; other versions only on
                        // even frames, which takes twice as long.
                        if (version == 0 || frame % 2 == 0)
                            sparkregentime--;
                    }
                    // When regeneration passes below 0, the spark turns on with a burst and
                    // sounds, and its hitpoints refill to sparkmaxhp.
                    if (sparkregentime < 0 || forcespark)
                    {
                        sparkactive = true;
                        activatespark = true;
                        BigExplosion(sparkpos, 30, 0.3f, 0.3f, Color.Red);
                        Sound.Play("lightning");
                        Sound.Play("gravity", 1, 0);
                        Sound.Play("lasercharge");
                        sparkhitpoints = sparkmaxhp;
                    }
                    // An inactive spark shrinks toward 0 by 10% of its size each frame.
                    sparksize += (0 - sparksize) * 0.1f;
                }
                // Active-spark glow. A controlled boss alternates green and magenta tints every 2
                // frames; the AI shows red, scaled by damagecolor/255. On the activation frame,
                // alpha is 0 and the loop emits 5 particles instead of 1.
                if (sparkactive && !faceBroken)
                {
                    if (!ridable || frame >= 140)
                    {
                        if (!broken)
                        {
                            Color color;
                            if (IsControlled())
                            {
                                if (frame % 4 < 2)
                                    color = new Color(damagecolor / 255, 1, damagecolor / 255, activatespark ? 0 : 1 - teleportpercent);
                                else
                                    color = new Color(1, damagecolor / 255, 1, activatespark ? 0 : 1 - teleportpercent);
                            }
                            else
                                color = new Color(1, damagecolor / 255, damagecolor / 255, activatespark ? 0 : 1 - teleportpercent);
                            for (int i = 0; i < (activatespark ? 5 : 1); i++)
                            {
                                new Particle(sparkpos, Vector2.Zero, 0, 3, activatespark ? 15 : (int)3, new Color(1f, 1f, 1f, 1 - teleportpercent), color, RandUnit(), activatespark ? brickheight : (int)10, new Vector2(1, 0), new Vector2(1, 0.5f), RandAngle());
                                // A controlled boss throws up small arcing sparks on even frames.
                                // Their acceleration is set to −(speed + (0,5))/40, so over their
                                // 40-frame life they slow to a stop.
                                if (IsControlled())
                                {
                                    if (frame % 2 == 0)
                                        for (int j = 0; j < 3; j++)
                                        {
                                            float size = 0.4f + j * 0.1f;
                                            Particle particle = new Particle(sparkpos, AngleToVector(RandAngle()) * 7 + new Vector2(0, 4), 100, size, size, color, Color.TransparentWhite, 0, 40, Vector2.One, Vector2.One, 0, 4);
                                            particle.acceleration = (particle.speed + new Vector2(0, 5)) / -40;
                                        }
                                }
                                else if (frame % 2 == 0 || activatespark)
                                {
                                    ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                    lightning.position = sparkpos;
                                    lightning.position2 = sparkpos;
                                    lightning.speed = AngleToVector(RandAngle()) * 5;
                                    lightning.deletetime = 30;
                                    if (activatespark)
                                    {
                                        lightning.speed *= 3;
                                        lightning.deletetime *= 2;
                                    }
                                    lightning.deletespeed *= 2;
                                    lightning.laserwidth *= 3 * Math.Max(1 - teleportpercent * 2, 0);
                                    lightning.customlasercolor = true;
                                    lightning.colortarget = new Color((byte)0, (byte)255, (byte)255);
                                }
                            }
                            sparksize += (1 - sparksize) * 0.1f;
                        }
                    }
                }
                // A broken face or broken body hides the spark at once, with no easing.
                if (faceBroken || broken)
                    sparksize = 0;

                // Three smoke vents behind the body drift left and float upward. They fade out as
                // teleportpercent approaches 0.5.
                for (int i = 0; i < 3; i++)
                {
                    Vector2 pos = position;
                    if (i == 0)
                        pos += new Vector2(-330, -70) * scale;
                    else if (i == 1)
                        pos += new Vector2(-370, -180) * scale;
                    else
                        pos += new Vector2(-330, -290) * scale;
                    if (!faceBroken && !broken)
                    {
                        new Particle(pos, new Vector2(-2 + RandUnit() / 2, RandUnit()), 8, 0.5f, 2, new Color(1f, 1f, 1f, Math.Max(1 - teleportpercent * 2, 0)),
                            Color.TransparentBlack, RandUnit() * 10, 30).acceleration = new Vector2(0, -0.1f);
                    }
                }

                // With no attack running, an open mouth closes over 30 frames. It does not close
                // while small mouths attack or the flamethrower is active
                // (timesincelastflamethrower ≤ 0). In None the extension snaps to 0.
                if (action == Action.None || action == Action.Dying)
                {
                    if (mouthopen > 0)
                    {
                        if (!IsAttackingWithSmallMouths() && timesincelastflamethrower > 0)
                            mouthopen -= 1 / 30f;
                    }

                    if (action == Action.None)
                        mouthextendpercent = 0;
                }

                // While Dying, the mouth retracts and closes over 60 frames, clamped at 0.
                if (action == Action.Dying)
                {
                    if (!IsAttackingWithSmallMouths())
                    {
                        mouthextendpercent -= 1 / 60f;
                        mouthopen -= 1 / 60f;
                    }
                    if (mouthextendpercent < 0)
                        mouthextendpercent = 0;
                    if (mouthopen < 0)
                        mouthopen = 0;

                    // While dying from a negative explodetimer and not broken, spark regeneration
                    // is capped at 30, spark hitpoints are kept at 5 or more, and the face is
                    // restored. This lets the spark come back before the explosion.
                    if (explodetimer < 0 && !broken)
                    {
                        if (sparkregentime > 30)
                            sparkregentime = 30;
                        if (sparkhitpoints < 5)
                            sparkhitpoints = 5;
                        facebrokenframes = 0;
                        faceBroken = false;
                    }
                }

                // The two collision circles are created on first use: index 0 for the body or
                // face, index 1 for the spark.
                if (collisionoffset.Count() == 0)
                {
                    collisionoffset.Add(Vector2.Zero);
                    collisionoffset.Add(Vector2.Zero);
                    collisionradius.Add(0);
                    collisionradius.Add(0);
                }
                if (fortress == null)
                {
                    // While an eyeball exists, circle 0 is moved far off (-100000) so the face
                    // cannot be hit. Otherwise it sits on the face with radius 150 when the spark
                    // is active, else 100.
                    if (eyeball != null)
                        collisionoffset[0] = new Vector2(-100000, 0);
                    else
                        collisionoffset[0] = new Vector2(-20, -350);
                    if (sparkactive)
                        collisionradius[0] = 150;
                    else
                        collisionradius[0] = 100;
                }
                else
                {
                    // With a fortress, circle 0 is larger and lower: radius 250, or 350 while
                    // Dying.
                    collisionoffset[0] = new Vector2(-10, -100);
                    if (action == GigaDengrahx.Action.Dying)
                        collisionradius[0] = 350;
                    else
                        collisionradius[0] = 250;
                }
                // Circle 1 follows the spark position, which is rebuilt relative to the boss each
                // frame.
                collisionoffset[1] = sparkpos - position;
                collisionradius[1] = 70;
                // The spawn glow fades out over 15 frames.
                enemyspawnglow -= 1 / 15f;
                if (enemyspawnglow < 0)
                    enemyspawnglow = 0;

                // Shared timeline for SlowChomp and SpawnEnemy. spawnspeed 2 adds one extra tick
                // to actiontimer on top of the usual ++ below. In version > 0 before tick 200 of
                // SlowChomp, this happens on two frames out of every four.
                if (action == Action.SlowChomp || action == Action.SpawnEnemy)
                {
                    int spawnspeed = 1;
                    if (action == Action.SlowChomp && actiontimer < 200 && version > 0)
                    {
                        if (frame % 4 < 2)
                            spawnspeed = 2;
                        else
                            spawnspeed = 1;
                    }
                    // && binds first: on even frames with a fortress, or whenever the player lacks
                    // control, the normal rate is forced.
                    if (fortress != null && frame % 2 == 0 || !player.control)
                    {
                        spawnspeed = 1;
                    }
                    actiontimer += spawnspeed - 1;
                    // While the AI flamethrower winds up or fires (timesincelastflamethrower < 0),
                    // the timeline is held at 0 and the mouth opens over 20 frames.
                    if (!ridable && timesincelastflamethrower < 0)
                    {
                        actiontimer = 0;
                        mouthopen += 1 / 20f;
                    }
                    else if (actiontimer < 240)
                    {
                        if (mouthextendpercent >= 0.5f && aiclawaim < 2 && !IsControlled())
                            mouthextendpercent += spawnspeed * 1f / 400;
                        else
                            mouthextendpercent += spawnspeed * 1f / 200;
                        mouthopen += spawnspeed * 1f / 200;
                    }
                    else if (!IsAttackingWithSmallMouths() && action == Action.SlowChomp && actiontimer >= 240 && k2 <= maxnumber - 3 && !ridable && fortress == null && !broken)
                    {
                        action = Action.SpawnEnemy;
                        actiontimer = 120;
                    }
                    else if (!IsAttackingWithSmallMouths())
                    {
                        // Retraction: SpawnEnemy waits until tick 310, while SlowChomp retracts as
                        // soon as it gets here. The mouth closes once extension is below 0.75, and
                        // the action returns to None when extension hits 0, unless broken.
                        if (actiontimer >= 310 || action != Action.SpawnEnemy)
                        {
                            mouthextendpercent -= 1 / 80f;
                            if (mouthextendpercent < 0.75f)
                                mouthopen -= 1 / 40f;
                            if (mouthextendpercent <= 0 && !broken)
                                action = Action.None;
                        }
                    }
                    mouthextendpercent = MathHelper.Clamp(mouthextendpercent, 0, 1);
                    mouthopen = MathHelper.Clamp(mouthopen, 0, 1);
                }
                // Fast chomp. A broken face forces the straight aim (2), which the face-broken
                // bite animation below needs.
                if (action == Action.Chomp)
                {
                    if (faceBroken)
                        aiclawaim = 2;
                    if (actiontimer < 25)
                    {
                        for (int i = 0; i < 3; i++)
                            new Particle(position + headpos + AngleToVector(RandAngle()) * 180,
                                AngleToVector(mouthangle) * -20, 5, 1, 3, Color.White, Color.Blue, 0, 10,
                                new Vector2(1, 0.2f), new Vector2(1, 0), mouthangle, 3);
                        // In the first 25 ticks, a controlled boss hits enemies within 200 of a
                        // point 150 ahead along mouthangle. Hits give heavy feedback, and any
                        // Cannonball inside that radius is marked collided.
                        if (IsControlled())
                        {
                            Vector2 start = position + headpos + AngleToVector(mouthangle) * 150;
                            int hitradius = 200;
                            if (CollisionRadiusEnemy(start, hitradius, 100, mouthhitid, new int[] { -1 }, true, 5f, AngleToVector(mouthangle)) != DamageRet.Miss)
                            {
                                ShakeScreen(20, 15);
                                FreezeForFrames(3);
                                BigExplosion(start, 20, 0.2f, 0.2f, Color.White);
                                Sound.Play("shing");
                                Sound.Play("explode2");
                                Sound.Play("explode2", 1, 0.5f);
                                Sound.Play("lightning", 1, 0.5f);
                                ScreenFlash(0.5f, 10);
                            }
                            for (int i = 0; i < enemyshots.Count(); i++)
                                if (enemyshots[i] is Cannonball && DistanceSq(start, enemyshots[i].position) < hitradius * hitradius)
                                    (enemyshots[i] as Cannonball).collided = true;
                        }
                    }
                    // The first 50 ticks extend by 4/60 and open by 6/60 per frame, so both are
                    // full within 15 frames. The shoulddecreasemouthopen flag feeds the
                    // flamethrower gate and raises the mouth sound pitch.
                    if (actiontimer < 50)
                    {
                        mouthextendpercent += 4f / 60;
                        mouthopen += 6f / 60;
                        shoulddecreasemouthopen = true;
                    }
                    else if (!faceBroken)
                    {
                        mouthextendpercent -= 1 / 80f;
                        if (IsAttackingWithSmallMouths())
                        {
                            mouthopen += 6f / 60;
                            if (mouthopen > 1)
                                mouthopen = 1;
                        }
                        else if (mouthextendpercent < 0.75f)
                            mouthopen -= 1 / 40f;
                        if (mouthextendpercent <= 0 && !broken)
                            action = Action.None;
                    }
                    mouthextendpercent = MathHelper.Clamp(mouthextendpercent, 0, 1);
                    mouthopen = MathHelper.Clamp(mouthopen, 0, 1);
                }
                // The single per-frame actiontimer tick. Every check below this line sees the
                // value after the increment.
                actiontimer++;

                if (action == Action.SuperLaser)
                {
                    // During the finale, ZerynexMissile shots past 200 units left of the fortress
                    // hit its shield.
                    for (int i = 0; i < enemyshots.Count(); i++)
                        if (enemyshots[i] is ZerynexMissile)
                        {
                            if (fortress != null)
                            {
                                if (enemyshots[i].position.X > fortress.position.X - 200)
                                    enemyshots[i].ShieldCollision();
                            }
                        }
                    if (player.invincibilityframes < 10)
                        player.invincibilityframes = 10;

                    // Timing base for the finale. Milestones below are written as fixed ticks plus
                    // wait, waitfortress (90 more) or waitfortress2 (10 less).
                    int wait = brickheight;
                    int waitfortress = 90 + wait;
                    int waitfortress2 = -10 + wait;

                    mouthdirection = 0;
                    float targetx = 1100;
                    // The target stands 1100 left of the fortress. mouthdirection temporarily
                    // holds the signed distance, and the boss closes in at up to speed 4 while
                    // more than 100 away.
                    targetx = fortress.position.X - targetx - position.X;
                    mouthdirection = (int)targetx;
                    if (Math.Abs(mouthdirection) > 100)
                    {
                        speed.X += (Math.Sign(mouthdirection) * 4f - speed.X) / 60;
                    }
                    else
                        mouthdirection = 0;
                    // If the boss still needs to back left but is within 500 of the screen's left
                    // edge, the fortress is nudged right 1 unit per frame instead.
                    if (mouthdirection < 0 && position.X - camera < 500)
                    {
                        fortress.position.X += 1;
                    }

                    // The timeline is held at 0 while the mouth is still out or the boss is still
                    // moving, but only during the first 30 ticks. Once past tick 30, later
                    // movement no longer restarts the sequence.
                    if ((mouthextendpercent > 0 || mouthdirection != 0) && actiontimer < 30)
                    {
                        actiontimer = 0;

                        if (!IsAttackingWithSmallMouths())
                        {
                            mouthextendpercent -= 1 / 60f;
                            mouthopen -= 1 / 60f;
                        }

                        if (mouthextendpercent < 0)
                            mouthextendpercent = 0;
                        if (mouthopen < 0)
                            mouthopen = 0;
                    }
                    else
                    {
                        // Final tick of the sequence, the mirror of the Dying outcome. Here a
                        // controlled boss gets the kill record and the level end, while an
                        // uncontrolled one ends through deadtimer.
                        if (actiontimer == 750 + waitfortress + waitfortress2)
                        {
                            if (player.enemycontrolling == this)
                            {
                                EnemyInfo.AddEnemyKill(46, 0, 1, version);
                                killsthisround = 2;
                                totalenemies = 2;
                                Checkpoint.Clear();
                                if (hardmode)
                                {
                                    achievements.Add("savantclear", 1);
                                }
                                Sound.skipnextdelete = true;
                                try
                                {
                                    foreach (Microsoft.Xna.Framework.Audio.SoundEffectInstance sound in sounds)
                                    {
                                        sound.Stop();
                                    }
                                }
                                catch (Exception)
                                {

                                }
                                levelendtimer = 1000;
                            }
                            else
                            {
                                deadtimer = 1000;
                                levelendtimer = 0;
                                killsthisround = 1;
                                totalenemies = 2;
                            }
                        }
                        // The mouth opens slowly until tick 550 + both waits. After that,
                        // timesincelastflamethrower counts ticks since that point and the mouth
                        // closes at the same rate.
                        if (actiontimer < 550 + waitfortress + waitfortress2)
                        {
                            timesincelastflamethrower = 1;
                            if (mouthopen < 1)
                                mouthopen += 1 / 100f;
                        }
                        else
                        {
                            timesincelastflamethrower = actiontimer - (550 + waitfortress + waitfortress2);
                            if (mouthopen > 0)
                            {
                                mouthopen -= 1 / 100f;
                            }
                        }

                        // Charge-up at tick 90: 180 plasma streaks start up to 1200 units out.
                        // Each is given acceleration −vel/(0.5·time²), and since distance under
                        // constant acceleration is ½·a·t², this covers exactly −vel over its life
                        // of 110 to 129 frames, ending at the mouth.
                        if (actiontimer == 90)
                        {
                            Sound.Play("flame", 1f, 0.3f);
                            Sound.Play("flame", 1f, -1);
                            Sound.Play("lightning", 1f, -1);
                            Sound.Play("lasercharge");
                            Sound.Play("lasercharge", 1, 0);
                            for (int i = 0; i < 180; i++)
                            {
                                int time = rand.Next(90, 110) + 20;
                                Vector2 vel = AngleToVector(RandUnit()) * (float)rand.NextDouble() * 1200;
                                ParticleSp lightning = new ParticleSp(ParticleSpType.PlasmaWind);
                                lightning.position = position + headpos + AngleToVector(RandAngle()) * 20 + AngleToVector(mouthangle) * 100 + vel;
                                lightning.position2 = lightning.position;
                                lightning.speed2 = vel / -time;
                                lightning.speed = Vector2.Zero;
                                lightning.acceleration = -vel / (0.5f * time * time);
                                lightning.deletetime = time;
                                lightning.deletespeed = 1;
                                lightning.customlasercolor = true;
                                lightning.colortarget = Color.White;
                                lightning.wrap = false;
                                lightning.laserwidth *= 3;
                                lightning.colortarget = new Color(0, (float)rand.NextDouble(), 1);
                                lightning.layer = -1;
                                positivelightning.Add(lightning);
                            }
                        }

                        // The beam ignites at tick 180 + brickheight with a flash, distortion
                        // rings, a shake and InvertExplosion.
                        if (actiontimer == 180 + brickheight)
                        {
                            Sound.Play("konthetlaser");
                            Sound.Play("konthetlaser", 1, -0.5f);
                            Sound.Play("hixant2");
                            Sound.Play("lightning");
                            Vector2 pos = position + headpos + new Vector2(100, 0);
                            new Particle(pos, Vector2.Zero, 3, 0, 40, GetDistortionColor(MathHelper.ToRadians(135), 1), Color.Black, 0, 30, 7);
                            new Particle(pos, Vector2.Zero, 3, 0, 40, GetDistortionColor(MathHelper.ToRadians(135), 0.5f), Color.Black, 0, brickheight, 7);
                            ShakeScreen(120, 20);
                            InvertExplosion();
                        }

                        if (actiontimer == 215 + waitfortress && IsControlled())
                            Sound.MusicFade();
                        // From tick 220 + waitfortress, a FortressVirs the player controls is
                        // zeroed and the health bar is removed. The fortress disintegrates by
                        // 1/(250 + waitfortress2) per frame, reaching 1 after that many frames.
                        if (actiontimer >= 220 + waitfortress)
                        {
                            if (player.enemycontrolling is FortressVirs)
                                player.enemycontrolling.hitpoints = 0;
                            healthbardisplay[0] = null;
                            if (actiontimer == 220 + waitfortress)
                            {
                                ScreenFlash(1);
                                Sound.Play("konthetlaser");
                                Sound.Play("konthetlaser", 1, 0.5f);
                                Sound.Play("hixant");
                                Sound.Play("hixant", 1, 1);
                                Sound.Play("hixant2", 1f, 1f);
                                Sound.Play("lightning");
                                Sound.Play("bossexplode");
                                Sound.Play("sun");
                                // The same volume swap as the Dying jingle, at 0.6 of music
                                // volume, used only when the player controls the boss.
                                if (Sound.musicvolumefade < 0.5f && IsControlled())
                                {
                                    float soundvol = Sound.soundvolume;
                                    Sound.soundvolume = Sound.musicvolume * 0.6f;
                                    Sound.LoadAndPlay("winvirs");
                                    Sound.soundvolume = soundvol;
                                }
                            }
                            fortress.donotdraw = true;
                            fortress.disintegrationpercent += 1f / (250 + waitfortress2);
                        }

                        // Beam envelope. laseranim ramps over 60 ticks from ignition, laseranim2
                        // over 30 ticks from tick 220 + waitfortress, each sine-eased (halfway
                        // gives about 0.707). transparency fades both to 0 over 120 ticks from 580
                        // + waitfortress2.
                        if (actiontimer >= 120)
                        {
                            float laseranim = MathHelper.Clamp((actiontimer - (180 + brickheight)) / 60f, 0, 1);
                            float laseranim2 = MathHelper.Clamp((actiontimer - (220 + waitfortress)) / 30f, 0, 1);
                            laseranim = (float)Math.Sin(laseranim * Math.PI / 2);
                            laseranim2 = (float)Math.Sin(laseranim2 * Math.PI / 2);
                            float transparency = 1 - MathHelper.Clamp((actiontimer - (580 + waitfortress2)) / 120f, 0, 1);
                            laseranim *= transparency;
                            laseranim2 *= transparency;
                            // The crackle sounds play only after the fortress is hidden and while
                            // the beam is still visible.
                            if (fortress.donotdraw && transparency > 0)
                            {
                                if (frame % 12 == 0)
                                {
                                    Sound.Play("shutdown", 0.8f * laseranim2, Math.Min((float)Math.Sin(laseranim2 * Math.PI) * 4, 1) * 2 - 1);
                                }
                                if (frame % 5 == 0)
                                {
                                    Sound.Play("beep", 1f * laseranim2, (float)rand.NextDouble() * 2 - 1);
                                }
                            }
                            // Three beams. j = -1, 0, 1 fan out by up to ±0.35 radians as
                            // laseranim2 grows. Each reaches a screen width (scaled by zoom) plus
                            // 20 ahead, and position2 is doubled past that end so the far tip
                            // stays off screen.
                            for (int j = -(1); j <= (1); j++)
                            {
                                Vector2 pos2 = position + headpos + AngleToVector(mouthangle) * 50;
                                Vector2 end = pos2 + RotateVectorAroundPoint(new Vector2(screenwidth / camerazoom + 20, 0), Vector2.Zero, j * 0.35f * laseranim2);
                                ParticleSp part = new ParticleSp(ParticleSpType.Laser);
                                part.position = pos2;
                                part.position2 = end + (end - pos2);
                                part.deletetime = 10;
                                part.laserwidth *= 80 * laseranim;
                                part.graphics.Y += 64;
                                part.graphics.Width /= 2;
                                part.deletespeed = 0.1f;
                                part.customlasercolor = true;
                                part.colortarget = Color.Red;
                                part.particlepercent = 0;
                                part.endparticle = false;
                                part.layer = -1;
                                positivelightning.Add(part);

                                part = new ParticleSp(ParticleSpType.Laser);
                                part.position = pos2;
                                part.position2 = end + (end - pos2);
                                part.deletetime = 10;
                                part.laserwidth *= 60 * laseranim;
                                part.graphics.Y += 64;
                                part.graphics.Width /= 2;
                                part.deletespeed = 0.1f;
                                part.customlasercolor = true;
                                part.colortarget = HSV(frame / 60f, 1, 1, 1);
                                part.particlepercent = 0;
                                part.endparticle = false;
                                part.layer = -1;
                                negativelightning.Add(part);

                                // The wind layer is built for every beam but only added once the
                                // fortress is hidden.
                                part = new ParticleSp(ParticleSpType.Wind);
                                part.layer = 1;
                                part.position = pos2 + new Vector2(200, 0);
                                part.position2 = end;
                                part.wrap = false;
                                part.deletetime = 10;
                                part.laserwidth *= 30 * laseranim;
                                part.customlasercolor = true;
                                part.colortarget = HSV(frame / 60f, 1, 1, 1);
                                part.deletespeed = 1;
                                part.particlepercent = 0;
                                part.endparticle = false;
                                if (fortress.donotdraw)
                                {
                                    part.layer = -1;
                                    positivelightning.Add(part);
                                }

                                float angle = AngleTo(pos2, end);
                                // Four sparks per beam start at random points between 10% and 100%
                                // of its length. They fly perpendicular to it, go into
                                // positiveparticles, and are not drawn by the usual particle pass.
                                for (int i = 0; i < 4; i++)
                                {
                                    Vector2 position = Vector2.Lerp(pos2, end, (float)rand.NextDouble() * 0.9f + 0.1f);
                                    Vector2 speed = RotateVectorAroundPoint(new Vector2(0, RandUnit()), Vector2.Zero, angle) * 20 * laseranim;
                                    Particle thisparticle = new Particle(position, speed, 5, 5 * laseranim, 5 * laseranim, Color.White, Color.Red, 0, 30, new Vector2(1, 1), new Vector2(1, 0), AngleTo(Vector2.Zero, speed));
                                    thisparticle.draw = false;
                                    positiveparticles.Add(thisparticle);
                                }

                                // Only the centre beam adds screen shake and an explosion at the
                                // head, scaled by the envelopes.
                                if (j == 0 && fortress.donotdraw)
                                {
                                    ShakeScreen(5, 20 * transparency);
                                    BigExplosion(position + headpos, brickheight, 0.3f * laseranim, 0.3f * laseranim2, Color.Red);
                                }
                            }
                        }
                    }
                }

                // Mouth pose. progress1 covers extension 0 to 0.5 and progress2 covers 0.5 to 1.
                // An extension of 0.75 gives p1 = 1 and p2 = 0.5. aiclawaim selects the pose.
                int eyeballanim = aiclawaim;
                float speeddecrease = 1.0f / 120;
                int distancefrompivot = 312;

                float progress1 = Math.Min(mouthextendpercent * 2, 1);
                float progress2 = Math.Max(mouthextendpercent * 2 - 1, 0);
                // Aims 0, 1 and 4 push the joint forward 600·(p1 + p2)/2, drop it by (-50, 100)·p2
                // and tip the head up by −1.8·p2 radians. Aim 1 halves progress2 and aim 4 scales
                // it to 0.15, giving a shallower tilt.
                if (eyeballanim <= 1 || eyeballanim == 4)
                {
                    if (eyeballanim == 1)
                        progress2 *= 0.5f;
                    if (eyeballanim == 4)
                        progress2 *= 0.15f;
                    jointpos1 = defaultheadpos + new Vector2(1, 0) * -distancefrompivot + new Vector2(600, 0) * (progress1 + progress2) / 2;
                    jointpos1 += new Vector2(-50, 100) * progress2;
                    mouthangle = -1.8f * progress2;

                    headpos = jointpos1 + AngleToVector(mouthangle) * distancefrompivot;
                }
                else if (eyeballanim == 2)
                {
                    jointpos1 = defaultheadpos + new Vector2(1, 0) * -distancefrompivot + new Vector2(600, 0) * (progress1) / 2;
                    jointpos1 += new Vector2(200, 0) * progress2;
                    if (faceBroken)
                    {
                        // Broken-face bite sequence from tick 50 to 300. progress3 = ((t −
                        // 50)/110)^1.5, and the angle is 1 − |cos(π·progress3)|, so each half
                        // period is one bite. At t = 105, progress3 ≈ 0.354 and the angle ≈ 0.55.
                        if (actiontimer > 50 && action == Action.Chomp)
                        {
                            float chompdirection = -0.5f;

                            if (actiontimer < 300)
                            {
                                float chompwait = 50;
                                float chomphalf = 60 + chompwait;
                                float chomprate = 1.5f;
                                float progress3 = (actiontimer - chompwait) / (chomphalf);
                                progress3 = (float)Math.Pow(progress3, chomprate);
                                float progress4 = (actiontimer - (chompwait + 1)) / (chomphalf);
                                progress4 = (float)Math.Pow(progress4, chomprate);
                                mouthangle = 1 - Math.Abs((float)Math.Cos(progress3 * Math.PI));
                                // Each completed bite, counted by rounding progress3, halves the
                                // remaining gap to 1. Later bites therefore open less and stay
                                // closer to fully raised.
                                for (int i = 0; i < (int)(progress3 + 0.5f); i++)
                                    mouthangle += (1 - mouthangle) / 2;
                                if (mouthangle > 1)
                                    mouthangle = 1;

                                // progress4 is the same curve one tick earlier. When the rounded
                                // bite count changes between the two, an impact plays at volume 1
                                // − progress3/5, getting quieter with each bite.
                                if ((int)(progress3 + 0.5f) != (int)(progress4 + 0.5f))
                                {
                                    float volume = (1 - progress3 / (5));
                                    Sound.Play("yolomowalk", volume);
                                    Sound.Play("clang", volume);
                                    Sound.Play("mechstep", volume * 0.8f, 1);
                                    ShakeScreen(30, 20 * volume);
                                }
                            }
                            else
                                mouthangle = 1;

                            // The result is scaled by -0.5. The joint moves by −200 times the
                            // angle and the head by (400, -500) times the angle.
                            mouthangle *= chompdirection;
                            jointpos1.Y -= mouthangle * 200;
                            headpos = jointpos1 + new Vector2(1, 0) * distancefrompivot + new Vector2(400, -500) * mouthangle;
                        }
                        else
                            headpos = jointpos1 + new Vector2(1, 0) * distancefrompivot + new Vector2(0, 50) * mouthangle;
                    }
                    else if (timesincelastflamethrower > 0)
                    {

                        // While the flamethrower is idle, the angle returns to 0 by 1/120 per
                        // frame and snaps to 0 once within one step.
                        if (Math.Abs(mouthangle) < speeddecrease)
                            mouthangle = 0;
                        else
                            mouthangle -= Math.Sign(mouthangle) * speeddecrease;
                    }

                    if (!faceBroken)
                        headpos = jointpos1 + new Vector2(1, 0) * distancefrompivot + new Vector2(0, 50) * mouthangle;
                }
                else if (eyeballanim == 3)
                {
                    progress2 *= 0.5f;
                    jointpos1 = defaultheadpos + new Vector2(1, 0) * -distancefrompivot + new Vector2(600, 0) * (progress1 + progress2) / 2;
                    jointpos1 += new Vector2(50, -150) * progress2;
                    mouthangle = 1.3f * progress2;

                    headpos = jointpos1 + AngleToVector(mouthangle) * distancefrompivot;
                }

                // Above 0.4 extension, the second joint is placed one pivot length (312) from the
                // first, toward a point 200 left of the default head. Otherwise the two joints
                // coincide.
                if (mouthextendpercent > 0.4f)
                {
                    jointpos2 = jointpos1 + AngleToVector(AngleTo(jointpos1, defaultheadpos + new Vector2(-200, 0))) * distancefrompivot;
                }
                else
                {
                    jointpos2 = jointpos1;
                }
                const float WAIT = 0;

                bool faceonplayer = IsControlled();
                bool chomp = false;
                // Chomps come from a kick press, or on the scripted intro frames 270 to 310 every
                // 5 frames, which gives 9 chomps.
                if (ControlledKick() == input.push || (IsControlled() && frame >= 300 - 30 + WAIT && frame <= 300 + 10 && frame % 5 == 0))
                {
                    chomp = true;
                }
                // The broken face gets one face-on chomp at broketime + brickheight. The action
                // resets to None so the chomp below can start it.
                if (facebrokenframes == broketime + brickheight && action != Action.Dying && action != Action.SuperLaser)
                {
                    chomp = true;
                    faceonplayer = true;
                    action = Action.None;
                    actiontimer = 0;
                }
                if (action == Action.None)
                {
                    // The AI chomp cycle runs in frames: from 600 down to 60 as GetAIStep rises
                    // without a fortress, and from 700 down to 400 with one.
                    if (fortress != null)
                        aimouthdelay -= MathHelper.Lerp(1 / 700f, 1 / 400f, GetAIStep());
                    else
                        aimouthdelay -= MathHelper.Lerp(1 / 600f, 1 / 60f, GetAIStep());
                }

                // A controlled boss picks its aim while the mouth is in the first half of
                // extension. Straight is the default, or aim 4 with a fortress while the
                // flamethrower is idle. Up gives 1 and Down gives 3; Down is checked last and wins
                // when both are held.
                if (mouthextendpercent > 0 && mouthextendpercent < 0.5f && IsControlled())
                {
                    aiclawaim = 2;
                    if (fortress != null && timesincelastflamethrower > 0)
                        aiclawaim = 4;
                    if (ControlledUp() == input.hold)
                        aiclawaim = 1;
                    if (ControlledDown() == input.hold)
                        aiclawaim = 3;
                }
                else if (mouthextendpercent > 0 && mouthextendpercent < 0.5f && !ridable)
                {
                    aiclawaim = 0;
                    if (player.position.X > position.X)
                    {
                        float playerangle = AngleTo(position, GetNearestPlayer(position + new Vector2(600, 0)));

                        if (playerangle <= -1.1f)
                            aiclawaim = 0;
                        else if (playerangle < -0.4f)
                            aiclawaim = 1;
                        else if (playerangle < 0.2f)
                        {
                            if (fortress != null)
                                aiclawaim = 4;
                            else
                                aiclawaim = 2;
                        }
                        else
                            aiclawaim = 3;
                    }
                }

                // A fully retracted mouth resets the aim to 2, so the next extension starts
                // straight.
                if (mouthextendpercent == 0)
                    aiclawaim = 2;

                // The AI chomps when its delay expires, but waits while the spark is active and
                // ailaserdelay is at 0.2 or below, so a chomp does not start just as the laser is
                // due.
                if (!ridable && aimouthdelay <= 0)
                {
                    if (ailaserdelay > 0.2f || !sparkactive)
                    {
                        chomp = true;
                        aimouthdelay = 1;
                    }
                }

                // In an uncontrolled SlowChomp, chains launch at ticks 230, 260 and 290.
                if (action == Action.SlowChomp && !moved)
                {
                    for (int i = 0; i < 3; i++)
                        if (actiontimer == 230 + i * 30)
                            chomp = true;
                }
                // SpawnEnemy spawns at ticks 200, 215, 230, 245 and 260 while under the cap.
                // Reaching the cap jumps the timer to 275, past the remaining spawn ticks;
                // retraction still waits for 310.
                if (action == Action.SpawnEnemy)
                {
                    for (int i = 0; i < 5; i++)
                        if (actiontimer == 200 + i * 15)
                        {
                            if (k2 < maxnumber)
                            {
                                SpawnEnemy(position + headpos + AngleToVector(mouthangle) * 120);
                            }
                            else
                            {
                                actiontimer = 120 + 155;
                            }
                        }
                }

                if (chomp)
                {
                    // A chomp from None starts Chomp when face-on (controlled, or the scripted
                    // break chomp), otherwise SlowChomp. Nothing starts while small mouths attack.
                    if (action == Action.None)
                    {
                        if (!IsAttackingWithSmallMouths())
                        {
                            if (faceonplayer)
                            {
                                action = Action.Chomp;
                                actiontimer = 0;
                                Sound.Play("demonslash", 1f, 1f, true, position);
                                Sound.Play("demonslash", 1f, 0f, true, position);
                                Sound.Play("demonslash", 1f, -1f, true, position);
                                ShakeScreen(brickheight, 20);
                            }
                            else
                            {
                                action = Action.SlowChomp;
                                actiontimer = 0;
                            }
                        }
                    }
                    else if (action == Action.Chomp || action == Action.SlowChomp)
                    {
                        // During a chomp with the mouth past half extension, the first idle chain
                        // is launched: its angle is seeded and its links are gathered at the head.
                        // Setting i to chains.Length ends the loop, so one chomp launches at most
                        // one chain.
                        if (mouthextendpercent > 0.5f)
                        {
                            for (int i = 0; i < chains.Length; i++)
                            {
                                if (mouthattackpercent[i] == 0)
                                {
                                    chainretracting[i] = false;
                                    chainanimationtime[i] = 0;
                                    chainangles[i] = RandUnit();
                                    for (int j = 0; j < chains[i].positions.Length; j++)
                                    {
                                        chains[i].positions[j] = position + headpos;
                                    }
                                    i = chains.Length;
                                }
                            }
                        }
                    }
                }

                // Per-chain update. An extending chain gains 1/20 per frame. A ridable AI boss
                // pulls its chain back at 0.8; above 2 it retracts with link speeds scattered and
                // pulled toward the head, scaled by link index.
                for (int i = 0; i < chains.Length; i++)
                {
                    if (!chainretracting[i])
                    {
                        if (mouthattackpercent[i] == 0)
                        {
                            Sound.Play("demonslash", 1f, 1f, true, position);
                        }
                        chainanimationtime[i] += 1f / 20;
                        mouthattackpercent[i] += 1f / 20;
                        if (mouthattackpercent[i] > 0.8f && ridable && !IsControlled())
                        {
                            chainretracting[i] = true;
                        }
                        if (mouthattackpercent[i] > 2)
                        {
                            chainretracting[i] = true;
                            for (int j = 0; j < chains[i].speeds.Length; j++)
                            {
                                chains[i].speeds[j] = new Vector2(RandUnit(), RandUnit()) + AngleToVector(AngleTo(position + headpos, chains[i].positions[j])) * (-5f * j / chains[i].speeds.Length);
                            }
                            // Restarting retraction at 1.5 means 90 frames at 1/60 per frame, or
                            // 60 frames in None where another 1/120 is subtracted.
                            mouthattackpercent[i] = 1.5f;
                        }
                    }
                    else if (!ridable || IsControlled())
                    {
                        float lastpercent = mouthattackpercent[i];
                        mouthattackpercent[i] -= 1f / 60;
                        if (action == GigaDengrahx.Action.None)
                            mouthattackpercent[i] -= 1f / 120;
                        // The click plays on the frame a chain fully retracts.
                        if (mouthattackpercent[i] <= 0 && lastpercent > 0)
                            Sound.Play("click", 1f, 0, true, position);
                        if (mouthattackpercent[i] < 0)
                            mouthattackpercent[i] = 0;
                    }
                    chains[i].position = position + headpos;
                    if (mouthattackpercent[i] > 0 && !chainretracting[i])
                    {
                        // Past full progress, the extended chain writhes vertically, fading out
                        // over one more unit of progress. Sparks trail from the tip while the
                        // percentage is between 0.1 and 1.5.
                        Vector2 movewrithe = Vector2.Zero;
                        float progress = mouthattackpercent[i] + 0.2f;
                        if (progress >= 1)
                        {
                            if (!ridable || IsControlled())
                            {
                                movewrithe.Y = (float)Math.Sin(frame * 2) * Math.Max(1 - (progress - 1) * 1f, 0) * 10;
                            }
                        }
                        if (mouthattackpercent[i] > 0.1f && mouthattackpercent[i] < 1.5f)
                        {
                            if (!ridable || IsControlled())
                            {
                                float angle = AngleTo(chains[i].positions[chains[i].positions.Length - 1], chains[i].positions[chains[i].positions.Length - 2]);
                                new Particle(chains[i].positions[chains[i].positions.Length - 1] + AngleToVector(RandAngle()) * 40, AngleToVector(angle) * 10,
                                    5, 1, 2, Color.White, Color.Blue, 0, 10, new Vector2(1, 0.2f), new Vector2(1, 0), angle, 3);
                            }
                        }
                        progress = Math.Min(progress, 1);
                        // Chains 1 and 2 fan out by ∓0.4 radians from the mouth angle. The target
                        // line is 40 units per link long, and a sideways bend comes from the
                        // seeded chainangles.
                        float chainangle = mouthangle;
                        float changeangle = 0;
                        if (i == 1)
                            changeangle -= 0.4f;
                        if (i == 2)
                            changeangle += 0.4f;
                        Vector2 targetposition = chains[i].position + RotateVectorAroundPoint(new Vector2(40 * chains[i].positions.Length * direction, 0), Vector2.Zero, chainangle + changeangle);
                        float targetextra = chainangles[i] - changeangle;
                        Vector2 targetextrapos = RotateVectorAroundPoint(new Vector2(-Math.Abs(targetextra * 5), 15 * targetextra) * chains[i].positions.Length, Vector2.Zero, chainangle + changeangle);
                        for (int j = 0; j < chains[i].positions.Length; j++)
                        {
                            // The tip leads: link j starts moving once progress exceeds 1 − j/n.
                            // With 10 links at progress 0.5, links 6 to 9 are out and the rest
                            // stay at the root. positionpercent still pulls each new link toward
                            // the root until its own progress passes 0.2.
                            float thisprogress = progress - (1 - (float)j / chains[i].positions.Length);
                            float positionpercent = 1;
                            if (thisprogress > 0)
                            {
                                chains[i].positions[j] = Vector2.Lerp(chains[i].position, targetposition + targetextrapos * ((float)j / chains[i].positions.Length), thisprogress) + movewrithe;
                                chains[i].speeds[j] = new Vector2(direction * 2, 0);
                                positionpercent = Math.Max(1 - thisprogress * 5, 0);
                            }
                            chains[i].positions[j] += (chains[i].position + new Vector2(j * -direction, 0) + movewrithe - chains[i].positions[j]) * positionpercent;
                        }
                    }
                    else if (mouthattackpercent[i] > 0 && chainretracting[i])
                    {
                        for (int j = 0; j < chains[i].positions.Length; j++)
                        {
                            // Retraction reels in root-side links first, since progress = (1 −
                            // j/n) − percent turns positive for small j as percent falls. Each
                            // link is pulled the whole way once its progress reaches 0.5.
                            float progress = (1 - (float)j / chains[i].positions.Length) - mouthattackpercent[i];
                            if (progress > 0)
                            {
                                float percent = Math.Min(progress * 2, 1);
                                chains[i].positions[j] += (chains[i].position + new Vector2(0, j) - chains[i].positions[j]) * percent;
                            }
                        }
                        chains[i].gravity = 0;
                        // The retracting tip is nudged up while any of five probes 40 below it
                        // touches terrain. A tip under the body within 200 horizontally is pushed
                        // toward 200 in front of the boss.
                        for (int j = -2; j <= 2; j++)
                            if (TerrainCheckCamera(chains[i].positions[chains[i].positions.Length - 1] + new Vector2(j * 20, 40)))
                            {
                                chains[i].positions[chains[i].positions.Length - 1].Y -= 1;
                                chains[i].speeds[chains[i].positions.Length - 1].Y = 0;
                            }
                        if (chains[i].positions[chains[i].positions.Length - 1].Y > position.Y && Math.Abs(chains[i].positions[chains[i].positions.Length - 1].X - position.X) < 200)
                            chains[i].positions[chains[i].positions.Length - 1].X += (position.X + (direction * 200) - chains[i].positions[chains[i].positions.Length - 1].X) * 0.2f;
                    }
                    else
                    {
                        // An idle chain collapses onto its root with zero speed.
                        for (int j = 0; j < chains[i].positions.Length; j++)
                        {
                            chains[i].positions[j] = chains[i].position;
                            chains[i].speeds[j] = Vector2.Zero;
                        }
                    }

                    int oldheadframe = headframe[i];
                    // Idle heads alternate frames 0 and 1 every 30 frames. An extending head
                    // advances one step every 2 frames through 1, 2, 3, 3, 4 (values above 3 drop
                    // by one). The flamethrower overrides this with 3 below 1 and 2 below 6.
                    headframe[i] = frame / 30 % 2;
                    if (mouthattackpercent[i] > 0 && !chainretracting[i])
                    {
                        headframe[i] = (int)(chainanimationtime[i] * 10) % 5 + 1;
                        if (headframe[i] > 3)
                            headframe[i]--;
                    }
                    if (timesincelastflamethrower < 1)
                        headframe[i] = 3;
                    else if (timesincelastflamethrower < 6)
                        headframe[i] = 2;

                    if (mouthattackpercent[i] > 0)
                    {
                        bool hit = false;
                        // A non-retracting AI chain tip hurts the player within radius 50. The
                        // damage value is 15, or 25 for version 0 with a fortress. A return of 2
                        // from CollisionRadiusPlayer counts as a hit.
                        if (!ridable && !chainretracting[i])
                        {
                            int chainsize2 = 15;
                            if (version == 0 && fortress != null)
                                chainsize2 = 25;
                            hit = CollisionRadiusPlayer(chains[i].positions[chains[i].positions.Length - 1], 50, chainsize2, this) == 2;
                        }

                        // The frame a head turns to 4 is its impact. A ridable boss's tip damages
                        // enemies, and version > 0 fires three bolts 120° apart from a random
                        // start. The bolts are 400 long when controlled or 300 otherwise, and
                        // share one shot ID.
                        if (headframe[i] == 4 && oldheadframe != 4)
                        {
                            Sound.Play("shing", 1f, 1f, true, chains[i].positions[chains[i].positions.Length - 1]);
                            Sound.Play("crash", 0.5f, 1f, true, chains[i].positions[chains[i].positions.Length - 1]);
                            int shotid = NewShotID();
                            if (ridable)
                            {
                                hit = CollisionRadiusEnemy(chains[i].positions[chains[i].positions.Length - 1], 70, 30, shotid, new int[0]) != DamageRet.Miss;
                            }
                            if (version > 0)
                            {
                                Sound.Play("lightning", 1f, 0, true, position);
                                int lightningcount = 3;
                                float angleoffset = RandAngle();
                                for (int j = 0; j < lightningcount; j++)
                                {
                                    float angle = angleoffset + j * MathHelper.Pi * 2 / lightningcount;
                                    Vector2 start = chains[i].positions[chains[i].positions.Length - 1];
                                    KrijylBolt bolt;
                                    if (IsControlled())
                                    {
                                        bolt = new KrijylBolt(start, start + AngleToVector(angle) * 400, 30, true, true, false, this);
                                    }
                                    else
                                    {
                                        bolt = new KrijylBolt(start, start + AngleToVector(angle) * 300, brickheight, true, true, false, this);
                                    }
                                    bolt.isPlayerControlled = IsControlled();
                                    bolt.reflectdamage = 30;
                                    bolt.shotid = shotid;
                                }
                            }
                        }
                        if (hit)
                        {
                            ShakeScreen(20, 15);
                            FreezeForFrames(1);
                            BigExplosion(chains[i].positions[chains[i].positions.Length - 1], 20, 0.2f, 0.2f, Color.White);
                            Sound.Play("shing", 1, -10, true, chains[i].positions[chains[i].positions.Length - 1]);
                            Sound.Play("explode2", 1, 1, true, chains[i].positions[chains[i].positions.Length - 1]);
                            for (int j = 0; j < 4; j++)
                            {
                                float angle = AngleTo(chains[i].positions[chains[i].positions.Length - 2], chains[i].positions[chains[i].positions.Length - 1]);
                                Vector2 dir = AngleToVector(angle);
                                angle += (float)Math.PI / 2 + RandUnit() * 0.4f;
                                new Particle(chains[i].positions[chains[i].positions.Length - 1] + dir * (20 + j * 5),
                                    Vector2.Zero, 4, 10, 10, Color.White, Color.White, 0, rand.Next(8, 14), new Vector2(1, 0.03f), new Vector2(1, 0), angle);
                            }
                        }

                        // Terrain is carved at the tip each time a head enters frame 4 or frame 2.
                        if (headframe[i] == 4 && oldheadframe != 4 || headframe[i] == 2 && oldheadframe != 2)
                        {
                            DestroyTerrainCircle(chains[i].positions[chains[i].positions.Length - 1], brickheight, 10, 3);
                        }
                    }
                }

                float barriersize = GetBarrierSize();
                // Barrier visuals run while it is not fully destroyed, and always for version > 0.
                // Four points orbit at 0.92 of the barrier radius, advancing 1/20 radian per
                // frame. Version 0 draws particles that thin as destruction rises; other versions
                // draw lightning in the inverse of the barrier colour.
                if (GetBarrierDestructionPercent() < 1 || version > 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        float angle = frame / 20f + i * MathHelper.ToRadians(90f);
                        Vector2 pos = position + AngleToVector(angle) * (barriersize * 0.92f);
                        if (version == 0)
                        {
                            if (OnScreen(pos, 40))
                                new Particle(pos, AngleToVector(angle) * 1, 5, 0, 2, Color.White, GetBarrierColor(0), 0, 30, new Vector2(0.2f * (1 - GetBarrierDestructionPercent()), 1) * Math.Max(1 - teleportpercent * 2, 0), new Vector2(0, 1), angle, 3);
                        }
                        else
                        {
                            if (OnScreen(pos, 40) && GetBarrierDestructionPercent() < 1)
                            {
                                ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                lightning.position = pos;
                                lightning.position2 = pos;
                                lightning.speed = AngleToVector(RandAngle()) * RandUnit() * 3;
                                lightning.deletetime = 10;
                                lightning.laserwidth *= 20 * (1 - teleportpercent) * (1 - GetBarrierDestructionPercent());
                                lightning.layer = 0;
                                lightning.customlasercolor = true;
                                lightning.colortarget = GetBarrierColor(0);

                                lightning.colortarget = new Color(1 - lightning.colortarget.R / 255f, 1 - lightning.colortarget.G / 255f, 1 - lightning.colortarget.B / 255f, 1 - hixantpercent - teleportpercent);
                            }
                            // Random sparks around the head appear only at angles further from
                            // mouthangle than mouthopen, so the open mouth shows a gap in the
                            // crackle.
                            angle = RandAngle();
                            if (Math.Abs(MathHelper.WrapAngle(angle) - mouthangle) > mouthopen && !broken)
                            {
                                pos = position + headpos + AngleToVector(angle) * 200 + AngleToVector(mouthangle) * 150 + AngleToVector(mouthangle - (float)(Math.PI / 2)) * 10;
                                ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                lightning.position = pos;
                                lightning.position2 = pos;
                                lightning.speed = AngleToVector(RandAngle()) * RandUnit() * 7;
                                lightning.deletetime = 10;
                                lightning.deletespeed *= 4;
                                lightning.laserwidth *= 10 * (1 - teleportpercent);
                                lightning.customlasercolor = true;
                                lightning.colortarget = new Color(0, 0, 1, 1 - hixantpercent - teleportpercent);
                            }
                        }
                    }
                }

                // True before the face breaks and for the first 190 frames of the break sequence.
                // Barrier pushing and enemy herding only run while it holds.
                bool intimechamber = facebrokenframes < broketime;
                if (intimechamber)
                {
                    // A player inside the barrier is placed 2 units outside its rim, held off the
                    // screen's left side. For version > 0 the contact deals electric damage unless
                    // the face is broken; the collisioninfo tag is added only for that call.
                    if (player.enemycontrolling == null && DistanceSq(position, player.positioncenter()) < barriersize * barriersize)
                    {
                        float angle = AngleTo(position, player.positioncenter());
                        Vector2 target = position + AngleToVector(angle) * (barriersize + 2) - (player.positioncenter() - player.position);
                        player.position = target;
                        if (player.position.X < screensidesthreshold)
                        {
                            player.position.X = screensidesthreshold;
                            player.position.Y -= 2;
                        }
                        if (version > 0)
                        {
                            collisioninfo.Add("electric:1");
                            if (!faceBroken)
                                DamagePlayer(position, 5, 0, 0, true, this);
                            collisioninfo.Remove("electric:1");
                        }
                        else
                        {
                            Vector2 speed = AngleToVector(angle) * 3;
                            int time = 10;
                            new Particle(player.positioncenter() + AngleToVector(RandAngle()) * RandUnit() * 55 - speed * time / 2, speed,
                                5, 0.5f, 0.5f, Color.White, Color.Green, 0, time, new Vector2(1, 0.5f), new Vector2(1, 0), angle);
                        }
                    }

                    for (int i = 0; i < enemies.Count(); i++)
                    {
                        // Ordinary enemies inside the barrier drift outward by 1% of the gap per
                        // frame, and a controlled version > 0 boss damages them. Boss types and
                        // spawning enemies are exempt, as is everything during Appear. One pushed
                        // off the level is killed.
                        if (!(enemies[i] is GigaDengrahx) && !(enemies[i] is FortressVirs) &&
                            !(enemies[i] is Zerynex) && !enemies[i].spawning &&
                            enemies[i].isEnemy && action != Action.Appear)
                            if (DistanceSq(position, enemies[i].position) < barriersize * barriersize)
                            {
                                if (version > 0 && IsControlled())
                                    enemies[i].Damage(position, 50, flamehitid, new int[] { -1 }, true, 1f, true, 2f, Vector2.Zero, 0);

                                float angle = AngleTo(position, enemies[i].position);
                                Vector2 target = position + AngleToVector(angle) * (barriersize + 2);
                                enemies[i].position += (target - enemies[i].position) * 0.01f;
                                if (enemies[i] is Gehligrukai)
                                {
                                    (enemies[i] as Gehligrukai).targetpos += ((target - enemies[i].position) - (enemies[i] as Gehligrukai).targetpos) * 0.01f;
                                }
                                if (!OnLevel(enemies[i].position, -screensidesthreshold))
                                {
                                    enemies[i].hitpoints = 0;
                                    enemies[i].Death();
                                }
                            }

                        // Outside control, enemies farther than twice the barrier radius are drawn
                        // toward just inside the rim by 0.5% of the gap per frame. The comparison
                        // squares 2r.
                        if (!IsControlled() && DistanceSq(position, enemies[i].position) > barriersize * 2 * (barriersize * 2)
                            && !(enemies[i] is FortressVirs))
                        {
                            float angle = AngleTo(position, enemies[i].position);
                            Vector2 target = position + AngleToVector(angle) * (barriersize - 2);
                            enemies[i].position += (target - enemies[i].position) * 0.005f;
                            if (enemies[i] is Gehligrukai)
                            {
                                (enemies[i] as Gehligrukai).targetpos += ((target - enemies[i].position) - (enemies[i] as Gehligrukai).targetpos) * 0.01f;
                            }
                        }

                        // Without a fortress, every enemy also drifts toward the nearest player: 1
                        // unit per frame off screen (normalized when further than 1 unit away) and
                        // 1/20 of that on screen.
                        if (fortress == null)
                        {
                            Vector2 difference = GetNearestPlayer(enemies[i].position) - enemies[i].position;
                            if (DistanceSq(Vector2.Zero, difference) > 1)
                                difference.Normalize();
                            if (OnScreen(enemies[i].position, 0))
                                difference /= 20;
                            enemies[i].position += difference;
                        }
                    }

                    // Pickups inside the barrier are eased vertically to the rim, lose vertical
                    // speed, stay above the floor margin, and slide right 2 per frame when below
                    // the boss.
                    for (int i = 0; i < Items.itempickups.Count(); i++)
                        if (DistanceSq(position, Items.itempickups[i].position) < barriersize * barriersize)
                        {
                            float angle = AngleTo(position, Items.itempickups[i].position);
                            Vector2 target = position + AngleToVector(angle) * (barriersize);
                            Items.itempickups[i].position.Y += (target.Y - Items.itempickups[i].position.Y) * 0.1f;
                            Items.itempickups[i].speed.Y += (0 - Items.itempickups[i].speed.Y) * 0.1f;

                            if (Items.itempickups[i].position.Y > playheight - screenbottomthreshold)
                                Items.itempickups[i].position.Y = playheight - screenbottomthreshold;

                            if (Items.itempickups[i].position.Y > position.Y)
                                Items.itempickups[i].position.X += 2;
                        }
                }

                if (ControlledShot4() == input.hold && moved || (timesincelastflamethrower < 0 || (action == Action.SlowChomp && mouthextendpercent >= oldmouthextendpercent && shoulddecreasemouthopen)))
                {
                    // The flamethrower works only on the ground with the face intact. It fires
                    // every frame when ridable, or once timesincelastflamethrower has counted up
                    // to exactly 0.
                    if (onground && !faceBroken)
                    {
                        if (fuel > 0)
                        {
                            if (ridable || timesincelastflamethrower == 0)
                                Flamethrower();

                            // Starting from idle, a ridable boss gets a 20-frame warm-up. The AI
                            // gets 90 frames with 80 converging streaks, using the same
                            // exact-arrival acceleration as the finale charge.
                            if (timesincelastflamethrower > 0)
                            {
                                if (ridable)
                                {
                                    timesincelastflamethrower = -20;
                                    Sound.Play("lightning");
                                    Sound.Play("lightsaber", 1, -1);
                                }
                                else
                                {
                                    timesincelastflamethrower = -(10) * 9;
                                    Sound.Play("flame");
                                    for (int i = 0; i < 80; i++)
                                    {
                                        int time = rand.Next(90, 110);
                                        Vector2 vel = AngleToVector(RandUnit()) * (float)rand.NextDouble() * 600;
                                        ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                        lightning.position = position + headpos + AngleToVector(RandAngle()) * 20 + AngleToVector(mouthangle) * 100 + vel;
                                        lightning.position2 = lightning.position;
                                        lightning.speed2 = vel / -time;
                                        lightning.speed = Vector2.Zero;
                                        lightning.acceleration = -vel / (0.5f * time * time);
                                        lightning.deletetime = time;
                                        lightning.deletespeed = 1;
                                        lightning.customlasercolor = true;
                                        lightning.colortarget = Color.White;
                                        lightning.wrap = false;
                                        lightning.laserwidth *= 5;
                                        lightning.colortarget = new Color(0, (float)rand.NextDouble(), 1);
                                        lightning.layer = -1;
                                        positivelightning.Add(lightning);
                                    }
                                }
                            }
                            else if (timesincelastflamethrower < 0)
                            {
                                timesincelastflamethrower++;
                                if (!ridable)
                                {
                                    if (timesincelastflamethrower == 0)
                                    {
                                        Sound.Play("lightning");
                                        Sound.Play("lightsaber", 1, -1);
                                    }
                                }
                            }

                            if (frame % 15 == 0)
                            {
                                if (ridable || timesincelastflamethrower == 0)
                                    Sound.Play("lightning", 1, (float)rand.NextDouble() * 0.5f + 0.5f);
                            }
                            // The mouth snaps open within 4 frames while the flamethrower is
                            // engaged.
                            mouthopen += 1 / 4f;
                            if (mouthopen > 1)
                                mouthopen = 1;
                            soundpitches[1] = 1;

                            if (IsControlled())
                            {
                                // With the straight aim, a controlled boss tilts the flame by
                                // 1/120 per frame while Up or Down is held, within ±0.5 radians.
                                if (aiclawaim == 2)
                                {
                                    if (ControlledUp() == input.hold)
                                        mouthangle -= speeddecrease;
                                    if (ControlledDown() == input.hold)
                                        mouthangle += speeddecrease;

                                    mouthangle = MathHelper.Clamp(mouthangle, -0.5f, 0.5f);
                                }
                            }
                        }
                        else
                            timesincelastflamethrower++;
                        if (IsControlled())
                        {
                            // A full tank lasts 240 frames of controlled flamethrower.
                            fuel -= 1 / 240f;
                        }
                    }
                }
                else
                {
                    // Refuelling happens only when the flamethrower is not engaged and no teleport
                    // effect is showing. An empty tank refills in 300 frames for version > 0, or
                    // 400 for version 0.
                    timesincelastflamethrower++;
                    if (teleportpercent == 0)
                    {
                        if (version > 0)
                            fuel += 1 / 300f;
                        else
                            fuel += 1 / 400f;
                    }
                }
                fuel = MathHelper.Clamp(fuel, 0, 1);
                // A controlled jump on the ground with no laser charge teleports during free
                // control; so does the fortress timer hitting 500 (440 for version > 0). Each jump
                // costs 0.3 fuel. A non-ridable boss teleports even without that fuel.
                int teleportat = 500;
                if (version > 0)
                    teleportat = 440;
                if (ControlledJump() == input.push && onground && lasercharge == 0 && moved || (fortress != null && fortress.fortresstimer == teleportat))
                {
                    aiteleportdelay = 1;
                    if (fuel >= 0.3f || !ridable)
                    {
                        fuel -= 0.3f;
                        teleporting = true;
                        teleportvector = new Vector2(0, -500);
                        if (teleporting && teleportvector.Y < 0)
                            onground = false;
                    }
                    else
                        Sound.Play("error");
                }
                // The teleport effect builds over 30 frames. At completion the boss jumps by
                // teleportvector (500 up), drops to None, and its mouth and chains reset.
                if (teleporting)
                {
                    teleportpercent += 1f / 30;
                    if (teleportpercent >= 1)
                    {
                        teleporting = false;
                        position += teleportvector;
                        action = Action.None;
                        mouthextendpercent = 0;
                        mouthangle = 0;
                        mouthopen = 0;
                        for (int i = 0; i < mouthattackpercent.Length; i++)
                        {
                            mouthattackpercent[i] = 0;
                            chainretracting[i] = true;
                        }
                    }
                }
                else
                {
                    if (action == Action.Appear)
                    {
                        missiledelay = 240;
                        ailaserdelay = 1;
                        aimouthdelay = 1;
                        aiteleportdelay = 1;
                        // The entrance edge is the barrier's right rim, 500 further when the
                        // player controls a fortress. Once past brickheight frames, a player at or
                        // left of it is held there and loses control after the teleport drops past
                        // 0.1.
                        float edge = position.X + barriersize;
                        if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs)
                            edge += 500;
                        bool inbounds = teleportpercent < 1;
                        if (player.position.X <= edge && frame > brickheight)
                        {
                            // inbounds is false only while teleportpercent is still 1. Music
                            // starts on the first frame the player reaches the edge, with
                            // different arguments when a fortress exists.
                            if (!inbounds)
                            {
                                if (fortress == null)
                                    Sound.MusicPlay(6, 2, 20);
                                else
                                    Sound.MusicPlay(6, 2, 1, true, 500);
                            }
                            if (teleportpercent > 0.1f)
                            {
                                player.control = false;
                                player.position.X = edge;
                            }
                            inbounds = true;
                        }
                        invincible = true;
                        player.target = player.positioncenter();
                        player.target.Y = Math.Min(player.target.Y, cameray + ((550) / camerazoom));
                        if (inbounds)
                        {
                            // During the countdown, flashes and sounds fire at teleportpercent 1
                            // and at actiontimer 110, 300, 330, 450 and 510.
                            if (teleportpercent == 1 || actiontimer == 140 - 30 || actiontimer == 300 || actiontimer == 360 - 30 || actiontimer == 450 || actiontimer == 510)
                            {
                                Sound.Play("lightning", 1, -1);
                                Sound.Play("demonslash", 1, -1);
                                new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color((byte)255, (byte)255, (byte)255, (byte)255), Color.TransparentBlack, 0, 20, 4);
                            }
                            // The teleport drains over 300 frames when the player is free and
                            // uncontrolled, 400 when controlling a fortress, else 600. Until the
                            // player arrives, actiontimer is held at 0.
                            if (player.enemycontrolling == null && !player.control)
                                teleportpercent -= 1 / 300f;
                            else if (player.enemycontrolling != null && player.enemycontrolling is FortressVirs)
                                teleportpercent -= 1 / 400f;
                            else
                                teleportpercent -= 1 / 600f;
                            // hixantpercent stays 1 until teleportpercent falls below one third,
                            // then follows three times its value.
                            hixantpercent = Math.Min(teleportpercent * 3, 1);
                            hixantcenter = new Vector2(-10000);
                        }
                        else
                            actiontimer = 0;
                    }
                    else
                        teleportpercent -= 1f / 30;
                    // Once the teleport is over, gravity adds 0.5 to the vertical speed and
                    // applies it. The floor is 360 above playheight.
                    if (teleportpercent < 0)
                    {
                        if (action == Action.Appear)
                        {
                            aimovementdelay = 1;
                            aimovementoffset = 0;
                        }
                        hixantpercent = 0;

                        float oldy = position.Y;
                        float onfloor = playheight - 360;

                        teleportpercent = 0;
                        speed.Y += 0.5f;
                        position.Y += speed.Y;
                        // Landing from above plays the impact. If the landing ends the entrance,
                        // SlowChomp begins; without a fortress, control and missiles come back
                        // early, invincibility ends, the endless timer resumes and the health bar
                        // is named by version.
                        if (position.Y >= onfloor)
                        {
                            position.Y = onfloor;
                            if (oldy < onfloor)
                            {
                                Sound.Play("crash");
                                Sound.Play("explode2");
                                if (action == Action.Appear)
                                {
                                    if (fortress != null)
                                    {
                                        action = Action.SlowChomp;
                                        actiontimer = 0;
                                        Sound.Play("enemyexplode");
                                        Sound.Play("bossexplode", 1);
                                    }
                                    else
                                    {
                                        action = Action.SlowChomp;
                                        actiontimer = 0;
                                        ScreenFlash(0.5f, 15);
                                        missiledelay = 30;
                                        player.control = true;
                                        invincible = false;
                                        Sound.Play("explode2", 0.5f);
                                        Sound.Play("shing");
                                        endlesstimer.stop = false;
                                        if (version == 0)
                                            CreateHealthBar("Giga Dengrahx");
                                        else
                                            CreateHealthBar("Tera Dengrahx");
                                    }
                                }

                                ShakeScreen(120, 20);
                                onground = true;
                            }
                            speed.Y = 5;
                        }
                        else
                            speed.Y = 0;
                    }
                }

                // While Dying, a laser that has not passed 0.3 of its sweep is cancelled.
                if (action == Action.Dying)
                {
                    ailaserdelay = 1;
                    if (laserpercent == 0 || laserpercent <= 0.3f)
                    {
                        lasercharge = 0;
                        laserpercent = 0;
                    }
                }
                // A ridable boss or a positive ailaserdelay drains the charge by 1/90 per frame.
                // Otherwise it charges at 1/90, reaching 1 in 90 frames, with a hum whose pitch
                // climbs every 10 frames and crossfades to a second tone above 1.
                if (ridable || ailaserdelay > 0)
                    lasercharge -= 1 / 90f;
                else
                {
                    if (frame % 10 == 0)
                    {
                        if (lasercharge < 1)
                            Sound.Play("laser4", 1f, lasercharge * 1.5f - 1);
                        else
                        {
                            if (lasercharge < 2)
                                Sound.Play("laser4", 2 - lasercharge, (2 - lasercharge) * 1.5f - 1);
                            Sound.Play("laser4", Math.Min(lasercharge - 0.5f, 1), (float)rand.NextDouble() * 0.3f + 0.7f);
                        }
                    }
                    lasercharge += 1 / 90f;
                }

                lasercharge = MathHelper.Max(lasercharge, 0);
                // Ten charge particles orbit the spark at radius sin(min(c, 1)·π)·600. The radius
                // peaks at 600 at c = 0.5 and closes to 0 at c = 1; at c = 0.25 it is about 424.
                if (lasercharge > 0)
                {
                    const int size = 600;
                    float offset = (float)Math.Sin((Math.Min(lasercharge, 1)) * Math.PI) * size;
                    float offsetsize = 1f / 2 * Math.Min(lasercharge, 1);

                    for (int i = 0; i < 10; i++)
                    {
                        float angle = i * MathHelper.Pi * 2 / 10 + frame / 20f;
                        new Particle(sparkpos + AngleToVector(angle) * offset,
                            AngleToVector(angle) * (float)rand.NextDouble() * -8,
                            5, offsetsize, offsetsize, Color.White, Color.Red, 0, 30, Vector2.One, new Vector2(1, 0), angle, 3);
                    }
                }
                if (lasercharge >= 1)
                {
                    // The first firing frame, with laserpercent still 0, plays the ignition. The
                    // sweep then lasts 300 frames.
                    if (laserpercent == 0)
                    {
                        Sound.Play("konthetlaser");
                        Sound.Play("konthetlaser", 1, -0.5f);
                        Sound.Play("lasercharge", 0.5f);
                        Sound.Play("hixant2");
                        Sound.Play("hixant2", 1, -1);
                        new Particle(sparkpos, Vector2.Zero, 3, 0, 20, GetDistortionColor(MathHelper.ToRadians(135), 1), Color.Black, 0, 15, 7);
                        new Particle(sparkpos, Vector2.Zero, 3, 0, 20, GetDistortionColor(MathHelper.ToRadians(135), 0.5f), Color.Black, 0, 40, 7);
                        InvertExplosion(0.5f, 20);
                    }
                    laserpercent += 1f / 300;

                    // Number of sweeps: 1 for version 0, 3 for later versions, 2 with a fortress.
                    // Each sweep lags the previous by 0.2 of laserpercent (60 frames).
                    int stretch = 1;
                    if (version > 0)
                    {
                        stretch = 3;
                        if (fortress != null)
                            stretch = 2;
                    }
                    for (int t = 0; t < stretch; t++)
                    {
                        // The sweep angle eases from -4 radians to -20 degrees along a sine
                        // S-curve (0→0, 1→1), turned 25 degrees further with a fortress.
                        float thisprogress = ((float)Math.Sin((MathHelper.Clamp(laserpercent * 1.05f - t * 0.2f, 0, 1) - 0.5f) * Math.PI) * 0.5f + 0.5f);
                        laserangle = MathHelper.Lerp(-4, MathHelper.ToRadians(-20), thisprogress);

                        if (fortress != null)
                            laserangle += MathHelper.ToRadians(25);

                        // Intensity is sin(progress·π)·6, capped at 1: about 0.38 at laserpercent
                        // 0.02 and full within the first 6%. It fades again at the end, and is
                        // halved for version > 0.
                        float go = Math.Min((float)Math.Sin(MathHelper.Clamp(laserpercent - t * 0.2f, 0, 1) * Math.PI) * 6, 1);
                        if (version > 0)
                            go *= 0.5f;
                        if (go > 0)
                        {
                            if (t == 0)
                            {
                                if (frame % 12 == 0)
                                {
                                    Sound.Play("shutdown", Math.Min((float)Math.Sin(laserpercent * Math.PI) * 4, 1) * 2 - 1);
                                }
                                if (frame % 5 == 0)
                                {
                                    Sound.Play("beep", 1f * go, (float)rand.NextDouble());
                                }
                            }

                            const int MULTIPLIERLASER = 40;
                            const int NUMBERLASER = 50;

                            Vector2 laserend = AngleToVector(laserangle);
                            // The beam is drawn 50·40 = 2000 units long from the spark. Collisions
                            // below only test out to 1500.
                            Vector2 LASERMAX = sparkpos + laserend * NUMBERLASER * MULTIPLIERLASER;

                            ParticleSp particle = new ParticleSp(ParticleSpType.Laser);
                            particle.layer = 0;
                            particle.position = sparkpos;
                            particle.position2 = LASERMAX;
                            particle.deletetime = 10;
                            particle.laserwidth *= 20 * go;
                            particle.deletespeed = 0.1f;
                            particle.customlasercolor = true;
                            particle.colortarget = Color.White;
                            particle.particlepercent = 0;
                            particle.endparticle = false;
                            // The white core layer is added only for version 0.
                            if (version == 0)
                            {
                                particle.layer = -1;
                                positivelightning.Add(particle);
                            }
                            new Particle(sparkpos, Vector2.Zero, 2, 12 * go, 18 * go, HSV((float)rand.NextDouble(), 1, 1, 1), Color.Black, 0, 10, new Vector2(0.5f, 1), new Vector2(0, 1), laserangle + RandUnit() * 0.1f);
                            particle = new ParticleSp(ParticleSpType.Laser);
                            particle.layer = -1;
                            particle.position = sparkpos;
                            particle.position2 = LASERMAX;
                            particle.deletetime = 10;
                            particle.laserwidth *= 10 * go;
                            particle.deletespeed = 0.1f;
                            particle.customlasercolor = true;
                            particle.colortarget = Color.White;
                            particle.particlepercent = 0;
                            particle.endparticle = false;
                            negativelightning.Add(particle);

                            particle = new ParticleSp(ParticleSpType.Wind);
                            particle.layer = 1;
                            particle.position = sparkpos;
                            particle.position2 = LASERMAX;
                            particle.wrap = false;
                            particle.deletetime = 10;
                            particle.laserwidth *= 5 * go;
                            particle.customlasercolor = true;
                            particle.colortarget = HSV((float)rand.NextDouble(), 1, 1, 1);
                            particle.deletespeed = 1;
                            particle.particlepercent = 0;
                            particle.endparticle = false;

                            // Collision samples sit every 40 units from 0 to 1480. A controlled
                            // boss damages enemies with a radius of 50 times the intensity; an AI
                            // boss hurts the player only at half intensity or more.
                            for (int j = 0; j < 1500; j += 40)
                            {
                                Vector2 collisionpos = sparkpos + laserend * j;
                                if (IsControlled())
                                {
                                    CollisionRadiusEnemy(collisionpos, (int)(50 * go), 100, flamehitid, new int[] { -1 }, true, 4f, laserend);
                                }
                                else if (go >= 0.5f && fortress != null)
                                {
                                    // With a fortress, the fortress's hitpoints are read before
                                    // the collision. A player hit while it has more than 1 left
                                    // triggers a 30-frame freeze, shake, inversion, sounds and 50
                                    // lightning bursts, each updated once here.
                                    int hp = fortress.hitpoints;
                                    if (CollisionRadiusPlayer(collisionpos, 40, 40, this) == 2 && hp > 1)
                                    {
                                        FreezeForFrames(30);
                                        ShakeScreen(80, 20);
                                        BigExplosion(collisionpos, 10, 1, 1, Color.Red);
                                        InvertExplosion(2, 20);
                                        Sound.Play("lightning");
                                        Sound.Play("lightning", 1, -1);
                                        Sound.Play("explode2", 1, -1);
                                        Sound.Play("crash", 1, -1);
                                        Sound.Play("explode3", 1, 0);
                                        Sound.Play("explode3", 1, -1);
                                        Sound.Play("nuke4", 1, -1);

                                        for (int k = 0; k < 50; k++)
                                        {
                                            particle = new ParticleSp(ParticleSpType.Lightning);
                                            particle.position = collisionpos;
                                            particle.position2 = collisionpos;
                                            particle.speed = AngleToVector(RandAngle()) * RandUnit() * 40;
                                            particle.speed2 = particle.speed / -2;
                                            particle.position += particle.speed * 30;
                                            particle.position2 += particle.speed2 * 30;
                                            particle.deletetime = rand.Next(10, 20);
                                            particle.customlasercolor = true;
                                            particle.laserwidth = 17;
                                            particle.wrap = false;
                                            particle.colortarget = new Color((float)rand.NextDouble(), 1, 1);
                                            particle.Update();
                                        }
                                    }
                                }
                                else if (go >= 0.5f)
                                {
                                    CollisionRadiusPlayer(collisionpos, 40, 20, this);
                                }
                            }
                        }

                        // When the last sweep finishes its ease, laser and charge reset and
                        // ailaserdelay returns to 1, restarting the AI laser cycle.
                        if (t == stretch - 1 && thisprogress >= 1)
                        {
                            laserpercent = 0;
                            lasercharge = 0;
                            ailaserdelay = 1;
                        }
                    }
                }
                // The mouth sound targets full while the extension changed this frame, and silence
                // otherwise.
                if (mouthextendpercent != oldmouthextendpercent)
                    soundpitchtargets[2] = 1;
                else
                    soundpitchtargets[2] = 0;

                // Loop volume is scaled down by any visible teleport or chamber fade.
                float soundstrength = (1 - teleportpercent) * Sound.soundvolume * (1 - insidepercent);
                // In the controlled intro, loop pitches start at -1 and climb from frame 140: loop
                // 0 reaches 0 after 200 frames and loop 1 after about 133. At frame 190, targets
                // are -0.5 and -0.25. Outside the intro, loudness follows the remaining barrier.
                if (IsControlled() && frame < 310 - WAIT)
                {
                    float progress = (((float)(frame - 140) / 200));
                    if (progress <= 0)
                    {
                        soundpitches[0] = -1;
                        soundpitches[1] = -1;
                    }
                    soundpitchtargets[0] = Math.Min(-1 + progress * 2, 0);
                    soundpitchtargets[1] = Math.Min(-1 + progress * 3, 0);
                    if (mouthextendpercent == 0 || frame < 10)
                        soundpitchtargets[2] = Math.Min(progress * 1, 0);
                }
                else
                    soundstrength *= 1 - GetBarrierDestructionPercent();
                float soundpan = Sound.GetPan(position) / 2;
                for (int i = 0; i < 2; i++)
                {
                    // Loops 0 and 1 ease toward their targets by 10% per frame. Both fade in over
                    // the first 120 frames. Loop 0 ranges 0.5 to 1 with its pitch and loop 1
                    // ranges 0.3 to 0.8.
                    soundpitches[i] += (soundpitchtargets[i] - soundpitches[i]) * 0.1f;
                    sounds[i].Pitch = soundpitches[i];
                    sounds[i].Pan = MathHelper.Clamp(soundpan, 0, 1);
                }
                sounds[0].Volume = Math.Min(((float)frame / 120), 1) * (MathHelper.Clamp((soundpitches[0] + 1) * 3, 0, 1) * 0.5f + 0.5f) * soundstrength;
                sounds[1].Volume = Math.Min(((float)frame / 120), 1) * (MathHelper.Clamp(soundpitches[1], 0, 1) * 0.5f + 0.3f) * soundstrength;

                // The mouth loop moves linearly: up by 1/6 per frame, down by 1/20, snapping when
                // within one step. Its volume equals that level.
                float soundincrease = 1f / 60 * 10;
                if (soundpitches[2] > soundpitchtargets[2])
                    soundincrease = 1f / 20;
                if (Math.Abs(soundpitches[2] - soundpitchtargets[2]) < soundincrease)
                {
                    soundpitches[2] = soundpitchtargets[2];
                }
                else
                {
                    soundpitches[2] += Math.Sign(soundpitchtargets[2] - soundpitches[2]) * soundincrease;
                }
                sounds[2].Volume = soundpitches[2] * Sound.soundvolume;
                // The mouth sound pitch is offset by -0.5 during the fast chomp extension and by
                // -0.8 otherwise.
                if (shoulddecreasemouthopen)
                    sounds[2].Pitch = (soundpitches[2] - 0.5f);
                else
                    sounds[2].Pitch = (soundpitches[2] - 0.8f);
                // Shield flash and crusher shake both decay to 0 over 20 frames.
                shieldflashpercent -= 1 / 20f;
                if (shieldflashpercent < 0)
                    shieldflashpercent = 0;
                crushershake -= 1 / 20f;
                if (crushershake < 0)
                    crushershake = 0;

                // While the teleport effect shows, a whine plays every 3 frames. Its pitch drops
                // as teleportpercent rises, and during Appear its volume grows as the teleport
                // drains.
                if (teleportpercent > 0 && frame % 3 == 0)
                {
                    float ball = 1;
                    if (action == Action.Appear)
                        ball = 1 - teleportpercent;
                    Sound.Play("error", ball, MathHelper.Lerp(0, -0.8f, teleportpercent) + RandUnit() * MathHelper.Lerp(0.5f, 0.2f, teleportpercent));
                }

                // Platform collision for a broken, ridable AI boss once the break sequence is
                // over. range is 270 (80·2 + 110) around a centre 100 above the boss.
                if (ridable && !IsControlled() && !intimechamber)
                {
                    float range = 80f * 2 + 110;
                    Vector2 center = position + new Vector2(-10, -100);
                    // The seat is 100 wide, starting 270 left of the centre and running downward.
                    // A player below its top edge inside that width is pushed to its left side.
                    Rectangle seat = new Rectangle((int)center.X - (int)range, (int)center.Y, 100, 500);
                    if (player.positioncenter().Y > seat.Y && player.position.X > seat.X && player.position.X < seat.Right)
                        player.position.X = seat.X;

                    Rectangle platformlow = new Rectangle((-90) + (int)position.X, (-240 + 20 - 80) + (int)position.Y, 400, 240);
                    Rectangle platformhigh = new Rectangle((-90) + (int)position.X, (-400) + (int)position.Y, 160, 130);
                    // Only a free player inside the range circle but outside both platforms is
                    // resolved. The platforms are inflated by 20 to catch a player just beside
                    // them, then clamped to their edges.
                    if (player.enemycontrolling == null && DistanceSq(center, player.positioncenter()) < range * range
                        && !platformlow.Contains(new Point((int)player.position.X, (int)player.positioncenter().Y))
                        && !platformhigh.Contains(new Point((int)player.position.X, (int)player.positioncenter().Y)))
                    {
                        Rectangle platformlow2 = platformlow;
                        Rectangle platformhigh2 = platformhigh;
                        platformlow2.Inflate(20, 20);
                        platformhigh2.Inflate(20, 20);
                        if (platformlow2.Contains(new Point((int)player.position.X, (int)player.positioncenter().Y)))
                        {
                            if (player.position.X < platformlow.Left)
                                player.position.X = platformlow.Left;
                            if (player.positioncenter().Y > platformlow.Bottom)
                            {
                                // Landing under the low platform's bottom edge sets onground with
                                // ridingtime 2, so the player rides the boss.
                                player.position.Y = platformlow.Bottom - (player.positioncenter().Y - player.position.Y);
                                player.onground = true;
                                player.ridingtime = 2;
                            }
                            if (player.positioncenter().Y < platformlow.Top)
                            {
                                player.position.Y = platformlow.Top - (player.positioncenter().Y - player.position.Y);
                            }
                        }
                        else if (platformhigh2.Contains(new Point((int)player.position.X, (int)player.positioncenter().Y)))
                        {
                            if (player.positioncenter().Y > platformhigh.Bottom)
                                player.position.Y = platformhigh.Bottom - (player.positioncenter().Y - player.position.Y);
                            if (player.position.X < platformhigh.Left)
                                player.position.X = platformhigh.Left;
                            if (player.position.X > platformhigh.Right)
                                player.position.X = platformhigh.Right;
                        }
                        else
                        {
                            // Outside both inflated platforms, the player is pushed 2 units
                            // outside the range circle and held off the screen's left side.
                            float angle = AngleTo(center, player.positioncenter());
                            Vector2 target = center + AngleToVector(angle) * (range + 2) - (player.positioncenter() - player.position);
                            player.position = target;
                            if (player.position.X < screensidesthreshold)
                            {
                                player.position.X = screensidesthreshold;
                                player.position.Y -= 2;
                            }
                        }
                    }

                    // A sloped ramp runs from offset (120, 80) to (390, 210). A player past its
                    // lower end is held at that end's X; otherwise a player at or below the line
                    // is snapped onto it and marked riding.
                    Vector2 topleft = position + new Vector2(120f, 80f);
                    Vector2 bottomright = position + new Vector2(390, 210);
                    if (player.position.X > topleft.X && player.position.X <= bottomright.X && player.position.Y > bottomright.Y)
                        player.position.X = bottomright.X;
                    else if (player.position.X < bottomright.X && player.position.X > topleft.X)
                    {
                        float snapto = YOnLineFromX(topleft, bottomright, player.position.X, 0);
                        if (player.position.Y >= snapto)
                        {
                            player.position.Y = snapto;
                            player.onground = true;
                            player.ridingtime = 2;
                        }
                    }

                    // Standing in this 200 by 420 area starts the chamber fade and its music.
                    Rectangle chambertrigger = new Rectangle((-120) + (int)position.X, (-330) + (int)position.Y, 200, 420);
                    if (chambertrigger.Contains(new Point((int)player.position.X, (int)player.positioncenter().Y)))
                    {
                        insidefade = true;
                        Sound.MusicPlay(6, 3, 1, false, 180);
                    }
                }

                // A controlled boss keeps the player invincible while teleporting.
                if (IsControlled() && teleportpercent > 0)
                    player.invincibilityframes = 10;

                // Eyeball companion for version > 0 without a fortress. It is kept 900 to 1200
                // from the boss, within an arc from -1.2 to -0.2 radians. eyeballteleport runs
                // from -1 to 1 as its hide and show phase.
                if (version > 0 && fortress == null)
                {
                    Vector2 center = position;
                    float radius = 900;
                    float radius2 = 1200;
                    float arcangle = -1.2f;
                    float arcangle2 = -0.2f;
                    // A phase of -1 forces a relocation. This happens when the spark is deep in
                    // regeneration with no eyeball, and once per cycle when regeneration drops
                    // below 400 (guarded by eyeballteleported).
                    if (sparkregentime < 860 && !sparkactive && eyeball == null && eyeballteleport > 0)
                        eyeballteleport = -1;
                    if (sparkregentime < 400 && !eyeballteleported)
                    {
                        eyeballteleported = true;
                        eyeballteleport = -1;
                    }
                    if (sparkactive || faceBroken)
                    {
                        // While the spark is active or the face is broken, the phase falls and the
                        // eyeball is deleted once the phase is negative.
                        if (eyeball != null && eyeballteleport < 0)
                        {
                            eyeball.deleteimmediately = true;
                            eyeball = null;
                        }
                    }
                    if (sparkactive || faceBroken)
                        eyeballteleport -= 1f / 30;
                    else
                    {
                        // Otherwise the phase rises by 1/30 per frame. Crossing 0 creates a
                        // Konthet eyeball (with nextversion 2) if none exists. The next check in
                        // the same frame then places it at a random radius and angle within the
                        // arc.
                        float oldteleport = eyeballteleport;
                        eyeballteleport += 1f / 30;
                        if (oldteleport < 0 && eyeballteleport >= 0 && eyeball == null)
                        {
                            Enemy.nextversion = 2;
                            eyeball = new Konthet(0, 0, position, true);
                            eyeball.processoffscreen = true;
                            eyeball.sound = null;
                            eyeball.willdropweapon = false;
                            eyeball.dengrahx = this;
                            eyeballteleported = false;
                        }
                        if (oldteleport < 0 && eyeballteleport >= 0 && eyeball != null)
                        {
                            float angle = arcangle + (float)rand.NextDouble() * (arcangle2 - arcangle);
                            float mag = radius + (float)rand.NextDouble() * (radius2 - radius);
                            eyeball.position = center + AngleToVector(angle) * mag;
                        }
                    }
                    eyeballteleport = MathHelper.Clamp(eyeballteleport, -1, 1);
                    // The eyeball's shot timer is held at 0 until the phase reaches 1, 30 frames
                    // after it crosses 0.
                    if (eyeball != null && eyeballteleport < 1)
                    {
                        eyeball.shottimer = 0;
                    }
                    if (eyeball != null)
                    {
                        float distance = DistanceSq(center, eyeball.position);
                        float angle = AngleTo(center, eyeball.position);
                        Vector2 ideal = eyeball.position;
                        // The ideal point is the eyeball's position clamped into the ring and then
                        // into the arc. driftangle turns 5% of the wrapped difference toward it
                        // per frame.
                        if (distance < radius * radius)
                        {
                            ideal = center + AngleToVector(angle) * radius;
                            distance = radius * radius;
                        }
                        if (distance > radius2 * radius2)
                        {
                            ideal = center + AngleToVector(angle) * radius2;
                            distance = radius2 * radius2;
                        }
                        if (angle < arcangle)
                            ideal = center + AngleToVector(arcangle) * (float)Math.Sqrt(distance);
                        if (angle > arcangle2)
                            ideal = center + AngleToVector(arcangle2) * (float)Math.Sqrt(distance);
                        if (ideal != eyeball.position)
                        {
                            eyeball.driftangle += MathHelper.WrapAngle(AngleTo(eyeball.position, ideal) - eyeball.driftangle) * 0.05f;
                        }
                    }
                }

                // Version 0 without a fortress fires an eye laser while the spark is down and the
                // face is intact. eyeballlasertimer grows each frame and scales the shots.
                if (version == 0 && fortress == null && !sparkactive && !faceBroken)
                {
                    eyeballlasertimer++;
                    const int lasermisc = 7;
                    Vector2 startpos = position + new Vector2(-20, -333) + new Vector2(lasermisc, 0);
                    float targetangle = AngleTo(startpos, GetNearestPlayer(position));
                    // Wrapping with a 1.3 shift puts the angle in (−π−1.3, π−1.3] before the clamp
                    // to [-3, -0.1].
                    targetangle = MathHelper.WrapAngle(targetangle + 1.3f) - 1.3f;
                    targetangle = MathHelper.Clamp(targetangle, -3, -0.1f);
                    eyeballangle += MathHelper.Clamp(targetangle - eyeballangle, -(1 / 2f - 0.5f) / 100, (1 / 2f - 0.5f) / 100);
                    // Every 4 frames a KonthetLaser fires from the eye. The timer sets its size
                    // and a term that starts at -45, and the shot pitch rises as the timer grows.
                    if (frame % 4 == 0)
                    {
                        Vector2 angle = AngleToVector(eyeballangle);
                        KonthetLaser special9 = new KonthetLaser(startpos + angle * 80, angle * 8, new Color(0, (float)rand.NextDouble(), 1), eyeballlasertimer / 4 + 1, 8, eyeballlasertimer / 2 - 45, this, 1);
                        Sound.Play("shot3", 1f, MathHelper.Clamp(eyeballlasertimer / 80f - 0.3f, 0, 1), true, startpos);
                        Sound.Play("shot3", 1f, MathHelper.Clamp(eyeballlasertimer / 80f - 0.3f, 0, 1) - 1, true, startpos);
                    }
                }
                else
                {
                    // When the eye laser stops, its timer resets and the eye angle eases toward -1
                    // by 1/20 of the gap per frame.
                    eyeballlasertimer = 0;
                    eyeballangle += (-1 - eyeballangle) / 20;
                }
            }
        }
    }
}
