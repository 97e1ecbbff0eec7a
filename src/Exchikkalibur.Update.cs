/*
 * Runs one frame of a boss enemy that changes through the forms Shield1, Shield and Super, with a
 * darker variant wherever version is above zero. Update walks a chain of early returns: the
 * shatter sequence, shield-break pauses, the transformation cutscene and the spawn intro each end
 * the frame on their own, and only after them comes normal play (weapon spawning, attack rounds,
 * the charge, dash, stun and travel movement, terrain collision). Shield state lives in five
 * parallel lists (shieldpos, shieldangle, shieldblocktime, shieldblocked, shieldbreaking) that are
 * grown and indexed together. In normal play speed is set before base.Update, and terrain contact
 * afterwards corrects position and picks the next movement state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace kitty
{
    public partial class Main
    {
        public partial class Exchikkalibur : Enemy
        {
            public override void Update()
            {
                // Health thresholds as fractions of hitpointmax. For hitpointmax 1000, Shield1
                // transforms below 700, Shield transforms below 500, shield index 1 breaks below
                // 450 and shield index 0 below 400. The last value also picks the Super defense
                // level.
                float superform = 0.7f;
                float shield2_baseform = 0.5f;
                float shield1 = 0.45f;
                float shield2 = 0.4f;

                // Resets the player's steering target to the player's own centre every frame. The
                // transformation cutscene may then move its X to push the player away.
                player.target = player.positioncenter();

                // Cleared at the top of every frame. Each branch below that needs invincibility
                // sets it again, so it only lasts for frames where one of them runs.
                invincible = false;

                if (form == Forms.Super)
                {
                    // In Super form, while playersupertimer is positive or the player is a Savant,
                    // player weapon shots that have attacktimer 0 and spawntime 1 are flagged
                    // willRandomize.
                    if (playersupertimer > 0 || player is Savant)
                    {
                        for (int i = 0; i < playershots.Count(); i++)
                        {
                            if (playershots[i] is ExchikkaliburWeapon && (playershots[i] as ExchikkaliburWeapon).attacktimer == 0
                                && (playershots[i] as ExchikkaliburWeapon).spawntime == 1)
                            {
                                (playershots[i] as ExchikkaliburWeapon).willRandomize = true;
                            }
                        }
                    }

                    // In Super form, defense is 0.15 above 40% health and 1.5 at or below it. The
                    // dark variant multiplies these by 1.2, giving 0.18 or 1.8.
                    if (hitpoints > hitpointmax * shield2)
                        defensepercent = 0.15f;
                    else
                        defensepercent = 1.5f;

                    if (version > 0)
                        defensepercent *= 1.2f;
                }
                else
                {
                    // Other forms use 1. Only the dark Shield form raises this to 1.2; Shield1
                    // stays at 1 in both variants.
                    defensepercent = 1;

                    if (version > 0 && form == Forms.Shield)
                        defensepercent *= 1.2f;
                }

                // Shatter sequence. It runs every frame once shattering is set and always returns
                // before the normal update. Its first steps remove this boss's own
                // non-player-controlled shots, stop endlesstimer, drop all smoke and kill every
                // weapon that is still alive.
                if (shattering)
                {
                    for (int i = 0; i < enemyshots.Count(); i++)
                    {
                        if (enemyshots[i].owner == this && !enemyshots[i].isPlayerControlled)
                            enemyshots[i].delete = true;
                    }

                    endlesstimer.stop = true;

                    smokepos.Clear();
                    smokespeed.Clear();

                    for (int i = 0; i < weapons.Count(); i++)
                    {
                        // healthchance is zeroed on every weapon, dead or alive, before the living
                        // ones get zero hitpoints and Death().
                        weapons[i].healthchance = 0;

                        if (!weapons[i].dead)
                        {
                            weapons[i].hitpoints = 0;
                            weapons[i].Death();
                        }
                    }

                    if (shatterpercent < 1)
                    {
                        // Advancing by 0.005 per frame takes 200 frames to go from 0 to 1. From 0
                        // it passes 0.4 after about 80 frames, 0.5 after 100 and 0.8 after 160.
                        shatterpercent += 0.005f;

                        damagecolor = 0;

                        // During the first 80% of the shatter, every player weapon shot has its
                        // blocktime zeroed each frame.
                        if (shatterpercent < 0.8f)
                        {
                            for (int i = 0; i < playershots.Count(); i++)
                            {
                                if (playershots[i] is ExchikkaliburWeapon)
                                    (playershots[i] as ExchikkaliburWeapon).blocktime = 0;
                            }
                        }

                        // hixantpercent falls linearly as the shatter progresses; at
                        // shatterpercent 0.3 it is 0.7. It is set to 0 once shatterpercent reaches
                        // 1.
                        hixantpercent = Math.Min((1 - shatterpercent) * 1, 1);

                        hixantcenter = new Vector2(0, -10000);

                        // Called every frame while shatterpercent is below 0.4, so the freeze is
                        // renewed throughout the first 80 or so frames.
                        if (shatterpercent < 0.4f)
                            FreezeForFrames(2);
                    }
                    else
                        hixantpercent = 0;

                    // Past the halfway point, defense drops to 0 and the boss falls under 0.1 per
                    // frame of gravity. Each hitbox point that touches terrain plays a crash sound
                    // if the fall was faster than 2, sets the fall speed to 1 and lifts the boss 1
                    // unit. Several touching points lift it several units in one frame.
                    if (shatterpercent > 0.5f)
                    {
                        defense = 0;

                        speed.Y += 0.1f;

                        for (int i = 0; i < hitbox.Count(); i++)
                        {
                            if (TerrainCheckCamera(position + hitbox[i]))
                            {
                                if (speed.Y > 2)
                                    Sound.Play("crash", 1, 0);

                                speed.Y = 1;
                                position.Y -= 1;
                            }
                        }
                    }
                    else
                    {
                        // In the first half the boss is held in place and cannot be damaged.
                        speed = Vector2.Zero;

                        invincible = true;
                    }

                    // base.Update runs here so the fall speed set above is applied before the
                    // player-death check.
                    base.Update();

                    // hitpoints are zeroed first so Death() runs with the boss at zero health.
                    if (!player.alive) // if player dies, explode immediately
                    {
                        hixantpercent = 0;
                        hitpoints = 0;
                        Death();
                    }

                    return;
                }

                // Counts frames toward the next weapon spawn. The spawn intro resets it each
                // frame, and normal play resets it while the weapon cap is full.
                timesincespawn++;

                // Each shield position eases a tenth of the remaining gap toward the unit vector
                // of its angle. Going from (1,0) toward angle π/2, the first step gives (0.9,
                // 0.1).
                for (int i = 0; i < shieldpos.Count(); i++)
                    shieldpos[i] += (AngleToVector(shieldangle[i]) - shieldpos[i]) / 10;

                // Walks backwards so RemoveAt does not shift entries that are still to be visited.
                // smokepos and smokespeed are parallel lists; in the Vector4, X and Y are velocity
                // and Z is elapsed life. Adding cameramove keeps the smoke moving with the camera
                // scroll.
                for (int i = smokepos.Count() - 1; i >= 0; i--)
                {
                    Vector2 pos = smokepos[i];
                    Vector4 vel = smokespeed[i];

                    pos.X += vel.X + cameramove;
                    pos.Y += vel.Y;

                    vel.Y -= 0.1f;
                    // Z grows by 1/30 per frame, so each puff is removed after 30 frames. The
                    // vertical velocity loses 0.1 per frame, pulling the smoke the opposite way to
                    // the shatter fall's gravity.
                    vel.Z += 1/30f;
                    vel.W += 4;

                    if (vel.Z < 1)
                    {
                        smokepos[i] = pos;
                        smokespeed[i] = vel;
                    }
                    else
                    {
                        smokepos.RemoveAt(i);
                        smokespeed.RemoveAt(i);
                    }
                }

                // The dark variant adds a red aura particle every third frame once the intro has
                // passed spawntimer 120. These particles are moved at the end of Update.
                if (spawntimer > 120 && !shattering && frame % 3 == 0 && version > 0)
                {
                    Color color = Color.Red;

                    Particle particle = new Particle(position, Vector2.Zero, 11, 4.3f - 0f, 0, color, new Color(color, 0), 0, 40, new Vector2(0, 1), new Vector2(1, 1), RandAngle(), 5);

                    auraparticles.Add(particle);
                }

                // Smoke rises from the boss's top while in Super form, and while in Shield form
                // with transformtimer past 0.5. The second case covers the second half of the
                // Shield-to-Super cutscene, because this code runs before the transformation
                // branch returns.
                if (form == Forms.Super || (form == Forms.Shield && transformtimer > 0.5f))
                {
                    ParticleSp particle = new ParticleSp(version == 0 ? ParticleSpType.ExchikkaliburSmoke : ParticleSpType.ExchikkaliburSmokeDark);
                    particle.position = this.position + topposition();

                    particle.speed = AngleToVector(RandAngle()) * RandUnit() * 2;
                    if (version == 0)
                        particle.graphics.Y += 80;

                    particle.deletetime = 20;
                    particle.scale = new Vector2(3, 3);
                    // The scale shrinks by half of its start value over the particle's life: 3 ×
                    // -0.5 / 20 = -0.075 per frame, ending at 1.5.
                    particle.scaleadd = new Vector2(-0.5f, -0.5f) * particle.scale / particle.deletetime;
                    particle.acceleration = new Vector2(0, -0.2f);
                    particle.layer = 0;

                    // Alpha is 1 - hixantpercent, so smoke fades while hixantpercent is high.
                    if (version == 0)
                        particle.color = new Color(1f, 1f, 1f, 1 - hixantpercent);
                    else
                        particle.color = new Color(1f, 0.5f, 0.5f, 1 - hixantpercent);

                    // In Super form an extra velocity carries each puff, within its 20-frame life,
                    // to the point 60 frames of speedraw behind the boss. This leaves a trail
                    // along the path.
                    if (form == Forms.Super)
                        particle.speed += (position + speedraw * -60 - particle.position) / particle.deletetime;
                    else
                    {
                        // During the Shield cutscene the smoke moves and accelerates twice as fast
                        // and the screen shakes.
                        particle.speed *= 2;
                        particle.acceleration *= 2;

                        ShakeScreen(5, 10);
                    }

                    // Defense is 10 in Super and Shield forms and 5 in Shield1. The shatter
                    // sequence sets it to 0.
                    defense = 10;
                }
                else if (form == Forms.Shield)
                    defense = 10;
                else
                    defense = 5;

                // Transformation trigger: Shield1 below 70% health, or Shield below 50%, while not
                // already transforming. Health is set just under the truncated threshold, so
                // damage beyond the threshold from the triggering hit is discarded and the form's
                // health gate is not skipped.
                if ((hitpoints < hitpointmax * superform && !transforming && form == Forms.Shield1) ||
                    (hitpoints < hitpointmax * shield2_baseform && !transforming && form == Forms.Shield))
                {
                    if (form == Forms.Shield1)
                        hitpoints = (int)(hitpointmax * superform) - 1;
                    if (form == Forms.Shield)
                        hitpoints = (int)(hitpointmax * shield2_baseform) - 1;

                    transforming = true;
                    transformtimer = 0;

                    // Any charge, dash or attack round in progress is cancelled, and every
                    // weapon's attack timers are reset, before the cutscene starts.
                    dashpercent = 0;
                    chargepercent = 0;

                    attacking = false;

                    for (int i = 0; i < weapons.Count(); i++)
                    {
                        weapons[i].attacktimer = 0;
                        weapons[i].attackdelay = 0;
                    }

                    // Leaving Shield1 creates two shields, at angle 0 (right) and π (left), with
                    // one entry appended to each of the five parallel lists. Every later loop over
                    // the shields relies on these lists having equal length. The cutscene reads
                    // shieldpos[0] and shieldpos[1] in this same frame.
                    if (form == Forms.Shield1)
                    {
                        shieldpos.Add(new Vector2(1, 0));
                        shieldangle.Add(0);

                        shieldpos.Add(new Vector2(-1, 0));
                        shieldangle.Add((float)Math.PI);

                        shieldblocktime.Add(0);
                        shieldblocktime.Add(0);

                        shieldblocked.Add(null);
                        shieldblocked.Add(null);

                        shieldbreaking.Add(0);
                        shieldbreaking.Add(0);
                    }
                }

                // Each shield's hold timer counts down. While it is positive, a held weapon whose
                // blocktime is at least 0 is pinned 100 units out from the boss along that
                // shield's angle.
                for (int i = 0; i < shieldblocktime.Count(); i++)
                {
                    if (shieldblocktime[i] > 0)
                    {
                        shieldblocktime[i]--;

                        if (shieldblocked[i] != null && shieldblocked[i].blocktime >= 0)
                        {
                            shieldblocked[i].position = position + AngleToVector(shieldangle[i]) * 100;
                        }
                    }
                }

                // Shield index 0 breaks at 40% health and index 1 at 45%, so index 1 goes first.
                // shieldbreaking is only read once health is below one of these limits, which is
                // below Shield's 50% gate, so the two entries already exist by then.
                for (int i = 0; i < 2; i++)
                {
                    float shieldbreaklimit;

                    if (i == 0)
                        shieldbreaklimit = shield2;
                    else
                        shieldbreaklimit = shield1;
                    
                    // While a shield's break value is below 1, each frame deletes this boss's own
                    // non-player-controlled shots.
                    if (hitpoints < hitpointmax * shieldbreaklimit && shieldbreaking[i] < 1)
                    {
                        for (int j = 0; j < enemyshots.Count(); j++)
                        {
                            if (enemyshots[j].owner == this && !enemyshots[j].isPlayerControlled)
                                enemyshots[j].delete = true;
                        }

                        // A break value of exactly 0 marks the first frame of the break. Sounds,
                        // the reset of weapon timers, the flash and the shake happen only on that
                        // frame.
                        if (shieldbreaking[i] == 0)
                        {
                            Sound.Play("glass2", 0.8f, 1);
                            Sound.Play("glass", 1, 1);
                            Sound.Play("glass", 1, 0);
                            Sound.Play("glass", 1, -1);
                            Sound.Play("enemyexplode", 1, -0.5f);
                            Sound.Play("enemyexplode", 1, -0.97f);
                            Sound.Play("enemyexplode", 1, -1);
                            Sound.Play("shine", 1, -1);
                            Sound.Play("explode2", 1, -1);

                            for (int j = 0; j < weapons.Count(); j++)
                            {
                                weapons[j].attacktimer = 0;
                                weapons[j].attackdelay = 0;
                            }

                            ScreenFlash(1, 20);
                            ShakeScreen(300, 10);
                        }

                        // 0.005882353 is about 1/170, so a break runs for about 170 frames.
                        shieldbreaking[i] += 0.005882353f;

                        // Clamping to 1 marks the shield as broken for good: the < 1 test above
                        // then skips it on every later frame.
                        if (shieldbreaking[i] > 1)
                        {
                            hixantpercent = 0;

                            shieldbreaking[i] = 1;
                        }
                        else
                        {
                            // During the first quarter of the break (about 42 frames) the boss is
                            // invincible. For the rest of the break, defensepercent is halved on
                            // top of the form's value.
                            if (shieldbreaking[i] < 0.25f)
                            {
                                damagecolor = 0;
                                invincible = true;
                            }
                            else
                                defensepercent *= 0.5f;

                            // Zeroing every hold timer releases any weapon a shield is holding,
                            // since pinning only happens while the timer is positive.
                            for (int j = 0; j < shieldblocktime.Count(); j++)
                                shieldblocktime[j] = 0;

                            if (shieldbreaking[i] < 0.5f)
                            {
                                for (int j = 0; j < playershots.Count(); j++)
                                {
                                    if (playershots[j] is ExchikkaliburWeapon)
                                        (playershots[j] as ExchikkaliburWeapon).blocktime = 0;
                                }
                            }

                            // hixantpercent goes from 0.5 down toward 0 over the break; at a break
                            // value of 0.2 it is 0.4.
                            hixantpercent = Math.Min((1 - shieldbreaking[i]) * 0.5f, 1);

                            hixantcenter = new Vector2(0, -10000);

                            frame++;
                        }
                    }
                }

                // Shield logic runs only once shields exist and no transformation is in progress.
                if (shieldangle.Count() > 0 && !transforming)
                {
                    // Collects the shots the shields can catch: player-owned weapon shots that are
                    // mid-attack, are not bows, and have Normal or Fire graphics, plus
                    // player-owned arrows with Normal or Fire graphics.
                    List<PlayerShot> tennodens = new List<PlayerShot>();

                    for (int i = 0; i < playershots.Count(); i++)
                    {
                        if (playershots[i] is ExchikkaliburWeapon)
                        {
                            ExchikkaliburWeapon weapon = playershots[i] as ExchikkaliburWeapon;
                            if (weapon.player != null && weapon.attacktimer > 0 && weapon.type != ExchikkaliburWeapon.WType.Bow)
                            {
                                if (weapon.gtype == ExchikkaliburWeapon.GraphicType.Normal || weapon.gtype == ExchikkaliburWeapon.GraphicType.Fire)
                                    tennodens.Add(weapon);
                            }
                        }

                        if (playershots[i] is ExchikkaliburArrow)
                        {
                            ExchikkaliburArrow arrow = playershots[i] as ExchikkaliburArrow;
                            if (arrow.graphictype == ExchikkaliburWeapon.GraphicType.Normal || arrow.graphictype == ExchikkaliburWeapon.GraphicType.Fire)
                            {
                                if (arrow.player != null)
                                    tennodens.Add(arrow);
                            }
                        }
                    }

                    // Selection sort by squared distance to the boss. Each pass moves the nearest
                    // remaining shot into the second list, so that list ends nearest-first and the
                    // first list ends empty.
                    List<PlayerShot> tennodens2 = new List<PlayerShot>(tennodens.Count());

                    while (tennodens.Count() > 0)
                    {
                        float distance = 0;
                        int pos = 0;

                        for (int j = 0; j < tennodens.Count(); j++)
                        {
                            float d = DistanceSq(position, tennodens[j].position);
                            if (distance == 0 || d < distance)
                            {
                                pos = j;
                                distance = d;
                            }
                        }

                        tennodens2.Add(tennodens[pos]);
                        tennodens.RemoveAt(pos);
                    }

                    // Hold time for a caught weapon: brickheight normally, 50 in the dark variant.
                    int brickheight2 = brickheight;

                    if (version > 0)
                        brickheight2 = 50;

                    // Guard pass. For each unbroken shield, any other player shot that lacks
                    // piercedefense and lies within 150 of the boss and within 50 of the point 120
                    // units out along the shield angle is ended via CollisionEnemy, with a spark
                    // and a clang. This pass does not depend on the shield's hold timer.
                    for (int i = 0; i < shieldangle.Count(); i++)
                    {
                        if (shieldbreaking[i] == 0)
                        {
                            // guard
                            for (int j = 0; j < playershots.Count(); j++)
                            {
                                if (DistanceSq(position, playershots[j].position) < Sqr(150) && DistanceSq(playershots[j].position, position + AngleToVector(shieldangle[i]) * 120) < Sqr(50) &&
                                    !(playershots[j] is ExchikkaliburWeapon) && !(playershots[j] is ExchikkaliburArrow) && !playershots[j].piercedefense)
                                {
                                    ParticleGuard particle = new ParticleGuard(playershots[j].position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Guard);

                                    playershots[j].CollisionEnemy();
                                    Sound.Play("clang", 0.4f, 1, true, position);
                                }
                            }
                        }
                    }

                    // Block pass for shields already holding something (hold timer above 0). A
                    // catchable shot within 150 of the boss and within 40 of the shield point is
                    // caught, unless it is a weapon whose blocktime is still positive.
                    for (int i = 0; i < shieldangle.Count(); i++)
                    {
                        if (shieldbreaking[i] == 0)
                        {
                            for (int j = 0; j < tennodens2.Count(); j++)
                            {
                                if (DistanceSq(position, tennodens2[j].position) < Sqr(150) && DistanceSq(tennodens2[j].position, position + AngleToVector(shieldangle[i]) * 120) < Sqr(40)
                                    && shieldblocktime[i] > 0)
                                {
                                    if (!(tennodens2[j] is ExchikkaliburWeapon) || (tennodens2[j] as ExchikkaliburWeapon).blocktime <= 0)
                                    {
                                        bool block = false;

                                        // A caught weapon gets a blocktime and is stored so the
                                        // countdown loop pins it to the shield. A caught arrow is
                                        // ended through CollisionEnemy and leaves no held shot.
                                        // Either kind resets the shield's hold timer to the hold
                                        // time plus 20.
                                        if (tennodens2[j] is ExchikkaliburWeapon)
                                        {
                                            if ((tennodens2[j] as ExchikkaliburWeapon).gtype == ExchikkaliburWeapon.GraphicType.Normal || (tennodens2[j] as ExchikkaliburWeapon).gtype == ExchikkaliburWeapon.GraphicType.Fire)
                                            {
                                                (tennodens2[j] as ExchikkaliburWeapon).blocktime = brickheight2;
                                                shieldblocked[i] = tennodens2[j] as ExchikkaliburWeapon;

                                                block = true;
                                            }
                                        }

                                        if (tennodens2[j] is ExchikkaliburArrow && (tennodens2[j] as ExchikkaliburArrow).player != null)
                                        {
                                            if ((tennodens2[j] as ExchikkaliburArrow).graphictype == ExchikkaliburWeapon.GraphicType.Normal || (tennodens2[j] as ExchikkaliburArrow).graphictype == ExchikkaliburWeapon.GraphicType.Fire)
                                            {
                                                tennodens2[j].CollisionEnemy();
                                                shieldblocked[i] = null;

                                                block = true;
                                            }
                                        }

                                        if (block)
                                        {
                                            shieldblocktime[i] = brickheight2 + 20;

                                            Sound.Play("clang", 0.4f, 1, true, position);
                                            Sound.Play("clang", 0.4f, 0, true, position);
                                            Sound.Play("yolomowalk", 0.3f, -1, true, position);
                                            Sound.Play("yolomowalk", 0.3f, 0, true, position);

                                            ParticleGuard particle = new ParticleGuard(tennodens2[j].position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Guard);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Idle shields are those with no hold timer and no break in progress. By
                    // default they fan out around the direction of the nearest player, 1.5 radians
                    // apart and centred: with two idle shields the offsets are -0.75 and +0.75,
                    // with one it is 0.
                    List<int> negrolist = new List<int>();
                    for (int i = 0; i < shieldangle.Count(); i++)
                    {
                        if (shieldblocktime[i] == 0 && shieldbreaking[i] == 0)
                            negrolist.Add(i);
                    }

                    for (int i = 0; i < negrolist.Count(); i++)
                        shieldangle[negrolist[i]] = AngleTo(position, GetNearestPlayer(position)) + (i - (negrolist.Count() - 1) / 2f) * 1.5f;

                    // Then the i-th idle shield aims at the i-th nearest catchable shot, so the
                    // first free shield takes the closest threat. Any of these shots within 150 of
                    // the boss is caught at once, without the 40-unit test of the block pass.
                    // Weapons with positive blocktime are aimed at but not caught.
                    for (int i = 0; i < negrolist.Count() && i < tennodens2.Count(); i++)
                    {
                        shieldangle[negrolist[i]] = AngleTo(position, tennodens2[i].position);

                        if (DistanceSq(position, tennodens2[i].position) < Sqr(150))
                        {
                            if (!(tennodens2[i] is ExchikkaliburWeapon) || (tennodens2[i] as ExchikkaliburWeapon).blocktime <= 0)
                            {
                                if (tennodens2[i] is ExchikkaliburWeapon)
                                {
                                    (tennodens2[i] as ExchikkaliburWeapon).blocktime = brickheight2;

                                    shieldblocked[negrolist[i]] = tennodens2[i] as ExchikkaliburWeapon;
                                }

                                if (tennodens2[i] is ExchikkaliburArrow)
                                {
                                    tennodens2[i].CollisionEnemy();

                                    shieldblocked[negrolist[i]] = null;
                                }

                                shieldblocktime[negrolist[i]] = brickheight2 + 20;

                                Sound.Play("clang", 0.4f, 1, true, position);
                                Sound.Play("clang", 0.4f, 0, true, position);
                                Sound.Play("yolomowalk", 0.3f, -1, true, position);
                                Sound.Play("yolomowalk", 0.3f, 0, true, position);

                                ParticleGuard particle = new ParticleGuard(tennodens2[i].position + AngleToVector(RandAngle()) * RandUnit() * 10, 1, ParticleGuard.PType.Guard);
                            }
                        }
                    }
                }

                // While any shield is between 0 and 0.8 of its break, the rest of the frame is
                // skipped. There are then no attacks, no movement and no base.Update, so the boss
                // stays put.
                for (int i = 0; i < shieldbreaking.Count(); i++)
                {
                    if (shieldbreaking[i] > 0 && shieldbreaking[i] < 0.8f)
                        return;
                }

                // The attack countdown only runs when the boss is neither charging nor dashing.
                if (dashpercent <= 0 && chargepercent <= 0)
                    timebeforeattack--;

                // Super form rumbles every eighth frame, with volume scaled by how close the
                // player is.
                if (form == Forms.Super && frame % 8 == 0 && !shattering)
                    Sound.Play("explode", 0.5f * Sound.GetVolumeMultPlayerProximity(position, 0, 400), RandUnit() / 7f);

                // Transformation cutscene. It returns every frame until the form changes. Unlike
                // the other clears, it deletes all shots owned by this boss, including
                // player-controlled ones.
                if (transforming)
                {
                    for (int i = 0; i < enemyshots.Count(); i++)
                    {
                        if (enemyshots[i].owner == this)
                            enemyshots[i].delete = true;
                    }

                    damagecolor = 0;
                    invincible = true;

                    // The player loses control and is steered through player.target for the rest
                    // of the cutscene.
                    player.control = false;
                    player.target = player.positioncenter();

                    float lasttimer = transformtimer;

                    // At 1/180 per frame, Shield1-to-Shield ends at 0.75 (135 frames), and
                    // Shield-to-Super can end from 0.9 (162 frames) onward. lasttimer keeps the
                    // previous value, so each timed event can be detected as a one-time crossing.
                    transformtimer += 1 / 180f;

                    camerafocuspoints.Add(position);
                    camerafocuspoints.Add(position);

                    // Keeps the player clear of the boss. Within 150 units horizontally, or within
                    // 170 when not facing the boss, the target becomes 250 units away on the
                    // player's own side. For example, with the player at x 100 and the boss at x
                    // 200, the target is x -150. A grounded player against a wall is made to jump
                    // before 0.7.
                    float xdistance = Math.Abs(player.position.X - position.X);
                    bool directionislegit = player.direction == Math.Sign(position.X - player.position.X);

                    if (xdistance < 150 || (xdistance < 170 && !directionislegit))
                    {
                        player.target.X = player.position.X + Math.Sign(player.position.X - position.X) * 250;

                        if (player.onground && player.touchingwall && transformtimer < 0.7f)
                            player.yspeed = -11;
                    }
                    else if (!directionislegit)
                    {
                        // A player farther out who is facing away is turned to face the boss, and
                        // their horizontal speed is reversed.
                        player.xspeed *= -1;
                        player.direction = Math.Sign(position.X - player.position.X);
                    }

                    // Shield1-to-Shield cutscene. For the first half the sprite offset is held at
                    // (0,-2); after that it eases 10% per frame back to zero.
                    if (form == Forms.Shield1)
                    {
                        if (transformtimer >= 0.5f)
                        {
                            graphictarget = Vector2.Zero;
                            graphic += (graphictarget - graphic) * 0.1f;
                        }
                        else
                        {
                            graphic = new Vector2(0, -2);
                            graphictarget = graphic;
                        }

                        // Two slash bursts: on the first frame (lasttimer 0) at shield 0 tilted
                        // -0.2, and on crossing 0.25 at shield 1 tilted 0.2. Each burst is 80
                        // units out along that shield's current position.
                        if (lasttimer == 0 || (transformtimer >= 0.25f && lasttimer < 0.25f))
                        {
                            Vector2 pos;
                            float angle;

                            if (lasttimer == 0)
                            {
                                pos = position + shieldpos[0] * 80;
                                angle = -0.2f;
                            }
                            else
                            {
                                pos = position + shieldpos[1] * 80;
                                angle = 0.2f;
                            }

                            // Twenty-one particles, i from -10 to 10, with velocities spread along
                            // a vertical line rotated by the slash angle. Together they draw a
                            // slash streak.
                            for (int i = -10; i <= 10; i++)
                            {
                                if (version > 0)
                                    new Particle(pos, RotateVectorAroundPoint(new Vector2(0, i / 3f), Vector2.Zero, angle), 2, rand.Next(5, 10), rand.Next(10, 20), Color.White, Color.TransparentWhite,
                                        0, 45 + rand.Next(0, 10), new Vector2(0.5f, 0), new Vector2(0, 1), angle, 3);
                                else
                                    new Particle(pos, RotateVectorAroundPoint(new Vector2(0, i / 3f), Vector2.Zero, angle), 2, rand.Next(5, 10), rand.Next(10, 20), Color.White, Color.TransparentWhite,
                                        0, 45 + rand.Next(0, 10), new Vector2(0.5f, 0), new Vector2(0, 1), angle, 3);
                            }

                            Sound.Play("shing", 0.7f, 0);
                            Sound.Play("shing", 0.7f, 1);
                            Sound.Play("shine", 0.7f, -0.5f);
                            Sound.Play("shine", 0.7f, 0.5f);
                            Sound.Play("demonslash", 1, 1);
                        }

                        // The explosion at the 0.5 crossing is white, or yellow in the dark
                        // variant, and is followed by a horizontal spray of 21 particles.
                        if (transformtimer >= 0.5f && lasttimer < 0.5f)
                        {
                            if (version == 0)
                                BigExplosion(position, 90, 1, 0.24f, Color.White);
                            else
                                BigExplosion(position, 90, 1, 0.24f, Color.Yellow);

                            Sound.Play("explode2", 1, -1);
                            Sound.Play("shine", 0.7f, 1);
                            Sound.Play("shine", 0.7f, 0);
                            Sound.Play("shine", 0.7f, -1);

                            for (int i = -10; i <= 10; i++)
                            {
                                if (version <= 0)
                                    new Particle(position, new Vector2(i / 1f, 0), 2, rand.Next(10, 20), rand.Next(20, 50), Color.White, Color.TransparentWhite,
                                        0, 45 + rand.Next(0, 10), new Vector2(0.1f, 1), new Vector2(1, 0), 0, 3);
                                else
                                    new Particle(position, new Vector2(i / 1f, 0), 8, rand.Next(10, 20), rand.Next(20, 50), Color.White, new Color(1f, 1f, 0f, 0f),
                                        0, 40 + rand.Next(0, 10), new Vector2(0.1f, 1), new Vector2(1, 0), 0, 3);
                            }
                        }

                        if (transformtimer >= 0.5f && frame % 8 == 0)
                            Sound.Play("explode", 1, RandUnit() / 7);

                        // The cutscene ends at 0.75: the form becomes Shield, control returns, and
                        // the player is given at least brickheight invincibility frames with
                        // noinvinceffect set.
                        if (transformtimer >= 0.75f)
                        {
                            ScreenFlash(1, 40);
                            BigExplosion(position, 40, 1, 0.4f, Color.Orange);

                            Sound.Play("explode2", 1, -1);
                            Sound.Play("ninja", 1, 0);
                            Sound.Play("shing", 1, -1);

                            transforming = false;
                            transformtimer = 0;

                            form = Forms.Shield;

                            player.control = true;

                            if (player.invincibilityframes < brickheight)
                            {
                                player.invincibilityframes = brickheight;
                                player.noinvinceffect = true;
                            }
                        }
                    }
                    else
                    {
                        // Shield-to-Super cutscene. The sprite offset is held at (0,-3). Every
                        // weapon is killed except those with enemytype 1, and all weapons have
                        // healthchance zeroed.
                        graphic = new Vector2(0, -3);
                        graphictarget = graphic;

                        for (int i = 0; i < weapons.Count(); i++)
                        {
                            weapons[i].healthchance = 0;

                            if (!weapons[i].dead && weapons[i].enemytype != 1)
                            {
                                weapons[i].hitpoints = 0;
                                weapons[i].Death();
                            }
                        }

                        // Spawn(true) runs once at the 0.1 crossing and once at the 0.3 crossing.
                        if ((transformtimer >= 0.1f && lasttimer < 0.1f) ||
                            (transformtimer >= 0.3f && lasttimer < 0.3f))
                        {
                            Spawn(true);
                        }

                        if (transformtimer >= 0.5f && frame % 8 == 0)
                            Sound.Play("explode", 1, RandUnit() / 7);

                        // From 0.9 the camera focus points are cleared. Normally the cutscene
                        // finishes once transformtimer reaches 1, which is 180 frames in.
                        if (transformtimer >= 0.9f)
                        {
                            camerafocuspoints.Clear();

                            bool flashandsuch = transformtimer >= 1;

                            // For a living Boki player with neither cheat active, finishing waits
                            // instead for playersupertimer to reach 1, however long that takes.
                            // transformtimer keeps rising meanwhile.
                            if (player is Boki && !Cheats.Active(Cheat.Yinimro) && !Cheats.Active(Cheat.Yolomo) && player.alive)
                            {
                                flashandsuch = false;

                                // The power-up sequence starts only when the player is on the
                                // ground. Once playersupertimer is positive it continues
                                // regardless.
                                if (player.onground || playersupertimer > 0)
                                {
                                    if (playersupertimer < 1)
                                    {
                                        float old = playersupertimer;

                                        player.yspeed = -1;

                                        if (player.onPlatformTime > 0)
                                        {
                                            player.onPlatformTime = 0;
                                            player.position.Y -= 10;
                                        }

                                        // First phase: 0.01 per frame for 50 frames, lifting the
                                        // player cos(t·π)·5 units each frame, about 5 at the start
                                        // and near 0 by t 0.5, so the rise slows. Second phase:
                                        // 1/150 per frame for 75 frames with animation 45, so
                                        // about 125 frames in all.
                                        if (playersupertimer < 0.5f)
                                        {
                                            playersupertimer += 0.01f;

                                            if (player.animation != 3 && player.animation != 17)
                                                player.SetPlayerAnim(3);

                                            player.position.Y -= (float)Math.Cos(playersupertimer * MathHelper.Pi) * 5;
                                        }
                                        else
                                        {
                                            playersupertimer += 1 / 150f;
                                            player.SetPlayerAnim(45);
                                        }

                                        // The player stays invincible throughout. SuperEffect is
                                        // drawn from 0.1 onward, and control returns at 0.95,
                                        // before the end at 1.
                                        player.invincibilityframes = 180;

                                        if (playersupertimer >= 0.1f)
                                            SuperEffect(player.positioncenter(), playersupertimer, old);

                                        if (playersupertimer < 0.95f)
                                            player.control = false;
                                        else
                                            player.control = true;

                                        if (playersupertimer >= 1)
                                            player.SetPlayerAnim(4);
                                    }
                                }

                                if (playersupertimer >= 1)
                                    flashandsuch = true;
                            }

                            // Finishing sets Super form, gives the player at least 180
                            // invincibility frames, and heals a living player by 15, capped at
                            // GetMaxHP().
                            if (flashandsuch)
                            {
                                ScreenFlash(1, 40);
                                BigExplosion(position, 40, 1, 0.4f, Color.Orange);

                                Sound.Play("explode2", 1, -1);
                                Sound.Play("ninja", 1, 0);
                                Sound.Play("ninja", 1, -1);
                                Sound.Play("shing", 1, -1);
                                Sound.Play("shine", 1, -1);

                                transforming = false;
                                transformtimer = 0;

                                form = Forms.Super;

                                player.control = true;

                                if (player.invincibilityframes < 180)
                                    player.invincibilityframes = 180;
                            
                                if (player.hitpoints > 0)
                                {
                                    player.hitpoints += 15;
                                    if (player.hitpoints > player.GetMaxHP())
                                        player.hitpoints = player.GetMaxHP();
                                }

                                // For each sub-kind 0 to 2 of weapon type 22, a pickup is dropped
                                // at the boss unless one already exists: held by the player, due
                                // to drop from an enemy, or lying as a pickup. The dark variant
                                // drops sub-kinds 5 to 7. The % 5 tests map those back, so
                                // sub-kind 6 counts as 1.
                                for(int i = 0; i < 3; i++)
                                {
                                    bool do_it = false;
                                    
                                    for(int j = 0; j < 3; j++)
                                        if(player.weapon[j] == 22 && player.weaponmod[j] % 5 == i)
                                            do_it = true;
                                    
                                    foreach(Enemy e in enemies)
                                        if(e.willdropweapon)
                                            if(e.weapondrop == 22 && (e.weapondropsub % 5 == i))
                                                do_it = true;
                                    
                                    foreach(Items.Pickup p in Items.itempickups)
                                        if(p is Items.WeaponPickup)
                                            if((p as Items.WeaponPickup).type == 22 && (p as Items.WeaponPickup).type2 % 5 == i)
                                                do_it = true;
                                    
                                    if (!do_it)
                                    {
                                        new Items.WeaponPickup(position, 22, maxammo, false, i + (version > 0 ? 5 : 0));
                                        
                                    }
                                }
                            }
                        }

                        // SuperEffect is drawn at the boss until transformtimer reaches 1.
                        if (transformtimer < 1)
                            SuperEffect(position, transformtimer, lasttimer);
                    }

                    frame++;

                    return;
                }

                // Spawn intro, with the boss invincible. After frame 40, spawntimer rises by 2 per
                // frame until 118, then by 1. Starting from 0 it takes the values 2, 4, …, 118,
                // then 119, 120, and so on. The exact tests for 20, 120, 166 and 240 each fire
                // once.
                if (spawntimer < 240)
                {
                    invincible = true;

                    if (frame > 40)
                    {
                        spawntimer++;

                        if (spawntimer < 119)
                            spawntimer++;
                    }

                    if (spawntimer == 20)
                    {
                        Sound.Play("shing", 0.7f, 0);
                        Sound.Play("shing", 0.7f, 1);
                        Sound.Play("shine", 0.7f, 0);
                        Sound.Play("shine", 0.7f, 1);
                    }

                    if (spawntimer == 120)
                    {
                        if (version <= 0)
                            BigExplosion(position, 120, 0, 0.8f, Color.White);
                        else
                            BigExplosion(position, 120, 0, 0.8f, Color.Red);

                        Sound.Play("shine", 1, 0.5f);
                        Sound.Play("shine", 1, -0.5f);

                        for (int i = 0; i < 70; i++)
                        {
                            if (version <= 0)
                                new Particle(position, Vector2.Zero, 2, rand.Next(10, 20), rand.Next(20, 30), Color.White, Color.White,
                                    RandUnit() * 1, 120, new Vector2(1, 0.02f), new Vector2(1, 0.05f), RandAngle(), 3);
                            else
                                new Particle(position, Vector2.Zero, 10, rand.Next(10, 20), rand.Next(20, 30), Color.Red, Color.Black,
                                    RandUnit() * 1, 120, new Vector2(1, 0.1f), new Vector2(1, 0.05f), RandAngle(), 5);
                        }

                        // The health bar is created at 120 unless inDatabase is set, with the name
                        // depending on the variant.
                        if (!inDatabase)
                        {
                            if (version == 0)
                                CreateHealthBar("Exchikkalibur");
                            else
                                CreateHealthBar("Dark Exchikkalibur");
                        }
                    }

                    if (spawntimer == 166)
                        Sound.Play("demonslash", 0.5f, 1);

                    if (spawntimer == 240)
                    {
                        ScreenFlash(1, 120);
                        Sound.Play("ninja", 1, 0);

                        for (int i = 0; i < 30; i++)
                        {
                            if (version <= 0)
                                new Particle(position, Vector2.Zero, 2, rand.Next(10, 20), rand.Next(10, 20), Color.White, Color.TransparentWhite,
                                    RandUnit() * 4, rand.Next(brickheight, 120), new Vector2(1, 0.1f), new Vector2(1, 0), RandAngle(), 3);
                            else
                                new Particle(position, Vector2.Zero, 10, rand.Next(20, 40), rand.Next(10, 20), Color.Red, Color.TransparentBlack,
                                    RandUnit() * 4, rand.Next(brickheight, 120), new Vector2(1, 0.1f), new Vector2(1, 0.1f), RandAngle(), 5);
                        }
                    }

                    // During the intro, timesincespawn is held at zero and base.Update is skipped.
                    // The boss is clamped to stay at least 50 units inside the visible area
                    // horizontally; vertically only when loopvertically is off.
                    attackdelay--;
                    timesincespawn = 0;
                    frame++;

                    position.X = MathHelper.Clamp(position.X, 50 + camera, playwidth - 50 + camera);

                    if (!loopvertically)
                        position.Y = MathHelper.Clamp(position.Y, 50, playheight - 50);

                    return;
                }

                // Dead weapons are removed walking backwards, so RemoveAt does not skip the next
                // entry.
                for (int i = weapons.Count() - 1; i >= 0; i--)
                {
                    if (weapons[i].dead)
                        weapons.RemoveAt(i);
                }

                // An attack round starts when the countdown hits exactly 0. The decrement earlier
                // in the frame then takes it to -1 next frame, which reloads it below.
                if (timebeforeattack == 0 && chargepercent <= 0 && dashpercent <= 0)
                {
                    attacking = true;
                    attackdelay = 0;
                    attacknum = 0;
                }

                if (timebeforeattack < 0)
                {
                    // 400 frames between rounds. The dark variant uses 250, except in Shield1
                    // form.
                    timebeforeattack = 400;

                    if (version > 0 && form != Forms.Shield1)
                        timebeforeattack = 250;
                }

                // Super form calls Attack on one weapon each frame, moving to the next one every
                // time2 frames. With time2 100 and three weapons, frame 250 picks index (250/100)
                // % 3 = 2.
                if (form == Forms.Super && weapons.Count() > 0)
                {
                    int time2 = 100;
                    if (version > 0)
                        time2 = brickheight;

                    int curr = (frame / time2) % weapons.Count();

                    weapons[curr].Attack();
                }

                // Attack round: every 40 frames the next weapon attacks. In Super form attacknum
                // jumps to the weapon count, so no weapon attacks here and the round ends at once.
                // With no weapons, 0 ≥ -1 also ends it at once.
                if (attacking)
                {
                    if (attackdelay <= 0)
                    {
                        if (form == Forms.Super)
                            attacknum = weapons.Count();

                        if (attacknum < weapons.Count())
                            weapons[attacknum].Attack();

                        if (attacknum >= weapons.Count() - 1)
                        {
                            // If shield 0 has begun breaking, the round ends and the next one is
                            // only 5 frames away. Otherwise the boss starts a charge with
                            // attackcounter 4.
                            if (shieldbreaking.Count() > 0 && shieldbreaking[0] > 0)
                            {
                                attacking = false;
                                timebeforeattack = 5;
                            }
                            else
                            {
                                chargepercent = 1;
                                attackcounter = 2 * 2;

                                // The charge heads toward the nearest player. The normal variant
                                // flattens the vertical part by 3 before normalizing. A zero
                                // vector normalizes to NaN, which falls back to (1,0). The dark
                                // variant makes the vector 3 long.
                                speedraw = GetNearestPlayer(position) - position;

                                if (version == 0)
                                    speedraw.Y /= 3f;

                                speedraw.Normalize();

                                if (float.IsNaN(speedraw.X))
                                    speedraw = new Vector2(1, 0);

                                if (version > 0)
                                    speedraw *= 3;

                                Sound.Play("charge", 1, 0.7f, true, position);

                                attacking = false;
                            }
                        }

                        attacknum++;
                        attackdelay = 40;
                    }

                    attackdelay--;
                }

                // Weapon cap: 1 in Shield1, 2 in Shield, 3 in Super or when inDatabase. The dark
                // variant adds 2 and the result is capped at 4, so dark Shield1 allows 3 and dark
                // Shield allows 4.
                int maxspawned = 1;
                if (form == Forms.Shield)
                    maxspawned = 2;
                if (form == Forms.Super || inDatabase)
                    maxspawned = 3;

                if (version > 0)
                    maxspawned += 2; // and another 2 on top of that

                if (maxspawned > 4)
                    maxspawned = 4;

                // A new weapon is spawned after 300 frames, or after 80 when none are left.
                int timer = 300;

                if (weapons.Count() == 0)
                    timer = 80;

                if (timesincespawn > timer && weapons.Count() < maxspawned)
                {
                    // Outside Super form, spawning waits until the boss is not attacking,
                    // charging, dashing or stunned. Super form spawns regardless.
                    if ((!attacking && chargepercent <= 0 && dashpercent <= 0 && stunpercent <= 0) || form == Forms.Super)
                    {
                        Spawn(form == Forms.Super);
                                
                        timesincespawn = 0;
                    }
                }

                // While at the cap the timer stays at zero, so the full wait starts again after a
                // weapon is lost.
                if (weapons.Count() >= maxspawned)
                    timesincespawn = 0;

                // Dash trail particles appear every other frame in the normal variant and every
                // frame in the dark one, and are skipped while HixantSucking() is true.
                if (sparktimer % 2 == 0 || version > 0)
                {
                    if (!HixantSucking() && dashpercent > 0)
                    {
                        if (version == 0)
                        {
                            float max = 4;

                            Vector2 con = new Vector2((float)rand.NextDouble(), 1);

                            new Particle(position, -speed, 0, (1 + (float)rand.NextDouble()) * dashpercent * max, 0, Color.White, Color.Black, 0, rand.Next(10, 20),
                                    con, con, RandAngle(), 3);
                        }
                        else
                        {
                            float angle = AngleTo(Vector2.Zero, speedraw);

                            new Particle(position, Vector2.Zero, 12, 3, 3, Color.Red, Color.Black, 0, 40,
                                    new Vector2(1, 1), new Vector2(1, 0), angle, 5);
                        }
                    }
                }

                sparktimer++;

                // Movement states in priority order: stun, then charge, then dash, then travel.
                // Stun lasts 60 frames. At its end the boss reverses direction and its hitbox
                // shrinks to half, growing back once it is clear of terrain.
                if (stunpercent > 0)
                {
                    stunpercent -= 1 / 60f;

                    if (stunpercent <= 0)
                    {
                        speedraw = -speedraw;

                        traveldirection += (float)Math.PI;

                        hitboxsize = 0.5f;
                    }
                }
                else if (chargepercent > 0)
                {
                    if (sparktimer % 3 == 0)
                    {
                        if (version == 0)
                        {
                            Vector2 con = new Vector2((float)rand.NextDouble(), 1);

                            new Particle(position, Vector2.Zero, 3, 5 + (float)rand.NextDouble() * 5 - chargepercent * 5, 0,
                                HSV(sparktimer / 20f, 0.5f, 1f, 0.5f), Color.Black, 0, 20, con, con, RandAngle(), 3);
                        }
                        else
                        {
                            float angle = RandAngle();
                            new Particle(position, Vector2.Zero, 12, 0, 5, Color.Red, Color.Black, 0, 20,
                                    new Vector2(1, 1), new Vector2(1, 0), angle, 5);
                        }
                    }

                    // The charge lasts 60 frames; when it ends, a full-strength dash begins.
                    chargepercent -= 1 / 60f;

                    if (chargepercent <= 0)
                    {
                        dashpercent = 1;

                        ShakeScreen(10, 5);

                        Sound.Play("laser4", 1, -1, true, position);
                        Sound.Play("flame", 1, 0.5f);
                    }
                }
                else if (dashpercent > 0)
                {
                    // The dash decays to nothing over 180 frames in the dark variant and 120
                    // otherwise.
                    if (version > 0)
                        dashpercent -= 1 / 180f;
                    else
                        dashpercent -= 1 / 120f;
                }
                else
                {
                    // Travel: when traveltime runs out, it is reset to 1 and a new heading is
                    // chosen, toward the nearest player ±50°, or random if the player is dead.
                    // Adding 0.3 to Y biases the path in that direction.
                    if (traveltime <= 0)
                    {
                        traveltime = 1;

                        if (player.alive)
                            traveldirection = AngleTo(position, GetNearestPlayer(position)) + MathHelper.ToRadians(rand.Next(-50, 50));
                        else
                            traveldirection = MathHelper.ToRadians(rand.Next(0, 360));

                        speedraw = AngleToVector(traveldirection) + new Vector2(0, 0.3f);
                    }
                    else
                    {
                        // Travel decays over 60 frames in Super form and 90 otherwise. The dark
                        // variant outside Super adds 1/120, for 7/360 per frame, about 51 frames.
                        if (form == Forms.Super)
                            traveltime -= 1 / 60f;
                        else
                            traveltime -= 1 / 90f;

                        if (version > 0 && form != Forms.Super)
                            traveltime -= 1 / 120f;
                    }
                }

                // Super form multiplies speed by 2 in the normal variant, dashes included. The
                // dark variant uses 4, but only when not dashing.
                float speedmult = 1;
                if (form == Forms.Super)
                {
                    if (version == 0 || dashpercent <= 0)
                    {
                        if (version > 0)
                            speedmult *= 4;
                        else
                            speedmult *= 2;
                    }
                }

                // Charging backs away at up to twice speedraw, shrinking as the charge runs out.
                // Dashing moves at 13 × dashpercent × multiplier; a dark dash at full strength
                // with speedraw length 3 gives 39. Travel speed fades with traveltime. Only a stun
                // reaches the zero case.
                if (chargepercent > 0)
                    speed = speedraw * -2 * chargepercent;
                else if (dashpercent > 0)
                    speed = speedraw * dashpercent * 13 * speedmult;
                else if (stunpercent <= 0 && chargepercent <= 0)
                    speed = speedraw * traveltime * 2 * speedmult;
                else
                    speed = Vector2.Zero;

                if (underwater)
                    speed *= 0.6f;

                // In Shield1 form, knockback adds to movement at 30% strength.
                if (form == Forms.Shield1)
                    speed += knockback * 0.3f;

                // Movement is applied only after speed is final; the terrain checks below then
                // correct the resulting position.
                base.Update();

                // For each hitbox point, scaled by hitboxsize, that touches terrain, the boss is
                // moved to FindSpawnPoint. If no spot is found, terrain around it is destroyed. A
                // touch while charging changes nothing more.
                bool broke = false;
                for (int i = 0; i < hitbox.Count(); i++)
                {
                    if (TerrainCheckCamera(position + hitbox[i] * hitboxsize) && !HixantSucking())
                    {
                        broke = true;

                        Vector2 oldpos = position;

                        position = FindSpawnPoint(position);

                        if (couldnotspawn) // couldnt spawn, break terrain
                            Main.DestroyTerrainCircle(position, collisionradius[0] + 10, 3, 2);

                        if (!(chargepercent > 0))
                        {
                            // A dash hitting terrain destroys a large circle, shakes the screen
                            // and stuns the boss, facing from its new position back toward where
                            // it was. The dash is zeroed here, so further touching points in the
                            // same frame take the bounce path.
                            if (dashpercent > 0) // slam attack
                            {
                                Main.DestroyTerrainCircle(position, 120, 15, 6);

                                ShakeScreen(70, 15);

                                dashpercent = 0;
                                stunpercent = 1;
                                Sound.Play("crash", 1, 0, true, position);

                                traveldirection = AngleTo(position, oldpos);

                                speedraw = new Vector2((float)Math.Cos(traveldirection), (float)Math.Sin(traveldirection));

                                // The dark variant outside Super form also fires three homing
                                // shots: one at the nearest player and two 2 radians to either
                                // side, each with damageoverride 10. The sounds are staggered at
                                // 0, 5 and 10.
                                if (version > 0 && form != Forms.Super)
                                {
                                    float other = AngleTo(position, GetNearestPlayer(position));

                                    (new ExchikkeHomingShot(2, position, AngleToVector(other), this, true)).damageoverride = 10;
                                    (new ExchikkeHomingShot(2, position, AngleToVector(other - 2), this, true)).damageoverride = 10;
                                    (new ExchikkeHomingShot(2, position, AngleToVector(other + 2), this, true)).damageoverride = 10;

                                    for (int i2 = 0; i2 < 3; i2++)
                                    {
                                        Sound.PlayDelayed("pulse", 0.5f, 0, true, position, false, true, i2 * 5);
                                        Sound.PlayDelayed("demonblast", 1, 1, true, position, false, true, i2 * 5);
                                    }
                                }
                            }
                            else // bounce
                            {
                                // Outside a dash, terrain contact bounces the boss along the
                                // direction from its old position to its corrected one.
                                traveldirection = AngleTo(oldpos, position);

                                speedraw = new Vector2((float)Math.Cos(traveldirection), (float)Math.Sin(traveldirection));
                            }
                        }
                    }
                }

                if (!broke)
                {
                    // After a frame with no terrain contact, the hitbox grows back by 1/60; from
                    // the 0.5 a stun leaves, that takes 30 frames.
                    hitboxsize += 1 / 60f;

                    if (hitboxsize > 1)
                        hitboxsize = 1;
                }

                // Counts hittimer down by 1 without going below 0. At 0, the clamp of -1 into [0,
                // 0] keeps it at 0.
                hittimer = MathHelper.Clamp(hittimer - 1, 0, hittimer);
                hitpercent += hitpercentadd;

                if (hit)
                {
                    hit = false;
                    // Damage taken wears down attackcounter by damage/30, twice as fast in the
                    // dark variant: a 60-damage hit removes 2, or 4. attackcounter is set to 4
                    // when a charge starts.
                    attackcounter -= hitdamage / 30f;

                    if (version > 0)
                        attackcounter -= hitdamage / 30f;
                }

                // A hostile boss checks contact against the player. A friendly one checks against
                // enemies instead; on contact it is pushed back twice the reversed knockback of
                // the enemy it touched, loses 5 hitpoints, and dies at 0.
                if (!isFriendly)
                    CollisionRadiusPlayer(position, 32, 10, true, this);
                else if (CollisionRadiusEnemy(position, 16, 10, -1, new int[] { 13 }, false, 1, Vector2.Zero) != 0)
                {
                    hit = true;

                    knockback = -collidedid.knockback;

                    position += knockback * 2;

                    hitpoints -= 5;
                    if (hitpoints <= 0)
                        Death();
                }

                // The sprite leans toward the movement direction: target = speedraw × 5, clamped
                // to ±3 per axis, so speedraw (1,0) gives (3,0). A zero speedraw keeps the last
                // lean. The lean then eases a fifteenth of the way each frame.
                if (speedraw.X != 0 || speedraw.Y != 0)
                {
                    graphictarget.X = MathHelper.Clamp(speedraw.X * 5, -3, 3);
                    graphictarget.Y = MathHelper.Clamp(speedraw.Y * 5, -3, 3);
                }

                graphic += (graphictarget - graphic) / 15;

                // Aura particles drift at half the boss's speed, against it during a dash. Deleted
                // ones are dropped walking backwards so RemoveAt does not skip entries.
                for (int i = auraparticles.Count() - 1; i >= 0; i--)
                {
                    Vector2 flyspeed = speed;
                    if (dashpercent > 0)
                        flyspeed = -flyspeed;

                    auraparticles[i].position += flyspeed / 2;

                    if (auraparticles[i].delete)
                        auraparticles.RemoveAt(i);
                }
            }
        }
    }
}
