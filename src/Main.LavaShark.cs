/*
 * Runs a charge-and-fuse sequence for a special enemy. Once its delay counter passes 100, each
 * frame it raises a charge value, pulls every non-immune enemy toward itself, clears enemy shots
 * inside a growing shield and keeps the player briefly invincible. When the charge reaches 1.15 it
 * fuses: pulled enemies and enemy shots are deleted and the enemies built earlier by CreateEnemy
 * are released as bosses. CreateEnemy(true) sets up the single enemy being fused in, and
 * CreateEnemy(false) builds the frozen result enemies that Fuse later releases. Static flags such
 * as hixantExists, hixantSucking, hixantpercent, hixantdirection and hixantcenter expose the
 * charge state to other code.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using static kitty.Main;

namespace kitty
{
    public partial class Main
    {
        public partial class Hixant : Enemy
        {
            /// <summary>
            /// Returns true for controlled, friendly and Nebwaht enemies, for Tasbeht of type 1,
            /// and for a Yolomacho that this hixant is fusing. In Mission mode it also returns true
            /// for shadowmetal enemies, unless the given hixant is itself shadowmetal. Update uses
            /// it to choose which enemies to pull and clear, and Fuse uses it to choose which to
            /// delete.
            /// </summary>
            public static bool IsImmuneToHixant(Enemy e, Hixant h)
            {
                if (e.IsControlled())
                    return true;
                if (e.isFriendly)
                    return true;
                if (e is Nebwaht)
                    return true;
                if (e is Tasbeht && e.enemytype == 1)
                    return true;
                // This rule applies only in Mission mode; in other modes shadowmetal enemies are
                // pulled like any other enemy.
                if (e.shadowmetal && gamemode == GameMode.Mission)
                {
                    if (h == null || !h.shadowmetal)
                        return true;
                }
                // The Yolomacho being fused in is left out of the general pull, because Update
                // makes the hixant follow it instead of dragging it.
                if (e is Yolomacho && h.fusingenemies.Contains(e))
                    return true;
                return false;
            }
            /// <summary>
            /// Each frame this first handles the type 7 handoff, then animation, easing and the
            /// single fusing enemy, then the delayed shield and charge stage. base.Update runs
            /// last.
            /// </summary>
            public override void Update()
            {
                // Type 7 hands off at once when its first fused enemy has a version above zero.
                // The enemy is placed, spawned, moved for 20 updates, made a boss, and every
                // non-immune enemy outside fusedenemies is flagged for deletion. The early return
                // also skips base.Update.
                if (enemytype == 7)
                {
                    Enemy eehatala = fusedenemies[0];
                    if (eehatala.version > 0)
                    {
                        eehatala.donothing = false;
                        eehatala.position = positiontarget;
                        eehatala.donotdraw = false;
                        Enemy.hixantExists = false;
                        // The loop repeats until Spawning clears the spawning flag, so the enemy
                        // is fully spawned before it is moved.
                        while (eehatala.spawning)
                            eehatala.Spawning();
                        eehatala.speed.Y = 10;
                        eehatala.speed.X = 20;
                        // The enemy runs twenty updates with speed (20, 10) set, and its speed is
                        // zeroed before InitBoss.
                        for (int i = 0; i < 20; i++)
                        {
                            eehatala.Update();
                        }
                        eehatala.speed = Vector2.Zero;
                        eehatala.InitBoss();
                        Enemy.healthbardisplay[0] = null;
                        eehatala.isBoss = true;
                        for (int i = 0; i < enemies.Count(); i++)
                        {
                            if (!Hixant.IsImmuneToHixant(enemies[i], this) && !fusedenemies.Contains(enemies[i]))
                                enemies[i].deleteimmediately = true;
                        }
                        return;
                    }
                }
                // This keeps animation in [0, 64). C# % keeps the sign of the dividend, so a
                // negative animspeed can leave -3 after the modulo; the while turns it into 61.
                // animspeed goes negative in invert mode, where it is 0.5 plus a negative
                // hixantpercent.
                animation += animspeed;
                animation %= 64;
                while (animation < 0)
                    animation += 64;
                if (enemytype == 6)
                    shadowmetal = true;
                if (version == 3)
                    new Particle(position + AngleToVector(RandAngle()) * RandUnit() * 100, Vector2.Zero, 100, 0.5f, 0.5f, Color.White, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()), 0, rand.Next(20, 40), Vector2.One, Vector2.One, 0, 3);
                // The hixant moves while it is the one sucking, or while no hixant is sucking.
                // hixantSucking is static, so one charging hixant stops the easing of any other
                // that is not itself sucking.
                if (sucking || !hixantSucking)
                {
                    // Each frame the X gap, measured from positionunlooped, closes by 1/20 and the
                    // Y gap by 1/14; a Y gap of 140 moves 10. position and positionunlooped get
                    // the same step, so the offset between them stays the same.
                    position.X += (positiontarget.X - positionunlooped.X) / 20;
                    position.Y += (positiontarget.Y - positionunlooped.Y) / 14;
                    positionunlooped.X += (positiontarget.X - positionunlooped.X) / 20;
                    positionunlooped.Y += (positiontarget.Y - positionunlooped.Y) / 14;
                    // With exactly one enemy being fused: for a Yolomacho or Zerynex the hixant's
                    // target follows that enemy, shifted by camera. Any other enemy is drawn
                    // toward the hixant instead.
                    if (fusingenemies.Count() == 1)
                    {
                        if (fusingenemies[0] is Yolomacho || fusingenemies[0] is Zerynex)
                        {
                            positiontarget = fusingenemies[0].position - new Vector2(camera, 0);
                        }
                        else
                        {
                            int i = 0;
                            Vector2 nearPos = position;
                            // Outside Mission mode the field wraps every playwidth. The copies of
                            // the hixant one playwidth to the left and right are compared, and the
                            // enemy is pulled toward the nearest one so it crosses the seam the
                            // short way.
                            if (gamemode != GameMode.Mission)
                            {
                                for (int w = -1; w <= 1; w += 2)
                                {
                                    if (Main.DistanceSq(fusingenemies[i].position, position + new Vector2(w * playwidth, 0)) < Main.DistanceSq(fusingenemies[i].position, position))
                                        nearPos = position + new Vector2(w * playwidth, 0);
                                }
                            }
                            // fmul is 0 until frame 30 and then rises linearly to 0.05 at frame
                            // 90. At frame 60 it is 0.5 * 0.05 = 0.025, so the enemy covers 2.5%
                            // of the remaining distance that frame.
                            float fmul = MathHelper.Clamp((this.frame - 30) / 60f, 0f, 1f) * 0.05f;
                            fusingenemies[i].position = Vector2.Lerp(fusingenemies[i].position, nearPos, fmul);
                            // A Gehligrukai's targetpos is eased at the same rate toward the
                            // offset from its own position to the pull point.
                            if (fusingenemies[i] is Gehligrukai)
                            {
                                (fusingenemies[i] as Gehligrukai).targetpos = Vector2.Lerp((fusingenemies[i] as Gehligrukai).targetpos, nearPos - fusingenemies[i].position, fmul);
                            }
                            // Dividing speed by 1.7 every frame quickly damps the enemy's own
                            // movement, while knockback fades far more slowly.
                            fusingenemies[i].speed /= 1.7f;
                            fusingenemies[i].knockback /= 1.01f;
                        }
                    }
                }
                // In this method fusedelay is increased only for non-negative enemy types.
                if (enemytype >= 0)
                    fusedelay++;
                // The one-time start effects fire on the single frame when fusedelay equals 100:
                // two hixant sounds that differ only in their third argument, a distortion
                // particle, and a flash or an invert explosion depending on isInvert.
                if (fusedelay == 100)
                {
                    sounds.Add(Sound.Play("hixant", 0.85f, 0));
                    sounds.Add(Sound.Play("hixant", 0.85f, -1f));
                    new Particle(position, Vector2.Zero, 3, 0, 15, GetDistortionColor(MathHelper.ToRadians(-90), 1), Color.Black, 0, 80, 7);
                    if (isInvert)
                        ScreenFlash(1f, brickheight);
                    else
                        InvertExplosion(0.8f, 20);
                }
                if (fusedelay > 100)
                {
                    // shieldsize eases toward 400 by 1/20 of the gap each frame. Starting from 0
                    // it goes to 20, then 39.
                    shieldsize += (400 - shieldsize) / 20;
                    // Sets how long the inward ring particles show: 300 normally, 200 on the last
                    // mission in Mission mode. They appear only while fusedelay is below this
                    // value and fusepercent is below 1.
                    int shieldintime = 300;
                    if (mission == lastmission && gamemode == GameMode.Mission)
                        shieldintime = 200;
                    if (fusedelay < shieldintime)
                    {
                        if (fusepercent < 1)
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                // Ten points sit evenly on a circle of radius shieldsize and
                                // rotate by frame / 20 radians. Their velocity is -angle / 30 / (7
                                // - 6 * fusedelay / shieldintime), so the divisor shrinks as the
                                // charge goes on. At fusedelay 150 of 300 the divisor is 4, giving
                                // -angle / 120 per frame.
                                Vector2 angle = AngleToVector(Pi * 2 * i / 10f + frame / 20f) * shieldsize;
                                int dist = 30;
                                if (isOverclock)
                                    new Particle(position + angle, -angle / dist / (7 - (float)fusedelay / shieldintime * 6), 5, 0.5f, 0.5f, new Color(1f, 1f, 1f, 1f), new Color(0f, 0f, 0f, fusepercent), 0, dist, new Vector2(0f, 1f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, angle), 4);
                                else
                                    new Particle(position + angle, -angle / dist / (7 - (float)fusedelay / shieldintime * 6), 5, 0.5f, 0.5f, new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, fusepercent), 0, dist, new Vector2(0f, 1f), new Vector2(1f, 0f), AngleTo(Vector2.Zero, angle));
                            }
                        }
                    }
                    // Every charging frame, enemy shots within the shield radius are removed by
                    // two calls that differ only in the first flag.
                    DeleteShotsInCircle(position, shieldsize, true, false, true, false, true);
                    DeleteShotsInCircle(position, shieldsize, false, false, true, false, true);
                    // On the last mission in Mission mode the charge pass runs twice per frame.
                    // That doubles how fast fusepercent grows and doubles the pull.
                    int chargecount = 1;
                    if (mission == lastmission && gamemode == GameMode.Mission)
                        chargecount = 2;
                    for (int c = 0; c < chargecount; c++)
                    {
                        // These flags are set on every pass, so while this hixant charges the
                        // static hixantSucking holds the easing of other hixants.
                        sucking = true;
                        hixantSucking = true;
                        float chargeangle = RandAngle();
                        // Streaks start closer as the charge grows: 900 units out at fusepercent 0
                        // and 200 at 1. The chargedist > 0 check drops them once the distance is
                        // used up.
                        float chargedist = 900 - fusepercent * 700;
                        if (mission == lastmission)
                            chargedist -= 50;
                        for (int i = 0; i < 2; i++)
                        {
                            if (chargedist > 0)
                            {
                                if (isInvert)
                                    new Particle(position + AngleToVector(chargeangle) * chargedist, AngleToVector(chargeangle) * -5, 5, 0.4f, 0.6f, Color.White, Color.White, 0, brickheight, new Vector2(1f, 0.4f), new Vector2(1, 0f), chargeangle, 5);
                                else
                                    new Particle(position + AngleToVector(chargeangle) * chargedist, AngleToVector(chargeangle) * -5, 5, 0.4f, 0.6f, Color.Black, Color.Black, 0, brickheight, new Vector2(1f, 0.4f), new Vector2(1, 0f), chargeangle, 5);
                            }
                            chargeangle = RandAngle();
                        }
                        // A second particle starts at a random radius scaled by 700 * (1 -
                        // fusepercent). The >= 0 check skips it whenever that product is negative.
                        chargedist = RandUnit() * 700 * (1 - fusepercent);
                        if (chargedist >= 0)
                        {
                            chargeangle = RandAngle();
                            if (isInvert)
                                new Particle(position + AngleToVector(chargeangle) * chargedist, AngleToVector(chargeangle + 1) * 2, 5, 0.3f, 0, Color.White, Color.White, 0, brickheight, Vector2.One, Vector2.One, 0, 5);
                            else
                                new Particle(position + AngleToVector(chargeangle) * chargedist, AngleToVector(chargeangle + 1) * 2, 5, 0.3f, 0, Color.Black, Color.Black, 0, brickheight, Vector2.One, Vector2.One, 0, 5);
                        }
                        // fusepercent grows by 1/220 per pass, and fusion triggers at 1.15. That
                        // is about 253 passes after charging starts, or about half as many frames
                        // when chargecount is 2.
                        float percentlength = 1 / 220f;
                        float maxchargepercent = 1.15f;
                        fusepercent += percentlength;
                        for (int i = 0; i < enemies.Count(); i++)
                        {
                            if (!IsImmuneToHixant(enemies[i], this))
                            {
                                // Zerynex is never dragged here, even when it is not immune.
                                if (!(enemies[i] is Zerynex))
                                {
                                    Vector2 nearPos = position;
                                    if (gamemode != GameMode.Mission)
                                    {
                                        for (int w = -1; w <= 1; w += 2)
                                        {
                                            if (Main.DistanceSq(enemies[i].position, position + new Vector2(w * playwidth, 0)) < Main.DistanceSq(enemies[i].position, position))
                                                nearPos = position + new Vector2(w * playwidth, 0);
                                        }
                                    }
                                    // A type 2 Thremnat is aimed 40 units per unit of
                                    // traveldirection away from the centre, against its travel
                                    // direction.
                                    if (enemies[i] is Thremnat && enemies[i].enemytype == 2)
                                        nearPos.X -= (enemies[i] as Thremnat).traveldirection * 40;
                                    // The pull fraction grows faster than the charge. At
                                    // fusepercent 0.5 with fusepercent2 at zero it is 0.5 / 55 *
                                    // 1.05, about 0.0095, so the enemy moves about 1% of the way
                                    // this pass.
                                    float addpercentage = fusepercent / 55f * (1 + fusepercent / 10f + fusepercent2);
                                    // The old position is kept so a DayeloTeleport's
                                    // pentagoncenter moves by the same amount, and its pattern
                                    // travels with it.
                                    Vector2 orig = enemies[i].position;
                                    enemies[i].position = Vector2.Lerp(enemies[i].position, nearPos, addpercentage);
                                    if (enemies[i] is DayeloTeleport)
                                    {
                                        (enemies[i] as DayeloTeleport).pentagoncenter += enemies[i].position - orig;
                                    }
                                    if (enemies[i] is Gehligrukai)
                                    {
                                        (enemies[i] as Gehligrukai).targetpos = Vector2.Lerp((enemies[i] as Gehligrukai).targetpos, nearPos - enemies[i].position, addpercentage);
                                    }
                                    enemies[i].speed /= 1.7f;
                                    enemies[i].knockback /= 1.01f;
                                }
                            }
                        }
                        // Past 0.7 charge, fusepercent2 gains 1/30 per pass, which sharply
                        // steepens the pull in the last stretch.
                        if (fusepercent > 0.7f)
                        {
                            fusepercent2 += 0.033333335f;
                        }
                        // While charging, the player's invincibility is kept at 2 or more frames,
                        // with noinvinceffect set.
                        if (player.invincibilityframes < 2)
                        {
                            player.invincibilityframes = 2;
                            player.noinvinceffect = true;
                        }
                        // Counts the passes left until fusion by repeating the 1/220 step until it
                        // reaches 1.15. At fusepercent 1.15 - 20/220 it gives 20. The lightning
                        // bursts below key off this count.
                        int chargeframes = 0;
                        float doublefusepercent = fusepercent;
                        while (doublefusepercent < maxchargepercent)
                        {
                            doublefusepercent += percentlength;
                            chargeframes++;
                        }
                        // Lightning fires at fixed counts of passes left. Invert mode fires at 20,
                        // 30 and 40, plus 60, 80 and 100 when not overclocked. Non-invert
                        // overclock fires at brickheight or 30. Non-invert, non-overclock never
                        // fires it.
                        bool plus = false;
                        if (isInvert && (chargeframes == 20 || chargeframes == 30 || chargeframes == 40))
                            plus = true;
                        if (isInvert && !isOverclock && (chargeframes == 60 || chargeframes == 80 || chargeframes == 100))
                            plus = true;
                        if (!isInvert && isOverclock)
                        {
                            if (chargeframes == brickheight || chargeframes == 30)
                                plus = true;
                        }
                        if (plus)
                        {
                            // Each bolt runs from a point 600 units out to the same point turned
                            // 0.1 radians. Both ends get the per-frame step that covers the
                            // distance to the centre in chargeframes frames, so the bolts converge
                            // as fusion arrives.
                            for (int i = 0; i < brickheight; i++)
                            {
                                Vector2 hp = AngleToVector(i * Pi * 2 / 60) * 600;
                                ParticleSp s = new ParticleSp(ParticleSpType.Lightning);
                                s.position = position + hp;
                                s.position2 = position + RotateVectorAroundPoint(hp, Vector2.Zero, 0.1f);
                                s.deletetime = chargeframes;
                                s.deletespeed = 1;
                                s.speed = (position - s.position) / s.deletetime;
                                s.speed2 = (position - s.position2) / s.deletetime;
                                if (isInvert)
                                    s.layer = 2;
                                else
                                    s.layer = 1;
                                s.colortarget = Color.Black;
                                s.laserwidth = 0f;
                                // The width grows to a total of 5 over max(chargeframes / 4, 10)
                                // frames. With chargeframes 20 that is 10 frames of 0.5 each.
                                s.laserwidthaddframes = (int)Math.Max(chargeframes / 4f, 10);
                                s.laserwidthadd = 5f / s.laserwidthaddframes;
                            }
                        }
                        // The static direction is -1 normally and 1 in invert mode, and overclock
                        // flips both.
                        if (!isOverclock)
                            hixantdirection = isInvert ? 1 : -1;
                        else
                            hixantdirection = isInvert ? -1 : 1;
                        // The static hixantpercent is fusepercent * 1.5, capped at 1 unless
                        // overclocked, where it can reach about 1.725. Invert mode negates it.
                        // animspeed follows it, so in invert mode the animation can run backwards.
                        if (!isOverclock)
                            hixantpercent = MathHelper.Clamp(fusepercent * 1.5f, 0, 1f);
                        else
                            hixantpercent = fusepercent * 1.5f;
                        if (isInvert)
                            hixantpercent = -hixantpercent;
                        animspeed = 0.5f + hixantpercent;
                        // Fusion happens on the pass where fusepercent reaches 1.15. The break
                        // skips any remaining charge pass that frame, so the pull cannot run after
                        // Fuse.
                        if (fusepercent >= maxchargepercent)
                        {
                            flashscreenframes = 0;
                            if (flashscreenframes > 0)
                            {
                                ScreenFlash(1f, 2);
                                flashscreenframes--;
                            }
                            else
                            {
                                Fuse();
                                break;
                            }
                        }
                    }
                    // The static hixantcenter follows the single fusing enemy, or else the hixant
                    // itself.
                    if (fusingenemies.Count() == 1)
                    {
                        hixantcenter = fusingenemies[0].position;
                    }
                    else
                        hixantcenter = position;
                        
                    // Outside Mission mode an X beyond the visible span of the wrapped field is
                    // shifted back by playwidth. Y is made relative to cameray.
                    if (gamemode != GameMode.Mission && hixantcenter.X > Main.screenwidth + (playwidth - screenwidth) / 2)
                        hixantcenter.X -= playwidth;
                    hixantcenter.Y -= cameray;
                    camerafocuspoints.Add(position);
                }
                base.Update();
                // Runs after base.Update and is derived from the current frame.
                targetoffset = GetOverclockPos(frame);
            }
            /// <summary>
            /// With beforefusion true, this spawns the enemy being fused in and makes it the only
            /// entry of fusingenemies. With false, it adds the result to fusedenemies and sets
            /// donothing on every fused enemy until Fuse releases them. In hard mode the false call
            /// first runs a true call at positiontarget with hardmode off, then clears the first
            /// health bar slot and restores both values.
            /// </summary>
            public void CreateEnemy(bool beforefusion)
            {
                Enemy e;
                if (hardmode && !beforefusion)
                {
                    hardmode = false;
                    Vector2 center = position;
                    position = this.positiontarget;
                    CreateEnemy(true);
                    Enemy.healthbardisplay[0] = null;
                    position = center;
                    hardmode = true;
                    // The fused result then spawns with version 2; otherwise it uses version 0.
                    Enemy.nextversion = 2;
                }
                else
                {
                    Enemy.nextversion = 0;
                }
                // No enemy is made for an override or a negative type. The nested hard-mode call
                // above returns here as well, but nextversion has already been set.
                if (enemyoverride || enemytype < 0)
                {
                    return;
                }
                // Each enemytype maps to a fixed SpawnAuto id. Types not listed fall back to id 0
                // with subtype 3.
                if (enemytype == 0)
                {
                    e = Enemy.SpawnAuto(24, 0, 0, position, true);
                }
                else if (enemytype == 1)
                {
                    e = Enemy.SpawnAuto(26, 0, 0, position, true);
                }
                else if(enemytype == 2)
                {
                    e = Enemy.SpawnAuto(32, 0, 0, position, true);
                }
                else if (enemytype == 3)
                {
                    e = Enemy.SpawnAuto(34, 0, 0, position, true);
                }
                else if (enemytype == 4)
                {
                    e = Enemy.SpawnAuto(36, 0, 0, position, true);
                }
                else if (enemytype == 5)
                {
                    e = Enemy.SpawnAuto(49, 0, 0, position, true);
                }
                else if(enemytype == 6)
                {
                    // Type 6 spawns two id 26 enemies at version 3 with hardmode forced on, moving
                    // at (2, 0) and (-2, 0). The first is shadowmetal, has no drops and joins
                    // fusedenemies here. The second goes through the shared steps below. hardmode
                    // is restored afterwards.
                    bool hardcli = hardmode;
                    hardmode = true;
                    Enemy.nextversion = 3;
                    Vector2 baseSpeed = new Vector2(2, 0);
                    e = Enemy.SpawnAuto(26, 0, 0, position, true);
                    (e as MagnaExchikke).speedraw = baseSpeed;
                    (e as MagnaExchikke).traveltime = 1;
                    e.knockback = baseSpeed;
                    e.healthchance = 0;
                    e.ammochance = 0;
                    e.shadowmetal = true;
                    (e as MagnaExchikke).drophealth = true;
                    fusedenemies.Add(e);
                    Enemy.nextversion = 3;
                    e = Enemy.SpawnAuto(26, 0, 0, position, true);
                    (e as MagnaExchikke).speedraw = -baseSpeed;
                    (e as MagnaExchikke).traveltime = 1;
                    (e as MagnaExchikke).drophealth = true;
                    e.knockback = -baseSpeed;
                    hardmode = hardcli;
                }
                else if(enemytype == 7)
                {
                    e = Enemy.SpawnAuto(52, 0, 0, position, true);
                }
                else
                {
                    e = Enemy.SpawnAuto(0, 3, 0, position, true);
                }
                // Fused enemies never drop ammo or health.
                e.ammochance = 0;
                e.healthchance = 0;
                if (!beforefusion)
                {
                    fusedenemies.Add(e);
                    for (int i = 0; i < fusedenemies.Count(); i++)
                    {
                        fusedenemies[i].donothing = true;
                    }
                }
                else
                {
                    fusingenemies = new List<Enemy>();
                    fusingenemies.Add(e);
                }
            }
            /// <summary>
            /// Ends the charge. It resumes the timer in Mission mode outside edit mode, plays music
            /// in Endless mode and records the kill under id 23, with subtype 1 when overclocked.
            /// It then clears the static flags, deletes pulled enemies and enemy shots, and may
            /// spawn an override enemy. Last, it releases the fused enemies at this position with a
            /// burst effect.
            /// </summary>
            public void Fuse()
            {
                if (gamemode == GameMode.Mission && !editmode)
                    endlesstimer.stop = false;
                if (gamemode == GameMode.Endless)
                    Sound.MusicPlayPreLoaded();
                if (!isOverclock)
                    EnemyInfo.AddEnemyKill(23, 0, 0, 0);
                else
                    EnemyInfo.AddEnemyKill(23, 1, 0, 0);
                Enemy.hixantExists = false;
                Enemy.hixantSucking = false;
                for (int i = 0; i < enemies.Count(); i++)
                {
                    // An enemy is deleted if it is not immune or is being fused, but never if it
                    // is in fusedenemies. So an immune Yolomacho being fused in is still consumed.
                    if (!Hixant.IsImmuneToHixant(enemies[i], this) || fusingenemies.Contains(enemies[i]))
                    {
                        if (!fusedenemies.Contains(enemies[i]))
                        {
                            enemies[i].deleteimmediately = true;
                        }
                    }
                }
                // Only enemy shots not under player control are removed.
                for (int i = 0; i < enemyshots.Count(); i++)
                {
                    if (!enemyshots[i].isPlayerControlled)
                        enemyshots[i].delete = true;
                }
                shadowmetal = false;
                hixantpercent = 0;
                // If the override spawn fails, the hixant moves a quarter of the way toward the
                // vertical middle and 40 units right, then tries again until it succeeds. From Y
                // 100 with playheight 600, Y becomes 100 + 200 / 4 = 150. The moved position
                // stays, and the fused enemies and effects below use it.
                if (enemyoverride)
                {
                    if(enemyoverridetype >= 0)
                    {
                        Enemy e;
                        bool moveup = true;
                        do
                        {
                            moveup = false;
                            Enemy.nextversion = enemyoverrideversion;
                            e = Enemy.SpawnAuto(enemyoverridetype, enemyoverridesubtype, 0, position, true);
                            e.deltalevel = enemyoverridedeltalevel;
                            e.hitpoints += enemyoverridehitpointadd;
                            e.hitpointmax += enemyoverridehitpointadd;
                            // A Nabbel gets 20% more hitpoints on top of the added amount, so 100
                            // becomes 120, and its maximum is set to match.
                            if(e is Nabbel)
                            {
                                e.hitpoints = (int)(e.hitpoints * 1.2f);
                                e.hitpointmax = e.hitpoints;
                            }
                            if (e.couldnotspawn)
                            {
                                moveup = true;
                                position.Y += (playheight / 2 - position.Y) / 4;
                                position.X += 40;
                            }
                        } while (moveup);
                        e.ammochance = 0;
                        e.healthchance = 0;
                    }
                }
                // Each fused enemy is unfrozen at the hixant's position and made a boss. Version 3
                // enemies get a named health bar.
                for (int i = 0; i < fusedenemies.Count(); i++)
                {
                    fusedenemies[i].donothing = false;
                    fusedenemies[i].position = position;
                    fusedenemies[i].donotdraw = false;
                    fusedenemies[i].InitBoss();
                    if (fusedenemies[i].version == 3)
                        fusedenemies[i].CreateHealthBar(fusedenemies[i].GetName());
                    if (fusedenemies[i] is Thremnat)
                        fusedenemies[i].spawning = false;
                }
                // A split Kumalo of version above zero, or type 6, gets a burst that drifts along
                // (1, 0) with the sign flipping per particle, sending parts left and right. Other
                // cases get a burst that does not drift.
                if (fusedenemies.Count() == 1 && fusedenemies[0] is Kumalo && fusedenemies[0].version > 0 && (fusedenemies[0] as Kumalo).split)
                    FuseEffect(-1, new Vector2(1, 0), true);
                else if (enemytype == 6)
                    FuseEffect(-1, new Vector2(1, 0), true);
                else
                FuseEffect(-1, Vector2.Zero, false);
                fusingenemies.Clear();
                // The background changes only when the string is neither null nor empty.
                if (backgroundchange != "" && backgroundchange != null)
                    ChangeBackground(backgroundchange);
                for(int i = 0; i < enemies.Count(); i++)
                {
                    if (enemies[i] is Perbeg)
                        (enemies[i] as Perbeg).connectiondead = true;
                }
            }
            public override void Delete()
            {
                base.Delete();
            }

            /// <summary>
            /// A negative type picks the palette: 0 by default, 1 in hard or invert mode, and 2 for
            /// version 3, which takes precedence. It makes 100 streaks, 80 sparks and 6 rings, then
            /// resets sounds and adds a shake and an explosion. With speedalt, speedadd flips sign
            /// after each particle, so neighbouring particles drift apart.
            /// </summary>
            private void FuseEffect(int type, Vector2 speedadd, bool speedalt)
            {
                if (type < 0)
                {
                    type = 0;
                    if (hardmode || isInvert)
                        type = 1;
                    if (version == 3)
                        type = 2;
                }
                for (int i = 0; i < 100; i++)
                {
                    Color c0 = Color.White;
                    Color c1 = Color.White;
                    float pscale = 1;
                    if (type == 1)
                    {
                        c0 = Color.Red;
                        c1 = Color.Yellow;
                        pscale = 2;
                    }
                    if (type == 2)
                    {
                        c0 = new Color(0f, 1f, 0f);
                    }
                    // Streak angles are spaced evenly, 2π / 100 apart.
                    float randrot = i * Pi * 2 / 100;
                    new Particle(position, AngleToVector(randrot) * (5 + (float)rand.NextDouble() * 10) + speedadd, 5, pscale, pscale, c1, c0, 0, rand.Next(30, 160), new Vector2(1, 0.3f), new Vector2(1, 0), randrot);
                    if (speedalt)
                        speedadd *= -1;
                }
                for (int i = 0; i < 80; i++)
                {
                    // Sparks start within 100 units of the centre. In palette 1 the green part
                    // rises with i, so the colour moves from red toward yellow across the 80
                    // sparks.
                    float rand2 = (float)rand.NextDouble() * 100;
                    float rot = RandAngle();
                    if (type == 0)
                        new Particle(position + AngleToVector(rot) * rand2, AngleToVector(rot) * 2 + speedadd, 5, 0.4f, 0, Color.White, Color.Blue, 0, rand.Next(brickheight, 240), Vector2.One, Vector2.One, 0);
                    else if(type == 1)
                        new Particle(position + AngleToVector(rot) * rand2, AngleToVector(rot) * 2 + speedadd, 5, 0.8f, 0.4f, new Color(1, (float)i / 80, 0), Color.Black, 0, rand.Next(brickheight, 240), Vector2.One, Vector2.One, 0);
                    else
                        new Particle(position + AngleToVector(rot) * rand2, AngleToVector(rot) * 2 + speedadd, 5, 0.4f, 0, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()), Color.Black, 0, rand.Next(brickheight, 240), Vector2.One, Vector2.One, 0);

                    if (speedalt)
                        speedadd *= -1;

                    // Palette 2 adds one more particle per spark with a random green-heavy end
                    // colour.
                    if (type == 2)
                    {
                        new Particle(position, AngleToVector(rot) * RandUnit() * 2 + speedadd, 100, 0.5f, 0.5f, Color.White, new Color((float)rand.NextDouble(), 1, (float)rand.NextDouble()), 0, rand.Next(90, 150), Vector2.One, Vector2.One, 0, 3);
                    }
                }
                // Six circle rings spin in alternating directions, since even i negates spinrate.
                // Their end scale is 0.6 + 0.05i and their lifetime 110 + 3i. In palette 1, cbg
                // fades from yellow at i = 0 to red at i = 5, lightened 20% toward white.
                for (int i = 0; i < 6; i++)
                {
                    float spinrate = (1 + (float)rand.NextDouble() * 1.5f);
                    if(i % 2 == 0)
                        spinrate *= -1;
                    Color cbg = new Color(1f, 1f, 1f);
                    if (type == 1)
                    {
                        cbg = new Color(1, 1 - i / 5f, 0);
                        cbg = Color.Lerp(cbg, Color.White, 0.2f);
                    }
                    if (type == 2)
                        cbg = new Color((float)rand.NextDouble() * 0.3f, 1, (float)rand.NextDouble() * 0.3f);
                    Particle p = new Particle(position, speedadd, 5, 0.5f, 0.6f + i * 0.05f, cbg, Color.Black, spinrate, 110 + i * 3, new Vector2((float)rand.NextDouble() * -0.3f, 1), Vector2.One, RandAngle());
                    p.draw = true;
                    p.texture = circle;
                    p.rect = new Rectangle(0, 0, circle.Width, circle.Height);
                    p.colorbias=0.5f;
                    if (type == 1)
                    {
                        // Palette 1 also adds a larger ring per pass. Its start scale uses integer
                        // division, giving 0, 0, 1, 1, 2, 2.
                        p = new Particle(position, speedadd, 5, i / 2, 4 + i, cbg, Color.Black, spinrate, rand.Next(100, 120), new Vector2(0, 1), Vector2.One, RandAngle());
                        p.draw = true;
                        p.texture = circle;
                        p.rect = new Rectangle(0, 0, circle.Width, circle.Height);
                    }
                    if (speedalt)
                        speedadd *= -1;

                }
                // All current sounds are removed and the total volume is set to zero before the
                // layered fusion sounds play.
                ScreenFlash(0.3f, 20);
                Sound.DeleteAll();
                Sound.soundtotalvolume = 0;
                Sound.Play("crash", 1, -1);
                Sound.Play("explode2", 1, -1);
                Sound.Play("charge", 1, 1);
                Sound.Play("laser5", 1, 1);
                Sound.Play("hixant2", 1, 0);
                Sound.Play("hixant2", 1, -0.1f);
                // Palette 1 adds heavier sounds, a stronger shake of 20 and an orange explosion.
                // The others use a shake of 15 and a white explosion.
                if (type == 1)
                {
                    Sound.Play("charge", 1, 0);
                    Sound.Play("hixant2", 1, -0.4f);
                    Sound.Play("nuke4", 1, -1);
                    Sound.Play("nuke4", 1, 0);
                    ShakeScreen(90, 20);
                    BigExplosion(position, 70, 1, 1, Color.Orange);
                }
                else
                {
                    ShakeScreen(90, 15);
                    BigExplosion(position, 90, 0.4f, 1, Color.White);
                }
            }
        }
    }
}
