/*
 * Advances one player by a single frame: it ticks timers, records the afterimage trail, applies
 * lava, acid and water effects and the air meter, counts down powerups and runs the shields,
 * spawns the weapon aura, handles weapon switching, steps the animation frame with its
 * end-of-animation changes, and keeps a short history of held directions. While an enemy is being
 * controlled, the player's position stays locked to that enemy and the method returns false early,
 * so everything after that branch is skipped for the frame. Boki and Savant share this code; type
 * tests pick bokianimation or savantanimation as the frame table. Most rates are per-frame
 * constants, so they assume one call per game frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;


namespace kitty
{
    public partial class Main : Game
    {
        public partial class Player
        {
            /// <summary>
            /// The columns of savantanimation: start, length, next and speed.
            /// </summary>
            enum SAC { start, length, next, speed }

            /// <summary>
            /// Returns false only from the enemy-control branch, after the player has been pinned
            /// to the enemy; every other path runs to the end and returns true after the astral,
            /// cape and ring updates.
            /// </summary>
            public virtual bool Update()
            {
                // A positive ridingtime forces onground true before any later check in this frame
                // reads it, such as the trail fade, the crouch-free movement tests and the
                // lastplatform release.
                if (ridingtime > 0)
                {
                    onground = true;
                }

                // The OneHP cheat clamps hitpoints down to 1 every frame for both the player and
                // any controlled enemy. Values that are already 1 or lower are left unchanged.
                if (Cheats.Active(Cheat.OneHP))
                {
                    if (hitpoints > 1)
                    {
                        hitpoints = 1;
                    }

                    if (enemycontrolling != null && enemycontrolling.hitpoints > 1)
                    {
                        enemycontrolling.hitpoints = 1;
                    }
                }

                if (noswitchtime > 0)
                {
                    noswitchtime--;
                }

                // Reset at the start of each frame, so it stays false unless something sets it
                // again later in the frame.
                overlappingspikes = false;

                // The trail is a ring buffer. Each frame the current slot stores the rounded
                // screen-space X (world X minus camera), Y, pose, angle, facing and page; the
                // index then advances and wraps.
                trailpositions[trailpositionindex].X = (int)Math.Round(position.X) - camera;
                trailpositions[trailpositionindex].Y = (int)Math.Round(position.Y);
                trailposes[trailpositionindex] = graphic;
                trailangles[trailpositionindex] = angledraw;
                // Savant stores graphicdirection, not direction, because the drawn facing can lag
                // behind direction; the turn reversal further down updates graphicdirection
                // separately.
                if (this is Savant)
                {
                    traildirections[trailpositionindex] = (this as Savant).graphicdirection;
                }
                else
                {
                    traildirections[trailpositionindex] = direction;
                }
                trailpages[trailpositionindex] = page;
                bool shouldfadein;
                if (this is Savant)
                {
                    // During a dodge roll past 0.05 the trail is cut at once: alpha drops to 0
                    // here, and the fade-out step below keeps it clamped at 0. A Savant with both
                    // speeds under 0.1 only fades out gradually.
                    if (dodgerolltime > 0.05f)
                    {
                        shouldfadein = false;
                        trailalpha = 0;
                    }
                    else if (Math.Abs(xspeed) < 0.1f && Math.Abs(yspeed) < 0.1f)
                    {
                        shouldfadein = false;
                    }
                    else
                    {
                        shouldfadein = true;
                    }
                }
                else
                {
                    if (animation == 45 || (animation > 79 && animation < 89) || (Training.active && Training.transitionpercent == 0)) //45 cast pose, 80-88 cutscene poses
                    {
                        shouldfadein = false;
                    }
                    else if (xspeed != 0 && !touchingwall && running || (!onground || (weapon[currentweapon] >= (int)Items.Weapons.Druid && weapon[currentweapon] <= (int)Items.Weapons.Pyryn)))
                    {
                        // && binds tighter than ||, so this branch covers running with nonzero
                        // xspeed and no wall contact, or being airborne, or holding a weapon whose
                        // id lies between Druid and Pyryn inclusive, whatever the speed.
                        shouldfadein = true;
                    }
                    else
                    {
                        shouldfadein = false;
                    }
                }
                // Alpha moves in steps of 0.25, so a full fade in or out takes four frames (0,
                // 0.25, 0.5, 0.75, 1). The clamp keeps it within 0..1.
                if (shouldfadein)
                {
                    trailalpha += 0.25f;
                }
                else
                {
                    trailalpha -= 0.25f;
                }
                trailalpha = MathHelper.Clamp(trailalpha, 0, 1);

                // Each slot keeps the alpha from the frame it was written, so older trail entries
                // fade on their own schedule.
                trailactive[trailpositionindex] = trailalpha;

                // Wraps by subtraction. With 10 slots, index 9 becomes 10 and then 0, so the
                // oldest entry is the next one overwritten.
                trailpositionindex++;
                if (trailpositionindex >= trailpositions.Length)
                {
                    trailpositionindex -= trailpositions.Length;
                }

                // Cleared every frame. It is set again below only when a shield radius passes 2 or
                // a Boki kick is in its wind-up window.
                projectileimmune = false;

                if (reflecttime > 0)
                {
                    reflecttime--;
                }

                // The three weapon slots are the same three that the switching code cycles with
                // modulo 3. An empty slot (-1) always has its ammo forced to 0.
                for (int z = 0; z < 3; z++)
                {
                    if (weapon[z] == -1)
                    {
                        ammo[z] = 0;
                    }
                }

                // flamesize eases 10% of the remaining distance per frame. Its target is 1 while
                // the main player holds Kamaitachi, is alive and controls no enemy; otherwise the
                // target is -0.1, which is below zero, so the value actually goes negative. From 1
                // it takes about 23 frames (1.1 × 0.9^n < 0.1) to pass zero and tear the flame
                // down.
                if (player.weapon[player.currentweapon] == (int)Items.Weapons.Kamaitachi && player.alive && player.enemycontrolling == null)
                {
                    flamesize += (1 - flamesize) / 10;
                }
                else
                {
                    flamesize += (-0.1f - flamesize) / 10;
                }
                // The two flame particles are created lazily and always together, so testing
                // flamefg alone is enough. The flame is shifted sideways by xspeed × direction ×
                // 2, clamped to ±10. totalframes is reduced modulo 65536 so it fits the int
                // parameter.
                if (flamesize > 0 && !Cheats.Active(Cheat.Ninja))
                {
                    if (flamefg == null)
                    {
                        flamebg = new Particle3D(whitepixel, PrimitiveType.TriangleList, SpriteBlendMode.Additive, 36, Color.Black, true);
                        flamefg = new Particle3D(whitepixel, PrimitiveType.TriangleList, SpriteBlendMode.Additive, 36, Color.Black, true);
                    }
                    Orzinav.AnimateFlame(ref flamebg, ref flamefg, true, positioncenter() + new Vector2(MathHelper.Clamp(xspeed * direction * 2, -10, 10), 0), 0.5f, true, 1 - flamesize, 1.3f, (int)(totalframes % 65536), 0);
                }
                else
                {
                    // Both particles are marked for deletion and the references are dropped, so
                    // the next activation builds a fresh pair.
                    if (flamefg != null)
                    {
                        flamefg.delete = true;
                        flamebg.delete = true;
                        flamefg = null;
                        flamebg = null;
                    }
                }

                // Remembers the most recent controlled enemy; the value persists after
                // enemycontrolling goes back to null.
                if (enemycontrolling != null)
                {
                    lastenemycontrolling = enemycontrolling;
                }

                // Lava heat decays by 2/140 per frame, so the cap of 2 falls to 0 in 140 frames.
                // Only the part above 1 produces particles: at 1.5 the particle scale is 0.5.
                lavapercent -= 2.0f / 140;
                if (lavapercent < 0)
                {
                    lavapercent = 0;
                }
                if (lavapercent > 1)
                {
                    for (int z = 0; z < 2; z++)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                        // Particles spawn at a random angle around the centre, scaled by RandUnit
                        // and stretched to 30 horizontally and 50 vertically, then rise with a
                        // random upward speed.
                        p.position = positioncenter() + AngleToVector(RandAngle()) * RandUnit() * new Vector2(30, 50);
                        p.speed = new Vector2(0, -3 + RandUnit() * 3);
                        p.scale = new Vector2(lavapercent - 1);
                        p.deletetime = rand.Next(20, 40);
                        // The X scale shrinks by scale/deletetime each frame, so it reaches zero
                        // just as the particle expires; for example, scale 0.5 over 25 frames
                        // loses 0.02 per frame.
                        p.scaleadd = new Vector2(-p.scale.X / p.deletetime, RandUnit() / 60);
                        // rand.Next(0, 3) returns 0, 1 or 2, so two particles in three move to
                        // layer 0.
                        if (rand.Next(0, 3) != 0)
                        {
                            p.layer = 0;
                        }
                    }
                }

                // Counts up to 5 and then stops. On the frame it first equals 5, the combo name
                // and combined ammo are recomputed once, so resetting the counter below 5
                // elsewhere schedules one recompute five frames later.
                if (timesincemanashift < 5)
                {
                    timesincemanashift++;
                    if (timesincemanashift == 5)
                    {
                        comboweaponname = GetComboName(weapon, this is Savant);
                        RecalculateCombinedShotAmmo();
                    }
                }

                // Acid decays faster than lava: 2/60 per frame, so from 2 to 0 in 60 frames. Apart
                // from the green colour, the particle code matches the lava case.
                acidpercent -= 2.0f / 60;
                if (acidpercent < 0)
                {
                    acidpercent = 0;
                }
                if (acidpercent > 1)
                {
                    for (int z = 0; z < 2; z++)
                    {
                        ParticleSp p = new ParticleSp(ParticleSpType.Fire);
                        p.SetFireColor(ParticleSp.FireColor.Green);
                        p.position = positioncenter() + AngleToVector(RandAngle()) * RandUnit() * new Vector2(30, 50);
                        p.speed = new Vector2(0, -3 + RandUnit() * 3);
                        p.scale = new Vector2(acidpercent - 1);
                        p.deletetime = rand.Next(20, 40);
                        p.scaleadd = new Vector2(-p.scale.X / p.deletetime, RandUnit() / 60);
                        if (rand.Next(0, 3) != 0)
                        {
                            p.layer = 0;
                        }
                    }
                }

                // Counts down to 0; the lastplatform release further down waits for this to reach
                // 0.
                if (onPlatformTime > 0)
                {
                    onPlatformTime--;
                }

                // Drops by 0.02 per frame (50 frames from 1 to 0). While the combo timer is above
                // 10, no evil or holy weapons are held and no cutscene runs, it is pinned at 1.
                // Any nonzero value stops air loss below.
                superpowerpercent -= 0.02f;
                if (superpowerpercent < 0)
                {
                    superpowerpercent = 0;
                }
                if (Scoring.combotimer > 10 && GetNumEvilWeapons() == 0 && GetNumHolyWeapons() == 0 && !Cutscene.inCutscene)
                {
                    superpowerpercent = 1;
                }

                // A pending animation override is applied only once control is false, then reset
                // to -1 so it fires a single time.
                if (!control && controlanimoverride >= 0)
                {
                    SetPlayerAnim(controlanimoverride);
                    controlanimoverride = -1;
                }

                if (enemycontrolling != null)
                {
                    // While controlling a wounded, living enemy with either cheat active, health
                    // pickups touching the player's damage hitbox heal the enemy instead. PickUp
                    // heals the player, the gain is moved to the enemy and capped at its max, and
                    // the player's hp is restored. For example, player 3 to 5 gives the enemy +2
                    // and the player returns to 3.
                    if (!enemycontrolling.dead && enemycontrolling.hitpoints < enemycontrolling.hitpointmax && (Cheats.Active(Cheat.Yinimro) || Cheats.Active(Cheat.Yolomo)))
                    {
                        for (int z = 0; z < Items.itempickups.Count(); z++)
                        {
                            // The pickup's test point is raised by groundoffset × size / 4, and
                            // its radius is size × 20.
                            if (Items.itempickups[z] is Items.HealthPickup && CollisionAABB(GetDamageHitbox(), Items.itempickups[z].position + new Vector2(0, -Items.Pickup.groundoffset * Items.itempickups[z].size / 4), Items.itempickups[z].size * 20) && !Items.itempickups[z].delete)
                            {
                                int oldhp = hitpoints;
                                Items.itempickups[z].PickUp(0, true, true);
                                enemycontrolling.hitpoints += hitpoints - oldhp;
                                if (enemycontrolling.hitpoints > enemycontrolling.hitpointmax)
                                {
                                    enemycontrolling.hitpoints = enemycontrolling.hitpointmax;
                                }
                                hitpoints = oldhp;
                            }
                        }
                    }
                    // While possessing, the player's own stance, shields and reflect are zeroed,
                    // and the body follows the enemy's position with no momentum.
                    lookingdowntime = 0;
                    lookinguptime = 0;
                    shield1 = 0;
                    shield2 = 0;
                    reflecttime = 0;
                    position = enemycontrolling.position;
                    xmomentum = 0;
                    // Invincibility keeps counting down during control; when it expires,
                    // noinvinceffect is set.
                    if (invincibilityframes > 0)
                    {
                        invincibilityframes--;
                        if (invincibilityframes == 0)
                        {
                            noinvinceffect = true;
                        }
                    }
                    // Air refills at 0.2/60 per frame, so a full refill from empty takes 300
                    // frames.
                    airpercent += 0.2f / 60;
                    if (airpercent > 1)
                    {
                        airpercent = 1;
                    }
                    // The cape is snapped to the centre and given random speeds of up to 9 every
                    // frame, which keeps it scattered around the possessed enemy.
                    if (cape != null)
                    {
                        cape.position = positioncenter();
                        cape.ResetPosition();
                        for (int z = 0; z < cape.speeds.Length; z++)
                        {
                            cape.speeds[z] = AngleToVector(RandAngle()) * RandUnit() * 9;
                        }
                    }
                    // Once the enemy is no longer in the enemies list, control ends and animation
                    // 4 is set, but this frame still returns false.
                    if (!enemies.Contains(enemycontrolling))
                    {
                        enemycontrolling = null;
                        SetPlayerAnim(4);
                    }
                    return false;
                }

                // amount is the depth of the centre below waterlevel in units of 100 pixels
                // (negated for flipped water), plus 0.1. Any value above -1 (within 110 px above
                // the surface) raises the heat to (amount + 1) × 0.8. For example, 50 px above
                // gives -0.4 and a heat of 0.48. lavacolor 1 selects acid instead of lava.
                if (waterIsLava)
                {
                    float amount = (positioncenter().Y - waterlevel) / 100;
                    if (IsWaterFlippedVertically())
                    {
                        amount = -amount;
                    }
                    amount += 0.1f;
                    if (amount > -1)
                    {
                        if (bg.lavacolor == 1)
                        {
                            acidpercent = Math.Max((amount + 1) * 0.8f, acidpercent);
                        }
                        else
                        {
                            lavapercent = Math.Max((amount + 1) * 0.8f, lavapercent);
                        }
                    }
                    // Caps both heats at 2, the value the decay rates above are timed from.
                    if (lavapercent > 2)
                    {
                        lavapercent = 2;
                    }
                    if (acidpercent > 2)
                    {
                        acidpercent = 2;
                    }
                    // Either of these powerups wipes both heats and skips the contact damage
                    // entirely.
                    if (Powerup(2) || Powerup(3))
                    {
                        lavapercent = 0;
                        acidpercent = 0;
                    }
                    else if (amount > 0)
                    {
                        // Submerged past the offset: amount is capped at 1, the heat is raised to
                        // at least 1.5 to 2 so particles show, and damage of 0.1 + 0.1 × amount is
                        // dealt each frame unless Powerup(8) is active.
                        if (amount > 1)
                        {
                            amount = 1;
                        }
                        if (bg.lavacolor == 1)
                        {
                            acidpercent = Math.Max(acidpercent, 1.5f + amount * 0.5f);
                        }
                        else
                        {
                            lavapercent = Math.Max(lavapercent, 1.5f + amount * 0.5f);
                        }
                        if (!Powerup(8))
                        {
                            int oldhp = hitpoints;
                            bool result = DamagePlayer(positioncenter(), 0.1f + 0.1f * amount, 0);
                            // oldhp is captured before the hit, so a hit landed while at exactly 1
                            // hp kills outright, unless Powerup(4) or the Invincible cheat is
                            // active.
                            if (result && oldhp == 1 && !player.Powerup(4) && !Cheats.Active(Cheat.Invincible))
                            {
                                KillPlayer(positioncenter(), null);
                            }
                        }
                    }
                    // Counts as underwater once amount exceeds 0.5, which means the centre is more
                    // than 40 px past the surface after the 0.1 offset.
                    underwater = amount > 0.5f;
                }
                else
                {
                    // Normal water tests a point 20 px above position. The splash fires only on
                    // the frame the state changes; the last argument separates leaving (true) from
                    // entering (false).
                    if (IsUnderWater(position + new Vector2(0, -20)))
                    {
                        if (!underwater)
                        {
                            WaterSplash(position.X, 1, false);
                            underwater = true;
                        }
                    }
                    else
                    {
                        if (underwater)
                        {
                            WaterSplash(position.X, 1, true);
                            underwater = false;
                        }
                    }
                }
                // After each check the next one is rescheduled 5 to 89 frames ahead (the upper
                // bound is exclusive), and 1 to 3 bubbles are released from the mouth when it is
                // under water. Lava water never makes bubbles.
                bubbletimer--;
                if (bubbletimer <= 0 && !waterIsLava)
                {
                    bubbletimer = rand.Next(5, 90);
                    Vector2 mouthposition;
                    if (crouched == 1)
                    {
                        // The mouth sits lower and further forward when crouched; direction
                        // mirrors the X offset.
                        mouthposition = positioncenter() + new Vector2(12 * direction, 5);
                    }
                    else
                    {
                        mouthposition = positioncenter() + new Vector2(10 * direction, -9);
                    }
                    if (IsUnderWater(mouthposition))
                    {
                        int amount = rand.Next(1, 4);
                        for (int a = 0; a < amount; a++)
                        {
                                new ParticleBubble(mouthposition, 1, new Color(255, 255, 255, 200), brickheight);
                        }
                    }
                }
                {
                    // The air meter runs in its own scope and recomputes the same mouth point.
                    Vector2 mouthposition;
                    if (crouched == 1)
                    {
                        mouthposition = positioncenter() + new Vector2(12 * direction, 5);
                    }
                    else
                    {
                        mouthposition = positioncenter() + new Vector2(10 * direction, -9);
                    }
                    // Air drains while the mouth is under non-lava water, or while airnorefilltime
                    // is still counting down, even out of water.
                    if ((IsUnderWater(mouthposition) && !waterIsLava) || airnorefilltime > 0)
                    {
                        if (airnorefilltime > 0)
                        {
                            airnorefilltime--;
                        }
                        // Drain is suspended by powerups 2, 3 or 4, by any superpower, or by the
                        // Water cheat. airdisplaytime is set to 120 so the meter stays visible.
                        if (!Powerup(2) && !Powerup(3) && !Powerup(4) && superpowerpercent == 0 && !Cheats.Active(Cheat.Water))
                        {
                            airdisplaytime = 120;
                            // 1/2700 per frame empties a full meter in 2700 frames.
                            airpercent -= 1f / 2700;
                            // At or below a quarter, a ping plays every time air crosses a 1/32
                            // step. Above it, a ping plays on each 1/8 step, louder as air drops
                            // (0.6 - air × 0.4). The first drop from a full meter (airlastping 1)
                            // is silent. For example, 0.751 to 0.749 moves int(air × 8) from 6 to
                            // 5 and pings.
                            if (airpercent <= 0.25f)
                            {
                                if ((int)(airpercent * 32) < (int)(airlastping * 32))
                                {
                                    Sound.Play("ping", 0.7f, 0.3f);
                                    airlastping = airpercent;
                                }
                            }
                            else
                            {
                                if ((int)(airpercent * 8) < (int)(airlastping * 8))
                                {
                                    if (airlastping != 1)
                                    {
                                        Sound.Play("ping", (0.6f - airpercent * 0.4f), 0);
                                    }
                                    airlastping = airpercent;
                                }
                            }
                            // At empty, air is held at 0 and 0.2 damage is dealt each frame,
                            // tagged "drowning:1" only for the duration of that call. A hit landed
                            // while at 1 hp is followed by a 2-point hit.
                            if (airpercent < 0)
                            {
                                airpercent = 0;
                                int oldhp = hitpoints;
                                collisioninfo.Add("drowning:1");
                                bool result = DamagePlayer(positioncenter(), 0.2f);
                                collisioninfo.Clear();
                                if (result && oldhp == 1)
                                {
                                    DamagePlayer(positioncenter(), 2);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (airdisplaytime > 0)
                        {
                            // Refill speed depends on slot 0's weapon: Druid, Pyryn or Mlo refill
                            // in 6 × 60 × 1.11 ≈ 400 frames, and every other weapon refills in 180
                            // frames.
                            if (weapon[0] == (int)Items.Weapons.Druid || weapon[0] == (int)Items.Weapons.Pyryn || weapon[0] == (int)Items.Weapons.Mlo)
                            {
                                airpercent += 1f / (6 * 60 * 1.11f);
                            }
                            else
                            {
                                airpercent += 1f / (3 * 60);
                            }
                            // airdisplaytime only counts down while the meter is full, so the
                            // meter hides 120 frames after topping off. Syncing airlastping keeps
                            // the next drain from pinging for old steps.
                            if (airpercent > 1)
                            {
                                airpercent = 1;
                                airdisplaytime--;
                            }
                            airlastping = airpercent;
                        }
                    }
                }

                // Each active powerup with a positive timer loses one frame.
                for (int z = 0; z < Items.numpowerups; z++)
                {
                    if (Powerup(z) && powerups[z] > 0)
                    {
                        powerups[z]--;
                    }
                }
                // With the Invincible cheat, ShadowMetal is refilled to its full time every frame
                // once the mission start screen is done.
                if (Cheats.Active(Cheat.Invincible) && missionStartScreen != null && missionStartScreen.IsDone())
                {
                    powerups[(int)Items.Powerups.ShadowMetal] = Items.poweruptimes[(int)Items.Powerups.ShadowMetal];
                }
                // Each shield radius eases 10% toward 120 when its powerup is on, and toward 0
                // otherwise, so it grows from 0 to 12 to 22.8 and so on, and shrinks back
                // smoothly.
                if (Powerup(2))
                {
                    shield1 += (120 - shield1) / 10;
                }
                else
                {
                    shield1 += (0 - shield1) / 10;
                }
                if (Powerup(3))
                {
                    shield2 += (120 - shield2) / 10;
                }
                else
                {
                    shield2 += (0 - shield2) / 10;
                }
                // Shield work runs only while a radius exceeds 1. Colours are rerolled on even
                // frames: Powerup(3) gets a red-to-white pair, and the other shield gets a random
                // hue.
                if (shield1 > 1 || shield2 > 1)
                {
                    if (totalframes % 2 == 0)
                    {
                        if (Powerup(3))
                        {
                            shieldcolor = RandomColorHSV(-0.1f, 0.2f, 1, 1, 0, 1, 1);
                            double whiteness = rand.NextDouble();
                            shieldcolor2 = new Color((byte)(255 * whiteness), (byte)0, (byte)(rand.Next(0, 255) * whiteness), (byte)255);
                        }
                        else
                        {
                            shieldcolor = RandomColorHSV(0, 1, 0, 0.5f, 1, 1, 1);
                        }
                    }
                    if (shield2 > 1)
                    {
                        // The second shield draws its effect and, every sixth frame, damages
                        // enemies within its radius. fireColor is switched on only around that
                        // call.
                        Main.GehligrukaiShield.Fire((int)shield2, 50, positioncenter(), (int)(totalframes % 600), false);
                        if (totalframes % 6 == 0)
                        {
                            Particle.fireColor = true;
                            CollisionRadiusEnemy(positioncenter(), (int)shield2, 1, -1, new int[] { -5 }, true, 0.3f);
                            Particle.fireColor = false;
                        }
                    }
                    // Squaring the larger radius lets the checks below compare with DistanceSq
                    // instead of taking square roots. A radius of 120 gives 14400, which deflects
                    // anything within 120 px.
                    int shieldradius2 = (int)(shield1 * shield1);
                    if (shield2 > shield1)
                    {
                        shieldradius2 = (int)(shield2 * shield2);
                    }
                    // Projectile immunity starts only once a radius passes 2, just above the
                    // threshold of 1 that enables the shield code.
                    if (shield1 > 2 || shield2 > 2)
                    {
                        projectileimmune = true;
                    }
                    foreach (EnemyShot enemyshot in enemyshots)
                    {
                        // Shots that are not player-controlled, not piercing and not PyphoraShot
                        // are destroyed inside the radius. The Shield timer loses twice the shot's
                        // reflectdamage only when invincibilityframes is 0, and the 5 frames set
                        // next mean further shots in that window, including later ones this frame,
                        // cost nothing.
                        if (!enemyshot.isPlayerControlled && !enemyshot.piercing && DistanceSq(positioncenter(), enemyshot.position) < shieldradius2 && !(enemyshot is PyphoraShot))
                        {
                            new ParticleGuard(enemyshot.position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.5f, ParticleGuard.PType.Guard);
                            Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f);
                            if (invincibilityframes == 0)
                            {
                                powerups[(int)Items.Powerups.Shield] = Math.Max(powerups[(int)Items.Powerups.Shield] - enemyshot.reflectdamage * 2, 0);
                                invincibilityframes = 5;
                                noinvinceffect = true;
                            }
                            for (int z = 0; z < 3; z++)
                            {
                                new Particle(enemyshot.position, AngleToVector(RandAngle()) * RandUnit() * 5, 2, 3, 0, Color.White, Color.Black, rand.Next(-20, 21), rand.Next(25, 45));
                            }
                            enemyshot.delete = true;
                        }
                    }
                    foreach (Enemy enemy in enemies)
                    {
                        // Bullet-type enemies inside the radius are deleted with the same effects,
                        // but they never drain the Shield timer.
                        if (enemy.isBullet && DistanceSq(positioncenter(), enemy.position) < shieldradius2)
                        {
                            new ParticleGuard(enemy.position + AngleToVector(RandAngle()) * RandUnit() * 5, 0.5f, ParticleGuard.PType.Guard);
                            Sound.Play("clang", 0.5f, RandUnit() * 0.1f + 0.5f);
                            enemy.delete = true;
                            for (int z = 0; z < 3; z++)
                            {
                                new Particle(enemy.position, AngleToVector(RandAngle()) * RandUnit() * 5, 2, 3, 0, Color.White, Color.Black, rand.Next(-20, 21), rand.Next(25, 45));
                            }
                        }
                    }
                }

                // An aura particle is emitted whenever backgroundscroll is a multiple of 4 and a
                // weapon is held. pa holds the random horizontal speed (-1.5..1.5), upward speed
                // (-8..-2.1), size, and two colour channels. Simple graphics halve the alpha, and
                // Ugly makes it 0.
                if (backgroundscroll % 4 == 0 && weapon[currentweapon] >= 0 && !Cheats.Active(Cheat.Ninja))
                {
                    int[] pa = new int[] { rand.Next(-15, 16), rand.Next(-80, -20), rand.Next(8, 20), rand.Next(45, brickheight), rand.Next(45, brickheight) };
                    byte opagu = 255;
                    if (GetGraphicMode() == GraphicMode.Simple)
                    {
                        opagu = 128;
                    }
                    if (GetGraphicMode() == GraphicMode.Ugly)
                    {
                        opagu = 0;
                    }
                    new Particle(position + new Vector2(0, -32), new Vector2(pa[0] / 10f, pa[1] / 10f), 2, (float)(pa[2]) / 2, 0, Color.Black, new Color((byte)pa[3], (byte)pa[4], (byte)0, opagu), rand.Next(-50, 50) / 10f, 30, 1);
                    if (rainbowtimer > 0)
                    {
                        // The rainbow hue advances with backgroundscroll, wrapping every
                        // screenwidth / 8 scroll units.
                        Color bullcolor = HSV((8.0f * backgroundscroll) / screenwidth, 1, 1, opagu / 255.0f);
                        new Particle(position + new Vector2(0, -32), new Vector2(pa[0] / 10f, pa[1] / 10f), 4, (float)pa[2] / 8, 0, bullcolor, bullcolor, 0, 30, 2);
                    }
                    else
                    {
                        Color co;
                        Color co2;
                        // Weapon ids below 10 index auracolors at id + 1, and others index the EX
                        // tables at id - 10. For example, id 3 uses auracolors[4] and id 12 uses
                        // auracolorsEX[2]. The colour is lerped 0 to 9% toward the second colour.
                        if (weapon[currentweapon] < 10)
                        {
                            co = Color.Lerp(auracolors[weapon[currentweapon] + 1], auracolors2[weapon[currentweapon] + 1], (float)(rand.Next(0, 10)) / 100);
                            co2 = auracolors2[weapon[currentweapon] + 1];
                        }
                        else
                        {
                            co = Color.Lerp(auracolorsEX[weapon[currentweapon] - 10], auracolors2EX[weapon[currentweapon] - 10], (float)(rand.Next(0, 10)) / 100);
                            co2 = auracolors2EX[weapon[currentweapon] - 10];
                        }
                        co.A = opagu;
                        co2.A = opagu;
                        new Particle(position + new Vector2(0, -32), new Vector2(pa[0] / 10f, pa[1] / 10f), 4, pa[2] / 8f, 0, co, co2, 0, 30, 2);
                    }
                }

                // Adding 2 modulo 3 steps back one slot: from slot 0, SwitchL goes to 2 and
                // SwitchR goes to 1. Nothing switches while the switch menu state is 1.
                if (CanSwitch() && input.weaponswitchmenu != 1)
                {
                    if (input.SwitchL() == input.push)
                    {
                        SwitchWeapon((currentweapon + 2) % 3);
                    }
                    else if (input.SwitchR() == input.push)
                    {
                        SwitchWeapon((currentweapon + 1) % 3);
                    }
                }

                if (!reverseanim)
                {
                    // pb keeps the frame before it advances, so the kick check below can detect
                    // the exact update where kickframe is crossed.
                    float pb = frame;
                    float anima = animspeed;
                    // Animations run at 80% speed underwater.
                    if (underwater)
                    {
                        anima *= 0.8f;
                    }
                    if (animation >= 0)
                    {
                        if (this is Boki)
                        {
                            // Shot types 1 and 2 advance at a fixed rate of 1, ignoring the table
                            // speed and animspeed. Before frame 4, pc is false, so those frames
                            // also ignore the slowpercent scaling.
                            float div = bokianimation[animation, speed];
                            bool pc = true;
                            if (bokianimation[animation, shot] == 1 || bokianimation[animation, shot] == 2)
                            {
                                div = 1;
                                anima = 1;
                                if (frame < 4)
                                {
                                    pc = false;
                                }
                            }
                            // Kick animations (type 3) crawl at 0.25 while on the kick frame
                            // itself, which holds the strike pose longer.
                            if (bokianimation[animation, shot] == 3 && (int)frame == bokianimation[animation, kickframe])
                            {
                                anima = 0.25f;
                                div = 1;
                            }
                            // Grounded kicks start two frames in, skipping the opening frames.
                            if (bokianimation[animation, shot] == 3 && (int)frame == 0 && onground && animation != 21) //don't skip frame 1 for this kick
                            {
                                frame += 2;
                            }

                            if (animation == 18 || animation == 89 || animation == 19) //run starts
                            {
                                if ((int)frame == 4)
                                {
                                    anima *= 0.5f;
                                }
                            }

                            // Wind and Powerup(1) each speed animations 1 and 47 by 1.3, and
                            // together they stack to 1.69.
                            if (animation == 1 || animation == 47)
                            {
                                if (IsWeather(WeatherEffect.Wind))
                                {
                                    anima *= 1.3f;
                                }
                            }
                            if (animation == 1 || animation == 47)
                            {
                                if (Powerup(1))
                                {
                                    anima *= 1.3f;
                                }
                            }

                            if (pc)
                            {
                                // The Lerp maps slowpercent 0..1 to a speed factor of 0.5..1.
                                // shootFrame advances by the same amount as frame.
                                frame += div * MathHelper.Lerp(0.5f, 1, slowpercent) * anima;
                                shootFrame += div * MathHelper.Lerp(0.5f, 1, slowpercent) * anima;
                            }
                            else
                            {
                                frame += div * anima;
                                shootFrame += div * anima;
                            }
                        }
                        else
                        {
                            // Savant takes its rate from the speed column and always applies the
                            // slowpercent factor.
                            frame += savantanimation[animation, (int)SAC.speed] * MathHelper.Lerp(0.5f, 1, slowpercent) * anima;
                        }
                    }

                    #region walking sound stuff
                    // walksound makes each sound edge-triggered: a sound plays only on the first
                    // update that lands on a trigger frame, and the flag re-arms once the frame
                    // moves off it.
                    if (this is Boki)
                    {
                        if (animation == 18 || animation == 89 || animation == 19)
                        {
                            if ((int)frame == 5)
                            {
                                if (!walksound)
                                {
                                    // The terrain is sampled 4 px below the feet in screen space
                                    // (camera subtracted), and that type picks the footstep sound.
                                    byte type = TerrainCheckSpecific(position + new Vector2(-camera, 4));
                                    PlayTerrainSound(type);
                                    if (!Cheats.Active(Cheat.Ninja))
                                    {
                                        DustSmall(position + new Vector2(direction * 8, 0), 5);
                                    }
                                    // Run starts layer five step1 and five step2 plays at pitches
                                    // from 1 down to 0.6.
                                    for (int pd = 0; pd < 5; pd++)
                                    {
                                        Sound.Play("step1", 1, 1 - pd * 0.1f, true, positioncenter());
                                    }
                                    for (int pe = 0; pe < 5; pe++)
                                    {
                                        Sound.Play("step2", 1, 1 - pe * 0.1f, true, positioncenter());
                                    }
                                }
                                walksound = true;
                            }
                            else
                            {
                                walksound = false;
                            }
                        }
                        else if (animation == 45 && (int)frame % 3 == 0)
                        {
                            // During animation 45 the laser sound plays when the frame enters a
                            // multiple of 3. Frames in between fall through to the reset, so the
                            // next multiple plays again.
                            if (!walksound)
                            {
                                Sound.Play("laser1", 0.2f, 1f);
                            }
                            walksound = true;
                        }
                        else
                        {
                            // Walking (animation 1) steps on frames 4 and 14, playing step1 on 4
                            // and step2 on 14. The Squeak cheat, and otherwise Powerup(4),
                            // replaces the step sounds.
                            if ((int)frame == 4 || (int)frame == 14)
                            {
                                if (animation == 1)
                                {
                                    if (!walksound)
                                    {
                                        byte type = TerrainCheckSpecific(position + new Vector2(-camera, 4));
                                        PlayTerrainSound(type);
                                        if (!Cheats.Active(Cheat.Ninja))
                                        {
                                            DustSmall(position, 5);
                                        }
                                        if (Cheats.Active(Cheat.Squeak))
                                        {
                                            Sound.Play("squeak", 0.4f, 0.8f, true, positioncenter());
                                        }
                                        else
                                        {
                                            if (Powerup(4))
                                            {
                                                Sound.Play("yolomowalk", 0.3f, -0.8f, true, positioncenter());
                                            }
                                            else
                                            {
                                                if ((int)frame == 4)
                                                {
                                                    Sound.Play("step1", 1, 1, true, positioncenter());
                                                }
                                                else
                                                {
                                                    Sound.Play("step2", 1, 1, true, positioncenter());
                                                }
                                            }
                                        }
                                    }
                                    walksound = true;
                                }
                                else
                                {
                                    walksound = false;
                                }
                            }
                            else
                            {
                                walksound = false;
                            }
                        }
                    }
                    else
                    {
                        // Only Boki plays these sounds; for Savant the flag is always kept false.
                        walksound = false;
                    }
                    #endregion

                    if (animation >= 0)
                    {
                        if (this is Boki)
                        {
                            // Boki is immune to projectiles between half the kick frame and the
                            // kick frame itself, both exclusive.
                            if (bokianimation[animation, shot] == 3 && frame < bokianimation[animation, kickframe] && frame > bokianimation[animation, kickframe] / 2)
                            {
                                projectileimmune = true;
                            }
                        }
                        {
                            // The kick fires once, on the update where the frame moves from below
                            // kickframe to at or above it. A new shot id is taken first so the
                            // kick's hits share it.
                            if (this is Boki && bokianimation[animation, shot] == 3 && frame >= bokianimation[animation, kickframe] && pb < bokianimation[animation, kickframe])
                            {
                                kickshotid = NewShotID();
                                (this as Boki).Kick(animation, true);
                            }
                        }

                        {
                            if (this is Boki && (((int)bokianimation[animation, shot]) == 1 || ((int)bokianimation[animation, shot]) == 2))
                            {
                                // For shot animations, shootFrame follows frame until a shot
                                // starts, and keeps syncing once past the wind-up (numwindupframes
                                // × 2). Crossing that point from None starts the BigKickback
                                // state.
                                if (shootState == ShootState.None || frame >= Boki.numwindupframes * 2)
                                {
                                    shootFrame = frame;
                                }
                                if (shootState == ShootState.None && frame >= Boki.numwindupframes * 2)
                                {
                                    shootState = ShootState.BigKickback;
                                }
                                // A shot animation ends at length × 2 plus the wind-up minus 6.
                                // Then the frame resets, the next animation starts and the shoot
                                // state returns to None.
                                if (frame >= bokianimation[animation, length] * 2 + Boki.numwindupframes * 2 - 6)
                                {
                                    frame = 0;
                                    SetPlayerAnim((int)(bokianimation[animation, next]));
                                    shootState = ShootState.None;
                                }
                            }
                            else
                            {
                                // When other Boki animations reach their length, they chain to the
                                // next animation, or, when next is negative, loop back by the loop
                                // column. The jump squat (48) also makes its launch dust and sound
                                // on that frame.
                                if (this is Boki && frame >= bokianimation[animation, length])
                                {
                                    if (bokianimation[animation, next] >= 0)
                                    {
                                        if (animation == 48) //jump squat
                                        {
                                            byte type = TerrainCheckSpecific(position + new Vector2(-camera, 4));
                                            JumpFromGroundEffect(this, type);
                                            PlayTerrainSound(type);
                                        }
                                        SetPlayerAnim((int)(bokianimation[animation, next]));
                                    }
                                    else
                                    {
                                        frame -= bokianimation[animation, loop];
                                    }
                                }
                            }

                            if (this is Savant && frame >= savantanimation[animation, (int)SAC.length])
                            {
                                // The kick end goes back to animation 2. Animations 8 and 9 do the
                                // same only outside training and victory; otherwise they take the
                                // general loop or next rules below.
                                if (animation == 4 || ((animation == 8 || animation == 9) && (!Training.active && !victory))) //kick end; victory pose
                                {
                                    SetPlayerAnim(2);
                                }
                                else if (animation == 5 && graphicdirection != direction)
                                {
                                    // A turn that ends facing the wrong way plays backward to
                                    // animation 2, and the drawn facing flips now.
                                    reverseanim = true;
                                    reverseto = 2;
                                    graphicdirection = direction;
                                }
                                else if (animation == 19)
                                {
                                    // Animation 19 reverses at half speed back to 2; the decrement
                                    // puts the frame below its length so the reverse starts inside
                                    // the table.
                                    reverseanim = true;
                                    reverseto = 2;
                                    animspeed /= 2;
                                    frame--;
                                }
                                else if (animation == 17 || animation == 18)
                                {
                                    SetPlayerAnim(2);
                                }
                                else if ((int)savantanimation[animation, (int)SAC.next] == animation)
                                {
                                    // When an animation's next is itself, it loops and keeps the
                                    // overshoot: with length 8, frame 8.3 becomes 0.3.
                                    frame -= savantanimation[animation, (int)SAC.length];
                                }
                                else
                                {
                                    SetPlayerAnim((int)savantanimation[animation, (int)SAC.next]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (this is Boki)
                    {
                        // Reverse play subtracts the same rate that forward play adds, without the
                        // underwater and per-animation tweaks. Once the frame goes negative,
                        // reverseto is started and the reversal ends.
                        frame -= bokianimation[animation, speed] * MathHelper.Lerp(0.5f, 1, slowpercent) * animspeed;
                    }
                    else
                    {
                        frame -= savantanimation[animation, (int)SAC.speed] * MathHelper.Lerp(0.5f, 1, slowpercent) * animspeed;
                    }
                    if (frame < 0)
                    {
                        SetPlayerAnim(reverseto);
                        reverseanim = false;
                    }
                }

                if (yspeed > 0)
                {
                    // While falling and off the ground, the remembered platform is released only
                    // after onPlatformTime has run out.
                    if (lastplatform != null && !onground && onPlatformTime == 0)
                    {
                        lastplatform = null;
                    }
                }

                if (Powerup(1))
                {
                    // && binds tighter than ||, so particles appear at horizontal speed over 2, or
                    // at vertical speed over 2 while the main player is airborne.
                    if (Math.Abs(xspeed) > 2 || Math.Abs(yspeed) > 2 && !Main.player.onground)
                    {
                        new Particle(positioncenter() + new Vector2(rand.Next(-20, 20), rand.Next(-50, 50)), Vector2.Zero, 5, 0.3f, 0, Color.Blue, Color.White, 0, brickheight, Vector2.One, Vector2.One, 0, 3);
                    }
                }

                // dpads holds recent directions with the newest entry last. After 20 frames with
                // no new direction, the newest entry is reset to N, so pressing the same direction
                // again counts as new.
                int bufferlength = 20;
                dpadtime++;
                if (dpadtime == bufferlength)
                {
                    dpads[dpads.Length - 1] = DPad.N;
                }
                DPad currdir = DPad.N;
                // Directions are relative to facing: holding toward the facing side counts as R,
                // so facing left while holding left and up gives UR. Holding away from the facing
                // side records only U, D or nothing.
                if ((input.Right() == input.hold && direction > 0) || (input.Left() == input.hold && direction < 0))
                {
                    if (input.Up() == input.hold)
                    {
                        currdir = DPad.UR;
                    }
                    else if (input.Down() == input.hold)
                    {
                        currdir = DPad.DR;
                    }
                    else
                    {
                        currdir = DPad.R;
                    }
                }
                else
                {
                    if (input.Up() == input.hold)
                    {
                        currdir = DPad.U;
                    }
                    else if (input.Down() == input.hold)
                    {
                        currdir = DPad.D;
                    }
                }
                // Only a non-neutral direction that differs from the newest entry is recorded. It
                // shifts the history left, dropping the oldest entry, and restarts the timer.
                if (currdir != dpads[dpads.Length - 1] && currdir != DPad.N)
                {
                    for (int z = 0; z < dpads.Length - 1; z++)
                    {
                        dpads[z] = dpads[z + 1];
                    }
                    dpads[dpads.Length - 1] = currdir;
                    dpadtime = 0;
                }

                // These updates run only when no enemy is being controlled, since that branch
                // returns earlier.
                UpdateAstral();
                UpdateCape();
                UpdateAekrosRings();

                return true;
            }
        }
    }
}
