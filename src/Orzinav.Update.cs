/*
 * Runs one frame of the Orzinav enemy as a chain of phases: cloaked, untransformed drifting,
 * absorbing, then transformed attacking. While cloaked it returns early and only checks whether a
 * nearby player, a qualifying weapon pickup or a level-end explosion should reveal it. Once
 * visible, an enemytype 0 instance steers to weapon pickups and drains them, and any other type
 * drains the nearest player; in both cases transformanim counting up to 90 calls Transform.
 * Transformed, type 0 fires lantern attacks chosen by powerupnum and type 1 charges a scythe sweep
 * that can grab the player. The grab is then played out on later frames through CutsceneMaster and
 * cutscenetimer. Movement runs before base.Update, and chain, lantern and attack handling run
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace kitty
{
    public partial class Main
    {
		public partial class Orzinav : Enemy
		{
			public override void Update()
            {
                // A database view never stays cloaked, so the cloaked branch below is skipped
                // there.
                if (inDatabase)
                {
                    cloaked = false;
                }
                // Cloaked branch: the enemy is hidden and cannot be hit, counts frames, and tests
                // the reveal conditions each frame. It always returns before movement, base.Update
                // or the chain run, so a cloaked enemy stays where it was placed.
                if (cloaked)
                {
                    invincible = true;
                    noaura = true;
                    invisible = true;
                    // Every sixth cloaked frame it emits one small drifting particle, moving at a
                    // third of a unit in a random direction.
                    if (frame % 6 == 0)
                    {
                        Particle par = new Particle(position, AngleToVector(RandAngle()) / 3, 8, 1, 0, new Color(255, 0, 0, 0), Color.Black, 0, 40, 4);
                        par.draw = true;
                    }
                    frame++;
                    // Reveal radius is 250, or 150 for enemytype 0. Outside Mission mode it grows
                    // by one pixel per 30 cloaked frames, so a type 0 enemy that has waited 1500
                    // frames reveals within 200. Squared distances are compared, so no square root
                    // is taken.
                    int checkrange = 250;
                    if (enemytype == 0)
                    {
                        checkrange = 150;
                    }
                    if (gamemode != GameMode.Mission)
                    {
                        checkrange += frame / 30;
                    }
                    if (DistanceSq(position, GetNearestPlayer(position)) < checkrange * checkrange)
                    {
                        cloaked = false;
                    }
                    // Type 0 also reveals when a weapon pickup of type 0–9 or 19–21 lies within
                    // 300 pixels. The pickup must not be picked up and must have finished fading
                    // in (fadepercent at or below 0). The absorb search further down uses the same
                    // type filter.
                    if (enemytype == 0)
                    {
                        for (int i = 0; i < Items.itempickups.Count(); i++)
                        {
                            if (Items.itempickups[i] is Items.WeaponPickup)
                            {
                                if ((Items.itempickups[i] as Items.WeaponPickup).type <= 9 || ((Items.itempickups[i] as Items.WeaponPickup).type >= 19 && (Items.itempickups[i] as Items.WeaponPickup).type <= 21))
                                {
                                    if (!Items.itempickups[i].pickedup && Items.itempickups[i].fadepercent <= 0)
                                    {
                                        // The tested point sits above the pickup's position by
                                        // size * 90 / 4, e.g. 22.5 pixels for a size of 1.
                                        Vector2 pos = Items.itempickups[i].position + new Vector2(0, Items.itempickups[i].size * (-90) / 4);
                                        float effectiverange = DistanceSq(position, pos);
                                        if (effectiverange < 300 * 300)
                                        {
                                            cloaked = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A running level-end explosion forces the reveal whatever the distances are.
                    if(levelendexplosiontimer > 0)
                    {
                        cloaked = false;
                    }
                    // On reveal, frame goes back to 0 so the first-visible-frame effects below
                    // fire on the next update, and the hidden flags are cleared together.
                    if (!cloaked)
                    {
                        frame = 0;
                        invincible = false;
                        noaura = false;
                        invisible = false;
                        Sound.Play("demonblast",1,0,true, position);
                        Sound.Play("flame",1,1,true, position);
                    }
                    return;
                }
                // First visible frame: flamesize starts at 5 and is later eased back toward 1, and
                // two distortion particles with opposite spin mark the appearance.
                if(frame == 0)
                {
                    flamesize = 5;
                    new Particle(position, Vector2.Zero, 1, 2, 20, GetDistortionColor(0, 1f), Color.Black, 4, 30, 7);
                    new Particle(position, Vector2.Zero, 1, 2, 20, GetDistortionColor(3.1415927f, 1f), Color.Black, -4, 30, 7);
                }
                // On the first Mission frame, a type 1 enemy whose weapondrop is 23 drops no
                // weapon; any other weapondrop value sets nodropharvester instead.
                if(frame == 0 && enemytype == 1 && gamemode == GameMode.Mission)
                {
                    if(weapondrop == 23)
                    {
                        willdropweapon = false;
                    }
                    else
                    {
                        nodropharvester = true;
                    }
                }
                // In Mission hard mode a type 1 enemy transforms by itself once spawnpercent
                // passes 0.8, and its hitpoints are refilled every frame until then so it cannot
                // die first. Because spawnpercent closes 1/20 of its gap to 1 each frame, 0.8 is
                // passed after about 32 updates.
                if (gamemode == GameMode.Mission && hardmode && enemytype == 1 && !transformed)
                {
                    if (spawnpercent > .8f)
                    {
                        Transform(true);
                    }
                    else
                    {
                        hitpoints = hitpointmax;
                    }
                }
                // In the database view the player is held at a fixed height that depends on
                // enemytype: playheight for type 0, half of it plus 30 for type 1.
                if (inDatabase && enemytype == 0)
                {
                    player.position.Y = playheight;
                }
                if (inDatabase && enemytype == 1)
                {
                    player.position.Y = playheight / 2 + 30;
                }
                // While this enemy owns the grab cutscene, normal movement and attacks are
                // skipped. Each frame it animates the flame, moves the scythe toward a point above
                // the player, spawns fire along the way, and after 99 frames deals the blow and
                // releases the cutscene.
                if (CutsceneMaster == this)
                {
                    frame++;
                    // The flame is animated here because the regular AnimateFlame call further
                    // down is never reached on cutscene frames.
                    AnimateFlame(ref flamebg, ref flamefg, enemytype == 1, position + new Vector2(GetDirection() * -20, -50) * (1 - transformpercent), transformpercent, transformed, deathpercent, flamesize, frame, powerupnum);
                    scytheattacktimer = 0;
                    cutscenetimer++;
                    // percent rises from 0 to 1 over the first 80 cutscene frames and stays at 1
                    // until the cutscene ends.
                    float percent = (float)cutscenetimer / 80;
                    if(percent > 1)
                    {
                        percent = 1;
                    }
                    Vector2 targetpos = player.position + new Vector2(0, -160);
                    // When the spot 160 pixels above the player would be within 20 pixels of the
                    // top on a level that does not loop vertically, the player is pulled 1/40 of
                    // the way toward Y = 180 each frame to make room.
                    if(targetpos.Y < 20 && !loopvertically)
                    {
                        player.position.Y += (180 - player.position.Y) / 40;
                    }
                    // The scythe point eases from the player's center to the spot above with
                    // sin(percent·π/2), so it moves fastest at the start and settles at the end.
                    Vector2 scythepos = Vector2.Lerp(player.positioncenter(), targetpos, (float)Math.Sin((double)(percent * 3.1415927f / 2)));
                    // The enemy closes 1/30 of its distance each frame to a point 220 pixels to
                    // the side opposite its facing and 70 above the scythe target.
                    position += (targetpos + new Vector2(-220 * direction, -70) - position) / 30;
                    scythechargetime = percent;
                    // maxedrank holds only when all three of the player's weapon slots hold a
                    // value from 19 to 21; in that case both fire sprites are tinted red.
                    bool maxedrank = true;
                    for(int i = 0; i < 3; i++)
                    {
                        if(player.weapon[i] < 19 || player.weapon[i] > 21)
                        {
                            maxedrank = false;
                        }
                    }
                    // Two fire sprites are spawned at the scythe point each frame. The first spins
                    // and shrinks from scale 1 by 1/60 per frame, so it is gone after 60 frames.
                    // The second rises 2 pixels per frame and loses its width over 30 frames. Both
                    // fade by 1/30 per frame.
                    ParticleSp fire3 = new ParticleSp(ParticleSpType.Fire);
                    fire3.graphics.Y += 272;
                    fire3.position = scythepos;
                    fire3.angle = RandAngle();
                    fire3.scale = Vector2.One;
                    fire3.speed = AngleToVector(RandAngle());
                    fire3.scaleadd = -Vector2.One / 60;
                    fire3.deletetime = 1;
                    fire3.deletespeed = 1f / 30;
                    fire3.owner = this;
                    if (maxedrank)
                    {
                        fire3.color = new Color(255, 0, 20);
                    }
                    // They go into hiteffects, which this branch steps by hand below because it
                    // returns before the usual flow.
                    hiteffects.Add(fire3);
                    fire3 = new ParticleSp(ParticleSpType.Fire);
                    fire3.graphics.Y += 272;
                    fire3.position = scythepos;
                    fire3.scale = Vector2.One * .8f;
                    fire3.speed = AngleToVector(RandAngle()) / 2 + new Vector2(0, -2);
                    fire3.scaleadd.X = fire3.scale.X / (-30);
                    fire3.deletetime = 1;
                    fire3.deletespeed = 1f / 30;
                    fire3.owner = this;
                    if (maxedrank)
                    {
                        fire3.color = new Color(255, 0, 20);
                    }
                    hiteffects.Add(fire3);
                    // On frame 99 the enemy snaps 150 pixels to the side, the cutscene flags
                    // clear, and the player takes half their current hitpoints, at least 20 (100
                    // HP loses 50, 30 HP loses 20). scythechargetime is set to 2 and cutscenetimer
                    // stays at 99. On the next regular update the charge check therefore passes at
                    // once and the follow-up variant of the swing plays, which resets
                    // cutscenetimer to 0.
                    if(cutscenetimer == 99)
                    {
                        position.X = player.position.X + (-150) * direction;
                        scythechargetime = 2;
                        CutsceneMaster = null;
                        inEnemyCutscene = false;
                        int hitpoints = player.hitpoints;
                        int damage = Math.Max(hitpoints / 2, 20);
                        // Zeroing invincibilityframes first means the finishing damage cannot be
                        // absorbed by leftover invincibility.
                        player.invincibilityframes = 0;
                        DamagePlayer(position, (int)damage, 2, direction, true, this);
                        scytheattacktimer = 0;
                    }
                    // cameramove is held at 0 while the chain and hiteffects are updated here, and
                    // the saved value is put back afterward.
                    int cameraremember = cameramove;
                    cameramove = 0;
                    chain.position = GetHandPos();
                    chain.Update();
                    // The chain is kept at zero width during the cutscene; after it ends, the
                    // transformed growth step eases the width back toward 1 by 1/30 of the gap per
                    // frame.
                    chain.width = 0;
                    // Every particle in hiteffects, including those left from the scythe swing, is
                    // stepped once here per cutscene frame and flagged as a hit effect.
                    foreach(Particle fire in hiteffects)
                    {
                        fire.Update();
                        fire.isHitEffect = true;
                    }
                    cameramove = cameraremember;
                    return;
                }
                // Regular movement: target starts at zero and is set by the cases below. The
                // enemy's position is later subtracted and the result normalized, so it ends up as
                // the direction to steer in.
                Vector2 target = Vector2.Zero;
                // Transformed type 0 circles above the nearest player (measured from 200 below
                // itself) on an ellipse 400 wide and 200 tall, swaying ±40 degrees from straight
                // up. Transformed type 1 sways up to 200 pixels left or right of the nearest
                // player and 50 above them.
                if (transformed)
                {
                    if(enemytype == 0)
                    {
                        target = GetNearestPlayer(position + new Vector2(0, 200)) + AngleToVector(MathHelper.ToRadians(-90 + (float)Math.Sin((double)(transformanim / 200f)) * 40)) * new Vector2(400, 200);
                    }
                    else
                    {
                        target = GetNearestPlayer(position) + new Vector2((float)Math.Sin((double)(transformanim / 200f)) * 200, -50);
                    }
                }
                else if(enemytype == 0)
                {
                    // An untransformed type 0 with a player within 300 pixels flees toward
                    // whichever side edge of the screen it is nearer, bobbing ±150 pixels around
                    // mid-screen plus cameray. Otherwise target is its own position, so it only
                    // drifts.
                    if(DistanceSq(position, GetNearestPlayer(position)) < 300 * 300)
                    {
                        if (position.X < screenwidth / 2)
                        {
                            target = new Vector2(0, screenheight / 2 + cameray + (float)(Math.Sin((double)(frame / 100f)) * 150));
                        }
                        else
                        {
                            target = new Vector2(screenwidth, screenheight / 2 + cameray + (float)(Math.Sin((double)(frame / 100f)) * 150));
                        }
                    }
                    else
                    {
                        target = position;
                    }
                }
                // In Mission mode, whenever OnLevel rejects the position with margin -40, the
                // random drift is pointed back at the screen center in zoomed coordinates with
                // length 30. This is reapplied every frame the check fails.
                if(gamemode == GameMode.Mission && !OnLevel(position, -40))
                {
                    randommovement = AngleToVector(AngleTo(position, new Vector2(screenwidth / camerazoom / 2, screenheight / camerazoom / 2))) * 30;
                }
                // The random drift is re-rolled after a countdown of 60–299 frames with a length
                // of 30–59 pixels (Random.Next excludes its upper bound), and it is added to
                // whatever target was chosen.
                randommovedelay--;
                if(randommovedelay < 0)
                {
                    randommovement = AngleToVector(RandAngle()) * rand.Next(30, 60);
                    randommovedelay = rand.Next(60, 300);
                }
                target += randommovement;
                // spawnpercent closes 1/20 of its gap to 1 each frame. It drives the fade-in below
                // and the hard-mode gate above.
                spawnpercent += (1 - spawnpercent) / 20;
                // Until spawnpercent reaches 0.95 (about 59 frames), an untransformed enemy only
                // lets its flame settle; after that the absorbing logic runs.
                if (!transformed && spawnpercent < .95f)
                {
                    flamesize += (1f - flamesize) / 30;
                }
                else if(!transformed)
                {
                    flamesize += (1f - flamesize) / 30;
                    // batching marks that a pickup within 800 pixels has claimed target, so later
                    // pickups replace it only when nearer. batched marks that something was
                    // drained this frame, which stops transformanim from decaying at the end of
                    // the block.
                    bool batching = false;
                    bool batched = false;
                    if (enemytype == 0)
                    {
                        // effectiverange starts at 0; the first qualifying pickup gets in through
                        // !batching rather than through the distance comparison.
                        float effectiverange = 0;
                        for (int i = 0; i < Items.itempickups.Count(); i++)
                        {
                            if (Items.itempickups[i] is Items.WeaponPickup)
                            {
                                if ((Items.itempickups[i] as Items.WeaponPickup).type <= 9 || ((Items.itempickups[i] as Items.WeaponPickup).type >= 19 && (Items.itempickups[i] as Items.WeaponPickup).type <= 21))
                                {
                                    if (!Items.itempickups[i].pickedup)
                                    {
                                        Vector2 pos = Items.itempickups[i].position + new Vector2(0, Items.itempickups[i].size * (-90) / 4);
                                        float newspersonalrange = DistanceSq(position, pos);
                                        // Outside Mission the level wraps horizontally, so the
                                        // pickup is also measured one playwidth to the right and
                                        // to the left, and the nearest copy is kept in both the
                                        // range and pos.
                                        if (gamemode != GameMode.Mission)
                                        {
                                            Vector2 altpos = pos + new Vector2(playwidth, 0);
                                            float newrange = DistanceSq(position, altpos);
                                            if(newrange < newspersonalrange)
                                            {
                                                newspersonalrange = newrange;
                                                pos = altpos;
                                            }
                                            altpos = pos - new Vector2(playwidth, 0);
                                            newrange = DistanceSq(position, altpos);
                                            if(newrange < newspersonalrange)
                                            {
                                                newspersonalrange = newrange;
                                                pos = altpos;
                                            }
                                        }
                                        // The nearest pickup within 800 pixels becomes the
                                        // steering target, pulling the enemy toward it.
                                        if (newspersonalrange < 800 * 800)
                                        {
                                            if (newspersonalrange < effectiverange || !batching)
                                            {
                                                batching = true;
                                                effectiverange = newspersonalrange;
                                                target = pos;
                                            }
                                        }
                                        // Within 60 pixels the pickup is drained, but only one
                                        // pickup per frame because batched blocks the rest. Its
                                        // type is put into powerupnum only long enough for
                                        // GetColor, then powerupnum goes back to -1 until the
                                        // drain completes.
                                        if(newspersonalrange < 60 * 60 && !batched)
                                        {
                                            powerupnum = (Items.itempickups[i] as Items.WeaponPickup).type;
                                            powerupmod = (Items.itempickups[i] as Items.WeaponPickup).type2;
                                            GetColor(powerupnum);
                                            powerupnum = -1;
                                            // Two fire particles per frame start on a ring of
                                            // radius 300·(1 − transformanim/90) around the
                                            // midpoint between enemy and pickup. They move inward
                                            // to that midpoint over 20 frames while growing from
                                            // scale 0. At transformanim 45 the ring is 150 wide,
                                            // they travel 7.5 pixels per frame, and they reach
                                            // scale 2.
                                            for(int i2 = 0; i2 < 2; i2++)
                                            {
                                                Vector2 shift = AngleToVector(RandAngle()) * 300 * (1 - (float)transformanim / 90);
                                                int heightbase = 20;
                                                ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                                                particle.graphics.Y += 40;
                                                particle.position = (position + pos) / 2 + shift;
                                                particle.speed = -shift / heightbase;
                                                particle.deletetime = heightbase;
                                                particle.scale = new Vector2(0, 0);
                                                particle.scaleadd = Vector2.One * (transformanim * 4 / 90f) / heightbase;
                                                particle.deletetime = 1;
                                                particle.deletespeed = 1f / heightbase;
                                                particle.angle = RandAngle();
                                                particle.layer = 0;
                                            }
                                            batched = true;
                                            // The pickup's timer is kept at 310 or more for as
                                            // long as it is being drained.
                                            if(Items.itempickups[i].timer < 310)
                                            {
                                                Items.itempickups[i].timer = 310;
                                            }
                                            transformanim++;
                                            // Every tenth count a jump2 sound plays with pitch −1
                                            // + transformanim/45, rising from −1 at the start
                                            // toward +1 near the end of the drain.
                                            if(transformanim % 10 == 0)
                                            {
                                                Sound.Play("jump2", .5f, -1f + (float)transformanim / 90 * 2, true, position);
                                            }
                                            // After 90 draining frames the pickup's type becomes
                                            // powerupnum. Outside Mission a type below 19 has a
                                            // 1-in-44 chance (rand.Next(0, 44) == 0) of being
                                            // replaced by 19, 20 or 21.
                                            if(transformanim >= 90)
                                            {
                                                powerupnum = (Items.itempickups[i] as Items.WeaponPickup).type;
                                                if(powerupnum < 19 && rand.Next(0, 44) == 0 && gamemode != GameMode.Mission)
                                                {
                                                    powerupnum = rand.Next(19, 22);
                                                }
                                                // The weapon the enemy will drop matches what it
                                                // absorbed, with maxammo as ammo, doubled in hard
                                                // mode when hardoptions contains "Ammo".
                                                weapondrop = powerupnum;
                                                weapondropsub = powerupmod;
                                                willdropweapon = true;
                                                ammodrop = maxammo;
                                                if (hardmode && hardoptions.Contains("Ammo"))
                                                {
                                                    ammodrop *= 2;
                                                }
                                                // Types 19 and above switch the foreground flame to
                                                // subtractive drawing and play the deeper death and
                                                // rumble sounds.
                                                if(powerupnum >= 19)
                                                {
                                                    flamefg.subtract = true;
                                                    Sound.Play("demondeath", 1, -1f, true, position);
                                                    Sound.Play("beastrumble", 1, -1f, true, position);
                                                }
                                                // The pickup is removed in the same frame the enemy
                                                // transforms, so it cannot be collected afterward.
                                                Items.itempickups[i].delete = true;
                                                Transform(true);
                                                // In randomized mode typesub is stepped until
                                                // GetRandShotInfo, for GetRandShotId(0, 3f), reports
                                                // powerupnum as either its drop1 or its drop2 value.
                                                if(Enemy.Randomized)
                                                {
                                                    while(GetRandShotInfo(GetRandShotId(0, 3f), RandShotInfoType.drop1) != powerupnum.ToString() && GetRandShotInfo(GetRandShotId(0, 3f), RandShotInfoType.drop2) != powerupnum.ToString())
                                                    {
                                                        typesub++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if(player.alive)
                    {
                        // Non-type-0 enemies drain the nearest player while that player is alive.
                        // Draining starts within 150 pixels and, once transformanim is above 0,
                        // continues out to 300.
                        target = GetNearestPlayer(position);
                        if(DistanceSq(position, target) < 150 * 150 || (transformanim > 0 && DistanceSq(position, target) < 300 * 300))
                        {
                            // In the database view draining waits until frame passes 300, and the
                            // particles start from the enemy itself instead of the player.
                            if(!inDatabase || frame > 300)
                            {
                                Vector2 sourcepos = target;
                                if(inDatabase)
                                {
                                    sourcepos = position;
                                }
                                // Each particle gets a random start speed of 30·(1 −
                                // transformanim/90) and an acceleration of (position − start −
                                // speed·20)/(0.5·20²). That is the constant acceleration that
                                // carries a body from the start point at that speed onto the
                                // enemy's position in 20 frames.
                                for(int i2 = 0; i2 < 2; i2++)
                                {
                                    Vector2 shift = AngleToVector(RandAngle()) * 30 * (1 - (float)transformanim / 90);
                                    int heightbase = 20;
                                    ParticleSp particle = new ParticleSp(ParticleSpType.Fire);
                                    particle.graphics.Y += 40;
                                    particle.position = sourcepos;
                                    particle.speed = shift;
                                    particle.deletetime = heightbase;
                                    particle.scale = Vector2.One * (.5f + (float)transformanim / 90);
                                    particle.deletetime = heightbase / 2;
                                    particle.deletespeed = 1f / (heightbase / 2);
                                    particle.angle = RandAngle();
                                    particle.acceleration = (position - sourcepos - particle.speed * heightbase) / (.5f * heightbase * heightbase);
                                    particle.layer = 0;
                                }
                                batched = true;
                                if(transformanim % 10 == 0)
                                {
                                    Sound.Play("jump2", .5f, -1f + (float)transformanim / 90 * 2, true, position);
                                }
                                transformanim++;
                                // Reaching 90 transforms a player-draining enemy. No pickup
                                // supplies a type here, so powerupnum keeps its current value.
                                if(transformanim >= 90)
                                {
                                    Transform(true);
                                    Sound.Play("demondeath", 1, -1f, true, position);
                                    Sound.Play("beastrumble", 1, -1f, true, position);
                                }
                            }
                            else
                            {
                                // Draining on hold in the database view resets progress outright
                                // instead of letting it decay.
                                transformanim = 0;
                            }
                        }
                        else
                        {
                            // Losing range of the player resets progress to 0 at once, unlike the
                            // pickup path, which decays slowly.
                            transformanim = 0;
                        }
                    }
                    // With nothing drained this frame, transformanim drops by 1 every third frame,
                    // so progress of 60 takes 180 frames to drain away.
                    if(!batched && transformanim > 0)
                    {
                        if(frame % 3 == 0)
                        {
                            transformanim--;
                        }
                    }
                }
                // The flame is anchored 20 pixels behind and 50 above the enemy. The offset
                // shrinks to nothing as transformpercent reaches 1, and Loop wraps the point into
                // the level.
                AnimateFlame(ref flamebg, ref flamefg, enemytype == 1, Loop(position + new Vector2(GetDirection() * -20, -50) * (1 - transformpercent)), transformpercent, transformed, deathpercent, flamesize, frame, powerupnum);
                // Spawn fade-in: vertex alphas are scaled by min(2·spawnpercent, 1). The flame
                // positions are also pulled onto the enemy by 1 − max(4·spawnpercent − 3, 0). Up
                // to spawnpercent 0.75 they sit exactly on the enemy; at 0.875 they are pulled
                // halfway back after AnimateFlame placed them.
                if (spawnpercent < .99f)
                {
                    float spawnpercentinfront = spawnpercent * 2;
                    if (spawnpercentinfront > 1)
                    {
                        spawnpercentinfront = 1;
                    }
                    float behindpercent = spawnpercent * 4 - 3;
                    if(behindpercent < 0)
                    {
                        behindpercent = 0;
                    }
                    flamebg.position += (position - flamebg.position) * (1 - behindpercent);
                    flamefg.position += (position - flamefg.position) * (1 - behindpercent);
                    for (int i = 0; i < flamefg.vertices.Length; i++)
                    {
                        flamefg.vertices[i].Color.A = (byte)((float)flamefg.vertices[i].Color.A * spawnpercentinfront);
                    }
                    for (int i = 0; i < flamebg.vertices.Length; i++)
                    {
                        flamebg.vertices[i].Color.A = (byte)((float)flamebg.vertices[i].Color.A * spawnpercentinfront);
                    }
                }
                // target becomes the unit direction from the enemy to its target; a zero vector is
                // left alone because normalizing it would produce NaN.
                target -= position;
                if (target != Vector2.Zero)
                {
                    target.Normalize();
                }
                // Speed closes 1/60 of its gap each frame to 2 pixels per frame along target, or
                // to a stop when target is zero.
                speed += (target * 2 - speed) / 60;
                // Type 1 turns to face the player, and other types face along their horizontal
                // speed, with zero counting as right. Type 1 holds its facing while
                // scythechargetime is above 1, which covers the post-cutscene value of 2, so a
                // swing keeps the side it started on.
                if(enemytype != 1 || !(scythechargetime > 1))
                {
                    if(enemytype == 1)
                    {
                        if(player.position.X < position.X)
                        {
                            direction = -1;
                        }
                        else
                        {
                            direction = 1;
                        }
                    }
                    else if (speed.X < 0)
                    {
                        direction = -1;
                    }
                    else
                    {
                        direction = 1;
                    }
                }
                // directionfloat closes 1/20 of its gap to direction each frame, giving a gradual
                // turn.
                directionfloat += (direction - directionfloat) / 20;
                // angle turns toward the travel direction by a fixed 0.02 radians per frame, using
                // the wrapped difference so it always takes the shorter way around.
                float anginc = MathHelper.WrapAngle(AngleTo(Vector2.Zero, target) - angle);
                angle += Math.Sign(anginc) * .02f;
                // Weave strength is (|speed| − 0.5) clamped to 0–1, halved, plus 0.5. It is 0.5 at
                // speeds up to 0.5 and 1 at 1.5 and above.
                float centripetalforce = MathHelper.Clamp((Distance(Vector2.Zero, speed) - .5f), 0f, 1f) * .5f + .5f;
                // While transformanim is below 60 after transforming, the enemy is frozen in place
                // with full hitpoints. At count 0 a burst of distortion and white particles fires,
                // and for the first 10 counts the flame grows toward size 4.
                if(transformed && transformanim < 60)
                {
                    if(transformanim == 0)
                    {
                        new Particle(position, Vector2.Zero, 1, 2, 20, GetDistortionColor(0, 1f), Color.Black, 4, 60, 7);
                        new Particle(position, Vector2.Zero, 1, 2, 20, GetDistortionColor(3.1415927f, 1f), Color.Black, -4, 60, 7);
                        new Particle(position, Vector2.Zero, 4, 10, 10, Color.White, Color.Black, 0, 30);
                    }
                    if(transformanim < 10)
                    {
                        flamesize += (4 - flamesize) / 4;
                    }
                    hitpoints = hitpointmax;
                    speed = Vector2.Zero;
                }
                // At counts 0, 30, 60 and 90 after transforming, absorb sounds play at volume 1 −
                // transformanim/120 (0.5 at 60). They are kept in absorbsounds so their pitch can
                // be randomized every frame. The sideways weave is skipped on those frames.
                if(transformed && transformanim % 30 == 0 && transformanim < 120)
                {
                    float absorbvolume = 1 - (float)transformanim / 120;
                    absorbsounds.Add(Sound.Play("jump2", absorbvolume, RandUnit(), true, position));
                    if(powerupnum >= 19)
                    {
                        absorbsounds.Add(Sound.Play("demondeath", absorbvolume, RandUnit()));
                    }
                    Sound.Play("jump2", absorbvolume, -1);
                }
                else
                {
                    // The weave pushes the enemy perpendicular to its heading by sin(frame/40)
                    // times the weave strength, a slow side-to-side sway.
                    position += (float)Math.Sin((double)(frame / 40f)) * centripetalforce * AngleToVector(angle + 1.5707964f);
                }
                if (transformed)
                {
                    // Only a transformed enemy damages the player on contact, with radius 30.
                    CollisionRadiusPlayer(position, 30, 15f, this);
                }
                base.Update();
                // After base.Update the chain is reattached to the wrapped hand position. A jump
                // of more than 400 pixels means the hand crossed the wrap edge, so every link is
                // shifted by playwidth the same way instead of stretching across the level.
                Vector2 chainpositionremember = chain.position;
                chain.position = Loop(GetHandPos());
                int loop = 0;
                if (chain.position.X < chainpositionremember.X - 400)
                {
                    loop = -1;
                }
                if (chain.position.X > chainpositionremember.X + 400)
                {
                    loop = 1;
                }
                if (loop != 0)
                {
                    for (int i = 0; i < chain.positions.Length; i++)
                    {
                        chain.positions[i].X += loop * playwidth;
                    }
                }
                // The lantern hangs 24 pixels past the last link along the last segment's
                // direction, and lanternangle is that segment's angle.
                float chainendangle = AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1]);
                lanternpos = Loop(chain.positions[chain.positions.Length - 1] + AngleToVector(chainendangle) * 24);
                lanternangle = AngleTo(chain.positions[chain.positions.Length - 2], chain.positions[chain.positions.Length - 1]);
                if (transformed)
                {
                    // A transformed enemy rattles every 14th frame, plus a 1-in-14 random chance
                    // on other frames. Volume is scaled by the player-proximity helper (arguments
                    // 100 and 400) times 0.3.
                    if (frame % 14 == 0 || rand.Next(0, 14) == 0)
                    {
                        Sound.Play("shing-small", Sound.GetVolumeMultPlayerProximity(position, 100, 400) * .3f, -1 + (float)rand.NextDouble() * .1f, true, position);
                    }
                }
                // A transformed type 1 past count 40 charges its scythe by 1/240 per frame,
                // reaching 1.3 in 312 frames. When noattack is set, the charge instead drains by
                // 1/300 per frame, and only while it is above 0.5.
                if (enemytype == 1 && transformed && transformanim > 40)
                {
                    if(noattack && scythechargetime > .5f)
                    {
                        scythechargetime -= 1f / 300;
                    }
                    else
                    {
                        scythechargetime += 1f / 240;
                    }
                    // At a charge of 1.3 with attacks allowed, the charge is held there and the
                    // swing is built once, on the frame scytheattacktimer is 0. The timer then
                    // counts to 60, and both the timer and the charge reset to 0.
                    if(scythechargetime >= 1.3f && !noattack)
                    {
                        scythechargetime = 1.3f;
                        if(scytheattacktimer == 0)
                        {
                            // Each swing replaces hiteffects with a new list. blue records whether
                            // any dagger collision test returned 2.
                            hiteffects = new List<Particle>();
                            bool blue = false;
                            speed = Vector2.Zero;
                            // cutscenetimer of 0 is the normal swing. A nonzero value is the
                            // follow-up swing after a grab cutscene, with a longer shake and
                            // heavier sounds.
                            if (cutscenetimer == 0)
                            {
                                ShakeScreen(10, 10);
                                Sound.Play("scythe", 1f, 1);
                                Sound.Play("scythe", 1f, 0);
                                Sound.Play("scythe", 1f, -1);
                                Sound.Play("mechstep", 1f, -1);
                                Sound.Play("explode2", 1, -1, true, position);
                            }
                            else
                            {
                                ShakeScreen(60, 10);
                                Sound.Play("mechstep", 1f, -1);
                                Sound.Play("demonblast", 1f, -1);
                                Sound.Play("demonslash", 1f, 0);
                                Sound.Play("demondeath", 1f, 0);
                                Sound.Play("demondeath", 1f, -1);
                                Sound.Play("explode3", 1f, -1);
                                Sound.Play("explode3", 1f, 0);
                                Sound.Play("explode3", 1f, 1);
                            }
                            // The arc runs from −1 to 1.5 radians. Facing left mirrors it as π −
                            // angle, so −1 becomes about 4.14 and 1.5 about 1.64.
                            float startangle = -1;
                            float endangle = 1.5f;
                            if (direction < 0)
                            {
                                startangle = 3.1415927f - startangle;
                                endangle = 3.1415927f - endangle;
                            }
                            hiteffects.Add(new Particle(position + new Vector2(direction * 150, 30), Vector2.Zero, 12, 10, 10, Color.Red, Color.TransparentBlack, 0, 120));
                            Vector2 scythecenter = position + new Vector2(direction * 30, 40);
                            for (float i = 0; i <= 1; i += 0.05f)
                            {
                                float bluepercent = TriangleWaveSin(i * 3.1415927f);
                                // The blade radius is 150 + 100·sin(iπ): 150 at both ends and 250
                                // at the middle. The follow-up swing uses 100 to 200. Lifetimes of
                                // 20 + 60·i grow along the arc, so the start of the sweep vanishes
                                // first.
                                float dist = 150 + 100 * (float)Math.Sin((double)(i * 3.1415927f));
                                if (cutscenetimer > 0)
                                {
                                    dist = 100 + 100 * (float)Math.Sin((double)(i * 3.1415927f));
                                }
                                float angle = startangle + i * (endangle - startangle);
                                float diffangle = AngleTo(Vector2.Zero, AngleToVector(angle) * dist);
                                if (cutscenetimer == 0)
                                {
                                    hiteffects.Add(new Particle(scythecenter + AngleToVector(angle) * dist, Vector2.Zero, 4, 4f, 5, new Color(1 - bluepercent, bluepercent, 1), new Color(1f, 0f, 0f), 0, (int)(20f + i * 60f), new Vector2(.5f, 1), new Vector2(0, 1f), diffangle, 3));
                                    hiteffects.Add(new Particle(scythecenter + AngleToVector(angle) * dist, Vector2.Zero, 12, 4f, 4, Color.Black, Color.Black, 0, (int)(20f + i * 60f), new Vector2(.5f, 1), new Vector2(0, 1f), diffangle, 4));
                                }
                                else
                                {
                                    hiteffects.Add(new Particle(scythecenter + AngleToVector(angle) * dist, Vector2.Zero, 4, 4f, 5, new Color(1f, 0f, 0f), new Color(1f, 0f, 0f), 0, (int)(20f + i * 60f), new Vector2(.5f, 1), new Vector2(0, 1f), diffangle, 3));
                                    hiteffects.Add(new Particle(scythecenter + AngleToVector(angle) * dist, Vector2.Zero, 12, 4f, 4, Color.Black, Color.Black, 0, (int)(20f + i * 60f), new Vector2(.5f, 1), new Vector2(0, 1f), diffangle, 4));
                                }
                                // The wind streak spans 20 pixels outward to 20 pixels inward
                                // along the spoke. The lightning piece instead spreads
                                // tangentially, its two ends moving at ±2 per frame.
                                ParticleSp windy = new ParticleSp(ParticleSpType.Wind);
                                windy.position = scythecenter + AngleToVector(angle) * dist;
                                windy.position2 = windy.position + AngleToVector(angle + (float)Math.PI) * 20;
                                windy.position -= AngleToVector(angle + (float)Math.PI) * 20;
                                windy.deletetime = (int)(1 + (float)i * 20f);
                                windy.laserwidth *= 5;
                                if (cutscenetimer == 0)
                                {
                                    windy.colortarget = new Color(1 - bluepercent, 1, 0);
                                }
                                else
                                {
                                    windy.colortarget = new Color(0f, 1f, 1f);
                                }
                                windy.isHitEffect = true;
                                hiteffects.Add(windy);
                                windy = new ParticleSp(ParticleSpType.Lightning);
                                windy.position = scythecenter + AngleToVector(angle) * dist;
                                windy.position2 = windy.position;
                                windy.speed = AngleToVector(angle + 1.5707964f) * 2;
                                windy.speed2 = AngleToVector(angle + 1.5707964f) * -2;
                                windy.deletetime = (int)(1 + (float)i * 20f);
                                windy.laserwidth *= 4;
                                if (cutscenetimer == 0)
                                {
                                    windy.colortarget = new Color(1, bluepercent, 0);
                                }
                                else
                                {
                                    windy.colortarget = new Color(0f, 1f, 1f);
                                }
                                windy.isHitEffect = true;
                                hiteffects.Add(windy);
                                // Daggers sit along each spoke at fractions from 0.2 in 0.1 steps
                                // below 1. Only the normal swing tests them against the player.
                                for (float frac = .2f; frac < 1; frac += .1f)
                                {
                                    Vector2 daggerpos = scythecenter + AngleToVector(angle) * dist * frac;
                                    if (cutscenetimer == 0)
                                    {
                                        hiteffects.Add(new Particle(daggerpos, Vector2.Zero, 8, 1f, 1, new Color(frac, i, 1), Color.Black, 1, (int)(20f + i * 60f + frac * 30), new Vector2(1f, .2f), new Vector2(1, 0), angle, 4));
                                    }
                                    else
                                    {
                                        hiteffects.Add(new Particle(daggerpos, Vector2.Zero, 8, 1f, 1, new Color(1f, 0f, 0f), Color.Black, 1, (int)(20f + i * 60f + frac * 30), new Vector2(1f, .2f), new Vector2(1, 0), angle, 4));
                                    }
                                    if (cutscenetimer == 0)
                                    {
                                        // When GetNumEvilWeapons returns 3 and the player is not
                                        // in a stun with stuntype 2 or more, invincibility frames
                                        // are cleared so the dagger test can land. Afterward the
                                        // saved count is restored if the test left it lower.
                                        int oldpstuntime = player.invincibilityframes;

                                        if (player.GetNumEvilWeapons() == 3)
                                        {
                                            if (player.stunframes <= 0 || player.stuntype < 2)
                                            {
                                                player.invincibilityframes = 0;
                                            }
                                        }


                                        blue |= CollisionRadiusPlayer(daggerpos, 10, 0, this) == 2;
                                        if (oldpstuntime > player.invincibilityframes)
                                        {
                                            player.invincibilityframes = oldpstuntime;
                                        }
                                    }
                                }
                            }
                            // The normal swing darkens the screen with four overlays lasting 10–40
                            // frames. A hit adds a 10-frame red overlay, and a miss adds an
                            // 8-frame blue one. The follow-up swing uses a 60-frame black and a
                            // 30-frame red overlay instead.
                            if(cutscenetimer == 0)
                            {
                                for (int i18 = 0; i18 < 4; i18++)
                                {
                                    hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 90), Color.TransparentBlack, 0, 10 * i18 + 10, 5));
                                }
                                if (blue)
                                {
                                    hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 150), Color.TransparentBlack, 0, 10, 4));
                                }
                                else
                                {
                                    hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 255, 150), Color.TransparentBlack, 0, 8, 4));
                                }
                            }
                            else
                            {
                                hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(0, 0, 0, 255), Color.TransparentBlack, 0, 60, 5));
                                hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 255), Color.TransparentBlack, 0, 30, 5));
                            }
                            // On a hit the game freezes 3 frames. With the Shield powerup or the
                            // Invincible cheat, the player only takes 15 damage from a point 50
                            // pixels toward the scythe center.
                            if (blue)
                            {
                                FreezeForFrames(3);
                                hiteffects.Add(new Particle(new Vector2(screenwidth / 2, screenheight / 2 + cameray), Vector2.Zero, 5, 50, 50, new Color(255, 0, 0, 255), Color.TransparentBlack, 0, 40, 5));
                                if (player.Powerup((int)Items.Powerups.Shield) || Cheats.Active(Cheat.Invincible))
                                {
                                    DamagePlayer(player.positioncenter() + AngleToVector(AngleTo(player.positioncenter(), scythecenter)) * 50, 15, 0, direction, true, this);
                                }
                                else
                                {
                                    // With no enemy controlling the player, the grab starts. The
                                    // player turns to face the enemy and gets animation 28 for
                                    // Boki or 22 otherwise, and CutsceneMaster is set so the
                                    // cutscene branch runs from the next frame. A player already
                                    // controlled by an enemy instead takes a flat 20 damage.
                                    if (player.enemycontrolling == null)
                                    {
                                        player.direction = -direction;
                                        if (player is Boki)
                                        {
                                            player.SetPlayerAnim(28);
                                        }
                                        else
                                        {
                                            player.SetPlayerAnim(22);
                                        }
                                        player.stunframes = 1;
                                        player.PlayerGraphicsHandling();
                                        inEnemyCutscene = true;
                                        CutsceneMaster = this;
                                        cutscenetimer = 0;
                                        Sound.Play("demonslash", 1, 1);
                                        ShakeScreen(30, 15);
                                    }
                                    else
                                    {
                                        player.invincibilityframes = 0;
                                        DamagePlayer(position, 20, 2, direction, true, this);
                                    }
                                }
                                // Only on a hit is every effect of this swing assigned to this
                                // enemy as owner.
                                for (int i15 = 0; i15 < hiteffects.Count(); i15++)
                                {
                                    hiteffects[i15].owner = this;
                                }
                            }
                            // The follow-up swing steps its effects once at once, freezes 30
                            // frames, and clears cutscenetimer so the next swing is a normal one.
                            if(cutscenetimer > 0)
                            {
                                foreach (Particle fire in hiteffects)
                                {
                                    fire.isHitEffect = true;
                                    fire.owner = this;
                                    fire.Update();
                                }
                                FreezeForFrames(30);
                                cutscenetimer = 0;
                            }
                        }
                        scytheattacktimer++;
                        if(scytheattacktimer == 60)
                        {
                            scytheattacktimer = 0;
                            scythechargetime = 0;
                        }
                    }
                    // Chain curl: each link's reach is charge·count − index. Links with reach
                    // exactly 1 snap to the hand, and other positive ones close 40% of the gap
                    // each frame to the hand offset by 17·(1 − reach) vertically. With 10 links
                    // and a charge of 0.45, links 0–4 (reach 4.5 down to 0.5) curl. While a swing
                    // is running, every reach is 0 and the chain is left alone.
                    for(int i = 0; i < chain.positions.Count(); i++)
                    {
                        float chainchargereach = scythechargetime * chain.positions.Count() - i;
                        if(scytheattacktimer > 0)
                        {
                            chainchargereach = 0;
                        }
                        if(chainchargereach == 1)
                        {
                            chain.positions[i] = chain.position;
                        }
                        else if(chainchargereach > 0)
                        {
                            chain.positions[i] += (chain.position + new Vector2(0, 17) * (1 - chainchargereach) - chain.positions[i]) * .4f;
                        }
                    }
                }
                // Once transformed, the collision radius becomes 40, while transformpercent and
                // chain width close 1/30 of their gaps to 1. A flame grown above 1 shrinks back
                // slowly at 1/120 of the gap per frame.
                if (transformed)
                {
                    collisionradius[0] = 40;
                    transformpercent += (1 - transformpercent) / 30;
                    chain.width += (1 - chain.width) / 30;
                    if (flamesize < 1)
                    {
                        flamesize += (1f - flamesize) / 30;
                    }
                    else
                    {
                        flamesize += (1 - flamesize) / 120;
                    }
                    LanternLight();
                    // transformanim keeps counting while transformed. It drives the 60-frame hold,
                    // the 120-count sound window, the scythe gate at 40 and the lantern gate at
                    // 140.
                    transformanim++;
                    if(transformanim > 140)
                    {
                        if(frame % 50 == 0)
                        {
                            // Every 50 frames a sun sound plays within 800 pixels of the nearest
                            // player at volume 0.8·(1 − d/800), e.g. 0.4 at 400 pixels.
                            float rad = 1 - Distance(position, GetNearestPlayer(position)) / 800f;
                            if(rad > 0)
                            {
                                Sound.Play("sun", .8f * rad, RandUnit() / 2 - .2f, true, position);
                            }
                        }
                        // Lantern attacks are only for type 0 and only while HixantExists returns
                        // false. In randomized mode a PandemoniumShot every 180 frames replaces
                        // the per-weapon patterns.
                        if (enemytype == 0 && !HixantExists())
                        {
                            float angle = AngleTo(lanternpos, GetNearestPlayer(lanternpos));
                            // Patterns 0, 1, 2, 3, 5, 7, 8 and 9 hold fire while
                            // TerrainCheckCamera reports the lantern position; patterns 4, 6, 19,
                            // 20 and 21 ignore it.
                            bool offscreen = TerrainCheckCamera(lanternpos);
                            if (Enemy.Randomized)
                            {
                                if (frame % 180 == 0)
                                {
                                    PandemoniumShot(0, 3, lanternpos, angle, true);
                                }
                            }
                            else
                            {
                                // Pattern 0 fires every 77 frames: two homing shots at ±0.5
                                // radians from the line to the player, speed 3.
                                if (powerupnum == 0 && frame % 77 == 0 && !offscreen)
                                {
                                    for (int i32 = 0; i32 < 7; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.Aqua, 0f, rand.Next(10, 20));
                                    }
                                    Sound.Play("shot2", 1f, -.5f, true, lanternpos);
                                    Sound.Play("shot2", 1f, .5f, true, lanternpos);
                                    new ExchikkeHomingShot(0, lanternpos, AngleToVector(angle + .5f) * 3, this, false);
                                    new ExchikkeHomingShot(0, lanternpos, AngleToVector(angle - .5f) * 3, this, false);
                                }
                                // Pattern 1 fires every 10 frames: one shot at speed 5 with a
                                // little angular jitter plus a random nudge of up to one unit.
                                if (powerupnum == 1 && frame % 10 == 0 && !offscreen)
                                {
                                    Sound.Play("shot0", .9f, 0, true, lanternpos);
                                    for (int i32 = 0; i32 < 3; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.White, 0f, rand.Next(10, 20));
                                    }
                                    new LeetheeShot(0, lanternpos, AngleToVector(angle + RandUnit() * .1f) * 5 + AngleToVector(RandAngle()) * RandUnit(), this);
                                }
                                // Pattern 2 fires every 110 frames: one shot at speed 3 toward the
                                // player with an extra upward push of 1.
                                if (powerupnum == 2 && frame % 110 == 0 && !offscreen)
                                {
                                    Sound.Play("shot2", .9f, -1, true, lanternpos);
                                    Sound.Play("shot3", .9f, 0, true, lanternpos);
                                    Sound.Play("shot3", .9f, -1, true, lanternpos);
                                    new InensiShot(lanternpos, AngleToVector(angle) * 3 + new Vector2(0, -1), this, 1, 2);
                                }
                                // Pattern 3 fires every 60 frames: two shots on the same line at
                                // speeds 3 and 4.
                                if (powerupnum == 3 && frame % 60 == 0 && !offscreen)
                                {
                                    new NabbelShot(lanternpos, AngleToVector(angle) * 3, 1, 0, this, true);
                                    new NabbelShot(lanternpos, AngleToVector(angle) * 4, 1, 0, this, true);
                                }
                                // Pattern 4 fires every 70 frames: three waves of three shots,
                                // aimed along the player line but started 20 pixels out at 0 and
                                // ±90 degrees, with speeds 7, 5.5 and 4.
                                if (powerupnum == 4 && frame % 70 == 0)
                                {
                                    Sound.Play("shot0", 1f, -.5f - (float)rand.NextDouble() * .4f, true, lanternpos);
                                    Sound.Play("shot2", 1f, -.5f - (float)rand.NextDouble() * .4f, true, lanternpos);
                                    Sound.Play("shot3", 1f, -1, true, lanternpos);
                                    for (int i32 = 0; i32 < 3; i32++)
                                    {
                                        for (int i2 = -1; i2 <= 1; i2++)
                                        {
                                            Vector2 gomoshotpos = lanternpos + AngleToVector(angle + i2 * 3.1415927f / 2) * 20;
                                            for (int _i = 0; _i < 3; _i++)
                                            {
                                                new Particle(gomoshotpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.Blue, 0f, rand.Next(10, 20));
                                            }
                                            new GomotraShot(0, gomoshotpos, AngleToVector(angle) * (7 - i32 * 1.5f), this);
                                        }
                                    }
                                }
                                // Pattern 5 fires every 150 frames: a burst of 15 lightning
                                // sprites cycling through three colors, flashes, a shake, and five
                                // bolts fanned ±0.3 radians about 300 pixels toward the player
                                // with up to 40 pixels of scatter.
                                if (powerupnum == 5 && frame % 150 == 0 && !offscreen)
                                {
                                    for (int i32 = 0; i32 < 15; i32++)
                                    {
                                        ParticleSp lightning = new ParticleSp(ParticleSpType.Lightning);
                                        float lightningangle = RandAngle();
                                        lightning.position = lanternpos + AngleToVector(lightningangle) * 30;
                                        lightning.position2 = lanternpos - AngleToVector(lightningangle) * 30;
                                        lightning.laserwidth = 3 + i32 / 3f;
                                        lightning.frame = i32;
                                        lightning.deletetime = rand.Next(3, 15);
                                        lightning.speed = AngleToVector(RandAngle()) * RandUnit() * 3;
                                        lightning.speed2 = AngleToVector(RandAngle()) * RandUnit() * 3;
                                        if (i32 % 3 == 0)
                                        {
                                            lightning.colortarget = new Color(0, 255, 255);
                                        }
                                        else if (i32 % 3 == 1)
                                        {
                                            lightning.colortarget = new Color(0, 0, 255);
                                        }
                                        else
                                        {
                                            lightning.colortarget = new Color(0, 0, 0);
                                        }
                                    }
                                    for (int i3 = 0; i3 < 3; i3++)
                                    {
                                        new Particle(lanternpos, Vector2.Zero, 4, 1, 5, new Color(1f, 1f, 1f, 1f), Color.TransparentWhite, 0f, 5 + i3 * 10);
                                    }
                                    new Particle(lanternpos, AngleToVector(angle) * 2, 4, 1, 10, new Color(1f, 1f, 1f, 1f), Color.TransparentWhite, 0f, 20);
                                    ShakeScreen(30, 10);
                                    Sound.Play("lightning", 1, 0, true, position);
                                    for (int i34 = 0; i34 < 5; i34++)
                                    {
                                        new KrijylBolt(lanternpos, lanternpos + AngleToVector(angle + (i34 - 2) * .15f) * 300 + AngleToVector(RandAngle()) * RandUnit() * 40, rand.Next(50, 70), false, true, false, this);
                                    }
                                }
                                // Pattern 6 fires every 110 frames: one tornado at speed 8 toward
                                // the player.
                                if (powerupnum == 6 && frame % 110 == 0)
                                {
                                    Sound.Play("plasmatornado", 1, -1, true, lanternpos);
                                    Sound.Play("plasmatornado", 1, 1, true, lanternpos);
                                    for (int i32 = 0; i32 < 15; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.Green, 0f, rand.Next(30, 80));
                                    }
                                    new ExchikkeTornado(0, lanternpos, AngleToVector(angle) * 8, this, false);
                                }
                                // Pattern 7 fires every 70 frames: one carrot shot at speed 6 with
                                // up to 0.2 radians of jitter.
                                if (powerupnum == 7 && frame % 70 == 0 && !offscreen)
                                {
                                    Sound.Play("lasernew1", 1, -1, true, lanternpos);
                                    Sound.Play("laser5", .4f, 0, true, lanternpos);
                                    Sound.Play("shot3", 1, 0, true, position);
                                    Sound.Play("lasernew1", 1, 0, true, position);
                                    for (int i32 = 0; i32 < 9; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.Orange, 0f, rand.Next(10, 20));
                                    }
                                    new WaihntCarrot(2, lanternpos, AngleToVector(angle + RandUnit() * .2f) * 6, this);
                                }
                                // Pattern 8 fires every 90 frames: one shot along the player
                                // angle.
                                if (powerupnum == 8 && frame % 90 == 0 && !offscreen)
                                {
                                    for (int i32 = 0; i32 < 15; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 5f * RandUnit(), 2, 4, 0, Color.White, Color.Aqua, 0f, rand.Next(30, 60));
                                    }
                                    new DesouckShot(lanternpos, angle, 1f, 0, 0, this);
                                }
                                // Pattern 9 fires every 120 frames: one large laser at speed 9
                                // toward the player.
                                if (powerupnum == 9 && frame % 120 == 0 && !offscreen)
                                {
                                    for (int i32 = 0; i32 < 15; i32++)
                                    {
                                        new Particle(lanternpos, AngleToVector(RandAngle()) * 10 * RandUnit(), 2, 4, 0, Color.White, HSV(RandUnit(), 1f, 1f, 1f), 0f, rand.Next(10, 30));
                                    }
                                    new ReallyBigLaser(lanternpos, AngleToVector(angle) * 9, this, true);
                                }
                                // Pattern 19 spawns fire every 4 frames during the first 120
                                // frames of each 350-frame cycle, aimed straight left or right
                                // toward the nearest player's side; it is set not to hurt enemies.
                                if (powerupnum == 19 && frame % 4 == 0 && frame % 350 < 120)
                                {
                                    UnderworldFire site = new UnderworldFire(this, lanternpos, AngleTo(Vector2.Zero, new Vector2(Math.Sign(GetNearestPlayer(lanternpos).X - position.X), 0)));
                                    site.hurtenemies = false;
                                }
                                // Pattern 20 spawns a claw every 120 frames at a random point 50
                                // pixels from the lantern, aimed at the nearest player and set not
                                // to hurt enemies.
                                if (powerupnum == 20 && frame % 120 == 0)
                                {
                                    AccursedClaw ac = new AccursedClaw(this, lanternpos + AngleToVector(RandAngle()) * 50, AngleTo(lanternpos, GetNearestPlayer(lanternpos)));
                                    ac.hurtenemies = false;
                                }
                                // Pattern 21 creates an edict every 270 frames. While its percent
                                // is still 0 it is kept on the lantern and set not to hurt
                                // enemies.
                                if (powerupnum == 21 && frame % 270 == 0)
                                {
                                    edict = new ProfaneEdict(this, lanternpos, AngleTo(lanternpos, player.positioncenter()));
                                }
                                if (edict != null && edict.percent == 0)
                                {
                                    edict.hurtenemies = false;
                                    edict.position = lanternpos;
                                }
                            }
                        }
                    }
                }
                // An untransformed enemy on a level that does not loop vertically is clamped
                // between −32 and playheight + 32.
                if (!transformed && !loopvertically && position.Y > playheight + 32)
                {
                    position.Y = playheight + 32;
                }
                if (!transformed && !loopvertically && position.Y < -32)
                {
                    position.Y = -32;
                }
                // lanternpos is stored relative to the enemy's position once this frame's attacks
                // have used its absolute value; it is rebuilt from the chain each frame.
                lanternpos -= position;
                // Every kept absorb sound gets a new random pitch each frame, giving the warble
                // heard during transformation.
                for(int i = 0; i < absorbsounds.Count(); i++)
                {
                    absorbsounds[i].Pitch = RandUnit();
                }
            }
		}
	}
}
